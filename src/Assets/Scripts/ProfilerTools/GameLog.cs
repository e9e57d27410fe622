using UnityEngine;

namespace Assets.Scripts.ProfilerTools {

    /// <summary>
    /// The game's log front: every line goes to the engine log (Debug), network lines with a
    /// "[Network]" prefix so they can be told apart.
    /// </summary>
    public static class GameLog {

        public static void Log(string message) {

            Debug.Log(message);

        }

        public static void LogError(string message, Object context = null) {

            Debug.LogError(message, context);

        }

        public static void LogErrorFormat(string format, params object[] args) {

            Debug.LogErrorFormat(format, args);

        }

        public static void LogNetwork(string message) {

            Debug.Log(string.Format("[Network] {0}", message));

        }

    }

}
