/*
 * One row of the awards track. SetInfo fills the award button, the experience value, the title and
 * the description, and SetPosition moves the row vertically.
 */
namespace MW2.Menu.ProfilePopup.Components
{
    using MW2.Database;
    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    public class AwardItemComponent : WindowComponent
    {
        public RectTransform rect;
        public AwardButtonComponent button;
        public TextComponent valueText;
        public TextComponent caption;
        public TextComponent description;

        public void SetInfo(AwardsInfo.Item itemInfo, bool opened)
        {
            this.button.SetInfo(itemInfo, opened);
            this.valueText.SetValue(itemInfo.experience.Get());
            this.caption.SetText(itemInfo.award.title);
            this.description.SetText(itemInfo.award.description);
        }

        /// <summary>
        /// Changes only the y of the anchored position, so the horizontal placement set in the
        /// layout is kept.
        /// </summary>
        public void SetPosition(float position)
        {
            var newPosition = this.rect.anchoredPosition;
            newPosition.y = position;

            this.rect.anchoredPosition = newPosition;
        }
    }
}
