/*
 * Keeps the signed-in player's account state, including auth token, flags, currencies, energy,
 * chests, shop, offers, avatars, social links, friends, heroes and cargo, and updates it from
 * server responses and elapsed-time ticks. Many mutators end by raising a CallbackEventType
 * through RaiseCallback so listeners can refresh. Requests through NetworkManager follow two
 * patterns: social links, avatar indexes and cargo change locally first and roll back on an error
 * response, while purchases and chest opens change nothing until the response succeeds. The tick
 * methods take elapsed seconds, and several fields start null, so the matching Set methods must
 * run before ticks, Adds or lookups.
 */
using MW2.Database;
using MW2.ServerApi;
using MW2.ServerApi.Gifts;
using MW2.User;
using System.Collections.Generic;
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine;
using System.Linq;

namespace MW2.Managers.SocialPlatforms
{
    public class LocalUser : UserProfile, ILocalUser, ILocalProfile
    {
        /// <summary>
        /// Starts null; SubtractHero90Chest and GetSecondsHero90 read hero90.seconds, so it must be
        /// assigned before either runs.
        /// </summary>
        public Hero90 hero90 = null;

        public bool nameIsDefault { get; private set; } = false;

        public User.UserFlags flags { get; private set; } = User.UserFlags.None;

        public User.TestVariant testVariant { get; private set; }

        public long createTs { get; private set; }

        public bool authenticated { get; private set; } = false;
        public IUserProfile[] friends { get; private set; }

        public bool underage { get; private set; } = false;


        public IBinData binData { get; private set; } = null;
        public string authToken { get; private set; } = null;

        /// <summary>
        /// True once SetAuthToken has stored a non-empty token; setting null or an empty string
        /// makes it false again.
        /// </summary>
        public bool isActive => !string.IsNullOrEmpty(authToken);

        public int energy { get; private set; } = 0;
        public int maxEnergy { get; private set; } = 0;
        /// <summary>
        /// Seconds left until the next energy point; zero or below means the recharge countdown is
        /// stopped, which SubtractEnergyTime checks first.
        /// </summary>
        public float energySec { get; private set; } = 0;
        /// <summary>
        /// Length in seconds of one recharge interval, loaded into energySec each time a point is
        /// gained or a countdown starts.
        /// </summary>
        public int energyChargeTime { get; private set; } = 0;

        /// <summary>
        /// Null until SetAvailableAvatars or SetAvailableAvatarBorders runs; the Add methods below
        /// convert these arrays with ToList, which throws on null.
        /// </summary>
        public int[] availableAvatars { get; private set; } = null;
        public int[] availableAvatarBorders { get; private set; } = null;

        public CostResources resources { get; private set; }
        public IProfileChests chests { get; private set; }
        public IProfileShop shop { get; private set; } = null;
        public IProfileOffers offers { get; private set; } = null;

        public List<CargoTO> cargoes { get; private set; }

        public void SetCargoes(List<CargoTO> data)
        {
            cargoes = data;
        }

        /// <summary>
        /// Removes the entry before the request so it disappears at once; on an error response it
        /// is reinserted at the same index, e.g. [A,B,C] with index 1 becomes [A,C] and then
        /// [A,B,C] again. Only cargo of type 1 forwards its chest id and the server drop to
        /// ChestsManager. The callback receives true exactly when the response has no error.
        /// </summary>
        public void UseCargo(int index, Action<bool> callback)
        {
            var cargoItem = cargoes[index];
            cargoes.RemoveAt(index);

            NetworkManager.OpenCargo(index, (result) =>
            {
                if (result.WithError())
                {
                    cargoes.Insert(index, cargoItem);
                }
                else if (cargoItem.type == 1)
                {
                    ChestsManager.OpenChestCustom(cargoItem.chest.id, result.data.drop);
                }

                callback.Invoke(!result.WithError());
            });
        }


        public void SetAvailableAvatars(int[] list)
        {
            if (list == null)
            {
                // A null list falls back to avatar ids 1 through 25.
                list = new int[]
                {
                        1,
                        2,
                        3,
                        4,
                        5,
                        6,
                        7,
                        8,
                        9,
                        10,
                        11,
                        12,
                        13,
                        14,
                        15,
                        16,
                        17,
                        18,
                        19,
                        20,
                        21,
                        22,
                        23,
                        24,
                        25
                };
            }

            availableAvatars = list;
        }

