/*
 * Models one mine laid by a PositionMines modificator: it sits at a fixed point, watches an
 * ellipse around it, and kills units in a larger ellipse when it goes off. Setup must run after
 * construction; it records which battle routes cross the detection ellipse and starts the mine's
 * visual effect. The owner then calls AdvanceTick each tick. A countdown from the info timeout
 * makes the mine explode when it runs out, and until then units on the recorded routes are checked
 * at intervals. Both paths end in Explode, which sets isExploded so the owner can drop the mine.
 */
using System.Collections.Generic;
using System.Linq;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.Skills;
using MW2.Extensions;
using MW2.Gameplay;
using MW2.Gameplay.Modules;
using static MW2.Gameplay.Modules.Routes.Module;
using static MW2.Gameplay.Modules.Routes.Spline;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Modules.VisualEffects;
using UnityEngine;
using UnityEngine.Extensions;

namespace MW2.Database.EnergySkills.Modificators
{
    public class Mine : IVisualEffectOwner
    {
        public readonly PositionMines.Modificator modificator;
        public readonly Vector2 position;
        private float checkUnitsTimer;
        private float destructionTimer;
        /// <summary>
        /// Built with size (detectionRange, detectionRange × aspect ratio); a range of 30 at an
        /// aspect ratio of 0.5 gives (30, 15).
        /// </summary>
        public readonly Math.Ellipse detectionEllipse;
        public float maxDuration => modificator.info.timeout;
        public long creationTick { get; private set; }
        public int effectOwnerId { get; set; }
        public Player player => modificator.owner;
        /// <summary>
        /// Null until Setup or Clone fills it; FindTarget does nothing while it is null or empty.
        /// </summary>
        public List<Route> routes { get; private set; }
        public bool isExploded { get; private set; }

        public Mine(PositionMines.Modificator modificator, Vector2 position)
        {
            this.modificator = modificator;
            this.position = position;
            destructionTimer = modificator.info.timeout;
            float aspectRatio = Battle.current.parameters.world.aspectRatio;
            detectionEllipse = new Math.Ellipse(this.position, new Vector2(this.modificator.info.detectionRange, this.modificator.info.detectionRange * aspectRatio));
            effectOwnerId = -1;
            creationTick = Battle.current.GetTick();
        }

        /// <summary>
        /// Copies the runtime state onto a new mine bound to the given modificator, so a cloned
        /// PositionMines modificator owns its own mines. Routes go into a new list holding the same
        /// route objects. creationTick is overwritten with the source's value after the constructor
        /// set it to the current tick.
        /// </summary>
        public Mine Clone(PositionMines.Modificator modificator)
        {
            Mine mine = new Mine(modificator, position);
            mine.routes = ((routes != null) ? routes.ToList() : null);
            mine.checkUnitsTimer = checkUnitsTimer;
            mine.destructionTimer = destructionTimer;
            mine.isExploded = isExploded;
            mine.creationTick = creationTick;
            mine.effectOwnerId = effectOwnerId;
            return mine;
        }

