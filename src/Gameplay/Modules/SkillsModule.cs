namespace MW2.Gameplay.Modules {

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ME;
    using MW2.Database.EnergySkills;
    using MW2.Database.EnergySkills.Modificators;
    using MW2.Gameplay.Modules.AI;
    using MW2.Gameplay.Modules.Gameplay;
    using MW2.UI.Gameplay.Gameplay;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using EnergySkillItem = MW2.Database.EnergySkills.SkillItem;

    /// <summary>
    /// Registry and driver of the energy skills. Every player gets the skill items of its hero's
    /// slots at load, and more items can be added at run time (skills started by buildings, map
    /// events or other skills). Skill items, skill elements and modificators are registered here
    /// under unique ids, which their battle-state values refer to. The module also keeps what the
    /// tutorials and the bots read about the last skills used.
    /// </summary>
    [Serializable]
    public class SkillsModule : ModuleBase {

        /// <summary>
        /// The skill items of one player: the hero's slots first, then items added at run time.
        /// </summary>
        public class SkillItem {

            public readonly List<EnergySkillItem> skillItems = new List<EnergySkillItem>();

        }

        /// <summary>
        /// A spending use of a skill slot by a local human in a real match.
        /// </summary>
        public class UsedSkillData {

            public Player owner;
            public int slotIndex;
            public long tick;

        }

        public class LastUsedSkill {

            public SkillData skillData;
            public int elementIndex;
            public long tick;

        }

        [NonSerialized] public readonly SimpleDictionary<Player, SkillItem> items = new SimpleDictionary<Player, SkillItem>();
        [NonSerialized] public readonly List<UsedSkillData> usedSkillData = new List<UsedSkillData>();
        [NonSerialized] public readonly SimpleDictionary<Player, LastUsedSkill> lastUsedSkills = new SimpleDictionary<Player, LastUsedSkill>();

        /// <summary>
        /// Every skill item by its index in the battle state's skills.
        /// </summary>
        [NonSerialized] private readonly List<EnergySkillItem> allItems = new List<EnergySkillItem>();
        [NonSerialized] private readonly Dictionary<int, EnergySkillItem> skillItemsById = new Dictionary<int, EnergySkillItem>();
        [NonSerialized] private readonly Dictionary<int, SkillElement> skillElements = new Dictionary<int, SkillElement>();
        [NonSerialized] private readonly Dictionary<int, ModificatorBase> modificators = new Dictionary<int, ModificatorBase>();
        [NonSerialized] private readonly List<int> lastAffectedBuildings = new List<int>();
        private int lastSkillItemId;
        private int lastSkillElementId;
        private int lastModificatorId;

        public SkillsModule(Battle battle, GameplayComponent root) : base(battle, root) {
        }

        public override ModuleGroup group => ModuleGroup.Gameplay;

        /// <summary>
        /// Units touched by the last skill use (tutorial checks).
        /// </summary>
        public int lastAffectedUnitsCount { get; private set; }

        /// <summary>
        /// Bot type and element id of the last energy-spending activation, and the bot type of the
        /// last deactivation.
        /// </summary>
        public AISkillAssistant.SkillType lastUsedSkillType { get; private set; }
        public int lastUsedSkillElementId { get; private set; } = -1;
        public AISkillAssistant.SkillType lastDeactivatedSkillType { get; private set; }

        /// <summary>
        /// The players' heroes have loaded their skills by now (the players module loads first).
        /// </summary>
        public override void OnLoadBegin(Action callback) {

            var players = this.battle.players.allPlayers;
            for (int i = 0; i < players.Length; ++i) {

                var player = players[i];
                this.GetOrAddEntry(player);
                if (player.heroInfo == null) continue;

                var slots = player.heroInfo.skills;
                for (int slot = 0; slot < slots.Length; ++slot) {

                    var skillData = slots[slot] == null ? null : slots[slot].GetSkill();
                    if (skillData == null) continue;
                    this.CreateItem(player, skillData, slot);

                }

            }

            base.OnLoadBegin(callback);

        }

        public override void AdvanceTick(float deltaTime) {

            base.AdvanceTick(deltaTime);

            for (int i = 0; i < this.allItems.Count; ++i) {

                if (this.allItems[i].skillData == null) continue;
                this.allItems[i].AdvanceTick(deltaTime);

            }

        }

        public override void Update(float deltaTime) {

            base.Update(deltaTime);

            for (int i = 0; i < this.allItems.Count; ++i) {

                if (this.allItems[i].skillData == null) continue;
                this.allItems[i].Update(deltaTime);

            }

        }

        public override void OnRestart() {

            base.OnRestart();

            for (int i = 0; i < this.allItems.Count; ++i) {

                this.allItems[i].OnRestart();

            }

        }

        public override void OnUnload(Action callback) {

            for (int i = 0; i < this.allItems.Count; ++i) {

                this.allItems[i].OnUnload();

            }

            this.allItems.Clear();
            this.items.Clear();
            this.skillItemsById.Clear();
            this.skillElements.Clear();
            this.modificators.Clear();
            this.usedSkillData.Clear();
            this.lastUsedSkills.Clear();
            this.lastAffectedBuildings.Clear();

            base.OnUnload(callback);

        }

        #region Lookups
        /// <summary>
        /// The player's item of the skill; a hero slot comes before items added later.
        /// </summary>
        public EnergySkillItem FindItem(Player player, long skillId) {

            if (player == null || this.items.TryGetValue(player, out var entry) == false) return null;
            return entry.skillItems.FirstOrDefault(x => x.skillData != null && x.skillData.id == skillId);

        }

        public EnergySkillItem FindItemBySlotIndex(Player player, int slotIndex) {

            if (player == null || this.items.TryGetValue(player, out var entry) == false) return null;
            return entry.skillItems.FirstOrDefault(x => x.slotIndex == slotIndex);

        }

        /// <summary>
        /// The skill data in use in this battle with the id, or null.
        /// </summary>
        public SkillData GetInfo(long skillId) {

            var item = this.allItems.FirstOrDefault(x => x.skillData != null && x.skillData.id == skillId);
            return item == null ? null : item.skillData;

        }

        public EnergySkillItem GetSkillItem(int uniqueId) {

            return this.skillItemsById.TryGetValue(uniqueId, out var item) == true ? item : null;

        }

        public SkillElement GetSkillElement(int uniqueId) {

            return this.skillElements.TryGetValue(uniqueId, out var element) == true ? element : null;

        }

        public ModificatorBase GetModificator(int uniqueId) {

            return this.modificators.TryGetValue(uniqueId, out var modificator) == true ? modificator : null;

        }

        /// <summary>
        /// True while one of the player's skills waits for its target.
        /// </summary>
        public bool HasAwaitingSkill(Player player) {

            if (player == null || this.items.TryGetValue(player, out var entry) == false) return false;
            return entry.skillItems.Any(x => x.skillData != null && x.isAwaitingForActivation == true);

        }
        #endregion

        #region Registry
        public int RegisterSkillItem(EnergySkillItem item) {

            var id = ++this.lastSkillItemId;
            this.skillItemsById[id] = item;
            return id;

        }

        /// <summary>
        /// An element that already has an id (restored from the state) keeps it.
        /// </summary>
        public int RegisterSkillElement(SkillElement element) {

            var id = element.uniqueId >= 0 ? element.uniqueId : ++this.lastSkillElementId;
            this.skillElements[id] = element;
            return id;

        }

        public void UnregisterSkillElement(int uniqueId) {

            this.skillElements.Remove(uniqueId);

        }

        /// <summary>
        /// A modificator that already has an id (a restored clone) keeps it.
        /// </summary>
        public int RegisterModificator(ModificatorBase modificator) {

            var id = modificator.uniqueId >= 0 ? modificator.uniqueId : ++this.lastModificatorId;
            this.modificators[id] = modificator;
            return id;

        }

        public void UnregisterModificator(int uniqueId) {

            this.modificators.Remove(uniqueId);

        }
        #endregion

        #region Control
        /// <summary>
        /// An extra skill item for the player, outside the hero's slots (slotIndex -1 for none).
        /// </summary>
        public EnergySkillItem AddCustomSkill(Player owner, SkillData skillData, int slotIndex) {

            if (owner == null || skillData == null) return null;
            return this.CreateItem(owner, skillData, slotIndex);

        }

        /// <summary>
        /// Starts the skill's energy-spending elements for the player at the position, as a map
        /// event or another skill does, free of energy and of the player's own cooldowns. The
        /// started elements are added to activatedElements when it is given.
        /// </summary>
        public void StartSkillForPlayer(Player player, Vector2 position, SkillData skillData, List<SkillElement> activatedElements = null) {

            if (player == null || skillData == null) return;

            var entry = this.GetOrAddEntry(player);
            var item = entry.skillItems.FirstOrDefault(x => x.slotIndex < 0 && x.skillData != null && x.skillData.id == skillData.id) ?? this.CreateItem(player, skillData, -1);

            var energy = player.skillEnergy;
            for (int i = 0; i < skillData.items.Length; ++i) {

                var itemData = skillData.items[i];
                if (itemData.isSpendsEnergy == false) continue;

                var element = itemData.CreateElement();
                item.elements.Add(element);
                element.Init(item, i);
                element.OnActivate(position);
                if (activatedElements != null) activatedElements.Add(element);

            }

            item.values.elementValues = item.elements.Select(x => x.values).ToList();
            item.cooldown = 0f;
            player.skillEnergy = energy;

        }

        /// <summary>
        /// Cancels the player's skills but the given one; true when any was cancelled.
        /// wasCanceled tells that the cancel already comes over the network, so no RPC is sent.
        /// </summary>
        public bool CancelAll(Player player, EnergySkillItem except = null, bool wasCanceled = true) {

            if (player == null || this.items.TryGetValue(player, out var entry) == false) return false;

            var result = false;
            var skillItems = entry.skillItems.ToList();
            for (int i = 0; i < skillItems.Count; ++i) {

                var item = skillItems[i];
                if (item == except || item.skillData == null) continue;
                result |= item.Cancel(wasCanceled);

            }

            return result;

        }

        /// <summary>
        /// The point changed hands: its modificators that the point can end are ended.
        /// </summary>
        public void StopModificators(PointInfo point) {

            var list = new List<PointsModificatorBase>();
            point.GetModificators(list, x => x.canBeDestroyedByPoint == true);
            for (int i = 0; i < list.Count; ++i) {

                list[i].DeactivateByPoint(point);

            }

        }

        public void ModifyCooldown(Player player, Func<float, float> modify) {

            if (player == null || this.items.TryGetValue(player, out var entry) == false) return;

            for (int i = 0; i < entry.skillItems.Count; ++i) {

                var item = entry.skillItems[i];
                item.cooldown = modify(item.cooldown);

            }

        }

        public void OnDragEnd(Player player) {

            this.ForEachItem(player, x => x.OnDragEnd());

        }

        public void OnMouseMove(Player player, Vector2 position) {

            this.ForEachItem(player, x => x.OnMouseMove(position));

        }

        /// <summary>
        /// True when one of the player's skills took the press.
        /// </summary>
        public bool OnPointerDown(Player player, Vector2 position, PointerEventData.InputButton button) {

            var result = false;
            this.ForEachItem(player, x => result |= x.OnMouseDown(position, button));
            return result;

        }
        #endregion

        #region Usage records
        /// <summary>
        /// Lets the other modificators react to a modificator taking effect.
        /// </summary>
        public void OnModificatorUsed(ModificatorBase modificator) {

            var others = this.modificators.Values.ToList();
            for (int i = 0; i < others.Count; ++i) {

                if (others[i] == modificator) continue;
                others[i].OnAnotherModificatorUsed(modificator);

            }

        }

        public void ClearAffectedCount() {

            this.lastAffectedUnitsCount = 0;
            this.lastAffectedBuildings.Clear();

        }

        public void AddAffectedUnitsCount(int count = 1) {

            this.lastAffectedUnitsCount += count;

        }

        public void AddAffectedBuilding(int pointIndex) {

            if (this.lastAffectedBuildings.Contains(pointIndex) == false) this.lastAffectedBuildings.Add(pointIndex);

        }

        /// <summary>
        /// Indices of the points touched by the last skill use.
        /// </summary>
        public List<int> GetLastAffectedBuildings() {

            return this.lastAffectedBuildings;

        }

        public void AddUsedSkillData(UsedSkillData data) {

            this.usedSkillData.Add(data);

        }

        public void SetLastUsedSkill(AISkillAssistant.SkillType skillType, int skillElementId) {

            this.lastUsedSkillType = skillType;
            this.lastUsedSkillElementId = skillElementId;

        }

        public void SetLastDeactivatedSkill(AISkillAssistant.SkillType skillType) {

            this.lastDeactivatedSkillType = skillType;

        }

        /// <summary>
        /// The player's last skill that took effect, with the element index and tick.
        /// </summary>
        public void RegisterLastUsedSkill(Player owner, SkillData skillData, int elementIndex) {

            if (owner == null) return;

            this.lastUsedSkills[owner] = new LastUsedSkill {
                skillData = skillData,
                elementIndex = elementIndex,
                tick = this.battle.GetTick()
            };

        }
        #endregion

        private SkillItem GetOrAddEntry(Player player) {

            if (this.items.TryGetValue(player, out var entry) == false) {

                entry = new SkillItem();
                this.items.Add(player, entry);

            }

            return entry;

        }

        private void ForEachItem(Player player, Action<EnergySkillItem> action) {

            if (player == null || this.items.TryGetValue(player, out var entry) == false) return;

            var skillItems = entry.skillItems.ToList();
            for (int i = 0; i < skillItems.Count; ++i) {

                if (skillItems[i].skillData == null) continue;
                action(skillItems[i]);

            }

        }

        /// <summary>
        /// The item's values live in the battle state's skills at its index.
        /// </summary>
        private EnergySkillItem CreateItem(Player player, SkillData skillData, int slotIndex) {

            var index = this.allItems.Count;
            var item = skillData.Create(this, player, index, slotIndex);
            this.allItems.Add(item);
            this.GetOrAddEntry(player).skillItems.Add(item);
            return item;

        }

    }

}
