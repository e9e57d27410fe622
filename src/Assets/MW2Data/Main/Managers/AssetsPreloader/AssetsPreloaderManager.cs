/*
 * Hooks bundle preloading into the manager start-up sequence. On the first initialization it loads
 * the DatabaseMap, takes its bundlesConfiguration and starts the early preloads before going on to
 * the base initializer. After authentication it lets the base finish first and then starts the
 * late preloads. While isDisabled is set, both methods return through base.InitializeAfterAuth and
 * skip all of this.
 */
using MW2.Managers;
using System;
using System.Collections;
using MW2.Database;

namespace Assets.MW2Data.Main.Managers.AssetsPreloader
{
    public class AssetsPreloaderManager : BaseManager<AssetsPreloaderManager>
    {
        private DatabaseMap database;
        private AssetBundlesConfiguration bundlesConfiguration;

        private bool isDisabled = true;

        public override IEnumerator Initialize(Action callback)
        {
            if (isDisabled) { yield return base.InitializeAfterAuth(callback); yield break; }

            yield return null;

            database = UnityEngine.UI.Windows.WindowSystemResources.LoadBundleResource<DatabaseMap>();
            if (database.bundlesConfiguration != null)
            {
                bundlesConfiguration = database.bundlesConfiguration;
            }

            if (bundlesConfiguration != null) bundlesConfiguration.Initialize();

            yield return base.Initialize(callback);
        }

        public override IEnumerator InitializeAfterAuth(Action callback)
        {
            if (isDisabled) { yield return base.InitializeAfterAuth(callback); yield break; }            

            yield return base.InitializeAfterAuth(callback);

            if (bundlesConfiguration != null)
            {
                bundlesConfiguration.PreloadLate();
            }
        }
    }
}
