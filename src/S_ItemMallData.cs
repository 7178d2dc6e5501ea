/*
 * Holds two lists of item mall templates, both created empty and exposed as public fields for
 * other code to fill.
 */
using UnityEngine;
using System.Collections.Generic;
using MsgPack;
using MsgPack.Serialization;
using DG.Tweening;

//{--------------------------------道具商城--------------------------------}
public class S_ItemMallData
{
	public List<S_ItemMall_Tmp> m_CollectData = new List<S_ItemMall_Tmp>();
	public List<S_ItemMall_Tmp> m_TempShowData = new List<S_ItemMall_Tmp>();
}
