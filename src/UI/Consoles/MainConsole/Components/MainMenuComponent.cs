/*
 * Wires the console main menu: a campaign button, two online multiplayer buttons and four local
 * multiplayer buttons. Each group of buttons is paired with a hover set of images and an event
 * trigger. SetInfo binds the caller's three actions to the buttons, fixing the mode or player
 * count per button, and routes each button's hover callback into its group. A hover change fires
 * the group's EventTrigger with a synthetic pointer enter or exit, and swaps every image in the
 * group between its active and inactive sprite.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.Consoles.MainConsole.Components
{
    public class MainMenuComponent : WindowComponent, IConsoleSelector
    {
        /// <summary>
        /// Serializable so the sprite pairs and target image can be assigned in the Unity
        /// inspector.
        /// </summary>
        [Serializable]
        public class Item
        {
            public Sprite active;
            public Sprite inactive;
            public Image image;

            public void SetHover(bool state)
            {
                this.image.sprite = (state == false ? this.inactive : this.active);
            }
        }
        
        [Serializable]
        public class Items
        {
            public EventTrigger eventTrigger;
            public Item[] items = null;

            public void SetTrigger(bool state)
            {
                // A fresh PointerEventData on the current EventSystem is built for each call, so
                // the trigger's enter or exit entries run as if a pointer had moved over it.
                var data = new PointerEventData(EventSystem.current);
                if (state == true)
                {
                    this.eventTrigger.OnPointerEnter(data);
                }
                else
                {
                    this.eventTrigger.OnPointerExit(data);
                }
            }
            
            public void SetHover(bool state)
            {
                // Every item in the group switches together, so one group can light several images
                // at once.
                for (int i = 0; i < this.items.Length; ++i)
                {
                    this.items[i].SetHover(state);
                }
            }
        }
        
        public Items campaignHover;
        public ButtonComponent campaignButton;
        
        public Items mpHover;
        public ButtonComponent mpButton1;
        public ButtonComponent mpButton2;
        
        public Items localHover;
        public ButtonComponent localButton2Players;
        public ButtonComponent localButton3Players;
        public ButtonComponent localButton4Players;
        public ButtonComponent localButtonCoop;

        public IWindowNavigation GetNavigationDefault()
        {
            return this.campaignButton;
        }
        
        public void SetInfo(Action onCampaign, Action<Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode> onMultiplayer, Action<int, MW2.Database.Map.Mode> onLocalMultiplayer)
        {
            this.campaignButton.SetCallback(onCampaign);
            this.campaignButton.SetCallbackHover(this.OnCampaignHoverTrigger);
            
            this.mpButton1.SetCallback(() =>
            {
                // Both online buttons open the same flow and differ only in its mode: unranked 2x2
                // or rating.
                onMultiplayer.Invoke(Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode.Unranked2x2);
            });
            this.mpButton2.SetCallback(() =>
            {
                onMultiplayer.Invoke(Multiplayer.MultiplayerHeroSelection.MultiplayerHeroSelectionScreen.Mode.Rating);
            });

            // Both online buttons share mpHover, so hovering either one lights the same group.
            this.mpButton1.SetCallbackHover(this.OnMultiplayerHoverTrigger);
            this.mpButton2.SetCallbackHover(this.OnMultiplayerHoverTrigger);
            
            // The int is the local player count: 2, 3 or 4 for free-for-all.
            this.localButton2Players.SetCallback(() =>
            {
                onLocalMultiplayer.Invoke(2, MW2.Database.Map.Mode.FFA);
            });
            this.localButton3Players.SetCallback(() =>
            {
                onLocalMultiplayer.Invoke(3, MW2.Database.Map.Mode.FFA);
            });
            this.localButton4Players.SetCallback(() =>
            {
                onLocalMultiplayer.Invoke(4, MW2.Database.Map.Mode.FFA);
            });
            this.localButtonCoop.SetCallback(() =>
            {
                // Co-op reuses the count of 4 and differs from the four-player button only in
                // mode.
                onLocalMultiplayer.Invoke(4, MW2.Database.Map.Mode.COOP);
            });
            
            // All four local buttons share the single localHover group.
            this.localButton2Players.SetCallbackHover(this.OnLocalMultiplayerHoverTrigger);
            this.localButton3Players.SetCallbackHover(this.OnLocalMultiplayerHoverTrigger);
            this.localButton4Players.SetCallbackHover(this.OnLocalMultiplayerHoverTrigger);
            this.localButtonCoop.SetCallbackHover(this.OnLocalMultiplayerHoverTrigger);
        }

        /// <summary>
        /// Bound as the hover callback: it fires the trigger and then swaps sprites.
        /// OnCampaignHover swaps the sprites alone without touching the trigger.
        /// </summary>
        public void OnCampaignHoverTrigger(bool state)
        {
            this.campaignHover.SetTrigger(state);
            this.OnCampaignHover(state);
        }
        public void OnCampaignHover(bool state)
        {
            this.campaignHover.SetHover(state);
        }
        
        public void OnMultiplayerHoverTrigger(bool state)
        {
            this.mpHover.SetTrigger(state);
            this.OnMultiplayerHover(state);
        }
        public void OnMultiplayerHover(bool state)
        {
            this.mpHover.SetHover(state);
        }
        
        public void OnLocalMultiplayerHoverTrigger(bool state)
        {
            this.localHover.SetTrigger(state);
            this.OnLocalMultiplayerHover(state);
        }
        public void OnLocalMultiplayerHover(bool state)
        {
            this.localHover.SetHover(state);
        }
    }
}
