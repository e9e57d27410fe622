/*
 * Groups the loaded AI tuning records by complexity tier after authentication and answers lookups
 * by algorithm and tier. Slot 0 of the table is replaced with every record, and GetFirst falls
 * back to AIComplexity.Any when the requested tier has nothing for the algorithm. The table must
 * be built before any static lookup runs.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Gameplay.Modules.AI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MW2.Managers
{
    public class AIManager : BaseManager<AIManager>
    {
        /// <summary>
        /// One slot per AIComplexity value, indexed by that value cast to int.
        /// </summary>
        private readonly AIComplexityInfo[][] complexities = new AIComplexityInfo[Enum.GetValues(typeof(AIComplexity)).Length][];

        public override IEnumerator InitializeAfterAuth(Action callback)
        {
            var infos = DatabaseManager.GetFiltered<AIComplexityInfo>();
            for (int i = 0; i < complexities.Length; i++)
            {
                complexities[i] = infos.Where(x => (int)x.complexity == i).ToArray();
            }
            // Overwrites the bucket built for value 0 with all records; EnableSkillsUsing relies
            // on this.
            complexities[0] = infos;

            return base.InitializeAfterAuth(callback);
        }

        public static AIComplexity GetAIComplexityById(long id)
        {
            return DatabaseManager.GetFilteredFirst<BotFriendInfo>(x => x.data.userId == id).aiComplexity;
        }

        /// <summary>
        /// Example: asking for Bishop in a tier without a Bishop record retries with Any, and the
        /// Any call returns null instead of recursing, which ends the chain.
        /// </summary>
        public static AIComplexityInfo GetFirst(Algorithm algorithm, AIComplexity aiComplexity = AIComplexity.Any)
        {
            AIComplexityInfo[] aiComplexities = instance.complexities[(int)aiComplexity];
            if (aiComplexities.Length == 0)
            {
                if (aiComplexity == AIComplexity.Any) return null;
                return GetFirst(algorithm, AIComplexity.Any);
            }
            var result = aiComplexities.FirstOrDefault(x => x.GetAlgorithm() == algorithm);

            if (result != null) return result;
            if (aiComplexity == AIComplexity.Any) return null;
            return GetFirst(algorithm, AIComplexity.Any);
        }

        public static AIComplexityInfo GetRandomInfo(Algorithm algorithm, AIComplexity complexity = AIComplexity.Any)
        {
            AIComplexityInfo[] aiComplexities = instance.complexities[(int)complexity];
            if (aiComplexities.Length == 0) return null;
            // Returns null when no record in the tier matches the algorithm.
            return aiComplexities.Where(x => x.GetAlgorithm() == algorithm).Shuffle().FirstOrDefault();
        }

        public void EnableSkillsUsing(bool enableUsing)
        {
            // Slot 0 holds every record, so the flag is set on the same instances that GetFirst
            // and GetRandomInfo return.
            for (int i = 0; i < complexities[0].Length; i++)
            {
                complexities[0][i].useSkills = enableUsing;
            }
        }
    }
}
