/*
 * Runs one map building in three game modes, Manage, Combat and Visit, and picks which role's
 * S_BuildingData to read by the map's current mode: the player's, the defending side's, or the
 * visited host's. Init loads the building's record and template, then builds child objects for
 * that mode, such as state panels, resource icons, range colliders and radius rings. In Manage it
 * also starts a repeating UpdateStateInfoPanel tick every 0.5 s. ChangeState is the hub for state
 * changes: it updates sprite and animation, copies the new state into the shared building record,
 * and starts or stops citizens through the map's agent manager. In Combat, BeAttack lowers the hit
 * points in the combat record and hands off to OnBeDestroy at zero. In Manage, BusinessHarvest
 * turns elapsed production time into gold or SP, and the upgrade methods advance the template id
 * by one.
 */
using DG.Tweening;
using MsgPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using Robot;

public class Building : Unit
{
	/// <summary>
	/// Signature of OnBeDestroyCallBack, which OnBeDestroy invokes near its end, after the building
	/// has reached zero hit points and its effects have been spawned.
	/// </summary>
	public delegate void BeDestoryCallBack();

	/// <summary>
	/// Key into the buildingData dictionary of whichever role data matches the current game mode.
	/// Only Init sets it, so every lookup made before Init returns uses the default of 0.
	/// </summary>
	public int m_GUID
	{
		get;
		private set;
	}

	/// <summary>
	/// Template row for the building's current level. Upgrade, LightingUpgrade and UpgradeCancel
	/// replace it with the row for the record's tmpID. Most methods read it without a null check,
	/// so they depend on Init having found a template.
	/// </summary>
	public S_Unit_Tmp m_BuildingTemplete
	{
		get;
		private set;
	}

	/// <summary>
	/// Holds the result of the last FindPathToTeleport probe. CheckRoadConnect resets it to false
	/// before probing, so after that call it tells whether any side of the footprint reached the
	/// teleport.
	/// </summary>
	public bool isConnectTeleport
	{
		get;
		private set;
	}

	public ENUM_BuildingState State
	{
		get
		{
			return this.m_State;
		}
	}

	/// <summary>
	/// Returns the value cached by the last CacluLeftTime call. It is not recomputed on read, so it
	/// can be up to one panel tick (0.5 s) out of date.
	/// </summary>
	public TimeSpan BuildLeftTime
	{
		get
		{
			return this.m_BuildLeftTime;
		}
	}

	/// <summary>
	/// While true, GetLocationPlus reads the map's moving tile index instead of the located tile,
	/// and UpdateStateInfoPanel shows only the location bonus for business buildings.
	/// </summary>
	public bool IsMoving
	{
		get
		{
			return this.m_IsMoving;
		}
		set
		{
			this.m_IsMoving = value;
		}
	}

	public bool CitizenWorkingFlag
	{
		get
		{
			return this.m_CitizenWorkingFlag;
		}
		set
		{
			this.m_CitizenWorkingFlag = value;
		}
	}

	public BoxCollider ResourceIconCollider
	{
		get
		{
			return this.m_ResourceIconCollider;
		}
	}

	/// <summary>
	/// True from StartRebuilding until its tween calls EndRebuilding.
	/// </summary>
	public bool IsRebuilding
	{
		get
		{
			return this.m_IsRebuilding;
		}
	}

