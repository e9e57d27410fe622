/*
 * Polymorphism attribute contracts sharing a PolymorphismTarget; one variant binds a type to a
 * string type code, another names a tuple item number.
 */
using System;

namespace MsgPack.Serialization.Polymorphic
{
	internal interface IPolymorphicHelperAttribute
	{
		PolymorphismTarget Target { get; }
	}

	internal interface IPolymorphicKnownTypeAttribute : IPolymorphicHelperAttribute
	{
		Type   BindingType { get; }
		string TypeCode    { get; }
	}

	internal interface IPolymorphicTupleItemTypeAttribute : IPolymorphicHelperAttribute
	{
		int ItemNumber { get; }
	}
}
