/*
 * Runs the startup login. On show it first tries the active social platform's authentication. On
 * failure it retries that, logs in as a guest with a device or stored id, or shows the email and
 * password form. Once any path is authorized, it loads the profile, merges achievements, sends
 * offline campaign data, waits for game start and opens the menu. The loader field holds the
 * loading window of the current attempt and is hidden as network replies arrive. Server errors go
 * through the static ShowErrorByResponse, and GameManager.ResolveTimeout decides between retrying
 * and giving up.
 */
using System;
using System.Text.RegularExpressions;
using MW2.Database;
using MW2.Database.Managers;
using static MW2.Gameplay.Battle;
using MW2.Managers;
using MW2.ServerApi;
using MW2.UI.Functions.InfoFunction.Info;
using MW2.UI.Social.Login.Components;
using MW2.UI.Other.FullscreenVideo;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Social.Login
{
    using System.Collections;
    using System.Collections.Generic;
    using MW2.Managers.Network;
    using MW2.UI.Mobile.Offers;
    using UnityEngine.UI.Windows.Events;
    using UnityEngine.UI.Windows.Plugins.Flow;
    using UnityEngine.UI.Windows.Plugins.Localization;

    public class LoginScreen : LoginScreenBase
    {
        /// <summary>
        /// Intro video that LoadMenu plays once, on platforms other than Android.
        /// </summary>
        public MovieInfo startMovie;

        /// <summary>
        /// Texts for the quit confirmation that OnExit shows.
        /// </summary>
        public LocalizationKey keyQuit;
        public LocalizationKey keyQuitYes;
        public LocalizationKey keyQuitNo;

        /// <summary>
        /// Layout container under LayoutTag.Tag3. ValidateDUID shows it when it gives up after
        /// ResolveTimeout, leaving the form hidden.
        /// </summary>
        private WindowLayoutElement noConnectionError;
        private LoginComponent loginComponent;
        private ButtonComponent exitButton;
        
        /// <summary>
        /// Loading window from FlowGuestLogin. Each login path replaces it, and OnAuthorized and
        /// OnAccountLinked show and hide that same instance.
        /// </summary>
        private WindowBase loader;
        
        public override void OnInit()
        {
            base.OnInit();

            this.noConnectionError = this.GetLayoutContainer(LayoutTag.Tag3);

            this.loginComponent = this.GetLayoutComponent<LoginComponent>();
            
            this.exitButton = this.GetLayoutComponent<ButtonComponent>();
            
            // The form's login button runs EmailPasswordLogin; recover and register only open web
            // pages.
            this.loginComponent.SetCallbacks(this.EmailPasswordLogin, this.OnRecover, this.OnRegister);
            this.exitButton.SetCallback(this.OnExit);

        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            // hide all components
            this.exitButton.Hide();
            this.loginComponent.Hide();
            this.noConnectionError.Hide();
            
            // flow
            this.FlowNotificationsReceiver();
        }

        public override void OnShowEnd()
        {
            base.OnShowEnd();
            
            // Login starts after the show completes. If the platform is not ready, TryToLogin
            // returns false and the form and exit button appear at once.
            if (!this.TryToLogin()) this.OnCancel();
        }

        /// <summary>
        /// False while any other window is current, so form clicks and Enter presses are ignored
        /// under popups.
        /// </summary>
        public bool CanLogin()
        {
            if (WindowSystem.GetCurrentWindow() != this) return false;
            return true;
        }
        
        /// <summary>
        /// Opens the password-reset web page in the external browser.
        /// </summary>
        public void OnRecover()
        {
            Application.OpenURL("http://game.example/password_reset.html");   
        }

        /// <summary>
        /// Opens the game's web page, where registration happens, in the external browser.
        /// </summary>
        public void OnRegister()
        {
            Application.OpenURL("http://game.example/");       
        }
        
        public void OnExit()
        {
            // Ignored unless this screen is on top; once the confirmation is open, further clicks
            // do nothing.
            if (WindowSystem.GetCurrentWindow() != this) return;

            // The application quits only from the confirmation's accept route.
            this.FlowFunctionAreYouSureFunction((routes) =>
            {
                Application.Quit();
            }, keyQuit, keyQuitYes, keyQuitNo);
        }
        
        /// <summary>
        /// Returns true when an authentication attempt has started, not when it has succeeded; the
        /// result arrives in the callback. It returns false only when the platform is not ready.
        /// </summary>
        public bool TryToLogin()
        {
            // The loader opens before the readiness check, so on a false return the caller's
            // OnCancel is what hides it.
            this.loader = this.FlowGuestLogin();
            this.loginComponent.Hide();

            BugReportManager.SendProgress("LoginScreen: TryToLogin");
            
            var platform = SocialUtils.GetActive();
            if (platform.IsReady() == true)
            {
                BugReportManager.SendProgress("LoginScreen: Ready");
                
                platform.Authenticate(platform.localUser, (bool result) =>
                {
                    BugReportManager.SendProgress($"LoginScreen: Authenticate. Result: {result}");
                    
                    // The reply hides the loader before any branch; OnAuthorized shows it again.
                    this.loader.Hide();
                    if (result == true)
                    {
                        this.OnAuthorized();
                    }
                    else
                    {
                        // Failure branches, in order: a required platform retries TryToLogin,
                        // which opens a new loader. Otherwise guestLoginOnFail switches to a guest
                        // login, and if that is off too, the form is shown.
                        if (platform.required == true)
                        {
                            this.TryToLogin();
                        }
                        else if (platform.guestLoginOnFail == true)
                        {
                            this.GuestLogin();
                        }
                        else
                        {
                            this.OnCancel();
                        }
                    }
                });
            }
            else
            {
                BugReportManager.SendProgress("LoginScreen: Not Ready");
                return false;
            }
            return true;
        }
        
        public bool TryToLoginBySecureLink(Action<bool> callback)
        {
            callback(false);
            return false;
        }
        
        /// <summary>
        /// Hides the form and shows the loader while NetworkManager.Auth runs with the trimmed
        /// email and the raw password.
        /// </summary>
        public void EmailPasswordLogin()
        {
            this.loader = this.FlowGuestLogin();
            this.loginComponent.Hide();
            NetworkManager.Auth(this.loginComponent.GetEmail(), this.loginComponent.GetPassword(), (response) =>
            {
                this.loader.Hide();
                if (response.WithError() == false)
                {
                    // The access id is saved under a per-user key (see LocalKey) before
                    // authorization continues.
                    PlayerPrefs.SetString(LocalKey("MW2.Auth.AccessId"), response.data.accessId);

                    this.OnAuthorized();
                    
                }
                else
                {
                    // Shows the error popup and brings the form back so the player can try again.
                    ShowErrorByResponse(response.error);
                    this.OnCancel();
                }
            }, 0);
        }

        /// <summary>
        /// Builds a PlayerPrefs key scoped to the current user. Without a valid device id, the key
        /// comes back unchanged. Otherwise every run of non-alphanumeric characters is removed from
        /// the uid, and the result is appended after an underscore. For example, key 'duid' with
        /// uid 'ab-12.cd' gives 'duid_ab12cd'.
        /// </summary>
        public static string LocalKey(string key)
        {
            if (UsersManager.localProperties.IsValidDUID() == false)
            {
                return key;
            }

            var uid = UsersManager.GetUID();
            uid = Regex.Replace(uid, "[^a-zA-Z0-9]+", string.Empty);
            return $"{key}_{uid}";
        }

        public void GuestLogin()
        {
            BugReportManager.SendProgress("LoginScreen: GuestLogin");
            
            this.loader = this.FlowGuestLogin();
            this.loginComponent.Hide();

            // Prefers the uid from UsersManager. If that is null or empty, it falls back to the
            // trimmed id an earlier successful guest login saved. ValidateDUID runs even if both
            // are empty.
            var duid = UsersManager.GetUID();
            if (string.IsNullOrEmpty(duid) == true)
            {
                duid = PlayerPrefs.GetString(LocalKey("duid"), string.Empty).Trim();
            }
            this.ValidateDUID(duid);
            
        }
        
        private void ValidateCodeAndRun(string code, Action onSuccess)
        {
            NetworkManager.AuthGuest(code, response =>
            {
                if (response.WithError() == false)
                {
                    PlayerPrefs.SetString(LocalKey("duid"), code);
                    
                    this.OnAuthorized();
                    
                    onSuccess();
                }
                else
                {
                    GameManager.ResolveTimeout(response, () =>
                    {
                        this.ValidateCodeAndRun(code, onSuccess);
                    }, () =>
                    {
                        ShowErrorByResponse(response.error);
                        this.noConnectionError.Show();
                    });
                }
            });
        }
        
        /// <summary>
        /// Guest-authenticates with userId. On success the id is stored under LocalKey("duid"), so
        /// a later GuestLogin can reuse it when UsersManager has no uid.
        /// </summary>
        private void ValidateDUID(string userId)
        {
            BugReportManager.SendProgress("LoginScreen: ValidateDUID");
            
            NetworkManager.AuthGuest(userId, response =>
            {
                // The loader is hidden on every reply, including before a retry.
                this.loader.Hide();

                BugReportManager.SendProgress($"LoginScreen: AuthGuest. Error: {response.WithError()}");
                
                if (response.WithError() == false)
                {
                    PlayerPrefs.SetString(LocalKey("duid"), userId);
                    
                    this.OnAuthorized();
                }
                else
                {
                    // A platform with fallbackToEmailPassword shows the form right away. Otherwise
                    // ResolveTimeout gets two actions: one reruns this method with the same id,
                    // the other shows the error popup and the no-connection container.
                    if (SocialUtils.GetActive().fallbackToEmailPassword == true)
                    {
                        this.OnCancel();
                    }
                    else
                    {
                        GameManager.ResolveTimeout(response, () =>
                        {
                            this.ValidateDUID(userId);
                        }, () =>
                        {
                            
                            BugReportManager.SendProgress("LoginScreen: ResolveTimeout");
                            
                            ShowErrorByResponse(response.error);
                            this.noConnectionError.Show();
                            
                        });
                    }
                }
            });
            
        }
        
        /// <summary>
        /// Fallback for failed logins and for a platform that is not ready: hides any loader and
        /// reveals the exit button and the email form.
        /// </summary>
        private void OnCancel()
        {
            BugReportManager.SendProgress("LoginScreen: OnCancel");
            
            if (this.loader != null) this.loader.Hide();
            this.exitButton.Show();
            this.loginComponent.Show(true);
        }
        
        /// <summary>
        /// Each caller has set loader beforehand. It is shown again here because the login reply
        /// hid it, and it stays up until OnAccountLinked finishes.
        /// </summary>
        private void OnAuthorized()
        {
            BugReportManager.SendProgress("LoginScreen: OnAuthorized");
            
            this.loader.Show();
            
            this.loginComponent.Hide();

            NetworkManager.GetProfile(profileResponse =>
            {
                BugReportManager.SendProgress($"LoginScreen: GetProfile. Error: {profileResponse.WithError()}");
                
                // On a profile error, ResolveTimeout either reruns this whole method or shows an
                // error popup whose closing restarts the game. When that popup is an InfoScreen,
                // its button text changes.
                if (profileResponse.WithError() == true)
                {
                    GameManager.ResolveTimeout(profileResponse, () =>
                    {
                        this.OnAuthorized();
                    }, () =>
                    {
                        BugReportManager.SendProgress("LoginScreen: ResolveTimeout");
                        
                        var t = ShowErrorByResponse(profileResponse.error, () =>
                        {
                            GameManager.Restart();
                        }) as InfoScreen;
                        if (t != null)
                        {
                            t.SetButtonText(new LocalizationKey("MobileUI|Common|TryAgain"));
                        }
                    });
                }
                else
                {
                    var platform = SocialUtils.GetActive();
                    // The fetched profile becomes the platform's local profile before linking
                    // continues, so later readers such as the socials editor see it.
                    platform.SetLocalProfile(profileResponse.data);
                    
                    var call = (Action)(() => this.OnAccountLinked(profileResponse.data));
                        
                    call();
                }
            });
        }

        /// <summary>
        /// Chains asynchronous steps, each started from the previous callback: merge the profile's
        /// achievement data, check and activate achievements, send cached offline campaign results,
        /// then wait for GameManager's post-auth start. Only after all of them does it mark the
        /// game loaded, hide the loader and load the menu; CheckSessions is started last.
        /// </summary>
        private void OnAccountLinked(ProfileResponseTO profile)
        {
            AchievementManager.MergeData(profile, () =>
            {
                AchievementManager.CheckAndActivate();
                CampaignManager.TryToSendOfflineCache(() =>
                {
                    BugReportManager.SendProgress("LoginScreen: TryToSendOfflineCache");
                    
                    this.StartCoroutine(this.OnAuth_YIELD(() =>
                    {
                        GameManager.OnGameLoaded();

                        this.loader.Hide();
                        
                        BugReportManager.SendProgress("LoginScreen: OnAuth_YIELD");
                        
                        this.LoadMenu();

                        var platform = SocialUtils.GetActive();
                        platform.CheckSessions((result) =>
                        {
                        });
                    }));
                });
            });
        }
        

        private void LoadMenu()
        {
            Debug.Log("LOAD MENU ===============================");
            
            // The intro plays only off Android, with a valid movie and the watched flag at 0. The
            // flag is set to 1 before playback, so skipping the video still counts as watched. The
            // video calls LoadMenuAfterVideo when it finishes.
            if (WindowSystem.GetCurrentRuntimePlatform() != RuntimePlatform.Android && this.startMovie.IsValid() == true &&
                PlayerPrefs.GetInt("MW2.IntroMovie.Watched", 0) == 0)
            {
                PlayerPrefs.SetInt("MW2.IntroMovie.Watched", 1);
                WindowSystem.Show<FullscreenVideoScreen>(w =>
                {
                    w.OnParametersPass(new MW2.UI.Other.FullscreenVideo.Parameters() {skipOnPress = true, resource = this.startMovie.movie}, this.LoadMenuAfterVideo);
                });
            }
            else
            {
                this.LoadMenuAfterVideo();
            }
        }

        /// <summary>
        /// Passes this screen and any opened video screen to HideAllAndClean. In its callback it
        /// clears bug-report progress and routes by platform: tvOS and all other non-mobile
        /// platforms use flow transitions, while Android and iPhone either start the first map or
        /// open the mobile main menu.
        /// </summary>
        private void LoadMenuAfterVideo()
        {
            var video = WindowSystem.FindOpened<FullscreenVideoScreen>();
            var toHide = new List<WindowBase>();
            toHide.Add(this);
            toHide.Add(video);
            WindowSystem.HideAllAndClean(toHide, () =>
            {
                BugReportManager.ResetProgress();
                if (WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.tvOS)
                {
                    this.FlowHideMain();
                }
                else if (WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.Android || WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.IPhonePlayer)
                {
                    Action onMainMenuOpenRequest = () =>
                    {
                        WindowSystem.Show<UI.Mobile.MainMenu.MainMenuScreen>();
                        this.Hide();
                    };

                    // On mobile, if the first-start map has not been completed on any difficulty,
                    // it is loaded and started on Easy with the first-start hero and level.
                    // onMainMenuOpenRequest is also handed to LoadMap.
                    var campaignMapInfo = CampaignManager.GetCampaignMapInfoById(FirstStartManager.GetGroupId());
                    var isCompleted = CampaignManager.IsCompleted(campaignMapInfo, MapsManager.instance.GetMap(FirstStartManager.GetFirstMapId()), AIComplexity.Any);
                    if (isCompleted == false)
                    {
                        MapsManager.instance.LoadMap(FirstStartManager.GetFirstMapId(), (MapBaseInfo mapInfo) =>
                        {
                            CampaignManager.StartMap(campaignMapInfo, mapInfo, AIComplexity.Easy, AIComplexity.Easy,
                                FirstStartManager.GetHeroId(), FirstStartManager.GetHeroLevel(), null, true);
                        }, onMainMenuOpenRequest, AIComplexity.Any, Mode.Default);
                    }
                    else
                    {
                        onMainMenuOpenRequest();
                    }
                }
                else
                {
                    this.FlowHideMainConsole();
                }
            });
        }

        /// <summary>
        /// Waits for GameManager.WaitForStartAfterAuth and then one more frame before running the
        /// callback.
        /// </summary>
        private IEnumerator OnAuth_YIELD(Action callback)
        {
            yield return this.StartCoroutine(GameManager.WaitForStartAfterAuth());
            
            yield return null;
            
            callback();
        }


        /// <summary>
        /// Overload that registers no close callback.
        /// </summary>
        public static WindowBase ShowErrorByResponse(Error responseError)
        {
            return ShowErrorByResponse(responseError, null);
        }

        /// <summary>
        /// NEED_CLIENT_UPGRADE shows the upgrade popup. When that popup finishes hiding, it
        /// unregisters its OnHideEnd handlers, and if the error carries an object, it opens that
        /// object's string form as a URL and quits. Other codes show a generic error popup with the
        /// error's localization key. The callback, if given, is registered for OnHideEnd, and the
        /// window is returned so callers can adjust it.
        /// </summary>
        public static WindowBase ShowErrorByResponse(Error responseError, Action callback)
        {
            WindowBase window = null;
            var loginScreen = WindowSystem.GetSource<LoginScreen>();
            if (responseError.code == ErrorCode.NEED_CLIENT_UPGRADE)
            {
                window = loginScreen.FlowInfoPopup(DatabaseManager.GetSource<InfoPopupSourceInfo>(x => x.popupInfoUpgrade));
                window.events.onEveryInstance.Register(WindowEventType.OnHideEnd, () =>
                {
                    window.events.onEveryInstance.Unregister(WindowEventType.OnHideEnd);
                    if (responseError.obj != null)
                    {
                        Application.OpenURL(responseError.obj.ToString());
                        Application.Quit();
                    }
                });
            }
            else
            {
                window = loginScreen.FlowFunctionInfoFunction(MessageType.ERROR, responseError.GetLocalizationKey());
            }

            window.events.onEveryInstance.Register(WindowEventType.OnHideEnd, () =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
            return window;
        }
    }
}
