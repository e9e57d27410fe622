/*
 * Routes this local-multiplayer view to five other windows (main console, hero selection, maps
 * chooser, friends list and slot invite) by calling WindowSystemFlow.DoFlow<T> with itself as the
 * source. Each target has a family of public wrappers, and the name prefix of a wrapper fixes the
 * hide, hideWait and async flags. The wrappers funnel into one private INTERNAL_ helper per
 * target, which adds a fixed pair of integers and calls DoFlow. Wrappers that take extra arguments
 * wrap them in a lambda passed as onParametersPassCall, and that lambda calls the target's
 * OnParametersPass. Overloads that start with an onInstance delegate forward it, and all others
 * pass null. The class keeps no state between calls, so no call order is required.
 */
namespace MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain {
	using MW2.Managers.SocialPlatforms;
	using MW2.UI.Consoles.Common.Friends;
	using MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection;
	using MW2.UI.Consoles.LocalMultiplayer.MapsChooser;
	using MW2.UI.Consoles.LocalMultiplayer.SlotInvite;
	using MW2.UI.Consoles.MainConsole;
	using System;
	using System.Collections.Generic;
	using UnityEngine.UI.Windows;
	
	/// <summary>
	/// The class declares no fields, so every wrapper is a pass-through. DoFlow only ever sees this
	/// instance, two integer literals, three flags and two optional delegates. All public wrappers
	/// are virtual, so a subclass can override a single routing variant to change how that
	/// transition is requested. The private helpers that every variant ends in stay unchanged.
	/// </summary>
	public class LocalMultiplayerMainScreenBase : LocalMultiplayerContainer {
		
