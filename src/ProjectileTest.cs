/*
 * Flies a projectile from its own position to a point 68 units above a target. Fire starts a
 * linear MoveTo on the root and two MoveBy tweens that raise and lower ObjectForOffset to form the
 * arc. When IsNeedRotate is set, it also starts a rotation tween on ObjectForRotate. When the
 * MoveTo completes, HitTarget destroys the object.
 */
using UnityEngine;

public enum ENUM_PROJECTILE_PATH
{
    ENUM_PROJECTILE_PATH_STRAIGHT = 0,
    ENUM_PROJECTILE_PATH_PARABOLA_LOW = 1,
    ENUM_PROJECTILE_PATH_PARABOLA_MEDIUM = 2,
    ENUM_PROJECTILE_PATH_PARABOLA_HIGH = 3,
};

public class ProjectileTest : MonoBehaviour {

    public ENUM_PROJECTILE_PATH Path;

    public GameObject ProjectileObj;
    public GameObject ObjectForOffset;
    public GameObject ObjectForRotate;
    public bool IsNeedRotate;

    public float Speed = 5.0f;

    private GameObject m_Target;
    private float m_FlyTime = 1.0f;
    private float m_FlyHeight;

    public void Fire(GameObject target)
    {
        m_Target = target;

        Vector3 targetPos = m_Target.transform.position;
        targetPos.y += 68.0f;

        float flyDistance = Vector3.Distance(targetPos, transform.position);

        //fly time = fly distance / (speed * 48 pixels per meter)
        m_FlyTime = flyDistance / (Speed * 48.0f);

        switch (Path) {
        case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_STRAIGHT:
            m_FlyHeight = 0.0f;
            break;
        case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_PARABOLA_LOW:
            m_FlyHeight = 50.0f;
            break;
        case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_PARABOLA_MEDIUM:
            m_FlyHeight = 100.0f;
            break;
        case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_PARABOLA_HIGH:
            m_FlyHeight = 200.0f;
            break;
        default:
            m_FlyHeight = 100.0f;
            break;
        }
        // Arc height scales with distance relative to 600 units: PARABOLA_MEDIUM over 300 units
        // gives 100 × 0.5 = 50.
        m_FlyHeight = (flyDistance / 600.0f) * m_FlyHeight;

        if (IsNeedRotate)
        {
            Vector3 posMid = Vector3.Lerp(targetPos, transform.position, 0.5f);
            posMid.y += m_FlyHeight;
            float deltaX = Mathf.Abs(targetPos.x - transform.position.x);
            float deltaY = deltaX * 0.1f;
            float inAngle = Mathf.Atan2(posMid.y - gameObject.transform.position.y, posMid.x - gameObject.transform.position.x) * 180.0f / Mathf.PI;
            // Angles are in degrees. For start (0,0), target (600,0) and height 100, the apex is
            // (300,100) and inAngle ≈ 18.4. With deltaY 60, outAngle = atan2(−160, 300) ≈ −28.1.
            float outAngle = Mathf.Atan2(targetPos.y - (posMid.y + deltaY), targetPos.x - posMid.x) * 180.0f / Mathf.PI;
            ObjectForRotate.transform.localEulerAngles = new Vector3(ObjectForRotate.transform.localEulerAngles.x, ObjectForRotate.transform.localEulerAngles.y, inAngle);
            iTween.RotateTo(ObjectForRotate, iTween.Hash("z", outAngle, "time", m_FlyTime, "easeType", iTween.EaseType.easeInSine));
        }

        iTween.MoveBy(ObjectForOffset, iTween.Hash("y", m_FlyHeight, "time", m_FlyTime * 0.6f, "easeType", iTween.EaseType.easeOutQuad));
        // The rise and the fall move by equal and opposite amounts over 60% then 40% of the flight
        // time, so the offset is back at its start as the root arrives.
        iTween.MoveBy(ObjectForOffset, iTween.Hash("y", -m_FlyHeight, "time", m_FlyTime * 0.4f, "delay", (m_FlyTime * 0.6f), "easeType", iTween.EaseType.easeInCubic));

        iTween.MoveTo(gameObject, iTween.Hash("position", targetPos, "time", m_FlyTime, "easeType", iTween.EaseType.linear, "onComplete", "HitTarget"));
    }

    private void HitTarget()
    {
        CleanUp();
    }

    private void CleanUp()
    {
        Object.Destroy(this.gameObject);
    }
}
