/*
 * Plays movies through pooled MoviePlayer objects, with one Item per stream path.
 * LoadTexture_YIELD finds or creates the Item for a resource, loads its audio track over WWW, then
 * loads the video and returns the player's framebuffer through the async operation. Rewind, play,
 * pause, stop and IsPlaying look up the Item by the same stream path and do nothing when none
 * exists. OnUnload disposes the Item, which returns its player to the pool, and removes it.
 * counter is kept equal to the number of stored instances.
 */
using ME;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Extensions;

namespace UnityEngine.UI.Windows.Movies {

    using UI.Windows.Components;

    [System.Serializable()]
    public class MediaMovieModule : MovieModuleBase {

        /// <summary>
        /// Wraps one pooled player and the framebuffer texture taken from it.
        /// </summary>
        public class Item {

            public MoviePlayer player;
            public Texture2D texture;
            private bool loop;
            private System.Action onComplete;

            public Item() {

            }

            public void Init(MovieModuleBase module, MovieItem movieItem) {

            }

            /// <summary>
            /// The texture is destroyed only when GetID is negative; the player is then unloaded
            /// and recycled, so the Item must not be used afterwards.
            /// </summary>
            public void Dispose() {

                if (this.texture != null && this.texture.GetID() < 0) {

                    GameObject.Destroy(this.texture);

                }

                this.player.Unload();
                this.player.Recycle();

            }

            /// <summary>
            /// Yields each frame until the download ends; on error the audio source is left
            /// unchanged, and a null or empty path does nothing.
            /// </summary>
            public System.Collections.Generic.IEnumerator<byte> LoadAudio(string path) {

                if (string.IsNullOrEmpty(path) == false) {

                    UnityEngine.WWW www = new UnityEngine.WWW(path);
                    while (www.isDone == false) yield return 0;

                    if (string.IsNullOrEmpty(www.error) == true) {

                        this.player.audioSource = www.GetAudioClip();

                    }

                    www.Dispose();
                    www = null;

                }

            }

            public void Rewind(bool pause) {

                // Jumps back to the first frame, then plays or pauses according to pause.
                this.player.videoFrame = 0;
                if (pause == true) {

                    this.player.play = false;

                } else {

                    this.player.play = true;

                }

            }

            void OnComplete(MoviePlayerBase p) {

                if (this.onComplete != null) this.onComplete();

            }

            /// <summary>
            /// Unsubscribes so the completion callback no longer fires; the frame position is left
            /// where it was.
            /// </summary>
            public void Stop() {

                this.player.play = false;
                this.player.OnComplete -= this.OnComplete;

            }

            /// <summary>
            /// Subscribes on each call, replacing any earlier subscription, so the completion
            /// callback runs once per finish.
            /// </summary>
            public void Play(bool loop, System.Action onComplete) {

                this.onComplete = onComplete;
                this.player.OnComplete -= this.OnComplete;
                this.player.OnComplete += this.OnComplete;
                this.player.loop = loop;
                this.player.play = true;

            }

            public void Pause() {

                this.player.play = false;

            }

            public bool IsPlaying() {

                return this.player.play;

            }

            public bool IsReady() {

                return (this.player.framebuffer != null);

            }

            public void Update() {
                
            }

        }

        /// <summary>
        /// Keyed by stream path, so resources that share a path share one Item and player.
        /// </summary>
        private ME.SimpleDictionary<string, Item> playingInstances = new ME.SimpleDictionary<string, Item>(4);

        public MediaMovieModule() : base() {
        }

        public override void Update() {

            base.Update();

            // Item.Update is empty, so this loop currently has no effect beyond iterating.
            for (int i = 0; i < this.playingInstances.Count; ++i) {

                this.playingInstances.GetValueAt(i).Update();

            }

        }

        protected override void OnUnload(ResourceBase resource) {

            var path = resource.GetStreamPath();
            Item item;
            if (this.playingInstances.TryGetValue(path, out item) == true) {

                item.Dispose();
                this.playingInstances.Remove(path);
                this.counter = this.playingInstances.Count;

            }

        }

        /// <summary>
        /// Audio loads before the video. If the video fails to load, the operation completes with a
        /// null texture and the Item stays registered under its path.
        /// </summary>
        protected override IEnumerator LoadTexture_YIELD(ResourceAsyncOperation asyncOperation, UI.Windows.Components.IImageComponent component, MovieItem movieItem, ResourceBase resource) {

            var path = resource.GetStreamPath();
            var pathAudio = resource.GetMovieAudioStreamPath(true);
            var item = this.FindInstance(resource);
            if (item == null) {

                item = this.CreatePlayerInstance(movieItem);
                this.playingInstances.Add(path, item);
                this.counter = this.playingInstances.Count;

            }

            yield return StartCoroutine(item.LoadAudio(pathAudio));

            if (item.player.Load(path) == false) {

                asyncOperation.SetValues(true, 1f, null);
                yield break;

            }

            item.texture = item.player.framebuffer;
            // Playback rate is fixed at 25 for every movie.
            item.player.framerate = 25;

            asyncOperation.SetValues(true, 1f, item.texture);
            
        }

        public Item CreatePlayerInstance(MovieItem movieItem) {

            var item = new Item();

            // The cast requires this module to belong to a MediaMovieSystem; otherwise movieSystem
            // is null.
            var movieSystem = this.system as MediaMovieSystem;

            item.Init(this, movieItem);
            item.player = movieSystem.mediaPlayer.Spawn();

            return item;

        }

        public override bool IsMovie(Texture texture) {

            // Reports every texture as a movie, whatever is passed.
            return true;

        }

        protected override void OnRewind(ResourceBase resource, Texture movie, bool pause) {

            var item = this.FindInstance(resource);
            if (item != null) {

                item.Rewind(pause);

            }
            
        }

        /// <summary>
        /// Plays once, without looping.
        /// </summary>
        protected override void OnPlay(ResourceBase resource, Texture movie, Action onComplete) {

            var item = this.FindInstance(resource);
            if (item != null) {

                item.Play(false, onComplete);

            }

        }

        protected override void OnPlay(ResourceBase resource, Texture movie, bool loop, Action onComplete) {

            var item = this.FindInstance(resource);
            if (item != null) {

                item.Play(loop, onComplete);

            }

        }

        protected override void OnPause(ResourceBase resource, Texture movie) {

            var item = this.FindInstance(resource);
            if (item != null) {
                
                item.Pause();

            }

        }

        protected override void OnStop(ResourceBase resource, Texture movie) {

            var item = this.FindInstance(resource);
            if (item != null) {
                
                item.Stop();

            }

        }

        protected override bool IsPlaying(ResourceBase resource, Texture movie) {

            var item = this.FindInstance(resource);
            return (item != null && item.IsPlaying() == true);

        }

        private Item FindInstance(ResourceBase resource) {
            
            var path = resource.GetStreamPath();
            Item item;
            if (this.playingInstances.TryGetValue(path, out item) == true) {

                return item;

            }

            return null;
            
        }

    }

}
