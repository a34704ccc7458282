/*
 * Stretches this object's z scale to its wall segment's length on each size change, subscribing
 * only while enabled.
 */
using UnityEngine;

public class WallTerrainEditor : BuildingTerrainEditor {
  private BaseWallSegment m_baseWallSegment;

  protected override void OnEnable() {
    base.OnEnable();
    m_baseWallSegment = (BaseWallSegment)m_building;
    m_baseWallSegment.onUpdateSize += OnUpdateSize;
  }

  protected override void OnDisable() {
    base.OnDisable();
    m_baseWallSegment.onUpdateSize -= OnUpdateSize;
  }

  void OnUpdateSize() {
    float m_Length = (m_baseWallSegment.end - m_baseWallSegment.start).magnitude;
    // A span from (0,0,0) to (3,0,4) gives z scale 5.
    transform.localScale = new Vector3(1, 1, m_Length);
  }
}
