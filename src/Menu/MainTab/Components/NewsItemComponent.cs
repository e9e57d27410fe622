namespace MW2.Menu.MainTab.Components
{
    using MW2.ServerApi;
    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// One news entry: header, date and text, and a button opening the full story when the entry
    /// has a link.
    /// </summary>
    public class NewsItemComponent : WindowComponent
    {
        public TextComponent header;
        public TextComponent date;
        public TextComponent text;
        public ButtonComponent moreButton;

        public void SetInfo(NewsResponseItemTO news)
        {
            this.header.SetText(news.header);
            this.date.SetText(news.date);
            this.text.SetText(news.text);

            var hasLink = string.IsNullOrEmpty(news.showMoreLink) == false;
            this.moreButton.ShowHide(hasLink);
            if (hasLink == true)
            {
                this.moreButton.SetText(news.buttonMore);
                this.moreButton.SetCallback(() => Application.OpenURL(news.showMoreLink));
            }
        }
    }
}