        public void SetAvailableAvatarBorders(int[] list)
        {
            if (list == null)
            {
                // A null list falls back to border id 1 alone.
                list = new int[]
                {
                        1
                };
            }

            availableAvatarBorders = list;
        }

        /// <summary>
        /// Arrays are fixed-size, so the id is appended by rebuilding through a List; an id already
        /// present is added again, not skipped.
        /// </summary>
        public void AddAvailableAvatar(int avatarId)
        {
            List<int> list = availableAvatars.ToList<int>();
            list.Add(avatarId);
            availableAvatars = list.ToArray();

            RaiseCallback(CallbackEventType.AvatarChanged);
        }

        public void AddAvailableAvatarBorder(int borderId)
        {
            List<int> list = availableAvatarBorders.ToList<int>();
            list.Add(borderId);
            availableAvatarBorders = list.ToArray();

            RaiseCallback(CallbackEventType.AvatarBorderChanged);
        }

        public void SetAuthToken(string token)
        {
            authToken = token;
        }

        public void SetCreateTs(long createTs)
        {
            this.createTs = createTs;
        }

        /// <summary>
        /// True when any bit of flag is set: with flags holding only A, HasFlag(A | B) is true, and
        /// HasFlag(None) is always false.
        /// </summary>
        public bool HasFlag(User.UserFlags flag)
        {
            return (flags & flag) != User.UserFlags.None;
        }

        public void AddThing(ThingTO thing)
        {
            this.things.Add(thing);
            RaiseCallback(CallbackEventType.ThingAdd);
        }

        /// <summary>
        /// Adds the link locally and notifies listeners before the server call, then removes it and
        /// notifies again if the server reports an error.
        /// </summary>
        public void AddSocial(int networkId, string accountId)
        {
            this.socials.Add(networkId, accountId);
            RaiseCallback(CallbackEventType.SocialsChanged);
            NetworkManager.ProfileAddSocial(networkId, accountId, delegate (ResponseData<ProfileSocialsResponseTO> resp)
            {
                if (resp.WithError())
                {
                    this.socials.Remove(networkId);
                    RaiseCallback(CallbackEventType.SocialsChanged);
                }
            });
        }

        public void RemoveSocial(int networkId)
        {
            // The account id is read before removal so the failure handler can put the same pair
            // back.
            string accountId = this.socials.GetAccountByNetworkId(networkId);
            this.socials.Remove(networkId);
            RaiseCallback(CallbackEventType.SocialsChanged);
            NetworkManager.ProfileRemoveSocial(networkId, delegate (ResponseData<ProfileSocialsResponseTO> resp)
            {
                if (resp.WithError())
                {
                    this.socials.Add(networkId, accountId);
                    RaiseCallback(CallbackEventType.SocialsChanged);
                }
            });
        }

        /// <summary>
        /// The current binData goes in by ref, so whatever BinDataSerializer.Load leaves in the
        /// local becomes the new binData; a null data argument passes null as the source instead of
        /// a BinDataEditable.
        /// </summary>
        public void SetBinData(ClientDataTO data)
        {
            IBinData binData = this.binData;
            BinDataSerializer.Load(serverUserId, ref binData, (data != null) ? new BinDataEditable(data) : null);
            this.binData = binData;
            RaiseCallback(CallbackEventType.BinDataChanged);
        }

        public void SaveBinData(Action<IResponse> callback = null)
        {
            // Any response, success or error, is handed to the optional callback; nothing in the
            // profile changes here.
            BinDataSerializer.Save(binData, serverUserId, delegate (IResponse resp)
            {
                if (callback != null)
                {
                    callback(resp);
                }
            });
        }

