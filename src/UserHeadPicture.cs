/*
 * Shows a user's Facebook profile picture, falling back to a default sprite. SetFacebookID stores
 * the id. When the user is logged in, CheckIfCanSetPicture either builds the sprite from the
 * picture lookup or requests the picture and polls every second through InvokeRepeating until it
 * appears.
 */
using UnityEngine;

public class UserHeadPicture : MonoBehaviour {

    public tk2dSprite m_DefaultPicture;
	public tk2dSpriteFromTexture m_UserPicture;

	private string m_FacebookID = "";
	private int m_Counter;

	// Use this for initialization
	protected virtual void Awake () 
	{
	}


	//傳入User Facebook ID , 設定兩個圖的顯示
	public void SetFacebookID(string facebookID)
	{
		m_FacebookID = facebookID;
		// An empty id shows only the default picture and makes no request.
		if (m_FacebookID ==""  )
		{
			m_DefaultPicture.gameObject.SetActive(true);
			m_UserPicture.gameObject.SetActive(false);
			return;
		}

		if (Project2App.instance.FacebookSys.IsLoggedIn())
		{
			CheckIfCanSetPicture();
		}

	}

	private void CheckIfCanSetPicture()
	{
		//如果有圖片 , 則停止重複抓取大頭照的Invoke
		if (Project2App.instance.FacebookSys.GetUsetPictureByID(m_FacebookID) )
		{
            // The sprite is built at 1 pixel per meter, anchored at the centre.
            m_UserPicture.Create( tk2dSpriteCollectionSize.PixelsPerMeter (1.0f) , 
			             Project2App.instance.FacebookSys.GetUsetPictureByID(m_FacebookID) , 
			             tk2dBaseSprite.Anchor.MiddleCenter  );

			m_DefaultPicture.gameObject.SetActive(false);
			m_UserPicture.gameObject.SetActive(true);
			
			//重置
			if (IsInvoking("CheckIfCanSetPicture")) {CancelInvoke("CheckIfCanSetPicture");}
			// Once the picture is set, polling stops and the counter resets.
			m_Counter = 0;
		}
		else
		{
			//目前盡可能的重複叫出玩家ID , 但如果有其他畫面正在叫用 , 而且就user有很多的情況下怕佔用網路傳輸量 , 故先做處理
			if ( m_Counter <= 0  )
			{
               // A new request goes out only when the counter is 0, after which it is set to 5.
               // The polls count it down 4, 3, 2, 1, 0, so requests repeat at most once every six
               // seconds.
               Project2App.instance.FacebookSys.FBUserPicture(m_FacebookID);
               m_DefaultPicture.gameObject.SetActive(true);
			   m_UserPicture.gameObject.SetActive(false);

				if ( !IsInvoking("CheckIfCanSetPicture")  )
				{
					// The method name string must match CheckIfCanSetPicture for Invoke to find
					// it.
					InvokeRepeating("CheckIfCanSetPicture" , 1.0f , 1.0f );
				}

				m_Counter = 5;
			}
			else
			{
				m_Counter--;
			}


		}

	}

	//已經有抓照片出來的時候
	private void SetPicture()
	{
		    m_UserPicture.Create( tk2dSpriteCollectionSize.PixelsPerMeter (1.0f) , 
			        Project2App.instance.FacebookSys.GetUsetPictureByID(m_FacebookID) , 
			        tk2dBaseSprite.Anchor.MiddleCenter  );
			m_DefaultPicture.gameObject.SetActive(false);
			m_UserPicture.gameObject.SetActive(true);
	}
}
