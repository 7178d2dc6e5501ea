/*
 * Shows a floating info panel for one building by parenting itself to that building's transform: a
 * level and name label, max HP, and either an attack row or a resource-bonus row. Show fills the
 * texts from the unit template and picks which row is visible. When neither row shows, it shifts
 * the name and HP rows by -48 on y. It then calls AdjustCombatPreviewPanel, which resizes the
 * sliced-sprite frames to fit the text. UpdateHP and IsTheBuildShowPanel act only when the given
 * transform is the panel's current parent, so a building the panel has left cannot change or query
 * it. Awake finds child objects by path, so the prefab must keep that hierarchy.
 */
using UnityEngine;
using TMPro;
using Robot;

///<summary>
///戰鬥相關Panel UI
///</summary>
[PrefabAttribute("Prefabs/Tiles/CombatPreviewPanel")]
public class CombatPreviewPanel : Singleton<CombatPreviewPanel> 
{
	/// <summary>
	/// The code overwrites these public fields from the child hierarchy. Awake sets most of them.
	/// Show looks up the attack and resource icon and text only when its branch for that row runs.
	/// </summary>
	public GameObject m_CombatPreviewNameLv; //等级＋名字
	public TextMeshPro m_CombatPreviewLvText;//顯示lvtext
	public TextMesh m_CombatPreviewNameText;//顯示name
	public GameObject m_CombatPreviewHp; //hp
	public GameObject m_CombatPreviewHpIcon; //hpicon
	public TextMeshPro m_CombatPreviewHpText;//hp值
	public GameObject m_CombatPreviewAttack; //攻擊力
	public GameObject m_CombatPreviewAttackIcon;//攻擊力icion
	public TextMeshPro m_CombatPreviewAttackText;//攻擊力值
	public GameObject m_CombatPreviewResource;//資源
	public GameObject m_CombatPreviewResourceIcon;//資源icon
	public TextMeshPro m_CombatPreviewResourceText; //資源產量加成
	/// <summary>
	/// These rest positions are captured in Awake, and Show always offsets from them, so repeated
	/// calls never add up the -48 shift.
	/// </summary>
	private Vector3 m_CombatPreviewNameLvVec = Vector3.zero; //該物件的初始位置
	private Vector3 m_CombatPreviewHpVec = Vector3.zero; //該物件的初始位置

	// Use this for initialization
	void Awake () {

		m_CombatPreviewNameLv   = transform.Find("CombatPreviewNameLv").gameObject ; 
		m_CombatPreviewLvText   = transform.Find("CombatPreviewNameLv/LvText").GetComponent<TextMeshPro>();
		m_CombatPreviewNameText = transform.Find("CombatPreviewNameLv/NameText").GetComponent<TextMesh>();
		m_CombatPreviewHp       = transform.Find("CombatPreviewHp").gameObject ; //hp
		m_CombatPreviewHpIcon   = transform.Find("CombatPreviewHp/HpIcon").gameObject ; //hpicon
		m_CombatPreviewHpText   = transform.Find("CombatPreviewHp/HpText").GetComponent<TextMeshPro>(); //hp值

		m_CombatPreviewAttack     = transform.Find("CombatPreviewAttack").gameObject ; //攻擊力

		m_CombatPreviewResource   = transform.Find("CombatPreviewResource").gameObject ; //資源

		// The resource row starts hidden; Show turns it on only for business buildings in manage
		// mode.
		m_CombatPreviewResource.SetActive(false);


		m_CombatPreviewNameLvVec = m_CombatPreviewNameLv.transform.localPosition;
		m_CombatPreviewHpVec = m_CombatPreviewHp.transform.localPosition;

	}

