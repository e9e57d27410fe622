/*
 * A button for one hero in a grid or carousel. It shows the hero's title and icon, or the "all"
 * caption and icon when the item has no hero info. As a carousel item it stores its index and a
 * move callback. A user click moves the carousel to that index. A selection coming from the
 * carousel clicks the button with a flag set, so the move is not sent back.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Profile.Statistics.Components
{
    public class HeroGridItemComponent : ButtonComponent, ICarouselItemAlpha, ICarouselItemSelectable, ICarouselItem
    {
        public UnityEngine.UI.Windows.WindowComponent selectedContainer;

        public LocalizationKey keyAll;
        public Sprite allIcon;

        public IconSize iconSize = IconSize.Normal;

        private int carouselIndex = 0;
        private System.Action<int> onMove;
        /// <summary>
        /// True only during a carousel-driven Click, so OnClick skips onMove and no move loop
        /// starts.
        /// </summary>
        private bool carouselManualClick = false;

        public HeroGridItemComponent() {  }

        public override void OnDeinit(System.Action callback)
        {
            base.OnDeinit(callback);

            // Drops the carousel callback so it is not kept past deinit.
            this.onMove = null;
        }

        public virtual void SetInfo(IProfile profile, HeroesManager.HeroItem heroItem, bool selected)
        {
            if (heroItem.info == null)
            {
                this.SetText(this.keyAll);
                this.SetImage(this.allIcon);
            }
            else
            {
                this.SetText(heroItem.info.title);
                this.SetImage(heroItem.info.GetIcon(this.iconSize));
            }

            // selectedContainer is optional. When present, it is visible only on the selected
            // item.
            if (this.selectedContainer != null) this.selectedContainer.ShowHide(selected == true);
        }

        void ICarouselItemAlpha.SetCarouselAlpha(float value)
        {
            this.SetAlpha(value);
            this.SetTextAlpha(value);
        }

        void ICarouselItemSelectable.OnElementSelected(int index)
        {
            this.carouselManualClick = true;
            this.Click();
            this.carouselManualClick = false;
        }

        void ICarouselItemSelectable.OnElementDeselected(int index) { }

        public override void OnClick()
        {
            base.OnClick();

            if (this.carouselManualClick == false && this.onMove != null) this.onMove(this.carouselIndex);
        }

        void ICarouselItem.OnSelect(int index, System.Action<int> onMove)
        {
            this.carouselIndex = index;
            this.onMove = onMove;
        }
    }
}
