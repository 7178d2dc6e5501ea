using UnityEngine;

namespace GameFramework
{
	/// <summary>
	/// Small helpers over the object tree.
	/// </summary>
	public static class MitCustomTools
	{
		/// <summary>
		/// The first object named Name under Root (Root itself included), searched depth first;
		/// null, with a warning unless ShowWarning is false, when there is none.
		/// </summary>
		public static GameObject GetGameObject(GameObject Root, string Name, bool ShowWarning = true)
		{
			Transform Found = Root == null ? null : FindChild(Root.transform, Name);
			if (Found == null)
			{
				if (ShowWarning)
				{
					Debug.LogWarning("MitCustomTools.GetGameObject: no [" + Name + "] under [" + (Root == null ? "null" : Root.name) + "]");
				}
				return null;
			}
			return Found.gameObject;
		}

		static Transform FindChild(Transform Parent, string Name)
		{
			if (Parent.name == Name)
			{
				return Parent;
			}
			foreach (Transform Child in Parent)
			{
				Transform Found = FindChild(Child, Name);
				if (Found != null)
				{
					return Found;
				}
			}
			return null;
		}
	}
}
