/*
 * Opens other screens from this profile screen by forwarding every request to
 * WindowSystemFlow.DoFlow, with one group of methods per target: main console, leagues, friends,
 * avatars, replays, statistic and things. Each public method only fixes three flags (hide,
 * hideWait, async). The overloads that take data also build a callback that hands that data to the
 * target's OnParametersPass. Each then calls the private INTERNAL_ helper for its target, which
 * adds the two fixed numbers for that route and returns whatever DoFlow returns, typed as the
 * target screen. The class declares no fields, so these calls share no state here and need no
 * particular order.
 */
using System.Collections.Generic;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows;
using MW2.UI.Consoles.MainConsole;
using MW2.UI.Consoles.Common.Friends;
using MW2.UI.Consoles.Profile.Replays;
using MW2.UI.Consoles.Profile.Things;
using MW2.UI.Consoles.Profile.Avatars;
using MW2.UI.Consoles.Profile.Leagues;
using MW2.UI.Consoles.Profile.Statistic;

namespace MW2.UI.Consoles.Profile.Profile
{
	/// <summary>
	/// Adds nothing but navigation methods to ProfileContainer. Name parts map to flags the same
	/// way in every group: Hide sets hide, WaitHide sets hide and hideWait, and Async sets async.
	/// So no public method passes hideWait true with hide false, and the six plain variants of each
	/// target cover exactly the remaining combinations. Every public method is virtual, so a
	/// derived screen can replace a single route while the private helpers stay fixed.
	/// </summary>
	public class ProfileScreenBase : ProfileContainer
	{
        /// <summary>
        /// Plain variant: all three flags are false and no callbacks are given, so DoFlow gets null
        /// for both onParametersPassCall and onInstance and no data reaches the main console from
        /// here.
        /// </summary>
        public virtual MainConsoleScreen FlowMainConsole() { return this.INTERNAL_FlowMainConsole(false, false, false); }
        public virtual MainConsoleScreen FlowHideMainConsole() { return this.INTERNAL_FlowMainConsole(true, false, false); }
        /// <summary>
        /// WaitHide differs from Hide only by also setting hideWait; what that flag changes is
        /// decided inside DoFlow, not in this class.
        /// </summary>
        public virtual MainConsoleScreen FlowWaitHideMainConsole() { return this.INTERNAL_FlowMainConsole(true, true, false); }
        /// <summary>
        /// Async variants change only the last DoFlow argument. The return type stays
        /// MainConsoleScreen, and what that value holds when async is true is up to DoFlow.
        /// </summary>
        public virtual MainConsoleScreen FlowAsyncMainConsole() { return this.INTERNAL_FlowMainConsole(false, false, true); }
        public virtual MainConsoleScreen FlowAsyncHideMainConsole() { return this.INTERNAL_FlowMainConsole(true, false, true); }
        public virtual MainConsoleScreen FlowAsyncWaitHideMainConsole() { return this.INTERNAL_FlowMainConsole(true, true, true); }
        
        /// <summary>
        /// Shared path for the six main console methods. Both optional callbacks default to null,
        /// and every caller in this group passes only the flags, so both always reach DoFlow as
        /// null for this target.
        /// </summary>
        private MainConsoleScreen INTERNAL_FlowMainConsole(bool hide, bool hideWait, bool async, System.Action<MainConsoleScreen> onParametersPassCall = null, System.Action<MainConsoleScreen> onInstance = null)
        {
            // Argument order matters here. DoFlow takes the source screen, the two route numbers,
            // hide, hideWait, the parameter callback, onInstance and finally async, while this
            // helper's own parameters put async third. Both callbacks have the same delegate type,
            // so swapping them would still compile but change which one DoFlow treats as the
            // parameter pass. 262 is used in every DoFlow call in this class; 252 appears only for
            // the main console.
            return WindowSystemFlow.DoFlow<MainConsoleScreen>(this, 262, 252, hide, hideWait, onParametersPassCall, onInstance, async);
        }
		
