/*
 * Decides at login whether the player should pick a Google email, and runs that choice.
 * CheckNeedShowMenu collects the device's Google emails into m_EmailDataList as ASK entries. It
 * queries the first email directly and the rest from a coroutine once the policy server is
 * connected. RetrieveAccountResult takes each server answer. Once no entry is still ASK, it passes
 * the candidates to the list controller and either commits a single one or shows the menu.
 * DetermineCurrentEmail saves the choice, and every Close asks LoginState to retrieve the account
 * again.
 */
using PastelStudios.Unity.Plugin;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
//Prefab
[PrefabAttribute("Prefabs/HUD/Menu/EmailChooseMenu")]
//Menu
public class EmailChooseMenu : Singleton<EmailChooseMenu>
{
   

	#region General Member
	public tk2dUIItem m_CloseButton;
	public tk2dUIItem m_OpenEmailListButton;
	public tk2dUIItem m_OkButton;
	public tk2dUIItem m_CancelButton;

	public GameObject m_EmailListObj;
	public TextMesh m_CurrentEmailText;

	public SmartTextMesh m_TitleText;
	public GameObject m_MenuObj;
	/// <summary>
	/// Email currently highlighted; EmailInfoSlot compares rows against it to light the matching
	/// one, and DetermineCurrentEmail uses it as the key into m_EmailDataList.
	/// </summary>
	public string m_CurrentEmail;

	/// <summary>
	/// Highlight object of the chosen row; SetNowLightObj turns the previous one off so only one
	/// row stays lit.
	/// </summary>
	private GameObject m_NowLight;

	public PlayerEmailListController m_PlayerEmailListController;

	/// <summary>
	/// When true, GetPlayerEmailList appends fixed extra entries after the device accounts.
	/// </summary>
	public bool isTest = false;

	#endregion
	protected virtual void Awake()
	{
		
	}
	private void Start()
	{
		InitPos();
		// Close and Cancel both go through CloseMenu, which saves the skip flag; OK commits
		// m_CurrentEmail; the list button toggles the dropdown.
		m_CloseButton.OnClickUIItem += CloseMenu; 
		m_CancelButton.OnClickUIItem += CloseMenu;
		m_OpenEmailListButton.OnClickUIItem += ChangeEmailListEnable;
		m_OkButton.OnClickUIItem += DetermineCurrentEmail;
	}
	private void Update()
	{
		
	}
	public override void Open()
	{
		//有初始化到
		base.Open();
		// Moves the whole hierarchy to the GUI layer. Menu and dropdown stay hidden until
		// InitEmailData activates m_MenuObj after all server answers are in.
		WelriNia.ChangeLayersRecursively(transform, "GUI");
		m_PlayerEmailListController.m_ScrollableArea.OnScroll += m_PlayerEmailListController.OnScroll;
		m_MenuObj.SetActive(false);
		m_EmailListObj.SetActive(false);
	}
	public override void OpenEX()
	{
		base.OpenEX();
	}
	public override void Close()
	{
		//有初始化到
		base.Close();
		// Resets scale, then asks LoginState to retrieve the account, so closing this menu always
		// continues the login flow.
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        ((LoginState)Project2App.instance.GetGameStateByName("LoginState")).TryToRetrieveAccount();
    }
	/// <summary>
	/// Unlike Close, this skips the scale reset and the account retrieval.
	/// </summary>
	public override void CloseEX()
	{
		//由外而內呼叫的Close
		base.Close();
	}
	private void CloseMenu(tk2dUIItem clickedUIItem)
	{
		// Saving m_PassChooseNow makes CheckNeedShowMenu return false on later launches.
		Project2App.instance.m_GameDataManager.m_GameSystemData.m_PassChooseNow = true;
		Project2App.instance.m_GameDataManager.SaveData();
		Close();
	}
	
