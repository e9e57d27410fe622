/*
 * Drives the post-match screen. OnParametersPass stores the battle results, drop and history item
 * before the screen is shown, and OnShowBegin then fills the view through SetInfo. The Continue,
 * Replay and Rematch buttons each set the result field and end by calling the stored onContinue
 * callback; Continue and Replay first disconnect and destroy the custom room. For multiplayer
 * matches SetInfo tears down the room, and RematchAwait then picks a teammate and listens for that
 * teammate's game request, which switches the rematch button into an invite state. The result
 * field keeps a second exit path from running, and OnHideBegin stops coroutines and clears rematch
 * state.
 */
using System;
using System.Linq;
using MW2.Gameplay;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.Managers.Notifications;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Mobile.Multiplayer.EndMatch.Components;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Analytics;
using UnityEngine.UI.Windows.Plugins.Localization;
using MW2.UI.Functions.RateUs.RateUs;
using UnityEngine.UI.Windows.Plugins.Flow;

namespace MW2.UI.Mobile.Multiplayer.EndMatch
{
    public class EndMatchScreen : EndMatchScreenBase
    {
        
        /// <summary>
        /// Which exit the player took. None means no choice yet, and the Do* handlers compare
        /// against it to ignore repeated or conflicting clicks.
        /// </summary>
        public enum Result : byte
        {
            None,
            Continue,
            Rematch,
            Replay
        }

        /// <summary>
        /// Reset to None in OnShowBegin, so the buttons work again each time the screen is shown.
        /// </summary>
        public Result result;

        /// <summary>
        /// Candidate labels for the DoDiscord button; OnInit picks one at random, so the array
        /// needs at least one key whenever that button exists.
        /// </summary>
        public LocalizationKey[] keyDiscord;
    
        private MapInfoComponent mapInfo;
        private PlayersComponent players;
        private ChestComponent chest;

        private RematchButtonComponent repeatButton;
        private ButtonComponent replayButton;
        private ButtonComponent continueButton;
        private ButtonComponent discordButton;
        private HintComponent hintComponent;

        /// <summary>
        /// The next four fields come from OnParametersPass and are nulled in OnDeinit.
        /// </summary>
        private Battle.Results battleResults;
        private Battle.BattleDropTO resultBattleDrop;
        private HistoryListTO.HistoryItem historyItem;
        private Action onContinue;

        private bool isVictory;
        
        /// <summary>
        /// Stays at -1 until RematchWaitingForPair stores the room slot to watch.
        /// </summary>
        private int rematchSlotIndex = -1;
        
        private Action rematchOnCompleted;
        /// <summary>
        /// Called by RematchOnRoomUpdated when the watched slot stops inviting and ends up empty.
        /// </summary>
        private Action remathcOnFailed;
        
        /// <summary>
        /// The teammate's pending game request, or null when there is none. Continue and Replay
        /// hand it back to NotificationsManager.ShowNotification.
        /// </summary>
        private INotificationGameRequest rematchNotification;
        /// <summary>
        /// Teammate chosen by RematchAwait; its user id filters which incoming requests count as a
        /// rematch invite.
        /// </summary>
        private HistoryListTO.HistoryItem.Player rematchInviteUserInfo;

        /// <summary>
        /// True while the local rematch request is pending; the notification coroutine waits for it
        /// to clear before deciding who rebuilds the match.
        /// </summary>
        private bool rematchRequested = false;

        /// <summary>
        /// Must run before the screen shows, because OnShowBegin reads historyItem and
        /// battleResults.
        /// </summary>
        public void OnParametersPass(Battle.Results battleResults, Battle.BattleDropTO resultBattleDrop, HistoryListTO.HistoryItem historyItem, Action onContinue)
        {
            this.battleResults = battleResults;
            this.resultBattleDrop = resultBattleDrop;
            this.historyItem = historyItem;
            this.onContinue = onContinue;
        }

        public override void OnInit()
        {
            base.OnInit();
            
            this.GetLayoutComponent(out this.mapInfo);
            this.GetLayoutComponent(out this.players);
            this.GetLayoutComponent(out this.chest);
            
            this.GetLayoutComponent(LayoutTag.RematchButton, out this.repeatButton);
            this.GetLayoutComponent(LayoutTag.ReplayButton, out this.replayButton);
            this.GetLayoutComponent(LayoutTag.ContinueButton, out this.continueButton);
            this.GetLayoutComponent(LayoutTag.DiscordButton, out this.discordButton);
            this.GetLayoutComponent(out this.hintComponent);
            
            // Keeps the replay button from appearing on its own with the screen; SetInfo decides
            // whether to show it.
            this.replayButton.showOnStart = false;

            if (this.discordButton != null)
            {
                // The int overload of Random.Range excludes the upper bound, so with three keys
                // the index is 0, 1 or 2.
                this.discordButton.SetText(this.keyDiscord[UnityEngine.Random.Range(0, this.keyDiscord.Length)]);
                this.discordButton.SetCallback(this.DoDiscord);
            }
        }

