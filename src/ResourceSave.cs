/*
 * Serializable record of one resource's cell, type, position and Y rotation.
 */
using UnityEngine;

[System.Serializable]
public class ResourceSave
{
	public int cellID;
	public ResourceType type;
	public Vector3Ser position;
	public float rotation;
}
