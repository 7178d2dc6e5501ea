/*
 * Plays the prize reveal for the slot board. Enabling it starts the animator and loop effects.
 * setPrize places a copy of the won cell at the center and sets the caption. popUpPrize stops the
 * loops and shows the big or normal prize, and 0.1 seconds later effectFinish shows the caption
 * and raises OnEffectFinish. A click closes it only after that point, and disabling it clears the
 * copies and returns GUISlotReward to GUIRoot's open list.
 */
using System;
using UnityEngine;

public class GUISlotRewardEffectController : MonoBehaviour
{
	public GameObject centerPos;

	public GameObject normalPrize;

	public GameObject bigPrize;

	public GameObject popPrize;

	public GameObject[] loopEff;

	public BoxCollider maskCollider;

	public TextMesh prizeText;

	public Action OnEffectFinish;

	public Action OnEffectClose;

	/// <summary>
	/// Fetched lazily in three places because OnEnable can run before Start.
	/// </summary>
	private Animator anim;

	private bool isBigPrize;

	private bool isEffectFinish;

	private void Start()
	{
		maskCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
		if (anim == null)
		{
			anim = GetComponent<Animator>();
		}
	}

	private void Update()
	{
	}

	public void setPrize(GUISlotItem prize)
	{
		isBigPrize = prize.isBigPrize();
		GameObject gameObject = UnityEngine.Object.Instantiate(prize.gameObject);
		gameObject.transform.parent = centerPos.transform;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.GetComponent<GUISlotItem>().shine.SetActive(value: false);
		string text = prize.getItemName();
		if (isBigPrize)
		{
			// Big prizes use a yellow caption with the item name on a new line; others use white.
			prizeText.color = new Color(1f, 1f, 0f);
			prizeText.text = string.Format(GameDataDB.StrID(2613), "\n" + text);
		}
		else
		{
			prizeText.color = new Color(1f, 1f, 1f);
			prizeText.text = string.Format(GameDataDB.StrID(2612), text);
		}
		prizeText.GetComponent<MitOutlineText>().UpdateFont();
	}

	public void OnEnable()
	{
		if (anim == null)
		{
			anim = GetComponent<Animator>();
		}
		anim.enabled = true;
		isEffectFinish = false;
		for (int i = 0; i < loopEff.Length; i++)
		{
			loopEff[i].SetActive(value: true);
		}
	}

	public void OnDisable()
	{
		bigPrize.SetActive(value: false);
		normalPrize.SetActive(value: false);
		prizeText.gameObject.SetActive(value: false);
		popPrize.SetActive(value: false);
		// Destroy is deferred to the end of the frame, so removing the copies inside this loop
		// does not upset the iteration over children.
		foreach (Transform item in centerPos.transform)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		Singleton<GUIRoot>.instance.AddOpenUI(Singleton<GUISlotReward>.instance, UICloseCondition.Both);
	}

	public void popUpPrize()
	{
		popPrize.SetActive(value: true);
		if (anim == null)
		{
			anim = GetComponent<Animator>();
		}
		anim.enabled = false;
		for (int i = 0; i < loopEff.Length; i++)
		{
			loopEff[i].SetActive(value: false);
		}
		prizeAppear();
		Invoke("effectFinish", 0.1f);
	}

	private void prizeAppear()
	{
		if (isBigPrize)
		{
			bigPrize.SetActive(value: true);
			Project2App.PlaySoundEffectOneShotByGUID(20117);
		}
		else
		{
			normalPrize.SetActive(value: true);
			Project2App.PlaySoundEffectOneShotByGUID(20201);
		}
	}

	private void effectFinish()
	{
		prizeText.gameObject.SetActive(value: true);
		isEffectFinish = true;
		if (OnEffectFinish != null)
		{
			OnEffectFinish();
		}
	}

	public void onClick()
	{
		// Clicks before effectFinish has run are ignored.
		if (isEffectFinish)
		{
			base.gameObject.SetActive(value: false);
			if (OnEffectClose != null)
			{
				OnEffectClose();
			}
		}
	}
}
