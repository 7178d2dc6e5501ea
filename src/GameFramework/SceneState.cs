using System.Collections.Generic;

namespace GameFramework
{
	/// <summary>
	/// Scene state.
	/// </summary>
	public abstract class SceneState : GameState
	{
		protected string m_SceneName;
		/// <summary>
		/// The owning application, passed in by whoever creates the state.
		/// </summary>
		protected GameApplication tv;

		/// <summary>
		/// Initializes a new instance of the <see cref="GameFramework.SceneState"/> class.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="sceneName">Scene name.</param>
		public SceneState (string name, string sceneName, GameApplication gameApplication) : base (name)
		{
			m_SceneName = sceneName;
			tv = gameApplication;
		}

		public override void begin ()
		{
		}

		public override void update ()
		{
		}

		public override void onGUI ()
		{
		}

		public override void end ()
		{
		}

		public override void suspend ()
		{
		}

		public override void resume ()
		{
			// Invoke looks up GameResume by name at run time after 0.5 s, so renaming that method
			// stops resuming without a compile error.
			Project2App.instance.Invoke ("GameResume", 0.5f);
		}

		/// <summary>
		/// Virtual so subclasses can report a scene other than the stored name.
		/// </summary>
		public virtual string getSceneName ()
		{
			return m_SceneName;
		}

		public void setSceneName (string sceneName)
		{
			m_SceneName = sceneName;
		}

		protected abstract List<string> getRequireMusics ();
	}
}
