/*
 * Provides replay controls for a battle: a timeline slider, play and pause buttons, time labels,
 * and buttons that record through the active social platform. Moving the slider or pressing
 * horizontal input rewinds the network replay to the matching tick. It then forces the battle into
 * Started for a few frames so the new position shows, after which LateUpdate restores the earlier
 * status. While the battle plays, ApplyTick pushes each frame's tick into the labels and slider.
 * ApplyStatus keeps button visibility in step with battle status and recording state.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Managers.Input;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Functions.LoaderFunction.Loader;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.Gameplay.HUD.Components
{
    public class ReplayComponent : WindowComponent
    {
        /// <summary>
        /// Share of the whole replay, in normalized slider units, that one horizontal press moves;
        /// 0.1 steps by a tenth.
        /// </summary>
        public float inputStep = 0.1f;

        public TextComponent maxTime;
        public TextComponent currentTime;
        public ProgressComponent slider;

        public ButtonComponent playButton;
        public ButtonComponent pauseButton;
        public ButtonComponent startRecordButton;
        public ButtonComponent stopRecordButton;

        private int currentTimeValue;
        private int maxTimeValue;

        /// <summary>
        /// Set while ApplyTick moves the slider itself, so OnChanged ignores the resulting callback
        /// instead of rewinding again.
        /// </summary>
        private bool noChanges;
        private Battle.Status oldState;
        /// <summary>
        /// Frames left before LateUpdate restores oldState after a rewind. OnChanged sets it to 3,
        /// and it counts down only on frames where the status is Started.
        /// </summary>
        private int returnState;

        public override void OnInit()
        {
            base.OnInit();

            if (Application.isPlaying == false) return;

            // When a battle exists but is not a replay, no callbacks are hooked and the controls
            // stay inert.
            if (Battle.current != null && Battle.current.HasNoMode(Battle.Mode.Replay)) return;

            this.playButton.SetCallback(this.OnPlay);
            this.pauseButton.SetCallback(this.OnPause);
            this.startRecordButton.SetCallback(this.OnStartRecord);
            this.stopRecordButton.SetCallback(this.OnStopRecord);

            this.slider.SetCallback(this.OnChanged);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            if (Battle.current.HasMode(Battle.Mode.Replay) == true)
            {
                Battle.current.Pause(forced: false);
            }

            this.ApplyStatus(Battle.current.status);
        }

        public override void OnShowEnd()
        {
            base.OnShowEnd();

            if (Battle.current.HasMode(Battle.Mode.Replay) == true)
            {
                Battle.current.Pause(forced: false);
            }

            this.ApplyStatus(Battle.current.status);

            // This input callback is added here and removed in OnHideBegin, so the two calls must
            // stay paired.
            Manager.AddCallback(InputPlayerIndex.Main, Manager.InputKey.MoveHorizontal, this.OnHorizontalMove);

            // With tick 0 and no recorded max tick yet, maxTick and maxTimeValue become 0 and
            // ApplyTick returns without touching the labels or slider.
            this.ApplyTick(0L);
        }

        public void OnReplayComplete()
        {
            Debug.Log("OnReplayComplete");
            
            Battle.current.Pause(forced: false);

            // A value of 1 rewinds to the last replay tick. OnChanged also forces the status to
            // Started, so the second Pause below returns the battle to paused.
            this.OnChanged(1f);
            
            Battle.current.Pause(forced: false);

            this.ApplyStatus(Battle.current.status);
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();

            // Any recording not yet kept is discarded when the controls start hiding.
            SocialUtils.GetActive().DiscardLastRecord();

            Manager.RemoveCallback(InputPlayerIndex.Main, Manager.InputKey.MoveHorizontal, this.OnHorizontalMove);
        }

        private void OnHorizontalMove(Manager.InputKey inputKey, Vector2 dir, bool pressed)
        {
            if (pressed == true)
            {
                // Any x that is not positive, including zero, steps backward.
                if (dir.x > 0f)
                {
                    this.OnChanged(this.slider.GetValueNormalized() + this.inputStep);
                }
                else
                {
                    this.OnChanged(this.slider.GetValueNormalized() - this.inputStep);
                }
            }
        }

        private void OnPlay()
        {
            // The battle change is deferred to the next frame, and the buttons are then updated
            // from the resulting status.
            ME.Coroutines.RunNextFrame(() => {

                Battle.current.Play();

                this.ApplyStatus(Battle.current.status);

            });
        }

        private void OnPause()
        {
            ME.Coroutines.RunNextFrame(() => {

                Battle.current.Pause(forced: false);

                this.ApplyStatus(Battle.current.status);

            });
        }

        private void OnStartRecord()
        {
            ME.Coroutines.RunNextFrame(() => {

                // The stop button is shown before StartRecording's result is known; ApplyStatus
                // below then sets both record buttons from the platform's state.
                this.stopRecordButton.Show();

                if (SocialUtils.GetActive().StartRecording(new RecordingParameters()) == false)
                {

                }
                else
                {
                    // Playback starts only once the platform reports that recording is active,
                    // polled once per frame.
                    ME.Coroutines.Run(this.WaitingForRecordingStarted());
                }

                this.ApplyStatus(Battle.current.status);

            });
        }

        private IEnumerator<byte> WaitingForRecordingStarted()
        {
            while (SocialUtils.GetActive().IsRecording() == false)
            {
                yield return 0;
            }

            this.OnPlay();
            this.ApplyStatus(Battle.current.status);
        }

        private void OnStopRecord()
        {
            ME.Coroutines.RunNextFrame(() => {

                // OnPause defers to a further frame, so the battle pauses one frame after
                // recording stops.
                this.OnPause();

                SocialUtils.GetActive().StopRecording();

                var loader = WindowSystem.Show<LoaderScreen>();

                ME.Coroutines.Run(this.WaitingForPreviewReady(loader));
            });
        }

        private IEnumerator<byte> WaitingForPreviewReady(LoaderScreen loader)
        {
            // Waits at most 5 seconds of unscaled time, which Time.timeScale does not slow. The
            // preview is then shown whether or not it became available.
            var timeout = 5f;
            var time = 0f;
            while (SocialUtils.GetActive().IsRecordingPreviewAvailable() == false &&
                time < timeout)
            {
                time += Time.unscaledDeltaTime;
                yield return 0;
            }

            loader.Close();

            SocialUtils.GetActive().ShowRecordingPreview();

            this.ApplyStatus(Battle.current.status);
        }

        private void OnChanged(float value)
        {
            if (this.noChanges == true) return;
            
            // Example: with 2000 max ticks, a value of 0.25 rewinds to tick 500; the int cast
            // truncates toward zero.
            var tick = (int)(value * Battle.current.network.GetMaxReplayTick());

            // The status before the rewind is kept so LateUpdate can restore it when returnState
            // reaches zero.
            this.oldState = Battle.current.status;

            Battle.current.network.RewindTo(tick);

            // Forcing Started lets LateUpdate run its tick update and countdown, which act only
            // while the status is Started.
            Battle.current.SetStatus(Battle.Status.Started);

            this.returnState = 3;
            this.ApplyStatus(Battle.current.status);
        }

        public void LateUpdate()
        {
            if (Battle.current == null) return;

            if (Battle.current.HasNoMode(Battle.Mode.Replay)) return;

            if (Battle.current.status != Battle.Status.Started) return;

            this.ApplyTick(Battle.current.GetTick());

            this.returnState--;

            // With returnState at 3, the third Started frame after a rewind restores the old
            // status; ApplyTick still runs on each of those frames.
            if (this.returnState == 0)
            {
                Battle.current.SetStatus(this.oldState);
                ApplyStatus(Battle.current.status);
            }
        }

        private void ApplyStatus(Battle.Status status)
        {
            if (Battle.current.HasNoMode(Battle.Mode.Replay)) return;

            if (SocialUtils.GetActive().IsReadyForRecording() == true)
            {
                if (SocialUtils.GetActive().IsRecording() == true)
                {
                    this.startRecordButton.Hide();
                    this.stopRecordButton.Show();
                }
                else
                {
                    this.startRecordButton.Show();
                    this.stopRecordButton.Hide();
                }
            }
            else
            {
                this.startRecordButton.Hide();
                this.stopRecordButton.Hide();
            }

            if (status == Battle.Status.Started)
            {
                this.pauseButton.Show();
                this.playButton.Hide();
            }
            else
            {
                this.pauseButton.Hide();
                this.playButton.Show();
            }
        }

        private void ApplyTick(long tick)
        {
            if (Battle.current.HasNoMode(Battle.Mode.Replay)) return;

            var maxTick = Battle.current.network.GetMaxReplayTick();
            // Without a recorded max tick, the current tick is used as the length, so the slider
            // reads full.
            if (maxTick == 0L) maxTick = tick;

            // Seconds rounded up. With a tick time of 0.5, 10 ticks give 5 and 9 ticks give 5 as
            // well (4.5 rounded up).
            this.maxTimeValue = Mathf.CeilToInt(maxTick * Battle.current.network.GetTickTime());

            // A zero length would make the slider ratio below divide by zero, so the labels and
            // slider are left unchanged.
            if (this.maxTimeValue == 0) return;

            // The total is passed in milliseconds for the Time format, while the current time
            // below stays in whole seconds.
            this.maxTime.SetValue(this.maxTimeValue * 1000, TextValueFormat.Time);

            this.currentTimeValue = Mathf.CeilToInt(tick * Battle.current.network.GetTickTime());
            this.currentTime.SetValue(this.currentTimeValue, TextValueFormat.SmallNumber);

            this.noChanges = true;
            // Ratio of the rounded-up seconds; for example, 3 of 5 gives 0.6.
            this.slider.SetValue((float)this.currentTimeValue / (float)this.maxTimeValue, true);
            this.noChanges = false;
        }
    }
}
