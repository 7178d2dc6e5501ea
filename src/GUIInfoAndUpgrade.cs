/*
 * Shows one building's info, and optionally what its next level brings, in a single shared menu. A
 * caller picks a show type through CustomOpen, then fills the panel with SetDataByUnitTempleteID
 * (a bare template) or SetDataByBuildingGUID (a building the player owns). Both go through
 * SetCommonData. It draws the sprite, name and description, hides every type-specific panel and
 * reveals the one that matches the unit type. The data setters then write current values and "+N"
 * gains, taken from the template whose GUID is one higher, and push collected lists into five
 * nested DynamicListController subclasses. The complete and upgrade buttons run the building
 * checks again, open confirm boxes, and either call GUIBuilding.BuildingUpgrade or start an item
 * mall purchase. The data setters read m_UIShowType, so the show type from the latest CustomOpen
 * decides which branches run.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Robot;

/// <summary>
/// One instance serves both the plain info view and the upgrade view. Panels are not reset on
/// close; every SetData call hides and refills them, so what stays visible depends only on the last
/// SetData call.
/// </summary>
[Prefab("Prefabs/HUD/Menu/InfoAndUpgradeMenu")]
public class GUIInfoAndUpgrade : Singleton<GUIInfoAndUpgrade>
{
		////////////////////////////////////////////////////////////////////////////////////////////////////
		// 通用

		public tk2dUIItem m_CloseButton;
		/// <summary>
		/// Start resizes this object's BoxCollider to the UI screen size. Update ray-casts against
		/// it to hide an open tip.
		/// </summary>
		public GameObject m_InputMaskCollider;

		/// <summary>
		/// Only CustomOpen writes this. SetCommonData and both SetData methods read it to choose
		/// between current-level values only and current plus next-level gains with the upgrade
		/// area.
		/// </summary>
		public ENUM_InfoAndUpgradeShowType m_UIShowType { get; private set; }

		/// <summary>
		/// Holds the template last passed to SetCommonData. For an owned building this is the
		/// current level, one below tmpID while it is upgrading. Click handlers and the Collect
		/// methods read it, and its GUID + 1 is always taken as the next level.
		/// </summary>
		public S_Unit_Tmp m_UnitTemplete { get; private set; }

		/// <summary>
		/// SetDataByBuildingGUID sets this to the player's building record and
		/// SetDataByUnitTempleteID clears it. CollectAssignData, OnUpgradeButtonClick,
		/// UpgradeButtonClick and OnUpgradeConfirmBoxOK return early while it is null.
		/// </summary>
		public S_BuildingData m_BuildingData { get; private set; }

		////////////////////////////////////////////////////////////////////////////////////////////////////
		// 共用

		Vector3 m_BuildingSpriteOriLocalPos;

		/// <summary>
		/// Holds the building that must finish first when no worker is free. UpgradeButtonClick
		/// writes it and OnCompleteAndUpgradeConfirmBoxOK reads it later, possibly after a confirm
		/// box, so the value must stay unchanged between those two calls.
		/// </summary>
		int m_UpgradeingBuildingGUID;

		public TextMeshPro m_LVText;
		public TextMesh m_NameText;
		public tk2dSprite m_BuildingSprite;

		/// <summary>
		/// Shown only in the upgrade show types, and only when a next-level template exists; it
		/// then carries that template's BuildExp.
		/// </summary>
		public tk2dSlicedSprite m_GameExpFrame;
		public TextMesh m_GameExpTitleText;
		public TextMeshPro m_GameExpValueText;

		public GameObject m_HPContent;
		public TextMesh m_HPValueText;
		/// <summary>
		/// Each "PlusText" beside a value is shown only when the next level raises that value. The
		/// matching value text is then lifted to m_ValuePosYShift so the two lines fit.
		/// </summary>
		public TextMesh m_HPValuePlusText;
		public tk2dUIItem m_HPSprite;

		public GameObject m_DefenseContent;
		public TextMesh m_DefenseValueText;
		public TextMesh m_DefenseValuePlusText;
		public tk2dUIItem m_DefenseSprite;

		/// <summary>
		/// SmartTextMesh does not re-lay out by itself. Every text change in this class sets
		/// NeedsLayout and calls ForceUpdate right after.
		/// </summary>
		public SmartTextMesh m_DescValueText;
		/// <summary>
		/// Local Y that a value text moves to while its "+N" line is visible; otherwise its local Y
		/// is 0.
		/// </summary>
		public float m_ValuePosYShift;

		////////////////////////////////////////////////////////////////////////////////////////////////////
		// ■城堡

		public GameObject m_CastleContent;

		public tk2dUIItem m_GoldMaxSprite;
		public TextMesh m_GoldValueText;
		public TextMesh m_GoldValuePlusText;
		/// <summary>
		/// For a castle, SetDataByBuildingGUID hides both max texts and shows only the plain
		/// storage values.
		/// </summary>
		public TextMesh m_GoldMaxText;


		public tk2dUIItem m_SoulMaxSprite;
		public TextMesh m_SoulValueText;
		public TextMesh m_SoulValuePlusText;
		public TextMesh m_SoulMaxText;

		public tk2dUIItem m_PeopleNumSprite;
		public TextMesh m_PeopleNumValueText;
		public TextMesh m_PeopleNumValuePlusText;

		public tk2dUIItem m_LvLimitationSprite;
		public TextMesh m_LvLimitationText;
		public TextMesh m_LvLimitationPlusText;

		/// <summary>
		/// Shown only when the castle unlock list is longer than its visible area.
		/// </summary>
		public GameObject m_ScrollAreaArrows;

		/// <summary>
		/// A single tip popup shared by every sprite click handler. Each handler does nothing while
		/// a tip is showing, and Update hides the tip when a press hits the input mask.
		/// </summary>
		public GUITipSprite m_tipScript;

		/// <summary>
		/// Holds the castle's next-level unlock list; only the upgrade show types make it visible.
		/// </summary>
		public GameObject m_CastleUpgradeContent;

		public InfoCastleDynamicListController m_InfoCastleDynamicListController;

		/// <summary>
		/// Filled in place by CollectNextLevelUnit and given by reference to the castle list
		/// controller as m_DisplayData, so clearing it also empties what the controller shows.
		/// </summary>
		List<S_Unit_Tmp> m_CollectUnitTemplete = new List<S_Unit_Tmp>();

		/// <summary>
		/// Filled by CollectNextLevelCitizen and handed to the castle controller as m_DisplayData2;
		/// its rows come after the unit rows.
		/// </summary>
		List<S_Citizen_Tmp> m_CollectCitizenTemplete = new List<S_Citizen_Tmp>();


		////////////////////////////////////////////////////////////////////////////////////////////////////
		// ■傳送陣

		public GameObject m_TelePortContent;

		/// <summary>
		/// Its data is a fixed set of five indices, so refreshing it only redraws.
		/// </summary>
		public InfoTelePortDynamicListController m_InfoTelePortDynamicListController;


		////////////////////////////////////////////////////////////////////////////////////////////////////
		// ■弓箭手

		public GameObject m_BarrackContent;
		/// <summary>
		/// In upgrade views, the star level row gets a "+N" line placed to the right of the value.
		/// The max rows row writes its gain into the same text.
		/// </summary>
		public tk2dUIItem m_StarLvSprite;
		public TextMesh m_StarLvValueText;
		public TextMesh m_StarLvValuePlusText;
		public tk2dUIItem m_MaxRowsSprite;
		public TextMesh m_MaxRowsText;

		////////////////////////////////////////////////////////////////////////////////////////////////////
		// ■祭壇

		public GameObject m_TempleContent;

		public InfoGodPowerDynamicListController m_InfoGodPowerDynamicListController;


		////////////////////////////////////////////////////////////////////////////////////////////////////
		// ■研習塔

		public GameObject m_PracticingTowerContent;
		public tk2dTextMesh m_GoldBuffValueText;
		public tk2dTextMesh m_SoulBuffValueText;
		public tk2dTextMesh m_PracticeSkillValueText;
		public tk2dTextMesh m_PracticeAdventureValueText;


		////////////////////////////////////////////////////////////////////////////////////////////////////
		// ■寺廟

		public GameObject m_HospitalContent;
		public tk2dTextMesh m_HPBuffValueText;


		////////////////////////////////////////////////////////////////////////////////////////////////////
		// ■鞋店

		public GameObject m_ShoeStoreContent;
		public tk2dTextMesh m_SpeedBuffValueText;

		////////////////////////////////////////////////////////////////////////////////////////////////////
		// ■資源(黃金)

		public GameObject m_ProduceContent;

		public tk2dUIItem m_ProduceSpeedSprite;
		public TextMesh m_ProduceSpeedValueText;
		public TextMesh m_ProduceSpeedValuePlusText;

		/// <summary>
		/// SetCommonData swaps its icon between gold and soul versions. Clicks are taken by the
		/// separate ForClick item.
		/// </summary>
		public tk2dSprite m_ProduceMaxSprite;
		public tk2dUIItem m_ProduceMaxSpriteForClick;

		public TextMesh m_ProduceMaxText;
		public TextMesh m_ProduceMaxPlusText;

		public tk2dSprite m_ProduceStoreSprite;
		public tk2dUIItem m_ProduceStoreSpriteForClick;

		public TextMesh m_ProduceStoreText;
		public TextMesh m_ProduceStorePlusText;

		/// <summary>
		/// Shared by Gold and SP buildings. It shows assigned citizen GUIDs first, then slot frame
		/// types.
		/// </summary>
		public InfoAssignDynamicListController m_InfoProduceDynamicListController;

		/// <summary>
		/// One entry per citizen slot, copied from the building's business citizen GUIDs; filled
		/// only in the BuildingInfo show type.
		/// </summary>
		List<int> m_CollectProduceAssignData = new List<int>();

		/// <summary>
		/// One entry per slot: 0 for a slot the current level already has, 1 for a slot the next
		/// level adds.
		/// </summary>
		List<int> m_CollectProduceFrameType = new List<int>();

		////////////////////////////////////////////////////////////////////////////////////////////////////
		// ■堡壘

		public GameObject m_BunkerContent;
		/// <summary>
		/// For a bunker, this row shows the template's Attr.Attack, and its "+N" compares Attack
		/// with the next template.
		/// </summary>
		public TextMesh m_AddMaxHPValueText;
		public TextMesh m_AddMaxHPValuePlusText;
		public tk2dUIItem m_AddMaxHPSprite;
		public InfoAssignDynamicListController m_InfoBunkerDynamicListController;

		/// <summary>
		/// Bunker counterparts of the produce lists; CollectAssignData and CollectFrameType fill
		/// them in the same way.
		/// </summary>
		List<int> m_CollectBunkerAssignData = new List<int>();

		List<int> m_CollectBunkerFrameType = new List<int>();

		////////////////////////////////////////////////////////////////////////////////////////////////////
		// ■防禦塔

		public GameObject m_TowerContent;
		/// <summary>
		/// SetCommonData picks its icon from the template's attack type; clicks go to
		/// m_TowerAttackSpriteForClick.
		/// </summary>
		public tk2dSprite m_TowerAttackSprite;
		public tk2dUIItem m_TowerAttackSpriteForClick;
		public TextMesh m_TowerAttackValueText;
		public TextMesh m_TowerAttackValuePlusText;
		public tk2dUIItem m_TowerDefenseSprite;
		public TextMesh m_TowerDefenseValueText;
		public TextMesh m_TowerDefenseValuePlusText;

		////////////////////////////////////////////////////////////////////////////////////////////////////
		// 升級區

		public GameObject m_UpgradeContent;

		/// <summary>
		/// SetDataByBuildingGUID fills the price, time and gem texts from the next-level template.
		/// </summary>
		public TextMeshPro m_PriceText;

		public TextMeshPro m_TimeText;


		/// <summary>
		/// Enabled on every fill, then disabled together with the upgrade button when the castle
		/// level or game level is too low. The Disable sprites are shown over the buttons in that
		/// case.
		/// </summary>
		public tk2dUIItem m_CompleteButton;

		public tk2dSprite m_CompleteSpriteDisable;

		public TextMesh m_CompleteText;

		/// <summary>
		/// Shows the item mall point cost to finish at once: the time price plus the gold price of
		/// the next level.
		/// </summary>
		public TextMeshPro m_GemText;


		public tk2dSprite m_UpgradeSpriteDisable;

		public tk2dUIItem m_UpgradeButton;

		public TextMesh m_UpgradeText;

		public TextMesh m_NeedText;

		/// <summary>
		/// Builds the slot graphics of all five list controllers once. It also records the building
		/// sprite's starting position before anything moves it; SetCommonData restores that
		/// position each time, so scale offsets never pile up.
		/// </summary>
		protected virtual void Awake()
		{
				{
						// The castle, teleport and god-power controllers hook their slot clicks to
						// Singleton<GUIInfoAndUpgrade>.instance during this call, so that instance
						// must resolve by the time Awake runs.
						m_InfoCastleDynamicListController.CreateListGraphics();

						m_InfoTelePortDynamicListController.CreateListGraphics();

						m_InfoGodPowerDynamicListController.CreateListGraphics();

						m_InfoProduceDynamicListController.CreateListGraphics();

						m_InfoBunkerDynamicListController.CreateListGraphics();
				}

				m_BuildingSpriteOriLocalPos = m_BuildingSprite.transform.localPosition;
		}

		/// <summary>
		/// Unity runs Start once per object, so the click handlers added here are attached once and
		/// are not doubled when the menu is opened again.
		/// </summary>
		void Start()
		{
				// 強制回歸原高度
				InitPos();

				{
						// The mask collider is sized to the UI screen's width and height with a
						// depth of 1, so it is a screen-sized target for the ray in Update.
						m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(
								SpriteHelper.GetScreenWidthForUI(),
								SpriteHelper.GetScreenHeightForUI(),
								1.0f
						);

						m_CloseButton.OnClickUIItem += OnCloseButtonClick;

						m_CompleteButton.OnClickUIItem += OnCompleteButtonClick;

						m_UpgradeButton.OnClickUIItem += OnUpgradeButtonClick;

						// Fixed labels are set once from the string table; the data setters never
						// rewrite them.
						m_GameExpTitleText.text = GameDataDB.StrID(4013);

						m_CompleteText.text = GameDataDB.StrID(125);

						m_UpgradeText.text = GameDataDB.StrID(109);

						m_HPSprite.OnClickUIItem += OnHPSpriteClick;

						m_DefenseSprite.OnClickUIItem += OnDefenseSpriteClick;

						m_StarLvSprite.OnClickUIItem += OnStarLvSpriteClick;

						m_MaxRowsSprite.OnClickUIItem += OnMaxRowsSpriteClick;

						m_ProduceSpeedSprite.OnClickUIItem += OnProduceSpeedSpriteClick;

						m_ProduceMaxSpriteForClick.OnClickUIItem += OnProduceMaxSpriteClick;

						m_ProduceStoreSpriteForClick.OnClickUIItem += OnProduceStoreSpriteClick;

						m_TowerAttackSpriteForClick.OnClickUIItem += OnAttackSpriteClick;

						// The tower defense sprite shares OnDefenseSpriteClick with the common
						// defense sprite, so both show the same tip built from the template's
						// Defense.
						m_TowerDefenseSprite.OnClickUIItem += OnDefenseSpriteClick;

						m_GoldMaxSprite.OnClickUIItem += OnCastleGoldMaxSpriteClick;

						m_SoulMaxSprite.OnClickUIItem += OnCastleSoulMaxSpriteClick;

						m_PeopleNumSprite.OnClickUIItem += OnCastlePeopleNumSpriteClick;

						m_LvLimitationSprite.OnClickUIItem += OnCastleLvLimitationSpriteClick;

						m_AddMaxHPSprite.OnClickUIItem += OnAddMaxHPSpriteClick;
				}
		}

		/// <summary>
		/// Runs only while a tip is visible. On a left mouse press it casts a ray from the GUI
		/// camera through the pointer, and hides the tip if the ray hits the mask collider.
		/// </summary>
		void Update()
		{
				if (m_tipScript.GetShow())
				{
						if (Input.GetKeyDown(KeyCode.Mouse0))
						{
								var ray = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);

								RaycastHit hit;

								if (m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(ray, out hit, Mathf.Infinity))
								{
										m_tipScript.SetHide();
								}
						}
				}
		}

		/// <summary>
		/// Scroll handlers are attached here and removed in OnDisable. Each enable is paired with
		/// one disable, so reopening never leaves a controller with two subscriptions.
		/// </summary>
		void OnEnable()
		{
				{
						m_InfoCastleDynamicListController.m_ScrollableArea.OnScroll += m_InfoCastleDynamicListController.OnScroll;

						m_InfoTelePortDynamicListController.m_ScrollableArea.OnScroll += m_InfoTelePortDynamicListController.OnScroll;

						m_InfoGodPowerDynamicListController.m_ScrollableArea.OnScroll += m_InfoGodPowerDynamicListController.OnScroll;

						m_InfoProduceDynamicListController.m_ScrollableArea.OnScroll += m_InfoProduceDynamicListController.OnScroll;

						m_InfoBunkerDynamicListController.m_ScrollableArea.OnScroll += m_InfoBunkerDynamicListController.OnScroll;
				}
		}

		void OnDisable()
		{
				{
						m_InfoCastleDynamicListController.m_ScrollableArea.OnScroll -= m_InfoCastleDynamicListController.OnScroll;

						m_InfoTelePortDynamicListController.m_ScrollableArea.OnScroll -= m_InfoTelePortDynamicListController.OnScroll;

						m_InfoGodPowerDynamicListController.m_ScrollableArea.OnScroll -= m_InfoGodPowerDynamicListController.OnScroll;

						m_InfoProduceDynamicListController.m_ScrollableArea.OnScroll -= m_InfoProduceDynamicListController.OnScroll;

						m_InfoBunkerDynamicListController.m_ScrollableArea.OnScroll -= m_InfoBunkerDynamicListController.OnScroll;
				}
		}

		// 自訂開啟
		public void CustomOpen(
				bool bSmooth,
				ENUM_InfoAndUpgradeShowType showType
		)
		{
				m_UIShowType = showType;

				if (bSmooth)
				{
						OpenEX();
				}
				else
				{
						Open();
				}
		}

		#region cSingleton

		/// <summary>
		/// Registers this menu in three places: the translucent mask list, the map's input lock
		/// list, and GUIRoot's open UI list with UICloseCondition.Both. Close removes it from the
		/// same three.
		/// </summary>
		public override void Open()
		{
				base.Open();

				Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);

				Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

				Singleton<GUIRoot>.instance.AddOpenUI(this, UICloseCondition.Both);
		}

		/// <summary>
		/// Turns the three buttons back on, because CloseEX disables them. Without this, the next
		/// opening would start with dead buttons.
		/// </summary>
		public override void Close()
		{
				base.Close();

				m_CloseButton.enabled = true;

				m_CompleteButton.enabled = true;

				m_UpgradeButton.enabled = true;

				Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);

				Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);

				Singleton<GUIRoot>.instance.RemoveOpenUI(this);
		}

		/// <summary>
		/// Disables the close, complete and upgrade buttons, so clicks during the closing are
		/// ignored. Close turns them back on.
		/// </summary>
		public override void CloseEX()
		{
				base.CloseEX();

				m_CloseButton.enabled = false;

				m_CompleteButton.enabled = false;

				m_UpgradeButton.enabled = false;
		}

		#endregion

		/// <summary>
		/// Draws everything that does not depend on owning the building: sprite, scale, level, name
		/// and description. It also resets the visibility of every type panel. Both SetData methods
		/// call it before they write their own numbers.
		/// </summary>
		void SetCommonData(S_Unit_Tmp unitTemplete)
		{
				// A null template leaves the whole display and m_UnitTemplete as they were.
				if (null == unitTemplete)
				{
						return;
				}

				m_UnitTemplete = unitTemplete;

				// Without a resource ID, the sprite, exp frame and scaling are skipped. Text and
				// panel visibility are still updated.
				if (null != unitTemplete.UnitResID)
				{
						switch (m_UIShowType)
						{
								// 建物資訊
								case ENUM_InfoAndUpgradeShowType.BuildingInfo:
										m_GameExpFrame.gameObject.SetActive(false);

										SpriteHelper.SetBuildingSprite(m_BuildingSprite, unitTemplete);
										break;

								// 建物資訊及升級
								case ENUM_InfoAndUpgradeShowType.BuildingInfoAndUpgrade:
								// 建物資訊及升級(預覽)
								case ENUM_InfoAndUpgradeShowType.PreviewBuildingInfoAndUpgrade:
										// In upgrade views, the sprite and exp gain show the next
										// level. If the next template is missing, only a warning
										// is logged, and the frame and sprite are not touched.
										S_Unit_Tmp nextLevelUnitTemplete = null;

										nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(unitTemplete.GUID + 1);

										if (null == nextLevelUnitTemplete)
										{
												Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + unitTemplete.GUID);
										}
										else
										{
												m_GameExpFrame.gameObject.SetActive(true);

												m_GameExpValueText.text = string.Format("+{0:N0}", nextLevelUnitTemplete.BuildExp);

												SpriteHelper.SetBuildingSprite(m_BuildingSprite, nextLevelUnitTemplete);
										}
										break;

								default:
										break;
						}

						// reset
						m_BuildingSprite.scale = new Vector3(1.0f, 1.0f, 1.0f);

						m_BuildingSprite.transform.localPosition = m_BuildingSpriteOriLocalPos;

						Vector3 UntrimmedBuildingSpriteSize = m_BuildingSprite.GetUntrimmedBounds().size;

						var buildingSpriteBounds = m_BuildingSprite.GetBounds();

						// The sprite is moved down by its bounds centre Y, multiplied by a factor
						// that depends on SpaceX. Example: a centre Y of 20 with SpaceX 2 gives an
						// offset of 36, so the sprite sits 36 below its original local Y.
						float fSpriteOffsetX = buildingSpriteBounds.center.y;

						// A SpaceX other than 2, 3, 4 or 6 keeps scale 1 and the unscaled offset,
						// the same as 6.
						switch (unitTemplete.SpaceX)
						{
								case 2:
										m_BuildingSprite.scale = new Vector3(1.8f, 1.8f, 1.0f);

										fSpriteOffsetX *= 1.8f;

										break;

								case 3:
										m_BuildingSprite.scale = new Vector3(1.8f, 1.8f, 1.0f);

										fSpriteOffsetX *= 1.8f;

										break;

								case 4:
										m_BuildingSprite.scale = new Vector3(1.45f, 1.45f, 1.0f);

										fSpriteOffsetX *= 1.4f;

										break;

								case 6:
										m_BuildingSprite.scale = new Vector3(1.0f, 1.0f, 1.0f);

										break;
						}

						m_BuildingSprite.transform.localPosition = new Vector3(
								m_BuildingSpriteOriLocalPos.x,
								m_BuildingSpriteOriLocalPos.y - fSpriteOffsetX,
								m_BuildingSpriteOriLocalPos.z
						);
				}

				// Wraps the string table label in TextMeshPro <sub> tags and appends the number.
				// Level 3 gives the label in subscript followed by "3".
				m_LVText.text = "<sub>" + GameDataDB.StrID(164) + "</sub>" + unitTemplete.Level.ToString();

				// The shadow component is updated after the name changes, so its copy matches the
				// new text.
				m_NameText.text = unitTemplete.Name_CH; m_NameText.GetComponent<MitShadowText>().UpdateFont();

				m_DescValueText.UnwrappedText = unitTemplete.Note_CH;

				m_DescValueText.NeedsLayout = true;

				m_DescValueText.ForceUpdate();

				// Every type panel and the upgrade area are hidden, and HP and defense are shown.
				// The switch below then enables only what this unit type needs. Only
				// SetDataByBuildingGUID can turn the upgrade area back on.
				m_CastleContent.SetActive(false);

				m_TelePortContent.SetActive(false);

				m_BarrackContent.SetActive(false);

				m_TempleContent.SetActive(false);

				m_PracticingTowerContent.SetActive(false);

				m_HospitalContent.SetActive(false);

				m_ShoeStoreContent.SetActive(false);

				m_ProduceContent.SetActive(false);

				m_BunkerContent.SetActive(false);

				m_TowerContent.SetActive(false);

				m_UpgradeContent.SetActive(false);

				m_HPContent.SetActive(true);

				m_DefenseContent.SetActive(true);

				switch (unitTemplete.Type)
				{
						case ENUM_UnitType.ENUM_UnitType_Castle:
								{
										m_CastleContent.SetActive(true);
								}
								break;

						// Teleports show neither HP nor defense; their panel holds the five-entry
						// teleport list instead.
						case ENUM_UnitType.ENUM_UnitType_Teleport:
								{
										m_HPContent.SetActive(false);

										m_DefenseContent.SetActive(false);


										m_TelePortContent.SetActive(true);

										RefreshTelePortSlotAll();
								}
								break;

						// Towers hide the common defense row because their panel has its own
						// defense row next to attack.
						case ENUM_UnitType.ENUM_UnitType_Tower:
								{
										m_DefenseContent.SetActive(false);


										m_TowerContent.SetActive(true);

										// Physical attackers with a positive AirAtk_Per get the
										// air icon and other physical attackers get the normal
										// one; magic gets the magic icon. Any other attack type
										// keeps whatever icon was set before. SetSprite returns
										// false when the sprite is missing, and that case is only
										// logged.
										switch (unitTemplete.AttackType)
										{
												case ENUM_AttackType.ENUM_AttackType_Physical:
														{
																if (unitTemplete.Attr.AirAtk_Per > 0)
																{
																		if (!m_TowerAttackSprite.SetSprite("Icon_AirAttack_2"))
																		{
																				Debug.LogWarning("Resources can't find! UnitTempleteID: " + unitTemplete.GUID + ", ResID: " + "Icon_AirAttack");
																		}
																}
																else
																{
																		if (!m_TowerAttackSprite.SetSprite("Icon_Attack_2"))
																		{
																				Debug.LogWarning("Resources can't find! UnitTempleteID: " + unitTemplete.GUID + ", ResID: " + "Icon_Attack");
																		}
																}
														}
														break;

												case ENUM_AttackType.ENUM_AttackType_Magic:
														{
																if (!m_TowerAttackSprite.SetSprite("Icon_MagicAttack_2"))
																{
																		Debug.LogWarning("Resources can't find! UnitTempleteID: " + unitTemplete.GUID + ", ResID: " + "Icon_MagicAttack");
																}
														}
														break;

												default:
														break;
										}
								}
								break;

						case ENUM_UnitType.ENUM_UnitType_Bunker:
								{
										// The row is reset first: the position is unshifted and
										// "+N" is hidden. Upgrade views turn them back on only for
										// a positive gain. Example: Attack 100 now and 150 next
										// shows "+ 50" and lifts the value; 150 now and 150 next
										// shows no gain line.
										SetTransformPosYShift(m_AddMaxHPValueText.transform, false);

										m_AddMaxHPValuePlusText.gameObject.SetActive(false);

										switch (m_UIShowType)
										{
												// 建物資訊
												case ENUM_InfoAndUpgradeShowType.BuildingInfo:
														{
																m_AddMaxHPValueText.text = string.Format("{0:N0}", unitTemplete.Attr.Attack);
														}
														break;

												// 建物資訊及升級
												case ENUM_InfoAndUpgradeShowType.BuildingInfoAndUpgrade:
												// 建物資訊及升級(預覽)
												case ENUM_InfoAndUpgradeShowType.PreviewBuildingInfoAndUpgrade:
														{
																S_Unit_Tmp nextLevelUnitTemplete = null;

																nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(unitTemplete.GUID + 1);

																if (null == nextLevelUnitTemplete)
																{
																		Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + unitTemplete.GUID);
																}
																else
																{
																		int addMaxHPValue = nextLevelUnitTemplete.Attr.Attack - unitTemplete.Attr.Attack;

																		if (addMaxHPValue > 0)
																		{
																				m_AddMaxHPValuePlusText.text = string.Format("+ {0:N0}", addMaxHPValue);

																				SetTransformPosYShift(m_AddMaxHPValueText.transform, true);

																				m_AddMaxHPValuePlusText.gameObject.SetActive(true);
																		}

																		m_AddMaxHPValueText.text = string.Format("{0:N0}", unitTemplete.Attr.Attack);
																}
														}
														break;

												default:
														break;
										}


										m_BunkerContent.SetActive(true);
								}
								break;

						// The god-power list is redrawn before its panel becomes visible.
						case ENUM_UnitType.ENUM_UnitType_Temple:
								{
										RefreshTempleSlotAll();

										m_TempleContent.SetActive(true);
								}
								break;

						case ENUM_UnitType.ENUM_UnitType_Barrack:
								{
										m_BarrackContent.SetActive(true);
								}
								break;

						case ENUM_UnitType.ENUM_UnitType_TrainingRoom:
								{
										m_PracticingTowerContent.SetActive(true);
								}
								break;

						case ENUM_UnitType.ENUM_UnitType_Hospital:
								{
										m_HospitalContent.SetActive(true);
								}
								break;

						case ENUM_UnitType.ENUM_UnitType_ShoeStore:
								{
										m_ShoeStoreContent.SetActive(true);
								}
								break;

						// Gold and SP buildings share one panel; only the two icons differ. Every
						// other type leaves these icons unchanged.
						case ENUM_UnitType.ENUM_UnitType_Gold:
						case ENUM_UnitType.ENUM_UnitType_SP:
								{
										m_ProduceContent.SetActive(true);

										if (ENUM_UnitType.ENUM_UnitType_Gold == unitTemplete.Type)
										{
												m_ProduceMaxSprite.SetSprite("Icon_Gold_2");

												m_ProduceStoreSprite.SetSprite("Icon_GoldMax_2");
										}
										else if (ENUM_UnitType.ENUM_UnitType_SP == unitTemplete.Type)
										{
												m_ProduceMaxSprite.SetSprite("Icon_Soul_2");

												m_ProduceStoreSprite.SetSprite("Icon_SoulMax_2");
										}
								}
								break;

						default:
								break;
				}
		}

		/// <summary>
		/// Writes an absolute local Y and keeps X and Z, so repeated calls never accumulate. With
		/// false the row returns to Y 0.
		/// </summary>
		private void SetTransformPosYShift(Transform t, bool shift)
		{
				var pos = t.localPosition;

				if (shift)
				{
						pos.y = m_ValuePosYShift;
				}
				else
				{
						pos.y = 0.0f;
				}

				t.localPosition = pos;
		}

		/// <summary>
		/// Shows a template with no owned building behind it. m_BuildingData is cleared, HP and
		/// defense come straight from the template, no "+N" line is shown, and the upgrade area
		/// stays hidden because SetCommonData hid it.
		/// </summary>
		public void SetDataByUnitTempleteID(int unitTempleteID)
		{
				// An unknown ID returns before m_BuildingData is cleared, so the previous building
				// stays selected.
				S_Unit_Tmp unitTemplete = GameDataDB.UnitDB.GetData(unitTempleteID);

				if (null == unitTemplete)
				{
						return;
				}

				// Cleared before SetCommonData, so handlers that need a building see none for this
				// view.
				m_BuildingData = null;

				SetCommonData(unitTemplete);

				// 建物資訊
				{
						// ■血量
						m_HPValueText.text = string.Format("{0:N0}", unitTemplete.Attr.MaxHP);

						m_HPValuePlusText.gameObject.SetActive(false);

						SetTransformPosYShift(m_HPValueText.transform, false);


						// ■護甲
						m_DefenseValueText.text = string.Format("{0:N0}", unitTemplete.Attr.Defense);

						m_DefenseValuePlusText.gameObject.SetActive(false);

						SetTransformPosYShift(m_DefenseValueText.transform, false);


						// ■防禦塔
						switch (unitTemplete.Type)
						{
								case ENUM_UnitType.ENUM_UnitType_Tower:
										{
												// 攻擊攻速
												m_TowerAttackValueText.text = string.Format("{0:N0} /s", GUIBuildingList.GetBuildingAttackDPSByTempleteID(m_UnitTemplete.GUID));

												SetTransformPosYShift(m_TowerAttackValueText.transform, false);


												// 護甲
												SetTransformPosYShift(m_TowerDefenseValueText.transform, false);

												// The tower defense text is written only in the
												// BuildingInfo type; other types leave it as it was.
												switch (m_UIShowType)
												{
														// 建物資訊
														case ENUM_InfoAndUpgradeShowType.BuildingInfo:
																{
																		m_TowerDefenseValueText.text = string.Format("{0:N0}", unitTemplete.Attr.Defense);
																}
																break;

														default:
																break;
												}
										}
										break;

								case ENUM_UnitType.ENUM_UnitType_Bunker:
										{
												// Both bunker lists start empty. In BuildingInfo,
												// CollectFrameType adds a slot for each current
												// citizen place plus any the next level adds; no
												// assigned citizens are listed because there is no
												// building. In other show types both lists stay
												// empty, so the list shows no rows.
												m_CollectBunkerAssignData.Clear();

												m_CollectBunkerFrameType.Clear();

												switch (m_UIShowType)
												{
														// 建物資訊
														case ENUM_InfoAndUpgradeShowType.BuildingInfo:
																{
																		CollectFrameType();
																}
																break;

														default:
																break;
												}


												RefreshBunkerSlotAll();
										}
										break;

								case ENUM_UnitType.ENUM_UnitType_Barrack:
										{
												// Without a building, the star row shows "0/" and
												// the role's current star maximum, and the rows
												// value is fixed at 1.
												int BarrackStarMax = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv);

												m_StarLvValueText.text = string.Format("0/{0}", BarrackStarMax);

												m_MaxRowsText.text = string.Format("{0:N0}", 1);
										}
										break;

								case ENUM_UnitType.ENUM_UnitType_Gold:
								case ENUM_UnitType.ENUM_UnitType_SP:
										{
												// Same pattern as the bunker: only BuildingInfo
												// fills frame types, and assigned data stays empty.
												m_CollectProduceAssignData.Clear();

												m_CollectProduceFrameType.Clear();

												switch (m_UIShowType)
												{
														// 建物資訊
														case ENUM_InfoAndUpgradeShowType.BuildingInfo:
														{
																CollectFrameType();
														}
														break;

														default:
														break;
												}


												RefreshProduceSlotAll();
										}
										break;

								default:
										break;
						}
				}
		}

		/// <summary>
		/// Returns the current-level template of an owned building.
		/// </summary>
		public static S_Unit_Tmp GetUnitTemplateByBuildingGUID(int BuildingGUID)
		{
				return GetUnitTemplateByBuildingGUID(BuildingGUID, false);
		}

		/// <summary>
		/// Maps a player building to a template ID. While the building is upgrading, tmpID is
		/// treated as one level ahead and is lowered by one; bNextLv then adds one. Example: tmpID
		/// 1050 while upgrading gives 1049, or 1050 with bNextLv; tmpID 1050 while idle gives 1050,
		/// or 1051 with bNextLv. A missing building or template is logged and returns null.
		/// </summary>
		public static S_Unit_Tmp GetUnitTemplateByBuildingGUID(int BuildingGUID, bool bNextLv)
		{
				S_BuildingData buildingData = null;

				Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(
						BuildingGUID,
						out buildingData
				);

				if (null == buildingData)
				{
						Debug.LogWarning(string.Format("S_BuildingData can't find! BuildingGUID: {0}", BuildingGUID));

						return null;
				}

				int unitTempleteID = buildingData.tmpID;

				if (ENUM_BuildingState.ENUM_BuildingState_Upgrade == buildingData.state)
				{
						unitTempleteID--;
				}

				if (bNextLv)
				{
						unitTempleteID++;
				}

				S_Unit_Tmp unitTemplete = GameDataDB.UnitDB.GetData(unitTempleteID);

				if (null == unitTemplete)
				{
						Debug.LogWarning(string.Format("UnitTemplete can't find! UnitTempleteID: {0}", unitTempleteID));

						return null;
				}

				return unitTemplete;
		}

		/// <summary>
		/// Fills the panel for a building the player owns. It needs the building record, its
		/// template and the temp building data. If any is missing it returns early and leaves the
		/// previous display in place.
		/// </summary>
		public void SetDataByBuildingGUID(int buildingGUID)
		{
				S_BuildingData buildingData = null;

				Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(
						buildingGUID,
						out buildingData
				);

				if (null == buildingData)
				{
						return;
				}

				m_BuildingData = buildingData;

				S_Unit_Tmp unitTemplete = GetUnitTemplateByBuildingGUID(m_BuildingData.guid);

				if (null == unitTemplete)
				{
						return;
				}

				S_TempBuildingData tempBuildingData = null;

				Project2App.instance.roleSystem.GetRoleData().tempBuildingData.TryGetValue(
						buildingGUID,
						out tempBuildingData
				);

				if (null == tempBuildingData)
				{
						Debug.Log("GUID: " + buildingGUID + "S_TempBuildingData not Find!");

						return;
				}

				if (null == Project2App.instance.roleSystem.GetRoleData())
				{
						return;
				}

				// HP and defense come from the temp building's final attributes, not the template.
				// The gains below compare template values only.
				SetCommonData(unitTemplete);

				// ■血量
				m_HPValueText.text = string.Format("{0:N0}", tempBuildingData.buildAttr.final.maxHP);

				SetTransformPosYShift(m_HPValueText.transform, false);

				m_HPValuePlusText.gameObject.SetActive(false);


				// ■護甲
				m_DefenseValueText.text = string.Format("{0:N0}", tempBuildingData.buildAttr.final.defense);

				SetTransformPosYShift(m_DefenseValueText.transform, false);

				m_DefenseValuePlusText.gameObject.SetActive(false);


				// 升級區
				if ((ENUM_InfoAndUpgradeShowType.BuildingInfoAndUpgrade == m_UIShowType ||
						 ENUM_InfoAndUpgradeShowType.PreviewBuildingInfoAndUpgrade == m_UIShowType) &&
						unitTemplete.Level < unitTemplete.MaxLevel)
				{
						// The title switches to the string table format, filled with the name and
						// the next level number.
						m_NameText.text = string.Format(GameDataDB.StrID(4002), unitTemplete.Name_CH, unitTemplete.Level + 1);

						m_NameText.GetComponent<MitShadowText>().UpdateFont();

						// The upgrade area stays hidden while this building is already upgrading.
						// Its texts are still filled below.
						if (ENUM_BuildingState.ENUM_BuildingState_Upgrade != m_BuildingData.state)
						{
								m_UpgradeContent.SetActive(true);
						}

						// Both flags start true, and only the next-template branch can clear them.
						// When both levels are too low, the game-level message is written last and
						// replaces the castle-level one.
						bool bCastleLvEnough = true;

						bool bGameLvEnough = true;

						m_NeedText.gameObject.SetActive(false);

						int price = 0;

						S_Unit_Tmp nextLevelUnitTemplete = null;

						nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(unitTemplete.GUID + 1);

						if (null == nextLevelUnitTemplete)
						{
								Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + unitTemplete.GUID);
						}
						else
						{
								// The description shows the next level's note, replacing the
								// current one set by SetCommonData.
								m_DescValueText.UnwrappedText = nextLevelUnitTemplete.Note_CH;

								m_DescValueText.NeedsLayout = true;

								m_DescValueText.ForceUpdate();


								// Example: MaxHP 500 now and 650 next shows "+ 150" and lifts the
								// HP value. A drop or no change leaves "+N" hidden.
								int addMaxHP = nextLevelUnitTemplete.Attr.MaxHP - unitTemplete.Attr.MaxHP;

								if (addMaxHP > 0)
								{
										m_HPValuePlusText.text = string.Format("+ {0:N0}", addMaxHP);

										m_HPValuePlusText.gameObject.SetActive(true);

										SetTransformPosYShift(m_HPValueText.transform, true);
								}

								int addDefense = nextLevelUnitTemplete.Attr.Defense - unitTemplete.Attr.Defense;

								if (addDefense > 0)
								{
										m_DefenseValuePlusText.text = string.Format("+ {0:N0}", addDefense);

										m_DefenseValuePlusText.gameObject.SetActive(true);

										SetTransformPosYShift(m_DefenseValueText.transform, true);
								}

								price = nextLevelUnitTemplete.Cost;

								// 城堡等級不足
								if (Project2App.instance.roleSystem.GetRoleData().GetCastleLv() < nextLevelUnitTemplete.EnableLv)
								{
										m_NeedText.text = string.Format(GameDataDB.StrID(4003), nextLevelUnitTemplete.EnableLv);

										m_NeedText.gameObject.SetActive(true);

										bCastleLvEnough = false;
								}

								// 玩家等級不足
								int gameLv = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv;

								// The game level check applies only to the castle, which compares
								// the player's gameLv with the next template's BuildLimit.
								if (ENUM_UnitType.ENUM_UnitType_Castle == unitTemplete.Type && gameLv < nextLevelUnitTemplete.BuildLimit)
								{
										m_NeedText.text = string.Format(GameDataDB.StrID(4008), nextLevelUnitTemplete.BuildLimit);

										m_NeedText.gameObject.SetActive(true);

										bGameLvEnough = false;
								}

								// VertexGradient is a struct, so the copy is changed and assigned
								// back. The same local is reused for the gem text, and all four
								// corners are overwritten both times.
								VertexGradient textColor = m_PriceText.colorGradient;

								// 金錢不足顯示紅色
								if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < nextLevelUnitTemplete.Cost)
								{
										textColor.topLeft = new Color32(254, 61, 29, 255);
										textColor.topRight = new Color32(254, 61, 29, 255);
										textColor.bottomLeft = new Color32(208, 25, 5, 255);
										textColor.bottomRight = new Color32(208, 25, 5, 255);
								}
								else
								{
										textColor.topLeft = new Color32(234, 234, 234, 255);
										textColor.topRight = new Color32(255, 255, 255, 255);
										textColor.bottomLeft = new Color32(157, 157, 157, 255);
										textColor.bottomRight = new Color32(158, 158, 158, 255);
								}

								m_PriceText.colorGradient = textColor;

								m_PriceText.text = string.Format("{0:N0}", price);

								m_TimeText.text = WelriNia.TimeSpanToString(nextLevelUnitTemplete.BuildTime);


								// The instant-finish cost is the buy price of the full build time
								// plus the buy price of the full gold cost. Example: a time price
								// of 12 and a gold price of 30 shows 42. CompleteButtonClick and
								// OnCompleteConfirmBoxOK compute the same sum.
								int resourceMaxNewTimeCost = 0;

								int resourceMaxNewCost = 0;

								C_RoleDataEx.GetResourceBuyPrice(
										ENUM_ResourceBuyType.ENUM_ResourceBuy_Time,
										nextLevelUnitTemplete.BuildTime,
										ref resourceMaxNewTimeCost
								);

								C_RoleDataEx.GetResourceBuyPrice(
										ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold,
										nextLevelUnitTemplete.Cost,
										ref resourceMaxNewCost
								);

								int costMitMoney = resourceMaxNewTimeCost + resourceMaxNewCost;

								// The gem text turns red when item mall points are below that sum.
								if (Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint() < costMitMoney)
								{
										textColor.topLeft = new Color32(254, 61, 29, 255);
										textColor.topRight = new Color32(254, 61, 29, 255);
										textColor.bottomLeft = new Color32(208, 25, 5, 255);
										textColor.bottomRight = new Color32(208, 25, 5, 255);
								}
								else
								{
										textColor.topLeft = new Color32(234, 234, 234, 255);
										textColor.topRight = new Color32(255, 255, 255, 255);
										textColor.bottomLeft = new Color32(157, 157, 157, 255);
										textColor.bottomRight = new Color32(158, 158, 158, 255);
								}

								m_GemText.colorGradient = textColor;

								m_GemText.text = string.Format("{0:N0}", costMitMoney);


								// Buttons are enabled first and disabled only if a level check
								// failed. If the next template is missing this block is skipped
								// and the buttons keep their earlier state.
								m_UpgradeButton.enabled = true;

								m_UpgradeSpriteDisable.gameObject.SetActive(false);

								m_CompleteButton.enabled = true;

								m_CompleteSpriteDisable.gameObject.SetActive(false);

								if (!bCastleLvEnough || !bGameLvEnough)
								{
										m_UpgradeButton.enabled = false;

										m_UpgradeSpriteDisable.gameObject.SetActive(true);

										m_CompleteButton.enabled = false;

										m_CompleteSpriteDisable.gameObject.SetActive(true);
								}
						}
				}


				switch (unitTemplete.Type)
				{
						// ■城堡
						case ENUM_UnitType.ENUM_UnitType_Castle:
								{
										// For a castle, every "+N" line is hidden first. Gold and
										// soul both show the same MainStorage, so both gain lines
										// show the same number.
										m_GoldMaxText.gameObject.SetActive(false);

										m_GoldValuePlusText.gameObject.SetActive(false);

										m_SoulMaxText.gameObject.SetActive(false);

										m_SoulValuePlusText.gameObject.SetActive(false);

										m_PeopleNumValuePlusText.gameObject.SetActive(false);

										m_LvLimitationPlusText.gameObject.SetActive(false);

										int citizenCount = Project2App.instance.roleSystem.GetRoleData().GetCitizenCount();

										int citizenMax = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);

										m_GoldValueText.text = string.Format("{0:N0}", unitTemplete.MainStorage);

										m_SoulValueText.text = string.Format("{0:N0}", unitTemplete.MainStorage);

										SetTransformPosYShift(m_GoldValueText.transform, false);

										SetTransformPosYShift(m_SoulValueText.transform, false);

										m_CastleUpgradeContent.SetActive(false);

										switch (m_UIShowType)
										{
												// 建物資訊
												case ENUM_InfoAndUpgradeShowType.BuildingInfo:
														{
																// The level limit shown is capped at 99.
																m_PeopleNumValueText.text = string.Format("{0:N0} / {1:N0}", citizenCount, citizenMax);

																int lvLimitation = Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitation();

																if (lvLimitation > 99)
																{
																		lvLimitation = 99;
																}

																m_LvLimitationText.text = lvLimitation.ToString();
														}
														break;

												// 建物資訊及升級
												case ENUM_InfoAndUpgradeShowType.BuildingInfoAndUpgrade:
												// 建物資訊及升級(預覽)
												case ENUM_InfoAndUpgradeShowType.PreviewBuildingInfoAndUpgrade:
														{
																S_Unit_Tmp nextLevelUnitTemplete = null;

																nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(unitTemplete.GUID + 1);

																if (null == nextLevelUnitTemplete)
																{
																		Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + unitTemplete.GUID);

																		break;
																}

																int castleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();

																// The next castle level stops at the ResourceMaxDB
																// size. Example: with 20 entries and castle level
																// 20, nextCastleLv stays 20, so addCitizenMax is 0.
																int nextCastleLv = (castleLv >= GameDataDB.ResourceMaxDB.GetDataSize()) ? castleLv : castleLv + 1;

																int addCitizenMax = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen, nextCastleLv) - citizenMax;

																int addStorage = nextLevelUnitTemplete.MainStorage - unitTemplete.MainStorage;

																if (addStorage > 0)
																{
																		m_GoldValuePlusText.gameObject.SetActive(true);

																		m_SoulValuePlusText.gameObject.SetActive(true);

																		SetTransformPosYShift(m_GoldValueText.transform, true);

																		SetTransformPosYShift(m_SoulValueText.transform, true);

																		m_GoldValuePlusText.text = string.Format("+ {0:N0}", addStorage);

																		m_SoulValuePlusText.text = string.Format("+ {0:N0}", addStorage);
																}

																// Unlike the other rows, the citizen gain line is
																// shown even when the gain is 0 or less.
																m_PeopleNumValueText.text = string.Format("{0:N0} / {1:N0}", citizenCount, citizenMax);

																m_PeopleNumValuePlusText.text = string.Format(" + {0:N0}", addCitizenMax);

																// The gain text is placed right after the value
																// text: the value's rendered width is added to its
																// local X.
																var peopleNumBounds = m_PeopleNumValueText.GetComponent<Renderer>().bounds;

																var pos = m_PeopleNumValuePlusText.transform.localPosition;

																pos.x = m_PeopleNumValueText.transform.localPosition.x + peopleNumBounds.size.x;

																m_PeopleNumValuePlusText.transform.localPosition = pos;

																m_PeopleNumValuePlusText.gameObject.SetActive(true);


																int lvLimitation = Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitation();

																int nextLvLimitation = Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitationWithLv(nextCastleLv);

																if (lvLimitation > 99)
																{
																		lvLimitation = 99;
																}

																m_LvLimitationText.text = string.Format("{0}", lvLimitation);

																if (nextLvLimitation > 99)
																{
																		nextLvLimitation = 99;
																}

																// The gain is taken after both values are capped.
																// Example: 98 to 105 becomes 98 to 99 and shows " +
																// 1"; 99 to 105 gives 0 and stays hidden.
																if ((nextLvLimitation - lvLimitation) > 0)
																{
																		m_LvLimitationPlusText.text = string.Format(" + {0:N0}", nextLvLimitation - lvLimitation);

																		var lvLimitationBounds = m_LvLimitationText.GetComponent<Renderer>().bounds;

																		pos = m_LvLimitationPlusText.transform.localPosition;

																		pos.x = m_LvLimitationText.transform.localPosition.x + lvLimitationBounds.size.x;

																		m_LvLimitationPlusText.transform.localPosition = pos;

																		m_LvLimitationPlusText.gameObject.SetActive(true);
																}

																m_CastleUpgradeContent.SetActive(true);

																// Both lists must be collected before
																// RefreshCastleSlotAll, because the refresh hands
																// these lists to the controller.
																CollectNextLevelUnit();

																CollectNextLevelCitizen();

																RefreshCastleSlotAll();

																// When the content is longer than the visible area,
																// the arrows appear and the scroll jumps back to the
																// top. Otherwise the arrows are hidden and the
																// scroll position is left alone.
																if (m_InfoCastleDynamicListController.m_ScrollableArea.ContentLength > m_InfoCastleDynamicListController.m_ScrollableArea.VisibleAreaLength)
																{
																		m_ScrollAreaArrows.SetActive(true);

																		m_InfoCastleDynamicListController.m_ScrollableArea.Value = 0.0f;
																}
																else
																{
																		m_ScrollAreaArrows.SetActive(false);
																}
														}
														break;

												default:
														break;
										}
								}
								break;

						// ■防禦塔
						case ENUM_UnitType.ENUM_UnitType_Tower:
								{
										// 攻擊攻速
										m_TowerAttackValueText.text = string.Format("{0:N0} /s", GUIBuildingList.GetBuildingAttackDPSByGUID(buildingGUID));

										SetTransformPosYShift(m_TowerAttackValueText.transform, false);


										// 護甲
										m_TowerDefenseValueText.text = string.Format("{0:N0}", tempBuildingData.buildAttr.final.defense);

										SetTransformPosYShift(m_TowerDefenseValueText.transform, false);


										m_TowerAttackValuePlusText.gameObject.SetActive(false);

										m_TowerDefenseValuePlusText.gameObject.SetActive(false);

										switch (m_UIShowType)
										{
												// 建物資訊及升級
												case ENUM_InfoAndUpgradeShowType.BuildingInfoAndUpgrade:
												// 建物資訊及升級(預覽)
												case ENUM_InfoAndUpgradeShowType.PreviewBuildingInfoAndUpgrade:
														{
																S_Unit_Tmp nextLevelUnitTemplete = null;

																nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(unitTemplete.GUID + 1);

																if (null == nextLevelUnitTemplete)
																{
																		Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + unitTemplete.GUID);

																		break;
																}

																int addAttackDPS = GUIBuildingList.GetBuildingAttackDPSByTempleteID(nextLevelUnitTemplete.GUID) - GUIBuildingList.GetBuildingAttackDPSByTempleteID(unitTemplete.GUID);

																if (addAttackDPS > 0)
																{
																		m_TowerAttackValuePlusText.text = string.Format("+ {0:N0} /s", addAttackDPS);

																		SetTransformPosYShift(m_TowerAttackValueText.transform, true);

																		m_TowerAttackValuePlusText.gameObject.SetActive(true);
																}

																int addDefense = nextLevelUnitTemplete.Attr.Defense - unitTemplete.Attr.Defense;

																if (addDefense > 0)
																{
																		m_TowerDefenseValuePlusText.text = string.Format("+ {0:N0}", addDefense);

																		SetTransformPosYShift(m_TowerDefenseValueText.transform, true);

																		m_TowerDefenseValuePlusText.gameObject.SetActive(true);
																}
														}
														break;

												default:
														break;
										}
								}
								break;

						// ■堡壘
						case ENUM_UnitType.ENUM_UnitType_Bunker:
								{
										// BuildingInfo lists the citizens now assigned. Upgrade
										// views list slot frames instead, marking the slots the
										// next level adds. The two lists are never filled together
										// here.
										m_CollectBunkerAssignData.Clear();

										m_CollectBunkerFrameType.Clear();

										switch (m_UIShowType)
										{
												// 建物資訊
												case ENUM_InfoAndUpgradeShowType.BuildingInfo:
														{
																CollectAssignData();
														}
														break;

												// 建物資訊及升級
												case ENUM_InfoAndUpgradeShowType.BuildingInfoAndUpgrade:
												// 建物資訊及升級(預覽)
												case ENUM_InfoAndUpgradeShowType.PreviewBuildingInfoAndUpgrade:
														{
																CollectFrameType();
														}
														break;

												default:
														break;
										}


										RefreshBunkerSlotAll();
								}
								break;

						// ■弓箭手
						case ENUM_UnitType.ENUM_UnitType_Barrack:
								{
										// The star maximum and the row count for the next level
										// are read at the barrack level plus one, capped at 20.
										int BarrackNowStarLv = Project2App.instance.roleSystem.GetRoleData().GetBarrackNowStarLv();

										int BarrackStarMax = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv);

										int nextLv = Project2App.instance.roleSystem.GetRoleData().GetBarrackLv() + 1;

										nextLv = Math.Min(nextLv, 20); // 最多星滿格只算到等級20

										int nextLvStarLvMax = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv, nextLv);

										// Rows are BarrackSize divided by 8 with integer division.
										// Example: a size of 20 gives 2 rows, and a next size of
										// 24 gives 3, so the text reads "2 + 1".
										int rowsMax = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize) / 8;

										int nextLvRowsMax = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize, nextLv) / 8;


										m_StarLvValueText.text = string.Format("{0:N0}/{1:N0}", BarrackNowStarLv, BarrackStarMax);

										m_MaxRowsText.text = string.Format("{0:N0}", rowsMax);


										m_StarLvValuePlusText.gameObject.SetActive(false);

										switch (m_UIShowType)
										{
												// 建物資訊及升級
												case ENUM_InfoAndUpgradeShowType.BuildingInfoAndUpgrade:
												// 建物資訊及升級(預覽)
												case ENUM_InfoAndUpgradeShowType.PreviewBuildingInfoAndUpgrade:
												{
														int starLvMaxAdd = nextLvStarLvMax - BarrackStarMax;

														if (starLvMaxAdd > 0)
														{
																m_StarLvValueText.text = string.Format("{0:N0}/{1:N0}", BarrackNowStarLv, BarrackStarMax);

																m_StarLvValuePlusText.text = string.Format(" + {0:N0}", starLvMaxAdd);

																var hpBounds = m_StarLvValueText.GetComponent<Renderer>().bounds;

																var pos = m_StarLvValuePlusText.transform.localPosition;

																pos.x = m_StarLvValueText.transform.localPosition.x + hpBounds.size.x;

																m_StarLvValuePlusText.transform.localPosition = pos;

																m_StarLvValuePlusText.gameObject.SetActive(true);
														}

														int rowsMaxAdd = nextLvRowsMax - rowsMax;

														if (rowsMaxAdd > 0)
														{
																m_MaxRowsText.text = string.Format("{0:N0} + {1:N0}", rowsMax, rowsMaxAdd);
														}
												}
												break;

												default:
												break;
										}
								}
								break;

						// ■資源
						case ENUM_UnitType.ENUM_UnitType_Gold:
						case ENUM_UnitType.ENUM_UnitType_SP:
								{
										m_CollectProduceAssignData.Clear();

										m_CollectProduceFrameType.Clear();

										// 效率

										m_ProduceSpeedValueText.text = string.Format("{0:N0} /h", GUIBuildingList.GetProduceOutputValuePerHour(buildingGUID));

										SetTransformPosYShift(m_ProduceSpeedValueText.transform, false);

										m_ProduceSpeedValuePlusText.gameObject.SetActive(false);


										m_ProduceMaxText.text = string.Format("Max:{0:N0}", GUIBuildingList.GetProduceMaxOutputValue(buildingGUID));

										SetTransformPosYShift(m_ProduceMaxText.transform, false);

										m_ProduceMaxPlusText.gameObject.SetActive(false);


										m_ProduceStoreText.text = string.Format("Max:{0:N0}", unitTemplete.MainStorage);

										SetTransformPosYShift(m_ProduceStoreText.transform, false);

										m_ProduceStorePlusText.gameObject.SetActive(false);


										switch (m_UIShowType)
										{
												// 建物資訊
												case ENUM_InfoAndUpgradeShowType.BuildingInfo:
												{
														CollectAssignData();
												}
												break;

												// 建物資訊及升級
												case ENUM_InfoAndUpgradeShowType.BuildingInfoAndUpgrade:
												// 建物資訊及升級(預覽)
												case ENUM_InfoAndUpgradeShowType.PreviewBuildingInfoAndUpgrade:
												{
														// The paired calls differ only in their third
														// argument. Each difference becomes a "+N" line when
														// it is positive.
														int oldResourceLV = GUIBuildingList.GetProduceOutputValuePerHour(buildingGUID, false, false);

														int oldResourceLVMax	= GUIBuildingList.GetProduceMaxOutputValue(buildingGUID, false, false);

														int nowResourceLV = GUIBuildingList.GetProduceOutputValuePerHour(buildingGUID, false, true);

														int nowResourceLVMax = GUIBuildingList.GetProduceMaxOutputValue(buildingGUID, false, true);

														int resourceLvAdd = nowResourceLV - oldResourceLV;

														if (resourceLvAdd > 0)
														{
																SetTransformPosYShift(m_ProduceSpeedValueText.transform, true);

																m_ProduceSpeedValuePlusText.text = string.Format("+ {0:N0} /h", resourceLvAdd);

																m_ProduceSpeedValuePlusText.gameObject.SetActive(true);
														}

														resourceLvAdd = nowResourceLVMax - oldResourceLVMax;

														if (resourceLvAdd > 0)
														{
																SetTransformPosYShift(m_ProduceMaxText.transform, true);

																m_ProduceMaxPlusText.text = string.Format("+ {0:N0}", resourceLvAdd);

																m_ProduceMaxPlusText.gameObject.SetActive(true);
														}

														S_Unit_Tmp nextLevelUnitTemplete = null;

														nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(unitTemplete.GUID + 1);

														if (null == nextLevelUnitTemplete)
														{
																Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + unitTemplete.GUID);
														}
														else
														{
																resourceLvAdd = nextLevelUnitTemplete.MainStorage - unitTemplete.MainStorage;

																if (resourceLvAdd > 0)
																{
																		SetTransformPosYShift(m_ProduceStoreText.transform, true);

																		m_ProduceStorePlusText.text = string.Format("+ {0:N0}", resourceLvAdd);

																		m_ProduceStorePlusText.gameObject.SetActive(true);
																}

																// Frame types are collected only when the next
																// template exists, so a missing next template leaves
																// the produce list empty.
																CollectFrameType();
														}
												}
												break;

												default:
												break;
										}


										RefreshProduceSlotAll();
								}
								break;

						default:
								break;
				}
		}

		/// <summary>
		/// Collects what the next castle level unlocks. The result is left empty when there is no
		/// castle or when the next level exceeds the ResourceMaxDB size.
		/// </summary>
		public void CollectNextLevelUnit()
		{
				m_CollectUnitTemplete.Clear();


				if (null == Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Castle())
				{
						return;
				}


				int castleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();

				int nextCastleLv = castleLv + 1;

				if (nextCastleLv > GameDataDB.ResourceMaxDB.GetDataSize())
				{
						return;
				}


				{
						int dataCount = GameDataDB.UnitDB.GetDataSize();

						// UnitDB is read through a shared cursor, so it is reset first and then
						// stepped exactly dataCount times.
						GameDataDB.UnitDB.ResetByOrder();

						for (int i = 0; i < dataCount; i++)
						{
								var unitTemplete = GameDataDB.UnitDB.GetDataByOrder();


								// Only traps and templates with GUIDs in the two listed ranges are
								// kept; everything else is skipped.
								if (ENUM_UnitType.ENUM_UnitType_Trap != unitTemplete.Type &&
										!(3010000 <= unitTemplete.GUID && unitTemplete.GUID < 4000000) &&
										!(2020000 <= unitTemplete.GUID && unitTemplete.GUID <= 2020019))
								{
										continue;
								}


								// Non-trap templates must unlock exactly at the next castle level.
								// Traps pass this test at any EnableLv.
								if (ENUM_UnitType.ENUM_UnitType_Trap != unitTemplete.Type)
								{
										if (unitTemplete.EnableLv != nextCastleLv)
										{
												continue;
										}
								}


								// Duplicates by Name_EN are dropped and the first one met in DB
								// order is kept, so each name appears once.
								int find = m_CollectUnitTemplete.FindIndex(r => r.Name_EN.Equals(unitTemplete.Name_EN));

								if (find != -1)
								{
										continue;
								}

								// Traps and templates above level 1 are kept only if their allowed
								// count grows. MaxCount is read at castleLv - 1 and at castleLv.
								// Example: castle level 3 compares MaxCount[2] with MaxCount[3],
								// and the template is kept only if the latter is larger. A
								// negative index is clamped to 0.
								if (ENUM_UnitType.ENUM_UnitType_Trap == unitTemplete.Type || unitTemplete.Level > 1)
								{
										int buildingLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();

										// 如果為負數就是0
										int currentUnitLvIndex = Math.Max((buildingLv - 1), 0);

										int currentUnitMaxCount = unitTemplete.MaxCount[currentUnitLvIndex];

										// 如果為負數就是0
										int nextUnitLvIndex = Math.Max((buildingLv - 1 + 1), 0); // 數量多一個

										if (nextUnitLvIndex >= 0)
										{
												int nextUnitMaxCount = unitTemplete.MaxCount[nextUnitLvIndex];

												if ((nextUnitMaxCount - currentUnitMaxCount) <= 0)
												{
														continue;
												}
										}
								}

								m_CollectUnitTemplete.Add(unitTemplete);
						}
				}
		}

		/// <summary>
		/// Collects citizens whose EnableLv equals the next castle level and whose StarLV is at
		/// most 1, with the same castle and ResourceMaxDB limits as CollectNextLevelUnit.
		/// </summary>
		public void CollectNextLevelCitizen()
		{
				m_CollectCitizenTemplete.Clear();


				if (null == Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Castle())
				{
						return;
				}


				int castleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();

				int nextCastleLv = castleLv + 1;

				if (nextCastleLv > GameDataDB.ResourceMaxDB.GetDataSize())
				{
						return;
				}

				{
						S_Citizen_Tmp citizenTmp;

						int dataCount = GameDataDB.CitizenDB.GetDataSize();

						GameDataDB.CitizenDB.ResetByOrder();

						for (int i = 0; i < dataCount; i++)
						{
								citizenTmp = GameDataDB.CitizenDB.GetDataByOrder();

								if (nextCastleLv == citizenTmp.EnableLv &&
										citizenTmp.StarLV <= 1)
								{
										m_CollectCitizenTemplete.Add(citizenTmp);
								}
						}
				}
		}

		/// <summary>
		/// Hands the two collected lists to the controller by reference, then calls
		/// UpdateListGraphics before RefreshAllListObject.
		/// </summary>
		public void RefreshCastleSlotAll()
		{
				m_InfoCastleDynamicListController.m_DisplayData = m_CollectUnitTemplete;

				m_InfoCastleDynamicListController.m_DisplayData2 = m_CollectCitizenTemplete;

				m_InfoCastleDynamicListController.UpdateListGraphics();

				m_InfoCastleDynamicListController.RefreshAllListObject();
		}

		/// <summary>
		/// Teleport and god-power data are fixed indices, so these refreshes only redraw.
		/// </summary>
		public void RefreshTelePortSlotAll()
		{
				m_InfoTelePortDynamicListController.UpdateListGraphics();

				m_InfoTelePortDynamicListController.RefreshAllListObject();
		}

		public void RefreshTempleSlotAll()
		{
				m_InfoGodPowerDynamicListController.UpdateListGraphics();

				m_InfoGodPowerDynamicListController.RefreshAllListObject();
		}

		/// <summary>
		/// Needs both a template and a building. It copies the first MaxCitizen GUIDs from the
		/// building's business record for business units, or from its bunker record for bunkers.
		/// Other unit types change nothing.
		/// </summary>
		public void CollectAssignData()
		{
				if (null == m_UnitTemplete)
				{
						return;
				}

				if (null == m_BuildingData)
				{
						return;
				}


				if (C_RoleDataEx.IsBizBuildingUnit(m_UnitTemplete.Type))
				{
						m_CollectProduceAssignData.Clear();

						for (int i = 0; i < m_UnitTemplete.MaxCitizen; ++i)
						{
								m_CollectProduceAssignData.Add(m_BuildingData.business.citizenGUID[i]);
						}
				}
				else if (ENUM_UnitType.ENUM_UnitType_Bunker == m_UnitTemplete.Type)
				{
						m_CollectBunkerAssignData.Clear();

						for (int i = 0; i < m_UnitTemplete.MaxCitizen; ++i)
						{
								m_CollectBunkerAssignData.Add(m_BuildingData.bunker.citizenGUID[i]);
						}
				}
		}

		/// <summary>
		/// Builds one frame entry per slot for the current plus next level. Example: MaxCitizen 3
		/// now and 5 next gives [0,0,0,1,1]. At max level, or with no next template, it gives three
		/// 0s. A next level with 2 would give [0,0].
		/// </summary>
		public void CollectFrameType()
		{
				if (null == m_UnitTemplete)
				{
						return;
				}


				int nowMaxCitizen = m_UnitTemplete.MaxCitizen;

				int addMaxCitizen = 0;

				{
						S_Unit_Tmp nextLevelUnitTemplete = null;

						if (m_UnitTemplete.Level < m_UnitTemplete.MaxLevel)
						{
								nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(m_UnitTemplete.GUID + 1);

								if (null == nextLevelUnitTemplete)
								{
										Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + m_UnitTemplete.GUID);
								}
								else
								{
										addMaxCitizen = nextLevelUnitTemplete.MaxCitizen - nowMaxCitizen;
								}
						}
				}


				if (C_RoleDataEx.IsBizBuildingUnit(m_UnitTemplete.Type))
				{
						m_CollectProduceFrameType.Clear();

						for (int i = 0; i < (nowMaxCitizen + addMaxCitizen); ++i)
						{
								if (i < nowMaxCitizen)
								{
										m_CollectProduceFrameType.Add(0);
								}
								else
								{
										m_CollectProduceFrameType.Add(1);
								}
						}
				}
				else if (ENUM_UnitType.ENUM_UnitType_Bunker == m_UnitTemplete.Type)
				{
						m_CollectBunkerFrameType.Clear();

						for (int i = 0; i < (nowMaxCitizen + addMaxCitizen); ++i)
						{
								if (i < nowMaxCitizen)
								{
										m_CollectBunkerFrameType.Add(0);
								}
								else
								{
										m_CollectBunkerFrameType.Add(1);
								}
						}
				}
		}

		/// <summary>
		/// Same pattern for the produce and bunker lists: both lists are passed by reference, then
		/// the controller is redrawn.
		/// </summary>
		public void RefreshProduceSlotAll()
		{
				m_InfoProduceDynamicListController.m_DisplayData = m_CollectProduceAssignData;

				m_InfoProduceDynamicListController.m_DisplayData2 = m_CollectProduceFrameType;

				m_InfoProduceDynamicListController.UpdateListGraphics();

				m_InfoProduceDynamicListController.RefreshAllListObject();
		}

		public void RefreshBunkerSlotAll()
		{
				m_InfoBunkerDynamicListController.m_DisplayData = m_CollectBunkerAssignData;

				m_InfoBunkerDynamicListController.m_DisplayData2 = m_CollectBunkerFrameType;

				m_InfoBunkerDynamicListController.UpdateListGraphics();

				m_InfoBunkerDynamicListController.RefreshAllListObject();
		}

		/// <summary>
		/// Closing from the button goes through CloseEX, which also disables the three buttons
		/// until Close runs.
		/// </summary>
		void OnCloseButtonClick(tk2dUIItem uiItem)
		{
				CloseEX();
		}

		/// <summary>
		/// Checks the building can upgrade, ignoring resources. A SummonTower first asks for
		/// confirmation; every other type goes straight to the price confirmation.
		/// </summary>
		void OnCompleteButtonClick(tk2dUIItem uiItem)
		{
				if (null == m_UnitTemplete)
				{
						return;
				}

				Building building = Project2App.instance.mapManager.FindBuilding(m_BuildingData.guid);

				if (null == building)
				{
						return;
				}

				if (building.CanUpgradeNotCheckResources() == false)
				{
						return;
				}

				if (building.CanFunctionBuildingUpgrade() == false)
				{
						return;
				}

				if (ENUM_UnitType.ENUM_UnitType_SummonTower == building.m_BuildingTemplete.Type)
				{
						Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(1703))); // 搭台

						Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4014), building.m_BuildingTemplete.Name_CH)); // 是否立即完成 建築訊息

						Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnSummonTowerCompleteOKClick);

						Singleton<GUIOKCancelBox>.instance.OpenEX();
				}
				else
				{
						CompleteButtonClick();
				}
		}

		void OnSummonTowerCompleteOKClick(tk2dUIItem uiItem)
		{
				CompleteButtonClick();
		}

		/// <summary>
		/// Repeats the checks because it can be reached later from a confirm box. It then shows the
		/// gem price, computed as in SetDataByBuildingGUID, in an item mall confirm box whose OK
		/// leads to OnCompleteConfirmBoxOK.
		/// </summary>
		void CompleteButtonClick()
		{
				if (null == m_UnitTemplete)
				{
						return;
				}

				Building building = Project2App.instance.mapManager.FindBuilding(m_BuildingData.guid);

				if (null == building)
				{
						return;
				}

				if (building.CanUpgradeNotCheckResources() == false)
				{
						return;
				}

				if (building.CanFunctionBuildingUpgrade() == false)
				{
						return;
				}


				var nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(m_UnitTemplete.GUID + 1);

				if (null == nextLevelUnitTemplete)
				{
						Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + m_UnitTemplete.GUID);

						return;
				}


				int resourceMaxNewCost = 0;

				int resourceMaxNewTimeCost = 0;

				C_RoleDataEx.GetResourceBuyPrice(
						ENUM_ResourceBuyType.ENUM_ResourceBuy_Time,
						nextLevelUnitTemplete.BuildTime,
						ref resourceMaxNewTimeCost
				);

				C_RoleDataEx.GetResourceBuyPrice(
						ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold,
						nextLevelUnitTemplete.Cost,
						ref resourceMaxNewCost
				);

				int costMitMoney = resourceMaxNewTimeCost + resourceMaxNewCost;


				Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107)); // 立即完成
				
				Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4004), costMitMoney, GameDataDB.StrID(903), m_UnitTemplete.Name_CH));

				Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnCompleteConfirmBoxOK);

				Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, costMitMoney);
		}

		/// <summary>
		/// Recomputes the cost instead of trusting what the box showed. A cost of 0 does nothing.
		/// Too few points queues this menu in GUIItemMall's wait list and asks whether to go to the
		/// purchase screen. Otherwise it sends the instant-upgrade item mall buy for this building
		/// and closes.
		/// </summary>
		void OnCompleteConfirmBoxOK(tk2dUIItem uiItem)
		{
				if (null == m_UnitTemplete)
				{
						return;
				}


				if (null == m_BuildingData)
				{
						return;
				}


				Building building = Project2App.instance.mapManager.FindBuilding(m_BuildingData.guid);

				if (false == building.CanFunctionBuildingUpgrade())
				{
						return;
				}


				var nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(m_UnitTemplete.GUID + 1);

				if (null == nextLevelUnitTemplete)
				{
						Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + m_UnitTemplete.GUID);

						return;
				}


				int resourceMaxNewCost = 0;

				int resourceMaxNewTimeCost = 0;

				C_RoleDataEx.GetResourceBuyPrice(
						ENUM_ResourceBuyType.ENUM_ResourceBuy_Time,
						nextLevelUnitTemplete.BuildTime,
						ref resourceMaxNewTimeCost
				);

				C_RoleDataEx.GetResourceBuyPrice(
						ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold,
						nextLevelUnitTemplete.Cost,
						ref resourceMaxNewCost
				);

				int costMitMoney = resourceMaxNewTimeCost + resourceMaxNewCost;

				if (costMitMoney > 0)
				{
						// 錢不夠
						if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < costMitMoney)
						{
								Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(this);

								Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144))); // 金幣不足

								Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419))); // 沒有足夠的金幣，是否要購買金幣?

								Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);

								Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);

								Singleton<GUIOKCancelBox>.instance.OpenEX();
						}
						// 錢足夠
						else
						{
								// 台城完成升級
								JsonSlot_ItemMall.ItemMallBuy(GameDefine.ITEMMALL_INSTANTLY_BUILDING_LIGHTNINGUPGRADE, 1, m_BuildingData.guid, 0, 0, 0);

								// 關閉介面
								CloseEX();
						}
				}
		}

		/// <summary>
		/// Same checks and SummonTower confirmation as the complete button, ending in
		/// UpgradeButtonClick.
		/// </summary>
		void OnUpgradeButtonClick(tk2dUIItem uiItem)
		{
				if (null == m_BuildingData)
				{
						return;
				}


				Building building = Project2App.instance.mapManager.FindBuilding(m_BuildingData.guid);

				if (null == building)
				{
						return;
				}

				if (building.CanUpgradeNotCheckResources() == false)
				{
						return;
				}

				if (building.CanFunctionBuildingUpgrade() == false)
				{
						return;
				}

				if (ENUM_UnitType.ENUM_UnitType_SummonTower == building.m_BuildingTemplete.Type)
				{
						Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(1703))); // 搭台

						Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4014), building.m_BuildingTemplete.Name_CH)); // 是否立即完成 建築訊息

						Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnSummonTowerUpgradeOKClick);

						Singleton<GUIOKCancelBox>.instance.OpenEX();
				}
				else
				{
						UpgradeButtonClick();
				}
		}

		void OnSummonTowerUpgradeOKClick(tk2dUIItem uiItem)
		{
				UpgradeButtonClick();
		}

		/// <summary>
		/// Starts an upgrade in one of three ways. With no free worker, another building is
		/// finished first. With too little gold, the shortfall is bought. Otherwise
		/// GUIBuilding.BuildingUpgrade is called directly.
		/// </summary>
		public void UpgradeButtonClick()
		{
				if (null == m_BuildingData)
				{
						return;
				}

				Building building = Project2App.instance.mapManager.FindBuilding(m_BuildingData.guid);

				if (null == building)
				{
						WelriNia.DebugErrorLogForUnityEditor("找不到建築物");

						return;
				}

				if (building.CanUpgradeNotCheckResources() == false)
				{
						return;
				}

				if (building.CanFunctionBuildingUpgrade() == false)
				{
						return;
				}

				var nextLevelUnitTemplete = GetUnitTemplateByBuildingGUID(m_BuildingData.guid, true);

				if (null == nextLevelUnitTemplete)
				{
						WelriNia.DebugErrorLogForUnityEditor("找不到建築物樣板");

						return;
				}

				// Reset on every attempt, so a GUID from an earlier attempt is never reused.
				m_UpgradeingBuildingGUID = -1;

				// 沒有空閒工人
				if (Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount <= 0)
				{
						m_UpgradeingBuildingGUID = GUIBuildNew.GetUpgradeingLessTimeBuilding();

						S_BuildingData buildingData = null;

						Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(
								m_UpgradeingBuildingGUID,
								out buildingData
						);

						if (buildingData == null)
						{
								return;
						}

						if (buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Create &&
								buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Upgrade)
						{
								return;
						}

						var unitData = GameDataDB.UnitDB.GetData(buildingData.tmpID);

						if (unitData == null)
						{
								return;
						}

						var time = GUIBuildNew.GetBuildingUpgradeingLeftTimeByGUID(m_UpgradeingBuildingGUID);

						var lessMaterialTipData	= GameDataDB.FunctionSwitchDB.GetData(7);

						if ((int)time.TotalSeconds > lessMaterialTipData.Value1)
						{
								int resourceMaxNewTimeCost = 0;

								C_RoleDataEx.GetResourceBuyPrice(
										ENUM_ResourceBuyType.ENUM_ResourceBuy_Time,
										(int)time.TotalSeconds,
										ref resourceMaxNewTimeCost
								);


								int costMitMoney = resourceMaxNewTimeCost;

								Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107)); // 立即完成

								Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1514), costMitMoney, GameDataDB.StrID(903), unitData.Name_CH));

								Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnCompleteAndUpgradeConfirmBoxOK);

								Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, costMitMoney);
						}
						else
						{
								OnCompleteAndUpgradeConfirmBoxOK(null);
						}

						// This path returns without calling BuildingUpgrade for the selected
						// building.
						return;
				}

				// Gold short of Cost: only the missing part is priced. Example: Cost 1000 with 700
				// gold gives a shortfall of 300, and its buy price is shown together with it. OK
				// leads to OnUpgradeConfirmBoxOK.
				if (nextLevelUnitTemplete.Cost > Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold)
				{
						var data = GameDataDB.UnitDB.GetData(m_UnitTemplete.GUID + 1);

						if (null == data)
						{
								Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + m_UnitTemplete.GUID);

								return;
						}

						// 錢不夠
						if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < data.Cost)
						{
								int resourceCost = data.Cost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;


								Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(109)); // 升級


								int resourceMaxNewCost = 0;

								C_RoleDataEx.GetResourceBuyPrice(
										ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold,
										resourceCost,
										ref resourceMaxNewCost
								);

								Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4005), resourceCost, GameDataDB.StrID(901), resourceMaxNewCost, GameDataDB.StrID(903), m_UnitTemplete.Name_CH));
								
								Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnUpgradeConfirmBoxOK);

								Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, resourceMaxNewCost);
						}
				}
				else
				{
						// 金錢足夠執行升級
						if (Singleton<GUIBuilding>.instance.BuildingUpgrade(m_BuildingData.guid))
						{
								CloseEX();
						}
				}
		}

		/// <summary>
		/// Runs from the confirm box or directly. It looks up the building again and shows a
		/// message box if it is no longer building or upgrading. The price is recomputed from the
		/// time left now, so it can be lower than the price the box showed.
		/// </summary>
		void OnCompleteAndUpgradeConfirmBoxOK(tk2dUIItem uiItem)
		{
				S_BuildingData buildingData = null;

				Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(
						m_UpgradeingBuildingGUID,
						out buildingData
				);

				if (buildingData == null)
				{
						return;
				}

				if (buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Create &&
						buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Upgrade)
				{
						Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(178), GameDataDB.StrID(3215), ENUM_MessageBoxType.OK);

						return;
				}

				var unitData = GameDataDB.UnitDB.GetData(buildingData.tmpID);

				if (unitData == null)
				{
						return;
				}

				int resourceMaxCost = 0;

				var time = GUIBuildNew.GetBuildingUpgradeingLeftTimeByGUID(m_UpgradeingBuildingGUID);

				C_RoleDataEx.GetResourceBuyPrice(
						ENUM_ResourceBuyType.ENUM_ResourceBuy_Time,
						(int)time.TotalSeconds,
						ref resourceMaxCost
				);


				int goldCost = resourceMaxCost;

				// A price of 0 does nothing. Too few points leads to the purchase prompt.
				// Otherwise the complete item is bought with the building GUID, the seconds left
				// and a use type that names both steps. This menu is not closed here.
				if (goldCost > 0)
				{
						// 錢不夠
						if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < goldCost)
						{
								Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(this);

								Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144))); // 金幣不足

								Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419))); // 沒有足夠的金幣，是否要購買金幣?

								Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);

								Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);

								Singleton<GUIOKCancelBox>.instance.OpenEX();
						}
						// 錢足夠
						else
						{
								Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(
										GameDefine.ITEMMALL_INSTANTLY_BUILDING_COMPLETE,
										1,
										m_UpgradeingBuildingGUID,
										(int)time.TotalSeconds,
										ENUM_ItemMallUseType.BuildingCompleteThenBuildingUpgrad
								);
						}
				}
		}

		/// <summary>
		/// Recomputes the gold shortfall when OK is pressed. If gold now covers the cost, or the
		/// shortfall costs 0 points, nothing happens. Too few points leads to the purchase prompt.
		/// Otherwise BuildingUpgrade runs, and the menu closes on success.
		/// </summary>
		void OnUpgradeConfirmBoxOK(tk2dUIItem uiItem)
		{
				if (null == m_UnitTemplete)
				{
						return;
				}


				if (null == m_BuildingData)
				{
						return;
				}


				Building building = Project2App.instance.mapManager.FindBuilding(m_BuildingData.guid);

				if (false == building.CanFunctionBuildingUpgrade())
				{
						return;
				}


				var data = GameDataDB.UnitDB.GetData(m_UnitTemplete.GUID + 1);

				if (null == data)
				{
						Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + m_UnitTemplete.GUID);

						return;
				}


				// 錢不夠
				if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < data.Cost)
				{
						int resourceCost = data.Cost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;


						int resourceMaxNewCost = 0;

						C_RoleDataEx.GetResourceBuyPrice(
								ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold,
								resourceCost,
								ref resourceMaxNewCost
						);

						int goldCost = resourceMaxNewCost;

						if (goldCost > 0)
						{
								// 金錢不夠
								if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < goldCost)
								{
										Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(this);

										Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144))); // 金幣不足

										Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419))); // 沒有足夠的金幣，是否要購買金幣?

										Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);

										Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);

										Singleton<GUIOKCancelBox>.instance.OpenEX();
								}
								// 金錢足夠
								else
								{
										if (Singleton<GUIBuilding>.instance.BuildingUpgrade(m_BuildingData.guid))
										{
												CloseEX();
										}
								}
						}
				}
		}

		/// <summary>
		/// Stat tips fill placeholders {0}, {1} and {2} with total, base and bonus. The bonus is
		/// fixed at 0 here, so total equals base.
		/// </summary>
		void OnHPSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(10100).TipText, 999);


						double iBasicHP = m_UnitTemplete.Attr.MaxHP;

						double iMoreHP = 0.0f;

						double iNowHP = iBasicHP + iMoreHP;


						basicSkillDesc = string.Format(basicSkillDesc, iNowHP, iBasicHP, iMoreHP);

						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}

		void OnAttackSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(10101).TipText, 999);


						// This tip reads DPS by the selected building's GUID, while the value row
						// in the template-only view uses the template ID.
						double iBasicHP = GUIBuildingList.GetBuildingAttackDPSByGUID(m_BuildingData.guid);

						double iMoreHP = 0.0f;

						double iNowHP = iBasicHP + iMoreHP;


						basicSkillDesc = string.Format(basicSkillDesc, iNowHP, iBasicHP, iMoreHP);

						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}

		void OnDefenseSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(10102).TipText, 999);


						double iBasicHP = m_UnitTemplete.Attr.Defense;

						double iMoreHP = 0.0f;

						double iNowHP = iBasicHP + iMoreHP;


						basicSkillDesc = string.Format(basicSkillDesc, iNowHP, iBasicHP, iMoreHP);

						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}

		void OnStarLvSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(10202).TipText, 999);


						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}
		void OnMaxRowsSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(10203).TipText, 999);


						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}

		/// <summary>
		/// The default call gives the full value and the (false, false) call the part without the
		/// bonus; the tip shows total, base and difference. Example: 120 and 100 give placeholders
		/// 120, 100 and 20.
		/// </summary>
		void OnProduceSpeedSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(10103).TipText, 999);


						double iNowOutputValuePerHour = GUIBuildingList.GetProduceOutputValuePerHour(m_BuildingData.guid);

						double iUpgradeOutputValuePerHour = GUIBuildingList.GetProduceOutputValuePerHour(m_BuildingData.guid, false, false);

						iUpgradeOutputValuePerHour = iNowOutputValuePerHour - iUpgradeOutputValuePerHour;

						iNowOutputValuePerHour -= iUpgradeOutputValuePerHour;

						double iNowHP = iNowOutputValuePerHour + iUpgradeOutputValuePerHour;


						basicSkillDesc = string.Format(basicSkillDesc, iNowHP, iNowOutputValuePerHour, iUpgradeOutputValuePerHour);

						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}

		void OnProduceMaxSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(10104).TipText, 999);


						double iNowOutputValue = GUIBuildingList.GetProduceMaxOutputValue(m_BuildingData.guid);

						double iUpgradeOutputValue = GUIBuildingList.GetProduceMaxOutputValue(m_BuildingData.guid, false, false);

						iUpgradeOutputValue = iNowOutputValue - iUpgradeOutputValue;

						iNowOutputValue -= iUpgradeOutputValue;

						double iNowHP = iNowOutputValue + iUpgradeOutputValue;


						basicSkillDesc = string.Format(basicSkillDesc, iNowHP, iNowOutputValue, iUpgradeOutputValue);

						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}

		void OnProduceStoreSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						S_Tip_Tmp tipData;

						// Gold producers use tip 10204 and every other type uses 10205. These are
						// the same tips as the castle's gold and soul max sprites.
						if (ENUM_UnitType.ENUM_UnitType_Gold == m_UnitTemplete.Type)
						{
								tipData = GameDataDB.TipDB.GetData(10204);
						}
						else
						{
								tipData = GameDataDB.TipDB.GetData(10205);
						}


						string basicSkillDesc = TextMeshHelper.WarpWord(tipData.TipText, 999);


						double iNowOutputValue = GUIBuildingList.GetProduceMaxOutputValue(m_BuildingData.guid);

						double iUpgradeOutputValue = GUIBuildingList.GetProduceMaxOutputValue(m_BuildingData.guid, false, false);

						iUpgradeOutputValue = iNowOutputValue - iUpgradeOutputValue;

						iNowOutputValue -= iUpgradeOutputValue;

						double iNowHP = iNowOutputValue + iUpgradeOutputValue;


						basicSkillDesc = string.Format(basicSkillDesc, iNowHP, iNowOutputValue, iUpgradeOutputValue);

						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}

		void OnCastleGoldMaxSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(10204).TipText, 999);


						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}

		void OnCastleSoulMaxSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(10205).TipText, 999);


						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}

		void OnCastlePeopleNumSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(10218).TipText, 999);


						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}

		void OnCastleLvLimitationSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(10219).TipText, 999);


						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}

		/// <summary>
		/// The clicked slot is found by matching its base item, and the tip ID comes from the
		/// slot's unit template TipGUID.
		/// </summary>
		public void OnCastleUpgradeUnitSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						cUI_InfoAndUpgradeCastleSlot ui = m_InfoCastleDynamicListController.m_SlotList.Find(r => r.m_Base.Equals(uiItem));

						// A citizen slot has no unit template, so it has no tip.
						if (null == ui.m_Unit_Tmp)
						{
								return;
						}

						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(ui.m_Unit_Tmp.TipGUID).TipText, 999);


						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}

		void OnAddMaxHPSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(10200).TipText, 999);


						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}

		/// <summary>
		/// The slot index is capped at 2, so slot 0 uses tip 10208, slot 1 uses 10209, and slots 2
		/// to 4 share 10210. The tip is anchored on the "GodPowerSprite" child when the slot has
		/// one.
		/// </summary>
		public void OnGodPowerSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						int find = m_InfoGodPowerDynamicListController.m_SlotList.FindIndex(r => r.m_Base.Equals(uiItem));

						if (find > 2)
						{
								find = 2;
						}

						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(10208 + find).TipText, 999);

						var area = uiItem.transform.Find("GodPowerSprite");

						if (null == area)
						{
								m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
						}
						else
						{
								m_tipScript.ShowTip(basicSkillDesc, area.position);
						}
				}
		}

		/// <summary>
		/// The tip ID is 10213 plus the slot index, not capped, so the five slots map to 10213
		/// through 10217.
		/// </summary>
		public void OnTeleportSpriteClick(tk2dUIItem uiItem)
		{
				if (!m_tipScript.GetShow())
				{
						int findIndex = m_InfoTelePortDynamicListController.m_SlotList.FindIndex(r => r.m_Base.Equals(uiItem));


						string basicSkillDesc = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(10213 + findIndex).TipText, 999);

						m_tipScript.ShowTip(basicSkillDesc, uiItem.transform.position);
				}
		}

		/// <summary>
		/// Shows unit templates first and citizen templates after them in one scrolling list.
		/// SetNowClickID ignores negative IDs and keeps the last valid one.
		/// </summary>
		[Serializable]
		public class InfoCastleDynamicListController : DynamicListController
		{
				public int m_NowClickID { get; private set; }

				public void SetNowClickID(int ClickID)
				{
						if (ClickID < 0)
								return;
						m_NowClickID = ClickID;
				}

				public InfoCastleDynamicListController()
				{
						m_NowClickID = 0;
				}

				// DynamicList核心功能：列舉Data的內容
				public List<cUI_InfoAndUpgradeCastleSlot> m_SlotList = new List<cUI_InfoAndUpgradeCastleSlot>();
				public List<S_Unit_Tmp> m_DisplayData = new List<S_Unit_Tmp>();
				public List<S_Citizen_Tmp> m_DisplayData2 = new List<S_Citizen_Tmp>();

				public override int GetDisplayDataCount()
				{
						return m_DisplayData.Count + m_DisplayData2.Count;
				}

				/// <summary>
				/// Wraps each pooled item from the base class in a slot object and hooks its click
				/// to the menu's unit tip handler. The slot list order follows
				/// m_UnusedContentItems.
				/// </summary>
				public override void CreateListGraphics()
				{
						base.CreateListGraphics();


						int nIndex = 0;

						foreach (Transform UsedItem in m_UnusedContentItems)
						{
								cUI_InfoAndUpgradeCastleSlot ui = new cUI_InfoAndUpgradeCastleSlot();

								ui.Init(UsedItem.gameObject);

								ui.m_Base.OnClickUIItem += Singleton<GUIInfoAndUpgrade>.instance.OnCastleUpgradeUnitSpriteClick;

								m_SlotList.Add(ui);

								nIndex++;
						}
				}

				/// <summary>
				/// Finds the slot by its transform; a transform not among the wrapped slots is
				/// ignored. Example with 3 units and 2 citizens: item IDs 0 to 2 are units, 3 is
				/// citizen 0, and 4 is citizen 1. Any ID past the end changes nothing.
				/// </summary>
				protected override void CustomizeListObject(Transform contentRoot, int itemId)
				{
						base.CustomizeListObject(contentRoot, itemId);


						int find = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));

						if (find < 0)
								return;


						cUI_InfoAndUpgradeCastleSlot ui = m_SlotList[find];

						if (itemId < m_DisplayData.Count)
						{
								ui.SetUnitData(m_DisplayData[itemId]);
						}
						else if (itemId >= m_DisplayData.Count &&
										 itemId < (m_DisplayData.Count + m_DisplayData2.Count))
						{
								int indexId = itemId - m_DisplayData.Count;

								if (indexId >= 0)
								{
										ui.SetCitizenData(m_DisplayData2[indexId]);
								}
						}
				}
		}

		[Serializable]
		public class InfoTelePortDynamicListController : DynamicListController
		{
				// DynamicList核心功能：列舉Data的內容
				public List<cUI_InfoAndUpgradeTelePortSlot> m_SlotList = new List<cUI_InfoAndUpgradeTelePortSlot>();
				public List<int> m_DisplayData = new List<int>();

				/// <summary>
				/// Always starts with the five indices 0 to 4, and nothing in this class changes
				/// them.
				/// </summary>
				public InfoTelePortDynamicListController()
				{
						for (int i = 0; i < 5; i++)
						{
								m_DisplayData.Add(i);
						}
				}

				public override int GetDisplayDataCount()
				{
						return m_DisplayData.Count;
				}

				public override void CreateListGraphics()
				{
						base.CreateListGraphics();


						int nIndex = 0;

						foreach (Transform UsedItem in m_UnusedContentItems)
						{
								cUI_InfoAndUpgradeTelePortSlot ui = new cUI_InfoAndUpgradeTelePortSlot();

								ui.Init(UsedItem.gameObject);

								// m_RangeIndex is the slot's position in pool order and is
								// independent of the item ID it later shows.
								ui.m_RangeIndex = nIndex;

								ui.m_Base.OnClickUIItem += Singleton<GUIInfoAndUpgrade>.instance.OnTeleportSpriteClick;

								m_SlotList.Add(ui);

								nIndex++;
						}
				}

				protected override void CustomizeListObject(Transform contentRoot, int itemId)
				{
						base.CustomizeListObject(contentRoot, itemId);


						int find = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));

						if (find < 0)
								return;


						cUI_InfoAndUpgradeTelePortSlot ui = m_SlotList[find];

						ui.SetData(m_DisplayData[itemId]);
				}
		}

		[Serializable]
		public class InfoGodPowerDynamicListController : DynamicListController
		{
				// DynamicList核心功能：列舉Data的內容
				public List<cUI_InfoAndUpgradeGodPowerSlot> m_SlotList = new List<cUI_InfoAndUpgradeGodPowerSlot>();
				public List<int> m_DisplayData = new List<int>();

				/// <summary>
				/// Holds the same fixed five indices. Slot clicks go to OnGodPowerSpriteClick,
				/// which shares one tip among the last three.
				/// </summary>
				public InfoGodPowerDynamicListController()
				{
						for (int i = 0; i < 5; i++)
						{
								m_DisplayData.Add(i);
						}
				}

				public override int GetDisplayDataCount()
				{
						return m_DisplayData.Count;
				}

				public override void CreateListGraphics()
				{
						base.CreateListGraphics();


						int nIndex = 0;

						foreach (Transform UsedItem in m_UnusedContentItems)
						{
								cUI_InfoAndUpgradeGodPowerSlot ui = new cUI_InfoAndUpgradeGodPowerSlot();

								ui.Init(UsedItem.gameObject);

								ui.m_Base.OnClickUIItem += Singleton<GUIInfoAndUpgrade>.instance.OnGodPowerSpriteClick;

								m_SlotList.Add(ui);

								nIndex++;
						}
				}

				protected override void CustomizeListObject(Transform contentRoot, int itemId)
				{
						base.CustomizeListObject(contentRoot, itemId);


						int find = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));

						if (find < 0)
								return;


						cUI_InfoAndUpgradeGodPowerSlot ui = m_SlotList[find];

						ui.SetData(m_DisplayData[itemId]);
				}
		}

		/// <summary>
		/// Used by both produce and bunker panels, with no click handler. Assigned citizen GUIDs
		/// come first through SetData, then frame types through SetFrameData. Example: assigned []
		/// and frames [0,0,1] give three frame rows.
		/// </summary>
		[Serializable]
		public class InfoAssignDynamicListController : DynamicListController
		{
				// DynamicList核心功能：列舉Data的內容
				public List<cUI_InfoAndUpgradeAssignSlot> m_SlotList = new List<cUI_InfoAndUpgradeAssignSlot>();
				public List<int> m_DisplayData = new List<int>();
				public List<int> m_DisplayData2 = new List<int>();

				public override int GetDisplayDataCount()
				{
						return m_DisplayData.Count + m_DisplayData2.Count;
				}

				public override void CreateListGraphics()
				{
						base.CreateListGraphics();


						int nIndex = 0;

						foreach (Transform UsedItem in m_UnusedContentItems)
						{
								cUI_InfoAndUpgradeAssignSlot ui = new cUI_InfoAndUpgradeAssignSlot();

								ui.Init(UsedItem.gameObject);

								m_SlotList.Add(ui);

								nIndex++;
						}
				}

				protected override void CustomizeListObject(Transform contentRoot, int itemId)
				{
						base.CustomizeListObject(contentRoot, itemId);


						int find = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));

						if (find < 0)
								return;


						cUI_InfoAndUpgradeAssignSlot ui = m_SlotList[find];

						if (itemId < m_DisplayData.Count)
						{
								ui.SetData(m_DisplayData[itemId]);
						}
						else if (itemId >= m_DisplayData.Count &&
										 itemId < (m_DisplayData.Count + m_DisplayData2.Count))
						{
								int indexId = itemId - m_DisplayData.Count;

								if (indexId >= 0)
								{
										ui.SetFrameData(m_DisplayData2[indexId]);
								}
						}
				}
		}
}
