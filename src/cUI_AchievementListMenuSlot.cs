/*
 * Fills one achievement row from an AchievementShowData. It sets the title, a detail line
 * formatted from the finish condition, an optional progress bar, the reward icon and amount, and a
 * button whose look depends on the achievement state. SetData caches the button background, and
 * the SetSlot methods depend on it, so SetData has to run first.
 */
using TMPro;
using UnityEngine;

public class cUI_AchievementListMenuSlot : MonoBehaviour
{
    public tk2dSprite m_StatusIcon;
    public tk2dSprite m_TypeIcon;
    public TextMesh m_GiftTitleText;
    public TextMesh m_TitleText;
    public SmartTextMesh m_DetailText;
    public TextMeshPro m_ProgressText;
    public tk2dUIProgressBar m_ProgressBar;
    public tk2dSprite m_GiftIcon;
    public tk2dSprite m_StarIcon;
    public TextMeshPro m_GiftValue;
    public tk2dUIItem m_Button;
    private tk2dSprite m_ButtonBg;
    public tk2dSprite m_DisabledButton;
    public tk2dSprite m_Icon;
    public TextMesh m_ButtonText;

    public void SetData(AchievementShowData data)
    {
        m_GiftTitleText.text = GameDataDB.StrID(2210);
        m_TypeIcon.SetSprite(data.IconName);
        m_TitleText.text = data.Name;
        string detailStr = data.Note;
        m_ButtonBg = m_Button.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
        // Achievement 1 fills the detail text with the level of the unit whose ID is FinishCond,
        // and achievement 2 with FinishCond itself. The others keep Note unchanged.
        switch (data.GUID)
        {
        case 1:
            S_Unit_Tmp dbData = GameDataDB.UnitDB.GetData(data.FinishCond);
            detailStr = string.Format(detailStr, dbData.Level);
            break;
        case 2:
            detailStr = string.Format(detailStr, data.FinishCond);
            break;
        }
        m_DetailText.UnwrappedText = detailStr;
        m_DetailText.NeedsLayout = true;
        if (data.ShowProgressBar)
        {
            int nowProgress = data.Progress;
            // Progress is clamped to the goal. Progress 150 against a goal of 100 shows "100/100"
            // with a full bar.
            if (nowProgress > data.FinishCond)
            {
                nowProgress = data.FinishCond;
            }
            m_ProgressBar.gameObject.SetActive(true);
            m_ProgressBar.Value = (float)nowProgress / (float)data.FinishCond;
            m_ProgressText.text = string.Format("{0:N0}/{1:N0}", nowProgress, data.FinishCond);
        }
        else
        {
            m_ProgressBar.gameObject.SetActive(false);
        }
        switch (data.State)
        {
        case ENUM_Achievement_State.InProgress:
            // In-progress achievements 13, 14 and 15 get an active go-to button. Other in-progress
            // achievements show a locked, disabled button.
            if (data.GUID == 14 || data.GUID == 15 || data.GUID == 13)
            {
                SetSlotGoTo();
            }
            else
            {
                SetSlotNotAchieved();
            }            
            break;
        case ENUM_Achievement_State.Achieved:
            SetSlotAchieved();
            break;
        case ENUM_Achievement_State.FinishLastStage:
            // The status icon shows as completed, but the button stays disabled.
            SetSlotFinishLastStage();
            break;
        }
        // Only the first gift in the list is shown.
        S_GiftData giftData = data.GiftData.Gifts[0];
        m_GiftValue.text = string.Format("{0:N0}", giftData.Count);
        SpriteHelper.SetGiftIconSprite(m_GiftIcon, m_StarIcon, giftData.Type, giftData.ID, data.GiftData.CitizenGUID);
    }
    
    public void SetSlotAchieved()
    {
        m_StatusIcon.gameObject.SetActive(true);
        m_Button.enabled = true;
        // SetData has to run before this method, because m_ButtonBg is only assigned there.
        m_ButtonBg.SetSprite("Button_03_3y");
        m_DisabledButton.gameObject.SetActive(false);
        m_Icon.SetSprite("Icon_CanGet");
        m_Icon.gameObject.SetActive(true);
        m_ButtonText.gameObject.SetActive(false);
    }

    public void SetSlotNotAchieved()
    {
        m_StatusIcon.gameObject.SetActive(false);
        m_Button.enabled = false;
        // The button background sprite is left as it was, and the disabled overlay covers it.
        m_DisabledButton.gameObject.SetActive(true);
        m_Icon.SetSprite("Icon_Lock");
        m_Icon.gameObject.SetActive(true);
        m_ButtonText.gameObject.SetActive(false);
    }

    public void SetSlotFinishLastStage()
    {
        m_StatusIcon.gameObject.SetActive(true);
        m_Button.enabled = false;
        m_DisabledButton.gameObject.SetActive(true);
        m_Icon.SetSprite("Icon_CanGet");
        m_Icon.gameObject.SetActive(true);
        m_ButtonText.gameObject.SetActive(false);
    }

    public void SetSlotGoTo()
    {
        m_StatusIcon.gameObject.SetActive(false);
        m_Button.enabled = true;
        m_ButtonBg.SetSprite("Button_03_3");
        m_DisabledButton.gameObject.SetActive(false);
        m_Icon.gameObject.SetActive(false);
        m_ButtonText.gameObject.SetActive(true);
        m_ButtonText.text = GameDataDB.StrID(2211);
    }

    public void UpdateDetail()
    {
        // Forces the detail text to lay out again right away, instead of waiting for its normal
        // update.
        m_DetailText.NeedsLayout = true;
        m_DetailText.ForceUpdate();
    }
}
