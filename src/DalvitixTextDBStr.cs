/*
 * Fills this object's text components with a string looked up by DBStrID through GameDataDB.StrID.
 * SetText writes to each supported text component it finds, then asks the outline and shadow
 * helpers to resync their copies.
 */
using TMPro;
using UnityEngine;

public class DalvitixTextDBStr : MonoBehaviour
{
    public int DBStrID = -1;

    [ContextMenu("reloadText")]
    void Start()
    {
        // Negative IDs, including the default -1, leave the existing text untouched.
        if (DBStrID < 0)
        {
            return;
        }
        string str = GameDataDB.StrID(DBStrID);
        SetText(str);
    }

    void SetText(string textContent)
    {
        SmartTextMesh stm = GetComponent<SmartTextMesh>();
        if (null != stm)
        {
            stm.UnwrappedText = textContent;
            stm.NeedsLayout = true;
        }

        TextMesh tm = GetComponent<TextMesh>();
        if (null != tm)
        {
            tm.text = textContent;
        }
        TextMeshPro tmp = GetComponent<TextMeshPro>();
        if (null != tmp)
        {
            tmp.text = textContent;
        }
        // This runs after the TextMesh text is set, because the helpers copy the base text. Doing
        // it earlier would leave the copies showing the old string.
        DalvitixOutlineText mot = GetComponent<DalvitixOutlineText>();
        if (null != mot)
        {
            mot.UpdateFont();
        }
        DalvitixShadowText mst = GetComponent<DalvitixShadowText>();
        if (null != mst)
        {
            mst.UpdateFont();
        }
    }
}
