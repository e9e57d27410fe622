/*
 * Base for input data that applies only on a set of platforms given as a bit mask.
 */
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Database.Input {
    public class InputPlatformInfo<T> : DatabaseItem<T> where T : DatabaseItemBase {

        [BitMask(typeof(Platform))]
        public Platform platforms;

        public bool IsValid(Platform platform) {

            // Any shared bit counts, so mask 5 with platform 4 is valid.
            return (this.platforms & platform) != 0;
            
        }
        
    }

}
