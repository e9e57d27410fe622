/*
 * Mirrors Unity log messages onto the console screen, coloured by severity, and exposes commands
 * that switch the global Unity logger on or off and set its filter. The handler is attached in
 * OnStart and detached in OnDestroy, so messages reach the screen only between those two calls.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MW2.Managers.Console.SubModules {

    public class Log : SubModuleBase {

        public Log() {
            
        }

        public override void OnStart(MW2.UI.EditorTools.Console.ConsoleScreen screen) {
            
            base.OnStart( screen );

            Application.logMessageReceived += this.OnLog;

        }

        public override void OnDestroy() {
            
            base.OnDestroy();

            Application.logMessageReceived -= this.OnLog;

        }

        public void OnLog(string condition, string stackTrace, LogType type) {

            // Ignores messages outside play mode or before a screen has been assigned.
            if (Application.isPlaying == false || this.screen == null) {
                return;
            }

            var log = Debug.unityLogger;
            // Disabling the logger through these commands therefore also hides messages here.
            if (log.logEnabled == false) {
                return;
            }

            // The value is a Unity rich-text colour name: plain logs stay white, errors and
            // exceptions turn red, asserts and warnings yellow.
            var color = "white";
            switch (type) {

                case LogType.Log:
                    break;
                
                case LogType.Error:
                case LogType.Exception:
                    
                    color = "red";
                    break;

                case LogType.Assert:
                case LogType.Warning:
                    color = "yellow";
                    break;

            }

            this.screen.AddLine(string.Format("<color={0}>{1}</color>", color, condition), false, true);

            // Only exceptions add their stack trace as a second line.
            if (type == LogType.Exception) {

                this.screen.AddLine(string.Format("<color={0}>{1}</color>", color, stackTrace), false, true);

            }

        }

        [Executable]
        [Help("Prints current log state")]
        public string State() {

            var log = Debug.unityLogger;
            // The filter is printed only while logging is enabled.
            this.screen.AddLine(log.logEnabled == false ? "Disabled" : $"Status: {log.filterLogType}", false, true);

            return string.Empty;

        }

        [Executable]
        [Help("Enables Log")]
        public string Enable() {

            var log = Debug.unityLogger;
            log.logEnabled = true;

            return string.Empty;

        }

        [Executable]
        [Help("Disables Log")]
        public string Disable() {

            var log = Debug.unityLogger;
            log.logEnabled = false;

            return string.Empty;

        }

        [Executable]
        [Help("Filters Logs")]
        public string SetFilter(LogType filter) {

            var log = Debug.unityLogger;
            // This applies to the global Unity logger, not just to this console.
            log.filterLogType = filter;

            return string.Empty;

        }

    }

}
