// Stand-in for the Unity engine (UnityEngine): ParticleSystem with the engine's defaults for a new system (plays on awake, loops, 5 s particle lifetime); no particles are drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		const float Lifetime = 5f;
		bool m_Playing = true;
		float m_StoppedAt = float.NegativeInfinity;

		public void Play(bool withChildren) { Each(withChildren, p => p.m_Playing = true); }
		public void Stop(bool withChildren) { Each(withChildren, p => { if (p.m_Playing) { p.m_Playing = false; p.m_StoppedAt = Time.time; } }); }
		public void Clear(bool withChildren) { Each(withChildren, p => p.m_StoppedAt = float.NegativeInfinity); }
		// Running ahead by t shortens what is left of the particles of a stopped system.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			Each(withChildren, p => { if (restart) { p.m_Playing = true; p.m_StoppedAt = float.NegativeInfinity; } else p.m_StoppedAt -= t; });
		}
		// Alive while emitting (it loops), or while the particles emitted before Stop have time left.
		public bool IsAlive(bool withChildren)
		{
			bool alive = false;
			Each(withChildren, p => alive |= p.m_Playing || Time.time - p.m_StoppedAt < Lifetime);
			return alive;
		}

		void Each(bool withChildren, System.Action<ParticleSystem> act)
		{
			if (!withChildren) { act(this); return; }
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
		}
	}
}
