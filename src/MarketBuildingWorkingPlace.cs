/// <summary>
/// Counts a slot as free only while ResourceManager also reports a free spec resource.
/// </summary>
public class MarketBuildingWorkingPlace : BuildingWorkingPlace
{
    public override bool haveFreePlace
    {
        get
        {
            return base.haveFreePlace && ResourceManager.instance.HaveFreeSpecResource();
        }
    }
}
