/*
 * Keeps a scrolling chat list of guild, zone and shared-combat messages. Each Add method clones a
 * slot from a reference and places it at the reference position. Through ResetSlotPos it pushes
 * every earlier slot down by the new slot's height, so the newest message sits at the top.
 * m_ListLength tracks the summed slot heights and is copied to the scroll area's content length.
 * Past 100 slots the oldest one is destroyed and its height is taken off.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChannelScrollableArea : MonoBehaviour
{

	public cUI_ChannelMessageSlot m_SlotRefObj;
	public cUI_GuildChannelRecordSlot m_RecordSlotRefObj;
	public tk2dUIScrollableArea m_ScrollableArea;
	
	/// <summary>
	/// Sum of the heights of all slots in m_SlotList; slots 40 and 60 high give 100.
	/// </summary>
	private float m_ListLength;
	/// <summary>
	/// Grows by one per added slot and is never reduced on delete, so slot names stay distinct; it
	/// is also passed to each slot's setter.
	/// </summary>
	private int m_SlotCounter;
	private List<cUI_ChannelBaseSlot> m_SlotList = new List<cUI_ChannelBaseSlot>();

	

	protected virtual void Awake() 
	{
		m_ListLength = 0;
		m_SlotCounter = 0;
		
	}
	
	void Start () {
		
	}

	public void CreateGuildList(List<S_GuildMessageData> messageData)
	{
		for (int i=0;i<messageData.Count;i++)
		{
			// Messages that carry a shared combat history get a record slot; the others get a
			// plain message slot.
			if(messageData[i].shareCombatHistory == null)
			{
				AddGuildMessage(messageData[i]);
			}
			else
			{
				AddShareCombatMessage(messageData[i]);
			}
		}
	}


	public void CreateZoneList(List<S_ZoneMessageData> messageData)
	{
		for (int i=0;i<messageData.Count;i++)
		{
			AddZoneMessage(messageData[i]);
		}
	}

	private cUI_ChannelMessageSlot CreateMessageSlot()
	{

		cUI_ChannelMessageSlot newSlot = Instantiate(m_SlotRefObj);
		newSlot.name = m_SlotRefObj.name + m_SlotCounter;
		newSlot.transform.parent = m_SlotRefObj.transform.parent;
		newSlot.transform.localScale = m_SlotRefObj.transform.localScale;
		newSlot.transform.localPosition = new Vector3(m_SlotRefObj.transform.localPosition.x, m_SlotRefObj.transform.localPosition.y, m_SlotRefObj.transform.localPosition.z);
		newSlot.gameObject.SetActive(true);
		
		return newSlot;

	}

	private cUI_GuildChannelRecordSlot CreateRecordSlot()
	{
		
		cUI_GuildChannelRecordSlot newSlot = Instantiate(m_RecordSlotRefObj);
		// Record slots take name, parent, scale and position from the message slot reference, so
		// both kinds line up in the same column.
		newSlot.name = m_SlotRefObj.name + m_SlotCounter;
		newSlot.transform.parent = m_SlotRefObj.transform.parent;
		newSlot.transform.localScale = m_SlotRefObj.transform.localScale;
		newSlot.transform.localPosition = new Vector3(m_SlotRefObj.transform.localPosition.x, m_SlotRefObj.transform.localPosition.y, m_SlotRefObj.transform.localPosition.z);
		newSlot.gameObject.SetActive(true);
		
		return newSlot;
		
	}

	
	private void DeleteSlot()
	{
		// Index 0 is the oldest slot, and newer slots push older ones down, so it is the lowest
		// one. Removing it needs no repositioning of the rest.
		cUI_ChannelBaseSlot removeSlot = m_SlotList[0];
		
		tk2dSlicedSprite removeSprite = removeSlot.transform.GetComponent<tk2dSlicedSprite>();
		
		m_ListLength -= removeSprite.dimensions.y;
		
		m_SlotList.Remove(removeSlot);
		Destroy(removeSlot.gameObject);
	}

	public void AddGuildMessage(S_GuildMessageData message)
	{
		
		bool needDisable = false;
		// An inactive list is switched on for the add and switched back off afterwards.
		if (!base.gameObject.activeInHierarchy)
		{
			needDisable = true;
			base.gameObject.SetActive(true);
		}
		
		cUI_ChannelMessageSlot newSlot = CreateMessageSlot();
		// A positive role ID marks a player message; any other ID makes a note slot.
		if(message.roleDBID > 0)
		{
			newSlot.SetGuildData(message, m_SlotCounter, ENUM_GUILD_CHANNEL_SLOT_TYPE.MESSAGE);
		}
		else
		{
			newSlot.SetGuildData(message, m_SlotCounter, ENUM_GUILD_CHANNEL_SLOT_TYPE.NOTE);
		}
		
		// ResetSlotPos runs before the slot is added to the list, so only the older slots move and
		// the new one stays at the reference position.
		ResetSlotPos(newSlot);
		
		m_SlotList.Add(newSlot);
		
		m_ScrollableArea.ContentLength = m_ListLength;
		
		m_SlotCounter++;
		
		if(needDisable)
		{
			base.gameObject.SetActive(false);
		}
		
		// Trimming comes after the add, so the list briefly holds 101 slots before the oldest is
		// dropped.
		if(m_SlotList.Count > 100)
		{
			DeleteSlot();
			m_ScrollableArea.ContentLength = m_ListLength;
		}
	}

	public void AddZoneMessage(S_ZoneMessageData message)
	{
		
		bool needDisable = false;
		if (!base.gameObject.activeInHierarchy)
		{
			needDisable = true;
			base.gameObject.SetActive(true);
		}
		
		cUI_ChannelMessageSlot newSlot = CreateMessageSlot();
		newSlot.SetZoneData(message, m_SlotCounter);
		
		ResetSlotPos(newSlot);
		
		m_SlotList.Add(newSlot);
		
		m_ScrollableArea.ContentLength = m_ListLength;
		
		m_SlotCounter++;
		
		if(needDisable)
		{
			base.gameObject.SetActive(false);
		}
		
		if(m_SlotList.Count > 100)
		{
			DeleteSlot();
			m_ScrollableArea.ContentLength = m_ListLength;
		}
	}

	public void AddShareCombatMessage(S_GuildMessageData message)
	{
		
		bool needDisable = false;
		if (!base.gameObject.activeInHierarchy)
		{
			needDisable = true;
			base.gameObject.SetActive(true);
		}
		
		cUI_GuildChannelRecordSlot newSlot = CreateRecordSlot();
		newSlot.SetData(message.shareCombatHistory, m_SlotCounter);
		
		ResetSlotPos(newSlot);
		
		m_SlotList.Add( newSlot );
		
		m_ScrollableArea.ContentLength = m_ListLength;
		
		m_SlotCounter++;
		
		if(needDisable)
		{
			base.gameObject.SetActive(false);
		}
		
		if(m_SlotList.Count > 100)
		{
			DeleteSlot();
			m_ScrollableArea.ContentLength = m_ListLength;
		}
	}


	private void ResetSlotPos(cUI_ChannelBaseSlot slot)
	{

		tk2dSlicedSprite newSprite = slot.transform.GetComponent<tk2dSlicedSprite>();
		Vector2 addSize = newSprite.dimensions;
		float moveDown = addSize.y;

		m_ListLength += addSize.y;

		foreach (cUI_ChannelBaseSlot currentSlot in m_SlotList)
		{
			Component comp = currentSlot;
			Vector3 temp = comp.transform.localPosition;
			temp.y -= moveDown;
			comp.transform.localPosition = temp;
		}
	}

	public void UpdateSlotsTime()
	{
		foreach(cUI_ChannelBaseSlot slot in m_SlotList)
		{
			slot.UpdateTime();
		}
	}

}
