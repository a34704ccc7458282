/*
 * Holds shared audio events and publishes itself as the static instance on enable. PlayMeleeHitFX
 * plays the flesh sound only for BaseAgent targets; other targets get no sound. PlaySFXInWorld
 * spawns a fresh copy of the SFX prefab at a point and passes it the event, so the prefab must
 * carry an SFXAudioSource.
 */
using UnityEngine;

public class AudioEventsManager : MonoBehaviour
{
    static AudioEventsManager m_instance;

    [SerializeField]
    GameObject m_sfxAudioSource_prefab;

    public AudioEvent buildingProcessStep;
    public AudioEvent axeHitTree;
    public AudioEvent placeBuilding;
    public AudioEvent buildingComplete;
    public SimpleAudioEvent buildingCollapse;

    public AudioEvent pickaxe;
    public AudioEvent pickaxeStone;

    public AudioEvent arrowShot;

    public AudioEvent deathScream;

    public AudioEvent wolfDeath;
    public AudioEvent wolfHit;
    public AudioEvent arrowHitEarth;

    public AudioEvent meleeHitWoodWall;
    public AudioEvent meleeHitFlesh;

    public SimpleAudioEvent fallenTreeSFX;

    [Header("UI sounds")]
    public SimpleAudioEvent click;
    public SimpleAudioEvent clickNo;

    void OnEnable()
    {
        m_instance = this;
    }

    public void PlayMeleeHitFX(AliveObject target, AudioSource audioSource)
    {
        if(target is BaseAgent)
        {
            meleeHitFlesh.Play(audioSource);
        }
    }

    public void PlaySFXInWorld(Vector3 position, SimpleAudioEvent simpleAudioEvent)
    {
        GameObject sfxSource = GameObject.Instantiate(m_sfxAudioSource_prefab);
        sfxSource.transform.position = position;

        SFXAudioSource sfxAudioSource = sfxSource.GetComponent<SFXAudioSource>();
        sfxAudioSource.Init(simpleAudioEvent);
    }

    public static AudioEventsManager instance
    {
        get
        {
            return m_instance;
        }
    }
}
