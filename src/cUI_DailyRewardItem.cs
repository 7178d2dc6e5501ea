/*
 * Shows one day of a daily login reward in a Past, Today or Future style. SetData reads the first
 * gift of a gift box, sets the icon and count, and scales the icon by gift type. Before styling,
 * it stops the flare's tweens and resets its rotation. Each state method first hides every
 * descendant through ItemObjectInit, then turns back on only the parts it needs and applies alpha
 * recursively. Bonus badges depend on two flags set through SetShowBonus, which therefore has to
 * run before SetData for the badge to be correct.
 */
using UnityEngine;

using DG.Tweening;

public class cUI_DailyRewardItem : MonoBehaviour
{
    public tk2dUIItem m_gameObject;
    public tk2dSlicedSprite m_passBG;
    public tk2dSprite m_futureBG;
    public tk2dSprite m_flare;
    public tk2dSprite m_icon;
    public tk2dSprite m_frameLight;
    public tk2dSprite m_frame;
    public TMPro.TextMeshPro m_amountText;
    public tk2dSprite m_GotIcon;
    public tk2dSprite m_bonusSprite;
    public TMPro.TextMeshPro m_bonusPercent;
    public bool m_haveBonus_15_30;
    public bool m_haveBonus_90;

    protected virtual void Awake()
    {

    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Recurses over all descendants but never changes gameObj itself.
    /// </summary>
    void SetAllActive(GameObject gameObj, bool active)
    {
        foreach (Transform child in gameObj.transform)
        {
            child.gameObject.SetActive(active);
            SetAllActive(child.gameObject, active);
        }
    }

    /// <summary>
    /// Only tk2dBaseSprite and tk2dTextMesh are faded, and the root object is skipped. TextMeshPro
    /// texts such as m_bonusPercent are not touched, which is why the state methods set that alpha
    /// by hand.
    /// </summary>
    void SetAllAlpha(GameObject gameObj, float alpha)
    {
        Color color;
        tk2dBaseSprite spr = null;
        tk2dTextMesh tm = null;
        foreach (Transform child in gameObj.transform) {
            spr = child.GetComponent<tk2dBaseSprite>();
            if ((bool)spr)
            {
                color = spr.color;
                color.a = alpha;
                spr.color = color;
            }
            tm = child.GetComponent<tk2dTextMesh>();
            if ((bool)tm)
            {
                color = tm.color;
                color.a = alpha;
                tm.color = color;
            }
            SetAllAlpha(child.gameObject, alpha);
        }
    }

    /// <summary>
    /// Only the first gift in the box is displayed; an empty gift list or a missing template makes
    /// the indexing throw.
    /// </summary>
    public void SetData(DailyRewardType type, int giftID, int state)
    {
        Vector3 localScale;
        S_GiftBox_Tmp giftBoxTmp = GameDataDB.GiftBoxDB.GetData(giftID);
        S_GiftData giftData = giftBoxTmp.Gifts[0];
        SpriteHelper.SetGiftIconSprite(m_icon, null, giftData.Type, giftData.ID, giftBoxTmp.CitizenGUID);

        // Stops any earlier looping flare spin and restores its start angle, so a reused item
        // never keeps spinning after leaving the Today state.
        m_flare.transform.DOKill();
        m_flare.transform.localEulerAngles = new Vector3(0, 0, 180);

        switch (type)
        {
            case DailyRewardType.Past:
                SetItemPast(state);
                break;
            case DailyRewardType.Today:
                SetItemToday();
                break;
            case DailyRewardType.Future:
                SetItemFuture();
                break;
            default:
                break;
        }

        m_amountText.text = string.Format("x{0}", giftData.Count);
        m_amountText.gameObject.SetActive(true);

        // Icon scale depends on the gift type: currencies 1.1, citizens 0.65, gacha tickets 1 or,
        // when tied to a citizen, 0.65, items 1.2. Any other type keeps its current scale.
        localScale = m_icon.transform.localScale;
        switch (giftData.Type)
        {
            case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
            case ENUM_GiftType.ENUM_GiftType_Gold:
            case ENUM_GiftType.ENUM_GiftType_SP:
                localScale.x = 1.1f;
                localScale.y = 1.1f;
                break;
            case ENUM_GiftType.ENUM_GiftType_Citizen:
                localScale.x = 0.65f;
                localScale.y = 0.65f;
                break;
            case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                if (giftBoxTmp.CitizenGUID == -1)
                {
                    localScale.x = 1f;
                    localScale.y = 1f;
                }
                else
                {
                    localScale.x = 0.65f;
                    localScale.y = 0.65f;
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_Item:
                localScale.x = 1.2f;
                localScale.y = 1.2f;
                break;
        }
        m_icon.transform.transform.GetComponent<tk2dSprite>().scale = localScale;
    }

    /// <summary>
    /// Hides all descendants and disables the button; the icon is the only part turned back on for
    /// every state.
    /// </summary>
    void ItemObjectInit()
    {
        SetAllActive(m_gameObject.gameObject, false);
        m_gameObject.enabled = false;
        m_icon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Any nonzero value counts as collected and shows the got icon. Everything is faded to 0.3,
    /// then the past background is raised to 0.4 and the got icon to full opacity.
    /// </summary>
    public void SetItemPast(int isGot)
    {
        ItemObjectInit();

        m_passBG.gameObject.SetActive(true);

        if (isGot == 0)
        {
            m_GotIcon.gameObject.SetActive(false);
        }
        else
        {
            m_GotIcon.gameObject.SetActive(true);
        }

        SetAllAlpha(m_gameObject.gameObject, 0.3f);

        Color tmp = m_passBG.color;
        tmp.a = 0.4f;
        m_passBG.color = tmp;

        tmp = m_GotIcon.color;
        tmp.a = 1f;
        m_GotIcon.color = tmp;

        // One time-card bonus shows 200%; with both flags set the badge shows 400%. A past bonus
        // is greyed with RGB 130 and alpha 0.65.
        if (m_haveBonus_15_30 || m_haveBonus_90)
        {
            tmp = m_bonusPercent.color;
            tmp.a = 0.65f; m_bonusPercent.color = tmp;
            m_bonusSprite.color = WelriNia.ConvertRGBToColor(130, 130, 130, 255);
            m_bonusSprite.gameObject.SetActive(true);
            m_bonusPercent.gameObject.SetActive(true);

            m_bonusPercent.text = "200%";
            if (m_haveBonus_15_30 && m_haveBonus_90)
            {
                m_bonusPercent.text = "400%";
            }
        }
        else
        {
            m_bonusSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only the Today state re-enables the button, so only today's reward can be clicked.
    /// </summary>
    public void SetItemToday()
    {
        ItemObjectInit();
        m_gameObject.enabled = true;
        m_frame.gameObject.SetActive(true);
        m_frameLight.gameObject.SetActive(true);
        m_flare.gameObject.SetActive(true);
        Vector3 targetRotation = new Vector3(0, 0, 360F);
        // Rotate flare
        m_flare.transform.DOLocalRotate(targetRotation, 2f, RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
        ZalleNo.Log(string.Format("Tweener Count:{0}", DG.Tweening.DOTween.PlayingTweens(null).Count));

        SetAllAlpha(m_gameObject.gameObject, 1.0f);

        if (m_haveBonus_15_30 || m_haveBonus_90)
        {
            Color tmp = m_bonusPercent.color; tmp.a = 1; m_bonusPercent.color = tmp;
            m_bonusSprite.color = WelriNia.ConvertRGBToColor(255, 255, 255, 255);
            m_bonusSprite.gameObject.SetActive(true);
            m_bonusPercent.gameObject.SetActive(true);

            m_bonusPercent.text = "200%";
            if (m_haveBonus_15_30 && m_haveBonus_90)
            {
                m_bonusPercent.text = "400%";
            }
        }
        else
        {
            m_bonusSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Future items stay fully opaque, except the future background, which is drawn as a 0.4-alpha
    /// shadow.
    /// </summary>
    public void SetItemFuture()
    {
        ItemObjectInit();
        m_futureBG.gameObject.SetActive(true);

        SetAllAlpha(m_gameObject.gameObject, 1f);

        // shadow
        Color tmp = m_futureBG.color;
        tmp.a = 0.4f;
        m_futureBG.color = tmp;

        if (m_haveBonus_15_30 || m_haveBonus_90)
        {
            tmp = m_bonusPercent.color; tmp.a = 1; m_bonusPercent.color = tmp;
            m_bonusSprite.color = WelriNia.ConvertRGBToColor(255, 255, 255, 255);
            m_bonusSprite.gameObject.SetActive(true);
            m_bonusPercent.gameObject.SetActive(true);

            m_bonusPercent.text = "200%";
            if (m_haveBonus_15_30 && m_haveBonus_90)
            {
                m_bonusPercent.text = "400%";
            }
        }
        else
        {
            m_bonusSprite.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// The 15-day and 30-day cards share one flag and the 90-day card has its own; other service
    /// types are ignored.
    /// </summary>
    public void SetShowBonus(ENUM_ItemMallServiceType type, bool ifShow)
    {
        switch (type)
        {
            case ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_15:
            case ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_30:
                m_haveBonus_15_30 = ifShow;
                break;
            case ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_90:
                m_haveBonus_90 = ifShow;
                break;
        }
    }

    /// <summary>
    /// Changes only the badge sprite's visibility and tint and the percent text's alpha. The
    /// percent text's visibility and value are left unchanged.
    /// </summary>
    public void ShowBonus(bool ifShow, bool isGot)
    {
        m_bonusSprite.gameObject.SetActive(ifShow);
        if (ifShow)
        {
            Color tmp = m_bonusPercent.color;
            if (isGot)
            {
                tmp.a = 0.65f;
                m_bonusSprite.color = WelriNia.ConvertRGBToColor(130, 130, 130, 255);
            }
            else
            {
                tmp.a = 1.0f;
                m_bonusSprite.color = WelriNia.ConvertRGBToColor(255, 255, 255, 255);
            }

            m_bonusPercent.color = tmp;

        }

    }

}
