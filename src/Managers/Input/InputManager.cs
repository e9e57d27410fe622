/*
 * Input contracts: a drag check, bit flags for player slots, and platform priority.
 */
using UnityEngine;

namespace MW2.Managers.Input
{
	public interface IDraggable
	{
		bool IsDraggable();
	}
	
	public enum InputPlayerIndex : byte
	{
		None = 0,
		Player1 = 1 << 0,
		Player2 = 1 << 1,
		Player3 = 1 << 2,
		Player4 = 1 << 3,
		Main = 1 << 4,
		/// <summary>
		/// (1 &lt;&lt; 5) - 1 = 31 sets all five bits, Player1 through Main.
		/// </summary>
		Any = (1 << 5) - 1
	}
	
	public enum PlatformPriority
	{
		Primary = 0,
		Secondary = 1
	}
}
