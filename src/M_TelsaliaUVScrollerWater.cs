/*
 * Scrolls the main, height and foam textures of this object's material, each at its own per-axis
 * speed, by setting their offsets every frame to elapsed time multiplied by speed.
 */
using UnityEngine;

public class M_TelsaliaUVScrollerWater : MonoBehaviour
{
    public float mainTexScrollSpeedX = 0.1f;
    public float mainTexScrollSpeedY = 0.1f;
    public float heightTexScrollSpeedX = 0.1f;
    public float heightTexScrollSpeedY = 0.1f;
    public float foamTexScrollSpeedX = 0.1f;
    public float foamTexScrollSpeedY = 0.1f;

    void Update()
    {
        float time = Time.time;

        float mainTexOffsetX = time * mainTexScrollSpeedX;
        float mainTexOffsetY = time * mainTexScrollSpeedY;
        float heightTexOffsetX = time * heightTexScrollSpeedX;
        float heightTexOffsetY = time * heightTexScrollSpeedY;
        float foamTexOffsetX = time * foamTexScrollSpeedX;
        float foamTexOffsetY = time * foamTexScrollSpeedY;

        // Renderer.material gives this renderer its own material instance, so other objects
        // sharing the material do not scroll.
        Material mat = this.GetComponent<Renderer>().material;
        mat.SetTextureOffset("_MainTex", new Vector2(mainTexOffsetX, mainTexOffsetY));
        mat.SetTextureOffset("_HeightTex", new Vector2(heightTexOffsetX, heightTexOffsetY));
        mat.SetTextureOffset("_FoamTex", new Vector2(foamTexOffsetX, foamTexOffsetY));
    }
}
