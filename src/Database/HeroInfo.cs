/*
 * Holds the data of one hero: art resources, cost, race, energy numbers, emotions and skill slots,
 * with typed accessors that resolve their resources on each read. OnLoad hands the skills to one
 * call sequence and the emotions to a nested sequence that receives the caller's callback.
 * OnLoadLate and OnUnload pass their calls to every skill first and then to every emotion.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Plugins.GameData;

namespace MW2.Database {
    public class HeroInfo : DatabaseServerItemInfo<HeroInfo>, IProjectDependency {

        [Header("Base")]
        public int orderIndex;

        public ResourceAuto avatarTextureResource = new ResourceAuto();
        public ResourceAuto movieTextureResource = new ResourceAuto();
        public ResourceAuto mainTextureResource = new ResourceAuto();
        public ResourceAuto maskTextureResource = new ResourceAuto();

        public ResourceAuto soulIcon;
        public ResourceAuto soulIconBack;

        [Header("Next Level")]
        public ResourceAuto nextLevelResource;
        /// <summary>
        /// Resolved from nextLevelResource each time it is read.
        /// </summary>
        public HeroInfo nextLevel => this.nextLevelResource.GetDirectRef<HeroInfo>();

        [Header("Info")]
        public GDInt cost;
        public GDInt experienceMin;

        [Header("Values")]
        public ResourceAuto raceInfo;
        public RaceInfo race => this.raceInfo.GetDirectRef<RaceInfo>();

        public GDInt maxSkillEnergy;
        public GDFloat energyPerUnit;
        public GDFloat passiveEnergyPerSecond;

        public ResourcesAutoContainer emotionsContainer;
        /// <summary>
        /// Fetched from the container on every read rather than cached.
        /// </summary>
        public EmotionInfo[] emotions => this.emotionsContainer.GetItems<EmotionInfo>();

        public ResourcesAutoContainer skillsContainer;
        public HeroSlotSkillInfo[] skills => this.skillsContainer.GetItems<HeroSlotSkillInfo>();

        /// <summary>
        /// skillIndex indexes the skills array directly, so an index outside it throws
        /// IndexOutOfRangeException.
        /// </summary>
        public ResourceAuto GetCardFront(int skillIndex) {

            return this.skills[skillIndex].cardFront;
            
        }
        
        public ResourceAuto GetCardBack(int skillIndex) {

            return this.skills[skillIndex].cardBack;
            
        }
        
        /// <summary>
        /// The outer call walks the skills and loads each one with its continuation. The lambda
        /// passed first starts a nested walk over the emotions, and only that nested call receives
        /// callback.
        /// </summary>
        public void OnLoad(System.Action callback = null) {
            var index = 0;
            // Emotions are read once here so that the nested sequence works on that array.
            var emotionsItems = this.emotions;
            ME.Utilities.CallInSequence(() => {
                ME.Utilities.CallInSequence(callback, emotionsItems, (emotionItem, c1) => {
                    emotionItem.OnLoad(c1);
                }, false);
            }, this.skills, (item, c) => {
                item.OnLoad(c);
                ++index;
            }, true);
        }

        public void OnLoadLate() {
            for (int i = 0; i < this.skills.Length; i++) {
                this.skills[i].OnLoadLate();
            }
            // Emotions may be null, in which case only the skills are processed.
            if (this.emotions != null) {
                for (int i = 0; i < this.emotions.Length; i++) {
                    this.emotions[i].OnLoadLate();
                }
            }
        }

        public void OnUnload() {
            for (int i = 0; i < this.skills.Length; i++) {
                this.skills[i].OnUnload();
            }
            if (this.emotions != null) {
                for (int i = 0; i < this.emotions.Length; i++) {
                    this.emotions[i].OnUnload();
                }
            }
        }

    }

}
