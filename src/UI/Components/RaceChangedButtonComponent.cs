/*
 * Provides UI components that take their color from a race. Each one applies the race of the hero
 * on local profile 0 when showing begins and when its window opens, and switches to any IRaceInfo
 * that arrives as a manual event. OnRaceChanged is the single point each variant overrides to
 * choose what gets colored: the whole button, image or text, only the highlighted state, or only
 * the disabled image and label states.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Types;
using ColorState = UnityEngine.UI.Windows.Components.ColorState;

namespace MW2.UI.Components {
    public class RaceChangedButtonComponent : ButtonWithTipComponent {

        /// <summary>
        /// The race color is applied before the base show logic here, while on window open it is
        /// applied after the base call.
        /// </summary>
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

            // The is check guarantees that the as cast below is not null.
            if(data is IRaceInfo) {
                this.OnRaceChanged(data as IRaceInfo);
            }
        }

        public void ApplyCurrentRace() {
            this.OnRaceChanged(SocialUtils.GetActive().GetLocalProfile(0).GetHeroInfo().race);
        }

        public virtual void OnRaceChanged(IRaceInfo info) {
            this.SetColor(info.GetUIColor());
        }

    }

    public class RaceChangedButtonWithTipComponent<T> : ButtonWithTipComponent<T> where T : TipWindowType {

        /// <summary>
        /// Empty body with no base call, so nothing is done when the tip window's parameters are
        /// passed.
        /// </summary>
        public override void OnParametersPass(T window) {
        }

        public override void OnShowBegin() {
            this.ApplyCurrentRace();
            base.OnShowBegin();
        }

        public override void OnWindowOpen() {
            base.OnWindowOpen();
            this.ApplyCurrentRace();
        }

        public override void OnManualEvent<TData>(TData data) {
            base.OnManualEvent(data);

            if(data is IRaceInfo) {
                this.OnRaceChanged(data as IRaceInfo);
            }
        }

        public void ApplyCurrentRace() {
            this.OnRaceChanged(SocialUtils.GetActive().GetLocalProfile(0).GetHeroInfo().race);
        }

        public virtual void OnRaceChanged(IRaceInfo info) {
            this.SetColor(info.GetUIColor());
        }

    }

    public class RaceChangedDisabledButtonComponent : RaceChangedButtonComponent {
        
        /// <summary>
        /// Bit flags: Both is 3, the union of ImageState 1 and LabelState 2.
        /// </summary>
        public enum Change : byte {
            None = 0,
            ImageState = 1 << 0,
            LabelState = 1 << 1,

            Both = ImageState | LabelState,
        }

        [BitMaskAttribute(typeof(Change))]
        public Change changeAffected = Change.Both;

        /// <summary>
        /// Recolors only the Disabled state and leaves the other states as they are. With
        /// changeAffected set to ImageState (1), 1 &amp; ImageState is nonzero so the image is
        /// tinted, while 1 &amp; LabelState is 0 so the label keeps its color.
        /// </summary>
        public override void OnRaceChanged(IRaceInfo info) {

            if((this.changeAffected & Change.ImageState) != 0) {
                this.SetStateColor(ColorState.Disabled, info.GetUIColor());
            }

            if((this.changeAffected & Change.LabelState) != 0) {
                this.SetLabelStateColor(ColorState.Disabled, info.GetUIColor());
            }

        }

    }

    public class RaceChangedHighlightedBackButtonComponent : RaceChangedBackButtonComponent {

        /// <summary>
        /// Unlike the base, only the Highlighted state takes the race color.
        /// </summary>
        public override void OnRaceChanged(IRaceInfo info) {
            this.SetStateColor(ColorState.Highlighted, info.GetUIColor());
        }

    }

    public class RaceChangedHighlightedButtonComponent : RaceChangedButtonComponent {

        /// <summary>
        /// Same highlighted-only recolor, applied to the race-changed button with a tip.
        /// </summary>
        public override void OnRaceChanged(IRaceInfo info) {
            this.SetStateColor(ColorState.Highlighted, info.GetUIColor());
        }

    }

    public class RaceChangedImageComponent : ImageComponent {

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

        public void ApplyCurrentRace() {
            this.OnRaceChanged(SocialUtils.GetActive().GetLocalProfile(0).GetHeroInfo().race);
        }

        public virtual void OnRaceChanged(IRaceInfo info) {
            this.SetColor(info.GetUIColor());
        }

    }

    /// <summary>
    /// Adds no members, so it behaves exactly like ProgressComponent.
    /// </summary>
    public class RaceChangedProgressComponent : ProgressComponent {



    }

    public class RaceChangedTextComponent : TextComponent {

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

        public void ApplyCurrentRace() {
            this.OnRaceChanged(SocialUtils.GetActive().GetLocalProfile(0).GetHeroInfo().race);
        }

        /// <summary>
        /// Sets the text color rather than a component color.
        /// </summary>
        public virtual void OnRaceChanged(IRaceInfo info) {
            this.SetTextColor(info.GetUIColor());
        }

    }

}
