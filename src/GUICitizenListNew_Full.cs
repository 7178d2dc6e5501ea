/*
 * Shows the player's citizens in a scrollable, sortable list, with action buttons that act on the
 * selected citizen. The outer singleton keeps its own cached copy of the role's citizen data. It
 * sorts that list in place with TopPriorityComparer according to m_AttributeSort, can filter it,
 * and hands the same list instance to the nested controller. The controller binds pooled slot
 * objects to list entries and tracks the selection as both a static index and a citizen guid,
 * which InitCitizenGUID reconciles after each re-sort. Clicking a slot moves the highlight and
 * pulses the buttons; when the pulse completes, the button states are refreshed. Citizens drawn
 * while the menu is open are recorded and handed to game system data on Close, just before it
 * saves.
 */
using Holoville.HOTween;
using MsgPack.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Robot;

[Prefab("Prefabs/HUD/Menu/CitizenListNew_FullMenu")]
public class GUICitizenListNew_Full : Singleton<GUICitizenListNew_Full>
{
	/// <summary>
	/// Binds the pooled slot objects of the base DynamicListController to entries of m_DisplayData
	/// and keeps the selection. The selection lives in three places: the static index m_NowClickID,
	/// m_NowClickCitizenGUID, and m_IntensifyCitizenGUID, which is set only by clicks.
	/// </summary>
	[Serializable]
	public class CitizenListNewDynamicListController : DynamicListController
	{
		/// <summary>
		/// Guid of the last citizen the user clicked, -1 until then. UpdateNowClickIDByGUID reads
		/// it to find that citizen again after a re-sort.
		/// </summary>
		private int m_IntensifyCitizenGUID;

		public tk2dSprite m_Arrow_L;

		public tk2dSprite m_Arrow_R;

		/// <summary>
		/// A position in m_DisplayData, not a guid, so it goes stale whenever the list is re-sorted
		/// or filtered. Because it is static, the outer class reads it through the nested type
		/// name.
		/// </summary>
		public static int m_NowClickID
		{
			get;
			private set;
		}

		/// <summary>
		/// Guid of the selected citizen, or -1 when none is selected. The outer class reads it for
		/// the button state, the info panel and the lock toggle.
		/// </summary>
		public int m_NowClickCitizenGUID
		{
			get;
			private set;
		}

		/// <summary>
		/// One wrapper per pooled content item, built in CreateListGraphics. A wrapper is matched
		/// to a pooled transform through its m_Base transform.
		/// </summary>
		public List<cUI_CitizenListNew_FullSlot> m_SlotList = new List<cUI_CitizenListNew_FullSlot>();

		/// <summary>
		/// RefreshCitizenListAll assigns the outer class's cached list here, so both names refer to
		/// the same List and changes to one show in the other.
		/// </summary>
		public List<S_CitizenData> m_DisplayData = new List<S_CitizenData>();

		public CitizenListNewDynamicListController()
		{
			// Both guids start at -1, so the first InitCitizenGUID keeps the current static index
			// instead of searching by guid.
			this.m_NowClickCitizenGUID = (this.m_IntensifyCitizenGUID = -1);
		}

		/// <summary>
		/// With the guid cleared, the next InitCitizenGUID keeps the static index position after a
		/// re-sort instead of following the previously selected citizen.
		/// </summary>
		public void ResetNowClickCitizenGUID()
		{
			this.m_NowClickCitizenGUID = -1;
		}

		/// <summary>
		/// Reconciles the static index with the guid after m_DisplayData changes, then scrolls so
		/// the selection is in view. Without a guid, an index past the end resets to 0. With a
		/// guid, the index is looked up by guid and falls back to 0 when that citizen is gone. The
		/// guid is then rewritten from the entry chosen, so a fallback also moves the guid to that
		/// citizen.
		/// </summary>
		public void InitCitizenGUID()
		{
			if (this.m_DisplayData == null)
			{
				return;
			}
			if (this.m_DisplayData.Count == 0)
			{
				return;
			}
			if (this.m_NowClickCitizenGUID < 0)
			{
				if (CitizenListNewDynamicListController.m_NowClickID >= this.m_DisplayData.Count)
				{
					CitizenListNewDynamicListController.m_NowClickID = 0;
				}
			}
			else
			{
				CitizenListNewDynamicListController.m_NowClickID = this.m_DisplayData.FindIndex((S_CitizenData x) => x.guid.Equals(this.m_NowClickCitizenGUID));
				if (CitizenListNewDynamicListController.m_NowClickID < 0)
				{
					CitizenListNewDynamicListController.m_NowClickID = 0;
				}
			}
			S_CitizenData s_CitizenData = this.m_DisplayData[CitizenListNewDynamicListController.m_NowClickID];
			if (s_CitizenData == null)
			{
				return;
			}
			this.m_NowClickCitizenGUID = s_CitizenData.guid;
			// The scroll fraction needs at least two entries. Example: with 5 entries and the
			// selection at index 2, Value = 2 / 4 = 0.5. A single entry scrolls to 0.
			if (this.m_DisplayData.Count > 1)
			{
				this.m_ScrollableArea.Value = (float)CitizenListNewDynamicListController.m_NowClickID / (this.m_DisplayData.Count - 1);
			}
			else
			{
				this.m_ScrollableArea.Value = 0f;
			}
		}

		/// <summary>
		/// Points the static index at the last clicked citizen in the re-sorted list. It falls back
		/// to the first entry when that guid is absent or still -1. Unlike InitCitizenGUID, it
		/// neither changes m_NowClickCitizenGUID nor scrolls.
		/// </summary>
		public void UpdateNowClickIDByGUID()
		{
			CitizenListNewDynamicListController.m_NowClickID = this.m_DisplayData.FindIndex((S_CitizenData r) => r.guid.Equals(this.m_IntensifyCitizenGUID));
			if (CitizenListNewDynamicListController.m_NowClickID == -1)
			{
				CitizenListNewDynamicListController.m_NowClickID = 0;
			}
		}

		public override int GetDisplayDataCount()
		{
			return this.m_DisplayData.Count;
		}

