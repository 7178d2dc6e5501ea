/*
 * Binds the store slot's prefab children by fixed hierarchy paths and fills them from an
 * S_ItemMall_Tmp record. Init must run before SetData or SetTexture, because both dereference the
 * fields it caches, and subclasses call base.Init and base.SetData before adding their own
 * widgets. SetData sets the name, starts an asynchronous icon load and shows either a plain price
 * or a discount badge with a flare. It also greys out time-card offers the role already holds.
 * m_IconResID is shared between SetData and the load callback, so only the most recent request can
 * set the texture.
 */
using TMPro;
using UnityEngine;

public class cUI_ItemMallBaseSlot
{
	public string m_LocalID;

	public bool m_IsBigSlot;

	public tk2dUIItem m_Base;

	public tk2dTextMesh m_DebugGUIDText;

	public TextMesh m_NameText;

	public tk2dSpriteFromTexture m_IconSprite;

	public GameObject m_FlareEffect;

	public GameObject m_PercentContent;

	public TextMeshPro m_PercentText;

	public TextMesh m_NotSellText;

	public tk2dSprite m_MoneyIcon;

	public TextMeshPro m_NormalMoneyText;

	public GameObject m_DiscountsContent;

	public TextMeshPro m_OriMoneyText;

	public TextMeshPro m_DiscountsMoneyText;

	public GameObject m_SelectContent;

	public tk2dSlicedSprite m_BaseSprite_Disable;

	/// <summary>
	/// Holds the shown record's GUID, or -1 after SetEmpty.
	/// </summary>
	public int m_GUID;

	/// <summary>
	/// Icon id of the latest SetData call; the texture callback compares against it.
	/// </summary>
	private string m_IconResID;

	public virtual void Init(GameObject GameObjectParent)
	{
		// Every path must exist in the prefab, since Transform.Find returns null and the chained
		// call would then throw; only the flare below has a fallback path.
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/DebugGUIDText").GetComponent<tk2dTextMesh>();
		m_DebugGUIDText.text = "GUID 0";
		m_NameText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NameText").GetComponent<TextMesh>();
		m_IconSprite = GameObjectParent.transform.Find("ButtonGraphic/IconSprite").GetComponent<tk2dSpriteFromTexture>();
		// Stays hidden until SetTexture receives a loaded texture.
		m_IconSprite.gameObject.SetActive(value: false);
		// Prefab variants carry either Ui_StoreEffect or Ui_StoreEffect_wide, so the first is
		// tried and the second used when it is missing.
		Transform transform = GameObjectParent.transform.Find("ButtonGraphic/IconSprite/Ui_StoreEffect");
		if (transform != null)
		{
			m_FlareEffect = transform.gameObject;
		}
		else
		{
			m_FlareEffect = GameObjectParent.transform.Find("ButtonGraphic/IconSprite/Ui_StoreEffect_wide").gameObject;
		}
		m_PercentContent = GameObjectParent.transform.Find("ButtonGraphic/IconSprite/PercentContent").gameObject;
		m_PercentText = m_PercentContent.transform.Find("PercentText").GetComponent<TextMeshPro>();
		m_NotSellText = GameObjectParent.transform.Find("ButtonGraphic/MoneyBGSprite/NotSellText").GetComponent<TextMesh>();
		m_NotSellText.text = GameDataDB.StrID(1404);
		m_NotSellText.gameObject.SetActive(value: false);
		m_MoneyIcon = GameObjectParent.transform.Find("ButtonGraphic/MoneyBGSprite/MoneyIcon").GetComponent<tk2dSprite>();
		m_NormalMoneyText = GameObjectParent.transform.Find("ButtonGraphic/MoneyBGSprite/MoneyIcon/NormalMoneyText").GetComponent<TextMeshPro>();
		m_DiscountsContent = GameObjectParent.transform.Find("ButtonGraphic/MoneyBGSprite/MoneyIcon/DiscountsContent").gameObject;
		m_OriMoneyText = m_DiscountsContent.transform.Find("OriMoneyText").GetComponent<TextMeshPro>();
		m_DiscountsMoneyText = m_DiscountsContent.transform.Find("DiscountsMoneyText").GetComponent<TextMeshPro>();
		m_SelectContent = GameObjectParent.transform.Find("ButtonGraphic/SelectContent").gameObject;
		m_SelectContent.SetActive(value: false);
		m_BaseSprite_Disable = GameObjectParent.transform.Find("ButtonGraphic/ButtonGraphic_Disable").GetComponent<tk2dSlicedSprite>();
	}

