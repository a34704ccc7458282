/*
 * Declares an empty component with no members, so only its presence on a GameObject can carry
 * meaning.
 */
using UnityEngine;

public class IgnoreChangeMaterial : MonoBehaviour
{
}
