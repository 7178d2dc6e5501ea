/*
 * Performs the same drag-to-cast fireball as GPFireStoneTest, but drives scene objects assigned in
 * the Inspector. progressEffect and flameEffect are reactivated on each cast, and progressEffect
 * is deactivated, not destroyed, when the roll-out ends. Update has no busy check, so every press
 * and release records A and B and calls CastGodPower.
 */
using UnityEngine;

public class GodPower1Test : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}

    private Vector3 m_TargetPosA;
    private Vector3 m_TargetPosB;

    public GameObject progressEffect;
    public GameObject flameEffect;
    public GameObject kernelEffect;

    public GameObject hitEffectRefObj;

    private float m_ShakeDecay = 0.005f;
    /// <summary>
    /// Starting at 4, the threshold tested in Update, keeps the camera still until CastGodPower
    /// sets the intensity to 0.
    /// </summary>
    private float m_ShakeIntensity = 4.0f;
    private Vector3 m_CameraOriginPosition;

    // Update is called once per frame
    void Update () {

        if ( Input.GetMouseButtonDown(0))
        {
            m_TargetPosA = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Uses the same depth rule as GPFireStoneTest but offset by −0.1: y = 0 gives −0.1 −
            // 0.1 = −0.2.
            m_TargetPosA.z = (m_TargetPosA.y - 10000.0f) * 0.00001f - 0.1f;

        }

        if (Input.GetMouseButtonUp(0))
        {
            m_TargetPosB = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            m_TargetPosB.z = (m_TargetPosB.y - 10000.0f) * 0.00001f - 0.1f;

            Vector3 direction = m_TargetPosB - m_TargetPosA;
            direction.Normalize();
            // B is placed 300 units from A along the drag direction; only the direction of the
            // release matters.
            m_TargetPosB = m_TargetPosA + (direction * 300.0f);

            CastGodPower();
        }

        if (m_ShakeIntensity < 4.0f)
        {
            Camera.main.gameObject.transform.position = m_CameraOriginPosition + Random.insideUnitSphere * m_ShakeIntensity;
            m_ShakeIntensity += m_ShakeDecay;
        }
    }
    
    void CastGodPower()
    {
        progressEffect.SetActive(true);
        flameEffect.SetActive(true);
        if (Mathf.Abs(WelriNia.AngleBetweenPoints(m_TargetPosA, m_TargetPosB)) <= 90.0f)
        {
            progressEffect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 45.0f);
            progressEffect.transform.position = new Vector3(m_TargetPosA.x - 900.0f, m_TargetPosA.y + 1000.0f, m_TargetPosA.z);
        }
        else
        {
            progressEffect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -45.0f);
            progressEffect.transform.position = new Vector3(m_TargetPosA.x + 900.0f, m_TargetPosA.y + 1000.0f, m_TargetPosA.z);
        }

        iTween.MoveTo(progressEffect, iTween.Hash("position", m_TargetPosA, "speed", 1500, "easetype", iTween.EaseType.easeInCubic, "oncomplete", "OnGodPowerHit", "oncompletetarget", this.gameObject));

        m_CameraOriginPosition = Camera.main.gameObject.transform.position;
        m_ShakeIntensity = 0.0f;
    }

    void OnGodPowerHit()
    {
        Camera.main.gameObject.transform.position = m_CameraOriginPosition;
        m_ShakeIntensity = 4.0f;
        flameEffect.SetActive(false);
        progressEffect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        kernelEffect.GetComponent<tk2dSprite>().SetSprite("FIREBALL_TEST05");

        // hitEffectRefObj serves as a template: each hit clones it, activates the clone and puts
        // it 10 units below A with z lowered by 0.1.
        GameObject hitEffectObj = Instantiate(hitEffectRefObj);
        hitEffectObj.SetActive(true);
        hitEffectObj.transform.position = new Vector3(m_TargetPosA.x, m_TargetPosA.y - 10.0f, m_TargetPosA.z - 0.1f);

        // At speed 200 the 300-unit roll-out takes about 1.5 s, after which OnGodPowerEnd hides
        // progressEffect so it can be reused.
        iTween.MoveTo(progressEffect, iTween.Hash("position", m_TargetPosB, "speed", 200, "easetype", iTween.EaseType.easeInOutQuint, "oncomplete", "OnGodPowerEnd", "oncompletetarget", this.gameObject));
        iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("amount", new Vector3(15.0f, 15.0f, 15.0f), "time", 1.2f));
    }

    void OnGodPowerEnd()
    {
        progressEffect.SetActive(false);
    }
}
