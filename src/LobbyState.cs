/*
 * Runs the lobby scene. begin runs the GUI and quest setup steps. update advances the role system
 * each frame and starts the lobby music and ambient sound. end stops both audio channels and
 * resets the flag, so the next entry plays them again.
 */
using GameFramework;
using System.Collections.Generic;
using UnityEngine;

public class LobbyState : SceneState
{
    protected Project2App gameApplication
    {
        get
        {
            return this.tv as Project2App;
        }
    }

    public LobbyState(string name, string sceneName, GameApplication gameApplication)
    : base(name, sceneName, gameApplication)
    {
    }

    public override void onGUI()
    {
        base.onGUI();
    }

    public override void begin()
    {
        base.begin();

        InitChildGUI();

        begin_SetNPcQuest();
    }

    void begin_SetNPcQuest()
    {
    }

    bool m_BGMousePlay = false;
    public override void update()
    {
        base.update();
        gameApplication.roleSystem.Update();

        // 播放冒險的背景音樂
        if (!m_BGMousePlay)
        {
            AudioClip bgmusic;
            bgmusic = SoundClipGenerator.GetClip("BGMusic_Lobby01");
            if (bgmusic != null)
            {
                m_BGMousePlay = true;
                Project2App.instance.SetBGMusic(bgmusic, 30.0f);
            }

            bgmusic = SoundClipGenerator.GetClip("BGSound_01");
            if (bgmusic != null)
            {
                Project2App.instance.SetBGSound(bgmusic);
            }
        }
    }

    public override void end()
    {
        EndGUI();
        Project2App.instance.SetBGMusic(null, 0);
        Project2App.instance.SetBGSound(null);
        m_BGMousePlay = false;

        base.end();
    }

    void InitChildGUI()
    {
    }

    public void EndGUI()
    {
    }

    protected override List<string> getRequireMusics()
    {
        return null;
    }

    void SetTestData()
    {
    }
}
