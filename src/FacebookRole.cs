using UnityEngine;

//-----
// FB角色定義
public class FacebookRole
{
	public string Id;           // string with ID 
	public string Name;         // string with name
	public Texture Picture;     // Texture2D with profile picture
	public bool AppInstalled;   // 是不是安裝本遊戲
	/// <summary>
	/// Set for placeholder data that was not read from Facebook.
	/// </summary>
	public bool bDebugData;     // 不是真正從FB讀到的

	public void Reset()
	{
		Id = "";
		Name = "";
		Picture = null;
		AppInstalled = false;
		bDebugData = false;
	}
}
