using UnityEngine;

namespace Robot
{
    // Button dragged to place a building; base of DragTrapButton. No code calls a member of either; they are scene components.
    public class DragBuildingButton : MonoBehaviour
    {
    }
}
