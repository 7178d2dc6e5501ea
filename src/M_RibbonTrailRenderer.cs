/*
 * Draws a camera-facing ribbon behind this object by sampling its position every frame into a list
 * of timed points and turning those points into a triangle strip on a separate, unparented mesh
 * object. Start and OnEnable create that object and OnDisable destroys it, so the ribbon exists
 * only while the component is enabled. Update appends a point, drifts every point downward, drops
 * points older than m_LifeTime and rebuilds the mesh only when the ends have moved enough on
 * screen or enough time has passed.
 */
using UnityEngine;
using System.Collections;
public class M_RibbonTrailRenderer : MonoBehaviour
{
    /// <summary>
    /// Seconds a point survives; also the divisor for the age fraction that drives width and fade.
    /// </summary>
    public float m_LifeTime = 1.0f;
    public float m_StartWidth = 1.0f;
    public float m_EndWidth = 1.0f;
    /// <summary>
    /// World units subtracted from each point's y every frame, not scaled by frame time, so drift
    /// speed depends on frame rate.
    /// </summary>
    public float m_DownSpeed = 0.2f;
    public Material m_Material;
    public bool m_IsFade = false;
    private GameObject m_Ribbon = null;
    private int m_MovePixelsForRebuild = 6;
    private float m_MaxRebuildTime = 0.1f;
    private ArrayList m_Points = new ArrayList();
    private Vector3 m_LastCameraPosition1;
    private Vector3 m_LastCameraPosition2;
    private float m_LastRebuildTime = 0.0f;
    public class Point
    {
        public float timeCreated = 0;
        public Vector3 position;
    };

