using System.Collections.Generic;
using UnityEngine;

namespace GameFramework
{
	/// <summary>
	/// The application object: owns the message service and the GUI manager, and runs a stack of
	/// game states. The top of the stack is the current state; it gets update and onGUI each frame.
	/// </summary>
	public class GameApplication : MonoBehaviour
	{
		public static GameApplication _instance;

		public IMessageService messageService { get; private set; }
		public MitGUIManager guiManager { get; private set; }

		private Dictionary<string, GameState> m_GameStates = new Dictionary<string, GameState>();
		private List<GameState> m_StateStack = new List<GameState>();

		protected virtual void Awake()
		{
			_instance = this;
			// The object lives across scene loads; GameReStart destroys it on purpose.
			DontDestroyOnLoad(gameObject);
			messageService = new MessageService();
			guiManager = MitGUIManager.instance;
		}

		protected void Start()
		{
			initialize();
		}

		protected virtual void initialize()
		{
		}

		public virtual void Update()
		{
			messageService.Update();
			GameState state = GetCurrentGameState();
			if (state != null)
			{
				state.update();
			}
		}

		protected void OnGUI()
		{
			GameState state = GetCurrentGameState();
			if (state != null)
			{
				state.onGUI();
			}
		}

		protected void OnApplicationPause(bool pauseStatus)
		{
			GameState state = GetCurrentGameState();
			if (state == null)
			{
				return;
			}
			if (pauseStatus)
			{
				state.suspend();
			}
			else
			{
				state.resume();
			}
		}

		/// <summary>
		/// Registers a state under its name; a second state with the same name is refused.
		/// </summary>
		public bool AddGameState(GameState state)
		{
			if (state == null || m_GameStates.ContainsKey(state.name))
			{
				Debug.LogWarning("AddGameState: state is null or its name is taken");
				return false;
			}
			m_GameStates.Add(state.name, state);
			return true;
		}

		public GameState GetGameStateByName(string stateName)
		{
			GameState state;
			m_GameStates.TryGetValue(stateName, out state);
			return state;
		}

		public GameState GetCurrentGameState()
		{
			return m_StateStack.Count == 0 ? null : m_StateStack[m_StateStack.Count - 1];
		}

		/// <summary>
		/// Ends the current state and begins the named one in its place.
		/// </summary>
		public void ChangeState(string stateName)
		{
			GameState next = GetGameStateByName(stateName);
			if (next == null)
			{
				Debug.LogError("ChangeState: no state named " + stateName);
				return;
			}
			GameState current = GetCurrentGameState();
			if (current != null)
			{
				current.end();
				m_StateStack.RemoveAt(m_StateStack.Count - 1);
			}
			Debug.Log("ChangeState: " + (current == null ? "none" : current.name) + " -> " + stateName);
			m_StateStack.Add(next);
			next.begin();
		}

		/// <summary>
		/// Ends the current state and resumes the one below it. The last state is never popped.
		/// </summary>
		public void PopState()
		{
			if (m_StateStack.Count <= 1)
			{
				return;
			}
			GameState current = GetCurrentGameState();
			current.end();
			m_StateStack.RemoveAt(m_StateStack.Count - 1);
			GetCurrentGameState().resume();
		}
	}
}
