/*
 * Runs one barrack citizen slot through a set of child objects found by fixed paths. Init must run
 * first: it looks up every child under the given object, sets their starting visibility, and hooks
 * the click handler. SetData follows a citizen GUID through the role's citizenData map to its
 * template and fills the icon, star, level and frame; any missing link falls back to SetEmpty.
 * SetSlotType decides clickability and which placeholder or overlay shows. Clicking a filled slot
 * in another player's barrack opens a stats panel, records it on the GUIBarrack singleton, and
 * fills in values and quality sprites.
 */
using System;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

public class cUI_BarrackSlot
{
	public ENUM_BarrackNewSlotType m_SlotType { get; private set; }

	public tk2dUIItem m_Base;

	public tk2dTextMesh m_TextSlotNumber;

	public GameObject m_MainContent;

	public tk2dSprite m_SpriteSoldier;

	public tk2dSprite m_SpriteSoldierExist;

	public tk2dSprite m_SpriteSoldierNull;

	public tk2dSprite m_SpriteStar;

	public TextMeshPro m_LVText;

	public tk2dTextMesh m_TextDebugGUID;

	public GameObject m_SelectContent;

	public tk2dUIItem m_ButtonCancel;

	public tk2dUIItem m_ButtonFight;

	public tk2dSprite m_SpriteDisable;

	public GameObject m_CitizenSimpleMsgObj;

	/// <summary>
	/// Holds the citizen GUID once SetData succeeds, and -1 after SetEmpty.
	/// </summary>
	public int m_GUID;

	public bool m_MyOwnBarrack;

	/// <summary>
	/// Null whenever the slot is empty; the click handler uses this to decide whether to show
	/// stats.
	/// </summary>
	public S_CitizenData m_pCitizenData;

	public void Init(GameObject GameObjectParent)
	{
		this.m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		this.m_MainContent = GameObjectParent.transform.Find("ButtonGraphic/MainContent").gameObject;
		this.m_MainContent.SetActive(true);
		this.m_SpriteSoldier = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteSoldier").GetComponent<tk2dSprite>();
		this.m_SpriteSoldier.gameObject.SetActive(true);
		this.m_SpriteSoldierExist = GameObjectParent.transform.Find("ButtonGraphic/SpriteSoldierExist").GetComponent<tk2dSprite>();
		this.m_SpriteSoldierExist.gameObject.SetActive(false);
		this.m_SpriteSoldierNull = GameObjectParent.transform.Find("ButtonGraphic/SpriteSoldierNull").GetComponent<tk2dSprite>();
		this.m_SpriteSoldierNull.gameObject.SetActive(true);
		this.m_SpriteStar = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteStar").GetComponent<tk2dSprite>();
		this.m_SpriteStar.gameObject.SetActive(true);
		this.m_LVText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LvText").GetComponent<TextMeshPro>();
		this.m_TextDebugGUID = GameObjectParent.transform.Find("ButtonGraphic/MainContent/TextDebugGUID").GetComponent<tk2dTextMesh>();
		// Placeholder debug text that stays until SetData clears and hides it.
		this.m_TextDebugGUID.text = "GUID 0";
		this.m_SelectContent = GameObjectParent.transform.Find("ButtonGraphic/SelectContent").gameObject;
		this.m_SelectContent.SetActive(false);
		this.m_SpriteDisable = GameObjectParent.transform.Find("ButtonGraphic/SpriteDisable").GetComponent<tk2dSprite>();
		this.m_SpriteDisable.gameObject.SetActive(false);
		this.m_CitizenSimpleMsgObj = GameObjectParent.transform.Find("ButtonGraphic/CitizenSimpleMsg").gameObject;
		this.m_CitizenSimpleMsgObj.SetActive(false);
		// Subscribed once here, so calling Init again on the same slot adds a second handler call
		// per click.
		this.m_Base.OnClickUIItem += new Action<tk2dUIItem>(this.OnVisitShowCitizenData);
	}