    void Start()
    {
        // OnEnable also calls Start, and Unity calls Start after the first OnEnable, so this guard
        // stops a second ribbon object being created.
        if (m_Ribbon != null)
        {
            return;
        }
        // The ribbon sits at the world origin with identity rotation, unit scale and no parent, so
        // its mesh vertices can be written directly in world coordinates.
        m_Ribbon = new GameObject("Trail");
        m_Ribbon.transform.parent = null;
        m_Ribbon.transform.position = Vector3.zero;
        m_Ribbon.transform.rotation = Quaternion.identity;
        m_Ribbon.transform.localScale = Vector3.one;
        m_Ribbon.AddComponent(typeof(MeshFilter));
        m_Ribbon.AddComponent(typeof(MeshRenderer));
        m_Ribbon.GetComponent<Renderer>().material = m_Material;
    }
    void OnEnable()
    {
        Start();
    }
    void OnDisable()
    {
        Destroy(m_Ribbon);
        m_Ribbon = null;
    }
    void Update()
    {
        bool needRebuild = false;
        {//Add new point per frame
            Point point = new Point();
            point.position = transform.position;
            point.timeCreated = Time.time;
            m_Points.Add(point);
        }
        //do move point
        foreach (Point p in m_Points)
        {
            p.position = new Vector3(p.position.x, p.position.y - m_DownSpeed, p.position.z);
        }
        //The same position with last frame
        if (m_Points.Count > 1)
        {
            Vector3 cameraPosition1 = Camera.main.WorldToScreenPoint(((Point)m_Points[0]).position);
            m_LastCameraPosition1.z = 0.0f;
            Vector3 cameraPosition2 = Camera.main.WorldToScreenPoint(((Point)m_Points[m_Points.Count - 1]).position);
            m_LastCameraPosition2.z = 0.0f;
            // Rebuild if the oldest and newest points moved more than m_MovePixelsForRebuild
            // screen pixels in total, e.g. 4 + 3 = 7 > 6, or if more than m_MaxRebuildTime seconds
            // passed since the last rebuild.
            if ((m_LastCameraPosition1 - cameraPosition1).magnitude + (m_LastCameraPosition2 - cameraPosition2).magnitude > m_MovePixelsForRebuild ||
                (Time.time - m_LastRebuildTime > m_MaxRebuildTime))
            {
                needRebuild = true;
                m_LastCameraPosition1 = cameraPosition1;
                m_LastCameraPosition2 = cameraPosition2;
            }
        }
        else
        {
            needRebuild = true;
        }
        if (needRebuild)
        {
            m_LastRebuildTime = Time.time;
            ArrayList removeItems = new ArrayList();
            int index = 0;
            foreach (Point p in m_Points)
            {
                // Expired points are collected first and removed afterwards because an ArrayList
                // cannot be changed while foreach walks it.
                if (Time.time - p.timeCreated > m_LifeTime)
                {
                    removeItems.Add(p);
                }
                index++;
            }
            foreach (Point p in removeItems)
            {
                m_Points.Remove(p);
            }
            removeItems.Clear();
            if (m_Points.Count > 1)
            {
                // Two vertices per point and six triangle indices per segment between neighbours;
                // e.g. 5 points give 10 vertices and 24 indices.
                Vector3[] newVertices = new Vector3[m_Points.Count * 2];
                Vector2[] newUV = new Vector2[m_Points.Count * 2];
                int[] newTriangles = new int[(m_Points.Count - 1) * 6];
                Color[] newColors = new Color[m_Points.Count * 2];
                index = 0;

                for (int i = m_Points.Count - 1; i >= 0; i--)
                {
                    Point point = (Point)m_Points[i];
                    float alive = (Time.time - point.timeCreated) / m_LifeTime;
                    Color color = Color.white;
                    if (m_IsFade)
                    {
                        color = Color.Lerp(Color.white, Color.clear, alive);
                    }

                    float size = 1.0f;
                    float t = alive;
                    // Age fraction is clamped to 0..1 before picking the width; with lifetime 1,
                    // widths 1 and 0, a point 0.25 s old gets width 0.75.
                    float tp = Mathf.InverseLerp(0, 1, t);
                    size = Mathf.Lerp(m_StartWidth, m_EndWidth, tp);
                    Vector3 forwardDir = Vector3.zero;
                    // Forward always points from the older point toward the newer one: the newest
                    // point uses its older neighbour, the rest use the newer one.
                    if (index == 0)
                    {
                        forwardDir = (point.position - ((Point)m_Points[i - 1]).position);
                    }
                    else
                    {
                        forwardDir = ((Point)m_Points[i + 1]).position - point.position;
                    }
                    Vector3 cameraDir = Camera.main.transform.position - point.position;
                    // The cross product is perpendicular to both the trail and the view direction,
                    // so the strip turns to face the camera.
                    Vector3 right = Vector3.Cross(forwardDir, cameraDir).normalized;
                    newVertices[index * 2] = point.position + right * (size * 0.5f);       //right
                    newVertices[index * 2 + 1] = point.position + -right * (size * 0.5f);   //left
                    newColors[index * 2] = newColors[index * 2 + 1] = color;
                    // The loop runs newest to oldest, so u goes from 0 at the newest point to 1 at
                    // the oldest; v is 1 on the right edge, 0 on the left.
                    float u_ = (float)index / (float)(m_Points.Count - 1);
                    newUV[index * 2] = new Vector2(u_, 1);      //right
                    newUV[index * 2 + 1] = new Vector2(u_, 0);  //left
                    if (index > 0)
                    {
                        // Each segment joins the previous vertex pair to this one; for index 1 the
                        // triangles are 0,1,2 and 3,2,1.
                        newTriangles[(index - 1) * 6 + 0] = index * 2 - 2;
                        newTriangles[(index - 1) * 6 + 1] = index * 2 - 1;
                        newTriangles[(index - 1) * 6 + 2] = index * 2;

                        newTriangles[(index - 1) * 6 + 3] = index * 2 + 1;
                        newTriangles[(index - 1) * 6 + 4] = index * 2;
                        newTriangles[(index - 1) * 6 + 5] = index * 2 - 1;
                    }
                    index++;
                }
                Mesh mesh = (m_Ribbon.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
                // Clearing first drops the old triangles, which could otherwise index past the end
                // of a shorter new vertex array.
                mesh.Clear();
                mesh.vertices = newVertices;
                mesh.colors = newColors;
                mesh.uv = newUV;
                mesh.triangles = newTriangles;
            }
        }
    }
}
