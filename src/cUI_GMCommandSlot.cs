/*
 * Holds the widgets of one GM command row. Init finds the text meshes under ButtonGraphic and
 * fills placeholder labels, and SetData replaces them with a command's name, parameter and
 * description.
 */
using UnityEngine;

public class cUI_GMCommandSlot
{
	public tk2dUIItem m_Base;
    public tk2dTextMesh m_TextCommand;
    public TextMesh m_TextParameter;
    public TextMesh m_TextDescription;

    public S_GMCommand m_GMCommand;
	public int m_SlotGUID;
	
	public void Init(GameObject GameObjectParent)
	{
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
        m_Base.SetIgnoreLock(true);
		
        m_TextCommand = GameObjectParent.transform.Find("ButtonGraphic/TextCommand").GetComponent<tk2dTextMesh>();
        m_TextCommand.text = "GM Command";
        m_TextParameter = GameObjectParent.transform.Find("ButtonGraphic/TextParameter").GetComponent<TextMesh>();
        m_TextParameter.text = "Parameter";
        m_TextDescription = GameObjectParent.transform.Find("ButtonGraphic/TextDescription").GetComponent<TextMesh>();
        m_TextDescription.text = "Description";
	}
	
	public void SetData(S_GMCommand Command)
	{
        // A null command leaves both the row and m_GMCommand as they were.
        if (Command == null)
            return;

        m_GMCommand = Command;

        m_TextCommand.text = m_GMCommand.Command;
        m_TextParameter.text = m_GMCommand.Parameter;
        m_TextDescription.text = m_GMCommand.Description;
    }
}
