/*
 * Drives the startup loading screen. When the show animation ends, a coroutine sets up the game
 * manager and reports each manager's progress to a bar and caption. It then runs the entry-point
 * and server-check requests side by side and waits for both. A failed check either shows a warning
 * dialog or, for unhandled error codes, goes straight to offline mode; a successful check goes
 * straight on. Every path that continues ends in the late loading stage, which fills the bar and
 * hides the login flow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;
using Assets.Tools.Utils;
using static MW2.Gameplay.Battle;
using MW2.Managers;
using MW2.ServerApi;
using MW2.UI.Other.MainLoader.Components;
using UniRx;

namespace MW2.UI.Other.MainLoader
{
    public class MainLoaderScreen : MainLoaderScreenBase
    {
        public LocalizationKey keyError;

        /// <summary>
        /// Last non-empty caption key reported by a manager, reused when the current manager
        /// reports none so the caption keeps its previous text instead of going blank.
        /// </summary>
        private LocalizationKey previousKey;

        private TextComponent caption;

        private LoaderComponent progress;

        public override void OnInit()
        {
            base.OnInit();
            GetLayoutComponent(out caption);
            GetLayoutComponent(out progress);
        }

        public override void OnDeinit(Action callback)
        {
            base.OnDeinit(callback);
            caption = null;
            progress = null;
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            // Resets the bar so that a screen shown again starts from zero.
            progress.SetValue(0f);
        }

        public override void OnShowEnd()
        {
            base.OnShowEnd();
            // Loading begins only after the show animation has finished. Adding the subscription
            // to the game object ends the coroutine when that object is destroyed.
            Observable
                .FromCoroutine(_ => LoadingInit())
                .Subscribe()
                .AddTo(gameObject);
        }

        private IEnumerator LoadingInit()
        {
            progress.Show();
            GameManager.Setup(Mode.Default, OnError);
            yield return GameManager.WaitForStart(OnProgressCaption);
            // Filled in by the server-check callback and read only after both requests have been
            // awaited.
            ResponseData<CheckServerResponseTO> checkServerResponse = null;

            // The entry-point response is ignored; the request is only awaited together with the
            // server check.
            var entryPointEnumerator = NetworkManager.EntryPointAsync(response =>
            {
            });

            var checkServerEnumerator = NetworkManager.CheckServerAsync(x =>
            {
                checkServerResponse = x;
            });

            // The list comes from a pool and is returned to it once both coroutines have finished.
            List<IEnumerator> awaiters = ClassPool.Spawn<List<IEnumerator>>();
            awaiters.Add(entryPointEnumerator);
            awaiters.Add(checkServerEnumerator);
            yield return CoroutineTools.WaitCoroutinesAsync(awaiters);
            awaiters.Despawn();

            BugReportManager.SendProgress(string.Format("MainLoader: CheckServer. Error: {0}", checkServerResponse.WithError()));
            if (checkServerResponse.WithError())
            {
                if (OnCheckServerError(checkServerResponse))
                {
                    StartOfflineMode();
                }
            }
            else
            {
                StartLoadingLate();
            }
        }

        /// <summary>
        /// Returns true only for error codes other than the two handled here, and the caller then
        /// switches to offline mode at once. For the upgrade and unavailable codes it returns
        /// false, and the dialog callback decides what happens next. For an upgrade, the URL comes
        /// from the error object and the app then quits.
        /// </summary>
        private bool OnCheckServerError(ResponseData<CheckServerResponseTO> resp)
        {
            BugReportManager.SendProgress(string.Format("MainLoader: Err. {0}", resp.error.code));
            if (resp.error.code == ErrorCode.NEED_CLIENT_UPGRADE)
            {
                FlowFunctionInfoFunction(routes =>
                {
                    Application.OpenURL(resp.error.obj.ToString());
                    Application.Quit();
                }, MessageType.WARNING, resp.error.GetLocalizationKey());
                return false;
            }
            if (resp.error.code == ErrorCode.NOT_AVAILABLE)
            {
                FlowFunctionInfoFunction(routes =>
                {
                    StartOfflineMode();
                }, MessageType.WARNING, resp.error.GetLocalizationKey());
                return false;
            }
            return true;
        }
        
        private void StartOfflineMode()
        {
            // The offline flag is set before the late loading stage begins.
            SocialUtils.GetActive().SetOfflineMode(true);
            StartLoadingLate();
        }

        private void StartLoadingLate()
        {
            Observable
            .FromCoroutine(_ => LoadingLateInit(() =>
            {
                BugReportManager.SendProgress("MainLoader: LoadingLateInit");
                FlowHideLogin();
            }))
            .Subscribe();
        }

        /// <summary>
        /// If localization is not ready, the caption is blanked. For example, a manager reporting
        /// key A shows A and stores it, and a later manager reporting no key shows A again.
        /// </summary>
        private void OnProgressCaption(IManager manager, float progress)
        {
            this.progress.SetValue(progress);

            if (!LocalizationSystem.IsReady()) caption.SetText(string.Empty);
            else {
                var loaderCaption = manager.GetCaption();
                if (!loaderCaption.IsNone()) {
                    this.previousKey = loaderCaption;
                    caption.SetText(loaderCaption);
                } else {
                    caption.SetText(this.previousKey);
                }
            }
        }

        private IEnumerator LoadingLateInit(Action action)
        {
            BugReportManager.SendProgress("MainLoader: LoadingLateInit");
            yield return GameManager.WaitForStartLate(OnProgressCaption);
            // Forces the bar to full whatever progress was last reported, then runs the completion
            // action.
            progress.SetValue(1f);
            action();
        }

        /// <summary>
        /// When quit is true, the game restarts once the error dialog is dismissed; otherwise
        /// dismissing only closes the dialog.
        /// </summary>
        private void OnError(IResponse response, bool quit)
        {
            FlowFunctionInfoFunction(routes =>
            {
                if (quit)
                {
                    GameManager.Restart();
                }
            }, MessageType.ERROR, response.error.GetLocalizationKey());
        }
    }
}
