/*
 * Wraps one shared AudioSource for sound effects and looks up clips by name through
 * SoundClipGenerator. PlaySoundEffect plays through PlayClipAtPoint at the stored volume. Play and
 * PlayDelayed swap the source's clip. PlayOneShot layers sounds on the source. Each play method
 * returns silently when no source is set or the clip is missing, and PlayOneShot also logs a
 * warning.
 */
using UnityEngine;

public static class SoundEffect
{
	/// <summary>
	/// This stays null until SetSoundEffectAudioSource is called. SetSoundEffectMute and Stop use
	/// it without a null check, so they need it set first.
	/// </summary>
	private static AudioSource m_AudioSource = null;
	/// <summary>
	/// Only PlaySoundEffect reads this volume. It is not applied to m_AudioSource.
	/// </summary>
	private static float m_EffectSoundVolum;
	
	public static void SetSoundEffectAudioSource(AudioSource theAudioSource)
	{
		m_AudioSource = theAudioSource;
        m_AudioSource.minDistance = 2;//設定音效在這個距離內會發出100%的音量
	}
	
	public static void SetSoundEffectMute(bool mute)
	{
		m_AudioSource.mute = mute;
	}
	
	public static void SetSoundEffectVolum(float Volum)
	{
		m_EffectSoundVolum = Volum;
	}
		
	public static float GetSoundEffectVolum()
	{
		return m_EffectSoundVolum;
	}

	public static AudioSource GetAudioSource()
	{
		return m_AudioSource;
	}

	/// <summary>
	/// 預先生成AudioClip
	/// </summary>
	/// <param name="SoundName">音效名稱.</param>
	public static void PrepareSoundEffect(string SoundName)
	{
		// The returned clip is discarded, so this call only makes the generator produce the clip
		// ahead of use.
		SoundClipGenerator.GetClip (SoundName);
	}
	
	/// <summary>
	/// 停止所有音長度為0的音效 : 只停止使用 AudioSorce.Play()或AudioSource.PlayDelayed()
	/// </summary>
	public static void Stop()
	{
		m_AudioSource.Stop ();
	}

	/// <summary>
	/// 播放音樂在指定位置: 以此找方式播放在AudioListener最靠近的範圍內會用AudioSource的設定為主，超過範圍 取消
	/// </summary>
	/// <param name="SoundName">音效名稱.</param>
	public static void PlaySoundEffect(string SoundName)
	{
		if(m_AudioSource == null)
			return;

		AudioClip soundClip = SoundClipGenerator.GetClip (SoundName);
		
		if(soundClip == null)
			return;

		// PlayClipAtPoint uses its own temporary source at the world origin, so muting
		// m_AudioSource does not silence it.
		AudioSource.PlayClipAtPoint (soundClip, new Vector3(0, 0, 0), m_EffectSoundVolum);
	}
	
	public static void PlaySoundEffect(string SoundName, Vector3 Pos)
	{
		if(m_AudioSource == null)
			return;

		AudioClip soundClip = SoundClipGenerator.GetClip (SoundName);
		
		if(soundClip == null)
			return;
		
		AudioSource.PlayClipAtPoint (soundClip, Pos ,m_EffectSoundVolum);
	}
	
	/// <summary>
	/// 播放音樂: 使用AudioSource的設定 再加上修改過的設定
	/// </summary>
	/// <param name="SoundName">音效名稱.</param>
	public static void Play(string SoundName)
	{

        if (m_AudioSource == null)
            return;

        AudioClip soundClip = SoundClipGenerator.GetClip(SoundName);

        if (soundClip == null)
            return;
		
		// Replacing the clip cuts off whatever Play or PlayDelayed started before.
		m_AudioSource.clip = soundClip;
		m_AudioSource.Play ();
	}

	/// <summary>
	/// 延遲播放: 在倒數delay之後開始播放
	/// </summary>
	/// <param name="SoundName">音效名稱.</param>
	/// <param name="delay">delay時間(秒數).</param>
	public static void PlayDelayed(string SoundName, float delay)
	{
		if(m_AudioSource == null)
			return;

        AudioClip soundClip = SoundClipGenerator.GetClip(SoundName);

        if (soundClip == null)
            return;
		
		m_AudioSource.clip = soundClip;
		m_AudioSource.PlayDelayed (delay);
	}
	
	/// <summary>
	/// 播放一次: 
	/// </summary>
	/// <param name="SoundName">音效名稱.</param>
	public static void PlayOneShot(string SoundName)
	{
		if(m_AudioSource == null)
			return;

		AudioClip soundClip = SoundClipGenerator.GetClip (SoundName);
		
		if(soundClip == null)
        {
            Debug.LogWarning("音效資源不存在: " + SoundName);
			return;
        }
		
		// PlayOneShot leaves the source's clip alone, so overlapping effects do not cut each other
		// off.
		m_AudioSource.PlayOneShot (soundClip);
    }
}
