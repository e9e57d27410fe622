/*
 * Holds the serialized settings for one skill element: who it runs for, how it is activated and
 * deactivated, which conditions, filter and modificators apply, and which visual effects it shows.
 * CreateElement builds a runtime SkillElement from these settings. Loading runs in a fixed order:
 * OnLoad loads every modificator in sequence, then every VisualEffectsInfo in sequence, and only
 * then calls the caller's callback. After that, OnLoadLate releases the resource references while
 * the instantiated effect views stay alive until OnUnload destroys them. The two read-only
 * properties derive activation and duration facts from the condition arrays without any loaded
 * state.
 */
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Database.EnergySkills {
    using static MW2.Gameplay.Modules.PlayersModule;
    using System;
    using MW2.Database.EnergySkills.Conditions;
    using MW2.Database.EnergySkills.Modificators;
    using MW2.Database.EnergySkills.Filters;
    using System.Linq;
    using MW2.Database.Skills;

    [System.Serializable]
    public class SkillDataElement {

        public enum TouchActivationControl : byte {

            DragBegin = 0,
            DragEnd = 1

        }

        public enum ControlType : int {

            Local = 0,
            Remote = 1

        }

        /// <summary>
        /// Chooses how a condition array is combined; isInstantActivation reads it for the
        /// activation conditions.
        /// </summary>
        public enum ConditionType : int {

            Any = 0,
            All = 1,

        }

        /// <summary>
        /// Loads up to three effect prefabs and keeps one hidden instance of each. The resource
        /// whose load is in progress is exposed through GetResource.
        /// </summary>
        [System.Serializable]
        public class VisualEffectsInfo : UnityEngine.UI.Windows.ILoadableObject, UnityEngine.UI.Windows.ILoadableResource, UnityEngine.UI.Windows.IResourceReference {

            public MW2.Gameplay.Modules.PlayersModule.PlayersFilter showEffectFor;
            [UnityEngine.UI.Windows.ResourceParameters(UnityEngine.UI.Windows.ResourceBase.ControlType.None)]
            public ResourceAuto mouseCursorEffectResource;
            [UnityEngine.UI.Windows.ResourceParameters(UnityEngine.UI.Windows.ResourceBase.ControlType.None)]
            public ResourceAuto onHilightAllObjectsEffectResource;
            [UnityEngine.UI.Windows.ResourceParameters(UnityEngine.UI.Windows.ResourceBase.ControlType.None)]
            public ResourceAuto onHilightEveryObjectEffectResource;

            [System.NonSerialized]
            private SkillVisualEffect mouseCursorEffectView;
            [System.NonSerialized]
            private SkillVisualEffect onHilightAllObjectsEffectView;
            [System.NonSerialized]
            private SkillVisualEffect onHilightEveryObjectEffectView;

            /// <summary>
            /// Set only while one resource is loading, so that GetResource returns it when
            /// WindowSystemResources.LoadRefCounter is called with this object. It is cleared on
            /// success and on failure.
            /// </summary>
            [System.NonSerialized]
            private ResourceAuto tempResource;

            public SkillVisualEffect mouseCursorEffect {
                get {
                    return mouseCursorEffectResource.GetDirectRef<SkillVisualEffect>();
                }
            }

            public SkillVisualEffect onHilightAllObjectsEffect {
                get {
                    return onHilightAllObjectsEffectResource.GetDirectRef<SkillVisualEffect>();
                }
            }

            public SkillVisualEffect onHilightEveryObjectEffect {
                get {
                    return onHilightEveryObjectEffectResource.GetDirectRef<SkillVisualEffect>();
                }
            }

            /// <summary>
            /// Returns the instance made in OnLoad, or null before loading and after OnUnload.
            /// </summary>
            public SkillVisualEffect GetMouseCursorEffectView() {

                return this.mouseCursorEffectView;
                
            }

            public SkillVisualEffect GetOnHilightAllObjectsEffectView() {

                return this.onHilightAllObjectsEffectView;
                
            }

            public SkillVisualEffect GetOnHilightEveryObjectEffectView() {

                return this.onHilightEveryObjectEffectView;
                
            }

            public ResourceBase GetResource() {

                return this.tempResource;
                
            }

            /// <summary>
            /// Loads the three resources one after another, in argument order: cursor,
            /// highlight-all, highlight-every. resourceIndex counts the items already started, so
            /// in the completion callback 1, 2 and 3 pick the matching view field. This mapping
            /// holds only if the next item starts after c is called, which both callbacks do last.
            /// </summary>
            public void OnLoad(System.Action callback) {

                int resourceIndex = 0;
                ME.Utilities.CallInSequence<ResourceAuto>(callback, true, new System.Action<ResourceAuto, System.Action>((item, c) => {
                    
                    this.tempResource = item;
                    resourceIndex += 1;
                    
                    WindowSystemResources.LoadRefCounter<SkillVisualEffect>(this, asset => {

                        if (resourceIndex == 1) {

                            // Uses Unity's object comparison, so a view that is missing or
                            // destroyed is instantiated again, while a live one is kept and the
                            // loaded asset is not used.
                            if (this.mouseCursorEffectView == false) {

                                this.mouseCursorEffectView = Instantiator.Instantiate(asset, true);
                                // Each view starts hidden, so loading never makes an effect
                                // visible.
                                this.mouseCursorEffectView.gameObject.SetActive(false);
                                
                            }

                        } else if (resourceIndex == 2) {

                            if (this.onHilightAllObjectsEffectView == false) {

                                this.onHilightAllObjectsEffectView = Instantiator.Instantiate(asset, true);
                                this.onHilightAllObjectsEffectView.gameObject.SetActive(false);
                                
                            }

                        } else if (resourceIndex == 3) {

                            if (this.onHilightEveryObjectEffectView == false) {

                                this.onHilightEveryObjectEffectView = Instantiator.Instantiate(asset, true);
                                this.onHilightEveryObjectEffectView.gameObject.SetActive(false);
                                
                            }

                        }
                        
                        this.tempResource = null;
                        if (c != null) c();
                        
                    }, () => {

                        this.tempResource = null;
                        if (c != null) c();
                        
                    }, true);
                    
                }), this.mouseCursorEffectResource, this.onHilightAllObjectsEffectResource, this.onHilightEveryObjectEffectResource);

            }

            /// <summary>
            /// Drops the load references for all three resources but keeps the instantiated views.
            /// </summary>
            public void OnLoadLate() {

                WindowSystemResources.Unload(this, this.mouseCursorEffectResource);
                WindowSystemResources.Unload(this, this.onHilightAllObjectsEffectResource);
                WindowSystemResources.Unload(this, this.onHilightEveryObjectEffectResource);

            }

            /// <summary>
            /// Destroys each view, clears its field so a later OnLoad instantiates it again, and
            /// unloads its resource.
            /// </summary>
            public void OnUnload() {

                Instantiator.Destroy(this.mouseCursorEffectView);
                this.mouseCursorEffectView = null;
                WindowSystemResources.Unload(this, this.mouseCursorEffectResource);

                Instantiator.Destroy(this.onHilightAllObjectsEffectView);
                this.onHilightAllObjectsEffectView = null;
                WindowSystemResources.Unload(this, this.onHilightAllObjectsEffectResource);

                Instantiator.Destroy(this.onHilightEveryObjectEffectView);
                this.onHilightEveryObjectEffectView = null;
                WindowSystemResources.Unload(this, this.onHilightEveryObjectEffectResource);
                
            }

            public void Validate() {
                
            }

        }

        [HeaderAttribute("UpdateCursor")]
        public bool updateMousePosition = true;

        [HeaderAttribute("Execute for")]
        public PlayersFilter executeFilter;

        [HeaderAttribute("Touch control")]
        public TouchActivationControl touchControl;
        
        [HeaderAttribute("Energy spend")]
        public bool isSpendsEnergy;
        public bool isSecondaryActiveElement;
        /// <summary>
        /// Defaults to -1 when not set in the inspector.
        /// </summary>
        public int customEnergySpending = -1;

        [HeaderAttribute("Visual Effects")]
        public SkillDataElement.VisualEffectsInfo[] visualEffects;

        [HeaderAttribute("Activation")]
        public ControlType activationControl;
        public ConditionType activateIf;
        public SkillModifyConditionInfoBase[] activateConditionsInfo;
        [HideInInspector]
        public ResourcesAutoContainer activateConditionsInfoContainer;

        [HeaderAttribute("Deactivation")]
        public ControlType deactivationControl;
        public ConditionType deactivateIf;
        public SkillModifyConditionInfoBase[] deactivateConditionsInfo;
        [HideInInspector]
        public ResourcesAutoContainer deactivateConditionsInfoContainer;

        public SkillFilterBase filter;
        [HeaderAttribute("Filter")]
        public ResourceAuto filterResource;

        [HeaderAttribute("Modificators")]
        public SkillModificatorInfoBase[] modificators;
        [HideInInspector]
        public ResourcesAutoContainer modificatorsContainer;
        
        /// <summary>
        /// With All, every activation condition must be a SkillModificatorConditionInstant; with
        /// Any, one is enough. On an empty array, All gives true and Any gives false. For example,
        /// conditions {instant, timeout} give false under All and true under Any.
        /// </summary>
        public bool isInstantActivation {
            get {
                if (this.activateIf == ConditionType.All) {
                    return this.activateConditionsInfo.All(x => x is SkillModificatorConditionInstant);
                } else {
                    return this.activateConditionsInfo.Any(x => x is SkillModificatorConditionInstant);
                }
            }
        }

        public SkillElement CreateElement() {
            
            return new SkillElement(this);
            
        }

        /// <summary>
        /// Passes the call on to each modificator and skips null entries.
        /// </summary>
        public void PrepareRangeEffectPool() {
            
            for (int i = 0; i < this.modificators.Length; ++i) {

                var mod = this.modificators[i];
                if (mod == null) continue;
                mod.PrepareRangeEffectPool();
                
            }
            
        }

        /// <summary>
        /// Builds the visual-effects step as a closure first, so it can be handed to the
        /// modificator sequence as its completion action. The effects load only after the last
        /// modificator reports back, and callback runs after the last effect.
        /// </summary>
        public void OnLoad(System.Action callback) {

            System.Action onModificatorLoadAction = () => ME.Utilities.CallInSequence<VisualEffectsInfo>(callback, this.visualEffects, (item, c) => {
                    
                item.OnLoad(c);
                
            });
            
            ME.Utilities.CallInSequence<SkillModificatorInfoBase>(onModificatorLoadAction, this.modificators, (modificator, c1) => {
                
                modificator.OnLoad(c1);
                
            });
            
        }

        /// <summary>
        /// Calls OnLoadLate on every visual effect first and then on every modificator, releasing
        /// the load references they hold.
        /// </summary>
        public void OnLoadLate() {
            
            for (int i = 0; i < this.visualEffects.Length; ++i) {
                this.visualEffects[i].OnLoadLate();
            }

            for (int i = 0; i < this.modificators.Length; ++i) {

                var mod = this.modificators[i];
                mod.OnLoadLate();

            }
            
        }

        /// <summary>
        /// Unloads this element's own effects, then each modificator and also each visual effect
        /// listed on that modificator.
        /// </summary>
        public void OnUnload() {
            
            for (int i = 0; i < this.visualEffects.Length; ++i) {
                this.visualEffects[i].OnUnload();
            }

            for (int i = 0; i < this.modificators.Length; ++i) {

                var mod = this.modificators[i];
                mod.OnUnload();
                for (int j = 0; j < mod.visualEffects.Length; ++j) {

                    mod.visualEffects[j].OnUnload();

                }

            }

        }

        /// <summary>
        /// Unlike the other passes over the modificators, this one skips null modificators and
        /// modificators with no visualEffects array.
        /// </summary>
        public void Validate() {
            
            for (int i = 0; i < this.visualEffects.Length; ++i) {
                this.visualEffects[i].Validate();
            }

            for (int i = 0; i < this.modificators.Length; ++i) {

                var mod = this.modificators[i];
                if (mod == null || mod.visualEffects == null) continue;
                for (int j = 0; j < mod.visualEffects.Length; ++j) {

                    mod.visualEffects[j].Validate();

                }

            }

        }

        /// <summary>
        /// Gives -1 when the element spends no energy or has no timeout deactivation condition.
        /// Otherwise it gives the longest timeout; for example, timeouts of 2 and 5 give 5. OfType
        /// also skips null entries.
        /// </summary>
        public float maxDurationByDeactivation {
            get {
                if (this.isSpendsEnergy == false) return -1f;
                var timeouts = this.deactivateConditionsInfo.OfType<SkillModificatorConditionTimeout>();
                if (timeouts.Any() == false) return -1f;
                return timeouts.Max(x => x.time);
            }
        }

    }

}
