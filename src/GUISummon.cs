/*
 * Runs the summon menu, where the player buys gacha draws with soul points, gems or tickets on
 * three tabs that the code indexes as 0, 1 and 2. Awake and OpenEX collect item-mall rows per tab
 * into m_SummonData, and RefreshSlotAll filters and sorts them into show lists. Those lists feed
 * the soul and ticket virtual lists (the nested controllers) and a pooled row of gem slots built
 * by hand. A summon button checks citizen space and currency, sends JsonSlot_ItemMall.ItemMallBuy,
 * opens GUISummonAni and slides the list away with RefreshPos(false). Results queued by
 * AddSummonResultData are then shown one at a time by ShowNextSummonResult, which also steps the
 * displayed balance down during a batch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Holoville.HOTween;
using UnityEngine;
using Robot;

[Prefab("Prefabs/HUD/Menu/SummonMenu")]
public class GUISummon : Singleton<GUISummon>
{
	/// <summary>
	/// Active tab. Its integer value indexes m_SummonData, m_Filter, m_SummonButton,
	/// m_SummonButtonContent and m_Background, and OnTagToggleButtonGroupChange casts the toggle
	/// index straight to it, so Soul, Gem and Ticket line up with 0, 1 and 2.
	/// </summary>
	public ENUM_SummonType m_Type;

	/// <summary>
	/// Row the summon buttons act on. RefreshDescAndButtom reassigns it from the active tab's
	/// selection, and every summon handler sets it before buying.
	/// </summary>
	public S_ItemMall_Tmp m_NowItemMallTemplate;

	/// <summary>
	/// One entry per tab, indexed by (int)m_Type, like the two arrays below.
	/// </summary>
	public tk2dSlicedSprite[] m_Background = new tk2dSlicedSprite[3];

	public GameObject[] m_SummonButtonContent = new GameObject[3];

	public GUISummon.S_SummonButton[] m_SummonButton = new GUISummon.S_SummonButton[3];

	/// <summary>
	/// Set by SetCallCitizenList or CloseAndCallCitizenList just before CloseEX. Close then opens
	/// GUICitizenListNew_Full.
	/// </summary>
	private bool m_CallCitizenList;

	/// <summary>
	/// True from Awake until OpenDone. While it is set, OpenEX skips recollecting data and
	/// SetSelectSlotIDByGUID skips RefreshSlotAllByBuildingLv, because Awake has just done that
	/// work through OnTagToggleButtonGroupChange.
	/// </summary>
	private bool m_FirstOpen;

	/// <summary>
	/// Per-tab row lists. m_CollectData holds every matching item-mall row and m_TempShowData holds
	/// the filtered, sorted subset on screen. The soul controller's m_DisplayData is the same list
	/// object as index 0's m_TempShowData.
	/// </summary>
	private GUISummon.S_SummonData[] m_SummonData = new GUISummon.S_SummonData[3];

	/// <summary>
	/// Per-tab filter. Only index 0's m_Page is ever set (the browsed altar level minus one), and
	/// it affects SP-priced rows only.
	/// </summary>
	private GUISummon.S_SummonFilter[] m_Filter = new GUISummon.S_SummonFilter[3];

	/// <summary>
	/// Cleared after the first InitDiamondUI, so the recommended gem row is preselected once per
	/// menu instance.
	/// </summary>
	private bool m_FirstInitDiamondUI = true;

	/// <summary>
	/// Summon results waiting to be shown. ShowNextSummonResult consumes them from the front.
	/// </summary>
	private List<SummonResultData> m_ResultDataList = new List<SummonResultData>();

	/// <summary>
	/// Draws requested by the last purchase: 1, 10, or, for a ticket batch, the count from
	/// GetContinuousSummonMaxTimes.
	/// </summary>
	private int m_TotalSummonTimes;

	/// <summary>
	/// Results actually queued when StartSummonResultShow ran. If this differs from
	/// m_TotalSummonTimes, the closing ShowNextSummonResult call shows a space or SP message.
	/// </summary>
	private int m_FinalSummonTimes;

	/// <summary>
	/// Set by OnTicketContinuousSummon when the batch was limited by citizen space rather than by
	/// ticket count or the cap of ten. The message is shown once at the end of the results and the
	/// flag is then cleared.
	/// </summary>
	private bool m_TicketSummonNoEnoughSpace;

	/// <summary>
	/// Set by SetCallStore. Close then calls GUIItemMall.GoToGoods(1).
	/// </summary>
	private bool m_CallStore;

	public const int m_TimesMax = 10;

	/// <summary>
	/// Number of newbie-free gem rows found by the last gem CollectGachaData. GetShowDataByFilter
	/// treats GUIDs from 220 up to 220 plus this count minus one as that group.
	/// </summary>
	private int m_GachaNewbieFreeCount;

	/// <summary>
	/// True while a multi-draw batch plays. Each shown result then subtracts one draw's cost from
	/// the displayed balance.
	/// </summary>
	public bool m_ContinuousSummon;

	/// <summary>
	/// Displayed-balance snapshots. A batch start records them, ShowNextSummonResult steps them per
	/// result, and they are pushed to the property bar. The ticket buttons also snapshot gold, SP
	/// and gems so that gift-box rewards can be added on top.
	/// </summary>
	private int m_OriginalSoulPoint;

	private int m_OriginalDiamondPoint;

	/// <summary>
	/// Gem cost of one draw in a ten-draw, computed as GetTenSummonPrice() / 10 with integer
	/// division. For example, 2705 gives 270.
	/// </summary>
	private int m_DiamondCost;

	/// <summary>
	/// Ticket count snapshot for a ticket batch. It is decremented per shown result and written
	/// back into the role's ticket item.
	/// </summary>
	private int m_OriginalTiekct;

	/// <summary>
	/// RelationGUID of the ticket item used by the current batch, which is the item whose count is
	/// stepped down.
	/// </summary>
	private int m_TicketItemGUID;

	/// <summary>
	/// SP price of each soul show row in display order, filled by GetSoulCost and indexed with the
	/// soul list's m_NowClickID.
	/// </summary>
	private List<int> m_SoulCost = new List<int>();

	private int m_OriginalGold;

	/// <summary>
	/// True after SkipAllSummon. Gift-box rewards then update the property bar on every result
	/// instead of only adding to the snapshots.
	/// </summary>
	private bool m_SkipAll;

	private Vector3 m_TouchStartPos;

	private Vector3 m_TouchDirection;

	private bool m_TouchDirectionChosen;

	private bool m_TouchInDialAreaFlag;

	private bool m_DialRolling;

	public BoxCollider2D m_DialArea;

	public tk2dUIItem m_CloseButton;

	public tk2dUIItem m_ReturnButton;

	public GameObject m_InputMaskCollider;

	public tk2dSlicedSprite m_BG_Left;

	public tk2dSlicedSprite m_BG_Right;

	public tk2dSlicedSprite m_Title1Sprite;

	public tk2dSlicedSprite m_BlackMask;

	public GameObject m_GoodsContent;

	public GameObject m_GoodsContent_DownRefPos;

	/// <summary>
	/// Resting local position of m_GoodsContent, captured in Awake. RefreshPos(true) slides back to
	/// its y, and Close restores it outright.
	/// </summary>
	private Vector3 m_GoodsContentOriPos;

	public GameObject m_SummonAniMenu_RefPos;

	public GameObject m_SummonResultMenu_RefPos;

	public GameObject m_TagContent;

	public TextMesh m_TitleText;

	public tk2dCameraAnchor m_CameraAnchorUpperLeft;

	public GameObject m_propertyContent;

	private GUIPropertyContent m_propContScript;

	public tk2dCameraAnchor m_CameraAnchorUpperRight;

	public tk2dCameraAnchor m_CameraAnchorMiddleCenter;

	public tk2dBaseSprite m_TicketCountSprite;

	public TMPro.TextMeshPro m_TicketCountText;

	public tk2dUIToggleButtonGroup m_TagToggleButtonGroup;

	public GameObject m_TenDiscountEffect;

	public SmartTextMesh m_DescText;

	public TextMesh m_NeedLvText;

	public tk2dUIItem m_GoIntensifyButton;

	public tk2dSlicedSprite m_DiamondNewContent;

	public GameObject m_DiamondMoveContent;

	public GameObject m_DiamondListItemRefObj;

	public GameObject m_DiamondListItemRefObj_Big;

	public tk2dUIScrollableArea m_ScrollableAreaDiamondList;

	public tk2dSprite m_DiamondArrowL;

	public tk2dSprite m_DiamondArrowR;

	/// <summary>
	/// Active gem slots in layout order. DiamondCheckIfShowNew walks them in parallel with
	/// m_SummonData[1].m_TempShowData by index.
	/// </summary>
	private List<cUI_SummonByMoneySlot> m_DiamondListItems = new List<cUI_SummonByMoneySlot>();

	/// <summary>
	/// Hidden gem slots kept for reuse, one pool per size. RemoveDiamondSlot fills the pools and
	/// GetDiamondSlotFromTemp drains them, so slot objects are not instantiated twice.
	/// </summary>
	private List<cUI_SummonByMoneySlot> m_DiamondItemsTemp = new List<cUI_SummonByMoneySlot>();

	private List<cUI_SummonByMoneySlot> m_BigDiamondItemsTemp = new List<cUI_SummonByMoneySlot>();

	/// <summary>
	/// Index of the selected gem row in the gem show list. The gem summon buttons and
	/// RefreshDescAndButtom read the row through it.
	/// </summary>
	private int m_DiamondNowClickDataIndex;

	/// <summary>
	/// GUID of the selected gem row. RefreshDiamondSelectContent highlights the slot carrying this
	/// GUID.
	/// </summary>
	private int m_DiamondNowClickDataGUID = -1;

	/// <summary>
	/// Show-list index whose upgrade button was pressed, or -1 before any press.
	/// AutoClickSlotAfterBuyUpgrade selects that row.
	/// </summary>
	private int m_DiamondNowUpgradeClickID = -1;

	/// <summary>
	/// Index that RefreshDiamondSelectContent last highlighted. When it equals the current index,
	/// that method returns at once.
	/// </summary>
	private int m_DiamondLastClickID = -1;

	private string m_DiamondNowClickLocalID;

	private float m_DiamondSpacingX;

	/// <summary>
	/// Horizontal step per gem slot: the reference collider width plus m_DiamondSpacingX, computed
	/// in Awake.
	/// </summary>
	private float m_DiamondButtonX;

	private float m_DiamondBigButtonX;

	public TextMesh m_GachaLvTitle;

	public TextMesh m_GachaNote;

	public tk2dUIProgressBar m_GachaProgBar;

	public TMPro.TextMeshPro m_GachaProgNumText;

	/// <summary>
	/// Altar level the player is browsing on the soul tab. It can differ from the stored
	/// ChooseSummonLV until sent, and while it differs the soul summon buttons stay disabled.
	/// </summary>
	public int m_NowChooseSummonLV;

	public tk2dUIItem m_AddSummonLVButton;

	public tk2dUIItem m_ReduceSummonLVButton;

	public tk2dUIItem m_SendSummonLVButton;

	private TextMesh m_SoulSummonTitle;

	public GameObject m_MoveContentParent;

	public GUISummon.MoneyDynamicListController m_SoulDynamicListController;

	public GUISummon.TicketDynamicListController m_TicketDynamicListController;

	/// <summary>
	/// True while a StartMoveX slide runs. ChangeChooseSummonLV ignores clicks during that time.
	/// </summary>
	private bool bIsMoveSummonContentEffect;

	/// <summary>
	/// Slide distance and duration for the altar-level change effect.
	/// </summary>
	public float m_MoveX = 2000f;

	public float m_MoveTime = 0.6f;

	public Vector3 m_DiamondMoveContentOriLocalPos
	{
		get;
		private set;
	}

	private void InitDiamondUI()
	{
		// Gem gacha level from the role. The gem row for level n has GUID 200 + n - 1, so level 3
		// gives 202.
		int recommendLV = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_IM;
		if (this.m_FirstInitDiamondUI)
		{
			int guid = 200 + recommendLV - 1;
			this.m_DiamondNowClickDataGUID = guid;
			this.SetSelectDiamondSlotIDByGUID(guid);
			this.m_FirstInitDiamondUI = false;
		}
		int expValue = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaExp_IM;
		this.m_GachaNote.text = GameDataDB.StrID(3121);
		this.m_GachaLvTitle.text = string.Format(GameDataDB.StrID(3120), recommendLV);
		// The level is clamped to 5 and made zero-based, so the FunctionSwitch key runs from 10 to
		// 14. Level 7 reads key 14 and level 1 reads key 10. A missing row shows a full bar with
		// string 3123.
		if (recommendLV > 5)
		{
			recommendLV = 5;
		}
		recommendLV--;
		S_FunctionSwitch_Tmp data = GameDataDB.FunctionSwitchDB.GetData(10 + recommendLV);
		if (data == null)
		{
			this.m_GachaProgNumText.text = GameDataDB.StrID(3123);
			this.m_GachaProgBar.Value = 1f;
		}
		else
		{
			this.m_GachaProgNumText.text = expValue.ToString() + " / " + data.Value1.ToString();
			// The bar fills to exp over the row's Value1; for example, 30 of 120 gives 0.25.
			this.m_GachaProgBar.Value = ((float)expValue / (float)data.Value1);
		}
		// Each handler is removed before it is added, so it is attached only once.
		this.m_ScrollableAreaDiamondList.OnScroll -= new Action<tk2dUIScrollableArea>(this.UpdateDiamondOnScroll);
		this.m_ScrollableAreaDiamondList.OnScroll += new Action<tk2dUIScrollableArea>(this.UpdateDiamondOnScroll);
		this.m_ScrollableAreaDiamondList.OnScroll -= new Action<tk2dUIScrollableArea>(this.DiamondCheckIfShowNew);
		this.m_ScrollableAreaDiamondList.OnScroll += new Action<tk2dUIScrollableArea>(this.DiamondCheckIfShowNew);
	}

	/// <summary>
	/// Hides the left arrow at scroll start and the right arrow at scroll end, and hides both when
	/// the content fits in the visible area.
	/// </summary>
	public void UpdateDiamondOnScroll(tk2dUIScrollableArea scrollableArea)
	{
		this.m_DiamondArrowL.gameObject.SetActive(true);
		this.m_DiamondArrowR.gameObject.SetActive(true);
		if (scrollableArea.ContentLength <= scrollableArea.VisibleAreaLength)
		{
			this.m_DiamondArrowL.gameObject.SetActive(false);
			this.m_DiamondArrowR.gameObject.SetActive(false);
		}
		else if (scrollableArea.Value <= 0f)
		{
			this.m_DiamondArrowL.gameObject.SetActive(false);
		}
		else if (scrollableArea.Value >= 1f)
		{
			this.m_DiamondArrowR.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Clears the new mark of each gem row whose slot graphic lies inside the scroll area's
	/// collider, meaning it has been seen. Slots and show rows are paired by position. The point's
	/// z is copied from the bounds so only x and y decide containment. Game data is saved after
	/// each cleared mark.
	/// </summary>
	public void DiamondCheckIfShowNew(tk2dUIScrollableArea scrollableArea)
	{
		Bounds bounds = scrollableArea.gameObject.GetComponent<BoxCollider>().bounds;
		int index = 0;
		foreach (cUI_SummonByMoneySlot current in this.m_DiamondListItems)
		{
			S_ItemMall_Tmp itemMall = this.m_SummonData[1].m_TempShowData[index];
			if (WelriNia.CheckIfIsNewGacha(itemMall.GetGUID()))
			{
				Transform buttonGraphic = current.m_Base.transform.Find("ButtonGraphic").transform;
				Vector3 point = new Vector3(buttonGraphic.position.x, buttonGraphic.position.y, bounds.center.z);
				if (bounds.Contains(point))
				{
					Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewGachaGUID(itemMall.GetGUID());
					Project2App.instance.m_GameDataManager.SaveData();
				}
			}
			index++;
		}
	}

	/// <summary>
	/// Resyncs the selected GUID from the selected index after the show list changes. An index past
	/// the end falls back to 0, and an empty list leaves both values unchanged.
	/// </summary>
	public void DiamondInitClickGUID()
	{
		List<S_ItemMall_Tmp> showData = this.m_SummonData[1].m_TempShowData;
		if (showData == null || showData.Count == 0)
		{
			return;
		}
		if (this.m_DiamondNowClickDataIndex >= showData.Count)
		{
			this.m_DiamondNowClickDataIndex = 0;
		}
		S_ItemMall_Tmp itemMall = showData[this.m_DiamondNowClickDataIndex];
		if (itemMall == null)
		{
			return;
		}
		this.m_DiamondNowClickDataGUID = itemMall.GetGUID();
	}

	/// <summary>
	/// Lays gem slots out left to right from the reference objects. Rows with MaxBuyCount of 0 or
	/// more use the wide prefab and its width. Does nothing while slots exist, which is why
	/// RefreshSlotAll calls RemoveDiamondSlot first.
	/// </summary>
	public void CreateDiamondSlot()
	{
		if (this.m_DiamondListItems.Count > 0)
		{
			return;
		}
		float offsetX = 0f;
		int count = this.m_SummonData[1].m_TempShowData.Count;
		for (int i = 0; i < count; i++)
		{
			S_ItemMall_Tmp itemMall = this.m_SummonData[1].m_TempShowData[i];
			if (itemMall != null)
			{
				bool isBig = false;
				float slotWidth = this.m_DiamondButtonX;
				GameObject refObj = this.m_DiamondListItemRefObj;
				if (itemMall.MaxBuyCount >= 0)
				{
					isBig = true;
					refObj = this.m_DiamondListItemRefObj_Big;
					slotWidth = this.m_DiamondBigButtonX;
				}
				// Reuses a pooled slot of the same size when one is available. Otherwise it clones
				// the reference under the same parent, shifted right by the width laid out so far.
				cUI_SummonByMoneySlot slot = this.GetDiamondSlotFromTemp(isBig);
				if (slot == null)
				{
					GameObject slotObj = UnityEngine.Object.Instantiate<GameObject>(refObj);
					slotObj.name = refObj.name.ToString() + i;
					slotObj.transform.parent = refObj.transform.parent;
					slotObj.transform.localScale = refObj.transform.localScale;
					slotObj.transform.localPosition = new Vector3(refObj.transform.localPosition.x + offsetX, refObj.transform.localPosition.y, refObj.transform.localPosition.z);
					slot = new cUI_SummonByMoneySlot();
					slot.Init(slotObj, i);
					slot.m_IsBigSlot = isBig;
				}
				WelriNia.GetItemMallBuyCount(itemMall);
				slot.SetData(itemMall);
				slot.m_Base.gameObject.SetActive(true);
				// Click handlers are removed then added each time a slot is placed, so pooled
				// slots keep only one of each.
				slot.m_Base.OnClickUIItem -= new Action<tk2dUIItem>(this.OnDiamondSlotButtonClick);
				slot.m_Base.OnClickUIItem += new Action<tk2dUIItem>(this.OnDiamondSlotButtonClick);
				slot.m_UpgradeButton.OnClickUIItem -= new Action<tk2dUIItem>(this.DiamondOnSlotUpgradeButtonClick);
				slot.m_UpgradeButton.OnClickUIItem += new Action<tk2dUIItem>(this.DiamondOnSlotUpgradeButtonClick);
				this.m_DiamondListItems.Add(slot);
				offsetX += slotWidth;
			}
		}
		// Content length is the sum of slot widths. For example, two normal slots of 180 and one
		// wide slot of 260 give 620.
		this.m_ScrollableAreaDiamondList.ContentLength = offsetX;
		// The reference objects serve only as templates, so they are hidden once the clones exist.
		this.m_DiamondListItemRefObj.SetActive(false);
		this.m_DiamondListItemRefObj_Big.SetActive(false);
	}

	/// <summary>
	/// Moves every active gem slot into the pool for its size and hides it, leaving
	/// m_DiamondListItems empty.
	/// </summary>
	public void RemoveDiamondSlot()
	{
		while (this.m_DiamondListItems.Count != 0)
		{
			cUI_SummonByMoneySlot slot = this.m_DiamondListItems[0];
			if (slot.m_IsBigSlot)
			{
				this.m_BigDiamondItemsTemp.Add(slot);
			}
			else
			{
				this.m_DiamondItemsTemp.Add(slot);
			}
			slot.m_Base.gameObject.SetActive(false);
			this.m_DiamondListItems.RemoveAt(0);
		}
	}

	/// <summary>
	/// Disabling adds this menu's object to each slot's disable list and stops scrolling. Enabling
	/// removes the object again.
	/// </summary>
	public void AllDiamondSlotSetEnable(bool bEnable)
	{
		foreach (cUI_SummonByMoneySlot current in this.m_DiamondListItems)
		{
			if (bEnable)
			{
				current.RemoveBaseDisableBaseCallList(Singleton<GUISummon>.instance.gameObject);
			}
			else
			{
				current.AddBaseDisableBaseCallList(Singleton<GUISummon>.instance.gameObject);
			}
		}
		this.m_ScrollableAreaDiamondList.enabled = bEnable;
	}

	/// <summary>
	/// Takes the first pooled slot of the requested size and activates it. Returns null when that
	/// pool is empty.
	/// </summary>
	public cUI_SummonByMoneySlot GetDiamondSlotFromTemp(bool isBig)
	{
		cUI_SummonByMoneySlot slot = null;
		if (isBig)
		{
			if (this.m_BigDiamondItemsTemp.Count > 0)
			{
				slot = this.m_BigDiamondItemsTemp[0];
				this.m_BigDiamondItemsTemp.RemoveAt(0);
			}
		}
		else if (this.m_DiamondItemsTemp.Count > 0)
		{
			slot = this.m_DiamondItemsTemp[0];
			this.m_DiamondItemsTemp.RemoveAt(0);
		}
		if (slot != null)
		{
			slot.m_Base.gameObject.SetActive(true);
		}
		return slot;
	}

	/// <summary>
	/// First hides slots whose GUID is no longer in the show list. Then it refills and repositions
	/// the remaining slots in show-list order and recomputes the content length from them alone.
	/// </summary>
	public void RefreshDiamondSlot()
	{
		int count = this.m_SummonData[1].m_TempShowData.Count;
		foreach (cUI_SummonByMoneySlot current in this.m_DiamondListItems)
		{
			bool notShown = true;
			for (int i = 0; i < count; i++)
			{
				S_ItemMall_Tmp itemMall = this.m_SummonData[1].m_TempShowData[i];
				if (itemMall != null && current.m_GUID == itemMall.GetGUID())
				{
					notShown = false;
					break;
				}
			}
			if (notShown)
			{
				current.m_Base.gameObject.SetActive(false);
			}
		}
		float offsetX = 0f;
		for (int j = 0; j < count; j++)
		{
			S_ItemMall_Tmp pItemMallTemplate = this.m_SummonData[1].m_TempShowData[j];
			if (pItemMallTemplate != null)
			{
				int slotIndex = this.m_DiamondListItems.FindIndex((cUI_SummonByMoneySlot r) => r.m_GUID.Equals(pItemMallTemplate.GetGUID()));
				if (slotIndex >= 0)
				{
					float slotWidth = this.m_DiamondButtonX;
					GameObject refObj = this.m_DiamondListItemRefObj;
					if (pItemMallTemplate.MaxBuyCount >= 0)
					{
						refObj = this.m_DiamondListItemRefObj_Big;
						slotWidth = this.m_DiamondBigButtonX;
					}
					WelriNia.GetItemMallBuyCount(pItemMallTemplate);
					this.m_DiamondListItems[slotIndex].SetData(pItemMallTemplate);
					this.m_DiamondListItems[slotIndex].m_Base.gameObject.SetActive(true);
					this.m_DiamondListItems[slotIndex].m_Base.transform.localPosition = new Vector3(refObj.transform.localPosition.x + offsetX, refObj.transform.localPosition.y, refObj.transform.localPosition.z);
					offsetX += slotWidth;
				}
			}
		}
		this.m_ScrollableAreaDiamondList.ContentLength = offsetX;
	}

	/// <summary>
	/// Selects by GUID only when the GUID is in the gem show list; otherwise the selection stays as
	/// it was.
	/// </summary>
	public void SetSelectDiamondSlotIDByGUID(int GUID)
	{
		int index = this.m_SummonData[1].m_TempShowData.FindIndex((S_ItemMall_Tmp r) => r.GUID.Equals(GUID));
		if (index < 0)
		{
			return;
		}
		this.SetDiamondNowClickID(index);
		this.RefreshDiamondSelectContent();
	}

	public void SetDiamondNowClickID(int ClickID)
	{
		if (ClickID < 0)
		{
			return;
		}
		this.m_DiamondNowClickDataIndex = ClickID;
	}

	/// <summary>
	/// Highlights the slot whose GUID equals m_DiamondNowClickDataGUID. Because of the early return
	/// on an unchanged index, a caller that changes only the GUID gets no new highlight.
	/// </summary>
	private void RefreshDiamondSelectContent()
	{
		if (this.m_DiamondListItems == null || this.m_DiamondListItems.Count == 0 || this.m_DiamondLastClickID == this.m_DiamondNowClickDataIndex)
		{
			return;
		}
		if (this.m_DiamondNowClickDataIndex >= this.m_DiamondListItems.Count)
		{
			this.m_DiamondNowClickDataIndex = 0;
		}
		int slotIndex = this.m_DiamondListItems.FindIndex((cUI_SummonByMoneySlot r) => r.m_GUID.Equals(this.m_DiamondNowClickDataGUID));
		if (slotIndex < 0 || slotIndex >= this.m_DiamondListItems.Count)
		{
			return;
		}
		foreach (cUI_SummonByMoneySlot current in this.m_DiamondListItems)
		{
			current.SetSelectContentVisible(false);
		}
		this.m_DiamondListItems[slotIndex].SetSelectContentVisible(true);
		this.m_DiamondLastClickID = this.m_DiamondNowClickDataIndex;
	}

	/// <summary>
	/// Jumps to a gem row by item-mall GUID. Logs an error and stops if the table has no such row.
	/// </summary>
	public void ScrollDiamondSlot(int GUID)
	{
		S_ItemMall_Tmp data = GameDataDB.ItemMallDB.GetData(GUID);
		if (data == null)
		{
			Debug.LogError("ScrollDiamondSlot 取不到 itemmall 樣板,GUID:" + GUID);
			return;
		}
		this.ScrollDiamondSlot(data);
	}

	/// <summary>
	/// Switches to the gem tab, rebuilds data and slots, and scrolls so the target row sits at the
	/// left edge. A row missing from the show list falls back to index 0. Opens the menu if it is
	/// not already active.
	/// </summary>
	public void ScrollDiamondSlot(S_ItemMall_Tmp itemMallTmp)
	{
		this.CollectGachaDataAll();
		this.CreateDiamondSlot();
		this.m_TagToggleButtonGroup.SelectedIndex = 1;
		this.m_Type = ENUM_SummonType.Gem;
		this.RefreshSlotAll();
		this.OnTagToggleButtonGroupChange(this.m_TagToggleButtonGroup);
		int index = this.m_SummonData[1].m_TempShowData.FindIndex((S_ItemMall_Tmp x) => x.GetGUID().Equals(itemMallTmp.GetGUID()));
		if (index == -1)
		{
			index = 0;
		}
		// The offset is the total width of the slots before the target. Here a slot counts as wide
		// only when MaxBuyCount is above 0. For example, two normal slots of 180 before the target
		// in content of 900 give Value 360 / 900 = 0.4.
		float scrollX = 0f;
		for (int i = 0; i < index; i++)
		{
			if (this.m_SummonData[1].m_TempShowData[i].MaxBuyCount > 0)
			{
				scrollX += this.m_DiamondBigButtonX;
			}
			else
			{
				scrollX += this.m_DiamondButtonX;
			}
		}
		this.m_DiamondNowClickDataGUID = itemMallTmp.GetGUID();
		this.m_DiamondNowClickDataIndex = index;
		this.m_ScrollableAreaDiamondList.Value = scrollX / this.m_ScrollableAreaDiamondList.ContentLength;
		this.SetSelectDiamondSlotIDByGUID(this.m_DiamondNowClickDataGUID);
		if (!base.gameObject.activeInHierarchy)
		{
			this.OpenEX();
		}
	}

	/// <summary>
	/// Finds the gem slot containing the clicked item and maps the slot's GUID back to a show-list
	/// index. It stores both, then refreshes the description, the highlight and the button pop.
	/// </summary>
	private void OnDiamondSlotButtonClick(tk2dUIItem uiItem)
	{
		int slotIndex = 0;
		foreach (cUI_SummonByMoneySlot current in this.m_DiamondListItems)
		{
			if (uiItem.transform.IsChildOf(current.m_Base.transform))
			{
				break;
			}
			slotIndex++;
		}
		cUI_SummonByMoneySlot pDiamondSlot = this.m_DiamondListItems[slotIndex];
		if (pDiamondSlot == null)
		{
			return;
		}
		List<S_ItemMall_Tmp> showData = this.m_SummonData[1].m_TempShowData;
		if (showData == null || showData.Count == 0)
		{
			return;
		}
		int dataIndex = showData.FindIndex((S_ItemMall_Tmp r) => r.GUID.Equals(pDiamondSlot.m_GUID));
		if (dataIndex < 0 || dataIndex >= showData.Count)
		{
			return;
		}
		this.m_DiamondNowClickDataGUID = pDiamondSlot.m_GUID;
		this.m_DiamondNowClickDataIndex = dataIndex;
		Singleton<GUISummon>.instance.RefreshDescAndButtom();
		this.RefreshDiamondSelectContent();
		this.ScaleButton();
	}

	/// <summary>
	/// Asks the player to confirm buying the instant gacha-upgrade product for the gem slot whose
	/// upgrade button was pressed. The shown price is DiscountPrice unless that is -1.
	/// </summary>
	private void DiamondOnSlotUpgradeButtonClick(tk2dUIItem uiItem)
	{
		int index = 0;
		int foundIndex = -1;
		foreach (cUI_SummonByMoneySlot current in this.m_DiamondListItems)
		{
			if (uiItem.transform.IsChildOf(current.m_Base.transform))
			{
				foundIndex = index;
				break;
			}
			index++;
		}
		if (this.m_SummonData[1].m_TempShowData[foundIndex] == null)
		{
			return;
		}
		this.m_DiamondNowUpgradeClickID = foundIndex;
		S_ItemMall_Tmp data = GameDataDB.ItemMallDB.GetData(GameDefine.ITEMMALL_INSTANTLY_SUMMON_UPGRADE_ITEMMALL);
		if (data == null)
		{
			return;
		}
		int price = data.Price;
		if (data.DiscountPrice != -1)
		{
			price = data.DiscountPrice;
		}
		int totalPrice = price;
		Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), string.Empty));
		Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3104), new object[]
		{
			totalPrice,
			WelriNia.GetMoneyStringByType(data.MoneyType),
			4
		}));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(this.OnDiamondUpgradeOKClick));
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}

	/// <summary>
	/// After confirmation, buys the upgrade product. If a positive price exceeds the item-mall
	/// balance, it instead registers this menu in GUIItemMall.m_WaitCloseUIList and opens the
	/// top-up box.
	/// </summary>
	protected void OnDiamondUpgradeOKClick(tk2dUIItem uiItem)
	{
		if (this.m_DiamondNowUpgradeClickID < 0 || this.m_DiamondNowUpgradeClickID > this.m_SummonData[1].m_TempShowData.Count)
		{
			return;
		}
		if (this.m_SummonData[1].m_TempShowData[this.m_DiamondNowUpgradeClickID] == null)
		{
			return;
		}
		S_ItemMall_Tmp upgradeItem = null;
		upgradeItem = GameDataDB.ItemMallDB.GetData(GameDefine.ITEMMALL_INSTANTLY_SUMMON_UPGRADE_ITEMMALL);
		if (upgradeItem == null)
		{
			return;
		}
		int price = upgradeItem.Price;
		if (upgradeItem.DiscountPrice != -1)
		{
			price = upgradeItem.DiscountPrice;
		}
		int totalPrice = price;
		if (totalPrice > 0)
		{
			if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < totalPrice)
			{
				Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUISummon>.instance);
				Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144), new object[0]));
				Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419), new object[0]));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick));
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick));
				Singleton<GUIOKCancelBox>.instance.OpenEX();
				return;
			}
		}
		JsonSlot_ItemMall.ItemMallBuy(GameDefine.ITEMMALL_INSTANTLY_SUMMON_UPGRADE_ITEMMALL, 1, 0, 0, 0, 0);
	}

	/// <summary>
	/// Selects the gem row whose upgrade was just bought. Does nothing if no upgrade button was
	/// pressed.
	/// </summary>
	public void AutoClickSlotAfterBuyUpgrade()
	{
		if (this.m_DiamondNowUpgradeClickID == -1)
		{
			return;
		}
		this.m_DiamondNowClickDataIndex = this.m_DiamondNowUpgradeClickID;
		this.m_DiamondNowClickDataGUID = this.m_SummonData[1].m_TempShowData[this.m_DiamondNowClickDataIndex].GUID;
		Singleton<GUISummon>.instance.RefreshDescAndButtom();
		this.RefreshDiamondSelectContent();
	}

	/// <summary>
	/// Queues one result. The first time a non-gift-box GUID appears, it is recorded as summoned
	/// and its citizen dialogue is added, so each GUID's dialogue is queued only once.
	/// </summary>
	public void AddSummonResultData(ENUM_GachaType gachaType, int GUID, int gachaLv)
	{
		SummonResultData summonResultData = new SummonResultData();
		summonResultData.gachaType = gachaType;
		summonResultData.GUID = GUID;
		summonResultData.gachaLv = gachaLv;
		this.m_ResultDataList.Add(summonResultData);
		if (gachaType != ENUM_GachaType.ENUM_GachaType_GiftBox && !Project2App.instance.m_GameDataManager.m_GameSystemData.IsInSummonedCitizen(GUID))
		{
			Singleton<GUIDialogue>.instance.AddCitizenDialogue(GUID);
			Project2App.instance.m_GameDataManager.m_GameSystemData.AddSummonedCitizen(GUID);
		}
	}

	/// <summary>
	/// Records how many results arrived and shows the first one. Later results come from
	/// SkipOneSummon, SkipAllSummon or further calls to ShowNextSummonResult.
	/// </summary>
	public void StartSummonResultShow()
	{
		if (this.m_ResultDataList.Count <= 0)
		{
			WelriNia.DebugErrorLogForUnityEditor("m_ResultDataList 資料數量錯誤");
		}
		this.m_FinalSummonTimes = this.m_ResultDataList.Count;
		this.ShowNextSummonResult();
	}

	/// <summary>
	/// Shows the front queued result, or finishes the sequence when the queue is empty.
	/// </summary>
	public void ShowNextSummonResult()
	{
		// While the result panel is open, the soul slot is reselected so the highlight follows
		// gachaLv_SP, which each soul result updates further down.
		if (Singleton<GUISummonResult>.instance.gameObject.activeInHierarchy)
		{
			Project2App.PlaySoundEffectOneShotByGUID(20111);
			Singleton<GUISummon>.instance.SetSelectSlotIDByGUID(this.m_NowItemMallTemplate.GetGUID());
		}
		// End of the sequence: buttons are unlocked, the animation panel gives way to the result
		// panel, and the SkipAllSummon repeat is stopped.
		if (this.m_ResultDataList.Count <= 0)
		{
			this.m_ContinuousSummon = false;
			this.SetButtonEnable(true);
			if (Singleton<GUISummonAni>.instance.gameObject.activeInHierarchy)
			{
				Singleton<GUISummonAni>.instance.Close();
			}
			if (!Singleton<GUISummonResult>.instance.gameObject.activeInHierarchy)
			{
				Singleton<GUISummonResult>.instance.Open();
			}
			Singleton<GUISummonResult>.instance.SetButtonEnable(true);
			if (base.IsInvoking("ShowNextSummonResult"))
			{
				base.CancelInvoke("ShowNextSummonResult");
			}
			// Fewer results than requested show message 146 when citizens are full and 141
			// otherwise. A ticket batch already cut to the free space reports 146 only through
			// m_TicketSummonNoEnoughSpace.
			if (this.m_FinalSummonTimes != this.m_TotalSummonTimes)
			{
				if (Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace() <= 0)
				{
					Singleton<GUIMessageFadeBar>.instance.ShowMessage(GameDataDB.StrID(146));
				}
				else
				{
					Singleton<GUIMessageFadeBar>.instance.ShowMessage(GameDataDB.StrID(141));
				}
			}
			else if (this.m_TicketSummonNoEnoughSpace)
			{
				Singleton<GUIMessageFadeBar>.instance.ShowMessage(GameDataDB.StrID(146));
				this.m_TicketSummonNoEnoughSpace = false;
			}
		}
		else
		{
			// During a batch, each result lowers the shown balance by one draw's cost: the
			// selected soul row's price, the per-draw gem cost, or one ticket. For example, ten
			// gem draws at 270 step 3000 down to 300.
			if (this.m_ContinuousSummon)
			{
				if (this.m_Type == ENUM_SummonType.Soul)
				{
					this.m_OriginalSoulPoint -= this.m_SoulCost[this.m_SoulDynamicListController.m_NowClickID];
					this.UpdateSPNumber(this.m_OriginalSoulPoint);
				}
				else if (this.m_Type == ENUM_SummonType.Gem)
				{
					this.m_OriginalDiamondPoint -= this.m_DiamondCost;
					this.UpdateItemMallPointNumber(this.m_OriginalDiamondPoint);
				}
				else if (this.m_Type == ENUM_SummonType.Ticket)
				{
					S_ItemData ticketItem = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(this.m_TicketItemGUID);
					this.m_OriginalTiekct--;
					ticketItem.count = this.m_OriginalTiekct;
					this.m_TicketDynamicListController.RefreshAllListObject();
				}
			}
			SummonResultData resultData = this.m_ResultDataList[0];
			Singleton<GUISummonResult>.instance.AddSummonGUID(resultData.gachaType, resultData.GUID);
			// The soul gacha level is taken from each result, so level-ups within a batch are
			// applied as they are shown.
			if (this.m_Type == ENUM_SummonType.Soul)
			{
				Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_SP = resultData.gachaLv;
			}
			if (Singleton<GUISummonAni>.instance.gameObject.activeInHierarchy)
			{
				Singleton<GUISummonAni>.instance.PlaySummonAni(resultData.gachaType, resultData.GUID);
				Singleton<GUISummonAni>.instance.SetButtonEnable(true);
			}
			// A ticket gift-box result adds its first gift's gold, SP or gem amount to the
			// snapshots. The property bar shows the new total per result only when skipping all.
			if (this.m_Type == ENUM_SummonType.Ticket && resultData.gachaType == ENUM_GachaType.ENUM_GachaType_GiftBox)
			{
				S_GiftBox_Tmp giftBox = GameDataDB.GiftBoxDB.GetData(resultData.GUID);
				if (giftBox != null)
				{
					S_GiftData gift = giftBox.Gifts[0];
					if (gift != null)
					{
						if (gift.Type == ENUM_GiftType.ENUM_GiftType_Gold)
						{
							this.m_OriginalGold += gift.Count;
							if (this.m_SkipAll)
							{
								Singleton<GUISummon>.instance.UpdateGoldNumber(this.m_OriginalGold);
							}
						}
						else if (gift.Type == ENUM_GiftType.ENUM_GiftType_SP)
						{
							this.m_OriginalSoulPoint += gift.Count;
							if (this.m_SkipAll)
							{
								Singleton<GUISummon>.instance.UpdateSPNumber(this.m_OriginalSoulPoint);
							}
						}
						else if (gift.Type == ENUM_GiftType.ENUM_GiftType_ItemmallPoint)
						{
							this.m_OriginalDiamondPoint += gift.Count;
							if (this.m_SkipAll)
							{
								Singleton<GUISummon>.instance.UpdateItemMallPointNumber(this.m_OriginalDiamondPoint);
							}
						}
					}
				}
			}
			// The front item is removed last so every read above sees the same result.
			this.m_ResultDataList.RemoveAt(0);
		}
	}

	public void SkipOneSummon()
	{
		// Shows the next result after one second.
		base.Invoke("ShowNextSummonResult", 1f);
	}

	public void SkipAllSummon()
	{
		// Shows a result every half second until the queue is empty, where ShowNextSummonResult
		// cancels the repeat. The animation panel is skipped and the result panel opened at once.
		base.InvokeRepeating("ShowNextSummonResult", 0.5f, 0.5f);
		Singleton<GUISummonAni>.instance.Close();
		Singleton<GUISummonResult>.instance.Open();
		this.m_SkipAll = true;
	}

	/// <summary>
	/// One-time setup in this order: read the stored altar level, register OnUpdateChooseSummonLV
	/// with roleSystem, measure slot widths, create per-tab data and filters, and wire the buttons.
	/// It then collects data before running the tab handler for the initially selected tab.
	/// </summary>
	protected virtual void Awake()
	{
		this.m_NowChooseSummonLV = Project2App.instance.roleSystem.GetRoleData().baseRoleData.ChooseSummonLV;
		this.m_SoulSummonTitle = this.m_TagToggleButtonGroup.ToggleBtns[0].transform.Find("Text").GetComponent<TextMesh>();
		this.UpdateSuolSummonTitle();
		Project2App.instance.roleSystem.m_UpdateSummonUI = new Action(this.OnUpdateChooseSummonLV);
		this.m_GoodsContentOriPos = this.m_GoodsContent.transform.localPosition;
		// Slot widths come from the reference objects' BoxColliders, so those colliders must match
		// the visible slot size for the layout to line up.
		this.m_DiamondButtonX = this.m_DiamondListItemRefObj.GetComponent<BoxCollider>().size.x + this.m_DiamondSpacingX;
		this.m_DiamondBigButtonX = this.m_DiamondListItemRefObj_Big.GetComponent<BoxCollider>().size.x + this.m_DiamondSpacingX;
		for (int i = 0; i < this.m_SummonData.Length; i++)
		{
			this.m_SummonData[i] = new GUISummon.S_SummonData();
		}
		for (int j = 0; j < this.m_Filter.Length; j++)
		{
			this.m_Filter[j] = new GUISummon.S_SummonFilter();
		}
		for (int k = 0; k < this.m_SummonButton.Length; k++)
		{
			this.m_SummonButton[k].m_ContinuousSummonText.text = GameDataDB.StrID(3105);
			this.m_SummonButton[k].m_SummonText.text = GameDataDB.StrID(3106);
		}
		// The gem tab's ten-draw label replaces the shared label set in the loop above.
		this.m_SummonButton[1].m_ContinuousSummonText.text = GameDataDB.StrID(3125);
		this.m_SummonButton[0].m_SummonButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnSoulSummonButtonClick);
		this.m_SummonButton[0].m_ContinuousSummonButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnSoulContinuousSummonButtonClick);
		this.m_SummonButton[1].m_SummonButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnGemSummonButtonClick);
		this.m_SummonButton[1].m_ContinuousSummonButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnGemContinuousSummonButtonClick);
		this.m_SummonButton[2].m_SummonButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnTicketSummonButtonClick);
		this.m_SummonButton[2].m_ContinuousSummonButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnTicketContinuousSummonButtonClick);
		this.m_AddSummonLVButton.OnClickUIItem += new Action<tk2dUIItem>(this.AddChooseSummonLV);
		this.m_ReduceSummonLVButton.OnClickUIItem += new Action<tk2dUIItem>(this.ReduceChooseSummonLV);
		this.m_SendSummonLVButton.OnClickUIItem += new Action<tk2dUIItem>(this.AskSendSummonLV);
		this.m_SoulDynamicListController.Init();
		this.m_SoulDynamicListController.SetLeftArrowVisible(false);
		this.m_SoulDynamicListController.SetRightArrowVisible(false);
		// The right arrow shows only while another soul page follows, that is while m_NowPage + 1
		// is below 3.
		if (this.m_SoulDynamicListController.m_NowPage + 1 < 3)
		{
			this.m_SoulDynamicListController.SetRightArrowVisible(true);
		}
		this.m_TicketDynamicListController.Init();
		this.CollectGachaDataAll();
		this.m_propContScript = this.m_propertyContent.GetComponent<GUIPropertyContent>();
		this.m_propContScript.m_DiamondAddBtn.OnClickUIItem += new Action<tk2dUIItem>(this.OnItemMallAddButtonClick);
		this.m_GoIntensifyButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnGoIntensifyButtonClick);
		this.m_FirstOpen = true;
		this.OnTagToggleButtonGroupChange(this.m_TagToggleButtonGroup);
	}

	private void Start()
	{
		this.InitPos();
		this.m_CloseButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnCloseButtonClick);
		this.m_ReturnButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnReturnButtonClick);
		this.m_TagToggleButtonGroup.OnChange += new Action<tk2dUIToggleButtonGroup>(this.OnTagToggleButtonGroupChange);
		// Tabs 1 and 2 get strings 3116 and 3117. Tab 0's label comes from UpdateSuolSummonTitle.
		for (int i = 1; i < 3; i++)
		{
			this.m_TagToggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().text = GameDataDB.StrID(3115 + i);
		}
		Camera screenCamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
		this.m_CameraAnchorUpperLeft.AnchorCamera = screenCamera;
		this.m_CameraAnchorUpperRight.AnchorCamera = screenCamera;
		this.m_CameraAnchorMiddleCenter.AnchorCamera = screenCamera;
		this.m_TitleText.text = GameDataDB.StrID(3107);
		this.m_NeedLvText.gameObject.SetActive(false);
		// The input mask, backgrounds, title, dial area and black mask are sized to the UI screen
		// size, with each background covering half the width.
		this.m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
		this.m_BG_Left.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2f, SpriteHelper.GetScreenHeightForUI());
		this.m_BG_Right.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2f, SpriteHelper.GetScreenHeightForUI());
		this.m_Title1Sprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.8f, this.m_Title1Sprite.dimensions.y);
		this.m_DialArea.size = new Vector2(SpriteHelper.GetScreenWidthForUI(), this.m_DialArea.size.y);
		this.m_BlackMask.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
		this.m_CallCitizenList = false;
		// A negative stored count means the barrack citizen count has not been initialised yet.
		if (WelriNia.m_LastBarrackCitizenCount < 0)
		{
			WelriNia.InitAssignedCitizenCount();
		}
	}

	private void OnEnable()
	{
		// Scroll handlers are attached here and detached in OnDisable, so each list has one
		// subscription per activation.
		this.m_SoulDynamicListController.m_ScrollableArea.OnScroll += new Action<tk2dUIScrollableArea>(this.m_SoulDynamicListController.OnScroll);
		this.m_TicketDynamicListController.m_ScrollableArea.OnScroll += new Action<tk2dUIScrollableArea>(this.m_TicketDynamicListController.OnScroll);
	}

	private void OnDisable()
	{
		this.m_SoulDynamicListController.m_ScrollableArea.OnScroll -= new Action<tk2dUIScrollableArea>(this.m_SoulDynamicListController.OnScroll);
		this.m_TicketDynamicListController.m_ScrollableArea.OnScroll -= new Action<tk2dUIScrollableArea>(this.m_TicketDynamicListController.OnScroll);
	}

	public override void OpenEX()
	{
		// Every open re-reads the stored altar level and re-registers the role-system callback
		// that Close clears. On opens after the first, it also recollects data, refreshes slots
		// and closes any summon panels left open.
		this.m_NowChooseSummonLV = Project2App.instance.roleSystem.GetRoleData().baseRoleData.ChooseSummonLV;
		Project2App.instance.roleSystem.m_UpdateSummonUI = new Action(this.OnUpdateChooseSummonLV);
		base.gameObject.SetActive(true);
		if (!this.m_FirstOpen)
		{
			this.CollectGachaDataAll();
			this.RefreshSlotAllByBuildingLv();
			this.UpdateChangeSummonUI(this.m_Type);
			Singleton<GUISummonAni>.instance.Close();
			Singleton<GUISummonResult>.instance.Close();
		}
		this.RefreshUIForType();
		this.RefreshDescAndButtom();
		base.OpenEX();
	}

	public override void Open()
	{
		Project2App.instance.PlayBGMusicByGUID(10011, -1f);
		// Locks map input until Close removes the lock, changes the music, and resets the close
		// and return buttons and the after-close targets.
		Project2App.instance.mapManager.AddLockInputMenuList(base.gameObject);
		this.UpdatePropertyValue();
		base.Open();
		this.ShowMoneyTop(false);
		this.m_CloseButton.gameObject.SetActive(true);
		this.m_ReturnButton.gameObject.SetActive(false);
		this.m_CallStore = false;
		this.m_CallCitizenList = false;
	}

	public override void OpenDone()
	{
		base.OpenDone();
		this.m_FirstOpen = false;
	}

	public override void Close()
	{
		base.Close();
		this.m_CloseButton.enabled = true;
		// Restores the list position and slot input, kills list scroll tweens by name and pauses
		// slot rotations. It then hands off to the citizen list or store if one was requested.
		this.m_GoodsContent.transform.localPosition = this.m_GoodsContentOriPos;
		this.RefreshUIForRefreshPos(true);
		this.AllDiamondSlotSetEnable(true);
		this.m_SoulDynamicListController.AllSlotSetEnable(true);
		this.m_TicketDynamicListController.AllSlotSetEnable(true);
		HOTween.Kill(this.m_SoulDynamicListController.m_ScrollableArea.name);
		HOTween.Kill(this.m_TicketDynamicListController.m_ScrollableArea.name);
		this.m_SoulDynamicListController.DisableLvUpEffect();
		this.PauseAni(true);
		Project2App.instance.mapManager.RemoveLockInputMenuList(base.gameObject);
		Project2App.instance.PlayBGMusicByGUID(10010, -1f);
		Project2App.instance.m_TextureManager.UnLoadTexture(MitTextureManager.ENUM_TextureType.ENUM_TextureType_Character);
		if (this.m_CallCitizenList)
		{
			Singleton<GUICitizenListNew_Full>.instance.OpenEX();
		}
		else if (this.m_CallStore)
		{
			Singleton<GUIItemMall>.instance.GoToGoods(1);
		}
		GUIHUD.instance.UpdateFreeGachaButton();
		// Cleared so role updates stop reaching the closed menu; OpenEX sets the callback again.
		Project2App.instance.roleSystem.m_UpdateSummonUI = null;
	}

	public override void CloseEX()
	{
		base.CloseEX();
		// Disables the close button so it cannot fire again while closing; Close turns it back on.
		this.m_CloseButton.enabled = false;
	}

	public void CloseAndCallCitizenList()
	{
		this.m_CallCitizenList = true;
		this.CloseEX();
	}

	public void OnGoIntensifyButtonClick(tk2dUIItem uiItem)
	{
		this.Close();
		Singleton<GUICitizenListNew_Full>.instance.OpenEX();
	}

	public void SetButtonEnable(bool bEnable)
	{
		this.m_CloseButton.enabled = bEnable;
		this.m_ReturnButton.enabled = bEnable;
		this.m_propContScript.SetEnable(bEnable);
	}

	public void PauseAni(bool bPause)
	{
		// Pauses or restarts each soul and gem slot's HOTween rotation through the tween id the
		// slot stores.
		foreach (cUI_SummonByMoneySlot current in this.m_SoulDynamicListController.m_SlotList)
		{
			string rotateAniName = current.m_RotateAniName;
			if (bPause)
			{
				HOTween.Pause(rotateAniName);
			}
			else
			{
				HOTween.Restart(rotateAniName);
			}
		}
		foreach (cUI_SummonByMoneySlot current2 in this.m_DiamondListItems)
		{
			string rotateAniName2 = current2.m_RotateAniName;
			if (bPause)
			{
				HOTween.Pause(rotateAniName2);
			}
			else
			{
				HOTween.Restart(rotateAniName2);
			}
		}
	}

	private void CollectGachaDataAll()
	{
		this.CollectGachaData(ENUM_SummonType.Soul);
		this.CollectGachaData(ENUM_SummonType.Gem);
		this.CollectGachaData(ENUM_SummonType.Ticket);
	}

	private void CollectGachaData(ENUM_SummonType emType)
	{
		// Rebuilds one tab's m_CollectData by walking the item-mall table in order. A row is kept
		// when its GUID is from 100 to 999, its service type lies in the gacha range, and its
		// money type fits the tab according to CheckSummonMoneyType.
		this.m_SummonData[(int)emType].m_CollectData.Clear();
		if (emType == ENUM_SummonType.Gem)
		{
			this.m_GachaNewbieFreeCount = 0;
		}
		int dataSize = GameDataDB.ItemMallDB.GetDataSize();
		GameDataDB.ItemMallDB.ResetByOrder();
		for (int i = 0; i < dataSize; i++)
		{
			S_ItemMall_Tmp itemMall = GameDataDB.ItemMallDB.GetDataByOrder();
			if (itemMall.GUID >= 100 && itemMall.GUID <= 999 && itemMall.ServiceType >= ENUM_ItemMallServiceType.ENUM_IMService_Gacha_SP && itemMall.ServiceType < ENUM_ItemMallServiceType.ENUM_IMService_Max && GUISummon.CheckSummonMoneyType(emType, itemMall.MoneyType))
			{
				// Ticket rows with a GUID above 303 appear only while the player owns at least one
				// of the related item.
				if (emType == ENUM_SummonType.Ticket && itemMall.GUID > 303)
				{
					S_ItemData itemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(itemMall.RelationGUID);
					if (itemData == null || itemData.count <= 0)
					{
						continue;
					}
				}
				// Until user guide 10 has played, the gem tab keeps only rows with the Gacha_IM
				// service type.
				if (emType != ENUM_SummonType.Gem || Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(10) || itemMall.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Gacha_IM)
				{
					// Newbie-free rows are counted so that GetShowDataByFilter knows the GUID
					// range from 220 to 220 + count - 1.
					if (itemMall.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Gacha_IMNewbieFree)
					{
						this.m_GachaNewbieFreeCount++;
					}
					this.m_SummonData[(int)emType].m_CollectData.Add(itemMall);
				}
			}
		}
	}

	private void RefreshUIForType()
	{
		// Shows only the active tab's button group and list. The gem tab also refreshes its level
		// bar, and the ticket tab reselects an owned ticket.
		GameObject[] summonButtonContent = this.m_SummonButtonContent;
		for (int i = 0; i < summonButtonContent.Length; i++)
		{
			GameObject content = summonButtonContent[i];
			content.SetActive(false);
		}
		switch (this.m_Type)
		{
		case ENUM_SummonType.Soul:
		case ENUM_SummonType.Gem:
		case ENUM_SummonType.Ticket:
			this.m_SummonButtonContent[(int)this.m_Type].SetActive(true);
			break;
		}
		this.m_SoulDynamicListController.DisableLvUpEffect();
		switch (this.m_Type)
		{
		case ENUM_SummonType.Soul:
			this.m_SoulDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
			this.m_ScrollableAreaDiamondList.gameObject.SetActive(false);
			this.m_TicketDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
			break;
		case ENUM_SummonType.Gem:
			this.m_SoulDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
			this.m_ScrollableAreaDiamondList.gameObject.SetActive(true);
			this.m_TicketDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
			this.InitDiamondUI();
			break;
		case ENUM_SummonType.Ticket:
			this.m_SoulDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
			this.m_ScrollableAreaDiamondList.gameObject.SetActive(false);
			this.m_TicketDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
			this.m_TicketDynamicListController.SelectSlotWithTicket();
			break;
		}
	}

	public static bool CheckSummonMoneyType(ENUM_SummonType summonType, ENUM_MoneyType moneyType)
	{
		// Soul pairs with SP, Gem with item-mall points and Ticket with coupons. Every other
		// pairing returns false.
		switch (summonType)
		{
		case ENUM_SummonType.Soul:
			if (moneyType == ENUM_MoneyType.ENUM_MoneyType_SP)
			{
				return true;
			}
			break;
		case ENUM_SummonType.Gem:
			if (moneyType == ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint)
			{
				return true;
			}
			break;
		case ENUM_SummonType.Ticket:
			if (moneyType == ENUM_MoneyType.ENUM_MoneyType_Coupon)
			{
				return true;
			}
			break;
		}
		return false;
	}

	public void RefreshDescAndButtom()
	{
		// Takes the active tab's selected row as the current template. For gems it fills the
		// description and both prices; it then pops and re-evaluates the buttons and recounts
		// owned tickets.
		switch (this.m_Type)
		{
		case ENUM_SummonType.Soul:
			this.m_NowItemMallTemplate = this.m_SoulDynamicListController.m_DisplayData[this.m_SoulDynamicListController.m_NowClickID];
			break;
		case ENUM_SummonType.Gem:
			this.m_NowItemMallTemplate = this.m_SummonData[1].m_TempShowData[this.m_DiamondNowClickDataIndex];
			break;
		case ENUM_SummonType.Ticket:
			this.m_NowItemMallTemplate = this.m_TicketDynamicListController.m_DisplayData[this.m_TicketDynamicListController.m_NowClickID];
			break;
		}
		if (this.m_NowItemMallTemplate == null)
		{
			Debug.Log(string.Format("m_NowItemMallTemplate == null", new object[0]));
			return;
		}
		this.m_DescText.UnwrappedText = string.Empty;
		if (this.m_NowItemMallTemplate.Note_CH != null)
		{
			this.m_DescText.UnwrappedText = this.m_NowItemMallTemplate.Note_CH;
			this.m_DescText.NeedsLayout = true;
			this.m_DescText.ForceUpdate();
			if (this.m_Type == ENUM_SummonType.Gem)
			{
				this.m_SummonButton[(int)this.m_Type].m_ContinuousPriceText.text = this.m_NowItemMallTemplate.GetTenSummonPrice().ToString();
				// A ten-draw discount below 100 shows a badge with 100 - Discount *
				// TenSummonDiscount / 100 in integer math. For example, 100 and 90 show 10%.
				if (this.m_NowItemMallTemplate.TenSummonDiscount < 100)
				{
					int discountPercent = 100 - this.m_NowItemMallTemplate.Discount * this.m_NowItemMallTemplate.TenSummonDiscount / 100;
					this.m_TenDiscountEffect.SetActive(true);
					this.m_TenDiscountEffect.transform.Find("PercentText").GetComponent<TMPro.TextMeshPro>().text = string.Format("{0}%", discountPercent);
				}
				else
				{
					this.m_TenDiscountEffect.SetActive(false);
				}
				// A positive DiscountPrice replaces Price. A resulting price of 0 shows string 183
				// instead of a number.
				int price;
				if (this.m_NowItemMallTemplate.DiscountPrice > 0)
				{
					price = this.m_NowItemMallTemplate.DiscountPrice;
				}
				else
				{
					price = this.m_NowItemMallTemplate.Price;
				}
				if (price == 0)
				{
					this.m_SummonButton[(int)this.m_Type].m_PriceText.text = GameDataDB.StrID(183);
				}
				else
				{
					this.m_SummonButton[(int)this.m_Type].m_PriceText.text = price.ToString();
				}
			}
		}
		this.ScaleButton();
		// Sums the owned counts of every ticket in the ticket show list, whichever tab is active.
		// The badge shows when the sum is above zero, and the text uses thousands separators.
		int ticketCount = 0;
		foreach (S_ItemMall_Tmp current in this.m_SummonData[2].m_TempShowData)
		{
			S_ItemData itemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(current.RelationGUID);
			if (itemData != null)
			{
				ticketCount += itemData.count;
			}
		}
		this.m_TicketCountText.text = string.Format("{0:N0}", ticketCount);
		this.m_TicketCountSprite.gameObject.SetActive(false);
		if (ticketCount > 0)
		{
			this.m_TicketCountSprite.gameObject.SetActive(true);
		}
	}

	public void ScaleButton()
	{
		// Disables both buttons of the active tab and scales them to 1.1 by 1.2 over 0.1 s, and
		// OnScaleComplete scales them back. RefreshSummonButton runs at once, so the final enable
		// state is set while the pop plays.
		this.m_SummonButton[(int)this.m_Type].m_ContinuousSummonButton.enabled = false;
		this.m_SummonButton[(int)this.m_Type].m_SummonButton.enabled = false;
		iTween.ScaleTo(this.m_SummonButton[(int)this.m_Type].m_ContinuousSummonButton.gameObject, iTween.Hash(new object[]
		{
			"x",
			1.1f,
			"y",
			1.2f,
			"time",
			0.1f,
			"easetype",
			iTween.EaseType.linear
		}));
		iTween.ScaleTo(this.m_SummonButton[(int)this.m_Type].m_SummonButton.gameObject, iTween.Hash(new object[]
		{
			"x",
			1.1f,
			"y",
			1.2f,
			"time",
			0.1f,
			"easetype",
			iTween.EaseType.linear,
			"oncomplete",
			"OnScaleComplete",
			"oncompletetarget",
			base.gameObject
		}));
		this.RefreshSummonButton();
	}

	public void OnScaleComplete()
	{
		iTween.ScaleTo(this.m_SummonButton[(int)this.m_Type].m_ContinuousSummonButton.gameObject, iTween.Hash(new object[]
		{
			"x",
			1f,
			"y",
			1f,
			"time",
			0.1f,
			"easetype",
			iTween.EaseType.linear
		}));
		iTween.ScaleTo(this.m_SummonButton[(int)this.m_Type].m_SummonButton.gameObject, iTween.Hash(new object[]
		{
			"x",
			1f,
			"y",
			1f,
			"time",
			0.1f,
			"easetype",
			iTween.EaseType.linear
		}));
	}

	public void RefreshSummonButton()
	{
		// Disables both buttons, then re-enables them by the row's money type. The required gacha
		// level is the GUID's last digit plus one, so 203 needs level 4.
		if (this.m_NowItemMallTemplate == null)
		{
			return;
		}
		int gachaLv_IM = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_IM;
		int gachaLv_SP = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_SP;
		int requiredLv = this.m_NowItemMallTemplate.GetGUID() % 10 + 1;
		this.m_SummonButton[(int)this.m_Type].SetContinuousSummonButtonEnable(false);
		this.m_SummonButton[(int)this.m_Type].SetSummonButtonEnable(false);
		switch (this.m_NowItemMallTemplate.MoneyType)
		{
		// For SP rows, both buttons need gachaLv_SP at or above that level.
		case ENUM_MoneyType.ENUM_MoneyType_SP:
			if (gachaLv_SP >= requiredLv)
			{
				this.m_SummonButton[(int)this.m_Type].SetContinuousSummonButtonEnable(true);
				this.m_SummonButton[(int)this.m_Type].SetSummonButtonEnable(true);
			}
			break;
		// For gem rows, single draw is enabled by a high enough level or by a MaxBuyCount of 0 or
		// more. Free rows hide the ten-draw button; otherwise ten-draw needs a balance of at least
		// GetTenSummonPrice.
		case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
			if (gachaLv_IM >= requiredLv || this.m_NowItemMallTemplate.MaxBuyCount >= 0)
			{
				this.m_SummonButton[(int)this.m_Type].SetSummonButtonEnable(true);
				this.m_SummonButton[(int)this.m_Type].m_ContinuousSummonButton.gameObject.SetActive(true);
				if (this.m_NowItemMallTemplate.Price <= 0)
				{
					this.m_SummonButton[(int)this.m_Type].m_ContinuousSummonButton.gameObject.SetActive(false);
					// GetShowDataByFilter shows the newbie row at 220 + progress when
					// CanGachaNewbieFree is false, so that row appears with its button disabled.
					// When the flag is true, the shown row is 220 + progress - 1 and its button
					// stays enabled.
					if (this.m_NowItemMallTemplate.GetGUID() == 220 + Project2App.instance.roleSystem.GetRoleData().tempRoleData.gachaNewbieFreeProgress)
					{
						this.m_SummonButton[(int)this.m_Type].SetSummonButtonEnable(false);
					}
				}
				else if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= this.m_NowItemMallTemplate.GetTenSummonPrice())
				{
					this.m_SummonButton[(int)this.m_Type].SetContinuousSummonButtonEnable(true);
				}
			}
			break;
		// For coupon rows, both buttons need at least one of the related ticket.
		case ENUM_MoneyType.ENUM_MoneyType_Coupon:
		{
			S_ItemData itemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(this.m_NowItemMallTemplate.RelationGUID);
			if (itemData != null && itemData.count > 0)
			{
				this.m_SummonButton[(int)this.m_Type].SetContinuousSummonButtonEnable(true);
				this.m_SummonButton[(int)this.m_Type].SetSummonButtonEnable(true);
			}
			break;
		}
		default:
			break;
		}
	}

	public bool CheckIsEnoughResources(S_ItemMall_Tmp sItemMallTemplete, int Count, bool bMessageBox)
	{
		// Compares the role's balance in the row's money type with Price * Count. On a shortfall
		// it can show a message box for that currency, and it returns false. Cash and unknown
		// types leave the balance at 0, so any positive price fails and a zero price passes.
		if (sItemMallTemplete == null)
		{
			return false;
		}
		C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
		if (roleData == null)
		{
			return false;
		}
		int owned = 0;
		int required = sItemMallTemplete.Price * Count;
		switch (sItemMallTemplete.MoneyType)
		{
		case ENUM_MoneyType.ENUM_MoneyType_Gold:
			owned = roleData.baseRoleData.gold;
			break;
		case ENUM_MoneyType.ENUM_MoneyType_SP:
			owned = roleData.baseRoleData.sp;
			break;
		case ENUM_MoneyType.ENUM_MoneyType_Coupon:
		{
			S_ItemData itemData = roleData.GetItemData_ByItemDBFID(sItemMallTemplete.RelationGUID);
			if (itemData != null)
			{
				owned = itemData.count;
			}
			break;
		}
		case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
			owned = roleData.GetItemMallPoint();
			break;
		case ENUM_MoneyType.ENUM_MoneyType_Cash:
			break;
		default:
			break;
		}
		if (owned < required)
		{
			if (bMessageBox)
			{
				switch (sItemMallTemplete.MoneyType)
				{
				case ENUM_MoneyType.ENUM_MoneyType_Gold:
					Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(140), GameDataDB.StrID(132), ENUM_MessageBoxType.OK);
					break;
				case ENUM_MoneyType.ENUM_MoneyType_SP:
					Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(141), GameDataDB.StrID(132), ENUM_MessageBoxType.OK);
					break;
				case ENUM_MoneyType.ENUM_MoneyType_Coupon:
					Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(142), GameDataDB.StrID(132), ENUM_MessageBoxType.OK);
					break;
				case ENUM_MoneyType.ENUM_MoneyType_Cash:
					Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(143), GameDataDB.StrID(132), ENUM_MessageBoxType.OK);
					break;
				case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
					Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(144), GameDataDB.StrID(132), ENUM_MessageBoxType.OK);
					break;
				}
			}
			return false;
		}
		return true;
	}

	public static int GetContinuousSummonMaxTimes(int ItemMallTemplateGUID, ENUM_SummonType emType)
	{
		// Returns how many draws one batch may use, never above 10. Soul and gem give 10 once the
		// row exists. Tickets give the owned count, further capped by free citizen space when the
		// gacha row's first TypeRate is above 1: 7 tickets and 4 free places give 4. A missing
		// row, item or gacha entry gives 0.
		S_ItemMall_Tmp itemMall = GameDataDB.ItemMallDB.GetData(ItemMallTemplateGUID);
		if (itemMall == null)
		{
			return 0;
		}
		int limit = 10;
		int result = 0;
		switch (emType)
		{
		case ENUM_SummonType.Soul:
			result = Mathf.Min(limit, 10);
			break;
		case ENUM_SummonType.Gem:
			result = Mathf.Min(limit, 10);
			break;
		case ENUM_SummonType.Ticket:
		{
			int ticketCount = 0;
			S_ItemData itemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(itemMall.RelationGUID);
			if (itemData != null)
			{
				ticketCount = itemData.count;
			}
			else
			{
				WelriNia.DebugErrorLogForUnityEditor("無此道具");
				break;
			}
			S_Gacha_Tmp gacha = GameDataDB.GachaDB.GetData(itemMall.GUID);
			if (gacha == null)
			{
				Debug.LogError("Get GachaTmp Error, ID:" + itemMall.GUID);
			}
			else
			{
				int times = ticketCount;
				if (gacha.TypeRate[0] > 1)
				{
					limit = Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace();
					times = Mathf.Min(ticketCount, limit);
				}
				result = Mathf.Min(times, 10);
			}
			break;
		}
		}
		return result;
	}

	public static int GetAutoSummonItemGUID(ENUM_MoneyType emType, int OriItemGUID)
	{
		// For SP the GUID is rebuilt as 100 + (level - 1) * 10 + gachaLv_SP - 1, from the stored
		// altar level (raised to at least 1) and the SP gacha level. Altar 3 at gacha level 2
		// gives 121. Other currencies return the input GUID unchanged.
		int itemGUID = OriItemGUID;
		int chooseLv = Project2App.instance.roleSystem.GetRoleData().baseRoleData.ChooseSummonLV;
		chooseLv = Mathf.Max(chooseLv, 1);
		int gachaLv_SP = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_SP;
		switch (emType)
		{
		case ENUM_MoneyType.ENUM_MoneyType_SP:
			itemGUID = 100 + (chooseLv - 1) * 10 + gachaLv_SP - 1;
			break;
		case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
			break;
		}
		return itemGUID;
	}

	public void SetSelectSlotIDByGUID(int itemID)
	{
		// Reads the row only to learn its money type. An SP row is replaced by the row for the
		// stored altar level and current gachaLv_SP, using the GetAutoSummonItemGUID formula, and
		// selected in the soul list. Other types select nothing here. Slots are refreshed unless
		// this is the first open, and the description and buttons always are.
		S_ItemMall_Tmp data = GameDataDB.ItemMallDB.GetData(itemID);
		if (data == null)
		{
			Debug.Log(string.Format("pItemMallTemplate == null, ItemMallGUID: {0}", itemID));
			return;
		}
		int chooseLv = Project2App.instance.roleSystem.GetRoleData().baseRoleData.ChooseSummonLV;
		Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_SummonTower);
		chooseLv = Mathf.Max(chooseLv, 1);
		int targetGUID = itemID;
		int gachaLv_IM = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_IM;
		int gachaLv_SP = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_SP;
		switch (data.MoneyType)
		{
		case ENUM_MoneyType.ENUM_MoneyType_SP:
			targetGUID = 100 + (chooseLv - 1) * 10 + gachaLv_SP - 1;
			break;
		case ENUM_MoneyType.ENUM_MoneyType_Coupon:
			break;
		case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
			targetGUID = 200 + gachaLv_IM - 1;
			break;
		}
		switch (data.MoneyType)
		{
		case ENUM_MoneyType.ENUM_MoneyType_SP:
			this.m_SoulDynamicListController.SetSelectSlotIDByGUID(targetGUID);
			break;
		case ENUM_MoneyType.ENUM_MoneyType_Coupon:
			break;
		case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
			break;
		}
		if (!this.m_FirstOpen)
		{
			this.RefreshSlotAllByBuildingLv();
		}
		this.RefreshDescAndButtom();
	}

	public void RefreshSlotAllByBuildingLv()
	{
		// Updates the new-gem badge, then shows the soul page for m_NowChooseSummonLV. The filter
		// page is that level minus one, which matches the GUID tens digit, so level 3 lists 120 to
		// 129.
		if (Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewGachaCount() > 0)
		{
			this.m_DiamondNewContent.gameObject.SetActive(true);
		}
		else
		{
			this.m_DiamondNewContent.gameObject.SetActive(false);
		}
		S_BuildingData functionBuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_SummonTower);
		if (functionBuildingData == null)
		{
			return;
		}
		int buildingLv = Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(functionBuildingData);
		// A stored level of 0 means none has been chosen. The building level is adopted and sent,
		// and the slot refresh below is skipped on this path.
		if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.ChooseSummonLV == 0)
		{
			this.m_NowChooseSummonLV = buildingLv;
			this.SendSummonLvToServer(null);
			return;
		}
		this.m_Filter[0].m_Page = this.m_NowChooseSummonLV - 1;
		this.RefreshSlotAll();
		this.RefreshSummonButton();
		this.UpdateSuolSummonTitle();
	}

	private void AddChooseSummonLV(tk2dUIItem uiItem)
	{
		this.ChangeChooseSummonLV(true);
	}

	private void ReduceChooseSummonLV(tk2dUIItem uiItem)
	{
		this.ChangeChooseSummonLV(false);
	}

	public void ChangeChooseSummonLV(bool isAdd)
	{
		// Steps the browsed level by one without clamping. UpdateChangeSummonUI hides the add and
		// reduce buttons at 10 and at 1, which keeps the level in range. The step is ignored while
		// the slide effect runs.
		if (this.bIsMoveSummonContentEffect)
		{
			return;
		}
		int delta = 1;
		if (!isAdd)
		{
			delta *= -1;
		}
		this.m_NowChooseSummonLV += delta;
		this.RefreshSlotAllByBuildingLv();
		this.UpdateChangeSummonUI(ENUM_SummonType.Soul);
		this.ChangeChooseSummonLVEffect(isAdd);
	}

	private void ChangeChooseSummonLVEffect(bool isAdd)
	{
		// Starts two slides on the same object. A zero-time slide jumps by moveX at once, then a
		// second slide moves back over m_MoveTime, so the content appears to enter from the side
		// the level moved toward.
		float moveX = this.m_MoveX;
		float moveTime = this.m_MoveTime;
		if (!isAdd)
		{
			moveX = -moveX;
		}
		base.StartCoroutine(this.StartMoveX(this.m_MoveContentParent, moveX, 0f));
		base.StartCoroutine(this.StartMoveX(this.m_MoveContentParent, moveX * -1f, moveTime));
		Project2App.PlaySoundEffectOneShotByGUID(20123);
	}

	private IEnumerator StartMoveX(GameObject Obj, float moveX, float Movetime)
	{
		// Moves at constant speed moveX / Movetime each frame, then snaps to the start plus moveX.
		// With Movetime 0 the loop never runs and the snap happens inside StartCoroutine itself,
		// so the second slide's recorded start already includes the jump. When done, it clears
		// bIsMoveSummonContentEffect.
		this.bIsMoveSummonContentEffect = true;
		Vector3 startVec = Obj.transform.localPosition;
		float lastTime = Movetime;
		float velocity = moveX / Movetime;
		while (lastTime > 0f)
		{
			Obj.transform.Translate(velocity * Time.deltaTime, 0f, 0f);
			lastTime -= Time.deltaTime;
			yield return null;
		}
		if (lastTime <= 0f)
		{
			this.bIsMoveSummonContentEffect = false;
			Obj.transform.localPosition = startVec + new Vector3(moveX, 0f, 0f);
		}
		yield break;
	}

	private void UpdateSuolSummonTitle()
	{
		// Tab 0's label is the soul title followed by the browsed altar level. It is refreshed
		// through MitShadowText so its shadow text matches.
		this.m_SoulSummonTitle.text = string.Format("{0} <{1}{2}> ", GameDataDB.StrID(3115), GameDataDB.StrID(3126), this.m_NowChooseSummonLV);
		this.m_SoulSummonTitle.GetComponent<MitShadowText>().UpdateFont();
	}

	private void UpdateChangeSummonUI(ENUM_SummonType type)
	{
		// The level buttons exist only on the soul tab. Send shows when the browsed level is
		// within the tower level and differs from the stored one; reduce shows above 1 and add
		// below 10. Without a tower record, all three stay visible.
		this.m_AddSummonLVButton.gameObject.SetActive(true);
		this.m_ReduceSummonLVButton.gameObject.SetActive(true);
		this.m_SendSummonLVButton.gameObject.SetActive(true);
		if (type != ENUM_SummonType.Soul)
		{
			this.m_AddSummonLVButton.gameObject.SetActive(false);
			this.m_ReduceSummonLVButton.gameObject.SetActive(false);
			this.m_SendSummonLVButton.gameObject.SetActive(false);
		}
		else
		{
			S_BuildingData functionBuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_SummonTower);
			if (functionBuildingData == null)
			{
				return;
			}
			int buildingLv = Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(functionBuildingData);
			bool active = this.m_NowChooseSummonLV <= buildingLv;
			this.m_SendSummonLVButton.gameObject.SetActive(active);
			if (active && Project2App.instance.roleSystem.GetRoleData().baseRoleData.ChooseSummonLV == this.m_NowChooseSummonLV)
			{
				this.m_SendSummonLVButton.gameObject.SetActive(false);
			}
			bool active2 = this.m_NowChooseSummonLV > 1;
			this.m_ReduceSummonLVButton.gameObject.SetActive(active2);
			bool active3 = this.m_NowChooseSummonLV < 10;
			this.m_AddSummonLVButton.gameObject.SetActive(active3);
		}
	}

	public void AskSendSummonLV(tk2dUIItem uiItem)
	{
		// Asks the player to confirm before sending the browsed altar level.
		Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(1703), new object[0]));
		Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3128), new object[0]));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(this.SendSummonLvToServer));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(this.ShowSendSummonLvToserverEffect));
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}

	private void SendSummonLvToServer(tk2dUIItem uiItem)
	{
		// Only sends the browsed level; the locally stored ChooseSummonLV is not changed here.
		JsonSlot_RoleSync.SetChooseSummonLV(this.m_NowChooseSummonLV);
		ZalleNo.Log(MsgLv.ENUM_MainScene, "Client執行:選擇的召喚祭壇更新為 {0}", new object[]
		{
			this.m_NowChooseSummonLV
		});
	}

	private void ShowSendSummonLvToserverEffect(tk2dUIItem uiItem)
	{
		// Pops the list content in from 0.7 scale and calls OpenDone on completion.
		// SetUpdate(true) runs the tween independently of the time scale.
		this.m_MoveContentParent.transform.DOScale(new Vector3(0.7f, 0.7f, 0f), 0.3f).From(true).SetEase(Ease.OutQuart).SetUpdate(true).OnComplete(new TweenCallback(this.OpenDone));
		Project2App.PlaySoundEffectOneShotByGUID(20119);
	}

	private void OnUpdateChooseSummonLV()
	{
		// Role-system callback: refreshes the soul page and the level buttons, then selects the
		// first soul slot.
		ZalleNo.Log(MsgLv.ENUM_MainScene, "Server更新:選擇的召喚祭壇更新為 {0}", new object[]
		{
			Project2App.instance.roleSystem.GetRoleData().baseRoleData.ChooseSummonLV
		});
		this.RefreshSlotAllByBuildingLv();
		this.UpdateChangeSummonUI(ENUM_SummonType.Soul);
		this.m_SoulDynamicListController.OnSlotButtonClick(this.m_SoulDynamicListController.m_SlotList[0].m_Base);
	}

	public void RefreshSlotAll()
	{
		// Refilters all three tabs, then redraws only the active one. Filtering refills the
		// existing show lists in place, so the list references held by the controllers stay valid.
		List<S_ItemMall_Tmp> pDatas = null;
		for (int i = 0; i < 3; i++)
		{
			this.GetShowDataByFilter(this.m_SummonData[i].m_CollectData, ref this.m_SummonData[i].m_TempShowData, this.m_Filter[i]);
		}
		if (this.m_Type == ENUM_SummonType.Soul)
		{
			this.m_SoulDynamicListController.m_DisplayData = this.m_SummonData[0].m_TempShowData;
			// The first build of the soul list also preselects GUID 100, which
			// SetSelectSlotIDByGUID turns into the row for the current altar and SP level.
			if (!this.m_SoulDynamicListController.m_Created)
			{
				this.m_SoulDynamicListController.CreateListGraphics();
				this.SetSelectSlotIDByGUID(100);
			}
			this.m_SoulDynamicListController.UpdateListGraphics();
			this.m_SoulDynamicListController.RefreshAllListObject();
		}
		if (this.m_Type == ENUM_SummonType.Ticket)
		{
			pDatas = this.m_SummonData[2].m_TempShowData;
			// Ticket and gem rows are reordered by TopPriorityComparer through an insertion sort.
			WelriNia.InsertionSort<S_ItemMall_Tmp>(pDatas, new Comparison<S_ItemMall_Tmp>(new GUISummon.TopPriorityComparer().Compare));
			this.m_TicketDynamicListController.m_DisplayData = pDatas;
			if (!this.m_TicketDynamicListController.m_Created)
			{
				this.m_TicketDynamicListController.CreateListGraphics();
			}
			this.m_TicketDynamicListController.UpdateListGraphics();
			this.m_TicketDynamicListController.RefreshAllListObject();
		}
		if (this.m_Type == ENUM_SummonType.Gem)
		{
			pDatas = this.m_SummonData[1].m_TempShowData;
			WelriNia.InsertionSort<S_ItemMall_Tmp>(pDatas, new Comparison<S_ItemMall_Tmp>(new GUISummon.TopPriorityComparer().Compare));
			// Gem slots are returned to the pools and rebuilt. Selection, layout, arrows and new
			// marks are then refreshed, in that order.
			this.RemoveDiamondSlot();
			this.CreateDiamondSlot();
			this.DiamondInitClickGUID();
			this.RefreshDiamondSelectContent();
			this.RefreshDiamondSlot();
			this.UpdateDiamondOnScroll(this.m_ScrollableAreaDiamondList);
			this.DiamondCheckIfShowNew(this.m_ScrollableAreaDiamondList);
		}
	}

	public void GetShowDataByFilter(List<S_ItemMall_Tmp> InData, ref List<S_ItemMall_Tmp> OutData, GUISummon.S_SummonFilter Filter)
	{
		// Clears OutData and refills it with rows that pass three tests. A row whose begin and end
		// times are both set (neither is "-1") must have the corrected UTC now inside that window.
		// SP rows must be on the filter page, and at most one newbie-free row is kept.
		OutData.Clear();
		foreach (S_ItemMall_Tmp current in InData)
		{
			if (!(current.BeginTime == "-1") && !(current.EndTime == "-1"))
			{
				DateTime beginTime = current.GetBeginTime();
				DateTime endTime = current.GetEndTime();
				DateTime dateTime = DateTime.UtcNow;
				dateTime = WelriNia.DateTimeAddCorrectionTime(dateTime);
				if (dateTime.Ticks < beginTime.Ticks || dateTime.Ticks > endTime.Ticks)
				{
					continue;
				}
			}
			// For SP rows, the tens digit of GUID % 100 is the page; for example, 121 sits on page
			// 2.
			if (current.MoneyType != ENUM_MoneyType.ENUM_MoneyType_SP || current.GetGUID() % 100 / 10 == Filter.m_Page)
			{
				// For newbie-free rows, none pass when progress is negative. Otherwise only 220 +
				// progress - 1 passes when CanGachaNewbieFree is set, and 220 + progress when it
				// is not; with progress 2 that is 221 or 222.
				if (current.GetGUID() >= 220 && current.GetGUID() < 220 + this.m_GachaNewbieFreeCount)
				{
					int gachaNewbieFreeProgress = Project2App.instance.roleSystem.GetRoleData().tempRoleData.gachaNewbieFreeProgress;
					if (gachaNewbieFreeProgress < 0)
					{
						continue;
					}
					bool canGachaNewbieFree = Project2App.instance.roleSystem.GetRoleData().baseRoleData.optionFlag.CanGachaNewbieFree;
					if (canGachaNewbieFree)
					{
						if (current.GetGUID() != 220 + gachaNewbieFreeProgress - 1)
						{
							continue;
						}
					}
					else if (current.GetGUID() != 220 + gachaNewbieFreeProgress)
					{
						continue;
					}
				}
				OutData.Add(current);
			}
		}
	}

	private void UpdatePropertyValue()
	{
		// Sets the raw balances without animation. The Update*Number methods below animate to a
		// given value instead.
		this.m_propContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold);
		this.m_propContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp);
		this.m_propContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
	}

	public void UpdateGoldNumber(int Value)
	{
		this.m_propContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_GOLD, Value);
	}

	public void UpdateSPNumber(int Value)
	{
		this.m_propContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_SOUL, Value);
	}

	public void UpdateItemMallPointNumber(int Value)
	{
		this.m_propContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Value);
	}

	public void RefreshUIForRefreshPos(bool bOpen)
	{
		// Shows or hides the tab strip and the active tab's background.
		this.m_TagContent.SetActive(bOpen);
		this.m_Background[(int)this.m_Type].gameObject.SetActive(bOpen);
	}

	public void RefreshPos(bool bOpen)
	{
		// With false, it disables slots, slides the list down and fades the black mask out over
		// 0.15 s; the tabs and background hide and the money tops show when the move ends. With
		// true, it restores tabs and buttons at once, slides up and fades in. Slots are re-enabled
		// only in OnMovingInComplete, so they cannot be tapped mid-slide.
		if (!bOpen)
		{
			this.m_DialArea.gameObject.SetActive(false);
			this.AllDiamondSlotSetEnable(false);
			this.m_SoulDynamicListController.AllSlotSetEnable(false);
			this.m_TicketDynamicListController.AllSlotSetEnable(false);
			iTween.MoveTo(this.m_GoodsContent, iTween.Hash(new object[]
			{
				"y",
				this.m_GoodsContent_DownRefPos.transform.localPosition.y,
				"islocal",
				true,
				"time",
				0.15f,
				"easetype",
				iTween.EaseType.linear,
				"oncomplete",
				"OnMovingOutComplete",
				"oncompletetarget",
				base.gameObject
			}));
			DOTween.ToAlpha(() => this.m_BlackMask.color, delegate(Color x)
			{
				this.m_BlackMask.color = x;
			}, 0f, 0.15f);
		}
		else
		{
			this.RefreshUIForRefreshPos(bOpen);
			this.SetButtonEnable(true);
			this.m_DialArea.gameObject.SetActive(true);
			iTween.MoveTo(this.m_GoodsContent, iTween.Hash(new object[]
			{
				"y",
				this.m_GoodsContentOriPos.y,
				"islocal",
				true,
				"time",
				0.15f,
				"easetype",
				iTween.EaseType.linear,
				"oncomplete",
				"OnMovingInComplete",
				"oncompletetarget",
				base.gameObject
			}));
			DOTween.ToAlpha(() => this.m_BlackMask.color, delegate(Color x)
			{
				this.m_BlackMask.color = x;
			}, 1f, 0.15f);
			this.ShowMoneyTop(false);
		}
	}

	public void OnMovingOutComplete()
	{
		this.RefreshUIForRefreshPos(false);
		this.ShowMoneyTop(true);
	}

	public void OnMovingInComplete()
	{
		this.AllDiamondSlotSetEnable(true);
		this.m_SoulDynamicListController.AllSlotSetEnable(true);
		this.m_TicketDynamicListController.AllSlotSetEnable(true);
	}

	public void ShowMoneyTop(bool show)
	{
		// Only the soul and ticket tabs have money tops, so index 1 does nothing.
		switch (this.m_TagToggleButtonGroup.SelectedIndex)
		{
		case 0:
			this.m_SoulDynamicListController.ShowMoneyTop(show);
			break;
		case 1:
			break;
		case 2:
			this.m_TicketDynamicListController.ShowMoneyTop(show);
			break;
		default:
			break;
		}
	}

	private void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		this.CloseEX();
		WelriNia.CheckAndShowCitizenCountChangedMsg();
	}

	private void OnReturnButtonClick(tk2dUIItem uiItem)
	{
		this.ReturnFromResult();
	}

	public void ReturnFromResult()
	{
		// Leaves the result view: closes the result panel, swaps the return button for the close
		// button and slides the list back.
		Singleton<GUISummonResult>.instance.Close();
		this.m_CloseButton.gameObject.SetActive(true);
		this.m_ReturnButton.gameObject.SetActive(false);
		this.RefreshPos(true);
	}

	private void OnItemMallAddButtonClick(tk2dUIItem uiItem)
	{
		// The property bar's gem add button only closes this menu.
		this.Close();
	}

	public void ForceOnTagToggle()
	{
		this.OnTagToggleButtonGroupChange(this.m_TagToggleButtonGroup);
	}

	private void OnTagToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
	{
		// Ignores indices outside 0 to 2. It dims the unselected labels, sets m_Type from the
		// index and recollects only that tab's rows. Slots, visibility and description are then
		// refreshed in order, because RefreshDescAndButtom reads the lists just rebuilt.
		int selectedIndex = toggleButtonGroup.SelectedIndex;
		if (selectedIndex < 0 || selectedIndex >= 3)
		{
			return;
		}
		for (int i = 0; i < 3; i++)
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
		this.m_Type = (ENUM_SummonType)toggleButtonGroup.SelectedIndex;
		this.UpdateChangeSummonUI(this.m_Type);
		this.CollectGachaData(this.m_Type);
		this.RefreshSlotAllByBuildingLv();
		this.RefreshUIForType();
		this.RefreshDescAndButtom();
	}

	private void GetSoulCost()
	{
		// Must run before a soul batch starts so that m_SoulCost lines up with the soul list
		// ShowNextSummonResult indexes.
		List<S_ItemMall_Tmp> showData = this.m_SummonData[0].m_TempShowData;
		this.m_SoulCost.Clear();
		for (int i = 0; i < showData.Count; i++)
		{
			this.m_SoulCost.Add(showData[i].Price);
		}
	}

	private void OnSoulSummonButtonClick(tk2dUIItem uiItem)
	{
		// All six button handlers follow one pattern. Each takes the tab's selected row and locks
		// the close, return and property buttons. It unlocks them if the summon method returns
		// false; on true they stay locked until the result sequence ends.
		this.m_NowItemMallTemplate = this.m_SoulDynamicListController.m_DisplayData[this.m_SoulDynamicListController.m_NowClickID];
		if (this.m_NowItemMallTemplate == null)
		{
			return;
		}
		this.SetButtonEnable(false);
		if (!this.OnSoulSummon(this.m_NowItemMallTemplate))
		{
			this.SetButtonEnable(true);
		}
	}

	public bool OnSoulSummon(S_ItemMall_Tmp itemMallTemplate)
	{
		// Returns false and shows a citizen-space box when no place is free. With enough SP it
		// buys one draw and, if the request goes out, opens the animation and slides the list
		// away. With too little SP it offers to buy the shortfall with gems and returns false; a
		// price of 500 with 320 SP asks for 180 SP.
		if (itemMallTemplate == null)
		{
			return false;
		}
		this.m_SkipAll = false;
		this.m_NowItemMallTemplate = itemMallTemplate;
		if (Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace() <= 0)
		{
			if (!this.CheckIfCanBuyMaxCitizen())
			{
				return false;
			}
			this.ShowOpenCitizenListOrBuyMaxCitizenMessage();
			return false;
		}
		else
		{
			int price = itemMallTemplate.Price;
			if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp >= price)
			{
				Singleton<GUISummonResult>.instance.InitUIData();
				if (JsonSlot_ItemMall.ItemMallBuy(itemMallTemplate.GUID, 1, 0, 0, 0, 0))
				{
					this.m_TotalSummonTimes = 1;
					Singleton<GUISummonAni>.instance.SetSummonTimesData(itemMallTemplate, 0, false);
					Singleton<GUISummonAni>.instance.Open();
					this.RefreshPos(false);
				}
			}
			else
			{
				int missingSP = price - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
				Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(3115));
				int gemCost = 0;
				C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, missingSP, ref gemCost);
				Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3102), new object[]
				{
					missingSP,
					GameDataDB.StrID(902),
					gemCost,
					GameDataDB.StrID(903),
					GameDataDB.StrID(902),
					itemMallTemplate.Name_CH
				}));
				Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(this.OnSoulSummonByGemConfirmBoxOK));
				Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, gemCost);
				return false;
			}
			return true;
		}
	}

	private void OnSoulSummonByGemConfirmBoxOK(tk2dUIItem uiItem)
	{
		// Re-checks space and price for the selected soul row, then buys the draw together with
		// the gem cost of the missing SP. Returns early when no SP is missing or the gem cost is
		// not positive. A low gem balance leads to the top-up box.
		this.m_NowItemMallTemplate = this.m_SoulDynamicListController.m_DisplayData[this.m_SoulDynamicListController.m_NowClickID];
		if (this.m_NowItemMallTemplate == null)
		{
			return;
		}
		if (Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace() <= 0)
		{
			if (this.CheckIfCanBuyMaxCitizen())
			{
				this.ShowOpenCitizenListOrBuyMaxCitizenMessage();
			}
			this.RefreshPos(true);
			return;
		}
		int price = this.m_NowItemMallTemplate.Price;
		if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp >= price)
		{
			return;
		}
		int missingSP = price - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
		int gemCost = 0;
		C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, missingSP, ref gemCost);
		int totalGemCost = gemCost;
		if (totalGemCost <= 0)
		{
			return;
		}
		if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < totalGemCost)
		{
			Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUISummon>.instance);
			Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144), new object[0]));
			Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419), new object[0]));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick));
			Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick));
			Singleton<GUIOKCancelBox>.instance.OpenEX();
			this.RefreshPos(true);
			return;
		}
		Singleton<GUISummonResult>.instance.InitUIData();
		// Only rows with SpecialCharge 1 can be bought this way; other rows only log an error.
		if (this.m_NowItemMallTemplate.SpecialCharge == 1)
		{
			Singleton<GUISummonAni>.instance.SetSummonTimesData(this.m_NowItemMallTemplate, 0, false);
			if (JsonSlot_ItemMall.ItemMallBuy(this.m_NowItemMallTemplate.GetGUID(), 1, totalGemCost, 0, 0, 0))
			{
				this.m_TotalSummonTimes = 1;
				Singleton<GUISummonAni>.instance.Open();
				this.RefreshPos(false);
			}
		}
		else
		{
			WelriNia.DebugErrorLogForUnityEditor("靈魂轉蛋 SpecialCharge 設定錯誤");
		}
	}

	private void OnSoulContinuousSummonButtonClick(tk2dUIItem uiItem)
	{
		this.m_NowItemMallTemplate = this.m_SoulDynamicListController.m_DisplayData[this.m_SoulDynamicListController.m_NowClickID];
		if (this.m_NowItemMallTemplate == null)
		{
			return;
		}
		this.SetButtonEnable(false);
		if (!this.OnSoulContinuousSummon(this.m_NowItemMallTemplate))
		{
			this.SetButtonEnable(true);
		}
	}

	public bool OnSoulContinuousSummon(S_ItemMall_Tmp itemMallTemplate)
	{
		// Needs one free place and one draw's price, then buys ten draws; the max-times value only
		// sets the animation count. m_SoulCost and the SP snapshot feed the per-result balance
		// steps.
		if (itemMallTemplate == null)
		{
			return false;
		}
		this.m_SkipAll = false;
		if (Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace() <= 0)
		{
			if (!this.CheckIfCanBuyMaxCitizen())
			{
				return false;
			}
			this.ShowOpenCitizenListOrBuyMaxCitizenMessage();
			return false;
		}
		else if (!this.CheckIsEnoughResources(itemMallTemplate, 1, true))
		{
			return false;
		}
		else
		{
			int continuousSummonMaxTimes = GUISummon.GetContinuousSummonMaxTimes(itemMallTemplate.GetGUID(), this.m_Type);
			int price = itemMallTemplate.Price;
			int requiredSP = price;
			if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp >= requiredSP)
			{
				Singleton<GUISummonResult>.instance.InitUIData();
				Singleton<GUISummonAni>.instance.SetSummonTimesData(itemMallTemplate, continuousSummonMaxTimes - 1, true);
				this.GetSoulCost();
				if (JsonSlot_ItemMall.ItemMallBuy(itemMallTemplate.GUID, 10, 0, 0, 0, 0))
				{
					this.m_TotalSummonTimes = 10;
					Singleton<GUISummonAni>.instance.Open();
					this.RefreshPos(false);
					this.m_ContinuousSummon = true;
					this.m_OriginalSoulPoint = Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
				}
			}
			return true;
		}
	}

	private void OnGemSummonButtonClick(tk2dUIItem uiItem)
	{
		this.m_NowItemMallTemplate = this.m_SummonData[1].m_TempShowData[this.m_DiamondNowClickDataIndex];
		if (this.m_NowItemMallTemplate == null)
		{
			return;
		}
		this.SetButtonEnable(false);
		if (!this.OnGemSummon(this.m_NowItemMallTemplate))
		{
			this.SetButtonEnable(true);
		}
	}

	public bool OnGemSummon(S_ItemMall_Tmp itemMallTemplate)
	{
		// A single gem draw needs a free place and Price in item-mall points; otherwise the top-up
		// box opens.
		if (itemMallTemplate == null)
		{
			return false;
		}
		this.m_SkipAll = false;
		if (Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace() <= 0)
		{
			if (!this.CheckIfCanBuyMaxCitizen())
			{
				return false;
			}
			this.ShowOpenCitizenListOrBuyMaxCitizenMessage();
			return false;
		}
		else
		{
			int price = itemMallTemplate.Price;
			if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= price)
			{
				Singleton<GUISummonResult>.instance.InitUIData();
				Singleton<GUISummonAni>.instance.SetSummonTimesData(itemMallTemplate, 0, false);
				if (JsonSlot_ItemMall.ItemMallBuy(itemMallTemplate.GUID, 1, 0, 0, 0, 0))
				{
					this.m_TotalSummonTimes = 1;
					Singleton<GUISummonAni>.instance.Open();
					this.RefreshPos(false);
				}
			}
			else
			{
				Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUISummon>.instance);
				Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144), new object[0]));
				Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419), new object[0]));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick));
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick));
				Singleton<GUIOKCancelBox>.instance.OpenEX();
				return false;
			}
			return true;
		}
	}

	private void OnGemContinuousSummonButtonClick(tk2dUIItem uiItem)
	{
		this.m_NowItemMallTemplate = this.m_SummonData[1].m_TempShowData[this.m_DiamondNowClickDataIndex];
		if (this.m_NowItemMallTemplate == null)
		{
			return;
		}
		this.SetButtonEnable(false);
		if (!this.OnGemContinuousSummon(this.m_NowItemMallTemplate))
		{
			this.SetButtonEnable(true);
		}
	}

	public bool OnGemContinuousSummon(S_ItemMall_Tmp itemMallTemplate)
	{
		// Ten gem draws need ten free places and GetTenSummonPrice points. The snapshot and the
		// per-draw cost then drive the balance steps.
		if (itemMallTemplate == null)
		{
			return false;
		}
		this.m_SkipAll = false;
		if (Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace() < 10)
		{
			if (!this.CheckIfCanBuyMaxCitizen())
			{
				return false;
			}
			this.ShowOpenCitizenListOrBuyMaxCitizenMessage();
			return false;
		}
		else
		{
			int continuousSummonMaxTimes = GUISummon.GetContinuousSummonMaxTimes(itemMallTemplate.GetGUID(), this.m_Type);
			if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= itemMallTemplate.GetTenSummonPrice())
			{
				Singleton<GUISummonResult>.instance.InitUIData();
				Singleton<GUISummonAni>.instance.SetSummonTimesData(itemMallTemplate, continuousSummonMaxTimes - 1, true);
				if (JsonSlot_ItemMall.ItemMallBuy(itemMallTemplate.GUID, 10, 0, 0, 0, 0))
				{
					this.m_TotalSummonTimes = 10;
					Singleton<GUISummonAni>.instance.Open();
					this.RefreshPos(false);
					this.m_ContinuousSummon = true;
					this.m_OriginalDiamondPoint = Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();
					this.m_DiamondCost = itemMallTemplate.GetTenSummonPrice() / 10;
				}
			}
			else
			{
				Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUISummon>.instance);
				Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144), new object[0]));
				Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419), new object[0]));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick));
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick));
				Singleton<GUIOKCancelBox>.instance.OpenEX();
				return false;
			}
			return true;
		}
	}

	private void OnTicketSummonButtonClick(tk2dUIItem uiItem)
	{
		// Gold, SP and gems are snapshotted first so that ticket gift-box results can be added
		// onto them.
		this.m_OriginalGold = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold;
		this.m_OriginalSoulPoint = Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
		this.m_OriginalDiamondPoint = Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();
		this.m_NowItemMallTemplate = this.m_TicketDynamicListController.m_DisplayData[this.m_TicketDynamicListController.m_NowClickID];
		if (this.m_NowItemMallTemplate == null)
		{
			return;
		}
		this.SetButtonEnable(false);
		if (!this.OnTicketSummon(this.m_NowItemMallTemplate))
		{
			this.SetButtonEnable(true);
		}
	}

	public bool OnTicketSummon(S_ItemMall_Tmp itemMallTemplate)
	{
		// Blocks only when there is no free place and no draw allowed. Otherwise it needs one
		// ticket and buys one draw.
		if (itemMallTemplate == null)
		{
			return false;
		}
		this.m_SkipAll = false;
		int citizenRemainingSpace = Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace();
		int continuousSummonMaxTimes = GUISummon.GetContinuousSummonMaxTimes(itemMallTemplate.GetGUID(), this.m_Type);
		if (citizenRemainingSpace <= 0 && continuousSummonMaxTimes <= 0)
		{
			if (!this.CheckIfCanBuyMaxCitizen())
			{
				return false;
			}
			this.ShowOpenCitizenListOrBuyMaxCitizenMessage();
			return false;
		}
		else
		{
			if (!this.CheckIsEnoughResources(itemMallTemplate, 1, true))
			{
				return false;
			}
			Singleton<GUISummonResult>.instance.InitUIData();
			Singleton<GUISummonAni>.instance.SetSummonTimesData(itemMallTemplate, 0, false);
			if (JsonSlot_ItemMall.ItemMallBuy(itemMallTemplate.GUID, 1, 0, 0, 0, 0))
			{
				this.m_TotalSummonTimes = 1;
				Singleton<GUISummonAni>.instance.Open();
				this.RefreshPos(false);
			}
			return true;
		}
	}

	private void OnTicketContinuousSummonButtonClick(tk2dUIItem uiItem)
	{
		this.m_OriginalGold = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold;
		this.m_OriginalSoulPoint = Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
		this.m_OriginalDiamondPoint = Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();
		this.m_NowItemMallTemplate = this.m_TicketDynamicListController.m_DisplayData[this.m_TicketDynamicListController.m_NowClickID];
		if (this.m_NowItemMallTemplate == null)
		{
			return;
		}
		this.SetButtonEnable(false);
		if (!this.OnTicketContinuousSummon(this.m_NowItemMallTemplate))
		{
			this.SetButtonEnable(true);
		}
	}

	public bool OnTicketContinuousSummon(S_ItemMall_Tmp itemMallTemplate)
	{
		// Buys as many draws as GetContinuousSummonMaxTimes allows. With 7 tickets and 4 free
		// places it buys 4, and because 4 is neither 7 nor 10, m_TicketSummonNoEnoughSpace is set.
		// With 15 tickets and enough room it buys 10 and clears the flag.
		if (itemMallTemplate == null)
		{
			return false;
		}
		this.m_SkipAll = false;
		int citizenRemainingSpace = Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace();
		int continuousSummonMaxTimes = GUISummon.GetContinuousSummonMaxTimes(itemMallTemplate.GetGUID(), this.m_Type);
		if (citizenRemainingSpace <= 0 && continuousSummonMaxTimes <= 0)
		{
			if (!this.CheckIfCanBuyMaxCitizen())
			{
				return false;
			}
			this.ShowOpenCitizenListOrBuyMaxCitizenMessage();
			return false;
		}
		else
		{
			if (!this.CheckIsEnoughResources(itemMallTemplate, 1, true))
			{
				return false;
			}
			Singleton<GUISummonResult>.instance.InitUIData();
			Singleton<GUISummonAni>.instance.SetSummonTimesData(itemMallTemplate, continuousSummonMaxTimes - 1, true);
			if (JsonSlot_ItemMall.ItemMallBuy(itemMallTemplate.GUID, continuousSummonMaxTimes, 0, 0, 0, 0))
			{
				this.m_TotalSummonTimes = continuousSummonMaxTimes;
				Singleton<GUISummonAni>.instance.Open();
				this.RefreshPos(false);
				this.m_TicketItemGUID = itemMallTemplate.RelationGUID;
				S_ItemData ticketItem = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(this.m_TicketItemGUID);
				this.m_ContinuousSummon = true;
				this.m_OriginalTiekct = ticketItem.count;
				if (this.m_TotalSummonTimes != ticketItem.count && this.m_TotalSummonTimes != 10)
				{
					this.m_TicketSummonNoEnoughSpace = true;
				}
				else
				{
					this.m_TicketSummonNoEnoughSpace = false;
				}
			}
			return true;
		}
	}

	public void SetCallStore(tk2dUIItem uiItem)
	{
		// Used as a box button handler: marks the follow-up screen and closes, and Close then
		// opens that screen.
		this.m_CallStore = true;
		this.CloseEX();
	}

	public void SetCallCitizenList(tk2dUIItem uiItem)
	{
		this.m_CallCitizenList = true;
		this.CloseEX();
	}

	private bool CheckIfCanBuyMaxCitizen()
	{
		// Returns the shared purchase check. When it is false, this also opens a box whose OK
		// leads to the citizen list; callers show the store-or-list box only when it is true.
		bool canBuy = WelriNia.CheckIfCanBuyMaxCitizen();
		if (!canBuy)
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
			Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(3122));
			Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(102));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(this.SetCallCitizenList));
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
		return canBuy;
	}

	private void ShowOpenCitizenListOrBuyMaxCitizenMessage()
	{
		// Shown when more citizen places can be bought: cancel leads to the store and OK to the
		// citizen list.
		Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
		Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7016));
		Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(1424));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));
		Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(new Action<tk2dUIItem>(this.SetCallStore));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(this.SetCallCitizenList));
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}

	public class S_SummonFilter
	{
		/// <summary>
		/// Page for SP rows, equal to the browsed altar level minus one.
		/// </summary>
		public int m_Page;

		public S_SummonFilter()
		{
			this.m_Page = 0;
		}
	}

	public class S_SummonData
	{
		public List<S_ItemMall_Tmp> m_CollectData = new List<S_ItemMall_Tmp>();

		public List<S_ItemMall_Tmp> m_TempShowData = new List<S_ItemMall_Tmp>();

		public S_SummonData()
		{
		}
	}

	[Serializable]
	public class S_SummonButton
	{
		public tk2dUIItem m_ContinuousSummonButton;

		public tk2dSprite m_ContinuousSummonButton_Disable;

		public TextMesh m_ContinuousSummonText;

		public TMPro.TextMeshPro m_ContinuousPriceText;

		public tk2dUIItem m_SummonButton;

		public tk2dSprite m_SummonButton_Disable;

		public TextMesh m_SummonText;

		public TMPro.TextMeshPro m_PriceText;

		public S_SummonButton()
		{
			this.m_ContinuousSummonText = new TextMesh();
			this.m_SummonText = new TextMesh();
		}

		public void SetContinuousSummonButtonEnable(bool bEnable)
		{
			if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.ChooseSummonLV != Singleton<GUISummon>.instance.m_NowChooseSummonLV && Singleton<GUISummon>.instance.m_Type == ENUM_SummonType.Soul)
			{
				bEnable = false;
			}
			this.m_ContinuousSummonButton.enabled = bEnable;
			this.m_ContinuousSummonButton_Disable.gameObject.SetActive(!bEnable);
			if (bEnable)
			{
				this.m_ContinuousSummonText.color = WelriNia.ConvertRGBToColor(212, 197, 175);
			}
			else
			{
				this.m_ContinuousSummonText.color = Color.white;
			}
		}

		public void SetSummonButtonEnable(bool bEnable)
		{
			if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.ChooseSummonLV != Singleton<GUISummon>.instance.m_NowChooseSummonLV && Singleton<GUISummon>.instance.m_Type == ENUM_SummonType.Soul)
			{
				bEnable = false;
			}
			this.m_SummonButton.enabled = bEnable;
			this.m_SummonButton_Disable.gameObject.SetActive(!bEnable);
			if (bEnable)
			{
				this.m_SummonText.color = WelriNia.ConvertRGBToColor(212, 197, 175);
			}
			else
			{
				this.m_SummonText.color = Color.white;
			}
		}
	}

	[Serializable]
	public class MoneyDynamicListController : DynamicListController
	{
		public GameObject m_MoveContent;

		public tk2dSprite m_LeftArrowSprite;

		public tk2dSprite m_RightArrowSprite;

		public List<cUI_SummonByMoneySlot> m_SlotList = new List<cUI_SummonByMoneySlot>();

		public List<S_ItemMall_Tmp> m_DisplayData = new List<S_ItemMall_Tmp>();

		/// <summary>
		/// Last highlighted index. It starts at -1 so the first RefreshSelectContent always runs.
		/// </summary>
		private int m_LastClickID = -1;

		public Vector3 m_MoveContentOriLocalPos
		{
			get;
			private set;
		}

		public int m_NowClickID
		{
			get;
			private set;
		}

		public int m_NowUpgradeClickID
		{
			get;
			private set;
		}

		public int m_NowClickGUID
		{
			get;
			private set;
		}

		public int m_NowPage
		{
			get;
			set;
		}

		public MoneyDynamicListController()
		{
			this.m_NowClickID = 0;
			this.m_NowUpgradeClickID = -1;
			this.m_NowClickGUID = -1;
			this.m_LastClickID = -1;
		}

		public void SetLeftArrowVisible(bool bVisible)
		{
			this.m_LeftArrowSprite.gameObject.SetActive(bVisible);
		}

		public void SetRightArrowVisible(bool bVisible)
		{
			this.m_RightArrowSprite.gameObject.SetActive(bVisible);
		}

		public void Init()
		{
			// Records the content's start position and syncs the selected GUID.
			this.m_MoveContentOriLocalPos = this.m_MoveContent.transform.localPosition;
			this.InitGUID();
		}

		public void SetNowClickID(int ClickID)
		{
			if (ClickID < 0)
			{
				return;
			}
			this.m_NowClickID = ClickID;
		}

		public void InitGUID()
		{
			// Resyncs the selected GUID from the selected index. An index past the end falls back
			// to 0, and an empty list leaves both values unchanged.
			if (this.m_DisplayData == null || this.m_DisplayData.Count == 0)
			{
				return;
			}
			if (this.m_NowClickID >= this.m_DisplayData.Count)
			{
				this.m_NowClickID = 0;
			}
			this.m_NowClickGUID = this.m_DisplayData[this.m_NowClickID].GUID;
		}

		public void AllSlotSetEnable(bool bEnable)
		{
			foreach (cUI_SummonByMoneySlot current in this.m_SlotList)
			{
				if (bEnable)
				{
					current.RemoveBaseDisableBaseCallList(Singleton<GUISummon>.instance.gameObject);
				}
				else
				{
					current.AddBaseDisableBaseCallList(Singleton<GUISummon>.instance.gameObject);
				}
			}
		}

		public override int GetDisplayDataCount()
		{
			return this.m_DisplayData.Count;
		}

		public override void CreateListGraphics()
		{
			// Wraps each content object the base class created and wires its click and upgrade
			// handlers once.
			base.CreateListGraphics();
			int index = 0;
			foreach (Transform current in this.m_UnusedContentItems)
			{
				cUI_SummonByMoneySlot slot = new cUI_SummonByMoneySlot();
				slot.Init(current.gameObject, index);
				slot.m_Base.OnClickUIItem += new Action<tk2dUIItem>(this.OnSlotButtonClick);
				slot.m_UpgradeButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnSlotUpgradeButtonClick);
				this.m_SlotList.Add(slot);
				index++;
			}
		}

		protected override void CustomizeListObject(Transform contentRoot, int itemId)
		{
			// Finds the wrapper holding the recycled object, fills it with row itemId, and
			// highlights it when itemId is the selected row.
			base.CustomizeListObject(contentRoot, itemId);
			int slotIndex = this.m_SlotList.FindIndex((cUI_SummonByMoneySlot r) => r.m_Base.transform.Equals(contentRoot));
			if (slotIndex < 0)
			{
				return;
			}
			this.m_SlotList[slotIndex].SetData(this.m_DisplayData[itemId]);
			this.m_SlotList[slotIndex].SetSelectContentVisible(false);
			if (slotIndex == this.m_DisplayData.Count - 1)
			{
				this.m_SlotList[slotIndex].m_TriangleSprite.gameObject.SetActive(false);
			}
			if (this.m_NowClickID != -1 && itemId == this.m_NowClickID)
			{
				this.m_SlotList[slotIndex].SetSelectContentVisible(true);
			}
		}

		protected override void ClearListObject(Transform contentRoot)
		{
			// Empties the wrapper of an object the base class took out of view.
			base.ClearListObject(contentRoot);
			int slotIndex = this.m_SlotList.FindIndex((cUI_SummonByMoneySlot r) => r.m_Base.transform.Equals(contentRoot));
			if (slotIndex < 0)
			{
				return;
			}
			this.m_SlotList[slotIndex].SetEmpty();
		}

		public override void UpdateListGraphics()
		{
			// Arrows follow the same rule as the gem list: both hidden when content fits, left
			// hidden at the start, right at the end.
			base.UpdateListGraphics();
			this.SetLeftArrowVisible(true);
			this.SetRightArrowVisible(true);
			if (this.m_ScrollableArea.ContentLength <= this.m_ScrollableArea.VisibleAreaLength)
			{
				this.SetLeftArrowVisible(false);
				this.SetRightArrowVisible(false);
			}
			else if (this.m_ScrollableArea.Value <= 0f)
			{
				this.SetLeftArrowVisible(false);
			}
			else if (this.m_ScrollableArea.Value >= 1f)
			{
				this.SetRightArrowVisible(false);
			}
		}

		public void RefreshSelectContent()
		{
			// Highlights the selected row's slot, matched by GUID. Skipped when the index has not
			// changed since the last call. An index past the end falls back to 0.
			if (this.m_DisplayData == null || this.m_DisplayData.Count == 0 || this.m_LastClickID == this.m_NowClickID)
			{
				return;
			}
			if (this.m_NowClickID >= this.m_DisplayData.Count)
			{
				this.m_NowClickID = 0;
			}
			if (this.m_DisplayData[this.m_NowClickID] == null)
			{
				return;
			}
			this.m_NowClickGUID = this.m_DisplayData[this.m_NowClickID].GUID;
			int slotIndex = this.m_SlotList.FindIndex((cUI_SummonByMoneySlot r) => r.m_GUID.Equals(this.m_NowClickGUID));
			if (slotIndex < 0 || slotIndex >= this.m_SlotList.Count)
			{
				return;
			}
			foreach (cUI_SummonByMoneySlot current in this.m_SlotList)
			{
				current.SetSelectContentVisible(false);
			}
			this.m_SlotList[slotIndex].SetSelectContentVisible(true);
			// While the summon animation or result is open, a move to a higher index from a valid
			// one (a gacha level-up) restarts the level-up effect by switching it off and on.
			if ((Singleton<GUISummonAni>.instance.gameObject.activeInHierarchy || Singleton<GUISummonResult>.instance.gameObject.activeInHierarchy) && this.m_NowClickID > this.m_LastClickID && this.m_LastClickID >= 0 && this.m_SlotList[slotIndex].m_LvUpEffect != null)
			{
				this.m_SlotList[slotIndex].m_LvUpEffect.SetActive(false);
				this.m_SlotList[slotIndex].m_LvUpEffect.SetActive(true);
			}
			this.m_LastClickID = this.m_NowClickID;
		}

		public void SetSelectSlotIDByGUID(int GUID)
		{
			int index = this.m_DisplayData.FindIndex((S_ItemMall_Tmp r) => r.GUID.Equals(GUID));
			if (index < 0)
			{
				return;
			}
			this.SetNowClickID(index);
			this.RefreshSelectContent();
		}

		public void AutoClickSlotAfterBuyUpgrade()
		{
			// Selects the row whose upgrade was just bought. Does nothing if no upgrade button was
			// pressed.
			if (this.m_NowUpgradeClickID == -1)
			{
				return;
			}
			this.m_NowClickID = this.m_NowUpgradeClickID;
			this.m_NowClickGUID = this.m_DisplayData[this.m_NowClickID].GUID;
			Singleton<GUISummon>.instance.RefreshDescAndButtom();
			this.RefreshSelectContent();
		}

		public void OnSlotButtonClick(tk2dUIItem uiItem)
		{
			// Finds the clicked item's position among the visible content objects and adds the
			// index of the first visible row. For example, a first visible row of 4 and the third
			// object give row 6. That row is selected if it is in range.
			int index = 0;
			int foundIndex = -1;
			foreach (Transform current in this.m_CachedContentItems)
			{
				if (uiItem.transform.IsChildOf(current))
				{
					foundIndex = index;
					break;
				}
				index++;
			}
			this.m_NowClickID = this.m_FirstCachedItem + foundIndex;
			if (this.m_NowClickID < 0 || this.m_NowClickID >= this.m_DisplayData.Count)
			{
				return;
			}
			this.m_NowClickGUID = this.m_DisplayData[this.m_NowClickID].GUID;
			Singleton<GUISummon>.instance.RefreshDescAndButtom();
			this.RefreshSelectContent();
		}

		protected void OnSlotUpgradeButtonClick(tk2dUIItem uiItem)
		{
			// Picks the soul or gem upgrade product by the row's money type and asks for
			// confirmation at DiscountPrice, or at Price when the discount is -1.
			int index = 0;
			int foundIndex = -1;
			foreach (Transform current in this.m_CachedContentItems)
			{
				if (uiItem.transform.IsChildOf(current))
				{
					foundIndex = index;
					break;
				}
				index++;
			}
			int dataIndex = this.m_FirstCachedItem + foundIndex;
			if (dataIndex < 0 || dataIndex >= this.m_DisplayData.Count)
			{
				return;
			}
			S_ItemMall_Tmp itemMall = this.m_DisplayData[dataIndex];
			if (itemMall == null)
			{
				return;
			}
			this.m_NowUpgradeClickID = dataIndex;
			S_ItemMall_Tmp upgradeItem = null;
			switch (itemMall.MoneyType)
			{
			case ENUM_MoneyType.ENUM_MoneyType_SP:
				upgradeItem = GameDataDB.ItemMallDB.GetData(GameDefine.ITEMMALL_INSTANTLY_SUMMON_UPGRADE_SOUL);
				break;
			case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
				upgradeItem = GameDataDB.ItemMallDB.GetData(GameDefine.ITEMMALL_INSTANTLY_SUMMON_UPGRADE_ITEMMALL);
				break;
			}
			if (upgradeItem == null)
			{
				return;
			}
			int price = upgradeItem.Price;
			if (upgradeItem.DiscountPrice != -1)
			{
				price = upgradeItem.DiscountPrice;
			}
			int totalPrice = price;
			Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), string.Empty));
			Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3104), new object[]
			{
				totalPrice,
				WelriNia.GetMoneyStringByType(upgradeItem.MoneyType),
				4
			}));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(this.OnUpgradeOKClick));
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}

		protected void OnUpgradeOKClick(tk2dUIItem uiItem)
		{
			// Buys the same upgrade product after re-checking the row. A positive price above the
			// gem balance leads to the top-up box instead.
			if (this.m_NowUpgradeClickID < 0 || this.m_NowUpgradeClickID >= this.m_DisplayData.Count)
			{
				return;
			}
			S_ItemMall_Tmp itemMall = this.m_DisplayData[this.m_NowUpgradeClickID];
			if (itemMall == null)
			{
				return;
			}
			S_ItemMall_Tmp upgradeItem = null;
			switch (itemMall.MoneyType)
			{
			case ENUM_MoneyType.ENUM_MoneyType_SP:
				upgradeItem = GameDataDB.ItemMallDB.GetData(GameDefine.ITEMMALL_INSTANTLY_SUMMON_UPGRADE_SOUL);
				break;
			case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
				upgradeItem = GameDataDB.ItemMallDB.GetData(GameDefine.ITEMMALL_INSTANTLY_SUMMON_UPGRADE_ITEMMALL);
				break;
			}
			if (upgradeItem == null)
			{
				return;
			}
			int price = upgradeItem.Price;
			if (upgradeItem.DiscountPrice != -1)
			{
				price = upgradeItem.DiscountPrice;
			}
			int totalPrice = price;
			if (totalPrice > 0 && Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < totalPrice)
			{
				Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUISummon>.instance);
				Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144), new object[0]));
				Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419), new object[0]));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick));
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick));
				Singleton<GUIOKCancelBox>.instance.OpenEX();
			}
			else
			{
				switch (itemMall.MoneyType)
				{
				case ENUM_MoneyType.ENUM_MoneyType_SP:
					JsonSlot_ItemMall.ItemMallBuy(GameDefine.ITEMMALL_INSTANTLY_SUMMON_UPGRADE_SOUL, 1, 0, 0, 0, 0);
					break;
				case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
					JsonSlot_ItemMall.ItemMallBuy(GameDefine.ITEMMALL_INSTANTLY_SUMMON_UPGRADE_ITEMMALL, 1, 0, 0, 0, 0);
					break;
				}
			}
		}

		public void ShowMoneyTop(bool show)
		{
			foreach (cUI_SummonByMoneySlot current in this.m_SlotList)
			{
				current.ShowMoneyTop(show);
			}
		}

		public void DisableLvUpEffect()
		{
			// Hides every slot's level-up effect.
			foreach (cUI_SummonByMoneySlot current in this.m_SlotList)
			{
				if (current.m_LvUpEffect != null)
				{
					current.m_LvUpEffect.SetActive(false);
				}
			}
		}
	}

	[Serializable]
	public class TicketDynamicListController : DynamicListController
	{
		public tk2dSprite m_Arrow_L;

		public tk2dSprite m_Arrow_R;

		private float m_SlotItemX;

		public List<cUI_SummonByTicketSlot> m_SlotList = new List<cUI_SummonByTicketSlot>();

		public List<S_ItemMall_Tmp> m_DisplayData = new List<S_ItemMall_Tmp>();

		public int m_NowClickID
		{
			get;
			private set;
		}

		public int m_NowClickGUID
		{
			get;
			private set;
		}

		public void SetNowClickID(int ClickID)
		{
			if (ClickID < 0)
			{
				return;
			}
			this.m_NowClickID = ClickID;
		}

		public TicketDynamicListController()
		{
			this.m_NowClickID = 0;
			this.m_NowClickGUID = -1;
		}

		public void Init()
		{
			this.InitGUID();
		}

		public void InitGUID()
		{
			if (this.m_DisplayData == null || this.m_DisplayData.Count == 0)
			{
				return;
			}
			if (this.m_NowClickID >= this.m_DisplayData.Count)
			{
				this.m_NowClickID = 0;
			}
			this.m_NowClickGUID = this.m_DisplayData[this.m_NowClickID].GUID;
		}

		public void AllSlotSetEnable(bool bEnable)
		{
			// Toggles each slot's base item directly instead of using a disable list.
			foreach (cUI_SummonByTicketSlot current in this.m_SlotList)
			{
				current.m_Base.enabled = bEnable;
			}
		}

		public override int GetDisplayDataCount()
		{
			return this.m_DisplayData.Count;
		}

		public void SelectSlotWithTicket()
		{
			// Keeps the previous ticket if it is still owned; otherwise it takes the first owned
			// ticket, or row 0 if none is owned. The chosen row is then highlighted and scrolled
			// into view.
			bool found = false;
			int nowClickID = 0;
			if (this.m_NowClickGUID != -1)
			{
				for (int i = 0; i < this.m_DisplayData.Count; i++)
				{
					S_ItemMall_Tmp itemMall = this.m_DisplayData[i];
					if (itemMall.GUID == this.m_NowClickGUID)
					{
						S_ItemData itemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(itemMall.RelationGUID);
						if (itemData != null && itemData.count > 0)
						{
							nowClickID = i;
							found = true;
							break;
						}
					}
				}
			}
			if (!found)
			{
				for (int j = 0; j < this.m_DisplayData.Count; j++)
				{
					S_ItemMall_Tmp itemMall2 = this.m_DisplayData[j];
					S_ItemData itemData2 = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(itemMall2.RelationGUID);
					if (itemData2 != null && itemData2.count > 0)
					{
						nowClickID = j;
						break;
					}
				}
			}
			this.SetNowClickID(nowClickID);
			this.RefreshSelectContent();
			this.ScrollToIndex(nowClickID);
		}

		public override void CreateListGraphics()
		{
			base.CreateListGraphics();
			int index = 0;
			foreach (Transform current in this.m_UnusedContentItems)
			{
				cUI_SummonByTicketSlot slot = new cUI_SummonByTicketSlot();
				slot.Init(current.gameObject);
				slot.m_Base.OnClickUIItem += new Action<tk2dUIItem>(this.OnSlotButtonClick);
				this.m_SlotList.Add(slot);
				index++;
			}
		}

		protected override void CustomizeListObject(Transform contentRoot, int itemId)
		{
			base.CustomizeListObject(contentRoot, itemId);
			int slotIndex = this.m_SlotList.FindIndex((cUI_SummonByTicketSlot r) => r.m_Base.transform.Equals(contentRoot));
			if (slotIndex < 0)
			{
				return;
			}
			this.m_SlotList[slotIndex].SetData(this.m_DisplayData[itemId]);
			this.m_SlotList[slotIndex].SetSelectContentVisible(false);
			if (this.m_NowClickID != -1 && this.m_DisplayData[itemId].GUID == this.m_NowClickGUID)
			{
				this.m_SlotList[slotIndex].SetSelectContentVisible(true);
			}
		}

		protected override void ClearListObject(Transform contentRoot)
		{
			base.ClearListObject(contentRoot);
			int slotIndex = this.m_SlotList.FindIndex((cUI_SummonByTicketSlot r) => r.m_Base.transform.Equals(contentRoot));
			if (slotIndex < 0)
			{
				return;
			}
			this.m_SlotList[slotIndex].SetEmpty();
		}

		public override void UpdateListGraphics()
		{
			base.UpdateListGraphics();
			this.m_Arrow_L.gameObject.SetActive(true);
			this.m_Arrow_R.gameObject.SetActive(true);
			if (this.m_ScrollableArea.ContentLength <= this.m_ScrollableArea.VisibleAreaLength)
			{
				this.m_Arrow_L.gameObject.SetActive(false);
				this.m_Arrow_R.gameObject.SetActive(false);
			}
			else if (this.m_ScrollableArea.Value <= 0f)
			{
				this.m_Arrow_L.gameObject.SetActive(false);
			}
			else if (this.m_ScrollableArea.Value >= 1f)
			{
				this.m_Arrow_R.gameObject.SetActive(false);
			}
		}

		public void RefreshSelectContent()
		{
			// Unlike the soul list, there is no unchanged-index early return, so the highlight is
			// always reapplied.
			if (this.m_DisplayData == null || this.m_DisplayData.Count == 0)
			{
				return;
			}
			if (this.m_NowClickID >= this.m_DisplayData.Count)
			{
				this.m_NowClickID = 0;
			}
			if (this.m_DisplayData[this.m_NowClickID] == null)
			{
				return;
			}
			this.m_NowClickGUID = this.m_DisplayData[this.m_NowClickID].GUID;
			int slotIndex = this.m_SlotList.FindIndex((cUI_SummonByTicketSlot r) => r.m_GUID.Equals(this.m_NowClickGUID));
			if (slotIndex < 0 || slotIndex >= this.m_SlotList.Count)
			{
				return;
			}
			foreach (cUI_SummonByTicketSlot current in this.m_SlotList)
			{
				current.SetSelectContentVisible(false);
			}
			this.m_SlotList[slotIndex].SetSelectContentVisible(true);
		}

		public void SetSelectSlotIDByGUID(int GUID)
		{
			int index = this.m_DisplayData.FindIndex((S_ItemMall_Tmp r) => r.GUID.Equals(GUID));
			if (index < 0)
			{
				return;
			}
			this.SetNowClickID(index);
			this.RefreshSelectContent();
		}

		private void OnSlotButtonClick(tk2dUIItem uiItem)
		{
			// Maps the clicked item to a data row the same way as the soul list, then selects that
			// row if it is in range and not null.
			int index = 0;
			int foundIndex = -1;
			foreach (Transform current in this.m_CachedContentItems)
			{
				if (uiItem.transform.IsChildOf(current))
				{
					foundIndex = index;
					break;
				}
				index++;
			}
			this.m_NowClickID = this.m_FirstCachedItem + foundIndex;
			if (this.m_NowClickID < 0 || this.m_NowClickID >= this.m_DisplayData.Count)
			{
				return;
			}
			if (this.m_DisplayData[this.m_NowClickID] == null)
			{
				return;
			}
			this.m_NowClickGUID = this.m_DisplayData[this.m_NowClickID].GUID;
			Singleton<GUISummon>.instance.RefreshDescAndButtom();
			this.RefreshSelectContent();
		}

		public void ShowMoneyTop(bool show)
		{
			foreach (cUI_SummonByTicketSlot current in this.m_SlotList)
			{
				current.ShowMoneyTop(show);
			}
		}
	}

	public class TopPriorityComparer : IComparer<S_ItemMall_Tmp>
	{
		public int Compare(S_ItemMall_Tmp x, S_ItemMall_Tmp y)
		{
			int result = 0;
			if (x != null && y != null)
			{
				if (x.DiscountPrice == -1 && y.DiscountPrice == -1 && x.MaxBuyCount == -1 && y.MaxBuyCount == -1)
				{
					result = 0;
				}
				else if ((x.DiscountPrice != -1 && y.DiscountPrice == -1) || (x.MaxBuyCount != -1 && y.MaxBuyCount == -1))
				{
					if (x.TopPriority > 0)
					{
						result = -1;
					}
				}
				else if ((x.DiscountPrice == -1 && y.DiscountPrice != -1) || (x.MaxBuyCount == -1 && y.MaxBuyCount != -1))
				{
					if (y.TopPriority > 0)
					{
						result = 1;
					}
				}
				else if ((x.DiscountPrice != -1 && y.DiscountPrice != -1) || (x.MaxBuyCount != -1 && y.MaxBuyCount != -1))
				{
					result = -x.TopPriority.CompareTo(y.TopPriority);
				}
			}
			return result;
		}
	}
}
