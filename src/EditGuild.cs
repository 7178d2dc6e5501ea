/*
 * Runs a guild form that either creates a new guild or edits the player's current one, chosen by
 * whether InitUI gets null or existing data. Start localizes labels and hooks up button events.
 * The three flag parts (icon, frame, background) each cycle through indices 0 to 2 and are pushed
 * to m_GuildFlag. Creation goes from OnCreateGuildButtonClick's checks to ConfirmCreateGuild and
 * then to CreateGuildProcess, which sends the request. Editing compares the form with
 * m_MyGuildData and sends a settings change, limited by m_CDTime_Edit. CreateGuildSuccess and
 * EditGuildSuccess then move the guild menu on.
 */
using System;
using UnityEngine;
using TMPro;
using Robot;

public class EditGuild : MonoBehaviour {
	public TextMesh m_EditFlagTitle;
	public GuildFlag m_GuildFlag;
	public TextMesh m_SelectFlagIconTitle;

	/// <summary>
	/// Shows m_FlagIconIndex + 1, so the player sees 1 to 3.
	/// </summary>
	public TextMeshPro m_FlagIconIndexText;
	public tk2dUIItem m_FlagIconPreviousBtn;
	public tk2dUIItem m_FlagIconNextBtn;
	
	
	public TextMesh m_SelectFlagFrameTitle;
	public TextMeshPro m_FlagFrameIndexText;
	public tk2dUIItem m_FlagFramePreviousBtn;
	public tk2dUIItem m_FlagFrameNextBtn;
	
	
	public TextMesh m_SelectFlagTitle;
	public TextMeshPro m_FlagIndexText;
	public tk2dUIItem m_FlagPreviousBtn;
	public tk2dUIItem m_FlagNextBtn;
	
	
	/// <summary>
	/// Shown only when creating; edit mode hides it and shows m_GuildNameForShow, so the name can't
	/// be changed there.
	/// </summary>
	public GUITextInput m_GuildNameInput;
	public GUITextInput m_GuildDescriptionInput;
	
	//這個多餘的SmartTextMesh是為解決遊戲中輸入GuildDescriptionInput
	//沒有辦法輸入換行問題所提出的Hack作法 
	//真正顯示要關掉MeshRenderer
	public SmartTextMesh m_SmartDescription;
	
	public tk2dSlicedSprite m_GuildNameForShow;
	public TextMesh m_GuildNameForShowText;
	
	public TextMesh m_TypeTitleText;
	public TextMesh m_TypeSelectResultText;
	public TextMesh m_LimitationTitleText;
	/// <summary>
	/// Join-limit text; it is parsed as an int and accepted only from 0 to 99999.
	/// </summary>
	public GUITextInput m_LimitationInput;
	public tk2dSprite m_CoinIcon;
	public tk2dUIItem m_CreateGuildButton;
	public tk2dSlicedSprite m_CreateGuildDisable;
	public TextMeshPro m_CreateGuildCostText;
	public TextMesh m_CreateGuildTitleText;
	public TextMesh m_CreateNeedLvText;
	public tk2dUIItem m_EditFinishButton;

	
	/// <summary>
	/// Current choice for each flag part, from 0 to 2, saved as icon3, icon2 and icon1 of
	/// S_GuildBaseData.
	/// </summary>
	private int m_FlagIconIndex;
	private int m_FlagFrameIndex;
	private int m_FlagIndex;
	
	
	//Solve spam 1.[Edit Setting Button] 2.[Join Confirm Box] There are [CD bug]
	private System.DateTime m_CDTime_Edit;
	
	/// <summary>
	/// Fills the required-level hint with level 1, the same threshold the building-level checks
	/// use.
	/// </summary>
	protected virtual void Awake()
	{		
		m_CreateNeedLvText.text = string.Format(GameDataDB.StrID(3580), 1);
	}
	
