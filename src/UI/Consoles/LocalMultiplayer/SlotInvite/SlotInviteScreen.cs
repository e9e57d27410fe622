/*
 * Builds the choices for filling one slot of a local multiplayer lobby: invite an online friend,
 * join a local player on a spare joystick, or add one bot per AI complexity level.
 * OnParametersPass supplies the slot index, the ids already invited and the invite callback.
 * UpdateInfo rebuilds the list on init, on every show, and on each joystick connect or disconnect
 * while the screen is visible. The ids already invited decide which choices are enabled. Friend
 * and bot picks go back through onInvite, while a local player is joined directly through
 * MultiplayerManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.Managers.Multiplayer;
using MW2.UI.Consoles.Common.Friends;
using MW2.UI.Consoles.LocalMultiplayer.SlotInvite.Components;
using MW2.UI.Menu.Components;
using Rewired;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.Consoles.LocalMultiplayer.SlotInvite
{
    public class SlotInviteScreen : SlotInviteScreenBase, IConsoleSelector
    {
        public enum Type : byte
        {
            AddFriend,
            Bot,
            LocalPlayer,
        }

        private ListComponent list = null;
        private int slotIndex = 0;
        /// <summary>
        /// Negative ids count as local players. Positive ids other than the local profile's
        /// serverUserId count as online players. Bots whose serverUserId is listed here are left
        /// out.
        /// </summary>
        private List<long> invitedIds = null;
        
        private Action<IProfile, string> onInvite = null;

        public void OnParametersPass(int slotIndex, List<long> invitedIds, Action<IProfile, string> onInvite)
        {
            this.slotIndex = slotIndex;
            this.invitedIds = invitedIds;
            this.onInvite = onInvite;
        }
        
        public override void OnInit()
        {
            base.OnInit();
            this.GetLayoutComponent(out this.list, LayoutTag.LIST);
            this.UpdateInfo();
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            
            // Subscribed here and removed in OnHideBegin, so joystick changes rebuild the list
            // only while the screen is shown.
            MW2.Gameplay.Modules.Input.JoystickInputModule.onJoystickConnected.AddListener(this.OnJoystickConnected);
            MW2.Gameplay.Modules.Input.JoystickInputModule.onJoystickDisconnected.AddListener(this.OnJoystickDisconnected);

            this.UpdateInfo();

            var consoleKeys = this.GetModule<ConsoleKeys>();
            if (consoleKeys != null)
            {
                consoleKeys.Clear();
                consoleKeys.AddBackButton();
                consoleKeys.RegisterInput(() =>
                {
                    consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
                });
                consoleKeys.RegisterNoInput(() =>
                {
                });
                consoleKeys.ChangeInput();
            }
        }
        
        public override void OnHideBegin()
        {
            base.OnHideBegin();
            
            MW2.Gameplay.Modules.Input.JoystickInputModule.onJoystickConnected.RemoveListener(this.OnJoystickConnected);
            MW2.Gameplay.Modules.Input.JoystickInputModule.onJoystickDisconnected.RemoveListener(this.OnJoystickDisconnected);
        }

        private void OnJoystickConnected(Player player)
        {
            this.UpdateInfo();
        }

        private void OnJoystickDisconnected(Player player)
        {
            this.UpdateInfo();
        }

        public IWindowNavigation GetNavigationDefault()
        {
            // After UpdateInfo, item 0 is the add-friend row, so focus starts on its invite-friend
            // button.
            return this.list.GetItem<SlotItemButtonComponent>(0).GetNavigationDefault();
        }

        public void UpdateInfo()
        {
            var isHost = true;
            
            this.list.Clear();

            // Example: invitedIds {-1, 42} with a local serverUserId of 7 makes hasJoinLocal and
            // hasJoinServer both true, which disables the friend, local and bot choices alike.
            var hasJoinLocal = this.invitedIds.Any(id => id < 0);
            var hasJoinServer = this.invitedIds.Any(id => id > 0 && id != SocialUtils.GetActive().GetLocalProfile().serverUserId);
            
            var enabledAddFriend = !hasJoinLocal;
            var enabledAddBot = !hasJoinServer;
            
            var room = CustomGameManager.GetRoom();
            room.joystickPlayerChannelMapper.RefreshJoysticks();
            var hasFreeJoysticks = room.joystickPlayerChannelMapper.hasFreeJoysticks;

            // isHost is fixed to true, so this reduces to: no online invitees and at least one
            // free joystick.
            var enabledAddLocal = !hasJoinServer && hasFreeJoysticks == isHost;
            
            // Rows are added in a fixed order: add friend, local player, then bots.
            var item = this.list.AddItem<SlotItemButtonComponent>();
            item.SetInfo(Type.AddFriend, enabledAddFriend, null, this.DoInviteFriends);

            item = this.list.AddItem<SlotItemButtonComponent>();
            item.SetInfo(Type.LocalPlayer, enabledAddLocal, null, this.DoInviteLocalPlayer);

            // Example: bots A and B at one complexity and C at another, with A already invited,
            // yield two rows showing B and C.
            var bots = FriendsManager.GetBots().Where(x => !this.invitedIds.Contains(x.serverUserId));
            var aiComplexityArray = bots.GroupBy(x => x.aiComplexity).ToArray();
            foreach (var botGroup in aiComplexityArray)
            {
                var profile = botGroup.FirstOrDefault();
                
                item = this.list.AddItem<SlotItemButtonComponent>();
                item.SetInfo(Type.Bot, enabledAddBot, profile, () =>
                {
                    if (this.onInvite != null) this.onInvite.Invoke(profile, null);
                    this.Hide();
                });
            }
        }
        
        public void DoInviteLocalPlayer()
        {
            this.FlowAddLocalPlayer(this.OnLocalPlayerInvited);
        }

        /// <summary>
        /// The slot index doubles as the player channel and the controller number is one higher, so
        /// slot 2 joins with controller 3.
        /// </summary>
        private void OnLocalPlayerInvited()
        {
            var playerChannel = this.slotIndex;
            var controller = playerChannel + 1;
            
            MultiplayerManager.CustomJoinLocalPlayer(playerChannel, controller);
            
            this.Hide();
        }

        public void DoInviteFriends()
        {
            WindowBase window = null;
            // window is declared before Show so that the friend-picked callback can hide the
            // friends screen before this screen hides too.
            window = WindowSystem.Show<FriendsScreen>((x) =>
            {
                x.OnParametersPass((profile, customUserId) =>
                {
                    window.Hide();
                    
                    if (this.onInvite != null) this.onInvite.Invoke(profile, customUserId);
                  
                    this.Hide();
                }, this.invitedIds);
            });
        }
    }
}
