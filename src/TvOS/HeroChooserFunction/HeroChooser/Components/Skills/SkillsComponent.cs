/*
 * Fills a list with one SkillItemComponent per skill of a hero, resolving each entry through
 * GetSkill and showing each row as soon as it is filled.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.TvOS.HeroChooserFunction.HeroChooser.Components.Skills {

    public class SkillsComponent : ListComponent {

        public void SetInfo(HeroInfo info, ProfileHero profileHero) {

            this.SetItems<SkillItemComponent>(info.skills.Length, (item, index) => {

                item.SetInfo(info.skills[index].GetSkill());
                item.Show();
                
            });

        }

    }

}
