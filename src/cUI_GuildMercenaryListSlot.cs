/*
 * Fills one row of a guild mercenary list from a MercenaryData record. SetData looks up the
 * citizen template by tmpID, then writes the sprites, level, cost and stat texts, each stat with
 * its quality sprite. Last, it asks the guild menu's mercenary panel whether this roleDBID is
 * already hired and greys the row through SetCitizenDisable if so.
 */
using UnityEngine;
using TMPro;

public class cUI_GuildMercenaryListSlot : MonoBehaviour
{
	/// <summary>
	/// Stays -1 until SetData gets past the template check; a missing template returns before this
	/// is written, so the slot keeps its previous ID.
	/// </summary>
	public int m_roleDBID = -1;

	public tk2dSprite	m_Frame;
	public tk2dSprite	m_CitizenIcon;
	public tk2dSprite	m_CitizenMask;
	public tk2dSprite	m_StarIcon;
	public TextMeshPro	m_LVText;
	public TextMeshPro	m_CostText;
	public TextMesh		m_HPText;
	public tk2dSprite	m_HPQuilitySprite;
	public TextMesh		m_AttackText;
	public tk2dSprite   m_AttackQuilitySprite;
	public TextMesh		m_DefenseText;
	public tk2dSprite   m_DefenseQuilitySprite;
	public SmartTextMesh	m_RoleName;
	public GameObject	m_SelectContent;				//!< 顯示選中
	public tk2dUIItem	m_ItemButton;

	public tk2dTextMesh	m_TextDebugDBID;

	public bool m_Disable;

	public void SetData(MercenaryData mercenayrData)
	{
		var templateData = GameDataDB.CitizenDB.GetData(mercenayrData.tmpID);
		if (templateData == null)
		{
			WelriNia.DebugErrorLogForUnityEditor("SetData - can't find citizen template");
			return;
		}


		m_roleDBID = mercenayrData.roleDBID;

		m_TextDebugDBID.text = "";
		m_TextDebugDBID.gameObject.SetActive(false);

		if (!m_CitizenIcon.SetSprite(templateData.ResID))
		{
			Debug.LogWarning("Resources can't find! CitizenTempleteID: " + templateData.GUID +
				", ResID: " + templateData.ResID);
		}

		// Frame and star sprites are picked by name from the template's StarLV, e.g. StarLV 3
		// gives "Frame1_Star3" and "Icon_Star3".
		string resName = "Frame1_Star" + templateData.StarLV.ToString();
		m_Frame.SetSprite(resName);

		resName = "Icon_Star" + templateData.StarLV.ToString();
		m_StarIcon.SetSprite(resName);

		m_LVText.text	= string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), mercenayrData.normalLV);
		m_CostText.text	= string.Format("{0:N0}", mercenayrData.cost);

		m_HPText.text		= string.Format("{0:N0}", mercenayrData.maxHP);
		m_HPQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(mercenayrData.quility_MaxHP));

		// Attack is shown as a per-second value that WelriNia.GetAttackDPS derives from the
		// template and the raw attack, not as the raw attack itself.
		m_AttackText.text		= string.Format("{0:N0} /s", WelriNia.GetAttackDPS(templateData, mercenayrData.attack));
		m_AttackQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(mercenayrData.quility_Attack));

		m_DefenseText.text	= string.Format("{0:N0}", mercenayrData.defense);
		m_DefenseQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(mercenayrData.quility_Defense));

		m_RoleName.UnwrappedText	= mercenayrData.roleName;

		// The hired state is read on every SetData call, so reusing a slot for another mercenary
		// also resets its mask and button.
		if (Singleton<GUIGuildMenu>.instance.m_GuildMercenary.CheckIfMercenaryHired(m_roleDBID))
		{
			SetCitizenDisable(true);
		}
		else
		{
			SetCitizenDisable(false);
		}
	}

	/// <summary>
	/// Mask and button always change together, so a hired mercenary is both shaded and not
	/// clickable; passing false reverses both.
	/// </summary>
	private void SetCitizenDisable(bool isDisable)
	{
		m_CitizenMask.gameObject.SetActive(isDisable);
		m_ItemButton.enabled = !isDisable;
	}
}
