/*
 * Abstract base for AI tuning records, holding the complexity tier, skill use and four skill-slot
 * wait durations. Each subclass names its algorithm through GetAlgorithm, and AIManager matches
 * records against it.
 */
using MW2.Gameplay.Modules.AI;
using MW2.Managers;

namespace MW2.Database
{
    public abstract class AIComplexityInfo : DatabaseItem<AIComplexityInfo>
    {
        public AIComplexity complexity;
        public bool useSkills = true;
        public float skillSlotAwaitDuration1 = 90f;
        public float skillSlotAwaitDuration2 = 60f;
        public float skillSlotAwaitDuration3 = 30f;
        public float skillSlotAwaitDuration4 = 15f;

        public abstract Algorithm GetAlgorithm();
    }
}
