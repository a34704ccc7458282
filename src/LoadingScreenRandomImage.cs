using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one of the loading pictures at random. Locking keeps the picked picture until unlocked,
/// also across the scene reload in the middle of a load, where a new loading screen takes over.
/// </summary>
public class LoadingScreenRandomImage : MonoBehaviour
{
    [SerializeField] private Image m_image;
    [SerializeField] private List<Sprite> m_sprites = new List<Sprite>();

    private static int s_lockedIndex = -1;

    public void Lock(bool val)
    {
        if (!val)
        {
            s_lockedIndex = -1;
            return;
        }

        if (m_sprites.Count == 0)
        {
            return;
        }

        if (s_lockedIndex < 0 || s_lockedIndex >= m_sprites.Count)
        {
            s_lockedIndex = Random.Range(0, m_sprites.Count);
        }
        m_image.sprite = m_sprites[s_lockedIndex];
    }
}
