namespace UnityEngine.UI.Windows.Components {

    /// <summary>
    /// Keeps a UI element over a target: each frame the target's position (plus offset) seen by
    /// the target's camera is placed at the same screen point under the UI camera. Both cameras
    /// are orthographic (the battle and its windows are), so the mapping is a shift between the
    /// camera positions scaled by the ratio of their sizes.
    /// </summary>
    public class HUDItem : MonoBehaviour {

        public Vector3 offset;

        private Transform target;
        private Camera uiCamera;
        private Camera targetCamera;

        public void InitHUD(Transform target, Camera uiCamera, Camera targetCamera) {

            this.InitHUD(target, uiCamera, targetCamera, this.offset);

        }

        public void InitHUD(Transform target, Camera uiCamera, Camera targetCamera, Vector3 offset) {

            this.target = target;
            this.uiCamera = uiCamera;
            this.targetCamera = targetCamera;
            this.offset = offset;
            this.Reposition();

        }

        public void Reset() {

            this.target = null;
            this.uiCamera = null;
            this.targetCamera = null;

        }

        public void Reposition() {

            if (this.target == null || this.uiCamera == null || this.targetCamera == null) return;

            var scale = this.targetCamera.orthographicSize > 0f ? this.uiCamera.orthographicSize / this.targetCamera.orthographicSize : 1f;
            var fromCamera = (this.target.position + this.offset - this.targetCamera.transform.position) * scale;
            var position = this.uiCamera.transform.position + fromCamera;
            position.z = this.transform.position.z;
            this.transform.position = position;

        }

        public void LateUpdate() {

            this.Reposition();

        }

    }

}
