using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundlesModule;


/// <summary>
/// Test tool for loading and unloading asset bundles from GameObject events.
/// </summary>
public class LoadBundleComponent : MonoBehaviour
{
    /// <summary>
    /// Assets loaded by hand, keyed by bundle name. Only non-null results from LoadAsset are added,
    /// and Unload does not clear this map.
    /// </summary>
    public Dictionary<string,List<Object>> _bundleAssets = new Dictionary<string, List<Object>>();

    /// <summary>
    /// Вызывает из GO автолоад бандла
    /// </summary>
    /// <param name="bundleName"></param>
    public void LoadBundle(string bundleName)
    {
        StartCoroutine(LoadBundleCommand(bundleName));
    }
    /// <summary>
    /// Вызывает из GO автoматическую выгрузку бандла
    /// </summary>
    /// <param name="bundleName"></param>
    public void Unload(string bundleName)
    {
        AssetBundleManager.Instance.UnloadAssetBundle(bundleName, true, false);
    }

    /// <summary>
    /// Загрузка бандла
    /// </summary>
    /// <param name="bundleName"></param>
    /// <returns></returns>
    IEnumerator LoadBundleCommand(string bundleName)
    {
        // Bundle assets are requested as Texture from a local file, asynchronously, and each
        // result is logged through OnLoad.
        yield return AssetBundleManager.Instance.LoadAssetAsync<Texture>(bundleName, AssetBundleSourceType.AsyncLocalFile, OnLoad);
    }
    /// <summary>
    /// Вызывает из GO ручную загрузку бандла c последующей ручной выгрузкой
    /// </summary>
    /// <param name="assetName"></param>
    /// <param name="bundleName"></param>
    public void LoadAsset (string assetName, string bundleName)
    {
        var res = AssetBundleManager.Instance.GetAssetBundleResource(bundleName);

        // Throws if the bundle resource is not already loaded and res is null.
        var data = res.LoadAsset<Object>(assetName);

        // Logging happens before the null check, so a missing asset is still reported as an error.
        OnLoad(data);

        // Unity's bool conversion also treats destroyed objects as null.
        if (data == false)
            return;

        // The list is created on first use, so the same asset added twice appears twice.
        if (_bundleAssets.ContainsKey(bundleName) == false)
            _bundleAssets[bundleName] = new List<Object>();

        _bundleAssets[bundleName].Add(data);
    }

    void OnLoad(Object data)
    {
        if (data)
        {
            Debug.LogFormat("Loaded asset = {0}", data ? data.name : null);
        } 
        else
        {
            // Logs as an error when the asset is missing or destroyed.
            Debug.LogErrorFormat("Loaded asset = {0}", data ? data.name : null);
        }
    }
}