        public override void OnDeinit(Action callback)
        {
            base.OnDeinit(callback);

            this.battleResults = null;
            this.resultBattleDrop = null;
            this.historyItem = null;
            this.onContinue = null;
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();
            
            // Stops the notification coroutine, which is owned by this screen, so it cannot call
            // DoRematch after the screen hides.
            ME.Coroutines.StopAll(this);

            // Always clears the pending request and flag. It only hides the button and
            // unsubscribes when the result is Rematch.
            this.OnRematchCancel();
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            
            this.result = Result.None;

            this.SetInfo(this.historyItem);
            
            {
                // Rebuilds console navigation. With input present, the continue button is added as
                // a vertical-axis selector; the no-input handler does nothing.
                var consoleKeys = this.GetModule<ConsoleKeys>();
                if (consoleKeys != null)
                {
                    consoleKeys.Clear();
                    consoleKeys.AddAction(null);
                    consoleKeys.RegisterInput(() =>
                    {
                        consoleKeys.AddSelector(this.continueButton, ConsoleKeys.Axis.Vertical);
                    });
                    consoleKeys.RegisterNoInput(() =>
                    {
                        
                    });
                    
                    consoleKeys.ChangeInput();
                }
            }
            
            // Logs the local battle status together with the local profile's games count.
            Analytics.SendEvent("Multiplayer", "EndMatch", string.Format("Result: {0}", this.battleResults.localStatus),
                SocialUtils.GetActive().GetLocalProfile().stat.gamesCount.ToString());
        }

        public void SetInfo(HistoryListTO.HistoryItem historyItem)
        {
            // A user id below zero marks a bot. First throws if the local server user id is not
            // among the players.
            var isNotBotMatch = historyItem.matcher == BattleMatcherType.Multiplayer;
            var isVictory = historyItem.players.First(x => x.userInfo.userId == SocialUtils.GetActive().GetLocalProfile().serverUserId).win;
            var hasBots = historyItem.players.Any(x => x.userInfo.userId < 0);
            
            this.isVictory = isVictory;
            
            this.mapInfo.SetInfo(historyItem);
            this.players.SetInfo(historyItem, this.DoOpenProfile);

            if (this.chest != null)
            {
                // The chest appears only for a non-custom win with a drop. For example, a
                // multiplayer win with a null drop hides it.
                var showChest = historyItem.matcher != BattleMatcherType.Custom && isVictory == true && this.resultBattleDrop != null;
                this.chest.GetLayoutRoot().ShowHide(showChest);
                if (showChest == true)
                {
                    var chestInfo = ChestsManager.GetItem(this.resultBattleDrop.slotChest.clientId);
                    this.chest.SetInfo(chestInfo, resultBattleDrop.IsNoSlot());
                }
            }

            if (this.hintComponent != null)
            {
                this.hintComponent.GetLayoutRoot().ShowHide(this.isVictory == false);
            }

            // Rematch is offered only for multiplayer matches outside an active skirmish.
            this.repeatButton.ShowHide(isNotBotMatch && CampaignManager.IsSkirmishActive() == false);
            this.repeatButton.SetCallback(this.DoRematch);

            this.replayButton.SetCallback(this.DoReplay);
            // Replay is hidden in the campaign and in emulator matches, and it stays visible but
            // disabled whenever any bot took part.
            this.replayButton.ShowHide(CampaignManager.IsActive() == false && Battle.current.matchingParameters.emulator == false);
            this.replayButton.SetEnabledState(!hasBots);

            this.continueButton.SetCallback(this.DoContinue);
            
            // The old connection and room are torn down first, so rematch listening only starts
            // once the previous room is gone.
            if (historyItem.matcher == BattleMatcherType.Multiplayer)
            {
                Debug.LogWarning($"" +
                                 $"Custom Game State: " +
                                $"{CustomGameManager.IsInRoom()}, " +
                                $"Matcher: {historyItem.matcher}");
                
                MultiplayerManager.Disconnect(() =>
                {
                    CustomGameManager.DestroyCurrentRoom(() =>
                    {
                        MultiplayerManager.CleanUp();
                        
                        this.RematchAwait();
                    });
                });
            }
        }

        public void DoDiscord()
        {
            Application.OpenURL(LocalizationSystem.Get("Discord|Link"));
        }

