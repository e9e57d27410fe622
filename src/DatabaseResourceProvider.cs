/*
 * Asset that holds one resource reference assigned in the Unity inspector.
 */
using UnityEngine;
using UnityEngine.UI.Windows;

[CreateAssetMenu(fileName = "DatabaseResourceProvider", menuName = "Assets/DataBase/DatabaseResourceProvider")]
public class DatabaseResourceProvider : ScriptableObject {

    public ResourceAuto Resource;

}
