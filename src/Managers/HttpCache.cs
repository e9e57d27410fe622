/*
 * Merges identical requests that overlap in time. The first call for a key starts the operation,
 * and later calls with the same key only add their callbacks while it is pending. When it
 * finishes, every waiting caller is notified in order and the key is removed, so the next call
 * starts a new operation.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;

namespace MW2.Managers
{
    public static class HttpCache
    {
        static private Dictionary<string, List<Item>> currentOperations = new Dictionary<string, List<Item>>();

        static public void Do(string host, string func, string request, System.Action<Action<string>, Action<string, bool>> operationCallback, Action<string> callbackOk, Action<string, bool> callbackFail)
        {
            List<Item> operatorList;
            // The key joins all three parts; for example "a", "b", "c" gives "a/b:c".
            var fullHost = string.Format("{0}/{1}:{2}", host, func, request);
            
            if (!currentOperations.TryGetValue(fullHost, out operatorList))
            {
                operatorList = new List<Item>();
                operatorList.Add(new Item() { callbackOk = callbackOk, callbackFail = callbackFail });
                currentOperations.Add(fullHost, operatorList);

                // If the operation calls a handler before returning, the key is already removed
                // when Do returns.
                operationCallback(
                    (string resp) =>
                    {
                        for (int i = 0; i < operatorList.Count; ++i)
                            operatorList[i].callbackOk(resp);

                        // The loop checks Count on every pass, so a callback that calls Do again
                        // with the same key is appended and gets this same response.
                        currentOperations.Remove(fullHost);
                    },
                    (string resp, bool timeout) =>
                    {
                        for (int i = 0; i < operatorList.Count; ++i)
                            operatorList[i].callbackFail(resp, timeout);

                        currentOperations.Remove(fullHost);
                    }
                    );
            }
            else
            {
                operatorList.Add(new Item() { callbackOk = callbackOk, callbackFail = callbackFail });
            }
        }

        public struct Item
        {
            public Action<string> callbackOk;
            public Action<string, bool> callbackFail;
        }
    }
}
