/*
 * Gives the match cooldown for each AI difficulty, with a single value for multiplayer that takes
 * priority over difficulty.
 */
using MW2.Gameplay;
using MW2.Gameplay.Modules.AI;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Database.Map
{
    public class MapTimeModModule : MapModuleBase
    {
        public float easyModeCooldown = 300.0f;
        public float normalModeCooldown = 240.0f;
        public float hardModeCooldown = 180.0f;
        public float expertModeCooldown = 90.0f;
        public float multiplayerModeCooldown = 300.0f;
        
        public float GetCooldown(AIComplexity complexity, bool multiplayer)
        {
            if (multiplayer)
            {
                return this.multiplayerModeCooldown;
            }
            
            switch (complexity)
            {
                case AIComplexity.Easy   : return this.easyModeCooldown;
                case AIComplexity.Normal : return this.normalModeCooldown;
                case AIComplexity.Hard   : return this.hardModeCooldown;
                case AIComplexity.Expert : return this.expertModeCooldown;
            }

            // Any difficulty outside the four listed falls back to the Easy cooldown.
            return this.easyModeCooldown;
        }
    }
}
