/*
 * Runs a point's tower: it accepts a target, predicts where to aim, fires once, recharges and
 * keeps its range drawing current. Per-point state such as state, cooldown, target id, kill count
 * and range coefficient sits in Values inside the battle's current state, while ranges and the
 * cached tower position stay on the module. The static helpers take any ITowerModule: SetTarget
 * checks the range with IsPointInRange, predicts an interception by solving a quadratic, stores
 * attackPosition and sets Attacking. AdvanceTick then fires, moves to Recharging and returns to
 * Idle when the fire-rate cooldown reaches one. UpdateInfo recomputes ranges on position, level
 * and type changes.
 */
using MW2.Gameplay.Modules.Gameplay.PointModules;
using MW2.Gameplay.Modules.Routes;
using static MW2.Gameplay.Modules.Routes.Module;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;
using MW2.Managers;
using UnityEngine;

namespace MW2.Gameplay.Modules.Gameplay.PointModules
{
    public class TowerModule : PointInfo.Module, ITowerModule
    {
        /// <summary>
        /// SetTarget moves Idle to Attacking, AdvanceTick fires and moves to Recharging, and the
        /// cooldown brings the tower back to Idle; SetTarget accepts targets only in Idle.
        /// </summary>
        public enum State : byte
        {
            Idle,
            Attacking,
            Recharging
        }

        public TowerModule(PointInfo p) : base(p)
        {
            
        }

        /// <summary>
        /// Fetched by point index on each access, so reads and writes go straight to the battle's
        /// current state.
        /// </summary>
        public Values values => Battle.current.currentState.points.Get(pointInfo.index).towerValues;

        /// <summary>
        /// Half-axes of the firing ellipse in world units, set by UpdateInfo; the sqr values are
        /// their squares.
        /// </summary>
        public float rangeX { get; set; }
        public float rangeY { get; set; }
        public float sqrRangeX { get; set; }
        public float sqrRangeY { get; set; }

        public int customId => -1;
        public bool isDisabled => pointInfo.baseModule.values.isDisabled;
        public float fireMetersPerSecond => pointInfo.baseModule.buildingInfo.parameters.fireMetersPerSecond;
        public PointInfo currentPointInfo => pointInfo;
        public BulletView bulletViewSource => pointInfo.baseModule.buildingInfo.parameters.bulletViewSource;
        public float bulletGravity => pointInfo.baseModule.buildingInfo.parameters.bulletGravity;
        /// <summary>
        /// Null unless a charge-tower modificator is on the point, in which case its info handles
        /// bullet explosions.
        /// </summary>
        public TowersModule.IBulletExplodeHandler explodeHandler
        {
            get
            {
                var chargeTower = pointInfo.GetFirstOrDefaultModificator<Database.EnergySkills.Modificators.PointsChargeTower.Modificator>();
                return chargeTower?.info;
            }
        }

        /// <summary>
        /// UpdateInfo here uses whatever rangeCoefficient already holds, because the reset to 1
        /// comes after it; LateInit recomputes the ranges.
        /// </summary>
        public void Init(Database.Map.MapPointsModule.PointInfo info)
        {
            UpdateInfo();
            rangeCoefficient = 1f;
        }

        public override void LateInit()
        {
            base.LateInit();
            UpdateInfo();
        }
        
        public float rangeCoefficient
        {
            get { return values.rangeCoefficient; }
            set { values.rangeCoefficient = value; }
        }

        public Unit attackingUnit
        {
            get { return values.attackingUnit; }
            set { values.attackingUnit = value; }
        }

        public IBulletCustomTarget customTarget
        {
            get { return values.customTarget; }
            set { values.customTarget = value; }
        }

        private Vector2 _towerPosition;
        private bool hasTowerPosition = false;

        /// <summary>
        /// Computed on the first read and cached. hasTowerPosition is never cleared in this class,
        /// so later position changes do not refresh it.
        /// </summary>
        public Vector2 towerPosition
        {
            get
            {
                if (hasTowerPosition)
                {
                    return _towerPosition;
                }
                else
                {
                    _towerPosition = GetPosition();
                    hasTowerPosition = true;
                    return _towerPosition;
                }
            }
        }
        
