/*
 * Data holder for one quest row in a mission list: display text, progress against its first finish
 * condition, state, reward, deadline text, a slot removal callback and two sort keys.
 */
using UnityEngine;
using System;
using Robot;

public class MissionShowData
{
    public int Key;
    public int GUID;
    public bool IsNewQuest;
    public bool ShowRefreshButton;
    public String IconName;
    public String Name;
    public String Note;
    public int FinishCond1;
    public int Progress;
    public ENUM_QuestFinishType FinishType;
    public ENUM_QuestState state;
    public S_GiftBox_Tmp GiftData;
    public string MissionDeadLine;
    public Action<Transform> RemoveSlotCallBack;
    public int TopPriority; //For 置頂和排序
    public int SortValue;   //For sort
}