	/// <summary>
	/// Prepares a building from a template id alone, with no GUID or saved record, so none of the
	/// mode-specific setup in Init runs. If the template is missing it returns before creating the
	/// state panel, which leaves every panel field null.
	/// </summary>
	public void InitForNew(int templeteID)
	{
		this.m_Animator = base.GetComponent<tk2dSpriteAnimator>();
		this.m_BuildingTemplete = GameDataDB.UnitDB.GetData(templeteID);
		if (this.m_BuildingTemplete == null)
		{
			return;
		}
		this.m_StateInfoPanel = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Tiles/UnitStateInfoPanel");
		this.m_StateInfoPanel.transform.parent = base.transform;
		this.m_StatePanel1 = this.m_StateInfoPanel.transform.Find("Style1").gameObject;
		// The panel sits at the top of the sprite, at building y plus sprite bound height, with an
		// absolute z of -50. Init instead adds -50 to the building's own z.
		this.m_StateInfoPanel.transform.position = new Vector3(base.transform.position.x, base.transform.position.y + this.m_Animator.Sprite.GetBounds().size.y, -50f);
		this.m_StateIcon1 = this.m_StateInfoPanel.transform.Find("Style1/Style1/StateIcon").GetComponent<tk2dSprite>();
		this.m_StatePanel2 = this.m_StateInfoPanel.transform.Find("Style2").gameObject;
		this.m_StateIcon2 = this.m_StateInfoPanel.transform.Find("Style2/StateIcon").GetComponent<tk2dSprite>();
		this.m_StateCountDownText = this.m_StateInfoPanel.transform.Find("Style2/Time").GetComponent<TextMeshPro>();
		// Towers always count as attacking; castles count only when their template Attack is above
		// 0. OnSelect, DeSelect, OnBeDestroy and OpenCombatPreviewPanel repeat this same test, and
		// m_AttackRangeCollider exists only for buildings that pass it, so every copy must stay
		// the same.
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower || (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && this.m_BuildingTemplete.Attr.Attack > 0))
		{
			this.CreateAttackRangeCollider();
			// CreateAttackRangeCollider hides the collider in Manage and Visit, so it is shown
			// again here to make the range visible for the new building.
			this.m_AttackRangeCollider.SetActive(true);
		}
	}

	/// <summary>
	/// Call order matters: the base Unit setup runs with the tile first, then the GUID is stored,
	/// then the record is looked up by that GUID. Both early returns leave m_IsInited false and
	/// skip the 0.5 s panel tick, so such a building never updates its state panel.
	/// </summary>
	public virtual void Init(int guid, Tile tile, bool isNew)
	{
		this.m_Animator = base.GetComponent<tk2dSpriteAnimator>();
		this.Init(tile);
		this.m_GUID = guid;
		S_BuildingData s_BuildingData = null;
		// Each mode reads a different role's buildingData. Any other mode leaves the record null,
		// and the method returns at the next check.
		switch (Project2App.instance.mapManager.GameMode)
		{
		case ENUM_GameMode.ENUM_GameMode_Manage:
			s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
			break;
		case ENUM_GameMode.ENUM_GameMode_Combat:
			s_BuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[this.m_GUID];
			break;
		case ENUM_GameMode.ENUM_GameMode_Visit:
			s_BuildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[this.m_GUID];
			break;
		}
		if (s_BuildingData == null)
		{
			return;
		}
		this.m_BuildingTemplete = GameDataDB.UnitDB.GetData(s_BuildingData.tmpID);
		if (this.m_BuildingTemplete == null)
		{
			return;
		}
		this.m_SizeX = this.m_BuildingTemplete.SpaceX;
		this.m_SizeY = this.m_BuildingTemplete.SpaceX;
		this.m_BuildTime = s_BuildingData.createTime;
		// Required time is the template's BuildTime in seconds; for example, 90 gives 00:01:30.
		// CacluLeftTime uses it with m_BuildTime to drive the countdown.
		this.m_RequiredTime = new TimeSpan(0, 0, this.m_BuildingTemplete.BuildTime);
		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		{
			this.m_StateInfoPanel = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Tiles/UnitStateInfoPanel");
			this.m_StateInfoPanel.transform.parent = base.transform;
			// Unlike InitForNew, z here is relative: the building's own z minus 50.
			this.m_StateInfoPanel.transform.position = new Vector3(base.transform.position.x, base.transform.position.y + this.m_Animator.Sprite.GetBounds().size.y, base.transform.position.z + -50f);
			this.m_StatePanel1 = this.m_StateInfoPanel.transform.Find("Style1").gameObject;
			this.m_StateIcon1 = this.m_StateInfoPanel.transform.Find("Style1/Style1/StateIcon").GetComponent<tk2dSprite>();
			this.m_StatePanel2 = this.m_StateInfoPanel.transform.Find("Style2").gameObject;
			this.m_StateIcon2 = this.m_StateInfoPanel.transform.Find("Style2/StateIcon").GetComponent<tk2dSprite>();
			this.m_StateCountDownText = this.m_StateInfoPanel.transform.Find("Style2/Time").GetComponent<TextMeshPro>();
			// A new decoration starts Normal, and any other new building starts in Build; a loaded
			// building restores its saved state. These ChangeState calls run while m_IsInited is
			// still false, so they skip every citizen and business side effect that checks that
			// flag.
			if (isNew)
			{
				if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
				{
					this.ChangeState(ENUM_BuildingState.ENUM_BuildingState_Normal);
				}
				else
				{
					this.ChangeState(ENUM_BuildingState.ENUM_BuildingState_Build);
				}
			}
			else
			{
				this.ChangeState(s_BuildingData.state);
			}
			// Business buildings get two alternative icons: a clickable collect icon that
			// harvests, and a greyed icon used when storage is full. Both start hidden;
			// UpdateStateInfoPanel decides which one, if any, is shown.
			if (C_RoleDataEx.IsBizBuildingUnit(this.m_BuildingTemplete.Type))
			{
				this.m_ResourceIcon = this.m_StateInfoPanel.transform.Find("ResourceIcon").gameObject;
				this.m_ResourceIconSprite = this.m_StateInfoPanel.transform.Find("ResourceIcon/ButtonGraphic").GetComponent<tk2dSprite>();
				if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
				{
					this.m_ResourceIconSprite.SetSprite("Icon_GoldCollectable_new");
				}
				else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
				{
					this.m_ResourceIconSprite.SetSprite("Icon_SPCollectable_new");
				}
				this.m_ResourceIcon.GetComponent<tk2dUIItem>().OnClickUIItem += new Action<tk2dUIItem>(this.OnClickResourceIcon);
				this.m_ResourceIcon.SetActive(false);
				this.m_ResourceIconCollider = this.m_ResourceIcon.GetComponent<BoxCollider>();
				this.m_ResourceFilledIcon = this.m_StateInfoPanel.transform.Find("ResourceFilledIcon").gameObject;
				this.m_ResourceFilledIconSprite = this.m_StateInfoPanel.transform.Find("ResourceFilledIcon/ButtonGraphic").GetComponent<tk2dSprite>();
				if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
				{
					this.m_ResourceFilledIconSprite.SetSprite("Icon_GoldCollectable_Disable_new");
				}
				else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
				{
					this.m_ResourceFilledIconSprite.SetSprite("Icon_SPCollectable_Disable_new");
				}
				this.m_ResourceFilledIcon.SetActive(false);
			}
			// Creates five concentric rings, scaled 1 to 5, for showing location bonus areas.
			// Alpha fades outward from the centre: indices 0 to 3 get 1.0, 0.8, 0.6 and 0.4, and
			// index 4 gets 0.3. Renderers start disabled and ShowLocationLV turns them on.
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Teleport)
			{
				this.m_LocationLVRadiusIndicators = new GameObject[5];
				for (int i = 0; i < 5; i++)
				{
					this.m_LocationLVRadiusIndicators[i] = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Selector/LocationLVRadiusIndicator");
					this.m_LocationLVRadiusIndicators[i].transform.parent = base.gameObject.transform;
					Vector3 localPosition = base.gameObject.transform.position;
					// The rings share one fixed offset from the building position: 35 to the left
					// and 72 up.
					localPosition.x -= 35f;
					localPosition.y += 72f;
					this.m_LocationLVRadiusIndicators[i].transform.position = localPosition;
					// (i + 1) * 8 / 8 reduces to i + 1, so ring i has scale i + 1.
					this.m_LocationLVRadiusIndicators[i].transform.localScale = new Vector3((i + 1) * 8f / 8f, (i + 1) * 8f / 8f, 1f);
					if (i == 4)
					{
						this.m_LocationLVRadiusIndicators[i].GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.3f);
					}
					else
					{
						this.m_LocationLVRadiusIndicators[i].GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.2f * (5 - i));
					}
					this.m_LocationLVRadiusIndicators[i].GetComponent<Renderer>().enabled = false;
				}
				// Registers this building as the map's teleport, the building the road check
				// pathfinds toward.
				Project2App.instance.mapManager.Teleport = this;
			}
			else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Guild)
			{
				// Clicking the first state panel of a guild building opens the guild menu through
				// OnClickGuildIcon.
				this.m_StatePanel1.GetComponent<tk2dUIItem>().OnClickUIItem += new Action<tk2dUIItem>(this.OnClickGuildIcon);
			}
			else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Temple)
			{
				// The temple's power level-up prompt starts hidden; CheckShowPowerLvUpPromp shows
				// or hides it on later panel ticks.
				this.m_PowerLvUpPrompt = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Tiles/PowerLvUpPrompt");
				this.m_PowerLvUpPrompt.transform.parent = base.transform;
				this.m_PowerLvUpPrompt.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z + -0.0001f);
				this.m_PowerLvUpPrompt.SetActive(false);
			}
			this.CheckShowToturialGraphics();
			this.CreateCombatPreviewPanel();
		}
		else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
		{
			this.ChangeState(s_BuildingData.state);
			// In Combat every building except decorations gets a radius-indicator copy tagged
			// DefenseSideBuilding. It is centred SpaceY / 2 * 48 above the building's origin and
			// scaled SpaceY / 8 * 0.9; for SpaceY 3 that is +72 and a scale of 0.3375. Its
			// renderer is off but the object stays active, so its collider still works.
			if (this.m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Deco)
			{
				this.m_SelfRangeCollider = UnityEngine.Object.Instantiate<GameObject>(Project2App.instance.mapManager.m_RadiusIndicatorPrefab);
				this.m_SelfRangeCollider.tag = "DefenseSideBuilding";
				this.m_SelfRangeCollider.transform.parent = base.gameObject.transform;
				Vector3 position = base.gameObject.transform.position;
				position.y += this.m_BuildingTemplete.SpaceY / 2f * 48f;
				this.m_SelfRangeCollider.transform.position = position;
				this.m_SelfRangeCollider.GetComponent<Renderer>().enabled = false;
				this.m_SelfRangeCollider.transform.localScale = new Vector3(this.m_BuildingTemplete.SpaceY / 8f * 0.9f, this.m_BuildingTemplete.SpaceY / 8f * 0.9f, 1f);
				this.m_SelfRangeCollider.SetActive(true);
				PolygonCollider2D polygonCollider = this.m_SelfRangeCollider.GetComponent<PolygonCollider2D>();
				// Stores the polygon's points multiplied by the object's local scale. With scale
				// 0.3375, a point (4, 2) is stored as (1.35, 0.675).
				this.m_SelfRangeColliderPoints = polygonCollider.points;
				for (int j = 0; j < polygonCollider.GetTotalPointCount(); j++)
				{
					this.m_SelfRangeColliderPoints[j].x = this.m_SelfRangeColliderPoints[j].x * this.m_SelfRangeCollider.transform.localScale.x;
					this.m_SelfRangeColliderPoints[j].y = this.m_SelfRangeColliderPoints[j].y * this.m_SelfRangeCollider.transform.localScale.y;
				}
			}
		}
		else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
		{
			this.ChangeState(s_BuildingData.state);
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Teleport)
			{
				Project2App.instance.mapManager.Teleport = this;
			}
		}
		// These range colliders are built in every mode. The minimum-range collider is added only
		// when AttackRangeMin is above 0.
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower || (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && this.m_BuildingTemplete.Attr.Attack > 0))
		{
			this.CreateAttackRangeCollider();
			if (this.m_BuildingTemplete.Attr.AttackRangeMin > 0f)
			{
				this.CreateMinAttackRangeCollider();
			}
		}
		else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
		{
			// A bunker's deploy radius sits 48 above its origin at scale 0.75 with its renderer
			// off. GetDeployPoint tests road tiles against its 2D collider.
			this.m_DeployRadiusIndicator = UnityEngine.Object.Instantiate<GameObject>(Project2App.instance.mapManager.m_RadiusIndicatorPrefab);
			this.m_DeployRadiusIndicator.transform.parent = base.gameObject.transform;
			Vector3 position = base.gameObject.transform.position;
			position.y += 48f;
			this.m_DeployRadiusIndicator.transform.position = position;
			this.m_DeployRadiusIndicator.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
			this.m_DeployRadiusIndicator.GetComponent<Renderer>().enabled = false;
		}
		// Clears damage history and the targeting list here, at the end of setup. m_IsInited turns
		// true only after this point, which is what allows later ChangeState calls to notify the
		// agent manager.
		this.UnderAtkData.Clear();
		this.m_TacticalTargetingAttackers = new List<AIOffenseTroops>();
		this.m_IsInited = true;
		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		{
			// In Manage, this 0.5 s tick is the only thing that drives the state panel and the
			// level-up prompt checks, starting almost at once.
			base.InvokeRepeating("UpdateStateInfoPanel", 0.0001f, 0.5f);
		}
	}

	/// <summary>
	/// Stores the countdown that UpdateStateInfoPanel shows on a temple while a god power is
	/// upgrading or being created.
	/// </summary>
	public void SetUpdateTime(TimeSpan tsTime)
	{
		this.m_tsUpdateTime = new TimeSpan(0, 0, 0);
		this.m_tsUpdateTime = tsTime;
	}

	protected void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Re-evaluates the prompt only when the player's gold differs from the cached value. Because
	/// the cache starts at 0, a player with exactly 0 gold is not evaluated until their gold
	/// changes.
	/// </summary>
	private void CheckShowBuildLvUpPrompt()
	{
		if (Project2App.instance.mapManager.GameMode != ENUM_GameMode.ENUM_GameMode_Manage)
		{
			return;
		}
		if (this.m_NowPlayerGold == Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold)
		{
			return;
		}
		this.m_NowPlayerGold = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold;
		// The next level's template is looked up at the current template GUID + 1; for example,
		// 1203 leads to 1204. If there is no such row, the building is at its last level and the
		// prompt is left as it is.
		S_Unit_Tmp data = GameDataDB.UnitDB.GetData(this.m_BuildingTemplete.GUID + 1);
		if (data == null)
		{
			return;
		}
		if (this.m_NowPlayerGold < data.Cost)
		{
			this.SetBuildLvUpActive(false);
			return;
		}
		// A template with GUID 0 is gated by BuildLimit against the player's game level. Every
		// other template is gated by EnableLv against the castle level. The prompt shows only when
		// gold covers the next Cost and the matching level gate passes.
		if (this.m_BuildingTemplete.GUID == 0)
		{
			if (data.BuildLimit > Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv)
			{
				this.SetBuildLvUpActive(false);
				return;
			}
		}
		else if (data.EnableLv > Project2App.instance.roleSystem.GetRoleData().GetCastleLv())
		{
			this.SetBuildLvUpActive(false);
			return;
		}
		this.SetBuildLvUpActive(true);
	}

	/// <summary>
	/// Creates the prompt lazily, the first time it needs to be shown. A hide request made before
	/// that does nothing, because no object exists yet.
	/// </summary>
	private void SetBuildLvUpActive(bool isActive)
	{
		if (this.m_BuildLvUpPrompt == null)
		{
			if (isActive)
			{
				this.m_BuildLvUpPrompt = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Tiles/BuildLvUpPrompt");
				this.m_BuildLvUpPrompt.transform.parent = base.transform;
				this.m_BuildLvUpPrompt.transform.localPosition = new Vector3(base.transform.localPosition.x, base.transform.localPosition.y, -0.0001f);
				this.m_BuildLvUpPrompt.SetActive(true);
			}
			return;
		}
		this.m_BuildLvUpPrompt.SetActive(isActive);
	}

	/// <summary>
	/// Applies only to a temple in Manage. When SP has changed since the cached value, it adds
	/// Time.deltaTime to a timer. Once the timer reaches 3, it caches the new SP and asks GUITemple
	/// whether the prompt should be shown. The timer is never reset, so after the first 3 s every
	/// later SP change is evaluated on the next tick.
	/// </summary>
	private void CheckShowPowerLvUpPromp()
	{
		if (Project2App.instance.mapManager.GameMode != ENUM_GameMode.ENUM_GameMode_Manage)
		{
			return;
		}
		if (this.m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Temple)
		{
			return;
		}
		if (this.m_NowPlayerSp == Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp)
		{
			return;
		}
		this.m_CheckShowPowerLvUpTime += Time.deltaTime;
		if (this.m_CheckShowPowerLvUpTime < 3f)
		{
			return;
		}
		this.m_NowPlayerSp = Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
		bool active = Singleton<GUITemple>.instance.NeedShowPowerLvUpPrompt();
		this.m_PowerLvUpPrompt.SetActive(active);
	}

	/// <summary>
	/// Looks for a road tile next to the footprint that has an A* path to the teleport. It tries
	/// four sides in order and stops at the first hit. For that hit, entryTile is the road tile and
	/// doorTile is the footprint tile next to it. Offsets are negative ints cast to uint and added
	/// in unchecked arithmetic, which wraps back to the intended coordinate: X + (uint)(-1) becomes
	/// X - 1.
	/// </summary>
	public void CheckRoadConnect()
	{
		this.isConnectTeleport = false;
		S_BuildingData s_BuildingData = null;
		switch (Project2App.instance.mapManager.GameMode)
		{
		case ENUM_GameMode.ENUM_GameMode_Manage:
			s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
			break;
		case ENUM_GameMode.ENUM_GameMode_Combat:
			s_BuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[this.m_GUID];
			break;
		case ENUM_GameMode.ENUM_GameMode_Visit:
			s_BuildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[this.m_GUID];
			break;
		}
		if (s_BuildingData == null)
		{
			Debug.LogError("buildingData == null!!");
			return;
		}
		// First side: the row at y + 1, for x offsets 0 down to -(SpaceX - 1). For SpaceX 2 it
		// probes (0, 1) and then (-1, 1).
		if (!this.isConnectTeleport)
		{
			for (int i = 0; i > -this.m_BuildingTemplete.SpaceX; i--)
			{
				int y = 1;
				if (this.FindPathToTeleport(i, y))
				{
					this.entryTile = Project2App.instance.mapManager.GetTile(this.m_LocatedTile.GetX() + (uint)i, this.m_LocatedTile.GetY() + (uint)y);
					this.doorTile = Project2App.instance.mapManager.GetTile(this.m_LocatedTile.GetX() + (uint)i, this.m_LocatedTile.GetY());
					break;
				}
			}
		}
		// Second side: the column at x + 1, for y offsets 0 down to -(SpaceY - 1). The door is the
		// footprint tile in the same row at offset x 0.
		if (!this.isConnectTeleport)
		{
			for (int j = 0; j > -this.m_BuildingTemplete.SpaceY; j--)
			{
				int x = 1;
				if (this.FindPathToTeleport(x, j))
				{
					this.entryTile = Project2App.instance.mapManager.GetTile(this.m_LocatedTile.GetX() + (uint)x, this.m_LocatedTile.GetY() + (uint)j);
					this.doorTile = Project2App.instance.mapManager.GetTile(this.m_LocatedTile.GetX(), this.m_LocatedTile.GetY() + (uint)j);
					break;
				}
			}
		}
		// Third side: the row just past the far y edge, at -SpaceY. The door is one row back, at
		// -SpaceY + 1, the last footprint row.
		if (!this.isConnectTeleport)
		{
			for (int k = 0; k > -this.m_BuildingTemplete.SpaceX; k--)
			{
				int farY = -this.m_BuildingTemplete.SpaceY;
				if (this.FindPathToTeleport(k, farY))
				{
					this.entryTile = Project2App.instance.mapManager.GetTile(this.m_LocatedTile.GetX() + (uint)k, this.m_LocatedTile.GetY() + (uint)farY);
					this.doorTile = Project2App.instance.mapManager.GetTile(this.m_LocatedTile.GetX() + (uint)k, this.m_LocatedTile.GetY() + (uint)farY + 1u);
					break;
				}
			}
		}
		// Fourth side: the column just past the far x edge, at -SpaceX, with the door at -SpaceX +
		// 1. The door and entry tiles are not cleared when no side connects, so they keep the last
		// values found.
		if (!this.isConnectTeleport)
		{
			for (int l = 0; l > -this.m_BuildingTemplete.SpaceY; l--)
			{
				int farX = -this.m_BuildingTemplete.SpaceX;
				if (this.FindPathToTeleport(farX, l))
				{
					this.entryTile = Project2App.instance.mapManager.GetTile(this.m_LocatedTile.GetX() + (uint)farX, this.m_LocatedTile.GetY() + (uint)l);
					this.doorTile = Project2App.instance.mapManager.GetTile(this.m_LocatedTile.GetX() + (uint)farX + 1u, this.m_LocatedTile.GetY() + (uint)l);
					break;
				}
			}
		}
		// Saves the connection flag in the shared record. State changes only outside Build and
		// Upgrade: a connected building becomes Normal, and an unconnected business or defense
		// building becomes Disable. Any other unconnected building keeps its state.
		s_BuildingData.roadConnect = this.isConnectTeleport;
		if (this.m_State != ENUM_BuildingState.ENUM_BuildingState_Build && this.m_State != ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			if (!this.isConnectTeleport)
			{
				if (C_RoleDataEx.IsBizBuildingUnit(this.m_BuildingTemplete.Type) || C_RoleDataEx.IsDefBuildingUnit(this.m_BuildingTemplete.Type))
				{
					this.ChangeState(ENUM_BuildingState.ENUM_BuildingState_Disable);
					return;
				}
			}
			else
			{
				this.ChangeState(ENUM_BuildingState.ENUM_BuildingState_Normal);
			}
		}
	}

	/// <summary>
	/// Probes one offset from the located tile. Only a road tile starts a search. The teleport's
	/// own grid cells are set to GRID_FLAG_NONE for the search, so the target is not blocked, and
	/// are set back to GRID_FLAG_NORMAL afterwards. A FindPath result of 1 counts as a path. Every
	/// call overwrites isConnectTeleport, which is what CheckRoadConnect's loops test.
	/// </summary>
	public bool FindPathToTeleport(int x, int y)
	{
		bool hasPath = false;
		Tile tile = Project2App.instance.mapManager.GetTile(this.m_LocatedTile.GetX() + (uint)x, this.m_LocatedTile.GetY() + (uint)y);
		if (tile != null && tile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
		{
			int startX = (int)(this.m_LocatedTile.GetX() + (uint)x);
			int startY = (int)(this.m_LocatedTile.GetY() + (uint)y);
			Project2App.instance.mapManager.SetAStarStart(startX, startY);
			S_BuildingData s_BuildingData = null;
			switch (Project2App.instance.mapManager.GameMode)
			{
			case ENUM_GameMode.ENUM_GameMode_Manage:
				s_BuildingData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Teleport();
				break;
			case ENUM_GameMode.ENUM_GameMode_Combat:
				s_BuildingData = Project2App.instance.combatManager.DefenseSideRoleData.GetBuildingData_Teleport();
				break;
			case ENUM_GameMode.ENUM_GameMode_Visit:
				s_BuildingData = Project2App.instance.m_VisitSystem.HostRoleData.GetBuildingData_Teleport();
				break;
			}
			// The teleport record is read from the same mode-specific role data as the building's
			// own record.
			Project2App.instance.mapManager.UpdateAStarMapData(s_BuildingData.tmpID, s_BuildingData.x, s_BuildingData.y, MapManager.GridType.GRID_FLAG_NONE);
			Project2App.instance.mapManager.SetAStarTarget(s_BuildingData.x, s_BuildingData.y);
			if (Project2App.instance.mapManager.GetAStar().FindPath() == 1)
			{
				hasPath = true;
			}
			Project2App.instance.mapManager.UpdateAStarMapData(s_BuildingData.tmpID, s_BuildingData.x, s_BuildingData.y, MapManager.GridType.GRID_FLAG_NORMAL);
		}
		if (hasPath)
		{
			this.isConnectTeleport = true;
			return true;
		}
		this.isConnectTeleport = false;
		return false;
	}

	/// <summary>
	/// Works in two phases. The first phase sets the look for newState even when the state is
	/// unchanged, so DeSelect's ChangeState(m_State) can reapply colour and animation. The second
	/// phase runs only on a real change: it writes the state into the record and applies side
	/// effects that depend on the old state. The state info panel in the GUIBuilding window is
	/// reopened at the end when it is showing this building.
	/// </summary>
	public void ChangeState(ENUM_BuildingState newState)
	{
		S_BuildingData s_BuildingData = null;
		switch (Project2App.instance.mapManager.GameMode)
		{
		case ENUM_GameMode.ENUM_GameMode_Manage:
			s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
			break;
		case ENUM_GameMode.ENUM_GameMode_Combat:
			s_BuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[this.m_GUID];
			break;
		case ENUM_GameMode.ENUM_GameMode_Visit:
			s_BuildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[this.m_GUID];
			break;
		}
		if (s_BuildingData == null)
		{
			return;
		}
		// In Manage, a non-decoration record with 0 hp always becomes Destroyed, whatever state
		// was asked for.
		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage && s_BuildingData.hp == 0 && this.m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Deco)
		{
			newState = ENUM_BuildingState.ENUM_BuildingState_Destroyed;
		}
		switch (newState)
		{
		case ENUM_BuildingState.ENUM_BuildingState_Normal:
			this.m_Animator.Sprite.color = new Color(1f, 1f, 1f, 1f);
			// The animator is not played when the template MoveSpeed is exactly 1. For towers with
			// that value, EndRebuilding resumes motion through UnitTower.ContinueRotate instead.
			if (this.m_BuildingTemplete.Attr.MoveSpeed != 1f)
			{
				this.m_Animator.Play();
			}
			if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage || Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
			{
				// Citizens are sent to work on every Normal call, even if the state is unchanged.
				// This requires a finished Init, an initialised map, a business type, no road
				// editing, and an agent manager.
				if (this.m_IsInited && Project2App.instance.mapManager.IsMapInitialed && C_RoleDataEx.IsBizBuildingUnit(this.m_BuildingTemplete.Type) && !Project2App.instance.mapManager.RoadEditMode && Project2App.instance.mapManager.AgentManager != null)
				{
					Project2App.instance.mapManager.AgentManager.SendCitizenToWorking(this);
				}
			}
			break;
		case ENUM_BuildingState.ENUM_BuildingState_Build:
			this.CreateConstructionGraphics();
			this.m_Animator.Stop();
			break;
		case ENUM_BuildingState.ENUM_BuildingState_Upgrade:
			this.CreateConstructionGraphics();
			this.m_Animator.Stop();
			break;
		case ENUM_BuildingState.ENUM_BuildingState_Disable:
			this.m_Animator.Sprite.color = new Color(0.5f, 0.5f, 0.5f, 1f);
			this.m_Animator.Stop();
			break;
		// The Destroyed branch returns here, before the shared record and the GUIBuilding reopen
		// are touched; it only sets m_State. The destroyed look is applied only when arriving from
		// another state, so repeated calls do not restart the animation.
		case ENUM_BuildingState.ENUM_BuildingState_Destroyed:
			if (this.m_State != ENUM_BuildingState.ENUM_BuildingState_Destroyed)
			{
				this.m_Animator.Stop();
				this.SetDestroyedAppearance();
			}
			this.m_State = newState;
			return;
		}
		if (newState == this.m_State)
		{
			return;
		}
		ENUM_BuildingState oldState = this.m_State;
		this.m_State = newState;
		s_BuildingData.state = newState;
		switch (newState)
		{
		case ENUM_BuildingState.ENUM_BuildingState_Normal:
			if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage || Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
			{
				if (this.m_IsInited && Project2App.instance.mapManager.IsMapInitialed && C_RoleDataEx.IsBizBuildingUnit(this.m_BuildingTemplete.Type))
				{
					// On a change to Normal from any state but Destroyed, the business data is
					// reset on the player's or the host's role, unless roads are being edited.
					// Coming back from Destroyed, citizens are sent to work instead.
					if (oldState != ENUM_BuildingState.ENUM_BuildingState_Destroyed)
					{
						if (!Project2App.instance.mapManager.RoadEditMode)
						{
							if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
							{
								Project2App.instance.roleSystem.GetRoleData().ResetBizData(s_BuildingData.guid);
							}
							else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
							{
								Project2App.instance.m_VisitSystem.HostRoleData.ResetBizData(s_BuildingData.guid);
							}
						}
					}
					else if (Project2App.instance.mapManager.AgentManager != null)
					{
						Project2App.instance.mapManager.AgentManager.SendCitizenToWorking(this);
					}
				}
			}
			break;
		case ENUM_BuildingState.ENUM_BuildingState_Build:
		case ENUM_BuildingState.ENUM_BuildingState_Upgrade:
			// Entering Build or Upgrade stops the building's citizens, unless the building is
			// leaving Destroyed.
			if ((Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage || Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit) && this.m_IsInited && Project2App.instance.mapManager.IsMapInitialed && C_RoleDataEx.IsBizBuildingUnit(this.m_BuildingTemplete.Type) && oldState != ENUM_BuildingState.ENUM_BuildingState_Destroyed && Project2App.instance.mapManager.AgentManager != null)
			{
				Project2App.instance.mapManager.AgentManager.StopCitizen(this);
			}
			break;
		case ENUM_BuildingState.ENUM_BuildingState_Disable:
			// On entering Disable, citizens are stopped. In Manage, outside road editing, whatever
			// was produced up to now is harvested before production halts.
			if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage || Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
			{
				if (this.m_IsInited && Project2App.instance.mapManager.IsMapInitialed && C_RoleDataEx.IsBizBuildingUnit(this.m_BuildingTemplete.Type) && oldState != ENUM_BuildingState.ENUM_BuildingState_Destroyed)
				{
					if (Project2App.instance.mapManager.AgentManager != null)
					{
						Project2App.instance.mapManager.AgentManager.StopCitizen(this);
					}
					if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage && !Project2App.instance.mapManager.RoadEditMode)
					{
						this.BusinessHarvest();
					}
				}
			}
			break;
		}
		if (Singleton<GUIBuilding>.instance != null && Singleton<GUIBuilding>.instance.gameObject.activeInHierarchy && Singleton<GUIBuilding>.instance.m_UnitGUID == this.m_GUID)
		{
			Singleton<GUIBuilding>.instance.Reopen();
		}
	}

	/// <summary>
	/// Selection handling differs by mode. Manage opens the building menu or, in road-edit mode,
	/// enables storage and the preview. Combat and Visit only show the attack range and the combat
	/// preview.
	/// </summary>
	public override void OnSelect()
	{
		base.OnSelect();
		switch (Project2App.instance.mapManager.GameMode)
		{
		case ENUM_GameMode.ENUM_GameMode_Manage:
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower || (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && this.m_BuildingTemplete.Attr.Attack > 0))
			{
				this.m_AttackRangeCollider.SetActive(true);
				this.m_AttackRangeCollider.GetComponent<tk2dSprite>().color = new Color32(255, 0, 0, 255);
			}
			else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Teleport)
			{
				// Selecting the teleport sets the map's selecting flag and refreshes business
				// panels, so they show location bonuses, then shows the bonus rings.
				Project2App.instance.mapManager.IsTeleportSelecting = true;
				Project2App.instance.mapManager.UpdateBizBuildingStateInfoPanel();
				this.ShowLocationLV();
			}
			if (!Project2App.instance.mapManager.RoadEditMode)
			{
				GUIHUD.instance.OpenBuildingMenu(this.m_GUID);
				// The state is compared by its numeric value (2 or above). When the
				// BuildingCompleted guide for this template has not been played, it plays and the
				// method returns early. That skips the bunker deploy check and the reset of
				// HoldDeployMode.
				if ((int)this.m_State >= 2 && this.m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Castle && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckCommon(ENUM_UserGuideType.BuildingCompleted, this.m_BuildingTemplete.GetGUID()))
				{
					Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.BuildingCompleted, this.m_BuildingTemplete.GetGUID());
					return;
				}
			}
			else if (this.m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Castle && this.m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Teleport)
			{
				GUIHUD.instance.m_RCStorageButtonDisableMask.SetActive(false);
				GUIHUD.instance.m_RCStorageButton.enabled = true;
			}
			// Pairs with DeSelect: a bunker that was deselected while in deploy mode sets
			// HoldDeployMode, and reselecting it goes straight back into deploy mode. The flag is
			// cleared after every other Manage selection.
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker && Project2App.instance.mapManager.HoldDeployMode)
			{
				Project2App.instance.mapManager.EnterDeployMode(this.m_GUID, true);
			}
			Project2App.instance.mapManager.HoldDeployMode = false;
			if (Project2App.instance.mapManager.RoadEditMode && this.m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Teleport)
			{
				this.OpenCombatPreviewPanel();
			}
			break;
		case ENUM_GameMode.ENUM_GameMode_Combat:
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower || (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && this.m_BuildingTemplete.Attr.Attack > 0))
			{
				this.ShowAttackRangeCollider(true);
			}
			this.OpenCombatPreviewPanel();
			break;
		case ENUM_GameMode.ENUM_GameMode_Visit:
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower || (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && this.m_BuildingTemplete.Attr.Attack > 0))
			{
				this.ShowAttackRangeCollider(true);
			}
			this.OpenCombatPreviewPanel();
			break;
		}
	}

	/// <summary>
	/// Returns false only when a bunker is deselected while in deploy mode. In that case it sets
	/// HoldDeployMode, leaves deploy mode and skips the remaining cleanup. Every other path returns
	/// true.
	/// </summary>
	public virtual bool DeSelect()
	{
		base.DeSelect();
		switch (Project2App.instance.mapManager.GameMode)
		{
		case ENUM_GameMode.ENUM_GameMode_Manage:
			GUIHUD.instance.CloseBuildingMenu();
			// Re-applying the current state restores the sprite colour and animation that
			// selection may have changed.
			this.ChangeState(this.m_State);
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower || (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && this.m_BuildingTemplete.Attr.Attack > 0))
			{
				this.m_AttackRangeCollider.SetActive(false);
			}
			else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Teleport)
			{
				Project2App.instance.mapManager.IsTeleportSelecting = false;
				this.HideLocationLV();
				if (!Project2App.instance.mapManager.RoadEditMode)
				{
					Project2App.instance.mapManager.UpdateBizBuildingStateInfoPanel();
				}
			}
			this.m_LocatedTile.IsOnSelect = false;
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker && Project2App.instance.mapManager.IsDeployMode())
			{
				Project2App.instance.mapManager.HoldDeployMode = true;
				Project2App.instance.mapManager.ExitDeployMode();
				return false;
			}
			if (Project2App.instance.mapManager.RoadEditMode && this.m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Teleport)
			{
				Singleton<CombatPreviewPanel>.instance.ClosePanel();
			}
			if (Project2App.instance.mapManager.RoadEditMode)
			{
				GUIHUD.instance.m_RCStorageButtonDisableMask.SetActive(true);
				GUIHUD.instance.m_RCStorageButton.enabled = false;
			}
			break;
		case ENUM_GameMode.ENUM_GameMode_Combat:
		{
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower || (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && this.m_BuildingTemplete.Attr.Attack > 0))
			{
				this.ShowAttackRangeCollider(false);
				this.m_AttackRangeCollider.GetComponent<Renderer>().enabled = false;
			}
			Singleton<CombatPreviewPanel>.instance.ClosePanel();
			// In Combat the saved record state is reapplied rather than m_State, so the defending
			// side's record decides the look.
			S_BuildingData s_BuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[this.m_GUID];
			this.ChangeState(s_BuildingData.state);
			break;
		}
		case ENUM_GameMode.ENUM_GameMode_Visit:
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower || (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && this.m_BuildingTemplete.Attr.Attack > 0))
			{
				this.m_AttackRangeCollider.SetActive(false);
			}
			Singleton<CombatPreviewPanel>.instance.ClosePanel();
			break;
		}
		return true;
	}

	/// <summary>
	/// Takes now from the corrected clock, UtcNow plus CorrectionTime, and subtracts elapsed time
	/// from the required time. A start at 10:00:00 with 1 h required, checked at 10:20:00, gives
	/// 00:40:00. The result goes negative once elapsed time passes the required time. It is cached
	/// for BuildLeftTime before formatting.
	/// </summary>
	public string CacluLeftTime(DateTime beginTime, TimeSpan requiredTime)
	{
		DateTime now = DateTime.UtcNow + Project2App.instance.CorrectionTime;
		this.m_BuildLeftTime = requiredTime - (now - beginTime);
		return WelriNia.TimeSpanToString(this.m_BuildLeftTime);
	}

	/// <summary>
	/// Set by CheckRoadConnect when a side connects; null until the first connection is found.
	/// </summary>
	public Tile GetDoorTile()
	{
		return this.doorTile;
	}

	public Tile GetEntryTile()
	{
		return this.entryTile;
	}

	public void OnClickResourceIcon(tk2dUIItem clickedUIItem)
	{
		this.BusinessHarvest();
	}

	public void OnClickGuildIcon(tk2dUIItem clickedUIItem)
	{
		Singleton<GUIBuilding>.instance.Open(this.m_GUID);
		Singleton<GUIGuildMenu>.instance.OpenEX();
		Singleton<GUIGuildMenu>.instance.SwitchToogleTag(ENUM_GUILD_TAG_TYPE.GUILD_MERCENARY);
	}

	/// <summary>
	/// Ignores totals of 0 or less. The floating text is created on first use just under the top of
	/// the untrimmed sprite and reused afterwards. It rises 50 units over 1.2 s, starting from
	/// wherever it was last parked. The number uses group separators for the current culture, so
	/// 1234567 becomes "1,234,567" under English settings.
	/// </summary>
	public void ShowCollectNumber(int number)
	{
		if (number <= 0)
		{
			return;
		}
		if (this.resourceCollectNumberText == null)
		{
			this.resourceCollectNumberText = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Tiles/ResourceCollectNumberText");
			this.resourceCollectNumberText.transform.parent = base.transform;
			this.resourceCollectNumberText.transform.position = new Vector3(base.transform.position.x, base.transform.position.y + this.m_Animator.Sprite.GetUntrimmedBounds().size.y - 10f, -50.1f);
		}
		this.resourceCollectNumberText.SetActive(true);
		this.resourceCollectNumberText.GetComponent<TextMeshPro>().text = string.Format("{0:N0}", number);
		iTween.MoveTo(this.resourceCollectNumberText, iTween.Hash(new object[]
		{
			"x",
			this.resourceCollectNumberText.transform.position.x,
			"y",
			this.resourceCollectNumberText.transform.position.y + 50f,
			"time",
			1.2f,
			"easetype",
			iTween.EaseType.linear,
			"oncomplete",
			"OnCollectNumberToDest",
			"oncompletetarget",
			base.gameObject
		}));
	}

	/// <summary>
	/// iTween completion callback, found by name on the building's GameObject. It parks the text 30
	/// above the sprite top at z -200.1 and hides it; the next ShowCollectNumber starts its rise
	/// from there.
	/// </summary>
	public void OnCollectNumberToDest()
	{
		if (this.resourceCollectNumberText == null)
		{
			this.resourceCollectNumberText = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Tiles/ResourceCollectNumberText");
			this.resourceCollectNumberText.transform.parent = base.transform;
			this.resourceCollectNumberText.transform.position = new Vector3(base.transform.position.x, base.transform.position.y + this.m_Animator.Sprite.GetUntrimmedBounds().size.y - 10f, -50.1f);
		}
		this.resourceCollectNumberText.transform.position = new Vector3(base.transform.position.x, base.transform.position.y + this.m_Animator.Sprite.GetUntrimmedBounds().size.y + 30f, -200.1f);
		this.resourceCollectNumberText.SetActive(false);
	}

	/// <summary>
	/// False for buildings without both icons, which means non-business buildings. Otherwise it
	/// reports only the collect icon, not the storage-full icon.
	/// </summary>
	public bool IsResourceIconActive()
	{
		return !(this.m_ResourceIcon == null) && !(this.m_ResourceFilledIcon == null) && this.m_ResourceIcon.activeInHierarchy;
	}

	/// <summary>
	/// The icon count is floor(log8(income)^2 / 1.5), clamped to 1..100. Income 4096 gives log8 =
	/// 4, then 16 / 1.5 = 10.67, so 10 icons. Income 8 gives 0.67, which is raised to 1. The first
	/// icon appears at once with first set to true; the rest follow by Invoke at 0.05 s steps.
	/// </summary>
	private void BeginShowResourceAnimation(int income)
	{
		if (income <= 0)
		{
			return;
		}
		int iconCount = (int)(Mathf.Log(income, 8f) * (Mathf.Log(income, 8f) / 1.5f));
		if (iconCount <= 0)
		{
			iconCount = 1;
		}
		else if (iconCount > 100)
		{
			iconCount = 100;
		}
		this.ShowResourceAnimation(true);
		for (int i = 1; i < iconCount; i++)
		{
			base.Invoke("ShowResourceAnimation", i * 0.05f);
		}
	}

	private void ShowResourceAnimation()
	{
		this.ShowResourceAnimation(false);
	}

	/// <summary>
	/// Called only for Gold and SP buildings, because only those types pick a particle prefab. The
	/// icon starts at mid-sprite height with jitter of -5 to 4 on each axis, since Random.Range
	/// excludes its int maximum. It flies to the matching HUD icon with that HUD's effect callback.
	/// </summary>
	private void ShowResourceAnimation(bool first)
	{
		GameObject iconPrefab = null;
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
		{
			iconPrefab = Singleton<PrefabManager>.instance.Load("Prefabs/Effect/Gold_PL");
		}
		else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
		{
			iconPrefab = Singleton<PrefabManager>.instance.Load("Prefabs/Effect/Soul_PL");
		}
		GameObject icon = UnityEngine.Object.Instantiate<GameObject>(iconPrefab);
		icon.transform.parent = base.transform;
		Vector3 position = new Vector3(base.transform.position.x, base.transform.position.y + this.m_Animator.Sprite.GetBounds().size.y / 2f, -52f);
		position.x += (float)UnityEngine.Random.Range(-5, 5);
		position.y += (float)UnityEngine.Random.Range(-5, 5);
		icon.transform.position = position;
		ResourceIconAnimator iconAnimator = icon.GetComponent<ResourceIconAnimator>();
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
		{
			iconAnimator.Init(GUIHUD.instance.GetGoldIconTransform(), 800f, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, new Action<bool, int>(GUIHUD.instance.ShowGoldIconEffect), true);
		}
		else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
		{
			iconAnimator.Init(GUIHUD.instance.GetSoulIconTransform(), 800f, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, new Action<bool, int>(GUIHUD.instance.ShowSPIconEffect), true);
		}
		// Passes the first flag and the total as it was before the harvest. BusinessHarvest sets
		// m_TempResourceCount just before crediting the income.
		iconAnimator.BoolAttrib = first;
		iconAnimator.IntAttrib = this.m_TempResourceCount;
		icon.SetActive(true);
	}

	/// <summary>
	/// Returns true only when the building already had 0 hp or less on entry. Every other path
	/// returns false, including the hit that destroys it. Attack comes from the attacking side's
	/// citizen formula, or from the skill's Effect_Power for a player attack. Defense always comes
	/// from the defending side.
	/// </summary>
	public bool BeAttack(ENUM_AttackerType attackerType, int attackerGUID, int skillID, bool isAreaDamage, float damageScale)
	{
		bool result = false;
		S_BuildingCombatData buildingCombatData = Project2App.instance.combatManager.GetBuildingCombatData(this.m_GUID);
		if (buildingCombatData == null)
		{
			return result;
		}
		if (buildingCombatData.hp <= 0)
		{
			return true;
		}
		S_Skill_Tmp skillTemplete = GameDataDB.SkillDB.GetData(skillID);
		if (skillTemplete == null)
		{
			Debug.LogError("skillTemplete == null");
			return false;
		}
		int attack = 0;
		bool isTargetGround = false;
		if (this.m_BuildingTemplete.FormType == ENUM_FormType.ENUM_FormType_Ground)
		{
			isTargetGround = true;
		}
		if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
		{
			// UsePveBarrackFlag swaps which role data holds the attacking citizens, and which role
			// computes attack and damage, to the defending side.
			if (!Project2App.instance.combatManager.UsePveBarrackFlag)
			{
				attack = Project2App.instance.combatManager.OffenseSideRoleData.CalFinalAttack_Citizen(attackerGUID, skillID, isTargetGround);
			}
			else
			{
				attack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Citizen(attackerGUID, skillID, isTargetGround);
			}
		}
		else if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Player)
		{
			attack = skillTemplete.Effect_Power;
		}
		int defense = 0;
		bool isAttackerGround = false;
		S_Citizen_Tmp attackerTemplete = null;
		if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
		{
			S_CitizenData attackerData = null;
			if (!Project2App.instance.combatManager.UsePveBarrackFlag)
			{
				attackerData = Project2App.instance.combatManager.OffenseSideRoleData.citizenData[attackerGUID];
			}
			else
			{
				attackerData = Project2App.instance.combatManager.DefenseSideRoleData.citizenData[attackerGUID];
			}
			if (attackerData == null)
			{
				Debug.Log("attackerData == null");
				return false;
			}
			attackerTemplete = GameDataDB.CitizenDB.GetData(attackerData.tmpID);
			if (attackerTemplete == null)
			{
				Debug.Log("attackerTemplete == null");
				return false;
			}
			if (attackerTemplete.FormType == ENUM_FormType.ENUM_FormType_Ground)
			{
				isAttackerGround = true;
			}
		}
		else if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Player)
		{
			isAttackerGround = true;
		}
		defense = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalDefense_Building(this.m_GUID, skillID, isAttackerGround);
		int damage = 0;
		// Damage is computed by CalDamage and then halved for area hits with integer division.
		// Next it is scaled and truncated: 101 becomes 50 for an area hit, and 50 times 1.5 gives
		// 75. Attacker GUID 90001 skips this and deals raw attack.
		damage = ((!Project2App.instance.combatManager.UsePveBarrackFlag) ? Project2App.instance.combatManager.OffenseSideRoleData.CalDamage(attack, defense) : Project2App.instance.combatManager.DefenseSideRoleData.CalDamage(attack, defense));
		if (isAreaDamage)
		{
			damage /= 2;
		}
		damage = (int)(damage * damageScale);
		if (attackerGUID == 90001)
		{
			damage = attack;
		}
		// Clamped to the remaining hp, so hp stops at exactly 0: with 40 hp left, a hit of 75
		// deals 40.
		if (damage >= buildingCombatData.hp)
		{
			damage = buildingCombatData.hp;
		}
		buildingCombatData.hp -= damage;
		string logText = string.Empty;
		if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
		{
			if (!isAreaDamage)
			{
				logText = string.Concat(new object[]
				{
					"進攻方",
					attackerGUID,
					attackerTemplete.VocName_CH,
					" 攻擊 "
				});
			}
			else
			{
				logText = string.Concat(new object[]
				{
					"進攻方",
					attackerGUID,
					attackerTemplete.VocName_CH,
					" 範圍攻擊 "
				});
			}
		}
		else if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Player)
		{
			logText = "進攻方 神力 範圍攻擊 ";
		}
		logText = string.Concat(new object[]
		{
			logText,
			this.m_BuildingTemplete.Name_CH,
			", 造成",
			damage,
			"點傷害, 剩餘",
			buildingCombatData.hp,
			"點血."
		});
		logText = string.Concat(new object[]
		{
			logText,
			"\n使用: ",
			skillTemplete.Name_CH,
			", 攻擊者最終攻擊力: ",
			attack,
			", 受擊者最終防禦力: ",
			defense
		});
		ZalleNo.Log(MsgLv.ENUM_Combat, logText, new object[0]);
		// Damage is totalled per attacker GUID. An existing attacker keeps accumulating. A new
		// attacker is recorded only while the table holds fewer than COMBAT_DAMAGELISTSIZE_MAX
		// entries; later newcomers' damage is dealt but not recorded.
		S_UnderAttackData s_UnderAttackData;
		if (this.UnderAtkData.ContainsKey(attackerGUID))
		{
			this.UnderAtkData[attackerGUID].totalDmg += damage;
		}
		else if (this.UnderAtkData.Count < GameDefine.COMBAT_DAMAGELISTSIZE_MAX)
		{
			s_UnderAttackData = new S_UnderAttackData();
			s_UnderAttackData.attackType = attackerType;
			s_UnderAttackData.guid = attackerGUID;
			s_UnderAttackData.totalDmg = damage;
			this.UnderAtkData.Add(attackerGUID, s_UnderAttackData);
		}
		// The preview panel is updated before destruction is handled. The bar ratio is hp / MaxHP,
		// for example 300 / 1200 = 0.25; a ratio of 0 hides the bar.
		this.UpdatePreviewPanelHpOnBattel();
		if (buildingCombatData.hp <= 0)
		{
			this.OnBeDestroy();
		}
		this.UpdateBuildHpBar((float)buildingCombatData.hp / (float)this.m_BuildingTemplete.Attr.MaxHP);
		// The skill's hit effect spawns at the building centre with ±10 jitter and is destroyed
		// after 3 s. Its sound plays only when the prefab loads.
		if (skillTemplete.Effect_ResID != null)
		{
			Vector3 position = base.transform.position;
			position.y += (float)((int)((float)this.m_BuildingTemplete.SpaceY / 2f * 48f));
			position.x += (float)UnityEngine.Random.Range(-10, 10);
			position.y += (float)UnityEngine.Random.Range(-10, 10);
			position.z += -0.0001f;
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("Prefabs/Effect/");
			stringBuilder.Append(skillTemplete.Effect_ResID.ToString());
			GameObject effectPrefab = Singleton<PrefabManager>.instance.Load(stringBuilder.ToString());
			if (effectPrefab == null)
			{
				Debug.LogError("擊中特效不存在: " + stringBuilder.ToString());
			}
			else
			{
				GameObject effect = UnityEngine.Object.Instantiate<GameObject>(effectPrefab);
				effect.transform.position = position;
				UnityEngine.Object.Destroy(effect, 3f);
				if (skillTemplete.Effect_Sound != null)
				{
					SoundEffect.PlayOneShot(skillTemplete.Effect_Sound);
				}
			}
		}
		// The generic hit effect picks BuildingHit1, BuildingHit2 or BuildingHit3, because
		// Random.Range(1, 4) excludes 4. Its jitter scales with the footprint: ±10 for a 2-wide
		// building.
		Vector3 hitPosition = base.transform.position;
		hitPosition.y += (float)((int)((float)this.m_BuildingTemplete.SpaceY / 2f * 48f));
		hitPosition.x += (float)UnityEngine.Random.Range(-5 * this.m_BuildingTemplete.SpaceX, 5 * this.m_BuildingTemplete.SpaceX);
		hitPosition.y += (float)UnityEngine.Random.Range(-5 * this.m_BuildingTemplete.SpaceY, 5 * this.m_BuildingTemplete.SpaceY);
		hitPosition.z += -0.0001f;
		StringBuilder hitEffectPath = new StringBuilder();
		hitEffectPath.Append("Prefabs/Effect/BuildingHit");
		hitEffectPath.Append(UnityEngine.Random.Range(1, 4).ToString());
		GameObject hitEffectPrefab = Singleton<PrefabManager>.instance.Load(hitEffectPath.ToString());
		if (hitEffectPrefab == null)
		{
			Debug.LogError("建築物受擊特效不存在: " + hitEffectPath.ToString());
		}
		else
		{
			GameObject hitEffect = UnityEngine.Object.Instantiate<GameObject>(hitEffectPrefab);
			hitEffect.transform.position = hitPosition;
			UnityEngine.Object.Destroy(hitEffect, 3f);
		}
		return result;
	}

	/// <summary>
	/// Creates the bar on demand. Any positive ratio shows it; 0 or less hides it.
	/// </summary>
	private void UpdateBuildHpBar(float newValue)
	{
		this.CheckCreatBuildHpBar();
		if (newValue > 0f)
		{
			this.guiHPBar.Value = newValue;
			this.guiHPBar.gameObject.SetActive(true);
			return;
		}
		this.guiHPBar.gameObject.SetActive(false);
	}

	/// <summary>
	/// Builds the bar once, from the HUD's building bar in Manage or the fight HUD's bar in Combat.
	/// The bar sits 10 above the sprite top, its highlight is tinted red, and it starts full and
	/// hidden.
	/// </summary>
	private void CheckCreatBuildHpBar()
	{
		if (this.guiHPBar == null)
		{
			GameObject hpBar = null;
			if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
			{
				hpBar = UnityEngine.Object.Instantiate<GameObject>(GUIHUD.instance.GetBuildingHPBar());
			}
			else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
			{
				hpBar = UnityEngine.Object.Instantiate<GameObject>(GUIHUDFight.instance.m_BuildingHPBarRefObj);
			}
			hpBar.transform.parent = base.transform;
			hpBar.transform.position = new Vector3(base.transform.position.x, base.transform.position.y + this.m_Animator.Sprite.GetBounds().size.y + 10f, -50f);
			hpBar.transform.Find("Background/ProgressBarHighlight").gameObject.GetComponent<tk2dClippedSprite>().color = new Color(1f, 0f, 0f, 1f);
			this.guiHPBar = hpBar.GetComponent<tk2dUIProgressBar>();
			this.guiHPBar.Value = 1f;
			this.guiHPBar.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Does nothing but hide the bar while hp is still above 0, so only a building already at 0
	/// goes through destruction. Calls from BeAttack and Kill both set hp to 0 first.
	/// </summary>
	public void OnBeDestroy()
	{
		S_BuildingCombatData buildingCombatData = Project2App.instance.combatManager.GetBuildingCombatData(this.m_GUID);
		if (buildingCombatData == null)
		{
			return;
		}
		if (buildingCombatData.hp > 0)
		{
			this.HideHPBar();
			return;
		}
		int totalDamage = 0;
		foreach (KeyValuePair<int, S_UnderAttackData> current in this.UnderAtkData)
		{
			totalDamage += current.Value.totalDmg;
		}
		// A replay key records the destruction time relative to the combat start. Keys are
		// recorded only while not replaying, so a replay does not add to its own data.
		if (!Project2App.instance.combatManager.IsReplayMode)
		{
			ReplayKeyData replayKeyData = new ReplayKeyData();
			replayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
			replayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_DefenseBuildingDestroyed;
			replayKeyData.guid = this.m_GUID;
			Project2App.instance.combatManager.AddReplayKeyData(replayKeyData);
		}
		buildingCombatData.hp = 0;
		S_BuildingData s_BuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[this.m_GUID];
		// Loot updates the HUD with the opponent's remaining amount before and after this
		// building's share. With resGold 10000, 2000 already taken and 500 in this building, it
		// moves from 8000 to 7500.
		if (buildingCombatData.resGold > 0)
		{
			int gotedGold = Project2App.instance.combatManager.GetCombatData().gotedGold;
			Project2App.instance.combatManager.AddGotedGold(buildingCombatData.resGold);
			int newGotedGold = Project2App.instance.combatManager.GetCombatData().gotedGold;
			GUIHUDFight.instance.UpdateOpponentGoldNumber(Project2App.instance.combatManager.GetCombatData().resGold - gotedGold, Project2App.instance.combatManager.GetCombatData().resGold - newGotedGold);
		}
		if (buildingCombatData.resSP > 0)
		{
			int gotedSP = Project2App.instance.combatManager.GetCombatData().gotedSP;
			Project2App.instance.combatManager.AddGotedSP(buildingCombatData.resSP);
			int newGotedSP = Project2App.instance.combatManager.GetCombatData().gotedSP;
			GUIHUDFight.instance.UpdateOpponentSPNumber(Project2App.instance.combatManager.GetCombatData().resSP - gotedSP, Project2App.instance.combatManager.GetCombatData().resSP - newGotedSP);
		}
		this.ShowCollectNumber(buildingCombatData.resGold + buildingCombatData.resSP);
		// Marks the record and the local state Destroyed together, then notifies the combat
		// manager.
		s_BuildingData.state = ENUM_BuildingState.ENUM_BuildingState_Destroyed;
		this.m_State = ENUM_BuildingState.ENUM_BuildingState_Destroyed;
		this.NotifyBuildingBeDestroy();
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower || (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && this.m_BuildingTemplete.Attr.Attack > 0))
		{
			this.m_Animator.Sprite.color = new Color(1f, 1f, 1f, 1f);
			// Removes the tower's AI component so a destroyed tower stops attacking. The colour is
			// set back to plain white first.
			UnityEngine.Object.Destroy(base.GetComponent<AIDefenseTower>());
		}
		Vector3 position = base.transform.position;
		position.z += -0.0001f;
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("Prefabs/Effect/BuildingDestruction");
		stringBuilder.Append(this.m_BuildingTemplete.SpaceX.ToString());
		stringBuilder.Append("x");
		stringBuilder.Append(this.m_BuildingTemplete.SpaceY.ToString());
		// Prefab path built from the footprint: a 3 by 3 building loads
		// "Prefabs/Effect/BuildingDestruction3x3". The destruction sound plays only if that prefab
		// exists.
		GameObject effectPrefab = Resources.Load(stringBuilder.ToString()) as GameObject;
		if (effectPrefab == null)
		{
			Debug.LogError("建築物毀壞特效不存在: " + stringBuilder.ToString());
		}
		else
		{
			GameObject effect = UnityEngine.Object.Instantiate<GameObject>(effectPrefab);
			effect.transform.position = position;
			UnityEngine.Object.Destroy(effect, 3f);
			Project2App.PlaySoundEffectOneShotByGUID(20206);
		}
		// Loot bursts: a castle always spawns both the gold and the soul 3x3 bursts, while Gold
		// and SP buildings load a burst sized to their own footprint.
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle || this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold || this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
		{
			Vector3 hitPosition = base.transform.position;
			hitPosition.y += (float)((int)((float)this.m_BuildingTemplete.SpaceY / 2f * 48f));
			hitPosition.x += (float)UnityEngine.Random.Range(-5 * this.m_BuildingTemplete.SpaceX, 5 * this.m_BuildingTemplete.SpaceX);
			hitPosition.y += (float)UnityEngine.Random.Range(-5 * this.m_BuildingTemplete.SpaceY, 5 * this.m_BuildingTemplete.SpaceY);
			hitPosition.z += -0.0001f;
			StringBuilder hitEffectPath = new StringBuilder();
			switch (this.m_BuildingTemplete.Type)
			{
			case ENUM_UnitType.ENUM_UnitType_Castle:
			{
				GameObject goldHitEffect = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Effect/BuildingHitGold3x3");
				goldHitEffect.transform.position = hitPosition;
				UnityEngine.Object.Destroy(goldHitEffect, 3f);
				GameObject soulHitEffect = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Effect/BuildingHitSoul3x3");
				soulHitEffect.transform.position = hitPosition;
				UnityEngine.Object.Destroy(soulHitEffect, 3f);
				break;
			}
			case ENUM_UnitType.ENUM_UnitType_Gold:
			{
				hitEffectPath.Append("Prefabs/Effect/BuildingHitGold");
				hitEffectPath.Append(this.m_BuildingTemplete.SpaceX.ToString());
				hitEffectPath.Append("x");
				hitEffectPath.Append(this.m_BuildingTemplete.SpaceY.ToString());
				GameObject hitEffectPrefab = Singleton<PrefabManager>.instance.Load(hitEffectPath.ToString());
				if (hitEffectPrefab == null)
				{
					Debug.LogError("建築物受擊特效不存在: " + hitEffectPath.ToString());
				}
				else
				{
					GameObject hitEffect = UnityEngine.Object.Instantiate<GameObject>(hitEffectPrefab);
					hitEffect.transform.position = hitPosition;
					UnityEngine.Object.Destroy(hitEffect, 3f);
				}
				break;
			}
			case ENUM_UnitType.ENUM_UnitType_SP:
			{
				hitEffectPath.Append("Prefabs/Effect/BuildingHitSoul");
				hitEffectPath.Append(this.m_BuildingTemplete.SpaceX.ToString());
				hitEffectPath.Append("x");
				hitEffectPath.Append(this.m_BuildingTemplete.SpaceY.ToString());
				GameObject hitEffectPrefab = Singleton<PrefabManager>.instance.Load(hitEffectPath.ToString());
				if (hitEffectPrefab == null)
				{
					Debug.LogError("建築物受擊特效不存在: " + hitEffectPath.ToString());
				}
				else
				{
					GameObject hitEffect = UnityEngine.Object.Instantiate<GameObject>(hitEffectPrefab);
					hitEffect.transform.position = hitPosition;
					UnityEngine.Object.Destroy(hitEffect, 3f);
				}
				break;
			}
			}
		}
		this.SetDestroyedAppearance();
		Singleton<TargetingIndicator>.instance.OnBuildBeDestroy(base.transform);
		// Stops any iTween running on the main camera before shaking it, so shakes do not stack.
		iTween.Stop(Camera.main.gameObject);
		iTween.ShakePosition(Camera.main.gameObject, iTween.Hash(new object[]
		{
			"amount",
			new Vector3(10f, 10f, 10f),
			"time",
			0.5f
		}));
		if (this.OnBeDestroyCallBack != null)
		{
			this.OnBeDestroyCallBack();
		}
		this.HideHPBar();
	}

	/// <summary>
	/// Forces destruction outside the damage path. It does nothing without combat data or when hp
	/// is already 0, so the building cannot be destroyed twice.
	/// </summary>
	public void Kill()
	{
		S_BuildingCombatData buildingCombatData = Project2App.instance.combatManager.GetBuildingCombatData(this.m_GUID);
		if (buildingCombatData == null)
		{
			return;
		}
		if (buildingCombatData.hp <= 0)
		{
			return;
		}
		buildingCombatData.hp = 0;
		this.OnBeDestroy();
	}

	private void HideHPBar()
	{
		this.CheckCreatBuildHpBar();
		this.guiHPBar.gameObject.SetActive(false);
	}

	private void NotifyBuildingBeDestroy()
	{
		Project2App.instance.combatManager.OnBuildingBeDestroy(this.m_GUID);
	}

	/// <summary>
	/// The touch effect is placed at the located tile, raised SpaceY / 2 * 48, with z just in front
	/// of that tile's first layer. It is destroyed after 3 s.
	/// </summary>
	public void PlayTouchEffect(int skillID)
	{
		S_Skill_Tmp skillTemplete = GameDataDB.SkillDB.GetData(skillID);
		if (skillTemplete == null)
		{
			Debug.LogError("skillTemplete == null");
			return;
		}
		if (skillTemplete.Touch_ResID != null)
		{
			Vector3 position = this.m_LocatedTile.transform.position;
			position.y += (float)((int)((float)this.m_BuildingTemplete.SpaceY / 2f * 48f));
			position.z = this.m_LocatedTile.GetLayer1().transform.position.z - 0.001f;
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("Prefabs/Effect/");
			stringBuilder.Append(skillTemplete.Touch_ResID.ToString());
			GameObject effectPrefab = Resources.Load(stringBuilder.ToString()) as GameObject;
			if (effectPrefab == null)
			{
				Debug.LogError("觸發特效不存在: " + stringBuilder.ToString());
			}
			else
			{
				GameObject effect = UnityEngine.Object.Instantiate<GameObject>(effectPrefab);
				effect.transform.position = position;
				UnityEngine.Object.Destroy(effect, 3f);
				if (skillTemplete.Touch_Sound != null)
				{
					SoundEffect.PlayOneShot(skillTemplete.Touch_Sound);
				}
			}
		}
	}

	/// <summary>
	/// Centre used by the effect and range code: origin plus SpaceY / 2 * 48 in y, so SpaceY 2 adds
	/// 48.
	/// </summary>
	public Vector3 GetBuildingCenterPosition()
	{
		Vector3 position = base.transform.position;
		position.y += (float)this.m_BuildingTemplete.SpaceY / 2f * 48f;
		return position;
	}

	/// <summary>
	/// The state is set to Normal before CheckRoadConnect, because the road check changes state
	/// only outside Build and Upgrade; it may then switch the building to Disable. The business
	/// reset runs only if the building is still Normal after that check. A worker is released back
	/// to the player.
	/// </summary>
	public virtual void BuildingComplete()
	{
		if (this.m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Deco)
		{
			this.ChangeState(ENUM_BuildingState.ENUM_BuildingState_Normal);
			if (Project2App.instance.mapManager.RoadEditMode)
			{
				// While roads are being edited, the map's copy of the record is also set to
				// Normal, so the copy matches when editing ends.
				Project2App.instance.mapManager.GetBuildingDataCopy(this.m_GUID).state = ENUM_BuildingState.ENUM_BuildingState_Normal;
			}
			this.CheckRoadConnect();
			if (this.m_State == ENUM_BuildingState.ENUM_BuildingState_Normal && C_RoleDataEx.IsBizBuildingUnit(this.m_BuildingTemplete.Type))
			{
				Project2App.instance.roleSystem.GetRoleData().ResetBizData(this.m_GUID);
			}
			Project2App.instance.roleSystem.SetTemp_leftWorkerCount(true);
			if (Project2App.instance.mapManager.AgentManager != null)
			{
				Project2App.instance.mapManager.AgentManager.WorkerFinishWorking(this);
			}
		}
		else
		{
			// Decorations skip ChangeState and the road check; both the local state and the record
			// are set directly.
			this.m_State = ENUM_BuildingState.ENUM_BuildingState_Normal;
			Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID].state = ENUM_BuildingState.ENUM_BuildingState_Normal;
		}
		if (GUIHUD.instance.IsBuildingMenuOpen() && Singleton<GUIBuilding>.instance.m_UnitGUID == this.m_GUID)
		{
			GUIHUD.instance.OpenBuildingMenu(this.m_GUID);
		}
		if (this.m_GUID == GameDefine.MAP_BUILDING_CASTLE_GUID)
		{
			Project2App.instance.mapManager.OnCastleUpgradeComplete();
		}
		this.RemoveConstructionGraphics();
		this.ShowBuildUpgradeCompleteEffect();
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle)
		{
			GUIHUD.instance.ShowCastleGuide(this.m_BuildingTemplete.GetGUID());
		}
		this.CheckShowToturialGraphics();
		int nowGuideID = Singleton<GUIUserGuide>.instance.GetNowGuideID();
		// When the running user guide is one of these two ids, the guide is advanced and closed,
		// and its base GUI is shown again.
		if (nowGuideID == 356 || nowGuideID == 357)
		{
			Singleton<GUIUserGuide>.instance.UpdateNextTypeCheckFlagGuideGUID();
			Singleton<GUIUserGuide>.instance.InitNextGuideID();
			Singleton<GUIUserGuide>.instance.Close();
			Singleton<GUIUserGuide>.instance.m_BaseGUI.gameObject.SetActive(true);
		}
	}

	public virtual void BuildCancel()
	{
		Project2App.instance.mapManager.BuildingCancel(this.m_GUID);
	}

	/// <summary>
	/// Duration is sqrt(MaxHP / 5000) * 6.5 + 1.5, clamped to 2..8 s. MaxHP 1250 gives 0.5 * 6.5 +
	/// 1.5 = 4.75 s; 5000 gives 8 s; anything larger is clamped to 8. The bar fills from 0 to 1
	/// while its highlight fades from magenta to white, and EndRebuilding runs when the fill tween
	/// completes.
	/// </summary>
	public void StartRebuilding()
	{
		this.CheckCreatBuildHpBar();
		float duration = Mathf.Pow(this.m_BuildingTemplete.Attr.MaxHP / 5000f, 0.5f) * 6.5f + 1.5f;
		duration = Mathf.Clamp(duration, 2f, 8f);
		this.guiHPBar.gameObject.SetActive(true);
		this.guiHPBar.Value = 0f;
		DOTween.To(() => this.guiHPBar.Value, delegate(float x)
		{
			this.guiHPBar.Value = x;
		}, 1f, duration).SetEase(Ease.Linear).OnComplete(new TweenCallback(this.EndRebuilding));
		tk2dClippedSprite sprite = this.guiHPBar.transform.Find("Background/ProgressBarHighlight").gameObject.GetComponent<tk2dClippedSprite>();
		sprite.color = new Color(1f, 0f, 1f, 1f);
		DOTween.To(() => sprite.color, delegate(Color x)
		{
			sprite.color = x;
		}, new Color(1f, 1f, 1f, 1f), duration).SetEase(Ease.Linear);
		// Each start raises the map's rebuild count, and each EndRebuilding lowers it. The map
		// flag clears only when the last rebuild finishes.
		Project2App.instance.mapManager.IsMapRebuilding = true;
		Project2App.instance.mapManager.MapRebuildingCount++;
		this.m_IsRebuilding = true;
	}

	/// <summary>
	/// Works only in Manage; other modes return with the count untouched. Restoring hp to MaxHP
	/// before ChangeState keeps the 0-hp rule from forcing Destroyed again.
	/// </summary>
	public void EndRebuilding()
	{
		Building building = this;
		S_BuildingData s_BuildingData = null;
		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		{
			s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
		}
		if (s_BuildingData == null)
		{
			return;
		}
		this.CheckCreatBuildHpBar();
		s_BuildingData.hp = this.m_BuildingTemplete.Attr.MaxHP;
		this.guiHPBar.gameObject.SetActive(false);
		this.SetNormalAppearance();
		// Towers whose MoveSpeed is 1 must be UnitTower instances; otherwise this cast throws
		// InvalidCastException.
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower && this.m_BuildingTemplete.Attr.MoveSpeed == 1f)
		{
			((UnitTower)building).ContinueRotate();
		}
		this.ChangeState(s_BuildingData.state);
		this.m_IsRebuilding = false;
		Project2App.instance.mapManager.MapRebuildingCount--;
		// When the last rebuild in progress ends, the count is floored at 0, the map flag is
		// cleared, BuildingRepair is sent once, and the build menu slots are refreshed if that
		// window is open.
		if (Project2App.instance.mapManager.MapRebuildingCount <= 0)
		{
			Project2App.instance.mapManager.MapRebuildingCount = 0;
			Project2App.instance.mapManager.IsMapRebuilding = false;
			JsonSlot_Farm.BuildingRepair();
			if (Singleton<GUIBuildNew>.m_IsAwake && Singleton<GUIBuildNew>.instance.gameObject.activeInHierarchy)
			{
				Singleton<GUIBuildNew>.instance.RefreshSlotAll();
			}
		}
	}

	/// <summary>
	/// Runs the checks in order and stops at the first failure, showing its message only when
	/// showMessage is true. The level cap is min(template MaxLevel, TMP_UNIT_MAX_LEVEL), so
	/// MaxLevel 12 with a global 10 caps at 10. The row at tmpID + 1 must exist, must be a building
	/// type, and must have an EnableLv no higher than the castle level. No resources are checked.
	/// </summary>
	public bool CanUpgradeNotCheckResources(bool showMessage = true)
	{
		S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
		if (s_BuildingData == null)
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show("無法取得建築物資料", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
			}
			return false;
		}
		if (s_BuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build || s_BuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show("建造中不可升級", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
			}
			return false;
		}
		S_Unit_Tmp data = GameDataDB.UnitDB.GetData(s_BuildingData.tmpID);
		if (data == null)
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show("無法取得場景單位樣版", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
			}
			return false;
		}
		if (!C_RoleDataEx.IsCanUpgradeUnit(data.Type))
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show("不可升級", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
			}
			return false;
		}
		int num = Math.Min(data.MaxLevel, GameDefine.TMP_UNIT_MAX_LEVEL);
		if (Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(s_BuildingData) >= num)
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show("等級已達上限", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
			}
			return false;
		}
		S_Unit_Tmp data2 = GameDataDB.UnitDB.GetData(s_BuildingData.tmpID + 1);
		if (data2 == null)
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show("無法取得升級後場景單位樣版", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
			}
			return false;
		}
		if (!C_RoleDataEx.IsBuildingUnit(data2.Type))
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show("新樣版類型錯誤", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
			}
			return false;
		}
		if (data2.EnableLv > Project2App.instance.roleSystem.GetRoleData().GetCastleLv())
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(147), GameDataDB.StrID(111), ENUM_MessageBoxType.OK);
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Checks only resources, for the row at tmpID + 1: gold must cover its Cost and at least one
	/// worker must be free. It does not check state or level, so it is meant to be used together
	/// with CanUpgradeNotCheckResources.
	/// </summary>
	public bool CanUpgradeCheckResources(bool showMessage)
	{
		S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
		if (s_BuildingData == null)
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show("無法取得建築物資料", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
			}
			return false;
		}
		S_Unit_Tmp data = GameDataDB.UnitDB.GetData(s_BuildingData.tmpID + 1);
		if (data == null)
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show("無法取得升級後場景單位樣版", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
			}
			return false;
		}
		if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold < data.Cost)
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(140), GameDataDB.StrID(111), ENUM_MessageBoxType.OK);
			}
			return false;
		}
		if (Project2App.instance.roleSystem.GetRoleData().tempRoleData.leftWorkerCount <= 0)
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(145), GameDataDB.StrID(111), ENUM_MessageBoxType.OK);
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Blocks a temple upgrade while any god power is upgrading or being created. Every other type
	/// passes once its record and template exist.
	/// </summary>
	public bool CanFunctionBuildingUpgrade(bool showMessage = true)
	{
		S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
		if (s_BuildingData == null)
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show("無法取得建築物資料", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
			}
			return false;
		}
		if (s_BuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build || s_BuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show("建造中不可升級", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
			}
			return false;
		}
		S_Unit_Tmp data = GameDataDB.UnitDB.GetData(s_BuildingData.tmpID);
		if (data == null)
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show("無法取得場景單位樣版", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
			}
			return false;
		}
		if (data.Type == ENUM_UnitType.ENUM_UnitType_Temple && (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() || Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating()))
		{
			if (showMessage)
			{
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(148), GameDataDB.StrID(111), ENUM_MessageBoxType.OK);
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Harvests first, so production under the current template is paid out before the template
	/// changes. The template is then reread from the record after the upgrade request, and a worker
	/// is taken and sent to the building. The build timer is restarted from the record's
	/// createTime.
	/// </summary>
	public virtual void Upgrade()
	{
		this.BusinessHarvest();
		JsonSlot_Farm.BuildingUpgrade(this.m_GUID);
		S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
		if (s_BuildingData == null)
		{
			Debug.LogError("buildingData == null!!");
			return;
		}
		this.m_BuildingTemplete = GameDataDB.UnitDB.GetData(s_BuildingData.tmpID);
		if (this.m_BuildingTemplete == null)
		{
			Debug.LogError("buildingTemplete == null!!");
			return;
		}
		Project2App.instance.roleSystem.SetTemp_leftWorkerCount(false);
		Project2App.instance.mapManager.AgentManager.SendWorkerToWorking(this, true);
		this.m_BuildTime = s_BuildingData.createTime;
		this.m_RequiredTime = new TimeSpan(0, 0, this.m_BuildingTemplete.BuildTime);
		if (Project2App.instance.mapManager.AgentManager != null)
		{
			Project2App.instance.mapManager.AgentManager.NotifyShoppingTargetUpdate(s_BuildingData.guid);
		}
		this.ChangeState(ENUM_BuildingState.ENUM_BuildingState_Upgrade);
	}

	/// <summary>
	/// Reverses the normal upgrade flow: the building keeps its current local state, but its
	/// template is advanced at once. DataUpdateForUpgrade marks the record as Upgrade, and the next
	/// step overwrites that with m_State. Attributes, sprite and completion effect are then updated
	/// on the spot.
	/// </summary>
	public virtual void LightingUpgrade()
	{
		this.BusinessHarvest();
		this.DataUpdateForUpgrade();
		S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
		if (s_BuildingData == null)
		{
			Debug.LogError("buildingData == null!!");
			return;
		}
		s_BuildingData.state = this.m_State;
		this.m_BuildingTemplete = GameDataDB.UnitDB.GetData(s_BuildingData.tmpID);
		if (this.m_BuildingTemplete == null)
		{
			Debug.LogError("buildingTemplete == null!!");
			return;
		}
		if (this.m_State == ENUM_BuildingState.ENUM_BuildingState_Normal && C_RoleDataEx.IsBizBuildingUnit(this.m_BuildingTemplete.Type))
		{
			Project2App.instance.roleSystem.GetRoleData().ResetBizData(this.m_GUID);
		}
		if (GUIHUD.instance.IsBuildingMenuOpen() && Singleton<GUIBuilding>.instance.m_UnitGUID == this.m_GUID)
		{
			GUIHUD.instance.OpenBuildingMenu(this.m_GUID);
		}
		if (this.m_GUID == GameDefine.MAP_BUILDING_CASTLE_GUID)
		{
			Project2App.instance.mapManager.OnCastleUpgradeComplete();
		}
		Project2App.instance.roleSystem.m_PlayerRoleData.SetBuildAttr(s_BuildingData.guid);
		if (this.m_BuildingTemplete.UnitResID != null)
		{
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
			{
				SpriteHelper.SetDecorationSpriteAnimator(this.m_Animator, this.m_BuildingTemplete.UnitResID);
			}
			else
			{
				SpriteHelper.SetBuildingSpriteAnimator(this.m_Animator, this.m_BuildingTemplete.UnitResID);
				this.m_Animator.Stop();
			}
		}
		else
		{
			Debug.LogWarning("Building UnitResID == null, BuildingTemplete GUID: " + s_BuildingData.tmpID);
		}
		this.ShowBuildUpgradeCompleteEffect();
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle)
		{
			Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.BuildingCompleted, this.m_BuildingTemplete.GetGUID());
		}
		this.CheckShowToturialGraphics();
	}

	/// <summary>
	/// Advances the record by one template id and restarts createTime from the corrected clock.
	/// Business startTime is set to 1970-01-01, which BusinessHarvest and UpdateStateInfoPanel both
	/// treat as no production running.
	/// </summary>
	public void DataUpdateForUpgrade()
	{
		S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
		if (s_BuildingData == null)
		{
			Singleton<GUIMessageBox>.instance.Show("無法取得建築物資料", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
			return;
		}
		s_BuildingData.tmpID++;
		s_BuildingData.createTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
		s_BuildingData.state = ENUM_BuildingState.ENUM_BuildingState_Upgrade;
		s_BuildingData.business.startTime = new DateTime(1970, 1, 1);
	}

	/// <summary>
	/// Completes the building first, then applies upgrade-only extras. A summon tower raises the SP
	/// gacha level by 1 and refreshes the summon list if it is visible. Building attributes are
	/// updated, and the sprite is swapped to the template's resource.
	/// </summary>
	public virtual void UpgradeComplete()
	{
		this.BuildingComplete();
		S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
		if (s_BuildingData == null)
		{
			Debug.LogError("buildingData == null!!");
			return;
		}
		S_Unit_Tmp data = GameDataDB.UnitDB.GetData(s_BuildingData.tmpID);
		if (data == null)
		{
			Debug.LogError("pUnitTemplate == null!!");
			return;
		}
		if (data.Type == ENUM_UnitType.ENUM_UnitType_SummonTower)
		{
			Project2App.instance.roleSystem.UpdateRoleGachaLv_SP(Project2App.instance.roleSystem.GetRoleData().roleDBID, 1);
			if (Singleton<GUISummon>.m_IsAwake && Singleton<GUISummon>.instance.gameObject.activeInHierarchy && Singleton<GUISummon>.instance.m_SoulDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy)
			{
				Singleton<GUISummon>.instance.ForceOnTagToggle();
				Singleton<GUISummon>.instance.SetSelectSlotIDByGUID(100);
			}
		}
		Project2App.instance.roleSystem.m_PlayerRoleData.SetBuildAttr(s_BuildingData.guid);
		if (this.m_BuildingTemplete.UnitResID != null)
		{
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
			{
				SpriteHelper.SetDecorationSpriteAnimator(this.m_Animator, this.m_BuildingTemplete.UnitResID);
			}
			else
			{
				SpriteHelper.SetBuildingSpriteAnimator(this.m_Animator, this.m_BuildingTemplete.UnitResID);
			}
		}
		else
		{
			Debug.LogWarning("Building UnitResID == null, BuildingTemplete GUID: " + s_BuildingData.tmpID);
		}
	}

	/// <summary>
	/// Reloads the template from the record after the cancel request, returns to Normal and
	/// rechecks roads. The worker is released, and the building menu and scaffold are refreshed.
	/// </summary>
	public virtual void UpgradeCancel()
	{
		JsonSlot_Farm.BuildingUpgradeCancel(this.m_GUID);
		S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
		if (s_BuildingData == null)
		{
			Debug.LogError("buildingData == null!!");
			return;
		}
		this.m_BuildingTemplete = GameDataDB.UnitDB.GetData(s_BuildingData.tmpID);
		if (this.m_BuildingTemplete == null)
		{
			Debug.LogError("buildingTemplete == null!!");
			return;
		}
		this.ChangeState(ENUM_BuildingState.ENUM_BuildingState_Normal);
		this.CheckRoadConnect();
		Project2App.instance.roleSystem.SetTemp_leftWorkerCount(true);
		Project2App.instance.mapManager.AgentManager.WorkerFinishWorking(this);
		if (GUIHUD.instance.IsBuildingMenuOpen() && Singleton<GUIBuilding>.instance.m_UnitGUID == this.m_GUID)
		{
			GUIHUD.instance.OpenBuildingMenu(this.m_GUID);
		}
		this.RemoveConstructionGraphics();
	}

	/// <summary>
	/// The completion effect is sized to the footprint, for example BuildingComplete2x2, and
	/// destroyed after 6.2 s. The sound is skipped while the game is in FightState. The state panel
	/// is closed, and the next 0.5 s tick fills it again.
	/// </summary>
	public void ShowBuildUpgradeCompleteEffect()
	{
		Vector3 position = base.transform.position;
		position.z += -51f;
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("Prefabs/Effect/BuildingComplete");
		stringBuilder.Append(this.m_BuildingTemplete.SpaceX.ToString());
		stringBuilder.Append("x");
		stringBuilder.Append(this.m_BuildingTemplete.SpaceY.ToString());
		GameObject effectPrefab = Resources.Load(stringBuilder.ToString()) as GameObject;
		if (effectPrefab == null)
		{
			Debug.LogError("建造/升級完成特效不存在: " + stringBuilder.ToString());
		}
		else
		{
			GameObject effect = UnityEngine.Object.Instantiate<GameObject>(effectPrefab);
			effect.transform.position = position;
			UnityEngine.Object.Destroy(effect, 6.2f);
		}
		if (Project2App.instance.GetCurrentGameState().name != "FightState")
		{
			Project2App.PlaySoundEffectOneShotByGUID(20100);
		}
		this.BeginShowGameExpAnimation(this.m_BuildingTemplete.BuildExp);
		GUIHUD.instance.ShowPlayerExpPanel();
		this.CloseStateInfoPanel();
		if (Project2App.instance.mapManager.RoadEditMode)
		{
			GUIHUD.instance.FadeInPlayerDataPanel();
		}
	}

	/// <summary>
	/// The icon count is floor(log1.5(income)^2 / 10), clamped to 1..100. Income 100 gives log1.5
	/// about 11.36, squared about 129, so 12 icons. Unlike the resource version, every icon is
	/// scheduled, at 0.5 s plus 0.06 s per icon.
	/// </summary>
	private void BeginShowGameExpAnimation(int income)
	{
		if (income <= 0)
		{
			return;
		}
		int iconCount = 0;
		iconCount = (int)(Mathf.Log(income, 1.5f) * (Mathf.Log(income, 1.5f) / 10f));
		if (iconCount <= 0)
		{
			iconCount = 1;
		}
		else if (iconCount > 100)
		{
			iconCount = 100;
		}
		for (int i = 0; i < iconCount; i++)
		{
			base.Invoke("ShowGameExpAnimation", i * 0.06f + 0.5f);
		}
	}

	/// <summary>
	/// Each experience icon spawns at mid-sprite height with -5..4 jitter and flies to the HUD
	/// player level icon, calling ShowGameExpEffect.
	/// </summary>
	private void ShowGameExpAnimation()
	{
		GameObject expIcon = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Effect/BuildingPoint");
		expIcon.transform.parent = base.transform;
		Vector3 position = new Vector3(base.transform.position.x, base.transform.position.y + this.m_Animator.Sprite.GetBounds().size.y / 2f, base.transform.position.z + -51f);
		position.x += (float)UnityEngine.Random.Range(-5, 5);
		position.y += (float)UnityEngine.Random.Range(-5, 5);
		expIcon.transform.position = position;
		expIcon.GetComponent<ResourceIconAnimator>().Init(GUIHUD.instance.m_PlayerLevelIcon.transform, 600f, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, new Action<bool, int>(GUIHUD.instance.ShowGameExpEffect), true);
		expIcon.SetActive(true);
	}

	/// <summary>
	/// Does the bookkeeping of BuildingComplete without any state change, road check, scaffold or
	/// effect, plus the summon tower gacha level raise.
	/// </summary>
	public void StorageBuildingComplete()
	{
		if (this.m_State == ENUM_BuildingState.ENUM_BuildingState_Normal && C_RoleDataEx.IsBizBuildingUnit(this.m_BuildingTemplete.Type))
		{
			Project2App.instance.roleSystem.GetRoleData().ResetBizData(this.m_GUID);
		}
		Project2App.instance.roleSystem.SetTemp_leftWorkerCount(true);
		if (this.m_GUID == GameDefine.MAP_BUILDING_CASTLE_GUID)
		{
			Project2App.instance.mapManager.OnCastleUpgradeComplete();
		}
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle)
		{
			Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.BuildingCompleted, this.m_BuildingTemplete.GetGUID());
		}
		this.CheckShowToturialGraphics();
		int nowGuideID = Singleton<GUIUserGuide>.instance.GetNowGuideID();
		if (nowGuideID == 356 || nowGuideID == 357)
		{
			Singleton<GUIUserGuide>.instance.UpdateNextTypeCheckFlagGuideGUID();
			Singleton<GUIUserGuide>.instance.InitNextGuideID();
			Singleton<GUIUserGuide>.instance.Close();
			Singleton<GUIUserGuide>.instance.m_BaseGUI.gameObject.SetActive(true);
		}
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SummonTower)
		{
			Project2App.instance.roleSystem.UpdateRoleGachaLv_SP(Project2App.instance.roleSystem.GetRoleData().roleDBID, 1);
		}
	}

	/// <summary>
	/// Pays out production since business.startTime. Products are floor(elapsed /
	/// FARM_BIZUNIT_PRODUCE_CYCLE), capped at ProductMax. The multiplier starts at 1000 and each
	/// assigned citizen adds its gold or sp stat. The location factor is 100 +
	/// CalLocationLvPlus(teleport level, at least 1, and locationLv), in percent. With 6 products,
	/// price 50, one citizen at 200 and a 10 bonus: 50 * 1200 / 1000 = 60, then 60 * 1.1 = 66, so
	/// income is 396.
	/// </summary>
	public void BusinessHarvest()
	{
		S_BuildingData s_BuildingData = null;
		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		{
			s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
		}
		if (s_BuildingData == null)
		{
			return;
		}
		if (!C_RoleDataEx.IsBizBuildingUnit(this.m_BuildingTemplete.Type))
		{
			return;
		}
		// A startTime at or before 1970-01-01 means production is not running, so nothing is paid.
		if (s_BuildingData.business.startTime <= new DateTime(1970, 1, 1))
		{
			return;
		}
		S_BuildingData teleportData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Teleport();
		if (teleportData == null)
		{
			return;
		}
		S_TempBuildingData s_TempBuildingData = null;
		Project2App.instance.roleSystem.GetRoleData().tempBuildingData.TryGetValue(s_BuildingData.guid, out s_TempBuildingData);
		if (s_TempBuildingData == null)
		{
			return;
		}
		DateTime now = DateTime.UtcNow + Project2App.instance.CorrectionTime;
		if (now <= s_BuildingData.business.startTime)
		{
			return;
		}
		TimeSpan timeSpan = now - s_BuildingData.business.startTime;
		int productCount = (int)(timeSpan.TotalSeconds / GameDefine.FARM_BIZUNIT_PRODUCE_CYCLE);
		productCount = Math.Min(productCount, this.m_BuildingTemplete.ProductMax);
		if (productCount <= 0)
		{
			return;
		}
		int citizenMultiplier = 1000;
		for (int i = 0; i < GameDefine.ROLE_MAX_BUILDING_ASSIGNCITIZEN; i++)
		{
			// A citizen GUID of -1 marks an empty assignment slot.
			if (s_BuildingData.business.citizenGUID[i] != -1)
			{
				S_CitizenData s_CitizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[s_BuildingData.business.citizenGUID[i]];
				if (s_CitizenData != null)
				{
					if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
					{
						citizenMultiplier += s_CitizenData.gold;
					}
					else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
					{
						citizenMultiplier += s_CitizenData.sp;
					}
				}
			}
		}
		int buildingLv = Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(teleportData);
		buildingLv = Math.Max(1, buildingLv);
		float locationPercent = C_RoleDataEx.CalLocationLvPlus(buildingLv, s_TempBuildingData.locationLv);
		locationPercent += 100f;
		float incomePerUnit = this.m_BuildingTemplete.ProductPrice * citizenMultiplier / 1000f;
		incomePerUnit *= locationPercent / 100f;
		int income = (int)(productCount * incomePerUnit);
		if (income <= 0)
		{
			return;
		}
		int newTotal = 0;
		int storageMax = 0;
		int overflow = 0;
		float overflowRatio = 0f;
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
		{
			newTotal = income + Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold;
			storageMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
		}
		else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
		{
			newTotal = income + Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
			storageMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
		}
		// Income is trimmed to fit storage, and the overflow share is remembered. With 9800 gold,
		// a 10000 cap and 396 income, the overflow is 196, the ratio about 0.495, and 200 is
		// credited.
		if (newTotal > storageMax)
		{
			overflow = newTotal - storageMax;
			overflowRatio = (float)overflow / (float)income;
			income -= overflow;
		}
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
		{
			if (income > 0)
			{
				this.m_TempResourceCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold;
				Project2App.instance.roleSystem.AddGold(income, true);
				Project2App.PlaySoundEffectOneShotByGUID(20030);
			}
		}
		else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP && income > 0)
		{
			this.m_TempResourceCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
			Project2App.instance.roleSystem.AddSP(income, true);
			Project2App.PlaySoundEffectOneShotByGUID(20031);
		}
		// The timer restarts at now and is then moved back by the unpaid cycles: (int)(6 * 0.495)
		// = 2 cycles. Those products stay available for the next harvest. The server is still sent
		// the full product count.
		s_BuildingData.business.startTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
		if (overflowRatio > 0f)
		{
			int returnedSeconds = (int)((int)(productCount * overflowRatio) * GameDefine.FARM_BIZUNIT_PRODUCE_CYCLE);
			s_BuildingData.business.startTime = s_BuildingData.business.startTime.AddSeconds(-(double)returnedSeconds);
		}
		JsonSlot_Farm.BusinessHarvest(this.m_GUID, productCount);
		// Both icons are hidden after a harvest. The floating number and flying icons appear only
		// when something was credited.
		if (this.m_ResourceIcon != null || this.m_ResourceFilledIcon != null)
		{
			this.m_ResourceIcon.SetActive(false);
			this.m_ResourceFilledIcon.SetActive(false);
			if (income > 0)
			{
				this.ShowCollectNumber(income);
				this.BeginShowResourceAnimation(income);
			}
		}
	}

	public GameObject GetDeployRadiusIndicator()
	{
		return this.m_DeployRadiusIndicator;
	}

	public void ShowDeployRadiusIndicator()
	{
		if (this.m_DeployRadiusIndicator != null)
		{
			this.m_DeployRadiusIndicator.GetComponent<Renderer>().enabled = true;
		}
	}

	public void HideDeployRadiusIndicator()
	{
		if (this.m_DeployRadiusIndicator != null)
		{
			this.m_DeployRadiusIndicator.GetComponent<Renderer>().enabled = false;
		}
	}

	/// <summary>
	/// For every road tile, it tests that tile and its -1 neighbours in x, y and both, at tile
	/// position plus 24 in y, against the bunker's deploy collider. Neighbouring roads share tiles,
	/// so the same tile can be added more than once.
	/// </summary>
	public void GetDeployPoint()
	{
		this.m_DeployTiles.Clear();
		foreach (KeyValuePair<int, S_RoadData> current in Project2App.instance.mapManager.GetRoadData())
		{
			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					Tile tile = Project2App.instance.mapManager.GetTile(Project2App.instance.mapManager.TileIndex((uint)(current.Value.x - i), (uint)(current.Value.y - j)));
					Vector2 testPoint = new Vector2(tile.gameObject.transform.position.x, tile.gameObject.transform.position.y);
					testPoint.y += 24f;
					if (this.m_DeployRadiusIndicator.GetComponent<Collider2D>().OverlapPoint(testPoint))
					{
						this.m_DeployTiles.Add(tile);
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows every candidate marker in grey. For each filled guard slot, the guard is placed on its
	/// saved tile when that tile is a candidate. Otherwise the map's empty deploy point is used: it
	/// is saved to the role data and sent to the server, and the guard is placed there. If that
	/// point is not a candidate either, the guard is not shown.
	/// </summary>
	public void ShowDeployPoint()
	{
		foreach (Tile current in this.m_DeployTiles)
		{
			GameObject deployMarker = current.GetDeployMarker();
			deployMarker.SetActive(true);
			deployMarker.GetComponent<tk2dSprite>().color = new Color(0.25f, 0.25f, 0.25f, 1f);
			deployMarker.GetComponent<PolygonCollider2D>().enabled = true;
		}
		S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
		for (int i = 0; i < GameDefine.ROLE_MAX_BUILDING_ASSIGNCITIZEN; i++)
		{
			if (s_BuildingData.bunker.citizenGUID[i] != -1)
			{
				bool isPlaced = false;
				for (int j = 0; j < this.m_DeployTiles.Count; j++)
				{
					if ((int)this.m_DeployTiles[j].GetIndex() == s_BuildingData.bunker.defPosIndex[i])
					{
						this.CreateGuard(s_BuildingData, i, this.m_DeployTiles[j]);
						isPlaced = true;
						break;
					}
				}
				if (!isPlaced)
				{
					int index = Project2App.instance.mapManager.FindEmptyDeployPoint(this.m_GUID);
					for (int k = 0; k < this.m_DeployTiles.Count; k++)
					{
						if ((int)this.m_DeployTiles[k].GetIndex() == index)
						{
							Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID].bunker.defPosIndex[i] = (int)this.m_DeployTiles[k].GetIndex();
							JsonSlot_Farm.SetBunkerDefPos(this.m_GUID, i, (int)this.m_DeployTiles[k].GetIndex());
							this.CreateGuard(s_BuildingData, i, this.m_DeployTiles[k]);
							break;
						}
					}
				}
			}
		}
	}

	public void ClearDeployPoint()
	{
		this.m_DeployTiles.Clear();
	}

	/// <summary>
	/// Finds guards by the name CreateGuard gives them, under the marker's clone name, and destroys
	/// them, then hides the markers. The candidate list stays until ClearDeployPoint.
	/// </summary>
	public void HideDeployPoint()
	{
		S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
		for (int i = 0; i < GameDefine.ROLE_MAX_BUILDING_ASSIGNCITIZEN; i++)
		{
			if (s_BuildingData.bunker.citizenGUID[i] != -1 && s_BuildingData.bunker.defPosIndex[i] != -1)
			{
				Transform guard = Project2App.instance.mapManager.GetTile((uint)s_BuildingData.bunker.defPosIndex[i]).transform.Find("DeployMarker(Clone)/Guard" + s_BuildingData.bunker.citizenGUID[i]);
				if (guard != null)
				{
					UnityEngine.Object.Destroy(guard.gameObject);
				}
			}
		}
		foreach (Tile current in this.m_DeployTiles)
		{
			current.GetDeployMarker().SetActive(false);
		}
	}

	/// <summary>
	/// Builds a display-only guard from the preloaded "B_" + ResID prefab. It sits under the deploy
	/// marker at local (0, -54), its z is recomputed from its y, and its range and sprite are
	/// greyed. The Citizen component is removed once setup is done, so only the visuals remain.
	/// </summary>
	private void CreateGuard(S_BuildingData buildingData, int index, Tile deployTile)
	{
		S_CitizenData s_CitizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[buildingData.bunker.citizenGUID[index]];
		S_Citizen_Tmp data = GameDataDB.CitizenDB.GetData(s_CitizenData.tmpID);
		string prefabName = "B_" + data.ResID;
		GameObject guardPrefab = Project2App.instance.mapManager.AgentManager.PreLoadedAgentPrefab[prefabName];
		if (guardPrefab == null)
		{
			Debug.LogError("找不到角色資源: " + prefabName);
			return;
		}
		GameObject guard = UnityEngine.Object.Instantiate<GameObject>(guardPrefab);
		Citizen citizen = guard.GetComponent<Citizen>();
		citizen.Init(s_CitizenData.guid);
		citizen.Show();
		guard.name = "Guard" + buildingData.bunker.citizenGUID[index];
		guard.transform.parent = deployTile.GetDeployMarker().transform;
		guard.transform.localPosition = new Vector3(0f, -54f, -0.001f);
		guard.transform.localScale = new Vector3(1f, 1f, 1f);
		guard.transform.position = new Vector3(guard.transform.position.x, guard.transform.position.y, MapManager.GetBuildingZ(guard.transform.position.y, 1));
		citizen.attackRangeCollider.SetActive(true);
		citizen.attackRangeCollider.GetComponent<tk2dSprite>().color = new Color(0.25f, 0.25f, 0.25f, 1f);
		guard.GetComponent<tk2dSpriteAnimator>().Play("nIdle-BR");
		guard.GetComponent<tk2dSprite>().color = new Color(0.25f, 0.25f, 0.25f, 1f);
		guard.SetActive(true);
		UnityEngine.Object.Destroy(citizen);
	}

	/// <summary>
	/// Ring index 5 - i - 1 maps location level 1 to the largest ring (index 4) and level 5 to the
	/// smallest (index 0). A ring is shown only when that level gives a positive bonus at the
	/// teleport's current level.
	/// </summary>
	public void ShowLocationLV()
	{
		S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Teleport();
		if (s_BuildingData == null)
		{
			return;
		}
		int buildingLv = Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(s_BuildingData);
		for (int i = 0; i < 5; i++)
		{
			if (C_RoleDataEx.CalLocationLvPlus(buildingLv, i + 1) <= 0f)
			{
				this.m_LocationLVRadiusIndicators[5 - i - 1].GetComponent<Renderer>().enabled = false;
			}
			else
			{
				this.m_LocationLVRadiusIndicators[5 - i - 1].GetComponent<Renderer>().enabled = true;
			}
		}
	}

	public void HideLocationLV()
	{
		for (int i = 0; i < 5; i++)
		{
			this.m_LocationLVRadiusIndicators[i].GetComponent<Renderer>().enabled = false;
		}
	}

	/// <summary>
	/// Reads the bonus where the building is, or where it is being dragged while moving. It returns
	/// 0 when the tile has no business location level or no teleport exists.
	/// </summary>
	public float GetLocationPlus()
	{
		int x;
		int y;
		if (this.m_IsMoving)
		{
			x = (int)Project2App.instance.mapManager.TileX(Project2App.instance.mapManager.GetMovingTileIndex());
			y = (int)Project2App.instance.mapManager.TileY(Project2App.instance.mapManager.GetMovingTileIndex());
		}
		else
		{
			x = (int)this.m_LocatedTile.GetX();
			y = (int)this.m_LocatedTile.GetY();
		}
		int bizLocationLv = Project2App.instance.roleSystem.GetRoleData().GetBizLocationLv(x, y, this.m_BuildingTemplete.GUID);
		if (bizLocationLv > 0)
		{
			S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Teleport();
			if (s_BuildingData == null)
			{
				return 0f;
			}
			return (float)C_RoleDataEx.CalLocationLvPlus(Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(s_BuildingData), bizLocationLv);
		}
		return 0f;
	}

	public GameObject GetAttackRangeCollider()
	{
		return this.m_AttackRangeCollider;
	}

	/// <summary>
	/// Highlighted ranges are red; plain ranges are pale yellow (255, 245, 155).
	/// </summary>
	public void ShowAttackRangeCollider(bool highLight)
	{
		if (this.m_AttackRangeCollider != null)
		{
			this.m_AttackRangeCollider.SetActive(true);
			if (highLight)
			{
				this.m_AttackRangeCollider.GetComponent<tk2dSprite>().color = new Color32(255, 0, 0, 255);
			}
			else
			{
				this.m_AttackRangeCollider.GetComponent<tk2dSprite>().color = new Color32(255, 245, 155, 255);
			}
		}
	}

	public void HideAttackRangeCollider()
	{
		if (this.m_AttackRangeCollider != null)
		{
			this.m_AttackRangeCollider.SetActive(false);
		}
	}

	/// <summary>
	/// The indicator shape follows the normal skill's missile type. Donuts and the default radius
	/// are scaled by (AttackRangeMax + SpaceY) / 8, so range 9 on SpaceY 3 gives 1.5. The cross
	/// indicator keeps its prefab scale. It is hidden in Manage and Visit; in Combat it is shown
	/// only for a Normal building.
	/// </summary>
	private void CreateAttackRangeCollider()
	{
		Vector3 position;
		switch (GameDataDB.SkillDB.GetData(this.m_BuildingTemplete.SkillID_N).Missile_Type)
		{
		case ENUM_MissileType.ENUM_MissileType_Donuts:
			this.m_AttackRangeCollider = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Selector/DonutsIndicator");
			this.m_AttackRangeCollider.transform.localScale = new Vector3((float)(this.m_BuildingTemplete.Attr.AttackRangeMax + this.m_BuildingTemplete.SpaceY) / 8f, (float)(this.m_BuildingTemplete.Attr.AttackRangeMax + this.m_BuildingTemplete.SpaceY) / 8f, 1f);
			break;
		case ENUM_MissileType.ENUM_MissileType_Cross:
			this.m_AttackRangeCollider = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Selector/CrossIndicator");
			break;
		default:
			this.m_AttackRangeCollider = UnityEngine.Object.Instantiate<GameObject>(Project2App.instance.mapManager.m_RadiusIndicatorPrefab);
			this.m_AttackRangeCollider.transform.localScale = new Vector3((float)(this.m_BuildingTemplete.Attr.AttackRangeMax + this.m_BuildingTemplete.SpaceY) / 8f, (float)(this.m_BuildingTemplete.Attr.AttackRangeMax + this.m_BuildingTemplete.SpaceY) / 8f, 1f);
			break;
		}
		this.m_AttackRangeColliderName = this.m_AttackRangeCollider.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name;
		this.m_AttackRangeCollider.transform.parent = base.gameObject.transform;
		position = base.gameObject.transform.position;
		position.y += (float)this.m_BuildingTemplete.SpaceY / 2f * 48f;
		this.m_AttackRangeCollider.transform.position = position;
		switch (Project2App.instance.mapManager.GameMode)
		{
		case ENUM_GameMode.ENUM_GameMode_Manage:
		case ENUM_GameMode.ENUM_GameMode_Visit:
			this.m_AttackRangeCollider.SetActive(false);
			break;
		case ENUM_GameMode.ENUM_GameMode_Combat:
			if (this.m_State == ENUM_BuildingState.ENUM_BuildingState_Normal)
			{
				this.ShowAttackRangeCollider(false);
			}
			else
			{
				this.m_AttackRangeCollider.SetActive(false);
			}
			break;
		}
	}

	/// <summary>
	/// Scaled by (AttackRangeMin + SpaceY) / 8, centred like the max range, and always created
	/// hidden.
	/// </summary>
	private void CreateMinAttackRangeCollider()
	{
		this.m_MinAttackRangeCollider = UnityEngine.Object.Instantiate<GameObject>(Project2App.instance.mapManager.m_RadiusIndicatorPrefab);
		this.m_MinAttackRangeCollider.transform.localScale = new Vector3((float)(this.m_BuildingTemplete.Attr.AttackRangeMin + this.m_BuildingTemplete.SpaceY) / 8f, (float)(this.m_BuildingTemplete.Attr.AttackRangeMin + this.m_BuildingTemplete.SpaceY) / 8f, 1f);
		this.m_MinAttackRangeCollider.transform.parent = base.gameObject.transform;
		Vector3 position = base.gameObject.transform.position;
		position.y += (float)this.m_BuildingTemplete.SpaceY / 2f * 48f;
		this.m_MinAttackRangeCollider.transform.position = position;
		this.m_MinAttackRangeCollider.SetActive(false);
	}

	public GameObject GetMinAttackRangeCollider()
	{
		return this.m_MinAttackRangeCollider;
	}

	/// <summary>
	/// Turning on plays a sound and shows the indicator. Turning off only closes the effect.
	/// </summary>
	public void ToggleTargetingIndicator(bool on)
	{
		if (on)
		{
			Project2App.PlaySoundEffectOneShotByGUID(20220);
			this.ShowTargetingIndicator();
		}
		else
		{
			Singleton<TargetingIndicator>.instance.CloseEffect();
		}
	}

	/// <summary>
	/// The indicator sits 10 above the sprite top. A check every 1 s hides it once no tactical
	/// attackers remain.
	/// </summary>
	public void ShowTargetingIndicator()
	{
		Singleton<TargetingIndicator>.instance.Show(new Vector3(base.transform.position.x, base.transform.position.y + this.m_Animator.Sprite.GetBounds().size.y + 10f, -50f), base.transform);
		base.InvokeRepeating("UpdateTargetingIndicator", 1f, 1f);
	}

	public void HideTargetingIndicator()
	{
		Singleton<TargetingIndicator>.instance.CloseEffect();
		base.CancelInvoke("UpdateTargetingIndicator");
	}

	/// <summary>
	/// An empty attacker list hides the indicator and cancels this repeating check.
	/// </summary>
	private void UpdateTargetingIndicator()
	{
		if (this.m_TacticalTargetingAttackers.Count == 0)
		{
			this.HideTargetingIndicator();
		}
	}

	/// <summary>
	/// Offense troops register here while targeting this building. The list is created in Init, so
	/// these calls need a finished Init.
	/// </summary>
	public void AddTacticalTargetingAttacker(AIOffenseTroops offenseTroops)
	{
		this.m_TacticalTargetingAttackers.Add(offenseTroops);
	}

	public void RemoveTacticalTargetingAttacker(AIOffenseTroops offenseTroops)
	{
		this.m_TacticalTargetingAttackers.Remove(offenseTroops);
	}

	/// <summary>
	/// Created at most once per build and never for decorations. The sprite name comes from the
	/// footprint, for example "Scaffold_2x2". RemoveConstructionGraphics clears the field so a
	/// later build can create it again.
	/// </summary>
	public void CreateConstructionGraphics()
	{
		if (this.m_ConstructionGraphics == null && this.m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Deco)
		{
			this.m_ConstructionGraphics = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Tiles/ConstructionSprite");
			this.m_ConstructionGraphics.transform.parent = base.gameObject.transform;
			this.m_ConstructionGraphics.transform.transform.localPosition = new Vector3(0f, 0f, -0.0001f);
			string name = "Scaffold_" + this.m_BuildingTemplete.SpaceX.ToString() + "x" + this.m_BuildingTemplete.SpaceY.ToString();
			this.m_ConstructionGraphics.GetComponent<tk2dSprite>().SetSprite(name);
		}
	}

	public void RemoveConstructionGraphics()
	{
		if (this.m_ConstructionGraphics != null)
		{
			UnityEngine.Object.Destroy(this.m_ConstructionGraphics);
			this.m_ConstructionGraphics = null;
		}
	}

	public void ShowConstructionDustEffect()
	{
		Vector3 position = base.transform.position;
		position.z += -0.0001f;
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("Prefabs/Effect/Buildingfog_");
		stringBuilder.Append(this.m_BuildingTemplete.SpaceX.ToString());
		stringBuilder.Append("x");
		stringBuilder.Append(this.m_BuildingTemplete.SpaceY.ToString());
		GameObject effectPrefab = Resources.Load(stringBuilder.ToString()) as GameObject;
		if (effectPrefab == null)
		{
			Debug.LogError("建築物建設特效不存在: " + stringBuilder.ToString());
		}
		else
		{
			GameObject effect = UnityEngine.Object.Instantiate<GameObject>(effectPrefab);
			effect.transform.position = position;
			UnityEngine.Object.Destroy(effect, 3f);
		}
	}

	/// <summary>
	/// Swaps the animator to the map's shared destruction library and plays "Destruction{X}x{Y}".
	/// Because of this swap, SetNormalAppearance must restore the building's own library
	/// afterwards. In Combat, Random.Range(0, 2) == 1 gives a 50% chance of smoke that lasts 10 to
	/// 59 s.
	/// </summary>
	public void SetDestroyedAppearance()
	{
		string name = "Destruction" + this.m_BuildingTemplete.SpaceX.ToString() + "x" + this.m_BuildingTemplete.SpaceY.ToString();
		this.m_Animator.Library = Project2App.instance.mapManager.m_DestructionUnitAnimationLibrary;
		tk2dSpriteAnimationClip clipByName = this.m_Animator.GetClipByName(name);
		if (clipByName == null)
		{
			Debug.LogWarning("找不到建築物毀壞動態圖形: " + name);
		}
		else
		{
			this.m_Animator.Play(clipByName);
		}
		this.RemoveConstructionGraphics();
		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat && UnityEngine.Random.Range(0, 2) == 1)
		{
			Vector3 position = base.transform.position;
			position.z += -0.0001f;
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("Prefabs/Effect/BuildingDestructionSmoke");
			stringBuilder.Append(this.m_BuildingTemplete.SpaceX.ToString());
			stringBuilder.Append("x");
			stringBuilder.Append(this.m_BuildingTemplete.SpaceY.ToString());
			GameObject effectPrefab = Singleton<PrefabManager>.instance.Load(stringBuilder.ToString());
			if (effectPrefab == null)
			{
				Debug.LogError("建築物餘火特效不存在: " + stringBuilder.ToString());
			}
			else
			{
				GameObject effect = UnityEngine.Object.Instantiate<GameObject>(effectPrefab);
				effect.transform.position = position;
				UnityEngine.Object.Destroy(effect, (float)UnityEngine.Random.Range(10, 60));
			}
		}
	}

	/// <summary>
	/// Restores the template's own sprite animator, undoing the library swap done by
	/// SetDestroyedAppearance.
	/// </summary>
	public void SetNormalAppearance()
	{
		if (this.m_Animator != null && this.m_BuildingTemplete.UnitResID != null)
		{
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
			{
				SpriteHelper.SetDecorationSpriteAnimator(this.m_Animator, this.m_BuildingTemplete.UnitResID);
			}
			else
			{
				SpriteHelper.SetBuildingSpriteAnimator(this.m_Animator, this.m_BuildingTemplete.UnitResID);
			}
		}
	}

	/// <summary>
	/// Returns nine points. The first is the centre plus 5 and the second is the origin; the rest
	/// loop around the centre. For SpaceY 2 the loop is (+35, -24), (+70, -1), (+35, +24), (0,
	/// +48), (-35, +24), (-70, -1), (-35, -24). Each point's z comes from its y.
	/// </summary>
	public List<Vector3> GetWorkingPath()
	{
		List<Vector3> list = new List<Vector3>(9);
		Vector3 item = new Vector3(base.transform.position.x, base.transform.position.y + (float)this.m_BuildingTemplete.SpaceY / 2f * 48f + 5f, 0f);
		item.z = WelriNia.CacluteZFromY(item.y);
		list.Add(item);
		item = new Vector3(base.transform.position.x, base.transform.position.y, 0f);
		item.z = WelriNia.CacluteZFromY(item.y);
		list.Add(item);
		item = new Vector3(list[0].x + (float)this.m_BuildingTemplete.SpaceY * 0.5f * 35f, list[0].y - (float)this.m_BuildingTemplete.SpaceY * 0.5f * 24f, 0f);
		item.z = WelriNia.CacluteZFromY(item.y);
		list.Add(item);
		item = new Vector3(list[0].x + (float)(this.m_BuildingTemplete.SpaceY * 35), list[0].y - 1f, 0f);
		item.z = WelriNia.CacluteZFromY(item.y);
		list.Add(item);
		item = new Vector3(list[0].x + (float)this.m_BuildingTemplete.SpaceY * 0.5f * 35f, list[0].y + (float)this.m_BuildingTemplete.SpaceY * 0.5f * 24f, 0f);
		item.z = WelriNia.CacluteZFromY(item.y);
		list.Add(item);
		item = new Vector3(list[0].x, list[0].y + (float)this.m_BuildingTemplete.SpaceY / 2f * 48f, 0f);
		item.z = WelriNia.CacluteZFromY(item.y);
		list.Add(item);
		item = new Vector3(list[0].x - (float)this.m_BuildingTemplete.SpaceY * 0.5f * 35f, list[0].y + (float)this.m_BuildingTemplete.SpaceY * 0.5f * 24f, 0f);
		item.z = WelriNia.CacluteZFromY(item.y);
		list.Add(item);
		item = new Vector3(list[0].x - (float)(this.m_BuildingTemplete.SpaceY * 35), list[0].y - 1f, 0f);
		item.z = WelriNia.CacluteZFromY(item.y);
		list.Add(item);
		item = new Vector3(list[0].x - (float)this.m_BuildingTemplete.SpaceY * 0.5f * 35f, list[0].y - (float)this.m_BuildingTemplete.SpaceY * 0.5f * 24f, 0f);
		item.z = WelriNia.CacluteZFromY(item.y);
		list.Add(item);
		return list;
	}

	/// <summary>
	/// Spawns 4 energy icons for towers and castles and 1 for anything else, spaced 0.12 s apart.
	/// Each icon is given AddOneEnergyPoint as its callback, so the count decides how many energy
	/// points are added.
	/// </summary>
	public void BeginShowEnergyAnimation()
	{
		int iconCount = 0;
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower || this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle)
		{
			iconCount = 4;
		}
		else
		{
			iconCount = 1;
		}
		for (int i = 0; i < iconCount; i++)
		{
			base.Invoke("ShowEnergyAnimation", i * 0.12f);
		}
	}

	/// <summary>
	/// Icons start at mid-sprite height, z -100, with -20..19 jitter and a further 20 up, and fly
	/// to the fight HUD energy text.
	/// </summary>
	private void ShowEnergyAnimation()
	{
		GameObject energyIcon = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Effect/ArmyEnergy_PL");
		energyIcon.transform.parent = base.transform;
		Vector3 position = new Vector3(base.transform.position.x, base.transform.position.y + this.m_Animator.Sprite.GetBounds().size.y / 2f, -100f);
		position.x += (float)UnityEngine.Random.Range(-20, 20);
		position.y += (float)UnityEngine.Random.Range(-20, 20);
		position.y += 20f;
		energyIcon.transform.position = position;
		energyIcon.GetComponent<ResourceIconAnimator>().Init(GUIHUDFight.instance.m_EnergyText.transform, 660f, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_3, new Action<bool, int>(Project2App.instance.combatManager.AddOneEnergyPoint), false);
		energyIcon.SetActive(true);
	}

	/// <summary>
	/// Called every 0.5 s in Manage. It hides both panels, then shows at most one indicator chosen
	/// in priority order. Deploy mode and Destroyed hide everything. A moving business building, or
	/// any business building while the teleport is selected, shows its location bonus. Disabled
	/// shows the disabled icon. Then come the temple countdown, the build countdown, the summon
	/// tower eggs, the guild bonus, the collect icons, and missing citizens or guard positions.
	/// </summary>
	public void UpdateStateInfoPanel()
	{
		this.CheckShowBuildLvUpPrompt();
		this.CheckShowPowerLvUpPromp();
		this.m_StatePanel1.SetActive(false);
		this.m_StatePanel2.SetActive(false);
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
		{
			return;
		}
		if (Project2App.instance.mapManager.IsDeployMode() || this.m_State == ENUM_BuildingState.ENUM_BuildingState_Destroyed)
		{
			if (this.m_ResourceIcon != null)
			{
				this.m_ResourceIcon.SetActive(false);
			}
			if (this.m_ResourceFilledIcon != null)
			{
				this.m_ResourceFilledIcon.SetActive(false);
			}
			return;
		}
		if (Project2App.instance.mapManager.RoadEditMode)
		{
			if (this.m_ResourceIcon != null)
			{
				this.m_ResourceIcon.SetActive(false);
			}
			if (this.m_ResourceFilledIcon != null)
			{
				this.m_ResourceFilledIcon.SetActive(false);
			}
		}
		if (C_RoleDataEx.IsBizBuildingUnit(this.m_BuildingTemplete.Type))
		{
			if (this.m_IsMoving || Project2App.instance.mapManager.IsTeleportSelecting)
			{
				float locationPlus = this.GetLocationPlus();
				if (locationPlus > 0f)
				{
					// Shows the bonus with one decimal; 12.345 is shown as "+12.3%".
					this.m_StateCountDownText.text = string.Format("+{0:N1}%", locationPlus);
					if (C_RoleDataEx.IsBizBuildingUnit(this.m_BuildingTemplete.Type))
					{
						this.m_StatePanel2.SetActive(true);
					}
					if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
					{
						this.m_StateIcon2.SetSprite("Icon_Gold_new");
					}
					else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
					{
						this.m_StateIcon2.SetSprite("Icon_Soul_new");
					}
					this.m_ResourceIcon.SetActive(false);
				}
				this.m_ResourceFilledIcon.SetActive(false);
				return;
			}
		}
		if (this.m_IsMoving)
		{
			return;
		}
		if (this.m_State == ENUM_BuildingState.ENUM_BuildingState_Disable)
		{
			// A disabled building being edited while selected keeps whatever the panels showed
			// before this tick.
			if (Project2App.instance.mapManager.RoadEditMode && this.m_IsOnSelect)
			{
				return;
			}
			this.m_StatePanel2.SetActive(false);
			if (this.m_ResourceIcon != null)
			{
				this.m_ResourceIcon.SetActive(false);
			}
			if (this.m_ResourceFilledIcon != null)
			{
				this.m_ResourceFilledIcon.SetActive(false);
			}
			this.m_StatePanel1.SetActive(true);
			this.m_StateIcon1.SetSprite("Icon_BuildingDisable_new");
		}
		else
		{
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Temple && !Project2App.instance.mapManager.RoadEditMode && (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() || Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating()))
			{
				this.m_StatePanel2.SetActive(true);
				this.m_StatePanel1.SetActive(false);
				this.m_StateCountDownText.text = WelriNia.TimeSpanToString(this.m_tsUpdateTime);
				if (this.m_StateCountDownText.text == string.Empty)
				{
					this.m_StateCountDownText.text = "Waiting...";
				}
				if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
				{
					this.m_StateIcon2.SetSprite("Icon_BuildingFunctionUpgrading_new");
				}
				else if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
				{
					this.m_StateIcon2.SetSprite("Icon_BuildingFunctionProduce_new");
				}
				return;
			}
			if ((this.m_State == ENUM_BuildingState.ENUM_BuildingState_Build || this.m_State == ENUM_BuildingState.ENUM_BuildingState_Upgrade) && !Project2App.instance.mapManager.RoadEditMode)
			{
				this.m_StatePanel2.SetActive(true);
				if (this.m_ResourceIcon != null)
				{
					this.m_ResourceIcon.SetActive(false);
				}
				if (this.m_ResourceFilledIcon != null)
				{
					this.m_ResourceFilledIcon.SetActive(false);
				}
				this.m_StatePanel1.SetActive(false);
				this.m_StateIcon2.SetSprite("Icon_BuildingLvUpgrading_new");
				// An empty countdown string is replaced with "Waiting".
				this.m_StateCountDownText.text = this.CacluLeftTime(this.m_BuildTime, this.m_RequiredTime);
				if (this.m_StateCountDownText.text == string.Empty)
				{
					this.m_StateCountDownText.text = "Waiting";
				}
				return;
			}
			else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SummonTower && this.m_State == ENUM_BuildingState.ENUM_BuildingState_Normal && !Project2App.instance.mapManager.RoadEditMode && Project2App.instance.roleSystem.GetRoleData().baseRoleData.optionFlag.CanGachaNewbieFree)
			{
				this.m_StatePanel2.SetActive(false);
				if (this.m_ResourceIcon != null)
				{
					this.m_ResourceIcon.SetActive(false);
				}
				if (this.m_ResourceFilledIcon != null)
				{
					this.m_ResourceFilledIcon.SetActive(false);
				}
				this.m_StatePanel1.SetActive(true);
				this.m_StateIcon1.SetSprite("Icon_FreeGolden Egg");
				return;
			}
			else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SummonTower && this.m_State == ENUM_BuildingState.ENUM_BuildingState_Normal && !Project2App.instance.mapManager.RoadEditMode && WelriNia.IfGotNewGachaItemmall())
			{
				this.m_StatePanel2.SetActive(false);
				if (this.m_ResourceIcon != null)
				{
					this.m_ResourceIcon.SetActive(false);
				}
				if (this.m_ResourceFilledIcon != null)
				{
					this.m_ResourceFilledIcon.SetActive(false);
				}
				this.m_StatePanel1.SetActive(true);
				this.m_StateIcon1.SetSprite("Icon_Golden Egg");
				return;
			}
			else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Guild && this.m_State == ENUM_BuildingState.ENUM_BuildingState_Normal && !Project2App.instance.mapManager.RoadEditMode)
			{
				if (Project2App.instance.m_GuildSystem.m_MyMemberData != null && Project2App.instance.m_GuildSystem.m_MyMemberData.mcBonus_Can > 0)
				{
					this.m_StatePanel2.SetActive(false);
					if (this.m_ResourceIcon != null)
					{
						this.m_ResourceIcon.SetActive(false);
					}
					if (this.m_ResourceFilledIcon != null)
					{
						this.m_ResourceFilledIcon.SetActive(false);
					}
					this.m_StatePanel1.SetActive(true);
					this.m_StateIcon1.SetSprite("Icon_ItemMallPoint");
				}
				return;
			}
			else if (C_RoleDataEx.IsBizBuildingUnit(this.m_BuildingTemplete.Type) && this.m_State == ENUM_BuildingState.ENUM_BuildingState_Normal && !Project2App.instance.mapManager.RoadEditMode)
			{
				// The collect icon appears once elapsed time reaches 60 * building level + 120
				// seconds; level 3 waits 300 s. It is not re-evaluated while either icon is
				// already showing.
				if (!this.m_ResourceIcon.activeInHierarchy && !this.m_ResourceFilledIcon.activeInHierarchy)
				{
					S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
					if (s_BuildingData.business.startTime > new DateTime(1970, 1, 1))
					{
						DateTime now = DateTime.UtcNow + Project2App.instance.CorrectionTime;
						if (now > s_BuildingData.business.startTime)
						{
							TimeSpan timeSpan = now - s_BuildingData.business.startTime;
							int waitSeconds = 60 * Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(s_BuildingData) + 120;
							if (timeSpan.TotalSeconds >= waitSeconds)
							{
								this.m_StatePanel2.SetActive(false);
								this.m_StatePanel1.SetActive(false);
								this.m_ResourceIcon.SetActive(true);
							}
						}
					}
				}
				// Full storage swaps the collect icon for the greyed one, and falling below the
				// cap swaps it back. While either icon is up, the tick stops here.
				if (this.m_ResourceIcon.activeInHierarchy)
				{
					if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
					{
						int resGoldMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
						if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold >= resGoldMax)
						{
							this.m_ResourceIcon.SetActive(false);
							this.m_ResourceFilledIcon.SetActive(true);
						}
					}
					else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
					{
						int resSPMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
						if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp >= resSPMax)
						{
							this.m_ResourceIcon.SetActive(false);
							this.m_ResourceFilledIcon.SetActive(true);
						}
					}
				}
				if (this.m_ResourceFilledIcon.activeInHierarchy)
				{
					if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
					{
						int resGoldMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
						if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold < resGoldMax)
						{
							this.m_ResourceIcon.SetActive(true);
							this.m_ResourceFilledIcon.SetActive(false);
						}
					}
					else if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
					{
						int resSPMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
						if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp < resSPMax)
						{
							this.m_ResourceIcon.SetActive(true);
							this.m_ResourceFilledIcon.SetActive(false);
						}
					}
				}
				if (this.m_ResourceIcon.activeInHierarchy || this.m_ResourceFilledIcon.activeInHierarchy)
				{
					return;
				}
			}
			if (C_RoleDataEx.IsBizBuildingUnit(this.m_BuildingTemplete.Type))
			{
				if (!Project2App.instance.mapManager.RoadEditMode)
				{
					S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
					// The first empty citizen slot within MaxCitizen shows the citizen icon and
					// ends the tick.
					for (int i = 0; i < this.m_BuildingTemplete.MaxCitizen; i++)
					{
						if (s_BuildingData.business.citizenGUID[i] == -1)
						{
							this.m_StatePanel2.SetActive(false);
							if (this.m_ResourceIcon != null)
							{
								this.m_ResourceIcon.SetActive(false);
							}
							if (this.m_ResourceFilledIcon != null)
							{
								this.m_ResourceFilledIcon.SetActive(false);
							}
							this.m_StatePanel1.SetActive(true);
							this.m_StateIcon1.SetSprite("Icon_Citizen_ExistN_new");
							return;
						}
					}
				}
				else
				{
					this.m_StatePanel1.SetActive(false);
				}
			}
			if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
			{
				if (!Project2App.instance.mapManager.RoadEditMode)
				{
					S_BuildingData s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
					// A slot with no citizen shows the citizen icon and ends the tick. A slot with
					// a citizen but no position shows the disabled icon and keeps scanning, so a
					// later empty slot can still switch it to the citizen icon.
					for (int j = 0; j < this.m_BuildingTemplete.MaxCitizen; j++)
					{
						if (s_BuildingData.bunker.citizenGUID[j] == -1 || s_BuildingData.bunker.defPosIndex[j] == -1)
						{
							this.m_StatePanel2.SetActive(false);
							if (this.m_ResourceIcon != null)
							{
								this.m_ResourceIcon.SetActive(false);
							}
							if (this.m_ResourceFilledIcon != null)
							{
								this.m_ResourceFilledIcon.SetActive(false);
							}
							this.m_StatePanel1.SetActive(true);
							if (s_BuildingData.bunker.citizenGUID[j] == -1)
							{
								this.m_StateIcon1.SetSprite("Icon_Citizen_ExistN_new");
								return;
							}
							else
							{
								this.m_StateIcon1.SetSprite("Icon_BuildingDisable_new");
							}
						}
					}
				}
				else
				{
					this.m_StatePanel1.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Hides every panel and icon; the next panel tick may show them again.
	/// </summary>
	public void CloseStateInfoPanel()
	{
		this.m_StatePanel1.SetActive(false);
		this.m_StatePanel2.SetActive(false);
		if (this.m_ResourceIcon != null)
		{
			this.m_ResourceIcon.SetActive(false);
		}
		if (this.m_ResourceFilledIcon != null)
		{
			this.m_ResourceFilledIcon.SetActive(false);
		}
	}

	/// <summary>
	/// Created lazily at local (0, 160, -51). It is shown only for a positive bonus, with the gold
	/// or soul icon and the bonus text.
	/// </summary>
	private void ShowCombatPreviewResourcePanel(S_Unit_Tmp buildingTemplete, float locationPlus)
	{
		if (locationPlus <= 0f)
		{
			return;
		}
		if (this.m_CombatPreviewResourcePanel == null)
		{
			this.m_CombatPreviewResourcePanel = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Tiles/CombatPreviewResource");
			this.m_CombatPreviewResourcePanel.transform.parent = base.transform;
			this.m_CombatPreviewResourcePanel.transform.localPosition = new Vector3(0f, 160f, -51f);
		}
		string locationPlusText = string.Format("+{0:N1}%", locationPlus);
		this.m_CombatPreviewResourcePanel.SetActive(true);
		GameObject resourceIcon = this.m_CombatPreviewResourcePanel.transform.Find("ResourceIcon").gameObject;
		TextMeshPro resourceText = this.m_CombatPreviewResourcePanel.transform.Find("ResourceText").GetComponent<TextMeshPro>();
		if (buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
		{
			resourceIcon.GetComponent<tk2dSprite>().SetSprite("Icon_Gold_2");
		}
		else if (buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
		{
			resourceIcon.GetComponent<tk2dSprite>().SetSprite("Icon_Soul_2");
		}
		resourceText.text = locationPlusText;
	}

	private void CloseCombatPreviewResourcePanel()
	{
		if (this.m_CombatPreviewResourcePanel != null)
		{
			this.m_CombatPreviewResourcePanel.SetActive(false);
		}
	}

	private void CreateCombatPreviewPanel()
	{
	}

	/// <summary>
	/// While upgrading, the record's tmpID has already been advanced, so the preview uses the
	/// template one id lower: the level before the upgrade.
	/// </summary>
	private void OpenCombatPreviewPanel()
	{
		S_BuildingData s_BuildingData = null;
		switch (Project2App.instance.mapManager.GameMode)
		{
		case ENUM_GameMode.ENUM_GameMode_Manage:
			s_BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[this.m_GUID];
			break;
		case ENUM_GameMode.ENUM_GameMode_Combat:
			s_BuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[this.m_GUID];
			break;
		case ENUM_GameMode.ENUM_GameMode_Visit:
			s_BuildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[this.m_GUID];
			break;
		}
		if (s_BuildingData == null)
		{
			return;
		}
		S_Unit_Tmp buildingTemplete;
		if (s_BuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			buildingTemplete = GameDataDB.UnitDB.GetData(s_BuildingData.tmpID - 1);
		}
		else
		{
			buildingTemplete = this.m_BuildingTemplete;
		}
		Singleton<CombatPreviewPanel>.instance.Show(new Vector3(base.transform.position.x, base.transform.position.y + this.m_Animator.Sprite.GetBounds().size.y, -50f), buildingTemplete, this.GetLocationPlus(), base.transform);
		this.UpdatePreviewPanelHpOnBattel();
		if (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower || (this.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && this.m_BuildingTemplete.Attr.Attack > 0))
		{
			this.m_AttackRangeCollider.GetComponent<Renderer>().enabled = true;
		}
	}

	/// <summary>
	/// Works only in Combat during the Battling state. At 0 hp it also turns off the range
	/// renderer.
	/// </summary>
	public void UpdatePreviewPanelHpOnBattel()
	{
		if (Project2App.instance.mapManager.GameMode != ENUM_GameMode.ENUM_GameMode_Combat)
		{
			return;
		}
		if (Project2App.instance.mapManager.CombatManager.GetCombatData().state != ENUM_CombatState.ENUM_CombatState_Battling)
		{
			return;
		}
		S_BuildingCombatData buildingCombatData = Project2App.instance.combatManager.GetBuildingCombatData(this.m_GUID);
		if (buildingCombatData == null)
		{
			return;
		}
		Singleton<CombatPreviewPanel>.instance.UpdateHP(buildingCombatData.hp, base.transform);
		if (buildingCombatData.hp <= 0 && this.m_AttackRangeCollider != null)
		{
			this.m_AttackRangeCollider.GetComponent<Renderer>().enabled = false;
		}
	}

	/// <summary>
	/// The tutorial marker shows for Normal non-castle buildings whose BuildingCompleted guide has
	/// not been played for this template.
	/// </summary>
	public void CheckShowToturialGraphics()
	{
		if (this.m_State == ENUM_BuildingState.ENUM_BuildingState_Normal && this.m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Castle && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckCommon(ENUM_UserGuideType.BuildingCompleted, this.m_BuildingTemplete.GetGUID()))
		{
			this.ShowToturialGraphics();
		}
	}

	/// <summary>
	/// The marker is created once and placed 30 below the sprite top at z -51.
	/// </summary>
	public void ShowToturialGraphics()
	{
		if (this.m_ToturialGraphics == null)
		{
			this.m_ToturialGraphics = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Tiles/ToturialSprite");
			this.m_ToturialGraphics.transform.parent = base.gameObject.transform;
			this.m_ToturialGraphics.transform.transform.position = new Vector3(base.transform.position.x, base.transform.position.y + this.m_Animator.Sprite.GetBounds().size.y - 30f, -51f);
		}
	}

	/// <summary>
	/// The destroyed marker compares equal to null once Unity finishes the destroy, so a later
	/// ShowToturialGraphics creates a new one.
	/// </summary>
	public void CloseToturialGraphics()
	{
		if (this.m_ToturialGraphics != null)
		{
			UnityEngine.Object.Destroy(this.m_ToturialGraphics);
		}
	}

	/// <summary>
	/// Damage totals per attacker GUID for the current combat, cleared by Init and capped in size
	/// by BeAttack.
	/// </summary>
	public Dictionary<int, S_UnderAttackData> UnderAtkData = new Dictionary<int, S_UnderAttackData>();

	/// <summary>
	/// Local copy of the state. ChangeState keeps it matched to the record, except in the Destroyed
	/// branch, which sets only this field.
	/// </summary>
	protected ENUM_BuildingState m_State;

	/// <summary>
	/// Becomes true at the end of Init. Until then ChangeState skips every citizen and business
	/// side effect.
	/// </summary>
	private bool m_IsInited;

	private bool m_IsMoving;

	/// <summary>
	/// Start of the current build or upgrade, copied from the record's createTime. CacluLeftTime
	/// measures from it.
	/// </summary>
	private DateTime m_BuildTime;

	private TimeSpan m_RequiredTime;

	/// <summary>
	/// Countdown shown on a temple while a god power upgrades or is created; set through
	/// SetUpdateTime.
	/// </summary>
	private TimeSpan m_tsUpdateTime;

	private TimeSpan m_BuildLeftTime;

	private Tile doorTile;

	private Tile entryTile;

	public GameObject m_StateInfoPanel;

	public GameObject m_ResourceIcon;

	public tk2dSprite m_ResourceIconSprite;

	private BoxCollider m_ResourceIconCollider;

	public GameObject m_ResourceFilledIcon;

	public tk2dSprite m_ResourceFilledIconSprite;

	public GameObject m_StatePanel1;

	public tk2dSprite m_StateIcon1;

	public GameObject m_StatePanel2;

	public tk2dSprite m_StateIcon2;

	public TextMeshPro m_StateCountDownText;

	/// <summary>
	/// Floating harvest number, created on first use and then reused by ShowCollectNumber.
	/// </summary>
	private GameObject resourceCollectNumberText;

	private GameObject m_BuildLvUpPrompt;

	private GameObject m_PowerLvUpPrompt;

	/// <summary>
	/// Last gold value the level-up prompt was evaluated for.
	/// </summary>
	private int m_NowPlayerGold;

	/// <summary>
	/// Last SP value the temple power prompt was evaluated for.
	/// </summary>
	private int m_NowPlayerSp;

	private tk2dUIProgressBar guiHPBar;

	/// <summary>
	/// Combat self-range polygon points, already multiplied by the collider's scale.
	/// </summary>
	public Vector2[] m_SelfRangeColliderPoints;

	public GameObject m_SelfRangeCollider;

	private GameObject m_AttackRangeCollider;

	private GameObject m_MinAttackRangeCollider;

	private string m_AttackRangeColliderName;

	private GameObject m_DeployRadiusIndicator;

	/// <summary>
	/// Candidate deploy tiles from GetDeployPoint. Duplicates are possible, and ClearDeployPoint
	/// empties the list.
	/// </summary>
	private List<Tile> m_DeployTiles = new List<Tile>();

	private GameObject[] m_LocationLVRadiusIndicators;

	/// <summary>
	/// Offense troops currently targeting this building. An empty list ends the targeting
	/// indicator.
	/// </summary>
	private List<AIOffenseTroops> m_TacticalTargetingAttackers;

	private GameObject m_ConstructionGraphics;

	private bool m_CitizenWorkingFlag;

	private GameObject m_ToturialGraphics;

	/// <summary>
	/// Gold or SP total from just before the last harvest, handed to each flying resource icon.
	/// </summary>
	private int m_TempResourceCount;

	private bool m_FirstResourceAnimator;

	public Building.BeDestoryCallBack OnBeDestroyCallBack;

	private bool m_IsRebuilding;

	/// <summary>
	/// Accumulated frame time for the temple prompt check; it is never reset.
	/// </summary>
	private float m_CheckShowPowerLvUpTime;

	private GameObject m_CombatPreviewResourcePanel;
}
