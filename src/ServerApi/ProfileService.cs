/*
 * Declares the profile operations a concrete profile service must implement, plus data shapes for
 * a profile's linked social accounts and key-value entries.
 */
using System.Collections.Generic;

namespace MW2.ServerApi
{
    public abstract class ProfileService
    {
        public abstract AuthResponseTO auth(AuthTO authTO);

        public abstract ProfileResponseTO getProfile();

        /// <summary>
        /// The client data update, skin purchase and skin selection all return a plain ModelTO
        /// rather than a specific response type.
        /// </summary>
        public abstract ModelTO binDataUpdate(ClientDataTO binDataTO);

        public abstract ModelTO buyHeroSkin(BuySkinTO skinTO);
        
        public abstract ModelTO setHeroSkin(SetSkinTO skinTO);
    }

    public class ProfileSocialsItemTO : ModelTO
    {
        public int networkId;
        public string account;
    }

    public class ProfileSocialsTO : ModelTO
    {
        public List<ProfileSocialsItemTO> items;
    }

    public class ProfileSocialsAddItemTO : ModelTO
    {
        public int networkId;
        public string account;
    }

    /// <summary>
    /// Removal identifies an entry by network id only, without the account.
    /// </summary>
    public class ProfileSocialsRemoveItemTO : ModelTO
    {
        public int networkId;
    }

    public class ProfileSocialsResponseTO : ModelTO
    {

    }

    public class ProfileTO : ModelTO
    {
    }

    public class ProfileKeyValue : ModelTO
    {
        public string key;
        public string value;
    }
}
