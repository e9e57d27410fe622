/*
 * One movie entry in a carousel. SetInfo shows the preview and the locked overlay, and wires the
 * play button only for unlocked movies. The carousel gives each item its index and a callback
 * through OnSelect, and clicking the item reports that index back. On selection, a coroutine waits
 * CAROUSEL_SELECT_TIME of unscaled time. If no newer selection started in the meantime, it shows
 * the play button for unlocked movies and calls onSelect. Deselection hides the play button.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;

namespace MW2.Menu.CampaignTab.Components.Map
{
	public class MoviesItemComponent : ButtonComponent, ICarouselItem, ICarouselItemCanvas, ICarouselItemSelectable, ICarouselItemAlpha
	{
		public ButtonComponent playButton;
		public CanvasLinker canvasLinker;
		public CanvasGroup canvasGroup;
        public WindowComponent lockedContainer;
        /// <summary>
        /// The wait in seconds before a selection takes effect.
        /// </summary>
        public const float CAROUSEL_SELECT_TIME = 0.1f;

		private Action<MoviesItemComponent> onSelect;

		private MW2.UI.Other.CarouselMovies.CarouselMoviesScreen.Movies.Movie movieInfo;

		public void SetInfo(MW2.UI.Other.CarouselMovies.CarouselMoviesScreen.Movies.Movie movieInfo, Action<MoviesItemComponent> onClick, Action<MoviesItemComponent> onSelect = null)
		{
			this.movieInfo = movieInfo;
			this.onSelect = onSelect;

			// The play button gets this callback only when the movie is unlocked; locked movies
			// have their callbacks cleared.
			if (this.movieInfo.locked)
				playButton.RemoveAllCallbacks();
			else
				playButton.SetCallback(() => {
					onClick(this);
				});

			lockedContainer.ShowHide(this.movieInfo.locked);
			
			this.SetImage(this.movieInfo.info.preview);
		}

        public bool IsLocked()
        {
            return movieInfo.locked;
        }

		public ResourceAuto GetMovie()
		{
			return movieInfo.info.movie;
		}

		void ICarouselItemCanvas.SetSiblingIndex(int index)
		{
			this.canvasLinker.orderDelta = index;
			this.canvasLinker.UpdateOrderDelta();
		}

		void ICarouselItemAlpha.SetCarouselAlpha(float value)
		{
			this.canvasGroup.alpha = value;
		}

		void ICarouselItem.OnSelect(int index, Action<int> callback)
		{
			this.index = index;
			this.onSelectInternal = callback;
		}

		private int index;
		private Action<int> onSelectInternal;

		public override void OnClick()
		{
			base.OnClick();

			// base.OnClick runs first; the index is reported only while the item is interactable.
			if (this.IsInteractable() == false)
				return;

			if (this.onSelectInternal != null)
				this.onSelectInternal(this.index);
		}

		/// <summary>
		/// A generation counter shared by every movie item. Each selection increments it, so only
		/// the newest selection's coroutine survives its check. For example, selecting A gives 0,
		/// then selecting B within 0.1 seconds gives 1, and A's coroutine sees 0 ≠ 1 and stops.
		/// </summary>
		private static int carouselCoroutine = -1;

		void ICarouselItemSelectable.OnElementSelected(int index)
		{
			MoviesItemComponent.carouselCoroutine = ++MoviesItemComponent.carouselCoroutine;
            var lambdaCarouselCoroutine = MoviesItemComponent.carouselCoroutine;
			ME.Coroutines.Run(this.OnElementSelectedTimed(index, lambdaCarouselCoroutine), null);
		}

		System.Collections.Generic.IEnumerator<byte> OnElementSelectedTimed(int index, int carouselCoroutine)
		{
			float timer = 0f;
			while (timer < CAROUSEL_SELECT_TIME)
			{
				// Unscaled time keeps the wait running even when the time scale is zero.
				timer += UnityEngine.Time.unscaledDeltaTime;
				yield return 0;
			}

			if (carouselCoroutine != MoviesItemComponent.carouselCoroutine)
				yield break;

			if (this.playButton != null)
				this.playButton.ShowHide(!movieInfo.locked);

			if (this.onSelect != null)
				this.onSelect(this);
		}

		void ICarouselItemSelectable.OnElementDeselected(int index)
		{
			// Hides the button whether or not the movie is locked.
			this.playButton.Hide();
		}
	}
}
