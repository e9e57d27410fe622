/*
 * Keeps an ordered list of notifications and renders it as rows of NotificationsCellComponent,
 * rebuilding all rows whenever the list changes. New items go to the front, and a timed add starts
 * a coroutine that removes the item later. Each row gets Yes and No handlers that run the
 * manager's accept or decline request and show a shared loader while the result is applied. The
 * handlers then animate the row out, drop the notification from the local list and the manager,
 * and rebuild if the view is still visible. Row heights are measured from subject and body text at
 * a width that depends on whether the row has buttons.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MW2.Managers;
using MW2.Managers.Notifications;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;

namespace MW2.UI.Menu.NotificationsPopup.Components {

    public class NotificationsViewComponent : ListComponent {

        public WindowComponent acceptLoader;
        
        [Header("Notifications View Component")]
        public float contentWidth = 450f;
        public float contentWidthFull = 475f;
        public float heightPadding = 60f;
        public bool autoRead = true;

        private List<INotification> items = new List<INotification>();

        public IWindowNavigation GetFirstSelectable() {
            
            // Returns null when there is no first row, e.g. when the list is empty.
            var item = this.GetItem<NotificationsCellComponent>(0);
            if (item == null) return null;
            return item.GetFirstSelectable();

        }

        public void SetError() {
            
            this.Hide();
            
        }

        public void SetData(List<INotification> items) {

            // A copy is reversed so the last item of the source list is shown first, matching
            // AddItem, which inserts at the front.
            this.items = items.ToList();
            this.items.Reverse();
            this.UpdateData();

        }

        public void AddItem(INotification notification) {

            this.AddItem(notification, -1f);

        }

        public void AddItem(INotification notification, float timeout) {

            if (this.items == null) this.items = new List<INotification>();
            this.items.Insert(0, notification);
            this.UpdateData();

            // A negative timeout, which the one-argument overload passes, keeps the item until it
            // is removed some other way.
            if (timeout >= 0f) {

                // RemoveByTime removes by reference, so the index argument has no effect on which
                // item goes.
                this.StartCoroutine(this.RemoveByTime(this.items.Count - 1, notification, timeout));

            }

        }

        public void RemoveItem(INotification notification) {

            this.items.Remove(notification);
            this.UpdateData();
            
        }

        private IEnumerator RemoveByTime(int index, INotification notification, float timeout) {

            yield return new WaitForSeconds(timeout);
            this.RemoveItem(notification);

        }

        public override float GetRowHeight(int row) {

            var template = this.source as NotificationsCellComponent;
            var info = this.items[row] as INotificationText;
            // Acceptable notifications use the narrower width, leaving room for buttons, and
            // measurement uses the template cell's text components, e.g. heights of 20 and 40 plus
            // the default 60 padding give a 120 row.
            var width = info is INotificationAcceptable ? this.contentWidth : this.contentWidthFull;
            return template.subject.GetContentHeight(info.GetSubject(), new Vector2(width, 0f)) +
                template.body.GetContentHeight(info.GetBody(), new Vector2(width, 0f)) +
                this.heightPadding;

        }

        public void UpdateData() {

            if (this.items == null) return;

            this.BeginLoad();

            // The loader is hidden on each rebuild so that a loader shown by an earlier accept or
            // decline does not stay up.
            var loaderAppearance = AppearanceParameters.Default().ReplaceManual(true);
            this.acceptLoader.Hide(loaderAppearance);
            
            this.SetItems<NotificationsCellComponent>(this.items.Count, (element, index) => {

                if (index < 0 || index > this.items.Count - 1) return;
                
                element.SetTransformAs();
                element.Show();

                var notification = this.items[index];
                // Both handlers are declared before either is assigned so that the accept failure
                // path can call onNoEvent, falling back to the decline-and-remove flow.
                System.Action onYesEvent = null;
                System.Action onNoEvent = null;
                onYesEvent = () => {
                    
                    // The loader appears only after Accept succeeds, while ApplyAccept runs; if
                    // Accept fails nothing happens and the row stays.
                    NotificationsManager.Accept(notification as INotificationAcceptable, () => {

                        this.acceptLoader.Show(loaderAppearance);

                        NotificationsManager.ApplyAccept(notification, () => {

                            this.acceptLoader.Hide(loaderAppearance);
                            element.Hide(() => {

                                this.items.Remove(notification);
                                NotificationsManager.Remove(notification, () => {

                                    if (this.IsVisible() == true) {
                                        this.UpdateData();
                                    }

                                });

                            });

                        }, (resp) => {

                            this.acceptLoader.Hide(loaderAppearance);
                            onNoEvent();

                        });

                    }, () => {

                        // Nothing

                    });

                };

                onNoEvent = () => {
                    
                    System.Action hideInternal = () => {
                        
                        element.Hide(() => {

                            this.acceptLoader.Hide(loaderAppearance);
                            this.items.Remove(notification);
                            NotificationsManager.Remove(notification, () => {

                                if (this.IsVisible() == true) {
                                    this.UpdateData();
                                }

                            });

                        });

                    };

                    // The loader is shown first and hidden inside hideInternal once the row's hide
                    // animation ends.
                    this.acceptLoader.Show(loaderAppearance);
                    
                    if (notification is INotificationAcceptable) {
                        // A successful decline also starts ApplyDecline without waiting for it;
                        // success and failure both end in removing the row.
                        NotificationsManager.Decline(notification as INotificationAcceptable, () => {

                            NotificationsManager.ApplyDecline(notification, null, null, true);
                            hideInternal();

                        }, () => {

                            hideInternal();

                        });                        
                    } else {
                        
                        hideInternal();

                    }

                };
                
                element.SetInfo(notification, this.autoRead, onYesEvent, onNoEvent);

            });

            this.EndLoad();

        }

    }

}
