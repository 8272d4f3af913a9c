/*
 * Singleton that loads a queued list of scenes one after another, then tidies each loaded scene
 * root. Callers use AddScene and then StartDownload. From then on, Update calls whatever step
 * m_action holds: wait for asset bundles, poll the load, or idle while the Doit coroutine
 * processes the scene and starts the next one additively. After the last scene, isDone becomes
 * true and the bundles of all queued scenes are unloaded. The first root becomes the level root.
 * Later roots lose their camera, lights and LevelRoot, and their zones stay inactive until
 * ShowContent switches to them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static DelegateManager;
using UnityEngine;

public class AsyncSceneLoader : MonoBehaviour
{
	private static bool debugMode = false;
	public List<string> m_lightmapnames;

	protected AsyncOperation m_async;

	protected static AsyncSceneLoader m_instance = null;
	/// <summary>
	/// Names and ids are kept index-aligned by AddScene. sceneIndex points at the next pair to
	/// load.
	/// </summary>
	protected List<string> m_sceneNames = new List<string>();
	protected List<int> m_sceneIds = new List<int>();
	private int sceneIndex = 0;
	/// <summary>
	/// Divisor for progress. It starts at the scene count and drops by one after each scene that is
	/// not the last.
	/// </summary>
	protected float m_totalprogress = 1.0f;
	protected float m_progress;
	protected string m_currentSceneName = string.Empty;
	protected int m_currentSceneId = 0;
	protected bool m_idDone = false;
	protected int m_loadedCount = 0;
	protected GameObject m_levelRoot = null;
	protected List<Renderer> m_renders;
	public List<Zone> zonelist = new List<Zone>();
	private int m_showcount = 0;
	protected bool m_battlelevel = false;
	private GameObject currentContent;
	protected bool m_isAdditive = false;

	//delegates
	protected event VoidDelegate m_action;

	private static bool m_use_bundle = true;

	public static bool use_bundle
	{
		get
		{
			return m_use_bundle;
		}
	}

	/// <summary>
	/// On Android, asking for local bundles turns off the bundle path. Every other platform always
	/// loads through AssetBundleManager.
	/// </summary>
	public static void Init(bool uselocalbundle)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			m_use_bundle = uselocalbundle ? false : true;
		}
		else
		{
			m_use_bundle = true;
		}
	}

	public AsyncOperation async
	{
		get
		{
			return m_async;
		}
	}

	public float progress
	{
		get
		{
			// Example: with three scenes, the first load at 0.9 reports 0.3.
			return m_progress / m_totalprogress;
		}
	}

	public bool isDone
	{
		get
		{
			return m_idDone;
		}
	}

	public GameObject levelroot
	{
		get
		{
			return m_levelRoot;
		}
	}


	/// <summary>
	/// HideContent is started by name, so StopCoroutine with the same name can cancel a switch that
	/// has not finished. On a miss, the whole zone list is logged as JSON.
	/// </summary>
	public void ShowContent(int zoneid)
	{
		this.StopCoroutine("HideContent");

		Zone zone = zonelist.Find(x=> x.id == zoneid);

		if(zone != null)
		{
			StartCoroutine("HideContent",zone.transform.root.gameObject);
		}else
		{
			Debug.LogError("can not find zone" + zoneid);
			Debug.LogError("==>" + LitJson.JsonMapper.ToJson(zonelist)); 
		}
	}

	/// <summary>
	/// The next content is shown before the old content is hidden, with a two-second overlap. The
	/// battle camera object is toggled off and on in between. If the coroutine is stopped during
	/// the wait, currentContent keeps its old value.
	/// </summary>
	private IEnumerator HideContent(GameObject nextcontent)
	{
		if(nextcontent != null)
		{
			nextcontent.SetActive(true);
		}

		BattleCamera.share.gameObject.SetActive(false);
		BattleCamera.share.gameObject.SetActive(true);

		yield return new WaitForSeconds(2f);

		if (currentContent != null) {
			currentContent.SetActive (false);
		}
		currentContent = nextcontent;
	}

	/// <summary>
	/// Calls are counted. Showing enables the renderers while the count is at least 0, and hiding
	/// disables them only once it is 0 or less. Two shows and one hide leave them enabled.
	/// m_renders only exists after the first scene has been processed.
	/// </summary>
	public void ShowScene(bool show)
	{
		if(show)
		{
			m_showcount++;
		}else
		{
			m_showcount--;
		}

		foreach(Renderer r in m_renders)
		{
			if(show && m_showcount >= 0)
			{
				r.enabled = true;
			}else if(!show && m_showcount <= 0)
			{
				r.enabled = false;
			}
		} 

	}

	public static AsyncSceneLoader Get
	{
		get
		{
			// Created lazily on a new GameObject, and Init runs once per creation.
			if(m_instance == null)
			{
				GameObject go = new GameObject();
				go.name = "AsyncSceneLoader";
				m_instance = go.AddComponent<AsyncSceneLoader>();
				m_instance.Init();
			}

			return m_instance;

		}
	}

	public static void DestroyMe()
	{
		if(m_instance != null)
		{
			GameObject.Destroy(m_instance.gameObject);
		}

		// Cleared even when nothing was destroyed, so the next Get builds a new loader.
		m_instance = null;
	}

	public void Init()
	{
		// Keeps the loader alive when a non-additive load replaces the current scene.
		DontDestroyOnLoad(this);
		m_sceneNames = new List<string>();
		sceneIndex = 0;
		m_action = Idle;
		m_progress = 0.0f;
		m_totalprogress = 1.0f;
		m_currentSceneName = string.Empty;
		m_currentSceneId = 0;
		m_idDone = false;
		m_loadedCount = 0;
		m_levelRoot = null;

		m_lightmapnames = new List<string>();
	}

	// Update is called once per frame
	void Update ()
	{
		if(m_action != null)
		{
			m_action();
		}
	}

	/// <summary>
	/// Names already queued are skipped, together with their ids.
	/// </summary>
	public void AddScene(string scenename, int id = 0)
	{
		if(!m_sceneNames.Contains(scenename))
		{
			m_sceneNames.Add(scenename);
			m_sceneIds.Add(id);
		}
	}

	/// <summary>
	/// The add flag only affects the first load, because Doit loads every later scene additively.
	/// Without bundles, the first load starts at once. With bundles, every scene bundle is
	/// requested first, and loading waits in UpdateBundelStatus.
	/// </summary>
	public void StartDownload(bool battlelevel = true, bool add =  false)
	{
		m_isAdditive = add;
		m_battlelevel = battlelevel;

		if(m_sceneNames.Count == 0)
		{
			Debug.LogError("no scene assigned, it means you have not called AsyncSceneLoader.AddScene before loading");
			return;
		}

		if (debugMode) {
			Logger.Out ("there are total:" + m_sceneNames.Count + " scenes");
		}

		m_totalprogress = m_sceneNames.Count;

		if(!use_bundle)
		{
			m_currentSceneName = m_sceneNames[sceneIndex];
			m_currentSceneId = m_sceneIds[sceneIndex];
			sceneIndex++;
			if(!add)
			{
				m_async = Application.LoadLevelAsync(m_currentSceneName);
			}else
			{
				m_async = Application.LoadLevelAdditiveAsync(m_currentSceneName);
			}

			m_action = Download;
		}else
		{
			foreach (string sceneName in m_sceneNames) {
				if (debugMode) {
					Logger.Out ("AB load scene: " + sceneName);
				}
				AssetBundleManager.Get().LoadScene(sceneName);
			}
			sceneIndex = 0;
			m_action = UpdateBundelStatus;
		}
	}

	/// <summary>
	/// The root object is expected to carry the scene's name. Renaming it with the id, or with the
	/// running count when the id is 0, keeps later GameObject.Find calls for that name from
	/// matching this root again.
	/// </summary>
	protected void ProcessSceneData()
	{
		if (debugMode) {
			Logger.Out ("ProcessSceneData: " + m_currentSceneName);
		}

		m_loadedCount ++;

		string scenename = m_currentSceneName;
		int id = m_currentSceneId;

		GameObject content = GameObject.Find(scenename);

		if(content == null)
		{
			// The count was already raised, so a scene without a matching root still uses up a
			// number.
			return;
		}

		if(id > 0)
		{
			content.name = scenename + "_" + id;
		}else
		{
			content.name = scenename + "_" + m_loadedCount;
		}

		Zone zone = null;
		if(m_battlelevel)
		{
			zone = content.GetComponentInChildren<Zone>();
			if(zone == null)
			{
				Debug.LogError("Can not find zone");
			}
			else
			{
				// Every battle zone gets id 1 before it is registered with LevelManager.
				zone.id = 1;

				LevelManager.share.AddZone(zone);
			}
		}

		Renderer[] lstr = content.GetComponentsInChildren<Renderer>(true);

		// The first root keeps its lights and LevelRoot and only loses its camera. Later roots
		// also lose these, so the first scene's setup is the one that stays.
		if(m_loadedCount == 1)
		{
			m_levelRoot = content;

            Camera c = content.GetComponentInChildren<Camera>();
            if (c != null)
            {
                Destroy(c.gameObject);
            }

			m_renders = new List<Renderer>();
		}else
		{
            LevelRoot levelroot = content.GetComponent<LevelRoot>();
            Destroy(levelroot);

			Camera c = content.GetComponentInChildren<Camera>();
			if(c != null)
			{
				Destroy(c.gameObject);
			}

            Light[] l = content.GetComponentsInChildren<Light>();
            foreach (Light i in l)
            {
                Destroy(i.gameObject);
            }
		}

		// Only renderers that are enabled at load time are collected for ShowScene.
		foreach (Renderer r in lstr)
		{
			if (r.enabled)
			{
				m_renders.Add(r);
				if (r.lightmapIndex < 0) continue;

			}
		}

		if(zone != null)
		{
			// The first zone's root becomes the current content. Roots of later zones are
			// deactivated until ShowContent brings them in.
			if(m_loadedCount == 1)
			{
				zonelist = new List<Zone>();
				zonelist.Add(zone);
				currentContent = content;
			}else
			{
				zonelist.Add(zone);
				content.SetActive(false);
			}
		}

		if (debugMode) {
			Logger.Out ("ProcessSceneData finish");
		}
	}

	protected void Idle()
	{

	}

	protected void UpdateBundelStatus()
	{
		// Polled each frame until every requested bundle is in, then the first scene load starts.
		if(AssetBundleManager.Get().IsAllLoad())
		{
			m_currentSceneName = m_sceneNames[sceneIndex];
			m_currentSceneId = m_sceneIds[sceneIndex];
			sceneIndex ++;
			string desc = m_isAdditive ? "AdditiveAsync" : "Async";

			if (debugMode) {
				Logger.Out ("load from ab: " + m_currentSceneName + " " + desc);
			}
			if(!m_isAdditive)
			{
				m_async = Application.LoadLevelAsync(m_currentSceneName);
			}else
			{
				m_async = Application.LoadLevelAdditiveAsync(m_currentSceneName);
			}
			m_action = Download;
		}
	}

	protected void Download()
	{
		if(m_async == null)
		{
			return;
		}

		m_progress = m_async.progress;
		if (debugMode) {
			Logger.Out ("progress: " + m_progress);
		}
		// Switching to Wait stops Update from polling again while Doit runs.
		if (m_async.isDone)
		{
			if (debugMode) {
				Logger.Out ("isDone");
			}
			m_action = Wait;
			StartCoroutine(Doit());
		}
	}

	protected void Wait()
	{
	}

	private IEnumerator Doit()
	{
		// Processing waits for the end of the frame after the load reports done.
		yield return new WaitForEndOfFrame();

		ProcessSceneData();

		if (debugMode) {
			Logger.Out ("Doit: " + sceneIndex + " / " + m_sceneNames.Count);
		}
		// Once all scenes are processed, the queue is not cleared. Each scene's bundle is unloaded
		// with true.
		if(sceneIndex >= m_sceneNames.Count)
		{
			m_action = Idle;
			m_idDone = true;
			sceneIndex = 0;
			if (debugMode) {
				Logger.Out ("unload all ab");
			}
			foreach(string sceneName in m_sceneNames)
			{
				var assetBundleName = AssetBundleManager.Get().GetSceneAssetBundleName(sceneName);
				AssetBundleManager.Get().Unload(assetBundleName,true);
			}
		}
		else
		{
			m_totalprogress --;

			m_currentSceneName = m_sceneNames[sceneIndex];
			m_currentSceneId = m_sceneIds[sceneIndex];
			sceneIndex ++;
			if (debugMode) {
				Logger.Out ("LoadLevelAdditiveAsync: " + m_currentSceneName);
			}
			m_async = Application.LoadLevelAdditiveAsync(m_currentSceneName);
			m_action = Download;
		}
	}
}