        /// <summary>
        /// Keeps only routes with at least one segment crossing the detection ellipse. FindTarget
        /// never checks units on other routes, but Explode still hits them.
        /// </summary>
        public void Setup()
        {
            routes = new List<Route>();
            List<Route> list = Battle.current.routes.GetList();
            for (int i = 0; i < list.Count; i++)
            {
                Route route = list[i];
                if (ScanRoute(route))
                {
                    routes.Add(route);
                }
            }

            StartVisualEffect();
        }
        private void StartVisualEffect()
        {
            SkillModificatorInfoBase.VisualEffects visualEffects = modificator.GetVisualEffects();
            if (visualEffects == null)
            {
                return;
            }

            SkillVisualEffect everyObjectEffectView = visualEffects.GetEveryObjectEffectView();
            if (everyObjectEffectView == null)
            {
                return;
            }

            Transform parent = Battle.current.GetRoot().GetWindow().transform;
            everyObjectEffectView.CreatePool(5, parent);
            Battle.current.visualEffects.StartVisualEffect(this, everyObjectEffectView, position);
        }
        /// <summary>
        /// Treats each consecutive pair of points in every sub-spline as a straight segment and
        /// stops at the first one that meets the ellipse; a sub-spline with fewer than two points
        /// adds no segments.
        /// </summary>
        private bool ScanRoute(Route route)
        {
            foreach (SubSpline subSpline in route.spline.subSplines)
            {
                Vector2[] points = subSpline.points;
                for (int i = 0; i < points.Length - 1; i++)
                {
                    Math.Line2D line2D = new Math.Line2D(points[i], points[i + 1]);
                    if (detectionEllipse.HasLine2DIntersection(line2D))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Target checks run only while CheckTimeout reports the mine as still live.
        /// </summary>
        public void AdvanceTick(float deltaTime)
        {
            if (!CheckTimeout(deltaTime))
            {
                UpdateTargets(deltaTime);
            }
        }

        /// <summary>
        /// Returns true once the mine is spent. The call that takes the timer to zero or below
        /// calls Explode, and later calls return early, so a timeout explodes the mine once. For
        /// example, a timer of 0.1 with deltaTime 0.15 reaches -0.05 and explodes on that tick.
        /// </summary>
        private bool CheckTimeout(float deltaTime)
        {
            if (destructionTimer <= 0f)
            {
                return true;
            }

            destructionTimer -= deltaTime;
            if (destructionTimer > 0f)
            {
                return false;
            }

            Explode();
            return true;
        }
        private void UpdateTargets(float deltaTime)
        {
            checkUnitsTimer -= deltaTime;
            if (checkUnitsTimer > 0f)
            {
                return;
            }

            // Adding the period instead of resetting keeps the overshoot: with a period of 0.2, a
            // timer of -0.05 becomes 0.15. The timer starts at 0, so the first tick checks at
            // once.
            checkUnitsTimer += modificator.info.chackTargetPeriod;
            FindTarget();
        }
        private void FindTarget()
        {
            if (routes == null || routes.Count == 0)
            {
                return;
            }

            // Without a range filter there is no owner relation to test, so units never set the
            // mine off.
            SkillRangeFilterBase skillRangeFilterBase = modificator.element.filter as SkillRangeFilterBase;
            if (skillRangeFilterBase == null)
            {
                return;
            }

            PlayersModule players = Battle.current.players;
            IntrusiveList<UnitGroup> groups = Battle.current.units.groups;
            UnitGroup first = groups.first;
            Player owner = modificator.owner;
            while (first != null)
            {
                UnitGroup unitGroup = first;
                first = first.next;
                // Only groups whose owner passes the filter's relation test against the mine owner
                // can trigger it.
                if (!players.CompareMyRelations(owner, unitGroup.owner, skillRangeFilterBase.ownerFilter))
                {
                    continue;
                }

                Route item = unitGroup.route;
                if (!routes.Contains(item))
                {
                    continue;
                }

                // The first unit found inside the detection ellipse triggers Explode and ends the
                // search.
                for (Unit unit = unitGroup.units.first; unit != null; unit = unit.next)
                {
                    if (detectionEllipse.Contains(unit.position))
                    {
                        Explode();
                        return;
                    }
                }
            }
        }
        private void Explode()
        {
            // Set before the filter check, so the mine counts as exploded and stops its effect
            // even when it can hit no units.
            isExploded = true;
            Battle.current.visualEffects.StopVisualEffects(this);
            SkillRangeFilterBase skillRangeFilterBase = modificator.element.filter as SkillRangeFilterBase;
            if (skillRangeFilterBase == null)
            {
                return;
            }

            float aspectRatio = Battle.current.parameters.world.aspectRatio;
            // Uses the same aspect scaling as detection but with explosionRange, e.g. 80 gives
            // (80, 40) at an aspect ratio of 0.5. Units on any route are hit, not only the
            // recorded ones.
            Math.Ellipse ellipse = new Math.Ellipse(position, new Vector2(modificator.info.explosionRange, modificator.info.explosionRange * aspectRatio));
            PlayersModule players = Battle.current.players;
            Player owner = modificator.owner;
            IntrusiveList<UnitGroup> groups = Battle.current.units.groups;
            UnitGroup first = groups.first;
            while (first != null)
            {
                UnitGroup unitGroup = first;
                first = first.next;
                if (!players.CompareMyRelations(owner, unitGroup.owner, skillRangeFilterBase.ownerFilter))
                {
                    continue;
                }

                Unit nextUnit = unitGroup.units.first;
                while (nextUnit != null)
                {
                    Unit unit = nextUnit;
                    // The next unit is read before Kill, so the walk does not rely on the killed
                    // unit's link.
                    nextUnit = nextUnit.next;
                    if (ellipse.Contains(unit.position))
                    {
                        unit.Kill(PlayerStatistic.Key.UnitsKilledByPlayerSkills);
                    }
                }
            }
        }
    }
}