        /// <summary>
        /// Waits for the server before changing anything: on success the returned hero is inserted
        /// or updated, its client id is passed to SetHeroClientId, and gold and gems are
        /// overwritten with the server's totals rather than reduced by a price. Errors go to
        /// onFail, or to GameManager.RaiseError when no onFail is given.
        /// </summary>
        public void BuyHero(HeroInfo info, Action onSuccess, Action<Error> onFail = null)
        {
            int heroId = info.clientId;
            NetworkManager.BuyHero(heroId, (response) =>
            {
                if (!response.WithError())
                {
                    var profileHero = AddHero(response.data.item);
                    SetHeroClientId(profileHero.info.clientId);
                    SetResources(response.data.gold, response.data.gems);
                    RaiseCallback(CallbackEventType.HeroBought);
                    onSuccess?.Invoke();
                }
                else
                {
                    if (onFail != null)
                        onFail(response.error);
                    else
                        GameManager.RaiseError(response);
                }
            });
        }

        public ProfileHero AddHero(ProfileResponseTO.HeroClientTO serverInfo)
        {
            // Matches on clientId, so a hero the profile already owns is updated in place instead
            // of duplicated.
            var hero = this.heroes.FirstOrDefault(element => element.info.clientId == serverInfo.clientId);

            if (hero == null)
            {
                hero = new ProfileHero();
                hero.SetInfo(serverInfo);
                this.heroes.Add(hero);
            }
            else
            {
                hero.SetInfo(serverInfo);
            }

            return hero;
        }

        public override void SetAvatarIndex(int avatarIndex)
        {
            // An unchanged index skips both the local change and the server save.
            if (avatarIndex != this.avatarIndex)
            {
                var oldIndex = this.avatarIndex;
                // Applied locally first; on an error response the old index is restored through
                // base.SetAvatarIndex, which bypasses this override so the rollback sends no
                // second save.
                base.SetAvatarIndex(avatarIndex);
                NetworkManager.SaveAvatar(avatarIndex, delegate (ResponseData<SaveAvatarResponseTO> resp)
                {
                    if (resp.WithError())
                    {
                        base.SetAvatarIndex(oldIndex);
                    }
                });
            }
        }

        public override void SetAvatarBorderIndex(int avatarBorderIndex)
        {
            if (avatarBorderIndex != this.avatarBorderIndex)
            {
                var oldIndex = this.avatarBorderIndex;
                // Same local-first update and base-level rollback as SetAvatarIndex.
                base.SetAvatarBorderIndex(avatarBorderIndex);
                NetworkManager.SaveAvatarBorder(avatarBorderIndex, delegate (ResponseData<SaveAvatarBorderResponseTO> resp)
                {
                    if (resp.WithError())
                    {
                        base.SetAvatarBorderIndex(oldIndex);
                    }
                });
            }
        }

        public void Authenticate(Action<bool> callback)
        {
            Social.Active.Authenticate(this, callback);
        }

        /// <summary>
        /// Both overloads hand this user to the active Unity Social platform; only this one is
        /// virtual, and its callback also receives a string.
        /// </summary>
        public virtual void Authenticate(Action<bool, string> callback)
        {
            Social.Active.Authenticate(this, callback);
        }

        public void LoadFriends(Action<bool> callback)
        {
            Social.Active.LoadFriends(this, callback);
        }

        public void SetAuthenticated(bool value)
        {
            authenticated = value;
        }

        public void SetFriends(IUserProfile[] friends)
        {
            // The parameter shadows the property, so this reassigns the parameter with null
            // entries dropped; this.friends can then be shorter than the input, e.g. three entries
            // with one null give two Profiles. Each copy keeps the id, platform avatar image and
            // user name and is marked as a mutual friend.
            friends = friends
                .Where(x => x != null)
                .ToArray();

            this.friends = new Profile[friends.Length];
            for (int i = 0; i < this.friends.Length; i++)
            {
                var friend = friends[i];

                var friendInfo = new Profile();
                friendInfo.SetUserID(friend.id);
                friendInfo.SetPlatformAvatar(SocialUtils.GetActive(), friend.image);
                friendInfo.SetIsFriend(FriendConnection.Both);
                friendInfo.SetUserName(friend.userName);

                this.friends[i] = friendInfo;
            }
        }

        public void SetUnderage(bool value)
        {
            underage = value;
        }

        public void SetNameIsDefault(bool value)
        {
            nameIsDefault = value;
        }

        public void SetFlags(int value)
        {
            // The raw integer is cast straight to UserFlags, so bits without a named value are
            // kept and still count in HasFlag.
            flags = (UserFlags)value;
        }

