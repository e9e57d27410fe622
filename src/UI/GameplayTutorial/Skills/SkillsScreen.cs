/*
 * Completes the step when the first local player uses the expected skill. It can also require that
 * a given building was affected or that enough units were. The id comes from OnParametersPass,
 * falls back to waitForSkillId, and is resolved to skill data when showing begins. On completion
 * it can also set the player's skill energy.
 */
using System.Linq;
using MW2.Database;
using MW2.Database.EnergySkills;
using MW2.Gameplay;
using MW2.Gameplay.Modules;
using MW2.Gameplay.Scene;
using UnityEngine;

namespace MW2.UI.GameplayTutorial.Skills
{
    public class SkillsScreen : TutorialScreenBase
    {
        SkillData skill = null;
        long skillId = -1;
        public long waitForSkillId = -1;
        /// <summary>
        /// A value of zero or less leaves energy unchanged on completion.
        /// </summary>
        public float setEnergyOnComplete = -1;
        /// <summary>
        /// A value of -1, or any negative value, disables the building check.
        /// </summary>
        public int buildingIndexAffected = -1;
        /// <summary>
        /// A value of zero or less disables the unit count check.
        /// </summary>
        public int unitsCountAffected = -1;

        public SkillsScreen()
        {
        }

        public void OnParametersPass(long skillId = -1)
        {
            this.skillId = skillId;
            this.OnEmptyPass();
        }

        public override void OnEmptyPass()
        {
            base.OnEmptyPass();

            if (this.skillId == -1)
            {
                this.skillId = this.waitForSkillId;
            }
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            // If this lookup returns null, any used skill passes the skill match in OnSkillUsed.
            this.skill = Battle.current.skills.GetInfo(this.skillId);
            Battle.current.players.firstLocalPlayer.onSkillUsed.AddListener(this.OnSkillUsed);
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();

            if (Battle.current != null)
            {
                Battle.current.players.firstLocalPlayer.onSkillUsed.RemoveListener(this.OnSkillUsed);
            }
        }

        private void OnSkillUsed(Player owner, SkillItem skillItem)
        {
            if (this.skill == null || this.skill == skillItem.skillData)
            {
                // Example: with buildingIndexAffected 3 and last affected buildings {1, 2}, it
                // returns without completing and waits for the next skill use.
                if (this.buildingIndexAffected >= 0 && !Battle.current.skills.GetLastAffectedBuildings().Contains(this.buildingIndexAffected))
                {
                    return;
                }

                if (this.unitsCountAffected > 0 && Battle.current.skills.lastAffectedUnitsCount < this.unitsCountAffected)
                {
                    return;
                }

                if (this.setEnergyOnComplete > 0f)
                {
                    Battle.current.players.firstLocalPlayer.skillEnergy = this.setEnergyOnComplete;
                }

                this.Complete();
            }
        }
    }
}
