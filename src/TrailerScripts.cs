/*
 * Trailer camera helpers: an empty placeholder component, and a mover that drives a Cinemachine
 * dolly cart with two easing curves split at easingBoundry, runs timed events once each and
 * rewinds to startPos when B is pressed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cinemachine;

public class TrailerCameraMoveUp : MonoBehaviour
{
	private void Start ()
	{
	}

	private void Update ()
	{
	}
}

public class TrailerDollyCartMover : MonoBehaviour
{
	public float speed = 1f;
	[Range (0f, 1f)]
	public float easingBoundry;
	public Easings.Functions easingA;
	public Easings.Functions easingB;
	public List<DollyEvent> events = new List<DollyEvent> ();
	private CinemachineDollyCart m_cart;
	public float startPos = 0f;
	public float pos = 0f;
	public float posA = 0f;

	public void Start ()
	{
		m_cart = GetComponent<CinemachineDollyCart> ();
	}

	private void Update ()
	{
		pos += Time.deltaTime * speed;
		if (pos > 1)
			pos = 1;
		float res = pos;
		if (pos <= easingBoundry) {
			// Below the boundary the first curve is scaled into it; for example, with boundary 0.4
			// and pos 0.2 the curve is evaluated at 0.5 and the result is multiplied by 0.4. posA
			// keeps the last value reached, and the second segment continues from it.
			posA = Easings.Interpolate (pos / easingBoundry, easingA) * easingBoundry;
			res = posA;
		} else {
			float b = 1f - easingBoundry;
			float p = pos - easingBoundry;
			res = posA + Easings.Interpolate (p / b, easingB) * b;
		}
		if (res > 1)
			res = 1;
		m_cart.m_Position = res;

		for (int i = 0; i < events.Count; i++) {
			// Event times are compared with the raw pos, not the eased position.
			if (!events [i].called && pos >= events [i].time) {
				DollyEvent evnt = events[i];
				evnt.action ();
				evnt.called = true;
				events [i] = evnt;
			}
		}

		if (Input.GetKeyDown (KeyCode.B)) {
			pos = startPos;
			// Rewinding also re-arms every event, so each one fires again on the next pass.
			for (int i = 0; i < events.Count; i++) {
				DollyEvent evnt = events [i];
				evnt.called = false;
				events [i] = evnt;
			}
		}
	}

	public void AddEvent(Action evnt, float time)
	{
		events.Add (new DollyEvent {
			action = evnt,
			time = time,
			called = false
		});
	}
}
