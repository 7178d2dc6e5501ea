/*
 * Acts as one map grid cell. It holds the visual layers and the ownership data of whatever
 * occupies the cell (a building, decoration, road or trap) and turns left-mouse input over the
 * cell into selection, dragging and road editing. A map manager reached through
 * Project2App.instance calls Init once, then calls UpdateByManager each frame with the mouse's
 * world position; the tile reacts only when its 2D collider contains that point, and it branches
 * on game mode and road-edit flags. A multi-cell unit is recorded on every cell it covers, but its
 * sprites live on one main-part tile, which the other cells reach through m_MainPartTile. Road
 * sprites are chosen from a four-digit neighbour mask that is spliced into the template ID, and
 * neighbouring roads are refreshed whenever a road is placed or cleared. A move empties the unit's
 * cells through BeginMove and Clear, then places the unit again through the map manager, using a
 * stored offset from the grabbed tile to the main part.
 */
using System;
using System.Text;
using UnityEngine;
using Robot;


public class Tile : MonoBehaviour
{
	/// <summary>
	/// Linear map index. Clear reaches the next cell with -1 and the previous column with
	/// -MapSizeY(), so neighbouring cells are found by index arithmetic as well as by (x, y).
	/// </summary>
	private uint         m_Index		   = 0;
	/// <summary>
	/// Grid column. Road code works in 2x2 blocks and looks for neighbouring road blocks two
	/// columns away.
	/// </summary>
	private uint         m_x			   = 0;
	private uint         m_y			   = 0;

	/// <summary>
	/// What occupies the cell. Landform means nothing is placed; the input code treats
	/// default(ENUM_UnitType) like an empty cell as well.
	/// </summary>
	private ENUM_UnitType m_Type;

	/// <summary>
	/// Copied from the unit template in PlaceUnit and forced to 1 by PlaceArenaRoad.
	/// </summary>
	private int          m_CantEdit   = 0;
	/// <summary>
	/// Base sprite under a building, created by CreateLayer0 on the main-part tile only.
	/// </summary>
	private GameObject   m_Layer0     = null;
	/// <summary>
	/// The unit's visible object (building or road sprite). Only the main-part tile holds one.
	/// </summary>
	private GameObject   m_Layer1     = null;
	/// <summary>
	/// Sprite of a road's Layer1. UpdateRoadConnect, UpdateFakeRoadConnect and ChageRoadOccupied
	/// change it, so it must be set before any of them runs on a road tile.
	/// </summary>
	private tk2dSprite   m_Layer1Sprite = null;
	/// <summary>
	/// Holds the trap object set by PlaceTrap, placed just in front of Layer1 of the same tile.
	/// </summary>
	private GameObject   m_Layer2     = null;  // spriteAnimator, no collider
	/// <summary>
	/// Road locating marker created by ShowRoadLocatingMarker and removed by
	/// ClearRoadLocatingMarker.
	/// </summary>
	private GameObject   m_Layer7     = null;
	/// <summary>
	/// Semi-transparent preview road created by PlaceFakeRoad and removed by ClearFakeRoad.
	/// </summary>
	private GameObject   m_Layer8     = null;  // sprite, no collider
	private GameObject   m_Layer9     = null;  // debug marker
    /// <summary>
    /// Created by PlaceUnit for road cells in default or visit mode and left hidden; Clear destroys
    /// it when a road is removed.
    /// </summary>
    private GameObject   m_DeployMarker = null;

	/// <summary>
	/// -1 means no unit. GUID 0 gets special handling in the drop code and in the base-sprite rule
	/// for event accounts.
	/// </summary>
	private int          m_UnitGUID;
	/// <summary>
	/// -1 when empty. For roads it stores the connection variant produced by the neighbour mask,
	/// not the ID passed in.
	/// </summary>
	private int          m_TempleteID;
	/// <summary>
	/// Set on every covered cell. It equals this tile's own gameObject only on the main-part cell,
	/// which is what IsMainPart tests.
	/// </summary>
	private GameObject   m_MainPart      = null;
	/// <summary>
	/// Tile component of m_MainPart. OnSelect, BeginMove, Clear and GetTrapGUID all go through it,
	/// so it must be non-null before they are called.
	/// </summary>
	private Tile         m_MainPartTile  = null;

	/// <summary>
	/// -1 when no trap. GetTrapGUID reads this field on the main-part tile, while the TrapGUID
	/// property reads it on this tile.
	/// </summary>
	private int          m_TrapGUID;
	private int          m_TrapTempleteID;
	
	/// <summary>
	/// Shared selector object passed to Init. OnSelect shows and places it; DeSelect hides it, both
	/// only in the default game mode.
	/// </summary>
	private GameObject   m_TileSelector = null;
	private GameObject   m_LocatingMark = null;
	
	/// <summary>
	/// Set by Init from the map size: MapSize() * -0.001, so a size of 100 gives -0.1.
	/// </summary>
	private float        m_SelectorZ    = 0f;
	
	/// <summary>
	/// Time.time of a press on a unit. The hold branch compares against it to detect a press longer
	/// than 0.5 seconds.
	/// </summary>
	private float        m_MouseDownTime= 0f;
	/// <summary>
	/// Selection flag, meaningful on the main-part tile. Dragging starts only from a main part
	/// whose flag is set.
	/// </summary>
	private bool         m_IsOnSelect   = false;
	
	/// <summary>
	/// Screen position of the latest left press. It is compared with the release position to tell a
	/// tap from a drag, and with the current position for the long press.
	/// </summary>
	private int          m_MouseDownX   = 0;
	private int			 m_MouseDownY   = 0;
	
	/// <summary>
	/// Depth just in front of the unit's Layer1, set when the unit is placed.
	/// </summary>
	private float        m_OnTopZ       = 0f;
	
	/// <summary>
	/// Set by SetRoadOccupied and never cleared in this class.
	/// </summary>
	private bool		 m_IsOccupied	= false;
	
	public bool IsOnSelect
	{
		get{ return m_IsOnSelect; }
		set{ m_IsOnSelect = value; }
	}

	/// <summary>
	/// Returns a bool even though the name suggests an ID: true when this tile's own trap GUID is
	/// set. GetTrapGUID, by contrast, returns the main-part tile's GUID.
	/// </summary>
	public bool TrapGUID
	{
		get { return m_TrapGUID != -1; }
	}	
	
	public void Init(uint index , uint x, uint y, MapManager mapManager , GameObject selector, GameObject locatingMark)
	{
		// Resets the tile to an empty landform cell with no unit, trap or selection. It must run
		// before UpdateByManager or any placement call.
		m_Index		= index;	
		m_x			= x;
		m_y			= y;

		m_TileSelector = selector;
		m_LocatingMark = locatingMark;

		m_Type       = ENUM_UnitType.ENUM_UnitType_Landform;
	    m_Layer0     = null; //Base
	    m_Layer1     = null; //Logic
	    m_Layer1Sprite = null; //Logic sprite
		m_UnitGUID   = -1;
		m_TempleteID = -1;
		m_MainPart   = null;
		m_MainPartTile   = null;
		m_TrapGUID       = -1;
		m_TrapTempleteID = -1;
		m_MouseDownTime = 0;
		m_IsOnSelect = false;
        m_OnTopZ = 0;
		
		// Example: a map size of 100 gives 100 * -0.001 = -0.1. The size is read through the
		// global Project2App instance.
		m_SelectorZ   = (float)Project2App.instance.mapManager.MapSize() * -0.001f;
		
		m_IsOccupied = false;
		
	}

