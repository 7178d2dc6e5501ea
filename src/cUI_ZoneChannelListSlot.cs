/*
 * Subclass of cUI_ChannelMessageSlot that adds only an empty Start and a parameterless
 * constructor.
 */
using UnityEngine;
using TMPro;

public class cUI_ZoneChannelListSlot : cUI_ChannelMessageSlot
{
    void Start()
    {
        
    }

	public cUI_ZoneChannelListSlot() {}
}
