/*
 * The static tex setter assigns a sprite to the Image of the last awakened instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmithyTextureTest : MonoBehaviour
{
    public static SmithyTextureTest instance;

    public Image img;

    public static Sprite tex { set => instance.img.sprite = value; }

    public void Awake()
    {
        instance = this;
    }
}
