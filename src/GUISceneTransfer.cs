/*
 * Runs a loading screen while the next level loads additively in the background. Start sets up an
 * animated "Loading" label (unless a map-expand transfer is under way), unloads the current
 * background textures, shows a first tip and starts LoadLevel_CR. That coroutine begins the async
 * load with scene activation held back, and Update releases activation once progress reaches 0.9.
 * Tips are re-picked on each mouse press or Next button press and are filtered by castle level. A
 * picked tip either names a citizen whose sprite is then loaded, or causes a one-time random pick
 * of a high-star citizen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUISceneTransfer : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the instance that awoke last is the one returned by instance.
	/// </summary>
	protected static GUISceneTransfer _instance;

    private List<string> m_Messages = new List<string>();	
	/// <summary>
	/// Non-null only from the start of the load until Update allows activation, so Update acts on
	/// it once.
	/// </summary>
	private AsyncOperation async;
	private float m_LoadingBeginTime;//遊戲開始載入時間

	public	SmartTextMesh	m_TipText;
	public	tk2dUIItem		m_NextButton;
	public	TextMesh		m_NextBtnText;
	public	TMPro.TextMeshPro		m_MessageText;
	/// <summary>
	/// Position in m_Messages of the next label to show; wraps to 0.
	/// </summary>
	private	int				m_MessageIndex = 0;
	public	TMPro.TextMeshPro		m_CenterMessageText;
	public	GameObject      m_SceneTransfer;
	public	GameObject		m_TipsContainer;
	public	tk2dSpriteFromTexture		m_CitizenIcon;
	/// <summary>
	/// Once set, RandomShowCitizenIcon returns at once, so the random citizen is picked at most
	/// once per screen.
	/// </summary>
	bool		m_ChangeCitizenIconFlag;
	/// <summary>
	/// A position in the tip list that UpdateTip rebuilds on each call, not a tip id; -1 lets the
	/// first pick be anything.
	/// </summary>
	private	int				m_LastTipIndex = -1;

	public static GUISceneTransfer instance
	{
		get
		{
			return _instance;
		}
	}

	protected virtual void Awake()
	{
		_instance = this;

	}

	void Start()
	{
		GameObject.Find("tk2dCamera").GetComponent<tk2dCamera>();

		if(!Project2App.instance.MapExpandTransferFlag){
			m_Messages.Add("Loading");
			m_Messages.Add("Loading .");
			m_Messages.Add("Loading ..");
			m_Messages.Add("Loading ...");
			// Shows the four strings in turn every 0.1 seconds, which animates the trailing dots.
			InvokeRepeating("UpdateMessageText", 0.0001f, 0.1f);		

			m_CenterMessageText.gameObject.SetActive(false);
		}
		
		UpdateTip();
		
		m_NextButton.gameObject.SetActive(false);
		m_NextBtnText.text = "Next";
		m_NextButton.OnClickUIItem += OnClickNextButton;
		Project2App.instance.m_TextureManager.UnLoadTexture(Project2App.instance.BackgroundTextureName + "_back");
		Project2App.instance.m_TextureManager.UnLoadTexture(Project2App.instance.BackgroundTextureName + "_front");

		// Hidden here, then ShowMessage turns them back on according to the flags; the message
		// text always ends up active.
		m_TipsContainer.SetActive(false);
		m_MessageText.gameObject.SetActive(false);
		ShowMessage();
		StartCoroutine(LoadLevel_CR());
	}

	void RandomShowCitizenIcon()
	{
		if (m_ChangeCitizenIconFlag)
			return;
		m_ChangeCitizenIconFlag = true;

		GameDataDB.CitizenDB.ResetByOrder();
		int citizenCount = GameDataDB.CitizenDB.GetDataSize();
		List<S_Citizen_Tmp> addDatas = new List<S_Citizen_Tmp>();
		S_Citizen_Tmp citizenTmp = null;
		for (int i = 0; i < citizenCount; i++)
		{
			citizenTmp = GameDataDB.CitizenDB.GetDataByOrder();
			// Keeps only citizens of star level 4 or more that are not of the STUFF type.
			if (citizenTmp.StarLV >= 4 && citizenTmp.Type != ENUM_CitizenType.ENUM_CitizenType_STUFF)
				addDatas.Add(citizenTmp);
		}

		int  orderIndex = Random.Range(0, addDatas.Count);
		citizenTmp = addDatas[orderIndex];
		string spriteName = SpriteHelper.GetCitizenWholeSpriteName(citizenTmp.ResID, citizenTmp.StarLV);
		// Hidden until the preload callback SetTexture builds the sprite and shows it again.
		m_CitizenIcon.gameObject.SetActive(false);		
		Project2App.instance.m_TextureManager.DoPreLoadTexture(spriteName, SetTexture);
	}

	void SetTexture( Texture texture)
	{
		m_CitizenIcon.Create( tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture);
				
		m_CitizenIcon.gameObject.SetActive(true);	
	}

	void ShowMessage(){
		if(Project2App.instance.MapExpandTransferFlag){
			m_CenterMessageText.gameObject.SetActive(true);
			m_CenterMessageText.text = GameDataDB.StrID(1027);
		}
		
		// Tips are shown only once the opening battle has been played.
		m_TipsContainer.SetActive((Project2App.instance.m_GameDataManager.m_GameSystemData.IsOpenningBattlePlayed ? true : false));

		m_MessageText.gameObject.SetActive(true);
	}

	void Update()
	{
		// While allowSceneActivation is false, Unity holds progress at 0.9; setting it true lets
		// the scene finish, and clearing async stops the log from repeating.
		if (async != null && async.progress >= 0.9f){
			ZalleNo.Log(MsgLv.ENUM_LoadTime,"關卡載入完成, 所耗時間: " + (Time.realtimeSinceStartup - m_LoadingBeginTime));
			async.allowSceneActivation = true;
			async = null;
		}
		// Any left click or touch shows a new tip.
		if (Input.GetMouseButtonDown(0) == true)
		{
		UpdateTip();
        }
	}

	void UpdateMessageText()
	{
		m_MessageText.text = m_Messages[m_MessageIndex];
		
		m_MessageIndex++;
		if(m_MessageIndex >= m_Messages.Count)
		{
			m_MessageIndex = 0;
		}
		
	}
	
	IEnumerator LoadLevel_CR()
	{
		ZalleNo.Log(MsgLv.ENUM_LoadTime,"關卡載入開始");
		m_LoadingBeginTime = Time.realtimeSinceStartup;
		switch (Project2App.instance.NextLevel)
		{
			case ENUM_Level.ENUM_Level_Manage:
				async = Application.LoadLevelAdditiveAsync("Main");
				break;
			case ENUM_Level.ENUM_Level_Combat:
				Project2App.instance.combatManager.PreLoadAllCitizen(false);

				async = Application.LoadLevelAdditiveAsync("Fight");
				break;
		}

		// Held back so that activation happens only when Update allows it.
		async.allowSceneActivation = false;
		yield return async;
	}

	void OnClickNextButton( tk2dUIItem uiItem)
	{
		// Passing true keeps only tips without a citizen (TmpID -1) and leaves the icon as it is.
		UpdateTip(true);
	}


	void UpdateTip( bool filterCitizen = false)
	{
		List<S_LoadingTip_Tmp> sortDatas = new List<S_LoadingTip_Tmp>();
		// Before the opening battle the level stays 1; afterwards it is the castle level.
		int level = 1;
		if( Project2App.instance.m_GameDataManager.m_GameSystemData.IsOpenningBattlePlayed)
		{
			level = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
		}

		int tipCount = GameDataDB.LoadingTip.GetDataSize();
		GameDataDB.LoadingTip.ResetByOrder();
		for (int i = 0; i < tipCount; i++)
		{
			S_LoadingTip_Tmp tipTmp = GameDataDB.LoadingTip.GetDataByOrder();
			// For example, at castle level 5 a tip with EnableLv 3 and DisableLv 8 qualifies,
			// while one with EnableLv 6 does not.
			if ((level >= tipTmp.EnableLv) && (level <= tipTmp.DisableLv))
			{
				if( filterCitizen && tipTmp.TmpID != -1)
					continue;
				sortDatas.Add(tipTmp);
			}
		}
		int  orderIndex;
		do
		{
			orderIndex = Random.Range(0, sortDatas.Count);
		}while( orderIndex == m_LastTipIndex && sortDatas.Count > 1);
		m_LastTipIndex = orderIndex;
		m_TipText.UnwrappedText = sortDatas[orderIndex].Text_CH;
		m_TipText.NeedsLayout = true;
		m_TipText.ForceUpdate();
		if( !filterCitizen)
		{
			// A TmpID of -1 means the tip names no citizen, so a random high-star citizen is shown
			// instead.
			int chaTmpId = sortDatas[orderIndex].TmpID;
			if( chaTmpId != -1)
			{
				S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData( chaTmpId);
				if (citizenTmp == null)
				{
					WelriNia.DebugErrorLogForUnityEditor("取不到居民樣板:" + chaTmpId);
					return;
				}
				string spriteName = SpriteHelper.GetCitizenWholeSpriteName(citizenTmp.ResID, citizenTmp.StarLV);
				m_CitizenIcon.gameObject.SetActive(false);		
				Project2App.instance.m_TextureManager.DoPreLoadTexture(spriteName, SetTexture);
			}
			else
			{
				RandomShowCitizenIcon();
			}
		}
	}
}
