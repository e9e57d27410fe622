/*
 * Serializer generator settings: output directory, array or map serialization, enum method,
 * recursion and reflection preference, checked by Validate.
 */
namespace MsgPack.Serialization
{
	internal interface ISerializerGeneratorConfiguration
	{
		string                  OutputDirectory                { get; set; }
		SerializationMethod     SerializationMethod            { get; set; }
		EnumSerializationMethod EnumSerializationMethod        { get; set; }
		bool                    IsRecursive                    { get; set; }
		bool                    PreferReflectionBasedSerializer{ get; set; }

		void Validate();
	}
}
