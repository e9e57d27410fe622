/*
 * Holds a map's audio settings: a flow data reference resolved on access, a music clip id picked
 * with the music popup, and audio states for battle end and king-of-the-hill points.
 */
using MW2;
using MW2.Managers;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Audio;
using UnityEngine.UI.Windows.Plugins.Flow;

namespace MW2.Database.Map
{
	public class MapAudioModule : MapModuleBase
	{
		public ResourceAuto flowDataResource;
		public FlowData flowData { get { return this.flowDataResource.GetDirectRef<FlowData>(); } }

		[AudioPopup(ClipType.Music)]
		public int id;

		[Header("Other")]
		public AudioManager.State battleEnd;

		/// <summary>
		/// Lets assets saved under the earlier field name load their value into this field.
		/// </summary>
		[FormerlySerializedAs("kingOfTheHill100OPoints")]
		public AudioManager.State kingOfTheHill100Points;
	}
}
