/*
 * Plays the map-expansion animation, shifts all saved buildings and roads up by two rows, and then
 * switches to the visit scene. It also hides the expansion graphics for levels already reached and
 * reports the tile region the current level allows. ShowMapExpand schedules SceneFadeOut and
 * DoMapExpand with Invoke. UpdateMapExpand sets m_MapExpandLv, and GetMapExpandedRegion reads it.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public partial class MapManager : MonoBehaviour {

    public void ShowMapExpand() {
        
        GUIHUD.instance.gameObject.SetActive(false);
        Mit2DCamera.ZoomTo(0.5f, 0.5f);
        Mit2DCamera.MoveTo(-48, 768, 0.5f);
        // The decoration group used is mapExpandLv - 2. For example, level 3 gives mapExpandIdx 2
        // and uses m_MapExpandDeco[1].
        int mapExpandIdx = Project2App.instance.roleSystem.GetRoleData().baseRoleData.mapExpandLv - 1;
        int length = m_MapExpandDeco[mapExpandIdx - 1].element.GetLength(0);
        for (int i = 0; i < length; i++) {
            tk2dSprite tmpSprite = m_MapExpandDeco[mapExpandIdx - 1].element[i].GetComponent<tk2dSprite>();            
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(m_MapExpandDeco[mapExpandIdx - 1].element[i].transform.DOShakePosition(0.6f, new Vector3(20, 5, 0), 10, 90, false, true));
            mySequence.Append(m_MapExpandDeco[mapExpandIdx - 1].element[i].transform.DOLocalMoveY(100, 0.5f).SetRelative());
            mySequence.Join(DOTween.To(()=> tmpSprite.color, x=> tmpSprite.color = x, new Color(1,1,1,0), 0.5f)).SetEase(Ease.InCubic);
            // Staggers the elements by 0.15 s each. Each one shakes for 0.6 s, then rises 100
            // units while fading to alpha 0 over 0.5 s.
            mySequence.PrependInterval(i * 0.15f);

            mySequence.Play();
        }
        // Both timers wait for the last element to start. With 4 elements, the fade begins at 1.6
        // s and the expansion at 3.6 s.
        Invoke("SceneFadeOut", (length * 0.15f) + 1f);
        Invoke("DoMapExpand", (length * 0.15f) + 3.0f);
    }

    public void DoMapExpand() {
        Dictionary<int, S_BuildingData>.Enumerator biEnum = Project2App.instance.roleSystem.GetRoleData().buildingData.GetEnumerator();
        while (biEnum.MoveNext()) {
            // The two-row shift matches the two-tiles-per-level step that GetMapExpandedRegion
            // uses.
            biEnum.Current.Value.y += 2;
        }

        Dictionary<int, S_RoadData>.Enumerator roadEnum = Project2App.instance.roleSystem.GetRoleData().roadData.GetEnumerator();
        while (roadEnum.MoveNext()) {
            roadEnum.Current.Value.y += 2;
        }

        m_UnitManager.UpdateBunkerDeployIndexForMapExpand();
        Project2App.instance.MapExpandTransferFlag = true;
        Project2App.instance.TransferToVisitScene();
    }

    public void UpdateMapExpand()
    {
        // In any other game mode, m_MapExpandLv keeps its previous value.
        switch (m_GameMode)
        {
            case ENUM_GameMode.ENUM_GameMode_Manage:
                m_MapExpandLv = Project2App.instance.roleSystem.GetRoleData().baseRoleData.mapExpandLv;
                break;
            case ENUM_GameMode.ENUM_GameMode_Combat:
                m_MapExpandLv = Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.mapExpandLv;
                break;
            case ENUM_GameMode.ENUM_GameMode_Visit:
                m_MapExpandLv = Project2App.instance.m_VisitSystem.HostRoleData.baseRoleData.mapExpandLv;
                break;
        }
        // Example: at level 3, graphics 0 and 1 are hidden, along with the teleport decorations of
        // graphics 1 and 2. From level 6 up, the teleport decorations are left as they are.
        for (int i = 0; i < (m_MapExpandLv - 1); i++)
        {
            m_MapExpandGraphics[i].SetActive(false);
            if (m_MapExpandLv < 6)
            {
                m_MapExpandGraphics[i + 1].transform.Find(m_MapExpandTeleportDecoObject[i + 1]).gameObject.SetActive(false);
            }
        }
    }

    public void GetMapExpandedRegion(ref int startX, ref int startY, ref int endX, ref int endY) {
        // Level 1 gives x 21..42 and y 0..31. Level 3 gives x 17..46 and y 0..35.
        startX = 21 - (m_MapExpandLv - 1) * 2;
        startY = 0;
        endX = 42 + (m_MapExpandLv - 1) * 2;
        endY = 31 + (m_MapExpandLv - 1) * 2;
    }
}
