/*
 * Groups six serializable Condition references for animal behaviour so a Unity object can store
 * and assign them as one field.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AnimalConditions
{
    public Condition m_ANIMAL_VISIBLE;
    public Condition m_ANIMAL_NOT_VISIBLE;
    public Condition m_ANIMAL_HAVE_FARM;
    public Condition m_ANIMAL_INSIDE_FARM;
    public Condition m_ANIMAL_CAN_EAT;
    public Condition m_ANIMAL_DONT_DESTROY_AGENT;
}
