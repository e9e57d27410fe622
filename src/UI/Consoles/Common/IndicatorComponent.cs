/*
 * Swaps between two child progress indicators according to a list-loading value: the first shows
 * before loading starts, the second while it is partway, and both hide at 100.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins;
using UnityEngine.UI.Windows.Plugins.Flow;
using MW2.Database.Managers;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.Types;
using MW2.UI.Mobile.Profile.Statistics.Components;

namespace MW2.UI.Consoles.Common {
    public class IndicatorComponent : ProgressComponent, IListLoadingProgressValue {
        public ProgressComponent progress1;
        public ProgressComponent progress2;

        public override void OnInit() {
            
            base.OnInit();
            // Both children start hidden, so only OnShowBegin and SetValue decide which one
            // appears.
            this.progress1.showOnStart = false;
            this.progress2.showOnStart = false;
            
        }

        public override void OnShowBegin() {
            
            base.OnShowBegin();
            
            progress1.Show();
            progress2.Hide();

        }

        void IListLoadingProgressValue.SetValue(int value) {

            // Only exact 0 and 100 are special cases. Any other value, including negatives or
            // values above 100, shows the second indicator.
            if (value == 0) {

                this.progress1.Show();
                this.progress2.Hide();

            } else if (value == 100) {

                this.progress1.Hide();
                this.progress2.Hide();

            } else {

                this.progress1.Hide();
                this.progress2.Show();

            }
            
        }

    }

}
