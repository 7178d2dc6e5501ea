/*
 * Shows a pared-down list of the role's citizens beside the GUICitizenIntensify screen and
 * collects the set of citizens the player marks for oblation. Citizen data is copied once from the
 * role system into m_CollectCitizenData and then kept current through UpdateRoleCitizenData.
 * RefreshCitizenListAll sorts that copy by exp score and filters it into m_TempCitizenData, which
 * the nested list controller then displays. Slot toggles add or remove GUIDs in
 * m_SelectCitizenGUID. The oblation totals and validity checks read that selection back against
 * the live role data.
 */
using UnityEngine;
using System.Collections.Generic;
using Robot;

public class S_CitizenListNewAttributeSort
{
	public ENUM_CitizenListNewAttributeSortType sortType;
	public bool reverseSort;
}

[PrefabAttribute("Prefabs/HUD/Menu/CitizenList_MinMenu")]
public partial class GUICitizenList_Min : Singleton<GUICitizenList_Min>
{
    public tk2dUIItem m_CloseButton;
    public tk2dUIItem m_SelectAllButton;
    public tk2dUIItem m_CancelAllButton;
    public tk2dUIItem m_InfoButton;
    public tk2dSprite m_InfoDisableSprite;
    public TextMesh m_MaxCitizenText;
    public CitizenListNewDynamicListController m_CitizenListDynamicListController;

    /// <summary>
    /// Master copy of the role's citizens, filled once by CollectCitizen and then patched by
    /// UpdateRoleCitizenData; it is never filtered.
    /// </summary>
    private List<S_CitizenData> m_CollectCitizenData = new List<S_CitizenData>();
    /// <summary>
    /// Filtered view that is rebuilt on each refresh; the list controller receives this same list
    /// object as its m_DisplayData.
    /// </summary>
    private List<S_CitizenData> m_TempCitizenData = new List<S_CitizenData>();
    /// <summary>
    /// GUIDs chosen for oblation, kept free of duplicates by AddSelectCitizenData; read by the list
    /// controller to restore toggle states.
    /// </summary>
    public List<int> m_SelectCitizenGUID = new List<int>();
    /// <summary>
    /// Slot graphics must exist before any refresh can customize them, so they are created here
    /// ahead of the first data collection.
    /// </summary>
    protected virtual void Awake()
    {
        m_CitizenListDynamicListController.CreateListGraphics();
        CollectCitizen();
    }

    void Start()
    {
		// Reparents the menu under the intensify screen's anchor and then copies the prefab's
		// local position with z forced to 0, so the menu sits flat inside its new parent.
		this.gameObject.transform.parent = Singleton<GUICitizenIntensify>.instance.m_CitizenList_MinMenu_RefPos.transform;
		if (Singleton<GUICitizenList_Min>.m_Prefab != null)
		{
			this.transform.localPosition = Singleton<GUICitizenList_Min>.m_Prefab.transform.localPosition;
			this.transform.localPosition = new UnityEngine.Vector3(this.transform.localPosition.x, this.transform.localPosition.y, 0);
		}
		
        // Button handlers are attached once in Start, unlike the scroll handler, which follows
        // enable and disable.
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_SelectAllButton.OnClickUIItem += OnSelectAllButtonClick;
        m_CancelAllButton.OnClickUIItem += OnCancelAllButtonClick;

        m_InfoButton.OnClickUIItem += OnInfoButtonClick;
    }

    void Update()
    {

    }

    void OnEnable()
    {
		// Subscribed on enable and removed on disable, so scrolling only drives the list while the
		// menu is active.
		m_CitizenListDynamicListController.m_ScrollableArea.OnScroll += m_CitizenListDynamicListController.OnScroll;
    }

    void OnDisable()
    {
		m_CitizenListDynamicListController.m_ScrollableArea.OnScroll -= m_CitizenListDynamicListController.OnScroll;
    }

	public override void Open()
	{
        // Map input is locked before the list is rebuilt; Close removes the same gameObject from
        // that lock list.
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
		RefreshCitizenListAll();
        base.Open();
    }

    public override void Close()
    {
        // Clearing the selection on close means a reopened menu starts with no oblation targets;
        // character textures are unloaded afterwards.
        base.Close();
        OnCancelAll();
        
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
        Project2App.instance.m_TextureManager.UnLoadTexture(MitTextureManager.ENUM_TextureType.ENUM_TextureType_Character);
    }

