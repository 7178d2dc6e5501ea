/*
 * Binds one mission row in the mission list. SetData clears what the previous binding left
 * (countdown, removal callback, refresh flag), shows progress for some finish types, and picks a
 * button state through one of the SetSlot methods. It also shows the first reward and, when the
 * mission has a deadline, starts a countdown. UpdateMissionDeadLine formats the time left; once
 * the deadline passes, it stops repeating and hands the row's transform to the removal callback.
 */
using System;
using UnityEngine;
using Robot;

public class cUI_MissionListMenuSlot : MonoBehaviour
{
	public tk2dSprite m_StatusIcon;

	public tk2dSprite m_TypeIcon;

	public TextMesh m_TimeText;

	public TextMesh m_GiftTitleText;

	public TextMesh m_TitleText;

	public SmartTextMesh m_DetailText;

	public TMPro.TextMeshPro m_ProgressText;

	public tk2dUIProgressBar m_ProgressBar;

	public tk2dSprite m_GiftIcon;

	public tk2dSprite m_StarIcon;

	public TMPro.TextMeshPro m_GiftValue;

	public tk2dUIItem m_Button;

	public tk2dSprite m_DisabledButton;

	public tk2dSprite m_Icon;

	public TextMesh m_ButtonText;

	/// <summary>
	/// Found in SetData, so SetSlotFinish, SetSlotRefresh and SetSlotGoTo need SetData to have run
	/// once before they are called.
	/// </summary>
	private tk2dSprite m_ButtonBg;

	/// <summary>
	/// Compared with DateTime.Now by raw ticks, so it is read as local time.
	/// </summary>
	private DateTime m_MissionDeadLine;

	/// <summary>
	/// Set only for missions with a deadline; it is passed this row's transform when time runs out.
	/// </summary>
	private Action<Transform> m_RemoveSlotCallBack;

	/// <summary>
	/// Only SetSlotRefresh sets this to true, and each SetData resets it to false.
	/// </summary>
	public bool m_ShowRefreshButton { get; private set; }

	public void SetData(MissionShowData data)
	{
		m_GiftTitleText.text = GameDataDB.StrID(2210);
		m_TypeIcon.SetSprite(data.IconName);
		m_TitleText.text = data.Name;
		m_DetailText.UnwrappedText = data.Note;
		m_DetailText.NeedsLayout = true;
		m_ButtonBg = m_Button.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
		// Cancelling here stops a reused slot from counting down, or removing itself, on the
		// previous mission's deadline.
		if (IsInvoking("UpdateMissionDeadLine"))
		{
			CancelInvoke("UpdateMissionDeadLine");
		}
		m_RemoveSlotCallBack = null;
		m_ShowRefreshButton = false;
		// Progress is shown for finish types from EquipFirstStar up to but not including
		// ComicPass, in enum order, plus UseGodPower. Progress is capped at FinishCond1: progress
		// 7 of 5 shows "5/5" with a full bar. N0 adds group separators in the current culture, for
		// example 12,000.
		if ((data.FinishType >= ENUM_QuestFinishType.ENUM_QFType_EquipFirstStar && data.FinishType < ENUM_QuestFinishType.ENUM_QFType_ComicPass) || data.FinishType == ENUM_QuestFinishType.ENUM_QFType_UseGodPower)
		{
			int progress = data.Progress;
			if (progress > data.FinishCond1)
			{
				progress = data.FinishCond1;
			}
			m_ProgressBar.gameObject.SetActive(value: true);
			m_ProgressBar.Value = (float)progress / (float)data.FinishCond1;
			m_ProgressText.text = $"{progress:N0}/{data.FinishCond1:N0}";
		}
		else
		{
			m_ProgressBar.gameObject.SetActive(value: false);
		}
		// A finished mission becomes claimable, and its new flag is removed and saved so the
		// marker does not return. An in-progress invite-friend mission gets a go-to button, while
		// other in-progress missions are locked. Any other state shows the gift as already taken.
		if (data.state == ENUM_QuestState.ENUM_QuestState_Finish)
		{
			SetSlotFinish();
			if (data.IsNewQuest)
			{
				Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewQuest(data.GUID);
				Project2App.instance.m_GameDataManager.SaveData();
				data.IsNewQuest = false;
			}
		}
		else if (data.state == ENUM_QuestState.ENUM_QuestState_InProgress)
		{
			if (data.FinishType == ENUM_QuestFinishType.ENUM_QFType_InviteFriend)
			{
				SetSlotGoTo();
			}
			else
			{
				SetSlotInProgress();
			}
			if (data.IsNewQuest)
			{
				tk2dSpriteCollectionData tk2dSpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("MissionUIIconCollection");
				if (tk2dSpriteCollectionData == null)
				{
					WelriNia.DebugErrorLogForUnityEditor("Resources tk2dSpriteCollectionData can't find!  CollectionName:CommonUIIconCollection");
				}
				else
				{
					m_StatusIcon.SetSprite(tk2dSpriteCollectionData, "StatusIcon_01");
					m_StatusIcon.gameObject.SetActive(value: true);
				}
			}
			else
			{
				m_StatusIcon.gameObject.SetActive(value: false);
			}
		}
		else
		{
			SetSlotGotGift();
		}
		// Only the first gift is shown, so Gifts must not be empty.
		S_GiftData s_GiftData = data.GiftData.Gifts[0];
		m_GiftValue.text = $"X{s_GiftData.Count:N0}";
		SpriteHelper.SetGiftIconSprite(m_GiftIcon, m_StarIcon, s_GiftData.Type, s_GiftData.ID, data.GiftData.CitizenGUID);
		if (data.MissionDeadLine != null)
		{
			m_TimeText.gameObject.SetActive(value: true);
			// Counts down once per second, starting one second after an immediate first update. The
			// callback is set only after that update, so a mission already past its deadline is
			// removed at the first tick rather than while the list is still binding its slots.
			m_MissionDeadLine = Convert.ToDateTime(data.MissionDeadLine);
			UpdateMissionDeadLine();
			InvokeRepeating("UpdateMissionDeadLine", 1f, 1f);
			m_RemoveSlotCallBack = data.RemoveSlotCallBack;
		}
		else
		{
			// Without a deadline there is no countdown and no callback, so the row never removes
			// itself.
			m_TimeText.gameObject.SetActive(value: false);
		}
	}

