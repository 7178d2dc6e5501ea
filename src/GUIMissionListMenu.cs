/*
 * Drives a four-tab menu of mission and achievement lists built from the player's role data and
 * the game tables. Three MissionDynamicListController instances hold ordinary, daily random and
 * event quests, and one AchievementDynamicListController holds achievements. Each rebuilds and
 * sorts its m_ShowData and fills recycled slots through the DynamicListController overrides.
 * Pressing a slot stores its data index in m_NowClickID, checks reward limits and calls the reward
 * request. For missions, GetRewardSuccess then slides the slot out, closes the gap and rebuilds
 * every mission list. While that animation runs, m_doingMoveEffect blocks list rebuilds, and the
 * outer menu keeps the unclaimed-reward badges and the empty-list text up to date.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Robot;

[Prefab("Prefabs/HUD/Menu/MissionListMenu")]
public class GUIMissionListMenu : Singleton<GUIMissionListMenu>
{
	/// <summary>
	/// One list of quests; which quests it holds depends on the MissionType passed to
	/// GetMissionData by the outer menu (0 daily random, 3 event, 1 the rest).
	/// </summary>
	[Serializable]
	public class MissionDynamicListController : DynamicListController
	{
		/// <summary>
		/// Orders higher TopPriority first, then lower SortValue first. For example, priorities 2
		/// and 1 give -1, so the first item comes first; with equal priorities and SortValues 3 and
		/// 5, the result is also -1.
		/// </summary>
		public class TopPriorityComparer : IComparer<MissionShowData>
		{
			public int Compare(MissionShowData x, MissionShowData y)
			{
				int result = 0;
				int xPriority = x.TopPriority;
				int yPriority = y.TopPriority;
				double xSortValue = x.SortValue;
				double ySortValue = y.SortValue;
				// The priority test is inverted on purpose, so larger TopPriority values sort
				// toward the top of the list.
				if (xPriority < yPriority)
				{
					result = 1;
				}
				else if (xPriority > yPriority)
				{
					result = -1;
				}
				else if (xSortValue < ySortValue)
				{
					result = -1;
				}
				else if (xSortValue > ySortValue)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
				return result;
			}
		}

		/// <summary>
		/// Scroll hint arrows, toggled in UpdateListGraphics by scroll position.
		/// </summary>
		public tk2dSprite m_ArrowTop;

		public tk2dSprite m_ArrowBottom;

		/// <summary>
		/// Sorted display data; slot N on screen shows m_ShowData[N + m_FirstCachedItem].
		/// </summary>
		public List<MissionShowData> m_ShowData = new List<MissionShowData>();

		/// <summary>
		/// Data index of the last pressed slot, read by the reward, refresh and remove callbacks.
		/// It stays valid only while the list is not rebuilt in between.
		/// </summary>
		public int m_NowClickID
		{
			get;
			private set;
		}

		public MissionDynamicListController()
		{
			m_NowClickID = 0;
		}

		/// <summary>
		/// Rebuilds m_ShowData from the role's quest dictionary. MissionType 0 keeps only daily
		/// random quests, 3 keeps only event quests, and any other value keeps every quest that is
		/// neither. Quests whose template is missing from QuestDB are skipped.
		/// </summary>
		public void GetMissionData(int MissionType = 1)
		{
			m_ShowData.Clear();
			bool isNewDay = false;
			DateTime serverTimeNow = Project2App.instance.ServerTimeNow;
			// The stored refresh time is shifted by m_ServerTimeZone hours so its calendar date
			// can be compared with the server's current date.
			DateTime lastRefreshTime = Project2App.instance.roleSystem.GetRoleData().baseRoleData.lastRefreshDailyRTime.AddHours(Project2App.instance.m_ServerTimeZone);
			if (serverTimeNow.Date != lastRefreshTime.Date)
			{
				isNewDay = true;
			}
			foreach (KeyValuePair<int, S_QuestData> questDatum in Project2App.instance.roleSystem.GetRoleData().questData)
			{
				S_QuestData value = questDatum.Value;
				S_Quest_Tmp data = GameDataDB.QuestDB.GetData(value.tmpID);
				if (data == null)
				{
					continue;
				}
				if (MissionType == 0)
				{
					if (data.QuestType != ENUM_QuestType.ENUM_QuestType_DailyRandom)
					{
						continue;
					}
				}
				else if (MissionType == 3)
				{
					if (data.QuestType != ENUM_QuestType.ENUM_QuestType_Event)
					{
						continue;
					}
				}
				else if (data.QuestType == ENUM_QuestType.ENUM_QuestType_Event || data.QuestType == ENUM_QuestType.ENUM_QuestType_DailyRandom)
				{
					continue;
				}
				S_GiftBox_Tmp giftBox = GameDataDB.GiftBoxDB.GetData(data.RewardBoxID);
				MissionShowData missionShowData = new MissionShowData();
				missionShowData.Key = questDatum.Key;
				// Only daily random quests get a refresh button, and only when the last daily
				// refresh fell on an earlier date than today.
				if (data.QuestType == ENUM_QuestType.ENUM_QuestType_DailyRandom && isNewDay)
				{
					missionShowData.ShowRefreshButton = true;
				}
				missionShowData.GUID = data.GetGUID();
				if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewQuest(missionShowData.GUID))
				{
					missionShowData.IsNewQuest = true;
				}
				missionShowData.IconName = data.ResID;
				missionShowData.Name = data.Name_CH;
				missionShowData.Note = data.Note_CH;
				missionShowData.FinishCond1 = data.FinishCond1;
				missionShowData.Progress = value.progress;
				missionShowData.FinishType = data.FinishType;
				missionShowData.state = value.state;
				// For repeating event quests, the deadline is the next cycle boundary counted back
				// from EndTime. With Cycle 7 and EndTime ten days ahead, the loop steps back to 3
				// days ahead and then to 4 days ago, stopping once the date is before now. Adding
				// 7 gives 3 days ahead. If EndTime is already past, the loop does not run and the
				// result is EndTime plus one cycle.
				if (data.Cycle > 0 && data.QuestType == ENUM_QuestType.ENUM_QuestType_Event)
				{
					// Convert.ToDateTime parses EndTime with the current culture and throws
					// FormatException on text it cannot read.
					DateTime t = Convert.ToDateTime(data.EndTime);
					int daysBack = -1 * data.Cycle;
					while (serverTimeNow <= t)
					{
						t = t.AddDays(daysBack);
					}
					t = t.AddDays(data.Cycle);
					missionShowData.MissionDeadLine = t.ToString();
				}
				else
				{
					missionShowData.MissionDeadLine = data.EndTime;
				}
				// Each entry carries the removal callback, so its slot can drop the entry it
				// shows.
				missionShowData.RemoveSlotCallBack = RemoveSlotWithTransform;
				missionShowData.GiftData = giftBox;
				missionShowData.TopPriority = data.TopPriority;
				missionShowData.SortValue = data.Order;
				m_ShowData.Add(missionShowData);
			}
			// Sorted once after every entry is added; slots index straight into this order.
			WelriNia.InsertionSort(m_ShowData, new TopPriorityComparer().Compare);
		}

		public override int GetDisplayDataCount()
		{
			return m_ShowData.Count;
		}

		/// <summary>
		/// Counts entries in the Finish state, which feeds the tab's badge number.
		/// </summary>
		public int GetUncollectedRewardCount()
		{
			int count = 0;
			foreach (MissionShowData item in m_ShowData)
			{
				if (item.state == ENUM_QuestState.ENUM_QuestState_Finish)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Position of the first Finish entry in sorted order, or -1 when there is none; the Init
		/// methods scroll to it.
		/// </summary>
		public int GetUncollectedRewardDataIndex()
		{
			int index = 0;
			foreach (MissionShowData item in m_ShowData)
			{
				if (item.state == ENUM_QuestState.ENUM_QuestState_Finish)
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		/// <summary>
		/// Hooks the click handler onto every pooled slot once, from Awake, before any slot is
		/// handed out.
		/// </summary>
		public override void CreateListGraphics()
		{
			base.CreateListGraphics();
			foreach (Transform item in m_UnusedContentItems)
			{
				item.gameObject.GetComponent<cUI_MissionListMenuSlot>().m_Button.OnClickUIItem += PressSlotButton;
			}
		}

		/// <summary>
		/// Clears the "new" mark of each quest whose slot background is inside the scroll area's
		/// collider, then saves. The point takes the collider's own z, so only x and y decide
		/// containment. The parameter only lets this method subscribe to OnScroll; direct callers
		/// pass null.
		/// </summary>
		public void CheckIfShowNew(tk2dUIScrollableArea scrollableArea)
		{
			Bounds bounds = m_ScrollableArea.gameObject.GetComponent<BoxCollider>().bounds;
			int offset = 0;
			foreach (Transform item in m_CachedContentItems)
			{
				// Cached slot k shows data index m_FirstCachedItem + k. With 3 as the first cached
				// item, the fourth cached slot maps to entry 6.
				MissionShowData missionShowData = m_ShowData[offset + m_FirstCachedItem];
				if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewQuest(missionShowData.GUID))
				{
					Transform background = item.Find("Background").transform;
					Vector3 point = new Vector3(background.position.x, background.position.y, bounds.center.z);
					if (bounds.Contains(point))
					{
						Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewQuest(missionShowData.GUID);
						Project2App.instance.m_GameDataManager.SaveData();
					}
				}
				offset++;
			}
		}

		protected override void CustomizeListObject(Transform contentRoot, int itemId)
		{
			// Kills any slide tween still running on a recycled slot before it is filled with
			// another entry, so the slot does not keep moving.
			ShortcutExtensions.DOKill(contentRoot, false);
			base.CustomizeListObject(contentRoot, itemId);
			contentRoot.gameObject.GetComponent<cUI_MissionListMenuSlot>().SetData(m_ShowData[itemId]);
		}

		protected override void ClearListObject(Transform contentRoot)
		{
			base.ClearListObject(contentRoot);
			// A slot back in the pool stops its countdown, so it cannot remove an entry it no
			// longer shows; SetData starts it again when the slot is reused.
			contentRoot.gameObject.GetComponent<cUI_MissionListMenuSlot>().CancelInvoke("UpdateMissionDeadLine");
		}

		public override void UpdateListGraphics()
		{
			base.UpdateListGraphics();
			m_ArrowTop.gameObject.SetActive(true);
			m_ArrowBottom.gameObject.SetActive(true);
			// Both arrows start visible. Both are hidden when everything fits; only the top arrow
			// is hidden at scroll value 0 or less, and only the bottom arrow at 1 or more.
			if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
			{
				m_ArrowTop.gameObject.SetActive(false);
				m_ArrowBottom.gameObject.SetActive(false);
			}
			else if (m_ScrollableArea.Value <= 0f)
			{
				m_ArrowTop.gameObject.SetActive(false);
			}
			else if (m_ScrollableArea.Value >= 1f)
			{
				m_ArrowBottom.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Asks every visible slot to redraw its details, used when its tab is shown.
		/// </summary>
		public void UpdateSlotsDetail()
		{
			foreach (Transform item in m_CachedContentItems)
			{
				item.gameObject.GetComponent<cUI_MissionListMenuSlot>().UpdateDetail();
			}
		}

		/// <summary>
		/// Maps the pressed button to its cached slot and then to a data index. A refreshable slot
		/// asks for confirmation, an in-progress quest calls WelriNia.InviteFbFriend(true), and any
		/// other quest tries to claim its reward.
		/// </summary>
		private void PressSlotButton(tk2dUIItem buttonItem)
		{
			int offset = 0;
			int clickedOffset = -1;
			bool isRefreshable = false;
			foreach (Transform item in m_CachedContentItems)
			{
				if (buttonItem.transform.IsChildOf(item))
				{
					clickedOffset = offset;
					isRefreshable = item.gameObject.GetComponent<cUI_MissionListMenuSlot>().m_ShowRefreshButton;
					break;
				}
				offset++;
			}
			// A button outside every cached slot, or an index beyond m_ShowData, ends the press
			// without changing m_NowClickID.
			if (clickedOffset == -1)
			{
				return;
			}
			int dataIndex = clickedOffset + m_FirstCachedItem;
			if (dataIndex < 0 || dataIndex >= m_ShowData.Count)
			{
				return;
			}
			m_NowClickID = dataIndex;
			if (isRefreshable)
			{
				Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(2208));
				Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(2209));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(RefreshMission);
				Singleton<GUIOKCancelBox>.instance.OpenEX();
				return;
			}
			if (m_ShowData[m_NowClickID].state == ENUM_QuestState.ENUM_QuestState_InProgress)
			{
				WelriNia.InviteFbFriend(true);
				return;
			}
			// Checks the gifts in order. The first gift that exceeds its limit opens a dialog and
			// stops the loop, so the claim goes through only from that dialog's OK button, or, for
			// citizens, not at all.
			bool allGiftsFit = true;
			for (int i = 0; i < m_ShowData[m_NowClickID].GiftData.Gifts.Count; i++)
			{
				S_GiftData s_GiftData = m_ShowData[m_NowClickID].GiftData.Gifts[i];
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
						Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
						Singleton<GUIOKCancelBox>.instance.OpenEX();
						// Gold and SP overflows also start user guide 40 the first time; the other
						// currency types only show the dialog.
						if (s_GiftData.Type != ENUM_GiftType.ENUM_GiftType_Gold && s_GiftData.Type != ENUM_GiftType.ENUM_GiftType_SP)
						{
						}
						else if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
						{
						}
						else
						{
							Singleton<GUIUserGuide>.instance.PlayByGUID(40);
						}
						break;
					// A citizen overflow offers two exits. Cancel sets m_callStore and OK sets
					// m_callCitizenList; both close the menu, and Close then opens the chosen
					// screen.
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
						Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
						Singleton<GUIOKCancelBox>.instance.OpenEX();
						break;
					}
					break;
				}
			}
			// When every gift fits, the reward is claimed at once with no dialog.
			if (allGiftsFit)
			{
				GetReward(null);
			}
		}

		/// <summary>
		/// Sets m_doingMoveEffect before the request so no Init*List call rebuilds m_ShowData and
		/// moves m_NowClickID before GetRewardSuccess runs. The wait indicator appears only when
		/// GetQuestReward returns true.
		/// </summary>
		private void GetReward(tk2dUIItem uiItem)
		{
			Singleton<GUIMissionListMenu>.instance.m_doingMoveEffect = true;
			if (JsonSlot_Quest.GetQuestReward(m_ShowData[m_NowClickID].Key))
			{
				Singleton<GUIWaitServerResponse>.instance.Show();
			}
		}

		/// <summary>
		/// Shows one HUD pop message per gift of the claimed entry, then starts its removal
		/// animation.
		/// </summary>
		public void GetRewardSuccess()
		{
			List<S_GiftData> gifts = m_ShowData[m_NowClickID].GiftData.Gifts;
			for (int i = 0; i < gifts.Count; i++)
			{
				S_GiftData s_GiftData = gifts[i];
				GUIHUD.instance.AddPopMessage(s_GiftData.Type, s_GiftData.ID, s_GiftData.Count, m_ShowData[m_NowClickID].GiftData.CitizenGUID);
			}
			RemoveQuest();
		}

		/// <summary>
		/// Drops the quest from the shown-quest record and slides its slot away.
		/// </summary>
		public void RemoveQuest()
		{
			Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveQuestShow(m_ShowData[m_NowClickID].GUID);
			MoveClickSlotOut();
		}

		/// <summary>
		/// Turns on the screen-sized input collider for the whole animation, then slides the
		/// clicked slot 1500 units left over 0.5 s, snapped to whole units. The slot index is
		/// m_NowClickID - m_FirstCachedItem, so clicking entry 6 with 4 as the first cached item
		/// moves cached slot 2.
		/// </summary>
		private void MoveClickSlotOut()
		{
			Singleton<GUIMissionListMenu>.instance.m_InputItemCollider.gameObject.SetActive(true);
			Transform tempTrans = m_CachedContentItems[m_NowClickID - m_FirstCachedItem];
			TweenSettingsExtensions.OnComplete<Tweener>(ShortcutExtensions.DOLocalMoveX(tempTrans, tempTrans.localPosition.x - 1500f, 0.5f, true), MoveSlotUp);
		}

		/// <summary>
		/// Moves every cached slot below the removed one up by one stride. The first such slot gets
		/// 0.51 s instead of 0.5 s and carries the completion callback, so MoveEffectEnd runs after
		/// all the moves. With no slot below, as for the last entry, MoveEffectEnd is called
		/// directly.
		/// </summary>
		private void MoveSlotUp()
		{
			bool hasMover = false;
			Transform tempTrans = m_CachedContentItems[m_NowClickID - m_FirstCachedItem];
			foreach (Transform item in m_CachedContentItems)
			{
				if (item != tempTrans && item.localPosition.y < tempTrans.localPosition.y)
				{
					if (!hasMover)
					{
						hasMover = true;
						TweenSettingsExtensions.OnComplete<Tweener>(ShortcutExtensions.DOLocalMoveY(item, item.localPosition.y + m_ItemStride, 0.51f, true), MoveEffectEnd);
					}
					else
					{
						ShortcutExtensions.DOLocalMoveY(item, item.localPosition.y + m_ItemStride, 0.5f, true);
					}
				}
			}
			if (!hasMover)
			{
				MoveEffectEnd();
			}
		}

		/// <summary>
		/// Clears the flag first, because the Init calls do nothing while it is set. Then it
		/// rebuilds all three mission lists with a recomputed content length, releases input and
		/// refreshes the empty-list text.
		/// </summary>
		private void MoveEffectEnd()
		{
			Singleton<GUIMissionListMenu>.instance.m_doingMoveEffect = false;
			Singleton<GUIMissionListMenu>.instance.InitMissionList(true);
			Singleton<GUIMissionListMenu>.instance.InitDailyMissionList(true);
			Singleton<GUIMissionListMenu>.instance.InitEventMissionList(true);
			Singleton<GUIMissionListMenu>.instance.m_InputItemCollider.gameObject.SetActive(false);
			Singleton<GUIMissionListMenu>.instance.checkMissionCurrentTab();
		}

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
		/// Sets m_doingMoveEffect, asks to refresh the pressed daily quest, and removes the refresh
		/// button from every entry whatever the request returns.
		/// </summary>
		private void RefreshMission(tk2dUIItem uiItem)
		{
			Singleton<GUIMissionListMenu>.instance.m_doingMoveEffect = true;
			if (JsonSlot_Quest.RefreshDailyRandomQuest(m_ShowData[m_NowClickID].Key))
			{
				Singleton<GUIWaitServerResponse>.instance.Show();
			}
			foreach (MissionShowData item in m_ShowData)
			{
				if (item.ShowRefreshButton)
				{
					item.ShowRefreshButton = false;
				}
			}
		}

		/// <summary>
		/// The transform's position among the cached slots, offset by m_FirstCachedItem, gives the
		/// data index.
		/// </summary>
		public void RemoveSlotWithTransform(Transform tempTransform)
		{
			int index = -1;
			index = m_CachedContentItems.FindIndex((Transform r) => r == tempTransform);
			m_ShowData.RemoveAt(m_FirstCachedItem + index);
			UpdateListGraphics();
			RefreshAllListObject();
			Singleton<GUIMissionListMenu>.instance.UpdateMissionRewardCount();
			Singleton<GUIMissionListMenu>.instance.UpdateDailyMissionRewardCount();
			Singleton<GUIMissionListMenu>.instance.UpdateEventMissionRewardCount();
		}
	}

	/// <summary>
	/// List of up to 18 achievements from AchievementDB, one entry per achievement type index.
	/// </summary>
	[Serializable]
	public class AchievementDynamicListController : DynamicListController
	{
		/// <summary>
		/// Orders by ascending SortValue only; equal values compare as 0.
		/// </summary>
		public class TopPriorityComparer : IComparer<AchievementShowData>
		{
			public int Compare(AchievementShowData x, AchievementShowData y)
			{
				int result = 0;
				double sortValue = x.SortValue;
				double sortValue2 = y.SortValue;
				if (sortValue < sortValue2)
				{
					result = -1;
				}
				else if (sortValue > sortValue2)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
				return result;
			}
		}

		public tk2dSprite m_ArrowTop;

		public tk2dSprite m_ArrowBottom;

		/// <summary>
		/// Sorted achievement display data; slot N shows m_ShowData[N + m_FirstCachedItem].
		/// </summary>
		public List<AchievementShowData> m_ShowData = new List<AchievementShowData>();

		public int m_NowClickID
		{
			get;
			private set;
		}

		public AchievementDynamicListController()
		{
			m_NowClickID = 0;
		}

		/// <summary>
		/// Builds one entry per achievement index 0 to 17. Achievements with GUID 14 and 15 are
		/// left out until user guides 42 and 43 have played. The state comes from the role's
		/// rewardStage and finishStage. The reward box and condition are taken at the stage being
		/// shown.
		/// </summary>
		public void GetAchievementData()
		{
			m_ShowData.Clear();
			S_Achievement achievement = Project2App.instance.roleSystem.GetRoleData().achievement;
			int rewardStage = -1;
			int finishStage = -1;
			for (int i = 0; i < 18; i++)
			{
				S_Achievement_Tmp data = GameDataDB.AchievementDB.GetData(i);
				if (data.GetGUID() == 14)
				{
					if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(42))
					{
						continue;
					}
				}
				else if (data.GetGUID() == 15 && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(43))
				{
					continue;
				}
				rewardStage = achievement.rewardStage[i];
				finishStage = achievement.finishStage[i];
				AchievementShowData achievementShowData = new AchievementShowData();
				// Stage 5 or more means every stage is collected; the value is clamped to 4 so the
				// arrays below are read at their last stage.
				if (rewardStage >= 5)
				{
					achievementShowData.State = ENUM_Achievement_State.FinishLastStage;
					rewardStage = 4;
				}
				else if (data.RewardBoxID[rewardStage] == -1)
				{
					achievementShowData.State = ENUM_Achievement_State.FinishLastStage;
					rewardStage--;
				}
				else if (rewardStage == finishStage)
				{
					achievementShowData.State = ENUM_Achievement_State.InProgress;
				}
				else
				{
					achievementShowData.State = ENUM_Achievement_State.Achieved;
				}
				S_GiftBox_Tmp giftBox = GameDataDB.GiftBoxDB.GetData(data.RewardBoxID[rewardStage]);
				achievementShowData.GUID = data.GetGUID();
				achievementShowData.Type = i;
				achievementShowData.IconName = data.ResID;
				achievementShowData.Name = data.Name_CH;
				achievementShowData.Note = data.Note_CH;
				achievementShowData.FinishCond = data.Condition[rewardStage];
				achievementShowData.Progress = achievement.value[i];
				achievementShowData.ShowProgressBar = Convert.ToBoolean(data.ProgressBar);
				achievementShowData.GiftData = giftBox;
				achievementShowData.SortValue = data.Sort;
				m_ShowData.Add(achievementShowData);
			}
			WelriNia.InsertionSort(m_ShowData, new TopPriorityComparer().Compare);
		}

		/// <summary>
		/// Counts Achieved entries for the achievement tab badge.
		/// </summary>
		public int GetUncollectedRewardCount()
		{
			int count = 0;
			foreach (AchievementShowData item in m_ShowData)
			{
				if (item.State == ENUM_Achievement_State.Achieved)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Index of the first claimable achievement in sorted order, or -1 when there is none.
		/// </summary>
		public int GetUncollectedRewardDataIndex()
		{
			int index = 0;
			foreach (AchievementShowData item in m_ShowData)
			{
				if (item.State == ENUM_Achievement_State.Achieved)
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		/// <summary>
		/// Finds the entry built from achievement index (int)type, or -1 when it was skipped or is
		/// not present.
		/// </summary>
		public int GetAchievementIndexByType(ENUM_AchievementType type)
		{
			int index = 0;
			foreach (AchievementShowData item in m_ShowData)
			{
				if (item.Type == (int)type)
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		public override int GetDisplayDataCount()
		{
			return m_ShowData.Count;
		}

		public override void CreateListGraphics()
		{
			base.CreateListGraphics();
			foreach (Transform item in m_UnusedContentItems)
			{
				item.gameObject.GetComponent<cUI_AchievementListMenuSlot>().m_Button.OnClickUIItem += PressSlotButton;
			}
		}

		protected override void CustomizeListObject(Transform contentRoot, int itemId)
		{
			base.CustomizeListObject(contentRoot, itemId);
			contentRoot.gameObject.GetComponent<cUI_AchievementListMenuSlot>().SetData(m_ShowData[itemId]);
		}

		protected override void ClearListObject(Transform contentRoot)
		{
			base.ClearListObject(contentRoot);
		}

		public override void UpdateListGraphics()
		{
			base.UpdateListGraphics();
			m_ArrowTop.gameObject.SetActive(true);
			m_ArrowBottom.gameObject.SetActive(true);
			if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
			{
				m_ArrowTop.gameObject.SetActive(false);
				m_ArrowBottom.gameObject.SetActive(false);
			}
			else if (m_ScrollableArea.Value <= 0f)
			{
				m_ArrowTop.gameObject.SetActive(false);
			}
			else if (m_ScrollableArea.Value >= 1f)
			{
				m_ArrowBottom.gameObject.SetActive(false);
			}
		}

		public void UpdateSlotsDetail()
		{
			foreach (Transform item in m_CachedContentItems)
			{
				item.gameObject.GetComponent<cUI_AchievementListMenuSlot>().UpdateDetail();
			}
		}

		/// <summary>
		/// Same slot-to-index mapping as the mission list. While in progress, GUID 14 opens the fan
		/// page, 15 calls RateUs and 13 calls WelriNia.InviteFbFriend(false). Every other entry
		/// goes through the gift limit check and the claim.
		/// </summary>
		private void PressSlotButton(tk2dUIItem buttonItem)
		{
			int offset = 0;
			int clickedOffset = -1;
			foreach (Transform item in m_CachedContentItems)
			{
				if (buttonItem.transform.IsChildOf(item))
				{
					clickedOffset = offset;
					break;
				}
				offset++;
			}
			if (clickedOffset == -1)
			{
				return;
			}
			int dataIndex = clickedOffset + m_FirstCachedItem;
			if (dataIndex < 0 || dataIndex >= m_ShowData.Count)
			{
				return;
			}
			m_NowClickID = dataIndex;
			if (m_ShowData[m_NowClickID].GUID == 14 && m_ShowData[m_NowClickID].State == ENUM_Achievement_State.InProgress)
			{
				Project2App.instance.FacebookSys.FBOpenFanPage(null);
			}
			else if (m_ShowData[m_NowClickID].GUID == 15 && m_ShowData[m_NowClickID].State == ENUM_Achievement_State.InProgress)
			{
				Project2App.instance.RateUs(null);
			}
			else if (m_ShowData[m_NowClickID].GUID == 13 && m_ShowData[m_NowClickID].State == ENUM_Achievement_State.InProgress)
			{
				WelriNia.InviteFbFriend(false);
			}
			else
			{
				// The first gift over its limit opens a dialog and stops the loop; the claim then
				// happens only through that dialog's OK button.
				bool allGiftsFit = true;
				for (int i = 0; i < m_ShowData[m_NowClickID].GiftData.Gifts.Count; i++)
				{
					S_GiftData s_GiftData = m_ShowData[m_NowClickID].GiftData.Gifts[i];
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
							Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
							Singleton<GUIOKCancelBox>.instance.OpenEX();
							if (s_GiftData.Type != ENUM_GiftType.ENUM_GiftType_Gold && s_GiftData.Type != ENUM_GiftType.ENUM_GiftType_SP)
							{
							}
							else if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
							{
							}
							else
							{
								Singleton<GUIUserGuide>.instance.PlayByGUID(40);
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
							Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
							Singleton<GUIOKCancelBox>.instance.OpenEX();
							break;
						}
						break;
					}
				}
				if (allGiftsFit)
				{
					GetReward(null);
				}
			}
		}

		/// <summary>
		/// Sends the claim for the achievement index stored in Type; no move flag is set here,
		/// unlike the mission claim.
		/// </summary>
		private void GetReward(tk2dUIItem uiItem)
		{
			if (JsonSlot_Achievement.GetAchievementReward((ENUM_AchievementType)m_ShowData[m_NowClickID].Type))
			{
				Singleton<GUIWaitServerResponse>.instance.Show();
			}
		}

		/// <summary>
		/// Verifies that the template and the reward box for the role's current rewardStage exist,
		/// and shows an error box and stops if either is missing. It then pops the gifts from the
		/// shown entry and removes its shown record. The list itself is not rebuilt here.
		/// </summary>
		public void GetRewardSuccess()
		{
			int type = m_ShowData[m_NowClickID].Type;
			S_Achievement_Tmp data = GameDataDB.AchievementDB.GetData(type);
			if (data == null)
			{
				Singleton<GUIMessageBox>.instance.Show("無法取得成就樣版", "GetRewardSuccess Failed!", ENUM_MessageBoxType.OK);
				return;
			}
			int rewardStage = Project2App.instance.roleSystem.GetRoleData().achievement.rewardStage[type];
			if (GameDataDB.GiftBoxDB.GetData(data.RewardBoxID[rewardStage]) == null)
			{
				Singleton<GUIMessageBox>.instance.Show("無法取得禮包樣版", "GetRewardSuccess Failed!", ENUM_MessageBoxType.OK);
				return;
			}
			List<S_GiftData> gifts = m_ShowData[m_NowClickID].GiftData.Gifts;
			for (int i = 0; i < gifts.Count; i++)
			{
				S_GiftData s_GiftData = gifts[i];
				GUIHUD.instance.AddPopMessage(s_GiftData.Type, s_GiftData.ID, s_GiftData.Count, m_ShowData[m_NowClickID].GiftData.CitizenGUID);
			}
			Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveAchievementShow(m_ShowData[m_NowClickID].GUID);
		}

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

		public void RemoveSlotWithTransform(Transform tempTransform)
		{
			int index = -1;
			index = m_CachedContentItems.FindIndex((Transform r) => r == tempTransform);
			m_ShowData.RemoveAt(index);
			UpdateListGraphics();
			RefreshAllListObject();
		}
	}

	/// <summary>
	/// Screen-sized collider sized in Start; m_InputItemCollider is a second one that is active
	/// only during the slot removal animation.
	/// </summary>
	public GameObject m_InputMaskCollider;

	public GameObject m_InputItemCollider;

	public tk2dUIItem m_CloseButton;

	public TextMeshPro m_missionRewardCountText;

	public tk2dSlicedSprite m_missionRewardCount;

	public TextMeshPro m_dailyMissionRewardCountText;

	public tk2dSlicedSprite m_dailyMissionRewardCount;

	public TextMeshPro m_eventMissionRewardCountText;

	public tk2dSlicedSprite m_eventMissionRewardCount;

	public TextMeshPro m_achievementRewardCountText;

	public tk2dSlicedSprite m_achievementRewardCount;

	public tk2dUIToggleButtonGroup m_ToggleButtonGroupTag;

	public GameObject m_backGroundText;

	/// <summary>
	/// Checked by Close to open the item mall or the citizen list after the menu shuts; reset in
	/// Open.
	/// </summary>
	public bool m_callStore;

	public bool m_callCitizenList;

	/// <summary>
	/// True from a mission claim or refresh until MoveEffectEnd; while set, the three mission Init
	/// methods return without rebuilding.
	/// </summary>
	public bool m_doingMoveEffect;

	public MissionDynamicListController m_MissionDynamicListController;

	public MissionDynamicListController m_DailyMissionDynamicListController;

	public MissionDynamicListController m_EventMissionDynamicListController;

	public AchievementDynamicListController m_AchievementDynamicListController;

	/// <summary>
	/// Hooks the slot buttons on all four lists. It then picks the first tab: index 1, the ordinary
	/// missions, until user guide 12 has played, and index 0, the daily list, after that.
	/// </summary>
	protected virtual void Awake()
	{
		m_MissionDynamicListController.CreateListGraphics();
		m_DailyMissionDynamicListController.CreateListGraphics();
		m_EventMissionDynamicListController.CreateListGraphics();
		m_AchievementDynamicListController.CreateListGraphics();
		if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(12))
		{
			m_ToggleButtonGroupTag.SelectedIndex = 1;
		}
		else
		{
			m_ToggleButtonGroupTag.SelectedIndex = 0;
		}
	}

	private void Start()
	{
		// Both input colliders cover the screen; the item collider is given half the depth of the
		// mask.
		InitPos();
		m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
		m_InputItemCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 0.5f);
		m_CloseButton.OnClickUIItem += OnCloseButtonClick;
		m_ToggleButtonGroupTag.OnChange += OnPressTagBtn;
		// Tab labels come from four consecutive string IDs, one per toggle button in index order.
		for (int i = 0; i < 4; i++)
		{
			m_ToggleButtonGroupTag.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().text = GameDataDB.StrID(2212 + i);
		}
	}

	/// <summary>
	/// Pumps FacebookSys each frame while the menu object is active.
	/// </summary>
	private void Update()
	{
		Project2App.instance.FacebookSys.Update();
	}

	/// <summary>
	/// Clears the "new" marks of the visible quests one last time, then moves the menu to the
	/// "TouchDisabled" layer before closing; Open puts it back on "GUI".
	/// </summary>
	private void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		m_MissionDynamicListController.CheckIfShowNew(null);
		m_DailyMissionDynamicListController.CheckIfShowNew(null);
		m_EventMissionDynamicListController.CheckIfShowNew(null);
		WelriNia.ChangeLayersRecursively(base.transform, "TouchDisabled");
		CloseEX();
		ZalleNo.Log("OnCloseButtonClick", new object[0]);
	}

	/// <summary>
	/// Colours the selected tab label light and the rest grey. It shows only the chosen list's
	/// scroll area: index 0 daily, 1 ordinary, 2 achievements, 3 event. Then it redraws that list's
	/// slots and the empty-list text.
	/// </summary>
	private void OnPressTagBtn(tk2dUIToggleButtonGroup toggleButtonGroup)
	{
		for (int i = 0; i < 4; i++)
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
		m_MissionDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
		m_DailyMissionDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
		m_EventMissionDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
		m_AchievementDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
		switch (toggleButtonGroup.SelectedIndex)
		{
		case 1:
			m_MissionDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
			m_MissionDynamicListController.UpdateSlotsDetail();
			break;
		case 0:
			m_DailyMissionDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
			m_DailyMissionDynamicListController.UpdateSlotsDetail();
			break;
		case 2:
			m_AchievementDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
			m_AchievementDynamicListController.UpdateSlotsDetail();
			break;
		case 3:
			m_EventMissionDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
			m_EventMissionDynamicListController.UpdateSlotsDetail();
			break;
		}
		checkMissionCurrentTab();
	}

	/// <summary>
	/// The badge shows the number of Finish quests and is hidden at zero.
	/// </summary>
	private void UpdateMissionRewardCount()
	{
		int uncollectedRewardCount = m_MissionDynamicListController.GetUncollectedRewardCount();
		if (uncollectedRewardCount > 0)
		{
			m_missionRewardCount.gameObject.SetActive(true);
			m_missionRewardCountText.text = Convert.ToString(uncollectedRewardCount);
		}
		else
		{
			m_missionRewardCount.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Rebuilds the ordinary mission list unless a slot animation is running. ContentLength is
	/// recomputed only after a removal: for example, 5 entries with stride 120 and spacing buffer
	/// 20 give 620. It then scrolls to the first claimable quest and updates the badge.
	/// </summary>
	public void InitMissionList(bool callByMoveEffectEnd)
	{
		if (!m_doingMoveEffect)
		{
			m_MissionDynamicListController.GetMissionData();
			if (callByMoveEffectEnd)
			{
				m_MissionDynamicListController.m_ScrollableArea.ContentLength = m_MissionDynamicListController.GetDisplayDataCount() * m_MissionDynamicListController.GetItemStride() + m_MissionDynamicListController.m_SpacingBuffer;
			}
			m_MissionDynamicListController.UpdateListGraphics();
			m_MissionDynamicListController.RefreshAllListObject();
			m_MissionDynamicListController.CheckIfShowNew(null);
			int uncollectedRewardDataIndex = m_MissionDynamicListController.GetUncollectedRewardDataIndex();
			if (uncollectedRewardDataIndex >= 0)
			{
				m_MissionDynamicListController.ScrollToIndex(uncollectedRewardDataIndex);
			}
			UpdateMissionRewardCount();
		}
	}

	/// <summary>
	/// Same steps as InitMissionList for daily random quests (MissionType 0).
	/// </summary>
	public void InitDailyMissionList(bool callByMoveEffectEnd)
	{
		if (!m_doingMoveEffect)
		{
			m_DailyMissionDynamicListController.GetMissionData(0);
			if (callByMoveEffectEnd)
			{
				m_DailyMissionDynamicListController.m_ScrollableArea.ContentLength = m_DailyMissionDynamicListController.GetDisplayDataCount() * m_DailyMissionDynamicListController.GetItemStride() + m_DailyMissionDynamicListController.m_SpacingBuffer;
			}
			m_DailyMissionDynamicListController.UpdateListGraphics();
			m_DailyMissionDynamicListController.RefreshAllListObject();
			m_DailyMissionDynamicListController.CheckIfShowNew(null);
			int uncollectedRewardDataIndex = m_DailyMissionDynamicListController.GetUncollectedRewardDataIndex();
			if (uncollectedRewardDataIndex >= 0)
			{
				m_DailyMissionDynamicListController.ScrollToIndex(uncollectedRewardDataIndex);
			}
			UpdateDailyMissionRewardCount();
		}
	}

	private void UpdateDailyMissionRewardCount()
	{
		int uncollectedRewardCount = m_DailyMissionDynamicListController.GetUncollectedRewardCount();
		if (uncollectedRewardCount > 0)
		{
			m_dailyMissionRewardCount.gameObject.SetActive(true);
			m_dailyMissionRewardCountText.text = Convert.ToString(uncollectedRewardCount);
		}
		else
		{
			m_dailyMissionRewardCount.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Same steps as InitMissionList for event quests (MissionType 3).
	/// </summary>
	public void InitEventMissionList(bool callByMoveEffectEnd)
	{
		if (!m_doingMoveEffect)
		{
			m_EventMissionDynamicListController.GetMissionData(3);
			if (callByMoveEffectEnd)
			{
				m_EventMissionDynamicListController.m_ScrollableArea.ContentLength = m_EventMissionDynamicListController.GetDisplayDataCount() * m_EventMissionDynamicListController.GetItemStride() + m_EventMissionDynamicListController.m_SpacingBuffer;
			}
			m_EventMissionDynamicListController.UpdateListGraphics();
			m_EventMissionDynamicListController.RefreshAllListObject();
			m_EventMissionDynamicListController.CheckIfShowNew(null);
			int uncollectedRewardDataIndex = m_EventMissionDynamicListController.GetUncollectedRewardDataIndex();
			if (uncollectedRewardDataIndex >= 0)
			{
				m_EventMissionDynamicListController.ScrollToIndex(uncollectedRewardDataIndex);
			}
			UpdateEventMissionRewardCount();
		}
	}

	private void UpdateEventMissionRewardCount()
	{
		int uncollectedRewardCount = m_EventMissionDynamicListController.GetUncollectedRewardCount();
		if (uncollectedRewardCount > 0)
		{
			m_eventMissionRewardCount.gameObject.SetActive(true);
			m_eventMissionRewardCountText.text = Convert.ToString(uncollectedRewardCount);
		}
		else
		{
			m_eventMissionRewardCount.gameObject.SetActive(false);
		}
	}

	private void UpdateAchievementRewardCount()
	{
		int uncollectedRewardCount = m_AchievementDynamicListController.GetUncollectedRewardCount();
		if (uncollectedRewardCount > 0)
		{
			m_achievementRewardCount.gameObject.SetActive(true);
			m_achievementRewardCountText.text = Convert.ToString(uncollectedRewardCount);
		}
		else
		{
			m_achievementRewardCount.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Rebuilds the achievement list; it has no m_doingMoveEffect guard. An index of -1 means
	/// scroll to the first claimable entry, and any other index of 0 or more is scrolled to
	/// directly.
	/// </summary>
	public void InitAchievementList(int index = -1)
	{
		m_AchievementDynamicListController.GetAchievementData();
		m_AchievementDynamicListController.UpdateListGraphics();
		m_AchievementDynamicListController.RefreshAllListObject();
		if (index == -1)
		{
			index = m_AchievementDynamicListController.GetUncollectedRewardDataIndex();
		}
		if (index >= 0)
		{
			m_AchievementDynamicListController.ScrollToIndex(index);
		}
		UpdateAchievementRewardCount();
	}

	/// <summary>
	/// Builds every list before OnPressTagBtn so the selected tab shows current slots and the right
	/// empty-list text.
	/// </summary>
	public override void OpenEX()
	{
		base.gameObject.SetActive(true);
		InitMissionList(false);
		InitDailyMissionList(false);
		InitEventMissionList(false);
		InitAchievementList();
		OnPressTagBtn(m_ToggleButtonGroupTag);
		base.OpenEX();
	}

	/// <summary>
	/// Opens straight on the achievement tab, scrolled to the Facebook friend achievement.
	/// </summary>
	public void OpenToFbFriendAchievement()
	{
		base.gameObject.SetActive(true);
		InitMissionList(false);
		InitDailyMissionList(false);
		InitEventMissionList(false);
		InitAchievementList(m_AchievementDynamicListController.GetAchievementIndexByType(ENUM_AchievementType.ENUM_Achievement_FBFriendInGame));
		m_ToggleButtonGroupTag.SelectedIndex = 2;
		OnPressTagBtn(m_ToggleButtonGroupTag);
		base.OpenEX();
	}

	/// <summary>
	/// Opens straight on the event mission tab.
	/// </summary>
	public void OpenEventMission()
	{
		base.gameObject.SetActive(true);
		InitMissionList(false);
		InitDailyMissionList(false);
		InitEventMissionList(false);
		InitAchievementList();
		m_ToggleButtonGroupTag.SelectedIndex = 3;
		OnPressTagBtn(m_ToggleButtonGroupTag);
		base.OpenEX();
	}

	/// <summary>
	/// Registers the menu with the mask and input-lock lists and resets the claim and navigation
	/// flags. It subscribes the three mission lists' "new" checks to scrolling and clears the marks
	/// of quests already visible.
	/// </summary>
	public override void Open()
	{
		base.Open();
		WelriNia.ChangeLayersRecursively(base.transform, "GUI");
		Project2App.instance.AddShowTranslucentMaskMenuList(base.gameObject);
		Project2App.instance.mapManager.AddLockInputMenuList(base.gameObject);
		m_doingMoveEffect = false;
		m_callStore = false;
		m_callCitizenList = false;
		m_MissionDynamicListController.m_ScrollableArea.OnScroll += m_MissionDynamicListController.CheckIfShowNew;
		m_DailyMissionDynamicListController.m_ScrollableArea.OnScroll += m_DailyMissionDynamicListController.CheckIfShowNew;
		m_EventMissionDynamicListController.m_ScrollableArea.OnScroll += m_EventMissionDynamicListController.CheckIfShowNew;
		Singleton<GUIRoot>.instance.AddOpenUI(this, UICloseCondition.Both);
		m_MissionDynamicListController.CheckIfShowNew(null);
		m_DailyMissionDynamicListController.CheckIfShowNew(null);
		m_EventMissionDynamicListController.CheckIfShowNew(null);
		m_InputItemCollider.gameObject.SetActive(false);
	}

	/// <summary>
	/// Restores unit scale and unregisters the menu. If a citizen dialog set one of the two flags,
	/// it opens the item mall at goods 1 or the full citizen list; the store takes precedence.
	/// </summary>
	public override void Close()
	{
		base.Close();
		base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		Project2App.instance.RemoveShowTranslucentMaskMenuList(base.gameObject);
		Project2App.instance.mapManager.RemoveLockInputMenuList(base.gameObject);
		if (m_callStore)
		{
			Singleton<GUIItemMall>.instance.GoToGoods(1);
		}
		else if (m_callCitizenList)
		{
			Singleton<GUICitizenListNew_Full>.instance.OpenEX();
		}
		Singleton<GUIRoot>.instance.RemoveOpenUI(this);
	}

	public override void CloseEX()
	{
		base.CloseEX();
	}

	/// <summary>
	/// Connects each list's base scroll handler while the menu is enabled; OnDisable removes them.
	/// </summary>
	private void OnEnable()
	{
		m_MissionDynamicListController.m_ScrollableArea.OnScroll += m_MissionDynamicListController.OnScroll;
		m_DailyMissionDynamicListController.m_ScrollableArea.OnScroll += m_DailyMissionDynamicListController.OnScroll;
		m_EventMissionDynamicListController.m_ScrollableArea.OnScroll += m_EventMissionDynamicListController.OnScroll;
		m_AchievementDynamicListController.m_ScrollableArea.OnScroll += m_AchievementDynamicListController.OnScroll;
	}

	/// <summary>
	/// The null checks use Unity's overloaded comparison, so scroll areas that are already
	/// destroyed are skipped. This also removes the CheckIfShowNew handlers added in Open.
	/// </summary>
	private void OnDisable()
	{
		if (m_MissionDynamicListController.m_ScrollableArea != null)
		{
			m_MissionDynamicListController.m_ScrollableArea.OnScroll -= m_MissionDynamicListController.OnScroll;
			m_MissionDynamicListController.m_ScrollableArea.OnScroll -= m_MissionDynamicListController.CheckIfShowNew;
		}
		if (m_DailyMissionDynamicListController.m_ScrollableArea != null)
		{
			m_DailyMissionDynamicListController.m_ScrollableArea.OnScroll -= m_DailyMissionDynamicListController.OnScroll;
			m_DailyMissionDynamicListController.m_ScrollableArea.OnScroll -= m_DailyMissionDynamicListController.CheckIfShowNew;
		}
		if (m_EventMissionDynamicListController.m_ScrollableArea != null)
		{
			m_EventMissionDynamicListController.m_ScrollableArea.OnScroll -= m_EventMissionDynamicListController.OnScroll;
			m_EventMissionDynamicListController.m_ScrollableArea.OnScroll -= m_EventMissionDynamicListController.CheckIfShowNew;
		}
		if (m_AchievementDynamicListController.m_ScrollableArea != null)
		{
			m_AchievementDynamicListController.m_ScrollableArea.OnScroll -= m_AchievementDynamicListController.OnScroll;
		}
	}

	/// <summary>
	/// Counts straight from role data, so it works without building any list. It counts finished
	/// quests of every type plus each of the 18 achievements whose reward stage differs from its
	/// finish stage, including achievements hidden by the user guide check.
	/// </summary>
	public int GetUncollectedRewardCount()
	{
		int count = 0;
		foreach (KeyValuePair<int, S_QuestData> questDatum in Project2App.instance.roleSystem.GetRoleData().questData)
		{
			if (questDatum.Value.state == ENUM_QuestState.ENUM_QuestState_Finish)
			{
				count++;
			}
		}
		S_Achievement achievement = Project2App.instance.roleSystem.GetRoleData().achievement;
		int rewardStage = -1;
		int finishStage = -1;
		for (int i = 0; i < 18; i++)
		{
			GameDataDB.AchievementDB.GetData(i);
			rewardStage = achievement.rewardStage[i];
			finishStage = achievement.finishStage[i];
			if (rewardStage != finishStage)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Shows the background text only when the selected tab's list has no entries.
	/// </summary>
	private void checkMissionCurrentTab()
	{
		int ContentItemsCount = 0;
		switch (m_ToggleButtonGroupTag.SelectedIndex)
		{
		case 1:
			ContentItemsCount = m_MissionDynamicListController.GetDisplayDataCount();
			break;
		case 0:
			ContentItemsCount = m_DailyMissionDynamicListController.GetDisplayDataCount();
			break;
		case 3:
			ContentItemsCount = m_EventMissionDynamicListController.GetDisplayDataCount();
			break;
		case 2:
			ContentItemsCount = m_AchievementDynamicListController.GetDisplayDataCount();
			break;
		}
		m_backGroundText.SetActive(ContentItemsCount <= 0);
	}
}
