/*
 * Base for summon (gacha) slots. Init must run first to cache child widgets by path and hide the
 * icon sprite. SetData looks up the gacha template with the item mall GUID and shows the wrapped
 * name plus either a single star level or a level range. A list of blocking objects keeps the base
 * button disabled while any is registered, and selection plays a looping scale tween keyed by the
 * base object's name. SetTexture shows a runtime texture as the icon.
 */
using UnityEngine;

public class cUI_SummonBaseSlot
{
    public tk2dUIItem m_Base;
    public GameObject m_ButtonGraphic;
    public GameObject m_SelectedFrame;

    public tk2dTextMesh m_DebugGUIDText;
    public TextMesh m_NameText;

    public GameObject m_StarSprite;
    public GameObject m_StarSprite2;
    public TMPro.TextMeshPro m_StarText;
    public TMPro.TextMeshPro m_StarText2;

    public tk2dSpriteFromTexture m_IconSprite;

    public int m_GUID;
    /// <summary>
    /// Distinct objects currently blocking input on m_Base; the button is re-enabled only when the
    /// last one is removed.
    /// </summary>
    private System.Collections.Generic.List<GameObject> m_BaseDisableCallList = new System.Collections.Generic.List<GameObject >();

    // Is Big Slot
    public bool m_IsBigSlot;

    /// <summary>
    /// Null and already registered objects are ignored; any successful add disables the button.
    /// </summary>
    public void AddBaseDisableBaseCallList(GameObject aGameobject)
    {
        if(aGameobject == null)
            return;

        if (m_BaseDisableCallList.Contains(aGameobject) == true)
            return;

        m_BaseDisableCallList.Add(aGameobject);
        if (m_BaseDisableCallList.Count > 0)
            m_Base.enabled = false;
    }

    /// <summary>
    /// Only removing a registered object can re-enable the button, and only once the list is empty.
    /// </summary>
    public void RemoveBaseDisableBaseCallList(GameObject aGameobject)
    {
        if (aGameobject == null)
            return;

        if (m_BaseDisableCallList.Contains(aGameobject) == false)
            return;

        m_BaseDisableCallList.Remove(aGameobject);
        if (m_BaseDisableCallList.Count == 0)
            m_Base.enabled = true;
    }

    public virtual void Init(GameObject GameObjectParent)
    {
        m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
        m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/DebugGUIDText").GetComponent<tk2dTextMesh>();
        m_DebugGUIDText.text = "GUID 0";
        m_ButtonGraphic = GameObjectParent.transform.Find("ButtonGraphic").gameObject;
        m_SelectedFrame = GameObjectParent.transform.Find("ButtonGraphic/SelectedFrame").gameObject;

        m_NameText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NameText").GetComponent<TextMesh>();

        m_StarSprite = GameObjectParent.transform.Find("ButtonGraphic/SingleStarContent/StarSprite").gameObject;
        m_StarSprite2 = GameObjectParent.transform.Find("ButtonGraphic/SingleStarContent/StarSprite2").gameObject;
        m_StarText = GameObjectParent.transform.Find("ButtonGraphic/SingleStarContent/StarValueText").GetComponent<TMPro.TextMeshPro>();
        m_StarText2 = GameObjectParent.transform.Find("ButtonGraphic/SingleStarContent/StarValueText2").GetComponent<TMPro.TextMeshPro>();

        m_IconSprite = GameObjectParent.transform.Find("ButtonGraphic/IconSprite").GetComponent<tk2dSpriteFromTexture>();
        m_IconSprite.gameObject.SetActive(false);
    }

    public void SetSelectContentVisible(bool bShow)
    {
        m_SelectedFrame.SetActive(bShow);
        // Scale and depth reset before any tween is killed or started, so hiding always returns
        // the graphic to its resting state.
        m_ButtonGraphic.transform.localScale = new Vector3(1f, 1f, 1f);

        Vector3 localPos = m_ButtonGraphic.transform.localPosition;
        localPos.z = -0.001f;
        m_ButtonGraphic.transform.localPosition = localPos;

        string sKey = m_Base.name;
        // Tweens are keyed by the base object's name, so slots sharing a name stop each other's
        // tweens.
        Holoville.HOTween.HOTween.Kill(sKey);
        if (bShow == true)
        {
            // When shown, the graphic moves forward to z -7, starts at y scale 1.02, and then
            // scales to 0.97 and back over 0.6 seconds.
            localPos.z = -7;
            m_ButtonGraphic.transform.localPosition = localPos;
            m_ButtonGraphic.transform.localScale = new Vector3(1f, 1.02f, 1f);

            Vector3 endScale = new Vector3(0.97f, 0.97f, 1f);
            SpriteHelper.ScaleToYoyo(m_ButtonGraphic.transform, endScale, 0.6f, 0f, sKey);
        }
    }
        
    public virtual void SetData(S_ItemMall_Tmp sData)
    {
        if (sData == null) { return; }
        m_GUID = sData.GUID;
        m_DebugGUIDText.text = "";
        m_DebugGUIDText.gameObject.SetActive(false);

        // The gacha template is looked up with the same GUID; if none exists the method logs and
        // returns after m_GUID was updated, leaving name and stars from before.
        S_Gacha_Tmp data = GameDataDB.GachaDB.GetData(sData.GUID);

        if (data == null)
        {
            Debug.Log("找不到轉蛋的樣板資料，GUID: " + sData.GUID);
            return;
        }

        // Names wrap at 12 per line; level positions are zero-based, so one is added for display.
        m_NameText.text = TextMeshHelper.WarpWord(sData.Name_CH, 12) ;
        int iMinLv = data.GetMinLvPos() + 1;
        int iMaxLv = data.GetMaxLvPos() + 1;

        m_StarSprite.SetActive(false);
        m_StarSprite2.SetActive(false);
        m_StarText.gameObject.SetActive(false);
        m_StarText2.gameObject.SetActive(false);

        if (iMinLv == iMaxLv)
        {
            m_StarSprite.SetActive(true);
            m_StarText.gameObject.SetActive(true);
            m_StarText.text = string.Format ("{0:N0}",iMinLv);
        }
        else
        {
            string s = string.Format ("{0:N0}~",iMinLv) ;

            m_StarSprite2.SetActive(true);
            m_StarText2.gameObject.SetActive(true);

            // A range reaching 6 or more is shown with its upper end minus one and a plus, e.g. 3
            // and 6 give "3~5+", while 3 and 5 give "3~5".
            if (iMaxLv >= 6)
            {
                s += string.Format ("{0:N0}+",(iMaxLv-1)) ;
            }
            else
            {
                s += string.Format ("{0:N0}",iMaxLv) ;
            }

            m_StarText2.text = s;
        }

    }

    public virtual void SetEmpty()
    {
    }

    /// <summary>
    /// Builds the icon sprite from the texture at 1 pixel per meter, anchored at its centre, and
    /// makes it visible; nothing happens if the icon was never found.
    /// </summary>
    public void SetTexture(Texture texture)
    {
        if(m_IconSprite != null)
        {
            m_IconSprite.gameObject.SetActive(true);
            m_IconSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
        }
    }
}
