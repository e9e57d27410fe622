/*
 * Console container that can set the background blur and register itself as the runtime default.
 * Blur is set both at show start and at show end, but only when changeBlurBackground is on and a
 * BackgroundScreen is open. With setAsDefault, show end passes this container and the found
 * background screen, which may be null, to SetDefaultsForRuntime.
 */
namespace MW2.UI.Consoles
{
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Extensions;
	using MW2.UI.Consoles.Background;
	
	public class ConsolesContainer : ConsolesContainerBase
	{
		public bool changeBlurBackground;
		[ReadOnly(nameof(ConsolesContainer.changeBlurBackground))]
		public bool blurBackground;
		
		public bool setAsDefault;

		public override void OnShowBegin()
		{
			base.OnShowBegin();
			
			if (this.changeBlurBackground == true)
			{
				var bgScreenn = WindowSystem.FindOpened<BackgroundScreen>();
				if (bgScreenn != null)
				{
					bgScreenn.SetBlur(this.blurBackground);
				}
			}
		}

		public override void OnShowEnd()
		{
			base.OnShowEnd();

			var bgScreenn = WindowSystem.FindOpened<BackgroundScreen>();
			if (this.changeBlurBackground == true && bgScreenn != null)
			{
				bgScreenn.SetBlur(this.blurBackground);
			}

			if (this.setAsDefault == true)
			{
				WindowSystem.SetDefaultsForRuntime(this, bgScreenn);
			}
		}
	}
}
