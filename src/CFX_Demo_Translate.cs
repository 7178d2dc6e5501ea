/*
 * Gives the object a random local orientation at start, then moves it along its local axis every
 * frame.
 */
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour {

	public float speed = 30;
	public Vector3 rotation = Vector3.forward;
	public Vector3 axis = Vector3.forward;
	public bool gravity = false;
	private Vector3 dir;

	void Start () {
		dir = new Vector3(Random.Range(0f,360f), Random.Range(0f,360f), Random.Range(0f,360f));
		// The rotation mask picks which axes keep a random angle; the default forward leaves only
		// z.
		dir.Scale (rotation);
		transform.localEulerAngles = dir;
	}

	void Update () {
		transform.Translate(axis * speed * Time.deltaTime, Space.Self);
	}
}
