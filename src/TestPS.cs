/*
 * An IMGUI Spawn button that emits particles from the assigned ParticleSystem at this object's
 * position.
 */
using UnityEngine;

public class TestPS : MonoBehaviour
{

    public ParticleSystem ps;

    public void Start()
    {
     
    }

    public void OnGUI()
    {
        if (GUILayout.Button("Spawn") == true)
        {
            // Each click emits one particle: zero velocity, start size 0, white, lifetime 1.5
            // seconds. These override the system's own start values.
            this.ps.Emit(new ParticleSystem.EmitParams()
            {
                position = this.transform.position,
                velocity = Vector3.zero,
                startSize = 0f,
                startLifetime = 1.5f,
                startColor = Color.white
            }, 1);
        }
    }
}