		/// <summary>
		/// Wraps each unused pooled item that the base class created and routes its base button to
		/// OnSlotButtonClick. Awake calls this first, because CustomizeListObject and
		/// ClearListObject find slots only through m_SlotList.
		/// </summary>
		public override void CreateListGraphics()
		{
			base.CreateListGraphics();
			int num = 0;
			foreach (Transform transform in this.m_UnusedContentItems)
			{
				cUI_CitizenListNew_FullSlot cUI_CitizenListNew_FullSlot = new cUI_CitizenListNew_FullSlot();
				cUI_CitizenListNew_FullSlot.Init(transform.gameObject);
				cUI_CitizenListNew_FullSlot.m_Base.OnClickUIItem += new Action<tk2dUIItem>(this.OnSlotButtonClick);
				this.m_SlotList.Add(cUI_CitizenListNew_FullSlot);
				num++;
			}
		}

		/// <summary>
		/// Runs when the base list puts data entry itemId into a pooled transform; a transform that
		/// matches no wrapper is ignored. Each citizen drawn here is recorded as viewed. The slot
		/// is first reset to the unselected look and then highlighted only if itemId equals the
		/// static index, so a recycled slot does not keep an old highlight.
		/// </summary>
		protected override void CustomizeListObject(Transform contentRoot, int itemId)
		{
			base.CustomizeListObject(contentRoot, itemId);
			int slotIndex = this.m_SlotList.FindIndex((cUI_CitizenListNew_FullSlot r) => r.m_Base.transform.Equals(contentRoot));
			if (slotIndex < 0)
			{
				return;
			}
			Singleton<GUICitizenListNew_Full>.instance.AddViewedCitizen(this.m_DisplayData[itemId].guid);
			this.m_SlotList[slotIndex].SetData(this.m_DisplayData[itemId]);
			this.m_SlotList[slotIndex].m_NameText.color = WelriNia.ConvertRGBToColor(185, 207, 223);
			this.m_SlotList[slotIndex].m_SelectContent.SetActive(false);
			if (CitizenListNewDynamicListController.m_NowClickID != -1 && itemId == CitizenListNewDynamicListController.m_NowClickID)
			{
				this.SetSlotSelected(slotIndex);
			}
		}

		/// <summary>
		/// Both arrows are shown first, then hidden by case. Both hide when the content fits the
		/// visible area. Only the left arrow hides at the start (Value &lt;= 0), and only the right
		/// arrow hides at the end (Value &gt;= 1). Example: overflowing content at Value 0 hides
		/// just the left arrow.
		/// </summary>
		public override void UpdateListGraphics()
		{
			base.UpdateListGraphics();
			this.m_Arrow_L.gameObject.SetActive(true);
			this.m_Arrow_R.gameObject.SetActive(true);
			if (this.m_ScrollableArea.ContentLength <= this.m_ScrollableArea.VisibleAreaLength)
			{
				this.m_Arrow_L.gameObject.SetActive(false);
				this.m_Arrow_R.gameObject.SetActive(false);
				return;
			}
			if (this.m_ScrollableArea.Value <= 0f)
			{
				this.m_Arrow_L.gameObject.SetActive(false);
				return;
			}
			if (this.m_ScrollableArea.Value >= 1f)
			{
				this.m_Arrow_R.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// When the base list releases a pooled transform, the matching wrapper is blanked. A
		/// transform that matches no wrapper is ignored.
		/// </summary>
		protected override void ClearListObject(Transform contentRoot)
		{
			base.ClearListObject(contentRoot);
			int slotIndex = this.m_SlotList.FindIndex((cUI_CitizenListNew_FullSlot r) => r.m_Base.transform.Equals(contentRoot));
			if (slotIndex < 0)
			{
				return;
			}
			this.m_SlotList[slotIndex].SetEmpty();
		}

		/// <summary>
		/// Moves the highlight to the slot currently showing the selected entry. It takes the entry
		/// at the static index, resetting that index to 0 if it is past the end, and finds the slot
		/// by that entry's guid. Every slot has its highlight and colours restored before the one
		/// slot is selected. If no visible slot shows the selected citizen, nothing changes.
		/// </summary>
		private void RefreshSelectContent()
		{
			if (this.m_DisplayData == null)
			{
				return;
			}
			if (this.m_DisplayData.Count == 0)
			{
				return;
			}
			if (CitizenListNewDynamicListController.m_NowClickID >= this.m_DisplayData.Count)
			{
				CitizenListNewDynamicListController.m_NowClickID = 0;
			}
			S_CitizenData pCitizenData = this.m_DisplayData[CitizenListNewDynamicListController.m_NowClickID];
			if (pCitizenData == null)
			{
				return;
			}
			// The slot is found by the guid it displays, because CustomizeListObject sets which
			// entry a slot shows; its position in m_SlotList does not decide it.
			int slotIndex = this.m_SlotList.FindIndex((cUI_CitizenListNew_FullSlot r) => r.m_GUID.Equals(pCitizenData.guid));
			if (slotIndex < 0 || slotIndex >= this.m_SlotList.Count)
			{
				return;
			}
			using (List<cUI_CitizenListNew_FullSlot>.Enumerator enumerator = this.m_SlotList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					cUI_CitizenListNew_FullSlot current = enumerator.Current;
					current.m_SelectContent.SetActive(false);
					current.m_NameText.color = WelriNia.ConvertRGBToColor(185, 207, 223);
					current.SetStatusTextOribinalColor();
				}
			}
			this.SetSlotSelected(slotIndex);
		}

		/// <summary>
		/// Applies the selected look to one slot: its select content is shown, the name is darkened
		/// and the five stat texts turn white. RefreshSelectContent restores the stat colours
		/// through SetStatusTextOribinalColor, while CustomizeListObject resets only the name
		/// colour and the select content.
		/// </summary>
		private void SetSlotSelected(int index)
		{
			this.m_SlotList[index].m_SelectContent.SetActive(true);
			this.m_SlotList[index].m_NameText.color = WelriNia.ConvertRGBToColor(10, 32, 55);
			this.m_SlotList[index].m_HPText.color = Color.white;
			this.m_SlotList[index].m_AttackText.color = Color.white;
			this.m_SlotList[index].m_DefenseText.color = Color.white;
			this.m_SlotList[index].m_FoodText.color = Color.white;
			this.m_SlotList[index].m_EntertainmentText.color = Color.white;
		}

		/// <summary>
		/// Finds which cached content item is an ancestor of the clicked UI item. offset counts
		/// cached items in order until the match, so a click in the third cached item gives offset
		/// 2.
		/// </summary>
		private void OnSlotButtonClick(tk2dUIItem uiItem)
		{
			int offset = 0;
			int clickedOffset = -1;
			using (List<Transform>.Enumerator enumerator = this.m_CachedContentItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Transform current = enumerator.Current;
					if (uiItem.transform.IsChildOf(current))
					{
						clickedOffset = offset;
						break;
					}
					offset++;
				}
			}
			// The clicked item's offset in the cached window, added to the first cached index,
			// gives the data index. If no cached item contains the click, clickedOffset stays -1
			// and the bounds check rejects the result.
			CitizenListNewDynamicListController.m_NowClickID = this.m_FirstCachedItem + clickedOffset;
			if (CitizenListNewDynamicListController.m_NowClickID < 0 || CitizenListNewDynamicListController.m_NowClickID >= this.m_DisplayData.Count)
			{
				return;
			}
			S_CitizenData currentData = this.m_DisplayData[CitizenListNewDynamicListController.m_NowClickID];
			if (currentData == null)
			{
				return;
			}
			// Both guids follow the click, so later calls to InitCitizenGUID and
			// UpdateNowClickIDByGUID find this citizen after a re-sort.
			this.m_NowClickCitizenGUID = (this.m_IntensifyCitizenGUID = currentData.guid);
			this.RefreshSelectContent();
			// The button icons and enabled state update only when the pulse finishes, because
			// OnScaleComplete calls RefreshButton.
			Singleton<GUICitizenListNew_Full>.instance.ScaleButton();
		}
	}

