/*
 * Shows the player's gold, soul, diamond and star chip counts on the HUD, and for gold and soul
 * also the maximum and a fill bar. updateValue writes one resource's figures directly.
 * updateValueWithAnimation counts the shown number from its current text up or down to a new value
 * with a DOTween float tween whose per-type callback calls updateValue at each step, while the
 * resource icon pulses. The diamond add button opens the item mall's in-app purchase page.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class GUIPropertyContent : MonoBehaviour
{
	public tk2dSprite 			m_GoldIcon;
	public TextMeshPro 			m_GoldNumText;					// 金币数量
	public TextMeshPro 			m_GoldMaxNumText;				// MAX Gold数量
	public tk2dUIProgressBar	m_GoldProgBar;					// 金币进度条

	public tk2dSprite 			m_SoulIcon;
	public TextMeshPro 			m_SoulNumText;					// 战魂数量
	public TextMeshPro 			m_SoulMaxNumText;				// MAX 战魂数量
	public tk2dUIProgressBar 	m_SoulProgBar;					// 战魂进度条

	public tk2dSprite 			m_DiamondIcon;
	public TextMeshPro 			m_DiamondNumText;				// 钻石数量
	public tk2dUIItem       	m_DiamondAddBtn;					// 购买钻石按钮

	public tk2dSprite			m_StarChipIcon;
	public TextMeshPro     		m_StarChipNumText;				// 碎钻数量

	void Start()
	{
		// Start runs once per component, so this handler is added only once.
		m_DiamondAddBtn.OnClickUIItem += PressAddDiamondBtn;	// 增加购买钻石按钮的触发事件
	}

	void Update()
	{
	}

	void PressAddDiamondBtn(tk2dUIItem uiItem)
	{
		GUIItemMall.instance.GoToIAP();
	}

	/// <summary>
	/// Returns 0 when the label's text does not parse as a float.
	/// </summary>
	static float ShownValue(TextMeshPro label)
	{
		float value;
		return float.TryParse(label.text, out value) ? value : 0f;
	}

	/// 依据不同类型更新资源数值
	public void updateValueWithAnimation(ENU_PROPERTY type, int endValue)
	{
		float duration = 1.5f;	// 增加的动画跑秒数
		// This works out to 0.5 seconds for each half of the icon pulse, so the icon grows and
		// shrinks within 1.0 second while the number keeps counting to 1.5.
		float iconDuration = 0.5f * duration / 1.5f;

		// The icon grows to 1.2 times its size in x and y, z unchanged, then returns to 1.
		Vector3 bigScale = new Vector3(1.2f,1.2f,1.0f);
		Vector3 normalScale = new Vector3(1.0f,1.0f,1.0f);

		switch(type)
		{
			case ENU_PROPERTY.ENU_PROPERTY_GOLD:
			{
				if(m_GoldMaxNumText == null || m_GoldIcon == null)
					return;

				// The start value is parsed from the shown text, which updateValue formats with
				// "{0:N0}" group separators, for example "1,234". That parse depends on the
				// current culture; a label not yet filled counts from 0.
				DOTween.To(updateGoldValueWithAnimaton, ShownValue(m_GoldNumText), endValue, duration);
				// Both scale steps use elastic easing with amplitude 0.3 and period 0, and the
				// sequence plays the shrink only after the grow ends.
				DOTween.Sequence().Append(m_GoldIcon.transform.DOScale(bigScale, iconDuration).SetEase(Ease.InElastic,0.3f,0.0f))
								   .Append(m_GoldIcon.transform.DOScale(normalScale, iconDuration).SetEase(Ease.OutElastic,0.3f,0.0f));
			}
			break;
			
			case ENU_PROPERTY.ENU_PROPERTY_SOUL:
			{
				if(m_SoulNumText == null || m_SoulIcon == null)
					return;

				DOTween.To(updateSoulValueWithAnimaton, ShownValue(m_SoulNumText), endValue, duration);
				DOTween.Sequence().Append(m_SoulIcon.transform.DOScale(bigScale, iconDuration).SetEase(Ease.InElastic,0.3f,0.0f))
								   .Append(m_SoulIcon.transform.DOScale(normalScale, iconDuration).SetEase(Ease.OutElastic,0.3f,0.0f));
			}
			break;
			
			case ENU_PROPERTY.ENU_PROPERTY_DIAMOND:
			{
				if(m_DiamondNumText == null || m_DiamondIcon == null)
					return;

				DOTween.To(updateDiamondValueWithAnimaton, ShownValue(m_DiamondNumText), endValue, duration);
				DOTween.Sequence().Append(m_DiamondIcon.transform.DOScale(bigScale, iconDuration).SetEase(Ease.InElastic,0.3f,0.0f))
								   .Append(m_DiamondIcon.transform.DOScale(normalScale, iconDuration).SetEase(Ease.OutElastic,0.3f,0.0f));
			}
			break;

			case ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP:
			{
				if(m_StarChipNumText == null || m_StarChipIcon == null)
					return;
				
				DOTween.To(updateStarChipValueWithAnimaton, ShownValue(m_StarChipNumText), endValue, duration);
				DOTween.Sequence().Append(m_StarChipIcon.transform.DOScale(bigScale, iconDuration).SetEase(Ease.InElastic,0.3f,0.0f))
				.Append(m_StarChipIcon.transform.DOScale(normalScale, iconDuration).SetEase(Ease.OutElastic,0.3f,0.0f));
			}
			break;
			
			default:
			{
				Debug.LogError("Get wrong type value in updateValueWithAnimaton()");
			}
			break;
		}
	}

	/// <summary>
	/// The tween gives float values, and the int cast cuts toward zero, so 99.7 is shown as 99.
	/// </summary>
	void updateGoldValueWithAnimaton(float value)
	{
		updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, (int)value);
	}

	void updateSoulValueWithAnimaton(float value)
	{
		updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, (int)value);
	}

	void updateDiamondValueWithAnimaton(float value)
	{
		updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, (int)value);
	}

	void updateStarChipValueWithAnimaton(float value)
	{
		updateValue(ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP, (int)value);	
	}


	// 依据不同类型更新资源数值
	public void updateValue(ENU_PROPERTY type, int value)
	{
		int resMax = 0;

		switch(type)
		{
			case ENU_PROPERTY.ENU_PROPERTY_GOLD:
			{
				if(m_GoldMaxNumText == null)
					return;
				
				// Gold and soul also refresh their maximum from the role's base data on each call,
				// so the max label follows changes made elsewhere.
				resMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;

				m_GoldMaxNumText.text = "MAX: " + string.Format("{0:N0}", resMax);
				m_GoldNumText.text = string.Format("{0:N0}", value);

				// 更新进度条, 计算进度条百分比
				m_GoldProgBar.Value = (float)value / (float)resMax;
			}
			break;

			case ENU_PROPERTY.ENU_PROPERTY_SOUL:
			{
				if(m_SoulMaxNumText == null)
					return;
				
				resMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;

				m_SoulMaxNumText.text = "MAX: " + string.Format("{0:N0}", resMax);
				m_SoulNumText.text = string.Format("{0:N0}", value);
				
				// 更新进度条, 计算进度条百分比
				m_SoulProgBar.Value = (float)value / (float)resMax;
			}
			break;

			case ENU_PROPERTY.ENU_PROPERTY_DIAMOND:
			{
				if(m_DiamondNumText == null)
					return;
					
				// Diamond and star chip show only the count, with no maximum or bar.
				if(m_DiamondNumText)
					m_DiamondNumText.text = string.Format("{0:N0}", value);	
			}
			break;

			case ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP:
			{
				if(m_StarChipNumText == null)
					return;
					
				if(m_StarChipNumText)
					m_StarChipNumText.text = string.Format("{0:N0}", value);

			}
			break;

			default:
			{
				Debug.LogError("Get wrong type value in updateValue");
			}
			break;

		}
	}

	public void SetEnable(bool enable)
	{
		// Enables or disables the buy-diamond button's tk2dUIItem component.
		m_DiamondAddBtn.enabled = enable;
	}

}
