/*
 * default(fsMemberSerialization) is OptIn (0), not the member named Default (2).
 */
namespace FullSerializer {

    public enum fsMemberSerialization {

        OptIn = 0,
        OptOut = 1,
        Default = 2

    }

}
