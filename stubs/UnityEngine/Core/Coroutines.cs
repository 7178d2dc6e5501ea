// Stand-in for the Unity engine (UnityEngine): Coroutine, the yield instructions and AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		internal object m_Wait;      // what the routine yielded last
		internal int m_WaitFrame;    // the frame in which it yielded
		internal float m_Until;      // for WaitForSeconds
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}



	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> m_IsDone;
		internal bool m_Done;
		internal float m_Progress;
		internal string m_Level;
		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get { return m_Done || (m_IsDone != null && m_IsDone()); } }
		public float progress { get { return isDone ? 1f : m_Progress; } }
	}
}
