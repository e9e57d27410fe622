/*
 * A MonoBehaviour holding an int list exposed in the inspector.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using System.Collections.Generic;

public class TestGrab : MonoBehaviour
{
	
    public List<int> list;

}
