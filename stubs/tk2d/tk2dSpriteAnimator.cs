// Stand-in for the 2D Toolkit (tk2d) sprite animation: tk2dSpriteAnimator, tk2dSpriteAnimation (the clip
// library), tk2dSpriteAnimationClip and tk2dSpriteAnimationFrame. The animator steps frames by
// Time.deltaTime at the clip's fps, shows each frame's sprite and raises frame events and completion.
// No art: a library answers a frameless clip for a name it lacks, and a frameless clip completes at once.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimationFrame
{
	public int spriteId;
	public bool triggerEvent;
	public string eventInfo = "";
}

public class tk2dSpriteAnimationClip
{
	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public tk2dSpriteAnimationFrame GetFrame(int frame) { return frames[frame]; }
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		if (name == null) return null;
		tk2dSpriteAnimationClip clip = clips.Find(c => c.name == name);
		// Real tk2d returns null for a missing name; here the new clip also joins clips, so it can
		// become the first clip that Play() falls back to.
		if (clip == null) clips.Add(clip = new tk2dSpriteAnimationClip { name = name });
		return clip;
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	[SerializeField] tk2dSpriteAnimation library;
	tk2dSpriteAnimationClip m_Clip;
	float m_ClipTime;
	int m_Frame = -1;
	bool m_Playing, m_Paused;

	public event Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted { add { tk2dHandlers.Add(this, value); } remove { tk2dHandlers.Remove(this, value); } }
	public event Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered { add { tk2dHandlers.Add(this, value); } remove { tk2dHandlers.Remove(this, value); } }

	public tk2dSpriteAnimation Library
	{
		get { if (library == null) library = (tk2dSpriteAnimation)Resources.Placeholder(name + " animation", typeof(tk2dSpriteAnimation)); return library; }
		set { library = value; }
	}
	public tk2dSpriteAnimationClip CurrentClip { get { return m_Clip; } }
	public tk2dBaseSprite Sprite { get { return GetComponent<tk2dBaseSprite>(); } }

	public tk2dSpriteAnimationClip GetClipByName(string name) { return Library.GetClipByName(name); }
	// With no name: the current clip again, else the library's first (default) clip.
	public void Play() { Play(m_Clip ?? (Library.clips.Count > 0 ? Library.clips[0] : null)); }
	public void Play(string name) { Play(GetClipByName(name)); }
	public void Play(tk2dSpriteAnimationClip clip)
	{
		m_Clip = clip; m_ClipTime = 0f; m_Frame = -1; m_Paused = false; m_Playing = clip != null;
		if (clip == null || clip.frames.Length == 0) return;
		ShowFrame(0);
	}
	public void Stop() { m_Playing = false; m_Paused = false; }
	public void Pause() { m_Paused = true; }
	public void Resume() { m_Paused = false; }
	public void SetFrame(int frame)
	{
		m_ClipTime = frame;
		if (m_Clip != null && m_Clip.frames.Length > 0) ShowFrame(Mathf.Clamp(frame, 0, m_Clip.frames.Length - 1));
		else m_Frame = frame;
	}

	void ShowFrame(int frame)
	{
		if (frame == m_Frame) return;
		m_Frame = frame;
		tk2dSpriteAnimationFrame f = m_Clip.frames[frame];
		tk2dBaseSprite sprite = Sprite;
		if (sprite != null) sprite.spriteId = f.spriteId;
		if (f.triggerEvent) tk2dHandlers.Get<Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int>>(this, nameof(AnimationEventTriggered))?.Invoke(this, m_Clip, frame);
	}

	void Update()
	{
		if (!m_Playing || m_Paused || m_Clip == null) return;
		tk2dSpriteAnimationClip clip = m_Clip;
		int n = clip.frames.Length;
		if (n == 0) { Complete(clip); return; }
		m_ClipTime += Time.deltaTime * clip.fps;
		// Clips with frames loop forever here; tk2d follows each clip's wrap mode, so a Once clip
		// stops on its last frame and raises AnimationCompleted.
		ShowFrame((int)m_ClipTime % n);
	}

	void Complete(tk2dSpriteAnimationClip clip)
	{
		m_Playing = false;
		tk2dHandlers.Get<Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>>(this, nameof(AnimationCompleted))?.Invoke(this, clip);
	}
}
