using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
	/// <summary>
	/// Маркерный интерфейс сообщений API
	/// </summary>
	public class ModelTO : IModelTO
	{
	}
}
