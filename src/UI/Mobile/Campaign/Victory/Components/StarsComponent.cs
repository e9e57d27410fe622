/*
 * Shows as many star slots as maxValue and checks the first value of them. For example, value 2
 * and maxValue 3 show slots 0 to 2, with slots 0 and 1 checked.
 */
using UnityEngine;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows;
using MW2.Database;
using MW2.Managers;

namespace MW2.UI.Mobile.Campaign.Victory.Components
{
	public class StarsComponent : WindowComponent
	{
		public LinkerComponent[] stars;

		public void SetValue(int value, int maxValue)
		{
			for (int i = 0; i < this.stars.Length; ++i)
			{
				this.stars[i].ShowHide(i < maxValue);
				this.stars[i].Get<CheckboxButtonComponent>().SetCheckedState(value > i);
			}
		}
	}
}
