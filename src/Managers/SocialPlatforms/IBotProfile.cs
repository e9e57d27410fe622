/*
 * Profile for a bot that adds its AI complexity level.
 */
using MW2.Database;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace MW2.Managers.SocialPlatforms
{
	public interface IBotProfile : IProfile
	{
		AIComplexity aiComplexity                       { get; }
	}
}
