/*
 * Shows a guild flag from three numbered sprites; for example, SetFlag(3, 1, 7) selects
 * Flag_T3_BG, Flag_T1_Frame and Flag_T7_Icon.
 */
using UnityEngine;

public class GuildFlag : MonoBehaviour 
{
	public tk2dSprite m_Flag;
	public tk2dSprite m_FlagIcon;
	public tk2dSprite m_FlagFrame;

	public void SetFlag(int flag, int frame, int icon)
	{
		SetFlag(flag);
		SetFrame(frame);
		SetIcon(icon);
	}

	public void SetFlag(int flag)
	{
		m_Flag.SetSprite(string.Format("Flag_T{0}_BG", flag));
	}

	public void SetFrame(int frame)
	{
		m_FlagFrame.SetSprite(string.Format("Flag_T{0}_Frame", frame));
	}

	public void SetIcon(int icon)
	{
		m_FlagIcon.SetSprite(string.Format("Flag_T{0}_Icon", icon));
	}
}
