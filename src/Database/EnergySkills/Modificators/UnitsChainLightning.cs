/*
 * Kills units picked by the element's filter on each tick after the skill is used, limited to one
 * player's units and to a kill count. The first Unit seen fixes the target player for the rest of
 * the activation. Each confirmed kill adds to the caster's statistics and to the counter that ends
 * the effect.
 */
using MW2.Database.EnergySkills.Modificators;
using UnityEngine;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsChainLightning : SkillUnitsModificatorInfoBase, IModifiableUnitsCount {
        
        public ParticleSystem deathAnimation;
        /// <summary>
        /// Kill limit; 0 or less means no limit.
        /// </summary>
        public int randomUnitsCount = 150;

        public override ModificatorBase Create() {

            return new Modificator(this);

        }
        
        #region IModifiableUnitsCount
        public float effectUnitsCount { 
            get => this.randomUnitsCount; 
            // Setting truncates, so 12.8 becomes 12.
            set => this.randomUnitsCount = (int)value; 
        }

        public float effectUnitsCountFromValue { get; set; }

        public float effectUnitsCountToValue { get; set; }
        #endregion

        public class Modificator : UnitsModificatorBase {

            public readonly UnitsChainLightning info;
            private Player targetPlayer;
            private int counter;

            public Modificator(UnitsChainLightning info) : base(info) {

                this.info = info;

            }

            /// <summary>
            /// Becomes true only after counter exceeds the limit, so a limit of 150 stops after the
            /// 151st kill.
            /// </summary>
            public bool isComplete {

                get {

                    return this.info.randomUnitsCount > 0 && this.counter > this.info.randomUnitsCount;

                }

            }

            public override ModificatorBase Clone() {

                var copy = base.Clone() as Modificator;
                if (copy == null) return null;
                
                // The copy keeps the locked target player and the kill count, so it continues the
                // same chain.
                copy.targetPlayer = this.targetPlayer;
                copy.counter = this.counter;
                
                return copy;
            }

            public override void AdvanceTick(float deltaTime) {
                
                base.AdvanceTick(deltaTime);
                
                this.KillUnits();
            }

            private void KillUnits() {

                if (this.isUsed == false) return;

                if (this.element.filter == null) return;

                if (this.isComplete) return;

                var objects = this.element.filter.GetObjects(this.skillElement, 0f);
                if (objects == null) return;
                
                for (int i = 0; i < objects.Count; i++) {

                    var unit = objects[i] as Unit;
                    if (unit == null) continue;

                    // The first Unit returned fixes the target player, even if its Kill then
                    // fails.
                    if (this.targetPlayer == null) {
                        
                        this.targetPlayer = unit.owner;

                    }

                    if (unit.owner != this.targetPlayer) continue;

                    // Only kills that succeed count toward the limit and the caster's statistics,
                    // and each one passes the electro-shock effect type.
                    if (!unit.Kill(PlayerStatistic.Key.UnitsDeadBySkills, false, false, false, UnitSoulDrawer.EffectType.ElectroShock)) continue;

                    this.skillElement.owner.stats.Add(PlayerStatistic.Key.UnitsKilledByPlayerSkills, 1);
                    
                    this.counter++;

                    // Checking here stops the batch part-way through the list as soon as the limit
                    // is passed.
                    if (this.isComplete) break;

                }

            }
        }
    }
}
