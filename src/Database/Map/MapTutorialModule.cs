/*
 * Picks the tutorial screens for the current platform and input device. Each Item lists the
 * platforms and input sources it serves. GetPlatformWindows returns the windows of the first item
 * that matches both, so item order decides which one wins. Separately, AddWindow, RemoveWindow,
 * Reset and GetWindows keep a running list of the screens currently in use.
 */
using System;
using System.Collections.Generic;
using MW2.Database.Input;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Input;
using MW2.UI.GameplayTutorial;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;


namespace MW2.Database.Map
{
    public class MapTutorialModule : MapModuleBase
    {
        [Serializable]
        public class Item
        {
            public RuntimePlatform[] platforms;
            public InputSource[] sources;
            
            public ResourcesAutoContainer windowsContainer;
            public TutorialScreenBase[] windows
            {
                get { return this.windowsContainer.GetItems<TutorialScreenBase>(); }
            }

            /// <summary>
            /// Matches only when the current runtime platform is in platforms and the last input
            /// source for index 0 is in sources. An empty platforms or sources array never matches.
            /// </summary>
            public bool IsValid()
            {
                RuntimePlatform platform = WindowSystem.GetCurrentRuntimePlatform();
                InputSource source = JoystickInputModule.GetLastInputSource(0);
                for (int i = 0; i < this.platforms.Length; i++)
                {
                    if (this.platforms[i] == platform)
                    {
                        for (int j = 0; j < this.sources.Length; j++)
                        {
                            if (this.sources[j] == source)
                            {
                                return true;
                            }
                        }
                    }
                }
                
                return false;
            }
        }

        public MapTutorialModule.Item[] items;
        
        
        public ResourcesAutoContainer windowsContainer;

        public TutorialScreenBase[] windows => this.windowsContainer.GetItems<TutorialScreenBase>();
        private List<TutorialScreenBase> currentWindows = new List<TutorialScreenBase>();
        /// <summary>
        /// Returns null both when items is unset and when no item matches, so callers must check
        /// for null.
        /// </summary>
        public TutorialScreenBase[] GetPlatformWindows()
        {
            if (this.items != null)
            {
                for (int i = 0; i < this.items.Length; i++)
                {
                    MapTutorialModule.Item item = this.items[i];
                    if (item.IsValid())
                    {
                        return item.windows;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Each screen gets a pool created with no parent transform and is then registered with the
        /// window system.
        /// </summary>
        public void RegisterWindows(TutorialScreenBase[] screens)
        {
            for (int i = 0; i < screens.Length; i++)
            {
                TutorialScreenBase screen = screens[i];
                screen.CreatePool(0, (Transform) null);
                WindowSystem.RegisterWindow(screen);
            }
        }

        public void RemoveWindow(TutorialScreenBase screen)
        {
            this.currentWindows.Remove(screen);
        }

        public void AddWindow(TutorialScreenBase screen)
        {
            this.currentWindows.Add(screen);
        }

        public void Reset()
        {
            this.currentWindows.Clear();
        }

        /// <summary>
        /// Returns the live list, so changes made by the caller affect the module's tracking.
        /// </summary>
        public List<TutorialScreenBase> GetWindows()
        {
            return this.currentWindows;
        }

        /// <summary>
        /// True only when a matching item exists and it has at least one window.
        /// </summary>
        public bool IsValid()
        {
            TutorialScreenBase[] windows = this.GetPlatformWindows();
            
            return windows != null && windows.Length > 0;
        }
    }
}
