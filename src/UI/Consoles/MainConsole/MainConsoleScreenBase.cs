/*
 * Opens each of eight console screens through WindowSystemFlow.DoFlow. Each screen has one private
 * INTERNAL_Flow helper that fixes the screen type and a pair of integer constants. The public
 * wrappers only choose three flags, hide, hideWait and async, and pass them to that helper. The
 * six names map as Flow (no flags), Hide (hide), WaitHide (hide and hideWait), and the same three
 * with Async added, which also sets async. Screens that take arguments get extra overloads that
 * wrap the arguments in a lambda calling the screen's OnParametersPass, and can forward a
 * caller-supplied onInstance callback. No fields are kept, so every call goes straight through to
 * DoFlow.
 */
namespace MW2.UI.Consoles.MainConsole
{
    using UnityEngine.UI.Windows;

    /// <summary>
    /// Passes itself as the first DoFlow argument on every call. Every public method is virtual, so
    /// a subclass can override one entry point without touching the rest. The private helpers are
    /// not virtual, so an override that never calls its helper also never reaches DoFlow for that
    /// call.
    /// </summary>
    public class MainConsoleScreenBase : ConsolesContainer {

        // Campaign
        
        public virtual MW2.UI.Consoles.Campaign.CampaignEpisodeSelection.CampaignEpisodeSelectionScreen FlowCampaignEpisodeSelection() {
            // Plain variant with all three flags false, so neither hiding nor async is requested.
            // No parameter callback is sent because this screen has no argument overloads in this
            // class.
            return this.INTERNAL_FlowCampaignEpisodeSelection(false, false, false);
        }
        public virtual MW2.UI.Consoles.Campaign.CampaignEpisodeSelection.CampaignEpisodeSelectionScreen FlowHideCampaignEpisodeSelection() {
            // Sets only hide. hideWait stays false, which is the one difference from the WaitHide
            // variant below.
            return this.INTERNAL_FlowCampaignEpisodeSelection(true, false, false);
        }
        public virtual MW2.UI.Consoles.Campaign.CampaignEpisodeSelection.CampaignEpisodeSelectionScreen FlowWaitHideCampaignEpisodeSelection() {
            // Sets hide and hideWait together. Across the whole class hideWait is only set when
            // hide is also set, so the pair hide false with hideWait true never reaches DoFlow
            // from these wrappers.
            return this.INTERNAL_FlowCampaignEpisodeSelection(true, true, false);
        }
        public virtual MW2.UI.Consoles.Campaign.CampaignEpisodeSelection.CampaignEpisodeSelectionScreen FlowAsyncCampaignEpisodeSelection() {
            // Same as the plain variant except that async is true. The returned screen is whatever
            // DoFlow returns in that mode; this wrapper does not inspect or wait on it.
            return this.INTERNAL_FlowCampaignEpisodeSelection(false, false, true);
        }
        public virtual MW2.UI.Consoles.Campaign.CampaignEpisodeSelection.CampaignEpisodeSelectionScreen FlowAsyncHideCampaignEpisodeSelection() {
            // Flags (true, false, true): the Hide combination with async added.
            return this.INTERNAL_FlowCampaignEpisodeSelection(true, false, true);
        }
        public virtual MW2.UI.Consoles.Campaign.CampaignEpisodeSelection.CampaignEpisodeSelectionScreen FlowAsyncWaitHideCampaignEpisodeSelection() {
            // All three flags are true. This is the last of the six flag combinations every screen
            // here exposes, out of the eight that three booleans allow.
            return this.INTERNAL_FlowCampaignEpisodeSelection(true, true, true);
        }
        
        /// <summary>
        /// Single route to DoFlow for this screen. Both callbacks default to null, so the
        /// parameterless wrappers pass neither. The parameter order differs from DoFlow's: async is
        /// third here but last in the DoFlow call. If either signature is edited, the arguments
        /// must be matched by name rather than copied by position.
        /// </summary>
        private MW2.UI.Consoles.Campaign.CampaignEpisodeSelection.CampaignEpisodeSelectionScreen INTERNAL_FlowCampaignEpisodeSelection(bool hide, bool hideWait, System.Boolean async, System.Action<MW2.UI.Consoles.Campaign.CampaignEpisodeSelection.CampaignEpisodeSelectionScreen> onParametersPassCall = null, System.Action<MW2.UI.Consoles.Campaign.CampaignEpisodeSelection.CampaignEpisodeSelectionScreen> onInstance = null) {
            // The constants 252 and 257 are passed unchanged. Every helper in this class passes
            // 252 first, and the second value differs per screen: 257 here, 261 Library, 262
            // Profile, 264 hero selection, 273 Background, 276 local multiplayer, 283 Replays and
            // 284 Settings. A helper copied for a new screen without changing the second value
            // would send the same pair as an existing screen.
            return WindowSystemFlow.DoFlow<MW2.UI.Consoles.Campaign.CampaignEpisodeSelection.CampaignEpisodeSelectionScreen>(this, 252, 257, hide, hideWait, onParametersPassCall, onInstance, async);
        }
        
