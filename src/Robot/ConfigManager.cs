using UnityEngine;

namespace Robot
{
    /// <summary>
    /// The configuration component that PrefabManager and GameModule refer to. No code of this
    /// module reads a setting from it yet.
    /// </summary>
    public class ConfigManager : MonoBehaviour
    {
    }
}
