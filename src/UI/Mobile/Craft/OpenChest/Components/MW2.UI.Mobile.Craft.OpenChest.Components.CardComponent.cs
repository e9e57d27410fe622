/*
 * Shows one card from a chest drop and animates its count into the hero's card progress. SetInfo
 * finds the hero and the skill from the card's ids and fills the images, the count and the upgrade
 * marker. It must run before the rotate-end handler, which reads the stored card and hero. When
 * the rotate animation ends, a tween rewrites the count text between the totals before and after
 * the drop, while the bar is set to the old fraction and then the new one. The three Play methods
 * all set the same trigger and integer on the animator.
 */
using MW2.Database;
using MW2.Database.EnergySkills;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Craft.OpenChest.Components {
    public class CardComponent : ButtonComponent {
        public Animator animator;
        public string triggerState;
        public string indexState;
        public WindowComponent upgradeAvailableContainer;
        public ImageComponent back;
        public ImageComponent front;
        public ProgressComponent progress;
        public TextComponent progressValue;
        public TextComponent cardsCount;
        public ImageComponent skillIcon;

        private ChestDropResponseTO.CardTO card;

        /// <summary>
        /// Reset to -1 by SetInfo and passed to the animator's indexState parameter by each Play
        /// method.
        /// </summary>
        private int currentStateIndex = -1;
        private ProfileHero profileHero;
        private SkillData skillInfo;
        private int skillIndex;

        public void SetInfo(IProfile profile,
            ChestDropResponseTO.CardTO card
        ) {
            if (card == null) {
                Debug.LogError("CardComponent: CardTO is null");
                return;
            }
            this.card = card;
            this.currentStateIndex = -1;
            // Card skill ids start at 1 while hero skill slots start at 0, so skillId 2 maps to
            // slot 1.
            this.skillIndex = card.skillId - 1;
            this.profileHero = profile.GetHeroItem(card.heroId);
            this.skillInfo = this.profileHero.info.skills[this.skillIndex].GetSkill();
            this.back.SetImage(this.profileHero.info.GetCardBack(this.skillIndex));
            this.front.SetImage(this.profileHero.info.GetCardFront(this.skillIndex));
            this.cardsCount.SetText(string.Format("x{0}", card.count));
            this.skillIcon.SetImage(this.skillInfo.GetIcon(IconSize.Normal));
            this.upgradeAvailableContainer.ShowHide(this.profileHero.IsUpgradeAvailable());
        }

        public ChestDropResponseTO.CardTO GetCard() {
            return card;
        }


        public void DoClick() {
            PlayRotate();
        }

        public void OnAnimationEndOut() {
        }


        public void OnAnimationEndRotate() {
            var newCardsCount = this.card.count;
            // The display treats the profile count as already including the dropped cards: with 12
            // held and 5 dropped, it starts from 7.
            var cardsCount = profileHero.GetCardsCount(this.skillIndex);
            var cardsMax = CraftManager.GetCardsCost(profileHero.level);
            // A cost of zero or less has no target, so the maximum is shown as a hyphen.
            var cardsMaxString = cardsMax <= 0 ? TextComponent.GetHyphenSymbol() : cardsMax.ToString();
            this.progressValue.SetText(string.Format("{0}/{1}", cardsCount - newCardsCount, cardsMaxString));
            // Removing earlier tweens tagged to this card stops two count-ups from writing the
            // text at once.
            TweenerGlobal.instance.removeTweens(this);
            TweenerGlobal.instance.addTween(this, this.progress.duration, 1f, 0f)
                .tag(this)
                .onUpdate(
                    delegate(CardComponent obj, float value) {
                        // Unity's null test skips the update once the card has been destroyed.
                        if (obj == null) {
                            return;
                        }
                        // With the numbers above, a tween value of 1 shows 7 and a value of 0
                        // shows 12.
                        progressValue.SetText(string.Format("{0}/{1}", cardsCount - Mathf.RoundToInt(newCardsCount * value), cardsMaxString));
                    }
                );
            // First the pre-drop fraction is set (7/20 = 0.35 for a cost of 20), then the
            // post-drop fraction (12/20 = 0.6).
            this.progress.SetValue(((float)(cardsCount - newCardsCount)) / ((float)cardsMax), true);
            this.progress.SetValue(((float)cardsCount) / ((float)cardsMax));
            this.progress.Show();
        }

        public void OnAnimationEndIn() {
        }

        /// <summary>
        /// triggerState and indexState are animator parameter names set in the inspector.
        /// </summary>
        public void PlayIn() {
            this.animator.SetTrigger(this.triggerState);
            this.animator.SetInteger(this.indexState, this.currentStateIndex);
        }

        public void PlayRotate() {
            this.animator.SetTrigger(this.triggerState);
            this.animator.SetInteger(this.indexState, this.currentStateIndex);
        }

        public void PlayOut() {
            this.animator.SetTrigger(this.triggerState);
            this.animator.SetInteger(this.indexState, this.currentStateIndex);
        }
    }
}
