/*
 * Ram siege that tilts its model to the terrain slope every frame. It samples the terrain height
 * under two slope points, converts their difference into local space and writes the resulting
 * angle to the model's local Z rotation. The other two axes keep the values captured on enable.
 * Think adds tree chopping after the base logic.
 */
using UnityEngine;

public class Ram : SiegeBase
{
	[SerializeField] private Transform m_slopePos1 = default;
	[SerializeField] private Transform m_slopePos2 = default;
	[SerializeField] private Transform m_ramModel = default;

	private Vector3 m_baseLocalEuler;

	public override NearBuildingPositionType nearBuildingPositionType => NearBuildingPositionType.RAM;

	public override void OnEnable()
	{
		base.OnEnable();
		// Captured once, so only Z is overwritten each frame and the model's authored X and Y
		// rotation survive.
		m_baseLocalEuler = m_ramModel.localEulerAngles;
	}

	protected override void Update()
	{
		base.Update( );

		float height1 = TerrainEditor.instance.terrain.SampleHeight(m_slopePos1.position);
		float height2 = TerrainEditor.instance.terrain.SampleHeight(m_slopePos2.position);
		Vector3 terrainPos1 = new Vector3(m_slopePos1.position.x, height1, m_slopePos1.position.z);
		Vector3 terrainPos2 = new Vector3(m_slopePos2.position.x, height2, m_slopePos2.position.z);
		Vector3 dir = terrainPos1 - terrainPos2;
		Vector3 localDir = transform.InverseTransformVector(dir);
		// The local (z, y) pair is the slope seen from the side, measured against the forward axis
		// (1, 0).
		float angle = HandyFunctions.AngleBetweenVector(new Vector2(1, 0), new Vector2(localDir.z, localDir.y));
		m_baseLocalEuler.z = angle;
		m_ramModel.localEulerAngles = m_baseLocalEuler;
	}

	protected override void Die()
	{
		base.Die( );
		// Unlike Catapult, the animator is disabled after base.Die rather than before it.
		m_unityAnimator.enabled = false;
	}

	protected override void Think()
	{
		base.Think();

		ChopTreesInRadius();
	}
}