		/// <summary>
		/// Leagues without data: like the main console, these leave the parameter callback null, so
		/// the leagues screen gets no user id or league index from this class.
		/// </summary>
		public virtual LeaguesScreen FlowLeagues() { return this.INTERNAL_FlowLeagues(false, false, false); }
        public virtual LeaguesScreen FlowHideLeagues() { return this.INTERNAL_FlowLeagues(true, false, false); }
        public virtual LeaguesScreen FlowWaitHideLeagues() { return this.INTERNAL_FlowLeagues(true, true, false); }
        public virtual LeaguesScreen FlowAsyncLeagues() { return this.INTERNAL_FlowLeagues(false, false, true); }
        public virtual LeaguesScreen FlowAsyncHideLeagues() { return this.INTERNAL_FlowLeagues(true, false, true); }
        public virtual LeaguesScreen FlowAsyncWaitHideLeagues() { return this.INTERNAL_FlowLeagues(true, true, true); }
        
        /// <summary>
        /// The lambda captures userId and userLeagueIndex, and neither is reassigned afterwards, so
        /// it passes the values given in this call. OnParametersPass runs only when DoFlow invokes
        /// the lambda with the leagues screen it produced. Example: FlowLeagues(42, 3) reaches
        /// DoFlow(this, 262, 263, false, false, w =&gt; w.OnParametersPass(42, 3), null, false).
        /// </summary>
        public virtual LeaguesScreen FlowLeagues(long userId, int userLeagueIndex) { return this.INTERNAL_FlowLeagues(false, false, false, (w) => { w.OnParametersPass(userId, userLeagueIndex); }); }
        /// <summary>
        /// Same as the overload above, plus onInstance. That callback comes first in the public
        /// parameter list but is passed last to the helper, so it lands in DoFlow's onInstance
        /// slot; the overloads are told apart by their argument count.
        /// </summary>
        public virtual LeaguesScreen FlowLeagues(System.Action<LeaguesScreen> onInstance, long userId, int userLeagueIndex) { return this.INTERNAL_FlowLeagues(false, false, false, (w) => { w.OnParametersPass(userId, userLeagueIndex); }, onInstance); }
        public virtual LeaguesScreen FlowHideLeagues(long userId, int userLeagueIndex) { return this.INTERNAL_FlowLeagues(true, false, false, (w) => { w.OnParametersPass(userId, userLeagueIndex); }); }
        public virtual LeaguesScreen FlowHideLeagues(System.Action<LeaguesScreen> onInstance, long userId, int userLeagueIndex) { return this.INTERNAL_FlowLeagues(true, false, false, (w) => { w.OnParametersPass(userId, userLeagueIndex); }, onInstance); }
        /// <summary>
        /// No range check happens in this class: any userId and any userLeagueIndex, including zero
        /// or negative ones, are forwarded as given. Example: FlowWaitHideLeagues(7, 0) sends hide
        /// true, hideWait true and async false, with a callback that passes (7, 0).
        /// </summary>
        public virtual LeaguesScreen FlowWaitHideLeagues(long userId, int userLeagueIndex) { return this.INTERNAL_FlowLeagues(true, true, false, (w) => { w.OnParametersPass(userId, userLeagueIndex); }); }
        public virtual LeaguesScreen FlowWaitHideLeagues(System.Action<LeaguesScreen> onInstance, long userId, int userLeagueIndex) { return this.INTERNAL_FlowLeagues(true, true, false, (w) => { w.OnParametersPass(userId, userLeagueIndex); }, onInstance); }
        public virtual LeaguesScreen FlowAsyncLeagues(long userId, int userLeagueIndex) { return this.INTERNAL_FlowLeagues(false, false, true, (w) => { w.OnParametersPass(userId, userLeagueIndex); }); }
        public virtual LeaguesScreen FlowAsyncLeagues(System.Action<LeaguesScreen> onInstance, long userId, int userLeagueIndex) { return this.INTERNAL_FlowLeagues(false, false, true, (w) => { w.OnParametersPass(userId, userLeagueIndex); }, onInstance); }
        public virtual LeaguesScreen FlowAsyncHideLeagues(long userId, int userLeagueIndex) { return this.INTERNAL_FlowLeagues(true, false, true, (w) => { w.OnParametersPass(userId, userLeagueIndex); }); }
        public virtual LeaguesScreen FlowAsyncHideLeagues(System.Action<LeaguesScreen> onInstance, long userId, int userLeagueIndex) { return this.INTERNAL_FlowLeagues(true, false, true, (w) => { w.OnParametersPass(userId, userLeagueIndex); }, onInstance); }
        public virtual LeaguesScreen FlowAsyncWaitHideLeagues(long userId, int userLeagueIndex) { return this.INTERNAL_FlowLeagues(true, true, true, (w) => { w.OnParametersPass(userId, userLeagueIndex); }); }
        public virtual LeaguesScreen FlowAsyncWaitHideLeagues(System.Action<LeaguesScreen> onInstance, long userId, int userLeagueIndex) { return this.INTERNAL_FlowLeagues(true, true, true, (w) => { w.OnParametersPass(userId, userLeagueIndex); }, onInstance); }
        
