/*
 * Keyboard control groups: Ctrl plus a digit stores the current selection under that digit, and
 * the digit alone reselects it. Binds live in a dictionary keyed 0 to 9 and hold copies of agent
 * lists. RemoveAgentFromBind drops an agent from every bind.
 */
using System.Collections.Generic;
using UnityEngine;

public class SquadsBindManager : MonoBehaviour
{
    static SquadsBindManager m_instance;

    public static SquadsBindManager instance { get { return m_instance; } }

    Dictionary<int, List<Agent>> m_binds = new Dictionary<int, List<Agent>>();

    void Start()
    {
        m_instance = this;
    }

    void Update()
    {
        // Checks the top-row digit keys 0 to 9 each frame.
        for (int i = 0; i < 10; i++)
        {
            if (Input.GetKeyDown(GetNumCode(i)))
            {
                // Only the left Control key counts.
                if (IsControlPressed())
                    SaveBind(i);
                else
                    LoadBind(i);
            }
        }
    }

    public void RemoveAgentFromBind(Agent agent)
    {
        foreach (var bind in m_binds)
        {
            if (bind.Value.Contains(agent))
            {
                // Changing the list inside the dictionary loop is allowed because no dictionary
                // entry is replaced.
                bind.Value.Remove(agent);
            }
        }
    }

    void SaveBind(int num)
    {
        List<Agent> units = SelectionManager.instance.agents;

        // An empty selection leaves any existing bind for that digit unchanged.
        if (units.Count <= 0)
            return;

        if (m_binds.ContainsKey(num))
        {
            // Stores a copy so later selection changes don't alter the bind.
            m_binds[num] = new List<Agent>(units);
        }
        else
        {
            m_binds.Add(num, new List<Agent>(units));
        }
    }

    void LoadBind(int num)
    {
        // An empty bind, e.g. after all its agents were removed, selects nothing and keeps the
        // current selection.
        if (m_binds.ContainsKey(num) && m_binds[num].Count > 0)
        {
            // Passes a copy, so whatever SelectUnits does to its list leaves the bind intact.
            SelectionManager.instance.SelectUnits(new List<Agent>(m_binds[num]));
        }
    }

    bool IsControlPressed()
    {
        return Input.GetKey(KeyCode.LeftControl);
    }

    KeyCode GetNumCode(int num)
    {
        switch (num)
        {
            case 0: return KeyCode.Alpha0;
            case 1: return KeyCode.Alpha1;
            case 2: return KeyCode.Alpha2;
            case 3: return KeyCode.Alpha3;
            case 4: return KeyCode.Alpha4;
            case 5: return KeyCode.Alpha5;
            case 6: return KeyCode.Alpha6;
            case 7: return KeyCode.Alpha7;
            case 8: return KeyCode.Alpha8;
            case 9: return KeyCode.Alpha9;
        }
        return KeyCode.None;
    }
}
