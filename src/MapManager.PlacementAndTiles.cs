/*
 * Decides whether a unit fits at a map position, writes placed units into the tile grid, and looks
 * up tiles on that grid. Tiles sit in one flat array at index x + y * m_MapSizeY. A unit is
 * anchored at the corner with its largest x and y, and covers SpaceX by SpaceY cells toward lower
 * coordinates; CanPlacement, PlaceUnit and WithinUnitBounds all use that footprint. The new-unit
 * and moving-building GUID and template fields are read by CanPlacement(index, showMarker) and
 * WithinUnitBounds, and PlaceUnit resets them to -1 and 0. Those checks are therefore meaningful
 * only between starting a move or placement and calling PlaceUnit.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using MsgPack;
using Robot;

public partial class MapManager : MonoBehaviour
{
    // 是否可以曾加部件到此座標
    public bool CanPlacement(uint index, bool showMarker)
    {
        // Returns true when the unit being placed or moved fits with its anchor on this tile. The
        // unit must sit inside the expanded map region and every tile of its footprint must be
        // landform. With showMarker set it also recolours the locating mark, and while a new unit
        // is pending it enables or disables the editor OK button.
        bool ret = false;

        // An index past the array returns false before any marker or button is touched, so the UI
        // keeps its previous state for that call.
        if (index >= m_Tiles.Length)
        {
            return false;
        }

        Tile tile = m_Tiles[index];
        // Unity's implicit bool on the tile is false for a null or destroyed object, and that case
        // skips every check and UI update and returns false.
        if (tile)
        {
            int templeteID = 0;
            // A GUID of -1 means no new unit is pending, so the template comes from the building
            // currently being moved.
            if (m_NewUnitGUID != -1)
            {
                // 當放置新建物時
                templeteID = m_NewUnitTempleteID;
            }
            else
            {
                // 當放置移動中的建物時
                templeteID = m_MovingBuildingTempleteID;
            }

            int originX = 0;
            int originY = 0;
            int endX = 0;
            int endY = 0;

            // The four values are filled by reference and bound the expanded area in tile
            // coordinates; the check below reads originX/originY and endX/endY as inclusive
            // limits.
            GetMapExpandedRegion(ref originX, ref originY, ref endX, ref endY);

            S_Unit_Tmp info = GameDataDB.UnitDB.GetData(templeteID);
            // The anchor is the far corner, so the leftmost covered column is X - SpaceX + 1, and
            // requiring it to be at least originX gives X - SpaceX >= originX - 1. Example:
            // originX 5 and SpaceX 2 accept X from 6 to endX, covering columns 5..6 at the lowest.
            // This check also keeps the negative tile offsets below on the map.
            if (tile.GetX()-info.SpaceX >= originX-1 && tile.GetX() <= endX &&
                tile.GetY()-info.SpaceY >= originY-1 && tile.GetY() <= endY)
            {
                // Footprints are matched by a "WxH" string, so only the square sizes listed here
                // are handled; any other size, such as 2x3 or 5x5, falls to default and is
                // rejected.
                switch (info.SpaceX.ToString() + "x" + info.SpaceY.ToString())
                {
                    case "1x1":
                        {
                            if (tile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Landform)
                            {
                                ret = true;
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                        break;

                    case "2x2":
                        {
                            // Subtracting 1 from the index moves one column lower, and subtracting
                            // MapSizeY() moves one row lower, in the same x + y * stride form
                            // GetTile(x, y) uses. A 2x2 anchored at (10,7) therefore tests (10,7),
                            // (9,7), (10,6) and (9,6).
                            if (tile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY()).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform)
                            {
                                ret = false;
                            }
                            else
                            {
                                ret = true;
                            }
                        }
                        break;

                    case "3x3":
                        {
                            // The tests run row by row from the anchor: three columns at row
                            // offset 0, then at one row back, then at two rows back, for all nine
                            // cells. The || chain stops at the first tile that is not landform.
                            if (tile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY()).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY() * 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform)
                            {
                                ret = false;
                            }
                            else
                            {
                                ret = true;
                            }
                        }
                        break;

                    case "4x4":
                        {
                            // The same pattern over four rows of four covers all sixteen cells;
                            // adding a new size means adding a case with every offset pair up to
                            // size - 1.
                            if (tile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY()).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY() * 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY() * 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform)
                            {
                                ret = false;
                            }
                            else
                            {
                                ret = true;
                            }
                        }
                        break;

                    case "6x6":
                        {
                            // Thirty-six tests cover six rows of six columns; all must be landform
                            // for the 6x6 unit to fit.
                            if (tile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY()).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY() * 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY() * 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY() * 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 4 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 4 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 4 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 4 - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 4 - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY() * 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 5 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 5 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 5 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 5 - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 5 - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform)
                            {
                                ret = false;
                            }
                            else
                            {
                                ret = true;
                            }
                        }
                        break;

                    // Sizes without a case are never placeable here, even when the ground under
                    // them is free.
                    default:
                        {
                            ret = false;
                        }
                        break;
                }
            }

            // The marker is updated even when the region check failed, so a position outside the
            // expanded area shows red. The colours are red for blocked and green for allowed.
            if (showMarker)
            {
                m_LocatingMark.GetComponent<tk2dSprite>().SetSprite(m_MarkSpriteName);

                if (ret == false)
                {
                    m_LocatingMark.GetComponent<tk2dSprite>().color = new Color32(255, 0, 0, 255);
                }
                else
                {
                    m_LocatingMark.GetComponent<tk2dSprite>().color = new Color32(145, 255, 0, 255);
                }
            }

            // The OK button follows the result only while placing a new unit. Its DisableGraphic
            // child is shown exactly when the button is disabled.
            if (m_NewUnitGUID != -1)
            {
                if (ret == true)
                {
                    m_btnUnitEditorOK.enabled = true;
                    m_btnUnitEditorOK.transform.Find("DisableGraphic").gameObject.SetActive(false);
                }
                else
                {
                    m_btnUnitEditorOK.enabled = false;
                    m_btnUnitEditorOK.transform.Find("DisableGraphic").gameObject.SetActive(true);
                }
            }
        }

        // False is the default for a missing tile, an out-of-region anchor or an unsupported size.
        return ret;
    }

    // 是否可以曾加到此座標
    public bool CanPlacement(uint x, uint y, int templeteID)
    {
        // Same footprint rules as the index overload, but for an explicit template. It has no
        // marker, button or pending-unit side effects, so it can test any template at any
        // coordinate.
        bool ret = false;

        // The coordinates are converted through TileIndex and used directly; unlike the other
        // overload, there is no length check before indexing.
        Tile tile = m_Tiles[TileIndex(x, y)];
        if (tile)
        {
            int originX = 0;
            int originY = 0;
            int endX = 0;
            int endY = 0;

            GetMapExpandedRegion(ref originX, ref originY, ref endX, ref endY);

            S_Unit_Tmp info = GameDataDB.UnitDB.GetData(templeteID);
            if (tile.GetX() - info.SpaceX >= originX - 1 && tile.GetX() <= endX &&
                tile.GetY() - info.SpaceY >= originY - 1 && tile.GetY() <= endY)
            {
                // This size table duplicates the one in the index overload, so any new footprint
                // size has to be added to both for them to agree.
                switch (info.SpaceX.ToString() + "x" + info.SpaceY.ToString())
                {
                    case "1x1":
                        {
                            if (tile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Landform)
                            {
                                ret = true;
                            }
                            else
                            {
                                ret = false;
                            }
                        }
                        break;

                    case "2x2":
                        {
                            if (tile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY()).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform)
                            {
                                ret = false;
                            }
                            else
                            {
                                ret = true;
                            }
                        }
                        break;

                    case "3x3":
                        {
                            if (tile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY()).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY() * 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform)
                            {
                                ret = false;
                            }
                            else
                            {
                                ret = true;
                            }
                        }
                        break;

                    case "4x4":
                        {
                            if (tile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY()).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY() * 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY() * 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform)
                            {
                                ret = false;
                            }
                            else
                            {
                                ret = true;
                            }
                        }
                        break;

                    case "6x6":
                        {
                            if (tile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY()).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY() * 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 2 - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY() * 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 3 - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY() * 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 4 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 4 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 4 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 4 - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 4 - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tile.GetIndex() - MapSizeY() * 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 5 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 5 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 5 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 5 - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tile.GetIndex() - MapSizeY() * 5 - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform)
                            {
                                ret = false;
                            }
                            else
                            {
                                ret = true;
                            }
                        }
                        break;

                    default:
                        {
                            ret = false;
                        }
                        break;
                }
            }
        }

        return ret;
    }

    // 在指定地格放置單位
    // unitGUID	UnitDB的流水號，若為負值表示暫時尚未加入UnitDB
    // templeteID 模板ID
    public void PlaceUnit(int unitGUID, int templeteID, uint x, uint y)
    {
        // Places a unit with the anchor at (x, y) and updates road or building records. It marks
        // every footprint tile, then ends the current placement or move by clearing preview
        // objects, helpers and pending-unit fields, and finally runs bunker wall linking or the
        // road-edit confirmation check.
        S_Unit_Tmp unitTemplate = GameDataDB.UnitDB.GetData(templeteID);
        if (unitTemplate == null)
        {
            // An unknown template stops here, before any record or tile is changed and before the
            // pending state is cleared.
            Debug.LogError("unitTemplete == null!!");
            return;
        }

        // Stays -1 unless the building or deco branch records the old anchor index; it is passed
        // to OnBunkerMove later.
        int prevUnitTile = -1;

        // 若為道路，需要額外記錄座標
        if (unitTemplate.Type == ENUM_UnitType.ENUM_UnitType_Road)
        {
            // Roads are upserted by GUID. The stored record is updated through the indexer, which
            // compiles only because S_RoadData is a reference type, so the stored object itself
            // changes.
            if (m_RoadData.ContainsKey(unitGUID))
            {
                m_RoadData[unitGUID].x = (int)x;
                m_RoadData[unitGUID].y = (int)y;
            }
            else
            {
                S_RoadData newRoadData = new S_RoadData();

                newRoadData.guid = unitGUID;
                newRoadData.tmpID = templeteID;
                newRoadData.x = (int)x;
                newRoadData.y = (int)y;

                m_RoadData.Add(newRoadData.guid, newRoadData);
            }
        }
        else if (C_RoleDataEx.IsBuildingUnit(unitTemplate.Type) || unitTemplate.Type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            // The old anchor must be read before x and y are overwritten. m_BuildingData must
            // already hold an entry for this GUID, because the indexer is used without a check.
            prevUnitTile = (int)TileIndex((uint)m_BuildingData[unitGUID].x, (uint)m_BuildingData[unitGUID].y);
            m_BuildingData[unitGUID].x = (int)x;
            m_BuildingData[unitGUID].y = (int)y;

            if (C_RoleDataEx.IsBizBuildingUnit(unitTemplate.Type))
            {
                // Location levels are set on the player's role data in manage mode and on the
                // host's data in visit mode; other modes skip this step.
                switch (Project2App.instance.mapManager.GameMode)
                {
                    case ENUM_GameMode.ENUM_GameMode_Manage:
                        Project2App.instance.roleSystem.GetRoleData().SetupBizLocationLv(m_BuildingData[unitGUID]);
                        break;

                    case ENUM_GameMode.ENUM_GameMode_Visit:
                        Project2App.instance.m_VisitSystem.HostRoleData.SetupBizLocationLv(m_BuildingData[unitGUID]);
                        break;
                }
            }
        }

        // 在指定座標放置單位
        for (uint i = 0; i < unitTemplate.SpaceX; i++)
        {
            for (uint j = 0; j < unitTemplate.SpaceY; j++)
            {
                // Every covered cell gets the same GUID, template and type, plus the anchor tile's
                // GameObject, so all cells of one unit share one object. Example: a 2x2 at (10,7)
                // writes (10,7), (10,6), (9,7) and (9,6).
                GetTile(x-i, y-j).PlaceUnit(unitGUID, templeteID, GetTileObject(x, y), unitTemplate.Type);
            }
        }

        // A new unit's preview object is destroyed. Unity defers Destroy to the end of the frame,
        // so the null check below still sees the object in this call.
        if (m_NewUnitGUID != -1)
        {
            Destroy(m_MovingBuilding);
        }

        if (m_MovingBuilding != null)
        {
            // The selector is moved to the main part tile's first layer, so it follows the unit
            // after a move or a new placement.
            Tile t = GetTile(x, y);
            if (t != null)
            {
                Tile mt = t.GetMainPartTile();
                if (mt != null)
                {
                    GameObject selector = mt.GetLayer1();
                    if (selector != null)
                    {
                        // It is raised by half the footprint height at 48 units per tile: SpaceY 3
                        // gives 1.5 * 48 = 72. The float cast keeps the half, which integer
                        // division would drop to 48. The small z step separates it from the tile
                        // sprite.
                        m_TileSelector.transform.position = new Vector3(selector.transform.position.x,
                            selector.transform.position.y + ((float)unitTemplate.SpaceY / 2) * 48,
                            selector.transform.position.z + 0.0001f);
                    }
                }
            }
        }

        // Clearing the reference ends the preview even when it was not destroyed above, as for a
        // moved building.
        m_MovingBuilding = null;

        // 隱藏定位
        if (m_LocatingMark)
        {
            m_LocatingMark.SetActive(false);
            if (m_Teleport != null)
            {
                m_Teleport.HideLocationLV();
            }
        }

        // 地格線
        if (m_MapGrid != null)
        {
            m_MapGrid.SetActive(false);
        }

        // Resetting both GUIDs to -1 marks that nothing is pending. After this,
        // CanPlacement(index, showMarker) and WithinUnitBounds fall back to template 0 until a new
        // move or placement sets the fields again.
        m_NewUnitGUID = -1;
        m_NewUnitTempleteID = 0;

        m_MovingBuildingGUID = -1;
        m_MovingBuildingTempleteID = 0;

        // 只在移動或新增結束才會開啟移動鏡頭
        SetMoveLock(true);

        (Project2App.instance.GetGameStateByName("MainState") as MainState).SetIsCameraMovingFlag(false);

        // Outside road edit mode, only bunkers in manage or visit mode get wall linking, using the
        // old anchor tile recorded above.
        if (!m_RoadEditMode)
        {
            // 尋找是否有碉堡需要城牆連接, 需要的話把他連上去
            if (unitTemplate.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
            {
                if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage || m_GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
                {
                    OnBunkerMove(unitGUID, prevUnitTile);
                }
            }
        }
        else
        {
            // In road edit mode the placed tile is deselected, and the confirm button is shown
            // only when CheckCastleTeleportConnect reports a connection after this placement.
            m_IsRoadEditModeDetermine = false;

            GetTile(x, y).DeSelect();

            if (CheckCastleTeleportConnect(false, -1, -1) == true)
            {
                GUIHUD.instance.SwitchRCConfirmButton(true);
            }
            else
            {
                GUIHUD.instance.SwitchRCConfirmButton(false);
            }
        }       
    }

    public int GenerateRoadGUID()
    {
        // Returns the smallest non-negative integer not yet used as a temporary road GUID, by
        // sorting the existing GUIDs and counting up until a gap appears.
        List<int> temp = new List<int>(m_TempRoads.Count);

        for (int cur = 0; cur < m_TempRoads.Count; cur++)
        {
            temp.Add(m_TempRoads[cur].guid);
        }

        temp.Sort();

        int ret = 0;
        // Trace for GUIDs {3, 0, 1}: sorting gives 0, 1, 3; ret goes from 0 to 1 to 2, then 2 < 3
        // breaks, so 2 is returned. An empty list returns 0, and {0, 1, 2} returns 3.
        for (int i = 0; i < temp.Count; i++)
        {
            if (ret < temp[i])
            {
                break;
            }

            ret++;
        }

        return ret;
    }

    // 在指定座標顯示除錯用的標記
    public void ShowDebugMarker(uint x, uint y, string spriteName)
    {
        // Uses the same x + y * m_MapSizeY layout as GetTile(x, y), but indexes the array directly
        // without a range check.
        uint index = x + m_MapSizeY * y;

        // 顯示指定的除錯圖示
        m_Tiles[index].ShowDebugMarker(spriteName);
    }

    // 清除除錯用標記
    public void ClearDebugMarker(uint x, uint y)
    {
        // Same index layout as ShowDebugMarker, so a marker is cleared from the tile it was shown
        // on.
        uint index = x + m_MapSizeY * y;

        m_Tiles[index].ClearDebugMarker();
    }

    public bool IsCursorInsideHUD()
    {
        // A ray is cast from the main camera through the mouse position and tested only against
        // the unit editor panel's BoxCollider. Other HUD elements do not count.
        Ray CameraRay = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
        RaycastHit Hit;
        // An inactive or missing panel always returns false, so map input is not blocked while the
        // editor is hidden.
        if (m_UnitEditorPanel != null && m_UnitEditorPanel.activeInHierarchy)
        {
            if (m_UnitEditorPanel.gameObject.GetComponent<BoxCollider>().Raycast(CameraRay, out Hit, float.PositiveInfinity))
            {
                return true;
            }
        }

        return false;
    }

    public Tile GetTile(uint index)
    {
        // MapMaxIndex() is treated as the last valid index: only values above it return null, and
        // callers must handle that null.
        if (index > MapMaxIndex())
        {
            return null;
        }

        return m_Tiles[index];
    }


    public Tile GetTile(uint x, uint y)
    {
        // Both limits are inclusive maximum coordinates; past either one the result is null rather
        // than an exception.
        if (x > MapMaxX() ||
            y > MapMaxY())
        {
            return null;
        }

        // The coordinates are unsigned, so this test never returns null.
        if (x < 0 ||
                y < 0)
        {
            return null;
        }

        // Row-major lookup with m_MapSizeY as the row stride, the same layout the placement
        // offsets rely on.
        return m_Tiles[(int)(x + y * m_MapSizeY)];
    }

    public GameObject GetTileObject(uint x, uint y)
    {
        if (x > MapMaxX() ||
            y > MapMaxY())
        {
            return null;
        }

        // m_TilesObject is indexed in parallel with m_Tiles and uses the same bounds test, so a
        // tile and its GameObject share one index.
        return m_TilesObject[x + y * m_MapSizeY];
    }

    public GameObject GetClearTilePrefab()
    {
        return m_ClearTilePrefab;
    }

    // 傳回新增建築物的GUID
    public int GetNewUnitGUID()
    {
        return m_NewUnitGUID;
    }

    // 傳回移動鎖定狀態
    public bool GetMoveLock()
    {
        return m_MoveLock;
    }

    // 設定移動鎖定狀態
    public void SetMoveLock(bool moveLock)
    {
        m_MoveLock = moveLock;
    }

    public uint GetMovingTileIndex()
    {
        return m_MovingTileIndex;
    }

    // 目前所指定的座標，是否在正在移動的單位範圍中
    public bool WithinUnitBounds(uint index)
    {
        // Tests whether the cursor tile lies inside the footprint of the unit being moved. The
        // pivot m_MovingTileIndex is treated as the anchor corner with the largest coordinates.
        // Signed ints let the lower bounds go negative near the map edge without wrapping.
        int cursorTileX = (int)TileX(index);
        int cursorTileY = (int)TileY(index);

        int pivotTileX = (int)TileX(m_MovingTileIndex);
        int pivotTileY = (int)TileY(m_MovingTileIndex);

        int possiblePivotXMin = pivotTileX;
        int possiblePivotYMin = pivotTileY;

        int templeteID = 0;
        if (m_NewUnitGUID != -1)
        {
            // 當放置新建物時
            templeteID = m_NewUnitTempleteID;
        }
        else
        {
            // 當放置移動中的建物時
            templeteID = m_MovingBuildingTempleteID;
        }

        int unitSpaceX = 0;
        int unitSpaceY = 0;

        // Traps use a fixed 2x2 footprint and do not read the template.
        if (m_IsMovingTrap == false)
        {
            S_Unit_Tmp data = GameDataDB.UnitDB.GetData(templeteID);
            unitSpaceX = data.SpaceX;
            unitSpaceY = data.SpaceY;
        }
        else
        {
            unitSpaceX = 2;
            unitSpaceY = 2;
        }

        // The footprint runs from pivot - size + 1 to the pivot. Example: pivot (10,7) and a 3x3
        // unit accept x 8..10 and y 5..7.
        possiblePivotXMin = pivotTileX - unitSpaceX + 1;
        possiblePivotYMin = pivotTileY - unitSpaceY + 1;

        if (cursorTileX >= possiblePivotXMin && cursorTileX <= pivotTileX &&
            cursorTileY >= possiblePivotYMin && cursorTileY <= pivotTileY)
        {
            return true;
        }

        return false;
    }

    private bool IsInsideMM(uint x, uint min, uint max)
    {
        // A single unsigned compare tests min <= x < max: when x < min the subtraction wraps to a
        // huge value. With min 5 and max 10, x = 4 gives 4294967295 (false), x = 9 gives 4 < 5
        // (true) and x = 10 gives 5 < 5 (false). Requires max >= min.
        return (x - min) < (max - min);
    }

    // 以BuildingGUI為參數在地塊列表中找到對應的地塊
    public Tile FindTile(int buildingGUID)
    {
        // A linear scan of the building records returns the anchor tile of the matching building,
        // or null when none matches. Entries with x or y of -1 are skipped because they have no
        // position on the map.
        foreach (KeyValuePair<int, S_BuildingData> kv in m_BuildingData)
        {
            if (kv.Value.x != -1 && kv.Value.y != -1)
            {
                // The match is made on the record's guid field, not the dictionary key, so it
                // depends on the two staying equal.
                if (kv.Value.guid == buildingGUID)
                {
                    return GetTile((uint)kv.Value.x, (uint)kv.Value.y);
                }
            }
        }

        return null;
    }
}
