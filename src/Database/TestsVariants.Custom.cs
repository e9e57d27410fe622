/*
 * Test variants are distinct bits, so a mask can hold several, e.g. A | C = 5.
 */
namespace MW2.Database {
    public enum TestVariantMask {

        Undefined = 0,
        A = 1,
        B = 2,
        C = 4,
        D = 8,
        E = 16,
        F = 32

    }
}
