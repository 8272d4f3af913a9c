/*
 * Runs the battle scene state. OnEnter makes this the shared instance and starts loading the map,
 * OnUpdate steps a status machine from scene load to the running battle, and OnLeave tears
 * everything down. After the scene loads, InitForBattle runs CreateScene, which builds the camera
 * and managers and sends the player-ready message. ContinueInitForBattle must then be called to
 * apply zone camera settings and enter the main battle state.
 */
using System.Collections;
using UnityEngine;
using ProtoLib;
using Protocol;
using JSONClass;
using System.Collections.Generic;

public class StateBattleManager : SceneState
{
	
	protected StateBattleMain mStateBattleMain;
	protected StateBattleFinish mStateBattleFinish;
		
	private GameObject mScene;
	private float totalProgress;
	private float targetProgress;
	private int m_zoneID = 1;
	private SceneConfig m_scene;
	
	/// <summary>
	/// Status decides what OnUpdate does each frame. Only LoadComplete passes updates on to the
	/// current child state.
	/// </summary>
	private Status status = Status.LoadScene;
	public enum Status
	{
		LoadScene = 1,
		LoadAssets = 2,
		LoadComplete = 3,
		QuitBattle = 4,
		LoadingNextLevel = 5,
	}

	protected static StateBattleManager mShare = null;
	public static StateBattleManager share {
		get {
			return mShare;	
		}
	}
	
	public void ToBattleMain()
	{
		ChangeState(mStateBattleMain);	
	}
	
	public void ToBattleFinish()
	{
		ChangeState(mStateBattleFinish);	
	}
	
	public void ToNull()
	{
		ChangeState(null);
	}
	
	protected void AddStates()
	{
		mStateBattleMain = AddChild<StateBattleMain>();
		mStateBattleFinish = AddChild<StateBattleFinish>();
	}
	
	public override void OnEnter()
	{
		mShare = this;
		Init();
	}

	/// <summary>
	/// Destroys the scene, leaves the current child state, unloads assets and bundles and clears
	/// both model caches. Reset calls this and then OnEnter to reload from scratch.
	/// </summary>
	public override void OnLeave()
	{
		base.OnLeave();
		if (mScene != null)
		{
			GameObject.Destroy(mScene);
			mScene = null;
		}
		ToNull();
		BattleStatus.IsInBattle = false;
		ResManager.UnloadAllAssets ();
		ResManager.ClearUp();
		AssetBundleManager.Get().UnloadAll();
		RemoveChildren();
		BattleCamera.share.DestroyMe();
		BattleManager.share.DestroyAllAssets();
		BattleManager.share.DestroyMe();
		AsyncSceneLoader.Get.Init();
		BattlePlayer.m_ModelDictionary.Clear();
		BattleManager.m_ModelDictionary.Clear();
	}
	
	public int zoneID
	{
		get { return m_zoneID; }
	}

	public SceneConfig scene
	{
		get { return m_scene; }
	}
	
	public void Reset()
	{
		OnLeave();
		OnEnter();
	}

	private void Init()
	{
		BattleStatus.IsInBattle = true;
		ResManager.UnloadAllAssets ();
		status = Status.LoadScene;
		LoadingUI.Create();
		// The mini map and the second camera are turned on only for item battles.
		if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_ITEM)
		{
			MinMap.UseMinMap = true;
			AnotherCamera.UseAnotherCamera = true;
		}
		else
		{
			MinMap.UseMinMap = false;
			AnotherCamera.UseAnotherCamera = false;
		}
		AsyncSceneLoader.Get.Init();

