/*
 * Draws one PVE stage slot on top of cUI_BallBaseSlot. Init finds the lock sprite, the stage
 * label, three filled and three empty star icons, the book light and the hint circle. SetData
 * stores the stage template, dims and locks closed stages, shows earned stars and writes a
 * chapter–stage label from the GUID. It also calls SetGiftIcon to show the matching PVE quest
 * reward. SetSelected pulses the book light with a DOTween scale loop.
 */
using DG.Tweening;
using UnityEngine;
using Robot;

public class cUI_PVEBallSlot : cUI_BallBaseSlot
{
	public tk2dSprite m_ClearSprite;

	public tk2dSprite m_LockedSprite;

	public tk2dSprite[] m_StarIcon = new tk2dSprite[3];

	public tk2dSprite[] m_StarIcon_Empty = new tk2dSprite[3];

	public GameObject m_StatusContent;

	public TMPro.TextMeshPro m_StageText;

	public tk2dSprite m_BookLight;

	public tk2dSprite m_DefaultWarriorsTip;

	public tk2dSprite m_HintCircle;

	public S_Pve_Tmp m_PveTemplete;

	public override void Init(tk2dUIItem GameObjectParent)
	{
		// base.Init runs before the lookups under m_AnimContent, which this class does not set
		// itself.
		base.Init(GameObjectParent);
		m_LockedSprite = m_AnimContent.transform.Find("LockedSprite").GetComponent<tk2dSprite>();
		m_LockedSprite.gameObject.SetActive(value: false);
		m_StatusContent = GameObjectParent.transform.Find("StatusContent").gameObject;
		m_StageText = m_StatusContent.transform.Find("StageBG/StageText").GetComponent<TMPro.TextMeshPro>();
		m_DefaultWarriorsTip = m_StatusContent.transform.Find("StageBG/DefaultWarriorsTip").GetComponent<tk2dSprite>();
		// Fills the three-element arrays from fixed names StarIcon0–StarIcon2 under both the
		// filled and the empty group.
		for (int i = 0; i < 3; i++)
		{
			m_StarIcon[i] = m_StatusContent.transform.Find("StarIcon/StarIcon" + i).GetComponent<tk2dSprite>();
			m_StarIcon[i].gameObject.SetActive(value: true);
			m_StarIcon_Empty[i] = m_StatusContent.transform.Find("StarIcon_Empty/StarIcon" + i).GetComponent<tk2dSprite>();
			m_StarIcon_Empty[i].gameObject.SetActive(value: false);
		}
		m_BookLight = m_AnimContent.transform.Find("BookLight").GetComponent<tk2dSprite>();
		m_HintCircle = GameObjectParent.transform.Find("HintCircle").GetComponent<tk2dSprite>();
	}

	public void SetData(S_Pve_Tmp sData, bool isShowUpgradeEffect = false)
	{
		if (sData == null)
		{
			return;
		}
		m_PveTemplete = sData;
		bool isOpen = GUIPVE.IsStageOpen(sData);
		m_LockedSprite.gameObject.SetActive(value: false);
		if (!isOpen)
		{
			// A closed stage with isShowUpgradeEffect plays CollegeUpgradeEffect instead of the
			// lock and dim. A new component is added on each such call.
			if (isShowUpgradeEffect)
			{
				m_Base.gameObject.AddComponent<CollegeUpgradeEffect>().StartShowEffect();
			}
			else
			{
				m_LockedSprite.gameObject.SetActive(value: true);
				m_MainSprite.color = WelriNia.ConvertRGBToColor(105, 95, 85);
			}
		}
		else
		{
			m_MainSprite.color = Color.white;
		}
		// All stars are hidden first, so a reused slot does not keep the previous stage's stars.
		for (int i = 0; i < 3; i++)
		{
			m_StarIcon[i].gameObject.SetActive(value: false);
			m_StarIcon_Empty[i].gameObject.SetActive(value: false);
		}
		S_PveLevelData levelData = null;
		int starCount = 0;
		Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(sData.GUID, out levelData);
		if (levelData != null)
		{
			// Score is clamped to 0–3: score 5 shows three filled stars, score 2 shows two filled
			// and one empty. No record shows three empty stars.
			starCount = Mathf.Min(levelData.score, 3);
			starCount = Mathf.Max(0, starCount);
			for (int j = 0; j < starCount; j++)
			{
				m_StarIcon[j].gameObject.SetActive(value: true);
			}
			for (int k = starCount; k < 3; k++)
			{
				m_StarIcon_Empty[k].gameObject.SetActive(value: true);
			}
		}
		else
		{
			for (int l = 0; l < 3; l++)
			{
				m_StarIcon_Empty[l].gameObject.SetActive(value: true);
			}
		}
		// The tens part of the GUID is the chapter and the ones digit is the stage, both shown
		// one-based and padded: GUID 23 gives "03-04".
		int chapter = sData.GUID / 10;
		int stage = sData.GUID % 10;
		m_StageText.text = $"{(chapter + 1).ToString().PadLeft(2, '0')}-{(stage + 1).ToString().PadLeft(2, '0')}";
		if (sData.DefaultWarriors == 0)
		{
			m_DefaultWarriorsTip.gameObject.SetActive(value: false);
		}
		else
		{
			m_DefaultWarriorsTip.gameObject.SetActive(value: true);
		}
		// Passes on whether at least one star has been earned.
		bool haveSrore = false;
		if (starCount > 0)
		{
			haveSrore = true;
		}
		SetGiftIcon(sData, haveSrore);
		m_HintCircle.gameObject.SetActive(value: false);
	}

	private void SetGiftIcon(S_Pve_Tmp pveTmp, bool haveSrore)
	{
		// The chapter index picks that chapter's hard level. The method restarts QuestDB's ordered
		// read and walks all entries. The first PVE quest whose FinishCond1 is this stage's GUID
		// and whose FinishCond2 is the hard level shows its reward box. If none matches, the icon
		// stays hidden.
		int guidePhase = pveTmp.GUID / 10;
		int hardLevel = Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[guidePhase];
		GameDataDB.QuestDB.ResetByOrder();
		int dataSize = GameDataDB.QuestDB.GetDataSize();
		m_PVEGiftIcon.gameObject.SetActive(value: false);
		for (int i = 0; i < dataSize; i++)
		{
			S_Quest_Tmp dataByOrder = GameDataDB.QuestDB.GetDataByOrder();
			if (dataByOrder.QuestType == ENUM_QuestType.ENUM_QuestType_Pve && dataByOrder.FinishCond1 == pveTmp.GetGUID() && dataByOrder.FinishCond2 == hardLevel)
			{
				m_PVEGiftIcon.gameObject.SetActive(value: true);
				m_PVEGiftIcon.SetGiftIconData(dataByOrder.RewardBoxID, haveSrore);
				return;
			}
		}
	}

	public void SetSelected(bool ifShow)
	{
		if (ifShow)
		{
			// The tween restarts only when the light is not already active in the hierarchy, so
			// repeated selects do not reset it. DOKill clears any older tween before the endless 1
			// to 0.6 yoyo starts.
			if (!m_BookLight.gameObject.activeInHierarchy)
			{
				m_BookLight.gameObject.SetActive(value: true);
				m_BookLight.transform.DOKill();
				m_BookLight.transform.localScale = new Vector3(1f, 1f, 1f);
				m_BookLight.transform.DOScale(0.6f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
			}
		}
		else
		{
			m_BookLight.gameObject.SetActive(value: false);
		}
	}
}
