/*
 * Asset-menu ScriptableObject storing a single audio State and a list of States.
 */
using UnityEngine;
using UnityEngine.UI.Windows.Audio.Data;
using System.Collections.Generic;

[CreateAssetMenu (menuName = "Assets/Test/CreateAudioSO")]
public class TestAudioRefSO : ScriptableObject
{
    public State State;
    public List<State> States;
}
