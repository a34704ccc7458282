/*
 * Base asset for sound events that set up and play an AudioSource.
 */
using UnityEngine;

public abstract class AudioEvent : ScriptableObject
{
    public abstract void Play(AudioSource source);
}
