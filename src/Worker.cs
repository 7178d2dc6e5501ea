using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using System;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

/// <summary>
/// Holds no members.
/// </summary>
public class Direction
{
    

}

/// <summary>
/// Serializable so the element array can be set in the Inspector.
/// </summary>
[System.Serializable]
public class MapExpandDeco
{
	public GameObject[] element;
}
