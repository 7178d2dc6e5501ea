/*
 * Fills a small player badge with a level label, a head picture and a country flag.
 */
using UnityEngine;

public class PlayerSimpleInfo : MonoBehaviour
{
	public tk2dSprite m_Country;
	public TMPro.TextMeshPro m_PlayerBuildLevelText;
    public UserHeadPicture m_HeadPicture;

    public void SetData(int lv, string openID, string country)
    {
		// Level 0 hides the label; otherwise 1234 shows as "<sub>Lv</sub>1,234", grouped by the
		// current culture.
		if (lv == 0)
		{
			m_PlayerBuildLevelText.gameObject.SetActive(false);
		}
		else
		{
			m_PlayerBuildLevelText.gameObject.SetActive(true);
			m_PlayerBuildLevelText.text = string.Format("<sub>Lv</sub>{0:N0}", lv);
		}
		
        m_HeadPicture.SetFacebookID(WelriNia.GetRealOpenID((openID)));
        // A null, empty or "0" country hides the flag, while "5" would select sprite "Flag_5".
        if (string.IsNullOrEmpty(country) || country == "0")
        {
            m_Country.gameObject.SetActive(false);
        }
        else
        {
            m_Country.gameObject.SetActive(true);
			string tmpSpriteName = string.Format("Flag_{0}", country);
			m_Country.SetSprite(tmpSpriteName);
        }
        var posTemp = m_Country.transform.localPosition;
        // The flag's z is reset on every call, even when it is hidden.
        m_Country.transform.localPosition = new Vector3(posTemp.x, posTemp.y, -0.05f);
    }
}