        // Spectators take the map ID from the spectator entry data, and everyone else from the
        // normal entry data.
        int mapid = 0;
        if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_SPCTATOR)
        {
            mapid = BattleManager.mSpectatorEnterGameData.MapID;
        }
        else
        {
            mapid = BattleManager.mEnterGameData.MapID;
        }

		// stage01 is loaded when the map ID has no scene config, and m_scene then stays null.
		string scenename = "stage01";
        m_scene = ConfigInfoManager.CfgInfoMgr.GetSceneConfig(mapid);
        if (m_scene == null)
        {
            Debug.LogWarning("Scene id " + mapid + " not found!");
        }
        else
        {
            scenename = m_scene.Map;
        }
		
		AsyncSceneLoader.Get.AddScene(scenename);
		AsyncSceneLoader.Get.StartDownload(true);
		// Builds the battle UI root under the 2D GUI root, with a hidden game-over child.
		GameObject rootroot = NGUITools.AddChildEx(StateManager.share.gui_2d_root, "ui_battle");
		GameObject gameoverroot = NGUITools.AddChildEx(rootroot, "ui_gameover");
		gameoverroot.SetActive(false);
	}

	public override void OnUpdate()
	{
		switch(status)
		{
		// Starts the setup coroutine only once, because status moves on in the same frame.
		case Status.LoadScene:
			if (AsyncSceneLoader.Get.isDone)
			{
				status = Status.LoadAssets;
				LoadingUI.SetProgress(0.5f);
				StartCoroutine(InitForBattle());
			}
			break;
		
		case Status.LoadAssets:
			if (totalProgress >= targetProgress)
			{
				break;	
			}
			else
			{
				// Adds 60 times the frame time, cut to a whole number, and stops at
				// targetProgress.
				totalProgress += (int)(60 * Time.deltaTime);
				if (totalProgress > targetProgress)
				{
					totalProgress = targetProgress;
				}
			}
			break;
			
		case Status.LoadComplete:
            if (mCurrent != null)
                mCurrent.OnUpdate();
			break;
			
		// Moves to LoadingNextLevel in the same frame, so the return coroutine starts only once.
		case Status.QuitBattle:
			StartCoroutine(IELoadNextLevel());
			status = Status.LoadingNextLevel;
			break;
		}
	}

	/// <summary>
	/// Moves both progress values through stages with short waits, and runs CreateScene inside.
	/// </summary>
	IEnumerator InitForBattle()
	{
		totalProgress = 50;
		targetProgress = 60;
		yield return new WaitForSeconds(0.1f);
		yield return StartCoroutine(CreateScene());
		totalProgress = 60;
		targetProgress = 80;
		yield return new WaitForSeconds(0.1f);
	   
		totalProgress = 95;
		targetProgress = 100;
		yield return new WaitForSeconds(0.1f);
		

		totalProgress = 100;
		yield return new WaitForSeconds(0.1f);
	}

	IEnumerator CreateScene()
	{
		// Uses the loaded level's root as the scene. The game is paused before BattleManager.Init,
		// and the ready message is sent after the child states are added.
		mScene = LevelRoot.share.gameObject;
		Vector3 pos = new Vector3();
		BattleCamera.Create(mScene, pos);
		
		yield return new WaitForSeconds(0.1f);
		
		LevelManager.share.Init();
		BattleManager.share.pauseGame = true;
		
		AddStates();
		
		BattleManager.share.Init();
		
		TellSeverReady2Game();
		if (MinMap.UseMinMap)
		{
			MinMap.SetCameraRoot(mScene);
		}
		if (AnotherCamera.UseAnotherCamera)
		{
			AnotherCamera.SetCameraRoot(mScene);
		}
	}

	private void TellSeverReady2Game()
	{
		Debug.LogWarning("tell sever PlayerReady");
		C2SPlayerReady protocol = new C2SPlayerReady();
		byte[] bytes = protocol.Serialize();
		GameSocketIO.share.EmitBinary(bytes);
	}
	
	/// <summary>
	/// Camera settings come from the zone matching zoneID. If no zone is found, the camera keeps
	/// its current values and the battle still starts.
	/// </summary>
	public void ContinueInitForBattle()
	{
		Zone findZone = LevelManager.share.FindZone(zoneID);
		if (findZone != null)
		{
			BattleCamera.share.degree_to_target = findZone.cameraAngle;
			BattleCamera.share.degree_main = findZone.cameraAngle;
			BattleCamera.share.transform.eulerAngles = findZone.cameraAngle;
			BattleCamera.share.distance_offset = findZone.cameraOffset;
			BattleCamera.share.distance_to_main = findZone.dist;
			BattleCamera.share.distance_to_target = findZone.dist;
			BattleCamera.share.FOV = findZone.FOV;
			BattleCamera.share.configged = findZone.configged;
		}
		
		ToBattle();
		
		status = Status.LoadComplete;
		LoadingUI.SetProgress(0.8f); 
	}
	
	public void ToBattle()
	{
		ChangeState(mStateBattleMain);
	}

	/// <summary>
	/// Frees battle assets at once. The scene change waits for the next OnUpdate and then the 0.5 s
	/// delay in IELoadNextLevel.
	/// </summary>
	public void QuitBattle()
	{
		AsyncSceneLoader.Get.Init();
		BattleManager.share.DestroyAllAssets();
		BattleManager.share.DestroyMe();
		status = Status.QuitBattle;
	}
	
	IEnumerator IELoadNextLevel()
	{
		yield return new WaitForSeconds(0.5f);
		LoadingUI.Create();
		StateManager.share.ToMainCity();
	}
}
