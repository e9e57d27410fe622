/*
 * Drives the on-screen view of one map point: it holds the pooled PointView instance, forwards
 * gameplay calls to it and swaps it when the point's owner, level, type or building changes.
 * SetType, SetLevel and SetOwner only record targets; LateUpdate, once Init has run and while a
 * non-editor battle is started, compares them with the last applied values and calls Change.
 * Change either restyles the current view in place or calls ChangeView, which removes and re-adds
 * the view at once or after its despawn animation. Init must come first, because it sets the
 * point, spawns the upgrade particles and builds the first view; Unload recycles both.
 */
namespace MW2.Gameplay.Scene.Components
{
    using UnityEngine;
    using UnityEngine.Extensions;
    using UnityEngine.UI.Windows;

    public class PointVisualComponent : WindowComponent
    {
        [Header("Links")]
        public Transform hudPoint;
        public Transform dominationPoint;
        public Transform kingOfTheHillPoint;

        [Header("Common Effects")]
        public ME.ParticleSystemCached upgradeParticles;
        /// <summary>
        /// Pooled instance spawned from upgradeParticles in Init; StartUpgrade and StopUpgrade act
        /// on it and Unload recycles it.
        /// </summary>
        private ME.ParticleSystemCached upgradeParticlesTemp;

        /// <summary>
        /// Null before the first AddView, during a despawn between RemoveView and AddView, and
        /// after Unload.
        /// </summary>
        private PointView currentView;
        /// <summary>
        /// Set by CheckOwner and read by Change to force a full view swap at level 1; cleared by
        /// Change and OnRestart.
        /// </summary>
        private bool isOwnerJustChanged;
        /// <summary>
        /// The last* fields hold applied values and the target* fields the requested ones; a null
        /// owner, level 0 or type None means never set, so the first Set call seeds both and counts
        /// as no change.
        /// </summary>
        private Player lastOwner;
        private int lastLevel;
        private Modules.Gameplay.PointInfo.Type lastType;
        private Player targetOwner;
        private int targetLevel;
        private Modules.Gameplay.PointInfo.Type targetType;
        private MW2.Database.BuildingInfo lastInfo;
        private bool inited;
        private DespawnVisualEffects despawnVisualEffects;

        /// <summary>
        /// Taken from whichever Set call ran last before LateUpdate, and reset only when LateUpdate
        /// gets past its early returns.
        /// </summary>
        private bool immediately;

        /// <summary>
        /// Makes the next ChangeView skip the despawn animation and makes Change choose ChangeView;
        /// ChangeView clears it, except on its Cave early return.
        /// </summary>
        public bool instantDespawnOnChangeView { get; set; }

        public enum ChangeType : byte
        {
            Default,
            Slide
        }

        public Modules.Gameplay.PointInfo currentPoint { get; private set; }

        /// <summary>
        /// Proxies the view's building info; writes are dropped while no view exists.
        /// </summary>
        public MW2.Database.BuildingInfo currenBuildingInfo
        {
            get
            {
                return currentView != null ? currentView.buildingInfo : null;
            }

            set
            {
                if (currentView == null)
                {
                    return;
                }
                
                this.currentView.buildingInfo = value;
            }
        }

        public void Init(Modules.Gameplay.PointInfo point)
        {
            ME.WeakReferenceInfo.Register<PointVisualComponent>(this);
            Setup(point);
            
            var upgradeParticlesPoolPrefab = upgradeParticles;
            if (upgradeParticles == null)
            {
                Debug.LogErrorFormat("POINT is NULL {0}", this.name);
            }
            
            this.upgradeParticlesTemp = upgradeParticlesPoolPrefab.Spawn();
            this.upgradeParticlesTemp.SetParent(currentPoint.viewController);
            this.upgradeParticlesTemp.SetTransformAs(upgradeParticlesPoolPrefab);

            // LateInit needs currentPoint, which Setup has just assigned.
            this.LateInit();
            this.inited = true;
        }

        /// <summary>
        /// Records the current building info, then builds the view with immediately set, so any
        /// previous view is recycled without a despawn animation.
        /// </summary>
        public void LateInit()
        {
            this.RefreshData();
            this.ChangeView(immediately: true);
            this.currentPoint.viewController.hud.SetDebugIndex(this.currentPoint.index);
            this.inited = true;
        }

