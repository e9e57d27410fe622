using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// Game history formatted for network protocol
    /// </summary>
    public class GameHistoryTO : ModelTO
    {
        /// <summary>
        /// Cache of decoded replays and the array they came from, compared by reference.
        /// </summary>
        List<byte[]> _listEx;
        string[] _list;

        /// <summary>
        /// Бинарные данные, Base64
        /// </summary>
        public string[] list;

        /// <summary>
        /// Replay data, bytes (auto to/from bin data serialization)
        /// </summary>
        public List<byte[]> listEx
        {
            // Decodes every Base64 entry again only when the list array was replaced; a null list
            // yields null. Changing an entry inside the same array is not picked up.
            get
            {
                if (list == _list)
                    return _listEx;

                _list = list;

                if (list == null) _listEx = null;
                else 
                {
                    _listEx = new List<byte[]>(list.Count());

                    for (int i = 0; i < list.Count(); i++)
                    {
                        _listEx.Add(Convert.FromBase64String(list[i]));
                    }
                }
                
                return _listEx;
            }
        }
    }
}
