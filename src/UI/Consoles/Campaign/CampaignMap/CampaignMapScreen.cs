/*
 * Campaign map screen for one group. It receives the group through OnParametersPass, or restores
 * the last shown group id from PlayerPrefs. On show, it records the group, shows an async loader,
 * and loads the group's map view into a layout container unless a map is already loaded. It then
 * initialises the map and shows the layout, and only then completes the show and sets key hints.
 * Hiding unloads the layout, clears the cached map and group, and unloads campaign resources.
 * Clicking a map point opens a map info flow that starts the map with the chosen options.
 */
using System;
using MW2.Database;
using MW2.Managers;
using MW2.Menu.CampaignTab.Components.Map;
using MW2.UI.Screens;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.Consoles.Campaign.CampaignMap
{
    using CampaignMapInfo = MW2.Database.CampaignMapInfo;

    public class CampaignMapScreen : CampaignMapScreenBase {

        private WindowLayoutElement mapLayout;

        private MapComponent map;
        private CampaignMapInfo campaignMapInfo;

        /// <summary>
        /// Stores the group to show. OnShowBegin dereferences this field, so it must be set before
        /// the screen is shown.
        /// </summary>
        public void OnParametersPass(CampaignMapInfo data) {
            this.campaignMapInfo = data;
        }

        public override void OnEmptyPass()
        {
            base.OnEmptyPass();
            // Falls back to group id 1 when no index was saved yet. OnShowBegin writes the key
            // read here.
            var lastGroupId = PlayerPrefs.GetInt("CampaignTabScreen.Group.Index", 1);
            this.campaignMapInfo = CampaignManager.GetCampaignMapInfoById(lastGroupId);
        }

        public override void OnInit() {

            base.OnInit();

            this.mapLayout = this.GetLayoutContainer(LayoutTag.Tag2);

        }

        public override void OnHideEnd() {

            base.OnHideEnd();

            // Clearing map inside the unload callback makes the next OnShowBegin load the view
            // again instead of reusing a destroyed component.
            this.mapLayout.Unload(delegate {
                this.mapLayout = null;
                this.campaignMapInfo = null;
                this.map = null;
            });

            // Resources tagged CampaignClosed are unloaded on every hide, independent of the
            // layout unload callback.
            var resourceUnloadData = new ResourceUnloadData();
            resourceUnloadData.groupTags = new [] {
                AssetBundlesModule.ResourceGroupTag.CampaignClosed
            };
            WindowSystemResources.UnloadResourceByTagsAndCleanUp(resourceUnloadData);

        }
        public IWindowNavigation GetNavigationDefault() {
            // Any exception from looking up the first active point, such as when none exists,
            // falls back to the first point on the map.
            try {
                return this.map.GetFirstActivePoint().button;
            } catch (Exception ex) {
                return this.map.GetFirstPoint().button;
            }

        }
        public override void OnBackButtonAction() {

            base.OnBackButtonAction();

            // This key differs from the Group.Index key that OnEmptyPass reads, so the saved group
            // index is kept.
            PlayerPrefs.SetInt("CampaignTabScreen.Group", -1);
            this.FlowHideCampaignEpisodeSelection();

        }
        public override void OnShowBegin(AppearanceParameters parameters) {

            base.OnShowBegin(parameters);

            // Saves the group id so OnEmptyPass can restore this group when the screen opens
            // without parameters.
            PlayerPrefs.SetInt("CampaignTabScreen.Group.Index", this.campaignMapInfo.groupId);

            WindowSystem.SetDefaultsForRuntime(this);
            
            // The show waits on this counter. parameters.Call() is made only inside the layout's
            // show callback, after the map is ready.
            this.AddShowWaitCounter();
            WindowSystem.ShowAsyncLoader();
            Action onLoaded = () =>
            {
                // The map is initialised before the layout is shown. Point clicks go to
                // OnMapClick, while the other item callback does nothing.
                this.map.Init(this.campaignMapInfo, item => { }, this.OnMapClick, true);

                this.mapLayout.Show(() => {
                    
                    WindowSystem.HideAsyncLoader();
                    parameters.Call();

                    {
                        var keys = this.GetModule<ConsoleKeys>();
                        if (keys != null)
                        {
                            keys.Clear();
                            keys.AddBackButton();
                            keys.AddAction();
                            keys.RegisterInput(() =>
                            {
                                keys.AddSelector(this.GetNavigationDefault());
                            });
                            keys.RegisterNoInput(() =>
                            {
                            });
                            keys.ChangeInput();
                        }
                    }

                    {
                        var keys = this.GetModule<NoConsoleKeys>();
                        if (keys != null)
                        {
                            keys.SetBackCallback();
                        }
                    }
                }, true);

            };
            // The first show, or a show after OnHideEnd cleared map, loads the view
            // asynchronously. Otherwise the existing map is reused at once.
            if (this.map == null) {
                this.mapLayout.Load<MapComponent>(this.campaignMapInfo.GetView(), component =>
                {
                    this.map = component;
                    onLoaded();
                });
            } else {
                onLoaded();
            }
            
        }

        private void OnMapClick(CampaignMapInfo campaignMapInfo, PointComponent pointComponent) {
            // The point's maxComplexity is passed along with the options chosen in the info flow
            // when the map is started.
            this.FlowCampaignMapInfo(pointComponent.map, (complexity, heroId, heroLevel) => {
                CampaignManager.StartMap(campaignMapInfo, pointComponent.map, complexity, pointComponent.maxComplexity, heroId, heroLevel);
            });
        }
    }
}
