// Stand-in for Unity's ParticleSystem (engine code that cannot run here): settings kept through its modules,
// playing on the scaled clock for its duration (or looping), emitted particles counted for their lifetime; nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            float min, max;

            public MinMaxCurve(float constant)
            {
                min = 0f;
                max = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                this.min = min;
                this.max = max;
            }

            public float constantMin
            {
                get { return min; }
                set { min = value; }
            }

            public float constantMax
            {
                get { return max; }
                set { max = value; }
            }

            public float constant
            {
                get { return max; }
                set { max = value; }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color;

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;

            internal MainModule(ParticleSystem ps)
            {
                this.ps = ps;
            }

            public float duration
            {
                get { return ps.duration; }
                set { ps.duration = value; }
            }

            public bool loop
            {
                get { return ps.loop; }
                set { ps.loop = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return ps.startLifetime; }
                set { ps.startLifetime = value; }
            }

            public MinMaxCurve startSpeed
            {
                get { return ps.startSpeed; }
                set { ps.startSpeed = value; }
            }

            public MinMaxCurve startSize
            {
                get { return ps.startSize; }
                set { ps.startSize = value; }
            }

            public MinMaxGradient startColor
            {
                get { return ps.startColor; }
                set { ps.startColor = value; }
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;

            internal EmissionModule(ParticleSystem ps)
            {
                this.ps = ps;
            }

            public MinMaxCurve rateOverTime
            {
                get { return ps.rateOverTime; }
                set { ps.rateOverTime = value; }
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;

            internal ShapeModule(ParticleSystem ps)
            {
                this.ps = ps;
            }

            public float radius
            {
                get { return ps.shapeRadius; }
                set { ps.shapeRadius = value; }
            }

            public Vector3 scale
            {
                get { return ps.shapeScale; }
                set { ps.shapeScale = value; }
            }
        }

        public struct LimitVelocityOverLifetimeModule
        {
            readonly ParticleSystem ps;

            internal LimitVelocityOverLifetimeModule(ParticleSystem ps)
            {
                this.ps = ps;
            }

            public float dampen
            {
                get { return ps.dampen; }
                set { ps.dampen = value; }
            }
        }

        float duration = 5f, shapeRadius = 1f, dampen;
        bool loop = true;
        MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, rateOverTime = 10f;
        MinMaxGradient startColor = Color.white;
        Vector3 shapeScale = Vector3.one;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;
        [NonSerialized] List<float> deaths = new List<float>();

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime
        {
            get { return new LimitVelocityOverLifetimeModule(this); }
        }

        // A system that does not loop plays for its duration and until its last particles die.
        public bool isPlaying
        {
            get { return playing && (loop || Time.time < startTime + duration + startLifetime.constantMax); }
        }

        public int particleCount
        {
            get
            {
                // Only Emit adds to this count. In this stub a playing system never emits at
                // rateOverTime as Unity's does, so the count stays zero unless Emit is called.
                deaths.RemoveAll(d => d <= Time.time);
                return deaths.Count;
            }
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (!ps.isPlaying)
                    ps.startTime = Time.time;
                ps.playing = true;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
                ps.playing = false;
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
                ps.deaths.Clear();
        }

        public void Emit(int count)
        {
            // In this stub every particle lives exactly startLifetime.constantMax, even when
            // constantMin differs, whereas Unity picks a lifetime between the two constants.
            // Speed, size and colour play no part here, though Unity applies them to each
            // particle.
            for (int i = 0; i < count; i++)
                deaths.Add(Time.time + startLifetime.constantMax);
        }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }
    }
}
