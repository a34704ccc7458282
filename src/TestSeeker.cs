/*
 * Roughly once a second, asks the Seeker for a multi-target path from this object to the single
 * target, and the completion callback discards the result.
 */
using UnityEngine;
using Pathfinding;
using System.Collections.Generic;

public class TestSeeker : MonoBehaviour {

	public Transform m_target;

	public Seeker m_seeker;

	public float m_time;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		m_time -= Time.deltaTime;
		if (m_time < 0) {
			m_time = 1;

			List<Vector3> list = new List<Vector3> ();
			list.Add(m_target.position);
			m_seeker.StartMultiTargetPath (transform.position, list.ToArray (), false, OnPathComplete, 1);
		}
	}

	private void OnPathComplete(Path p) {
	}
}
