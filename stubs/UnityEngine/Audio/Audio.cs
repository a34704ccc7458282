// Stand-in for UnityEngine (Unity audio module): AudioSource keeping its play state over time (no
// sound is made), AudioClip, and UnityEngine.Audio.AudioMixer holding its exposed parameters. Not
// Unity's code; written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // Settable so the host can give its clips a length.
        public float length { get; set; }
    }

    public class AudioBehaviour : Behaviour
    {
    }

    // Playback runs on unscaled time, as audio is not slowed by Time.timeScale.
    public sealed class AudioSource : AudioBehaviour
    {
        AudioClip m_clip;
        float m_volume = 1f;
        float m_pitch = 1f;
        float m_dopplerLevel = 1f;
        bool m_loop;
        [NonSerialized] bool m_playing;
        [NonSerialized] float m_startedAt;
        [NonSerialized] float m_startOffset;

        public AudioClip clip
        {
            get { return m_clip; }
            set { m_clip = value; }
        }

        public float volume
        {
            get { return m_volume; }
            set { m_volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_pitch; }
            set { m_pitch = value; }
        }

        public float dopplerLevel
        {
            get { return m_dopplerLevel; }
            set { m_dopplerLevel = value; }
        }

        public bool loop
        {
            get { return m_loop; }
            set { m_loop = value; }
        }

        // Playback position in seconds.
        public float time
        {
            get { return m_startOffset + (m_playing ? (Time.realtimeSinceStartup - m_startedAt) * m_pitch : 0f); }
            set
            {
                m_startOffset = value;
                m_startedAt = Time.realtimeSinceStartup;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_clip == null)
                    return false;
                return m_loop || time < m_clip.length;
            }
        }

        public void Play()
        {
            m_playing = true;
            m_startedAt = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            m_playing = false;
            m_startOffset = 0f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            m_parameters[name] = value;
            return true;
        }
    }
}
