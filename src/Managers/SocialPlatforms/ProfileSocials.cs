/*
 * Keeps the social accounts linked to the profile as pairs of network id and account string, built
 * from the server payload and changed locally by Add and Remove. IsReady tells whether the payload
 * carried an item list. A null payload or null list still gives an empty, usable list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using MW2.ServerApi;

namespace MW2.Managers.SocialPlatforms {
    public class ProfileSocials {

        private List<ProfileSocialsItem> items;
        private bool isReady;

        public ProfileSocials(ProfileSocialsTO data) {

            this.isReady = false;

            if (data == null) {
                this.items = new List<ProfileSocialsItem>();
                return;
            }

            this.items = new List<ProfileSocialsItem>();
            if (data.items != null) {
                this.isReady = true;
                for (int i = 0; i < data.items.Count; ++i) {
                    var obj = data.items[i];
                    this.items.Add(new ProfileSocialsItem(obj));
                }
            }

        }

        public class ProfileSocialsItem {

            public int networkId;
            public string account;

            public ProfileSocialsItem(ProfileSocialsItemTO data) {

                this.networkId = data.networkId;
                this.account = data.account;
                
            }

        }

        public ProfileSocialsItem GetItem(int index) {

            // The index must be in 0..Count()-1, or the list indexer throws.
            return this.items[index];

        }

        public int Count() {

            return this.items.Count;

        }

        public bool IsReady() {

            return this.isReady;

        }

        public string GetAccountByNetworkId(int networkId) {

            // Returns the first account for the network, or null when none is linked.
            return this.items.Where(x => x.networkId == networkId).Select(x => x.account).FirstOrDefault();

        }

        public void Add(int networkId, string accountId) {

            // Duplicates are not checked. A second entry for the same network stays behind the
            // first in lookups, until Remove deletes both.
            this.items.Add(new ProfileSocialsItem(new ProfileSocialsItemTO() {
                networkId = networkId,
                account = accountId
            }));

        }

        public void Remove(int networkId) {

            // Removes every entry with that network id, not just the first.
            this.items.RemoveAll(x => x.networkId == networkId);

        }

        public bool Contains(int networkId) {

            for (int i = 0; i < this.items.Count; ++i) {
                if (this.items[i].networkId == networkId) {

                    return true;

                }
            }

            return false;

        }

    }

}