	public void SetData(int citizenGUID, C_RoleDataEx roleDataEx, bool isMyOwnBarrack)
	{
		string text = null;
		this.m_MyOwnBarrack = isMyOwnBarrack;
		// A negative GUID means the slot has no citizen.
		if (citizenGUID < 0)
		{
			this.SetEmpty();
			return;
		}
		// The result goes straight into the field; a miss is caught by the null check that
		// follows.
		roleDataEx.citizenData.TryGetValue(citizenGUID, out this.m_pCitizenData);
		if (this.m_pCitizenData == null)
		{
			this.SetEmpty();
			return;
		}
		// A citizen whose template is missing is also shown as empty.
		S_Citizen_Tmp data = GameDataDB.CitizenDB.GetData(this.m_pCitizenData.tmpID);
		if (data == null)
		{
			this.SetEmpty();
			return;
		}
		// The GUID is set only after every lookup succeeds; the failing paths leave the -1 from
		// SetEmpty.
		this.m_GUID = citizenGUID;
		// A missing sprite only logs a warning; the rest of the slot is still filled.
		if (!this.m_SpriteSoldier.SetSprite(data.ResID))
		{
			Debug.LogWarning("Resources can't find! CitizenTempleteID: " + data.GUID + ", ResID: " + data.ResID);
		}
		this.m_SpriteSoldierExist.gameObject.SetActive(true);
		text = "Icon_Star" + data.StarLV.ToString();
		this.m_SpriteStar.SetSprite(text);
		this.m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), this.m_pCitizenData.normalLV);
		text = "Frame1_Star" + data.StarLV.ToString();
		// The star-based frame goes on the "exists" sprite, which was just made visible.
		this.m_SpriteSoldierExist.SetSprite(text);
		this.m_TextDebugGUID.text = "";
		this.m_TextDebugGUID.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears m_pCitizenData, so a later click on the empty slot shows no stats.
	/// </summary>
	public void SetEmpty()
	{
		// Both the filled frame and the null placeholder are hidden; SetSlotType(Add) shows the
		// placeholder again.
		this.m_GUID = -1;
		this.m_pCitizenData = null;
		this.m_MainContent.SetActive(false);
		this.m_SpriteSoldierExist.gameObject.SetActive(false);
		this.m_SpriteSoldierNull.gameObject.SetActive(false);
	}

	public void SetSlotType(ENUM_BarrackNewSlotType emType)
	{
		this.m_SlotType = emType;
		// The button and overlays are reset before the switch; m_SpriteSoldierNull is not reset,
		// so Normal and Empty keep its previous state.
		this.m_Base.enabled = false;
		this.m_MainContent.SetActive(false);
		this.m_SpriteDisable.gameObject.SetActive(false);
		// Normal and Add are clickable; Lock shows the disable overlay and stays unclickable;
		// Empty and unlisted values leave the reset state.
		switch (emType)
		{
		default:
			return;
		case ENUM_BarrackNewSlotType.Normal:
			this.m_Base.enabled = true;
			this.m_MainContent.SetActive(true);
			return;
		case ENUM_BarrackNewSlotType.Add:
			this.m_Base.enabled = true;
			this.m_SpriteSoldierNull.gameObject.SetActive(true);
			return;
		case ENUM_BarrackNewSlotType.Lock:
			this.m_SpriteSoldierNull.gameObject.SetActive(false);
			this.m_SpriteDisable.gameObject.SetActive(true);
			return;
		case ENUM_BarrackNewSlotType.Empty:
			return;
		}
	}

	private void OnVisitShowCitizenData(tk2dUIItem clickedUIItem)
	{
		// Only another player's barrack with loaded data opens the stats panel.
		if (this.m_MyOwnBarrack)
		{
			return;
		}
		if (this.m_pCitizenData == null)
		{
			return;
		}
		this.m_CitizenSimpleMsgObj.SetActive(true);
		Singleton<GUIBarrack>.instance.m_NowEnableCitizenSimpleMsgObj = this.m_CitizenSimpleMsgObj;
		// The singleton records the open panel and the slot button that opened it.
		Singleton<GUIBarrack>.instance.m_NowSlotButtonBase = this.m_Base.gameObject;
		this.SetSimpleMsgValue("Hp", this.m_pCitizenData.maxHP);
		this.SetSimpleMsgValue("Atk", this.m_pCitizenData.attack);
		this.SetSimpleMsgValue("Def", this.m_pCitizenData.defense);
		this.SetSimpleMsgQuility("Hp", this.m_pCitizenData.quility_MaxHP);
		this.SetSimpleMsgQuility("Atk", this.m_pCitizenData.quility_Attack);
		this.SetSimpleMsgQuility("Def", this.m_pCitizenData.quility_Defense);
	}

	private void SetSimpleMsgValue(string typeName, int value)
	{
		// typeName picks the stat branch, so "Hp" writes to "AttributeIconContent/Hp/ValueText".
		string path = string.Format("AttributeIconContent/{0}/ValueText", typeName);
		this.m_CitizenSimpleMsgObj.transform.Find(path).GetComponent<TextMesh>().text = value.ToString();
	}

	private void SetSimpleMsgQuility(string typeName, int quility)
	{
		string path = string.Format("AttributeIconContent/{0}/QuilitySprite", typeName);
		// GUISummonResult turns the quality number into the sprite name used for the stat's
		// quality icon.
		string quilitySpriteName = GUISummonResult.GetQuilitySpriteName(quility);
		this.m_CitizenSimpleMsgObj.transform.Find(path).GetComponent<tk2dSprite>().SetSprite(quilitySpriteName);
	}
}
