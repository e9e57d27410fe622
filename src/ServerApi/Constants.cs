using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
	/// <summary>
	/// Константы протокола
	/// </summary>
	public class Constants
	{
		// версии API по релизам
		const int r2017_09_PLATFORM = -80;
		/// <summary>
		/// Protocol levels are negative and rise toward zero with each release.
		/// </summary>
		const int r2017_10_CHANNEL = -70;
		const int r2017_11_SYNC = -60;

		/// <summary>
		/// текущая версия API
		/// </summary>
		public const int API_LEVEL = r2017_11_SYNC;
	}
}
