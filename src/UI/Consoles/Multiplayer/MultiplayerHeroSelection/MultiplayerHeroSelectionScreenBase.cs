/*
 * Opens two other windows from this container, the main console screen and the leagues screen,
 * through WindowSystemFlow.DoFlow, and returns the instance that call gives back. Each public
 * method only picks a combination of three flags, hide, hideWait and async, and hands it to one
 * private helper per target. Only that helper calls DoFlow, passing this window and two fixed
 * numbers through unchanged. The leagues overloads that take a user id and a league index also
 * build a delegate that hands both values to LeaguesScreen.OnParametersPass, which stores them for
 * that screen's OnShowBegin to read. An optional onInstance callback is forwarded as well.
 */
using System;

namespace MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection
{
	public class MultiplayerHeroSelectionScreenBase : MultiplayerContainer
	{
		#region MW2.UI.Consoles.MainConsole.MainConsoleScreen

		/// <summary>
		/// The plain variant leaves all three flags false, so there is no hide, no wait and no
		/// async flow.
		/// </summary>
		public virtual global::MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowMainConsole()
		{
			return this.INTERNAL_FlowMainConsole(false, false, false);
		}

		/// <summary>
		/// Hide variants set only hide; the WaitHide variants set hide and hideWait together, and
		/// no method here sets hideWait without hide.
		/// </summary>
		public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowHideMainConsole()
		{
			return this.INTERNAL_FlowMainConsole(true, false, false);
		}

		public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowWaitHideMainConsole()
		{
			return this.INTERNAL_FlowMainConsole(true, true, false);
		}

		/// <summary>
		/// The Async variants repeat the three combinations above with async set to true.
		/// </summary>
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
		/// Both callbacks default to null, so the parameterless variants reach DoFlow with no
		/// parameter pass and no instance callback. The first number is the same for both targets
		/// in this class; only the second differs (252 here, 263 for leagues).
		/// </summary>
		private MW2.UI.Consoles.MainConsole.MainConsoleScreen INTERNAL_FlowMainConsole(bool hide, bool hideWait, bool async, Action<MW2.UI.Consoles.MainConsole.MainConsoleScreen> onParametersPassCall = null, Action<MW2.UI.Consoles.MainConsole.MainConsoleScreen> onInstance = null)
		{
			return UnityEngine.UI.Windows.WindowSystemFlow.DoFlow<global::MW2.UI.Consoles.MainConsole.MainConsoleScreen>(this, 264, 252, hide, hideWait, onParametersPassCall, onInstance, async);
		}

		#endregion
		#region MW2.UI.Consoles.Profile.Leagues.LeaguesScreen

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowLeagues()
		{
			return this.INTERNAL_FlowLeagues(false, false, false);
		}

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowHideLeagues()
		{
			return this.INTERNAL_FlowLeagues(true, false, false);
		}

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowWaitHideLeagues()
		{
			return this.INTERNAL_FlowLeagues(true, true, false);
		}

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowAsyncLeagues()
		{
			return this.INTERNAL_FlowLeagues(false, false, true);
		}

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowAsyncHideLeagues()
		{
			return this.INTERNAL_FlowLeagues(true, false, true);
		}

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowAsyncWaitHideLeagues()
		{
			return this.INTERNAL_FlowLeagues(true, true, true);
		}

		/// <summary>
		/// This helper has the same shape as INTERNAL_FlowMainConsole and differs only in the
		/// target type and the second number.
		/// </summary>
		private MW2.UI.Consoles.Profile.Leagues.LeaguesScreen INTERNAL_FlowLeagues(bool hide, bool hideWait, bool async, Action<MW2.UI.Consoles.Profile.Leagues.LeaguesScreen> onParametersPassCall = null, Action<MW2.UI.Consoles.Profile.Leagues.LeaguesScreen> onInstance = null)
		{
			return UnityEngine.UI.Windows.WindowSystemFlow.DoFlow<global::MW2.UI.Consoles.Profile.Leagues.LeaguesScreen>(this, 264, 263, hide, hideWait, onParametersPassCall, onInstance, async);
		}

		#endregion

		#region MW2.UI.Consoles.Profile.Leagues.LeaguesScreen

		/// <summary>
		/// The lambda captures userId and userLeagueIndex and reaches DoFlow as
		/// onParametersPassCall. LeaguesScreen stores the two values in its fields and later passes
		/// them to LeagueContentComponent.SetInfo when it shows.
		/// </summary>
		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowLeagues(long userId, int userLeagueIndex)
		{
			return this.INTERNAL_FlowLeagues(false, false, false, delegate(MW2.UI.Consoles.Profile.Leagues.LeaguesScreen w)
			{
				w.OnParametersPass(userId, userLeagueIndex);
			});
		}