		/// <summary>
		/// This is the plain main-console variant: all three flags are false and both delegates are
		/// null, so DoFlow gets neither a parameter hook nor an instance hook. The method returns
		/// exactly what DoFlow&lt;MainConsoleScreen&gt; returns.
		/// </summary>
		public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowMainConsole() {
			return this.INTERNAL_FlowMainConsole(hide: false, hideWait: false, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// The hide variant sets only hide to true. hideWait stays false, and that single flag is
		/// the only difference from FlowWaitHideMainConsole.
		/// </summary>
		public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowHideMainConsole() {
			return this.INTERNAL_FlowMainConsole(hide: true, hideWait: false, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// The wait-hide variant sets both hide and hideWait to true. In every wrapper of this
		/// class hideWait is set only together with hide, so no call ever sends hide false with
		/// hideWait true.
		/// </summary>
		public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowWaitHideMainConsole() {
			return this.INTERNAL_FlowMainConsole(hide: true, hideWait: true, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// The async variant traces to hide false, hideWait false, async true. The helper takes
		/// async as its third parameter, but DoFlow receives it as its last argument.
		/// </summary>
		public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowAsyncMainConsole() {
			return this.INTERNAL_FlowMainConsole(hide: false, hideWait: false, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// This variant traces to hide true, hideWait false, async true.
		/// </summary>
		public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowAsyncHideMainConsole() {
			return this.INTERNAL_FlowMainConsole(hide: true, hideWait: false, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// This variant sets every flag to true. Each of the five targets has exactly one
		/// parameterless wrapper with this combination.
		/// </summary>
		public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowAsyncWaitHideMainConsole() {
			return this.INTERNAL_FlowMainConsole(hide: true, hideWait: true, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// All six main-console wrappers end here and differ only in the booleans they supply. Both
		/// delegate parameters default to null, but every caller in the class passes them by name,
		/// so changing those defaults would not alter any call shown here.
		/// </summary>
		private MW2.UI.Consoles.MainConsole.MainConsoleScreen INTERNAL_FlowMainConsole(System.Boolean hide, System.Boolean hideWait, System.Boolean async, System.Action<MW2.UI.Consoles.MainConsole.MainConsoleScreen> onParametersPassCall = null, System.Action<MW2.UI.Consoles.MainConsole.MainConsoleScreen> onInstance = null) {
			// The argument order for DoFlow differs from this method's own order: the two
			// delegates come before async, which moves to the end. The first integer, 276, is the
			// same in all five helpers. The second integer, 252 here, and the type argument are
			// the only things that distinguish this route from the other four.
			return UnityEngine.UI.Windows.WindowSystemFlow.DoFlow<MW2.UI.Consoles.MainConsole.MainConsoleScreen>(this, 276, 252, hide, hideWait, onParametersPassCall, onInstance, async);
		}
		
		/// <summary>
		/// Hero selection has only the six parameterless wrappers. On this route
		/// onParametersPassCall is always null, so callers cannot pass data into that window
		/// through this class.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection.LocalMultiplayerHeroSelectionScreen FlowLocalMultiplayerHeroSelection() {
			return this.INTERNAL_FlowLocalMultiplayerHeroSelection(hide: false, hideWait: false, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Traces to hide true, hideWait false, async false.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection.LocalMultiplayerHeroSelectionScreen FlowHideLocalMultiplayerHeroSelection() {
			return this.INTERNAL_FlowLocalMultiplayerHeroSelection(hide: true, hideWait: false, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Traces to hide true, hideWait true, async false.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection.LocalMultiplayerHeroSelectionScreen FlowWaitHideLocalMultiplayerHeroSelection() {
			return this.INTERNAL_FlowLocalMultiplayerHeroSelection(hide: true, hideWait: true, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Traces to hide false, hideWait false, async true.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection.LocalMultiplayerHeroSelectionScreen FlowAsyncLocalMultiplayerHeroSelection() {
			return this.INTERNAL_FlowLocalMultiplayerHeroSelection(hide: false, hideWait: false, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Traces to hide true, hideWait false, async true.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection.LocalMultiplayerHeroSelectionScreen FlowAsyncHideLocalMultiplayerHeroSelection() {
			return this.INTERNAL_FlowLocalMultiplayerHeroSelection(hide: true, hideWait: false, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Traces to hide true, hideWait true, async true.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection.LocalMultiplayerHeroSelectionScreen FlowAsyncWaitHideLocalMultiplayerHeroSelection() {
			return this.INTERNAL_FlowLocalMultiplayerHeroSelection(hide: true, hideWait: true, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// This helper has the same shape as the main-console helper, with
		/// LocalMultiplayerHeroSelectionScreen as the type argument.
		/// </summary>
		private MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection.LocalMultiplayerHeroSelectionScreen INTERNAL_FlowLocalMultiplayerHeroSelection(System.Boolean hide, System.Boolean hideWait, System.Boolean async, System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection.LocalMultiplayerHeroSelectionScreen> onParametersPassCall = null, System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection.LocalMultiplayerHeroSelectionScreen> onInstance = null) {
			// The second integer is 275 and the first stays 276, so this pair together with the
			// type argument identifies the route.
			return UnityEngine.UI.Windows.WindowSystemFlow.DoFlow<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection.LocalMultiplayerHeroSelectionScreen>(this, 276, 275, hide, hideWait, onParametersPassCall, onInstance, async);
		}
		
		/// <summary>
		/// This is the plain maps-chooser variant with no data: the three flags are false and no
		/// hook is attached. The overloads further down deliver maps and a callback.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowMapsChooser() {
			return this.INTERNAL_FlowMapsChooser(hide: false, hideWait: false, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Hide only: hide true, with hideWait and async false.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowHideMapsChooser() {
			return this.INTERNAL_FlowMapsChooser(hide: true, hideWait: false, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Both hide flags are set and async is false.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowWaitHideMapsChooser() {
			return this.INTERNAL_FlowMapsChooser(hide: true, hideWait: true, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Only async is set, and both hide flags stay false.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowAsyncMapsChooser() {
			return this.INTERNAL_FlowMapsChooser(hide: false, hideWait: false, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Traces to hide true, hideWait false, async true.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowAsyncHideMapsChooser() {
			return this.INTERNAL_FlowMapsChooser(hide: true, hideWait: false, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// All three flags are set and no data is passed.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowAsyncWaitHideMapsChooser() {
			return this.INTERNAL_FlowMapsChooser(hide: true, hideWait: true, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Every maps-chooser wrapper ends here, whether or not it carries data. A parameterless
		/// wrapper passes null for the hook, and the data-carrying overloads pass a lambda in that
		/// same position.
		/// </summary>
		private MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen INTERNAL_FlowMapsChooser(System.Boolean hide, System.Boolean hideWait, System.Boolean async, System.Action<MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen> onParametersPassCall = null, System.Action<MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen> onInstance = null) {
			// The second integer here is 277. A wrapper's flags and delegates pass through this
			// call unchanged.
			return UnityEngine.UI.Windows.WindowSystemFlow.DoFlow<MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen>(this, 276, 277, hide, hideWait, onParametersPassCall, onInstance, async);
		}
		
		/// <summary>
		/// The maps and callback are captured by the lambda instead of going to DoFlow directly.
		/// They reach the MapsChooserScreen instance w only when DoFlow invokes
		/// onParametersPassCall. If that hook is never invoked, OnParametersPass is never called.
		/// The callback takes an Int32, and MapsChooserScreen decides what that number is.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowMapsChooser(MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps, System.Action<System.Int32> callback) {
			// Neither parameter is reassigned in this method, so OnParametersPass sees exactly the
			// values passed in. The maps array is a reference type, so the window receives the
			// caller's array object and not a copy. Any later changes the caller makes to its
			// elements are visible through it.
			return this.INTERNAL_FlowMapsChooser(hide: false, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(maps, callback);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// This overload does the same as the one above and also forwards onInstance. Passing null
		/// for onInstance gives the same call as the three-argument-shorter overload, which passes
		/// null in that position.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowMapsChooser(System.Action<MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen> onInstance, MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps, System.Action<System.Int32> callback) {
			// The lambda is the same as in the overload without onInstance, so both overloads hand
			// OnParametersPass the same pair of arguments.
			return this.INTERNAL_FlowMapsChooser(hide: false, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(maps, callback);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// The hide variant with data: hide true, hideWait and async false, and the
		/// OnParametersPass(maps, callback) hook.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowHideMapsChooser(MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps, System.Action<System.Int32> callback) {
			return this.INTERNAL_FlowMapsChooser(hide: true, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(maps, callback);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Same flags as the overload above, plus the caller's onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowHideMapsChooser(System.Action<MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen> onInstance, MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps, System.Action<System.Int32> callback) {
			return this.INTERNAL_FlowMapsChooser(hide: true, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(maps, callback);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Wait-hide with data: hide and hideWait true, async false.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowWaitHideMapsChooser(MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps, System.Action<System.Int32> callback) {
			return this.INTERNAL_FlowMapsChooser(hide: true, hideWait: true, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(maps, callback);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Same as the overload above, with onInstance forwarded instead of null.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowWaitHideMapsChooser(System.Action<MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen> onInstance, MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps, System.Action<System.Int32> callback) {
			return this.INTERNAL_FlowMapsChooser(hide: true, hideWait: true, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(maps, callback);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Async with data: only async is true, and the maps and callback travel in the hook.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowAsyncMapsChooser(MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps, System.Action<System.Int32> callback) {
			return this.INTERNAL_FlowMapsChooser(hide: false, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(maps, callback);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Same flags as the overload above, with the caller's onInstance forwarded.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowAsyncMapsChooser(System.Action<MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen> onInstance, MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps, System.Action<System.Int32> callback) {
			return this.INTERNAL_FlowMapsChooser(hide: false, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(maps, callback);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Traces to hide true, hideWait false, async true, with the maps hook.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowAsyncHideMapsChooser(MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps, System.Action<System.Int32> callback) {
			return this.INTERNAL_FlowMapsChooser(hide: true, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(maps, callback);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Same as the overload above, plus onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowAsyncHideMapsChooser(System.Action<MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen> onInstance, MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps, System.Action<System.Int32> callback) {
			return this.INTERNAL_FlowMapsChooser(hide: true, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(maps, callback);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Every flag is set and the maps hook is attached, but there is no instance hook.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowAsyncWaitHideMapsChooser(MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps, System.Action<System.Int32> callback) {
			return this.INTERNAL_FlowMapsChooser(hide: true, hideWait: true, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(maps, callback);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Every flag is set, and both the maps hook and onInstance reach DoFlow.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen FlowAsyncWaitHideMapsChooser(System.Action<MW2.UI.Consoles.LocalMultiplayer.MapsChooser.MapsChooserScreen> onInstance, MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps, System.Action<System.Int32> callback) {
			return this.INTERNAL_FlowMapsChooser(hide: true, hideWait: true, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(maps, callback);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// This is the plain friends variant. It attaches no hook, so FriendsScreen gets no click
		/// handler or ignore list through this call.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowFriends() {
			return this.INTERNAL_FlowFriends(hide: false, hideWait: false, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Only hide is true.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowHideFriends() {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: false, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Traces to hide true, hideWait true, async false.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowWaitHideFriends() {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: true, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Traces to hide false, hideWait false, async true.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncFriends() {
			return this.INTERNAL_FlowFriends(hide: false, hideWait: false, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Traces to hide true, hideWait false, async true.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncHideFriends() {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: false, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// All three flags are true and no hook is attached.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncWaitHideFriends() {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: true, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Both of the friends data shapes and the parameterless wrappers end in this helper. The
		/// wrappers differ only in which OnParametersPass overload their lambda calls.
		/// </summary>
		private MW2.UI.Consoles.Common.Friends.FriendsScreen INTERNAL_FlowFriends(System.Boolean hide, System.Boolean hideWait, System.Boolean async, System.Action<MW2.UI.Consoles.Common.Friends.FriendsScreen> onParametersPassCall = null, System.Action<MW2.UI.Consoles.Common.Friends.FriendsScreen> onInstance = null) {
			// The second integer is 278, and the first is 276 as in the other helpers.
			return UnityEngine.UI.Windows.WindowSystemFlow.DoFlow<MW2.UI.Consoles.Common.Friends.FriendsScreen>(this, 276, 278, hide, hideWait, onParametersPassCall, onInstance, async);
		}
		
		/// <summary>
		/// This is the first data-carrying friends shape and passes only onUserClick, through the
		/// one-argument OnParametersPass. The delegate receives an IProfile and a String, and
		/// FriendsScreen decides which string it supplies.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowFriends(System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick) {
			// onUserClick is never reassigned in this method, so the captured delegate is the one
			// the caller passed.
			return this.INTERNAL_FlowFriends(hide: false, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// This overload also forwards onInstance and otherwise matches the one-argument click
		/// overload above.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowFriends(System.Action<MW2.UI.Consoles.Common.Friends.FriendsScreen> onInstance, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick) {
			return this.INTERNAL_FlowFriends(hide: false, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Hide variant of the click-only shape.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowHideFriends(System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Hide variant of the click-only shape, with onInstance forwarded.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowHideFriends(System.Action<MW2.UI.Consoles.Common.Friends.FriendsScreen> onInstance, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Wait-hide variant of the click-only shape: hide and hideWait true, async false.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowWaitHideFriends(System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: true, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Same as the overload above, plus onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowWaitHideFriends(System.Action<MW2.UI.Consoles.Common.Friends.FriendsScreen> onInstance, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: true, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Async variant of the click-only shape.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncFriends(System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick) {
			return this.INTERNAL_FlowFriends(hide: false, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Async variant of the click-only shape, with onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncFriends(System.Action<MW2.UI.Consoles.Common.Friends.FriendsScreen> onInstance, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick) {
			return this.INTERNAL_FlowFriends(hide: false, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Traces to hide true, hideWait false, async true, with the click-only hook.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncHideFriends(System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Same flags as the overload above, forwarding onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncHideFriends(System.Action<MW2.UI.Consoles.Common.Friends.FriendsScreen> onInstance, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// All flags are true and the click-only hook is attached.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncWaitHideFriends(System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: true, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// All flags are true, with both the click-only hook and onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncWaitHideFriends(System.Action<MW2.UI.Consoles.Common.Friends.FriendsScreen> onInstance, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: true, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// This is the second data shape: onUserClick plus ignoreIds go to the two-argument
		/// OnParametersPass. The list is a reference type, so the window receives the same
		/// List&lt;Int64&gt; object the caller holds and not a copy.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowFriends(System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick, System.Collections.Generic.List<System.Int64> ignoreIds) {
			// This lambda calls a different OnParametersPass overload from the click-only shape.
			// Removing ignoreIds from the call would silently switch to that other overload.
			return this.INTERNAL_FlowFriends(hide: false, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick, ignoreIds);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// This overload matches the plain two-argument one above and adds the caller's onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowFriends(System.Action<MW2.UI.Consoles.Common.Friends.FriendsScreen> onInstance, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick, System.Collections.Generic.List<System.Int64> ignoreIds) {
			return this.INTERNAL_FlowFriends(hide: false, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick, ignoreIds);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Hide variant of the click-plus-ignore shape.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowHideFriends(System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick, System.Collections.Generic.List<System.Int64> ignoreIds) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick, ignoreIds);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Hide variant of the click-plus-ignore shape, with onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowHideFriends(System.Action<MW2.UI.Consoles.Common.Friends.FriendsScreen> onInstance, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick, System.Collections.Generic.List<System.Int64> ignoreIds) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick, ignoreIds);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Wait-hide variant of the click-plus-ignore shape: hide and hideWait true.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowWaitHideFriends(System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick, System.Collections.Generic.List<System.Int64> ignoreIds) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: true, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick, ignoreIds);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Same as the overload above, forwarding onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowWaitHideFriends(System.Action<MW2.UI.Consoles.Common.Friends.FriendsScreen> onInstance, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick, System.Collections.Generic.List<System.Int64> ignoreIds) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: true, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick, ignoreIds);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Async variant of the click-plus-ignore shape.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncFriends(System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick, System.Collections.Generic.List<System.Int64> ignoreIds) {
			return this.INTERNAL_FlowFriends(hide: false, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick, ignoreIds);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Async variant of the click-plus-ignore shape, with onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncFriends(System.Action<MW2.UI.Consoles.Common.Friends.FriendsScreen> onInstance, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick, System.Collections.Generic.List<System.Int64> ignoreIds) {
			return this.INTERNAL_FlowFriends(hide: false, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick, ignoreIds);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Traces to hide true, hideWait false, async true, with the two-argument hook.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncHideFriends(System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick, System.Collections.Generic.List<System.Int64> ignoreIds) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick, ignoreIds);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Same flags as the overload above, plus onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncHideFriends(System.Action<MW2.UI.Consoles.Common.Friends.FriendsScreen> onInstance, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick, System.Collections.Generic.List<System.Int64> ignoreIds) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick, ignoreIds);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// All flags are true, with the click-plus-ignore hook.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncWaitHideFriends(System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick, System.Collections.Generic.List<System.Int64> ignoreIds) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: true, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick, ignoreIds);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// All flags are true, with the click-plus-ignore hook and onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.Common.Friends.FriendsScreen FlowAsyncWaitHideFriends(System.Action<MW2.UI.Consoles.Common.Friends.FriendsScreen> onInstance, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onUserClick, System.Collections.Generic.List<System.Int64> ignoreIds) {
			return this.INTERNAL_FlowFriends(hide: true, hideWait: true, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(onUserClick, ignoreIds);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// This is the plain slot-invite variant. No slot index, list or handler reaches
		/// SlotInviteScreen through this call.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowSlotInvite() {
			return this.INTERNAL_FlowSlotInvite(hide: false, hideWait: false, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Only hide is true.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowHideSlotInvite() {
			return this.INTERNAL_FlowSlotInvite(hide: true, hideWait: false, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Traces to hide true, hideWait true, async false.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowWaitHideSlotInvite() {
			return this.INTERNAL_FlowSlotInvite(hide: true, hideWait: true, async: false, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Traces to hide false, hideWait false, async true.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowAsyncSlotInvite() {
			return this.INTERNAL_FlowSlotInvite(hide: false, hideWait: false, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Traces to hide true, hideWait false, async true.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowAsyncHideSlotInvite() {
			return this.INTERNAL_FlowSlotInvite(hide: true, hideWait: false, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// All three flags are true and no hook is attached.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowAsyncWaitHideSlotInvite() {
			return this.INTERNAL_FlowSlotInvite(hide: true, hideWait: true, async: true, onParametersPassCall: null, onInstance: null);
		}
		
		/// <summary>
		/// Every slot-invite wrapper ends here, with or without the three-argument hook.
		/// </summary>
		private MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen INTERNAL_FlowSlotInvite(System.Boolean hide, System.Boolean hideWait, System.Boolean async, System.Action<MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen> onParametersPassCall = null, System.Action<MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen> onInstance = null) {
			// The second integer is 285. The five second values in this class (252, 275, 277, 278
			// and 285) are all different, each paired with its own target type.
			return UnityEngine.UI.Windows.WindowSystemFlow.DoFlow<MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen>(this, 276, 285, hide, hideWait, onParametersPassCall, onInstance, async);
		}
		
		/// <summary>
		/// This overload carries slotIndex, invitedIds and onInvite to the three-argument
		/// OnParametersPass. slotIndex is never reassigned here, so the captured value stays what
		/// the caller passed. invitedIds is handed over as the caller's own list object. The
		/// callback receives an IProfile and a String, and SlotInviteScreen decides which ones.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowSlotInvite(System.Int32 slotIndex, System.Collections.Generic.List<System.Int64> invitedIds, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onInvite) {
			return this.INTERNAL_FlowSlotInvite(hide: false, hideWait: false, async: false, onParametersPassCall: (w) => {
				// The argument order must match the order SlotInviteScreen.OnParametersPass
				// expects: index, list, handler.
				w.OnParametersPass(slotIndex, invitedIds, onInvite);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// This overload matches the plain three-argument one above and adds the caller's
		/// onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowSlotInvite(System.Action<MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen> onInstance, System.Int32 slotIndex, System.Collections.Generic.List<System.Int64> invitedIds, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onInvite) {
			return this.INTERNAL_FlowSlotInvite(hide: false, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(slotIndex, invitedIds, onInvite);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Hide variant carrying the slot data.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowHideSlotInvite(System.Int32 slotIndex, System.Collections.Generic.List<System.Int64> invitedIds, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onInvite) {
			return this.INTERNAL_FlowSlotInvite(hide: true, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(slotIndex, invitedIds, onInvite);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Hide variant carrying the slot data, with onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowHideSlotInvite(System.Action<MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen> onInstance, System.Int32 slotIndex, System.Collections.Generic.List<System.Int64> invitedIds, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onInvite) {
			return this.INTERNAL_FlowSlotInvite(hide: true, hideWait: false, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(slotIndex, invitedIds, onInvite);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Wait-hide variant carrying the slot data: hide and hideWait true, async false.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowWaitHideSlotInvite(System.Int32 slotIndex, System.Collections.Generic.List<System.Int64> invitedIds, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onInvite) {
			return this.INTERNAL_FlowSlotInvite(hide: true, hideWait: true, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(slotIndex, invitedIds, onInvite);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Same as the overload above, forwarding onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowWaitHideSlotInvite(System.Action<MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen> onInstance, System.Int32 slotIndex, System.Collections.Generic.List<System.Int64> invitedIds, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onInvite) {
			return this.INTERNAL_FlowSlotInvite(hide: true, hideWait: true, async: false, onParametersPassCall: (w) => {
				w.OnParametersPass(slotIndex, invitedIds, onInvite);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Async variant carrying the slot data.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowAsyncSlotInvite(System.Int32 slotIndex, System.Collections.Generic.List<System.Int64> invitedIds, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onInvite) {
			return this.INTERNAL_FlowSlotInvite(hide: false, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(slotIndex, invitedIds, onInvite);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Async variant carrying the slot data, with onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowAsyncSlotInvite(System.Action<MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen> onInstance, System.Int32 slotIndex, System.Collections.Generic.List<System.Int64> invitedIds, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onInvite) {
			return this.INTERNAL_FlowSlotInvite(hide: false, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(slotIndex, invitedIds, onInvite);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// Traces to hide true, hideWait false, async true, with the slot hook.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowAsyncHideSlotInvite(System.Int32 slotIndex, System.Collections.Generic.List<System.Int64> invitedIds, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onInvite) {
			return this.INTERNAL_FlowSlotInvite(hide: true, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(slotIndex, invitedIds, onInvite);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// Same flags as the overload above, plus onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowAsyncHideSlotInvite(System.Action<MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen> onInstance, System.Int32 slotIndex, System.Collections.Generic.List<System.Int64> invitedIds, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onInvite) {
			return this.INTERNAL_FlowSlotInvite(hide: true, hideWait: false, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(slotIndex, invitedIds, onInvite);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// All flags are true, with the slot hook.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowAsyncWaitHideSlotInvite(System.Int32 slotIndex, System.Collections.Generic.List<System.Int64> invitedIds, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onInvite) {
			return this.INTERNAL_FlowSlotInvite(hide: true, hideWait: true, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(slotIndex, invitedIds, onInvite);
				return;
			}
			, onInstance: null);
		}
		
		/// <summary>
		/// All flags are true, with the slot hook and onInstance.
		/// </summary>
		public virtual MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen FlowAsyncWaitHideSlotInvite(System.Action<MW2.UI.Consoles.LocalMultiplayer.SlotInvite.SlotInviteScreen> onInstance, System.Int32 slotIndex, System.Collections.Generic.List<System.Int64> invitedIds, System.Action<MW2.Managers.SocialPlatforms.IProfile, System.String> onInvite) {
			return this.INTERNAL_FlowSlotInvite(hide: true, hideWait: true, async: true, onParametersPassCall: (w) => {
				w.OnParametersPass(slotIndex, invitedIds, onInvite);
				return;
			}
			, onInstance: onInstance);
		}
		
		/// <summary>
		/// The constructor takes no parameters and has an empty body, so it only runs the
		/// LocalMultiplayerContainer base constructor. The class has no state of its own to
		/// initialise.
		/// </summary>
		public LocalMultiplayerMainScreenBase() {
		}
	}
}
