/*
 * Builds and runs the action menu for one selected building. Open reads the building's saved data
 * and unit template, fills the icon, level and name header, then clones and places a row of
 * buttons from left to right and centres the row. The row holds the info button, bunker guard
 * slots or business job slots, menu buttons for the building type, then upgrade, finish-now and
 * cancel. The slot and menu handlers read slot indexes and citizen GUIDs back out of the
 * GameObject names that Open gives the clones. Accepted citizen drops pass through GUIExchangeInfo
 * and end in assignCitizen or guardCitizen. Guard and job slot clones are destroyed only by Close,
 * so Reopen calls Close before Open.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Robot;

/// <summary>
/// The Singleton base provides the shared instance that the handlers use. On its first run, Open
/// copies its local position from Singleton&lt;GUIBuilding&gt;.m_Prefab.
/// </summary>
[Prefab("Prefabs/HUD/Menu/BuildingMenu")]
public class GUIBuilding : Singleton<GUIBuilding>
{
	/// <summary>
	/// This is the key of the open building in the role data's buildingData. Open sets it, and the
	/// handlers, Update and the slot helpers use it to find the current building record.
	/// </summary>
	public int m_UnitGUID { get; private set; }

	/// <summary>
	/// This is the template shown in the header. During an upgrade, Open stores the template one ID
	/// below the saved tmpID, while Update and the selection helpers look up the saved tmpID
	/// itself.
	/// </summary>
	public S_Unit_Tmp m_UnitTemplete { get; private set; }

	/// <summary>
	/// Open sets this to true when at least one bunker slot holds a citizen. With HoldDeployMode,
	/// it decides whether the deploy button appears. Start clears it, and so does each bunker
	/// build.
	/// </summary>
	public bool isHaveguard { get; private set; }

	/// <summary>
	/// The deploy button is never cloned, so its click handler is attached only here. Attaching it
	/// in Open would stack one more handler each time the menu opened. The three fixed button
	/// labels are also set once.
	/// </summary>
	private void Start()
	{
		this.m_DeployButton.OnClickUIItem += this.OnDeployButtonClick;
		this.m_DeployButtonText.text = GameDataDB.StrID(1014);
		this.m_FinishNowButtonText.text = GameDataDB.StrID(1016);
		this.m_UpgradeButtonText.text = GameDataDB.StrID(1023);
		this.isHaveguard = false;
	}

	/// <summary>
	/// Rebuilds the whole menu for the building with key `building`. Each visible button is placed
	/// in turn by adding half its width to buttonX, setting its x, then adding the other half. At
	/// the end the root is shifted by half the total span. The guard and job slot lists are not
	/// cleared here, so Open should follow a Close, as Reopen does.
	/// </summary>
	public void Open(int building)
	{
		this.m_Mask.SetActive(true);
		// The menu is parented under the HUD's lower-centre anchor only once, and m_IsFirstInit
		// stops this from repeating. After the parent change, the prefab's own local position is
		// applied again.
		if (!this.m_IsFirstInit)
		{
			base.SetParent(GUIHUD.instance.m_LowerCenterAnchor);
			if (Singleton<GUIBuilding>.m_Prefab != null)
			{
				base.transform.localPosition = Singleton<GUIBuilding>.m_Prefab.transform.localPosition;
			}
			this.m_IsFirstInit = true;
		}
		this.m_UnitGUID = building;
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID];
		// The code treats adjacent template IDs as adjacent levels of one unit; the upgrade check
		// below also uses GUID + 1. For example, a saved tmpID of 1005 in Upgrade state shows
		// template 1004 in the header, the level the building still has.
		if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			this.m_UnitTemplete = GameDataDB.UnitDB.GetData(buildingData.tmpID - 1);
		}
		else
		{
			this.m_UnitTemplete = GameDataDB.UnitDB.GetData(buildingData.tmpID);
		}
		// The map-side Building object. The upgrade, cancel and finish-now actions call it later,
		// and the PK manager is initialised with it.
		this.m_Building = Project2App.instance.mapManager.FindBuilding(this.m_UnitGUID);
		base.gameObject.SetActive(true);
		this.m_BuildingDescPanel.SetActive(true);
		// descWidth adds up the header from left to right. For example, an icon half-width of 20
		// puts the level text at 20 + 15 = 35. A level text width of 30 then puts the name at 35 +
		// 30 − 5 = 60. A name width of 100 gives a total of 160, and the container moves to x =
		// −80 so the header is centred.
		float descWidth = 0f;
		// Business buildings switch the icon on and pick the gold or soul sprite. Business types
		// other than Gold and SP keep whatever sprite the icon already had. Types outside every
		// group fall back to the function icon.
		if (C_RoleDataEx.IsBizBuildingUnit(this.m_UnitTemplete.Type))
		{
			this.m_BuildingTypeIcon.gameObject.SetActive(true);
			switch (this.m_UnitTemplete.Type)
			{
			case ENUM_UnitType.ENUM_UnitType_Gold:
				this.m_BuildingTypeIcon.SetSprite("Icon_BuildingType_Gold_new");
				break;
			case ENUM_UnitType.ENUM_UnitType_SP:
				this.m_BuildingTypeIcon.SetSprite("Icon_BuildingType_Soul_new");
				break;
			}
		}
		else if (C_RoleDataEx.IsDefBuildingUnit(this.m_UnitTemplete.Type))
		{
			this.m_BuildingTypeIcon.SetSprite("Icon_BuildingType_Defense_new");
		}
		else if (C_RoleDataEx.IsFunctionBuildingUnit(this.m_UnitTemplete.Type))
		{
			this.m_BuildingTypeIcon.SetSprite("Icon_BuildingType_Function_new");
		}
		else if (this.m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
		{
			this.m_BuildingTypeIcon.SetSprite("Icon_BuildingType_Decorative_new");
		}
		else
		{
			this.m_BuildingTypeIcon.SetSprite("Icon_BuildingType_Function_new");
		}
		descWidth += this.m_BuildingTypeIcon.GetBounds().extents.x + 15f;
		this.m_BuildingLVText.gameObject.transform.localPosition = new Vector3(descWidth, this.m_BuildingLVText.gameObject.transform.localPosition.y, this.m_BuildingLVText.gameObject.transform.localPosition.z);
		this.m_BuildingLVText.text = "<sub>Lv</sub>" + this.m_UnitTemplete.Level.ToString();
		// TextMeshPro rebuilds its mesh later by default. Forcing the rebuild here makes bounds on
		// the next line measure the new level string, not the previous one.
		this.m_BuildingLVText.ForceMeshUpdate();
		descWidth += this.m_BuildingLVText.bounds.size.x - 5f;
		this.m_BuildingNameText.gameObject.transform.localPosition = new Vector3(descWidth, this.m_BuildingNameText.gameObject.transform.localPosition.y, this.m_BuildingNameText.gameObject.transform.localPosition.z);
		this.m_BuildingNameText.text = this.m_UnitTemplete.Name_CH;
		descWidth += this.m_BuildingNameText.GetComponent<Renderer>().bounds.size.x;
		this.m_BuildingDescContainer.transform.localPosition = new Vector3(-descWidth / 2f, this.m_BuildingDescContainer.transform.localPosition.y, this.m_BuildingDescContainer.transform.localPosition.z);
		// buttonX is the right edge of the last placed button. It is measured from the info
		// button's centre, which sits at x = 0. buttonStartX stays 0, so the final centring uses
		// buttonX alone.
		float buttonX = 0f;
		float buttonStartX = 0f;
		// The four fixed buttons start hidden. Each one is shown again only by the branch below
		// that applies to the building's type and state.
		this.m_DeployButton.gameObject.SetActive(false);
		this.m_UpgradeButton.gameObject.SetActive(false);
		this.m_BuildUpgradeCancelButton.gameObject.SetActive(false);
		this.m_FinishNowButton.gameObject.SetActive(false);
		// Menu buttons and the info button from the previous opening are destroyed here. Guard and
		// job slot clones are destroyed in Close instead.
		foreach (tk2dUIItem button in this.m_OpenMenuButtons)
		{
			this.DeleteInstantiateObject(button);
		}
		this.m_OpenMenuButtons.Clear();
		this.DeleteInstantiateObject(this.m_InfoButton);
		// The info button is a fresh clone each time. It therefore carries exactly one click
		// handler, and its name ends with the building key.
		this.m_InfoButton = (UnityEngine.Object.Instantiate(this.m_InfoButtonRefObj) as tk2dUIItem);
		this.m_InfoButton.transform.parent = this.m_InfoButtonRefObj.transform.parent;
		this.m_InfoButton.name = "InfoButton" + this.m_UnitGUID;
		this.m_InfoButton.transform.localScale = this.m_InfoButtonRefObj.transform.localScale;
		this.m_InfoButton.gameObject.SetActive(true);
		this.m_InfoButton.OnClickUIItem += this.OnInfoButtonnClick;
		this.m_InfoButtonText = this.m_InfoButton.gameObject.transform.Find("ButtonGraphic/Text").GetComponent<TextMesh>();
		this.m_InfoButtonText.text = GameDataDB.StrID(1011);
		// Every button shown is added to GUIHUD's m_EatInputUIItems. DeleteInstantiateObject and
		// Close take the cloned ones back out.
		GUIHUD.instance.m_EatInputUIItems.Add(this.m_InfoButton);
		// The info button sits at x = 0, and buttonX then moves to its right edge, half its width.
		// For example, a half-width of 40 makes buttonX 40.
		this.m_InfoButton.gameObject.transform.localPosition = new Vector3(buttonX, this.m_InfoButtonRefObj.gameObject.transform.localPosition.y, this.m_InfoButtonRefObj.gameObject.transform.localPosition.z);
		Bounds bounds = this.m_InfoButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
		buttonX += bounds.extents.x;
		if (this.m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
		{
			// Disabled bunkers get no slot buttons and no deploy button.
			if (buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Disable)
			{
				// The reference object is switched on so that clones start active, and it is
				// switched off again after the loop. As a result, only the clones stay visible.
				this.m_GuardButtonRefObj.SetActive(true);
				this.isHaveguard = false;
				for (int i = 0; i < this.m_UnitTemplete.MaxCitizen; i++)
				{
					tk2dUIItem guardButton = UnityEngine.Object.Instantiate<GameObject>(this.m_GuardButtonRefObj).GetComponent<tk2dUIItem>();
					guardButton.transform.parent = this.m_GuardButtonRefObj.transform.parent;
					// The name is "GuardButton" plus the slot digit, with "_" and the citizen GUID
					// added below. FindGuardOnSlot, CheckGuardPos, the click, down and drag
					// handlers and SwitchGuardButton all read these names by fixed positions.
					guardButton.name = "GuardButton" + i.ToString();
					guardButton.transform.localScale = this.m_GuardButtonRefObj.transform.localScale;
					guardButton.enabled = true;
					bounds = guardButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
					// Each slot adds its half-width plus 5 units of spacing before it is placed.
					// For example, with buttonX at 40 and a half-width of 30, the slot centre is
					// at 75 and buttonX becomes 105.
					buttonX += bounds.extents.x + 5f;
					guardButton.transform.localPosition = new Vector3(buttonX, this.m_GuardButtonRefObj.transform.localPosition.y, this.m_GuardButtonRefObj.transform.localPosition.z);
					bounds = guardButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
					buttonX += bounds.extents.x;
					// A GUID of −1 marks an empty slot. The slot count comes from the template's
					// MaxCitizen, and the GUID array is indexed with the same i.
					int citizenGUID = buildingData.bunker.citizenGUID[i];
					if (citizenGUID != -1)
					{
						this.isHaveguard = true;
						S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID];
						// If the citizen record or its template is missing, Open returns at once.
						// The remaining slots, the later buttons and the final centring are then
						// not applied.
						if (citizenData == null)
						{
							return;
						}
						S_Citizen_Tmp citizenTemplate = GameDataDB.CitizenDB.GetData(Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID].tmpID);
						if (citizenTemplate == null)
						{
							return;
						}
						guardButton.transform.Find("ButtonGraphic/Portrait").gameObject.SetActive(true);
						// The portrait is grey when the slot's defPosIndex is −1 and white
						// otherwise. CheckGuardPos and resetPortraitColor apply the same rule
						// later.
						guardButton.transform.Find("ButtonGraphic/Portrait").GetComponent<tk2dSprite>().color = ((buildingData.bunker.defPosIndex[i] == -1) ? Color.gray : Color.white);
						guardButton.transform.Find("ButtonGraphic/Portrait").GetComponent<tk2dSprite>().SetSprite(citizenTemplate.ResID);
						guardButton.transform.Find("ButtonGraphic/StarIcon").gameObject.SetActive(true);
						// Sprite names are built from StarLV. For example, StarLV 3 gives
						// "Icon_Star3" for the star and "Frame1_Star3" for the frame.
						guardButton.transform.Find("ButtonGraphic/StarIcon").GetComponent<tk2dSprite>().SetSprite("Icon_Star" + citizenTemplate.StarLV);
						guardButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().SetSprite("Frame1_Star" + citizenTemplate.StarLV);
						guardButton.transform.Find("ButtonGraphic/LevelText").gameObject.SetActive(true);
						guardButton.transform.Find("ButtonGraphic/LevelText").GetComponent<TextMeshPro>().text = "<sub>Lv </sub>" + citizenData.normalLV.ToString();
						// A filled slot is named like "GuardButton1_57", slot 1 holding citizen
						// 57. Substring(13) then yields "57", because "GuardButton" has 11
						// characters, followed by one digit and an underscore.
						guardButton.name = guardButton.name + "_" + citizenGUID.ToString();
					}
					else
					{
						guardButton.transform.Find("ButtonGraphic/Portrait").gameObject.SetActive(false);
						guardButton.transform.Find("ButtonGraphic/StarIcon").gameObject.SetActive(false);
						guardButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().SetSprite("Frame1_new");
						guardButton.transform.Find("ButtonGraphic/LevelText").gameObject.SetActive(false);
						// An empty slot is named like "GuardButton1_", ending in the underscore.
						// OnGuardButtonDown tests the name length and SwitchGuardButton tests the
						// trailing character to tell empty slots from filled ones.
						guardButton.name = guardButton.name + "_";
					}
					guardButton.OnClickUIItem += this.OnGuardButtonClick;
					guardButton.OnDownUIItem += this.OnGuardButtonDown;
					guardButton.OnDragUIItem += this.OnGuardButtonDrag;
					guardButton.OnDropUIItem += this.OnGuardButtonDrop;
					GUIHUD.instance.m_EatInputUIItems.Add(guardButton.GetComponent<tk2dUIItem>());
					// The clone is kept in m_GuardButtons so Close can unregister and destroy it.
					// Its list index equals its slot index.
					this.m_GuardButtons.Add(guardButton.gameObject);
				}
				this.m_GuardButtonRefObj.SetActive(false);
				// An extra 10-unit gap separates the slot group from the next button, but only
				// when at least one slot was drawn.
				if (this.m_UnitTemplete.MaxCitizen > 0)
				{
					buttonX += 10f;
				}
				// Deploy is offered when a guard is present or the map is in hold-deploy mode.
				if ((this.isHaveguard || Project2App.instance.mapManager.HoldDeployMode) && buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Disable)
				{
					this.m_DeployButton.gameObject.SetActive(true);
					bounds = this.m_DeployButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
					buttonX += bounds.extents.x;
					this.m_DeployButton.transform.localPosition = new Vector3(buttonX, this.m_DeployButton.transform.localPosition.y, this.m_DeployButton.transform.localPosition.z);
					bounds = this.m_DeployButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
					buttonX += bounds.extents.x;
					GUIHUD.instance.m_EatInputUIItems.Add(this.m_DeployButton);
				}
			}
		}
		else if (C_RoleDataEx.IsBizBuildingUnit(this.m_UnitTemplete.Type))
		{
			// Business buildings get one job slot per MaxCitizen entry. They follow the same
			// activate, clone and deactivate pattern as the guard slots and use
			// business.citizenGUID as their source.
			if (buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Disable)
			{
				this.m_AssignJobButtonRefObj.SetActive(true);
				for (int j = 0; j < this.m_UnitTemplete.MaxCitizen; j++)
				{
					tk2dUIItem assignButton = UnityEngine.Object.Instantiate<GameObject>(this.m_AssignJobButtonRefObj).GetComponent<tk2dUIItem>();
					assignButton.transform.parent = this.m_AssignJobButtonRefObj.transform.parent;
					// The name is "AssignJobButton" plus the slot index, with no GUID suffix. The
					// job-slot handlers parse the index back with
					// Substring("AssignJobButton".Length).
					assignButton.name = "AssignJobButton" + j.ToString();
					assignButton.transform.localScale = this.m_AssignJobButtonRefObj.transform.localScale;
					bounds = assignButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
					buttonX += bounds.extents.x + 5f;
					assignButton.transform.localPosition = new Vector3(buttonX, this.m_AssignJobButtonRefObj.transform.localPosition.y, this.m_AssignJobButtonRefObj.transform.localPosition.z);
					bounds = assignButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
					buttonX += bounds.extents.x;
					int citizenGUID = buildingData.business.citizenGUID[j];
					if (citizenGUID != -1)
					{
						S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID];
						if (citizenData == null)
						{
							return;
						}
						S_Citizen_Tmp citizenTemplate = GameDataDB.CitizenDB.GetData(Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID].tmpID);
						if (citizenTemplate == null)
						{
							return;
						}
						assignButton.transform.Find("ButtonGraphic/Portrait").gameObject.SetActive(true);
						assignButton.transform.Find("ButtonGraphic/Portrait").GetComponent<tk2dSprite>().SetSprite(citizenTemplate.ResID);
						assignButton.transform.Find("ButtonGraphic/StarIcon").gameObject.SetActive(true);
						assignButton.transform.Find("ButtonGraphic/StarIcon").GetComponent<tk2dSprite>().SetSprite("Icon_Star" + citizenTemplate.StarLV);
						assignButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().SetSprite("Frame1_Star" + citizenTemplate.StarLV);
						assignButton.transform.Find("ButtonGraphic/LevelText").gameObject.SetActive(true);
						assignButton.transform.Find("ButtonGraphic/LevelText").GetComponent<TextMeshPro>().text = "<sub>Lv </sub>" + citizenData.normalLV.ToString();
					}
					else
					{
						assignButton.transform.Find("ButtonGraphic/Portrait").gameObject.SetActive(false);
						assignButton.transform.Find("ButtonGraphic/StarIcon").gameObject.SetActive(false);
						assignButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().SetSprite("Frame1_new");
						assignButton.transform.Find("ButtonGraphic/LevelText").gameObject.SetActive(false);
					}
					assignButton.OnClickUIItem += this.OnAssignButtonClick;
					assignButton.OnDragUIItem += this.OnAssignButtonDrag;
					assignButton.OnDropUIItem += this.OnAssignButtonDrop;
					GUIHUD.instance.m_EatInputUIItems.Add(assignButton.GetComponent<tk2dUIItem>());
					// The list index equals the slot index, which the selection helpers and
					// UpdateAssignJobButton rely on.
					this.m_AssignJobButtons.Add(assignButton.gameObject);
				}
				if (this.m_UnitTemplete.MaxCitizen > 0)
				{
					buttonX += 10f;
				}
				this.m_AssignJobButtonRefObj.SetActive(false);
			}
		}
		else if ((C_RoleDataEx.IsFunctionBuildingUnit(this.m_UnitTemplete.Type) || this.m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle) && buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Disable)
		{
			// Function buildings and the castle that are not Disabled get menu buttons for their
			// type. Barrack, Temple and Colosseum each get two buttons, and the others get one. A
			// null result from CreateOpenMenuButton is skipped.
			tk2dUIItem menuButton = null;
			switch (this.m_UnitTemplete.Type)
			{
			case ENUM_UnitType.ENUM_UnitType_Castle:
				menuButton = this.CreateOpenMenuButton(this.m_OpenCitizenIntensifyButtonRefObj, this.m_UnitGUID);
				if (menuButton != null)
				{
					this.m_OpenMenuButtons.Add(menuButton);
				}
				break;
			case ENUM_UnitType.ENUM_UnitType_SummonTower:
				menuButton = this.CreateOpenMenuButton(this.m_OpenMenuButtonRefObj, this.m_UnitGUID);
				if (menuButton != null)
				{
					this.m_OpenMenuButtons.Add(menuButton);
				}
				break;
			case ENUM_UnitType.ENUM_UnitType_Temple:
				menuButton = this.CreateOpenMenuButton(this.m_OpenGodPowerCreateButtonRefObj, this.m_UnitGUID);
				if (menuButton != null)
				{
					this.m_OpenMenuButtons.Add(menuButton);
				}
				menuButton = this.CreateOpenMenuButton(this.m_OpenGodPowerUpgradeButtonRefObj, this.m_UnitGUID);
				if (menuButton != null)
				{
					this.m_OpenMenuButtons.Add(menuButton);
				}
				break;
			case ENUM_UnitType.ENUM_UnitType_Barrack:
				menuButton = this.CreateOpenMenuButton(this.m_OpenMenuButtonRefObj, this.m_UnitGUID);
				if (menuButton != null)
				{
					this.m_OpenMenuButtons.Add(menuButton);
				}
				menuButton = this.CreateOpenMenuButton(this.m_PractiseButtonRefObj, this.m_UnitGUID);
				if (menuButton != null)
				{
					this.m_OpenMenuButtons.Add(menuButton);
				}
				break;
			case ENUM_UnitType.ENUM_UnitType_Guild:
				menuButton = this.CreateOpenMenuButton(this.m_OpenMenuButtonRefObj, this.m_UnitGUID);
				if (menuButton != null)
				{
					this.m_OpenMenuButtons.Add(menuButton);
				}
				break;
			case ENUM_UnitType.ENUM_UnitType_Colosseum:
				menuButton = this.CreateOpenMenuButton(this.m_PKDefenseButtonRefObj, this.m_UnitGUID);
				if (menuButton != null)
				{
					this.m_OpenMenuButtons.Add(menuButton);
				}
				menuButton = this.CreateOpenMenuButton(this.m_PKFightButtonRefObj, this.m_UnitGUID);
				if (menuButton != null)
				{
					this.m_OpenMenuButtons.Add(menuButton);
				}
				break;
			}
			// The positions CreateOpenMenuButton gave are replaced here. Each menu button is
			// placed after the previous one with no extra spacing and is registered for input.
			foreach (tk2dUIItem openMenuButton in this.m_OpenMenuButtons)
			{
				GUIHUD.instance.m_EatInputUIItems.Add(openMenuButton);
				bounds = openMenuButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
				buttonX += bounds.extents.x;
				openMenuButton.gameObject.transform.localPosition = new Vector3(buttonX, openMenuButton.gameObject.transform.localPosition.y, openMenuButton.gameObject.transform.localPosition.z);
				bounds = openMenuButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
				buttonX += bounds.extents.x;
			}
		}
		// Upgrade is offered only below MaxLevel and when the building is neither Disabled nor
		// already upgrading. Without a template for GUID + 1, only a warning is logged and no
		// upgrade button appears.
		if (this.m_UnitTemplete.Level < this.m_UnitTemplete.MaxLevel && buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Disable && buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			S_Unit_Tmp nextLevelTemplate = GameDataDB.UnitDB.GetData(this.m_UnitTemplete.GUID + 1);
			if (nextLevelTemplate == null)
			{
				Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + buildingData.tmpID.ToString());
			}
			else
			{
				this.m_UpgradeButton.gameObject.SetActive(true);
				this.m_UpgradeButtonLackLevelText.gameObject.SetActive(false);
				// The building with key 0 is compared by the next level's BuildLimit against the
				// role's gameLv. Every other building is compared by EnableLv against the castle
				// level.
				if (this.m_UnitGUID == 0)
				{
					if (nextLevelTemplate.BuildLimit > Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv)
					{
						this.m_UpgradeButtonIcon.gameObject.SetActive(false);
						this.m_UpgradePriceText.gameObject.SetActive(false);
						this.m_UpgradeButtonLackLevelText.gameObject.SetActive(true);
						this.m_UpgradeButtonLackLevelText.text = string.Format(GameDataDB.StrID(1029), nextLevelTemplate.BuildLimit);
						this.m_UpgradeButtonLackLevelText.GetComponent<MitShadowText>().UpdateFont();
					}
				}
				else if (nextLevelTemplate.EnableLv > Project2App.instance.roleSystem.GetRoleData().GetCastleLv())
				{
					this.m_UpgradeButtonIcon.gameObject.SetActive(false);
					this.m_UpgradePriceText.gameObject.SetActive(false);
					this.m_UpgradeButtonLackLevelText.gameObject.SetActive(true);
					// The message is StrID(1025), then the required level, then StrID(1026). For
					// example, an EnableLv of 5 puts "5" between the two table strings.
					this.m_UpgradeButtonLackLevelText.text = GameDataDB.StrID(1025) + nextLevelTemplate.EnableLv + GameDataDB.StrID(1026);
					this.m_UpgradeButtonLackLevelText.GetComponent<MitShadowText>().UpdateFont();
				}
				// The menu and the upgrade button were made active above. activeInHierarchy here
				// is therefore true only if a level requirement turned the lack-level text on, and
				// the price is shown only when it is false.
				if (!this.m_UpgradeButtonLackLevelText.gameObject.activeInHierarchy)
				{
					this.m_UpgradeButtonIcon.gameObject.SetActive(true);
					this.m_UpgradePriceText.gameObject.SetActive(true);
					// The custom format groups thousands with at least two digits. For example, a
					// Cost of 12500 is shown as "12,500" in a culture that uses commas.
					this.m_UpgradePriceText.text = string.Format("{0:0,0}", nextLevelTemplate.Cost);
					// The price turns red when gold is below the cost. The vertex gradient is off
					// while red and back on for white.
					if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < nextLevelTemplate.Cost)
					{
						this.m_UpgradePriceText.enableVertexGradient = false;
						this.m_UpgradePriceText.color = new Color(1f, 0f, 0f);
					}
					else
					{
						this.m_UpgradePriceText.enableVertexGradient = true;
						this.m_UpgradePriceText.color = new Color(1f, 1f, 1f);
					}
				}
				bounds = this.m_UpgradeButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
				buttonX += bounds.extents.x;
				this.m_UpgradeButton.gameObject.transform.localPosition = new Vector3(buttonX, this.m_UpgradeButton.gameObject.transform.localPosition.y, this.m_UpgradeButton.gameObject.transform.localPosition.z);
				bounds = this.m_UpgradeButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
				buttonX += bounds.extents.x;
				// The upgrade, finish-now and cancel buttons persist across openings. Removing the
				// handler before adding it keeps exactly one subscription however often Open runs.
				this.m_UpgradeButton.OnClickUIItem -= this.OnUpgradeButtonClick;
				this.m_UpgradeButton.OnClickUIItem += this.OnUpgradeButtonClick;
				GUIHUD.instance.m_EatInputUIItems.Add(this.m_UpgradeButton);
			}
		}
		// Finish-now and cancel appear only while building or upgrading, with finish-now placed
		// first. Update keeps the finish-now price text current from then on.
		if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build || buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			this.m_FinishNowButton.gameObject.SetActive(true);
			bounds = this.m_FinishNowButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
			buttonX += bounds.extents.x;
			this.m_FinishNowButton.gameObject.transform.localPosition = new Vector3(buttonX, this.m_FinishNowButton.gameObject.transform.localPosition.y, this.m_FinishNowButton.gameObject.transform.localPosition.z);
			bounds = this.m_FinishNowButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
			buttonX += bounds.extents.x;
			this.m_FinishNowButton.OnClickUIItem -= this.OnFinishNowButtonClick;
			this.m_FinishNowButton.OnClickUIItem += this.OnFinishNowButtonClick;
			GUIHUD.instance.m_EatInputUIItems.Add(this.m_FinishNowButton);
		}
		if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build || buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			this.m_BuildUpgradeCancelButton.gameObject.SetActive(true);
			bounds = this.m_BuildUpgradeCancelButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
			buttonX += bounds.extents.x;
			this.m_BuildUpgradeCancelButton.gameObject.transform.localPosition = new Vector3(buttonX, this.m_BuildUpgradeCancelButton.gameObject.transform.localPosition.y, this.m_BuildUpgradeCancelButton.gameObject.transform.localPosition.z);
			bounds = this.m_BuildUpgradeCancelButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
			buttonX += bounds.extents.x;
			this.m_BuildUpgradeCancelButton.OnClickUIItem -= this.OnBuildUpgradeCancelButtonClick;
			this.m_BuildUpgradeCancelButton.OnClickUIItem += this.OnBuildUpgradeCancelButtonClick;
			GUIHUD.instance.m_EatInputUIItems.Add(this.m_BuildUpgradeCancelButton);
		}
		// The info button's half-width is taken back off, so the span runs from its centre to the
		// last button's right edge. For example, a buttonX of 280 with an info half-width of 40
		// gives 240, and the root moves to x = −120.
		bounds = this.m_InfoButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().GetBounds();
		buttonX -= bounds.extents.x;
		base.gameObject.transform.localPosition = new Vector3(-((buttonX - buttonStartX) / 2f), base.gameObject.transform.localPosition.y, base.gameObject.transform.localPosition.z);
		// The description panel gets the opposite offset, so the header stays at the anchor's
		// centre while the row shifts.
		this.m_BuildingDescPanel.transform.localPosition = new Vector3(-base.gameObject.transform.localPosition.x, this.m_BuildingDescPanel.transform.localPosition.y, this.m_BuildingDescPanel.transform.localPosition.z);
		this.ShowInfoReferencePos.gameObject.SetActive(false);
		this.SetOpenMenuButtonData();
	}

	/// <summary>
	/// Clones a menu button from a reference object. It names the clone after the reference plus
	/// the building key, so OnOpenMenuButtonClick can tell which reference was pressed with
	/// IndexOf. It also sets the label for the type and reference.
	/// </summary>
	private tk2dUIItem CreateOpenMenuButton(tk2dUIItem buttonRefObj, int unitGUID)
	{
		// If no template is found for the building key, nothing is created. Open then leaves that
		// button out of the row.
		S_Unit_Tmp unitTemplate = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(unitGUID);
		if (unitTemplate == null)
		{
			return null;
		}
		tk2dUIItem button = UnityEngine.Object.Instantiate(buttonRefObj) as tk2dUIItem;
		button.transform.parent = buttonRefObj.transform.parent;
		// For example, a reference named "X" and building key 12 give "X12". OnOpenMenuButtonClick
		// finds "X" inside this name.
		button.name = buttonRefObj.name + unitGUID;
		button.transform.localScale = buttonRefObj.transform.localScale;
		// The x comes from the clone's own reference, but y and z come from
		// m_OpenMenuButtonRefObj, so all menu buttons share one row height. Open's layout loop
		// replaces the x.
		button.gameObject.transform.localPosition = new Vector3(buttonRefObj.transform.localPosition.x, this.m_OpenMenuButtonRefObj.gameObject.transform.localPosition.y, this.m_OpenMenuButtonRefObj.gameObject.transform.localPosition.z);
		button.gameObject.SetActive(true);
		button.OnClickUIItem += this.OnOpenMenuButtonClick;
		TextMesh buttonText = button.gameObject.transform.Find("ButtonGraphic/Text").GetComponent<TextMesh>();
		// StrID(1015) is the default label. The switch replaces it only for the castle and for the
		// specific references of the temple, barrack and colosseum.
		buttonText.text = GameDataDB.StrID(1015);
		switch (unitTemplate.Type)
		{
		case ENUM_UnitType.ENUM_UnitType_Castle:
			buttonText.text = GameDataDB.StrID(3601);
			break;
		case ENUM_UnitType.ENUM_UnitType_Temple:
			if (buttonRefObj == this.m_OpenGodPowerCreateButtonRefObj)
			{
				buttonText.text = GameDataDB.StrID(3303);
			}
			else if (buttonRefObj == this.m_OpenGodPowerUpgradeButtonRefObj)
			{
				buttonText.text = GameDataDB.StrID(3302);
			}
			break;
		case ENUM_UnitType.ENUM_UnitType_Barrack:
			if (buttonRefObj == this.m_PractiseButtonRefObj)
			{
				buttonText.text = GameDataDB.StrID(1028);
			}
			break;
		case ENUM_UnitType.ENUM_UnitType_Colosseum:
			if (buttonRefObj == this.m_PKDefenseButtonRefObj)
			{
				buttonText.text = GameDataDB.StrID(3701);
			}
			else if (buttonRefObj == this.m_PKFightButtonRefObj)
			{
				buttonText.text = GameDataDB.StrID(3702);
			}
			break;
		}
		return button;
	}

	/// <summary>
	/// Rebuilds the menu from current data for the same building. Close runs first so the old slot
	/// clones are destroyed before Open creates new ones.
	/// </summary>
	public void Reopen()
	{
		int building = this.m_UnitGUID;
		this.Close();
		this.Open(building);
	}

	public void SetOpenMenuButtonData()
	{
	}

	/// <summary>
	/// UnityEngine.Object's bool conversion is false for null and for destroyed objects, so
	/// repeated calls do nothing. The item leaves the HUD input list before its GameObject is
	/// destroyed.
	/// </summary>
	public void DeleteInstantiateObject(tk2dUIItem UIItem)
	{
		if (UIItem)
		{
			if (GUIHUD.instance.m_EatInputUIItems.Contains(UIItem))
			{
				GUIHUD.instance.m_EatInputUIItems.Remove(UIItem);
			}
			UnityEngine.Object.Destroy(UIItem.gameObject);
			UIItem = null;
		}
	}

	/// <summary>
	/// Undoes what Open built. It removes the slot clones, menu buttons and info button from the
	/// HUD input list and destroys them. It also takes the deploy button and, if GUIShowInfo
	/// exists, its button out of the list, then hides the mask and the menu.
	/// </summary>
	public override void Close()
	{
		this.m_Mask.SetActive(false);
		foreach (GameObject assignJobButton in this.m_AssignJobButtons)
		{
			GUIHUD.instance.m_EatInputUIItems.Remove(assignJobButton.GetComponent<tk2dUIItem>());
			UnityEngine.Object.Destroy(assignJobButton);
		}
		this.m_AssignJobButtons.Clear();
		foreach (GameObject guardButton in this.m_GuardButtons)
		{
			GUIHUD.instance.m_EatInputUIItems.Remove(guardButton.GetComponent<tk2dUIItem>());
			UnityEngine.Object.Destroy(guardButton);
		}
		this.m_GuardButtons.Clear();
		GUIHUD.instance.m_EatInputUIItems.Remove(this.m_DeployButton);
		foreach (tk2dUIItem button in this.m_OpenMenuButtons)
		{
			this.DeleteInstantiateObject(button);
		}
		this.m_OpenMenuButtons.Clear();
		this.DeleteInstantiateObject(this.m_InfoButton);
		if (Singleton<GUIShowInfo>.instance != null)
		{
			GUIHUD.instance.m_EatInputUIItems.Remove(Singleton<GUIShowInfo>.instance.m_ButtonShowInfo);
		}
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs every frame while the menu is active. Nothing happens if the building key is gone from
	/// the role data or its template is missing. During Build or Upgrade it refreshes the
	/// finish-now price.
	/// </summary>
	private void Update()
	{
		if (!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(this.m_UnitGUID))
		{
			return;
		}
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID];
		S_Unit_Tmp unitTemplate = GameDataDB.UnitDB.GetData(buildingData.tmpID);
		if (unitTemplate == null)
		{
			Debug.LogWarning("BuildingTemplete == null, BuildingTemplete GUID: " + buildingData.tmpID.ToString());
			return;
		}
		if (C_RoleDataEx.IsBizBuildingUnit(unitTemplate.Type) && buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
		{
			this.UpdateProeuceSellBar_LeftTime();
		}
		if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build || buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			this.UpdateFinishNowButton();
		}
	}

	/// <summary>
	/// Works on m_Building from the last Open and stops at the first failed check. Upgrade is
	/// called only when both CanUpgradeNotCheckResources(true) and CanFunctionBuildingUpgrade(true)
	/// pass.
	/// </summary>
	public bool BuildingUpgrade(int UnitGUID)
	{
		if (!this.m_Building.CanUpgradeNotCheckResources(true))
		{
			return false;
		}
		if (!this.m_Building.CanFunctionBuildingUpgrade(true))
		{
			return false;
		}
		this.m_Building.Upgrade();
		return true;
	}

	/// <summary>
	/// Cancels construction on the Building from the last Open. OnBuildCancelOKClick calls it after
	/// confirming the state.
	/// </summary>
	public void BuildingBuildCancel()
	{
		this.m_Building.BuildCancel();
	}

	/// <summary>
	/// Cancels an upgrade on the Building from the last Open. OnUpgradeCancelOKClick calls it after
	/// confirming the state.
	/// </summary>
	public void BuildingUpgradeCancel()
	{
		this.m_Building.UpgradeCancel();
	}

	/// <summary>
	/// Returns true only when the key exists in buildingData and its entry is not null.
	/// </summary>
	public static bool CheckCanEdit(int UnitGUID, bool bShowMessage)
	{
		return Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(UnitGUID) && Project2App.instance.roleSystem.GetRoleData().buildingData[UnitGUID] != null;
	}

	/// <summary>
	/// Moves the selection frame to the slot that holds citizenGUID, for business or bunker
	/// buildings. The method exits early for negative GUIDs, unknown citizens, a missing building
	/// or a missing template.
	/// </summary>
	public void SetSelectFrameOnAssignJobOrGuardButton(int citizenGUID)
	{
		if (citizenGUID < 0)
		{
			return;
		}
		if (!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(citizenGUID))
		{
			return;
		}
		if (!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(this.m_UnitGUID))
		{
			return;
		}
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID];
		S_Unit_Tmp unitTemplate = GameDataDB.UnitDB.GetData(buildingData.tmpID);
		if (unitTemplate == null)
		{
			Debug.LogWarning("BuildingTemplete == null, BuildingTemplete GUID: " + buildingData.tmpID.ToString());
			return;
		}
		if (buildingData != null)
		{
			if (C_RoleDataEx.IsBizBuildingUnit(unitTemplate.Type))
			{
				for (int i = 0; i < this.m_AssignJobButtons.Count; i++)
				{
					this.m_AssignJobButtons[i].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
				}
				// The citizen's slot is found in the building's GUID array. Only indexes 0 to 3
				// are accepted. If the citizen is not in any slot, the frame returns to
				// currentSelectIndex. For example, a citizen in slot 2 moves the frame and
				// currentSelectIndex to 2.
				int slotIndex = Array.IndexOf<int>(buildingData.business.citizenGUID, citizenGUID);
				if (slotIndex < 0 || slotIndex > 3)
				{
					this.m_AssignJobButtons[this.currentSelectIndex].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(true);
					return;
				}
				if (slotIndex > this.m_AssignJobButtons.Count)
				{
					return;
				}
				this.currentSelectIndex = slotIndex;
				this.m_AssignJobButtons[this.currentSelectIndex].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(true);
				return;
			}
			else if (unitTemplate.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
			{
				for (int j = 0; j < this.m_GuardButtons.Count; j++)
				{
					this.m_GuardButtons[j].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
				}
				// The bunker path works the same way with bunker.citizenGUID and m_GuardButtons.
				int slotIndex = Array.IndexOf<int>(buildingData.bunker.citizenGUID, citizenGUID);
				if (slotIndex < 0 || slotIndex > 3)
				{
					this.m_GuardButtons[this.currentSelectIndex].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(true);
					return;
				}
				if (slotIndex > this.m_GuardButtons.Count)
				{
					return;
				}
				this.currentSelectIndex = slotIndex;
				this.m_GuardButtons[this.currentSelectIndex].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(true);
				return;
			}
		}
	}

	/// <summary>
	/// Hides every selection frame in the current building's slot list, then shows the one at
	/// currentSelectIndex again.
	/// </summary>
	public void resetSelectContent()
	{
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID];
		S_Unit_Tmp unitTemplate = GameDataDB.UnitDB.GetData(buildingData.tmpID);
		if (unitTemplate == null)
		{
			Debug.LogWarning("BuildingTemplete == null, BuildingTemplete GUID: " + buildingData.tmpID.ToString());
			return;
		}
		if (buildingData != null)
		{
			if (C_RoleDataEx.IsBizBuildingUnit(unitTemplate.Type))
			{
				for (int i = 0; i < this.m_AssignJobButtons.Count; i++)
				{
					this.m_AssignJobButtons[i].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
				}
				this.m_AssignJobButtons[this.currentSelectIndex].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(true);
				return;
			}
			if (unitTemplate.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
			{
				for (int j = 0; j < this.m_GuardButtons.Count; j++)
				{
					this.m_GuardButtons[j].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
				}
				this.m_GuardButtons[this.currentSelectIndex].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(true);
				return;
			}
		}
	}

	/// <summary>
	/// Recolours every guard portrait from the current defPosIndex array: grey for −1, white
	/// otherwise.
	/// </summary>
	public void resetPortraitColor()
	{
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID];
		S_Unit_Tmp unitTemplate = GameDataDB.UnitDB.GetData(buildingData.tmpID);
		if (unitTemplate == null)
		{
			Debug.LogWarning("BuildingTemplete == null, BuildingTemplete GUID: " + buildingData.tmpID.ToString());
			return;
		}
		if (buildingData != null)
		{
			if (unitTemplate.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
			{
				for (int i = 0; i < this.m_GuardButtons.Count; i++)
				{
					this.m_GuardButtons[i].transform.Find("ButtonGraphic/Portrait").GetComponent<tk2dSprite>().color = ((buildingData.bunker.defPosIndex[i] == -1) ? Color.gray : Color.white);
				}
			}
		}
	}

	/// <summary>
	/// Hides the selection frames on both slot lists. An empty list does nothing.
	/// </summary>
	public void CloseSelectFrameOnAssignJobOrGuardButton()
	{
		for (int i = 0; i < this.m_AssignJobButtons.Count; i++)
		{
			this.m_AssignJobButtons[i].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
		}
		for (int j = 0; j < this.m_GuardButtons.Count; j++)
		{
			this.m_GuardButtons[j].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// For a business building, switches each job slot between its empty icon and the occupant's
	/// citizen sprite, going by business.citizenGUID, for MaxCitizen slots.
	/// </summary>
	public void UpdateAssignJobButton()
	{
		if (!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(this.m_UnitGUID))
		{
			return;
		}
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID];
		S_Unit_Tmp unitTemplate = GameDataDB.UnitDB.GetData(buildingData.tmpID);
		if (unitTemplate == null)
		{
			Debug.LogWarning("BuildingTemplete == null, BuildingTemplete GUID: " + buildingData.tmpID.ToString());
			return;
		}
		if (buildingData != null && C_RoleDataEx.IsBizBuildingUnit(unitTemplate.Type))
		{
			for (int i = 0; i < unitTemplate.MaxCitizen; i++)
			{
				int citizenGUID = buildingData.business.citizenGUID[i];
				if (citizenGUID != -1)
				{
					this.m_AssignJobButtons[i].transform.Find("ButtonGraphic/IconGraphic").gameObject.SetActive(false);
					this.m_AssignJobButtons[i].transform.Find("ButtonGraphic/CitizenGraphic").gameObject.SetActive(true);
					string resID = GameDataDB.CitizenDB.GetData(Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID].tmpID).ResID;
					this.m_AssignJobButtons[i].transform.Find("ButtonGraphic/CitizenGraphic").GetComponent<tk2dSprite>().SetSprite(resID);
				}
				else
				{
					this.m_AssignJobButtons[i].transform.Find("ButtonGraphic/IconGraphic").gameObject.SetActive(true);
					this.m_AssignJobButtons[i].transform.Find("ButtonGraphic/CitizenGraphic").gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Shows only the two largest non-zero units. For example, 1 day 3 hours 20 minutes gives "1D
	/// 3H", 5 minutes 7 seconds gives "5M 7S", and 45 seconds gives "45S". A zero or negative span
	/// fails every test and returns an empty string.
	/// </summary>
	public static string TimeString(TimeSpan timeSpan)
	{
		string result = "";
		if (timeSpan.Days > 0)
		{
			result = timeSpan.Days.ToString() + "D " + timeSpan.Hours.ToString() + "H";
		}
		else if (timeSpan.Hours > 0)
		{
			result = timeSpan.Hours.ToString() + "H " + timeSpan.Minutes.ToString() + "M";
		}
		else if (timeSpan.Minutes > 0)
		{
			result = timeSpan.Minutes.ToString() + "M " + timeSpan.Seconds.ToString() + "S";
		}
		else if (timeSpan.Seconds > 0)
		{
			result = timeSpan.Seconds.ToString() + "S";
		}
		return result;
	}

	public void UpdateProeuceSellBar_TotalTime()
	{
		_ = base.gameObject.activeInHierarchy;
	}

	public void UpdateProeuceSellBar_LeftTime()
	{
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		if (!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(this.m_UnitGUID))
		{
			return;
		}
		_ = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID];
		_ = DateTime.UtcNow + Project2App.instance.CorrectionTime;
	}

	/// <summary>
	/// Returns the slot whose button name carries guid after position 13, or −1. For example,
	/// "GuardButton2_57" matches guid 57 and returns 2. Empty slots end in "_", so their suffix is
	/// an empty string that no number's ToString equals.
	/// </summary>
	public int FindGuardOnSlot(int guid)
	{
		for (int i = 0; i < this.m_UnitTemplete.MaxCitizen; i++)
		{
			if (this.m_GuardButtons[i].name.Substring(13, this.m_GuardButtons[i].name.Length - 13) == guid.ToString())
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Does nothing while roads are being edited or when the building is not a bunker. Otherwise it
	/// finds, for every occupied bunker slot, the button whose name carries that GUID. It colours
	/// that portrait grey if the slot's defPosIndex is −1 and white otherwise.
	/// </summary>
	public void CheckGuardPos()
	{
		if (Project2App.instance.mapManager.RoadEditMode)
		{
			return;
		}
		if (this.m_UnitTemplete.Type != ENUM_UnitType.ENUM_UnitType_Bunker)
		{
			return;
		}
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID];
		for (int i = 0; i < buildingData.bunker.citizenGUID.Length; i++)
		{
			if (buildingData.bunker.citizenGUID[i] != -1)
			{
				for (int j = 0; j < this.m_UnitTemplete.MaxCitizen; j++)
				{
					if (this.m_GuardButtons[j].name.Substring(13, this.m_GuardButtons[j].name.Length - 13) == buildingData.bunker.citizenGUID[i].ToString())
					{
						if (buildingData.bunker.defPosIndex[i] == -1)
						{
							this.m_GuardButtons[j].transform.Find("ButtonGraphic/Portrait").GetComponent<tk2dSprite>().color = Color.gray;
						}
						else
						{
							this.m_GuardButtons[j].transform.Find("ButtonGraphic/Portrait").GetComponent<tk2dSprite>().color = Color.white;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Opens the info/upgrade panel in Upgrading or Normal mode, matching the building state, if
	/// the panel is not already showing. It then loads the current building's data into the panel
	/// in either case.
	/// </summary>
	private void OnInfoButtonnClick(tk2dUIItem clickedUIItem)
	{
		if (!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(this.m_UnitGUID))
		{
			return;
		}
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID];
		if (buildingData == null)
		{
			return;
		}
		if (this.m_UnitTemplete == null)
		{
			return;
		}
		if (!Singleton<GUIInfoAndUpgrade>.instance.gameObject.activeInHierarchy)
		{
			if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
			{
				Singleton<GUIInfoAndUpgrade>.instance.CustomOpen(false, ENUM_InfoAndUpgradeShowType.Upgrading);
			}
			else
			{
				Singleton<GUIInfoAndUpgrade>.instance.CustomOpen(false, ENUM_InfoAndUpgradeShowType.Normal);
			}
		}
		Singleton<GUIInfoAndUpgrade>.instance.SetDataByBuildingGUID(this.m_UnitGUID);
	}

	/// <summary>
	/// Chooses which panel or action to open from the building type. When a type has two buttons,
	/// it tells them apart by finding the reference object's name inside the clicked clone's name.
	/// </summary>
	private void OnOpenMenuButtonClick(tk2dUIItem clickedUIItem)
	{
		if (!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(this.m_UnitGUID))
		{
			return;
		}
		if (Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID] == null)
		{
			return;
		}
		if (this.m_UnitTemplete == null)
		{
			return;
		}
		switch (this.m_UnitTemplete.Type)
		{
		case ENUM_UnitType.ENUM_UnitType_Castle:
			Singleton<GUICitizenListNew_Full>.instance.OpenEX();
			return;
		case ENUM_UnitType.ENUM_UnitType_SummonTower:
			Singleton<GUISummon>.instance.OpenEX();
			return;
		case ENUM_UnitType.ENUM_UnitType_Temple:
			if (clickedUIItem.name.IndexOf(this.m_OpenGodPowerCreateButtonRefObj.name) != -1)
			{
				Singleton<GUITemple>.instance.m_ShowType = ENUM_TempleShowType.Create;
			}
			if (clickedUIItem.name.IndexOf(this.m_OpenGodPowerUpgradeButtonRefObj.name) != -1)
			{
				Singleton<GUITemple>.instance.m_ShowType = ENUM_TempleShowType.Upgrade;
			}
			Singleton<GUITemple>.instance.OpenEX();
			return;
		case ENUM_UnitType.ENUM_UnitType_Barrack:
			if (clickedUIItem.name.IndexOf(this.m_PractiseButtonRefObj.name) != -1)
			{
				// Practice needs user guide 14 to have been played and at least one
				// TMP_IM_PVPPRACTICE_ID item. Each unmet condition shows its own message box
				// instead.
				if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(14))
				{
					Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1049), GameDataDB.StrID(1048), ENUM_MessageBoxType.OK);
					return;
				}
				if (Project2App.instance.roleSystem.GetRoleData().CheckItemEnough(GameDefine.TMP_IM_PVPPRACTICE_ID, 1))
				{
					JsonSlot_Combat.PrepareCombat(0, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice, -1, Project2App.instance.roleSystem.GetRoleData().roleDBID, 0UL, 0U, false);
					return;
				}
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1901), GameDataDB.StrID(1902), ENUM_MessageBoxType.OK);
				return;
			}
			else
			{
				Singleton<GUIBarrack>.instance.OpenEXWithRoleData(null);
				return;
			}
		case ENUM_UnitType.ENUM_UnitType_Guild:
			Singleton<GUIGuildMenu>.instance.OpenEX();
			return;
		case ENUM_UnitType.ENUM_UnitType_Colosseum:
			// With no PK manager present, the prefab is instantiated. The next line then reads
			// Project2App.instance.pkManager and initialises it with this building.
			if (Project2App.instance.pkManager == null)
			{
				UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PK/PKManager", typeof(GameObject)) as GameObject).GetComponent<PKManager>();
				Project2App.instance.pkManager.Init(this.m_Building);
			}
			// The defense check does not return, so both name tests run. A name that contains both
			// reference names would enter defense mode and then attack mode.
			if (clickedUIItem.name.IndexOf(this.m_PKDefenseButtonRefObj.name) != -1)
			{
				Project2App.instance.pkManager.EnterDefenseMode();
			}
			if (clickedUIItem.name.IndexOf(this.m_PKFightButtonRefObj.name) != -1)
			{
				Project2App.instance.pkManager.EnterAttackMode();
				return;
			}
			break;
		}
	}

	/// <summary>
	/// Selects the clicked job slot and opens the mini citizen list in Manage mode, placed beside
	/// this menu, if it is not already open. The list's selection then moves to the slot's
	/// occupant.
	/// </summary>
	private void OnAssignButtonClick(tk2dUIItem clickedUIItem)
	{
		if (clickedUIItem == null)
		{
			return;
		}
		// The slot index is the text after "AssignJobButton". For example, "AssignJobButton2"
		// gives 2.
		int slotIndex = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignJobButton".Length));
		if (slotIndex < 0)
		{
			return;
		}
		for (int i = 0; i < this.m_AssignJobButtons.Count; i++)
		{
			this.m_AssignJobButtons[i].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
		}
		this.currentSelectIndex = slotIndex;
		this.m_AssignJobButtons[this.currentSelectIndex].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(true);
		if (!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(this.m_UnitGUID))
		{
			return;
		}
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID];
		Singleton<GUICitizenListNew_Mini>.instance.SetBuildingGUID(buildingData.guid);
		if (!Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
		{
			Singleton<GUICitizenListNew_Mini>.instance.CustomOpen(false, ENUM_CitizenListNewShowType.Manage);
			Singleton<GUICitizenListNew_Mini>.instance.RefreshPosForBuildingMenu(true);
		}
		S_BuildingData currentBuildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(this.m_UnitGUID, out currentBuildingData);
		if (currentBuildingData != null)
		{
			int citizenGUID = currentBuildingData.business.citizenGUID[this.currentSelectIndex];
			if (citizenGUID == -1)
			{
				// For an empty slot, the list's first displayed citizen is selected instead of the
				// −1 GUID.
				citizenGUID = Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.m_DisplayData[0].guid;
			}
			Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.SetSelectSlotIDByGUID(citizenGUID);
		}
	}

	/// <summary>
	/// Starts a drag only when the slot's GUID is a key in citizenData. The exchange records the
	/// source as a job slot, the citizen GUID and the slot index.
	/// </summary>
	private void OnAssignButtonDrag(tk2dUIItem clickedUIItem)
	{
		if (clickedUIItem == null)
		{
			return;
		}
		int slotIndex = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignJobButton".Length));
		if (slotIndex < 0)
		{
			return;
		}
		S_BuildingData buildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(this.m_UnitGUID, out buildingData);
		if (buildingData == null)
		{
			return;
		}
		int citizenGUID = buildingData.business.citizenGUID[slotIndex];
		if (!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(citizenGUID))
		{
			return;
		}
		S_ExchangeData exchangeData = new S_ExchangeData();
		exchangeData.m_From_type = ENUM_EXCHANGE_TYPE.BUILDING_ASSIGNJOBBUTTON;
		exchangeData.m_GUID = citizenGUID;
		exchangeData.m_SlotID = slotIndex;
		if (Singleton<GUIExchangeInfo>.instance != null)
		{
			Singleton<GUIExchangeInfo>.instance.Drag(exchangeData);
		}
	}

	/// <summary>
	/// Accepts only drags that started in the mini citizen list. Every path that does not assign
	/// calls Drop to end the exchange. Dropping a citizen onto the slot it already holds also only
	/// calls Drop.
	/// </summary>
	private void OnAssignButtonDrop(tk2dUIItem clickedUIItem)
	{
		if (clickedUIItem == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		if (Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.NONE)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		S_ExchangeData info = Singleton<GUIExchangeInfo>.instance.m_Info;
		if (info == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		if (info.m_From_type != ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		int slotIndex = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignJobButton".Length));
		if (slotIndex < 0)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		S_BuildingData buildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(this.m_UnitGUID, out buildingData);
		if (buildingData == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		int citizenGUID = buildingData.business.citizenGUID[slotIndex];
		S_CitizenData citizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out citizenData);
		if (citizenData != null && citizenGUID == info.m_GUID)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		this.assignCitizen(info.m_GUID, slotIndex, false);
	}

	/// <summary>
	/// Puts a citizen into a job slot of this building and always ends with Drop. A citizen already
	/// working elsewhere is removed from its old slot first. For example, citizen 42 in building 7
	/// slot 1, dropped on building 9 slot 0, sends BuildingAssign(7, 1, −1) and then
	/// BuildingAssign(9, 0, 42).
	/// </summary>
	public void assignCitizen(int citizenGUID, int SlotID, bool remove = false)
	{
		S_CitizenData citizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out citizenData);
		if (citizenData == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		if (citizenData.bizGUID > 0)
		{
			S_BuildingData currentBuilding = null;
			Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(citizenData.bizGUID, out currentBuilding);
			if (currentBuilding == null)
			{
				Singleton<GUIExchangeInfo>.instance.Drop();
				return;
			}
			int currentSlot = Array.IndexOf<int>(currentBuilding.business.citizenGUID, citizenGUID);
			// If the citizen is already in this exact building and slot, nothing is reassigned.
			// With remove set, the slot is emptied instead.
			if (citizenData.bizGUID == this.m_UnitGUID && currentSlot == SlotID)
			{
				Singleton<GUIExchangeInfo>.instance.Drop();
				if (remove)
				{
					JsonSlot_Farm.BuildingAssign(citizenData.bizGUID, currentSlot, -1);
				}
				return;
			}
			JsonSlot_Farm.BuildingAssign(citizenData.bizGUID, currentSlot, -1);
		}
		JsonSlot_Farm.BuildingAssign(this.m_UnitGUID, SlotID, citizenGUID);
		// After the assignment, the citizen gets staff lock value 1 through
		// JsonSlot_Farm.SetCitizenStaffLock.
		JsonSlot_Farm.SetCitizenStaffLock(citizenGUID, 1);
		Singleton<GUIExchangeInfo>.instance.Drop();
	}

	private void OnGuardButtonClick(tk2dUIItem clickedUIItem)
	{
		if (clickedUIItem == null)
		{
			return;
		}
		// Only one character after "GuardButton" is read, because the name continues with "_" and
		// a GUID. Slot numbers therefore stay a single digit.
		int slotIndex = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("GuardButton".Length, 1));
		if (slotIndex < 0)
		{
			return;
		}
		for (int i = 0; i < this.m_GuardButtons.Count; i++)
		{
			this.m_GuardButtons[i].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
		}
		this.currentSelectIndex = slotIndex;
		this.m_GuardButtons[this.currentSelectIndex].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(true);
		if (!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(this.m_UnitGUID))
		{
			return;
		}
		// In deploy mode, the selection frame has already moved, but the citizen list is not
		// opened. The recorded mouse-down button and time are also left unchanged.
		if (Project2App.instance.mapManager.IsDeployMode())
		{
			return;
		}
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID];
		Singleton<GUICitizenListNew_Mini>.instance.SetBuildingGUID(buildingData.guid);
		if (!Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
		{
			Singleton<GUICitizenListNew_Mini>.instance.CustomOpen(false, ENUM_CitizenListNewShowType.Battle);
			Singleton<GUICitizenListNew_Mini>.instance.RefreshPosForBuildingMenu(true);
		}
		S_BuildingData currentBuildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(this.m_UnitGUID, out currentBuildingData);
		if (currentBuildingData != null)
		{
			int citizenGUID = currentBuildingData.bunker.citizenGUID[this.currentSelectIndex];
			if (citizenGUID == -1)
			{
				citizenGUID = Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.m_DisplayData[0].guid;
			}
			Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.SetSelectSlotIDByGUID(citizenGUID);
		}
		// Clears the press that OnGuardButtonDown recorded on the map manager, since this press
		// ended as a click.
		Project2App.instance.mapManager.mouseDownCitizenButton = null;
		Project2App.instance.mapManager.mouseDownTime = 0f;
	}

	/// <summary>
	/// Only filled slots record a press. Their names are longer than "GuardButton0_". The map
	/// manager receives the button, the press time and the slot digit at index 11.
	/// </summary>
	private void OnGuardButtonDown(tk2dUIItem uiItem)
	{
		if (uiItem.name.Length > "GuardButton0_".Length)
		{
			Project2App.instance.mapManager.mouseDownCitizenButton = uiItem;
			Project2App.instance.mapManager.mouseDownTime = Time.time;
			Project2App.instance.mapManager.operateBunkerSlot = Convert.ToInt32(uiItem.name.Substring(11, 1));
		}
	}

	/// <summary>
	/// Disabled in deploy mode. Otherwise it works like the job-slot drag, but reads
	/// bunker.citizenGUID and tags the source as a guard button.
	/// </summary>
	private void OnGuardButtonDrag(tk2dUIItem clickedUIItem)
	{
		if (Project2App.instance.mapManager.IsDeployMode())
		{
			return;
		}
		if (clickedUIItem == null)
		{
			return;
		}
		int slotIndex = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("GuardButton".Length, 1));
		if (slotIndex < 0)
		{
			return;
		}
		S_BuildingData buildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(this.m_UnitGUID, out buildingData);
		if (buildingData == null)
		{
			return;
		}
		int citizenGUID = buildingData.bunker.citizenGUID[slotIndex];
		if (!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(citizenGUID))
		{
			return;
		}
		S_ExchangeData exchangeData = new S_ExchangeData();
		exchangeData.m_From_type = ENUM_EXCHANGE_TYPE.BUILDING_GUARDBUTTON;
		exchangeData.m_GUID = citizenGUID;
		exchangeData.m_SlotID = slotIndex;
		if (Singleton<GUIExchangeInfo>.instance != null)
		{
			Singleton<GUIExchangeInfo>.instance.Drag(exchangeData);
		}
	}

	/// <summary>
	/// Ends the exchange at once in deploy mode. Otherwise it follows the job-slot drop rules, then
	/// calls guardCitizen with the dragged GUID and this slot.
	/// </summary>
	private void OnGuardButtonDrop(tk2dUIItem clickedUIItem)
	{
		if (Project2App.instance.mapManager.IsDeployMode())
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		if (clickedUIItem == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		if (Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.NONE)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		S_ExchangeData info = Singleton<GUIExchangeInfo>.instance.m_Info;
		if (info == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		if (info.m_From_type != ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		int slotIndex = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("GuardButton".Length, 1));
		if (slotIndex < 0)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		S_BuildingData buildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(this.m_UnitGUID, out buildingData);
		if (buildingData == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		int citizenGUID = buildingData.bunker.citizenGUID[slotIndex];
		S_CitizenData citizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out citizenData);
		if (citizenData != null && citizenGUID == info.m_GUID)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		this.guardCitizen(info.m_GUID, slotIndex, false);
	}

	/// <summary>
	/// Moves a citizen into a bunker slot. It mirrors assignCitizen but uses bunkerGUID and
	/// bunker.citizenGUID, removing the citizen from any previous bunker slot first. After a
	/// successful assignment in a bunker, user guide 16 is marked as played if it was not already.
	/// </summary>
	public void guardCitizen(int citizenGUID, int SlotID, bool remove = false)
	{
		S_CitizenData citizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out citizenData);
		if (citizenData == null)
		{
			Singleton<GUIExchangeInfo>.instance.Drop();
			return;
		}
		if (citizenData.bunkerGUID > 0)
		{
			S_BuildingData currentBunker = null;
			Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(citizenData.bunkerGUID, out currentBunker);
			if (currentBunker == null)
			{
				Singleton<GUIExchangeInfo>.instance.Drop();
				return;
			}
			int currentSlot = Array.IndexOf<int>(currentBunker.bunker.citizenGUID, citizenGUID);
			if (citizenData.bunkerGUID == this.m_UnitGUID && currentSlot == SlotID)
			{
				Singleton<GUIExchangeInfo>.instance.Drop();
				if (remove)
				{
					JsonSlot_Farm.BuildingAssign(citizenData.bunkerGUID, currentSlot, -1);
				}
				return;
			}
			JsonSlot_Farm.BuildingAssign(citizenData.bunkerGUID, currentSlot, -1);
		}
		JsonSlot_Farm.BuildingAssign(this.m_UnitGUID, SlotID, citizenGUID);
		JsonSlot_Farm.SetCitizenStaffLock(citizenGUID, 1);
		Singleton<GUIExchangeInfo>.instance.Drop();
		if (this.m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(16))
		{
			Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(16);
		}
	}

	/// <summary>
	/// Toggles deploy mode for this building. Before entering, the mini citizen list is closed if
	/// it is open.
	/// </summary>
	private void OnDeployButtonClick(tk2dUIItem clickedUIItem)
	{
		if (!Project2App.instance.mapManager.IsDeployMode())
		{
			if (Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
			{
				Singleton<GUICitizenListNew_Mini>.instance.CloseEX();
			}
			Project2App.instance.mapManager.EnterDeployMode(this.m_UnitGUID, false);
			return;
		}
		Project2App.instance.mapManager.ExitDeployMode();
	}

	/// <summary>
	/// Opens the info/upgrade panel in Upgrade mode if it is not already showing, then loads this
	/// building into it.
	/// </summary>
	private void OnUpgradeButtonClick(tk2dUIItem clickedUIItem)
	{
		if (!Singleton<GUIInfoAndUpgrade>.instance.gameObject.activeInHierarchy)
		{
			Singleton<GUIInfoAndUpgrade>.instance.CustomOpen(false, ENUM_InfoAndUpgradeShowType.Upgrade);
		}
		Singleton<GUIInfoAndUpgrade>.instance.SetDataByBuildingGUID(this.m_UnitGUID);
	}

	/// <summary>
	/// Prepares the shared OK/Cancel box with the title and OK handler for the current state, build
	/// or upgrade. The same message is used for both.
	/// </summary>
	private void OnBuildUpgradeCancelButtonClick(tk2dUIItem clickedUIItem)
	{
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID];
		if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build)
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1020));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(this.OnBuildCancelOKClick));
		}
		else if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1017));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(this.OnUpgradeCancelOKClick));
		}
		Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1018));
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}

	/// <summary>
	/// The state is checked again after OK, because it can change while the box is open. A building
	/// that is no longer under construction gets a message instead of a cancel.
	/// </summary>
	private void OnBuildCancelOKClick(tk2dUIItem uiItem)
	{
		Singleton<GUIOKCancelBox>.instance.CloseEX();
		if (Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID].state == ENUM_BuildingState.ENUM_BuildingState_Build)
		{
			this.BuildingBuildCancel();
			return;
		}
		Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1021), GameDataDB.StrID(1020), ENUM_MessageBoxType.OK);
	}

	/// <summary>
	/// The same re-check applies to upgrades. A cancel happens only if the building is still in
	/// Upgrade state.
	/// </summary>
	private void OnUpgradeCancelOKClick(tk2dUIItem uiItem)
	{
		Singleton<GUIOKCancelBox>.instance.CloseEX();
		if (Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID].state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			this.BuildingUpgradeCancel();
			return;
		}
		Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1019), GameDataDB.StrID(1017), ENUM_MessageBoxType.OK);
	}

	/// <summary>
	/// Remaining time at or below Value1 of function switch 7 skips the price box and goes straight
	/// to the purchase path. For example, with Value1 300, 250 seconds left finishes without
	/// confirmation, while 1000 seconds left shows the price from GetResourceBuyPrice.
	/// </summary>
	private void OnFinishNowButtonClick(tk2dUIItem clickedUIItem)
	{
		S_FunctionSwitch_Tmp freeSwitch = GameDataDB.FunctionSwitchDB.GetData(7);
		if ((int)this.m_Building.BuildLeftTime.TotalSeconds <= freeSwitch.Value1)
		{
			this.OnFinishNowConfirmBoxOK(null);
			return;
		}
		int price = 0;
		C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuyType_BuildingBuild, (int)this.m_Building.BuildLeftTime.TotalSeconds, ref price);
		int finishPrice = price;
		Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107));
		Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4004), finishPrice, GameDataDB.StrID(903), this.m_UnitTemplete.Name_CH));
		Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(this.OnFinishNowConfirmBoxOK));
		Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, finishPrice);
	}

	/// <summary>
	/// Recomputes the remaining time and price at the moment OK is pressed. Below the free
	/// threshold it sends the purchase directly. With a positive price and too few points, it shows
	/// the top-up box wired to GUIItemMall. A price of zero or less shows a message instead.
	/// </summary>
	private void OnFinishNowConfirmBoxOK(tk2dUIItem uiItem)
	{
		S_FunctionSwitch_Tmp freeSwitch = GameDataDB.FunctionSwitchDB.GetData(7);
		if ((int)this.m_Building.BuildLeftTime.TotalSeconds <= freeSwitch.Value1)
		{
			JsonSlot_ItemMall.ItemMallBuy(GameDefine.ITEMMALL_INSTANTLY_BUILDING_COMPLETE, 1, this.m_UnitGUID, (int)this.m_Building.BuildLeftTime.TotalSeconds, 0, 0);
			return;
		}
		int price = 0;
		C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuyType_BuildingBuild, (int)this.m_Building.BuildLeftTime.TotalSeconds, ref price);
		int finishPrice = price;
		if (finishPrice > 0)
		{
			if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < finishPrice)
			{
				Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144), Array.Empty<object>()));
				Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419), Array.Empty<object>()));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick));
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(new Action<tk2dUIItem>(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick));
				Singleton<GUIOKCancelBox>.instance.OpenEX();
				return;
			}
			_ = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_UnitGUID];
			JsonSlot_ItemMall.ItemMallBuy(GameDefine.ITEMMALL_INSTANTLY_BUILDING_COMPLETE, 1, this.m_UnitGUID, (int)this.m_Building.BuildLeftTime.TotalSeconds, 0, 0);
			return;
		}
		else
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(178), GameDataDB.StrID(3215), ENUM_MessageBoxType.OK);
		}
	}

	/// <summary>
	/// Shows "Free" at or below the function switch 7 threshold. Otherwise it shows the current
	/// price with thousands grouping, for example 2500 as "2,500".
	/// </summary>
	private void UpdateFinishNowButton()
	{
		if (this.m_Building != null)
		{
			S_FunctionSwitch_Tmp freeSwitch = GameDataDB.FunctionSwitchDB.GetData(7);
			if ((int)this.m_Building.BuildLeftTime.TotalSeconds <= freeSwitch.Value1)
			{
				this.m_FinishNowPriceText.text = string.Format("Free", Array.Empty<object>());
				return;
			}
			int price = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuyType_BuildingBuild, (int)this.m_Building.BuildLeftTime.TotalSeconds, ref price);
			this.m_FinishNowPriceText.text = string.Format("{0:N0}", price);
		}
	}

	/// <summary>
	/// Enables or disables only the empty guard slots, those whose names end in "_". The
	/// DisableGraphic overlay shows whenever they are disabled.
	/// </summary>
	public void SwitchGuardButton(bool enable)
	{
		for (int i = 0; i < this.m_GuardButtons.Count; i++)
		{
			tk2dUIItem guardButton = this.m_GuardButtons[i].GetComponent<tk2dUIItem>();
			if (guardButton.name.Substring(guardButton.name.Length - 1) == "_")
			{
				guardButton.transform.Find("ButtonGraphic/DisableGraphic").gameObject.SetActive(!enable);
				guardButton.enabled = enable;
			}
		}
	}

	/// <summary>
	/// This is set by Open from mapManager.FindBuilding. The upgrade, cancel and finish-now paths
	/// use it, and so does the PK manager setup.
	/// </summary>
	private Building m_Building;

	public GameObject m_BuildingDescPanel;

	public GameObject m_BuildingDescContainer;

	public tk2dSprite m_BuildingTypeIcon;

	public TextMeshPro m_BuildingLVText;

	public TextMesh m_BuildingNameText;

	/// <summary>
	/// Template for the info button. It is cloned on every Open, and the clone is kept in
	/// m_InfoButton.
	/// </summary>
	public tk2dUIItem m_InfoButtonRefObj;

	[HideInInspector]
	public tk2dUIItem m_InfoButton;

	private TextMesh m_InfoButtonText;

	/// <summary>
	/// Template for the generic menu button. Its y and z also set the row height for every menu
	/// button clone.
	/// </summary>
	public tk2dUIItem m_OpenMenuButtonRefObj;

	public tk2dUIItem m_OpenCitizenIntensifyButtonRefObj;

	public tk2dUIItem m_PractiseButtonRefObj;

	public tk2dUIItem m_OpenGodPowerCreateButtonRefObj;

	public tk2dUIItem m_OpenGodPowerUpgradeButtonRefObj;

	public tk2dUIItem m_PKDefenseButtonRefObj;

	public tk2dUIItem m_PKFightButtonRefObj;

	/// <summary>
	/// Menu button clones from the latest Open. Open and Close destroy them through
	/// DeleteInstantiateObject.
	/// </summary>
	private List<tk2dUIItem> m_OpenMenuButtons = new List<tk2dUIItem>();

	public GameObject m_AssignJobButtonRefObj;

	/// <summary>
	/// Job slot clones, in slot order. Close unregisters and destroys them.
	/// </summary>
	private List<GameObject> m_AssignJobButtons = new List<GameObject>();

	public GameObject m_GuardButtonRefObj;

	/// <summary>
	/// Guard slot clones, in slot order. Their names encode the slot digit and the occupant GUID.
	/// </summary>
	private List<GameObject> m_GuardButtons = new List<GameObject>();

	public tk2dUIItem m_DeployButton;

	public TextMesh m_DeployButtonText;

	public tk2dUIItem m_UpgradeButton;

	public tk2dSprite m_UpgradeButtonIcon;

	public TextMesh m_UpgradeButtonText;

	public TextMesh m_UpgradeButtonLackLevelText;

	public TextMeshPro m_UpgradePriceText;

	public tk2dUIItem m_FinishNowButton;

	public TextMesh m_FinishNowButtonText;

	public TextMeshPro m_FinishNowPriceText;

	public tk2dUIItem m_BuildUpgradeCancelButton;

	public tk2dUIItem ShowInfoReferencePos;

	public bool isShowDebugMessage;

	/// <summary>
	/// Becomes true after the one-time parenting under the HUD anchor in Open.
	/// </summary>
	private bool m_IsFirstInit;

	public GameObject m_Mask;

	/// <summary>
	/// Slot index whose selection frame is shown. The job-slot and guard-slot helpers share it, and
	/// it is used as an index into whichever list applies.
	/// </summary>
	public int currentSelectIndex;
}
