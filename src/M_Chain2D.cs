/*
 * Turns a list of 2D points into a ribbon mesh of fixed Width in the XZ plane, with each point's y
 * mapped to world z. Init copies the points into sections and calls CreateTrail. CreateTrail gives
 * each point a normal, places two vertices half a width to either side, spreads U from 0 to 1
 * along the chain and stitches consecutive pairs into quads. Update does nothing, so the mesh
 * changes only when Init is called again.
 */
using System.Collections.Generic;
using UnityEngine;

public class M_Chain2D : MonoBehaviour
{
    public float Width = 1.0f;

    /// <summary>
    /// Point and normal for each chain node, refilled on every Init.
    /// </summary>
    List<TrailSection> m_Sections = new List<TrailSection>();
    float m_NowTimer = 0;

    void Start()
    {
        if (this.GetComponent<MeshFilter>() == null)
        {
            this.transform.gameObject.AddComponent<MeshFilter>();
        }
    }

    public class TrailSection
    {
        public Vector2 Point;
        public Vector2 Normal;
    }

    /// <summary>
    /// With fewer than two points, Init logs a warning and returns after the sections are cleared,
    /// and no new mesh is built.
    /// </summary>
    public void Init(List<Vector2> Points)
    {
        // Repeats Start's check because Init may be called before Start has run.
        if (this.GetComponent<MeshFilter>() == null)
        {
            this.transform.gameObject.AddComponent<MeshFilter>();
        }

        m_Sections.Clear();
        int _pointCount = Points.Count;

        if(_pointCount <= 1)
        {
            Debug.LogWarning("M_ChainEffect.Init 給序的初始節點不足");
            return;
        }

        for (int pointIndex = 0; pointIndex < _pointCount; pointIndex++)
        {
            Vector2 _v2p = Points[pointIndex];
            TrailSection _newTrailSection = new TrailSection();
            _newTrailSection.Point = new Vector2(_v2p.x, _v2p.y);
            m_Sections.Add(_newTrailSection);
        }

        this.CreateTrail();
    }

    void Update()
    {      
    }


    void CreateTrail()
    {
        int _sectionCount = m_Sections.Count;
        if (_sectionCount < 2)
        {
            return;
        }

        // 計算每個節點的法線
        for (int SectionIndex = 0; SectionIndex < _sectionCount - 1; SectionIndex++)
        {
            Vector2 CurPoint = m_Sections[SectionIndex].Point;
            Vector2 _diff = m_Sections[SectionIndex + 1].Point - CurPoint;
            // Rotating the segment direction 90 degrees counterclockwise gives its left-hand
            // normal; for example, direction (1,0) yields (0,1).
            Vector3 nec = new Vector2(-_diff.y, _diff.x);   //反向垂直
            nec.Normalize();
            if (SectionIndex == 0)
            {
                m_Sections[SectionIndex].Normal = nec;
            }
            else
            {
                // Interior nodes average the previous node's normal with the outgoing segment's
                // normal to smooth the bend. The result is not renormalized, so its length drops
                // below 1 where the direction turns.
                Vector2 _cur_normal = Vector2.Lerp(m_Sections[SectionIndex - 1].Normal, nec, 0.5f);
                m_Sections[SectionIndex].Normal = _cur_normal;
            }
            if (SectionIndex == _sectionCount - 2)
            {
                // The last node has no outgoing segment, so it reuses the final segment's normal.
                m_Sections[_sectionCount - 1].Normal = nec;
            }
        }

        Vector3[] newVertices = new Vector3[m_Sections.Count * 2];
        Color[] newColor = new Color[m_Sections.Count * 2];
        Vector2[] newUV = new Vector2[m_Sections.Count * 2];
        // U step for each node: 5 nodes give 0.25, so U runs 0, 0.25, 0.5, 0.75, 1. V is 0 on the
        // minus-normal side and 1 on the plus side.
        float total = 1.0f / (_sectionCount - 1);
        float _halfWidth = this.Width / 2;
        for (int SectionIndex = 0; SectionIndex < _sectionCount; SectionIndex++)
        {
            TrailSection _curSection = m_Sections[SectionIndex];

            Vector2 _p1 = _curSection.Point + (_curSection.Normal * -_halfWidth);
            newVertices[SectionIndex * 2] = new Vector3(_p1.x, 0, _p1.y);
            Vector2 _p2 = _curSection.Point + (_curSection.Normal * _halfWidth);
            newVertices[SectionIndex * 2 + 1] = new Vector3(_p2.x, 0, _p2.y);

            float uvIndex = SectionIndex * total;    //Uv取0~1
            newUV[SectionIndex * 2] = new Vector2(uvIndex, 0);
            newUV[SectionIndex * 2 + 1] = new Vector2(uvIndex, 1);
            newColor[SectionIndex * 2] = Color.white;
            newColor[SectionIndex * 2 + 1] = Color.white;
        }
        // Each of the n-1 gaps between nodes becomes two triangles built from vertices 2i to 2i+3.
        int[] newTriangles = new int[(m_Sections.Count - 1) * 2 * 3];
        for (int Triangle_Index = 0; Triangle_Index < newTriangles.Length / 6; Triangle_Index++)
        {
            newTriangles[Triangle_Index * 6] = Triangle_Index * 2;
            newTriangles[Triangle_Index * 6 + 1] = Triangle_Index * 2 + 1;
            newTriangles[Triangle_Index * 6 + 2] = Triangle_Index * 2 + 2;
            newTriangles[Triangle_Index * 6 + 3] = Triangle_Index * 2 + 2;
            newTriangles[Triangle_Index * 6 + 4] = Triangle_Index * 2 + 1;
            newTriangles[Triangle_Index * 6 + 5] = Triangle_Index * 2 + 3;
        }

        Mesh mesh = this.GetComponent<MeshFilter>().mesh;
        // Clearing before the new arrays are assigned lets a mesh with fewer vertices replace the
        // old one without the old triangles indexing past the new vertex array.
        mesh.Clear();
        mesh.vertices = newVertices;
        mesh.colors = newColor;
        mesh.uv = newUV;
        mesh.triangles = newTriangles;
        
        mesh.RecalculateNormals();
    }
}
