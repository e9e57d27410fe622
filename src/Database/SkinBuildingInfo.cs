/*
 * Loads a building skin's view resource, then spawns one hidden instance whose colors are cleaned
 * up for the given race and players. OnLoad stores the race and players and loads the resource by
 * reference count, and the callback runs on success or failure alike. GetView builds the instance
 * lazily from a direct reference with those stored values if loading has not done so. OnLoadLate
 * releases the resource reference and OnUnload recycles the instance.
 */
namespace MW2.Database {
	using MW2.Gameplay;
	using MW2.Gameplay.Scene;
	using System;
	using UnityEngine;
	using UnityEngine.UI.Windows;

	public class SkinBuildingInfo : DatabaseItem<SkinBuildingInfo>, ILoadableResource, IResourceReference {

		private PointView tempView;

		public ResourceAuto viewResource;
		
		public PointView GetView() {
			
			if (this.tempView == null) {
				
				// Uses the race and players stored by OnLoad, so calling this before OnLoad passes
				// null for both.
				this.OnPointViewLoaded(this.viewResource.GetDirectRef<PointView>(), this._raceInfo, this._players);
				
			}

			return this.tempView;
			
		}

		public ResourceBase GetResource() {

			return this.viewResource;

		}
		
		private Gameplay.Player[] _players;
		private RaceInfo _raceInfo;
		public void OnLoad(RaceInfo raceInfo, Gameplay.Player[] players, HeroInfo heroInfo, int skinIndex, Action callback) {

			this._raceInfo = raceInfo;
			this._players = players;
			
			WindowSystemResources.LoadRefCounter(this, (PointView asset) => {
				
				this.OnPointViewLoaded(asset, raceInfo, players);

				if (callback != null) callback();

			}, () => {

				if (callback != null) callback();

			}, true);

		}

		public void OnLoadLate(MapBaseInfo mapInfo, HeroInfo heroInfo, int skinIndex) {
			
			WindowSystemResources.Unload(this, this.viewResource, false);

		}
		
		public void OnUnload() {

			// Dereferences tempView without a check, so a view must have been created first.
			this.tempView.Recycle();
			this.tempView = null;

		}

		private void OnPointViewLoaded(PointView pointView, RaceInfo raceInfo, Gameplay.Player[] players) {

			// The guard keeps a single instance even if both OnLoad's callback and GetView try to
			// create it.
			if (this.tempView == null) {

				this.tempView = pointView.Spawn();
				this.tempView.gameObject.SetActive(false);
				this.tempView.CleanUpColors(raceInfo, players);
				
			}

		}

	}

}
