/*
 * Receiver for animation events; CreateHitFX has an empty body.
 */
using UnityEngine;

public class TrollAnimationEvents : MonoBehaviour {

	public void CreateHitFX() {
	}
}