        public void Setup(Modules.Gameplay.PointInfo point)
        {
            this.currentPoint = point;
        }

        public void OnTowerAttack(Vector2 position, Vector2 target)
        {
            this.currentView.OnTowerAttack(position, target);
        }

        public void OnAttack()
        {
            this.currentView.OnAttack();
        }

        public void PlayFire(float percent)
        {
            if (this.currentView != null)
                this.currentView.PlayFire(percent);
        }

        public void StopFire()
        {
            if (this.currentView != null)
                this.currentView.StopFire();
        }

        public void AdvanceTick(float deltaTime)
        {
            if (this.currentView == null) return;
            
            this.currentView.AdvanceTick(deltaTime);
        }

        public void UpdateTick(float deltaTime)
        {
            if (this.currentView == null) return;

            this.currentView.UpdateTick(deltaTime, this);
        }

        public void ActivateSkillItem(int itemId, Color color, int level)
        {
            if (this.currentView == null || this.currentView.halo == null)
                return;
  
            this.currentView.halo.SetLevel(level);
            this.currentView.halo.AddState(itemId, color);
        }

        public void DeactivateSkillElement(int itemId)
        {
            if (this.currentView == null || this.currentView.halo == null)
                return;

            this.currentView.halo.RemoveState(itemId);
        }

        /// <summary>
        /// State id 0 is the id StopGlowEffect removes; the level comes from the point's base
        /// module.
        /// </summary>
        public void StartGlowEffect(Player filterOwner)
        {
            if (this.currentView == null || this.currentView.glow == null)
                return;
            
            var level = this.currentPoint.baseModule.level;
            this.currentView.glow.owner = filterOwner;
            this.currentView.glow.SetLevel(level);
            this.currentView.glow.AddState(0, Color.white);
        }
        
        public Player GetCurrentGlowEffectOwner()
        {
            if (this.currentView == null || this.currentView.glow == null)
                return null;
            return this.currentView.glow.owner;
        }

        public void StopGlowEffect()
        {
            if (this.currentView == null || this.currentView.glow == null)
                return;
            
            this.currentView.glow.RemoveState(0);
        }

        public void StopAllSkillHalo()
        {
            if (this.currentView == null || this.currentView.halo == null)
                return;
            
            this.currentView.halo.StopAll();
        }

        public void OnSelect(Player actor)
        {
            this.currentView.SetSelectedState(true);
        }

        public void OnDeselect()
        {
            this.currentView.SetSelectedState(false);
        }

        public void StartUpgrade()
        {
            this.upgradeParticlesTemp.Play(true);
        }

        /// <summary>
        /// Fades out over the battle's pointUpgradeStopTime unless immediatly asks for a stop time
        /// of 0.
        /// </summary>
        public void StopUpgrade(bool immediatly = false)
        {
            var stopTime = (immediatly == true) ? 0f : this.currentPoint.GetBattle().parameters.effects.pointUpgradeStopTime;
            this.upgradeParticlesTemp.Stop(true, stopTime);
        }

        /// <summary>
        /// Example: with lastType None, SetType(A) sets both fields to A and CheckType reports
        /// nothing; a later SetType(B) makes the next LateUpdate report a change.
        /// </summary>
        public void SetType(Modules.Gameplay.PointInfo.Type type, bool immediately = false)
        {
            if (this.lastType == Modules.Gameplay.PointInfo.Type.None)
            {
                this.lastType = type;
            }

            this.targetType = type;

            this.immediately = immediately;
        }

        /// <summary>
        /// Example: SetLevel(3) from lastLevel 0 sets both to 3 and no change is seen; SetLevel(4)
        /// then makes CheckLevel return true and set lastLevel to 4.
        /// </summary>
        public void SetLevel(int level, bool immediately = false)
        {
            if (this.lastLevel == 0)
            {
                this.lastLevel = level;
            }

            this.targetLevel = level;

            this.immediately = immediately;
        }

        public void SetOwner(Player newOwner, bool immediately = false)
        {
            if (this.lastOwner == null)
            {
                this.lastOwner = newOwner;
            }

            this.targetOwner = newOwner;

            this.immediately = immediately;
        }
        
