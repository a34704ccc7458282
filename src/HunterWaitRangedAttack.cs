/// <summary>
/// Hunter variant of WaitRangedAttack that adds only a factory method.
/// </summary>
public class HunterWaitRangedAttack: WaitRangedAttack
{
    public static HunterWaitRangedAttack Instance()
    {
        return new HunterWaitRangedAttack();
    }
}
