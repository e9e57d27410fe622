/*
 * Listens to the notifications manager for incoming and removed notifications while the screen is
 * initialised, and on each show replays notifications that are still new. Each incoming
 * notification is routed by kind. Profile-merge requests open a two-button request popup whose
 * answer accepts or declines the merge, warning-priority text notifications join the view with a
 * timeout, and console-action notifications run their command. After each change the console key
 * selector is registered again, so controller focus lands on the first notification row or is
 * hidden when the view is not visible.
 */
using System;
using System.Collections.Generic;
using MW2.Managers;
using MW2.Managers.Console;
using MW2.Managers.Notifications;
using MW2.UI.Menu.NotificationsPopup.Components;
using MW2.UI.Mobile.RequestPopup;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Menu.NotificationsPopup {


    public class NotificationsPopupScreen : NotificationsPopupScreenBase {

        public float timeout = 5f;
        private NotificationsViewComponent view;
        
        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent(out this.view);

            // The subscription made here is undone in OnDeinit with the same handlers; the middle
            // argument is null in both.
            NotificationsManager.SubscribeForIncoming(this.OnNewNotification, null, this.OnRemoveNotification);

        }

        public override void OnDeinit(Action callback) {

            base.OnDeinit(callback);

            NotificationsManager.UnsubscribeForIncoming(this.OnNewNotification, null, this.OnRemoveNotification);

        }

        public override void OnShowBegin() {

            base.OnShowBegin();

            // Only notifications whose IsNew returns true are replayed, and they go through the
            // same routing as live ones.
            NotificationsManager.GetList((list) => {

                for (int i = 0; i < list.Count; ++i) {

                    this.OnNewNotification(list[i]);

                }

            }, (x) => { return x.IsNew(); });

            this.UpdateConsoleKeys();

        }

        void OnRemoveNotification(INotification notification) {

            this.view.RemoveItem(notification);
            this.UpdateConsoleKeys();

        }

        void OnNewNotification(INotification notification) {

            if (notification is INotificationProfileMerge) {

                var notificationProfileMerge = notification as NotificationProfileMerge;
                WindowSystem.Show<RequestPopupScreen>((x) => {
                    
                    x.OnParametersPass(RequestPopupScreen.Buttons.Button1 | RequestPopupScreen.Buttons.Button2, new LocalizationKey(notificationProfileMerge.subject),
                        new LocalizationKey(notificationProfileMerge.GetBody()),
                        new LocalizationKey("MobileUI|PvPWarning|ButtonNo"),
                        new LocalizationKey("MobileUI|PvPWarning|ButtonOk"),
                        (result) => {

                            // Button2 accepts; any other result, including Button1, declines.
                            if (result == RequestPopupScreen.Buttons.Button2) {

                                NotificationsManager.Accept(notification as INotificationAcceptable, () => {

                                    // Remove is started before ApplyAccept, and neither waits for
                                    // the other.
                                    NotificationsManager.Remove(notification, () => { });
                                    NotificationsManager.ApplyAccept(notificationProfileMerge, () => {}, (res) => { });

                                }, () => {});

                            } else {

                                NotificationsManager.Decline(notification as INotificationAcceptable, () => {

                                    NotificationsManager.Remove(notification, () => { });
                                    NotificationsManager.ApplyDecline(notificationProfileMerge, () => {}, (res) => { });

                                }, () => {});

                            }

                        });

                });

                // Returning here skips UpdateConsoleKeys; the merge never enters the view.
                return;

            } else if (notification is INotificationText && notification.GetPriority() == NotificationPriority.Warning) {

                // For example, with the default timeout of 5, a warning stays for five seconds
                // before the view removes it.
                this.view.AddItem(notification, this.timeout);

            } else if (notification is INotificationConsoleAction) {
                
                ConsoleManager.instance.OnCommand((notification as INotificationConsoleAction).GetAction());
                
            }

            this.UpdateConsoleKeys();

        }

        private void UpdateConsoleKeys() {

            var console = this.GetModule<ConsoleKeys>();
            if (console != null) {

                // The callback checks visibility when the input runs, not at registration.
                console.RegisterInput(() => {

                    if (this.view.IsVisibleSelf() == true) {

                        var first = this.view.GetFirstSelectable();
                        if (first != null) {
                            console.AddSelector(first, ConsoleKeys.Axis.Vertical);
                        }

                    } else {

                        console.HideSelector();

                    }

                });

                console.RegisterNoInput(() => {

                });

                console.ChangeInput();

            }

        }

    }

}
