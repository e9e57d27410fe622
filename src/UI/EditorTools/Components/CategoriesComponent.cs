/*
 * Shows six fixed category buttons and reports the index of the clicked button to the callback
 * given to Init.
 */
namespace MW2.UI.EditorTools.Components
{
    using System;
    using MW2.Gameplay;
    using UnityEngine.UI.Windows.Components;

    public class CategoriesComponent : ListComponent
    {
        Action<int> callback;

        public void Init(Battle battle, Action<int> callback)
        {
            this.callback = callback;
            // Button order defines the index the callback receives: 0 Preferences, 1 Villages, 2
            // Routes, 3 Zones, 4 Destructible objects, 5 Autoskills.
            this.SetItems(6, (ButtonComponent button, int index) =>
            {
                switch (index)
                {
                    case 0:
                        button.SetText("Preferences");
                        break;
                    case 1:
                        button.SetText("Villages");
                        break;
                    case 2:
                        button.SetText("Routes");
                        break;
                    case 3:
                        button.SetText("Zones");
                        break;
                    case 4:
                        button.SetText("Destructible objects");
                        break;
                    case 5:
                        button.SetText("Autoskills");
                        break;
                    default:
                        break;
                }
                
                // Every button shares one handler, which looks up the button's index at click
                // time.
                button.SetCallback(this.OnClick);
            });
        }

        void OnClick(ButtonComponent button)
        {
            var index = this.GetIndexOf(button);
            // With a null callback, clicks are ignored.
            if (this.callback != null) this.callback(index);
        }

    }

}