	/// <summary>
	/// Orders citizens by building a list of numeric keys for each side. The sort type comes from
	/// the outer singleton's m_AttributeSort, so changing that changes this comparer's results.
	/// Keys mix template values from CitizenDB (VocSort, StarLV), the citizen's normal level, and
	/// final attributes from the role's tempCitizenData.
	/// </summary>
	public class TopPriorityComparer : IComparer<S_CitizenData>
	{
		public int Compare(S_CitizenData x, S_CitizenData y)
		{
			int result = 0;
			List<double> xKeys = new List<double>();
			List<double> yKeys = new List<double>();
			if (x != null && x != null && y != null && y != null)
			{
				// A citizen that has no temp data, or whose temp data or final attributes are
				// null, compares as equal to the other citizen.
				if (!Project2App.instance.roleSystem.GetRoleData().tempCitizenData.ContainsKey(x.guid) || !Project2App.instance.roleSystem.GetRoleData().tempCitizenData.ContainsKey(y.guid))
				{
					return 0;
				}
				S_TempCitizenData xTempData = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[x.guid];
				S_TempCitizenData yTempData = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[y.guid];
				if (xTempData == null || yTempData == null)
				{
					return 0;
				}
				S_CharAttr_Final xFinal = xTempData.citizenAttr.final;
				S_CharAttr_Final yFinal = yTempData.citizenAttr.final;
				if (xFinal == null || yFinal == null)
				{
					return 0;
				}
				S_Citizen_Tmp xTmp = GameDataDB.CitizenDB.GetData(x.tmpID);
				S_Citizen_Tmp yTmp = GameDataDB.CitizenDB.GetData(y.tmpID);
				// Each case adds a primary key and then tie-breakers. Example for Level: with
				// levels 10 and 10 and StarLV 3 and 4, the second key decides and y sorts first. A
				// sort type not listed here leaves both lists empty, so the result is 0.
				switch (Singleton<GUICitizenListNew_Full>.instance.m_AttributeSort.sortType)
				{
				case ENUM_CitizenListNewAttributeSortType.Type:
					xKeys.Add(xTmp.VocSort);
					xKeys.Add(x.normalLV);
					yKeys.Add(yTmp.VocSort);
					yKeys.Add(y.normalLV);
					break;
				case ENUM_CitizenListNewAttributeSortType.StarLv:
					xKeys.Add(xTmp.StarLV);
					xKeys.Add(x.normalLV);
					yKeys.Add(yTmp.StarLV);
					yKeys.Add(y.normalLV);
					break;
				case ENUM_CitizenListNewAttributeSortType.Level:
					xKeys.Add(x.normalLV);
					xKeys.Add(xTmp.StarLV);
					xKeys.Add(xTmp.VocSort);
					yKeys.Add(y.normalLV);
					yKeys.Add(yTmp.StarLV);
					yKeys.Add(yTmp.VocSort);
					break;
				case ENUM_CitizenListNewAttributeSortType.HP:
					xKeys.Add(xFinal.maxHP);
					xKeys.Add(xTmp.VocSort);
					xKeys.Add(x.normalLV);
					yKeys.Add(yFinal.maxHP);
					yKeys.Add(yTmp.VocSort);
					yKeys.Add(y.normalLV);
					break;
				case ENUM_CitizenListNewAttributeSortType.Attack:
					// DPS comes from GetCitizenAttackDPS, which gives 0 when the data or skill is
					// missing. Such citizens sort after any citizen with positive DPS unless
					// reverseSort is set.
					xKeys.Add(GUICitizenListNew_Full.GetCitizenAttackDPS(x.guid));
					xKeys.Add(xTmp.VocSort);
					xKeys.Add(x.normalLV);
					yKeys.Add(GUICitizenListNew_Full.GetCitizenAttackDPS(y.guid));
					yKeys.Add(yTmp.VocSort);
					yKeys.Add(y.normalLV);
					break;
				case ENUM_CitizenListNewAttributeSortType.Defense:
					xKeys.Add(xFinal.defense);
					xKeys.Add(xTmp.VocSort);
					xKeys.Add(x.normalLV);
					yKeys.Add(yFinal.defense);
					yKeys.Add(yTmp.VocSort);
					yKeys.Add(y.normalLV);
					break;
				case ENUM_CitizenListNewAttributeSortType.Gold:
					xKeys.Add(xFinal.gold);
					xKeys.Add(xTmp.VocSort);
					yKeys.Add(yFinal.gold);
					yKeys.Add(yTmp.VocSort);
					break;
				case ENUM_CitizenListNewAttributeSortType.Soul:
					xKeys.Add(xFinal.sp);
					xKeys.Add(xTmp.VocSort);
					yKeys.Add(yFinal.sp);
					yKeys.Add(yTmp.VocSort);
					break;
				}
			}
			// Keys are compared in list order and the first unequal pair decides. Both lists get
			// the same number of keys for a given sort type, so indexing yKeys by xKeys' count
			// stays in range. Higher values sort first (-1 when x is larger).
			for (int i = 0; i < xKeys.Count; i++)
			{
				double xKey = xKeys[i];
				double yKey = yKeys[i];
				if (xKey != yKey)
				{
					if (xKey > yKey)
					{
						result = -1;
					}
					else if (xKey < yKey)
					{
						result = 1;
					}
					break;
				}
			}
			// Negating flips the order to ascending; ties stay 0.
			if (Singleton<GUICitizenListNew_Full>.instance.m_AttributeSort.reverseSort)
			{
				result = -result;
			}
			return result;
		}
	}