	public virtual void SetData(S_ItemMall_Tmp sData)
	{
		// A null record leaves the slot showing whatever it showed before.
		if (sData == null)
		{
			return;
		}
		m_DebugGUIDText.text = "";
		m_DebugGUIDText.gameObject.SetActive(value: false);
		m_GUID = sData.GUID;
		if (sData.Name_CH != null)
		{
			// Wrapped by TextMeshHelper.WarpWord at width 99; a null name shows a fixed
			// placeholder instead.
			m_NameText.text = TextMeshHelper.WarpWord(sData.Name_CH, 99);
		}
		else
		{
			m_NameText.text = TextMeshHelper.WarpWord("資料是空的!", 99);
		}
		if (m_IconSprite != null)
		{
			string resId = sData.IconResID;
			m_IconSprite.gameObject.SetActive(value: false);
			m_IconResID = resId;
			// The load can finish after SetData has run again for another record, so the captured
			// resId is checked against m_IconResID to drop stale textures on a reused slot.
			Project2App.instance.m_TextureManager.DoPreLoadTexture(resId, texture =>
			{
				if (m_IconResID == resId)
				{
					SetTexture(texture);
				}
			});
		}
		// Every price widget is reset first so a reused slot keeps nothing from its previous
		// record.
		m_PercentContent.SetActive(value: false);
		m_DiscountsContent.SetActive(value: false);
		m_NormalMoneyText.gameObject.SetActive(value: false);
		int discountPrice = sData.DiscountPrice;
		int num = sData.Price;
		m_MoneyIcon.gameObject.SetActive(value: true);
		m_NotSellText.gameObject.SetActive(value: false);
		// Priceless swaps the money icon for the not-for-sale text; Cash keeps the icon's current
		// sprite; other types get a sprite chosen by money type.
		if (sData.MoneyType == ENUM_MoneyType.ENUM_MoneyType_Priceless)
		{
			m_MoneyIcon.gameObject.SetActive(value: false);
			m_NotSellText.gameObject.SetActive(value: true);
		}
		else if (sData.MoneyType != ENUM_MoneyType.ENUM_MoneyType_Cash)
		{
			m_MoneyIcon.SetSprite(SpriteHelper.GetMoneySpritIdByType(sData.MoneyType));
		}
		// A DiscountPrice of -1 means no discount. Example: Price 200, DiscountPrice 150, Discount
		// 75 gives badge "25%", original "200" and discounted "150"; for Cash only the badge is
		// filled here.
		if (discountPrice != -1)
		{
			num = sData.DiscountPrice;
			if (!m_FlareEffect.activeInHierarchy)
			{
				m_FlareEffect.SetActive(value: true);
			}
			m_PercentContent.SetActive(value: true);
			m_PercentText.text = $"{100 - sData.Discount:N0}%";
			if (sData.MoneyType != ENUM_MoneyType.ENUM_MoneyType_Cash)
			{
				m_DiscountsContent.SetActive(value: true);
				m_OriMoneyText.text = $"{sData.Price:N0}";
				m_DiscountsMoneyText.text = $"{discountPrice:N0}";
			}
		}
		else
		{
			m_FlareEffect.SetActive(value: false);
			m_NormalMoneyText.gameObject.SetActive(value: true);
			m_NormalMoneyText.text = $"{sData.Price:N0}";
		}
		// A purchase limit (MaxBuyCount of 0 or more) also shows the flare, even though the
		// no-discount branch above has just turned it off.
		if (sData.MaxBuyCount >= 0 && !m_FlareEffect.activeInHierarchy)
		{
			m_FlareEffect.SetActive(value: true);
		}
		// The overlay is cleared and the button re-enabled before the time-card checks, which may
		// show the overlay again.
		m_BaseSprite_Disable.gameObject.SetActive(value: false);
		m_Base.enabled = true;
		if (sData.MoneyType == ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint)
		{
			Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();
		}
		// Offers for 15 and 30 days share one held-card id, while the 90-day offer checks its own;
		// an id other than -1 only shows the overlay, and m_Base stays enabled.
		if ((sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_15 || sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_30) && Project2App.instance.roleSystem.GetRoleData().baseRoleData.timeCard_TmpID != -1)
		{
			m_BaseSprite_Disable.gameObject.SetActive(value: true);
		}
		if (sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_90 && Project2App.instance.roleSystem.GetRoleData().baseRoleData.timeCard_Ninety_TmpID != -1)
		{
			m_BaseSprite_Disable.gameObject.SetActive(value: true);
		}
	}

	private void SetTexture(Texture texture)
	{
		if (m_IconSprite != null)
		{
			m_IconSprite.gameObject.SetActive(value: true);
			// Builds the sprite from the texture at one pixel per meter, anchored at its center.
			m_IconSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture, tk2dBaseSprite.Anchor.MiddleCenter, 0);
		}
	}

	public virtual void SetEmpty()
	{
		// Only the GUID is marked empty; the widgets keep their last content.
		m_GUID = -1;
	}
}
