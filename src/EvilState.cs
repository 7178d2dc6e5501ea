/*
 * Displays the role's evil-state countdown and status, reading evilStateData from the role system
 * every frame. Update works out the time left against Time.realtimeSinceStartup and switches the
 * shared state from ReadyToEvil to Evil when it runs out. ShowEvilState then toggles the ready and
 * evil objects to match. While the component is enabled, the role data can also trigger that
 * refresh through m_ShowEvilStateAction. A button shows a prompt while it is held down.
 */
using UnityEngine;
using TMPro;

public class EvilState : MonoBehaviour {

	//==========================================================================
	public GameObject m_ReadyToEvilObj;

	public GameObject m_EvilObj;

	public GameObject m_PromptObj;

	public tk2dUIItem m_OpenPromptButton;

	public TextMeshPro m_LastTimeToEvilMsg;

	private float m_TurnToEvilEndTime;
	//==========================================================================

	void Awake()
	{
		// The prompt is visible only between press and release.
		m_OpenPromptButton.OnDownUIItem    += ShowPrompt;
		m_OpenPromptButton.OnReleaseUIItem += ClosePrompt;
	}

	// Use this for initialization
	void Start () 
	{
		m_PromptObj.SetActive(false);
	}
	
	void OnEnable ()
	{

		// Subscribes and then refreshes at once, so the display is right before the first Update;
		// OnDisable removes the same handler.
		Project2App.instance.roleSystem.GetRoleData().evilStateData.m_ShowEvilStateAction += ShowEvilState;
		ShowEvilState();
	}

	private void OnDisable()
	{
		Project2App.instance.roleSystem
			.GetRoleData().evilStateData.m_ShowEvilStateAction -= ShowEvilState;
	}

	// Update is called once per frame
	void Update () 
	{
		EvilStateData evilStateData = Project2App.instance.roleSystem.GetRoleData().evilStateData;

		float realIntervalSec = Time.realtimeSinceStartup ;//私下紀錄的所有閒置時間 realTimeSinceStartup 由於要和開啟程式相比 , 故不用發送訊息，實時更新時間
		// fTurnToEvilEndTime must be on the realtimeSinceStartup clock: an end of 500 at time
		// 410.6 leaves 89.4 s, which is shown as 89.
		float lastTimeSec = evilStateData.fTurnToEvilEndTime - realIntervalSec; //只剩下估計的來回時間
		//倒數結束
		if (lastTimeSec <= 0)
		{
			if (evilStateData.emEvilState == ENUM_EvilState.ENUM_EvilState_ReadyToEvil)
			{
				// Writes the shared role data, not just the UI.
				evilStateData.emEvilState = ENUM_EvilState.ENUM_EvilState_Evil;
				m_ReadyToEvilObj.SetActive(false);
				m_EvilObj.SetActive(true);
			}
		}
		else
		{
            m_LastTimeToEvilMsg.text = string.Format(GameDataDB.StrID(1070), WelriNia.TimeSpanToString((long)lastTimeSec));
		}

		ShowEvilState();

	}

	public void ShowEvilState()
	{
		EvilStateData evilStateData = Project2App.instance.roleSystem.GetRoleData().evilStateData;

		if (evilStateData.emEvilState == ENUM_EvilState.ENUM_EvilState_ReadyToEvil)
		{
			m_ReadyToEvilObj.SetActive(true);
			m_EvilObj.SetActive(false);
		}
		else if (evilStateData.emEvilState == ENUM_EvilState.ENUM_EvilState_Evil)
		{
			m_EvilObj.SetActive(true);
			m_ReadyToEvilObj.SetActive(false);
		}
		else
		{
			m_ReadyToEvilObj.SetActive(false);
			m_EvilObj.SetActive(false);
		}


	}

	private void ShowPrompt(tk2dUIItem clickedUIItem)
	{
		m_PromptObj.SetActive(true);
	}

	private void ClosePrompt(tk2dUIItem clickedUIItem)
	{
		m_PromptObj.SetActive(false);
	}

}