		/// <summary>
		/// Overloads that take onInstance forward it as the fifth argument; the parameter delegate
		/// is built the same way as in the overloads without it.
		/// </summary>
		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowLeagues(Action<MW2.UI.Consoles.Profile.Leagues.LeaguesScreen> onInstance, long userId, int userLeagueIndex)
		{
			return this.INTERNAL_FlowLeagues(false, false, false, delegate(MW2.UI.Consoles.Profile.Leagues.LeaguesScreen w)
			{
				w.OnParametersPass(userId, userLeagueIndex);
			}, onInstance);
		}

		/// <summary>
		/// The flag mapping matches the parameterless variants: hide here, hide plus hideWait for
		/// WaitHide, and async for the Async overloads.
		/// </summary>
		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowHideLeagues(long userId, int userLeagueIndex)
		{
			return this.INTERNAL_FlowLeagues(true, false, false, delegate(MW2.UI.Consoles.Profile.Leagues.LeaguesScreen w)
			{
				w.OnParametersPass(userId, userLeagueIndex);
			});
		}

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowHideLeagues(Action<MW2.UI.Consoles.Profile.Leagues.LeaguesScreen> onInstance, long userId, int userLeagueIndex)
		{
			return this.INTERNAL_FlowLeagues(true, false, false, delegate(MW2.UI.Consoles.Profile.Leagues.LeaguesScreen w)
			{
				w.OnParametersPass(userId, userLeagueIndex);
			}, onInstance);
		}

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowWaitHideLeagues(long userId, int userLeagueIndex)
		{
			return this.INTERNAL_FlowLeagues(true, true, false, delegate(MW2.UI.Consoles.Profile.Leagues.LeaguesScreen w)
			{
				w.OnParametersPass(userId, userLeagueIndex);
			});
		}

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowWaitHideLeagues(Action<MW2.UI.Consoles.Profile.Leagues.LeaguesScreen> onInstance, long userId, int userLeagueIndex)
		{
			return this.INTERNAL_FlowLeagues(true, true, false, delegate(MW2.UI.Consoles.Profile.Leagues.LeaguesScreen w)
			{
				w.OnParametersPass(userId, userLeagueIndex);
			}, onInstance);
		}

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowAsyncLeagues(long userId, int userLeagueIndex)
		{
			return this.INTERNAL_FlowLeagues(false, false, true, delegate(MW2.UI.Consoles.Profile.Leagues.LeaguesScreen w)
			{
				w.OnParametersPass(userId, userLeagueIndex);
			});
		}

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowAsyncLeagues(Action<MW2.UI.Consoles.Profile.Leagues.LeaguesScreen> onInstance, long userId, int userLeagueIndex)
		{
			return this.INTERNAL_FlowLeagues(false, false, true, delegate(MW2.UI.Consoles.Profile.Leagues.LeaguesScreen w)
			{
				w.OnParametersPass(userId, userLeagueIndex);
			}, onInstance);
		}

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowAsyncHideLeagues(long userId, int userLeagueIndex)
		{
			return this.INTERNAL_FlowLeagues(true, false, true, delegate(MW2.UI.Consoles.Profile.Leagues.LeaguesScreen w)
			{
				w.OnParametersPass(userId, userLeagueIndex);
			});
		}

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowAsyncHideLeagues(Action<MW2.UI.Consoles.Profile.Leagues.LeaguesScreen> onInstance, long userId, int userLeagueIndex)
		{
			return this.INTERNAL_FlowLeagues(true, false, true, delegate(MW2.UI.Consoles.Profile.Leagues.LeaguesScreen w)
			{
				w.OnParametersPass(userId, userLeagueIndex);
			}, onInstance);
		}

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowAsyncWaitHideLeagues(long userId, int userLeagueIndex)
		{
			return this.INTERNAL_FlowLeagues(true, true, true, delegate(MW2.UI.Consoles.Profile.Leagues.LeaguesScreen w)
			{
				w.OnParametersPass(userId, userLeagueIndex);
			});
		}

		public virtual MW2.UI.Consoles.Profile.Leagues.LeaguesScreen FlowAsyncWaitHideLeagues(Action<MW2.UI.Consoles.Profile.Leagues.LeaguesScreen> onInstance, long userId, int userLeagueIndex)
		{
			return this.INTERNAL_FlowLeagues(true, true, true, delegate(MW2.UI.Consoles.Profile.Leagues.LeaguesScreen w)
			{
				w.OnParametersPass(userId, userLeagueIndex);
			}, onInstance);
		}

		#endregion

	}
}