        // Library
        
        public virtual MW2.UI.Consoles.Common.Library.LibraryScreen FlowLibrary() {
            // Library only has the six flag variants. As with every screen here, the flag pattern
            // is chosen by the method name, not by arguments.
            return this.INTERNAL_FlowLibrary(false, false, false);
        }
        public virtual MW2.UI.Consoles.Common.Library.LibraryScreen FlowHideLibrary() {
            // Hide variant: hide true, hideWait and async false.
            return this.INTERNAL_FlowLibrary(true, false, false);
        }
        public virtual MW2.UI.Consoles.Common.Library.LibraryScreen FlowWaitHideLibrary() {
            // WaitHide variant: hide and hideWait true, async false.
            return this.INTERNAL_FlowLibrary(true, true, false);
        }
        public virtual MW2.UI.Consoles.Common.Library.LibraryScreen FlowAsyncLibrary() {
            // Async variant with no hiding requested.
            return this.INTERNAL_FlowLibrary(false, false, true);
        }
        public virtual MW2.UI.Consoles.Common.Library.LibraryScreen FlowAsyncHideLibrary() {
            // Async plus hide, without hideWait.
            return this.INTERNAL_FlowLibrary(true, false, true);
        }
        public virtual MW2.UI.Consoles.Common.Library.LibraryScreen FlowAsyncWaitHideLibrary() {
            // All flags set for Library.
            return this.INTERNAL_FlowLibrary(true, true, true);
        }
        
        /// <summary>
        /// Same shape as the campaign helper. No Library wrapper supplies onParametersPassCall or
        /// onInstance, so DoFlow always receives null for both from this screen.
        /// </summary>
        private MW2.UI.Consoles.Common.Library.LibraryScreen INTERNAL_FlowLibrary(bool hide, bool hideWait, System.Boolean async, System.Action<MW2.UI.Consoles.Common.Library.LibraryScreen> onParametersPassCall = null, System.Action<MW2.UI.Consoles.Common.Library.LibraryScreen> onInstance = null) {
            // The generic argument fixes the return type callers get. 261 is the second constant
            // for this screen.
            return WindowSystemFlow.DoFlow<MW2.UI.Consoles.Common.Library.LibraryScreen>(this, 252, 261, hide, hideWait, onParametersPassCall, onInstance, async);
        }
        
