/// <summary>
/// Hunter variant of RangedAttack that adds only a factory method.
/// </summary>
public class HunterRangedAttack: RangedAttack
{
    public static HunterRangedAttack Instance()
    {
        return new HunterRangedAttack();
    }
}
