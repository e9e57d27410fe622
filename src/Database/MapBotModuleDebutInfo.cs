/*
 * Database item whose Deserialize returns the raw bytes of its text asset.
 */
namespace MW2.Database
{
	using UnityEngine;

	public class MapBotModuleDebutInfo : DatabaseItem<MapBotModuleDebutInfo>
	{
		public TextAsset data;

		public byte[] Deserialize()
		{
			return this.data.bytes;
		}
	}
}
