using UnityEngine;

/// <summary>
/// The "waiting for the server" panel: shown when a request goes out and closed by the handler of
/// its answer; while it is up it holds the map's input lock. Before a request that may spend item
/// mall points it notes the points, so the answer's handler can log where they went.
/// </summary>
[PrefabAttribute("Prefabs/HUD/Menu/WaitServerResponse")]
public class GUIWaitServerResponse : Singleton<GUIWaitServerResponse>
{
    /// <summary>
    /// Item mall points when SetItemMallPointTransfer ran; -1 when nothing is noted.
    /// </summary>
    int m_ItemMallPointBefore = -1;

    public void Show()
    {
        Show(0f);
    }

    /// <summary>
    /// A closeTime above 0 closes the panel by itself after that many seconds.
    /// </summary>
    public void Show(float closeTime)
    {
        CancelInvoke("CloseEX");
        Open();
        if (Project2App.instance.mapManager != null)
            Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
        if (closeTime > 0f)
            Invoke("CloseEX", closeTime);
    }

    /// <summary>
    /// Closes at once, without the scale-out of other windows.
    /// </summary>
    public override void CloseEX()
    {
        CancelInvoke("CloseEX");
        if (Project2App.instance.mapManager != null)
            Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
        Close();
    }

    public void SetItemMallPointTransfer()
    {
        m_ItemMallPointBefore = Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();
    }

    /// <summary>
    /// Logs the points spent since SetItemMallPointTransfer as a purchase of transferID (an
    /// ItemMallLog value, a GameGiftType value or the bought item's id); nothing when none were.
    /// </summary>
    public void LogItemMallPointTransfer(int transferID)
    {
        if (m_ItemMallPointBefore < 0)
            return;
        int spent = m_ItemMallPointBefore - Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();
        m_ItemMallPointBefore = -1;
        if (spent <= 0)
            return;
        ZalleNo.Log(MsgLv.ENUM_NetWork, "ItemMallPointTransfer[" + transferID + "] " + spent);
        if (Project2App.instance.m_TalkingDataManager != null)
            Project2App.instance.m_TalkingDataManager.OnItemPurchase(transferID.ToString(), 1, spent);
    }
}
