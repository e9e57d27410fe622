/*
 * Serializable resource reference binding ResourceAutoItem to DatabaseMap, with no added members.
 */
using MW2.Database;
using System;
using UnityEngine.UI.Windows;

[Serializable]
public class DataBaseMapResource : ResourceAutoItem<DatabaseMap>
{
}
