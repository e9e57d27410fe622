/*
 * An IMGUI test panel. It turns every collected ButtonComponent on (Test1) or off (Test2) through
 * SetEnabledState.
 */
using UnityEngine;
using UnityEngine.UI.Windows.Components;

public class TestButtons : MonoBehaviour
{
	
	public ButtonComponent[] buttons;

	[ContextMenu("Setup")]
	public void Setup()
	{
		// Passing true also collects buttons on inactive children. Run Setup from the context menu
		// before OnGUI, or buttons is unset.
		this.buttons = this.GetComponentsInChildren<ButtonComponent>(true);
	}
	
	public void OnGUI()
	{
		if (GUILayout.Button("Test1") == true)
		{
			for (int i = 0; i < this.buttons.Length; ++i)
			{
				this.buttons[i].SetEnabledState(true);
			}
		}
		if (GUILayout.Button("Test2") == true)
		{
			for (int i = 0; i < this.buttons.Length; ++i)
			{
				this.buttons[i].SetEnabledState(false);
			}
		}
	}
	
}
