/*
 * Draws one jagged bolt with a LineRenderer, adding one jittered vertex at a time through Invoke,
 * from its own position toward a point 55 above the target. When drawing ends it reports to its
 * ElectronicAttack and destroys itself destroy seconds later. Chain bolts report through
 * OnChainStep, main bolts through OnBoltEnd.
 */
using UnityEngine;

public class ElectronicBolt : MonoBehaviour {

    private LineRenderer m_LineRenderer;

    private GameObject m_Target;

    private int m_Counter = 1;
    private Vector3 m_TargetPosition;
    private float m_Distance;
    private int m_Fragments;
    private float m_Interval;
    private int m_FragmentsPercent;

    public float delay = 0f;
    public float segmentLength = 10f;
    public float speed = 0.1f;
    public float deviation = 5f;
    public float percent = 100f;
    public float destroy;

    public float targetOffset;

    private S_Skill_Tmp m_Skill;

    private ElectronicAttack m_Parent;

    private bool m_Chain;

    void Start() {
        m_LineRenderer = GetComponent<LineRenderer>();
        m_LineRenderer.SetVertexCount(1);
        m_LineRenderer.SetPosition(0, transform.position);
    }

    public void Fire(ElectronicAttack parent, GameObject target, S_Skill_Tmp skill, bool chain = false) {
        m_Parent = parent;
        m_Target = target;
        m_Skill = skill;
        m_Chain = chain;

        Invoke("FirstStep", delay);
    }

    private void FirstStep() {
        // With no target the bolt skips drawing and reports at once, since m_FragmentsPercent is
        // still 0.
        if (m_Target == null) {
            Step();
            return;
        }
        m_TargetPosition = m_Target.transform.position;
        m_TargetPosition.y += 55;
        m_TargetPosition.x += Random.Range(-targetOffset, targetOffset);
        m_TargetPosition.y += Random.Range(-targetOffset, targetOffset);

        m_Distance = Vector3.Distance(transform.position, m_TargetPosition);
        // Example: distance 200, segmentLength 10 and percent 100 give 20 fragments, all drawn,
        // one every 0.1/20 = 0.005 seconds. A distance shorter than one segment draws nothing, and
        // the bolt ends at once.
        m_Fragments = (int)(m_Distance / segmentLength);
        m_FragmentsPercent = (int)(m_Fragments * (percent / 100f));
        m_Interval = speed / m_Fragments;

        Step();
    }

    private void Step() {
        if (m_Counter <= m_FragmentsPercent) {
            m_LineRenderer.SetVertexCount(m_Counter + 1);
            // Points are placed as a fraction of the full fragment count, so a percent under 100
            // stops the bolt short of the target. Vertex 0 is the start point set in Start.
            Vector3 pos = Mathf.Lerp(0f, m_Distance, (float)m_Counter / (float)m_Fragments) * Vector3.Normalize(m_TargetPosition - transform.position) + transform.position;
            pos.x += Random.Range(-deviation, deviation);
            pos.y += Random.Range(-deviation, deviation);
            m_LineRenderer.SetPosition(m_Counter, pos);
            m_Counter++;

            Invoke("Step", m_Interval);
        } else {
            if (m_Chain) {
                m_Parent.OnChainStep();
            }else {
                m_Parent.OnBoltEnd();
            }

            Invoke("Destroy", destroy);
        }
    }

    private void Destroy() {
        Destroy(gameObject);
    }
}
