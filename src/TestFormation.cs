/*
 * Lays out a rows by columns grid of slot positions relative to the transform and hands the slots
 * out to agents. Each Update rebuilds the slot lists only when rows*columns has changed, which
 * also clears every occupation flag, then recomputes every slot in world space. Agents claim the
 * first free index with GetFreeOccupation and OccupyPosition, then read its position with
 * GetPosition.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestFormation : MonoBehaviour
{
    public int rows=1;
    public int columns=1;
    public float rowSpace = 0.6f;
    public float columnSpace = 0.6f;
    private List<Vector3> positions = new List<Vector3>();
    private List<bool> positionsOccupation = new List<bool>();
    private Color gizmoColor = new Color(1, 1, 1, 0.5f);
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        UpdatePositionsList();
        UpdatePositions();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = gizmoColor;
        foreach (var item in positions)
        {
            Gizmos.DrawWireSphere(item, 0.3f);
        }
    }

    public void UpdatePositionsList()
    {
        if (positions.Count != rows * columns)
        {
            positions.Clear();
            positionsOccupation.Clear();

            for (int i = 0; i < rows * columns; i++)
            {
                positions.Add(new Vector3());
                positionsOccupation.Add(false);
            }
        }
    }

    public void UpdatePositions()
    {
        Vector3 localForward = transform.forward;
        Vector3 localRight = transform.right;

        float totalRowSpace = 0;
        
        if(rows>1)
        {
            // Half the total row span, so the rows are centred on the transform sideways. For
            // example, 3 rows at 0.6 give offsets -0.6, 0 and 0.6.
            totalRowSpace = (rows - 1) * rowSpace / 2;
        }

        Vector3 transformedPos = transform.position;

        for (int i = 0; i < rows; i++)
        {
            float yPos = i * rowSpace - totalRowSpace;

            for (int j = 0; j < columns; j++)
            {
                float xPos = j * columnSpace;

                // Rows spread along local x and columns run backwards along local z; the slot
                // index is row * columns + column.
                positions[i * columns + j] = transform.TransformPoint(new Vector3(yPos, 0, -xPos));
            }

        }
    }

    public Vector3 GetPosition(int formationId)
    {
        return positions[formationId];
    }

    public int GetFreeOccupation()
    {
        for (int i = 0; i < positionsOccupation.Count; i++)
        {
            if (positionsOccupation[i] == false)
                return i;
        }

        return -1;
    }

    public void OccupyPosition(int id)
    {
        positionsOccupation[id] = true;
    }
}
