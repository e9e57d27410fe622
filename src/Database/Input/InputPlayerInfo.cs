/*
 * Database entry holding an input player index and its primary and secondary platform, with no
 * behavior of its own.
 */
using UnityEngine;
using ME;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.GameData;
using MW2.Managers.Input;

namespace MW2.Database.Input {
    public class InputPlayerInfo : DatabaseItem<InputPlayerInfo> {

        public InputPlayerIndex player;

        public Platform activePlatform;

        public Platform secondaryActivePlatform;

    }

}
