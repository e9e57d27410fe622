/*
 * Describes one social network entry with a network id, an icon resource and a format string that
 * GetURL fills with an account name.
 */
namespace MW2.Database {
    using MW2.Managers;
    using UnityEngine;
    using UnityEngine.Serialization;

    public class SocialInfo : DatabaseItem<SocialInfo> {

        public int networkId;
        public string accountUrl;
        public UnityEngine.UI.Windows.ResourceAuto icon;

        public string GetURL(string account) {

            return string.Format(this.accountUrl, account);

        }

    }

}
