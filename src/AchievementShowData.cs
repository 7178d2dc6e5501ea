/*
 * Data holder for one achievement list entry: display text, progress against its finish condition,
 * state, reward box and a sort key.
 */
using UnityEngine;
using System;


public class AchievementShowData
{
    public int GUID;
    public int Type;
    public String IconName;
    public String Name;
    public String Note;
    public int FinishCond;
    public int Progress;
    public bool ShowProgressBar; 
    public ENUM_Achievement_State State;
    public S_GiftBox_Tmp GiftData;
    public int SortValue;   //For sort
}
