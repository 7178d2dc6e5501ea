/*
 * Picks the login background texture for the current language and switches to the event texture
 * set while the local clock is strictly between m_BeginDate and m_EndDate.
 */
using UnityEngine;

public class GUILoginBackground : MonoBehaviour {
    
	public tk2dSpriteFromTexture backgroundSprite;
	public Texture[] m_BackgroundTexture = new Texture[3];
	public Texture[] m_BackgroundEventTexture = new Texture[3];

	public string m_BeginDate;
	public string m_EndDate;

	void Start()
	{

		this.SetBgTextureByLanguage(m_BackgroundTexture);

		// Each date is read as a four-digit year at index 0, month at 5 and day at 8, ignoring
		// separators. Both land at midnight, so the end day itself falls outside the window.
		System.DateTime _begin = new System.DateTime(System.Convert.ToInt32(m_BeginDate.Substring(0,4)), System.Convert.ToInt32(m_BeginDate.Substring(5,2)), System.Convert.ToInt32(m_BeginDate.Substring(8,2)));
		System.DateTime _end = new System.DateTime(System.Convert.ToInt32(m_EndDate.Substring(0,4)), System.Convert.ToInt32(m_EndDate.Substring(5,2)), System.Convert.ToInt32(m_EndDate.Substring(8,2)));

		if(System.DateTime.Now > _begin && System.DateTime.Now < _end)
		{
			this.SetBgTextureByLanguage(m_BackgroundEventTexture);
		}
	}

	private void SetBgTextureByLanguage(Texture[] texture)
	{
		int languageId = (int)C_ResourceControl.NowLanguageType;
		this.backgroundSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1),
		                             texture[languageId],
		                             tk2dBaseSprite.Anchor.MiddleCenter);
	}
}