        /// <summary>
        /// Shared path for all eighteen leagues methods. Only the six plain variants leave
        /// onParametersPassCall null; onInstance is non-null only when a caller supplied one.
        /// </summary>
        private LeaguesScreen INTERNAL_FlowLeagues(bool hide, bool hideWait, bool async, System.Action<LeaguesScreen> onParametersPassCall = null, System.Action<LeaguesScreen> onInstance = null)
        {
            // 263 is the route number used only for the leagues screen; the rest of the call
            // matches the main console helper argument for argument.
            return WindowSystemFlow.DoFlow<LeaguesScreen>(this, 262, 263, hide, hideWait, onParametersPassCall, onInstance, async);
        }

        /// <summary>
        /// Friends without data: no click handler or ignore list is passed, so whatever the friends
        /// screen does on a user click is not set from here.
        /// </summary>
        public virtual FriendsScreen FlowFriends() { return this.INTERNAL_FlowFriends(false, false, false); }
        public virtual FriendsScreen FlowHideFriends() { return this.INTERNAL_FlowFriends(true, false, false); }
        public virtual FriendsScreen FlowWaitHideFriends() { return this.INTERNAL_FlowFriends(true, true, false); }
        public virtual FriendsScreen FlowAsyncFriends() { return this.INTERNAL_FlowFriends(false, false, true); }
        public virtual FriendsScreen FlowAsyncHideFriends() { return this.INTERNAL_FlowFriends(true, false, true); }
        public virtual FriendsScreen FlowAsyncWaitHideFriends() { return this.INTERNAL_FlowFriends(true, true, true); }
        
