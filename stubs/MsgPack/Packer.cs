// Stand-in for MsgPack.Cli: the types named by the interfaces in src/MsgPack (nothing packs or unpacks).
namespace MsgPack {

    public abstract class Packer { }

    public abstract class Unpacker { }

    public sealed class PackingOptions { }

}
