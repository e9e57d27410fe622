/*
 * An IMGUI field that edits an int, plus a Test button with no action.
 */
using UnityEngine;

public class TestExp : MonoBehaviour
{
	
    private int value;

	void OnGUI() 
    {
		// int.Parse throws FormatException when the field holds non-numeric text, an empty field
		// included.
		this.value = int.Parse(UnityEngine.GUILayout.TextField(this.value.ToString(), UnityEngine.GUILayout.Width(400)));
	    if (GUILayout.Button("Test", GUILayout.Width(400)))
	    {
		    
	    }
	}
}