	/// <summary>
	/// Wired in Start to OnCloseButtonClick. CloseEX disables it and Close enables it again.
	/// </summary>
	public tk2dUIItem m_CloseButton;

	/// <summary>
	/// Sized to the full screen in Start. Update raycasts it so that a click while the tip is
	/// showing hides the tip.
	/// </summary>
	public GameObject m_InputMaskCollider;

	public tk2dSlicedSprite m_BG_Left;

	public tk2dSlicedSprite m_BG_Right;

	public TextMesh m_TitleText;

	public tk2dSlicedSprite m_Title1Sprite;

	public tk2dCameraAnchor m_CameraAnchorUpperLeft;

	public tk2dCameraAnchor m_CameraAnchorUpperRight;

	public GameObject m_PropertyContent;

	private GUIPropertyContent m_PropContScript;

	public GUITipSprite m_tipScript;

	public tk2dUIItem m_MoreSortButton;

	public tk2dUIItem m_LockButton;

	public tk2dUIItem m_IntensifyButton;

	public tk2dSprite m_IntenfifyIcon;

	public tk2dSprite m_IntenfifyDisableSprite;

	public tk2dUIItem m_InfoButton;

	public tk2dSprite m_LockIcon;

	public TextMesh m_MaxCitizenText;

	public GameObject m_IntensifyPrompt;

	public GameObject m_AttributeSortContent;

	public tk2dUIToggleButtonGroup m_ToggleButtonGroupSort;

	public tk2dUIItem m_GoSummonButton;

	public tk2dUIItem m_GoBarrackButton;

	public TextMesh m_LvLimitation;

	/// <summary>
	/// When true, RefreshCitizenListAll removes citizens with a business, bunker or barrack
	/// assignment from the cached list.
	/// </summary>
	private bool m_OnlyShowIdle = false;

	/// <summary>
	/// Set by RefreshButton and cleared by Open. It chooses whether the intensify button opens the
	/// evolution menu or the intensify menu.
	/// </summary>
	private bool m_DoEvolution = false;

	/// <summary>
	/// Guids of citizens drawn since the menu opened, with no duplicates. Close hands them to
	/// RemoveNewSummonCitizen and then clears the list.
	/// </summary>
	private List<int> m_ViewedCitizen = new List<int>();

	public GUICitizenListNew_Full.CitizenListNewDynamicListController m_CitizenListDynamicListController;

	/// <summary>
	/// The eight-entry arrays match the range check in OnSortToggleButtonGroupChange.
	/// m_SortBtnIcons is indexed by the sort type.
	/// </summary>
	public TextMesh[] m_AttributeText = new TextMesh[8];

	public tk2dSprite[] m_SortBtnIcons = new tk2dSprite[8];

	public tk2dSlicedSprite[] m_StatusSprite_L = new tk2dSlicedSprite[7];

	/// <summary>
	/// The outer class's cache of role citizens, filled once by CollectCitizen and then kept in
	/// step by UpdateRoleCitizenData. It is sorted and filtered in place.
	/// </summary>
	private List<S_CitizenData> m_CollectCitizenData = new List<S_CitizenData>();

	public S_CitizenListNewAttributeSort m_AttributeSort = new S_CitizenListNewAttributeSort();

	/// <summary>
	/// Builds the slot wrappers before any list refresh, sets the default sort, and fills the
	/// citizen cache. InitAttributeSort runs before Start subscribes to the toggle group, so
	/// setting SelectedIndex there reaches no handler of this class.
	/// </summary>
	protected virtual void Awake()
	{
		this.m_CitizenListDynamicListController.CreateListGraphics();
		this.InitAttributeSort();
		this.CollectCitizen();
		this.m_PropContScript = this.m_PropertyContent.GetComponent<GUIPropertyContent>();
	}

