/*
 * Drives the HUD as one static instance: Awake registers it and caches the property counter
 * script, and Start either wires the home layout or, while visiting, shows the host's profile
 * instead. Update follows drags on the two side-menu buttons and, like the click handler, slides
 * the menus and two top panels with iTween, storing the open state in Project2App's UI status.
 * Badges come in pairs: one inside a menu, and one shown while the menus are collapsed. Other
 * systems call the public methods to refresh counters, play effects and switch road, PK and
 * tutorial layouts. Invoke timers and iTween callbacks name methods as strings, so renaming those
 * methods silently stops them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TMPro;
using DG.Tweening;
using Robot;

public class GUIHUD : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake and not cleared in this class, so it is null before the first Awake and
	/// points at the most recently awakened HUD afterwards; callers reach the public methods below
	/// through instance.
	/// </summary>
	protected static GUIHUD _instance = null;
	public static GUIHUD instance
	{
		get {
			return _instance;
		}
	}

	/// <summary>
	/// Local x positions of the two side menus. Start reads the open values from the scene layout
	/// and fixes the collapsed ones at -75 for the left menu and 75 for the right. Both the drag
	/// code in Update and the tweens clamp to, or move between, these pairs.
	/// </summary>
	private float m_LeftMenuCollapseX = 0.0f;
	private float m_LeftMenuOpenX = 0.0f;
	private float m_RightMenuCollapseX = 0.0f;
	private float m_RightMenuOpenX = 0.0f;
	/// <summary>
	/// Which side-menu button is held: 0 for none, -1 after OnLeftMenuOpenButtonDown, 1 after
	/// OnRightMenuOpenButtonDown. Update drags the menus only while it is non-zero and resets it to
	/// 0 on mouse release, and IsDragLeftRightMenu reports it.
	/// </summary>
	private int m_LeftRightMenuMouseDownFlag = 0;
	/// <summary>
	/// Mouse x from the previous frame of a drag, so Update's xOffset is a per-frame delta, not the
	/// distance since the press.
	/// </summary>
	private float m_LeftRightMenuMouseX = 0.0f;
	/// <summary>
	/// True from the moment a slide tween starts until OnLeftRightMenuOpenComplete or
	/// OnLeftRightMenuCollapseComplete runs. OnLeftRightMenuOpenButtonClick ignores clicks while it
	/// is set, so a second toggle cannot start mid-slide.
	/// </summary>
	private bool m_LeftRightMenuMoving = false;

	/// <summary>
	/// Target x for the PVP score panel and the combat protection panel, which slide together with
	/// the side menus. Start sets the collapsed value to -92 and takes the open value from the
	/// score panel's layout position; the protection panel reuses both values.
	/// </summary>
	private float m_PVPScorePanelCollapseX = 0.0f;
	private float m_PVPScorePanelOpenX = 0.0f;

	/// <summary>
	/// Start sizes this object's BoxCollider to the full UI screen width and height; that sizing is
	/// all this class does with it.
	/// </summary>
	public GameObject m_InputMaskCollider = null;

	private bool m_CameraMoveInRoadEditFlag = false;

	public bool IsCameraMoveInRoadEdit{
		get{
			return m_CameraMoveInRoadEditFlag;
		}
		set{
			m_CameraMoveInRoadEditFlag = value;
		}
	}

	public List<uint> m_TutorialRoads = new List<uint> ();

	//玩家資料......
	public GameObject m_PlayerDataPanel;
	public TextMesh m_PlayerNameText;
	public TextMesh m_PlayerGuildNameText;
	public GuildFlag m_PlayerGuildFlag;
	public tk2dUIItem m_PlayerLevelButton;
	public TextMeshPro m_PlayerLevelText;
	public tk2dSprite m_PlayerLevelIcon;
	public GameObject m_PlayerExpPanel;
	public tk2dUIProgressBar m_PlayerExpProgressBar;
	public TextMeshPro m_PlayerExpText;
	public TextMesh m_PlayerExpCaption;
	public TextMesh m_RoadConstructionCaption;
	public GameObject m_PVPScorePanel;
	public cUI_PvpExpIcon m_PVPScoreIcon;
	public TextMeshPro m_PVPScoreText;
	public GameObject m_CombatProtectPanel;
	public tk2dSprite m_CombatProtectIcon;
	public TextMeshPro m_CombatProtectTimeText;
	public GameObject m_PKDefenseSidePanel;
	public TextMesh m_PKDefenseSidePlayerNameText;
	public TextMeshPro m_PKDefenseSidePKScoreText;
	public GameObject m_PKDefenseSideCitizenPanel;
	public GameObject m_PKDefenseSideCitizenRefObj;
	public List<UIItemPKDefenseSideCitizen> m_PKDefenseSideCitizenItems;
	public GameObject m_UpperCenterAnchor;
	public TextMeshPro m_RCRoadCountText;
	public GameObject m_PKCountDownTimerMenu;
	public TextMeshPro m_PKTimerText;
	public GameObject m_PropertyContent;
	private GUIPropertyContent m_PropContScript;
	public tk2dSprite m_WorkerIcon;
	public TextMeshPro m_WorkerNumberText;
	public tk2dUIItem m_PrayAllButton;
	public GameObject m_PrayAllPrompt;
	public tk2dUIItem m_RCCancelButton;
	[HideInInspector]
	public tk2dSprite m_RCCancelButtonGraphics;
	public tk2dUIItem m_PKDefenseExitButton;
	public tk2dUIItem m_PKAttackExitButton;
	public tk2dUIItem m_AdsButton;
	public tk2dUIItem m_FreeGachaButton;
	public tk2dUIItem m_SlotButton;
	public TextMesh m_SlotBonusInfo;
	public tk2dUIItem m_GuideInfo;
	public TextMesh m_GuideText;
	public cUI_PveGiftIcon m_GuidePresent;
	public tk2dUIItem m_BuildButton;
	public TextMeshPro m_BuildText;
	public TextMeshPro m_UnbuildBuildingCountText;
	public tk2dUIItem m_GMCommandButton;
	public tk2dUIItem m_ShortcutButton;
	public GameObject m_LowerCenterAnchor;
	public GameObject m_RoadConstructionBottomPanel;
	public TextMesh m_RCMessage;
	public tk2dUIItem m_AttackButton;
	public tk2dUIItem m_AcademyButton;
	public TextMeshPro m_AttackText;
	public GameObject m_EventNotifyIcon;
	public GameObject m_PKAttackSidePanel;
	public tk2dUIItem m_PKAttackSidePKButton;
	public TextMesh m_PKAttackSidePKButtonText;
	public tk2dSprite m_PKAttackSidePKButtonDisableMask;
	public tk2dUIItem m_PKAttackSideRefreshButton;
	public TextMesh m_PKAttackSideRefreshButtonText;
	public TextMesh m_PKAttackSideBPDescText;
	public TextMeshPro m_PKAttackSidePKScoreText;

	//左側選單......
	public GameObject m_MiddleLeftAnchor;
	public GameObject m_LeftMenu;
	public tk2dUIItem m_LeftMenuOpenButton;
	public tk2dUIItem m_ChannelButton;
	public TextMeshPro m_ChannelText;
	public GameObject m_ChannelNotify_ObjectAA;
	public GameObject m_ChannelNotify_ObjectAB;
	public GameObject m_ChannelNotify_ObjectBA;
	public GameObject m_ChannelNotify_ObjectBB;
	public tk2dUIItem m_RoadEditModeButton;
	public TextMeshPro m_RoadEditModeText;
	public tk2dUIItem m_GoSummonTowerButton;
	public tk2dUIItem m_GostrengthenButton;
	public GameObject m_RoadConstructionLeftPanel;
	public tk2dUIItem m_RCBuildRoadButton;
	public tk2dSprite m_RCBuildRoadButtonMask;
	public GameObject m_RCBuildRoadButtonDisableMask;
	public TextMesh m_RCBuildRoadButtonText;
	public tk2dUIItem m_RCClearRoadButton;
	public tk2dSprite m_RCClearRoadButtonMask;
	public GameObject m_RCClearRoadButtonDisableMask;
	public TextMesh m_RCClearRoadButtonText;
	public tk2dUIItem m_RCClearAllRoadButton;
	public GameObject m_RCClearAllRoadButtonDisableMask;
	public TextMesh m_RCClearAllRoadButtonText;

	//中央......
	public GameObject m_MiddleCenterAnchor;
	public GameObject m_TransferMask;
	public GameObject m_MapMask;
	public PopMsgManager m_PopMsgManager;
	public GameObject m_PKSummaryPanel;
	public tk2dSprite m_PKSummaryLoseWinPic;
	public tk2dUIItem m_PKSummaryPKAgainButton;
	public TextMesh m_PKSummaryPKAgainButtonText;
	public tk2dUIItem m_PKSummaryExitButton;
	public TextMesh m_PKSummaryExitButtonText;
	public TextMesh m_PKSummaryBPDescText;
	public TextMeshPro m_PKSummaryPKScoreText;

	//右側選單......
	public GameObject m_MiddleRightAnchor;
	public GameObject m_RightMenu;
	public tk2dUIItem m_RightMenuOpenButton;
	public tk2dUIItem m_AchievementButton;
	public TextMeshPro m_AchievementText;
	public GameObject m_UnreadAchievementCount_ObjectA;
	public TextMeshPro m_UnreadAchievementCount_TextA;
	public GameObject m_UnreadAchievementCount_ObjectB;
	public TextMeshPro m_UnreadAchievementCount_TextB;
	public tk2dUIItem m_MessageButton;
	public TextMeshPro m_MessageText;
	public GameObject m_UnreadMessageCount_ObjectA;
	public TextMeshPro m_UnreadMessageCount_TextA;
	public GameObject m_UnreadMessageCount_ObjectB;
	public TextMeshPro m_UnreadMessageCount_TextB;
	public tk2dUIItem m_LoginRewardButton;
	public TextMeshPro m_LoginRewardText;
	public GameObject m_LoginRewardNotify_ObjectA;
	public GameObject m_LoginRewardNotify_ObjectB;
	public GameObject m_ItemMallOnSaleNotify_ObjectA;
	public GameObject m_ItemMallOnSaleNotify_ObjectB;
	public GameObject m_CitizenChipNotify_ObjectA;
	public TextMeshPro m_CitizenChipNotify_TextA;
	public GameObject m_CitizenChipNotify_ObjectB;
	public TextMeshPro m_CitizenChipNotify_TextB;
	public tk2dUIItem m_ItemMallButton;
	public TextMeshPro m_ItemMallText;
	public tk2dUIItem m_OptionButton;
	public GameObject m_RoadConstructionRightPanel;
	public tk2dUIItem m_RCStorageAllButton;
	public GameObject m_RCStorageAllButtonDisableMask;
	public TextMesh m_RCStorageAllButtonText;
	public tk2dUIItem m_RCStorageButton;
	public GameObject m_RCStorageButtonDisableMask;
	public TextMesh m_RCStorageButtonText;
	public tk2dUIItem m_RCConfirmButton;
	public GameObject m_RCConfirmButtonDisableMask;
	public TextMesh m_RCConfirmButtonText;

	public GameObject m_CollectiableResourceIcon;
	public GameObject m_BuildingHPBar;
	public GameObject m_UnitEditorPanel;
	public tk2dUIItem m_UnitEditorCancelButton;
	public tk2dUIItem m_UnitEditorOKButton;
	public GameObject m_RoadTutorial;

	//拜訪......
	public tk2dSlicedSprite m_VisitHostBaseDataMenu;
	public TextMesh m_VisitHostNameText;
	public UserHeadPicture m_VisitHostPhoto;
	public TextMeshPro m_VisitHostLVText;
	public TextMesh m_VisitHostGuildNameText;
	public GuildFlag m_VisitHostGuildFlag;
	public TextMeshPro m_VisitHostPVPPointText;
	public cUI_PvpExpIcon m_VisitHostPVPPointIcon;
	public tk2dUIItem m_VisitBarrackButton;
	public TextMesh m_VisitBarrackButtonText;
	public tk2dUIItem m_VisitBackButton;
	public TextMesh m_VisitBackButtonText;

	/// <summary>
	/// Buttons whose BoxColliders EatInput raycasts against. Start appends to whatever the list
	/// already holds, and every entry needs a BoxCollider, because EatInput reads it from each item
	/// without a check.
	/// </summary>
	public List<tk2dUIItem> m_EatInputUIItems;

	public tk2dSprite m_UpperLeftCornerPic;
	public tk2dSprite m_PlayerBuildLevelBackground;
	public tk2dSlicedSprite m_PlayerBuildExpBackground;
	public tk2dSprite m_BuildExpProgressBarBackground;
	public tk2dClippedSprite m_BuildExpProgressBarHighlight;

	////初始化 Awake......
	protected virtual void Awake()
	{
		// Set before anything else, so components whose Start runs after this Awake can already
		// reach the HUD through instance.
		_instance = this;
		
		//PlayerData....
		m_PropContScript = m_PropertyContent.GetComponent<GUIPropertyContent>();
	}
	
	//初始化 Start......
	private void Start()
	{
		//mit 2DSystem紀錄Camera......
		Project2App.instance.mit2DSystem.SetMainCamera(GameObject.Find("tk2dCamera_Scene"));
		// The GUI camera registered here is the one that EatInput, ShowItemMallAnimation and the
		// map-mask scaling later read back through GetGUICamera. Like the scene camera above, it
		// is found by GameObject name, so renaming either camera object breaks the lookup.
		Project2App.instance.mit2DSystem.SetGUICamera(GameObject.Find("tk2dCamera_HUD"));

		//給予使用者選項綁定openID功能
		JsonSlot_AccountManager.AutoBindOpenID();

		//人物固定傳帳號........
		if( GetComponent<AutoChooseCountry>() == null )
		{
			// AutoChooseCountry is added only when the object does not already carry one.
			gameObject.AddComponent<AutoChooseCountry>();
		}

		//進遊戲清除所有的本地端推播資訊
		Project2App.instance.LocalNotificationSys.CleanNotification();

		// There are two layouts. The home branch wires the full HUD for the player's own base; the
		// else branch, taken while the visit system is visiting, hides the manage menu and shows
		// the host's profile with barrack and back buttons. Buttons wired in only one branch have
		// no click handler in the other.
		if(!Project2App.instance.m_VisitSystem.Visiting)
		{
			//遮罩設置的大小......
			m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
			
			//使用者名稱初值......
			m_PlayerNameText.text = Project2App.instance.roleSystem.GetRoleData().baseRoleData.roleName;
			// The name text stays hidden until user guide 0 has been played;
			// OnPlayerDataPanelFadeOutComplete later turns it back on without that check.
			if(!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(0))
			{
				m_PlayerNameText.gameObject.SetActive(false);
			}
			m_PlayerNameText.GetComponent<MitShadowText>().UpdateFont();

			//玩家等級初值......
			UpdatePlayerLevel(Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv);
			m_PlayerLevelButton.OnClickUIItem += OnPlayerLevelButtonClick;
			// Registering the level button makes EatInput count a tap on it as HUD input.
			m_EatInputUIItems.Add(m_PlayerLevelButton);
			
			//公會訊息初值...
			InitSelfGuildMsg();

			//玩家經驗值初值......
			m_PlayerExpPanel.SetActive(false);
			m_PlayerExpCaption.text = GameDataDB.StrID(1022);
			// The exp panel starts hidden, but its text and bar are filled now, so the first tap
			// on the level button already shows current values.
			UpdatePlayerExp();
			
			//必照積分初值......
			UpdatePlayerPvpExp(Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp);
			// The collapsed x is -75 - 17 = -92. The open x is read from the layout before any
			// tween has moved the panel.
			m_PVPScorePanelCollapseX = -75.0f - 17.0f;
			m_PVPScorePanelOpenX = m_PVPScorePanel.transform.localPosition.x;
			
			//戰鬥保護時間初值......
			m_CombatProtectPanel.SetActive(false);
			m_CombatProtectTimeText.text = "0";
			// The first tick comes after 0.0001 s and then one every second.
			// SetInvokeCombatProtectTime, called from each tick, cancels the repeat once both
			// protect times have run out, and restarts it when they return.
			InvokeRepeating("UpdateCombatProtectTime", 0.0001f, 1.0f);
			
			//道路施工標題初值......
			m_RoadConstructionCaption.text = GameDataDB.StrID(1030);
			m_RoadConstructionCaption.gameObject.SetActive(false);
			
			//施工道路數量初值......
			m_RCRoadCountText.text = "";
			// The count text is hidden through its parent, so the badge background disappears
			// together with it.
			m_RCRoadCountText.transform.parent.gameObject.SetActive(false);
			

			
			//資源初值......
			UpdatePropertyValue();
			UpdatePrayAllButton();
			m_PrayAllButton.OnClickUIItem += OnUpdatePrayAllButtonClick;
			// This overwrites any inspector value with the button's child named Prompt. When that
			// child is missing, the lookup throws here and the rest of Start does not run.
			m_PrayAllPrompt = m_PrayAllButton.transform.Find("Prompt").gameObject;
			Project2App.instance.roleSystem.SetShowPromptByPvpExp(m_PrayAllPrompt);
			
			//外役士兵初值......
			UpdateWorkerNumber(Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount);
			
			//道路施工取消按鈕......
			m_RCCancelButton.OnClickUIItem += OnRoadConstructionCancelButtonClick;
			m_RCCancelButton.gameObject.SetActive(false);
			m_EatInputUIItems.Add(m_RCCancelButton);
			// Cached so that ShowRoadTutorial and EndRoadTutorial can tint the cancel button
			// without looking it up again.
			m_RCCancelButtonGraphics = m_RCCancelButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
			
			//防守側按鈕設定......
			m_PKDefenseExitButton.gameObject.SetActive(false);
			m_PKDefenseExitButton.OnClickUIItem += OnPKDefenseExitButtonClick;
			
			//攻擊側按鈕設置.....
			m_PKAttackExitButton.gameObject.SetActive(false);
			m_PKAttackExitButton.OnClickUIItem += OnPKAttackExitButtonClick;

			UpdateAdsButton();
			m_AdsButton.OnClickUIItem += OnAdsButtonClick;
			
			UpdateFreeGachaButton();
			m_FreeGachaButton.OnClickUIItem += OnFreeGachaButtonClick;

			// Runs after both the ads and the free gacha button have their visibility, because the
			// slot button's x depends on them. UpdateAdsButton already called it once, before the
			// gacha button was updated.
			UpdateSlotButtonPos();
			m_SlotButton.OnClickUIItem += OnSlotButtonClick;

			// The quest guide's position also depends on the ads and gacha buttons, so it is set
			// after them. Tapping the guide runs the same handler as the academy button.
			UpdateQuestGuide();
			m_GuideInfo.OnClickUIItem += OnAcademyButtonClick;
			// Registers updateSlotBonusInfo as the slot reward callback, then requests an
			// immediate time update so the bonus text is filled without waiting.
			Singleton<GUISlotReward>.instance.OnSlotAvailableTimeUpdate = updateSlotBonusInfo;
			Singleton<GUISlotReward>.instance.updateSlotTime();

			//建設功能......
			m_BuildButton.OnClickUIItem += OnBuildButtonClick;
			m_EatInputUIItems.Add(m_BuildButton);
			
			//快捷功能......
			m_ShortcutButton.OnClickUIItem += OnShortcutButtonClick;
			m_EatInputUIItems.Add(m_ShortcutButton);

			m_BuildText.text = GameDataDB.StrID(1001);
			UpdateUnbuildBuildingCount();

			//GM指令按鈕......
			if(Project2App.instance.GameVersion == ENUM_GameVersion.ENUM_GameVersion_Develop)
			{
				m_GMCommandButton.gameObject.SetActive(true);
				m_GMCommandButton.OnClickUIItem += OnGMCommandButtonClick;
			}
			else
			{
				m_GMCommandButton.gameObject.SetActive(false);
			}
			
			//攻擊按鈕......
			m_AttackButton.OnClickUIItem += OnAttackButtonClick;
			m_EatInputUIItems.Add(m_AttackButton);
			
			//鍛練按鈕......
			m_AcademyButton.OnClickUIItem += OnAcademyButtonClick;
			m_EatInputUIItems.Add(m_AcademyButton);
			
			// These refreshers read PVP availability, event availability and guide state once
			// here. ToogleManageMenu calls UpdateEventNotifyIcon again whenever the manage menu
			// reappears.
			UpdatePVPButton();
			UpdateEventNotifyIcon();
			UpdateNonEnforceIcon();

			//PlayGameService所需的按鈕初始化
			m_PKAttackSidePKButton.OnClickUIItem += OnPKButtonClick;
			m_PKAttackSidePKButtonText.text = GameDataDB.StrID(3705);

			m_PKAttackSideRefreshButton.OnClickUIItem += OnPKRefreshButtonClick;
			m_PKAttackSideRefreshButtonText.text = GameDataDB.StrID(3704);

			//施工訊息
			m_RoadConstructionBottomPanel.SetActive(false);
			m_RCMessage.transform.parent.gameObject.SetActive(false);

			//左側選單......
			m_LeftMenuCollapseX = -75.0f;
			// The open x is captured from the layout before the menu may be snapped to -75.
			// Otherwise a collapsed start would record the collapsed position as the open one.
			m_LeftMenuOpenX = m_LeftMenu.transform.localPosition.x;
			if(!Project2App.instance.m_UIStatus.IsLeftRightMenuOpen)
			{
				m_LeftMenu.transform.localPosition = new Vector3(m_LeftMenuCollapseX, m_LeftMenu.transform.localPosition.y, m_LeftMenu.transform.localPosition.z);
			}
			// Each side-menu button has two handlers. OnDown starts a drag that Update tracks, and
			// OnClick toggles through OnLeftRightMenuOpenButtonClick.
			m_LeftMenuOpenButton.OnClickUIItem += OnLeftRightMenuOpenButtonClick;
			m_LeftMenuOpenButton.OnDownUIItem += OnLeftMenuOpenButtonDown;
			m_EatInputUIItems.Add(m_LeftMenuOpenButton);
			
			m_ChannelButton.OnClickUIItem += OnChannelButtonClick;
			
			m_RoadEditModeButton.OnClickUIItem += OnRoadEditModeButtonClick;
			
			m_ItemMallButton.OnClickUIItem += OnItemMallButtonClick;

			m_GoSummonTowerButton.OnClickUIItem += OnGoSummonTowerButtonClick;
			m_GostrengthenButton.OnClickUIItem += OnGostrengthenButtonClick;

			m_ChannelText.text = GameDataDB.StrID(1004);
			m_ItemMallText.text = GameDataDB.StrID(1006);
			m_RoadEditModeText.text = GameDataDB.StrID(1005);

			// SetButtonText accepts either a TextMesh or a TextMeshPro caption under
			// ButtonGraphic/Caption.
			SetButtonText(m_GoSummonTowerButton, 3106);
			SetButtonText(m_GostrengthenButton, 105);
			SetButtonText(m_ShortcutButton, 1061);
			SetButtonText(m_OptionButton, 1009);

			m_EatInputUIItems.Add(m_ChannelButton);
			m_EatInputUIItems.Add(m_RoadEditModeButton);
			m_EatInputUIItems.Add(m_ItemMallButton);
			// The badges are set after the menu position is settled, because they read
			// IsLeftRightMenuOpen to decide whether the collapsed-state copies show.
			UpdateChannelNotify();
			UpdateItemMallOnSaleNotifyIcon();

			//道路施工左側選單......
			m_RoadConstructionLeftPanel.SetActive(false);
			m_RCBuildRoadButton.OnClickUIItem += OnBuildRoadButtonClick;
			m_EatInputUIItems.Add(m_RCBuildRoadButton);
			m_RCBuildRoadButtonMask.gameObject.SetActive(false);
			m_RCBuildRoadButtonText.text = GameDataDB.StrID(1039);
			m_RCBuildRoadButtonText.GetComponent<MitShadowText>().UpdateFont();
			
			m_RCClearRoadButton.OnClickUIItem += OnClearRoadButtonClick;
			m_EatInputUIItems.Add(m_RCClearRoadButton);
			m_RCClearRoadButtonMask.gameObject.SetActive(false);
			m_RCClearRoadButtonText.text = GameDataDB.StrID(1040);
			m_RCClearRoadButtonText.GetComponent<MitShadowText>().UpdateFont();
			
			m_RCClearAllRoadButton.OnClickUIItem += OnClearAllRoadButtonClick;
			m_EatInputUIItems.Add(m_RCClearAllRoadButton);
			m_RCClearAllRoadButtonText.text = GameDataDB.StrID(1041);
			m_RCClearAllRoadButtonText.GetComponent<MitShadowText>().UpdateFont();

			//右側選單......
			m_RightMenuCollapseX = 75.0f;
			m_RightMenuOpenX = m_RightMenu.transform.localPosition.x;
			if(!Project2App.instance.m_UIStatus.IsLeftRightMenuOpen)
			{
				m_RightMenu.transform.localPosition = new Vector3(m_RightMenuCollapseX, m_RightMenu.transform.localPosition.y, m_RightMenu.transform.localPosition.z);
			}
			m_RightMenuOpenButton.OnClickUIItem += OnLeftRightMenuOpenButtonClick;
			m_RightMenuOpenButton.OnDownUIItem += OnRightMenuOpenButtonDown;
			m_EatInputUIItems.Add(m_RightMenuOpenButton);
			
			m_AchievementButton.OnClickUIItem += OnAchievementButtonClick;
			
			m_MessageButton.OnClickUIItem += OnMessageButtonClick;
			
			m_LoginRewardButton.OnClickUIItem += OnLoginRewardButtonDown;
			
			m_OptionButton.OnClickUIItem += OnOptionButtonDown;

			m_LoginRewardText.text = GameDataDB.StrID(1010);
			m_AchievementText.text = GameDataDB.StrID(1007);
			m_MessageText.text = GameDataDB.StrID(1008);

			m_EatInputUIItems.Add(m_AchievementButton);
			m_EatInputUIItems.Add(m_MessageButton);
			m_EatInputUIItems.Add(m_OptionButton);
			m_EatInputUIItems.Add(m_LoginRewardButton);
			UpdateLoginRewardNotify();
			UpdateUnreadAchievementCount();
			UpdateUnreadMessageCount();
			
			//道路施工右側選單......
			m_RoadConstructionRightPanel.SetActive(false);
			m_RCStorageAllButton.OnClickUIItem += OnStorageAllButtonClick;
			m_EatInputUIItems.Add(m_RCStorageAllButton);
			m_RCStorageAllButtonText.text = GameDataDB.StrID(1042);
			m_RCStorageAllButtonText.GetComponent<MitShadowText>().UpdateFont();
			
			m_RCStorageButton.OnClickUIItem += OnStorageButtonClick;
			m_EatInputUIItems.Add(m_RCStorageButton);
			m_RCStorageButtonText.text = GameDataDB.StrID(1043);
			m_RCStorageButtonText.GetComponent<MitShadowText>().UpdateFont();
			// The single-storage button starts disabled, both as a component and through its mask.
			// OnStorageButtonClick and StorageAll put it back into this state after use.
			m_RCStorageButtonDisableMask.SetActive(true);
			m_RCStorageButton.enabled = false;
			
			m_RCConfirmButton.OnClickUIItem += OnRoadConstructionConfirmButtonClick;
			m_EatInputUIItems.Add(m_RCConfirmButton);
			m_RCConfirmButtonText.text = GameDataDB.StrID(175);
			m_RCConfirmButtonText.GetComponent<MitShadowText>().UpdateFont();

			//外遮罩
			m_TransferMask.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());

			//地圖內部遮罩
			tk2dSprite tempMapMask = m_MapMask.GetComponent<tk2dSprite>();
			// Scale is the camera screen extent divided by the sprite size, times 1.1, so the mask
			// overfills the view by 10% on each axis. For example, an extent width of 960 over a
			// sprite 100 wide gives an x scale of 10.56.
			tempMapMask.scale = new Vector3((Project2App.instance.mit2DSystem.GetGUICamera().ScreenExtents.width/tempMapMask.GetCurrentSpriteDef().GetBounds().size.x)*1.1f,
				(Project2App.instance.mit2DSystem.GetGUICamera().ScreenExtents.height/tempMapMask.GetCurrentSpriteDef().GetBounds().size.y)*1.1f, 1.0f);
			m_MapMask.SetActive(true);

			//結算畫面使能設置false
			m_PKSummaryPanel.SetActive(false);
			m_PKSummaryPKAgainButton.OnClickUIItem += OnPKAgainButtonClick;
			m_PKSummaryPKAgainButtonText.text = GameDataDB.StrID(3707);
			m_PKSummaryExitButton.OnClickUIItem += OnPKExitButtonClick;
			m_PKSummaryExitButtonText.text = GameDataDB.StrID(3706);
		}
		else
		{
			// In the visit layout the manage menu and the collapsed-state badges are hidden first,
			// then the host's data is filled from m_VisitSystem.HostRoleData.
			m_RCMessage.transform.parent.gameObject.SetActive(false);
			m_CombatProtectPanel.SetActive(false);
			CloseMessageCount();
			ToogleManageMenu(false);

			m_VisitHostBaseDataMenu.gameObject.SetActive(true);
			m_VisitHostNameText.text = Project2App.instance.m_VisitSystem.HostRoleData.baseRoleData.roleName;
			m_VisitHostNameText.GetComponent<MitShadowText>().UpdateFont();
			m_VisitHostPhoto.gameObject.SetActive(true);
			m_VisitHostPhoto.SetFacebookID(WelriNia.GetRealOpenID(Project2App.instance.m_VisitSystem.HostRoleData.accountData.openID));
			// <sub> is a TextMeshPro rich-text tag, so "Lv" is drawn as a subscript in front of
			// the number; level 12 shows as a small Lv followed by 12.
			m_VisitHostLVText.text = "<sub>Lv </sub>" + Project2App.instance.m_VisitSystem.HostRoleData.baseRoleData.gameLv.ToString();

			// Host guild info shows only for a guildDBID above 0, while the player's own check in
			// InitSelfGuildMsg uses != 0.
			if(Project2App.instance.m_VisitSystem.HostRoleData.baseRoleData.guildDBID > 0)
			{
				m_VisitHostGuildNameText.text = Project2App.instance.m_VisitSystem.GuildName;
				m_VisitHostGuildFlag.SetFlag(Project2App.instance.m_VisitSystem.GuildIcon1, Project2App.instance.m_VisitSystem.GuildIcon2, Project2App.instance.m_VisitSystem.GuildIcon3);
			}
			else
			{
				m_VisitHostGuildNameText.gameObject.SetActive(false);
				m_VisitHostGuildFlag.gameObject.SetActive(false);
			}

			// N0 formats with group separators and no decimals; for example, 12345 becomes 12,345
			// under a culture that uses commas.
			m_VisitHostPVPPointText.text = string.Format("{0:N0}", Project2App.instance.m_VisitSystem.HostRoleData.baseRoleData.pvpExp);
			m_VisitHostPVPPointIcon.SetSpriteByExp(Project2App.instance.m_VisitSystem.HostRoleData.baseRoleData.pvpExp);

			m_VisitBarrackButton.gameObject.SetActive(true);
			m_VisitBarrackButton.OnClickUIItem += OnVisitBarrackButtonClick;
			m_VisitBarrackButtonText.text = GameDataDB.StrID(1060);

			m_VisitBackButton.gameObject.SetActive(true);
			m_VisitBackButton.OnClickUIItem += OnVisitBackButtonClick;
			m_VisitBackButtonText.text = GameDataDB.StrID(176);

			// In the visit layout these two are the only buttons this method appends to
			// m_EatInputUIItems.
			m_EatInputUIItems.Add(m_VisitBarrackButton);
			m_EatInputUIItems.Add(m_VisitBackButton);
		}
	}

	/// <summary>
	/// Shows the player's guild name and flag from m_GuildSystem.m_MyGuildData when guildDBID is
	/// non-zero; otherwise it hides both.
	/// </summary>
	public void InitSelfGuildMsg()
	{
		if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID != 0)
		{
			m_PlayerGuildNameText.text = Project2App.instance.m_GuildSystem.m_MyGuildData.guildName;
			m_PlayerGuildFlag.SetFlag(Project2App.instance.m_GuildSystem.m_MyGuildData.icon1, Project2App.instance.m_GuildSystem.m_MyGuildData.icon2, Project2App.instance.m_GuildSystem.m_MyGuildData.icon3);
		}
		else
		{
			m_PlayerGuildNameText.gameObject.SetActive(false);
			m_PlayerGuildFlag.gameObject.SetActive(false);
		}
	}
	
	//更新 Update......
	private void Update()
	{
		// Drag handling runs only between a side-menu button press and the next left mouse
		// release. Both menus move by the same per-frame delta, mirrored. With the left button
		// held, moving the mouse right opens the left menu and slides the right menu left. Moving
		// left is also the right menu's open direction, because its collapsed x of 75 is larger
		// than its open x.
		if(m_LeftRightMenuMouseDownFlag != 0)
		{
			// Computed before m_LeftRightMenuMouseX is refreshed below, so on the release frame it
			// holds only that frame's motion.
			float xOffset = Input.mousePosition.x - m_LeftRightMenuMouseX;
			if(xOffset != 0.0f)
			{
				if(m_LeftRightMenuMouseDownFlag == -1)
				{
					CloseMessageCount();
					float leftMenuDestinationX = m_LeftMenu.transform.localPosition.x + xOffset;
					float rightMenuDestinationX = m_RightMenu.transform.localPosition.x - xOffset;
					// Clamps between the open and collapsed x. With an open x of 20, a step to 35
					// stops at 20 and a step to -90 stops at -75. Reaching the collapsed edge
					// shows the collapsed-state badges again after CloseMessageCount hid them.
					if(leftMenuDestinationX > m_LeftMenuOpenX)
					{
						leftMenuDestinationX = m_LeftMenuOpenX;
					}
					else if(leftMenuDestinationX < m_LeftMenuCollapseX)
					{
						leftMenuDestinationX = m_LeftMenuCollapseX;
						ShowMessageCount();
					}
					// The right menu is clamped the other way round: its collapsed x of 75 is the
					// upper bound and its open x is the lower bound.
					if(rightMenuDestinationX > m_RightMenuCollapseX)
					{
						rightMenuDestinationX = m_RightMenuCollapseX;
						ShowMessageCount();
					}
					else if(rightMenuDestinationX < m_RightMenuOpenX)
					{
						rightMenuDestinationX = m_RightMenuOpenX;
					}
					m_LeftMenu.transform.localPosition = new Vector3(leftMenuDestinationX, m_LeftMenu.transform.localPosition.y, m_LeftMenu.transform.localPosition.z);
					m_RightMenu.transform.localPosition = new Vector3(rightMenuDestinationX, m_RightMenu.transform.localPosition.y, m_RightMenu.transform.localPosition.z);
				}
				else if(m_LeftRightMenuMouseDownFlag == 1)
				{
					// Holding the right button inverts the sign, so dragging left (a negative
					// offset) now opens both menus.
					CloseMessageCount();
					float leftMenuDestinationX = m_LeftMenu.transform.localPosition.x - xOffset;
					float rightMenuDestinationX = m_RightMenu.transform.localPosition.x + xOffset;
					if(leftMenuDestinationX > m_LeftMenuOpenX)
					{
						leftMenuDestinationX = m_LeftMenuOpenX;
					}
					else if(leftMenuDestinationX < m_LeftMenuCollapseX)
					{
						leftMenuDestinationX = m_LeftMenuCollapseX;
						ShowMessageCount();
					}
					if(rightMenuDestinationX > m_RightMenuCollapseX)
					{
						rightMenuDestinationX = m_RightMenuCollapseX;
						ShowMessageCount();
					}
					else if(rightMenuDestinationX < m_RightMenuOpenX)
					{
						rightMenuDestinationX = m_RightMenuOpenX;
					}
					m_LeftMenu.transform.localPosition = new Vector3(leftMenuDestinationX, m_LeftMenu.transform.localPosition.y, m_LeftMenu.transform.localPosition.z);
					m_RightMenu.transform.localPosition = new Vector3(rightMenuDestinationX, m_RightMenu.transform.localPosition.y, m_RightMenu.transform.localPosition.z);
				}
			}
			m_LeftRightMenuMouseX = Input.mousePosition.x;
			// On release, the last frame's direction decides. A move toward the open side tweens
			// the menus and both panels open, and the opposite move tweens them collapsed. No
			// movement at all toggles from the stored state, like a plain click. With the left
			// button held, a last-frame offset of +3 opens, -3 collapses and 0 flips
			// IsLeftRightMenuOpen.
			if(Input.GetMouseButtonUp(0))
			{
				if(m_LeftRightMenuMouseDownFlag == -1)
				{
					if(xOffset > 0.0f)
					{
						// Open tweens run at speed 600 with easeOutSine. Only the two menu tweens
						// name a completion callback, and that callback clears
						// m_LeftRightMenuMoving.
						iTween.MoveTo(m_LeftMenu, iTween.Hash("x", m_LeftMenuOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", gameObject));
						iTween.MoveTo(m_RightMenu, iTween.Hash("x", m_RightMenuOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", gameObject));
						iTween.MoveTo(m_PVPScorePanel, iTween.Hash("x", m_PVPScorePanelOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine));
						iTween.MoveTo(m_CombatProtectPanel, iTween.Hash("x", m_PVPScorePanelOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine));
						Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = true;
						m_LeftRightMenuMoving = true;
						CloseMessageCount();
					}
					else if(xOffset < 0.0f)
					{
						// Collapsing uses easeInSine and calls OnLeftRightMenuCollapseComplete,
						// which also redisplays the collapsed-state badges once the menus are out
						// of view.
						iTween.MoveTo(m_LeftMenu, iTween.Hash("x", m_LeftMenuCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", gameObject));
						iTween.MoveTo(m_RightMenu, iTween.Hash("x", m_RightMenuCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", gameObject));
						iTween.MoveTo(m_PVPScorePanel, iTween.Hash("x", m_PVPScorePanelCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine));
						iTween.MoveTo(m_CombatProtectPanel, iTween.Hash("x", m_PVPScorePanelCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine));
						Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = false;
						m_LeftRightMenuMoving = true;
						CloseMessageCount();
					}
					else if(xOffset == 0.0f)
					{
						if(!Project2App.instance.m_UIStatus.IsLeftRightMenuOpen)
						{
							iTween.MoveTo(m_LeftMenu, iTween.Hash("x", m_LeftMenuOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", gameObject));
							iTween.MoveTo(m_RightMenu, iTween.Hash("x", m_RightMenuOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", gameObject));
							iTween.MoveTo(m_PVPScorePanel, iTween.Hash("x", m_PVPScorePanelOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine));
							iTween.MoveTo(m_CombatProtectPanel, iTween.Hash("x", m_PVPScorePanelOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine));
							Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = true;
							m_LeftRightMenuMoving = true;
							CloseMessageCount();
						}
						else
						{
							iTween.MoveTo(m_LeftMenu, iTween.Hash("x", m_LeftMenuCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", gameObject));
							iTween.MoveTo(m_RightMenu, iTween.Hash("x", m_RightMenuCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", gameObject));
							iTween.MoveTo(m_PVPScorePanel, iTween.Hash("x", m_PVPScorePanelCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine));
							iTween.MoveTo(m_CombatProtectPanel, iTween.Hash("x", m_PVPScorePanelCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine));
							Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = false;
							m_LeftRightMenuMoving = true;
							CloseMessageCount();
						}
					}
				}
				else if(m_LeftRightMenuMouseDownFlag == 1)
				{
					// Mirror of the left-button case: for the right button, a negative offset
					// opens and a positive one collapses.
					if(xOffset < 0.0f)
					{
						iTween.MoveTo(m_LeftMenu, iTween.Hash("x", m_LeftMenuOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", gameObject));
						iTween.MoveTo(m_RightMenu, iTween.Hash("x", m_RightMenuOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", gameObject));
						iTween.MoveTo(m_PVPScorePanel, iTween.Hash("x", m_PVPScorePanelOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine));
						iTween.MoveTo(m_CombatProtectPanel, iTween.Hash("x", m_PVPScorePanelOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine));
						Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = true;
						m_LeftRightMenuMoving = true;
						CloseMessageCount();
					}
					else if(xOffset > 0.0f)
					{
						iTween.MoveTo(m_LeftMenu, iTween.Hash("x", m_LeftMenuCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", gameObject));
						iTween.MoveTo(m_RightMenu, iTween.Hash("x", m_RightMenuCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", gameObject));
						iTween.MoveTo(m_PVPScorePanel, iTween.Hash("x", m_PVPScorePanelCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine));
						iTween.MoveTo(m_CombatProtectPanel, iTween.Hash("x", m_PVPScorePanelCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine));
						Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = false;
						m_LeftRightMenuMoving = true;
						CloseMessageCount();
					}
					else if(xOffset == 0.0f)
					{
						if(!Project2App.instance.m_UIStatus.IsLeftRightMenuOpen)
						{
							iTween.MoveTo(m_LeftMenu, iTween.Hash("x", m_LeftMenuOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", gameObject));
							iTween.MoveTo(m_RightMenu, iTween.Hash("x", m_RightMenuOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", gameObject));
							iTween.MoveTo(m_PVPScorePanel, iTween.Hash("x", m_PVPScorePanelOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine));
							iTween.MoveTo(m_CombatProtectPanel, iTween.Hash("x", m_PVPScorePanelOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine));
							Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = true;
							m_LeftRightMenuMoving = true;
							CloseMessageCount();
						}
						else
						{
							iTween.MoveTo(m_LeftMenu, iTween.Hash("x", m_LeftMenuCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", gameObject));
							iTween.MoveTo(m_RightMenu, iTween.Hash("x", m_RightMenuCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", gameObject));
							iTween.MoveTo(m_PVPScorePanel, iTween.Hash("x", m_PVPScorePanelCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine));
							iTween.MoveTo(m_CombatProtectPanel, iTween.Hash("x", m_PVPScorePanelCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine));
							Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = false;
							m_LeftRightMenuMoving = true;
							CloseMessageCount();
						}
					}
				}
				// Clearing the flag ends the drag, so Update does nothing more until a side-menu
				// button is pressed again.
				m_LeftRightMenuMouseDownFlag = 0;
			}
		}
	}
	
	//切換Manage選單開啟與關閉功能......
	public void ToogleManageMenu(bool on)
	{
		// Shows or hides the home HUD blocks together. On true, the conditional buttons are
		// recomputed by their own update methods rather than simply activated, so ads, gacha,
		// slot, pray and guide appear only when their conditions hold. On false they are all
		// forced off.
		m_PlayerDataPanel.SetActive(on);
		m_PVPScorePanel.SetActive(on);
		m_PropertyContent.SetActive(on);
		m_BuildButton.gameObject.SetActive(on);
		m_ShortcutButton.gameObject.SetActive(on);
		m_AttackButton.gameObject.SetActive(on);
		m_AcademyButton.gameObject.SetActive(on);
		m_LeftMenu.SetActive(on);
		m_RightMenu.SetActive(on);

		if(on)
		{
			UpdateEventNotifyIcon();
			UpdateAdsButton();
			UpdateFreeGachaButton();
			UpdateSlotButtonPos();
			UpdatePrayAllButton();
			UpdateQuestGuide();
		}
		else
		{
			m_EventNotifyIcon.SetActive(false);
			m_AdsButton.gameObject.SetActive(false);
			m_FreeGachaButton.gameObject.SetActive(false);
			m_SlotButton.gameObject.SetActive(false);
			m_PrayAllButton.gameObject.SetActive(false);
			m_GuideInfo.transform.parent.gameObject.SetActive(false);
		}
		// Collapsed-state badges follow the manage menu only while the side menus are collapsed;
		// with the menus open, their state is left as it is.
		if(!Project2App.instance.m_UIStatus.IsLeftRightMenuOpen)
		{
			if(on)
			{
				instance.ShowMessageCount();
			}
			else
			{
				instance.CloseMessageCount();
			}
		}

		if(Project2App.instance.GameVersion == ENUM_GameVersion.ENUM_GameVersion_Develop)
		{
			m_GMCommandButton.gameObject.SetActive(on);
		}
		else
		{
			m_GMCommandButton.gameObject.SetActive(false);
		}
	}
	 
	/// <summary>
	/// Callback for GUISlotReward, registered in Start. With free spins left, it formats StrID 2610
	/// with the count; otherwise it formats 2611 with the remaining time from
	/// WelriNia.TimeSpanToString. It then refreshes the outline text.
	/// </summary>
	private void updateSlotBonusInfo(int freeCount,TimeSpan timeAvailable){
		if (freeCount > 0) {
			m_SlotBonusInfo.text = string.Format(GameDataDB.StrID(2610),freeCount);
		} else {
			m_SlotBonusInfo.text = string.Format(GameDataDB.StrID(2611),WelriNia.TimeSpanToString(timeAvailable));
		}
		m_SlotBonusInfo.GetComponent<MitOutlineText>().UpdateFont();
	}

	
	//道路建設......
	private void RoadBuildButtonClick(tk2dUIItem clickedUIItem)
	{
		RoadBuild();
	}
	
	/// <summary>
	/// Toggles build-road mode on the map manager: it begins the mode when it is off and ends it
	/// when it is on.
	/// </summary>
	public void RoadBuild()
	{
		if(!Project2App.instance.mapManager.IsBuildRoadMode())
		{
			Project2App.instance.mapManager.BeginBuildRoad();
		}
		else
		{
			Project2App.instance.mapManager.EndBuildRoad();
		}
	}
	
	/// <summary>
	/// RoadEditConfirm(true) is used as a test. When it returns true, the RoadEditConfirm(false)
	/// call waits behind an OK/Cancel box and runs only on OK; when it returns false, that call
	/// runs at once.
	/// </summary>
	public void OnRoadConstructionConfirmButtonClick(tk2dUIItem clickedUIItem)
	{
		if(Project2App.instance.mapManager.RoadEditConfirm(true))
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1031));
			Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1037));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnRoadConstructionConfirmOK);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
		else
		{
			Project2App.instance.mapManager.RoadEditConfirm(false);
		}
	}
	private void OnRoadConstructionConfirmOK(tk2dUIItem uiItem)
	{
		Project2App.instance.mapManager.RoadEditConfirm(false);
	}
	
	/// <summary>
	/// Same pattern as the confirm button, but the deferred action is RoadEditCancel, with its own
	/// message string.
	/// </summary>
	public void OnRoadConstructionCancelButtonClick(tk2dUIItem clickedUIItem)
	{
		if(Project2App.instance.mapManager.RoadEditConfirm(true))
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1031));
			Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1036));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnRoadConstructionCancelOK);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
		else
		{
			Project2App.instance.mapManager.RoadEditCancel();
		}
	}
	private void OnRoadConstructionCancelOK(tk2dUIItem uiItem)
	{
		Project2App.instance.mapManager.RoadEditCancel();
	}
	
	/// <summary>
	/// The build mask's active state is the HUD's record of build-road mode. Pressing while it
	/// shows leaves the mode, and pressing while it is hidden enters it. Entering first ends
	/// clear-road mode, so these handlers never leave both modes on. It also sets
	/// IsRoadEditModeDetermine and m_BeforeRoadEditFlag on the map manager.
	/// </summary>
	public void OnBuildRoadButtonClick(tk2dUIItem clickedUIItem)
	{
		if(m_RCBuildRoadButtonMask.gameObject.activeInHierarchy)
		{
			m_RCMessage.transform.parent.gameObject.SetActive(false);
			Project2App.instance.mapManager.EndBuildRoad();
			m_RCBuildRoadButtonMask.gameObject.SetActive(false);
		}
		else
		{
			m_RCMessage.transform.parent.gameObject.SetActive(true);
			m_RCMessage.text = GameDataDB.StrID(1034);
			
			if(Project2App.instance.mapManager.IsClearRoadMode())
			{
				Project2App.instance.mapManager.EndClearRoad();
				m_RCClearRoadButtonMask.gameObject.SetActive(false);
			}
			Project2App.instance.mapManager.BeginBuildRoad();
			Project2App.instance.mapManager.IsRoadEditModeDetermine = true;
			Project2App.instance.mapManager.m_BeforeRoadEditFlag = true;
			
			m_RCBuildRoadButtonMask.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Mirror of OnBuildRoadButtonClick for clear-road mode; it ends build-road mode before
	/// beginning its own.
	/// </summary>
	public void OnClearRoadButtonClick(tk2dUIItem clickedUIItem)
	{
		if(m_RCClearRoadButtonMask.gameObject.activeInHierarchy)
		{
			m_RCMessage.transform.parent.gameObject.SetActive(false);
			Project2App.instance.mapManager.EndClearRoad();
			m_RCClearRoadButtonMask.gameObject.SetActive(false);
		}
		else
		{
			m_RCMessage.transform.parent.gameObject.SetActive(true);
			m_RCMessage.text = GameDataDB.StrID(1035);
			
			if(Project2App.instance.mapManager.IsBuildRoadMode())
			{
				Project2App.instance.mapManager.EndBuildRoad();
				m_RCBuildRoadButtonMask.gameObject.SetActive(false);
			}
			Project2App.instance.mapManager.BeginClearRoad();
			Project2App.instance.mapManager.IsRoadEditModeDetermine = true;
			Project2App.instance.mapManager.m_BeforeRoadEditFlag = true;
			
			m_RCClearRoadButtonMask.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Leaves whichever road mode is active, then asks for confirmation. Nothing is cleared unless
	/// OK is pressed.
	/// </summary>
	public void OnClearAllRoadButtonClick(tk2dUIItem clickedUIItem)
	{
		if(m_RCBuildRoadButtonMask.gameObject.activeInHierarchy)
		{
			m_RCMessage.transform.parent.gameObject.SetActive(false);
			Project2App.instance.mapManager.EndBuildRoad();
			m_RCBuildRoadButtonMask.gameObject.SetActive(false);
		}
		if(m_RCClearRoadButtonMask.gameObject.activeInHierarchy)
		{
			m_RCMessage.transform.parent.gameObject.SetActive(false);
			Project2App.instance.mapManager.EndClearRoad();
			m_RCClearRoadButtonMask.gameObject.SetActive(false);
		}
		Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1044));
		Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1045));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(ClearAllRoad);
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}
	
	/// <summary>
	/// Both masks were turned off before the box opened. So when neither mode has been re-entered
	/// since, OnClearRoadButtonClick(null) takes its enter branch: the HUD switches into clear-road
	/// mode, and then every road is cleared.
	/// </summary>
	private void ClearAllRoad(tk2dUIItem uiItem)
	{
		OnClearRoadButtonClick(null);
		Project2App.instance.mapManager.ClearAllRoad();
	}

	/// <summary>
	/// Only opens a confirmation box; StorageAll does the work on OK.
	/// </summary>
	public void OnStorageAllButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1046));
		Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1047));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(StorageAll);
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}
	/// <summary>
	/// Disables the single-storage and confirm buttons, deselects the tile under the selected unit
	/// when there is one, and then stores every unit through the map manager.
	/// </summary>
	private void StorageAll(tk2dUIItem uiItem)
	{
		m_RCStorageButton.enabled = false;
		m_RCStorageButtonDisableMask.SetActive(true);
		SwitchRCConfirmButton(false);

		Unit tempOptUnit = Project2App.instance.mapManager.GetOnSelectUnit();
		if(tempOptUnit != null)
		{
			tempOptUnit.LocatedTile.DeSelect();
		}

		Project2App.instance.mapManager.StorageAllUnit();
	}
	
	/// <summary>
	/// Expects a selected unit and works on its tile. A trap GUID of -1 on the tile stores the
	/// unit; any other value stores the trap. Afterwards the confirm button is re-evaluated.
	/// </summary>
	public void OnStorageButtonClick(tk2dUIItem clickedUIItem)
	{
		m_RCStorageButton.enabled = false;
		m_RCStorageButtonDisableMask.SetActive(true);

		Tile optTile = Project2App.instance.mapManager.GetOnSelectUnit().LocatedTile;

		if(optTile.GetTrapGUID() == -1)
		{
			Project2App.instance.mapManager.StorageUnit(optTile);
		}
		else
		{
			Project2App.instance.mapManager.StorageTrap(optTile);
		}

		UpdateRCConfirmButton();
	}
	
	/// <summary>
	/// Turning on is conditional: when CheckRCBuildingCount fails, the method returns and the
	/// button keeps whatever state it had. UpdateRCConfirmButton, by contrast, disables it in that
	/// case. Turning off is unconditional.
	/// </summary>
	public void SwitchRCConfirmButton(bool on)
	{
		if(on)
		{
			if(!Project2App.instance.mapManager.CheckRCBuildingCount())
			{
				return;
			}

			m_RCConfirmButton.enabled = true;
			m_RCConfirmButtonDisableMask.SetActive(false);
		}
		else
		{
			m_RCConfirmButton.enabled = false;
			m_RCConfirmButtonDisableMask.SetActive(true);
		}
	}
	
	/// <summary>
	/// Shows or hides both road-construction side panels together.
	/// </summary>
	public void SwitchRCButton(bool on)
	{
		m_RoadConstructionLeftPanel.SetActive(on);
		m_RoadConstructionRightPanel.SetActive(on);
	}

	public void UpdateRCConfirmButton()
	{
		if(!Project2App.instance.mapManager.CheckRCBuildingCount())
		{
			m_RCConfirmButton.enabled = false;
			m_RCConfirmButtonDisableMask.SetActive(true);
			return;
		}

		m_RCConfirmButton.enabled = true;
		m_RCConfirmButtonDisableMask.SetActive(false);
	}
	
	/// <summary>
	/// Writes the level with group separators. It is also the update target named by string in the
	/// tweened overload below, so it must keep this name and signature.
	/// </summary>
	public void UpdatePlayerLevel(int Value)
	{
		m_PlayerLevelText.text = String.Format("{0:N0}", Value);
	}
	/// <summary>
	/// Counts the shown level from OldNumber to NewNumber over 1 s through the overload above. It
	/// also scales the level icon's parent up to 1.2 in 0.5 s, and then runs
	/// OnPlayerLevelScaleComplete by name for the second scale tween.
	/// </summary>
	public void UpdatePlayerLevel(int OldNumber, int NewNumber)
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", OldNumber, "to", NewNumber, "time", 1.0f, "onupdate", "UpdatePlayerLevel"));
		iTween.ScaleTo(m_PlayerLevelIcon.transform.parent.gameObject, iTween.Hash("x", 1.2f, "y", 1.2f, "time", 0.5f, "easetype", iTween.EaseType.easeInElastic, "oncomplete", "OnPlayerLevelScaleComplete", "oncompletetarget", gameObject));
	}
	public void OnPlayerLevelScaleComplete()
	{
		iTween.ScaleTo(m_PlayerLevelIcon.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
	}
	
	//播放特效......
	public void ShowGameLevelUpEffect()
	{
		// The effect prefab is loaded from Resources on each call, placed at the level icon and
		// destroyed after 6 s, together with a one-shot sound by GUID.
		GameObject video = GameObject.Instantiate(Resources.Load("Prefabs/Effect/UI_effect/Ui_ArchLvup") as GameObject);
		video.transform.position = m_PlayerLevelIcon.transform.position;
		Destroy(video, 6.0f);
		Project2App.PlaySoundEffectOneShotByGUID(20101);
	}
	
	//播放特效......
	public void ShowGameExpEffect(bool first, int oldValue)
	{
		GameObject video = GameObject.Instantiate(Resources.Load("Prefabs/Effect/UI_effect/Ui_GetArchPoint") as GameObject);
		video.transform.position = m_PlayerLevelIcon.transform.position;
		Destroy(video, 3.0f);
		Project2App.PlaySoundEffectOneShotByGUID(20024);
	}
	
	/// <summary>
	/// Derives the level from total exp instead of reading gameLv. It takes the first level from 1
	/// to 100 whose MaxLvExp exceeds the total, and falls back to 100 with a warning when none
	/// does. Example: with MaxLvExp 100 for level 1 and 250 for level 2, a total of 180 gives level
	/// 2, min 100 and max 250. The text then shows 70 and the bar (180-100)/150 = 0.53.
	/// </summary>
	public void UpdatePlayerExp()
	{
		int totalExp = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameExp;
		int playerGameLv = 0;
		for(int i=1; i<=100; i++)
		{
			if(totalExp < GameDataDB.BuildLvDB.GetData(i).MaxLvExp)
			{
				playerGameLv = i;
				break;
			}
		}
		if(playerGameLv == 0)
		{
			Debug.LogWarning("總經驗值可能大於建設100級的上限，可能BuildLv建設等級表格有調整過，只能Client打resetAll或Server調整資料庫來處理!");
			playerGameLv = 100;
		}
		int currLevelMinExp = 0;
		// Level 1 starts from 0 exp; every higher level starts at the previous level's MaxLvExp.
		if(playerGameLv > 1)
		{
			currLevelMinExp = GameDataDB.BuildLvDB.GetData(playerGameLv-1).MaxLvExp;
		}
		int currLevelMaxExp = GameDataDB.BuildLvDB.GetData(playerGameLv).MaxLvExp;
		int currLevelDiffExp = currLevelMaxExp - currLevelMinExp;
		int currLevelRemainExp = currLevelMaxExp - totalExp;
		
		m_PlayerExpText.text = String.Format("{0:N0}", currLevelRemainExp);
		
		m_PlayerExpProgressBar.Value = (float)(totalExp - currLevelMinExp)/(float)currLevelDiffExp;
	}
	
	//玩家必照積分......
	public void UpdatePlayerPvpExp(int value)
	{
		// The icon picks its sprite from the same score value. This method is also the
		// string-named update target of the tweened overload below.
		m_PVPScoreText.text = String.Format("{0:N0}", value);
		m_PVPScoreIcon.SetSpriteByExp(value);
	}
	/// <summary>
	/// Counts the score from OldNumber to NewNumber over 1.5 s, while the score icon pulses to 1.2
	/// and back in two 0.75 s elastic tweens.
	/// </summary>
	public void UpdatePlayerPvpExp(int OldNumber, int NewNumber)
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", OldNumber, "to", NewNumber, "time", 1.5f, "onupdate", "UpdatePlayerPvpExp"));
		iTween.ScaleTo(m_PVPScoreIcon.gameObject, iTween.Hash("x", 1.2f, "y", 1.2f, "time", 0.75f, "easetype", iTween.EaseType.easeInElastic, "oncomplete", "OnPlayerPvpExpScaleComplete", "oncompletetarget", gameObject));
	}
	public void OnPlayerPvpExpScaleComplete()
	{
		iTween.ScaleTo(m_PVPScoreIcon.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.75f, "easetype", iTween.EaseType.easeOutElastic));
	}
	
	//玩家等級按鈕......
	public void OnPlayerLevelButtonClick(tk2dUIItem clickedUIItem)
	{
		// Toggle: a tap while the panel is up hides it at once; otherwise ShowPlayerExpPanel shows
		// it with a timeout.
		if(m_PlayerExpPanel.activeInHierarchy)
		{
			HidePlayerExpPanel();
		}
		else
		{
			ShowPlayerExpPanel();
		}
	}
	
	//顯示經驗值說明...
	public void ShowPlayerExpPanel()
	{
		// Any pending auto-hide is cancelled before a new one is scheduled, so the panel stays up
		// for a full 5 s after the latest call.
		m_PlayerExpPanel.SetActive(true);
		
		CancelInvoke("HidePlayerExpPanel");
		Invoke("HidePlayerExpPanel", 5.0f);
	}
	
	//隱藏經驗值說明...
	public void HidePlayerExpPanel()
	{
		m_PlayerExpPanel.SetActive(false);
	}
	
	//更新屬性數值......
	void UpdatePropertyValue()
	{
		// Writes gold, soul (sp) and item mall points without animation, for the first fill in
		// Start.
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold);
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp);
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
	}
	
	//更新黃金...
	public void UpdateGoldNumber(int Value)
	{
		// Animated counterpart of DirectUpdateGoldNumber; the value is passed in rather than read
		// from role data.
		m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_GOLD, Value);
	}
	
	public void DirectUpdateGoldNumber()
	{
		int playerGold = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold;
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, playerGold);
	}

	public Transform GetGoldIconTransform()
	{
		return m_PropContScript.m_GoldIcon.transform;
	}
	
	//播放特效......
	public void ShowGoldIconEffect(bool first, int oldValue)
	{
		// The (bool first, int oldValue) signature matches the icon effect callbacks. Only when
		// first is true does it refresh the gold count, and it reads the count from role data
		// rather than using oldValue. Calls with first false only play the effect and the sound.
		GameObject video = GameObject.Instantiate(Resources.Load("Prefabs/Effect/UI_effect/Ui_GetGold") as GameObject);
		video.transform.position = m_PropContScript.m_GoldIcon.transform.position;
		Destroy(video, 3.0f);

		Project2App.PlaySoundEffectOneShotByGUID(20020);
		
		if(first)
		{
			UpdateGoldNumber(Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold);
		}
	}
	
	//更新SP...
	public void UpdateSPNumber(int value)
	{
		// Animated counterpart of DirectUpdateSPNumber, which reads sp from role data itself.
		m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_SOUL, value);
	}
	
	public void DirectUpdateSPNumber()
	{
		int playerSP = Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, playerSP);
	}
	
	public Transform GetSoulIconTransform()
	{
		return m_PropContScript.m_SoulIcon.transform;
	}
	
	//播放特效......
	public void ShowSPIconEffect(bool first, int oldValue)
	{
		// Same as ShowGoldIconEffect, for SP: a 3 s effect at the soul icon, a sound, and an
		// animated SP refresh only when first is true.
		GameObject video = GameObject.Instantiate(Resources.Load("Prefabs/Effect/UI_effect/Ui_GetSoul") as GameObject);
		video.transform.position = m_PropContScript.m_SoulIcon.transform.position;
		Destroy(video, 3.0f);

		Project2App.PlaySoundEffectOneShotByGUID(20021);
		
		if(first)
		{
			UpdateSPNumber(Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp);
		}
	}
	
	//更新商城點數...
	public void UpdateItemMallPointNumber(int value)
	{
		// Besides the HUD counter, this updates the guild menu's diamond display when that
		// singleton has woken and its object is active.
		m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, value);
		if(Singleton<GUIGuildMenu>.m_IsAwake && Singleton<GUIGuildMenu>.instance.gameObject.activeInHierarchy){
			Singleton<GUIGuildMenu>.instance.UpdateDiamondWithAnimation(value);
		}
	}
	public void DirectUpdateItemMallPointNumber(int value)
	{
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, value);
	}
	
	/// <summary>
	/// Increases start the flying-diamond animation instead of updating the counter here;
	/// ShowItemMallIconEffect refreshes the counter when it receives first = true. Equal or lower
	/// values update the counter at once.
	/// </summary>
	public void UpdateItemMallPointNumber(int OldNumber, int NewNumber)
	{
		if (NewNumber > OldNumber) {
			BeginShowItemMallAnimation(OldNumber, NewNumber);
		} else {
			UpdateItemMallPointNumber(NewNumber);
		}
	}

	/// <summary>
	/// Chooses how many diamond icons to fly. Differences under 10 are used as they are; larger
	/// ones are compressed with log base 1.25 and truncated, then clamped to 1..100. For example, 5
	/// gives 5, 10 gives 10 (the log is 10.3) and 50 gives 17.
	/// </summary>
	private void BeginShowItemMallAnimation(int oldNumber, int newNumber)
	{
		int numberDiff = newNumber - oldNumber;
		if(numberDiff >= 10)
		{
			numberDiff = (int)Mathf.Log(numberDiff, 1.25f);
		}

		if(numberDiff <= 0)
		{
			numberDiff = 1;
		}
		else if(numberDiff > 100)
		{
			numberDiff = 100;
		}

		ShowItemMallAnimation(true, oldNumber);

		// The first icon, with first = true, was spawned above, so this loop schedules the
		// remaining numberDiff - 1 by name, 0.06 s apart; 17 icons finish spawning after 0.96 s.
		for(int i=1; i<numberDiff; i++)
		{
			float invokeTime = i * 0.06f;
			Invoke("ShowItemMallAnimation", invokeTime);
		}
	}
	/// <summary>
	/// This parameterless overload lets Invoke, which calls methods by name without arguments,
	/// spawn an icon with first = false and intAttrib -1.
	/// </summary>
	private void ShowItemMallAnimation()
	{
		ShowItemMallAnimation(false, -1);
	}
	private void ShowItemMallAnimation(bool first, int intAttrib)
	{
		GameObject resourceIconAnimator = GameObject.Instantiate(Resources.Load("Prefabs/Effect/Diamond") as GameObject);
		// The spawn point is the centre of the GUI camera's native resolution plus an integer
		// jitter. Random.Range with ints excludes the maximum, so each axis moves by -5 to 4. z is
		// fixed at -951.
		Vector3 position = new Vector3(Project2App.instance.mit2DSystem.GetGUICamera().nativeResolutionWidth/2.0f, Project2App.instance.mit2DSystem.GetGUICamera().nativeResolutionHeight/2.0f, 0.0f);
		position.x += UnityEngine.Random.Range(-5, 5);
		position.y += UnityEngine.Random.Range(-5, 5);
		position.z = -951.0f;
		resourceIconAnimator.transform.position = position;
		ResourceIconAnimator animator = resourceIconAnimator.GetComponent<ResourceIconAnimator>();
		// The animator is aimed at the diamond icon and given ShowItemMallIconEffect as its
		// callback; BoolAttrib and IntAttrib carry first and intAttrib on the animator.
		animator.Init(m_PropContScript.m_DiamondIcon.transform, 600.0f, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_2, instance.ShowItemMallIconEffect, true);
		animator.BoolAttrib = first;
		animator.IntAttrib = intAttrib;
		resourceIconAnimator.SetActive(true);
	}

	//播放特效......
	public void ShowItemMallIconEffect(bool first, int oldValue)
	{
		// Same pattern as the gold and SP effects: a 3 s effect at the diamond icon, a sound, and
		// an animated refresh from role data only when first is true.
		GameObject video = GameObject.Instantiate(Resources.Load("Prefabs/Effect/UI_effect/Ui_GetItemMallPoint") as GameObject);
		video.transform.position = m_PropContScript.m_DiamondIcon.transform.position;
		Destroy(video, 3.0f);

		Project2App.PlaySoundEffectOneShotByGUID(20022);
		
		if(first)
		{
			UpdateItemMallPointNumber(Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint());
		}
	}

	public Transform GetItemMallIconTransform()
	{
		return m_PropContScript.m_DiamondIcon.transform;
	}
	
	private void OnItemMallAddButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIItemMall>.instance.GoToIAP();
	}
	
	//更新士兵數值...
	public void UpdateWorkerNumber(int Value)
	{
		// Builds "current/max"; for example, 3 workers left with a maximum of 10 shows 3/10. The
		// maximum is read from role data on every call.
		StringBuilder number = new StringBuilder();
		number.Append(Value.ToString());
		number.Append("/");
		int max = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
		number.Append(max.ToString());
		m_WorkerNumberText.text = number.ToString();
	}
	public void UpdateWorkerNumber(int OldNumber, int NewNumber)
	{
		// Counts from OldNumber to NewNumber over 1.5 s through the one-argument overload, while
		// the worker icon pulses to 1.2 and back.
		iTween.ValueTo(gameObject, iTween.Hash("from", OldNumber, "to", NewNumber, "time", 1.5f, "onupdate", "UpdateWorkerNumber"));
		iTween.ScaleTo(m_WorkerIcon.gameObject, iTween.Hash("x", 1.2f, "y", 1.2f, "time", 0.75f, "easetype", iTween.EaseType.easeInElastic, "oncomplete", "OnWorkerIconScaleComplete", "oncompletetarget", gameObject));
	}
	public void OnWorkerIconScaleComplete()
	{
		iTween.ScaleTo(m_WorkerIcon.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.75f, "easetype", iTween.EaseType.easeOutElastic));
	}
	
	//保護時間倒數開始顯示或關閉的設定
	public void SetInvokeCombatProtectTime()
	{
		// Keeps the UpdateCombatProtectTime timer in step with the two protect times. It starts
		// the repeat when either remaining time is positive and none is running, and stops it when
		// both are zero or below and one is running. Only those transitions set isRefreshItemShop,
		// so an awake and open item mall is refreshed once per start or stop, not every second.
		bool isRefreshItemShop = false;

		TimeSpan protectTime = WelriNia.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime);
		TimeSpan protectCD = WelriNia.RemainTime( Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectCD);

		if(protectTime.TotalSeconds > 0 || protectCD.TotalSeconds > 0)
		{
			if(!IsInvoking("UpdateCombatProtectTime"))
			{
				InvokeRepeating("UpdateCombatProtectTime", 0.0001f, 1.0f);
				isRefreshItemShop = true;
			}
		}
		else{
			if(IsInvoking("UpdateCombatProtectTime"))
			{
				CancelInvoke("UpdateCombatProtectTime");
				isRefreshItemShop = true;
			}
		}

		if(isRefreshItemShop && Singleton<GUIItemMall>.m_IsAwake && Singleton<GUIItemMall>.instance.gameObject.activeInHierarchy){
			Singleton<GUIItemMall>.instance.RefreshSlotAll();
			Singleton<GUIItemMall>.instance.OnScaleButtonCompleteRefreshData();
		}

		RefreshCombatProtectVisible();
	}
	
	//戰鬥保護時間
	public void UpdateCombatProtectTime()
	{
		// Runs each second while the timer is active. It writes the remaining protection time;
		// SetInvokeCombatProtectTime may then cancel this very repeat once the times have run out.
		TimeSpan time = WelriNia.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime); 
		
		m_CombatProtectTimeText.text = WelriNia.TimeSpanToString(time);
		
		SetInvokeCombatProtectTime();
		RefreshCombatProtectVisible();
	}
	
	//戰鬥保護時間顯示....
	public void RefreshCombatProtectVisible()
	{
		// The protection panel is hidden when there is no map manager or while road edit mode is
		// on. Otherwise it shows only while protectEndTime still has time remaining. The PK menu
		// close methods call this to restore the panel.
		if(Project2App.instance.mapManager == null || Project2App.instance.mapManager.RoadEditMode)
		{
			m_CombatProtectPanel.SetActive(false);
		}
		else
		{
			if(WelriNia.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime).TotalSeconds > 0)
			{
				m_CombatProtectPanel.SetActive(true);
			}
			else
			{
				m_CombatProtectPanel.SetActive(false);
			}
		}
	}
	
	//左右/up
	private void OnLeftRightMenuOpenButtonClick(tk2dUIItem clickedUIItem)
	{
		// Click toggle for both side-menu buttons, ignored while a slide is still running. The
		// stored open state is flipped only after the tweens start, so the branch chosen reflects
		// the state before the click.
		if(m_LeftRightMenuMoving)
		{
			return;
		}
		
		if(Project2App.instance.m_UIStatus.IsLeftRightMenuOpen == true)
		{
			iTween.MoveTo(m_LeftMenu, iTween.Hash("x", m_LeftMenuCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", gameObject));
			iTween.MoveTo(m_RightMenu, iTween.Hash("x", m_RightMenuCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", gameObject));
			iTween.MoveTo(m_PVPScorePanel, iTween.Hash("x", m_PVPScorePanelCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine));
			iTween.MoveTo(m_CombatProtectPanel, iTween.Hash("x", m_PVPScorePanelCollapseX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeInSine));
		}else{
			iTween.MoveTo(m_LeftMenu, iTween.Hash("x", m_LeftMenuOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", gameObject));
			iTween.MoveTo(m_RightMenu, iTween.Hash("x", m_RightMenuOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", gameObject));
			iTween.MoveTo(m_PVPScorePanel, iTween.Hash("x", m_PVPScorePanelOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine));
			iTween.MoveTo(m_CombatProtectPanel, iTween.Hash("x", m_PVPScorePanelOpenX, "islocal", true, "speed", 600.0f,"easetype", iTween.EaseType.easeOutSine));
		}
		CloseMessageCount();
		Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = !Project2App.instance.m_UIStatus.IsLeftRightMenuOpen;
	}
	private void OnLeftMenuOpenButtonDown(tk2dUIItem clickedUIItem)
	{
		// Marks a left-button drag and records the press x, so Update's first delta starts from
		// here; OnRightMenuOpenButtonDown does the same with flag 1.
		m_LeftRightMenuMouseDownFlag = -1;
		m_LeftRightMenuMouseX = Input.mousePosition.x;
	}
	private void OnRightMenuOpenButtonDown(tk2dUIItem clickedUIItem)
	{
		m_LeftRightMenuMouseDownFlag = 1;
		m_LeftRightMenuMouseX = Input.mousePosition.x;
	}
	private void OnAchievementButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<GUIMissionListMenu>.instance.OpenEX();
	}
	private void OnMessageButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<GUIMessage>.instance.OpenEX();
	}
	private void OnOptionButtonDown(tk2dUIItem clickedUIItem)
	{	
		Singleton<GUIOption>.instance.OpenEX();

		// After the options open, non-develop builds whose bound open ID is Facebook, with no
		// logged-in Facebook session, get an OK/Cancel prompt. OK removes the binding, and the
		// Cancel handler does nothing.
		if(Project2App.instance.GameVersion != ENUM_GameVersion.ENUM_GameVersion_Develop 
		   && Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID == ENUM_OpenIDType.ENUM_OpenID_Facebook
		   && !Project2App.instance.FacebookSys.IsLoggedIn()){
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1823));
			Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1841));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnUnbindOKClick);
			Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnUnbindCancelClick);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
	}

	private void OnUnbindOKClick(tk2dUIItem clickedUIItem)
	{
		JsonSlot_AccountManager.RemoveBindOpenID();
	}

	private void OnUnbindCancelClick(tk2dUIItem clickedUIItem){
	}

	private void OnLoginRewardButtonDown(tk2dUIItem clickedUIItem)
	{
		Singleton<GUILoginReward>.instance.OpenEX();
	}
	/// <summary>
	/// True from a side-menu button press until Update processes the next left mouse release.
	/// </summary>
	public bool IsDragLeftRightMenu()
	{
		if(m_LeftRightMenuMouseDownFlag != 0)
		{
			return true;
		}
		return false;
	}
	private void OnLeftRightMenuOpenComplete()
	{
		m_LeftRightMenuMoving = false;
	}
	/// <summary>
	/// Both menu tweens call this on completion, so ShowMessageCount can run twice; the second run
	/// repeats the same SetActive calls.
	/// </summary>
	private void OnLeftRightMenuCollapseComplete()
	{
		m_LeftRightMenuMoving = false;
		ShowMessageCount();
	}
	
	/// <summary>
	/// Hides every collapsed-state (B) badge without touching the in-menu (A) ones, so
	/// ShowMessageCount can rebuild the B set from them later.
	/// </summary>
	public void CloseMessageCount()
	{
		m_ChannelNotify_ObjectBA.SetActive(false);
		m_ChannelNotify_ObjectBB.SetActive(false);
		m_ItemMallOnSaleNotify_ObjectB.SetActive(false);
		m_CitizenChipNotify_ObjectB.SetActive(false);
		m_LoginRewardNotify_ObjectB.SetActive(false);
		m_UnreadAchievementCount_ObjectB.SetActive(false);
		m_UnreadMessageCount_ObjectB.SetActive(false);
	}
	/// <summary>
	/// Each B badge mirrors its A counterpart. Flag badges follow the A object's activeInHierarchy,
	/// which is false when the menu holding it is inactive, for example after
	/// ToogleManageMenu(false). Count badges follow whether TextB is non-empty, which is why the
	/// count updaters clear TextB at zero.
	/// </summary>
	public void ShowMessageCount()
	{
		if(m_ChannelNotify_ObjectAA.activeInHierarchy)
		{
			m_ChannelNotify_ObjectBA.SetActive(true);
		}
		if(m_ChannelNotify_ObjectAB.activeInHierarchy)
		{
			m_ChannelNotify_ObjectBB.SetActive(true);
		}
		if(m_ItemMallOnSaleNotify_ObjectA.activeInHierarchy)
		{
			m_ItemMallOnSaleNotify_ObjectB.SetActive(true);
		}
		if(m_CitizenChipNotify_ObjectA.activeInHierarchy)
		{
			m_CitizenChipNotify_ObjectB.SetActive(true);
		}
		if(m_LoginRewardNotify_ObjectA.activeInHierarchy)
		{
			m_LoginRewardNotify_ObjectB.SetActive(true);
		}
		if(m_UnreadAchievementCount_TextB.text != "")
		{
			m_UnreadAchievementCount_ObjectB.SetActive(true);
		}
		if(m_UnreadMessageCount_TextB.text != "")
		{
			m_UnreadMessageCount_ObjectB.SetActive(true);
		}
	}
	
	/// <summary>
	/// Two independent badges, one for new zone messages and one for new guild messages. Each A
	/// badge follows its flag, and its B copy shows only while the side menus are collapsed.
	/// </summary>
	public void UpdateChannelNotify()
	{
		if(Project2App.instance.m_ChannelSystem.m_GotNewZoneMessage)
		{
			m_ChannelNotify_ObjectAA.SetActive(true);
			if(!Project2App.instance.m_UIStatus.IsLeftRightMenuOpen)
			{
				m_ChannelNotify_ObjectBA.SetActive(true);
			}
			else
			{
				m_ChannelNotify_ObjectBA.SetActive(false);
			}
		}
		else
		{
			m_ChannelNotify_ObjectAA.SetActive(false);
			m_ChannelNotify_ObjectBA.SetActive(false);
		}

		if(Project2App.instance.m_ChannelSystem.m_GotNewGuildMessage)
		{
			m_ChannelNotify_ObjectAB.SetActive(true);
			if(!Project2App.instance.m_UIStatus.IsLeftRightMenuOpen)
			{
				m_ChannelNotify_ObjectBB.SetActive(true);
			}
			else
			{
				m_ChannelNotify_ObjectBB.SetActive(false);
			}
		}
		else
		{
			m_ChannelNotify_ObjectAB.SetActive(false);
			m_ChannelNotify_ObjectBB.SetActive(false);
		}
	}
	
	//更新商城打折提示
	public void UpdateItemMallOnSaleNotifyIcon()
	{
		// An item mall sale takes precedence: while it lasts, the citizen chip badge is hidden
		// even when chips could be changed. Without a sale, the chip badge writes the changeable
		// amount, for example 3, into both the A and B texts.
		if(WelriNia.GetIfItemmallOnSale())
		{
			m_ItemMallOnSaleNotify_ObjectA.SetActive(true);
			if(!Project2App.instance.m_UIStatus.IsLeftRightMenuOpen)
			{
				m_ItemMallOnSaleNotify_ObjectB.SetActive(true);
			}
			else
			{
				m_ItemMallOnSaleNotify_ObjectB.SetActive(false);
			}
			m_CitizenChipNotify_ObjectA.SetActive(false);
			m_CitizenChipNotify_ObjectB.SetActive(false);
		}
		else
		{
			m_ItemMallOnSaleNotify_ObjectA.SetActive(false);
			m_ItemMallOnSaleNotify_ObjectB.SetActive(false);
			
			int canChangeChipCount = WelriNia.GetCitizenChipCanChangeTotalAmount();
			if(canChangeChipCount > 0)
			{
				m_CitizenChipNotify_ObjectA.SetActive(true);
				m_CitizenChipNotify_TextA.text = canChangeChipCount.ToString();
				m_CitizenChipNotify_TextB.text = canChangeChipCount.ToString();
				if(!Project2App.instance.m_UIStatus.IsLeftRightMenuOpen)
				{
					m_CitizenChipNotify_ObjectB.SetActive(true);
				}
				else
				{
					m_CitizenChipNotify_ObjectB.SetActive(false);
				}
			}
			else
			{
				m_CitizenChipNotify_ObjectA.SetActive(false);
				m_CitizenChipNotify_ObjectB.SetActive(false);
			}
		}
	}
	
	public void UpdateLoginRewardNotify()
	{
		// The badge is on when today's login reward has not been collected, or when either
		// timeCard_State or timeCard_Ninety_State equals 0.
		bool todayHasReward = !Singleton<GUILoginReward>.instance.GetIfCollectLoginReward();
		S_BaseRoleData baseData = Project2App.instance.roleSystem.GetRoleData().baseRoleData;

		bool monthCardAvailable = baseData.timeCard_State == 0 || baseData.timeCard_Ninety_State == 0;

		if(todayHasReward || monthCardAvailable)
		{
			m_LoginRewardNotify_ObjectA.SetActive(true);
			if(!Project2App.instance.m_UIStatus.IsLeftRightMenuOpen)
			{
				m_LoginRewardNotify_ObjectB.SetActive(true);
			}
			else
			{
				m_LoginRewardNotify_ObjectB.SetActive(false);
			}
		}
		else
		{
			m_LoginRewardNotify_ObjectA.SetActive(false);
			m_LoginRewardNotify_ObjectB.SetActive(false);
		}
	}

	public void UpdateUnreadAchievementCount()
	{
		// The count is the number of uncollected mission rewards. At zero, both texts are cleared
		// so that ShowMessageCount treats the badge as empty.
		int count = Singleton<GUIMissionListMenu>.instance.GetUncollectedRewardCount();
		if(count > 0)
		{
			m_UnreadAchievementCount_ObjectA.SetActive(true);
			m_UnreadAchievementCount_TextA.text = string.Format("{0:N0}", count);
			m_UnreadAchievementCount_TextB.text = string.Format("{0:N0}", count);
			if(!Project2App.instance.m_UIStatus.IsLeftRightMenuOpen)
			{
				m_UnreadAchievementCount_ObjectB.SetActive(true);
			}
			else
			{
				m_UnreadAchievementCount_ObjectB.SetActive(false);
			}
		}
		else
		{
			m_UnreadAchievementCount_ObjectA.SetActive(false);
			m_UnreadAchievementCount_TextA.text = "";
			m_UnreadAchievementCount_TextB.text = "";
			m_UnreadAchievementCount_ObjectB.SetActive(false);
		}
	}
	
	public void UpdateUnreadMessageCount()
	{
		// The unread total is new defense history entries plus new mail; for example, 2 + 3 shows
		// 5. Nothing changes when m_UnreadMessageCount_ObjectA is null.
		int count = Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewDefenseHistoryCount() + 
			Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewMailCount();

		if(m_UnreadMessageCount_ObjectA != null)
		{
			if(count > 0)
			{
				m_UnreadMessageCount_ObjectA.SetActive(true);
				m_UnreadMessageCount_TextA.text = string.Format("{0:N0}", count);
				m_UnreadMessageCount_TextB.text = string.Format("{0:N0}", count);
				if(!Project2App.instance.m_UIStatus.IsLeftRightMenuOpen)
				{
					m_UnreadMessageCount_ObjectB.SetActive(true);
				}
				else
				{
					m_UnreadMessageCount_ObjectB.SetActive(false);
				}
			}
			else
			{
				m_UnreadMessageCount_ObjectA.SetActive(false);
				m_UnreadMessageCount_TextA.text = "";
				m_UnreadMessageCount_TextB.text = "";
				m_UnreadMessageCount_ObjectB.SetActive(false);
			}
		}
	}
	
	private void OnRankingButtonClick(tk2dUIItem clickedUIItem)
	{
		// Refuses with a message box when PVP is not usable. Otherwise it starts the ranking
		// download and records an EnterRankMenu event carrying the player's level as a string.
		if(!Singleton<GUIPVE>.instance.CheckCanUsePVP(false))
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1057), GameDataDB.StrID(1056), ENUM_MessageBoxType.OK);
			
			return;
		}

		Project2App.instance.m_RankSystem.DownLoadRankData();

		//Level
		Dictionary<string, object> _dic = new Dictionary<string, object>();
		_dic.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
		Project2App.instance.m_TalkingDataManager.OnEvent("EnterRankMenu", _dic);
	}

	private void OnChannelButtonClick(tk2dUIItem clickedUIItem)
	{
		// Opens the guild channel only when it is not already active, so repeated taps do not
		// reopen it.
		if(!Singleton<GUIGuildChannel>.instance.gameObject.activeInHierarchy)
		{
			Singleton<GUIGuildChannel>.instance.Open();
		}
	}
	
	private void OnRoadEditModeButtonClick(tk2dUIItem clickedUIItem)
	{
		// Enters road edit mode and records an AccessRoadEditing event with the level, in the same
		// way as the ranking button.
		Project2App.instance.mapManager.EnterRoadEditMode();
		
		//Level
		Dictionary<string, object> _dic = new Dictionary<string, object>();
		_dic.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
		Project2App.instance.m_TalkingDataManager.OnEvent("AccessRoadEditing", _dic);
	}
	
	private void OnItemMallButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<GUIItemMall>.instance.OpenEX();
	}

	private void OnGoSummonTowerButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<GUISummon>.instance.OpenEX();
	}

	private void OnGostrengthenButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<GUICitizenListNew_Full>.instance.OpenEX();
	}
	
	private void OnShortcutButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<ShortcutPanel>.instance.Open();
	}
	
	private void OnBuildButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<GUIBuildNew>.instance.OpenEX();
	}

	public void UpdateUnbuildBuildingCount()
	{
		// ENUM_BuildNewType.Max is passed as the type. A positive count shows the badge with the
		// number; zero or below hides the badge and clears the text.
		int unbuiltCount = Singleton<GUIBuildNew>.instance.GetNotBuiltCount(ENUM_BuildNewType.Max);

		if(unbuiltCount > 0)
		{
			m_UnbuildBuildingCountText.transform.parent.gameObject.SetActive(true);
			m_UnbuildBuildingCountText.text = String.Format("{0:N0}", unbuiltCount);
		}
		else
		{
			m_UnbuildBuildingCountText.transform.parent.gameObject.SetActive(false);
			m_UnbuildBuildingCountText.text = "";
		}
	}

	private void OnGMCommandButtonClick(tk2dUIItem clickedUIItem)
	{
		// The check uses activeSelf, so an already open GM panel is left alone; after opening,
		// focus goes to its text input.
		if(!Singleton<GUIGMCommand>.instance.gameObject.activeSelf)
		{
			Singleton<GUIGMCommand>.instance.Open();
			Singleton<GUIGMCommand>.instance.m_TextInput.SetFocus();
		}
	}
	
	private void OnBarrackButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<GUIBarrack>.instance.OpenEXWithRoleData(null);
	}
	
	private void UpdatePVPButton()
	{
		// Looks up the ButtonGraphic child on each call. It tints it white when PVP is usable,
		// otherwise with the colour from WelriNia.ConvertRGBToColor(85, 120, 145).
		tk2dSprite attackButtonGraphic = m_AttackButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
		if(Singleton<GUIPVE>.instance.CheckCanUsePVP(false))
		{
			attackButtonGraphic.color = Color.white;
		}
		else
		{
			attackButtonGraphic.color = WelriNia.ConvertRGBToColor(85, 120, 145);
		}
	}
	
	private void OnAttackButtonClick(tk2dUIItem clickedUIItem)
	{
		// CheckCanUsePVP is called with true here, unlike the false used by UpdatePVPButton and
		// UpdateNonEnforceIcon; a false result just returns.
		if(!Singleton<GUIPVE>.instance.CheckCanUsePVP(true))
		{
			return;
		}

		// Shows user guide 1010 instead of the PVP menu when four conditions hold: guide 34 has
		// not been played, there is no temple, the castle is level 3 or higher, and at least one
		// worker is free. OnAcademyButtonClick applies the same gate.
		if(!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(34) && !GUIBuildingList.GetIfHaveBuildingType(ENUM_UnitType.ENUM_UnitType_Temple)
		   && Project2App.instance.roleSystem.GetRoleData().GetCastleLv() >= 3 && Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount > 0){
			Singleton<GUIUserGuide>.instance.ShowUserGuide(1010);
			return;
		}

		Singleton<GUIPVP>.instance.OpenEX();
	}
	
	private void OnAcademyButtonClick(tk2dUIItem clickedUIItem)
	{
		if(!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(34) && !GUIBuildingList.GetIfHaveBuildingType(ENUM_UnitType.ENUM_UnitType_Temple)
		   && Project2App.instance.roleSystem.GetRoleData().GetCastleLv() >= 3 && Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount > 0){
			Singleton<GUIUserGuide>.instance.ShowUserGuide(1010);
			return;
		}

		Singleton<GUIPVE>.instance.OpenEX();
	}

	public void UpdateEventNotifyIcon()
	{
		if(WelriNia.CheckIfEventAvailable())
		{
			m_EventNotifyIcon.gameObject.SetActive(true);
		}
		else
		{
			m_EventNotifyIcon.gameObject.SetActive(false);
		}
	}
	
	public void UpdatePrayAllButton()
	{
		// Pray-all shows only when at least one god power can be created, the temple is not in the
		// Build state, and the player is not visiting.
		S_BuildingData templeData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
		
		if(GUITemple.GetGodPowerCanCreatCount() > 0 
		   && templeData.state != ENUM_BuildingState.ENUM_BuildingState_Build
		   && !Project2App.instance.m_VisitSystem.Visiting
		   )
		{
			m_PrayAllButton.gameObject.SetActive(true);
		}
		else
		{
			m_PrayAllButton.gameObject.SetActive(false);
		}
	}
	private void OnUpdatePrayAllButtonClick(tk2dUIItem clickedUIItem)
	{
		// Hides the prompt, then builds the confirmation from the create-all cost, the SP money
		// name and the create-all time. OK goes straight to GUITemple's OnPrayAllButtonClick.
		m_PrayAllPrompt.SetActive(false);
		
		int cost = GUITemple.GetGodPowerCreateAllCost();
		int costTime = GUITemple.GetGodPowerCreateAllTime();
		Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1050));
		Singleton<GUIOKCancelBox>.instance.SetMessage(String.Format(GameDataDB.StrID(1051),
		                                                             cost,
		                                                             WelriNia.GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_SP),
		                                                             WelriNia.TimeSpanToString(costTime)));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUITemple>.instance.OnPrayAllButtonClick);
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}

	public void UpdateAdsButton()
	{
		// Both pending timers are cancelled first, so repeated calls do not stack them. When an ad
		// shows and the next ad finishes within 36000 s, the method re-runs 1 s after that moment.
		// The animation plays 600 s before it, or at once if less remains. Example: 1500 s left
		// schedules AnimateAdsButton at 900 s and UpdateAdsButton at 1501 s.
		CancelInvoke("UpdateAdsButton");
		CancelInvoke("AnimateAdsButton");

		if(WelriNia.CheckIfShowAd())
		{
			m_AdsButton.gameObject.SetActive(true);

			TimeSpan nextAdFinishRemainTime = WelriNia.GetNextAdFinishRemainTime();
			if(nextAdFinishRemainTime.TotalSeconds > 0 && nextAdFinishRemainTime.TotalSeconds < 36000)
			{
				Invoke("UpdateAdsButton", (float)nextAdFinishRemainTime.TotalSeconds+1);

				if(nextAdFinishRemainTime.TotalSeconds > 10.0f*60)
				{
					Invoke("AnimateAdsButton", (float)nextAdFinishRemainTime.TotalSeconds-10.0f*60);
				}
				else
				{
					AnimateAdsButton();
				}
			}
		}
		else
		{
			m_AdsButton.gameObject.SetActive(false);
		}

		UpdateSlotButtonPos();
	}
	
	private void OnAdsButtonClick(tk2dUIItem clickedUIItem)
	{
		// Queues every ad record from WelriNia.GetAdDataToShow into the ad box before opening it.
		List<S_AD_Tmp> adDataList = WelriNia.GetAdDataToShow();
		for (int i = 0; i < adDataList.Count; i++) {
			S_AD_Tmp adData = adDataList[i];
			Singleton<GUIAdBox>.instance.AddShowData(adData);
		}

		Singleton<GUIAdBox>.instance.OpenEX();
	}

	private void AnimateAdsButton()
	{
		// Plays every tweener generated by the button's HOTweenComponent, which must sit on the
		// button's own object.
		List<Holoville.HOTween.Tweener> tweenerList = m_AdsButton.gameObject.GetComponent<HOTweenComponent>().generatedTweeners;

		for (int i = 0; i < tweenerList.Count; i++) {
			tweenerList[i].Play();
		}
	}

	public void UpdateFreeGachaButton()
	{
		// The button shows when the newbie free flag is set, or when the role was created on the
		// server's current calendar day. createTime is shifted by m_ServerTimeZone hours before
		// year, month and day are compared; with an offset of 8, a creation time of 20:00 counts
		// as 04:00 on the next day.
		bool isFree = Project2App.instance.roleSystem.GetRoleData().baseRoleData.optionFlag.CanGachaNewbieFree;

		System.DateTime serverTimeNextMonth = Project2App.instance.ServerTimeNow;
		System.DateTime roleCreateTimeNextMonth = Project2App.instance.roleSystem.GetRoleData().baseRoleData.createTime + new TimeSpan(Project2App.instance.m_ServerTimeZone, 0, 0);
		if(roleCreateTimeNextMonth.Year == serverTimeNextMonth.Year
		   && roleCreateTimeNextMonth.Month == serverTimeNextMonth.Month
		   && roleCreateTimeNextMonth.Day == serverTimeNextMonth.Day){
			isFree = true;
		}

		if(isFree)
		{
			m_FreeGachaButton.gameObject.SetActive(true);
		}
		else
		{
			m_FreeGachaButton.gameObject.SetActive(false);
		}
	}

	private void OnFreeGachaButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<GUISummon>.instance.ScrollDiamondSlot(WelriNia.GetGachaNewbieItemmallGUID());

	}

	public void UpdateSlotButtonPos()
	{
		// The slot button is activated on every call. With the ads or free gacha button visible,
		// it moves to x = m_slotButtonX at its own y and z -100; otherwise it takes the ads
		// button's whole local position.
		Vector3 pos = m_SlotButton.transform.localPosition;
		if(m_AdsButton.gameObject.activeInHierarchy
		    || m_FreeGachaButton.gameObject.activeInHierarchy)
		{
			m_SlotButton.transform.localPosition = new Vector3(m_slotButtonX, pos.y,-100.0f);
		}
		else
		{
			m_SlotButton.transform.localPosition = m_AdsButton.gameObject.transform.localPosition;
		}
		
		m_SlotButton.gameObject.SetActive(true);
	}
	
	private void OnSlotButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<GUISlotReward>.instance.OpenEX();
	}

	private void AnimateSlotButton()
	{
	}

	/// <summary>
	/// m_slotButtonX evaluates to -353. m_guideInfoX is the guide's x when the ads or gacha button
	/// is visible. guideLimit holds the inclusive lower and upper bounds on the highest cleared PVE
	/// GUID for which the guide can appear.
	/// </summary>
	float m_slotButtonX = -300.0f-53;
	float m_guideInfoX = -480;
	int[] guideLimit = {1, 7};

	/// <summary>
	/// Decides whether to show the PVE quest guide. The first PVE quest met while enumerating
	/// questData decides early: a GUID below 1000 hides the guide and returns, while 1000 or more
	/// continues. If the highest cleared PVE GUID is within 1..7, templates are scanned from GUID
	/// 1000 for FinishCond1 &gt;= that value. Example: with max 3, and FinishCond1 2 at 1000 and 4
	/// at 1001, 1001 is shown.
	/// </summary>
	public void UpdateQuestGuide()
	{
		bool show = false;
		S_Quest_Tmp questTemplate = null;
		foreach(KeyValuePair<int, S_QuestData> keyValue in Project2App.instance.roleSystem.GetRoleData().questData)
		{
			S_QuestData questData = keyValue.Value;
			questTemplate = GameDataDB.QuestDB.GetData(questData.tmpID);
			if(questTemplate!=null && questTemplate.QuestType == ENUM_QuestType.ENUM_QuestType_Pve)
			{
				if(questTemplate.GUID >= 1000)
				{
					break;
				}
				else
				{
					m_GuideInfo.transform.parent.gameObject.SetActive(show);
					return;
				}
			}
		}
		int maxPVEClearGUID = Singleton<GUIPVE>.instance.GetMaxPVEClearGUID();
		if(maxPVEClearGUID <= guideLimit[1] && maxPVEClearGUID >= guideLimit[0])
		{
			int guid = 1000;
			while(true)
			{
				questTemplate = GameDataDB.QuestDB.GetData(guid);
				// The scan stops without showing at the first missing GUID, or at a FinishCond1
				// above the upper limit.
				if(questTemplate == null || questTemplate.FinishCond1 > guideLimit[1])
				{
					break;
				}
				if(questTemplate.FinishCond1 >= maxPVEClearGUID )
				{
					show = true;
					break;
				}
			
				guid++;
			}
		}

		m_GuideInfo.transform.parent.gameObject.SetActive(show);
		if (!show) {
			return;
		}

		// The guide sits at m_guideInfoX when the ads or gacha button is visible, otherwise at the
		// slot button's x.
		Vector3 pos = m_GuideInfo.transform.parent.localPosition;
		if(m_AdsButton.gameObject.activeInHierarchy
		   || m_FreeGachaButton.gameObject.activeInHierarchy)
		{
			m_GuideInfo.transform.parent.localPosition = new Vector3(m_guideInfoX, pos.y,-100.0f);
		}
		else
		{
			m_GuideInfo.transform.parent.localPosition = new Vector3(m_slotButtonX, pos.y,-100.0f);
		}

		AnimateQuestGuide();

		// questTemplate is the template matched by the scan: its Name_CH fills StrID 9005 and its
		// RewardBoxID drives the gift icon.
		m_GuideText.text = string.Format(GameDataDB.StrID(9005),questTemplate.Name_CH);
		m_GuideText.GetComponent<MitOutlineText>().resetFont();
		m_GuidePresent.SetGiftIconData(questTemplate.RewardBoxID,false);
	}

	private void AnimateQuestGuide(){
		List<Holoville.HOTween.Tweener> tweenerList = m_GuideInfo.gameObject.GetComponent<HOTweenComponent>().generatedTweeners;
		
		for (int i = 0; i < tweenerList.Count; i++) {
			tweenerList[i].Play();
		}
	}

	/// <summary>
	/// Set by OpenBuildingMenu from the map manager. CloseBuildingMenu does not clear it, so it
	/// keeps the last opened building.
	/// </summary>
	public Building m_OperateBuilding {get;private set;}

	public void OpenBuildingMenu(int guid)
	{
		Singleton<GUIBuilding>.instance.Open(guid);

		m_OperateBuilding = Project2App.instance.mapManager.FindBuilding(guid);
	}
	
	public void CloseBuildingMenu()
	{
		Singleton<GUIBuilding>.instance.Close();
	}

	public void ReopenBuildingMenu()
	{
		Singleton<GUIBuilding>.instance.Reopen();
	}

	/// <summary>
	/// Read from the activeInHierarchy state of the GUIBuilding object.
	/// </summary>
	public bool IsBuildingMenuOpen()
	{
		return Singleton<GUIBuilding>.instance.transform.gameObject.activeInHierarchy;
	}

	
	public GameObject GetCollectiableResourceIcon()
	{
		return m_CollectiableResourceIcon;
	}
	
	public GameObject GetBuildingHPBar()
	{
		return m_BuildingHPBar;
	}
	
	//打PK相關.................................
	//防守側相關開啟或關閉......
	public void OpenPKDefenseMenu()
	{
		// Hides the home HUD for defense mode, including the GUIBuilding menu, and shows only the
		// defense exit button. ClosePKDefenseMenu restores the same blocks except the GM button
		// and GUIBuilding, and lets RefreshCombatProtectVisible decide the protection panel.
		m_PlayerDataPanel.SetActive(false);
		m_PVPScorePanel.SetActive(false);
		m_CombatProtectPanel.SetActive(false);
		m_LeftMenu.SetActive(false);
		m_RightMenu.SetActive(false);
		m_BuildButton.gameObject.SetActive(false);
		m_ShortcutButton.gameObject.SetActive(false);
		m_AttackButton.gameObject.SetActive(false);
		m_AcademyButton.gameObject.SetActive(false);
		m_PropertyContent.SetActive(false);
		m_GMCommandButton.gameObject.SetActive(false);
		Singleton<GUIBuilding>.instance.gameObject.SetActive(false);

		m_PKDefenseExitButton.gameObject.SetActive(true);
	}
	
	public void ClosePKDefenseMenu()
	{
		m_PlayerDataPanel.SetActive(true);
		m_PVPScorePanel.SetActive(true);
		RefreshCombatProtectVisible();
		m_LeftMenu.SetActive(true);
		m_RightMenu.SetActive(true);
		m_BuildButton.gameObject.SetActive(true);
		m_ShortcutButton.gameObject.SetActive(true);
		m_AttackButton.gameObject.SetActive(true);
		m_AcademyButton.gameObject.SetActive(true);
		m_PropertyContent.SetActive(true);

		m_PKDefenseExitButton.gameObject.SetActive(false);
	}
	
	//攻擊側相關開啟或關閉......
	public void OpenPKAttackMenu()
	{
		m_PlayerDataPanel.SetActive(false);
		m_PVPScorePanel.SetActive(false);
		m_CombatProtectPanel.SetActive(false);
		m_LeftMenu.SetActive(false);
		m_RightMenu.SetActive(false);
		m_BuildButton.gameObject.SetActive(false);
		m_ShortcutButton.gameObject.SetActive(false);
		m_AttackButton.gameObject.SetActive(false);
		m_AcademyButton.gameObject.SetActive(false);
		m_PropertyContent.SetActive(false);
		m_GMCommandButton.gameObject.SetActive(false);
		Singleton<GUIBuilding>.instance.gameObject.SetActive(false);

		m_PKAttackExitButton.gameObject.SetActive(true);
		m_PKAttackSidePanel.gameObject.SetActive(true);

		// The PK button stays disabled and masked until RefreshPKDefenseSidePanel receives a
		// rival.
		m_PKAttackSidePKButton.enabled = false;
		m_PKAttackSidePKButtonDisableMask.gameObject.SetActive(true);
	}
	
	public void ClosePKAttackMenu()
	{
		// Besides restoring the HUD, closing the attack menu also hides the defense side panel and
		// clears the PK countdown.
		m_PlayerDataPanel.SetActive(true);
		m_PVPScorePanel.SetActive(true);
		RefreshCombatProtectVisible();
		m_LeftMenu.SetActive(true);
		m_RightMenu.SetActive(true);
		m_BuildButton.gameObject.SetActive(true);
		m_ShortcutButton.gameObject.SetActive(true);
		m_AttackButton.gameObject.SetActive(true);
		m_AcademyButton.gameObject.SetActive(true);
		m_PropertyContent.SetActive(true);

		m_PKAttackExitButton.gameObject.SetActive(false);
		m_PKAttackSidePanel.gameObject.SetActive(false);
		m_PKDefenseSidePanel.gameObject.SetActive(false);
		ClosePKCountDownTimerMenu();
	}
	
	//防守側選單更新...
	public void RefreshPKDefenseSidePanel(JSONPG_StoC_GetPKRivalResult getPKRivalResult)
	{
		// Rebuilds the rival panel on each call. It enables the PK button, fills the name and
		// score, destroys the previous citizen objects, and clones m_PKDefenseSideCitizenRefObj
		// once per entry of DefenseSideCitizenData. The clones share the reference object's parent
		// and are spaced 92 apart on x; three citizens sit at ref x, +92 and +184.
		m_PKAttackSidePKButton.enabled = true;
		m_PKAttackSidePKButtonDisableMask.gameObject.SetActive(false);


		//目前順帶顯示PKDefenseSide版面
		m_PKDefenseSidePanel.SetActive(true);
		m_PKDefenseSideCitizenPanel.SetActive(true);
		
		m_PKDefenseSidePlayerNameText.text = getPKRivalResult.strRoleName;
		m_PKDefenseSidePKScoreText.text = getPKRivalResult.iPKScore.ToString();
		
		if(m_PKDefenseSideCitizenItems != null)
		{
			for(int i=0; i<m_PKDefenseSideCitizenItems.Count; i++)
			{
				Destroy(m_PKDefenseSideCitizenItems[i].itemObject);
			}
		}
		m_PKDefenseSideCitizenItems = new List<UIItemPKDefenseSideCitizen>();
		
		int posOffset = 0;
		foreach(KeyValuePair<int, S_PKDefCitizen> kv in Project2App.instance.pkManager.DefenseSideCitizenData)
		{
			UIItemPKDefenseSideCitizen uiItem = new UIItemPKDefenseSideCitizen();
			uiItem.itemObject = Instantiate(m_PKDefenseSideCitizenRefObj);
			uiItem.itemObject.SetActive(true);
			uiItem.itemObject.name = "DefenseSideCitizen" + kv.Value.citizenGUID; 
			uiItem.itemObject.transform.parent = m_PKDefenseSideCitizenRefObj.transform.parent;
			uiItem.itemObject.transform.localPosition = new Vector3(m_PKDefenseSideCitizenRefObj.transform.localPosition.x + posOffset*92,
				                                                    m_PKDefenseSideCitizenRefObj.transform.localPosition.y,
				                                                    m_PKDefenseSideCitizenRefObj.transform.localPosition.z);
			// Child lookups go by path, so the reference object must hold CitizenButton, with
			// ButtonGraphic, Portrait, GUIDText, StarIcon and LevelText beneath it.
			uiItem.citizenButton = uiItem.itemObject.transform.Find("CitizenButton").gameObject.GetComponent<tk2dUIItem>();
			uiItem.buttonBackground = uiItem.itemObject.transform.Find("CitizenButton/ButtonGraphic").gameObject.GetComponent<tk2dSprite>();
			uiItem.portrait = uiItem.itemObject.transform.Find("CitizenButton/Portrait").gameObject.GetComponent<tk2dSprite>();
			uiItem.guidText = uiItem.itemObject.transform.Find("CitizenButton/GUIDText").gameObject.GetComponent<TextMeshPro>();
			uiItem.starIcon = uiItem.itemObject.transform.Find("CitizenButton/StarIcon").gameObject.GetComponent<tk2dSprite>();
			uiItem.levelText = uiItem.itemObject.transform.Find("CitizenButton/LevelText").gameObject.GetComponent<TextMeshPro>();

			S_Citizen_Tmp citizenTemplete = GameDataDB.CitizenDB.GetData(kv.Value.tmpID);
			// A missing citizen template logs an error and ends the method there; the clones made
			// so far stay in place.
			if(citizenTemplete==null)
			{
				Debug.LogError("citizenTemplete == null!");
				return;
			}

			if(!uiItem.portrait.SetSprite(citizenTemplete.ResID))
			{
				Debug.LogWarning("Resources can't find! CitizenTempleteID: " + citizenTemplete.GUID + ", ResID: " + citizenTemplete.ResID); 
			} 
			// Frame and star sprite names are built from the template's StarLV; for example, 3
			// gives Frame1_Star3 and Icon_Star3.
			uiItem.buttonBackground.SetSprite("Frame1_Star" + citizenTemplete.StarLV);
			uiItem.starIcon.SetSprite("Icon_Star" + citizenTemplete.StarLV);
			uiItem.levelText.text = "<sub>Lv </sub>"+kv.Value.normalLV;
			m_PKDefenseSideCitizenItems.Add(uiItem);
			
			posOffset = posOffset + 1;
		}
		
		// The reference object is hidden after cloning, so that only the clones are visible.
		m_PKDefenseSideCitizenRefObj.SetActive(false);
	}
	
	//UI按鈕功能......
	private void OnPKDefenseExitButtonClick(tk2dUIItem clickedUIItem)
	{
		Project2App.instance.pkManager.ExitDefenseMode();
	}
	private void OnPKAttackExitButtonClick(tk2dUIItem clickedUIItem)
	{
		Project2App.instance.pkManager.ExitPK();
	}
	private void OnPKButtonClick(tk2dUIItem clickedUIItem)
	{
		Project2App.instance.pkManager.StartPK();
	}
	private void OnPKRefreshButtonClick(tk2dUIItem clickedUIItem)
	{
		Project2App.instance.pkManager.GetPKRival();
	}

	//PK結算相關開啟或關閉......
	public void OpenPKSummaryMenu()
	{


		m_PKDefenseSidePanel.SetActive(false);
		m_PKAttackExitButton.gameObject.SetActive(false);

		m_PKSummaryPanel.SetActive(true);

		// Picks the result sprite by PKResult; any other value leaves the previous sprite. The HUD
		// object is added to Project2App's translucent mask list, and ClosePKSummaryMenu removes
		// it, so the two calls must pair.
		switch(Project2App.instance.pkManager.PKResult)
		{
			case ENUM_PKResult.ENUM_PKResult_Win:
			{
				m_PKSummaryLoseWinPic.SetSprite("Pic_Win_Big_new"); 
				break;
			}
			case ENUM_PKResult.ENUM_PKResult_Lose:
			{
				m_PKSummaryLoseWinPic.SetSprite("Pic_Lose_Big_new"); 
				break;
			}
			case ENUM_PKResult.ENUM_PKResult_Draw:
			{
				m_PKSummaryLoseWinPic.SetSprite("Icon_Troops"); 
				break;
			}
		}
		     
		Project2App.instance.AddShowTranslucentMaskMenuList(this.gameObject);
	}
	
	public void ClosePKSummaryMenu()
	{
		m_PKSummaryPanel.SetActive(false);

		Project2App.instance.RemoveShowTranslucentMaskMenuList(this.gameObject);
	}
	
	private void OnPKAgainButtonClick(tk2dUIItem clickedUIItem)
	{
		// Each summary button acts through pkManager first and then closes the summary, which also
		// removes the translucent mask entry.
		Project2App.instance.pkManager.PKAgain();
		ClosePKSummaryMenu();
	}
	
	private void OnPKExitButtonClick(tk2dUIItem clickedUIItem)
	{
		Project2App.instance.pkManager.ExitPK();
		ClosePKSummaryMenu();
	}
	
	//PK倒數計時相關開啟或關閉......
	public void OpenPKCountDownTimerMenu()
	{
		m_PKCountDownTimerMenu.SetActive(true);

		// The text starts at a fixed 60 s; this method sets only that initial text.
		TimeSpan timeSpan = new TimeSpan(0, 0, 60);
		m_PKTimerText.text = WelriNia.TimeSpanToString(timeSpan);
	}
	
	public void ClosePKCountDownTimerMenu()
	{
		m_PKTimerText.text = "";
		m_PKCountDownTimerMenu.SetActive(false);
	}

	//指標......
	public void ShowRoadTutorial()
	{
		// Instantiates the tutorial prefab under the middle center anchor at z -400. It then
		// disables the road construction controls and dims the cancel button to 25% grey; the
		// build road button is disabled without a mask. EndRoadTutorial reverses each step and
		// destroys the instance.
		m_RoadTutorial = GameObject.Instantiate(Resources.Load("Prefabs/HUD/UserGuideUI/UserGuide_RoadToturial") as GameObject);
		m_RoadTutorial.SetActive(true);
		m_RoadTutorial.transform.parent = m_MiddleCenterAnchor.transform;
		m_RoadTutorial.transform.localPosition = new Vector3(0.0f, 0.0f, -400.0f);

		SwitchRCConfirmButton(false);

		m_RCBuildRoadButton.enabled = false;

		m_RCClearRoadButton.enabled = false;
		m_RCClearRoadButtonDisableMask.SetActive(true);

		m_RCClearAllRoadButton.enabled = false;
		m_RCClearAllRoadButtonDisableMask.SetActive(true);

		m_RCStorageAllButton.enabled = false;
		m_RCStorageAllButtonDisableMask.SetActive(true);

		m_RCCancelButton.enabled = false;
		m_RCCancelButtonGraphics.color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
	}

	public void EndRoadTutorial()
	{
		// Presses the unit editor OK on the map manager with no item and clears m_RoadEditingFlag
		// before the buttons come back; user guide 144 plays afterwards.
		Project2App.instance.mapManager.UnitEditorOKButtonPressed(null);
		Project2App.instance.mapManager.m_RoadEditingFlag = false;

		SwitchRCConfirmButton(true);

		m_RCBuildRoadButton.enabled = true;

		m_RCClearRoadButton.enabled = true;
		m_RCClearRoadButtonDisableMask.SetActive(false);
		
		m_RCClearAllRoadButton.enabled = true;
		m_RCClearAllRoadButtonDisableMask.SetActive(false);
		
		m_RCStorageAllButton.enabled = true;
		m_RCStorageAllButtonDisableMask.SetActive(false);
		
		m_RCCancelButton.enabled = true;
		m_RCCancelButtonGraphics.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		Singleton<GUIUserGuide>.instance.ShowUserGuide(144);

		Destroy(m_RoadTutorial);
	}

	// 間接通知......
	public void ShowCastleGuide(int castleGUID)
	{
		StartCoroutine(WaitTimeShowCastleGuide(castleGUID));
	}

	/// <summary>
	/// Plays the building-completed guide for castleGUID once no lock-input menu is open and road
	/// edit mode is off. Otherwise it waits one frame and starts a fresh coroutine to check again,
	/// so the check repeats every frame until it succeeds.
	/// </summary>
	private IEnumerator WaitTimeShowCastleGuide(int castleGUID)
	{
		if(!Project2App.instance.mapManager.IsLockInputMenuOpen() && !Project2App.instance.mapManager.RoadEditMode)
		{
			Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.BuildingCompleted, castleGUID);
		}
		else
		{
			yield return null;
			StartCoroutine(WaitTimeShowCastleGuide(castleGUID));
		}
	}

	private void OnVisitBarrackButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<GUIBarrack>.instance.OpenEXWithRoleData(Project2App.instance.m_VisitSystem.HostRoleData);
	}
	
	private void OnVisitBackButtonClick(tk2dUIItem clickedUIItem)
	{
		Project2App.instance.m_VisitSystem.EndVisit();
	}

	//防止點擊選單角色移動...
	public bool EatInput()
	{
		// Casts one ray from the mouse through the GUI camera. It returns true at the first
		// registered button whose BoxCollider the ray hits, and false when the list is empty or
		// nothing is hit.
		Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
		RaycastHit hit = new RaycastHit();

		for(int i = 0; i < m_EatInputUIItems.Count; i ++)
		{
			if(m_EatInputUIItems[i].GetComponent<BoxCollider>().Raycast(ray, out hit, Mathf.Infinity))
			{
				return true;
			}
		}

		return false;
	}

	//延遲結束拖移居民的效果
	public void InvokeEndDrag()
	{
		// Waits 0.1 s before EndDrag, which clears the map manager's drag flag and destroys the
		// dragged citizen object.
		Invoke("EndDrag", 0.1f);
	}
	private void EndDrag()
	{		
		Project2App.instance.mapManager.DragingBunkerCitizen = false;
		
		// 刪除拖拽的人
		Destroy(Project2App.instance.mapManager.dragedCitizen);
	}

	public void InvokeUpdatDragedCitizenDirection()
	{
		// After 0.05 s the dragged citizen plays the nWalk-BR animation; the object must still
		// exist then and carry a tk2dSpriteAnimator.
		Invoke("UpdatDragedCitizenDirection", 0.05f);
	}

	private void UpdatDragedCitizenDirection()
	{
		Project2App.instance.mapManager.dragedCitizen.GetComponent<tk2dSpriteAnimator>().Play("nWalk-BR");
	}

	public void InvokeUpdatNewGuardDirection()
	{
		// Same 0.05 s delay for the new guard. Its reference on the map manager is cleared after
		// the animation starts, so each call handles one guard.
		Invoke("UpdatNewGuardDirection", 0.05f);
	}

	private void UpdatNewGuardDirection()
	{
		Project2App.instance.mapManager.newGuardObject.GetComponent<tk2dSpriteAnimator>().Play("nWalk-BR");
		Project2App.instance.mapManager.newGuardObject = null;
	}
	
	//暫時禁用或啟用部分HUD
	public void DisableHUDForDeploy()
	{
		// Changes only the enabled flag of these buttons, so they stay visible. EnableHUDForDeploy
		// sets the same nine back to true, including the GM button, whose object can be inactive.
		m_BuildButton.enabled = false;
		m_ShortcutButton.enabled = false;
		m_GMCommandButton.enabled = false;
		m_AttackButton.enabled = false;
		m_AcademyButton.enabled = false;
		m_AdsButton.enabled = false;
		m_FreeGachaButton.enabled = false;
		m_SlotButton.enabled = false;
		m_GuideInfo.enabled = false;
	}
	public void EnableHUDForDeploy()
	{
		m_BuildButton.enabled = true;
		m_ShortcutButton.enabled = true;
		m_GMCommandButton.enabled = true;
		m_AttackButton.enabled = true;
		m_AcademyButton.enabled = true;
		m_AdsButton.enabled = true;
		m_FreeGachaButton.enabled = true;
		m_SlotButton.enabled = true;
		m_GuideInfo.enabled = true;
		Debug.Log("enableHUD");
	}

	//添加獲得的物資細節訊息
	public void AddPopMessage(ENUM_GiftType giftType, int giftID, int amount, int gachaCitizenGUID = -1)
	{
		// Each pop message is a fresh instance of the PopRewardMessage prefab loaded from
		// Resources; m_PopMsgManager receives it after its content is set.
		GameObject popRewardMessage = Instantiate(Resources.Load("Prefabs/HUD/Menu/PopRewardMessage")) as GameObject; 
		popRewardMessage.transform.GetComponent<PopRewardMessage>().SetMessage(giftType, giftID, amount, gachaCitizenGUID);
		
		m_PopMsgManager.AddMsgObject(popRewardMessage);

		ZalleNo.Log(MsgLv.ENUM_MainScene, "顯示Pop訊息 giftType = {0}, giftID = {1},amount = {2},gachaCitizenGUID = {3}", giftType.ToString(),giftID,amount,gachaCitizenGUID);
	}
	public void AddPopTextMessage(string message)
	{
		GameObject popRewardMessage = Instantiate(Resources.Load("Prefabs/HUD/Menu/PopRewardMessage")) as GameObject; 
		popRewardMessage.transform.GetComponent<PopRewardMessage>().SetTextMessage(message);
		
		m_PopMsgManager.AddMsgObject(popRewardMessage);
	}
	
	//根據接到儲存的database請求......
	public void EnableHUDMenu(bool on) {
		// Enables or disables the HUD buttons as a group, including the diamond add button inside
		// the property content; their visibility is unchanged.
		m_PlayerLevelButton.enabled = on;
		m_PropContScript.m_DiamondAddBtn.enabled = on;
		m_PrayAllButton.enabled = on;
		m_LeftMenuOpenButton.enabled = on;
		m_ChannelButton.enabled = on;
		m_RoadEditModeButton.enabled = on;
		m_ItemMallButton.enabled = on;
		m_RightMenuOpenButton.enabled = on;
		m_AchievementButton.enabled = on;
		m_MessageButton.enabled = on;
		m_OptionButton.enabled = on;
		m_LoginRewardButton.enabled = on;
		m_BuildButton.enabled = on;
		m_AttackButton.enabled = on;
		m_AcademyButton.enabled = on;
		m_AdsButton.enabled = on;
		m_FreeGachaButton.enabled = on;
		m_SlotButton.enabled = on;
		m_GoSummonTowerButton.enabled = on;
		m_GostrengthenButton.enabled = on;
		m_ShortcutButton.enabled = on;
	}

	/// <summary>
	/// Shows the player data panel with only level and exp visible: name and guild parts are
	/// hidden, and eight graphics fade from alpha 0 to 1 over 1.5 s. The fade-out is scheduled at
	/// 3.8 s, and any earlier pending fade-out is cancelled. The panel holds fully visible from 1.5
	/// s to 3.8 s, then fades out and closes at 5.3 s.
	/// </summary>
	public void FadeInPlayerDataPanel()
	{
		m_PlayerDataPanel.SetActive(true);

		m_PlayerNameText.gameObject.SetActive(false);
		m_PlayerGuildNameText.gameObject.SetActive(false);
		m_PlayerGuildFlag.m_Flag.gameObject.SetActive(false);
		m_PlayerGuildFlag.m_FlagIcon.gameObject.SetActive(false);
		m_PlayerGuildFlag.m_FlagFrame.gameObject.SetActive(false);
		m_PlayerExpPanel.SetActive(true);
		
		m_UpperLeftCornerPic.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		DG.Tweening.DOTween.To(()=> m_UpperLeftCornerPic.color, x=> m_UpperLeftCornerPic.color = x, new Color(1.0f, 1.0f, 1.0f, 1.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);
		
		m_PlayerBuildLevelBackground.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		DG.Tweening.DOTween.To(()=> m_PlayerBuildLevelBackground.color, x=> m_PlayerBuildLevelBackground.color = x, new Color(1.0f, 1.0f, 1.0f, 1.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);
		
		m_PlayerBuildExpBackground.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		DG.Tweening.DOTween.To(()=> m_PlayerBuildExpBackground.color, x=> m_PlayerBuildExpBackground.color = x, new Color(1.0f, 1.0f, 1.0f, 1.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);
		
		m_BuildExpProgressBarBackground.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		DG.Tweening.DOTween.To(()=> m_BuildExpProgressBarBackground.color, x=> m_BuildExpProgressBarBackground.color = x, new Color(1.0f, 1.0f, 1.0f, 1.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);
		
		m_BuildExpProgressBarHighlight.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		DG.Tweening.DOTween.To(()=> m_BuildExpProgressBarHighlight.color, x=> m_BuildExpProgressBarHighlight.color = x, new Color(1.0f, 1.0f, 1.0f, 1.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);
		
		m_PlayerLevelText.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		DG.Tweening.DOTween.To(()=> m_PlayerLevelText.color, x=> m_PlayerLevelText.color = x, new Color(1.0f, 1.0f, 1.0f, 1.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);
		
		m_PlayerExpText.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		DG.Tweening.DOTween.To(()=> m_PlayerExpText.color, x=> m_PlayerExpText.color = x, new Color(1.0f, 1.0f, 1.0f, 1.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);
		
		m_PlayerExpCaption.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		DG.Tweening.DOTween.To(()=> m_PlayerExpCaption.color, x=> m_PlayerExpCaption.color = x, new Color(1.0f, 1.0f, 1.0f, 1.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);

		CancelInvoke("FadeOutPlayerDataPanel");
		Invoke("FadeOutPlayerDataPanel", 3.8f);
	}
	
	/// <summary>
	/// Fades the same eight graphics from 1 to 0 over 1.5 s and schedules the completion at 1.5 s,
	/// when the fade has ended.
	/// </summary>
	public void FadeOutPlayerDataPanel()
	{
		m_UpperLeftCornerPic.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		DG.Tweening.DOTween.To(()=> m_UpperLeftCornerPic.color, x=> m_UpperLeftCornerPic.color = x, new Color(1.0f, 1.0f, 1.0f, 0.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);
		
		m_PlayerBuildLevelBackground.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		DG.Tweening.DOTween.To(()=> m_PlayerBuildLevelBackground.color, x=> m_PlayerBuildLevelBackground.color = x, new Color(1.0f, 1.0f, 1.0f, 0.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);
		
		m_PlayerBuildExpBackground.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		DG.Tweening.DOTween.To(()=> m_PlayerBuildExpBackground.color, x=> m_PlayerBuildExpBackground.color = x, new Color(1.0f, 1.0f, 1.0f, 0.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);
		
		m_BuildExpProgressBarBackground.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		DG.Tweening.DOTween.To(()=> m_BuildExpProgressBarBackground.color, x=> m_BuildExpProgressBarBackground.color = x, new Color(1.0f, 1.0f, 1.0f, 0.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);
		
		m_BuildExpProgressBarHighlight.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		DG.Tweening.DOTween.To(()=> m_BuildExpProgressBarHighlight.color, x=> m_BuildExpProgressBarHighlight.color = x, new Color(1.0f, 1.0f, 1.0f, 0.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);
		
		m_PlayerLevelText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		DG.Tweening.DOTween.To(()=> m_PlayerLevelText.color, x=> m_PlayerLevelText.color = x, new Color(1.0f, 1.0f, 1.0f, 0.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);
		
		m_PlayerExpText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		DG.Tweening.DOTween.To(()=> m_PlayerExpText.color, x=> m_PlayerExpText.color = x, new Color(1.0f, 1.0f, 1.0f, 0.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);
		
		m_PlayerExpCaption.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		DG.Tweening.DOTween.To(()=> m_PlayerExpCaption.color, x=> m_PlayerExpCaption.color = x, new Color(1.0f, 1.0f, 1.0f, 0.0f), 1.5f).SetEase(DG.Tweening.Ease.Linear);

		CancelInvoke("OnPlayerDataPanelFadeOutComplete");
		Invoke("OnPlayerDataPanelFadeOutComplete", 1.5f);
	}
	
	/// <summary>
	/// Cancels both pending timers, hides the panel and restores its normal state. The name is
	/// shown, the guild parts only when guildDBID is non-zero, and the exp panel is hidden. Every
	/// faded colour is reset to opaque, so the next showing does not start invisible.
	/// </summary>
	public void OnPlayerDataPanelFadeOutComplete()
	{
		CancelInvoke("FadeOutPlayerDataPanel");
		CancelInvoke("OnPlayerDataPanelFadeOutComplete");

		m_PlayerDataPanel.SetActive(false);

		m_PlayerNameText.gameObject.SetActive(true);
		if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID != 0){
			m_PlayerGuildNameText.gameObject.SetActive(true);
			m_PlayerGuildFlag.m_Flag.gameObject.SetActive(true);
			m_PlayerGuildFlag.m_FlagIcon.gameObject.SetActive(true);
			m_PlayerGuildFlag.m_FlagFrame.gameObject.SetActive(true);
		}
		m_PlayerExpPanel.SetActive(false);
		
		m_UpperLeftCornerPic.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		m_PlayerBuildLevelBackground.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		m_PlayerBuildExpBackground.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		m_BuildExpProgressBarBackground.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		m_BuildExpProgressBarHighlight.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		m_PlayerLevelText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		m_PlayerExpText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		m_PlayerExpCaption.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}

	public void UpdateNonEnforceIcon()
	{
		// Both notify icons are cleared first, then one is chosen: the attack button's when PVP is
		// usable, the academy button's otherwise. It is lit when guide 56 has been played and
		// WelriNia.CheckPVEHaveScore(0, 5) is false, and it is finally passed to
		// SetShowPromptByPvpExp.
		m_AttackButton.transform.Find("NotifyIcon").gameObject.SetActive(false);
		m_AcademyButton.transform.Find("NotifyIcon").gameObject.SetActive(false);
		GameObject checkNonEnforceIcon;
		if(Singleton<GUIPVE>.instance.CheckCanUsePVP(false))
		{
			checkNonEnforceIcon = m_AttackButton.transform.Find("NotifyIcon").gameObject;
		}
		else
		{
			checkNonEnforceIcon = m_AcademyButton.transform.Find("NotifyIcon").gameObject;
		}
		
		if(Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(56))
		{
			if(!WelriNia.CheckPVEHaveScore(0, 5))
			{
				checkNonEnforceIcon.SetActive(true);
			}
			else
			{
				checkNonEnforceIcon.SetActive(false);
			}
		}
		else
		{
			checkNonEnforceIcon.SetActive(false);
		}
		
		Project2App.instance.roleSystem.SetShowPromptByPvpExp(checkNonEnforceIcon);
	}

	private void SetButtonText(tk2dUIItem button, int strID){
		// When the caption has no TextMesh, GetComponent gives null and the TextMeshPro branch is
		// taken. The Caption child itself must exist under ButtonGraphic in either case.
		TextMesh text = button.transform.Find("ButtonGraphic/Caption").GetComponent<TextMesh>();

		if(text != null){
			text.text = GameDataDB.StrID(strID);
		}
		else{
			button.transform.Find("ButtonGraphic/Caption").GetComponent<TextMeshPro>().text = GameDataDB.StrID(strID);
		}
	}
}
