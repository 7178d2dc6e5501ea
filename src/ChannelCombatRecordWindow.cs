/*
 * Shows one shared PvP combat record in a HUD window. Awake anchors the window and clones six
 * troop slots from a reference object, and Start wires the exit and replay buttons. SetUI fills
 * stars, damage, both players, result text, rewards, troops and replay availability from the
 * record. It then keeps the record's combat data in m_CombatHistory, which the replay button reads
 * and Close clears. The record's type decides whether the player is shown as attacker or defender,
 * and the win rule flips with it.
 */
using System;
using UnityEngine;
using TMPro;

[PrefabAttribute("Prefabs/HUD/Menu/ChannelCombatRecordWindow")]
public class ChannelCombatRecordWindow : Singleton<ChannelCombatRecordWindow>
{

	public tk2dSprite[] m_StarIcon = new tk2dSprite[3];
	public tk2dSprite[] m_StarIcon_Empty = new tk2dSprite[3];
	public tk2dSprite m_WinLight;
	public TextMeshPro m_PercentValue;
	public TextMeshPro m_ResultWinText;
	public TextMeshPro m_ResultLoseText;
	public tk2dUIItem m_ExitButton;
	public tk2dSlicedSprite m_FrameBG;

	public TextMesh m_AttackerName;
	
	public UserHeadPicture m_AttackerHeadPicture;
	public cUI_PvpExpIcon m_AttackerPvpIcon;
	public TextMeshPro m_AttackerPvpScore;
	public TextMeshPro m_AttackerLv;
	public GuildFlag m_AttackerGuildFlag;
	

	public TextMesh m_AttackerGuildName;
	public TextMesh m_DefenderName;

	public UserHeadPicture m_DefenderHeadPicture;
	public cUI_PvpExpIcon m_DefenderPvpIcon;
	public TextMeshPro m_DefenderPvpScore;
	public TextMeshPro m_DefenderLv;
	public GuildFlag m_DefenderGuildFlag;

	public TextMesh m_DefenderGuildName;

	public TextMeshPro m_GoldValueText;
	public TextMeshPro m_SoulValueText;
	public cUI_PvpExpIcon m_ScoreValueIcon;
	public TextMeshPro m_ScoreValueText;

	public GameObject m_AllCitizenContent;
	public GameObject m_CitizenSlotRefObj;
	public cUI_MessageCitizenSlot[] m_CitizenSlot = new cUI_MessageCitizenSlot[6];

	public tk2dUIItem m_ReplayButton;
	public TextMesh m_ReplayButtonText;
	public tk2dSprite m_ReplayButtonDisableSprite;

	public TextMesh m_DateText;

	/// <summary>
	/// Combat data of the record last passed to SetUI; it is null after Close and is read by
	/// OnReplayButtonClick for the combat ID.
	/// </summary>
	public S_CombatHistory m_CombatHistory;


	protected virtual void Awake()
	{
		SetParent(GUIHUD.instance.m_MiddleRightAnchor);
		
		Vector3 Tempv3 = transform.localPosition;
		Tempv3.x = -270;
		Tempv3.y = -55;
		transform.localPosition = Tempv3;

		Vector3 originPos = m_CitizenSlotRefObj.transform.localPosition;
		// Slots sit side by side with a 4-unit gap after each collider width: a 60-wide collider
		// places the clones at x offsets 0, 64, 128 and so on from the reference.
		float distance = m_CitizenSlotRefObj.GetComponent<BoxCollider>().size.x + 4;
		
		// Six slots are created, matching the size of m_CitizenSlot and the six troop entries
		// SetUI reads.
		for(int i=0; i<6; i++)
		{
			GameObject obj = Instantiate(m_CitizenSlotRefObj);
			obj.SetActive(true);
			obj.name = m_CitizenSlotRefObj.name + i;
			obj.transform.parent = m_AllCitizenContent.transform;
			obj.transform.localPosition = new Vector3(originPos.x + i*distance, originPos.y, originPos.z);
			
			m_CitizenSlot[i] = new cUI_MessageCitizenSlot();
			m_CitizenSlot[i].Init(obj);
		}

		m_ReplayButtonText.text = GameDataDB.StrID(2104);
		m_ReplayButtonText.GetComponent<MitShadowText>().UpdateFont();
	}


