/*
 * Exposes the current battle's fog-of-war data as public fields for inspection and lets the fade
 * times and the enabled flag be edited live. Start seeds the editable fields from Module once.
 * Each Update then copies textures, materials and screen size in and writes the three edited
 * values back to Module.
 */
using MW2.Gameplay;
using MW2.Gameplay.Modules.FogOfWar;
using UnityEngine;

public class FowDebug : MonoBehaviour
{
	public void Start()
	{
		if (Battle.current != null)
		{
			this.fadeIn = Module.fadeInTime;
			this.fadeOut = Module.fadeOutTime;
			this.moduleEnabled = Module.enabled;
		}
	}

	public void Update()
	{
		if (Battle.current != null)
		{
			this.size = Battle.current.fow.screenSize;
			this.textures = Battle.current.fow.active;
			this.undiscovered = Battle.current.fow.undiscovered;
			this.material = Battle.current.fow.material;
			this.grabMaterial = Battle.current.fow.materialGrab;
			Module.fadeInTime = this.fadeIn;
			Module.fadeOutTime = this.fadeOut;
			Module.enabled = this.moduleEnabled;
		}
	}

	public Vector2 size;

	public Texture2D[] textures;

	public Texture2D[] undiscovered;

	public Material material;

	public Material grabMaterial;

	public float fadeIn;

	public float fadeOut;

	public bool moduleEnabled;
}
