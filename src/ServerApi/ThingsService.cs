/*
 * Inventory data: ThingsTO lists things and the slots they fill, each slot naming a thing through
 * objId. ProfileSetIntoSlotTO requests placing an object into a slot.
 */
namespace MW2.ServerApi
{
    public class ProfileSetIntoSlotTO : ModelTO
    {
        public int slotId;
        public long objId;
    }

    public class ThingTO : ModelTO
    {
        public long id;
        public string type;
        public long ms;
        public string caption;
        public string description;
        public int icon;
        /// <summary>
        /// Kept as a string, unlike the typed ThingDataBaseTO subclasses.
        /// </summary>
        public string data;
    }

    public class ThingSlotTO : ModelTO
    {
        public int slotId;
        public long objId;
    }

    public class ThingsTO : ModelTO
    {
        public ThingTO[] things;
        public ThingSlotTO[] slots;
        public long lastMs;
    }
}
