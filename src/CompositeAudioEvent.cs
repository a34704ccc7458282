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

    /// <summary>
    /// Weighted pick: a roll across the summed weights, each entry subtracting its weight until one
    /// covers the rest. Weights 1 and 3 with a roll of 2 pick the second.
    /// </summary>
    public override void Play(AudioSource source)
    {
        float num = 0f;
        for (int i = 0; i < Entries.Length; i++)
        {
            num += Entries[i].Weight;
        }
        float num2 = UnityEngine.Random.Range(0f, num);
        for (int j = 0; j < Entries.Length; j++)
        {
            if (num2 > Entries[j].Weight)
            {
                num2 -= Entries[j].Weight;
                continue;
            }
            Entries[j].Event.Play(source);
            break;
        }
    }
}
