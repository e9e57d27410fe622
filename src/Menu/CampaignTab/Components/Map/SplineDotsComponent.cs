/*
 * Draws a dotted path between two map points. Generate fits a spline through the points array and
 * spawns hidden dot copies of pointSource along it at equal spacing. ShowPoints then reveals the
 * dots, either at once or one after another with a pop-in that ends in blinking. Clear removes the
 * tweens, stops each dot and recycles it. Generate and OnDeinit both call Clear, so regenerating
 * never leaves old dots behind.
 */
namespace MW2.Menu.CampaignTab.Components.Map {
	using System.Collections.Generic;
	using MW2.Gameplay.Modules.Routes;
	using UnityEngine;
	using UnityEngine.UI.Windows;

	public class SplineDotsComponent : WindowComponent {

		[Header("Spline Dots Component")]
		public PointComponent from;
		public PointComponent to;

		public float distanceBetweenPoints = 50f;
		public Vector2[] points;
		public Spline spline;

		public SplineDotComponent pointSource;

		private List<SplineDotComponent> items = new List<SplineDotComponent>();

		public void Generate() {
			
			this.spline = new Spline(1);
			this.spline.SetPoints(this.points);
			this.spline.Recalculate();

			this.Clear();

			var distance = this.distanceBetweenPoints;
			// Dots sit at whole multiples of the spacing, strictly below the spline length, with
			// none at the start. For example, a length of 180 with spacing 50 places dots at 50,
			// 100 and 150. The spacing must be positive for the loop to end.
			while (distance < this.spline.length) {

				var pos = this.spline.InterpolateByDistance(distance, 0f, 0, true);
				var point = pointSource.Spawn();
				point.SetParent(this, true);
				point.SetTransformAs(this.pointSource);
				point.GetRectTransform().anchoredPosition = pos;
				// Dots stay inactive until ShowPoints turns them on.
				point.gameObject.SetActive(false);
				this.items.Add(point);
				this.RegisterSubComponent(point);
				distance += this.distanceBetweenPoints;

			}
			
		}

		public override void OnDeinit(System.Action callback) {
			
			base.OnDeinit(callback);
			
			this.Clear();
			
		}
		
		public void Clear() {

			if (TweenerGlobal.instance != null) {
				
				// This removes the tweens that ShowPoints tagged with this component.
				TweenerGlobal.instance.removeGroup(this);

			}
			for (int i = 0; i < this.items.Count; ++i) {

				if (this.items[i] != null) {

					this.items[i].StopBlink();
					this.items[i].Recycle();

				}

			}
			this.items.Clear();
			
		}

		public void ShowPoints(float time) {
			
			// A time of zero shows every dot fully opaque at once, without blinking.
			if (time == 0f) {

				for (int i = 0; i < this.items.Count; ++i) {

					var item = this.items[i];
					item.StopBlink();
					item.canvasGroup.alpha = 1f;
					item.gameObject.SetActive(true);

				}
				return;

			}

			// The time is spread evenly over the dot start times. For example, a time of 2 with 4
			// dots starts them at 0, 0.5, 1 and 1.5 s, and each dot fades in and shrinks from
			// double size over 0.5 s.
			var step = (time / this.items.Count);
			var delay = 0f;
			var tweenTime = 0.5f;
			for (int i = 0; i < this.items.Count; ++i) {

				var item = this.items[i];
				item.gameObject.SetActive(false);
				var image = item.GetImageSource();
				TweenerGlobal.instance.addTweenAlpha(image, tweenTime, 0f, 1f).delay(delay).onBegin((obj) => { obj.gameObject.SetActive(true); }).tag(image, this);
				// Blinking starts only after the scale tween completes.
				TweenerGlobal.instance.addTweenScaleXY(item.transform, tweenTime, Vector3.one * 2f, Vector3.one).delay(delay).onBegin((obj) => { obj.gameObject.SetActive(true); }).tag(image, this).onComplete(() => { item.StartBlink(); });
				delay += step;
				
			}
			
		}

	}
	
}
