/*
 * Defines result types for localization fetches and an abstract service base whose GetData
 * coroutine can report a LocalizationResult.
 */
using System.Collections.Generic;

namespace UnityEngine.UI.Windows.Plugins.Localization {

    public class Result {
        
        public string errorText;
        /// <summary>
        /// Starts true, so a result reports an error unless something clears it.
        /// </summary>
        public bool hasError = true;

    }

    public class LocalizationResult : Result {

        public string data;

    }

    public abstract class LocalizationService : UnityEngine.UI.Windows.Plugins.Services.ServiceBase, ILocalizationService {
        
        public virtual System.Collections.Generic.IEnumerator<byte> GetData(LocalizationSettings settings, System.Action<LocalizationResult> onResult) {

            // The base version yields once and never calls onResult.
            yield return 0;

        }
        
    }

}
