namespace MW2.Menu.MultiplayerCustomTab.Components
{
    using System;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// Row of option buttons (e.g. the players count of a match) of which one is chosen. The chosen
    /// button and locked buttons cannot be pressed; choosing reports the index.
    /// </summary>
    public class MapPreferencesChooserComponent : WindowComponent
    {
        public ButtonComponent[] buttons;

        private bool[] unlocked;
        private int selected = -1;
        private Action<int> onChanged;

        public void Init(Action<int> onChanged)
        {
            this.onChanged = onChanged;
            this.unlocked = new bool[this.buttons.Length];
            for (int i = 0; i < this.buttons.Length; ++i)
            {
                var index = i;
                this.unlocked[i] = true;
                this.buttons[i].SetCallback(() => this.Select(index));
            }
        }

        public T GetButton<T>(int index) where T : ButtonComponent
        {
            return this.buttons[index] as T;
        }

        public void SetButtonState(int index, bool state)
        {
            this.unlocked[index] = state;
            this.UpdateButtons();
        }

        public void Select(int index)
        {
            this.selected = index;
            this.UpdateButtons();
            if (this.onChanged != null) this.onChanged(index);
        }

        private void UpdateButtons()
        {
            for (int i = 0; i < this.buttons.Length; ++i)
            {
                this.buttons[i].SetEnabledState(this.unlocked[i] == true && i != this.selected);
            }
        }
    }
}
