/*
 * Login reward panel showing six daily reward slots, the recent PVP level and score band, days
 * left until the weekly reset, and the regular and 90-day time card state. Awake clones the slot
 * template and caches the login bonus data, and OpenEX rebuilds every widget through SetUI.
 * Clicking a slot checks the gift limits, then requests the bonus at once or after a confirmation
 * box. Results arrive through SetRewardItemGot or GotCardRewardCallback, and Close acts on the
 * follow-up flags that the confirmation box sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[PrefabAttribute("Prefabs/HUD/Menu/GUILoginReward")]
public class GUILoginReward : Singleton<GUILoginReward>
{
	public tk2dUIItem m_closeButton;

	public TextMesh m_FundTitleDays;
	public TextMesh m_FundTitle_Ninety_Days;
	public tk2dUIItem m_FundButton;
	public TextMesh m_FundText;
	public tk2dSprite m_FundGetIcon;
	public tk2dSprite m_FundBuyIcon;
	public tk2dSprite m_FundButtonDisableSprite;
	public tk2dSprite m_FundBonusSprite;
	public TMPro.TextMeshPro m_FundPercent;
	/// <summary>
	/// Background sprite of the fund button, found in Awake under the child named ButtonGraphic;
	/// SetUI and SetTimeCardUI swap its sprite.
	/// </summary>
	tk2dSprite m_ButtonBg;

	public tk2dUIItem m_RedeemButton;
	public TextMesh m_RedeemText;

   	public BoxCollider	m_inputMaskCollider;

	public TextMesh m_titleText;
	public TextMesh m_PVEScore;
	public TMPro.TextMeshPro	m_updateDays;
	public TextMesh m_updateString;

	public GameObject m_itemContent;
	public tk2dUIItem m_rewardItemRef;

	public SmartTextMesh	m_Note;
	public TextMesh m_InviteFriendText;
	public tk2dUIItem m_InviteButton;
	public TextMesh m_InviteText;
	public tk2dUIItem m_AchievementButton;
	public TextMesh m_AchievementText;

	public int  m_itemGapX;
	public int  m_itemGapY;

	/// <summary>
	/// Refreshed by GetIfCollectLoginReward. progress is the 1-based current day, and giftBoxTmpID
	/// and state are indexed by slot.
	/// </summary>
	S_LoginBonusData m_loginBonusData;
	
	/// <summary>
	/// Parallel lists filled by CreateRewardItems: entry i of each list is slot i, matching
	/// giftBoxTmpID[i] and state[i].
	/// </summary>
	List<tk2dUIItem> m_rewardItems = new List<tk2dUIItem>();
	List<cUI_DailyRewardItem> m_rewardItemScripts = new List<cUI_DailyRewardItem>();

	/// <summary>
	/// Set by SetShowUpdateMsg so that OpenDone can show the message if the panel was inactive when
	/// it was requested.
	/// </summary>
	bool m_showUpdateMsg;
	bool m_haveShownUpdateMsg;
	
	/// <summary>
	/// Chosen through the citizen-limit confirmation box and acted on in Close; Open resets both.
	/// </summary>
	bool m_callStore;
	bool m_callCitizenList;
	/// <summary>
	/// Zero-based slot of the last clicked reward, kept so GetReward still knows it after the
	/// confirmation box returns.
	/// </summary>
	int m_rewardIndex;
	/// <summary>
	/// Set by SetTimeCardUI; while true, GotCardRewardCallback pops every card gift twice.
	/// </summary>
	bool m_haveEndBonus;

	//大廳獎勵
	protected virtual void Awake()
	{	
		m_loginBonusData = Project2App.instance.roleSystem.GetRoleData().loginBonusData;;
		CreateRewardItems();
		
		m_haveShownUpdateMsg = false;
		m_Note.UnwrappedText = GameDataDB.StrID(7007);
		
		m_FundText.text = GameDataDB.StrID(7022);
		m_FundText.GetComponent<MitShadowText>().UpdateFont();
		m_RedeemText.text = GameDataDB.StrID(7019);
		m_RedeemText.GetComponent<MitShadowText>().UpdateFont();
		m_InviteFriendText.text = GameDataDB.StrID(7020);
		m_InviteFriendText.GetComponent<MitShadowText>().UpdateFont();
		m_InviteText.text = GameDataDB.StrID(7021);
		m_InviteText.GetComponent<MitShadowText>().UpdateFont();
		m_AchievementText.text = GameDataDB.StrID(1714);
		m_AchievementText.GetComponent<MitShadowText>().UpdateFont();

		m_ButtonBg = m_FundButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
	}
	
	// Use this for initialization
	void Start ()
	{
		InitPos();
		// Stretches the mask collider to the full UI screen width and height, with a depth of 1.
		m_inputMaskCollider.GetComponent<BoxCollider>().size = new Vector3( 
			SpriteHelper.GetScreenWidthForUI(), 
			SpriteHelper.GetScreenHeightForUI(), 
			1.0f);
		m_closeButton.OnClickUIItem += this.OnCloseButtonClick;
		m_RedeemButton.OnClickUIItem += this.OnRedeemButtonClick;
		m_InviteButton.OnClickUIItem += this.OnInviteButtonClick;
		m_FundButton.OnClickUIItem += this.OnFundButtonClick;
		m_AchievementButton.OnClickUIItem += this.OnAchievementButtonClick;
	}
	
	private void Update()
	{
		// The Facebook system is pumped every frame only while this panel is active, because Unity
		// calls Update only then.
		Project2App.instance.FacebookSys.Update();
	}

	
	void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		// Moves the hierarchy to the TouchDisabled layer before closing; Open moves it back to
		// GUI.
		WelriNia.ChangeLayersRecursively(this.transform, "TouchDisabled");
		CloseEX();

	}
	void OnFundButtonClick(tk2dUIItem uiItem)
	{
		// If both card template IDs are -1, no card is owned and the button leads to item mall
		// entry 2. If either card has state 0, a bonus is requested. Otherwise an error is logged;
		// SetTimeCardUI disables the button in that state when a card exists.
		if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.timeCard_TmpID == -1 &&
			Project2App.instance.roleSystem.GetRoleData().baseRoleData.timeCard_Ninety_TmpID == -1 )
		{
			Singleton<GUIItemMall>.instance.GoToItemByDBID(2);
		}
		else if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.timeCard_State == 0 || 
			Project2App.instance.roleSystem.GetRoleData().baseRoleData.timeCard_Ninety_State == 0 )
		{
			JsonSlot_ItemMall.GetTimeCardBonus();
			Singleton<GUIWaitServerResponse>.instance.Show();
		}
		else
		{
			Debug.LogError("按鈕狀態錯誤");
		}
	}
	
	void OnRedeemButtonClick(tk2dUIItem uiItem)
	{
		// Closes this panel before opening the redeem input, while the achievement handler opens
		// its menu first and closes afterwards.
		OnCloseButtonClick(null);
		Singleton<RedeemInput>.instance.OpenEX();
	}

	void OnAchievementButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIMissionListMenu>.instance.OpenToFbFriendAchievement();
		OnCloseButtonClick(null);
	}

	void CreateRewardItems()
	{
		const int itemCountPerLine = 3;
		int x = 0;
		int y = 0;
		// Builds two rows of three. x counts up within a row and resets when i reaches a multiple
		// of 3, where y becomes i / 3. For example, i = 4 gives x = 1 and y = 1, placed at
		// (m_itemGapX, m_itemGapY) with the template's z.
		for(int i = 0; i < 6; ++i)
		{
			if(i != 0 && i % itemCountPerLine == 0)
			{
				x = 0;
				y = i / itemCountPerLine;			
			}


			// The template stays as the source; each clone is renamed with its index, parented
			// under m_itemContent and activated.
			tk2dUIItem itemObj = GameObject.Instantiate(m_rewardItemRef);
			Vector3 pos = m_rewardItemRef.transform.localPosition;
			
			itemObj.gameObject.transform.name = m_rewardItemRef.name + i;
			itemObj.gameObject.transform.parent = m_itemContent.transform;
			
			pos.x = x * m_itemGapX;
			pos.y = y * m_itemGapY;
			
			itemObj.gameObject.transform.localPosition = pos;
			itemObj.gameObject.SetActive(true);
			itemObj.OnClickUIItem += this.OnClickRewardItem;
			
			m_rewardItems.Add(itemObj);
			m_rewardItemScripts.Add(itemObj.GetComponent<cUI_DailyRewardItem>());

			++x;
		}
	}

	void OnClickRewardItem(tk2dUIItem uiItem)
	{
		// Found by matching the clicked item in m_rewardItems; the same index selects the gift box
		// in giftBoxTmpID.
		m_rewardIndex = m_rewardItems.FindIndex(delegate (tk2dUIItem r) {return r.Equals(uiItem);});
		
		int giftboxGUID = m_loginBonusData.giftBoxTmpID[m_rewardIndex];
		S_GiftBox_Tmp GiftBoxTmp = GameDataDB.GiftBoxDB.GetData(giftboxGUID);
		
		bool doReward = true;
		// Checks each gift against its limit and stops at the first one over it; the reward is
		// requested directly only if every gift fits.
		for ( int i = 0 ; i < GiftBoxTmp.Gifts.Count; ++i)
		{
			S_GiftData GiftData = GiftBoxTmp.Gifts[i];
			if( WelriNia.CheckRewardLimitEnough(GiftData.Type, GiftData.Count, GiftData.ID) == false )
			{
				doReward = false;
				switch(GiftData.Type)
				{
				case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
				case ENUM_GiftType.ENUM_GiftType_Gold:
				case ENUM_GiftType.ENUM_GiftType_SP:
				case ENUM_GiftType.ENUM_GiftType_EP_STR:
				case ENUM_GiftType.ENUM_GiftType_EP_AGI:
				case ENUM_GiftType.ENUM_GiftType_EP_INT:
				case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                    // For point, gold, SP and EP gifts, the box's OK button still claims the
                    // reward through GetReward(tk2dUIItem).
                    Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
                    Singleton<GUIOKCancelBox>.instance.SetMessage(WelriNia.GetRewardOverString(GiftData.Type,GiftData.ID));
                    Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
                    
                    Singleton<GUIOKCancelBox>.instance.OpenEX();
					//新手教學中，道具時出現的對話
					if(GiftData.Type == ENUM_GiftType.ENUM_GiftType_Gold || GiftData.Type == ENUM_GiftType.ENUM_GiftType_SP)
					{
						// A gold or SP overflow also starts user guide 40 the first time it is
						// reached.
						if(Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40) == false)
						{
							Singleton<GUIUserGuide>.instance.PlayByGUID(40);
						}
					}
					break;
				case ENUM_GiftType.ENUM_GiftType_Citizen:
                    // A citizen overflow offers two exits instead of claiming. Cancel sets
                    // m_callStore and OK sets m_callCitizenList, and both close the panel so that
                    // Close opens the matching menu.
                    Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
                    Singleton<GUIOKCancelBox>.instance.SetMessage(WelriNia.GetRewardOverString(GiftData.Type,GiftData.ID));
                    Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(1424));
                    Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));
                    Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(SetCallStore);
                    Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(SetCallCitizenList);
                    Singleton<GUIOKCancelBox>.instance.OpenEX();
                    break;
				case ENUM_GiftType.ENUM_GiftType_GachaTicket:
				case ENUM_GiftType.ENUM_GiftType_Item:
                    Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
                    Singleton<GUIOKCancelBox>.instance.SetMessage(WelriNia.GetRewardOverString(GiftData.Type,GiftData.ID));
                    Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
                    
                    Singleton<GUIOKCancelBox>.instance.OpenEX();
					break;
				}
				// Leaves the gift loop, so only the first over-limit gift gets a box.
				break;
			}
		}
		if(doReward)
		{
			GetReward();
		}
	}
	
	void GetReward()
	{
		// Sends the 1-based slot, so slot 0 is requested as 1; the wait indicator shows only when
		// the call returns true.
		if(JsonSlot_LoginBonus.GetLoginBonus(m_rewardIndex + 1))
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
		}
	}
	/// <summary>
	/// Adapter that matches the button callback signature used by GUIOKCancelBox.
	/// </summary>
	void GetReward(tk2dUIItem uiItem)
	{
		GetReward();
	}

	public void SetRewardItemGot(int progress, int iCount)
	{
		// progress is 1-based, so progress 3 updates slot 2. Only Gifts[0] of the box is popped,
		// iCount times: progress 3 with iCount 2 gives two pop messages for that gift.
		int index = progress - 1;
		int giftboxGUID = m_loginBonusData.giftBoxTmpID[index];
		m_rewardItemScripts[index].SetData(DailyRewardType.Past,
		                                   giftboxGUID,
		                                   m_loginBonusData.state[index]);
		
		S_GiftBox_Tmp GiftBoxTmp = GameDataDB.GiftBoxDB.GetData(giftboxGUID);
		S_GiftData GiftData = GiftBoxTmp.Gifts[0];
		
		for(int i = 0; i < iCount; i++)
		{
			GUIHUD.instance.AddPopMessage(GiftData.Type, GiftData.ID, GiftData.Count, GiftBoxTmp.CitizenGUID);
		}
	}

	public void GotCardRewardCallback(int iTimeCard_TmpID)
	{
		// The time card's item mall entry links to its gift box through RelationGUID. If either
		// lookup fails, the method logs and returns without any pop message.
		S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(iTimeCard_TmpID);
		if(itemMallTmp == null)
		{
			Debug.LogError("S_ItemMall_Tmp GUID error:" + iTimeCard_TmpID);
			return;
		}
		
		S_GiftBox_Tmp giftboxTmp = GameDataDB.GiftBoxDB.GetData(itemMallTmp.RelationGUID);
		if(giftboxTmp == null)
		{
			Debug.LogError("giftboxTmp GUID error:" + itemMallTmp.RelationGUID);
			return;
		}
		
		for ( int i = 0; i < giftboxTmp.Gifts.Count; ++i)
		{
			S_GiftData GiftData = giftboxTmp.Gifts[i];
			GUIHUD.instance.AddPopMessage(GiftData.Type, GiftData.ID, GiftData.Count, giftboxTmp.CitizenGUID);
			
			// With the end bonus active, each gift is announced a second time.
			if(m_haveEndBonus)
			{
				GUIHUD.instance.AddPopMessage(GiftData.Type, GiftData.ID, GiftData.Count, giftboxTmp.CitizenGUID);
			}
		}
		
	}

	public void SetCallStore(tk2dUIItem uiItem)
	{
		m_callStore = true;
		CloseEX();
	}
	
	public void SetCallCitizenList(tk2dUIItem uiItem)
	{
		m_callCitizenList = true;
		CloseEX();
	}
	
	public override void OpenEX()
	{
		// SetUI runs before base.OpenEX, so the panel already shows current data when it opens.
		this.gameObject.SetActive(true);
		SetUI();
		base.OpenEX ();
	}
	
	public override void Open()
	{
		base.Open ();

		// Restores the GUI layer that OnCloseButtonClick swapped to TouchDisabled, and registers
		// the panel in the mask, input-lock and GUIRoot lists that Close removes it from.
		WelriNia.ChangeLayersRecursively(this.transform, "GUI");
		
		Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
		Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
		
		// Clearing the flags stops an earlier confirmation choice from opening a menu on the next
		// Close.
		m_callStore = false;
		m_callCitizenList = false;
		
		Singleton<GUIRoot>.instance.AddOpenUI (this, UICloseCondition.Both);
	}
	
	public override void OpenDone()
	{
		base.OpenDone();

		// Shows an update message that SetShowUpdateMsg deferred while the panel was inactive.
		if(m_showUpdateMsg)
		{
			ShowUpdateMsg();
		}

	}
	public void SetUIForUIItem(tk2dUIItem item)
	{
		SetUI();
	}

	/// <summary>
	/// Resets the fund widgets to the default buy state, then applies the regular card and then the
	/// 90-day card. Whichever call last finds a template sets the shared fund button, icons,
	/// colours and m_haveEndBonus. The 90-day card's bonus marks replace the regular card's marks
	/// whenever its ID is not -1.
	/// </summary>
	void SetUI()
	{
		m_Note.NeedsLayout = true;
		m_Note.ForceUpdate();
		
		//PVE最近達到
		int pvpLv = m_loginBonusData.pvpLv;
		S_PvpLv_Tmp pvpLv_Tmp = GameDataDB.PvpLvDB.GetData(pvpLv);
		m_titleText.text = string.Format(GameDataDB.StrID(7001), pvpLv_Tmp.Name_CH);
		m_titleText.GetComponent<MitShadowText>().UpdateFont();
		
		//PVE當前積分
		int score = pvpLv_Tmp.Score;
		// preScore is the previous level's Score plus 1, which gives the band's lower bound. If
		// level 2 has Score 500 and level 3 has Score 900, level 3 shows 501 and 900 through
		// string 7010.
		int preScore = 0;
		if(pvpLv != 1)
		{
			preScore = GameDataDB.PvpLvDB.GetData(pvpLv-1).Score+1;	//上一級分數 + 1
		}
		
		string scoreName;
		// Levels 1 and 7 use their own formats: string 7008 followed by score + 1, and preScore
		// followed by string 7009.
		if(pvpLv == 1)
		{
			scoreName = string.Format("{0}{1}",GameDataDB.StrID(7008),
			                          score + 1);
		}
		else if(pvpLv == 7)
		{
			scoreName = string.Format("{0}{1}",preScore,
			                          GameDataDB.StrID(7009));
		}
		else
		{
			scoreName = string.Format(GameDataDB.StrID(7010),preScore,score);
		}
		
		m_PVEScore.text = string.Format("{0}{1}",
		                                GameDataDB.StrID(7002), 
		                                scoreName
		                                );
		m_PVEScore.GetComponent<MitShadowText>().UpdateFont();
		
		//下次獎勵更新日
		
		m_updateDays.text = string.Format("{0}",GetDaysToUpdate());
		m_updateString.text = GameDataDB.StrID(7003);
		
		m_FundButton.enabled = true;
		m_FundGetIcon.gameObject.SetActive(false);
		m_FundBuyIcon.gameObject.SetActive(true);
		m_FundButtonDisableSprite.gameObject.SetActive(false);
		m_FundText.text = GameDataDB.StrID(1006);
		m_FundText.GetComponent<MitShadowText>().UpdateFont();
		m_FundTitleDays.text = string.Format("{0}：{1}", GameDataDB.StrID(7023), GameDataDB.StrID(7025));
		m_FundTitleDays.GetComponent<MitShadowText>().UpdateFont();

		m_FundTitle_Ninety_Days.text = string.Format("{0}：{1}", GameDataDB.StrID(7026), GameDataDB.StrID(7025));
		m_FundTitle_Ninety_Days.GetComponent<MitShadowText>().UpdateFont();

		m_FundBonusSprite.gameObject.SetActive(false);

		m_ButtonBg.SetSprite("Button_03_1");

		S_BaseRoleData data = Project2App.instance.roleSystem.GetRoleData().baseRoleData;
		SetTimeCardUI(data.timeCard_TmpID, data.timeCard_Progress, data.timeCard_State);

		SetTimeCardUI(data.timeCard_Ninety_TmpID, data.timeCard_Ninety_Progress, data.timeCard_Ninety_State);
	}

	void SetTimeCardUI(int timeCardGUID, int timeCardProgress, int timeCard_State)
	{
		S_BaseRoleData data = Project2App.instance.roleSystem.GetRoleData().baseRoleData;
		// Remains 0 when no item mall template is found for the card.
		int bonusLength = 0;

		S_ItemMall_Tmp itemMallTmp = null;
		if(timeCardGUID != -1)
		{
			itemMallTmp = GameDataDB.ItemMallDB.GetData(timeCardGUID);
		}
		if(itemMallTmp != null)
		{
			int baseLenght = 0;
			switch(itemMallTmp.ServiceType)
			{
			case ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_15:
				baseLenght = 15;

				string progress15 = string.Format(GameDataDB.StrID(7024), timeCardProgress, baseLenght);
				m_FundTitleDays.text = string.Format("{0}：{1}", GameDataDB.StrID(7023), progress15);
				m_FundTitleDays.GetComponent<MitShadowText>().UpdateFont();
				break;
			case ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_30:
				baseLenght = 30;

				string progress30 = string.Format(GameDataDB.StrID(7024), timeCardProgress, baseLenght);
				m_FundTitleDays.text = string.Format("{0}：{1}", GameDataDB.StrID(7023), progress30);
				m_FundTitleDays.GetComponent<MitShadowText>().UpdateFont();
				break;
			case ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_90:
				baseLenght = 90;

				string progress90 = string.Format(GameDataDB.StrID(7024), timeCardProgress, baseLenght);
				m_FundTitle_Ninety_Days.text = string.Format("{0}：{1}", GameDataDB.StrID(7026), progress90);
				m_FundTitle_Ninety_Days.GetComponent<MitShadowText>().UpdateFont();
				break;
			default:
				Debug.LogError("itemMallTmp.ServiceType錯誤 此非基金的ID， ServiceType錯誤 = " + (int)itemMallTmp.ServiceType);
				break;
			}
			// Days left on the card: a 30-day card at progress 12 leaves 18.
			bonusLength = baseLenght - timeCardProgress;

			Color bonusCardColor = m_FundBonusSprite.color;
			Color percentColor = m_FundPercent.color;

			// The end bonus applies only after all six days (progress above 6) and while either
			// card's stored progress is above 0.
			if(m_loginBonusData.progress > 6)
			{
				if(data.timeCard_Progress > 0 || data.timeCard_Ninety_Progress > 0)
				{
					m_FundBonusSprite.gameObject.SetActive(true);
					m_haveEndBonus = true;
				}
				else
				{
					m_FundBonusSprite.gameObject.SetActive(false);
					m_haveEndBonus = false;
				}
			}
			else
			{
				m_FundBonusSprite.gameObject.SetActive(false);
				m_haveEndBonus = false;
			}

			m_FundGetIcon.gameObject.SetActive(true);
			m_FundBuyIcon.gameObject.SetActive(false);
			m_FundText.text = GameDataDB.StrID(7022);
			m_FundText.GetComponent<MitShadowText>().UpdateFont();

			m_ButtonBg.SetSprite("Button_03_1y");
			
			// The button state depends on both cards. If either state is 0, the button is enabled
			// with full-colour bonus art; otherwise it is disabled, grey and faded.
			if(data.timeCard_State == 0 || data.timeCard_Ninety_State == 0)
			{
				m_FundButton.enabled = true;
				m_FundButtonDisableSprite.gameObject.SetActive(false);
				m_FundText.color = WelriNia.ConvertRGBToColor(212,197,175);
				bonusCardColor = new Color(1, 1, 1);
				percentColor.a = 1.0f;
			}
			else
			{
				m_FundButton.enabled = false;
				m_FundButtonDisableSprite.gameObject.SetActive(true);
				m_FundGetIcon.color = new Color(1.0f, 1.0f, 1.0f, 0.7f);
				m_FundText.color = Color.white;
				bonusCardColor = WelriNia.ConvertRGBToColor(130,130,130);
				percentColor.a = 0.65f;
			}

			m_FundBonusSprite.color = bonusCardColor;
			m_FundPercent.color = percentColor;
		}
		
		ENUM_ItemMallServiceType serviceType = ENUM_ItemMallServiceType.ENUM_IMService_NULL;
		if(itemMallTmp != null)
		{
			serviceType = itemMallTmp.ServiceType;
		}
		// temp is the slot's 1-based day. When a card ID is given, today and later days show the
		// bonus if they are within bonusLength days ahead, except today while card progress is 0.
		// Earlier days show it only if card progress exceeds how many days back they are. With
		// login progress 4 and card progress 2, day 3 shows the bonus and day 2 does not.
		for (int i = 0; i < m_rewardItemScripts.Count; i++)
		{
			cUI_DailyRewardItem item = m_rewardItemScripts[i];
			
			int temp = i + 1; //討厭的 +1
			
			if(timeCardGUID != -1)
			{
				if(temp - m_loginBonusData.progress >= 0)
				{
					if(temp - m_loginBonusData.progress == 0 && timeCardProgress == 0)
					{
						item.SetShowBonus(serviceType, false);
				
					}
					else if(temp - m_loginBonusData.progress <= bonusLength)
					{
						item.SetShowBonus(serviceType, true);
					}
					else
					{
						item.SetShowBonus(serviceType, false);
					}
				}
				else
				{
					if(timeCardProgress - (m_loginBonusData.progress - temp) > 0)
						item.SetShowBonus(serviceType, true);
					else
						item.SetShowBonus(serviceType, false);
				}
			}
			// Days after progress are Future. The current day is Today only while its state is 0,
			// and everything else, including a claimed current day, is Past.
			if(temp > m_loginBonusData.progress)
			{
				item.SetData(DailyRewardType.Future,
				             m_loginBonusData.giftBoxTmpID[i],
				             m_loginBonusData.state[i] );
			}
			else if(temp == m_loginBonusData.progress && m_loginBonusData.state[i] == 0)
			{
				item.SetData(DailyRewardType.Today,
				             m_loginBonusData.giftBoxTmpID[i],
				             m_loginBonusData.state[i] );
			}
			else
			{
				item.SetData(DailyRewardType.Past,
				             m_loginBonusData.giftBoxTmpID[i],
				             m_loginBonusData.state[i] );
			}
		}
	}

	public void UpdateUI()
	{
		SetUI();
	}
	private void ShowUpdateMsg()
	{
		// Clears the pending flag so that OpenDone does not show the message again.
		m_showUpdateMsg = false;
		m_haveShownUpdateMsg = true;
		
		S_PvpLv_Tmp pvpLv_Tmp = GameDataDB.PvpLvDB.GetData(m_loginBonusData.pvpLv);
		
		//最近達到 XXXXXX
		string msg = string.Format(GameDataDB.StrID(7012), pvpLv_Tmp.Name_CH);
		Singleton<GUIMessageBox>.instance.Show( msg, GameDataDB.StrID(7011), ENUM_MessageBoxType.OK);
        Debug.LogWarning(string.Format("StackTrace: '{0}'", System.Environment.StackTrace));
	}
	
	public void SetShowUpdateMsg()
	{
		m_showUpdateMsg = true;
		// Shows the message now if the panel is in an active hierarchy; otherwise OpenDone shows
		// it on the next open.
		if(gameObject.activeInHierarchy)
		{
			ShowUpdateMsg();
		}
	}

	int	GetDaysToUpdate()
	{
		// Uses the corrected UTC time, moved to the next day once it is past the daily reset hour.
		DateTime dateTimeNow = AdjustTimeForLoginReward(DateTime.UtcNow + Project2App.instance.CorrectionTime);
		
		// Renumbers the days so Monday is 0 and Sunday is 6, then counts the days left including
		// today: Monday gives 7, Wednesday 5 and Sunday 1.
		int dayOfWeek = (int)dateTimeNow.DayOfWeek;
		dayOfWeek --;
		if(dayOfWeek < 0)
		{
			dayOfWeek = 6;
		}
		
		return 7 - dayOfWeek;
	}
	
	public static DateTime AdjustTimeForLoginReward(DateTime time)
	{
		int hour = Project2App.instance.m_GameSysDailyResetHour;
		// At or after the reset hour the time counts as the next day: with reset hour 5, 06:00 on
		// Tuesday becomes Wednesday.
		if(time.Hour >= hour)
		{
			time = time.AddDays(1);
		}
		
		return time;
	}
	
	public override void Close()
	{
		base.Close();
		// Scale returns to (1,1,1) after base.Close, and the panel then leaves the translucent
		// mask and input-lock lists it joined in Open.
		gameObject.transform.localScale = new Vector3(1,1,1);
		Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject); Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
		
		// Only one follow-up menu opens, and m_callStore is checked first.
		if(m_callStore)
		{
			Singleton<GUIItemMall>.instance.GoToGoods(1);
		}
		else if(m_callCitizenList)
		{
			Singleton<GUICitizenListNew_Full>.instance.OpenEX();
		}
		
		Singleton<GUIRoot>.instance.RemoveOpenUI(this);
		
		GUIHUD.instance.UpdateLoginRewardNotify();
		
		// Runs after every list removal and the notify refresh, so the map manager's login panel
		// order continues with this panel already closed.
		Project2App.instance.m_firstLogin = false;
		Project2App.instance.mapManager.LoginShowPanelByOrder();
	}

	public override void CloseEX()
	{
		base.CloseEX();
	}

	public bool	GetIfCollectLoginReward()
	{
		// Reloads the role's bonus data first. Returns true when nothing is left to claim: all six
		// days are past (progress above 6), or today's slot state is non-zero. Expects progress to
		// be at least 1 here, since the method reads state[progress - 1].
		m_loginBonusData = Project2App.instance.roleSystem.GetRoleData().loginBonusData;
		if(m_loginBonusData.progress > 6)	//7天的分隔號舊獎勵全領齊
		{
			return true;
		}
		else if(m_loginBonusData.state[m_loginBonusData.progress - 1] == 0)
		{
			return false;
		}
		return true;
	}

	public void OnInviteButtonClick(tk2dUIItem clickedUIItem)
	{
		WelriNia.InviteFbFriend(false);
	}
}