	// Use this for initialization
	private void Start () {
		
		// Start runs once per component, so each click handler below is subscribed only once.
		m_EditFlagTitle.text = GameDataDB.StrID(3519);
		m_SelectFlagIconTitle.text = GameDataDB.StrID(3520);
		m_SelectFlagIconTitle.GetComponent<MitShadowText>().UpdateFont();
		
		m_FlagIconPreviousBtn.OnClickUIItem += OnSelectFlagIconPreviousBtnClick;
		m_FlagIconNextBtn.OnClickUIItem += OnSelectFlagIconNextBtnClick;
		
		m_SelectFlagFrameTitle.text = GameDataDB.StrID(3521);
		m_SelectFlagFrameTitle.GetComponent<MitShadowText>().UpdateFont();
		
		m_FlagFramePreviousBtn.OnClickUIItem += OnSelectFlagFramePreviousBtnClick;
		m_FlagFrameNextBtn.OnClickUIItem += OnSelectFlagFrameNextBtnClick;
		
		
		m_SelectFlagTitle.text = GameDataDB.StrID(3522);
		m_SelectFlagTitle.GetComponent<MitShadowText>().UpdateFont();
		
		m_FlagPreviousBtn.OnClickUIItem += OnSelectFlagPreviousBtnClick;
		m_FlagNextBtn.OnClickUIItem += OnSelectFlagNextBtnClick;
		
		
		m_FlagIconIndex = m_FlagFrameIndex = m_FlagIndex = 0;
		
		
		
		// Sets both the placeholder string and its label, so an empty input shows the localized
		// hint.
		m_GuildNameInput.emptyDisplayText = m_GuildNameInput.emptyDisplayLabel.text = GameDataDB.StrID(3523);
		
		m_GuildDescriptionInput.emptyDisplayText = m_GuildDescriptionInput.emptyDisplayLabel.text = GameDataDB.StrID(3524);
		
		m_TypeTitleText.text = GameDataDB.StrID(3525);
		m_TypeSelectResultText.text = GameDataDB.StrID(3508);
		
		m_LimitationTitleText.text = GameDataDB.StrID(3526);
		
		m_LimitationInput.emptyDisplayText = m_LimitationInput.emptyDisplayLabel.text = GameDataDB.StrID(3529);
		
		// Creation cost, the same 30000 that the gold checks compare against, shown with thousands
		// separators.
		m_CreateGuildCostText.text = string.Format("{0:N0}",30000);
		
		m_CreateGuildTitleText.text = GameDataDB.StrID(3528);
		m_CreateGuildButton.OnClickUIItem += OnCreateGuildButtonClick;

		m_EditFinishButton.OnClickUIItem += OnEditFinishButtonClick;
		
		
		// A settings change is allowed straight away.
		m_CDTime_Edit = System.DateTime.UtcNow;;
		
		m_SmartDescription.NeedsLayout = true;
	}
	#region -----Init UI-----
	/// <summary>
	/// Null data means creating a new guild; any other value loads that guild for editing.
	/// </summary>
	public void InitUI(S_GuildBaseData guildData)
	{
		if(null == guildData)
		{
			SetUIForCreatingGuild();
		}
		else
		{
			SetUIForEditing(guildData);
		}
	}
	
	/// <summary>
	/// Resets the flag parts to index 0, clears the text inputs, sets the join limit to "0", and
	/// shows the create button and name input. It then disables creation when the guild building
	/// level is below 1. If the building data is missing it logs and returns early, leaving the
	/// create button's enabled state and the hint as they were.
	/// </summary>
	private void SetUIForCreatingGuild()
	{
		m_FlagIndex = m_FlagFrameIndex = m_FlagIconIndex = 0;
		
		
		//Icon 
		SetFlagIcon(m_FlagIconIndex);
		m_FlagIconIndexText.text = (m_FlagIconIndex + 1).ToString();
		
		//Frame
		SetFlagFrame(m_FlagFrameIndex);
		m_FlagFrameIndexText.text = (m_FlagFrameIndex + 1).ToString();
		
		//Bg
		SetFlagBg(m_FlagIndex);
		m_FlagIndexText.text = (m_FlagIndex + 1).ToString();	
		
		//NameInput
		m_GuildNameInput.Text = "";
		m_GuildDescriptionInput.Text = "";
		
		//Limitation
		m_LimitationInput.Text = "0";
	
		//Create Button
		m_CreateGuildButton.gameObject.SetActive(true);
		m_EditFinishButton.gameObject.SetActive(false);
		
		//Name Input
		m_GuildNameInput.gameObject.SetActive(true);
		m_GuildNameForShow.gameObject.SetActive(false);
		
		
		//檢查公會需求等級
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData( ENUM_UnitType.ENUM_UnitType_Guild );
		
		if(null == buildingData)
		{
			WelriNia.DebugErrorLogForUnityEditor("OnCreateGuildButtonClick - get buildingData error");
			return;
		}
		
		if( Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(buildingData) < 1)
		{
			m_CoinIcon.gameObject.SetActive(false);
			m_CreateGuildDisable.gameObject.SetActive(true);
			m_CreateNeedLvText.gameObject.SetActive(true);
			m_CreateGuildButton.enabled= false;
		}
		else
		{
			m_CoinIcon.gameObject.SetActive(true);
			m_CreateGuildDisable.gameObject.SetActive(false);
			m_CreateNeedLvText.gameObject.SetActive(false);
			m_CreateGuildButton.enabled = true;
		}
		
	}
	
