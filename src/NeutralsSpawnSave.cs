/*
 * Serializable save record of a neutral spawn's respawn timers and boss state.
 */
using System;

[Serializable]
public class NeutralsSpawnSave : BuildingSave
{
	public float currentRespawnTime;

	public float currentBossRespawnTime;

	public bool bossKilled;
}