    public override void CloseEX()
    {
        base.CloseEX();
    }

    public void CollectCitizen()
    {
        // Any existing data makes this a no-op, so later changes must arrive through
        // UpdateRoleCitizenData rather than by calling this again.
        if (0 < m_CollectCitizenData.Count)
        {
            return;
        }

        foreach (KeyValuePair<int, S_CitizenData> p in Project2App.instance.roleSystem.GetRoleData().citizenData)
        {
            m_CollectCitizenData.Add(p.Value);
        }
    }

    /// <summary>
    /// Only updates that belong to the current role are applied. A tmpID of -1 on an existing GUID
    /// removes that citizen, any other tmpID replaces the stored entry, and an unknown GUID is
    /// appended.
    /// </summary>
    public void UpdateRoleCitizenData(int roleDBID, S_CitizenData citizenData)
    {
        if (Project2App.instance.roleSystem.GetRoleData().roleDBID == roleDBID)
        {
            int nIndex = m_CollectCitizenData.FindIndex((S_CitizenData r) => { return r.guid.Equals(citizenData.guid); });
            {
                if (0 <= nIndex)
                {
                    if (-1 == citizenData.tmpID)
                    {
                        m_CollectCitizenData.RemoveAt(nIndex);
                    }
                    else
                    {
                        m_CollectCitizenData[nIndex] = citizenData;
                    }
                }
                else
                {
                    m_CollectCitizenData.Add(citizenData);
                }
            }
        }
    }

	/// <summary>
	/// Strips every citizen whose StuffLock flag is set, editing the given list in place.
	/// </summary>
	public static void GetCitizenDataByLockFilter(List<S_CitizenData> InData)
	{
        //计算需要移除的武將
		List<S_CitizenData> WillBeRemoved = new List<S_CitizenData>();
		
        //遍歷並加入待移除清單
		foreach (var data in InData)
		{
            if (true == data.optionFlag.StuffLock)	//外部上鎖
			{
				WillBeRemoved.Add(data);
			}
		}
		//移除
		foreach (var data in WillBeRemoved)
		{
			// Removal runs as a second pass because removing from a List while iterating it with
			// foreach throws InvalidOperationException.
			InData.Remove(data);
		}
	}

    public void RefreshCitizenListAll()
    {
		// Sorts the master list in place, so m_CollectCitizenData keeps the exp-score order
		// between refreshes.
		WelriNia.InsertionSort(m_CollectCitizenData, new TopPriorityComparer().Compare);
		
        // The view holds the same S_CitizenData references as the master list; filtering removes
        // entries from the view only.
        m_TempCitizenData.Clear();
        foreach (S_CitizenData v in m_CollectCitizenData)
        {
            m_TempCitizenData.Add(v);
        }

        //武將過濾系統
		GetCitizenDataByLockFilter(m_TempCitizenData); //武將模式中已經上鎖的不能錄用

        //武将列表中是以CitizenTrain界面显示为准，所以不显示选中武将
        int nIndex = m_TempCitizenData.FindIndex((S_CitizenData r) => { return r.guid.Equals(Singleton<GUICitizenIntensify>.instance.m_CitizneGUID); });
        // The citizen currently being trained on the intensify screen is dropped so that it cannot
        // be offered as its own oblation material.
        if (-1 != nIndex)
        {
            m_TempCitizenData.RemoveAt(nIndex);
        }
        // Hands over the list reference rather than a copy, so a later Clear of m_TempCitizenData
        // also empties what the controller shows.
        m_CitizenListDynamicListController.m_DisplayData = m_TempCitizenData;
        m_CitizenListDynamicListController.UpdateListGraphics();
        m_CitizenListDynamicListController.RefreshAllListObject();
		// Runs after the redraw so the remembered click index is clamped against the new, possibly
		// shorter, list.
		m_CitizenListDynamicListController.InitCitizenGUID();

		
        // The counter shows the role's total citizen count, not the filtered count; for example,
        // 12 owned citizens with a cap of 50 shows "12 / 50".
        int nNowCount = Project2App.instance.roleSystem.GetRoleData().GetCitizenCount();
        int nMaxCount = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
        m_MaxCitizenText.text = string.Format("{0} / {1}", nNowCount, nMaxCount);
        m_MaxCitizenText.GetComponent<MitShadowText>().UpdateFont();
		
        Singleton<GUICitizenIntensify>.instance.RefreshCitizenData();
        UpdateButtonState();
    }

