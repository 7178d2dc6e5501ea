/*
 * Turns a 16-frame tower sprite toward m_Target and fires at it. Every 0.5 s AngleBetweenTarget
 * picks the target frame and a direction. UpdateRotate steps one frame per interval until it
 * reaches that frame. FireProjectile then spawns a projectile and plays a three-leg iTween recoil.
 */
using UnityEngine;
using DG.Tweening;

public class TowerTest : MonoBehaviour
{
    public GameObject m_Target;
    public GameObject m_ProjectilePrefab;

    private int m_TargetAngle;
    private int m_CurrentAngle;
    private int m_OldAngle;
    private int m_RotateDir;
    private float m_RotateInterval;

    [SerializeField]
    public float m_RotateSpeed = 1f; //回轉速度

    private GameObject m_FirePoint;
    private Vector3 m_TowerShockPointA; //Shock基準點
    private Vector3 m_TowerShockPointB; //Shock基準點
    private Vector3 m_TowerShockPointC; //Shock基準點
    public void Start()
    {
        m_CurrentAngle = 0;
        gameObject.GetComponent<tk2dSpriteAnimator>().SetFrame(m_CurrentAngle);

        // A speed of 1 gives 0.125 s per frame step, and larger values turn slower.
        m_RotateInterval = m_RotateSpeed / 8;

        m_FirePoint = transform.Find("FirePoint").gameObject;

        InvokeRepeating("AngleBetweenTarget", 0.5f, 0.5f);
    }

    private int AngleBetweenTarget()
    {
        // Each recheck restarts rotation from the current frame toward the newest target.
        CancelInvoke("UpdateRotate");

        //算出目標與中心點到X軸之間的角度
        float angle = (Mathf.Atan2((m_Target.transform.position.y - gameObject.transform.position.y), (m_Target.transform.position.x - gameObject.transform.position.x)) * 180 / Mathf.PI);

        // Frames run clockwise from up. For example, 90° gives 0, 45° gives 2, 0° gives 4, −45°
        // gives 6, −90° gives 8 and 135° gives 14.
        if (angle > 0 && angle <= 90)
        { 
            m_TargetAngle = Mathf.Abs ((int)(angle / 22.5f) - 4);
        }
        else if(angle > -90 && angle <= 0)
        {
            m_TargetAngle = (int)(Mathf.Abs(angle) / 22.5f) + 4;

        }
        else if (angle > -180 && angle <= -90)
        {
            m_TargetAngle = (int)(Mathf.Abs(angle) / 22.5f) + 4;
        }
        else if (angle > 90 && angle <= 180)
        {
            m_TargetAngle = (20) - ((int)(angle / 22.5f));
        }

        // Angles just past 90° give 20 − 4 = 16, which wraps to frame 0.
        if (m_TargetAngle >= 16)
        {
            m_TargetAngle = 0;
        }

        m_OldAngle = m_CurrentAngle;

        // When the tower already faces the target, no rotation starts. Since firing is scheduled
        // only from UpdateRotate, no shot follows.
        if (m_OldAngle == m_TargetAngle)
        {

            return m_TargetAngle;
        }

        // A gap above 8 frames is shorter the other way around. For example, going from 1 to 14
        // has a gap of 13, so the tower turns −1 through 0 and 15, taking 3 steps.
        if (Mathf.Abs(m_TargetAngle - m_OldAngle) > 8)
        {
            if (m_TargetAngle - m_OldAngle < 0)
            {
                m_RotateDir = 1;
            }
            else
            {
                m_RotateDir = -1;
            }
        }
        else
        {
            if (m_TargetAngle - m_OldAngle < 0)
            {
                m_RotateDir = -1;
            }
            else
            {
                m_RotateDir = 1;
            }
        }
        InvokeRepeating("UpdateRotate", m_RotateInterval, m_RotateInterval);

        return m_TargetAngle;
    }

    private void UpdateRotate()
    {
        m_CurrentAngle += m_RotateDir;

        // Going back from 0 gives 15.
        if(m_CurrentAngle == -1)
        {
            m_CurrentAngle = 15;
        }
        else if(m_CurrentAngle == 16)
        {
            m_CurrentAngle = 0;
        }
        gameObject.GetComponent<tk2dSpriteAnimator>().SetFrame(m_CurrentAngle);

        // Reaching the target stops turning and fires 0.5 s later.
        if(m_CurrentAngle == m_TargetAngle)
        {
            CancelInvoke("UpdateRotate");
            Invoke("FireProjectile", 0.5f);
        }
    }

    private void FireProjectile()
    {
        GameObject projectile = Instantiate(m_ProjectilePrefab) as GameObject;
        projectile.SetActive(true);
        // The projectile is parented to the tower, so it moves with the recoil.
        projectile.transform.parent = this.transform;
        projectile.transform.position = m_FirePoint.transform.position;
        projectile.GetComponent<ProjectileTest>().Fire(m_Target);

        // A negative distance moves away from the target. The tower goes 5 units back, then to 7.5
        // units toward the target, then back to its start.
        m_TowerShockPointA = Vector3.MoveTowards(gameObject.transform.position, m_Target.transform.position, -5f);
        m_TowerShockPointB = Vector3.MoveTowards(gameObject.transform.position, m_Target.transform.position, 7.5f);
        m_TowerShockPointC = gameObject.transform.position;

        // iTween calls the onComplete method on this object by name, which chains ToShockPointB
        // and then ToShockPointC.
        iTween.MoveTo(gameObject, iTween.Hash(
            "position", m_TowerShockPointA,
            "time", 0.05,
            "easeType", iTween.EaseType.linear,
            "onComplete", "ToShockPointB"
       ));
    }

    private void ToShockPointB()
    {
        iTween.MoveTo(gameObject, iTween.Hash(
            "position", m_TowerShockPointB,
            "time", 0.1,
            "easeType", iTween.EaseType.linear,
            "onComplete", "ToShockPointC"
       ));
    }
    private void ToShockPointC()
    {
        iTween.MoveTo(gameObject, iTween.Hash(
            "position", m_TowerShockPointC,
            "time", 0.05,
            "easeType", iTween.EaseType.linear
       ));
    }
}
