/*
 * Runs a 14-cell slot reward board. It builds the cells in a ring and tracks which cells are still
 * unclaimed (state 0). It shows free-spin and refresh countdowns that poll themselves every
 * second, and drives a spin whose highlight cycles through only the unclaimed cells. A spin click
 * either starts at once or, with no free spins, asks the player to pay. sendSpinRequest then
 * starts the highlight, and Update speeds it up, waits for SetRewardItemGot to supply the won
 * cell, slows down and stops on it. The effect controller then shows the prize, and its finish
 * callback sets that cell's state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[PrefabAttribute("Prefabs/HUD/Menu/GUISlotReward")]

public class GUISlotReward : Singleton<GUISlotReward>
{
	public tk2dUIItem closeButton;

	public tk2dUIItem spinButton;

	public TMPro.TextMeshPro spinCost;

	public TextMesh freeSpinCount;

	public TextMesh freeSpinCountDown;

	public tk2dUIItem refreshButton;

	public TMPro.TextMeshPro refreshCost;

	public TextMesh refreshCountDown;

	public BoxCollider inputMaskCollider;

	public GUISlotItem itemRef;

	public GUISlotRewardEffectController effectController;

	public float xDis;

	public float yDis;

	private List<GUISlotItem> itemList = new List<GUISlotItem>();

	private List<int> availableItem = new List<int>();
    /// <summary>
    /// Raised at the end of each free-spin display update with the free spin count and the clamped
    /// time left, so once per second while that polling continues.
    /// </summary>
    public Action<int, TimeSpan> OnSlotAvailableTimeUpdate;

    private S_SlotBonusData slotBonusData;

	private const float maxInterval = 1f;

	private const float minInterval = 0.05f;

	private const float speedUpInterval = 0.1f;

	private const float speedDnInterval = 0.2f;

	private const float totalSpinTime = 5f;

	private const float speedUpTime = 3f;

	private const float SpinTimeOut = 120f; // 最久120秒，就會發生錯誤視窗，可以關閉

	/// <summary>
	/// Time since the highlight last moved; reset to zero on each step.
	/// </summary>
	private float spinTimer;

	/// <summary>
	/// Seconds since the spin started; drives the 3-second minimum before slowing, the 5-second
	/// minimum before stopping and the SpinTimeOut limit.
	/// </summary>
	private float spinTotal;

	private float spinInterval;

	/// <summary>
	/// Position in availableItem of the lit cell, not a cell index.
	/// </summary>
	private int spinIndex;

	private bool spinning;

	/// <summary>
	/// availableItem position at which the highlight stops speeding up, six places before the
	/// reward's position.
	/// </summary>
	private int dampingIdx;

	private int rewardIndex;

	private bool accelerating = true;

	/// <summary>
	/// Starts true so the first spin is allowed; sendSpinRequest clears it and SetRewardItemGot
	/// sets it again.
	/// </summary>
	private bool rewardGot = true;

	/// <summary>
	/// Paid spin costs in table order from switch rows 30 to 34, indexed by payCount; rows missing
	/// from the table are skipped, so later costs shift down.
	/// </summary>
	private List<int> SPINCOST = new List<int>();

	public void Awake()
	{
		for (int i = 30; i <= 34; i++)
		{
			S_FunctionSwitch_Tmp data = GameDataDB.FunctionSwitchDB.GetData(i);
			if (data != null)
			{
				SPINCOST.Add(data.Value1);
			}
		}
		// Row 40 holds the refresh price; the same row is read again on each refresh click.
		S_FunctionSwitch_Tmp data2 = GameDataDB.FunctionSwitchDB.GetData(40);
		if (data2 != null)
		{
			refreshCost.text = data2.Value1.ToString();
		}
		RefreshSlotDataAll();
	}

	public void RefreshSlotDataAll()
	{
		// Rebuilds from the role's current slot data: cells, free spin display and refresh
		// countdown.
		slotBonusData = Project2App.instance.roleSystem.GetRoleData().slotBonusData;
		CreateRewardItems();
		setSlotAvailableTime();
		setSlotRefreshTime();
	}

	public void updateSlotTime()
	{
		// Rereads the slot data but only updates the free spin display, leaving cells untouched.
		slotBonusData = Project2App.instance.roleSystem.GetRoleData().slotBonusData;
		setSlotAvailableTime();
	}

	private void Start()
	{
		InitPos();
		inputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
		closeButton.OnClickUIItem += OnCloseButtonClick;
		spinButton.OnClickUIItem += OnClickSpinButton;
		refreshButton.OnClickUIItem += OnClickRefreshButton;
		effectController.OnEffectFinish += OnEffectFinish;
	}

	private void CreateRewardItems()
	{
		// While the prize effect is still active, the rebuild is put off by one second and retried
		// until the effect object is inactive.
		if (effectController.gameObject.activeInHierarchy)
		{
			Invoke("CreateRewardItems", 1f);
			return;
		}
		BoxCollider spinCollider = spinButton.GetComponent<BoxCollider>();
		// The spin button stays disabled unless at least one cell is unclaimed after the rebuild.
		spinCollider.enabled = false;
		availableItem.Clear();
		if (itemList.Count > 0)
		{
			// Cells already exist, so they are only re-initialised; this path relies on itemList
			// holding all 14.
			for (int i = 0; i < 14; i++)
			{
				itemList[i].init(slotBonusData);
				if (slotBonusData.state[i] == 0)
				{
					availableItem.Add(i);
				}
			}
		}
		else
		{
			// Ring walk: the cell at index 0 is the template, and the offset (offsetX, offsetY) is built
			// up step by step. Index 7 is the turn, so indices 1-4 step +x, 5-7 step +y, 8-11 step
			// -x, and 12-13 step -y, which closes a 5 by 4 loop.
			int xSteps = 4;
			int turnIndex = 7;
			float offsetX = 0f;
			float offsetY = 0f;
			Vector3 localPosition = itemRef.transform.localPosition;
			for (int j = 0; j < 14; j++)
			{
				if (j == 0)
				{
					itemList.Add(itemRef.init(slotBonusData));
				}
				else
				{
					// For example j = 9 gives 9 % 7 = 2, and since j is past the turn, the cell
					// lands one xDis left of cell 8.
					int stepInHalf = j % turnIndex;
					if (stepInHalf <= xSteps && stepInHalf != 0)
					{
						if (j < turnIndex)
						{
							offsetX += xDis;
						}
						else
						{
							offsetX -= xDis;
						}
					}
					else if (j <= turnIndex)
					{
						offsetY += yDis;
					}
					else
					{
						offsetY -= yDis;
					}
					GameObject itemObject = UnityEngine.Object.Instantiate(itemRef.gameObject);
					itemObject.transform.name = j.ToString();
					itemObject.transform.parent = itemRef.transform.parent;
					itemObject.transform.localPosition = new Vector3(localPosition.x + offsetX, localPosition.y + offsetY, localPosition.z);
					itemList.Add(itemObject.GetComponent<GUISlotItem>().init(slotBonusData));
				}
				// Each cell whose state is 0 counts as unclaimed and joins the spin order in index
				// order.
				if (slotBonusData.state[j] == 0)
				{
					availableItem.Add(j);
				}
			}
		}
		if (availableItem.Count > 0)
		{
			spinCollider.enabled = true;
		}
		// The shared highlight index is set to -1, which matches no cell.
		GUISlotItem.shineIndex = -1;
	}

	public TimeSpan GetSlotAvailableTime()
	{
		// Wait left is availableTime minus the corrected clock; 10:00:30 against a corrected
		// 10:00:00 gives 30 seconds, and any time already past clamps to zero.
		TimeSpan timeSpan = slotBonusData.availableTime - (DateTime.UtcNow + Project2App.instance.CorrectionTime);
		if (timeSpan <= new TimeSpan(0L))
		{
			timeSpan = new TimeSpan(0L);
		}
		return timeSpan;
	}

	public TimeSpan GetSlotRefreshTime()
	{
		// Same clamp as GetSlotAvailableTime, measured against refreshTime.
		TimeSpan timeSpan = slotBonusData.refreshTime - (DateTime.UtcNow + Project2App.instance.CorrectionTime);
		if (timeSpan <= new TimeSpan(0L))
		{
			timeSpan = new TimeSpan(0L);
		}
		return timeSpan;
	}

	private void setSlotAvailableTime()
	{
		TimeSpan slotAvailableTime = GetSlotAvailableTime();
		int freeSpinCount = slotBonusData.freeSpinCount;
		// A count of 2 shows the free text with no countdown and does not reschedule, so polling
		// stops; 0 shows the paid cost and a countdown; any other value shows the free text and a
		// countdown. The countdown cases re-invoke this method every second, guarded by IsInvoking
		// so only one call is queued.
		switch (freeSpinCount)
		{
		default:
			if (!IsInvoking("setSlotAvailableTime"))
			{
				Invoke("setSlotAvailableTime", 1f);
			}
			spinCost.text = GameDataDB.StrID(183);
			this.freeSpinCount.text = string.Format(GameDataDB.StrID(2601), freeSpinCount);
			freeSpinCountDown.gameObject.SetActive(value: true);
			freeSpinCountDown.text = WelriNia.TimeSpanToString(slotAvailableTime) + " " + GameDataDB.StrID(2607);
			break;
		case 2:
			spinCost.text = GameDataDB.StrID(183);
			this.freeSpinCount.text = string.Format(GameDataDB.StrID(2601), 2);
			freeSpinCountDown.gameObject.SetActive(value: false);
			break;
		case 0:
			{
				if (!IsInvoking("setSlotAvailableTime"))
				{
					Invoke("setSlotAvailableTime", 1f);
				}
				// A payCount past the table reuses its last cost: with five costs and payCount 7,
				// Min(7, 4) picks the fifth.
				int index = Mathf.Min(slotBonusData.payCount, SPINCOST.Count - 1);
				int num = SPINCOST[index];
				spinCost.text = num.ToString();
				this.freeSpinCount.text = string.Format(GameDataDB.StrID(2601), freeSpinCount);
				freeSpinCountDown.gameObject.SetActive(value: true);
				freeSpinCountDown.text = WelriNia.TimeSpanToString(slotAvailableTime) + " " + GameDataDB.StrID(2607);
				break;
			}
		}
        OnSlotAvailableTimeUpdate?.Invoke(freeSpinCount, slotAvailableTime);
    }

	private void setSlotRefreshTime()
	{
		TimeSpan slotRefreshTime = GetSlotRefreshTime();
		// Unlike the free spin timer, this polling always reschedules and is cancelled only in
		// Close.
		if (!IsInvoking("setSlotRefreshTime"))
		{
			Invoke("setSlotRefreshTime", 1f);
		}
		refreshCountDown.text = GameDataDB.StrID(2606) + WelriNia.TimeSpanToString(slotRefreshTime);
	}

	private void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		// The menu is moved to the TouchDisabled layer before CloseEX starts, and Open restores
		// the GUI layer. Message boxes also use this method as their OK callback to shut the menu
		// after an error.
		WelriNia.ChangeLayersRecursively(base.transform, "TouchDisabled");
		CloseEX();
	}

	public override void Close()
	{
		base.Close();
		if (IsInvoking("setSlotRefreshTime"))
		{
			CancelInvoke("setSlotRefreshTime");
		}
		// The scale is reset to 1 so a later open starts at full size.
		base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		Project2App.instance.RemoveShowTranslucentMaskMenuList(base.gameObject);
		Project2App.instance.mapManager.RemoveLockInputMenuList(base.gameObject);
		Singleton<GUIRoot>.instance.RemoveOpenUI(this);
	}

	public override void OpenEX()
	{
		base.gameObject.SetActive(value: true);
		base.OpenEX();
	}

	public override void Open()
	{
		base.Open();
		WelriNia.ChangeLayersRecursively(base.transform, "GUI");
		Project2App.instance.AddShowTranslucentMaskMenuList(base.gameObject);
		Project2App.instance.mapManager.AddLockInputMenuList(base.gameObject);
		// sendSpinRequest takes the menu off this list during a spin, and the effect controller's
		// OnDisable adds it back.
		Singleton<GUIRoot>.instance.AddOpenUI(this, UICloseCondition.Both);
		// If the effect was left active, hiding it here runs its OnDisable cleanup.
		effectController.gameObject.SetActive(value: false);
	}

	public void SetRewardItemGot(int index)
	{
		// Takes the won cell index. Slowing starts six places ahead of it in availableItem,
		// wrapping: with ten unclaimed cells and the reward at position 2, 2 - 6 = -4 becomes 6.
		rewardIndex = index;
		if (!availableItem.Contains(rewardIndex))
		{
			// A reward that is not among the unclaimed cells gets an error box whose OK closes the
			// menu, and rewardGot stays false.
			Debug.LogError("slot reward not sync : wish get idx " + rewardIndex);
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(7202), GameDataDB.StrID(7101), ENUM_MessageBoxType.OK, OnCloseButtonClick);
		}
		else
		{
			dampingIdx = availableItem.IndexOf(rewardIndex) - 6;
			while (dampingIdx < 0)
			{
				dampingIdx += availableItem.Count;
			}
			// The effect gets a copy of the won cell now, while the highlight is still moving.
			effectController.setPrize(itemList[index]);
			rewardGot = true;
		}
	}

	private void OnEffectFinish()
	{
		// Sets the won cell to state 1 after the prize appears, using the rewardIndex stored by
		// SetRewardItemGot.
		itemList[rewardIndex].setState(1, "");
	}

	public void OnClickRefreshButton(tk2dUIItem uiItem)
	{
		// The refresh price defaults to 0 if row 40 is missing, which always passes the point
		// check.
		int a_value = 0;
		S_FunctionSwitch_Tmp data = GameDataDB.FunctionSwitchDB.GetData(40);
		if (data != null)
		{
			a_value = data.Value1;
		}
		// Enough item mall points opens a confirm box naming the time left and the price;
		// otherwise the box offers the top-up store instead.
		if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= a_value)
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(2604), ""));
			Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2605), WelriNia.TimeSpanToString(GetSlotRefreshTime()), a_value + WelriNia.GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint)));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(PayForRefresh);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
		else
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
			Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnGoToIAPOKClick);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
	}

	public void OnClickSpinButton(tk2dUIItem uiItem)
	{
		// A spin still waiting for its result is refused with an error box.
		if (!rewardGot)
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(7202), GameDataDB.StrID(7101), ENUM_MessageBoxType.OK, OnCloseButtonClick);
		}
		else if (slotBonusData.freeSpinCount <= 0)
		{
			// Paid spin: the price comes from the same clamped SPINCOST lookup as the display, and
			// confirming goes through PayForSpin.
			int index = Mathf.Min(slotBonusData.payCount, SPINCOST.Count - 1);
			int num = SPINCOST[index];
			if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= num)
			{
				Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(2602), ""));
				Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2603), num + WelriNia.GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint)));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(PayForSpin);
				Singleton<GUIOKCancelBox>.instance.OpenEX();
			}
			else
			{
				Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
				Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnGoToIAPOKClick);
				Singleton<GUIOKCancelBox>.instance.OpenEX();
			}
		}
		else
		{
			sendSpinRequest();
		}
	}

	private void sendSpinRequest()
	{
		// The button stays disabled until Update lands on the reward. After the request is sent,
		// the highlight starts with a 0.5-second step and moves once right away.
		spinButton.GetComponent<BoxCollider>().enabled = false;
		rewardGot = false;
		JsonSlot_SlotBonus.GetSlotBonus();
		accelerating = true;
		spinInterval = 0.5f;
		spinTotal = 0f;
		spinning = true;
		nextShine();
		effectController.gameObject.SetActive(value: true);
		// The menu leaves GUIRoot's open list during the spin; the effect controller's OnDisable
		// adds it back.
		Singleton<GUIRoot>.instance.RemoveOpenUI(this);
	}

	private void PayForRefresh(tk2dUIItem tk2d)
	{
		JsonSlot_SlotBonus.RefreshSlotBonus();
	}

	private void PayForSpin(tk2dUIItem tk2d)
	{
		// payCount is raised locally before the request, so updateSlotTime shows the next paid
		// price at once.
		Project2App.instance.roleSystem.GetRoleData().slotBonusData.payCount++;
		updateSlotTime();
		sendSpinRequest();
	}

	private void OnGoToIAPOKClick(tk2dUIItem tk2d)
	{
		Singleton<GUIItemMall>.instance.GoToIAP();
	}

	public void Update()
	{
		if (!spinning)
		{
			return;
		}
		// Each time spinTimer passes spinInterval, the highlight moves one cell. While
		// accelerating, the step shrinks by 0.1 to a 0.05 floor. Acceleration ends once the result
		// is known, more than 3 seconds have passed and the lit position equals dampingIdx; after
		// that each step grows by 0.2, up to 1 second.
		spinTimer += Time.deltaTime;
		spinTotal += Time.deltaTime;
		if (spinTimer >= spinInterval)
		{
			spinTimer = 0f;
			if (accelerating)
			{
				spinInterval -= 0.1f;
				if (spinInterval < 0.05f)
				{
					spinInterval = 0.05f;
				}
				if (rewardGot && spinTotal > 3f && spinIndex == dampingIdx)
				{
					accelerating = false;
				}
			}
			else
			{
				spinInterval += 0.2f;
				if (spinInterval > 1f)
				{
					spinInterval = 1f;
				}
			}
			// Past 120 seconds the spin stops, and an error box closes the menu on OK.
			if (spinTotal > SpinTimeOut)
			{
				spinning = false;
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(7202), GameDataDB.StrID(7101), ENUM_MessageBoxType.OK, OnCloseButtonClick);
				return;
			}
			nextShine();
			// The spin can stop only after 5 seconds with a known result, on the step that lights
			// the reward cell; if that step comes earlier, the highlight goes round again. On
			// stopping, the reward leaves availableItem, spinIndex keeps its old position so the
			// next spin resumes there, and the prize pops 0.2 seconds later.
			if (spinTotal >= 5f && rewardGot)
			{
				if (availableItem.Contains(rewardIndex))
				{
					if (GUISlotItem.shineIndex == rewardIndex)
					{
						spinIndex = availableItem.IndexOf(rewardIndex);
						availableItem.Remove(rewardIndex);
						spinning = false;
						Invoke("popPrize", 0.2f);
					}
				}
				else
				{
					Debug.LogError("slot reward not sync : wish get idx " + rewardIndex);
					if (!rewardGot)
					{
						Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(7202), GameDataDB.StrID(7101), ENUM_MessageBoxType.OK, OnCloseButtonClick);
						return;
					}
					spinning = false;
				}
				// The button is re-enabled only while unclaimed cells remain.
				spinButton.GetComponent<BoxCollider>().enabled = availableItem.Count > 0;
			}
		}
	}

	private void popPrize()
	{
		effectController.popUpPrize();
	}

	private void nextShine()
	{
		// Advances and wraps within availableItem: with five unclaimed cells, position 4 goes to 5
		// and wraps to 0. The lit cell index is then published through GUISlotItem.shineIndex.
		spinIndex++;
		while (spinIndex >= availableItem.Count)
		{
			spinIndex -= availableItem.Count;
		}
		GUISlotItem.shineIndex = availableItem[spinIndex];
		Project2App.PlaySoundEffectOneShotByGUID(20013);
	}
}
