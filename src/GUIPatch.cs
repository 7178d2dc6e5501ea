/*
 * Shows patch progress: a message animated with zero to three trailing dots, a progress bar and,
 * in stage 1, a count such as 3/12. StartShowProgressBar picks the stage, resets the count and
 * starts a 0.1 second repeat of UpdateMessageText. Each AddPatchingCount call moves the bar
 * forward. Awake stores the latest instance in a static field for global access.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GUIPatch : MonoBehaviour
{
    protected static GUIPatch _instance;
    public tk2dUIProgressBar m_PatchingProgressBar;
    public int m_PatchingTotal;
    public int m_PatchingCount;
    public TextMeshPro m_MessageText;
    public TextMeshPro m_ProgressText;

    List<string> m_Messages = new List<string>();
    int m_MessageIndex;

    int m_Stage = 0;// 0:文字，1:數字

    public static GUIPatch instance
    {
        get
        {
            return _instance;
        }
    }

    // Use this for initialization
    void Awake()
    {
        _instance = this;
    }
    void Start()
    {
        m_PatchingProgressBar.gameObject.SetActive(false);
    }

    public void StartShowProgressBar(int patchingTotal, int stage)
    {
        m_PatchingTotal = patchingTotal;
        m_PatchingProgressBar.gameObject.SetActive(true);

        m_Stage = stage;

        // Stage 0 hides the count text and stage 1 shows it; any other stage keeps the previous
        // messages and count.
        if (stage == 0)
        {
            m_Messages.Clear();
            m_Messages.Add(GameDataDB.StrID(3));
            m_Messages.Add(GameDataDB.StrID(3) + ".");
            m_Messages.Add(GameDataDB.StrID(3) + "..");
            m_Messages.Add(GameDataDB.StrID(3) + "...");

            m_ProgressText.gameObject.SetActive(false);

            m_PatchingCount = 0;
        }
        else if (stage == 1)
        {
            m_Messages.Clear();
            m_Messages.Add(GameDataDB.StrID(4));
            m_Messages.Add(GameDataDB.StrID(4) + ".");
            m_Messages.Add(GameDataDB.StrID(4) + "..");
            m_Messages.Add(GameDataDB.StrID(4) + "...");

            m_ProgressText.gameObject.SetActive(true);

            m_PatchingCount = 0;
        }

        InvokeRepeating("UpdateMessageText", 0.0001f, 0.1f);
    }

    /// <summary>
    /// Cycles through the four messages and wraps to 0. m_MessageIndex is never reset, so a new
    /// stage starts wherever the cycle had reached.
    /// </summary>
    void UpdateMessageText()
    {
        m_MessageText.text = m_Messages[m_MessageIndex];
        m_MessageIndex++;

        if (m_MessageIndex >= m_Messages.Count)
            m_MessageIndex = 0;

        if (m_Stage == 1)
        {
            m_ProgressText.text = m_PatchingCount.ToString() + "/" + m_PatchingTotal.ToString();
        }
    }

    public void AddPatchingCount()
    {
        m_PatchingCount++;
        // Fraction done: 3 of 12 gives 0.25. With a total of zero, the float division yields
        // infinity.
        m_PatchingProgressBar.Value = (float)m_PatchingCount / (float)m_PatchingTotal;
    }
}
