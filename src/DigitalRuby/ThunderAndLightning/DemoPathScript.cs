/*
 * At start, sets the assigned Crate's Rigidbody angular velocity to a fixed spin.
 */
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    public class DemoPathScript : MonoBehaviour
    {
        public GameObject Crate;

        void Start()
        {
            Crate.GetComponent<Rigidbody>().angularVelocity = new Vector3(0.2f, 0.3f, 0.4f);
        }
    }
}
