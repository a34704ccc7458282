/*
 * Plays day or night music on two audio sources and crossfades between them. StartTransition flips
 * which side is current and starts a random track on it. Update then ramps the new source up and
 * the old one down, and EndTransition snaps the volumes to 1 and 0 and stops the old source.
 * Outside the main menu, a finished track is followed by another random one from the current list.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour
{    
    [SerializeField]
    private float m_transitionSpeed = 1.0f;
    [SerializeField]
    private List<AudioClip> m_dayMusicList;
    [SerializeField]
    private List<AudioClip> m_nightMusicList;    
    [SerializeField]
    private AudioClip m_mainMenuMusic;
    [SerializeField]
    private AudioSource m_dayAudioSource;
    [SerializeField]
    private AudioSource m_nightAudioSource;    

    [SerializeField]
    private bool m_dbgNeedTransition;
    [SerializeField]
    private bool m_dbgNextTrack;
    

    private AudioSource m_currentSource;
    private int m_currentDayTrack;
    private int m_currentNightTrack;

    private bool m_inTransition;
    private bool m_dayMusic = false;
    private float m_transition;

    private static MusicManager m_instance;

    private void OnEnable()
    {
        m_instance = this;
    }
    public void StartMusic()
    {
        m_dayAudioSource.volume = 0;
        m_nightAudioSource.volume = 0;
        // Starting and ending at once skips the fade. m_dayMusic begins false, so the first call
        // switches straight to day music at full volume.
        StartTransition();
        EndTransition();

        if(Game.IN_MAIN_MENU)
        {
            m_currentSource.clip = m_mainMenuMusic;
            m_currentSource.Play();
            // In the main menu Update returns early, so this looped clip is never swapped.
            m_currentSource.loop = true;
        }
    }

    private void Update()
    {
        if(Game.IN_MAIN_MENU)
        {
            return;
        }
        if(m_currentSource != null && !m_currentSource.isPlaying && Application.isFocused)
        {
            StartNextTrack();
        }

        if(m_inTransition)
        {
            // Advances by m_transitionSpeed per second: at 0.5, a crossfade takes about two
            // seconds.
            m_transition += Time.deltaTime * m_transitionSpeed;
            m_dayAudioSource.volume = m_dayMusic ? m_transition : 1 - m_transition;
            m_nightAudioSource.volume = m_dayMusic ? 1- m_transition : m_transition;
            if(m_transition > 1) 
            {                
                EndTransition();
            }
        }

        // Inspector toggles that run their action once and then clear themselves.
        if(m_dbgNeedTransition)
        {
            m_dbgNeedTransition = false;
            StartTransition();
        }

        if(m_dbgNextTrack)
        {
            m_dbgNextTrack = false;
            StartNextTrack();
        }
    }

    public void EndTransition()
    {
        m_dayAudioSource.volume = m_dayMusic ? 1 : 0;
        m_nightAudioSource.volume = m_dayMusic ? 0 : 1;
        if(m_dayMusic)
        {
            m_nightAudioSource.Stop();
        }
        else
        {
            m_dayAudioSource.Stop();
        }
        m_inTransition = false;
        m_transition = 0;
    }


    public void StartTransition()
    {
        m_dayMusic = !m_dayMusic;
        m_inTransition = true;
        m_transition = 0;

        m_currentSource = m_dayMusic ? m_dayAudioSource : m_nightAudioSource;

        StartNextTrack();
    }

    private void StartNextTrack()
    {
        if(m_dayMusic)
        {
            // Both lists must be non-empty, because a zero count makes this modulo throw.
            m_currentDayTrack = (m_currentDayTrack+1)%m_dayMusicList.Count;
            // Random.Range with ints excludes the upper bound, so any index of the list can be
            // picked.
            m_currentSource.clip = m_dayMusicList[Random.Range(0, m_dayMusicList.Count)];
        }
        else
        {
            m_currentNightTrack = (m_currentNightTrack+1)%m_nightMusicList.Count;
            m_currentSource.clip = m_nightMusicList[Random.Range(0, m_nightMusicList.Count)];
        }

        m_currentSource.Play();
    }

    public static MusicManager instance
    {
        get
        {
            return m_instance;
        }
    }

}
