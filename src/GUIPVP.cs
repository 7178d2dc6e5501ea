/*
 * Drives the player-versus-player rival menu: it draws one animated ball slot per rival, opens an
 * attack confirmation box next to a clicked ball, and turns the box's buttons into combat
 * requests, gold-purchase prompts or refresh requests. Start wires every button and starts
 * repeating timers, and Open refreshes the counters and decides whether to play the all-clear
 * effect, ask for a new rival list or rebuild the slots from the role data. Slots are created by
 * CreateAllSlot and CreateSlot and animated in and out by the static EnterSlot, SlotMoveToYoyo,
 * ExitSlot and DestroySlot tween chain. A rival clicked in a slot is stored in m_NowPvpRivalData,
 * which the confirm, preview and buy-gold handlers all read. m_RefershingRivalList blocks repeated
 * refresh requests until ResetRefreshingFlag clears it, and the static m_LastPvpGUID records that
 * a fight was requested, so the next Open can detect that every rival has been cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using TMPro;
using UnityEngine;
using Robot;

[Prefab("Prefabs/HUD/Menu/PVPMenu")]
public class GUIPVP : Singleton<GUIPVP>
{
	/// <summary>
	/// One slot layout: a list of reference sprites whose local positions are copied, by creation
	/// order, onto the rival slots.
	/// </summary>
	[Serializable]
	public class S_RefPosContent
	{
		/// <summary>
		/// CreateSlot indexes this list with the current slot count, so a layout needs at least as
		/// many entries as there are rivals.
		/// </summary>
		public List<tk2dSprite> m_RefPosList = new List<tk2dSprite>();
	}

	/// <summary>
	/// Filled in Awake with the consecutive "Button_PVP_BallNN" sprite names that exist in the
	/// PVP/PVE button's sprite collection.
	/// </summary>
	private List<string> m_RefBallNameList = new List<string>();

	/// <summary>
	/// The available layouts; the saved PVE_PlanType value picks one of them as an index.
	/// </summary>
	public List<S_RefPosContent> m_RefTypeList = new List<S_RefPosContent>();

	/// <summary>
	/// Shooting-star objects, one of which PlayShootingStar restarts at random every five seconds.
	/// </summary>
	public GameObject[] m_ShootingStar = new GameObject[1];

	/// <summary>
	/// Slots currently shown, in the order they were created; HideAllBallSlotArrow and
	/// OnSlotButtonClick use positions in this list.
	/// </summary>
	private List<cUI_PVPBallSlot> m_SlotList = new List<cUI_PVPBallSlot>();

	/// <summary>
	/// When set before Open, the event menu opens along with this menu once, if an event is
	/// available; Open clears it again.
	/// </summary>
	public static bool m_OpenEventMenu = false;

	/// <summary>
	/// Rival picked by the last slot click; the attack, preview and buy-gold handlers all act on
	/// it.
	/// </summary>
	private S_PvpRivalData m_NowPvpRivalData;

	/// <summary>
	/// Passed to EnterSlot so that slots still animate in when the menu was opened from the PVE
	/// switch.
	/// </summary>
	private bool m_OpenByPVE;

	/// <summary>
	/// True from the moment a rival-list refresh is requested until ResetRefreshingFlag runs, so
	/// AutoRefreshPvpRivalList does not send the request twice.
	/// </summary>
	private bool m_RefershingRivalList;

	public tk2dUIItem m_CloseButton;

	public GameObject m_InputMaskCollider;

	public tk2dSlicedSprite m_BGSprite;

	public tk2dSpriteFromTexture m_BG;

	public tk2dSpriteFromTexture m_BGStar;

	public tk2dSlicedSprite m_Title1Sprite;

	public tk2dCameraAnchor m_CameraAnchorUpperLeft;

	public TextMesh m_NameText;

	public tk2dUIItem m_PVPPointUIItem;

	public TextMeshPro m_PVPPointText;

	public cUI_PvpExpIcon m_PvpPointIcon;

	public GUITipSprite m_tipScript;

	public tk2dUIItem m_CombatProtect;

	public TextMeshPro m_CombatProtectTimeText;

	public tk2dCameraAnchor m_CameraAnchorUpperRight;

	public GameObject m_PropertyContent;

	private GUIPropertyContent m_PropContScript;

	public tk2dUIItem m_PrayAllButton;

	public tk2dUIItem m_ActivityButton;

	public TextMeshPro m_ActivityText;

	public tk2dSprite m_ActivityIcon;

	public TextMeshPro m_ActivityRemainTime;

	public tk2dUIItem m_PVPPVEButton;

	public tk2dSprite m_PVPPVESprite;

	public TextMeshPro m_PVPPVEText;

	public tk2dCameraAnchor m_CameraAnchorLowerLeft;

	public tk2dUIItem m_FreeRefreshButton;

	public TextMeshPro m_FreeRefreshTimes;

	public TextMesh m_FreeRefreshText;

	public tk2dSlicedSprite m_TimeSprite;

	public tk2dSprite m_FreeRefreshDisableSprite;

	public GameObject m_GemRefreshContent;

	public tk2dUIItem m_GemRefreshButton;

	public TextMeshPro m_GemRefreshNeedText;

	public TextMesh m_GemRefreshText;

	public TextMesh m_FreeRefreshLeftTimeText;

	public tk2dCameraAnchor m_CameraAnchorMiddleCenter;

	/// <summary>
	/// Its offset and size give the area, in the box's local space, that AdjustAttackConfirmBoxPos
	/// keeps the confirm box inside.
	/// </summary>
	public BoxCollider2D m_AppearRange;

	public GameObject m_AttackConfirmBox;

	public tk2dUIItem m_BoxCloseButton;

	public tk2dUIItem m_BoxOKButton;

	public tk2dSlicedSprite m_BoxOKDisableSprite;

	public TextMesh m_AttackText;

	public TextMeshPro m_AttackNeedGoldText;

	public tk2dUIItem m_BoxPreviewButton;

	public tk2dSlicedSprite m_BoxPreviewDisableSprite;

	public TextMesh m_PreviewText;

	public cUI_PvpExpIcon m_PlayerPVPIcon;

	public TextMeshPro m_PlayerPVPPointText;

	public TextMeshPro m_PlayerBuildLevelText;

	public PlayerSimpleInfo m_playerSimpleInfo;

	public TextMesh m_PlayerNameText;

	public GuildFlag m_GuildFlag;

	public TextMesh m_GuildName;

	public TextMeshPro m_PlayerGoldNumberText;

	public tk2dUIProgressBar m_PlayerGoldProgressBar;

	public TextMeshPro m_PlayerSPNumberText;

	public tk2dUIProgressBar m_PlayerSPProgressBar;

	/// <summary>
	/// Template slot item, kept inactive; clones are named with its name plus the rival's role id
	/// so that click handlers can read the id back.
	/// </summary>
	public tk2dUIItem m_SlotRefObj;

	/// <summary>
	/// Shown while the all-clear effect plays; while its collider is active, UpdateRefreshButton
	/// does not start an automatic refresh.
	/// </summary>
	public GameObject m_AllClearEffect;

	public tk2dUIItem m_AllClearCollider;

	public tk2dSprite m_DiamondRefreshHint;

	public TextMesh m_DiamondRefreshHintText;

	public tk2dCameraAnchor m_CameraAnchorLowerRight;

	public TextMesh m_IncreaseScoreHint;

	public GameObject m_LoseGamePrompt;

	/// <summary>
	/// Set when the menu is left through the PVP/PVE switch button.
	/// </summary>
	private bool m_CloseBySwitch;

	/// <summary>
	/// Static, so it survives a closed menu: holds the rival id of the last fight requested, or -1,
	/// and Open uses it to decide whether to play the all-clear effect.
	/// </summary>
	private static int m_LastPvpGUID = -1;

	/// <summary>
	/// Static flag recording that the diamond-refresh hint has already faded in, so later opens
	/// show it without fading again.
	/// </summary>
	private static bool m_ShowDiamondRefreshHint = false;

	protected virtual void Awake()
	{
		// The lose-game prompt's background is forced to white and the prompt starts hidden.
		m_LoseGamePrompt.transform.Find("Bg").GetComponent<tk2dSlicedSprite>().color = Color.white;
		// Collects at most seven names, stopping at the first one the collection lacks; for
		// example i = 0 gives "Button_PVP_Ball01" through PadLeft.
		for (int i = 0; i < 7; i++)
		{
			string ballName = $"Button_PVP_Ball{(i + 1).ToString().PadLeft(2, '0')}";
			if (m_PVPPVESprite.Collection.GetSpriteIdByName(ballName, -1) == -1)
			{
				break;
			}
			m_RefBallNameList.Add(ballName);
		}
		m_PropContScript = m_PropertyContent.GetComponent<GUIPropertyContent>();
		m_LoseGamePrompt.SetActive(false);
	}

	/// <summary>
	/// Binds every camera anchor to the GUI camera, sets static texts, subscribes the click
	/// handlers, sizes full-screen elements to the UI screen size and starts the repeating timers.
	/// </summary>
	private void Start()
	{
		InitPos();
		Camera gUICamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
		m_CameraAnchorUpperLeft.AnchorCamera = gUICamera;
		m_NameText.text = GameDataDB.StrID(4107);
		UpdatePVPScoreNumber(Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp);
		m_CombatProtectTimeText.text = "0";
		m_CameraAnchorUpperRight.AnchorCamera = gUICamera;
		m_CloseButton.OnClickUIItem += OnCloseButtonClick;
		m_ActivityButton.OnClickUIItem += OnActivityButtonClick;
		m_PVPPVEButton.OnClickUIItem += OnPVPPVEButtonClick;
		m_PVPPVEText.text = GameDataDB.StrID(4108);
		m_ActivityText.text = GameDataDB.StrID(4113);
		m_CameraAnchorLowerLeft.AnchorCamera = gUICamera;
		m_FreeRefreshButton.OnClickUIItem += OnFreeRefreshButtonClick;
		m_GemRefreshButton.OnClickUIItem += OnGemRefreshButtonClick;
		m_GemRefreshText.text = GameDataDB.StrID(2003);
		m_FreeRefreshText.text = string.Format(GameDataDB.StrID(2012));
		m_CameraAnchorMiddleCenter.AnchorCamera = gUICamera;
		m_AttackText.text = GameDataDB.StrID(2001);
		m_PreviewText.text = GameDataDB.StrID(2009);
		m_BoxCloseButton.OnClickUIItem += OnAttackConfirmBoxCloseButtonClick;
		m_BoxOKButton.OnClickUIItem += OnAttackConfirmBoxOKButtonClick;
		m_BoxPreviewButton.OnClickUIItem += OnAttackConfirmBoxPreviewButtonClick;
		// Both colliders are stretched to the full UI screen so that a click anywhere can be
		// tested against them: the input mask in Update to hide the tip, the all-clear collider to
		// swallow input during the effect.
		m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
		m_AllClearCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
		// The two background textures load as coroutines; the callbacks below build the sprites
		// whenever loading finishes, so the backgrounds may appear after the first frame.
		StartCoroutine(Project2App.instance.m_TextureManager.PreLoadTexture("S_SpaceBackground", SetSpaceBackgroundTexture));
		StartCoroutine(Project2App.instance.m_TextureManager.PreLoadTexture("S_SpaceBackgroundConstellation", SetSpaceBackgroundStarTexture));
		m_BGSprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
		m_Title1Sprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.8f, m_Title1Sprite.dimensions.y);
		m_AttackConfirmBox.SetActive(false);
		m_SlotRefObj.gameObject.SetActive(false);
		m_PVPPointUIItem.OnClickUIItem += OnPVPPointClick;
		m_PrayAllButton.OnClickUIItem += OnUpdatePrayAllButtonClick;
		m_DiamondRefreshHintText.text = GameDataDB.StrID(4117);
		// Event status is refreshed every second from the start; shooting stars play every five
		// seconds.
		InvokeRepeating("UpdateEventStatus", 0f, 1f);
		InvokeRepeating("PlayShootingStar", 0f, 5f);
		m_CameraAnchorLowerRight.AnchorCamera = gUICamera;
		m_IncreaseScoreHint.text = GameDataDB.StrID(4118);
		m_IncreaseScoreHint.GetComponent<MitOutlineText>().UpdateFont();
	}

	private void SetSpaceBackgroundTexture(Texture texture)
	{
		// Builds the background sprite from the loaded texture at one pixel per meter, centered.
		m_BG.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
	}

	private void SetSpaceBackgroundStarTexture(Texture texture)
	{
		m_BGStar.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
	}

	/// <summary>
	/// Handles clicks that should dismiss the attack confirm box or the tip.
	/// </summary>
	private void Update()
	{
		if (m_AttackConfirmBox.activeInHierarchy)
		{
			// While one of these other dialogs is open it owns the click, so the confirm box is
			// left alone.
			if (Singleton<GUIItemMallConfirmBox>.instance.gameObject.activeInHierarchy || Singleton<GUIOKCancelBox>.instance.gameObject.activeInHierarchy || Singleton<GUIUserGuide>.instance.gameObject.activeInHierarchy)
			{
				return;
			}
			if (Input.GetKeyDown(KeyCode.Mouse0))
			{
				RaycastHit hitInfo;
				// A click on the confirm box itself keeps it open.
				bool hitBox = m_AttackConfirmBox.GetComponent<BoxCollider>().Raycast(Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out hitInfo, float.PositiveInfinity);
				bool shouldClose = true;
				if (hitBox)
				{
					shouldClose = false;
				}
				tk2dUIItem hitItem = GUIExchangeInfo.RaycastForUIItem();
				// A click on any ball slot (its parent's name starts with the template name) also
				// keeps it open, because OnSlotButtonClick moves and refills the box instead.
				if (hitItem != null && hitItem.transform.parent.name.IndexOf(m_SlotRefObj.name) >= 0)
				{
					shouldClose = false;
				}
				if (shouldClose)
				{
					CloseAttackConfirmBox();
				}
			}
		}
		// While a tip is showing, any click that lands on the full-screen input mask hides it.
		if (m_tipScript.GetShow() && Input.GetKeyDown(KeyCode.Mouse0))
		{
			RaycastHit hitInfo;
			if (m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out hitInfo, float.PositiveInfinity))
			{
				m_tipScript.SetHide();
			}
		}
	}

	/// <summary>
	/// Records whether the menu is opened from the PVE switch before running the normal Open.
	/// </summary>
	public void CustomOpen(bool bOpenByPVE)
	{
		m_OpenByPVE = bOpenByPVE;
		Open();
	}

	/// <summary>
	/// Opens the menu: music, mask and input lock registration, then either the all-clear effect or
	/// the slots, then counters, timers, saved last-opened mode and optional guides.
	/// </summary>
	public override void Open()
	{
		Project2App.instance.PlayBGMusicByGUID(10020, -1f);
		Project2App.instance.AddShowTranslucentMaskMenuList(base.gameObject);
		Project2App.instance.mapManager.AddLockInputMenuList(base.gameObject);
		// A fight was requested earlier and now no rival remains attackable, so the all-clear
		// effect plays first and the slots are built when it ends, 3.15 seconds later.
		if (m_LastPvpGUID != -1 && CheckPVPIsEmpty())
		{
			m_LastPvpGUID = -1;
			m_AllClearCollider.gameObject.SetActive(true);
			m_AllClearEffect.gameObject.SetActive(true);
			Invoke("SwordFlyInSoundEffect", 0.1f);
			Invoke("AllClearWordStopSoundEffect", 0.4f);
			Invoke("AllClearEffectEnd", 3.15f);
		}
		else if (!AutoRefreshPvpRivalList())
		{
			CreateAllSlot(bOpen: true);
		}
		UpdateRefreshButton();
		UpdatePropertyValue();
		UpdatePVPScoreNumber(Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp);
		RefreshCombatProtectVisible();
		// The protection countdown starts at once (0.0001 s) and ticks every second; the
		// IsInvoking check avoids a second copy on repeated opens.
		if (!IsInvoking("UpdateCombatProtectTime"))
		{
			InvokeRepeating("UpdateCombatProtectTime", 0.0001f, 1f);
		}
		Project2App.GetGameSystemData().SetLastOpenPVPPVE(ENUM_PVPPVEType.PVP);
		Project2App.instance.m_GameDataManager.SaveData();
		Singleton<GUIMessageUnderBar>.instance.isEnable = true;
		base.Open();
		// The flag is consumed even when no event is available.
		if (m_OpenEventMenu)
		{
			m_OpenEventMenu = false;
			if (WelriNia.CheckIfEventAvailable())
			{
				OpenEventMenu();
			}
		}
		UpdateEventStatus();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
		Project2App.instance.m_TalkingDataManager.OnEvent("EnterPvpMenu", dictionary);
		// The guide with id 1100 is shown only from castle level 3 onward and only until guide 39
		// is recorded as played.
		if (Project2App.instance.roleSystem.GetRoleData().GetCastleLv() >= 3 && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(39))
		{
			Singleton<GUIUserGuide>.instance.ShowUserGuide(1100);
		}
		UpdatePrayAllButton();
		ShowDiamondRefreshHint();
	}

	private void SwordFlyInSoundEffect()
	{
		Project2App.PlaySoundEffectOneShotByGUID(20012);
	}

	private void AllClearWordStopSoundEffect()
	{
		Project2App.PlaySoundEffectOneShotByGUID(20101);
	}

	/// <summary>
	/// Ends the all-clear effect and then does what Open would have done: refresh an empty list or
	/// draw the slots.
	/// </summary>
	private void AllClearEffectEnd()
	{
		m_AllClearCollider.gameObject.SetActive(false);
		m_AllClearEffect.gameObject.SetActive(false);
		if (!AutoRefreshPvpRivalList())
		{
			CreateAllSlot(bOpen: true);
		}
	}

	/// <summary>
	/// Switching the object off and on again makes Unity call its OnEnable again, restarting
	/// whatever it plays on enable.
	/// </summary>
	private void PlayShootingStar()
	{
		int starIndex = UnityEngine.Random.Range(0, m_ShootingStar.Length);
		m_ShootingStar[starIndex].SetActive(value: false);
		m_ShootingStar[starIndex].SetActive(value: true);
	}

	/// <summary>
	/// Undoes what Open set up: re-enables the close button that CloseEX disabled, closes the
	/// confirm box, hides arrows, stops the yoyo tween and the one-second timers, and removes the
	/// menu from the mask and input-lock lists.
	/// </summary>
	public override void Close()
	{
		base.Close();
		m_CloseButton.enabled = true;
		CloseAttackConfirmBox();
		HideAllBallSlotArrow(-1);
		// Matches the id SlotMoveToYoyo builds from CreateSlot's idName: gameObject.name +
		// "EnterSlot" + "SlotMoveToYoyo".
		HOTween.Kill(base.gameObject.name + "EnterSlotSlotMoveToYoyo");
		if (IsInvoking("UpdateCombatProtectTime"))
		{
			CancelInvoke("UpdateCombatProtectTime");
		}
		if (IsInvoking("UpdateRefreshButton"))
		{
			CancelInvoke("UpdateRefreshButton");
		}
		Project2App.instance.RemoveShowTranslucentMaskMenuList(base.gameObject);
		Project2App.instance.mapManager.RemoveLockInputMenuList(base.gameObject);
		// Main background music comes back only if the PVE menu is not taking over and the game is
		// in MainState.
		if (!Singleton<GUIPVE>.instance.gameObject.activeInHierarchy && Project2App.instance.GetCurrentGameState().name == "MainState")
		{
			Project2App.instance.PlayBGMusicByGUID(10010, -1f);
		}
	}

	public override void CloseEX()
	{
		base.CloseEX();
		m_CloseButton.enabled = false;
	}

	/// <summary>
	/// Runs every second: shows the longest remaining event time, or hides it and greys the
	/// activity icon when no event time is returned.
	/// </summary>
	private void UpdateEventStatus()
	{
		string t = "";
		if (WelriNia.GetLongestEventRemainTime(ref t))
		{
			m_ActivityRemainTime.gameObject.SetActive(value: true);
			m_ActivityRemainTime.text = t;
			m_ActivityIcon.color = Color.white;
		}
		else
		{
			m_ActivityRemainTime.gameObject.SetActive(value: false);
			m_ActivityIcon.color = WelriNia.ConvertRGBToColor(95, 90, 85);
		}
	}

	/// <summary>
	/// Time until the next free refresh: the stored cooldown end minus the corrected server time,
	/// never below zero.
	/// </summary>
	public TimeSpan GetFreeRefreshRemainTime()
	{
		TimeSpan result = default(TimeSpan);
		// Local UTC plus the app's CorrectionTime gives the time used as server time.
		DateTime serverNow = DateTime.UtcNow + Project2App.instance.CorrectionTime;
		result = Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpRivalListCD - serverNow;
		if (result <= default(TimeSpan))
		{
			result = default(TimeSpan);
		}
		return result;
	}

	/// <summary>
	/// Switches between three displays, driven by refreshRivalListCount out of 3, and re-calls
	/// itself every second until the count is back to 3.
	/// </summary>
	public void UpdateRefreshButton()
	{
		TimeSpan freeRefreshRemainTime = GetFreeRefreshRemainTime();
		int refreshRivalListCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.refreshRivalListCount;
		// Full count (3 of 3): free button enabled, no countdown, no self-rescheduling.
		if (refreshRivalListCount == 3)
		{
			m_FreeRefreshButton.gameObject.SetActive(value: true);
			m_FreeRefreshButton.enabled = true;
			m_FreeRefreshDisableSprite.gameObject.SetActive(value: false);
			m_GemRefreshContent.SetActive(value: false);
			m_FreeRefreshTimes.text = string.Format(GameDataDB.StrID(2013), refreshRivalListCount, 3);
			m_TimeSprite.gameObject.SetActive(value: false);
		}
		else if (refreshRivalListCount == 0 && Project2App.instance.roleSystem.GetRoleData().baseRoleData.refreshRivalListCount_IM < 10)
		{
			// Invoke is one-shot, so this re-arms the one-second poll on every pass; the
			// IsInvoking check keeps a single pending call.
			if (!IsInvoking("UpdateRefreshButton"))
			{
				Invoke("UpdateRefreshButton", 1f);
			}
			m_FreeRefreshButton.gameObject.SetActive(value: false);
			m_GemRefreshContent.SetActive(value: true);
			S_ItemMall_Tmp data = GameDataDB.ItemMallDB.GetData(GameDefine.ITEMMALL_INSTANTLY_PVP_REFRESHLIST);
			// Without this item-mall entry the price cannot be shown, and returning here also
			// skips the automatic refresh below.
			if (data == null)
			{
				return;
			}
			int num = Project2App.instance.roleSystem.GetRoleData().CalIMPrice_RefreshPvpRivalList(data);
			m_GemRefreshNeedText.text = $"{num:N0}";
			m_FreeRefreshLeftTimeText.text = string.Format(GameDataDB.StrID(2004), WelriNia.TimeSpanToString(freeRefreshRemainTime));
			m_TimeSprite.gameObject.SetActive(value: true);
		}
		else
		{
			if (!IsInvoking("UpdateRefreshButton"))
			{
				Invoke("UpdateRefreshButton", 1f);
			}
			m_FreeRefreshButton.gameObject.SetActive(value: true);
			m_GemRefreshContent.SetActive(value: false);
			m_FreeRefreshTimes.text = string.Format(GameDataDB.StrID(2013), refreshRivalListCount, 3);
			m_FreeRefreshLeftTimeText.text = string.Format(GameDataDB.StrID(2004), WelriNia.TimeSpanToString(freeRefreshRemainTime));
			m_TimeSprite.gameObject.SetActive(value: true);
			if (refreshRivalListCount <= 0)
			{
				m_FreeRefreshButton.enabled = false;
				m_FreeRefreshDisableSprite.gameObject.SetActive(value: true);
			}
			else
			{
				m_FreeRefreshButton.enabled = true;
				m_FreeRefreshDisableSprite.gameObject.SetActive(value: false);
			}
		}
		// No automatic refresh while the all-clear effect is running; AllClearEffectEnd does that
		// itself.
		if (!m_AllClearCollider.gameObject.activeSelf)
		{
			AutoRefreshPvpRivalList();
		}
	}

	/// <summary>
	/// True when no rival entry has a role id of zero or more, a non-empty name and a non-zero
	/// level, including when the dictionary is empty.
	/// </summary>
	public bool CheckIsFirstTime()
	{
		bool result = true;
		foreach (KeyValuePair<int, S_PvpRivalData> pvpRivalDatum in Project2App.instance.roleSystem.GetRoleData().pvpRivalData)
		{
			if (pvpRivalDatum.Value.rivalRoleDBID >= 0 && pvpRivalDatum.Value.roleName != "" && pvpRivalDatum.Value.gameLv != 0)
			{
				result = false;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Like CheckIsFirstTime but also treats entries with attackTimes == -1 as gone; true means
	/// there is nothing left to attack.
	/// </summary>
	public bool CheckPVPIsEmpty()
	{
		bool result = true;
		foreach (KeyValuePair<int, S_PvpRivalData> pvpRivalDatum in Project2App.instance.roleSystem.GetRoleData().pvpRivalData)
		{
			if (pvpRivalDatum.Value.rivalRoleDBID >= 0 && pvpRivalDatum.Value.roleName != "" && pvpRivalDatum.Value.gameLv != 0 && pvpRivalDatum.Value.attackTimes != -1)
			{
				result = false;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Requests a new list when the current one is empty or was never filled, provided no request
	/// is pending and a free refresh remains.
	/// </summary>
	public bool AutoRefreshPvpRivalList()
	{
		bool needsRefresh = CheckIsFirstTime() || CheckPVPIsEmpty();
		if (needsRefresh && !m_RefershingRivalList && Project2App.instance.roleSystem.GetRoleData().baseRoleData.refreshRivalListCount > 0)
		{
			JsonSlot_Combat.RefreshPvpRivalList();
			m_RefershingRivalList = true;
			// A new list is coming, so the diamond-refresh hint may fade in again later.
			m_ShowDiamondRefreshHint = false;
		}
		// Returns whether a refresh was needed, not whether one was sent; callers draw the slots
		// only on false.
		return needsRefresh;
	}

	/// <summary>
	/// Fills the confirm box from one rival; a null rival leaves the box as it is.
	/// </summary>
	public void SetAttackConfirmBoxData(S_PvpRivalData pvpRivalData)
	{
		if (pvpRivalData == null)
		{
			return;
		}
		m_AttackNeedGoldText.text = $"{CombatManager.CalPrepareCombatFee(false):N0}";
		VertexGradient colorGradient = m_AttackNeedGoldText.colorGradient;
		// Red gradient when the player's gold is below the combat fee, grey-white otherwise; both
		// gradients are fully opaque.
		if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < CombatManager.CalPrepareCombatFee(false))
		{
			colorGradient.topLeft = new Color32(254, 61, 29, byte.MaxValue);
			colorGradient.topRight = new Color32(254, 61, 29, byte.MaxValue);
			colorGradient.bottomLeft = new Color32(208, 25, 5, byte.MaxValue);
			colorGradient.bottomRight = new Color32(208, 25, 5, byte.MaxValue);
			m_AttackNeedGoldText.colorGradient = colorGradient;
		}
		else
		{
			colorGradient.topLeft = new Color32(234, 234, 234, byte.MaxValue);
			colorGradient.topRight = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
			colorGradient.bottomLeft = new Color32(157, 157, 157, byte.MaxValue);
			colorGradient.bottomRight = new Color32(158, 158, 158, byte.MaxValue);
			m_AttackNeedGoldText.colorGradient = colorGradient;
		}
		m_BoxOKButton.enabled = true;
		m_BoxOKDisableSprite.gameObject.SetActive(value: false);
		m_PlayerPVPIcon.SetSpriteByExp(pvpRivalData.pvpExp);
		m_PlayerPVPPointText.text = string.Format("{0:N0}", pvpRivalData.pvpExp);
		m_PlayerBuildLevelText.text = string.Format("{0:N0}", pvpRivalData.gameLv);
		m_PlayerNameText.text = pvpRivalData.roleName;
		m_playerSimpleInfo.SetData(0, pvpRivalData.openID, pvpRivalData.country);
		m_PlayerGoldNumberText.text = $"{pvpRivalData.resGold:N0}";
		// Both resource bars are always drawn full; only the numbers show the rival's amounts.
		m_PlayerGoldProgressBar.Value = 1f;
		m_PlayerSPNumberText.text = $"{pvpRivalData.resSP:N0}";
		m_PlayerSPProgressBar.Value = 1f;
		if (!string.IsNullOrEmpty(pvpRivalData.guildName))
		{
			m_GuildFlag.SetFlag(pvpRivalData.guildIcon1, pvpRivalData.guildIcon2, pvpRivalData.guildIcon3);
			m_GuildName.text = pvpRivalData.guildName;
			m_GuildFlag.gameObject.SetActive(value: true);
		}
		else
		{
			m_GuildFlag.gameObject.SetActive(value: false);
		}
	}

	public void OpenAttackConfirmBox()
	{
		m_AttackConfirmBox.SetActive(value: true);
		// Registers the box with GUIRoot so that Backspace closes it through
		// CloseAttackConfirmBox.
		Singleton<GUIRoot>.instance.AddOpenUI(m_AttackConfirmBox, CloseAttackConfirmBox, UICloseCondition.Backspace);
	}

	/// <summary>
	/// Places the box beside the slot on the side facing the center of the range, then clamps it
	/// inside the range.
	/// </summary>
	public static void AdjustAttackConfirmBoxPos(GameObject attackConfirmBox, cUI_BallBaseSlot slot, BoxCollider2D appearRange)
	{
		if (attackConfirmBox == null || slot == null || appearRange == null)
		{
			return;
		}
		Vector3 localPosition = slot.m_Base.transform.localPosition;
		Vector3 slotSize = slot.m_Base.GetComponent<BoxCollider>().size;
		Vector3 boxSize = attackConfirmBox.GetComponent<BoxCollider>().size;
		float x = attackConfirmBox.transform.localPosition.x;
		float y = attackConfirmBox.transform.localPosition.y;
		float z = attackConfirmBox.transform.localPosition.z;
		// Slot right of the range center puts the box on the slot's left. Example: slot x 200,
		// slot width 100, box width 300, center 0 gives x = 200 - 50 - 150 = 0.
		if (localPosition.x > appearRange.offset.x)
		{
			x = localPosition.x - slotSize.x * 0.5f - boxSize.x * 0.5f;
		}
		else
		{
			x = localPosition.x + slotSize.x * 0.5f + boxSize.x * 0.5f;
		}
		float rangeLeft = appearRange.offset.x - appearRange.size.x * 0.5f;
		float rangeRight = appearRange.offset.x + appearRange.size.x * 0.5f;
		// Horizontal clamp. Example: range centered at 0 with width 800 gives edges -400 and 400,
		// so a box 300 wide keeps its center between -250 and 250.
		if (x - boxSize.x * 0.5f < rangeLeft)
		{
			x = rangeLeft + boxSize.x * 0.5f;
		}
		else if (x + boxSize.x * 0.5f > rangeRight)
		{
			x = rangeRight - boxSize.x * 0.5f;
		}
		float rangeTop = appearRange.offset.y + appearRange.size.y * 0.5f;
		float rangeBottom = appearRange.offset.y - appearRange.size.y * 0.5f;
		// Vertically the box is centered on the slot and only moved when it would cross the top or
		// bottom edge.
		y = localPosition.y;
		if (localPosition.y + boxSize.y * 0.5f > rangeTop)
		{
			y = rangeTop - boxSize.y * 0.5f;
		}
		else if (localPosition.y - boxSize.y * 0.5f < rangeBottom)
		{
			y = rangeBottom + boxSize.y * 0.5f;
		}
		attackConfirmBox.transform.localPosition = new Vector3(x, y, z);
	}

	/// <summary>
	/// Hides the box and every arrow; both the close button and Backspace end here.
	/// </summary>
	public void CloseAttackConfirmBox()
	{
		m_AttackConfirmBox.SetActive(value: false);
		HideAllBallSlotArrow(-1);
		Singleton<GUIRoot>.instance.RemoveOpenUI(m_AttackConfirmBox);
	}

	/// <summary>
	/// Rebuilds every slot from the rival dictionary. bOpen true drops old slots at once and keeps
	/// the saved layout; false flies them out and picks and saves a new random layout.
	/// </summary>
	public void CreateAllSlot(bool bOpen)
	{
		Project2App.PlaySoundEffectDelayedByGUID(20007);
		if (bOpen)
		{
			foreach (cUI_PVPBallSlot mSlot in m_SlotList)
			{
				UnityEngine.Object.Destroy(mSlot.m_Base.gameObject);
			}
		}
		else
		{
			foreach (cUI_PVPBallSlot mSlot in m_SlotList)
			{
				ExitSlot(mSlot, base.gameObject.name + "ExitSlot", true);
			}
			// Random.Range with int arguments excludes the maximum, so the index stays within
			// m_RefTypeList.
			Project2App.instance.m_GameDataManager.m_GameSystemData.PVE_PlanType = UnityEngine.Random.Range(0, m_RefTypeList.Count);
			Project2App.instance.m_GameDataManager.SaveData();
		}
		// The list is cleared before creating, because CreateSlot uses the list's count to pick
		// each position.
		m_SlotList.Clear();
		S_RefPosContent refPosContent = m_RefTypeList[Project2App.instance.m_GameDataManager.m_GameSystemData.PVE_PlanType];
		if (refPosContent != null)
		{
			foreach (KeyValuePair<int, S_PvpRivalData> pvpRivalDatum in Project2App.instance.roleSystem.GetRoleData().pvpRivalData)
			{
				CreateSlot(pvpRivalDatum.Value, refPosContent, bOpen);
			}
		}
	}

	/// <summary>
	/// Clears the pending-refresh flag and counts one more refresh in the saved system data; the
	/// counter's second and third values each show a one-time prompt.
	/// </summary>
	public void ResetRefreshingFlag()
	{
		m_RefershingRivalList = false;
		int refreshTimes = Project2App.instance.m_GameDataManager.m_GameSystemData.GetPVPRefreshTimes();
		Project2App.instance.m_GameDataManager.m_GameSystemData.AddPVPRefreshTimes(1);
		Project2App.instance.m_GameDataManager.SaveData();
		refreshTimes = Project2App.instance.m_GameDataManager.m_GameSystemData.GetPVPRefreshTimes();
		// Guide ids 42 and 43 are used only as "already shown" markers for these prompts.
		if (refreshTimes == 2 && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(42))
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1836));
			Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1837));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Project2App.instance.FacebookSys.FBOpenFanPage);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
			Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(42);
		}
		else if (refreshTimes == 3 && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(43))
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1838));
			Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1839));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Project2App.instance.RateUs);
			Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(43);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
	}

	/// <summary>
	/// Clones the template slot for one rival, places it at the next layout position, sizes it by
	/// resources and starts its entry animation; a null rival creates nothing.
	/// </summary>
	public void CreateSlot(S_PvpRivalData pvpRivalData, S_RefPosContent refPosContent, bool bOpen)
	{
		if (pvpRivalData != null)
		{
			tk2dUIItem slotItem = UnityEngine.Object.Instantiate(m_SlotRefObj);
			// The name ends with the rival id so OnSlotButtonClick can read it back; for example
			// the template name followed by 57 gives back 57.
			slotItem.name = m_SlotRefObj.name + pvpRivalData.rivalRoleDBID;
			slotItem.transform.parent = m_SlotRefObj.transform.parent;
			slotItem.transform.localScale = m_SlotRefObj.transform.localScale;
			Vector3 localPosition = refPosContent.m_RefPosList[m_SlotList.Count].transform.localPosition;
			Vector3 scale = CaculateScale(pvpRivalData);
			// Bigger balls get a more negative z; scale 1.2 gives z = -0.12.
			slotItem.transform.localPosition = new Vector3(localPosition.x, localPosition.y, -scale.x * 0.1f);
			cUI_PVPBallSlot slot = new cUI_PVPBallSlot();
			slot.Init(slotItem);
			slot.m_Base.OnClickUIItem += OnSlotButtonClick;
			slot.m_ButtonGraphic.transform.localScale = scale;
			// Pressed size is 80% of this ball's own scale, so the press effect matches the
			// enlarged ball.
			slot.m_ButtonGraphic.GetComponent<tk2dUITweenItem>().onDownScale = new Vector3(scale.x * 0.8f, scale.y * 0.8f, 1f);
			slot.m_ArrowContent.transform.localScale = scale;
			// The background's height offset grows with the ball so it stays in place under the
			// scaled graphic.
			slot.m_PVPBG.transform.localPosition = new Vector3(slot.m_PVPBG.transform.localPosition.x, slot.m_PVPBG.transform.localPosition.y * scale.y, slot.m_PVPBG.transform.localPosition.z);
			slot.SetData(pvpRivalData);
			slot.m_MainSprite.SetSprite(GetSpriteName(pvpRivalData));
			// Rivals with attackTimes -1 still get a slot and a list entry, but the slot stays
			// hidden.
			if (pvpRivalData.attackTimes == -1)
			{
				slot.m_Base.gameObject.SetActive(value: false);
			}
			else
			{
				slot.m_Base.gameObject.SetActive(value: true);
			}
			EnterSlot(slot, base.gameObject.name + "EnterSlot", bOpen, m_OpenByPVE);
			m_SlotList.Add(slot);
			// The template can be re-enabled by Instantiate copying its state, so it is hidden
			// again after each clone.
			m_SlotRefObj.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Ball scale from the rival's share of all rivals' resources, with SP counted double: share ×
	/// 7, pulled toward 1, clamped to 0.7–1.5. Example: 1000 gold + 500 SP out of 20000 gives 0.1 →
	/// 0.7 → 0.867.
	/// </summary>
	private Vector3 CaculateScale(S_PvpRivalData pvpRivalData)
	{
		float pvpRivalTotalResources = Project2App.instance.roleSystem.GetRoleData().pvpRivalTotalResources;
		float scale = (pvpRivalData.resGold + 0f + pvpRivalData.resSP * 2f) / pvpRivalTotalResources;
		scale = scale * 7f;
		// Moves the value 1/1.8 of the way toward 1: a share of 0 becomes 0.556 and is then
		// clamped to 0.7, while 3.5 becomes 2.11 and is clamped to 1.5.
		scale += (1f - scale) / 1.8f;
		scale = Mathf.Clamp(scale, 0.7f, 1.5f);
		return new Vector3(1f * scale, 1f * scale, 1f);
	}

	/// <summary>
	/// Picks the ball art from gold versus doubled SP: above 1.3 → Ball01, above 0.8 → Ball02, else
	/// Ball03. Example: 1400 gold and 500 SP gives 1.4 → Ball01.
	/// </summary>
	private string GetSpriteName(S_PvpRivalData pvpRivalData)
	{
		float gold = pvpRivalData.resGold;
		float doubledSP = pvpRivalData.resSP * 2f;
		// Float division: with SP 0 and some gold the ratio is infinite (Ball01); with both 0 it
		// is NaN, every comparison fails, and Ball03 is returned.
		float ratio = gold / doubledSP;
		if (ratio > 1.3f)
		{
			return "Button_PVP_Ball01";
		}
		if (ratio > 0.8f)
		{
			return "Button_PVP_Ball02";
		}
		return "Button_PVP_Ball03";
	}

	/// <summary>
	/// Flies a slot in from off-screen along a two-point linear path to its current position, then
	/// starts the bobbing. The side comes from the slot's m_RightToLeft.
	/// </summary>
	public static void EnterSlot(cUI_BallBaseSlot pSlot, string idName, bool bOpen, bool bOpenByPVPPVE)
	{
		if (pSlot == null)
		{
			return;
		}
		float screenWidthForUI = SpriteHelper.GetScreenWidthForUI();
		Vector3 size = pSlot.m_Base.GetComponent<BoxCollider>().size;
		Vector3 localPosition = pSlot.m_Base.transform.localPosition;
		Vector3 startPos = Vector3.zero;
		Vector3 waypoint = Vector3.zero;
		if (pSlot.m_RightToLeft)
		{
			// Start point is a full UI screen width plus a slot width to the side and two slot
			// heights lower; the waypoint is three widths out and half a height lower.
			startPos = new Vector3(localPosition.x + screenWidthForUI + size.x, localPosition.y - size.y * 2f, localPosition.z);
			waypoint = new Vector3(localPosition.x + size.x * 3f, localPosition.y - size.y * 0.5f, localPosition.z);
		}
		else
		{
			startPos = new Vector3(localPosition.x - screenWidthForUI - size.x, localPosition.y - size.y * 2f, localPosition.z);
			waypoint = new Vector3(localPosition.x - size.x * 3f, localPosition.y - size.y * 0.5f, localPosition.z);
		}
		pSlot.m_Base.transform.localPosition = startPos;
		// The final position is stored so ExitSlot can start from it later.
		pSlot.m_CurrectPos = localPosition;
		List<Vector3> list = new List<Vector3>();
		list.Add(waypoint);
		list.Add(localPosition);
		float time = 1f;
		float delay = UnityEngine.Random.Range(0f, 0.5f);
		// In FightState, when the menu is opened directly rather than through the PVP/PVE switch,
		// the move is nearly instant with no delay, so slots appear in place.
		if (Project2App.instance.GetCurrentGameState().name == "FightState" && bOpen && !bOpenByPVPPVE)
		{
			time = 0.0001f;
			delay = 0f;
		}
		TweenParms tweenParms = new TweenParms();
		tweenParms.Id(idName);
		tweenParms.Prop("localPosition", new PlugVector3Path(list.ToArray(), Holoville.HOTween.PathType.Linear));
		tweenParms.Delay(delay);
		// The slot and id reach SlotMoveToYoyo through the tween event's parms array, in that
		// order.
		tweenParms.OnComplete(SlotMoveToYoyo, pSlot, idName);
		HOTween.To(pSlot.m_Base.transform, time, tweenParms);
	}

	/// <summary>
	/// Tween-complete callback: bobs the slot's content 8 units up and back over one second, and
	/// the PVE gift icon too if the slot has one.
	/// </summary>
	public static void SlotMoveToYoyo(TweenEvent tweenData)
	{
		if (((object[])tweenData.parms)[0] != null)
		{
			cUI_BallBaseSlot slot = (cUI_BallBaseSlot)((object[])tweenData.parms)[0];
			string idName = (string)((object[])tweenData.parms)[1];
			Vector3 yoyoTarget = new Vector3(slot.m_AnimContent.transform.localPosition.x, slot.m_AnimContent.transform.localPosition.y + 8f, slot.m_AnimContent.transform.localPosition.z);
			float randomSecond = 0f;
			SpriteHelper.MoveToYoyo(slot.m_AnimContent.transform, yoyoTarget, 1f, randomSecond, idName + "SlotMoveToYoyo");
			if (slot.m_PVEGiftIcon != null)
			{
				yoyoTarget = new Vector3(slot.m_PVEGiftIcon.transform.localPosition.x, slot.m_PVEGiftIcon.transform.localPosition.y + 8f, slot.m_PVEGiftIcon.transform.localPosition.z);
				randomSecond = 0f;
				SpriteHelper.MoveToYoyo(slot.m_PVEGiftIcon.transform, yoyoTarget, 1f, randomSecond, idName + "GiftMoveToYoyo");
			}
			// m_IsAwake is checked first so that the PVE singleton's instance is only touched when
			// it already exists.
			if (Singleton<GUIPVE>.m_IsAwake && Singleton<GUIPVE>.instance.gameObject.activeInHierarchy)
			{
				Singleton<GUIPVE>.instance.ShowBgRoute();
			}
		}
	}

	/// <summary>
	/// Mirror of EnterSlot: flies the slot off to the opposite side in 0.8 s and destroys it at the
	/// end.
	/// </summary>
	public static void ExitSlot(cUI_BallBaseSlot pSlot, string idName, bool bRightToLeft)
	{
		if (pSlot == null)
		{
			return;
		}
		float screenWidthForUI = SpriteHelper.GetScreenWidthForUI();
		Vector3 size = pSlot.m_Base.GetComponent<BoxCollider>().size;
		Vector3 currectPos = pSlot.m_CurrectPos;
		Vector3 waypoint = Vector3.zero;
		Vector3 endPos = Vector3.zero;
		if (bRightToLeft)
		{
			waypoint = new Vector3(currectPos.x - size.x * 3f, currectPos.y - size.y * 0.5f, currectPos.z);
			endPos = new Vector3(currectPos.x - screenWidthForUI - size.x, currectPos.y - size.y * 2f, currectPos.z);
		}
		else
		{
			waypoint = new Vector3(currectPos.x + size.x * 3f, currectPos.y - size.y * 0.5f, currectPos.z);
			endPos = new Vector3(currectPos.x + screenWidthForUI + size.x, currectPos.y - size.y * 2f, currectPos.z);
		}
		List<Vector3> list = new List<Vector3>();
		// The current position is added as the first point only when leaving in the slot's own
		// direction; otherwise the path starts at the waypoint.
		if (bRightToLeft == pSlot.m_RightToLeft)
		{
			list.Add(currectPos);
		}
		list.Add(waypoint);
		list.Add(endPos);
		float time = 0.8f;
		float delay = 0f;
		TweenParms tweenParms = new TweenParms();
		tweenParms.Id(idName);
		tweenParms.Prop("localPosition", new PlugVector3Path(list.ToArray(), Holoville.HOTween.PathType.Linear));
		tweenParms.Delay(delay);
		tweenParms.OnComplete(DestroySlot, pSlot);
		HOTween.To(pSlot.m_Base.transform, time, tweenParms);
	}

	/// <summary>
	/// Tween-complete callback that destroys the slot's root object passed as the first tween
	/// parameter.
	/// </summary>
	public static void DestroySlot(TweenEvent tweenData)
	{
		if (((object[])tweenData.parms)[0] != null)
		{
			cUI_BallBaseSlot slot = (cUI_BallBaseSlot)((object[])tweenData.parms)[0];
			UnityEngine.Object.Destroy(slot.m_Base.gameObject);
		}
	}

	/// <summary>
	/// Sets gold, soul and diamond counters to the role's current values without animation; the
	/// three Update…Number methods below animate instead.
	/// </summary>
	private void UpdatePropertyValue()
	{
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold);
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp);
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
	}

	public void UpdateGoldNumber(int Value)
	{
		m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_GOLD, Value);
	}

	public void UpdateSPNumber(int value)
	{
		m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_SOUL, value);
	}

	public void UpdateItemMallPointNumber(int value)
	{
		m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, value);
	}

	/// <summary>
	/// Fighting needs a barrack star level above 0. If not, the optional message's OK opens the
	/// barrack, which is told to close and later reopen this menu.
	/// </summary>
	public bool CheckCanFight(bool bShowMessage)
	{
		if (Project2App.instance.roleSystem.GetRoleData().GetBarrackNowStarLv() <= 0)
		{
			if (bShowMessage)
			{
				Singleton<GUIBarrack>.instance.m_WaitCloseUIList.Add(Singleton<GUIPVP>.instance);
				Singleton<GUIBarrack>.instance.m_WaitOpenUIList.Add(Singleton<GUIPVP>.instance);
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(4105), GameDataDB.StrID(4101), ENUM_MessageBoxType.OK, Singleton<GUIBarrack>.instance.OnOpenButtonClick);
			}
			return false;
		}
		return true;
	}

	public void UpdatePVPScoreNumber(int Value)
	{
		m_PVPPointText.text = $"{Value:N0}";
		m_PvpPointIcon.SetSpriteByExp(Value);
	}

	/// <summary>
	/// One-second tick: shows the remaining protection time and hides the indicator once it runs
	/// out.
	/// </summary>
	public void UpdateCombatProtectTime()
	{
		m_CombatProtectTimeText.text = WelriNia.TimeSpanToString(WelriNia.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime));
		RefreshCombatProtectVisible();
	}

	public void RefreshCombatProtectVisible()
	{
		if (WelriNia.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime).TotalSeconds > 0.0)
		{
			m_CombatProtect.gameObject.SetActive(value: true);
		}
		else
		{
			m_CombatProtect.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Hides the arrow on every slot except the one at ExceptIndex; -1 matches no index, so all are
	/// hidden.
	/// </summary>
	public void HideAllBallSlotArrow(int ExceptIndex)
	{
		int index = 0;
		foreach (cUI_PVPBallSlot mSlot in m_SlotList)
		{
			if (ExceptIndex == index)
			{
				index++;
				continue;
			}
			mSlot.SetArrowContentVisible(false);
			index++;
		}
	}

	/// <summary>
	/// Pulses the confirm box to 1.1 × 1.2 over 0.1 s; OnScaleComplete scales it back and refills
	/// the data.
	/// </summary>
	public void ScaleButton()
	{
		iTween.ScaleTo(m_AttackConfirmBox, iTween.Hash("x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", "OnScaleComplete", "oncompletetarget", base.gameObject));
	}

	public void OnScaleComplete()
	{
		iTween.ScaleTo(m_AttackConfirmBox, iTween.Hash("x", 1f, "y", 1f, "time", 0.1f, "easetype", iTween.EaseType.linear));
		// Refilling here updates a box that was already open when another slot was clicked, since
		// OnSlotButtonClick only fills it directly while it is hidden.
		SetAttackConfirmBoxData(m_NowPvpRivalData);
	}

	/// <summary>
	/// Closing goes back to MainState's map, or from FightState calls BackToMainState; other states
	/// do nothing.
	/// </summary>
	private void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		if (Project2App.instance.GetCurrentGameState().name == "MainState")
		{
			CloseEX();
			GUIHUD.instance.UpdateEventNotifyIcon();
		}
		else if (Project2App.instance.GetCurrentGameState().name == "FightState")
		{
			GUIHUDFight.instance.BackToMainState();
		}
	}

	private void OnItemMallAddButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIItemMall>.instance.GoToIAP();
	}

	private void OnActivityButtonClick(tk2dUIItem uiItem)
	{
		if (WelriNia.CheckIfEventAvailable())
		{
			OpenEventMenu();
		}
		else
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(167), GameDataDB.StrID(165), ENUM_MessageBoxType.OK);
		}
	}

	private void OpenEventMenu()
	{
		Singleton<GUIEventMenu>.instance.m_Parent = this;
		Singleton<GUIEventMenu>.instance.OpenEX();
	}

	/// <summary>
	/// Stops the slots' entry tweens before handing over to the PVE menu and closing this one.
	/// </summary>
	private void OnPVPPVEButtonClick(tk2dUIItem uiItem)
	{
		foreach (cUI_PVPBallSlot mSlot in m_SlotList)
		{
			HOTween.Kill(mSlot.m_Base.transform);
		}
		m_CloseBySwitch = true;
		Singleton<GUIPVE>.instance.CustomOpen(true);
		Close();
	}

	/// <summary>
	/// Asks for confirmation; only OnFreeRefreshOKClick sends the request.
	/// </summary>
	private void OnFreeRefreshButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(2003), ""));
		Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(103), GameDataDB.StrID(2003)));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnFreeRefreshOKClick);
		Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnFreeRefreshCancelClick);
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}

	/// <summary>
	/// Sends the refresh, blocks automatic repeats and resets the hint flag; the refresh button
	/// updates one second later.
	/// </summary>
	protected void OnFreeRefreshOKClick(tk2dUIItem uiItem)
	{
		JsonSlot_Combat.RefreshPvpRivalList();
		m_RefershingRivalList = true;
		m_ShowDiamondRefreshHint = false;
		if (!IsInvoking("UpdateRefreshButton"))
		{
			Invoke("UpdateRefreshButton", 1f);
		}
	}

	protected void OnFreeRefreshCancelClick(tk2dUIItem uiItem)
	{
	}

	/// <summary>
	/// A positive price that exceeds the player's item-mall points leads to the purchase prompt;
	/// otherwise the confirm box shows the price.
	/// </summary>
	private void OnGemRefreshButtonClick(tk2dUIItem uiItem)
	{
		S_ItemMall_Tmp data = GameDataDB.ItemMallDB.GetData(GameDefine.ITEMMALL_INSTANTLY_PVP_REFRESHLIST);
		if (data != null)
		{
			int num = Project2App.instance.roleSystem.GetRoleData().CalIMPrice_RefreshPvpRivalList(data);
			if (num > 0 && Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < num)
			{
				Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
				Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
				Singleton<GUIOKCancelBox>.instance.OpenEX();
			}
			else
			{
				Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(2003));
				Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2005), num, GameDataDB.StrID(903)));
				Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnGemRefreshOKClick);
				Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, num);
			}
		}
	}

	/// <summary>
	/// Marks a refresh as pending and buys one instant-refresh item, then updates the refresh
	/// button a second later.
	/// </summary>
	protected void OnGemRefreshOKClick(tk2dUIItem uiItem)
	{
		S_ItemMall_Tmp data = GameDataDB.ItemMallDB.GetData(GameDefine.ITEMMALL_INSTANTLY_PVP_REFRESHLIST);
		if (data != null)
		{
			m_RefershingRivalList = true;
			JsonSlot_ItemMall.ItemMallBuy(GameDefine.ITEMMALL_INSTANTLY_PVP_REFRESHLIST, 1, 0, 0, 0, 0);
			if (!IsInvoking("UpdateRefreshButton"))
			{
				Invoke("UpdateRefreshButton", 1f);
			}
		}
	}

	/// <summary>
	/// Reads the rival id back from the clicked slot's name, finds that rival's entry key and the
	/// slot's index, then shows its arrow and the confirm box next to it.
	/// </summary>
	private void OnSlotButtonClick(tk2dUIItem uiItem)
	{
		int rivalRoleDBID = Convert.ToInt32(uiItem.name.Substring(m_SlotRefObj.name.Length));
		int mapDataDBID = Project2App.instance.roleSystem.GetRoleData().pvpRivalData.FirstOrDefault((KeyValuePair<int, S_PvpRivalData> x) => x.Value.rivalRoleDBID == rivalRoleDBID).Key;
		S_PvpRivalData data = null;
		Project2App.instance.roleSystem.GetRoleData().pvpRivalData.TryGetValue(mapDataDBID, out data);
		if (data != null)
		{
			int slotIndex = m_SlotList.FindIndex((cUI_PVPBallSlot r) => r.m_PvpRivalData.rivalRoleDBID.Equals(rivalRoleDBID));
			if (slotIndex != -1)
			{
				HideAllBallSlotArrow(slotIndex);
				cUI_PVPBallSlot slot = m_SlotList[slotIndex];
				if (slot != null)
				{
					slot.SetArrowContentVisible(true);
					m_NowPvpRivalData = data;
					// An open box is not refilled here; the pulse's OnScaleComplete refills it
					// from m_NowPvpRivalData.
					if (!m_AttackConfirmBox.activeInHierarchy)
					{
						SetAttackConfirmBoxData(data);
					}
					AdjustAttackConfirmBoxPos(m_AttackConfirmBox, slot, m_AppearRange);
					OpenAttackConfirmBox();
					ScaleButton();
				}
			}
		}
	}

	private void OnAttackConfirmBoxCloseButtonClick(tk2dUIItem uiItem)
	{
		CloseAttackConfirmBox();
	}

	private void OnAttackConfirmBoxOKButtonClick(tk2dUIItem uiItem)
	{
		AttackConfirmBoxOKButtonClick(true);
	}

	/// <summary>
	/// Attack flow: barrack check, optional give-up-protection prompt, then either the combat
	/// request, a full-storage warning, or an offer to buy the missing gold.
	/// </summary>
	public void AttackConfirmBoxOKButtonClick(bool bCheckCombatProtect)
	{
		if (!CheckCanFight(bShowMessage: true))
		{
			return;
		}
		Singleton<TimeManager>.instance.SetTimerStart("按下戰鬥到戰鬥場景出現");
		// With protection still running the player is asked first; its OK re-enters with
		// bCheckCombatProtect false so the question is not repeated.
		if (bCheckCombatProtect && WelriNia.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime).TotalSeconds > 0.0)
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), ""));
			Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4106), m_NowPvpRivalData.roleName));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnGiveupCombatProtectOKClickForAttack);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
			return;
		}
		int num = CombatManager.CalPrepareCombatFee(false);
		if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= num)
		{
			if (CheckIfEnoughResourceSpace(m_NowPvpRivalData))
			{
				int mapDataDBID = Project2App.instance.roleSystem.GetRoleData().pvpRivalData.FirstOrDefault((KeyValuePair<int, S_PvpRivalData> x) => x.Value.rivalRoleDBID == m_NowPvpRivalData.rivalRoleDBID).Key;
				// Mode 1 combat request for the rival's map entry; the rival id is kept so that
				// the next Open can detect an all-clear.
				JsonSlot_Combat.PrepareCombat(1, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Normal, mapDataDBID, m_NowPvpRivalData.rivalRoleDBID, 0ul, 0u, false);
				m_LastPvpGUID = m_NowPvpRivalData.rivalRoleDBID;
				CloseAttackConfirmBox();
			}
			else
			{
				Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(4115));
				Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(4116));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(NoEnoughResourceSpaceAttackConfirm);
				Singleton<GUIOKCancelBox>.instance.OpenEX();
				// Guide 40 plays once, the first time the storage warning appears.
				if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
				{
					Singleton<GUIUserGuide>.instance.PlayByGUID(40);
				}
			}
			return;
		}
		// Missing gold is the fee minus current gold, e.g. a 5000 fee with 3200 gold needs 1800,
		// and GetResourceBuyPrice gives its diamond price in giveNV.
		int num2 = num - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
		int giveNV = 0;
		C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, num2, ref giveNV);
		Singleton<GUIItemMallConfirmBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), ""));
		Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2008), num2, GameDataDB.StrID(901), giveNV, GameDataDB.StrID(903), m_NowPvpRivalData.roleName));
		Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnBuyGoldThenPVPAttackConfirmOKClick);
		Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, giveNV);
	}

	/// <summary>
	/// Sends the same combat request as the normal attack after the player accepts the full-storage
	/// warning.
	/// </summary>
	private void NoEnoughResourceSpaceAttackConfirm(tk2dUIItem uiItem)
	{
		int mapDataDBID = Project2App.instance.roleSystem.GetRoleData().pvpRivalData.FirstOrDefault((KeyValuePair<int, S_PvpRivalData> x) => x.Value.rivalRoleDBID == m_NowPvpRivalData.rivalRoleDBID).Key;
		JsonSlot_Combat.PrepareCombat(1, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Normal, mapDataDBID, m_NowPvpRivalData.rivalRoleDBID, 0ul, 0u, false);
		m_LastPvpGUID = m_NowPvpRivalData.rivalRoleDBID;
		CloseAttackConfirmBox();
	}

	/// <summary>
	/// False when the rival's gold plus current gold minus the fee exceeds the gold cap, or rival
	/// SP plus current SP exceeds the SP cap. Example: 4000 + 8000 - 1000 = 11000 against a 10000
	/// cap gives false.
	/// </summary>
	private bool CheckIfEnoughResourceSpace(S_PvpRivalData pvpRivalData)
	{
		int combatFee = CombatManager.CalPrepareCombatFee(false);
		int gold = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
		int resGoldMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
		int sp = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
		int resSPMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
		if (pvpRivalData.resGold + gold - combatFee > resGoldMax || pvpRivalData.resSP + sp > resSPMax)
		{
			return false;
		}
		return true;
	}

	private void OnAttackConfirmBoxPreviewButtonClick(tk2dUIItem uiItem)
	{
		AttackConfirmBoxPreviewButtonClick(true);
	}

	/// <summary>
	/// Preview sends the same request with 0 as the first argument instead of 1, without the
	/// protection or gold checks.
	/// </summary>
	public void AttackConfirmBoxPreviewButtonClick(bool bCheckCombatProtect)
	{
		if (CheckCanFight(bShowMessage: true))
		{
			int mapDataDBID = Project2App.instance.roleSystem.GetRoleData().pvpRivalData.FirstOrDefault((KeyValuePair<int, S_PvpRivalData> x) => x.Value.rivalRoleDBID == m_NowPvpRivalData.rivalRoleDBID).Key;
			JsonSlot_Combat.PrepareCombat(0, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Normal, mapDataDBID, m_NowPvpRivalData.rivalRoleDBID, 0ul, 0u, false);
			m_LastPvpGUID = m_NowPvpRivalData.rivalRoleDBID;
			CloseAttackConfirmBox();
		}
	}

	protected void OnGiveupCombatProtectOKClickForAttack(tk2dUIItem uiItem)
	{
		AttackConfirmBoxOKButtonClick(bCheckCombatProtect: false);
	}

	protected void OnGiveupCombatProtectOKClickForPreview(tk2dUIItem uiItem)
	{
		AttackConfirmBoxPreviewButtonClick(bCheckCombatProtect: false);
	}

	/// <summary>
	/// Recomputes the gold shortfall and its diamond price when clicked; too few diamonds leads to
	/// the purchase prompt, otherwise the combat request is sent.
	/// </summary>
	protected void OnBuyGoldThenPVPAttackConfirmOKClick(tk2dUIItem uiItem)
	{
		int num = Project2App.instance.roleSystem.GetRoleData().pvpRivalData.FirstOrDefault((KeyValuePair<int, S_PvpRivalData> x) => x.Value.rivalRoleDBID == m_NowPvpRivalData.rivalRoleDBID).Key;
		S_PvpRivalData data = null;
		Project2App.instance.roleSystem.GetRoleData().pvpRivalData.TryGetValue(num, out data);
		if (data != null)
		{
			int num2 = CombatManager.CalPrepareCombatFee(false) - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
			int giveNV = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, num2, ref giveNV);
			int num3 = giveNV;
			if (num3 > 0 && Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < num3)
			{
				Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
				Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
				Singleton<GUIOKCancelBox>.instance.OpenEX();
				CloseAttackConfirmBox();
			}
			else
			{
				JsonSlot_Combat.PrepareCombat(1, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Normal, num, m_NowPvpRivalData.rivalRoleDBID, 0ul, 0u, false);
				m_LastPvpGUID = m_NowPvpRivalData.rivalRoleDBID;
				CloseAttackConfirmBox();
			}
		}
	}

	/// <summary>
	/// Shows tip 30000 at the clicked item's position, wrapped at width 999, unless a tip is
	/// already showing.
	/// </summary>
	private void OnPVPPointClick(tk2dUIItem uiItem)
	{
		if (!m_tipScript.GetShow())
		{
			m_tipScript.ShowTip(TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(30000).TipText, 999), uiItem.transform.position);
		}
	}

	/// <summary>
	/// Fades the hint and its text from transparent to opaque over 0.7 s the first time the list is
	/// empty with no free refresh left; later calls just show it again.
	/// </summary>
	private void ShowDiamondRefreshHint()
	{
		if (!m_ShowDiamondRefreshHint)
		{
			if (CheckPVPIsEmpty() && Project2App.instance.roleSystem.GetRoleData().baseRoleData.refreshRivalListCount <= 0)
			{
				m_DiamondRefreshHint.gameObject.SetActive(value: true);
				Color color = m_DiamondRefreshHint.color;
				color.a = 0f;
				m_DiamondRefreshHint.color = color;
				DOTween.ToAlpha(() => m_DiamondRefreshHint.color, delegate(Color x)
				{
					m_DiamondRefreshHint.color = x;
				}, 1f, 0.7f);
				color = m_DiamondRefreshHintText.color;
				color.a = 0f;
				m_DiamondRefreshHintText.color = color;
				DOTween.ToAlpha(() => m_DiamondRefreshHintText.color, delegate(Color x)
				{
					m_DiamondRefreshHintText.color = x;
				}, 1f, 0.7f);
				m_ShowDiamondRefreshHint = true;
			}
		}
		else
		{
			m_DiamondRefreshHint.gameObject.SetActive(value: true);
		}
	}

	/// <summary>
	/// Hides the hint and clears the static flag, so the next qualifying Open fades it in again.
	/// </summary>
	public void HideDiamondRefreshHint()
	{
		m_DiamondRefreshHint.gameObject.SetActive(value: false);
		m_ShowDiamondRefreshHint = false;
	}

	/// <summary>
	/// The pray-all button appears only when at least one god power can be created and the temple's
	/// state is not 0.
	/// </summary>
	public void UpdatePrayAllButton()
	{
		S_BuildingData functionBuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
		if (GUITemple.GetGodPowerCanCreatCount() > 0 && functionBuildingData.state != 0)
		{
			m_PrayAllButton.gameObject.SetActive(value: true);
		}
		else
		{
			m_PrayAllButton.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Shows the total SP cost and time of praying for all; OK is handed to the temple menu's own
	/// pray-all handler.
	/// </summary>
	private void OnUpdatePrayAllButtonClick(tk2dUIItem clickedUIItem)
	{
		int godPowerCreateAllCost = GUITemple.GetGodPowerCreateAllCost();
		int godPowerCreateAllTime = GUITemple.GetGodPowerCreateAllTime();
		Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1050));
		Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1051), godPowerCreateAllCost, WelriNia.GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_SP), WelriNia.TimeSpanToString(godPowerCreateAllTime)));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUITemple>.instance.OnPrayAllButtonClick);
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}
}
