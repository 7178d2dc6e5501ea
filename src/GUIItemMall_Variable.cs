/*
 * Declares the per-tab containers, indexed by sell type, for collected and shown data, filters and
 * new-discount tracking, plus the badges and the windows to close when jumping to a shop tab.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class GUIItemMall : Singleton<GUIItemMall>
{
    //每張可以看見的tab都各自有一個filter
    public class S_ItemMallFilter
    {

    }




    // 新折扣道具的個數
    public class S_NewDiscountItemList
    {
        public List<int> m_ItemGUIDList = new List<int>();

        // 新折扣的道具
        public void AddItemGUIDList(int ItemGUID)
        {
            // Adds a GUID only once; repeated calls with the same GUID leave the list unchanged.
            if (m_ItemGUIDList.FindIndex(r => r.Equals(ItemGUID)) == -1)
                m_ItemGUIDList.Add(ItemGUID);
        }
    }

    [HideInInspector]
    public List<cSingleton> m_WaitCloseUIList = new List<cSingleton>();

    // 物品列表類型
    public ENUM_ItemMallSellType m_Type = ENUM_ItemMallSellType.Goods;

    // 分頁標籤的文字
    public TextMesh[] m_TagText = new TextMesh[4];

    // 道具資料.
    S_ItemMallData[] m_ItemMallData = new S_ItemMallData[4];

    S_ItemMallFilter[] m_Filter = new S_ItemMallFilter[4];

    // 新折扣道具.
    S_NewDiscountItemList[] m_NewDiscountItemList = new S_NewDiscountItemList[4];

    /// <summary>
    /// Badge count per tab; slot 3 holds a chip change amount instead of a discount count.
    /// </summary>
    int[] m_NewDiscountItemCount = new int[4];
    public tk2dBaseSprite[] m_NewDiscountCountSprite = new tk2dBaseSprite[4];
    public TMPro.TextMeshPro[] m_NewDiscountCountText = new TMPro.TextMeshPro[4];


}
