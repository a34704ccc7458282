/// <summary>
/// Switches a worker into the role that matches its assignment, all within Enter. A pending builder
/// target wins, no workplace gives a plain worker, and otherwise the workplace's building type
/// picks the role and the worker is then placed at that workplace. Update completes immediately,
/// and WORKER_CLOTHES_CHANGED is added in every case so later tasks can see the change.
/// </summary>
public class ChangeClothes : BaseTask
{
    public static ChangeClothes Instance()
    {
        return new ChangeClothes();
    }

    public override void Enter(BaseAgent agent)
    {
        // The cast assumes only worker agents run this task.
        WorkerAgent worker = (WorkerAgent)agent;
        BaseBuilding workPlace = worker.workPlace;
        if (worker.builderTarget != null) //priority to builder
        {
            worker.BecomeBuilder();
            
        }
        else if (workPlace == null)
        {
            worker.BecomeWorker();

        }
        else
        {
            switch (workPlace.type)
            {
                case BuildingType.SAWMILL: { worker.BecomeLumberjack(); break; }
                case BuildingType.FARM_WHEAT: { worker.BecomeWheetGatherer(); break; }
                case BuildingType.FARM: { worker.BecomeFarmer(); break; }
                case BuildingType.MINING_GOLD: { worker.BecomeGoldMiner(); break; }
                case BuildingType.MINING_STONE: { worker.BecomeGoldMiner(); break; }
                case BuildingType.FISH_HOUSE: { worker.BecomeFisher(); break; }
                case BuildingType.CHURCH: { worker.BecomePastor(); break; }
                case BuildingType.TAVERN: { worker.BecomeBartender(); break; }
                case BuildingType.WINDMILL: { worker.BecomeMiller(); break; }
                case BuildingType.HUNTER_HUT: { worker.BecomeHunter(); break; }
                // The melee barracks role depends on the recruit type. With no recruit data, or a
                // recruit type not listed, the role stays unchanged but the worker is still
                // placed.
                case BuildingType.BARRACK_MELLEE: 

                    if (worker.recruitData != null)
                        switch (worker.recruitData.type)
                        {
                            case AgentType.KNIGHT: { worker.BecomeKnightBeginner(); break; }
                            case AgentType.KNIGTS2H: { worker.BecomeKnight2HBeginner(); break; }
                            case AgentType.SPEARMAN: { worker.BecomeSpearmanBeginner(); break; }
                        }
                    break;
                case BuildingType.BARRACK_RANGED: { worker.BecomeArcherBeginner(); break; }
                case BuildingType.BUILDERS_GUILD: { worker.BecomeBuilder(); break; }
                case BuildingType.MARKET: { worker.BecomeCityTrader(); break; }

                // Siege workshops reuse the builder role.
                case BuildingType.SIEGE_WORKSHOP: { worker.BecomeBuilder(); break; }

            }
            // Runs for every building type, including types with no case above.
            workPlace.SetWorkerInPlace(worker, true);
        }

        agent.AddCondition(Conditions.WORKER_CLOTHES_CHANGED);
    }

    public override TaskStatus Update(BaseAgent agent)
    {
        return TaskStatus.COMPLETED;
    }

    public override void Exit(BaseAgent agent)
    {
        base.Exit(agent);
    }

}
