/*
 * Shows one hint at random from keys each time the component starts showing.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Multiplayer.EndMatch.Components {
	public class HintComponent : WindowComponent 
	{
		public TextComponent text;

        public LocalizationKey[] keys;

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            // Random.Range with int arguments excludes the maximum, so the index runs from 0 to
            // keys.Length - 1.
            SetInfo(keys[Random.Range(0, keys.Length)] );
        }

        public void SetInfo(LocalizationKey key) {
			text.SetText(key);
		}
	}
}
