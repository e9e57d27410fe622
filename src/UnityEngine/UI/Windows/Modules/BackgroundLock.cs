namespace UnityEngine.UI.Windows.Modules {

    /// <summary>
    /// Window module that covers what lies behind the window (e.g. a running battle) with a
    /// blocking layer while it is shown. showOnStart sets whether it starts shown.
    /// </summary>
    public class BackgroundLock : WindowModule {

        public bool showOnStart = true;
        public GameObject lockObject;

        public override void OnInit() {

            base.OnInit();

            this.SetVisible(this.showOnStart);

        }

        public void Show() {

            this.SetVisible(true);

        }

        public void Hide() {

            this.SetVisible(false);

        }

        private void SetVisible(bool state) {

            if (this.lockObject != null) this.lockObject.SetActive(state);

        }

    }

}
