/*
 * Describes one map as a set of module assets referenced through ResourceAuto fields and resolved
 * on access, plus optional variant maps per AI complexity. Players, points and destructible
 * objects each have a source module and a local module. For players and points, reads lay the
 * local entries over the source. OnLoadLate releases the references of most body modules outside
 * the editor, and OnUnload calls Unload on every module that resolves. The editor helpers change
 * only the local lists, matching entries by position when a source exists, and route setup
 * receives the merged point list.
 */
using MW2.Gameplay;
using MW2.Database.Map;
using System;
using UnityEngine;
using Mode = MW2.Gameplay.Battle.Mode;
using MW2.Managers;
using System.Linq;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Extensions;
using System.Collections.Generic;

namespace MW2.Database
{
	public class MapBaseInfo : DatabaseItemBaseInfo<MapBaseInfo>, IResourceReference, IProjectDependency
	{
		public int mapId;

		#region Header Modules
		[Header("Header Modules")]

		[ResourceType(typeof(MapPreferencesModule))]
		public ResourceAuto preferencesResource;
		public MapPreferencesModule preferences { get { return this.preferencesResource.GetDirectRef<MapPreferencesModule>(); } }

		[ResourceType(typeof(MapCampaignModule))]
		public ResourceAuto campaignResource;

		/// <summary>
		/// players is the local module. playersSource, when set, is the base that GetPlayers merges
		/// the local entries over.
		/// </summary>
		public ResourceAuto playersResource;
		public MapPlayersModule playersSource { get { return this.playersSourceResource.GetDirectRef<MapPlayersModule>(); } }
		public ResourceAuto playersSourceResource;

		public MapPlayersModule players { get { return this.playersResource.GetDirectRef<MapPlayersModule>(); } }

		/// <summary>
		/// Alternative maps per AI complexity. GetByComplexity falls back to this map when the
		/// matching one resolves to null.
		/// </summary>
		public ResourceAuto easyResource;
		public ResourceAuto normalResource;
		public ResourceAuto hardResource;
		public ResourceAuto expertResource;

		#region Complexity mods
		public MapBaseInfo easy { get { return this.easyResource.GetDirectRef<MapBaseInfo>(); } }
		public MapBaseInfo normal { get { return this.normalResource.GetDirectRef<MapBaseInfo>(); } }
		public MapBaseInfo hard { get { return this.hardResource.GetDirectRef<MapBaseInfo>(); } }
		public MapBaseInfo expert { get { return this.expertResource.GetDirectRef<MapBaseInfo>(); } }
		#endregion

		public MapCampaignModule campaign
		{
			get
			{
				return this.campaignResource.GetDirectRef<MapCampaignModule>();
			}
		}

		#endregion

		#region Base Modules
		[Header("Base Modules")]

		public ResourceAuto audioResource;
		public MapAudioModule audio { get { return this.audioResource.GetDirectRef<MapAudioModule>(); } }
		#endregion

		#region Routes Modules
		[Header("Routes Modules")]

		public ResourceAuto routesResource;
		public MapRoutesModule routes { get { return this.routesResource.GetDirectRef<MapRoutesModule>(); } }
		#endregion

		#region Points Modules
		[Header("Points Modules")]

		public ResourceAuto pointsSourceResource;
		public MapPointsModule pointsSource { get { return this.pointsSourceResource.GetDirectRef<MapPointsModule>(); } }

		public ResourceAuto pointsResource;
		public MapPointsModule points { get { return this.pointsResource.GetDirectRef<MapPointsModule>(); } }
		#endregion

		#region Destructible Objects Modules
		[Header("Destructible Objects Modules")]

		public ResourceAuto destructibleObjectsSourceResource;
		public MapDestructibleObjectsModule destructibleObjectsSource { get { return this.destructibleObjectsSourceResource.GetDirectRef<MapDestructibleObjectsModule>(); } }

		public ResourceAuto destructibleObjectsResource;
		public MapDestructibleObjectsModule destructibleObjects { get { return this.destructibleObjectsResource.GetDirectRef<MapDestructibleObjectsModule>(); } }
		#endregion

		#region Environment Modules
		[Header("Environment Modules")]

		public ResourceAuto environmentResource;
		public MapEnvironmentModule environment { get { return this.environmentResource.GetDirectRef<MapEnvironmentModule>(); } }

		#endregion

		#region Zones Modules
		[Header("Zones Modules")]

		public ResourceAuto zonesResource;
		public MapZonesModule zones { get { return this.zonesResource.GetDirectRef<MapZonesModule>(); } }
		#endregion

		#region Other Modules
		[Header("Other Modules")]

