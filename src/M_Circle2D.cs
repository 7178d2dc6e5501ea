/*
 * Builds a flat ten-segment disc of the given Radius in the XZ plane as a triangle fan around the
 * origin, and rebuilds it whenever Radius changes. CreateCircle computes the rim angles, turns
 * them into points with GetXY_InCycleWithAngle and fans triangles out from a centre vertex.
 * InitRadius holds the radius of the last build for Update to compare.
 */
using UnityEngine;
using System.Collections.Generic;

public class M_Circle2D : MonoBehaviour
{
    public float Radius = 1;

    float InitRadius;
    void Start()
    {
        if(this.GetComponent<MeshFilter>()==null)
        {
            this.transform.gameObject.AddComponent<MeshFilter>();
        }
        CreateCircle();
    }

    void Update()
    {
        if (Radius != this.InitRadius)
        {
            this.GetComponent<MeshFilter>().mesh.Clear();
            CreateCircle();
        }
    }

    void CreateCircle()
    {
        InitRadius = Radius;

        List<float> Degrees = new List<float>();
        int Fans_Count = 10;
        // 360 / 10 is integer division giving 36, so the rim angles are 0, -36, and so on down to
        // -324 degrees.
        float _SingleFans = 360 / Fans_Count;
        for (int FanIndex = 0; FanIndex < Fans_Count; FanIndex++)
        {
            Degrees.Add(-_SingleFans * FanIndex);
        }
        List<Vector2> Vectors = new List<Vector2>();
        this.GetXY_InCycleWithAngle(Degrees, this.Radius, Vectors);

        Vector3[] newVertices = new Vector3[Vectors.Count + 1];
        Vector2[] newUV = new Vector2[Vectors.Count + 1];
        Color[] newColor = new Color[Vectors.Count + 1];
        // Vertex 0 is the centre and rim vertices follow at indices 1 to 10; every UV is (0,0).
        newVertices[0] = Vector3.zero;
        newUV[0] = Vector2.zero;
        newColor[0] = new Color(1, 1, 1);
        int _v3Index = 1;
        foreach (Vector2 _cv2 in Vectors)
        {
            newVertices[_v3Index] = new Vector3(_cv2.x, 0, _cv2.y);
            newUV[_v3Index] = new Vector2(0, 0);
            newColor[_v3Index] = new Color(1, 1, 1);
            _v3Index++;
        }

        int _Legal_Triangle_Index = Fans_Count * 3;
        int[] newTriangles = new int[_Legal_Triangle_Index];
        for (int Triangle_Index = 0; Triangle_Index < _Legal_Triangle_Index / 3; Triangle_Index++)
        {
            // Each fan triangle joins the centre to rim vertices i+1 and i+2. The last one, i = 9,
            // wraps back to vertex 1 and gives triangle 0-10-1, which closes the disc.
            if (Triangle_Index < Fans_Count - 1)
            {
                newTriangles[Triangle_Index * 3] = 0;
                newTriangles[Triangle_Index * 3 + 1] = Triangle_Index + 1;
                newTriangles[Triangle_Index * 3 + 2] = Triangle_Index + 2;
            }
            else
            {
                newTriangles[Triangle_Index * 3] = 0;
                newTriangles[Triangle_Index * 3 + 1] = Triangle_Index + 1;
                newTriangles[Triangle_Index * 3 + 2] = 1;
            }
        }

        Mesh mesh = this.GetComponent<MeshFilter>().mesh;
        mesh.vertices = newVertices;
        mesh.uv = newUV;
        mesh.colors = newColor;
        mesh.triangles = newTriangles;

        mesh.RecalculateNormals();
    }

    /// <summary>
    /// Converts each angle into a point on a circle of the given radius and appends the points to
    /// Vectors in input order.
    /// </summary>
    void GetXY_InCycleWithAngle(List<float> Degrees, float raduis, List<Vector2> Vectors)
    {
        int Count = Degrees.Count;
        for (int i = 0; i < Count; i++)
        {
            Vector2 Vector = Vector2.zero;
            GetXY_InCycleWithAngle(Degrees[i], raduis, 
                ref Vector.x, ref Vector.y);
            Vectors.Add(Vector);
        }
    }

    void GetXY_InCycleWithAngle(float Degree, float raduis, 
    	ref float X, ref float Y)
    {
        // Uses the polar form; for example, 90 degrees with radius 2 gives about (0, 2).
        float radian = Degree * Mathf.Deg2Rad;
        X = raduis * Mathf.Cos(radian);
        Y = raduis * Mathf.Sin(radian);
    }
}
