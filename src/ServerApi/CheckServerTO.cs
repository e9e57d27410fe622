using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// Server check request; it sends the same client, version and API level as sign-in, with api
    /// preset from Constants.
    /// </summary>
    public class CheckServerTO : ModelTO
	{
		// Идентификатор клиента
		// Setting = "Client"
		public string client;
		// Идетификатор версии клиента
		// Setting = "VersionId"
		public int versionId;
		// версия API
		public int api = Constants.API_LEVEL;
	}
}
