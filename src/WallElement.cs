/*
 * Holds a pair of objects with a flag, and a wall piece that keeps its starting world position,
 * reports its scaled length and draws that length as a gizmo line when selected.
 */
using UnityEngine;

public class HidenEdge
{
    public GameObject A;
    public GameObject B;
    public bool instant;

    public HidenEdge (GameObject _A, GameObject _B, bool _instant)
    {
        A = _A;
        B = _B;
        instant = _instant;
    }
}

public class WallElement : MonoBehaviour {
  [SerializeField] private float m_length = 0.2f;
  public bool isCornerWallPart;

  Vector3 m_originalWorldPos;

  void Start() {
    m_originalWorldPos = transform.position;
  }

  private void OnDrawGizmosSelected() {
    Vector3 dir = transform.forward;
    Gizmos.DrawLine(transform.position - dir * length / 2f, transform.position + dir * length / 2f);
  }

  /// <summary>
  /// The serialized length is scaled by local z, so 0.2 at z scale 3 gives 0.6.
  /// </summary>
  public float length => m_length * transform.localScale.z;

  public void RestoreWorldPosition() {
    transform.position = m_originalWorldPos;
  }
}