        public void SetTestVariant(int value)
        {
            testVariant = (TestVariant)value;
            RaiseCallback(CallbackEventType.TestVariantChanged);
        }

        public void SetState(UserState state)
        {
            // Only forwards the state to ChatManager as a byte; no field of this profile records
            // it.
            ChatManager.instance.SetState((byte)state);
        }

        public void SetOffers(OffersTO data)
        {
            var offers = new ProfileOffers();
            offers.SetInfo(data);
            this.offers = offers;
            RaiseCallback(CallbackEventType.OffersChanged);
        }

        /// <summary>
        /// Expects SetOffers to have run, since offers starts null; listeners are told only when
        /// ProfileOffers.Update reports a change.
        /// </summary>
        public void TickOffers(float deltaTime)
        {
            var profileOffers = this.offers as ProfileOffers;
            if (profileOffers.Update(deltaTime))
            {
                RaiseCallback(CallbackEventType.OffersChanged);
            }
        }

        public void SetShop(FairDataTO data)
        {
            var shop = new ProfileShop();
            shop.SetInfo(data);
            this.shop = shop;
            RaiseCallback(CallbackEventType.ShopChanged);
        }

        public void BuySoul(ProfileShop.SoulItem soul, int count, Action<bool> onResult)
        {
            // The price is computed when the request is sent and subtracted as gold only after a
            // successful response, together with the shop purchase record and the hero's souls;
            // onResult runs before the ShopChanged callback.
            var cost = soul.GetPrice(count);
            NetworkManager.BuyShopFair(soul.id, count, (resp) =>
            {
                if (!resp.WithError())
                {
                    SubtractResources(new CostResources {gold = cost});

                    var shop = this.shop as ProfileShop;
                    shop.Buy(soul, count);
                    AddSouls(soul.heroId, count);

                    onResult(true);
                    RaiseCallback(CallbackEventType.ShopChanged);
                }
                else
                {
                    onResult(false);
                }
            });
        }

        public void BuyCard(ProfileShop.CardItem card, int count, Action<bool> onResult)
        {
            // Same flow as BuySoul, except the purchase is credited as a single card entry for the
            // item's hero and skill.
            var cost = card.GetPrice(count);
            NetworkManager.BuyShopFair(card.id, count, (resp) =>
            {
                if (!resp.WithError())
                {
                    SubtractResources(new CostResources {gold = cost});

                    var shop = this.shop as ProfileShop;
                    shop.Buy(card, count);

                    AddCards(new ChestDropResponseTO.CardTO[]
                    {
                        new ChestDropResponseTO.CardTO
                        {
                            heroId = card.heroId,
                            skillId = card.skillId,
                            count = count
                        }
                    });

                    onResult(true);
                    RaiseCallback(CallbackEventType.ShopChanged);
                }
                else
                {
                    onResult(false);
                }
            });
        }

        public void AddResources(CostResources other)
        {
            resources += other;
            RaiseCallback(CallbackEventType.ResourcesChanged);
        }

        public void SubtractResources(CostResources other)
        {
            resources -= other;
            RaiseCallback(CallbackEventType.ResourcesChanged);
        }

        /// <summary>
        /// Both SetResources overloads replace the totals outright, unlike AddResources and
        /// SubtractResources, which apply a delta.
        /// </summary>
        public void SetResources(CostResources data)
        {
            this.resources = new CostResources(data);
            RaiseCallback(CallbackEventType.ResourcesChanged);
        }

        public void SetResources(int gold, int gems)
        {
            this.resources = new CostResources(gold, gems);
            RaiseCallback(CallbackEventType.ResourcesChanged);
        }

        public void StartChest(int slotId, Action<IResponse> callback)
        {
            // The callback always receives the response; ChestsChanged is raised only when the
            // request succeeded and ProfileChests.OnStart accepted the slot.
            NetworkManager.StartChest(slotId, (res) =>
            {
                if (!res.WithError())
                {
                    var profileChests = this.chests as ProfileChests;
                    if (profileChests.OnStart(slotId))
                    {
                        RaiseCallback(CallbackEventType.ChestsChanged);
                    }
                }

                callback?.Invoke(res);
            });
        }

