using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// Копия ProfileResponseTO, но без heroes и inventories
    /// </summary>
    public class ChargeResponseTO : ModelTO
	{
	}
}
