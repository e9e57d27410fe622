/*
 * AI difficulty levels: Any is 0, then Easy 1 through Expert 4 implicitly.
 */
using MW2.Gameplay;
using MW2.ServerApi;
using UnityEngine;

namespace MW2.Managers
{
	public enum AIComplexity : int
	{
		Any = 0,
		Easy,
		Normal,
		Hard,
		Expert,
	}
}
