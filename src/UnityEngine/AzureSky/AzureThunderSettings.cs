/*
 * Serializable bundle of what one thunder effect needs: a prefab, a sound, a light curve, a delay
 * and a position.
 */
namespace UnityEngine.AzureSky
{
    [System.Serializable]
    public sealed class AzureThunderSettings
    {
        public Transform thunderPrefab = null;
        public AudioClip audioClip = null;
        public AnimationCurve lightFrequency = null;
        public float audioDelay;
        public Vector3 position;
    }
}
