/*
 * Switches this object's fire on and off through the battle's PointFire; Play is skipped while the
 * object is inactive.
 */
using UnityEngine;

namespace MW2.Gameplay.Modules.Gameplay {
    public class PointFireHolder : MonoBehaviour {
        public void Play() {
            if (!gameObject.activeInHierarchy)
                return;

            Battle.current.gameplay.pointFire.RegisterFire(this);
        }

        public void Stop() {
            Battle.current.gameplay.pointFire.UnregisterFire(this);
        }
    }
}
