/*
 * Every half second, starting half a second in, clones ProjectilePrefab under this object and
 * calls its ProjectileTest.Fire toward Target.
 */
using UnityEngine;

public class AIEffectTest : MonoBehaviour {
	public GameObject Target;
	public GameObject ProjectilePrefab;

	void Start () {
		InvokeRepeating ("FireProjectile", 0.5f,0.5f);
	}

	void FireProjectile(){
		GameObject projectile = (GameObject) Instantiate(ProjectilePrefab);
		projectile.SetActive (true);
		projectile.transform.parent = transform;
		// Set after parenting, so the offset is in this object's local space.
		projectile.transform.localPosition = new Vector3 (0, 68, 0);
		projectile.GetComponent<ProjectileTest> ().Fire (Target);
	}
}
