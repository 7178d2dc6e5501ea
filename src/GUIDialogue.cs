/*
 * Runs a modal dialogue menu that plays chains of dialogue templates from GameDataDB.DialogueDB,
 * one line at a time. ShowDialogue resets the widgets, opens the menu with map input locked, and
 * calls PlayDialogue. PlayDialogue points the shared target fields at the left or right portrait;
 * when the speaker changes it loads the portrait texture first, then queues slide, effect and text
 * steps on one GUISlideEffect and runs them. A line ends when its WaitTime runs out in Update or
 * when the next button is tapped, and EndDialogue fades the portrait before EndDialogueEffect
 * plays NextID or closes the menu. Closing shows queued citizen dialogues first; otherwise it
 * unlocks input, saves game data, runs the one-shot callback and may open a user guide.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

[Prefab("Prefabs/HUD/Menu/DialogueMenu")]
public class GUIDialogue : Singleton<GUIDialogue>
{
    #region 顯示系統        
    /// <summary>
    /// Queue of citizen dialogue IDs, kept index for index in step with m_CitizenStarLV: every add
    /// and remove touches both lists at the same position.
    /// </summary>
    private List<int> m_CitizenDialogueList = new List<int>();
    /// <summary>
    /// Star level for the matching queued dialogue, or -1 when the citizen is of the STUFF type, in
    /// which case SetImageIcon takes the plain "C_" sprite name.
    /// </summary>
    private List<int> m_CitizenStarLV = new List<int>();
    /// <summary>
    /// One-shot action run at the end of Close and then cleared, so each SetCallBack fires at most
    /// once.
    /// </summary>
    private Action m_CallBack;

    /// <summary>
    /// Design-time portrait positions, captured in Awake and restored before every line and
    /// fade-out, so slide effects always start from the same place.
    /// </summary>
    private Vector3 m_OrgImageLeftlocalPos = Vector3.zero;
    private Vector3 m_OrgImageRightlocalPos = Vector3.zero;

    public GameObject m_InputMaskCollider;
    public tk2dCameraAnchor m_CameraAnchorUpperLeft;
    public tk2dCameraAnchor m_CameraAnchorUpperRight;
    public tk2dCameraAnchor m_CameraAnchorUpperCenter;
    public tk2dCameraAnchor m_CameraAnchorMiddleLeft;
    public tk2dCameraAnchor m_CameraAnchorMiddleRight;
    public tk2dCameraAnchor m_CameraAnchorMiddleCenter;
    public tk2dCameraAnchor m_CameraAnchorLowerLeft;
    public tk2dCameraAnchor m_CameraAnchorLowerRight;
    public tk2dCameraAnchor m_CameraAnchorLowerCenter;

    public tk2dSlicedSprite m_UpLine;
    public tk2dSlicedSprite m_DownLine;
    public tk2dSlicedSprite m_Background;
    public tk2dSlicedSprite m_SharkSprite;

    public tk2dSpriteFromTexture m_ImageIconLeft;
    public tk2dSpriteFromTexture m_ImageIconRight;

    public tk2dSprite m_ImageIconLeftForColor;
    public tk2dSprite m_ImageIconRightForColor;

    public tk2dUIItem m_NextBtn;
    public tk2dUIItem m_SkipBtn;
    public tk2dUIItem m_DebugBtn;

    public TextMesh m_SkipBtnLab;
    public TextMesh m_PressToContinueLab;

    public tk2dSlicedSprite m_dialogFrame;
    public TextMesh m_dialogText;
    public SmartTextMesh m_SmartTextMesh;

    public tk2dSlicedSprite m_nameFrameRight;
    public TextMesh m_nameTextRight;

    public tk2dSlicedSprite m_nameFrameLeft;
    public TextMesh m_nameTextLeft;

    public tk2dSprite m_dialogClickHere;
    public tk2dSlicedSprite m_dialogBGLeft;
    public tk2dSlicedSprite m_dialogBGRight;

    /// <summary>
    /// Curves taken from the left portrait's HOTweenComponent in Awake and handed to the shake and
    /// color effects in SetDialogueEffect; they stay null if that tween data is missing or has no
    /// AnimationCurve ease.
    /// </summary>
    AnimationCurve m_OrgImageColorAnimtionCurve = null;
    AnimationCurve m_OrgImagePositionAnimtionCurve = null;
    GUISlideEffect m_Effect1 = new GUISlideEffect();

    /// <summary>
    /// ID of the line on screen; -1 until the first PlayDialogue, and OnNextBtn_Click ignores taps
    /// while it is not positive.
    /// </summary>
    int m_NowDialogueID = -1;
    /// <summary>
    /// Seconds left before the line ends by itself; Update only counts it down while it is
    /// positive, so a WaitTime of 0 means the line waits for a tap.
    /// </summary>
    float m_EndTimer = 0;
    /// <summary>
    /// Minimum delay before a tap may advance to the next line; PlayDialogue resets it to 0.5 and
    /// Update lets it fall below zero.
    /// </summary>
    float m_NextDialogueTimer = 0.5f;
    bool m_bWaithFinish = false;            // 本身不開收合，等待外部關閉
    bool m_IgnoreDialogueTime = false;    // 略過對話時間    

    /// <summary>
    /// Portrait and side of the line that just ended, written by EndDialogueEffect and compared in
    /// PlayDialogue to detect the same speaker continuing.
    /// </summary>
    string m_lastHeadImage = "";
    int m_lastPosition = -1;
    bool m_samePerson = false;

    protected virtual void Awake()
    {
        // Captured before any effect moves the icons, so these are the untouched layout positions.
        m_OrgImageLeftlocalPos = m_ImageIconLeft.transform.localPosition;
        m_OrgImageRightlocalPos = m_ImageIconRight.transform.localPosition;

        #region 初始化動畫相關        
        // Only the left icon's tween data is read; the curves found here are used for either side.
        HOTweenComponent TmpHoTween = m_ImageIconLeft.transform.GetComponent<HOTweenComponent>();

        // 為動畫設定所使用的AnimationCurve，取得動畫屬性  
        int TweenColorIndex = TmpHoTween.tweenDatas.FindIndex(r => { return r.id == "TweenColor"; });
        if (TweenColorIndex == -1)
        {
            Debug.LogWarning("[" + m_ImageIconLeft.name + "]上沒有TweenColor元件");
        }
        else
        {
            HOTweenManager.HOTweenData TmpHoData = TmpHoTween.tweenDatas[TweenColorIndex];
            if (TmpHoData != null && TmpHoData.easeType == Holoville.HOTween.EaseType.AnimationCurve)
            {
                m_OrgImageColorAnimtionCurve = TmpHoData.animationCurve;
                // Once its curve is stored, the entry is removed from the component's list; the
                // curve is then applied by hand through m_Effect1.SetAnimationCurve.
                TmpHoTween.tweenDatas.RemoveAt(TweenColorIndex);
            }
        }

        int TweenPositionIndex = TmpHoTween.tweenDatas.FindIndex(r => { return r.id == "TweenLocalPosition"; });
        if (TweenPositionIndex == -1)
        {
            Debug.LogWarning("[" + m_ImageIconLeft.name + "]上沒有TweenLocalPosition元件");
        }
        else
        {
            HOTweenManager.HOTweenData TmpHoData = TmpHoTween.tweenDatas[TweenPositionIndex];
            if (TmpHoData != null && TmpHoData.easeType == Holoville.HOTween.EaseType.AnimationCurve)
            {
                m_OrgImagePositionAnimtionCurve = TmpHoData.animationCurve;
                TmpHoTween.tweenDatas.RemoveAt(TweenPositionIndex);
            }
        }

        #endregion
    }

    // Use this for initialization
    void Start()
    {
        InitPos();
        m_SharkSprite.gameObject.SetActive(false);

        // Every anchor follows the GUI screen camera, so the nine anchor points line up with the
        // UI view.
        Camera uicam = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
        m_CameraAnchorUpperCenter.AnchorCamera = uicam;
        m_CameraAnchorUpperLeft.AnchorCamera = uicam;
        m_CameraAnchorUpperRight.AnchorCamera = uicam;

        m_CameraAnchorMiddleCenter.AnchorCamera = uicam;
        m_CameraAnchorMiddleLeft.AnchorCamera = uicam;
        m_CameraAnchorMiddleRight.AnchorCamera = uicam;

        m_CameraAnchorLowerCenter.AnchorCamera = uicam;
        m_CameraAnchorLowerLeft.AnchorCamera = uicam;
        m_CameraAnchorLowerRight.AnchorCamera = uicam;

        // 設定置中
        BoxCollider tmpBox = m_InputMaskCollider.GetComponent<BoxCollider>();
        // The input mask is sized to the whole UI screen, so taps cannot reach what lies under the
        // dialogue.
        tmpBox.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);

        // 設定上下變黑色條
        m_UpLine.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI(), m_UpLine.dimensions.y);
        // The lower bar takes its height from the upper bar, so both bars share one height.
        m_DownLine.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI(), m_UpLine.dimensions.y);

        // 視窗全開背景
        m_Background.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());

        // 對話框背景
        m_dialogBGLeft.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2, m_dialogBGLeft.dimensions.y);
        m_dialogBGRight.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2, m_dialogBGRight.dimensions.y);

        // 設定BTN
        tmpBox = m_NextBtn.GetComponent<BoxCollider>();
        // The next button's collider also covers the whole screen, so a tap anywhere advances the
        // dialogue.
        tmpBox.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
        m_NextBtn.OnClickUIItem += OnNextBtn_Click;
        m_SkipBtn.OnClickUIItem += OnSkipFinishBtn_Click;
        m_DebugBtn.OnClickUIItem += OnDebugBtn_Click;
        // The debug button is wired up but hidden, so OnDebugBtn_Click is reached only if
        // something activates it again.
        m_DebugBtn.gameObject.SetActive(false);

        // 設定文字
        m_SkipBtnLab.text = GameDataDB.StrID(4201);
        m_PressToContinueLab.text = GameDataDB.StrID(4202);
    }
    
    void Update()
    {
        // Counts down on every frame, even when no line is timed, so the tap delay keeps running
        // on its own.
        m_NextDialogueTimer -= Time.deltaTime;

        if (m_EndTimer <= 0)
            return;

        m_EndTimer -= Time.deltaTime;
        if (m_EndTimer <= 0)
        {
            // For example, with a WaitTime of 3 the line ends on the first frame after about three
            // seconds; EndDialogue sets the timer to 0, so it fires only once.
            EndDialogue();
        }
    }

    public override void Open()
    {
        MapManager mapManger = Project2App.instance.mapManager;
        // Registers the menu as an input lock before opening; Close removes the same entry.
        mapManger.AddLockInputMenuList(gameObject);

        base.Open();
    }

    /// <summary>開所有的 GUI 裡面呼叫 GUIManager 來開
    /// 假如特殊情況，只有此條件才能開 GUIManager 就開放為 public 否則開 protected
    /// </summary>
    public override void Close()
    {
        base.Close();

        // GUI 原則上都要有這個，如果這個 GUI 是 在 push 型態下，當 Close 是被正常的切換關閉情況下，將會先執行 Close 再進行到戳件層級的水平卷軸換置畫面，當再回家時重新走一次此 GUI 那麼會在這裡等於雙倍 run count 造成的問題            
        MapManager mapManger = Project2App.instance.mapManager;
        mapManger.RemoveLockInputMenuList(gameObject);

        // Game data is saved every time the menu closes, including when a chain ends normally.
        Project2App.instance.m_GameDataManager.SaveData();

        // Clearing the last speaker makes the first line of the next ShowDialogue always load its
        // portrait, even if the same speaker spoke last time.
        m_lastHeadImage = "";
        m_lastPosition = -1;

        if (m_CallBack != null)
        {
            m_CallBack();
            // Cleared after the call, so a callback set from inside m_CallBack is dropped as well.
            m_CallBack = null;
        }
    }

    public override void CloseEX()
    {
        base.CloseEX();
    }

    public void SetCallBack(Action action)
    {
        m_CallBack = action;
    }

    /// <summary>
    /// Looks up the citizen's runtime data and then its template, and queues that template's
    /// dialogue together with its star level; a missing record logs and adds nothing.
    /// </summary>
    public void AddCitizenDialogue(int citizenGUID)
    {
        // 先找角色要顯示的對話
        S_CitizenData pTmpCitizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out pTmpCitizenData);
        if (pTmpCitizenData == null)
        {
            WelriNia.DebugErrorLogForUnityEditor("找不到居民資料");
            return;
        }

        S_Citizen_Tmp pTmpCitizen = GameDataDB.CitizenDB.GetData(pTmpCitizenData.tmpID);
        if (pTmpCitizen == null)
        {
            WelriNia.DebugErrorLogForUnityEditor("找不到居民樣版");
            return;
        }
        // Integer division drops the last three digits; for example, a template GUID of 123045
        // gives 123, the key used in CitizenDialogueNoDB.
        int vocGUID = pTmpCitizen.GetGUID() / 1000;
        
        // 檢查是否已經有相同角色的對話
        if (m_CitizenDialogueList.FindIndex((r) => { return r.Equals(vocGUID); }) != -1)
            return;

        S_CitizenDialogueNo_Tmp pTmpNo = GameDataDB.CitizenDialogueNoDB.GetData(vocGUID);
        if (pTmpNo == null)
        {
            Debug.LogWarning("AddCitizenDialogue:找不到居民GUID:[" + pTmpCitizen.GetGUID() + "]的居民劇情:[" + vocGUID + "]的樣版");
            return;
        }

        m_CitizenDialogueList.Add(pTmpNo.DialogueID);

        if (pTmpCitizen.Type != ENUM_CitizenType.ENUM_CitizenType_STUFF)
            m_CitizenStarLV.Add(pTmpCitizen.StarLV);
        else
            m_CitizenStarLV.Add(-1);

    }

    /// <summary>
    /// Removes only the first matching entry, at the same index in both parallel lists; an unknown
    /// ID leaves both untouched.
    /// </summary>
    public void DelCitizenDialogueByDialogueID(int DialogueID)
    {
        int tmpIndex = m_CitizenDialogueList.FindIndex((r) => { return r.Equals(DialogueID); });

        if (tmpIndex == -1)
            return;

        m_CitizenDialogueList.RemoveAt(tmpIndex);
        m_CitizenStarLV.RemoveAt(tmpIndex);
    }

    // 檢查有沒有角色相關的對話
    public int GetFirstCitizenDialogueID()
    {
        if (m_CitizenDialogueList.Count == 0)
            return -1;

        return m_CitizenDialogueList[0];
    }

    public int GetFirstCitizenStarLV()
    {
        if (m_CitizenStarLV.Count == 0)
            return -1;

        return m_CitizenStarLV[0];
    }

    public void ShowDialogue(int ID, int starLV = -1)
    {
        ShowDialogue(ID, false, starLV);
    }

    /// <summary>
    /// Always resets the widgets before opening, so a new chain starts with both portraits hidden
    /// and every label empty.
    /// </summary>
    public void ShowDialogue(int ID, bool bCallByStoryList, int starLV = -1)
    {
        ResetGUIElement();
        Open();
        PlayDialogue(ID, starLV);
    }

    /// <summary>
    /// Takes the head of the queue and removes it before showing it, so each queued citizen
    /// dialogue plays once; returns false when the queue is empty.
    /// </summary>
    public bool ShowFirstCitizenDialogue()
    {
        // 先檢查有沒有角色相關的對話
        int tmpDialogueID = GetFirstCitizenDialogueID();
        int tmpStarLV = GetFirstCitizenStarLV();

        if (tmpDialogueID != -1)
        {
            DelCitizenDialogueByDialogueID(tmpDialogueID);
            ShowDialogue(tmpDialogueID, tmpStarLV);
            return true;
        }
        return false;
    }

    /// <summary>
    ///  關閉對話框
    ///  1. 找到對話對應的 UserGuide ID
    ///  2. 開啟 UserGuide
    ///  3. UserGuide 流程會自動將此訊息通知關閉事件
    /// </summary>
    private void CloseDialogue()
    {
        // Queued citizen dialogues take priority: the menu stays open and the next chain starts
        // without Close running.
        if (ShowFirstCitizenDialogue())
            return;

        Close();

        // m_pDialogueTmp still holds the last line played, so its UserGuideID decides which guide
        // opens after the menu closes.
        if (m_pDialogueTmp != null)
        {
            int userGuideId = m_pDialogueTmp.UserGuideID;
            if (GameDataDB.UserGuideDB.GetData(userGuideId) != null)
            {
                GUIUserGuide.instance.ShowUserGuide(userGuideId);
            }
        }
    }

    /// <summary>
    /// 按下裝置返回鍵時，如果要取消返回動作的話，需要回傳 false
    /// </summary>
    /// <returns></returns>
    public override bool OnDeviceReturnBtnPress()
    {
        // The device back key closes the chain at once, no matter which line is showing.
        CloseDialogue();
        return true; // 傳 true 表示我要 handle 這個 event，回傳 false 則會讓 MapEventHandler 接續往下執行
    }

    #region 要到到劇情對話操作
    void PlayDialogue(int ID, int starLV = -1)
    {
        m_samePerson = false;

        // Set by EndDialogue until EndDialogueEffect runs, so a line cannot start while the
        // previous one is still fading out.
        if(m_bWaithFinish)
        {
            Debug.LogWarning("上一段劇情還未結束");
            return;
        }

        m_pDialogueTmp = GameDataDB.DialogueDB.GetData(ID);
        if (m_pDialogueTmp == null)
        {
            Debug.LogWarning("PlayDialogue:找不到劇情[" + ID + "]的樣版");
            // A missing template ends the chain the same way the last line does, including the
            // citizen queue and the user guide check.
            CloseDialogue();
            return;
        }

        if (m_pDialogueTmp.HeadImage.Equals(m_lastHeadImage))
        {
            // The speaker counts as the same only if both the head image and the side match the
            // line just ended; for example, the same portrait moving from left to right is treated
            // as a new speaker.
            if(m_pDialogueTmp.Position == m_lastPosition)
            {
                m_samePerson = true;
            }
        }      

        // Restarts the tap delay, so a tap within half a second of a line starting does not skip
        // it.
        m_NextDialogueTimer = 0.5f;
        m_NowDialogueID = ID;
        if (!m_samePerson)
        {
            ResetGUIElement();
        }

        SetFuncBtn(1);
        m_Effect1.Clear();

        // 設定背景
        SetBackground(m_pDialogueTmp);

        // 進場
        m_emMoveType = ENUM_MoveType.Null;
        m_pTargetImageIcon = null;
        m_pDialogueLabel = null;
        m_pNameLabel = null;
        m_pBackground = null;
        m_pClickHere = null;

        // Position 0 puts the speaker on the left and slides in left to right; 1 uses the right
        // side and slides right to left. Both sides share one dialogue text and one frame.
        switch (m_pDialogueTmp.Position)
        {
            case 0:
                m_nameFrameLeft.gameObject.SetActive(true);
                m_pTargetImageIcon = m_ImageIconLeft;
                m_pDialogueLabel = m_dialogText;
                m_pNameLabel = m_nameTextLeft;
                m_pBackground = m_dialogFrame;
                m_pClickHere = m_dialogClickHere;
                m_emMoveType = ENUM_MoveType.LtoR;
                break;
            case 1:
                m_nameFrameRight.gameObject.SetActive(true);
                m_pTargetImageIcon = m_ImageIconRight;
                m_pDialogueLabel = m_dialogText;
                m_pNameLabel = m_nameTextRight;
                m_pBackground = m_dialogFrame;
                m_pClickHere = m_dialogClickHere;
                m_emMoveType = ENUM_MoveType.RtoL;
                break;
            default:
                WelriNia.DebugErrorLogForUnityEditor("對話種類錯誤");
                break;
        }

        // Taps are ignored until SetAndPlayEffect has queued everything, which may wait for the
        // texture load.
        m_ButtonClickEnable = false;

        if (!m_samePerson)
        {
            // A new speaker waits for its texture: SetImageIconTexture builds the sprite and then
            // calls SetAndPlayEffect.
            SetImageIcon(m_pTargetImageIcon, m_pDialogueTmp.HeadImage, starLV);
        }
        else
        {
            //連續同一個人講話
            SetAndPlayEffect();
        }        
    }

    void SetAndPlayEffect()
    {
        Vector3 tmpScale = m_pTargetImageIcon.transform.localScale;

        // A Flip of 0 keeps the icon facing as authored; any other value mirrors it by setting the
        // x scale to -1.
        if (m_pDialogueTmp.Flip == 0)
        {
            tmpScale.x = 1.0f;
        }
        else
        {
            tmpScale.x = -1.0f;
        }
        m_pTargetImageIcon.transform.localScale = tmpScale;

        // Effect IDs start at 1 and every add increments first, so the first effect gets 2. For
        // example, a Move fade-in plus an ImageIcon_Shark effect uses 2 and 3, and the name and
        // text share 4.
        int ID = 1;

        // 位移到正確的位置            
        SetImageIconFadeInEffect(m_pTargetImageIcon, m_pDialogueTmp, m_emMoveType, ref ID);

        // 設定對話效果
        SetDialogueEffect(m_pTargetImageIcon, m_pDialogueTmp, ref ID);

        SetNameAndContend(m_pNameLabel, m_pDialogueLabel, m_pBackground, m_pClickHere, m_pDialogueTmp, ref ID, m_samePerson);

        m_Effect1.RunSlideEffectAll(true);

        //播放音效
        if (m_pDialogueTmp.SoundEffect != null && m_pDialogueTmp.SoundEffect.Length > 0)
        {
            SoundEffect.PlayOneShot(m_pDialogueTmp.SoundEffect);
        }

        // Arms the automatic end for this line; Update calls EndDialogue when it runs out.
        m_EndTimer = m_pDialogueTmp.WaitTime;

        // On the last line of the chain the skip label switches to string 4203.
        if (m_pDialogueTmp.NextID <= 0)
            SetFuncBtn(0);

        m_ButtonClickEnable = true;
    }

    /// <summary>結束這一段劇情，並且淡出人物對話</summary>
    void EndDialogue()
    {
        //結束劇情
        S_Dialogue_Tmp pDialogueTmp_Now = GameDataDB.DialogueDB.GetData(m_NowDialogueID);
        if (pDialogueTmp_Now == null)
        {
            Debug.LogWarning("EndDialogue:找不到劇情[" + m_NowDialogueID + "]的樣版");
            CloseDialogue();
            return;
        }

        S_Dialogue_Tmp pDialogueTmp_Next = null;

        // The next template is only looked up when NextID is at least 1; it is used below to keep
        // the portrait when the same name speaks again.
        if (m_pDialogueTmp.NextID >= 1)
        {
            pDialogueTmp_Next = GameDataDB.DialogueDB.GetData(m_pDialogueTmp.NextID);
        }

        // A second call while a fade-out is running, from a tap or the timer, does nothing.
        if (m_bWaithFinish)
        {
            return;
        }
        m_bWaithFinish = true;
        m_Effect1.Clear();
        m_EndTimer = 0;

        // InitIcon
        m_ImageIconLeft.transform.localPosition = m_OrgImageLeftlocalPos;
        m_ImageIconRight.transform.localPosition = m_OrgImageRightlocalPos;

        m_ImageIconLeftForColor.color = Color.white;
        m_ImageIconRightForColor.color = Color.white;

        // InitTarget
        tk2dSpriteFromTexture pTargetSprite = null;
        TextMesh pDialogueLabel = null;

        ENUM_MoveType emMoveType = ENUM_MoveType.Null;

        switch (pDialogueTmp_Now.Position)
        {
            case 0:
                m_nameFrameLeft.gameObject.SetActive(false);
                pTargetSprite = m_ImageIconLeft;
                pDialogueLabel = m_dialogText;
                // Fade-out runs the opposite way from the fade-in: the left portrait leaves right
                // to left and the right one left to right.
                emMoveType = ENUM_MoveType.RtoL;
                break;
            case 1:
                m_nameFrameRight.gameObject.SetActive(false);
                pTargetSprite = m_ImageIconRight;
                pDialogueLabel = m_dialogText;
                emMoveType = ENUM_MoveType.LtoR;
                break;
        }

        pDialogueLabel.text = "";

        if (pDialogueTmp_Next != null)
        {

            // When the next line has the same ShowName, the portrait skips its fade-out and the
            // next line starts at once.
            if (m_pDialogueTmp.ShowName.Equals(pDialogueTmp_Next.ShowName))
            {
                EndDialogueEffect(0);
                return;
            }
        }

        int ID = 1;

        // With a Move or Fade type, EndDialogueEffect runs as the effect's finish callback;
        // otherwise the icon was hidden at once and it is called here directly.
        if (SetImageIconFadeOutEffect(pTargetSprite, pDialogueTmp_Now, emMoveType, ref ID))
        {
            m_Effect1.RunSlideEffectAll(true);
        }
        else
        {

            EndDialogueEffect(0);
        }
    }

    /// <summary>
    /// The ID parameter only matches the effect callback signature and is not read. This clears the
    /// waiting flag, then either closes on NextID 0 or below, or records the speaker and plays the
    /// next line.
    /// </summary>
    void EndDialogueEffect(int ID)
    {
        S_Dialogue_Tmp pDialogueTmp_Now = GameDataDB.DialogueDB.GetData(m_NowDialogueID);
        if (pDialogueTmp_Now == null)
        {
            Debug.LogWarning("EndDialogueEffect:找不到劇情[" + m_NowDialogueID + "]的樣版");
            CloseDialogue();
            return;
        }

        m_bWaithFinish = false;

        if (pDialogueTmp_Now.NextID <= 0)
        {
            CloseDialogue();
        }
        else
        {
            m_lastHeadImage = pDialogueTmp_Now.HeadImage;
            m_lastPosition = pDialogueTmp_Now.Position;
            // Chained lines are played without a star level, so SetImageIcon takes the "C_" sprite
            // name for them.
            PlayDialogue(pDialogueTmp_Now.NextID);
        }

    }

    // ----------------各種劇情和表演特效設定 ----------     
    S_Dialogue_Tmp m_pDialogueTmp = null;
    /// <summary>
    /// A null BGImage hides the full-screen background, and an empty one falls back to
    /// "DialogueBG00"; any other value is used as the sprite name.
    /// </summary>
    void SetBackground(S_Dialogue_Tmp pDialogueTmp)
    {
        if (pDialogueTmp == null)
        {
            Debug.LogWarning("傳入空的樣版");
            return;
        }

        if (pDialogueTmp.BGImage == null)
        {
            m_Background.gameObject.SetActive(false);
            return;
        }
        else
        {
            string tmpAssetName = "";
            if (pDialogueTmp.BGImage == null || pDialogueTmp.BGImage.Length == 0)
            {
                tmpAssetName = "DialogueBG00";
            }
            else
            {
                tmpAssetName = pDialogueTmp.BGImage;
            }
            m_Background.SetSprite(tmpAssetName);
            m_Background.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Builds the texture name from the head image: a star level of 1 or more goes through
    /// GetCitizenWholeSpriteName, anything else is prefixed, so "Hero" becomes "C_Hero". An empty
    /// name or null icon returns before loading, so SetAndPlayEffect is not reached.
    /// </summary>
    void SetImageIcon(tk2dSpriteFromTexture ImageIcon, string SpriteName, int starLV = -1)
    {
        if (ImageIcon == null || SpriteName == null || SpriteName.Length == 0)
            return;

        string SpriteWholeName = SpriteName;

        if (starLV >= 1)
            SpriteWholeName = SpriteHelper.GetCitizenWholeSpriteName(SpriteName, starLV);
        else
            SpriteWholeName = "C_" + SpriteWholeName;

        Project2App.instance.m_TextureManager.DoPreLoadTexture(SpriteWholeName, SetImageIconTexture);
    }

    /// <summary>
    /// 進來的時候不知道是哪一個頭像，所以必須等到預先處理好之後再回來處理
    /// </summary>
    void SetImageIconTexture(Texture texture)
    {
        // Works on m_pTargetImageIcon, not on a parameter, so it relies on PlayDialogue having set
        // that field before the load finished.
        m_pTargetImageIcon.gameObject.SetActive(true);

        m_pTargetImageIcon.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);

        SetAndPlayEffect();
    }

    /// <summary>
    /// Move slides the icon in along emMoveType and Fade raises alpha from 0 to 1, both over
    /// FadeInParam. Any other type still queues an alpha step at full opacity, so the icon ends up
    /// opaque and an ID is used in every case.
    /// </summary>
    void SetImageIconFadeInEffect(tk2dSpriteFromTexture pTargetSprite, S_Dialogue_Tmp pDialogueTmp, ENUM_MoveType emMoveType, ref int NowID)
    {
        if (pTargetSprite == null || pDialogueTmp == null)
            return;

        switch (pDialogueTmp.emHeadImageFadeInType)
        {
            case ENUM_FadeInType.Move:
                m_Effect1.AddMoveIn(++NowID, gameObject, pTargetSprite.name, emMoveType, 1000.0f, pDialogueTmp.FadeInParam, 0.0f, true, Ease.InOutQuint, "", null);
                break;
            case ENUM_FadeInType.Fade:
                m_Effect1.AddAlpha(++NowID, gameObject, pTargetSprite.name, 0, 1.0f, pDialogueTmp.FadeInParam, 0.0f, true, Ease.InOutQuint, "", null);
                break;
            default:
                m_Effect1.AddAlpha(++NowID, gameObject, pTargetSprite.name, 1.0f, 1.0f, 0.01f, 0.0f, true, Ease.InOutQuint, "", null);
                break;
        }
    }

    /// <summary>
    /// Returns true only when an effect was queued whose finish calls EndDialogueEffect; false
    /// tells EndDialogue to continue by itself.
    /// </summary>
    bool SetImageIconFadeOutEffect(tk2dSpriteFromTexture pTargetSprite, S_Dialogue_Tmp pDialogueTmp, ENUM_MoveType emMoveType, ref int NowID)
    {
        if (pTargetSprite == null || pDialogueTmp == null)
            return false;
        
        switch (pDialogueTmp.emHeadImageFadeOutType)
        {
            case ENUM_FadeInType.Move:
                m_Effect1.AddMoveOut(++NowID, gameObject, pTargetSprite.name, emMoveType, 1000.0f, pDialogueTmp.FadeOutParam, 0.0f, true, Ease.InOutQuint, "", EndDialogueEffect);
                return true;
            case ENUM_FadeInType.Fade:
                m_Effect1.AddAlpha(++NowID, gameObject, pTargetSprite.name, 1, 0.0f, pDialogueTmp.FadeOutParam, 0.0f, true, Ease.InOutQuint, "", EndDialogueEffect);
                return true;
            default:
                pTargetSprite.gameObject.SetActive(false);
                return false;
        }
    }

    void SetDialogueEffect(tk2dSpriteFromTexture pTargetSprite, S_Dialogue_Tmp pDialogueTmp, ref int NowID)
    {
        if (pDialogueTmp == null)
            return;

        switch (pDialogueTmp.emEffectType)
        {
            case ENUM_DialogueEffect.ImageIcon_Shark:
            case ENUM_DialogueEffect.Screen_Shark:
                // 震動類如果沒有設定時間，給他1秒
                if (pDialogueTmp.fEffectParam_Time <= 0.0f)
                {
                    Debug.LogWarning("SetDialogueEffect:劇情[" + pDialogueTmp.GUID + "]設定特效為震動方式,但沒有指定震動的時間");
                    pDialogueTmp.fEffectParam_Time = 1.0f;
                }
                break;
            case ENUM_DialogueEffect.Screen_Color:
                break;
        }

        switch (pDialogueTmp.emEffectType)
        {
            case ENUM_DialogueEffect.ImageIcon_Shark:
                if (pTargetSprite != null)
                {
                    m_Effect1.AddMoveIn(++NowID, gameObject, pTargetSprite.name, ENUM_MoveType.LtoR, 10.0f, pDialogueTmp.fEffectParam_Time, 0.0f, true, Ease.INTERNAL_Custom, "", null);
                    // The curve taken from the TweenLocalPosition data in Awake drives the shake;
                    // if Awake found none, null is passed.
                    m_Effect1.SetAnimationCurve(NowID, m_OrgImagePositionAnimtionCurve);
                }
                break;
            case ENUM_DialogueEffect.ImageIcon_Color:
                if (pTargetSprite != null)
                {
                    m_Effect1.AddColor(++NowID, gameObject, pTargetSprite.name, Color.white, pDialogueTmp.fEffectParam_Color, 0.4f, 0.0f, true, Ease.INTERNAL_Custom, "", null);
                    m_Effect1.SetAnimationCurve(NowID, m_OrgImageColorAnimtionCurve);
                }
                break;
            case ENUM_DialogueEffect.Screen_Shark:
                // Global 的用 DOTween 做就好，EffectGameObject 先做一個
                m_Effect1.AddShake(++NowID, gameObject, gameObject.name, new Vector3(5.05f, 5.05f, 0), pDialogueTmp.fEffectParam_Time, 0.0f, true, Ease.InOutQuint, "", null);
                break;
            case ENUM_DialogueEffect.Screen_Color:
                m_SharkSprite.gameObject.SetActive(true);
                // The overlay goes from the effect color at alpha 0 toward that same color at
                // alpha 0.5; the 0.5 is written into the template itself.
                Color StartColor = pDialogueTmp.fEffectParam_Color;
                StartColor.a = 0.0f;
                pDialogueTmp.fEffectParam_Color.a = 0.5f;

                m_Effect1.AddColor(++NowID, gameObject, m_SharkSprite.name, StartColor, pDialogueTmp.fEffectParam_Color, 0.4f, 0.0f, true, Ease.INTERNAL_Custom, "", CB_EndFullScreenShark);
                m_Effect1.SetAnimationCurve(NowID, m_OrgImageColorAnimtionCurve);
                break;
            case ENUM_DialogueEffect.Null:
                // With no effect, a Position of 2 queues a short bottom-to-top move of the whole
                // menu; lines on side 0 or 1 add nothing here.
                if (pDialogueTmp.Position == 2)
                {
                    m_Effect1.AddMoveIn(++NowID, gameObject, gameObject.name, ENUM_MoveType.DtoU, 0.0f, 0.1f, 0.0f, true, Ease.Linear, "", null);
                }
                break;
        }
    }
    
    public void SetNameAndContend(TextMesh pNameLabel, TextMesh pDialogueLabel, tk2dBaseSprite pBackground, tk2dBaseSprite pClickHere, S_Dialogue_Tmp pDialogueTmp, ref int NowID, bool samePerson)
    {
        // One ID is shared by the name text, the dialogue text and the click-here fade, so these
        // three run as one step.
        ++NowID;
        if (pNameLabel != null && !samePerson)
        {
            pNameLabel.gameObject.SetActive(true);
            pNameLabel.text = pDialogueTmp.ShowName;
            m_Effect1.AddText(NowID, gameObject, pNameLabel.name, pDialogueTmp.ShowName, 1.0f, 0.0f, false, "", null);
        }

        pDialogueLabel.gameObject.SetActive(true);
        // SmartTextMesh serves only as a layout pass: it wraps the raw text, the wrapped result is
        // copied into the real label, and it is hidden again.
        m_SmartTextMesh.UnwrappedText = pDialogueTmp.SpeechContent;
        m_SmartTextMesh.gameObject.SetActive(true);
        m_SmartTextMesh.NeedsLayout = true;
        m_SmartTextMesh.ForceUpdate();
        pDialogueLabel.text = m_SmartTextMesh.TheMesh.text;
        m_SmartTextMesh.gameObject.SetActive(false);
        m_Effect1.AddText(NowID, gameObject, pDialogueLabel.name, pDialogueTmp.SpeechContent, 1.0f, 0.0f, false, "", null);

        // The rename happens after the text effect was queued under the label's previous name; for
        // example, a parent named "Dialog" and GUID 12 give "DialogLabel_GUID_12".
        pDialogueLabel.name = string.Format("{0}Label_GUID_{1}", pDialogueLabel.transform.parent.name, pDialogueTmp.GUID);

        if (!samePerson)
        {
            pClickHere.gameObject.SetActive(true);
            // The click-here fade is queued while the object is active and then hidden again; its
            // finish callback, CB_ShowFinish, makes sure the frame and text are visible.
            m_Effect1.AddAlpha(NowID, gameObject, pClickHere.name, 0.0f, 1.0f, 0.2f, 0.0f, false, Ease.Linear, "", CB_ShowFinish);
            pClickHere.gameObject.SetActive(false);
        }
    }

    void CB_ShowFinish(int ID)
    {
        if (m_pBackground == null)
            return;

        if (!m_pBackground.gameObject.activeInHierarchy)
            m_pBackground.gameObject.SetActive(true);

        if (m_pDialogueLabel == null)
            return;

        if (!m_pDialogueLabel.gameObject.activeInHierarchy)
            m_pDialogueLabel.gameObject.SetActive(true);

        // If the label is still empty when the fade ends, the raw speech is wrapped at a width of
        // 40 as a fallback.
        if (m_pDialogueLabel.text.Length == 0)
            m_pDialogueLabel.text = TextMeshHelper.WarpWord(m_pDialogueTmp.SpeechContent, 40);
    }

    public void CB_EndFullScreenShark(int ID)
    {
        m_SharkSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Puts every portrait, color, name frame and label back to its hidden, blank state; called at
    /// the start of a chain and whenever the speaker changes.
    /// </summary>
    void ResetGUIElement()
    {
        m_ImageIconLeft.transform.localPosition = m_OrgImageLeftlocalPos;
        m_ImageIconRight.transform.localPosition = m_OrgImageRightlocalPos;

        m_ImageIconLeft.gameObject.SetActive(false);
        m_ImageIconRight.gameObject.SetActive(false);

        m_ImageIconLeftForColor.color = Color.white;
        m_ImageIconRightForColor.color = Color.white;

        m_SharkSprite.color = Color.white;
        m_SharkSprite.gameObject.SetActive(false);

        m_nameFrameRight.gameObject.SetActive(false);
        m_nameFrameLeft.gameObject.SetActive(false);
        m_dialogClickHere.gameObject.SetActive(false);

        m_dialogText.text = "";
        m_nameTextLeft.text = "";
        m_nameTextRight.text = "";
    }

    /// <summary>
    /// Always shows the next button. State 0 sets the last-line skip label and 1 the normal one;
    /// any other value leaves the label as it was.
    /// </summary>
    void SetFuncBtn(int State)
    {
        m_NextBtn.gameObject.SetActive(true);

        switch (State)
        {
            case 0:
                m_SkipBtnLab.text = GameDataDB.StrID(4203);
                break;
            case 1:
                m_SkipBtnLab.text = GameDataDB.StrID(4201);
                break;
        }
    }

#endregion

    bool m_ButtonClickEnable = false;

    /// <summary>
    /// Targets chosen by PlayDialogue for the current side and shared by SetAndPlayEffect,
    /// CB_ShowFinish and the tap handler.
    /// </summary>
    tk2dSpriteFromTexture m_pTargetImageIcon;
    TextMesh m_pDialogueLabel;
    TextMesh m_pNameLabel;
    tk2dBaseSprite m_pBackground;
    tk2dBaseSprite m_pClickHere;

    ENUM_MoveType m_emMoveType = ENUM_MoveType.Null;
    
    // 略過按下對話的計時器
    public void SetIgnoreNextDialogueTimer(bool value)
    {
        m_IgnoreDialogueTime = value;
    }

    #region 事件處理
    void OnSkipFinishBtn_Click(tk2dUIItem uiItem)
    {
        // Ignored while a line is still being set up, including during the texture load.
        if (!m_ButtonClickEnable)
            return;

        CloseDialogue();
    }

    void OnNextBtn_Click(tk2dUIItem uiItem)
    {
        if (!m_ButtonClickEnable)
            return;

        if (m_NowDialogueID <= 0)
            return;
        
        // 假如對話或名稱文字沒有被Active，則強制Active起來
        if (!m_pDialogueLabel.gameObject.activeInHierarchy || !m_pNameLabel.gameObject.activeInHierarchy)
        {
            m_pDialogueLabel.gameObject.SetActive(true);
            m_pNameLabel.gameObject.SetActive(true);
            return;
        }

        //檢查目前劇情是不是最後一個了，是的話按下去會變關閉，就把關閉的事情交給GUIDialog
        S_Dialogue_Tmp pDialogueTmp_Now = GameDataDB.DialogueDB.GetData(m_NowDialogueID);
        // On the last line, or if the template is gone, a tap closes the chain at once without
        // waiting for the delay.
        if(pDialogueTmp_Now == null || pDialogueTmp_Now.NextID <= 0)
        {
            CloseDialogue();
            return;
        }

        // 等待時間已過才可進入下一段劇情
        if (m_NextDialogueTimer <= 0 || m_IgnoreDialogueTime)
        {
            EndDialogue();
        }
    }

    void OnDebugBtn_Click(tk2dUIItem uiItem)
    {
        Debug.Log("OnDebugBtn_Click");
        // Shows dialogue 3 as a full chain through the normal ShowDialogue path, starting with the
        // widget reset.
        ShowDialogue(3);
    }

    #endregion
    #endregion
}
