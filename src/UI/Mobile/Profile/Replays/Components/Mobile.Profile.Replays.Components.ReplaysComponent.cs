/*
 * Fills a list with battle history entries from the server: a given profile's battles, or the best
 * battles when the profile is null. A load state spans the request. On error, a linked retry
 * button reloads with the same arguments. On success, one ReplaysItemComponent is created per
 * entry, and each forwards its entry to the caller's callback when played.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Gameplay.Modules.Mods;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Mobile.Profile.Replays.Components;
using System;
using System.Linq;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;

namespace MW2.UI.Mobile.Profile.Replays.Components
{
    public class ReplaysComponent : ListComponent
    {
        public LinkerComponent linker;

        private ButtonComponent button;

        public ReplaysComponent() {  }

        /// <summary>
        /// Returns the first list item, used as the default navigation target.
        /// </summary>
        public IWindowNavigation GetNavigationDefault()
        {
            return this.GetItem<IWindowNavigation>(0);
        }

        public void SetInfo(IProfile profile, Action<HistoryListTO.HistoryItem> callback)
        {
            this.linker.Get<ButtonComponent>(ref this.button);
            this.button.Hide();

            this.BeginLoad();

            var itemsCallback = new Action<ResponseData<HistoryListTO>>((response) =>
            {
                // Drops replies that arrive after the component is gone or hidden.
                if (this == null || this.IsVisible() == false) return;

                if (response.WithError())
                {
                    this.button.Show();
                    this.button.SetCallback(() =>
                    {
                        this.SetInfo(profile, callback);
                    });

                    this.EndLoad();
                }
                else
                {
                    var listTO = response.data;

                    var list = listTO.list;

                    // Items are built asynchronously. EndLoad and the console input refresh run
                    // only once the whole list is ready.
                    this.SetItemsAsync<ReplaysItemComponent>(list.Count, () =>
                    {
                        this.EndLoad();

                        var consoleGamepad = this.GetWindow().GetModule<UnityEngine.UI.Windows.Modules.ConsoleKeys>();
                        if (consoleGamepad != null) consoleGamepad.ChangeInput();
                    }, (item, index) =>
                    {
                        item.SetTransformAs<ReplaysItemComponent, UnityEngine.UI.Windows.WindowComponent>(this.source);
                        item.SetInfo(list[index], () =>
                        {
                            // Each item's play action hands back its own history entry, selected
                            // by that item's index.
                            callback(list[index]);
                        });
                    });
                }
            });

            if (profile != null)
            {
                NetworkManager.GetBattlesHistory(profile.serverUserId, itemsCallback);
            }
            else
            {
                NetworkManager.GetBattlesHistoryBest(itemsCallback);
            }
        }
    }
}
