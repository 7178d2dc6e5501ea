using UnityEngine;

namespace Robot
{
    // 2017/07/08 由於要上傳遊戲到AppStore
    // Apple審核的時候會要求審查人員拔網路線
    // 但直接拔網路線可能會發生LOG System重啟
    // 造成Apple給出"遊戲閃退"的評語而導致審核不過
    public class DragFireworks : MonoBehaviour
    {
    }
}
