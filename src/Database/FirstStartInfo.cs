/*
 * Holds the first-start settings (starting group, map, hero and hero level, the group/map pair
 * that counts as the finished tutorial, three starter maps and the first campaign mission) and a
 * manager that serves them through static getters. The manager loads the first matching record
 * during InitializeLate and reloads it whenever the local profile raises a test-variant change, so
 * the getters follow the current variant. Every getter reads the singleton's cached record, so the
 * getters depend on InitializeLate having run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Runtime.CompilerServices;
using MW2.Database.Managers;
using MW2.Database;
using ME;
using MW2.Managers;
using MW2;
using MW2.Gameplay;
using MW2.Managers.SocialPlatforms;

namespace MW2.Database {
    public class FirstStartInfo : DatabaseItem<FirstStartInfo> {

        public int groupId;
        public int mapId;
        public int heroId;
        public int heroLevel;

        public int tutorialCompletedGroupId;
        public int tutorialCompletedMapId;

        public int mapId1;
        public int mapId2;
        public int mapId3;

        public int firstCampaignMissionId;

    }
    
}

namespace MW2.Managers {

    using MW2.Database.Managers;
    using MW2.Database;
    using MW2.Managers.SocialPlatforms;

    public class FirstStartManager : BaseManager<FirstStartManager> {

        /// <summary>
        /// Replaced wholesale on each test-variant change; getters never cache values of their own.
        /// </summary>
        private FirstStartInfo firstStartInfo;

        public FirstStartManager() : base () {}

        /// <summary>
        /// The callback is registered and then invoked once directly, so the record is loaded now
        /// rather than only after the first variant change.
        /// </summary>
        public override IEnumerator InitializeLate(Action callback) {

            var localProfile = SocialUtils.GetActive().GetLocalProfile();
            localProfile.AddCallback(CallbackEventType.TestVariantChanged, OnTestVariantChanged);
            var platform = SocialUtils.GetActive();
            var acc = platform.GetLocalProfile();
            OnTestVariantChanged(acc);

            return base.InitializeLate(callback);

        }

        private void OnTestVariantChanged(IProfile profile) {
            // Reloads the first FirstStartInfo record from the database; the profile argument is
            // not consulted.
            this.firstStartInfo = DatabaseManager.GetFilteredFirst<FirstStartInfo>(null);
        }

        /// <summary>
        /// True only when both the group id and the map id match the stored tutorial pair; a
        /// matching map in another group returns false.
        /// </summary>
        public static bool IsTutorialCompleted(CampaignMapInfo groupInfo, MapBaseInfo mapInfo) {
            var info = BaseManager<FirstStartManager>.instance.firstStartInfo;
            return info.tutorialCompletedGroupId == groupInfo.groupId && info.tutorialCompletedMapId == mapInfo.mapId;
        }

        public static int[] GetFirstMaps() {
            var info = BaseManager<FirstStartManager>.instance.firstStartInfo;
            // Builds a new array on each call, in the order mapId1, mapId2, mapId3.
            return new int[] { info.mapId1, info.mapId2, info.mapId3 };
        }

        public static int GetFirstCampaignMapId() {
            return BaseManager<FirstStartManager>.instance.firstStartInfo.firstCampaignMissionId;
        }
        
        public static int GetGroupId() {
            return BaseManager<FirstStartManager>.instance.firstStartInfo.groupId;
        }

        public static int GetHeroId() {
            return BaseManager<FirstStartManager>.instance.firstStartInfo.heroId;
        }

        public static int GetHeroLevel() {
            return BaseManager<FirstStartManager>.instance.firstStartInfo.heroLevel;
        }

        public static int GetFirstMapId() {
            return BaseManager<FirstStartManager>.instance.firstStartInfo.mapId;
        }

    }

}
