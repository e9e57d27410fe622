/*
 * Generic typed layer over DatabaseMonoItemBase that ties an item component to its MonoBehaviour
 * type T.
 */
using UnityEngine;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Database {
	public class DatabaseMonoItem<T>: DatabaseMonoItemBase where T : MonoBehaviour {

        public static void CreateInstance() {
            
        }

	}

}
