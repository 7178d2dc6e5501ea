/*
 * Handles the achievement reward and completion replies and builds the matching requests.
 * initServerHandler ties each reply packet ID and type to a private handler. Both handlers close
 * the wait-for-server overlay, then show a localized error containing the numeric result code when
 * the result is not success. GetAchievementReward checks the achievement template, the role's
 * reward and finish stage counters and that stage's gift box before sending. CompleteAchievement
 * checks only the template. Each returns false and sends nothing when a check fails.
 */
using GameFramework;

public class JsonSlot_Achievement : BaseHandler
{
    public JsonSlot_Achievement(NetGameApplication gameApplication) : base(gameApplication)
    {
    }

    /// <summary>
    /// Each registration pairs a packet ID with the class to read it as and the handler to call,
    /// and the handlers then cast data back with as.
    /// </summary>
    protected override void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetAchievementRewardResult, typeof(JSONPG_StoC_GetAchievementRewardResult), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_GetAchievementRewardResult));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_CompleteAchievementResult, typeof(JSONPG_StoC_CompleteAchievementResult), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_CompleteAchievementResult));
    }

    private void _JSONPG_StoC_GetAchievementRewardResult(object data)
    {
        JSONPG_StoC_GetAchievementRewardResult jsonPG_StoC_GetAchievementRewardResult = data as JSONPG_StoC_GetAchievementRewardResult;
        // The overlay closes before the result is checked, so it goes away on success and failure
        // alike.
        GUIWaitServerResponse.instance.CloseEX();

        if (jsonPG_StoC_GetAchievementRewardResult.emResult != ENUM_GetAchievementRewardResult.ENUM_GetAchievementRewardRs_Success)
        {
            // The failure text is the 7111 string followed by the 7106 template, with the numeric
            // result code filled in.
            string strDebugMessage = GameDataDB.StrID(7111) + string.Format(GameDataDB.StrID(7106), (int)jsonPG_StoC_GetAchievementRewardResult.emResult);
            GUIMessageBox.instance.Show(strDebugMessage, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
        }
        else
        {
            // Success only notifies the achievement list controller, and no role data is changed
            // here.
            GUIMissionListMenu.instance.m_AchievementDynamicListController.GetRewardSuccess();
        }
    }

    private void _JSONPG_StoC_CompleteAchievementResult(object data)
    {
        JSONPG_StoC_CompleteAchievementResult jsonPG_StoC_CompleteAchievementResult = data as JSONPG_StoC_CompleteAchievementResult;

        GUIWaitServerResponse.instance.CloseEX();

        // Success needs nothing beyond closing the overlay, so only failures show a message.
        if (jsonPG_StoC_CompleteAchievementResult.emResult != ENUM_CompleteAchievementResult.ENUM_CompleteAchievementRs_Success)
        {
            string strDebugMessage = GameDataDB.StrID(7188) + string.Format(GameDataDB.StrID(7106), (int)jsonPG_StoC_CompleteAchievementResult.emResult);
            GUIMessageBox.instance.Show(strDebugMessage, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
        }
    }

    public static bool GetAchievementReward(ENUM_AchievementType type)
    {
        // The enum value serves as the template key and also as the index into the rewardStage and
        // finishStage arrays.
        int index = (int)type;

        S_Achievement_Tmp achievementTmp = GameDataDB.AchievementDB.GetData(index);
        if (achievementTmp == null)
        {
            GUIMessageBox.instance.DebugShow("無法取得成就樣版", "JSONPG_CtoS_GetAchievementReward Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // 取得獎勵的階段 index，客戶端先驗證一次，可節省不必要的請求
        int nextRewardIndex = Project2App.instance.roleSystem.GetRoleData().achievement.rewardStage[index];
        int currentFinishIndex = Project2App.instance.roleSystem.GetRoleData().achievement.finishStage[index];
        // Stage indexes run from 0 to 4, and a stage can be claimed only after it is finished.
        // With rewardStage 2 and finishStage 3 the request goes out for stage 2, but rewardStage 3
        // with finishStage 3 is rejected.
        if (nextRewardIndex < 0 || nextRewardIndex >= 5 || nextRewardIndex >= currentFinishIndex)
        {
            string strDebugMessage = string.Format("條件不符, index:{0}, rewardStage:{1}, finishStage:{2}"
                                                    , index, nextRewardIndex, currentFinishIndex);
            GUIMessageBox.instance.DebugShow("條件不符", "JSONPG_CtoS_GetAchievementReward Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The reward box ID for this stage must resolve to a gift box template, or nothing is
        // sent.
        S_GiftBox_Tmp giftBoxTmp = GameDataDB.GiftBoxDB.GetData(achievementTmp.RewardBoxID[nextRewardIndex]);
        if (giftBoxTmp == null)
        {
            GUIMessageBox.instance.DebugShow("無法取得禮包樣版", "JSONPG_CtoS_GetAchievementReward Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Only the type goes into the request, and the stage index used by the checks above is not
        // sent.
        JSONPG_CtoS_GetAchievementReward jsonPG_CtoS_GetAchievementReward = new JSONPG_CtoS_GetAchievementReward();
        jsonPG_CtoS_GetAchievementReward.emType = type;
        // Returning true means only that the request was sent, and the outcome comes back later
        // through the reply handler.
        SwdServerService.send(jsonPG_CtoS_GetAchievementReward);

        return true;
    }

    /// <summary>
    /// Sends a completion request after only the template check, and unlike GetAchievementReward it
    /// tests no stage counters.
    /// </summary>
    public static bool CompleteAchievement(ENUM_AchievementType type)
    {
        int index = (int)type;

        S_Achievement_Tmp achievementTmp = GameDataDB.AchievementDB.GetData(index);
        if (achievementTmp == null)
        {
            GUIMessageBox.instance.DebugShow("無法取得成就樣版", "JSONPG_CtoS_GetAchievementReward Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        JSONPG_CtoS_CompleteAchievement jsonPG_CtoS_CompleteAchievement = new JSONPG_CtoS_CompleteAchievement();
        jsonPG_CtoS_CompleteAchievement.emType = type;
        SwdServerService.send(jsonPG_CtoS_CompleteAchievement);

        return true;
    }
}
