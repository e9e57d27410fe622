/*
 * Starts a chest's open animation by trigger and keeps one callback. The callback runs when
 * OnAnimationEnd is called by the animator.
 */
namespace MW2.Database
{
	using MW2.Managers.Console;
	using System;
	using UnityEngine;
	using UnityEngine.UI.Windows;

	public class ChestView : WindowComponent
	{
		public Animator animator;

		public string openTrigger;

		private System.Action callback;

		/// <summary>
		/// Calling Open again before the end replaces the earlier callback.
		/// </summary>
		public void Open(Action callback)
		{
			this.callback = callback;
			
			this.animator.SetTrigger(this.openTrigger);
		}

		public void OnAnimationEnd()
		{
			if (this.callback != null) this.callback.Invoke();
		}
	}
}
