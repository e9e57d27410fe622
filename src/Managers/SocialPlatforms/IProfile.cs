/*
 * Player profile contracts built on Unity's IUserProfile and ILocalUser. IProfile carries public
 * player data such as avatar, level, league standing, heroes and friend-list membership, and lets
 * listeners subscribe per CallbackEventType. ILocalProfile adds the signed-in player's own state:
 * auth token, resources, energy, chests, shop, offers and cargoes, plus hero purchase. Chests,
 * shop and offers are read through their own small interfaces, and IOfflineModeChanged is a manual
 * event carrying an offlineMode flag.
 */
using System;
using System.Collections.Generic;
using MW2.Database;
using MW2.ServerApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI.Windows;

namespace MW2.Managers.SocialPlatforms
{	
	/// <summary>
	/// Each member is one distinct bit, from AvatarChanged = 1 (bit 0) to OffersChanged = 268435456
	/// (bit 28), so values can be ORed, e.g. AvatarChanged | NameChanged = 65, and the uint base
	/// leaves bits 29 to 31 free.
	/// </summary>
	public enum CallbackEventType : uint
	{
		AvatarChanged           = 1 << 0,	
		AvatarBorderChanged     = 1 << 1,	
		ExperienceChanged       = 1 << 2,	
		LeagueChanged           = 1 << 3,	
		StateChanged            = 1 << 4,	
		ResourcesChanged        = 1 << 5,	
		NameChanged             = 1 << 6,	
		EnergyChanged           = 1 << 7,	
		HeroChanged             = 1 << 8,	
		HeroBought              = 1 << 9,	
		HeroChargeChanged       = 1 << 10,	
		HeroChargeTimeChanged   = 1 << 11,	
		HeroLevelChanged        = 1 << 12,	
		HeroCardsChanged        = 1 << 13,	
		ChestsChanged           = 1 << 14,	
		ChestsTimeChanged       = 1 << 15,	
		SkinChanged             = 1 << 16,	
		SkinBuildingChanged     = 1 << 17,	
		ThingChanged            = 1 << 18,	
		SocialsChanged          = 1 << 19,	
		ThingAdd                = 1 << 20,	
		InventoryChanged        = 1 << 21,	
		BinDataChanged          = 1 << 22,	
		ShopChanged             = 1 << 23,	
		TestVariantChanged      = 1 << 24,	
		HeroSoulsChanged        = 1 << 25,	
		LeagueIndexChanged      = 1 << 26,	
		PlatformChanged         = 1 << 27,
		OffersChanged           = 1 << 28
	}
	
	/// <summary>
	/// Extends IProfile with Unity's ILocalUser, so one object answers both the game's profile
	/// queries and Unity's local user API.
	/// </summary>
	public interface ILocalProfile : IProfile, ILocalUser
	{
		int[]                   availableAvatars      { get; }
		int[]                   availableAvatarBorders{ get; }
		long                    createTs              { get; }
		bool                    nameIsDefault         { get; }
		User.UserFlags          flags                 { get; }
		User.TestVariant        testVariant           { get; }
		IBinData                binData               { get; }
		string                  authToken             { get; }
		bool                    isActive              { get; }
		CostResources           resources             { get; }
		IProfileChests          chests                { get; }
		IProfileShop            shop                  { get; }
		IProfileOffers          offers                { get; }
		List<ServerApi.Gifts.CargoTO> cargoes         { get; }

		int                     energy                { get; }
		int                     maxEnergy             { get; }
		float                   energySec             { get; }
		int                     energyChargeTime      { get; }
		
		/// <summary>
		/// Reports only through callbacks: onSuccess with no arguments, onFail with an Error;
		/// onFail is optional and defaults to null.
		/// </summary>
		void                    BuyHero(HeroInfo info, Action onSuccess, Action<Error> onFail = null);
		
		/// <summary>
		/// Takes one User.UserFlags value; the flags property exposes the whole set.
		/// </summary>
		bool                    HasFlag(User.UserFlags flag);
	}
	
