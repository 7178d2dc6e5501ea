/*
 * Builds a curved band mesh in the XZ plane. The band is an arc MoonWidth wide, centred on radius
 * Radius and spanning Degree around +Z, then shifted by -Radius so the middle of the arc sits near
 * the origin. CreateMoon uses the same seven angles as the fan, takes inner and outer rim points
 * at Radius minus and plus half of MoonWidth, interleaves them and stitches the pairs into a strip
 * of quads with U running along the arc. Update rebuilds when Degree or Radius change.
 */
using UnityEngine;
using System.Collections.Generic;

public class M_Moon2D : MonoBehaviour
{
    public float Degree = 45;
    public float Radius = 1;
    public float MoonWidth = 0.2f;

    float InitDegree;
    float InitRadius;
    void Start()
    {
        if (this.GetComponent<MeshFilter>() == null)
        {
            this.transform.gameObject.AddComponent<MeshFilter>();
        }
        CreateMoon();
    }

    void Update()
    {
        if (Degree != this.InitDegree || Radius != this.InitRadius)
        {
            this.GetComponent<MeshFilter>().mesh.Clear();
            CreateMoon();
        }
    }

    void CreateMoon()
    {
        InitDegree = Degree;
        InitRadius = Radius;

        List<float> Degrees = new List<float>();
        float _halfDegree = Degree / 2;
        // The angles match the fan's: with Degree 45 they run from 112.5 down to 67.5 in
        // 7.5-degree steps.
        float _singleSppliyDegree = _halfDegree / 3;
        for (int Degreesindex = 0; Degreesindex < 3; Degreesindex++)
        {
            Degrees.Add(90 + (_halfDegree - _singleSppliyDegree * Degreesindex));
        }
        for (int Degreesindex = 0; Degreesindex <= 3; Degreesindex++)
        {
            Degrees.Add(90 - (_singleSppliyDegree * Degreesindex));
        }
        List<Vector2> XYs = new List<Vector2>();
        List<Vector2> InScaleXYs = new List<Vector2>();
        // Inner rim at Radius - MoonWidth/2 and outer rim at Radius + MoonWidth/2; Radius 1 and
        // MoonWidth 0.2 give radii 0.9 and 1.1.
        this.GetXY_InCycleWithAngle(Degrees, Radius - MoonWidth / 2, XYs);
        this.GetXY_InCycleWithAngle(Degrees, Radius + MoonWidth / 2, InScaleXYs);

        int VectCount = XYs.Count;
        // If the counts differ, the method logs a warning and returns before building anything.
        if (VectCount != InScaleXYs.Count)
        {
            Debug.LogWarning("CreateMoon時所產生的內外圈頂點數不一致");
            return;
        }
        List<Vector2> Vectors = new List<Vector2>();
        for (int VectIndex = 0; VectIndex < VectCount; VectIndex++)
        {
            // Subtracting Radius moves the middle of the arc at 90 degrees down to the origin;
            // with the example radii, the middle inner and outer points land at y = -0.1 and 0.1.
            XYs[VectIndex] = new Vector2(XYs[VectIndex].x, XYs[VectIndex].y - Radius);
            InScaleXYs[VectIndex] = new Vector2(InScaleXYs[VectIndex].x, InScaleXYs[VectIndex].y - Radius);
            // Inner and outer points alternate, so for angle i vertex 2i is inner and 2i+1 is
            // outer, which is the layout the strip triangulation expects.
            Vectors.Add(XYs[VectIndex]);
            Vectors.Add(InScaleXYs[VectIndex]);
        }

        VectCount = Vectors.Count;
        Vector3[] newVertices = new Vector3[VectCount];
        Color[] newColor = new Color[VectCount];
        Vector2[] newUV = new Vector2[VectCount];
        // Seven vertex pairs give a U step of 1/6, so U runs from 0 to 1 across the arc; V is 0 on
        // the inner rim and 1 on the outer rim.
        float total = 1.0f / (VectCount / 2 - 1);   //計算垂直UV的長度(0~1之間)
        for (int CountIndex = 0; CountIndex < VectCount / 2; CountIndex++)
        {
            newVertices[CountIndex * 2] = new Vector3(Vectors[CountIndex * 2].x, 0, Vectors[CountIndex * 2].y);
            newVertices[CountIndex * 2 + 1] = new Vector3(Vectors[CountIndex * 2 + 1].x, 0, Vectors[CountIndex * 2 + 1].y);
            float UV_Index = CountIndex * total;
            newUV[CountIndex * 2] = new Vector2(UV_Index, 0);
            newUV[CountIndex * 2 + 1] = new Vector2(UV_Index, 1);
            newColor[CountIndex * 2] = new Color(1, 1, 1);
            newColor[CountIndex * 2 + 1] = new Color(1, 1, 1);
        }

        // 14 vertices give (14-2)*3 = 36 indices, so the loop emits six quads, each as triangles
        // 2i,2i+1,2i+2 and 2i+2,2i+1,2i+3.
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
        mesh.colors = newColor;
        mesh.uv = newUV;
        mesh.triangles = newTriangles;

        mesh.RecalculateNormals();
    }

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