	/// <summary>
	/// Sizes the input mask to the screen and each background to half the screen width, then wires
	/// the button handlers and hides the sort panel. The assigned-citizen count is initialised only
	/// while it is still negative.
	/// </summary>
	private void Start()
	{
		this.InitPos();
		this.m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
		this.m_BG_Left.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2f, SpriteHelper.GetScreenHeightForUI());
		this.m_BG_Right.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2f, SpriteHelper.GetScreenHeightForUI());
		this.m_TitleText.text = GameDataDB.StrID(3601);
		Camera screenCamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
		this.m_CameraAnchorUpperLeft.AnchorCamera = screenCamera;
		this.m_CameraAnchorUpperRight.AnchorCamera = screenCamera;
		this.m_CloseButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnCloseButtonClick);
		this.m_MoreSortButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnMoreSortButtonClick);
		this.m_LockButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnLockButtonClick);
		this.m_IntensifyButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnIntensifyButtonClick);
		this.m_InfoButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnInfoButtonClick);
		this.m_GoSummonButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnGoSummonButtonClick);
		this.m_GoBarrackButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnGoBarrackButtonClick);
		this.m_ToggleButtonGroupSort.OnChange += new Action<tk2dUIToggleButtonGroup>(this.OnSortToggleButtonGroupChange);
		this.m_Title1Sprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.8f, this.m_Title1Sprite.dimensions.y);
		this.m_AttributeSortContent.SetActive(false);
		if (WelriNia.m_LastBarrackCitizenCount < 0)
		{
			WelriNia.InitAssignedCitizenCount();
		}
		this.CheckNeedToShowIntensifyPrompt();
	}

	/// <summary>
	/// Input handling pauses while the user guide is awake and shown. A click outside both the sort
	/// panel and its toggle button closes the panel. A click on the button counts as inside, so it
	/// is left to OnMoreSortButtonClick. While the tip is showing, a click that hits the
	/// full-screen mask hides the tip.
	/// </summary>
	private void Update()
	{
		if (Singleton<GUIUserGuide>.m_IsAwake && Singleton<GUIUserGuide>.instance.gameObject.activeInHierarchy)
		{
			return;
		}
		if (this.m_AttributeSortContent.activeInHierarchy && Input.GetKeyDown(KeyCode.Mouse0))
		{
			Camera component = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>();
			Ray ray = component.ScreenPointToRay(Input.mousePosition);
			RaycastHit raycastHit;
			bool clickedOutside = true;
			if (this.m_AttributeSortContent.GetComponent<BoxCollider>().Raycast(ray, out raycastHit, float.PositiveInfinity))
			{
				clickedOutside = false;
			}
			if (this.m_MoreSortButton.GetComponent<BoxCollider>().Raycast(ray, out raycastHit, float.PositiveInfinity))
			{
				clickedOutside = false;
			}
			if (clickedOutside)
			{
				this.m_AttributeSortContent.SetActive(false);
			}
		}
		if (!this.m_tipScript.GetShow())
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Mouse0))
		{
			Ray ray2 = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
			RaycastHit raycastHit2;
			if (this.m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(ray2, out raycastHit2, float.PositiveInfinity))
			{
				this.m_tipScript.SetHide();
			}
		}
	}

	/// <summary>
	/// The scroll handler is attached only while the menu is enabled. OnDisable removes it again,
	/// skipping the removal when the Unity object check shows the scroll area is gone.
	/// </summary>
	private void OnEnable()
	{
		this.m_CitizenListDynamicListController.m_ScrollableArea.OnScroll += new Action<tk2dUIScrollableArea>(this.m_CitizenListDynamicListController.OnScroll);
	}

	private void OnDisable()
	{
		if (this.m_CitizenListDynamicListController.m_ScrollableArea)
		{
			this.m_CitizenListDynamicListController.m_ScrollableArea.OnScroll -= new Action<tk2dUIScrollableArea>(this.m_CitizenListDynamicListController.OnScroll);
		}
	}

	/// <summary>
	/// Registers the menu for the translucent mask and the input lock, then refreshes the
	/// currencies and the list before base.Open. The level limit is capped at 99 for display, so
	/// 120 shows as 99.
	/// </summary>
	public override void Open()
	{
		Project2App.instance.AddShowTranslucentMaskMenuList(base.gameObject);
		Project2App.instance.mapManager.AddLockInputMenuList(base.gameObject);
		this.m_DoEvolution = false;
		this.UpdatePropertyValue();
		this.RefreshCitizenListAll();
		int lvLimitation = Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitation();
		if (lvLimitation > 99)
		{
			lvLimitation = 99;
		}
		this.m_LvLimitation.text = string.Format("{0}{1}", GameDataDB.StrID(3614), lvLimitation);
		base.Open();
	}

	/// <summary>
	/// Undoes what Open registered. Viewed citizens are passed on before the list is cleared, and
	/// the data is saved after that. Slot rotation tweens are paused here.
	/// </summary>
	public override void Close()
	{
		base.Close();
		this.m_AttributeSortContent.SetActive(false);
		this.m_CloseButton.enabled = true;
		base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		Project2App.instance.RemoveShowTranslucentMaskMenuList(base.gameObject);
		Project2App.instance.mapManager.RemoveLockInputMenuList(base.gameObject);
		Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewSummonCitizen(this.m_ViewedCitizen);
		this.m_ViewedCitizen.Clear();
		Project2App.instance.m_GameDataManager.SaveData();
		this.PauseAni(true);
	}

	public override void CloseEX()
	{
		base.CloseEX();
		this.m_CloseButton.enabled = false;
	}

	/// <summary>
	/// Each slot's tween is addressed by its m_RotateAniName. true pauses the tween; false restarts
	/// it from the beginning.
	/// </summary>
	public void PauseAni(bool bPause)
	{
		using (List<cUI_CitizenListNew_FullSlot>.Enumerator enumerator = this.m_CitizenListDynamicListController.m_SlotList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				string id = enumerator.Current.m_RotateAniName;
				if (bPause)
				{
					HOTween.Pause(id);
				}
				else
				{
					HOTween.Restart(id);
				}
			}
		}
	}

	/// <summary>
	/// Called for every slot draw, so a linear scan keeps the list free of duplicate guids.
	/// </summary>
	public void AddViewedCitizen(int citizenGUID)
	{
		if (this.m_ViewedCitizen.FindIndex((int r) => r.Equals(citizenGUID)) != -1)
		{
			return;
		}
		this.m_ViewedCitizen.Add(citizenGUID);
	}

	/// <summary>
	/// Pushes the role's current gold, soul, mall points and star chips into the property bar.
	/// </summary>
	private void UpdatePropertyValue()
	{
		this.m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold);
		this.m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp);
		this.m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
		this.m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.starChip);
	}

	public void UpdateGoldNumber(int Value)
	{
		this.m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, Value);
	}

	public void UpdateStarDebrisPointNumber(int Value)
	{
		this.m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP, Value);
	}

	/// <summary>
	/// Returns a fixed string-table text when no name template exists for nameID.
	/// </summary>
	public static string GetCitizenName(int nameID)
	{
		string result = GameDataDB.StrID(1206);
		S_CitizenName_Tmp data = GameDataDB.CitizenNameDB.GetData(nameID);
		if (data != null)
		{
			result = data.Name_CH;
		}
		return result;
	}

	/// <summary>
	/// Fills the cache only while it is empty, so later role changes must arrive through
	/// UpdateRoleCitizenData. A role with no citizens leaves the cache empty, and the next call
	/// tries again.
	/// </summary>
	public void CollectCitizen()
	{
		if (this.m_CollectCitizenData.Count > 0)
		{
			return;
		}
		foreach (KeyValuePair<int, S_CitizenData> current in Project2App.instance.roleSystem.GetRoleData().citizenData)
		{
			this.m_CollectCitizenData.Add(current.Value);
		}
	}

	/// <summary>
	/// Updates from other roles are ignored. An existing guid is replaced, or removed when tmpID is
	/// -1; a guid not yet cached is appended. Nothing is re-sorted here; RefreshCitizenListAll does
	/// that.
	/// </summary>
	public void UpdateRoleCitizenData(int roleDBID, S_CitizenData citizenData)
	{
		if (Project2App.instance.roleSystem.GetRoleData().roleDBID == roleDBID)
		{
			int index = this.m_CollectCitizenData.FindIndex((S_CitizenData r) => r.guid.Equals(citizenData.guid));
			if (index >= 0)
			{
				if (citizenData.tmpID == -1)
				{
					this.m_CollectCitizenData.RemoveAt(index);
				}
				else
				{
					this.m_CollectCitizenData[index] = citizenData;
				}
			}
			else
			{
				this.m_CollectCitizenData.Add(citizenData);
			}
		}
	}

	/// <summary>
	/// Sorts the cache in place and, when idle-only is on, filters the cache itself, since the
	/// controller shares the same list. InitCitizenGUID runs before RefreshAllListObject because
	/// CustomizeListObject highlights the slot at the static index. The count label and the button
	/// state are updated last.
	/// </summary>
	public void RefreshCitizenListAll()
	{
		WelriNia.InsertionSort<S_CitizenData>(this.m_CollectCitizenData, new Comparison<S_CitizenData>(new GUICitizenListNew_Full.TopPriorityComparer().Compare));
		if (this.m_OnlyShowIdle)
		{
			GUICitizenListNew_Full.GetCitizenDataByIdleFilter(this.m_CollectCitizenData);
		}
		this.m_CitizenListDynamicListController.m_DisplayData = this.m_CollectCitizenData;
		this.m_CitizenListDynamicListController.InitCitizenGUID();
		this.m_CitizenListDynamicListController.UpdateListGraphics();
		this.m_CitizenListDynamicListController.RefreshAllListObject();
		int citizenCount = Project2App.instance.roleSystem.GetRoleData().GetCitizenCount();
		int resourceMaxNow = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
		this.m_MaxCitizenText.text = string.Format("{0} / {1}", citizenCount, resourceMaxNow);
		this.m_MaxCitizenText.GetComponent<MitShadowText>().UpdateFont();
		this.RefreshButton();
	}

	/// <summary>
	/// Re-sorts and repoints the static index at the last clicked citizen, without the idle filter,
	/// scrolling or redrawing.
	/// </summary>
	public void UpdateSelectedCitizenByGUID()
	{
		WelriNia.InsertionSort<S_CitizenData>(this.m_CollectCitizenData, new Comparison<S_CitizenData>(new GUICitizenListNew_Full.TopPriorityComparer().Compare));
		this.m_CitizenListDynamicListController.m_DisplayData = this.m_CollectCitizenData;
		this.m_CitizenListDynamicListController.UpdateNowClickIDByGUID();
	}

	/// <summary>
	/// Hides the icon of the previous sort type, selects Type, shows its icon and syncs the toggle
	/// group.
	/// </summary>
	private void InitAttributeSort()
	{
		this.m_SortBtnIcons[(int)this.m_AttributeSort.sortType].gameObject.SetActive(false);
		this.m_AttributeSort.sortType = ENUM_CitizenListNewAttributeSortType.Type;
		this.m_SortBtnIcons[(int)this.m_AttributeSort.sortType].gameObject.SetActive(true);
		this.m_ToggleButtonGroupSort.SelectedIndex = (int)this.m_AttributeSort.sortType;
	}

	/// <summary>
	/// Pulses the three buttons to 1.1 by 1.2 over 0.1 s. Only the lock button's tween names
	/// OnScaleComplete as its callback, so the scale-back runs once per pulse.
	/// </summary>
	public void ScaleButton()
	{
		iTween.ScaleTo(this.m_LockButton.gameObject, iTween.Hash(new object[]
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
		iTween.ScaleTo(this.m_IntensifyButton.gameObject, iTween.Hash(new object[]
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
		iTween.ScaleTo(this.m_InfoButton.gameObject, iTween.Hash(new object[]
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
	}

	/// <summary>
	/// Returns the buttons to normal scale and refreshes their state for the newly selected
	/// citizen.
	/// </summary>
	public void OnScaleComplete()
	{
		iTween.ScaleTo(this.m_LockButton.gameObject, iTween.Hash(new object[]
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
		iTween.ScaleTo(this.m_IntensifyButton.gameObject, iTween.Hash(new object[]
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
		iTween.ScaleTo(this.m_InfoButton.gameObject, iTween.Hash(new object[]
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
		this.RefreshButton();
	}

	/// <summary>
	/// Looks up the selected citizen by guid in the role data; if it is missing, nothing changes.
	/// The evolution icon is used when the citizen is at its max normal level with StarLV below 5.
	/// Example: with a max level of 40, a level-40 citizen at 3 stars gets the evolution icon,
	/// while the same citizen at 5 stars gets a disabled button. STUFF citizens, and non-evolving
	/// citizens at the intensify level limit, are also disabled.
	/// </summary>
	public void RefreshButton()
	{
		int nowClickCitizenGUID = this.m_CitizenListDynamicListController.m_NowClickCitizenGUID;
		S_CitizenData s_CitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(nowClickCitizenGUID, out s_CitizenData);
		if (s_CitizenData == null)
		{
			return;
		}
		S_Citizen_Tmp data = GameDataDB.CitizenDB.GetData(s_CitizenData.tmpID);
		int citizenMaxNormalLV = Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(s_CitizenData.tmpID);
		if (s_CitizenData.normalLV >= citizenMaxNormalLV && data.StarLV < 5)
		{
			this.m_IntenfifyIcon.SetSprite("Icon_Evolution");
			this.m_DoEvolution = true;
		}
		else
		{
			this.m_IntenfifyIcon.SetSprite("Icon_CitizenIntensify");
			this.m_DoEvolution = false;
		}
		if (data.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF || (s_CitizenData.normalLV >= citizenMaxNormalLV && data.StarLV >= 5) || (!this.m_DoEvolution && s_CitizenData.normalLV >= Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitation()))
		{
			this.m_IntensifyButton.enabled = false;
			this.m_IntenfifyDisableSprite.gameObject.SetActive(true);
			Color color = this.m_IntenfifyIcon.color;
			color.a = 0.5f;
			this.m_IntenfifyIcon.color = color;
		}
		else
		{
			this.m_IntensifyButton.enabled = true;
			this.m_IntenfifyDisableSprite.gameObject.SetActive(false);
			Color color2 = this.m_IntenfifyIcon.color;
			color2.a = 1f;
			this.m_IntenfifyIcon.color = color2;
		}
		// A true StuffLock selects the "Icon_Unlock" sprite, and false selects "Icon_Lock".
		if (s_CitizenData.optionFlag.StuffLock)
		{
			this.m_LockIcon.SetSprite("Icon_Unlock");
		}
		else
		{
			this.m_LockIcon.SetSprite("Icon_Lock");
		}
	}

	/// <summary>
	/// -1 as the custom attack means the citizen's own final attack is used.
	/// </summary>
	public static string GetCitizenAttackDPSString(int citizenGUID)
	{
		return GUICitizenListNew_Full.GetCitizenAttackDPSString(citizenGUID, -1);
	}

	/// <summary>
	/// A DPS of 0 is shown as "--"; any other value is formatted with thousands separators and
	/// "/s".
	/// </summary>
	public static string GetCitizenAttackDPSString(int citizenGUID, int CustomAttack)
	{
		int citizenAttackDPS = GUICitizenListNew_Full.GetCitizenAttackDPS(citizenGUID, CustomAttack);
		if (citizenAttackDPS != 0)
		{
			return string.Format("{0:N0} /s", citizenAttackDPS);
		}
		return "--";
	}

	public static int GetCitizenAttackDPS(int citizenGUID)
	{
		return GUICitizenListNew_Full.GetCitizenAttackDPS(citizenGUID, -1);
	}

	/// <summary>
	/// DPS is attack × Effect_Power / 100 × 1000 / Touch_AttackDelay, rounded. Example: attack 200,
	/// power 150 and delay 500 give 200 × 1.5 × 1000 / 500 = 600. It returns 0 when the citizen,
	/// template, temp data or skill is missing, or when Effect_Power is 0.
	/// </summary>
	public static int GetCitizenAttackDPS(int citizenGUID, int CustomAttack)
	{
		S_CitizenData s_CitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out s_CitizenData);
		if (s_CitizenData == null)
		{
			return 0;
		}
		S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(s_CitizenData.tmpID);
		if (citizenTmp == null)
		{
			Debug.Log(string.Format("S_Citizen_Tmp not Find!, GUID: {0}, TmpID: {1}", citizenGUID, s_CitizenData.tmpID));
			return 0;
		}
		S_TempCitizenData s_TempCitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(citizenGUID, out s_TempCitizenData);
		if (s_TempCitizenData == null)
		{
			Debug.Log(string.Format("S_TempCitizenData not Find!, GUID: {0}", citizenGUID));
			return 0;
		}
		int result = 0;
		S_Skill_Tmp skillTmp = GameDataDB.SkillDB.GetData(citizenTmp.SkillID_N);
		if (skillTmp == null)
		{
			Debug.LogWarning(string.Concat(new object[]
			{
				"S_Skill_Tmp can't find! CitizenTempleteID: ",
				citizenTmp.GUID,
				", SkillID_N: ",
				citizenTmp.SkillID_N
			}));
		}
		else
		{
			if (skillTmp.Effect_Power == 0)
			{
				return result;
			}
			if (CustomAttack == -1)
			{
				result = Mathf.RoundToInt((float)(s_TempCitizenData.citizenAttr.final.attack * skillTmp.Effect_Power * 0.009999999776482582 * 1000.0 / skillTmp.Touch_AttackDelay));
			}
			else
			{
				result = Mathf.RoundToInt(CustomAttack * skillTmp.Effect_Power * 0.01f * 1000f / skillTmp.Touch_AttackDelay);
			}
		}
		return result;
	}

	/// <summary>
	/// Closes through CloseEX and then lets the count-changed message show.
	/// </summary>
	private void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		this.CloseEX();
		WelriNia.CheckAndShowCitizenCountChangedMsg();
	}

	private void OnMoreSortButtonClick(tk2dUIItem uiItem)
	{
		this.m_AttributeSortContent.SetActive(!this.m_AttributeSortContent.activeSelf);
	}

	/// <summary>
	/// Sends the flipped StuffLock value, 1 or 0, for the selected citizen. This handler does not
	/// change the lock icon itself.
	/// </summary>
	private void OnLockButtonClick(tk2dUIItem uiItem)
	{
		int nowClickCitizenGUID = this.m_CitizenListDynamicListController.m_NowClickCitizenGUID;
		S_CitizenData s_CitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(nowClickCitizenGUID, out s_CitizenData);
		if (s_CitizenData == null)
		{
			return;
		}
		JsonSlot_Farm.SetCitizenStaffLock(nowClickCitizenGUID, Convert.ToInt32(!s_CitizenData.optionFlag.StuffLock));
	}

	/// <summary>
	/// The citizen comes from the static index, not from the guid. A non-evolving citizen at the
	/// level limit gets a message box instead. Evolution opens only for StarLV below 6, and
	/// intensify only after CheckCanIntensify passes. Close runs before the next menu opens, so
	/// viewed citizens are recorded and the data is saved first.
	/// </summary>
	private void OnIntensifyButtonClick(tk2dUIItem uiItem)
	{
		if (this.m_CitizenListDynamicListController.m_DisplayData == null || this.m_CitizenListDynamicListController.m_DisplayData.Count == 0)
		{
			return;
		}
		S_CitizenData s_CitizenData = this.m_CitizenListDynamicListController.m_DisplayData[GUICitizenListNew_Full.CitizenListNewDynamicListController.m_NowClickID];
		if (s_CitizenData == null)
		{
			return;
		}
		if (!this.m_DoEvolution && s_CitizenData.normalLV >= Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitation())
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3617), GameDataDB.StrID(3601), ENUM_MessageBoxType.OK);
			return;
		}
		if (this.m_DoEvolution)
		{
			S_Citizen_Tmp data = GameDataDB.CitizenDB.GetData(s_CitizenData.tmpID);
			if (data == null)
			{
				return;
			}
			if (data.StarLV < 6)
			{
				this.Close();
				Singleton<GUICitizenEvolution>.instance.SetCitizneGUID(s_CitizenData.guid);
				Singleton<GUICitizenEvolution>.instance.Open();
				return;
			}
		}
		else
		{
			if (!GUICitizenIntensify.CheckCanIntensify(s_CitizenData.guid))
			{
				return;
			}
			this.Close();
			Singleton<GUICitizenIntensify>.instance.SetCitizneGUID(s_CitizenData.guid);
			Singleton<GUICitizenIntensify>.instance.Open();
		}
	}

	/// <summary>
	/// This menu is registered as the opener, and it stays open beneath the info panel.
	/// </summary>
	private void OnInfoButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIInfoCitizen>.instance.AddOpenUI(this);
		Singleton<GUIInfoCitizen>.instance.SetData(this.m_CitizenListDynamicListController.m_NowClickCitizenGUID);
		Singleton<GUIInfoCitizen>.instance.OpenEX();
	}

	/// <summary>
	/// Close runs first, so its save and cleanup happen before the summon menu opens.
	/// </summary>
	private void OnGoSummonButtonClick(tk2dUIItem uiItem)
	{
		this.Close();
		Singleton<GUISummon>.instance.OpenEX();
	}

	private void OnGoBarrackButtonClick(tk2dUIItem uiItem)
	{
		this.Close();
		Singleton<GUIBarrack>.instance.OpenEX();
	}

	/// <summary>
	/// Indexes outside 0 to 7 are rejected to match the eight sort icons. While user guide 11 has
	/// not been played, the selection guid is cleared, so the list keeps the index position instead
	/// of following the citizen.
	/// </summary>
	private void OnSortToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
	{
		int selectedIndex = toggleButtonGroup.SelectedIndex;
		if (selectedIndex < 0 || selectedIndex >= 8)
		{
			return;
		}
		this.m_SortBtnIcons[(int)this.m_AttributeSort.sortType].gameObject.SetActive(false);
		this.m_AttributeSort.sortType = (ENUM_CitizenListNewAttributeSortType)toggleButtonGroup.SelectedIndex;
		this.m_SortBtnIcons[(int)this.m_AttributeSort.sortType].gameObject.SetActive(true);
		if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(11))
		{
			this.m_CitizenListDynamicListController.ResetNowClickCitizenGUID();
		}
		this.RefreshCitizenListAll();
	}

	/// <summary>
	/// Removes, in place, any citizen whose bizGUID, bunkerGUID or barrack position is not -1. The
	/// matches are gathered first and removed afterwards, because a List cannot be changed while it
	/// is being enumerated.
	/// </summary>
	public static void GetCitizenDataByIdleFilter(List<S_CitizenData> InData)
	{
		List<S_CitizenData> toRemove = new List<S_CitizenData>();
		using (List<S_CitizenData>.Enumerator enumerator = InData.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				S_CitizenData current = enumerator.Current;
				int posInBarrack = Project2App.instance.roleSystem.GetRoleData().GetPosInBarrack(current.guid);
				if (current.bizGUID != -1 || current.bunkerGUID != -1 || posInBarrack != -1)
				{
					toRemove.Add(current);
				}
			}
		}
		using (List<S_CitizenData>.Enumerator enumerator2 = toRemove.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				S_CitizenData item = enumerator2.Current;
				InData.Remove(item);
			}
		}
	}

	/// <summary>
	/// Removes STUFF-type citizens in place; entries whose template is not found are kept.
	/// </summary>
	public static void GetCitizenDataByStuffFilter(List<S_CitizenData> InData)
	{
		List<S_CitizenData> toRemove = new List<S_CitizenData>();
		foreach (S_CitizenData current in InData)
		{
			S_Citizen_Tmp data = GameDataDB.CitizenDB.GetData(current.tmpID);
			if (data != null && data.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF)
			{
				toRemove.Add(current);
			}
		}
		foreach (S_CitizenData item in toRemove)
		{
			InData.Remove(item);
		}
	}

	/// <summary>
	/// The role system decides whether m_IntensifyPrompt is shown. Start calls this once.
	/// </summary>
	private void CheckNeedToShowIntensifyPrompt()
	{
		Project2App.instance.roleSystem.SetShowPromptByPvpExp(this.m_IntensifyPrompt);
	}
}
