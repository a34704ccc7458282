/*
 * Declares a Unity component class that has no members of its own.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters;
using Galaxy;
using Galaxy.Api;
using Pathfinding.Serialization;
using Pathfinding;
using Path = Pathfinding.Path;
using ParseUtil;

/// <summary>
/// Deriving from MonoBehaviour lets Unity attach it to GameObjects.
/// </summary>
public class MapBinarySave : MonoBehaviour
{
}
