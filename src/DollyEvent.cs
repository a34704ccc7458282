/*
 * Struct holding an Action, a float time and a called flag.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public struct DollyEvent
{
   public Action action;
    public float time;
    public bool called;
}
