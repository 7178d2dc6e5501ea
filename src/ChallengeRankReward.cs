/*
 * Fills a reward panel for a challenge event rank. SetData looks up the event template and derives
 * the rank's gift box. It hides every reward slot, then shows one slot per non-empty gift and puts
 * the rank into the title.
 */
using UnityEngine;

public class ChallengeRankReward : MonoBehaviour
{

	public cUI_MessageRewardItem[] m_RewardItemList = new cUI_MessageRewardItem[3];
	public TextMesh m_title;
	
	void Start () 
	{
	}
	
	void Update () 
	{
	}

	public void SetData(int iTmpID, int rank)
	{
		WelriNia.AutoCreatList<cUI_MessageRewardItem>(ref m_RewardItemList, transform, 150 , 0);
		S_Event_Tmp tempEvent = GameDataDB.EventDB.GetData(iTmpID);
		if (tempEvent==null)
		{
			Debug.LogError("錯誤! 沒有活動樣板 iTmpID = "+iTmpID);
			return;
		}
		
		int challengeGUID = tempEvent.GetChallengeGUID();
		// The gift box ID packs rank and challenge together: rank 2 with challenge GUID 3 gives 2
		// + 30 + 120000 = 120032.
		int iTmpGiftBoxID = rank + challengeGUID*10 + 120000;
		S_GiftBox_Tmp giftBox = GameDataDB.GiftBoxDB.GetData(iTmpGiftBoxID);
		
		for(int i=0;i<m_RewardItemList.Length;i++)
		{
			m_RewardItemList[i].gameObject.SetActive(false);
		}
		
		for(int i=0;i<giftBox.Gifts.Count;i++)
		{
			if(giftBox.Gifts[i].Type == ENUM_GiftType.ENUM_GiftType_Null)
				continue;
			
			m_RewardItemList[i].gameObject.SetActive(true);
			m_RewardItemList[i].SetData(giftBox.Gifts[i].Type, giftBox.Gifts[i].ID, giftBox.Gifts[i].Count, giftBox.CitizenGUID);
		}

		m_title.text = string.Format( GameDataDB.StrID( 2427 ), rank );
	}
}
