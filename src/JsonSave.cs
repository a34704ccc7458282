/*
 * Gathers save records for workers, player combat agents, neutrals and tower sieges. Each call to
 * Init makes fresh lists and has each live object write into a new save object through
 * ApplySaveData.
 */
using System.Collections.Generic;

[System.Serializable]
public class JsonSave
{
	public List<WorkerSave> workers;
	public List<AgentSave> combatAgents;
	public List<NeutralSave> neutrals;
	public List<TowerSiegeSave> towerSieges;

	public void Init()
	{
		workers = new List<WorkerSave>();
		combatAgents = new List<AgentSave>();
		neutrals = new List<NeutralSave>();
		towerSieges = new List<TowerSiegeSave>();

		foreach (var w in WorkerManager.instance.workers)
		{
			WorkerSave ws = new WorkerSave();
			w.ApplySaveData(ws);
			workers.Add(ws);
		}

		foreach (var a in Game.instance.agents)
		{
			// Workers are already saved from WorkerManager above, so only non-worker player agents
			// are added here.
			if (!a.isWorker && a.faction == Factions.PLAYER)
			{
				AgentSave agentSave = new AgentSave();
				a.ApplySaveData(agentSave);
				combatAgents.Add(agentSave);
			}
		}

		// Dead player warriors go into the same combatAgents list as living ones.
		foreach (var a in Game.instance.deadPlayerWariors)
		{
			AgentSave agentSave = new AgentSave();
			a.ApplySaveData(agentSave);
			combatAgents.Add(agentSave);
		}

		foreach (var n in Game.instance.neutrals)
		{
			// A neutral is saved only when its save flag is set and it is not dead.
			if (n.save && !n.dead)
			{
				NeutralSave neuSave = new NeutralSave();
				n.ApplySaveData(neuSave);
				neutrals.Add(neuSave);
			}
		}

		foreach (var ts in Game.instance.towerSiges)
		{
			TowerSiegeSave tsSave = new TowerSiegeSave();
			ts.ApplySaveData(tsSave);
			towerSieges.Add(tsSave);
		}
	}
}
