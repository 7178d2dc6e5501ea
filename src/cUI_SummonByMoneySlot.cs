/*
 * Drives one gacha slot priced in currency. Init binds child objects by fixed hierarchy paths and
 * prepares a paused flare tween; SetData then fills prices, a discount badge, disabled and
 * triangle overlays, a daily-reset countdown and a "new" marker from an item-mall template and the
 * player's role data. Init must run before SetData, because SetData uses the bound references and
 * restarts or pauses the tween by the id that Init stores. The slot can be filled again with new
 * data: SetData first hides the discount and price pieces and then re-enables only those the
 * current entry needs.
 */
using System;
using UnityEngine;
using TMPro;
using Holoville.HOTween;

public class cUI_SummonByMoneySlot : cUI_SummonBaseSlot
{
    /// <summary>
    /// HOTween id of the flare rotation, built in Init from the base object's name and the flare
    /// sprite's name. SetData pauses and restarts the tween through this id.
    /// </summary>
    public string m_RotateAniName;
    /// <summary>
    /// Flare rotation captured before any tween runs, used to build the tween's target rotation.
    /// </summary>
    private Quaternion m_FlareOriLocalRotation;

    public tk2dSlicedSprite m_BaseSprite_Disable;
    public tk2dSprite m_FlareSprite;

    public GameObject m_PercentContent;
    public TextMeshPro m_PercentText;

    public GameObject m_MoneyIconTop;
    public TextMeshPro m_MoneyTopText;

    public TextMeshPro m_NormalMoneyText;

    public GameObject m_DiscountsContent;
    public TextMeshPro m_OriMoneyText;
    public TextMeshPro m_DiscountsMoneyText;

	public tk2dUIItem m_UpgradeButton;
	public TextMesh m_UpgradeText;
    public TextMeshPro m_UpgradeMoneyText;
    public tk2dSlicedSprite m_UpgradeSprite_Disable;
    public tk2dSlicedSprite m_TriangleSprite;

    public GameObject m_LvUpEffect;

    public tk2dSprite m_NewSprite;

    //倒數計時文字
    public TextMesh m_CountdownText;

    public cUI_SummonByMoneySlot() { }

