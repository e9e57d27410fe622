/*
 * Player modifier tied to a stolen skill. While it holds stolenSkillData, using another skill of
 * the same owner with that data makes the owner use the stolen skill and ends this modifier. Use
 * refuses a second instance on the same owner, and ChangeSkillIcon rewrites the skill slot in both
 * HUD places that show the owner's skills.
 */
using System.Linq;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.UI.Character.Chooser;
using MW2.UI.Gameplay.Gameplay;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
    public class PlayersStealSkill : SkillPlayersModificatorInfoBase {

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : PlayersModificatorBase {
            private SkillData stolenSkillData;

            public Modificator(SkillModificatorInfoBase infoBase) : base(infoBase) { }
            
            public override ModificatorBase Clone() {
                var item = base.Clone() as Modificator;
                if (item == null) return null;
                item.stolenSkillData = this.stolenSkillData;
                return item;
            }

            protected override bool Use() {
                if (base.Use() == false) return false;
                // Another instance of this modifier on the owner makes the use fail, so a second
                // instance on the same owner does not take effect.
                var sameModificator = this.owner.GetFirstOrDefaultModificator<PlayersStealSkill.Modificator>(x => x != this);
                if (sameModificator != null) {
                    return false;
                }

                return this.StealSkill();
            }

            private bool StealSkill() {
                return true;
            }

            private void ChangeSkillIcon(SkillItem item) {
                var gameplayScreen = Battle.current.GetRoot().GetWindow<GameplayScreen>();
                var hud = gameplayScreen.GetHUD();
                
                HeroInfoComponent hero = hud.activeHeroViews.FirstOrDefault(x => x.player == this.owner);
                // The slot index of this skill element picks the matching item in both HUD
                // components.
                var index = this.skillElement.index;
                if (hero != null) {
                    var component = hero.GetPlayerSkills();
                    var componentItem = component.GetItem<HeroSkillComponent>(index);
                    if (componentItem != null) {
                        componentItem.SetInfo(item);
                        componentItem.UpdateSkillImages();
                    }
                }
                
                // The per-player skills component is looked up by the owner's index and is updated
                // only if it belongs to the owner.
                var skillsComponent = hud.GetHeroSkillsComponent(this.owner.index);
                if (skillsComponent == null) return;
                if (skillsComponent.owner != this.owner) return;
                var skillComponent = skillsComponent.GetItem<HeroSkillComponent>(index);
                if (skillComponent != null) {
                    skillComponent.SetInfo(item);
                    skillComponent.UpdateSkillImages();
                }

            }

            public override void OnAnotherModificatorUsed(ModificatorBase modificator) {
                base.OnAnotherModificatorUsed(modificator);
                // Reacts only to modifiers of the same owner whose skill data is the stolen one.
                if (modificator.owner != this.owner) return;
                if (modificator.skillElement.skillItem.skillData != this.stolenSkillData) return;
                this.UseStolenSkill();
            }

            private bool UseStolenSkill() {
                // The slot is first set back to this element's own skill item, even when nothing
                // was stolen. Then the stolen skill is used once and cleared so it cannot fire
                // again, and the element is deactivated.
                this.ChangeSkillIcon(this.skillElement.skillItem);
                if (this.stolenSkillData == null) return false;
                this.owner.UseSkill(this.stolenSkillData);
                this.stolenSkillData = null;
                this.skillElement.Deactivate(this);
                return false;
            }

        }

    }
}
