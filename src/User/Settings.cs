/*
 * Holds user preferences for audio, graphics, language, UI size, tips and broadcasting.
 * Field-by-field comparison and copy let an edited copy be checked against the stored one and
 * copied back. Initialize fills the shared static resolution list from the screen. Default picks
 * the last resolution in that list, and Apply pushes every value to audio, localization, quality
 * and the screen. Both Default and Apply expect that list to be filled. Static helpers build the
 * caption lists for the option pickers, in the same order as the stored index fields.
 */
using System.Collections.Generic;
using System.Linq;
using MW2.Database.Managers;
using MW2.Gameplay;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Audio;
using MW2.Database;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.User
{
    [System.Serializable]
    public class Settings
    {
        [System.Serializable]
        public class Resolution
        {
            /// <summary>
            /// Serializable copy of a screen resolution that can be compared and copied field by
            /// field.
            /// </summary>
            public int width;
            public int height;
            public int refreshRate;

            public Resolution() { }

            public Resolution(UnityEngine.Resolution resolution)
            {
                this.width = resolution.width;
                this.height = resolution.height;
                this.refreshRate = resolution.refreshRate;
            }

            public Resolution(Resolution other)
            {
                this.CopyFrom(other);
            }

            /// <summary>
            /// Compares all three fields, so the same size at another refresh rate is not equal.
            /// </summary>
            public bool IsEqualsTo(Resolution other)
            {
                return this.width == other.width &&
                    this.height == other.height &&
                    this.refreshRate == other.refreshRate;
            }

            public void CopyFrom(Resolution other)
            {
                this.width = other.width;
                this.height = other.height;
                this.refreshRate = other.refreshRate;
            }
        }

        [System.Serializable]
        public class Broadcasting
        {
            public bool enableCamera = true;
            public bool enableMicrophone = true;

            public bool IsEquals(Broadcasting other)
            {
                return this.enableCamera == other.enableCamera && this.enableMicrophone == other.enableMicrophone;
            }

            public void CopyFrom(Broadcasting other)
            {
                this.enableCamera = other.enableCamera;
                this.enableMicrophone = other.enableMicrophone;
            }
        }

        /// <summary>
        /// Shared by all instances and rebuilt by each Initialize call; resolutionIndex indexes
        /// into it.
        /// </summary>
        public static List<Resolution> resolutions = new List<Resolution>();

        #region fields

        public int languageIndex;

        public int qualityIndex;

        public int armyPercentIndex;

        public int resolutionIndex;

        public bool fullscreen = true, vsync = true, drawTipsStat = true, drawTipsVillages = true, drawTipsSkills = true;

        public bool drawTerritories = false;

        public float musicVolume = 0.5f, sfxVolume = 0.75f;

        /// <summary>
        /// Index into the database list of UI layout sizes used by Apply, and into the GetUISizes
        /// captions.
        /// </summary>
        public int uiSize = 1;

        public Broadcasting broadcasting = new Broadcasting();

        // long press over settings button
        public bool longPressOnSettingsButton = false;

        #endregion

        public Settings()
        {

        }

        /// <summary>
        /// Broadcasting is copied field by field into this instance's own object, so the two
        /// settings do not share it.
        /// </summary>
        public Settings(Settings other)
        {
            this.CopyFrom(other);
        }

        public Settings Initialize()
        {
            // A fresh list replaces the old one, so calling Initialize again does not duplicate
            // entries.
            resolutions = new List<Resolution>();
            if (Screen.resolutions != null && Screen.resolutions.Length > 0)
            {
                // fullscreen is read from the screen only when the platform reports resolutions.
                this.fullscreen = Screen.fullScreen;
                for (int i = 0, length = Screen.resolutions.Length; i < length; i++)
                {
                    var resolution = Screen.resolutions[i];
                    resolutions.Add(new Resolution(resolution));
                }
            }
            else
            {
                // When no resolutions are reported, three fallbacks are built from the current
                // screen at half, three-quarter and full size, all at 30 Hz. For a 1920x1080
                // screen that gives 960x540, 1440x810 and 1920x1080.
                resolutions.Add(new Resolution { width = (int)(Screen.width * 0.5f), height = (int)(Screen.height * 0.5f), refreshRate = 30 });
                resolutions.Add(new Resolution { width = (int)(Screen.width * 0.75f), height = (int)(Screen.height * 0.75f), refreshRate = 30 });
                resolutions.Add(new Resolution { width = Screen.width, height = Screen.height, refreshRate = 30 });
            }
            return this;
        }

        public Settings Default()
        {
            // Takes quality and language from the running system, turns fullscreen on and vsync
            // off, and picks the last resolution; the other fields keep their values.
            this.qualityIndex = QualitySettings.GetQualityLevel();
            this.languageIndex = LocalizationSystem.GetCurrentLanguageIndex();
            this.fullscreen = true;
            this.resolutionIndex = resolutions.Count - 1;
            this.vsync = false;
            return this;
        }

        private Resolution GetCurrentResolution()
        {
            // Clamping keeps a stale saved index inside the list; for example, index 7 with four
            // resolutions uses index 3.
            int index = Mathf.Clamp(this.resolutionIndex, 0, resolutions.Count - 1);
            return resolutions[index];
        }


        public bool IsEqualsTo(Settings other)
        {
            // Volumes are compared exactly as floats, and the shared resolution list is not part
            // of the comparison.
            return this.musicVolume == other.musicVolume &&
                   this.sfxVolume == other.sfxVolume &&
                   this.fullscreen == other.fullscreen &&
                   this.vsync == other.vsync &&
                   this.qualityIndex == other.qualityIndex &&
                   this.resolutionIndex == other.resolutionIndex &&
                   this.languageIndex == other.languageIndex &&
                   this.uiSize == other.uiSize &&
                   this.armyPercentIndex == other.armyPercentIndex &&
                   this.drawTerritories == other.drawTerritories &&
                   this.drawTipsStat == other.drawTipsStat &&
                   this.drawTipsVillages == other.drawTipsVillages &&
                   this.drawTipsSkills == other.drawTipsSkills &&
                   this.longPressOnSettingsButton == other.longPressOnSettingsButton &&
                   this.broadcasting.IsEquals(other.broadcasting);
        }
        public void CopyFrom(Settings other)
        {
            this.qualityIndex = other.qualityIndex;
            this.resolutionIndex = other.resolutionIndex;
            this.fullscreen = other.fullscreen;
            this.vsync = other.vsync;
            this.musicVolume = other.musicVolume;
            this.sfxVolume = other.sfxVolume;
            this.languageIndex = other.languageIndex;
            this.uiSize = other.uiSize;
            this.armyPercentIndex = other.armyPercentIndex;
            this.drawTerritories = other.drawTerritories;
            this.drawTipsStat = other.drawTipsStat;
            this.drawTipsVillages = other.drawTipsVillages;
            this.drawTipsSkills = other.drawTipsSkills;
            this.longPressOnSettingsButton = other.longPressOnSettingsButton;

            this.broadcasting.CopyFrom(other.broadcasting);
        }
        public float GetArmyPercent(Player actor)
        {
            var percent = 0f;

            // Maps the index to a fraction in the same order as GetArmyPercentList: 0 gives 1, 1
            // gives 0.75, 2 gives 0.5, 3 gives 0.25, and any other index gives 0.
            switch (this.armyPercentIndex)
            {
                case 0:
                    percent = 1f;
                    break;
                case 1:
                    percent = 0.75f;
                    break;
                case 2:
                    percent = 0.5f;
                    break;
                case 3:
                    percent = 0.25f;
                    break;
            }
            return percent;
        }

        public static string[] GetArmyPercentList()
        {
            // Positions match armyPercentIndex values in GetArmyPercent.
            var result = new string[] {
                "100%",
                "75%",
                "50%",
                "25%"
            };
            return result;
        }

        public static string[] GetUISizes()
        {
            var uiSizes = new List<string>();

            // One localized caption per database UI size key, in database order, so a picker index
            // matches uiSize.
            var keyUISizes = DatabaseManager.GetSource<LocalizationKey[]>((DatabaseMap x) => x.keyUISizes);
            for (int i = 0, length = keyUISizes.Length; i < length; i++)
            {
                var caption = LocalizationSystem.Get(keyUISizes[i]);
                uiSizes.Add(caption);
            }

            return uiSizes.ToArray();
        }

        public static string[] GetQualityList()
        {
            var result = new List<string>();
            foreach (var item in QualitySettings.names)
            {
                result.Add(string.Format("{0}", item));
            }
            return result.ToArray();
        }

        public static string[] GetResolutionList()
        {
            // Captions follow the list order, so a picker index can be stored as resolutionIndex.
            // The refresh rate is left out, so sizes that differ only in refresh rate show as
            // identical captions.
            return resolutions.Select(resolution => string.Format("{0}x{1}", resolution.width, resolution.height)).ToArray();
        }

        public void Apply()
        {
            WindowSystem.SetVolume(ClipType.Music, this.musicVolume);
            WindowSystem.SetVolume(ClipType.SFX, this.sfxVolume);

             // When the active social config hides the language option, the stored index is
             // overwritten with the current language instead of being applied.
             if (SocialUtils.GetActive().config.settingsShowLanguage == true)
             {
                LocalizationSystem.SetLanguageIndex(this.languageIndex);
                NewsManager.UpdateInfo();
             }
             else
             {
                this.languageIndex = LocalizationSystem.GetCurrentLanguageIndex();
             }
            
            Application.targetFrameRate = 60;

            QualitySettings.SetQualityLevel(this.qualityIndex, false);
            var resolution = this.GetCurrentResolution();
            // Uses the clamped resolution together with its own refresh rate.
            Screen.SetResolution(resolution.width, resolution.height, this.fullscreen, resolution.refreshRate);
            // vsync maps to a vSyncCount of 1 when on and 0 when off.
            QualitySettings.vSyncCount = this.vsync ? 1 : 0;

            // UI layout size is applied only off Android and iPhone, so uiSize has no effect here
            // on those platforms.
            if (WindowSystem.GetCurrentRuntimePlatform() != RuntimePlatform.Android &&
                WindowSystem.GetCurrentRuntimePlatform() != RuntimePlatform.IPhonePlayer)
            {
                WindowSystem.SetCustomLayoutPreferences(DatabaseManager.GetSource<WindowLayoutPreferences>((DatabaseMap x) => x.uiSizes[this.uiSize]));
            }
        }
    }
}
