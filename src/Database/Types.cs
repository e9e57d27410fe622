/*
 * Declares a resettable database item contract and the byte-backed icon size enum.
 */
namespace MW2.Database {

    public interface IDatabaseItemBase {

        void ResetToDefault();

    }

    public enum IconSize : byte {

        Small = 0,
        Normal = 1,
        Large = 2

    }

}
