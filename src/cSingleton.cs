using System.Collections;
using UnityEngine;

/// <summary>
/// Base of every window. Open and Close show and hide it; OpenEX and CloseEX do the same with a
/// scale transition, and OpenDone runs when the opening transition ends.
/// </summary>
public class cSingleton : MonoBehaviour
{
	/// <summary>
	/// Clicks closer together than this many seconds count as one.
	/// </summary>
	public static float m_BlockDoubleClickTime = 0.5f;

	private const float DEFAULT_SCALE_TIME = 0.2f;
	private bool m_HasHomePos = false;
	private Vector3 m_HomePos;
	private Vector3 m_HomeScale = Vector3.one;

	public virtual void Open()
	{
		gameObject.SetActive(true);
	}

	public virtual void Close()
	{
		gameObject.SetActive(false);
	}

	public virtual void OpenEX()
	{
		Open();
		PlayOpen(DEFAULT_SCALE_TIME);
	}

	public virtual void OpenEX(float scaleTime)
	{
		Open();
		PlayOpen(scaleTime);
	}

	public virtual void CloseEX()
	{
		if (!gameObject.activeInHierarchy)
		{
			Close();
			return;
		}
		StopAllCoroutines();
		StartCoroutine(ScaleTo(m_HomeScale, Vector3.zero, DEFAULT_SCALE_TIME, true));
	}

	public virtual void OpenDone()
	{
	}

	/// <summary>
	/// The device back button; a window that handles it returns true.
	/// </summary>
	public virtual bool OnDeviceReturnBtnPress()
	{
		return false;
	}

	/// <summary>
	/// Hangs the window under an anchor, keeping its local position, rotation and scale.
	/// </summary>
	public void SetParent(GameObject parent)
	{
		transform.SetParent(parent == null ? null : parent.transform, false);
	}

	/// <summary>
	/// The first call records where the window stands; later calls put it back there.
	/// </summary>
	protected void InitPos()
	{
		if (!m_HasHomePos)
		{
			m_HasHomePos = true;
			m_HomePos = transform.localPosition;
			m_HomeScale = transform.localScale;
			return;
		}
		transform.localPosition = m_HomePos;
	}

	void PlayOpen(float scaleTime)
	{
		if (!m_HasHomePos)
		{
			m_HomeScale = transform.localScale;
		}
		if (scaleTime <= 0f || !gameObject.activeInHierarchy)
		{
			transform.localScale = m_HomeScale;
			OpenDone();
			return;
		}
		StopAllCoroutines();
		StartCoroutine(ScaleTo(Vector3.zero, m_HomeScale, scaleTime, false));
	}

	IEnumerator ScaleTo(Vector3 from, Vector3 to, float time, bool closing)
	{
		float passed = 0f;
		while (passed < time)
		{
			transform.localScale = Vector3.Lerp(from, to, passed / time);
			yield return null;
			passed += Time.deltaTime;
		}
		if (closing)
		{
			Close();
			transform.localScale = from;
		}
		else
		{
			transform.localScale = to;
			OpenDone();
		}
	}
}
