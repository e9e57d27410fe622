using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на запрос покупки на ярмарке
    /// </summary>
    public class FairBuyResponseTO : ModelTO
	{
            /// <summary>
            /// One drop per chest bought in a single purchase.
            /// </summary>
            public ChestDropResponseTO[] chests;
            }
}
