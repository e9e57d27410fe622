/*
 * Moves skill elements spawned for the neutral player along spline paths from map data. One
 * AutoSkill drives either a single spline, which can emit again on a timer, or a multi-spline
 * skill, which emits once and chains its elements from spline to spline through generated transfer
 * splines. AdvanceTick first runs the emission timer and then moves every tracked element,
 * dropping those that leave their spline's distance range. All mutable state lives in the nested
 * Value objects, so a copied Value can be put back through the parameterless constructor plus
 * RestoreState.
 */
using MW2.Database.Map;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MW2.Gameplay.Modules.Environment {
    public class AutoSkill {
        public AutoSkill() {}

        /// <summary>
        /// Builds a multi-spline skill from the multiSplineSkills entry at multiSplineSkillIdx. It
        /// must run Init last, because Init reads the skill infos and splines set above and may
        /// emit at once.
        /// </summary>
        public AutoSkill(Module module, AutoSkills autoSkills, int multiSplineSkillIdx) {
            this.autoSkills = autoSkills;
            splineTransfers = new Dictionary<int, Dictionary<int, SkillsSpline>>();

            multiSplineSkillInfo = autoSkills.multiSplineSkills[multiSplineSkillIdx];
            // The array has one slot per entry of order. Slot i is built from
            // autoSkills.skillSplines[i], so currentSplineIndex addresses both this array and
            // autoSkills.skillSplines.
            skillsSplines = new SkillsSpline[multiSplineSkillInfo.order.Count];
            multipleSkillIndex = multiSplineSkillIdx;

            // инициализируем сплайны, для перемещения по ним зерген
            for(int i = 0; i < skillsSplines.Length; i++) {
                var splineInfo = autoSkills.skillSplines[i];
                var spline = new SkillsSpline();
                spline.SetPoints(splineInfo.points.ToArray(), splineInfo.loop);

                skillsSplines[i] = spline;
            }

            Init(module);
        }

        /// <summary>
        /// Builds a single-spline skill. skillsSplines holds that one spline at index 0, which is
        /// the index CreateSkill gives each element of this kind.
        /// </summary>
        public AutoSkill(Module module, AutoSkills.SkillSpline skillSplineInfo) {
            this.skillSplineInfo = skillSplineInfo;

            // инициализируем сплайн, для перемещения по нему зерген
            var spline = new SkillsSpline();
            spline.SetPoints(skillSplineInfo.points.ToArray(), skillSplineInfo.loop);
            skillsSplines = new[] { spline };

            Init(module);
        }

        /// <summary>
        /// Holds every piece of mutable state, which the private properties below read and write.
        /// Replacing this object, as MapAutoSkills.RestoreState does, swaps the whole state at
        /// once.
        /// </summary>
        public Value values = new Value();

        /// <summary>
        /// Runtime wrappers for the moving elements. Each entry's values object is also in
        /// values.activeSkills, and both lists are kept in the same order.
        /// </summary>
        private readonly List<RallySkill> activeSkills = new List<RallySkill>();
        /// <summary>
        /// Reused buffer that StartSkillForPlayer fills with spawned elements. It is cleared before
        /// and after each use so no element carries over into the next call.
        /// </summary>
        private readonly List<Database.EnergySkills.SkillElement> tempList = new List<Database.EnergySkills.SkillElement>();

        //======================================

        #region Свойства

        private AutoSkills.SkillSpline skillSplineInfo {
            get { return values.skillSplineInfo; }
            set { values.skillSplineInfo = value; }
        }

        private AutoSkills.MultiSplineSkill multiSplineSkillInfo {
            get { return values.multiSplineSkillInfo; }
            set { values.multiSplineSkillInfo = value; }
        }
        private SkillsSpline[] skillsSplines {
            get { return values.skillsSplines; }
            set { values.skillsSplines = value; }
        }
        private Database.EnergySkills.SkillData skillData {
            get { return values.skillData; }
            set { values.skillData = value; }
        }
        private float createSkillTimer {
            get { return values.createSkillTimer; }
            set { values.createSkillTimer = value; }
        }
        private int multipleSkillIndex {
            get { return values.multipleSkillIndex; }
            set { values.multipleSkillIndex = value; }
        }

        private AutoSkills autoSkills {
            get { return values.autoSkills; }
            set { values.autoSkills = value; }
        }

        private Dictionary<int, Dictionary<int, SkillsSpline>> splineTransfers {
            get { return values.splineTransfers; }
            set { values.splineTransfers = value; }
        }

        /// <summary>
        /// Returns the spline that joins the end of spline fromIdx to the start of spline toIdx,
        /// and caches it in splineTransfers by from and then to index. The target spline needs at
        /// least two points, and so does a non-looping source spline, or GetRange throws.
        /// </summary>
        private SkillsSpline GetTransferSpline(int fromIdx, int toIdx) {
            Dictionary<int, SkillsSpline> toSplines = null;
            SkillsSpline transferSpline = null;

            if(splineTransfers.TryGetValue(fromIdx, out toSplines) && toSplines.TryGetValue(toIdx, out transferSpline))
                return transferSpline;

            var from = autoSkills.skillSplines[fromIdx];
            var to = autoSkills.skillSplines[toIdx];

            var fromPoints = from.points;
            var toPoints = to.points;

            //берём точки от конца первого сплайна и от начала второго
            var fromPointsRange = from.loop ? new List<Vector2>(new Vector2[] { fromPoints[fromPoints.Count - 1], fromPoints[0] })
                : fromPoints.GetRange(fromPoints.Count - 2, 2);
            var toPointsRange = toPoints.GetRange(0, 2);

            //соединяем эти точки; получаем готовый сплайн перехода
            var transferSplinePoints = new List<Vector2>();
            transferSplinePoints.AddRange(fromPointsRange);
            transferSplinePoints.AddRange(toPointsRange);

            // The four points are the source's end pair followed by the target's start pair.
            // Cutting one point from each end keeps only the middle stretch between the two
            // splines.
            transferSpline = new SkillsSpline();
            transferSpline.SetPoints(transferSplinePoints.ToArray(), false);
            transferSpline.CutOneHeadPoint(); //отрезаем первую точку - начало edge сплайна
            transferSpline.CutOneTailPoint(); //отрезаем последнюю точку - конец edge сплайна

            // toSplines is null only when fromIdx has no entry yet. If the outer lookup found a
            // dictionary but the inner one missed, that dictionary is reused.
            if(toSplines == null) {
                toSplines = new Dictionary<int, SkillsSpline>();
                splineTransfers[fromIdx] = toSplines;
            }

            toSplines[toIdx] = transferSpline;

            return transferSpline;
        }

        #endregion

        //======================================

        private void Init(Module module) {
            // Exactly one of the two infos is set, according to the constructor used, and it
            // decides which skill type is looked up in the map's skill pairs.
            var skillType = multiSplineSkillInfo == null ? skillSplineInfo.skillType : multiSplineSkillInfo.skillType;

            //получаем скилл по типу
            var skillPair = module.mapEnvironment.skillPairs.FirstOrDefault(x => x.skillType == skillType);
            if(skillPair != null)
                skillData = skillPair.skillData;

            // инициализируем пул визуалов для дистанции
            if(skillData != null)
                skillData.PrepareRangeEffectPool();

            // создаём первую зергену
            if(skillSplineInfo != null) {
                // Uses a positive firstEmissionCooldown, otherwise emitPeriod. With a cooldown of
                // 0 and a period of 3, the first emission comes after 3 seconds. A multi-spline
                // skill starts at 0, so it emits right here.
                createSkillTimer = skillSplineInfo.firstEmissionCooldown > 0f ? skillSplineInfo.firstEmissionCooldown : skillSplineInfo.emitPeriod;
            } else
                createSkillTimer = 0f;

            // When both values are 0, the skill emits once here, and UpdateCreateSkillTimer never
            // emits again because it needs a positive emitPeriod.
            if(createSkillTimer <= 0f)
                CreateSkill();
        }

        /// <summary>
        /// Deactivates the tracked elements and clears the runtime list and the saved list
        /// together.
        /// </summary>
        public void Remove() {
            //выключаем все зергены
            for(int i = 0; i < activeSkills.Count; i++)
                activeSkills[i].skillElement.OnDeactivate();

            activeSkills.Clear();
            values.activeSkills.Clear();
        }

        public void AdvanceTick(float deltaTime) {
            UpdateCreateSkillTimer(deltaTime);
            UpdateMovingSkills(deltaTime);
        }

        //======================================
        // private

        private void UpdateCreateSkillTimer(float deltaTime) {
            // Multi-spline skills have no skillSplineInfo, so they get -1 and never emit
            // periodically.
            var emitPeriod = skillSplineInfo == null ? -1f : skillSplineInfo.emitPeriod;

            if(emitPeriod <= 0f)
                return;

            // Any overshoot carries into the next period. With a timer of 0.5, a delta of 1 and a
            // period of 3, the timer goes to -0.5, one skill is emitted, and the timer becomes
            // 2.5. At most one emission happens per tick, however large the delta is.
            createSkillTimer -= deltaTime;
            if(createSkillTimer > 0f)
                return;

            CreateSkill();

            createSkillTimer += emitPeriod;
        }

        private void UpdateMovingSkills(float deltaTime) {
            //если точек в любом случае 1, то ничего не делаем
            if(skillSplineInfo != null && skillSplineInfo.points.Count < 2)
                return;

            var anyDone = false;

            for(int i = 0; i < activeSkills.Count; i++) {
                var rallySkill = activeSkills[i];

                // A multi-spline element takes the speed of the spline whose index it holds. While
                // on a transfer spline that index is already the destination's, so the transfer
                // runs at the destination's speed.
                var velocity = skillSplineInfo != null ? skillSplineInfo.velocity : autoSkills.skillSplines[rallySkill.currentSplineIndex].velocity;
                rallySkill.distance += deltaTime * velocity;
                var spline = rallySkill.transferSpline == null ? skillsSplines[rallySkill.currentSplineIndex] : rallySkill.transferSpline;

                //если используется мультисплайновая зерга
                //и мы уходим за пределы иглы сплайна - то
                //либо начинаем анимацию перехода между сплайнами
                //либо если сейчас анимация перехода - переходим на следующий сплайн
                if(multiSplineSkillInfo != null) {
                    // The element cycles spline, transfer, spline. At the end of a main spline it
                    // picks the next index and the transfer to it. At the end of a transfer it
                    // keeps the index and clears the transfer, which puts it back on a main
                    // spline. The distance restarts at 0, and any overshoot is dropped.
                    if(rallySkill.distance >= spline.length) {
                        rallySkill.distance = 0f;

                        var prevIdx = rallySkill.currentSplineIndex;
                        var newIdx = rallySkill.transferSpline == null ? multiSplineSkillInfo.GetSplineIndex(prevIdx) : prevIdx;
                        rallySkill.currentSplineIndex = newIdx;
                        rallySkill.transferSpline = rallySkill.transferSpline == null ? GetTransferSpline(prevIdx, newIdx) : null;
                        spline = rallySkill.transferSpline == null ? skillsSplines[rallySkill.currentSplineIndex] : rallySkill.transferSpline;
                    }
                } else if(skillSplineInfo != null && skillSplineInfo.loop && skillSplineInfo.emitPeriod <= 0f)
                    rallySkill.distance = Mathf.Repeat(rallySkill.distance, spline.length);

                var position = spline.InterpolateByDistance(rallySkill.distance);
                rallySkill.skillElement.MoveTo(position);

                // A negative velocity can drive the distance below 0. A non-looping single spline
                // drops its element once the element passes the end.
                if(rallySkill.distance < 0f || rallySkill.distance > spline.length) {
                    rallySkill.readyToRemove = true;
                    anyDone = true;

                    // выключаем зергену при её остановке
                    rallySkill.skillElement.OnDeactivate();
                }
            }

            if(!anyDone)
                return;

            // The saved list is rebuilt from the survivors so it stays in step with activeSkills.
            activeSkills.RemoveAll(x => x.readyToRemove == true);
            values.activeSkills = activeSkills.Select(x => x.values).ToList();
        }

        private void CreateSkill() {
            if(skillData == null)
                return;

            // A single-spline skill starts on index 0. A multi-spline skill asks GetSplineIndex
            // with -1 for its first spline.
            var idx = multiSplineSkillInfo == null ? 0 : multiSplineSkillInfo.GetSplineIndex(-1);
            var points = multiSplineSkillInfo == null ? skillSplineInfo.points : autoSkills.skillSplines[idx].points;

            var pointsCount = points.Count;
            if(pointsCount == 0)
                return;

            var battle = Battle.current;
            var player = battle.players.neutral;

            tempList.Clear();

            var pos = points[0];
            // Spawns at the first point of that spline. The number of elements added to tempList
            // depends on the skill data.
            battle.skills.StartSkillForPlayer(player, pos, skillData, tempList);

            //при одной точке не нужно двигаться - выходим
            if(pointsCount == 1) {
                tempList.Clear();
                return;
            }

            // Each new element starts at distance 0 on the chosen spline, and its values object is
            // added to the saved list as well.
            for(int i = 0; i < tempList.Count; i++) {
                var skill = new RallySkill();
                skill.skillElement = tempList[i];
                skill.currentSplineIndex = idx;
                activeSkills.Add(skill);
                values.activeSkills.Add(skill.values);
            }

            tempList.Clear();
        }

        /// <summary>
        /// Rebuilds only the runtime wrappers from the saved values. Skill elements are resolved
        /// later by id, and no emission or effect-pool setup runs.
        /// </summary>
        public void RestoreState() {
            activeSkills.Clear();

            for(int i = 0; i < values.activeSkills.Count; i++) {
                var v = values.activeSkills[i];

                var skill = new RallySkill();
                skill.values = v;
                activeSkills.Add(skill);
            }
        }

        /// <summary>
        /// Wraps one moving element. The element itself is stored only as an id in Value, and the
        /// object is looked up when first needed.
        /// </summary>
        public class RallySkill {
            private Database.EnergySkills.SkillElement _skillElement;
            public Value values = new Value();

            public Database.EnergySkills.SkillElement skillElement
            {
                get
                {
                    // A lookup that fails sets the id to -1, so later reads return null without
                    // searching again.
                    if(values.skillElementId < 0) return null;
                    if(_skillElement != null) return _skillElement;

                    _skillElement = Battle.current.skills.GetSkillElement(values.skillElementId);
                    if(_skillElement == null)
                        values.skillElementId = -1;

                    return _skillElement;
                }
                set
                {
                    _skillElement = value;
                    values.skillElementId = value == null ? -1 : value.uniqueId;
                }
            }

            public float distance
            {
                get { return values.distance; }
                set { values.distance = value; }
            }

            public bool readyToRemove
            {
                get { return values.readyToRemove; }
                set { values.readyToRemove = value; }
            }

            public int currentSplineIndex {
                get { return values.currentSplineIndex; }
                set { values.currentSplineIndex = value; }
            }

            public SkillsSpline transferSpline {
                get { return values.transferSpline; }
                set { values.transferSpline = value; }
            }

            public class Value {
                public int skillElementId = -1;
                public float distance;
                public bool readyToRemove;

                public int currentSplineIndex;
                public SkillsSpline transferSpline;

                /// <summary>
                /// transferSpline is copied by reference, so the copies share the same spline
                /// object.
                /// </summary>
                public void CopyFrom(Value values) {
                    skillElementId = values.skillElementId;
                    distance = values.distance;
                    readyToRemove = values.readyToRemove;

                    currentSplineIndex = values.currentSplineIndex;
                    transferSpline = values.transferSpline;
                }
            }
        }

        public class Value {
            public AutoSkills.SkillSpline skillSplineInfo;
            public AutoSkills.MultiSplineSkill multiSplineSkillInfo;
            public Database.EnergySkills.SkillData skillData;
            public float createSkillTimer;
            public SkillsSpline[] skillsSplines;
            public AutoSkills autoSkills;
            public int multipleSkillIndex = -1;
            public Dictionary<int, Dictionary<int, SkillsSpline>> splineTransfers;

            public List<RallySkill.Value> activeSkills = new List<RallySkill.Value>();

            /// <summary>
            /// Spline infos, skill data, splines, the source data and the transfer cache are shared
            /// by reference. Only the active element entries are copied one by one.
            /// </summary>
            public void CopyFrom(Value values) {
                skillSplineInfo = values.skillSplineInfo;
                multiSplineSkillInfo = values.multiSplineSkillInfo;
                skillData = values.skillData;
                createSkillTimer = values.createSkillTimer;
                activeSkills = new List<RallySkill.Value>(values.activeSkills.Count);
                multipleSkillIndex = values.multipleSkillIndex;
                skillsSplines = values.skillsSplines;
                autoSkills = values.autoSkills;
                splineTransfers = values.splineTransfers;

                for(int i = 0; i < values.activeSkills.Count; i++) {
                    var rs = new RallySkill.Value();
                    rs.CopyFrom(values.activeSkills[i]);
                    activeSkills.Add(rs);
                }
            }
        }
    }
}
