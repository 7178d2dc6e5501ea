/*
 * Drives a compact citizen picker that slides in beside the barrack, building or guild menus so
 * the player can pick, inspect, assign or remove citizens. A master list is filled once from the
 * role's citizen dictionary and then kept current by UpdateRoleCitizenData. Each refresh sorts it
 * with TopPriorityComparer by the chosen attribute and copies it into a display list. It then
 * hands that list to the nested CitizenListDynamicListController, which recycles a fixed pool of
 * row slots as the list scrolls. Open expects SetBuildingGUID to have been called first, because
 * auto-sorting and the assign/resign icon both read the building it names. Closing from a host
 * menu first tweens the panel off-screen and calls Close when the tween finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Robot;

[Prefab("Prefabs/HUD/Menu/CitizenListNew_MiniMenu")]
public class GUICitizenListNew_Mini : Singleton<GUICitizenListNew_Mini>
{
	public tk2dUIItem m_CloseButton;

	public GameObject m_InputMaskCollider;

	/// <summary>
	/// One background per show type; this and the other three-element arrays are indexed by the
	/// show type cast to int, so show-type values must stay within 0 to 2.
	/// </summary>
	public tk2dSlicedSprite[] m_CitizenListMiniBGSprite = new tk2dSlicedSprite[3];

	public tk2dSlicedSprite[] m_ScrollableAreaBGSprite = new tk2dSlicedSprite[3];

	public tk2dSprite[] m_Arrow_L = new tk2dSprite[3];

	public tk2dSprite[] m_Arrow_R = new tk2dSprite[3];

	public tk2dUIItem m_MoreSortButton;

	public tk2dUIItem m_InfoButton;

	public tk2dSprite m_InfoButtonDisableSprite;

	public tk2dUIItem m_RemoveButton;

	public tk2dSprite m_RemoveButtonDisableSprite;

	public tk2dSprite m_InfoIcon;

	public tk2dSprite m_InfoDisableIcon;

	public tk2dSprite m_RemoveIcon;

	public tk2dSprite m_RemoveDisableIcon;

	public TextMesh m_MaxCitizenText;

	public tk2dSlicedSprite m_TitleSprite;

	public GameObject[] m_AttributeIconContent = new GameObject[3];

	public GameObject m_AttributeSortContent;

	public tk2dUIScrollbar[] m_ScrollbarContent = new tk2dUIScrollbar[3];

	public TextMesh m_ReverseText;

	public TextMesh m_IdleText;

	public tk2dUIToggleButtonGroup m_ToggleButtonGroupSort;

	public tk2dUIToggleControl m_ToggleControlAttributeReverse;

	public tk2dUIToggleControl m_ToggleControlAttributeIdle;

	public tk2dUIScrollableArea m_ScrollableAreaCitizenList;

	/// <summary>
	/// Master list of every citizen of the current role. It is sorted in place on each refresh and
	/// is never cleared here, so CollectCitizen fills it only once.
	/// </summary>
	private List<S_CitizenData> m_CollectCitizenData = new List<S_CitizenData>();

	/// <summary>
	/// Display copy rebuilt from the master list on each refresh and filtered for battle and
	/// mercenary views. The controller's m_DisplayData is assigned this same list object, so
	/// clearing it also empties what the controller shows.
	/// </summary>
	private List<S_CitizenData> m_TempCitizenData = new List<S_CitizenData>();

	public S_CitizenListNewAttributeSort m_AttributeSort = new S_CitizenListNewAttributeSort();

	/// <summary>
	/// One icon per sort attribute, indexed by the sort type cast to int.
	/// OnSortToggleButtonGroupChange accepts only indices 0 to 7 to match these eight entries.
	/// </summary>
	public tk2dSprite[] m_SortBtnIcons = new tk2dSprite[8];

	public ENUM_CitizenListNewShowType m_emShowType;

	private tk2dCamera m_tk2dCamera;

	private Vector2 m_NativeResolution = new Vector3 (0f, 0f, 0f);

	/// <summary>
	/// Per show type: title height plus background height, used to lift the panel clear of the
	/// building description panel.
	/// </summary>
	private Vector2[] m_MiniSize = new Vector2[3];

	private Vector3[] m_MiniStartLocalPosForMiddleCenterAnchor = new Vector3[3];

	private Vector3[] m_MiniStartLocalPosForLowerCenterAnchor = new Vector3[3];

	/// <summary>
	/// Cool-down flag for the assign/remove button. OnRemoveButtonClick clears it and
	/// ResetRemoveButtonEnable sets it again half a second later.
	/// </summary>
	private bool m_RemoveButtonEnable = true;

	/// <summary>
	/// GUID of the building the list operates on. It is set by SetBuildingGUID and reset to -1 by
	/// Close; OpenUIAutoSortType does nothing while it names no known building.
	/// </summary>
	public int m_OperateBuildingGUID { get; private set; }

	/// <summary>
	/// Cached by updateCurrentData. When the lookup fails these keep their previous values, so they
	/// can describe an earlier building.
	/// </summary>
	private S_BuildingData currentBuildingData;

	private ENUM_UnitType currentBuildingType;

	public GUICitizenListNew_Mini.CitizenListDynamicListController m_CitizenListDynamicListController;

	protected virtual void Awake ()
	{
		// Each show type starts at y = -(native height / 2) under the middle-center anchor, the
		// bottom edge of the screen, and at y = 0 under the lower-center anchor. A native height
		// of 768 gives y = -384. Only the z of the current local position is kept.
		InitPos ();
		m_tk2dCamera = Project2App.instance.mit2DSystem.GetGUICamera ().GetComponent<tk2dCamera> ();
		m_NativeResolution = m_tk2dCamera.NativeResolution;
		for (int index = 0; index < 3; index++) {
			m_MiniSize [index] = m_TitleSprite.dimensions + m_CitizenListMiniBGSprite [index].dimensions;
			m_MiniStartLocalPosForMiddleCenterAnchor [index].x = 0f;
			m_MiniStartLocalPosForMiddleCenterAnchor [index].y = -(m_NativeResolution.y / 2f);
			m_MiniStartLocalPosForMiddleCenterAnchor [index].z = gameObject.transform.localPosition.z;
			m_MiniStartLocalPosForLowerCenterAnchor [index].x = 0f;
			m_MiniStartLocalPosForLowerCenterAnchor [index].y = 0f;
			m_MiniStartLocalPosForLowerCenterAnchor [index].z = gameObject.transform.localPosition.z;
		}
		gameObject.transform.localPosition = m_MiniStartLocalPosForMiddleCenterAnchor [(int)m_emShowType];
		m_ScrollableAreaCitizenList.scrollBar = m_ScrollbarContent [1];
		// The slot pool must be built before any refresh, because RefreshCitizenListAll hands data
		// to these slots.
		m_CitizenListDynamicListController.CreateListGraphics ();
		// The full-screen input mask is moved under the HUD's middle-center anchor and centred
		// there. It stays hidden until Open.
		m_InputMaskCollider.transform.parent = GUIHUD.instance.m_MiddleCenterAnchor.transform;
		m_InputMaskCollider.transform.localPosition = new Vector3 (0f, 0f, m_InputMaskCollider.transform.localPosition.z);
		m_InputMaskCollider.SetActive (false);
		InitAttributeSort ();
		this.CollectCitizen ();
	}

	private void Start ()
	{
		m_CloseButton.OnClickUIItem += OnCloseButtonClick;
		m_MoreSortButton.OnClickUIItem += OnMoreSortButtonClick;
		m_InfoButton.OnClickUIItem += OnInfoButtonClick;
		m_RemoveButton.OnClickUIItem += OnRemoveButtonClick;
		m_ToggleButtonGroupSort.OnChange += OnSortToggleButtonGroupChange;
		// The mask collider and sprite are sized to the whole UI screen so that, while active,
		// they catch clicks outside the panel.
		m_InputMaskCollider.GetComponent<BoxCollider> ().size = new Vector3 (SpriteHelper.GetScreenWidthForUI (), SpriteHelper.GetScreenHeightForUI (), 1f);
		m_InputMaskCollider.GetComponent<tk2dSlicedSprite> ().dimensions = new Vector2 (SpriteHelper.GetScreenWidthForUI (), SpriteHelper.GetScreenHeightForUI ());
		m_AttributeSortContent.SetActive (false);
	}

	private void Update ()
	{
		// Closes the open sort menu on any left click that lands outside both the menu and the
		// More Sort button. A click on the button itself is left to OnMoreSortButtonClick to
		// toggle.
		if (m_AttributeSortContent.activeInHierarchy && Input.GetKeyDown (KeyCode.Mouse0)) {
			Ray ray = Project2App.instance.mit2DSystem.GetGUICamera ().GetComponent<Camera> ().ScreenPointToRay (Input.mousePosition);
			RaycastHit hitInfo;
			bool clickedOutside = true;
			if (m_AttributeSortContent.GetComponent<BoxCollider> ().Raycast (ray, out hitInfo, float.PositiveInfinity)) {
				clickedOutside = false;
			}
			if (m_MoreSortButton.GetComponent<BoxCollider> ().Raycast (ray, out hitInfo, float.PositiveInfinity)) {
				clickedOutside = false;
			}
			if (clickedOutside) {
				m_AttributeSortContent.SetActive (false);
			}
		}
	}

	private void OnEnable ()
	{
		// The scroll handler is added here and removed in OnDisable, so there is one subscription
		// only while the object is enabled.
		m_CitizenListDynamicListController.m_ScrollableArea.OnScroll += m_CitizenListDynamicListController.OnScroll;
	}

	private void OnDisable ()
	{
		m_CitizenListDynamicListController.m_ScrollableArea.OnScroll -= m_CitizenListDynamicListController.OnScroll;
	}

	/// <summary>
	/// Stores the show type before opening, because Open and the refresh methods index several
	/// arrays by it.
	/// </summary>
	public void CustomOpen (bool bSmooth, ENUM_CitizenListNewShowType emType)
	{
		m_emShowType = emType;
		if (bSmooth) {
			this.OpenEX ();
		} else {
			this.Open ();
		}
	}

	/// <summary>
	/// Order matters here. Auto-sort reads m_OperateBuildingGUID and sets the sort type,
	/// RefreshUIForType picks the scrollbar and collider for the show type, and only then is the
	/// list rebuilt.
	/// </summary>
	public override void Open ()
	{
		m_InputMaskCollider.SetActive (true);
		Project2App.instance.mapManager.AddLockInputMenuList (this.gameObject);
		OpenUIAutoSortType ();
		RefreshUIForType ();
		RefreshCitizenListAll ();
		Singleton<GUIRoot>.instance.AddOpenUI (this, UICloseCondition.Both);
		base.Open ();
		// With a bunker template, the info button stays disabled until guide 16 has been played.
		// With no template it is disabled. With other templates its state is left as it was.
		if (Singleton<GUIBuilding>.instance.m_UnitTemplete != null) {
			if (Singleton<GUIBuilding>.instance.m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker) {
				if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID (16)) {
					SetInfoButtonEnable (false);
				} else {
					SetInfoButtonEnable (true);
				}
			}
		} else {
			SetInfoButtonEnable (false);
		}
	}

	/// <summary>
	/// Returns the panel to its middle-center start position at full scale, so a later open starts
	/// from a known state. It also undoes the 0.9 scale set for the guild menu and clears the
	/// building GUID.
	/// </summary>
	public override void Close ()
	{
		base.Close ();
		m_OperateBuildingGUID = -1;
		m_AttributeSortContent.SetActive (false);
		m_CloseButton.enabled = true;
		this.gameObject.transform.localPosition = m_MiniStartLocalPosForMiddleCenterAnchor [(int)m_emShowType];
		base.transform.localScale = new Vector3 (1f, 1f, 1f);
		m_InputMaskCollider.SetActive (false);
		Project2App.instance.mapManager.RemoveLockInputMenuList (this.gameObject);
		Singleton<GUIRoot>.instance.RemoveOpenUI (this);
		if (Singleton<GUIBuilding>.instance.gameObject.activeInHierarchy) {
			Singleton<GUIBuilding>.instance.CloseSelectFrameOnAssignJobOrGuardButton ();
		}
		if (Singleton<GUIGuildMenu>.instance.gameObject.activeInHierarchy) {
			Singleton<GUIGuildMenu>.instance.m_GuildMercenary.SetMyMercenaryUnselected ();
		}
	}

	/// <summary>
	/// When a host menu is active, the panel slides away first and Close runs from the tween's
	/// completion callback. Otherwise the close button is disabled before the base close; Close
	/// re-enables it.
	/// </summary>
	public override void CloseEX ()
	{
		if (Singleton<GUIBarrack>.instance.gameObject.activeInHierarchy) {
			RefreshPosForBarrackNew (false);
			return;
		}
		if (Singleton<GUIBuilding>.instance.gameObject.activeInHierarchy) {
			RefreshPosForBuildingMenu (false);
			return;
		}
		if (Singleton<GUIGuildMenu>.instance.gameObject.activeInHierarchy) {
			RefreshPosForMercenaryMenu (false);
			return;
		}
		m_CloseButton.enabled = false;
		base.CloseEX ();
	}

	/// <summary>
	/// Clears the selection highlight and disables both action buttons. m_NowClickID and
	/// m_NowClickCitizenGUID keep their values.
	/// </summary>
	public void SetNonSelected ()
	{
		SetInfoButtonEnable (false);
		SetRemoveButtonEnable (false);
		m_CitizenListDynamicListController.UnselectAll ();
	}

	private void SetRemoveButtonEnable (bool enable)
	{
		m_RemoveButton.enabled = enable;
		m_RemoveIcon.gameObject.SetActive (enable);
		m_RemoveButtonDisableSprite.gameObject.SetActive (!enable);
	}

	/// <summary>
	/// In a bunker whose guide 16 has not been played, requests to enable the info button are
	/// ignored. Requests to disable it still go through.
	/// </summary>
	private void SetInfoButtonEnable (bool enable)
	{
		if (Singleton<GUIBuilding>.instance.m_UnitTemplete != null && Singleton<GUIBuilding>.instance.m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker) {
			if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID (16) && enable) {
				return;
			}
		}
	
		m_InfoButton.enabled = enable;
		m_InfoIcon.gameObject.SetActive (enable);
		m_InfoButtonDisableSprite.gameObject.SetActive (!enable);
	}

	public void SetBuildingGUID (int GUID)
	{
		m_OperateBuildingGUID = GUID;
	}

	/// <summary>
	/// Runs only while the master list is empty. Later additions, updates and removals must come
	/// through UpdateRoleCitizenData.
	/// </summary>
	public void CollectCitizen ()
	{
		if (m_CollectCitizenData.Count > 0) {
			return;
		}
		Dictionary<int,S_CitizenData>.Enumerator enumerator = Project2App.instance.roleSystem.GetRoleData ().citizenData.GetEnumerator ();
		while (enumerator.MoveNext()) {
			KeyValuePair<int, S_CitizenData> current = enumerator.Current;
			m_CollectCitizenData.Add (current.Value);
		}
	}

	/// <summary>
	/// Ignores data for any role other than the current one. A tmpID of -1 removes the citizen with
	/// that guid. Any other tmpID replaces the entry with the same guid, or appends it if none
	/// exists. The display is not refreshed here.
	/// </summary>
	public void UpdateRoleCitizenData (int roleDBID, S_CitizenData citizenData)
	{
		if (Project2App.instance.roleSystem.GetRoleData ().roleDBID == roleDBID) {
			int index = -1;
			if (citizenData.tmpID == -1) {
				index = m_CollectCitizenData.FindIndex((S_CitizenData r) => {
					return r.guid.Equals(citizenData.guid);
				});
				if (index >= 0) {
					m_CollectCitizenData.RemoveAt (index);
				}
			} else {
				index = m_CollectCitizenData.FindIndex ((S_CitizenData r) => {
					return r.guid.Equals (citizenData.guid);
				});
				if (index >= 0) {
					m_CollectCitizenData [index] = citizenData;
				} else {
					m_CollectCitizenData.Add (citizenData);
				}
			}
		}
	}

	/// <summary>
	/// Moves the panel and the barrack rows together over 0.15 s. Opening shrinks the team rows to
	/// the small reference size and stacks them, then raises the panel beneath them. Closing
	/// restores their original positions and scale and slides the panel down, calling Close when it
	/// arrives.
	/// </summary>
	public void RefreshPosForBarrackNew (bool bOpen)
	{
		GameObject barrackContent = Singleton<GUIBarrack>.instance.m_TeamContentRefObj;
		float prevY = 0f;
		float contentOffsetY = 0f;
		float openShiftY = -3f;
		int i;
		// Closing: each team content is offset by (row y minus previous row y) times its index,
		// measured from the barrack content's y. The mercenary row continues the sequence at index
		// = team count.
		if (!bOpen) {
			for (i = 0; i < Singleton<GUIBarrack>.instance.m_TeamList.Count; i++) {
				GUIBarrack.S_BarrackTeam barrackTeam = Singleton<GUIBarrack>.instance.m_TeamList [i];
				if (i == 0) {
					prevY = barrackTeam.m_OriLocalPos.y;
				}
				contentOffsetY = (barrackTeam.m_OriLocalPos.y - prevY) * i;
				iTween.MoveTo (barrackTeam.m_TeamContent.gameObject, iTween.Hash ("y", barrackContent.transform.localPosition.y + contentOffsetY, "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.linear));
				prevY = barrackTeam.m_OriLocalPos.y;
				iTween.ScaleTo (barrackTeam.m_Team, iTween.Hash ("x", 1.0, "y", 1.0, "time", 0.15f, "easetype", iTween.EaseType.linear));
				iTween.MoveTo (barrackTeam.m_Team, iTween.Hash ("x", 0, "y", barrackTeam.m_OriLocalPos.y, "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.linear, "oncomplete", "OnBarrackNewMovingComplete", "oncompletetarget", base.gameObject));
			}
			Vector3 barrackPos = Singleton<GUIBarrack>.instance.m_MercenaryTeamData.m_OriLocalPos;
			contentOffsetY = (barrackPos.y - prevY) * i;
			iTween.MoveTo (Singleton<GUIBarrack>.instance.m_MercenaryTextContent.gameObject, iTween.Hash ("y", barrackContent.transform.localPosition.y + contentOffsetY, "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.linear));
            prevY = barrackPos.y;
			iTween.ScaleTo (Singleton<GUIBarrack>.instance.m_MercenaryFrame.gameObject, iTween.Hash ("x", 1.0, "y", 1.0, "time", 0.15f, "easetype", iTween.EaseType.linear));
			iTween.MoveTo (Singleton<GUIBarrack>.instance.m_MercenaryFrame.gameObject, iTween.Hash ("x", 0, "y", barrackPos.y, "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.linear, "oncomplete", "OnBarrackNewMovingComplete", "oncompletetarget", base.gameObject));
			iTween.MoveTo (base.gameObject, iTween.Hash ("y", m_MiniStartLocalPosForMiddleCenterAnchor [(int)m_emShowType].y, "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.linear, "oncomplete", "Close", "oncompletetarget", base.gameObject));
		} else {
			base.gameObject.transform.parent = GUIHUD.instance.m_MiddleCenterAnchor.transform;
			GameObject smallTeamRef = Singleton<GUIBarrack>.instance.m_SmallTeamRefObj;
			Vector3 localPosition = smallTeamRef.transform.localPosition;
			Vector3 localScale = smallTeamRef.transform.localScale;
			Vector2 barrackSize = smallTeamRef.GetComponent<tk2dSlicedSprite> ().dimensions;
			barrackSize.x *= localScale.x;
			barrackSize.y *= localScale.y;
			Vector3 referencePos = default(Vector3);
			referencePos.x = 0f;
			// Reference y lies one shrunken row plus 3 units below the last row. Example: ref y
			// 100, sprite height 60 at scale 0.5 gives row height 30. With 4 teams this is 100 +
			// 15 - 5 × 33 = -50.
			referencePos.y = localPosition.y + barrackSize.y / 2f - ((Singleton<GUIBarrack>.instance.m_TeamList.Count + 1) * (barrackSize.y + 3f));
			referencePos.z = localPosition.z;
			float panelOffsetY = 77f;
			Vector3 panelPos = default(Vector3);
			panelPos.x = 0f;
			// The panel top sits 77 units above the reference row's bottom edge. In the example:
			// -50 - 15 + 77 = 12.
			panelPos.y = referencePos.y - barrackSize.y / 2f + panelOffsetY;
			panelPos.z = base.gameObject.transform.localPosition.z;
			for (i = 0; i < Singleton<GUIBarrack>.instance.m_TeamList.Count; i++) {
				GUIBarrack.S_BarrackTeam barrackTeam = Singleton<GUIBarrack>.instance.m_TeamList [i];
				// With the example values, team rows land at y 100, 70, 40 and 10, and their
				// contents at offsets -3, -33, -63 and -93.
				float teamY = localPosition.y - i * barrackSize.y;
				if (i == 0) {
					prevY = teamY;
				}
				// openShiftY shifts every team content down by 3 units while the panel is open. teamY
				// steps down by one shrunken row height per index.
				contentOffsetY = openShiftY + (teamY - prevY) * i;
				iTween.MoveTo (barrackTeam.m_TeamContent.gameObject, iTween.Hash ("x", barrackContent.transform.localPosition.x, "y", barrackContent.transform.localPosition.y + contentOffsetY, "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.linear));
				prevY = teamY;
				iTween.ScaleTo (barrackTeam.m_Team, iTween.Hash ("x", localScale.x, "y", localScale.y, "time", 0.15f, "easetype", iTween.EaseType.linear));
				iTween.MoveTo (barrackTeam.m_Team, iTween.Hash ("x", smallTeamRef.transform.localPosition.x, "y", teamY, "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.linear, "oncomplete", "OnBarrackNewMovingComplete", "oncompletetarget", base.gameObject));
			}
			// The mercenary frame takes the slot after the last team. With 4 teams: y = 100 - 4 ×
			// 30 = -20, content offset -3 + (-30) × 4 = -123.
			float y = localPosition.y - i * barrackSize.y;
			contentOffsetY = openShiftY + (y - prevY) * i;
			iTween.MoveTo (Singleton<GUIBarrack>.instance.m_MercenaryTextContent.gameObject, iTween.Hash ("x", barrackContent.transform.localPosition.x, "y", barrackContent.transform.localPosition.y + contentOffsetY, "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.linear));
			iTween.ScaleTo (Singleton<GUIBarrack>.instance.m_MercenaryFrame.gameObject, iTween.Hash ("x", localScale.x, "y", localScale.y, "time", 0.15f, "easetype", iTween.EaseType.linear));
			iTween.MoveTo (Singleton<GUIBarrack>.instance.m_MercenaryFrame.gameObject, iTween.Hash ("x", smallTeamRef.transform.localPosition.x, "y", y, "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.linear, "oncomplete", "OnBarrackNewMovingComplete", "oncompletetarget", base.gameObject));
			iTween.MoveTo (base.gameObject, iTween.Hash ("y", panelPos.y, "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.linear));
		}
	}

	/// <summary>
	/// Completion callback for each row tween. It re-activates every team content.
	/// </summary>
	private void OnBarrackNewMovingComplete ()
	{
		for (int i = 0; i < Singleton<GUIBarrack>.instance.m_TeamList.Count; i++) {
			Singleton<GUIBarrack>.instance.m_TeamList [i].m_TeamContent.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Opening reparents the panel to the lower-center anchor. It then moves the panel to the top
	/// edge of the building description panel, plus the panel's own height and a 10-unit gap.
	/// Closing slides it back to y = 0 and calls Close on arrival.
	/// </summary>
	public void RefreshPosForBuildingMenu (bool bOpen)
	{
		if (!bOpen) {
			iTween.MoveTo (base.gameObject, iTween.Hash ("y", m_MiniStartLocalPosForLowerCenterAnchor [(int)m_emShowType].y, "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.linear, "oncomplete", "Close", "oncompletetarget", base.gameObject));
		} else {
			base.gameObject.transform.parent = GUIHUD.instance.m_LowerCenterAnchor.transform;
			Vector3 size = Singleton<GUIBuilding>.instance.m_BuildingDescPanel.GetComponent<tk2dSprite> ().GetUntrimmedBounds ().size;
			Vector3 descPanelPos = default(Vector3);
			descPanelPos.x = 0f;
			descPanelPos.y = Singleton<GUIBuilding>.instance.gameObject.transform.localPosition.y + Singleton<GUIBuilding>.instance.m_BuildingDescPanel.transform.localPosition.y;
			descPanelPos.z = Singleton<GUIBuilding>.instance.gameObject.transform.localPosition.z;
			float gap = 10f;
			Vector3 targetPos = default(Vector3);
			targetPos.x = 0f;
			targetPos.y = descPanelPos.y + size.y / 2f + m_MiniSize [(int)m_emShowType].y + gap;
			targetPos.z = base.gameObject.transform.localPosition.z;
			iTween.MoveTo (base.gameObject, iTween.Hash ("y", targetPos.y, "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.linear, "oncomplete", "OnMovingComplete", "oncompletetarget", base.gameObject));
		}
	}

	/// <summary>
	/// Completion target for the opening tween in RefreshPosForBuildingMenu; it has no body, so
	/// reaching the position triggers nothing further.
	/// </summary>
	private void OnMovingComplete ()
	{
	}

	/// <summary>
	/// Guild menu placement uses DOTween rather than iTween. Opening hides the input mask, scales
	/// to 0.9 and moves to the guild menu's reference y. Closing returns to y = 0 and then calls
	/// Close, which restores scale 1.
	/// </summary>
	public void RefreshPosForMercenaryMenu (bool open)
	{
		if (open) {
			base.gameObject.transform.parent = GUIHUD.instance.m_MiddleCenterAnchor.transform;
			m_InputMaskCollider.gameObject.SetActive (false);
			base.transform.localScale = new Vector3 (0.9f, 0.9f, 1f);
			float localMoveY = Singleton<GUIGuildMenu>.instance.m_CitizenListPosRef.transform.localPosition.y;
			base.transform.DOLocalMoveY (localMoveY, 0.15f, false).SetEase (Ease.Linear);
		} else {
			base.transform.DOLocalMoveY (m_MiniStartLocalPosForLowerCenterAnchor [(int)m_emShowType].y, 0.15f, false).SetEase (Ease.Linear).OnComplete (new TweenCallback (Close));
		}
	}

	/// <summary>
	/// Sorts the master list in place, copies it, filters only the copy for battle and mercenary
	/// views, and passes the copy to the controller. After rebuilding the rows, InitCitizenGUID
	/// re-reads the selected GUID at the kept index. That index can now point to a different
	/// citizen after re-sorting.
	/// </summary>
	public void RefreshCitizenListAll ()
	{
		WelriNia.InsertionSort<S_CitizenData> (m_CollectCitizenData, new TopPriorityComparer ().Compare);
		m_TempCitizenData.Clear ();
		foreach (S_CitizenData tempCitizenData in m_CollectCitizenData) {
			m_TempCitizenData.Add (tempCitizenData);
		}
		if (m_emShowType == ENUM_CitizenListNewShowType.Battle || m_emShowType == ENUM_CitizenListNewShowType.Mercenary) {
			GUICitizenListNew_Full.GetCitizenDataByStuffFilter (m_TempCitizenData);
		}
		m_CitizenListDynamicListController.m_DisplayData = m_TempCitizenData;
		m_CitizenListDynamicListController.UpdateListGraphics ();
		m_CitizenListDynamicListController.RefreshAllListObject ();
		m_CitizenListDynamicListController.InitCitizenGUID ();
		int citizenCount = Project2App.instance.roleSystem.GetRoleData ().GetCitizenCount ();
		int resourceMaxNow = Project2App.instance.roleSystem.GetRoleData ().GetResourceMaxNow (ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
		// Shows the role's citizen count against its current citizen capacity, e.g. "12 / 20".
		m_MaxCitizenText.text = string.Format ("{0} / {1}", citizenCount, resourceMaxNow);
		m_MaxCitizenText.GetComponent<MitShadowText> ().UpdateFont ();
	}

	/// <summary>
	/// Hides the icon of the serialized sort type before switching to Type. This keeps only one
	/// sort icon visible.
	/// </summary>
	private void InitAttributeSort ()
	{
		m_SortBtnIcons [(int)m_AttributeSort.sortType].gameObject.SetActive (false);
		m_AttributeSort.sortType = ENUM_CitizenListNewAttributeSortType.Type;
		m_SortBtnIcons [(int)m_AttributeSort.sortType].gameObject.SetActive (true);
		m_ToggleButtonGroupSort.SelectedIndex = (int)m_AttributeSort.sortType;
	}

	/// <summary>
	/// Pulses the info button to 1.1 × 1.2 over 0.1 s. OnScaleComplete then shrinks it back and
	/// tries to enable it, subject to the guide check in SetInfoButtonEnable.
	/// </summary>
	public void ScaleButton ()
	{
		iTween.ScaleTo (m_InfoButton.gameObject, iTween.Hash ("x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", "OnScaleComplete", "oncompletetarget", base.gameObject));
	}

	public void OnScaleComplete ()
	{
		iTween.ScaleTo (m_InfoButton.gameObject, iTween.Hash ("x", 1f, "y", 1f, "time", 0.1f, "easetype", iTween.EaseType.linear));
		Singleton<GUICitizenListNew_Mini>.instance.SetInfoButtonEnable (true);
	}

	/// <summary>
	/// Same pulse for the assign/remove button. Its completion, SetRemoveButtonIcon, enables the
	/// button and picks its icon.
	/// </summary>
	public void ScalemRemoveButton ()
	{
		iTween.ScaleTo (m_RemoveButton.gameObject, iTween.Hash ("x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", "SetRemoveButtonIcon", "oncompletetarget", base.gameObject));
	}

	/// <summary>
	/// Shows the resign icon when the clicked citizen is already placed in the current building and
	/// the assign icon otherwise. Barrack and Colosseum ask the role for a barrack position.
	/// Bunker, Gold and SP scan the building's citizen GUID array. Guild compares with the player's
	/// own mercenary.
	/// </summary>
	public void SetRemoveButtonIcon ()
	{
		SetRemoveButtonEnable (true);
		iTween.ScaleTo (m_RemoveButton.gameObject, iTween.Hash ("x", 1f, "y", 1f, "time", 0.1f, "easetype", iTween.EaseType.linear));
		bool isAssigned = false;
		int[] assignedGUIDs = new int[0];
		switch (currentBuildingType) {
		case ENUM_UnitType.ENUM_UnitType_Barrack:
		case ENUM_UnitType.ENUM_UnitType_Colosseum:
			isAssigned = (Project2App.instance.roleSystem.GetRoleData ().GetPosInBarrack (m_CitizenListDynamicListController.m_NowClickCitizenGUID) >= 0);
			break;
		case ENUM_UnitType.ENUM_UnitType_Bunker:
			assignedGUIDs = currentBuildingData.bunker.citizenGUID;
			break;
		case ENUM_UnitType.ENUM_UnitType_Gold:
		case ENUM_UnitType.ENUM_UnitType_SP:
			assignedGUIDs = currentBuildingData.business.citizenGUID;
			break;
		case ENUM_UnitType.ENUM_UnitType_Guild:
			S_GuildMemberData myMemberData = Project2App.instance.m_GuildSystem.m_MyMemberData;
			if (m_CitizenListDynamicListController.m_NowClickCitizenGUID == myMemberData.citizenGUID) {
				isAssigned = true;
			}
			break;
		}
		// A clicked GUID of -1 never matches an array entry, so with no selection the assign icon
		// is shown.
		for (int i = 0; i < assignedGUIDs.Length; i++) {
			if (m_CitizenListDynamicListController.m_NowClickCitizenGUID == assignedGUIDs [i] && m_CitizenListDynamicListController.m_NowClickCitizenGUID != -1) {
				isAssigned = true;
			}
		}
		if (isAssigned) {
			m_RemoveIcon.SetSprite ("Icon_Resign");
		} else {
			m_RemoveIcon.SetSprite ("Icon_Assign");
		}
	}

	/// <summary>
	/// Switches icon set and scrollbar by show type. It then fits the scroll area's collider to
	/// that type's background: centre at the sprite's position, height from its dimensions, and
	/// width and depth unchanged.
	/// </summary>
	private void RefreshUIForType ()
	{
		m_RemoveButton.gameObject.SetActive (true);
		switch (m_emShowType) {
		case ENUM_CitizenListNewShowType.Building:
			m_AttributeIconContent [0].SetActive (true);
			m_AttributeIconContent [1].SetActive (false);
			m_ScrollableAreaCitizenList.scrollBar = m_ScrollbarContent [0];
			break;
		case ENUM_CitizenListNewShowType.Battle:
		case ENUM_CitizenListNewShowType.Mercenary:
			m_AttributeIconContent [0].SetActive (false);
			m_AttributeIconContent [1].SetActive (true);
			m_ScrollableAreaCitizenList.scrollBar = m_ScrollbarContent [1];
			if (Singleton<GUIBarrack>.instance.gameObject.activeInHierarchy) {
				m_RemoveButton.gameObject.SetActive (true);
			}
			break;
		}
		m_ScrollableAreaCitizenList.GetComponent<BoxCollider> ().center = m_ScrollableAreaBGSprite [(int)m_emShowType].transform.localPosition;
		m_ScrollableAreaCitizenList.GetComponent<BoxCollider> ().size = new Vector3 (m_ScrollableAreaCitizenList.GetComponent<BoxCollider> ().size.x, m_ScrollableAreaBGSprite [(int)m_emShowType].dimensions.y, m_ScrollableAreaCitizenList.GetComponent<BoxCollider> ().size.z);
	}

	/// <summary>
	/// Chooses a default sort from the building type: Attack for bunker, barrack and colosseum,
	/// Gold for gold buildings, and Soul for SP buildings. Other types keep the current sort. The
	/// first three run three full refreshes in a row: HP, then Defense, then Attack.
	/// </summary>
	public void OpenUIAutoSortType ()
	{
		if (!Project2App.instance.roleSystem.GetRoleData ().buildingData.ContainsKey (m_OperateBuildingGUID)) {
			return;
		}
		updateCurrentData ();
		m_SortBtnIcons [(int)m_AttributeSort.sortType].gameObject.SetActive (false);
		switch (currentBuildingType) {
		case ENUM_UnitType.ENUM_UnitType_Bunker:
		case ENUM_UnitType.ENUM_UnitType_Barrack:
		case ENUM_UnitType.ENUM_UnitType_Colosseum:
			m_AttributeSort.sortType = ENUM_CitizenListNewAttributeSortType.HP;
			RefreshCitizenListAll();
			m_AttributeSort.sortType = ENUM_CitizenListNewAttributeSortType.Defense;
			RefreshCitizenListAll();
			m_AttributeSort.sortType = ENUM_CitizenListNewAttributeSortType.Attack;
			RefreshCitizenListAll();
			break;
		case ENUM_UnitType.ENUM_UnitType_Gold:
			m_AttributeSort.sortType = ENUM_CitizenListNewAttributeSortType.Gold;
			RefreshCitizenListAll();
			break;
		case ENUM_UnitType.ENUM_UnitType_SP:
			m_AttributeSort.sortType = ENUM_CitizenListNewAttributeSortType.Soul;
			RefreshCitizenListAll();
			break;
		}
		// Syncs the toggle group and icon with whichever sort type the switch left in place.
		m_ToggleButtonGroupSort.ToggleBtns[(int)m_AttributeSort.sortType].IsOn = true;
		m_ToggleButtonGroupSort.SelectedIndex = (int)m_AttributeSort.sortType;
		m_SortBtnIcons [(int)m_AttributeSort.sortType].gameObject.SetActive (true);
	}

	/// <summary>
	/// Mirrors CloseEX's routing through the host menus. In a bunker, closing is refused with a
	/// message box while guide 16 is unplayed and the building reports no guard.
	/// </summary>
	private void OnCloseButtonClick (tk2dUIItem uiItem)
	{
		if (Singleton<GUIBarrack>.instance.gameObject.activeInHierarchy) {
			RefreshPosForBarrackNew (false);
			return;
		}
		if (Singleton<GUIBuilding>.instance.gameObject.activeInHierarchy) {
			if (Singleton<GUIBuilding>.instance.m_UnitTemplete != null && Singleton<GUIBuilding>.instance.m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker) {
				if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID (16) && !Singleton<GUIBuilding>.instance.isHaveguard) {
					Singleton<GUIMessageBox>.instance.Show (GameDataDB.StrID (1719), GameDataDB.StrID (1718), ENUM_MessageBoxType.OK);
					return;
				}
			}
			RefreshPosForBuildingMenu (false);
			return;
		}
		if (Singleton<GUIGuildMenu>.instance.gameObject.activeInHierarchy) {
			RefreshPosForMercenaryMenu (false);
		} else {
			this.CloseEX ();
		}
	}

	private void OnMoreSortButtonClick (tk2dUIItem uiItem)
	{
		m_AttributeSortContent.SetActive (!m_AttributeSortContent.activeSelf);
	}

	/// <summary>
	/// Opens the citizen info screen for the current selection, registering this panel with it
	/// first.
	/// </summary>
	private void OnInfoButtonClick (tk2dUIItem uiItem)
	{
		Singleton<GUIInfoCitizen>.instance.AddOpenUI (this);
		Singleton<GUIInfoCitizen>.instance.SetData (m_CitizenListDynamicListController.m_NowClickCitizenGUID);
		Singleton<GUIInfoCitizen>.instance.OpenEX ();
	}

	/// <summary>
	/// Acts on the current building type. Bunker and Gold/SP call the building menu's guard or
	/// assign method for the selected slot. Barrack removes a placed citizen or assigns an unplaced
	/// one. Guild clears the player's mercenary if it is the selected citizen, otherwise assigns
	/// the selection. Further clicks are ignored for 0.5 s, after which ResetRemoveButtonEnable
	/// re-reads the building and the icon.
	/// </summary>
	private void OnRemoveButtonClick (tk2dUIItem uiItem)
	{
		if (!m_RemoveButtonEnable) {
			return;
		}
		switch (currentBuildingType) {
		case ENUM_UnitType.ENUM_UnitType_Bunker:
			Singleton<GUIBuilding>.instance.guardCitizen (m_CitizenListDynamicListController.m_NowClickCitizenGUID, Singleton<GUIBuilding>.instance.currentSelectIndex, true);
			break;
		case ENUM_UnitType.ENUM_UnitType_Barrack:
			if (Project2App.instance.roleSystem.GetRoleData ().GetPosInBarrack (m_CitizenListDynamicListController.m_NowClickCitizenGUID) >= 0) {
				Singleton<GUIBarrack>.instance.RemoveCitizenFromSelectSlot ();
			} else {
				Singleton<GUIBarrack>.instance.AssignByAssignButton (m_CitizenListDynamicListController.m_NowClickCitizenGUID);
			}
			break;
		case ENUM_UnitType.ENUM_UnitType_Gold:
		case ENUM_UnitType.ENUM_UnitType_SP:
			Singleton<GUIBuilding>.instance.assignCitizen (m_CitizenListDynamicListController.m_NowClickCitizenGUID, Singleton<GUIBuilding>.instance.currentSelectIndex, true);
			break;
		case ENUM_UnitType.ENUM_UnitType_Guild:
			S_GuildMemberData myMemberData = Project2App.instance.m_GuildSystem.m_MyMemberData;
			if (m_CitizenListDynamicListController.m_NowClickCitizenGUID == myMemberData.citizenGUID) {
				Singleton<GUIGuildMenu>.instance.m_GuildMercenary.AssignMercenary (-1);
			} else {
				Singleton<GUIGuildMenu>.instance.m_GuildMercenary.AssignMercenary (m_CitizenListDynamicListController.m_NowClickCitizenGUID);
			}
			break;
		}
		m_RemoveButtonEnable = false;
		Invoke ("ResetRemoveButtonEnable", 0.5f);
	}

	public void ResetRemoveButtonEnable ()
	{
		m_RemoveButtonEnable = true;
		updateCurrentData ();
		SetRemoveButtonIcon ();
	}

	/// <summary>
	/// Indices outside 0 to 7 are ignored, which keeps m_SortBtnIcons indexing in range.
	/// </summary>
	private void OnSortToggleButtonGroupChange (tk2dUIToggleButtonGroup toggleButtonGroup)
	{
		int selectedIndex = toggleButtonGroup.SelectedIndex;
		if (selectedIndex < 0 || selectedIndex >= 8) {
			return;
		}
		m_SortBtnIcons [(int)m_AttributeSort.sortType].gameObject.SetActive (false);
		m_AttributeSort.sortType = (ENUM_CitizenListNewAttributeSortType)toggleButtonGroup.SelectedIndex;
		m_SortBtnIcons [(int)m_AttributeSort.sortType].gameObject.SetActive (true);
		RefreshCitizenListAll ();
	}

	/// <summary>
	/// Looks up the operated building and its unit template. Either lookup failing returns early
	/// and leaves the cached fields untouched.
	/// </summary>
	private void updateCurrentData ()
	{
		S_BuildingData buildingData = null;
		Project2App.instance.roleSystem.GetRoleData ().buildingData.TryGetValue (m_OperateBuildingGUID, out buildingData);
		if (buildingData == null) {
			return;
		}
		currentBuildingData = buildingData;
		S_Unit_Tmp sUnit_Tmp = GameDataDB.UnitDB.GetData (buildingData.tmpID);
		if (sUnit_Tmp == null) {
			return;
		}
		currentBuildingType = sUnit_Tmp.Type;
	}

	/// <summary>
	/// Binds the display list to a pool of recycled row slots. It tracks the selected row as a
	/// display index (m_NowClickID) and as a citizen GUID (m_NowClickCitizenGUID, -1 for none). The
	/// base controller decides which data index each pooled row shows and calls back into
	/// CustomizeListObject and ClearListObject.
	/// </summary>
	[Serializable]
	public class CitizenListDynamicListController : DynamicListController
	{
		public List<cUI_CitizenListNew_MiniSlot> m_SlotList = new List<cUI_CitizenListNew_MiniSlot> ();

		public List<S_CitizenData> m_DisplayData = new List<S_CitizenData> ();

		public int m_NowClickID { get; private set; }

		public int m_NowClickCitizenGUID { get; private set; }

		private List<int> m_TipCitizenList = new List<int> ();

		public CitizenListDynamicListController ()
		{
			m_NowClickID = 0;
			m_NowClickCitizenGUID = -1;
		}

		/// <summary>
		/// Keeps the selected index but resets it to 0 when the list has shrunk below it. It then
		/// records that row's GUID. An empty list leaves both values unchanged.
		/// </summary>
		public void InitCitizenGUID ()
		{
			if (m_DisplayData == null || m_DisplayData.Count == 0) {
				return;
			}
			if (m_NowClickID >= m_DisplayData.Count) {
				m_NowClickID = 0;
			}
			S_CitizenData sCitizenData = m_DisplayData [m_NowClickID];
			if (sCitizenData == null) {
				return;
			}
			m_NowClickCitizenGUID = sCitizenData.guid;
		}

		public override int GetDisplayDataCount ()
		{
			return m_DisplayData.Count;
		}

		/// <summary>
		/// Wraps each pooled row object from the base class in a slot and hooks its click, drag and
		/// drop events. The slots are kept in pool order.
		/// </summary>
		public override void CreateListGraphics ()
		{
			base.CreateListGraphics ();
			int num = 0;
			foreach (Transform current in this.m_UnusedContentItems) {
				cUI_CitizenListNew_MiniSlot slot = new cUI_CitizenListNew_MiniSlot ();
				slot.Init (current.gameObject);
				slot.m_Base.OnClickUIItem += OnSlotButtonClick;
				slot.m_Base.OnDragUIItem += OnSlotButtonDrag;
				slot.m_Base.OnDropUIItem += OnSlotButtonDrop;
				m_SlotList.Add (slot);
				num++;
			}
		}

		/// <summary>
		/// Shows both scroll arrows, then hides them both when everything fits. Otherwise only the
		/// left arrow is hidden at the start (value ≤ 0) or only the right arrow at the end (value
		/// ≥ 1). The arrows used are those of the panel's current show type.
		/// </summary>
		public override void UpdateListGraphics ()
		{
			base.UpdateListGraphics ();
			Singleton<GUICitizenListNew_Mini>.instance.m_Arrow_L [(int)Singleton<GUICitizenListNew_Mini> .instance.m_emShowType].gameObject.SetActive (true);
			Singleton<GUICitizenListNew_Mini>.instance.m_Arrow_R [(int)Singleton<GUICitizenListNew_Mini> .instance.m_emShowType].gameObject.SetActive (true);
			if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength) {
				Singleton<GUICitizenListNew_Mini>.instance.m_Arrow_L [(int)Singleton<GUICitizenListNew_Mini> .instance.m_emShowType].gameObject.SetActive (false);
				Singleton<GUICitizenListNew_Mini>.instance.m_Arrow_R [(int)Singleton<GUICitizenListNew_Mini> .instance.m_emShowType].gameObject.SetActive (false);
			} else if (m_ScrollableArea.Value <= 0f) {
				Singleton<GUICitizenListNew_Mini>.instance.m_Arrow_L [(int)Singleton<GUICitizenListNew_Mini> .instance.m_emShowType].gameObject.SetActive (false);
			} else if (m_ScrollableArea.Value >= 1f) {
				Singleton<GUICitizenListNew_Mini>.instance.m_Arrow_R [(int)Singleton<GUICitizenListNew_Mini> .instance.m_emShowType].gameObject.SetActive (false);
			}
		}

		/// <summary>
		/// Finds the slot by matching its base transform to the recycled row. It fills the slot
		/// with the citizen at itemId and resets the highlight. The highlight is reapplied when
		/// that row is the selected index, so the selection survives recycling.
		/// </summary>
		protected override void CustomizeListObject (Transform contentRoot, int itemId)
		{
			base.CustomizeListObject (contentRoot, itemId);
			int slotIndex = m_SlotList.FindIndex ((cUI_CitizenListNew_MiniSlot r) =>
			{
				return r.m_Base.transform.Equals (contentRoot);
			});
			if (slotIndex < 0) {
				return;
			}
			m_SlotList [slotIndex].SetData (m_DisplayData [itemId]);
			m_SlotList [slotIndex].m_NameText.color = WelriNia.ConvertRGBToColor (185, 207, 223);
			for (int i = 0; i < 3; i++) {
				m_SlotList [slotIndex].m_SelectContent [i].SetActive (false);
			}
			if (m_NowClickID != -1 && itemId == m_NowClickID) {
				SetSlotSelected (slotIndex);
			}
		}

		protected override void ClearListObject (Transform contentRoot)
		{
			base.ClearListObject (contentRoot);
			int slotIndex = m_SlotList.FindIndex ((cUI_CitizenListNew_MiniSlot r) =>
			{
				return r.m_Base.transform.Equals (contentRoot);
			});
			if (slotIndex < 0) {
				return;
			}
			m_SlotList [slotIndex].SetEmpty ();
		}

		public void UnselectAll ()
		{
			foreach (cUI_CitizenListNew_MiniSlot current in m_SlotList) {
				for (int i = 0; i < 3; i++) {
					current.m_SelectContent [i].SetActive (false);
					current.m_NameText.color = WelriNia.ConvertRGBToColor (185, 207, 223);
					current.SetStatusTextOribinalColor ();
				}
			}
		}

		/// <summary>
		/// Highlights the slot showing the selected citizen, matched by GUID because slots are
		/// recycled. When that citizen has no visible slot, nothing changes and any existing
		/// highlight stays.
		/// </summary>
		public void RefreshSelectContent ()
		{
			if (m_DisplayData == null || m_DisplayData.Count == 0) {
				return;
			}
			if (m_NowClickID >= m_DisplayData.Count) {
				m_NowClickID = 0;
			}
			S_CitizenData pCitizenData = m_DisplayData [m_NowClickID];
			if (pCitizenData == null) {
				return;
			}
			int slotIndex = m_SlotList.FindIndex ((cUI_CitizenListNew_MiniSlot r) =>
			{
				return r.m_GUID.Equals (pCitizenData.guid);
			});
			if (slotIndex < 0 || slotIndex >= m_SlotList.Count) {
				return;
			}
			this.UnselectAll ();
			SetSlotSelected (slotIndex);
		}

		/// <summary>
		/// Highlight uses the select content of the current show type, dark name text and white
		/// stat texts. UnselectAll and CustomizeListObject undo it.
		/// </summary>
		private void SetSlotSelected (int index)
		{
			m_SlotList [index].m_SelectContent [(int)Singleton<GUICitizenListNew_Mini>.instance.m_emShowType].SetActive (true);
			m_SlotList [index].m_NameText.color = WelriNia.ConvertRGBToColor (10, 32, 55);
			m_SlotList [index].m_HPText.color = Color.white;
			m_SlotList [index].m_AttackText.color = Color.white;
			m_SlotList [index].m_DefenseText.color = Color.white;
			m_SlotList [index].m_FoodText.color = Color.white;
			m_SlotList [index].m_EntertainmentText.color = Color.white;
		}

		/// <summary>
		/// Selects a citizen by GUID and scrolls so its row is visible. A GUID not in the display
		/// list only pulses the remove button. The row size is read from the first slot's collider,
		/// so the slot pool must not be empty.
		/// </summary>
		public void SetSelectSlotIDByGUID (int GUID)
		{
			int dataIndex = m_DisplayData.FindIndex ((S_CitizenData r) =>
			{
				return r.guid.Equals (GUID);
			});
			if (dataIndex < 0) {
				Singleton<GUICitizenListNew_Mini>.instance.ScalemRemoveButton ();
				return;
			}
			this.UpdateListGraphics ();
			this.RefreshAllListObject ();
			m_NowClickID = dataIndex;
			Vector3 size = m_SlotList [0].m_Base.GetComponent<BoxCollider> ().size;
			float scrollTarget = 0f;
			float halfContentLength = m_ScrollableArea.ContentLength * 0.5f;
			if (m_ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis) {
				// Row offset = (row size + spacing) × index. It is nudged back 0.7 rows in the
				// first half of the content and forward in the second half. Example: size 100,
				// spacing 10, index 3, content 1000 gives 330 - 70 = 260, scroll value 0.26. Index
				// 0 gives -70, which is clamped to 0.
				scrollTarget = (size.x + m_SpacingX) * dataIndex;
				if (scrollTarget < halfContentLength) {
					scrollTarget -= size.x * 0.7f;
				} else {
					scrollTarget += size.x * 0.7f;
				}
			} else {
				scrollTarget = (size.y + m_SpacingY) * dataIndex;
				if (scrollTarget < halfContentLength) {
					scrollTarget -= size.y * 0.7f;
				} else {
					scrollTarget += size.y * 0.7f;
				}
			}
			if (scrollTarget < 0f) {
				m_ScrollableArea.Value = 0f;
			} else {
				m_ScrollableArea.Value = scrollTarget / m_ScrollableArea.ContentLength;
			}
			this.RefreshSelectContent ();
			S_CitizenData sCitizenData = m_DisplayData [m_NowClickID];
			if (sCitizenData == null) {
				return;
			}
			m_NowClickCitizenGUID = sCitizenData.guid;
			Singleton<GUICitizenListNew_Mini>.instance.ScaleButton ();
			if (Singleton<GUICitizenListNew_Mini>.instance.m_RemoveButton.gameObject.activeInHierarchy) {
				Singleton<GUICitizenListNew_Mini>.instance.ScalemRemoveButton ();
			}
		}

		/// <summary>
		/// Works out the clicked data index from the row's position among the cached rows plus the
		/// first cached data index. It then records the GUID, highlights the row and pulses the
		/// buttons. It mirrors the selection into the barrack or building menu when those exist and
		/// are active.
		/// </summary>
		private void OnSlotButtonClick (tk2dUIItem uiItem)
		{
			int offset = 0;
			int clickedOffset = -1;
			foreach (Transform current in this.m_CachedContentItems) {
				if (uiItem.transform.IsChildOf (current)) {
					clickedOffset = offset;
					break;
				}
				offset++;
			}
			// clickedOffset stays -1 when the item belongs to no cached row. The index then falls
			// before the first cached item and may be rejected by the range check below.
			m_NowClickID = this.m_FirstCachedItem + clickedOffset;
			if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count) {
				return;
			}
			S_CitizenData sCitizenData = m_DisplayData [m_NowClickID];
			if (sCitizenData == null) {
				return;
			}
			m_NowClickCitizenGUID = sCitizenData.guid;
			this.RefreshSelectContent ();
			Singleton<GUICitizenListNew_Mini>.instance.ScaleButton ();
			if (Singleton<GUICitizenListNew_Mini>.instance.m_RemoveButton.gameObject.activeInHierarchy) {
				Singleton<GUICitizenListNew_Mini>.instance.ScalemRemoveButton ();
			}
			if (Singleton<GUIBarrack>.m_IsAwake && Singleton<GUIBarrack>.instance.gameObject.activeInHierarchy) {
				Singleton<GUIBarrack>.instance.SetSelectSlotIDByGUID (sCitizenData.guid);
			}
			if (Singleton<GUIBuilding>.m_IsAwake && Singleton<GUIBuilding>.instance.gameObject.activeInHierarchy) {
				Singleton<GUIBuilding>.instance.SetSelectFrameOnAssignJobOrGuardButton (sCitizenData.guid);
			}
		}

		/// <summary>
		/// Starts a drag-and-drop exchange carrying the citizen's GUID and its display index as the
		/// slot ID. The receiving menu handles it through GUIExchangeInfo.
		/// </summary>
		private void OnSlotButtonDrag (tk2dUIItem uiItem)
		{
			int offset = 0;
			int clickedOffset = -1;
			foreach (Transform current in this.m_CachedContentItems) {
				if (uiItem.transform.IsChildOf (current)) {
					clickedOffset = offset;
					break;
				}
				offset++;
			}
			int dataIndex = this.m_FirstCachedItem + clickedOffset;
			if (dataIndex < 0 || dataIndex >= m_DisplayData.Count) {
				return;
			}
			S_CitizenData sCitizenData = m_DisplayData [dataIndex];
			if (sCitizenData == null) {
				return;
			}
			S_ExchangeData sExchangeData = new S_ExchangeData ();
			sExchangeData.m_From_type = ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI;
			sExchangeData.m_GUID = sCitizenData.guid;
			sExchangeData.m_SlotID = dataIndex;
			if (Singleton<GUIExchangeInfo>.instance != null) {
				Singleton<GUIExchangeInfo>.instance.Drag (sExchangeData);
			}
		}

		/// <summary>
		/// Completes a drop only when an exchange is in progress, meaning its source type is not
		/// NULL.
		/// </summary>
		private void OnSlotButtonDrop (tk2dUIItem uiItem)
		{
			if (Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.NULL) {
				return;
			}
			Singleton<GUIExchangeInfo>.instance.Drop ();
		}
	}

	/// <summary>
	/// Orders citizens by the panel's current sort type, highest key first, comparing keys in turn
	/// until one differs. Example for HP: maxHP 500 against 400 returns -1, so the first citizen
	/// sorts earlier. Equal HP falls through to VocSort, then normalLV. reverseSort flips the sign.
	/// </summary>
	public class TopPriorityComparer : IComparer<S_CitizenData>
	{
		public int Compare (S_CitizenData x, S_CitizenData y)
		{
			int result = 0;
			List<double> xKeys = new List<double> ();
			List<double> yKeys = new List<double> ();
			if (x != null && x != null && y != null && y != null) {
				// Citizens without temp data or final attributes compare as equal (0), so they
				// keep no defined order against the others.
				if (!Project2App.instance.roleSystem.GetRoleData ().tempCitizenData.ContainsKey (x.guid) || !Project2App.instance.roleSystem.GetRoleData ().tempCitizenData.ContainsKey (y.guid)) {
					return 0;
				}
				S_TempCitizenData xTempData = Project2App.instance.roleSystem.GetRoleData ().tempCitizenData [x.guid];
				S_TempCitizenData yTempData = Project2App.instance.roleSystem.GetRoleData ().tempCitizenData [y.guid];
				if (xTempData == null || yTempData == null) {
					return 0;
				}
				S_CharAttr_Final xFinal = xTempData.citizenAttr.final;
				S_CharAttr_Final yFinal = yTempData.citizenAttr.final;
				if (xFinal == null || yFinal == null) {
					return 0;
				}
				S_Citizen_Tmp xTmp = GameDataDB.CitizenDB.GetData (x.tmpID);
				S_Citizen_Tmp yTmp = GameDataDB.CitizenDB.GetData (y.tmpID);
				switch (Singleton<GUICitizenListNew_Mini>.instance.m_AttributeSort.sortType) {
				case ENUM_CitizenListNewAttributeSortType.HP:
					xKeys.Add (xFinal.maxHP);
					xKeys.Add (xTmp.VocSort);
					xKeys.Add (x.normalLV);
					yKeys.Add (yFinal.maxHP);
					yKeys.Add (yTmp.VocSort);
					yKeys.Add (y.normalLV);
					break;
				case ENUM_CitizenListNewAttributeSortType.Type:
					xKeys.Add (xTmp.VocSort);
					xKeys.Add (x.normalLV);
					yKeys.Add (yTmp.VocSort);
					yKeys.Add (y.normalLV);
					break;
				case ENUM_CitizenListNewAttributeSortType.Level:
					xKeys.Add (x.normalLV);
					xKeys.Add (xTmp.StarLV);
					xKeys.Add (xTmp.VocSort);
					yKeys.Add (y.normalLV);
					yKeys.Add (yTmp.StarLV);
					yKeys.Add (yTmp.VocSort);
					break;
				case ENUM_CitizenListNewAttributeSortType.Attack:
					xKeys.Add (GUICitizenListNew_Full.GetCitizenAttackDPS (x.guid));
					xKeys.Add (xTmp.VocSort);
					xKeys.Add (x.normalLV);
					yKeys.Add (GUICitizenListNew_Full.GetCitizenAttackDPS (y.guid));
					yKeys.Add (yTmp.VocSort);
					yKeys.Add (y.normalLV);
					break;
				case ENUM_CitizenListNewAttributeSortType.Defense:
					xKeys.Add (xFinal.defense);
					xKeys.Add (xTmp.VocSort);
					xKeys.Add (x.normalLV);
					yKeys.Add (yFinal.defense);
					yKeys.Add (yTmp.VocSort);
					yKeys.Add (y.normalLV);
					break;
				case ENUM_CitizenListNewAttributeSortType.StarLv:
					xKeys.Add (xTmp.StarLV);
					xKeys.Add (x.normalLV);
					yKeys.Add (yTmp.StarLV);
					yKeys.Add (y.normalLV);
					break;
				case ENUM_CitizenListNewAttributeSortType.Gold:
					xKeys.Add (xFinal.gold);
					xKeys.Add (xTmp.VocSort);
					yKeys.Add (yFinal.gold);
					yKeys.Add (yTmp.VocSort);
					break;
				case ENUM_CitizenListNewAttributeSortType.Soul:
					xKeys.Add (xFinal.sp);
					xKeys.Add (xTmp.VocSort);
					yKeys.Add (yFinal.sp);
					yKeys.Add (yTmp.VocSort);
					break;
				}
			}
			// Sort types not listed in the switch leave both key lists empty, and every pair then
			// compares as 0.
			for (int i = 0; i < xKeys.Count; i++) {
				double xKey = xKeys [i];
				double yKey = yKeys [i];
				if (xKey != yKey) {
					if (xKey > yKey) {
						result = -1;
						break;
					}
					if (xKey >= yKey) {
						break;
					}
					result = 1;
					break;
				}
			}
			if (Singleton<GUICitizenListNew_Mini>.instance.m_AttributeSort.reverseSort) {
				result = -result;
			}
			return result;
		}
	}
}
