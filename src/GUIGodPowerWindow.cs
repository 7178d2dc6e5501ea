/*
 * Fills two kinds of god power slot views from the role's god power records and the GodPowerDB
 * templates. cUI_GodPowerBallSlot finds its child widgets in Init and needs m_SlotGUID set before
 * SetData. SetData picks a template by slot and level, then shows either the level and count or
 * SetEmpty's locked look. cUI_GodPowerPraySlot shows the queued count for one god power. When
 * createOrder is 1 or an upgrade time is set, it also shows a countdown bar built from the stored
 * start time and the template's duration.
 */
using UnityEngine;
using System;
using Robot;

public class cUI_GodPowerBallSlot : cUI_BallBaseSlot
{
    public tk2dBaseSprite m_MainSprite_Disable;
    public GameObject m_LvContent;
    public TMPro.TextMeshPro m_LvText;
    public TMPro.TextMeshPro m_GodPowerAmount;
    public TMPro.TextMeshPro m_GodPowerMax;
    public GameObject m_NeedLvContent;
    public TextMesh m_NeedLvText;

    public S_GodPower m_GodPowerData;
    public S_GodPower_Tmp m_GodPowerTemplate;
    public int m_SlotGUID;
    public int m_NowPos;

    /// <summary>
    /// Widgets are found by fixed child names under m_AnimContent and the parent, so the prefab
    /// layout must match these paths or the chained GetComponent and gameObject calls throw here.
    /// The disabled sprite starts hidden.
    /// </summary>
    public override void Init(tk2dUIItem GameObjectParent)
    {
        base.Init(GameObjectParent);
        m_MainSprite_Disable = m_AnimContent.transform.Find("MainSprite_Disable").GetComponent<tk2dBaseSprite>();
        m_MainSprite_Disable.gameObject.SetActive(false);
        m_LvContent = GameObjectParent.transform.Find("LvContent").gameObject;
        m_LvText = m_LvContent.transform.Find("LvText").GetComponent<TMPro.TextMeshPro>();
        m_GodPowerAmount = m_LvContent.transform.Find("GodPowerAmount").GetComponent<TMPro.TextMeshPro>();
        m_GodPowerMax = m_LvContent.transform.Find("GodPowerMax").GetComponent<TMPro.TextMeshPro>();
        m_NeedLvContent = GameObjectParent.transform.Find("NeedLvContent").gameObject;
        m_NeedLvText = m_NeedLvContent.transform.Find("NeedLvText").GetComponent<TextMesh>();
    }

    public void SetData()
    {
	    // Cleared first so an early return leaves no record from an earlier slot assignment.
	    m_GodPowerData = null;
	    if(Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple) == null)
	    {
		    Debug.Log("無法取得神殿建築物資料");
		    return;
	    }

	    bool isOwnGodPower = GUITemple.GetIsOwnGodPower(m_SlotGUID);
	    // With no record the level stays 1, so an unowned slot still resolves its first-level
	    // template.
	    int godPowerLv = 1;
	    S_GodPower godPowerData = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(m_SlotGUID);
	    if(godPowerData != null)
	    {
		    m_GodPowerData = godPowerData;
		    godPowerLv = godPowerData.lv;
	    }

	    // Template key is (slot + 1) * 10 + level; for example slot 2 at level 3 gives 33.
	    int godPowerUID = ((m_SlotGUID+1) * 10) + godPowerLv;
	    S_GodPower_Tmp godPowerTemplate = GameDataDB.GodPowerDB.GetData(godPowerUID);
	    if (godPowerTemplate == null)
	    {
		    Debug.Log("無法取得神力樣版");
		    return;
	    }

	    m_GodPowerTemplate = godPowerTemplate;
        if(m_GodPowerTemplate.SkillIconResID != null)
        {
	        m_MainSprite.SetSprite(m_GodPowerTemplate.SkillIconResID);
	        // The disabled sprite name removes every "new" from the icon ID and appends
	        // "Disable_new", so "Icon_new" becomes "Icon_Disable_new".
	        m_MainSprite_Disable.SetSprite(string.Format("{0}Disable_new", m_GodPowerTemplate.SkillIconResID.Replace("new", "")));
        }

	    // Icons are set before this check so the locked look from SetEmpty still shows this slot's
	    // own art.
	    if (isOwnGodPower == false)
	    {
		    SetEmpty();
		    return;
	    }

	    m_MainSprite.gameObject.SetActive(true);
	    m_MainSprite_Disable.gameObject.SetActive(false);

	    m_LvContent.SetActive(true);
	    m_NeedLvContent.SetActive(false);

	    m_LvText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), godPowerLv);
	    m_GodPowerAmount.text = godPowerData.nowCount.ToString();
	    m_GodPowerMax.text = godPowerTemplate.MaxHeap.ToString();
    }

    /// <summary>
    /// Shows the locked state from the level 1 template. At level 1 the key is (slot + 1) * 10 + 1,
    /// so the &lt;= 40 test shows the required-level text only for slots 0 to 2 (keys 11, 21, 31).
    /// Slot 3 gives 41 and hides it. The text is formatted with the template's EnableLv in both
    /// cases.
    /// </summary>
    public void SetEmpty()
    {
        int godPowerLv = 1;
        int godPowerUID = ((m_SlotGUID+1) * 10) + godPowerLv;
        S_GodPower_Tmp godPowerTemplate = GameDataDB.GodPowerDB.GetData(godPowerUID);
        if(godPowerTemplate == null)
        {
            Debug.Log("無法取得神力樣版");
            return;
        }

        m_MainSprite.gameObject.SetActive(false);
        m_MainSprite_Disable.gameObject.SetActive(true);

        m_LvContent.SetActive(false);
        if(godPowerUID <= 40)
        	m_NeedLvContent.SetActive(true);
        else
        	m_NeedLvContent.SetActive(false);
        m_NeedLvText.text = string.Format(GameDataDB.StrID(3308), godPowerTemplate.EnableLv);
    }
}

