/*
 * Drives one tourist agent through a visit cycle: it walks to buildings picked by profit, and
 * after each visit rolls an outcome that may make it chat with a neighbour, show a collectable
 * gift icon, or offer a rewarded ad, until three visits send it back to the teleport.
 * ReachDestination is the hub that runs after every walk; Shopping and AfterShopping choose the
 * next leg and outcome, and PlayHappy, HappyShopping and ShowHappyIcon stage the icon. Tapping the
 * icon grants a weighted random gift or starts the ad path, whose AdsFinished, AdsSkipped and
 * AdsFailed callbacks reset state. Timed steps are chained with Invoke by method name, so renaming
 * any of them breaks the chain silently.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;
using TMPro;
using Robot;

public class Tourist : Agent
{
	/// <summary>
	/// Static, so every tourist shares it; it holds the ad index read at the last ad tap and is
	/// shown after "#" in the ad error messages.
	/// </summary>
	private static int m_LastAdIndex = 0;

	/// <summary>
	/// Happy means an icon or ad offer is pending, so AfterShopping results 2 and 3 are ignored.
	/// Talking is only a request: Step turns it into a conversation once an adjacent talking
	/// tourist is found, and PlayTalking resets it to None.
	/// </summary>
	private ENUM_TouristState m_State = ENUM_TouristState.ENUM_TouristState_None;

	/// <summary>
	/// Counts finished building visits; once it reaches 3 the tourist heads for the teleport.
	/// </summary>
	private int m_ShoppingTime = 0;

	private Building m_NewShoppingTarget = null;

	private Building m_LastShoppingTarget = null;

	/// <summary>
	/// True for 5 seconds after each arrival, cleared by DisableShoppingFlag.
	/// </summary>
	private bool m_ShoppingFlag = false;

	/// <summary>
	/// Marks that the current walk ends at a building entry for the happy pose, which changes what
	/// ReachDestination does on arrival.
	/// </summary>
	private bool m_HappyFlag = false;

	public GameObject m_HappyIcon = null;

	public tk2dSprite m_HappyIconSprite = null;

	public BoxCollider m_HappyIconCollider = null;

	/// <summary>
	/// Set when the outcome roll gives 3; it selects the ad sprite over the plain gift sprite when
	/// the icon is shown.
	/// </summary>
	private bool m_AdsFlag = false;

	public TextMeshPro m_AdsRewardText = null;

	private int m_AdsRewardCount = 0;

	private bool m_AdsPlaying = false;

	public tk2dSprite m_TalkingBubble = null;

	private Tourist m_TalkingTarget = null;

	private GameObject m_ResourceCollectNumberText = null;

	private ENUM_VisitorGiftType m_BonusType;

	private int m_TempResourceCount = 0;

	/// <summary>
	/// True for the tourist that was approached in a conversation; it swaps the pauses in
	/// TalkingStep2 and TalkingStep8 so the two bubbles alternate.
	/// </summary>
	private bool m_Passive = false;

	/// <summary>
	/// Lets AdsFailed retry once before showing an error; only AdsFinished sets it back to false.
	/// </summary>
	private bool m_AdHasFailed = false;

	public ENUM_TouristState State
	{
		get
		{
			return m_State;
		}
	}

	public Building NewShoppingTarget
	{
		get
		{
			return m_NewShoppingTarget;
		}
	}

	public GameObject HappyIcon
	{
		get
		{
			return m_HappyIcon;
		}
	}

	public BoxCollider HappyIconCollider
	{
		get
		{
			return m_HappyIconCollider;
		}
	}

	public bool ShoppingFlag
	{
		get
		{
			return m_ShoppingFlag;
		}
	}

	/// <summary>
	/// Clears all per-visit state and cancels pending Invokes so a reused agent carries nothing
	/// over. With onMap the tourist appears on a random road tile partway through its visit:
	/// m_ShoppingTime is drawn from 0 to 3, so three times in four it walks to a building, and on 3
	/// it leaves at once for the teleport. Without onMap it starts from the teleport with zero
	/// visits.
	/// </summary>
	public void Init(int guid, bool onMap)
	{
		Init(guid);
		m_State = ENUM_TouristState.ENUM_TouristState_None;
		m_NewShoppingTarget = null;
		m_LastShoppingTarget = null;
		m_ShoppingFlag = false;
		m_HappyFlag = false;
		m_AdsFlag = false;
		m_AdsRewardCount = 0;
		m_AdsPlaying = false;
		m_TalkingTarget = null;
		m_TempResourceCount = 0;
		m_Passive = false;
		CancelInvoke();
		if (onMap)
		{
			m_ShoppingTime = UnityEngine.Random.Range(0, 4);
			if (m_ShoppingTime < 3)
			{
				Tile initTile = FindRandomRoadTile();
				m_NewShoppingTarget = m_AgentManager.FindBuildingByProfit();
				Goto(initTile, m_NewShoppingTarget, 0f);
			}
			else
			{
				Tile initTile2 = FindRandomRoadTile();
				Goto(initTile2, m_MapManager.Teleport);
			}
		}
		else
		{
			m_ShoppingTime = 0;
			Shopping();
		}
	}

	public void AttachUI()
	{
		GameObject prefab = Resources.Load("Prefabs/Agent/HappyIcon") as GameObject;
		m_HappyIcon = UnityEngine.Object.Instantiate(prefab);
		m_HappyIcon.transform.parent = base.transform.Find("AP_HappyIcon");
		m_HappyIcon.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
		m_HappyIcon.SetActive(false);
		m_HappyIcon.GetComponent<tk2dUIItem>().OnClickUIItem += OnClickHappyIcon;
		m_HappyIconSprite = m_HappyIcon.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
		m_HappyIconCollider = m_HappyIcon.GetComponent<BoxCollider>();
		m_AdsRewardText = m_HappyIcon.transform.Find("AdsRewardText").GetComponent<TextMeshPro>();
		GameObject prefab2 = Resources.Load("Prefabs/Agent/TalkingBubble") as GameObject;
		GameObject talkingBubble = UnityEngine.Object.Instantiate(prefab2);
		talkingBubble.transform.parent = base.transform.Find("AP_TalkingBubble");
		talkingBubble.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
		talkingBubble.SetActive(false);
		m_TalkingBubble = talkingBubble.GetComponent<tk2dSprite>();
	}

	/// <summary>
	/// Reschedules itself every 30 seconds while an ad is playing, so the tourist is not removed
	/// while an ad callback may still arrive.
	/// </summary>
	public void DelayDestroy()
	{
		if (m_AdsPlaying)
		{
			Invoke("DelayDestroy", 30f);
		}
		else
		{
			CancelInvoke();
			m_MeshRenderer.enabled = false;
			m_AgentManager.DestroyTourist(m_GUID);
		}
	}

	/// <summary>
	/// Before moving, a tourist in the Talking state with no partner and a visible mesh scans the
	/// other visible Talking tourists for one on the tile directly above, below, left or right; the
	/// first match wins.
	/// </summary>
	public override void Step()
	{
		m_LocatedTile = m_MapManager.GetTile((uint)m_PathNodes[m_PathNodeIndex].x, (uint)m_PathNodes[m_PathNodeIndex].y);
		if (m_State == ENUM_TouristState.ENUM_TouristState_Talking && m_TalkingTarget == null && m_MeshRenderer.enabled)
		{
			for (int i = 0; i < m_AgentManager.Tourists.Count; i++)
			{
				if (!(m_AgentManager.Tourists[i] != this) || m_AgentManager.Tourists[i].State != ENUM_TouristState.ENUM_TouristState_Talking || !m_AgentManager.Tourists[i].Renderer.enabled)
				{
					continue;
				}
				if (m_LocatedTile.GetX() == m_AgentManager.Tourists[i].m_LocatedTile.GetX() && m_LocatedTile.GetY() - 1 == m_AgentManager.Tourists[i].m_LocatedTile.GetY())
				{
					m_TalkingTarget = m_AgentManager.Tourists[i];
					break;
				}
				if (m_LocatedTile.GetX() == m_AgentManager.Tourists[i].m_LocatedTile.GetX() && m_LocatedTile.GetY() + 1 == m_AgentManager.Tourists[i].m_LocatedTile.GetY())
				{
					m_TalkingTarget = m_AgentManager.Tourists[i];
					break;
				}
				if (m_LocatedTile.GetX() - 1 == m_AgentManager.Tourists[i].m_LocatedTile.GetX() && m_LocatedTile.GetY() == m_AgentManager.Tourists[i].m_LocatedTile.GetY())
				{
					m_TalkingTarget = m_AgentManager.Tourists[i];
					break;
				}
				if (m_LocatedTile.GetX() + 1 == m_AgentManager.Tourists[i].m_LocatedTile.GetX() && m_LocatedTile.GetY() == m_AgentManager.Tourists[i].m_LocatedTile.GetY())
				{
					m_TalkingTarget = m_AgentManager.Tourists[i];
					break;
				}
			}
			// The partner is dropped if it is at the first or last node of its path, or more than
			// 30 units from its last node position, so conversations only begin mid-walk.
			if (m_TalkingTarget != null && m_TalkingTarget.m_PathNodeIndex > m_TalkingTarget.m_PathNodes.Count)
			{
				m_TalkingTarget = null;
			}
			if (m_TalkingTarget != null && (m_TalkingTarget.m_PathNodeIndex == 0 || m_TalkingTarget.m_PathNodeIndex == m_TalkingTarget.m_PathNodes.Count - 1))
			{
				m_TalkingTarget = null;
			}
			if (m_TalkingTarget != null && UnityEngine.Vector2.Distance(new UnityEngine.Vector2(m_TalkingTarget.transform.position.x, m_TalkingTarget.transform.position.y), m_TalkingTarget.m_LastNodePos) > 30f)
			{
				m_TalkingTarget = null;
			}
			// The tourist that found the partner talks with isPassive false, the partner with
			// true, and this Step returns without moving.
			if (m_TalkingTarget != null)
			{
				PlayTalking(false);
				m_TalkingTarget.SetTalkingTarget(this);
				m_TalkingTarget.PlayTalking(true);
				return;
			}
		}
		base.Step();
	}

	/// <summary>
	/// Runs at the end of every walk. After a happy walk to a building entry it plays the happy
	/// pose and calls HappyShopping 3 seconds later. Otherwise it counts a visit if it arrived at a
	/// building; a null target means it reached the teleport, and it is destroyed 8 seconds later.
	/// </summary>
	public override void ReachDestination()
	{
		if (m_HappyFlag)
		{
			m_MeshRenderer.enabled = true;
			// Reads the direction of the second-to-last path node, so this branch relies on the
			// path having at least two nodes.
			PlayAnimation("nHappy", m_PathNodes[m_PathNodes.Count - 2].dir);
			Invoke("HappyShopping", 3f);
			m_HappyFlag = false;
		}
		else
		{
			m_HappyIcon.SetActive(false);
			m_ShoppingFlag = true;
			Invoke("DisableShoppingFlag", 5f);
			if (m_NewShoppingTarget != null)
			{
				m_ShoppingTime++;
				m_LastShoppingTarget = m_NewShoppingTarget;
				// The third visit ends shopping: the outcome is rolled once more and the tourist
				// either plays the happy pose or walks from the last building to the teleport.
				if (m_ShoppingTime >= 3)
				{
					m_NewShoppingTarget = null;
					int burSum2 = AfterShopping();
					if (m_State != ENUM_TouristState.ENUM_TouristState_Happy && (burSum2 == 2 || burSum2 == 3))
					{
						if (burSum2 == 3)
						{
							m_AdsFlag = true;
						}
						PlayHappy();
					}
					else
					{
						Goto(m_LastShoppingTarget, m_MapManager.Teleport, 5f);
						if (m_State == ENUM_TouristState.ENUM_TouristState_Happy)
						{
							// If an icon was already pending, it is shown 5 seconds after setting
							// off.
							Invoke("ShowHappyIcon", 5f);
						}
					}
				}
				else
				{
					Shopping();
				}
			}
			else
			{
				Invoke("DelayDestroy", 8f);
			}
		}
	}

	private void DisableShoppingFlag()
	{
		m_ShoppingFlag = false;
	}

	/// <summary>
	/// Chooses the next leg. With zero visits it walks from the teleport to a profitable building.
	/// Otherwise it asks up to 10 times for a building other than the last; a null answer forces j
	/// to 10, as does running out of tries. When j is 10 the tourist leaves for the teleport.
	/// Either way AfterShopping rolls an outcome, and a fresh gift or ad result replaces the walk
	/// with PlayHappy.
	/// </summary>
	private void Shopping()
	{
		if (m_ShoppingTime == 0)
		{
			m_NewShoppingTarget = m_AgentManager.FindBuildingByProfit();
			Goto(m_MapManager.Teleport, m_NewShoppingTarget);
			m_State = ENUM_TouristState.ENUM_TouristState_None;
			return;
		}
		int j = 0;
		for (; j < 10; j++)
		{
			m_NewShoppingTarget = m_AgentManager.FindBuildingByProfit();
			if (!(m_NewShoppingTarget == m_LastShoppingTarget))
			{
				if (m_NewShoppingTarget == null)
				{
					j = 10;
				}
				break;
			}
		}
		if (j == 10)
		{
			m_NewShoppingTarget = null;
			int burSum2 = AfterShopping();
			if (m_State != ENUM_TouristState.ENUM_TouristState_Happy && (burSum2 == 2 || burSum2 == 3))
			{
				if (burSum2 == 3)
				{
					m_AdsFlag = true;
				}
				PlayHappy();
			}
			else
			{
				Goto(m_LastShoppingTarget, m_MapManager.Teleport, 5f);
				if (m_State == ENUM_TouristState.ENUM_TouristState_Happy)
				{
					Invoke("ShowHappyIcon", 5f);
				}
			}
		}
		else
		{
			int burSum = AfterShopping();
			if (m_State != ENUM_TouristState.ENUM_TouristState_Happy && (burSum == 2 || burSum == 3))
			{
				if (burSum == 3)
				{
					m_AdsFlag = true;
				}
				PlayHappy();
			}
			else
			{
				Goto(m_LastShoppingTarget, m_NewShoppingTarget, 5f);
				if (m_State == ENUM_TouristState.ENUM_TouristState_Happy)
				{
					Invoke("ShowHappyIcon", 5f);
				}
			}
		}
	}

	/// <summary>
	/// Rolls 0 to 999 and returns the first index whose cumulative threshold in
	/// TouristBehaveRateArray is above the roll, or 4 if none is. With thresholds 500, 700, 900,
	/// 1000, a roll of 750 gives 2. The result means 1 talk, 2 gift, 3 ad gift, and 0 or 4 nothing
	/// special.
	/// </summary>
	private int AfterShopping()
	{
		int burRandom = UnityEngine.Random.Range(0, 1000);
		int burSum = 0;
		for (burSum = 0; burSum < 4; burSum++)
		{
			if (burRandom < m_AgentManager.TouristBehaveRateArray[burSum])
			{
				break;
			}
		}
		// Visit mode turns gift and ad outcomes into talking.
		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit && (burSum == 2 || burSum == 3))
		{
			burSum = 1;
		}
		if (burSum == 1)
		{
			m_State = ENUM_TouristState.ENUM_TouristState_Talking;
			return burSum;
		}
		if (burSum == 2)
		{
			// Once the total gift count reaches its cap, a gift result falls back to 0.
			if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_Total >= m_AgentManager.TouristGiftTemplete.MaxCount_Total)
			{
				burSum = 0;
			}
			return burSum;
		}
		if (burSum == 3)
		{
			if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_IM >= m_AgentManager.TouristGiftTemplete.MaxCount_IM)
			{
				burSum = 0;
			}
			else
			{
				// The ad reward is the count of the last entry in the gift template, shown on the
				// icon as a subscript x followed by the amount.
				m_AdsRewardCount = m_AgentManager.TouristGiftTemplete.Gifts[m_AgentManager.TouristGiftTemplete.Gifts.Count - 1].Count;
				m_AdsRewardText.text = "<sub>x</sub>" + m_AdsRewardCount;
			}
			return burSum;
		}
		return burSum;
	}

	/// <summary>
	/// Starts the happy detour: it walks from the last building to its entry tile, and
	/// ReachDestination then sees m_HappyFlag. Needs a non-null m_LastShoppingTarget.
	/// </summary>
	private void PlayHappy()
	{
		m_State = ENUM_TouristState.ENUM_TouristState_Happy;
		m_HappyFlag = true;
		Goto(m_LastShoppingTarget, m_LastShoppingTarget.GetEntryTile(), 5f);
		if (m_AdsFlag)
		{
			Dictionary<string, object> tExtData = new Dictionary<string, object>();
			tExtData.Add("None", 0);
			Project2App.instance.m_TalkingDataManager.OnEvent("TouristAdAppear", tExtData);
		}
	}

	/// <summary>
	/// Runs 3 seconds after the happy pose. Outside deploy mode it shows the icon as an ad offer or
	/// a plain gift, then continues to the next building or the teleport. In Goto mode an ad offer
	/// becomes a plain gift once the player's item-mall gift count has reached its cap.
	/// </summary>
	private void HappyShopping()
	{
		if (!Project2App.instance.mapManager.IsDeployMode())
		{
			m_HappyIcon.SetActive(true);
			if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Goto && Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_IM >= m_AgentManager.TouristGiftTemplete.MaxCount_IM)
			{
				m_AdsFlag = false;
			}
			if (m_AdsFlag)
			{
				m_HappyIconSprite.SetSprite("Icon_Ads");
				m_AdsRewardText.gameObject.SetActive(true);
			}
			else
			{
				m_HappyIconSprite.SetSprite("Icon_TouristBonusCollectable");
				m_AdsRewardText.gameObject.SetActive(false);
			}
		}
		if (m_NewShoppingTarget == null)
		{
			Goto(m_LocatedTile, m_MapManager.Teleport);
		}
		else
		{
			Goto(m_LocatedTile, m_NewShoppingTarget);
		}
	}

	/// <summary>
	/// Called to redirect a walking tourist. A hidden tourist is only scheduled for destruction. If
	/// HappyShopping is pending, only the target is replaced and that call uses it; otherwise the
	/// current tween is stopped and the tourist walks to the new building, or to the teleport if
	/// none is found.
	/// </summary>
	public void ChangeShoppingTarget()
	{
		if (!m_MeshRenderer.enabled)
		{
			Invoke("DelayDestroy", 8f);
		}
		else
		{
			m_NewShoppingTarget = m_AgentManager.FindBuildingByProfit();
			if (IsInvoking("HappyShopping"))
			{
				return;
			}
			iTween.Stop(base.gameObject);
			if (m_NewShoppingTarget == null)
			{
				Goto(m_MapManager.Teleport, 0f);
			}
			else
			{
				Goto(m_NewShoppingTarget);
			}
		}
	}

	public void SetTalkingTarget(Tourist target)
	{
		m_TalkingTarget = target;
	}

	/// <summary>
	/// Stops movement, faces the partner using the tile offset as a direction vector, and starts a
	/// bubble sequence chained through TalkingStep2 to TalkingStep10. State is set back to None so
	/// Step does not search again.
	/// </summary>
	public void PlayTalking(bool isPassive)
	{
		m_Passive = isPassive;
		iTween.Stop(base.gameObject);
		UnityEngine.Vector2 dirVec = default(UnityEngine.Vector2);
		dirVec.x = (int)(m_TalkingTarget.m_LocatedTile.GetX() - m_LocatedTile.GetX());
		dirVec.y = (int)(m_TalkingTarget.m_LocatedTile.GetY() - m_LocatedTile.GetY());
		eDirection nextDir = Project2App.instance.mapManager.Vector2toDirection(dirVec);
		PlayAnimation("nTalk", nextDir);
		m_State = ENUM_TouristState.ENUM_TouristState_None;
		m_TalkingBubble.gameObject.SetActive(true);
		Invoke("TalkingStep2", 1f);
		// At 5.4 seconds the tourist resumes walking. Both partners show their last bubble at 5.15
		// seconds, which stays up until 6.65 seconds while they walk on.
		Invoke("EndTalking", 5.4f);
	}

	public void EndTalking()
	{
		if (m_NewShoppingTarget == null)
		{
			Goto(m_MapManager.Teleport, 0f);
		}
		else
		{
			Goto(m_NewShoppingTarget, 0f);
		}
	}

	/// <summary>
	/// The pause length depends on the role. The initiator's bubbles run from 1.25 to 2.95 seconds
	/// and the partner's from 3.2 to 4.9, so they take turns; TalkingStep8 swaps the pause back so
	/// both reach TalkingStep9 at 5.15.
	/// </summary>
	public void TalkingStep2()
	{
		m_TalkingBubble.gameObject.SetActive(false);
		if (m_Passive)
		{
			Invoke("TalkingStep3", 2.2f);
		}
		else
		{
			Invoke("TalkingStep3", 0.25f);
		}
	}

	public void TalkingStep3()
	{
		m_TalkingBubble.gameObject.SetActive(true);
		// Random.Range with integers excludes the upper bound, so this picks bubble sprites 1 to
		// 8.
		string sprite = "TalkingBubble0" + UnityEngine.Random.Range(1, 9);
		m_TalkingBubble.SetSprite(sprite);
		Invoke("TalkingStep4", 0.5f);
	}

	public void TalkingStep4()
	{
		m_TalkingBubble.gameObject.SetActive(false);
		Invoke("TalkingStep5", 0.1f);
	}

	public void TalkingStep5()
	{
		m_TalkingBubble.gameObject.SetActive(true);
		string sprite = "TalkingBubble0" + UnityEngine.Random.Range(1, 9);
		m_TalkingBubble.SetSprite(sprite);
		Invoke("TalkingStep6", 0.5f);
	}

	public void TalkingStep6()
	{
		m_TalkingBubble.gameObject.SetActive(false);
		Invoke("TalkingStep7", 0.1f);
	}

	public void TalkingStep7()
	{
		m_TalkingBubble.gameObject.SetActive(true);
		string sprite = "TalkingBubble0" + UnityEngine.Random.Range(1, 9);
		m_TalkingBubble.SetSprite(sprite);
		Invoke("TalkingStep8", 0.5f);
	}

	public void TalkingStep8()
	{
		m_TalkingBubble.gameObject.SetActive(false);
		if (m_Passive)
		{
			Invoke("TalkingStep9", 0.25f);
		}
		else
		{
			Invoke("TalkingStep9", 2.2f);
		}
	}

	public void TalkingStep9()
	{
		m_TalkingBubble.gameObject.SetActive(true);
		// The closing bubble draws only from sprites 5 to 8.
		string sprite = "TalkingBubble0" + UnityEngine.Random.Range(5, 9);
		m_TalkingBubble.SetSprite(sprite);
		Invoke("TalkingStep10", 1.5f);
	}

	public void TalkingStep10()
	{
		m_TalkingBubble.gameObject.SetActive(false);
	}

	private void UnityShowAD()
	{
	}

	/// <summary>
	/// Grants the ad reward: it records the last gift index, reports an event with the reward
	/// amount, increments the total and item-mall gift counters, shows a pop message, and clears
	/// the ad state and icon. It also removes and hides the input mask and closes the wait window
	/// opened for the ad.
	/// </summary>
	public void AdsFinished()
	{
		JsonSlot_Farm.GetVisitorGift(Project2App.instance.roleSystem.GetRoleData().GetCastleLv(), m_AgentManager.TouristGiftTemplete.Gifts.Count - 1);
		Dictionary<string, object> tExtData = new Dictionary<string, object>();
		tExtData.Add("ItemMallPoint", m_AdsRewardCount);
		Project2App.instance.m_TalkingDataManager.OnEvent("TouristAdFinished", tExtData);
		int roleDBID = Project2App.instance.roleSystem.GetRoleData().roleDBID;
		int tempValue = Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_Total + 1;
		Project2App.instance.roleSystem.UpdateRoleVisitorGift_Total(roleDBID, tempValue);
		tempValue = Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_IM + 1;
		Project2App.instance.roleSystem.UpdateRoleVisitorGift_IM(roleDBID, tempValue);
		GUIHUD.instance.AddPopMessage(ENUM_GiftType.ENUM_GiftType_ItemmallPoint, -1, m_AdsRewardCount);
		m_AdsFlag = false;
		m_AdsRewardText.text = "";
		m_AdsRewardCount = 0;
		m_AdsPlaying = false;
		m_State = ENUM_TouristState.ENUM_TouristState_None;
		m_HappyIcon.SetActive(false);
		m_AdHasFailed = false;
		Project2App.instance.mapManager.RemoveLockInputMenuList(GUIHUD.instance.m_InputMaskCollider);
		GUIHUD.instance.m_InputMaskCollider.SetActive(false);
		GUIWaitServerResponse.instance.CloseEX();
	}

	/// <summary>
	/// Clears the offer and the icon with no reward or counter change, and releases the input mask
	/// as AdsFinished does.
	/// </summary>
	public void AdsSkipped()
	{
		m_AdsFlag = false;
		m_AdsRewardText.text = "";
		m_AdsRewardCount = 0;
		m_AdsPlaying = false;
		m_State = ENUM_TouristState.ENUM_TouristState_None;
		m_HappyIcon.SetActive(false);
		Project2App.instance.mapManager.RemoveLockInputMenuList(GUIHUD.instance.m_InputMaskCollider);
		GUIHUD.instance.m_InputMaskCollider.SetActive(false);
		GUIWaitServerResponse.instance.CloseEX();
	}

	/// <summary>
	/// The first failure retries the ad once by replaying the icon tap. The second shows an error
	/// with the ad index and releases input, but keeps the icon and offer so the player can tap
	/// again.
	/// </summary>
	public void AdsFailed()
	{
		if (!m_AdHasFailed)
		{
			m_AdHasFailed = true;
			OnClickHappyIcon(null);
			return;
		}
		GUIMessageBox.instance.Show(GameDataDB.StrID(1055) + " #" + m_LastAdIndex, GameDataDB.StrID(1054), ENUM_MessageBoxType.OK);
		m_AdsPlaying = false;
		Project2App.instance.mapManager.RemoveLockInputMenuList(GUIHUD.instance.m_InputMaskCollider);
		GUIHUD.instance.m_InputMaskCollider.SetActive(false);
		GUIWaitServerResponse.instance.CloseEX();
	}

	private void ShowADErrorMsg()
	{
		GUIMessageBox.instance.Show(GameDataDB.StrID(1053) + " #" + m_LastAdIndex, GameDataDB.StrID(1052), ENUM_MessageBoxType.OK);
		Project2App.instance.mapManager.RemoveLockInputMenuList(GUIHUD.instance.m_InputMaskCollider);
		GUIHUD.instance.m_InputMaskCollider.SetActive(false);
		GUIWaitServerResponse.instance.CloseEX();
	}

	/// <summary>
	/// An ad icon triggers the ad path: it stores the configured ad index in m_LastAdIndex, shows
	/// the ad for the matching type, and saves the next index. Because any value of 1 or more wraps
	/// to 0, the saved index is always 0. A plain icon grants a gift at once.
	/// </summary>
	public void OnClickHappyIcon(tk2dUIItem clickedUIItem)
	{
		if (m_HappyIconSprite.CurrentSprite.name == "Icon_Ads")
		{
			int burAdIndex3 = m_LastAdIndex = Project2App.instance.m_GameDataManager.m_GameSystemData.ADIndex;
			switch ((ENUM_ADType)burAdIndex3)
			{
			case ENUM_ADType.ENUM_ADType_Unity:
				UnityShowAD();
				break;
			default:
				WelriNia.DebugErrorLogForUnityEditor("ADIndex 錯誤:" + burAdIndex3);
				break;
			}
			burAdIndex3++;
			if (burAdIndex3 >= 1)
			{
				burAdIndex3 = 0;
			}
			Project2App.instance.m_GameDataManager.m_GameSystemData.ADIndex = burAdIndex3;
			Project2App.instance.m_GameDataManager.SaveData();
			return;
		}
		int burRandom = UnityEngine.Random.Range(0, 1000);
		int burSum = 0;
		// Weighted pick: it stops at the first index whose TouristBonusRateList threshold is above
		// the roll, but never goes past the last gift index. If the roll is not below any of the
		// first Count-1 thresholds, the last gift is picked.
		for (burSum = 0; burSum < m_AgentManager.TouristGiftTemplete.Gifts.Count - 1 && burRandom >= m_AgentManager.TouristBonusRateList[burSum]; burSum++)
		{
		}
		// An item-mall gift over the cap is rerolled by a recursive call with null, which
		// positions the number text from the icon.
		if (m_AgentManager.TouristGiftTemplete.Gifts[burSum].Type == ENUM_VisitorGiftType.ENUM_VisitorGiftType_ItemmallPoint && Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_IM >= m_AgentManager.TouristGiftTemplete.MaxCount_IM)
		{
			OnClickHappyIcon(null);
			return;
		}
		m_ResourceCollectNumberText = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Tiles/ResourceCollectNumberText") as GameObject);
		m_ResourceCollectNumberText.transform.parent = base.transform;
		// Places the floating number at the icon's attach-point position, in the tourist's local
		// space.
		UnityEngine.Vector3 pos = ((clickedUIItem != null) ? clickedUIItem.transform : m_HappyIcon.transform).parent.transform.localPosition;
		pos.z = -50.1f;
		m_ResourceCollectNumberText.transform.localPosition = pos;
		m_ResourceCollectNumberText.SetActive(false);
		m_BonusType = m_AgentManager.TouristGiftTemplete.Gifts[burSum].Type;
		int tempValue = m_AgentManager.TouristGiftTemplete.Gifts[burSum].Count;
		switch (m_BonusType)
		{
		case ENUM_VisitorGiftType.ENUM_VisitorGiftType_ItemmallPoint:
			m_ResourceCollectNumberText.SetActive(true);
			m_ResourceCollectNumberText.GetComponent<TextMeshPro>().text = $"{tempValue:N0}";
			// The number rises 50 units over 1.2 seconds and is destroyed in
			// OnCollectNumberToDest.
			m_ResourceCollectNumberText.transform.DOLocalMoveY(50f, 1.2f).SetRelative().OnComplete(OnCollectNumberToDest);
			BeginShowResourceAnimation(tempValue);
			// Item-mall points are only counted and animated here; gold and SP are added to the
			// role right after their balances are read, so m_TempResourceCount always holds the
			// balance before this award.
			m_TempResourceCount = Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();
			break;
		case ENUM_VisitorGiftType.ENUM_VisitorGiftType_Gold:
			m_ResourceCollectNumberText.SetActive(true);
			m_ResourceCollectNumberText.GetComponent<TextMeshPro>().text = $"{tempValue:N0}";
			m_ResourceCollectNumberText.transform.DOLocalMoveY(50f, 1.2f).SetRelative().OnComplete(OnCollectNumberToDest);
			BeginShowResourceAnimation(tempValue);
			m_TempResourceCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold;
			Project2App.instance.roleSystem.AddGold(tempValue, false);
			break;
		case ENUM_VisitorGiftType.ENUM_VisitorGiftType_SP:
			m_ResourceCollectNumberText.SetActive(true);
			m_ResourceCollectNumberText.GetComponent<TextMeshPro>().text = $"{tempValue:N0}";
			m_ResourceCollectNumberText.transform.DOLocalMoveY(50f, 1.2f).SetRelative().OnComplete(OnCollectNumberToDest);
			BeginShowResourceAnimation(tempValue);
			m_TempResourceCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
			Project2App.instance.roleSystem.AddSP(tempValue, false);
			break;
		case ENUM_VisitorGiftType.ENUM_VisitorGiftType_EP_STR:
			GUIHUD.instance.AddPopMessage(ENUM_GiftType.ENUM_GiftType_EP_STR, -1, tempValue);
			break;
		case ENUM_VisitorGiftType.ENUM_VisitorGiftType_EP_AGI:
			GUIHUD.instance.AddPopMessage(ENUM_GiftType.ENUM_GiftType_EP_AGI, -1, tempValue);
			break;
		case ENUM_VisitorGiftType.ENUM_VisitorGiftType_EP_INT:
			GUIHUD.instance.AddPopMessage(ENUM_GiftType.ENUM_GiftType_EP_INT, -1, tempValue);
			break;
		case ENUM_VisitorGiftType.ENUM_VisitorGiftType_EP_ETC:
			GUIHUD.instance.AddPopMessage(ENUM_GiftType.ENUM_GiftType_EP_ETC, -1, tempValue);
			break;
		}
		// Counters are recorded and the icon is cleared only when a gift record exists for the
		// current castle level. The item-mall counter checks the gift type at the same index in
		// that record, not in the agent manager's template.
		S_VisitorGift_Tmp data = GameDataDB.VisitorGiftDB.GetData(Project2App.instance.roleSystem.GetRoleData().GetCastleLv());
		if (data != null)
		{
			JsonSlot_Farm.GetVisitorGift(Project2App.instance.roleSystem.GetRoleData().GetCastleLv(), burSum);
			int roleDBID = Project2App.instance.roleSystem.GetRoleData().roleDBID;
			int tempValue2 = Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_Total + 1;
			Project2App.instance.roleSystem.UpdateRoleVisitorGift_Total(roleDBID, tempValue2);
			if (data.Gifts[burSum].Type == ENUM_VisitorGiftType.ENUM_VisitorGiftType_ItemmallPoint)
			{
				tempValue2 = Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_IM + 1;
				Project2App.instance.roleSystem.UpdateRoleVisitorGift_IM(roleDBID, tempValue2);
			}
			m_State = ENUM_TouristState.ENUM_TouristState_None;
			m_HappyIcon.SetActive(false);
		}
	}

	private void OnCollectNumberToDest()
	{
		UnityEngine.Object.Destroy(m_ResourceCollectNumberText);
	}

	/// <summary>
	/// Spawns several flying icons, one right away and the rest 0.05 seconds apart. Item-mall
	/// points spawn one icon per point; other types spawn floor(log8(income)^2 / 1.5) icons,
	/// clamped to 1 to 100. For example, 4096 gold gives 4 * 4 / 1.5 = 10.67, so 10 icons; 64 gives
	/// 2.67, so 2; 10 gives about 0.8, floored to 0, then raised to 1.
	/// </summary>
	private void BeginShowResourceAnimation(int income)
	{
		if (income <= 0)
		{
			return;
		}
		int showSum = (m_BonusType != ENUM_VisitorGiftType.ENUM_VisitorGiftType_ItemmallPoint) ? ((int)((UnityEngine.Mathf.Log(income, 8f) * (UnityEngine.Mathf.Log(income, 8f) / 1.5f))) / 1) : income;
		if (showSum <= 0)
		{
			showSum = 1;
		}
		else if (showSum > 100)
		{
			showSum = 100;
		}
		ShowResourceAnimation(true);
		for (int i = 1; i < showSum; i++)
		{
			float waitTime = (float)i * 0.05f;
			// Invoke cannot pass arguments, so the delayed calls go to the parameterless overload,
			// which passes false.
			Invoke("ShowResourceAnimation", waitTime);
		}
	}

	private void ShowResourceAnimation()
	{
		ShowResourceAnimation(false);
	}

	/// <summary>
	/// Instantiates the effect prefab for the bonus type a few units from the floating number and
	/// sends it to the matching HUD icon. The first icon is marked through BoolAttrib, and each
	/// icon carries the balance from before the award. A type other than gold, SP or item-mall
	/// leaves the prefab null; BeginShowResourceAnimation is only called for those three types.
	/// </summary>
	private void ShowResourceAnimation(bool first)
	{
		GameObject prefab = null;
		if (m_BonusType == ENUM_VisitorGiftType.ENUM_VisitorGiftType_Gold)
		{
			prefab = PrefabManager.instance.Load("Prefabs/Effect/Gold_PL");
		}
		else if (m_BonusType == ENUM_VisitorGiftType.ENUM_VisitorGiftType_SP)
		{
			prefab = PrefabManager.instance.Load("Prefabs/Effect/Soul_PL");
		}
		else if (m_BonusType == ENUM_VisitorGiftType.ENUM_VisitorGiftType_ItemmallPoint)
		{
			prefab = PrefabManager.instance.Load("Prefabs/Effect/Diamond_PL");
		}
		GameObject newResourceIconAnimator = UnityEngine.Object.Instantiate(prefab);
		newResourceIconAnimator.transform.parent = base.transform;
		UnityEngine.Vector3 pos = new UnityEngine.Vector3(m_ResourceCollectNumberText.transform.position.x, m_ResourceCollectNumberText.transform.position.y, -52f);
		// Integer Random.Range excludes its upper bound, so the jitter is -5 to 4 units on each
		// axis.
		pos.x += UnityEngine.Random.Range(-5, 5);
		pos.y += UnityEngine.Random.Range(-5, 5);
		newResourceIconAnimator.transform.position = pos;
		ResourceIconAnimator resourceIconAnimator = newResourceIconAnimator.GetComponent<ResourceIconAnimator>();
		if (m_BonusType == ENUM_VisitorGiftType.ENUM_VisitorGiftType_Gold)
		{
			resourceIconAnimator.Init(GUIHUD.instance.GetGoldIconTransform(), 800f, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, GUIHUD.instance.ShowGoldIconEffect, true);
		}
		else if (m_BonusType == ENUM_VisitorGiftType.ENUM_VisitorGiftType_SP)
		{
			resourceIconAnimator.Init(GUIHUD.instance.GetSoulIconTransform(), 800f, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, GUIHUD.instance.ShowSPIconEffect, true);
		}
		else if (m_BonusType == ENUM_VisitorGiftType.ENUM_VisitorGiftType_ItemmallPoint)
		{
			resourceIconAnimator.Init(GUIHUD.instance.GetItemMallIconTransform(), 800f, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, GUIHUD.instance.ShowItemMallIconEffect, true);
		}
		resourceIconAnimator.BoolAttrib = first;
		resourceIconAnimator.IntAttrib = m_TempResourceCount;
		newResourceIconAnimator.SetActive(true);
	}

	/// <summary>
	/// Like the first part of HappyShopping, but it applies the item-mall cap in every game mode
	/// and does not move the tourist.
	/// </summary>
	private void ShowHappyIcon()
	{
		if (!Project2App.instance.mapManager.IsDeployMode())
		{
			m_HappyIcon.SetActive(true);
			if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_IM >= m_AgentManager.TouristGiftTemplete.MaxCount_IM)
			{
				m_AdsFlag = false;
			}
			if (m_AdsFlag)
			{
				m_HappyIconSprite.SetSprite("Icon_Ads");
				m_AdsRewardText.gameObject.SetActive(true);
			}
			else
			{
				m_HappyIconSprite.SetSprite("Icon_TouristBonusCollectable");
				m_AdsRewardText.gameObject.SetActive(false);
			}
		}
	}
}
