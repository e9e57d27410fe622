// Stand-in for the window framework (UnityEngine.UI.Windows): the player its services report for.

namespace UnityEngine.UI.Windows.UserInfo {

    /// <summary>The player the framework's services report for (set by the game).</summary>
    public class User {

        public static readonly User instance = new User();

        public long id;
        public string id2;
        public string customParameter;
        public string version;

    }

}
