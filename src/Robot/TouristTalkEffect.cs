using DG.Tweening;
using UnityEngine;
namespace Robot
{
    public class TouristTalkEffect : MonoBehaviour
    {
    }
}