	/// <summary>
	/// Every property here is get-only; listeners register per CallbackEventType through
	/// AddCallback.
	/// </summary>
	public interface IProfile : IUserProfile
	{
		string                  platform              { get; }
		int                     avatarIndex           { get; }
		int                     avatarBorderIndex     { get; }
		bool                    canBeInvited          { get; }
		long                    serverUserId          { get; }
		int                     level                 { get; }
		int                     experience            { get; }
		int                     experiencePreviousValue{get;}
		int                     leagueIndex           { get; }
		int                     leaguePreviousIndex   { get; }
		int                     leaguePlace           { get; }
		int                     leagueRating          { get; }
		int                     bestLeagueIndex       { get; }
		int                     bestLeaguePlace       { get; }
		int                     bestLeagueRating      { get; }
		int                     skinIndex             { get; }
		int                     skinBuildingIndex     { get; }
		FriendsListType         listType              { get; }
		FriendConnection        friendConnectionType  { get; }
		bool                    isFriendToMe          { get; }
		bool                    isMeToFriend          { get; }
		int                     heroClientId          { get; }
		List<ProfileHero>       heroes                { get; }
		ProfileStatistic        stat                  { get; }
		ProfileThings           things                { get; }
		ProfileSocials          socials               { get; }
		
		Dictionary<int, Texture2D> GetAvatars();
		
		/// <summary>
		/// Callbacks are keyed by event type; RemoveCallback takes the same type and delegate that
		/// were passed in.
		/// </summary>
		void AddCallback(CallbackEventType eventType, Action<IProfile> callback);
		void RemoveCallback(CallbackEventType eventType, Action<IProfile> callback);
		/// <summary>
		/// immediately is optional and defaults to false.
		/// </summary>
		void RaiseCallback(CallbackEventType eventType, bool immediately = false);
		/// <summary>
		/// Per-hero lookups keyed by heroClientId, unlike the skinIndex and skinBuildingIndex
		/// properties, which take no hero.
		/// </summary>
		int  GetSkinIndex(int heroClientId);
		int  GetSkinBuildingIndex(int heroClientId);
		/// <summary>
		/// Three overloads: no argument, a HeroInfo, or an int heroId.
		/// </summary>
		ProfileHero GetHeroItem();
		ProfileHero GetHeroItem(HeroInfo info);
		ProfileHero GetHeroItem(int heroId);
		HeroInfo    GetHeroInfo();
		int         GetHeroesUpgradeAvailableCount();
		int         GetHeroesOpenedCount();
		void        RemoveFromFriendList(FriendsListType listType);
		void        AddToFriendList(FriendsListType listType);
		bool        IsInList(FriendsListType listType);
		bool        IsNotInList(FriendsListType listType);

		bool        IsReadyToPlay();
	}
	
	/// <summary>
	/// Chest access: drops as ChestDropResponseTO, a free chest, a wins chest, slot chests by slot
	/// id or all at once, and GetChests as a list of ChestBase.
	/// </summary>
	public interface IProfileChests
	{
		ChestDropResponseTO[]       GetDrops();

		ProfileChests.FreeChest     GetFreeChest();
		ProfileChests.WinsChest     GetWinsChest();
		ProfileChests.SlotChest     GetSlotChest(int slotId);
		ProfileChests.SlotChest[]   GetSlotChests();
		List<ProfileChests.ChestBase> GetChests();

		/// <summary>
		/// Slot queries: whether any slot is empty, whether a slot other than the given chest is
		/// opening, and whether any slot is opening.
		/// </summary>
		bool                        HasEmptySlots();
		bool                        IsOtherSlotOpening(ProfileChests.SlotChest chest);
		bool                        IsAnySlotOpening();
	}

	/// <summary>
	/// GetItems and GetActiveItems both return arrays; GetItem finds one offer by clientId.
	/// </summary>
	public interface IProfileOffers
	{
		IProfileOffer[]    GetItems();
		IProfileOffer[]    GetActiveItems();
		IProfileOffer      GetItem(int clientId);
	}

    public interface IProfileOffer
	{
		int clientId       { get; }
		int heroId         { get; }
		float time         { get; }
		bool activated     { get; }
		bool used          { get; }
		
		bool IsValid();
		int   GetSeconds();
		/// <summary>
		/// GetFairId and GetPrice take an optional key that defaults to null.
		/// </summary>
		long  GetFairId(string key = null);
		int   GetPrice(string key = null);
		
	}
	
	/// <summary>
	/// Shop catalog per category as ProfileShop item arrays, with GetChestHero90 returning a single
	/// ChestItem.
	/// </summary>
	public interface IProfileShop
	{
		ProfileShop.GoldItem[] GetGoldItems();
		ProfileShop.ChestItem[] GetChestItems();
		ProfileShop.OfferItem[] GetOfferItems();
		ProfileShop.CardItem[] GetCards();
		ProfileShop.SoulItem[] GetSouls();

		ProfileShop.ChestItem GetChestHero90();
	}

	public interface IOfflineModeChanged : IManualEvent
	{
		bool offlineMode { get; }
	}
}
