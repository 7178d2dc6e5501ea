/*
 * Scrolls _DecalTex every frame, its offset being elapsed game time times each axis speed.
 */
using UnityEngine;

public class M_UVScroller : MonoBehaviour
{
	public float verticalSpeed = 0.1f;
	public float horizontalSpeed = 0.1f;

	void Update ()
	{
		float offsetY = Time.time * verticalSpeed;
		float offsetX = Time.time * horizontalSpeed;
		this.GetComponent<Renderer>().material.SetTextureOffset( "_DecalTex", new Vector2( offsetX, offsetY ) );
	}
}
