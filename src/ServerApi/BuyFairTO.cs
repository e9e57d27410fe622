using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// Fair purchase request: item id and how many to buy.
    /// </summary>
    public class BuyFairTO : ModelTO
	{
            public long id;
            public int count;
	}
    }
