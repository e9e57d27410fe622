namespace MW2.UI.Menu.TopMenu.Components {

    using System;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// Row of tab buttons. A click reports the tab (and sub tab 0); the owner marks which tab may
    /// still be pressed with SetIndexState. On first show the first tab is chosen.
    /// </summary>
    public class TabsComponent : WindowComponent {

        public ButtonComponent[] tabs;

        private Action<int, int> callback;
        private bool chosen;

        public override void OnInit() {

            base.OnInit();

            for (int i = 0; i < this.tabs.Length; ++i) {

                var index = i;
                this.tabs[i].SetCallback(() => this.Select(index, 0));

            }

        }

        public override void OnShowBegin() {

            base.OnShowBegin();

            if (this.chosen == false && this.tabs.Length > 0) this.Select(0, 0);

        }

        public void SetCallback(Action<int, int> callback) {

            this.callback = callback;

        }

        private void Select(int mainIndex, int subIndex) {

            this.chosen = true;
            if (this.callback != null) this.callback(mainIndex, subIndex);

        }

        /// <summary>
        /// selected true lets the tab be pressed again; the open tab is passed false.
        /// </summary>
        public void SetIndexState(int mainIndex, int subIndex, bool selected, bool animated) {

            this.tabs[mainIndex].SetEnabledState(selected);

        }

    }

}
