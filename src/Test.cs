/*
 * A MonoBehaviour that holds mesh, material, camera, engine and size settings in the inspector;
 * its Start does nothing.
 */
using UnityEngine;
using UnityEngine.UI.Windows;

public class Test : MonoBehaviour
{
    public Mesh mesh;
    public Material material;
    public Camera camera;
    public ME.Engine engine;

    public float depth = 1f;
    public float sizeX = 1f;
    public float sizeY = 1f;

    public void Start()
    {
      
    }
}