	public void SetSlotFinish()
	{
		// Claimable state: the button is enabled and shows the can-get icon instead of text.
		m_StatusIcon.gameObject.SetActive(value: true);
		tk2dSpriteCollectionData tk2dSpriteCollectionData = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIElementCollection");
		if (tk2dSpriteCollectionData == null)
		{
			WelriNia.DebugErrorLogForUnityEditor("Resources tk2dSpriteCollectionData can't find!  CollectionName:CommonUIIconCollection");
		}
		else
		{
			m_StatusIcon.SetSprite(tk2dSpriteCollectionData, "StatusIcon_02");
		}
		m_Button.enabled = true;
		m_ButtonBg.SetSprite("Button_03_3y");
		m_DisabledButton.gameObject.SetActive(value: false);
		m_Icon.SetSprite("Icon_CanGet");
		m_Icon.gameObject.SetActive(value: true);
		m_ButtonText.gameObject.SetActive(value: false);
	}

	public void SetSlotRefresh()
	{
		// The only state that sets m_ShowRefreshButton.
		m_Button.enabled = true;
		m_ButtonBg.SetSprite("Button_03_3");
		m_DisabledButton.gameObject.SetActive(value: false);
		m_ShowRefreshButton = true;
		m_Icon.SetSprite("Icon_Refresh_Special");
		m_Icon.gameObject.SetActive(value: true);
		m_ButtonText.gameObject.SetActive(value: false);
	}

	public void SetSlotInProgress()
	{
		// Locked state. The button background is left unchanged and only covered by the disabled
		// sprite.
		m_Button.enabled = false;
		m_DisabledButton.gameObject.SetActive(value: true);
		m_Icon.SetSprite("Icon_Lock");
		m_Icon.gameObject.SetActive(value: true);
		m_ButtonText.gameObject.SetActive(value: false);
	}

	public void SetSlotGoTo()
	{
		m_Button.enabled = true;
		m_ButtonBg.SetSprite("Button_03_3");
		m_DisabledButton.gameObject.SetActive(value: false);
		m_Icon.gameObject.SetActive(value: false);
		m_ButtonText.gameObject.SetActive(value: true);
		m_ButtonText.text = GameDataDB.StrID(2211);
	}

	public void SetSlotGotGift()
	{
		// Taken state: the button is disabled and the icon is drawn at 0.7 alpha. No other method
		// here resets m_Icon.color.
		m_StatusIcon.gameObject.SetActive(value: true);
		if (tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIElementCollection") == null)
		{
			WelriNia.DebugErrorLogForUnityEditor("Resources tk2dSpriteCollectionData can't find!  CollectionName:CommonUIIconCollection");
		}
		else
		{
			m_StatusIcon.SetSprite("StatusIcon_02");
		}
		m_Button.enabled = false;
		m_DisabledButton.gameObject.SetActive(value: true);
		m_Icon.SetSprite("Icon_CanGet");
		m_Icon.color = new Color(1f, 1f, 1f, 0.7f);
	}

	public void UpdateMissionDeadLine()
	{
		// Once now reaches the deadline, the repeat stops and the callback runs. With an hour or
		// more left, the text shows total hours including days: 1 day 2 h 5 min gives "26H 05M".
		// Under an hour it shows minutes and seconds, in red below 30 minutes or at exactly 30:00,
		// otherwise in grey. The colour is set only in that under-an-hour branch.
		DateTime now = DateTime.Now;
		TimeSpan timeSpan = new TimeSpan(now.Ticks);
		TimeSpan t = new TimeSpan(m_MissionDeadLine.Ticks);
		if (timeSpan.CompareTo(t) >= 0)
		{
			CancelInvoke("UpdateMissionDeadLine");
			m_RemoveSlotCallBack?.Invoke(base.transform);
		}
		else
		{
			TimeSpan timeSpan2 = t - timeSpan;
			if (timeSpan2.TotalHours >= 1.0)
			{
				m_TimeText.text = $"{GameDataDB.StrID(2207)} {timeSpan2.Hours + timeSpan2.Days * 24:00}H {timeSpan2.Minutes:00}M";
			}
			else
			{
				m_TimeText.text = $"{GameDataDB.StrID(2207)} {timeSpan2.Minutes:00}M {timeSpan2.Seconds:00}S";
				if (timeSpan2.TotalMinutes < 30.0 || (timeSpan2.Minutes == 30 && timeSpan2.Seconds == 0))
				{
					m_TimeText.color = WelriNia.ConvertRGBToColor(255, 36, 13);
				}
				else
				{
					m_TimeText.color = WelriNia.ConvertRGBToColor(194, 192, 173);
				}
			}
		}
	}

	public void UpdateDetail()
	{
		// SetData only marks the detail text for layout; this also forces the update right away.
		m_DetailText.NeedsLayout = true;
		m_DetailText.ForceUpdate();
	}
}
