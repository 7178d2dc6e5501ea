/*
 * Sends quest requests to the server and reacts to the server's replies. GetQuestReward and
 * RefreshDailyRandomQuest first check the role's local quest entry at the given slot and send a
 * request only if the checks pass. UpdateQuestData sends its request without any checks.
 * initServerHandler binds each result packet to a private handler. Every handler first calls
 * CloseEX on the GUIWaitServerResponse singleton. It then either shows an error box built from the
 * numeric result code, or updates whichever mission list is visible and shows the first citizen
 * dialogue.
 */
using GameFramework;
using Robot;

#nullable disable
/// <summary>
/// Handler built on the NetGameApplication passed to the base class; it has no fields, and its only
/// setup is the listener registration in initServerHandler.
/// </summary>
public class JsonSlot_Quest : BaseHandler
{
  public JsonSlot_Quest(NetGameApplication gameApplication)
    : base(gameApplication)
  {
  }

  /// <summary>
  /// Each registration pairs a PacketID with the payload type and the delegate that receives the
  /// object, so the cast at the top of each handler must match the type given here.
  /// </summary>
  protected override void initServerHandler()
  {
    this.registerServerListener(PacketID.ENUM_JSONPG_StoC_GetQuestRewardResult, typeof (JSONPG_StoC_GetQuestRewardResult), new SwdServerService.ReceivedDataDelegate(this._JSONPG_StoC_GetQuestRewardResult));
    this.registerServerListener(PacketID.ENUM_JSONPG_StoC_RefreshDailyRandomQuestResult, typeof (JSONPG_StoC_RefreshDailyRandomQuestResult), new SwdServerService.ReceivedDataDelegate(this._JSONPG_StoC_RefreshDailyRandomQuestResult));
    this.registerServerListener(PacketID.ENUM_JSONPG_StoC_UpdateQuestDataResult, typeof (JSONPG_StoC_UpdateQuestDataResult), new SwdServerService.ReceivedDataDelegate(this._JSONPG_StoC_UpdateQuestDataResult));
  }