	public void SetPositionZ(float zValue)
	{
		Vector3 v = transform.localPosition;
		v.z = zValue;
		transform.localPosition = v;
	}

	void Start()
	{
		m_ExitButton.OnClickUIItem += OnCloseButtonClick;
		m_ReplayButton.OnClickUIItem += OnReplayButtonClick;
	}

	/// <summary>
	/// Drops the combat data kept by SetUI once the base close has run.
	/// </summary>
	public override void Close()
	{
		base.Close();

		m_CombatHistory = null;
	}


	public void SetUI(S_ShareCombatHistory recordData)
	{
		// Every star and empty star is hidden first. The first score stars are then lit and the
		// rest show as empty, so a score of 2 lights stars 0 and 1 and leaves star 2 empty.
		for (int i = 0; i < m_StarIcon.Length; ++i)
		{
			m_StarIcon[i].gameObject.SetActive(false);
			m_StarIcon_Empty[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < recordData.ComBatData.score; ++i)
		{
			m_StarIcon[i].gameObject.SetActive(true);
		}
		for( int i = recordData.ComBatData.score; i < m_StarIcon.Length; ++i )
		{
			m_StarIcon_Empty[i].gameObject.SetActive( true );
		}

		m_PercentValue.text = recordData.ComBatData.damagePercent + "%";

		ChannelRecordPlayerInfo atkInfo = new ChannelRecordPlayerInfo();
		atkInfo.roleName = recordData.strRoleName;
		atkInfo.openID = recordData.strOpenID;
		atkInfo.gameLv = recordData.ComBatData.iGameLv;
		atkInfo.pvpExp = recordData.ComBatData.iPvpExp;
		// The player's own side always uses the local player's current guild data, not guild data
		// stored in the record.
		S_GuildBaseData guildData = Project2App.instance.m_GuildSystem.m_MyGuildData;
		atkInfo.guildIcon1 = guildData.icon1;
		atkInfo.guildIcon2 = guildData.icon2;
		atkInfo.guildIcon3 = guildData.icon3;
		atkInfo.guildName = guildData.guildName;

		ChannelRecordPlayerInfo defInfo = new ChannelRecordPlayerInfo();
		defInfo.roleName = recordData.ComBatData.rivalRoleName;
		defInfo.openID = recordData.ComBatData.rivalOpenID;
		defInfo.gameLv = recordData.ComBatData.rivalGameLv;
		defInfo.pvpExp = recordData.ComBatData.rivalPvpExp;
		defInfo.guildIcon1 = recordData.ComBatData.rivalGuildIcon1;
		defInfo.guildIcon2 = recordData.ComBatData.rivalGuildIcon2;
		defInfo.guildIcon3 = recordData.ComBatData.rivalGuildIcon3;
		defInfo.guildName = recordData.ComBatData.rivalGuildName;

		
		m_ResultWinText.gameObject.SetActive(false);
		m_ResultLoseText.gameObject.SetActive(false);

		//玩家攻擊>>>
		if (recordData.iType == 1)
		{
			//設定攻擊方資訊
			SetAttackerInfo(atkInfo);
			//設定防守方資訊
			SetDefenderInfo(defInfo);

			// When the player attacked, damage of 50% or more counts as a win, so exactly 50 is a
			// win here.
			if (recordData.ComBatData.damagePercent >= 50)
			{
				m_WinLight.gameObject.SetActive(true);
				m_ResultWinText.gameObject.SetActive(true);
				m_ResultWinText.text = GameDataDB.StrID( 4603 );
			}
			else
			{
				m_WinLight.gameObject.SetActive(false);
				m_ResultLoseText.gameObject.SetActive(true);
				m_ResultLoseText.text = GameDataDB.StrID( 4604 );
			}
		}
		//玩家防守>>>>
		else
		{
			//設定攻擊方資訊
			SetAttackerInfo(defInfo);
			//設定防守方資訊
			SetDefenderInfo(atkInfo);

			// Here the rival is shown as attacker and the player as defender, so the player wins
			// only when damage stays under 50; exactly 50 is a loss.
			if (recordData.ComBatData.damagePercent < 50)
			{
				m_WinLight.gameObject.SetActive(true);
				m_ResultWinText.gameObject.SetActive(true);
				m_ResultWinText.text = GameDataDB.StrID( 4605 );
			}
			else
			{
				m_WinLight.gameObject.SetActive(false);
				m_ResultLoseText.gameObject.SetActive(true);
				m_ResultLoseText.text = GameDataDB.StrID( 4606 );
			}
		}
		// The gradient is copied, edited in one of the branches below and written back once after
		// them.
		VertexGradient orgGradient = m_ScoreValueText.colorGradient;
		// Practice fights use the alternate frame sprite and put the same text in all three reward
		// fields. They also use the neutral gray gradient.
		if (recordData.ComBatData.flag.Practice)
		{
			m_FrameBG.SetSprite("SortListBG_2");
			m_SoulValueText.text = m_GoldValueText.text =m_ScoreValueText.text = GameDataDB.StrID( 184 );
			orgGradient.topLeft = new Color32(234,234,234,255);
			orgGradient.topRight = new Color32(255,255,255,255);
			orgGradient.bottomLeft = new Color32(157,157,157,255);
			orgGradient.bottomRight = new Color32(158,158,158,255);
		}
		else
		{
			m_FrameBG.SetSprite("SortListBG");
			m_GoldValueText.text = string.Format("{0:N0}",recordData.ComBatData.gotGold);
			m_SoulValueText.text = string.Format("{0:N0}",recordData.ComBatData.gotSP);
			m_ScoreValueText.text = string.Format("{0}",recordData.ComBatData.gotPvpExp);
			// The sign of the PvP score change picks green for a gain, red for a loss and gray for
			// zero.
			if(recordData.ComBatData.gotPvpExp > 0)
			{
				orgGradient.topLeft = new Color32(51,216,0,255);
				orgGradient.topRight = new Color32(51,216,0,255);
				orgGradient.bottomLeft = new Color32(0,144,7,255);
				orgGradient.bottomRight = new Color32(0,144,7,255);
			}
			else if(recordData.ComBatData.gotPvpExp < 0)
			{
				orgGradient.topLeft = new Color32(255,29,29,255);
				orgGradient.topRight = new Color32(255,29,29,255);
				orgGradient.bottomLeft = new Color32(195,55,0,255);
				orgGradient.bottomRight = new Color32(195,55,0,255);
			}
			else
			{
				orgGradient.topLeft = new Color32(234,234,234,255);
				orgGradient.topRight = new Color32(255,255,255,255);
				orgGradient.bottomLeft = new Color32(157,157,157,255);
				orgGradient.bottomRight = new Color32(158,158,158,255);
			}
		}
		m_ScoreValueText.colorGradient = orgGradient;
		m_ScoreValueIcon.SetSpriteByExp(recordData.ComBatData.iPvpExp);

		for(int i=0; i < 6; i++)
		{
			// Troop IDs under 1000 encode a god power entry as level*100 + attribute, so 305 gives
			// level 3 and attribute 5. IDs of 1000 and up are citizen templates. An ID of zero or
			// less, or one missing from the database, leaves the slot empty.
			int citizenTmpID = recordData.ComBatData.atkTroopTmpID[i];
			m_CitizenSlot[i].SetEmpty();
			if(citizenTmpID > 0)
			{
				if(citizenTmpID < 1000)
				{
					int godlv = citizenTmpID / 100;
					int attrVal = citizenTmpID % 100;
					m_CitizenSlot[i].SetGodPowerData(godlv, attrVal);
				}
				else
				{
					S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenTmpID);
					if( citizenTmp == null )
					{
						m_CitizenSlot[i].SetEmpty();
					}
					else
					{
						m_CitizenSlot[i].SetData(citizenTmp);
					}
				}	
			}
		}


		//時間
		System.DateTime createTime = recordData.ComBatData.createTime;
		// A replay can be requested for three days after the combat. The button is enabled only
		// while that time remains, the record has a replay and the record is not flagged as a
		// shared replay.
		createTime = createTime.AddDays(3);
		TimeSpan remainTime = WelriNia.RemainTime(createTime);
		Color col = m_ReplayButtonText.color;
		if (remainTime.TotalSeconds > 0 && recordData.ComBatData.flag.Replay && !recordData.ComBatData.flag.SharedReplay)
		{
			m_DateText.text = string.Format(GameDataDB.StrID( 4607 ),WelriNia.TimeSpanToString(remainTime));
			m_ReplayButton.enabled = true;
			m_ReplayButtonDisableSprite.gameObject.SetActive(false);
			col.a = 1;
		}
		else
		{
			m_DateText.text = GameDataDB.StrID( 4608 );
			m_ReplayButton.enabled = false;
			m_ReplayButtonDisableSprite.gameObject.SetActive(true);
			// Outside that window the button stops taking clicks, a disable overlay is shown and
			// the label is drawn at half alpha.
			col.a = 0.5f;
		}
		m_DateText.GetComponent<MitShadowText>().UpdateFont();
		
		m_ReplayButtonText.color = col;

		m_CombatHistory = recordData.ComBatData;

	}

