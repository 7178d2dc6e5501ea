/*
 * Queues tweened UI effects (move, scale, alpha, color, shake and a timed text step) on named
 * child objects and plays them through DOTween, either all at once or as a chain. Each Add method
 * finds the child under a base GUI object, fills a GUI_EffectElement through SetCommonParam, which
 * also attaches an M_GUIEffectFinish component to the target, and appends the element to the list.
 * RunSlideEffectAll first calls ResetToPlay to return targets to their start state, then RunEffect
 * activates each target and starts the matching tween. When a tween completes, its
 * M_GUIEffectFinish calls the element's callback and, if both run-next flags allow it, starts the
 * effect whose ID is one higher.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;



//GUI動畫的相關參數類別
public class GUI_EffectElement
{
    /// <summary>
    /// ID also sets the chain position, because OnEffectFinish starts the effect whose ID is this
    /// value plus one. Several elements may share one ID, and then RunSlideEffect and
    /// SetAnimationCurve act on all of them.
    /// </summary>
    public int              ID = -1;                        //效果的ID
    public GameObject       TargetObj;                      //效果的目標物件
    /// <summary>
    /// EffectTime and DelayTime already include the time rate that was in force when the element
    /// was added.
    /// </summary>
    public float			EffectTime;					    //效果持續時間(Move,Color,Scale,)
    public Ease				TweenMethod = Ease.Linear;	    //Move的TweenMethod
    public float            DelayTime;                      //延遲播放的時間
    public string           SoundEffect = "";               //播放效果時,播放的音效 

    //Move
    public ENUM_GUIEffectType emEffectType;                 //效果的類型
    public ENUM_MoveType    emMoveType;                     //移動的方向
    public Vector3          FromPos = Vector3.zero;              //移動的起始座標
    public Vector3          ToPos = Vector3.zero;                //移動的結束座標

    //Scale
    public Vector3          FromScale = Vector3.one;             //縮放的起始大小
    public Vector3          ToScale = Vector3.one;               //縮放的結束大小


    //Alpha
    public float            FromAlpha = 1;                  //Alpha的來源Alpha
    public float            ToAlpha = 1;                    //Alpha的目的Alpha

    //Color
    public Color            FromColor = Color.white;        //Color的來源顏色
    public Color            ToColor = Color.white;          //Color的目的顏色

    //Shake
    public Vector3          ShakeAmount = Vector3.one;      //震動的量


    //Text
    public string           ShowText = "";                  //效果播放完後要顯示的文字

    //播放完效果後的處理
    public GUIEffectCallBack  FinishCallBack;                 //效果播放完後所要呼叫的函式
    public bool             bLinkNext;                      //有機會會一次播多個效果(雖然不建議這樣做),是否要Link下一個效果
    public M_GUIEffectFinish pEffectFinishScript;               //效果播放完後所要呼叫的腳本指標
    /// <summary>
    /// Set by SetTweenParam from the RunNext argument of each run, and cleared by OnEffectFinish
    /// before it chains, so one completion moves the chain forward by one step.
    /// </summary>
    public bool             bRunNext;                       //是否還要播下一個效果
    //實作上所需的內部參數
    public AnimationCurve   pAnimationCurve;                //預設為NULL,有值=>使用使用者自訂之方法


}

//播放效果完後要呼叫的腳本
public class M_GUIEffectFinish : MonoBehaviour
{
    /// <summary>
    /// Lives on the target object, one per added element, and acts as the tween's completion
    /// handler; SlideEffect points back to the owning list so that completion can start the next
    /// effect.
    /// </summary>
    public GUISlideEffect          SlideEffect;
    public GUI_EffectElement          TargetEffectElement;
    public bool                   SciptCanRun;                //Script是否執行
    public float                  RunTimer;                   //已執行時間

    void Update()
    {
        if (SciptCanRun == false)
            return;

        // RunTimer counts scaled frame time from the moment SetTweenParam resets it and sets
        // SciptCanRun.
        RunTimer += Time.deltaTime;
    }

    public void OnEffectFinish()
    {
        // The callback receives the finished element's ID, so one handler can serve several
        // effects.
        if (TargetEffectElement.FinishCallBack != null)
            TargetEffectElement.FinishCallBack(TargetEffectElement.ID);

        // Both flags must be set: bLinkNext is the opt-in given in the Add call, and bRunNext says
        // this run was started in chained mode. Example: element ID 3 finishing with both flags
        // set starts every element with ID 4 and passes RunNext true, so the chain continues.
        if (TargetEffectElement.bRunNext && TargetEffectElement.bLinkNext)
        {
            TargetEffectElement.bRunNext = false;
            SlideEffect.RunSlideEffect((TargetEffectElement.ID) + 1, true);
        }
    }
}

//動畫播放元件
public class GUISlideEffect
{
    /// <summary>
    /// Updated each time RunEffect starts an element, so it holds the most recently started effect,
    /// which is not always the one still tweening.
    /// </summary>
    private int m_NowEffectID;                                                  //正在播放的效果ID
    private List<GUI_EffectElement> m_EffectElements = new List<GUI_EffectElement>();   //效果列表
    /// <summary>
    /// Example: a rate of 0.5 turns a 2 s effect with a 1 s delay into a 1 s effect with a 0.5 s
    /// delay.
    /// </summary>
    float m_fTimeRate = 1.0f;

    public GUISlideEffect()
    {

    }



    public void SetTimeRate(float TimeRate)
    {
        m_fTimeRate = TimeRate;
    }



    public void Clear()
    {
        // Destroying each element's M_GUIEffectFinish removes the component that was added to its
        // target, so a fresh setup starts without the old completion handlers; the time rate also
        // returns to 1.
        foreach (GUI_EffectElement Iter in m_EffectElements)
        {
            GameObject.Destroy(Iter.pEffectFinishScript);
        }
        m_EffectElements.Clear();
        m_fTimeRate = 1.0f;
    }

    //增加移入效果
    public bool AddMoveIn(int ID, GameObject BaseGUI, string ElementName, ENUM_MoveType emMoveType, float Offset,
        float EffectTime, float DealySecond, bool LinkNext, Ease TweenMethod, string SoundEffect, GUIEffectCallBack FinishCallBack)
    {
        // As in every Add method, the method returns false and adds nothing when the child lookup
        // gives null.
        GameObject TargetObj = GameFramework.MitCustomTools.GetGameObject(BaseGUI, ElementName);
        if (TargetObj == null)
        {
            return false;
        }
        GUI_EffectElement pNewElement = new GUI_EffectElement();
        SetCommonParam(pNewElement, ID, TargetObj, EffectTime, DealySecond, LinkNext, TweenMethod, SoundEffect, FinishCallBack);
        pNewElement.emEffectType = ENUM_GUIEffectType.Move;
        pNewElement.emMoveType = emMoveType;

        // The element's current local position is the end point, and the start is offset away from
        // it against the direction of travel. Example: UtoD with Offset 100 at (0,0,0) gives
        // FromPos (0,100,0), so the element slides down into place.
        pNewElement.ToPos = TargetObj.transform.localPosition;
        pNewElement.FromPos = pNewElement.ToPos;

        // A move type with no case leaves FromPos equal to ToPos, which gives a move that stays in
        // place for EffectTime.
        switch (emMoveType)
        {
            case ENUM_MoveType.UtoD:
                pNewElement.FromPos.y += Offset;
                break;
            case ENUM_MoveType.DtoU:
                pNewElement.FromPos.y -= Offset;
                break;
            case ENUM_MoveType.LtoR:
                pNewElement.FromPos.x -= Offset;
                break;
            case ENUM_MoveType.RtoL:
                pNewElement.FromPos.x += Offset;
                break;
        }


        m_EffectElements.Add(pNewElement);
        return true;
    }


    //增加移出效果
    public bool AddMoveOut(int ID, GameObject BaseGUI, string ElementName, ENUM_MoveType emMoveType, float Offset,
        float EffectTime, float DealySecond, bool LinkNext, Ease TweenMethod, string SoundEffect, GUIEffectCallBack FinishCallBack)
    {
        GameObject TargetObj = GameFramework.MitCustomTools.GetGameObject(BaseGUI, ElementName);
        if (TargetObj == null)
        {
            return false;
        }
        GUI_EffectElement pNewElement = new GUI_EffectElement();
        SetCommonParam(pNewElement, ID, TargetObj, EffectTime, DealySecond, LinkNext, TweenMethod, SoundEffect, FinishCallBack);
        pNewElement.emEffectType = ENUM_GUIEffectType.Move;
        pNewElement.emMoveType = emMoveType;

        // Mirrors AddMoveIn: the current position is the start, and the end is offset in the
        // direction of travel. Example: UtoD with Offset 100 at (0,0,0) ends at (0,-100,0).
        pNewElement.FromPos = TargetObj.transform.localPosition;
        pNewElement.ToPos = pNewElement.FromPos;

        switch (emMoveType)
        {
            case ENUM_MoveType.UtoD:
                pNewElement.ToPos.y -= Offset;
                break;
            case ENUM_MoveType.DtoU:
                pNewElement.ToPos.y += Offset;
                break;
            case ENUM_MoveType.LtoR:
                pNewElement.ToPos.x += Offset;
                break;
            case ENUM_MoveType.RtoL:
                pNewElement.ToPos.x -= Offset;
                break;
        }


        m_EffectElements.Add(pNewElement);
        return true;
    }


    /// <summary>
    /// Scale values are absolute local scales, not multipliers of the target's current scale.
    /// </summary>
    public bool AddScale(int ID, GameObject BaseGUI, string ElementName, Vector3 FromScale, Vector3 ToScale,
        float EffectTime, float DealySecond, bool LinkNext, Ease TweenMethod, string SoundEffect, GUIEffectCallBack FinishCallBack)
    {
        GameObject TargetObj = GameFramework.MitCustomTools.GetGameObject(BaseGUI, ElementName);
        if (TargetObj == null)
        {
            return false;
        }
        GUI_EffectElement pNewElement = new GUI_EffectElement();
        SetCommonParam(pNewElement, ID, TargetObj, EffectTime, DealySecond, LinkNext, TweenMethod, SoundEffect, FinishCallBack);
        pNewElement.emEffectType = ENUM_GUIEffectType.Scale;
        pNewElement.FromScale = FromScale;
        pNewElement.ToScale = ToScale;
        m_EffectElements.Add(pNewElement);
        return true;
    }


    /// <summary>
    /// The alpha is applied to a tk2dBaseSprite on the target when the effect runs, and only the
    /// alpha channel changes.
    /// </summary>
    public bool AddAlpha(int ID, GameObject BaseGUI, string ElementName, float FromAlpha, float ToAlpha,
        float EffectTime, float DealySecond, bool LinkNext, Ease TweenMethod, string SoundEffect, GUIEffectCallBack FinishCallBack)
    {
        GameObject TargetObj = GameFramework.MitCustomTools.GetGameObject(BaseGUI, ElementName);
        if (TargetObj == null)
        {
            return false;
        }
        GUI_EffectElement pNewElement = new GUI_EffectElement();
        SetCommonParam(pNewElement, ID, TargetObj, EffectTime, DealySecond, LinkNext, TweenMethod, SoundEffect, FinishCallBack);
        pNewElement.emEffectType = ENUM_GUIEffectType.Alpha;
        pNewElement.FromAlpha = FromAlpha;
        pNewElement.ToAlpha = ToAlpha;
        m_EffectElements.Add(pNewElement);
        return true;
    }


    public bool AddColor(int ID, GameObject BaseGUI, string ElementName, Color FromColor, Color ToColor,
        float EffectTime, float DealySecond, bool LinkNext, Ease TweenMethod, string SoundEffect, GUIEffectCallBack FinishCallBack)
    {
        GameObject TargetObj = GameFramework.MitCustomTools.GetGameObject(BaseGUI, ElementName);
        if (TargetObj == null)
        {
            return false;
        }
        GUI_EffectElement pNewElement = new GUI_EffectElement();
        SetCommonParam(pNewElement, ID, TargetObj, EffectTime, DealySecond, LinkNext, TweenMethod, SoundEffect, FinishCallBack);
        pNewElement.emEffectType = ENUM_GUIEffectType.Color;
        pNewElement.FromColor = FromColor;
        pNewElement.ToColor = ToColor;
        m_EffectElements.Add(pNewElement);
        return true;
    }


    public bool AddText(int ID, GameObject BaseGUI, string ElementName, string ShowText,
        float EffectTime, float DealySecond, bool LinkNext, string SoundEffect, GUIEffectCallBack FinishCallBack)
    {
        GameObject TargetObj = GameFramework.MitCustomTools.GetGameObject(BaseGUI, ElementName);
        if (TargetObj == null)
        {
            return false;
        }
        GUI_EffectElement pNewElement = new GUI_EffectElement();
        // Text effects always use linear easing, because this method takes no TweenMethod
        // parameter.
        SetCommonParam(pNewElement, ID, TargetObj, EffectTime, DealySecond, LinkNext, Ease.Linear, SoundEffect, FinishCallBack);
        pNewElement.emEffectType = ENUM_GUIEffectType.Text;
        pNewElement.ShowText = ShowText;
        pNewElement.ToPos = TargetObj.transform.localPosition;
        m_EffectElements.Add(pNewElement);
        return true;
    }


    public bool AddShake(int ID, GameObject BaseGUI, string ElementName, Vector3 ShakeAmount,
        float EffectTime, float DealySecond, bool LinkNext, Ease TweenMethod, string SoundEffect, GUIEffectCallBack FinishCallBack)
    {
        GameObject TargetObj = GameFramework.MitCustomTools.GetGameObject(BaseGUI, ElementName);
        if (TargetObj == null)
        {
            return false;
        }
        GUI_EffectElement pNewElement = new GUI_EffectElement();
        SetCommonParam(pNewElement, ID, TargetObj, EffectTime, DealySecond, LinkNext, TweenMethod, SoundEffect, FinishCallBack);
        pNewElement.emEffectType = ENUM_GUIEffectType.Shake;
        pNewElement.ShakeAmount = ShakeAmount;
        m_EffectElements.Add(pNewElement);
        return true;
    }


    private void SetCommonParam(GUI_EffectElement pElement, int ID, GameObject TargetObj, float EffectTime, float DealySecond,
        bool LinkNext, Ease TweenMethod, string SoundEffect, GUIEffectCallBack FinishCallBack)
    {
        pElement.ID = ID;
        pElement.TargetObj = TargetObj;
        // Times are scaled here once, with the rate in force at this moment, so SetTimeRate must
        // be called before the Add calls it should affect.
        pElement.EffectTime = EffectTime * m_fTimeRate;
        pElement.DelayTime = DealySecond * m_fTimeRate;
        pElement.TweenMethod = TweenMethod;
        pElement.SoundEffect = SoundEffect;
        // Resetting to null and then adding leaves exactly the given delegate, which may itself be
        // null.
        pElement.FinishCallBack = null;
        pElement.FinishCallBack += FinishCallBack;
        pElement.bLinkNext = LinkNext;

        // Each Add call attaches a new completion component to the target, even when that object
        // already has one from an earlier element; Clear destroys these components.
        pElement.pEffectFinishScript = pElement.TargetObj.AddComponent<M_GUIEffectFinish>();
        pElement.pEffectFinishScript.SlideEffect = this;
        pElement.pEffectFinishScript.TargetEffectElement = pElement;
        // The timer stays idle until SetTweenParam starts it when the effect runs.
        pElement.pEffectFinishScript.SciptCanRun = false;
        pElement.pEffectFinishScript.RunTimer = 0.0f;
    }



    /// <summary>
    /// Sets the curve on every element with the given ID; it takes effect at the next run, where it
    /// overrides the TweenMethod ease.
    /// </summary>
    public void SetAnimationCurve(int EffectID, AnimationCurve pAnimationCurve)
    {
        int EffectCount = m_EffectElements.Count;
        for (int i = 0 ; i < EffectCount ; i++)
        {
            if (m_EffectElements[i].ID == EffectID)
            {
                m_EffectElements[i].pAnimationCurve = pAnimationCurve;
            }
        }
    }


    public void RunSlideEffectAll(bool OneByOne)
    {
        if (m_EffectElements.Count == 0)
            return;

        // Resetting first makes every Move and Scale target start from its recorded start state,
        // and keeps targets hidden until their own effect activates them.
        ResetToPlay();

        // One-by-one mode starts only the first list element, with RunNext true. Later effects
        // follow only through chaining by ID+1, so the first element must have LinkNext set and
        // the IDs must be consecutive from its ID. Otherwise every element starts now with RunNext
        // false, and no completion chains any further.
        if (OneByOne)
        {
            GUI_EffectElement pElement = m_EffectElements[0];
            RunEffect(pElement, true);
        }
        else
        {
            foreach (GUI_EffectElement Iter in m_EffectElements)
            {
                RunEffect(Iter, false);
            }
        }
    }

    //取得正在播的效果ID
    public int GetNowEffectID()
    {
        return m_NowEffectID;
    }

    //重設成效果播放初始狀態
    public void ResetToPlay()
    {
        int Count = m_EffectElements.Count;
        if (Count == 0)
            return;

        for (int i = 0 ; i < Count ; i++)
        {
            GUI_EffectElement pElement = m_EffectElements[i];

            // Alpha elements match no case and keep their current color and visibility; Shake
            // keeps its position, since the shake moves around wherever the object already is.
            switch (pElement.emEffectType)
            {
                case ENUM_GUIEffectType.Shake:
                    //不用重設
                    break;
                case ENUM_GUIEffectType.Move:
                    pElement.TargetObj.transform.localPosition = pElement.FromPos;
                    // Hiding the target keeps it out of sight at its start state while it waits
                    // for a delayed or chained effect; RunEffect activates it again.
                    pElement.TargetObj.SetActive(false);
                    break;
                case ENUM_GUIEffectType.Scale:
                    pElement.TargetObj.transform.localScale = pElement.FromScale;
                    pElement.TargetObj.SetActive(false);
                    break;
                case ENUM_GUIEffectType.Text:
                    pElement.TargetObj.SetActive(false);
                    break;
                case ENUM_GUIEffectType.Color:
                    pElement.TargetObj.SetActive(false);
                    break;
            }
        }

    }

    //執行GUIEffectArg中的某個效果
    public void RunSlideEffect(int ID, bool RunNext)
    {
        // Every element with a matching ID is started, and an ID with no match does nothing, so a
        // chain ends quietly after its last ID.
        int Count = m_EffectElements.Count;
        for (int i = 0 ; i < Count ; i++)
        {
            if (m_EffectElements[i].ID == ID)
            {
                RunEffect(m_EffectElements[i], RunNext);
            }
        }
    }

    //依種類執行效果
    private void RunEffect(GUI_EffectElement pElement, bool RunNext)
    {
        if (pElement == null)
        {
            Debug.LogWarning("傳入的GUI_EffectElement是空的");
            return;
        }

        // The target is activated before its tween is built, so a target hidden by ResetToPlay
        // becomes visible as soon as its effect starts, including during the tween's delay.
        m_NowEffectID = pElement.ID;
        pElement.TargetObj.SetActive(true);
        switch (pElement.emEffectType)
        {
            case ENUM_GUIEffectType.Move:
                RunEffect_Move(pElement, RunNext);
                break;
            case ENUM_GUIEffectType.Scale:
                RunEffect_Scale(pElement, RunNext);
                break;
            case ENUM_GUIEffectType.Text:
                RunEffect_Text(pElement, RunNext);
                break;
            case ENUM_GUIEffectType.Alpha:
                RunEffect_Alpha(pElement, RunNext);
                break;
            case ENUM_GUIEffectType.Color:
                RunEffect_Color(pElement, RunNext);
                break;
            case ENUM_GUIEffectType.Shake:
                RunEffect_Shake(pElement, RunNext);
                break;
        }


        // The sound plays when the effect is started, not when its delay runs out.
        if (pElement.SoundEffect != null && pElement.SoundEffect.Length > 0)
            SoundEffect.PlaySoundEffect(pElement.SoundEffect);
    }

    //執行移動效果
    private void RunEffect_Move(GUI_EffectElement pElement, bool RunNext)
    {
        // Snapping to FromPos before tweening makes a replayed move start from the same place
        // every time.
        pElement.TargetObj.transform.localPosition = pElement.FromPos;

        TweenParams pTP = new TweenParams();
        pTP.SetId("TweenPosition");
        // OnComplete goes to this element's own M_GUIEffectFinish, which runs the callback and
        // does the chaining.
        pTP.OnComplete(pElement.pEffectFinishScript.OnEffectFinish);
        // SetUpdate(true) makes the tween independent of Unity's time scale, so effects keep
        // playing when the time scale is zero.
        pTP.SetUpdate(true);
        Tweener pMoveTween = ShortcutExtensions.DOLocalMove(pElement.TargetObj.transform, pElement.ToPos, pElement.EffectTime).SetAs(pTP);

        SetTweenParam(pElement, pMoveTween, RunNext);
    }


    //執行縮放效果
    private void RunEffect_Scale(GUI_EffectElement pElement, bool RunNext)
    {
        pElement.TargetObj.transform.localScale = pElement.FromScale;

        TweenParams pTP = new TweenParams();
        pTP.SetId("TweenScale");
        pTP.OnComplete(pElement.pEffectFinishScript.OnEffectFinish);
        pTP.SetUpdate(true);
        Tweener pMoveTween = ShortcutExtensions.DOScale(pElement.TargetObj.transform, pElement.ToScale, pElement.EffectTime).SetAs(pTP);

        SetTweenParam(pElement, pMoveTween, RunNext);
    }

    //執行Alpha效果
    private void RunEffect_Alpha(GUI_EffectElement pElement, bool RunNext)
    {
        tk2dBaseSprite pSprite = pElement.TargetObj.transform.GetComponent<tk2dBaseSprite>();
        // Only the alpha channel is reset to FromAlpha; the sprite's RGB is kept, and ToAlpha is
        // tweened from there.
        pSprite.color = new Color(pSprite.color.r, pSprite.color.g, pSprite.color.b, pElement.FromAlpha);

        TweenParams pTP = new TweenParams();
        pTP.SetId("TweenAlpha");
        pTP.OnComplete(pElement.pEffectFinishScript.OnEffectFinish);
        pTP.SetUpdate(true);
        Tweener pMoveTween = DOTween.ToAlpha(() => pSprite.color,
                                            x => pSprite.color = x,
                                            pElement.ToAlpha,
                                            pElement.EffectTime).SetAs(pTP);

        SetTweenParam(pElement, pMoveTween, RunNext);
    }

    //執行Color效果
    private void RunEffect_Color(GUI_EffectElement pElement, bool RunNext)
    {
        tk2dBaseSprite pSprite = pElement.TargetObj.transform.GetComponent<tk2dBaseSprite>();
        // The whole color, alpha included, jumps to FromColor first and then tweens to ToColor.
        pSprite.color = pElement.FromColor;

        TweenParams pTP = new TweenParams();
        pTP.SetId("TweenColor");
        pTP.OnComplete(pElement.pEffectFinishScript.OnEffectFinish);
        pTP.SetUpdate(true);
        Tweener pMoveTween = DOTween.To(() => pSprite.color,
                                            x => pSprite.color = x,
                                            pElement.ToColor,
                                            pElement.EffectTime).SetAs(pTP);

        SetTweenParam(pElement, pMoveTween, RunNext);
    }

    //執行震動效果 DOShakePosition(float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
    private void RunEffect_Shake(GUI_EffectElement pElement, bool RunNext)
    {
        TweenParams pTP = new TweenParams();
        pTP.SetId("TweenScale");
        pTP.OnComplete(pElement.pEffectFinishScript.OnEffectFinish);
        pTP.SetUpdate(true);
        // The shake starts from the object's current local position, which ResetToPlay leaves
        // untouched.
        Tweener pMoveTween = ShortcutExtensions.DOShakePosition(pElement.TargetObj.transform,
                                            pElement.EffectTime,
                                            pElement.ShakeAmount,
                                            10,
                                            90,
                                            false,
                                            true).SetAs(pTP);
        SetTweenParam(pElement, pMoveTween, RunNext);
    }

    //執行開字效果
    private void RunEffect_Text(GUI_EffectElement pElement, bool RunNext)
    {
        TextMesh pLabel = pElement.TargetObj.transform.GetComponent<TextMesh>();

        if (pLabel == null)
        {
            Debug.LogWarning("RunEffect_Text,無法設定文字,因為無法取得TextMesh Label元件");
        }

        TweenParams pTP = new TweenParams();
        pTP.SetId("TweenText");
        pTP.OnComplete(pElement.pEffectFinishScript.OnEffectFinish);
        pTP.SetUpdate(true);
        // The tween's end value is the label's current color, so nothing changes on screen; the
        // tween works as a timer that waits DelayTime plus EffectTime before OnEffectFinish fires.
        Tweener pMoveTween = DOTween.To(() => pLabel.color,
                                        x => pLabel.color = x,
                                        pLabel.color,
                                        pElement.EffectTime).SetAs(pTP);

        SetTweenParam(pElement, pMoveTween, RunNext);
    }



    //設定Tween的一些共通參數
    private void SetTweenParam(GUI_EffectElement pElement, Tweener pTween, bool RunNext)
    {
        if (pElement == null || pTween == null)
        {
            return;
        }


        // The delay is set on the tween itself, so the finish callback fires after DelayTime plus
        // EffectTime.
        pTween.SetDelay(pElement.DelayTime);
        pTween.SetEase(pElement.TweenMethod);

        // A custom curve set through SetAnimationCurve replaces the ease chosen just above.
        if (pElement.pAnimationCurve != null)
        {
            pTween.SetEase(pElement.pAnimationCurve);
        }
        pElement.bRunNext = RunNext;

        pElement.TargetObj.SetActive(true);
        // Starts the completion component's timer from zero for this run.
        pElement.pEffectFinishScript.SciptCanRun = true;
        pElement.pEffectFinishScript.RunTimer = 0.0f;
    }



}
