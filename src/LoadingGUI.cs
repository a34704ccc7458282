/*
 * Loading screen singleton: Init registers the instance and OnDestroy clears it. Show toggles the
 * screen together with the lock on its random background image.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class LoadingGUI : MonoBehaviour
{
    [SerializeField]
    private LoadingScreenRandomImage m_loadingScreenRandomImage;

	public static LoadingGUI m_instance;

    public static LoadingGUI instance { get { return m_instance; } }

    public void Init()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        m_instance = null;    
    }

    public void Show(bool val)
    {
        gameObject.SetActive(val);
        // The image lock follows the screen's visibility.
        m_loadingScreenRandomImage.Lock(val);
    }
}
