/*
 * Runs the login screen: a queue of timed status messages, a tweened loading bar, and the additive
 * load of the "Main" scene. Update removes the head message once its span has passed. Two special
 * head texts, a single space and two spaces, start the scene load or a countdown instead of moving
 * to the next message. The scene is held back from activating until Update sees progress reach
 * 0.9. Activation is then allowed and the bar tweens onward.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One queued status message. beginTime is set only when the message becomes the head of the queue,
/// and span is how long it stays before Update removes it.
/// </summary>
internal class S_ShowMessage
{
    public string message;
    public float span;
    public float beginTime;
}

public class GUILogin : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so instance is null until the component has awoken.
    /// </summary>
    protected static GUILogin _instance;
    //----------------------------
    public const float LOGIN_UPDATETIME = 5; //每5秒更新一次
    //----------------------------

    private AsyncOperation async = null; // When assigned, load is in progress.
 
    private int m_CountDown;
    public TMPro.TextMeshPro m_MessageText;
    private List<S_ShowMessage> m_Messages;

    public tk2dUIProgressBar m_LoadingProgressBar;
    private float m_LoadingProgress;
    /// <summary>
    /// Time of the last bar update; DynamicUpdateLoadingProgressBar derives a tween time from it
    /// when given 0.
    /// </summary>
    public float m_TimeStamp = 0;
    public float m_LoadingBeginTime;

    public GameObject m_MiddleCenterAnchor;
    public TextMesh m_VersionText;
    public TextMesh m_SupportCodeText;
    //=========================================================================
    public static GUILogin instance
    {
        get
        {
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }
    //-------------------------------------------------------------------------
    protected virtual void Awake()
    {
        _instance = this;
        m_Messages = new List<S_ShowMessage>();
    }//Awake()
    //-------------------------------------------------------------------------
    void Start()
    {
        Project2App.instance.mit2DSystem.SetGUICamera(GameObject.Find("tk2dCamera"));
        ShowMessage(GameDataDB.StrID(60), 1f);
        m_TimeStamp = Time.realtimeSinceStartup;
        instance.DynamicUpdateLoadingProgressBar(0.1f, 1f);
        m_VersionText.text = Project2ConfigReader.ClientVersion;
        m_VersionText.GetComponent<MitOutlineText>().UpdateFont();
        m_SupportCodeText.text = "";
        m_SupportCodeText.GetComponent<MitOutlineText>().UpdateFont();
    }
    //-------------------------------------------------------------------------
    void Update()
    {
        if (m_Messages.Count > 0)
        {
            // Spans are compared against Time.time, while the loading timings use
            // realtimeSinceStartup.
            if (Time.time - m_Messages[0].beginTime > m_Messages[0].span)
            {
                // A head whose text is a single space acts as a marker. Once its span ends it is
                // dropped, StrID(62) is queued for 0.01 seconds and the scene load starts.
                if (m_Messages[0].message == " ")
                {
                    m_Messages.RemoveAt(0);
                    ShowMessage(GameDataDB.StrID(62), 0.01f);
                    StartCoroutine(LoadLevel_CR());
                }
                else if (m_Messages[0].message == "  ")
                {
                    m_Messages.RemoveAt(0);
                    // Countdown example: 360 with a tick every 5 seconds reaches 0 after 72 ticks,
                    // about six minutes from here.
                    m_CountDown = 360; // 6mins wait fight
                    InvokeRepeating("WaitFightEnd", 5f, 5f);
                    ShowMessage(string.Format(GameDataDB.StrID(65), m_CountDown), 5f);
                }
                else
                {
                    m_Messages.RemoveAt(0);
                    if (m_Messages.Count > 0)
                    {
                        // The next message's timer starts only now, because ShowMessage left its
                        // beginTime at 0 while it waited.
                        m_Messages[0].beginTime = Time.time;
                        ShowMessage(m_Messages[0].message);
                    }
                }
            }
        }
        if (async != null)
        {
            // With allowSceneActivation false, Unity stops progress at 0.9, so reaching it means
            // the load is ready. Clearing async afterwards makes this branch run only once.
            if (async.progress >= 0.9f)
            {
                ZalleNo.Log(MsgLv.ENUM_LoadTime, "關卡載入完成, 所耗時間: " + (Time.realtimeSinceStartup - m_LoadingBeginTime), new object[] { });
                // A tween time of 0 makes the bar move over the time since the last bar update.
                DynamicUpdateLoadingProgressBar(0.5f, 0f);
                async.allowSceneActivation = true;
                async = null;
                return;
            }
        }

    }//Update()
    //--------------------------------------------------------------------------
    void WaitFightEnd()
    {
        m_CountDown -= 5;
        // Clamping keeps the shown value from going negative. At zero the repeat is cancelled and
        // a final 0 is shown.
        if (m_CountDown < 0)
        {
            m_CountDown = 0;
        }
        if (m_CountDown > 0)
        {
            ShowMessage(string.Format(GameDataDB.StrID(65), m_CountDown), 5f);
        }
        else
        {
            CancelInvoke("WaitFightEnd");
            ShowMessage(string.Format(GameDataDB.StrID(65), 0), 5f);
        }
    }//WaitFightEnd()
    //--------------------------------------------------------------------------
    public void ShowMessage(string text, float span)
    {
        S_ShowMessage sd = new S_ShowMessage();
        sd.message = text;
        sd.span = span;

        // The text shows at once only when the queue is empty; otherwise it waits until Update
        // makes it the head.
        if (m_Messages.Count == 0)
        {
            sd.beginTime = Time.time;
            ShowMessage(text);
        }
        else
        {
            sd.beginTime = 0f;
        }

        m_Messages.Add(sd);
    }//ShowMessage()
    //--------------------------------------------------------------------------
    public void ShowMessage(string text)
    {
        m_MessageText.text = text;
    }//ShowMessage()
    //-------------------------------------------------------------------------
    IEnumerator LoadLevel_CR()
    {
        ZalleNo.Log(MsgLv.ENUM_Login, "關卡載入開始", new object[] { });

        m_LoadingBeginTime = Time.realtimeSinceStartup;
        // Start an asynchronous operation to load the scene.
        async = Application.LoadLevelAdditiveAsync("Main");
        // Don't let the Scene activate until you allow it to.
        async.allowSceneActivation = false;
        yield return async;
    }//LoadLevel_CR()
    //--------------------------------------------------------------------------
    public void UpdateLoadingProgressBar(float value)
    {
        m_LoadingProgressBar.Value = value;
    }
    //--------------------------------------------------------------------------
    public void DynamicUpdateLoadingProgressBar(float value, float tweenTime)
    {
        
        ZalleNo.Log("DynamicUpdateLoadingProgressBar" + value.ToString(), new object[] { });

        // Example: called 2.5 seconds after the previous update with tweenTime 0, the tween lasts
        // 2.5 seconds.
        if (tweenTime == 0f)
        {
            tweenTime = Time.realtimeSinceStartup - m_TimeStamp;
        }

        // Stopping all tweens on this object first keeps an earlier bar tween from running
        // alongside the new one. iTween then calls UpdateLoadingProgressBar by name each frame
        // with the interpolated value.
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash(
            "name","TweenLoadingProgressBar",
            "from", m_LoadingProgressBar.Value,
            "to", value, 
            "time", tweenTime, 
            "onupdate", "UpdateLoadingProgressBar"));
        m_TimeStamp = Time.realtimeSinceStartup;
        ZalleNo.Log(MsgLv.ENUM_LoadTime, "DynamicUpdateLoadingProgressBar end", new object[] { });
    }

}
