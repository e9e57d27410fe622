using UnityEngine;
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.MainMenu.Components.Shop;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.MainMenu.Components.MpRating
{
    /// <summary>
    /// Shows the wins chest and the slot chests from a profile and opens a chest when it is tapped.
    /// SetInfo stores the profile, which the click handlers read later, so it must be called before
    /// any chest is clicked; after a successful open it is called again to redraw. The add-chest
    /// button leads to the gems chest section of the shop.
    /// </summary>
    public class ChestsComponent : WindowComponent
    {
        public WinsChestComponent winsChest;
        public SlotChestComponent[] slots;
        public ButtonComponent addChestButton;

        /// <summary>
        /// Kept from the last SetInfo so the tap handlers can read the current chest state.
        /// </summary>
        IProfile profile;
        public void SetInfo(IProfile profile)
        {
            this.profile = profile;
            var chests = (profile as ILocalProfile).chests;
            winsChest.SetInfo(chests, chests.GetWinsChest());
            for (int i = 0; i < slots.Length; i++)
            {
                // Slot ids are 1-based: slots[0] shows slot 1, slots[2] shows slot 3; the copy
                // keeps each closure on its own id.
                int slotId = i + 1;
                slots[i].SetInfo(chests, chests.GetSlotChest(slotId));
                slots[i].SetCallback(delegate () { DoSlotOpen(slotId); });
            }

            winsChest.SetCallback(DoWinsOpen);
            addChestButton.SetCallback(DoAddChest);
        }

        public void DoAddChest()
        {
            var mainMenuScreen = WindowSystem.FindOpened<MainMenuScreen>();
            // Switches the main menu to the shop page, then scrolls the shop to its gems chest
            // entry once the page is available.
            mainMenuScreen.MoveToShop(delegate (WindowComponent windowComponent)
            {
                var shop = windowComponent as ShopComponent;
                shop.MoveTo(shop.chestForGems);
            });
            
        }

        public void DoWinsOpen()
        {
            var chestsProfile = (profile as ILocalProfile).chests;
            var chest = chestsProfile.GetWinsChest();

            // A chest that is not ready is not opened; a remaining timer shows the time hint,
            // otherwise the count hint is shown.
            if (chest.ready == true)
            {
                ChestsManager.OpenChest(chest.id, delegate (bool result)
                {
                    // A failed open leaves the view as it is.
                    if (result == false)
                        return;

                    SetInfo(profile);
                });
            }
            else
            {
                if (chest.sec > 0)
                    winsChest.ShowTimeHint();
                else
                    winsChest.ShowCountHint();
            }
        }

        public void DoSlotOpen(int slotId)
        {
            var chestsProfile = (profile as ILocalProfile).chests;
            var chest = chestsProfile.GetSlotChest(slotId);

            // An empty slot does nothing when tapped.
            if (chest != null)
            {
                ChestsManager.OpenChest(chest.id, delegate (bool result)
                {
                    if (result == false)
                        return;

                    SetInfo(profile);
                });
            }
        }
    }
}
