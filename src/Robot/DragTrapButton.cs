using DoozyUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Robot
{
    public class DragTrapButton : DragBuildingButton
    {

    }
}
