/*
 * Serialization contracts: a byte field kind enum, a serializer interface, and a pool item
 * contract in a nested namespace.
 */
using System.Collections.Generic;

namespace ME.UAB {

    public enum FieldType : byte {

        ValueType = 0,
        ReferenceType = 1,
        NestedType = 2,
        ArrayType = 3,
        BinaryType = 4

    }

    public interface ISerializer {

        /// <summary>
        /// value is passed by reference, so an implementation can replace the object itself, and
        /// the full serializer list travels with each call.
        /// </summary>
        void DeserializeBeforeRef(UABUnpacker unpacker, UABField field, ref object value, List<ISerializer> serializers);
        void Serialize(UABPacker packer, UABField field, ref object value, List<ISerializer> serializers);
        bool IsValid(object value);
        bool IsValid(string id);

    }

}

namespace ME.UAB.Extensions {

    public interface IObjectPoolItem {

        void OnPoolGet();
        void OnPoolRelease();

    }

}
