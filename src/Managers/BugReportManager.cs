/*
 * Collects crash and loading diagnostics and sends them through Analytics. Log messages that are
 * exceptions are hashed so each distinct report goes out once per session. Static SendProgress
 * calls record loading steps in PlayerPrefs as they happen. If a session ends before the counter
 * is reset, the next session's Awake snapshots those steps, and InitializeAfterAuth sends them as
 * one joined report.
 */
using System.Collections.Generic;
using UnityEngine.UI.Windows.Plugins.Analytics;
using System.Collections;
using UnityEngine;
using System;

namespace MW2.Managers
{
    public class BugReportManager : BaseManager<BugReportManager>
    {
        /// <summary>
        /// Snapshot of the previous session's steps and their date. preparedData is null when
        /// nothing is pending.
        /// </summary>
        private string preparedDataDate;
        private string[] preparedData;
        /// <summary>
        /// MD5 hashes of reports already sent. Nothing here removes entries, so a repeated
        /// exception is sent only once per session.
        /// </summary>
        private List<string> sentList = new List<string>();
        /// <summary>
        /// Index of the last step written. The static methods share it, and it mirrors the stored
        /// count.
        /// </summary>
        private static int progressIteration;
        public void Awake()
        {
            // The steps must be read here, before any new SendProgress call overwrites the count
            // and entries.
            PrepareSendingData();
        }

        public override IEnumerator Initialize(Action callback)
        {
            Application.logMessageReceived += OnReceiveMessage;
            return base.Initialize(callback);
        }

        public override IEnumerator InitializeAfterAuth(Action callback)
        {
            SendProgress();
            return base.InitializeAfterAuth(callback);
        }

        public void OnReceiveMessage(string condition, string stackTrace, LogType type)
        {
            // Only exceptions and messages starting with the RunSafe prefix become bug reports.
            if (type == LogType.Exception || condition.StartsWith("RunSafe Exception"))
            {
                // The key is both the message and the stack trace, so one message thrown from two
                // call sites gives two reports.
                string key = string.Format("{0}\n{1}", condition, stackTrace);
                string md5key = MathEncrypt.Md5(key);
                if (!sentList.Contains(md5key))
                {
                    sentList.Add(md5key);
                    Analytics.SendBugReport(key, ProductInfo.VERSION.ToString());
                }
            }
        }

        private void PrepareSendingData()
        {
            preparedData = null;
            // A count of 3 means entries 1, 2 and 3 hold the last session's steps. A count of 0
            // means the last session reached ResetProgress.
            int count = PlayerPrefs.GetInt("Temp.LoadingProgressCount", 0);
            if (count > 0)
            {
                List<string> list = new List<string>();
                for (int i = 1; i < count + 1; i++)
                {
                    string temp = PlayerPrefs.GetString(string.Format("Temp.LoadingProgress.{0}", i));
                    list.Add(temp);
                }
                preparedData = list.ToArray();
                preparedDataDate = PlayerPrefs.GetString("Temp.LoadingProgressDate");
            }
            // Resets the count after reading. Older entries above the new count stay stored but
            // are ignored because the count bounds every read.
            ResetProgress();
        }

        private void SendProgress()
        {
            if (preparedData != null && preparedData.Length > 0)
            {
                Analytics.SendLoadingProgress(String.Join("\n", preparedData), preparedDataDate, ProductInfo.VERSION.ToString());
            }
            // Cleared whether sent or not, so a later call never sends the same snapshot twice.
            preparedData = null;
        }

        public static void ResetProgress()
        {
            progressIteration = 0;
            PlayerPrefs.SetInt("Temp.LoadingProgressCount", progressIteration);
        }

        public static void SendProgress(string iterationName)
        {
            progressIteration++;
            // The date is rewritten on every step, so it records the time of the latest step.
            PlayerPrefs.SetString("Temp.LoadingProgressDate", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:sszzz"));
            PlayerPrefs.SetString(string.Format("Temp.LoadingProgress.{0}", progressIteration), iterationName);
            // With progressIteration at 2, this call writes entry 3 and then count 3.
            PlayerPrefs.SetInt("Temp.LoadingProgressCount", progressIteration);
        }
    }
}
