using UnityEngine;
using System;
using System.Xml.Serialization;
using Object = System.Object;


namespace UnityStandardAssets.Water
{
	// Displace is required for all water. It assigns necessary
	// keywords depending on whether it is enabled.
	[ExecuteInEditMode]
    [RequireComponent (typeof(WaterBase))]
	public class Displace : MonoBehaviour
	{
		/// <summary>
		/// Sets the keywords at Awake to match the enabled state, since OnEnable does not run while
		/// the component is disabled.
		/// </summary>
		public void Awake()
		{
			if (enabled)
			{
				OnEnable();
			}
			else
			{
				OnDisable();
			}
		}

		
		public void OnEnable()
		{
			// The ON and OFF keywords are switched together, so only one of them is active at a
			// time.
			Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
			Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
		}
		
		
		public void OnDisable()
		{
			Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
			Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
		}
	}
}
