/*
 * Lets the player drag a circular indicator with the left mouse button and, on release, sends a
 * healing angel effect to each listed target that lies inside it. Start creates and hides the
 * indicator once. Update shows it on press, makes it follow the cursor while the button is held,
 * and calls CastGodPower on release. CastGodPower tests the targets against the indicator's 2D
 * collider and spawns the effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class GPAngelHealTest : MonoBehaviour {

    private const int m_SkillGUID = 9001500;
    private S_Skill_Tmp m_SkillTemplete;

    public List<GameObject> m_Targets;
    private List<GameObject> m_CastTargets;
    private int m_RepeatCounter;
    private GameObject m_RadiusIndicator;
    private GameObject m_TouchEffect;

    // Use this for initialization
    void Start () {
        // Reused across casts; CastGodPower clears it first so only the targets hit by the current
        // release remain.
        m_CastTargets = new List<GameObject>();

        m_RadiusIndicator = Singleton<PrefabManager>.instance.Instantiate("Prefabs/GodPower/GPRadiusIndicator");
        m_RadiusIndicator.transform.parent = this.gameObject.transform;
        m_RadiusIndicator.name = "GodPowerRadiusIndicator";
        m_RadiusIndicator.SetActive(false);
        m_RadiusIndicator.transform.localScale = new Vector3(0.75f, 0.75f, 1.0f);
    }

    // Update is called once per frame
    void Update () {

        if (Input.GetMouseButtonDown(0))
        {
            //on mouse down
            m_RadiusIndicator.SetActive(true);
            // The press frame only shows the indicator. It first moves to the cursor on the next
            // held frame, because the else-if chain skips the hold branch while GetMouseButtonDown
            // is true.
            m_RadiusIndicator.GetComponent<Renderer>().enabled = true;
        }
        else if (Input.GetMouseButton(0))
        {
            //on mouse hold
            Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mouseWorldPos.z = -50.0f;
            m_RadiusIndicator.transform.position = mouseWorldPos;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            //on mouse up
            CastGodPower();
        }
    }

    void CastGodPower()
    {
        m_CastTargets.Clear();

        foreach (GameObject target in m_Targets)
        {
            Vector2 targetPos = new Vector3(target.transform.position.x, target.transform.position.y);
            // The test point is 55 units above the target's pivot. The Vector3 is narrowed to a
            // Vector2, so z plays no part in the overlap check.
            targetPos.y += 55.0f;
            if (m_RadiusIndicator.GetComponent<Collider2D>().OverlapPoint(targetPos))
            {
                m_CastTargets.Add(target);
            }
        }

        foreach (GameObject target in m_CastTargets)
        {
            GameObject backupEffect = (GameObject)Instantiate(Resources.Load("Prefabs/GodPower/GPAngelHeal_Angel") as GameObject);
            backupEffect.transform.parent = target.transform;
            backupEffect.transform.localPosition = new Vector3(0.0f, target.GetComponent<tk2dSprite>().GetBounds().size.y + 55.0f + 10.0f, -10.0f);
            backupEffect.GetComponent<GPAngelHeal_Angel>().Target = target;
            backupEffect.GetComponent<GPAngelHeal_Angel>().YOffset = 125.0f;
            // The angel is placed under the target, above its sprite height plus 65, then lifted
            // 800 in world space so that BeginEnterMove starts it well above its resting spot.
            backupEffect.transform.position = new Vector3(backupEffect.transform.position.x, backupEffect.transform.position.y + 800.0f, backupEffect.transform.position.z);
            backupEffect.GetComponent<GPAngelHeal_Angel>().BeginEnterMove();
        }

        m_TouchEffect = (GameObject)Instantiate(Resources.Load("Prefabs/GodPower/GPAngelHealTouchEffect") as GameObject);
        m_TouchEffect.transform.parent = this.gameObject.transform;
        m_TouchEffect.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        // Depth follows height: z = (y − 10000) × 0.00001 − 0.3, so y = 0 puts the effect at z =
        // −0.4 and y = 500 puts it at −0.395.
        m_TouchEffect.transform.position = new Vector3(m_RadiusIndicator.transform.position.x, m_RadiusIndicator.transform.position.y, (m_RadiusIndicator.transform.position.y - 10000.0f) * 0.00001f - 0.2f - 0.1f);
        // Only the renderer is turned off; the indicator object stays active, and the next press
        // turns the renderer back on.
        m_RadiusIndicator.GetComponent<Renderer>().enabled = false;
    }
}
