// Stand-in for Unity's AudioSource, AudioClip and AudioSettings (engine code that cannot run here): no sound;
// a source plays for its clip's length, at its pitch, on the unscaled clock (audio ignores Time.timeScale).
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float seconds;

        AudioClip()
        {
        }

        public float length
        {
            get { return seconds; }
        }

        /// <summary>
        /// Keeps only the name and a length of lengthSamples / frequency; channels and stream are
        /// ignored and no sample data exists.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, seconds = (float)lengthSamples / frequency };
        }
    }

    public static class AudioSettings
    {
        public static double dspTime
        {
            // Tied to Time.unscaledTime here; in Unity it is the audio system's own clock.
            get { return Time.unscaledTime; }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip clipInternal;
        float pitchInternal = 1f, volumeInternal = 1f;
        [NonSerialized] bool playing, timeSet;
        [NonSerialized] float position;
        [NonSerialized] double since, oneShotEnd;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public int priority { get; set; } = 128;

        public float volume
        {
            get { return volumeInternal; }
            set { volumeInternal = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return pitchInternal; }
            set
            {
                Advance();
                pitchInternal = Mathf.Clamp(value, -3f, 3f);
            }
        }

        // A new clip stops the one playing.
        public AudioClip clip
        {
            get { return clipInternal; }
            set
            {
                if (value != clipInternal)
                    playing = false;
                clipInternal = value;
            }
        }

        public bool isPlaying
        {
            get
            {
                Advance();
                return playing || Time.unscaledTime < oneShotEnd;
            }
        }

        public float time
        {
            get
            {
                Advance();
                return position;
            }
            set
            {
                Advance();
                position = clipInternal != null ? Mathf.Clamp(value, 0f, clipInternal.length) : value;
                timeSet = true;
            }
        }

        public void Play()
        {
            PlayScheduled(Time.unscaledTime);
        }

        public void PlayDelayed(float delay)
        {
            PlayScheduled(Time.unscaledTime + delay);
        }

        // Starts at the given dspTime (from the position set by time, else from the start).
        public void PlayScheduled(double when)
        {
            Advance();
            if (clipInternal == null)
                return;
            if (!timeSet)
                position = 0f;
            timeSet = false;
            playing = true;
            since = Math.Max(when, Time.unscaledTime);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            // Only records when the one-shot would end, for isPlaying; volumeScale is ignored.
            if (clip != null && pitchInternal > 0f)
                oneShotEnd = Math.Max(oneShotEnd, Time.unscaledTime + clip.length / pitchInternal);
        }

        public void Stop()
        {
            playing = timeSet = false;
            position = 0f;
            oneShotEnd = 0;
        }

        // Moves the play position up to now; a clip that is not looping stops at its end.
        void Advance()
        {
            double now = Time.unscaledTime;
            if (!playing || now <= since)
                return;
            float length = clipInternal != null ? clipInternal.length : 0f;
            position += (float)(now - since) * pitchInternal;
            since = now;
            if (position < length && position >= 0f)
                return;
            if (loop && length > 0f)
                position = Mathf.Repeat(position, length);
            else
            {
                playing = false;
                position = 0f;
            }
        }
    }
}
