/*
 * Groups map cells into zones and links zones to their neighbours. Each new zone takes the next
 * number from a static counter and a random colour, and it stamps both onto every cell it
 * receives. Direct neighbours are added by callers. AddNeighborsRecursive then walks those links
 * to gather every zone that can be reached from a start zone. neighbourZonesWithRecursive joins
 * both sets.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaptureAreaWallZone 
{
    private List<MapCell> m_cells = new List<MapCell>();
    [SerializeField]
    private List<CaptureAreaWallZone> m_neighbourZones = new List<CaptureAreaWallZone>();
    [SerializeField]
    private List<CaptureAreaWallZone> m_recursiveNeighbourZones = new List<CaptureAreaWallZone>();

    public Color m_color;
    private int m_id;
    private static int ID = 0;

    public CaptureAreaWallZone()
    {
        // The counter is shared by all zones, so ids run 0, 1, 2 and so on in the order zones are
        // built, and it is never reset.
        m_id = ID;
        ID++;

        m_color = Color.HSVToRGB(Random.value, Random.value, Random.value);
    }

    public void AddCell(MapCell cell)
    {
        // The cell is tagged and recoloured before it is stored, and there is no duplicate check,
        // so adding a cell twice lists it twice.
        cell.SetWallZoneColor(m_color);
        cell.wallZoneId = m_id;
        cell.ChangeColor();
        m_cells.Add(cell);
    }

    public int cellsCount
    {
        get
        {
            return m_cells.Count;
        }
    }

    public bool HaveNeighbor(CaptureAreaWallZone wallZone)
    {
        return m_neighbourZones.Contains(wallZone);
    }

    /// <summary>
    /// Does not check for duplicates; callers can test with HaveNeighbor first.
    /// </summary>
    public void AddNeighbor(CaptureAreaWallZone wallZone)
    {
        m_neighbourZones.Add(wallZone);
    }

    /// <summary>
    /// Breadth-first walk over neighbourZones starting from startZone; the recursive list doubles
    /// as the visited set, and this zone is never added. Example: with B→C and C→A,
    /// A.AddNeighborsRecursive(B) adds C and then skips A; B itself is added only if some reached
    /// zone lists it.
    /// </summary>
    public void AddNeighborsRecursive(CaptureAreaWallZone startZone)
    {
        List<CaptureAreaWallZone> zones = new List<CaptureAreaWallZone>
        {
            startZone
        };

        while (zones.Count > 0)
        {
            CaptureAreaWallZone zone = zones[0];
            zones.Remove(zone);

            foreach (CaptureAreaWallZone neighbor in zone.neighbourZones)
            {
                if (!m_recursiveNeighbourZones.Contains(neighbor))
                {
                    if (neighbor != this)
                    {
                        m_recursiveNeighbourZones.Add(neighbor);
                        zones.Add(neighbor);
                    }
                }
            }
        }
    }

    public bool HaveCell(MapCell cell)
    {
        return m_cells.Contains(cell);
    }

    public List<MapCell> cells
    {
        get { return m_cells; }
    }

    public List<CaptureAreaWallZone> neighbourZones
    {
        get { return m_neighbourZones; }
    }

    public List<CaptureAreaWallZone> neighbourZonesWithRecursive
    {
        get
        {
            // A new list on each call, with direct neighbours first; a zone that is both a direct
            // and a reached neighbour appears twice.
            List<CaptureAreaWallZone> zones = new List<CaptureAreaWallZone>();
            zones.AddRange(m_neighbourZones);
            zones.AddRange(m_recursiveNeighbourZones);

            return zones;
        } 
    }
}
