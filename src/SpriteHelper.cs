/*
 * Sprite utilities for tk2d objects: a component that fades all of an object's sprites in or out
 * with HOTween, plus static helpers that find sprite collections and animation libraries from
 * resource names, set gift and portrait icons, size the UI camera area and start looping transform
 * tweens. The component is attached or reused through Init. Awake caches every sprite under the
 * object, and the fade calls then share m_FadeTweener, so each new fade kills the tweens of the
 * one before. A fade-out ends by deactivating the object, and the fade-in-then-out path schedules
 * FadeOutAll by name with Invoke, which the fade-in calls cancel again. The static helpers build
 * resource names from parts of a sprite name, split at '_' or at the text "lv", and load them
 * through tk2dSystem or PrefabManager; when a load or lookup fails they log and return null, or
 * return early.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using Robot;

/// <summary>
/// 精靈助手.
/// </summary>
public class SpriteHelper : MonoBehaviour
{
    /// <summary>
    /// 取得SpriteHelper.
    /// </summary>
    /// <param name="gameObj">Game object.</param>
    /// <returns>SpriteHelper</returns>
    public static SpriteHelper Init(GameObject gameObj)
    {
        // Reuses a SpriteHelper already on the object, so repeated calls never stack components
        // and every caller gets the same fade state.
        SpriteHelper helper = gameObj.GetComponent<SpriteHelper>();

        if (helper == null)
        {
            helper = gameObj.AddComponent<SpriteHelper>();
        }

        return helper;
    }

    private tk2dBaseSprite m_BaseSprite = null;
    /// <summary>
    /// Every tk2dBaseSprite on this object and its descendants, filled only in Awake, so sprites
    /// added later are not faded; all three fade methods iterate this list.
    /// </summary>
    private List<tk2dBaseSprite> m_BaseSpriteList = new List<tk2dBaseSprite>();
    /// <summary>
    /// Tweens started by the latest fade call; each fade kills and clears them before starting its
    /// own, so an earlier fade does not keep running alongside the new one.
    /// </summary>
    public List<global::Holoville.HOTween.Tweener> m_FadeTweener = new List<global::Holoville.HOTween.Tweener>();
    /// <summary>
    /// Static, so shared by every instance: the fade-out length in seconds used by the
    /// parameterless FadeOutAll, which the delayed fade after FadeInAllThenFadeOut also reaches.
    /// </summary>
    public static float m_FadeOutTime = 1.0f;
    public static float m_FadeInTime = 0.3f;
    /// <summary>
    /// Seconds between the end of the fade-in in FadeInAllThenFadeOut and the start of its
    /// fade-out; it travels as the completion callback's parameter.
    /// </summary>
    public static float m_FadeOutWaitTime = 0.5f;

    //需要特別處理的建築物，沒有對應的動畫檔
    public static readonly ReadOnlyCollection<string> m_NoAnimateBuilding = new ReadOnlyCollection<string>(new List<string>
	{
        "BeverageStores", "Blacksmith", "BookShop", "Bunkers", "Castle", "Colosseum",
        "FastFood", "Hospital", "Guild", "OperaHouse", "Restaurant", "ShoeStore",
		"TrainingRoom", "BuildRoad", "MapExpansion", "RoadExpansion"
	});

    /// <summary>
    /// GetComponentsInChildren with true includes inactive descendants and the object's own
    /// transform, so the list also holds the root sprite and sprites hidden right now; the fades
    /// filter by active state at call time instead.
    /// </summary>
    void Awake()
    {
        m_BaseSprite = gameObject.transform.GetComponent<tk2dBaseSprite>();

        //抓出子物件帶有BaseSprite的
        foreach (Transform childTransform in gameObject.transform.GetComponentsInChildren<Transform>(true))
        {
            if (childTransform.GetComponent<tk2dBaseSprite>() != null)
            {
                m_BaseSpriteList.Add(childTransform.GetComponent<tk2dBaseSprite>());
            }
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Activating an object whose Awake has not run yet runs it at this point, so FadeInAll on a
    /// helper that was never active still fills its sprite list before looping over it.
    /// </summary>
    void Open()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Called from each fade-out tween's completion, so the first sprite to finish deactivates the
    /// whole object and later completions repeat the same SetActive(false).
    /// </summary>
    void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 以預設的時間全部淡出
    /// </summary>
    public void FadeOutAll()
    {
        // This parameterless overload is what Invoke("FadeOutAll") in
        // OnCompleteTweenEventFadeOutAll runs; it fades over the shared m_FadeOutTime.
        FadeOutAll(m_FadeOutTime);
    }

    /// <summary>
    /// 全部淡入
    /// </summary>
    /// <param name="time">Time.</param>
    public void FadeInAll(float time)
    {
        //如果開啟狀態是關閉的，先打開再淡入(會流暢點)
        if (!gameObject.activeInHierarchy) Open();

        // Drops a fade-out still scheduled by FadeInAllThenFadeOut, so an object just faded back
        // in is not hidden again by that earlier timer.
        CancelInvoke("FadeOutAll");

        //如果已經有殺室正在執行的Tween，將前一次執行的殺掉
        if (m_FadeTweener.Count > 0)
        {
            foreach (Tweener theTweener in m_FadeTweener)
            {
                HOTween.Kill(theTweener);
            }

            // After clearing, the list holds only the tweens this call is about to start.
            m_FadeTweener.Clear();
        }

        foreach (tk2dBaseSprite theSprite in m_BaseSpriteList)
        {
            // A sprite that is inactive in the hierarchy gets no tween and keeps its current
            // colour, so if it is shown later it can still be transparent from an earlier
            // fade-out.
            if (!theSprite.gameObject.activeInHierarchy)
                continue;

            // The target is opaque white, so any tint on the sprite is replaced along with raising
            // its alpha.
            m_FadeTweener.Add(HOTween.To(theSprite, time, new TweenParms()
                .Prop("color", new Color(1f, 1f, 1f, 1f))
                .OnComplete(OnCompleteFadeInAll)
            ));
        }
    }

    /// <summary>
    /// 全部淡出
    /// </summary>
    /// <param name="time">Time.</param>
    public void FadeOutAll(float time)
    {
        //如果已經有殺室正在執行的Tween，將前一次執行的殺掉
        if (m_FadeTweener.Count > 0)
        {
            foreach (Tweener theTweener in m_FadeTweener)
            {
                HOTween.Kill(theTweener);
            }

            m_FadeTweener.Clear();
        }

        // No Open call here: if the helper object itself is inactive, no child is active in the
        // hierarchy, so nothing is tweened and OnCompleteFadeOutAll never runs.
        foreach (tk2dBaseSprite theSprite in m_BaseSpriteList)
        {
            if (!theSprite.gameObject.activeInHierarchy)
                continue;

            // Each sprite fades to transparent white and its tween calls OnCompleteFadeOutAll;
            // with time 1 and three sprites, the object is deactivated when the first of them
            // finishes, about one second after the call.
            m_FadeTweener.Add(HOTween.To(theSprite, time, new TweenParms()
                .Prop("color", new Color(1f, 1f, 1f, 0f))
                .OnComplete(OnCompleteFadeOutAll)
            ));
        }
    }

    /// <summary>
    /// 淡入然後再淡出
    /// </summary>
    /// <param name="time">Time.</param>
    public void FadeInAllThenFadeOut(float time)
    {
        //如果開啟狀態是關閉的，先打開再淡入(會流暢點)
        if (!gameObject.activeInHierarchy) Open();

        // Removes a fade-out scheduled by an earlier call, so only the timer set by this call's
        // completions can fire.
        CancelInvoke("FadeOutAll");

        //如果已經有殺室正在執行的Tween，將前一次執行的殺掉
        if (m_FadeTweener.Count > 0)
        {
            foreach (Tweener theTweener in m_FadeTweener)
            {
                HOTween.Kill(theTweener);
            }

            m_FadeTweener.Clear();
        }

        foreach (tk2dBaseSprite theSprite in m_BaseSpriteList)
        {
            // Unlike FadeInAll this checks activeSelf, so a sprite that is active itself but sits
            // under an inactive parent still gets a tween.
            if (!theSprite.gameObject.activeSelf)
                continue;

            // Every sprite's completion reschedules the delayed FadeOutAll, so the last sprite to
            // finish sets the timer. With time 0.3 and the default wait of 0.5, the fade-out
            // starts 0.8 s after the call and, with the default m_FadeOutTime of 1, the object
            // closes at about 1.8 s.
            m_FadeTweener.Add(HOTween.To(theSprite, time, new TweenParms()
                .Prop("color", new Color(1f, 1f, 1f, 1f))
                .OnComplete(new TweenDelegate.TweenCallbackWParms(OnCompleteTweenEventFadeOutAll), m_FadeOutWaitTime)
            ));
        }
    }

    /// <summary>
    /// 當淡入時做的事
    /// </summary>
    public void OnCompleteFadeInAll()
    {
    }

    /// <summary>
    /// 當淡出時做的事
    /// </summary>
    public void OnCompleteFadeOutAll()
    {
        Close();
    }

    //淡出事件
    void OnCompleteTweenEventFadeOutAll(TweenEvent e)
    {
        // The wait time given to OnComplete arrives as the first element of e.parms, a boxed
        // float; when parms is null nothing is scheduled.
        if (e.parms != null)
        {
            // Cancelling first keeps at most one pending fade-out, however many sprite tweens
            // complete.
            if(IsInvoking("FadeOutAll"))
            {
                CancelInvoke("FadeOutAll");
            }
            Invoke("FadeOutAll", (float)((object[])(e.parms))[0]);
        }
    }

    /// <summary>
    /// 取得貨幣類型的Sprite
    /// </summary>
    /// <param name="emType">ENUM_MoneyType.</param>
    public static string GetMoneySpritIdByType(ENUM_MoneyType emType)
    {
        string _strSpriteID = "";

        switch (emType)
        {
            case ENUM_MoneyType.ENUM_MoneyType_Gold:
                _strSpriteID = "Icon_Gold_new";
                break;
            case ENUM_MoneyType.ENUM_MoneyType_SP:
                _strSpriteID = "Icon_SP_new";
                break;
            case ENUM_MoneyType.ENUM_MoneyType_Coupon:
                _strSpriteID = "Icon_Ticket_new";
                break;
            case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
                _strSpriteID = "Icon_ItemMallPoint_new";
                break;
            // Cash leaves the ID empty, as does any type not listed, so callers get an empty
            // string.
            case ENUM_MoneyType.ENUM_MoneyType_Cash:
                break;
        }

        return _strSpriteID;
    }

    /// <summary>
    /// 設定市民全身照圖片
    /// </summary>
    /// <param name="tk2dSprite">Tk2d sprite.</param>
    /// <param name="spriteName">Sprite name.</param>
    public static void SetCitizenWholeSprite(tk2dBaseSprite tk2dSprite, string spriteName)
    {
        if (tk2dSprite == null || spriteName == null)
            return;

        // The collection comes from the name's text before the first '_', lowercased; for example
        // "X1_Y" loads "Portraitx1Collection". A name with no '_' yields null, and the sprite is
        // left unchanged.
        tk2dSpriteCollectionData theCollectionData = GetCitizenCollectionDataBySpriteName(spriteName);

        if (theCollectionData == null)
            return;

        // Checked before SetSprite, so a missing name is only logged and the sprite keeps its
        // current image.
        if (theCollectionData.GetSpriteIdByName(spriteName, -1) == -1)
        {
            Debug.LogWarning("在" + theCollectionData.spriteCollectionName + "中找不到" + spriteName);
            return;
        }

        tk2dSprite.SetSprite(theCollectionData, spriteName);
    }

    //依據市民星等設定正確的半身照
    public static void SetCitizenWholeSprite(tk2dBaseSprite tk2dSprite, string spriteName, int starLv)
    {
        if (tk2dSprite == null || spriteName == null)
            return;

        // Only the upper end is clamped: levels of 6 or more are treated as 5.
        if (starLv >= 6)
        {
            starLv = 5;
        }

        // The name needs at least one '_', since the second segment is used below; any segments
        // after the second are dropped from the rebuilt name.
        string[] spiteName = spriteName.Split('_');

        spiteName[0] = spiteName[0].Remove(spiteName[0].Length - 1); //原本圖片名稱的ID位數須比新增的多一位，固先移除最右一位

        // Example: "1203_A" at level 3 trims to "120", which starts with '1', so the digit 2 is
        // appended and the result is "1202_A"; "5203_A" at any level trims to "520" and takes the
        // digit 0, giving "5200_A".
        if (spiteName[0][0] == '5') //原本名稱為ID為星等數的情況
        {
            starLv = 0;
        }
        else
            starLv = starLv - 1;

        spiteName[0] = spiteName[0] + starLv.ToString();

        string newSpriteName = spiteName[0] + "_" + spiteName[1];

        // The lookup uses the rebuilt name, so the collection follows its new first segment;
        // "1202_A" loads "Portrait1202Collection".
        tk2dSpriteCollectionData theCollectionData = GetCitizenCollectionDataBySpriteName(newSpriteName);

        if (theCollectionData == null)
            return;

        if (theCollectionData.GetSpriteIdByName(newSpriteName, -1) == -1)
        {
            // Unlike the two-argument overload, a missing sprite is logged here as an error, not a
            // warning.
            Debug.LogError("在" + theCollectionData.spriteCollectionName + "中找不到" + newSpriteName);
            return;
        }

        tk2dSprite.SetSprite(theCollectionData, newSpriteName);
    }


    //依據市民星等回傳圖片名稱
    public static string GetCitizenWholeSpriteName(string spriteName, int starLv)
    {
        // Returns "" for null. Otherwise it applies the same rename as the star-level
        // SetCitizenWholeSprite and adds a "C_" prefix, so "1203_A" at level 3 gives "C_1202_A";
        // the same '_' requirement applies.
        if (spriteName == null)
            return "";

        if (starLv >= 6)
        {
            starLv = 5;
        }

        string[] spiteName = spriteName.Split('_');

        spiteName[0] = spiteName[0].Remove(spiteName[0].Length-1); //原本圖片名稱的ID位數須比新增的多一位，固先移除最右一位

        if (spiteName[0][0] == '5') //原本名稱為ID為星等數的情況
        {
            starLv = 0;
        }
        else
            starLv = starLv - 1;

        spiteName[0] = spiteName[0]+starLv.ToString();

        return "C_"+spiteName[0]+ "_" + spiteName[1];
    }

    /// <summary>
    /// 取得市民全身圖片CollectionData
    /// </summary>
    /// <param name="spriteName">Sprite name.</param>
    public static tk2dSpriteCollectionData GetCitizenCollectionDataBySpriteName(string spriteName)
    {
        if (spriteName == null)
            return null;

        string theSpriteName = spriteName.ToLower();
        // Only the text before the first '_' is used, after ToLower, so "Ab_Cd" and "ab_Xy" load
        // the same "PortraitabCollection".
        int theLength = theSpriteName.IndexOf("_");

        // A name with no '_' has no prefix to use and returns null without logging.
        if (theLength < 0)
            return null;

        string theMiddleName = theSpriteName.Substring(0, theLength);
        string theResourcesCollectionDataName = "Portrait" + theMiddleName + "Collection";
        tk2dSpriteCollectionData theResourcesCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(theResourcesCollectionDataName);

        if (theResourcesCollectionData == null)
        {
            Debug.LogWarning("Resources tk2dSpriteCollectionData can't find! , CollectionName: " + theResourcesCollectionDataName);
            return null;
        }

        return theResourcesCollectionData;
    }

    public static tk2dSpriteCollectionData GetCitizenCollectionDataBySpriteName(int GUID)
    {
        // The name is built straight from the number, so 42 gives "Portrait42Collection"; there is
        // no lowercasing or splitting as in the string overload.
        string theResourcesCollectionDataName = "Portrait"+GUID+"Collection";
        tk2dSpriteCollectionData theResourcesCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(theResourcesCollectionDataName);

        if (theResourcesCollectionData == null)
        {
            Debug.LogWarning("Resources tk2dSpriteCollectionData can't find! , CollectionName: " + theResourcesCollectionDataName);
            return null;
        }

        return theResourcesCollectionData;
    }

    /// <summary>
    /// 設定禮物圖示，回傳gift的starLv
    /// </summary>
    /// <returns>The gift icon sprite.</returns>
    /// <param name="iconSprite">Icon sprite.</param>
    /// <param name="giftType">Gift type.</param>
    /// <param name="giftID">Gift ID.</param>
    /// <param name="gachaCitizenGUID">Gacha citizen GUI.</param>
    public static int SetGiftIconSprite(tk2dBaseSprite iconSprite, tk2dBaseSprite starSprite, ENUM_GiftType giftType, int giftID, int gachaCitizenGUID)
    {
        tk2dSpriteCollectionData theSpriteCollectionData;
        // Stays 0 unless a citizen portrait is shown, so callers get 0 for currency, item-mall and
        // chip gifts and the citizen's StarLV otherwise.
        int gachaCitizenStar = 0;

        // The star is hidden first and only the portrait branches show it again, so a reused icon
        // slot does not keep a star from an earlier gift; starSprite may be null, but iconSprite
        // is used without a check.
        if(starSprite)
            starSprite.gameObject.SetActive(false);

        switch (giftType)
        {
            // The three currency gifts share the common icon collection at scale 1 and take their
            // sprite name from GetMoneySpritIdByType.
            case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                theSpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");
                iconSprite.SetSprite(theSpriteCollectionData, SpriteHelper.GetMoneySpritIdByType(ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint));
                iconSprite.transform.localScale = new Vector3(1f, 1f, 1f);
                break;

            case ENUM_GiftType.ENUM_GiftType_Gold:
                theSpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");
                iconSprite.SetSprite(theSpriteCollectionData, SpriteHelper.GetMoneySpritIdByType(ENUM_MoneyType.ENUM_MoneyType_Gold));
                iconSprite.transform.localScale = new Vector3(1f, 1f, 1f);
                break;

            case ENUM_GiftType.ENUM_GiftType_SP:
                theSpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");
                iconSprite.SetSprite(theSpriteCollectionData, SpriteHelper.GetMoneySpritIdByType(ENUM_MoneyType.ENUM_MoneyType_SP));
                iconSprite.transform.localScale = new Vector3(1f, 1f, 1f);
                break;

            case ENUM_GiftType.ENUM_GiftType_GachaTicket:

                // A gachaCitizenGUID of -1 means the icon comes from the item-mall entry for
                // giftID; any other value shows that citizen's portrait instead.
                if (gachaCitizenGUID == -1)
                {
                    S_ItemMall_Tmp TempItemMall = GameDataDB.ItemMallDB.GetData(giftID);
                    // Only the exact ID "Icon_Ticket_new" uses the common collection at scale 1;
                    // every other ID loads from the item-mall collection and is drawn at 1.2.
                    if (TempItemMall.IconResID == "Icon_Ticket_new")
                    {
                        theSpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");
                        iconSprite.transform.localScale = new Vector3(1f, 1f, 1f);
                    }
                    else
                    {
                        theSpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("ItemMallUIIconCollection");
                        iconSprite.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
                    }

                    // Replace removes every "I_" in the ID, not just a leading one, before the
                    // result is used as the sprite name.
                    string IconResID = TempItemMall.IconResID.Replace("I_", "");
                    iconSprite.SetSprite(theSpriteCollectionData, IconResID);
                }
                else
                {
                    S_Citizen_Tmp TempCitizen = GameDataDB.CitizenDB.GetData(gachaCitizenGUID);
                    theSpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("PortraitCollection");
                    iconSprite.SetSprite(theSpriteCollectionData, TempCitizen.ResID);
                    // Portraits are drawn at 0.65, and the star icon is named after the level, so
                    // StarLV 4 uses "Icon_Star4" from the star sprite's current collection; only
                    // this ticket branch also sets the star's scale to 1.1.
                    iconSprite.transform.localScale = new Vector3(0.65f, 0.65f, 1f);

                    string starIconName = "Icon_Star" + TempCitizen.StarLV;
                    gachaCitizenStar = TempCitizen.StarLV;

                    if (starSprite)
                    {
                        starSprite.SetSprite(starIconName);
                        starSprite.gameObject.SetActive(true);
                        starSprite.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
                    }

                }

                break;

            case ENUM_GiftType.ENUM_GiftType_Item:

                // Splits on -1 as the ticket case does, but item icons always come from the common
                // collection at scale 1, and the star keeps whatever scale it already had.
                if (gachaCitizenGUID == -1)
                {
                    S_ItemMall_Tmp TempItemMall = GameDataDB.ItemMallDB.GetData(giftID);
                    theSpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");
                    string IconResID = TempItemMall.IconResID.Replace("I_", "");
                    iconSprite.SetSprite(theSpriteCollectionData, IconResID);
                    iconSprite.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                else
                {
                    S_Citizen_Tmp TempCitizen = GameDataDB.CitizenDB.GetData(gachaCitizenGUID);
                    theSpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("PortraitCollection");
                    iconSprite.SetSprite(theSpriteCollectionData, TempCitizen.ResID);
                    iconSprite.transform.localScale = new Vector3(0.65f, 0.65f, 1f);

                    string starIconName = "Icon_Star" + TempCitizen.StarLV;
                    gachaCitizenStar = TempCitizen.StarLV;

                    if (starSprite)
                    {
                        starSprite.SetSprite(starIconName);
                        starSprite.gameObject.SetActive(true);
                    }
                }
                break;

            case ENUM_GiftType.ENUM_GiftType_Citizen:
                {
                    // Citizen gifts ignore giftID and always find the portrait through
                    // gachaCitizenGUID.
                    S_Citizen_Tmp TempCitizen = GameDataDB.CitizenDB.GetData(gachaCitizenGUID);
                    theSpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("PortraitCollection");
                    iconSprite.SetSprite(theSpriteCollectionData, TempCitizen.ResID);
                    iconSprite.transform.localScale = new Vector3(0.65f, 0.65f, 1f);

                    string starIconName = "Icon_Star" + TempCitizen.StarLV;
                    gachaCitizenStar = TempCitizen.StarLV;

                    if (starSprite)
                    {
                        starSprite.SetSprite(starIconName);
                        starSprite.gameObject.SetActive(true);
                    }

                    break;
                }
            case ENUM_GiftType.ENUM_GiftType_EP_STR:
            case ENUM_GiftType.ENUM_GiftType_EP_AGI:
            case ENUM_GiftType.ENUM_GiftType_EP_INT:
            case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                {
                    theSpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");
                    // The chip number is the enum's integer value minus 7, so a value of 9 gives
                    // "Icon_StarChip2"; all four types share the common collection at 0.85.
                    string iconName = string.Format("Icon_StarChip{0}", (int)giftType - 7);
                    iconSprite.SetSprite(theSpriteCollectionData, iconName);
                    iconSprite.transform.localScale = new Vector3(0.85f, 0.85f, 1f);
                    break;
                }
        }

        // Gift types the switch does not handle leave the icon untouched and return 0, with the
        // star hidden.
        return gachaCitizenStar;
    }

    /// <summary>
    /// 設定建築物圖片
    /// </summary>
    /// <param name="tk2dSprite">Tk2d sprite.</param>
    /// <param name="unitTemplete">Unit template.</param>
    public static void SetBuildingSprite(tk2dBaseSprite tk2dSprite, S_Unit_Tmp unitTemplete)
    {
        if (tk2dSprite == null || unitTemplete == null)
            return;

        tk2dSpriteCollectionData theCollectionData = null;

        // Decorations share one "Decoration" collection, traps load "<UnitResID>Collection"
        // directly, and every other type goes through the naming rules of
        // GetBuildingCollectionDataBySpriteName.
        if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            theCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("Decoration");
        }
        else if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Trap)
        {
            theCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(unitTemplete.UnitResID + "Collection");
        }
        else
        {
            theCollectionData = GetBuildingCollectionDataBySpriteName(unitTemplete.UnitResID);
        }
        

        if (theCollectionData == null)
            return;

        // The bare UnitResID is used as-is when the collection has it; non-trap units only get a
        // suffix when that exact name is missing.
        string theSpriteName = unitTemplete.UnitResID;

        if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Trap)
        {
            // Trap sprites always take the "_Idle" suffix and skip the lookup and fallbacks below.
            theSpriteName += "_Idle";
        }
        else if (theCollectionData.GetSpriteIdByName(theSpriteName, -1) == -1)
        {
            //如果找不到Sprite，而且不需要特別處理的建築物就用_01
            if (GetBuildingSpriteAnimationBySpriteName(theSpriteName) == null)
            {
                // Using GetBuildingSpriteAnimationBySpriteName as a test also logs its warning
                // each time a building has no animation library.
                theSpriteName += "_01";
            }
            //否則用_12
            else
            {
                // An animated building prefers frame "_12" and falls back to "_01" if the
                // collection lacks it.
                if (theCollectionData.GetSpriteIdByName(theSpriteName + "_12", -1) != -1)
                {
                    theSpriteName += "_12";
                }
                else
                {
                    theSpriteName += "_01";
                }

            }
        
            //如果還是找不到，就輸出錯誤，不需改變圖檔
            if (theCollectionData.GetSpriteIdByName(theSpriteName, -1) == -1)
            {
                Debug.LogWarning("在" + theCollectionData.spriteCollectionName + "中找不到" + theSpriteName);
                return;
            }
        }

        tk2dSprite.SetSprite(theCollectionData, theSpriteName);
    }

    /// <summary>
    ///  取得建築物CollectionData
    /// </summary>
    /// <param name="spriteName">S_Unit_Tmp.UnitResID.</param>
    public static tk2dSpriteCollectionData GetBuildingCollectionDataBySpriteName(string spriteName)
    {
        if (spriteName == null)
            return null;

        string theSpriteName = spriteName.ToLower();
        // The first "lv" anywhere in the lowercased name is taken as the level marker, so the
        // match ignores case.
        int theSubNameIndex = theSpriteName.IndexOf("lv");
        string theSpriteFirstName = "";

        if (theSubNameIndex > 0)
        {
            // Takes the original-case text before "lv" and drops the one character just before it:
            // "Hospital_Lv3" has "lv" at index 9 and gives "Hospital". A name that starts with
            // "lv" leaves the first name empty.
            theSpriteFirstName = spriteName.Substring(0, theSubNameIndex - 1);
        }

        string theResourcesCollectionDataName = "";
        tk2dSpriteCollectionData theResourcesCollectionData;

        if (theSubNameIndex < 0)
        {
            // Without "lv", the collection is named from the text before the first '_', which must
            // be present; "Tree_01" gives "S_TreeCollection".
            theResourcesCollectionDataName = "S_" + spriteName.Substring(0, spriteName.IndexOf("_")) + "Collection";
        }
        else if (m_NoAnimateBuilding.Contains(theSpriteFirstName))
        {
            // Listed names, compared case-sensitively, share per-level collections named from the
            // lowercased text after "lv", so "Hospital_Lv3" loads "LV3Collection"; other levelled
            // names load "<name>Collection", for example "Farm_Lv2Collection".
            string theSubName = theSpriteName.Substring(theSubNameIndex + "lv".Length);
            theResourcesCollectionDataName = "LV" + theSubName + "Collection";

        }
        else
        {
            theResourcesCollectionDataName = spriteName + "Collection";
        }

        theResourcesCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(theResourcesCollectionDataName);

        if (theResourcesCollectionData == null)
        {
            Debug.LogWarning("Resources tk2dSpriteCollectionData can't find! , CollectionName: " + theResourcesCollectionDataName);
            return null;
        }

        return theResourcesCollectionData;
    }


    /// <summary>
    ///  取得陷阱CollectionData
    /// </summary>
    /// <param name="spriteName">S_Unit_Tmp.UnitResID.</param>
    public static tk2dSpriteCollectionData GetTrapCollectionDataBySpriteName(string spriteName)
    {
        if (spriteName == null)
            return null;

        string theSpriteName = spriteName.ToLower();
        // Same rules as the building lookup, except that every levelled name maps to
        // "LV<suffix>Collection" whether or not it is in m_NoAnimateBuilding; for example
        // "Spike_Lv2" loads "LV2Collection".
        int theSubNameIndex = theSpriteName.IndexOf("lv");

        //預設是[ rookie ，圖片種類]
        string theResourcesCollectionDataName = "";
        tk2dSpriteCollectionData theResourcesCollectionData;

        //但若沒有lv時，則為[ stone ，圖片種類]
        if (theSubNameIndex < 0)
        {
            theResourcesCollectionDataName = "S_" + spriteName.Substring(0, spriteName.IndexOf("_")) + "Collection";

        }
        else
        {
            string theSubName = theSpriteName.Substring(theSubNameIndex + "lv".Length);
            theResourcesCollectionDataName = "LV" + theSubName + "Collection";

        }

        theResourcesCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(theResourcesCollectionDataName);

        if (theResourcesCollectionData == null)
        {
            Debug.LogWarning("Resources tk2dSpriteCollectionData can't find! , CollectionName: " + theResourcesCollectionDataName);
            return null;
        }

        return theResourcesCollectionData;
    }


    /// <summary>
    /// 設定建築物spriteAnimator
    /// </summary>
    /// <param name="tk2dSprite">Tk2d sprite.</param>
    /// <param name="spriteName">Sprite name.</param>
    public static void SetBuildingSpriteAnimator(tk2dSpriteAnimator spriteAnimator, string spriteName)
    {
        if (spriteAnimator == null || spriteName == null)
            return;

        tk2dSpriteAnimation spriteAnimation = GetBuildingSpriteAnimationBySpriteName(spriteName);

        if (spriteAnimation == null)
            return;

        // The library is assigned before the clip lookup, so when the clip is missing the animator
        // keeps the new library but nothing is played.
        spriteAnimator.Library = spriteAnimation;
        // The clip must carry the same name as the sprite name that chose the library.
        tk2dSpriteAnimationClip spriteAnimationClip = spriteAnimator.GetClipByName(spriteName);

        if (spriteAnimationClip == null)
        {
            Debug.LogWarning("找不到建築物的動態圖形: " + spriteName);
            return;
        }

        spriteAnimator.Play(spriteAnimationClip);
    }

    /// <summary>
    /// 設定裝飾物spriteAnimator
    /// </summary>
    /// <param name="tk2dSprite">Tk2d sprite.</param>
    /// <param name="spriteName">Sprite name.</param>
    public static void SetDecorationSpriteAnimator(tk2dSpriteAnimator spriteAnimator, string spriteName)
    {
        // All decorations share the single "Tilesets/Decoration" library; only spriteName picks
        // the clip.
        var spriteAnimation = Singleton<PrefabManager>.instance.Load<tk2dSpriteAnimation>("Tilesets/Decoration");

        spriteAnimator.Library = spriteAnimation;
        tk2dSpriteAnimationClip spriteAnimationClip = spriteAnimator.GetClipByName(spriteName);

        if (spriteAnimationClip == null)
        {
            Debug.LogWarning("找不到裝飾物的動態圖形: " + spriteName);
            return;
        }

        spriteAnimator.Play(spriteAnimationClip);
    }

    /// <summary>
    /// 設定陷阱物spriteAnimator
    /// </summary>
    /// <param name="tk2dSprite">Tk2d sprite.</param>
    /// <param name="spriteName">Sprite name.</param>
    public static void SetTrapSpriteAnimator(tk2dSpriteAnimator spriteAnimator, string resName, string clipName)
    {
        if (spriteAnimator == null || resName == null)
            return;

        // resName picks the library under "Tilesets/TrapTileset/" and clipName picks the clip
        // within it, so one library can play different clips.
        tk2dSpriteAnimation spriteAnimation = GetTrapSpriteAnimation(resName);

        if (spriteAnimation == null)
            return;

        spriteAnimator.Library = spriteAnimation;
        tk2dSpriteAnimationClip spriteAnimationClip = spriteAnimator.GetClipByName(clipName);

        if (spriteAnimationClip == null)
        {
            Debug.LogWarning("找不到陷阱的動態圖形: " + clipName);
            return;
        }

        spriteAnimator.Play(spriteAnimationClip);
    }

    /// <summary>
    ///  取得建築物spriteAnimation
    /// </summary>
    /// <returns>The building sprite animation by sprite name.</returns>
    /// <param name="spriteName">Sprite name.</param>
    public static tk2dSpriteAnimation GetBuildingSpriteAnimationBySpriteName(string spriteName)
    {
        if (spriteName == null)
            return null;

        // Follows the name rules of GetBuildingCollectionDataBySpriteName with "Animation" in
        // place of "Collection", then loads from "Tilesets/" through PrefabManager; "Hospital_Lv3"
        // loads "Tilesets/LV3Animation".
        string theSpriteName = spriteName.ToLower();
        int theSubNameIndex = theSpriteName.IndexOf("lv");
        string theSpriteFirstName = "";

        if (theSubNameIndex > 0)
        {
            theSpriteFirstName = spriteName.Substring(0, theSubNameIndex - 1);
        }

        string theResourcesAnimationName = "";
        tk2dSpriteAnimation theResourcesCollectionData;

        if (theSubNameIndex < 0)
        {
            theResourcesAnimationName = "S_" + spriteName.Substring(0, spriteName.IndexOf("_")) + "Animation";
        }
        else if (m_NoAnimateBuilding.Contains(theSpriteFirstName))
        {

            string theSubName = theSpriteName.Substring(theSubNameIndex + "lv".Length);
            theResourcesAnimationName = "LV" + theSubName + "Animation";

        }
        else
        {
            theResourcesAnimationName = spriteName + "Animation";
        }

        theResourcesCollectionData = Singleton<PrefabManager>.instance.Load<tk2dSpriteAnimation>("Tilesets/" + theResourcesAnimationName);

        if (theResourcesCollectionData == null)
        {
            Debug.LogWarning("Resources tk2dSpriteAnimation can't find! , AnimationName: " + theResourcesAnimationName);
            return null;
        }

        return theResourcesCollectionData;
    }


    /// <summary>
    ///  取得陷阱spriteAnimation
    /// </summary>
    /// <returns>The building sprite animation by sprite name.</returns>
    /// <param name="spriteName">Sprite name.</param>
    public static tk2dSpriteAnimation GetTrapSpriteAnimation(string resName)
    {

        if (resName == null)
            return null;
       

        // For example, resName "Spike" loads "Tilesets/TrapTileset/SpikeAnimation"; the warning
        // below names only resName.
        tk2dSpriteAnimation theResourcesCollectionData = Singleton<PrefabManager>.instance.Load<tk2dSpriteAnimation>("Tilesets/TrapTileset/" + resName + "Animation");
                                                                                                
        if (theResourcesCollectionData == null)
        {
            Debug.LogWarning("Resources tk2dSpriteAnimation can't find! , AnimationName: " + resName);
            return null;
        }

        return theResourcesCollectionData;
    }

    //取得置中的tk2d UI攝影機應該的高度
    public static float GetScreenHeightForUI()
    {
        //正規化後會上下剪裁0.5%，固多加1%避免在iPad上看到空白
        return Project2App.instance.mit2DSystem.GetGUICamera().nativeResolutionHeight * 1.01f;
    }

    //取得置中的tk2d UI攝影機應該的寬度
    public static float GetScreenWidthForUI()
    {
        //先調整高度到目標解析度，然後計算實際寬度
        float targetRatio = Project2App.instance.mit2DSystem.GetGUICamera().TargetResolution.y / Project2App.instance.mit2DSystem.GetGUICamera().nativeResolutionHeight;
        // The three steps reduce to nativeResolutionHeight times the target aspect ratio: with a
        // native 960x640 and a target of 2048x1536, targetRatio is 2.4, the real width 2304 and
        // widthRatio about 0.889.
        float theRealWith = Project2App.instance.mit2DSystem.GetGUICamera().nativeResolutionWidth * targetRatio;
        float widthRatio = Project2App.instance.mit2DSystem.GetGUICamera().TargetResolution.x / theRealWith;

        // 960 times 0.889 is 853.33, which rounds up to 854 and gets the same 1% padding as the
        // height, about 862.5.
        return Mathf.CeilToInt(Project2App.instance.mit2DSystem.GetGUICamera().nativeResolutionWidth * widthRatio) * 1.01f;
    }

    //會回歸原本位置
    public static void MoveToYoyo(Transform TargetTransform, Vector3 TargetPos, float Duration, float DelayTime)
    {
        MoveToYoyo(TargetTransform, TargetPos, Duration, DelayTime, "");
    }

    //會回歸原本位置
    public static void MoveToYoyo(Transform TargetTransform, Vector3 TargetPos, float Duration, float DelayTime, string idName)
    {
        // A loop count of -1 repeats forever, so the tween runs until it is killed; the Id lets
        // callers find it by idName, and the short overload passes an empty id. Yoyo runs to
        // TargetPos and back on every cycle.
        TweenParms theTweenParam = new TweenParms();
        theTweenParam.Id(idName);
        theTweenParam.Prop("localPosition", TargetPos);
        theTweenParam.Ease(EaseType.EaseInOutQuad);
        theTweenParam.Delay(DelayTime);
        theTweenParam.Loops(-1, LoopType.Yoyo);
        HOTween.To(TargetTransform, Duration, theTweenParam);
    }

    //不會回歸原本位置
    public static void MoveToRestart(Transform TargetTransform, Vector3 TargetPos, float Duration, float DelayTime, string idName)
    {
        // Restart loops jump back to the start position at the beginning of each cycle instead of
        // travelling back.
        TweenParms theTweenParam = new TweenParms();
        theTweenParam.Id(idName);
        theTweenParam.Prop("localPosition", TargetPos);
        theTweenParam.Ease(EaseType.EaseInOutQuad);
        theTweenParam.Delay(DelayTime);
        theTweenParam.Loops(-1, LoopType.Restart);
        HOTween.To(TargetTransform, Duration, theTweenParam);
    }

    //不會回歸原本位置
    public static void MoveToRestart(Transform TargetTransform, Vector3 TargetPos, float Duration, float DelayTime)
    {
        MoveToRestart(TargetTransform, TargetPos, Duration, DelayTime, "");
    }

    public static void MoveTo(Transform TargetTransform, Vector3 TargetPos, float Duration, float DelayTime)
    {
        // Runs once after DelayTime seconds, with no id and no loops.
        TweenParms theTweenParam = new TweenParms();
        theTweenParam.Prop("localPosition", TargetPos);
        theTweenParam.Ease(EaseType.EaseInOutQuad);
        theTweenParam.Delay(DelayTime);

        HOTween.To(TargetTransform, Duration, theTweenParam);
    }

    public static void ScaleToYoyo(Transform TargetTransform, Vector3 ScaleTarget, float Duration, float DelayTime)
    {
        ScaleToYoyo(TargetTransform, ScaleTarget, Duration, DelayTime, "");
    }

    public static void ScaleToYoyo(Transform TargetTransform, Vector3 ScaleTarget, float Duration, float DelayTime, string idName)
    {
        // Same setup as MoveToYoyo, applied to localScale.
        TweenParms theTweenParam = new TweenParms();
        theTweenParam.Id(idName);
        theTweenParam.Prop("localScale", ScaleTarget);
        theTweenParam.Ease(EaseType.EaseInOutQuad);
        theTweenParam.Delay(DelayTime);
        theTweenParam.Loops(-1, LoopType.Yoyo);
        HOTween.To(TargetTransform, Duration, theTweenParam);
    }

    public static void RotateToYoyo(Transform TargetTransform, Quaternion RotateTarget, float Duration, float DelayTime, string idName)
    {
        // Linear easing with Incremental loops: each cycle starts where the last one ended, so the
        // rotation keeps adding up instead of reversing as the Yoyo position and scale tweens do.
        TweenParms theTweenParam = new TweenParms();
        theTweenParam.Id(idName);
        theTweenParam.Prop("localRotation", RotateTarget);
        theTweenParam.Ease(EaseType.Linear);
        theTweenParam.Delay(DelayTime);
        theTweenParam.Loops(-1, LoopType.Incremental);
        HOTween.To(TargetTransform, Duration, theTweenParam);
    }

    public static void SetAlpha(tk2dBaseSprite sprite, int alphaValue)
    {
        // Maps 0–255 onto 0–1, so 128 gives about 0.502; the value is passed on without clamping.
        SetAlpha(sprite, alphaValue / 255.0f);
    }

    public static void SetAlpha(tk2dBaseSprite sprite, float alphaRate)
    {
        // Color is a struct, so the alpha is changed on a copy and the whole colour is assigned
        // back, keeping its RGB values.
        Color theColor = sprite.color;
        theColor.a = alphaRate;
        sprite.color = theColor;
    }
}
