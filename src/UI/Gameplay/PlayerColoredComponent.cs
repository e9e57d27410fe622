/*
 * Tints a set of images with a player's background colour; by default it uses the current battle's
 * first local player on init.
 */
namespace MW2.UI.Gameplay {
    using UI = UnityEngine.UI.Windows;

    public class PlayerColoredComponent : UI.WindowComponent {

        [UnityEngine.HeaderAttribute("Images to Change Color")]
        public UnityEngine.UI.Image[] images;

        [UnityEngine.HeaderAttribute("Player Colored Component")]
        public bool changeColorToMy = true;

        public override void OnInit() {

            base.OnInit();

            // Without a current battle the images keep their existing colours.
            if (this.changeColorToMy == true &&
                MW2.Gameplay.Battle.current != null) {

                this.SetPlayer(MW2.Gameplay.Battle.current.players.firstLocalPlayer);

            }

        }

        /// <summary>
        /// A null player leaves the colours unchanged.
        /// </summary>
        public void SetPlayer(MW2.Gameplay.Player player) {

            if (player != null) {

                this.SetColor(player.GetBackgroundColor());

            }

        }

        public void SetColor(UnityEngine.Color color) {

            for (int i = 0; i < this.images.Length; ++i) {

                this.images[i].color = color;

            }

        }

    }

}
