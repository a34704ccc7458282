/*
 * Two plain structs: one holding two ints, one wrapping an int array.
 */
using UnityEngine;


public struct ConditionBinary
{
    public int i;
    public int val;

}
public struct ConditionBinaryList
{
    public int[] list;
}
