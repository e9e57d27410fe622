/*
 * Picks which ad settings the Ads service runs with, then starts it. InitializeLate loads a
 * default and an alternate settings asset. Init then uses GameData to choose between them, sets
 * each item's test mode, and starts asynchronous initialization.
 */
using UnityEngine.UI.Windows.Plugins.Ads;
using UnityEngine.UI.Windows.Plugins.Analytics;

namespace MW2.Managers {
    using System;
    using System.Collections;
    using Database;
    using Database.Managers;
    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Plugins.Services;
    using GameData = UnityEngine.UI.Windows.Plugins.GameData.GameDataSystem;

    public class AdsManager : BaseManager<AdsManager> {

        public Ads ads;

        public AdsSettings defaultSettings;
        public AdsSettings tempSettings;
        public override IEnumerator InitializeLate(Action callback) {

            this.ads = ServiceManager<Ads>.GetInstance();
            this.defaultSettings = WindowSystemResources.Load<AdsSettings>("MW2.Modules/Ads/AdsSettings");
            this.tempSettings = WindowSystemResources.Load<AdsSettings>("MW2.Modules/Ads/AdsSettingsTemp");
            this.Init();  
            return base.InitializeLate(callback);
        }

           

        private void Init() {

            // A roll between 0 and 100 is compared against the configured percentage. With a
            // percentage of 30, a roll of 12.5 selects the alternate settings and a roll of 70 the
            // default.
            var _num = UnityEngine.Random.Range(0f, 100f);
            var GDResult = GameData.Get("Tasks|Hood|HoodPercentage");

            if (GDResult > _num) {

                // Overwrites the keys of the first item in the loaded alternate asset, so that
                // asset needs at least one item.
                this.tempSettings.items[0].iosKey = GameData.Get("Tasks|Hood|Id").ToString();
                this.tempSettings.items[0].androidKey = GameData.Get("Tasks|Hood|IdA").ToString();

                this.ads.settings = this.tempSettings;

            }
            else this.ads.settings = this.defaultSettings;
            
            
            foreach (AdsServiceItem item in this.ads.settings.GetItems()) item.testMode = GameData.Get(new UnityEngine.UI.Windows.Plugins.GameData.GDBool("Tasks|Hood|HoodTest"));

            // Late initialization is started only from the callback of InitializeAsync.
            ServiceManager<Ads>.InitializeAsync(() => { ServiceManager<Ads>.InitializeLateAsync(); });

            
        }

    }
}
