/*
 * Runs the rank menu. It has a server ranking tab and a friend ranking tab, the player's own rank
 * number, a row of trophy stages with the current stage marked, and a reward tip for each trophy.
 * Awake wires the buttons and selects the first tab. OpenEX builds the lists and trophy slots once
 * and then reapplies the selected tab. Open refreshes the rank, the stage and both lists, and
 * registers the menu with GUIRoot so that a click on empty space can close it. Clicking another
 * player's row shows a command panel, whose visit and practice buttons act on the stored
 * m_VisitRoleDBID.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Robot;

[Prefab("Prefabs/HUD/Menu/RankMenu")]
public class GUIRankMenu : Singleton<GUIRankMenu>
{
	public GameObject m_InputMaskCollider;

	public tk2dUIItem m_CloseButton;

	public tk2dUIToggleButtonGroup m_ToggleButtonGroupTag;

	public TextMesh m_PersonalRankTitleText;

	public TextMeshPro m_PersonalRankText;

	public TextMesh m_NowStage;

	public tk2dSprite m_NowStageArrow;

	public tk2dUIItem m_MyRankButton;

	public GameObject m_TrophyTip;

	public TextMesh m_LoginRewardTitle;

	public tk2dSprite m_TrophyTipArrow;

	public TextMesh m_EventRewardTitle;

	public cUI_RankTrophySlot[] m_TrophySlots = new cUI_RankTrophySlot[1];

	public ServerRankListController m_ServerRankListController;

	public FriendRankListController m_FriendRankListController;

	public GUIGuildMemberCommand m_CommandButton;

	public TextMesh[] m_LoginRewardText = new TextMesh[6];

	public TextMesh[] m_EventRewardText = new TextMesh[6];

	public List<tk2dUIItem> m_TrophyTipButton = new List<tk2dUIItem>();

	private int[] m_TrophyAmount = new int[]
	{
		0,
		200,
		400,
		600,
		800,
		1000,
		1200
	};

	private bool m_DidInitUI;

	private RankSystem m_RankSystem;

	/// <summary>
	/// Role id from the last clicked row of another player. It is -1 when no row has been clicked
	/// or the player clicked their own row.
	/// </summary>
	private int m_VisitRoleDBID = -1;

	protected virtual void Awake()
	{
		this.m_RankSystem = Project2App.instance.m_RankSystem;
		this.m_ToggleButtonGroupTag.OnChange += new Action<tk2dUIToggleButtonGroup>(this.OnPressTagBtn);
		this.m_MyRankButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnMyRankButtonClick);
		this.m_CloseButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnCloseButtonClick);
		this.m_CommandButton.m_VisitButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnClickVisitButton);
		this.m_CommandButton.m_PracticeButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnPracticeButtonClick);
		// Makes the server tab the starting selection.
		this.m_ToggleButtonGroupTag.SelectedIndex = 0;
		this.m_NowStage.text = GameDataDB.StrID(3912);
		for (int i = 0; i < this.m_TrophyTipButton.Count; i++)
		{
			this.m_TrophyTipButton[i].OnClickUIItem += new Action<tk2dUIItem>(this.OnClickTrophyTipbutton);
		}
	}

	private void Start()
	{
		this.InitPos();
		this.InitToogleTagTitle();
		for (int i = 0; i < 6; i++)
		{
			this.m_LoginRewardText[i].text = "";
		}
		for (int j = 0; j < this.m_EventRewardText.Length; j++)
		{
			this.m_EventRewardText[j].text = "";
		}
	}

	private void Update()
	{
		// A left click anywhere off the command buttons hides the command panel, and any left
		// click hides the trophy tip.
		if (this.m_CommandButton.GetShow() && Input.GetKeyDown(KeyCode.Mouse0) && !this.m_CommandButton.IfClickOnButton(Input.mousePosition))
		{
			this.m_CommandButton.SetHide();
		}
		if (this.m_TrophyTip.activeInHierarchy && Input.GetKeyDown(KeyCode.Mouse0))
		{
			this.m_TrophyTip.SetActive(false);
		}
	}

	public void InitToogleTagTitle()
	{
		for (int i = 0; i < 4; i++)
		{
			// Labels the four tabs from consecutive string ids starting at 3914.
			this.m_ToggleButtonGroupTag.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().text = GameDataDB.StrID(3914 + i);
		}
	}

	public override void OpenEX()
	{
		base.gameObject.SetActive(true);
		// List graphics and trophy slots are built only on the first open; later opens reuse them.
		if (!this.m_DidInitUI)
		{
			this.InitUI();
			this.m_DidInitUI = true;
		}
		// Called directly so that the tab visibility and label colours match the selection each
		// time the menu opens.
		this.OnPressTagBtn(this.m_ToggleButtonGroupTag);
		base.OpenEX();
	}

	public override void Open()
	{
		base.Open();
		WelriNia.ChangeLayersRecursively(base.transform, "GUI");
		Project2App.instance.AddShowTranslucentMaskMenuList(base.gameObject);
		Project2App.instance.mapManager.AddLockInputMenuList(base.gameObject);
		this.UpdatePersonalRank();
		this.UpdateRankStage();
		// Both lists are scrolled back to the start and redrawn on every open.
		this.m_ServerRankListController.m_ScrollableArea.Value = 0f;
		this.m_ServerRankListController.UpdateListGraphics();
		this.m_ServerRankListController.RefreshAllListObject();
		this.m_FriendRankListController.m_ScrollableArea.Value = 0f;
		this.m_FriendRankListController.UpdateListGraphics();
		this.m_FriendRankListController.RefreshAllListObject();
		// Registered with Both, so GUIRoot's close on a mouse-up over empty space closes this menu
		// through CloseEX.
		Singleton<GUIRoot>.instance.AddOpenUI(this, UICloseCondition.Both);
	}

	public override void OpenDone()
	{
	}

	public override void Close()
	{
		base.Close();
		// Restores unit scale on close.
		base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		Project2App.instance.RemoveShowTranslucentMaskMenuList(base.gameObject);
		Project2App.instance.mapManager.RemoveLockInputMenuList(base.gameObject);
		Singleton<GUIRoot>.instance.RemoveOpenUI(this);
	}

	public override void CloseEX()
	{
		base.CloseEX();
		// Moves the whole hierarchy to the TouchDisabled layer; Open moves it back to GUI.
		WelriNia.ChangeLayersRecursively(base.transform, "TouchDisabled");
	}

	private void OnEnable()
	{
		// Scroll handlers are added here and removed in OnDisable, so each enable leaves exactly
		// one subscription per list.
		this.m_ServerRankListController.m_ScrollableArea.OnScroll += new Action<tk2dUIScrollableArea>(this.m_ServerRankListController.OnScroll);
		this.m_FriendRankListController.m_ScrollableArea.OnScroll += new Action<tk2dUIScrollableArea>(this.m_FriendRankListController.OnScroll);
	}

	private void OnDisable()
	{
		this.m_ServerRankListController.m_ScrollableArea.OnScroll -= new Action<tk2dUIScrollableArea>(this.m_ServerRankListController.OnScroll);
		this.m_FriendRankListController.m_ScrollableArea.OnScroll -= new Action<tk2dUIScrollableArea>(this.m_FriendRankListController.OnScroll);
	}

	public void InitUI()
	{
		this.m_ServerRankListController.InitList();
		this.m_ServerRankListController.CreateListGraphics();
		this.m_ServerRankListController.UpdateListGraphics();
		this.m_ServerRankListController.RefreshAllListObject();
		this.m_FriendRankListController.InitList();
		this.m_FriendRankListController.CreateListGraphics();
		this.m_FriendRankListController.UpdateListGraphics();
		this.m_FriendRankListController.RefreshAllListObject();
		this.m_PersonalRankTitleText.text = GameDataDB.StrID(3904);
		Vector3 localPosition = this.m_NowStageArrow.transform.localPosition;
		// Places the stage arrow just past the stage label: half the label's rendered width plus
		// 10 units.
		localPosition.x = this.m_NowStage.GetComponent<Renderer>().bounds.extents.x + 10f;
		this.m_NowStageArrow.transform.localPosition = localPosition;
		TrophyData trophyData = new TrophyData();
		// Each slot i shows Score plus 1 from PvpLvDB entry i as its amount, or 0 when that entry
		// is missing; for example, Score 199 shows 200. The same TrophyData object is passed to
		// every slot.
		for (int i = 0; i < this.m_TrophySlots.Length; i++)
		{
			S_PvpLv_Tmp data = GameDataDB.PvpLvDB.GetData(i);
			if (data == null)
			{
				trophyData.m_Amount = 0;
			}
			else
			{
				trophyData.m_Amount = data.Score + 1;
			}
			trophyData.m_Index = i;
			trophyData.m_Name = GameDataDB.StrID(3905 + i);
			this.m_TrophySlots[i].SetData(trophyData);
		}
	}

	public void UpdatePersonalRank()
	{
		this.m_PersonalRankText.text = this.m_RankSystem.m_MyRank.ToString();
		// Ranks 1 to 3 get their own gradients and the larger font size of 470. Any other value,
		// including 0, gets the normal gradient at 280.
		switch (this.m_RankSystem.m_MyRank)
		{
		case 1:
			this.m_PersonalRankText.colorGradient = RankGradient.GetFirstGradient();
			break;
		case 2:
			this.m_PersonalRankText.colorGradient = RankGradient.GetSecondGradient();
			break;
		case 3:
			this.m_PersonalRankText.colorGradient = RankGradient.GetThirdGradient();
			break;
		default:
			this.m_PersonalRankText.colorGradient = RankGradient.GetNormalGradient();
			break;
		}
		if (this.m_RankSystem.m_MyRank >= 1 && this.m_RankSystem.m_MyRank <= 3)
		{
			this.m_PersonalRankText.fontSize = 470f;
		}
		else
		{
			this.m_PersonalRankText.fontSize = 280f;
		}
	}

	public void UpdateRankStage()
	{
		int pvpExp = Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp;
		int trophyIndex = 0;
		// A mismatch between the slot count and the PvpLvDB size is only logged, and the method
		// continues either way.
		if (this.m_TrophySlots.Length != GameDataDB.PvpLvDB.GetDataSize())
		{
			WelriNia.DebugErrorLogForUnityEditor("數量不符!!");
		}
		// Every slot is reset first, so only the current stage's slot stays raised.
		for (trophyIndex = 0; trophyIndex < this.m_TrophySlots.Length; trophyIndex++)
		{
			this.m_TrophySlots[trophyIndex].ResetContentPos();
		}
		trophyIndex = WelriNia.GetTrophyIndex(pvpExp);
		this.m_TrophySlots[trophyIndex].MoveUpContentPos();
		Vector3 localPosition;
		float x = this.m_TrophySlots[trophyIndex].transform.localPosition.x;
		localPosition = this.m_NowStage.transform.localPosition;
		// Moves the stage label to 8 units left of the current slot's x.
		localPosition.x = x - 8f;
		this.m_NowStage.transform.localPosition = localPosition;
	}

	private void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		this.CloseEX();
	}

	private void OnPressTagBtn(tk2dUIToggleButtonGroup toggleButtonGroup)
	{
		for (int i = 0; i < 4; i++)
		{
			// Only the first two tab labels are recoloured: the selected one in the lighter colour
			// and the other in grey.
			if (i < 2)
			{
				if (i != toggleButtonGroup.SelectedIndex)
				{
					toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().color = WelriNia.ConvertRGBToColor(130, 145, 150);
				}
				else
				{
					toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().color = WelriNia.ConvertRGBToColor(235, 230, 220);
				}
			}
		}
		// Both lists are hidden, then the one for the selected tab is shown; any other index
		// leaves both hidden. The friend list is rebuilt each time its tab is selected.
		this.m_ServerRankListController.m_ScrollableArea.gameObject.SetActive(false);
		this.m_FriendRankListController.m_ScrollableArea.gameObject.SetActive(false);
		switch (toggleButtonGroup.SelectedIndex)
		{
		case 0:
			this.m_ServerRankListController.m_ScrollableArea.gameObject.SetActive(true);
			break;
		case 1:
			this.m_FriendRankListController.InitList();
			this.m_FriendRankListController.m_ScrollableArea.gameObject.SetActive(true);
			break;
		}
	}

	private void OnMyRankButtonClick(tk2dUIItem uiItem)
	{
		// Finds the server-list row whose rank equals the player's rank and scrolls to it.
		int index = this.m_RankSystem.m_RankList.FindIndex((S_PVPChart x) => x.rank.Equals(this.m_RankSystem.m_MyRank));
		this.m_ServerRankListController.ScrollToIndex(index);
	}

	public void OnClickServerRankSlot(int roleDBID, Vector3 pos)
	{
		this.m_VisitRoleDBID = -1;
		// Clicking the player's own row leaves m_VisitRoleDBID at -1 and shows no command panel.
		if (roleDBID != Project2App.instance.roleSystem.GetRoleData().roleDBID)
		{
			this.m_CommandButton.ShowByType(ENU_GUILD_MEMBER_COMMAND.NOT_MEMBER, pos);
			this.m_VisitRoleDBID = roleDBID;
		}
	}

	public void OnClickFriendRankSlot(int roleDBID, Vector3 pos)
	{
		this.m_VisitRoleDBID = -1;
		if (roleDBID != Project2App.instance.roleSystem.GetRoleData().roleDBID)
		{
			// Works like the server handler, but opens the panel with the SAME_TITLE command type.
			this.m_CommandButton.ShowByType(ENU_GUILD_MEMBER_COMMAND.SAME_TITLE, pos);
			this.m_VisitRoleDBID = roleDBID;
		}
	}

	public void OnClickVisitButton(tk2dUIItem uiItem)
	{
		// When the request succeeds, records that the visit came from the rank menu and which tab
		// was open. It then unregisters the menu from GUIRoot without closing it.
		if (JsonSlot_Farm.VisitSomeone(this.m_VisitRoleDBID, ""))
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
			Project2App.instance.m_VisitSystem.m_VisitFrom = ENUM_VISIT_FROM.RANK;
			Project2App.instance.m_VisitSystem.m_TagIndex = this.m_ToggleButtonGroupTag.SelectedIndex;
			Singleton<GUIRoot>.instance.RemoveOpenUI(this);
		}
	}

	public void OnPracticeButtonClick(tk2dUIItem uiItem)
	{
		// Without at least one of item 13001, the player gets a message box and no combat is
		// prepared. Otherwise practice combat targets m_VisitRoleDBID.
		if (!Project2App.instance.roleSystem.GetRoleData().CheckItemEnough(13001, 1))
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1901), GameDataDB.StrID(1902), ENUM_MessageBoxType.OK);
			return;
		}
		JsonSlot_Combat.PrepareCombat(0, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice, -1, this.m_VisitRoleDBID, 0uL, 0u, false);
	}

	public void OnClickTrophyTipbutton(tk2dUIItem uiItem)
	{
		this.m_LoginRewardTitle.text = string.Format("-{0}-", GameDataDB.StrID(1010));
		int trophyIndex = WelriNia.GetTrophyIndex(Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp);
		// From here on, the index used is the clicked tip button's position in m_TrophyTipButton,
		// not the stage computed from pvpExp.
		trophyIndex = this.m_TrophyTipButton.FindIndex((tk2dUIItem x) => x.Equals(uiItem));
		// Each trophy has its own block of 100 gift box ids, and ROLE_MAX_LOGINBONUS consecutive
		// entries are read from it. For example, index 2 starts 200 ids past
		// TMP_GIFTBOX_LOGINBONUS_STARTID.
		int giftBoxStartId = GameDefine.TMP_GIFTBOX_LOGINBONUS_STARTID + trophyIndex * 100;
		for (int i = 0; i < GameDefine.ROLE_MAX_LOGINBONUS; i++)
		{
			S_GiftBox_Tmp data = GameDataDB.GiftBoxDB.GetData(giftBoxStartId + i);
			if (data == null)
			{
				WelriNia.DebugErrorLogForUnityEditor("取 giftbox 樣板錯誤, GUID:" + i.ToString());
			}
			// A missing gift box is logged and its line is left empty.
			this.m_LoginRewardText[i].text = (data != null) ? data.Name_CH : "";
		}
		this.m_EventRewardTitle.text = string.Format("-{0}-", GameDataDB.StrID(3918));
		// Resets the order cursor so that GetDataByOrder walks the events from the start.
		GameDataDB.EventDB.ResetByOrder();
		int dataSize = GameDataDB.EventDB.GetDataSize();
		int eventCount = 0;
		for (int k = 0; k < this.m_EventRewardText.Length; k++)
		{
			this.m_EventRewardText[k].text = "";
		}
		for (int j = 0; j < dataSize; j++)
		{
			S_Event_Tmp dataByOrder = GameDataDB.EventDB.GetDataByOrder();
			// An event belongs to this trophy when its GUID % 10 equals the trophy index and it is
			// marked to show on the tip. Each match fills two lines, the name and then the bonus
			// text, so six lines hold three events.
			if (dataByOrder.GetGUID() % 10 == trophyIndex && dataByOrder.ShowOnTip == 1)
			{
				this.m_EventRewardText[eventCount * 2].text = dataByOrder.Name_CH;
				this.m_EventRewardText[eventCount * 2 + 1].text = string.Format(GameDataDB.StrID(3919), dataByOrder.GoldBonus_All, dataByOrder.SPBonus_All);
				eventCount++;
			}
			// Stops once every pair of event lines is filled. Lines left over from an earlier tip
			// are cleared before the loop.
			if (eventCount >= this.m_EventRewardText.Length / 2)
			{
				break;
			}
		}
		Vector3 position = this.m_TrophyTipArrow.transform.position;
		// Lines the tip arrow up with the clicked trophy slot's tip sprite, keeping the arrow's
		// own y and z.
		position.x = this.m_TrophySlots[trophyIndex].m_TipSprite.transform.position.x;
		this.m_TrophyTipArrow.transform.position = position;
		this.m_TrophyTip.SetActive(true);
	}
}
