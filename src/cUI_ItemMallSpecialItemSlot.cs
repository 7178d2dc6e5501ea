/*
 * Fills one item-mall slot for a special item. SetData reads how many of the item the player
 * holds, then shows one of two layouts: a not-for-sale label for the evolution-point range, or a
 * price and the number of citizen chips the held amount converts to. The icon is hidden while its
 * texture loads in the background, and m_IconResID lets a late texture callback be ignored if the
 * slot has been given another item in the meantime.
 */
using System.IO;
using UnityEngine;
using TMPro;

public class cUI_ItemMallSpecialItemSlot : MonoBehaviour
{
    public int m_Type;
    public int m_GUID;
    public tk2dUIItem m_ItemButton;
    public tk2dTextMesh m_DebugGUIDText;
    public tk2dSpriteFromTexture m_IconSprite;
    public tk2dBaseSprite m_CitizenchipChangeAmountSprite;
    public TextMeshPro m_CitizenchipChangeAmountText;
    public TextMesh m_NameText;
    public TextMesh m_NotSellText;
    public tk2dSprite m_MoneyIcon;
    public TextMeshPro m_MoneyText;
    public TextMesh m_HaveAmountText;
    public tk2dSlicedSprite m_MaxContent;
    public TextMesh m_MaxTxt;
    public GameObject m_SelectContent;
    public tk2dSlicedSprite m_BaseSprite_Disable;

    private string m_IconResID;

    // Use this for initialization
    void Start()
    {
        // Fills the localized fixed labels once, when the slot starts.
        m_NotSellText.text = GameDataDB.StrID(1404);
        m_MaxTxt.text = GameDataDB.StrID(174);
    }

    public virtual void SetData(S_ItemMall_Tmp itemData)
    {
        int itemCount = 0;
        if (itemData.GetGUID() <= 13999)
        {
            // GUIDs up to 13999 index the evolution-point array by offset from 13990; for example,
            // GUID 13992 reads element 2.
            itemCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.evolutionPoint[itemData.GetGUID() - 13990];

            if (itemCount >= GameDefine.ROLE_MAX_EVOLUTIONPOINT)
                m_MaxContent.gameObject.SetActive(true);
            else
                m_MaxContent.gameObject.SetActive(false);
            // These items show the not-for-sale label with no price icon and no chip badge.
            m_NotSellText.gameObject.SetActive(true);
            m_MoneyIcon.gameObject.SetActive(false);
            m_CitizenchipChangeAmountSprite.gameObject.SetActive(false);
        }
        else
        {
            S_ItemData findItemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(itemData.GetGUID());
            if (findItemData != null)
            {
                // itemCount stays 0 when the role holds none of this item.
                itemCount += findItemData.count;
            }

            if (itemCount <= 0)
                Debug.LogError("數量為0不應該顯示, GUID:" + itemData.GetGUID());

            // A MaxHeap of -1 turns off the stack-cap check, so the max overlay stays hidden.
            if (itemCount >= itemData.MaxHeap && itemData.MaxHeap != -1)
            {
                m_MaxContent.gameObject.SetActive(true);
            }
            else
            {
                m_MaxContent.gameObject.SetActive(false);
            }

            // Integer division: holding 25 at a price of 10 gives 2 chips, and holding fewer than
            // the price gives 0, which hides the badge.
            int canChangeCitizenChip = itemCount / itemData.Price;

            if (canChangeCitizenChip <= 0)
            {
                m_CitizenchipChangeAmountSprite.gameObject.SetActive(false);
            }
            else
            {
                m_CitizenchipChangeAmountSprite.gameObject.SetActive(true);
                m_CitizenchipChangeAmountText.text = canChangeCitizenChip.ToString();
            }

            m_NotSellText.gameObject.SetActive(false);
            m_MoneyIcon.gameObject.SetActive(true);
            // N0 adds digit grouping with no decimals, for example 12000 becomes 12,000 under an
            // English culture.
            m_MoneyText.text = string.Format("{0:N0}", itemData.Price);
        }

        m_HaveAmountText.text = string.Format("{0}{1}", GameDataDB.StrID(1423), itemCount);
        m_IconSprite.gameObject.SetActive(false);
        m_IconResID = itemData.IconResID;
        Project2App.instance.m_TextureManager.DoPreLoadTexture(itemData.IconResID, texture =>
        {
            // Only applies the texture if the slot still shows the icon that was requested.
            if (m_IconResID == itemData.IconResID)
            {
                SetTexture(texture);
            }
        });

        m_NameText.text = TextMeshHelper.WarpWord(itemData.Name_CH, 99);
        m_GUID = itemData.GetGUID();
    }

    private void SetTexture(Texture texture)
    {
        m_IconSprite.gameObject.SetActive(true);
        m_IconSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }
}
