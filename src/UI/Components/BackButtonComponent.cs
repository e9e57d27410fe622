/*
 * Makes a button act as a back button by routing clicks and per-frame updates, together with the
 * owning window, to a BackButtonBehaviour, and adds a subclass that tints that button with the
 * local player's race color.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Events;
using UnityEngine.UI.Windows.Types;
using ColorState = UnityEngine.UI.Windows.Components.ColorState;

namespace MW2.UI.Components {
    public class BackButtonComponent : ButtonComponent {

        [Header("Back Button")]
        public BackButtonBehaviour behaviour = new BackButtonBehaviour();

        public override void OnInit() {
            base.OnInit();
            // A click goes to the behaviour with the window, and the behaviour reports back
            // through OnClick, so the button's own click handling runs from the behaviour.
            this.SetCallback(this.SendClick);
            this.behaviour.SetCallback(this.OnClick);
        }

        public void LateUpdate() {

            this.behaviour.LateUpdate(this.GetWindow());
            
        }

        public void SendClick() {

            this.behaviour.OnClick(this.GetWindow());
            
        }

    }

    public class RaceChangedBackButtonComponent : BackButtonComponent {

        public override void OnShowBegin() {
            this.ApplyCurrentRace();
            base.OnShowBegin();
        }

        public override void OnWindowOpen() {
            base.OnWindowOpen();
            this.ApplyCurrentRace();
        }

        public override void OnManualEvent<T>(T data) {
            base.OnManualEvent(data);
            if(data is IRaceInfo) {
                this.OnRaceChanged(data as IRaceInfo);
            }
        }

        /// <summary>
        /// Reads the race of the hero on local profile 0 of the active social platform.
        /// </summary>
        public void ApplyCurrentRace() {
            this.OnRaceChanged(SocialUtils.GetActive().GetLocalProfile(0).GetHeroInfo().race);
        }

        public virtual void OnRaceChanged(IRaceInfo info) {
            this.SetColor(info.GetUIColor());
        }
    }
}
