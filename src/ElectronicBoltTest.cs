using UnityEngine;

public class ElectronicBoltTest : MonoBehaviour {

    private LineRenderer m_LineRenderer;
    private Vector3 m_TargetPosition;
    private float m_Distance;
    //How long should one segment be
    public float segmentLength = 10f;
    //How fast will the Lightning come from Origin to End Position
    public float speed = 0.1f;
    //Set this value to markup how far from the main line segemnts can be drawn
    public float deviation = 5f;
    //Percentage of the line that will be drawn
    public float percent = 100f;

    //Local Variables that will be used by the script:
    private int m_Fragments;
    private float m_Interval;
    private int m_Counter = 1;
    private int m_FragmentsPercent;
    public float delay;
    public float destroy;
    public float targetOffset;
    public Transform target;

    // Use this for initialization
    void Start()
    {
        //Setting up the Local Variables:
        m_LineRenderer = GetComponent<LineRenderer>();
        m_LineRenderer.SetVertexCount(1);
        m_LineRenderer.SetPosition(0, transform.position);
        // The end point is raised 55 units, then jittered by up to targetOffset on both axes.
        m_TargetPosition = target.position;
        m_TargetPosition.y += 55.0f;
        m_TargetPosition.x += Random.Range(-targetOffset, targetOffset);
        m_TargetPosition.y += Random.Range(-targetOffset, targetOffset);
        m_Distance = Vector3.Distance(transform.position, m_TargetPosition);
        // Whole segments only: for example, a distance of 95 with a length of 10 gives 9
        // fragments. Percent limits how many of them are drawn, for example 50 gives 4.
        m_Fragments = (int)(m_Distance / segmentLength);
        m_FragmentsPercent = (int)(m_Fragments * (percent / 100));
        // speed is the total draw time spread over all fragments, so a longer bolt steps faster.
        m_Interval = speed / m_Fragments;
        Invoke("Step", delay);
    }

    //Lerping the Line Renderer
    void Step()
    {
        if (m_Counter <= m_FragmentsPercent)
        {
            m_LineRenderer.SetVertexCount(m_Counter + 1);
            //Find a point on the Line to Render
            Vector3 v3 = (Mathf.Lerp(0, m_Distance, (float)m_Counter / (float)m_Fragments) * Vector3.Normalize(m_TargetPosition - transform.position)) + transform.position;
            //Add some deviation to the point on the line
            v3.x += Random.Range(-deviation, deviation);
            v3.y += Random.Range(-deviation, deviation);
            m_LineRenderer.SetPosition(m_Counter, v3);
            m_Counter++;
            Invoke("Step", m_Interval);
        }
        else
        {
            // Once the last vertex is placed, the bolt stays for destroy seconds.
            Invoke("Destroy", destroy);
        }
    }

    void Destroy()
    {
        Object.Destroy(this.gameObject);
    }
}