	private void ChangeEmailListEnable(tk2dUIItem clickedUIItem)
	{
		// Toggles on the current state; hiding returns at once, while showing builds the row
		// graphics the first time, guarded by m_Created.
		bool currentEnable = m_EmailListObj.activeInHierarchy;
		m_EmailListObj.SetActive(!currentEnable);
		if (currentEnable) return;

		//是 Enable 才會執行
		if (!m_PlayerEmailListController.m_Created)
		{
			m_PlayerEmailListController.CreateListGraphics();
			m_PlayerEmailListController.UpdateListGraphics();
		}
	}

	/// <summary>
	/// Returns true only when it started the flow: no saved choice, no bound Google OpenID, no skip
	/// flag, and at least one Google email on the device.
	/// </summary>
	public bool CheckNeedShowMenu()
	{
		//如果已經有選過的Email 就不用顯示
		if (!string.IsNullOrEmpty(Project2App.instance.m_GameDataManager.m_GameSystemData.ChooseGoogleEmail))
		{
			return false;
		}
		//如果已經有綁定openID 也不用顯示
		if (!string.IsNullOrEmpty(Project2App.instance.m_GameDataManager.m_GameSystemData.BindGoogleOpenID))
		{
			Debug.Log("--------- Email偵測系統：已經有綁定帳號了 BindGoogleOpenID = " + Project2App.instance.m_GameDataManager.m_GameSystemData.BindGoogleOpenID);
			return false;
		}
		if (Project2App.instance.m_GameDataManager.m_GameSystemData.m_PassChooseNow)
		{
			return false;
		}
		//1. 抓玩家端的EmailList
		m_EmailDataList.Clear();
		List<string> emailList = GetPlayerEmailList();
		string currentEmail = "";
		for (int i = 0; i < emailList.Count; i++)
		{
			EmailData emailData = new EmailData();
			emailData.email = emailList[i];
			emailData.emailState = ENUM_EMAIL_DATA_STATE.ASK;
			m_EmailDataList.Add(emailData.email, emailData);
			if (i == 0) currentEmail = emailData.email;
		}
		if (m_EmailDataList.Count == 0)
		{
			ZalleNo.Log(MsgLv.ENUM_AreaSys, "--------- Email偵測系統：偵測不到合適的Email");
			return false;
		}
		//2. 向server 詢問每個Email是否有 OpenID 對應
		Project2App.instance.TryToRetrieveAccount(ENUM_OpenIDType.ENUM_OpenID_Google, currentEmail);
		OpenEX();
		StartCoroutine(WaitTimeToAskRetrieveAccount());
		return true;
	}
	/// <summary>
	/// Yields a frame at a time until the policy server connects, then queries every entry except
	/// the first value enumerated.
	/// </summary>
	IEnumerator WaitTimeToAskRetrieveAccount()
	{
		while (!Project2App.instance.serverSevice.IsConnectToPolicyServer())
		{
			yield return null;
		}
		int index = 0;
		foreach (var value in m_EmailDataList.Values)
		{
			index++;
			if (index == 1) continue;
			JsonSlot_ClientLogin.RetrieveAccount_FromPolicyServer(ENUM_OpenIDType.ENUM_OpenID_Google, value.email);
			Debug.Log("-------------------------------------Policy連上了 詢問 Email " + value.email);
		}
	}
	/// <summary>
	/// Keeps only accounts whose type is "com.google"; other account types are logged and dropped.
	/// </summary>
	List<string> GetPlayerEmailList()
	{
		List<string> emailListToReturn = new List<string>();
		List<Account> getAcc;
        getAcc = AndroidAccountReader.getAccountEmails();
        for (int i = 0; i < getAcc.Count; i++)
		{
			string email = getAcc[i].getEmail();
			string type = getAcc[i].getType();

            Debug.Log("---------- Email:" + email);
            Debug.Log("---------- Type:" + type);
            if (type == "com.google")
			{
				emailListToReturn.Add(email);
			}
		}

		if (isTest)
		{
			emailListToReturn.Add("tester.one@mail.example");emailListToReturn.Add("tester.two@mail.example");emailListToReturn.Add("a14");
		}
		return emailListToReturn;
	}
	/// <summary>
	/// Called by row clicks and by InitEmailData; it also closes the dropdown.
	/// </summary>
	public void SetCurrentEmail(string currentEmail)
	{
		m_CurrentEmail = currentEmail;
		m_CurrentEmailText.text = currentEmail;
		m_EmailListObj.SetActive(false);
	}
	public void SetNowLightObj(GameObject nowLight)
	{
		if (this.m_NowLight != null)
		{
			this.m_NowLight.SetActive(false);
		}
		this.m_NowLight = nowLight;
		this.m_NowLight.SetActive(true);
	}
	/// <summary>
	/// OK handler, also called with null by InitEmailData when there is a single candidate. An
	/// unknown email logs an error and saves nothing. A CAN_RETRIEVE email clears the stored
	/// AccountName, and a recorded Facebook ID forces Facebook as the login OpenID. The choice is
	/// saved before Close triggers retrieval.
	/// </summary>
	private void DetermineCurrentEmail(tk2dUIItem clickedUIItem)
	{
		if (!m_EmailDataList.ContainsKey(m_CurrentEmail))
		{
			Debug.LogError(" 錯誤 查無此 Eamil" + m_CurrentEmail);
			return;
		}
		if (m_EmailDataList[m_CurrentEmail].emailState == ENUM_EMAIL_DATA_STATE.CAN_RETRIEVE)
		{
			//舊玩家首次選擇舊信箱 須把角色名字清空
			Project2App.instance.m_GameDataManager.m_GameSystemData.AccountName = "";
		}
		
		//如果有FB，強制要登入FB
		if (!string.IsNullOrEmpty(m_EmailDataList[m_CurrentEmail].openID_FB))
		{
			Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID = ENUM_OpenIDType.ENUM_OpenID_Facebook;
			ZalleNo.Log(MsgLv.ENUM_Login, "有FB綁定 = {0}，設定讓登入時登入FB ", m_EmailDataList[m_CurrentEmail].openID_FB);
		}


		Project2App.instance.m_GameDataManager.m_GameSystemData.ChooseGoogleEmail = m_CurrentEmail;
		Project2App.instance.m_GameDataManager.SaveData();
		ZalleNo.Log(MsgLv.ENUM_Login, "-------- 選擇了 email " + m_CurrentEmail);

		Close();
	}
	/// <summary>
	/// Server callback for one email. An email not in the table goes straight to the login process.
	/// </summary>
	public void RetrieveAccountResult(string email,string openID_FB, bool isSuccess)
	{
		if (!m_EmailDataList.ContainsKey(email))
		{
			//直接走登入流程 不繼續切換成別的信箱登入
			Debug.Log("  查無此 Eamil 直接走登入流程" + email);
			((LoginState)Project2App.instance.GetGameStateByName("LoginState")).LoginProcess();
			return;
		}
		// Facebook ID is stored before the state check, so it is kept for every known email.
		m_EmailDataList[email].openID_FB = openID_FB;//記錄 FB ID
		EmailData emailData = m_EmailDataList[email];
		Debug.Log($"------------------------------------ 詢問結果回傳 email {email}, 狀態 =  {emailData.emailState.ToString()}, openID_FB = {openID_FB}, 是否成功 =  {isSuccess} ");
		// An email already resolved to CAN_RETRIEVE hands off to the role system on success or the
		// login process otherwise; NEW goes straight to login.
		if (emailData.emailState == ENUM_EMAIL_DATA_STATE.CAN_RETRIEVE)
		{
			if (isSuccess)
			{
				Project2App.instance.roleSystem.OnRetrieveAccountSuccess(ENUM_OpenIDType.ENUM_OpenID_Google);
			}
			else 
			{
				((LoginState)Project2App.instance.GetGameStateByName("LoginState")).LoginProcess();
			}

			return;
		}
		else if (emailData.emailState == ENUM_EMAIL_DATA_STATE.NEW)
		{
			((LoginState)Project2App.instance.GetGameStateByName("LoginState")).LoginProcess();
			return;
		}
		else if (emailData.emailState == ENUM_EMAIL_DATA_STATE.ASK)
		{
			// A pending ASK becomes CAN_RETRIEVE on success or NEW on failure, and the code then
			// checks whether all answers are in.
			if (isSuccess)
			{
				emailData.emailState = ENUM_EMAIL_DATA_STATE.CAN_RETRIEVE;
			}
			else
			{
				emailData.emailState = ENUM_EMAIL_DATA_STATE.NEW;
			}
			m_EmailDataList[email] = emailData;
		}



		List<string> newEmailList = new List<string>();
		List<string> cantRetrieveAccountList = new List<string>();
		// Returns while any entry is still ASK, so candidates are built only after the last reply.
		foreach (var data in m_EmailDataList.Values)
		{
			if (data.emailState == ENUM_EMAIL_DATA_STATE.ASK)
			{
				//有人還沒詢問玩
				return;
			}
			if (data.emailState == ENUM_EMAIL_DATA_STATE.NEW)
			{
				newEmailList.Add(data.email);
			}
			if (data.emailState == ENUM_EMAIL_DATA_STATE.CAN_RETRIEVE)
			{
				cantRetrieveAccountList.Add(data.email);
			}
		}
		// CAN_RETRIEVE emails win over NEW ones. Example: A CAN_RETRIEVE, B NEW gives [A] with
		// title ChooseEmail_2, committed at once; A and B both NEW gives [A, B], with the menu
		// shown under ChooseEmail_1.
		if (cantRetrieveAccountList.Count != 0)
		{
			InitEmailData(cantRetrieveAccountList);
			SetTitle(GameDataDB.StrID((int)EGameStr.ChooseEmail_2));
		}
		else 
		{
			InitEmailData(newEmailList);
			SetTitle(GameDataDB.StrID((int)EGameStr.ChooseEmail_1));
		}
	}
	/// <summary>
	/// Preselects the first email; one candidate is committed immediately, two or more show the
	/// menu.
	/// </summary>
	private void InitEmailData(List<string> emailData)
	{
		m_PlayerEmailListController.SetData(emailData);
		SetCurrentEmail(emailData[0]);
		if (emailData.Count == 1)
		{
			DetermineCurrentEmail(null);
		}
		else if (emailData.Count >= 2)
		{
			m_MenuObj.SetActive(true);
		}
		else 
		{
			Debug.LogError("錯誤 emailData.Count = " + emailData.Count);
		}
	}
	/// <summary>
	/// The title and its child "shadow" text get the same string, and both are flagged for
	/// relayout.
	/// </summary>
	private void SetTitle(string titleString)
	{
		m_TitleText.UnwrappedText = titleString;
		m_TitleText.NeedsLayout = true;
		var shadowSMTS = m_TitleText.transform.Find("shadow").GetComponent<SmartTextMesh>();
		shadowSMTS.UnwrappedText = titleString;
		shadowSMTS.NeedsLayout = true;
	}
	
	//client 必須知道所有狀態
	Dictionary<string, EmailData> m_EmailDataList = new Dictionary<string, EmailData>();
	/// <summary>
	/// Reference type, so changing a field through a looked-up entry updates the stored one.
	/// </summary>
	class EmailData
	{
		public string email;
		public ENUM_EMAIL_DATA_STATE emailState;
		public string openID_FB;		//如果有綁FB 在這裡紀錄
	}
	/// <summary>
	/// ASK means awaiting the server reply; NEW and CAN_RETRIEVE record a failed or successful
	/// retrieval reply.
	/// </summary>
	enum ENUM_EMAIL_DATA_STATE
	{
		ASK = 0,
		NEW,
		CAN_RETRIEVE,
	}
}
