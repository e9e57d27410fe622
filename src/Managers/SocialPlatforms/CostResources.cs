/*
 * Holds an amount in two currencies, gems and gold, as a value type with arithmetic and comparison
 * operators. Comparisons are per field and need both fields to agree, so the ordering is partial.
 * For example, (gold 5, gems 1) and (gold 1, gems 5) are neither <= nor >= each other. Addition,
 * subtraction and negation work field by field and can produce negative amounts.
 */
namespace MW2.Managers.SocialPlatforms {
    using UnityEngine;
    using System;
    using System.Reflection;
    using System.Text;
    using MW2.ServerApi;
    using MW2.Database;


    [Serializable]
    public struct CostResources {

        public int gems;
        public int gold;

        public CostResources(CostResources data) {

            this.gems = data.gems;
            this.gold = data.gold;

        }

        /// <summary>
        /// Arguments come gold first, then gems, which is the reverse of the field order.
        /// </summary>
        public CostResources(int gold, int gems) {

            this.gems = gems;
            this.gold = gold;

        }

        public override string ToString() {
            // Lists each nonzero public field as name:value followed by ", ". For example, gold 10
            // with gems 0 gives "gold:10, ", and both zero give "All Zero". The int cast relies on
            // every public field being an int.
            FieldInfo[] fi = this.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            StringBuilder strb = new StringBuilder();
            foreach (FieldInfo pi in fi) {
                int value = (int)pi.GetValue(this);

                if (value != 0) {
                    strb.Append(pi.Name);
                    strb.Append(':');
                    strb.Append(value);
                    strb.Append(", ");
                }
            }
            if (strb.Length == 0) {
                strb.Append("All Zero");
            }
            return strb.ToString();
        }

        public override bool Equals(object obj) {
            // obj must be a boxed CostResources, otherwise the cast throws; equality then compares
            // both fields.
            return this == (CostResources)obj;
        }

        public override int GetHashCode() {
            // Equal values give equal sums, so hashing agrees with ==. Swapped amounts such as
            // (1,2) and (2,1) share a hash.
            return this.gems + this.gold;
        }

        public static bool operator !=(CostResources source, CostResources other) {
            return !(source == other);
        }

        public static bool operator <=(CostResources source, CostResources other) {
            return source.gems <= other.gems && source.gold <= other.gold;
        }

        public static bool operator >=(CostResources source, CostResources other) {
            return source.gems >= other.gems && source.gold >= other.gold;
        }

        public static bool operator ==(CostResources source, CostResources other) {
            return source.gems == other.gems && source.gold == other.gold;
        }

        /// <summary>
        /// Strict on both fields: one equal field makes both &gt; and &lt; false.
        /// </summary>
        public static bool operator >(CostResources source, CostResources other) {
            return source.gems > other.gems && source.gold > other.gold;
        }

        public static bool operator <(CostResources source, CostResources other) {
            return source.gems < other.gems && source.gold < other.gold;
        }

        public static CostResources operator +(CostResources source, CostResources other) {
            return new CostResources() {
                gems = source.gems + other.gems,
                gold = source.gold + other.gold,
            };
        }

        public static CostResources operator -(CostResources source, CostResources other) {
            return new CostResources() {
                gems = source.gems - other.gems,
                gold = source.gold - other.gold,
            };
        }

        public static CostResources operator -(CostResources source) {

            return new CostResources() {
                gems = -source.gems,
                gold = -source.gold,
            };

        }

    }

}
