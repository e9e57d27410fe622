/*
 * A list that shows a hero's skills. SetInfo only stores the hero and the items are rebuilt on
 * each show, so SetInfo must be called before the component is shown.
 */
using UnityEngine;
using System.Linq;

using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Types;
using UnityEngine.UI.Windows.Components;

using UnityEngine.UI;

namespace MW2.UI.Menu.Components {
    using MW2.Database;
    using MW2.UI.Character.Chooser;

    public class SkillsComponent : UnityEngine.UI.Windows.Components.ListComponent, IHeroInfoSet {

        public GridLayoutGroup gridLayoutGroup;

        private HeroInfo heroInfo;

        public void SetInfo(MW2.Database.HeroInfo heroInfo) {

            this.heroInfo = heroInfo;

        }

        public override void OnHideBegin() {

            base.OnHideBegin();

            this.gridLayoutGroup.childAlignment = TextAnchor.MiddleRight;

        }

        public override void OnShowBegin() {
            
            base.OnShowBegin();

            this.gridLayoutGroup.childAlignment = TextAnchor.MiddleLeft;

            // Null entries are removed first so the item indices follow the compacted array. For
            // example, skills [a, null, b] give two items, a and b.
            var skills = this.heroInfo.skills.Where(x => x != null).ToArray();
            this.SetItems<HeroSkillComponent>(skills.Length, (item, index) => {

                item.SetInfo(skills[index].GetSkill(), true);

            });

        }

    }

}
