/*
 * Fills a chat row for guild or zone messages. SetGuildData works out the sender's title and name;
 * for any slot type other than Normal, it hides both and shows a note instead. Both entry points
 * then call SetUI, which lays out the message text, sets the age text and grows the background by
 * the message height.
 */
using UnityEngine;

using Holoville.HOTween;

using TMPro;

public class cUI_ChannelMessageSlot : cUI_ChannelBaseSlot
{
	public TextMesh			m_NoteText;
	public SmartTextMesh			m_MsgTextMesh;

	void Start()
	{
	}

	/// <summary>
	/// Only the Normal slot type looks up the sender in the player's own guild by role DBID. If the
	/// member isn't found, the title and name are blanked.
	/// </summary>
	public void SetGuildData( S_GuildMessageData message , int index , ENUM_GUILD_CHANNEL_SLOT_TYPE type )
	{
		if( type == ENUM_GUILD_CHANNEL_SLOT_TYPE.Normal )
		{
			Vector2 clipSize;

			S_GuildMemberData guildData = Project2App.instance.m_GuildSystem.GetMemberData( Project2App.instance.m_GuildSystem.m_MyGuildData.guildDBID , message.roleDBID );

			if( guildData == null )
			{
				m_NameText.text = m_TitleText.text = "";
			}
			else
			{
				switch( guildData.title )
				{ 
					case Enum_MemberTitle.Enum_MemberTitle_Elder:
						m_TitleText.text = GameDataDB.StrID( 3515 );
						break; 

					case Enum_MemberTitle.Enum_MemberTitle_Chief:
						m_TitleText.text = GameDataDB.StrID( 3516 );
						break; 

					default:
						m_TitleText.text = "";
						break;
				}

				//計算偏移
				Vector3 localPos = m_TitleText.transform.localPosition;

				clipSize = m_TitleText.GetComponent<Renderer>().bounds.size;
				// The name is moved right by the rendered title width plus 10 units. An empty
				// title has zero width, so the name stays at the title's spot.
				if( clipSize.x > 0 )
					localPos.x += clipSize.x + 10f;

				m_NameText.text = string.Format( "{0}" , guildData.roleName );
				m_NameText.transform.localPosition = localPos;
			}
		}
		else
		{
			// Non-normal rows show a note in place of the title and name.
			m_TitleText.gameObject.SetActive( false );
			m_NameText.gameObject.SetActive( false );

			m_NoteText.text = GameDataDB.StrID( 3572 );
			m_NoteText.gameObject.SetActive( true );
		}


		SetUI( index , message.content , message.CreateTime );
	}
	public void SetZoneData( S_ZoneMessageData message , int index )
	{
		m_TitleText.text = "";
		m_NameText.text = string.Format( "{0}" , message.roleName );

		SetUI( index , message.content , message.CreateTime );
	}

	void SetUI( int index , string msg , System.DateTime createTime )
	{
		Vector2 clipSize;
		float newMessageHeight;

		SetBgSprite( index );

		//訊息位置設定
		m_MsgTextMesh.UnwrappedText = msg;
		// The layout is flagged and forced now, before the message renderer's bounds are measured
		// further down.
		m_MsgTextMesh.NeedsLayout = true;

		m_MsgTextMesh.ForceUpdate();

		
		//時間
		m_CreateTime = createTime;
		// m_CreateTime must be set before UpdateTime, which reads it.
		UpdateTime();


		clipSize = m_MessageText.GetComponent<Renderer>().bounds.size;
		newMessageHeight = clipSize.y;

		clipSize = m_BG.dimensions;
		// The message height is added to the background's current size rather than replacing it.
		// The row height is therefore the starting background height plus the message height.
		clipSize.y += newMessageHeight;
		m_BG.dimensions = clipSize;
	}
}