        /// <summary>
        /// Tests whether a position, offset by towerShift, lies inside the tower's ellipse, with
        /// the owner's radius coefficient and scale applied on top of rangeX and rangeY.
        /// </summary>
        public static bool IsPointInRange(ITowerModule towerModule, Vector2 position, Vector2 towerShift = default, float scale = 1f)
        {
            var ownerTowersRadiusCoefficient = towerModule.GetOwner().towersRadiusCoefficient * scale;
            var towerPosition = towerModule.towerPosition;
            var fRangeX = towerModule.rangeX;
            var fRangeY = towerModule.rangeY;
            var localPosition = new Vector2(position.x - towerPosition.x + towerShift.x, position.y - towerPosition.y + towerShift.y);

            // Cheap bounding-box rejection before the ellipse test.
            if (Mathf.Abs(localPosition.x) > towerModule.rangeX * ownerTowersRadiusCoefficient
                || Mathf.Abs(localPosition.y) > towerModule.rangeY * ownerTowersRadiusCoefficient)
            {
                return false;
            }
            
            // Ellipse test x²/(a·k²) + y²/(b·k²) ≤ 1, with k the combined coefficient. Example:
            // rangeX 4, rangeY 2, k 1 and local offset (2, 1) give 4/16 + 1/4 = 0.5, which is
            // inside.
            var a = fRangeX * fRangeX;
            var b = fRangeY * fRangeY;
            ownerTowersRadiusCoefficient *= ownerTowersRadiusCoefficient;
            var inRange = (localPosition.x * localPosition.x) / (a * ownerTowersRadiusCoefficient) + (localPosition.y * localPosition.y) / (b * ownerTowersRadiusCoefficient) <= 1;
            
            return inRange;
        }

