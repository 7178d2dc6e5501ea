/*
 * Builds the fight HUD for a new battle from the combat manager's current combat data. It first
 * clears the per-battle fields and loads the PvE or event template, which later sections read for
 * names, portraits and analytics. Each panel is then shown, hidden, resized or moved by checking
 * the combat mode (PvE, PvP, event) against four flags: preview (the deployment confirm screen),
 * replay, practice and opening battle. Button handlers are wired and text is filled from
 * GameDataDB string IDs. The method ends by handing off to the barrack, god power, prompt and
 * replay helpers.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using Robot;

public partial class GUIHUDFight : MonoBehaviour
{
	/// <summary>
	/// Needs the combat manager to hold combat data for the coming battle. Most sections read
	/// m_CombatData and the role data, so the order below matters: the templates must be loaded
	/// before the opponent panels and analytics use them.
	/// </summary>
	public void Initialize ()
	{
		// These resets run before the null check below, so even the early exit leaves these fields
		// at their starting values.
		m_CancelGodPowerID = ENUM_GodPowerID.ENUM_GodPowerID_Null;
		m_IsWaitForBoxOpen = false;
		m_GotedBonusGold = 0;
		m_GotedBonusSP = 0;
		m_HaveMercenary = false;
		m_NewPvpLv = 0;
		m_NewPvpPoint = 0;
		m_MoodMenu.SetActive (false);
		m_TraningModeEffect.SetActive (false);
		
		// If there is no combat data, only the resets above take effect, and every panel further
		// down keeps whatever state it already had.
		m_CombatData = Project2App.instance.combatManager.GetCombatData ();
		
		if (m_CombatData == null) {
			return;
		}
		
		// PvP has no case here, so neither template is set for it. The opponent section below does
		// not read either template for PvP.
		switch (m_CombatData.combatMode) {
		case ENUM_CombatSysType.ENUM_CombatSys_Pve: {
			m_PVETemplete = GameDataDB.PveDB.GetData (m_CombatData.pveGuid);
			}
			break;
		case ENUM_CombatSysType.ENUM_CombatSys_Event: {
			S_EventData playerEventData = Project2App.instance.roleSystem.GetRoleData ().eventData;
			// tempRoleData.eventPos picks which of the player's events is being fought. The same
			// index is used to read eventData.progress in the event opponent panel and in
			// analytics.
			m_EventTemplete = GameDataDB.EventDB.GetData (playerEventData.tmpID [Project2App.instance.roleSystem.GetRoleData ().tempRoleData.eventPos]);
			}
			break;
		}
		
		// Cached here and only written to m_PlayerItemMallNumberText further down.
		m_ItemMallPoint = Project2App.instance.roleSystem.GetRoleData ().GetItemMallPoint ();
		
		//部署介面
		if (m_CombatData.isPreview) {
			// Preview means the player is on the confirm screen. The fight and back buttons are
			// wired only here, and their colliders join m_EatInputColliders with the other HUD
			// buttons registered in this method.
			m_BattleConfirmMenu.SetActive (true);
			m_FightButton.OnClickUIItem += new System.Action<tk2dUIItem> (OnFightButtonClick);
			m_EatInputColliders.Add (m_FightButton.GetComponent<BoxCollider> ());
			
			// A non-practice battle shows a gold fee. The fee is computed with true for PvE and
			// false otherwise, then forced to 0 for an event challenge. For example, a fee of 1500
			// against 1200 gold shows "1,500" in red, while 900 gold shows it in white with the
			// gradient on. N0 adds the culture's thousands separators.
			if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice) {
				
				int needGold = 0;
				if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve) {
					needGold = CombatManager.CalPrepareCombatFee (true);
				} else {
					needGold = CombatManager.CalPrepareCombatFee (false);
				}
				
				if (IsEventChallenge ()) {
					needGold = 0;
				}
				m_FightCostText.text = string.Format ("{0:N0}", needGold);
				if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < needGold) {
					// The vertex gradient is switched off so the plain red colour shows. The
					// affordable branch turns it back on.
					m_FightCostText.enableVertexGradient = false;
					m_FightCostText.color = new Color (1.0f, 0.0f, 0.0f);
				} else {
					m_FightCostText.enableVertexGradient = true;
					m_FightCostText.color = new Color (1.0f, 1.0f, 1.0f);
				}
				m_FightButtonText.text = GameDataDB.StrID (5022);
				m_FightButtonText.GetComponent<MitShadowText>().UpdateFont();
			} else {
				// Practice always shows a cost of "1" with a different cost icon. The practice
				// ticket count itself is shown by the ticket panel below.
				m_FightCostText.text = "1";
				m_FightCostText.enableVertexGradient = true;
				m_FightCostText.color = new Color (1.0f, 1.0f, 1.0f);
				
				m_FightButtonText.text = GameDataDB.StrID (1028);
				m_FightButtonText.GetComponent<MitShadowText>().UpdateFont();
				m_FightCostIcon.SetSprite ("Icon13001");
			}
			
			m_BackToMapMenuButton.OnClickUIItem += new System.Action<tk2dUIItem> (OnBackToMapMenuButtonClick);
			m_BackToMapMenuButtonText.text = GameDataDB.StrID (5023);
			m_EatInputColliders.Add (m_BackToMapMenuButton.GetComponent<BoxCollider> ());
		} else {
			m_BattleConfirmMenu.SetActive (false);
		}
		
		//戰鬥準備計時器
		if (m_CombatData.isPreview || Project2App.instance.combatManager.IsReplayMode) {
			// The battle-start countdown panel appears only in a live battle, which means neither
			// preview nor replay.
			m_BattleConfirmTimerPanel.SetActive (false);
		} else {
			m_BattleConfirmTimerPanel.SetActive (true);
			m_BattleConfirmTimerCaption.text = GameDataDB.StrID (5021);
		}
		
		//控制演練取消門票數量顯示
		if (m_CombatData.isPreview && m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice) {
			// Only the practice confirm screen shows tickets. The item returned for
			// TMP_IM_PVPPRACTICE_ID has its count read with no null check.
			m_PractiseTicketPanel.SetActive (true);
			S_ItemData TicketObj = Project2App.instance.roleSystem.GetRoleData ().GetItemData_ByItemDBFID (GameDefine.TMP_IM_PVPPRACTICE_ID);
			m_PractiseTicketNumberText.text = "x" + TicketObj.count.ToString ();
		} else {
			m_PractiseTicketPanel.SetActive (false);
		}
		
		//敵方資訊面板
		switch (m_CombatData.combatMode) {
		case ENUM_CombatSysType.ENUM_CombatSys_Pve:
			m_OpponentBaseDataMenu.gameObject.SetActive (false);
			m_PVEOpponentBaseDataMenu.gameObject.SetActive (true);
			m_EventOpponentBaseDataMenu.gameObject.SetActive (false);
			
			// Everything from the first '@' on is dropped from the PvE name, so "Name@extra"
			// becomes "Name". A name with no '@' is shown whole.
			string NameCH = m_PVETemplete.Name_CH;
			int SupportNameIndex = NameCH.IndexOf ("@");
			if (SupportNameIndex >= 0) {
				NameCH = NameCH.Substring (0, SupportNameIndex);
			}
			
			m_PVEOpponentNameText.text = NameCH;
			m_PVEOpponentPhoto.gameObject.SetActive (true);
			// The portrait index uses integer division. A pveGuid from 0 to 9 gives "Head_Pve1",
			// and a pveGuid of 25 gives "Head_Pve3".
			m_PVEOpponentPhoto.SetSprite ("Head_Pve" + ((m_CombatData.pveGuid / 10) + 1).ToString ());
			
			if (m_CombatData.isPreview) {
				// On the confirm screen the panel is 43 units shorter.
				m_PVEOpponentBaseDataMenu.dimensions = new Vector2 (m_PVEOpponentBaseDataMenu.dimensions.x, m_PVEOpponentBaseDataMenu.dimensions.y - 43.0f);
			}
			break;
		case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
			// During the opening battle no opponent panel is shown. The skip button is always
			// offered. The save-back button appears in every build except the Develop version.
			if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle) {
				m_OpponentBaseDataMenu.gameObject.SetActive (false);
				m_PVEOpponentBaseDataMenu.gameObject.SetActive (false);
				m_EventOpponentBaseDataMenu.gameObject.SetActive (false);
				
				if (Project2App.instance.GameVersion != ENUM_GameVersion.ENUM_GameVersion_Develop) {				
					m_GetSaveBackButton.gameObject.SetActive (true);
					m_GetSaveBackButton.OnClickUIItem += new System.Action<tk2dUIItem> (OnGetSaveBackButtonClick);
					m_GetSaveBackText.text = GameDataDB.StrID (1821);
				}
				
				m_SkipOpenningBattleButton.gameObject.SetActive (true);
				m_SkipOpenningBattleButton.OnClickUIItem += new System.Action<tk2dUIItem> (OnSkipOpenningBattleButtonClick);
				m_SkipOpenningBattleText.text = GameDataDB.StrID (5028);//跳過戰鬥
			} else {
				m_OpponentBaseDataMenu.gameObject.SetActive (true);
				m_PVEOpponentBaseDataMenu.gameObject.SetActive (false);
				m_EventOpponentBaseDataMenu.gameObject.SetActive (false);
				
				// PvP opponent details all come from the combat manager's DefenseSideRoleData.
				// Guild name and flag come from m_CombatData instead.
				m_OpponentNameText.text = Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.roleName;
				m_OpponentNameText.GetComponent<MitShadowText>().UpdateFont();
				m_OpponentPhoto.gameObject.SetActive (true);
				m_OpponentPhoto.SetFacebookID (WelriNia.GetRealOpenID (Project2App.instance.combatManager.DefenseSideRoleData.accountData.openID));
				
				m_OpponentLVText.text = "<sub>Lv </sub>" + Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.gameLv.ToString ();
				
				// A guildDBID of 0 or less counts as no guild, so both the flag and the name are
				// hidden.
				if (Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.guildDBID > 0) {
					m_OpponentGuildNameText.text = m_CombatData.defGName;
					m_OpponentGuildFlag.SetFlag (m_CombatData.defGIcon1, m_CombatData.defGIcon2, m_CombatData.defGIcon3);
				} else {
					m_OpponentGuildFlag.gameObject.SetActive (false);
					m_OpponentGuildNameText.gameObject.SetActive (false);
				}
				
				m_OpponentPVPPointText.text = string.Format ("{0:N0}", Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.pvpExp);
				m_OpponentPVPPointIcon.SetSpriteByExp (Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.pvpExp);
				
				// These height changes build on one another: preview takes off 43 and replay takes
				// off 73. Practice then sets the height to exactly 180, which overrides both. For
				// example, a height of 300 with preview and replay both set becomes 184, but in
				// practice mode it ends at 180.
				if (m_CombatData.isPreview) {
					m_OpponentBaseDataMenu.dimensions = new Vector2 (m_OpponentBaseDataMenu.dimensions.x, m_OpponentBaseDataMenu.dimensions.y - 43.0f);
				}
				if (Project2App.instance.combatManager.IsReplayMode) {
					m_OpponentBaseDataMenu.dimensions = new Vector2 (m_OpponentBaseDataMenu.dimensions.x, m_OpponentBaseDataMenu.dimensions.y - 73.0f);
				}
				
				if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice) {
					m_OpponentBaseDataMenu.dimensions = new Vector2 (m_OpponentBaseDataMenu.dimensions.x, 180.0f);
				}
			}
			break;
		case ENUM_CombatSysType.ENUM_CombatSys_Event:
			m_OpponentBaseDataMenu.gameObject.SetActive (false);
			m_PVEOpponentBaseDataMenu.gameObject.SetActive (false);
			m_EventOpponentBaseDataMenu.gameObject.SetActive (true);
			// Stored progress is turned into a 1-based stage number. A negative value shows 1, 0
			// shows 1 and 2 shows 3. With a MaxHardLv of 5, the text reads like "Name 3/5".
			int showProgressIndex = Project2App.instance.roleSystem.GetRoleData ().eventData.progress [Project2App.instance.roleSystem.GetRoleData ().tempRoleData.eventPos];
			if (showProgressIndex < 0) {
				showProgressIndex = 1;
			} else {
				showProgressIndex += 1;
			}
			
			m_EventOpponentNameText.text = m_EventTemplete.Name_CH + " " + showProgressIndex.ToString () + "/" + m_EventTemplete.MaxHardLv.ToString ();
			
			// An event challenge replaces the staged name with just the template name.
			if (IsEventChallenge ()) {
				m_EventOpponentNameText.text = m_EventTemplete.Name_CH;
			}
			
			m_EventOpponentPhoto.gameObject.SetActive (true);
			// Same integer-division scheme as the PvE portrait: a GUID from 10 to 19 gives
			// "Head_Event2".
			m_EventOpponentPhoto.SetSprite ("Head_Event" + ((m_EventTemplete.GUID / 10) + 1).ToString ());
			
			if (m_CombatData.isPreview) {
				// The event panel shrinks by 30 on the confirm screen, where the PvE and PvP
				// panels shrink by 43.
				m_EventOpponentBaseDataMenu.dimensions = new Vector2 (m_EventOpponentBaseDataMenu.dimensions.x, m_EventOpponentBaseDataMenu.dimensions.y - 30.0f);
			}
			break;
		}
		
		//敵方戰利品
		if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice && m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle) {
			m_OpponentResourceDataMenu.SetActive (true);
			m_OpponentGoldNumberText.text = string.Format ("{0:N0}", m_CombatData.resGold);
			m_OpponentGoldProgressBar.Value = 1.0f;
			m_OpponentSPNumberText.text = string.Format ("{0:N0}", m_CombatData.resSP);
			m_OpponentSPProgressBar.Value = 1.0f;
		} else {
			m_OpponentResourceDataMenu.SetActive (false);
		}
		
		//制控寶箱
		if (m_CombatData.isPreview || m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice || Project2App.instance.combatManager.IsReplayMode || m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle) {
			m_TreasureBoxPanel.SetActive (false);
		} else {
			m_TreasureBoxPanel.SetActive (true);
			m_TreasureBoxNumberText.text = "x0";
		}
		
		//我方PVP點數資訊面板
		if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event || Project2App.instance.combatManager.IsReplayMode || m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice) {
			m_PVPPointInfoPanel.SetActive (false);
		} else {
			m_PVPPointInfoPanel.SetActive (true);
			m_PVPPointIcon.SetSpriteByExp (Project2App.instance.combatManager.OffenseSideRoleData.baseRoleData.pvpExp);
			m_WinPointText.colorGradient = new VertexGradient (new Color32 (162, 255, 93, 255), new Color32 (162, 255, 93, 255), new Color32 (67, 151, 0, 255), new Color32 (67, 151, 0, 255));
			
			switch (m_CombatData.combatMode) {
			case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
				int tChangeExp = 0;
				int tChangeExpTen = 0;
				// The win value comes from CalPvpExp with both sides' pvpExp. Only tChangeExp is
				// shown, with a "+" in front.
				Project2App.instance.combatManager.CalPvpExp (3, 100, Project2App.instance.combatManager.OffenseSideRoleData.baseRoleData.pvpExp, Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.pvpExp, ref tChangeExp, ref tChangeExpTen);
				m_WinPointText.text = "+" + tChangeExp.ToString ();
				break;
			case ENUM_CombatSysType.ENUM_CombatSys_Pve:
				// A PvE level that already has a score shows "+0" in grey. Otherwise it shows a
				// fixed "+1".
				if (Project2App.instance.combatManager.PveLevelData.score > 0) {
					m_WinPointText.text = "+0";
					m_WinPointText.colorGradient = new VertexGradient (new Color32 (255, 255, 255, 255), new Color32 (255, 255, 255, 255), new Color32 (157, 157, 157, 255), new Color32 (157, 157, 157, 255));
				} else {
					int RandomExp = 1;
					m_WinPointText.text = "+" + RandomExp.ToString ();
				}
				break;
			}
			
			if (m_CombatData.isPreview) {
				// This uses world position, not local position. On the confirm screen the panel
				// moves up 43.
				m_PVPPointInfoPanel.transform.position = new Vector3 (m_PVPPointInfoPanel.transform.position.x, m_PVPPointInfoPanel.transform.position.y + 43.0f, m_PVPPointInfoPanel.transform.position.z);
			}
		}
		
		//道具商城點數
		m_PlayerItemMallNumberText.text = string.Format ("{0:N0}", m_ItemMallPoint);
		
		// The end-battle button exists only in a live battle. Practice moves it to local Y -185
		// and an event to -300. If both apply, the event position wins because it is set last.
		if (m_CombatData.isPreview || Project2App.instance.combatManager.IsReplayMode) {
			m_EndBattleButton.gameObject.SetActive (false);
		} else {
			m_EndBattleButton.gameObject.SetActive (true);
			m_EndBattleButton.OnClickUIItem += new System.Action<tk2dUIItem> (OnEndBattleButtonClick);
			m_EatInputColliders.Add (m_EndBattleButton.GetComponent<BoxCollider> ());
			
			m_EndBattleText.text = GameDataDB.StrID (5002);
			m_EndBattleText.GetComponent<MitShadowText>().UpdateFont();
			
			if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice) {
				m_EndBattleButton.transform.localPosition = new Vector3 (m_EndBattleButton.transform.localPosition.x, -185.0f, m_EndBattleButton.transform.localPosition.z);
			}
			if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event) {
				m_EndBattleButton.transform.localPosition = new Vector3 (m_EndBattleButton.transform.localPosition.x, -300.0f, m_EndBattleButton.transform.localPosition.z);
			}
		}
		
		//控制星星
		if (Project2App.instance.combatManager.IsReplayMode) {
			m_StarMenu.SetActive (false);
			
			if (m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle) {
				m_ReplayStarMenu.SetActive (true);
				
				m_ReplayStarPic [0].SetSprite ("Pic_1StarEmpty_Medium");
				m_ReplayStarPic [1].SetSprite ("Pic_1StarEmpty_Medium");
				m_ReplayStarPic [2].SetSprite ("Pic_1StarEmpty_Medium");
				m_ReplayGotedPercentText.text = "0%";
			} else {
				m_ReplayStarMenu.SetActive (false);
			}
		} else {
			m_ReplayStarMenu.SetActive (false);
			
			if (m_CombatData.isPreview) {
				m_StarMenu.SetActive (false);
			} else {
				m_StarMenu.SetActive (true);
				// Each star sprite is reset to empty. m_StarEffect is indexed with
				// m_StarPic.Length, so it must be at least as long as m_StarPic.
				for (int i = 0; i < m_StarPic.Length; ++i) {
					m_StarPic [i].SetSprite ("Pic_1StarEmpty_Medium");
					m_StarEffect [i].SetActive (false);
				}
				
				m_GotedPercentText.text = "0%";
				// The percent text is returned to its resting scale of 1 x 1.1, and
				// m_PlayingPercentTextEffect is cleared so no text effect is marked as running.
				Vector3 tLocalScale = m_GotedPercentText.transform.localScale;
				tLocalScale.x = 1.0f;
				tLocalScale.y = 1.1f;
				m_GotedPercentText.transform.localScale = tLocalScale;
				m_PlayingPercentTextEffect = false;
			}
		}
		
		//倒數計時器
		m_CountDownTimerMenu.SetActive (true);
		m_TimerText.text = "";
		
		if (Project2App.instance.combatManager.IsReplayMode) {
			// The replay length is the time of the last key frame, floored, plus 1 second. For
			// example, 87.4 gives 88, which TimeSpan carries over as 1:28. replayKeyData must be
			// non-empty or the Count - 1 index throws.
			m_ReplayTotalTime = Mathf.FloorToInt (Project2App.instance.combatManager.ReplayData.replayKeyData [Project2App.instance.combatManager.ReplayData.replayKeyData.Count - 1].time) + 1;
			System.TimeSpan tCountDownTime = new System.TimeSpan (0, 0, m_ReplayTotalTime);
			m_TimerText.text = WelriNia.TimeSpanToString (tCountDownTime);
		} else {
			// A live or preview battle counts down from the combat manager's maximum time, given
			// in seconds.
			System.TimeSpan tCountDownTime = new System.TimeSpan (0, 0, Project2App.instance.combatManager.GetCombatMaxTime ());
			m_TimerText.text = WelriNia.TimeSpanToString (tCountDownTime);
		}
		
		//控制兵營相關資料
		if (m_CombatData.isPreview || (Project2App.instance.combatManager.IsReplayMode && m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)) {
			// The barrack is hidden on the confirm screen and in a replay past the opening battle.
			// Otherwise both lists are created fresh before OpenBarrackMenu runs.
			m_BarrackMenu.SetActive (false);
		} else {
			//生成指揮官欄位
			m_BarrackSubMenus = new List<UIItemBarrackSubMenu> ();
			m_BarrackTabs = new List<UIItemBarrackTab> ();
			//預設生成指揮官欄位
			OpenBarrackMenu ();
		}
		
		//制控魔力條
		if (m_CombatData.isPreview) {
			m_EnergyBar.gameObject.SetActive (false);
		} else {
			int TotalInitialEnergy = Project2App.instance.roleSystem.GetRoleData ().GetCombatInitialEnergy ();
			m_EnergyBar.gameObject.SetActive (true);
			// The quotient is the count of whole energy units and the remainder fills the bar. For
			// example, if the cost were 100 and the starting energy 250, the bar would be at 0.5
			// and the text would read "x2".
			m_EnergyBar.Value = (TotalInitialEnergy % GameDefine.COMBAT_ENERGY_COST) / (float)GameDefine.COMBAT_ENERGY_COST;
			m_EnergyText.text = "<sub>x</sub>" + (TotalInitialEnergy / GameDefine.COMBAT_ENERGY_COST).ToString ();
		}
		
		//制控戰場訊息
		m_BattleMessageMenu.SetActive (false);
		m_BattleMessageText.text = "";
		
		//演練模式雇傭兵
		m_ReplayMercenaryPanel.SetActive (false);
		// The mercenary panel is always hidden first. A replay past the opening battle then
		// reopens it through OpenReplayMercenaryPanel.
		if (Project2App.instance.combatManager.IsReplayMode && m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle) {
			OpenReplayMercenaryPanel ();
		}
		
		//控制戰鬥結算
		m_CombatSummaryMenu.gameObject.SetActive (false);
		
		// The combat summary starts with every filled star hidden and every empty star shown.
		for (int i = 0; i < m_CSMStarIcon.Length; ++i) {
			m_CSMStarIcon [i].gameObject.SetActive (false);
		}
		for (int i = 0; i < m_CSMEmptyStarIcon.Length; ++i) {
			m_CSMEmptyStarIcon [i].gameObject.SetActive (true);
		}
		// The loop bound comes from m_CSMEmptyStarIcon but indexes m_CSMStarIconEffect, so the
		// effect array must be at least as long.
		for (int i = 0; i < m_CSMEmptyStarIcon.Length; ++i) {
			m_CSMStarIconEffect [i].gameObject.SetActive (false);
		}
		
		for (int i = 0; i < m_SummaryBgEffect.Length; ++i) {
			m_SummaryBgEffect [i].SetActive (false);
		}
		
		m_CSMPVPPointText.text = Project2App.instance.combatManager.OffenseSideRoleData.baseRoleData.pvpExp.ToString ();
		
		m_CSMGotGoldNumberText.text = "";
		m_CSMGotBonusGoldNumberText.text = "";
		m_CSMGotSPNumberText.text = "";
		m_CSMGotBonusSPNumberText.text = "";
		
		// There are three fixed bonus slots, so m_CSMBonusIcon, m_CSMBonusNumberText and
		// m_CSMTreasureBoxItemEffect each need at least 3 entries.
		for (int i = 0; i < 3; ++i) {
			m_CSMBonusIcon [i].gameObject.SetActive (true);
			m_CSMBonusNumberText [i].text = "";
			m_CSMTreasureBoxItemEffect [i].gameObject.SetActive (false);
		}
		
		// Here the handler is added without removing it first. The summary buttons below do remove
		// first.
		m_CSMSandTroopsList.m_ScrollableArea.OnScroll += new System.Action<tk2dUIScrollableArea> (m_CSMSandTroopsList.OnScroll);
		m_CSMSandTroopsCaption.text = GameDataDB.StrID (5104);
		
		// Removing the handler before adding it leaves exactly one subscription, however many
		// times Initialize runs. Both summary buttons start disabled.
		m_CSMReplayButton.OnClickUIItem -= new System.Action<tk2dUIItem> (OnCSMReplayButtonClick);
		m_CSMReplayButton.OnClickUIItem += new System.Action<tk2dUIItem> (OnCSMReplayButtonClick);
		m_CSMReplayButtonText.text = GameDataDB.StrID (5101);
		m_CSMReplayButton.enabled = false;
		
		m_CSMBackToMapMenuButton.OnClickUIItem -= new System.Action<tk2dUIItem> (OnCSMBackToMapMenuButtonClick);
		m_CSMBackToMapMenuButton.OnClickUIItem += new System.Action<tk2dUIItem> (OnCSMBackToMapMenuButtonClick);
		m_CSMBackToMapMenuButtonText.text = GameDataDB.StrID (5102);
		m_CSMBackToMapMenuButton.enabled = false;
		
		//控制演練結算
		m_ReplaySummaryMenu.gameObject.SetActive (false);
		
		for (int i = 0; i < m_RSMStarIcon.Length; ++i) {
			m_RSMStarIcon [i].gameObject.SetActive (false);
		}
		for (int i = 0; i < m_RSMEmptyStarIcon.Length; ++i) {
			m_RSMEmptyStarIcon [i].gameObject.SetActive (true);
		}
		
		// The replay-summary replay button uses the same handler as the combat-summary replay
		// button.
		m_RSMReplayButton.OnClickUIItem -= new System.Action<tk2dUIItem> (OnCSMReplayButtonClick);
		m_RSMReplayButton.OnClickUIItem += new System.Action<tk2dUIItem> (OnCSMReplayButtonClick);
		m_RSMReplayButtonText.text = GameDataDB.StrID (5101);
		
		m_RSMBackToMapMenuButton.OnClickUIItem -= new System.Action<tk2dUIItem> (OnRSMReturnButtonClick);
		m_RSMBackToMapMenuButton.OnClickUIItem += new System.Action<tk2dUIItem> (OnRSMReturnButtonClick);
		m_RSMBackToMapMenuButtonText.text = GameDataDB.StrID (5102);
		
		//控制神力技能按鈕
		CreateGodPowerButton ();
		
		if (!m_CombatData.isPreview) {
			EnableGodPowerButton ();
			UpdateGodPowerButton ();
		}
		
		// The god power cancel area starts hidden, with its caption already set.
		m_GodPowerCancelArea.gameObject.SetActive (false);
		m_GodPowerCancelAreaText.text = GameDataDB.StrID (5013);
		
		//制控戰術按鈕
		if (m_CombatData.isPreview || (Project2App.instance.combatManager.IsReplayMode && m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)) {
			m_TacticalButtonMenu.SetActive (false);
		} else {
			m_TacticalButtonMenu.SetActive (true);
			
			m_TargetingTacticalButton = new UIItemTacticalButton ();
			m_TargetingTacticalButton.button = m_TacticalButtonMenu.transform.Find ("TargetingTacticalButton/Button").gameObject.GetComponent<tk2dUIItem> ();
			m_TargetingTacticalButton.button.OnClickUIItem += new System.Action<tk2dUIItem> (OnTargetingTacticalButtonClick);
			m_TargetingTacticalButton.disableGraphic = m_TacticalButtonMenu.transform.Find ("TargetingTacticalButton/DisableGraphic").gameObject;
			// The targeting button starts usable, with full-alpha icon, no disable graphic and no
			// cooldown bar. During the opening battle it is turned off below.
			m_TargetingTacticalButton.disableGraphic.SetActive (false);
			m_TargetingTacticalButton.buttonIcon = m_TacticalButtonMenu.transform.Find ("TargetingTacticalButton/Button/ButtonGraphic/Icon").gameObject.GetComponent<tk2dSprite> ();
			m_TargetingTacticalButton.buttonIcon.color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
			m_TargetingTacticalButton.caption = m_TacticalButtonMenu.transform.Find ("TargetingTacticalButton/Button/ButtonGraphic/Caption").gameObject.GetComponent<TextMesh> ();
			m_TargetingTacticalButton.caption.text = GameDataDB.StrID (5003);
			m_TargetingTacticalButton.colddownProgressBar = m_TacticalButtonMenu.transform.Find ("TargetingTacticalButton/ColddownProgressBar").gameObject.GetComponent<tk2dUIProgressBar> ();
			m_TargetingTacticalButton.colddownProgressBar.Value = 0.0f;
			m_TargetingTacticalButton.colddownProgressBar.gameObject.SetActive (false);
			
			m_TargetingTacticalButton.messageObject = m_TacticalButtonMenu.transform.Find ("TargetingTacticalButton/MessagePanel").gameObject;
			m_TargetingTacticalButton.messageObject.SetActive (false);
			m_TargetingTacticalButton.message = m_TacticalButtonMenu.transform.Find ("TargetingTacticalButton/MessagePanel/Message").gameObject.GetComponent<TextMesh> ();
			m_TargetingTacticalButton.message.text = GameDataDB.StrID (5005);
			m_TargetingTacticalButton.castingTime = 0.0f;
			
			if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle) {
				m_TargetingTacticalButton.button.enabled = false;
			}
			
			m_TargetingTacticalButton.highlightMask = m_TacticalButtonMenu.transform.Find ("TargetingTacticalButton/HightLightMask").gameObject;
			m_TargetingTacticalButton.highlightMask.SetActive (false);
			
			m_AdvanceTacticalButton = new UIItemTacticalButton ();
			m_AdvanceTacticalButton.button = m_TacticalButtonMenu.transform.Find ("AdvanceTacticalButton/Button").gameObject.GetComponent<tk2dUIItem> ();
			m_AdvanceTacticalButton.button.OnClickUIItem += new System.Action<tk2dUIItem> (OnAdvanceTacticalButtonClick);	
			m_AdvanceTacticalButton.disableGraphic = m_TacticalButtonMenu.transform.Find ("AdvanceTacticalButton/DisableGraphic").gameObject;
			// The advance button always starts locked. Its disable graphic is shown, its icon is
			// at 0.66 alpha, and button.enabled is set false at 474.
			m_AdvanceTacticalButton.disableGraphic.SetActive (true);
			m_AdvanceTacticalButton.buttonIcon = m_TacticalButtonMenu.transform.Find ("AdvanceTacticalButton/Button/ButtonGraphic/Icon").gameObject.GetComponent<tk2dSprite> ();
			m_AdvanceTacticalButton.buttonIcon.color = new Color (1.0f, 1.0f, 1.0f, 0.66f);
			m_AdvanceTacticalButton.caption = m_TacticalButtonMenu.transform.Find ("AdvanceTacticalButton/Button/ButtonGraphic/Caption").gameObject.GetComponent<TextMesh> ();
			m_AdvanceTacticalButton.caption.text = GameDataDB.StrID (5004);
			m_AdvanceTacticalButton.colddownProgressBar = m_TacticalButtonMenu.transform.Find ("AdvanceTacticalButton/ColddownProgressBar").gameObject.GetComponent<tk2dUIProgressBar> ();
			m_AdvanceTacticalButton.colddownProgressBar.Value = 0.0f;
			m_AdvanceTacticalButton.colddownProgressBar.gameObject.SetActive (false);
			
			m_AdvanceTacticalButton.messageObject = m_TacticalButtonMenu.transform.Find ("AdvanceTacticalButton/MessagePanel").gameObject;
			m_AdvanceTacticalButton.messageObject.SetActive (false);
			m_AdvanceTacticalButton.message = m_TacticalButtonMenu.transform.Find ("AdvanceTacticalButton/MessagePanel/Message").gameObject.GetComponent<TextMesh> ();
			m_AdvanceTacticalButton.message.text = GameDataDB.StrID (5005);
			m_AdvanceTacticalButton.castingTime = 0.0f;
			
			m_AdvanceTacticalButton.button.enabled = false;
			
			m_AdvanceTacticalButton.highlightMask = m_TacticalButtonMenu.transform.Find ("AdvanceTacticalButton/HightLightMask").gameObject;
			m_AdvanceTacticalButton.highlightMask.SetActive (false);
			
			if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle) {
				m_AdvanceTacticalButton.button.enabled = false;
			}
		}
		
		// The caption is set in every mode. Only the block below decides whether the training
		// banner actually animates.
		m_TraningModeText.text = GameDataDB.StrID (5027);
		m_TraningModeText.GetComponent<MitOutlineText>().UpdateFont();
		
		//顯示初始畫面的訓練模式
		bool tIsShowTraning = false;
		// The training-mode banner plays only when PvE barrack use is flagged, the battle is not a
		// replay and it is not an event challenge. A DOTween slides the banner's parent to local X
		// -160 over 2.5 seconds while the effect coroutine runs.
		if (Project2App.instance.combatManager.UsePveBarrackFlag && !Project2App.instance.combatManager.IsReplayMode) {
			tIsShowTraning = true;
			
			if (IsEventChallenge ()) {
				tIsShowTraning = false;
			}
		}
		
		if (tIsShowTraning) {
			m_TraningModeText.transform.parent.transform.DOLocalMoveX (-160.0f, 2.5f);
			StartCoroutine (ShowTraningModeEffect ());
		}
		
		//控制演練離開按鈕
		if (Project2App.instance.combatManager.IsReplayMode && m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle) {
			m_ExitReplayButton.gameObject.SetActive (true);
			m_ExitReplayButton.OnClickUIItem += new System.Action<tk2dUIItem> (OnExitReplayButtonClick);
			m_EatInputColliders.Add (m_ExitReplayButton.GetComponent<BoxCollider> ());
			m_ExitReplayButtonText.text = GameDataDB.StrID (5023);
			
			m_ReplaySpeedUpButton.gameObject.SetActive (true);
			m_ReplaySpeedUpButton.OnClickUIItem += new System.Action<tk2dUIItem> (OnReplaySpeedUpButtonClick);
			m_EatInputColliders.Add (m_ReplaySpeedUpButton.GetComponent<BoxCollider> ());
			m_ReplaySpeedUpButtonText.text = "1X";
			m_ReplaySpeedUpButtonText.GetComponent<MitShadowText>().UpdateFont();
		} else {
			m_ExitReplayButton.gameObject.SetActive (false);
			m_ReplaySpeedUpButton.gameObject.SetActive (false);
		}
		
		// The replay timer text is visible only in the Develop build.
		if (Project2App.instance.GameVersion == ENUM_GameVersion.ENUM_GameVersion_Develop)
			m_ReplayTimerText.gameObject.SetActive (true);
		else
			m_ReplayTimerText.gameObject.SetActive (false);
		
		//設定遮罩尺寸
		tk2dSprite tMaskSprite = m_TransferMask.GetComponent<tk2dSprite> ();
		// Each mask is scaled so it covers the GUI camera's screen extents, with some overshoot:
		// 5% for the transfer mask and 10% for the map mask. For example, a 1136-wide screen and a
		// sprite 100 wide give an X scale of 11.928. The transfer mask starts hidden and the map
		// mask starts shown.
		tMaskSprite.scale = new Vector3 (Project2App.instance.mit2DSystem.GetGUICamera ().ScreenExtents.width / tMaskSprite.GetCurrentSpriteDef ().GetBounds ().size.x * 1.05f, Project2App.instance.mit2DSystem.GetGUICamera ().ScreenExtents.height / tMaskSprite.GetCurrentSpriteDef ().GetBounds ().size.y * 1.05f, 1.0f);
		m_TransferMask.SetActive (false);
		
		tk2dSprite tMapMaskSprite = m_MapMask.GetComponent<tk2dSprite> ();
		tMapMaskSprite.scale = new Vector3 (Project2App.instance.mit2DSystem.GetGUICamera ().ScreenExtents.width / tMapMaskSprite.GetCurrentSpriteDef ().GetBounds ().size.x * 1.1f, Project2App.instance.mit2DSystem.GetGUICamera ().ScreenExtents.height / tMapMaskSprite.GetCurrentSpriteDef ().GetBounds ().size.y * 1.1f, 1.0f);
		m_MapMask.SetActive (true);
		
		// The input mask collider is sized to the full UI screen.
		m_InputMaskCollider.GetComponent<BoxCollider> ().size = new Vector3 (SpriteHelper.GetScreenWidthForUI (), SpriteHelper.GetScreenHeightForUI (), 1.0f);
		
		//遊戲記錄
		if (!m_CombatData.isPreview && !Project2App.instance.combatManager.IsReplayMode) {
			switch (m_CombatData.combatMode) {
			case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
				Dictionary<string, object> tParameters = new Dictionary<string, object>  ();
				int LevelDiff = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gameLv - Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.gameLv;
				tParameters.Add ("LevelDiff", LevelDiff);
				Project2App.instance.m_TalkingDataManager.OnEvent ("StartPvpBattle", tParameters);
				break;
			case ENUM_CombatSysType.ENUM_CombatSys_Event:
				// Repeats the 1-based stage mapping of the event opponent panel. It uses Name_EN,
				// so the event ID is not localized.
				int tShowProgressIndex = Project2App.instance.roleSystem.GetRoleData ().eventData.progress [Project2App.instance.roleSystem.GetRoleData ().tempRoleData.eventPos];
				if (tShowProgressIndex < 0) {
					tShowProgressIndex = 1;
				} else {
					tShowProgressIndex += 1;
				}
				
				string EventCategoryName = m_EventTemplete.Name_EN + " " + tShowProgressIndex.ToString () + "/" + m_EventTemplete.MaxHardLv.ToString ();
				
				Dictionary<string, object> tParameters2 = new Dictionary<string, object>  ();
				tParameters2.Add ("EventID", EventCategoryName);
				Project2App.instance.m_TalkingDataManager.OnEvent ("StartEventBattle", tParameters2);
				break;
			}
		}
		
		//準備開局編劇
		if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle) {
			// The opening story prefab is loaded from Resources and placed under the middle-center
			// anchor, hidden. It must contain children named Caption0 to Caption4, which get
			// strings 4210 to 4214.
			m_OpenningBattleStory = (GameObject)Instantiate (Resources.Load ("Prefabs/Story/open_story"));
			m_OpenningBattleStory.SetActive (false);
			m_OpenningBattleStory.transform.parent = m_MiddleCenterAnchor.transform;
			m_OpenningBattleStory.transform.localPosition = new Vector3 (361.0f, -180.0f, 0.0f);
			m_OpenningBattleStoryText = new TextMesh[5];
			for (int i = 0; i < m_OpenningBattleStoryText.Length; ++i) {
				m_OpenningBattleStoryText [i] = m_OpenningBattleStory.transform.Find ("Caption" + i.ToString ()).gameObject.GetComponent<TextMesh> ();
				m_OpenningBattleStoryText [i].text = GameDataDB.StrID (4210 + i);
				m_OpenningBattleStoryText [i].GetComponent<MitOutlineText>().UpdateFont();
			}
		}
		
		// These final steps come after every panel is built. The simple prompt is closed before
		// the show flag is set. A replay starts only after the whole HUD is configured.
		CheckNeedToOpenBarrackPrompt ();
		
		CloseSimplePrompt ();
		
		m_ShowSimplePromptFlag = true;
		
		if (Project2App.instance.combatManager.IsReplayMode) {
			PrepareStartReplay ();
		}
	}
}