		public ResourceAuto tutorialResource;
		public MapTutorialModule tutorial { get { return this.tutorialResource.GetDirectRef<MapTutorialModule>(); } }

		public ResourceAuto botResource;
		public MapBotModule bot { get { return this.botResource.GetDirectRef<MapBotModule>(); } }

		public ResourceAuto timeModResource;
		public MapTimeModModule timeMod
		{
			get
			{
				return this.timeModResource.GetDirectRef<MapTimeModModule>();
			}
		}

		#endregion

		/// <summary>
		/// Does no loading of its own: the callback runs at once in every mode, and a null callback
		/// is allowed.
		/// </summary>
		public void OnLoad(Action callback, Mode mode)
		{
			if (callback != null)
				callback.Invoke();
		}

		/// <summary>
		/// Outside the editor, releases the references of the audio, routes, points,
		/// destructible-object, zone, tutorial, bot, time-mod and environment modules. The header
		/// modules (preferences, campaign, players and their source) and the complexity variants
		/// are not released here.
		/// </summary>
		public void OnLoadLate(Mode mode)
		{
			bool isEditor = mode == Mode.Editor;
			if (isEditor == true)
				return;

			WindowSystemResources.Unload(this, this.audioResource, false);
			WindowSystemResources.Unload(this, this.routesResource, false);
			WindowSystemResources.Unload(this, this.pointsSourceResource, false);
			WindowSystemResources.Unload(this, this.pointsResource, false);
			WindowSystemResources.Unload(this, this.destructibleObjectsSourceResource, false);
			WindowSystemResources.Unload(this, this.destructibleObjectsResource, false);
			WindowSystemResources.Unload(this, this.zonesResource, false);
			WindowSystemResources.Unload(this, this.tutorialResource, false);
			WindowSystemResources.Unload(this, this.botResource, false);
			WindowSystemResources.Unload(this, this.timeModResource, false);
			WindowSystemResources.Unload(this, this.environmentResource, false);
		}

		/// <summary>
		/// In the editor this does nothing. Otherwise it calls Unload on each header and body
		/// module whose property is non-null and skips the rest.
		/// </summary>
		public void OnUnload(bool isEditor)
		{
			if (isEditor == true)
				return;

			if (this.preferences != null)
				this.preferences.Unload();

			if (this.playersSource != null)
				this.playersSource.Unload();

			if (this.players != null)
				this.players.Unload();

			if (this.campaign != null)
				this.campaign.Unload();

			if (this.audio != null)
				this.audio.Unload();

			if (this.routes != null)
				this.routes.Unload();

			if (this.pointsSource != null)
				this.pointsSource.Unload();

			if (this.points != null)
				this.points.Unload();

			if (this.destructibleObjectsSource != null)
				this.destructibleObjectsSource.Unload();

			if (this.destructibleObjects != null)
				this.destructibleObjects.Unload();

			if (this.zones != null)
				this.zones.Unload();

			if (this.tutorial != null)
				this.tutorial.Unload();

			if (this.bot != null)
				this.bot.Unload();

			if (this.timeMod != null)
				this.timeMod.Unload();

			if (this.environment != null)
				this.environment.Unload();
		}

		/// <summary>
		/// Returns the variant for the given complexity. It returns this map when that variant
		/// resolves to null or when the complexity is none of the four cases. Example: Hard with no
		/// hard map assigned returns this.
		/// </summary>
		public MapBaseInfo GetByComplexity(AIComplexity complexity)
		{
			var result = this;

			switch (complexity)
			{
				case AIComplexity.Easy:
					result = this.easy ?? result;
					break;
				case AIComplexity.Normal:
					result = this.normal ?? result;
					break;
				case AIComplexity.Hard:
					result = this.hard ?? result;
					break;
				case AIComplexity.Expert:
					result = this.expert ?? result;
					break;
			}

			return result;
		}


		/// <summary>
		/// With a source module the result is MapPointsModule.Merge applied to the source list and
		/// then the local list; without one it is the local list alone.
		/// </summary>
		public List<MapPointsModule.PointInfo> GetPoints()
		{
			var points = this.points.GetList();
			if ((this.pointsSource) != null)
				points = MapPointsModule.Merge(this.pointsSource.GetList(), points);

			return points;
		}

		/// <summary>
		/// Unlike GetPoints and GetPlayers, these return the local module's own list without
		/// merging any source, so changes to the returned list change the module.
		/// </summary>
		public List<MapDestructibleObjectsModule.DestructibleObjectInfo> GetDestructibleObjects() { return this.destructibleObjects.list; }
		public List<MapZonesModule.ZoneInfo> GetZones() { return this.zones.list; }

