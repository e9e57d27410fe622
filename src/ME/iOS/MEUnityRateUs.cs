/*
 * Exposes a static Show call whose body performs no action.
 */
using AOT;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ME.iOS
{
    public class MEUnityRateUs
    {
        public MEUnityRateUs()
        {
        }

        public static void Show()
        {
            
        }

    }
}
