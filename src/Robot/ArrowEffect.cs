using DoozyUI;
using MTAssets.EasyMinimapSystem;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Robot
{
    public class ArrowEffect : MonoBehaviour
    {

    }
}
