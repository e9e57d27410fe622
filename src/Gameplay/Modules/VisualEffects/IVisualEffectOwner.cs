/*
 * Describes an effect owner: duration limit, creation tick, settable owner id and player.
 */
using UnityEngine;

namespace MW2.Gameplay.Modules.VisualEffects
{
	public interface IVisualEffectOwner
	{
		float   maxDuration  { get; }
		long    creationTick { get; }
		int     effectOwnerId{ get; set; }
		Player  player       { get; }
	}
}
