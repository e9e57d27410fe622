/*
 * Loads a profile's battle history, or the best battles when no profile is given, and fills the
 * list with one item per entry. SetInfo starts loading and picks the request. Both requests share
 * one response handler: on error it shows a retry button, otherwise it builds the items
 * asynchronously. Either way it then refreshes console input. GetNavigationDefault points console
 * navigation at the retry button when it is visible, otherwise at the first item.
 */
using System;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Localization;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;

namespace MW2.UI.Consoles.Profile.Replays.Components {
    public class ReplaysComponent : ListComponent {

        public LinkerComponent linker;
        /// <summary>
        /// Fetched from the linker at each SetInfo call, so GetNavigationDefault must not run
        /// before the first SetInfo.
        /// </summary>
        ButtonComponent button;

        public IWindowNavigation GetNavigationDefault() {

            if (this.button.IsVisible() == true) return this.button;
            
            var item = this.GetItem<ReplaysItemComponent>(0);
            if (item == null) return null;
            
            return item.GetNavigationDefault();

        }

        public override void OnShowBegin() {
            
            base.OnShowBegin();
            if (this.scrollRect != null) {
                
                // Both axes are reset on every show, so a reopened list does not keep its previous
                // scroll offset.
                this.scrollRect.verticalNormalizedPosition = 0f;
                this.scrollRect.horizontalNormalizedPosition = 0f;
                
            }
            
        }

        public void SetInfo(IProfile profile, Action<HistoryListTO.HistoryItem> callback) {

            linker.Get(ref this.button);
            this.button.Hide();

            // Captured by the item lambdas. It is assigned below before either request is sent, so
            // the handlers see the final value.
            var showRating = false;
            
            this.BeginLoad();
            Action<ResponseData<HistoryListTO>> eventData = (response) => {
                // The response can arrive after the component was destroyed or hidden. Unity's
                // overloaded null check covers destruction, and in either case nothing is updated.
                if (this == null || this.IsVisible() == false) return;
                
                if (response.WithError() == true) {

                    this.button.Show();
                    // Retry reruns the whole SetInfo with the same profile and callback, which
                    // hides the button again and restarts loading.
                    this.button.SetCallback(() => {
                        
                        this.SetInfo(profile, callback);
                        
                    });
                    
                    this.EndLoad();
                    var consoleKeys = this.GetWindow().GetModule<ConsoleKeys>();
                    if (consoleKeys != null) consoleKeys.ChangeInput();
                    
                } else {

                    // Marks the halfway point: the data has arrived, but the items are still being
                    // built.
                    this.SetLoadProgress(50);
                    var data = response.data.list;
                    this.SetItemsAsync<ReplaysItemComponent>(data.Count, () => {
                        
                        this.EndLoad();
                        var consoleKeys = GetWindow().GetModule<ConsoleKeys>();
                        if (consoleKeys != null) consoleKeys.ChangeInput();
                        
                        // Items are shown only after every one has been built, so the list appears
                        // at once.
                        this.ForEach<ReplaysItemComponent>((x, idx) => x.Show());
                        
                    }, (item, index) => {
                        
                        item.SetTransformAs<ReplaysItemComponent, WindowComponent>(source: this);
                        item.SetInfo(index, data[index], () => {

                            // Each item's click hands its own history entry to the caller's
                            // callback.
                            callback.Invoke(data[index]);

                        }, showRating);

                    });
                    
                }
                
            };

            if (profile != null) {
                
                showRating = true;
                NetworkManager.GetBattlesHistory(profile.serverUserId, eventData);
                
            } else {

                showRating = false;
                NetworkManager.GetBattlesHistoryBest(eventData);
                
            }
            
        }

    }

}
