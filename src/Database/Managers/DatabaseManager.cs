/*
 * Gives static access to one loaded database map. Initialize loads a resource provider by name and
 * takes its DatabaseMap through GetDirectRef. If no map is found it throws a UnityException;
 * otherwise it initializes the map and only then runs the base initialization with the callback.
 * Each static getter reads the map from the singleton instance. Any getter called before
 * Initialize has set the field therefore hits a null map and throws a NullReferenceException.
 */
namespace MW2.Database.Managers
{
    using System.Collections;
    using System.Collections.Generic;
    using Assets.Scripts.ProfilerTools;
    using Gameplay.Scene;
    using Gameplay.Scene.Shadows;
    using MW2.Managers;
    using MW2.UI.Gameplay.HUD;
    using UnityEngine;
    using UnityEngine.UI.Windows;
    using Object = UnityEngine.Object;

    public class DatabaseManager : MW2.Managers.BaseManager<DatabaseManager>, MW2.Managers.IManager
    {
        /// <summary>
        /// The only copy of the map; Initialize sets it, and every static getter below reads it.
        /// </summary>
        private DatabaseMap database;

        public override IEnumerator Initialize(System.Action callback)
        {
            var provider = WindowSystemResources.Load<global::DatabaseResourceProvider>("DatabaseResourceProvider");
            this.database = provider.Resource.GetDirectRef<DatabaseMap>();
            // A provider that resolves to nothing stops startup here, before the map is
            // initialized or the callback can run.
            if (this.database == null)
            {
                throw new UnityException("Database not found!");
            }

            var watch = GameProfiler.BeginWatch("database.Initialize", false);
            this.database.Initialize();

            // Base initialization, and so the callback it is given, runs only after the map has
            // initialized.
            yield return base.Initialize(callback);
        }

        public static Material GetGrayscale()
        {
            return GetSource(db => db.grayscale);
        }

        /// <summary>
        /// The four filter getters pass the predicate straight to the map; what a null predicate
        /// selects is decided there.
        /// </summary>
        public static T GetFilteredMonoFirst<T>(System.Func<T, bool> predicate = null) where T : DatabaseMonoItemBase
        {
            return DatabaseManager.instance.database.GetFilteredMonoFirst(predicate);
        }

        public static T[] GetFilteredMono<T>(System.Func<T, bool> predicate = null) where T : DatabaseMonoItemBase
        {
            return DatabaseManager.instance.database.GetFilteredMono(predicate);
        }

        public static T GetFilteredFirst<T>(System.Func<T, bool> predicate = null) where T : DatabaseItemBase
        {
            return DatabaseManager.instance.database.GetFilteredFirst(predicate);
        }

        public static T[] GetFiltered<T>(System.Func<T, bool> predicate = null) where T : DatabaseItemBase
        {
            return DatabaseManager.instance.database.GetFiltered(predicate);
        }

        public static List<ResourceAuto> GetFilteredResources<T>() where T : DatabaseItemBase
        {
            return DatabaseManager.instance.database.GetFilteredResources<T>();
        }

        /// <summary>
        /// Hands the whole map to the selector and returns what it picks; GetGrayscale is one such
        /// selector.
        /// </summary>
        public static T GetSource<T>(System.Func<DatabaseMap, T> predicate)
        {
            return predicate(DatabaseManager.instance.database);
        }
    }
}
