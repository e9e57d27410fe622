/*
 * Console commands for inspecting and reducing memory use: they clear event listeners, force
 * garbage collections of chosen generations, sample weak-reference tracking and print heap size.
 * Most inspection commands first run a full collection and wait for finalizers, so only reachable
 * objects are counted. Memory keeps the last heap reading in a field, so each later call can print
 * the change since the previous one.
 */
using System;
using ME;
using ME.Events;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Managers.Console.SubModules {

    [AccessLevel( AccessGroup.All )]
    public class GC : SubModuleBase {

        /// <summary>
        /// Heap size from the previous Memory call; zero means there is no reading yet, so no delta
        /// is printed.
        /// </summary>
        private long lastMemorySize;

        public GC() {
            
        }

        [Executable]
        [Help( "Clear all events" )]
        public string ClearEvents() {

            // Drops callbacks registered on the local profile, then empties the three global input
            // events.
            var user = SocialUtils.GetActive().GetLocalProfileForEdit();
            user.RemoveCallbacks();
            
            WindowSystemInput.onPointerUp.RemoveAllListeners();
            WindowSystemInput.onPointerDown.RemoveAllListeners();
            WindowSystemInput.onAnyKeyDown.RemoveAllListeners();

            return string.Empty;

        }

        [Executable]
        [Help( "List all events" )]
        public string Events() {
            
            var events = SimpleEventDebug.GetActions();
            foreach (var @event in events) {

                var method = @event.action?.Method;
                if (method == null) {
                    continue;
                }

            }

            foreach (var callback in WindowSystemInput.onPointerUp.GetListeners()) {}
            foreach (var callback in WindowSystemInput.onPointerDown.GetListeners()) {}
            foreach (var callback in WindowSystemInput.onAnyKeyDown.GetListeners()) {}

            var user = SocialUtils.GetActive().GetLocalProfileForEdit();
            var events2 = System.Enum.GetValues( typeof(MW2.Managers.SocialPlatforms.CallbackEventType) );
            foreach (MW2.Managers.SocialPlatforms.CallbackEventType value in events2) {
                
                // Each event type is queried separately and any exception is swallowed, so one
                // failing type does not stop the rest; the null-conditional covers a missing
                // profile.
                try {
                    var callbacks = user?.GetEvents(value);
                    if (callbacks != null) {
                        foreach (var item in callbacks) {}
                    }
                }  catch (System.Exception) {}

            }
            
            return string.Empty;

        }
        
        [Executable]
        [Help( "Show alive objects state" )]
        public string Count() {
            
            // A full collection followed by waiting for finalizers, so objects kept alive only
            // until their finalizer runs are gone before anything is measured.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            
            return string.Empty;
            
        }
        
        [Executable]
        [Help( "Save weak reference info state" )]
        public string Save() {
            
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            // Taken right after a full collection, so the saved state holds only reachable
            // objects.
            WeakReferenceInfo.Save();

            return string.Empty;
            
        }

        [Executable]
        [Help( "Show memory type diffs" )]
        public string Diff() {
            
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            var diff = WeakReferenceInfo.CompareTypenames();
            foreach (var item in diff) {}
            
            return string.Empty;

        }

        [Executable]
        [Help( "Show alive objects state" )]
        public string Alive() {
            
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            var total = WeakReferenceInfo.GetAliveTypes();
            for (var i = 0; i < total.Count; ++i) {

            }
            
            return string.Empty;
            
        }

        [Executable]
        [Help( "Show battle alive objects state" )]
        public string AliveBattle() {
            
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            var total = WeakReferenceInfo.GetAliveBattleTypes();
            for (var i = 0; i < total.Count; ++i) {

            }
            
            return string.Empty;
            
        }

        [Executable]
        [Help( "Calls both Collect and Unload" )]
        public string Clean() {
            this.Collect();
            this.Unload();
            return string.Empty;
        }

        [Executable]
        [Help( "Tween" )]
        public string TweensCount() {
            
            TweenerGlobal.Count();
            return string.Empty;
            
        }

        [Executable]
        [Help( "Calls System.GC.Collect()" )]
        public string Collect() {
            // Collects generations 0 and 1 only, which is lighter than the full collections used
            // by the inspection commands.
            System.GC.Collect( 1 );
            return string.Empty;
        }

        [Executable]
        [Help( "Calls System.GC.Collect(0) (SGen based)" )]
        public string CollectSGen() {
            System.GC.Collect( 0 );
            return string.Empty;
        }

        [Executable]
        [Help( "Unload unused assets" )]
        public string Unload() {

            Debug.LogWarning( "Resources.UnloadUnusedAssets()" );

            return string.Empty;

        }

        [Executable]
        [Help( "Prints current memory usage" )]
        public string Memory() {

            // Passing true lets the runtime collect before reporting, so the figure is closer to
            // live memory.
            var memory = System.GC.GetTotalMemory(true);
            // Spaces in the format are literal group separators, and unused leading ones are
            // trimmed: 1234567 prints as 1 234 567.
            this.screen.AddLine( string.Format("Memory: {0} bytes", memory.ToString("### ### ### ##0").Trim()), false, true );
            if (this.lastMemorySize != 0) {
                // Example: a last reading of 1000000 and a current one of 1200000 give +200 000;
                // the sign is printed separately because the magnitude goes through Abs.
                var itemMemory = memory - this.lastMemorySize;
                this.screen.AddLine(string.Format("Delta: {0}{1} bytes", itemMemory < 0 ? "-" : "+", Mathf.Abs(itemMemory).ToString("### ### ### ##0").Trim()), false, true);
            }

            // Counts generation-0 collections since start, which includes those forced by these
            // commands.
            this.screen.AddLine(string.Format("Operations: {0}", System.GC.CollectionCount(0)), false, true);
            
            // Stored after printing, so the next call measures the change from this one.
            this.lastMemorySize = memory;

            return string.Empty;

        }

    }

}
