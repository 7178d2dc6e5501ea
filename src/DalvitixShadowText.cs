/*
 * Draws a drop shadow behind a TextMesh by keeping one hidden child TextMesh per offset in
 * fontPositions and copying the base text's settings onto each copy. Start collects the TextMesh
 * components under this object, including inactive ones, and creates the copies only when fewer
 * than two are found. It then calls UpdateFont to sync the copies. The array keeps the base text
 * at index 0 and the copies after it in fontPositions order, and both UpdateFont and OnDestroy
 * rely on that layout.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(TextMesh))]
public class DalvitixShadowText : MonoBehaviour
{
    public Color outlineColor = Color.black;
    [Range(0.1f, 2f)]
    public float size = 0.5f;

    /// <summary>
    /// Each entry is a local offset that is multiplied by size, and one copy is generated per
    /// entry.
    /// </summary>
    protected static Vector3[] fontPositions = new Vector3[]
    {
        new Vector3(2, -2, 0), // Right Bottom
    };

    /// <summary>
    /// Index 0 is the base text, and index i+1 is the copy for fontPositions[i].
    /// </summary>
    protected TextMesh[] textMeshes;

    void Start()
    {
        textMeshes = transform.GetComponentsInChildren<TextMesh>(true);

        // RequireComponent keeps a TextMesh on this object, so index 0 exists. Fewer than two
        // entries means no copies have been made yet.
        if (textMeshes.Length < 2)
        {
            textMeshes = GenerateTextMeshes(textMeshes[0]);
        }

        UpdateFont();
    }

    [ContextMenu("Destroy")]
    void OnDestroy()
    {
        if (textMeshes != null)
        {
            // The loop starts at 1 so that only the generated copies are destroyed and the base
            // text is kept. DestroyImmediate is used because it also works in edit mode.
            for (int i = 1; i < textMeshes.Length; ++i)
            {
                DestroyImmediate(textMeshes[i].gameObject);
            }
        }
    }

    protected static TextMesh[] GenerateTextMeshes(TextMesh baseTextMesh)
    {
        List<TextMesh> result = new List<TextMesh>();
        result.Add(baseTextMesh);

        for(int i = 0; i < fontPositions.Length; ++i)
        {
            // The copy is hidden from the hierarchy, parented to the base text and put on the GUI
            // layer. It has a tiny z offset so it does not share a plane with the base text.
            var go = new GameObject(baseTextMesh.name + " copy font")
            {
                hideFlags = HideFlags.HideInHierarchy,
                transform =
                {
                    parent = baseTextMesh.transform,
                    localScale = new Vector3(1, 1, 1),
                    localPosition = new Vector3(0, 0, 0.0001f)
                },
                layer = LayerMask.NameToLayer("GUI")
            };

            var meshRenderer = go.AddComponent<MeshRenderer>();
            meshRenderer.castShadows = false;
            meshRenderer.receiveShadows = false;

            TextMesh textMesh = go.AddComponent<TextMesh>();

            // Reusing the base's shared material makes the copy render with the same font texture.
            textMesh.GetComponent<Renderer>().material = baseTextMesh.GetComponent<Renderer>().sharedMaterial;

            textMesh.font = baseTextMesh.font;

            result.Add(textMesh);
        }

        return result.ToArray();
    }

    internal static void UpdateFont(TextMesh baseTextMesh, TextMesh newTextMesh)
    {
        newTextMesh.font = baseTextMesh.font;
        // The text passes through WelriNia.RemoveHTMLCode, while every other property below is
        // copied as is.
        newTextMesh.text = WelriNia.RemoveHTMLCode(baseTextMesh.text, 0);
        newTextMesh.alignment = baseTextMesh.alignment;
        newTextMesh.anchor = baseTextMesh.anchor;
        newTextMesh.characterSize = baseTextMesh.characterSize;
        newTextMesh.fontSize = baseTextMesh.fontSize;
        newTextMesh.fontStyle = baseTextMesh.fontStyle;
        newTextMesh.richText = baseTextMesh.richText;
        newTextMesh.tabSize = baseTextMesh.tabSize;
        newTextMesh.lineSpacing = baseTextMesh.lineSpacing;
        newTextMesh.offsetZ = baseTextMesh.offsetZ;
    }

    public void UpdateFont()
    {
        // The lazy lookup lets callers such as DalvitixTextDBStr call this before Start has run.
        if (textMeshes == null)
        {
            textMeshes = transform.GetComponentsInChildren<TextMesh>(true);
        }

        if (textMeshes == null)
        {
            return;
        }

        // This assumes the array holds fontPositions.Length + 1 entries.
        if (textMeshes.Length > 1)
        {
            for (int i = 0; i < fontPositions.Length; ++i)
            {
                var tm = textMeshes[i + 1];

                UpdateFont(textMeshes[0], tm);

                tm.color = outlineColor;
                // For example, with size 0.5 the offset (2,-2) puts the copy at (1,-1,0.0001). The
                // color and offset are reapplied on every call.
                tm.transform.localPosition = new Vector3(fontPositions[i].x * size, fontPositions[i].y * size, 0.0001f);
            }
        }
    }
}
