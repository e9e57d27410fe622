/*
 * Runs the chest-opening sequence as a chain of global pointer-down handlers. SetInfo shows the
 * closed chest and a loader, and SetData later fills the card list and hides the loader. Taps then
 * advance in order: the first opens the chest view, the second skips to the opened state, the
 * third clicks every card, and after all cards are clicked a final tap invokes the end callback.
 * Each handler removes itself and registers the next, and every step ignores taps while the window
 * is not active.
 */
using System;
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Craft.OpenChest.Components
{
    public class CardsComponent : WindowComponent
    {
        public WindowComponent chestContainer;
        public LinkerComponent chestViewContainer;
        public CardComponent source;
        public ListComponent list;
        public TextComponent gold;
        public TextComponent gems;
        public TextComponent count;
        public LinkerComponent loaderLinker;
        public TextComponent souls;
        public ImageComponent soulsIcon;
        public LinkerComponent chestHeaderLinker;
        public LinkerComponent tapToOpenLinker;
        /// <summary>
        /// Resolved through their linkers in SetInfo, so they are null until SetInfo has run.
        /// </summary>
        private TextComponent chestHeader;
        private TextComponent tapToOpen;
        public TextComponent youHaveGold;
        public TextComponent youHaveGems;
        public LocalizationKey keyYouHave;
        public Animator animator;
        public string animatorShowTrigger;
        
        /// <summary>
        /// Stays null from SetInfo until SetData runs; DoFirstClick waits on it.
        /// </summary>
        private ChestDropResponseTO.CardTO[] cards;
        private Action onEnd;
        private ChestView chestView;
        private Managers.SocialPlatforms.IProfile profile;
        private CardComponent currentCard;

        private int goldValue;
        private int gemsValue;
        /// <summary>
        /// Null means no souls were dropped, and the souls text is hidden.
        /// </summary>
        private ChestDropResponseTO.CardTO soulsValue;
        
        public void SetData(int gold, int gems, ChestDropResponseTO.CardTO souls, ChestDropResponseTO.CardTO[] cards)
        {
            this.cards = cards;
            this.goldValue = gold;
            this.gemsValue = gems;
            this.soulsValue = souls;

            // A single counter is captured by every card callback made in this call, so it counts
            // clicks across the whole list.
            var cardsClickedCount = 0;
            if (cards == null || cards.Length == 0)
            {
                this.list.Clear();
            }
            else
            {
                this.list.SetItems<CardComponent>(cards.Length, (item, index) =>
                {
                    item.SetInfo(this.profile, cards[index]);

                    item.SetCallback(() =>
                    {
                        item.RemoveAllCallbacks();
                        item.DoClick();
                        cardsClickedCount++;
                        // With 3 cards, the third counted click calls DoCardsCompleted, which arms
                        // the final tap.
                        if (cardsClickedCount >= cards.Length)
                        {
                            this.DoCardsCompleted();
                        }
                    });

                    item.Show();
                });
            }
            this.loaderLinker.Hide();
        }
        
        public void SetInfo(Managers.SocialPlatforms.IProfile profile, ChestInfo chestInfo, Action onEnd)
        {
            this.cards = null;
            this.profile = profile;
            this.onEnd = onEnd;
            
            // Must run before the SetText call below, which uses chestHeader.
            this.chestHeaderLinker.Get(ref this.chestHeader);
            this.tapToOpenLinker.Get(ref this.tapToOpen);
            this.loaderLinker.Show();
            
            this.chestHeader.SetText(chestInfo.title);
            // The chest view prefab is swapped for each chest and is unloaded again in OnHideEnd.
            this.chestViewContainer.prefabNoResource = chestInfo.view;
            this.chestView = this.chestViewContainer.Get<ChestView>();
            
            // Hidden immediately so the totals only appear once OnChestOpened shows them.
            this.gold.Hide(AppearanceParameters.Default().ReplaceImmediately(true));
            this.gems.Hide(AppearanceParameters.Default().ReplaceImmediately(true));
            
            this.chestContainer.Show();
        }

        public override void OnShowEnd()
        {
            base.OnShowEnd();

            // The tap sequence starts only once the show transition has finished.
            WindowSystemInput.onAnyPointerDown.AddListener(this.DoFirstClick);
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();

            // Handlers registered later in the sequence are dropped too, so a hidden window does
            // not react to taps.
            WindowSystemInput.onAnyPointerDown.RemoveListener(this.DoFirstClick);
            WindowSystemInput.onAnyPointerDown.RemoveListener(this.DoSecondClick);
            WindowSystemInput.onAnyPointerDown.RemoveListener(this.DoThirdClick);
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();
            
            this.chestViewContainer.Unload();
        }

        private void OnChestOpened()
        {
            // Runs once per opening: either the chest view's open callback or a skipping second
            // tap can arrive first, and whichever comes later returns here.
            if (this.list.IsVisible() == true) return;
            
            this.list.Show();

            this.animator.SetTrigger(this.animatorShowTrigger);

            this.chestContainer.Hide();

            this.gold.SetValue(this.goldValue);
            this.gold.ShowHide(this.goldValue > 0);
            this.gems.SetValue(this.gemsValue);
            this.gems.ShowHide(this.gemsValue > 0);

            if (this.soulsValue != null)
            {
                this.souls.SetText(string.Format("x{0}", this.soulsValue.count));
                this.souls.ShowHide(this.soulsValue.count > 0);
                this.soulsIcon.SetImage(HeroesManager.GetInfo(this.soulsValue.heroId, 0).soulIcon);
            }
            else
            {
                this.souls.Hide();
            }

            // Clears tweens from an earlier run so two counters never drive the same label.
            TweenerGlobal.instance.removeTweens(this);
            
            // The profile is assumed to be an ILocalProfile; the resources read here already
            // include the drop.
            var goldAfter = (this.profile as ILocalProfile).resources.gold;
            var gemsAfter = (this.profile as ILocalProfile).resources.gems;
            
            // The label starts at the amount before the drop and counts up to the current total,
            // e.g. gold 500 with 120 dropped shows 380, then rises to 500 over 1 second after a 2
            // second delay.
            this.youHaveGold.SetText(this.keyYouHave, goldAfter - this.goldValue);
            TweenerGlobal.instance.addTween(this.youHaveGold, 1f, goldAfter - this.goldValue, goldAfter).delay(2f).tag(this).onUpdate((obj, value) => this.youHaveGold.SetText(this.keyYouHave, UnityEngine.Mathf.RoundToInt(value)));
            
            this.youHaveGems.SetText(this.keyYouHave, gemsAfter - this.gemsValue);
            TweenerGlobal.instance.addTween(this.youHaveGems, 1f, gemsAfter - this.gemsValue, gemsAfter).delay(2f).tag(this).onUpdate((obj, value) => this.youHaveGems.SetText(this.keyYouHave, UnityEngine.Mathf.RoundToInt(value)));

            // Removed here as well, because the chest view's callback can reach this point while
            // the second-tap handler is still registered.
            WindowSystemInput.onAnyPointerDown.RemoveListener(this.DoSecondClick);
            
            WindowSystemInput.onAnyPointerDown.AddListener(this.DoThirdClick);
        }

        private void DoCardsCompleted()
        {
            WindowSystemInput.onAnyPointerDown.AddListener(this.DoEndClick);
        }

        public void DoFirstClick()
        {
            if (this.GetWindow().GetActiveState() != ActiveState.Active) return;
            
            // The chest cannot be opened until SetData has delivered the cards.
            if (this.cards == null) return;

            this.chestView.Open(this.OnChestOpened);
            this.chestHeader.Hide();
            this.tapToOpen.Hide();
            
            WindowSystemInput.onAnyPointerDown.RemoveListener(this.DoFirstClick);
            
            WindowSystemInput.onAnyPointerDown.AddListener(this.DoSecondClick);
        }

        public void DoSecondClick()
        {
            if (this.GetWindow().GetActiveState() != ActiveState.Active) return;
            
            // Skips the opening animation by showing the opened state at once.
            this.OnChestOpened();

            WindowSystemInput.onAnyPointerDown.RemoveListener(this.DoSecondClick);
        }

        public void DoThirdClick()
        {
            if (this.GetWindow().GetActiveState() != ActiveState.Active) return;
            
            // Clicks every card in the list.
            this.list.ForEach<CardComponent>((item, index) => item.Click());

            WindowSystemInput.onAnyPointerDown.RemoveListener(this.DoThirdClick);
        }

        public void DoEndClick()
        {
            if (this.GetWindow().GetActiveState() != ActiveState.Active) return;

            WindowSystemInput.onAnyPointerDown.RemoveListener(this.DoEndClick);

            this.onEnd?.Invoke();
        }

    }
}
