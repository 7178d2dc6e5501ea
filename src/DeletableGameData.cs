/*
 * Serializable holder for a version string and per-key lists of combat history records, kept
 * separately for attack and defense.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DeletableGameData
{
    public string VersionString = "0.0.0.0.TW";
    //存战斗记录
    public Dictionary<string, List<S_CombatHistory>> ClientCombatHistoryAtk = new Dictionary<string, List<S_CombatHistory>>();
    public Dictionary<string, List<S_CombatHistory>> ClientCombatHistoryDef = new Dictionary<string, List<S_CombatHistory>>();
}
