/*
 * Moves the object each frame along a direction picked at start, optionally adding gravity drift.
 */
using UnityEngine;

public class CFX_Demo_RandomDirectionTranslate : MonoBehaviour {

	public float speed = 30;
	public Vector3 baseDir = Vector3.zero;
	public Vector3 axis = Vector3.forward;
	public bool gravity = false;
	private Vector3 dir;

	void Start () {
		// All three components are non-negative before normalizing; Scale then masks axes, e.g.
		// axis (1,0,1) zeroes y.
		dir = new Vector3(Random.Range(0f,360f), Random.Range(0f,360f), Random.Range(0f,360f)).normalized;
		dir.Scale (axis);
		dir += baseDir;
	}

	void Update () {
		transform.Translate(dir * speed * Time.deltaTime);

		if (gravity) transform.Translate(Physics.gravity * Time.deltaTime);
	}
}
