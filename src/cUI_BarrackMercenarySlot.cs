/*
 * Fills and shows a barrack slot that holds a mercenary, as a subclass of the citizen slot.
 * SetSlotType first hides the add icon, lock text and main content, resets the frame and disables
 * the button, then turns on only what ADD, LOCK or HIRED needs. SetData fills the icon, star,
 * level and frame from the mercenary record and its citizen template, and hooks the click handler.
 * A click does something only when viewing another player's barrack with data set: it opens the
 * attached stats panel, registers it with the GUIBarrack singleton, and fills in the HP, attack
 * and defense values and quality sprites by child path.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class cUI_BarrackMercenarySlot : cUI_CitizenSlot
{
	public ENUM_BARRACK_MERCENARY_SLOT_TYPE m_SlotType { get; private set; }

	public tk2dSprite m_AddIcon;

	public TextMesh m_LockText;

	/// <summary>
	/// Comes from the mercenary's fromRoleDBID in SetData; the ADD and LOCK slot types set it to
	/// -1.
	/// </summary>
	public int m_RoleDBID;

	public bool m_MyOwnBarrack;

	private S_MercenaryIn m_MercenaryData;

	public GameObject m_CitizenSimpleMsgObj;

	protected virtual void Awake()
	{
	}

	public void SetData(S_MercenaryIn mercenaryData, bool isMyOwnBarrack)
	{
		this.m_MyOwnBarrack = isMyOwnBarrack;
		// Stored before the template check, so the record stays set even when the early return
		// below skips the visuals.
		this.m_MercenaryData = mercenaryData;
		string text = null;
		S_Citizen_Tmp data = GameDataDB.CitizenDB.GetData(mercenaryData.tmpID);
		if (data == null)
		{
			return;
		}
		this.m_RoleDBID = mercenaryData.fromRoleDBID;
		if (!this.m_IconSprite.SetSprite(data.ResID))
		{
			Debug.LogWarning("Resources can't find! CitizenTempleteID: " + data.GUID + ", ResID: " + data.ResID);
		}
		// Sprite names come from the star level; StarLV 3 gives "Icon_Star3" here and
		// "Frame1_Star3" for the frame.
		text = "Icon_Star" + data.StarLV.ToString();
		this.m_StarIcon.SetSprite(text);
		// The localized label goes inside a <sub> tag ahead of the level number, so level 12 shows
		// as the subscripted label followed by 12.
		this.m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), mercenaryData.normalLV);
		text = "Frame1_Star" + data.StarLV.ToString();
		this.m_Frame.SetSprite(text);
		// The handler is attached on every SetData call.
		this.m_ItemButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnVisitShowMercenaryData);
		// The panel is looked up only if that child exists; otherwise m_CitizenSimpleMsgObj keeps
		// its earlier value, and the click handler uses it directly.
		if (base.transform.Find("CitizenSimpleMsg") != null)
		{
			this.m_CitizenSimpleMsgObj = base.transform.Find("CitizenSimpleMsg").gameObject;
			this.m_CitizenSimpleMsgObj.SetActive(false);
		}
		if (!isMyOwnBarrack)
		{
			// For the player's own barrack this leaves the button in whatever enabled state
			// SetSlotType set.
			this.m_ItemButton.enabled = true;
		}
		this.m_DebugText.text = "";
		this.m_DebugText.gameObject.SetActive(false);
	}

	public void SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE emType)
	{
		this.m_SlotType = emType;
		// Everything is reset first, so each case turns on only its own elements; an unlisted type
		// leaves a blank, unclickable slot.
		this.m_MainContent.SetActive(false);
		this.m_AddIcon.gameObject.SetActive(false);
		this.m_LockText.gameObject.SetActive(false);
		this.m_Frame.color = Color.white;
		this.m_Frame.SetSprite("Frame1_new");
		this.m_ItemButton.enabled = false;
		switch (emType)
		{
		default:
			return;
		case ENUM_BARRACK_MERCENARY_SLOT_TYPE.ADD:
			this.m_AddIcon.gameObject.SetActive(true);
			this.m_ItemButton.enabled = true;
			this.m_RoleDBID = -1;
			return;
		case ENUM_BARRACK_MERCENARY_SLOT_TYPE.LOCK:
		{
			this.m_LockText.gameObject.SetActive(true);
			Color color = this.m_Frame.color;
			// Because the frame was reset to white above, halving the alpha always gives 0.5 and
			// does not build up over repeated calls.
			color.a /= 2f;
			this.m_Frame.color = color;
			this.m_RoleDBID = -1;
			return;
		}
		case ENUM_BARRACK_MERCENARY_SLOT_TYPE.HIRED:
			this.m_MainContent.SetActive(true);
			this.m_ItemButton.enabled = true;
			return;
		}
	}

	public void SetLockTextLv(int Lv)
	{
		// String 3562 is a format string whose placeholder takes the unlock level.
		this.m_LockText.text = string.Format(GameDataDB.StrID(3562), Lv);
	}

	private void OnVisitShowMercenaryData(tk2dUIItem clickedUIItem)
	{
		if (this.m_MyOwnBarrack)
		{
			return;
		}
		if (this.m_MercenaryData == null)
		{
			return;
		}
		// m_CitizenSimpleMsgObj is set only when SetData found the panel child.
		this.m_CitizenSimpleMsgObj.SetActive(true);
		// The singleton keeps the open panel and the button that opened it.
		Singleton<GUIBarrack>.instance.m_NowEnableCitizenSimpleMsgObj = this.m_CitizenSimpleMsgObj;
		Singleton<GUIBarrack>.instance.m_NowSlotButtonBase = this.m_ItemButton.gameObject;
		this.SetSimpleMsgValue("Hp", this.m_MercenaryData.maxHP);
		this.SetSimpleMsgValue("Atk", this.m_MercenaryData.attack);
		this.SetSimpleMsgValue("Def", this.m_MercenaryData.defense);
		this.SetSimpleMsgQuility("Hp", this.m_MercenaryData.quility_MaxHP);
		this.SetSimpleMsgQuility("Atk", this.m_MercenaryData.quility_Attack);
		this.SetSimpleMsgQuility("Def", this.m_MercenaryData.quility_Defense);
	}

	private void SetSimpleMsgValue(string typeName, int value)
	{
		// For example, "Atk" resolves to "AttributeIconContent/Atk/ValueText" under the panel.
		string path = string.Format("AttributeIconContent/{0}/ValueText", typeName);
		this.m_CitizenSimpleMsgObj.transform.Find(path).GetComponent<TextMesh>().text = value.ToString();
	}

	private void SetSimpleMsgQuility(string typeName, int quility)
	{
		string path = string.Format("AttributeIconContent/{0}/QuilitySprite", typeName);
		// GUISummonResult maps the quality value to a sprite name, which is set on the matching
		// QuilitySprite child.
		string quilitySpriteName = GUISummonResult.GetQuilitySpriteName(quility);
		this.m_CitizenSimpleMsgObj.transform.Find(path).GetComponent<tk2dSprite>().SetSprite(quilitySpriteName);
	}
}
