/*
 * Shows the first news item from NewsManager, with a back button bound to the window's back
 * behaviour.
 */
using MW2.Managers;
using MW2.Menu.MainTab.Components;
using MW2.ServerApi;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
namespace MW2.UI.Mobile.NewNews
{
    public class NewNewsScreen : NewNewsScreenBase
    {
        private NewsItemComponent newsItem;
        private ButtonComponent backButton;
        public override void OnInit()
        {
            base.OnInit();
            this.GetLayoutComponent(out this.backButton);
            this.backButton.SetCallback(this.events.backButtonBehaviour.Call);
            GetLayoutComponent(out newsItem);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            
            NewsResponseItemTO news = NewsManager.GetFirst();
            newsItem.SetInfo(news);

            // The news is marked read every time the screen opens, after the item is filled in.
            NewsManager.SetRead();
        }
    }
}
