/*
 * A target that answers damage only with its hit sound, without calling the base damage handling.
 */
using UnityEngine;
using UnityEngine.Events;

public class TrainingTarget : AliveObject {

    [SerializeField]
    protected AudioSource m_audioSource;
    [SerializeField]
    protected SimpleAudioEvent m_takeDamageSound;

    public override void TakeDamage(DamageData damageData) {
        m_takeDamageSound.Play(m_audioSource);
    }

}