        /// <summary>
        /// These overloads pass only the click handler, so the friends screen's one-argument
        /// OnParametersPass is used and no ignore list is given. This class never calls onUserClick
        /// itself; it only carries the delegate, and a null handler is forwarded as null.
        /// </summary>
        public virtual FriendsScreen FlowFriends(System.Action<IProfile, string> onUserClick) { return this.INTERNAL_FlowFriends(false, false, false, (w) => { w.OnParametersPass(onUserClick); }); }
        /// <summary>
        /// Adds onInstance ahead of the click handler. onInstance receives the created
        /// FriendsScreen, while onUserClick is handed to that screen through OnParametersPass.
        /// </summary>
        public virtual FriendsScreen FlowFriends(System.Action<FriendsScreen> onInstance, System.Action<IProfile, string> onUserClick) { return this.INTERNAL_FlowFriends(false, false, false, (w) => { w.OnParametersPass(onUserClick); }, onInstance); }
        public virtual FriendsScreen FlowHideFriends(System.Action<IProfile, string> onUserClick) { return this.INTERNAL_FlowFriends(true, false, false, (w) => { w.OnParametersPass(onUserClick); }); }
        public virtual FriendsScreen FlowHideFriends(System.Action<FriendsScreen> onInstance, System.Action<IProfile, string> onUserClick) { return this.INTERNAL_FlowFriends(true, false, false, (w) => { w.OnParametersPass(onUserClick); }, onInstance); }
        public virtual FriendsScreen FlowWaitHideFriends(System.Action<IProfile, string> onUserClick) { return this.INTERNAL_FlowFriends(true, true, false, (w) => { w.OnParametersPass(onUserClick); }); }
        public virtual FriendsScreen FlowWaitHideFriends(System.Action<FriendsScreen> onInstance, System.Action<IProfile, string> onUserClick) { return this.INTERNAL_FlowFriends(true, true, false, (w) => { w.OnParametersPass(onUserClick); }, onInstance); }
        public virtual FriendsScreen FlowAsyncFriends(System.Action<IProfile, string> onUserClick) { return this.INTERNAL_FlowFriends(false, false, true, (w) => { w.OnParametersPass(onUserClick); }); }
        public virtual FriendsScreen FlowAsyncFriends(System.Action<FriendsScreen> onInstance, System.Action<IProfile, string> onUserClick) { return this.INTERNAL_FlowFriends(false, false, true, (w) => { w.OnParametersPass(onUserClick); }, onInstance); }
        public virtual FriendsScreen FlowAsyncHideFriends(System.Action<IProfile, string> onUserClick) { return this.INTERNAL_FlowFriends(true, false, true, (w) => { w.OnParametersPass(onUserClick); }); }
        public virtual FriendsScreen FlowAsyncHideFriends(System.Action<FriendsScreen> onInstance, System.Action<IProfile, string> onUserClick) { return this.INTERNAL_FlowFriends(true, false, true, (w) => { w.OnParametersPass(onUserClick); }, onInstance); }
        public virtual FriendsScreen FlowAsyncWaitHideFriends(System.Action<IProfile, string> onUserClick) { return this.INTERNAL_FlowFriends(true, true, true, (w) => { w.OnParametersPass(onUserClick); }); }
        public virtual FriendsScreen FlowAsyncWaitHideFriends(System.Action<FriendsScreen> onInstance, System.Action<IProfile, string> onUserClick) { return this.INTERNAL_FlowFriends(true, true, true, (w) => { w.OnParametersPass(onUserClick); }, onInstance); }
        
