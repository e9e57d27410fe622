/*
 * Shows a list of maps for local multiplayer and reports the chosen map's id back to the screen's
 * opener. The caller first hands over the maps and a callback through OnParametersPass.
 * OnShowBegin then clears the console keys and fills the list asynchronously, one button per map.
 * Console input is wired only after loading ends, so the default selector can point at the first
 * built item. A click invokes the callback with that map's id and hides the screen.
 */
using System;
using MW2.Database;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.Consoles.LocalMultiplayer.MapsChooser
{
    public class MapsChooserScreen : MapsChooserScreenBase, IConsoleSelector
    {
        private ListComponent list = null;

        private Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps = null;
        private Action<int> callback = null;

        public void OnParametersPass(Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps, Action<int> callback)
        {
            this.maps = maps;
            this.callback = callback;
        }

        public override void OnInit()
        {
            base.OnInit();
            this.GetLayoutComponent(out this.list, LayoutTag.LIST);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            var consoleKeys = this.GetModule<ConsoleKeys>();
            if (consoleKeys != null)
            {
                consoleKeys.Clear();
            }

            this.SetInfo(maps);
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();
            // The callback is released on hide, so each opening needs a fresh OnParametersPass
            // call before a map can be chosen.
            this.callback = null;
        }

        public IWindowNavigation GetNavigationDefault()
        {
            // Reads item 0, so it only has a target once SetInfo has built at least one button.
            return this.list.GetItem<IWindowNavigation>(0);
        }
        
        public void SetInfo(Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps)
        {
            this.list.BeginLoad();
            // The completion callback runs once all maps.Length buttons exist. It rebuilds the
            // console keys with a vertical selector starting on item 0, then closes the loading
            // state opened by BeginLoad.
            this.list.SetItemsAsync<ButtonComponent>(maps.Length, () =>
            {
                var consoleKeys = this.GetModule<ConsoleKeys>();
                if (consoleKeys != null)
                {
                    consoleKeys.Clear();
                    consoleKeys.AddAction(null);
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

                var noConsoleKeys = this.GetModule<NoConsoleKeys>();
                if (noConsoleKeys != null)
                {
                    noConsoleKeys.SetBackCallback(null);
                }

                this.list.EndLoad();
            }, (item, index) =>
            {
                // Each button loads its map by id to get the title and preview, and captures index
                // so that its click reports the same map's id.
                var map = MapsManager.instance.LoadMap(maps[index].id);
                item.SetText(map.title);
                item.SetImage(map.preferences.preview);
                item.SetCallback(() =>
                {
                    this.DoChooseMap(maps[index].id);
                });
            });
        }

        public void DoChooseMap(int id)
        {
            this.callback.Invoke(id);
            this.Hide();
        }
    }
}
