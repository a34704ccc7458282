/*
 * Stores a 4x4 table of which factions are friendly. Init fills it in, and IsEnemy reads it.
 */
using UnityEngine;

public class FactionsHepler
{
    /// <summary>
    /// Entries default to false, so any pair that Init never sets counts as hostile.
    /// </summary>
    private static bool[,] m_factionsRelationships = new bool[4, 4];
    
    public static void Init()
    {
        SetFriendly(Factions.PLAYER, Factions.ORCS, false);
        SetFriendly(Factions.PLAYER, Factions.NEUTRALS, false);
        SetFriendly(Factions.ORCS, Factions.NEUTRALS, false);
        
        SetFriendly(Factions.NEUTRALS, Factions.ORCS, false);
        
        SetFriendly(Factions.PLAYER, Factions.PLAYER, true);
        SetFriendly(Factions.ORCS, Factions.ORCS, true);
        SetFriendly(Factions.NEUTRALS, Factions.NEUTRALS, true);
    }

    private static void SetFriendly(Factions myFaction, Factions otherFaction, bool friendly)
    {
        m_factionsRelationships[(int) myFaction, (int) otherFaction] = friendly;
        // Both directions are written, so the table stays symmetric and the order of the two
        // factions doesn't matter.
        m_factionsRelationships[(int) otherFaction, (int) myFaction] = friendly;
    }
    
    public static bool IsEnemy(Factions myFaction, Factions otherFaction)
    {
        // Enemy means "not marked friendly": PLAYER against ORCS reads false, so the result is
        // true.
        return !m_factionsRelationships[(int)myFaction, (int) otherFaction];
    }
}
