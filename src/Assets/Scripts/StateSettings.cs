/*
 * Runs the settings screen as a scene state: on entry it builds the "ui_setting" UI, wires its
 * buttons and three on/off toggle pairs (music, sound effects, assist arrow), and preselects each
 * pair from static flags. A coroutine opens a half-second window before toggle changes count;
 * after that each change updates the static flags and PlayerPrefs, and sound-effect changes are
 * applied at once to live audio components. The static flags are shared game-wide and are read
 * back whenever the screen is entered again.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StateSettings : SceneState
{
	private const string m_setConfigFlagUrl = "/game/town/setconfigflag";
	public static bool isGameSpeechOn = false;
	public static bool isSoundBGMOn = true;
	public static bool isSoundEffectOn = true;
	public static bool isAssistArrowOn = true;
	private bool isInit;
	/// <summary>
	/// Holds the first instance that entered; later instances do not replace it.
	/// </summary>
	protected static StateSettings mShare;

	private WWW m_wwwSetConfigFlag;

	public static StateSettings Share
	{
		get
		{
			return StateSettings.mShare;
		}
	}

	public override void OnEnter()
	{
		// Only the first entering instance is recorded, so Share keeps pointing at it.
		if (StateSettings.mShare == null)
		{
			StateSettings.mShare = this;
		}
		base.CreateUIRoot("ui_setting");
		// Init needs mUIRoot, so it must run after CreateUIRoot.
		this.Init();
	}

	public override void OnUpdate()
	{
	}

	public override void OnLeave()
	{
		base.OnLeave();
	}

	private void Init()
	{
		GameObject button_no = GenericHelper.FindChildByName(this.mUIRoot, "ButtonReturn", false);
		GenericHelper.NGUIOnClickSound(button_no, new UIEventListener.VoidDelegate(this.OnBtnReturn), "sound_001");
		GameObject bgmOnObject = GenericHelper.FindChildByName(this.mUIRoot, "SoundBGMOn", false);
		UIToggle bgmOnToggle = bgmOnObject.GetComponent<UIToggle>();
		EventDelegate.Add(bgmOnToggle.onChange, new EventDelegate.Callback(this.ChangeSettings));
		GameObject bgmOffObject = GenericHelper.FindChildByName(this.mUIRoot, "SoundBGMOff", false);
		UIToggle bgmOffToggle = bgmOffObject.GetComponent<UIToggle>();
		EventDelegate.Add(bgmOffToggle.onChange, new EventDelegate.Callback(this.ChangeSettings));
		GameObject effectOnObject = GenericHelper.FindChildByName(this.mUIRoot, "SoundEffectOn", false);
		UIToggle effectOnToggle = effectOnObject.GetComponent<UIToggle>();
		EventDelegate.Add(effectOnToggle.onChange, new EventDelegate.Callback(this.ChangeSettings));
		GameObject effectOffObject = GenericHelper.FindChildByName(this.mUIRoot, "SoundEffectOff", false);
		UIToggle effectOffToggle = effectOffObject.GetComponent<UIToggle>();
		EventDelegate.Add(effectOffToggle.onChange, new EventDelegate.Callback(this.ChangeSettings));
		GameObject arrowOnObject = GenericHelper.FindChildByName(this.mUIRoot, "ArrowOn", false);
		UIToggle arrowOnToggle = arrowOnObject.GetComponent<UIToggle>();
		EventDelegate.Add(arrowOnToggle.onChange, new EventDelegate.Callback(this.ChangeSettings));
		GameObject arrowOffObject = GenericHelper.FindChildByName(this.mUIRoot, "ArrowOff", false);
		UIToggle arrowOffToggle = arrowOffObject.GetComponent<UIToggle>();
		EventDelegate.Add(arrowOffToggle.onChange, new EventDelegate.Callback(this.ChangeSettings));
		GameObject btnNo = GenericHelper.FindChildByName(this.mUIRoot, "btn_no", false);
		GameObject btnYes = GenericHelper.FindChildByName(this.mUIRoot, "btn_yes", false);
		GameObject btnHelp = GenericHelper.FindChildByName(this.mUIRoot, "btn_help", false);
		// With btn_yes hidden, btn_no moves 50 units right in x and btn_help 50 units left.
		Vector3 localPosition = btnNo.transform.localPosition;
		btnNo.transform.localPosition = new Vector3(localPosition.x + 50f, localPosition.y, localPosition.z);
		localPosition = btnHelp.transform.localPosition;
		btnHelp.transform.localPosition = new Vector3(localPosition.x - 50f, localPosition.y, localPosition.z);
		btnYes.SetActive(false);
		GenericHelper.NGUIOnClickSound(btnNo, new UIEventListener.VoidDelegate(this.QuitGame), "sound_001");
		GenericHelper.NGUIOnClickSound(btnYes, new UIEventListener.VoidDelegate(this.OnAccoutSetting), "sound_001");
		GenericHelper.NGUIOnClickSound(btnHelp, new UIEventListener.VoidDelegate(this.OnBtnHelp), "sound_001");
		// Exactly one toggle of each pair is marked startsActive, chosen from the current static
		// flag.
		if (StateSettings.isSoundBGMOn)
		{
			bgmOnToggle.startsActive = true;
		}
		else
		{
			bgmOffToggle.startsActive = true;
		}
		if (StateSettings.isSoundEffectOn)
		{
			effectOnToggle.startsActive = true;
		}
		else
		{
			effectOffToggle.startsActive = true;
		}
		if (StateSettings.isAssistArrowOn)
		{
			arrowOnToggle.startsActive = true;
		}
		else
		{
			arrowOffToggle.startsActive = true;
		}
		// Starts the delay that keeps ChangeSettings inert during setup.
		base.StartCoroutine("WaitForInit");
	}

	public void SDK_debug()
	{
		this.mUIRoot.SetActive(false);
	}

	private void OnAccoutSetting(GameObject go)
	{
		StateLogin.SaveListToJson();
	}

	private IEnumerator WaitForInit()
	{
		// Until this half second has passed, isInit stays false and every onChange event is
		// dropped.
		yield return new WaitForSeconds(0.5f);
		this.isInit = true;
		yield break;
	}

	/// <summary>
	/// Each toggle in a pair calls this; only the one whose value became true acts, so a switch
	/// writes once.
	/// </summary>
	private void ChangeSettings()
	{
		if (!this.isInit)
		{
			return;
		}
		bool value = UIToggle.current.value;
		if (value)
		{
			string name = UIToggle.current.name;
			if (name.Contains("SoundBGMOn"))
			{
				// PlayerPrefs stores these flags inverted: 0 means on and 1 means off.
				PlayerPrefs.SetInt("isSoundBGMOn", 0);
				StateSettings.isSoundBGMOn = true;
			}
			else if (name.Contains("SoundBGMOff"))
			{
				PlayerPrefs.SetInt("isSoundBGMOn", 1);
				StateSettings.isSoundBGMOn = false;
			}
			else if (name.Contains("SoundEffectOn"))
			{
				PlayerPrefs.SetInt("isSoundEffectOn", 0);
				StateSettings.isSoundEffectOn = true;
				this.setPlaySoundEffect();
			}
			else if (name.Contains("SoundEffectOff"))
			{
				PlayerPrefs.SetInt("isSoundEffectOn", 1);
				StateSettings.isSoundEffectOn = false;
				// Only sound-effect changes are applied to audio immediately; music and arrow
				// changes only set flags.
				this.setPlaySoundEffect();
			}
			else if (name.Contains("ArrowOn"))
			{
				StateSettings.isAssistArrowOn = true;
				PlayerPrefs.SetInt("isAssistArrowOn", 0);
			}
			else if (name.Contains("ArrowOff"))
			{
				StateSettings.isAssistArrowOn = false;
				PlayerPrefs.SetInt("isAssistArrowOn", 1);
			}
			// Any accepted change also clears the speech flag.
			StateSettings.isGameSpeechOn = false;
		}
	}

	private void OnBtnReturn(GameObject go)
	{
		StateMainCity.share.ToNull(true);
	}

	private void QuitGame(GameObject go)
	{
		StateLogin.share.callback.logout();
		BattleStatus.ToQuitGame = true;
	}

	private void OnBtnHelp(GameObject go)
	{
		LoadingUI.ClearImmediate();
		LoadingUI.Create(false, true);
		StateMainCity.share.skipForHelp = true;
		this.OnLeave();
	}

	/// <summary>
	/// Packs the four flags into bits, 1 meaning off: effects 1, arrow 2, speech 4, music 8.
	/// Example: effects off, music off, arrow on, speech off gives 1 + 0 + 4 + 8 = 13.
	/// </summary>
	private void LeaveThisState()
	{
		int flags = 0;
		int bit = (!StateSettings.isSoundEffectOn) ? 1 : 0;
		flags += bit;
		bit = (!StateSettings.isAssistArrowOn) ? 1 : 0;
		flags += bit * 2;
		bit = (!StateSettings.isGameSpeechOn) ? 1 : 0;
		flags += bit * 4;
		bit = (!StateSettings.isSoundBGMOn) ? 1 : 0;
		flags += bit * 8;
	}

	private IEnumerator WaitForConfigFlag()
	{
		yield return this.m_wwwSetConfigFlag;
		// A transport error only logs a warning and leaves the screen open.
		if (this.m_wwwSetConfigFlag.error != null)
		{
			Debug.LogWarning("fail to request: " + this.m_wwwSetConfigFlag.error);
		}
		else if (this.m_wwwSetConfigFlag.isDone)
		{
			JsonData response = JsonMapper.ToObject(this.m_wwwSetConfigFlag.text);
			// If the response reports a login elsewhere, the coroutine stops without leaving this
			// state.
			if (GameEntry.CheckLoginAnotherPlace(response))
			{
				yield break;
			}
			this.OnLeave();
		}
		yield break;
	}

	/// <summary>
	/// Sets the volume on every UIPlaySound and AudioSource found in the scene to 0 when effects
	/// are off, or to AudioManager's m_fMusicVolume when on.
	/// </summary>
	private void setPlaySoundEffect()
	{
		// FindObjectsOfType sees only objects present now, so sounds created later are not
		// adjusted here.
		UIPlaySound[] playSounds = UnityEngine.Object.FindObjectsOfType<UIPlaySound>();
		for (int i = 0; i < playSounds.Length; i++)
		{
			if (!StateSettings.isSoundEffectOn)
			{
				playSounds[i].volume = 0f;
			}
			else
			{
				playSounds[i].volume = AudioManager.AudioMgr.m_fMusicVolume;
			}
		}
		AudioSource[] audioSources = UnityEngine.Object.FindObjectsOfType<AudioSource>();
		for (int j = 0; j < audioSources.Length; j++)
		{
			// AudioManager's own m_AudioSource is skipped, so the effects setting never changes
			// its volume.
			if (!(audioSources[j] == AudioManager.AudioMgr.m_AudioSource))
			{
				if (!StateSettings.isSoundEffectOn)
				{
					audioSources[j].volume = 0f;
				}
				else
				{
					audioSources[j].volume = AudioManager.AudioMgr.m_fMusicVolume;
				}
			}
		}
	}
}
