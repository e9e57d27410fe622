/*
 * Displays one player profile inside a carousel item: avatar, name, platform icon, experience,
 * statistics, league, owned things and social links, plus buttons for friends, adding a friend,
 * replays, news and settings. OnInit resolves buttons and child components from linkers and binds
 * their clicks to the Do methods. SetInfo or OnShowBegin registers change callbacks on the profile
 * and redraws every part through UpdateAll. Each Do method forwards to a handler supplied through
 * SetCallbacks and does nothing when that handler is null. Hiding unregisters the callbacks and
 * clears the profile and the editable flag.
 */
namespace MW2.UI.Mobile.MainMenu.Components.Profile
{
    using System;
    using MW2.Database;
    using MW2.Gameplay;
    using MW2.Managers;
    using MW2.Managers.SocialPlatforms;
    using MW2.ServerApi;
    using MW2.UI.Menu.Components;
    using MW2.UI.Menu.ProfilePopup;
    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Localization;
    using UnityEngine.UI.Windows.Plugins.Services;
    using IResponse = MW2.ServerApi.IResponse;

    public class ProfileComponent : CarouselItemComponentBase
    {
        /// <summary>
        /// Maps a platform string, compared against IProfile.platform, to the icon shown for it.
        /// </summary>
        [Serializable]
        public class PlatformIcon
        {
            public string platform;
            public ResourceAuto icon;
        }

        /// <summary>
        /// UpdatePlatform searches this array in order, and the first entry whose platform matches
        /// is used.
        /// </summary>
        public PlatformIcon[] platformIcons;

        /// <summary>
        /// Each linker is resolved in OnInit into the private component field that follows it. The
        /// avatar, friends, add-friend and match-history linkers are used without null checks,
        /// while the news and socials linkers may be null.
        /// </summary>
        public LinkerComponent avatarLinker;
        ProfileAvatarComponent avatar;
        public ImageComponent platformIcon;
        public TextComponent username;
        public ButtonComponent usernameEditButton;
        public ProfileExperienceComponent experience;
        public LinkerComponent friendsButtonLinker;
        ButtonComponent friendsButton;
        public LinkerComponent addFriendButtonLinker;
        ButtonComponent addFriendButton;
        public LinkerComponent matchesHistoryButtonLinker;
        ButtonComponent matchesHistoryButton;
        public LinkerComponent newsButtonLinker;
        ButtonComponent newsButton;
        /// <summary>
        /// This may be empty. UpdateAll checks IsEmpty before it uses the proxy both as a window
        /// and as a button.
        /// </summary>
        public LinkerComponentProxy settingsButton;
        public ProfileStatisticComponent statistic;
        public ProfileLeagueComponent league;
        public ProfileThingsComponent things;
        public LinkerComponent socialsLinker;
        SocialButtonsComponent socials;

        /// <summary>
        /// Holds the profile currently shown. It is null until SetInfo runs and again after hide,
        /// and while it is null RegisterEvents, UnregisterEvents and UpdateAll return early.
        /// </summary>
        protected IProfile profile;
        /// <summary>
        /// Controls the friends button visibility, whether the avatar change callback is attached,
        /// and whether the name edit button appears.
        /// </summary>
        protected bool editable;

        /// <summary>
        /// These handlers are supplied by SetCallbacks. Any of them may be null, in which case the
        /// matching Do method does nothing.
        /// </summary>
        Action onSettingsScreen;
        Action onNewsScreen;
        Action<Action, Action> onFriendAdd;
        Action onShowFriends;
        Action onShowMatchesHistory;
        Action<Action<string, Action, Action<LocalizationKey>>> onChangeName;
        Action onChangeAvatar;
        Action onShowStatistic;
        Action onShowLeague;
        Action onShowThings;

