/*
 * Shows an effect and hides it again after a given number of seconds. Calling SetShowTime again
 * restarts the timer rather than adding a second one.
 */
using System.Collections;
using UnityEngine;

using DG.Tweening;

public class BuffEffect : MonoBehaviour {

    private float m_ShowTime = 0f;
    private Coroutine m_CloseRoutine;

    public void SetShowTime(float showTime) {
        m_ShowTime = showTime;

        gameObject.SetActive(true);

        // The object is activated first because a coroutine cannot be started on an inactive
        // GameObject.
        if (m_CloseRoutine != null) {
            StopCoroutine(m_CloseRoutine);
        }
        m_CloseRoutine = StartCoroutine(WaitTimeCloseEffect());
    }

    private IEnumerator WaitTimeCloseEffect() {
        yield return new WaitForSeconds(m_ShowTime);
        CloseEccect();
    }

    public void CloseEccect() {
        gameObject.SetActive(false);
    }
}
