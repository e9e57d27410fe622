/*
 * Serializes an array of NetworkPackage into one byte array and back, with Pack and Unpack as
 * exact mirrors: the same fields in the same order at the same widths. Parameters are boxed
 * objects, so each is written behind a one-byte type tag that ReadParameter uses to rebuild the
 * same boxed type. Only the types in ParameterType round-trip; anything else makes Pack throw.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MW2.Managers.Multiplayer
{
	/// <summary>
	/// Packages as bytes, for the wire and for replays: a count, then per package its header,
	/// target, method name and typed parameters (little-endian, as BinaryWriter writes).
	/// </summary>
	public class NetworkPackageRawData
	{
		/// <summary>
		/// These numbers are stored in the bytes, so changing one makes existing byte arrays read
		/// as a different type.
		/// </summary>
		private enum ParameterType : byte
		{
			Byte = 1,
			Int = 2,
			Long = 3,
			Float = 4,
			Bool = 5,
			IntList = 6,
		}

		public NetworkPackage[] networkPackges = new NetworkPackage[0];

		public byte[] Pack()
		{
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream))
			{
				// The leading int32 count sizes the array in Unpack.
				writer.Write(this.networkPackges.Length);
				foreach (var package in this.networkPackges)
				{
					writer.Write(package.header.tick);
					writer.Write(package.header.playerIndex);
					writer.Write(package.header.rpcIndex);
					writer.Write((byte)package.networkGroup);
					writer.Write(package.networkId);
					writer.Write(package.method);
					// The parameter count is stored in one byte, so a package can hold up to 255
					// parameters.
					writer.Write((byte)package.parameters.Length);
					foreach (var parameter in package.parameters)
					{
						WriteParameter(writer, parameter);
					}
				}

				writer.Flush();
				// Flush comes first so that ToArray returns every byte the writer has produced.
				return stream.ToArray();
			}
		}

		public void Unpack(byte[] data)
		{
			using (var reader = new BinaryReader(new MemoryStream(data)))
			{
				// The whole array is replaced. Data that ends early makes BinaryReader throw
				// EndOfStreamException partway through.
				var count = reader.ReadInt32();
				this.networkPackges = new NetworkPackage[count];
				for (var i = 0; i < count; ++i)
				{
					// C# evaluates constructor arguments left to right, so the header is read as
					// int64, int32, int32, which is the order Pack writes tick, playerIndex and
					// rpcIndex.
					var package = new NetworkPackage();
					package.header = new RPCHeader(reader.ReadInt64(), reader.ReadInt32(), reader.ReadInt32());
					package.networkGroup = (NetworkGroup)reader.ReadByte();
					package.networkId = reader.ReadUInt16();
					package.method = reader.ReadString();
					package.parameters = new object[reader.ReadByte()];
					for (var j = 0; j < package.parameters.Length; ++j)
					{
						package.parameters[j] = ReadParameter(reader);
					}
					this.networkPackges[i] = package;
				}
			}
		}

		/// <summary>
		/// Each value is a tag byte followed by its little-endian value. For example, the int 7
		/// becomes 02 07 00 00 00.
		/// </summary>
		private static void WriteParameter(BinaryWriter writer, object value)
		{
			switch (value)
			{
				case byte v:
					writer.Write((byte)ParameterType.Byte);
					writer.Write(v);
					break;
				case int v:
					writer.Write((byte)ParameterType.Int);
					writer.Write(v);
					break;
				case long v:
					writer.Write((byte)ParameterType.Long);
					writer.Write(v);
					break;
				case float v:
					writer.Write((byte)ParameterType.Float);
					writer.Write(v);
					break;
				case bool v:
					writer.Write((byte)ParameterType.Bool);
					writer.Write(v);
					break;
				// An int list is written as its count and then each item, so an empty list takes
				// the tag plus four bytes.
				case List<int> v:
					writer.Write((byte)ParameterType.IntList);
					writer.Write(v.Count);
					foreach (var item in v)
					{
						writer.Write(item);
					}
					break;
				default:
					// Null and any type not listed above stop the pack with NotSupportedException.
					throw new NotSupportedException("RPC parameter type " + (value == null ? "null" : value.GetType().Name));
			}
		}

		private static object ReadParameter(BinaryReader reader)
		{
			// An unknown tag throws InvalidDataException, so damaged data never silently yields a
			// wrong value.
			var type = (ParameterType)reader.ReadByte();
			switch (type)
			{
				case ParameterType.Byte: return reader.ReadByte();
				case ParameterType.Int: return reader.ReadInt32();
				case ParameterType.Long: return reader.ReadInt64();
				case ParameterType.Float: return reader.ReadSingle();
				case ParameterType.Bool: return reader.ReadBoolean();
				case ParameterType.IntList:
				{
					var count = reader.ReadInt32();
					var list = new List<int>(count);
					for (var i = 0; i < count; ++i)
					{
						list.Add(reader.ReadInt32());
					}
					return list;
				}
				default:
					throw new InvalidDataException("RPC parameter type " + type);
			}
		}
	}
}
