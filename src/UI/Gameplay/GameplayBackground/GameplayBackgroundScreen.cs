/*
 * Backs the gameplay background screen with a layout image. It finds the background image on init,
 * and at load begin sets it to the current battle map's background, then calls the callback at
 * once.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Gameplay.GameplayBackground
{
    public class GameplayBackgroundScreen : GameplayBackgroundScreenBase
    {
        private ImageComponent background;

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent<ImageComponent>(out this.background, LayoutTag.Background);
        }

        public ImageComponent GetImageComponent()
        {
            return this.background;
        }

        public void OnLoadBegin(System.Action callback)
        {
            this.background.SetImage(MW2.Gameplay.Battle.current.map.preferences.background);

            callback();
        }

        public void OnLoadEnd()
        {

        }
    }
}
