/*
 * Lays out every award as a row on a vertical track and sizes the track to the highest experience
 * threshold times step. Init loads all award items and the player's awards, and marks a row opened
 * when the player holds that award. When showing ends, the progress bar fills to the player's
 * share of the highest threshold and the scroll view moves near that point. Dragging the bar
 * rewrites the handle text, and scrolling toggles the top and bottom indicators.
 */
namespace MW2.Menu.ProfilePopup.Components
{
    using System.Collections.Generic;
    using System.Linq;
    using MW2.Database;
    using MW2.Managers;
    using MW2.Managers.SocialPlatforms;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.Extensions;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Localization;

    public class AwardsComponent : ListComponent
    {
        /// <summary>
        /// Track height per point of experience; both row positions and the track height scale by
        /// it.
        /// </summary>
        public float step = 50f;
        public TextComponent handleText;
        public LocalizationKey keyHandleText;
        public ProgressComponent progress;
        public RectTransform root;
        public RectTransform rect;
        private List<AwardsInfo.Item> allAwardItems = new List<AwardsInfo.Item>();
        private List<AwardInfo> myAwards = new List<AwardInfo>();
        private float progressValue;
        private float scrollValue;

        [ContextMenu("Setup")]
        public void Setup()
        {
            this.Init();
        }

        public override void OnInit()
        {
            base.OnInit();

            this.scrollRect.onValueChanged.AddListener(this.OnScrollChanged);
            this.progress.SetCallback(this.OnProgressChanged);

            this.Init();
        }

        public override void OnDeinit(System.Action callback)
        {
            base.OnDeinit(callback);

            this.scrollRect.onValueChanged.RemoveListener(this.OnScrollChanged);
        }

        public override void OnShowEnd()
        {
            base.OnShowEnd();

            var profile = SocialUtils.GetActive().GetLocalProfile();

            var myExperience = profile.experience;
            var maxExperience = this.allAwardItems.Max(x => x.experience.Get());

            // Fraction of the highest threshold reached, e.g. 300 experience against a top
            // threshold of 600 gives 0.5.
            this.progressValue = (float)myExperience / (float)maxExperience;

            this.progress.SetValue(this.progressValue, false, () => {

                this.handleText.SetText(this.keyHandleText, myExperience, maxExperience);

            });

            // Subtracts half the viewport as a share of the content height: a viewport of 400,
            // content of 2000 and progress of 0.5 give 0.5 − 0.1 = 0.4.
            this.scrollValue = this.progressValue - ((RectTransform)this.scrollRect.transform).rect.size.y * 0.5f / this.scrollRect.content.rect.size.y;

            this.scrollRect.verticalNormalizedPosition = this.scrollValue;
        }

        public void Init()
        {
            this.allAwardItems = AwardsManager.GetAllAwardItems();
            this.myAwards = AwardsManager.GetMyAwards();

            // With an empty award list the track height is zero instead of Max throwing.
            var lastAwardLevel = this.allAwardItems.Count <= 0 ? 0 : this.allAwardItems.Max(x => x.experience.Get());
            var height = this.step * lastAwardLevel;
            this.rect.sizeDelta = new Vector2(this.rect.sizeDelta.x, height);

            // Old rows are cleared first, so calling Init again replaces them rather than adding
            // duplicates.
            this.Clear();
            for (var i = 0; i < this.allAwardItems.Count; ++i)
            {
                var awardItem = this.allAwardItems[i];
                var opened = awardItem.Contains(this.myAwards);

                var item = this.AddItem<AwardItemComponent>();
                item.SetInfo(awardItem, opened);
                item.SetParent(this.root, false);
                item.SetTransformAs();
                // An award at 10 experience with step 50 sits at y = 500.
                item.SetPosition(awardItem.experience.Get() * this.step);
            }
        }

        private void OnProgressChanged(float value)
        {
            var lastAwardLevel = this.allAwardItems.Max(x => x.experience.Get());

            // Maps the bar position back to experience, truncated: value 0.25 with a top threshold
            // of 600 shows 150 of 600.
            this.handleText.SetText(this.keyHandleText, (int)(lastAwardLevel * value), lastAwardLevel);
        }

        private void OnScrollChanged(Vector2 scroll)
        {
            var normPosition = this.scrollRect.verticalNormalizedPosition;
            // At either end, the indicator on that side is hidden; in between, both are shown, but
            // only when the content is taller than the viewport.
            if (normPosition <= 0f)
            {
                this.bottom.Hide();
            }
            else if (normPosition >= 1f)
            {
                this.top.Hide();
            }
            else
            {
                var rect = this.scrollRect.content.rect;
                var contentRect = rect.size;
                if (contentRect.y > ((RectTransform)this.scrollRect.transform).rect.size.y)
                {
                    if (normPosition > 0f)
                    {
                        this.bottom.Show();
                    }

                    if (normPosition < 1f)
                    {
                        this.top.Show();
                    }
                }
            }
        }
    }
}
