/*
 * Holds per-map settings: the AI algorithm, King of the Hill target scores, loading and preview
 * resources, start and end movies, the gameplay rectangle, battle flags per difficulty, allowed
 * modes and game mode, neutral race, shadows, particles and background. Referenced assets are held
 * through ResourceAuto and ResourceMono wrappers. The typed properties read them through
 * GetDirectRef and write them by assigning resourceObject. Unload releases a subset of these
 * wrappers.
 */
using MW2.Database.Shadows;
using MW2.Gameplay;
using MW2.Gameplay.Modules.AI;
using MW2.Gameplay.Modules.Mods;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Database.Map
{
    public class MapPreferencesModule : MapModuleBase
    {
        public Algorithm aiAlgorithm = Algorithm.Bishop;
        
        /// <summary>
        /// Separate targets for free-for-all and co-op King of the Hill matches.
        /// </summary>
        public float kingOfTheHillFFAScore = 300;
        public float kingOfTheHillCoopScore = 600;

        public bool loadBackground;
        public ResourceAuto[] customLoadingImagesResource;

        public ResourceAuto preview;

        public ResourceAuto movieOnStartResource;
        public MovieInfo movieOnStart => this.movieOnStartResource.GetDirectRef<MovieInfo>();

        public ResourceAuto movieOnEndResource;
        public MovieInfo movieOnEnd => this.movieOnEndResource.GetDirectRef<MovieInfo>();

        public Rect gameplayRect;
        public MapType mapType;

        /// <summary>
        /// There is one flag set per difficulty, and GetBattleFlags chooses among them.
        /// </summary>
        [BitMask(typeof(BattleFlags))]
        public BattleFlags easyBattleFlags;
        [BitMask(typeof(BattleFlags))]
        public BattleFlags normalBattleFlags;
        [BitMask(typeof(BattleFlags))]
        public BattleFlags hardBattleFlags;
        [BitMask(typeof(BattleFlags))]
        public BattleFlags expertBattleFlags;

        /// <summary>
        /// modes and gameMode are bit masks that may hold several values; HasMode and HasModType
        /// test them.
        /// </summary>
        [BitMask(typeof(Mode))]
        public Mode modes = Mode.FFA;
        [BitMask(typeof(Gameplay.Modules.Mods.ModType))]
        public Gameplay.Modules.Mods.ModType gameMode = Gameplay.Modules.Mods.ModType.Conquest;
        
        public ResourceMono frontObject;
        public ResourceMono backObject;
        
        public ResourceAuto neutralRaceResource;
        public RaceInfo neutralRace
        {
            get { return this.neutralRaceResource.GetDirectRef<RaceInfo>(); }
            // Unlike the point owner setter, this only stores the object and never validates it.
            set { this.neutralRaceResource.resourceObject = value; }
        }
        public ResourceAuto shadowsInfoResource;
        public ShadowsInfo shadowsInfo
        {
            get { return this.shadowsInfoResource.GetDirectRef<ShadowsInfo>(); }
            set { this.shadowsInfoResource.resourceObject = value; }
        }

        public ResourceAuto[] mapParticles;

        public ResourceAuto background;
        public bool tutorial;
        public bool multiplayer;
        public bool fogOfWar;

        /// <summary>
        /// Any difficulty outside the four listed returns BattleFlags.None rather than one of the
        /// stored sets.
        /// </summary>
        public BattleFlags GetBattleFlags(AIComplexity complexity)
        {
            switch (complexity)
            {
                case AIComplexity.Easy       : return this.easyBattleFlags;
                case AIComplexity.Normal     : return this.normalBattleFlags;
                case AIComplexity.Hard       : return this.hardBattleFlags;
                case AIComplexity.Expert     : return this.expertBattleFlags;
            }

            return BattleFlags.None;
        }
        
        /// <summary>
        /// True when modType shares at least one bit with gameMode. Passing a combined mask
        /// therefore asks whether any one of its modes is enabled, not whether all of them are.
        /// </summary>
        public bool HasModType(ModType modType)
        {
            return (this.gameMode & modType) != 0;
        }
        
        /// <summary>
        /// Works the same any-bit way as HasModType, applied to modes.
        /// </summary>
        public bool HasMode(Mode mode)
        {
            return (this.modes & mode) != 0;
        }

        /// <summary>
        /// The movies go through their getters and are null-checked. The loading images, front and
        /// back objects and particles are unloaded directly, so those arrays and wrappers must be
        /// assigned. Preview, background, neutral race and shadows are not touched here.
        /// </summary>
        public override void Unload()
        {
            if (this.movieOnStart != null)
            {
                this.movieOnStart.Unload();
            }
            if (this.movieOnEnd != null)
            {
                this.movieOnEnd.Unload();
            }

            for (int i = 0; i < this.customLoadingImagesResource.Length; i++)
            {
                this.customLoadingImagesResource[i].Unload();
            }

            this.frontObject.Unload();
            this.backObject.Unload();

            for (int i = 0; i < this.mapParticles.Length; i++)
            {
                this.mapParticles[i].Unload();
            }
        }

    }
}
