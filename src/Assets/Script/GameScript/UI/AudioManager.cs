/*
 * Plays background music through one AudioSource, cross-fading between tracks, and plays short
 * effects on child AudioSources named "Audio Effect" and "Audio Effect2" to "Audio Effect16".
 * Start reads the sound, arrow and music switches from PlayerPrefs into StateSettings. Update then
 * runs the fade state machine every frame and releases effect slots that have finished playing.
 * The effect methods reach the sources through the static AudioMgr set in Awake, so an instance
 * must have woken before they are called.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour 
{
	/// <summary>
	/// FadeOut lowers the volume to 0, then swaps in the pending clip and switches to FadeIn;
	/// FadeNone holds the volume steady.
	/// </summary>
	private enum FadeStatus
	{
		FS_FadeIn,//渐入
		FS_FadeOut,//渐退
		FS_FadeNone,
		FS_Max
	}
	
	public AudioSource m_AudioSource;
	public AudioListener m_AudioListener;
	/// <summary>
	/// Music plays at 60% of this value; effects play at this value times the caller's rate.
	/// </summary>
	public float m_fMusicVolume;
	public float m_fFadeSpeed;
	private FadeStatus m_nFadeStatus;
	/// <summary>
	/// Clip waiting to start when the current fade-out reaches zero.
	/// </summary>
	private AudioClip m_AudioClip;
	private bool m_bLoop;
	/// <summary>
	/// Name of the last requested track, used to ignore a repeat request while it is still playing.
	/// </summary>
	private string m_sLastPlayerAudioName;
	
	///单实物模式
	private static AudioManager m_AudioMgr = null;
	public static AudioManager AudioMgr
	{
		get
		{
			return m_AudioMgr;
		}
	}
	
	/// <summary>
	/// Each instance that wakes replaces the static reference, so the last one to wake is the one
	/// used.
	/// </summary>
	protected virtual void Awake()
	{	
		m_AudioMgr = this;
		GameObject.DontDestroyOnLoad(this);
	}
	
	private void Start() 
	{
		m_sLastPlayerAudioName = string.Empty;
		m_nFadeStatus = FadeStatus.FS_FadeNone;
		m_AudioClip = null;
		m_bLoop = false;
		m_dSoundEffectList.Clear();
		SetSettings();
	}
	
	/// <summary>
	/// For each key, a missing entry is written as 0 and treated as on; a stored 0 means on and any
	/// other value means off. Speech is always switched off.
	/// </summary>
	void SetSettings()
	{
		if (!PlayerPrefs.HasKey("isSoundEffectOn"))
		{
			PlayerPrefs.SetInt("isSoundEffectOn",0);
			StateSettings.isSoundEffectOn = true;
		}
		else
		{
			int setting = PlayerPrefs.GetInt("isSoundEffectOn");
			StateSettings.isSoundEffectOn = setting == 0;
		}


		if (!PlayerPrefs.HasKey("isAssistArrowOn"))
		{
			PlayerPrefs.SetInt("isAssistArrowOn",0);
			StateSettings.isAssistArrowOn = true;
		}
		else
		{
			int setting = PlayerPrefs.GetInt("isAssistArrowOn");
			StateSettings.isAssistArrowOn = setting == 0;
		}






		
		StateSettings.isGameSpeechOn = false;
		
		if (!PlayerPrefs.HasKey("isSoundBGMOn"))
		{
			PlayerPrefs.SetInt("isSoundBGMOn",0);
			StateSettings.isSoundBGMOn = true;
		}
		else
		{
			int setting = PlayerPrefs.GetInt("isSoundBGMOn");
			StateSettings.isSoundBGMOn = setting == 0;
		}
		
	}
	
	private void Update() 
	{
		if (m_AudioSource == null)
		{
			return;
		}
		
		// With music off, the volume is forced to 0 every frame and the fade state is left
		// unchanged, so a fade resumes when music is turned back on; effect slots are still
		// tidied.
		if (!StateSettings.isSoundBGMOn)
		{
			m_AudioSource.volume = 0;
			updateSoundEffectlist();
			return;
		}
		
		switch(m_nFadeStatus)
		{
		// For example, a speed of 0.5 raises the volume by 0.5 per second, so reaching 0.6 for a
		// music volume of 1 takes 1.2 seconds.
		case FadeStatus.FS_FadeIn:
			float fVolume = m_AudioSource.volume;
			fVolume += m_fFadeSpeed * Time.deltaTime;
			if (fVolume >= m_fMusicVolume * 0.6f)
			{
				m_nFadeStatus = FadeStatus.FS_FadeNone;
				m_AudioSource.volume = m_fMusicVolume * 0.6f;
			}
			else
			{
				m_AudioSource.volume = fVolume;
			}
			break;
		case FadeStatus.FS_FadeOut:
			float fVolume1 = m_AudioSource.volume;
			fVolume1 -= m_fFadeSpeed * Time.deltaTime;
			if (fVolume1 <= 0)
			{
				if (m_AudioClip != null)
				{
					// The new clip starts at volume 0 so the fade-in ramps up from silence.
					m_nFadeStatus = FadeStatus.FS_FadeIn;
					StopAudio();
					m_AudioSource.clip = m_AudioClip;
					m_AudioSource.volume = 0;
					m_AudioSource.loop = m_bLoop;
					m_AudioSource.Play();
				}
				else
				{
					StopAudio();
					m_nFadeStatus = FadeStatus.FS_FadeNone;
				}	
			}
			else
			{
				m_AudioSource.volume = fVolume1;
			}
			break;
		case FadeStatus.FS_FadeNone:
		default:
			// The steady volume is written every frame, so changes to m_fMusicVolume take effect
			// at once.
			m_AudioSource.volume = m_fMusicVolume * 0.6f;
			break;
		}
		
		updateSoundEffectlist();
		
	}
	
	/// <summary>
	/// Requests made during a fade are dropped. If music is playing, the new clip is stored and a
	/// fade-out begins; otherwise it starts at once at 60% volume.
	/// </summary>
	public void PlayAudio(string sAudioName, bool bLoop = true, string sType = "") 
	{
		if (m_AudioSource == null)
		{
			return;
		}
		
		if (m_nFadeStatus != FadeStatus.FS_FadeNone) 
		{
			return;
		}
		
		if(m_AudioSource.isPlaying && m_sLastPlayerAudioName == sAudioName)
		{
			return;
		}
		
		m_AudioClip = LoadSound(sAudioName, sType);
		if (m_AudioClip == null)
		{
			return;
		}
		
		if (m_AudioSource.isPlaying) 
		{
			m_nFadeStatus = FadeStatus.FS_FadeOut;
			m_sLastPlayerAudioName = sAudioName;
			m_bLoop = bLoop;
		}
			
		else 
		{
			StopAudio();
			m_sLastPlayerAudioName = sAudioName;
			m_AudioSource.clip = m_AudioClip;
			m_AudioSource.volume = m_fMusicVolume * 0.6f;
			m_AudioSource.loop = bLoop;
			m_AudioSource.Play();
		}
	}
	
	public void StopAudio()
	{
		if (m_AudioSource == null)
		{
			return;
		}
		
		if (m_AudioSource.isPlaying)
		{
			m_AudioSource.Stop();
		}
	}
	
	/// <summary>
	/// Loads "sound/&lt;name&gt;" from Resources; returns null if no clip is found there.
	/// </summary>
	public AudioClip LoadSound(string sAudioName, string sType = "")
	{
		AudioClip audio = (AudioClip)Resources.Load("sound/" + sAudioName, typeof(AudioClip));
		return audio;
	}
	
	/// <summary>
	/// Uses the single "Audio Effect" slot, so each call cuts off the previous effect; with effects
	/// off, the clip still plays, at volume 0.
	/// </summary>
	public void PlaySoundEffect(string sSoundEffectName, float fVolumeRate = 1, bool bLoop = false)
	{
		AudioSource auSource = AudioManager.AudioMgr.transform.Find("Audio Effect").GetComponent<AudioSource>();
		if (auSource != null)
		{
			if (auSource.isPlaying)
			{
				auSource.Stop();
			}

			auSource.clip = AudioManager.AudioMgr.LoadSound(sSoundEffectName, string.Empty);
			if (!StateSettings.isSoundEffectOn)
			{
				auSource.volume = 0;
			}
			else
			{
				auSource.volume = AudioManager.AudioMgr.m_fMusicVolume * fVolumeRate;
			}
			auSource.loop = bLoop;
			auSource.Play();
		}
	}
						
	public void StopSoundEffect()
	{
		AudioSource auSource = AudioManager.AudioMgr.transform.Find("Audio Effect").GetComponent<AudioSource>();
		if (auSource != null)
		{
			if (auSource.isPlaying)
			{
				auSource.Stop();
				auSource.clip = null;
			}
		}
	}
	
	/// <summary>
	/// Maps an effect name to the number of the slot playing it (2 to 16).
	/// </summary>
	Dictionary<string, int> m_dSoundEffectList = new Dictionary<string, int>();
	//可播放多种SoundEffect
	public void PlaySoundEffect2(string sSoundEffectName, float fVolumeRate = 0.4f, bool bLoop = false)
	{
		// A name already mapped restarts its slot with the clip it already holds. Otherwise the
		// first of the 15 slots with no clip is taken, and if all slots hold clips nothing plays.
		if (m_dSoundEffectList.ContainsKey(sSoundEffectName))
		{
			AudioSource auSource = AudioManager.AudioMgr.transform.Find("Audio Effect" + m_dSoundEffectList[sSoundEffectName].ToString()).GetComponent<AudioSource>();
			if (auSource != null)
			{
				auSource.Stop();
				if (!StateSettings.isSoundEffectOn)
				{
					auSource.volume = 0;
				}
				else
				{
					auSource.volume = AudioManager.AudioMgr.m_fMusicVolume * fVolumeRate;
				}
				auSource.loop = bLoop;
				auSource.Play();
			}
		}
		else
		{
			for (int i = 0; i < 15; ++i)
			{
				AudioSource auSource = AudioManager.AudioMgr.transform.Find("Audio Effect" + (i + 2).ToString()).GetComponent<AudioSource>();
				if (auSource != null)
				{
					if (auSource.clip != null)
						continue;
					
					auSource.clip = AudioManager.AudioMgr.LoadSound(sSoundEffectName, string.Empty);
					if (!StateSettings.isSoundEffectOn)
					{
						auSource.volume = 0;
					}
					else
					{
						auSource.volume = AudioManager.AudioMgr.m_fMusicVolume * fVolumeRate;
					}
					auSource.loop = bLoop;
					auSource.Stop();
					auSource.Play();
					
					m_dSoundEffectList.Add(sSoundEffectName, i+2);
					break;
				}				
			}
		}
	}
	
	public void StopSoundEffect2(string sSoundEffectName = null)
	{
		// A known name frees just its slot; a null or unknown name stops and empties all 15 slots
		// and clears the map.
		if (sSoundEffectName != null && m_dSoundEffectList.ContainsKey(sSoundEffectName))
		{
			AudioSource auSource = AudioManager.AudioMgr.transform.Find("Audio Effect" + m_dSoundEffectList[sSoundEffectName].ToString()).GetComponent<AudioSource>();
			if (auSource != null)
			{
				auSource.Stop();
				auSource.clip = null;
				
				m_dSoundEffectList.Remove(sSoundEffectName);
			}
		}
		else
		{
			for (int i = 0; i < 15; ++i)	
			{
				AudioSource auSource = AudioManager.AudioMgr.transform.Find("Audio Effect" + (i + 2).ToString()).GetComponent<AudioSource>();
				if (auSource != null)
				{
					auSource.Stop();
					auSource.clip = null;
				}
			}
			m_dSoundEffectList.Clear();
		}
	}
	
	/// <summary>
	/// Non-looping slots that have stopped are emptied and unmapped, while looping ones stay until
	/// StopSoundEffect2. Names are gathered first because the dictionary cannot be changed while it
	/// is being enumerated.
	/// </summary>
	private void updateSoundEffectlist()
	{
		List<string> removeString = new List<string>();
		
		foreach(KeyValuePair<string, int> item in m_dSoundEffectList)
		{
			AudioSource auSource = AudioManager.AudioMgr.transform.Find("Audio Effect" + item.Value.ToString()).GetComponent<AudioSource>();
			if (auSource != null)
			{
				if (auSource.loop)
				{
					continue;
				}
				
				if (!auSource.isPlaying)
				{
					auSource.Stop();
					auSource.clip = null;
					
					removeString.Add(item.Key);
				}
			}
		}
		
		for (int i = 0; i < removeString.Count; ++i)
		{
			m_dSoundEffectList.Remove(removeString[i]);
		}
	}
}
