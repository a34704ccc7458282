/*
 * Plays one child audio event, picked at random in proportion to its weight.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Audio Events/Composite")]
public class CompositeAudioEvent : AudioEvent
{
    [Serializable]
    public struct CompositeEntry
    {
        public AudioEvent Event;

        public float Weight;
    }

    public CompositeAudioEvent.CompositeEntry[] Entries;

    public override void Play(AudioSource source)
    {
        float totalWeight = 0f;
        for (int i = 0; i < Entries.Length; i++)
        {
            totalWeight += Entries[i].Weight;
        }
        float roll = UnityEngine.Random.Range(0f, totalWeight);
        for (int j = 0; j < Entries.Length; j++)
        {
            // The roll walks down the entries: with weights 1 and 3, a roll of 2.5 skips the first
            // (leaving 1.5) and plays the second, and a roll equal to a weight picks that entry.
            if (roll > Entries[j].Weight)
            {
                roll -= Entries[j].Weight;
                continue;
            }
            Entries[j].Event.Play(source);
            break;
        }
    }
}
