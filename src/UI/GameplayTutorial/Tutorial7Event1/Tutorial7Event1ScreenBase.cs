/*
 * Unlike the other tutorial bases here, this derives directly from LayoutWindowType and adds no
 * members.
 */
using UnityEngine;
using UnityEngine.UI.Windows.Types;

namespace MW2.UI.GameplayTutorial.Tutorial7Event1
{
    public class Tutorial7Event1ScreenBase : LayoutWindowType
    {
        public Tutorial7Event1ScreenBase()
        {
        }
    }
}
