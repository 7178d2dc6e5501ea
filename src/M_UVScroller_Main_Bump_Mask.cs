/*
 * Scrolls any chosen subset of the main, mask and bump textures on this object's material, each
 * with its own horizontal and vertical speed. Update checks each toggle and passes the shader
 * property name and speeds to SetTextureOffset, which writes time times speed as the offset, so
 * after 10 s a speed of 0.1 gives an offset of 1.
 */
using UnityEngine;

public class M_UVScroller_Main_Bump_Mask : MonoBehaviour
{
    public bool m_ScrollMainTexture = false;
    public bool m_ScrollMaskTexture = false;
    public bool m_ScrollBumpTexture = false;

    public float m_MainTextureVerticalSpeed = 0;
    public float m_MainTextureHorizontalSpeed = 0;
    public float m_MaskTextureVerticalSpeed = 0;
    public float m_MaskTextureHorizontalSpeed = 0;
    public float m_BumpTextureVerticalSpeed = 0;
    public float m_BumpTextureHorizontalSpeed = 0;

    private const string m_MainTextureName = "_MainTex";
    private const string m_MaskTextureName = "_Mask";
    private const string m_BumpTextureName = "_BumpMap";

    void Update ()
    {
        //Main
        if (m_ScrollMainTexture)
        {
            SetTextureOffset( m_MainTextureName, m_MainTextureHorizontalSpeed, m_MainTextureVerticalSpeed );
        }
        if (m_ScrollMaskTexture)
        {
            SetTextureOffset( m_MaskTextureName, m_MaskTextureHorizontalSpeed, m_MaskTextureVerticalSpeed );
        }
        if (m_ScrollBumpTexture)
        {
            SetTextureOffset( m_BumpTextureName, m_BumpTextureHorizontalSpeed, m_BumpTextureVerticalSpeed );
        }
	}

	/// <summary>
	/// Offsets come from total elapsed time rather than summed per-frame steps, so changing a speed
	/// at runtime jumps the texture to a new position.
	/// </summary>
	private void SetTextureOffset(string textureName, float horizontalSpeed, float verticalSpeed)
	{
		float offsetY = Time.time * verticalSpeed;
		float offsetX = Time.time * horizontalSpeed;
		this.GetComponent<Renderer>().material.SetTextureOffset( textureName, new Vector2( offsetX, offsetY ) );
	}
}
