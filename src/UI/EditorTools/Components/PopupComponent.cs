namespace MW2.UI.EditorTools.Components
{
    using System;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// Drop-down choice: the header shows the chosen item and opens or closes the item list; a
    /// click on an item chooses it and reports the change.
    /// </summary>
    public class PopupComponent : WindowComponent
    {
        public ButtonComponent header;
        public ListComponent list;

        private int selectedIndex = -1;
        private Action callback;

        public override void OnInit()
        {
            base.OnInit();

            this.header.SetCallback(() => this.list.ShowHide(this.list.IsVisibleSelf() == false));
            this.list.Hide();
        }

        public void SetItems(int count, Action<ButtonComponent, int> onItem)
        {
            this.list.SetItems<ButtonComponent>(count, (button, index) =>
            {
                onItem(button, index);
                button.SetCallback(() =>
                {
                    this.list.Hide();
                    this.Select(index, false);
                });
            });
        }

        public void SetCallback(Action callback)
        {
            this.callback = callback;
        }

        public int GetSelectedIndex()
        {
            return this.selectedIndex;
        }

        /// <summary>
        /// silent chooses without reporting the change (used when showing stored data).
        /// </summary>
        public void Select(int index, bool silent)
        {
            this.selectedIndex = index;
            this.header.SetText(this.list.GetItem<ButtonComponent>(index).GetText());
            if (silent == false && this.callback != null) this.callback();
        }
    }
}
