/*
 * Shows the campaign map groups as clickable tiles with per-group star progress and a total star
 * count, and opens a group when its tile is clicked. Data comes from the local profile on init, on
 * each show and whenever its bin data changes while shown. Opening a group plays the tile's open
 * animation over a perspective background: a locked group then leads to the campaign shop screen,
 * an unlocked one to its campaign screen. The background's visibility acts as a busy flag, so a
 * second tap is ignored until the animation's end callback hides it again.
 */
using System;
using UnityEngine;
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Components;
using MW2.UI.Mobile.Campaign.Campaign;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.UI.Mobile.ShopCampaign;

namespace MW2.UI.Mobile.MainMenu.Components.Campaign
{
    public class CampaignComponent : CarouselItemComponentBase
    {
        [Serializable]
        public class Item
        {
            public int groupId;
            public CampaignItemComponent item;
        }

        public ImageComponent background;
        public Canvas backgroundCanvas;

        public Item[] items;
        public TextComponent fullProgress;


        public override void OnInit()
        {
            base.OnInit();
            SetInfo(SocialUtils.GetActive().GetLocalProfile());
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            RegisterEvents();

            SetInfo(SocialUtils.GetActive().GetLocalProfile());
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();
            UnregisterEvents();
        }

        public void RegisterEvents()
        {
            var profile = SocialUtils.GetActive().GetLocalProfile();
            profile.AddCallback(CallbackEventType.BinDataChanged, SetInfo);
        }

        public void UnregisterEvents()
        {
            var profile = SocialUtils.GetActive().GetLocalProfile();
            profile.RemoveCallback(CallbackEventType.BinDataChanged, SetInfo);
        }

        public void SetInfo(IProfile profile)
        {
            // The result is used without a null check, so the profile must be a local profile.
            var localProfile = profile as ILocalProfile;

            var groups = CampaignManager.GetCampaignMapInfoGroups();
            for (int i = 0; i < groups.Length; i++)
            {
                var groupId = groups[i].groupId;
                // Every group id returned by the campaign manager needs an entry in items; the
                // tile is looked up by group id, not by position.
                var item = Array.Find(items, ITEM => ITEM.groupId == groupId).item;
                item.SetInfo(localProfile, groups[i]);
                // The callback is set on every refresh, and groupId and item are fresh per
                // iteration, so each closure opens its own group.
                item.SetCallback(delegate () { DoOpenCampaign(item, groupId); });
            }

            // Total stars over maximum stars across all groups, e.g. 12 of 45 gives "12/45".
            fullProgress.SetText(string.Format("{0}/{1}",
                localProfile.binData.campaign.GetStarsCurrentCount(),
                localProfile.binData.campaign.GetStarsMaxCount()));
        }

        public void DoOpenCampaign(CampaignItemComponent item, int groupId)
        {
            // A visible background means an opening is in progress, so repeated taps are ignored.
            if (background.IsVisible())
                return;

            GetWindow().SetAsPerspective();
            background.Show();

            var groupInfo = CampaignManager.GetCampaignMapInfoById(groupId);
            if (CampaignManager.IsOpened(groupInfo) == false)
                item.ShowOpenAnimation(delegate () { }, delegate ()
                {
                    // Reached in the animation's end callback; the shop screen's result is true
                    // when the profile should be re-read, which refreshes the tiles.
                    WindowSystem.Show<ShopCampaignScreen>(delegate (ShopCampaignScreen x)
                    {
                        x.OnParametersPass(delegate (bool result)
                        {
                            if (result)
                                SetInfo(SocialUtils.GetActive().GetLocalProfile());
                        });
                    });
                    background.Hide();
                    GetWindow().SetAsOrthoraphic();
                });
            else
            {
                // Declared outside both callbacks so that the screen built in the first callback
                // is the one the end callback reveals.
                CampaignScreen screen = null;
                item.ShowOpenAnimation(delegate ()
                {
                    screen = GetWindow<MainMenuScreen>().FlowCampaign(groupInfo);
                }, delegate ()
                {
                    screen.ShowAfterAnimation();
                    background.Hide();
                    GetWindow().SetAsOrthoraphic();
                });
            }

            // Puts the background one sorting step under the tapped tile, e.g. tile order 10 gives
            // 9, so the tile draws above it while animating.
            backgroundCanvas.sortingOrder = item.canvas.sortingOrder - 1;
        }
    }
}
