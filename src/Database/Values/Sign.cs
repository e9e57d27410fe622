/*
 * Byte-backed with Add as 0, so default(Sign) is Add.
 */
namespace MW2.Database.Values {

    public enum Sign : byte {

        Add = 0,
        Set = 1

    }

}
