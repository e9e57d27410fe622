// Stand-in for the game engine (UnityEngine): ParticleSystem; keeps its settings and the particles emitted or set (up to
// maxParticles); nothing is simulated or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSortMode { None = 0, Distance = 1 }

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }

    public enum ParticleSystemCustomData { Custom1 = 0, Custom2 = 1 }

    public sealed class ParticleSystemRenderer : Renderer
    {
        internal ParticleSystemSortMode m_SortMode;

        public ParticleSystemSortMode sortMode { get { return this.m_SortMode; } set { this.m_SortMode = value; } }
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color) { this.color = color; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            /// <summary>
            /// These properties can only be read here, whereas the engine's main module also lets
            /// them be set.
            /// </summary>
            public float duration { get { return this.system.m_Duration; } }
            public bool loop { get { return this.system.m_Loop; } }
            public MinMaxCurve startDelay { get { return this.system.m_StartDelay; } }
            public MinMaxCurve startLifetime { get { return this.system.m_StartLifetime; } }
            public MinMaxGradient startColor { get { return this.system.m_StartColor; } set { this.system.m_StartColor = value; } }
            public int maxParticles { get { return this.system.m_MaxParticles; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return this.system.m_SimulationSpace; } set { this.system.m_SimulationSpace = value; } }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float rotation { get; set; }
            public Vector3 axisOfRotation { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public Vector3 startSize3D { get; set; }
            public float startSize { get { return this.startSize3D.x; } set { this.startSize3D = new Vector3(value, value, value); } }
            public Color32 startColor { get; set; }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
        }

        internal float m_Duration = 5f;
        internal bool m_Loop = true;
        internal MinMaxCurve m_StartDelay;
        internal MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        internal int m_MaxParticles = 1000;
        internal ParticleSystemSimulationSpace m_SimulationSpace;
        internal float m_StartLifetime = 5f;
        internal float m_StartSize = 1f;
        [NonSerialized] readonly List<Particle> particles = new List<Particle>();
        [NonSerialized] readonly Dictionary<ParticleSystemCustomData, List<Vector4>> customData = new Dictionary<ParticleSystemCustomData, List<Vector4>>();

        public MainModule main { get { return new MainModule(this); } }

        // Nothing plays headless: particles come only from Emit and SetParticles.
        public void Play() { }
        public void Play(bool withChildren) { }
        public void Stop() { }
        public void Stop(bool withChildren) { }
        public void Pause(bool withChildren) { }
        public void Clear() { this.particles.Clear(); }
        public void Clear(bool withChildren) { this.particles.Clear(); }

        // Nothing is simulated: particles keep their state; a restart clears them.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            if (restart) this.particles.Clear();
        }

        /// <summary>
        /// Every particle starts at the transform's world position with zero velocity and the
        /// stored start values. The engine's Emit instead places and launches particles by the
        /// system's shape and start speed.
        /// </summary>
        public void Emit(int count)
        {
            for (int i = 0; i < count; i++)
            {
                this.Add(new Particle
                {
                    position = this.transform.position,
                    remainingLifetime = this.m_StartLifetime,
                    startLifetime = this.m_StartLifetime,
                    startSize = this.m_StartSize,
                    startColor = this.m_StartColor.color
                });
            }
        }

        /// <summary>
        /// Every particle takes all five fields of emitParams, so a field left unset gives zero or
        /// transparent black. The engine uses the system's own start values for any field that is
        /// not set.
        /// </summary>
        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count; i++)
            {
                this.Add(new Particle
                {
                    position = emitParams.position,
                    velocity = emitParams.velocity,
                    remainingLifetime = emitParams.startLifetime,
                    startLifetime = emitParams.startLifetime,
                    startSize = emitParams.startSize,
                    startColor = emitParams.startColor
                });
            }
        }

        void Add(Particle p)
        {
            if (this.particles.Count < this.m_MaxParticles) this.particles.Add(p);
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, this.particles.Count);
            this.particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            this.particles.Clear();
            for (int i = 0; i < size && i < particles.Length && i < this.m_MaxParticles; i++) this.particles.Add(particles[i]);
        }

        public void SetCustomParticleData(List<Vector4> customData, ParticleSystemCustomData streamIndex)
        {
            this.customData[streamIndex] = new List<Vector4>(customData);
        }
    }
}
