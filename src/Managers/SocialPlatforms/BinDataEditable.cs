/*
 * Wraps the player-data container so that its four modules are exposed as their concrete, editable
 * classes. It is built either from a server transfer object, where each module is converted by its
 * own constructor, or from serialized data, whose module references are taken over as they are.
 */
using MW2.ServerApi;
using UnityEngine;

namespace MW2.Managers.SocialPlatforms
{
    public class BinDataEditable : BinData
    {
        public BinDataEditable(ClientDataTO data)
        {
            // A null transfer object still yields four empty, non-null modules, so callers can
            // edit them without null checks.
            if (data == null)
            {
                base.campaign = new Campaign();
                base.awards = new Awards();
                base.achievements = new Achievements();
                base.statistics = new CollectedStatistics();
            }
            else
            {
                base.campaign = new Campaign(data.campaign);
                base.awards = new Awards(data.awards);
                base.achievements = new Achievements(data.achievements);
                base.statistics = new CollectedStatistics(data.statistics);
            }
        }

        public BinDataEditable(BinDataSerializer.BinDataSerialized data)
        {
            base.campaign = data.campaign;
            base.awards = data.awards;
            base.achievements = data.achievements;
            base.statistics = data.statistics;
        }

        /// <summary>
        /// Hides the interface-typed base property. The as cast yields null instead of throwing
        /// when the stored module is another implementation.
        /// </summary>
        public new Campaign campaign
        {
            get => base.campaign as Campaign;
        }

        public new Awards awards
        {
            get => base.awards as Awards;
        }

        public new Achievements achievements
        {
            get => base.achievements as Achievements;
        }

        public new CollectedStatistics statistics
        {
            get => base.statistics as CollectedStatistics;
        }
    }
}