public class cUI_GodPowerPraySlot
{
    public tk2dUIItem m_Base;
    public GameObject m_MainContent;

    public tk2dSprite m_GodPowerSprite;
    public TMPro.TextMeshPro m_PrayNumText;
    public tk2dUIProgressBar m_RemainTimeProgressBar;
    public TextMesh m_RemainTimeText;

    public S_GodPower m_GodPowerData;
    public S_GodPower_Tmp m_GodPowerTemplate;
    public int m_GodPowerGUID;
	
	public void Init(GameObject GameObjectParent)
	{
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		m_MainContent = GameObjectParent.transform.Find("ButtonGraphic/MainContent").gameObject;

        m_GodPowerSprite = m_MainContent.transform.Find("GodPowerSprite").GetComponent<tk2dSprite>();
        m_PrayNumText = m_MainContent.transform.Find("PrayNumText").GetComponent<TMPro.TextMeshPro>();
        m_RemainTimeProgressBar = m_MainContent.transform.Find("RemainTimeProgressBar").GetComponent<tk2dUIProgressBar>();
        m_RemainTimeText = m_MainContent.transform.Find("RemainTimeText").GetComponent<TextMesh>();
	}
	
	/// <summary>
	/// Negative IDs return at once and leave the slot unchanged. A missing record still shows the
	/// icon but sets no count or timer. Both timer widgets are hidden before the branches, so only
	/// the active case reveals them.
	/// </summary>
	public void SetData(int godPowerGUID)
	{
        if(godPowerGUID < 0)
            return;

        m_GodPowerGUID = godPowerGUID;
        S_GodPower godPowerData = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(godPowerGUID);
        if(godPowerData != null)
        {
            m_GodPowerData = godPowerData;
        }

        S_GodPower_Tmp godPowerTemplate = GUITemple.GetGodPowerTemplate(godPowerGUID);
        if(godPowerTemplate == null)
        {
            Debug.Log("無法取得神力樣版");
            return;
        }

        m_GodPowerTemplate = GUITemple.GetGodPowerTemplate(godPowerGUID);
		m_GodPowerSprite.SetSprite(godPowerTemplate.SkillIconResID);
		m_RemainTimeProgressBar.gameObject.SetActive(false);
        m_RemainTimeText.gameObject.SetActive(false);

        if(godPowerData == null)
            return;

        // A positive createOrder means the power is queued. The count uses group separators, so
        // 1234 shows as x1,234 (culture dependent). Only createOrder 1 with a set start time runs
        // a countdown.
        if(godPowerData.createOrder > 0)
        {
            m_PrayNumText.text = string.Format("x{0:N0}", godPowerData.waitCount);

            // 1970-01-01 is treated as no time set. The bar value is remaining over total:
            // CreateTime 600 s with 150 s elapsed gives 450 / 600 = 0.75.
            if(godPowerData.createOrder == 1 && godPowerData.createTime != new DateTime(1970, 1, 1))
            {
                TimeSpan elapsedTimeSpan = WelriNia.ElapsedTime(godPowerData.createTime);
                TimeSpan totalTimeSpan = new TimeSpan(0, 0, godPowerTemplate.CreateTime);
                TimeSpan remainTimeSpan = totalTimeSpan - elapsedTimeSpan;
                m_RemainTimeProgressBar.Value = (float)(remainTimeSpan.TotalSeconds / totalTimeSpan.TotalSeconds);
                m_RemainTimeText.text = WelriNia.TimeSpanToString(remainTimeSpan);
                // An empty formatted string is replaced by "0S" so the label never goes blank.
                if(String.IsNullOrEmpty(m_RemainTimeText.text))
                {
                    m_RemainTimeText.text = "0S";
                }
                m_RemainTimeProgressBar.gameObject.SetActive(true);
            	m_RemainTimeText.gameObject.SetActive(true);
            }
        }else{
            // With nothing queued, a set upgradeTime shows x1 and a countdown against the
            // template's UpgradeTime, computed the same way as the creation timer.
            if(godPowerData.upgradeTime != new DateTime(1970, 1, 1))
            {
	            m_PrayNumText.text = string.Format("x{0:N0}", 1);
                TimeSpan elapsedTimeSpan = WelriNia.ElapsedTime(godPowerData.upgradeTime);
                TimeSpan totalTimeSpan = new TimeSpan(0, 0, godPowerTemplate.UpgradeTime);
                TimeSpan remainTimeSpan = totalTimeSpan - elapsedTimeSpan;
                m_RemainTimeProgressBar.Value = (float)(remainTimeSpan.TotalSeconds / totalTimeSpan.TotalSeconds);
                m_RemainTimeText.text = WelriNia.TimeSpanToString(remainTimeSpan);
                m_RemainTimeProgressBar.gameObject.SetActive(true);
            	m_RemainTimeText.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Only resets m_GodPowerGUID to -1; the widgets keep whatever they last showed.
    /// </summary>
    public void SetEmpty()
    {
        m_GodPowerGUID = -1;
	}
}
