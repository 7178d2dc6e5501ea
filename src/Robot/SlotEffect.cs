using UnityEngine;
using Spine;
using Spine.Unity;
using MsgPack.Serialization;

namespace Robot
{
    public class SlotEffect : MonoBehaviour
    {

    }
}