        public void RematchAwait()
        {
            HistoryListTO.HistoryItem.Player rematchInviteUserInfo = default;
            
            // Stays 0 if the local user is not found in the player list.
            var myTeamId = 0;
            for (var i = 0; i < historyItem.players.Length; i++)
            {
                if (historyItem.players[i].userInfo.userId == SocialUtils.GetActive().GetLocalProfile().serverUserId)
                {
                    myTeamId = historyItem.players[i].playerInfo.team;
                    break;
                }
            }

            // Takes the first player on the local team who is not the local user. If there is
            // none, rematchInviteUserInfo keeps its default value.
            for (var i = 0; i < historyItem.players.Length; i++)
            {
                if (historyItem.players[i].playerInfo.team == myTeamId &&
                    historyItem.players[i].userInfo.userId != SocialUtils.GetActive().GetLocalProfile().serverUserId)
                {
                    rematchInviteUserInfo = historyItem.players[i];
                    break;
                }
            }

            this.rematchInviteUserInfo = rematchInviteUserInfo;

            this.OnRematchListen();
        }

        /// <summary>
        /// Marks the local rematch request as sent, which holds the notification coroutine in its
        /// wait loop, and locks the button in its sent state.
        /// </summary>
        public void OnRematchRequested()
        {
            this.rematchRequested = true;
            
            this.repeatButton.SetDisabled();
            this.repeatButton.ShowRematchSendState();
        }
        
        /// <summary>
        /// Clearing the flag lets a waiting notification coroutine continue.
        /// </summary>
        public void OnRematchRoomCreated()
        {
            this.rematchRequested = false;
        }
        
        /// <summary>
        /// Called on hide and when the tracked request is removed. The early return leaves the
        /// button and subscriptions untouched unless a rematch was chosen.
        /// </summary>
        public void OnRematchCancel()
        {
            this.rematchNotification = null;
            this.rematchRequested = false;

            if (this.result != Result.Rematch)
            {
                return;
            }

            this.result = Result.None;
            
            this.repeatButton.Hide();

            this.CleanUpRematch();
        }

        /// <summary>
        /// Removes the notification handlers and the room update handler that RematchAwait and
        /// RematchWaitingForPair registered.
        /// </summary>
        private void CleanUpRematch()
        {
            NotificationsManager.UnsubscribeForIncoming(this.OnRematchNewNotification, null, this.OnRematchRemoveNotification);
            
            var room = CustomGameManager.GetRoom();
            if (room != null)
            {
                room.UnregisterUpdate(this.RematchOnRoomUpdated);
            }
        }
        
        public void OnRematchListen()
        {
            NotificationsManager.SubscribeForIncoming(this.OnRematchNewNotification, null, this.OnRematchRemoveNotification);
        }

        public INotificationGameRequest GetRematchNotification()
        {
            return this.rematchNotification;
        }

        public HistoryListTO.HistoryItem.Player GetRematchUserInfo()
        {
            return this.rematchInviteUserInfo;
        }

        private void OnRematchNewNotification(INotification notification)
        {
            // Runs as a coroutine owned by this screen, so ME.Coroutines.StopAll in OnHideBegin
            // ends it.
            ME.Coroutines.Run(this.OnRematchNewNotification_YIELD(notification), this);
        }

        private void OnRematchRemoveNotification(INotification notification)
        {
            // Only the tracked request matters. Because result is set to None first,
            // OnRematchCancel then just clears the request and flag and returns early.
            if (notification == this.rematchNotification)
            {
                this.result = Result.None;
                
                this.OnRematchCancel();
            }
        }
        
        private System.Collections.Generic.IEnumerator<byte> OnRematchNewNotification_YIELD(INotification notification)
        {
            var nt = notification as INotificationGameRequest;
            if (nt != null)
            {
                var pairId = this.rematchInviteUserInfo.userInfo.userId;
                // Only Unranked2x2 requests sent by the chosen teammate are handled; any other
                // notification is left alone.
                if (nt.GetBattleType() == BattleType.Unranked2x2 && nt.GetSenderId() == pairId)
                {
                    // The regular popup is hidden, and the rematch button shows the sender's name
                    // instead.
                    NotificationsManager.HideNotification(notification);
                    
                    this.repeatButton.ShowRematchState(nt.GetSenderName());

                    this.rematchNotification = nt;

                    // Yields once per frame until OnRematchRoomCreated or OnRematchCancel clears
                    // the flag.
                    while (this.rematchRequested == true)
                    {
                        yield return 0;
                    }
                    
                    var room = CustomGameManager.GetRoom();
                    // Tie-break so that only one side rebuilds the match: the host with the larger
                    // server user id. With a local id of 120 and a pair id of 87, this side tears
                    // down and calls DoRematch.
                    if (room != null && room.IsHost() == true && SocialUtils.GetActive().GetLocalProfile().serverUserId > pairId)
                    {
                        MultiplayerManager.Disconnect(() =>
                        {
                            CustomGameManager.DestroyCurrentRoom(() =>
                            {
                                // If the player picked Continue or Replay during the teardown, the
                                // rematch is dropped.
                                if (this.result == Result.Continue || this.result == Result.Replay)
                                {
                                    return;
                                }

                                // DoRematch returns unless result is None, so it is reset right
                                // before the call.
                                this.result = Result.None;

                                this.DoRematch();
                            });
                        });
                    }
                }
            }
        }
        
