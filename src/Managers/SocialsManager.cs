/*
 * Loads the SocialInfo entries returned by DatabaseManager.GetFiltered with a null filter during
 * late initialization and serves them through static lookups on the singleton instance. The
 * lookups need InitializeLate to have run first. GetItemById matches on networkId and returns null
 * when nothing matches.
 */
namespace MW2.Managers {

    using MW2.Database;
    using MW2.Database.Managers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class SocialsManager : BaseManager<SocialsManager> {

        public SocialInfo[] items;

        public SocialsManager() {}

        public override IEnumerator InitializeLate(Action callback) {
            
            // Items are set before the base initialization runs and completes.
            this.items = DatabaseManager.GetFiltered<SocialInfo>(null);

            return base.InitializeLate(callback);

        }

        public static SocialInfo GetItemById(int id) {

            return instance.items.FirstOrDefault(x => x.networkId == id);

        }

        public static SocialInfo[] GetItems() {

            return instance.items;

        }

        public static SocialInfo[] GetItems(Func<SocialInfo, bool> predicate) {
            
            // Copies the matches into a new array, so changes to the result do not affect the
            // stored items.
            return instance.items.Where(predicate).ToArray();

        }

    }

}
