/*
 * Downloads and loads a loading scene, then the scenes queued for the next state, and finally
 * switches state. SetNextSceneState must run before begin, because it creates the
 * DungeonLoadingData that update and the callbacks read. begin downloads this state's own scene,
 * and its callback loads it and starts downloading every queued scene. Those callbacks record
 * progress and, once all are done, load the main next scene plus one additive scene. update then
 * waits until no level is loading and either restarts the game or sends a CHANGE_STATE message
 * whose handler performs the switch.
 */
using GameFramework;
using System.Collections.Generic;
using UnityEngine;

public class LoadingStateMessage : Message
{
    public static string CHANGE_STATE = "LoadingStateMessageChangeState";
    public LoadingStateMessage(ENUM_MessageID emMessageID, System.Object sender) : base(emMessageID, sender)
    {

    }
}

public class LoadingRequest
{
    public string loadingName { get; private set; }
    public float progress { get; private set; }
    public bool bFinish { get; private set; }

    public bool Isfinish()
    {
        return bFinish;
    }
    public LoadingRequest(string loadingName)
    {
        this.loadingName = loadingName;
        bFinish = false;
    }

    public void SetProgress(float progress)
    {
        this.progress = progress;
    }

    public void SetDown(bool value)
    {
        bFinish = value;
    }
}

/// <summary>
/// Tracks one LoadingRequest per scene name; loading is finished only when every request is done,
/// and an empty set counts as finished.
/// </summary>
public class DungeonLoadingData
{
    public Dictionary<string, LoadingRequest> scenes { get; private set; }

    public bool IsLoadingFinish()
    {
        foreach (LoadingRequest request in scenes.Values)
        {
            if (request.Isfinish() == false)
            {
                return false;
            }
        }
        return true;
    }

    public DungeonLoadingData()
    {
        scenes = new Dictionary<string, LoadingRequest>();
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated name, so each scene can be queued only once.
    /// </summary>
    public void AddSceneLoadingRequest(string loadingName)
    {
        LoadingRequest request = new LoadingRequest(loadingName);
        scenes.Add(request.loadingName, request);
    }

    /// <summary>
    /// Unknown names are ignored here and in SetSceneDone.
    /// </summary>
    public void SetSceneProgress(string loadingName, float progress)
    {
        if (scenes.ContainsKey(loadingName))
        {
            scenes[loadingName].SetProgress(progress);
        }
    }

    public void SetSceneDone(string loadingName)
    {
        if (scenes.ContainsKey(loadingName))
        {
            scenes[loadingName].SetDown(true);
        }
    }
}

public class LoadingState : SceneState
{
    private const string TEMP_DUNGEON_LEVEL_NAME = "ST";

    private string m_NextStateName;
    private string m_NextSceneName;
    private DungeonLoadingData m_CurrentLoadingData;
    public LoadingState(string name, string sceneName, GameApplication gameApplication)
    : base(name, sceneName, gameApplication)
    {
        // The message that update sends on completion comes back through this handler.
        GetGameApplication().messageService.RegisterListener(ENUM_MessageID.CHANGE_STATE, ChangeStateHandler);
    }

    public override void suspend()
    {
        Debug.Log("LoadingState.suspend");
        base.suspend();
    }

    public override void resume()
    {
        Debug.Log("LoadingState.resume");
        base.resume();
    }


    public override void begin()
    {
        StartDownload_LoadingScene();
    }

    public override void update()
    {
        base.update();
        if (CheckIsLoadOver())
        {
            // An empty next state name, as end leaves it, restarts the game instead of switching.
            if (m_NextStateName == "")
            {
                Project2App.instance.GameReStart();
            }
            else
            {
                ZalleNo.Log(MsgLv.ENUM_LoadTime, "切換State:" + m_NextStateName);
                GetGameApplication().messageService.SendAsynMessage(new LoadingStateMessage(ENUM_MessageID.CHANGE_STATE, this));
            }
        }
        foreach (LoadingRequest request in m_CurrentLoadingData.scenes.Values)
        {
            request.Isfinish();
        }
    }

    public override void end()
    {
        base.end();

        m_NextStateName = "";
        m_NextSceneName = "";
    }

    /// <summary>
    /// 切換到下一個場景
    /// </summary>
    public void SetNextSceneState(string nextStateName, string nextSceneName, object Param)
    {
        m_NextStateName = nextStateName;
        m_NextSceneName = nextSceneName;

        // Each call creates a fresh tracking object, dropping earlier requests, and queues only
        // the next scene.
        m_CurrentLoadingData = new DungeonLoadingData();
        m_CurrentLoadingData.AddSceneLoadingRequest(nextSceneName);
    }

    /// <summary>
    /// 開始下載讀取場景
    /// </summary>
    void StartDownload_LoadingScene()
    {
        SceneDataGenerator.DownLoadScene(m_SceneName, CB_UpdateDownload_LoadingScene_Progress);
    }

    /// <summary>
    /// 開始下載下一個場景
    /// </summary>
    void StartDownload_NextScene()
    {
        foreach (LoadingRequest request in m_CurrentLoadingData.scenes.Values)
        {
            SceneDataGenerator.DownLoadScene(request.loadingName, CB_UpdateDownload_NextScene_Progress);
        }
    }


    void Load_NextLevel()
    {
        ZalleNo.Log(MsgLv.ENUM_LoadTime, "載入主場景:" + m_NextSceneName);
        Application.LoadLevel(m_NextSceneName);

        // With more than one queued scene, only the first key other than the main scene, in
        // enumeration order, is loaded additively.
        if (m_CurrentLoadingData.scenes.Count > 1)
        {
            foreach (string key in m_CurrentLoadingData.scenes.Keys)
            {
                if (m_NextSceneName == key)
                {
                }
                else
                {
                    Debug.Log("要載入的副本場景:" + key);
                    Application.LoadLevelAdditive(key);
                    break;
                }
            }
        }


    }

    void CB_UpdateDownload_LoadingScene_Progress(string name, bool isDone, float progress, System.Object data)
    {
        // Other names or unfinished reports are ignored; the queued downloads start only once the
        // loading scene has been loaded.
        if (isDone && name == m_SceneName)
        {
            Application.LoadLevel(m_SceneName);
            StartDownload_NextScene();
        }
    }

    void CB_UpdateDownload_NextScene_Progress(string name, bool isDone, float progress, System.Object data)
    {
        m_CurrentLoadingData.SetSceneProgress(name, progress);
        if (isDone)
        {
            m_CurrentLoadingData.SetSceneDone(name);
        }
        if (m_CurrentLoadingData.IsLoadingFinish())
        {
            Load_NextLevel();
        }
    }

    void ChangeStateHandler(Message m)
    {
        this.tv.ChangeState(m_NextStateName);
    }

    bool CheckIsLoadOver()
    {
        if (m_CurrentLoadingData.IsLoadingFinish() == false)
        {
            return false;
        }
        // Finished downloads are not enough: the switch also waits until LoadLevel has completed.
        if (Application.isLoadingLevel)
        {
            return false;
        }

        return true;
    }


    protected override System.Collections.Generic.List<string> getRequireMusics()
    {
        return null;
    }

    Project2App GetGameApplication()
    {
        return this.tv as Project2App;
    }
}
