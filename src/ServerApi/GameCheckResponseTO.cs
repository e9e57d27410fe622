using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на запрос проверки созданной игры на оффлайн сервере
    /// </summary>
    public class GameCheckResponseTO : ChooseGameServerResponseTO
	{
	}
}
