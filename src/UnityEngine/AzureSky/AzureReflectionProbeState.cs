/*
 * Declares a two-value switch where On is 0, the default.
 */
using UnityEngine;

namespace UnityEngine.AzureSky
{
    public enum AzureReflectionProbeState {On, Off }
}
