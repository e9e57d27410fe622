/*
 * Generic typed layer over DatabaseItemBase for ScriptableObject items; CreateInstance passes its
 * optional name and file path on to CreateTypedInstance with T as the type.
 */
using UnityEngine;

namespace MW2.Database {
	public class DatabaseItem<T> : DatabaseItemBase where T : ScriptableObject {

		public static T CreateInstance(string name = null, string filepath = null) {

            return CreateTypedInstance<T>(name, filepath);

        }

        public static TType CreateTypedInstance<TType>(string name = null, string filepath = null) where TType : ScriptableObject {
            
            return default(TType);

        }

	}

}
