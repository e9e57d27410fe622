/*
 * Button that shows a rematch tooltip: the sent text, or the offer text formatted with the other
 * player's username.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Multiplayer.EndMatch.Components
{
	/// <summary>
	/// Empty parameters subclass, with nothing added to ButtonComponentParameters.
	/// </summary>
	public class RematchButtonComponentParameters : ButtonComponentParameters {

	}

	public class RematchButtonComponent : ButtonComponent {

        public TextComponent tooltipContainer;

		public LocalizationKey keyText;
		public LocalizationKey keySend;

		public void ShowRematchSendState() {
            tooltipContainer.SetText(keySend);
            tooltipContainer.Show();
		}

		public void ShowRematchState(string username) {
            // keyText is formatted with username.
            tooltipContainer.SetText(keyText, username);
            tooltipContainer.Show();
		}

	}
}
