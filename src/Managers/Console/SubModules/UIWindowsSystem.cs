/*
 * Admin console commands, reachable under the alias uiws, that drive the window system: listing
 * open windows, hiding them singly or all at once, freeing them, reopening the default set and
 * measuring memory around a full cleanup. Hiding and cleaning finish asynchronously, so each step
 * that must follow them, such as refreshing window history, reopening defaults or printing a
 * completion line, runs in the callback handed on.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Windows;
using MW2.Managers;

using Debug = UnityEngine.Debug;

namespace MW2.Managers.Console.SubModules {
    [Alias("uiws"), AccessLevel(AccessGroup.Admin)]
    public class UIWindowsSystem : SubModuleBase {

        [Executable, Help("Forces clean all windows")]
        public void CleanForced() {
            WindowSystem.Clean(true);
        }

        [Executable, Help("Open default windows")]
        public void Default() {
            WindowSystem.ShowDefault();
        }

        [Executable, Help("Print window states")]
        public void State() {
            var windows = WindowSystem.GetCurrentList();
            foreach (var wnd in windows) {
                screen.AddLine(string.Format("{0} {1}", wnd.GetType(), wnd.GetState()));
            }
        }

        [Executable, Help("Hide window by type")]
        public void Hide(string type) {
            // A window matches when either its namespace-qualified type name or its bare class
            // name equals the argument, ignoring case, so both spellings find the same window.
            var wnd = WindowSystem.FindOpened<WindowBase>(x => x.GetType().ToString().ToLower() == type.ToLower() || x.GetType().Name.ToLower() == type.ToLower());
            if (wnd != null) {
                wnd.Hide(() => {
                    WindowSystem.RefreshHistory();
                });
            } else {
                // With no match, the console lists every open window as full name followed by
                // short name in parentheses, showing the spellings that are accepted.
                screen.AddLine("Screen not found. Use from this list only: (case-insensitive)");

                var windows = WindowSystem.GetCurrentList();
                foreach (var w in windows) {
                    screen.AddLine(string.Format("{0} ({1})", w.GetType(), w.GetType().Name));
                }
            }
        }

        [Executable, Help("Hide window and clean")]
        public void HideAndClean(string type) {
            var window = WindowSystem.FindOpened<WindowBase>(x => x.GetType().ToString().ToLower() == type.ToLower() || x.GetType().Name.ToLower() == type.ToLower());
            if (window != null) {
                window.Hide(() => {
                    // Cleaning starts only once the hide has completed, and history is refreshed
                    // only after the window has been freed.
                    WindowSystem.CleanWindow(window, true, () => {
                        WindowSystem.RefreshHistory();
                    });
                });
            } else {
                screen.AddLine("Screen not found. Use from this list only: (case-insensitive)");

                var windows = WindowSystem.GetCurrentList();
                foreach (var w in windows) {
                    screen.AddLine(string.Format("{0} ({1})", w.GetType(), w.GetType().Name));
                }
            }
        }

        [Executable, Help("Hide all unused and clean")]
        public void HideAllAndCleanUnused() {
            var windows = WindowSystem.GetActiveWindows();
            // The completion line is printed from the callback, so it appears only after every
            // window has been hidden and cleaned.
            screen.AddLine("Waiting...");
            WindowSystem.HideAllAndClean(windows, () => {
                screen.AddLine("Completed!");
            });
        }

        [Executable, Help("Hide all and clean")]
        public void HideAllAndClean() {
            screen.AddLine("Waiting...");

            WindowSystem.HideAllAndClean(callback: () => {
                screen.AddLine("Completed!");
            });
        }

        [Executable, Help("Hide and clean current windows and opens default")]
        public void Restart() {
            screen.AddLine("Waiting...");

            // Default is called inside the callback, so the default windows open only after the
            // cleanup has finished.
            WindowSystem.HideAllAndClean(callback: () => {
                Default();
                screen.AddLine("Completed!");
            });
        }

        [Executable, Help("Run memory test")]
        public void MemoryTest() {
            
            screen.AddLine("-----------------------------------------------------------");
            screen.AddLine("Current State:");
            // Memory figures come from running the gc console command through ConsoleManager, the
            // same path as typed input; the second report runs in the callback so it measures the
            // state after every window is hidden and cleaned.
            BaseManager<ConsoleManager>.instance.OnCommand("gc memory");
            screen.AddLine(string.Empty);
            screen.AddLine("Cleanup:");
            WindowSystem.HideAllAndClean(callback: () => {
                BaseManager<ConsoleManager>.instance.OnCommand("gc clean");
                screen.AddLine("After Cleanup State:");
                BaseManager<ConsoleManager>.instance.OnCommand("gc memory");
                screen.AddLine("-----------------------------------------------------------");
            });
        }
    }
}