        /// <summary>
        /// The lambda captures the ignoreIds reference, not a copy of the list. Items the caller
        /// adds or removes before DoFlow runs the lambda are therefore what the friends screen
        /// receives. A null list is forwarded unchanged through the two-argument OnParametersPass.
        /// </summary>
        public virtual FriendsScreen FlowFriends(System.Action<IProfile, string> onUserClick, List<long> ignoreIds) { return this.INTERNAL_FlowFriends(false, false, false, (w) => { w.OnParametersPass(onUserClick, ignoreIds); }); }
        /// <summary>
        /// Three-argument form: onInstance, then the click handler, then the ignore list. It
        /// differs from the two-argument form by count and by the first delegate's type,
        /// Action&lt;FriendsScreen&gt; versus Action&lt;IProfile, string&gt;.
        /// </summary>
        public virtual FriendsScreen FlowFriends(System.Action<FriendsScreen> onInstance, System.Action<IProfile, string> onUserClick, List<long> ignoreIds) { return this.INTERNAL_FlowFriends(false, false, false, (w) => { w.OnParametersPass(onUserClick, ignoreIds); }, onInstance); }
        public virtual FriendsScreen FlowHideFriends(System.Action<IProfile, string> onUserClick, List<long> ignoreIds) { return this.INTERNAL_FlowFriends(true, false, false, (w) => { w.OnParametersPass(onUserClick, ignoreIds); }); }
        public virtual FriendsScreen FlowHideFriends(System.Action<FriendsScreen> onInstance, System.Action<IProfile, string> onUserClick, List<long> ignoreIds) { return this.INTERNAL_FlowFriends(true, false, false, (w) => { w.OnParametersPass(onUserClick, ignoreIds); }, onInstance); }
        public virtual FriendsScreen FlowWaitHideFriends(System.Action<IProfile, string> onUserClick, List<long> ignoreIds) { return this.INTERNAL_FlowFriends(true, true, false, (w) => { w.OnParametersPass(onUserClick, ignoreIds); }); }
        public virtual FriendsScreen FlowWaitHideFriends(System.Action<FriendsScreen> onInstance, System.Action<IProfile, string> onUserClick, List<long> ignoreIds) { return this.INTERNAL_FlowFriends(true, true, false, (w) => { w.OnParametersPass(onUserClick, ignoreIds); }, onInstance); }
        public virtual FriendsScreen FlowAsyncFriends(System.Action<IProfile, string> onUserClick, List<long> ignoreIds) { return this.INTERNAL_FlowFriends(false, false, true, (w) => { w.OnParametersPass(onUserClick, ignoreIds); }); }
        public virtual FriendsScreen FlowAsyncFriends(System.Action<FriendsScreen> onInstance, System.Action<IProfile, string> onUserClick, List<long> ignoreIds) { return this.INTERNAL_FlowFriends(false, false, true, (w) => { w.OnParametersPass(onUserClick, ignoreIds); }, onInstance); }
        public virtual FriendsScreen FlowAsyncHideFriends(System.Action<IProfile, string> onUserClick, List<long> ignoreIds) { return this.INTERNAL_FlowFriends(true, false, true, (w) => { w.OnParametersPass(onUserClick, ignoreIds); }); }
        public virtual FriendsScreen FlowAsyncHideFriends(System.Action<FriendsScreen> onInstance, System.Action<IProfile, string> onUserClick, List<long> ignoreIds) { return this.INTERNAL_FlowFriends(true, false, true, (w) => { w.OnParametersPass(onUserClick, ignoreIds); }, onInstance); }
        public virtual FriendsScreen FlowAsyncWaitHideFriends(System.Action<IProfile, string> onUserClick, List<long> ignoreIds) { return this.INTERNAL_FlowFriends(true, true, true, (w) => { w.OnParametersPass(onUserClick, ignoreIds); }); }
        /// <summary>
        /// Example: FlowAsyncWaitHideFriends(onInst, click, ids) sets all three flags true and
        /// reaches DoFlow(this, 262, 278, true, true, w =&gt; w.OnParametersPass(click, ids),
        /// onInst, true).
        /// </summary>
        public virtual FriendsScreen FlowAsyncWaitHideFriends(System.Action<FriendsScreen> onInstance, System.Action<IProfile, string> onUserClick, List<long> ignoreIds) { return this.INTERNAL_FlowFriends(true, true, true, (w) => { w.OnParametersPass(onUserClick, ignoreIds); }, onInstance); }
        
        /// <summary>
        /// Shared path for all thirty friends methods, which differ only in the flags and in which
        /// OnParametersPass form the callback calls.
        /// </summary>
        private FriendsScreen INTERNAL_FlowFriends(bool hide, bool hideWait, bool async, System.Action<FriendsScreen> onParametersPassCall = null, System.Action<FriendsScreen> onInstance = null)
        {
            // 278 is the route number used only for the friends screen.
            return WindowSystemFlow.DoFlow<FriendsScreen>(this, 262, 278, hide, hideWait, onParametersPassCall, onInstance, async);
        }
        
        /// <summary>
        /// Avatars has only the six flag variants, with no overload that carries data or
        /// onInstance, so both callbacks always reach DoFlow as null for this target.
        /// </summary>
        public virtual AvatarsScreen FlowAvatars() { return this.INTERNAL_FlowAvatars(false, false, false); }
        public virtual AvatarsScreen FlowHideAvatars() { return this.INTERNAL_FlowAvatars(true, false, false); }
        public virtual AvatarsScreen FlowWaitHideAvatars() { return this.INTERNAL_FlowAvatars(true, true, false); }
        public virtual AvatarsScreen FlowAsyncAvatars() { return this.INTERNAL_FlowAvatars(false, false, true); }
        public virtual AvatarsScreen FlowAsyncHideAvatars() { return this.INTERNAL_FlowAvatars(true, false, true); }
        public virtual AvatarsScreen FlowAsyncWaitHideAvatars() { return this.INTERNAL_FlowAvatars(true, true, true); }
        