        /// <summary>
        /// Solves a·x² + b·x + c = 0 and returns the roots sorted ascending. When a is near zero it
        /// falls back to the linear root. It returns false when there is no real root, or when both
        /// a and b are near zero. Example: a 1, b −3 and c 2 give disc 1 and roots 1 and 2.
        /// </summary>
        private static bool ResolveQuadric(float a, float b, float c, out float x1, out float x2)
        {
            x1 = x2 = 0;
            if (Mathf.Abs(a) > 0.00001f)
            {
                var disc = b * b - 4 * a * c;
                if (disc < 0)
                {
                    return false;
                }
                
                disc = Mathf.Sqrt(disc);
                a *= 2;
                var f = 1f / a;
                var resX1 = (-b + disc) * f;
                var resX2 = (-b - disc) * f;

                if (resX1 > resX2)
                {
                    var t = resX1;
                    resX1 = resX2;
                    resX2 = t;
                }
                
                x1 = resX1;
                x2 = resX2;
                return true;
            }

            if (Mathf.Abs(b) > 0.00001f)
            {
                x1 = x2 = -c / b;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Returns the earliest usable root: the smaller one when it is not negative, else the
        /// larger one, which must be positive. Example: roots −2 and 2 give 2.
        /// </summary>
        private static bool ResolveQuadricWithMinPositive(float a, float b, float c, out float x)
        {
            x = 0;
            if(!ResolveQuadric(a, b, c, out var quad1, out var quad2))
                return false;
            
            if (quad1 < 0)    // если первый корень меньше нуля, то квадратное уравнение вернет отрицательные время
            {
                x = quad2;
                return quad2 > 0;
            }
            
            x = quad1;
            return true;
        }

        /// <summary>
        /// Finds when a bullet flying at fireMetersPerSecond from the fire position can meet an
        /// object moving at constant velocity. It uses |d + v·t| = s·t, that is (|v|² − s²)t² +
        /// 2(d·v)t + |d|² = 0. Example: a still object 10 away and speed 5 give −25t² + 100 = 0, so
        /// t = 2.
        /// </summary>
        public static bool GetObjectIntersectionTime(ITowerModule towerModule, Vector2 objectPosition, Vector2 objectVelocity, Vector2 shiftPosition, out float t)
        {
            var towerSpeed = towerModule.fireMetersPerSecond;
            var towerPosition = towerModule.GetFirePosition();

            var directionToObject = objectPosition - towerPosition;
            
            var a = objectVelocity.sqrMagnitude - towerSpeed * towerSpeed;
            var b = 2 * Vector2.Dot(directionToObject, objectVelocity);
            var c = directionToObject.sqrMagnitude;

            return ResolveQuadricWithMinPositive(a, b, c, out t);
        }
        
        /// <summary>
        /// Works like GetObjectIntersectionTime, but for a unit on a route. Velocity comes from the
        /// last step's direction times the unit's speed, distance is measured from towerPosition,
        /// and a root counts only if it falls before the trimmed timeToPoint. On success, position
        /// holds the unit's predicted spot at that time.
        /// </summary>
        public static bool IsUnitWillInRange(ITowerModule towerModule, Unit unit, out Vector2 position)
        {
            position = unit.position;
            var towerSpeed = towerModule.fireMetersPerSecond;
            var maxDistance = unit.GetSpeed();
            // Only the direction of the last move is kept and its length is replaced by GetSpeed,
            // so a unit that did not move gives a zero vector.
            var unitDirection = (unit.position - unit.prevPosition).normalized * maxDistance; 
            var timeToPoint = unit.timeToPoint - 0.5f; // нельзя прибавлять большое значение, так как юнит сразу отмечается как цель, а полет пули должен быть минимально возможным во избежении ситуации, когда нойбы спамят башню и продолжают строить

            var directionToUnit = unit.position - towerModule.towerPosition;
            var a = maxDistance * maxDistance - towerSpeed * towerSpeed;
            var b = 2 * Vector2.Dot(directionToUnit, unitDirection);
            var c = directionToUnit.sqrMagnitude;
            
            if (Mathf.Abs(a) > 0.00001f)
            {
                var disc = b*b - 4*a*c;
                if (disc < 0)
                {
                    return false;
                }
                else
                {
                    disc = Mathf.Sqrt(disc);
                    a *= 2;
                    var t1 = (-b + disc)/a;
                    var t2 = (-b - disc)/a;

                    // A root qualifies only if the predicted spot is in range and the unit will
                    // not be in a blind zone then.
                    if (t1 > 0 && t1 <= timeToPoint)
                    {
                        if (IsPointInRange(towerModule, unit.position + unitDirection * t1))
                        {
                            var unitPositionInTime = unit.GetPositionInTime(t1, out position, out var state);
                            if (unitPositionInTime && (state & Database.Map.ZoneType.BlindZone) != Database.Map.ZoneType.BlindZone)
                            {
                                return true;
                            }
                        }
                    }
                    
                    if (t2 > 0 && t2 <= timeToPoint)
                    {
                        
                        if (IsPointInRange(towerModule, unit.position + unitDirection * t2))
                        {
                            var unitPositionInTime = unit.GetPositionInTime(t2, out position, out var state);
                            if (unitPositionInTime && (state & Database.Map.ZoneType.BlindZone) != Database.Map.ZoneType.BlindZone)
                            {
                                return true;
                            }
                        }
                    }
                    

                    return false;
                }
            }
            else if (Mathf.Abs(b) >= 0.00001f && Mathf.Abs(c) >= 0.00001f)
            {
                var t1 = -c / b;

                if (t1 > 0 && t1 <= timeToPoint)
                {
                    if (IsPointInRange(towerModule, unit.position + unitDirection * t1))
                    {
                        var unitPositionInTime = unit.GetPositionInTime(t1, out position, out var state);
                        if (unitPositionInTime && (state & Database.Map.ZoneType.BlindZone) != Database.Map.ZoneType.BlindZone)
                        {
                            return true;
                        }
                    }
                }
                
                return false;
            }

            return false;
        }

        /// <summary>
        /// For a custom target, the tower must be Idle and the target's range position, shifted by
        /// towerShift, must be in range. A target that needs prediction is aimed at where it will
        /// be after the interception time t. That t is stored on the target, so
        /// CalcBulletFlyParameters later uses it as the flight time.
        /// </summary>
        public static bool SetTarget(ITowerModule towerModule, IBulletCustomTarget customTarget)
        {
            if (towerModule.state != State.Idle)
                return false;

            var customTargetPosition = customTarget.GetRangePosition();
            
            if (!IsPointInRange(towerModule, customTargetPosition, customTarget.towerShift))
                return false;

            if (customTarget.isNeedInPrediction)
            {
                if (!GetObjectIntersectionTime(towerModule, customTargetPosition, customTarget.velocity, customTarget.towerShift, out var t))
                    return false;

                if (!customTarget.IsWillBeAbleInTime(t))
                    return false;
                
                towerModule.attackPosition = customTarget.GetPositionForTimeFromNow(t);
                customTarget.SetCustomTimeToBullet(t);
            }
            else
            {
                towerModule.attackPosition = customTargetPosition;
            }

            towerModule.customTarget = customTarget;
            towerModule.state = State.Attacking;
            
            return true;
        }
        
        /// <summary>
        /// Checks run cheapest first: already targeted, invisible, tower busy, allied, out of range
        /// now, and finally the prediction. The unit is marked and stored only after all of them
        /// pass.
        /// </summary>
        public static bool SetTarget(ITowerModule towerModule, Unit unit)
        {
            if (unit.targeted)
                return false;
            if (unit.invisible)
                return false;
            if (towerModule.state != State.Idle)
                return false;
            if (Battle.current.players.InAlliance(towerModule.GetOwner(), unit.owner))
                return false;

            if (!IsPointInRange(towerModule, unit.position))
                return false;

            if (!IsUnitWillInRange(towerModule, unit, out var unitPosition))
                return false;
            
            towerModule.attackPosition = unitPosition;
            unit.SetAsTarget();
            towerModule.attackingUnit = unit;
            towerModule.state = State.Attacking;

            return true;
        }

        public Vector2 GetFirePosition()
        {
            return GetPosition() + pointInfo.GetShootProjectileOffset();
        }

        public bool isBlind => values.blindCounter > 0 || pointInfo.ContainsModificator<Database.EnergySkills.Modificators.PointsStopTower.Modificator>();
        
        public State state
        {
            get { return values.state; }
            set { values.state = value; }
        }
        public Vector2 attackPosition
        {
            get { return values.attackPosition; }
            set { values.attackPosition = value; }
        }
        
        /// <summary>
        /// Idle returns at once, so the cooldown only advances while Attacking or Recharging; an
        /// Attacking tick fires and switches to Recharging in the same call.
        /// </summary>
        public override void AdvanceTick(float deltaTime)
        {
            if (state == State.Idle)
                return;

            if (state == State.Attacking)
            {
                AudioManager.Play(pointInfo.baseModule.buildingInfo.parameters.towerFireSFX);
                Fire(GetOwner());
                state = State.Recharging;
            }

            // Subtracting one instead of zeroing keeps the overshoot, and the tick that goes Idle
            // still adds its share below. Example: firePerSecond 2, coefficient 1 and deltaTime
            // 0.1 add 0.2 per tick, so about five ticks pass before the tower can take a new
            // target.
            if (values.fireCooldownTimer >= 1f)
            {
                values.fireCooldownTimer--;
                values.state = State.Idle;
            }
            
            values.fireCooldownTimer += deltaTime * pointInfo.baseModule.buildingInfo.parameters.firePerSecond * GetOwner().towersFireRateCoefficient;
        }

        /// <summary>
        /// Skips the shot when neither a unit nor a custom target is set; AdvanceTick still moves
        /// to Recharging in that case.
        /// </summary>
        public void Fire(Player owner)
        {
            var towerModuleValues = values;
            var targeted = attackingUnit;
            if (targeted == null && towerModuleValues.customTarget == null)
                return;

            pointInfo.viewController.visual.OnTowerAttack(GetFirePosition(), attackPosition);
            GetBattle().towers.Fire(this);
        }

        public override void OnOwnerChanged(Player oldOwner, Player newOwner)
        {
            base.OnOwnerChanged(oldOwner, newOwner);
            values.killCount = 0;
        }

        /// <summary>
        /// Handles a unit killed by a tower bullet. The targeted flag is cleared before anything
        /// else, even when Kill later returns false. A reaver modificator on the point receives the
        /// unit and marks the kill as a charge-tower kill.
        /// </summary>
        public static void OnUnitKill(PointInfo pointInfo, Player towerOwner, Unit unit)
        {
            unit.targeted = false;
            
            var killedByChargeTower = false;
            if (pointInfo != null)
            {
                var reaver = pointInfo.GetFirstOrDefaultModificator<Database.EnergySkills.Modificators.PointsReaver.Modificator>();
                if (reaver != null)
                {
                    reaver.OnUnitKilled(pointInfo, unit);
                    killedByChargeTower = true;
                }
            }
            
            var battle = Battle.current;
            // When Kill returns false nothing else happens: no kill count, no statistics and no
            // morale change.
            if (!unit.Kill(PlayerStatistic.Key.UnitsDeadByTower, killedByChargeTower))
                return;

            // Kill count and statistics are skipped for a null point or a neutral owner, but the
            // morale and battle point changes below still apply.
            if (pointInfo != null && towerOwner != Battle.current.players.neutral)
            {
                pointInfo.towerModule.values.killCount++;
                towerOwner.stats.Add(PlayerStatistic.Key.UnitsDeadByTower, 1);
            }
            
            towerOwner.AddMoralePoints(battle.parameters.morale.unitsToPointsCoefficient);
            unit.owner.SubtractMoralePoints(battle.parameters.morale.unitsToPointsCoefficient);
            towerOwner.AddBattlePoints(battle.parameters.morale.unitsToPointsCoefficient);
        }

        /// <summary>
        /// Estimates how many shots a group of count units takes while crossing the tower's
        /// coverage on the route; each extra row of 8 lengthens the covered stretch by rowDistance.
        /// Example: 17 units, rowDistance 0.5, coverage 3, speed 2 and firePerSecond 2 give 2 rows,
        /// distance 4, 2 s at a 0.5 s interval, so 4 shots.
        /// </summary>
        public int GetUnitsDamageForSpline(int count, Route route, float rowDistance, float unitsSpeed)
        {
            var towerCoverageDistance = route.spline.GetTowerCoverageDistance(pointInfo.index, rangeX);
            if (towerCoverageDistance <= 0)
                return 0;

            var unitsInRow = 8;
            var towerBulletDistance = 1f / pointInfo.baseModule.buildingInfo.parameters.firePerSecond;
            var rows = Mathf.Max(0, (count - 1) / unitsInRow);
            var rowCoverageDistance = rows * rowDistance;
            towerCoverageDistance += rowCoverageDistance;
            var towerCoveragePassingDuration = towerCoverageDistance / unitsSpeed;
            return Mathf.CeilToInt(towerCoveragePassingDuration / towerBulletDistance);
        }

        /// <summary>
        /// Example: waveLength 8, firePerSecond 2 and 8 hits per unit give 0.5; unitsSpeed 2 leaves
        /// 1.5, so coverage 3 takes 2. When the remaining speed is zero or less, a large fixed
        /// number is returned.
        /// </summary>
        public int GetDamageBySpline(Route route, float waveLength, float unitsSpeed)
        {
            var towerCoverageDistance = route.spline.GetTowerCoverageDistance(pointInfo.index, rangeX);
            if (towerCoverageDistance <= 0)
                return 0;

            var towerBulletDistance = 1f / pointInfo.baseModule.buildingInfo.parameters.firePerSecond;
            var hitsPerUnit = 8f;
            var bulletEffectiveDistance = waveLength * towerBulletDistance / hitsPerUnit;
            var bulletFlyingSpeed = unitsSpeed - bulletEffectiveDistance;
            if (bulletFlyingSpeed <= 0)
                return 1000000;
            var passingDuration = towerCoverageDistance / bulletFlyingSpeed;
            return Mathf.FloorToInt(passingDuration);
        }

        public override void OnPositionChanged()
        {
            UpdateInfo();
        }

        public void OnLevelChanged()
        {
            UpdateInfo();
        }

        /// <summary>
        /// A point that stops being a tower drops back to Idle, and UpdateDraw removes its range
        /// drawing.
        /// </summary>
        public void OnTypeChanged()
        {
            if (pointInfo.baseModule.type != PointInfo.Type.Tower)
            {
                values.state = State.Idle;
            }
            
            UpdateInfo();
        }

        /// <summary>
        /// rangeX is fireRange × owner radius coefficient × rangeCoefficient, and rangeY scales it
        /// by the world aspect ratio. Example: fireRange 3, coefficients of 1 and aspect 0.5 give 3
        /// by 1.5.
        /// </summary>
        public override void UpdateInfo()
        {
            var rangeCoefficient = this.rangeCoefficient;
            rangeX = pointInfo.baseModule.buildingInfo.parameters.fireRange * GetOwner().towersRadiusCoefficient * rangeCoefficient;
            rangeY = GetBattle().parameters.world.aspectRatio * rangeX;
            sqrRangeX = rangeX * rangeX;
            sqrRangeY = rangeY * rangeY;
            
            UpdateDraw();
        }

        /// <summary>
        /// Towers register their range ellipse, at their level, with the battle's towers module;
        /// other point types clear any entry.
        /// </summary>
        private void UpdateDraw()
        {
            if (pointInfo == null)
                return;

            if (pointInfo.baseModule.type == PointInfo.Type.Tower)
                GetBattle().towers.AddToDraw(pointInfo, GetPosition(), rangeX, rangeY, pointInfo.baseModule.level);
            else
                GetBattle().towers.Clean(pointInfo);
        }

        /// <summary>
        /// Sets the flight time and launch velocity for a bullet. A custom target's stored time
        /// wins and fixes the speed as distance over time; otherwise time is distance over speed.
        /// The distance is clamped above zero so neither division fails.
        /// </summary>
        public static void CalcBulletFlyParameters(ITowerModule tower, TowersModule.BulletItem bulletItem)
        {
            var info = bulletItem.info.values;
            var targetDistance = Mathf.Max(Vector2.Distance(tower.towerPosition, info.willAtPosition), 0.0001f);
            if (info.customTarget != null && info.customTarget.GetCustomTimeToBullet(out var time))
            {
                info.flyTime = time;
                info.fireMetersPerSecond = targetDistance / time;
            }
            else
            {
                info.flyTime = targetDistance / info.fireMetersPerSecond;
            }
            var towerGravity = tower.bulletGravity;
            
            // Solves p = firePoint + v·t − ½(0, g)t² for v so the bullet lands at willAtPosition
            // at flyTime. Example: offset (6, 0), time 2 and gravity 4 give v = (3, 4).
            info.startVelocity = (info.willAtPosition - info.firePoint) / (info.flyTime) + new Vector2(0, towerGravity) * (info.flyTime) / 2;
        }
        
        /// <summary>
        /// Clears the drawing first, so UpdateDraw starts from an empty entry and re-adds it only
        /// for a tower.
        /// </summary>
        public override void OnRestart()
        {
            base.OnRestart();
            GetBattle().towers.Clean(pointInfo);
            UpdateDraw();
        }

        /// <summary>
        /// Tower state stored per point in the battle state; CopyFrom copies every field declared
        /// here, keeping the target as its id.
        /// </summary>
        public class Values : Extensions.ValuesBase
        {
            public State state;
            public float fireCooldownTimer;
            public int attackingUnitId = -1;
            public int killCount;
            public int blindCounter;
            public Vector2 attackPosition;
            public float rangeCoefficient = 1f;
            public IBulletCustomTarget customTarget;
            
            /// <summary>
            /// Stores only the unit's id, so the unit is looked up again on every read; -1 stands
            /// for no unit.
            /// </summary>
            public Unit attackingUnit
            {
                get { return Battle.current.units.GetUnitById(attackingUnitId); }
                set
                {
                    if (value == null)
                    {
                        attackingUnitId = -1;
                    }
                    else
                    {
                        attackingUnitId = value.uniqueId;
                    }
                }
            }
            
            public void CopyFrom(TowerModule.Values values)
            {
                state = values.state;
                fireCooldownTimer = values.fireCooldownTimer;
                attackingUnitId = values.attackingUnitId;
                killCount = values.killCount;
                attackPosition = values.attackPosition;
                rangeCoefficient = values.rangeCoefficient;
                customTarget = values.customTarget;
                blindCounter = values.blindCounter;
            }
        }
    }
}
