/*
 * Holds a gold amount and passes the new value to registered listeners each time the setter
 * changes it. SetInfo copies another instance's gold through the setter, so copying a different
 * amount also notifies them.
 */
using System;
using UnityEngine;

namespace MW2
{
	[Serializable]
	public class Cost
	{
		public Cost()
		{

		}
		private int _gold;
		
		private Action<int> onGoldChanged;

		public int gold
		{
			get { return this._gold; }
			// Assigning the current value is ignored, so listeners are called only on a real
			// change.
			set { if (this._gold != value) { this._gold = value; this.RaiseGoldChanged(); } }
		}
        
		public void SetInfo(Cost cost)
		{
			this.gold = cost.gold;
		}

		public void RegisterOnGoldChanged(Action<int> onGoldChanged)
		{
			this.onGoldChanged += onGoldChanged;
		}

		public void UnregisterOnGoldChanged(Action<int> onGoldChanged)
		{
			this.onGoldChanged -= onGoldChanged;
		}
        
		public void RaiseGoldChanged()
		{
			if (this.onGoldChanged != null)
			{
				this.onGoldChanged.Invoke(this.gold);
			}
		}
        
		public override string ToString()
		{
			return string.Format("{0}G", this.gold);
		}
	}
}
