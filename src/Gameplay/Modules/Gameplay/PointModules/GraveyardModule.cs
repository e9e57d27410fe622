/*
 * Collects souls at a graveyard point and, once its count nears the limit, counts down and then
 * sends its units toward each player's last action building. Souls are spawned through the
 * battle's units module. OnSoulCame decides whether an arrival starts the countdown, and
 * AdvanceTick runs it, feeds the point's view and calls MoveUnits when it ends. The timer lives in
 * Values inside the battle's current state, and AdvanceTick does nothing until LateInit has picked
 * the parameters.
 */
using System.Collections.Generic;
using MW2.Database.Map;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;
using MW2.Managers;
using UnityEngine;

namespace MW2.Gameplay.Modules.Gameplay.PointModules
{
    public class GraveyardModule : PointInfo.Module
    {
        private MapEnvironmentModule.Graveyard.Mode parameters;

        public GraveyardModule(PointInfo pointInfo) : base(pointInfo)
        {
        }

        /// <summary>
        /// Looked up by point index on each access, so the timer follows whatever state the battle
        /// currently holds rather than a copy kept on the module.
        /// </summary>
        public Values values => Battle.current.currentState.points.Get(pointInfo.index).graveyardValues;

        public float readyTimer
        {
            get { return values.readyTimer; }
            private set { values.readyTimer = value; }
        }

        public void Init(Database.Map.MapPointsModule.PointInfo info)
        {
        }

        public override void LateInit()
        {
            var graveyardParameters = Battle.current.environment.mapEnvironment.graveyard;
            parameters = CampaignManager.IsActive() ? graveyardParameters.localGame : graveyardParameters.networkGame;

            base.LateInit();
        }

        /// <summary>
        /// A neutral owner gets no soul and false is returned; otherwise a soul is spawned at the
        /// position, linked to this point, with the given visual effect.
        /// </summary>
        public bool RegisterSpaceAreaSoul(Vector2 position, Player unitOwner, Vector2 direction, UnitSoulDrawer.EffectType effectType = UnitSoulDrawer.EffectType.None)
        {
            if (unitOwner == Battle.current.players.neutral)
                return false;

            Battle.current.units.SpawnSoul(unitOwner, position, pointInfo, new Vector2(), null, effectType);
            return true;
        }

        public bool RegisterBuildingSoul(Vector2 position, Player attacker, Player unitOwner)
        {
            if (attacker == Battle.current.players.neutral || unitOwner == Battle.current.players.neutral)
                return false;
            
            Battle.current.units.SpawnSoul(unitOwner, position, pointInfo, new Vector2());
            return true;
        }

        /// <summary>
        /// Returns false only while the countdown runs, or while a unit group sent from this point
        /// is still out. Points of another type, and counts still below the limit, always accept.
        /// Example with graveyardLimit 10: value 8 is below 9 and returns true at once; value 9
        /// with no group from here out starts the awaitDuration countdown and returns true.
        /// </summary>
        public bool OnSoulCame()
        {
            if (pointInfo.baseModule.type != PointInfo.Type.Graveyard)
                return true;

            if (readyTimer > 0)
                return false;

            if (pointInfo.baseModule.value < parameters.graveyardLimit - 1)
                return true;

            for (var group = Battle.current.units.groups.first; group != null; group = group.next)
            {
                if (group.fromPoint == pointInfo)
                    return false;
            }
            
            readyTimer = parameters.awaitDuration;
            return true;
        }

        /// <summary>
        /// For every player whose last action building resolves to a point, sends units from here
        /// toward it with Go(target, 1f). A point already chosen for an earlier player is skipped,
        /// so each target gets one order. The sound plays even when no target was found.
        /// </summary>
        private void MoveUnits()
        {
            var players = Battle.current.players.players;
            var targets = new List<PointInfo>();
            for (var i = 0; i < players.Length; ++i)
            {
                var player = players[i];

                var lastBuildingId = player.lastActionBuildingId;
                if (lastBuildingId < 0)
                    continue;

                var attackTarget = Battle.current.gameplay.GetPointInfo(lastBuildingId);
                if (attackTarget == null)
                    continue;

                if (targets.Contains(attackTarget))
                {
                    Debug.LogWarning("!!!!!!!!!!!!! targets.Contains!");
                    continue;
                }
                
                targets.Add(attackTarget);
                pointInfo.Go(attackTarget, 1f);
            }

            AudioManager.Play(pointInfo.baseModule.buildingInfo.parameters.graveyardSFX);
        }

        public override void AdvanceTick(float deltaTime)
        {
            base.AdvanceTick(deltaTime);

            if (parameters == null)
                return;

            var requiredSouls = parameters.graveyardLimit;
            if (requiredSouls <= 0)
            {
                pointInfo.viewController.SetGraveProgress(1f, -1);
                return;
            }
            
            var totalSouls = pointInfo.baseModule.value;
            // For example, 5 souls with a limit of 10 give 0.5.
            var progress = totalSouls / requiredSouls;
            var indicator = -1f;

            if (readyTimer > 0)
            {
                // PingPong folds the remaining time into a triangle wave of length awaitDuration /
                // blinkCount. Example: awaitDuration 3 and blinkCount 3 give length 1, so 2.5 s
                // left gives 0.5. Clamp01 keeps the result within 0..1 when that length exceeds
                // one.
                indicator = Mathf.PingPong(readyTimer, parameters.awaitDuration / parameters.blinkCount);
                indicator = Mathf.Clamp01(indicator);

                readyTimer -= deltaTime;
                if (readyTimer <= 0)
                {
                    MoveUnits();
                }
            }
            
            pointInfo.viewController.SetGraveProgress(progress, indicator);
        }

        public class Values : Extensions.ValuesBase
        {
            public float readyTimer;
            
            public void CopyFrom(Values values)
            {
                readyTimer = values.readyTimer;
            }
        }
    }
}