        /// <summary>
        /// Credits gold, gems, cards and, when present, souls from a drop, then raises
        /// ChestsChanged; both OpenChest and OpenCampaignChest end here on success.
        /// </summary>
        public void OpenChestCustom(ChestDropResponseTO chestData)
        {
            AddResources(new CostResources(chestData.gold, chestData.gems));
            AddCards(chestData.cards);
            if (chestData.souls != null)
                AddSouls(chestData.souls.heroId, chestData.souls.count);

            RaiseCallback(CallbackEventType.ChestsChanged);
        }

        public void OpenChest(int slotId, bool byGems, Action<ResponseData<ChestDropResponseTO>> callback)
        {
            NetworkManager.OpenChest(slotId, byGems, (res) =>
            {
                if (!res.WithError())
                {
                    var profileChests = this.chests as ProfileChests;
                    // If the local chests refuse the slot after the server opened it, the drop is
                    // not applied and the game restarts instead; the callback still runs after
                    // either branch.
                    if (profileChests.OnOpen(slotId))
                    {
                        OpenChestCustom(res.data);
                    }
                    else
                    {
                        GameManager.Restart();
                    }
                }

                callback?.Invoke(res);
            });
        }

        public void OpenCampaignChest(int seasonId, int chestId, Action<ResponseData<ChestDropResponseTO>> callback)
        {
            NetworkManager.OpenCampaignChest(seasonId, chestId, (res) =>
            {
                if (!res.WithError())
                {
                    // Needs binData loaded with campaign data; the chest is removed from its
                    // season before the drop is credited.
                    var season = binData.campaign.GetSeason(seasonId);
                    season.RemoveChest(chestId);

                    OpenChestCustom(res.data);
                }

                callback?.Invoke(res);
            });
        }

        public void AddSouls(int heroId, int count)
        {
            bool foundHero = false;

            // Only the first hero with a matching clientId receives the souls; with no match
            // nothing changes and no callback is raised.
            for (int i = 0; i < heroes.Count; i++)
            {
                if (heroes[i].info.clientId == heroId)
                {
                    heroes[i].souls += count;
                    foundHero = true;
                    break;
                }
            }
            
            if(foundHero)
                RaiseCallback(CallbackEventType.HeroSoulsChanged);
        }

        public void AddCards(ChestDropResponseTO.CardTO[] cards)
        {
            // A null array skips both the loop and the HeroCardsChanged callback.
            if (cards != null)
            {
                for (int i = 0; i < cards.Length; i++)
                {
                    var card = cards[i];
                    var hero = GetHeroItem(card.heroId);
                    // card.skillId - 1 is passed as the index, so skillId 1 becomes index 0.
                    hero.AddCards(card.skillId - 1, card.count);
                }

                RaiseCallback(CallbackEventType.HeroCardsChanged);
            }
        }

        public void SetChests(ChestsTO data)
        {
            this.chests = new ProfileChests(data);
            RaiseCallback(CallbackEventType.ChestsChanged);
        }

        public void SubtractChests(float deltaTime)
        {
            // Does nothing until SetChests has created a ProfileChests; notifies only when
            // SubtractTime reports a change.
            var profileChests = this.chests as ProfileChests;
            if (profileChests != null && profileChests.SubtractTime(deltaTime))
            {
                RaiseCallback(CallbackEventType.ChestsTimeChanged, true);
            }
        }


        public void SubtractHero90Chest(float deltaTime)
        {
            // The countdown stops once seconds reaches zero or below, so it can overshoot by up to
            // one delta: 0.5 minus 1.0 leaves -0.5.
            if (hero90.seconds > 0)
            {
                hero90.seconds -= deltaTime;
            }
        }

        public long GetSecondsHero90()
        {
            // The cast truncates toward zero, so 2.9 reports 2 and -0.5 reports 0.
            return (long)hero90.seconds;
        }

        public void FillEnergy()
        {
            // Resetting energySec to 0 stops the recharge countdown, since energy is already full.
            this.energy = this.maxEnergy;
            this.energySec = 0f;
            RaiseCallback(CallbackEventType.EnergyChanged);
        }

        public void AddEnergy(int value = 1)
        {
            // Only the added amount is clamped, to between 1 and maxEnergy, not the total: energy
            // 4, max 5 and AddEnergy(3) leave 7, and AddEnergy(0) still adds 1.
            value = Mathf.Clamp(value, 1, this.maxEnergy);
            this.energy += value;
            RaiseCallback(CallbackEventType.EnergyChanged);
        }

