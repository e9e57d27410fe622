namespace MW2.Gameplay.Scene.Shadows {

    using UnityEngine;

    /// <summary>
    /// A shadow view under a scene object; the shadows module turns it to the light angle and
    /// stretches it by the shadow size.
    /// </summary>
    public class UIShadow : MonoBehaviour {

        /// <summary>
        /// The shadow falls away from the light, so it is turned by the light angle less 180
        /// degrees and stretched along its own y axis.
        /// </summary>
        public virtual void Apply(float lightAngle, float size) {

            this.transform.localRotation = Quaternion.Euler(0f, 0f, lightAngle - 180f);
            this.transform.localScale = new Vector3(1f, size, 1f);

        }

    }

}
