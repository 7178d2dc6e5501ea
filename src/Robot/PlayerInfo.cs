using UnityEngine;

namespace Robot
{
    /// <summary>
    /// A player-info panel of the hot-update scene (cool-down, resources, toolbar, summon) that
    /// PrefabManager holds.
    /// </summary>
    public class PlayerInfo : MonoBehaviour
    {
    }
}