	/// <summary>
	/// Loads the stored flag indices, name and texts. It swaps the create button for the
	/// edit-finish button and the name input for the read-only name label.
	/// </summary>
	private void SetUIForEditing(S_GuildBaseData guildData)
	{
		
		//Flag
		m_FlagIconIndex = guildData.icon3;
		SetFlagIcon(m_FlagIconIndex);
		m_FlagIconIndexText.text = (m_FlagIconIndex + 1).ToString();
		
		m_FlagFrameIndex = guildData.icon2;
		SetFlagFrame(m_FlagFrameIndex);
		m_FlagFrameIndexText.text = (m_FlagFrameIndex + 1).ToString();
		
		m_FlagIndex = guildData.icon1;
		SetFlagBg(m_FlagIndex);
		m_FlagIndexText.text = (m_FlagIndex + 1).ToString();
		
		
		//name
		m_GuildNameForShowText.text = string.Copy(guildData.guildName);
		
		//description
		m_GuildDescriptionInput.Text = string.Copy(guildData.slogan);
		
		//這是對SmartTextMesh Hack方法，原來的SmartTextMesh不支援直接使用slogan
		m_SmartDescription.UnwrappedText = guildData.slogan;
		
		//因為是開啟TMP自動換行功能所用th SmartTextView，把GuildDescriptionInput改成單行模式
		//所以濾掉多餘的換行符號
		m_SmartDescription.NeedsLayout = true;						
		// ForceUpdate lays out the slogan now, so TheMesh.text holds the processed text; the next
		// line copies it into the input, replacing the raw slogan set above.
		m_SmartDescription.ForceUpdate();	
		
		m_GuildDescriptionInput.Text = m_SmartDescription.TheMesh.text;
		
		
		//Limitation
		m_LimitationInput.Text = string.Copy(guildData.joinLimit_PvpExp.ToString());
		
		//Create Button
		m_CreateGuildButton.gameObject.SetActive(false);
		m_EditFinishButton.gameObject.SetActive(true);
		
		//Name Input
		m_GuildNameInput.gameObject.SetActive(false);
		m_GuildNameForShow.gameObject.SetActive(true);
	}
	#endregion

	
	#region -----Set Flag-----
	
	/// <summary>
	/// Each setter pushes one flag part to m_GuildFlag; the caller keeps the matching index text in
	/// step.
	/// </summary>
	private void SetFlagIcon(int index)
	{
		m_GuildFlag.SetIcon(index);
	}
	
	private void SetFlagFrame(int index)
	{
		m_GuildFlag.SetFrame( index);
	}
	
	private void SetFlagBg(int index)
	{
		m_GuildFlag.SetFlag( index  );
	}
	
	/// <summary>
	/// Previous and next wrap within 0 to 2: previous from 0 goes to 2 and next from 2 goes to 0,
	/// and the label shows index + 1. The frame and background handlers below work the same way.
	/// </summary>
	private void OnSelectFlagIconPreviousBtnClick(tk2dUIItem uiItem)
	{
		m_FlagIconIndex--;
		if(m_FlagIconIndex < 0)
		{
			//Due to ILLUST_CONTENT setting is 3
			m_FlagIconIndex = 2;
		}
		SetFlagIcon(m_FlagIconIndex);
		m_FlagIconIndexText.text= (m_FlagIconIndex +1).ToString();
	}
	
