/*
 * Shows a challenge event in the event list and adds the player's own record below the event
 * details that the base slot draws. SetData formats the stored record according to the challenge
 * type. It shows a prompt while the record is flagged new and clears records whose start date is
 * more than three days old. When the slot is disabled, OnDisable clears the new flag and saves.
 * Remaining time is counted 48 hours short of the event end, and the extra texts are recolored by
 * selection state.
 */
using UnityEngine;
using System;

using Holoville.HOTween;

using TMPro;


public class cUI_ChallengeEventListSlot : cUI_EventListSlot
{
	public TextMesh 	m_SelfRecordTitle;
	public TextMesh 	m_NewRecordPrompt;
	public TextMesh 	m_RecordMsg;

	/// <summary>
	/// Holds the challenge shown by this slot. It is assigned only after SetData finds a record,
	/// and OnDisable reads it back to find which record to mark as seen.
	/// </summary>
	int					m_ChallengeGUID;

	/// <summary>
	/// Clears the "new" flag when the slot is hidden, so the new-record prompt appears for at most
	/// one showing of a record. It saves only when the flag actually changes.
	/// </summary>
	void OnDisable()
	{
		S_SelfChallengeData data = Project2App.instance.m_GameDataManager.m_GameSystemData.GetSelfChallengeData( m_ChallengeGUID );

		//沒界面資料、沒挑戰記錄
		if( data == null )
			return;

		if( data.bIsNew == true )
		{
			data.bIsNew = false;

			// The record is written back before SaveData so the saved state includes the cleared
			// flag.
			Project2App.instance.m_GameDataManager.m_GameSystemData.UpdateSelfChallengeData( m_ChallengeGUID , data );
			Project2App.instance.m_GameDataManager.SaveData();
		}
	}

	public override void SetData( EventSlotData slotData )
	{
		// Resets the record text and prompt before any early return below, so a reused slot never
		// keeps the previous challenge's record.
		m_RecordMsg.text = "";

		m_NewRecordPrompt.gameObject.SetActive( false );
		m_NewRecordPrompt.text = string.Format( "<{0}>" , GameDataDB.StrID( 2424 ) );


		base.SetData( slotData );

		S_Event_Tmp eventTmp = GameDataDB.EventDB.GetData( slotData.m_TmpID );

		if( eventTmp == null )
        {
            Debug.LogError( "錯誤!! m_TmpID 取不到樣板" + slotData.m_TmpID );
			return;
        }

		// The event template carries the challenge key used to look up the player's record.
		int challengeGUID = eventTmp.GetChallengeGUID();

		S_SelfChallengeData data = Project2App.instance.m_GameDataManager.m_GameSystemData.GetSelfChallengeData( challengeGUID );

		//沒挑戰記錄
		if( data == null )
			return;


		// Challenge types not listed in the switch leave this empty, so the record line is blank
		// for them.
		string recordMsg = "";

		//挑戰類型 挑戰記錄項目
		switch( (ENUM_Challenge_Type) eventTmp.ChallengeType )
		{
			case ENUM_Challenge_Type.ENUM_Challenge_Type_Time:
				recordMsg = string.Format( GameDataDB.StrID( 2418 ) , WelriNia.TimeSpanToString( data.iLastTime ) );
				break; 

			case ENUM_Challenge_Type.ENUM_Challenge_Type_Troop:
				recordMsg = string.Format( GameDataDB.StrID( 2419 ) , data.iLastTroopPoint );
				break; 

			case ENUM_Challenge_Type.ENUM_Challenge_Type_Damage_percent:
				recordMsg = string.Format( GameDataDB.StrID( 2420 ) , data.iDamagePercent );
				break; 

			case ENUM_Challenge_Type.ENUM_Challenge_Type_God_power:
				recordMsg = string.Format( GameDataDB.StrID( 2421 ) , data.iLastGodPower );
				break; 
		}

		m_RecordMsg.text = recordMsg;


		// Assigned only at this point, so the key remains unset when the template or the record is
		// missing.
		m_ChallengeGUID = challengeGUID;

		if( data.bIsNew == true )
		{
			m_NewRecordPrompt.gameObject.SetActive( true );
		}

		// With no start time there is nothing to age out, and the record stays.
		if( data.challengeStartTime == null )
			return;


		System.DateTime startTime;
		System.DateTime now;

		// DateTime.Parse throws on text it cannot read, so challengeStartTime must hold a parsable
		// date.
		startTime 	= System.DateTime.Parse( data.challengeStartTime );
		now 		= System.DateTime.Now; 

		ZalleNo.Log( MsgLv.ENUM_Event , "m_ChallengeGUID {0} 舊的紀錄日期是 old DayOfYear = {1} , 新的 now DayOfYear = {2}" , m_ChallengeGUID , startTime.DayOfYear , now.DayOfYear );

		//紀錄超過三天 , 刪除舊紀錄
		if( ( now.Date - startTime.Date ).TotalDays > 3 )
		{
			ZalleNo.Log( MsgLv.ENUM_Event , "紀錄超過三天，刪除舊紀錄 m_ChallengeGUID = {0}" , m_ChallengeGUID );
			Project2App.instance.m_GameDataManager.m_GameSystemData.ClearSelfChallengeData( m_ChallengeGUID );
		}
	}
	/// <summary>
	/// Subtracts a fixed 48 hours and the app's correction offset from the time left. For example,
	/// an m_EndTime 50 hours after the corrected UTC now yields 2 hours.
	/// </summary>
	protected override TimeSpan GetRemainSpan()
	{
		TimeSpan pauseTimeSpan 	= new TimeSpan( 48 , 0 , 0 );
		DateTime now 			= System.DateTime.UtcNow; 

		return m_EndTime - ( now + Project2App.instance.CorrectionTime + pauseTimeSpan );
	}

