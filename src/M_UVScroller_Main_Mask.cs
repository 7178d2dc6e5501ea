/*
 * Scrolls _MainTex and _Mask together every frame, each offset being elapsed time times that
 * texture's own horizontal and vertical speed.
 */
using UnityEngine;

public class M_UVScroller_Main_Mask : MonoBehaviour
{
    public float mainTextureVerticalSpeed = 0.1f;
    public float mainTextureHorizontalSpeed = 0.1f;
    public float maskTextureVerticalSpeed = 0.1f;
    public float maskTextureHorizontalSpeed = 0.1f;

    void Update ()
    {
        //Main
        float offsetY = Time.time * mainTextureVerticalSpeed;
        float offsetX = Time.time * mainTextureHorizontalSpeed;
        this.GetComponent<Renderer>().material.SetTextureOffset( "_MainTex", new Vector2( offsetX, offsetY ) );

        offsetY = Time.time * maskTextureVerticalSpeed;
        offsetX = Time.time * maskTextureHorizontalSpeed;
        this.GetComponent<Renderer>().material.SetTextureOffset( "_Mask", new Vector2( offsetX, offsetY ) );
    }
}
