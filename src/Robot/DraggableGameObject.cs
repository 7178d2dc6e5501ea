using UnityEngine;

namespace Robot
{
    // Object that can be dragged in the scene; PrefabManager holds the golem ones as inspector
    // references (golem_Lobby, golem_Building_Buy, ...). No code calls a member.
    public class DraggableGameObject : MonoBehaviour
    {
    }
}
