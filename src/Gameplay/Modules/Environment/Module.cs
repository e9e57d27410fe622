/*
 * Runs the map's environment for a battle: wind, the optional toad and fly-bomb bosses, out-of-map
 * unit moves, auto skills and spline walkers. Loading builds these objects from the map's
 * environment data, and AdvanceTick steps them in a fixed order each tick. Their saved state lives
 * in the battle's current state rather than in this object, so Values.CopyFrom makes copies and
 * RestoreState and OnRestart rebuild the runtime objects from that state.
 */
using C5;
using MW2.UI.Gameplay.Gameplay;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Extensions;
using Object = UnityEngine.Object;
using Modificators = MW2.Database.EnergySkills.Modificators;

namespace MW2.Gameplay.Modules.Environment {
    public class Module : ModuleBase, VisualEffects.IVisualEffectOwner {
        public Module(Battle battle, GameplayComponent root) : base(battle, root) {
        }

        OutmapUnitsHandler outmapUnitsHandler;

        /// <summary>
        /// Auto skills are rebuilt from the given environment state, but spline walkers are rebuilt
        /// from values, which reads the battle's current state.
        /// </summary>
        public void RestoreState(BattleState.Environment environment) {
            var state = environment.values;

            if(state.mapAutoSkills == null)
                mapAutoSkills = null;
            else {
                mapAutoSkills = new MapAutoSkills(this, mapEnvironment.autoSkills);
                mapAutoSkills.values = state.mapAutoSkills;
                mapAutoSkills.RestoreState();
            }
            
            splineWalkers.Clear();
            for (int i = 0; i < values.splineWalkerValues.Count; i++)
            {
                var walker = new Modificators.SplineWalker(values.splineWalkerValues[i]);
                splineWalkers.Add(walker);
            }
        }

        /// <summary>
        /// Nothing is cached here. Each read goes to the battle's current state, so replacing that
        /// state changes what every accessor below sees.
        /// </summary>
        public Values values
        {
            get { return Battle.current.currentState.environment.values; }
        }

        private readonly List<BossBase> bosses = new List<BossBase>();
        private readonly List<Database.Skills.SkillVisualEffect> visualEffectsPrefabs = new List<Database.Skills.SkillVisualEffect>();
        private readonly List<Modificators.SplineWalker> splineWalkers = new List<Modificators.SplineWalker>();

        public Database.Map.MapEnvironmentModule mapEnvironment { get; private set; }

        public Toad toad { get; private set; }
        public FlyBomb flyBomb { get; private set; }
        public MapAutoSkills mapAutoSkills { get; private set; }
        public Wind wind { get; private set; }

        /// <summary>
        /// True only while an outmap handler exists and still has moves left to fire.
        /// </summary>
        public bool hasOutmapUnits {
            get {
                var moveFlag=true;
                return outmapUnitsHandler != null && outmapUnitsHandler.hasUncompleteMoves == moveFlag;
            }
        }

        public override ModuleGroup group {
            get { return ModuleGroup.Gameplay; }
        }

        public float maxDuration { get; private set; }
        public long creationTick { get; private set; }

        int _effectOwnerId = -1;
        public int effectOwnerId
        {
            get { return _effectOwnerId; }
            set { _effectOwnerId = value; }
        }

        public Player player {
            get { return Battle.current.players.neutral; }
        }

        public int lastSplineWalkerId
        {
            get { return values.lastSplineWalkerId; }
            private set { values.lastSplineWalkerId = value; }
        }

        public C5Random deathModuleRandom
        {
            get { return values.deathModuleRandom; }
        }

        /// <summary>
        /// The lambda passed to CallInSequence calls OnLoadLate on each skill pair, builds the auto
        /// skills and then passes callback to the base. The base load finishes only from inside
        /// that lambda. Auto skills are built after the skill pairs because AutoSkill.Init reads
        /// them.
        /// </summary>
        public override void OnLoadBegin(Action callback) {
            bosses.Clear();
            
            mapEnvironment = battle.map.environment;

            wind = new Wind(this, mapEnvironment.wind);

            InitToad();
            InitFlyBomb();

            this.outmapUnitsHandler = new OutmapUnitsHandler(this);

            ME.Utilities.CallInSequence(() => {
                    foreach(var skillPair in mapEnvironment.skillPairs)
                        skillPair.skillData.OnLoadLate();

                    InitAutoSkill();

                    base.OnLoadBegin(callback);
                },
                mapEnvironment.skillPairs,
                (item, c) => item.skillData.OnLoad(c), false);
        }

        private void InitToad() {
            if(!mapEnvironment.toad.isEnabled) return;

            // The boss and its values are added at the same position in their two lists, which
            // keeps bosses and values.boses aligned.
            toad = new Toad(this, root, mapEnvironment.toad);
            bosses.Add(toad);

            values.boses.Add(toad.values);
        }

        private void InitFlyBomb() {
            if(!mapEnvironment.flyBomb.isEnabled) return;

            flyBomb = new FlyBomb(this, root, mapEnvironment.flyBomb);
            bosses.Add(flyBomb);

            values.boses.Add(flyBomb.values);
        }

        private void InitAutoSkill() {
            // In editor mode no auto skills are made, and mapAutoSkills keeps whatever it held
            // before.
            if(battle.HasMode(Battle.Mode.Editor))
                return;
            
            mapAutoSkills = new MapAutoSkills(this, mapEnvironment.autoSkills);
            mapAutoSkills.InitSkills();

            // Linking the new values into the module state makes state copies include the auto
            // skills.
            values.mapAutoSkills = mapAutoSkills.values;
        }

