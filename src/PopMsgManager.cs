/*
 * Queues message objects and shows one every m_ShowUpGapDuration seconds. A new message starts at
 * the local origin while earlier ones are pushed up, and each one fades in, fades out and is
 * destroyed on fixed timers. A repeating Invoke of ShowMsgObject drives the queue: AddMsgObject
 * starts it when it is not running, and DestoryCallback stops it once no shown message is left.
 * m_MsgObjectWaitList holds objects not yet shown, and m_MsgObjectList holds those on screen.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queues pop-up messages and shows them one after another
/// </summary>
public class PopMsgManager : MonoBehaviour
{
	public float m_ShowUpDuration = 3;
	public float m_ShowUpGapDuration = 0.5f;
	public float m_PushUpDuration = 0.2f;
	public float m_FadeDuration = 0.2f;
	public float m_PushUpY = 50;
	private List<GameObject> m_MsgObjectList;
	private List<GameObject> m_MsgObjectWaitList;

	protected virtual void Awake()
	{
		m_MsgObjectList = new List<GameObject>();
		m_MsgObjectWaitList = new List<GameObject>();
	}

	public void AddMsgObject(GameObject msgObject)
	{
		m_MsgObjectWaitList.Add(msgObject);
		// Waiting objects stay inactive until ShowMsgObject takes them.
		msgObject.SetActive(false);
		// The first message shows at once and the repeat then fires every gap. With the default
		// 0.5 seconds, three messages added together appear at 0, 0.5 and 1 second.
		if (!IsInvoking("ShowMsgObject"))
		{
			ShowMsgObject();
			InvokeRepeating("ShowMsgObject", m_ShowUpGapDuration, m_ShowUpGapDuration);
		}
	}

	private void ShowMsgObject()
	{
		if (m_MsgObjectWaitList.Count > 0)
		{
			// Older messages move up before the new one is added, so the new one stays at y 0.
			// With the defaults, three messages shown in turn end at y 100, 50 and 0 once their
			// moves finish.
			PushUpMsg();

			GameObject copyObject = m_MsgObjectWaitList[0];
			copyObject.SetActive(true);
			copyObject.transform.SetParent(this.gameObject.transform);
			copyObject.transform.localPosition = new Vector3(0, 0, -420);
			m_MsgObjectList.Add(copyObject);

			m_MsgObjectWaitList.RemoveAt(0);

			FadeIn(copyObject);
			// With the defaults the fade-out starts at 3 - 0.2 = 2.8 seconds, so it ends just as
			// the object is destroyed at 3 seconds.
			StartCoroutine(DoForCommon(FadeOut, copyObject, m_ShowUpDuration - m_FadeDuration));
			StartCoroutine(DoForCommon(DestoryCallback, copyObject, m_ShowUpDuration));

			Project2App.PlaySoundEffectOneShotByGUID(20201);
		}
	}

	private void FadeIn(GameObject msgObject)
	{
		// dotween to fadeIn
		tk2dBaseSprite[] spriteComponents = msgObject.transform.GetComponentsInChildren<tk2dBaseSprite>();
		for (int i = 0; i < spriteComponents.Length; i++)
		{
			tk2dBaseSprite tmpSprite = spriteComponents[i];
			Color tmpColor = tmpSprite.color;
			// The current alpha is kept as the target, so each part fades back to its own alpha
			// rather than to 1.
			Color finalColor = tmpSprite.color;
			// init state
			tmpColor.a = 0;
			tmpSprite.color = tmpColor;
			// tweening
			DOTween.ToAlpha(() => tmpSprite.color, x => tmpSprite.color = x, finalColor.a, m_FadeDuration);
		}
		TextMesh[] textMeshComponents = msgObject.transform.GetComponentsInChildren<TextMesh>();
		for (int k = 0; k < textMeshComponents.Length; k++)
		{
			TextMesh text = textMeshComponents[k];
			Color tmpColor = text.color;
			Color finalColor = text.color;
			// init state
			tmpColor.a = 0;
			text.color = tmpColor;
			// tweening
			DOTween.ToAlpha(() => text.color, x => text.color = x, finalColor.a, m_FadeDuration);
		}
	}

	public void FadeOut(GameObject msgObject)
	{
		// dotween to fadeOut
		tk2dBaseSprite[] spriteComponets = msgObject.transform.GetComponentsInChildren<tk2dBaseSprite>();
		for (int i = 0; i < spriteComponets.Length; i++)
		{
			tk2dBaseSprite sprite = spriteComponets[i];
			// tweening
			DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 0, m_FadeDuration);
		}
		TextMesh[] textMeshComponents = msgObject.transform.GetComponentsInChildren<TextMesh>();
		for (int i = 0; i < textMeshComponents.Length; i++)
		{
			TextMesh text = textMeshComponents[i];
			// tweening
			DOTween.ToAlpha(() => text.color, x => text.color = x, 0, m_FadeDuration);
		}
	}

	private void PushUpMsg()
	{
		foreach (var item in m_MsgObjectList)
		{
			item.transform.DOLocalMoveY(item.transform.localPosition.y + m_PushUpY, m_PushUpDuration, false);
		}
	}

	public void DestoryCallback(GameObject msgObject)
	{
		m_MsgObjectList.Remove(msgObject);
		Destroy(msgObject);
		// The repeat stops only when no shown message is left; the next AddMsgObject restarts it.
		if (m_MsgObjectList.Count == 0)
		{
			CancelInvoke("ShowMsgObject");
		}
	}

	private void StartCoroutineForCommon(Action<GameObject> pCB, GameObject msgObject, float waitTime = 0)
	{
		StartCoroutine(DoForCommon(pCB, msgObject, waitTime));
	}

	IEnumerator DoForCommon(Action<GameObject> pCB, GameObject msgObject, float waitTime = 0)
	{
		// With a zero wait, the callback runs in the coroutine's first step, inside the
		// StartCoroutine call.
		if (waitTime > 0)
		{
			yield return new WaitForSeconds(waitTime);
		}

		// callback
		pCB(msgObject);
	}
}
