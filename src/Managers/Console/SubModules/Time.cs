/*
 * Admin-only console commands that write and print Unity's global time scale.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

using MW2.ServerApi;
using MW2.ServerApi.Gifts;
using MW2.Managers.SocialPlatforms;

namespace MW2.Managers.Console.SubModules {
    [AccessLevel(AccessGroup.Admin)]
    public class Time : SubModuleBase {

        [Executable, Help("Set current game time")]
        public string Set(float time) {
            // Scales every time-based update: 0 pauses scaled time, 1 is normal speed and 2 runs
            // twice as fast.
            UnityEngine.Time.timeScale = time;
            return string.Empty;
        }

        [Executable, Help("Prints current game time")]
        public string Get()
        {
            screen.AddLine(string.Format("Current: {0}", UnityEngine.Time.timeScale.ToString()), false, true);
            return string.Empty;
        }
    }
}
