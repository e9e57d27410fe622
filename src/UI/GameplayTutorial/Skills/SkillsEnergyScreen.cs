/*
 * Completes the step once the first local player's skill energy reaches the needed amount,
 * checking every frame in LateUpdate. The amount comes from OnParametersPass and falls back to
 * waitForEnergy when negative.
 */
using MW2.Gameplay;
using MW2.Gameplay.Scene;
using UnityEngine;

namespace MW2.UI.GameplayTutorial.Skills
{
    public class SkillsEnergyScreen : TutorialScreenBase
    {
        float needEnergy = -1;
        public float waitForEnergy = -1;

        public SkillsEnergyScreen()
        {
        }

        public void OnParametersPass(float needEnergy = -1)
        {
            this.needEnergy = needEnergy;
            this.OnEmptyPass();
        }

        public override void OnEmptyPass()
        {
            base.OnEmptyPass();

            if (this.needEnergy < 0)
            {
                this.needEnergy = this.waitForEnergy;
            }
        }

        public void LateUpdate()
        {
            if (Battle.current != null)
            {
                float energy = Battle.current.players.firstLocalPlayer.skillEnergy;

                // Example: with needEnergy 50, energy 49.5 keeps waiting and 50 completes.
                if (energy >= this.needEnergy)
                {
                    this.Complete();
                }
            }
        }
    }
}
