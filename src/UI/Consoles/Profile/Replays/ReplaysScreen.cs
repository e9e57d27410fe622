/*
 * Console screen listing battle replays for the profile passed in before showing, or the best
 * battles when that profile is null. Each show reloads the list and resets the console keys.
 * Console input builds and shows a vertical selector from the list's default navigation target.
 * Choosing an entry marks it as server-stored and opens the waiting screen with it.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Modules;
using MW2.ServerApi;
using MW2.Managers.SocialPlatforms;
using MW2.UI.BattlePreparing.Waiting;
using MW2.UI.Consoles.Profile.Replays.Components;

namespace MW2.UI.Consoles.Profile.Replays {
    public class ReplaysScreen : ReplaysScreenBase, IConsoleSelector {

        private IProfile profile;

        private ReplaysComponent replays;

        public void OnParametersPass(IProfile profile) {

            // Must be passed before the screen shows, since OnShowBegin reloads with the stored
            // value. Null requests the best-battles list.
            this.profile = profile;
            
        }
        
        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent(out this.replays, LayoutTag.Main);
            
        }

        public override void OnShowBegin() {
            
            base.OnShowBegin();

            // Reloading on every show means returning to the screen fetches the history again.
            this.SetInfo(this.profile);
            
            var consoleKeys = this.GetModule<ConsoleKeys>();
            if (consoleKeys != null) {
                
                consoleKeys.Clear();

                consoleKeys.AddAction();
                consoleKeys.AddBackButton();

                consoleKeys.RegisterInput(() => {

                    consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
                    consoleKeys.ShowSelector(this.GetNavigationDefault());
                    
                });
                consoleKeys.RegisterNoInput(() => {});
                // The selector starts hidden and appears through the registered input callback.
                consoleKeys.HideSelector();
                
            }
            
            var noConsoleKeys = this.GetModule<NoConsoleKeys>();
            if (noConsoleKeys != null) {
                
                noConsoleKeys.SetBackCallback(null);
                
            }
            
        }

        public IWindowNavigation GetNavigationDefault() {

            return this.replays.GetNavigationDefault();

        }

        public void SetInfo(IProfile profile) {
            
            this.replays.SetInfo(profile, this.DoShowReplay);
            
        }
        
        private void DoShowReplay(HistoryListTO.HistoryItem historyItem) {
            
            // The storage type is set on the entry object itself before it is handed to the
            // waiting screen.
            historyItem.storageType = MW2.Managers.Replays.ReplayStorageBase.StorageType.Server;
            WindowSystem.Show<WaitingScreen>(x => x.OnParametersPass(historyItem));
            
        }
        
    }

}
