/*
 * Holds the Inspector references and runtime state for the IAP and Goods strips and the buy
 * buttons: reference slots cloned per entry, scroll areas and arrows, the slot lists built at
 * runtime, and the selection kept both as an index into the shown list and as a GUID.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class GUIItemMall : Singleton<GUIItemMall>
{
    /// <summary>
    /// Set by the first Open; until then tab changes skip the button animation and OpenEX seeds the
    /// IAP selection.
    /// </summary>
    bool m_FirstOpen;

    //ITEM
    public GameObject m_IAPListItemRefObj;
    public GameObject m_IAPListItemRefObj_Big;
    public tk2dUIScrollableArea m_ScrollableAreaIAPList;
    public tk2dSprite m_IPAArrowL;
    public tk2dSprite m_IPAArrowR;


    List<cUI_ItemMallIAPSlot> m_IAPListItems = new List<cUI_ItemMallIAPSlot>();
    int m_IAPNowClickDataIndex;
    int m_IAPNowClickDataGUID;
    string m_IAPNowClickLocalID;

    float m_IAPSpacingX;
    /// <summary>
    /// Step widths set in Awake from a reference collider's width plus the spacing.
    /// </summary>
    float m_IAPButtonX;
    float m_IAPBigButtonX;
    /// <summary>
    /// Earliest time the next IAP payment request may start.
    /// </summary>
    DateTime m_CDTime_IAP;


    public GameObject m_GoodsListItemRefObj;
    public GameObject m_GoodsListItemRefObj_Big;

    public tk2dUIScrollableArea m_ScrollableAreaGoodsList;
    public tk2dSprite m_GoodsArrowL;
    public tk2dSprite m_GoodsArrowR;


    List<cUI_ItemMallGoodsSlot> m_GoodsListItems = new List<cUI_ItemMallGoodsSlot>();
    int m_GoodsNowClickDataIndex;
    int m_GoodsNowClickDataGUID;
    string m_GoodsNowClickLocalID;

    float m_GoodsSpacingX;
    float m_GoodsButtonX;
    float m_GoodsBigButtonX;
    bool m_CallCitizenList;


    public tk2dUIItem m_CloseButton;
    public GameObject m_InputMaskCollider;

    public tk2dUIToggleButtonGroup m_TagToggleButtonGroup;

    // 購買按鈕
    public tk2dUIItem m_GoodsUseButton;
    public tk2dUIItem m_GoodsBuyButton;
    public tk2dUIItem m_ProtectBuyButton;
    public tk2dUIItem m_IAPBuyButton;
    public tk2dBaseSprite m_GoodsUseButton_Disable;
    public tk2dBaseSprite m_GoodsBuyButton_Disable;
    public tk2dBaseSprite m_ProtectBuyButton_Disable;
    public tk2dBaseSprite m_IAPBuyButton_Disable;
    public TextMesh m_GoodsUseText;
    public TextMesh m_GoodsBuyText;
    public TextMesh m_ProtectBuyText;
    public TextMesh m_IAPBuyText;
    public tk2dUIItem m_SpecialBuyButton;
    public tk2dBaseSprite m_SpecialBuyButton_Disable;
    public TextMesh m_SpecialBuyText;
}
