namespace MW2.Gameplay.Modules.VisualEffects {

    using System;
    using System.Collections.Generic;
    using MW2.Database.EnergySkills;
    using MW2.Database.Skills;
    using MW2.Extensions;
    using MW2.UI.Gameplay.Gameplay;
    using UnityEngine;

    /// <summary>
    /// Runs the skills' visual effects. Every effect is a holder tied to its owner through the
    /// owner's effect id. Holders of skill elements are rebuilt by their elements after a restore;
    /// all others keep their values in the battle state, so a restore brings back exactly the
    /// effects of the restored tick.
    /// </summary>
    [Serializable]
    public class VisualEffectsModule : ModuleBase {

        public class Values : ValuesBase {

            public List<VisualEffectHolder.Values> holderValues = new List<VisualEffectHolder.Values>();
            public int lastHolderId;
            public int lastOwnerId;

            public void CopyFrom(Values values) {

                this.holderValues.Clear();
                for (int i = 0; i < values.holderValues.Count; ++i) {

                    var holderValues = new VisualEffectHolder.Values();
                    holderValues.CopyFrom(values.holderValues[i]);
                    this.holderValues.Add(holderValues);

                }

                this.lastHolderId = values.lastHolderId;
                this.lastOwnerId = values.lastOwnerId;

            }

        }

        [NonSerialized] private readonly List<VisualEffectHolder> holders = new List<VisualEffectHolder>();

        public VisualEffectsModule(Battle battle, GameplayComponent root) : base(battle, root) {
        }

        public Values values => Battle.current.currentState.visualEffects.values;

        public VisualEffectHolder StartVisualEffect(Player owner, SkillVisualEffect effect, Vector2 position, float maxDuration = -1f) {

            return this.StartVisualEffect(new VisualEffectOwnerDummy(owner), effect, position, maxDuration);

        }

        /// <summary>
        /// Without repetition an owner's live effect of the same source at the same place is
        /// returned instead of starting a second one.
        /// </summary>
        public VisualEffectHolder StartVisualEffect(IVisualEffectOwner owner, SkillVisualEffect effect, Vector2 position, float maxDuration = -1f, bool repetition = true) {

            if (effect == null) return null;

            if (repetition == false) {

                var same = this.GetHolders(owner, h => h.effectSource == effect && h.startPosition == position);
                if (same.Count > 0) return same[0];

            }

            if (owner.effectOwnerId < 0) owner.effectOwnerId = ++this.values.lastOwnerId;

            var element = owner as SkillElement;
            var skillDataElement = element != null ? element.element : null;
            // Element effects are read back at once (cursor, highlights); others spawn on the next
            // frame so re-simulated ticks create no views.
            var instant = skillDataElement != null || this.battle.isRestoring == false;
            var holder = new VisualEffectHolder(this, ++this.values.lastHolderId, owner, position, effect, skillDataElement, maxDuration, instant);
            this.holders.Add(holder);
            return holder;

        }

        public void StartVisualEffects(IVisualEffectOwner owner, List<Vector2> positions, SkillVisualEffect effect, float maxDuration) {

            for (int i = 0; i < positions.Count; ++i) {

                this.StartVisualEffect(owner, effect, positions[i], maxDuration);

            }

        }

        /// <summary>
        /// The effect fades out; it is dropped once its view reports it dead.
        /// </summary>
        public void StopVisualEffect(VisualEffectHolder holder) {

            if (holder != null) holder.Fadeout();

        }

        public void StopVisualEffects(List<VisualEffectHolder> holders) {

            for (int i = 0; i < holders.Count; ++i) {

                this.StopVisualEffect(holders[i]);

            }

        }

        public void StopVisualEffects(IVisualEffectOwner owner, Func<VisualEffectHolder, bool> filter = null) {

            this.StopVisualEffects(this.GetHolders(owner, filter));

        }

        /// <summary>
        /// The owner's effects that are still running.
        /// </summary>
        public List<VisualEffectHolder> GetHolders(IVisualEffectOwner owner, Func<VisualEffectHolder, bool> predicate = null) {

            var result = new List<VisualEffectHolder>();
            if (owner == null || owner.effectOwnerId < 0) return result;

            for (int i = 0; i < this.holders.Count; ++i) {

                var holder = this.holders[i];
                if (holder.ownerId != owner.effectOwnerId || holder.isDeactivated == true) continue;
                if (predicate != null && predicate(holder) == false) continue;
                result.Add(holder);

            }

            return result;

        }

        public VisualEffectHolder GetHolderById(int id) {

            for (int i = 0; i < this.holders.Count; ++i) {

                if (this.holders[i].id == id) return this.holders[i];

            }

            return null;

        }

        public void SetEffectPosition(IVisualEffectOwner owner, Vector2 position) {

            var holders = this.GetHolders(owner);
            for (int i = 0; i < holders.Count; ++i) {

                holders[i].position = position;

            }

        }

        public override void AdvanceTick(float deltaTime) {

            base.AdvanceTick(deltaTime);

            for (int i = 0; i < this.holders.Count; ++i) {

                this.holders[i].AdvanceTick(deltaTime);

            }

            // A holder may die without its view reporting it (a fadeout with no view, an expired
            // restore), so its values leave the state here too.
            for (int i = this.holders.Count - 1; i >= 0; --i) {

                var holder = this.holders[i];
                if (holder.isDead == false) continue;

                this.values.holderValues.Remove(holder.values);
                this.holders.RemoveAt(i);

            }

        }

        public override void Update(float deltaTime) {

            base.Update(deltaTime);

            for (int i = 0; i < this.holders.Count; ++i) {

                this.holders[i].Update(deltaTime);

            }

        }

        public override void SetPause(bool paused) {

            base.SetPause(paused);

            for (int i = 0; i < this.holders.Count; ++i) {

                this.holders[i].SetPause(paused);

            }

        }

        /// <summary>
        /// Holders kept in the state are matched to the restored values by id: a match takes the
        /// restored values and keeps its view, holders missing from the state die and restored
        /// values without a holder get a new one, which spawns its view on the next frame.
        /// </summary>
        public void RestoreState(BattleState.VisualEffects visualEffects) {

            var stateValues = visualEffects.values.holderValues;
            var matched = new HashSet<int>();
            for (int i = this.holders.Count - 1; i >= 0; --i) {

                var holder = this.holders[i];
                if (holder.skillDataElement != null) continue;

                var index = stateValues.FindIndex(x => x.id == holder.id);
                if (index < 0) {

                    holder.Die();
                    this.holders.RemoveAt(i);
                    continue;

                }

                holder.Init(stateValues[index]);
                stateValues[index] = holder.values;
                matched.Add(holder.id);

            }

            for (int i = 0; i < stateValues.Count; ++i) {

                if (matched.Contains(stateValues[i].id) == true) continue;
                this.holders.Add(new VisualEffectHolder(this, stateValues[i]));

            }

        }

        public override void OnUnload(Action callback) {

            for (int i = 0; i < this.holders.Count; ++i) {

                this.holders[i].Die();

            }

            this.holders.Clear();
            this.values.holderValues.Clear();

            base.OnUnload(callback);

        }

    }

}
