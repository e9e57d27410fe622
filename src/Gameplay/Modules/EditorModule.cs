namespace MW2.Gameplay.Modules {

    using System;
    using MW2.UI.Gameplay.Gameplay;

    /// <summary>
    /// Present only in map-editor battles (Battle.Mode.Editor); the editor tools work through the
    /// editor HUD screen, so the module only marks the battle as an editor one.
    /// </summary>
    [Serializable]
    public class EditorModule : ModuleBase {

        public EditorModule(Battle battle, GameplayComponent root) : base(battle, root) {
        }

    }

}
