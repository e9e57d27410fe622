/*
 * Friends tab of the profile popup, showing the friend list with add and remove buttons and
 * hosting a user search. Choosing a profile in either opens the profile popup for that user, and
 * adding from the search refreshes the friend list.
 */
namespace MW2.Menu.ProfilePopup.Components
{
    using MW2.Managers.SocialPlatforms;
    using MW2.UI.Menu.FriendsPopup.Components;
    using MW2.UI.Menu.ProfilePopup;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    public class FriendsComponent : WindowComponent
    {
        public LinkerComponent friendsViewLinker;
        private FriendsViewComponent friendsView;

        public SearchFriendsComponent searchFriends;

        public override void OnInit()
        {
            base.OnInit();

            // The friends view comes only from the linker, so the linker must be set before the
            // calls below.
            this.friendsViewLinker.Get(out this.friendsView);
            // Shows the add and remove buttons.
            this.friendsView.SetFlags(FriendsViewComponent.Flags.AddButton | FriendsViewComponent.Flags.RemoveButton);

            this.searchFriends.SetCallbacks(this.OnChoose, this.OnAddFromSearch, this.OnRemove);
        }

        public void Refresh()
        {
            this.friendsView.Refresh(this.OnChoose, this.OnAdd, this.OnRemove);
        }

        private void OnAddFromSearch(IProfile profile)
        {
            this.friendsView.Refresh(this.OnChoose, this.OnAdd, this.OnRemove);
        }

        private void OnAdd(IProfile profile)
        {

        }

        private void OnRemove(IProfile profile)
        {

        }

        private void OnChoose(IProfile profile, string customUserId)
        {
            // Only the server user id is passed on; the custom user id is not used here.
            WindowSystem.ShowAsync<ProfilePopupScreen>(x => x.OnParametersPass(profile.serverUserId));
        }
    }
}
