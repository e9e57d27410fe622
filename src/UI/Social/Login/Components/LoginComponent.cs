/*
 * Email and password form embedded in LoginScreen. SetCallbacks stores three actions and binds the
 * login, recover and register buttons. A login button click or a Return or keypad Enter press in
 * LateUpdate runs onLogin, but only while the owning LoginScreen is the current window.
 * SetCallbacks must run before any button or Enter press, because the handlers invoke the stored
 * actions directly.
 */
using System;
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers;
using MW2.UI.Functions.InfoFunction.Info;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Events;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Social.Login.Components
{
    using MW2.ServerApi;
    using MW2.UI.Other.FullscreenVideo;
    using Application = UnityEngine.Application;

    public class LoginComponent : WindowComponent
    {
        public InputFieldComponent email;
        public InputFieldComponent password;
        public ButtonComponent loginButton;
        public ButtonComponent recoverButton;
        public ButtonComponent registerButton;
        
        private Action onLogin;
        private Action onRecover;
        private Action onRegister;

        public void SetCallbacks(Action onLogin, Action onRecover, Action onRegister)
        {
            this.onLogin = onLogin;
            this.onRecover = onRecover;
            this.onRegister = onRegister;

            this.loginButton.SetCallback(() => { this.OnLoginClick(); });
            this.recoverButton.SetCallback(() => { this.onRecover(); });
            this.registerButton.SetCallback(() => { this.onRegister(); });
        }

        public string GetEmail()
        {
            // Surrounding spaces are removed, so ' name ' is sent as 'name'; the password below is
            // returned untrimmed.
            return this.email.GetText().Trim();
        }

        public string GetPassword()
        {
            return this.password.GetText();
        }
        
        public void Reset()
        {
            this.email.SetText(string.Empty);
            this.password.SetText(string.Empty);
        }

        public void LateUpdate()
        {
            // Enter is read every frame; OnLoginClick's guard decides whether it counts.
            if (UnityEngine.Input.GetKeyDown(KeyCode.Return) == true ||
                UnityEngine.Input.GetKeyDown(KeyCode.KeypadEnter) == true)
            {
                this.OnLoginClick();
            }
        }

        public void OnLoginClick()
        {
            // Blocks login while another window is on top, for example when Enter is pressed under
            // an error popup.
            if (this.GetWindow<LoginScreen>().CanLogin() == false) return;
            this.onLogin();
        }
    }
}
