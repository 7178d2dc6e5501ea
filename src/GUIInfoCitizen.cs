/*
 * Shows the details panel for one citizen, chosen by its GUID. SetData looks up the citizen's
 * saved record, its temporary record holding final attributes, and its template, then fills the
 * texts, icons, experience bar, skill texts and go-to-building buttons. OpenEX measures the filled
 * description texts and stacks the separator and skill texts under them, so SetData must run
 * before OpenEX. Clicking a stat icon shows a tip built from that data, and while a tip is visible
 * a click on the input mask hides it. Other UIs registered with AddOpenUI are closed together with
 * the panel when the player jumps to a building.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

[PrefabAttribute("Prefabs/HUD/Menu/InfoCitizenMenu")]
public class GUIInfoCitizen : Singleton<GUIInfoCitizen>
{
	/// <summary>
	/// GUID of the citizen on display, -1 until SetData succeeds. RefreshButtom and both
	/// go-to-building handlers look the record up again by this value.
	/// </summary>
	private int m_CititzenGUID = -1;

	/// <summary>
	/// Kept free of duplicates by AddOpenUI; emptied only by CloseOpenUI after each entry has been
	/// closed.
	/// </summary>
	private List<cSingleton> m_OpenUIList = new List<cSingleton>();

	public tk2dUIItem m_CloseButton;

	public GameObject m_InputMaskCollider;
	public GameObject m_ButtonContent;

	public tk2dUIItem m_GoProduceButton;
	public tk2dSprite m_GoProduceButtonDisable;
	public tk2dUIItem m_GoBunkerButton;
	public tk2dSprite m_GoBunkerButtonDisable;

	public TextMesh m_NameText;
	public TextMesh m_TypeTitle;
	public tk2dSprite m_ArrowSprite;
	public TextMesh m_TypeText;

	public tk2dSpriteFromTexture m_CitizenIcon;

	public tk2dSprite m_StarIcon;
	public TMPro.TextMeshPro m_LVText;
	public TextMesh m_ExpText;
	public tk2dUIProgressBar m_ExpProgressBar;
	
	public GameObject m_5StarEffect;

	public tk2dUIItem m_HPSprite;
	public tk2dUIItem m_AttackSprite;
	public tk2dSprite m_AttackSpriteGraphic;
	public tk2dUIItem m_DefenseSprite;
	public tk2dUIItem m_GoldSprite;
	public tk2dUIItem m_SoulSprite;

	public TextMesh m_HPText;
	public TextMesh m_AttackText;
	public TextMesh m_DefenseText;
	public TextMesh m_GoldText;
	public TextMesh m_SoulText;

	public tk2dSprite m_HPQuilitySprite;
	public tk2dSprite m_AttackQuilitySprite;
	public tk2dSprite m_DefenseQuilitySprite;
	public tk2dSprite m_FoodQuilitySprite;
	public tk2dSprite m_EntertainmentQuilitySprite;

	public SmartTextMesh m_SkillDescText_N;
	public SmartTextMesh m_SkillDescText_P;
	public SmartTextMesh m_SkillDescText_H;
	public SmartTextMesh m_CharacterDescText;
	public tk2dSprite m_SeparetLine;

	public GUITipSprite m_tipScript;

	/// <summary>
	/// Cached by SetData and read later by the stat-tip handlers. TryGetValue writes null on a
	/// miss, so a failed lookup also clears the matching cache.
	/// </summary>
	private S_CitizenData m_pCitizenData;
	private S_TempCitizenData m_pTempCitizenData;
	private S_Citizen_Tmp m_pCitizenTemplete;

	/// <summary>
	/// Sets the class title text first, because UpdateClassPos places the arrow and type text from
	/// the title's rendered width.
	/// </summary>
	protected virtual void Awake()
	{
		m_TypeTitle.text = string.Format("{0}", GameDataDB.StrID(119));
		m_TypeTitle.GetComponent<DalvitixShadowText>().UpdateFont();
		UpdateClassPos();
	}

	// Use this for initialization
	void Start()
	{
		InitPos();
		//註冊button click事件
		m_CloseButton.OnClickUIItem += OnCloseButtonClick;
		m_GoProduceButton.OnClickUIItem += OnGoProduceButtonClick;
		m_GoBunkerButton.OnClickUIItem += OnGoBunkerButtonClick;

		m_HPSprite.OnClickUIItem += OnHPSpriteClick;
		m_AttackSprite.OnClickUIItem += OnAttackSpriteClick;
		m_DefenseSprite.OnClickUIItem += OnDefenseSpriteClick;
		m_GoldSprite.OnClickUIItem += OnGoldSpriteClick;
		m_SoulSprite.OnClickUIItem += OnSoulSpriteClick;

		// Only the collider's width is stretched to the UI screen width, and its height is kept;
		// the sliced sprite is sized to the full screen.
		BoxCollider collider = m_InputMaskCollider.GetComponent<BoxCollider>();
		collider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), collider.size.y, 1.0f);
		m_InputMaskCollider.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
	}
	
	// Update is called once per frame
	void Update()
	{
		// While a tip is visible, a left mouse press is cast as a ray from the GUI camera. Only a
		// hit on the input mask collider hides the tip.
		if (m_tipScript.GetShow())
			if (Input.GetKeyDown(KeyCode.Mouse0))
			{
				Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);

				RaycastHit hit;
				if(m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(ray, out hit, float.PositiveInfinity))
					m_tipScript.SetHide();
			}
	}

	/// <summary>
	/// Forces the description texts to update first, so UnwrappedText and the renderer bounds are
	/// current before they are measured. If both skill texts are empty, only the separator is
	/// hidden and the skill texts stay where they were.
	/// </summary>
	public override void OpenEX()
	{
		gameObject.SetActive(true);
		m_SkillDescText_P.ForceUpdate();
		m_SkillDescText_H.ForceUpdate();
		m_CharacterDescText.ForceUpdate();

		if (m_SkillDescText_P.UnwrappedText == "" && m_SkillDescText_H.UnwrappedText == "")
		{
			m_SeparetLine.gameObject.SetActive(false);
		}
		else
		{
			m_SeparetLine.gameObject.SetActive(true);

			// Stacks items downward from the character description's y with 10-unit gaps. Example:
			// description at 0 and 40 tall puts the separator at -50; with a 2-tall separator the
			// passive text goes to -62.
			float height = m_CharacterDescText.transform.localPosition.y;

			Bounds m_SkillDescTextBounds = m_CharacterDescText.GetComponent<Renderer>().bounds;
			Vector3 sepPos = m_SeparetLine.transform.localPosition;
			height = height - (m_SkillDescTextBounds.size.y + 10.0f);

			sepPos.y = height;
			m_SeparetLine.transform.localPosition = sepPos;

			if (m_SkillDescText_P.UnwrappedText != "")
			{
				Bounds m_SeparetLineBounds = m_SeparetLine.GetComponent<Renderer>().bounds;
				Vector3 pos_P = m_SkillDescText_P.transform.localPosition;
				height = height - (m_SeparetLineBounds.size.y + 10.0f);

				pos_P.y = height;
				m_SkillDescText_P.transform.localPosition = pos_P;
			}
			if (m_SkillDescText_H.UnwrappedText != "")
			{
				// The passive text's bounds are read here but only used when that text is
				// non-empty. Otherwise the hidden-skill text sits 10 below the separator, -60 in
				// the example above.
				Bounds m_SkillDescTextPBounds = m_SkillDescText_P.GetComponent<Renderer>().bounds;
				Vector3 pos_H = m_SkillDescText_H.transform.localPosition;
				if (m_SkillDescText_P.UnwrappedText == "")
				{
					height = height - 10.0f;     //若主動技能為空，就不需要留白空間高度
				}
				else
				{
					height = height - (m_SkillDescTextPBounds.size.y + 10.0f);
				}

				pos_H.y = height;
				m_SkillDescText_H.transform.localPosition = pos_H;
			}
		}

		// The base open runs only after layout, once positions are final.
		base.OpenEX();
	}

	/// <summary>
	/// Registers the panel in the map manager's lock-input list and with GUIRoot; Close undoes both
	/// after the base close.
	/// </summary>
	public override void Open()
	{
		Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
		Singleton<GUIRoot>.instance.AddOpenUI(this, UICloseCondition.Both);
		base.Open();
	}

	public override void Close()
	{
		base.Close();
		// Turns the close button back on, because CloseEX disables it.
		m_CloseButton.enabled = true;
		Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
		Singleton<GUIRoot>.instance.RemoveOpenUI(this);
	}

	public override void CloseEX()
	{
		base.CloseEX();
		// The close button stays disabled until Close re-enables it.
		m_CloseButton.enabled = false;
	}

	/// <summary>
	/// Ignores a UI that is already listed, so each UI is closed once by CloseOpenUI.
	/// </summary>
	public void AddOpenUI(cSingleton gui)
	{
		if (m_OpenUIList.IndexOf(gui) != -1)
			return;

		m_OpenUIList.Add(gui);
	}

	/// <summary>
	/// Removing a UI that is not listed does nothing.
	/// </summary>
	public void RemoveOpenUI(cSingleton gui)
	{
		int index = m_OpenUIList.IndexOf(gui);
		if (index == -1)
			return;

		m_OpenUIList.RemoveAt(index);
	}

	/// <summary>
	/// Calls CloseEX on every listed UI, then clears the list. A listed UI must not call
	/// RemoveOpenUI on this panel from its CloseEX, because changing a List during foreach throws.
	/// </summary>
	public void CloseOpenUI()
	{
		foreach (cSingleton gui in m_OpenUIList)
		{
			gui.CloseEX();
		}
		m_OpenUIList.Clear();
	}

	/// <summary>
	/// Each of the three lookups returns early with a log line when it misses. In that case the
	/// texts keep showing the previous citizen and m_CititzenGUID is left unchanged.
	/// </summary>
	public void SetData(int cititzenGUID)
	{
		//--名稱
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(cititzenGUID, out m_pCitizenData);
		if (m_pCitizenData == null)
		{
			Debug.Log("GUID: " + cititzenGUID + "m_pCitizenData not Find!");
			return;
		}

		Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(cititzenGUID, out m_pTempCitizenData);
		if (m_pTempCitizenData == null)
		{
			Debug.Log("GUID: " + cititzenGUID + "m_pTempCitizenData not Find!");
			return;
		}
		m_pCitizenTemplete = GameDataDB.CitizenDB.GetData(m_pCitizenData.tmpID);
		if (m_pCitizenTemplete == null)
		{
			Debug.Log("TmpID: " + m_pCitizenData.tmpID + "m_pCitizenTemplete not Find!");
			return;
		}
		// Stored only after all three lookups succeed, because RefreshButtom reads it straight
		// away.
		m_CititzenGUID = cititzenGUID;
		RefreshButtom();

		m_NameText.text = string.Format("{0}", GUICitizenListNew_Full.GetCitizenName(m_pCitizenData.nameID));
		m_NameText.GetComponent<DalvitixShadowText>().UpdateFont();
		//--種族
		m_TypeText.text = string.Format("{0}", m_pCitizenTemplete.VocName_CH);
		m_TypeText.GetComponent<DalvitixShadowText>().UpdateFont();

		//--圖片
		string citizenWholeSpriteName = SpriteHelper.GetCitizenWholeSpriteName(m_pCitizenTemplete.ResID, m_pCitizenTemplete.StarLV);
		// The icon stays hidden until the texture manager calls SetTexture with the loaded
		// texture.
		m_CitizenIcon.gameObject.SetActive(false);
		Project2App.instance.m_TextureManager.DoPreLoadTexture(citizenWholeSpriteName, SetTexture);

		//--星等
		string iconName = "Icon_Star" + m_pCitizenTemplete.StarLV;
		// The sprite name is built from the star level, for example StarLV 3 gives "Icon_Star3".
		m_StarIcon.SetSprite(iconName);

		//--等級、經驗
		m_LVText.text = string.Format("<sub>{0}</sub>{1}",GameDataDB.StrID(164),m_pCitizenData.normalLV);

		// The effect is shown for star level 6 and above.
		if (m_pCitizenTemplete.StarLV >= 6)
			m_5StarEffect.gameObject.SetActive(true);
		else
			m_5StarEffect.gameObject.SetActive(false);

		// IntensifyDB keys are StarLV*100 plus level, so StarLV 3 at level 5 reads 305 and the
		// previous level reads 304. For level 1 the previous threshold is 0.
		int MaxLvExp = GameDataDB.IntensifyDB.GetData(m_pCitizenTemplete.StarLV * 100 + m_pCitizenData.normalLV).MaxLvExp;
		int preLvExp = 0;
		if (m_pCitizenData.normalLV > 1)
		{
			preLvExp = GameDataDB.IntensifyDB.GetData(m_pCitizenTemplete.StarLV * 100 + m_pCitizenData.normalLV - 1).MaxLvExp;
		}
		// Experience is shown relative to the current level. Example: previous threshold 1000,
		// current 1500 and exp 1200 gives "200 / 500" and a bar value of 0.4.
		int fixedExp = m_pCitizenData.exp - preLvExp;
		m_ExpText.text = string.Format("{0} / {1}", fixedExp, (MaxLvExp - preLvExp));

		m_ExpProgressBar.Value = fixedExp / (float)(MaxLvExp - preLvExp);

		// Physical attackers with range 4 or more get the air-attack icon and the rest get the
		// melee icon. Magic gets its own icon, and any other type keeps the previous sprite.
		switch (m_pCitizenTemplete.AttackType)
		{
			case ENUM_AttackType.ENUM_AttackType_Physical:
				if (m_pCitizenTemplete.Attr.AttackRange >= 4.0f)
				{
					if (!m_AttackSpriteGraphic.SetSprite("Icon_AirAttack_2"))
					{
						Debug.LogWarning(string.Format("Resources can't find! CitizenTempleteID: {0}, ResID: {1}", m_pCitizenTemplete.GUID, "Icon_AirAttack"));
					}
				}
				else
				{
					if (!m_AttackSpriteGraphic.SetSprite("Icon_Attack_2"))
					{
						Debug.LogWarning(string.Format("Resources can't find! CitizenTempleteID: {0}, ResID: {1}", m_pCitizenTemplete.GUID, "Icon_Attack"));
					}
				}
				break;
			case ENUM_AttackType.ENUM_AttackType_Magic:
				if (!m_AttackSpriteGraphic.SetSprite("Icon_MagicAttack_2"))
				{
					Debug.LogWarning(string.Format("Resources can't find! CitizenTempleteID: {0}, ResID: {1}", m_pCitizenTemplete.GUID, "Icon_MagicAttack"));
				}
				break;
		}

		// N0 formats with group separators and no decimals, so 12345.6 shows as "12,346".
		m_HPText.text = string.Format("{0:N0}", m_pTempCitizenData.citizenAttr.final.maxHP);
		m_AttackText.text = GUICitizenListNew_Full.GetCitizenAttackDPSString(cititzenGUID);
		m_DefenseText.text = string.Format("{0:N0}", m_pTempCitizenData.citizenAttr.final.defense);
		m_GoldText.text = WelriNia.ConvertProduceAbility(m_pTempCitizenData.citizenAttr.final.gold);
		m_SoulText.text = WelriNia.ConvertProduceAbility(m_pTempCitizenData.citizenAttr.final.sp);

		// The food and entertainment quality sprites show the gold and SP qualities.
		m_HPQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_pCitizenData.quility_MaxHP));
		m_AttackQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_pCitizenData.quility_Attack));
		m_DefenseQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_pCitizenData.quility_Defense));
		m_FoodQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_pCitizenData.quility_Gold));
		m_EntertainmentQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_pCitizenData.quility_SP));

		//--被動技能
		if (m_pCitizenTemplete.SkillID_P <= 0)
		{
			// A skill ID of 0 or less, or an ID with no template, leaves the text empty. OpenEX
			// uses that empty text to skip placing this skill.
			m_SkillDescText_P.UnwrappedText = "";
		}
		else
		{
			S_Skill_Tmp pSkillTemplete = GameDataDB.SkillDB.GetData(m_pCitizenTemplete.SkillID_P);
			if (pSkillTemplete == null)
			{
				m_SkillDescText_P.UnwrappedText = "";
				Debug.LogWarning("S_Skill_Tmp can't find! CitizenTempleteID: " + m_pCitizenTemplete.GUID + ", SkillID_P: " + m_pCitizenTemplete.SkillID_P);
			}
			else
			{
				m_SkillDescText_P.UnwrappedText = pSkillTemplete.Name_CH + "：" + pSkillTemplete.Note_CH;
			}
		}
		// Marked for relayout after new text; OpenEX forces the update before it measures.
		m_SkillDescText_P.NeedsLayout = true;
		if (m_pCitizenTemplete.SkillID_H <= 0)
		{
			m_SkillDescText_H.UnwrappedText = "";
		}
		else
		{
			S_Skill_Tmp pSkillTemplete = GameDataDB.SkillDB.GetData(m_pCitizenTemplete.SkillID_H);
			if (pSkillTemplete == null)
			{
				m_SkillDescText_H.UnwrappedText = "";
				Debug.LogWarning("S_Skill_Tmp can't find! CitizenTempleteID: " + m_pCitizenTemplete.GUID + ", SkillID_H: " + m_pCitizenTemplete.SkillID_H);
			}
			else
			{
				m_SkillDescText_H.UnwrappedText = pSkillTemplete.Name_CH + "：" + pSkillTemplete.Note_CH;
			}
		}
		m_SkillDescText_H.NeedsLayout = true;

		//--職業描述
		m_CharacterDescText.UnwrappedText = m_pCitizenTemplete.VocNote_CH;
		// Same relayout flag for the class description, whose bounds anchor the layout in OpenEX.
		m_CharacterDescText.NeedsLayout = true;

	}

	/// <summary>
	/// The texture-load callback shows the icon again and builds a centred sprite from the texture
	/// at one pixel per unit.
	/// </summary>
	private void SetTexture(Texture texture)
	{
		m_CitizenIcon.gameObject.SetActive(true);
		m_CitizenIcon.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
	}

	public void UpdateClassPos()
	{
		Bounds m_TypeTitleBounds = m_TypeTitle.GetComponent<Renderer>().bounds;

		Vector3 pos = m_ArrowSprite.transform.localPosition;
		// The arrow goes 10 units right of the title's rendered width, and the type text 10 units
		// right of the arrow. Example: a title at x 0 and 60 wide puts the arrow at 70 and the
		// type text at 80.
		pos.x = m_TypeTitle.transform.localPosition.x + m_TypeTitleBounds.size.x + 10.0f;
		m_ArrowSprite.transform.localPosition = pos;

		pos = m_TypeText.transform.localPosition;
		pos.x = m_ArrowSprite.transform.localPosition.x + 10.0f;
		m_TypeText.transform.localPosition = pos;
	}

	private void RefreshButtom()
	{
		S_CitizenData pCitizenData= null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CititzenGUID, out pCitizenData);
		if (pCitizenData == null)
		{
			Debug.Log("GUID: " + m_CititzenGUID + "pCitizenData not Find!");
			return;
		}

		// Both buttons start disabled with their overlay shown. Each is re-enabled only if the map
		// manager finds a building for the citizen's biz or bunker GUID.
		m_GoProduceButton.enabled = false;
		m_GoProduceButtonDisable.gameObject.SetActive(true);
		m_GoBunkerButton.enabled = false;
		m_GoBunkerButtonDisable.gameObject.SetActive(true);

		int bizGUID = pCitizenData.bizGUID;
		//判斷此角色是否任職中
		if (Project2App.instance.mapManager.FindBuilding(bizGUID) != null)
		{
			m_GoProduceButton.enabled = true;
			m_GoProduceButtonDisable.gameObject.SetActive(false);
		}

		int bunkerGUID = pCitizenData.bunkerGUID;
		//判斷此角色是否任職中
		if (Project2App.instance.mapManager.FindBuilding(bunkerGUID) != null)
		{
			m_GoBunkerButton.enabled = true;
			m_GoBunkerButtonDisable.gameObject.SetActive(false);
		}
	}

	//button click事件
	private void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		// Closes through CloseEX, which also disables this button until Close runs.
		CloseEX();
	}

	private void OnHPSpriteClick(tk2dUIItem uiItem)
	{
		// Stat tips are ignored while one is already shown. Each uses a TipDB entry, 0 to 4 by
		// stat, as a format string wrapped at width 999.
		if (m_tipScript.GetShow())
			return;
		string tipSource = GameDataDB.TipDB.GetData(0).TipText;
		string str = TextMeshHelper.WarpWord(tipSource, 999);
		// The base value is the template HP scaled by the quality percent, and the skill value is
		// the rest. Example: 200 with quality 15 gives 230, so a final 260 shows 30 from skills.
		double baseValue = m_pCitizenTemplete.Attr.MaxHP * (100 + m_pCitizenData.quility_MaxHP) / 100;//基礎值
		double skillValue = m_pTempCitizenData.citizenAttr.final.maxHP - baseValue;

		str = string.Format(str, m_pTempCitizenData.citizenAttr.final.maxHP, baseValue, skillValue,0);
		m_tipScript.ShowTip(str, uiItem.transform.position);
	}

	private void OnAttackSpriteClick(tk2dUIItem uiItem)
	{
		if (m_tipScript.GetShow())
			return;
		string tipSource = GameDataDB.TipDB.GetData(1).TipText;
		string str = TextMeshHelper.WarpWord(tipSource, 999);
		int attackDPS = GUICitizenListNew_Full.GetCitizenAttackDPS(m_pCitizenData.guid);//最終結果

		// A DPS of 0 fills every placeholder with 0 and skips the skill lookup.
		if (attackDPS == 0)
		{
			str = string.Format(str, 0, 0, 0,0);
		}
		else
		{
			S_Skill_Tmp pSkillTemplete = GameDataDB.SkillDB.GetData(m_pCitizenTemplete.SkillID_N);
			// Fire rate is Effect_Power percent times 1000 over Touch_AttackDelay. Example: power
			// 100 with delay 500 gives 2, so attack 50 with quality 20 yields a base of
			// round(60*2) = 120.
			float fireRate = pSkillTemplete.Effect_Power * 0.01f * 1000.0f / pSkillTemplete.Touch_AttackDelay;
			//攻擊所得到的dps加總
			double baseValue = Mathf.RoundToInt(m_pCitizenTemplete.Attr.Attack * (100 + m_pCitizenData.quility_Attack) / 100 * fireRate);//基礎值
			double tempAttackDPS = attackDPS;
			double skillValue = tempAttackDPS - baseValue;

			str = string.Format(str, tempAttackDPS, baseValue, skillValue,0);
		}
		m_tipScript.ShowTip(str, uiItem.transform.position);
	}

	private void OnDefenseSpriteClick(tk2dUIItem uiItem)
	{
		if (m_tipScript.GetShow())
			return;
		string tipSource = GameDataDB.TipDB.GetData(2).TipText;
		string str = TextMeshHelper.WarpWord(tipSource, 999);
		// Same split as HP, using template defense and the defense quality.
		double baseValue = m_pCitizenTemplete.Attr.Defense * (100 + m_pCitizenData.quility_Defense) / 100;//基礎值
		double skillValue = m_pTempCitizenData.citizenAttr.final.defense - baseValue;

		str = string.Format(str, m_pTempCitizenData.citizenAttr.final.defense, baseValue, skillValue,0);
		m_tipScript.ShowTip(str, uiItem.transform.position);
	}
	private void OnGoldSpriteClick(tk2dUIItem uiItem)
	{
		if (m_tipScript.GetShow())
			return;
		string tipSource = GameDataDB.TipDB.GetData(3).TipText;
		string str = TextMeshHelper.WarpWord(tipSource, 999);
		// The final gold value fills both the first and second placeholder with a plus sign, and
		// the third is 0.
		int baseValue = m_pTempCitizenData.citizenAttr.final.gold;//基礎值

		str = string.Format(str, WelriNia.ConvertProduceAbilityWithPlusSign(m_pTempCitizenData.citizenAttr.final.gold), WelriNia.ConvertProduceAbilityWithPlusSign(baseValue), 0);
		m_tipScript.ShowTip(str, uiItem.transform.position);
	}

	private void OnSoulSpriteClick(tk2dUIItem uiItem)
	{
		if (m_tipScript.GetShow())
			return;
		string tipSource = GameDataDB.TipDB.GetData(4).TipText;
		string str = TextMeshHelper.WarpWord(tipSource, 999);
		// Same arguments as the gold tip, using the SP value.
		int baseValue = m_pTempCitizenData.citizenAttr.final.sp;//基礎值

		str = string.Format(str, WelriNia.ConvertProduceAbilityWithPlusSign(m_pTempCitizenData.citizenAttr.final.sp), WelriNia.ConvertProduceAbilityWithPlusSign(baseValue), 0);
		m_tipScript.ShowTip(str, uiItem.transform.position);
	}

	private void OnGoProduceButtonClick(tk2dUIItem uiItem)
	{
		// If the citizen record is missing the method returns without closing anything. Otherwise
		// it selects the workplace tile and moves the camera there when the building exists.
		S_CitizenData pCitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CititzenGUID, out pCitizenData);
		if (pCitizenData == null)
		{
			Debug.Log("GUID: " + m_CititzenGUID + "pCitizenData not Find!");
			return;
		}

		int bizGUID = pCitizenData.bizGUID;
		Building bizBuilding = Project2App.instance.mapManager.FindBuilding(bizGUID);
		if (bizBuilding != null)
		{
			bizBuilding.LocatedTile.OnSelect();
			Mit2DCamera.MoveToBuilding(bizGUID, null);
		}
		// Closes this panel and every registered UI, even if no building was found.
		CloseEX();
		CloseOpenUI();
	}

	private void OnGoBunkerButtonClick(tk2dUIItem uiItem)
	{
		// Mirrors the produce handler, using the bunker GUID.
		S_CitizenData pCitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CititzenGUID, out pCitizenData);
		if (pCitizenData == null)
		{
			Debug.Log("GUID: " + m_CititzenGUID + "pCitizenData not Find!");
			return;
		}

		int bunkerGUID = pCitizenData.bunkerGUID;
		Building bunkerBuilding = Project2App.instance.mapManager.FindBuilding(bunkerGUID);
		if (bunkerBuilding != null)
		{
			bunkerBuilding.LocatedTile.OnSelect();
			Mit2DCamera.MoveToBuilding(bunkerGUID, null);
		}
		CloseEX();
		CloseOpenUI();
	}
}
