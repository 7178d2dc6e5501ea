/*
 * Shows a star chip icon, chosen by type through the sprite name, together with its amount. The
 * animated setter counts the text from the value currently shown up to the new amount over 1.5
 * seconds, while the icon pulses to 1.2 scale and back.
 */
using DG.Tweening;
using UnityEngine;

public class GUIStarChipFrame : MonoBehaviour
{
	public tk2dSprite m_Icon;

	public TMPro.TextMeshPro m_AmountText;

	private int m_Amount;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetStarChip(int type, int amount)
	{
		SetStarChipType(type);
		SetStarChipAmount(amount);
	}

	public void SetStarChipType(int type)
	{
		m_Icon.SetSprite($"Icon_StarChip{type}");
	}

	public void SetStarChipAmount(int amount)
	{
		m_Amount = amount;
		m_AmountText.text = amount.ToString();
	}

	public void SetStarChipAmountWithAnimaton(int amount)
	{
		float countDuration = 1.5f;
		float pulseDuration = 0.5f;
		Vector3 pulseScale = new Vector3(1.2f, 1.2f, 1f);
		Vector3 normalScale = new Vector3(1f, 1f, 1f);
		// The start value is parsed from the text, so it follows whatever was last shown.
		DOTween.To(UpdateAmount, float.Parse(m_AmountText.text), amount, countDuration);
		DOTween.Sequence().Append(m_Icon.transform.DOScale(pulseScale, pulseDuration).SetEase(Ease.InElastic, 0.3f, 0f)).Append(m_Icon.transform.DOScale(normalScale, pulseDuration).SetEase(Ease.OutElastic, 0.3f, 0f));
	}

	private void UpdateAmount(float amount)
	{
		m_AmountText.text = $"{amount:N0}";
	}
}
