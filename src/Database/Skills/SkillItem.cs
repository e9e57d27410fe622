namespace MW2.Database.Skills {

    /// <summary>
    /// Runtime state of a skill of the older skill system (SkillInfo): its owner, the time since
    /// activation now and at the previous update, and its moving state while it follows the cursor.
    /// </summary>
    public class SkillItem {

        public enum MovingState : byte {

            None,
            Begin,
            Move,
            End,

        }

        public MW2.Gameplay.Player owner;
        public float currentTime;
        public float lastTime;
        public MovingState movingState;

        public MovingState GetMovingState() {

            return this.movingState;

        }

    }

}
