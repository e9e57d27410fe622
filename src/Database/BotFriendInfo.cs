/*
 * Database record for one bot friend: the friend entry in server format, the AI complexity it
 * plays with, and a campaign-skirmish flag.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using MW2.Database.Managers;
using MW2.Database;
using ME;
using MW2.Managers;
using MW2;
using MW2.Gameplay;
using MW2.Managers.SocialPlatforms;

namespace MW2.Database {
    public class BotFriendInfo : DatabaseItem<BotFriendInfo> {

        public ServerApi.FriendListTO.FriendItem data;
        public AIComplexity aiComplexity;
        public bool campaignSkirmishOnly;

    }
    
}
