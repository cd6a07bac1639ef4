// Stand-in for Unity's ParticleSystem: holds its settings (main module); Emit creates particles at the system's
// position that live for the start lifetime as the player loop advances (GetParticles/SetParticles read and write them);
// Play/Stop record the playing state. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

    public class ParticleSystem : Component, IFrameUpdated
    {
        public ParticleSystem() { FrameUpdates.Ensure(); }

        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constant;
            public float constantMin;
            public float constantMax;
            public MinMaxCurve(float _constant) { this.mode = ParticleSystemCurveMode.Constant; this.constant = _constant; this.constantMin = _constant; this.constantMax = _constant; }
            public MinMaxCurve(float _min, float _max) { this.mode = ParticleSystemCurveMode.TwoConstants; this.constant = _max; this.constantMin = _min; this.constantMax = _max; }
            public static implicit operator MinMaxCurve(float _constant) { return new MinMaxCurve(_constant); }
            public float Evaluate(float _time) { return this.mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(this.constantMin, this.constantMax, 0.5f) : this.constant; }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public Color colorMin;
            public Color colorMax;
            public MinMaxGradient(Color _color) { this.color = _color; this.colorMin = _color; this.colorMax = _color; }
            public static implicit operator MinMaxGradient(Color _color) { return new MinMaxGradient(_color); }
        }

        /// <summary>Settings kept on the system (a view onto it, as in Unity).</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem _system) { this.system = _system; }
            public float duration { get { return this.system.m_Duration; } set { this.system.m_Duration = value; } }
            public bool loop { get { return this.system.m_Loop; } set { this.system.m_Loop = value; } }
            public MinMaxCurve startLifetime { get { return this.system.m_StartLifetime; } set { this.system.m_StartLifetime = value; } }
            public float startLifetimeMultiplier { get { return this.system.m_StartLifetime.constant; } set { this.system.m_StartLifetime.constant = value; } }
            public MinMaxCurve startSpeed { get { return this.system.m_StartSpeed; } set { this.system.m_StartSpeed = value; } }
            public MinMaxCurve startSize { get { return this.system.m_StartSize; } set { this.system.m_StartSize = value; } }
            public MinMaxCurve startDelay { get { return this.system.m_StartDelay; } set { this.system.m_StartDelay = value; } }
            public MinMaxGradient startColor { get { return this.system.m_StartColor; } set { this.system.m_StartColor = value; } }
            public float simulationSpeed { get { return this.system.m_SimulationSpeed; } set { this.system.m_SimulationSpeed = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return this.system.m_SimulationSpace; } set { this.system.m_SimulationSpace = value; } }
            public int maxParticles { get { return this.system.m_MaxParticles; } set { this.system.m_MaxParticles = value; } }
            public bool playOnAwake { get { return this.system.m_PlayOnAwake; } set { this.system.m_PlayOnAwake = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem _system) { this.system = _system; }
            public bool enabled { get { return this.system.m_EmissionEnabled; } set { this.system.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return this.system.m_RateOverTime; } set { this.system.m_RateOverTime = value; } }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public float rotation { get; set; }
            public uint randomSeed { get; set; }
        }

        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
        [SerializeField] private MinMaxCurve m_StartSpeed = new MinMaxCurve(5f);
        [SerializeField] private MinMaxCurve m_StartSize = new MinMaxCurve(1f);
        [SerializeField] private MinMaxCurve m_StartDelay = new MinMaxCurve(0f);
        [SerializeField] private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] private float m_SimulationSpeed = 1f;
        [SerializeField] private ParticleSystemSimulationSpace m_SimulationSpace;
        [SerializeField] private int m_MaxParticles = 1000;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_EmissionEnabled = true;
        [SerializeField] private MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);

        private readonly List<Particle> particles = new List<Particle>();
        [NonSerialized] private bool playing;
        [NonSerialized] private bool paused;
        [NonSerialized] private float playTime;
        [NonSerialized] private int lastUpdatedFrame = -1;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public int particleCount { get { return this.particles.Count; } }
        public bool isPlaying { get { return this.playing && !this.paused; } }
        public bool isPaused { get { return this.paused; } }
        public bool isStopped { get { return !this.playing && this.particles.Count == 0; } }
        public bool isEmitting { get { return this.playing && !this.paused; } }
        public float time { get { return this.playTime; } set { this.playTime = value; } }

        public void Play() { this.Play(true); }
        public void Play(bool _withChildren)
        {
            this.playing = true;
            this.paused = false;
            this.playTime = 0f;
            if (_withChildren) foreach (ParticleSystem child in this.Children()) child.Play(false);
        }

        public void Stop() { this.Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool _withChildren) { this.Stop(_withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool _withChildren, ParticleSystemStopBehavior _stopBehavior)
        {
            this.playing = false;
            this.paused = false;
            if (_stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) this.particles.Clear();
            if (_withChildren) foreach (ParticleSystem child in this.Children()) child.Stop(false, _stopBehavior);
        }

        public void Pause() { this.Pause(true); }
        public void Pause(bool _withChildren) { if (this.playing) this.paused = true; if (_withChildren) foreach (ParticleSystem child in this.Children()) child.Pause(false); }
        public void Clear() { this.Clear(true); }
        public void Clear(bool _withChildren) { this.particles.Clear(); if (_withChildren) foreach (ParticleSystem child in this.Children()) child.Clear(false); }
        public bool IsAlive() { return this.IsAlive(true); }
        public bool IsAlive(bool _withChildren) { return this.isPlaying || this.particles.Count > 0 || (_withChildren && Array.Exists(this.Children(), c => c.IsAlive(false))); }

        private ParticleSystem[] Children() { return Array.FindAll(this.GetComponentsInChildren<ParticleSystem>(true), p => p != this); }

        /// <summary>Adds particles at the system's position with the start settings.</summary>
        public void Emit(int _count)
        {
            // Unlike Unity, emitted particles get no velocity, rotation or seed. startSpeed and
            // startDelay are never read, so particles stay where they are born. Emitting stops
            // once maxParticles are alive.
            for (int i = 0; i < _count && this.particles.Count < this.m_MaxParticles; i++)
            {
                float life = this.m_StartLifetime.Evaluate(0f);
                this.particles.Add(new Particle
                {
                    position = this.m_SimulationSpace == ParticleSystemSimulationSpace.World ? this.transform.position : Vector3.zero,
                    remainingLifetime = life,
                    startLifetime = life,
                    startSize = this.m_StartSize.Evaluate(0f),
                    startColor = this.m_StartColor.color
                });
            }
        }

        public int GetParticles(Particle[] _particles)
        {
            int n = Math.Min(_particles.Length, this.particles.Count);
            for (int i = 0; i < n; i++) _particles[i] = this.particles[i];
            return n;
        }

        /// <summary>Replaces the live particles; those with no lifetime left are gone.</summary>
        public void SetParticles(Particle[] _particles, int _size)
        {
            this.particles.Clear();
            for (int i = 0; i < _size && i < _particles.Length; i++) if (_particles[i].remainingLifetime > 0f) this.particles.Add(_particles[i]);
        }
        public void SetParticles(Particle[] _particles) { this.SetParticles(_particles, _particles.Length); }

        /// <summary>
        /// Unity's Simulate restarts the system by default and also covers children. Here it only
        /// ages and moves this system's current particles and its play time, by _t scaled by
        /// simulation speed.
        /// </summary>
        public void Simulate(float _t) { this.Advance(_t); }

        /// <summary>Particles age and move with their velocity; a non-looping system stops after its duration.</summary>
        void IFrameUpdated.FrameUpdate()
        {
            if (Time.frameCount == this.lastUpdatedFrame) return;
            this.lastUpdatedFrame = Time.frameCount;
            if (!this.paused) this.Advance(Time.deltaTime);
        }

        private void Advance(float _dt)
        {
            float dt = _dt * this.m_SimulationSpeed;
            for (int i = this.particles.Count - 1; i >= 0; i--)
            {
                Particle p = this.particles[i];
                p.remainingLifetime -= dt;
                p.position += p.velocity * dt;
                if (p.remainingLifetime <= 0f) this.particles.RemoveAt(i); else this.particles[i] = p;
            }
            if (this.playing)
            {
                this.playTime += dt;
                if (!this.m_Loop && this.playTime >= this.m_Duration) this.playing = false;
            }
        }
    }
}
