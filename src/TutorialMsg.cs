/*
 * Sets this object's TextMesh to string-table entry m_MsgID on start.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialMsg : MonoBehaviour
{
    public int m_MsgID;

    void Start () {
        transform.GetComponent<TextMesh>().text = GameDataDB.StrID(m_MsgID);
    }
}
