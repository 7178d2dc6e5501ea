/*
 * Builds and drives the combat HUD's god-power buttons, the two tactical buttons and the animated
 * currency and treasure counters. CreateGodPowerButton clones a hidden template button once per
 * unlocked god-power slot and fills m_GodPowerButtons. Each button then moves through a cycle: a
 * click starts a cast through the combat manager, SetGodPowerCasting either spends a charge or
 * buys one and starts the cooldown, and UpdateGodPowerProgressBar re-enables the button when the
 * cooldown ends. CancelGodPowerCast instead undoes the click state. The tactical buttons follow
 * the same click, cast, cooldown pattern, and the counters use iTween value tweens that call back
 * into this class by method name.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Robot;

public partial class GUIHUDFight : MonoBehaviour
{
	/// <summary>
	/// Rebuilds the god-power buttons for the current combat state, so it can be called again after
	/// the state changes. An opening battle gets a single inert placeholder; a missing temple gets
	/// no buttons at all. Otherwise one clone of m_GodPowerButtonRefObj is made per slot whose
	/// level-1 unlock level the temple reaches, and every button starts disabled.
	/// </summary>
	public void CreateGodPowerButton()
	{
		// The old buttons' colliders come out of m_EatInputColliders before their objects are
		// destroyed, so the input-eating list holds no destroyed colliders.
		for (int i = 0; i < this.m_GodPowerButtons.Count; i++)
		{
			this.m_EatInputColliders.Remove(this.m_GodPowerButtons[i].skillButton.GetComponent<BoxCollider>());
			UnityEngine.Object.Destroy(this.m_GodPowerButtons[i].itemObject);
		}
		this.m_GodPowerButtons.Clear();
		// In the opening battle the one button only shows a count of 1 out of 6 with the slot-1
		// icon. It is kept in m_OBGodPowerButton rather than in m_GodPowerButtons, so the
		// per-button update loops never touch it.
		if (this.m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
		{
			UIItemGodPower openningButton = new UIItemGodPower();
			openningButton.count = 1;
			openningButton.castingTime = 0f;
			openningButton.itemObject = UnityEngine.Object.Instantiate<GameObject>(this.m_GodPowerButtonRefObj);
			openningButton.itemObject.name = "OpenningBattleGodPowerButton";
			openningButton.itemObject.transform.parent = this.m_GodPowerButtonRefObj.transform.parent;
			openningButton.itemObject.transform.localPosition = this.m_GodPowerButtonRefObj.transform.localPosition;
			openningButton.itemObject.SetActive(true);
			openningButton.skillButton = openningButton.itemObject.transform.Find("SkillButton").GetComponent<tk2dUIItem>();
			openningButton.skillIcon = openningButton.itemObject.transform.Find("SkillButton/ButtonGraphic/IconGraphic").GetComponent<tk2dSprite>();
			openningButton.skillIcon.SetSprite("Icon_PlayerSkill1_new");
			openningButton.timesText = openningButton.itemObject.transform.Find("SkillButton/ButtonGraphic/TimesBackground/TimesText").GetComponent<TextMeshPro>();
			openningButton.timesText.text = openningButton.count.ToString() + "<sub>/</sub>6";
			openningButton.colddownProgressBar = openningButton.itemObject.transform.Find("ColddownProgressBar").GetComponent<tk2dUIProgressBar>();
			openningButton.colddownProgressBar.Value = 1f;
			openningButton.colddownProgressBar.gameObject.SetActive(false);
			openningButton.itemMallButton = openningButton.itemObject.transform.Find("ItemMallButton").GetComponent<tk2dUIItem>();
			openningButton.itemMallButton.enabled = false;
			openningButton.itemMallButton.gameObject.SetActive(false);
			openningButton.priceText = openningButton.itemObject.transform.Find("ItemMallButton/PriceText").GetComponent<TextMeshPro>();
			openningButton.priceText.gameObject.SetActive(false);
			openningButton.messageObject = openningButton.itemObject.transform.Find("MessagePanel").gameObject;
			openningButton.messageObject.SetActive(false);
			openningButton.message = openningButton.itemObject.transform.Find("MessagePanel/Message").GetComponent<TextMesh>();
			openningButton.message.text = GameDataDB.StrID(5005);
			openningButton.highlightMask = openningButton.itemObject.transform.Find("HightLightMask").gameObject;
			openningButton.highlightMask.SetActive(false);
			// The placeholder gets no click handler and stays disabled; its collider is still
			// registered so taps on it are eaten.
			openningButton.skillButton.enabled = false;
			this.m_EatInputColliders.Add(openningButton.skillButton.GetComponent<BoxCollider>());
			this.m_OBGodPowerButton = openningButton;
			// The template is hidden once its clone exists, along with the fill-up button and the
			// item-mall point panel, before the early return.
			this.m_GodPowerButtonRefObj.SetActive(false);
			this.m_GodPowerFillUpButton.gameObject.SetActive(false);
			this.m_PlayerItemMallIcon.transform.parent.gameObject.SetActive(false);
			return;
		}
		// Without a temple there are no god powers, so the template, the fill-up button and the
		// point panel are hidden.
		S_BuildingData functionBuildingData = Project2App.instance.combatManager.OffenseSideRoleData.GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
		if (functionBuildingData == null)
		{
			this.m_GodPowerButtonRefObj.SetActive(false);
			this.m_GodPowerFillUpButton.gameObject.SetActive(false);
			this.m_PlayerItemMallIcon.transform.parent.gameObject.SetActive(false);
			return;
		}
		// The point panel is shown for real combats and hidden again in practice mode.
		this.m_PlayerItemMallIcon.transform.parent.gameObject.SetActive(true);
		if (this.m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
		{
			this.m_PlayerItemMallIcon.transform.parent.gameObject.SetActive(false);
		}
		int templeLevel = 0;
		// An event challenge treats the temple as level 20. Otherwise the temple's own level is
		// used, one lower while it is being built or upgraded. For example, a level-5 temple that
		// is upgrading counts as 4.
		if (this.IsEventChallenge())
		{
			templeLevel = 20;
		}
		else
		{
			templeLevel = GameDataDB.UnitDB.GetData(functionBuildingData.tmpID).Level;
			if (functionBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Creating || functionBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
			{
				templeLevel--;
			}
		}
		bool hasUnfilledPower = false;
		for (int i = 0; i < (int)ENUM_GodPowerID.MAX_GOD_POWER_NUM; i++)
		{
			// God-power records are keyed as slot number times ten plus level. Slot index 0 at
			// level 1 is key 11, and slot index 2 at level 3 is key 33. Here the level-1 record
			// decides whether the slot is unlocked.
			S_GodPower_Tmp firstLevelData = GameDataDB.GodPowerDB.GetData((i + 1) * 10 + 1);
			if (templeLevel >= firstLevelData.EnableLv)
			{
				UIItemGodPower uIItemGodPower = new UIItemGodPower();
				// A slot with no stored god-power entry starts with zero charges.
				S_GodPower god_Power_ByPos = Project2App.instance.combatManager.OffenseSideRoleData.GetGodPower_ByPos(i, this.m_EventTemplete);
				if (god_Power_ByPos != null)
				{
					uIItemGodPower.count = god_Power_ByPos.nowCount;
				}
				else
				{
					uIItemGodPower.count = 0;
				}
				uIItemGodPower.castingTime = 0f;
				// A null entry is read as level 1, the same fallback the cast uses.
				S_GodPower_Tmp data = GameDataDB.GodPowerDB.GetData((i + 1) * 10 + (god_Power_ByPos != null ? god_Power_ByPos.lv : 1));
				int maxCount = data.MaxHeap;
				// In an event challenge the shown maximum is the stored charge count, and a slot
				// with no charges gets no button. This is why list positions and slot numbers can
				// differ.
				if (this.IsEventChallenge())
				{
					maxCount = uIItemGodPower.count;
					if (maxCount == 0)
					{
						continue;
					}
				}
				// Practice mode always starts each power full, at its shown maximum.
				if (this.m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
				{
					uIItemGodPower.count = maxCount;
				}
				uIItemGodPower.itemObject = UnityEngine.Object.Instantiate<GameObject>(this.m_GodPowerButtonRefObj);
				uIItemGodPower.itemObject.name = "GodPower" + (i + 1).ToString() + "Button";
				uIItemGodPower.itemObject.transform.parent = this.m_GodPowerButtonRefObj.transform.parent;
				uIItemGodPower.itemObject.transform.localPosition = this.m_GodPowerButtonRefObj.transform.localPosition;
				// Subtracting i times -86 moves each button 86 units up per slot index, so slot
				// index 2 sits 172 units above the template. The offset uses the slot index, not
				// the list position, so a skipped slot leaves a gap.
				uIItemGodPower.itemObject.transform.position = new Vector3(uIItemGodPower.itemObject.transform.position.x, uIItemGodPower.itemObject.transform.position.y - i * -86f, uIItemGodPower.itemObject.transform.position.z);
				uIItemGodPower.itemObject.SetActive(true);
				uIItemGodPower.skillButton = uIItemGodPower.itemObject.transform.Find("SkillButton").GetComponent<tk2dUIItem>();
				// Removing the handler before adding it keeps this method registered at most once
				// on the cloned button.
				uIItemGodPower.skillButton.OnClickUIItem -= new Action<tk2dUIItem>(this.OnGodPowerButtonClick);
				uIItemGodPower.skillButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnGodPowerButtonClick);
				uIItemGodPower.skillIcon = uIItemGodPower.itemObject.transform.Find("SkillButton/ButtonGraphic/IconGraphic").GetComponent<tk2dSprite>();
				uIItemGodPower.skillIcon.SetSprite("Icon_PlayerSkill" + (i + 1).ToString() + "_new");
				uIItemGodPower.timesText = uIItemGodPower.itemObject.transform.Find("SkillButton/ButtonGraphic/TimesBackground/TimesText").GetComponent<TextMeshPro>();
				uIItemGodPower.timesText.text = uIItemGodPower.count.ToString() + "<sub>/</sub>" + maxCount.ToString();
				uIItemGodPower.colddownProgressBar = uIItemGodPower.itemObject.transform.Find("ColddownProgressBar").GetComponent<tk2dUIProgressBar>();
				uIItemGodPower.colddownProgressBar.Value = 1f;
				uIItemGodPower.colddownProgressBar.gameObject.SetActive(false);
				uIItemGodPower.itemMallButton = uIItemGodPower.itemObject.transform.Find("ItemMallButton").GetComponent<tk2dUIItem>();
				uIItemGodPower.itemMallButton.enabled = false;
				uIItemGodPower.itemMallButton.gameObject.SetActive(false);
				// The label starts with the price of the first battle purchase, purchase number 1.
				// SetGodPowerCasting later reads the price back from this text.
				int price = 0;
				C_RoleDataEx.CalPrice_GPBuySingle(ref price, data, 1);
				uIItemGodPower.priceText = uIItemGodPower.itemObject.transform.Find("ItemMallButton/PriceText").GetComponent<TextMeshPro>();
				uIItemGodPower.priceText.text = price.ToString();
				uIItemGodPower.messageObject = uIItemGodPower.itemObject.transform.Find("MessagePanel").gameObject;
				uIItemGodPower.messageObject.SetActive(false);
				uIItemGodPower.message = uIItemGodPower.itemObject.transform.Find("MessagePanel/Message").GetComponent<TextMesh>();
				uIItemGodPower.message.text = GameDataDB.StrID(5005);
				// hasUnfilledPower records that at least one unlocked power is below its full stack;
				// only then is the refill-all button worth offering.
				if (uIItemGodPower.count < data.MaxHeap)
				{
					hasUnfilledPower = true;
				}
				uIItemGodPower.highlightMask = uIItemGodPower.itemObject.transform.Find("HightLightMask").gameObject;
				uIItemGodPower.highlightMask.SetActive(false);
				// Buttons start disabled; EnableGodPowerButton turns them all on later.
				uIItemGodPower.skillButton.enabled = false;
				this.m_GodPowerButtons.Add(uIItemGodPower);
				// The skill button's collider is registered so taps on it do not also reach the
				// battlefield input.
				this.m_EatInputColliders.Add(uIItemGodPower.skillButton.GetComponent<BoxCollider>());
			}
		}
		// The refill-all button appears only in a preview with at least one power below full, and
		// never in an event challenge.
		bool showFillUpButton = false;
		if (hasUnfilledPower && this.m_CombatData.isPreview)
		{
			showFillUpButton = true;
		}
		if (this.IsEventChallenge())
		{
			showFillUpButton = false;
		}
		if (showFillUpButton)
		{
			int fillUpCost = 0;
			// The refill cost comes from the role data and is shown as label text.
			// OnGodPowerFillUpButtonClick parses it back from that label.
			Project2App.instance.roleSystem.GetRoleData().CalPrice_GPFillInstantDone(ref fillUpCost);
			this.m_GodPowerFillUpButton.gameObject.SetActive(true);
			// Like the skill buttons, the handler is removed before being added again.
			this.m_GodPowerFillUpButton.OnClickUIItem -= new Action<tk2dUIItem>(this.OnGodPowerFillUpButtonClick);
			this.m_GodPowerFillUpButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnGodPowerFillUpButtonClick);
			this.m_GodPowerFillUPText.text = GameDataDB.StrID(5020);
			this.m_GodPowerFillUPCostText.text = fillUpCost.ToString();
			this.m_EatInputColliders.Add(this.m_GodPowerFillUpButton.GetComponent<BoxCollider>());
		}
		else
		{
			this.m_GodPowerFillUpButton.gameObject.SetActive(false);
		}
		// The template is hidden only after all clones are made, since each clone copies its
		// active state from it.
		this.m_GodPowerButtonRefObj.SetActive(false);
	}
	/// <summary>
	/// Handles a click on a god-power skill button and starts targeting the power. The button stays
	/// locked until SetGodPowerCasting or CancelGodPowerCast changes its state.
	/// </summary>
	private void OnGodPowerButtonClick(tk2dUIItem clickedUIItem)
	{
		if (clickedUIItem.gameObject.name == "OpenningBattleGodPowerButton")
		{
			return;
		}
		// A click during battle confirmation starts the combat before the cast begins.
		if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm)
		{
			Project2App.instance.combatManager.BeginCombat();
		}
		// The clicked item's parent is the cloned button, named like "GodPower3Button". The
		// character at index 8 is the slot digit, so that name gives 3 − 1 = 2. This only reads
		// single-digit slot numbers.
		int slot = Convert.ToInt32(clickedUIItem.transform.parent.name.Substring(8, 1)) - 1;
		S_GodPower god_Power_ByPos = Project2App.instance.combatManager.OffenseSideRoleData.GetGodPower_ByPos(slot, this.m_EventTemplete);
		// In an event challenge empty slots are skipped, so list position and slot number can
		// differ; the button is found by the clicked item instead.
		int buttonIndex = this.m_GodPowerButtons.FindIndex((UIItemGodPower b) => b.skillButton == clickedUIItem);
		// With no charges left, the power can only be bought, so a price above the player's
		// item-mall points shows a message box and stops the click.
		if (this.m_GodPowerButtons[buttonIndex].count <= 0 && Convert.ToInt32(this.m_GodPowerButtons[buttonIndex].priceText.text) > this.m_ItemMallPoint)
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(5026), GameDataDB.StrID(5025), ENUM_MessageBoxType.OK);
			return;
		}
		// The button is locked and highlighted while the player picks a target.
		this.m_GodPowerButtons[buttonIndex].skillButton.enabled = false;
		this.m_GodPowerButtons[buttonIndex].highlightMask.SetActive(true);
		this.m_GodPowerButtons[buttonIndex].messageObject.SetActive(true);
		this.ShowBattleMessage(GameDataDB.StrID(5008));
		// A slot without a stored entry is cast at level 1.
		if (god_Power_ByPos == null)
		{
			Project2App.instance.combatManager.StartCastGodPower(slot, 1, null);
		}
		else
		{
			Project2App.instance.combatManager.StartCastGodPower(slot, god_Power_ByPos.lv, null);
		}
	}
	/// <summary>
	/// Runs the cooldown for each god-power button that is disabled and has a casting time. A
	/// casting time of 0 marks a button as idle, so buttons that were only locked by a click are
	/// left alone.
	/// </summary>
	private void UpdateGodPowerProgressBar()
	{
		for (int i = 0; i < this.m_GodPowerButtons.Count; i++)
		{
			if (!this.m_GodPowerButtons[i].skillButton.enabled && this.m_GodPowerButtons[i].castingTime > 0f)
			{
				// The divisor, GODPOWER_CD, gives a one-second cooldown; the tactical buttons use 10.
				this.m_GodPowerButtons[i].colddownProgressBar.Value = (Time.time - this.m_GodPowerButtons[i].castingTime) / GameDefine.GODPOWER_CD;
				// When the cooldown is full, the casting time is cleared and the normal icon is
				// restored from the slot digit at index 8 of the button's name. Outside practice
				// an empty button offers the item-mall buy instead, except in an event challenge,
				// where it stays disabled.
				if (this.m_GodPowerButtons[i].colddownProgressBar.Value >= 1f)
				{
					this.m_GodPowerButtons[i].castingTime = 0f;
					if (this.m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
					{
						this.m_GodPowerButtons[i].skillButton.enabled = true;
						this.m_GodPowerButtons[i].skillIcon.SetSprite("Icon_PlayerSkill" + this.m_GodPowerButtons[i].itemObject.name.Substring(8, 1) + "_new");
						if (this.m_GodPowerButtons[i].count <= 0)
						{
							this.m_GodPowerButtons[i].itemMallButton.gameObject.SetActive(true);
							if (this.IsEventChallenge())
							{
								this.m_GodPowerButtons[i].itemMallButton.gameObject.SetActive(false);
								this.m_GodPowerButtons[i].skillButton.enabled = false;
							}
						}
					}
					else if (this.m_GodPowerButtons[i].count > 0)
					{
						this.m_GodPowerButtons[i].skillButton.enabled = true;
						this.m_GodPowerButtons[i].skillIcon.SetSprite("Icon_PlayerSkill" + this.m_GodPowerButtons[i].itemObject.name.Substring(8, 1) + "_new");
					}
					this.m_GodPowerButtons[i].colddownProgressBar.gameObject.SetActive(false);
				}
			}
		}
	}
	/// <summary>
	/// Applies a god-power cast that has gone through. It starts the cooldown clock, then either
	/// spends a charge or, outside practice mode, buys one with item-mall points. It then refreshes
	/// the counter, hides the click-time highlight and sets the disabled icon.
	/// </summary>
	public void SetGodPowerCasting(ENUM_GodPowerID godPowerID)
	{
		S_GodPower god_Power_ByPos = Project2App.instance.combatManager.OffenseSideRoleData.GetGodPower_ByPos((int)godPowerID, this.m_EventTemplete);
		S_GodPower_Tmp data = GameDataDB.GodPowerDB.GetData(((int)godPowerID + 1) * 10 + (god_Power_ByPos != null ? god_Power_ByPos.lv : 1));
		// In an event challenge empty slots get no button, so the slot's button is found by its
		// name rather than by list position.
		UIItemGodPower uIItemGodPower = this.m_GodPowerButtons.Find((UIItemGodPower b) => b.itemObject.name == "GodPower" + ((int)godPowerID + 1).ToString() + "Button");
		uIItemGodPower.castingTime = Time.time;
		// A power with charges spends one. The use is reported to the server unless this is a
		// replay, and the combat's total use count goes up by one.
		if (uIItemGodPower.count > 0)
		{
			if (!Project2App.instance.combatManager.IsReplayMode)
			{
				if (this.m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
				{
					JsonSlot_Combat.UseGodPower(ENUM_CombatSysType.ENUM_CombatSys_Pvp, (int)godPowerID, this.m_CombatData.mode, null);
				}
				else
				{
					JsonSlot_Combat.UseGodPower(this.m_CombatData.combatMode, (int)godPowerID, this.m_CombatData.mode, this.m_EventTemplete);
				}
			}
			uIItemGodPower.count--;
			Project2App.instance.combatManager.UsedGodPowerCount = Project2App.instance.combatManager.UsedGodPowerCount + 1;
		}
		else if (this.m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
		{
			// With no charges the power is bought. The points are taken off locally right away,
			// and the request is sent and the counter animated only outside replay.
			int price = Convert.ToInt32(uIItemGodPower.priceText.text);
			if (!Project2App.instance.combatManager.IsReplayMode)
			{
				JsonSlot_ItemMall.ItemMallBuy(GameDefine.ITEMMALL_INSTANTLY_GODPOWER_BUYONBATTLE, 1, (int)godPowerID, 0, 0, 0);
			}
			int itemMallPoint = this.m_ItemMallPoint;
			this.m_ItemMallPoint -= price;
			this.m_ItemMallPointUsed += Convert.ToInt32(uIItemGodPower.priceText.text);
			if (!Project2App.instance.combatManager.IsReplayMode)
			{
				this.UpdatePlayerItemMallPoint(itemMallPoint, this.m_ItemMallPoint);
			}
			uIItemGodPower.buyedCount++;
			// nextPurchase is the number of the next purchase; after 99 buys the 100th is refused
			// and the button locked, otherwise the price is recomputed for that purchase.
			int nextPurchase = uIItemGodPower.buyedCount + 1;
			// For example, after the 100th buy buyedCount is 100 and nextPurchase is 101, so the
			// button locks. After the 99th buy, the 100th purchase is priced.
			if (nextPurchase > 100)
			{
				uIItemGodPower.itemMallButton.gameObject.SetActive(false);
				uIItemGodPower.skillButton.enabled = false;
			}
			else
			{
				int nextPrice = 0;
				C_RoleDataEx.CalPrice_GPBuySingle(ref nextPrice, data, nextPurchase);
				uIItemGodPower.priceText.text = nextPrice.ToString();
			}
		}
		int maxCount = data.MaxHeap;
		// An event challenge shows the stored charge count as the maximum, matching
		// CreateGodPowerButton.
		if (this.IsEventChallenge())
		{
			maxCount = god_Power_ByPos.nowCount;
		}
		uIItemGodPower.timesText.text = uIItemGodPower.count.ToString() + "<sub>/</sub>" + maxCount.ToString();
		uIItemGodPower.messageObject.SetActive(false);
		this.HideBattleMessage();
		uIItemGodPower.colddownProgressBar.gameObject.SetActive(true);
		uIItemGodPower.highlightMask.SetActive(false);
		uIItemGodPower.skillIcon.SetSprite("Icon_PlayerSkill" + ((int)godPowerID + 1).ToString() + "_Disable_new");
		// The left and right effect objects are indexed by the power ID, not by list position.
		this.m_GodPowerUIEffectLeft[(int)godPowerID].SetActive(false);
		this.m_GodPowerUIEffectRight[(int)godPowerID].SetActive(false);
		this.CloseSimplePrompt();
	}
	/// <summary>
	/// The power ID is kept in m_CancelGodPowerID because an Invoke by name cannot pass arguments.
	/// A second cancel before the delay ends overwrites the first. A delay of exactly 0 runs the
	/// undo at once.
	/// </summary>
	public void CancelGodPowerCast(ENUM_GodPowerID godPowerID, float delay)
	{
		this.HideBattleMessage();
		this.m_CancelGodPowerID = godPowerID;
		if (delay == 0f)
		{
			this.DelayCancelGodPowerCast();
		}
		else
		{
			base.Invoke("DelayCancelGodPowerCast", delay);
		}
	}
	/// <summary>
	/// Undoes the click state of the pending power. The button is re-enabled and the combat
	/// manager's cast is ended only outside replay, but the effect objects are hidden and the
	/// pending ID reset to Null in every case.
	/// </summary>
	private void DelayCancelGodPowerCast()
	{
		if (!Project2App.instance.combatManager.IsReplayMode)
		{
			UIItemGodPower uIItemGodPower = this.m_GodPowerButtons.Find((UIItemGodPower b) => b.itemObject.name == "GodPower" + ((int)this.m_CancelGodPowerID + 1).ToString() + "Button");
			uIItemGodPower.skillButton.enabled = true;
			uIItemGodPower.highlightMask.SetActive(false);
			uIItemGodPower.messageObject.SetActive(false);
			Project2App.instance.combatManager.EndCastGodPower(-1);
		}
		this.m_GodPowerUIEffectLeft[(int)this.m_CancelGodPowerID].SetActive(false);
		this.m_GodPowerUIEffectRight[(int)this.m_CancelGodPowerID].SetActive(false);
		this.m_CancelGodPowerID = ENUM_GodPowerID.ENUM_GodPowerID_Null;
	}
	/// <summary>
	/// True when the pointer is over any god-power skill button.
	/// </summary>
	public bool IsMouseOnGodPowerButtons()
	{
		for (int i = 0; i < this.m_GodPowerButtons.Count; i++)
		{
			if (this.IsMouseOnButton(this.m_GodPowerButtons[i].skillButton))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// The cost is parsed from the label and kept in m_FillUpTotalCost. No points are taken here;
	/// OnServerConfirmGodPowerFillUp deducts them once the server confirms the purchase.
	/// </summary>
	private void OnGodPowerFillUpButtonClick(tk2dUIItem clickedUIItem)
	{
		this.m_FillUpTotalCost = Convert.ToInt32(this.m_GodPowerFillUPCostText.text);
		if (this.m_FillUpTotalCost > this.m_ItemMallPoint)
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(5025), GameDataDB.StrID(5026), ENUM_MessageBoxType.OK);
			return;
		}
		JsonSlot_ItemMall.ItemMallBuy(GameDefine.ITEMMALL_INSTANTLY_GODPOWER_FILL, 1, 0, Project2App.instance.roleSystem.GetRoleData().CalTotalGPCreateRemainTime(1), 0, 0);
	}
	/// <summary>
	/// Fills every listed button to its MaxHeap at the level stored in the role data, pairing list
	/// position i with slot i. The stored charge counts are updated to match, each buy button is
	/// hidden, and the refill cost saved at click time is taken from the points.
	/// </summary>
	public void OnServerConfirmGodPowerFillUp()
	{
		for (int i = 0; i < this.m_GodPowerButtons.Count; i++)
		{
			S_GodPower god_Power_ByPos = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(i, null);
			S_GodPower_Tmp data = GameDataDB.GodPowerDB.GetData(((i + 1) * 10 + (god_Power_ByPos != null ? god_Power_ByPos.lv : 1)));
			this.m_GodPowerButtons[i].count = data.MaxHeap;
			if (god_Power_ByPos != null)
			{
				god_Power_ByPos.nowCount = data.MaxHeap;
			}
			this.m_GodPowerButtons[i].timesText.text = this.m_GodPowerButtons[i].count.ToString() + "<sub>/</sub>" + data.MaxHeap.ToString();
			this.m_GodPowerButtons[i].itemMallButton.gameObject.SetActive(false);
		}
		int itemMallPoint = this.m_ItemMallPoint;
		this.m_ItemMallPoint -= this.m_FillUpTotalCost;
		this.UpdatePlayerItemMallPoint(itemMallPoint, this.m_ItemMallPoint);
		this.m_GodPowerFillUpButton.gameObject.SetActive(false);
	}
	/// <summary>
	/// Turns on every god-power skill button at once, including empty ones.
	/// </summary>
	private void EnableGodPowerButton()
	{
		for (int i = 0; i < this.m_GodPowerButtons.Count; i++)
		{
			this.m_GodPowerButtons[i].skillButton.enabled = true;
		}
	}
	/// <summary>
	/// Shows the buy button on every power whose charges are exactly zero.
	/// </summary>
	private void UpdateGodPowerButton()
	{
		for (int i = 0; i < this.m_GodPowerButtons.Count; i++)
		{
			if (this.m_GodPowerButtons[i].count == 0)
			{
				this.m_GodPowerButtons[i].itemMallButton.gameObject.SetActive(true);
			}
		}
	}
	/// <summary>
	/// Like a god-power click, a click during battle confirmation starts the combat first. The
	/// button is then locked and highlighted while the targeting tactic is cast.
	/// </summary>
	public void OnTargetingTacticalButtonClick(tk2dUIItem clickedUIItem)
	{
		if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm)
		{
			Project2App.instance.combatManager.BeginCombat();
		}
		this.m_TargetingTacticalButton.button.enabled = false;
		this.m_TargetingTacticalButton.highlightMask.SetActive(true);
		this.m_TargetingTacticalButton.messageObject.SetActive(true);
		this.ShowBattleMessage(GameDataDB.StrID(5006));
		Project2App.instance.combatManager.StartCastTargetingTactical();
	}
	/// <summary>
	/// Unlike the targeting tactic, this click does not start a combat that is still awaiting
	/// confirmation.
	/// </summary>
	private void OnAdvanceTacticalButtonClick(tk2dUIItem clickedUIItem)
	{
		this.m_AdvanceTacticalButton.button.enabled = false;
		this.m_AdvanceTacticalButton.highlightMask.SetActive(true);
		this.m_AdvanceTacticalButton.messageObject.SetActive(true);
		this.ShowBattleMessage(GameDataDB.StrID(5007));
		Project2App.instance.combatManager.StartCastAdvanceTactical();
	}
	/// <summary>
	/// Both checks use IsMouseOnButton on the tactical button itself.
	/// </summary>
	public bool IsMouseOnTargetingTacticalButton()
	{
		return this.IsMouseOnButton(this.m_TargetingTacticalButton.button);
	}
	public bool IsMouseOnAdvanceTacticalButton()
	{
		return this.IsMouseOnButton(this.m_AdvanceTacticalButton.button);
	}
	/// <summary>
	/// The message is hidden at once, and the button is unlocked after 0.1 seconds through Invoke
	/// by method name.
	/// </summary>
	public void CancelTargetingTacticalCast()
	{
		this.HideBattleMessage();
		base.Invoke("DelayCancelTargetingTacticalCast", 0.1f);
	}
	/// <summary>
	/// Reverses the click state and ends the tactical cast without applying it.
	/// </summary>
	public void DelayCancelTargetingTacticalCast()
	{
		this.m_TargetingTacticalButton.button.enabled = true;
		this.m_TargetingTacticalButton.highlightMask.SetActive(false);
		this.m_TargetingTacticalButton.messageObject.SetActive(false);
		Project2App.instance.combatManager.EndCastTactical(false);
	}
	public void CancelAdvanceTacticalCast()
	{
		this.HideBattleMessage();
		base.Invoke("DelayCancelAdvanceTacticalCast", 0.1f);
	}
	/// <summary>
	/// Same undo as the targeting tactic, for the advance button.
	/// </summary>
	public void DelayCancelAdvanceTacticalCast()
	{
		this.m_AdvanceTacticalButton.button.enabled = true;
		this.m_AdvanceTacticalButton.highlightMask.SetActive(false);
		this.m_AdvanceTacticalButton.messageObject.SetActive(false);
		Project2App.instance.combatManager.EndCastTactical(false);
	}
	/// <summary>
	/// Cooldown for the targeting tactic, using the same elapsed time over cooldown ratio as the
	/// god powers. When the bar is full, the button is unlocked and its icon is back at full alpha.
	/// </summary>
	private void UpdateTargetingTacticalProgressBar()
	{
		if (!this.m_TargetingTacticalButton.button.enabled && this.m_TargetingTacticalButton.castingTime > 0f)
		{
			this.m_TargetingTacticalButton.colddownProgressBar.Value = (Time.time - this.m_TargetingTacticalButton.castingTime) / GameDefine.COMBAT_TACTICAL_TARGETING_CD;
			if (this.m_TargetingTacticalButton.colddownProgressBar.Value >= 1f)
			{
				this.m_TargetingTacticalButton.castingTime = 0f;
				this.m_TargetingTacticalButton.button.enabled = true;
				this.m_TargetingTacticalButton.disableGraphic.SetActive(false);
				this.m_TargetingTacticalButton.buttonIcon.color = new Color(1f, 1f, 1f, 1f);
				this.m_TargetingTacticalButton.colddownProgressBar.gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Starts the cooldown clock and dims the icon to alpha 0.66 with the disable graphic shown
	/// until UpdateTargetingTacticalProgressBar finishes.
	/// </summary>
	public void SetTargetingTacticalCasting()
	{
		this.m_TargetingTacticalButton.castingTime = Time.time;
		this.m_TargetingTacticalButton.colddownProgressBar.gameObject.SetActive(true);
		this.m_TargetingTacticalButton.highlightMask.SetActive(false);
		this.m_TargetingTacticalButton.disableGraphic.SetActive(true);
		this.m_TargetingTacticalButton.buttonIcon.color = new Color(1f, 1f, 1f, 0.66f);
		this.m_TargetingTacticalButton.messageObject.SetActive(false);
		this.HideBattleMessage();
	}
	/// <summary>
	/// Same cooldown handling as the targeting tactic, with the advance tactic's own cooldown
	/// constant.
	/// </summary>
	private void UpdateAdvanceTacticalProgressBar()
	{
		if (!this.m_AdvanceTacticalButton.button.enabled && this.m_AdvanceTacticalButton.castingTime > 0f)
		{
			this.m_AdvanceTacticalButton.colddownProgressBar.Value = (Time.time - this.m_AdvanceTacticalButton.castingTime) / GameDefine.COMBAT_TACTICAL_ADVANCE_CD;
			if (this.m_AdvanceTacticalButton.colddownProgressBar.Value >= 1f)
			{
				this.m_AdvanceTacticalButton.castingTime = 0f;
				this.m_AdvanceTacticalButton.button.enabled = true;
				this.m_AdvanceTacticalButton.disableGraphic.SetActive(false);
				this.m_AdvanceTacticalButton.buttonIcon.color = new Color(1f, 1f, 1f, 1f);
				this.m_AdvanceTacticalButton.colddownProgressBar.gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Starts the advance tactic's cooldown and dims its icon as for the targeting tactic.
	/// </summary>
	public void SetAdvanceTacticalCasting()
	{
		this.m_AdvanceTacticalButton.castingTime = Time.time;
		this.m_AdvanceTacticalButton.colddownProgressBar.gameObject.SetActive(true);
		this.m_AdvanceTacticalButton.highlightMask.SetActive(false);
		this.m_AdvanceTacticalButton.disableGraphic.SetActive(true);
		this.m_AdvanceTacticalButton.buttonIcon.color = new Color(1f, 1f, 1f, 0.66f);
		this.m_AdvanceTacticalButton.messageObject.SetActive(false);
		this.HideBattleMessage();
	}
	/// <summary>
	/// Formats with group separators and no decimals; in an English culture, 12345 shows as
	/// "12,345".
	/// </summary>
	public void UpdatePlayerItemMallPoint(int value)
	{
		this.m_PlayerItemMallNumberText.text = string.Format("{0:N0}", value);
	}
	/// <summary>
	/// Tweens the shown points from the old to the new value over 0.6 seconds. The one-argument
	/// overload is called by name on each step. The icon pops to 1.2 scale over 0.3 seconds, then
	/// its completion handler settles it.
	/// </summary>
	public void UpdatePlayerItemMallPoint(int oldNumber, int newNumber)
	{
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			oldNumber,
			"to",
			newNumber,
			"time",
			0.6f,
			"onupdate",
			"UpdatePlayerItemMallPoint"
		}));
		iTween.ScaleTo(this.m_PlayerItemMallIcon.gameObject, iTween.Hash(new object[]
		{
			"x",
			1.2f,
			"y",
			1.2f,
			"time",
			0.3f,
			"easetype",
			iTween.EaseType.easeInElastic,
			"oncomplete",
			"OnPlayerItemMallPointIconScaleComplete",
			"oncompletetarget",
			base.gameObject
		}));
	}
	/// <summary>
	/// Settles the point icon at 0.9 scale, not 1.
	/// </summary>
	public void OnPlayerItemMallPointIconScaleComplete()
	{
		iTween.ScaleTo(this.m_PlayerItemMallIcon.gameObject, iTween.Hash(new object[]
		{
			"x",
			0.9f,
			"y",
			0.9f,
			"time",
			0.3f,
			"easetype",
			iTween.EaseType.easeOutElastic
		}));
	}
	/// <summary>
	/// The label keeps an "x" prefix, which ShowTreasureIconEffect strips off when it reads the
	/// count back.
	/// </summary>
	public void UpdateTreasureBoxNumber(int Value)
	{
		this.m_TreasureBoxNumberText.text = "x" + Value.ToString();
	}
	/// <summary>
	/// Same pattern as the point counter, with a 0.2-second count tween and icon pop.
	/// </summary>
	public void UpdateTreasureBoxNumber(int OldNumber, int NewNumber)
	{
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			OldNumber,
			"to",
			NewNumber,
			"time",
			0.2f,
			"onupdate",
			"UpdateTreasureBoxNumber"
		}));
		iTween.ScaleTo(this.m_TreasureBoxIcon.gameObject, iTween.Hash(new object[]
		{
			"x",
			1.2f,
			"y",
			1.2f,
			"time",
			0.2f,
			"easetype",
			iTween.EaseType.easeInElastic,
			"oncomplete",
			"OnTreasureBoxIconScaleComplete",
			"oncompletetarget",
			base.gameObject
		}));
	}
	public void OnTreasureBoxIconScaleComplete()
	{
		iTween.ScaleTo(this.m_TreasureBoxIcon.gameObject, iTween.Hash(new object[]
		{
			"x",
			0.9f,
			"y",
			0.9f,
			"time",
			0.2f,
			"easetype",
			iTween.EaseType.easeOutElastic
		}));
	}
	/// <summary>
	/// Spawns a treasure-box effect at a building and sends it to the HUD box icon. It does nothing
	/// if no building has that GUID.
	/// </summary>
	public void PlayTreasureBoxAnimation(int buildingGUID)
	{
		Building building = Project2App.instance.mapManager.FindBuilding(buildingGUID);
		if (building == null)
		{
			return;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Effect/TreasureBox") as GameObject) as GameObject;
		// The effect starts half the building's sprite height above its position, at z -102.
		Vector3 position = new Vector3(building.transform.position.x, building.transform.position.y + building.GetComponent<tk2dSpriteAnimator>().Sprite.GetBounds().size.y / 2f, -102f);
		// The integer Range overload excludes its maximum, so each offset is one of -5 to 4.
		position.x += UnityEngine.Random.Range(-5, 5);
		position.y += UnityEngine.Random.Range(-5, 5);
		gameObject.transform.position = position;
		// The animator flies to the treasure-box icon and reports back through
		// ShowTreasureIconEffect on the shared instance.
		gameObject.GetComponent<ResourceIconAnimator>().Init(this.m_TreasureBoxIcon.transform, 600f, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, new Action<bool, int>(GUIHUDFight.instance.ShowTreasureIconEffect), true);
		gameObject.SetActive(true);
	}
	/// <summary>
	/// Plays the pickup effect, destroyed after 3 seconds, and a sound, then adds one box. The
	/// count is read back from the label: "x7" gives 7 and tweens 7 to 8.
	/// </summary>
	public void ShowTreasureIconEffect(bool first, int oldValue)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Effect/UI_effect/Ui_GetTreasureBox") as GameObject) as GameObject;
		gameObject.transform.position = this.m_TreasureBoxIcon.transform.position;
		UnityEngine.Object.Destroy(gameObject, 3f);
		Project2App.PlaySoundEffectOneShotByGUID(20201);
		this.UpdateTreasureBoxNumber(Convert.ToInt32(this.m_TreasureBoxNumberText.text.Substring(1)), Convert.ToInt32(this.m_TreasureBoxNumberText.text.Substring(1)) + 1);
	}
	/// <summary>
	/// Tweens the opponent's gold over 1.5 seconds, passing each step to OnUpdateOpponentGoldNumber
	/// by name.
	/// </summary>
	public void UpdateOpponentGoldNumber(int OldNumber, int NewNumber)
	{
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			OldNumber,
			"to",
			NewNumber,
			"time",
			1.5f,
			"onupdate",
			"OnUpdateOpponentGoldNumber"
		}));
	}
	/// <summary>
	/// Does nothing when no combat data is set. The bar shows the value as a fraction of resGold:
	/// 2500 of 10000 is 0.25.
	/// </summary>
	public void OnUpdateOpponentGoldNumber(int Value)
	{
		if (this.m_CombatData == null)
		{
			return;
		}
		this.m_OpponentGoldNumberText.text = string.Format("{0:N0}", Value);
		this.m_OpponentGoldProgressBar.Value = (float)Value / this.m_CombatData.resGold;
	}
	/// <summary>
	/// Tweens the opponent's SP over 1.5 seconds, passing each step to OnUpdateOpponentSPNumber by
	/// name.
	/// </summary>
	public void UpdateOpponentSPNumber(int OldNumber, int NewNumber)
	{
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			OldNumber,
			"to",
			NewNumber,
			"time",
			1.5f,
			"onupdate",
			"OnUpdateOpponentSPNumber"
		}));
	}
}
