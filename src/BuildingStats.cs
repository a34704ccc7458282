/*
 * Asset holding a building's health, mood, attraction, food storage, people and worker cap.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Building Stats", menuName = "BuildingStats")]
public class BuildingStats : ScriptableObject
{
    public int health = 500;

    public float mood;

    public int attraction;

    public int foodStorage;

    public float people;

    public int maxWorker;
}
