/*
 * Shows this object only while developer features are on. It polls each frame until Game.instance
 * exists, then subscribes to changes and stops its own Update.
 */
using UnityEngine;

public class DevFeatureGUI : MonoBehaviour
{
    private void OnEnable()
    {
        TryHide();
    }
    void Update()
    {
        TryHide();
    }

    private void TryHide()
    {
        if (Game.instance != null)
        {
            Game.instance.onDevFeaturesChanged += OnDesvFeaturesChanged;
            gameObject.SetActive(Game.instance.devFeatures);
            enabled = false;
        }
    }

    private void OnDesvFeaturesChanged(bool flag) => gameObject.SetActive(flag);
}
