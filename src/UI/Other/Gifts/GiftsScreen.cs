/*
 * Lists gift cargo and opens one when its item is clicked. The caller passes the cargo list before
 * showing. UpdateItems rebuilds every item from that list, pairing each cargo with the gift
 * CraftManager derives from it and binding a click that opens the cargo at that index. Opening
 * calls the local profile's UseCargo behind an async loader. On failure the list is redrawn; on
 * success the item is removed. Once no cargo is left, the profile is fetched again and the window
 * hides.
 */
namespace MW2.UI.Other.Gifts {
    using System.Collections.Generic;
    using ME;
    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Modules;
    using Managers;
    
    public class GiftsScreen : GiftsScreenBase, IConsoleSelector {

        private ListComponent gifts;

        /// <summary>
        /// Shared with the caller; UpdateItems and the empty check in RemoveItemByIndex read its
        /// current Count.
        /// </summary>
        private List<ServerApi.Gifts.CargoTO> data;

        public void OnParametersPass(List<ServerApi.Gifts.CargoTO> data) {
            
            this.data = data;
            
        }
        
        public override void OnInit() {
            
            base.OnInit();

            this.GetLayoutComponent(out this.gifts);

        }

        public override void OnShowBegin() {
            
            base.OnShowBegin();
            
            this.UpdateItems();
            
            var consoleKeys = this.GetModule<ConsoleKeys>();
            if (consoleKeys != null) {

                consoleKeys.Clear();
                
                consoleKeys.AddAction();
                consoleKeys.AddBackButton();
                consoleKeys.RegisterInput(() => {
                    
                    consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
                    
                });
                consoleKeys.RegisterNoInput(() => {
                    
                });
                consoleKeys.ChangeInput();
                
            }

            var noConsoleKeys = this.GetModule<NoConsoleKeys>();
            if (noConsoleKeys != null) {
                
                noConsoleKeys.SetBackCallback(null);
                
            }
            
        }
        
        public IWindowNavigation GetNavigationDefault() {
            
            return this.gifts.GetItem<IWindowNavigation>(0);
            
        }

        public void UpdateItems() {
            
            this.gifts.BeginLoad();
            // Each click handler captures its item's index when built, so handlers stay in step
            // with data only because the whole list is rebuilt after every change.
            this.gifts.SetItems<Components.GiftItemComponent>(this.data.Count, (item, index) => {

                var gift = MW2.Managers.CraftManager.GetGift(this.data[index]);
                item.SetInfo(this.data[index], gift);
                item.SetCallback(() => this.DoOpenCargo(index));

            });
            this.gifts.EndLoad();
            
            var consoleKeys = this.GetModule<ConsoleKeys>();
            if (consoleKeys != null) {
                // Input is re-applied after the rebuild so the console selector works on the new
                // items.
                consoleKeys.ChangeInput();
            }
            
        }

        private void UpdateCallbacks() {

            this.gifts.SetItems<Components.GiftItemComponent>(this.data.Count, (item, index) => {
                item.SetCallback(() => this.DoOpenCargo(index));
            });

        }

        private void RemoveItemByIndex(int index) {

            // The view is taken out of the list component and then the whole list is rebuilt from
            // data, so the remaining items get fresh indices.
            this.gifts.RemoveItem(this.gifts.GetItem(index, true));
            this.UpdateItems();
            // When no cargo is left, the profile is reloaded from the server. On error the local
            // profile is left as it was, and the window hides in either case.
            if (this.data.Count == 0) {
                
                WindowSystem.ShowAsyncLoader(null);
                NetworkManager.GetProfile((profileResponse) => {

                    if (profileResponse.WithError() == false) {
                        
                        SocialUtils.GetActive().SetLocalProfile(profileResponse.data);
                        
                    }

                    WindowSystem.HideAsyncLoader();
                    this.Hide();
                    
                });

            }

        }

        private void DoOpenCargo(int index) {
            
            WindowSystem.ShowAsyncLoader(null);
            // The loader stays up until UseCargo answers; the index passed is the item's position
            // in the list.
            SocialUtils.GetActive().GetLocalProfileForEdit().UseCargo(index, (result) => {

                WindowSystem.HideAsyncLoader();
                
                // A failed open redraws the list from data; success removes the item and may close
                // the window.
                if (result == false) {

                    this.UpdateItems();

                } else {

                    this.RemoveItemByIndex(index);

                }
                
            });
            
        }
        
    }
    
}