        /// <summary>
        /// Kept in the same shape as the other helpers even though every caller here supplies only
        /// the three flags.
        /// </summary>
        private AvatarsScreen INTERNAL_FlowAvatars(bool hide, bool hideWait, bool async, System.Action<AvatarsScreen> onParametersPassCall = null, System.Action<AvatarsScreen> onInstance = null)
        {
            // 279 is the route number used only for the avatars screen.
            return WindowSystemFlow.DoFlow<AvatarsScreen>(this, 262, 279, hide, hideWait, onParametersPassCall, onInstance, async);
        }
        
        /// <summary>
        /// Replays without a profile: no OnParametersPass call is set up, so which profile the
        /// replays screen shows is not chosen from here.
        /// </summary>
        public virtual ReplaysScreen FlowReplays() { return this.INTERNAL_FlowReplays(false, false, false); }
        public virtual ReplaysScreen FlowHideReplays() { return this.INTERNAL_FlowReplays(true, false, false); }
        public virtual ReplaysScreen FlowWaitHideReplays() { return this.INTERNAL_FlowReplays(true, true, false); }
        public virtual ReplaysScreen FlowAsyncReplays() { return this.INTERNAL_FlowReplays(false, false, true); }
        public virtual ReplaysScreen FlowAsyncHideReplays() { return this.INTERNAL_FlowReplays(true, false, true); }
        public virtual ReplaysScreen FlowAsyncWaitHideReplays() { return this.INTERNAL_FlowReplays(true, true, true); }
        
