/*
 * Moves an icon in two DOTween stages and then destroys it. Init first tweens the icon to a point
 * picked by the animate type over m_Step1Duration. Step2 then flies it at m_Speed to
 * m_Destination. When m_NeedUpdate is set, UpdateTween re-aims the flight on a timer so a moving
 * destination is followed. OnMoveComplete raises OnComplete once with BoolAttrib and IntAttrib and
 * then destroys the object.
 */
using DG.Tweening;
using System;
using UnityEngine;
using Robot;

public class ResourceIconAnimator : MonoBehaviour {
    Transform m_Destination;
    bool m_NeedUpdate = false;
    ENUM_ResourceIconAnimateType m_AnimateType;

    /// <summary>
    /// Both tween completion and UpdateTween's distance check call OnMoveComplete, so this flag
    /// stops OnComplete from firing twice.
    /// </summary>
    bool m_IsCompleted = false;

    public float m_Step1Duration = 0.5f;
    /// <summary>
    /// Because of SetSpeedBased, this value acts as a speed, not a duration.
    /// </summary>
    float m_Speed = 1000f;
    Ease m_Ease;

    bool m_BoolAttrib = false;
    public bool BoolAttrib
    {
        set { m_BoolAttrib = value; }
        get { return m_BoolAttrib; }
    }

    int m_IntAttrib = 0;
    public int IntAttrib
    {
        set { m_IntAttrib = value; }
        get { return m_IntAttrib; }
    }

    public event Action<bool, int> OnComplete;
	ENUM_GameMode m_GameMode;
	// Use this for initialization
	public void Init (Transform destination, float speed, bool needUpdate, ENUM_ResourceIconAnimateType animateType, Action<bool, int> completeAction, bool easeBack)
	{
		m_Destination = destination;
		m_Speed = speed;
		m_NeedUpdate = needUpdate;
		m_AnimateType = animateType;
		// Plain assignment replaces any earlier subscribers.
		OnComplete = completeAction;
		m_IsCompleted = false;
		if (easeBack)
			m_Ease = Ease.InBack;
		else
			m_Ease = Ease.InOutSine;
		m_GameMode = Project2App.instance.mapManager.GameMode;


		Vector3 targetPos;
		// Random.Range with ints excludes the maximum. The default case moves x by -50..49 and
		// raises y by 40..79. Type_2 moves x and y by -100..99. Type_3 stays in place, so stage
		// one is only a pause.
		switch (m_AnimateType)
		{
			case ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_2:
				targetPos = new Vector3(transform.position.x + UnityEngine.Random.Range(-100, 100), transform.position.y + UnityEngine.Random.Range(-100, 100), transform.position.z);
                break;
			case ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_3:
				targetPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
                break;
			case ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1:
			default:
				targetPos = new Vector3(transform.position.x + UnityEngine.Random.Range(-50, 50), transform.position.y + UnityEngine.Random.Range(-20, 20) + 60, transform.position.z);
                break;
        }

		transform.DOMove(targetPos, m_Step1Duration, true).SetEase(Ease.OutCubic).OnComplete(Step2);
    }

	void Step2()
	{
		Vector3 desPos;
		// On the GUI layer, the destination is used directly with z fixed at -951. Otherwise its
		// GUI-camera screen point is mapped into main-camera world space, so the icon lands where
		// the destination appears on screen.
		if (gameObject.layer == LayerMask.NameToLayer("GUI"))
		{
			desPos = m_Destination.position;
			desPos.z = -951;
		}
		else
		{
			Vector3 temp =  Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().WorldToScreenPoint(m_Destination.position);
			desPos = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenToWorldPoint(temp);
		}

		transform.DOMove(desPos, m_Speed, true).SetEase(m_Ease).SetSpeedBased().OnComplete(OnMoveComplete);
		if (m_NeedUpdate)
		{
			// Re-aiming starts after 0.5 s and repeats every 0.2 s.
			InvokeRepeating("UpdateTween", 0.5f, 0.2f);
		}
	}

	private void UpdateTween()
	{
		Vector3 desPos;
		if (gameObject.layer == LayerMask.NameToLayer("GUI"))
		{
			desPos = m_Destination.position;
			desPos.z = -951;
		}
		else
		{
			Vector3 temp = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().WorldToScreenPoint(m_Destination.position);
			desPos = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenToWorldPoint(temp);
		}

		// Within 10 units, the move finishes early instead of starting a new tween.
		if (Vector3.Distance(transform.position, desPos) < 10)
		{
			OnMoveComplete();
			return;
		}

		// The running tween is killed so that only the re-aimed one completes.
		transform.DOKill();
		transform.DOMove(desPos, m_Speed, true).SetEase(Ease.OutSine).SetSpeedBased().OnComplete(OnMoveComplete);
	}

	void OnMoveComplete()
	{
		// Polling stops before the callback so that UpdateTween cannot run again.
		CancelInvoke("UpdateTween");
		if (OnComplete != null && !m_IsCompleted)
		{
			OnComplete(m_BoolAttrib, m_IntAttrib);
			m_IsCompleted = true;
		}

		// The object is destroyed even when no listener is set.
		Destroy(gameObject);
	}
}
