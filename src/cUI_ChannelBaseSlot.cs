/*
 * Shared base for channel chat rows: it shows how long ago the message was created and alternates
 * the row background.
 */
using UnityEngine;
using System;

using Holoville.HOTween;

using TMPro;

public class cUI_ChannelBaseSlot : MonoBehaviour
{
	public tk2dSlicedSprite	m_BG;
	public TextMesh			m_TitleText;
	public TextMesh			m_NameText;
	public TextMesh			m_TimeText;
	public TextMesh			m_MessageText;

	protected DateTime		m_CreateTime;
	void Start()
	{
	
	}

	public void UpdateTime()
	{
		TimeSpan remain = WelriNia.ElapsedTime( m_CreateTime );

		// Spans under 60 seconds show no time text.
		if( remain.TotalSeconds >= 60 )
		{
			m_TimeText.text = WelriNia.TimeSpanToString( remain ) + GameDataDB.StrID( 2106 );
		}
		else
		{
			m_TimeText.text = "";
		}
	}

	protected void SetBgSprite( int index )
	{
		// Even indexes use the dark sprite and odd ones the light sprite. A negative odd index
		// gives -1 from %, so it also gets the light sprite.
		if( index % 2 == 0 )
		{
			m_BG.SetSprite( "Background_List_ItemSeparate_Dark" );
		}
		else
		{
			m_BG.SetSprite( "Background_List_ItemSeparate_Light" );
		}
	}
}
