/*
 * Byte enums for console commands: AccessGroup, where All is 0 and Admin is bit 0, and PlayerType
 * selectors numbered 0 to 9.
 */
using MW2.Gameplay;
using System;

namespace MW2.Managers.Console
{
	public enum AccessGroup : byte
	{
		All   = 0,
		Admin = 1 << 0,
	}
	
	public enum PlayerType : byte
	{
		All     = 0,
		Team1   = 1,
		Team2   = 2,
		Team3   = 3,
		Team4   = 4,
		Blue    = 5,
		Red     = 6,
		Orange  = 7,
		Green   = 8,
		Neutral = 9,
	}
}
