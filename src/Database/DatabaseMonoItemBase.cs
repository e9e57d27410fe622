/*
 * Identity rules for MonoBehaviour database items, the component counterpart of the
 * ScriptableObject item base. With inDatabase set, equality and hashing go by the long id, and by
 * Unity instance id when both ids are zero. Otherwise base object equality is used. The operators
 * resolve null operands by reference before calling Equals.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Database {
	public class DatabaseMonoItemBase : MonoBehaviour, IDatabaseMonoItem, IDatabaseItemBase {

		public long id;
        public VersionCheck versionFrom;
        public VersionCheck versionTo;
        public bool testVariantCheck;
        [BitMask(typeof(TestVariantMask))]
        public TestVariantMask testVariant;
        public bool inDatabase = true;

		public override bool Equals(object obj) {

		    if (this.inDatabase == false) {

		        return base.Equals(obj);

		    }

			var item = obj as DatabaseMonoItemBase;
			// The (object)null cast keeps this a reference check and avoids recursing through this
			// type's == operator.
			if (item == (object)null) {

				return false;

			}
			// Items not yet given an id all have 0, so instance ids are used to keep them
			// distinct.
			if (this.id == 0L && item.id == 0L) {

				return this.GetInstanceID() == item.GetInstanceID();

			}
			return (this.id == item.id);

		}

        public override int GetHashCode() {

            if (this.inDatabase == false) {

                return base.GetHashCode();

            }
            // Consistent with Equals: equal ids hash equally, and all zero-id items share one
            // hash.
            return this.id.GetHashCode();

        }

		public static bool operator ==(DatabaseMonoItemBase x, DatabaseMonoItemBase y) {
			if (System.Object.ReferenceEquals(x, null) && System.Object.ReferenceEquals(y, null)) {

				return true;

			}
			if (System.Object.ReferenceEquals(x, null) || System.Object.ReferenceEquals(y, null)) {

				return false;

			}
			return x.Equals(y);
		}

		public static bool operator !=(DatabaseMonoItemBase x, DatabaseMonoItemBase y) {
			if (System.Object.ReferenceEquals(x, null) && System.Object.ReferenceEquals(y, null)) {

				return false;

			}
			if (System.Object.ReferenceEquals(x, null) || System.Object.ReferenceEquals(y, null)) {

				return true;

			}
			return !x.Equals(y);
		}

		public virtual void ResetToDefault() {
			
		}

	}

}
