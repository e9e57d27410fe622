/*
 * Drives the main play button from the local profile. The button reads Go or Charge, is enabled
 * only when the hero can play or goAnyway is set, and while offline is enabled only when
 * worksInOfflineMode allows it. While the button is shown, it listens for energy changes and
 * recomputes its state through UpdateState. Clicks are wrapped so that a player who cannot play is
 * sent to the energy panel's Charge instead of the real callback. SetGoAnyway and SetNoEnergyCheck
 * loosen these checks.
 */
using System;
using MW2.Extensions;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.Menu.MultiplayerRatingTab.Components;
using MW2.UI.Components;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Types;

namespace MW2.UI.Menu.Components
{
    public class GoButtonComponent : RaceChangedButtonComponent
    {
        /// <summary>
        /// Last state passed to SetGoButtonState; OnOfflineModeChanged enables the button only when
        /// this is true, so the offline check never re-enables a button that UpdateState turned
        /// off.
        /// </summary>
        private bool manualState = false;

        public bool worksInOfflineMode;

        public LinkerComponent energyPanelLinker;
        public EnergyPanelComponent energyPanel;

        public LocalizationKey keyGo;
        public LocalizationKey keyCharge;

        /// <summary>
        /// Set while OnOfflineModeChanged changes the enabled state; if that change raises
        /// OnInteractableChanged, the flag keeps the handler from calling OnOfflineModeChanged
        /// again.
        /// </summary>
        private bool manualChanging = false;

        private bool goAnyway;
        private bool noEnergy;

        public override void Setup(IComponentParameters parameters)
        {
            base.Setup(parameters);
        }

        public override void OnInit()
        {
            base.OnInit();

            if (this.energyPanelLinker != null)
            {
                // The panel found through the linker replaces any panel assigned directly.
                this.energyPanelLinker.Get<EnergyPanelComponent>(out this.energyPanel);
            }
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.OnOfflineModeChanged(OfflineManager.IsOfflineMode());

            if (this.energyPanel != null)
            {
                // Gives the panel OnCharge as its callback, so a finished charge recomputes the
                // button.
                this.energyPanel.SetInfo(this.OnCharge);

                var profile = SocialUtils.GetActive().GetLocalProfile();
                profile.AddCallback(CallbackEventType.EnergyChanged, this.OnEnergyChanged);
                // Raising EnergyChanged right after subscribing lets OnEnergyChanged run once with
                // the current profile.
                profile.RaiseCallback(CallbackEventType.EnergyChanged, false);

                this.SetEnergyState(true);
            }
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();
            
            if (this.energyPanel != null)
            {
                var profile = SocialUtils.GetActive().GetLocalProfile();
                // Removes the subscription made in OnShowBegin, under the same energyPanel
                // condition.
                profile.RemoveCallback(CallbackEventType.EnergyChanged, this.OnEnergyChanged);
            }
        }

        public override IButtonComponent SetCallback(Action callback)
        {
            return base.SetCallback(() =>
            {
                var notEmpty = this.energyPanel != null;
                if (notEmpty == true)
                {
                    var profile = SocialUtils.GetActive().GetLocalProfile();

                    var heroBought = profile.GetHeroItem().CanPlay() == true;
                    var playable =
                        heroBought &&
                        (profile.HasFlag(User.UserFlags.EnergyUnlim) == true || profile.energy > 0);

                    // Example: with energy 0, no EnergyUnlim flag and both overrides off, playable
                    // is false, so the click opens Charge and the wrapped callback never runs;
                    // when energyPanel is null, the callback always runs.
                    if (this.noEnergy == false && this.goAnyway == false && playable == false)
                    {
                        this.energyPanel.Charge();
                        return;
                    }
                }

                callback.Invoke();
            });
        }

        public void SetGoAnyway(bool state)
        {
            this.goAnyway = state;

            this.UpdateState();
        }

        public void SetNoEnergyCheck(bool state)
        {
            this.noEnergy = state;

            this.UpdateState();
        }

        public void SetGoButtonState(bool state)
        {
            this.manualState = state;
            this.SetEnabledState(this.manualState);
        }

        private void OnCharge()
        {
            this.UpdateState();
        }

        private void OnEnergyChanged(IProfile profile)
        {
            this.UpdateState();
        }

        public void SetEnergyState(bool state)
        {
            if (this.energyPanelLinker != null)
            {
                this.energyPanelLinker.ShowHide(state);
            }

            this.UpdateState();
        }

        public bool UpdateState()
        {
            // heroBought is the constant true, so heroBought2 is simply whether the hero item can
            // play.
            var heroBought = true;

            var profile = SocialUtils.GetActive().GetLocalProfile();

            var heroBought2 = profile.GetHeroItem().CanPlay() == heroBought;
            var playable =
                heroBought2 &&
                (profile.HasFlag(User.UserFlags.EnergyUnlim) == true || profile.energy > 0);

            // Shows the Charge label under the same condition in which SetCallback redirects a
            // click to Charge.
            this.SetText(this.noEnergy == false && this.goAnyway == false && playable == false
                ? this.keyCharge
                : this.keyGo);
            // The enabled state depends only on the hero being playable or on goAnyway; having no
            // energy keeps the button clickable so the click can reach Charge.
            this.SetGoButtonState(this.goAnyway == true || heroBought2 == heroBought);

            if (this.energyPanel != null)
            {
                // The panel shows only when its linker, if any, is visible, the hero can play and
                // energy is limited.
                this.energyPanel.ShowHide((this.energyPanelLinker == null || this.energyPanelLinker.IsVisibleSelf() == true) &&
                                          heroBought2 != false &&
                                          profile.HasFlag(User.UserFlags.EnergyUnlim) == false);
            }

            return this.goAnyway == true || heroBought2 == heroBought;
        }

        public override void OnManualEvent<T>(T data)
        {
            base.OnManualEvent(data);

            if (data is IOfflineModeChanged)
            {
                this.OnOfflineModeChanged((data as IOfflineModeChanged).offlineMode);
            }
        }

        public override void OnInteractableChanged()
        {
            base.OnInteractableChanged();
            if (this.manualChanging == false)
            {
                this.OnOfflineModeChanged(OfflineManager.IsOfflineMode());
            }
        }

        public void OnOfflineModeChanged(bool offlineMode)
        {
            var heroBought = true;

            this.manualChanging = true;
            // Example: offline with worksInOfflineMode false, the button is disabled whatever
            // manualState is; online, it follows manualState.
            this.SetEnabledState((this.worksInOfflineMode == true || offlineMode == false) &&
                                 this.manualState == heroBought);
            this.manualChanging = false;
        }
    }
}