        public override void OnInit()
        {
            base.OnInit();

            if (this.newsButtonLinker != null)
            {
                // Get fills the out field with the linked component, and the callback is bound
                // only when a news linker exists.
                this.newsButtonLinker.Get(out this.newsButton);
                this.newsButton.SetCallback(this.DoShowNews);
            }

            this.avatarLinker.Get(out this.avatar);
            this.friendsButtonLinker.Get(out this.friendsButton);
            this.addFriendButtonLinker.Get(out this.addFriendButton);
            this.matchesHistoryButtonLinker.Get(out this.matchesHistoryButton);
            // Keeps the match history button hidden at start. UpdateAll later shows it only when
            // no battle is current.
            this.matchesHistoryButtonLinker.showOnStart = false;
            if (this.socialsLinker != null)
            {
                this.socialsLinker.Get(out this.socials);
            }

            this.friendsButton.SetCallback(this.DoShowFriends);
            this.addFriendButton.SetCallback(this.DoFriendAdd);
            this.matchesHistoryButton.SetCallback(this.DoShowMatchesHistory);
            // usernameEditButton has no null check here, so it must be assigned.
            this.usernameEditButton.SetCallback(this.DoChangeName);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            // Registration repeats on every show because OnHideBegin unregisters. With no profile
            // set, both calls return early.
            this.RegisterEvents();
            this.UpdateAll();
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();
            // Unregistering must happen before the profile is cleared, since UnregisterEvents
            // needs the profile to remove the callbacks from it.
            this.UnregisterEvents();

            this.profile = null;
            this.editable = false;
        }

        public IWindowNavigation GetNavigationDefault()
        {
            return this.statistic;
        }

        public void RegisterEvents()
        {
            // Removing the callbacks first stops a second call on the same profile, such as
            // SetInfo followed by OnShowBegin, from adding each callback twice.
            this.UnregisterEvents();

            var prof = this.profile;
            if (prof == null) return;

            // Both avatar and avatar border changes redraw the avatar. Each event is routed to the
            // same Update method that UpdateAll uses.
            profile.AddCallback(CallbackEventType.AvatarChanged, this.UpdateAvatar);
            profile.AddCallback(CallbackEventType.AvatarBorderChanged, this.UpdateAvatar);
            profile.AddCallback(CallbackEventType.NameChanged, this.UpdateUsername);
            profile.AddCallback(CallbackEventType.ExperienceChanged, this.UpdateExperience);
            profile.AddCallback(CallbackEventType.LeagueChanged, this.UpdateLeague);
            profile.AddCallback(CallbackEventType.ThingChanged, this.UpdateThings);
            profile.AddCallback(CallbackEventType.SocialsChanged, this.UpdateSocials);
            profile.AddCallback(CallbackEventType.PlatformChanged, this.UpdatePlatform);
        }

        public void UnregisterEvents()
        {
            var prof = this.profile;
            if (prof == null) return;

            profile.RemoveCallback(CallbackEventType.AvatarChanged, this.UpdateAvatar);
            profile.RemoveCallback(CallbackEventType.AvatarBorderChanged, this.UpdateAvatar);
            profile.RemoveCallback(CallbackEventType.NameChanged, this.UpdateUsername);
            profile.RemoveCallback(CallbackEventType.ExperienceChanged, this.UpdateExperience);
            profile.RemoveCallback(CallbackEventType.LeagueChanged, this.UpdateLeague);
            profile.RemoveCallback(CallbackEventType.ThingChanged, this.UpdateThings);
            profile.RemoveCallback(CallbackEventType.SocialsChanged, this.UpdateSocials);
            profile.RemoveCallback(CallbackEventType.PlatformChanged, this.UpdatePlatform);
        }

        public void SetInfo(IProfile profile, bool editable)
        {
            // Swaps in the new profile, then subscribes and redraws at once, so the view reflects
            // it without waiting for a show.
            this.profile = profile;
            this.editable = editable;

            this.RegisterEvents();
            this.UpdateAll();
        }

