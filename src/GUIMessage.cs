/*
 * Drives a three-tab message menu for attack history, defense history and mail. The selected
 * toggle index is cast to ENUM_MessageType. The menu then hides all three scrollable areas and
 * rebuilds only the chosen list: combat entries are filtered by GetCombatDataByFilter, sorted
 * newest first and handed to a BattleDynamicListController, while mail is gathered and sorted by
 * MailDynamicListController. Each controller creates slot wrappers once for its pooled rows and
 * fills a row by index from two parallel lists, display data and "is new" flags. Scrolling clears
 * persistent "new" marks for rows whose graphic sits inside the viewport collider. Button handlers
 * record the clicked data index so that later server-success callbacks can refresh that row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Robot;

[PrefabAttribute("Prefabs/HUD/Menu/MessageMenu")]
public class GUIMessage : Singleton<GUIMessage>
{
	/// <summary>
	/// Used twice, once for defense and once for attack history; Awake sets m_Type on each, and
	/// that type is passed to every slot's SetData.
	/// </summary>
	[Serializable]
	public class BattleDynamicListController : DynamicListController
	{
		/// <summary>
		/// One wrapper per pooled row, added in pool order by CreateListGraphics; rows are matched
		/// back to wrappers by comparing root transforms.
		/// </summary>
		public List<cUI_MessageBattleSlot> m_SlotList = new List<cUI_MessageBattleSlot>();

		public tk2dSprite m_ArrowTop;

		public tk2dSprite m_ArrowBottom;

		public ENUM_MessageType m_Type;

		/// <summary>
		/// InitAttackHistory and InitDefenseHistory assign the outer temp list itself here, so this
		/// reference shares the list that GetCombatDataByFilter clears and refills.
		/// </summary>
		public List<S_CombatHistory> m_DisplayData = new List<S_CombatHistory>();

		/// <summary>
		/// Parallel to m_DisplayData: CustomizeListObject indexes both lists with the same itemId,
		/// so InitIfIsNew must run after every change to m_DisplayData.
		/// </summary>
		public List<bool> m_IfIsNew = new List<bool>();

		/// <summary>
		/// Data index of the row whose button was pressed last, or -1. Share, revenge and bonus
		/// flows set it, and the success and confirm callbacks read it.
		/// </summary>
		private int m_NowClickID = -1;

		public override int GetDisplayDataCount()
		{
			return m_DisplayData.Count;
		}

		/// <summary>
		/// The template citizen slot is deactivated before the base pool is built. Each pooled row
		/// then receives six active copies laid out left to right, spaced by the collider width
		/// plus 4. For example, width 40 gives a step of 44, so the icons sit at x, x+44, and so on
		/// up to x+220.
		/// </summary>
		public override void CreateListGraphics()
		{
			GameObject citizenSlot = base.m_SlotRefObj.transform.Find("ButtonGraphic/AllCitizenContent/CitizenSlot").gameObject;
			DoSetActive(citizenSlot.transform, false);
			base.CreateListGraphics();
			Vector3 size = citizenSlot.GetComponent<BoxCollider>().size;
			Vector3 localPosition = citizenSlot.transform.localPosition;
			float step = size.x + 4f;
			int slotIndex = 0;
			foreach (Transform m_UnusedContentItem in base.m_UnusedContentItems)
			{
				for (int i = 0; i < 6; i++)
				{
					GameObject citizenIcon = UnityEngine.Object.Instantiate(citizenSlot);
					DoSetActive(citizenIcon.transform, true);
					// The index suffix keeps the copies distinguishable, for example CitizenSlot0
					// to CitizenSlot5.
					citizenIcon.transform.name = citizenSlot.transform.name + i;
					citizenIcon.transform.parent = m_UnusedContentItem.Find("ButtonGraphic/AllCitizenContent");
					citizenIcon.transform.localPosition = new Vector3(localPosition.x + i * step, localPosition.y, localPosition.z);
				}
				cUI_MessageBattleSlot slot = new cUI_MessageBattleSlot();
				slot.Init(m_UnusedContentItem.gameObject);
				// The slot ID is the row's position in the pool, not a data index.
				slot.m_SlotGUID = slotIndex;
				slot.m_ShareButton.OnClickUIItem += OnSlotShareButtonClick;
				slot.m_ReplayButton.OnClickUIItem += OnSlotReplayButtonClick;
				slot.m_RevengeButton.OnClickUIItem += OnSlotRevengeButtonClick;
				slot.m_DefBonusButton.OnClickUIItem += OnSlotBonusButtonClick;
				m_SlotList.Add(slot);
				slotIndex++;
			}
		}

		/// <summary>
		/// The base call binds itemId to a pooled row. The wrapper owning that row is then looked
		/// up; when no wrapper matches, FindIndex returns -1 and the guard skips filling.
		/// </summary>
		protected override void CustomizeListObject(Transform contentRoot, int itemId)
		{
			base.CustomizeListObject(contentRoot, itemId);
			int slotIndex = m_SlotList.FindIndex((cUI_MessageBattleSlot r) => r.m_Base.transform.Equals(contentRoot));
			if(slotIndex >= 0 && slotIndex < m_SlotList.Count)
				m_SlotList[slotIndex].SetData(m_DisplayData[itemId], m_Type, m_IfIsNew[itemId]);
		}

		/// <summary>
		/// Both arrows start visible. Both are hidden when the content fits the view. Otherwise
		/// only the top arrow is hidden at scroll value 0 or below, and only the bottom arrow at 1
		/// or above; a value of 0.5 leaves both shown.
		/// </summary>
		public override void UpdateListGraphics()
		{
			base.UpdateListGraphics();
			m_ArrowTop.gameObject.SetActive(true);
			m_ArrowBottom.gameObject.SetActive(true);
			if ((base.m_ScrollableArea.ContentLength <= base.m_ScrollableArea.VisibleAreaLength))
			{
				m_ArrowTop.gameObject.SetActive(false);
				m_ArrowBottom.gameObject.SetActive(false);
			}
			else if ((base.m_ScrollableArea.Value <= 0f))
			{
				m_ArrowTop.gameObject.SetActive(false);
			}
			else if ((base.m_ScrollableArea.Value >= 1f))
			{
				m_ArrowBottom.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Its signature matches OnScroll so it can be subscribed, but it always reads this
		/// controller's own area. Cached row k maps to data index m_FirstCachedItem + k; with a
		/// first cached item of 5, the third row is entry 7.
		/// </summary>
		public void CheckIfShowNew(tk2dUIScrollableArea scrollableArea)
		{
			Bounds bounds = base.m_ScrollableArea.gameObject.GetComponent<BoxCollider>().bounds;
			int offset = 0;
			using (List<Transform>.Enumerator enumerator = base.m_CachedContentItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					S_CombatHistory s_CombatHistory = this.m_DisplayData[(offset + base.m_FirstCachedItem)];
					if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewDefenseHistory(s_CombatHistory.combatDBID))
					{
						Transform buttonGraphic = enumerator.Current.Find("ButtonGraphic").transform;
						// Using the collider's own z means only the row's x and y decide whether
						// it counts as visible.
						Vector3 point = new Vector3(buttonGraphic.position.x, buttonGraphic.position.y, bounds.center.z);
						if (bounds.Contains(point))
						{
							// The mark is removed from saved game data and saved immediately.
							// m_IfIsNew is left unchanged, so the row's display only updates when
							// InitIfIsNew next runs.
							Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewDefenseHistory(s_CombatHistory.combatDBID);
							Project2App.instance.m_GameDataManager.SaveData();
						}
					}
					offset++;
				}
			}
		}

		/// <summary>
		/// Passing false marks every entry not new, which is what the attack list uses. Otherwise
		/// each entry's flag comes from the saved new-defense set.
		/// </summary>
		public void InitIfIsNew(bool checkData)
		{
			m_IfIsNew.Clear();
			foreach (S_CombatHistory item in m_DisplayData)
			{
				if (checkData)
				{
					if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewDefenseHistory(item.combatDBID))
						m_IfIsNew.Add(true);
					else
						m_IfIsNew.Add(false);
				}
				else
				{
					m_IfIsNew.Add(false);
				}
			}
		}

		/// <summary>
		/// Finds the cached row containing the clicked button with IsChildOf and converts its
		/// position to a data index. It only records that index; ShareReplaySuccess acts on it once
		/// the share completes.
		/// </summary>
		protected void OnSlotShareButtonClick(tk2dUIItem uiItem)
		{
			int offset = 0;
			int clickedOffset = -1;
			foreach (Transform m_CachedContentItem in base.m_CachedContentItems)
			{
				if (uiItem.transform.IsChildOf(m_CachedContentItem))
				{
					clickedOffset = offset;
					break;
				}
				offset++;
			}
			m_NowClickID = base.m_FirstCachedItem + clickedOffset;
			if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
				return;
			m_NowClickID = base.m_FirstCachedItem + clickedOffset;
		}

		/// <summary>
		/// Sets the SharedReplay flag on the recorded entry and saves. It then redraws the row,
		/// which is assumed to still be cached: its cached position is m_NowClickID minus
		/// m_FirstCachedItem, so index 7 with a first cached item of 5 means row 2.
		/// </summary>
		public void ShareReplaySuccess()
		{
			if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
				return;
			S_CombatHistory s_CombatHistory = m_DisplayData[m_NowClickID];
			s_CombatHistory.flag.SharedReplay = true;
			Project2App.instance.m_GameDataManager.SaveData();
			Transform mcontentItem = base.m_CachedContentItems[m_NowClickID - base.m_FirstCachedItem];
			m_SlotList.Find((cUI_MessageBattleSlot r) => r.m_Base.transform.Equals(mcontentItem)).SetData(s_CombatHistory, m_Type, m_IfIsNew[m_NowClickID]);
		}

		protected void OnSlotReplayButtonClick(tk2dUIItem uiItem)
		{
			ZalleNo.Log(MsgLv.ENUM_Combat, "OnSlotReplayButtonClick()");
		}

		/// <summary>
		/// Resolves the clicked row the same way, then opens a confirmation box naming the rival.
		/// OK starts a revenge fight, and Cancel clears the recorded index.
		/// </summary>
		protected void OnSlotRevengeButtonClick(tk2dUIItem uiItem)
		{
			int offset = 0;
			int clickedOffset = -1;
			foreach (Transform m_CachedContentItem in base.m_CachedContentItems)
			{
				if (uiItem.transform.IsChildOf(m_CachedContentItem))
				{
					clickedOffset = offset;
					break;
				}
				offset++;
			}
			m_NowClickID = base.m_FirstCachedItem + clickedOffset;
			if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
				return;
			S_CombatHistory s_CombatHistory = m_DisplayData[m_NowClickID];
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(138));
			Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(154), s_CombatHistory.rivalRoleName));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnRevengeOKClick);
			Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnRevengeCancelClick);
			Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(2009));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonIcon("Icon_Info_new");
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}

		protected void OnRevengeOKClick(tk2dUIItem uiItem)
		{
			if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
				return;
			S_CombatHistory s_CombatHistory = m_DisplayData[m_NowClickID];
			// Starts combat in revenge mode using the recorded entry's rival and combat IDs, with
			// the other arguments set to zero.
			JsonSlot_Combat.PrepareCombat(0, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Revenge, 0, s_CombatHistory.rivalRoleDBID, s_CombatHistory.combatDBID, 0u);
			Debug.Log("OnRevengeOKClick()");
		}

		protected void OnRevengeCancelClick(tk2dUIItem uiItem)
		{
			Debug.Log("OnRevengeCancelClick()");
			m_NowClickID = -1;
		}

		/// <summary>
		/// Checks each gift in the row's bonus template against the player's reward limits. The
		/// first gift that would exceed its limit opens a warning box and ends the loop. If every
		/// gift fits, the bonus is claimed at once.
		/// </summary>
		protected void OnSlotBonusButtonClick(tk2dUIItem uiItem)
		{
			int offset = 0;
			int clickedOffset = -1;
			foreach (Transform m_CachedContentItem in base.m_CachedContentItems)
			{
				if (uiItem.transform.IsChildOf(m_CachedContentItem))
				{
					clickedOffset = offset;
					break;
				}
				offset++;
			}
			int dataIndex = base.m_FirstCachedItem + clickedOffset;
			if (dataIndex < 0 || dataIndex >= m_DisplayData.Count)
				return;
			m_NowClickID = dataIndex;
			S_GiftBox_Tmp data = GameDataDB.GiftBoxDB.GetData(m_DisplayData[m_NowClickID].bonusTmpID);

			bool allGiftsFit = true;
			for (int i = 0; i < data.Gifts.Count; i++)
			{
				S_GiftData s_GiftData = data.Gifts[i];
				// For currency, stat-point, ticket and item gifts, the warning's OK still claims
				// through GetDefBonus. For citizens, the buttons offer the store or the citizen
				// list instead.
				if (!WelriNia.CheckRewardLimitEnough(s_GiftData.Type, s_GiftData.Count, s_GiftData.ID))
				{
					allGiftsFit = false;
					switch (s_GiftData.Type)
					{
					case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
					case ENUM_GiftType.ENUM_GiftType_Gold:
					case ENUM_GiftType.ENUM_GiftType_SP:
					case ENUM_GiftType.ENUM_GiftType_EP_STR:
					case ENUM_GiftType.ENUM_GiftType_EP_AGI:
					case ENUM_GiftType.ENUM_GiftType_EP_INT:
					case ENUM_GiftType.ENUM_GiftType_EP_ETC:
						Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
						Singleton<GUIOKCancelBox>.instance.SetMessage(WelriNia.GetRewardOverString(s_GiftData.Type, s_GiftData.ID));
						Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetDefBonus);
						Singleton<GUIOKCancelBox>.instance.OpenEX();
						// The user guide with ID 40 plays only for gold or SP overflow, and only
						// if it has not played before.
						if (s_GiftData.Type == ENUM_GiftType.ENUM_GiftType_Gold || s_GiftData.Type == ENUM_GiftType.ENUM_GiftType_SP)
						{
							if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
							{
								Singleton<GUIUserGuide>.instance.PlayByGUID(40);
							}
						}
						break;
					case ENUM_GiftType.ENUM_GiftType_Citizen:
						Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
						Singleton<GUIOKCancelBox>.instance.SetMessage(WelriNia.GetRewardOverString(s_GiftData.Type, s_GiftData.ID));
						Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(1424));
						Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));
						Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(SetCallStore);
						Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(SetCallCitizenList);
						Singleton<GUIOKCancelBox>.instance.OpenEX();
						break;
					case ENUM_GiftType.ENUM_GiftType_GachaTicket:
					case ENUM_GiftType.ENUM_GiftType_Item:
						Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
						Singleton<GUIOKCancelBox>.instance.SetMessage(WelriNia.GetRewardOverString(s_GiftData.Type, s_GiftData.ID));
						Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetDefBonus);
						Singleton<GUIOKCancelBox>.instance.OpenEX();
						break;
					}
					// This break leaves the for loop, so at most one warning box opens even when
					// several gifts are over their limits.
					break;
				}
			}
			// Only reached with true when no gift failed its limit check.
			if(allGiftsFit)
				GetDefBonus(null);
		}

		/// <summary>
		/// Sends the claim request for the recorded row. The wait indicator appears only when the
		/// request call returns true; the reply comes back through GetDefBonusSuccess.
		/// </summary>
		private void GetDefBonus(tk2dUIItem uiItem)
		{
			if (JsonSlot_Combat.GetCombatDefBonus(m_DisplayData[m_NowClickID].combatDBID))
				Singleton<GUIWaitServerResponse>.instance.Show();
		}

		/// <summary>
		/// Shows a pop message for the first gift of the template only, sets bonusTmpID to -1, and
		/// redraws the cached row as a defense entry. If the template is missing, it shows a
		/// message box and changes nothing.
		/// </summary>
		public void GetDefBonusSuccess()
		{
			S_CombatHistory s_CombatHistory = m_DisplayData[m_NowClickID];
			S_GiftBox_Tmp data = GameDataDB.GiftBoxDB.GetData(s_CombatHistory.bonusTmpID);
			if (data == null)
			{
				Singleton<GUIMessageBox>.instance.Show("無法取得禮包樣版", "GetRewardSuccess Failed!", ENUM_MessageBoxType.OK);
				return;
			}
			S_GiftData s_GiftData = data.Gifts[0];
			GUIHUD.instance.AddPopMessage(s_GiftData.Type, s_GiftData.ID, s_GiftData.Count, data.CitizenGUID);
			s_CombatHistory.bonusTmpID = -1;
			Transform mcontentItem = base.m_CachedContentItems[m_NowClickID - base.m_FirstCachedItem];
			m_SlotList.Find((cUI_MessageBattleSlot r) => r.m_Base.transform.Equals(mcontentItem)).SetData(s_CombatHistory, ENUM_MessageType.Defense, m_IfIsNew[m_NowClickID]);
		}

		/// <summary>
		/// Both redirect handlers set a flag on the GUIMissionListMenu singleton and close that
		/// menu; they do not touch this menu's own m_callStore or m_callCitizenList.
		/// </summary>
		public void SetCallStore(tk2dUIItem uiItem)
		{
			Singleton<GUIMissionListMenu>.instance.m_callStore = true;
			Singleton<GUIMissionListMenu>.instance.CloseEX();
		}

		public void SetCallCitizenList(tk2dUIItem uiItem)
		{
			Singleton<GUIMissionListMenu>.instance.m_callCitizenList = true;
			Singleton<GUIMissionListMenu>.instance.CloseEX();
		}

		/// <summary>
		/// Exposes the base pool's first cached data index so callers can read or restore the
		/// scroll window position.
		/// </summary>
		public int GetFirstCachedItem()
		{
			return base.m_FirstCachedItem;
		}

		public void SetFirstCachedItem(int index)
		{
			base.m_FirstCachedItem = index;
		}
	}

	[Serializable]
	public class MailDynamicListController : DynamicListController
	{
		/// <summary>
		/// Orders mail by sendTime with the later time first. For example, a mail sent at 10:00
		/// sorts before one sent at 09:00, and equal times compare as 0.
		/// </summary>
		public class TopPriorityComparer : IComparer<MailShowData>
		{
			public int Compare(MailShowData x, MailShowData y)
			{
				int result = 0;
				DateTime sendTime = x.mailData.sendTime;
				DateTime sendTime2 = y.mailData.sendTime;
				if (sendTime < sendTime2)
				{
					result = 1;
				}
				else if (sendTime > sendTime2)
				{
					result = -1;
				}
				else
				{
					result = 0;
				}
				return result;
			}
		}

		public List<bool> m_IfIsNew = new List<bool>();

		public List<cUI_MessageMailSlot> m_SlotList = new List<cUI_MessageMailSlot>();

		public tk2dSprite m_ArrowTop;

		public tk2dSprite m_ArrowBottom;

		public List<MailShowData> m_DisplayData = new List<MailShowData>();

		/// <summary>
		/// Rebuilds the display list from the role's mail dictionary. A giftBoxID of -1 means no
		/// attachment and skips the template check. Reparation IAP mail is checked against the item
		/// mall DB and all other mail against the gift box DB; a mail whose template is missing is
		/// dropped. The result is sorted newest first.
		/// </summary>
		public void GetMailData()
		{
			m_DisplayData.Clear();
			foreach (KeyValuePair<int, S_MailData> mailDatum in Project2App.instance.roleSystem.GetRoleData().mailData)
			{
				S_MailData value = mailDatum.Value;
				if (value.giftBoxID != -1)
				{
					if (value.mailType == ENUM_MailType.ENUM_MailType_Sys_ReparationIAP)
					{
						if (GameDataDB.ItemMallDB.GetData(value.giftBoxID) == null)
						{
							WelriNia.DebugErrorLogForUnityEditor("取不到 item mall 樣板");
							continue;
						}
					}
					else if (GameDataDB.GiftBoxDB.GetData(value.giftBoxID) == null)
					{
						WelriNia.DebugErrorLogForUnityEditor("無法取得禮包樣版, ID:" + value.giftBoxID);
						continue;
					}
				}
				// Server-corrected UTC now. A mail whose validTime equals this moment is still
				// kept, because only times strictly before it are excluded.
				DateTime t = DateTime.UtcNow + Project2App.instance.CorrectionTime;
				if (!(value.validTime < t))
				{
					MailShowData mailShowData = new MailShowData();
					mailShowData.mailData = value;
					mailShowData.Key = mailDatum.Key;
					m_DisplayData.Add(mailShowData);
				}
			}
			WelriNia.InsertionSort(m_DisplayData, new TopPriorityComparer().Compare);
		}

		public override int GetDisplayDataCount()
		{
			return m_DisplayData.Count;
		}

		/// <summary>
		/// Unlike the battle list, mail rows get only a wrapper each, with no extra icons and no
		/// button hooks.
		/// </summary>
		public override void CreateListGraphics()
		{
			base.CreateListGraphics();
			int slotIndex = 0;
			foreach (Transform m_UnusedContentItem in base.m_UnusedContentItems)
			{
				cUI_MessageMailSlot slot = new cUI_MessageMailSlot();
				slot.Init(m_UnusedContentItem.gameObject);
				slot.m_SlotGUID = slotIndex;
				m_SlotList.Add(slot);
				slotIndex++;
			}
		}

		public override void UpdateListGraphics()
		{
			base.UpdateListGraphics();
			m_ArrowTop.gameObject.SetActive(true);
			m_ArrowBottom.gameObject.SetActive(true);
			if ((base.m_ScrollableArea.ContentLength <= base.m_ScrollableArea.VisibleAreaLength))
			{
				m_ArrowTop.gameObject.SetActive(false);
				m_ArrowBottom.gameObject.SetActive(false);
			}
			else if ((base.m_ScrollableArea.Value <= 0f))
			{
				m_ArrowTop.gameObject.SetActive(false);
			}
			else if ((base.m_ScrollableArea.Value >= 1f))
			{
				m_ArrowBottom.gameObject.SetActive(false);
			}
		}

		protected override void CustomizeListObject(Transform contentRoot, int itemId)
		{
			base.CustomizeListObject(contentRoot, itemId);
			int slotIndex = m_SlotList.FindIndex((cUI_MessageMailSlot r) => r.m_Base.transform.Equals(contentRoot));
			if(slotIndex >= 0 && slotIndex < m_SlotList.Count)
			{
				m_SlotList[slotIndex].SetData(m_DisplayData[itemId], m_IfIsNew[itemId]);
			}
		}

		/// <summary>
		/// Sets content length to the item count times the stride plus the spacing buffer; 10 mails
		/// with a stride of 120 and a buffer of 20 give 1220. InitMailList calls this before
		/// UpdateListGraphics so the arrow checks see the new length.
		/// </summary>
		public void UpdateContentLength()
		{
			base.m_ScrollableArea.ContentLength = GetDisplayDataCount() * base.m_ItemStride + base.m_SpacingBuffer;
		}

		/// <summary>
		/// Same visibility walk as the battle version, but it clears new-mail marks keyed by
		/// mailDBID.
		/// </summary>
		public void CheckIfShowNew(tk2dUIScrollableArea scrollableArea)
		{
			Bounds bounds = base.m_ScrollableArea.gameObject.GetComponent<BoxCollider>().bounds;
			int offset = 0;
			using (List<Transform>.Enumerator enumerator = base.m_CachedContentItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					MailShowData mailShowData = this.m_DisplayData[(offset + base.m_FirstCachedItem)];
					if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewMail(mailShowData.mailData.mailDBID))
					{
						Transform buttonGraphic = enumerator.Current.Find("ButtonGraphic").transform;
						Vector3 point = new Vector3(buttonGraphic.position.x, buttonGraphic.position.y, bounds.center.z);
						if (bounds.Contains(point))
						{
							Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewMail(mailShowData.mailData.mailDBID);
							Project2App.instance.m_GameDataManager.SaveData();
						}
					}
					offset++;
				}
			}
		}

		/// <summary>
		/// Always reads the saved new-mail set; one flag per display entry, in the same order.
		/// </summary>
		public void InitIfIsNew()
		{
			m_IfIsNew.Clear();
			foreach (MailShowData item in m_DisplayData)
			{
				if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewMail(item.mailData.mailDBID))
					m_IfIsNew.Add(true);
				else
					m_IfIsNew.Add(false);
			}
		}
	}

	/// <summary>
	/// Orders combat history by createTime with the newer entry first, comparing milliseconds since
	/// 1970 truncated to long. For example, 5000 ms against 3000 ms gives -1. Equal times return 1,
	/// and the method returns 0 only when an argument is null.
	/// </summary>
	public class TopPriorityComparer : IComparer<S_CombatHistory>
	{
		public int Compare(S_CombatHistory x, S_CombatHistory y)
		{
			int result = 0;
			if (null != x && null != x && null != y && null != y)
			{
				if ((long)(x.createTime - new DateTime(1970, 1, 1)).TotalMilliseconds > (long)(y.createTime - new DateTime(1970, 1, 1)).TotalMilliseconds)
					result = -1;
				else
					result = 1;
			}
			return result;
		}
	}

	/// <summary>
	/// Current tab. The toggle index is cast directly to this enum, so the button order must match
	/// the enum order.
	/// </summary>
	public ENUM_MessageType m_Type;

	public float m_attackScrollValue;

	public float m_defenseScrollValue;

	/// <summary>
	/// Read by Close to open the item mall, with the citizen-list flag checked only if this one is
	/// false. Open resets both flags.
	/// </summary>
	public bool m_callStore;

	public bool m_callCitizenList;

	public DateTime m_ReplayCDTime;

	/// <summary>
	/// Toggled by the "only show revenge-able" button and read through the singleton by the static
	/// filter.
	/// </summary>
	public bool m_OnlyShowCanRevenge;

	public tk2dUIItem m_CloseButton;

	public GameObject m_InputMaskCollider;

	public tk2dSlicedSprite m_DefenseHistoryCount;

	public TextMeshPro m_DefenseHistoryCountText;

	public tk2dSlicedSprite m_MailCount;

	public TextMeshPro m_MailCountText;

	public tk2dUIItem m_OnlyShowRevengeButton;

	public tk2dUIToggleButtonGroup m_TagToggleButtonGroup;

	public BattleDynamicListController m_DefenseDynamicListController;

	public BattleDynamicListController m_AttackDynamicListController;

	public MailDynamicListController m_MailDynamicListController;

	/// <summary>
	/// Raw per-account history lists from the history manager. The Temp lists are filtered outputs
	/// that are reused and shared with the controllers as display data.
	/// </summary>
	public List<S_CombatHistory> m_DataCombatHistoryDef = new List<S_CombatHistory>();

	private List<S_CombatHistory> m_DataCombatHistoryAtk = new List<S_CombatHistory>();

	private List<S_CombatHistory> m_TempDataCombatHistoryDef = new List<S_CombatHistory>();

	private List<S_CombatHistory> m_TempDataCombatHistoryAtk = new List<S_CombatHistory>();

	/// <summary>
	/// Assigns each battle controller its type, then applies the initial tab, which builds that
	/// tab's list.
	/// </summary>
	protected virtual void Awake()
	{
		m_DefenseDynamicListController.m_Type = ENUM_MessageType.Defense;
		m_AttackDynamicListController.m_Type = ENUM_MessageType.Attack;
		m_TagToggleButtonGroup.SelectedIndex = (int)m_Type;
		OnTagToggleButtonGroupChange(m_TagToggleButtonGroup);
	}

	private void Start()
	{
		InitPos();
		// The input mask collider is widened to the full UI screen width while its height is kept.
		BoxCollider maskCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
		maskCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), maskCollider.size.y, 1f);
		m_CloseButton.OnClickUIItem += OnCloseButtonClick;
		m_OnlyShowRevengeButton.OnClickUIItem += OnChangeShowCanRevengeButtonClick;
		m_TagToggleButtonGroup.OnChange += OnTagToggleButtonGroupChange;
		m_attackScrollValue = m_defenseScrollValue = 0f;
		// Fills the three tab labels from consecutive string IDs starting at 2101.
		for (int i = 0; i < 3; i++)
		{
			m_TagToggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().text = GameDataDB.StrID(2101 + i);
		}
	}

	private void Update()
	{
	}

	/// <summary>
	/// Only the base scroll handlers are attached here. The CheckIfShowNew handlers are attached by
	/// InitDefenseHistory and InitMailList, and OnDisable removes both kinds.
	/// </summary>
	private void OnEnable()
	{
		m_DefenseDynamicListController.m_ScrollableArea.OnScroll += m_DefenseDynamicListController.OnScroll;
		m_AttackDynamicListController.m_ScrollableArea.OnScroll += m_AttackDynamicListController.OnScroll;
		m_MailDynamicListController.m_ScrollableArea.OnScroll += m_MailDynamicListController.OnScroll;
	}

	private void OnDisable()
	{
		m_DefenseDynamicListController.m_ScrollableArea.OnScroll -= m_DefenseDynamicListController.OnScroll;
		m_DefenseDynamicListController.m_ScrollableArea.OnScroll -= m_DefenseDynamicListController.CheckIfShowNew;
		m_AttackDynamicListController.m_ScrollableArea.OnScroll -= m_AttackDynamicListController.OnScroll;
		m_MailDynamicListController.m_ScrollableArea.OnScroll -= m_MailDynamicListController.OnScroll;
		m_MailDynamicListController.m_ScrollableArea.OnScroll -= m_MailDynamicListController.CheckIfShowNew;
	}

	/// <summary>
	/// Selects tab index 2 and rebuilds it. A scrollableAreaValue of -1 keeps the current scroll
	/// position; any other value is applied before the rebuild so the list draws at that position.
	/// </summary>
	public void JumpToMessage(float scrollableAreaValue = -1f)
	{
		m_TagToggleButtonGroup.SelectedIndex = 2;
		if (scrollableAreaValue != -1f)
		{
			m_MailDynamicListController.m_ScrollableArea.Value = scrollableAreaValue;
		}
		OnTagToggleButtonGroupChange(m_TagToggleButtonGroup);
		OpenEX();
	}

	/// <summary>
	/// The object is activated and all lists are refreshed before the base open runs.
	/// </summary>
	public override void OpenEX()
	{
		gameObject.SetActive(true);
		InitList();
		base.OpenEX();
	}

	/// <summary>
	/// Registers this menu for the translucent mask, input locking and GUIRoot's open-UI list. It
	/// also clears any pending redirect left over from a previous close.
	/// </summary>
	public override void Open()
	{
		Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
		Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
		m_callStore = false;
		m_callCitizenList = false;
		Singleton<GUIRoot>.instance.AddOpenUI(this, UICloseCondition.Both);
		base.Open();
	}

	/// <summary>
	/// Plays the user guide with ID 15 once, if the defense list has at least one non-practice
	/// entry. It then clears new marks for whichever list is visible.
	/// </summary>
	public override void OpenDone()
	{
		if (m_DefenseDynamicListController.m_DisplayData.Count > 0)
		{
			bool hasNonPractice = false;
			using (List<S_CombatHistory>.Enumerator enumerator = m_DefenseDynamicListController.m_DisplayData.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (!enumerator.Current.flag.Practice)
					{
						hasNonPractice = true;
					}
				}
			}
			if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(15) && hasNonPractice)
			{
				Singleton<GUIUserGuide>.instance.PlayByGUID(15);
			}
		}
		if (m_DefenseDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy)
		{
			m_DefenseDynamicListController.CheckIfShowNew(null);
		}
		if (m_MailDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy)
		{
			m_MailDynamicListController.CheckIfShowNew(null);
		}
	}

	/// <summary>
	/// Undoes the registrations made in Open and refreshes the HUD's unread count. If a redirect
	/// flag is set, it then opens the item mall or the citizen list.
	/// </summary>
	public override void Close()
	{
		base.Close();
		m_CloseButton.enabled = true;
		Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
		Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
		Singleton<GUIRoot>.instance.RemoveOpenUI(this);
		GUIHUD.instance.UpdateUnreadMessageCount();
		if (m_callStore)
		{
			Singleton<GUIItemMall>.instance.GoToGoods(1);
		}
		else if (m_callCitizenList)
		{
			Singleton<GUICitizenListNew_Full>.instance.OpenEX();
		}
	}

	/// <summary>
	/// The close button is disabled here, and Close enables it again.
	/// </summary>
	public override void CloseEX()
	{
		base.CloseEX();
		m_CloseButton.enabled = false;
	}

	/// <summary>
	/// TryGetValue sets its out argument to null when the account has no entry, so each missing
	/// list is replaced with an empty one.
	/// </summary>
	public void GetCombatHistory()
	{
		string accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
		Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryAtk.TryGetValue(accountName, out m_DataCombatHistoryAtk);
		if (m_DataCombatHistoryAtk == null)
			m_DataCombatHistoryAtk = new List<S_CombatHistory>();
		Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryDef.TryGetValue(accountName, out m_DataCombatHistoryDef);
		if (m_DataCombatHistoryDef == null)
			m_DataCombatHistoryDef = new List<S_CombatHistory>();
	}

	private void OnTagToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
	{
		int selectedIndex = toggleButtonGroup.SelectedIndex;
		// Indices outside 0 to 2 are ignored. The selected label is drawn in the light colour and
		// the others in grey.
		if (selectedIndex >= 3 || selectedIndex < 0)
			return;
		for (int i = 0; i < 3; i++)
		{
			if (i != toggleButtonGroup.SelectedIndex)
			{
				toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().color = WelriNia.ConvertRGBToColor(130, 145, 150);
			}
			else
			{
				toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().color = WelriNia.ConvertRGBToColor(235, 230, 220);
			}
		}
		m_Type = (ENUM_MessageType)toggleButtonGroup.SelectedIndex;
		RefreshUIForType();
	}

	/// <summary>
	/// Hides all three areas, then rebuilds and shows only the selected one. The defense and mail
	/// tabs also clear new marks for rows that are visible at once.
	/// </summary>
	private void RefreshUIForType()
	{
		m_AttackDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
		m_DefenseDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
		m_MailDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
		switch (m_Type)
		{
		case ENUM_MessageType.Attack:
			InitAttackHistory();
			m_AttackDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
			break;
		case ENUM_MessageType.Defense:
			InitDefenseHistory();
			m_DefenseDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
			m_DefenseDynamicListController.CheckIfShowNew(null);
			break;
		case ENUM_MessageType.Mail:
			InitMailList();
			m_MailDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
			m_MailDynamicListController.CheckIfShowNew(null);
			break;
		}
	}

	/// <summary>
	/// Refreshes history flags, reloads the history lists and updates both badges. Only the current
	/// tab's list is rebuilt.
	/// </summary>
	public void InitList()
	{
		Project2App.instance.m_CombatHistoryManager.UpdateHistoryFlag();
		GetCombatHistory();
		UpdateDefenseHistoryCount();
		UpdateMailCount();
		if (m_Type == ENUM_MessageType.Attack)
		{
			InitAttackHistory();
		}
		else if (m_Type == ENUM_MessageType.Defense)
		{
			InitDefenseHistory();
		}
		else
		{
			InitMailList();
		}
	}

	/// <summary>
	/// The attack list is filtered without the revenge restriction and never shows new marks.
	/// </summary>
	public void InitAttackHistory()
	{
		GUIMessage.GetCombatDataByFilter(m_DataCombatHistoryAtk, ref m_TempDataCombatHistoryAtk, ENUM_MessageType.Attack);
		WelriNia.InsertionSort(m_TempDataCombatHistoryAtk, new TopPriorityComparer().Compare);
		m_AttackDynamicListController.m_DisplayData = m_TempDataCombatHistoryAtk;
		m_AttackDynamicListController.InitIfIsNew(false);
		if (!m_AttackDynamicListController.m_Created)
		{
			m_AttackDynamicListController.CreateListGraphics();
		}
		m_AttackDynamicListController.UpdateListGraphics();
		m_AttackDynamicListController.RefreshAllListObject();
	}

	public void InitDefenseHistory()
	{
		GUIMessage.GetCombatDataByFilter(m_DataCombatHistoryDef, ref m_TempDataCombatHistoryDef, ENUM_MessageType.Defense);
		WelriNia.InsertionSort(m_TempDataCombatHistoryDef, new TopPriorityComparer().Compare);
		m_DefenseDynamicListController.m_DisplayData = m_TempDataCombatHistoryDef;
		m_DefenseDynamicListController.InitIfIsNew(true);
		if (!m_DefenseDynamicListController.m_Created)
		{
			m_DefenseDynamicListController.CreateListGraphics();
		}
		m_DefenseDynamicListController.UpdateListGraphics();
		m_DefenseDynamicListController.RefreshAllListObject();
		// Removing before adding leaves exactly one subscription, however many times the list is
		// rebuilt.
		m_DefenseDynamicListController.m_ScrollableArea.OnScroll -= m_DefenseDynamicListController.CheckIfShowNew;
		m_DefenseDynamicListController.m_ScrollableArea.OnScroll += m_DefenseDynamicListController.CheckIfShowNew;
	}

	public void InitMailList()
	{
		m_MailDynamicListController.GetMailData();
		m_MailDynamicListController.InitIfIsNew();
		if (!m_MailDynamicListController.m_Created)
		{
			m_MailDynamicListController.CreateListGraphics();
		}
		m_MailDynamicListController.UpdateContentLength();
		m_MailDynamicListController.UpdateListGraphics();
		m_MailDynamicListController.RefreshAllListObject();
		m_MailDynamicListController.m_ScrollableArea.OnScroll -= m_MailDynamicListController.CheckIfShowNew;
		m_MailDynamicListController.m_ScrollableArea.OnScroll += m_MailDynamicListController.CheckIfShowNew;
		// Refreshes the mail badge after the rebuild, using the saved new-mail count at that
		// moment.
		UpdateMailCount();
	}

	private void UpdateDefenseHistoryCount()
	{
		int newDefenseHistoryCount = Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewDefenseHistoryCount();
		// The badge is shown only for a positive count, so a count of zero hides it.
		if (newDefenseHistoryCount > 0)
		{
			m_DefenseHistoryCount.gameObject.SetActive(true);
			m_DefenseHistoryCountText.text = Convert.ToString(newDefenseHistoryCount);
		}
		else
			m_DefenseHistoryCount.gameObject.SetActive(false);
	}

	private void UpdateMailCount()
	{
		int newMailCount = Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewMailCount();
		if (newMailCount > 0)
		{
			m_MailCount.gameObject.SetActive(true);
			m_MailCountText.text = Convert.ToString(newMailCount);
		}
		else
		{
			m_MailCount.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Bonus claims come only from defense rows, so the result always goes to the defense
	/// controller.
	/// </summary>
	public void GetDefBonusSuccess()
	{
		m_DefenseDynamicListController.GetDefBonusSuccess();
	}

	/// <summary>
	/// Routes the share result to whichever battle tab is currently active. If neither is active,
	/// nothing is updated.
	/// </summary>
	public void ShareReplaySuccess()
	{
		if (m_DefenseDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy)
		{
			m_DefenseDynamicListController.ShareReplaySuccess();
		}
		else if (m_AttackDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy)
		{
			m_AttackDynamicListController.ShareReplaySuccess();
		}
	}

	/// <summary>
	/// An entry can be revenged only if it has not been revenged yet, its score is above 0, it did
	/// not come from a revenge, and it is not practice. Only the defense list applies this rule,
	/// and only while m_OnlyShowCanRevenge is set; otherwise every entry is copied. OutData is
	/// cleared rather than replaced, so anyone already holding that list sees the new contents.
	/// </summary>
	public static void GetCombatDataByFilter(List<S_CombatHistory> InData, ref List<S_CombatHistory> OutData, ENUM_MessageType emType)
	{
		OutData.Clear();
		foreach (S_CombatHistory InDatum in InData)
		{
			bool canRevenge = true;
			if (InDatum.flag.Revenge)
				canRevenge = false;
			else if (InDatum.score > 0)
				canRevenge = true;
			else
				canRevenge = false;

			if (InDatum.flag.FromRevenge)
				canRevenge = false;

			if (InDatum.flag.Practice)
				canRevenge = false;
			if (emType != ENUM_MessageType.Defense || !Singleton<GUIMessage>.instance.m_OnlyShowCanRevenge || canRevenge)
				OutData.Add(InDatum);
		}
	}

	private void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		CloseEX();
	}

	/// <summary>
	/// Flips the filter, rebuilds the current tab, and swaps the clicked button's checkbox sprite
	/// to show the new state.
	/// </summary>
	public void OnChangeShowCanRevengeButtonClick(tk2dUIItem uiItem)
	{
		m_OnlyShowCanRevenge = !m_OnlyShowCanRevenge;
		RefreshUIForType();
		ZalleNo.Log(MsgLv.ENUM_MainScene, "只顯示可復仇的資料 = {0}", m_OnlyShowCanRevenge);
		RefreshUIForType();
		string spriteName = "";
		if (m_OnlyShowCanRevenge)
		{
			spriteName = "ToggleButton_Check_On_new";
		}
		else
		{
			spriteName = "ToggleButton_Check_Off_new";
		}
		uiItem.gameObject.transform.Find("Bg").GetComponent<tk2dSprite>().SetSprite(spriteName);
	}
}
