/*
 * Declares ArrowEffect as a Unity MonoBehaviour component that has no members.
 */
using UnityEngine;

namespace Robot
{
    public class ArrowEffect : MonoBehaviour
    {

    }
}