    /// <summary>
    /// 渲染血量顯示物件
    /// </summary>
	public void Show( Vector3 newVec ,  S_Unit_Tmp buildingTemplete ,float locationPlus , Transform parentTrans)
    {
		// Parenting to the building makes the panel follow it and lets IsParentTransform tell
		// which building owns the panel; the position is then set in world space.
		transform.parent = parentTrans;
		transform.position = newVec;
        gameObject.SetActive(true);

		m_CombatPreviewLvText.text  = "<sub>Lv </sub>" + buildingTemplete.Level;
		m_CombatPreviewNameText.text  = buildingTemplete.Name_CH;
		m_CombatPreviewHpText.text  = string.Format("{0:N0}", buildingTemplete.Attr.MaxHP);

		// This is the vertical offset for the name and HP rows: 0 when an attack or resource row
		// is visible, -48 when neither is.
		int moveY = 0 ;

		//資源型建築 , 不顯示攻擊力
		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage &&
			C_RoleDataEx.IsBizBuildingUnit(buildingTemplete.Type)  ) 
		{
			// The resource row takes the attack row's place and moveY stays 0; its icon and text
			// are looked up again on every such call.
			m_CombatPreviewResource.SetActive(true);
			m_CombatPreviewAttack.SetActive(false);
			m_CombatPreviewResourceIcon   = transform.Find("CombatPreviewResource/ResourceIcon").gameObject ; 
			m_CombatPreviewResourceText   = transform.Find("CombatPreviewResource/ResourceText").GetComponent<TextMeshPro>() ; 

			// Only the gold and SP types change the icon; other business types keep whatever
			// sprite the icon had last.
			switch (buildingTemplete.Type) 
			{
			case ENUM_UnitType.ENUM_UnitType_Gold:
				m_CombatPreviewResourceIcon.GetComponent<tk2dSprite> ().SetSprite ("Icon_Gold_2");
				break;
			case ENUM_UnitType.ENUM_UnitType_SP:
				m_CombatPreviewResourceIcon.GetComponent<tk2dSprite> ().SetSprite ("Icon_Soul_2");
				break;
			}

		}
		else //非資源建築
		{
			m_CombatPreviewResource.SetActive(false);
			if (buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower
				|| buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle
				&& buildingTemplete.Attr.Attack > 0
			)
			{
				m_CombatPreviewAttack.SetActive(true);
				m_CombatPreviewAttackIcon   = transform.Find("CombatPreviewAttack/AttackIcon").gameObject ; 
				m_CombatPreviewAttackText   = transform.Find("CombatPreviewAttack/AttackText").GetComponent<TextMeshPro>() ;
				m_CombatPreviewAttackText.text  = string.Format("{0:N0}", buildingTemplete.Attr.Attack.ToString());

				moveY = 0 ;
			}
			else
			{
				m_CombatPreviewAttack.SetActive(false);
				// With no attack row, the name and HP rows move 48 units down from their rest
				// positions.
				moveY = -48 ;
			}

		}

		// Built from the rest position each time: a rest y of 100 with moveY -48 gives 52, and the
		// next Show with an attack row puts it back at 100.
		m_CombatPreviewNameLv.transform.localPosition = new Vector3(m_CombatPreviewNameLvVec.x , m_CombatPreviewNameLvVec.y + moveY , m_CombatPreviewNameLvVec.z );
		m_CombatPreviewHp.transform.localPosition = new Vector3(m_CombatPreviewHpVec.x , m_CombatPreviewHpVec.y + moveY , m_CombatPreviewHpVec.z );

		//正式刷新顯示文字
		m_CombatPreviewLvText.text  = "<sub>Lv </sub>" + buildingTemplete.Level;
		m_CombatPreviewHpText.text  = string.Format("{0:N0}", buildingTemplete.Attr.MaxHP);

		if (buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower
			|| buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle
			&& buildingTemplete.Attr.Attack > 0
		)
		{
			m_CombatPreviewAttackText.text  = string.Format("{0:N0}", buildingTemplete.Attr.Attack);
		}


