/*
 * Contract for anything whose light can be switched on or off by a bool.
 */
using UnityEngine;

public interface ILight
{
    void SwitchLight(bool val);
}
