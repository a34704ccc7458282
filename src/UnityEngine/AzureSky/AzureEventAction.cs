/*
 * Serializable entry pairing a UnityEvent with a calendar time, defaulting to hour 6, minute 0.
 */
using System;
using UnityEngine.Events;

namespace UnityEngine.AzureSky
{
    [Serializable]
    public sealed class AzureEventAction
    {
        public UnityEvent eventAction;
        public int minute = 0;
        public int hour = 6;
        public int year = 2020;
        public int month = 1;
        public int day = 1;
    }
}
