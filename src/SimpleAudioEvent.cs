/*
 * Plays a random clip at a random volume and pitch, optionally throttled in play mode.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Audio Events/Simple")]
public class SimpleAudioEvent : AudioEvent
{
    public AudioClip[] clips;

    public RangedFloat volume;

    [MinMaxRange(0f, 2f)]
    public RangedFloat pitch;

    /// <summary>
    /// Kept out of the asset, so the last play time is never saved.
    /// </summary>
    [NonSerialized]
    private float lastTime;

    [Space(10f)]
    [Range(0f, 1f)]
    public float minDelay;

    public override void Play(AudioSource source)
    {
        // Outside play mode, or with minDelay 0, it always plays; otherwise a minDelay of 0.2
        // after a play at 10.0 s skips calls until 10.2 s.
        if (clips.Length != 0 && (!Application.isPlaying || !(minDelay > 0f) || !(lastTime + minDelay > Time.realtimeSinceStartup)))
        {
            source.clip = clips[UnityEngine.Random.Range(0, clips.Length)];
            source.volume = UnityEngine.Random.Range(volume.minValue, volume.maxValue);
            source.pitch = UnityEngine.Random.Range(pitch.minValue, pitch.maxValue);
            source.Play();
            lastTime = Time.realtimeSinceStartup;
        }
    }
}
