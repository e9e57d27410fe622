/*
 * Console commands that change rendering settings by passing their arguments straight to Unity's
 * QualitySettings and Screen APIs, each returning an empty string as its console output.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

using MW2.ServerApi;
using MW2.ServerApi.Gifts;
using MW2.Managers.SocialPlatforms;

namespace MW2.Managers.Console.SubModules {
    public class Quality : SubModuleBase {
        
        [Executable, Help("Setup quality index")]
        public string Index(int value) {
            QualitySettings.SetQualityLevel(value);
            return string.Empty;
        }

        [Executable, Help("Setup resolution")]
        public string Resolution(int width, int height, bool fullscreen) {
            Screen.SetResolution(width, height, fullscreen);
            return string.Empty;
        }

        [Executable, Help("Setup resolution")]
        public string Resolution(int width, int height, bool fullscreen, int fps) {
            Screen.SetResolution(width, height, fullscreen, fps);
            return string.Empty;
        }
    }
}
