/*
 * Fills the info panel of a campaign map group: its caption, its star progress, and the movie list
 * for the carousel screen. When the group has chests enabled, it also fills a list of season
 * chests from the local profile. A chest click opens the chest only when online and only if the
 * profile still holds it. A successful opening rebuilds the chest list, so the opened chest shows
 * as taken. The movie list is rebuilt on every SetInfo call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

using MW2.Database;
using MW2.Menu.CampaignTab.Components.Map;

using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Other.CarouselMovies;

namespace MW2.UI.Mobile.Campaign
{
    namespace Campaign.Components
    {
        using CampaignMapInfo = MW2.Database.CampaignMapInfo;

        public class MapInfoComponent : WindowComponent
        {
            public TextComponent caption;

            public LinkerComponent progressLinker;

            public ButtonComponent moviesButton;

            public LinkerComponent chestsComponentLinker;

            private CampaignChestsComponent chestsComponent;

			private CampaignMapInfo campaignMapInfo;

            /// <summary>
            /// One list is kept and cleared on each SetInfo. DoClickMovies passes this same list to
            /// the carousel.
            /// </summary>
            private List<CarouselMoviesScreen.Movies.Movie> moviesList = new List<CarouselMoviesScreen.Movies.Movie>();

			public void SetInfo(CampaignMapInfo campaignMapInfo)
            {
				this.campaignMapInfo = campaignMapInfo;
                this.caption.SetText(this.campaignMapInfo.title);

                this.progressLinker.Get<StarsComponent>().SetInfo(this.campaignMapInfo);

                this.moviesButton.SetCallback(this.DoClickMovies);
                this.moviesList.Clear();
                var maps = MapsManager.instance.GetMaps();

                // Walks every map MapsManager returns, not only this group's maps. Each map adds
                // up to two movies, one for start and one for end. The movies are locked unless
                // that map is completed on any complexity. For example, an uncompleted map with
                // both movies adds two locked entries.
                for(var i = 0; i < maps.Length; ++i)
                {
                    var isLocked = !SocialUtils.GetActive().GetLocalProfile(0).binData.campaign.IsCompleted(maps[i], AIComplexity.Any);
                    if (maps[i].preferences.movieOnStart != null)
                    {
                        this.moviesList.Add(new CarouselMoviesScreen.Movies.Movie {
                            info = maps[i].preferences.movieOnStart,
                            locked = isLocked
                        });
                    }

                    if (maps[i].preferences.movieOnEnd != null)
                    {
                        this.moviesList.Add(new CarouselMoviesScreen.Movies.Movie {
                            info = maps[i].preferences.movieOnEnd,
                            locked = isLocked
                        });
                    }
                }

				// The chest list is looked up and filled only when the group shows chests.
				// GenerateChests and DoChestClick rely on it being set by then.
				if (campaignMapInfo.showChests == true)
				{
					this.chestsComponentLinker.Get<CampaignChestsComponent>(ref this.chestsComponent);

                    this.GenerateChests(SocialUtils.GetActive().GetLocalProfile(0));
				}

                this.OnOfflineModeChanged(SocialUtils.IsOfflineMode());
                // Visibility depends only on the platform, hidden on tvOS and shown elsewhere,
                // whatever showChests is.
                this.chestsComponentLinker.ShowHide(WindowSystem.GetCurrentRuntimePlatform() != RuntimePlatform.tvOS);
            }

            /// <summary>
            /// Hides the chest list when either the player's season data or the configured season
            /// is missing. hasNewChests is true when the profile holds at least one chest.
            /// </summary>
            public void GenerateChests(ILocalProfile myProfile)
            {
                var seasonBinData = myProfile.binData.campaign.GetSeason(campaignMapInfo.groupId);
                var seasonData = CampaignManager.GetSeason(campaignMapInfo.groupId);
                if(seasonBinData == null || seasonData == null)
                {
                    this.chestsComponent.Hide();
                    return;
                }

                var chests = seasonBinData.GetChests();

                this.chestsComponent.SetInfo(seasonData, seasonBinData, chests.Length > 0, this.DoChestClick);

                this.chestsComponent.Show();
            }

            /// <summary>
            /// Forwards offline-mode change events to OnOfflineModeChanged.
            /// </summary>
            public override void OnManualEvent<T>(T data)
            {
                base.OnManualEvent(data);

                if(data is IOfflineModeChanged)
                    OnOfflineModeChanged((data as IOfflineModeChanged).offlineMode);
            }

            public void OnOfflineModeChanged(bool offlineMode)
            {

            }


			/// <summary>
			/// Offline, the click only shows a no-internet notice. Online, a chest opens only if
			/// the player's season still holds its id. Only a successful result rebuilds the list.
			/// </summary>
			public void DoChestClick(MW2.Managers.CampaignManager.SeasonData.Season.Chest chestItem)
			{
                if (OfflineManager.IsOfflineMode() == true)
                {
                    OfflineManager.instance.ShowNoInternet(1f);
                    return;
                }

				var myProfile = SocialUtils.GetActive().GetLocalProfile(0);
                var seasonBinData = myProfile.binData.campaign.GetSeason(campaignMapInfo.groupId);
				if (seasonBinData.HasChest(chestItem.id) == true)
				{
					ChestsManager.OpenChestCampaign(seasonBinData.id, chestItem.id, chestItem.info, (bool result) =>
                    {
                        if(result == true)
                        {
				            this.GenerateChests(myProfile);
                        }
					});
				}

                
			}

            /// <summary>
            /// Opens the carousel with the movie list built in SetInfo.
            /// </summary>
            private void DoClickMovies()
            {
                WindowSystem.Show<CarouselMoviesScreen>((x) => x.OnParametersPass(new CarouselMoviesScreen.Movies { list = this.moviesList }));
            }
        }
    }
}
