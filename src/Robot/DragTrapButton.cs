/*
 * Declares DragTrapButton as a DragBuildingButton subclass that adds no members of its own.
 */
using UnityEngine;

namespace Robot
{
    public class DragTrapButton : DragBuildingButton
    {

    }
}
