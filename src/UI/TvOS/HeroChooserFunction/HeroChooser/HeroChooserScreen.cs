/*
 * Hero selection screen run as a flow function, whose outcome is reported in the public result
 * fields. The type passed in (Rating by default) decides what the go button does. For Custom, it
 * toggles the local ready state in the current room, and the screen follows room updates and
 * starts the fight once every slot is ready. Otherwise, rating-match parameters are prepared and
 * the button starts directly. Picking a hero stores it in the local profile, refreshes header,
 * skills, preview movie, go button and locked caption, then pushes the hero to the room or the
 * match parameters.
 */
using ME;
using MW2.Database;
using MW2.Extensions;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Menu;
using MW2.UI.Menu.Components;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.TvOS.HeroChooserFunction.HeroChooser {
    using System;
    using MW2.TvOS.HeroChooserFunction.HeroChooser.Components.Skills;
    using MW2.Menu.MultiplayerRatingTab.Components;
    using MW2.Menu.TopMenu.Components;

    public class HeroChooserScreen : MW2.UI.TvOS.HeroChooserFunction.HeroChooser.HeroChooserScreenBase, IConsoleSelector {

        private MW2.TvOS.HeroChooserFunction.HeroChooser.Components.Skills.SkillsComponent skills;
        private TextComponent heroHeader;
        private MW2.UI.Menu.Components.HeroesGridComponent grid;
        private MW2.Menu.MultiplayerCustomTabHero.Components.SlotsComponent customSlots;
        private MW2.UI.Menu.Components.GoButtonComponent goButton;
        private GoldLockComponent lockedCaption;
        private ImageComponent hero;
        private ProfilePanelComponent profile;

        /// <summary>
        /// Mode chosen by the opener. OnEmptyPass falls back to Rating, and the show, hide and
        /// hero-change paths all branch on this value.
        /// </summary>
        private Type type;

        /// <summary>
        /// Outcome flags read after the flow function returns. OnShowBegin replaces them with a
        /// fresh all-false value so flags from an earlier visit do not carry over.
        /// </summary>
        public Result result;

        public struct Result {
            
            public bool onBackButton;
            public bool closedByEvent;
            public bool disconnected;
            public bool goOut;

        }
        
        public enum Type : byte {
            
            Rating,
            Custom,
            Arena
            
        }

        /// <summary>
        /// Filled only for non-Custom modes: it is built for a rating match in OnShowBegin and
        /// updated with the profile's hero on each hero change.
        /// </summary>
        public MultiplayerManager.Matching.Parameters matchParameters;

        public void OnParametersPass(Type type) {

            this.type = type;

        }

        public override void OnEmptyPass() {
            
            base.OnEmptyPass();

            this.type = Type.Rating;

        }

        public override void OnInit() {

            base.OnInit();
            this.GetLayoutComponent(out this.heroHeader);
            this.GetLayoutComponent(out this.skills);
            this.GetLayoutComponent(out this.grid);
            this.GetLayoutComponent(out this.customSlots);
            this.GetLayoutComponent(out this.goButton);
            this.GetLayoutComponent(out this.lockedCaption);
            this.GetLayoutComponent(out this.hero);
            this.GetLayoutComponent(out this.profile);

            // The grid reports each picked hero to OnHeroChanged, which drives the rest of the
            // screen.
            this.grid.Init(HeroesManager.GetItems(), this.OnHeroChanged, MW2.UI.Menu.Components.HeroesGridComponent.GenerateType.None);

            this.events.backButtonBehaviour.SetCallback(this.OnBackAction);
            
        }

        public IWindowNavigation GetNavigationDefault() {

            return this.goButton;

        }

        private void OnBackAction() {

            this.result.onBackButton = true;
            this.FlowFunctionReturn(true);

        }

        public override void OnShowBegin() {

            base.OnShowBegin();

            this.result = new Result();

            this.profile.SetInfo(SocialUtils.GetActive().GetLocalProfile(0), true);
            
            if (this.type == Type.Custom) {
                
                var room = CustomGameManager.GetRoom();
                // These subscriptions are removed in OnHideBegin, so room updates and destruction
                // reach the screen only while it is showing.
                room.RegisterUpdate(this.UpdateAll);
                room.RegisterDestroy(this.OnRoomDestroyed);

                room.ResetReadyStates();

                this.goButton.SetCallback(this.ToggleReady);

            } else {

                this.matchParameters = new MultiplayerManager.Matching.Parameters().FillForRatingMatch();
                this.matchParameters.FillHeroFromProfile(SocialUtils.GetActive().GetLocalProfile(0));
             
                this.goButton.SetCallback(this.GoFight);

            }
            
            this.grid.OnClick(SocialUtils.GetActive().GetLocalProfile(0).GetHeroInfo(), true);

            this.goButton.SetEnergyState(true);

        }

        public override void OnHideBegin() {

            base.OnHideBegin();

            // The room may already be gone when the screen hides.
            var room = CustomGameManager.GetRoom();
            if (this.type == Type.Custom && room != null) {

                room.UnregisterUpdate(this.UpdateAll);
                room.UnregisterDestroy(this.OnRoomDestroyed);

            }

        }

        public override void OnShowEnd() {
            
            base.OnShowEnd();

            var consoleKeys = this.GetModule<ConsoleKeys>();
            if (consoleKeys != null) {

                consoleKeys.Clear(true);
                consoleKeys.AddBackButton(this.OnBackAction);
                consoleKeys.RegisterInput(() => {

                    consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
                
                });
                consoleKeys.RegisterNoInput(() => {});
                consoleKeys.ChangeInput();
            }
        }

        /// <summary>
        /// Destruction of the room while the screen is showing ends the function with disconnected
        /// set.
        /// </summary>
        private void OnRoomDestroyed() {
            
            this.result.disconnected = true;
            this.FlowFunctionReturn(true);

        }

        public void ToggleReady() {
            
            var multRoom = CustomGameManager.GetRoom();
            // Index 0 is the same local profile index used for every profile lookup on this
            // screen.
            multRoom.ToggleReadyState(0);

        }

        public void UpdateAll() {

            // The room's map arrives through a callback. The slots are rebuilt from the players
            // grouped for that map and mode, and only then are ready states checked.
            CustomGameManager.GetMap((mapInfo) => {

                var mode = CustomGameManager.GetRoom().matchingParameters.GetMode();
                var connectedGroup = MapsManager.GetPlayersConnectedGroup(mapInfo, mode);
                this.customSlots.SetInfo(connectedGroup);

                this.CheckReadyStates();

            }, null);
            
        }

        private void CheckReadyStates() {

            // closedByEvent makes the automatic start happen at most once per show, even when
            // later updates still report all slots ready.
            if (this.result.closedByEvent == false) {
                
                if (this.customSlots.IsAllReady()) {

                    this.result.closedByEvent = true;
                    this.GoFight();

                }

            }

        }

        /// <summary>
        /// Runs after OnHeroChanged has stored the new hero id in the profile, so both branches
        /// read the updated hero.
        /// </summary>
        private void AfterUpdateHero() {

            if (this.type == Type.Custom) {
                CustomGameManager.UpdateHero(SocialUtils.GetActive().GetLocalProfile(0).heroClientId);
            } else {
                this.matchParameters.FillHeroFromProfile(SocialUtils.GetActive().GetLocalProfile(0));
            }

        }

        private void GoFight_INTERNAL() {

            this.FlowFunctionReturn(true);

        }

        private void OnHeroHireChanged(IProfile profile) {
            
            this.OnHeroChanged(profile.GetHeroInfo());

        }

        private void OnEnergyChanged(IProfile profile) {

            this.UpdateGoButton();

        }

        private void OnFilterChanged(RaceInfo.Race mask) {

            this.grid.ApplyFilter(mask);

        }
        
        /// <summary>
        /// UpdateState's result decides whether the go button or the locked caption is shown.
        /// </summary>
        private bool UpdateGoButton() {

            return this.goButton.UpdateState();

        }
        
        private void OnHeroChanged(MW2.Database.HeroInfo heroInfo) {

            // Writes the hero id first, because skills, GoFight and AfterUpdateHero read the hero
            // back from the local profile.
            SocialUtils.GetActive().GetLocalProfileForEdit(0).SetHeroClientId(heroInfo.clientId);
            
            WindowSystem.SendManualEvent<IRaceInfo>(heroInfo.race);

            this.heroHeader.SetText(heroInfo.title);
            this.skills.SetInfo(heroInfo, SocialUtils.GetActive().GetLocalProfile(0).GetHeroItem());
            this.hero.SetImage(heroInfo.movieTextureResource, onLoaded: () => {
                this.hero.Play();
            });
            
            // Slots are visible only for a Custom game while a room exists.
            if (this.type == Type.Custom && CustomGameManager.IsInRoom() == true) {
                this.customSlots.Show();
            } else {
                this.customSlots.Hide();
            }

            var state = this.UpdateGoButton();
            this.goButton.ShowHide(state);

            // The first callback leaves for the campaign grid, sets goOut and returns false. The
            // other two re-run the hero update through AfterHeroShop.
            this.lockedCaption.SetInfo(heroInfo, () => {
                this.FlowCampaignGrid();
                this.result.goOut = true;
                this.FlowHideFunctionReturn(false);
            }, () => {

                this.AfterHeroShop(heroInfo);

            }, () => {

                this.AfterHeroShop(heroInfo);

            });
            // Shown exactly when the go button is hidden, so only one of the two is visible.
            this.lockedCaption.ShowHide(!state);

            this.AfterUpdateHero();

        }

        private void AfterHeroShop(MW2.Database.HeroInfo heroInfo) {
            
            // We can unlock hero, update grid selection
            this.grid.UpdateList();
            // Re-running OnHeroChanged re-evaluates the go button and the locked caption for a
            // hero that may now be unlocked.
            this.OnHeroChanged(heroInfo);
            
        }

        public void GoFight() {
            
            var localProfile = SocialUtils.GetActive().GetLocalProfile(0);

            // Both checks must pass: with a playable hero but energy 0, nothing happens and the
            // screen stays open.
            var state = localProfile.GetHeroItem().CanPlay() && localProfile.energy > 0;
            if (state == true) {
                this.GoFight_INTERNAL();
            }

        }

    }

}
