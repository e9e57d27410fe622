/*
 * Lets the player attach social-network accounts to the local profile. It lists each known
 * network: networks already on the profile appear long-pressed with no click handler, and the
 * player can pick one of the rest, type an account id and add it. Each edit to the text restarts a
 * coroutine. The coroutine waits one second of unscaled time, requests that network's URL for the
 * id, and shows a success or failure indicator, which also enables or disables the create button.
 * The chosen network is held in currentSocialInfo and previousButton, which a list click sets.
 * Until that click, the input field and create button stay disabled.
 */
using ME;
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.ServerApi;
using Image = UnityEngine.UI.Image;

namespace MW2.Other.SocialsNew.Components
{
    public class SocialsNewComponent : WindowComponent
    {

        public ListComponent list;
        public InputFieldComponent inputField;


        /// <summary>
        /// createButton is not assigned directly; OnInit resolves it from this linker before
        /// OnShowBegin uses it.
        /// </summary>
        public LinkerComponent createButtonLinker;
        public ButtonComponent createButton;

        /// <summary>
        /// SetState always leaves exactly one of these three indicators visible: progress while a
        /// check runs, otherwise success or failed.
        /// </summary>
        public WindowComponent checkingProgress;
        public WindowComponent checkingSuccess;
        public WindowComponent checkingFailed;


        /// <summary>
        /// Hidden until a network is chosen; preText shows the part of that network's accountUrl
        /// that comes before the {0} placeholder.
        /// </summary>
        public WindowComponent accountContainer;
        public Text preText;

        /// <summary>
        /// Refreshed by each UpdateList; list item indices and click handlers index into this
        /// array.
        /// </summary>
        private SocialInfo[] socialInfos;
        /// <summary>
        /// Button of the network being edited. It is re-enabled when another network is picked, and
        /// CreateNew turns it into a linked entry.
        /// </summary>
        private UI.Menu.ProfilePopup.SocialButtonComponent previousButton;

        
        /// <summary>
        /// Supplies both the URL used for the account check and the networkId that CreateNew
        /// stores.
        /// </summary>
        private SocialInfo currentSocialInfo;

        public override void OnInit()
        {
            base.OnInit();
            this.createButtonLinker.Get<ButtonComponent>(out this.createButton);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            // Every show starts with nothing selected, so nothing can be created until
            // OnSocialButtonClick runs.
            this.inputField.SetDisabled();
            this.createButton.SetDisabled();
            this.accountContainer.Hide();
            
            this.createButton.SetCallback(this.CreateNew);
            this.inputField.SetCallbacks(this.OnInputChange, this.OnInputEditEnd);

            this.UpdateList();
        }

        private void UpdateList()
        {
            var profile = SocialUtils.GetActive().GetLocalProfile();
            this.socialInfos = SocialsManager.GetItems();
            this.list.SetItems(this.socialInfos.Length, (UI.Menu.ProfilePopup.SocialButtonComponent item, int index) =>
            {
                var socialInfo = this.socialInfos[index];
                item.SetInfo(socialInfo);
                // Every item gets the remove handler, whether or not its network is linked.
                item.SetRemoveCallback(this.RemoveItem);
                // A network whose networkId is already in the profile's socials loses its
                // callbacks and is shown long-pressed, so it cannot be selected again. Any other
                // network gets a click handler bound to its index and has its long-press state
                // cleared.
                if (profile.socials.Contains(socialInfo.networkId) == true)
                {
                    item.RemoveAllCallbacks();
                    item.OnLongPress();
                }
                else
                {
                    
                    item.SetCallback((ButtonComponent b) => { this.OnSocialButtonClick(b as UI.Menu.ProfilePopup.SocialButtonComponent, index); });
                    item.OnLongPressCancel();
                }
            });
        }
        
