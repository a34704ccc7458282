/*
 * Serializable record of one character's saved position on a wall.
 */
using UnityEngine;

[System.Serializable]
public struct CharacterWallPositionSave {
    public int id;

    public Vector3Ser position;

    public bool ignorable;
    public bool disabled;

    public bool neighbourSaved;
    public int neighbourId;
}
