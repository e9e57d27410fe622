/*
 * Database record describing one arena condition with its icon and localized text.
 */
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Database.Arena
{
    public class ArenaConditionInfo : DatabaseItem<ArenaConditionInfo>
    {
        public ArenaConditions conditionKey;

        public ResourceAuto iconResource;
        public Sprite icon { get { return iconResource.GetDirectRef<Sprite>(); } }

        public LocalizationKey text;

        /// <summary>
        /// Bitwise test that is true when any bit of conditionKey is set in the given mask;
        /// ArenaManager uses it to pick the records for the current arena.
        /// </summary>
        public bool IsValid(ArenaConditions conditions)
        {
            return (conditions & this.conditionKey) != 0;
        }
    }
}
