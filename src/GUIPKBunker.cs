/*
 * Shows the three defender or attacker slots of one city in PK mode and lets the player change
 * them by clicking or dragging. Open resets every slot button, then fills it from the role's
 * defense list (type 0) or the account's attack list (type 1). Each button's name stores its slot
 * index and the citizen GUID it shows, and the click, drag and drop handlers read their state back
 * from that name. Drop either sends a deploy request to the server (defense) or deploys through
 * pkManager and reopens the menu (attack). Every drop path ends by calling GUIExchangeInfo.Drop().
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

[Prefab("Prefabs/HUD/Menu/PKBunkerMenu")]
public class GUIPKBunker : Singleton<GUIPKBunker>
{
	public int Type{get{return m_Type;}}				// 0为防守单位列表，1为攻击单位列表
	public int GUID{get{return m_GUID;}}				// 城市GUID

	private bool m_IsFirstInit = false;					// 是否是第一次被初始化
	private int m_Type;									// 0为防守单位列表，1为攻击单位列表
	private int m_GUID;									// 城市GUID
	/// <summary>
	/// Citizen GUID shown in each slot, or -1 when the slot is empty; Open sets it and drop reads
	/// it to choose between adding and switching.
	/// </summary>
	private int[] m_AssignCitizenGUID = new int[3];		// 每个按钮对应的市民

	public TextMesh m_BunkerDescText;					// 据点描述文字
	/// <summary>
	/// Button i is slot i; its name is "AssignButton" + slot digit + citizen GUID, so an empty slot
	/// 1 is "AssignButton1-1" and slot 2 holding citizen 57 is "AssignButton257".
	/// </summary>
	public tk2dUIItem[] m_AssignButtons = new tk2dUIItem[3]{null, null, null};	// 指派按钮集合

	private void Start()
	{
		// The description label is filled once from the GameDataDB string table, not on each Open.
		m_BunkerDescText.text = GameDataDB.StrID(3703);
	}

	/// <summary>
	/// type chooses the defense (0) or attack (1) list and guid is the city; both are kept so the
	/// drag and drop handlers can build packed positions later.
	/// </summary>
	public void Open(int type, int guid)
	{
		m_Type = type;
		m_GUID = guid;

		// 第一次初始化UI物件
		if(false == m_IsFirstInit)
		{
			// Parenting under the HUD anchor and copying the prefab's local position happen only
			// on the first Open, since later calls reuse the same object.
			SetParent(GUIHUD.instance.m_LowerCenterAnchor);

			if(null != m_Prefab)
				transform.localPosition = m_Prefab.transform.localPosition;

			m_IsFirstInit = true;
		}

		gameObject.SetActive(true);

		// 初始化UI按钮
		for(int i=0; i<3; ++i)
		{
			// Every slot first gets the empty name form, index plus "-1", so a slot with no entry
			// in the list stays marked empty.
			m_AssignButtons[i].name = "AssignButton" + i.ToString() + "-1";
			m_AssignButtons[i].transform.Find("ButtonGraphic/Portrait").gameObject.SetActive(false);
			m_AssignButtons[i].transform.Find("ButtonGraphic/StarIcon").gameObject.SetActive(false);
			m_AssignButtons[i].transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().SetSprite("Frame1_new");
			m_AssignButtons[i].transform.Find("ButtonGraphic/LevelText").gameObject.SetActive(false);

			// Removing each handler before adding it keeps repeated Open calls from attaching the
			// same handler twice.
			m_AssignButtons[i].OnClickUIItem -= OnAssignButtonClick;
			m_AssignButtons[i].OnDragUIItem -= OnAssignButtonDrag;
			m_AssignButtons[i].OnDropUIItem -= OnAssignButtonDrop;

			m_AssignButtons[i].OnClickUIItem += OnAssignButtonClick;
			m_AssignButtons[i].OnDragUIItem += OnAssignButtonDrag;
			m_AssignButtons[i].OnDropUIItem += OnAssignButtonDrop;

			m_AssignCitizenGUID[i] = -1;
		}		

		if(0 == type)	// 防守单位列表
		{
			foreach(var pair in Project2App.instance.roleSystem.GetRoleData().pkDefCitizen)
			{
				// defPos packs city and slot as city*10 + slot: with defPos 42, 42/10 = 4 must
				// equal guid and 42%10 = 2 is the slot.
				if((-1 == pair.Value.citizenGUID) || (pair.Value.defPos/10 != guid))
					continue;

				int position = pair.Value.defPos % 10;

				S_CitizenData data = Project2App.instance.roleSystem.GetRoleData().citizenData[pair.Value.citizenGUID];
				if( null == data )
					return;

				S_Citizen_Tmp tmpData = GameDataDB.CitizenDB.GetData(Project2App.instance.roleSystem.GetRoleData().citizenData[pair.Value.citizenGUID].tmpID);

				if( null == tmpData )
					return;

				// Renaming the button to hold the citizen GUID is what the click, drag and drop
				// handlers parse later.
				m_AssignButtons[position].name = "AssignButton" + position.ToString() + data.guid.ToString();
				m_AssignCitizenGUID[position] = data.guid;

				m_AssignButtons[position].transform.Find("ButtonGraphic/Portrait").gameObject.SetActive(true);
				m_AssignButtons[position].transform.Find("ButtonGraphic/Portrait").GetComponent<tk2dSprite>().SetSprite( tmpData.ResID );

				m_AssignButtons[position].transform.Find("ButtonGraphic/StarIcon").gameObject.SetActive(true);
				m_AssignButtons[position].transform.Find("ButtonGraphic/StarIcon").GetComponent<tk2dSprite>().SetSprite( "Icon_Star"+tmpData.StarLV );

				m_AssignButtons[position].transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().SetSprite( "Frame1_Star"+tmpData.StarLV );

				m_AssignButtons[position].transform.Find("ButtonGraphic/LevelText").gameObject.SetActive(true);
				m_AssignButtons[position].transform.Find("ButtonGraphic/LevelText").GetComponent<TextMeshPro>().text = "<sub>Lv </sub>" + data.normalLV.ToString();
			}
		}
		else if(1 == type)	// 攻击单位列表
		{
			string accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

			List<S_PKAtkCitizen> citizens = null;
			// The attack list is keyed by account name; an account with no entry leaves citizens
			// null, so every slot stays empty.
			Project2App.GetGameSystemData().PKAttackCitizens.TryGetValue(accountName, out citizens);

			if(null != citizens)
			{
				for(int i=0; i<citizens.Count; ++i)
				{	
					// atkPos uses the same city*10 + slot packing as defPos.
					if((-1 == citizens[i].citizenGUID) || (citizens[i].atkPos/10 != guid))
						continue;

					int position = citizens[i].atkPos % 10;

					S_CitizenData data = Project2App.instance.roleSystem.GetRoleData().citizenData[citizens[i].citizenGUID];
					if( null == data )
						return;

					S_Citizen_Tmp tmpData = GameDataDB.CitizenDB.GetData(Project2App.instance.roleSystem.GetRoleData().citizenData[citizens[i].citizenGUID].tmpID);
					if( null == tmpData )
						return;

					m_AssignButtons[position].name = "AssignButton" + position.ToString() + data.guid.ToString();
					m_AssignCitizenGUID[position] = data.guid;

					m_AssignButtons[position].transform.Find("ButtonGraphic/Portrait").gameObject.SetActive(true);
					m_AssignButtons[position].transform.Find("ButtonGraphic/Portrait").GetComponent<tk2dSprite>().SetSprite( tmpData.ResID );

					m_AssignButtons[position].transform.Find("ButtonGraphic/StarIcon").gameObject.SetActive(true);
					m_AssignButtons[position].transform.Find("ButtonGraphic/StarIcon").GetComponent<tk2dSprite>().SetSprite( "Icon_Star"+tmpData.StarLV );

					m_AssignButtons[position].transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().SetSprite( "Frame1_Star"+tmpData.StarLV );

					m_AssignButtons[position].transform.Find("ButtonGraphic/LevelText").gameObject.SetActive(true);
					m_AssignButtons[position].transform.Find("ButtonGraphic/LevelText").GetComponent<TextMeshPro>().text = "<sub>Lv </sub>" + data.normalLV.ToString();
				}
			}
		}
	}

	/// <summary>
	/// Builds the packed position the deploy calls expect: city 4, slot 2 gives 42.
	/// </summary>
	private int GetPosIndex(int slotID)
	{
		return m_GUID*10 + slotID;
	}

	/// <summary>
	/// Highlights the clicked slot, opens the mini citizen list in Battle mode if it is not already
	/// showing, and selects that slot's citizen in it.
	/// </summary>
	private void OnAssignButtonClick(tk2dUIItem clickedUIItem)
	{
		// 取出UI按钮对应的位置
		int position = System.Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignButton".Length, 1));

		// 取消所有市民的选择
		for( int j=0; j<m_AssignButtons.Length; ++j )
			m_AssignButtons[j].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
		
		// 选取目前的指派按钮
		m_AssignButtons[position].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(true);

		// 初始化类型为城市攻防
		Singleton<GUICitizenListNew_Mini>.instance.SetBuildingGUID(Project2App.instance.pkManager.BuildingArena.m_GUID);

		if(!Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
		{
			Singleton<GUICitizenListNew_Mini>.instance.CustomOpen(false, ENUM_CitizenListNewShowType.Battle);
			Singleton<GUICitizenListNew_Mini>.instance.RefreshPosForBuildingMenu(true);
		}

		// 取出市民列表中选择的值
		int guid = System.Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignButton0".Length));
		// An empty slot has no citizen to select, so the first entry shown in the list is
		// selected.
		if(-1 == guid)
			guid = Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.m_DisplayData[0].guid;

		Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.SetSelectSlotIDByGUID(guid);
	}

	/// <summary>
	/// Starts a drag from a slot by storing its source type, citizen GUID and packed position in
	/// GUIExchangeInfo, so the drop target knows where the citizen came from.
	/// </summary>
	private void OnAssignButtonDrag(tk2dUIItem clickedUIItem)
	{
		// 取出UI按钮对应的位置
		int position = System.Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignButton".Length, 1));
	
		// 取出拖动的市民GUID
		int draggedCitizenGUID = System.Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignButton0".Length));
		// A drag starts only when the parsed GUID is a key in the role's citizenData.
		if(!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(draggedCitizenGUID))
			return;
		
		// 赋值拖放信息
		S_ExchangeData exchangeInfo = new S_ExchangeData();

		if(0 == m_Type)
		{
			exchangeInfo.m_From_type = ENUM_EXCHANGE_TYPE.PK_DEFENSE;
		}
		else
		{
			exchangeInfo.m_From_type = ENUM_EXCHANGE_TYPE.PK_ATTACK;
		}

		exchangeInfo.m_GUID = draggedCitizenGUID;
		exchangeInfo.m_SlotID = GetPosIndex(position);

		if(null != GUIExchangeInfo.instance)
			GUIExchangeInfo.instance.Drag(exchangeInfo);
	}

	/// <summary>
	/// Handles a citizen dropped on a slot from the mini citizen list or from another slot, then
	/// clears the drag state through GUIExchangeInfo.Drop().
	/// </summary>
	private void OnAssignButtonDrop(tk2dUIItem clickedUIItem)
	{
		if(ENUM_EXCHANGE_TYPE.NONE == GUIExchangeInfo.instance.m_Info.m_From_type)
		{
			GUIExchangeInfo.instance.Drop();
			return;
		}
		
		// 拖动对象为空
		S_ExchangeData dragInfo = GUIExchangeInfo.instance.m_Info;
		if(null == dragInfo)
		{
			GUIExchangeInfo.instance.Drop();
			return;
		}

		// 取出UI按钮对应的位置
		int position = System.Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignButton".Length, 1));
		
		// 取出当前上阵的市民GUID
		int targetCitizenGUID = System.Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignButton0".Length));

		S_CitizenData data = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(targetCitizenGUID, out data);

		// Dropping a citizen back on the slot that already shows it does nothing beyond ending the
		// drag.
		if((null != data) && (targetCitizenGUID == dragInfo.m_GUID)) 
		{
			GUIExchangeInfo.instance.Drop();
			return;
		}

		S_CitizenData dragData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(dragInfo.m_GUID, out dragData);
		if(null == dragData)
		{
			GUIExchangeInfo.instance.Drop();
			return;
		}

		if(0 == m_Type)
		{
			int pkDefPos = GetPosIndex(position);

			if(ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI == dragInfo.m_From_type)
			{
				// When the defense roster is full, a new citizen can still replace an occupied
				// slot but cannot fill an empty one.
				if(Project2App.instance.pkManager.IsDefenseCitizenReachMax() && m_AssignCitizenGUID[position] < 0)
				{
					GUIExchangeInfo.instance.Drop();
					return;
				}

				// The deploy call sends a server request; the wait screen is shown only when the
				// call returns true.
				if(JsonSlot_PK.PKDefCitizenDeploy(ENUM_PKDefCitizenDeployType.ENUM_PKDefCitizenDeployType_Add, pkDefPos, dragInfo.m_GUID))
					Singleton<GUIWaitServerResponse>.instance.Show();
			}
			else if(ENUM_EXCHANGE_TYPE.PK_DEFENSE == dragInfo.m_From_type)
			{
				// When a defender is moved onto an occupied slot the two are switched; when the
				// slot is empty the defender is added there.
				if(-1 != m_AssignCitizenGUID[position])
				{
					if(JsonSlot_PK.PKDefCitizenDeploy(ENUM_PKDefCitizenDeployType.ENUM_PKDefCitizenDeployType_Switch, pkDefPos, dragInfo.m_GUID))
						Singleton<GUIWaitServerResponse>.instance.Show();
				}
				else
				{
					if(JsonSlot_PK.PKDefCitizenDeploy(ENUM_PKDefCitizenDeployType.ENUM_PKDefCitizenDeployType_Add, pkDefPos, dragInfo.m_GUID))
						Singleton<GUIWaitServerResponse>.instance.Show();
				}
			}
			else
			{
				Debug.LogError("OnAssignButtonDrop assign error!!!");
			}

			GUIExchangeInfo.instance.Drop();
		}
		else if(1 == m_Type)
		{
			// The attack limit is skipped for drags from another attack slot, because moving
			// within the list does not add a citizen.
			if((GUIExchangeInfo.instance.m_Info.m_From_type != ENUM_EXCHANGE_TYPE.PK_ATTACK) && 
				Project2App.instance.pkManager.IsAttackCitizenReachMax() && m_AssignCitizenGUID[position] < 0)
			{
				GUIExchangeInfo.instance.Drop();
				return;
			}

			int pkAtkPos = GetPosIndex(position);
			// The attack deploy goes through pkManager rather than the JsonSlot_PK server call
			// used for defense, and the menu is then closed and reopened with the same type and
			// city so the buttons are rebuilt from the attack list.
			Project2App.instance.pkManager.PKAtkCitizenDeploy(pkAtkPos, dragInfo.m_GUID);
			Close();				
		
			Open(m_Type, m_GUID);
			GUIExchangeInfo.instance.Drop();
		}
	}
}
