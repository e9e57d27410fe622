/*
 * Sends units from out-of-map points onto map points at scheduled times. It reads the outmap unit
 * settings matching the battle's AI complexity, sorts their move actions by time, and on each tick
 * fires every action whose time has been reached. The schedule can restart after a repeat
 * duration, and nothing runs in editor mode.
 */
using MW2.Database.Map;
using System.Collections.Generic;
using System.Linq;

namespace MW2.Gameplay.Modules.Environment {
    public class OutmapUnitsHandler {
        public OutmapUnitsHandler(Module module) {
            outmapUnits = module.mapEnvironment.outmapUnits.GetByComplexity(Battle.current.matchingParameters.GetAIComplexity());

            if(outmapUnits.moveActions!=null && outmapUnits.moveActions.Length > 0) {
                moveActions = outmapUnits.moveActions.OrderBy(x => x.time).ToList();
            }

            isEditor = Battle.current.HasMode(Battle.Mode.Editor);

            // False when there is nothing to schedule, and only ever changed from true to false
            // later on.
            hasUncompleteMoves = moveActions != null && moveActions.Count > 0;
        }


        private readonly OutmapUnits.ComplexityItem outmapUnits;

        private float timer;
        private readonly List<OutmapUnits.MoveAction> moveActions;
        private int currentActionIndex;
        private readonly bool isEditor;

        public bool hasUncompleteMoves { get; private set; }

        //======================================

        public void AdvanceTick(float deltaTime) {
            UpdateTimer(deltaTime);
        }

        //======================================

        private void UpdateTimer(float deltaTime) {
            if(isEditor)
                return;

            if(moveActions == null)
                return;

            // Actions are checked before the timer advances, so an action at time 0 fires on the
            // first tick. With actions at 0 and 2 and a delta of 1, the first fires on tick 1 and
            // the second on tick 3. Several due actions can fire in the same tick.
            if(currentActionIndex < moveActions.Count) {
                while(currentActionIndex < moveActions.Count) {
                    var action = moveActions[currentActionIndex];

                    if(action.time > timer)
                        break;

                    UseAction(action);
                    currentActionIndex++;
                }

                if(currentActionIndex >= moveActions.Count)
                    hasUncompleteMoves = false;
            }

            timer += deltaTime;

            // With a repeat duration of 5, the timer and the action index reset to 0 once the
            // timer reaches 5, and the actions play again from the start.
            if(outmapUnits.timerRepeatDuration > 0f && timer >= outmapUnits.timerRepeatDuration) {
                timer = 0f;
                currentActionIndex = 0;
            }
        }

        private void UseAction(OutmapUnits.MoveAction action) {
            // action.from is offset by sourcePointsIndexFrom to index outmapPoints, while
            // action.to indexes map points directly. With an offset of 10, a from of 12 selects
            // outmapPoints[2].
            int from = action.from - outmapUnits.sourcePointsIndexFrom;

            var points = Battle.current.gameplay;
            var pointFrom = points.outmapPoints[from];
            var pointTo = points.points[action.to];

            pointFrom.GoUnchecked(pointTo, action.count);
        }
    }
}