	/// <summary>
	/// Receives whichever side attacked, which may be the rival; the guild flag and name are shown
	/// only when a guild name is present.
	/// </summary>
	private void SetAttackerInfo(ChannelRecordPlayerInfo attackerInfo)
	{
		m_AttackerName.text = attackerInfo.roleName;
		m_AttackerHeadPicture.SetFacebookID( WelriNia.GetRealOpenID( attackerInfo.openID ) );
		m_AttackerPvpIcon.SetSpriteByExp(attackerInfo.pvpExp);
		m_AttackerPvpScore.text = attackerInfo.pvpExp.ToString();
		
		m_AttackerLv.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID( 164 ), attackerInfo.gameLv);
		
		if( !string.IsNullOrEmpty( attackerInfo.guildName ) )
		{
			m_AttackerGuildFlag.SetFlag(attackerInfo.guildIcon1,attackerInfo.guildIcon2,attackerInfo.guildIcon3);
			m_AttackerGuildName.text = attackerInfo.guildName;
			m_AttackerGuildFlag.gameObject.SetActive( true );
			m_AttackerGuildName.gameObject.SetActive( true );
		}
		else
		{
			m_AttackerGuildFlag.gameObject.SetActive( false );
			m_AttackerGuildName.gameObject.SetActive( false );
		}
	}
	
	/// <summary>
	/// Mirror of SetAttackerInfo for the defender widgets.
	/// </summary>
	private void SetDefenderInfo(ChannelRecordPlayerInfo defenderInfo)
	{
		m_DefenderName.text = defenderInfo.roleName;
		m_DefenderHeadPicture.SetFacebookID( WelriNia.GetRealOpenID( defenderInfo.openID ) );
		m_DefenderPvpIcon.SetSpriteByExp(defenderInfo.pvpExp);
		m_DefenderPvpScore.text = defenderInfo.pvpExp.ToString();

		m_DefenderLv.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID( 164 ), defenderInfo.gameLv);

		if( !string.IsNullOrEmpty( defenderInfo.guildName ) )
		{
			m_DefenderGuildFlag.SetFlag(defenderInfo.guildIcon1,defenderInfo.guildIcon2,defenderInfo.guildIcon3);
			m_DefenderGuildName.text = defenderInfo.guildName;
			m_DefenderGuildFlag.gameObject.SetActive( true );
			m_DefenderGuildName.gameObject.SetActive( true );
		}
		else
		{
			m_DefenderGuildFlag.gameObject.SetActive( false );
			m_DefenderGuildName.gameObject.SetActive( false );
		}
	}

	private void OnCloseButtonClick( tk2dUIItem uiItem )
	{
		CloseEX();
	}

	private void OnReplayButtonClick( tk2dUIItem uiItem )
	{
		// The waiting indicator is shown only when GetReplay returns true; the call uses the
		// combat ID kept from the last SetUI call.
		if( JsonSlot_Combat.GetReplay(m_CombatHistory.combatDBID, 0,-1) )
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
		}
	}
}
