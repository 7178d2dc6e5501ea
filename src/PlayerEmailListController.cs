/*
 * Fills the email dropdown of EmailChooseMenu. SetData replaces the source list, and
 * CustomizeListObject hands each EmailInfoSlot the list and its index. A row click reports back to
 * the EmailChooseMenu singleton, which updates the current email and moves the highlight.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlayerEmailListController : DynamicListController
{
	#region General Member
	public tk2dSprite m_ArrowTop;
	public tk2dSprite m_ArrowBottom;
	#endregion
	#region General Functions
	protected override void CustomizeListObject(Transform contentRoot, int itemId)
	{
		base.CustomizeListObject(contentRoot, itemId);
		contentRoot.gameObject.GetComponent<EmailInfoSlot>().SetEmailData(m_DisplayData, itemId);
	}
	protected override void ClearListObject(Transform contentRoot)
	{
		base.ClearListObject(contentRoot);
	}
	public override void UpdateListGraphics()
	{
		base.UpdateListGraphics();
		// Arrow visibility uses the same scroll-value rules as the event list.
		m_ArrowTop.gameObject.SetActive(true);
		m_ArrowBottom.gameObject.SetActive(true);
		if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
		{
			m_ArrowTop.gameObject.SetActive(false);
			m_ArrowBottom.gameObject.SetActive(false);
			return;
		}
		if (m_ScrollableArea.Value <= 0f)
		{
			m_ArrowTop.gameObject.SetActive(false);
			return;
		}
		if (m_ScrollableArea.Value >= 1f)
		{
			m_ArrowBottom.gameObject.SetActive(false);
			return;
		}
	}
	public override int GetDisplayDataCount()
	{
		return m_DisplayData.Count;
	}
	/// <summary>
	/// Stores the caller's list reference; InitEmailData passes the candidate emails.
	/// </summary>
	public void SetData(List<string> emailList)
	{
		m_DisplayData = emailList;
	}
	#endregion
	#region Special Functions
	private List<string> m_DisplayData = new List<string>();
	#endregion
}

public class EmailInfoSlot : MonoBehaviour
{
	public TextMesh m_EmailText;
	public tk2dUIItem m_chooseEmailButton;
	public GameObject m_Light;
	private string m_Email;

	/// <summary>
	/// Lights the row whose email matches the menu's current email.
	/// </summary>
	public void SetEmailData(List<string> m_DisplayData, int itemId)
	{
		string emailstring = m_DisplayData[itemId];
		m_Email = emailstring;
		m_chooseEmailButton.OnClickUIItem += ChooseTheEmail;
		m_EmailText.text = m_Email;
		if (emailstring == EmailChooseMenu.instance.m_CurrentEmail)
		{
			m_Light.SetActive(true);
		}
		else
		{
			m_Light.SetActive(false);
		}
	}
	
	/// <summary>
	/// Updates the menu's current email and makes this row's light the only one shown.
	/// </summary>
	public void ChooseTheEmail(tk2dUIItem clickedUIItem)
	{
		EmailChooseMenu.instance.SetCurrentEmail(m_Email);
		EmailChooseMenu.instance.SetNowLightObj(m_Light);
	}
}
