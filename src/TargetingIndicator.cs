/*
 * Singleton marker placed over a building by parenting itself to it; it hides itself when told
 * that building was destroyed.
 */
using UnityEngine;

[PrefabAttribute("Prefabs/Tactical/TargetingIndicator")]
public class TargetingIndicator : Singleton<TargetingIndicator> 
{

	/// <summary>
	/// 輔助座標顯示功能
	/// </summary>
	public void Show( Vector3 newVec ,  Transform parentTrans)
	{
		transform.parent = parentTrans;
		transform.position = newVec;

		gameObject.SetActive(true);
	}


	/// <summary>
	/// 關閉遊標
	/// </summary>
	public void CloseEffect()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 目標建築被摧毀 , 關閉
	/// </summary>
	public void OnBuildBeDestroy(Transform destroyBuild  )
	{
		// This guard stops a null destroyBuild from matching an unattached marker.
		if (transform.parent == null )
		{
			return;
		}
		if (destroyBuild == transform.parent)
		{
			CloseEffect();
		}
	}
}
