/*
 * A tabbed panel in which each main tab index opens the content linker at the same index. On a tab
 * change, the previous content is hidden and its tab state is set again. Then the new tab's state
 * is set and its content is shown; both content changes are forced and manual, and the tab state
 * changes are not animated.
 */
using UnityEngine;

using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Types;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Menu.Components {
    using MW2.UI.Menu.TopMenu.Components;

    public class HeroesPanelComponent : WindowComponent {

        public LinkerComponent tabsLinker;
        private TabsComponent tabs;

        public LinkerComponent[] content;

        private MW2.Database.HeroInfo heroInfo;

        /// <summary>
        /// -1 means no tab has been opened yet, so the first selection hides nothing.
        /// </summary>
        private int lastIndex = -1;

        public override void OnInit() {

            base.OnInit();

            this.tabsLinker.Get<TabsComponent>(ref this.tabs);
            this.tabs.SetCallback(this.OnTabSelect);

        }

        private void OnTabSelect(int mainIndex, int subIndex) {

            if (this.lastIndex >= 0) {

                this.content[this.lastIndex].Hide(AppearanceParameters.Default().ReplaceForced(forced : true).ReplaceManual(manual: true));
                this.tabs.SetIndexState(this.lastIndex, -1, selected : true, animated : false);

            }

            this.lastIndex = mainIndex;
            this.tabs.SetIndexState(this.lastIndex, subIndex, selected : false, animated : false);

            // mainIndex indexes content directly, so every tab needs a matching entry in content.
            this.content[this.lastIndex].Show(AppearanceParameters.Default().ReplaceForced(forced : true).ReplaceResetAnimation(forced: true).ReplaceManual(manual: true));

        }

    }

}
