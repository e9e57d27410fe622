/*
 * Component that only holds an array of despawn effect holders.
 */
using UnityEngine;

namespace MW2.Gameplay.Modules.Gameplay
{
	public class DespawnEffectLinker : MonoBehaviour
	{
		public DespawnEffectHolder[] holders;
	}
}
