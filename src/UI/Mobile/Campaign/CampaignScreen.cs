/*
 * Shows the map of one campaign group and routes clicks on its points. OnParametersPass must run
 * before OnInit, because OnInit loads the group's map view using mapGroupInfo. After loading, the
 * map is initialised from the local profile and then centred on centerMapTo. A click either starts
 * a skirmish, opens the map info screen, or leads through shop screens and retries once a purchase
 * succeeds. On show end the screen may play a one-time map animation and open the map shop. On
 * hide it closes that shop and unloads resources tagged CampaignClosed.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

using MW2.UI.Menu;
using MW2.Menu.CampaignTab.Components.Map;
using MW2.Managers;
using MW2.Database;
using MW2.UI.Consoles.Campaign.CampaignMapInfo;
using MW2.UI.Mobile.CampaignMapShop;
using UnityEngine.UI.Windows.Plugins.Analytics;
using MW2.Managers.SocialPlatforms;
using AssetBundlesModule;

using MW2.UI.Mobile.ShopCampaign;
using MW2.UI.Mobile.Tutorials.BeforeCampaignShopLock;

namespace MW2.UI.Mobile.Campaign
{
    namespace Campaign
    {
        using CampaignMapInfo = MW2.Database.CampaignMapInfo;

        public class CampaignScreen : CampaignScreenBase
        {
            private ButtonComponent backButton;
            private CampaignMapInfo mapGroupInfo;
            public MapComponent map;
            private WindowLayoutElement mapContainer;
            private MapBaseInfo centerMapTo;

            /// <summary>
            /// Set only when OnShowEnd opens the map shop, so OnHideBegin can hide it together with
            /// this screen.
            /// </summary>
            private WindowBase campaignShopWindow = null;

            public void OnParametersPass(CampaignMapInfo mapGroupInfo, MapBaseInfo centerMapTo)
            {
                this.mapGroupInfo = mapGroupInfo;
                this.centerMapTo = centerMapTo;
            }

            public override void OnInit()
            {
                base.OnInit();

                // The back button only forwards to the window's back behaviour.
                this.GetLayoutComponent(out this.backButton, LayoutTag.Tag0);
                this.backButton.SetCallback(() => this.events.backButtonBehaviour.Call());

                this.mapContainer = this.GetLayoutContainer(LayoutTag.Tag3);

                // LoadMap may finish later through the container's load callback. The screen is
                // paused right after LoadMap starts, and ShowAfterAnimation resumes it.
                this.LoadMap();
                this.Pause();
            }

            public override void OnHideBegin()
            {
                base.OnHideBegin();

                if (this.campaignShopWindow != null)
                {
                    this.campaignShopWindow.Hide();
                }
            }

            public override void OnHideEnd()
            {
                base.OnHideEnd();

                // Resources tagged CampaignClosed are released only after the hide has finished.
                var unloadData = new ResourceUnloadData { groupTags = new ResourceGroupTag[] { ResourceGroupTag.CampaignClosed } };

                WindowSystemResources.UnloadResourceByTagsAndCleanUp(unloadData);
            }

            public override void OnShowEnd()
            {
                base.OnShowEnd();

                var mapInfo = CampaignManager.GetLastMapInfo();
                // The animation plays once, when the last played map is the one with this id and
                // it is completed on any complexity. The PlayerPrefs flag is set before animating,
                // so later shows skip it.
                if (mapInfo != null && mapInfo.mapId == 66660 && CampaignManager.IsCompleted(this.mapGroupInfo, mapInfo, AIComplexity.Any))
                {
                    if (PlayerPrefs.GetInt("Campaign.TutorialMissionAnimation", 0) == 0)
                    {
                        PlayerPrefs.SetInt("Campaign.TutorialMissionAnimation", 1);

                        this.AnimateMap();
                    }
                }

                // OnMapClick sets this preference to 1 when the player declines the campaign shop.
                // From then on, every show opens the map shop while the profile lacks the group's
                // flag and the game is online.
                if (PlayerPrefs.GetInt("CampaignTabScreen.ShowSkirmishMaps", 0) == 1)
                {
                    if (!SocialUtils.GetActive().GetLocalProfile(0).HasFlag(this.mapGroupInfo.profileFlag) &&
                        !OfflineManager.IsOfflineMode())
                    {
                        this.campaignShopWindow = WindowSystem.Show<CampaignMapShopScreen>();
                    }
                }
            }

            /// <summary>
            /// Ties profile data changes to SetInfo, which re-initialises the map. UnregisterEvents
            /// removes the same method group, so the two calls should be paired.
            /// </summary>
            public void RegisterEvents()
            {
                var myProfile = SocialUtils.GetActive().GetLocalProfile(0);
                myProfile.AddCallback(CallbackEventType.BinDataChanged, this.SetInfo);
            }

            public void UnregisterEvents()
            {
                var myProfile = SocialUtils.GetActive().GetLocalProfile(0);
                myProfile.RemoveCallback(CallbackEventType.BinDataChanged, this.SetInfo);
            }

            /// <summary>
            /// The profile argument is not read; the map takes its data from mapGroupInfo. The last
            /// argument is true only when no map to centre on was given.
            /// </summary>
            public void SetInfo(IProfile profile)
            {
                this.map.Init(this.mapGroupInfo, (item) =>
                {
                }, this.OnMapClick, this.centerMapTo == null);
            }

            public void OnShowMap()
            {
                this.map.CenterTo(this.centerMapTo, true);
            }

            public void ShowAfterAnimation()
            {
                this.Resume();
            }

            /// <summary>
            /// If no map component is assigned yet, the group's view is loaded into the container
            /// and stored in map. Otherwise the existing one is reused. In both cases, onLoaded
            /// initialises the points, records the group id in PlayerPrefs, and shows the map. Once
            /// the map is shown, it centres the map and reveals the container.
            /// </summary>
            public void LoadMap()
            {
                var mapGroupPrefab = this.mapGroupInfo.GetView();
                
                var myProfile = SocialUtils.GetActive().GetLocalProfile(0);
                Action onLoaded = () =>
                {
                    // Returns without any work when no map component is available.
                    if (this.map == null) return;

                    this.SetInfo(myProfile);
                    PlayerPrefs.SetInt("CampaignTabScreen.Group", this.mapGroupInfo.groupId);
                    
                    this.map.Show(() => { this.OnShowMap(); this.mapContainer.Show(() => { }, true); }, true);
                };

                if (this.map == null)
                {
                    this.mapContainer.Load<MapComponent>(mapGroupPrefab, (component) =>
                    {
                        this.map = component;
                        onLoaded();
                    }, c => { }, true);
                }
                else
                {
                    onLoaded();
                }
            }

            public void AnimateMap()
            {
                this.map.AnimateMap();
            }

            void OnMapClick(CampaignMapInfo campaignMapInfo, PointComponent pointComponent)
            {
                bool hasSpecialProfileFlag;
                // The opened checks short-circuit: if the point is opened by skirmish, IsOpened is
                // not called. hasSpecialProfileFlag is read only in the else branches, where
                // IsOpened has run.
                if (CampaignManager.IsOpenedBySkirmish(campaignMapInfo, pointComponent) ||
                    CampaignManager.IsOpened(campaignMapInfo, pointComponent.map, out hasSpecialProfileFlag))
                {
                    // Skirmish points start right away, without the map info screen.
                    if (pointComponent is PointSkirmishComponent)
                    {
                        CampaignManager.StartSkirmish(campaignMapInfo, pointComponent as PointSkirmishComponent);
                        return;
                    }

                    // The start callback captures the point, so the selected complexity and hero
                    // are combined with that map's own maximum complexity.
                    WindowSystem.Show<CampaignMapInfoScreen>((x) =>
                    {
                        x.OnParametersPass(pointComponent.map, onStart: (complexity, heroId, heroLevel) =>
                        {
                            CampaignManager.StartMap(campaignMapInfo, pointComponent.map, complexity, pointComponent.maxComplexity, heroId, heroLevel);
                        });
                    });
                }
                else if (!hasSpecialProfileFlag || WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.tvOS)
		        {
                    // Without the special profile flag, or on tvOS, the shop opens directly. A
                    // successful purchase calls OnMapClick again, which re-runs the opened checks.
                    WindowSystem.Show<ShopCampaignScreen>((x) =>
                    {
                        x.OnParametersPass((bool result) =>
                        {
                            if (result)
                            {
                                this.OnMapClick(campaignMapInfo, pointComponent);
                            }
                        });
                    });
                }
                else
                {
                    // Otherwise a lock screen is shown before the shop. Declining there sets the
                    // preference OnShowEnd checks and refreshes the points.
                    Analytics.SendEvent("Campaign", "BeforeCampaignShopLockScreen");

                    WindowSystem.Show<BeforeCampaignShopLockScreen>((BeforeCampaignShopLockScreen w) =>
                    {
                        w.OnParametersPass(delegate
                        {
                            WindowSystem.Show<ShopCampaignScreen>((x) =>
                            {
                                x.OnParametersPass((bool result) =>
                                {
                                    Analytics.SendEvent("Campaign", "ShopCampaignScreen-After", string.Format("Result: {0}", result));

                                    if (result)
                                    {
                                        this.OnMapClick(campaignMapInfo, pointComponent);
                                    }
                                    else
                                    {
                                        PlayerPrefs.SetInt("CampaignTabScreen.ShowSkirmishMaps", 1);
                                        this.map.UpdatePoints();
                                    }
                                });
                            });
                        });
                    });
                }
            }
        }
    }
}
