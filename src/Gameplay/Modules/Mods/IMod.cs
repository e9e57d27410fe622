/*
 * Declares a battle mod contract, with lifecycle calls, per-tick and per-frame updates and a
 * per-player test, and the ModType bit flags that tag a mod.
 */
using System;
using UnityEngine;
using Object = System.Object;

namespace MW2.Gameplay.Modules.Mods
{
	public interface IMod
	{
		IGameplayControl gameplayControl { get; }
		Battle           battle          { get; }
		ModType          modType         { get; }

		void Start();
		void Finilize();
		void AdvanceTick(float deltaTime);
		void Update(float deltaTime);
		bool TestPlayer(Player player);
	}
	
	[Flags]
	public enum ModType : byte
	{
		None        = 0,
		Conquest    = 1 << 0,
		Domination  = 1 << 1,
		KingOfTheHill= 1 << 2,
		TimeMod     = 1 << 3,
		/// <summary>
		/// Any is (1 &lt;&lt; 4) - 1 = 15, the four low bits Conquest through TimeMod, so Music
		/// (16) falls outside it.
		/// </summary>
		Any         = (1 << 4) - 1,
		Music       = 1 << 4,
	}
}
