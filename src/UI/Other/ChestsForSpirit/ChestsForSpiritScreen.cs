/*
 * Shows count buttons, one of which hides the spirit, chosen at random on each show. Picking the
 * spirit's index waits for the network video-ad callback and then hides the window. Picking any
 * other index shows a video ad when one is available. That button is disabled in one ad callback
 * and the spirit is re-rolled in the other two. If no ad can show, the window hides.
 */
namespace MW2.UI.Other.ChestsForSpirit {

    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Modules;

    public class ChestsForSpiritScreen : ChestsForSpiritScreenBase {

        private UnityEngine.UI.Windows.Components.ListComponent list;
        private int spirit;

        /// <summary>
        /// Number of buttons created and the exclusive upper bound of the random spirit index.
        /// </summary>
        public int count = 3;
        
        public override void OnInit() {
            
            base.OnInit();
            
            this.GetLayoutComponent(out this.list);

        }

        public override void OnShowBegin() {
            
            base.OnShowBegin();

            this.RefreshSpirits();

            this.list.SetItems<UnityEngine.UI.Windows.Components.ButtonComponent>(this.count, (item, index) => {

                item.SetCallback(() => {

                    this.OnItemClick(index);

                });

            });

        }

        private void RefreshSpirits() {
            
            // Random.Range with int bounds excludes the upper bound, so with count 3 the spirit
            // lands on 0, 1 or 2, matching the button indices.
            this.spirit = Random.Range(0, this.count);
            
        }

        private void OnItemClick(int index) {

            if (this.spirit == index) {
                
                // Registers a callback with the network manager rather than showing an ad here;
                // the window hides when that callback fires, whatever its result.
                Managers.NetworkManager.OnVideoAdFinished((result) => {

                    this.Hide();

                });

            } else {

                if (UnityEngine.UI.Windows.Plugins.Ads.Ads.CanShow() == true) {
                
                    UnityEngine.UI.Windows.Plugins.Ads.Ads.Show("video", null, () => {

                        this.list.GetItem<UnityEngine.UI.Windows.Components.ButtonComponent>(index).SetDisabled();
                    
                    }, this.RefreshSpirits, this.RefreshSpirits);

                } else {
                    
                    this.Hide();
                    
                }
                
            }

        }

    }

}