		// Runs after all texts and row visibility are set, because sizing reads the text bounds
		// and activeInHierarchy.
		AdjustCombatPreviewPanel(locationPlus);
    }


	/// <summary>
	/// 調正戰鬥顯示物件大小
	/// </summary>
	private void AdjustCombatPreviewPanel(float locationPlus )
	{
		// 設定NameLabel框框大小
		tk2dSlicedSprite m_NameLabelSprite  =  m_CombatPreviewNameLv.GetComponent<tk2dSlicedSprite>();
		Vector2 newSize =  new Vector2();

		m_CombatPreviewLvText.ForceMeshUpdate();  // 調整size前必須要先呼叫ForceMeshUpdate才會是調整後的新size = text + 前後空格 
		// Frame width is the level text width plus the name text width plus 50 padding; the height
		// stays unchanged.
		newSize.x = m_CombatPreviewLvText.bounds.size.x +  m_CombatPreviewNameText.GetComponent<Renderer>().bounds.size.x + 50;
		newSize.y = m_NameLabelSprite.dimensions.y;
		m_NameLabelSprite.dimensions = newSize;

		// The level text sits 35 in from the left edge and the name starts 10 before the level
		// text ends; widths 60 and 100 give a frame of 210, level x -70 and name x -20.
		m_CombatPreviewLvText.transform.localPosition  = new Vector3( -newSize.x/2 + 35 ,  m_CombatPreviewLvText.transform.localPosition.y ,  m_CombatPreviewLvText.transform.localPosition.z    );
		m_CombatPreviewNameText.transform.localPosition= new Vector3( m_CombatPreviewLvText.transform.localPosition.x  + m_CombatPreviewLvText.bounds.size.x  - 10,  m_CombatPreviewNameText.transform.localPosition.y ,  m_CombatPreviewNameText.transform.localPosition.z );


		//設定HP 數值框框第一次
		tk2dSlicedSprite m_HPNumberLabelSprite = m_CombatPreviewHp.GetComponent<tk2dSlicedSprite>();
		m_CombatPreviewHpText.ForceMeshUpdate();
		// HP uses the same scheme with 40 padding: icon 30 and text 50 give a frame of 120, the
		// icon at x -25 (20 in plus half its width) and the text at x 0 (icon x plus icon width
		// minus 5).
		newSize.x = m_CombatPreviewHpIcon.GetComponent<Renderer>().bounds.size.x   + m_CombatPreviewHpText.bounds.size.x + 40;
		newSize.y = m_HPNumberLabelSprite.dimensions.y;
		m_HPNumberLabelSprite.dimensions = newSize;

		//調整位子
		m_CombatPreviewHpIcon.transform.localPosition  = new Vector3( -newSize.x/2 + 20 + m_CombatPreviewHpIcon.GetComponent<Renderer>().bounds.size.x/2 ,  m_CombatPreviewHpIcon.transform.localPosition.y ,  m_CombatPreviewHpIcon.transform.localPosition.z    );
		m_CombatPreviewHpText.transform.localPosition= new Vector3( m_CombatPreviewHpIcon.transform.localPosition.x  + m_CombatPreviewHpIcon.GetComponent<Renderer>().bounds.size.x - 5 ,  m_CombatPreviewHpText.transform.localPosition.y ,  m_CombatPreviewHpText.transform.localPosition.z );


		//非資源建築顯示
		if (m_CombatPreviewAttack.activeInHierarchy)
		{
			tk2dSlicedSprite m_AttackNumberLabelSprite = m_CombatPreviewAttack.GetComponent<tk2dSlicedSprite>();
			m_CombatPreviewAttackText.ForceMeshUpdate();
			newSize.x = m_CombatPreviewAttackIcon.GetComponent<Renderer>().bounds.size.x   + m_CombatPreviewAttackText.bounds.size.x + 40;
			newSize.y = m_AttackNumberLabelSprite.dimensions.y;
			m_AttackNumberLabelSprite.dimensions = newSize;
			//調整位子
			m_CombatPreviewAttackIcon.transform.localPosition  = new Vector3( -newSize.x/2 + 20 + m_CombatPreviewAttackIcon.GetComponent<Renderer>().bounds.size.x/2 ,  m_CombatPreviewAttackIcon.transform.localPosition.y ,  m_CombatPreviewAttackIcon.transform.localPosition.z    );
			m_CombatPreviewAttackText.transform.localPosition= new Vector3( m_CombatPreviewAttackIcon.transform.localPosition.x  + m_CombatPreviewAttackIcon.GetComponent<Renderer>().bounds.size.x -5 ,  m_CombatPreviewAttackText.transform.localPosition.y ,  m_CombatPreviewAttackText.transform.localPosition.z );

		}

		//資源型建築比例
		if (m_CombatPreviewResource.activeInHierarchy)
		{
			// The resource text is set only here, from locationPlus with one decimal, so 12.34
			// becomes +12.3%.
			m_CombatPreviewResourceText.text = string.Format("+{0:N1}%", locationPlus);
		}

	}

	/// <summary>
	/// 更新HP顯示
	/// </summary>
	public void UpdateHP(int nowHP , Transform buildTrans  )
	{
		// Ignored unless the panel is currently attached to buildTrans; an HP of 0 or below hides
		// the panel.
		if (IsParentTransform(buildTrans) )
		{
			m_CombatPreviewHpText.text  = string.Format("{0:N0}", nowHP);
			if (nowHP <= 0)
			{
				ClosePanel();
			}
		}

	}

	/// <summary>
	/// 指定轉型是否有顯示要關閉 
	/// </summary>
	public bool IsTheBuildShowPanel(Transform buildTrans   )
	{
		// True only when the panel is attached to buildTrans and visible.
		if (IsParentTransform(buildTrans) && gameObject.activeInHierarchy)
		{
			return true;
		}
		return false;
	}

	private bool IsParentTransform(Transform buildTrans  )
	{
		// This guard keeps a null buildTrans from matching an unattached panel, since null == null
		// would otherwise be true.
		if (transform.parent == null )
		{
			return false;
		}
		if (buildTrans == transform.parent)
		{
			return true;
		}

		return false;
	}

    public void ClosePanel()
    {
        // Only hides the panel and leaves the parent set, so IsParentTransform still matches the
        // old building while IsTheBuildShowPanel returns false.
        gameObject.SetActive(false);
    }


}
