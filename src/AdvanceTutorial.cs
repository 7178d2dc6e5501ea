/*
 * Walks the player through the advance tactic: the second step casts it on a fixed map tile,
 * unpauses play and shows the next guide. When one chosen building is destroyed, a later guide
 * appears and the main camera is unlocked.
 */
using UnityEngine;
using DG.Tweening;

public class AdvanceTutorial : TutorialBase {
    int m_ShowGuidebuildDestoryGUID = 15;

    protected override void OnButtonStep2Click(tk2dUIItem clickedUIItem)
    {
        GUIHUDFight.instance.m_AdvanceTacticalButton.button.enabled = false;
        GUIHUDFight.instance.m_AdvanceTacticalButton.highlightMask.SetActive(true);
        Project2App.instance.combatManager.StartCastAdvanceTactical().CastTactical(Project2App.instance.mapManager.GetTile(1376));
        Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(36);
        // Time must run again before the delayed guide. WaitForSeconds counts scaled time, which
        // does not advance while Time.timeScale is 0.
        Unpause();
        DelayTimeShowUserGuide(214, 0.5f, true);
        Project2App.instance.mapManager.FindBuilding(m_ShowGuidebuildDestoryGUID).OnBeDestroyCallBack = OnBuildDestroy;
    }

    private void OnBuildDestroy()
    {
        DelayTimeShowUserGuide(216, 0.5f, true);
        Project2App.instance.mit2DSystem.UnLockMainCamera();
    }

    void OpenSendRowButton()
    {
        GUIHUDFight.instance.OpenSendRowButton();
    }
}
