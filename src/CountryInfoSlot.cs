/*
 * One row in the country list: it shows a country's name and flag, lights up when it is the menu's
 * current choice, and sends a click back to the menu as the new choice.
 */
using UnityEngine;

public class CountryInfoSlot : MonoBehaviour
{
    public TextMesh m_CountryText;
    public tk2dUIItem m_ChooseCountryButton;
    public tk2dSprite m_CountrySprite;
    public GameObject m_Light;
    private CountryChooseMenu m_CountryMenu;
    private string m_CountryCode;

    public void SetData(string countryCode, CountryChooseMenu countryMenu)
    {
        m_CountryCode = countryCode;
        m_CountryMenu = countryMenu;
        m_ChooseCountryButton.OnClickUIItem += ChooseTheCountry;
        m_CountryText.text = m_CountryMenu.GetCountryString(m_CountryCode);
        if (m_CountryCode == m_CountryMenu.m_CurrentChooseCountryCode)
        {
            m_Light.SetActive(true);
        }
        else
        {
            m_Light.SetActive(false);
        }
        string fileName = string.Format("Flag_{0}", countryCode);
        m_CountrySprite.SetSprite(fileName);
    }

    public void ChooseTheCountry(tk2dUIItem clickedUIItem)
    {
        m_CountryMenu.ChooseTheCountry(m_CountryCode);
    }
}
