/*
 * Battle module that releases tagged asset-bundle resource groups through WindowSystemResources at
 * two moments, then hands the callback to the base class. At load start it only unloads and cleans
 * up. On module unload the same tags are also unloaded with asset unloading, garbage collection
 * and scene loading flags set.
 */
namespace MW2.Gameplay.Modules {
    using MW2.Database.Managers;
    using MW2.UI.Gameplay.Gameplay;
    using System;
    using UnityEngine.UI.Windows;

    [Serializable]
    public class UnloadResourcesModule : ModuleBase {
        private readonly AssetBundlesModule.ResourceGroupTag[] _unloadTags;
        private readonly AssetBundlesModule.ResourceGroupTag[] _loadTags;

        public UnloadResourcesModule(Battle battle, GameplayComponent root, AssetBundlesModule.ResourceGroupTag[] onLoadTags, AssetBundlesModule.ResourceGroupTag[] onUnloadTags) : base(battle, root) {
            this._loadTags = onLoadTags;
            this._unloadTags = onUnloadTags;
        }

        /// <summary>
        /// The release runs before base.OnLoadBegin, so the groups are freed before the base load
        /// step receives the callback.
        /// </summary>
        public override void OnLoadBegin(Action callback) {
            ResourceUnloadData data = new ResourceUnloadData {
                groupTags = this._loadTags
            };
            WindowSystemResources.UnloadResourceByTagsAndCleanUp(data);
            base.OnLoadBegin(callback);
        }

        /// <summary>
        /// The extra flags are applied only on this path, after the battle and before
        /// base.OnUnload.
        /// </summary>
        public override void OnUnload(Action callback) {
            ResourceUnloadData data = new ResourceUnloadData {
                groupTags = this._loadTags,
                UnloadAssets = true,
                CallGC = true,
                LoadScene = true
            };
            WindowSystemResources.UnloadResourceByTagsAndCleanUp(data);
            base.OnUnload(callback);
        }
    }
}