        /// <summary>
        /// Copies target into last, so each change is reported to LateUpdate only once.
        /// </summary>
        bool CheckType()
        {
            if (this.lastType == this.targetType) return false;
            this.lastType = this.targetType;
            return true;
        }

        /// <summary>
        /// Besides consuming the change, it pushes the new level to the view's halo and glow.
        /// </summary>
        bool CheckLevel()
        {
            if (this.lastLevel == this.targetLevel) return false;
            this.lastLevel = this.targetLevel;
            // A view may lack a halo or a glow, as in the methods above.
            if (this.currentView.halo != null) this.currentView.halo.SetLevel(this.lastLevel);
            if (this.currentView.glow != null) this.currentView.glow.SetLevel(this.lastLevel);
            return true;
        }

        /// <summary>
        /// Owners are compared by reference.
        /// </summary>
        bool CheckOwner()
        {
            if (this.lastOwner == this.targetOwner) return false;
            this.lastOwner = this.targetOwner;
            this.isOwnerJustChanged = true;
            return true;
        }

        public void SetCustomAnimation(string name, int value)
        {
            this.currentView.SetCustomAnimation(name, value);
        }

        public void SetCustomAnimationBooleanValue(string name, bool value)
        {
            this.currentView.SetCustomBoolValue(name, value);
        }

        /// <summary>
        /// Each check runs on its own line and is combined with |=, so all three last values are
        /// synced in the same frame even when an earlier one already changed.
        /// </summary>
        public void LateUpdate()
        {
            if (Battle.current == null || Battle.current.status != Battle.Status.Started) return;
            if (Battle.current.HasMode(Battle.Mode.Editor) == true) return;

            if (this.inited == false) return;

            var something = false;
            
            var isTypeChanged = this.CheckType();
            something |= isTypeChanged;
            
            var isLevelChanged = this.CheckLevel();
            something |= isLevelChanged;
            
            var isOwnerChanged = this.CheckOwner();
            something |= isOwnerChanged;
            
            if (something == true)
            {
                var effects = Battle.current.parameters.effects;
                // Falls back to 0 when the battle has no effects parameters.
                var time = effects != null ? effects.pointChangeTime : 0f;
                this.Change(time, isVisualOwnerChanged: isOwnerChanged, immediately: this.immediately);
            }
            else if (this.currentView != null && this.currentView.isSpawning == false && 
                     this.currentView.isDespawning == false)
            {
                // With no pending change and an idle view, rebuild at once if the owner's hero and
                // skin now select another prefab than the view was spawned from.
                var owner = this.currentPoint.baseModule.GetOwner();
                if (this.currentView.sourceView != this.currentPoint.baseModule.buildingInfo.parameters.GetView(owner.heroInfo, owner.skinBuildingIndex))
                {
                    this.ChangeView(immediately: true);
                    this.currentPoint.ShowHideValue(caught: false);
                }
            }

            // An immediate request applies only to the frame that handles it.
            this.immediately = false;

        }

        /// <summary>
        /// Resyncs lastInfo to the current building so the next Change compares against it, then
        /// stops fire, the despawn effect and the upgrade particles with no fade.
        /// </summary>
        public void OnRestart()
        {
            this.currentView.ResetToDefault();
            this.lastInfo = currentPoint.baseModule.buildingInfo;
            this.isOwnerJustChanged = false;
            this.StopFire();
            this.StopDespawnEffect();
            this.StopUpgrade(true);
        }
        