  private void _JSONPG_StoC_GetQuestRewardResult(object data)
  {
    JSONPG_StoC_GetQuestRewardResult rewardResult = data as JSONPG_StoC_GetQuestRewardResult;
    Singleton<GUIWaitServerResponse>.instance.CloseEX();
    // Any result other than the success value becomes an error message: text 7181, then text 7106
    // passed to string.Format with the result cast to int. For example, a result value of 3 is
    // formatted as the number 3.
    if (rewardResult.emResult != ENUM_GetQuestRewardResult.ENUM_GetQuestRewardRs_Success)
    {
      string message = GameDataDB.StrID(7181) + string.Format(GameDataDB.StrID(7106), (int) rewardResult.emResult);
      Singleton<GUIMessageBox>.instance.Show(message, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
    }
    else
    {
      // A list is told of success only while the mission list menu is active, and only the first
      // of the normal, daily and event lists whose scroll area is active in the hierarchy. If none
      // is active, no list changes, but the dialogue below is still shown.
      if (Singleton<GUIMissionListMenu>.instance.gameObject.activeInHierarchy)
      {
        if (Singleton<GUIMissionListMenu>.instance.m_MissionDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy)
          Singleton<GUIMissionListMenu>.instance.m_MissionDynamicListController.GetRewardSuccess();
        else if (Singleton<GUIMissionListMenu>.instance.m_DailyMissionDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy)
          Singleton<GUIMissionListMenu>.instance.m_DailyMissionDynamicListController.GetRewardSuccess();
        else if (Singleton<GUIMissionListMenu>.instance.m_EventMissionDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy)
          Singleton<GUIMissionListMenu>.instance.m_EventMissionDynamicListController.GetRewardSuccess();
      }
      Singleton<GUIDialogue>.instance.ShowFirstCitizenDialogue();
    }
  }

  private void _JSONPG_StoC_RefreshDailyRandomQuestResult(object data)
  {
    JSONPG_StoC_RefreshDailyRandomQuestResult refreshQuestResult = data as JSONPG_StoC_RefreshDailyRandomQuestResult;
    Singleton<GUIWaitServerResponse>.instance.CloseEX();
    if (refreshQuestResult.emResult != ENUM_RefreshDailyRandomQuestResult.ENUM_RefreshDRQuestRs_Success)
    {
      string message = GameDataDB.StrID(7182) + string.Format(GameDataDB.StrID(7106), (int) refreshQuestResult.emResult);
      Singleton<GUIMessageBox>.instance.Show(message, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
    }
    else
    {
      // The dialogue is shown before the menu check, so it appears even when the mission list menu
      // is inactive. RemoveQuest is then called on the normal mission list only, never on the
      // daily or event list.
      Singleton<GUIDialogue>.instance.ShowFirstCitizenDialogue();
      if (!Singleton<GUIMissionListMenu>.instance.gameObject.activeInHierarchy)
        return;
      Singleton<GUIMissionListMenu>.instance.m_MissionDynamicListController.RemoveQuest();
    }
  }

  private void _JSONPG_StoC_UpdateQuestDataResult(object data)
  {
    // The reply's contents are never read; receiving it only closes the wait window.
    Singleton<GUIWaitServerResponse>.instance.CloseEX();
  }

  /// <summary>
  /// Checks slot pos in the role's questData in three steps. The entry must exist, its tmpID must
  /// resolve in QuestDB, and its state must be Finish. Each failure shows a debug box and returns
  /// false without sending. A true result only means the request was sent; the outcome arrives
  /// later through the result handler.
  /// </summary>
  public static bool GetQuestReward(int pos)
  {
    S_QuestData sQuestData = null;
    // TryGetValue leaves sQuestData null when the slot is absent, and the null check below relies
    // on that.
    Project2App.instance.roleSystem.GetRoleData().questData.TryGetValue(pos, out sQuestData);
    if (sQuestData == null)
    {
      Singleton<GUIMessageBox>.instance.DebugShow("無法取得任務資料", "JSONPG_CtoS_GetQuestReward Failed!", ENUM_MessageBoxType.OK);
      return false;
    }
    if (GameDataDB.QuestDB.GetData(sQuestData.tmpID) == null)
    {
      Singleton<GUIMessageBox>.instance.DebugShow("無法取得任務樣版", "JSONPG_CtoS_GetQuestReward Failed!", ENUM_MessageBoxType.OK);
      return false;
    }
    if (sQuestData.state != ENUM_QuestState.ENUM_QuestState_Finish)
    {
      Singleton<GUIMessageBox>.instance.DebugShow("任務狀態不正確", "JSONPG_CtoS_GetQuestReward Failed!", ENUM_MessageBoxType.OK);
      return false;
    }
    SwdServerService.send(new JSONPG_CtoS_GetQuestReward()
    {
      iPos = pos
    });
    return true;
  }

  /// <summary>
  /// Same first two checks as GetQuestReward, but the state check is replaced by requiring the
  /// template's QuestType to be DailyRandom. The quest's state is not checked here, so an entry in
  /// any state can be refreshed.
  /// </summary>
  public static bool RefreshDailyRandomQuest(int pos)
  {
    S_QuestData sQuestData = null;
    Project2App.instance.roleSystem.GetRoleData().questData.TryGetValue(pos, out sQuestData);
    if (sQuestData == null)
    {
      Singleton<GUIMessageBox>.instance.DebugShow("無法取得任務資料", "JSONPG_CtoS_RefreshDailyRandomQuest Failed!", ENUM_MessageBoxType.OK);
      return false;
    }
    S_Quest_Tmp data = GameDataDB.QuestDB.GetData(sQuestData.tmpID);
    if (data == null)
    {
      Singleton<GUIMessageBox>.instance.DebugShow("無法取得任務樣版", "JSONPG_CtoS_RefreshDailyRandomQuest Failed!", ENUM_MessageBoxType.OK);
      return false;
    }
    if (data.QuestType != ENUM_QuestType.ENUM_QuestType_DailyRandom)
    {
      Singleton<GUIMessageBox>.instance.DebugShow("任務類型不正確", "JSONPG_CtoS_RefreshDailyRandomQuest Failed!", ENUM_MessageBoxType.OK);
      return false;
    }
    SwdServerService.send(new JSONPG_CtoS_RefreshDailyRandomQuest()
    {
      iPos = pos
    });
    return true;
  }

  /// <summary>
  /// pos, progress and state are sent exactly as given, with no local checks, so this method
  /// returns true on every call.
  /// </summary>
  public static bool UpdateQuestData(int pos, int progress, ENUM_QuestState state)
  {
    SwdServerService.send(new JSONPG_CtoS_UpdateQuestData()
    {
      iPos = pos,
      iProgress = progress,
      emState = state
    });
    return true;
  }
}
