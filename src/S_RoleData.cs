/*
 * Holds one player role's state as public fields that other code reads and writes directly. Almost
 * every sub-record and dictionary is created along with the object, so none of them starts null.
 * The exception is accountData, which has no initializer and stays null until something assigns
 * it. The constructor's only work is to set every slot of offlineFinishBuildings to -1.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 角色資料庫
/// </summary>
public class S_RoleData
{
    public int gameObjID;     //遊戲物件ID
    public int roleDBID;      //玩家角色編號
    public S_BaseRoleData baseRoleData = new S_BaseRoleData(); //角色基本資料
    /// <summary>
    /// No initializer, so this is null on a fresh object; check it before use.
    /// </summary>
    public S_AccountData accountData;  //帳戶資料
    public float pvpRivalTotalResources;
    public S_BarrackData barrackData = new S_BarrackData(); //兵營資料
    public S_Achievement achievement = new S_Achievement(); //成就系統 
    public S_PveData pveData = new S_PveData();   //PVE
    public S_EventData eventData = new S_EventData(); //活動記錄
    public S_LoginBonusData loginBonusData = new S_LoginBonusData(); //登入送禮活動
    public S_SlotBonusData slotBonusData = new S_SlotBonusData();//扭蛋系統
    public challengeRank challengeRank = new challengeRank(); //挑戰排行 拉霸分數
    /// <summary>
    /// Each of these dictionaries is keyed by an int and starts empty; the meaning of the key is up
    /// to the code that fills it.
    /// </summary>
    public Dictionary<int, S_RoadData> roadData = new Dictionary<int, S_RoadData>(); //道路資料庫
    public Dictionary<int, S_BuildingData> buildingData = new Dictionary<int, S_BuildingData>();  //建物資料庫
    public Dictionary<int, S_DecoData> decoData = new Dictionary<int, S_DecoData>();   //大型裝飾資料庫
    public Dictionary<int, S_CitizenData> citizenData = new Dictionary<int, S_CitizenData>();   //村民資料
    public Dictionary<int, S_CombatHistory> combatHistoryDef = new Dictionary<int, S_CombatHistory>();   //歷史戰報
    public Dictionary<int, S_QuestData> questData = new Dictionary<int, S_QuestData>(); //任務資料
    public Dictionary<int, S_ItemData> itemData = new Dictionary<int, S_ItemData>();//道具資料庫
    public Dictionary<int, S_PveLevelData> pveLevelData = new Dictionary<int, S_PveLevelData>();//PVE關卡紀錄
    public Dictionary<int, S_GodPower> godPower = new Dictionary<int, S_GodPower>(); //上帝點資料
    public Dictionary<int, S_PvpRivalData> pvpRivalData = new Dictionary<int, S_PvpRivalData>();   //目前可對戰玩家資料
    public Dictionary<int, S_PKDefCitizen> pkDefCitizen = new Dictionary<int, S_PKDefCitizen>();  //玩家防守村民編隊資料    
    public Dictionary<int, S_MercenaryIn> mercenaryIn = new Dictionary<int, S_MercenaryIn>();  //目前佣兵資料(俗稱黑夜)
    public Dictionary<int, S_MailData> mailData = new Dictionary<int, S_MailData>();  //郵件資料
    public Dictionary<int, S_FriendData> friendData = new Dictionary<int, S_FriendData>();  //好友資料
    public Dictionary<int, S_TrapData> trapData = new Dictionary<int, S_TrapData>();  //陷阱資料庫
    /// <summary>
    /// The temp dictionaries and tempRoleData are kept apart from the main records above.
    /// </summary>
    public Dictionary<int, S_TempBuildingData> tempBuildingData = new Dictionary<int, S_TempBuildingData>(); //臨時的建物暫存資料
    public Dictionary<int, S_TempCitizenData> tempCitizenData = new Dictionary<int, S_TempCitizenData>();     //臨時的村民暫存資料
    public S_TempRoleData tempRoleData = new S_TempRoleData();//臨時的角色暫存資料
    public List<S_ItemMallBuyHistory> itemMallBuyHistory = new List<S_ItemMallBuyHistory>(); //道具商城購買歷史
    public EvilStateData evilStateData = new EvilStateData();   //邪惡值系統
 	
    //離線的時候要處理的建築物=等待玩家選擇加速
    public int[] offlineFinishBuildings = new int[5];
    /// <summary>
    /// Fixed at five slots; the loop bound below must match the array length of 5 or it will miss
    /// slots or throw IndexOutOfRangeException.
    /// </summary>
    public S_RoleData()
    {
        //初始化資料
        for (int i = 0; i < 5; ++i)
        {
            // Every slot starts at -1 instead of the int default of 0.
            offlineFinishBuildings[i] = -1;
        }        
    }
}