    public virtual void Init(GameObject GameObjectParent, int index)
    {
        base.Init(GameObjectParent);

        m_BaseSprite_Disable = GameObjectParent.transform.Find("ButtonGraphic/ButtonGraphic_Disable").GetComponent<tk2dSlicedSprite>();
        m_FlareSprite = GameObjectParent.transform.Find("ButtonGraphic/IconSprite/FlareSprite").GetComponent<tk2dSprite>();
        m_FlareOriLocalRotation = m_FlareSprite.transform.localRotation;
        m_PercentContent = GameObjectParent.transform.Find("ButtonGraphic/IconSprite/PercentContent").gameObject;
        m_PercentText = m_PercentContent.transform.Find("PercentText").GetComponent<TextMeshPro>();

        m_MoneyIconTop = GameObjectParent.transform.Find("ButtonGraphic/NameContent/MoneyIconTop").gameObject;
        m_MoneyTopText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/MoneyIconTop/MoneyTopText").GetComponent<TextMeshPro>();

        m_NormalMoneyText = GameObjectParent.transform.Find("ButtonGraphic/MoneyIcon/NormalMoneyText").GetComponent<TextMeshPro>();

        m_DiscountsContent = GameObjectParent.transform.Find("ButtonGraphic/MoneyIcon/DiscountsContent").gameObject;
        m_OriMoneyText = m_DiscountsContent.transform.Find("OriMoneyText").GetComponent<TextMeshPro>();
        m_DiscountsMoneyText = m_DiscountsContent.transform.Find("DiscountsMoneyText").GetComponent<TextMeshPro>();

        m_UpgradeButton = GameObjectParent.transform.Find("ButtonGraphic/UpgradeButton").GetComponent<tk2dUIItem>();
		m_UpgradeText = m_UpgradeButton.transform.Find("ButtonGraphic/Text").GetComponent<TextMesh>();
        // The button label is set once from the string table and not changed by SetData.
        m_UpgradeText.text = GameDataDB.StrID(3109);
        m_UpgradeMoneyText = m_UpgradeButton.transform.Find("ButtonGraphic/MoneyIcon/MoneyText").GetComponent<TextMeshPro>();
        m_UpgradeSprite_Disable = m_UpgradeButton.transform.Find("ButtonGraphic_Disable").GetComponent<tk2dSlicedSprite>();
        m_UpgradeSprite_Disable.gameObject.SetActive(false);

        // These children are optional. When they are absent, m_NewSprite and m_CountdownText stay
        // null, and the null checks in SetData skip them.
        if (GameObjectParent.transform.Find("ButtonGraphic/NameContent/NewSprite") != null)
            m_NewSprite = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NewSprite").GetComponent<tk2dSprite>();
        if (GameObjectParent.transform.Find("ButtonGraphic/CountDownText") != null)
            m_CountdownText = GameObjectParent.transform.Find("ButtonGraphic/CountDownText").GetComponent<TextMesh>();

        m_TriangleSprite = GameObjectParent.transform.Find("ButtonGraphic/SelectedFrame/TriangleSprite").GetComponent<tk2dSlicedSprite>();
        Transform lvUpEffect = GameObjectParent.transform.Find("Ui_SummonEffect_SoulLvup");
        if (lvUpEffect != null)
            m_LvUpEffect = lvUpEffect.gameObject;

        // Appending the index gives repeated selected slots different base names, so each one gets
        // its own m_RotateAniName and pausing one flare does not pause the others.
        if (GameObjectParent.name == "ItemSlotButton_Normal_Select")
            m_Base.name += index;
        m_RotateAniName = string.Format("{0}+{1}", m_Base.name, m_FlareSprite.name);
        // The target rotation adds 180 to the stored z component. RotateToYoyo sets up the
        // ping-pong tween under m_RotateAniName, and it is paused right away so it only plays when
        // SetData finds a discount.
        Quaternion q = new Quaternion(m_FlareOriLocalRotation.x, m_FlareOriLocalRotation.y, m_FlareOriLocalRotation.z + 180, m_FlareOriLocalRotation.w);
        SpriteHelper.RotateToYoyo(m_FlareSprite.transform, q, 1, 0, m_RotateAniName);
        HOTween.Pause(m_RotateAniName);

    }

