using UnityEngine;

/// <summary>
/// Component of the barrack window (GUIBarrack.m_UI_BarrackControl). No code calls it; the window
/// holds it as an inspector reference only.
/// </summary>
public class UI_BarrackControl : MonoBehaviour
{
}
