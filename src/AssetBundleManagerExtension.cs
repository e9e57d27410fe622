/*
 * Adds a parameterless LoadAsset extension method to AssetBundleManager instances.
 */
using UnityEngine;
using AssetBundlesModule;
using Assets.Tools.Utils;

public static class AssetBundleManagerExtension
{
    public static void LoadAsset(this AssetBundleManager bundleManager)
    {
        
    }


}
