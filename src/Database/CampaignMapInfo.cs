/*
 * Database entry for a campaign map set, with captions, display flags, resource references and an
 * ordered array of CampaignMapItem entries. GetNextMapInfo finds the entry whose mapId matches the
 * source, then resolves the map of the entry named by that entry's GetNextMapId.
 */
namespace MW2.Database
{
	using MW2.Managers;
	using MW2.Menu.CampaignTab.Components.Map;
	using System.Linq;
	using UnityEngine.UI;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Plugins.Localization;
	using User;

	public class CampaignMapInfo : DatabaseItemBaseInfo<CampaignMapInfo>, IResourceReference
	{
		public LocalizationKey keyCustomTitle;

		public LocalizationKey keyLockedCaption;

		public bool enabled;
		public int groupId;
		public int sortingOrder;
		public UserFlags profileFlag;
		public bool showChests;

		public ResourceAuto image;
		
		public ResourceAuto mapViewResources;

		public CampaignMapItem[] maps;

		public MapComponent mapView => this.mapViewResources.GetDirectRef<MapComponent>();

		public MapComponent GetView()
		{
			return this.mapView;
		}
		public MapBaseInfo GetNextMapInfo(MapBaseInfo source)
		{
			return this.GetNextMapInfo(source, out var r);
		}
		/// <summary>
		/// If source is not listed, this returns null and complexityMax stays Easy. If source is
		/// listed but no entry has the next id (including -1), it still returns null but reports
		/// the matched entry's aiMaxComplexity.
		/// </summary>
		public MapBaseInfo GetNextMapInfo(MapBaseInfo source, out AIComplexity complexityMax)
		{
			complexityMax = AIComplexity.Easy;
			for (int i = 0; i < this.maps.Length; ++i)
			{
				var x = this.maps[i];
				if (x.mapId == source.mapId)
				{
					complexityMax = x.aiMaxComplexity;
					var nextId = x.GetNextMapId();
					var item = this.maps.FirstOrDefault(y => y.mapId == nextId);
					return item != null ? item.map : null;
				}
			}

			return null;
		}
	}
}
