/*
 * Slide-in menu for picking a mood and sending it. A mood button records the chosen id, highlights
 * the pick, closes the menu and shows the chosen icon. The toggle button opens or closes the menu
 * and saves that state in the game system data. SetMenuPosition starts a coroutine that slides the
 * panel along x between 120 and -120. SendMood hides the panel, after which ShowPanel refuses to
 * reopen it, and sends the id unless none was chosen or a replay is playing.
 */
using UnityEngine;
using System.Collections;

public class MoodMenu : MonoBehaviour {

	public tk2dUIItem m_OpenMenuButton;
	public GameObject[] m_MoodList;
	public int m_ChooseMoodID;
	private GameObject m_LastLight;

	private float m_MoodOpenEffectTime = 0.45f;

	public GameObject m_ChooseMoodShow;
	private bool m_IsOpenMood;
	private bool m_IsSendMood;

	void Awake()
	{
		m_ChooseMoodShow.SetActive(false);
	}

	// Use this for initialization
	void Start () 
	{
		for (int i = 0; i < m_MoodList.Length; ++i)
		{
			m_MoodList[i].transform.Find("Button").GetComponent<tk2dUIItem>().OnClickUIItem += SetMoodClick;
		}

		m_OpenMenuButton.OnClickUIItem += OnOpenMenuOpenClick;

		m_IsOpenMood = Project2App.instance.m_GameDataManager.m_GameSystemData.OpenMoodMenu;
        // If the menu is restored as open it slides in; if restored as closed it snaps into place
        // without animation.
        bool needMove = m_IsOpenMood;//如果開啟的話, 需要移動
        SetMenuPosition(m_IsOpenMood, needMove);
	}

	public void ShowPanel()
	{
		if (m_IsSendMood)
		{
			return;
		}

		gameObject.SetActive(true);
	}

	private void SetMoodClick(tk2dUIItem clickedUIItem)
	{
		// The id comes from the parent's name after the first underscore: Mood_3 gives 3 and the
		// icon Icon_emotions_3. A name without an underscore followed by a number throws.
		int index = int.Parse(clickedUIItem.transform.parent.name.Split('_')[1]);
        ZalleNo.Log(MsgLv.ENUM_Mood, "按到的Index = {0}", index);
		m_ChooseMoodID = index;


		// Only one Light highlight is on at a time.
		if (m_LastLight != null)
		{
			m_LastLight.SetActive(false);
		}

		m_LastLight = clickedUIItem.transform.Find("Light").gameObject;
		m_LastLight.SetActive(true);

        m_IsOpenMood = false;
        SetMenuPosition(m_IsOpenMood);
		

		string iconString = string.Format("Icon_emotions_{0}", index);
		m_ChooseMoodShow.transform.Find("Icon").GetComponent<tk2dSprite>().SetSprite(iconString);
	}

	private void OnOpenMenuOpenClick(tk2dUIItem clickedUIItem)
	{
		m_IsOpenMood = !m_IsOpenMood;
		Project2App.instance.m_GameDataManager.m_GameSystemData.OpenMoodMenu = m_IsOpenMood;
        SetMenuPosition(m_IsOpenMood);
		Project2App.instance.m_GameDataManager.SaveData();
	}

	public void SendMood()
	{
		gameObject.SetActive(false);
		m_IsSendMood = true;

		// 0 means no mood was picked; the panel still counts as sent.
		if (m_ChooseMoodID == 0)
		{
			return;
		}

		if (Project2App.instance.combatManager.IsReplayMode)
		{
			return;
		}

        S_CombatData combatData = Project2App.instance.combatManager.GetCombatData();
        JsonSlot_Combat.SendMood(combatData.combatDBID, combatData.defRoleDBID, m_ChooseMoodID);
        Project2App.instance.m_CombatHistoryManager.UpdateAtkCombatMood(combatData.combatDBID, m_ChooseMoodID);
	}

    private void SetMenuPosition(bool isOpen , bool needShowEffect = true)
    {
		if (m_ChooseMoodID == 0)
		{
			m_ChooseMoodShow.SetActive(false);
		}
		else
		{
			// The chosen icon shows only while the menu is closed and a mood has been picked.
			m_ChooseMoodShow.SetActive(!isOpen);
		}

        float startX;
        if (isOpen)//open menu
        {
            startX = 120f;
        }
        else//close menu
        {
            startX = -120f;
        }
        // Opening moves from 120 to -120, closing from -120 to 120.
        StartCoroutine(MoodMoveEffect(startX, startX * -1f, m_MoodOpenEffectTime, needShowEffect));
    }

    private IEnumerator MoodMoveEffect(float startX, float endX, float needTime, bool needShowEffect)
    {
        float distanceSpace = endX - startX;
        // Going from 120 to -120 over 0.45 s gives about -533 units per second, scaled by frame
        // time.
        float speed = distanceSpace / needTime;
        transform.localPosition = new Vector3(startX, -160f, -250f);

        float nowTime = 0;
        while (nowTime <= needTime && needShowEffect)
        {
            float moveSpaceX = speed * Time.deltaTime;
            transform.localPosition += new Vector3(moveSpaceX, 0, 0);
            nowTime += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact end; this also covers needShowEffect false, where the loop never
        // runs.
        transform.localPosition = new Vector3(endX, -160f, -250f);
    }
}
