// Stand-in for the ME plug-in: a particle effect wrapper that keeps the particle systems of its object (and children) and their main values at hand.
using UnityEngine;

namespace ME {

    public class ParticleSystemCached : MonoBehaviour {

        private ParticleSystem root;
        private ParticleSystem[] all;
        private bool playing;
        private bool paused;
        private float playStart;
        private Color color = Color.white;

        private ParticleSystem Root {
            get {
                if (this.all == null) {
                    this.root = this.GetComponent<ParticleSystem>();
                    this.all = this.GetComponentsInChildren<ParticleSystem>(true);
                }
                return this.root;
            }
        }

        private ParticleSystem[] Systems(bool withChildren) {
            var root = this.Root;
            if (withChildren == true) return this.all;
            return root == null ? new ParticleSystem[0] : new[] { root };
        }

        public float duration => this.Root == null ? 0f : this.root.main.duration;

        public bool loop => this.Root != null && this.root.main.loop;

        public float startLifeTime => this.Root == null ? 0f : this.root.main.startLifetime.constant;

        /// <summary>Playing and not paused; a non-looping effect ends after its duration and start lifetime.</summary>
        public bool isPlaying => this.playing == true && this.paused == false &&
                                 (this.loop == true || Time.time - this.playStart < this.duration + this.startLifeTime);

        public Color startColor {
            get => this.color;
            set => this.SetStartColor(value, true);
        }

        public void Play(bool withChildren = true) {
            if (this.paused == false || this.playing == false) this.playStart = Time.time;
            this.playing = true;
            this.paused = false;
            foreach (var system in this.Systems(withChildren)) system.Play(false);
        }

        public void Stop() => this.Stop(true);

        public void Stop(bool withChildren) => this.Stop(withChildren, false);

        public void Stop(bool withChildren, bool clear) {
            this.playing = false;
            this.paused = false;
            foreach (var system in this.Systems(withChildren)) {
                system.Stop(false);
                if (clear == true) system.Clear(false);
            }
        }

        /// <summary>Stops emitting; live particles are cleared at once when fadeTime is 0.</summary>
        public void Stop(bool withChildren, float fadeTime) => this.Stop(withChildren, fadeTime <= 0f);

        public void Pause(bool withChildren = true) {
            this.paused = true;
            foreach (var system in this.Systems(withChildren)) system.Pause(false);
        }

        /// <summary>Puts the effect at time seconds from its start.</summary>
        public void Rewind(float time, bool withChildren, bool restart) {
            this.playStart = Time.time - time;
            foreach (var system in this.Systems(withChildren)) system.Simulate(time, false, restart);
        }

        public void SetStartColor(Color color, bool withChildren) {
            this.color = color;
            foreach (var system in this.Systems(withChildren)) {
                var main = system.main;
                main.startColor = color;
            }
        }

        public void SetAlpha(float alpha, bool withChildren) {
            var color = this.color;
            color.a = alpha;
            this.SetStartColor(color, withChildren);
        }

    }

}
