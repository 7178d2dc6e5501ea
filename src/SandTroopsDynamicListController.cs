using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scrolling list of what the attacker used in a fight, shown on the summaries: troop guids, and
/// god powers as 10000 + template id. Each row is a cUI_CSMSandTroopsSlot.
/// </summary>
[System.Serializable]
public class SandTroopsDynamicListController : DynamicListController
{
    public List<int> m_DisplayData = new List<int>();
    public List<cUI_CSMSandTroopsSlot> m_SlotList = new List<cUI_CSMSandTroopsSlot>();

    public override int GetDisplayDataCount()
    {
        return m_DisplayData.Count;
    }

    public override void CreateListGraphics()
    {
        base.CreateListGraphics();
        // Rows made by an earlier call keep their slot; only new rows get one.
        foreach (Transform prefabObject in m_UnusedContentItems)
        {
            if (FindSlot(prefabObject) != null)
                continue;
            cUI_CSMSandTroopsSlot slot = new cUI_CSMSandTroopsSlot();
            slot.Init(prefabObject.gameObject, m_SlotList.Count);
            m_SlotList.Add(slot);
        }
    }

    protected override void CustomizeListObject(Transform contentRoot, int itemId)
    {
        base.CustomizeListObject(contentRoot, itemId);

        cUI_CSMSandTroopsSlot slot = FindSlot(contentRoot);
        if (slot != null && itemId >= 0 && itemId < m_DisplayData.Count)
            slot.SetData(m_DisplayData[itemId]);
    }

    cUI_CSMSandTroopsSlot FindSlot(Transform contentRoot)
    {
        return m_SlotList.Find(r => r.m_Button != null && r.m_Button.transform == contentRoot);
    }
}
