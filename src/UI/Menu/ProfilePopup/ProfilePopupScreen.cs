/*
 * Shows a user's profile as tab pages. The id comes from OnParametersPass or, with no parameters,
 * is the local player's server id. OnShowBegin always returns to the first tab. For the local
 * player it fills every block at once from the local profile. For anyone else it puts each block
 * into loading and fills them when UsersManager.LoadUserInfo calls SetInfo back.
 */
namespace MW2.UI.Menu.ProfilePopup
{
    using MW2.Managers;
    using MW2.Managers.SocialPlatforms;
    using MW2.Menu.ProfilePopup.Components;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// Desktop profile popup of a user (the local player when no id is passed). Its blocks are
    /// filled with the profile once it is loaded; tabs switch the visible page.
    /// </summary>
    public class ProfilePopupScreen : MenuContainer
    {
        public BlockComponentBase[] blocks;
        public WindowComponent[] tabs;

        private ButtonComponent closeButton;
        private long userId;

        public void OnParametersPass(long userId)
        {
            this.userId = userId;
        }

        public override void OnEmptyPass()
        {
            base.OnEmptyPass();

            this.userId = SocialUtils.GetActive().GetLocalProfile(0).serverUserId;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(out this.closeButton);
            this.closeButton.SetCallback(this.events.backButtonBehaviour.Call);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.SelectTab(0);

            IProfile local = SocialUtils.GetActive().GetLocalProfile(0);
            // The local profile is used as it is, with no server request.
            if (local.serverUserId == this.userId)
            {
                this.SetInfo(local);
                return;
            }

            for (int i = 0; i < this.blocks.Length; ++i) this.blocks[i].BeginLoad();
            UsersManager.LoadUserInfo(this.userId, this.SetInfo);
        }

        private void SetInfo(IProfile profile)
        {
            for (int i = 0; i < this.blocks.Length; ++i)
            {
                this.blocks[i].SetInfo(profile);
                // EndLoad is called on every block, also on the local path where BeginLoad never
                // ran.
                this.blocks[i].EndLoad();
            }
        }

        public void SelectTab(int index)
        {
            // Exactly one tab stays visible: with three tabs, SelectTab(1) hides tabs 0 and 2 and
            // shows tab 1. An index outside the array hides them all.
            for (int i = 0; i < this.tabs.Length; ++i)
            {
                this.tabs[i].ShowHide(i == index);
            }
        }
    }
}
