/*
 * Binds a settings panel's linked widgets to a User.Settings object and reports every edit through
 * a shared onChange callback. OnInit resolves the widgets from their linkers and registers
 * handlers. SetInfo must run after OnInit: it stores the settings and callback and fills each
 * widget with its list and current value, and every handler later writes into that settings
 * object. The nested Broadcasting class does the same for microphone and camera toggles and starts
 * or stops a stream through the active social client. Offline mode, subscribed between show and
 * hide, hides the email and restore controls and locks the broadcasting controls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;
using ME;
using MW2.ServerApi;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.Menu.Settings.Components;
using MW2.UI.Functions.InfoFunction.Info;
using MW2.UI.Mobile.RequestPopup;
using MW2.UI.Other.FullscreenVideo;
using MW2.User;

namespace MW2.Menu.Settings.Components {

    public class SettingsComponent : WindowComponentNavigation {

        /// <summary>
        /// Groups the inspector fields and runtime state for the broadcasting section. SetInfo must
        /// be called before the other methods. DisableAll and EnableAll dereference the checkboxes
        /// directly, and the outer component only calls SetInfo and OnOfflineModeChanged after
        /// IsSupported has confirmed that both links are assigned.
        /// </summary>
        [Serializable]
        public class Broadcasting {

            public GameObject container;
            public LocalizationKey keyBroadcastingOn;
            public LocalizationKey keyBroadcastingOff;
            
            public LinkerComponent microphoneLink;
            /// <summary>
            /// Resolved from microphoneLink in SetInfo and null until then, which makes
            /// UpdateStatus return early.
            /// </summary>
            private CheckboxButtonComponent microphone;
            
            public LinkerComponent cameraLink;
            private CheckboxButtonComponent camera;
            public LinkerComponentProxy turnOn;
            public LinkerComponentProxy turnOff;
            public TextComponent status;
            public WindowComponent loader;

            /// <summary>
            /// Serves as a liveness check in the asynchronous start and stop callbacks, which
            /// return early when it compares equal to null.
            /// </summary>
            private SettingsComponent settingsComponent;
            
            /// <summary>
            /// The flags that the microphone and camera toggles write and that SetBroadcastingStart
            /// copies into the start parameters.
            /// </summary>
            private User.Settings.Broadcasting settings;
            
            private Action onChange;
            
            /// <summary>
            /// Stores the owner, settings and callback, then resolves the checkboxes and wires the
            /// on and off buttons. The links must be resolved before UpdateStatus, or it returns
            /// without syncing anything.
            /// </summary>
            public void SetInfo(SettingsComponent settingsComponent, User.Settings.Broadcasting settings, Action onChange) {
                
                this.settingsComponent = settingsComponent;
                this.settings = settings;
                this.onChange = onChange;
                
                if (this.microphoneLink != null) this.microphoneLink.Get(ref this.microphone);
                if (this.cameraLink != null) this.cameraLink.Get(ref this.camera);

                if (this.turnOn != null) this.turnOn.Get<ButtonComponent>(false).SetCallback(this.SetBroadcastingStart);
                if (this.turnOff != null) this.turnOff.Get<ButtonComponent>(false).SetCallback(this.SetBroadcastingStop);

                this.UpdateStatus();
                
            }

            /// <summary>
            /// Records the microphone choice and notifies the owner. This can only fire while the
            /// checkbox is enabled, which means the camera is off and no stream is running.
            /// </summary>
            private void OnMicrophoneChanged(bool state) {
                
                this.settings.enableMicrophone = state;
                
                this.onChange.Invoke();

            }
            
            /// <summary>
            /// Turning the camera on also forces the microphone on. For example, with the camera
            /// off and the mic off, checking the camera sets both flags true; UpdateStatus then
            /// shows the mic checked and disabled, because the mic is editable only while the
            /// camera is off.
            /// </summary>
            private void OnCameraChanged(bool state) {
                
                this.settings.enableCamera = state;
                if (state == true) {
                    this.settings.enableMicrophone = true;
                    this.UpdateStatus();
                } else {
                    this.UpdateStatus();
                }
                
                this.onChange.Invoke();
                
            }
            
            /// <summary>
            /// Re-syncs every control from the settings and the client's live broadcasting state.
            /// The checkbox callbacks are reassigned on each call. The mic is locked while the
            /// camera is on or a stream runs, and the camera is locked while a stream runs. Exactly
            /// one of the on and off buttons is shown.
            /// </summary>
            private void UpdateStatus() {
                
                if (this.microphone == null || this.camera == null) return;
                
                var isBroadcasting = SocialUtils.GetActive().IsBroadcasting();
                
                {
                    
                    var micro = this.microphone;
                    var cam = this.camera;
                    
                    micro.SetCallback(this.OnMicrophoneChanged);
                    micro.SetCheckedState(this.settings.enableMicrophone);
                    micro.SetEnabledState(this.settings.enableCamera == false && isBroadcasting == false);

                    cam.SetCallback(this.OnCameraChanged);
                    cam.SetCheckedState(this.settings.enableCamera);
                    cam.SetEnabledState(isBroadcasting == false);
                    
                }
                
                // The status label reads keyBroadcastingOn while a stream is active and
                // keyBroadcastingOff otherwise.
                this.status.SetText(isBroadcasting == false ? this.keyBroadcastingOff : this.keyBroadcastingOn);

                this.turnOn.Get<WindowComponent>(true).ShowHide(isBroadcasting == false);
                this.turnOff.Get<WindowComponent>(true).ShowHide(isBroadcasting == true);
                
                // Both buttons are re-enabled here because DisableAll may have disabled them;
                // visibility is already handled by the ShowHide calls above.
                this.turnOn.Get<ButtonComponent>(false).SetEnabled();
                this.turnOff.Get<ButtonComponent>(false).SetEnabled();

            }

            /// <summary>
            /// Shows the loader and locks every control before the asynchronous start, so no second
            /// start or stop can be issued while the request is pending. The start parameters come
            /// from the current toggle flags.
            /// </summary>
            private void SetBroadcastingStart() {

                this.loader.Show();
                this.DisableAll();
                
                var client = SocialUtils.GetActive();

                var p = new BroadcastingParameters();
                p.enableCamera = this.settings.enableCamera;
                p.enableMicrophone = this.settings.enableMicrophone;
                // Rect takes x, y, width and height, so the camera view sits at 100,100 and is 200
                // by 200.
                p.cameraRect = new Rect(100f, 100f, 200f, 200f);
                p.onStart = (result, err) => {

                    // Returns early if the owning component compares equal to null by the time the
                    // client answers; in that case the loader and control states are left
                    // untouched.
                    if (this.settingsComponent == null) return;
                    
                    this.loader.Hide();
                    this.EnableAll();
                    this.UpdateStatus();
                    
                    // A failed start still runs the stop sequence, which relocks the controls
                    // until the client reports that it is no longer broadcasting.
                    if (result == false) {
                        
                        this.SetBroadcastingStop();
                        
                    }
                    
                };
                client.StartBroadcasting(p);

            }

            /// <summary>
            /// Locks the controls, asks the client to stop, and leaves re-enabling to the polling
            /// coroutine, because the stop may not have taken effect when StopBroadcasting returns.
            /// </summary>
            private void SetBroadcastingStop() {
                
                this.DisableAll();

                SocialUtils.GetActive().StopBroadcasting();

                Coroutines.Run(this.WaitForBroadcastingStopped());
                
            }

            /// <summary>
            /// Yields once per step while the client still reports broadcasting, then re-enables
            /// and re-syncs the controls. If the owner compares equal to null first, it exits
            /// without touching them.
            /// </summary>
            private IEnumerator<byte> WaitForBroadcastingStopped() {

                while (SocialUtils.GetActive().IsBroadcasting() == true) {

                    if (this.settingsComponent == null) yield break;
                    
                    yield return 0;

                }

                this.EnableAll();
                this.UpdateStatus();
                
            }

            /// <summary>
            /// Disables both checkboxes and both buttons without changing their checked state or
            /// visibility.
            /// </summary>
            private void DisableAll() {
                
                this.microphone.SetDisabled();
                this.camera.SetDisabled();
                
                this.turnOn.Get<ButtonComponent>(false).SetDisabled();
                this.turnOff.Get<ButtonComponent>(false).SetDisabled();
                
            }

            /// <summary>
            /// Enables all four controls unconditionally; callers follow with UpdateStatus where
            /// the lock rules must be reapplied.
            /// </summary>
            private void EnableAll() {
                
                this.microphone.SetEnabled();
                this.camera.SetEnabled();
                
                this.turnOn.Get<ButtonComponent>(false).SetEnabled();
                this.turnOff.Get<ButtonComponent>(false).SetEnabled();
                
            }

            /// <summary>
            /// Offline mode only disables the controls. Going online calls EnableAll and then
            /// UpdateStatus, because EnableAll alone would leave the mic editable while the camera
            /// is on.
            /// </summary>
            public void OnOfflineModeChanged(bool offlineMode) {

                if (offlineMode == true) {
                    
                    this.DisableAll();
                    
                } else {
                    
                    this.EnableAll();
                    this.UpdateStatus();

                }

            }
            
            /// <summary>
            /// True only when both checkbox links are assigned and the active client reports that
            /// it is ready for recording. The outer component uses this to hide the section and to
            /// skip every other broadcasting call.
            /// </summary>
            public bool IsSupported() {

                return this.microphoneLink != null &&
                       this.cameraLink != null &&
                       SocialUtils.GetActive().IsReadyForRecording() == true;
                
            }

        }

        /// <summary>
        /// Localization keys whose translated strings are opened as URLs by OpenTOS and OpenPolicy.
        /// </summary>
        public LocalizationKey keyTOSLink;
        public LocalizationKey keyPolicyLink;

        public LocalizationKey keyResultFailed;
        public LocalizationKey keyResultSuccess;

        /// <summary>
        /// Most of these links are optional and null-checked. musicLink, sfxLink and languageLink
        /// are dereferenced unconditionally in OnInit and SetInfo, so each layout must assign them.
        /// </summary>
        public LinkerComponent qualityLink;
        public LinkerComponent resolutionLink;
        public LinkerComponent fullScreenLink;
        public LinkerComponent vsyncLink;
        public LinkerComponent musicLink;
        public LinkerComponent sfxLink;
        public LinkerComponent languageLink;
        public LinkerComponent uiSizeLink;
        public LinkerComponent armyPercentLink;
        public LinkerComponent drawTerritoriesLink;
        public LinkerComponent drawTipsStatLink;
        public LinkerComponent drawTipsVillagesLink;
        public LinkerComponent drawTipsSkillsLink;
        public LinkerComponent longPressOnSettingsButtonLink;

        public TextComponent supportId;
        public TextComponent supportVersion;

        public LinkerComponentProxy supportEmail;

        public LinkerComponentProxy supportRestorePurchases;
        
        public LocalizationKey keySupportId;
        public LocalizationKey keySupportVersion;

        public LocalizationKey keyDeleteAccountHeader;
        public LocalizationKey keyDeleteAccountText;
        public LinkerComponent deleteAccountLinker;

        public LinkerComponentProxy otherIntroMovie;

        public ResourceAuto introMovie;
        
        public ButtonComponent tos;
        public ButtonComponent policy;

        public GameObject languageContainer;
        public GameObject emailContainer;
        
        public Broadcasting broadcasting;

        public UnityEngine.UI.Windows.Extensions.ScrollRect scrollRect;

        /// <summary>
        /// Widgets resolved from the links above in OnInit; optional ones stay null when their link
        /// is unassigned.
        /// </summary>
        private VariantsComponent quality;
        private VariantsComponent resolution;
        private VariantsComponent uiSize;
        private CheckboxButtonComponent fullScreen;
        private CheckboxButtonComponent vsync;
        private ProgressComponent music;
        private ProgressComponent sfx;
        private VariantsComponent language;
        private VariantsComponent armyPercent;
        private CheckboxButtonComponent drawTerritories;
        private CheckboxButtonComponent drawTipsStat;
        private CheckboxButtonComponent drawTipsVillages;
        private CheckboxButtonComponent drawTipsSkills;
        private CheckboxButtonComponent longPressOnSettingsButton;
        private ButtonComponent deleteAccountButton;
        
        /// <summary>
        /// Assigned by SetInfo. Every change handler writes one field here and then invokes
        /// onChange, so both must be set before any widget callback fires.
        /// </summary>
        private User.Settings settings;
        private Action onChange;
        
        /// <summary>
        /// The music slider is the default navigation target, and it is always resolved by OnInit.
        /// </summary>
        public IWindowNavigation GetNavigationDefault() {
		
            return this.music;

        }

        /// <summary>
        /// Left and right are handled only when the scroll rect scrolls horizontally; every other
        /// side depends on vertical scrolling.
        /// </summary>
        public override bool IsNavigationControlSide(NavigationSide side) {

            if (side == NavigationSide.Left || side == NavigationSide.Right) return this.scrollRect.horizontal;
            return this.scrollRect.vertical;

        }

        public override UnityEngine.UI.ScrollRect NavigationScrollRect() {
		
            return this.scrollRect;

        }

        /// <summary>
        /// The order matters: links are resolved before callbacks are set on the resulting widgets.
        /// The optional widgets are null-checked at each step. Navigation is applied last, once all
        /// linked components exist.
        /// </summary>
        public override void OnInit() {

            base.OnInit();
            
            if (this.tos != null) this.tos.SetCallback(() => this.OpenTOS());
            if (this.policy != null) this.policy.SetCallback(() => this.OpenPolicy());

            if (this.qualityLink != null) this.qualityLink.Get(ref this.quality);
            if (this.resolutionLink != null) this.resolutionLink.Get(ref this.resolution);
            if (this.fullScreenLink != null) this.fullScreenLink.Get(ref this.fullScreen);
            if (this.vsyncLink != null) this.vsyncLink.Get(ref this.vsync);
            if (this.uiSizeLink != null) this.uiSizeLink.Get(ref this.uiSize);
            this.musicLink.Get(ref this.music);
            this.sfxLink.Get(ref this.sfx);
            this.languageLink.Get(ref this.language);
            if (this.armyPercentLink != null) this.armyPercentLink.Get(ref this.armyPercent);
            if (this.drawTerritoriesLink != null) this.drawTerritoriesLink.Get(ref this.drawTerritories);
            if (this.drawTipsStatLink != null) this.drawTipsStatLink.Get(ref this.drawTipsStat);
            if (this.drawTipsVillagesLink != null) this.drawTipsVillagesLink.Get(ref this.drawTipsVillages);
            if (this.drawTipsSkillsLink != null) this.drawTipsSkillsLink.Get(ref this.drawTipsSkills);
            if (this.longPressOnSettingsButtonLink != null) this.longPressOnSettingsButtonLink.Get(ref this.longPressOnSettingsButton);
            if (this.deleteAccountLinker != null) this.deleteAccountLinker.Get(ref this.deleteAccountButton);

            if (this.quality != null) this.quality.SetCallback(this.OnChangeQuality);
            if (this.resolution != null) this.resolution.SetCallback(this.OnChangeResolution);
            if (this.fullScreen != null) this.fullScreen.SetCallback(this.OnChangeFullScreen);
            if (this.vsync != null) this.vsync.SetCallback(this.OnChangeVSync);
            this.music.SetStep(0f, 10f, true);
            this.music.SetCallback(this.OnChangeMusicVolume);
            this.sfx.SetStep(0f, 10f, true);
            this.sfx.SetCallback(this.OnChangeSFXVolume);
            this.language.SetCallback(this.OnChangeLanguage);
            if (this.armyPercent != null) this.armyPercent.SetCallback(this.OnChangeArmyPercent);

            // The intro movie button is wired only when the proxy has a target. SetInfo later
            // shows it under the same condition.
            if (this.otherIntroMovie.IsEmpty() == false) this.otherIntroMovie.Get<ButtonComponent>(false).SetCallback(this.PlayIntroMovie);
            
            if (this.drawTerritories != null) this.drawTerritories.SetCallback(this.OnChangeDrawTerritories);
            if (this.drawTipsStat != null) this.drawTipsStat.SetCallback(this.OnChangeDrawTipsStat);
            if (this.drawTipsVillages != null) this.drawTipsVillages.SetCallback(this.OnChangeDrawTipsVillages);
            if (this.drawTipsSkills != null) this.drawTipsSkills.SetCallback(this.OnChangeDrawTipsSkills);
            if (this.longPressOnSettingsButton != null) this.longPressOnSettingsButton.SetCallback(this.OnChangeLongPressOnSettingsButton);

            // The support line is the keySupportId text filled with the active profile's server
            // user id. The version line uses ProductInfo.VERSION in the same way.
            if (this.supportId != null) this.supportId.SetText(this.keySupportId, SocialUtils.GetActive().GetLocalProfile().serverUserId);
            if (this.supportVersion != null) this.supportVersion.SetText(this.keySupportVersion, ProductInfo.VERSION.ToString());
            
            if (this.uiSize != null) this.uiSize.SetCallback(this.OnChangeUISize);
            
            if (this.deleteAccountButton != null) this.deleteAccountButton.SetCallback(() => this.DoDeleteAccount());

            // Builds the support URL by formatting Config.Support.EMAIL_STRING with the localized
            // address, subject and body. The body template is filled with the user id, product
            // version and device model.
            if (this.supportEmail.IsEmpty() == false) {
				
                var item = this.supportEmail.Get<ButtonComponent>(false);
                if (item != null) item.SetCallback(() => {
			
                    UnityEngine.Application.OpenURL(string.Format(Config.Support.EMAIL_STRING, 
                                                                  LocalizationSystem.Get("Mail.support.mail"), 
                                                                  LocalizationSystem.Get("Mail.support.subject"),
                                                                  LocalizationSystem.Get(Config.Support.EMAIL_BODY, SocialUtils.GetActive().GetLocalProfile().serverUserId, ProductInfo.VERSION.ToString(), SystemInfo.deviceModel)));

                });

            }

            // Restoring purchases shows the async loader first and hides it when PurchasesManager
            // reports back. A failed result opens a warning InfoScreen with keyResultFailed; any
            // other result opens an info screen with keyResultSuccess.
            if (this.supportRestorePurchases.IsEmpty() == false) {
				
                this.supportRestorePurchases.Get<ButtonComponent>(false).SetCallback(() => {
				
                    WindowSystem.ShowAsyncLoader(() => {
						
                        PurchasesManager.Restore((result) => {
						
                            WindowSystem.HideAsyncLoader();
							
                            if (result == false) WindowSystem.Show<InfoScreen>((x) => x.OnParametersPass(MessageType.Warning, this.keyResultFailed));
                            else WindowSystem.Show<InfoScreen>((x) => x.OnParametersPass(MessageType.Info, this.keyResultSuccess));
							
                        });
                        
					});

                });

            }

            // The broadcasting container is visible only when IsSupported is true, so unsupported
            // devices never see the section.
            if (this.broadcasting.IsSupported() == false) {

                if (this.broadcasting.container != null) this.broadcasting.container.SetActive(false);

            } else {

                if (this.broadcasting.container != null) this.broadcasting.container.SetActive(true);
                
            }

            this.ApplyNavigation(this);

        }

        /// <summary>
        /// Walks the component tree and makes this component the custom navigation container for
        /// every navigable element. Navigable children, and the navigable targets of linkers, are
        /// not descended into. For example, a plain group holding a checkbox linker resolves that
        /// linker's target and registers it, whereas a navigable group is registered itself and its
        /// children are skipped.
        /// </summary>
        private void ApplyNavigation(WindowObjectElement root) {

            var subs = root.GetSubComponents();
            for (var i = 0; i < subs.Count; ++i) {
                
                if (subs[i] is IWindowNavigation) {

                    if ((subs[i] as IWindowNavigation) != null) (subs[i] as IWindowNavigation).NavigationSetCustomContainer(this);
                    
                } else if (subs[i] is LinkerComponent) {

                    var component = (subs[i] as LinkerComponent).Get<WindowComponent>();
                    if (component != null) {

                        if (component is IWindowNavigation) (component as IWindowNavigation).NavigationSetCustomContainer(this);

                    }
                    
                } else this.ApplyNavigation(subs[i]);
                
            }
            
        }

        /// <summary>
        /// Subscribes when showing begins; OnHideEnd removes the handler, so offline changes are
        /// only handled between show and hide.
        /// </summary>
        public override void OnShowBegin() {
		
            base.OnShowBegin();
			
            Managers.OfflineManager.onModeChanged += this.OnOfflineModeChanged;

        }

        public override void OnHideEnd() {
		
            base.OnHideEnd();
			
            Managers.OfflineManager.onModeChanged -= this.OnOfflineModeChanged;

        }

        /// <summary>
        /// Applies the current offline state right away rather than waiting for the next
        /// onModeChanged event.
        /// </summary>
        public override void OnShowEnd() {
		
            base.OnShowEnd();

            this.OnOfflineModeChanged(SocialUtils.IsOfflineMode());

        }
        
        /// <summary>
        /// Returns the first assigned link among quality, resolution and full screen, falling back
        /// to musicLink. For example, on a layout with no quality or resolution link but a full
        /// screen link, that full screen link is returned.
        /// </summary>
        public LinkerComponent GetFirst() {
		
            if (this.qualityLink != null) return this.qualityLink;
            if (this.resolutionLink != null) return this.resolutionLink;
            if (this.fullScreenLink != null) return this.fullScreenLink;
            return this.musicLink;
            
        }

        /// <summary>
        /// Forwards the mode to the broadcasting section only when it is supported. In offline mode
        /// the email container and the restore purchases control are hidden; both come back when
        /// the client is online again.
        /// </summary>
        private void OnOfflineModeChanged(bool offlineMode) {

            if (this.broadcasting.IsSupported() == true) this.broadcasting.OnOfflineModeChanged(offlineMode);

            if (offlineMode == true) {

                this.emailContainer.SetActive(false);
                
                if (this.supportRestorePurchases.IsEmpty() == false) {
				
                    this.supportRestorePurchases.Get<WindowComponent>(true).Hide();

                }

            } else {

                this.emailContainer.SetActive(true);
                
                if (this.supportRestorePurchases.IsEmpty() == false) {
				
                    this.supportRestorePurchases.Get<WindowComponent>(true).Show();

                }

            }

        }
        
        /// <summary>
        /// Stores the settings and callback, then fills every widget from them. Index settings
        /// select into the lists supplied by User.Settings, so a stored index is meaningful only
        /// against the list built the same way.
        /// </summary>
        public void SetInfo(User.Settings settings, Action onChange) {

            this.onChange = onChange;
            this.settings = settings;

            if (this.quality != null) {
                this.quality.SetItems(User.Settings.GetQualityList());
                this.quality.Select(this.settings.qualityIndex);
            }
            
            if (this.resolution != null) {
                this.resolution.SetItems(User.Settings.GetResolutionList());
                this.resolution.Select(this.settings.resolutionIndex);
            }

            if (this.fullScreen != null) {
                this.fullScreen.SetCheckedState(this.settings.fullscreen);
            }

            if (this.vsync != null) {
                this.vsync.SetCheckedState(this.settings.vsync);
            }

            // Broadcasting receives the nested settings object and the same onChange, so its
            // toggles report through the owner's callback.
            if (this.broadcasting.IsSupported() == true) {

                this.broadcasting.SetInfo(this, this.settings.broadcasting, this.onChange);
                
            }

            // The intro movie button is shown only when its proxy has a target; OnInit wired its
            // callback under the same condition.
            if (this.otherIntroMovie != null && this.otherIntroMovie.IsEmpty() == false) {
			
                this.otherIntroMovie.Get<WindowComponent>(true).Show();

            }

            if (this.uiSize != null) {
                this.uiSize.SetItems(User.Settings.GetUISizes());
                this.uiSize.Select(this.settings.uiSize);
            }
            
            // The sliders take the stored volumes, which the volume handlers write as normalized
            // values read back from these same sliders.
            this.music.SetValue(this.settings.musicVolume);
            this.sfx.SetValue(this.settings.sfxVolume);
            
            this.language.SetItems(this.GetLanguages());
            this.language.Select(this.settings.languageIndex);
            
            if (this.armyPercent != null) {
                this.armyPercent.SetItems(User.Settings.GetArmyPercentList());
                this.armyPercent.Select(this.settings.armyPercentIndex);
            }

            // The language list stays visible but is editable only when the active client's config
            // allows it.
            this.language.SetEnabledState(SocialUtils.GetActive().config.settingsShowLanguage);
            
            if (this.drawTerritories != null) this.drawTerritories.SetCheckedState(this.settings.drawTerritories);
            if (this.drawTipsSkills != null) this.drawTipsSkills.SetCheckedState(this.settings.drawTipsSkills);
            if (this.drawTipsStat != null) this.drawTipsStat.SetCheckedState(this.settings.drawTipsStat);
            if (this.drawTipsVillages != null) this.drawTipsVillages.SetCheckedState(this.settings.drawTipsVillages);
            if (this.longPressOnSettingsButton != null) this.longPressOnSettingsButton.SetCheckedState(this.settings.longPressOnSettingsButton);

        }

        /// <summary>
        /// Rebuilds the UI size list after a language change and reselects the stored index. It
        /// reads this.settings, which SetInfo assigns.
        /// </summary>
        public override void OnLocalizationChanged() {
            
            base.OnLocalizationChanged();
            
            if (this.uiSize != null) {
                this.uiSize.SetItems(User.Settings.GetUISizes());
                this.uiSize.Select(this.settings.uiSize);
            }
            
        }

        /// <summary>
        /// The languageIndex setting is an index into this list, as selected by SetInfo and written
        /// by OnChangeLanguage.
        /// </summary>
        public string[] GetLanguages() {
            
            return LocalizationSystem.GetLanguagesListString();
            
        }

        /// <summary>
        /// Asks for confirmation in a two-button popup. Only the Button2 result sends the delete
        /// request. On a response without error, every PlayerPrefs key is cleared and the game
        /// fully restarts; on an error nothing further happens.
        /// </summary>
        public void DoDeleteAccount() {
            
            WindowSystem.Show<RequestPopupScreen>((x) => x.OnParametersPass(RequestPopupScreen.Buttons.Button2,
                                                                            this.keyDeleteAccountHeader,
                                                                            this.keyDeleteAccountText,
                                                                            new LocalizationKey() { key = "MobileUI|PvPWarning|ButtonNo" }, 
                                                                            new LocalizationKey() { key = "MobileUI|PvPWarning|ButtonOk" },
                                                                            (result) => {
			
                                                                                if (result == RequestPopupScreen.Buttons.Button2) {
				
                                                                                    NetworkManager.DeleteAccount((resp) => {

                                                                                        if (resp.WithError() == false) {
                                                                                            PlayerPrefs.DeleteAll();
                                                                                            GameManager.FullRestart();
                                                                                        }
                        
                                                                                    });

                                                                                }
			
                                                                            }));
            
        }
        
        /// <summary>
        /// Each toggle handler writes one flag and immediately notifies through onChange, so every
        /// change is reported separately.
        /// </summary>
        public void OnChangeDrawTerritories(bool state) {
            
            this.settings.drawTerritories = state;
            this.onChange.Invoke();
            
        }

        public void OnChangeDrawTipsStat(bool state) {
            
            this.settings.drawTipsStat = state;
            this.onChange.Invoke();
            
        }

        public void OnChangeDrawTipsVillages(bool state) {
            
            this.settings.drawTipsVillages = state;
            this.onChange.Invoke();
            
        }

        public void OnChangeDrawTipsSkills(bool state) {
            
            this.settings.drawTipsSkills = state;
            this.onChange.Invoke();
            
        }

        public void OnChangeLongPressOnSettingsButton(bool state) {
            
            this.settings.longPressOnSettingsButton = state;
            this.onChange.Invoke();
            
        }
        
        /// <summary>
        /// Index handlers store the widget's selected index, not the value it stands for; that
        /// meaning comes from the list given in SetInfo.
        /// </summary>
        public void OnChangeArmyPercent(int index) {
            
            this.settings.armyPercentIndex = index;
            this.onChange.Invoke();
            
        }

        public void OnChangeLanguage(int index) {

            this.settings.languageIndex = index;
            this.onChange.Invoke();
            
        }

        public void OnChangeQuality(int index) {
            
            this.settings.qualityIndex = index;
            this.onChange.Invoke();
            
        }
        
        public void OnChangeUISize(int index) {
            
            this.settings.uiSize = index;
            this.onChange.Invoke();
            
        }

        public void OnChangeResolution(int index) {
            
            this.settings.resolutionIndex = index;
            this.onChange.Invoke();
            
        }

        public void OnChangeFullScreen(bool state) {
            
            this.settings.fullscreen = state;
            this.onChange.Invoke();
            
        }

        public void OnChangeVSync(bool state) {
            
            this.settings.vsync = state;
            this.onChange.Invoke();
            
        }

        /// <summary>
        /// Ignores the value argument and stores the slider's normalized value, so the stored
        /// volume does not depend on the range set by SetStep.
        /// </summary>
        public void OnChangeMusicVolume(ProgressComponent progress, float value) {
            
            this.settings.musicVolume = progress.GetValueNormalized();
            this.onChange.Invoke();
            
        }

        /// <summary>
        /// Mirrors the music handler for sound effects, storing the normalized slider value.
        /// </summary>
        public void OnChangeSFXVolume(ProgressComponent progress, float value) {
            
            this.settings.sfxVolume = progress.GetValueNormalized();
            this.onChange.Invoke();
            
        }
        
        /// <summary>
        /// The URL is read from a localization key, so each language can open its own terms page.
        /// </summary>
        private void OpenTOS() {

            UnityEngine.Application.OpenURL(LocalizationSystem.Get(this.keyTOSLink));

        }

        private void OpenPolicy() {
            
            UnityEngine.Application.OpenURL(LocalizationSystem.Get(this.keyPolicyLink));

        }

        /// <summary>
        /// Does nothing unless the intro movie resource reports that it is loadable. Otherwise it
        /// opens a fullscreen video screen that plays the movie and skips it on press.
        /// </summary>
        private void PlayIntroMovie() {
            
            if (this.introMovie.IsLoadable() == false) {
                return;
            }
            
            WindowSystem.Show<FullscreenVideoScreen>(w => {
                w.OnParametersPass(new Parameters() {
                    skipOnPress = true,
                    resource = this.introMovie
                }, null);
            });
            
        }

    }

}