        private void InitSplineWalkers()
        {
            splineWalkers.Clear();
            values.splineWalkerValues.Clear();
        }

        //======================================

        public override void AdvanceTick(float deltaTime) {
            // Steps run in order: base, wind, bosses, outmap units, auto skills, then spline
            // walkers.
            base.AdvanceTick(deltaTime);

            if(wind != null)
                wind.AdvanceTick(deltaTime);

            for(int i = 0; i < bosses.Count; i++)
                bosses[i].AdvanceTick(deltaTime);

            outmapUnitsHandler.AdvanceTick(deltaTime);

            if (mapAutoSkills!=null) {
                mapAutoSkills.AdvanceTick(deltaTime);
            }

            // Walks backwards so RemoveAt does not skip the next walker. The saved entry is
            // removed by matching id.
            for (int i=splineWalkers.Count-1;i>=0;i--) {
                var walker = splineWalkers[i];
                walker.AdvanceTick(deltaTime);
                if (!walker.isDone) continue;

                splineWalkers.RemoveAt(i);
                values.splineWalkerValues.RemoveAll(x=>x.id==walker.id);
            }
        }
        //======================================

        public override void OnRestart() {
            base.OnRestart();
            outmapUnitsHandler = new OutmapUnitsHandler(this);

            Battle.current.visualEffects.StopVisualEffects(this, null);

            // The old toad's visualizer is kept and handed to the new toad by InitVisualizers.
            var toadVisualizer = toad == null ? null : toad.GetToadVisualizer();

            wind = new Wind(this, mapEnvironment.wind);

            // Boss values are cleared here, so the Init methods rebuild the list in boss order.
            bosses.Clear();
            values.boses.Clear();
            InitToad();
            InitFlyBomb();
            InitAutoSkill();
            InitVisualizers(toadVisualizer);
            InitSplineWalkers();
        }

        public void InitVisualizers(Scene.ToadVisualizer toadVisualizer) {
            SetToadVisualizer(toadVisualizer);

            for(int i = 0; i < bosses.Count; i++)
                bosses[i].InitVisualizer();
        }
        
        void SetToadVisualizer(Scene.ToadVisualizer toadVisualizer)
        {
            if(toad == null) return;
            toad.SetToadVisualizer(toadVisualizer);
        }

        public void ShowVisualEffect(Database.Skills.SkillVisualEffect visualEffect, bool createPool=true) {
            // Each prefab gets a pool of size 1 under the window once per module, and the prefab
            // is recorded so OnUnload can clear the pool. With createPool false, no pool is made
            // or recorded.
            if(createPool && !visualEffectsPrefabs.Contains(visualEffect)) {
                visualEffectsPrefabs.Add(visualEffect);

                var battle = Battle.current;
                visualEffect.CreatePool(1, battle.GetRoot().GetWindow().transform);
            }

            var effect = visualEffect.Spawn(Vector3.zero);
            effect.Apply();
        }

        public override void OnUnload(Action callback) {
            foreach(var skillPair in mapEnvironment.skillPairs)
                skillPair.skillData.OnUnload();

            for(int i = 0; i < bosses.Count; i++)
                bosses[i].OnUnload();

            for(int i = 0; i < visualEffectsPrefabs.Count; i++)
                visualEffectsPrefabs[i].ClearPool();

            visualEffectsPrefabs.Clear();
            
            base.OnUnload(callback);
        }

        /// <summary>
        /// Returns 0 when the map has no wind object.
        /// </summary>
        public float GetWindMultiplier(Vector2 unitDirection) {
            if(wind == null)
                return 0f;

            return wind.GetWindMultiplier(unitDirection);
        }

        public void AddSplineWalker(Modificators.SplineWalker splineWalker)
        {
            splineWalkers.Add(splineWalker);
            // Post-increment: the first walker gets id 0 and the counter moves to 1. The counter
            // is saved in values, so numbering carries on after a restore.
            splineWalker.id = lastSplineWalkerId++;
            values.splineWalkerValues.Add(splineWalker.values);
        }

        public class Values:Extensions.ValuesBase {
            public List<BossBase.BossValueBase> boses = new List<BossBase.BossValueBase>();
            public MapAutoSkills.Value mapAutoSkills;
            public Wind.Values wind = new Wind.Values();
            public List<Modificators.SplineWalker.Values> splineWalkerValues = new List<Modificators.SplineWalker.Values>();
            public int lastSplineWalkerId = 0;
            public C5Random deathModuleRandom = new C5Random(1);

            /// <summary>
            /// Bosses and walkers are cloned, null boss entries stay null, auto skills are copied
            /// in depth or set to null, and wind and random state are copied into the existing
            /// objects.
            /// </summary>
            public void CopyFrom(Module.Values values) {
                boses.Clear();
                for(int i = 0; i < values.boses.Count; i++) {
                    var b = values.boses[i];
                    boses.Add(b == null ? null : b.Clone());
                }

                if(values.mapAutoSkills == null)
                    mapAutoSkills = null;
                else {
                    mapAutoSkills = new MapAutoSkills.Value();
                    mapAutoSkills.CopyFrom(values.mapAutoSkills);
                }

                wind.CopyFrom(values.wind);

                splineWalkerValues = values.splineWalkerValues.Select(x => x.Clone()).ToList();
                lastSplineWalkerId = values.lastSplineWalkerId;
                deathModuleRandom.CopyFrom(values.deathModuleRandom);
            }
        }
    }
}
