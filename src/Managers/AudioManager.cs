/*
 * Plays sound effects for game events looked up by StateKey. InitializeLate adds an AudioSource
 * and reads the Audio table from the database. Every Play call reaches Play_INTERNAL, which rolls
 * the state's chance, picks a random clip, limits how many copies of that clip may still be
 * playing and plays it as a one-shot. Each playback is tracked as the clip's length in seconds,
 * and Update counts these down every frame, so the limit frees up as copies finish.
 */
using UnityEngine;
using System.Collections.Generic;
using MW2.Database.Managers;
using MW2.Database;
using UnityEngine.UI.Windows.Plugins.Services;
using UnityEngine.UI.Windows;
using System;
using System.Collections;

namespace MW2.Managers
{
    public class AudioManager : BaseManager<AudioManager>
    {
        /// <summary>
        /// Cap on concurrent copies of one clip when a state's maxAtOnce is -1.
        /// </summary>
        public const int MAX_CLIP_AT_ONCE_COUNT = 5;

        public enum StateKey : byte
        {
            None,
            BuildingUpgradeBegin,
            BuildingUpgradeEnd,
            BuildingCatch,
            UnitsGo,
            UnitInside,
            UnitKilledByTower,
            UnitKilledByOther,
            UnitsUpgrade,
            UnitsDowngrade,
            PlayerDefeat,
            UnitsGoPassive,
            BuildingMenuOpen,
            BuildingMenuClick,
            EventOurSmithyLost,
            EventSmithyCaptured,
        }

        [Serializable]
        public class State
        {
            public StateKey key;

            public ResourcesAutoContainer clipContainer;
            public AudioClip[] clips { get { return clipContainer.GetItems<AudioClip>(); } }

            [Range(0f, 1f)] public float chance = 1f;
            /// <summary>
            /// -1 applies MAX_CLIP_AT_ONCE_COUNT, 0 or more is the cap itself, and values below -1
            /// apply no cap.
            /// </summary>
            public int maxAtOnce = -1;
            [Range(0f, 1f)] public float volume = 1f;

            public void OnUnload()
            {

            }

            public void OnLoad(Action callback = null)
            {
                if (callback != null) callback();
            }

            public void OnValidate()
            {

            }

        }

        [Serializable]
        public class Audio
        {
            public State[] states;

            /// <summary>
            /// There is no break, so the last state with a matching key wins; the result is null
            /// when none matches.
            /// </summary>
            public State GetState(StateKey key)
            {
                var current = default(State);

                for (int i = 0; i < states.Length; i++)
                {
                    var element = states[i];
                    if (element.key == key)
                    {
                        current = element;
                    }
                }

                return current;
            }

            /// <summary>
            /// Replaces the first state with the same key in place; otherwise copies the array into
            /// one a slot longer and appends.
            /// </summary>
            public void Add(State state)
            {
                bool isRewrited = false;
                for (int i = 0; i < states.Length; i++)
                {
                    var s = states[i];
                    if (s.key == state.key)
                    {
                        states[i] = state;
                        isRewrited = true;
                        break;
                    }
                }

                if (!isRewrited)
                {
                    int length = states.Length;
                    var temp = states;
                    states = new State[length + 1];

                    int num = 0;
                    for (num = 0; num < temp.Length; ++num) states[num] = temp[num];
                    states[num] = state;
                }
            }
        }

        private Audio audio;
        private AudioSource source;

        /// <summary>
        /// One entry per distinct clip; time holds the remaining seconds of each copy still
        /// playing.
        /// </summary>
        public struct Item
        {
            public AudioClip clip;
            public List<float> time;
        }

        /// <summary>
        /// Entries are added but never removed here; only their time lists shrink.
        /// </summary>
        private readonly List<Item> playingItems = new List<Item>();

        public override IEnumerator InitializeLate(Action callback)
        {
            source = gameObject.AddComponent<AudioSource>();

            audio = DatabaseManager.GetSource<Audio>(db => db.audio);

            return base.InitializeLate(callback);
        }

        public static void Play(StateKey key)
        {
            Play(instance.audio.GetState(key));
        }

        public static void Play(UnityEngine.UI.Windows.Audio.Component component)
        {
            if (component == null) return;
            component.Play();
        }

        public static void Play(State state)
        {
            instance.Play_INTERNAL(state);
        }

        public void Update()
        {
            var deltaTime = UnityEngine.Time.deltaTime;

            for (int i = 0; i < playingItems.Count; i++)
            {
                var playingItem = playingItems[i];
                var count = playingItem.time.Count;
                for (int j = 0; j < count; j++)
                {
                    playingItem.time[j] -= deltaTime;
                    if (playingItem.time[j] <= 0f)
                    {
                        // After a removal, j and count step back so the element that shifted into
                        // slot j is not skipped, e.g. times 0.1 and 2.0 with a 0.2 delta leave
                        // only 1.8.
                        playingItem.time.RemoveAt(j);
                        --count;
                        --j;
                    }
                }
            }
        }

        private void Play_INTERNAL(State state)
        {
            if (source == null) return;
            if (state == null) return;

            if (state.clips == null || state.clips.Length == 0) return;

            var chance = state.chance;
            if (chance < 1f)
            {
                // A roll of chance or above skips playback, e.g. chance 0.25 plays on about a
                // quarter of calls, while chance 1 skips the roll entirely.
                if (UnityEngine.Random.Range(0f, 1f) >= chance) return;
            }

            // The integer overload excludes the maximum, so the index stays inside the array.
            var clip = state.clips[UnityEngine.Random.Range(0, state.clips.Length)];
            if (clip == null) return;

            var maxAtOnce = state.maxAtOnce;

            bool playNew = false;
            for (int i = 0; i < playingItems.Count; i++)
            {
                var playingItem = playingItems[i];
                if (playingItem.clip == clip)
                {
                    var playing = playingItem.time;
                    // Example with maxAtOnce -1: five copies still counting down block a sixth
                    // until Update drops one.
                    if (maxAtOnce >= 0)
                    {
                        if (playing.Count >= maxAtOnce) return;
                    }
                    else if (maxAtOnce == -1)
                    {
                        if (playing.Count >= MAX_CLIP_AT_ONCE_COUNT) return;
                    }

                    playing.Add(clip.length);
                    playNew = true;
                    break;
                }
            }

            // The first playback of this clip creates its tracking entry.
            if (playNew == false)
            {
                playingItems.Add(new Item()
                {
                    clip = clip,
                    time = new List<float>() { clip.length },
                });
            }

            // Final volume is the SFX volume times the state volume, e.g. 0.8 times 0.5 gives 0.4.
            source.PlayOneShot(clip, WindowSystem.GetVolume(UnityEngine.UI.Windows.Audio.ClipType.SFX) * state.volume);
        }
    }
}