    public override void SetData(S_ItemMall_Tmp sData)
    {
        if (sData == null)
            return;

        base.SetData(sData);

        S_Gacha_Tmp pTmpGacha = GameDataDB.GachaDB.GetData(sData.GUID);
        if (pTmpGacha == null)
        {
            Debug.Log("找不到轉蛋的樣板資料，GUID: " + sData.GUID);
            return;
        }

        // Every discount and price element is hidden first, so a slot filled again does not keep
        // the badge or the text from its previous entry.
        m_FlareSprite.gameObject.SetActive(false);
        m_PercentContent.SetActive(false);
        m_DiscountsContent.SetActive(false);
        m_NormalMoneyText.gameObject.SetActive(false);

        int nDiscountsPrice = sData.DiscountPrice; 
        HOTween.Pause(m_RotateAniName);
        // A DiscountPrice of -1 marks a non-discounted entry. Any other value turns on the
        // spinning flare, the percent badge and the original price beside the discounted price.
        if (nDiscountsPrice != -1)
        {
            HOTween.Restart(m_RotateAniName);
            m_FlareSprite.gameObject.SetActive(true);
            m_PercentContent.SetActive(true);
            m_DiscountsContent.SetActive(true);
            // The badge shows 100 minus Discount. For example, a Discount of 80 shows "20%". N0
            // adds thousand separators and drops decimals.
            m_PercentText.text = string.Format("{0:N0}%", 100 - sData.Discount);
            m_OriMoneyText.text = string.Format("{0:N0}", sData.Price);
            m_MoneyTopText.text = m_DiscountsMoneyText.text = string.Format("{0:N0}", nDiscountsPrice);
        }
		else
		{
            m_NormalMoneyText.gameObject.SetActive(true);
            // Zero or negative prices show a fixed string-table text instead of a number, both in
            // the top label and in the normal price label.
            if (sData.Price <= 0)
                m_MoneyTopText.text = m_NormalMoneyText.text = GameDataDB.StrID(183);
            else
                m_MoneyTopText.text = m_NormalMoneyText.text = string.Format("{0:N0}", sData.Price);
		}

        m_UpgradeButton.gameObject.SetActive(false);

        int nGachaLv_IM = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_IM;
		int nGachaLv_SP = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_SP;
		int nLvNeedKeepPush = (sData.GetGUID() % 10) + 1;

        string sIconResID = sData.IconResID;
        // The icon loads through the texture manager, which calls SetTexture when the texture is
        // ready.
        Project2App.instance.m_TextureManager.DoPreLoadTexture(sIconResID, SetTexture);

        // Defaults before the per-currency checks: not disabled, triangle shown and countdown
        // hidden. The switch below only turns these on or off.
        m_BaseSprite_Disable.gameObject.SetActive(false);
        m_TriangleSprite.gameObject.SetActive(true);
        if (m_CountdownText != null)
            m_CountdownText.gameObject.SetActive(false);

        switch (sData.MoneyType)
        {
            case ENUM_MoneyType.ENUM_MoneyType_SP:
                {
                    // The two SP checks are independent. Either a gacha level below the
                    // GUID-derived threshold or a ChooseSummonLV different from the level chosen
                    // in GUISummon disables the slot and hides the triangle.
                    if (nGachaLv_SP < nLvNeedKeepPush)
                    {
                        m_BaseSprite_Disable.gameObject.SetActive(true);
                        m_TriangleSprite.gameObject.SetActive(false);
                    }
                    
                    if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.ChooseSummonLV != Singleton<GUISummon>.instance.m_NowChooseSummonLV)
                    {
                        m_BaseSprite_Disable.gameObject.SetActive(true);
                        m_TriangleSprite.gameObject.SetActive(false);
                    }
                        
                }
            break;

            case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
                {                    
                    // The level lock applies only when MaxBuyCount is -1. Otherwise the slot is
                    // disabled when its GUID equals 220 plus the role's newbie free progress, and
                    // a countdown is shown.
                    if (nGachaLv_IM < nLvNeedKeepPush && sData.MaxBuyCount == -1)
                    {
                        m_BaseSprite_Disable.gameObject.SetActive(true);                       
                    }
                    else if (sData.GetGUID() == 220 + Project2App.instance.roleSystem.GetRoleData().tempRoleData.gachaNewbieFreeProgress)
                    {
                        m_BaseSprite_Disable.gameObject.SetActive(true);

                        // Both times are based on UTC shifted by the app's correction offset. The
                        // refresh time is the current day truncated to midnight plus the daily
                        // reset hour.
                        DateTime utcTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
                        DateTime refreshTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
                        refreshTime = refreshTime.Date;
                        refreshTime = refreshTime.AddHours(Project2App.instance.m_GameSysDailyResetHour);

                        TimeSpan ts = TimeSpan.Zero;
                        // If the reset hour has already passed today, the next reset is tomorrow.
                        // For example, with a reset hour of 5 and a current time of 07:30, the
                        // refresh moves to 05:00 the next day and ts is 21h30m.
                        if (utcTime > refreshTime)
                            refreshTime = refreshTime.AddDays(1);
                        ts = refreshTime - utcTime;

                        string str = string.Format("{0} {1}", GameDataDB.StrID(3124), WelriNia.TimeSpanToMixMinuteString(ts));

                        m_CountdownText.text = str;
                        m_CountdownText.gameObject.SetActive(true);
                    }

                    // ItemMallPoint entries always hide the triangle here. The selected-slot
                    // subclass shows it again after this method returns.
                    m_TriangleSprite.gameObject.SetActive(false);
                }
            break;

        }

        // The "new" marker is set on or off on every call, so a reused slot never keeps a stale
        // marker.
        if (m_NewSprite != null)
		{
            if (WelriNia.CheckIfIsNewGacha(sData.GetGUID()))
            {
                m_NewSprite.gameObject.SetActive(true);
            }
            else
            {
                m_NewSprite.gameObject.SetActive(false);
            }
		}

    }

    public override void SetEmpty()
    {
        base.SetEmpty();
        
    }

    /// <summary>
    /// Swaps the name label for the top price row. Exactly one of the two is visible after the
    /// call.
    /// </summary>
    public void ShowMoneyTop(bool show)
    {
        m_MoneyIconTop.gameObject.SetActive(show);
        m_NameText.gameObject.SetActive(!show);
    }
}
