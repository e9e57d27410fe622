
/*
 * Carries a server authentication reply: user and session identifiers, an integer result, a
 * new-user flag, and host and port pairs for the game and chat connections.
 */
namespace MW2.ServerApi
{
	public class AuthResponseTO : ModelTO
	{
		public enum AuthResult : byte
		{
			OK	= 0,
			KO	= 1
		}

		public long userId;		// playerId

		public string accessId;    	// web session id

		public string token;    	// game session id

		public string secureLink;

		public string gameCenterId;

		public int result;

		public bool isNew;

		public string httpHost;

		public string gameHost;

		public int gamePort;

		public string chatHost;

		public int chatPort;
	}
}
