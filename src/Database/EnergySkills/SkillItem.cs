/*
 * Runtime instance of a SkillData in one player's slot. Its state (skill data, owner index,
 * cooldown, mouse position and element snapshots) lives in a Values record. That record is fetched
 * by index from Battle.current.currentState.skills on every access, and RestoreState rebuilds live
 * SkillElement objects from its snapshots. Activate and Toggle check the cooldown and hand off to
 * owner.ActivateSkill; OnActivate and ActivateAt create one element per allowed item, and
 * ActivateElement and ActivateEnergySpendElements activate single items at a position. AdvanceTick
 * ticks elements, drops finished ones and counts the cooldown down. Each change to the element
 * list re-copies the elements' values into values.elementValues.
 */
using ME;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MW2.Database.EnergySkills {

    using System.Collections.Generic;
    using System.Linq;
    using Extensions;
    using Gameplay;
    using Gameplay.Modules;
    using Gameplay.Modules.AI;
    using Gameplay.Modules.Gameplay;
    using Gameplay.Modules.VisualEffects;
    using MW2.Database.Skills;

    public class SkillItem {

        /// <summary>
        /// Cache of the player looked up from values.ownerIdx by the owner getter.
        /// </summary>
        public Player _owner;
        public readonly int index;
        public int slotIndex;
        /// <summary>
        /// Live elements; values.elementValues mirrors their values and is reassigned after every
        /// add or removal.
        /// </summary>
        public List<SkillElement> elements = new List<SkillElement>();

        /// <summary>
        /// Snapshot of one skill item's state stored in the battle state.
        /// </summary>
        public class Values : ValuesBase {
            
            public int index;
            public float cooldown;
            public int uniqueId;
            public int ownerIdx;
            public Vector2 mousePosition;
            public SkillData skillData;

            private List<SkillElement.Values> _elementValues = new List<SkillElement.Values>();

            public List<SkillElement.Values> elementValues {
                get {
                    return _elementValues;
                }
                set {
                    this._elementValues = value;
                }
            }

            /// <summary>
            /// Deep copy: each element record gets a new SkillElement.Values, so the copy shares no
            /// element records with the source, while skillData is copied by reference.
            /// </summary>
            public void CopyFrom(SkillItem.Values values)
            {
                this.index = values.index;
                this.uniqueId = values.uniqueId;
                this.cooldown = values.cooldown;
                this.ownerIdx = values.ownerIdx;
                this.mousePosition = values.mousePosition;
                this.skillData = values.skillData;
                
                this.elementValues.Clear();
                for (int i = 0; i < values.elementValues.Count; ++i)
                {
                    var val = new SkillElement.Values();
                    val.CopyFrom(values.elementValues[i]);
                    this.elementValues.Add(val);
                }
            }

        }
        
        public SkillItem(SkillsModule module, Player owner, SkillData skillData, int index, int slotIndex) {
            
            // index must be set first, because every later setter writes through values, which is
            // looked up by index.
            this.index = index;
            this.slotIndex = slotIndex;
            this.owner = owner;
            this.skillData = skillData;
            this.values.index = index;

            // The id returned by registration is stored in the state record, not on this object.
            this.uniqueId = Battle.current.skills.RegisterSkillItem(this);

            WeakReferenceInfo.Register(this);
            
        }

        /// <summary>
        /// Looked up anew on every access, so after the battle's current state is swapped every
        /// property reads the new record.
        /// </summary>
        public Values values {
            get {
                var state = Battle.current.currentState.skills;
                var skill = state.Get(this.index);
                return skill.energyValues;
            }
        }

        public SkillData skillData {

            get {
                return this.values.skillData;
            }

            set {
                this.values.skillData = value;
            }

        }

        public int uniqueId {

            get {
                return this.values.uniqueId;
            }

            private set {
                this.values.uniqueId = value;
            }

		}

		/// <summary>
		/// ownerIdx −1 means no owner. An index with no matching player is reset to −1, so later
		/// reads return null without searching again.
		/// </summary>
		public Player owner {

            get {
                if (this.values.ownerIdx == -1) return null;
                if (this._owner != null) return this._owner;
                this._owner = Battle.current.players.players.FirstOrDefault(x => x.index == this.values.ownerIdx);
                if (this._owner == null)
                {
	                this.values.ownerIdx = -1;
                }
                return this._owner;
            }

            private set {
                this.values.ownerIdx = value != null ? value.index : -1;
                this._owner = value;
            }

        }

        public Vector2 mousePosition {

            get {
                return this.values.mousePosition;
            }

            private set {
                this.values.mousePosition = value;
            }

        }

        public float cooldown {
            get { return this.values.cooldown; }
            set { this.values.cooldown = value; }
        }

        /// <summary>
        /// Example: cachedCooldown 10 and remaining cooldown 2.5 give 0.75; a cooldown of 0 or less
        /// always reports 1.
        /// </summary>
        public float cooldownProgress {
            get {
                if (this.skillData.cachedCooldown <= 0f) return 1f;
                return 1f - (this.cooldown / this.skillData.cachedCooldown);
            }
        }

        /// <summary>
        /// Sets the owner's shared special cooldown, which SkillData.GetReadyValue turns into the
        /// ready ratio.
        /// </summary>
        public void ResetSpecialCooldown() {

            if (this.skillData.isSpecial == false) return;
            this.owner.specialSkillCooldown = this.skillData.cachedCooldown;

        }

        /// <summary>
        /// Elements are ticked before cleanup, so an element that completes this tick is removed in
        /// the same tick. Then the cooldown drops by deltaTime times the owner's coefficient;
        /// example: 0.1 × 2 = 0.2. It may end below zero and stops once it reaches zero or less.
        /// </summary>
        public void AdvanceTick(float deltaTime) {

            bool toUnregister = false;
            for (int i = 0; i < this.elements.Count; ++i) {
                var element = this.elements[i];
                element.AdvanceTick(deltaTime);
                toUnregister |= element.isComplete;
            }

            if (toUnregister == true) {
                this.UnregisterElements();
            }
            
            if (this.cooldown <= 0f) return;
            this.cooldown -= deltaTime * this.owner.skillCooldownCoefficient;

        }

        public void Update(float deltaTime) {

            for (int i = 0; i < this.elements.Count; ++i) {
                var element = this.elements[i];
                element.Update(deltaTime);
            }
            
        }
        
        public void Activate() {
            this.Activate(false);
        }

        /// <summary>
        /// Only checks cooldown and data; creating the elements is left to owner.ActivateSkill.
        /// </summary>
        public void Activate(bool byTouch) {
            
            if (this.cooldown > 0) return;
            if (this.skillData == null) return;
            
            this.owner.ActivateSkill(this, byTouch);
            
        }

        public void ResetCooldown() {
            this.cooldown = this.skillData.cachedCooldown;
        }

        /// <summary>
        /// Creates elements only for a local non-bot owner, outside replay mode and for an allowed
        /// slot; onSkillUsed is raised before the elements exist.
        /// </summary>
        public void OnActivate(bool byTouch) {

            if (this.owner.isLocalNotBot == false) return;
            if (Battle.current.HasMode(Battle.Mode.Replay) == true) return;

            if (this.owner.IsSkillAllowed(this.slotIndex) == false) return;
            
            var battle = Battle.current;
            
            Battle.current.gameplay.onSkillUsed.Invoke(this.owner, this);

            var players = battle.players;

            for (int i = 0; i < this.skillData.items.Length; ++i) {

                var itemData = this.skillData.items[i];
                
                // Items whose executeFilter relation check against the owner fails by
                // LocalPlayersAll's test are skipped.
                if (players.LocalPlayersAll(x => players.CompareMyRelations(x, this.owner, itemData.executeFilter) == false)) continue;
				
                var element = itemData.CreateElement();
                element.isActivatedByTouch = byTouch;
                this.elements.Add(element);
                // Passing i makes element.index equal the item's position in skillData.items,
                // which ActivateElement and OnDeactivateElement search by.
                element.Init(this, i);
			}
			
			// Re-copies the snapshot list so the battle state matches the new elements.
			this.values.elementValues = this.elements.Select(x => x.values).ToList();

        }

        /// <summary>
        /// True when any element is activated and is neither energy-spending nor a secondary active
        /// element; Toggle uses this to choose cancelling over activating.
        /// </summary>
        public bool isAwaitingForActivation {

            get {

                if (this.elements == null || this.elements.Count == 0) return false;
                var condition = this.elements.Where(x => x.isActivated == true && (x.element.isSpendsEnergy == false && x.element.isSecondaryActiveElement == false));
                if (condition.Any() == false) return false;
                return true;

            }

        }

        public void Toggle() {
            this.Toggle(false);
        }

        public void Toggle(bool byTouch) {

            if (this.isAwaitingForActivation == true) {
                this.Cancel();
            } else {
                this.Activate(byTouch);
            }

        }
        
        /// <summary>
        /// Unlike OnActivate, there is no local-player, replay or cooldown check. onlySpend limits
        /// creation to energy-spending items, and each element is bound to the given modifiable
        /// through InitAt.
        /// </summary>
        public void ActivateAt(IModifiable modifiable, bool onlySpend = false) {

            var battle = Battle.current;
            var players = battle.players;
            
            Battle.current.gameplay.onSkillUsed.Invoke(this.owner, this);

            for (int i = 0; i < this.skillData.items.Length; ++i) {

                var itemData = this.skillData.items[i];
                if (onlySpend == true && itemData.isSpendsEnergy == false) continue;
                
                if (players.LocalPlayersAll(x => players.CompareMyRelations(x, this.owner, itemData.executeFilter) == false)) continue;
				
                var element = itemData.CreateElement();
                this.elements.Add(element);
                element.InitAt(this, i, modifiable);
				
			}
			
			this.values.elementValues = this.elements.Select(x => x.values).ToList();

		}

        /// <summary>
        /// Tries every energy-spending item at the position and returns true if at least one
        /// activated; the optional list is cleared first and then filled with those elements.
        /// </summary>
        public bool ActivateEnergySpendElements(Vector2 position, List<SkillElement> activatedElements = null) {

            var toReturn = false;
            
            if (activatedElements != null) activatedElements.Clear();
            
            for (int i = 0; i < this.skillData.items.Length; ++i) {

                var itemData = this.skillData.items[i];
                if (itemData.isSpendsEnergy == false) continue;

                var activatedElement = this.ActivateElement(i, position);
                if (activatedElement == null) continue;
                if (activatedElements != null) activatedElements.Add(activatedElement);
                toReturn = true;

            }

            return toReturn;

        }

        /// <summary>
        /// A neutral owner can always activate. Others need no cooldown and energy at least equal
        /// to the cost; example: cost 5 and energy 5 passes.
        /// </summary>
        public bool CanBeActivated() {

            if (this.owner == Battle.current.players.neutral) return true;
            
            if (this.cooldown > 0f) return false;

            var energy = this.owner.skillEnergy;
            return !(energy < this.skillData.energy);

        }

        /// <summary>
        /// Reuses the first existing element for this item that is not yet activated; only if none
        /// exists is a new element created, initialised and activated.
        /// </summary>
        public SkillElement ActivateElement(int elementIndex, Vector2 position) {

            if (this.CanBeActivated() == false) {

                return null;

            }
            
            if (elementIndex < 0 || elementIndex >= this.skillData.items.Length) {
                
                return null;
                
            }
            
            if (this.elements == null) {

                this.elements = new List<SkillElement>();

            }
            
            for (int i = 0; i < this.elements.Count; ++i) {

                var element = this.elements[i];
                if (element.index != elementIndex) continue;
                if (element.isActivated == true) continue;
                element.OnActivate(position);
                
                this.values.elementValues = this.elements.Select(x => x.values).ToList();
                
                return element;

            }

            var itemData = this.skillData.items[elementIndex];
            var newElement = itemData.CreateElement();
            this.elements.Add(newElement);
            newElement.Init(this, elementIndex);
            newElement.OnActivate(position);
			
            this.values.elementValues = this.elements.Select(x => x.values).ToList();
			
            return newElement;

        }

        /// <summary>
        /// Goes through owner.CancelSkill only when some element can be cancelled; the return value
        /// says whether that happened.
        /// </summary>
        public bool Cancel(bool withoutRpc = false) {

            var toReturn = false;
            for (int i = 0; i < this.elements.Count; ++i) {

                var element = this.elements[i];
                toReturn |= element.canBeCancelled;

            }

            if (toReturn == true) {
                
                this.owner.CancelSkill(this, withoutRpc);
                
            }

            return toReturn;

        }

        /// <summary>
        /// Hides the cursor icon, cancels every element and then removes them; nothing happens for
        /// remote or bot owners.
        /// </summary>
        public void OnCancel() {

            if (this.owner.isLocalNotBot == false) return;

            SkillElement.OnHideCursorIcon();

            for (int i = 0; i < this.elements.Count; ++i) {

                var element = this.elements[i];
                element.Cancel();

            }

            this.UnregisterElements();

        }

        /// <summary>
        /// Deactivates every element, then clears out those now complete or cancelled.
        /// </summary>
        public void DeactivateAllElements() {

            for (int i = 0; i < this.elements.Count; i++) {
                var element = this.elements[i];
                element.OnDeactivate();
            }

            this.UnregisterElements();

        }

        /// <summary>
        /// Deactivates all elements of the item index; cleanup runs only if at least one matched,
        /// and an out-of-range index does nothing.
        /// </summary>
        public void OnDeactivateElement(int index) {
            
            if (index < 0 || index >= this.skillData.items.Length) return;
            var result = false;
            for (int i = 0; i < this.elements.Count; ++i) {

                var element = this.elements[i];
                if (element.index != index) continue;
                element.OnDeactivate();
                result = true;

            }

            if (result == false) return;
            this.UnregisterElements();

        }

        /// <summary>
        /// Only complete elements are unregistered from the skills module, but elements that are
        /// complete or cancelled are all removed from the list.
        /// </summary>
        private void UnregisterElements() {

            {

                for (int i = 0; i < this.elements.Count; ++i) {
                    var element = this.elements[i];
                    if (element.isComplete == false) continue;
                    Battle.current.skills.UnregisterSkillElement(element.uniqueId);
                }
                
                this.elements.RemoveAll(x => x.isComplete == true || x.isCancelled == true);
                
                this.values.elementValues = this.elements.Select(x => x.values).ToList();
				
            }

        }

        public void OnMouseMove(Vector2 position) {
            
            // Stored in the state record before the elements are notified.
            this.mousePosition = position;

            for (int i = 0; i < this.elements.Count; ++i) {
                
                var element = this.elements[i];
                if (element.isCancelled || element.isComplete) continue;
                this.elements[i].OnMouseMove();
                
            }
            
        }

        public bool OnMouseDown(Vector2 position, PointerEventData.InputButton button) {

            var result = false;
            this.mousePosition = position;
            // Iterates over a copy, so handlers that add or remove elements do not disturb the
            // loop.
            var elements = this.elements.ToList();
            for (int i = 0; i < elements.Count; ++i) {
                
                result |= elements[i].OnMouseDown(button);
                
            }

            return result;

        }

        /// <summary>
        /// Unregisters the current elements and then recreates one element per snapshot in
        /// values.elementValues, each built from its own element data.
        /// </summary>
        public void RestoreState(Values energyValues) {
            for (var index = 0; index < this.elements.Count; ++index) {
                var element = this.elements[index];
                element.Unregister();
            }

            this.elements.Clear();
            for (int i = 0; i < this.values.elementValues.Count; ++i) {
                var valueElement = this.values.elementValues[i];
                var element = valueElement.element.CreateElement();
                element.Init(valueElement);
                this.elements.Add(element);
            }
        }

        public void OnRestart() {
            this.DeactivateAllElements();
        }

        /// <summary>
        /// Elements are unloaded before skillData, uniqueId and owner are cleared, since those
        /// setters write into the state record.
        /// </summary>
        public void OnUnload() {
            for (int i = 0; i < this.elements.Count; ++i) {
                this.elements[i].OnUnload();
            }
            this.skillData = null;
            this.uniqueId = -1;
            this.owner = null;
            this.elements.Clear();
        }

        public void OnDragEnd() {

            for (int i = 0; i < this.elements.Count; ++i) {

                var element = this.elements[i];
                if (element.isCancelled || element.isComplete) continue;
                this.elements[i].OnDragEnd();

            }

        }

    }

}