	/// <summary>
	/// Selected slots get dark text, including the base start-time labels. Unselected slots leave
	/// the start-time colors to base.UpdateUI.
	/// </summary>
	protected override void UpdateUI()
	{
		base.UpdateUI();
		
		if( m_Selected == true )
		{
			m_StartTimeTitle.color  = WelriNia.ConvertRGBToColor( 20 , 32 , 80 );
			m_StartTime.color       = WelriNia.ConvertRGBToColor( 20 , 32 , 80 );
			m_NewRecordPrompt.color	= WelriNia.ConvertRGBToColor( 146 , 0 , 13 );
			m_SelfRecordTitle.color = WelriNia.ConvertRGBToColor( 20 , 32 , 80 );
			m_RecordMsg.color       = WelriNia.ConvertRGBToColor( 125 , 236 , 232 );
		}
		else
		{
			m_NewRecordPrompt.color = WelriNia.ConvertRGBToColor( 255 , 67 , 83 );
			m_SelfRecordTitle.color = WelriNia.ConvertRGBToColor( 0 , 170 , 255 );
			m_RecordMsg.color       = WelriNia.ConvertRGBToColor( 127 , 255 , 255 );
		}
	}
	/// <summary>
	/// Uses the 48-hour-shortened span from GetRemainSpan. For example, 49.5 real hours before
	/// m_EndTime gives 1.5 hours, which keeps the normal color; below 1 hour the warning color is
	/// used.
	/// </summary>
	protected override void SetRemainTimeColor()
	{
		TimeSpan remainSpan = GetRemainSpan();

		if( m_Selected == true )
		{
			if( remainSpan.TotalHours < 1 )
				m_RemainTime.color = WelriNia.ConvertRGBToColor( 133 , 0 , 0 );
			else
				m_RemainTime.color = WelriNia.ConvertRGBToColor( 0 , 96 , 192 );
		}
		else
		{
			if( remainSpan.TotalHours < 1 )
				m_RemainTime.color = WelriNia.ConvertRGBToColor( 255 , 42 , 0 );
			else
				m_RemainTime.color = WelriNia.ConvertRGBToColor( 0 , 255 , 255 );
		}
	}
}
