/*
 * Roulette data: today's items and a lumens count, where each item pairs an award type with three
 * integer values and an effect time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MW2.UI.Mobile.Roulette
{
	public struct Data
    {
        /// <summary>
        /// An array is a reference, so copies of Data share the same Item array.
        /// </summary>
        public Item[] todayItems;
        public int lumens;

        /// <summary>
        /// Implicit values run from Gold 0 to GemsOnVictoryInNextBattle 24.
        /// </summary>
        public enum AwardType
        {
            Gold,
            Gems,
            Chests,
            AvatarBorders,
            RatingOnWins,
            RatingOnLoses,
            ShopSale,
            GemsX2InShop,
            Skins,
            HeroUpgrade,
            HeroUnlock,
            HeroCards,
            HeroSouls,
            CampaignEpisodes,
            ChargesLimitIncrease,
            ChargesUnlim,
            Avatars,
            RussianRoulette,
            BetterChestsDropChance,
            ChestsOpeningSpeedIncrease,
            ChestsImmediatelyOpeningCostDecrease,
            BlackMarkOnCards,
            BattlesWithoutRatingDecreasing,
            GoldOnVictoryInNextBattle,
            GemsOnVictoryInNextBattle
        }

        /// <summary>
        /// Value type: copying an Item copies all five fields; value, value2 and value3 are plain
        /// ints whose meaning the struct leaves open.
        /// </summary>
        public struct Item
        {
            public AwardType awardType;
            public int value;
            public int value2;
            public int value3;
            public int effectTime;
        }
	}
}
