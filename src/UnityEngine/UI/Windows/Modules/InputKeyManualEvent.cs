/*
 * Manual input event whose only data is the input key it refers to.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Managers.Input;

namespace UnityEngine.UI.Windows.Modules
{
    public class InputKeyManualEvent : IManualEvent
    {
        public Manager.InputKey key;
    }

}
