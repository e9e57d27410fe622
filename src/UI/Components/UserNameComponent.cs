using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Components
{
	/// <summary>
	/// Shows a player's name and gives it back.
	/// </summary>
	public class UserNameComponent : WindowComponent, IUserName
	{
		public TextComponent text;

		private string userName;

		public void SetName(string name)
		{
			this.userName = name;
			this.text.SetText(name);
		}

		public string GetName()
		{
			return this.userName;
		}
	}
}
