/*
 * Full-screen translucent mask singleton built from a prefab. Open adds it to the map manager's
 * input-lock list and activates it. Close restores full alpha and removes the lock. CloseEX fades
 * it out first, then calls Close. Its depth can be raised and restored.
 */
using UnityEngine;

[Prefab("Prefabs/HUD/Menu/TranslucentMaskMenu")]
public class GUITranslucentMask : Singleton<GUITranslucentMask>
{
    public tk2dSlicedSprite m_InputMaskCollider;
    private float m_OriginalZValue;
  
    // Use this for initialization
    protected virtual void Awake()
    {
        // Stored so that ResetZValue can undo SetZValue.
        m_OriginalZValue = m_InputMaskCollider.transform.localPosition.z;
    }

    void Start ()
    {
        // Collider and sprite span the UI screen, so the mask covers all input.
        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
        m_InputMaskCollider.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
    }

    void Update ()
    {
    }

    public override void Open()
    {
        Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
        
        this.gameObject.SetActive(true);
        InitPos();
    }

    public override void Close()
    {
        base.Close();

        // Undoes the CloseEX fade, so the next Open starts opaque.
        m_InputMaskCollider.color = new Color(1, 1, 1, 1);

        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
    }

    public override void CloseEX()
    {
        Holoville.HOTween.HOTween.To(m_InputMaskCollider, 0.25f, new Holoville.HOTween.TweenParms().Prop("color", new Color(1, 1, 1, 0)).Ease(Holoville.HOTween.EaseType.EaseInQuart).OnComplete(Close));
    }

    public void SetZValue(float zValue)
    {
        Vector3 pos = m_InputMaskCollider.transform.localPosition;
        pos.z = zValue;
        m_InputMaskCollider.transform.localPosition = pos;
    }

    public void ResetZValue()
    {
        Vector3 pos = m_InputMaskCollider.transform.localPosition;
        pos.z = m_OriginalZValue;
        m_InputMaskCollider.transform.localPosition = pos;
    }
}
