/*
 * Completes the owning tutorial screen when the battle HUD reports that its building menu was
 * shown or hidden, as actionType chooses. The listener is attached when showing begins. It is
 * removed from both events when hiding begins, so cleanup works for either choice.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.UI.Gameplay.HUD;
using MW2.Gameplay;
using MW2.Gameplay.Scene;

namespace MW2.GameplayTutorial.Modules
{
    public class CloseByUpgradeMenu : WindowModule
    {
        public enum ActionType
        {
            Shown,
            Closed
        }

        /// <summary>
        /// Shown listens to onBuildingMenuShown, and Closed listens to onBuildingMenuHidden.
        /// </summary>
        public ActionType actionType = ActionType.Shown;

        public CloseByUpgradeMenu()
        {
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            switch (this.actionType)
            {
                case ActionType.Shown:
                    Battle.current.GetRoot().hudScreen.onBuildingMenuShown.AddListener(this.OnBuildingMenuActionComplete);
                    break;
                case ActionType.Closed:
                    Battle.current.GetRoot().hudScreen.onBuildingMenuHidden.AddListener(this.OnBuildingMenuActionComplete);
                    break;
            }
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();
            // Both events are cleared without checking actionType, so cleanup does not depend on
            // which one was used.
            Battle.current.GetRoot().hudScreen.onBuildingMenuShown.RemoveListener(OnBuildingMenuActionComplete);
            Battle.current.GetRoot().hudScreen.onBuildingMenuHidden.RemoveListener(OnBuildingMenuActionComplete);
        }

        private void OnBuildingMenuActionComplete(BuildingMenuComponent buildingMenu)
        {
            // The menu argument is ignored, so any matching show or hide completes the step.
            OnMenuOppened();
        }

        private void OnMenuOppened()
        {
            this.GetWindow<UI.GameplayTutorial.TutorialScreenBase>().Complete();
        }
    }
}
