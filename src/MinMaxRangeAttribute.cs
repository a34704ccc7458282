/*
 * Attribute that stores a lower and an upper bound, read through Min and Max.
 */
using System;

public class MinMaxRangeAttribute : Attribute
{
    public float Min { get; private set; }

    public float Max { get; private set; }

    public MinMaxRangeAttribute(float min, float max)
    {
        Min = min;
        Max = max;
    }
}
