using GameFramework;

/// <summary>
/// Game state of the transfer scene between the city map and a battle. The scene's
/// GUISceneTransfer loads the level that Project2App.NextLevel names, and MapManager changes to
/// MainState or FightState once that map is built.
/// </summary>
public class SceneTransferState : SceneState
{
    public SceneTransferState(string name, string sceneName, GameApplication gameApplication)
    : base(name, sceneName, gameApplication)
    {}

    protected override System.Collections.Generic.List<string> getRequireMusics() { return null; }

    public override void begin()
    {
        base.begin();
        ZalleNo.Log(MsgLv.ENUM_LoadTime, "SceneTransferState: to " + Project2App.instance.NextLevel);
    }
}
