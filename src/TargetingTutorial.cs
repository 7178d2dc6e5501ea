/*
 * Walks the player through the targeting tactic. Step two casts it on a fixed building and marks
 * guide 13 as played. When that building is destroyed, a later guide appears and time freezes
 * again.
 */
using UnityEngine;
using DG.Tweening;

public class TargetingTutorial : TutorialBase {

    int m_TacticalTargetGUID = 8;

    protected override void OnButtonStep2Click(tk2dUIItem clickedUIItem)
    {
        Unpause();
        GUIHUDFight.instance.m_TargetingTacticalButton.button.enabled = false;
        GUIHUDFight.instance.m_TargetingTacticalButton.highlightMask.SetActive(true);

        Project2App.instance.combatManager.StartCastTargetingTactical().CastTacticalForToturial(m_TacticalTargetGUID, null);
        Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(13);
        // The same GUID picks the tactic target and the building whose destruction continues the
        // tutorial.
        Project2App.instance.mapManager.FindBuilding(m_TacticalTargetGUID).OnBeDestroyCallBack = OnTacticalTargetDestroy;
    }

    private void OnTacticalTargetDestroy()
    {
        DelayTimeShowUserGuide(212, 1.3f, true);
    }

}
