/*
 * Shows a message box explaining why the connection ended, and restarts the game when the player
 * presses OK. begin maps the disconnect type stored on Project2App to a pair of localized string
 * IDs, and the OK handler calls GameReStart.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisconnectState : GameFramework.SceneState
{
	public DisconnectState(string name, string sceneName, GameFramework.GameApplication gameApplication)
		: base(name, sceneName, gameApplication)
	{}

	public override void begin()
	{
        string sTitle = "";
        string sMsg = "";
        // Several network failure types share one message, and a type with no case leaves both
        // strings empty, so the box still appears with a blank title and text.
        switch (Project2App.instance.m_DisconnectType)
        {
            case ENUM_DisconnectType.ENUM_DisconnectType_NoInternet:
                sTitle = GameDataDB.StrID(54);
                sMsg = GameDataDB.StrID(55);
                break;

            case ENUM_DisconnectType.ENUM_DisconnectType_NoConnectSetting:
            case ENUM_DisconnectType.ENUM_DisconnectType_NoPolicyServer:
            case ENUM_DisconnectType.ENUM_DisconnectType_NoGameServer:
                sTitle = GameDataDB.StrID(54);
                sMsg = GameDataDB.StrID(56);
                break;

            case ENUM_DisconnectType.ENUM_DisconnectType_DuplicateLogin:
                sTitle = GameDataDB.StrID(25);
                sMsg = GameDataDB.StrID(67);
                break;

            case ENUM_DisconnectType.ENUM_DisconnectType_Normal:
                sTitle = GameDataDB.StrID(52);
                sMsg = GameDataDB.StrID(53);
                break;

            case ENUM_DisconnectType.ENUM_DisconnectType_EvilKC:
                sTitle = GameDataDB.StrID(69);
                sMsg = GameDataDB.StrID(70);
                break;

            default:
                break;
        }

        // The box has a single OK button, whose click handler OnReconnectOKClick restarts the
        // application.
        Singleton<GUIMessageBox>.instance.Show(sMsg, sTitle, ENUM_MessageBoxType.OK, OnReconnectOKClick);

        Project2App.Inittk2dUIAudioManager();//從登入或遊戲畫面重登時，若按鈕於重登瞬間被按下，會出現exception。(因為重登時會砍掉tk2dUIAudioManager)
    }

    public void OnReconnectOKClick(tk2dUIItem uiItem)
    {
        Project2App.instance.GameReStart();
    }

	public override void suspend()
	{
		// Suspend and resume only log a line and then defer to the base scene state.
		Debug.Log("DisconnectState.suspend");

		
		base.suspend();
	}
	
	public override void resume()
	{
		Debug.Log("DisconnectState.resume");
		
		
		base.resume();
	}
	
	public override void update()
	{
		base.update();
	}
	
	public override void end()
	{
		base.end();
	}

	protected override List<string> getRequireMusics()
	{
		return null;
	}
}
