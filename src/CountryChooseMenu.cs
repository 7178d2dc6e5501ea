/*
 * Shows the player's chosen country as a flag and a localized name, and opens a scrollable list
 * for picking another. Awake builds the map from country code to name out of the country table,
 * then shows the role's current country. Start, which runs after Awake, hides the list, wires the
 * toggle button and scrolling, and hands the map to the list controller. A pick from a list slot
 * comes back through ChooseTheCountry. The result is sent to the server on disable, and only when
 * it differs from the role's country.
 */
using System.Collections.Generic;
using UnityEngine;
using Robot;

public class CountryChooseMenu : MonoBehaviour
{
    public tk2dUIItem m_ShowListButton;
    public GameObject m_CountryListObj;
    public tk2dSprite m_CountrySprite;
    public TextMesh m_CountryText;
    public Dictionary<string, string> m_AllCountryData = new Dictionary<string, string>();
    public  CountryListController m_CountryListController;
    public string m_CurrentChooseCountryCode;
    private void Awake()
    {
        InitAllCountryData();
        ChooseTheCountry(Project2App.instance.roleSystem.GetRoleData().baseRoleData.country);
    }
    private void Start()
    {
        m_CountryListObj.SetActive(false);
        m_ShowListButton.OnClickUIItem += ChangeCountryListEnable;
        m_CountryListController.m_ScrollableArea.OnScroll += m_CountryListController.OnScroll;
        m_CountryListController.SetData(this, m_AllCountryData);
    }

    private void OnDisable()
    {
        
        // Leaving without a change sends nothing.
        if (m_CurrentChooseCountryCode == Project2App.instance.roleSystem.GetRoleData().baseRoleData.country) return;
        
        JsonSlot_RoleSync.RoleSetString(ENUM_RoleSyncType.ENUM_RoleSyncType_Country, m_CurrentChooseCountryCode);
        ZalleNo.Log("改變國家 = " + m_CurrentChooseCountryCode);

    }

    private void InitAllCountryData()
    {
        // The cursor is reset first so the GetDataByOrder calls below walk the table from its
        // start.
        GameDataDB.CountryDB.ResetByOrder();//重製為一開始的Next
        for (int i = 0; i < GameDataDB.CountryDB.GetDataSize(); i++)
        {
            S_Country_Tmp countryTemp = GameDataDB.CountryDB.GetDataByOrder();
            if (countryTemp != null)
            {
                string countryCode = countryTemp.Name_Code;
                string countryName;
                // Traditional and Simplified Chinese have their own name columns. Every other
                // language falls back to English.
                switch (C_ResourceControl.NowLanguageType)
                {
                case ENUM_LanguageType.ENUM_LanguageType_ZHTW:
                    countryName = countryTemp.Name_TW;
                    break;
                case ENUM_LanguageType.ENUM_LanguageType_ZHCN:
                    countryName = countryTemp.Name_CH;
                    break;
                default:
                    countryName = countryTemp.Name_EN;
                    break;
                }
                // If a code appears twice, the first name read is kept.
                if (!m_AllCountryData.ContainsKey(countryCode))
                {
                    m_AllCountryData.Add(countryCode, countryName);
                }
            }
        }
    }

    private void ChangeCountryListEnable(tk2dUIItem clickedUIIte)
    {
        bool nowEnable = m_CountryListObj.activeInHierarchy;
        m_CountryListObj.SetActive(!nowEnable);
        // Closing the list stops here. Only opening rebuilds the list's contents.
        if (nowEnable) return;
        if (!m_CountryListController.m_Created)
        {
            // The list graphics are created lazily, on the first opening only.
            m_CountryListController.CreateListGraphics();
        }
        m_CountryListController.UpdateListGraphics();
        m_CountryListController.RefreshAllListObject();
    }

    public void ChooseTheCountry(string countryCode)
    {
        m_CurrentChooseCountryCode = countryCode; ;
        // An empty code or "0" means no country is chosen, so the flag and name are hidden instead
        // of looking up a sprite.
        if (string.IsNullOrEmpty(m_CurrentChooseCountryCode) || m_CurrentChooseCountryCode == "0")
        {
            m_CountrySprite.gameObject.SetActive(false);
            m_CountryText.text = "";
            m_CountryListObj.SetActive(false);
            return;
        }
        m_CountrySprite.gameObject.SetActive(true);
        // Flag sprites are named by code, for example code "TW" loads "Flag_TW".
        string fileName = string.Format("Flag_{0}", countryCode);
        m_CountrySprite.SetSprite(fileName);
        m_CountryText.text = GetCountryString(countryCode);
        m_CountryListObj.SetActive(false);
    }

    public string GetCountryString(string countryCode)
    {
        if (m_AllCountryData.ContainsKey(countryCode))
        {
            return m_AllCountryData[countryCode];
        }
        else
        {
            Debug.LogWarning("錯誤的國家代碼 : " + countryCode);
            // An unknown code yields an empty name and a warning, not an exception.
            return "";
        }
    }
}
