/*
 * All six Flow methods route to MainConsoleScreen through a single private helper that calls
 * WindowSystemFlow.DoFlow with this screen as the source. Only the flags differ: Hide turns on
 * hide, Wait turns on hideWait and Async turns on async. FlowAsyncWaitHideMainConsole, for
 * instance, passes all three as true. The two optional callbacks are left null by every public
 * method.
 */
namespace MW2.UI.Consoles.Common.Settings
{
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Extensions;
	using MW2.UI.Consoles.MainConsole;
	
	public class SettingsScreenBase : CommonContainer
	{
		public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowMainConsole()
		{
			return this.INTERNAL_FlowMainConsole(false);
		}
		public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowHideMainConsole()
		{
			return this.INTERNAL_FlowMainConsole(true);
		}
		
		public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowWaitHideMainConsole()
		{
			return this.INTERNAL_FlowMainConsole(true, true);
		}
		
		public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowAsyncMainConsole()
		{
			return this.INTERNAL_FlowMainConsole(false, false, true);
		}

		public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowAsyncHideMainConsole()
		{
			return this.INTERNAL_FlowMainConsole(true, false, true);
		}
		
		public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowAsyncWaitHideMainConsole()
		{
			return this.INTERNAL_FlowMainConsole(true, true, true);
		}
		
		/// <summary>
		/// One place holds the target type and the numeric flow arguments; callers choose only the
		/// three flags.
		/// </summary>
		private MW2.UI.Consoles.MainConsole.MainConsoleScreen INTERNAL_FlowMainConsole(bool hide, bool hideWait = false, bool async = false, System.Action<MW2.UI.Consoles.MainConsole.MainConsoleScreen> onParametersPassCall = null, System.Action<MW2.UI.Consoles.MainConsole.MainConsoleScreen> onInstance = null)
		{
			return WindowSystemFlow.DoFlow<MW2.UI.Consoles.MainConsole.MainConsoleScreen>(this, 284, 252, hide, hideWait, onParametersPassCall, onInstance, async);
		}
	}
}