        public void UpdateAll()
        {
            // Because this is fixed to true, the edit button shows only while the name is still
            // the default one.
            bool editNameOnSignedIn = true;

            var prof = this.profile;
            if (prof == null)
                return;

            // Compares server ids with the active platform's local profile, so a different object
            // for the same user still counts as the player's own profile.
            var isMyProfile = profile.serverUserId == SocialUtils.GetActive().GetLocalProfile().serverUserId;
            this.friendsButtonLinker.ShowHide(this.editable);
            // Add friend appears only for another player who is not already a friend.
            this.addFriendButtonLinker.ShowHide(isMyProfile == false && FriendsManager.IsMyFriend(this.profile.serverUserId) == false);
            // Match history is hidden while a battle is current.
            this.matchesHistoryButtonLinker.ShowHide(Battle.current == null);
            if (this.newsButtonLinker != null) this.newsButtonLinker.ShowHide(isMyProfile);

            if (this.settingsButton.IsEmpty() == false)
            {
                this.settingsButton.Get<WindowComponent>().ShowHide(isMyProfile);
                this.settingsButton.Get<ButtonComponent>().SetCallback(this.DoShowSettings);
            }

            // These Update methods also serve as the profile change callbacks, which is why each
            // one takes the profile as an argument.
            this.UpdateSocials(prof);
            this.UpdateAvatar(prof);
            this.UpdateUsername(prof);
            this.UpdateExperience(prof);
            this.UpdateStatistic(prof);
            this.UpdateLeague(prof);
            this.UpdateThings(prof);
            this.UpdatePlatform(prof);


            // The && short-circuits, so the ILocalProfile cast is read only when editable is true.
            // This means an editable profile must be an ILocalProfile.
            this.usernameEditButton.ShowHide(this.editable && (this.profile as ILocalProfile).nameIsDefault == editNameOnSignedIn);
        }

        public void UpdateSocials(IProfile profile)
        {
            if (this.socials != null)
            {
                // The socials block stays hidden until the profile's socials report ready, but
                // SetInfo runs in either case.
                this.socials.ShowHide(profile.socials.IsReady());
                this.socials.SetInfo(profile, this.editable);
            }
        }

        public void UpdatePlatform(IProfile profile)
        {
            if (this.platformIcon == null) return;

            ResourceAuto icon = null;
            // A linear search. If no entry matches, icon stays null.
            for (int i = 0; i < this.platformIcons.Length; ++i)
            {
                if (this.platformIcons[i].platform == profile.platform)
                {
                    icon = this.platformIcons[i].icon;
                    break;
                }
            }

            var curPlatform = WindowSystem.GetCurrentRuntimePlatform();

            // On Switch the icon is always hidden, whatever the profile's platform. Elsewhere it
            // shows only when a mapping was found.
            if (curPlatform == RuntimePlatform.Switch)
            {
                this.platformIcon.Hide();
            }
            else
            {
                if (icon != null)
                {
                    this.platformIcon.SetImage(icon);
                    this.platformIcon.Show();
                }
                else
                {
                    this.platformIcon.Hide();
                }
            }

        }

        public void UpdateThings(IProfile profile)
        {
            this.things.SetInfo(profile);
            // The click callback is reassigned on every update, including updates triggered by
            // change events.
            this.things.SetCallback(this.DoShowAllThings);
        }

        public void UpdateAvatar(IProfile profile)
        {
            this.avatar.SetInfo(profile, this.editable);
            // Only editable profiles get the change-avatar callback.
            if (this.editable == true)
            {
                this.avatar.SetCallback(this.DoChangeAvatar);
            }
        }

        public void UpdateUsername(IProfile profile)
        {
            this.username.SetText(profile.userName);
        }

        public void UpdateExperience(IProfile profile)
        {
            if (this.experience != null) this.experience.SetInfo(profile);
        }

        public void UpdateStatistic(IProfile profile)
        {
            this.statistic.SetInfo(profile);
            this.statistic.SetCallback(this.DoShowStatistic);
        }

