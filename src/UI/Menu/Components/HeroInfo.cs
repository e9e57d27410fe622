/*
 * Two components that display a hero. AllianceComponent only writes the hero's title into a
 * caption. HeroInfoComponent fetches that header through a linker at init, shows the hero's movie
 * or still image, and shows itself for a hero or hides itself for null. While shown, it subscribes
 * to hero-change events of local profile 0 and raises a charge-time event on show; the handler it
 * registers has an empty body.
 */
using UnityEngine;

using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Types;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Menu.Components {
    using MW2.Database;
    using MW2.Managers.SocialPlatforms;
    using MW2.Managers;

    public class AllianceComponent : WindowComponent {

        public TextComponent heroCaption;

        public void SetInfo(HeroInfo heroInfo) {

            this.heroCaption.SetText(heroInfo.title);

        }

    }

    public class HeroInfoComponent : WindowComponent {

        public ImageComponent heroView;
        public LinkerComponent headerLink;
        public TextComponent hireTill;

        private AllianceComponent header;
        private HeroInfo heroInfo;
        public bool playMovieTexture = true;

        public override void OnInit() {

            base.OnInit();

            if (this.headerLink != null) {

                this.headerLink.Get<AllianceComponent>(ref this.header);

            }

        }

        public override void OnShowBegin() {
            
            base.OnShowBegin();

            // Removing the handler before adding it keeps a repeated show from registering it
            // twice.
            SocialUtils.GetActive().GetLocalProfile(0).RemoveCallback(CallbackEventType.HeroChanged, this.OnHeroChanged);
            SocialUtils.GetActive().GetLocalProfile(0).AddCallback(CallbackEventType.HeroChanged, this.OnHeroChanged);
            SocialUtils.GetActive().GetLocalProfile(0).RaiseCallback(CallbackEventType.HeroChargeTimeChanged, immediately: false);

        }

        public override void OnHideBegin() {
            
            base.OnHideBegin();

            SocialUtils.GetActive().GetLocalProfile(0).RemoveCallback(CallbackEventType.HeroChanged, this.OnHeroChanged);
            // Clearing the hero makes the next SetInfo count as a change, even when it is given
            // the same hero.
            this.heroInfo = null;

        }

        public void SetInfo(HeroInfo heroInfo, bool forced = false) {

            // This is a reference comparison: the same object without forced returns early and
            // nothing is refreshed.
            var changed = this.heroInfo != heroInfo;
            if (changed == false && forced == false) return;

            this.heroInfo = heroInfo;
            if (this.heroInfo != null) {

                if (this.header != null) {

                    this.header.SetInfo(heroInfo);

                }

                if (this.heroView != null) {

                    if (this.playMovieTexture == true) {
                        
                        this.heroView.SetMovieTexture(this.heroInfo.movieTextureResource, () => this.heroView.Play());

                    } else {
                        
                        this.heroView.SetImage(this.heroInfo.mainTextureResource);

                    }
                    
                }
                
                // The reset-animation flag is true only when the hero object differs, so a forced
                // refresh of the same hero passes false.
                this.Show(AppearanceParameters.Default().ReplaceResetAnimation(changed));

            } else {

                this.Hide();

            }

            this.OnHeroChanged(SocialUtils.GetActive().GetLocalProfile(0));
            
        }

        private void OnHeroChanged(IProfile profile) {

        }

    }

}
