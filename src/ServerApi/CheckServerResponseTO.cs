using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// Carries no fields; only a successful reply matters.
    /// </summary>
    public class CheckServerResponseTO : ModelTO
	{
	}
}
