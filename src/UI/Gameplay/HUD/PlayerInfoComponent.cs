/*
 * Builds and refreshes one player's HUD card: flag, name, optional skills view, ally icon, crown
 * and the two dead markers. OnInit resolves the linked child views, SetPlayer binds a player and
 * subscribes to its death and skill events, and OnDeinit removes those same handlers. A debug mode
 * driven by logVisible overwrites the name label every frame with the player's battle
 * coefficients, and turning it off restores the name. Battle flags decide whether the whole card
 * and its skills view are visible.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Gameplay;
using UnityEngine.UI.Windows.Plugins.Flow;
using MW2.UI.Components;
using MW2.UI.Character.Chooser;

namespace MW2.UI.Gameplay.HUD {

    public class PlayerInfoComponent : WindowComponent, IUserName {

        [Header("Player Info")]
        public LinkerComponent playerFlagLink;
        public LinkerComponent playerNameLink;
        public LinkerComponent playerSkillsLink;
        public ImageComponent playerAlly;
        public ImageComponent playerCrown;
        public ImageComponent deadSurrender;
        public ImageComponent deadDisconnected;

        public Animator onSkillUsedContainer;
        public UnityEngine.UI.Image skillUsedColored;
        public UnityEngine.UI.Image skillUsedColoredAdd;
        public ME.ParticleSystemCached psColored;

        private ImageComponent playerFlag;
        private UserNameComponent playerName;
        private HeroSkillsComponent playerSkills;

        /// <summary>
        /// The new modifier hides an inherited member of the same name. This field holds the player
        /// bound by SetPlayer and stays null until then, which the null checks in logVisible,
        /// OnDeinit and ShowLog rely on.
        /// </summary>
        private new MW2.Gameplay.Player player;

        private bool _logVisible = false;
        /// <summary>
        /// While true, LateUpdate overwrites the name label every frame with a stat line. Setting
        /// it back to false restores the player's real name at once, or leaves the label alone if
        /// no player is bound yet.
        /// </summary>
        public bool logVisible {
            get {
                return this._logVisible;
            }
            set {
                this._logVisible = value;
                if (value == false && this.player != null) this.SetName(this.player.name);
            }
        }

        /// <summary>
        /// Resolves the linked flag, name and skills views. SetPlayer and SetName use the flag and
        /// name views without null checks, so this must run first; the skills view is optional and
        /// stays null when its linker is unassigned.
        /// </summary>
        public override void OnInit() {

            base.OnInit();

            this.playerFlagLink.Get<ImageComponent>(out this.playerFlag);
            this.playerNameLink.Get<UserNameComponent>(out this.playerName);
            if (this.playerSkillsLink != null) this.playerSkillsLink.Get<HeroSkillsComponent>(out this.playerSkills);

        }

        /// <summary>
        /// Unsubscribes the two handlers added in SetPlayer so the player's events stop calling
        /// into this component after teardown.
        /// </summary>
        public override void OnDeinit(System.Action callback) {
            if (this.player != null) this.player.onDeadChanged.RemoveListener(this.UpdateDeath);
            if (this.player != null) this.player.onSkillUsed.RemoveListener(this.OnSkillUsed);
            base.OnDeinit(callback);
        }

        public HeroSkillsComponent GetSkillsView() {
            return this.playerSkills;
        }

        /// <summary>
        /// Each part stays visible unless its hiding flag is set. When that flag is set, the part
        /// still shows if the matching show-mine flag is set and the bound player is local and not
        /// a bot. For example, NoSkills plus ShowMySkills shows skills only on the local human's
        /// card.
        /// </summary>
        public void ApplyBattleFlags(BattleFlags prefs) {
            var isTrue = true;
            if (this.playerSkills != null) this.playerSkills.ShowHide(!prefs.ContainsMask(BattleFlags.NoSkills) || (prefs.ContainsMask(BattleFlags.ShowMySkills) == true && this.player.isLocalNotBot == isTrue));
            this.ShowHide(!prefs.ContainsMask(BattleFlags.NoHeroes) || (prefs.ContainsMask(BattleFlags.ShowMyHero) == true && this.player.isLocalNotBot == isTrue));
        }

        /// <summary>
        /// Subscribes to death and skill events and tints the optional skill-use visuals and the
        /// crown with the player's background color, then fills in flag, name and skills. The ally
        /// icon needs co-op mode and at least one local player allied with this player. The crown
        /// shows only when King of the Hill is a win mode. UpdateDeath runs last so the dead
        /// markers match the state at binding time.
        /// </summary>
        public void SetPlayer(MW2.Gameplay.Player player) {

            this.player = player;
            this.player.onDeadChanged.AddListener(this.UpdateDeath);
            this.player.onSkillUsed.AddListener(this.OnSkillUsed);

            if (this.skillUsedColored != null) {

                this.skillUsedColored.color = this.player.GetBackgroundColor();

            }

            if (this.skillUsedColoredAdd != null) {

                this.skillUsedColoredAdd.color = this.player.GetBackgroundColor();

            }

            if (this.psColored != null) {

                this.psColored.startColor = this.player.GetBackgroundColor();

            }

            this.playerFlag.SetImage(this.player.info.flag);
            this.SetName(player.name);
            if (this.playerSkills != null) this.playerSkills.Init(this.player);

            var players = Battle.current.players;
            this.playerAlly.ShowHide(Battle.current.parameters.common.mode == Database.Map.Mode.COOP && players.LocalPlayersAny(x => players.InAlliance(player, x) == true));
            this.playerCrown.ShowHide(Battle.current.HasWinMode(MW2.Gameplay.Modules.Mods.ModType.KingOfTheHill));
            this.playerCrown.SetColor(this.player.GetBackgroundColor());

            this.UpdateDeath();

        }

        /// <summary>
        /// Ignores both arguments; any skill use replays the SkillUse state on the container
        /// animator.
        /// </summary>
        private void OnSkillUsed(MW2.Gameplay.Player player, Database.EnergySkills.SkillItem skillItem) {

            this.onSkillUsedContainer.Play("SkillUse");

        }

        /// <summary>
        /// When dead, exactly one marker shows: the disconnect icon for a Disconnect defeat status,
        /// the surrender icon for any other status. When alive, both are hidden.
        /// </summary>
        public void UpdateDeath() {

            var isDead = this.player.dead;
            if (isDead == true) {

                this.deadSurrender.ShowHide(this.player.defeatStatus != MW2.Gameplay.Battle.Results.DefeatStatus.Disconnect);
                this.deadDisconnected.ShowHide(this.player.defeatStatus == MW2.Gameplay.Battle.Results.DefeatStatus.Disconnect);

            } else {

                this.deadSurrender.Hide();
                this.deadDisconnected.Hide();

            }

        }

        public void SetName(string name) {

            this.playerName.SetName(name);

        }

        public string GetName() {

            return this.playerName.GetName();

        }

        public virtual void LateUpdate() {

            this.ShowLog();

        }

        /// <summary>
        /// Runs only while logging is on, a player is bound and the battle has started. Stars and
        /// progress are summed into one figure, so 2 stars with 0.4 progress prints Stars: 2.4.
        /// Each value shows at most two decimals.
        /// </summary>
        private void ShowLog() {

            if (this.logVisible == false || this.player == null) return;
            if (Battle.current == null || Battle.current.status != Battle.Status.Started) return;

            var shield = this.player.GetShieldCoefficient();
            var damage = this.player.GetDamageCoefficient();
            var speed = this.player.GetSpeedCoefficient();
            var morale = this.player.GetMoralePoints();
            int stars;
            float progress;
            this.player.GetMoraleProgress(out stars, out progress);
            var text = string.Format("<color=white>Attack: {0:0.##}</color> <color=orange>Defence: {1:0.##}</color> <color=cyan>Speed: {2:0.##}</color> <color=yellow>Morale: {3:0.##}</color> <color=Red>Stars: {4:0.##}</color>", damage, shield, speed, morale, stars + progress);
            this.SetName(text);

        }

        public HeroSkillsComponent GetPlayerSkills() {

            return this.playerSkills;

        }

    }

}
