/*
 * Builds and drives the fight HUD's barrack panel and its energy display. OpenBarrackMenu clones
 * template objects into one row of slots per team. When the player has hired mercenaries outside
 * PVE barrack mode, it also adds a mercenary row with its own tab, appended to m_BarrackSubMenus
 * and m_BarrackTabs in the same order, so a row index is also its tab's index. Slot clicks and row
 * send buttons pass citizen GUIDs to the combat manager's wait line and grey the slots out,
 * OnTroopsDead restores a slot or starts its cooldown and queues an automatic end-of-battle check,
 * and the tab handlers switch the visible row. Handlers find their slot or row by parsing the
 * GameObject names set in OpenBarrackMenu, so that method must run before any click arrives.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Robot;

public partial class GUIHUDFight : MonoBehaviour
{
	/// <summary>
	/// Appends to m_BarrackSubMenus, m_BarrackTabs and m_EatInputColliders without clearing them.
	/// The append order (team rows, then the optional mercenary row, then the menu collider)
	/// matters because the handlers reach the mercenary row and tab at index m_BarrackRowSize.
	/// </summary>
	private void OpenBarrackMenu()
    {
        // MaxSize is the number of slots offered: a replay uses the fixed maximum, otherwise it is
        // the configured barrack size of the player's role data, or of the defense side when
        // UsePveBarrackFlag is set.
        int MaxSize = 0;
        if (Project2App.instance.combatManager.IsReplayMode)
        {
			MaxSize = GameDefine.ROLE_MAX_BARRACK_CITIZEN;
		}

        //其它情形,顯示配置的兵營格數
        else
        {
			if (!Project2App.instance.combatManager.UsePveBarrackFlag)
			{
				MaxSize = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);
			}
			else
			{
				MaxSize = Project2App.instance.combatManager.DefenseSideRoleData.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);
			}
		}
		// Rows after the first are kept only up to the last row holding a slot whose GUID is
		// non-negative and present in citizenData. Example with BARRACK_COL_SIZE 5 and MaxSize 15:
		// if index 7 is the highest occupied slot, 7 / 5 + 1 gives 2 rows and the empty third row
		// is dropped. The first row always exists, even when empty. citizenGUID must hold at least
		// MaxSize entries.
		m_BarrackRowSize = 1;
		for (int i = BARRACK_COL_SIZE; i < MaxSize; i++)
		{
			if (!Project2App.instance.combatManager.UsePveBarrackFlag)
			{
				int guid = Project2App.instance.combatManager.OffenseSideRoleData.barrackData.citizenGUID[i];
				if (guid >= 0 && Project2App.instance.combatManager.OffenseSideRoleData.citizenData.ContainsKey(guid))
				{
					m_BarrackRowSize = (i / BARRACK_COL_SIZE) + 1;
				}
			}
			else
			{
				int guid = Project2App.instance.combatManager.DefenseSideRoleData.barrackData.citizenGUID[i];
				if (guid >= 0 && Project2App.instance.combatManager.DefenseSideRoleData.citizenData.ContainsKey(guid))
				{
					m_BarrackRowSize = (i / BARRACK_COL_SIZE) + 1;
				}
			}
		}
		// index counts slot positions across all rows, including positions past MaxSize, so a
		// slot's name is always row * BARRACK_COL_SIZE + column. OnCitizenButtonClick splits that
		// number back into row and column.
		int index = 0;
        m_BarrackMenu.SetActive(true);
        for (int i = 0; i < m_BarrackRowSize; i++)
        {
            UIItemBarrackSubMenu menu = new UIItemBarrackSubMenu();
            // Every row is cloned at the template's own position under the same parent, so rows
            // overlap; only row 0 starts visible and the others are shown by tab clicks.
            menu.itemObject = Instantiate(m_BarrackSubMenuRefObj);
			
			// The name "BarrackRow" + i is parsed back into the row index by OnSendRowButtonClick.
			StringBuilder Buf = new StringBuilder();
			Buf.Append("BarrackRow");
			Buf.Append(i.ToString());
			menu.itemObject.name = Buf.ToString();
			
            menu.itemObject.transform.parent = m_BarrackSubMenuRefObj.transform.parent;
            menu.itemObject.transform.localPosition = new Vector3(m_BarrackSubMenuRefObj.transform.localPosition.x, m_BarrackSubMenuRefObj.transform.localPosition.y, m_BarrackSubMenuRefObj.transform.localPosition.z);

            if(i > 0)
            {
                menu.itemObject.SetActive(false);
            }
            else
            {
                menu.itemObject.SetActive(true);
            }

            menu.sendRowButton = menu.itemObject.transform.Find("SendRowButton").gameObject.GetComponent<tk2dUIItem>();
            menu.sendRowButton.OnClickUIItem += OnSendRowButtonClick;

            // During the opening battle this send button, each occupied slot and each tab are
            // disabled; the click handlers also ignore that state.
            if(m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
            {
                menu.sendRowButton.enabled = false;
            }

            menu.citizenItems = new List<UIItemBarrackCitizen>();
            // refObj is the CitizenItem inside this row's clone, not inside the row template. It
            // is cloned once per slot and hidden afterwards, so the template's own child stays
            // active for the next row.
            GameObject refObj = menu.itemObject.transform.Find("CitizenItem").gameObject;
            for (int j = 0; j < BARRACK_COL_SIZE; j++)
            {
                // The last row may be partly filled: positions at or past MaxSize get no slot
                // object, so citizenItems can hold fewer than BARRACK_COL_SIZE entries.
                if (index < MaxSize)
                {

                    UIItemBarrackCitizen bcitizen = new UIItemBarrackCitizen();
                    bcitizen.itemObject = Instantiate(refObj);
                    bcitizen.itemObject.name = "Slot" + index;

                    bcitizen.itemObject.transform.parent = menu.itemObject.transform;
                    // Slots are spaced 94 units apart; column 3 sits 282 units right of the
                    // template.
                    bcitizen.itemObject.transform.localPosition = new Vector3(refObj.transform.localPosition.x + j * 94, refObj.transform.localPosition.y, refObj.transform.localPosition.z);

                    bcitizen.citizenButton = bcitizen.itemObject.transform.Find("CitizenButton").gameObject.GetComponent<tk2dUIItem>();
                    bcitizen.citizenButton.OnClickUIItem += OnCitizenButtonClick;

                    bcitizen.buttonBackground = bcitizen.itemObject.transform.Find("CitizenButton/ButtonGraphic").gameObject.GetComponent<tk2dSprite>();
                    bcitizen.disableMask = bcitizen.itemObject.transform.Find("CitizenButton/DisableGraphic").gameObject.GetComponent<tk2dSprite>();
                    bcitizen.portrait = bcitizen.itemObject.transform.Find("CitizenButton/Portrait").gameObject.GetComponent<tk2dSprite>();
                    bcitizen.guidText = bcitizen.itemObject.transform.Find("CitizenButton/GUIDText").gameObject.GetComponent<TMPro.TextMeshPro>();
                    bcitizen.starIcon = bcitizen.itemObject.transform.Find("CitizenButton/StarIcon").gameObject.GetComponent<tk2dSprite>();
                    bcitizen.levelText = bcitizen.itemObject.transform.Find("CitizenButton/LevelText").gameObject.GetComponent<TMPro.TextMeshPro>();

                    // A GUID that is not -1 but has no citizenData entry is logged and treated as
                    // -1, so a stale barrack entry shows as an empty slot and the dictionary
                    // lookup below is never reached for it.
                    int guid;
                    if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                    {
                        guid = Project2App.instance.combatManager.OffenseSideRoleData.barrackData.citizenGUID[index];
                        //居民資料不見了
                        if (guid != -1 && !Project2App.instance.combatManager.OffenseSideRoleData.citizenData.ContainsKey(guid))
                        {
                            Debug.LogWarning("兵營中的居民資料找不到: " + guid);
                            guid = -1;
                        }
                    }
                    else
                    {
                        guid = Project2App.instance.combatManager.DefenseSideRoleData.barrackData.citizenGUID[index];
                        //居民資料不見了
                        if (guid != -1 && !Project2App.instance.combatManager.DefenseSideRoleData.citizenData.ContainsKey(guid))
                        {
                            Debug.LogWarning("兵營中的居民資料找不到: " + guid);
                            guid = -1;
                        }
                    }

                    bcitizen.guid = guid;
                    // An empty slot keeps a disabled button and hides its portrait, GUID text,
                    // star and level.
                    if (guid < 0)
                    {
                        bcitizen.citizenButton.enabled = false;
                        bcitizen.portrait.gameObject.SetActive(false);
                        bcitizen.guidText.gameObject.SetActive(false);
                        bcitizen.starIcon.gameObject.SetActive(false);
                        bcitizen.levelText.gameObject.SetActive(false);
                    }
                    else
                    {
                        S_CitizenData citizenData = null;
                        if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                        {
                            citizenData = Project2App.instance.combatManager.OffenseSideRoleData.citizenData[guid];
                        }
                        else
                        {
                            citizenData = Project2App.instance.combatManager.DefenseSideRoleData.citizenData[guid];
                        }
                        S_Citizen_Tmp citizenTemplete = GameDataDB.CitizenDB.GetData(citizenData.tmpID);

                        if (citizenTemplete == null)
                        {
                            Debug.LogError("citizenTemplete == null!");
                            // A missing template ends the whole method here, so the remaining
                            // slots, rows, tabs, the mercenary row and the menu collider are not
                            // set up.
                            return;
                        }

                        // SetSprite returns false when the portrait sprite is missing; the slot
                        // stays usable, with only a warning.
                        if (!(bcitizen.portrait.SetSprite(citizenTemplete.ResID)))
                        {
                            Debug.LogWarning("Resources can't find! CitizenTempleteID: " + citizenTemplete.GUID + ", ResID: " + citizenTemplete.ResID);
                        }

                        // Sprite names are built from StarLV, e.g. StarLV 3 gives "Frame1_Star3"
                        // and "Icon_Star3".
                        bcitizen.buttonBackground.SetSprite("Frame1_Star" + citizenTemplete.StarLV);
                        bcitizen.starIcon.SetSprite("Icon_Star" + citizenTemplete.StarLV);
                        bcitizen.levelText.text = "<sub>Lv </sub>" + citizenData.normalLV;
                        // leftTroops counts the deployable slots in this row. It appears as "x" +
                        // count on the row's tab; clicks lower it and OnTroopsDead raises it.
                        menu.leftTroops++;
                        
                        if(m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
                        {
                            bcitizen.citizenButton.enabled = false;
                        }
                    }
                    menu.citizenItems.Add(bcitizen);
                }
                index++;
            }
            refObj.SetActive(false);
            m_BarrackSubMenus.Add(menu);
        }

        // The row template is hidden only after every row is cloned, because Instantiate copies
        // the active state of its source.
        m_BarrackSubMenuRefObj.SetActive(false);

        for (int i = 0; i < m_BarrackRowSize; i++)
        {
            UIItemBarrackTab btab = new UIItemBarrackTab();
            btab.itemObject = Instantiate(m_BarrackTabRefObj);
			
			StringBuilder Buf = new StringBuilder();
			Buf.Append("BarrackTab");
			Buf.Append(i.ToString());
			btab.itemObject.name = Buf.ToString();
			
            btab.itemObject.transform.parent = m_BarrackTabRefObj.transform.parent;
            // Tabs are spaced 252 units apart, so tab 2 sits 504 units right of the template.
            btab.itemObject.transform.localPosition = new Vector3(m_BarrackTabRefObj.transform.localPosition.x + i * 252, m_BarrackTabRefObj.transform.localPosition.y, m_BarrackTabRefObj.transform.localPosition.z);

            btab.switchButton = btab.itemObject.GetComponent<tk2dUIItem>();
            btab.switchButton.OnClickUIItem += OnBarrackTabClick;

            btab.teamText = btab.itemObject.transform.Find("TeamText").gameObject.GetComponent<TMPro.TextMeshPro>();
            btab.teamText.text = "Team" + (i + 1);
            
            btab.numberText = btab.itemObject.transform.Find("NumberText").gameObject.GetComponent<TMPro.TextMeshPro>();
			btab.numberText.text = "x" + m_BarrackSubMenus[i].leftTroops;

            btab.disableGraphic = btab.itemObject.transform.Find("DisableGraphic").gameObject;
            // Only tab 0 starts without the grey overlay, matching row 0 as the visible row.
            if(i > 0)
            {
                btab.disableGraphic.SetActive(true);
            }
            else
            {
                btab.disableGraphic.SetActive(false);
            }

            m_BarrackTabs.Add(btab);
            m_EatInputColliders.Add(btab.itemObject.GetComponent<BoxCollider>());
            
            if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
            {
                btab.switchButton.enabled = false;
            }
        }
        m_BarrackTabRefObj.SetActive(false);

        // The guild level sets how many mercenary slots the mercenary row gets.
        int mercenaryLv = Project2App.instance.roleSystem.GetRoleData().GetGuildLv();

        // The mercenary row and tab exist only outside PVE barrack mode and only when mercenaryIn
        // is non-empty; both are appended last, at index m_BarrackRowSize.
        if (!Project2App.instance.combatManager.UsePveBarrackFlag)
        {
            if (Project2App.instance.roleSystem.GetRoleData().mercenaryIn.Count > 0)
            {
                UIItemBarrackSubMenu msmenu = new UIItemBarrackSubMenu();
                // The row template is inactive by now, so this clone starts inactive as well; it
                // stays hidden until the guild tab is clicked.
                msmenu.itemObject = Instantiate(m_BarrackSubMenuRefObj);
                msmenu.itemObject.name = "MercenaryRow";

                msmenu.itemObject.transform.parent = m_BarrackSubMenuRefObj.transform.parent;
                msmenu.itemObject.transform.localPosition = new Vector3(m_BarrackSubMenuRefObj.transform.localPosition.x, m_BarrackSubMenuRefObj.transform.localPosition.y, m_BarrackSubMenuRefObj.transform.localPosition.z);

                msmenu.itemObject.SetActive(false);

                msmenu.sendRowButton = msmenu.itemObject.transform.Find("SendRowButton").gameObject.GetComponent<tk2dUIItem>();
                msmenu.sendRowButton.OnClickUIItem += OnSendRowButtonClick;
                
                msmenu.citizenItems = new List<UIItemBarrackCitizen>();
                GameObject mrefObj = msmenu.itemObject.transform.Find("CitizenItem").gameObject;

                // Slots here are named "MercenarySlot" + j; the click handler recognises the
                // leading "Mer" and parses j back out.
                for (int j = 0; j < mercenaryLv; j++)
                {
                    UIItemBarrackCitizen bcitizen = new UIItemBarrackCitizen();

                    // Every mercenary slot starts with guid -1 and a disabled button; only slots
                    // with a hired mercenary are filled and enabled below.
                    bcitizen.guid = -1;
                    
                    bcitizen.itemObject = Instantiate(mrefObj);
                    bcitizen.itemObject.name = "MercenarySlot" + j;

                    bcitizen.itemObject.transform.parent = msmenu.itemObject.transform;
                    bcitizen.itemObject.transform.localPosition = new Vector3(mrefObj.transform.localPosition.x + j * 94, mrefObj.transform.localPosition.y, mrefObj.transform.localPosition.z);

                    bcitizen.citizenButton = bcitizen.itemObject.transform.Find("CitizenButton").gameObject.GetComponent<tk2dUIItem>();
                    bcitizen.citizenButton.OnClickUIItem += OnCitizenButtonClick;
                    bcitizen.citizenButton.enabled = false;

                    bcitizen.buttonBackground = bcitizen.itemObject.transform.Find("CitizenButton/ButtonGraphic").gameObject.GetComponent<tk2dSprite>();
                    bcitizen.disableMask = bcitizen.itemObject.transform.Find("CitizenButton/DisableGraphic").gameObject.GetComponent<tk2dSprite>();
                    bcitizen.portrait = bcitizen.itemObject.transform.Find("CitizenButton/Portrait").gameObject.GetComponent<tk2dSprite>();
                    bcitizen.guidText = bcitizen.itemObject.transform.Find("CitizenButton/GUIDText").gameObject.GetComponent<TMPro.TextMeshPro>();
                    bcitizen.starIcon = bcitizen.itemObject.transform.Find("CitizenButton/StarIcon").gameObject.GetComponent<tk2dSprite>();
                    bcitizen.levelText = bcitizen.itemObject.transform.Find("CitizenButton/LevelText").gameObject.GetComponent<TMPro.TextMeshPro>();

                    // Only mercenary slots get a cooldown bar. OnTroopsDead uses a non-null bar to
                    // start a cooldown for these slots instead of re-enabling them.
                    bcitizen.colddownProgressBar = bcitizen.itemObject.transform.Find("CitizenButton/ColddownProgressBar").gameObject.GetComponent<tk2dUIProgressBar>();
                    bcitizen.colddownProgressBar.Value = 0;
                    bcitizen.colddownProgressBar.gameObject.SetActive(false);
                    bcitizen.deadTime = 0;


                    bcitizen.portrait.gameObject.SetActive(false);
                    bcitizen.guidText.gameObject.SetActive(false);
                    bcitizen.starIcon.gameObject.SetActive(false);
                    bcitizen.levelText.gameObject.SetActive(false);
                    

                    msmenu.citizenItems.Add(bcitizen);
                }

                mrefObj.SetActive(false);

                m_BarrackSubMenus.Add(msmenu);

                // Each mercenaryIn key is used directly as the slot index, so keys must lie
                // between 0 and the guild level minus one. The slot's GUID becomes key + 1000 (key
                // 2 gives 1002); OnSendRowButtonClick recognises such GUIDs by guid >= 1000, and
                // OnCitizenButtonClick rebuilds them from the slot name.
                foreach (KeyValuePair<int, S_MercenaryIn> kv in Project2App.instance.roleSystem.GetRoleData().mercenaryIn)
                {
                    S_Citizen_Tmp mTemplete = GameDataDB.CitizenDB.GetData(kv.Value.tmpID);
                    if (mTemplete == null)
                    {
                        Debug.LogError("citizenTemplete == null!");
                        // Returning here skips the guild tab and the menu collider.
                        return;
                    }
                    m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[kv.Key].guid = kv.Key + 1000;
                    if (!(m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[kv.Key].portrait.SetSprite(mTemplete.ResID)))
                    {
                        Debug.LogWarning("Resources can't find! CitizenTempleteID: " + mTemplete.GUID + ", ResID: " + mTemplete.ResID);
                    }
                    m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[kv.Key].portrait.gameObject.SetActive(true);

                    m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[kv.Key].buttonBackground.SetSprite("Frame1_Star" + mTemplete.StarLV);
                    m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[kv.Key].buttonBackground.gameObject.SetActive(true);
                    m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[kv.Key].starIcon.SetSprite("Icon_Star" + mTemplete.StarLV);
                    m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[kv.Key].starIcon.gameObject.SetActive(true);

                    m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[kv.Key].levelText.text = "<sub>Lv </sub>" + kv.Value.normalLV;
                    m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[kv.Key].levelText.gameObject.SetActive(true);
                    m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[kv.Key].citizenButton.enabled = true;

                    m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].leftTroops++;
                    m_HaveMercenary = true;
                }

                // The tab template was hidden after the team tabs. It is made active just for this
                // clone, so the guild tab starts active, and is then hidden again.
                m_BarrackTabRefObj.SetActive(true);
                UIItemBarrackTab gbtab = new UIItemBarrackTab();
                gbtab.itemObject = Instantiate(m_BarrackTabRefObj);
                gbtab.itemObject.name = "GuildTab";

                gbtab.itemObject.transform.parent = m_BarrackTabRefObj.transform.parent;
                // The guild tab goes one step right of the last team tab; with 2 team tabs it sits
                // 504 units right of the template.
                gbtab.itemObject.transform.localPosition = new Vector3(m_BarrackTabRefObj.transform.localPosition.x + m_BarrackTabs.Count * 252, m_BarrackTabRefObj.transform.localPosition.y, m_BarrackTabRefObj.transform.localPosition.z);

                gbtab.switchButton = gbtab.itemObject.GetComponent<tk2dUIItem>();
                // This tab uses OnGuildTabClick, because OnBarrackTabClick parses a "BarrackTab"
                // name that this tab does not have.
                gbtab.switchButton.OnClickUIItem += OnGuildTabClick;

                gbtab.teamText = gbtab.itemObject.transform.Find("TeamText").gameObject.GetComponent<TMPro.TextMeshPro>();
                gbtab.teamText.text = GameDataDB.StrID(5012);

                gbtab.numberText = gbtab.itemObject.transform.Find("NumberText").gameObject.GetComponent<TMPro.TextMeshPro>();
                gbtab.numberText.text = "x" + m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].leftTroops;

                gbtab.disableGraphic = gbtab.itemObject.transform.Find("DisableGraphic").gameObject;
                gbtab.disableGraphic.SetActive(false);

                m_BarrackTabs.Add(gbtab);
                m_EatInputColliders.Add(gbtab.itemObject.GetComponent<BoxCollider>());
                m_BarrackTabRefObj.SetActive(false);

                //雇兵頁籤偵測須放最上層
                m_MercenaryPrompt.transform.parent = gbtab.itemObject.transform;
                m_MercenaryPrompt.transform.localPosition = new Vector3(0, 87, 0);
            }
        }

        // The menu's own collider is registered after all tab colliders.
        m_EatInputColliders.Add(m_BarrackMenu.GetComponent<BoxCollider>());
    }

	/// <summary>
	/// Ignores clicks during the opening battle and the end state. In BattleConfirm, the first
	/// click starts combat and then deploys.
	/// </summary>
	private void OnCitizenButtonClick(tk2dUIItem clickedUIItem)
    {
        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
        {
            return;
        }

        // 戰鬥結算中
        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_End)
        {
            return;
        }

        // 戰鬥開始
        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm)
        {
            Project2App.instance.combatManager.BeginCombat();
        }

        // The button's parent is the slot object, so its name tells the slot kind: "MercenarySlot"
        // names start with "Mer" and "Slot" names do not.
        if (clickedUIItem.gameObject.transform.parent.name.Substring(0, 3) == "Mer")
        {
            // Mercenaries cost no energy check here. The slot number plus 1000 rebuilds the GUID
            // set in OpenBarrackMenu, and the mercenary row and tab sit at index m_BarrackRowSize.
            int idx = Convert.ToInt32(clickedUIItem.gameObject.transform.parent.name.Substring("MercenarySlot".Length));
            int guid = idx + 1000;
            Project2App.instance.combatManager.AddTroopsToWaitLine(guid, false);
            clickedUIItem.enabled = false;
            m_BarrackSubMenus[m_BarrackRowSize].citizenItems[idx].disableMask.gameObject.SetActive(true);
            m_BarrackSubMenus[m_BarrackRowSize].leftTroops--;
            m_BarrackTabs[m_BarrackRowSize].numberText.text = "x" + m_BarrackSubMenus[m_BarrackRowSize].leftTroops;
        }
        else
        {
            //只剩3點以下,不再執行
            if(Project2App.instance.combatManager.EnergyPoint < GameDefine.COMBAT_ENERGY_COST)
            {
                return;
            }

            // With BARRACK_COL_SIZE 5, "Slot7" maps to row 1, column 2. The GUID is read again
            // from the barrack data instead of from the slot's stored guid.
            int idx = Convert.ToInt32(clickedUIItem.gameObject.transform.parent.name.Substring("Slot".Length));
            int guid;
            if (!Project2App.instance.combatManager.UsePveBarrackFlag)
            {
                guid = Project2App.instance.combatManager.OffenseSideRoleData.barrackData.citizenGUID[idx];
            }
            else
            {
                guid = Project2App.instance.combatManager.DefenseSideRoleData.barrackData.citizenGUID[idx];
            }
            Project2App.instance.combatManager.AddTroopsToWaitLine(guid, true);
            int row = idx / BARRACK_COL_SIZE;
            int col = idx % BARRACK_COL_SIZE;

            clickedUIItem.enabled = false;
            m_BarrackSubMenus[row].citizenItems[col].disableMask.gameObject.SetActive(true);
            m_BarrackSubMenus[row].leftTroops--;
            m_BarrackTabs[row].numberText.text = "x" + m_BarrackSubMenus[row].leftTroops;
        }
        // The barrack prompt closes after either kind of deployment.
        CloseBarrackPrompt();
    }
	
	/// <summary>
	/// Applies the same state gating as OnCitizenButtonClick, then deploys every remaining slot of
	/// the clicked row.
	/// </summary>
	private void OnSendRowButtonClick(tk2dUIItem clickedUIItem)
    {
        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
        {
            return;
        }

        // 戰鬥結算中
        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_End)
        {
            return;
        }

        // 戰鬥開始
        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm)
        {
            Project2App.instance.combatManager.BeginCombat();
        }

        // The button's parent is the row object, and "MercenaryRow" starts with "Mer".
        if (clickedUIItem.gameObject.transform.parent.name.Substring(0, 3) == "Mer")
        {
            // Every still-enabled slot with a GUID of 1000 or more is deployed, with no energy
            // check; empty mercenary slots keep guid -1 and are skipped.
            for(int i = 0; i < m_BarrackSubMenus[m_BarrackRowSize].citizenItems.Count; i++)
            {
                int guid = m_BarrackSubMenus[m_BarrackRowSize].citizenItems[i].guid;
                if(guid >= 1000 && m_BarrackSubMenus[m_BarrackRowSize].citizenItems[i].citizenButton.enabled == true)
                {
                    Project2App.instance.combatManager.AddTroopsToWaitLine(guid, false);
                    m_BarrackSubMenus[m_BarrackRowSize].citizenItems[i].citizenButton.enabled = false;
                    m_BarrackSubMenus[m_BarrackRowSize].citizenItems[i].disableMask.gameObject.SetActive(true);
                    m_BarrackSubMenus[m_BarrackRowSize].leftTroops--;
                    m_BarrackTabs[m_BarrackRowSize].numberText.text = "x" + m_BarrackSubMenus[m_BarrackRowSize].leftTroops;
                }
            }
        }
        else
        {
            int count = 0;
            // The energy is captured before deploying so the counter can animate from the old
            // whole-unit count.
            int oldPoint = Project2App.instance.combatManager.EnergyPoint;
            int idx = Convert.ToInt32(clickedUIItem.gameObject.transform.parent.name.Substring("BarrackRow".Length));
            for (int i = 0; i < BARRACK_COL_SIZE; i++)
            {
                //無效的guid明確賦值,不要用C#預設值
                int guid;
                if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                {
                    // The slot number is idx * BARRACK_COL_SIZE + i. Any GUID without a
                    // citizenData entry, -1 included, becomes -1.
                    guid = Project2App.instance.combatManager.OffenseSideRoleData.barrackData.citizenGUID[idx * BARRACK_COL_SIZE + i];
                    //居民資料不見了
                    if (!Project2App.instance.combatManager.OffenseSideRoleData.citizenData.ContainsKey(guid))
                    {
                        guid = -1;
                    }
                }
                else
                {
                    guid = Project2App.instance.combatManager.DefenseSideRoleData.barrackData.citizenGUID[idx * BARRACK_COL_SIZE + i];
                    //居民資料不見了
                    if (!Project2App.instance.combatManager.DefenseSideRoleData.citizenData.ContainsKey(guid))
                    {
                        guid = -1;
                    }
                }

                // Already deployed slots have disabled buttons and are skipped. EnergyPoint is
                // read again before each deployment, so the loop stops at the first slot it cannot
                // afford and leaves the rest of the row enabled.
                if (guid > -1 && m_BarrackSubMenus[idx].citizenItems[i].citizenButton.enabled == true)
                {
                    //只剩3點以下,不再執行
                    if (Project2App.instance.combatManager.EnergyPoint < GameDefine.COMBAT_ENERGY_COST)
                    {
                        break;
                    }

                    Project2App.instance.combatManager.AddTroopsToWaitLine(guid, false);
                    count++;
                    m_BarrackSubMenus[idx].citizenItems[i].citizenButton.enabled = false;
                    m_BarrackSubMenus[idx].citizenItems[i].disableMask.gameObject.SetActive(true);
                    m_BarrackSubMenus[idx].leftTroops--;
                    m_BarrackTabs[idx].numberText.text = "x" + m_BarrackSubMenus[idx].leftTroops;
                }
            }

            if(count > 0)
            {
                // With a cost of 3, going from 10 points to 4 animates the counter from 3 to 1,
                // using integer division.
                instance.UpdateEnergyPoint( oldPoint / GameDefine.COMBAT_ENERGY_COST , Project2App.instance.combatManager.EnergyPoint / GameDefine.COMBAT_ENERGY_COST );
            }
        }
        // Game speed is set back to normal after either branch, even when nothing was deployed.
        Time.timeScale = 1;
        CloseBarrackPrompt();
    }

    /// <summary>
    /// Scans every row, the mercenary row included, for slots whose guid matches the dead troop's
    /// GUID.
    /// </summary>
    public void OnTroopsDead(int guid)
    {
        for (int i = 0; i < m_BarrackSubMenus.Count; i++)
        {
            for (int j = 0; j < m_BarrackSubMenus[i].citizenItems.Count; j++)
            {
                if (m_BarrackSubMenus[i].citizenItems[j].guid == guid)
                {
                    // A mercenary slot shows its cooldown bar and records Time.time as the moment
                    // of death, then the method returns at once, so no auto-end check is queued
                    // for it.
                    if (m_BarrackSubMenus[i].citizenItems[j].colddownProgressBar != null)
                    {
                        m_BarrackSubMenus[i].citizenItems[j].colddownProgressBar.gameObject.SetActive(true);
                        m_BarrackSubMenus[i].citizenItems[j].deadTime = Time.time;
                        return;
                    }
                    else
                    {
                        // Any other matching slot becomes deployable again and its tab count
                        // rises. Scanning continues, so every slot holding that GUID is restored.
                        m_BarrackSubMenus[i].citizenItems[j].citizenButton.enabled = true;
                        m_BarrackSubMenus[i].citizenItems[j].disableMask.gameObject.SetActive(false);
                        m_BarrackSubMenus[i].leftTroops++;
                        m_BarrackTabs[i].numberText.text = "x" + m_BarrackSubMenus[i].leftTroops;
                    }
                }
            }
        }

        // Each death queues a check 3 seconds later.
        Invoke("AutoEndBattleCheck",3);
    }

    void AutoEndBattleCheck()
    {
        // IsInvoking is true while another call of this method is still queued, so after several
        // deaths in quick succession only the last queued check goes on.
        if (IsInvoking("AutoEndBattleCheck"))
        {
            return;
        }

        if (Project2App.instance.combatManager.IsReplayMode)
        {
            return;
        }
        
        if (Project2App.instance.combatManager.GetOffenseTroops().Count != 0)
        {
            return;
        }

        if (Project2App.instance.combatManager.GetWaitLineTroops().Count != 0)
        {
            return;
        }

        // The battle ends only when less than one whole cost of energy remains; with a cost of 3,
        // 2 points give 0 and pass this test.
        if (Project2App.instance.combatManager.EnergyPoint / GameDefine.COMBAT_ENERGY_COST != 0)
        {
            return;
        }

        // A true result from the guide check for GUID 34 blocks the automatic end.
        if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(34))
        {
            return;
        }

        // The battle end itself follows 2 seconds later.
        Invoke("AutoEndBattle", 2);
    }

    void AutoEndBattle()
    {
        // Passes null as the clicked item.
        OnEndBattleButtonClick(null);
    }

    private void OnBarrackTabClick(tk2dUIItem clickedUIItem)
    {
        // The index comes from the "BarrackTab" + i name. That row is shown and every other team
        // row is hidden, with its tab greyed.
        int idx1 = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("BarrackTab".Length));
        for (int i = 0; i < m_BarrackRowSize; i++)
        {
            if (i == idx1)
            {
                m_BarrackTabs[i].disableGraphic.SetActive(false);
                m_BarrackSubMenus[i].itemObject.SetActive(true);
            }
            else
            {
                m_BarrackTabs[i].disableGraphic.SetActive(true);
                m_BarrackSubMenus[i].itemObject.SetActive(false);
            }
        }

        // More tabs than team rows means the guild tab exists; its row is hidden and its tab
        // greyed.
        if(m_BarrackTabs.Count > m_BarrackRowSize)
        {
            m_BarrackTabs[m_BarrackTabs.Count - 1].disableGraphic.SetActive(true);
            m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].itemObject.SetActive(false);
        }
    }

    private void OnGuildTabClick(tk2dUIItem clickedUIItem)
    {
        // Hides every team row and shows the mercenary row at index m_BarrackRowSize. The guild
        // tab that calls this exists only when that row was built.
        for (int i = 0; i < m_BarrackRowSize; i++)
        {
            m_BarrackTabs[i].disableGraphic.SetActive(true);
            m_BarrackSubMenus[i].itemObject.SetActive(false);
        }

        m_BarrackTabs[m_BarrackRowSize].disableGraphic.SetActive(false);
        m_BarrackSubMenus[m_BarrackRowSize].itemObject.SetActive(true);
    }

    #region EnergyPoint

    public void UpdateEnergyPoint(int value)
    {
        // AddEnergyPoint reads the number back after this same "<sub>x</sub>" prefix, so the two
        // formats must match. iTween also calls this overload by name as the onupdate target.
        m_EnergyText.text = "<sub>x</sub>" + value;
    }
    public void AddEnergyPoint()
    {
        // Adds one to the number currently displayed, not to EnergyPoint. The text then grows to
        // 1.5 scale, and OnEnergyTextScaleComplete brings it back to 1.
        UpdateEnergyPoint(Convert.ToInt32(m_EnergyText.text.Substring("<sub>x</sub>".Length)) + 1);
        iTween.ScaleTo(m_EnergyText.gameObject, iTween.Hash(
            "x", 1.5f,
            "y", 1.5f,
            "time", 0.3f,
            "easetype", iTween.EaseType.easeInElastic,
            "oncomplete", "OnEnergyTextScaleComplete",
            "oncompletetarget", this.gameObject)
        );
		
		// The effect is attached to the energy text and destroyed after 3 seconds.
		GameObject _effectobj = Instantiate(Resources.Load("Prefabs/Effect/UI_effect/Ui_GetArmyEnergy") as GameObject);
		_effectobj.transform.parent = m_EnergyText.transform;
		_effectobj.transform.localPosition = new Vector3(0f, 0f, 0f);
		Destroy(_effectobj , 3);
		
		Project2App.PlaySoundEffectOneShotByGUID(20200);
	}
    
    public void UpdateEnergyPoint(int oldNumber, int newNumber)
    {
        // iTween tweens from oldNumber to newNumber over 0.1 seconds and sends each interim value
        // to UpdateEnergyPoint by message name. The text pulse matches AddEnergyPoint.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", oldNumber,
            "to", newNumber,
            "time", 0.1f,
            "onupdate", "UpdateEnergyPoint")
        );

        iTween.ScaleTo(m_EnergyText.gameObject, iTween.Hash(
            "x", 1.5f,
            "y", 1.5f,
            "time", 0.3f,
            "easetype", iTween.EaseType.easeInElastic,
            "oncomplete", "OnEnergyTextScaleComplete",
            "oncompletetarget", this.gameObject)
        );

    }

    public void OnEnergyTextScaleComplete()
    {
        // This is the second half of the pulse, easing the text back to normal size.
        iTween.ScaleTo(m_EnergyText.gameObject, iTween.Hash(
            "x", 1f,
            "y", 1f,
            "time", 0.3f,
            "easetype", iTween.EaseType.easeOutElastic)
        );
    }

    //能量格升級是slot0 --> 有1條能量
    public void ShowEnergySlotEffect(int slot)
    {
        // slot is appended after "_0", so slot 2 loads "Ui_GetArmyBarEnergy_02". Effects sit 32
        // units apart starting at -64 (slot 2 at x 0), slightly in front at z -0.3, and are
        // destroyed after 3 seconds.
        GameObject _effectobj = Instantiate(Resources.Load("Prefabs/Effect/UI_effect/Ui_GetArmyBarEnergy_0" + slot) as GameObject);
        _effectobj.transform.parent = m_EnergyBar.transform;
        _effectobj.transform.localPosition = new Vector3(-64+32*slot, 0f, -0.3f);

        Destroy(_effectobj, 3);
        Project2App.PlaySoundEffectOneShotByGUID(20024);
	}

    public void InvokeResetEnergyBarValue()
    {
        // ResetEnergyBarValue runs 0.5 seconds after this call.
        Invoke("ResetEnergyBarValue", 0.5f);
    }

    public void ResetEnergyBarValue()
    {
        // The bar shows the progress toward the next whole cost. With a cost of 3 and 7 points, 7
        // % 3 = 1 and 1 / 3.0 ≈ 0.33; the float cast keeps the result from rounding down to 0.
        float barPercentage = (Project2App.instance.combatManager.EnergyPoint % GameDefine.COMBAT_ENERGY_COST) / (float)GameDefine.COMBAT_ENERGY_COST;
        GUIHUDFight.instance.m_EnergyBar.Value = barPercentage;
	}
	
	

	private void SendTroops() {
		// Passes 0 to the combat manager's SendTroops.
		Project2App.instance.combatManager.SendTroops(0);
	}		

	private void NotifyServerSendTroops() {
		// Forwards directly to the combat manager.
		Project2App.instance.combatManager.NotifyServerSendTroops();
	}


	#endregion
}
