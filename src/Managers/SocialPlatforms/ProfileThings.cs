/*
 * Holds the profile's things and the slots they are placed in, built from server data. Each thing
 * finds its ThingInfo by type string and turns its raw data string into a typed data object using
 * the class names in that info. Slots map a slot id to a thing id. PutThingIntoSlot edits or adds
 * slots only in this in-memory list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using MW2.ServerApi;
using MW2.Database;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Managers.SocialPlatforms {
    public class ProfileThings {

        public long lastMs;

        public string imagePath;
        public List<ProfileThing> things;
        public List<ProfileThingSlot> slots;

        public ProfileThings(ThingsTO data) {

            // A null payload gives empty lists, with lastMs 0 and imagePath null.
            if (data == null) {

                this.things = new List<ProfileThing>();
                this.slots = new List<ProfileThingSlot>();
                return;

            }

            // Runs before any ProfileThing is built, since each one looks up its info in
            // ThingsManager.
            ThingsManager.Refresh();

            this.lastMs = data.lastMs;

            this.imagePath = LocalizationSystem.Get("Trophies|Settings|ImagePath");

            this.things = new List<ProfileThing>();
            if (data.things != null) {

                for (int i = 0; i < data.things.Length; ++i) {

                    this.Add(data.things[i]);

                }

            }

            this.slots = new List<ProfileThingSlot>();
            if (data.slots != null) {

                for (int i = 0; i < data.slots.Length; ++i) {

                    this.slots.Add(new ProfileThingSlot(data.slots[i]));

                }

            }

        }

        public ProfileThing GetLast() {

            // The last added thing, or null when the list is empty.
            return this.things.LastOrDefault();

        }

        public void Add(ThingTO thing) {

            this.things.Add(new ProfileThing(thing));

        }

        public bool IsContainsInSlot(ProfileThing thing) {

            for (int i = 0; i < this.slots.Count; ++i) {

                // Matches by thing id, so any slot holding the thing counts.
                if (this.slots[i].thingId == thing.id) return true;

            }

            return false;

        }

        /// <summary>
        /// Replaces the thing in an existing slot, or adds a slot when the id is new. The thing is
        /// not taken out of other slots, so it can sit in two at once.
        /// </summary>
        public void PutThingIntoSlot(int slotId, ProfileThing thing) {

            var slot = this.GetSlotById(slotId);
            if (slot != null) {
                
                slot.thingId = thing.id;

            } else {

                this.slots.Add(new ProfileThingSlot(new ThingSlotTO() { slotId = slotId, objId = thing.id }));

            }

        }

        [System.Serializable]
        public class ProfileThingSlot {

            public int id;
            public long thingId;

            public ProfileThingSlot(ThingSlotTO data) {

                this.id = data.slotId;
                this.thingId = data.objId;

            }

        }

        [System.Serializable]
        public class ProfileThing {

            public long id;
            public string type;
            public long ms;
            public LocalizationKey caption;
            public LocalizationKey description;
            public int icon;

            public MW2.Database.Things.ThingDataBase data;
            public ThingInfo info;

            public ProfileThing(ThingTO data) {

                this.id = data.id;
                this.type = data.type;
                this.ms = data.ms;

                this.info = ThingsManager.GetInfoByType(this.type);
                
                this.caption = new LocalizationKey(data.caption);
                this.description = new LocalizationKey(data.description);
                this.icon = data.icon;

                // c1 is the type the JSON is read into, and c2 is the data class built with that
                // object as its only constructor argument.
                var c1 = System.Type.GetType(this.info.classTypeTO);
                var c2 = System.Type.GetType(this.info.classType);
                // Any failure in lookup, parsing or construction is swallowed and leaves data
                // null.
                try {
                    this.data = System.Activator.CreateInstance(c2, JSON.Deserialize(data.data, c1)) as MW2.Database.Things.ThingDataBase;
                } catch(System.Exception) {
                }

            }

        }


        public ProfileThingSlot GetSlotById(int id) {
            
            // Linear search for the first slot with that id; null when absent.
            for (int i = 0; i < this.slots.Count; ++i) {
                
                if (this.slots[i].id == id) return this.slots[i];

            }

            return null;
            
        }

        public ProfileThing GetById(long id) {
            
            // Linear search for the first thing with that id; null when absent.
            for (int i = 0; i < this.things.Count; ++i) {
                
                if (this.things[i].id == id) return this.things[i];

            }

            return null;
            
        }

        public ProfileThing GetByIndex(int index) {

            // The index must be in 0..Count()-1, or the list indexer throws.
            return this.things[index];

        }

        public int Count() {

            return this.things.Count;

        }

    }

}
