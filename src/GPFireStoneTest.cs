/*
 * A drag with the left mouse button casts a falling fireball. The press point A is the impact
 * spot, and the release only sets the roll-out direction, with end point B fixed 300 units from A.
 * CastGodPower spawns the progress prefab above A and tweens it down. OnGodPowerHit then spawns
 * the hit effect, shakes the camera and tweens the fireball on to B, after which OnGodPowerEnd
 * schedules DisableProgressEffect. m_ProgressEffect doubles as the busy flag, and the shake fields
 * are shared between Update and the callbacks.
 */
using UnityEngine;

public class GPFireStoneTest : MonoBehaviour {

    private const int m_SkillGUID = 9000400;
    private const float m_KernelRadius = 40.0f;
    private const float m_KernelOffset = 300.0f;

    private bool m_DoingDamage;

    private Vector3 m_TargetPosA;
    private Vector3 m_TargetPosB;

    private GameObject m_ProgressEffect;
    private GameObject m_FlameEffect;
    private GameObject m_KernelEffect;
    private GameObject m_HitEffect;

    private float m_ShakeDecay = 0.005f;
    private float m_ShakeMaxIntensity = 4.0f;
    private float m_ShakeIntensity;
    private Vector3 m_CameraOriginPosition;

    // Use this for initialization
    void Start () {
        // Intensity at the maximum means no manual shake is running; CastGodPower drops it to 0 to
        // start one.
        m_ShakeIntensity = m_ShakeMaxIntensity;
    }

    // Update is called once per frame
    void Update () {

        // Destroyed Unity objects compare equal to null, so input is accepted again once
        // DisableProgressEffect has destroyed the previous effect.
        if (m_ProgressEffect == null && Input.GetMouseButtonDown(0))
        {
            m_TargetPosA = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // z = (y − 10000) × 0.00001 − 0.2 ties depth to height; y = 1000 gives −0.09 − 0.2 =
            // −0.29.
            m_TargetPosA.z = (m_TargetPosA.y - 10000.0f) * 0.00001f - 0.2f;

        }

        if (m_ProgressEffect == null && Input.GetMouseButtonUp(0))
        {
            m_TargetPosB = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            m_TargetPosB.z = (m_TargetPosB.y - 10000.0f) * 0.00001f - 0.2f;

            Vector3 direction = m_TargetPosB - m_TargetPosA;
            direction.Normalize();
            // Only the drag direction survives: a release 50 units right of A puts B 300 units
            // right of A. A release exactly on A normalizes to a zero vector, so B equals A.
            m_TargetPosB = m_TargetPosA + (direction * m_KernelOffset);

            CastGodPower();
        }

        if (m_ShakeIntensity < m_ShakeMaxIntensity)
        {
            // While ramping, the camera jitters around the position saved at cast time. The jitter
            // grows by 0.005 per frame from 0 until it reaches 4 or OnGodPowerHit resets it.
            Camera.main.gameObject.transform.position = m_CameraOriginPosition + Random.insideUnitSphere * m_ShakeIntensity;
            m_ShakeIntensity += m_ShakeDecay;
        }
    }

    void CastGodPower()
    {
        m_ProgressEffect = (GameObject)Instantiate(Resources.Load("Prefabs/GodPower/GPFireStoneProgressEffect") as GameObject);
        m_FlameEffect = m_ProgressEffect.transform.Find("Flame").gameObject;
        m_KernelEffect = m_ProgressEffect.transform.Find("Kernel").gameObject;
        // The start side depends on the angle WelriNia.AngleBetweenPoints reports for A and B.
        // Within ±90 the fireball comes in from the up-left tilted 45°; otherwise it comes from
        // the up-right tilted −45°.
        if (Mathf.Abs(WelriNia.AngleBetweenPoints(m_TargetPosA, m_TargetPosB)) <= 90.0f)
        {
            m_ProgressEffect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 45.0f);
            m_ProgressEffect.transform.position = new Vector3(m_TargetPosA.x - 900.0f, m_TargetPosA.y + 1000.0f, m_TargetPosA.z);
        }
        else
        {
            m_ProgressEffect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -45.0f);
            m_ProgressEffect.transform.position = new Vector3(m_TargetPosA.x + 900.0f, m_TargetPosA.y + 1000.0f, m_TargetPosA.z);
        }

        // The start offset is about 1345 units (900 across, 1000 up), so at speed 1500 the fall
        // lasts roughly 0.9 s before OnGodPowerHit runs on this object.
        iTween.MoveTo(m_ProgressEffect, iTween.Hash("position", m_TargetPosA, "speed", 1500, "easetype", iTween.EaseType.easeInCubic, "oncomplete", "OnGodPowerHit", "oncompletetarget", this.gameObject));

        m_CameraOriginPosition = Camera.main.gameObject.transform.position;
        m_ShakeIntensity = 0.0f;
    }

    void OnGodPowerHit()
    {
        Camera.main.gameObject.transform.position = m_CameraOriginPosition;
        // Restoring the saved position and the maximum intensity ends the manual jitter before
        // iTween's own shake starts below.
        m_ShakeIntensity = m_ShakeMaxIntensity;
        m_FlameEffect.SetActive(false);
        m_ProgressEffect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        m_KernelEffect.GetComponent<tk2dSprite>().SetSprite("FIREBALL_TEST05");

        m_HitEffect = (GameObject)Instantiate(Resources.Load("Prefabs/GodPower/GPFireStoneHitEffect") as GameObject);
        m_HitEffect.transform.position = new Vector3(m_TargetPosA.x, m_TargetPosA.y - 10.0f, m_TargetPosA.z - 0.1f);

        iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("amount", new Vector3(15.0f, 15.0f, 15.0f), "time", 1.2f));
        // Each cast creates its own progress effect, which is destroyed 0.5 s after the roll-out
        // ends; no new cast starts before then. The hit effect is never destroyed here.
        iTween.MoveTo(m_ProgressEffect, iTween.Hash("position", m_TargetPosB, "speed", 200, "easetype", iTween.EaseType.easeInOutQuint, "oncomplete", "OnGodPowerEnd", "oncompletetarget", this.gameObject));
    }

    void OnGodPowerEnd()
    {
        //How long your particle effect can last extra
        Invoke("DisableProgressEffect", 0.5f);
    }

    void DisableProgressEffect()
    {
        m_ProgressEffect.SetActive(false);
        Object.Destroy(m_ProgressEffect);
    }
}
