/*
 * Mining spot holding one worker; free while no worker is assigned.
 */
using UnityEngine;

public class MiningPlace : CachedMonoBehaviour
{
	public WorkerAgent m_worker;

	public bool free { get { return m_worker == null; } }
}
