// Stand-in for the Rewired input plug-in's UI input module; it keeps its settings and sends no input itself.
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI {

    public class RewiredStandaloneInputModule : BaseInputModule {

        /// <summary>Whether the mouse may drive the UI (the game turns it off while a joystick is in use).</summary>
        public bool allowMouseInput = true;

        public override void Process() { }

    }

}
