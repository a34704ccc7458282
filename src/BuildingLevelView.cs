/*
 * Merges the CombineMesh children of a level view into one mesh on this object, and does so only
 * once. The first CreateCombinedMesh call adds the merged MeshFilter and MeshRenderer, plus an
 * optional MeshCollider and a disabled Outline, then destroys the source children. Later calls
 * only re-show the merged renderer and collider through ShowCombined. With no CombineMesh children
 * nothing is added, the cached components stay null and ShowCombined does nothing.
 */
using UnityEngine;

public class BuildingLevelView : MonoBehaviour
{
	public void CreateCombinedMesh ( )
	{
		if( !m_combinedMeshCreated )
		{
			m_combinedMeshCreated = true ;

			CombineAllMeshes(gameObject, true);

			m_meshRenderer = GetComponent< MeshRenderer >( ) ;
			m_meshCollider = GetComponent< MeshCollider >( ) ;
		}
		else
		{
			ShowCombined( true ) ;
		}
	}
	
	public void ShowCombined ( bool flag )
	{
		if( m_meshRenderer != null ) m_meshRenderer.enabled = flag ;
		if( m_meshCollider != null ) m_meshCollider.enabled = flag ;
	}
	
	private void CombineAllMeshes (GameObject gameObject, bool addColliderAndOutline )
	{
		CombineMesh[] combineMeshes = gameObject.GetComponentsInChildren<CombineMesh>(true);

		if (combineMeshes.Length > 0)
		{
			CombineInstance[] combine = new CombineInstance[combineMeshes.Length];

			MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
			MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();

			// The merged mesh gets only the first part's material; materials on the other parts
			// are not kept.
			meshRenderer.sharedMaterial = combineMeshes[0].GetComponent<MeshRenderer>().sharedMaterial;

			// The object is detached and reset to the origin, zero rotation and unit scale, so
			// each part's localToWorldMatrix is relative to this object. The saved parent,
			// rotation and scale are restored after combining, and the local position is set to
			// zero.
			Vector3 localEulerAngle = gameObject.transform.eulerAngles;
            Transform parent = transform.parent;
            transform.parent = null;
            transform.position = Vector3.zero;
            transform.eulerAngles = Vector3.zero;

            Vector3 localScale = transform.localScale;
            transform.localScale = Vector3.one;

			for (int i = 0; i < combineMeshes.Length; i++)
			{
				combine[i].mesh = combineMeshes[i].meshFilter.sharedMesh;
				combine[i].transform = combineMeshes[i].transform.localToWorldMatrix;
				combineMeshes[i].gameObject.SetActive( false );
			}
		
			meshFilter.mesh = new Mesh();
			meshFilter.mesh.CombineMeshes(combine);

            gameObject.transform.parent = parent;
			gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.eulerAngles = localEulerAngle;
            gameObject.transform.localScale = localScale;

			foreach (CombineMesh m in combineMeshes)
			{
				Destroy(m.gameObject);
			}

			if (addColliderAndOutline)
			{
				gameObject.AddComponent<MeshCollider>();
				gameObject.AddComponent<cakeslice.Outline>().enabled = false;
			}
		}
	}

	private bool m_combinedMeshCreated ;
	private MeshRenderer m_meshRenderer ;
	private MeshCollider m_meshCollider ;

}
