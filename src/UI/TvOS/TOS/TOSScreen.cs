/*
 * On init, after base setup, the screen resets its ConsoleKeys module and then adds a back button,
 * if the module exists.
 */
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.TvOS.TOS
{
    public class TOSScreen : TOSScreenBase
    {
        public override void OnInit()
        {
            base.OnInit();

            // Init keys
            ConsoleKeys keysModule = this.GetModule<ConsoleKeys>();
            // If there is no ConsoleKeys module, init ends after the base call.
            if (keysModule != null)
            {
                keysModule.Clear(true);
                keysModule.AddBackButton(null);
            }
        }
    }

    public class TOSScreenBase : TvOSContainer { }
}
