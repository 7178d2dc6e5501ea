/*
 * Builds a flat rectangle mesh in the XZ plane from X_Size and Z_Size, and rebuilds it whenever
 * either size changes at runtime. Start makes sure a MeshFilter exists before the first build.
 * CreateBox records the sizes it used so that Update can notice edits.
 */
using UnityEngine;

public class M_Box2D : MonoBehaviour {

    public float X_Size = 1;
    public float Z_Size = 1;
    /// <summary>
    /// Any other value leaves all four vertices at the origin.
    /// </summary>
    public int AnchorPos = 1;//錨點座標:0 = 中間, 1 = 底部

    /// <summary>
    /// Sizes used by the last build; Update compares the public sizes against these to trigger a
    /// rebuild.
    /// </summary>
    float InitX_Size;
    float InitZ_Size;

    void Start()
    {
        if ( this.GetComponent<MeshFilter>() == null)
        {
            this.transform.gameObject.AddComponent<MeshFilter>();
        }
        CreateBox();
    }

    void CreateBox()
    {
        InitX_Size = X_Size;
        InitZ_Size = Z_Size;
        // Vertices alternate between the near and far edge, left side first, and the strip
        // triangulation below relies on that order.
        Vector3[] newVertices = new Vector3[4];
        if (AnchorPos == 0)
        {
            newVertices[0] = new Vector3(-X_Size / 2, 0, -Z_Size / 2);
            newVertices[1] = new Vector3(-X_Size / 2, 0, Z_Size / 2);
            newVertices[2] = new Vector3(X_Size / 2, 0, -Z_Size / 2);
            newVertices[3] = new Vector3(X_Size / 2, 0, Z_Size / 2);
        }
        else if (AnchorPos == 1)
        {
            // With a bottom anchor the near edge sits on the origin and the box extends Z_Size
            // forward; for example, X_Size 2 and Z_Size 1 give x from -1 to 1 and z from 0 to 1.
            newVertices[0] = new Vector3(-X_Size / 2, 0, 0);
            newVertices[1] = new Vector3(-X_Size / 2, 0, Z_Size);
            newVertices[2] = new Vector3(X_Size / 2, 0, 0);
            newVertices[3] = new Vector3(X_Size / 2, 0, Z_Size);
        }
       
        Vector2[] newUV = new Vector2[4];
        newUV[0] = new Vector2(0, 0);
        newUV[1] = new Vector2(0, 1);
        newUV[2] = new Vector2(1, 0);
        newUV[3] = new Vector2(1, 1);
        Color[] newColor = new Color[4];
        newColor[0] = new Color(1, 1, 1);
        newColor[1] = new Color(1, 1, 1);
        newColor[2] = new Color(1, 1, 1);
        newColor[3] = new Color(1, 1, 1);

        // Four vertices give (4-2)*3 = 6 indices, so the loop runs once and emits triangles 0-1-2
        // and 2-1-3, which cover the quad.
        int _Legal_Triangle_Index = (newVertices.Length - 2) * 3;
        int[] newTriangles = new int[_Legal_Triangle_Index];
        for (int Triangle_Index = 0; Triangle_Index < _Legal_Triangle_Index / 6; Triangle_Index++)
        {
            newTriangles[Triangle_Index * 6] = Triangle_Index * 2;
            newTriangles[Triangle_Index * 6 + 1] = Triangle_Index * 2 + 1;
            newTriangles[Triangle_Index * 6 + 2] = Triangle_Index * 2 + 2;
            newTriangles[Triangle_Index * 6 + 3] = Triangle_Index * 2 + 2;
            newTriangles[Triangle_Index * 6 + 4] = Triangle_Index * 2 + 1;
            newTriangles[Triangle_Index * 6 + 5] = Triangle_Index * 2 + 3;
        }

        Mesh mesh = this.GetComponent<MeshFilter>().mesh;
        mesh.vertices = newVertices;
        mesh.uv = newUV;
        mesh.colors = newColor;
        mesh.triangles = newTriangles;

        mesh.RecalculateNormals();
    }

    // Update is called once per frame
    void Update()
    {
        if (X_Size != this.InitX_Size || Z_Size != this.InitZ_Size)
        {
            this.GetComponent<MeshFilter>().mesh.Clear();
            CreateBox();
        }
    }
}
