/*
 * Completes the owning tutorial screen when the battle's towers raise onFire. The handler is
 * attached at init rather than at show, so it stays subscribed while the window is hidden. It is
 * detached at deinit, but only if a battle still exists.
 */
using UnityEngine.UI.Windows;

namespace MW2.GameplayTutorial.Modules
{
    public class TowerStartFire : WindowModule
    {
        public TowerStartFire()
        {
        }

        public override void OnInit()
        {
            base.OnInit();

            Gameplay.Battle.current.towers.onFire += OnAction;
        }

        public override void OnDeinit(System.Action callback)
        {
            if (Gameplay.Battle.current != null)
            {
                Gameplay.Battle.current.towers.onFire -= OnAction;
            }

            base.OnDeinit(callback);
        }

        public void OnAction()
        {
            this.GetWindow<UI.GameplayTutorial.TutorialScreenBase>().Complete();
        }
    }
}
