/*
 * Starts background loading of asset bundles in two phases. Initialize requests one bundle for
 * each type in _preloadTypes plus every entry of PreloadBundles, and PreloadLate requests every
 * entry of LatePreloadBundles. Each request is wrapped in Observable.FromCoroutine and started by
 * Subscribe without waiting, so both methods return before any bundle has loaded, and no result is
 * collected here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

[CreateAssetMenu(fileName = "AssetBundlesConfiguration", menuName = "Assets/AssetBundles/CreateConfig")]
public class AssetBundlesConfiguration : ScriptableObject
{
    private Type[] _preloadTypes = new Type[]
    {
        typeof(MW2.Database.MapBaseInfo),
        typeof(MW2.Database.HeroInfo),
        typeof(MW2.Database.ShopInfo),
        typeof(MW2.Database.CampaignMapInfo),
        typeof(MW2.Database.Map.MapPlayersModule)
    };

    public List<BundleConfiguration> PreloadBundles = new List<BundleConfiguration>();
    public List<BundleConfiguration> LatePreloadBundles = new List<BundleConfiguration>();

    public void Initialize()
    {
        PreloadInfoData();
    }

    public void PreloadLate()
    {
        Load(LatePreloadBundles);
    }

    #region Internal

    private void PreloadInfoData()
    {
        for (int i = 0; i < _preloadTypes.Length; i++)
        {
            // Declared inside the loop so each lambda captures its own type and name rather than
            // the loop counter.
            Type type = _preloadTypes[i];
            // The bundle name is the lowercased type name, e.g. HeroInfo gives heroinfo.
            string bundleName = type.Name.ToLowerInvariant();
            Observable.FromCoroutine(coroutine =>
                AssetBundleManager.Instance.LoadAssetsAsync(type, bundleName, AssetBundlesModule.AssetBundleSourceType.AsyncLocalFile, x => {
                })).Subscribe();
        }

        Load(PreloadBundles);
    }

    private void Load(List<BundleConfiguration> bundles)
    {
        for (int i = 0; i < bundles.Count; i++)
        {
            BundleConfiguration configuration = bundles[i];
            string bundleName = configuration.BundleName;
            Observable.FromCoroutine(coroutine =>
                AssetBundleManager.Instance.GetAssetBundleResourceAsync(bundleName, AssetBundlesModule.AssetBundleSourceType.LocalFile)
            ).Subscribe();
        }
    }
    #endregion
}
