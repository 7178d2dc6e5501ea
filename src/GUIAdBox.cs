/*
 * Shows a queue of advertisement entries one page at a time in a modal box. Callers queue entries
 * with AddShowData, then OpenEX shows the first one through UpdateUI. UpdateUI pops the entry and
 * sets the page number, check box, action button, countdown and language-specific texture. Closing
 * a page records it as hidden if the box is checked, then advances to the next entry or closes the
 * box. Closing the box unlocks map input, unloads advertisement textures and resumes the login
 * panel order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Prefab("Prefabs/HUD/Menu/AdBox")]
public class GUIAdBox : Singleton<GUIAdBox>
{
	public tk2dSpriteFromTexture m_Texture;

	public tk2dUIItem m_CloseButton;

	public TextMesh m_PageText;

	public tk2dUIItem m_OKButton;

	public TextMesh m_OKButtonText;

	public tk2dUIToggleControl m_NotShowCheckBox;

	public TextMesh m_NotShowText;

	public TextMesh m_RemainTimeText;

	public TextMesh m_RemainTimeExpiredText;

	public GameObject m_InputMaskCollider;

	//防誤觸
	public tk2dUIItem m_InputItemCollider;

	/// <summary>
	/// Entry currently on screen; UpdateUI assigns it and removes it from m_DataToShow.
	/// </summary>
	private S_AD_Tmp m_AdTmp;

	/// <summary>
	/// Set once the countdown reaches zero, after which OK shows a message instead of acting.
	/// UpdateUI resets it for each page.
	/// </summary>
	private bool m_IsExpired;

	/// <summary>
	/// Queue length at open time, used to compute page numbers as entries are consumed.
	/// </summary>
	private int m_TotalPage;

	private List<S_AD_Tmp> m_DataToShow = new List<S_AD_Tmp>();

	protected virtual void Awake()
	{
	}

	private void Start()
	{
		InitPos();
		this.m_OKButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnOKButtonClick);
		this.m_CloseButton.OnClickUIItem += new Action<tk2dUIItem>(this.OnCloseButtonClick);
		this.m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
		this.m_InputMaskCollider.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
		this.m_NotShowText.text = GameDataDB.StrID(6101);
	}

	public override void OpenEX()
	{
		// An empty queue means the box does not open at all.
		if (this.m_DataToShow.Count <= 0)
		{
			return;
		}
		this.m_TotalPage = this.m_DataToShow.Count;
		base.gameObject.SetActive(true);
		this.UpdateUI();
		base.OpenEX();

		//防誤觸
		m_InputItemCollider.enabled = false;
	}

	public override void OpenDone()
	{
		// Re-enables the input item that OpenEX disabled, so clicks register only after the base
		// class reports the opening done.
		base.OpenDone();
		
		//防誤觸
		m_InputItemCollider.enabled = true;
	}

	public override void Open()
	{
		if (Project2App.instance.GetCurrentGameState().name == "MainState")
		{
			// In the main scene, the box registers in the map manager's input-lock list; Close
			// removes it under the same state check.
			Project2App.instance.mapManager.AddLockInputMenuList(base.gameObject);
		}
		this.m_InputMaskCollider.SetActive(true);
		base.Open();
	}

	public override void Close()
	{
		base.Close();
		this.m_InputMaskCollider.GetComponent<tk2dSlicedSprite>().color = new Color(1f, 1f, 1f, 1f);
		if (Project2App.instance.GetCurrentGameState().name == "MainState")
		{
			Project2App.instance.mapManager.RemoveLockInputMenuList(base.gameObject);
		}
		Project2App.instance.m_TextureManager.UnLoadTexture(DalvitixTextureManager.ENUM_TextureType.ENUM_TextureType_Advertisement);
		Project2App.instance.mapManager.LoginShowPanelByOrder();
	}

	public override void CloseEX()
	{
		base.CloseEX();
		this.m_InputItemCollider.enabled = false;
		GUIHUD.instance.UpdateAdsButton();
		Singleton<GUIRoot>.instance.RemoveOpenUI(this);
	}

	private void CloseADCB()
	{
		this.OnCloseButtonClick(null);
	}

	private void OnCloseButtonClick(tk2dUIItem clickedUIItem)
	{
		// Stops the current page's one-second countdown before advancing, so a new page does not
		// run two timers.
		this.CancelInvoke("UpdateRemainTime");
		if (this.m_NotShowCheckBox.IsOn)
		{
			// Stores the entry's GUID in the not-show list and saves immediately.
			Project2App.instance.m_GameDataManager.m_GameSystemData.AddAdNotShow(this.m_AdTmp.GetGUID());
			Project2App.instance.m_GameDataManager.SaveData();
		}
		// Entries remaining means the next page is shown instead of closing.
		if (this.m_DataToShow.Count > 0)
		{
			this.UpdateUI();
			return;
		}
		this.CloseEX();
	}

	private void OnOKButtonClick(tk2dUIItem clickedUIItem)
	{
		if (this.m_IsExpired)
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(6129), GameDataDB.StrID(6128), ENUM_MessageBoxType.OK);
			return;
		}
		// The action depends on the mall item ID and ButtonType. With an ID, type 1 opens that
		// mall item and logs an analytics event with the player level, and type 3 scrolls the
		// summon diamond slot. Without one, type 2 opens the link unless it is "-1", 4 jumps to
		// messages, 5 opens event missions, and 6 also opens the first mail whose title contains
		// the ad's mail title text. The box stays open in every case.
		if (this.m_AdTmp.ItemmallID != -1)
		{
			if (this.m_AdTmp.ButtonType == 1)
			{
				S_ItemMall_Tmp sItemMallTmp = GameDataDB.ItemMallDB.GetData(this.m_AdTmp.ItemmallID);
				Singleton<GUIItemMall>.instance.GoToItem(sItemMallTmp);
				//TDSCO
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
				Project2App.instance.m_TalkingDataManager.OnEvent("ClickIAPAdButton", dictionary);
				return;
			}
			if (this.m_AdTmp.ButtonType == 3)
			{
				S_ItemMall_Tmp sItemMallTmp2 = GameDataDB.ItemMallDB.GetData(this.m_AdTmp.ItemmallID);
				Singleton<GUISummon>.instance.ScrollDiamondSlot(sItemMallTmp2);
			}
		}
		else
		{
			if (this.m_AdTmp.ButtonType == 2)
			{
				if (this.m_AdTmp.Link != "-1")
				{
					Application.OpenURL(this.m_AdTmp.Link);
					return;
				}
				WelriNia.DebugErrorLogForUnityEditor("m_AdTmp.Link 無資料");
				return;
			}
			else if (this.m_AdTmp.ButtonType == 4)
			{
				Singleton<GUIMessage>.instance.JumpToMessage(-1f);
				return;
			}
			else if (this.m_AdTmp.ButtonType == 5)
			{
				Singleton<GUIMissionListMenu>.instance.OpenEventMission();
				return;
			}
			else
			{
				if (this.m_AdTmp.ButtonType == 6)
				{
					Singleton<GUIMessage>.instance.JumpToMessage(-1f);
					MailShowData mailShowData = null;
					foreach (KeyValuePair<int, S_MailData> keyValuePair in Project2App.instance.roleSystem.GetRoleData().mailData)
					{
						S_MailData value = keyValuePair.Value;
						string text = value.title;
						// A mail with an empty title is matched by its gift box template name; a
						// missing template stops the whole search.
						if (string.IsNullOrEmpty(text))
						{
							S_GiftBox_Tmp data = GameDataDB.GiftBoxDB.GetData(value.giftBoxID);
							if (data == null)
							{
								Debug.LogError("無法取得禮包樣版");
								return;
							}
							text = data.Name_CH;
						}
						string openMailTitleText = this.m_AdTmp.GetOpenMailTitleText();
						ZalleNo.Log(MsgLv.ENUM_MainScene, "此廣告要開啟的標題是 = {0}", new object[]
						{
							openMailTitleText
						});
						if (text.Contains(openMailTitleText))
						{
							mailShowData = new MailShowData();
							mailShowData.mailData = value;
							mailShowData.Key = keyValuePair.Key;
							break;
						}
					}
					if (mailShowData != null)
					{
						Singleton<GUIMessageMenuBox>.instance.Show(mailShowData);
					}
				}
			}
		}
	}

	public void AddShowData(S_AD_Tmp data)
	{
		this.m_DataToShow.Add(data);
	}

	private void UpdateUI()
	{
		this.m_IsExpired = false;
		this.m_NotShowCheckBox.IsOn = false;
		this.m_AdTmp = this.m_DataToShow[0];
		this.m_DataToShow.RemoveAt(0);
		// An entry already past its end time is skipped by running the close logic, which shows
		// the next page or closes the box.
		if (this.m_AdTmp.EndTime != "-1" && WelriNia.RemainTime(this.m_AdTmp.GetEndTime()).TotalSeconds <= 0.0)
		{
			this.OnCloseButtonClick(null);
			return;
		}
		// The page number counts entries consumed so far. With a total of 3, after the first pop
		// Count is 2, giving 3 - 3 + 1 = 1.
		int num = this.m_TotalPage - (this.m_DataToShow.Count + 1) + 1;
		this.m_PageText.text = string.Format("{0} / {1}", num, this.m_TotalPage);
		this.m_PageText.GetComponent<DalvitixShadowText>().UpdateFont();
		if (this.m_AdTmp.DontBother == 0)
		{
			this.m_NotShowCheckBox.gameObject.SetActive(false);
		}
		else
		{
			this.m_NotShowCheckBox.gameObject.SetActive(true);
		}
		if (this.m_AdTmp.ButtonType == 0)
		{
			this.m_OKButton.gameObject.SetActive(false);
		}
		else
		{
			this.m_OKButton.gameObject.SetActive(true);
			// The caption string ID is offset by ButtonType.
			this.m_OKButtonText.text = GameDataDB.StrID(6102 + this.m_AdTmp.ButtonType);
			this.m_OKButtonText.GetComponent<DalvitixShadowText>().UpdateFont();
		}
		if (this.m_AdTmp.EndTime != "-1")
		{
			// Refreshes the countdown immediately and then every second; an EndTime of "-1" means
			// no deadline, so both labels stay hidden.
			base.InvokeRepeating("UpdateRemainTime", 0f, 1f);
		}
		else
		{
			this.m_RemainTimeText.gameObject.SetActive(false);
			this.m_RemainTimeExpiredText.gameObject.SetActive(false);
		}
		this.m_Texture.gameObject.SetActive(false);
		string text;
		if (Project2App.GetGameSystemData().languageType == ENUM_LanguageType.ENUM_LanguageType_TW)
		{
			text = this.m_AdTmp.TextureID_TW;
		}
		else if (Project2App.GetGameSystemData().languageType == ENUM_LanguageType.ENUM_LanguageType_ZHCN)
		{
			text = this.m_AdTmp.TextureID_CN;
		}
		else
		{
			text = this.m_AdTmp.TextureID_EN;
		}
		// The texture is chosen by language and loads asynchronously; the sprite stays hidden
		// until the SetTexture callback runs.
		base.StartCoroutine(Project2App.instance.m_TextureManager.PreLoadTexture(text, new DalvitixTextureManager.TextureLoaded(this.SetTexture)));
		// Registers Backspace to close the current page, once for each page shown.
		Singleton<GUIRoot>.instance.AddOpenUI(base.gameObject, new Action(this.CloseADCB), UICloseCondition.Backspace);
	}

	private void SetTexture(Texture texture)
	{
		this.m_Texture.gameObject.SetActive(true);
		this.m_Texture.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
	}

	private void UpdateRemainTime()
	{
		TimeSpan timeSpan = WelriNia.RemainTime(this.m_AdTmp.GetEndTime());
		// While time remains, shows the countdown. At zero, swaps to the expired label and sets
		// m_IsExpired; the repeating call keeps running until the page is closed.
		if (timeSpan.TotalSeconds > 0.0)
		{
			this.m_RemainTimeText.text = GameDataDB.StrID(6102) + WelriNia.TimeSpanToString(timeSpan);
			this.m_RemainTimeText.gameObject.SetActive(true);
			this.m_RemainTimeExpiredText.gameObject.SetActive(false);
			return;
		}
		this.m_RemainTimeExpiredText.text = GameDataDB.StrID(6128);
		this.m_RemainTimeText.gameObject.SetActive(false);
		this.m_RemainTimeExpiredText.gameObject.SetActive(true);
		this.m_IsExpired = true;
	}
}
