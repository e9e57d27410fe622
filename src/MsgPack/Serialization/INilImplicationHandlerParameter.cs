/*
 * Nil-handling parameter contracts: an item type, plus a typed Store in the derived form.
 */
using System;

namespace MsgPack.Serialization
{
	internal interface INilImplicationHandlerParameter
	{
		Type ItemType { get; }
	}

	internal interface INilImplicationHandlerOnUnpackedParameter<TAction> : INilImplicationHandlerParameter
	{
		TAction Store { get; }
	}
}