	private void OnSelectFlagIconNextBtnClick(tk2dUIItem uiItem)
	{
		m_FlagIconIndex++;
		if(m_FlagIconIndex >= 3)
		{
			//Due to ILLUST_CONTENT setting is 3
			m_FlagIconIndex =0;
		}
		SetFlagIcon(m_FlagIconIndex);
		m_FlagIconIndexText.text= (m_FlagIconIndex +1).ToString();
	}
	
	private void OnSelectFlagFramePreviousBtnClick(tk2dUIItem uiItem)
	{
		m_FlagFrameIndex--;
		if(m_FlagFrameIndex < 0)
		{
			//Due to ILLUST_CONTENT setting is 3
			m_FlagFrameIndex = 2;
		}
		SetFlagFrame(m_FlagFrameIndex);
		m_FlagFrameIndexText.text= (m_FlagFrameIndex +1).ToString();
	}
	
	private void OnSelectFlagFrameNextBtnClick(tk2dUIItem uiItem)
	{
		m_FlagFrameIndex++;
		if(m_FlagFrameIndex >= 3)
		{
			//Due to ILLUST_CONTENT setting is 3
			m_FlagFrameIndex =0;
		}
		SetFlagFrame(m_FlagFrameIndex);
		m_FlagFrameIndexText.text= (m_FlagFrameIndex +1).ToString();
	}
	
	private void OnSelectFlagPreviousBtnClick(tk2dUIItem uiItem)
	{
		m_FlagIndex--;
		if(m_FlagIndex < 0)
		{
			//Due to ILLUST_CONTENT setting is 3
			m_FlagIndex = 2;
		}
		SetFlagBg(m_FlagIndex);
		m_FlagIndexText.text= (m_FlagIndex +1).ToString();
	}
	
	private void OnSelectFlagNextBtnClick(tk2dUIItem uiItem)
	{
		m_FlagIndex++;
		if(m_FlagIndex >= 3)
		{
			//Due to ILLUST_CONTENT setting is 3
			m_FlagIndex =0;
		}
		SetFlagBg(m_FlagIndex);
		m_FlagIndexText.text= (m_FlagIndex +1).ToString();
	}
	#endregion
	
