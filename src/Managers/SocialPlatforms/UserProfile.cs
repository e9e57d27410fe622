/*
 * Holds one player's profile as built from server transfer objects and lets other code subscribe
 * to its changes. The two SetInfo overloads, called directly or through the static Create
 * factories, push server fields through the individual setters, and many of those setters raise a
 * CallbackEventType on the shared events table. RaiseCallback runs handlers at once only when
 * asked to or while raiseInCurrentFrame is set; otherwise it hands them to Coroutines. Hero data
 * lives in the heroes list that SetHeroes builds from HeroesManager's catalogue, and the
 * selection, skin and hero-count members all read that list, so they expect SetHeroes to have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ME;
using MW2.Database;
using MW2.ServerApi;
using UnityEngine;

namespace MW2.Managers.SocialPlatforms
{
    public class UserProfile : UnityEngine.SocialPlatforms.IUserProfile, IProfile
    {
        /// <summary>
        /// When true, RaiseCallback invokes handlers synchronously instead of deferring them; only
        /// SetCallbackRaiseInCurrentFrame and UnsetCallbackRaiseInCurrentFrame change it.
        /// </summary>
        bool raiseInCurrentFrame = false;
        /// <summary>
        /// Avatar textures keyed by IPlatform.platformIndex; SetPlatformAvatar overwrites the entry
        /// for a platform that already has one.
        /// </summary>
        private Dictionary<int, Texture2D> avatarsByPlatform = new Dictionary<int, Texture2D>();

        public string platform { get; private set; }
        public bool canBeInvited { get; private set; }
        public string id { get; private set; }
        public int avatarIndex { get; private set; }
        public int avatarBorderIndex { get; private set; }
        public Texture2D image { get; private set; }
        public FriendConnection friendConnectionType { get; private set; }
        public bool isFriend { get; private set; }
        public bool isFriendToMe { get; private set; }
        public bool isMeToFriend { get; private set; }

        public UnityEngine.SocialPlatforms.UserState state
        {
            // Read from FriendsManager on every access using serverUserId, so it follows
            // SetServerUserId rather than any stored value.
            get { return FriendsManager.GetState(serverUserId); }
            // The private setter always throws UnityException, so no code in this class can assign
            // state.
            private set { throw new UnityException("UserState can't be set because of read-only property"); }
        }

        public string userName { get; private set; }
        public bool isNew { get; private set; }
        public long serverUserId { get; private set; }
        /// <summary>
        /// Derived from experience on each read, so SetExperience and AddExperience change it
        /// without a setter of its own.
        /// </summary>
        public int level { get { return Math.GetLevelFromExperience(this.experience); } }
        public int experience { get; private set; }
        public int experiencePreviousValue { get; private set; }
        public int leagueIndex { get; private set; }
        public int leaguePreviousIndex { get; private set; }
        public int leaguePlace { get; private set; }
        public int leagueRating { get; private set; }
        public int bestLeagueIndex { get; private set; }
        public int bestLeaguePlace { get; private set; }
        public int bestLeagueRating { get; private set; }
        public FriendsListType listType { get; private set; }
        public int heroClientId { get; private set; }
        public List<ProfileHero> heroes { get; private set; }
        public ProfileStatistic stat { get; private set; }
        public ProfileThings things { get; private set; }
        public ProfileSocials socials { get; private set; }

        public int skinIndex
        {
            // Reads the hero returned by GetSelected, which is null when heroClientId is -1 or
            // heroes is null; callers need a selected hero to be present.
            get { return GetHeroItem().skinIndex; }
            private set
            {
                var info = GetHeroItem();
                int oldSkinIndex = info.skinIndex;
                // SkinChanged is raised only on a real change, so setting the same index twice
                // raises it once.
                if (oldSkinIndex != value)
                {
                    info.skinIndex = value;
                    RaiseCallback(CallbackEventType.SkinChanged);
                }
            }
        }

        public int skinBuildingIndex
        {
            get { return GetHeroItem().skinBuildingIndex; }
            private set
            {
                var info = GetHeroItem();
                int oldSkinBuildingIndex = info.skinBuildingIndex;
                // Same pattern as skinIndex: writes into the selected ProfileHero and raises
                // SkinBuildingChanged only when the value differs.
                if (oldSkinBuildingIndex != value)
                {
                    info.skinBuildingIndex = value;
                    RaiseCallback(CallbackEventType.SkinBuildingChanged);
                }
            }
        }

        public void SetCanBeInvited(bool canBeInvited)
        {
            this.canBeInvited = canBeInvited;
        }

        public int GetSkinIndex(int heroClientId)
        {
            // Looks the hero up by client id in heroes instead of using the selection; heroes must
            // already have been filled by SetHeroes.
            return GetHeroItem(heroClientId).skinIndex;
        }

        public int GetSkinBuildingIndex(int heroClientId)
        {
            return GetHeroItem(heroClientId).skinBuildingIndex;
        }

        public void SetSkinIndex(int value)
        {
            this.skinIndex = value;
        }

        public void RemoveFromFriendList(FriendsListType listType)
        {
            // listType is a bit set: this clears only the bits present in the argument and leaves
            // the others set.
            this.listType &= ~listType;
        }

        public void AddToFriendList(FriendsListType listType)
        {
            this.listType |= listType;
        }

        public bool IsInList(FriendsListType listType)
        {
            // True if any bit of the argument is set, so a mask of two list types matches a
            // profile that is in either one.
            return (this.listType & listType) != 0;
        }

        public bool IsNotInList(FriendsListType listType)
        {
            return (this.listType & listType) == 0;
        }

        public void SetAvatarIndexRaw(int avatarIndex)
        {
            // The Raw setters store the value without raising AvatarChanged or
            // AvatarBorderChanged, unlike SetAvatarIndex and SetAvatarBorderIndex.
            this.avatarIndex = avatarIndex;
        }

        public void SetAvatarBorderIndexRaw(int avatarBorderIndex)
        {
            this.avatarBorderIndex = avatarBorderIndex;
        }

        public virtual void SetAvatarIndex(int avatarIndex)
        {
            this.SetAvatarIndexRaw(avatarIndex);
            this.RaiseCallback(CallbackEventType.AvatarChanged);
        }

        public virtual void SetAvatarBorderIndex(int avatarBorderIndex)
        {
            this.SetAvatarBorderIndexRaw(avatarBorderIndex);
            this.RaiseCallback(CallbackEventType.AvatarBorderChanged);
        }

        public Dictionary<int, Texture2D> GetAvatars()
        {
            // Returns the live dictionary, so changes a caller makes to it are seen by this
            // profile.
            return avatarsByPlatform;
        }

        public void SetPlatformAvatar(IPlatform platform, Texture2D image)
        {
            // An existing entry for the same platformIndex is replaced, so each platform keeps at
            // most one texture.
            if (!avatarsByPlatform.ContainsKey(platform.platformIndex))
                avatarsByPlatform.Add(platform.platformIndex, image);
            else
                avatarsByPlatform[platform.platformIndex] = image;
        }

        /// <summary>
        /// AtoB and BtoA are separate bits; isFriend needs both, so a one-sided request
        /// leaves isFriend false. Example: AtoB|BtoA gives true, AtoB alone gives false.
        /// </summary>
        public void SetIsFriend(FriendConnection connectionType)
        {
            bool True = true;
            this.isMeToFriend = (connectionType & FriendConnection.AtoB) != 0;
            this.isFriendToMe = (connectionType & FriendConnection.BtoA) != 0;
            // Operator precedence reads this as isMeToFriend && (isFriendToMe == True), which
            // gives the same result as isMeToFriend && isFriendToMe.
            this.isFriend = isMeToFriend && isFriendToMe == True;
            this.friendConnectionType = connectionType;
        }

        public void SetUserID(string id)
        {
            this.id = id;
        }

        public void SetUserName(string name)
        {
            this.userName = name;
            // NameChanged is raised on every call, even when the name has not changed.
            this.RaiseCallback(CallbackEventType.NameChanged);
        }

        public void SetServerUserId(long value)
        {
            this.serverUserId = value;
        }

        public void SetIsNew(bool value)
        {
            this.isNew = value;
        }

        public void AddExperience(int value)
        {
            // Adds a delta through SetExperience so that the previous value and the callback are
            // handled there; e.g. 100 plus 25 stores 125 with previous 100.
            SetExperience(this.experience + value);
        }

        public void SetExperience(int value)
        {
            var changed = this.experience != value;
            // previous is recorded even when nothing changes, so calling SetExperience(150) twice
            // leaves experiencePreviousValue at 150 and raises ExperienceChanged only on the first
            // call.
            var previous = this.experience;
            this.experience = value;
            this.experiencePreviousValue = previous;
            if (changed)
            {
                this.RaiseCallback(CallbackEventType.ExperienceChanged);
            }
        }

        public void SetPlatform(string platform)
        {
            // PlatformChanged fires only when the string differs, including a change to or from
            // null.
            var changed = this.platform != platform;
            this.platform = platform;
            if (changed)
            {
                this.RaiseCallback(CallbackEventType.PlatformChanged);
            }
        }

        public void SetLeagueIndex(int value)
        {
            var changed = this.leagueIndex != value;
            var previous = this.leagueIndex;
            this.leagueIndex = value;
            this.leaguePreviousIndex = previous;
            // Raises nothing when the earlier index was 0 or below, so the first load from the
            // default 0 is silent: 0 to 3 raises nothing, while 3 to 4 raises LeagueChanged and
            // then LeagueIndexChanged.
            if (changed && leaguePreviousIndex > 0)
            {
                this.RaiseCallback(CallbackEventType.LeagueChanged);
                this.RaiseCallback(CallbackEventType.LeagueIndexChanged);
            }
        }

        public void SetLeaguePlace(int value)
        {
            this.leaguePlace = value;
            // Unlike SetLeagueIndex, this setter and the other league setters raise LeagueChanged
            // on every call without comparing values.
            this.RaiseCallback(CallbackEventType.LeagueChanged);
        }

        public void SetLeagueRating(int value)
        {
            this.leagueRating = value;
            this.RaiseCallback(CallbackEventType.LeagueChanged);
        }

        public void SetBestLeagueIndex(int value)
        {
            this.bestLeagueIndex = value;
            this.RaiseCallback(CallbackEventType.LeagueChanged);
        }

        public void SetBestLeaguePlace(int value)
        {
            this.bestLeaguePlace = value;
            this.RaiseCallback(CallbackEventType.LeagueChanged);
        }

        public void SetBestLeagueRating(int value)
        {
            this.bestLeagueRating = value;
            this.RaiseCallback(CallbackEventType.LeagueChanged);
        }

        public void SetHeroClientId(int value)
        {
            this.heroClientId = value;
            this.RaiseCallback(CallbackEventType.HeroChanged);
        }

        public void SetStatistic(ProfileResponseTO.StatisticTO stat)
        {
            this.stat = new ProfileStatistic(stat);
        }

        public virtual void SetThings(ThingsTO things)
        {
            this.things = new ProfileThings(things);
            this.RaiseCallback(CallbackEventType.ThingChanged);
        }

        public virtual void SetSocials(ProfileSocialsTO data)
        {
            this.socials = new ProfileSocials(data);
            this.RaiseCallback(CallbackEventType.SocialsChanged);
        }

        public void PutThingIntoSlot(int slotId, ProfileThings.ProfileThing thing)
        {
            // things must already have been set by SetThings or SetInfo, because this calls into
            // it directly.
            things.PutThingIntoSlot(slotId, thing);
            RaiseCallback(CallbackEventType.ThingChanged);
        }

        public void SetHeroes(List<ProfileResponseTO.HeroClientTO> list)
        {
            // An existing non-empty list is reused and updated in place; only a null or empty one
            // is replaced.
            if (this.heroes == null || this.heroes.Count == 0)
            {
                this.heroes = new List<ProfileHero>();
            }

            // Walks HeroesManager's catalogue rather than the server list, so server heroes with
            // no catalogue entry are ignored and catalogue heroes the server omits get defaults.
            var modelItems = HeroesManager.GetItems(x => x.info.clientId > 0);
            for (int i = 0; i < modelItems.Length; i++)
            {
                var clientId = modelItems[i].info.clientId;
                // Always 0 here, so every hero filled by FillDefault gets upgrade 0.
                var upgrade = 0;
                // list must be non-null whenever the catalogue has heroes, because FirstOrDefault
                // is called on it for each one.
                var heroTOItem = list.FirstOrDefault(x => x.clientId == clientId);
                var heroItem = GetHeroItem(clientId);

                // A catalogue hero not yet in heroes gets a new ProfileHero appended; an existing
                // hero keeps its object, so references to it held elsewhere still point at the
                // updated entry.
                if (heroItem == null)
                {
                    heroItem = new ProfileHero();
                    this.heroes.Add(heroItem);
                }

                if (heroTOItem != null)
                {
                    heroItem.SetInfo(heroTOItem);
                }
                else
                {
                    heroItem.FillDefault(clientId, upgrade);
                }
            }

            // The four hero events are raised once, in this order, after the whole list has been
            // updated.
            RaiseCallback(CallbackEventType.HeroCardsChanged);
            RaiseCallback(CallbackEventType.HeroSoulsChanged);
            RaiseCallback(CallbackEventType.HeroChargeChanged);
            RaiseCallback(CallbackEventType.HeroChargeTimeChanged);
        }

        public List<Action<IProfile>> GetEvents(CallbackEventType eventType)
        {
            // Returns the live handler list for the event, or null when nothing was ever
            // registered for it.
            uint type = (uint)eventType;
            if (events.TryGetValue(type, out var value) == true)
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Handler lists keyed by the enum value cast to uint; an entry is created on the first
        /// AddCallback and is removed only by RemoveCallbacks.
        /// </summary>
        private Dictionary<uint, List<Action<IProfile>>> events = new Dictionary<uint, List<Action<IProfile>>>();

        public void AddCallback(CallbackEventType eventType, Action<IProfile> callback)
        {
            uint type = (uint)eventType;
            // Duplicates are allowed, so a delegate added twice is invoked twice per raise.
            if (this.events.TryGetValue(type, out var value) == true)
            {
                value.Add(callback);
            }
            else
            {
                value = new List<Action<IProfile>>();
                value.Add(callback);
                this.events.Add(type, value);
            }
        }

        public void RemoveCallback(CallbackEventType eventType, Action<IProfile> callback)
        {
            uint type = (uint)eventType;
            if (this.events.TryGetValue(type, out var value) == true)
            {
                // List.Remove drops only the first matching delegate; an unknown event type or
                // callback is ignored.
                value.Remove(callback);
            }
        }

        public void RaiseCallback(CallbackEventType eventType, bool immediately = false)
        {
            uint type = (uint)eventType;
            if (this.events.TryGetValue(type, out var value) == true)
            {
                // Count is read on every pass, so when handlers run immediately and add or remove
                // handlers for the same event, the set that runs here changes.
                for (int i = 0; i < value.Count; ++i)
                {
                    var action = value[i];
                    if (action != null)
                    {
                        // Runs synchronously when the caller asks for it or the profile is in
                        // raise-in-current-frame mode; otherwise the delegate's invocation list
                        // goes to Coroutines.AccumulateRunNextFrame with this profile as the
                        // argument.
                        if (immediately == true || raiseInCurrentFrame == true)
                        {
                            action?.Invoke(this);
                        }
                        else
                        {
                            Coroutines.AccumulateRunNextFrame(this, action.GetInvocationList(), new object[] { this });
                        }
                    }
                }
            }
        }

        public void SetCallbackRaiseInCurrentFrame()
        {
            this.raiseInCurrentFrame = true;
        }

        public void UnsetCallbackRaiseInCurrentFrame()
        {
            this.raiseInCurrentFrame = false;
        }

        public void RemoveCallbacks()
        {
            // Drops the handlers for every event type; later raises find nothing until AddCallback
            // is called again.
            this.events.Clear();
        }

        public ProfileHero GetSelected()
        {
            // A heroClientId of -1 yields null before heroes is consulted.
            if (heroClientId == -1)
            {
                return null;
            }
            else
            {
                if (heroes == null)
                {
                    return null;
                }

                var hero = heroes.FirstOrDefault(element => element.info != null && element.info.clientId == this.heroClientId);
                // Fallback order is an exact clientId match, then the first bought hero, then the
                // first hero in the list; e.g. with heroClientId 7 absent and hero 3 bought, hero
                // 3 is returned.
                if (hero == null)
                {
                    hero = heroes.FirstOrDefault(element =>
                    {
                        bool True = true;
                        return element.bought == True;
                    });
                    if (hero == null)
                    {
                        // First() throws InvalidOperationException on an empty list, so this path
                        // needs at least one hero.
                        hero = heroes.First();
                    }
                }

                return hero;
            }
        }

        public bool HeroLevelUp(HeroInfo heroInfo)
        {
            // Returns false both when the hero is not in heroes (or heroInfo is null) and when
            // ProfileHero.LevelUp reports no level-up.
            var heroItem = GetHeroItem(heroInfo);
            if (heroItem == null)
            {
                return false;
            }

            var leveledUp = heroItem.LevelUp();
            if (leveledUp)
            {
                RaiseCallback(CallbackEventType.HeroLevelChanged);
            }

            return leveledUp;
        }

        public int GetHeroesUpgradeAvailableCount()
        {
            var count = 0;
            // Both counters walk heroes directly, so SetHeroes must have run first or heroes is
            // null.
            for (int i = 0; i < heroes.Count; i++)
            {
                if (heroes[i].IsUpgradeAvailable() == true)
                {
                    count++;
                }
            }

            return count;
        }

        public int GetHeroesOpenedCount()
        {
            var count = 0;
            for (int i = 0; i < heroes.Count; i++)
            {
                if (heroes[i].level > 0)
                {
                    count++;
                }
            }

            return count;
        }

        public HeroInfo GetHeroInfo()
        {
            var heroItem = GetSelected();
            if (heroItem == null)
            {
                // With no selection this returns the info of a random catalogue hero, so repeated
                // calls can give different heroes.
                return HeroesManager.GetRandomItem().info;
            }

            return heroItem.info;
        }

        public ProfileHero GetHeroItem()
        {
            return GetSelected();
        }

        public ProfileHero GetHeroItem(HeroInfo info)
        {
            if (info == null)
            {
                return null;
            }

            return GetHeroItem(info.clientId);
        }

        public ProfileHero GetHeroItem(int heroId)
        {
            // The first hero whose info carries this clientId, or null; entries with null info
            // never match.
            var item =
                heroes.FirstOrDefault(item => item.info != null && item.info.clientId == heroId);
            return item;
        }

        public bool IsReadyToPlay()
        {
            bool True = true;
            return IsInList(FriendsListType.Common) == True;
        }

        public void SetInfo(FriendListTO.FriendItem data)
        {
            // Platform id setup runs first, before any setter raises callbacks.
            SocialUtils.GetActive().SetupPlatformId(data);
            // OR-ed in, so list bits from earlier calls are kept.
            this.AddToFriendList((FriendsListType)data.listType);
            this.SetCanBeInvited(data.canBeInvited);
            SetUserID(data.platformId);
            SetServerUserId(data.userId);
            SetUserName(data.name);
            SetExperience(data.exp);
            SetLeagueIndex(data.leagueIndex);
            SetLeaguePlace(data.leaguePlace);
            SetLeagueRating(data.leagueRating);
            SetBestLeagueIndex(data.bestLeagueIndex);
            SetBestLeaguePlace(data.bestLeaguePlace);
            SetBestLeagueRating(data.bestLeagueRating);
            SetAvatarIndex(data.avatarIndex);
            SetAvatarBorderIndex(data.avatarBorderIndex);
            // Friend items carry no hero, things or socials data: things and socials are rebuilt
            // from null, while heroes, platform and heroClientId keep their current values.
            SetThings(null);
            SetSocials(null);
            SetIsFriend((FriendConnection)data.connectionType);
        }

        public void SetInfo(UserProfileResponseTO data, Action callback = null)
        {
            SocialUtils.GetActive().SetupPlatformId(data);
            SetPlatform(data.platform);
            SetCanBeInvited(true);
            SetServerUserId(data.userId);
            SetUserName(data.name);
            SetExperience(data.exp);
            SetLeagueIndex(data.leagueIndex);
            SetLeaguePlace(data.leaguePlace);
            SetLeagueRating(data.leagueRating);
            SetBestLeagueIndex(data.bestLeagueIndex);
            SetBestLeaguePlace(data.bestLeaguePlace);
            SetBestLeagueRating(data.bestLeagueRating);
            SetAvatarIndex(data.avatarIndex);
            SetAvatarBorderIndex(data.avatarBorderIndex);
            // HeroChanged is raised before SetHeroes fills the list, so a handler that runs
            // immediately still sees the earlier heroes.
            SetHeroClientId(data.heroClientId);
            SetHeroes(data.heroes);
            SetStatistic(data.stat);
            SetThings(data.things);
            SetSocials(data.socials);
            if (callback != null)
            {
                // Runs synchronously after all the setters, possibly before the deferred profile
                // callbacks have run.
                callback();
            }
        }

        public static IProfile[] Create(UserProfileResponseTO[] data, Func<IProfile, bool> filter = null)
        {
            var list = new List<IProfile>();
            for (int i = 0; i < data.Length; i++)
            {
                // A fresh profile has no handlers, so callbacks raised inside SetInfo reach
                // nobody; the filter then sees the fully populated profile.
                var profile = new UserProfile();
                profile.SetInfo(data[i], null);
                if (filter == null || filter.Invoke(profile) == true)
                {
                    list.Add(profile);
                }
            }

            return list.ToArray();
        }

        public static IProfile[] Create(FriendListTO.FriendItem[] data, Func<IProfile, bool> filter = null)
        {
            var list = new List<IProfile>();
            for (int i = 0; i < data.Length; i++)
            {
                var profile = new UserProfile();
                // Same as the other Create but through the friend-list SetInfo, so heroes stays
                // null on these profiles.
                profile.SetInfo(data[i]);
                if (filter == null || filter.Invoke(profile) == true)
                {
                    list.Add(profile);
                }
            }

            return list.ToArray();
        }
    }
}
