namespace MW2.Gameplay.Modules.AI {

    /// <summary>
    /// How bots see skills: each skill data names its bot skill type and whether it helps or harms
    /// the units it touches.
    /// </summary>
    public class AISkillAssistant {

        /// <summary>
        /// None means the bots do not treat the skill specially; Chicken turns units into
        /// chickens, which needs the chicken sprites loaded.
        /// </summary>
        public enum SkillType : byte {

            None = 0,
            Chicken = 1

        }

        public enum AffectType : byte {

            None = 0,
            Positive = 1,
            Negative = 2

        }

    }

}
