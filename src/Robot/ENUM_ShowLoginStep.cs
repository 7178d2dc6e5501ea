/*
 * Orders the login steps shown to the player, from BeginLogin through the policy server steps to
 * the game server steps, with Max counting all eleven.
 */
using Robot;

namespace Robot
{
    public enum ENUM_ShowLoginStep
    {
        BeginLogin = 0,
        Policy_Connect = 1,
        Policy_Success = 2,
        Policy_Version = 3,
        Policy_WorldInfo = 4,
        GameServer_Connect = 5,
        GameServer_Success = 6,
        GameServer_AccountInfo = 7,
        GameServer_GameObjID = 8,
        GameServer_RoleBaseData = 9,
        GameServer_RoleDataFinish = 10,
        Max = 11
    }
}