    private void UpdateButtonState()
    {
        // The info button is disabled whenever no citizen is displayed, because it opens details
        // for a clicked citizen.
        if (m_TempCitizenData.Count <= 0)
        {
            m_InfoDisableSprite.gameObject.SetActive(true);
            m_InfoButton.enabled = false;
        }
        else
        {
            m_InfoDisableSprite.gameObject.SetActive(false);
            m_InfoButton.enabled = true;
        }
    }

    public void ScaleButton()
    {
        // Pops the info button to 1.1 by 1.2 over 0.1 s; the oncomplete callback runs
        // OnScaleComplete on this object, which tweens it back to 1.
        iTween.ScaleTo(m_InfoButton.gameObject, iTween.Hash("x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", "OnScaleComplete", "oncompletetarget", gameObject));
    }

    public void OnScaleComplete()
    {
        iTween.ScaleTo(m_InfoButton.gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.1f, "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Returns 0 when the trained citizen no longer exists in the role data.
    /// </summary>
    public int GetSelectCitizenLv()
    {
        S_CitizenData pSelectCitizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(Singleton<GUICitizenIntensify>.instance.m_CitizneGUID, out pSelectCitizenData);
        if (null == pSelectCitizenData)
        {
            return 0;
        }
        else
        {
            return pSelectCitizenData.normalLV;
        }
    }

    /// <summary>
    /// Skips selected GUIDs that are missing from the role data or have no template, instead of
    /// failing on them.
    /// </summary>
    public int GetAllOblationExp()
    {
        int nTotalOblationExp = 0;

        foreach (int nGUID in m_SelectCitizenGUID)
        {
            S_CitizenData OblationCitizenData = null;
            Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(nGUID, out OblationCitizenData);

            if (null != OblationCitizenData)
            {
                S_Citizen_Tmp OblationCitizenTmp = GameDataDB.CitizenDB.GetData(OblationCitizenData.tmpID);

                if (null != OblationCitizenTmp)
                {
                    // Each citizen contributes its own exp plus its template's BaseExp, the same
                    // score the comparer sorts by; for example, (30 + 100) plus (0 + 50) gives
                    // 180.
                    nTotalOblationExp += (OblationCitizenData.exp + OblationCitizenTmp.BaseExp);
                }
            }
        }

        return nTotalOblationExp;
    }

    public int GetAllOblationStarDebris()
    {
        int nTotalOblationStarDebris = 0;

        foreach (int nGUID in m_SelectCitizenGUID)
        {
            S_CitizenData OblationCitizenData = null;
            Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(nGUID, out OblationCitizenData);

            if (null != OblationCitizenData)
            {
                S_Citizen_Tmp OblationCitizenTmp = GameDataDB.CitizenDB.GetData(OblationCitizenData.tmpID);

                if (null != OblationCitizenTmp)
                {
                    // Counts only the template's StarChip, so the citizen's own progress does not
                    // affect this total.
                    nTotalOblationStarDebris += OblationCitizenTmp.StarChip;
                }
            }
        }

        return nTotalOblationStarDebris;
    }

    public bool CheckCollectOblationValid()
    {
        //确认当前培养对象是否已被吃掉
        if (!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(Singleton<GUICitizenIntensify>.instance.m_CitizneGUID))
        {
            return false;
        }
        // Only an empty selection shows a message box; the other failures return false silently.
        if (0 == m_SelectCitizenGUID.Count)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3611), GameDataDB.StrID(3607), ENUM_MessageBoxType.OK);
            return false;
        }

        // A stale GUID, for a citizen that was removed after being selected, makes the whole
        // selection invalid.
        foreach (int nGUID in m_SelectCitizenGUID)
        {
            if (!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(nGUID))
            {
                return false;
            }
        }

