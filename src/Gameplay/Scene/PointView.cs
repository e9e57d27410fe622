/*
 * Drives the animated scene view of a map point. Init installs the animator controller, sets the
 * level and colors, toggles the map-type containers and spawns the pooled catch and surrender
 * particles, then hands off to SetOwner. An owner change asks the animator for a new color either
 * at once or later through onClampedEvent. OnColorChangedEvent, OnSpawnEvent and OnDespawnEvent
 * then finish those transitions and run the stored callbacks. UpdateTick runs the halo and glow,
 * keeps the shown color in step with the last owner and applies pending surrender changes. Unload
 * returns the pooled bottoms and particles and drops pending callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ME;
using Assets.Scripts.ProfilerTools;
using Assets.Tools.Utils;
using MW2.Database;
using MW2.Database.Managers;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Scene.Animations;
using MW2.Gameplay.Scene.Components;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using Object = UnityEngine.Object;
using Map = MW2.Database.Map;

namespace MW2.Gameplay.Scene
{
    public class PointView : DatabaseMonoItem<PointView>, IEventCompleted
    {
        [Serializable]
        public class MapTypeItem
        {
            public Map.MapType mapType;
            
            public GameObject[] containers;
            
            /// <summary>
            /// Containers are shown only when this item's map type matches the given one and hidden
            /// otherwise, so calling it on every item leaves only the matching set visible.
            /// </summary>
            public void SetType(Map.MapType mapType)
            {
                if (this.mapType == mapType)
                {
                    for (var i = 0; i < this.containers.Length; i++)
                    {
                        this.containers[i].SetActive(true);
                    }
                }
                else
                {
                    for (var i = 0; i < this.containers.Length; i++)
                    {
                        this.containers[i].SetActive(false);
                    }
                }
            }
        }

        [Serializable]
        public class ColorItem
        {
            [Serializable]
            public class Item
            {
                public SpriteRenderer spriteRenderer;

                public ResourceAuto spriteResource;

                /// <summary>
                /// The ResourceAuto is created on first get or set, so the sprite can be read or
                /// assigned even when the serialized field is null.
                /// </summary>
                public Sprite sprite
                {
                    get
                    {
                        if (this.spriteResource == null) this.spriteResource = new ResourceAuto();
                        return this.spriteResource.GetDirectRef<Sprite>();
                    }
                    set
                    {
                        if (this.spriteResource == null) this.spriteResource = new ResourceAuto();
                        this.spriteResource.resourceObject = value;
                    }
                }

                public void ApplyColor()
                {
                    if (this.spriteRenderer != null)
                    {
                        this.spriteRenderer.sprite = this.sprite;
                    }
                }
            }
            
            public Database.RaceInfo.PlayerColor color;
            
            public Item[] items;

            /// <summary>
            /// Items of any other color do nothing, so calling this on every ColorItem applies only
            /// the sprites of the matching color.
            /// </summary>
            public void ApplyColor(Database.RaceInfo.PlayerColor color)
            {
                if (this.color == color)
                {
                    foreach (var item in this.items)
                    {
                        item.ApplyColor();
                    }
                }
            }
        }

        [Serializable]
        public class FireItem
        {
            public PointFireHolder[] fireHolders;

            /// <summary>
            /// Play and Stop check this flag, so repeated calls neither restart nor re-stop the
            /// fire holders.
            /// </summary>
            public bool isPlaying { get; private set; }

            public void Play()
            {
                if (this.isPlaying == true) return;
                foreach (var fireHolder in this.fireHolders)
                {
                    fireHolder.Play();
                }
                this.isPlaying = true;
            }

            public void Stop()
            {
                if (this.isPlaying == false) return;
                foreach (var fireHolder in this.fireHolders)
                {
                    fireHolder.Stop();
                }
                this.isPlaying = false;
            }
        }

        public PointView sourceView;

        public const string DESPAWN = "Despawn";

        public const string SPAWN = "Spawn";

        public const string LEVEL = "Level";

        /// <summary>
        /// Format string for the per-level trigger that SetLevel uses when the level must be shown
        /// immediately; for example, level 2 gives the trigger "Set Level 2".
        /// </summary>
        public const string LEVEL_SET = "Set Level {0}";

        public const string COLOR = "Color";

        public const string COLOR_CHANGED = "ColorChanged";

        public const string ATTACK = "Attack"; // trigger

        public const string TOWER_ATTACK = "TowerAttack";

        public const string SELECTED = "Selected";

        public const string SELECTED_TRIGGER = "SelectedTrigger";

        public MapTypeItem[] mapTypeItems;

        public ColorItem[] colorItems;

        /// <summary>
        /// When true, CleanUpColors leaves every color item in place.
        /// </summary>
        public bool ignoreColorItemsClean;

        /// <summary>
        /// PlayFire switches the four fire stages on and off according to the remaining percent.
        /// </summary>
        public FireItem fire25;

        public FireItem fire50;

        public FireItem fire75;

        public FireItem fire100;

        public DespawnEffectsContainer despawnEffectsContainer;

        public Halo halo;

        public PointGlow glow;

        public GameObject[] levelGameObjects;

        public ParticleSystem[] particlesToWorldspaceSimulation;

        public GraveyardProgressView graveyardProgress;
        
        public SpriteRenderer bottomSource;
        
        public ParticleSystemCached catchParticles;
        /// <summary>
        /// Pooled instance spawned from the catchParticles template in Init, and recycled on a
        /// later Init and in Unload.
        /// </summary>
        private ParticleSystemCached catchParticlesInstance;

        public ParticleSystemCached surrenderParticles;
        private ParticleSystemCached surrenderParticlesInstance;

        public GameObject surrenderHolder;

        public Animator animator;

        public ResourceAuto animatorControllerResource;

        public BuildingInfo buildingInfo;

        private Action despawnCallback;

        private Action spawnCallback;

        /// <summary>
        /// Color change stored by SetOwner when it is not immediate. OnClampedEvent runs and clears
        /// it, and while it is set the per-frame CheckColor does nothing.
        /// </summary>
        private Action onClampedEvent;

        private readonly List<SpriteRenderer> currentBottomsList = new List<SpriteRenderer>();

        /// <summary>
        /// Owner most recently passed to SetOwner; CheckColor compares the shown color against this
        /// owner's color.
        /// </summary>
        private Player lastOwner;

        /// <summary>
        /// Owner color last applied to the sprites in OnColorChangedEvent.
        /// </summary>
        private RaceInfo.PlayerColor viewColor;
        
        /// <summary>
        /// Color last requested from the animator by ChangeColor; a repeated request for the same
        /// color is ignored.
        /// </summary>
        private RaceInfo.PlayerColor targetColor;

        /// <summary>
        /// True from a color request until OnColorChangedEvent reports the target color. While it
        /// is true, CheckColor compares against targetColor instead of viewColor.
        /// </summary>
        private bool isColorChanging;

        public int level;
        
        /// <summary>
        /// When set, SetOwner skips the catch particles; Init clears it after its own SetOwner
        /// call.
        /// </summary>
        public bool fastRestart;

        /// <summary>
        /// Requested surrender state from SetSurrender. UpdateSurrender compares it with
        /// currentSurrenderValue, the state last applied to the particles, and acts only when they
        /// differ.
        /// </summary>
        private bool surrenderValue;

        private bool currentSurrenderValue;

        public SpriteRenderer[] ignore;

        /// <summary>
        /// Keeps only the color items whose color belongs to a player of the given race and
        /// replaces the rest with null. For example, with two players of that race using colors A
        /// and B, only the first A item and the first B item survive. Any later loop over
        /// colorItems must skip nulls.
        /// </summary>
        public void CleanUpColors(RaceInfo raceInfo, Player[] players)
        {
            if (this.ignoreColorItemsClean == true) return;

            // Pooled list of the item indices to keep; Despawn returns it to the pool at the end.
            var temporary = ClassPool.Spawn<List<int>>(null);
            for (var i = 0; i < players.Length; ++i)
            {
                var color = players[i].info.color;
                var race = players[i].race;
                if (race == raceInfo)
                {
                    for (int cIdx = 0, cLen = this.colorItems.Length; cIdx < cLen; ++cIdx)
                    {
                        if (this.colorItems[cIdx].color == color)
                        {
                            temporary.Add(cIdx);
                            // Only the first item of a matching color is kept, so a later
                            // duplicate of that color is set to null.
                            break;
                        }
                    }
                }
            }
            for (int cIdx = 0, cLen = this.colorItems.Length; cIdx < cLen; ++cIdx)
            {
                if (temporary.Contains(cIdx) == false)
                {
                    // delete this one
                    this.colorItems[cIdx] = null;
                }
            }

            temporary.Despawn();
        }

        /// <summary>
        /// Resolved from animatorControllerResource on every read.
        /// </summary>
        public RuntimeAnimatorController animatorController
        {
            get { return this.animatorControllerResource.GetDirectRef<RuntimeAnimatorController>(); }
        }

        public PointInfo.Type type { get; private set; }

        public bool isDespawning { get; private set; }

        public bool isSpawning { get; private set; }

        /// <summary>
        /// The order matters. The animator is disabled while its controller is swapped. Level and
        /// colors are set before SetOwner. The catch particle instance must exist before SetOwner
        /// can play it.
        /// </summary>
        public void Init(MapBaseInfo mapInfo, int level, Player owner, BuildingInfo info, bool immediately)
        {
            this.animator.enabled = false;
            this.animator.runtimeAnimatorController = this.animatorController;
            this.animator.enabled = true;
            WeakReferenceInfo.Register(this);
            
            this.SetLevel(level, immediately);
            // Sprites for both the neutral color and the owner's color are loaded up front.
            this.LoadColor(RaceInfo.PlayerColor.Neutral);
            this.LoadColor(owner.info.color);
            if (this.mapTypeItems != null)
            {
                for (var i = 0; i < this.mapTypeItems.Length; i++)
                {
                    this.mapTypeItems[i].SetType(mapInfo.preferences.mapType);
                }
            }

            // Instances left from an earlier Init are recycled before new ones are spawned, so
            // re-initializing a reused view does not keep the old particles.
            if (this.catchParticlesInstance != null) this.catchParticlesInstance.Recycle();
            if (this.surrenderParticlesInstance != null) this.surrenderParticlesInstance.Recycle();
            
            this.catchParticlesInstance = this.catchParticles.Spawn(); this.catchParticlesInstance.SetParent(this, false, false); this.catchParticlesInstance.SetTransformAs(this.catchParticles);
            // Surrender particles are optional and need both the template and the holder. They
            // start stopped and are switched later by UpdateSurrender.
            if (this.surrenderParticles != null && this.surrenderHolder != null)
            {
                this.surrenderParticlesInstance = this.surrenderParticles.Spawn(); this.surrenderParticlesInstance.SetParent(this.surrenderHolder.gameObject.transform, false, false);
                this.surrenderParticlesInstance.transform.localPosition = Vector3.zero; this.surrenderParticlesInstance.SetTransformAs(this.surrenderParticles);

                this.surrenderParticlesInstance.Stop();
            }

            this.buildingInfo = info;

            this.SetOwner(owner, immediately);

            // Cleared only after SetOwner, so the flag can suppress the catch effect of this
            // Init's owner assignment.
            this.fastRestart = false;
        }

        /// <summary>
        /// Clears pending callbacks and transition flags so a reused view starts with no spawn,
        /// despawn or deferred color change in progress.
        /// </summary>
        public override void ResetToDefault()
        {
            this.spawnCallback = null;
            this.despawnCallback = null;
            this.onClampedEvent = null;
            this.isSpawning = false;
            this.isDespawning = false;
        }

        /// <summary>
        /// Maps the remaining percent to fire stages. Above 0.8 nothing burns, from 0.6 one stage
        /// burns, from 0.4 two, from 0.2 three, and below 0.2 all four. For example, 0.5 plays
        /// fire25 and fire50 and stops the other two; exactly 0.8 plays only fire25.
        /// </summary>
        public void PlayFire(float percent)
        {
            if (percent > 0.8f)
            {
                this.fire25.Stop();
                this.fire50.Stop();
                this.fire75.Stop();
                this.fire100.Stop();
            } else if (percent >= 0.6f)
            {
                this.fire25.Play();
                this.fire50.Stop();
                this.fire75.Stop();
                this.fire100.Stop();
            } else if (percent >= 0.4f)
            {
                this.fire25.Play();
                this.fire50.Play();
                this.fire75.Stop();
                this.fire100.Stop();
            } else if (percent >= 0.2f)
            {
                this.fire25.Play();
                this.fire50.Play();
                this.fire75.Play();
                this.fire100.Stop();
            } else
            {
                this.fire25.Play();
                this.fire50.Play();
                this.fire75.Play();
                this.fire100.Play();
            }
        }

        public void StopFire()
        {
            this.fire25.Stop();
            this.fire50.Stop();
            this.fire75.Stop();
            this.fire100.Stop();
        }

        public void SetParticlesToWorldspace()
        {
            // A null array is ignored; each listed system has only its main module's simulation
            // space switched to world.
            if (this.particlesToWorldspaceSimulation == null) return;
            
            for (var i = 0; i < this.particlesToWorldspaceSimulation.Length; i++)
            {
                var main = this.particlesToWorldspaceSimulation[i].main;
                main.simulationSpace = ParticleSystemSimulationSpace.World;
            }
        }
        
        public void OnAttack()
        {
            if (this.animator == null) return;
            // No attack trigger is set while the battle is being restored asynchronously.
            if (Battle.current != null && Battle.current.isRestoringByAsync == true) return;
            this.animator.SetTrigger(ATTACK);
        }
        
        /// <summary>
        /// The callback is stored on every call and replaces any earlier one, but the Despawn
        /// trigger is set only when no despawn is already running. isSpawning is cleared, while
        /// spawnCallback stays stored.
        /// </summary>
        public void Despawn(Action despawnCallback)
        {
            if (this.animator == null) return;

            this.despawnCallback = despawnCallback;
            
            if (this.isDespawning == false)
            {
                this.animator.SetTrigger(DESPAWN);
            }

            this.isSpawning = false;

            this.isDespawning = true;
        }

        /// <summary>
        /// Unlike Despawn, this sets the Spawn trigger on every call and marks any despawn in
        /// progress as ended in the flags.
        /// </summary>
        public void Spawn(Action spawnCallback)
        {
            if (this.animator == null) return;

            this.spawnCallback = spawnCallback;
            this.isDespawning = false;
            this.isSpawning = true;
            this.animator.SetTrigger(SPAWN);
        }
        
        public void OnTowerAttack(Vector2 position, Vector2 target)
        {
            if (this.animator == null) return;
            this.animator.SetTrigger(TOWER_ATTACK);
        }

        /// <summary>
        /// Selecting sets the one-shot trigger and the persistent bool; deselecting only clears the
        /// bool.
        /// </summary>
        public void SetSelectedState(bool state)
        {
            if (this.animator == null) return;
            if (state == true)
            {
                this.animator.SetTrigger(SELECTED_TRIGGER);
            }
            this.animator.SetBool(SELECTED, state);
        }

        /// <summary>
        /// isColorChanged is true only when the owner differs from the last one and the new owner
        /// is local and not a bot. Catch particles play when that holds, or on every call for
        /// Smithy, KingOfTheHill and Domination points. They are skipped in the City status or when
        /// fastRestart is set. The color change runs now when immediately is true and is stored for
        /// OnClampedEvent otherwise.
        /// </summary>
        public void SetOwner(Player owner, bool immediately = false)
        {
            if (this.animator == null) return;

            var status = Battle.current.status;
            var isColorChanged = this.lastOwner != owner && owner.isLocalNotBot == true;
            this.lastOwner = owner;
            
            var pointType = this.buildingInfo == null ? PointInfo.Type.None : this.buildingInfo.parameters.type;
            var burn = pointType == PointInfo.Type.Smithy ||
                       pointType == PointInfo.Type.KingOfTheHill ||
                       pointType == PointInfo.Type.Domination;

            // fire
            if (this.fastRestart == false)
            {
                if (isColorChanged == true || burn == true)
                {
                    if (status != Battle.Status.City)
                    {
                        this.catchParticlesInstance.startColor = owner.GetBackgroundColor();
                        this.catchParticlesInstance.Play();
                    }
                }
            }
            
            // Captures this call's owner color but reads lastOwner when it runs. It requests the
            // color and refreshes the glow level. For a local non-bot owner it adds glow state 0
            // in white when the owner's local glow filter accepts this point, and removes it
            // otherwise.
            var colorChange = new Action(() =>
            {
                this.ChangeColor(owner.info.color);

                if (this.glow != null)
                {
                    this.glow.SetLevel(this.level);

                    if (this.lastOwner != null && this.lastOwner.isLocalNotBot == true)
                    {
                        if (this.lastOwner.localGlowFilter != null &&
                            this.lastOwner.localGlowFilter.TestPointToLocalPlayers(this.buildingInfo, this.lastOwner) == true)
                        {
                            this.glow.AddState(0, Color.white);
                        }
                        else
                        {
                            this.glow.RemoveState(0);
                        }
                    }
                }
            });

            // Set even when the change is deferred, so the pending change counts as in progress
            // from now on.
            this.isColorChanging = true;

            if (immediately == true)
            {
                colorChange();
                // In the immediate path the sprites are applied right away instead of waiting for
                // the animator's color event.
                this.OnColorChangedEvent(owner.info.color);
            }
            else
            {
                this.onClampedEvent = colorChange;
            }
        }

        public void ChangeColor(RaceInfo.PlayerColor color)
        {
            if (this.targetColor == color) return;
            
            this.targetColor = color;
            this.isColorChanging = true;
            // The animator parameter is the enum value plus one; for example, an enum value of 0
            // is sent as 1.
            this.animator.SetInteger(COLOR, (int)color + 1);
            this.animator.SetTrigger(COLOR_CHANGED);
        }

        /// <summary>
        /// Stores the level and, when immediately is true, sets the per-level trigger; the LEVEL
        /// integer is set in both cases. Returns whether the level differs from the animator's
        /// previous value: previous 1 and new 2 gives true, 2 and 2 gives false. Without an
        /// animator it returns false and does not store the level.
        /// </summary>
        public bool SetLevel(int level, bool immediately = false)
        {
            if (this.animator == null) return false;
            
            this.level = level;
            
            if (immediately == true)
            {
                this.animator.SetTrigger(string.Format(LEVEL_SET, level));
            }
            
            var previous = this.animator.GetInteger(LEVEL);
            this.animator.SetInteger(LEVEL, level);

            var isLevelChanged = previous != level;
            return isLevelChanged;
        }

        public void SetCustomAnimation(string name, int value)
        {
            if (this.animator == null) return;

            this.animator.SetInteger(name, value);
        }
        
        public void SetCustomBoolValue(string name, bool value)
        {
            if (this.animator == null) return;

            this.animator.SetBool(name, value);
        }

        public void UpdateBottom(BuildingInfo info, int index, Color color)
        {
            // Prepares the bottomSource pool under this transform, with 5 as the pool argument,
            // before the building parameters lay out bottoms into currentBottomsList; Unload later
            // recycles that list.
            this.bottomSource.CreatePool(5, this.transform);
            info.parameters.ApplyBottom(this.bottomSource, this.currentBottomsList, index, color);
        }

        internal void OnDespawnEvent()
        {
            // The callback runs before the fields are reset, so if the callback calls Despawn
            // again, the new callback and flag are cleared afterwards.
            if (this.despawnCallback != null) this.despawnCallback();
            this.despawnCallback = null;
            this.isDespawning = false;
        }

        internal void OnSpawnEvent()
        {
            // As with despawn, a Spawn call made from inside the callback has its callback and
            // flag cleared when the callback returns.
            if (this.spawnCallback != null) this.spawnCallback();
            this.spawnCallback = null;
            this.isSpawning = false;
        }

        /// <summary>
        /// Logs an error and stops when the building info or its parameters are missing, and Cave
        /// points skip this. Otherwise it calls CheckColor(false) to request the last owner's
        /// color.
        /// </summary>
        public void OnActionCompletedEvent()
        {
            #region Debug

            if (this.buildingInfo == null)
            {
                GameLog.LogErrorFormat("Building info is NULL at {0}", this.name);
                return;
            }

            if (this.buildingInfo.parameters == null)
            {
                GameLog.LogErrorFormat("Building info Parameters {0} is NULL at {1}", this.buildingInfo.name, this.name);
                return;
            }

            #endregion

            if (this.buildingInfo.parameters.type == PointInfo.Type.Cave) return;
            this.CheckColor(false);
        }

        /// <summary>
        /// With ignoreClampCheck true (the per-frame path), it waits while a deferred change is
        /// pending. It then asks for the owner's color only if the color in progress, or else the
        /// shown color, differs from it. With false it skips that comparison, and ChangeColor still
        /// ignores a color equal to targetColor. Nothing happens while despawning.
        /// </summary>
        internal void CheckColor(bool ignoreClampCheck = true)
        {
            if (this.onClampedEvent != null)
            {
                if (ignoreClampCheck == true) return;
            }

            if (this.isDespawning == true) return;

            if (ignoreClampCheck == false)
            {
                this.ChangeColor(this.lastOwner.info.color);
            }
            else
            {
                var color = this.isColorChanging == true ? this.targetColor : this.viewColor;
                if (color == this.lastOwner.info.color) return;
                this.ChangeColor(this.lastOwner.info.color);
            }
        }

        private void LoadColor(RaceInfo.PlayerColor color)
        {
            // Uses the first non-null item of this color, so items set to null by CleanUpColors
            // are skipped and an unknown color loads nothing.
            var colorItem = this.colorItems.FirstOrDefault(x => x != null && x.color == color);
            if (colorItem == null) return;

            foreach (var item in colorItem.items)
            {
                item.spriteResource.Load();
            }
        }

        internal void OnColorChangedEvent(RaceInfo.PlayerColor color)
        {
            // isColorChanging clears only when the reported color equals the latest requested
            // target, so an outdated event leaves it set.
            if (color == this.targetColor)
            {
                this.isColorChanging = false;
            }

            if (this.lastOwner != null && this.lastOwner.info != null)
            {
                // The sprites follow the current owner's color rather than the reported one; after
                // that, the reported color's sprites are loaded.
                this.viewColor = this.lastOwner.info.color;
            }

            // colorItems may hold null entries after CleanUpColors, so this loop skips
            // them.
            foreach (var colorItem in this.colorItems)
            {
                if (colorItem == null) continue;
                colorItem.ApplyColor(this.viewColor);
            }

            this.LoadColor(color);
        }

        /// <summary>
        /// Runs the deferred color change once. Clearing it afterwards lets the per-frame
        /// CheckColor resume.
        /// </summary>
        internal void OnClampedEvent()
        {
            if (this.onClampedEvent == null) return;

            this.onClampedEvent();
            this.onClampedEvent = null;
        }

        public void UpdateTick(float deltaTime, PointVisualComponent pointVisualComponent)
        {
            // Per-frame order: halo and glow first, then the color check, then the surrender
            // particles.
            if (this.halo != null) this.halo.Update(deltaTime, pointVisualComponent);
            if (this.glow != null) this.glow.Update(deltaTime, pointVisualComponent);

            this.CheckColor(true);
            this.UpdateSurrender();
        }

        public void AdvanceTick(float deltaTime)
        {

        }

        public void StartDespawnEffect()
        {
            if (this.despawnEffectsContainer == null) return;

            // Only holders whose levels include the current level are played; the others are
            // skipped.
            for (var i = 0; i < this.despawnEffectsContainer.despawnEffectHolders.Length; i++)
            {
                var holder = this.despawnEffectsContainer.despawnEffectHolders[i];
                if (holder.levels.Contains(this.level) == false) continue;
                holder.Play();
            }
        }

        /// <summary>
        /// Also available from the inspector context menu. Recycles every placed bottom and the
        /// catch particles, clears the bottom pool and drops every pending callback.
        /// </summary>
        [ContextMenu("Unload")]
        public void Unload()
        {
            for (var i = 0; i < this.currentBottomsList.Count; i++)
            {
                this.currentBottomsList[i].Recycle();
            }
            this.currentBottomsList.Clear();
            this.bottomSource.ClearPool();
            this.catchParticlesInstance.Recycle();
            if (this.surrenderParticlesInstance != null) this.surrenderParticlesInstance.Recycle();

            this.despawnCallback = null;
            this.spawnCallback = null;
            this.onClampedEvent = null;
        }

        public void SetGraveProgress(float progress, float readyProgress)
        {
            if (this.graveyardProgress == null) return;

            this.graveyardProgress.SetGraveProgress(progress, readyProgress);
        }

        /// <summary>
        /// Only records the request; UpdateSurrender applies it on the next UpdateTick.
        /// </summary>
        public void SetSurrender(bool value)
        {
            this.surrenderValue = value;
        }

        private void UpdateSurrender()
        {
            if (this.surrenderValue == this.currentSurrenderValue) return;

            // Without surrender particles the applied state is never updated, so the request stays
            // pending and is checked again each tick.
            if (this.surrenderParticlesInstance == null || this.surrenderHolder == null) return;
            
            if (this.surrenderValue == true)
            {
                this.surrenderParticlesInstance.Play();
            }
            else
            {
                this.surrenderParticlesInstance.Stop();
            }

            this.currentSurrenderValue = this.surrenderValue;
        }
    }
}
