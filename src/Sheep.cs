/*
 * An Animal with no extra behavior of its own.
 */
using UnityEngine;

public class Sheep : Animal {
}