        private void OnSocialButtonClick(UI.Menu.ProfilePopup.SocialButtonComponent button, int index)
        {
            // Only one network button is disabled at a time: the previous choice is re-enabled
            // before the new one is disabled.
            if (this.previousButton != null)
            {
                this.previousButton.SetEnabled();
            }

            this.accountContainer.Show();

            this.currentSocialInfo = this.socialInfos[index];
            
            button.SetDisabled();

            this.inputField.SetEnabled();
            
            // The split is at the {0} placeholder. For example, 'profile/{0}/page' gives
            // 'profile/' as preText. If the URL has no placeholder, split[0] is the whole URL.
            var split = this.currentSocialInfo.accountUrl.Split(new []{"{0}"}, StringSplitOptions.None);
            this.preText.text = split[0];

            this.previousButton = button;

            // Reruns the check with any text already typed, because the checked URL depends on the
            // network just chosen.
            this.OnInputChange(this.inputField.GetText());

        }

        /// <summary>
        /// Deletes the entry by networkId from the editable profile, then rebuilds the list so that
        /// network becomes selectable again.
        /// </summary>
        private void RemoveItem(SocialInfo info)
        {
            SocialUtils.GetActive().GetLocalProfileForEdit().RemoveSocial(info.networkId);
            this.UpdateList();
        }
        
        private void CreateNew()
        {
            // The text is stored as typed; the '/' removal in WaitForAccountCheck affects only the
            // check URL, not the saved value.
            var text = this.inputField.GetText();
            
            SocialUtils.GetActive().GetLocalProfileForEdit().AddSocial(this.currentSocialInfo.networkId, text);

            // Marks the new entry like the other linked ones. Clearing previousButton stops the
            // next click from re-enabling it.
            this.previousButton.RemoveAllCallbacks();
            this.previousButton.OnLongPress();
            this.previousButton = null;
            this.preText.text = string.Empty;
            
            this.inputField.SetDisabled();
            this.createButton.SetDisabled();
            // Hides the progress indicator, shows the failed indicator and keeps create disabled
            // until a new check succeeds.
            this.SetState(false, false);

            // With fewer than five entries the list is rebuilt for another pick; at five or more
            // the whole window closes.
            if (SocialUtils.GetActive().GetLocalProfile().socials.Count() < 5)
            {
                this.UpdateList();
            }
            else
            {
                this.GetWindow().Hide();
            }


        }

        private void OnInputChange(string text)
        {
            // Cancels any check still waiting or downloading, so only the latest text reaches
            // SetState. Together with the one-second wait, this debounces typing.
            ME.Coroutines.StopAll(this);
            ME.Coroutines.Run(this.WaitForAccountCheck(text), this);
        }

        private void OnInputEditEnd(string text)
        {
            
        }

        public IEnumerator<byte> WaitForAccountCheck(string accountId)
        {
            // For example, '/name/' becomes 'name', and '///' becomes empty, which ends in the
            // failed state without a request.
            accountId = accountId.Replace("/", string.Empty);

            this.SetState(false, true);
            // Whitespace-only text counts as empty, but the untrimmed id is what goes into the
            // URL.
            if (string.IsNullOrEmpty(accountId.Trim()) == true)
            {
                this.SetState(false, false);
                yield break;
            }

            // Unscaled time keeps the wait running even when timeScale is zero.
            var timeout = 1f;
            var timer = 0f;
            while (timer < timeout)
            {
                timer += Time.unscaledDeltaTime;
                yield return 0;
            }
            
            var url = this.currentSocialInfo.GetURL(accountId);
            var www = new WWW(url);
            
            // The request is polled once per frame until it completes.
            while (www.isDone == false)
            {
                yield return 0;
            }

            // Any request error shows failed. An error-free reply shows success and enables
            // create; the response body is not examined.
            if (string.IsNullOrEmpty(www.error) == false)
            {
                this.SetState(false, false);
            }
            else
            {
                this.SetState(true, false);
                
            }
        }

        /// <summary>
        /// When init is true, a check is in progress: only progress shows and create is disabled.
        /// Otherwise, state picks success or failed and sets create's enabled state to match.
        /// </summary>
        public void SetState(bool state, bool init)
        {
            
            var expected = true;
            
            if (init == true)
            {
                this.checkingProgress.Show();
                this.checkingSuccess.Hide();
                this.checkingFailed.Hide();
                
                this.createButton.SetDisabled();
            }
            else
            {
                this.checkingProgress.Hide();
                this.checkingSuccess.ShowHide(state == expected);
                this.checkingFailed.ShowHide(!state);

                this.createButton.SetEnabledState(state);
            }
        }
        
    }
}
