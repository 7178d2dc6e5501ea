/*
 * Declares RenderSetting as a Unity MonoBehaviour component with no members.
 */
using UnityEngine;

namespace Robot
{
    public class RenderSetting : MonoBehaviour
    {
    }
}
