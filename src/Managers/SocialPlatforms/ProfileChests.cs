/*
 * Tracks the player's chests on the client: one free chest, one wins chest and several slot
 * chests, all built from a server ChestsTO. They are held in a single list that the timer and
 * lookup methods walk. A periodic caller feeds elapsed seconds to SubtractTime, which ticks every
 * chest, or to SubtractOpeningChestTime, which ticks only the first started slot. Each chest type
 * decides for itself when it becomes ready. OnStart and OnOpen find a chest by id, apply that
 * chest's transition, then rebuild all local push notifications so reminders follow the new
 * timers. Opening a slot chest removes it from the list; the free and wins chests stay.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MW2.Database;
using MW2.ServerApi;

using UnityEngine;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Managers.SocialPlatforms
{
    public class ProfileChests : IProfileChests
    {
        #region Chest classes

        /// <summary>
        /// SubtractTime reports whether this chest's timer ran on this tick, and OnStart reports
        /// whether a start happened. IsConsumable tells ProfileChests.OnOpen whether to remove the
        /// chest after opening.
        /// </summary>
        public abstract class ChestBase
        {
            public int id;

            public bool ready;
            public int clientId;

            public abstract bool IsConsumable();
            public abstract bool SubtractTime(float time);
            public abstract bool OnStart();
            public abstract void OnOpen();

            public ChestBase(ChestsTO.BaseTO data)
            {
                this.id = data.id;
                this.ready = data.ready;
                this.clientId = data.clientId;
            }
        }

        /// <summary>
        /// Refills over time up to countMax. Each time sec runs out, one more opening is added, the
        /// chest becomes ready, and the countdown restarts at secMax.
        /// </summary>
        public class FreeChest : ChestBase
        {
            public int count;
            public int countMax;

            public float sec;
            public int secMax;

            public FreeChest(ChestsTO.FreeTO data) : base(data)
            {
                this.count = data.count;
                this.countMax = data.countMax;
                this.sec = data.sec;
                this.secMax = data.secMax;
            }

            /// <summary>
            /// Example: sec 10, secMax 3600, count 1 of 2, tick 12. sec becomes -2, so count
            /// becomes 2, ready is set, and sec resets to 3600 (the 2 seconds of overshoot are not
            /// carried over). The next call returns false because count now equals countMax.
            /// </summary>
            public override bool SubtractTime(float time)
            {
                if (this.sec <= 0 || this.count >= this.countMax)
                    return false;

                this.sec -= time;
                if (this.sec <= 0 && this.count < this.countMax)
                {
                    this.count++;
                    ready = true;
                    this.sec = this.secMax;
                }
                return true;
            }

            public override void OnOpen()
            {
                // The timer stands still while the chest is full, so opening from full restarts it
                // at secMax. Opening from a partial count keeps the countdown already running.
                // Example: count 2 of 2 gives count 1, ready true, sec secMax.
                bool restart = count == countMax;

                count--;
                ready = count > 0;

                if (restart)
                {
                    sec = secMax;
                }
            }

            public override bool OnStart()
            {
                return false;
            }

            public override bool IsConsumable()
            {
                return false;
            }
        }

        /// <summary>
        /// Counts down on its own and becomes ready only when sec has reached zero and count has
        /// reached countMax. Within this class count is only ever set in the constructor and reset
        /// to zero on opening.
        /// </summary>
        public class WinsChest : ChestBase
        {
            public int count;
            public int countMax;

            public float sec;
            public int secMax;

            public WinsChest(ChestsTO.WinsTO data) : base(data)
            {
                this.count = data.count;
                this.countMax = data.countMax;
                this.sec = data.sec;
                this.secMax = data.secMax;
            }

            /// <summary>
            /// sec is lowered only while above -secMax, so overdue time builds up to about one
            /// period below zero; the last tick can overshoot. Example: secMax 100, sec -90, tick
            /// 20 gives -110, and after that sec stays frozen.
            /// </summary>
            public override bool SubtractTime(float time)
            {
                if (this.ready)
                {
                    return false;
                }

                if (sec > -secMax)
                {
                    this.sec -= time;
                }
                if (this.sec <= 0 && this.count >= this.countMax)
                {
                    this.ready = true;
                }
                return true;
            }

            /// <summary>
            /// secMax is added rather than assigned, so overdue time counts toward the next period.
            /// With secMax 100 and sec -40 at opening, the next wait is 60 seconds.
            /// </summary>
            public override void OnOpen()
            {
                this.sec += secMax;
                this.count = 0;
                this.ready = false;
            }

            public override bool OnStart()
            {
                return false;
            }

            public override bool IsConsumable()
            {
                return false;
            }
        }

        /// <summary>
        /// A consumable chest that occupies slotId. Its countdown runs only after OnStart. When the
        /// countdown finishes, the chest sets ready and clears started.
        /// </summary>
        public class SlotChest : ChestBase
        {
            public int slotId;

            public float sec;
            public int secMax;

            public bool started;

            public SlotChest(ChestsTO.SlotTO data) : base(data)
            {
                this.slotId = data.slotId;
                this.sec = data.sec;
                this.secMax = data.secMax;
                this.started = data.started;
            }

            public override bool SubtractTime(float time)
            {
                if (this.sec <= 0 || this.ready || !this.started)
                    return false;

                this.sec -= time;
                if (this.sec <= 0)
                {
                    // Resetting sec to secMax means GetSeconds reports the full duration once the
                    // chest is ready.
                    this.sec = this.secMax;
                    this.started = false;
                    this.ready = true;
                }
                return true;
            }

            /// <summary>
            /// Nothing changes here; ProfileChests.OnOpen removes this chest because IsConsumable
            /// returns true.
            /// </summary>
            public override void OnOpen()
            {

            }

            public override bool OnStart()
            {
                // A second start while the timer runs returns false and leaves the countdown
                // untouched.
                if (!started)
                {
                    started = true;
                    sec = secMax;
                    return true;
                }
                return false;
            }

            public override bool IsConsumable()
            {
                return true;
            }

            /// <summary>
            /// A timer at or below zero reports secMax. Otherwise the remaining seconds are
            /// truncated, so 12.7 gives 12.
            /// </summary>
            public int GetSeconds()
            {
                return this.sec <= 0 ? this.secMax : (int)this.sec;
            }
        }

        #endregion

        /// <summary>
        /// Drop results sent by the server, kept until ClearDrops sets the field to null.
        /// </summary>
        public ChestDropResponseTO[] drops;

        /// <summary>
        /// Order is the free chest, the wins chest, then slot chests in server order. The free and
        /// wins getters find their chests by type, not by position.
        /// </summary>
        public List<ChestBase> list = new List<ChestBase>();

        /// <summary>
        /// Compared with the number of filled slots in HasEmptySlots.
        /// </summary>
        private int slotsMax;

        public ProfileChests(ChestsTO data)
        {
            // With null data the list stays empty, slotsMax stays zero and no notifications are
            // registered. data.free, data.wins and data.slots are read directly.
            if (data == null) return;

            this.slotsMax = data.slotsMax;

            var freeChest = new FreeChest(data.free);
            var winsChest = new WinsChest(data.wins);

            var slotCount = data.slots.Length;

            var slotChests = new SlotChest[slotCount];
            var i = 0;
            while (i < slotCount)
            {
                slotChests[i] = new SlotChest(data.slots[i]);
                i++;
            }

            this.list.Add(freeChest);
            this.list.Add(winsChest);
            this.list.AddRange(slotChests);

            this.drops = data.drops;

            RegisterPushNotifications();
        }

        /// <summary>
        /// Clears every scheduled local notification, then registers one for each chest whose sec
        /// is positive; for slot chests only sec is checked, not started. For each chest kind, a
        /// localized string is parsed as the number of text variants. If that number is positive, a
        /// random variant from 1 to the number (Random.Range excludes its int upper bound, hence
        /// +1) is formatted into the header and body keys. The delay is sec truncated to whole
        /// seconds, plus 30.
        /// </summary>
        private void RegisterPushNotifications()
        {
            SocialUtils.GetActive().ClearAllLocalPushNotifications();

            {
                var slotChests = ((IProfileChests)this).GetSlotChests();
                for (int i = 0; i < slotChests.Length; ++i)
                {
                    var headerJunk = int.Parse(LocalizationSystem.Get(Config.PushNotifications.CHESTS_SLOT_COUNT));
                    if (headerJunk > 0)
                    {
                        var chest = slotChests[i];
                        if (chest.sec > 0f)
                        {
                            var headerLocKey = Config.PushNotifications.CHESTS_SLOT_READY_HEADER;
                            var bodyLocKey = Config.PushNotifications.CHESTS_SLOT_READY_BODY;
                            var randKey = UnityEngine.Random.Range(1, headerJunk + 1);

                            LocalizationKey header = new LocalizationKey() { key = string.Format(headerLocKey, randKey) };
                            LocalizationKey body = new LocalizationKey() { key = string.Format(bodyLocKey, randKey) };
                            SocialUtils.GetActive().RegisterLocalPushNotification((int)chest.sec + 30/*delay (+30 sec) for chest opening*/, header, body);
                        }
                    }
                }
            }

            {
                var headerJunk = int.Parse(LocalizationSystem.Get(Config.PushNotifications.CHESTS_FREE_COUNT));
                if (headerJunk > 0)
                {
                    var chest = ((IProfileChests)this).GetFreeChest();
                    if (chest.sec > 0f)
                    {
                        var headerLocKey = Config.PushNotifications.CHESTS_FREE_READY_HEADER;
                        var bodyLocKey = Config.PushNotifications.CHESTS_FREE_READY_BODY;
                        var randKey = UnityEngine.Random.Range(1, headerJunk + 1);

                        LocalizationKey header = new LocalizationKey() { key = string.Format(headerLocKey, randKey) };
                        LocalizationKey body = new LocalizationKey() { key = string.Format(bodyLocKey, randKey) };
                        SocialUtils.GetActive().RegisterLocalPushNotification((int)chest.sec + 30/*delay (+30 sec) for chest opening*/, header, body);
                    }
                }
            }

            {
                var headerJunk = int.Parse(LocalizationSystem.Get(Config.PushNotifications.CHESTS_WINS_COUNT));
                if (headerJunk > 0)
                {
                    var chest = ((IProfileChests)this).GetWinsChest();
                    if (chest.sec > 0f)
                    {
                        var headerLocKey = Config.PushNotifications.CHESTS_WINS_READY_HEADER;
                        var bodyLocKey = Config.PushNotifications.CHESTS_WINS_READY_BODY;
                        var randKey = UnityEngine.Random.Range(1, headerJunk + 1);

                        LocalizationKey header = new LocalizationKey() { key = string.Format(headerLocKey, randKey) };
                        LocalizationKey body = new LocalizationKey() { key = string.Format(bodyLocKey, randKey) };
                        SocialUtils.GetActive().RegisterLocalPushNotification((int)chest.sec + 30/*delay (+30 sec) for chest opening*/, header, body);
                    }
                }
            }
        }

        public void ClearDrops()
        {
            this.drops = null;
        }

        /// <summary>
        /// Only the first slot chest with started set is advanced, then the loop stops, so at most
        /// one slot timer moves per call.
        /// </summary>
        public void SubtractOpeningChestTime(float time)
        {
            for (int i = 0; i < this.list.Count; ++i)
            {
                var chest = this.list[i] as ProfileChests.SlotChest;
                if (chest != null)
                {
                    if (chest.started)
                    {
                        chest.SubtractTime(time);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Every chest is ticked, whatever earlier chests returned. The result is true if any
        /// chest's timer moved.
        /// </summary>
        public bool SubtractTime(float time)
        {
            var result = false;

            for (int i = 0; i < this.list.Count; ++i)
            {
                var elapsedTimeEnded = this.list[i].SubtractTime(time);
                if (elapsedTimeEnded)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Notifications are rebuilt whenever a chest with this id exists, even if its start
        /// returns false. An unknown id returns false and changes nothing.
        /// </summary>
        public bool OnStart(int id)
        {
            for (int i = 0; i < this.list.Count; ++i)
            {
                var chest = this.list[i];
                if (chest.id == id)
                {
                    var success = chest.OnStart();
                    RegisterPushNotifications();
                    return success;
                }
            }

            return false;
        }

        /// <summary>
        /// The method returns right after RemoveAt, so the loop never continues over the shrunken
        /// list.
        /// </summary>
        public bool OnOpen(int id)
        {
            for (int i = 0; i < this.list.Count; ++i)
            {
                var chest = this.list[i];
                if (chest.id == id)
                {
                    chest.OnOpen();
                    if (chest.IsConsumable())
                    {
                        this.list.RemoveAt(i);
                    }

                    RegisterPushNotifications();

                    return true;
                }
            }

            return false;
        }

        ChestDropResponseTO[] IProfileChests.GetDrops()
        {
            return this.drops;
        }

        /// <summary>
        /// Counts slot chests whose slotId maps to an item in ChestsManager and returns true
        /// whenever that count differs from slotsMax.
        /// </summary>
        bool IProfileChests.HasEmptySlots()
        {
            //HasEmptySlots - правдиво если есть пустие слоты и количество слотов не достидло макс.количества
            var max = this.slotsMax;
            var cur = 0;
            foreach (var chest in ((IProfileChests)this).GetSlotChests())
            {
                if (chest == null) continue;
                var chestInfo = ChestsManager.GetItemBySlotId(chest.slotId);
                if (chestInfo != null)
                {
                    ++cur;
                }
            }
            return cur != max;
        }

        bool IProfileChests.IsAnySlotOpening()
        {
            return ((IProfileChests)this).IsOtherSlotOpening(null);
        }

        /// <summary>
        /// A null argument excludes no slot, which is how IsAnySlotOpening checks every slot.
        /// Otherwise the slot with the same slotId as chest is skipped, so the call asks whether a
        /// different slot is already running.
        /// </summary>
        bool IProfileChests.IsOtherSlotOpening(SlotChest chest)
        {
            foreach (var slot in ((IProfileChests)this).GetSlotChests()
                .Where(x => x != null)
                .Where(x => chest == null || x.slotId != chest.slotId))
            {
                if (slot.started)
                {
                    return true;
                }
            }
            return false;
        }

        List<ChestBase> IProfileChests.GetChests()
        {
            // Returns the live list, so callers that change it change this instance.
            return this.list;
        }

        FreeChest IProfileChests.GetFreeChest()
        {
            return this.list.FirstOrDefault(x => x is FreeChest) as FreeChest;
        }

        WinsChest IProfileChests.GetWinsChest()
        {
            return this.list.FirstOrDefault(x => x is WinsChest) as WinsChest;
        }

        SlotChest[] IProfileChests.GetSlotChests()
        {
            // Builds a new array on every call, in list order.
            return this.list.Where(x => x is SlotChest).Select(x => x as SlotChest).ToArray();
        }

        /// <summary>
        /// Returns the first slot chest with the given slotId, or null if none matches.
        /// </summary>
        SlotChest IProfileChests.GetSlotChest(int slotId)
        {
            for (int i = 0; i < this.list.Count; ++i)
            {
                var chest = this.list[i] as SlotChest;
                if (chest != null && chest.slotId == slotId)
                {
                    return chest;
                }
            }

            return null;
        }
    }
}
