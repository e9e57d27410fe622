/*
 * Payload classes for things, each tied to a ThingIds value through the ThingDataId attribute.
 * ThingDataBaseTO is their shared empty base, and several kinds carry no fields at all.
 */
namespace MW2.ServerApi.Things
{
    public abstract class ThingDataBaseTO
    {
    }

    [ThingDataId(Id = ThingIds.CampaignEpisode1AllComplete)]
    public class ThingCampaignEpisode1AllCompleteTO : ThingDataBaseTO
    {
    }

    [ThingDataId(Id = ThingIds.Season)]
    public class ThingSeasonTO : ThingDataBaseTO
    {
        public int p; // past season
        public int li;  // league
        public int r; // rank
    }
    
    [ThingDataId(Id = ThingIds.Custom)]
    public class ThingCustomTO : ThingDataBaseTO
    {
    }
    
    [ThingDataId(Id = ThingIds.Streamer)]
    public class ThingStreamerTO : ThingDataBaseTO
    {
        public string u;       // url
        public string b;       // bg image
    }

    [ThingDataId(Id = ThingIds.Avatars)]
    public class ThingAvatarsTO : ThingDataBaseTO
    {
        /// <summary>
        /// A list of avatar ids.
        /// </summary>
        public int[] ids;
    }
}
