/*
 * Plays a one-shot audio event on its AudioSource, then destroys its own GameObject on the first
 * frame the source is no longer playing.
 */
using UnityEngine;

public class SFXAudioSource : MonoBehaviour
{
    [SerializeField]
    private AudioSource m_audioSource;

    public void Init(SimpleAudioEvent simpleAudioEvent)
    {
        simpleAudioEvent.Play(m_audioSource);
    }

    private void Update()
    {
        if (m_audioSource.isPlaying == false)
            Destroy(gameObject);
    }
}
