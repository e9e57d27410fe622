/*
 * Packer compatibility bits; Classic combines both, 1 | 2 = 3.
 */
using System;

namespace MsgPack
{
	[Flags]
	public enum PackerCompatibilityOptions
	{
		None                        = 0,
		PackBinaryAsRaw             = 1 << 0,
		ProhibitExtendedTypeObjects = 1 << 1,
		Classic                     = PackBinaryAsRaw | ProhibitExtendedTypeObjects,
	}
}
