/*
 * Runs the citizen dispatch tutorial. Each step presses the CitizenButton of the next slot in the
 * first barrack row, in order 0, 1 and 2.
 */
using UnityEngine;
using DG.Tweening;

public class DispatchCitizenTutorial : TutorialBase {

    GameObject m_BarrackRowObj;



    private void Start()
    {
        m_BarrackRowObj = GameObject.Find("tk2dCamera_HUD/HUD/Anchor (LowerLeft)/BarrackMenu/" + "BarrackRow0");
    }

    protected override void OnButtonStep1Click(tk2dUIItem clickedUIItem)
    {
        // 第一步驟，設置斥候派出
        DispatchCitizen(0);
    }

    protected override void OnButtonStep2Click(tk2dUIItem clickedUIItem)
    {
        // 第二步驟，設置遠程派出
        DispatchCitizen(1);
    }

    protected override void OnButtonStep3Click(tk2dUIItem clickedUIItem)
    {
        // 第三部驟，設置近戰派出
        Unpause();
        DispatchCitizen(2);
        // Unpause runs first, so the 2.5-second delay, counted in scaled time, can pass before the
        // guide freezes time again.
        DelayTimeShowUserGuide(210, 2.5f);
    }

    private void DispatchCitizen(int order)
    {
        string path = string.Format("Slot{0}/CitizenButton",order);
        // The button is found by path under BarrackRow0 and passed to the HUD's tutorial dispatch
        // as if it were clicked.
        tk2dUIItem btn = m_BarrackRowObj.transform.Find(path).GetComponent<tk2dUIItem>();
        GUIHUDFight.instance.DoDispatchCitizenTutorial(btn);
    }
}
