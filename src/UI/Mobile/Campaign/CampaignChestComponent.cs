/*
 * Shows one chest of a season: its star threshold, a progress bar toward that threshold, an opened
 * or closed icon, and which of two containers is visible. SetInfo works out whether the chest's
 * Animator trigger should fire and stores the answer in animationState. UpdateState applies that
 * state to the Animator. UpdateState runs right away if the component is visible, and again in
 * OnShowEnd, so state set while hidden takes effect when the component appears. A click clears the
 * animation before the caller's callback runs.
 */
using MW2.Database;
using MW2.Managers.SocialPlatforms;
using System;
using UnityEngine;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Campaign
{
    namespace Campaign.Components
    {
        public class CampaignChestComponent : ButtonComponent
        {
            public ImageComponent icon;
            public TextComponent stars;
            public ProgressComponent progress;
            public ImageComponent usedContainer;
            public ImageComponent newContainer;

            public Animator animator;

            /// <summary>
            /// Names of an Animator trigger and an integer parameter; UpdateState sets the integer
            /// to chestType before firing the trigger.
            /// </summary>
            public string triggerName;
            public string chestTypeName;
            public int chestType = 0;

            public Material disabledMaterial;

            public IconSize iconSize = IconSize.Normal;

            public void SetInfo(Managers.CampaignManager.SeasonData.Season seasonData, Managers.SocialPlatforms.BinData.Campaign.Season season ,Managers.CampaignManager.SeasonData.Season.Chest chestItem, bool hasNewChests, Action onClick)
            {
                var currentStars = season.stars;
                var min = chestItem.starsMin;
                var max = chestItem.starsMax;

                this.stars.SetValue(chestItem.starsMax);
                // The chest counts as taken once the season's profile data no longer contains its
                // id.
                this.isTaken = !season.HasChest(chestItem.id);
                this.stars.Show();

                // The fraction is measured from starsMin to starsMax and is not clamped here. For
                // example, min 10, max 20 and 15 stars gives 0.5, while 25 stars gives 1.5.
                this.progress.SetValue((currentStars - min) / (float)(max - min));

                // The opened icon is used only when the threshold is reached and the chest is
                // already taken.
                this.icon.SetImage(currentStars >= max && this.isTaken ? chestItem.info.GetIconOpened(this.iconSize) : chestItem.info.GetIcon(this.iconSize));

                this.animationState = false;
                this.usedContainer.Hide();
                this.newContainer.Hide();
                // Three outcomes. Below the threshold: the used container shows and the icon is
                // greyed. Reached and taken: the new container shows and the icon is greyed.
                // Reached and not taken: the new container shows, the normal material is restored,
                // and the animation is enabled.
                if (currentStars >= max)
                {
                    this.stars.Hide();
                    this.newContainer.Show();

                    if (this.isTaken)
                    {
                        this.icon.SetMaterial(this.disabledMaterial);
                    }
                    else
                    {
                        this.animationState = true;
                        this.icon.SetMaterial(null);
                    }
                }
                else
                {
                    this.usedContainer.Show();
                    this.icon.SetMaterial(this.disabledMaterial);
                }

                if (this.IsVisible())
                {
                    this.UpdateState();
                }

                // Clicking turns the animation off and applies that at once, then calls onClick if
                // one was given.
                this.SetCallback(() =>
                {
                    this.animationState = false;
                    this.UpdateState();

                    if (onClick != null)
                        onClick();
                });
            }

            public override void OnShowEnd()
            {
                base.OnShowEnd();
                this.UpdateState();
            }

            /// <summary>
            /// When animationState is set, the chest type is written to the Animator and the
            /// trigger fires. Otherwise playback stops, the pending trigger is cleared, and Rebind
            /// returns the Animator to its default state.
            /// </summary>
            public void UpdateState()
            {
                if(this.animationState == true)
                {
                    this.animator.SetInteger(this.chestTypeName, this.chestType);
                    this.animator.SetTrigger(this.triggerName);
                }
                else
                {
                    this.animator.StopPlayback();
                    this.animator.ResetTrigger(this.triggerName);
                    this.animator.Rebind();
                }
            }

            private bool isTaken;
            private bool animationState;
            private System.Action callback;
        }
    }
}
