/*
 * Drives one row of the slot invite list. Each row holds three alternative buttons: invite a
 * friend, invite a local player, or add a bot. SetInfo hides all three, then shows only the one
 * matching the requested type and gives it the click action and enabled state; a bot row also
 * fills in the avatar and name. GetNavigationDefault then picks whichever button is visible for
 * controller focus.
 */
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Menu.Components;
using System;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Consoles.LocalMultiplayer.SlotInvite.Components
{
    public class SlotItemButtonComponent : WindowComponent
    {
        public ButtonComponent botButton = null;
        public LinkerComponent botAvatar = null;
        public TextComponent botName = null;
        public ButtonComponent inviteFriend = null;
        public ButtonComponent inviteLocalPlayer = null;

        /// <summary>
        /// Checked in the order friend, then local player, then bot. The bot button is the fallback
        /// when neither of the other two is visible.
        /// </summary>
        public IWindowNavigation GetNavigationDefault()
        {
            if (this.inviteFriend.IsVisible())
            {
                return this.inviteFriend;
            }
            if (this.inviteLocalPlayer.IsVisible())
            {
                return this.inviteLocalPlayer;
            }

            return this.botButton;
        }

        public void SetInfo(SlotInviteScreen.Type type, bool enabledState, IBotProfile botInfo = null, Action onClick = null)
        {
            // Hiding all three first means only the button for type is visible afterwards. A type
            // outside the three cases leaves the row with no visible button.
            this.botButton.Hide();
            this.inviteFriend.Hide();
            this.inviteLocalPlayer.Hide();

            switch (type)
            {
                case SlotInviteScreen.Type.AddFriend:
                    {
                        this.inviteFriend.Show();
                        this.inviteFriend.SetCallback(onClick);
                        this.inviteFriend.SetEnabledState(enabledState);
                        break;
                    }
                case SlotInviteScreen.Type.Bot:
                    {
                        this.botButton.Show();
                        this.botButton.SetCallback(onClick);
                        this.botButton.SetEnabledState(enabledState);

                        // Bot rows dereference botInfo, so the Bot type needs a non-null profile
                        // even though the parameter defaults to null.
                        this.botAvatar.Get<ProfileAvatarComponent>().SetInfo(botInfo.avatarIndex, botInfo.avatarBorderIndex);
                        this.botName.SetText(botInfo.userName);
                        break;
                    }
                case SlotInviteScreen.Type.LocalPlayer:
                    {
                        this.inviteLocalPlayer.Show();
                        // The local player button receives enabledState like the other two
                        // types.
                        this.inviteLocalPlayer.SetCallback(onClick);
                        this.inviteLocalPlayer.SetEnabledState(enabledState);

                        break;
                    }
            }
        }
    }
}
