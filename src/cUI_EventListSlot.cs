/*
 * Shows one event in an event list: its name, a remotely loaded icon, the stage and level
 * requirement, and the start time within the current weekly cycle. It also shows a per-second
 * countdown to the end time and the event's progress. SetData fills everything and starts a
 * repeating UpdateRemainTime call. SetSelected and clicks switch the row's sprite and colors
 * through UpdateUI. The countdown methods are virtual and share m_EndTime and m_Selected with
 * subclasses.
 */
using UnityEngine;
using System;
using TMPro;

public class cUI_EventListSlot : MonoBehaviour
{
	public tk2dSpriteFromTexture m_Icon;
	public tk2dSlicedSprite m_BG;
	public TextMesh m_EventNameText;
    public tk2dSprite m_NewSprite;
    public TextMesh m_StartTitle;
	public TextMesh m_StartDetail;
	public TextMesh m_StartTimeTitle;
	public TextMesh m_StartTime;
	public TextMesh m_RemainTime;
    public TextMesh m_ProgressText;
    public tk2dUIItem m_ItemButton;
	public tk2dSprite m_CompletedIcon;

	protected DateTime m_EndTime;
	protected bool m_Selected;
	private string m_IconID;

	protected virtual void Awake ()
	{
		m_Selected = false;
		m_StartTitle.text = GameDataDB.StrID(2404);
		m_StartTimeTitle.text = GameDataDB.StrID(2405);

		m_ItemButton.OnClickUIItem += SlotOnClick;
	}

	public virtual void SetData(EventSlotData slotData)
    {
		m_EventNameText.text = slotData.m_Name;
		m_Icon.gameObject.SetActive(false);
		m_IconID = slotData.m_IconID;
		// The icon stays hidden until the texture arrives. The callback checks m_IconID, so a row
		// reused for another event before the load finishes ignores the older texture.
		Project2App.instance.m_TextureManager.DoPreLoadTexture(slotData.m_IconID, texture =>
		{
			if (m_IconID == slotData.m_IconID)
			{
				SetIconTexture(texture);
			}
		});

        S_PvpLv_Tmp pvpLv = GameDataDB.PvpLvDB.GetData(slotData.m_PveLv);
        // Progress packs stage and step: 23 becomes 3-4 (23 / 10 + 1 and 23 % 10 + 1). A negative
        // value shows only the level name.
        if(slotData.m_PveProgress >= 0)
        {
            int mainLv = slotData.m_PveProgress/10 + 1;
            int subLv = slotData.m_PveProgress%10 + 1;
            m_StartDetail.text = String.Format("{0}\"{1}-{2}\"\n", GameDataDB.StrID(1024), mainLv, subLv);
            m_StartDetail.text += pvpLv.Name_CH;
        }else{
           m_StartDetail.text = pvpLv.Name_CH;
        }

        DateTime serverNow = Project2App.instance.ServerTimeNow;
		// Weekdays are numbered Monday 1 to Sunday 7. The loop steps back one day at a time until
		// it reaches m_Cycle, so it ends only for values 1 to 7. For example, Wednesday (3) with
		// cycle 1 steps back 2 days.
		int weekday = Convert.ToInt32(serverNow.DayOfWeek);
		if(weekday == 0)
			weekday = 7;
		int totalminus = 0;
		while(weekday != slotData.m_Cycle)
		{
			--weekday;
			if(weekday == 0)
				weekday = 7;
			++totalminus;
		}

		if(totalminus > 0)
			serverNow = serverNow.AddDays(-totalminus);
		m_StartTime.text = string.Format("{0}/{1}/{2} {3}:00", serverNow.Year, serverNow.Month, serverNow.Day, slotData.m_BeginHour);

		m_EndTime = slotData.m_EndTime;
        UpdateRemainTime();
        // Any earlier repeating call is cancelled first so a reused row never runs two timers.
        this.CancelInvoke("UpdateRemainTime");
        this.InvokeRepeating("UpdateRemainTime", 1, 1);

		// At or past the maximum, the done text shows, and a challenge event keeps the completed
		// icon hidden. Otherwise the current step is shown one-based, so progress 2 of 5 reads
		// 3/5.
		if(slotData.m_NowProgress >= slotData.m_MaxProgress)
		{
			if(slotData.m_IsChallenge == 1)
			{
				m_ProgressText.text = string.Format("{0} {1}", GameDataDB.StrID(2407), GameDataDB.StrID(2417));
				m_CompletedIcon.gameObject.SetActive(false);
	            ZalleNo.Log(MsgLv.ENUM_Event, "進度到達了，但是為挑戰活動可以重複挑戰 slotData.m_NowProgress = {0}, slotData.m_MaxProgress = {1}", slotData.m_NowProgress, slotData.m_MaxProgress);
			}else{
				m_ProgressText.text = string.Format("{0} {1}", GameDataDB.StrID(2407), GameDataDB.StrID(2417));
				m_CompletedIcon.gameObject.SetActive(true);
			}
		}else{
			m_ProgressText.text = string.Format("{0} {1}/{2}", GameDataDB.StrID(2407), slotData.m_NowProgress+1, slotData.m_MaxProgress);
			m_CompletedIcon.gameObject.SetActive(false);
		}

        m_NewSprite.gameObject.SetActive(slotData.m_IsNew);
    }