	/// <summary>
	/// Checks the form before any gold is involved, in this order: join cooldown, non-empty name,
	/// join-limit range, guild building level, then gold. With at least 30000 gold it goes straight
	/// to ConfirmCreateGuild. Otherwise it opens a purchase confirm box whose OK button leads
	/// there.
	/// </summary>
	private void OnCreateGuildButtonClick(tk2dUIItem uiItem)
	{
		S_GuildBaseData inputData = new S_GuildBaseData();
		
		inputData.icon1 = m_FlagIndex;
		inputData.icon2 = m_FlagFrameIndex;
		inputData.icon3 = m_FlagIconIndex;
		
	
		inputData.guildName = m_GuildNameInput.Text;
		inputData.slogan = m_GuildDescriptionInput.Text;
		
		inputData.guildFlag.JoinOpen = true;
		// An empty or non-numeric limit becomes -1, so the range check below rejects it.
		int joinLimit;
		inputData.joinLimit_PvpExp = int.TryParse( m_LimitationInput.Text, out joinLimit ) ? joinLimit : -1;
		
		System.DateTime dtNow = System.DateTime.UtcNow;
		dtNow = WelriNia.DateTimeAddCorrectionTime( dtNow );

		// Creation is refused while the role's join cooldown is still ahead of the corrected
		// current time; the message shows the remaining span.
		if( Project2App.instance.roleSystem.GetRoleData().baseRoleData.joinGuildCD > dtNow )
		{
			//add show leave time
			System.TimeSpan diffTime = Project2App.instance.roleSystem.GetRoleData().baseRoleData.joinGuildCD - dtNow;

			//tips guild limit
			string tips = string.Format(GameDataDB.StrID(3531) 		//" Join guild frequent, Will be able to join the guild after {0} again."
						,WelriNia.TimeSpanToString(diffTime)	//time span
						);
			Singleton<GUIMessageBox>.instance.Show(tips,GameDataDB.StrID(3530),ENUM_MessageBoxType.OK);
			return;
		}
		
		if( string.IsNullOrEmpty(inputData.guildName) )
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3550),GameDataDB.StrID(3549),ENUM_MessageBoxType.OK);
			//"Guild name cannot be empty."
			return;
		}

		if(inputData.joinLimit_PvpExp  < 0 || inputData.joinLimit_PvpExp > 99999)
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3552), GameDataDB.StrID(3551),ENUM_MessageBoxType.OK);
			//"Please fill in the number between 0 ~ 99999."
			return;
		}
		
		//檢查建築等級
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData( ENUM_UnitType.ENUM_UnitType_Guild );
		if(null == buildingData)
		{
			WelriNia.DebugErrorLogForUnityEditor("OnCreateGuildButtonClick - get buildingData error");
			return;
		}
		
		if( Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(buildingData) < 1 )
		{
			//"Please upgrade the guild center to #level# before you can continue."
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3539),GameDataDB.StrID(3538),ENUM_MessageBoxType.OK);
			return;
		}
		
		if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold < 30000)
		{
			//檢查是否具有足夠金額
			int needGold = 30000 - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
			Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(3575));//Get Gold
			int needIAPMoney = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold,needGold,ref needIAPMoney);
			Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(
				 GameDataDB.StrID(3576)//" Insufficient amount, you can add {0} {1} to buy {2} {3}"
				,needGold,GameDataDB.StrID(901),needIAPMoney,GameDataDB.StrID(903)
				//Gold		Point
				));
			
			// OK comes back through ConfirmCreateGuild, which checks gold again before sending
			// anything.
			Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick( ConfirmCreateGuild );
			Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, needIAPMoney);

			return;				
		}
		
		ConfirmCreateGuild(null);
	}
	
	/// <summary>
	/// Checks gold again at confirm time. If gold is short and the mall points can't cover the
	/// purchase price, it opens a go-to-IAP dialog and stops, first registering the guild menu in
	/// the mall's close list. In every other case, including a price of 0, it goes on to
	/// CreateGuildProcess.
	/// </summary>
	private void ConfirmCreateGuild(tk2dUIItem uiItem)
	{
		//先檢查花費資源是否足夠
		
		if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold < 30000)
		{
			//檢查是否具有足夠金額
			int needGold = 30000 - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
			int needIAPMoney = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold,needGold,ref needIAPMoney);
			
			if(needIAPMoney > 0 && Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < needIAPMoney  )
			{
				Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUIGuildMenu>.instance);
				
				Singleton<GUIOKCancelBox>.instance.SetTitle( string.Format(GameDataDB.StrID(144))  );//"Gold insufficient"
				Singleton<GUIOKCancelBox>.instance.SetMessage( string.Format(GameDataDB.StrID(1419)) );//"Would you like( /Link IAP ) to insufficient Gold?"
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick( Singleton<GUIItemMall>.instance.OnGoToIAPOKClick );
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick( Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick );
				Singleton<GUIOKCancelBox>.instance.OpenEX();
				
				return;				
			}
			
		}
		
		CreateGuildProcess();
	}
	
	/// <summary>
	/// Builds the request again from the current form fields rather than reusing the one checked in
	/// OnCreateGuildButtonClick. int.Parse depends on the join limit having passed that earlier
	/// check; non-numeric text would throw here.
	/// </summary>
	public void CreateGuildProcess()
	{		
		S_GuildBaseData inputData = new S_GuildBaseData();
		
		inputData.icon1 = m_FlagIndex;
		inputData.icon2 = m_FlagFrameIndex;
		inputData.icon3 = m_FlagIconIndex;
		
	
		inputData.guildName = m_GuildNameInput.Text;
		inputData.slogan = m_GuildDescriptionInput.Text;
		
		inputData.guildFlag.JoinOpen = true;
		inputData.joinLimit_PvpExp = int.Parse( m_LimitationInput.Text );
		
		
		// Only when the request call returns true does it mark the guild system as creating, show
		// the wait overlay and store the requested name; a false return changes nothing in the UI.
		if(JsonSlot_Guild.CreateGuild(inputData))//這個會消耗金錢
		{
			
			Project2App.instance.m_GuildSystem.m_GetGuildType = ENUM_GET_GUILD_TYPE.CREATE_GUILD;
			Singleton<GUIWaitServerResponse>.instance.Show();
			
			Project2App.instance.m_GuildSystem.m_JoinGuildName = inputData.guildName;
			
		}
	}
	
	/// <summary>
	/// Compares the flag indices, slogan and join limit with m_MyGuildData. With no change it goes
	/// straight to EditGuildSuccess and sends nothing. The name is not compared because edit mode
	/// hides its input.
	/// </summary>
	private void OnEditFinishButtonClick(tk2dUIItem uiItem)
	{
		
		bool tag = false; //Does any change
		S_GuildBaseData guildData = Project2App.instance.m_GuildSystem.m_MyGuildData;
		
		//Check is flag is modifiled
		if( (m_FlagIconIndex != guildData.icon3) || (m_FlagFrameIndex != guildData.icon2) || (m_FlagIndex !=  guildData.icon1) )
		{
			tag = true;
		}
		
		// The join limit is compared as text, so typing "007" against a stored 7 counts as a
		// change.
		if( (m_GuildDescriptionInput.Text.Equals(guildData.slogan) == false) || (m_LimitationInput.Text.Equals(guildData.joinLimit_PvpExp.ToString()) == false ) )
		{
			tag = true;
		}
		
		if(tag)
		{
			int needLevel;
			if( !int.TryParse( m_LimitationInput.Text, out needLevel ) ) needLevel = -1;
			
			if(needLevel < 0 || needLevel > 99999)
			{
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3552), GameDataDB.StrID(3551),ENUM_MessageBoxType.OK);
				//"Please fill in the number between 0 ~ 99999."
				return;
			}
			
			// A change within 10 seconds of the last accepted one is refused with a message.
			if(m_CDTime_Edit > System.DateTime.UtcNow )
			{
				//Refuse Spam
				//time span should be setting value in parameter table - to avoid spam function
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565)//"Refreshes too often, please try again later."
											,GameDataDB.StrID(3564)//"Unable to Refresh Now"
											,ENUM_MessageBoxType.OK);
				return;
			}
			
			// guildFlag is passed back unchanged; the 10-second cooldown starts only when
			// ModifySetting returns true.
			if(JsonSlot_Guild.ModifySetting(
									guildData.guildFlag,
									m_GuildDescriptionInput.Text,
									m_FlagIndex,
									m_FlagFrameIndex,
									m_FlagIconIndex,
									needLevel))
			{
				Singleton<GUIWaitServerResponse>.instance.Show();
				m_CDTime_Edit = System.DateTime.UtcNow;
				m_CDTime_Edit = m_CDTime_Edit.AddMilliseconds(10000); // ms unit
			}
		}
		else
		{
			EditGuildSuccess();
			return;
		}	
	}

	/// <summary>
	/// Finishes creation in the UI: resets the get-guild type, refreshes the menu tabs and the
	/// search list rows, switches to the my-guild tab and shows a message bar with the stored guild
	/// name.
	/// </summary>
	public void CreateGuildSuccess()
	{
		Project2App.instance.m_GuildSystem.m_GetGuildType = ENUM_GET_GUILD_TYPE.DEFAULT;
		
		Singleton<GUIGuildMenu>.instance.InitToogleTagTitle();	//forRefreshMyGuildTabFlag
		
		//Create Guild Success
		//enter Guild success
		Singleton<GUIGuildMenu>.instance.m_SearchGuildList.m_GuildListController.RefreshAllListObject();
		
		Singleton<GUIGuildMenu>.instance.SwitchToogleTag(ENUM_GUILD_TAG_TYPE.MY_GUILD);
		
		//show tips Message
		string tips = string.Format(GameDataDB.StrID(3542)
							,Project2App.instance.m_GuildSystem.m_MyGuildData.guildName);
			Singleton<GUIMessageBar>.instance.Show(tips, 3);
	}
	
	/// <summary>
	/// Returns to the guild detail view; OnEditFinishButtonClick also calls this when nothing was
	/// changed.
	/// </summary>
	public void EditGuildSuccess()
	{
		
		Singleton<GUIGuildMenu>.instance.ShowMyGuildDetail();
	}
	
	
}