        return true;
    }

    public void AddSelectCitizenData(int citizenGUID)
    {
        // Ignores duplicates, so repeated toggles or Select All cannot count one citizen twice in
        // the totals.
        if (-1 != m_SelectCitizenGUID.IndexOf(citizenGUID))
        {
            return;
        }

        m_SelectCitizenGUID.Add(citizenGUID);
    }

    public void DelSelectCitizenData(int citizenGUID)
    {
        int nIndex = m_SelectCitizenGUID.IndexOf(citizenGUID);
        if (-1 == nIndex)
        {
            return;
        }

        m_SelectCitizenGUID.RemoveAt(nIndex);
    }

    public void OnCancelAll()
    {
        // The selection is cleared before the toggles are reset, so if resetting IsOn raises
        // OnToggle, the handler's removals find nothing left to remove.
        m_SelectCitizenGUID.Clear();
        m_CitizenListDynamicListController.SetAllSlotToggle(false);
    }

    //------------------------ 事件 -------------------------
    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        // Queues the full citizen list on the intensify screen's wait list and then closes the
        // intensify screen instead of closing only this menu.
        Singleton<GUICitizenIntensify>.instance.m_WaitOpenUIList.Add(Singleton<GUICitizenListNew_Full>.instance);
        Singleton<GUICitizenIntensify>.instance.Close();
    }

    void OnSelectAllButtonClick(tk2dUIItem uiItem)
    {
        // Selects only the filtered, displayed citizens, so locked citizens and the trained
        // citizen are never added this way.
        foreach (S_CitizenData c in m_TempCitizenData)
        {
            AddSelectCitizenData(c.guid);
        }

        m_CitizenListDynamicListController.SetAllSlotToggle(true);
    }

    void OnCancelAllButtonClick(tk2dUIItem uiItem)
    {
        OnCancelAll();
    }

    void OnInfoButtonClick(tk2dUIItem uiItem)
    {
        Singleton<GUIInfoCitizen>.instance.AddOpenUI(Singleton<GUICitizenIntensify>.instance);
        // Shows the citizen last clicked in the list, or the first displayed one as set by
        // InitCitizenGUID.
        Singleton<GUIInfoCitizen>.instance.SetData(m_CitizenListDynamicListController.m_NowClickCitizenGUID);
        Singleton<GUIInfoCitizen>.instance.OpenEX();
    }

    //----------------------- 列表元素比较函數 -----------------------

    public class TopPriorityComparer : IComparer<S_CitizenData>
    {
        /// <summary>
        /// Score is exp plus the template BaseExp. The result is positive when x scores higher,
        /// because the -1/1 result is negated at the end. For example, x = 150 and y = 120 gives
        /// -1, which becomes 1.
        /// </summary>
        public int Compare(S_CitizenData x, S_CitizenData y)
        {
            int nComparOrder = 0;

            double dXAttrScore = 0;
            double dYAttrScore = 0;

            if (((null != x) && (null != x)) &&
               ((null != y) && (null != y)))
            {
                // Pairs lacking temp data, final attributes or a non-null citizen compare as equal
                // (0), so they keep no defined order relative to each other.
                if (!Project2App.instance.roleSystem.GetRoleData().tempCitizenData.ContainsKey(x.guid) ||
                    !Project2App.instance.roleSystem.GetRoleData().tempCitizenData.ContainsKey(y.guid))
                {
                    return 0;
                }
                S_TempCitizenData pXTempCitizenData = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[x.guid];
                S_TempCitizenData pYTempCitizenData = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[y.guid];

                if ((null == pXTempCitizenData) ||
                    (null == pYTempCitizenData))
                {
                    return 0;
                }

                S_CharAttr_Final pXAttrFinalData = pXTempCitizenData.citizenAttr.final;
                S_CharAttr_Final pYAttrFinalData = pYTempCitizenData.citizenAttr.final;

                if ((null == pXAttrFinalData) ||
                    (null == pYAttrFinalData))
                {
                    return 0;
                }

                S_CitizenData pXData = null;
                S_CitizenData pYData = null;
                Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(x.guid, out pXData);
                Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(y.guid, out pYData);

                S_Citizen_Tmp pXTmpData = GameDataDB.CitizenDB.GetData(pXData.tmpID);
                S_Citizen_Tmp pYTmpData = GameDataDB.CitizenDB.GetData(pYData.tmpID);

                dXAttrScore = pXData.exp + pXTmpData.BaseExp;
                dYAttrScore = pYData.exp + pYTmpData.BaseExp;
            }

            if (dXAttrScore > dYAttrScore)
            {
                nComparOrder = -1;
            }
            else if (dXAttrScore < dYAttrScore)
            {
                nComparOrder = 1;
            }
            else
            {
                nComparOrder = 0;
            }

            // Negation flips the higher-score-first result; a tie stays 0 because -0 equals 0.
            nComparOrder = -nComparOrder;

            return nComparOrder;
        }
    }
}
