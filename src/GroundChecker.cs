/*
 * Lets a building check whether the ground under its collision footprint is level. Init must run
 * first: it takes the building's collision collider and stores the four corners of a rectangle of
 * the collider's x/z size, centred on the object's local origin at y 0. CanBuild walks the
 * rectangle's outline in world space. It samples the hill map texture along the way and rejects
 * the spot as soon as any sample has a red value above zero.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Данный класс добавляет зданию возможность определить, находиться ли оно на ровной поверхности или нет.
/// </summary>
public class GroundChecker : MonoBehaviour
{
    public enum SurfaceUnderBuilding
    {
        GROUND,
        WATER,
        BEACH
    }

    BaseBuilding m_building;
    BoxCollider m_collider;

    /// <summary>
    /// Local footprint corners in order around the rectangle, so each consecutive pair, plus the
    /// last with the first, forms one side.
    /// </summary>
    List<Vector3> m_localPoints = new List<Vector3>();

    public void Init()
    {
        m_building = GetComponent<BaseBuilding>();
        m_collider = GetComponent<BaseBuilding>().GetColliderForCollision();

        // задние диагонали
        m_localPoints.Add(new Vector3(-m_collider.size.x / 2, 0, m_collider.size.z / 2));
        m_localPoints.Add(new Vector3(m_collider.size.x / 2, 0, m_collider.size.z / 2));
        m_localPoints.Add(new Vector3(m_collider.size.x / 2, 0, -m_collider.size.z / 2));
        m_localPoints.Add(new Vector3(-m_collider.size.x / 2, 0, -m_collider.size.z / 2));
    }

    public bool CanBuild(MapCell cell)
    {
        for (int i = 0; i < m_localPoints.Count; i++)
        {
            Vector3 start = transform.TransformPoint(m_localPoints[i]);

            // The next corner wraps to the first, so the fourth side closes the rectangle; end is
            // turned into the side's vector.
            Vector3 end = transform.TransformPoint(m_localPoints[(i + 1) % m_localPoints.Count]) - start;

            float step = 0.05f;

            // For a side 2 units long this is 40, and dividing by it below turns end into a
            // 0.05-unit step.
            float count = end.magnitude / step;

            end = end / count;

            // Samples run from the side's start up to just before its end; that end point is the
            // next side's first sample. A fractional count adds one more sample.
            for (int j = 0; j < count; j++)
            {
                Vector3 p = start + end * j;

                var c = TerrainHillMapTexture.instance.GetColor(p);
                // Any red in the hill map under the outline counts as uneven ground.
                if (c.r > 0)
                {
                    return false;
                }

            }

        }

        return true;
    }
}
