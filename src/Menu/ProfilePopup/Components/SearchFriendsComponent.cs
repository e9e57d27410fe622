/*
 * Searches users by text and lists the results in a friends view. A search runs from the search
 * button when one is linked, otherwise when editing of the input field ends. Results leave out the
 * local player and existing friends, and cells already linked by friendship are marked and
 * disabled. Add, remove and choose actions go to the callbacks given to SetCallbacks, and onSearch
 * fires after every search that is not skipped.
 */
namespace MW2.Menu.ProfilePopup.Components
{
    using System.Collections.Generic;
    using MW2.Managers;
    using MW2.Managers.SocialPlatforms;
    using MW2.ServerApi;
    using MW2.UI.Menu.FriendsPopup.Components;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    public class SearchFriendsComponent : WindowComponent
    {
        public LinkerComponent friendsViewLinker;
        private FriendsViewComponent friendsView;

        public LinkerComponent searchButtonLinker;
        private ButtonComponent searchButton;

        public InputFieldComponent inputField;

        System.Action<string> onSearch;
        System.Action<IProfile, string> onChoose;
        System.Action<IProfile> onAdd;
        System.Action<IProfile> onRemove;

        private string lastSearch;

        private List<long> ignoreList;

        public override void OnInit()
        {
            base.OnInit();

            this.friendsViewLinker.Get(out this.friendsView);

            this.searchButtonLinker.Get(out this.searchButton);
            // Without a linked button, the end of editing in the input field triggers the search.
            if (this.searchButton != null)
            {
                this.searchButton.SetCallback(() => this.OnSearch(this.inputField.GetText()));
            }
            else
            {
                this.inputField.SetOnEditEndCallback((newValue) => this.OnSearch(newValue));
            }
        }

        public override void OnDeinit(System.Action callback)
        {
            base.OnDeinit(callback);

            this.onSearch = null;
            this.onChoose = null;
            this.onAdd = null;
            this.onRemove = null;
        }

        /// <summary>
        /// Returns null when no search button is linked.
        /// </summary>
        public IWindowNavigation GetDefaultNavigation()
        {
            return this.searchButton;
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            // Because the last search resets to empty, an empty query right after showing is
            // skipped as a repeat.
            this.lastSearch = string.Empty;
            this.friendsView.BeginLoad();
            this.friendsView.Clear();
            this.friendsView.EndLoad();
        }

        public void SetCallbacks(System.Action<IProfile, string> onChoose, System.Action<IProfile> onAdd, System.Action<IProfile> onRemove, System.Action<string> onSearch = null)
        {
            this.onSearch = onSearch;
            this.onChoose = onChoose;
            this.onAdd = onAdd;
            this.onRemove = onRemove;
        }

        /// <summary>
        /// A profile that is a friend or has isMeToFriend set shows the invited marker at once and
        /// is disabled; other profiles hide the marker.
        /// </summary>
        void FriendsViewFilter(FriendsCellComponent element)
        {
            var profile = element.GetInfo();
            if (profile.isMeToFriend == true || profile.isFriend == true)
            {
                element.invited.Show(UnityEngine.UI.Windows.AppearanceParameters.Default().ReplaceImmediately());
                element.SetDisabled();
            }
            else
            {
                element.invited.Hide(UnityEngine.UI.Windows.AppearanceParameters.Default().ReplaceImmediately());
            }

            element.SetCallback(() => {

                element.FireOnClick();

            });
        }

        public void SetIgnoreList(List<long> ignoreList)
        {
            this.ignoreList = ignoreList;
        }

        public void Refresh()
        {
            this.OnSearch(this.lastSearch);
        }

        void OnSearch(string value)
        {
            if (value == null) value = string.Empty;
            // The untrimmed text is compared, so "bob " after "bob" searches again, while "bob"
            // entered twice does not.
            if (this.lastSearch == value) return;
            this.lastSearch = value;

            var query = value.Trim();

            this.friendsView.BeginLoad();
            this.friendsView.Clear();
            // Blank or whitespace-only input makes no request: the view stays cleared and loading
            // ends.
            if (string.IsNullOrEmpty(query) == false)
            {
                NetworkManager.SearchUsers(query, resp => {
                    if (resp.WithError() == false)
                    {
                        // Keeps only profiles that are neither the local player nor already a
                        // friend.
                        var localProfiles = UserProfile.Create(resp.data.profiles, profile => profile.serverUserId != SocialUtils.GetActive().GetLocalProfile().serverUserId && FriendsManager.IsMyFriend(profile.serverUserId) == false);
                        this.friendsView.SetFlags(FriendsViewComponent.Flags.AddButton | FriendsViewComponent.Flags.RemoveButton);
                        // The ignore list is passed on only here, so SetIgnoreList takes effect at
                        // the next successful search.
                        this.friendsView.SetIgnoreList(this.ignoreList);
                        // The lambdas read the callback fields when invoked, so a later
                        // SetCallbacks also applies to cells already drawn.
                        this.friendsView.SetDataCustom(localProfiles, (profile, customUserId) => this.onChoose(profile, customUserId), profile => this.onAdd(profile), profile => this.onRemove(profile), this.FriendsViewFilter);
                    }
                    // Runs on error too, which leaves the view cleared but still ends loading and
                    // fires onSearch.
                    this.friendsView.EndLoad();

                    this.onSearch?.Invoke(value);
                });
            } else {

                this.onSearch?.Invoke(value);
                this.friendsView.EndLoad();
                
            }
        }
    }
}
