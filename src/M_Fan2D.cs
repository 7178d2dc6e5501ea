/*
 * Builds a flat pie-slice mesh in the XZ plane that spans Degree around the +Z axis with radius
 * Radius, and rebuilds it when either value changes. CreateFan lays seven rim angles across the
 * slice, converts them to points and fans six triangles out from a centre vertex at the origin.
 * InitDegree and InitRadius record the last build for Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class M_Fan2D : MonoBehaviour
{
    public float Degree = 45;
    public float Radius = 1;

    float InitDegree;
    float InitRadius;

    void Start()
    {
        if (this.GetComponent<MeshFilter>() == null)
        {
            this.transform.gameObject.AddComponent<MeshFilter>();
        }
        CreateFan();
    }

    void Update()
    {
        if(Degree != this.InitDegree || Radius != this.InitRadius)
        {
            this.GetComponent<MeshFilter>().mesh.Clear();
            CreateFan();
        }
    }

    void CreateFan()
    {
        InitDegree = Degree;
        InitRadius = Radius;

        List<float> Degrees = new List<float>();
        float _halfDegree = Degree / 2;
        // The half-angle is split into three steps, which gives seven rim angles from 90+half down
        // to 90-half; Degree 45 gives 112.5, 105, 97.5, 90, 82.5, 75 and 67.5.
        float _singleSppliyDegree = _halfDegree / 3;
        for (int Degreesindex = 0; Degreesindex < 3; Degreesindex++)
        {
            Degrees.Add(90 + (_halfDegree - _singleSppliyDegree * Degreesindex));
        }
        for (int Degreesindex = 0; Degreesindex <= 3; Degreesindex++)
        {
            Degrees.Add(90 - (_singleSppliyDegree * Degreesindex));
        }
        List<Vector2> Vectors = new List<Vector2>();
        this.GetXY_InCycleWithAngle(Degrees, Radius, Vectors);

        // Vertex 0 is the centre, and vertices 1 to 7 are the rim points in order of decreasing
        // angle.
        Vector3[] newVertices = new Vector3[Vectors.Count + 1];
        Vector2[] newUV = new Vector2[Vectors.Count + 1];
        Color[] newColor = new Color[Vectors.Count + 1];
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

        // Seven rim points give six triangles 0-(i+1)-(i+2). There is no closing triangle, so the
        // slice stays open between its two edges.
        int _Legal_Triangle_Index = (Degrees.Count - 1) * 3;
        int[] newTriangles = new int[_Legal_Triangle_Index];
        for (int Triangle_Index = 0; Triangle_Index < _Legal_Triangle_Index / 3; Triangle_Index++)
        {
            newTriangles[Triangle_Index * 3] = 0;
            newTriangles[Triangle_Index * 3 + 1] = Triangle_Index + 1;
            newTriangles[Triangle_Index * 3 + 2] = Triangle_Index + 2;
        }

        Mesh mesh = this.GetComponent<MeshFilter>().mesh;
        mesh.vertices = newVertices;
        mesh.uv = newUV;
        mesh.colors = newColor;
        mesh.triangles = newTriangles;

        mesh.RecalculateNormals();
    }

    /// <summary>
    /// Converts polar to Cartesian like the disc component, one point per angle in input order.
    /// </summary>
    void GetXY_InCycleWithAngle(List<float> Degrees, float raduis, List<Vector2> Vectors)
    {
        int Count = Degrees.Count;
        for (int i = 0; i < Count; i++)
        {
            Vector2 Vector = Vector2.zero;
            GetXY_InCycleWithAngle(Degrees[i], raduis, ref Vector.x, ref Vector.y);
            Vectors.Add(Vector);
        }
    }

    void GetXY_InCycleWithAngle(float Degree, float raduis, ref float X, ref float Y)
    {
        float radian = Degree * Mathf.Deg2Rad;
        X = raduis * Mathf.Cos(radian);
        Y = raduis * Mathf.Sin(radian);
    }
}
