namespace MW2.UI.Functions.LoaderFunction.Loader {

    using UnityEngine.UI.Windows;

    /// <summary>
    /// Busy overlay shown while something is being prepared; Close hides it and returns from the
    /// function (route 0).
    /// </summary>
    public class LoaderScreen : Container {

        public void Close() {

            this.Hide();
            WindowSystem.CallFunction(this, 0);

        }

    }

}
