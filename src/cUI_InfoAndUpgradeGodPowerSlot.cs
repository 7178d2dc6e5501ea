/*
 * Shows one god power entry of the info and upgrade screen, driven by state on the
 * GUIInfoAndUpgrade singleton. SetData derives the god power template ID from the slot index and
 * the level stored for that position, then loads its skill icon. It compares the viewed unit's
 * level with the template's EnableLv. Reachable powers show count over MaxHeap in white; the
 * others show red text, a requirement message and a disabled icon.
 */
using UnityEngine;

public class cUI_InfoAndUpgradeGodPowerSlot
{
	public tk2dUIItem m_Base;
	public tk2dSprite m_GodPowerSprite;
	public TextMesh m_GodPowerValueText;
	public TextMesh m_GodPowerNeedText;

	private S_ItemMall_Tmp		m_ItemMallTemplete;

	//========================================
	public cUI_InfoAndUpgradeGodPowerSlot()
	{

	}
	//========================================
	public void Init(GameObject GameObjectParent)
	{
		m_Base			=	GameObjectParent.GetComponent<tk2dUIItem>();
		m_GodPowerSprite = m_Base.transform.Find("GodPowerSprite").GetComponent<tk2dSprite>();
		m_GodPowerValueText = m_Base.transform.Find("GodPowerValueText").GetComponent<TextMesh>();
		m_GodPowerNeedText = m_Base.transform.Find("GodPowerNeedText").GetComponent<TextMesh>();
		m_GodPowerNeedText.gameObject.SetActive( false );
	}
	//========================================
	public void SetData(int GodPowerIndex)
	{
		// Nothing is refreshed until the screen has a unit template, so the slot keeps whatever it
		// showed before.
		if (Singleton<GUIInfoAndUpgrade>.instance.m_UnitTemplete == null)
		{
			return;
		}

		m_GodPowerSprite.gameObject.SetActive(true);
		m_GodPowerValueText.gameObject.SetActive(false);
		m_GodPowerNeedText.gameObject.SetActive(false);

		//取得等級
		int nowLV = 1;		
		nowLV	=	Singleton<GUIInfoAndUpgrade>.instance.m_UnitTemplete.Level;

		//caculate
		bool canGotThisGoldPower = false;
		int godPowerLV = 1;
		int godPowerCount = 0;

		//城堡可以查堵資訊
		if (Singleton<GUIInfoAndUpgrade>.instance.m_BuildingData != null)
		{
			S_GodPower pData	=	Project2App.instance.roleSystem.GetRoleData( ).GetGodPower_ByPos( GodPowerIndex, null );
			if ( pData != null )
			{
				godPowerLV = pData.lv;
				godPowerCount = pData.nowCount;
			}
		}

		//取得樣版
		int godPowerTmpID = (GodPowerIndex + 1) * 10 + godPowerLV;
		S_GodPower_Tmp godPowerTmp = GameDataDB.GodPowerDB.GetData(godPowerTmpID);
		if (godPowerTmp == null)
		{
			Debug.Log("無法取得神力樣版 GUID: " + godPowerTmpID);
			return;
		}

		//取得技能樣版
		S_Skill_Tmp skillTmp = GameDataDB.SkillDB.GetData(godPowerTmp.SkillTmpID);
		// A missing skill template is only logged: the icon keeps its previous sprite and the
		// method carries on.
		if (skillTmp == null)
		{
			Debug.Log("無法取得神力的技能樣版 skillTmpID: " + godPowerTmp.SkillTmpID);
		}
		else if ( !m_GodPowerSprite.SetSprite( godPowerTmp.SkillIconResID ) )
		{
			Debug.LogWarning( string.Format( "Resources can't find! GodPowerTmpID: {0}, SkillIconResID: {1}",
			                                 godPowerTmp.SkillTmpID, godPowerTmp.SkillIconResID ) );
		}


		//判斷是否可以取得
		if (nowLV >= godPowerTmp.EnableLv)
		{
			canGotThisGoldPower = true;
		}

		m_GodPowerValueText.text	=	( GodPowerIndex + 1 ) + "." +
			godPowerTmp.Name_CH;

		if (canGotThisGoldPower)
		{
			m_GodPowerValueText.color = Color.white;
			switch (Singleton<GUIInfoAndUpgrade>.instance.m_UIShowType)
			{
			case ENUM_InfoAndUpgradeShowType.Normal:
				m_GodPowerValueText.text = string.Format( "{0:N0} / {1:N0}",
				                                          godPowerCount, godPowerTmp.MaxHeap );
				break;
			case ENUM_InfoAndUpgradeShowType.Upgrade:
				//檢查是否已經到達滿等
				S_GodPower_Tmp nextGodPowerTmp	=	GameDataDB.GodPowerDB.GetData( godPowerTmpID + 1 );
				if (nextGodPowerTmp == null)
				{
					Debug.Log( "無法取得神力樣版 GUID: " + ( godPowerTmpID + 1 ) );
				}
				else
				{
					m_GodPowerValueText.text = string.Format( "{0:N0} / {1:N0}",
					                                          godPowerCount, godPowerTmp.MaxHeap);
				}

				break;
			}
			m_GodPowerValueText.gameObject.SetActive(true);
		}
		else
		{
			m_GodPowerValueText.color = Color.red;
			m_GodPowerValueText.text = "0/0";

			m_GodPowerNeedText.text	= string.Format( GameDataDB.StrID( 4001 ), godPowerTmp.EnableLv );

			// The disabled icon name is the skill icon name with every "new" removed and
			// "Disable_new" appended.
			string resName		= string.Format( "{0}Disable_new", godPowerTmp.SkillIconResID.Replace( "new", "" ) );
			m_GodPowerSprite.SetSprite( resName );

			m_GodPowerNeedText.gameObject.SetActive(true);
		}
	}
	//========================================
	public void SetEmpty()
	{
		
	}
}
