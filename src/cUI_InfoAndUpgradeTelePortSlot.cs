/*
 * Shows the location level bonus that one teleport range gives on the info and upgrade screen.
 * SetData maps the slot's range index to a range level and asks C_RoleDataEx.CalLocationLvPlus for
 * the bonus at the viewed unit's level. In Upgrade or Build mode it also computes the bonus for
 * the next unit template's level and places any positive gain as a second text right after the
 * first.
 */
using UnityEngine;

public class cUI_InfoAndUpgradeTelePortSlot
{
	public tk2dUIItem m_Base;
	public tk2dSlicedSprite m_DisableSprite;
	public tk2dSprite m_LocationLVSprite;
	public TextMesh m_LocationLVValueText;
	public TextMesh m_LocationLVValuePlusText;
	public TextMesh m_LocationLVNeedText;

	public int m_RangeIndex;
	//========================================
	public cUI_InfoAndUpgradeTelePortSlot()
	{

	}
	//========================================
	public void Init(GameObject GameObjectParent)
	{
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		m_DisableSprite = m_Base.transform.Find("ButtonGraphic_Disable").GetComponent<tk2dSlicedSprite>();
		m_DisableSprite.gameObject.SetActive( false );
		m_LocationLVSprite = m_Base.transform.Find("LocationLVSprite").GetComponent<tk2dSprite>();
		m_LocationLVValueText = m_Base.transform.Find("LocationLVValueText").GetComponent<TextMesh>();
		m_LocationLVValuePlusText = m_Base.transform.Find("LocationLVValuePlusText").GetComponent<TextMesh>();
		m_LocationLVNeedText = m_Base.transform.Find("LocationLVNeedText").GetComponent<TextMesh>();
		m_LocationLVNeedText.gameObject.SetActive( false );
	}
	//========================================
	public void SetData(int rangeIndex)
	{
		// Without a unit template on the screen, the slot is left as it was.
		if (Singleton<GUIInfoAndUpgrade>.instance.m_UnitTemplete == null)
		{
			return;
		}

		m_DisableSprite.gameObject.SetActive( false );
		m_LocationLVValueText.gameObject.SetActive(false);
		m_LocationLVNeedText.gameObject.SetActive(false);

		//設定目前的資料index
		m_RangeIndex = rangeIndex;

		//取得目前等級
		int nowLV = Singleton<GUIInfoAndUpgrade>.instance.m_UnitTemplete.Level;
		// Range level counts down from 5, e.g. index 0 gives range level 5 and index 4 gives 1.
		int TelePortRangeLV	=	5 - rangeIndex;
		//計算目前的增效量
		float nowLocationLV	=	C_RoleDataEx.CalLocationLvPlus( nowLV, TelePortRangeLV );

		//設定數值
		m_LocationLVValueText.text			=	string.Format("{0:N1}%", nowLocationLV);

		m_LocationLVValueText.gameObject.SetActive(true);
		m_LocationLVValuePlusText.gameObject.SetActive(false);

		//顯示增效量
		//檢查是不是顯示增效量
		switch (Singleton<GUIInfoAndUpgrade>.instance.m_UIShowType)
		{
		case ENUM_InfoAndUpgradeShowType.Upgrade:
		case ENUM_InfoAndUpgradeShowType.Build:

			//取得請下等級的樣版
			int nextUnitID	= Singleton<GUIInfoAndUpgrade>.instance.m_UnitTemplete.GetGUID( ) + 1;
			S_Unit_Tmp data	= GameDataDB.UnitDB.GetData( nextUnitID );
			if ( data == null )
			{
				Debug.Log( "無法取得傳送門樣版 GUID: " + nextUnitID );
				return;
			}

			//算下等級增加量
			float nextLocationLV	= C_RoleDataEx.CalLocationLvPlus( data.Level, TelePortRangeLV );
			float lessLocationLv		= nextLocationLV - nowLocationLV;
			// Only a positive gain is shown, so an equal or lower next value keeps the plus text
			// hidden.
			if ( lessLocationLv > 0 )
			{
				m_LocationLVValuePlusText.text	= string.Format( " + {0:N1}%", lessLocationLv );

				//文字放在同一行 - 計算位置
				Vector3 pos		= m_LocationLVValueText.transform.localPosition;
			    // The plus text is shifted right by the rendered width of the value text so that
			    // the two read as one line.
			    Bounds bounds	= m_LocationLVValueText.GetComponent<Renderer>().bounds;
				pos.x += bounds.size.x;
				m_LocationLVValuePlusText.transform.localPosition = pos;

				m_LocationLVValuePlusText.gameObject.SetActive( true );
			}
			break;
		case ENUM_InfoAndUpgradeShowType.Normal:
			break;
		}

			
	}
	//========================================
	public void SetEmpty()
	{
		
	}
}