        /// <summary>
        /// The lambda captures the IProfile reference, so the replays screen gets the same object
        /// the caller passed, not a snapshot; a null profile is forwarded as null.
        /// </summary>
        public virtual ReplaysScreen FlowReplays(IProfile profile) { return this.INTERNAL_FlowReplays(false, false, false, (w) => { w.OnParametersPass(profile); }); }
        /// <summary>
        /// Adds onInstance before the profile; it reaches DoFlow as its own argument, separate from
        /// the parameter callback.
        /// </summary>
        public virtual ReplaysScreen FlowReplays(System.Action<ReplaysScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowReplays(false, false, false, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual ReplaysScreen FlowHideReplays(IProfile profile) { return this.INTERNAL_FlowReplays(true, false, false, (w) => { w.OnParametersPass(profile); }); }
        public virtual ReplaysScreen FlowHideReplays(System.Action<ReplaysScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowReplays(true, false, false, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual ReplaysScreen FlowWaitHideReplays(IProfile profile) { return this.INTERNAL_FlowReplays(true, true, false, (w) => { w.OnParametersPass(profile); }); }
        public virtual ReplaysScreen FlowWaitHideReplays(System.Action<ReplaysScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowReplays(true, true, false, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual ReplaysScreen FlowAsyncReplays(IProfile profile) { return this.INTERNAL_FlowReplays(false, false, true, (w) => { w.OnParametersPass(profile); }); }
        public virtual ReplaysScreen FlowAsyncReplays(System.Action<ReplaysScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowReplays(false, false, true, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual ReplaysScreen FlowAsyncHideReplays(IProfile profile) { return this.INTERNAL_FlowReplays(true, false, true, (w) => { w.OnParametersPass(profile); }); }
        public virtual ReplaysScreen FlowAsyncHideReplays(System.Action<ReplaysScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowReplays(true, false, true, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual ReplaysScreen FlowAsyncWaitHideReplays(IProfile profile) { return this.INTERNAL_FlowReplays(true, true, true, (w) => { w.OnParametersPass(profile); }); }
        public virtual ReplaysScreen FlowAsyncWaitHideReplays(System.Action<ReplaysScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowReplays(true, true, true, (w) => { w.OnParametersPass(profile); }, onInstance); }
        
        /// <summary>
        /// Shared path for all eighteen replays methods; the callbacks are forwarded to DoFlow in
        /// the same positions as for the other targets.
        /// </summary>
        private ReplaysScreen INTERNAL_FlowReplays(bool hide, bool hideWait, bool async, System.Action<ReplaysScreen> onParametersPassCall = null, System.Action<ReplaysScreen> onInstance = null)
        {
            // 280 is the route number used only for the replays screen.
            return WindowSystemFlow.DoFlow<ReplaysScreen>(this, 262, 280, hide, hideWait, onParametersPassCall, onInstance, async);
        }

        /// <summary>
        /// Statistic without a profile: like the other no-data variants, the parameter callback
        /// stays null.
        /// </summary>
        public virtual StatisticScreen FlowStatistic() { return this.INTERNAL_FlowStatistic(false, false, false); }
        public virtual StatisticScreen FlowHideStatistic() { return this.INTERNAL_FlowStatistic(true, false, false); }
        public virtual StatisticScreen FlowWaitHideStatistic() { return this.INTERNAL_FlowStatistic(true, true, false); }
        public virtual StatisticScreen FlowAsyncStatistic() { return this.INTERNAL_FlowStatistic(false, false, true); }
        public virtual StatisticScreen FlowAsyncHideStatistic() { return this.INTERNAL_FlowStatistic(true, false, true); }
        public virtual StatisticScreen FlowAsyncWaitHideStatistic() { return this.INTERNAL_FlowStatistic(true, true, true); }
        
        /// <summary>
        /// Same shape as the replays overloads. A single IProfile is captured by reference and
        /// handed to the statistic screen's OnParametersPass when DoFlow invokes the lambda.
        /// </summary>
        public virtual StatisticScreen FlowStatistic(IProfile profile) { return this.INTERNAL_FlowStatistic(false, false, false, (w) => { w.OnParametersPass(profile); }); }
        public virtual StatisticScreen FlowStatistic(System.Action<StatisticScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowStatistic(false, false, false, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual StatisticScreen FlowHideStatistic(IProfile profile) { return this.INTERNAL_FlowStatistic(true, false, false, (w) => { w.OnParametersPass(profile); }); }
        public virtual StatisticScreen FlowHideStatistic(System.Action<StatisticScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowStatistic(true, false, false, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual StatisticScreen FlowWaitHideStatistic(IProfile profile) { return this.INTERNAL_FlowStatistic(true, true, false, (w) => { w.OnParametersPass(profile); }); }
        public virtual StatisticScreen FlowWaitHideStatistic(System.Action<StatisticScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowStatistic(true, true, false, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual StatisticScreen FlowAsyncStatistic(IProfile profile) { return this.INTERNAL_FlowStatistic(false, false, true, (w) => { w.OnParametersPass(profile); }); }
        public virtual StatisticScreen FlowAsyncStatistic(System.Action<StatisticScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowStatistic(false, false, true, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual StatisticScreen FlowAsyncHideStatistic(IProfile profile) { return this.INTERNAL_FlowStatistic(true, false, true, (w) => { w.OnParametersPass(profile); }); }
        public virtual StatisticScreen FlowAsyncHideStatistic(System.Action<StatisticScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowStatistic(true, false, true, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual StatisticScreen FlowAsyncWaitHideStatistic(IProfile profile) { return this.INTERNAL_FlowStatistic(true, true, true, (w) => { w.OnParametersPass(profile); }); }
        /// <summary>
        /// Example: FlowAsyncWaitHideStatistic(onInst, p) reaches DoFlow(this, 262, 281, true,
        /// true, w =&gt; w.OnParametersPass(p), onInst, true).
        /// </summary>
        public virtual StatisticScreen FlowAsyncWaitHideStatistic(System.Action<StatisticScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowStatistic(true, true, true, (w) => { w.OnParametersPass(profile); }, onInstance); }
        
        /// <summary>
        /// Shared path for all eighteen statistic methods.
        /// </summary>
        private StatisticScreen INTERNAL_FlowStatistic(bool hide, bool hideWait, bool async, System.Action<StatisticScreen> onParametersPassCall = null, System.Action<StatisticScreen> onInstance = null)
        {
            // 281 is the route number used only for the statistic screen.
            return WindowSystemFlow.DoFlow<StatisticScreen>(this, 262, 281, hide, hideWait, onParametersPassCall, onInstance, async);
        }
        
        /// <summary>
        /// Things without a profile: both callbacks stay null, so the things screen gets no profile
        /// from this class.
        /// </summary>
        public virtual ThingsScreen FlowThings() { return this.INTERNAL_FlowThings(false, false, false); }
        public virtual ThingsScreen FlowHideThings() { return this.INTERNAL_FlowThings(true, false, false); }
        public virtual ThingsScreen FlowWaitHideThings() { return this.INTERNAL_FlowThings(true, true, false); }
        public virtual ThingsScreen FlowAsyncThings() { return this.INTERNAL_FlowThings(false, false, true); }
        public virtual ThingsScreen FlowAsyncHideThings() { return this.INTERNAL_FlowThings(true, false, true); }
        public virtual ThingsScreen FlowAsyncWaitHideThings() { return this.INTERNAL_FlowThings(true, true, true); }
        
        /// <summary>
        /// Captures the IProfile reference, as in the replays and statistic groups; a null profile
        /// is forwarded unchanged.
        /// </summary>
        public virtual ThingsScreen FlowThings(IProfile profile) { return this.INTERNAL_FlowThings(false, false, false, (w) => { w.OnParametersPass(profile); }); }
        /// <summary>
        /// The onInstance form puts the instance callback first, the same ordering used by every
        /// target that has a data overload.
        /// </summary>
        public virtual ThingsScreen FlowThings(System.Action<ThingsScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowThings(false, false, false, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual ThingsScreen FlowHideThings(IProfile profile) { return this.INTERNAL_FlowThings(true, false, false, (w) => { w.OnParametersPass(profile); }); }
        public virtual ThingsScreen FlowHideThings(System.Action<ThingsScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowThings(true, false, false, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual ThingsScreen FlowWaitHideThings(IProfile profile) { return this.INTERNAL_FlowThings(true, true, false, (w) => { w.OnParametersPass(profile); }); }
        public virtual ThingsScreen FlowWaitHideThings(System.Action<ThingsScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowThings(true, true, false, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual ThingsScreen FlowAsyncThings(IProfile profile) { return this.INTERNAL_FlowThings(false, false, true, (w) => { w.OnParametersPass(profile); }); }
        public virtual ThingsScreen FlowAsyncThings(System.Action<ThingsScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowThings(false, false, true, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual ThingsScreen FlowAsyncHideThings(IProfile profile) { return this.INTERNAL_FlowThings(true, false, true, (w) => { w.OnParametersPass(profile); }); }
        public virtual ThingsScreen FlowAsyncHideThings(System.Action<ThingsScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowThings(true, false, true, (w) => { w.OnParametersPass(profile); }, onInstance); }
        public virtual ThingsScreen FlowAsyncWaitHideThings(IProfile profile) { return this.INTERNAL_FlowThings(true, true, true, (w) => { w.OnParametersPass(profile); }); }
        public virtual ThingsScreen FlowAsyncWaitHideThings(System.Action<ThingsScreen> onInstance, IProfile profile) { return this.INTERNAL_FlowThings(true, true, true, (w) => { w.OnParametersPass(profile); }, onInstance); }
        
        /// <summary>
        /// Shared path for all eighteen things methods and the last of the per-target helpers.
        /// </summary>
        private ThingsScreen INTERNAL_FlowThings(bool hide, bool hideWait, bool async, System.Action<ThingsScreen> onParametersPassCall = null, System.Action<ThingsScreen> onInstance = null)
        {
            // 282 is the route number used only for the things screen; the first number, 262,
            // matches every other call in the class.
            return WindowSystemFlow.DoFlow<ThingsScreen>(this, 262, 282, hide, hideWait, onParametersPassCall, onInstance, async);
        }
	}
}
