/*
 * Platform game session with id, customData string, owner and players; SetData and GetData
 * exchange a typed GameSession.CustomData object.
 */
using UnityEngine.SocialPlatforms;

namespace MW2.Managers.SocialPlatforms
{
	public interface IGameSession
	{
		string                   id            { get; }
		string                   customData    { get; }
		IProfile                 owner         { get; }
		IUserProfile[]           players       { get; }
		void                     SetData(GameSession.CustomData data);
		GameSession.CustomData   GetData();
	}
}
