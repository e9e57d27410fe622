/*
 * Settings screen that edits a copy of the user's settings and saves that copy whenever it differs
 * from the live settings. On each show, a fresh copy is taken from UsersManager and passed to the
 * settings component with DoChange as its change callback. DoChange compares the copy with the
 * live settings, and when they differ DoSave copies the values across, applies them and saves the
 * user. If a ConsoleKeys module is present, the show ends by rebuilding its hints with back and
 * action buttons and a selector on the settings' default navigation target.
 */
using System;
using MW2.Database;
using MW2.Managers;
using MW2.ServerApi;
using MW2.Menu.Settings.Components;
using MW2.User;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;
using Keyboard = Rewired.Keyboard;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using WindowSystem = UnityEngine.UI.Windows.WindowSystem;

namespace MW2.UI.Mobile.Common.Settings
{
    public class SettingsScreen : SettingsScreenBase
    {
        private ButtonComponent backButton;
        private SettingsComponent settings;

        private MW2.User.Settings tempSettings;
        
        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(out backButton);
            backButton.SetCallback(events.backButtonBehaviour.Call);

            this.GetLayoutComponent(out this.settings);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
         
            // A new copy on each show discards unsaved edits from an earlier visit, and the live
            // settings change only through DoSave.
            this.tempSettings = new MW2.User.Settings(UsersManager.instance.settings);
            this.settings.SetInfo(tempSettings, this.DoChange);
            
            // Runs the comparison once on show, so a save happens here only if the fresh copy does
            // not compare equal to the live settings.
            this.DoChange();
        }

        public override void OnShowEnd()
        {
            base.OnShowEnd();

            var consoleKeys = this.GetModule<ConsoleKeys>();
            if (consoleKeys != null)
            {
                consoleKeys.Clear();
                
                consoleKeys.AddBackButton();
                consoleKeys.AddAction();
                
                // The selector is added only for the input case, and the no-input callback adds
                // nothing.
                consoleKeys.RegisterInput(() =>
                {
                    consoleKeys.AddSelector(this.settings.GetNavigationDefault(), ConsoleKeys.Axis.Both);
                });
                consoleKeys.RegisterNoInput(() =>
                {
                
                });
                
                consoleKeys.ChangeInput();
            }
        }
        
        public void DoChange()
        {
            var changes = this.tempSettings.IsEqualsTo(UsersManager.instance.settings) == false;
            if (changes == true)
            {
                this.DoSave();
            }
        }

        public void DoSave()
        {
            // The values are copied into the live settings before Apply and Save, so both of those
            // calls act on the new values.
            UsersManager.instance.settings.CopyFrom(this.tempSettings);
            UsersManager.instance.settings.Apply();
            
            UsersManager.instance.Save();
        }
    }
}