    private void SetIconTexture(Texture texture)
    {
        m_Icon.gameObject.SetActive(true);
        m_Icon.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }

    protected virtual void UpdateUI()
    {
        if(m_Selected)
        {
        	m_BG.SetSprite("SelectedLongFrame1_new");
            m_StartTitle.color = WelriNia.ConvertRGBToColor(10, 75, 105);
            m_StartDetail.color = WelriNia.ConvertRGBToColor(255, 255, 255);
			m_StartTimeTitle.color = WelriNia.ConvertRGBToColor(32, 64, 128);
			m_StartTime.color = WelriNia.ConvertRGBToColor(32, 64, 128);
		}else{
			m_BG.SetSprite("LongFrame_GrayBlue");
			m_StartTitle.color = WelriNia.ConvertRGBToColor(42, 182, 255);
			m_StartDetail.color = WelriNia.ConvertRGBToColor(200, 240, 255);
			m_StartTimeTitle.color = WelriNia.ConvertRGBToColor(0, 170, 255);
			m_StartTime.color = WelriNia.ConvertRGBToColor(0, 170, 255);
		}
        UpdateRemainTime();
    }

	/// <summary>
	/// Stops its own repeating call once the end time is reached and shows the ended text instead
	/// of a countdown.
	/// </summary>
	protected virtual void UpdateRemainTime()
	{
		TimeSpan remainSpan = GetRemainSpan();
		TimeSpan zeroSpan = new TimeSpan(0);
		if(remainSpan <= zeroSpan)
		{
			this.CancelInvoke("UpdateRemainTime");
			remainSpan = zeroSpan;
			m_RemainTime.text = GameDataDB.StrID(2428);
		}else{
			m_RemainTime.text = String.Format("{0} {1}", GameDataDB.StrID(2406), WelriNia.TimeSpanToString(remainSpan));
		}
		SetRemainTimeColor();
	}

	/// <summary>
	/// Less than one hour left switches to a red tone, darker when the row is selected.
	/// </summary>
	protected virtual void SetRemainTimeColor()
	{
		TimeSpan remainSpan = GetRemainSpan();
		if(m_Selected)
		{
			if(remainSpan.TotalHours < 1)
				m_RemainTime.color = WelriNia.ConvertRGBToColor(133, 0, 0);
			else
				m_RemainTime.color = WelriNia.ConvertRGBToColor(0, 255, 240);
		}else{
            if(remainSpan.TotalHours < 1)
                m_RemainTime.color = WelriNia.ConvertRGBToColor(255, 42, 0);
            else
                m_RemainTime.color = WelriNia.ConvertRGBToColor(20, 235, 255);
        }
	}

	/// <summary>
	/// Remaining time is m_EndTime minus UTC now plus the app's correction, so m_EndTime is read on
	/// that corrected clock.
	/// </summary>
	protected virtual TimeSpan GetRemainSpan()
	{
		DateTime now = DateTime.UtcNow;
		return m_EndTime - (now + Project2App.instance.CorrectionTime);
	}

	public void SetSelected(bool isSelected)
	{
		m_Selected = isSelected;
		UpdateUI();
	}

	private void SlotOnClick(tk2dUIItem uiItem)
	{
		SetSelected(true);
	}
}
