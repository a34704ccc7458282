using UnityEngine;

namespace UnityEngine.AzureSky
{
    /// <summary>
    /// Enumeration for frequency with the event can be spawned.
    /// </summary>
    public enum AzureEventScanMode { ByMinute, ByHour }
}
