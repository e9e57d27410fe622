/*
 * Declares a TextComponent subtype with no members of its own, so it behaves like its base.
 */
using MW2.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.Gameplay.HUD.Components
{
    public class TimeComponent : TextComponent
    {

    }
}
