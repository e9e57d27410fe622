/*
 * An IMGUI test that shows the window system's async loader and hides it again after time seconds.
 */
using UnityEngine;
using UnityEngine.UI.Windows;

public class TestWindows : MonoBehaviour {

    public float time = 0.1f;

    public void OnGUI()
    {
        if (GUILayout.Button("SHOW") == true)
        {
            WindowSystem.ShowAsyncLoader();
            // Invoke looks up Close by its name as a string, so renaming Close stops the hide
            // without a compile error.
            this.Invoke("Close", this.time);
        }
    }

    public void Close()
    {
        
        WindowSystem.HideAsyncLoader();

    }
}
