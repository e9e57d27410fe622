/*
 * An IMGUI button that instantiates source each time it is clicked.
 */
using UnityEngine;
using UnityEngine.UI.Windows;

public class TestInstance : MonoBehaviour
{
	
	public GameObject source;

	public void OnGUI()
	{
		if (GUILayout.Button("Instance") == true)
		{
			Instantiate(this.source);
		}
	}

}
