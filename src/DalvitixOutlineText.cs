using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps an outline around this TextMesh as hidden child copies, tinted outlineColor and offset
/// in eight directions by fontPositions scaled by size; runs in the editor too.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(TextMesh))]
public class DalvitixOutlineText : MonoBehaviour
{
    public Color outlineColor = Color.black;
    [Range(0.1f, 2f)]
    public float size = 0.5f;

    protected static Vector3[] fontPositions = new Vector3[]
    {
        new Vector3(-2, 2, 0), new Vector3(0, 2, 0), new Vector3(2, 2, 0),
        new Vector3(-2, 0, 0), new Vector3(2, 0, 0),
        new Vector3(-2, -2, 0), new Vector3(0, -2, 0), new Vector3(2, -2, 0),
    };

    protected TextMesh[] textMeshes;

    void Start()
    {
        resetFont();
    }

    void OnDestroy()
    {
        DestroyCopies();
    }

    void DestroyCopies()
    {
        if (textMeshes == null)
        {
            return;
        }
        // Index 0 is this object's own TextMesh and is kept.
        for (int i = 1; i < textMeshes.Length; ++i)
        {
            if (textMeshes[i] != null)
            {
                DestroyImmediate(textMeshes[i].gameObject);
            }
        }
        textMeshes = null;
    }

    /// <summary>
    /// Builds the copies again from the base TextMesh, then lays them out.
    /// </summary>
    public void resetFont()
    {
        DestroyCopies();
        TextMesh baseTextMesh = GetComponent<TextMesh>();
        if (baseTextMesh == null)
        {
            return;
        }
        List<TextMesh> result = new List<TextMesh>();
        result.Add(baseTextMesh);
        for (int i = 0; i < fontPositions.Length; ++i)
        {
            var go = new GameObject(baseTextMesh.name + " outline font");
            go.hideFlags = HideFlags.HideInHierarchy;
            go.layer = gameObject.layer;
            go.transform.parent = baseTextMesh.transform;
            go.transform.localScale = Vector3.one;
            // Just behind the base text, so the base draws on top.
            go.transform.localPosition = new Vector3(0, 0, 0.0001f);
            TextMesh textMesh = go.AddComponent<TextMesh>();
            textMesh.font = baseTextMesh.font;
            result.Add(textMesh);
        }
        textMeshes = result.ToArray();
        UpdateFont();
    }

    /// <summary>
    /// Copies the base text and its layout into every outline copy; call it after the text changes.
    /// </summary>
    public void UpdateFont()
    {
        if (textMeshes == null)
        {
            textMeshes = transform.GetComponentsInChildren<TextMesh>(true);
        }
        if (textMeshes == null || textMeshes.Length < fontPositions.Length + 1)
        {
            return;
        }
        TextMesh baseTextMesh = textMeshes[0];
        for (int i = 0; i < fontPositions.Length; ++i)
        {
            TextMesh tm = textMeshes[i + 1];
            DalvitixShadowText.UpdateFont(baseTextMesh, tm);
            tm.color = outlineColor;
            tm.transform.localPosition = new Vector3(fontPositions[i].x * size, fontPositions[i].y * size, 0.0001f);
        }
    }
}
