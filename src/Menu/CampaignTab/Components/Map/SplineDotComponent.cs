/*
 * A single dot on a spline path that blinks by tweening its CanvasGroup alpha from 0 to 1 and
 * back, repeating. The tween is tagged with the canvas group so StopBlink can remove it, and
 * StopBlink always leaves the dot invisible.
 */
namespace MW2.Menu.CampaignTab.Components.Map {
	using MW2;
	using MW2.Database;
	using MW2.UI.Components;
	using UnityEngine;
	using UnityEngine.UI.Windows;

	public class SplineDotComponent : RaceChangedImageComponent {

		public CanvasGroup canvasGroup;
		public float duration;

		public void StartBlink() {

			// Stopping first keeps repeated StartBlink calls from stacking tweens.
			this.StopBlink();
			if (TweenerGlobal.instance != null) {
				
				TweenerGlobal.instance.addTweenAlpha(this.canvasGroup, this.duration, 0f, 1f).tag(this.canvasGroup).ease(ME.Ease.InOutElastic).repeat().reflect();
				
			}

		}

		public void StopBlink() {

			if (TweenerGlobal.instance != null) {

				TweenerGlobal.instance.removeTweens(this.canvasGroup);

			}

			this.canvasGroup.alpha = 0f;

		}

	}

}
