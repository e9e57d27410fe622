namespace UnityEngine.UI.Windows.Modules {

    /// <summary>
    /// Window module that covers what lies behind the window (e.g. a running battle) with a
    /// blocking layer while it is shown. showOnStart sets whether it shows with the window.
    /// </summary>
    public class BackgroundLock : WindowModule {

        public GameObject lockObject;

        public override void OnShowBegin() {

            base.OnShowBegin();

            if (this.lockObject != null) this.lockObject.SetActive(true);

        }

        public override void OnHideBegin() {

            base.OnHideBegin();

            if (this.lockObject != null) this.lockObject.SetActive(false);

        }

    }

}