        // Profile
        
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowProfile() {
            // Profile has six parameterless variants, then twelve overloads for each of three
            // argument types: UserInfoSocialBaseTO, an Int64 user id and IProfile. That makes 42
            // public entry points that all end in the helper below.
            return this.INTERNAL_FlowProfile(false, false, false);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowHideProfile() {
            // Hide variant without arguments: no OnParametersPass call is made, so the screen gets
            // only what DoFlow itself supplies.
            return this.INTERNAL_FlowProfile(true, false, false);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowWaitHideProfile() {
            return this.INTERNAL_FlowProfile(true, true, false);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncProfile() {
            // Async variant without arguments: flags (false, false, true).
            return this.INTERNAL_FlowProfile(false, false, true);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncHideProfile() {
            return this.INTERNAL_FlowProfile(true, false, true);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncWaitHideProfile() {
            return this.INTERNAL_FlowProfile(true, true, true);
        }
        
        /// <summary>
        /// Shared by all 42 Profile entry points. onParametersPassCall and onInstance are filled
        /// only by the argument overloads further down; the six plain wrappers leave both null.
        /// </summary>
        private MW2.UI.Consoles.Profile.Profile.ProfileScreen INTERNAL_FlowProfile(bool hide, bool hideWait, System.Boolean async, System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onParametersPassCall = null, System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance = null) {
            // 262 is the second constant for the Profile screen.
            return WindowSystemFlow.DoFlow<MW2.UI.Consoles.Profile.Profile.ProfileScreen>(this, 252, 262, hide, hideWait, onParametersPassCall, onInstance, async);
        }
        
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowProfile(MW2.ServerApi.UserInfoSocialBaseTO serverInfo) {
            // The lambda captures serverInfo and calls OnParametersPass with it on the window w
            // handed to it. This method never calls the lambda itself, so when, and whether, it
            // runs depends on DoFlow.
            return this.INTERNAL_FlowProfile(false, false, false, (w) => w.OnParametersPass(serverInfo));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, MW2.ServerApi.UserInfoSocialBaseTO serverInfo) {
            // onInstance comes first and goes in the helper's fifth slot. It is separate from the
            // parameter lambda, so a caller can react to the instance and the argument is still
            // passed.
            return this.INTERNAL_FlowProfile(false, false, false, (w) => w.OnParametersPass(serverInfo), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowHideProfile(MW2.ServerApi.UserInfoSocialBaseTO serverInfo) {
            // serverInfo with hide only: flags (true, false, false) and the same capturing lambda.
            return this.INTERNAL_FlowProfile(true, false, false, (w) => w.OnParametersPass(serverInfo));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowHideProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, MW2.ServerApi.UserInfoSocialBaseTO serverInfo) {
            // Same as above, plus a forwarded onInstance callback.
            return this.INTERNAL_FlowProfile(true, false, false, (w) => w.OnParametersPass(serverInfo), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowWaitHideProfile(MW2.ServerApi.UserInfoSocialBaseTO serverInfo) {
            // serverInfo with hide and hideWait, async false.
            return this.INTERNAL_FlowProfile(true, true, false, (w) => w.OnParametersPass(serverInfo));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowWaitHideProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, MW2.ServerApi.UserInfoSocialBaseTO serverInfo) {
            return this.INTERNAL_FlowProfile(true, true, false, (w) => w.OnParametersPass(serverInfo), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncProfile(MW2.ServerApi.UserInfoSocialBaseTO serverInfo) {
            // Async serverInfo variant. The lambda captures the parameter, which is never
            // reassigned, so it still holds the value passed in even if the lambda runs after this
            // method has returned.
            return this.INTERNAL_FlowProfile(false, false, true, (w) => w.OnParametersPass(serverInfo));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, MW2.ServerApi.UserInfoSocialBaseTO serverInfo) {
            return this.INTERNAL_FlowProfile(false, false, true, (w) => w.OnParametersPass(serverInfo), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncHideProfile(MW2.ServerApi.UserInfoSocialBaseTO serverInfo) {
            // serverInfo with hide and async, flags (true, false, true).
            return this.INTERNAL_FlowProfile(true, false, true, (w) => w.OnParametersPass(serverInfo));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncHideProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, MW2.ServerApi.UserInfoSocialBaseTO serverInfo) {
            return this.INTERNAL_FlowProfile(true, false, true, (w) => w.OnParametersPass(serverInfo), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncWaitHideProfile(MW2.ServerApi.UserInfoSocialBaseTO serverInfo) {
            // serverInfo with every flag set.
            return this.INTERNAL_FlowProfile(true, true, true, (w) => w.OnParametersPass(serverInfo));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncWaitHideProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, MW2.ServerApi.UserInfoSocialBaseTO serverInfo) {
            // Last serverInfo overload: all flags set, and onInstance is forwarded next to the
            // parameter lambda.
            return this.INTERNAL_FlowProfile(true, true, true, (w) => w.OnParametersPass(serverInfo), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowProfile(System.Int64 userId) {
            // User id overload. Int64 is a value type, so the lambda keeps the id given at call
            // time. An int argument such as 42 converts implicitly to this Int64 parameter.
            return this.INTERNAL_FlowProfile(false, false, false, (w) => w.OnParametersPass(userId));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, System.Int64 userId) {
            // Same id path with onInstance. Its leading position keeps the callback-taking
            // overloads apart from the one-argument ones.
            return this.INTERNAL_FlowProfile(false, false, false, (w) => w.OnParametersPass(userId), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowHideProfile(System.Int64 userId) {
            // Id with hide only.
            return this.INTERNAL_FlowProfile(true, false, false, (w) => w.OnParametersPass(userId));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowHideProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, System.Int64 userId) {
            return this.INTERNAL_FlowProfile(true, false, false, (w) => w.OnParametersPass(userId), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowWaitHideProfile(System.Int64 userId) {
            // Id with hide and hideWait, not async.
            return this.INTERNAL_FlowProfile(true, true, false, (w) => w.OnParametersPass(userId));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowWaitHideProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, System.Int64 userId) {
            return this.INTERNAL_FlowProfile(true, true, false, (w) => w.OnParametersPass(userId), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncProfile(System.Int64 userId) {
            // Async id variant, flags (false, false, true). The captured id stays fixed whenever
            // the lambda runs.
            return this.INTERNAL_FlowProfile(false, false, true, (w) => w.OnParametersPass(userId));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, System.Int64 userId) {
            return this.INTERNAL_FlowProfile(false, false, true, (w) => w.OnParametersPass(userId), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncHideProfile(System.Int64 userId) {
            // Id with hide and async.
            return this.INTERNAL_FlowProfile(true, false, true, (w) => w.OnParametersPass(userId));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncHideProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, System.Int64 userId) {
            return this.INTERNAL_FlowProfile(true, false, true, (w) => w.OnParametersPass(userId), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncWaitHideProfile(System.Int64 userId) {
            // Id with all three flags.
            return this.INTERNAL_FlowProfile(true, true, true, (w) => w.OnParametersPass(userId));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncWaitHideProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, System.Int64 userId) {
            // Last id overload: all flags set, onInstance forwarded.
            return this.INTERNAL_FlowProfile(true, true, true, (w) => w.OnParametersPass(userId), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowProfile(MW2.Managers.SocialPlatforms.IProfile profile) {
            // IProfile overload: same pattern as the other two argument types, with any IProfile
            // implementation passed through to OnParametersPass.
            return this.INTERNAL_FlowProfile(false, false, false, (w) => w.OnParametersPass(profile));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, MW2.Managers.SocialPlatforms.IProfile profile) {
            // IProfile with onInstance, no flags.
            return this.INTERNAL_FlowProfile(false, false, false, (w) => w.OnParametersPass(profile), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowHideProfile(MW2.Managers.SocialPlatforms.IProfile profile) {
            // IProfile with hide only.
            return this.INTERNAL_FlowProfile(true, false, false, (w) => w.OnParametersPass(profile));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowHideProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, MW2.Managers.SocialPlatforms.IProfile profile) {
            return this.INTERNAL_FlowProfile(true, false, false, (w) => w.OnParametersPass(profile), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowWaitHideProfile(MW2.Managers.SocialPlatforms.IProfile profile) {
            // IProfile with hide and hideWait.
            return this.INTERNAL_FlowProfile(true, true, false, (w) => w.OnParametersPass(profile));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowWaitHideProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, MW2.Managers.SocialPlatforms.IProfile profile) {
            return this.INTERNAL_FlowProfile(true, true, false, (w) => w.OnParametersPass(profile), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncProfile(MW2.Managers.SocialPlatforms.IProfile profile) {
            // Async IProfile variant. The lambda holds the parameter and passes it on unchanged
            // when invoked.
            return this.INTERNAL_FlowProfile(false, false, true, (w) => w.OnParametersPass(profile));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, MW2.Managers.SocialPlatforms.IProfile profile) {
            return this.INTERNAL_FlowProfile(false, false, true, (w) => w.OnParametersPass(profile), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncHideProfile(MW2.Managers.SocialPlatforms.IProfile profile) {
            // IProfile with hide and async.
            return this.INTERNAL_FlowProfile(true, false, true, (w) => w.OnParametersPass(profile));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncHideProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, MW2.Managers.SocialPlatforms.IProfile profile) {
            return this.INTERNAL_FlowProfile(true, false, true, (w) => w.OnParametersPass(profile), onInstance);
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncWaitHideProfile(MW2.Managers.SocialPlatforms.IProfile profile) {
            // IProfile with every flag set.
            return this.INTERNAL_FlowProfile(true, true, true, (w) => w.OnParametersPass(profile));
        }
        public virtual MW2.UI.Consoles.Profile.Profile.ProfileScreen FlowAsyncWaitHideProfile(System.Action<MW2.UI.Consoles.Profile.Profile.ProfileScreen> onInstance, MW2.Managers.SocialPlatforms.IProfile profile) {
            // Closes the Profile set: 6 plain plus 3 argument types times 12 overloads.
            return this.INTERNAL_FlowProfile(true, true, true, (w) => w.OnParametersPass(profile), onInstance);
        }
        // Multiplayer Hero Selection
        
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowMultiplayerHeroSelection() {
            // Hero selection has six parameterless variants, then twelve taking the screen's
            // nested Mode type.
            return this.INTERNAL_FlowMultiplayerHeroSelection(false, false, false);
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowHideMultiplayerHeroSelection() {
            // Hide variant without a mode: no OnParametersPass call is made.
            return this.INTERNAL_FlowMultiplayerHeroSelection(true, false, false);
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowWaitHideMultiplayerHeroSelection() {
            return this.INTERNAL_FlowMultiplayerHeroSelection(true, true, false);
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowAsyncMultiplayerHeroSelection() {
            // Async variant without a mode.
            return this.INTERNAL_FlowMultiplayerHeroSelection(false, false, true);
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowAsyncHideMultiplayerHeroSelection() {
            return this.INTERNAL_FlowMultiplayerHeroSelection(true, false, true);
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowAsyncWaitHideMultiplayerHeroSelection() {
            return this.INTERNAL_FlowMultiplayerHeroSelection(true, true, true);
        }
        
        /// <summary>
        /// Same helper pattern. Only the Mode overloads below fill onParametersPassCall.
        /// </summary>
        private MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen INTERNAL_FlowMultiplayerHeroSelection(bool hide, bool hideWait, System.Boolean async, System.Action<MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen> onParametersPassCall = null, System.Action<MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen> onInstance = null) {
            // 264 is this screen's second constant.
            return WindowSystemFlow.DoFlow<MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen>(this, 252, 264, hide, hideWait, onParametersPassCall, onInstance, async);
        }
        
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowMultiplayerHeroSelection(MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode mode) {
            // mode is captured and passed to OnParametersPass on the window DoFlow provides. The
            // plain FlowMultiplayerHeroSelection() overload sends no mode at all.
            return this.INTERNAL_FlowMultiplayerHeroSelection(false, false, false, (w) => w.OnParametersPass(mode));
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowMultiplayerHeroSelection(System.Action<MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen> onInstance, MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode mode) {
            // Mode plus onInstance, no flags set.
            return this.INTERNAL_FlowMultiplayerHeroSelection(false, false, false, (w) => w.OnParametersPass(mode), onInstance);
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowHideMultiplayerHeroSelection(MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode mode) {
            // Mode with hide only.
            return this.INTERNAL_FlowMultiplayerHeroSelection(true, false, false, (w) => w.OnParametersPass(mode));
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowHideMultiplayerHeroSelection(System.Action<MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen> onInstance, MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode mode) {
            return this.INTERNAL_FlowMultiplayerHeroSelection(true, false, false, (w) => w.OnParametersPass(mode), onInstance);
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowWaitHideMultiplayerHeroSelection(MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode mode) {
            // Mode with hide and hideWait.
            return this.INTERNAL_FlowMultiplayerHeroSelection(true, true, false, (w) => w.OnParametersPass(mode));
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowWaitHideMultiplayerHeroSelection(System.Action<MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen> onInstance, MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode mode) {
            return this.INTERNAL_FlowMultiplayerHeroSelection(true, true, false, (w) => w.OnParametersPass(mode), onInstance);
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowAsyncMultiplayerHeroSelection(MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode mode) {
            // Async with mode, flags (false, false, true).
            return this.INTERNAL_FlowMultiplayerHeroSelection(false, false, true, (w) => w.OnParametersPass(mode));
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowAsyncMultiplayerHeroSelection(System.Action<MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen> onInstance, MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode mode) {
            return this.INTERNAL_FlowMultiplayerHeroSelection(false, false, true, (w) => w.OnParametersPass(mode), onInstance);
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowAsyncHideMultiplayerHeroSelection(MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode mode) {
            // Mode with hide and async.
            return this.INTERNAL_FlowMultiplayerHeroSelection(true, false, true, (w) => w.OnParametersPass(mode));
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowAsyncHideMultiplayerHeroSelection(System.Action<MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen> onInstance, MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode mode) {
            return this.INTERNAL_FlowMultiplayerHeroSelection(true, false, true, (w) => w.OnParametersPass(mode), onInstance);
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowAsyncWaitHideMultiplayerHeroSelection(MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode mode) {
            // Mode with every flag set.
            return this.INTERNAL_FlowMultiplayerHeroSelection(true, true, true, (w) => w.OnParametersPass(mode));
        }
        public virtual MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen FlowAsyncWaitHideMultiplayerHeroSelection(System.Action<MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen> onInstance, MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode mode) {
            // Last hero selection overload: all flags set, onInstance forwarded.
            return this.INTERNAL_FlowMultiplayerHeroSelection(true, true, true, (w) => w.OnParametersPass(mode), onInstance);
        }
        // Background
        
        public virtual MW2.UI.Consoles.Background.BackgroundScreen FlowBackground() {
            // Background only has the six flag variants and never sends a parameter callback.
            return this.INTERNAL_FlowBackground(false, false, false);
        }
        public virtual MW2.UI.Consoles.Background.BackgroundScreen FlowHideBackground() {
            // Hide variant for Background.
            return this.INTERNAL_FlowBackground(true, false, false);
        }
        public virtual MW2.UI.Consoles.Background.BackgroundScreen FlowWaitHideBackground() {
            return this.INTERNAL_FlowBackground(true, true, false);
        }
        public virtual MW2.UI.Consoles.Background.BackgroundScreen FlowAsyncBackground() {
            // Async variant for Background.
            return this.INTERNAL_FlowBackground(false, false, true);
        }
        public virtual MW2.UI.Consoles.Background.BackgroundScreen FlowAsyncHideBackground() {
            return this.INTERNAL_FlowBackground(true, false, true);
        }
        public virtual MW2.UI.Consoles.Background.BackgroundScreen FlowAsyncWaitHideBackground() {
            return this.INTERNAL_FlowBackground(true, true, true);
        }
        
        /// <summary>
        /// Both callbacks are null on every Background path shown here.
        /// </summary>
        private MW2.UI.Consoles.Background.BackgroundScreen INTERNAL_FlowBackground(bool hide, bool hideWait, System.Boolean async, System.Action<MW2.UI.Consoles.Background.BackgroundScreen> onParametersPassCall = null, System.Action<MW2.UI.Consoles.Background.BackgroundScreen> onInstance = null) {
            // 273 is Background's second constant. It happens to equal nothing else in this class.
            return WindowSystemFlow.DoFlow<MW2.UI.Consoles.Background.BackgroundScreen>(this, 252, 273, hide, hideWait, onParametersPassCall, onInstance, async);
        }
        // LocalMultiplayerMain
        
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowLocalMultiplayerMain() {
            // Local multiplayer has six plain variants, then twelve taking clientType alone and
            // twelve taking players, mode and clientType.
            return this.INTERNAL_FlowLocalMultiplayerMain(false, false, false);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowHideLocalMultiplayerMain() {
            // Hide variant without arguments.
            return this.INTERNAL_FlowLocalMultiplayerMain(true, false, false);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowWaitHideLocalMultiplayerMain() {
            return this.INTERNAL_FlowLocalMultiplayerMain(true, true, false);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncLocalMultiplayerMain() {
            // Async variant without arguments.
            return this.INTERNAL_FlowLocalMultiplayerMain(false, false, true);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncHideLocalMultiplayerMain() {
            return this.INTERNAL_FlowLocalMultiplayerMain(true, false, true);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncWaitHideLocalMultiplayerMain() {
            return this.INTERNAL_FlowLocalMultiplayerMain(true, true, true);
        }
        
        /// <summary>
        /// Shared by 30 entry points: six plain and 24 with arguments.
        /// </summary>
        private MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen INTERNAL_FlowLocalMultiplayerMain(bool hide, bool hideWait, System.Boolean async, System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen> onParametersPassCall = null, System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen> onInstance = null) {
            // 276 is this screen's second constant.
            return WindowSystemFlow.DoFlow<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen>(this, 252, 276, hide, hideWait, onParametersPassCall, onInstance, async);
        }
        
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowLocalMultiplayerMain(MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // clientType alone is captured and passed to OnParametersPass. This is a different
            // OnParametersPass call from the three-argument one further down.
            return this.INTERNAL_FlowLocalMultiplayerMain(false, false, false, (w) => w.OnParametersPass(clientType));
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowLocalMultiplayerMain(System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen> onInstance, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // clientType with onInstance and no flags.
            return this.INTERNAL_FlowLocalMultiplayerMain(false, false, false, (w) => w.OnParametersPass(clientType), onInstance);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowHideLocalMultiplayerMain(MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // clientType with hide only.
            return this.INTERNAL_FlowLocalMultiplayerMain(true, false, false, (w) => w.OnParametersPass(clientType));
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowHideLocalMultiplayerMain(System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen> onInstance, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            return this.INTERNAL_FlowLocalMultiplayerMain(true, false, false, (w) => w.OnParametersPass(clientType), onInstance);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowWaitHideLocalMultiplayerMain(MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // clientType with hide and hideWait.
            return this.INTERNAL_FlowLocalMultiplayerMain(true, true, false, (w) => w.OnParametersPass(clientType));
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowWaitHideLocalMultiplayerMain(System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen> onInstance, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            return this.INTERNAL_FlowLocalMultiplayerMain(true, true, false, (w) => w.OnParametersPass(clientType), onInstance);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncLocalMultiplayerMain(MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // Async clientType variant.
            return this.INTERNAL_FlowLocalMultiplayerMain(false, false, true, (w) => w.OnParametersPass(clientType));
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncLocalMultiplayerMain(System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen> onInstance, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            return this.INTERNAL_FlowLocalMultiplayerMain(false, false, true, (w) => w.OnParametersPass(clientType), onInstance);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncHideLocalMultiplayerMain(MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // clientType with hide and async.
            return this.INTERNAL_FlowLocalMultiplayerMain(true, false, true, (w) => w.OnParametersPass(clientType));
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncHideLocalMultiplayerMain(System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen> onInstance, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            return this.INTERNAL_FlowLocalMultiplayerMain(true, false, true, (w) => w.OnParametersPass(clientType), onInstance);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncWaitHideLocalMultiplayerMain(MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // clientType with all three flags.
            return this.INTERNAL_FlowLocalMultiplayerMain(true, true, true, (w) => w.OnParametersPass(clientType));
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncWaitHideLocalMultiplayerMain(System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen> onInstance, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // Last clientType-only overload: all flags set, onInstance forwarded.
            return this.INTERNAL_FlowLocalMultiplayerMain(true, true, true, (w) => w.OnParametersPass(clientType), onInstance);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowLocalMultiplayerMain(System.Int32 players, MW2.Database.Map.Mode mode, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // All three arguments are captured and passed in the order players, mode, clientType.
            // players is an Int32 with no range check here, so a value such as 0 or -1 reaches
            // OnParametersPass unchanged. mode is of type MW2.Database.Map.Mode, which is a
            // different type from the hero selection Mode above.
            return this.INTERNAL_FlowLocalMultiplayerMain(false, false, false, (w) => w.OnParametersPass(players, mode, clientType));
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowLocalMultiplayerMain(System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen> onInstance, System.Int32 players, MW2.Database.Map.Mode mode, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // onInstance comes before the three arguments, which keeps this overload apart from
            // the argument-only form.
            return this.INTERNAL_FlowLocalMultiplayerMain(false, false, false, (w) => w.OnParametersPass(players, mode, clientType), onInstance);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowHideLocalMultiplayerMain(System.Int32 players, MW2.Database.Map.Mode mode, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // Three-argument form with hide only.
            return this.INTERNAL_FlowLocalMultiplayerMain(true, false, false, (w) => w.OnParametersPass(players, mode, clientType));
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowHideLocalMultiplayerMain(System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen> onInstance, System.Int32 players, MW2.Database.Map.Mode mode, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            return this.INTERNAL_FlowLocalMultiplayerMain(true, false, false, (w) => w.OnParametersPass(players, mode, clientType), onInstance);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowWaitHideLocalMultiplayerMain(System.Int32 players, MW2.Database.Map.Mode mode, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // Three-argument form with hide and hideWait.
            return this.INTERNAL_FlowLocalMultiplayerMain(true, true, false, (w) => w.OnParametersPass(players, mode, clientType));
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowWaitHideLocalMultiplayerMain(System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen> onInstance, System.Int32 players, MW2.Database.Map.Mode mode, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            return this.INTERNAL_FlowLocalMultiplayerMain(true, true, false, (w) => w.OnParametersPass(players, mode, clientType), onInstance);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncLocalMultiplayerMain(System.Int32 players, MW2.Database.Map.Mode mode, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // Async three-argument form. The captured players, mode and clientType are fixed at
            // call time, since none of them is reassigned.
            return this.INTERNAL_FlowLocalMultiplayerMain(false, false, true, (w) => w.OnParametersPass(players, mode, clientType));
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncLocalMultiplayerMain(System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen> onInstance, System.Int32 players, MW2.Database.Map.Mode mode, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            return this.INTERNAL_FlowLocalMultiplayerMain(false, false, true, (w) => w.OnParametersPass(players, mode, clientType), onInstance);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncHideLocalMultiplayerMain(System.Int32 players, MW2.Database.Map.Mode mode, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // Three-argument form with hide and async.
            return this.INTERNAL_FlowLocalMultiplayerMain(true, false, true, (w) => w.OnParametersPass(players, mode, clientType));
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncHideLocalMultiplayerMain(System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen> onInstance, System.Int32 players, MW2.Database.Map.Mode mode, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            return this.INTERNAL_FlowLocalMultiplayerMain(true, false, true, (w) => w.OnParametersPass(players, mode, clientType), onInstance);
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncWaitHideLocalMultiplayerMain(System.Int32 players, MW2.Database.Map.Mode mode, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // Three-argument form with every flag set.
            return this.INTERNAL_FlowLocalMultiplayerMain(true, true, true, (w) => w.OnParametersPass(players, mode, clientType));
        }
        public virtual MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen FlowAsyncWaitHideLocalMultiplayerMain(System.Action<MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain.LocalMultiplayerMainScreen> onInstance, System.Int32 players, MW2.Database.Map.Mode mode, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            // Last local multiplayer overload: all flags set and onInstance forwarded.
            return this.INTERNAL_FlowLocalMultiplayerMain(true, true, true, (w) => w.OnParametersPass(players, mode, clientType), onInstance);
        }
        // Replays
        
        public virtual MW2.UI.Consoles.Common.Replays.ReplaysScreen FlowReplays() {
            // Replays only has the six flag variants.
            return this.INTERNAL_FlowReplays(false, false, false);
        }
        public virtual MW2.UI.Consoles.Common.Replays.ReplaysScreen FlowHideReplays() {
            // Hide variant for Replays.
            return this.INTERNAL_FlowReplays(true, false, false);
        }
        public virtual MW2.UI.Consoles.Common.Replays.ReplaysScreen FlowWaitHideReplays() {
            return this.INTERNAL_FlowReplays(true, true, false);
        }
        public virtual MW2.UI.Consoles.Common.Replays.ReplaysScreen FlowAsyncReplays() {
            // Async variant for Replays.
            return this.INTERNAL_FlowReplays(false, false, true);
        }
        public virtual MW2.UI.Consoles.Common.Replays.ReplaysScreen FlowAsyncHideReplays() {
            return this.INTERNAL_FlowReplays(true, false, true);
        }
        public virtual MW2.UI.Consoles.Common.Replays.ReplaysScreen FlowAsyncWaitHideReplays() {
            return this.INTERNAL_FlowReplays(true, true, true);
        }
        
        /// <summary>
        /// No Replays wrapper fills either callback.
        /// </summary>
        private MW2.UI.Consoles.Common.Replays.ReplaysScreen INTERNAL_FlowReplays(bool hide, bool hideWait, System.Boolean async, System.Action<MW2.UI.Consoles.Common.Replays.ReplaysScreen> onParametersPassCall = null, System.Action<MW2.UI.Consoles.Common.Replays.ReplaysScreen> onInstance = null) {
            // 283 is this screen's second constant.
            return WindowSystemFlow.DoFlow<MW2.UI.Consoles.Common.Replays.ReplaysScreen>(this, 252, 283, hide, hideWait, onParametersPassCall, onInstance, async);
        }
        
        // Settings
        
        public virtual MW2.UI.Consoles.Common.Settings.SettingsScreen FlowSettings() {
            // Settings only has the six flag variants.
            return this.INTERNAL_FlowSettings(false, false, false);
        }
        public virtual MW2.UI.Consoles.Common.Settings.SettingsScreen FlowHideSettings() {
            // Hide variant for Settings.
            return this.INTERNAL_FlowSettings(true, false, false);
        }
        public virtual MW2.UI.Consoles.Common.Settings.SettingsScreen FlowWaitHideSettings() {
            return this.INTERNAL_FlowSettings(true, true, false);
        }
        public virtual MW2.UI.Consoles.Common.Settings.SettingsScreen FlowAsyncSettings() {
            // Async variant for Settings.
            return this.INTERNAL_FlowSettings(false, false, true);
        }
        public virtual MW2.UI.Consoles.Common.Settings.SettingsScreen FlowAsyncHideSettings() {
            return this.INTERNAL_FlowSettings(true, false, true);
        }
        public virtual MW2.UI.Consoles.Common.Settings.SettingsScreen FlowAsyncWaitHideSettings() {
            // All flags set for Settings.
            return this.INTERNAL_FlowSettings(true, true, true);
        }
        
        /// <summary>
        /// Last helper in the class. Its callbacks are always null from the wrappers above.
        /// </summary>
        private MW2.UI.Consoles.Common.Settings.SettingsScreen INTERNAL_FlowSettings(bool hide, bool hideWait, System.Boolean async, System.Action<MW2.UI.Consoles.Common.Settings.SettingsScreen> onParametersPassCall = null, System.Action<MW2.UI.Consoles.Common.Settings.SettingsScreen> onInstance = null) {
            // 284 is this screen's second constant, the highest in the class.
            return WindowSystemFlow.DoFlow<MW2.UI.Consoles.Common.Settings.SettingsScreen>(this, 252, 284, hide, hideWait, onParametersPassCall, onInstance, async);
        }
        
    }

}
