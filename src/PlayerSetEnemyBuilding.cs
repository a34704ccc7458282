/// <summary>
/// After the base Enter runs, makes the building the user selected the agent's enemy.
/// </summary>
public class PlayerSetEnemyBuilding : BaseTask
{
    public static PlayerSetEnemyBuilding Instance()
    {
        return new PlayerSetEnemyBuilding();
    }
    
    public override void Enter(BaseAgent baseAgent)
    {
        base.Enter(baseAgent);
        
        (baseAgent as Agent).SetEnemy((baseAgent as Agent).userSelectedBuilding);
    }
}
