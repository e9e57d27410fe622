/*
 * Profile for a bot player that also stores an AI complexity, set through SetAIComplexity.
 */
namespace MW2.Managers.SocialPlatforms
{
	public class BotProfile : Profile, IBotProfile, IProfile, UnityEngine.SocialPlatforms.IUserProfile
	{
		public AIComplexity aiComplexity { get; private set; }

		public void SetAIComplexity(AIComplexity aiComplexity)
		{
			this.aiComplexity = aiComplexity;
		}
	}
}
