namespace MW2.UI.Menu.ProfilePopup
{
    using MW2.Managers;
    using MW2.Managers.SocialPlatforms;
    using MW2.UI.Other.SocialsNew;
    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// The social accounts linked to a profile: a click opens the account's page. On an editable
    /// profile an add button opens the linking window while fewer than 5 are linked.
    /// </summary>
    public class SocialButtonsComponent : WindowComponent
    {
        private const int MAX_SOCIALS = 5;

        public ListComponent list;
        public ButtonComponent addButton;

        public override void OnInit()
        {
            base.OnInit();

            this.addButton.SetCallback(() => WindowSystem.Show<SocialsNewScreen>());
        }

        public void SetInfo(IProfile profile, bool editable)
        {
            var socials = profile.socials;
            this.list.SetItems<ButtonComponent>(socials.Count(), (button, index) =>
            {
                var item = socials.GetItem(index);
                var info = SocialsManager.GetItemById(item.networkId);
                if (info == null)
                {
                    button.Hide();
                    return;
                }
                button.SetImage(info.icon);
                button.SetCallback(() => Application.OpenURL(info.GetURL(item.account)));
            });

            this.addButton.ShowHide(editable == true && socials.Count() < MAX_SOCIALS);
        }
    }
}
