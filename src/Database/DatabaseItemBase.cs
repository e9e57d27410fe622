/*
 * Identity rules for ScriptableObject database items. When inDatabase is set, equality and hashing
 * go by the long id, and fall back to Unity instance ids when both ids are zero. Otherwise the
 * base object equality applies. The == and != operators settle null operands by reference before
 * calling Equals.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Database {
	public class DatabaseItemBase : ScriptableObject, IDatabaseItem, IDatabaseItemBase {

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

			var item = obj as DatabaseItemBase;
			// Comparing with (object)null is a plain reference check, so it does not call back
			// into this type's overloaded ==, which would call Equals again.
			if (item == (object)null) {

				return false;

			}
			// Without this, all unsaved items with id 0 would equal one another; their instance
			// ids tell them apart.
			if (this.id == 0L && item.id == 0L) {

				return this.GetInstanceID() == item.GetInstanceID();

			}
			return (this.id == item.id);

		}

        public override int GetHashCode() {

            if (this.inDatabase == false) {

                return base.GetHashCode();

            }
            // Equal ids give equal hashes, so this matches Equals; zero-id items share one hash,
            // which only costs collisions.
            return this.id.GetHashCode();

        }

		public static bool operator ==(DatabaseItemBase x, DatabaseItemBase y) {
			if (System.Object.ReferenceEquals(x, null) && System.Object.ReferenceEquals(y, null)) {

				return true;

			}
			if (System.Object.ReferenceEquals(x, null) || System.Object.ReferenceEquals(y, null)) {

				return false;

			}
			return x.Equals(y);
		}

		public static bool operator !=(DatabaseItemBase x, DatabaseItemBase y) {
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
