/*
 * Carousel button that shows one gift: an icon chosen by the gift's concrete type and a value or
 * count label. SetInfo takes the cargo and the gift data. The cargo's text or localization key
 * becomes the button title when a separate value label exists. The gift's type picks both the icon
 * source and the label content. A null gift hides the item by zeroing its canvas group alpha, and
 * the carousel fades the item through the same canvas group.
 */
namespace MW2.UI.Other.Gifts.Components {

    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    public class GiftItemComponent : ButtonComponent, ICarouselItemAlpha {

        public Sprite goldIcon;
        public Sprite gemsIcon;
        public Sprite ratingIcon;
        public TextComponent value;
        public CanvasGroup canvasGroup;
        
        /// <summary>
        /// Carousel fading and SetInfo both write this canvasGroup alpha, so a later SetInfo resets
        /// any fade to 1.
        /// </summary>
        void ICarouselItemAlpha.SetCarouselAlpha(float value) {
            
            this.canvasGroup.alpha = value;
            
        }
        
        public void SetInfo(MW2.ServerApi.Gifts.CargoTO cargo, MW2.ServerApi.Gifts.GiftBase data) {

            if (data == null) {

                this.canvasGroup.alpha = 0f;
                return;

            }

            this.canvasGroup.alpha = 1f;
            // Without a separate value label, the button's own text takes the value and the cargo
            // title is not shown. With one, the title goes on the button and the value on the
            // label.
            ITextComponent valueText = this.value;
            if (this.value == null) {

                valueText = this;

            } else {

                this.SetText(this.GetText(cargo));

            }
            
            // Type checks run in order; a gift of none of these types keeps the previous image and
            // label.
            if (data is MW2.ServerApi.Gifts.Gold) {

                var gold = data as MW2.ServerApi.Gifts.Gold;
                this.SetImage(this.goldIcon);
                valueText.SetValue(gold.value);

            } else if (data is MW2.ServerApi.Gifts.Gems) {

                var gems = data as MW2.ServerApi.Gifts.Gems;
                this.SetImage(this.gemsIcon);
                valueText.SetValue(gems.value);

            } else if (data is MW2.ServerApi.Gifts.Rating) {

                var gems = data as MW2.ServerApi.Gifts.Rating;
                this.SetImage(this.ratingIcon);
                // Rating gifts show their delta rather than a value.
                valueText.SetValue(gems.delta);
                
            } else if (data is MW2.ServerApi.Gifts.Soul) {
                
                var soul = data as MW2.ServerApi.Gifts.Soul;
                var soulInfo = MW2.Managers.HeroesManager.GetInfo(soul.heroId);
                this.SetImage(soulInfo.soulIcon);
                valueText.SetText($"x{soul.count}");
                
            } else if (data is MW2.ServerApi.Gifts.Avatar) {
                
                var avatar = data as MW2.ServerApi.Gifts.Avatar;
                MW2.Managers.AvatarsManager.SetImage(this, MW2.Managers.AvatarsManager.Type.Avatar, avatar.id);
                valueText.SetText(string.Empty);
                                
            } else if (data is MW2.ServerApi.Gifts.Border) {
                
                var avatar = data as MW2.ServerApi.Gifts.Border;
                MW2.Managers.AvatarsManager.SetImage(this, MW2.Managers.AvatarsManager.Type.Frame, avatar.id);
                valueText.SetText(string.Empty);
                
            } else if (data is MW2.ServerApi.Gifts.Chest) {

                var chest = data as MW2.ServerApi.Gifts.Chest;
                var chestInfo = MW2.Managers.ChestsManager.GetItem(chest.id);
                // The chest icon is set only when the chest is known; otherwise the previous image
                // stays, while the label is still cleared.
                if (chestInfo != null) {
                    this.SetImage(chestInfo.GetIcon());
                }
                valueText.SetText(string.Empty);

            } else if (data is MW2.ServerApi.Gifts.Card) {

                var card = data as MW2.ServerApi.Gifts.Card;
                var heroInfo = MW2.Managers.HeroesManager.GetInfo(card.heroId);
                // skillId is treated as one-based and converted to a zero-based card index, so
                // skillId 1 selects card front 0.
                var icon = heroInfo.GetCardFront(card.skillId - 1);
                this.SetImage(icon);
                valueText.SetText($"x{card.count}");
                
            } else if (data is MW2.ServerApi.Gifts.Trophy) {
               
                var trophy = data as MW2.ServerApi.Gifts.Trophy;
                // Trophy images resolve against the image path stored in the active local
                // profile's things.
                MW2.Managers.ThingsManager.SetImage(this, MW2.Managers.SocialUtils.GetActive().GetLocalProfileForEdit().things.imagePath, trophy.icon);
                valueText.SetText(string.Empty);
                
            }
            
        }

        public string GetText(MW2.ServerApi.Gifts.CargoTO cargo) {

            // Literal cargo text wins, and the localization key is looked up only when text is
            // null or empty. For example, text "" returns the localized string for cargo.l10n.
            if (string.IsNullOrEmpty(cargo.text) == true) {

                return UnityEngine.UI.Windows.Plugins.Localization.LocalizationSystem.Get(cargo.l10n);

            }

            return cargo.text;

        }
        
    }

}