		/// <summary>
		/// With a source, the result follows the source order. A local entry replaces the source
		/// entry with the same player clientId, and local entries with no matching source player
		/// are left out.
		/// </summary>
		public List<MapPlayersModule.PlayerInfo> GetPlayers()
		{
			var players = this.players;
			var list = players.GetList();
			if (this.playersSource != null)
			{
				var playersSource = this.playersSource.GetList();
				list = MapPlayersModule.Merge(playersSource, list);
			}
			return list;
		}

		/// <summary>
		/// Searches the merged player list and returns null when no player has that color.
		/// </summary>
		public MapPlayersModule.PlayerInfo GetPlayerByColor(RaceInfo.PlayerColor color)
		{
			return this.GetPlayers().FirstOrDefault(p => p.player.color == color);
		}

		#region Editor
		/// <summary>
		/// With a source, the index refers to the merged list and the write goes to the first
		/// local entry at that entry's position. Returns false when the merged entry has no local
		/// entry at the same position.
		/// </summary>
		public bool SetPointPosition(int index, Vector2 position)
		{
			if (this.pointsSource != null)
			{
				// index addresses the merged list. The local entry is then found by the merged
				// entry's position, because its index in the local list can differ.
				var point = this.GetPoints()[index];
				var anyInLocal = this.points.GetList().Any(x => x.position == point.position);
				if (anyInLocal == true)
				{
					this.points.GetList().First(x => x.position == point.position).position = position;
				}
				else
				{
					return false;
				}
			}
			else
			{
				// Without a source, index addresses the local list directly.
				this.points.GetList()[index].position = position;
			}

			return true;
		}

		public bool SetDestructibleObjectPosition(int index, Vector2 position)
		{
			if (this.destructibleObjectsSource != null)
			{
				// GetDestructibleObjects returns the local list, so here index addresses the local
				// list as well. The lookup then moves the first local entry that has that
				// position.
				var destructibleObject = this.GetDestructibleObjects()[index];
				var anyInLocal = this.destructibleObjects.list.Any(x => x.position == destructibleObject.position);
				if (anyInLocal == true)
				{
					this.destructibleObjects.list.First(x => x.position == destructibleObject.position).position = position;
				}
				else
				{
					return false;
				}
			}
			else
			{
				this.destructibleObjects.list[index].position = position;
			}

			return true;
		}

		/// <summary>
		/// Removes the merged entry at index. With a source, every local entry that shares the
		/// entry's position is removed, not just one. It returns false when no local entry has that
		/// position.
		/// </summary>
		public bool RemovePointAt(int index)
		{
			if (this.pointsSource != null)
			{
				var point = this.GetPoints()[index];
				var anyInLocal = this.points.GetList().Any(x => x.position == point.position);
				if (anyInLocal == true)
				{
					this.points.GetList().RemoveAll(x => x.position == point.position);
				}
				else
				{
					return false;
				}
			}
			else
			{
				this.points.GetList().RemoveAt(index);
			}

			return true;
		}

		public bool RemoveDestructibleObjectAt(int index)
		{
			if (this.destructibleObjectsSource != null)
			{
				var destructibleObject = this.GetDestructibleObjects()[index];
				// RemoveAll deletes every local entry at that position. A count of zero means
				// nothing was removed, and the method reports false.
				var count = this.destructibleObjects.list.RemoveAll(x => x.position == destructibleObject.position);

				return count == 0 ? false : true;
			}
			else
			{
				this.destructibleObjects.list.RemoveAt(index);
			}

			return true;
		}

		/// <summary>
		/// New points and objects always go to the local module, never to the source.
		/// </summary>
		public void AddPoint(MapPointsModule.PointInfo pointInfo)
		{
			this.points.Add(pointInfo);
		}

		public void AddDestructibleObject(MapDestructibleObjectsModule.DestructibleObjectInfo destructibleObjectInfo)
		{
			this.destructibleObjects.Add(destructibleObjectInfo);
		}

		/// <summary>
		/// Routes are built from the merged point list, so route point indices line up with
		/// GetPoints. The forced flag is passed on to MapRoutesModule.Setup.
		/// </summary>
		public void SetupRoutes(Boolean forced)
		{
			var points = this.GetPoints();
			this.routes.Setup(points, forced);
		}

		public void RemoveRoute(int pointIndex)
		{
			this.routes.Remove(pointIndex);
		}

		[ContextMenu("Scan Zones")]
		public void ScanZones()
		{
			
		}

		[ContextMenu("Scan Map")]
		public bool ScanMap()
		{
			this.ScanZones();

			return false;
		}
		#endregion
	}
}
