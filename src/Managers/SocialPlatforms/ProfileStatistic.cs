/*
 * Stores the profile's battle statistics in one seven-slot int array, so they can be read by name
 * through properties or in slot order through Count and GetItemByIndex. The server constructor
 * derives defeats as games minus victories and the win rate from victories over games.
 */
using UnityEngine;
using MW2.ServerApi;

namespace MW2.Managers.SocialPlatforms {
    public class ProfileStatistic {

        /// <summary>
        /// Slots in order: games, victories, defeats, win rate in whole percent, victory series,
        /// defeat series, hours in battle.
        /// </summary>
        private int[] items = new int[7];

        public ProfileStatistic() {



        }

        public ProfileStatistic(ProfileResponseTO.StatisticTO stat) {

            // A null payload is treated as a default StatisticTO, so every slot gets that object's
            // defaults.
            if (stat == null) {

                stat = new ProfileResponseTO.StatisticTO();

            }
            
            this.gamesCount = stat.gameCount;
            this.victoryCount = stat.victoryCount;
            this.defeatCount = this.gamesCount - this.victoryCount;
            this.victorySeries = stat.victorySeries;
            this.defeatSeries = stat.defeatSeries;
            this.hoursInBattle = stat.hoursInBattle;
            // Zero games give a rate of 0 and avoid dividing by zero. For example, 7 wins in 20
            // games gives 0.35, stored as 35.
            this.winRate = this.gamesCount <= 0 ? 0f : (float)this.victoryCount / (float)this.gamesCount;

        }
        
        public int gamesCount {

            get {
                return this.items[0];
            }

            set {
                this.items[0] = value;
            }

        }

        public int victoryCount {

            get {
                return this.items[1];
            }

            set {
                this.items[1] = value;
            }

        }

        public int defeatCount {

            get {
                return this.items[2];
            }

            set {
                this.items[2] = value;
            }

        }

        /// <summary>
        /// The setter stores a rounded percentage and the getter returns it unscaled. Setting
        /// 0.3333 stores 33, and reading it back gives 33, not 0.33.
        /// </summary>
        public float winRate {

            get {
                return this.items[3];
            }

            set {
                this.items[3] = Mathf.RoundToInt(value * 100);
            }

        }

        public int victorySeries {

            get {
                return this.items[4];
            }

            set {
                this.items[4] = value;
            }

        }

        public int defeatSeries {

            get {
                return this.items[5];
            }

            set {
                this.items[5] = value;
            }

        }

        public int hoursInBattle {

            get {
                return this.items[6];
            }

            set {
                this.items[6] = value;
            }

        }

        public int Count() {

            return this.items.Length;

        }

        public int GetItemByIndex(int index) {
            
            return this.items[index];
            
        }

    }

}
