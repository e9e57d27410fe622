/*
 * Shows one task as a list row with title, body, gold award, a countdown for daily tasks, and a
 * progress bar with a current/needed count. SetInfo stores the task and three callbacks and
 * subscribes to the task's iteration and completion events. OnHideEnd removes those listeners, so
 * a row must have had SetInfo before it is hidden. Iteration events refresh the progress, and
 * completion closes the row through the close callback once the task reports itself completed.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using MW2.Database;
using MW2.Managers;
using MW2.Managers.Notifications;

namespace MW2.UI.Menu.NotificationsPopup.Components {

    public class TasksCellComponent : WindowComponentNavigation {

        [Header("Tasks Cell Component")]
        public TextComponent subject;
        public TextComponent body;
        public ImageComponent background;
        public GameObject acceptableContainer;
        public LinkerComponent yesButtonLinker;
        public LinkerComponent noButtonLinker;
        private ButtonComponent yesButton;
        private ButtonComponent noButton;
        public ButtonComponent closeButton;
        public LinkerComponent progressLinker;
        private ProgressComponent progress;
        public TextComponent progressValue;
        public TextComponent awardValue;
        public TextComponent timeToEnd;

        private TaskInfo info;
        private System.Action onYes;
        private System.Action onNo;
        private System.Action onClose;

        public override void OnInit() {

            base.OnInit();

            // Progress and both buttons come from linkers and must be fetched before SetInfo or
            // UpdateInfo touches them.
            this.progressLinker.Get(out this.progress);
            this.yesButtonLinker.Get(out this.yesButton);
            this.noButtonLinker.Get(out this.noButton);
            this.yesButton.SetCallback(this.OnYes);
            this.noButton.SetCallback(this.OnNo);

        }

        public override void OnHideEnd() {

            base.OnHideEnd();
            // Removing the listeners stops this row from reacting to the task's events after it
            // has been hidden.
            this.info.onIterationComplete.RemoveListener(this.OnIterationComplete);
            this.info.onComplete.RemoveListener(this.OnComplete);

        }

        public void SetInfo(TaskInfo info, System.Action onYes, System.Action onNo, System.Action onClose) {

            this.info = info;
            this.onYes = onYes;
            this.onNo = onNo;
            this.onClose = onClose;
            
            this.progress.ShowHide(true);
            this.awardValue.SetValue(info.awardGold);
            this.awardValue.ShowHide(info.awardGold > 0, AppearanceParameters.Default().ReplaceImmediately());
            this.timeToEnd.SetValue((info.GetTime()));
            // The countdown is shown only for daily tasks, and LateUpdate keeps its value current
            // each frame.
            this.timeToEnd.ShowHide(info.isDaily);
            
            this.subject.SetText(info.GetTitle());
            this.body.SetText(info.GetBody());
            this.info.onIterationComplete.AddListener(this.OnIterationComplete);
            this.info.onComplete.AddListener(this.OnComplete);

            if (info is INotificationAcceptable) {
                
                this.acceptableContainer.SetActive(true);

            } else {
                
                this.acceptableContainer.SetActive(false);
                
            }

            this.background.Hide(true);

            this.UpdateInfo();

        }

        public void LateUpdate() {

            if (this.info != null && this.info.isDaily == true) {

                this.timeToEnd.SetValue((info.GetTime()));

            }

        }

        void OnComplete() {

            // The completion event alone is not enough; the close callback runs only when
            // IsCompleted also returns true.
            if (this.info.IsCompleted() == true) {

                if (this.onClose != null) this.onClose();

            }

        }

        void OnIterationComplete() {

            this.UpdateInfo();

        }

        public void UpdateInfo() {

            this.progress.SetValue(this.info.GetProgress(), false, null);
            // For example, 3 of 5 shows "3/5". Both the bar and the text are hidden when only one
            // iteration is needed, so a one-step task shows no progress.
            this.progressValue.SetText(string.Format("{0}/{1}", this.info.currentCount, this.info.needCount));
            this.progress.ShowHide(this.info.needCount > 1, AppearanceParameters.Default().ReplaceImmediately());
            this.progressValue.ShowHide(this.info.needCount > 1, AppearanceParameters.Default().ReplaceImmediately());

        }

        public void OnClose() {

            // Closing an acceptable task counts as declining it and runs the No callback instead
            // of the close callback.
            if (this.info is INotificationAcceptable) {
                
                this.OnNo();
                
            } else {
                
                if (this.onClose != null) this.onClose();
                
            }

        }

        public void OnYes() {

            if (this.onYes != null) this.onYes();

        }

        public void OnNo() {

            if (this.onNo != null) this.onNo();

        }

    }

}
