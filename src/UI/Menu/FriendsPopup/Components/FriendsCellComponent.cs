/*
 * Renders one row of the friends list, either a section header or a user entry, and reacts to
 * hover and add/remove clicks. The owning list calls SetAsInvite and then SetInfo for each row.
 * SetInfo keeps the profile and callbacks and then derives icons, buttons and the enabled state
 * from them. Add and remove calls go through FriendsManager. While a call is pending the row stays
 * disabled, and it is restored on success or on error. UpdateInfo reports each refresh back
 * through the onItemUpdate callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.Managers;
using MW2.Managers.Notifications;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Menu.Components;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Menu.FriendsPopup.Components
{
    public class FriendsCellComponent : ButtonComponent
    {
        /// <summary>
        /// One badge image tied to a set of FriendsListType bits. It is visible whenever the
        /// profile's list type shares at least one bit with it.
        /// </summary>
        [Serializable]
        public class Icon
        {
            public FriendsListType listType;
            public ImageComponent icon;

            public void SetState(FriendsListType listType)
            {
                // This is a bitwise overlap test. For example, an icon configured for Common shows
                // for a profile whose list type includes Common, whatever other bits that profile
                // also has.
                if ((this.listType & listType) != 0)
                {
                    this.icon.Show(AppearanceParameters.Default().ReplaceImmediately().ReplaceForced());
                } else
                {
                    this.icon.Hide(AppearanceParameters.Default().ReplaceImmediately().ReplaceForced());
                }
            }
        }

        [Header("Friends Cell Component")]
        public LinkerComponent avatarLinker;
        /// <summary>
        /// Resolved from avatarLinker during SetInfo, so it stays null for header rows and for
        /// prefabs without a linker.
        /// </summary>
        private ProfileAvatarComponent avatar;
        public TextComponent username;
        public TextComponent state;
        public TextComponent wrongVersion;
        public WindowComponent even;
        public Icon[] icons;
        public GameObject headerContainer;
        public GameObject infoContainer;
        public ButtonComponent addButton;
        public ImageComponent invited;
        public ButtonComponent removeButton;
        public TextComponent header;
        public LayoutElement layoutElement;

        private IProfile info;
        private Action onClick;
        private Action onAddClick;
        private Action onRemoveClick;
        private System.Action<FriendsCellComponent> onItemUpdate;
        private FriendsViewComponent.Item item;

        public Color colorOffline;
        public Color colorOnline;
        public Color colorBusy;
        /// <summary>
        /// Last hover state seen by this row. UpdateButtons reuses it after a rebind so the
        /// add/remove buttons match the pointer.
        /// </summary>
        public bool hovered = false;

        private FriendsViewComponent.Flags flags;
        /// <summary>
        /// True only after SetAsInvite received a non-null list. It switches the enabled rule to
        /// online, invitable users and controls the wrongVersion label.
        /// </summary>
        private bool setAsInvite = false;
        /// <summary>
        /// User ids that must not be selectable. A negative entry anywhere in it restricts
        /// selection to rows whose own id is negative (see SetEnabledState).
        /// </summary>
        private List<long> ignoreList;

        /// <summary>
        /// Binds the row to one list item. Header items only show their caption. User items also
        /// store the callbacks and the profile, then refresh the icons, name, buttons and enabled
        /// state. The hover callback is registered last.
        /// </summary>
        public void SetInfo(int index, FriendsViewComponent.Item item, System.Action<FriendsCellComponent> onItemUpdate, Action onClick, Action onAddClick, Action onRemoveClick, FriendsViewComponent.Flags flags)
        {
            this.flags = flags;
            this.item = item;
            this.onItemUpdate = onItemUpdate;
            if (item.header == true)
            {
                // Headers take no part in navigation and stretch to the full width. User rows use
                // automatic navigation and a flexible width of 0.
                this.navigationType = NavigationType.None;
                this.header.SetText(item.keyCaption);
                this.headerContainer.SetActive(true);
                this.infoContainer.SetActive(false);

                if (this.layoutElement != null)
                {
                    this.layoutElement.flexibleWidth = 1f;
                }
            } else
            {
                this.navigationType = NavigationType.Auto;
                if (this.even != null)
                {
                    // Alternating background: rows at index 0, 2, 4 show the "even" component and
                    // odd rows hide it.
                    this.even.ShowHide(index % 2 == 0);
                }

                if (this.avatarLinker != null)
                {
                    this.avatarLinker.Get(out this.avatar);
                    this.avatar.SetInfo(item.info);
                }

                if (this.layoutElement != null)
                {
                    this.layoutElement.flexibleWidth = 0f;
                }

                this.headerContainer.SetActive(false);
                this.infoContainer.SetActive(true);

                this.onClick = onClick;
                this.onAddClick = onAddClick;
                this.onRemoveClick = onRemoveClick;

                // When an item carries both a profile and a request, the profile branch is used.
                // The request branch only fills in the sender name and sets the icons as for
                // Common.
                if (item.info != null)
                {
                    this.info = item.info;

                    for (int i = 0; i < this.icons.Length; ++i)
                    {
                        this.icons[i].SetState(this.info.listType);
                    }

                    this.username.SetText(this.info.userName);
                } else
                if (item.request != null)
                {
                    for (int i = 0; i < this.icons.Length; ++i)
                    {
                        this.icons[i].SetState(FriendsListType.Common);
                    }

                    this.username.SetText(item.request.GetSenderName());
                }

                this.SetCallback(this.onClick);

                // The add button starts hidden. UpdateButtons then decides, from the friend state,
                // the flags and the hover state, whether it or the remove button appears.
                this.addButton.Hide(AppearanceParameters.Default().ReplaceImmediately());
                this.addButton.SetCallback(this.OnAddClick);

                if (this.removeButton != null)
                {
                    this.removeButton.SetCallback(this.OnRemoveClick);
                }

                this.UpdateButtons(this.hovered);
                this.UpdateInfo();

                this.SetCallbackHover(this.OnHoverChanged);
            }
        }

        /// <summary>
        /// The enabled state is computed from the row's own data. A row is enabled when all of
        /// these hold: it is not a header; it is not in invite mode, or its user is online and
        /// invitable; its id is not in ignoreList; and, if ignoreList has any negative id, its own
        /// id is negative. Example: with ignoreList {5, -1}, a row for id 7 is disabled while a row
        /// for id -3 stays enabled.
        /// </summary>
        public override IInteractableComponent SetEnabledState(bool state)
        {
            var isIgnored = false;
            if (this.ignoreList != null)
            {
                if (this.ignoreList.Any(x => x < 0))
                {
                    isIgnored = true;
                }
            }

            base.SetEnabledState(this.item.header == false && (this.setAsInvite == false || (this.item.info.state == UserState.Online && this.item.info.canBeInvited == true)) && (this.ignoreList == null || this.ignoreList.Contains(this.info.serverUserId) == false) && ((isIgnored == true && this.info.serverUserId < 0L) || isIgnored == false));

            if (this.item.header == false)
            {
                this.UpdateButtons(this.hovered);
            }

            return this;
        }

        public void SetAsInvite(List<long> ignoreList)
        {
            this.ignoreList = ignoreList;
            // A null list turns invite mode off again.
            this.setAsInvite = ignoreList != null;
        }

        /// <summary>
        /// Re-reads the stored profile rather than using the passed state, then recomputes the
        /// enabled state and notifies the list.
        /// </summary>
        public void OnStateChanged(UserState state)
        {
            this.SetState(this.info);
            this.UpdateInfo();
        }

        /// <summary>
        /// Returns -1 when no profile is bound. The list only subscribes to ids above 0, so such
        /// rows never receive state updates.
        /// </summary>
        public long GetUserId()
        {
            if (this.info == null)
            {
                return -1L;
            }

            return this.info.serverUserId;
        }

        /// <summary>
        /// Recomputes the enabled state only when a profile is bound, but always invokes the update
        /// callback when one is set.
        /// </summary>
        private void UpdateInfo()
        {
            if (this.info != null)
            {
                this.SetEnabledState(true);
            }

            if (this.onItemUpdate != null) this.onItemUpdate(this);
        }

        /// <summary>
        /// Friends can only get the remove button and non-friends only the add button. Each one
        /// also needs its flag in flags and the pointer hovering. The other button is hidden
        /// immediately.
        /// </summary>
        private void UpdateButtons(bool hovered)
        {
            var isMyFriend = FriendsManager.IsMyFriend(this.info.serverUserId);
            if (isMyFriend == false)
            {
                if (this.addButton != null)
                {
                    this.addButton.ShowHide((this.flags & FriendsViewComponent.Flags.AddButton) != 0 && hovered == true, AppearanceParameters.Default().ReplaceImmediately());
                }
                if (this.removeButton != null)
                {
                    this.removeButton.Hide(AppearanceParameters.Default().ReplaceImmediately());
                }
            } else
            {
                if (this.removeButton != null)
                {
                    this.removeButton.ShowHide((this.flags & FriendsViewComponent.Flags.RemoveButton) != 0 && hovered == true, AppearanceParameters.Default().ReplaceImmediately());
                }
                if (this.addButton != null)
                {
                    this.addButton.Hide(AppearanceParameters.Default().ReplaceImmediately());
                }
            }
        }

        /// <summary>
        /// Clearing the update callback stops later UpdateInfo calls from reporting to a list that
        /// has released this row.
        /// </summary>
        public override void OnDeinit(Action callback)
        {
            base.OnDeinit(callback);

            this.onItemUpdate = null;
        }

        public override void OnManualEvent<T>(T data)
        {
            base.OnManualEvent(data);
        }

        public IProfile GetInfo()
        {
            return this.info;
        }

        public FriendsViewComponent.Item GetItem()
        {
            return this.item;
        }

        public void FireOnClick()
        {
            if (this.onClick != null) this.onClick();
        }

        /// <summary>
        /// Shows the invited mark only when the active social platform reports this profile as
        /// already invited.
        /// </summary>
        public void OnShowPanel()
        {
            if (SocialUtils.GetActive().IsInvited(this.info) == true)
            {
                this.invited.Show();
            }
        }

        public void OnHidePanel()
        {
            this.invited.Hide();
        }

        public void OnHoverChanged(bool state)
        {
            this.UpdateButtons(state);
        }

        /// <summary>
        /// Disables the row and hides the add button while the request is in flight. On success the
        /// row is restored as hovered and onAddClick runs. On error the error is raised and the row
        /// is restored without calling onAddClick.
        /// </summary>
        public void OnAddClick()
        {
            this.SetDisabled();
            this.addButton.Hide();

            FriendsManager.Add(this.info.serverUserId, () =>
            {
                // Unity's overloaded == treats a destroyed component as null, so a reply arriving
                // after the row was destroyed is ignored.
                if (this == null) return;

                this.SetEnabled();
                this.UpdateButtons(true);
                this.UpdateInfo();
                this.onAddClick();
            }, (err) =>
            {
                if (this == null) return;

                GameManager.RaiseError(err);
                this.SetEnabled();
                this.UpdateButtons(true);
                this.UpdateInfo();
            });
        }

        /// <summary>
        /// Follows the same pending/restore pattern as OnAddClick. On success it also clears the
        /// Common bit on the local profile before notifying the list.
        /// </summary>
        public void OnRemoveClick()
        {
            if (this.removeButton == null) return;

            this.SetDisabled();
            this.removeButton.Hide();

            FriendsManager.Remove(this.info.serverUserId, () =>
            {
                if (this == null) return;

                this.info.RemoveFromFriendList(FriendsListType.Common);
                this.SetEnabled();
                this.UpdateButtons(true);
                this.UpdateInfo();
                this.onRemoveClick();
            }, (err) =>
            {
                if (this == null) return;

                GameManager.RaiseError(err);
                this.SetEnabled();
                this.UpdateButtons(true);
                this.UpdateInfo();
            });
        }

        /// <summary>
        /// Sets the localized state text and its colour. Offline and Online use their own colours,
        /// and any other state uses colorBusy. The wrongVersion label appears only in invite mode
        /// for a profile that cannot be invited.
        /// </summary>
        public void SetState(IProfile friendInfo)
        {
            if (friendInfo == null) return;

            this.state.SetText(SocialUtils.GetStateText(friendInfo));
            Color stateColor = colorOffline;
            if (friendInfo.state == UserState.Offline)
            {
                stateColor = colorOffline;
            } else if (friendInfo.state == UserState.Online)
            {
                stateColor = colorOnline;
            } else
            {
                stateColor = colorBusy;
            }
            this.state.SetTextColor(stateColor);

            if (this.wrongVersion != null)
            {
                this.wrongVersion.ShowHide(this.setAsInvite == true && this.item.info.canBeInvited == false);
            }
        }

        /// <summary>
        /// The header caption and the state text are both localized, so they are set again when the
        /// language changes.
        /// </summary>
        public override void OnLocalizationChanged()
        {
            base.OnLocalizationChanged();

            if (this.item.header == true)
            {
                this.header.SetText(this.item.keyCaption);
            } else
            {
                if (this.info != null)
                {
                    this.SetState(this.info);
                }
            }
        }
    }
}
