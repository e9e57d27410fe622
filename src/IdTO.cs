using UnityEngine;
using MW2.ServerApi;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
public class IdTO : ModelTO
{
    /// <summary>
    /// Generic request carrying a single id.
    /// </summary>
    public long id;

    public IdTO(long id)
    {
        this.id = id;
    }
}
