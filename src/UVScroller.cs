/*
 * Scrolls the _DecalTex texture of this object's material each frame, setting its offset to
 * elapsed game time times the two axis speeds.
 */
using UnityEngine;

public class UVScroller : MonoBehaviour
{

    public float verticalSpeed = 0.1f;
    public float horizontalSpeed = 0.1f;

    void Start()
    {
    }

    void Update ()
    {
        float offsetY = Time.time * verticalSpeed;
        float offsetX = Time.time * horizontalSpeed;
        this.GetComponent<Renderer>().material.SetTextureOffset( "_DecalTex", new Vector2( offsetX, offsetY ) );
	}
}
