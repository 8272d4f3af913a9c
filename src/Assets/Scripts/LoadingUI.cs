/*
 * Shows a single full-screen loading panel, parented under the top GUI panel, that survives scene
 * loads and animates a progress bar toward a target set through SetProgress. Create builds or
 * reactivates the one instance and resets progress; Update eases the bar up to the target each
 * frame; Clear or ClearImmediate tears it down and marks progress complete so IsOver reports true.
 * In guide mode, Create shows a sequence of tutorial pages advanced by a NextBtn. A Clear
 * requested before those pages finish is deferred until the last page is passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LoadingUI : MonoBehaviour
{
	bool IsGuide = false;
	int GuideIndex = 0;
	bool ToClear = false;
	bool GuideFinish = false;
	/// <summary>
	/// Filled by Init in a fixed order: indices 0 to 2 are random tip pages and 3 to 7 are guide
	/// pages, so the count is 8.
	/// </summary>
	private List<GameObject> mLoadingPanel = new List<GameObject>();
	
	public static UISlider m_uiProgressBar;
	
	/// <summary>
	/// Target fraction from 0 to 1 that Update animates the bar toward; static so SetProgress works
	/// before or without an instance.
	/// </summary>
	private static float m_fProgress = 0;
	private static LoadingUI m_instance = null;
	
	public static LoadingUI Instance
	{
		get
		{
			return m_instance;
		}
	}
	
	/// <summary>
	/// Coroutine teardown. A finished guide is destroyed at once. An unfinished guide only sets
	/// ToClear and returns, and OnGuideBtn restarts this coroutine after its last page. Otherwise
	/// it waits until the bar reaches 1 before destroying and marking progress complete.
	/// </summary>
	public static IEnumerator Clear()
	{
		if (m_instance) {
			if (m_instance.IsGuidFinish()) {
				m_instance.SetToClear();
				BattleStatus.SkipTouchInMainCity = false;
				BattleStatus.SkipEffectInMainCity = false;
				if(m_instance != null)
					GameObject.DestroyImmediate (m_instance.gameObject);
				yield break;
			} else {
				if (m_instance.IsGuide) {
					m_instance.SetToClear();
					yield break;
				}
				// The bar reaches 1 only after the target is set to 1, because Update never moves
				// past m_fProgress, so callers must call SetProgress(1f) or SetProgress(100)
				// first.
				while (m_uiProgressBar != null && m_uiProgressBar.value < 1f)
				{
					yield return null;
				}
			}
			BattleStatus.SkipTouchInMainCity = false;
			BattleStatus.SkipEffectInMainCity = false;
			if(m_instance != null)
				GameObject.DestroyImmediate (m_instance.gameObject);
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			
			if (m_uiProgressBar != null) 
			{
				m_uiProgressBar.value = 1;
			}
			
			m_fProgress = 1;
			m_instance = null;
		}
	} 
	
	public static void ClearImmediate()
	{
		if (m_instance) 
		{
			GameObject.DestroyImmediate (m_instance.gameObject);
			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			if (m_uiProgressBar != null) 
			{
				m_uiProgressBar.value = 1;
			}
			
			m_fProgress = 1;
			m_instance = null;
		}
	}

	/// <summary>
	/// True only once both the target and the displayed bar are at 1, or the target alone when
	/// there is no bar; each true result also calls showball, the counterpart of the hideBall call
	/// in Create.
	/// </summary>
	public static bool IsOver()
	{
		if (m_uiProgressBar != null) 
		{
			if(m_uiProgressBar.value == 1.0f && m_fProgress == 1.0f)
			{
				StateLogin.share.callback.showball();
				return true;
			}
		}
		else
		{
			if(m_fProgress == 1.0f)
			{
				StateLogin.share.callback.showball();
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns the existing instance untouched while it is active; an inactive one is reactivated
	/// with progress reset to 0. For a new instance, Init assigns m_instance, which the lines after
	/// the branch rely on.
	/// </summary>
	public static LoadingUI Create(bool autodestroy = false, bool isguide = false) 
	{
		BattleStatus.SkipTouchInMainCity = true;
		if (m_instance == null)
		{
			GameObject prefab = ResManager.LoadNGUIRes("ui_loading");
			
			GameObject obj = (GameObject)GameObject.Instantiate (prefab);
			Transform t = obj.transform;
			t.parent = StateManager.share.gui_top_panel.transform;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			obj.layer = StateManager.share.gui_top_panel.layer;
			// The z offset of -400 places the panel in front of other content under the same
			// parent.
			obj.transform.localPosition = new Vector3 (0.0f, 0.0f, -400.0f);

			LoadingUI ui = obj.AddComponent (typeof(LoadingUI)) as LoadingUI;
			ui.Init(autodestroy, isguide);
		}
		else 
		{
			if (m_instance.gameObject.activeSelf == true)
			{
				return m_instance;
			}
		}
		m_instance.gameObject.SetActive(true);
		if (m_uiProgressBar != null) 
		{
			m_uiProgressBar.value = 0;
		}
		
		m_fProgress = 0;
		StateLogin.share.callback.hideBall();
		return m_instance;
	}

	public bool IsGuidFinish()
	{
		if (IsGuide && GuideFinish) 
		{
			return true;
		}
		return false;
	}
	
	public void SetToClear()
	{
		ToClear = true;
	}
	
	private void Init(bool autodestroy, bool isguide)
	{
		IsGuide = isguide;
		ToClear = false;
		GuideFinish = false;
		name = "loading ui";
		// Keeps the panel alive across scene changes, so only Clear or ClearImmediate removes it.
		DontDestroyOnLoad (gameObject);

		GameObject subPanel = GenericHelper.FindChildByName(gameObject, "loading01", true);
		mLoadingPanel.Add (subPanel);
		subPanel.SetActive (false);
		
		subPanel = GenericHelper.FindChildByName(gameObject, "loading011", true);
		mLoadingPanel.Add (subPanel);
		subPanel.SetActive (false);

		subPanel = GenericHelper.FindChildByName(gameObject, "loading_sd", true);
		mLoadingPanel.Add (subPanel);
		subPanel.SetActive (false);
		
		subPanel = GenericHelper.FindChildByName(gameObject, "loading02", true);
		mLoadingPanel.Add (subPanel);
		
		GameObject subPanelBtn = GenericHelper.FindChildByName (subPanel, "btn", true);
		subPanelBtn.SetActive (false);
		subPanel.SetActive (false);
		
		subPanel = GenericHelper.FindChildByName(gameObject, "loading03", true);
		mLoadingPanel.Add (subPanel);
		
		subPanelBtn = GenericHelper.FindChildByName (subPanel, "btn", true);
		subPanelBtn.SetActive (false);
		subPanel.SetActive (false);
		
		subPanel = GenericHelper.FindChildByName(gameObject, "loading04", true);
		mLoadingPanel.Add (subPanel);
		
		subPanelBtn = GenericHelper.FindChildByName (subPanel, "btn", true);
		subPanelBtn.SetActive (false);
		subPanel.SetActive (false);

		subPanel = GenericHelper.FindChildByName(gameObject, "loading05", true);
		mLoadingPanel.Add (subPanel);
		
		subPanelBtn = GenericHelper.FindChildByName (subPanel, "btn", true);
		subPanelBtn.SetActive (false);
		subPanel.SetActive (false);

		subPanel = GenericHelper.FindChildByName(gameObject, "loading06", true);
		mLoadingPanel.Add (subPanel);
		
		subPanelBtn = GenericHelper.FindChildByName (subPanel, "btn", true);
		subPanelBtn.SetActive (false);
		subPanel.SetActive (false);

		GameObject go = GenericHelper.FindChildByName(gameObject, "LoadingProgressBar", true);
		
		if (go != null) 
		{
			m_uiProgressBar = go.GetComponent<UISlider>();
			// In guide mode without autodestroy the bar is hidden, since the guide pages rather
			// than progress decide when it closes.
			if(!autodestroy && isguide)
			{
				m_uiProgressBar.gameObject.SetActive(false);
			}
			else
			{
				m_uiProgressBar.gameObject.SetActive(true);

			}
		}
		if(IsGuide == false)
		{
			// Next(0, 100) gives 0 to 99, so pages 0 and 1 each get 33 values and page 2 gets the
			// remaining 34.
			int nRand = BattleStatus.rand.Next(0, 100);
			if(nRand < 33)
			{
				subPanel = mLoadingPanel[0];
			}
			else if(nRand < 66)
			{
				subPanel = mLoadingPanel[1];
			}
			else
			{
				subPanel = mLoadingPanel[2];
			}
			subPanel.SetActive(true);
		}
		else
		{
			GuideIndex = 3;
			subPanel = mLoadingPanel[GuideIndex];		
			subPanel.SetActive(true);
			GameObject subbtn = GenericHelper.FindChildByName(StateManager.share.gui_2d_root, "NextBtn", true);
			subbtn.SetActive (true);
			GenericHelper.NGUIOnClickSound(subbtn, OnGuideBtn, "sound_001");
		}

		m_instance = this;
	}
	
	/// <summary>
	/// Maps a percentage to the 0 to 1 target after clamping, e.g. 50 becomes 0.5 and 150 becomes
	/// 1.
	/// </summary>
	public static void SetProgress(int percent)
	{
		if (percent < 0) percent = 0;
		if (percent > 100) percent = 100;
		m_fProgress = percent/100f;
	}
	
	private void Update()
	{
		if (m_uiProgressBar != null) 
		{
			float oldValue = m_uiProgressBar.value;
			// The bar only rises, at 1.0 per second of frame time, and is clamped to the target;
			// e.g. from 0 toward 0.5 it takes about half a second.
			if(oldValue < m_fProgress)
			{
				oldValue += Time.deltaTime;
				if(oldValue > m_fProgress)
				 oldValue = m_fProgress;
				m_uiProgressBar.value = oldValue;
			}
		}
	}
	
	
	private void DestroyMe ()
	{
		Destroy (gameObject);
	}
	
	private void ClearRefs ()
	{
		m_instance = null;
	}

	/// <summary>
	/// Advances through guide pages 3 to 7; passing page 7 makes GuideIndex equal 8, which finishes
	/// the guide, goes to the main city and runs any Clear that was deferred.
	/// </summary>
	void OnGuideBtn (GameObject go)
	{
		GuideIndex += 1;
		if(GuideIndex == mLoadingPanel.Count)
		{
			GuideFinish = true;
			StateManager.share.ToMainCity();
			StateMainCity.share.skipForHelp = false;
			if(ToClear == true)
			{
				StartCoroutine (Clear());
			}
			GameObject subbtn = GenericHelper.FindChildByName(StateManager.share.gui_2d_root, "NextBtn", true);
			if (subbtn != null)
			{
				subbtn.SetActive (false);
			}
			GameEntry.m_bSendHttpPkgInThisFrame = true;
		}
		else
		{
			// Hides every page before showing the next one, so only the current guide page stays
			// visible.
			for(int i = 0; i < mLoadingPanel.Count; ++i)
			{
				mLoadingPanel[i].SetActive(false);
			}
			GameObject subPanel = mLoadingPanel[GuideIndex];		
			subPanel.SetActive(true);
		}
	}
	
	/// <summary>
	/// Float form of SetProgress, clamping to the 0 to 1 range before storing.
	/// </summary>
	public static void SetProgress( float fProgress )
	{
		if (fProgress < 0.0f )
		{
			fProgress = 0.0f;
		}
		if( fProgress > 1.0f )
		{
			fProgress = 1.0f;
		}
		m_fProgress = fProgress;
	}

	public static bool IsOpen()
	{
		if (m_instance != null && m_instance.gameObject.activeSelf) 
		{
			return true;
		}
		return false;
	}	
}
