/*
 * Repeats a small battle between player and enemy unit prefabs a set number of times and tallies
 * which side has units left. Each frame, Update checks whether either side is wiped out. If so, it
 * scores the round, kills the survivors and spawns the next round until the test count is reached.
 * Win totals are static, so all instances share them, and they are copied into public fields each
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestBattle : MonoBehaviour
{
    [SerializeField] int m_testCount = 100;
    [SerializeField] GameObject m_playerUnitPref;
    [SerializeField] GameObject m_enemyUnitPref;
    [SerializeField] int m_playerUnitsCount = 1;
    [SerializeField] int m_enemyUnitsCount = 1;

    List<GameObject> m_playerUnits = new List<GameObject>();
    List<GameObject> m_enemyUnits = new List<GameObject>();

    int m_currentTest = 0;

    public static int m_playerWin = 0;
    public static int m_enemyWin = 0;

    public int m_playerWinInfo;
    public int m_enemyWinInfo;

    bool m_stop = false;

    void Start()
    {
        CreateUnits();
    }

    void Update()
    {
        if (m_stop)
            return;

        // Destroyed units compare equal to null in Unity, so a list holding only destroyed units
        // counts as clear.
        if (CheckClear(m_playerUnits) || CheckClear(m_enemyUnits))
        {
            RecreateBattle();
        }

        m_playerWinInfo = m_playerWin;
        m_enemyWinInfo = m_enemyWin;
    }

    void RecreateBattle()
    {
        // A side that still has a live unit wins the round; if both were wiped out, neither
        // scores.
        if (!CheckClear(m_playerUnits))
            m_playerWin++;
        if (!CheckClear(m_enemyUnits))
            m_enemyWin++;
            
        m_currentTest++;
        ClearUnits();

        // E.g. with 100 tests, rounds 0 to 99 run, and the end of the last one sets m_stop.
        if (m_currentTest < m_testCount)
            CreateUnits();
        else
            m_stop = true;
    }

    void CreateUnits()
    {
        Vector3 pos = transform.position;
        // The spawn row sits at ground height y 0 whatever this object's height is.
        pos.y = 0.0f;
        // Enemies start 10 units along x from the player line.
        Vector3 enemyPos = pos + new Vector3(10.0f, 0.0f, 0.0f);

        for (int i = 0; i < m_playerUnitsCount; i++)
        {
            GameObject unit = Instantiate(m_playerUnitPref);
            unit.transform.position = pos;
            m_playerUnits.Add(unit);

            // Units line up 2.5 apart along z, e.g. three at z offsets 0, 2.5 and 5.
            pos += new Vector3(0.0f, 0.0f, 2.5f);
        }

        for (int i = 0; i < m_enemyUnitsCount; i++)
        {
            GameObject unit = Instantiate(m_enemyUnitPref);
            unit.transform.position = enemyPos;
            m_enemyUnits.Add(unit);

            enemyPos += new Vector3(0.0f, 0.0f, 2.5f);
        }
    }

    void ClearUnits()
    {
        // Survivors are killed, not destroyed, so Die takes them out of the game's lists first.
        foreach (GameObject unit in m_playerUnits)
            if (unit != null)
                unit.GetComponent<AliveObject>().TakeDamage(new DamageData(unit.GetComponent<AliveObject>().maxHealth));
        foreach (GameObject unit in m_enemyUnits)
            if (unit != null)
                unit.GetComponent<AliveObject>().TakeDamage(new DamageData(unit.GetComponent<AliveObject>().maxHealth));
        // The lists are emptied right away, and the next round fills them again.
        m_playerUnits.Clear();
        m_enemyUnits.Clear();
    }

    bool CheckClear(List<GameObject> arr)
    {
        for (int i = 0; i < arr.Count; i++)
        {
            if (arr[i] != null)
                return false;
        }
        // An empty list counts as clear.
        return true;
    }
}
