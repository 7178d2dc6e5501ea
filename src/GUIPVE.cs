/*
 * Drives the PVE chapter screen. A scrolling list shows chapter headers, the stage templates whose
 * GUID is a multiple of ten, and below it sit up to eight stage slots for the chapter on screen,
 * placed from per-chapter reference sprites. The chapter is GUID / 10 and the stage within it is
 * GUID % 10, so GUID 23 is stage 3 of chapter 2. The static m_NowCollegeIndex holds the shown
 * chapter across openings, while the nested list controller tracks its own selected row;
 * SetSelectSlotIDByKey and CreateAllSlot keep the two in step. Tapping a slot fills and opens a
 * confirm box, whose buttons check unlock state, fee and storage caps before starting a battle or
 * preview through JsonSlot_Pve.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Holoville.HOTween;
using Robot;

// Menu - GUIPVE
//
// 呈現在進入戰鬥前的主選單
//
[Prefab("Prefabs/HUD/Menu/PVEMenu")]
public class GUIPVE: Singleton<GUIPVE> {
    /// <summary>
    /// One chapter layout. The sprite at index i in m_RefPosList gives the local position, scale
    /// and sprite id for the i-th slot that CreateSlot builds in that chapter.
    /// </summary>
    [System.Serializable]
    public class S_RefPosContent
    {
        public List<tk2dSprite> m_RefPosList = new List<tk2dSprite>();
    }
	

    /// <summary>
    /// Filled in Awake with Button_College01, Button_College02 and so on, stopping at the first
    /// name the sprite collection lacks.
    /// </summary>
    public List<string> m_RefCollegeNameList = new List<string>();
    /// <summary>
    /// Chapter layouts indexed by chapter number. CreateAllSlot falls back to entry 0 when the
    /// chapter is past the end, so chapter 7 with five layouts uses layout 0.
    /// </summary>
    public List<S_RefPosContent> m_RefTypeList = new List<S_RefPosContent>();
    /// <summary>
    /// Delay before each slot refresh in ShowCollegeUpgradeEffect. With eight slots and 0.15 s, the
    /// whole effect takes about 1.2 s.
    /// </summary>
    public float m_ShowCollegeUpgradeEffectWaitTime = 0.15f;
    /// <summary>
    /// Filled and empty star icons share indices 0..2. SetAttackConfirmBoxData shows filled stars
    /// for the first score entries and empty ones for the rest.
    /// </summary>
    public 	tk2dSprite[] m_StarIcon = new tk2dSprite[3];
    public 	tk2dSprite[] m_StarIcon_Empty = new tk2dSprite[3];
    /// <summary>
    /// Stage slots of the chapter on screen, in creation order. An index here is also the layout
    /// entry the slot was placed from.
    /// </summary>
    private List<cUI_PVEBallSlot> m_SlotList = new List<cUI_PVEBallSlot>();
    /// <summary>
    /// Chapter header templates. RefreshCollegeAll hands this same list object to the list
    /// controller, so clearing and refilling it changes what the list shows on its next refresh.
    /// </summary>
    public List<S_Pve_Tmp> m_CollectPveTemplate = new List<S_Pve_Tmp>();
    /// <summary>
    /// Caps how many stage slots CreateAllSlot creates for one chapter.
    /// </summary>
    public const int m_PVE_MAPLEVEL_SHOWMAX = 8;
    /// <summary>
    /// Static, so the shown chapter survives closing and reopening; -1 until Awake picks one.
    /// CreateAllSlot writes it, and the difficulty upgrade and confirm box code read it as the
    /// chapter being acted on.
    /// </summary>
    public static int m_NowCollegeIndex = -1;
    public const int m_PVPENABLE_PVEGUID = 5;
    
	//最後一關沒評分的ＰＶＥ
    private static int m_NoScorePveGUID = -1;
    /// <summary>
    /// One-shot request. Open clears it and opens the event menu only if an event is available at
    /// that moment.
    /// </summary>
    public static bool m_OpenEventMenu = false;   
	/// <summary>
	/// Written by SetAttackConfirmBoxData with the clamped 0..3 score of the stage shown, or 0 for
	/// a stage with no saved record.
	/// </summary>
	private static int m_PreviousScore = 0;

    /// <summary>
    /// Stage chosen by the last slot tap. The confirm box buttons start this stage, and
    /// CheckCanFight and SetNoScorePveGUID read it.
    /// </summary>
    private S_Pve_Tmp m_NowPveTemplete;
    /// <summary>
    /// Set by CustomOpen and passed to GUIPVP.EnterSlot for every slot created.
    /// </summary>
    private bool m_OpenByPVP;
    /// <summary>
    /// True while ShowCollegeUpgradeEffect runs. Update then refuses to start a new dial drag.
    /// </summary>
    private bool m_bIsShowUpgradeEffectNow;
    private Vector3 m_TouchStartPos;
    private Vector3 m_TouchDirection;
    /// <summary>
    /// Set by a press inside m_DialArea and cleared on release. Chapters only step while it is set.
    /// </summary>
    private bool m_TouchInDialAreaFlag;
    private bool m_DialRolling;
    public BoxCollider2D m_DialArea;
    public tk2dUIItem m_CloseButton;
    public GameObject m_InputMaskCollider;
    public GameObject m_ShowUpgradeMask;
    public tk2dSpriteFromTexture m_BgSprite;
    public tk2dSpriteFromTexture m_BgRouteSprite;
    public tk2dSprite m_BgRouteSpriteColor;
    public GameObject m_BgRouteEffect;
    /// <summary>
    /// Kept so HideBgRoute can stop a fade that is still running.
    /// </summary>
    private Tween m_BgRouteFadeTween;
    public tk2dSlicedSprite m_Title1Sprite;
    public tk2dCameraAnchor m_CameraAnchorUpperLeft;
    public TextMesh m_NameText;
    public tk2dUIItem m_PVPPointUIItem;
    public TMPro.TextMeshPro m_PVPPointText;
    public cUI_PvpExpIcon m_PvpPointIcon;
    public GUITipSprite m_tipScript;
    public GameObject m_CombatProtectContent;
    public tk2dSprite m_CombatProtectIcon;
    public TMPro.TextMeshPro m_CombatProtectTimeText;
    public tk2dCameraAnchor m_CameraAnchorUpperCenter;
    public tk2dCameraAnchor m_CameraAnchorUpperRight;
    public GameObject m_PropertyContent;
    private GUIPropertyContent m_PropContScript;
    public tk2dUIItem m_PrayAllButton;
    public tk2dUIItem m_ActivityButton;
    public TMPro.TextMeshPro m_ActivityText;
    public tk2dSprite m_ActivityIcon;
    public TMPro.TextMeshPro m_ActivityRemainTime;
    public tk2dUIItem m_PVPPVEButton;
    public tk2dSprite m_PVPPVESprite;
    public TMPro.TextMeshPro m_PVPPVEText;
    public tk2dSprite m_Button_College_Example;
    public tk2dCameraAnchor m_CameraAnchorLowerCenter;
    public tk2dCameraAnchor m_CameraAnchorLowerLeft;
    public tk2dCameraAnchor m_CameraAnchorLowerRight;
    public tk2dCameraAnchor m_CameraAnchorMiddleCenter;
    public BoxCollider2D m_AppearRange;
    public GameObject m_AttackConfirmBox;
    public tk2dUIItem m_BoxCloseButton;
    public tk2dUIItem m_BoxOKButton;
    public tk2dSlicedSprite m_BoxOKDisableSprite;
    public TextMesh m_AttackText;
    public TMPro.TextMeshPro m_AttackNeedGoldText;
    public tk2dUIItem m_BoxPreviewButton;
    public tk2dSlicedSprite m_BoxPreviewDisableSprite;
    public TextMesh m_PreviewText;
    public TMPro.TextMeshPro m_PercentValue;
    public tk2dSprite m_StageSprite;
    public SmartTextMesh m_StageNameText;
    public TextMesh m_StageDifficultyLvText;
    public TMPro.TextMeshPro m_StageGoldNumberText;
    public tk2dUIProgressBar m_StageGoldProgressBar;
    public TMPro.TextMeshPro m_StageSPNumberText;
    public tk2dUIProgressBar m_StageSPProgressBar;
    public tk2dUIItem m_SlotRefObj;
    public GameObject m_AllClearEffect;
    public tk2dUIItem m_AllClearCollider;
    public GameObject m_LoseGamePrompt;
    private bool m_CloseBySwitch;
    public GUIPVE.MyDynamicListController m_DynamicListController;
    

	/// <summary>
	/// Setup that needs no GUI camera: clears placeholder text, gathers chapter button sprite
	/// names, fits the list to screen width, builds list graphics and chapter data, and picks the
	/// starting chapter. The object is kept across scene loads, so the static chapter index carries
	/// over between screens.
	/// </summary>
	protected virtual void Awake()
    {
        m_LoseGamePrompt.transform.Find("Bg").GetComponent<tk2dSlicedSprite>().color = Color.white;
		//清掉UI上預設顯示文字
		this.m_StageDifficultyLvText.text = "";
		this.m_StageNameText.TheMesh.text = "";
        

		//串好所有ＰＶＥ的關卡圖示
		for (int i = 0; i < 10; ++i)
        {
			// i = 0 gives Button_College01 and i = 9 gives Button_College10. The loop ends at the
			// first name the collection does not have (id -1), so it adds at most ten names.
			string spriteName = string.Format("Button_College{0}", (i + 1).ToString().PadLeft(2, '0'));
            if (this.m_Button_College_Example.Collection.GetSpriteIdByName(spriteName) == -1) break;
            this.m_RefCollegeNameList.Add(spriteName);
        }

        //設定 容器區塊大小 & 捲動範圍
        {
            BoxCollider listBoxCollider = this.m_DynamicListController.m_ScrollableArea.GetComponent<BoxCollider>();
            Vector3 boxSize = listBoxCollider.size;
            boxSize.x = SpriteHelper.GetScreenWidthForUI();
            listBoxCollider.size = boxSize;
            // The visible length is set to the collider width, so the list scrolls over exactly
            // one screen width.
            this.m_DynamicListController.m_ScrollableArea.VisibleAreaLength = boxSize.x;
		}
        //設定 關卡スロット，即使是擷取範例物件，也是有一個自己的位置設定，需要設定一下
        {
            GameObject fakeSlotObj = this.m_DynamicListController.m_SlotRefObj;
            Vector3 fakeSlotPos =  fakeSlotObj.transform.localPosition;
            // Puts the template row flush with the left screen edge: x = -width / 2 + rowWidth /
            // 2. For example, a width of 1136 and a row of 200 give -568 + 100 = -468.
            fakeSlotPos.x = -SpriteHelper.GetScreenWidthForUI() / 2f + fakeSlotObj.GetComponent<BoxCollider>().size.x / 2f;
            fakeSlotObj.transform.localPosition = fakeSlotPos;
        }

        this.m_PropContScript = this.m_PropertyContent.GetComponent<GUIPropertyContent>();

        // Row objects are built before any data exists. CollectCollegeList and RefreshCollegeAll
        // then bind the header list to them.
        this.m_DynamicListController.CreateListGraphics();

        // List Data
        CollectCollegeList();
        // RefreshCollegeAll needs the headers gathered by CollectCollegeList, because it hands
        // that list to the controller.
        RefreshCollegeAll();

        //設定 m_NowCollegeIndex，最後選擇的地圖ＩＤ
		if (m_NowCollegeIndex < 0 || CheckIfMapCompleted(m_NowCollegeIndex))
        {
			// Starts at the chapter of the furthest reached stage when no chapter is stored yet,
			// or when the stored chapter's stage at offset 7 is done. For example, a furthest GUID
			// of 23 gives chapter 2. A negative index never reaches CheckIfMapCompleted because of
			// the short-circuit.
			m_NowCollegeIndex = (GetMaxPVEClearGUID() / 10);
            
		}

        m_LoseGamePrompt.SetActive(false);

        DontDestroyOnLoad(this.gameObject);
	}

    /// <summary>
    /// This and the next two methods are run by Invoke from Open using their names as strings, so
    /// renaming one would silently drop that step of the all-clear sequence.
    /// </summary>
    private void SwordFlyInSoundEffect()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20012);
    }
    private void AllClearWordStopSoundEffect()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20101);
    }
    private void AllClearEffectEnd()
    {
        // Runs 3.15 s after Open starts the all-clear effect. It moves the list and slots to the
        // chapter of the furthest stage, then hides the effect and its full-screen blocker.
        // CreateAllSlot gets bOpen false, so the slots stay as they are when that chapter is
        // already shown.
        int nowIndex = GetMaxPVEClearGUID() / 10;
        this.m_DynamicListController.SetSelectSlotIDByKey(nowIndex);
        CreateAllSlot(nowIndex, false, true);
        this.m_AllClearCollider.gameObject.SetActive(false);      
        this.m_AllClearEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs once per instance. It sets camera anchors and fixed texts, subscribes the button
    /// handlers, and sizes the full-screen colliders to the UI screen size.
    /// </summary>
    void Start()
    {
		//初始化各個UI元件的位置
        InitPos();       

        //設置攝影機
        Camera fourthCamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
		// Every anchor on this screen uses the GUI system's screen camera fetched just above.
		this.m_CameraAnchorUpperLeft.AnchorCamera = fourthCamera;

        //設定玩家名字
		this.m_NameText.text = GameDataDB.StrID(4108/*受難客棧主人*/);

        //設定ＰＶＰ積分
        UpdatePVPScoreNumber(Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp);

        //設定保護時間
        this.m_CombatProtectTimeText.text = "0";

		this.m_CameraAnchorUpperCenter.AnchorCamera = fourthCamera;

		this.m_CameraAnchorUpperRight.AnchorCamera = fourthCamera;
        // Event handler
        // Button
        this.m_CloseButton.OnClickUIItem += OnCloseButtonClick;

        this.m_ActivityButton.OnClickUIItem += this.OnActivityButtonClick;
        this.m_ActivityText.text = GameDataDB.StrID(4113);

        this.m_PVPPVEButton.OnClickUIItem += this.OnPVPPVEButtonClick;
        this.m_PVPPVEText.text = GameDataDB.StrID(4114);

        //設定最下方按鈕的Camera
        this.m_CameraAnchorLowerCenter.AnchorCamera = fourthCamera;

        this.m_CameraAnchorLowerLeft.AnchorCamera = fourthCamera;

        this.m_CameraAnchorLowerRight.AnchorCamera = fourthCamera;

        this.m_CameraAnchorMiddleCenter.AnchorCamera = fourthCamera;

        // AttackConfirmBox
        this.m_AttackText.text = GameDataDB.StrID(2001);    // 攻打

        //設定預覽按鈕
        this.m_PreviewText.text = GameDataDB.StrID(2009);   // 預覽

        this.m_BoxCloseButton.OnClickUIItem += this.OnAttackConfirmBoxCloseButtonClick;

		this.m_BoxOKButton.OnClickUIItem += this.OnAttackConfirmBoxOKButtonClick;

		this.m_BoxPreviewButton.OnClickUIItem += this.OnAttackConfirmBoxPreviewButtonClick;
        //-----
        //設定InputMask範圍
        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);


        m_ShowUpgradeMask.SetActive(false);

        // The all-clear blocker also spans the screen, so taps are swallowed while the effect
        // plays.
        this.m_AllClearCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);

        // The dial area keeps its height but spans the full width, so a drag can start anywhere
        // across the slot band.
        this.m_DialArea.size = new Vector2(SpriteHelper.GetScreenWidthForUI(), m_DialArea.size.y);

        // The title bar takes 80% of the screen width; 1136 px gives 908.8.
        this.m_Title1Sprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.8f, m_Title1Sprite.dimensions.y);

        // 預設不顯示 攻打/預覽 ConfirmBox
        this.m_AttackConfirmBox.SetActive(false);

        this.m_PVPPointUIItem.OnClickUIItem += this.OnPVPPointClick;

        this.m_PrayAllButton.OnClickUIItem += this.OnUpdatePrayAllButtonClick;

        // Backgrounds arrive through callbacks once loading completes. Until SetBgTexture and
        // SetBgRouteTexture run, these sprites hold whatever they had before.
        Project2App.instance.m_TextureManager.DoPreLoadTexture("S_Background_PVE_new2", SetBgTexture);
        Project2App.instance.m_TextureManager.DoPreLoadTexture("S_Background_PVE_Route", SetBgRouteTexture);

        this.m_bIsShowUpgradeEffectNow = false;

        // Refreshes the event countdown every second from now on, independent of Open and Close.
        this.InvokeRepeating("UpdateEventStatus", 0f, 1f);
    }

    /// <summary>
    /// Per-frame input, skipped entirely while a message box, the event menu or the all-clear
    /// effect is active. Otherwise, in order: it closes the confirm box on a tap outside it, hides
    /// the tip on a tap on the mask, and steps chapters when the player drags across the dial area.
    /// </summary>
    void Update()
    {
        // Event中
        if (Singleton<GUIMessageBox>.instance.gameObject.activeInHierarchy == true)
            return;

        // 起始選單冰凍
        if (Singleton<GUIEventMenu>.m_IsAwake == true && Singleton<GUIEventMenu>.instance.gameObject.activeInHierarchy == true)
            return;

        // AllClearEffect中
        if (this.m_AllClearEffect.activeInHierarchy == true)
            return;

        if (this.m_AttackConfirmBox.activeInHierarchy == true)
        {
            // The outside-tap test is skipped while a purchase, OK/Cancel or guide dialog covers
            // the confirm box, so taps on those dialogs do not close it.
            if (Singleton<GUIItemMallConfirmBox>.instance.gameObject.activeInHierarchy == true)
                return;

            if (Singleton<GUIOKCancelBox>.instance.gameObject.activeInHierarchy == true)
                return;

            if (Singleton<GUIUserGuide>.instance.gameObject.activeInHierarchy == true)
                return;

            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);

                bool clickOutScreen = true;

                RaycastHit hit;

                // A tap counts as inside when it hits the box collider, or a UI item whose parent
                // name contains the slot template name. Tapping another stage slot therefore
                // leaves the box to that slot's click handler instead of closing it first.
                if (this.m_AttackConfirmBox.GetComponent<BoxCollider>().Raycast(ray, out hit, Mathf.Infinity))
                    clickOutScreen = false;

                tk2dUIItem tui = GUIExchangeInfo.RaycastForUIItem();
                if (tui != null)
                {
                    if (tui.transform.parent.name.IndexOf(this.m_SlotRefObj.name) >= 0 )
                        clickOutScreen = false;
                }

                if (clickOutScreen == true)
                    CloseAttackConfirmBox();
            }
        }

        if (this.m_tipScript.GetShow() == true)
        {
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(ray, out hit, Mathf.Infinity))
                {
                    m_tipScript.SetHide();
                }
            }
        }

        // 碰撞偵測 - 拖放關卡球滾動
        if (Input.GetMouseButtonDown(0) &&
            this.m_DialArea.OverlapPoint(Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition)))
        {
            // The press point is recorded even during the upgrade effect, but the drag flag is
            // only armed when no effect is playing.
            this.m_TouchStartPos = Input.mousePosition;
            if(this.m_bIsShowUpgradeEffectNow == false)// 如果不是正在演出關卡回放，才可以觸控小圈圈
                this.m_TouchInDialAreaFlag = true;
        }

        // The id is the string CreateSlot hands to GUIPVP.EnterSlot. While a tween under it runs,
        // drags do not step chapters.
        bool IsTweening = HOTween.IsTweening(this.gameObject.name + "EnterSlot");

        if (Input.GetMouseButton(0) == true && this.m_TouchInDialAreaFlag == true &&
            IsTweening == false)
        {
            // The pointer must move more than TouchFT from the press point. The press point is not
            // moved after a step, so a drag held past the threshold can step again each time the
            // tween check clears.
            if (Vector3.Distance(Input.mousePosition, this.m_TouchStartPos) > Project2App.instance.mit2DSystem.TouchFT)
            {
                this.m_TouchDirection = Input.mousePosition - this.m_TouchStartPos;

                // Dragging left (negative x) moves to the next chapter, capped at the chapter of
                // the furthest stage; slots then enter right to left. For example, at chapter 1
                // with a furthest GUID of 23, the drag may reach chapter 2 but no further. An open
                // confirm box closes because its stage leaves the screen.
                if (this.m_TouchDirection.x < 0)
                {
                    int nowIndex = this.m_DynamicListController.m_NowClickCollegeIndex;
                    int maxIndex = GetMaxPVEClearGUID() / 10;
                    if (nowIndex < maxIndex)
                    {
                        ++nowIndex;
                        CreateAllSlot(nowIndex, false, true);
                        this.m_DynamicListController.SetSelectSlotIDByKey(nowIndex);
                        if(this.m_AttackConfirmBox.activeInHierarchy == true )
                        {
                            this.CloseAttackConfirmBox();
                        }
                    }
                }
                else if (this.m_TouchDirection.x > 0)
                {
                    // Dragging right moves back one chapter, down to chapter 0, and slots enter
                    // left to right.
                    int nowIndex = this.m_DynamicListController.m_NowClickCollegeIndex;
                    if (nowIndex > 0)
                    {
                        --nowIndex;
                        CreateAllSlot(nowIndex, false, false);
                        this.m_DynamicListController.SetSelectSlotIDByKey(nowIndex);
                        if (this.m_AttackConfirmBox.activeInHierarchy == true)
                        {
                            this.CloseAttackConfirmBox();
                        }
                    }
                }
            }
        }
        else if (Input.GetMouseButtonUp(0) == true && this.m_TouchInDialAreaFlag == true)
        {
            // Releasing clears the flag, so the next drag needs a fresh press inside the dial
            // area.
            this.m_TouchInDialAreaFlag = false;
        }
	}

    public void CustomOpen(bool bOpenByPVP)
    {
        // Must be set before Open, because Open leads through OpenRefreshPVEList into CreateSlot,
        // which passes this flag to each slot's entry tween.
        this.m_OpenByPVP = bOpenByPVP;

        Open();
    }

    /// <summary>
    /// The scroll handler is attached only while enabled and detached in OnDisable, so repeated
    /// enable cycles do not stack handlers.
    /// </summary>
    void OnEnable()
    {
        //強插拖曳偵測
        this.m_DynamicListController.m_ScrollableArea.OnScroll += this.m_DynamicListController.OnScroll;
    }

    void OnDisable()
    {
        this.m_DynamicListController.m_ScrollableArea.OnScroll -= this.m_DynamicListController.OnScroll;
    }
    // 開啟遊戲選單
    public override void Open()
    {
        // Open runs in a fixed order: music and mask and input-lock registration, the all-clear
        // check after a battle, slot rebuild, resource and score labels, the protect timer, saving
        // PVE as the last mode, then base.Open, then one-time guides and prompts, and a final list
        // refresh.
        Project2App.instance.PlayBGMusicByGUID(10020, -1f);

        // 之後子視窗全部用這個遮罩
        Project2App.instance.AddShowTranslucentMaskMenuList(this.gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
        
        // After a battle the combat manager still holds its template. If that is the stage marked
        // by SetNoScorePveGUID, the screen returns to its chapter; GUID 27, for example, gives
        // chapter 2. When that chapter's stage at offset 7 is now done, the marker resets and the
        // timed all-clear sequence plays.
        if (Project2App.instance.combatManager.m_PVETemplete != null &&
            GUIPVE.m_NoScorePveGUID == Project2App.instance.combatManager.m_PVETemplete.GetGUID())
        {
            GUIPVE.m_NowCollegeIndex = GUIPVE.m_NoScorePveGUID / 10;

            if (CheckIfMapCompleted(GUIPVE.m_NowCollegeIndex) == true)
            {
                GUIPVE.m_NoScorePveGUID = -1;
                // 所有地圖通關AllClear
                this.m_AllClearCollider.gameObject.SetActive(true);
                this.m_AllClearEffect.gameObject.SetActive(true);
                Invoke("SwordFlyInSoundEffect", 0.1f);
                Invoke("AllClearWordStopSoundEffect", 0.4f);
                Invoke("AllClearEffectEnd", 3.15f);
            }           
        }

        // Slots are rebuilt with bOpen true, so they are recreated even when the chapter has not
        // changed.
        OpenRefreshPVEList();

        UpdatePropertyValue();


        UpdatePVPScoreNumber(Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp);

        // The guard keeps a second Open without a Close from stacking a second repeating timer.
        // The first tick fires almost at once.
        if (IsInvoking("UpdateCombatProtectTime") == false)
        {
            InvokeRepeating("UpdateCombatProtectTime", 0.0001f, 1.0f);
        }

        // The saved choice is written out right away through SaveData.
        Project2App.GetGameSystemData().SetLastOpenPVPPVE(ENUM_PVPPVEType.PVE);
        Project2App.instance.m_GameDataManager.SaveData();

        Singleton<GUIMessageUnderBar>.instance.isEnable = true;

        base.Open();

        if (m_OpenEventMenu == true )
        {
            m_OpenEventMenu = false;

            // The flag is already cleared, so a request made while no event is running is dropped
            // rather than kept for later.
            if (WelriNia.CheckIfEventAvailable() == true)
            {
                OpenEventMenu();
            }

        }

        UpdateEventStatus();

        UpdatePVPButton();

        // Guide 1100 shows only when no first-stage-finish guide fires, the castle level is at
        // least 3, and guide 39 has not played. CheckFirstTimeFinishStageUserGuide is evaluated
        // first and can start a guide itself.
        if (this.CheckFirstTimeFinishStageUserGuide() == false &&
            Project2App.instance.roleSystem.GetRoleData().GetCastleLv() >= 3 &&
            Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(39) == false)
        {
            Singleton<GUIUserGuide>.instance.ShowUserGuide(1100);
        }

        // 玩家 PVE 第 1 次通過第 7 關, 出現訊息視窗
        if (WelriNia.CheckIfStageCompleted(7) == true &&
            Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(42) == false)
        {
            // Because of the else, at most one of these two prompts shows per Open. Each marks its
            // guide id as played, so it never shows again.
            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1836));
            Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1837));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Project2App.instance.FacebookSys.FBOpenFanPage);
            Singleton<GUIOKCancelBox>.instance.OpenEX();

            // 續後不再出現此訊息視窗
            Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(42);
        }
        else if (WelriNia.CheckIfStageCompleted(17) == true &&
            Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(43) == false)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1838));
            Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1839));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Project2App.instance.RateUs);
            Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(43);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }

        UpdatePrayAllButton();

        // Any route overlay left from before is hidden and its fade stopped before the screen is
        // shown again.
        HideBgRoute();

        // The list is refreshed last, which re-derives the controller's chapter from its selected
        // row after the slot rebuild above.
        RefreshCollegeAll();
    }

    // 關閉遊戲選單
    public override void Close()
    {
        // base.Close runs first. The close button is then re-enabled (CloseEX disables it), the
        // confirm box and slot selections are cleared, and tweens under the two ids below are
        // stopped so none keep running on a hidden screen.
        base.Close();

		this.m_CloseButton.enabled = true;

        this.CloseAttackConfirmBox();

        HideAllBallSlotArrow(-1);

        HOTween.Kill(this.gameObject.name + "EnterSlotSlotMoveToYoyo");
        HOTween.Kill(this.gameObject.name + "EnterSlotGiftMoveToYoyo");

        // Stops the one-second protect timer that Open started, so it is not running while the
        // screen is closed.
        if (IsInvoking("UpdateCombatProtectTime") == true)
        {
            CancelInvoke("UpdateCombatProtectTime");
        }

        // 之後子視窗全部用這個遮罩
        Project2App.instance.RemoveShowTranslucentMaskMenuList(this.gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);

        // Main music returns only when the PVP screen is not active and the game is in MainState.
        // OnPVPPVEButtonClick opens PVP before calling Close, so this check sees PVP active and
        // leaves the music alone.
        if (Singleton<GUIPVP>.instance.gameObject.activeInHierarchy == false &&
            Project2App.instance.GetCurrentGameState().name == "MainState")
        {
            Project2App.instance.PlayBGMusicByGUID(10010, -1f);
        }
    }

    // 關閉遊戲選單，這個版本不會影響 State
    public override void CloseEX()
    {
        // Hides through base.CloseEX and disables the close button, but skips Close's own cleanup:
        // the protect timer, mask and input-lock entries and music stay as they were. A later
        // Close re-enables the button.
        base.CloseEX();

        this.m_CloseButton.enabled = false;
    }

    // 檢查玩家是否可玩此 PVE
    public bool CheckCanFight(bool bShowMessage)
    {
        // Checks in order: a barrack star level above 0, the stage unlock condition, then its
        // unlock time. It returns at the first failure, showing that failure's message when
        // bShowMessage is true. m_NowPveTemplete must already be set by a slot tap.
        if (Project2App.instance.roleSystem.GetRoleData().GetBarrackNowStarLv() <= 0)
        {
			if (bShowMessage)
            {
                // Queues this screen to be closed and reopened around the barrack screen, which
                // the message box's OK button opens.
                Singleton<GUIBarrack>.instance.m_WaitCloseUIList.Add(GUIPVE.instance);
                Singleton<GUIBarrack>.instance.m_WaitOpenUIList.Add(GUIPVE.instance);

                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(4105), GameDataDB.StrID(4101), ENUM_MessageBoxType.OK, Singleton<GUIBarrack>.instance.OnOpenButtonClick);
            }

			return false;
        }
        // 地圖關卡等級, 優先檢查
        if (Project2App.instance.roleSystem.GetRoleData().CheckPveOpenCondition(m_NowPveTemplete) == false)
        {
            if (bShowMessage == true)
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(4102), GameDataDB.StrID(4101), ENUM_MessageBoxType.OK);

            return false;
        }

        // 判斷玩家是否達到地圖的開通時間
        if (Project2App.instance.roleSystem.GetRoleData().CheckPveOpenTime(m_NowPveTemplete) == false)
        {
            if (bShowMessage == true)
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(4103), GameDataDB.StrID(4101), ENUM_MessageBoxType.OK);

            return false;
        }
        
        return true;
    }

    private void UpdateEventStatus()
    {
        string longestEventName = "";
        // GetLongestEventRemainTime fills the text by ref. On true, the remaining time is shown
        // and the icon is full white; otherwise the text is hidden and the icon gets a fixed
        // dimmer tint.
        if (WelriNia.GetLongestEventRemainTime(ref longestEventName) == true)
        {
            this.m_ActivityRemainTime.gameObject.SetActive(true);
            this.m_ActivityRemainTime.text = longestEventName;
            this.m_ActivityIcon.color = UnityEngine.Color.white;
        }
        else
        {
            this.m_ActivityRemainTime.gameObject.SetActive(false);
            this.m_ActivityIcon.color = WelriNia.ConvertRGBToColor(95, 90, 85);
        }
    }

    private void UpdatePVPButton()
    {
        // Checks PVP access without showing a message; it only decides the button tint.
        if (this.CheckCanUsePVP(false) == true)
        {
            this.m_PVPPVESprite.color = UnityEngine.Color.white;
        }
        else
        {
            this.m_PVPPVESprite.color = WelriNia.ConvertRGBToColor(85, 120, 145);
        }
    }

    //原關卡是否已經開放給玩家玩
    public static bool IsStageOpen(S_Pve_Tmp pve_Tmp)
    {
        // Static so the list controller can reuse it. Returns false with no role data; otherwise
        // the unlock condition and then the unlock time must both pass. Unlike CheckCanFight, it
        // ignores the barrack level and shows nothing.
        C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();

        if (roleData == null)
        {
            return false;
        }

        bool bStageOpen = true;

        //判定玩家是否達到地圖要解鎖的關卡等級
        if (roleData.CheckPveOpenCondition(pve_Tmp) == false)
        {
            bStageOpen = false;
        }
        //判定玩家是否達到地圖要解鎖的關卡時間
        else if (roleData.CheckPveOpenTime(pve_Tmp) == false)
        {
            bStageOpen = false;
        }

        return bStageOpen;
    }

    // 之後是用來收集PVE類別 PVE
    public void CollectCollegeList()
    {
        // Get Data List

        //資料集
        this.m_CollectPveTemplate.Clear();

        S_Pve_Tmp tmpTemplate = null;

        // ResetByOrder rewinds the ordered reader, so count calls to GetDataByOrder walk the table
        // once. Only GUIDs divisible by ten are kept as chapter headers: 0, 10 and 20 stay, while
        // 11 and 27 are skipped.
        int count = GameDataDB.PveDB.GetDataSize();
        GameDataDB.PveDB.ResetByOrder();

        for (int i = 0; i < count; ++i)
        {
            tmpTemplate = GameDataDB.PveDB.GetDataByOrder();
            if(tmpTemplate != null)
                if(tmpTemplate.GUID % 10 == 0)
                {
                    this.m_CollectPveTemplate.Add(tmpTemplate);
                }
        }
    }

    public void RefreshCollegeAll()
    {
        // The controller gets the same list object, not a copy, so later changes to
        // m_CollectPveTemplate show up in the list on its next refresh.
        this.m_DynamicListController.m_DisplayData = this.m_CollectPveTemplate;

        this.m_DynamicListController.UpdateListGraphics();
        this.m_DynamicListController.RefreshAllListObject();

        // Must follow the data assignment, because it reads m_DisplayData to find the selected
        // row's chapter.
        this.m_DynamicListController.InitCollegeIndex();
    }

    /// <summary>
    /// Fills the confirm box for one stage: button states from IsStageOpen, stars and percent from
    /// the saved score, the gold and SP still to be earned, the entry fee and its colour, and a
    /// name picked by the chapter's difficulty. It does not open the box; OnSlotButtonClick calls
    /// it before OpenAttackConfirmBox.
    /// </summary>
    public void SetAttackConfirmBoxData(S_Pve_Tmp pveTemplete)
    {
        if (pveTemplete == null) return;

        // 原關卡是否已經開放給玩家玩
        bool bStageOpen = IsStageOpen(pveTemplete);
        
        // 其他SoulLife官方版設定
        #region SoulLife設定
        // 若地圖尚未開通或小於賞金獵人等級不能打 PVE
        this.m_BoxOKButton.enabled = true;
        // Both buttons are reset to enabled first, so reusing the box for a locked stage after an
        // open one, or the reverse, ends in the right state.
        this.m_BoxOKDisableSprite.gameObject.SetActive(false);

        this.m_BoxPreviewButton.enabled = true;
        this.m_BoxPreviewDisableSprite.gameObject.SetActive(false);
        
        if (bStageOpen == false)
        {
            this.m_BoxOKButton.enabled = false;
            this.m_BoxOKDisableSprite.gameObject.SetActive(true);

            this.m_BoxPreviewButton.enabled = false;
            this.m_BoxPreviewDisableSprite.gameObject.SetActive(true);
        }
        #endregion

        // 先隱藏評分
        for (int i = 0; i < 3; ++i)
        {
            this.m_StarIcon[i].gameObject.SetActive(false);
            this.m_StarIcon_Empty[i].gameObject.SetActive(false);
        }

        // 地圖Icon
        this.m_StageSprite.SetSprite(string.Format("Head_Pve{0}", GUIPVE.instance.m_DynamicListController.m_NowClickCollegeIndex + 1));

        // 若正玩地圖，此局玩家可得最大金錢及夢魂數量
        int goldNum = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_Gold(pveTemplete, pveTemplete.GetGUID());
        int spNum = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_SP(pveTemplete, pveTemplete.GetGUID());

        //更新玩家評分、該獲取最大金錢及夢魂數量
        S_PveLevelData pveLevelData = null;
        Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(pveTemplete.GUID, out pveLevelData);
        if (pveLevelData != null)
        {
            // The score is clamped to 0..3 so the star loops and the switch stay within the three
            // icons. The four scores map to 0%, 50%, 75% and 100%.
            int score = Mathf.Min(pveLevelData.score, 3);
            score = Mathf.Max(0, score);

            GUIPVE.m_PreviousScore = score;

            // 玩家過去有通關 PVE, 即遊戲紀錄存有「此 PVE 評分紀錄」
            // 有評分圖示
            for (int i = 0; i < score; ++i)
            {
                this.m_StarIcon[i].gameObject.SetActive(true);
            }

            // 空評分圖示
            for (int i = score; i < this.m_StarIcon.Length; ++i)
            {
                this.m_StarIcon_Empty[i].gameObject.SetActive(true);
            }
            switch (score)
            {
                case 0:
                    this.m_PercentValue.text = "0%";
                    break;
                case 1:
                    this.m_PercentValue.text = "50%";
                    break;
                case 2:
                    this.m_PercentValue.text = "75%";
                    break;
                case 3:
                    this.m_PercentValue.text = "100%";
                    break;



            }

            // 先扣掉 "過去已得" 金錢及夢魂，因為遊戲紀錄上打某個地圖獲得獎勵是「最大值」
            goldNum -= pveLevelData.gotGold;

            // Rewards already collected count against the maximum. With a maximum of 1000 gold and
            // 600 already collected, 400 remain; anything below zero becomes 0.
            goldNum = Mathf.Max(goldNum, 0);

            spNum -= pveLevelData.gotSP;

            spNum = Mathf.Max(spNum, 0);
        }
        else
        {
            //玩家從未通關 PVE
            for (int i = 0; i < 3; ++i)
            {
                this.m_StarIcon_Empty[i].gameObject.SetActive(true);
            }
            this.m_PercentValue.text = "0%";
            GUIPVE.m_PreviousScore = 0;
        }
        // 在此準備開打 PVE 所需費用（平台幣）
        int goldCost = CombatManager.CalPrepareCombatFee(true);
        // A fee of zero or less shows the free text; otherwise the number is grouped, so 12500
        // shows as 12,500 in an English culture.
        if (goldCost <= 0)
        {
            this.m_AttackNeedGoldText.text = GameDataDB.StrID(183/*免費*/);
        }
        else
        {
            this.m_AttackNeedGoldText.text = string.Format("{0:N0}", goldCost);
        }

        //調整字串成色
        TMPro.VertexGradient vertexGradient = this.m_AttackNeedGoldText.colorGradient;
        // Red gradient when current gold is below the fee, a light grey-to-white gradient
        // otherwise.
        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < CombatManager.CalPrepareCombatFee(true))
        {
            vertexGradient.topLeft = new Color32(254, 61, 29, 255);
            vertexGradient.topRight = new Color32(254, 61, 29, 255);
            vertexGradient.bottomLeft = new Color32(208, 25, 5, 255);
            vertexGradient.bottomRight = new Color32(208, 25, 5, 255);
            this.m_AttackNeedGoldText.colorGradient = vertexGradient;
        }
        else
        {
            vertexGradient.topLeft = new Color32(234, 234, 234, 255);
            vertexGradient.topRight = new Color32(255, 255, 255, 255);
            vertexGradient.bottomLeft = new Color32(157, 157, 157, 255);
            vertexGradient.bottomRight = new Color32(158, 158, 158, 255);
            this.m_AttackNeedGoldText.colorGradient = vertexGradient;
        }




        // Read pveTemplete display data, and place them in display media content.
        string pveName = "";

        int startID = m_NowCollegeIndex * 10; //取得目前關卡章節的第一關，不是目前關卡數字
        // Difficulty is read at the chapter's first GUID, built from the static chapter index
        // rather than from the stage's own GUID.
        int nowSubLv = Project2App.instance.roleSystem.GetRoleData().GetPveHardLv(startID);
        int subLvNameCount = 0;
        if (!string.IsNullOrEmpty(pveTemplete.Name_CH))
        {
            subLvNameCount += 1;
        }
        if (!string.IsNullOrEmpty(pveTemplete.Name_CH2))
        {
            subLvNameCount += 1;
        }
        if (!string.IsNullOrEmpty(pveTemplete.Name_CH3))
        {
            subLvNameCount += 1;
        }

        // Names rotate with difficulty: the level modulo the number of non-empty names picks
        // Name_CH, Name_CH2 or Name_CH3. For example, level 4 with three names gives 4 % 3 = 1,
        // Name_CH2. With only Name_CH set, every level picks it.
        int showSubLvNameIndex = nowSubLv % subLvNameCount;

        switch(showSubLvNameIndex)
        {
            case 0:
                pveName = pveTemplete.Name_CH;
                break;
            case 1:
                pveName = pveTemplete.Name_CH2;
                break;
            case 2:
                pveName = pveTemplete.Name_CH3;
                break;
        }


        string pveNameShow = pveName;
        // Everything from the first '@' on is hidden, so 'Gate@2' displays as 'Gate'. A name
        // without '@' shows in full.
        int posAtDot = pveName.IndexOf("@");

        if (posAtDot >= 0)
            pveNameShow = pveName.Substring(0, posAtDot);
        
        m_StageNameText.UnwrappedText = pveNameShow;
       
        // Flags the SmartTextMesh to lay out again after its unwrapped text changes.
        m_StageNameText.NeedsLayout = true;

        this.m_StageGoldNumberText.text = string.Format("{0:N0}", goldNum);
        // The bars show the remaining reward over the stage total; 400 of a GoldBonus_All of 1000
        // gives 0.4.
        this.m_StageGoldProgressBar.Value = (float)goldNum / (float)pveTemplete.GoldBonus_All;

        this.m_StageSPNumberText.text = string.Format("{0:N0}", spNum);
        this.m_StageSPProgressBar.Value = (float)spNum / (float)pveTemplete.SPBonus_All;
    }


    public void OpenAttackConfirmBox()
    {
        this.m_AttackConfirmBox.SetActive(true);

		// Registering with GUIRoot lets Backspace close the box through CloseAttackConfirmBox.
		Singleton<GUIRoot>.instance.AddOpenUI(this.m_AttackConfirmBox, CloseAttackConfirmBox, UICloseCondition.Backspace);
    }

    public void CloseAttackConfirmBox()
    {
        // Called from Close, chapter steps, outside taps and after starting a battle. It also
        // clears every slot's selection (-1 matches no index) and removes the GUIRoot entry added
        // when the box opened.
        this.m_AttackConfirmBox.SetActive(false);

        HideAllBallSlotArrow(-1);

        Singleton<GUIRoot>.instance.RemoveOpenUI(this.m_AttackConfirmBox);
    }

    //找出玩家打過的地圖歷程裡面ＩＤ最大的那個
    public int GetMaxPVEClearGUID()
    {
        // Returns 0 with no role data. First pass: every saved record with a positive score, or in
        // a chapter above 0, sets the GUID from its key, found again by value, so the last such
        // record in enumeration order wins. Second pass: an open stage whose Cond1 or Cond2 equals
        // the current GUID becomes the new GUID, so a chain such as 23, then 24 needing 23, then
        // 25 needing 24 is followed in one pass when read in that order.
        int pveGUID = 0;

        //從玩家的地圖歷程記錄中，找出最大的玩家打過的地圖ＩＤ
        C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
        if(roleData == null)
        {
            return pveGUID;
        }

        foreach (KeyValuePair<int, S_PveLevelData> pPveLevelData in Project2App.instance.roleSystem.GetRoleData().pveLevelData)
        {
            int pveChapter = pPveLevelData.Key / 10;
            int hardLvMax = Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[pveChapter];

            if (pPveLevelData.Value.score > 0 || pveChapter > 0)
            {
                pveGUID = Project2App.instance.roleSystem.GetRoleData().pveLevelData.Where(x => x.Value == pPveLevelData.Value).FirstOrDefault().Key;
            }
        }

        S_Pve_Tmp pveTemplete = null;

        int count = GameDataDB.PveDB.GetDataSize();
        GameDataDB.PveDB.ResetByOrder();           // 遊戲關卡ID - 地圖章節 (含第1章)

        for (int i = 0; i < count; ++i)
        {
            pveTemplete = GameDataDB.PveDB.GetDataByOrder();
            if (pveTemplete != null)
            {
                if (roleData.CheckPveOpenCondition(pveTemplete) == true && roleData.CheckPveOpenTime(pveTemplete) == true)
                {
                    if (pveTemplete.Cond1 == pveGUID || pveTemplete.Cond2 == pveGUID)
                    {
                        pveGUID = pveTemplete.GetGUID();
                    }
                }
            }
        }

        return pveGUID;
    }

    private void SetNoScorePveGUID()
    {
        // Marks the current stage when it has no saved record or a score of 0 or less; a scored
        // stage leaves any earlier marker in place. Open compares the marker with the battle's
        // template to decide whether to return to that chapter and check for all-clear.
        S_PveLevelData pTemp = null;

        Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(this.m_NowPveTemplete.GUID, out pTemp);

        if (pTemp != null)
        {
            if (pTemp.score <= 0)
                GUIPVE.m_NoScorePveGUID = this.m_NowPveTemplete.GUID;
        }
        else
            GUIPVE.m_NoScorePveGUID = this.m_NowPveTemplete.GUID;

    }


    private bool CheckIfMapCompleted(int mapIndex)
    {
        // A chapter counts as completed once its stage at offset 7 is completed, so chapter 3
        // checks stage 37. An index of -1 counts as completed.
        bool bCompleted = true;
        if (mapIndex != -1 && WelriNia.CheckIfStageCompleted((mapIndex * 10) + 7) == false)
        {
            bCompleted = false;
        }

        return bCompleted;
    }

	//回到ＰＶＥ的時候會呼叫
    public void OpenRefreshPVEList()
    {
        // Selects the list row at the chapter index, which is that chapter's header row when the
        // header list has one entry per chapter from 0 upward. It then rebuilds the slots with
        // bOpen true so they are recreated even for the same chapter.
        this.m_DynamicListController.SetSelectSlotIDByKey(GUIPVE.m_NowCollegeIndex);
        CreateAllSlot(GUIPVE.m_NowCollegeIndex, true, true);
    }

    /// <summary>
    /// Rebuilds the stage slots for one chapter. Without bOpen, a request for the chapter already
    /// shown returns at once. Otherwise the page sound plays, the static chapter index updates, the
    /// old slots are destroyed or animated out, and new slots are created for GUIDs from chapter *
    /// 10 upward, at most eight.
    /// </summary>
    public void CreateAllSlot(int collegeIndex, bool bOpen, bool bRightToLeft)
    {
        // 當前 = 目前玩家目標 , 同一頁就可以不要刷新
        if (bOpen == false &&
            GUIPVE.m_NowCollegeIndex == collegeIndex)
            return;
            Project2App.PlaySoundEffectDelayedByGUID(20007);


        GUIPVE.m_NowCollegeIndex = collegeIndex;

        // Create Ball Slot Clear

        if (bOpen == true)
        {
            // 開場直接砍掉
            foreach (cUI_PVEBallSlot slot in this.m_SlotList)
            {
                // On open the old slots are destroyed at once, with no exit animation.
                Destroy(slot.m_Base.gameObject);
            }
        }
        else
        {
            // 離場
            foreach (cUI_PVEBallSlot slot in this.m_SlotList)
            {
                // Tweens still running on the slot are stopped before its exit animation starts,
                // so the two do not move the same transform at once.
                HOTween.Kill(slot.m_Base.transform);

                GUIPVP.ExitSlot(slot, this.gameObject.name + "ExitSlot", bRightToLeft);
            }

            HideBgRoute();
        }

        // The list is emptied in both cases; slots that are still exiting are left to
        // GUIP.ExitSlot and are no longer tracked here.
        this.m_SlotList.Clear();

        int count = 0;

        int startID = (GUIPVE.m_NowCollegeIndex * 10);    //取得目前關卡章節的第一關，不是目前關卡數字
        //最後一關
        int endID = startID + 10;

        S_Pve_Tmp pveTemplete = GameDataDB.PveDB.GetData(startID);
        //創建過程發生錯誤
        if (pveTemplete == null)
        {
            // Returning here leaves the old slots already destroyed or exiting and no new ones
            // built.
            return;
        }

        // The layout comes from the header's chapter, falling back to layout 0 when there is no
        // entry for it.
        int typeContentNumber = pveTemplete.GUID / 10;

        if (typeContentNumber >= m_RefTypeList.Count)
            typeContentNumber = 0;

        GUIPVE.S_RefPosContent refPosContent = this.m_RefTypeList[typeContentNumber];
        if (refPosContent == null)
        {
            return;
        }

        // Create Ball Slot
        pveTemplete = null;
        int count2 = GameDataDB.PveDB.GetDataSize();
        GameDataDB.PveDB.ResetByOrder();
        int haveStatus = -1;
        for (int i = 0; i < count2; ++i)
        {
            if (count >= GUIPVE.m_PVE_MAPLEVEL_SHOWMAX)
                break;

            pveTemplete = GameDataDB.PveDB.GetDataByOrder();
            if (pveTemplete != null)
            {
                if (pveTemplete.GUID < startID)
                    continue;
                else if (pveTemplete.GUID > endID)
                {
                    break;
                }

                // The slot is created before the open checks, so locked stages still get a slot;
                // only the selection below depends on them.
                CreateSlot(pveTemplete, refPosContent, bRightToLeft, bOpen);

                bool isNewOpen = this.CheckIfStageNewOpen(pveTemplete.GetGUID());

                if (IsStageOpen(pveTemplete) == true && isNewOpen == true)
                {
                    // haveStatus ends as GUID % 10 of the last open, unscored stage read, and that
                    // slot is selected. For example, stages 10..14 scored and 15 open but unscored
                    // give 5. The value equals the slot's position when the chapter's stages run
                    // consecutively from the header.
                    haveStatus = pveTemplete.GetGUID() % 10;
                }
                
                ++count;
            }
        }
        if (haveStatus >= 0)
        {
            m_SlotList[haveStatus].SetSelected(true);
            
        }
        // Once guide 56 has played, chapter 0 shows the hint circle on the first of its first six
        // stages that has no score.
        if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(56) == true)
        {
            if (GUIPVE.m_NowCollegeIndex == 0)
            {
                for (int i = 0; i < 6; ++i)
                {
                    // 第一個沒有評分的關卡顯示提示圈
                    if (WelriNia.CheckPVEHaveScore(0, i) == false)
                    {
                        m_SlotList[i].m_HintCircle.gameObject.SetActive(true);
                        break;
                    }
                }
            }
        }
    }

    private void HideBgRoute()
    {
        this.m_BgRouteSprite.gameObject.SetActive(false);

        this.m_BgRouteEffect.SetActive(false);

        if (this.m_BgRouteFadeTween != null)
        {
            this.m_BgRouteFadeTween.Kill(false);
        }
    }

    public void ShowBgRoute()
    {
        // Returning when already visible keeps repeat calls from restarting the fade.
        if (this.m_BgRouteSprite.gameObject.activeInHierarchy == true)
            return;

        this.m_BgRouteSprite.gameObject.SetActive(true);
        this.m_BgRouteEffect.SetActive(true);

        this.m_BgRouteSpriteColor.color = new Color(1f, 1f, 1f, 0f);

        // DOTween animates the colour through the getter and setter, taking alpha from 0 to 1 over
        // 0.5 s.
        this.m_BgRouteFadeTween = DOTween.To(() => { return this.m_BgRouteSpriteColor.color; },
                                                 (x) => { this.m_BgRouteSpriteColor.color = x; },
                                                 new Color(1f, 1f, 1f, 1f), 0.5f);
    }

	//是否是玩家第一次破關？
    private bool CheckFirstTimeFinishStageUserGuide()
    {
        // Returns true at the first record of this guide type whose condition stage is completed
        // and for which PlayByTypeAndCondition returns true. Because of the &&,
        // PlayByTypeAndCondition is only called for completed stages.
        foreach (UserGuideRecord record in Singleton<GUIUserGuide>.instance.GetRecordByType(ENUM_UserGuideType.FirstTimeFinishStage))
        {
            if (
                (WelriNia.CheckIfStageCompleted(record.cond) == true) &&
                (Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.FirstTimeFinishStage, record.cond) == true)
               )
            {
                return true;
            }
        }

        return false;
    }

    private bool CheckIfStageNewOpen(int stageGUID)
    {
        S_PveLevelData pTemp = null;
        Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(stageGUID, out pTemp);
        if (pTemp == null)
        {
            return true;
        }

        if (pTemp.score <= 0)
        {
            return true;            
        }

        return false;
    }


    public void CreateSlot(S_Pve_Tmp pveTemplete, GUIPVE.S_RefPosContent refPosContent, bool bRightToLeft, bool bOpen)
    {
        // Clones the hidden slot template under the same parent and names it template name + GUID;
        // OnSlotButtonClick parses the GUID back from that suffix. It places the clone from the
        // layout entry at the current slot count and adds it to m_SlotList last, which makes the
        // next call use the next layout entry.
        if (pveTemplete == null) return;

        tk2dUIItem info = Instantiate(this.m_SlotRefObj);
        info.gameObject.name = m_SlotRefObj.name + pveTemplete.GUID;
        // 將 Gameobject 實體創建後，指定 Hierachy 架構關係
        info.gameObject.transform.parent = this.m_SlotRefObj.transform.parent;
        info.gameObject.transform.localScale = this.m_SlotRefObj.transform.localScale;

        //找出創建出來的位置
        int slotIndex = m_SlotList.Count;
        Vector3 vec = refPosContent.m_RefPosList[slotIndex].transform.localPosition;


        Vector3 scaleVec = refPosContent.m_RefPosList[slotIndex].scale;
        // z is minus a tenth of the reference x scale, so a scale of 1.2 gives z = -0.12 and
        // larger slots sit at a smaller z.
        info.gameObject.transform.localPosition = new Vector3(vec.x, vec.y, (-scaleVec.x * 0.1f));



        cUI_PVEBallSlot script = new cUI_PVEBallSlot();
        script.Init(info);

        script.m_RightToLeft = bRightToLeft;
        script.m_Base.OnClickUIItem += this.OnSlotButtonClick;

        script.m_ButtonGraphic.transform.localScale = scaleVec;
        script.m_ArrowContent.transform.localScale = scaleVec;
        // Only the status y is scaled, keeping it at the same place relative to the scaled button;
        // y 50 with a scale of 0.8 gives 40.
        script.m_StatusContent.transform.localPosition = new Vector3(script.m_StatusContent.transform.localPosition.x ,
                                                                     script.m_StatusContent.transform.localPosition.y * scaleVec.y,
                                                                     script.m_StatusContent.transform.localPosition.z);
            
        script.SetData(pveTemplete, false);
        script.m_MainSprite.SetSprite(refPosContent.m_RefPosList[slotIndex].spriteId);

        // The template is hidden after the first slot, and a clone of an inactive object starts
        // inactive, so each clone is activated before its entry tween.
        script.m_Base.gameObject.SetActive(true);

        GUIPVP.EnterSlot(script, this.gameObject.name + "EnterSlot", bOpen, this.m_OpenByPVP);
        
        this.m_SlotList.Add(script);

        //藏起原來的模型
        this.m_SlotRefObj.gameObject.SetActive(false);

    }

    /// <summary>
    /// Sets the three resource values at once. The Update*Number methods below animate to a value
    /// instead.
    /// </summary>
    void UpdatePropertyValue()
    {
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold);

        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp);

        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
    }

    public void UpdateGoldNumber(int value)
    {
        m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_GOLD, value);
    }
    public void UpdateSPNumber(int value)
    {
        m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_SOUL, value);
    }
    public void UpdateItemMallPointNumber(int value)
    {
        this.m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, value);
    }

    /// <summary>
    /// Shows the score with digit grouping and picks the icon for that score.
    /// </summary>
    public void UpdatePVPScoreNumber(int Value)
    {
        this.m_PVPPointText.text = string.Format("{0:N0}", Value);
        this.m_PvpPointIcon.SetSpriteByExp(Value);
    }

    public void UpdateCombatProtectTime()
    {
        // Runs every second while the screen is open.
        TimeSpan time = WelriNia.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime);
        this.m_CombatProtectTimeText.text = WelriNia.TimeSpanToString(time);

        RefreshCombatProtectVisible();
    }
    
    public void RefreshCombatProtectVisible()
    {
        TimeSpan time = WelriNia.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime);
        // The protect block is shown only while more than zero seconds remain.
        if( time.TotalSeconds > 0.0)
        {
            this.m_CombatProtectContent.SetActive(true);
        }
        else
        {
            this.m_CombatProtectContent.SetActive(false);
        }
        
    }

    public void HideAllBallSlotArrow(int ExceptIndex)
    {
        // Deselects every slot except ExceptIndex; passing -1 deselects all of them.
        int slotIndex = 0;
        foreach (cUI_PVEBallSlot slot in this.m_SlotList)
        {
            if (ExceptIndex == slotIndex)
            {
                slotIndex += 1;
                continue;
            }
            slot.SetSelected(false);
            slotIndex += 1;
        }
    }

    public void ScaleButton()
    {
        // Pops the confirm box to 1.1 × 1.2 over 0.1 s. iTween then calls OnScaleComplete on this
        // GameObject by name, which scales it back to 1 over another 0.1 s, so that method must
        // keep its name.
        iTween.ScaleTo(this.m_AttackConfirmBox, iTween.Hash("x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear,
                                                            "oncomplete", "OnScaleComplete", "oncompletetarget", this.gameObject));
    }

    public void OnScaleComplete()
    {
        iTween.ScaleTo(this.m_AttackConfirmBox, iTween.Hash("x", 1f, "y", 1f, "time", 0.1f, "easetype", iTween.EaseType.linear));
    }

    // 關閉按鈕按下
    private void OnCloseButtonClick(tk2dUIItem uiItem)
    {
		// From MainState the screen hides with CloseEX and the HUD refreshes its event icon. From
		// FightState control goes back to the main state. In any other state the tap does nothing.
		if (Project2App.instance.GetCurrentGameState().name == "MainState")
		{
			this.CloseEX();
            GUIHUD.instance.UpdateEventNotifyIcon();
        }
		else if (Project2App.instance.GetCurrentGameState().name == "FightState")
		{
			GUIHUDFight.instance.BackToMainState();
		}
    }

    // ItemMallPoint添加按鈕按下
    private void OnItemMallAddButtonClick(tk2dUIItem uiItem)
    {
        // 進入 GUIItemMall
        Singleton<GUIItemMall>.instance.GoToIAP();
    }

    // 活動按鈕按下
    private void OnActivityButtonClick(tk2dUIItem uiItem)
    {
        //判断 当前是否 有活动
        if (WelriNia.CheckIfEventAvailable() == true)
        {
            // Opens the event menu only while an event is available; otherwise a message box
            // explains that none is running.
            OpenEventMenu();
        }
        else
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(167), GameDataDB.StrID(165), ENUM_MessageBoxType.OK);
        }
    }


    private void OpenEventMenu()
    {
        // The event menu's parent is set to this screen before OpenEX shows it.
        Singleton<GUIEventMenu>.instance.m_Parent = this;
        Singleton<GUIEventMenu>.instance.OpenEX();
    }

	public bool CheckCanUsePVP(bool bShowMessage )
	{
        // PVP unlocks once stage GUID 5 is completed. The message label pads both numbers to two
        // digits, so chapter 0 and stage 5 give '01-06'.
        int requireColleageIndex = 0;
        int requireStageIndex = 5;
        {
            int colleageIndex = requireColleageIndex;
            string pveNameShow = string.Format("{0}-{1}", (colleageIndex + 1).ToString().PadLeft(2, '0'), (requireStageIndex + 1).ToString().PadLeft(2, '0'));

            if (WelriNia.CheckIfStageCompleted(requireStageIndex) == false)
            {
                if (bShowMessage == true)
                    Singleton<GUIMessageBox>.instance.Show(string.Format(GameDataDB.StrID(2011), pveNameShow), GameDataDB.StrID(2010) , ENUM_MessageBoxType.OK);

                return false;
            }
            

        }
        return true;
	}

    private void OnPVPPVEButtonClick(tk2dUIItem uiItem)
    {
        if (CheckCanUsePVP(true) == false)
        {
            return;
        }

        this.m_CloseBySwitch = true;

        // PVP opens before Close runs, so Close sees the PVP screen active and does not switch to
        // the main music.
        Singleton<GUIPVP>.instance.CustomOpen(true);
        this.Close();
    }

    // Slot按鈕按下
    private void OnSlotButtonClick(tk2dUIItem uiItem)
    {
        // The GUID is whatever follows the template name, so a template named Slot and an item
        // named Slot23 give 23.
        int pveTempleteGUID = System.Convert.ToInt32(uiItem.name.Substring(this.m_SlotRefObj.name.Length));
        S_Pve_Tmp pveTemplete = GameDataDB.PveDB.GetData(pveTempleteGUID);
        if (pveTemplete == null)
        {
            return;
        }

        // A GUID with no slot on screen stops here without touching the selection.
        int findIndex = this.m_SlotList.FindIndex(r => r.m_PveTemplete.GUID.Equals(pveTempleteGUID));
        if (findIndex == -1) return;

        // Hide All Arrow
        HideAllBallSlotArrow(findIndex);

        cUI_PVEBallSlot slot = this.m_SlotList[findIndex];
        if (slot == null) return;
        slot.SetSelected(true);

        // PVE
        this.m_NowPveTemplete = pveTemplete;
        // m_NowPveTemplete is set before filling the box, because the box's buttons and
        // CheckCanFight read it later.
        this.SetAttackConfirmBoxData(pveTemplete);

        // The box is moved next to the tapped slot, inside m_AppearRange.
        GUIPVP.AdjustAttackConfirmBoxPos(this.m_AttackConfirmBox, slot, this.m_AppearRange);

        OpenAttackConfirmBox();

        ScaleButton();
    }

    // AttackConfirmBoxCloseButton按下
    private void OnAttackConfirmBoxCloseButtonClick(tk2dUIItem uiItem)
    {
        // 關閉 AttackConfirmBox
        this.CloseAttackConfirmBox();
    }

    // AttackConfirmBoxOKButton按下
    private void OnAttackConfirmBoxOKButtonClick(tk2dUIItem uiItem)
    {
        // With no stage chosen, or if CheckCanFight fails, nothing happens.
        if (this.m_NowPveTemplete == null)
        {
            return;
        }
		if (CheckCanFight(true) == false)
        {
            return;
        }

        // 處理遊玩地圖管控訊息
        string pveName = this.m_NowPveTemplete.Name_CH;
        // Only the text before the first '@' goes into the purchase message.
        string pveNameShow = pveName;
        int posAtDot = pveName.IndexOf("@");
        if (posAtDot >= 0)
            pveNameShow = pveName.Substring(0, posAtDot);

        // 進戰鬥前需要花費金錢
        int goldCost = CombatManager.CalPrepareCombatFee(true);
        // Player gold足夠
        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= goldCost)
        {
            // 醒轉場景前先計算玩家是否會超過資源上限
            // 若不超過，直接同意進入遊玩 PVE 場景
            if (CheckIfEnoughResourceSpace(m_NowPveTemplete) == true)
            {
                // 進遊戲戰鬥場景
                JsonSlot_Pve.StartPveGame(1, this.m_NowPveTemplete.GUID, 0u);

                // 標記非評分 PVE
                SetNoScorePveGUID();

                // 關閉 AttackConfirmBox
                this.CloseAttackConfirmBox();
            }
            else
            {
                // This prompt appears when the battle could push gold or SP over the cap; its OK
                // starts the battle anyway through NoEnoughResourceSpaceAttackConfirm. Guide 40
                // plays the first time it appears.
                Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(4115));
                Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(4116));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(this.NoEnoughResourceSpaceAttackConfirm);
                Singleton<GUIOKCancelBox>.instance.OpenEX();

                if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40) == false)
                {
                    Singleton<GUIUserGuide>.instance.PlayByGUID(40);
                }
            }
        }
        else
        {
            // 進戰鬥前要再花費的金錢（平台幣）
            int goldNeed = goldCost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
            int tmp = 0;
            // GetResourceBuyPrice writes the diamond price for the missing gold into tmp. For
            // example, a fee of 500 with 200 gold on hand gives goldNeed 300. The purchase box's
            // OK then runs OnBuyGoldThenPVEAttackConfirmOKClick.
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, goldNeed, ref tmp);
            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103/*消費道具鑽石*/), ""));
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2008), goldNeed, GameDataDB.StrID(901), tmp , GameDataDB.StrID(903), pveNameShow));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(this.OnBuyGoldThenPVEAttackConfirmOKClick);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, tmp);
        }
    }

    /// <summary>
    /// Starts the same battle as the in-cap path once the player confirms the over-cap prompt.
    /// </summary>
    private void NoEnoughResourceSpaceAttackConfirm(tk2dUIItem uiItem)
    {
        // 進遊戲戰鬥場景
        JsonSlot_Pve.StartPveGame(1, this.m_NowPveTemplete.GUID, 0u);

        // 標記非評分 PVE
        SetNoScorePveGUID();

        // 關閉 AttackConfirmBox
        this.CloseAttackConfirmBox();
    }

    /// <summary>
    /// Fails when the gold still earnable plus current gold minus the fee exceeds the gold cap, or
    /// when the SP still earnable plus current SP exceeds the SP cap. For example, a maximum of
    /// 1000 with 400 already collected, 8000 on hand, a fee of 300 and a cap of 9000 give 600 +
    /// 8000 - 300 = 8300, which fits.
    /// </summary>
    private bool CheckIfEnoughResourceSpace(S_Pve_Tmp pveTemplete)
    {
        // 尚未醒轉先判斷資源是否已達上限
        int getGoldMax = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_Gold(pveTemplete, pveTemplete.GetGUID());
        int getSPMax = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_SP(pveTemplete, pveTemplete.GetGUID());

        int goldCost = CombatManager.CalPrepareCombatFee(true);
        int nowGoldTmp = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
        int maxGoldTmp = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
        int nowSPTmp = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
        int maxSPTmp = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;

        // 以目前已得知「此 PVE 過去已獲取資源」
        S_PveLevelData pTemp = null;
        Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(pveTemplete.GUID, out pTemp);
        if (pTemp != null)
        {
            // 先扣掉 "過去已得" 金錢及夢魂，因為遊戲紀錄上打某個地圖獲得獎勵是「最大值」
            getGoldMax -= pTemp.gotGold;
            getSPMax -= pTemp.gotSP;
        }

        if ((getGoldMax + nowGoldTmp - goldCost > maxGoldTmp) || (getSPMax + nowSPTmp > maxSPTmp))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    // AttackConfirmBoxPreviewButton按下
    private void OnAttackConfirmBoxPreviewButtonClick(tk2dUIItem uiItem)
    {
        // Preview uses mode 0 and skips the fee and storage checks, but still marks the stage and
        // closes the box.
        if (this.m_NowPveTemplete == null)
        {
            return;
        }
		if (CheckCanFight(true) == false)
        {
            return;
        }

        // 預覽時進戰鬥場景
        JsonSlot_Pve.StartPveGame(0, this.m_NowPveTemplete.GUID, 0u);

        // 標記非評分 PVE
        SetNoScorePveGUID();

        // 關閉 AttackConfirmBox
        this.CloseAttackConfirmBox();

    }

    //buygold 的處理
    protected void OnBuyGoldThenPVEAttackConfirmOKClick(tk2dUIItem uiItem)
    {
        // Recomputes the missing gold with CalPrepareCombatFee(false) rather than true. If the
        // diamond price is positive and the player has fewer diamonds, it offers the store and
        // closes the box; otherwise it starts the battle like the OK path, without the storage-cap
        // check.
        if (this.m_NowPveTemplete == null)
        {
            return;
        }

        // 進戰鬥前要再花費的金錢
        int goldNeed = CombatManager.CalPrepareCombatFee(false) - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
        int tmp = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, goldNeed, ref tmp);
        if (tmp > 0)
        {
            // 確認玩家鑽石是否足夠
            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < tmp)
            {
                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144/*訊息*/)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419/*您的鑽石不夠*/)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();

                // 關閉 AttackConfirmBox
                this.CloseAttackConfirmBox();
                return;
            }
        }
        // 進遊戲戰鬥場景
        JsonSlot_Pve.StartPveGame(1, this.m_NowPveTemplete.GUID, 0u);

        // 標記非評分 PVE
        SetNoScorePveGUID();

        // 關閉 AttackConfirmBox
        this.CloseAttackConfirmBox();

    }
    // PVPPointButton按下
    private void OnPVPPointClick(tk2dUIItem uiItem)
    {
        // The tip opens only when it is hidden; Update hides it on a tap on the mask.
        if (m_tipScript.GetShow() == false)
        {
            string ExplainString = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(30000/*ＰＶＰ積分說明*/).TipText, 999);
            m_tipScript.ShowTip(ExplainString, uiItem.transform.position);
        }
    }

    public void ShowUpgradeDifficulityLVMessageBox(string name)
    {
        // Everything up to and including the first '.' is dropped, so '3.Forest' shows as
        // 'Forest'. The level shown is the difficulty at chapter * 10 + 1 plus 2, so difficulty 0
        // shows 2.
        string pveNameShow = name;
        int posAtDot = pveNameShow.IndexOf(".");
        if (posAtDot >= 0)
            pveNameShow = pveNameShow.Substring(posAtDot + ".".Length);

        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(4111));

        int startGUIDInChapter = (m_NowCollegeIndex * 10) + 1;
        int subLvShow = Project2App.instance.roleSystem.GetRoleData().GetPveHardLv(startGUIDInChapter) + 1 + 1;


        Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4112), pveNameShow , subLvShow));


        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GUIPVE.instance.OnUpgradeDifficulityOK);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    //實際挑戰困難
    public void OnUpgradeDifficulityOK(tk2dUIItem item)
    {        
        // Sends the request for the static chapter. OnSlotEnhanceDifficultyButtonClick updates
        // that index through CreateAllSlot before this box can appear for a new chapter.
        JsonSlot_Pve.UpgradeHardLv(m_NowCollegeIndex);
    }

    public void UpgradeDifficilitySucceed()
    {
        // The headers are reloaded into the list the controller already shares, then its rows are
        // rebound and the slot effect plays.
        CollectCollegeList();
        m_DynamicListController.RefreshAllListObject();      
        StartCoroutine(ShowCollegeUpgradeEffect());
    }

    IEnumerator ShowCollegeUpgradeEffect()
    {
        // The flag blocks new dial drags and the mask blocks taps for the whole effect.
        this.m_bIsShowUpgradeEffectNow = true;
        this.m_ShowUpgradeMask.SetActive(true);

        int mapIndex = m_NowCollegeIndex * 10;
        int maxSlot = 8;

        for (int i = 0; i < maxSlot; ++i)
        {
            yield return new WaitForSeconds(m_ShowCollegeUpgradeEffectWaitTime);
            // Stage i of the chapter is read as chapter * 10 + i and refreshed into slot i, one
            // slot per delay.
            S_Pve_Tmp pveTemplete = GameDataDB.PveDB.GetData(mapIndex + i);

            // 刷新等級
            this.m_SlotList[i].SetData(pveTemplete, true);
        }

        this.m_bIsShowUpgradeEffectNow = false;
        this.m_ShowUpgradeMask.SetActive(false);
    }

    public void UpdatePrayAllButton()
    {
        // 占卜 - 一鍵總動員

        S_BuildingData pTemp = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        // Shown when at least one god power can be created and the temple's state is nonzero.
        if (GUITemple.GetGodPowerCanCreatCount() > 0 && pTemp.state != 0)
        {
            this.m_PrayAllButton.gameObject.SetActive(true);
        }
        else
        {
            this.m_PrayAllButton.gameObject.SetActive(false);
        }
    }

    // PrayAllButton按下
    private void OnUpdatePrayAllButtonClick(tk2dUIItem clickedUIItem)
    {


        // GodPowerUpgradeProcessInvoke runs before the total cost and time are read for the
        // message.
        Singleton<GUITemple>.instance.GodPowerUpgradeProcessInvoke();      

        // 顯示確認訊息
        int totalCostSP = GUITemple.GetGodPowerCreateAllCost();
        int totalCostTime = GUITemple.GetGodPowerCreateAllTime();
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1050/*總動員*/));
        Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1051), totalCostSP, WelriNia.GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_SP), WelriNia.TimeSpanToString(totalCostTime)));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUITemple>.instance.OnPrayAllButtonClick);
        Singleton<GUIOKCancelBox>.instance.OpenEX();

    }

    private void SetBgTexture(Texture texture)
    {
        // Callback for DoPreLoadTexture: builds the sprite at one pixel per unit, centred on its
        // anchor.
        this.m_BgSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }
    private void SetBgRouteTexture(Texture texture)
    {
        this.m_BgRouteSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }

    /// <summary>
    /// Chapter header list built on DynamicListController, whose base holds the row objects in
    /// m_UnusedContentItems and m_CachedContentItems. It tracks two selections: m_NowClickID, a
    /// position in m_DisplayData, and m_NowClickCollegeIndex, that row's GUID / 10. Rows are
    /// matched to their cUI_PVECollegeSlot wrappers by transform.
    /// </summary>
    [Serializable]
    public class MyDynamicListController : DynamicListController
    {
        /// <summary>
        /// One wrapper per row object, made in CreateListGraphics, not one per data item.
        /// </summary>
        public List<cUI_PVECollegeSlot> m_SlotList = new List<cUI_PVECollegeSlot>();

        // 要顯示的資料
        public List<S_Pve_Tmp> m_DisplayData = new List<S_Pve_Tmp>();
        // 點選的 Id
        public int m_NowClickID { get; private set; }

        /// <summary>
        /// Chapter of the selected row (its GUID / 10); GUIPVE's drag code reads it as the chapter
        /// currently shown in the list.
        /// </summary>
        public int m_NowClickCollegeIndex { get; private set; }

        public MyDynamicListController()
        {
            m_NowClickID = 0;
            m_NowClickCollegeIndex = -1; // 一開始應為沒有任何點擊值
        }

        // 設定狀態
        public void SetNowClickID(int ClickID)
        {
            // Negative ids are ignored, so the previous selection stays.
            if (ClickID < 0)
                return;

            m_NowClickID = ClickID;
        }

        public void InitCollegeIndex()
        {
            // Does nothing on empty data. A selected row past the end falls back to row 0; row 5
            // with three headers becomes 0.
            if (m_DisplayData == null || m_DisplayData.Count == 0)
                return;

            if (m_NowClickID >= m_DisplayData.Count)
            {
                m_NowClickID = 0;
            }

            S_Pve_Tmp tmpTemplate = m_DisplayData[m_NowClickID];
            //錯誤訊息提示
            if (tmpTemplate == null)
            {
                return;
            }

            //取得目前關卡章節的第一關，不是目前關卡數字
            this.m_NowClickCollegeIndex = tmpTemplate.GUID / 10;
        }


        #region implement - DynamicListController

        // 取得顯示資料數量
        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        // 產生 UI 元件
        public override void CreateListGraphics()
        {
            // The base creates the row objects first; each one is then wrapped and both of its
            // buttons are wired to this controller.
            base.CreateListGraphics();

            // 完成實體創建後，加入 UI 資料集中管理
            int i = 0;

            foreach (Transform childTf in this.m_UnusedContentItems)
            {
                cUI_PVECollegeSlot script = new cUI_PVECollegeSlot();
                script.Init(childTf.gameObject);
                script.m_Base.OnClickUIItem += this.OnSlotButtonClick;
                script.m_EnhanceDifficultyButton.OnClickUIItem += this.OnSlotEnhanceDifficultyButtonClick;
                this.m_SlotList.Add(script);

                ++i;
            }
        }

        // 更新 UI 顯示
        protected override void CustomizeListObject(Transform contentRoot, int itemId)
        {
            // Binds a row object to data item itemId: finds its wrapper by transform, fills it,
            // and turns on the highlight only for the selected row. Row objects without a wrapper
            // are skipped.
            base.CustomizeListObject(contentRoot, itemId);

            int Index = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            if (Index < 0)                
                return;

            this.m_SlotList[Index].SetData(m_DisplayData[itemId]);
            this.m_SlotList[Index].m_SelectContent.SetActive(false);

            //顯示點選關卡
            if (m_NowClickID != -1 && itemId == m_NowClickID)
            {
                this.m_SlotList[Index].m_SelectContent.SetActive(true);
            }
        }

        // 清除 UI 顯示
        protected override void ClearListObject(Transform contentRoot)
        {
            // Empties the wrapper of a row object that no longer shows data.
            base.ClearListObject(contentRoot);

            int Index = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            if (Index < 0)
                return;

            this.m_SlotList[Index].SetEmpty();
        }

        #endregion

        #region - SelectContent -

        /// <summary>
        /// Highlights the row for the selected header. If no bound row shows its GUID, it scrolls
        /// there and rebinds rows once, giving up with an editor log if the row is still missing.
        /// After highlighting, it scrolls again when the row's collider is not fully inside the
        /// scroll area.
        /// </summary>
        private void RefreshSelectContent()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
                return;

            if (m_NowClickID >= m_DisplayData.Count)
            {
                m_NowClickID = 0;
            }

            S_Pve_Tmp tmpTemplate = m_DisplayData[m_NowClickID];
            if (tmpTemplate == null)
                return;

            // Get Clicked SlotID
            int slotID = -1;
            slotID = this.m_SlotList.FindIndex(r => r.m_GUID.Equals(tmpTemplate.GUID));

            if (slotID < 0 || slotID >= this.m_SlotList.Count)
            {
                ScrollToIndex(m_NowClickID);
                UpdateListGraphics();

                slotID = this.m_SlotList.FindIndex(r => r.m_GUID.Equals(tmpTemplate.GUID));

                if (slotID < 0 || slotID >= this.m_SlotList.Count)
                {
                    WelriNia.DebugErrorLogForUnityEditor("取不到 SlotID");
                    return;
                }
            }

            // Clear Setting
            foreach (cUI_PVECollegeSlot slot in this.m_SlotList)
            {
                slot.SetSelected(false);
            }

            // Display Setting
            this.m_SlotList[slotID].SetSelected(true);

            // Check Appear Reange
            Bounds areaBounds = this.m_ScrollableArea.gameObject.GetComponent<BoxCollider>().bounds;
            Bounds slotBounds = this.m_SlotList[slotID].m_Base.gameObject.GetComponent<BoxCollider>().bounds;

            Vector3 min = slotBounds.min;
            Vector3 max = slotBounds.max;
            // Both corners take the area's z, so only x and y decide whether the row is inside.
            min.z = max.z = areaBounds.min.z;

            // Adjust Position
            if (areaBounds.Contains(min) == false || areaBounds.Contains(max) == false)
            {
                ScrollToIndex(m_NowClickID);
            }
        }

        #endregion

        // 設定選取物件
        // 因為 GUIMainMenu 的操作都不是基於物件刷新畫面的方式
        // 操作物件前，可能為非目前物件，需先刷新
        // 刷新後，更換目標
        public void SetSelectSlotIDByKey(int Key)
        {
            // Key is a row position in m_DisplayData; out-of-range keys are ignored. The chapter
            // comes from that row's GUID, so key 2 holding header 20 gives chapter 2.
            if (Key < 0 || Key >= m_DisplayData.Count)
                return;

            if (this.m_DisplayData.Count <= 0)
                return;

            SetNowClickID(Key);

            S_Pve_Tmp tmpTemplate = m_DisplayData[Key];

            if (tmpTemplate == null)
                return;

            this.m_NowClickCollegeIndex = tmpTemplate.GUID / 10;
            RefreshSelectContent();
        }

        // 玩家點選卡片
        private void OnSlotButtonClick(tk2dUIItem uiItem)
        {
            // clickID stays -1 when the tapped item lies in none of the cached rows.
            int childOrder = 0;
            int clickID = -1;
            foreach (Transform contentItemTf in m_CachedContentItems)
            {

                // 點中的 UI 物件
                if (uiItem.transform.IsChildOf(contentItemTf) == true)
                {
                    clickID = childOrder;
                    break;
                }

                ++childOrder;
            }

            // The clicked row's position among the cached items, plus the first cached index,
            // gives the index into the data.
            this.m_NowClickID = m_FirstCachedItem + clickID;
            
            // For example, a first cached item of 4 and the third cached row (order 2) give 6; ids
            // outside the data are ignored.
            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
                return;

            S_Pve_Tmp tmpTemplate = m_DisplayData[m_NowClickID];
            if (tmpTemplate == null)
                return;

            // Locked chapters do not change the slots, though the row id chosen above is already
            // stored.
            if (GUIPVE.IsStageOpen(tmpTemplate) == false)
                return;

            // Moving to a lower chapter animates left to right, otherwise right to left. Tapping
            // the chapter already shown makes CreateAllSlot return without rebuilding.
            int newCollegeIndex = tmpTemplate.GUID / 10;
            bool bRightToLeft = true;
            if (newCollegeIndex < this.m_NowClickCollegeIndex)
                bRightToLeft = false;

            // convert index
            this.m_NowClickCollegeIndex = newCollegeIndex;

            RefreshSelectContent();

            Singleton<GUIPVE>.instance.CreateAllSlot(m_NowClickCollegeIndex, false, bRightToLeft);
        }
        // 玩家点击提升等级按钮
        private void OnSlotEnhanceDifficultyButtonClick(tk2dUIItem uiItem)
        {
            // Uses the same row-to-data mapping as OnSlotButtonClick, but without the unlock
            // check.
            int childOrder = 0;
            int clickID = -1;
            foreach (Transform contentItemTf in m_CachedContentItems)
            {

                // 點中的 UI 物件
                if (uiItem.transform.IsChildOf(contentItemTf) == true)
                {
                    clickID = childOrder;
                    break;
                }

                ++childOrder;
            }
            m_NowClickID = m_FirstCachedItem + clickID;

            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
                return;

            S_Pve_Tmp tmpTemplate = m_DisplayData[m_NowClickID];
            if (tmpTemplate == null)
                return;



            int newCollegeIndex = tmpTemplate.GUID / 10;
            bool bRightToLeft = true;
            if (newCollegeIndex < this.m_NowClickCollegeIndex)
                bRightToLeft = false;

            // convert index
            this.m_NowClickCollegeIndex = newCollegeIndex;

            RefreshSelectContent();

            // 防止連續點進同一個大關卡兩次導致弄不対小視窗
            if (m_NowCollegeIndex == m_NowClickCollegeIndex)
            {
                // When the static chapter already matches, the slots stay and only the box opens.
                // Otherwise CreateAllSlot switches the slots and the static chapter first, so the
                // box text and OnUpgradeDifficulityOK act on the chapter just tapped.
                Singleton<GUIPVE>.instance.ShowUpgradeDifficulityLVMessageBox(tmpTemplate.Name_CH);                
                return;
            }

            Singleton<GUIPVE>.instance.CreateAllSlot(m_NowClickCollegeIndex, false, bRightToLeft);
            Singleton<GUIPVE>.instance.ShowUpgradeDifficulityLVMessageBox(tmpTemplate.Name_CH);
        }
    }
}
