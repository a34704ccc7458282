using System;
using UnityEngine;

namespace UnityEngine.AzureSky
{
    /// <summary>
    /// Class that stores to the global weather variables.
    /// </summary>
    [Serializable]
    public struct AzureGlobalWeather
    {
        /// <summary>
        /// Sets the sky profile.
        /// </summary>
        public AzureSkyProfile profile;
        /// <summary>
        /// Sets the transition time for switching.
        /// </summary>
        public float transitionTime;
     }
}