	/// <summary>
	/// Returns true when the mouse's world point lies inside this tile's collider and false
	/// otherwise. All input handling below runs only in the true case, and the behaviour depends on
	/// the map manager's game mode and road-edit state.
	/// </summary>
	public bool UpdateByManager (Vector2 mouseWorldPos)
	{
		// The press position is recorded before the hit test, on every tile that runs this method.
		// The release and hold checks therefore compare against the real press point even if the
		// press happened over another cell.
		if ( Input.GetMouseButtonDown(0) )
		{
			m_MouseDownX =  (int)Input.mousePosition.x;
			m_MouseDownY =  (int)Input.mousePosition.y;
		}

		// The tile needs a Collider2D. GetComponent returns null without one, and this call would
		// then throw.
		if ( GetComponent<Collider2D>().OverlapPoint(mouseWorldPos))
		{
			if ( Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat )
			{
				// In combat a release selects what is under the cursor. Empty, landform,
				// decoration and teleport cells clear the selection instead.
				if (Input.GetMouseButtonUp (0) && !GUIHUDFight.instance.IsOnEatInputCollider() ) {
					if (m_Type == default(ENUM_UnitType)
					    || m_Type == ENUM_UnitType.ENUM_UnitType_Landform
					    || m_Type == ENUM_UnitType.ENUM_UnitType_Deco
					    || m_Type == ENUM_UnitType.ENUM_UnitType_Teleport) {
						DeSelect ();
					} else {
						OnSelect ();
					}
				}
				
			}
			else if ( Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit )
			{
				// In visit mode only empty and landform cells deselect; every other type is
				// selected on release.
				if (Input.GetMouseButtonUp (0) && !Project2App.instance.mapManager.IsCursorInsideHUD() && !GUIHUD.instance.EatInput()) {
					if (m_Type == default(ENUM_UnitType) || m_Type == ENUM_UnitType.ENUM_UnitType_Landform) {
						DeSelect ();
					} else {
						OnSelect ();
					}
				}				
			}
			else if ( Project2App.instance.mapManager.RoadEditMode && Project2App.instance.mapManager.IsClearRoadMode() && Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(3) ) 
			{
				if ( m_Type != default(ENUM_UnitType) && !Project2App.instance.mapManager.IsCursorInsideHUD() && !GUIHUD.instance.EatInput() && Input.GetMouseButton(0))
				{
					uint mainX = 0;
					uint mainY = 0;	
					// Roads occupy 2x2 blocks whose main cell has an even x and an odd y. Odd x
					// rounds up to the next even value and even y rounds up to the next odd value.
					// Example: a hit at (3, 4) maps to the main cell (4, 5), while (4, 5) stays as
					// it is.
					if ( m_x % 2 == 1 )
					{
						mainX = m_x + 1;
					}
					else
					{
						mainX = m_x;
					}
					if ( m_y % 2 == 0 )
					{
						mainY = m_y + 1;
					}
					else
					{
						mainY = m_y;
					}
					if (Project2App.instance.mapManager.IsRoadExist(mainX, mainY)) 
					{
						// The first block touched in a drag is marked and the first-touch flag is
						// cleared. After that, marking continues only once m_RoadEditingFlag has
						// been set by passing over a block that already carries a locating marker.
						if (Project2App.instance.mapManager.m_BeforeRoadEditFlag) 
						{
							Project2App.instance.mapManager.ShowRoadLocatingMarker(mainX, mainY, false);
							Project2App.instance.mapManager.UpdateRoadInfo();
							Project2App.instance.mapManager.m_BeforeRoadEditFlag = false;
							// Hides the guidance message once the first block of the edit has been
							// handled.
							GUIHUD.instance.m_RCMessage.transform.parent.gameObject.SetActive(false);
							GUIHUD.instance.m_RCMessage.text = "";
						}
						else if (Project2App.instance.mapManager.IsRoadLocatingMarkerExist(mainX, mainY))
						{
							Project2App.instance.mapManager.m_RoadEditingFlag = true;
						}
						else if (Project2App.instance.mapManager.m_RoadEditingFlag) 
						{
							Project2App.instance.mapManager.ShowRoadLocatingMarker(mainX, mainY, false);
							Project2App.instance.mapManager.UpdateRoadInfo();
						}
					}
				}
			}
			else if ( Project2App.instance.mapManager.RoadEditMode && Project2App.instance.mapManager.IsBuildRoadMode() && Project2App.instance.mapManager.GetTempRoadCount() < Project2App.instance.mapManager.GetMaxRoadCount() ) 
			{
				// RoadTutorialCheck limits this branch to the fixed tutorial tiles until user
				// guide 3 has been played.
				if ( m_Type != default(ENUM_UnitType) && !Project2App.instance.mapManager.IsCursorInsideHUD() && !GUIHUD.instance.EatInput() && RoadTutorialCheck() && Input.GetMouseButton(0))
				{
					uint mainX = 0;
					uint mainY = 0;	
					if ( m_x % 2 == 1 )
					{
						mainX = m_x + 1;
					}
					else
					{
						mainX = m_x;
					}
					if ( m_y % 2 == 0 )
					{
						mainY = m_y + 1;
					}
					else
					{
						mainY = m_y;
					}
					if (Project2App.instance.mapManager.m_BeforeRoadEditFlag) 
					{
						// A block is only previewed if it holds no temporary road yet and passes
						// CanPlacement for template 2001010. PlaceFakeRoad uses the same ID when a
						// road has no neighbours.
						if (!Project2App.instance.mapManager.IsTempRoadExist(mainX, mainY) && Project2App.instance.mapManager.CanPlacement(mainX, mainY, 2001010)) 
						{
							Project2App.instance.mapManager.ShowRoadLocatingMarker(mainX, mainY, true);
							// The first-touch flag is cleared, and the message hidden, only when
							// the manager's PlaceFakeRoad returns false. On true the flag stays
							// set, so the next block under the drag is handled by this first-touch
							// branch again.
							if (!Project2App.instance.mapManager.PlaceFakeRoad(mainX, mainY, false)) 
							{
								Project2App.instance.mapManager.m_BeforeRoadEditFlag = false;
								GUIHUD.instance.m_RCMessage.transform.parent.gameObject.SetActive(false);
								GUIHUD.instance.m_RCMessage.text = "";
							}
						}
					}
					else if (Project2App.instance.mapManager.IsRoadLocatingMarkerExist(mainX, mainY))
					{
						Project2App.instance.mapManager.m_RoadEditingFlag = true;
					}
					else if (Project2App.instance.mapManager.m_RoadEditingFlag && !Project2App.instance.mapManager.IsTempRoadExist(mainX, mainY) && Project2App.instance.mapManager.CanPlacement(mainX, mainY, 2001010)) 
					{
						Project2App.instance.mapManager.ShowRoadLocatingMarker(mainX, mainY, true);
						Project2App.instance.mapManager.PlaceFakeRoad(mainX, mainY, false);
					}
				}
			}
			else
			{
				// Arms the long-press timer on a press over a unit. A road cell counts only when a
				// trap sits on its main part, because only the trap can be picked up there.
				if ( Input.GetMouseButtonDown(0) && !Project2App.instance.mapManager.IsCursorInsideHUD() && !GUIHUD.instance.EatInput() && m_Type != default(ENUM_UnitType) && m_Type != ENUM_UnitType.ENUM_UnitType_Landform)
				{
					if (m_Type != ENUM_UnitType.ENUM_UnitType_Road || (m_Type == ENUM_UnitType.ENUM_UnitType_Road && m_MainPartTile.GetTrapGUID () != -1)) {
						m_MouseDownTime = Time.time;
					}
				}
			
				
				// Release: either lock a newly bought unit in place, drop a unit that is being
				// dragged, or treat the release as a tap.
				if (Input.GetMouseButtonUp (0)) 
				{

					// A pending new unit locks movement on release, and the moving GUID is cleared
					// to -1.
					if (Project2App.instance.mapManager.GetNewUnitGUID () != -1) {
						Project2App.instance.mapManager.SetMoveLock (true);
						Project2App.instance.mapManager.SetMovingBuildingGUID (-1);
					}
					else if ( Project2App.instance.mapManager.IsBuildingMoving() )
					{
						if( (Project2App.instance.mapManager.GetOnSelectUnit() as Building) != null )
						{	
							Project2App.instance.mapManager.m_MovingBuilding.GetComponent<Building>().IsMoving = false;
							
							// The drop target is the touched index plus the offset from the grab
							// point to the main part stored when the drag began. Example: the main
							// part at 500 grabbed at 498 gives an offset of 2, so releasing over
							// 610 targets 612.
							Tile moveToTile = Project2App.instance.mapManager.GetTile( m_Index +Project2App.instance.mapManager.m_SelectingToMainPartOffset);
							if (moveToTile!=null)
							{
								// If placement fails at the target, the whole move is cancelled
								// through CancelMovingBuilding.
								if (Project2App.instance.mapManager.CanPlacement( moveToTile.m_Index, false))
								{                               
		                                int newUnitGUID = Project2App.instance.mapManager.GetMovingBuildingGUID();
	                                    // new building from home
		                                if ( newUnitGUID ==0&&!Project2App.instance.mapManager.RoadEditMode)
		                                {
                                          //check castle teleport link
                                          if(Project2App.instance.mapManager.CheckCastleTeleportConnect(false,(int)moveToTile.m_x,(int)moveToTile.m_y))
                                          {
		                                    // The castle move is reported with the Castle type and
		                                    // the moving GUID, then the castle is placed at the
		                                    // target cell.
		                                    JsonSlot_Farm.UnitMove( ENUM_UnitType.ENUM_UnitType_Castle,Project2App.instance.mapManager.GetMovingBuildingGUID(),(int)moveToTile.m_x,(int)moveToTile.m_y);	
		                                    Project2App.instance.mapManager.PlaceUnit( newUnitGUID,Project2App.instance.mapManager.GetMovingBuildingTempleteID(), moveToTile.m_x, moveToTile.m_y);
		                                    if (Project2App.instance.mapManager.RoadEditMode) {
			                                    moveToTile.m_IsOnSelect = false;
		                                    }
		                                    else {
			                                    moveToTile.m_IsOnSelect = true;
		                                    }
                                          }else
                                          {
                                             //cancel and  go road edit
                                                int toHomeTempleteID=Project2App.instance.mapManager.GetMovingBuildingTempleteID();
                                                GameObject toHomeBuilding=Project2App.instance.mapManager.m_MovingBuilding;
                                                Project2App.instance.mapManager.EnterRoadEditMode();
                                                Project2App.instance.mapManager.MovingBuildingGUID=0;
                                                Project2App.instance.mapManager.SetMovingBuilding(toHomeBuilding);
                                                Project2App.instance.mapManager.PlaceUnit( newUnitGUID,toHomeTempleteID, moveToTile.m_x, moveToTile.m_y);
                                                moveToTile.m_IsOnSelect = false;
                                          }
		                                }
		                                else
		                                {

		                                	// UnitMove is sent only when the target differs from
		                                	// the building's stored x or y and road edit mode is
		                                	// off. Dropping a unit back on its own cell sends
		                                	// nothing.
		                                	if ((long)moveToTile.m_x != Project2App.instance.mapManager.GetBuildingData(Project2App.instance.mapManager.GetMovingBuildingGUID()).x
		                                		|| (long)moveToTile.m_y != Project2App.instance.mapManager.GetBuildingData(Project2App.instance.mapManager.GetMovingBuildingGUID()).y)
		                                	{
			                                	if (!Project2App.instance.mapManager.RoadEditMode) {
				                                	JsonSlot_Farm.UnitMove( GameDataDB.UnitDB.GetData(Project2App.instance.mapManager.GetMovingBuildingTempleteID()).Type,Project2App.instance.mapManager.GetMovingBuildingGUID(),(int)moveToTile.m_x,(int)moveToTile.m_y);	
			                                	}
		                                	}
		                                	
		                                	// The building is placed even when no move was
		                                	// reported. Outside road edit mode it stays selected
		                                	// after the drop.
		                                	Project2App.instance.mapManager.PlaceUnit( newUnitGUID,Project2App.instance.mapManager.GetMovingBuildingTempleteID(), moveToTile.m_x, moveToTile.m_y);
		                                	if (Project2App.instance.mapManager.RoadEditMode) {
			                                	moveToTile.m_IsOnSelect = false;
		                                	}
		                                	else {
			                                	moveToTile.m_IsOnSelect = true;
		                                	}
		                                }
	                                
								}
								else
									Project2App.instance.mapManager.CancelMovingBuilding();
							}

							// Runs after the drop attempt, even when the target tile was null. If
							// the touched building or decoration shows a resource icon, that
							// icon's click handler is fired.
							if ( (C_RoleDataEx.IsBuildingUnit(m_Type) || m_Type == ENUM_UnitType.ENUM_UnitType_Deco) && m_MainPartTile.m_Layer1.GetComponent<Building>().IsResourceIconActive() )
							{
								m_MainPartTile.m_Layer1.GetComponent<Building>().OnClickResourceIcon(null);
							}
						}
						else if ( Project2App.instance.mapManager.GetOnSelectUnit ()!=null && Project2App.instance.mapManager.GetOnSelectUnit ()is Trap)
						{
							Tile moveToTile = Project2App.instance.mapManager.GetTile( m_Index +Project2App.instance.mapManager.m_SelectingToMainPartOffset);
							if (moveToTile!=null)
							{
								if(Project2App.instance.mapManager.CanPlacementTrap(moveToTile.m_Index, false))
								{
									
									Project2App.instance.mapManager.PlaceTrap(Project2App.instance.mapManager.GetMovingBuildingGUID(),moveToTile.m_Index);
									moveToTile.m_IsOnSelect = false;
								}
								else
									Project2App.instance.mapManager.CancelMovingTrap();
							}
						}
					}
					else if ( !Project2App.instance.mapManager.DragingBunkerCitizen && !Project2App.instance.mapManager.IsCursorInsideHUD() && !GUIHUD.instance.EatInput())
					{
						// can't select upgrade or construction building in deploy mode
						if ( !Project2App.instance.mapManager.IsDeployMode() || (m_Type == ENUM_UnitType.ENUM_UnitType_Bunker) && (m_MainPartTile.m_Layer1.GetComponent<Building>().State != ENUM_BuildingState.ENUM_BuildingState_Disable && m_MainPartTile.m_Layer1.GetComponent<Building>().State != default(ENUM_BuildingState) ) )	
					    {
						    // A tap needs press and release within TouchFT pixels on each axis.
						    // Example: with TouchFT 10, a press at (100, 200) and a release at
						    // (108, 195) is a tap, while a release at (115, 200) is ignored.
						    if ( Mathf.Abs(m_MouseDownX - (int)Input.mousePosition.x) <= Project2App.instance.mit2DSystem.TouchFT && Mathf.Abs(m_MouseDownY - (int)Input.mousePosition.y) <= Project2App.instance.mit2DSystem.TouchFT)
						    {
							    // A tap on an empty, landform or road cell selects the trap when
							    // one sits on the road. Otherwise it clears any selected building
							    // or trap and turns HoldDeployMode off.
							    if ( m_Type == default(ENUM_UnitType) || m_Type == ENUM_UnitType.ENUM_UnitType_Landform || m_Type == ENUM_UnitType.ENUM_UnitType_Road)
							    {
							    	if (m_Type == ENUM_UnitType.ENUM_UnitType_Road && m_MainPartTile.GetTrapGUID() != -1) {
									    OnSelect();
							    	}
							    	else if ( (Project2App.instance.mapManager.GetOnSelectUnit() as Building) != null ||(Project2App.instance.mapManager.GetOnSelectUnit() as Trap) !=null)
							    	{
								    	Project2App.instance.mapManager.HoldDeployMode = false;
									    DeSelect();
							    	}
							    }
							    else
							    {
							    	// On a unit, an active resource icon takes priority; the unit
							    	// is selected only when no icon is showing.
							    	if ( (C_RoleDataEx.IsBuildingUnit(m_Type) || m_Type == ENUM_UnitType.ENUM_UnitType_Deco) && m_MainPartTile.m_Layer1.GetComponent<Building>().IsResourceIconActive() )
							    	{
							    		m_MainPartTile.m_Layer1.GetComponent<Building>().OnClickResourceIcon(null);
							    	}
							    	else
							    	{
							    		OnSelect();
							    	}
							    }
						    }
					    }
					}                

				}

				// Button held: starts a drag from a new unit, a selected unit or a long press, and
				// moves the dragged unit every frame.
				if (Input.GetMouseButton (0)) {
			// Falls back to this tile when the cell has no main part, such as an empty landform
			// cell.
			Tile mainPartTile = (m_MainPart == null)?this:m_MainPartTile;

			// A locked new unit is picked up when the held cursor is inside its bounds. Movement
			// is unlocked, and the offset from this tile to the moving tile is stored for the
			// drop.
			if ( Project2App.instance.mapManager.GetMoveLock() &&  Project2App.instance.mapManager.GetNewUnitGUID() != -1 && Project2App.instance.mapManager.WithinUnitBounds(m_Index) &&!Project2App.instance.mapManager.IsCursorInsideHUD() && !GUIHUD.instance.EatInput() )
			{
				Project2App.instance.mapManager.SetMovingBuildingGUID(Project2App.instance.mapManager.GetNewUnitGUID() );			
				Project2App.instance.mapManager.SetMoveLock(false);	

				Project2App.instance.mapManager.m_SelectingToMainPartOffset = Project2App.instance.mapManager.GetMovingTileIndex() - m_Index;
			}

			
			// A selected main part starts dragging only when nothing is moving yet and deploy mode
			// is off.
			if(mainPartTile.m_IsOnSelect && Project2App.instance.mapManager.GetMovingBuildingGUID() == -1 && !Project2App.instance.mapManager.IsDeployMode() && !Project2App.instance.mapManager.IsCursorInsideHUD() && !GUIHUD.instance.EatInput())
			{
				// Buildings and decorations fire an active resource icon and then start moving. A
				// road is dragged only when it carries a trap, and then the trap is what moves.
				if (m_Type != ENUM_UnitType.ENUM_UnitType_Road) {
					if ( C_RoleDataEx.IsBuildingUnit(m_Type) && m_MainPartTile.m_Layer1.GetComponent<Building>().IsResourceIconActive() )
					{
						m_MainPartTile.m_Layer1.GetComponent<Building>().OnClickResourceIcon(null);
					}
					// BeginMove returns false for units whose template has CantEdit set to 1.
					// Movement then stays locked and no offset is stored.
					if(BeginMove())
					{
						Project2App.instance.mapManager.SetMoveLock(false);	
						Project2App.instance.mapManager.m_SelectingToMainPartOffset = Project2App.instance.mapManager.GetMovingTileIndex() - m_Index;
					}	
				}
				else
				{
					if (m_MainPartTile.GetTrapGUID() != -1) {
						if(BeginMove())
						{
							Project2App.instance.mapManager.SetMoveLock(false);	
							Project2App.instance.mapManager.m_SelectingToMainPartOffset = Project2App.instance.mapManager.GetMovingTileIndex() - m_Index;
						}	
					}

				}
			}	
			// Long press: held for more than 0.5 seconds with nothing selected and no new unit
			// pending. It selects the unit and starts moving it in one gesture.
			if (Time.time - m_MouseDownTime > 0.5f && (Project2App.instance.mapManager.GetOnSelectUnit() as Building)==null && (Project2App.instance.mapManager.GetOnSelectUnit()as Trap)==null &&Project2App.instance.mapManager.GetNewUnitGUID() == -1) 
			{
				if (m_Type != ENUM_UnitType.ENUM_UnitType_Road || (m_Type == ENUM_UnitType.ENUM_UnitType_Road && m_MainPartTile.GetTrapGUID() != -1)) {
					// The cursor must be on exactly the pixel where the press began, which is
					// stricter than the TouchFT tolerance used for taps.
					if ( !Project2App.instance.mapManager.IsCursorInsideHUD() && !GUIHUD.instance.EatInput() && m_Type != default(ENUM_UnitType) && m_Type != ENUM_UnitType.ENUM_UnitType_Landform && m_MouseDownX == (int)Input.mousePosition.x && m_MouseDownY == (int)Input.mousePosition.y)
					{
						if ( m_Type != ENUM_UnitType.ENUM_UnitType_Road && C_RoleDataEx.IsBuildingUnit(m_Type) && m_MainPartTile.m_Layer1.GetComponent<Building>().IsResourceIconActive() )
						{
							m_MainPartTile.m_Layer1.GetComponent<Building>().OnClickResourceIcon(null);
						}
						OnSelect();
						if(BeginMove())
						{
							Project2App.instance.mapManager.SetMoveLock(false);	
							Project2App.instance.mapManager.m_SelectingToMainPartOffset = Project2App.instance.mapManager.GetMovingTileIndex() - m_Index;
						}
					}
				}
			}
			// While movement is unlocked, the dragged object follows the touched index plus the
			// stored offset. Placement is re-checked each frame with true as the second argument,
			// whereas the drop passes false.
			if ( !Project2App.instance.mapManager.GetMoveLock() )
			{
				Tile moveTile = Project2App.instance.mapManager.GetTile( m_Index + Project2App.instance.mapManager.m_SelectingToMainPartOffset);

				if (moveTile != null)
				{
					Project2App.instance.mapManager.UpdateMovingBuilding(moveTile.m_Index);

					if (!Project2App.instance.mapManager.IsMovingTrap) {
						Project2App.instance.mapManager.CanPlacement( moveTile.m_Index , true);
						// Building.IsMoving is set here every frame during the drag and cleared at
						// the drop.
						Project2App.instance.mapManager.m_MovingBuilding.GetComponent<Building>().IsMoving = true;
					}
					else {
						Project2App.instance.mapManager.CanPlacementTrap( moveTile.m_Index,true);
					}

				}
			}
		}
			}
			return true;
		}
		return false;
	}

//--------------------
//create layer1
	public void PlaceUnit(int unitGUID, int templeteID, GameObject main, ENUM_UnitType type )
	{
		// Called for every cell a unit covers, with main naming the cell that owns the visuals.
		// Every cell records the type, the IDs and the main part at the end, but only the main
		// cell builds sprites. For roads, templeteID may be replaced by a connection variant
		// before it is stored.
		m_Type       = type;
		S_Unit_Tmp data = GameDataDB.UnitDB.GetData(templeteID);
		if ( type == ENUM_UnitType.ENUM_UnitType_Road )
		{
			// Only the main cell of a road block builds the road sprite. The mask digits follow
			// the order x-2, y+2, x+2, y-2, two cells apart because roads occupy 2x2 blocks.
			if ( main == gameObject )
			{
				// 修改街道的圖示（畫面）
				Tile rightUploadTile;
		        string left = "";
		        rightUploadTile = Project2App.instance.mapManager.GetTile(m_x - 2, m_y);
		        if (rightUploadTile!= null && rightUploadTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
		        {
		            left += "1";
		            // Each neighbouring road recomputes its own mask, so it now links to the road
		            // being placed.
		            rightUploadTile.UpdateRoadConnect();
		        }
		        else
		        {
		            left += "0";
		        }
		        rightUploadTile = Project2App.instance.mapManager.GetTile(m_x, m_y + 2);
		        if (rightUploadTile!= null && rightUploadTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
		        {
		            left += "1";
		            rightUploadTile.UpdateRoadConnect();
		        }
		        else
		        {
		            left += "0";
		        }

		        rightUploadTile = Project2App.instance.mapManager.GetTile(m_x + 2, m_y);
		        if (rightUploadTile!= null && rightUploadTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
		        {
		            left += "1";
		            rightUploadTile.UpdateRoadConnect();
		        }
		        else
		        {
		            left += "0";
		        }

		        rightUploadTile = Project2App.instance.mapManager.GetTile(m_x, m_y - 2);
		        if (rightUploadTile!= null && rightUploadTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
		        {
		            left += "1";
		            rightUploadTile.UpdateRoadConnect();
		        }
		        else
		        {
		            left += "0";
		        }
		         
		        // A mask of 0000 keeps the given template. Otherwise the first three digits of the
		        // template ID are followed by the four mask digits. Example: template 1234567 with
		        // mask 0110 becomes "1230110", that is 1230110. An ID shorter than three digits
		        // makes Substring throw.
		        if (left != "0000")
		        {
		        	left = templeteID.ToString().Substring(0, 3) + left;
		            templeteID = Convert.ToInt32(left);
		        }
		        
		        // During a move the dragged object is reused as the road sprite instead of a new
		        // instance.
		        if ( Project2App.instance.mapManager.IsBuildingMoving() )
		        {
			        m_Layer1 = Project2App.instance.mapManager.m_MovingBuilding;		   		
		        }
		        else
		        {
		        	// Otherwise any existing Layer1 is destroyed and a fresh road object is
		        	// created from the manager's road prefab.
		        	Destroy(m_Layer1); 
		        	m_Layer1 = null;
			        m_Layer1 = Instantiate(Project2App.instance.mapManager.m_RoadTileResObj);	
		        }
		        m_Layer1Sprite = m_Layer1.GetComponent<tk2dSprite>();
				string spriteName = GameDataDB.UnitDB.GetData(templeteID).UnitResID ;
		        
		        m_Layer1Sprite.SetSprite(spriteName);
		        // Full opacity, in contrast to the 0.7 alpha that PlaceFakeRoad uses for previews.
		        m_Layer1Sprite.color = new Color(1, 1, 1, 1);
		        m_Layer1.transform.parent = transform;
		       	m_Layer1.transform.localPosition = new Vector3(0, 0, 0);
	   		
	   			// Objects placed on top of the road use a depth 0.1 in front of the road sprite.
	   			m_OnTopZ = m_Layer1.transform.position.z - 0.1f;
			}
			
	        // This runs on every covered road cell, not only the main one. It adds a hidden marker
	        // 24 units up, just in front of the main cell in depth.
	        if ( Project2App.instance.mapManager.GameMode == default(ENUM_GameMode) || Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit )
	        {
		        m_DeployMarker = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Tiles/DeployMarker");
   				m_DeployMarker.transform.parent = transform;
				m_DeployMarker.transform.localPosition = new Vector3(0, 24, 0);	
				m_DeployMarker.transform.position  = new Vector3(m_DeployMarker.transform.position.x,m_DeployMarker.transform.position.y, main.transform.position.z - 0.0001f);
		        m_DeployMarker.SetActive(false);
	        }
	        
		}
		else if ( C_RoleDataEx.IsBuildingUnit(type) || type == ENUM_UnitType.ENUM_UnitType_Deco )
		{
			if ( main == gameObject  )
			{
			    // During a move the dragged building is reattached here. LocatedTile is pointed at
			    // this tile and the agent manager is notified through NotifyWorkerReWork.
			    if ( Project2App.instance.mapManager.IsBuildingMoving() )
			    {
				    m_Layer1 = Project2App.instance.mapManager.m_MovingBuilding;
				    Building building = m_Layer1.GetComponent<Building>();
				    building.LocatedTile = this;

					Project2App.instance.mapManager.AgentManager.NotifyWorkerReWork(building);						    
			    }
			    else
			    {
					 // The object name joins "Unit_", the template's English name and the GUID
					 // with no separators. Example: name "Farm" and GUID 12 give "Unit_Farm12".
					 StringBuilder objectName = new StringBuilder();
					
			      	m_Layer1 = Instantiate(Project2App.instance.mapManager.m_BuildingTileResObj);			     
					
					objectName.Append("Unit_");
					objectName.Append(data.Name_EN);
					objectName.Append(unitGUID.ToString());
					m_Layer1.name = objectName.ToString();
				    
				    tk2dSpriteAnimator m_Layer1Animator = m_Layer1.GetComponent<tk2dSpriteAnimator>();
				    // The animator is configured only if the prefab has one and the resource ID is
				    // non-null. Decorations use the decoration setup and everything else uses the
				    // building setup.
				    if ( m_Layer1Animator != null &&  data.UnitResID !=null)
				    {
					    if (data.Type == ENUM_UnitType.ENUM_UnitType_Deco) {
						    SpriteHelper.SetDecorationSpriteAnimator(m_Layer1Animator, data.UnitResID);
					    }
					    else {
						    SpriteHelper.SetBuildingSpriteAnimator(m_Layer1Animator, data.UnitResID);
					    }					    
				    }
					
				// Towers, bunkers and castles with Attack above 0 get UnitTower or UnitBunker;
				// every other building and decoration gets Building. Each component is initialised
				// with this tile.
				switch (type)
			    {
				    case ENUM_UnitType.ENUM_UnitType_Tower:
					    m_Layer1.AddComponent<UnitTower>();		
					    m_Layer1.GetComponent<UnitTower>().Init( unitGUID, this, false);
					    break;
				    case ENUM_UnitType.ENUM_UnitType_Bunker:
					    m_Layer1.AddComponent<UnitBunker>();		
					    m_Layer1.GetComponent<UnitBunker>().Init( unitGUID, this, false);
					    break;
				    default:
					    if (type == ENUM_UnitType.ENUM_UnitType_Castle && data.Attr.Attack > 0)
					    {
						    m_Layer1.AddComponent<UnitTower>();		
						    m_Layer1.GetComponent<UnitTower>().Init( unitGUID, this, false);
					    }
					    else
					    {
						    m_Layer1.AddComponent<Building>();
						    m_Layer1.GetComponent<Building>().Init( unitGUID, this, false);
					    }				
					    break;
			    }
			    }

			    m_Layer1.transform.parent = transform;
			    // Depth grows with screen y: (y + SpaceY/2*48 - 10000) * 0.00001 - 0.1. Example: y
			    // = 500 and SpaceY = 2 give (500 + 48 - 10000) * 0.00001 - 0.1 = -0.19452, so
			    // units higher up get a larger z.
			    m_Layer1.transform.position  = new Vector3(transform.position.x,transform.position.y, (transform.position.y + data.SpaceY /2 *48 - 10000f)*0.00001f-0.1f);

				// Decorations never get a base sprite. Other units get one unless the account
				// whose map is shown (own, combat defender or visit host) is an event account, in
				// which case only GUID 0 gets it. Modes outside the three cases create none.
				if (data.Type != ENUM_UnitType.ENUM_UnitType_Deco)
				{
			    	switch (Project2App.instance.mapManager.GameMode)
			    	{
				    	case ENUM_GameMode.ENUM_GameMode_Manage:
					    	if ( Project2App.instance.roleSystem.GetRoleData().accountData.accountType != ENUM_AccountType.ENUM_AccountType_Event )
						    	CreateLayer0(templeteID);
					    	else if ( unitGUID == 0 )
						    	CreateLayer0(templeteID);
					    	break;
				    	case ENUM_GameMode.ENUM_GameMode_Combat:
					    	if ( Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountType != ENUM_AccountType.ENUM_AccountType_Event )
						    	CreateLayer0(templeteID);
					    	else if ( unitGUID == 0 )
						    	CreateLayer0(templeteID);
					    	break;
				    	case ENUM_GameMode.ENUM_GameMode_Visit:
							if ( Project2App.instance.m_VisitSystem.HostRoleData.accountData.accountType != ENUM_AccountType.ENUM_AccountType_Event )
								CreateLayer0(templeteID);
							else if ( unitGUID == 0 )
								CreateLayer0(templeteID);
							break;
			    	}
				}


				// For buildings the top depth equals Layer1's z; roads subtract 0.1 instead.
				m_OnTopZ =  m_Layer1.transform.position.z;
				m_Layer1.GetComponent<Building>().CheckRoadConnect();
			}
		}
		// Stored on every covered cell. m_MainPartTile comes from main's Tile component, so main
		// must be a tile object.
		m_CantEdit   = data.CantEdit;
		m_UnitGUID   = unitGUID;
		m_TempleteID = templeteID;
		m_MainPart   = main;
		m_MainPartTile   = m_MainPart.GetComponent<Tile>();
	}

    /// <summary>
    /// Instantiates the base sprite under a building on this tile. Event accounts use the theme
    /// prefab "Prefabs/Tiles/" + Theme + "BaseTile" and keep that prefab's own sprite. Everyone
    /// else gets the clear tile prefab, with a sprite named by footprint: "Base_3x3" for a 3 by 3
    /// unit, or "Defend_3x3" for a tower in combat.
    /// </summary>
    private void CreateLayer0(int templeteID)
    {
        GameObject tilePrefab = null;
        bool isThemeTile = false;
		tilePrefab = Project2App.instance.mapManager.GetClearTilePrefab();


		// Default and visit modes check the player's own account or the visit host's account. Any
		// other mode checks the combat defender's account.
		if (Project2App.instance.mapManager.GameMode == default(ENUM_GameMode) ||
		    Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit )
		{

			ENUM_AccountType targetAccountType;
			if (Project2App.instance.mapManager.GameMode == default(ENUM_GameMode)) {
		        targetAccountType = Project2App.instance.roleSystem.GetRoleData().accountData.accountType;
			}
			else {
				targetAccountType = Project2App.instance.m_VisitSystem.HostRoleData.accountData.accountType;
			}

	        if (targetAccountType == ENUM_AccountType.ENUM_AccountType_Event)
	        {
		        // In both default and visit mode the event template is read from the player's own
		        // role data.
		        S_Event_Tmp eventData = Project2App.instance.roleSystem.GetRoleData().GetEventTmp();
		        if (eventData != null)
		        {
			        tilePrefab = Singleton<PrefabManager>.instance.Load("Prefabs/Tiles/" + eventData.Theme + "BaseTile");
		        }
		        // The theme flag is set even when no event template was found. The clear prefab
		        // then keeps its own sprite instead of receiving a size-named one.
		        isThemeTile = true;
	        }
		}
		else if (Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountType == ENUM_AccountType.ENUM_AccountType_Event)
		{
			S_Event_Tmp eventData = Project2App.instance.combatManager.DefenseSideRoleData.GetEventTmp();
			if (eventData != null)
			{
				tilePrefab = Singleton<PrefabManager>.instance.Load("Prefabs/Tiles/" + eventData.Theme + "BaseTile");
			}
			isThemeTile = true;
		}

        S_Unit_Tmp data = GameDataDB.UnitDB.GetData(templeteID);
        m_Layer0 = Instantiate(tilePrefab);
        m_Layer0.transform.parent = transform;
		m_Layer0.transform.localPosition = new Vector3(0, 0, 0);
        if (!isThemeTile)
        {
			if ( Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat && data.Type == ENUM_UnitType.ENUM_UnitType_Tower)
			{
				m_Layer0.GetComponent<tk2dSprite>().SetSprite("Defend_"+data.SpaceX.ToString() + "x" + data.SpaceY.ToString());
			}
			else
			{
		        m_Layer0.GetComponent<tk2dSprite>().SetSprite("Base_"+data.SpaceX.ToString() + "x" + data.SpaceY.ToString());
			}
        }        
    }
	
	/// <summary>
	/// Recomputes this road's neighbour mask, after an adjacent road was placed or removed, in the
	/// same digit order as PlaceUnit. With no road neighbours nothing changes, so the sprite and
	/// template keep their previous variant.
	/// </summary>
	public void UpdateRoadConnect()
	{
		Tile rightUploadTile;
        string left = "";
        rightUploadTile = Project2App.instance.mapManager.GetTile(m_x - 2, m_y);
        if (rightUploadTile!= null && rightUploadTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
        {
            left += "1";
        }
        else
        {
            left += "0";
        }
        rightUploadTile = Project2App.instance.mapManager.GetTile(m_x, m_y + 2);
        if (rightUploadTile!= null && rightUploadTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
        {
            left += "1";
        }
        else
        {
            left += "0";
        }

        rightUploadTile = Project2App.instance.mapManager.GetTile(m_x + 2, m_y);
        if (rightUploadTile!= null && rightUploadTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
        {
            left += "1";
        }
        else
        {
            left += "0";
        }

        rightUploadTile = Project2App.instance.mapManager.GetTile(m_x, m_y - 2);
        if (rightUploadTile!= null && rightUploadTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
        {
            left += "1";
        }
        else
        {
            left += "0";
        }
        if (left != "0000")
        {
        	// The first three digits are kept and the mask replaces the remainder. Repeated calls
        	// therefore keep the same prefix and only switch the last four digits.
        	left = m_TempleteID.ToString().Substring(0, 3) + left;
            m_TempleteID = Convert.ToInt32(left);
            string spriteName = GameDataDB.UnitDB.GetData(m_TempleteID).UnitResID ;
		    m_Layer1Sprite.SetSprite(spriteName);
            m_Layer1Sprite.color = new Color(1, 1, 1, 1);
            
            // set the other 3 tiles unit id
            Project2App.instance.mapManager.GetTile(m_x - 1, m_y).SetUnitID(m_UnitGUID);
            // The main cell is the corner of the 2x2 block with the largest x and y, which matches
            // the rounding in UpdateByManager.
            Project2App.instance.mapManager.GetTile(m_x, m_y - 1).SetUnitID(m_UnitGUID);
            Project2App.instance.mapManager.GetTile(m_x - 1, m_y - 1).SetUnitID(m_UnitGUID);
        }
	}

	/// <summary>
	/// Draws a 0.7-alpha preview road on Layer8, with the mask built from temporary roads rather
	/// than placed ones. Temporary neighbours refresh their previews, and the chosen template ID is
	/// returned.
	/// </summary>
	public int PlaceFakeRoad()
	{
		string left = "";
		if (Project2App.instance.mapManager.IsTempRoadExist(m_x - 2, m_y)) 
		{
            left += "1";
			Project2App.instance.mapManager.GetTile(m_x - 2, m_y).UpdateFakeRoadConnect();
        }
        else
        {
            left += "0";
        }
        if (Project2App.instance.mapManager.IsTempRoadExist(m_x, m_y + 2))
        {
            left += "1";
			Project2App.instance.mapManager.GetTile(m_x, m_y + 2).UpdateFakeRoadConnect();
        }
        else
        {
            left += "0";
		}

        if (Project2App.instance.mapManager.IsTempRoadExist(m_x + 2, m_y))
        {
            left += "1";
			Project2App.instance.mapManager.GetTile(m_x + 2, m_y).UpdateFakeRoadConnect();
        }
        else
        {
            left += "0";
        }

        if (Project2App.instance.mapManager.IsTempRoadExist(m_x, m_y - 2))
        {
            left += "1";
			Project2App.instance.mapManager.GetTile(m_x, m_y - 2).UpdateFakeRoadConnect();
        }
        else
        {
            left += "0";
        }
        int templeteID = 2001010;
        if (left != "0000")
        {
            // Example: a mask of 1001 gives "200" + "1001" = 2001001. With no temporary neighbours
            // the ID stays 2001010.
            templeteID = Convert.ToInt32("200" + left);
        }
        
        // A new preview object is created on every call, and ClearFakeRoad removes the one
        // referenced by Layer8.
        m_Layer8 = Instantiate(Project2App.instance.mapManager.m_RoadTileResObj);
        tk2dSprite sprite = m_Layer8.GetComponent<tk2dSprite>();
		string spriteName = GameDataDB.UnitDB.GetData(templeteID).UnitResID ;
        sprite.SetSprite(spriteName);
        sprite.color = new Color(1, 1, 1, 0.7f);
        m_Layer8.transform.parent = transform;
       	m_Layer8.transform.localPosition = new Vector3(0, 0, 0);

		return templeteID;
	}

	/// <summary>
	/// Recomputes the mask from temporary roads. A cell with a preview updates that preview; a cell
	/// without one updates its placed road's sprite, keeping its own three-digit prefix. Unlike
	/// UpdateRoadConnect it leaves m_TempleteID unchanged, and a mask of 0000 leaves every sprite
	/// as it was.
	/// </summary>
	public void UpdateFakeRoadConnect()
	{
		string left = "";
		if (Project2App.instance.mapManager.IsTempRoadExist(m_x - 2, m_y))
		{
			left += "1";
		}
		else
		{
			left += "0";
		}
		if (Project2App.instance.mapManager.IsTempRoadExist(m_x, m_y + 2))
		{
			left += "1";
		}
		else
		{
			left += "0";
		}

		if (Project2App.instance.mapManager.IsTempRoadExist(m_x + 2, m_y))
		{
			left += "1";
		}
		else
		{
			left += "0";
		}

		if (Project2App.instance.mapManager.IsTempRoadExist(m_x, m_y - 2))
		{
			left += "1";
		}
		else
		{
			left += "0";
		}
		if (left != "0000")
		{
			if (m_Layer8 != null)
			{
				int templeteID = Convert.ToInt32("200" + left);
				tk2dSprite sprite = m_Layer8.GetComponent<tk2dSprite>();
		        string spriteName = GameDataDB.UnitDB.GetData(templeteID).UnitResID ;
		        sprite.SetSprite(spriteName);
		        sprite.color = new Color(1, 1, 1, 0.7f);
			}
			else
			{
			   	int templeteID = Convert.ToInt32(m_TempleteID.ToString().Substring(0, 3) + left);
		        string spriteName = GameDataDB.UnitDB.GetData(templeteID).UnitResID ;
			    m_Layer1Sprite.SetSprite(spriteName);
		        m_Layer1Sprite.color = new Color(1, 1, 1, 1);
			}
        }
	}

	/// <summary>
	/// Resets only this cell to empty landform: destroys Layer1 and Layer0 and clears the IDs and
	/// selection. Neighbouring cells, the trap object on Layer2, the markers and the preview are
	/// not touched.
	/// </summary>
	public void ClearUnit()
	{
		m_Type       = ENUM_UnitType.ENUM_UnitType_Landform;
		
		if ( m_Layer1 != null )
		{
			Destroy( m_Layer1 );
			m_Layer1     = null;
		}

		if ( m_Layer0 != null )
		{
			Destroy( m_Layer0 );
			m_Layer0     = null;
		}

		m_UnitGUID   = -1;
		m_TempleteID = -1;

		m_TrapGUID = -1;
		m_TrapTempleteID = -1;

		m_MainPart   = null;
		m_MainPartTile   = null;
		m_IsOnSelect = false;
	}

	public void OnSelect()
	{
		// The unit to select comes from the main part: its trap on Layer2 when one is set,
		// otherwise the building on Layer1.
		Unit preUnit = Project2App.instance.mapManager.GetOnSelectUnit();
		Unit selectUnit;

		if (m_MainPartTile.GetTrapGUID()==-1)
			selectUnit = m_MainPartTile.m_Layer1.GetComponent<Building>();
		else
			selectUnit = m_MainPartTile.m_Layer2.GetComponent<Trap>();

		//if pre select is this unit , return
		if ( preUnit == selectUnit)
		{
			return;
		}

		if (m_MainPartTile.GetTrapGUID() ==-1) {
			// The cast fails only on another unit type; a missing Building component gives null,
			// and nothing is selected for a null or destroyed building.
			Building nextUnitBuilding = (Building)selectUnit;
			if (nextUnitBuilding == null || nextUnitBuilding.State ==  ENUM_BuildingState.ENUM_BuildingState_Destroyed)
				return;
		}

		// deselect pre unit
		if ( preUnit != null )
		{
			if ( (preUnit as Building) != null )
			{
				(preUnit as Building).DeSelect();
			}
			else if ( (preUnit as Trap) != null )
			{
				(preUnit as Trap).DeSelect();
			}
			else{
				preUnit.DeSelect();
			}

			// Runs after the previous unit's own DeSelect and clears the manager's selection
			// through this tile's DeSelect before the new unit is set.
			DeSelect();
		}


		// select cur unit
		if ( selectUnit != null && selectUnit != preUnit )
		{		
			if (m_MainPartTile.GetTrapGUID () == -1) {
				(selectUnit as Building).OnSelect ();
				Project2App.instance.mapManager.SetOnSelectUnit (selectUnit);

				// Every covered cell stores the template ID, so tapping any part of the unit reads
				// the same data.
				S_Unit_Tmp data = GameDataDB.UnitDB.GetData (m_TempleteID);

				if (Project2App.instance.mapManager.GameMode == default(ENUM_GameMode)) {
					// The selector stays hidden for units marked CantEdit and, outside road edit
					// mode, for GUID 0. Otherwise it is sized by SpaceX and shown, except in
					// deploy mode.
					if (data.CantEdit == 1 || (!Project2App.instance.mapManager.RoadEditMode && m_UnitGUID == 0)) {
						m_TileSelector.SetActive (false);
					} else {
						if (!Project2App.instance.mapManager.IsDeployMode ()) {
							m_TileSelector.SetActive (true);
						}
						m_TileSelector.GetComponent<TileSelector> ().SetSelector (data.SpaceX);
						if (m_MainPartTile.m_Layer0 != null) {
						// The selector sits above the base by half the unit height at 48 units per
						// cell, just behind Layer1. Example: SpaceY 3 gives 3 / 2.0 * 48 = 72.
						m_TileSelector.transform.position = new Vector3 (m_MainPartTile.m_Layer0.transform.position.x, m_MainPartTile.m_Layer0.transform.position.y + data.SpaceY / 2.0f * 48, m_MainPartTile.m_Layer1.transform.position.z + 0.0001f);
						}
						else { // if layer0 is null.
							m_TileSelector.transform.position = new Vector3 (m_MainPartTile.m_Layer1.transform.position.x, m_MainPartTile.m_Layer1.transform.position.y + data.SpaceY / 2.0f * 48, m_MainPartTile.m_Layer1.transform.position.z + 0.0001f);
						}
					}
					
					
				}
			} else {
				(selectUnit as Trap).OnSelect ();
				
				if (Project2App.instance.mapManager.GameMode == default(ENUM_GameMode)) {
					m_TileSelector.SetActive (true);
					// Traps always use a selector of size 2, placed 48 units above the trap.
					m_TileSelector.GetComponent<TileSelector> ().SetSelector (2);
					m_TileSelector.transform.position = new Vector3 (m_MainPartTile.m_Layer2.transform.position.x, m_MainPartTile.m_Layer2.transform.position.y + 48, m_MainPartTile.m_Layer2.transform.position.z + 0.0001f);	
				}				
			}
			
			m_MainPartTile.m_IsOnSelect = true;	
			// The offset from this cell to the main part is stored here so a drag started from
			// this cell keeps the unit aligned under the cursor.
			Project2App.instance.mapManager.m_SelectingToMainPartOffset = m_MainPartTile.GetIndex() - m_Index;			
		}
	}

	/// <summary>
	/// Clears the current selection held by the map manager. In the default game mode the shared
	/// selector is also hidden.
	/// </summary>
	public void DeSelect()
	{
		if (Project2App.instance.mapManager.GameMode == default(ENUM_GameMode)) {
			m_TileSelector.SetActive(false);
		}


		Unit unit;		
		// Map-expand cells deselect whatever unit is selected without checking its type.
		if ( m_Type == ENUM_UnitType.ENUM_UnitType_MapExpand )
		{
			unit = Project2App.instance.mapManager.GetOnSelectUnit();
			if (unit != null)
	            unit.DeSelect();
		}
		else
		{
			unit = Project2App.instance.mapManager.GetOnSelectUnit() as Building;
			if (unit != null)
			{
				// When Building.DeSelect returns false, the building is selected again through its
				// LocatedTile and the method returns early. The building therefore stays selected,
				// with HoldDeployMode turned off.
				if(!(unit as Building).DeSelect())
				{
					Project2App.instance.mapManager.HoldDeployMode = false;
					Project2App.instance.mapManager.SetOnSelectUnit(null);
					(unit as Building).LocatedTile.OnSelect();
					return;
				}				
			}
			else
			{
				unit = Project2App.instance.mapManager.GetOnSelectUnit() as Trap;
				if (unit != null)
	            	(unit as Trap).DeSelect();
			}
		}
		
		// Reached by every path except the early return above.
		Project2App.instance.mapManager.SetOnSelectUnit(null);
	}

	/// <summary>
	/// Hands the unit on the main part to the map manager as the moving object. Its data is then
	/// removed from the cells while its object is kept for dragging. Returns false only when the
	/// template has CantEdit set to 1.
	/// </summary>
	public bool BeginMove()
	{ 

		if (m_MainPartTile.GetTrapGUID () != -1) {
			Project2App.instance.mapManager.BeginMoveTrap (m_MainPartTile.m_Index, m_MainPartTile.m_TrapGUID, m_MainPartTile.m_TrapTempleteID, false);
			// Passing false keeps the trap object alive so it can follow the cursor.
			m_MainPartTile.ClearTrap(false);
		}
		else { // begin to move building
			// The CantEdit lookup indexes the player's own buildingData with this tile's unit
			// GUID.
			if (GameDataDB.UnitDB.GetData(Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID].tmpID).CantEdit == 1) {
				return false;
			}
			Project2App.instance.mapManager.BeginMoveBuilding(m_MainPartTile.m_Index,m_MainPartTile.m_UnitGUID, m_MainPartTile.m_TempleteID, false);
            // Passing false detaches Layer1 without destroying it.
            m_MainPartTile.Clear(false);
		}
		return true;
	}

	/// <summary>
	/// Removes a unit from its footprint. The main part is the corner with the highest index, so
	/// the cleared cells are main index - i - k * MapSizeY() for i and k from 0 to size - 1. Only
	/// the type is reset on the other cells; the IDs are reset on the main part alone. Always
	/// returns true.
	/// </summary>
	public bool Clear(bool isDestroyLayer1)
	{

		S_Unit_Tmp data = GameDataDB.UnitDB.GetData(m_TempleteID);
		ENUM_UnitType type = m_MainPartTile.GetTileType();
		
		m_MainPartTile.SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
	
		// Example for "2x2" with the main part at index 200 and MapSizeY() of 50: the cells 199,
		// 150 and 149 also become landform. Sizes not listed leave the other cells as they are.
		switch (data.SpaceX.ToString() + "x" + data.SpaceY.ToString()) {
			case "2x2":
				// change surround 3 tiles unit to landform type
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY()).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				break;

			case "3x3":
				// change surround 8 tiles unit to landform type
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY()).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				break;

			case "4x4":
				// change surround 15 tiles unit to landform type
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY()).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				break;
			case "6x6":
				// change surround 35 tiles unit to landform type
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 4).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 5).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY()).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 4).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 5).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 4).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 5).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 4).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 5).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 4).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 4 - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 4 - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 4 - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 4 - 4).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 4 - 5).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 5).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 5 - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 5 - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 5 - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 5 - 4).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 5 - 5).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
				break;
		case "1x1":
			// no correlation tiles
			break;
			
		}

        // With false the object is only detached. PlaceUnit later takes the moving object from the
        // map manager's m_MovingBuilding.
        if (isDestroyLayer1)
	        Destroy(m_MainPartTile.m_Layer1);
        m_MainPartTile.m_Layer1 = null;
		if ( m_MainPartTile.m_Layer0 != null) Destroy( m_MainPartTile.m_Layer0 );

        // The main cell is already landform at this point, so neighbouring roads drop it from
        // their masks. Building road connections are then rechecked and this tile's deploy marker
        // is destroyed.
        if (type == ENUM_UnitType.ENUM_UnitType_Road)
        {
			// 修改街道的圖示（畫面）
	        m_MainPartTile.SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
	        Tile rightUploadTile;
	        rightUploadTile = Project2App.instance.mapManager.GetTile(m_MainPartTile.m_x - 2, m_MainPartTile.m_y);
	        if (rightUploadTile!= null && rightUploadTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
	        {
	            rightUploadTile.UpdateRoadConnect();
	        }
	        rightUploadTile = Project2App.instance.mapManager.GetTile(m_MainPartTile.m_x, m_MainPartTile.m_y + 2);
	        if (rightUploadTile!= null && rightUploadTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
	        {
	            rightUploadTile.UpdateRoadConnect();
	        }

	        rightUploadTile = Project2App.instance.mapManager.GetTile(m_MainPartTile.m_x + 2, m_MainPartTile.m_y);
	        if (rightUploadTile!= null && rightUploadTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
	        {
	            rightUploadTile.UpdateRoadConnect();
	        }

	        rightUploadTile = Project2App.instance.mapManager.GetTile(m_MainPartTile.m_x, m_MainPartTile.m_y - 2);
	        if (rightUploadTile!= null && rightUploadTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
	        {
	            rightUploadTile.UpdateRoadConnect();
	        }

			Project2App.instance.mapManager.CheckBuildingRoadConnect();
			
			Destroy(m_DeployMarker);
        }

		m_MainPartTile.m_UnitGUID = -1;
		m_MainPartTile.m_TempleteID = -1;

		m_MainPartTile.m_TrapGUID = -1;
		m_MainPartTile.m_TrapTempleteID = -1;

		m_MainPartTile.m_IsOnSelect = false;

		return true;
	}

	/// <summary>
	/// Creates the marker once; later calls only change its sprite. The object keeps the name given
	/// on first creation, and it sits 0.2 in front of the tile.
	/// </summary>
	public void ShowDebugMarker(string spriteName)
	{
		if ( m_Layer9 == null )
		{
	        GameObject tilePrefab = Singleton<PrefabManager>.instance.Load("Prefabs/Tiles/DebugMarkerTile");
			m_Layer9 = Instantiate(tilePrefab);
			m_Layer9.transform.parent = transform;
			m_Layer9.name = spriteName;
		}
		tk2dSprite markerSprite = m_Layer9.GetComponent<tk2dSprite>();
		
		markerSprite.transform.localPosition = new Vector3(0, 0, -0.2f);
		markerSprite.SetSprite(spriteName);	
		
	}
	public void ClearDebugMarker()
	{
		Destroy(m_Layer9);
		m_Layer9 = null;
	}

	/// <summary>
	/// Uses the debug marker prefab. The sprite name equals the object name, so the valid and
	/// invalid states must exist as sprites with exactly those names.
	/// </summary>
	public void ShowRoadLocatingMarker(bool isValid)
	{
		if ( m_Layer7 == null )
		{
	        GameObject tilePrefab = Singleton<PrefabManager>.instance.Load("Prefabs/Tiles/DebugMarkerTile");
			m_Layer7 = Instantiate(tilePrefab);
			m_Layer7.transform.parent = transform;
		}
		tk2dSprite markerSprite = m_Layer7.GetComponent<tk2dSprite>();
		
		markerSprite.transform.localPosition = new Vector3(0, 0, -0.2f);
		if (isValid) 
		{
			m_Layer7.name = "RoadLocatingMarkValid";
		}
		else
		{
			m_Layer7.name = "RoadLocatingMarkInvalid";
			
		}
		markerSprite.SetSprite(m_Layer7.name);	
	}

	public void ClearRoadLocatingMarker()
	{
		Destroy(m_Layer7);
		m_Layer7 = null;
	}

	/// <summary>
	/// Removes the preview created by PlaceFakeRoad.
	/// </summary>
	public void ClearFakeRoad()
	{
		Destroy(m_Layer8);
		m_Layer8 = null;
	}

	// getter and setter
	public uint GetIndex()
	{
		return m_Index;
	}
	public ENUM_UnitType GetTileType()
	{
		return m_Type;
	}
	public void SetTileType(ENUM_UnitType type)
	{
		m_Type = type;
	}
	public GameObject GetLayer0()
	{
		return m_Layer0;
	}
	public GameObject GetLayer1()
	{
		return m_Layer1;
	}
	public GameObject GetLayer2()
	{
		return m_Layer2;
	}
	/// <summary>
	/// False on empty cells, where m_MainPart is null.
	/// </summary>
	public bool IsMainPart()
	{
		if(m_MainPart == gameObject)
			return true;
		return false;
	}
	public GameObject GetMainPart()
	{
		return m_MainPart;
	}
	public Tile GetMainPartTile()
	{
		return m_MainPartTile;
	}
	public int GetUnitGUID()
	{
		return m_UnitGUID;
	}
	/// <summary>
	/// Same effect as SetUnitID; both overwrite only this cell's GUID.
	/// </summary>
	public void SetUnitGUID(int guid)
	{
		m_UnitGUID = guid;
	}
	public int GetUnitTempleteID()
	{
		return m_TempleteID;
	}
	public uint GetX()
	{
		return m_x;
	}
	public uint GetY()
	{
		return m_y;
	}
	public float GetPosX()
	{
		return transform.position.x;		
	}
	public float GetPosY()
	{
		return transform.position.y;		
	}
	public GameObject GetLayer9()
	{
		return m_Layer9;
	}
	public GameObject GetDeployMarker()
	{
		return m_DeployMarker;
	}
	public void SetUnitID(int unitGUID)
	{
		m_UnitGUID = unitGUID;
	}

	public float GetOnTopZ()
	{
		return m_OnTopZ;
	}

	public void SetOnTopZ(float z)
	{
		m_OnTopZ = z;
	}

	public void SetMainPartTile(Tile tile)
	{
		m_MainPartTile = tile;
	}
	
	public void SetIsOnSelect(bool value)
	{
		m_IsOnSelect = value;
	}
	/// <summary>
	/// Invoke looks the method up by name, so renaming SetRoadOccupied breaks the delayed call
	/// silently.
	/// </summary>
	public void DelaySetRoadOccupied(float delay)
	{
		Invoke("SetRoadOccupied", delay);
	}
	/// <summary>
	/// Hides the road, plays a 3-second effect 0.1 in front of it and marks the cell occupied.
	/// After 0.7 seconds it shows the road again through ChageRoadOccupied. The cell must be a road
	/// main cell with Layer1 and its sprite set.
	/// </summary>
	public void SetRoadOccupied()
	{
		m_Layer1.SetActive(false);
		GameObject entryEffect = Instantiate(Project2App.instance.mapManager.m_RoadOccupiedEffect);
		entryEffect.transform.position = new Vector3(m_Layer1.transform.position.x, m_Layer1.transform.position.y, m_Layer1.transform.position.z - 0.1f);
		Destroy(entryEffect, 3);
		m_IsOccupied = true;
		Invoke("ChageRoadOccupied", 0.7f);
		Project2App.PlaySoundEffectOneShotByGUID(20210);
	}
	public void ChageRoadOccupied()
	{
		m_Layer1.SetActive(true);
		// Uses the current sprite's name in the manager's occupied collection, so that collection
		// needs a sprite with the same name for every road variant.
		m_Layer1Sprite.SetSprite(Project2App.instance.mapManager.m_RoadOccupied.Collection, m_Layer1Sprite.GetCurrentSpriteDef().name);
	}
	public bool IsRoadOccupied()
	{
		return m_IsOccupied;
	}
	/// <summary>
	/// True after user guide 3 has been played; before that, only the fixed tutorial indexes pass.
	/// </summary>
	private bool RoadTutorialCheck() 
	{
		if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(3))
		{
			return true;
		}
		else 
		{
			if (IsRoadTutorialTile(m_Index)) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Static so callers can test an index without a tile instance. Four runs of four consecutive
	/// indexes pass.
	/// </summary>
	public static bool IsRoadTutorialTile(uint  index) 
	{
		//923,924,925,926
		//929,930,931,932
		//987,988,989,990
		//993,994,995,996
		if (index == 923 || index == 924 || index == 925 || index == 926 
		    ||index == 929 || index == 930 || index == 931 || index == 932
		    || index == 987 || index == 988 || index == 989 || index == 990
		    || index == 993 || index == 994 || index == 995 || index == 996)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Places a road whose variant is already known. It uses the template as given, with no
	/// neighbour mask, marks it not editable and creates no deploy marker. Only the main cell
	/// builds the sprite.
	/// </summary>
	public void PlaceArenaRoad(int unitGUID, int templeteID, GameObject main, GameObject roadPrefab)
	{
		m_Type       = ENUM_UnitType.ENUM_UnitType_Road;
		m_CantEdit   = 1;
		m_UnitGUID   = unitGUID;
		m_TempleteID = templeteID;
		m_MainPart   = main;
		m_MainPartTile   = m_MainPart.GetComponent<Tile>();
		if ( main == gameObject )
		{

			m_Layer1 = Instantiate(roadPrefab);
			m_Layer1Sprite = m_Layer1.GetComponent<tk2dSprite>();
			
			string spriteName = GameDataDB.UnitDB.GetData(templeteID).UnitResID ;
			m_Layer1Sprite.SetSprite(spriteName);
			
			m_Layer1.transform.parent = transform;
			m_Layer1.transform.localPosition = new Vector3(0, 0, 0);

   			m_OnTopZ = m_Layer1.transform.position.z - 0.1f;
		}
		
	}
		
	/// <summary>
	/// Records the trap on this tile. A trap being dragged is reattached; otherwise a new sprite
	/// object is built from the trap template and gets a Trap component.
	/// </summary>
	public void PlaceTrap(int trapGUID)
	{
		m_TrapGUID = trapGUID;
		// The template ID comes from the manager's trap data, which must contain trapGUID or the
		// lookup fails.
		m_TrapTempleteID = Project2App.instance.mapManager.GetTrapData()[m_TrapGUID].tmpID;
		if ( Project2App.instance.mapManager.IsBuildingMoving() && Project2App.instance.mapManager.IsMovingTrap)
		{
			m_Layer2 = Project2App.instance.mapManager.m_MovingBuilding;
			m_Layer2.GetComponent<Trap>().LocatedTile = this;
		}
		else
		{
			S_Trap_Tmp data = GameDataDB.TrapDB.GetData(Project2App.instance.mapManager.GetTrapData()[trapGUID].tmpID);


			StringBuilder objectName = new StringBuilder();
			m_Layer2 = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Tiles/TrapSprite");
			objectName.Append("Trap_");
			objectName.Append(data.Name_EN);
			objectName.Append(trapGUID.ToString());
			
			// Named "Trap_" + English name + GUID, with no separators.
			m_Layer2.name = objectName.ToString();
			
			tk2dSpriteAnimator m_Layer2Animator = m_Layer2.GetComponent<tk2dSpriteAnimator>();
			
			if ( m_Layer2Animator != null &&  data.UnitResID !=null)
			{
				// Set to the Idle animation and stopped right away, so the trap shows a still
				// frame.
				SpriteHelper.SetTrapSpriteAnimator(m_Layer2Animator, data.UnitResID, "Idle");
				m_Layer2Animator.Stop();

			}
			m_Layer2.AddComponent<Trap>();		
			m_Layer2.GetComponent<Trap>().Init( trapGUID, this);	
		}
		m_Layer2.transform.parent = transform;
		// Placed just in front of this tile's Layer1, so a trap can only go on a cell that already
		// has a Layer1, such as a road's main cell.
		m_Layer2.transform.position  = new Vector3(m_Layer1.transform.position.x,m_Layer1.transform.position.y,m_Layer1.transform.position.z -0.0001f);
	}
	
	/// <summary>
	/// Works on the main-part tile. BeginMove passes false so the object survives for dragging, and
	/// selection is cleared either way.
	/// </summary>
	public void ClearTrap(bool isDestroyLayer2)
	{
		if (isDestroyLayer2 && m_MainPartTile.m_Layer2 != null)
		{
			Destroy(m_MainPartTile.m_Layer2);
			m_MainPartTile.m_Layer2 = null;
		}
		m_MainPartTile.m_TrapGUID = -1;
		m_MainPartTile.m_TrapTempleteID = -1;

		m_MainPartTile.m_IsOnSelect = false;
	}

	/// <summary>
	/// Reads through m_MainPartTile, so any covered cell reports the main part's trap. It throws on
	/// cells where Init or ClearUnit left that reference null.
	/// </summary>
	public int GetTrapGUID()
	{
		return m_MainPartTile.m_TrapGUID;
	}

}
