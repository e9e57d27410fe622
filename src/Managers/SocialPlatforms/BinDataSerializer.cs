/*
 * Saves and restores a snapshot of the player's progress: campaign, awards, achievements,
 * statistics, and the id of the server account that owns it. The snapshot is written with
 * BinaryFormatter and Base64-encoded into one PlayerPrefs string. Load reads that local copy and
 * chooses between it and server-supplied data by owner and campaign progress. It then fills any
 * missing section with a fresh default and returns an editable BinData. Load also calls Save when
 * the chosen snapshot has no owner id yet, so the stored copy gets stamped with the current user.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

namespace MW2.Managers.SocialPlatforms
{
    public class BinDataSerializer
    {
        #region Serialized structures

        /// <summary>
        /// BinaryFormatter writes these fields by name and type, so any change here changes the
        /// stored format that Load_INTERNAL must read back from PlayerPrefs.
        /// </summary>
        [Serializable]
        public class BinDataSerialized
        {
            public BinData.Campaign campaign;
            public BinData.Awards awards;
            public BinData.Achievements achievements;
            public BinData.CollectedStatistics statistics;

            /// <summary>
            /// Zero means the snapshot is not bound to any account; Load treats such a snapshot as
            /// compatible with whichever user is loading.
            /// </summary>
            public long serverUserId;

            public Tutorial tutorial;

            [Serializable]
            public class Tutorial
            {
                public Tutorial()
                {
                }
            }

            public BinDataSerialized()
            {
            }

            /// <summary>
            /// Each as-cast leaves its section null when the IBinData holds a different
            /// implementation type. Load later replaces those nulls with defaults. The tutorial
            /// field is not set by this constructor.
            /// </summary>
            public BinDataSerialized(IBinData data, long serverUserId)
            {
                campaign = data.campaign as BinData.Campaign;
                awards = data.awards as BinData.Awards;
                achievements = data.achievements as BinData.Achievements;
                statistics = data.statistics as BinData.CollectedStatistics;
                this.serverUserId = serverUserId;
            }

            public BinData ToBinData()
            {
                return new BinDataEditable(this);
            }
        }

        #endregion

        #region Save methods

        /// <summary>
        /// Builds the snapshot, serializes it into memory, Base64-encodes the bytes and stores them
        /// under "LocalProfile.BinData", then flushes PlayerPrefs to disk. Any exception ends the
        /// method silently.
        /// </summary>
        public static void Save(IBinData binData, long serverUserId, Action<MW2.ServerApi.IResponse> callback)
        {
            try
            {
                var serialized = new BinDataSerialized(binData, serverUserId);
                var bf = new BinaryFormatter();
                var ms = new MemoryStream();
                bf.Serialize(ms, serialized);
                // MemoryStream.ToArray still returns the written bytes after Close, so reading
                // them after closing works.
                ms.Close();
                var bytes = ms.ToArray();
                PlayerPrefs.SetString("LocalProfile.BinData", Convert.ToBase64String(bytes));
                PlayerPrefs.Save();
            }
            catch (Exception)
            {
                return;
            }
        }

        #endregion

        /// <summary>
        /// Returns null for null or empty input, for bytes that fail to deserialize, and for a
        /// deserialized object of another type (through the as-cast).
        /// </summary>
        internal static BinDataSerialized Load_INTERNAL(byte[] data)
        {
            BinDataSerialized inBinData = null;
            if (data != null && data.Length > 0)
            {
                try
                {
                    var bf = new BinaryFormatter();
                    var ms = new MemoryStream(data);
                    inBinData = bf.Deserialize(ms) as BinDataSerialized;
                    ms.Close();
                }
                catch (Exception)
                {
                    return inBinData;
                }
            }
            return inBinData;
        }

        #region Load methods

        public static void Load(long serverUserId, ref IBinData outBinData, BinData serverData)
        {
            BinDataSerialized localData = null;
            var serverSerialized = serverData != null ? new BinDataSerialized(serverData, serverUserId) : null;
            BinDataSerialized x = null;

            var strBase64 = PlayerPrefs.GetString("LocalProfile.BinData", string.Empty);
            if (!string.IsNullOrEmpty(strBase64))
            {
                var serializedData = Convert.FromBase64String(strBase64);
                localData = Load_INTERNAL(serializedData);
            }
            // When both copies exist, a local copy owned by a different account (non-zero id that
            // differs from the server's) is dropped in favour of the server copy. Otherwise the
            // copy with more campaign progress wins and ties go to the server: local 6 against
            // server 5 picks local, 5 against 5 picks server.
            if (localData != null && serverSerialized != null)
            {
                if (localData.serverUserId != 0 && localData.serverUserId != serverSerialized.serverUserId)
                {
                    x = serverSerialized;
                }
                else
                {
                    // Both campaign sections are dereferenced here, before the default-filling
                    // steps further down.
                    var campaignLocalProgress = localData.campaign.GetProgress();
                    var campaignServerProgress = serverSerialized.campaign.GetProgress();

                    x = campaignLocalProgress > campaignServerProgress ? localData : serverSerialized;
                }
            }
            else if (localData != null && serverSerialized == null)
            {
                x = localData;
            }
            else
            {
                x = serverSerialized;
            }

            // With neither source available a blank snapshot is used. The checks below give every
            // section a default, so ToBinData always receives all four sections.
            if (x == null)
                x = new BinDataSerialized();

            if (x.campaign == null)
                x.campaign = new BinData.Campaign();

            if (x.awards == null)
                x.awards = new BinData.Awards();

            if (x.achievements == null)
                x.achievements = new BinData.Achievements();

            if (x.statistics == null)
                x.statistics = new BinData.CollectedStatistics();

            outBinData = x.ToBinData();
            // Even when the server copy was chosen, a local copy that is ownerless or belongs to
            // this user is passed to CopyWaitForSync on the result.
            if (localData != null && (localData.serverUserId == 0 || localData.serverUserId == serverUserId))
                outBinData.CopyWaitForSync(localData.ToBinData());

            // An ownerless chosen snapshot (blank, or a local copy with id zero) is claimed for
            // the current user and written back to PlayerPrefs.
            if (x.serverUserId == 0)
            {
                x.serverUserId = serverUserId;
                Save(outBinData, serverUserId, resp => { });
            }
        }

        #endregion
    }
}
