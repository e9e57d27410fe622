/*
 * Carries the inspector setting worksInOfflineMode for a GoButtonComponent and copies it onto the
 * button during setup.
 */
using MW2.Gameplay;
using MW2.Menu.MultiplayerRatingTab.Components;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Types;
using MW2.Database;

namespace MW2.UI.Menu.Components
{
    public class GoButtonComponentParameters : ButtonComponentParameters
    {
        [Header("Button: Go")] [ParamFlag(1L << 19)]
        public bool worksInOfflineMode;

        public override void Setup(IButtonComponent component)
        {
            base.Setup(component);

            var c = (component as GoButtonComponent);
            if (c != null)
            {
                // Bit 19 flags that this parameter was overridden; when it was not, the component
                // keeps its own worksInOfflineMode, and components that are not GoButtonComponent
                // are skipped.
                if (this.IsChanged(1L << 19) == true)
                {
                    c.worksInOfflineMode = this.worksInOfflineMode;
                }
            }
        }
    }
}
