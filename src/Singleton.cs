using UnityEngine;

/// <summary>
/// One window of type T (or the application object), made on first use from the prefab that the class's PrefabAttribute names.
/// </summary>
public class Singleton<T> : cSingleton where T : MonoBehaviour
{
	private static T _instance;
	private static GameObject s_Making;

	/// <summary>
	/// The prefab the window was made from; null when the attribute names none.
	/// </summary>
	public static GameObject m_Prefab;

	/// <summary>
	/// True while the window exists, so callers can test it without creating it.
	/// </summary>
	public static bool m_IsAwake
	{
		get { return _instance != null; }
	}

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				// A window that reaches its own instance from its Awake gets the component being added.
				if (s_Making != null)
				{
					return s_Making.GetComponent<T>();
				}
				_instance = Create();
			}
			return _instance;
		}
	}

	static T Create()
	{
		// The application object stands in the first scene already; it is not made again.
		if (GameFramework.GameApplication._instance is T)
		{
			return GameFramework.GameApplication._instance as T;
		}
		GameObject obj = null;
		object[] attrs = typeof(T).GetCustomAttributes(typeof(PrefabAttribute), true);
		if (attrs.Length > 0 && ((PrefabAttribute)attrs[0]).Name.Length > 0)
		{
			m_Prefab = Resources.Load(((PrefabAttribute)attrs[0]).Name) as GameObject;
			if (m_Prefab != null)
			{
				obj = Object.Instantiate(m_Prefab);
			}
			else
			{
				Debug.LogWarning("Singleton: no prefab at " + ((PrefabAttribute)attrs[0]).Name);
			}
		}
		if (obj == null)
		{
			obj = new GameObject();
		}
		obj.name = typeof(T).Name;
		// The window's own code comes with the component; adding it runs its Awake.
		s_Making = obj;
		try
		{
			T t = obj.AddComponent<T>();
			// A window is saved closed until opened; but the root (its Update routes taps to the open windows) and the
			// loading screen (filled from the boot's first step, closed at its end) are saved open: no code opens them.
			if (typeof(T) != typeof(GUIRoot) && typeof(T) != typeof(GUILoading)) obj.SetActive(false);
			return t;
		}
		finally
		{
			s_Making = null;
		}
	}
}