        /// <summary>
        /// Expects a current room, since it registers on it directly. Each room update then checks
        /// the stored slot.
        /// </summary>
        public void RematchWaitingForPair(int slotIndex, Action onCompleted, Action onFailed)
        {
            this.rematchSlotIndex = slotIndex;
            
            this.rematchOnCompleted = onCompleted;
            this.remathcOnFailed = onFailed;
            
            var room = CustomGameManager.GetRoom();
            room.RegisterUpdate(this.RematchOnRoomUpdated);
        }

        /// <summary>
        /// Once the slot stops inviting, the handler unregisters itself and calls exactly one of
        /// the callbacks: the completed one if the slot is occupied, the failed one if it is empty.
        /// </summary>
        private void RematchOnRoomUpdated()
        {
            Debug.Log($"RematchOnRoomUpdated");
            
            var room = CustomGameManager.GetRoom();

            var slot = room.GetSlot(this.rematchSlotIndex);
            
            if (slot.IsInviting() == false)
            {
                room.UnregisterUpdate(this.RematchOnRoomUpdated);
                
                if (slot.IsEmpty() == false)
                {
                    if (this.rematchOnCompleted != null) this.rematchOnCompleted();
                }
                else
                {
                    if (this.remathcOnFailed != null) this.remathcOnFailed();
                }
            }
        }

        public void DoOpenProfile(long userId)
        {
            // iPhone and Android open the profile popup; every other platform opens the console
            // profile screen.
            if (WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.IPhonePlayer ||
                WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.Android)
            {
                WindowSystem.Show<UI.Mobile.Profile.ProfilePopup.ProfilePopupScreen>(screen =>
                {
                    screen.OnParametersPass(userId);
                });
            }
            else
            {
                WindowSystem.Show<UI.Consoles.Profile.Profile.ProfileScreen>(screen =>
                {
                    screen.OnParametersPass(userId);
                });
            }
        }

        /// <summary>
        /// Accepted only from None. Unlike Continue and Replay, it does not disconnect here; it
        /// only clears the pending request and hands control to onContinue.
        /// </summary>
        public void DoRematch()
        {
            if (this.result != Result.None)
            {
                return;
            }

            this.result = Result.Rematch;
            this.rematchNotification = null;

            if (this.onContinue != null) this.onContinue();
        }
        
        /// <summary>
        /// Accepted from None or Rematch, so a replay can override a pending rematch but a second
        /// Replay or Continue click is ignored.
        /// </summary>
        public void DoReplay()
        {
            if (this.result == Result.Replay || this.result == Result.Continue)
            {
                return;
            }

            this.result = Result.Replay;
            
            // Unsubscribes before disconnecting so no new invite is handled during teardown.
            this.CleanUpRematch();

            MultiplayerManager.Disconnect(() =>
            {
                CustomGameManager.DestroyCurrentRoom(() =>
                {
                    MultiplayerManager.CleanUp();
                    
                    // Hands any pending teammate request back as a normal notification.
                    NotificationsManager.ShowNotification(this.rematchNotification);
                
                    if (this.onContinue != null) this.onContinue();
                });
            });
        }

        public void DoContinue()
        {
            if (this.result == Result.Replay || this.result == Result.Continue)
            {
                return;
            }

            this.result = Result.Continue;

            this.CleanUpRematch();

            MultiplayerManager.Disconnect(() =>
            {
                CustomGameManager.DestroyCurrentRoom(() =>
                {
                    MultiplayerManager.CleanUp();
                    
                    this.CleanUpRematch();
                    
                    NotificationsManager.ShowNotification(this.rematchNotification);

                    // After a win, RateUsManager.CheckRateUs gets two callbacks: the first opens
                    // the rate-us flow and continues when it ends, the second continues directly.
                    // A loss continues straight away.
                    if (isVictory)
                        RateUsManager.CheckRateUs(() => this.FlowFunctionRateUs(routes => { if(this.onContinue != null) this.onContinue(); }),
                            () => { if (this.onContinue != null) this.onContinue(); }); 
                    else
                        if (this.onContinue != null) this.onContinue();
                });
            });
        }
    }
}