        /// <summary>
        /// newInfo is the info recorded at the last RefreshData, oldInfo the module's current one;
        /// oldOwner differs from newOwner only when the owner change came from CheckOwner.
        /// </summary>
        void Change(float duration, bool isVisualOwnerChanged, bool immediately = false)
        {
            if (this.lastInfo == null) this.RefreshData();
            var newInfo = this.lastInfo;
            var oldInfo = currentPoint.baseModule.buildingInfo;
            var newOwner = currentPoint.baseModule.GetOwner();
            var oldOwner = (isVisualOwnerChanged == false ? newOwner : currentPoint.baseModule.GetOldOwner());
            // Do not change visuals when owner and building info are unchanged
            if (oldOwner == newOwner && newInfo == oldInfo) return;

            if (this.currentView != null)
            {
                this.currentView.ResetToDefault();
            }

            var modificator = currentPoint.GetFirstOrDefaultModificator<MW2.Database.EnergySkills.Modificators.PointsCastBuilding.Modificator>();
            
            // Example: recorded level 3 and current level 2 start the despawn effect; so does a
            // type difference, an owner change or an active cast-building modificator.
            if (newInfo.parameters.level > oldInfo.parameters.level || newInfo.parameters.type != oldInfo.parameters.type || isVisualOwnerChanged || modificator != null)
                this.StartDespawnEffect(newInfo.parameters.level);
            
            // With no old owner the view is always swapped; otherwise the prefab GetView picks for
            // each owner is compared, and a null new owner leaves it false.
            var hasViewChanged = oldOwner == null;
            if (hasViewChanged == false)
            {
                if (newOwner != null && newInfo != null && oldInfo != null)
                {
                    var oldView = newInfo.parameters.GetView(oldOwner.heroInfo, oldOwner.skinBuildingIndex);
                    var newView = oldInfo.parameters.GetView(newOwner.heroInfo, newOwner.skinBuildingIndex);    
                    hasViewChanged = oldView != newView;
                }    
            }

            // && binds tighter than ||, so this reads: view changed, or recorded level 1 with a
            // just-changed owner, or an instant despawn was requested.
            if (hasViewChanged == true || (newInfo.parameters.level == 1 && this.isOwnerJustChanged == true || this.instantDespawnOnChangeView == true))
            {
                this.ChangeView(immediately: immediately);
            }
            else
            {
                // In-place path: level and bottom come from the current info, and the owner is
                // applied at once when SetLevel returns false.
                var newLevel =
                    this.currentView.SetLevel(oldInfo.parameters.level, immediately: false);
                this.currentView.SetOwner(this.currentPoint.GetOwner(), immediately: newLevel == false);
                this.currentView.UpdateBottom(oldInfo, this.currentPoint.bottomIndex, this.currentPoint.bottomColor);
            }

            // RefreshData records the current info so the next Change measures from it.
            this.isOwnerJustChanged = false;
            this.RefreshData();
        }

        public void UpdateBottom(Color color)
        {
            var oldInfo = currentPoint.baseModule.buildingInfo;
            this.currentView.UpdateBottom(oldInfo, this.currentPoint.bottomIndex, color);
        }

        void StartDespawnEffect(int level)
        {
            this.currentView.StartDespawnEffect();
        }

        /// <summary>
        /// Does nothing while no DespawnVisualEffects is held.
        /// </summary>
        public void StopDespawnEffect()
        {
            if (this.despawnVisualEffects != null)
                this.despawnVisualEffects.Stop();
        }

        public void RefreshData()
        {
            this.lastInfo = currentPoint.baseModule.buildingInfo;
        }

        /// <summary>
        /// Zero before the first RefreshData and after Unload, when lastInfo is null.
        /// </summary>
        public Vector2 GetEffectOffset(Modules.AI.AISkillAssistant.SkillType skillType)
        {
            if (this.lastInfo == null) return Vector2.zero;
            return this.lastInfo.GetVisualEffectOffset(skillType);
        }

        public void CheckColor()
        {
            this.currentView.CheckColor(ignoreClampCheck: true);
        }

        /// <summary>
        /// The null check on gameObject uses Unity's destroyed-object comparison; clearing
        /// currentView lets AddView and the guarded forwarders see that no view exists.
        /// </summary>
        void RemoveView()
        {
            if (this.currentView == null || this.currentView.gameObject == null) return;
            
            this.currentView.gameObject.SetActive(false);
            this.currentView.Unload();
            this.currentView.Recycle();
            this.currentView = null;
        }