        public void SetEnergy(int current, int max, int secondsTillCharge, int energyChargeTime)
        {
            this.energy = current;
            this.maxEnergy = max;
            this.energySec = (float)secondsTillCharge;
            this.energyChargeTime = energyChargeTime;
            RaiseCallback(CallbackEventType.EnergyChanged);
        }

        public void SubtractEnergy(int value)
        {
            // Energy already at zero is left alone, with no timer restart and no callback.
            if (this.energy <= 0)
            {
                return;
            }

            this.energy -= value;
            // Going to zero or below floors energy at 0 and restarts the full countdown even if
            // one was running: energy 1 minus 3 gives 0 with energySec = energyChargeTime.
            // Otherwise the countdown starts only if stopped and energy is below max, so spending
            // from a full 5 to 4 starts it, while a running countdown keeps its remaining time.
            if (this.energy <= 0)
            {
                this.energy = 0;
                this.energySec = this.energyChargeTime;
            }
            else if (this.energySec <= 0f && this.energy < this.maxEnergy)
            {
                this.energySec = this.energyChargeTime;
            }

            RaiseCallback(CallbackEventType.EnergyChanged);
        }

        public void SubtractEnergyTime(float deltaTime)
        {
            // With the countdown stopped there is nothing to tick and no callback.
            if (this.energySec <= 0f)
            {
                return;
            }

            this.energySec -= deltaTime;
            // At most one point is gained per call however large deltaTime is; the countdown then
            // restarts at energyChargeTime, e.g. 0.5 left and a delta of 1.0 gives one point and a
            // fresh interval.
            if (this.energySec <= 0f)
            {
                this.energy += 1;
                this.energySec = this.energyChargeTime;
            }

            // The cap triggers only above maxEnergy, so reaching exactly max keeps the countdown
            // running; the next expiry adds a point that is clipped back, and only then does the
            // countdown stop.
            if (this.energy > this.maxEnergy)
            {
                this.energy = this.maxEnergy;
                this.energySec = 0;
            }

            RaiseCallback(CallbackEventType.EnergyChanged, true);
        }
        
        public void SetHeroesChargeMax(int heroId)
        {
            var heroItem = GetHeroItem(heroId);
            heroItem.charges.SetMax();
            RaiseCallback(CallbackEventType.HeroChargeChanged);
        }

        public void AddHeroesCharge(int heroId, int value)
        {
            var heroItem = GetHeroItem(heroId);
            heroItem.charges.AddCount(value);
            RaiseCallback(CallbackEventType.HeroChargeChanged);
        }

        public void SubtractHeroesCharge(int heroId, int value)
        {
            var heroItem = GetHeroItem(heroId);
            heroItem.charges.SubtractCount(value);
            RaiseCallback(CallbackEventType.HeroChargeChanged);
        }

        /// <summary>
        /// These overloads act on the hero whose id is held in heroClientId.
        /// </summary>
        public void AddHeroesCharge(int value)
        {
            AddHeroesCharge(heroClientId, value);
        }

        public void SubtractHeroesCharge(int value)
        {
            SubtractHeroesCharge(heroClientId, value);
        }

        public void TickHeroesCharge(float deltaTime)
        {
            bool countChanged = false;
            // A true return from SubtractChargeTime for any hero leads to one
            // HeroChargeTimeChanged after the loop, while each hero whose out flag is true raises
            // its own HeroChargeChanged, so several can fire in one tick.
            for (int i = 0; i < heroes.Count; i++)
            {
                bool countCh;
                if (heroes[i].SubtractChargeTime(deltaTime, out countCh))
                {
                    countChanged = true;
                }
                if (countCh)
                {
                    RaiseCallback(CallbackEventType.HeroChargeChanged, true);
                }
            }

            if (countChanged)
            {
                RaiseCallback(CallbackEventType.HeroChargeTimeChanged, true);
            }
        }

        public string[] GetFriendsArrayIDs()
        {
            // Needs friends set by SetFriends first; ids come back in the same order as friends.
            var result = new string[friends.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = friends[i].id;
            }
            return result;
        }
    }
}
