/*
 * Bundles a wall segment with a cut's start and end points and whether it is a corner cut.
 */
using UnityEngine;

public class WallSegmentCutInfo {
  public BaseWallSegment wallSegment;
  public Vector3 start;
  public Vector3 end;
  public bool cornerCut;

  public WallSegmentCutInfo (BaseWallSegment _wallSegment, Vector3 _start, Vector3 _end, bool _cornerCut) {
    wallSegment = _wallSegment;
    start = _start;
    end = _end;
    cornerCut = _cornerCut;
  }
}
