/*
 * Holds the client-side state of one hero: level, per-skill card counts, souls, skins, statistics
 * and charges. The level-dependent HeroInfo comes from HeroesManager. Level 0 means not bought:
 * the first upgrade is paid with souls, and later ones with cards from every skill slot at the
 * CraftManager cost for the current level. LevelUp checks IsUpgradeAvailable, takes the payment,
 * then calls ApplyLevel to swap in the next level's info.
 */
using System.Linq;

using MW2.Database;
using MW2.ServerApi;

using UnityEngine;

namespace MW2.Managers.SocialPlatforms
{
    public class ProfileHero
    {
        public HeroInfo info;
        public int skinIndex;
        public int skinBuildingIndex;
        public bool bought;
        public ProfileStatistic statistic;

        public int level;
        public int[] cards;
        public int souls;
        public ProfileHeroCharges charges;

        public ProfileHero()
        {
        }

        /// <summary>
        /// Read from the hero item through info.clientId, so info must be set before this is used.
        /// </summary>
        public int soulsMax { get { return HeroesManager.GetItem(info.clientId).GetSoulsByLevel(this.level); } }

        public bool IsSoulsMax()
        {
            return this.souls >= this.soulsMax;
        }

        /// <summary>
        /// Assumes four skill slots, each needing cost cards. Example: cost 10 and cards {5,5,10,8}
        /// give 28/40 = 0.7.
        /// </summary>
        public float GetCardsPercentage()
        {
            var cost = CraftManager.GetCardsCost(this.level);
            var cardsCnt = this.cards.Sum();

            return (float)cardsCnt / (cost * 4);
        }

        public bool LevelUp()
        {
            // Payment is taken first and the new level applied afterwards.
            if (this.IsUpgradeAvailable())
            {
                if (this.level == 0)
                {
                    // The first purchase resets souls to zero rather than subtracting the cost.
                    this.souls = 0;
                }
                else
                {
                    var cost = CraftManager.GetCardsCost(this.level);
                    for (int p = 0; p < this.cards.Length; p++)
                    {
                        this.SubtractCards(p, cost);
                    }
                }

                int lvl = this.level + 1;
                return this.ApplyLevel(lvl);
            }
            return false;
        }

        /// <summary>
        /// Stepping down to level 0 marks the hero unbought through ApplyLevel.
        /// </summary>
        public bool LevelDown()
        {
            int lvl = this.level - 1;
            return this.ApplyLevel(lvl);
        }


        /// <summary>
        /// Rejects negative levels and levels with no HeroInfo, leaving every field unchanged.
        /// Otherwise bought follows level &gt; 0.
        /// </summary>
        private bool ApplyLevel(int level)
        {
            if (level < 0)
            {
                return false;
            }
            var levelInfo = HeroesManager.GetInfo(this.info.clientId, level);
            if (levelInfo == null)
            {
                return false;
            }
            this.bought = level > 0;
            this.level = level;
            this.info = levelInfo;
            return true;
        }

        /// <summary>
        /// Creates four empty card slots; souls and charges are left as they were.
        /// </summary>
        public void FillDefault(int clientId, int level)
        {
            this.level = level;
            this.skinIndex = 0;
            this.skinBuildingIndex = 0;
            this.info = HeroesManager.GetInfo(clientId, this.level);
            this.bought = this.level > 0;
            this.statistic = new ProfileStatistic();
            this.cards = new int[4];
        }

        /// <summary>
        /// The cards array is the server object's own array, assigned by reference. charges is
        /// always constructed, even from null server data.
        /// </summary>
        public void SetInfo(ProfileResponseTO.HeroClientTO serverInfo)
        {
            this.skinIndex = serverInfo.skinIndex;
            this.skinBuildingIndex = serverInfo.skinBuildingIndex;
            this.info = HeroesManager.GetInfo(serverInfo.clientId, serverInfo.level);
            this.bought = serverInfo.level > 0;
            this.statistic = new ProfileStatistic(serverInfo.stat);
            this.level = serverInfo.level;
            this.cards = serverInfo.cards;
            this.souls = serverInfo.souls;
            this.charges = new ProfileHeroCharges(serverInfo.charges);
        }

        /// <summary>
        /// At level 0 the check compares souls against the level-0 soul cost. Above level 0, every
        /// skill slot needs at least the card cost. A negative cost blocks the upgrade in both
        /// cases.
        /// </summary>
        public bool IsUpgradeAvailable()
        {
            if (this.level == 0)
            {
                var heroItem = HeroesManager.GetItem(info.clientId);
                var cost = heroItem.GetSoulsByLevel(this.level);
                if (cost < 0)
                {
                    return false;
                }
                else if (this.souls >= cost)
                {
                    return true;
                }
                return false;
            }
            var cardsCost = CraftManager.GetCardsCost(level);
            if (cardsCost < 0)
            {
                return false;
            }


            for (int i = 0; i < this.cards.Length; i++)
            {
                if (cards[i] < cardsCost)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A null array or an out-of-range index is ignored. No lower bound is applied, so a count
        /// can go negative.
        /// </summary>
        public void SubtractCards(int skillIndex, int count)
        {
            if (this.cards == null || skillIndex < 0 || skillIndex >= this.cards.Length)
                return;
            this.cards[skillIndex] = this.cards[skillIndex] - count;
        }

        public void AddCards(int skillIndex, int count)
        {
            if (this.cards == null || skillIndex < 0 || skillIndex >= this.cards.Length)
                return;
            this.cards[skillIndex] = this.cards[skillIndex] + count;
        }

        public int GetCardsCount(int skillSlotIndex)
        {
            if (this.cards == null || skillSlotIndex < 0 || skillSlotIndex >= this.cards.Length)
                return 0;
            return this.cards[skillSlotIndex];
        }

        public bool SubtractChargeTime(float deltaTime, out bool ended)
        {
            ended = false;

            if (this.charges == null)
            {
                return false;
            }

            return this.charges.SubtractChargeTime(deltaTime, out ended);
        }

        /// <summary>
        /// Comparing against a local true makes this the same as IsBought() || IsFree().
        /// </summary>
        public bool CanPlay()
        {
            bool co = true;
            return this.IsBought() || this.IsFree() == co;
        }

        public bool IsFree()
        {
            bool co = true;
            return HeroesManager.GetItem(this.info.clientId).canPlayForFree == co;
        }

        public bool IsBought()
        {
            return this.bought;
        }
    }
}