        public void UpdateLeague(IProfile profile)
        {
            this.league.SetInfo(profile);
            this.league.SetCallback(this.DoShowLeague);
        }

        public void SetCallbacks(Action onSettingsScreen,
                                 Action onNewsScreen,
                                 Action<Action, Action> onFriendAdd,
                                 Action onShowFriends,
                                 Action onShowMatchesHistory,
                                 Action<Action<string, Action, Action<LocalizationKey>>> onChangeName,
                                 Action onChangeAvatar,
                                 Action onShowStatistic,
                                 Action onShowLeague,
                                 Action onShowThings)
        {
            this.onSettingsScreen = onSettingsScreen;
            this.onNewsScreen = onNewsScreen;
            this.onFriendAdd = onFriendAdd;
            this.onShowFriends = onShowFriends;
            this.onShowMatchesHistory = onShowMatchesHistory;
            this.onChangeName = onChangeName;
            this.onChangeAvatar = onChangeAvatar;
            this.onShowStatistic = onShowStatistic;
            this.onShowLeague = onShowLeague;
            this.onShowThings = onShowThings;
        }

        public void DoShowSettings()
        {
            if (this.onSettingsScreen != null)
            {
                this.onSettingsScreen();
            }
        }

        public void DoShowNews()
        {
            if (this.onNewsScreen != null)
            {
                this.onNewsScreen();
            }
        }

        public void DoFriendAdd()
        {
            // Hiding the button first stops repeat presses while the request runs. Success leaves
            // it hidden and failure shows it again. With no handler set, the button stays hidden.
            this.addFriendButton.Hide();
            if (this.onFriendAdd != null)
            {
                this.onFriendAdd(() => { },
                                 () =>
                                 {
                                     // The failure continuation may run after the request
                                     // finishes, so it checks the component before showing the
                                     // button again.
                                     if (this != null)
                                     {
                                         this.addFriendButton.Show();
                                     }
                                 }
                );
            }
        }

        public void DoShowFriends()
        {
            if (this.onShowFriends != null)
            {
                this.onShowFriends();
            }
        }

        public void DoShowMatchesHistory()
        {
            if (this.onShowMatchesHistory != null)
            {
                this.onShowMatchesHistory();
            }
        }

        public void DoChangeName()
        {
            // Uses the concrete LocalProfile, whose setters update the name locally after the
            // server accepts it. Nothing happens unless the name is still the default and a
            // handler exists.
            var userInfo = this.profile as LocalProfile;

            if (userInfo.nameIsDefault && this.onChangeName != null)
            {
                // The handler collects a name and calls back with it plus success and failure
                // continuations. The name is sent with NetworkManager.SaveName, and on error the
                // error's localization key goes to onFailed.
                this.onChangeName((newName, onSuccess, onFailed) =>
                {
                    NetworkManager.SaveName(newName, false, (result) =>
                    {
                        if (result.WithError() == true)
                        {
                            onFailed(result.error.GetLocalizationKey());
                        }
                        else
                        {
                            // The stored name comes from the server response, not the typed text.
                            // Clearing the default flag and hiding the edit button means the name
                            // can be changed only once.
                            userInfo.SetUserName(result.data.name);
                            userInfo.SetNameIsDefault(false);
                            onSuccess();

                            this.usernameEditButton.Hide();
                        }
                    });
                });
            }
        }

        public void DoChangeAvatar()
        {
            if (this.onChangeAvatar != null)
            {
                this.onChangeAvatar();
            }
        }

        public void DoShowStatistic()
        {
            if (this.onShowStatistic != null)
            {
                this.onShowStatistic();
            }
        }

        public void DoShowLeague()
        {
            if (this.onShowLeague != null)
            {
                this.onShowLeague();
            }
        }

        public void DoShowAllThings()
        {
            if (this.onShowThings != null)
            {
                this.onShowThings();
            }
        }
    }
}
