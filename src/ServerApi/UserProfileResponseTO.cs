/*
 * A user profile extending UserInfoSocialBaseTO with platform, hero id, heroes, statistics, things
 * and linked socials.
 */
using System.Collections.Generic;

namespace MW2.ServerApi
{
    public class UserProfileResponseTO : UserInfoSocialBaseTO
    {
        public string platform;
        public int heroClientId;
        public List<ProfileResponseTO.HeroClientTO> heroes;
        public ProfileResponseTO.StatisticTO stat;
        public ThingsTO things;
        public ProfileSocialsTO socials;
    }
}
