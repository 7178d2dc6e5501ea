/*
 * Base for step-by-step tutorial overlays. Init anchors the overlay to the GUI camera and locks
 * the main camera. It shows the first of up to four step buttons and freezes time. Each click
 * hides the current button, shows the next non-null one, and then calls the subclass's handler for
 * that step. Subclasses unpause, run game actions and call DelayTimeShowUserGuide, which waits,
 * removes the input mask and shows a guide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class TutorialBase : MonoBehaviour
{
    public tk2dUIItem[] m_ButtonSteps = new tk2dUIItem[4];

    int m_NowStep = 0;
    GameObject m_Mask;

    public void Init()
    {
        foreach (tk2dCameraAnchor cameraAnchor in transform.gameObject.GetComponentsInChildren<tk2dCameraAnchor>())
        {
            cameraAnchor.AnchorCamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
        }

        m_Mask = transform.Find("InputMaskCollider").gameObject;

        Project2App.instance.mit2DSystem.LockMainCamera();

        //先把全部的步驟關掉
        for (int i = 0; i < m_ButtonSteps.Length; i++)
        {
            if (m_ButtonSteps[i] == null)
                continue;

            m_ButtonSteps[i].gameObject.SetActive(false);
            // SwitchToNowStepButton is added before the per-step handler, so each click advances
            // the visible step first and then runs that step's override.
            m_ButtonSteps[i].OnClickUIItem += SwitchToNowStepButton;
        }


        try
        {
            if (m_ButtonSteps[0] != null)
            {
                m_ButtonSteps[0].OnClickUIItem += OnButtonStep1Click;
            }
            if (m_ButtonSteps[1] != null)
            {
                m_ButtonSteps[1].OnClickUIItem += OnButtonStep2Click;
            }
            if (m_ButtonSteps[2] != null)
            {
                m_ButtonSteps[2].OnClickUIItem += OnButtonStep3Click;
            }
            if (m_ButtonSteps[3] != null)
            {
                m_ButtonSteps[3].OnClickUIItem += OnButtonStep4Click;
            }

        }
        catch { }

        //開啟第一個步驟
        m_ButtonSteps[0].gameObject.SetActive(true);
        // Init needs m_ButtonSteps[0] to be set. The game stays frozen until a step handler calls
        // Unpause.
        Time.timeScale = 0f;
    }

    protected void SwitchToNowStepButton(tk2dUIItem clickedUIItem)
    {
        m_ButtonSteps[m_NowStep].gameObject.SetActive(false);
        // Only the shown button is clickable, so the step count stays in line with the button
        // clicked. After the last button of four, m_NowStep becomes 4. The array read throws, the
        // catch swallows it, and the length check stops.
        m_NowStep += 1;

        try {
            if (m_ButtonSteps[m_NowStep] == null)
            {
                return;
            }
        }
        catch { }

        //防止超過步數
        if (m_NowStep >= m_ButtonSteps.Length)
        {
            return;
        }

        m_ButtonSteps[m_NowStep].gameObject.SetActive(true);
    }

    protected void DelayTimeShowUserGuide(int GuideID, float delayTime, bool freeTime = true)
    {
        StartCoroutine(ShowUserGuide(GuideID, delayTime, freeTime));
    }


    protected IEnumerator ShowUserGuide(int GuideID, float delayTime, bool freeTime)
    {
        // The wait uses scaled time, so callers must unpause first or the guide never appears.
        yield return new WaitForSeconds(delayTime);
        CloseMask();

        if(freeTime)
            Time.timeScale = 0f;

        Singleton<GUIUserGuide>.instance.ShowUserGuide(GuideID);
    }

    protected void Unpause()
    {
        Time.timeScale = 1f;
    }

    protected void CloseMask()
    {
        m_Mask.SetActive(false);
    }

    /// <summary>
    /// 按下第1個步驟觸發的function
    /// </summary>
    protected virtual void OnButtonStep1Click(tk2dUIItem clickedUIItem)
    {

    }

    /// <summary>
    /// 按下第2個步驟觸發的function
    /// </summary>
    protected virtual void OnButtonStep2Click(tk2dUIItem clickedUIItem)
    {

    }

    /// <summary>
    /// 按下第3個步驟觸發的function
    /// </summary>
    protected virtual void OnButtonStep3Click(tk2dUIItem clickedUIItem)
    {

    }

    /// <summary>
    /// 按下第4個步驟觸發的function
    /// </summary>
    protected virtual void OnButtonStep4Click(tk2dUIItem clickedUIItem)
    {

    }
}
