/*
 * Keeps one set of ids and a selected id, and draws a button per id with the selected one
 * disabled. SetInfo only stores the data and callbacks, and Redraw builds the items. Clicks go
 * through OnSelect, which moves the disabled state and reports the new id.
 */
namespace MW2.Menu.ProfilePopup.Components
{
    using MW2.UI.Other.AvatarsShop;
    using System;
    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    public class CustomizationListComponent : ListComponent
    {
        public ButtonComponent addButton;

        private int[] sourceData;
        private int selectedId;

        private Action<CustomizationItemComponent, int> onItemDraw;
        private Action<int> onChange;

        private CustomizationItemComponent prevItem;

        public override void OnInit()
        {
            base.OnInit();

            if (this.addButton != null)
            {
                this.addButton.SetCallback(this.OnAddButton);
            }
        }

        public void SetInfo(int[] sourceData, int selectedId,
                            Action<CustomizationItemComponent, int> onItemDraw,
                            Action<int> onChange)
        {
            this.onItemDraw = onItemDraw;
            this.onChange = onChange;

            this.sourceData = sourceData;
            this.selectedId = selectedId;
        }

        public void Redraw()
        {
            // Draws one item per id; the sibling index follows the array order, so the items
            // appear in data order.
            this.SetItems<CustomizationItemComponent>(this.sourceData.Length, (item, index) => {

                var itemId = this.sourceData[index];

                item.transform.SetSiblingIndex(index);
                this.onItemDraw(item, itemId);
                item.SetCallback(() => this.OnSelect(item, itemId));
                var selected = this.selectedId == itemId;
                // The selected item is disabled so it cannot be picked again, and it is remembered
                // for the next change of selection.
                item.SetEnabledState(!selected);
                if (selected == true) this.prevItem = item;
                
            });
        }

        private void OnSelect(CustomizationItemComponent currentItem, int newId)
        {
            // Clicking the id that is already selected does nothing and does not call onChange.
            if (this.selectedId != newId)
            {
                this.selectedId = newId;
                this.onChange(newId);
                
                // prevItem is null until Redraw finds the selected id, for example when selectedId
                // is not among the ids.
                if (this.prevItem != null) this.prevItem.SetEnabled();
                this.prevItem = currentItem;
                currentItem.SetDisabled();
            }
        }

        private void OnAddButton()
        {
            WindowSystem.Show<AvatarsShopScreen>();
        }
    }
}