        /// <summary>
        /// Spawns from the pool the prefab chosen by owner hero and skin, and records it as
        /// sourceView, which LateUpdate compares against later.
        /// </summary>
        void AddView(bool immediatly)
        {
            Player newOwner = this.currentPoint.GetOwner();
            var info = this.currentPoint.baseModule.buildingInfo;
            // Uses skinBuildingIndex, like the LateUpdate comparison; both select
            // the prefab through GetView.
            var curSource = info.parameters.GetView(newOwner.heroInfo, newOwner.skinBuildingIndex);
            this.currentView = curSource.Spawn(curSource.transform.position);
            ME.WeakReferenceInfo.Register<PointView>(this.currentView);
            
            this.currentView.sourceView = curSource;
            this.currentView.SetParent(this.transform, true, true);
            this.currentView.SetTransformAs(curSource);

            var rt = (RectTransform)this.currentView.transform;
            
            // Zeroing size delta and anchored position puts the rect exactly on its anchors inside
            // this transform.
            rt.sizeDelta = Vector2.zero;
            rt.anchoredPosition = Vector2.zero;
            // fastRestart reaches the view only for Init; the point's flag is then cleared and the
            // view's copy is set false again.
            this.currentView.fastRestart = this.currentPoint.fastRestart;
            this.currentView.Init(this.currentPoint.GetBattle().map, this.currentPoint.baseModule.level, this.currentPoint.GetOwner(), info, immediately: true);
            this.currentView.SetSurrender(newOwner.surrenderTimer > 0f);
            this.currentPoint.fastRestart = false;
            this.currentView.fastRestart = this.currentPoint.fastRestart;
            this.currentView.UpdateBottom(this.currentPoint.baseModule.buildingInfo, this.currentPoint.bottomIndex, this.currentPoint.bottomColor);
            // The callback runs after the spawn animation and only then assigns buildingInfo to
            // the view.
            this.currentView.Spawn(() => {
                this.currentPoint.ShowHideValue(caught: false);
                this.currentPoint.RefreshModificatorAnimations();
                this.currentView.buildingInfo = info;
            });
            for (var i = 0; i < this.currentView.levelGameObjects.Length; ++i)
                this.currentView.levelGameObjects[i].SetActive(false);
            this.currentPoint.RefreshHalo();
            this.currentView.SetParticlesToWorldspace();
        }

        /// <summary>
        /// A Cave point that has a view is never rebuilt: its owner is recorded as a target and the
        /// view gets lastOwner, which CheckOwner updates on a later LateUpdate.
        /// </summary>
        void ChangeView(bool immediately = false)
        {
            if (this.currentPoint.baseModule.type == Modules.Gameplay.PointInfo.Type.Cave && this.currentView != null)
            {
                this.SetOwner(this.currentPoint.GetOwner(), immediately:false);
                this.currentView.SetOwner(this.lastOwner, immediately: true);
                return;
            }

            if (this.currentView != null)
            {
                this.currentView.ResetToDefault();
            }


            // Replaced at once when the change is immediate, no view exists, or an instant
            // despawn was requested; all other cases play the despawn animation first.
            if (this.instantDespawnOnChangeView == true || immediately == true || this.currentView == null)
            {
                // Recycle previous visual
                this.RemoveView();
                
                // Add point view
                this.AddView(immediately);
            }
            else
            {
                // Start despawn & recycle previous visual when it despawned
                MW2.Managers.AudioManager.Play(this.currentPoint.GetOwner().race.audioPointFireStart);
                // The old view stays until its despawn finishes; currentView is then null until
                // AddView replaces it.
                this.currentView.Despawn(() => {
                    this.RemoveView();

                    // Add next point view
                    this.AddView(false);
                });
            }

            // The instant-despawn request is used up by one view change.
            this.instantDespawnOnChangeView = false;

        }

        /// <summary>
        /// Returns pooled objects and clears references; a new Init is needed before the component
        /// can drive a view again.
        /// </summary>
        public void Unload()
        {
            this.upgradeParticlesTemp.Recycle();
            this.upgradeParticlesTemp = null;
            
            if (this.currentView != null)
            {
                this.currentView.Unload();
                this.currentView.Recycle();
            }

            this.currentView = null;
            this.lastInfo = null;
            this.currentPoint = null;
            this.lastOwner = null;
            this.despawnVisualEffects = null;
        }

        /// <summary>
        /// Ignored while no view exists.
        /// </summary>
        public void SetGraveProgress(float progress, float readyProgress)
        {
            if (this.currentView == null)
            {
                return;
            }

            this.currentView.SetGraveProgress(progress, readyProgress);
        }

        public void SetSurrender(bool value)
        {
            this.currentView.SetSurrender(value);
        }
    }
}
