/*
 * Runs the battle scene: OnEnter binds the battle HUD, and each OnUpdate frame starts the match
 * once the server's ready flag arrives, then ticks countdowns, drains queued billboards, refreshes
 * score and rank, and hands control to BattleManager and BattleCamera. Other code reaches the
 * running instance through the static share and calls in: slots are filled and emptied with
 * AddItem/DeleteItem, kill banners queued with AddBillBoard, the death panel raised with
 * ShowSelfDead, and voice clips fed in with OnGameChat. Several paths share state: the per-slot
 * item lockouts, the incoming-speech queue with its ban list, three billboard queues and the pool
 * of locking rings. Past the start gate, OnUpdate does nothing until status becomes GamePlay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Framework.State;
using Framework.WWW;
using Yunva.Imsdk;
using ProtoLib;
using YunvaIM;


//////////////////////////////////////////////////////////////////
//状态类
//////////////////////////////////////////////////////////////////

public class StateBattleMain : SceneState {

    /// <summary>
    /// ActiveSplit compares the caller's count with this value: 5 lights the split button, 6 or
    /// more leaves it grey, and OnBtnSplite ignores taps while it is grey.
    /// </summary>
    const int kLimitSplit = 6;       // 限制分身人数，达到之后不可再分身
    public const int kWeight = 2700; // 克换成吨
    /// <summary>
    /// Caps the death count used in the respawn price, which is (min(deadcount, 6) * 2 + 3) * 2.
    /// With 2 deaths it is (4 + 3) * 2 = 14; with 9 deaths it stops at (12 + 3) * 2 = 30.
    /// </summary>
    public const int kMaxDeathTimes = 6;

    /// <summary>
    /// Caps the main rank list at ten rows. It also serves as the decimal base when splitting a
    /// type-5 combo into digit sprites, and as the level looked up for the type-4 billboard.
    /// </summary>
    private const int kShowListNumber = 10;

    private const float kMaxTime = 5f;
    private const float kMinTime = 1f;
    private const float kDeleteOtherSpeechTime = 3f;

    /// <summary>
    /// Set to the entering instance in OnEnter so other systems can reach the live battle state
    /// through share; it stays null until the first OnEnter.
    /// </summary>
    protected static StateBattleMain mShare = null;
    public static StateBattleMain share
    {
        get { return mShare; }
    }
    /// <summary>
    /// The status field starts at NotReady (the enum's zero value) and StartGame moves it to
    /// GamePlay; in this class only set_status can set Finish.
    /// </summary>
    public enum Status
    {
        NotReady,
        GamePlay,
        Finish,
    }
	
	/// <summary>
	/// share is assigned first, before any UI setup, so code reached during InitUI can already use
	/// the instance. The marquee is switched off for the whole battle and switched back on in
	/// OnLeave.
	/// </summary>
	public override void OnEnter() {
        mShare = this;
        BattleStatus.canPlayHorseLamp = false;

        CreateUI();
        InitUI();
        Init();
	}
	
	/// <summary>
	/// The string form of StopCoroutine only stops coroutines started by name, which is how
	/// ShowSelfDead starts SetEaterName; a pending name update therefore cannot fire after the
	/// state is left.
	/// </summary>
	public override void OnLeave() {

        StopCoroutine("SetEaterName");
        ClearUI();


        base.OnLeave();

        BattleStatus.canPlayHorseLamp = true;
    }


    /// <summary>
    /// Unity's overloaded bool test is false for destroyed objects, so the start effect is
    /// destroyed only if it still exists. The lists below are only emptied; the locking ring
    /// objects themselves are not destroyed here.
    /// </summary>
    void ClearUI() {
        if( startGame) {
            GameObject.Destroy(startGame);
        }

        otherSpeeches.Clear();
        speechPath.Clear();
        banSpeechID.Clear();
        m_objLocking.Clear();
    }

    Status status;
    public Status get_status
    {
        get { return status; }
    }

    /// <summary>
    /// Lets outside code move the battle into Finish or back; OnUpdate stops all per-frame work for
    /// any value other than GamePlay.
    /// </summary>
    public void set_status(Status status)
    {
        this.status = status;
    }

    UILabel labelrelivetime;

    UILabel banSpeechLabel;

    LightFlash lightFlash;

    /// <summary>
    /// Seconds left until the automatic respawn. It is positive only while the death panel is open;
    /// ShowSelfDead sets it, OnUpdate counts it down, and OnBtnRelive zeroes it.
    /// </summary>
    float relivetime_countdown = 0;
    /// <summary>
    /// These gate the split and fire buttons; the Active/Deactive methods flip them together with
    /// the button sprites.
    /// </summary>
    bool splitactive = false;
    bool fireactive = false;
    UISprite spliteSprite;

    GameObject startGame;

    UISprite netwok_slow;

    /// <summary>
    /// Set when the respawn countdown runs out, so that OnBtnRelive skips the diamond-balance check
    /// for the free automatic respawn. It is cleared again once the respawn request has been sent.
    /// </summary>
    bool isRelieve = false;

    #region 道具战道具栏参数
    private GameObject m_objItemBattlePanel;
    #endregion

    UILabel label_battletime;
    UILabel labelScore;
    LeaderInfo myLeaderInfo;
    GameObject txt;
    GameObject template;
    GameObject myTemplate;
    GameObject grid;
    GameObject gztemplate;
    GameObject gzgrid;
	
	protected void CreateUI() {
        
	}

    /// <summary>
    /// Binds every HUD widget found under the already instantiated battle UI. It picks which
    /// controls to show by battle mode: split and fire buttons for normal play, the item panel for
    /// item battles, and spectator buttons plus a second rank list for spectating.
    /// </summary>
    public void InitUI() {

        // The search uses the clone name, so the ui_battle prefab must already be instantiated
        // under the 2D GUI root; otherwise every later lookup starts from null.
        mUIRoot = GenericHelper.FindChildByName(StateManager.share.gui_2d_root, "ui_battle(Clone)", false);

        GameObject camera_obj = GenericHelper.FindChildByName(mUIRoot, "camera", true);
        camera_obj.SetActive( true );
        // The camera button starts in mode 0, the normal follow view; OnChangeCamera toggles
        // between 0 and 1.
        GenericHelper.NGUIOnClick(camera_obj, new UIEventListener.VoidDelegate(this.OnChangeCamera));
        CameraType  = 0;

        UISprite camera_sprite = camera_obj.GetComponent<UISprite>();
        camera_sprite.spriteName = "camera";

        // The start-game effect is spawned now and hidden by HideStartGame after 2.05 seconds.
        startGame = NGUITools.AddChildEx( StateManager.share.gui_2d_root, "Effects/gamestart");
        StartCoroutine(HideStartGame());



        GameObject splite_obj = GenericHelper.FindChildByName(mUIRoot, "Btn_Split", false);
        spliteSprite = splite_obj.GetComponent<UISprite>();
        GenericHelper.NGUIOnClickSound(splite_obj, new UIEventListener.VoidDelegate(OnBtnSplite), null);
        // Both skill buttons start greyed; ActiveSplit and ActiveFire switch them to the lit
        // sprites once they become usable.
        spliteSprite.spriteName = "skill_01_black";

        GameObject fire_obj = GenericHelper.FindChildByName(mUIRoot, "Btn_Fire", false);
        GenericHelper.NGUIOnClickSound(fire_obj, new UIEventListener.VoidDelegate(OnBtnFire), null);
        UISprite firesprite = fire_obj.GetComponent<UISprite>();
        firesprite.spriteName = "skill_02_black";

        //发射按钮子弹数
        m_uiButtleNum = GenericHelper.FindChildWidgetByName<UILabel>(fire_obj, "BulletNum");
        // The bullet count starts blank; SetBulletNum fills it in later.
        if (m_uiButtleNum != null)
        {
            m_uiButtleNum.gameObject.SetActive(true);
            m_uiButtleNum.text = string.Empty;
        }
        // The filled sprite is the fire cooldown overlay. It stays hidden until StartCountCDTime
        // shows it, and while it is visible OnBtnFire refuses to fire.
        m_uiFilledSprite = GenericHelper.FindChildWidgetByName<UISprite>(fire_obj, "FilledSprite");
        if (m_uiFilledSprite != null)
        {
            m_uiFilledSprite.gameObject.SetActive(false);
        }

        splitactive = false;
        fireactive = false;

        label_battletime =  GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "label_battletime", false);

        GameObject score = GenericHelper.FindChildByName(mUIRoot, "Score", true);
        if ( score != null)
        {
            labelScore = score.GetComponent<UILabel>();
        }

        // The score label and the rank rows are filled once now, so they are not empty before the
        // first per-second refresh in UpdateRankBoard.
        UpdateBattleScore();

        txt = GenericHelper.FindChildByName(mUIRoot, "txt", true);
        grid = GenericHelper.FindChildByName(mUIRoot, "UIGrid", true);
        template = GenericHelper.FindChildByName(grid, "Template_Item", true);
        myTemplate = GenericHelper.FindChildByName(mUIRoot, "Template_MyItem", true);

        UpdateAllPlayerRank();

        // Anchors inside the battle UI are pointed at the 2D GUI camera so they position against
        // that camera's screen.
        UIAnchor[] uiAnchors = mUIRoot.transform.GetComponentsInChildren<UIAnchor>(true);

        foreach( UIAnchor a in uiAnchors) {
                a.uiCamera = StateManager.share.gui_2d_camera;
        }

        //语音聊天
        mySpeech = GenericHelper.FindChildWidgetByName<UISprite>(mUIRoot, "Speak");
        // The talk button is visible only when in-game speech is enabled in settings. The
        // microphone countdown and the incoming-speech panel start hidden.
        mySpeech.gameObject.SetActive(StateSettings.isGameSpeechOn);
        micro = GenericHelper.FindChildByName(mUIRoot, "Microphone");
        micro.SetActive(false);
        receiveSpeech = GenericHelper.FindChildByName(mUIRoot, "Receive");
        receiveSpeech.SetActive(false);
        lightFlash = receiveSpeech.GetComponent<LightFlash>();
        GameObject banSpeech = GenericHelper.FindChildByName(receiveSpeech, "BanSpeech");
        banSpeechLabel = GenericHelper.FindChildWidgetByName<UILabel>(banSpeech, "Label");
        GenericHelper.NGUIOnClick(mySpeech.gameObject, new UIEventListener.VoidDelegate(RecordMySpeech));
        GenericHelper.NGUIOnClick(banSpeech, new UIEventListener.VoidDelegate(RefuseOrReceiceSpeech));
        timeLabel = micro.GetComponent<UILabel>();
        nameLabel = GenericHelper.FindChildWidgetByName<UILabel>(receiveSpeech,"Name");
        backGround = GenericHelper.FindChildWidgetByName<UISprite>(receiveSpeech, "BackGround");
        playMark = GenericHelper.FindChildWidgetByName<UISprite>(receiveSpeech, "PlayMark");

        // The slow-network indicator starts hidden; OnUpdate shows it once more than a second
        // passes without an update.
        netwok_slow = GenericHelper.FindChildWidgetByName<UISprite>(mUIRoot, "netwok_slow",true);
        netwok_slow.gameObject.SetActive(false);

        MinMap.Create();
        AnotherCamera.Create();

        #region 道具

        m_objItemBattlePanel = GenericHelper.FindChildByName( mUIRoot, "ItemBattlePanel", true);
        
        initItemBattlePanel();

        // The list is seeded with the single ring from the prefab. UpdateLockingUI clones this
        // first entry to get one ring per cell and never removes it.
        m_objLocking.Clear();
        GameObject objLock = GenericHelper.FindChildByName(mUIRoot, "DJ_locking", true);
        m_objLocking.Add(objLock);

        // Item battles swap the split and fire buttons for the item slot panel; every other mode
        // shows the buttons and hides the panel.
        if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_ITEM)
        {
            if (splite_obj != null)
            {
                splite_obj.SetActive(false);
            }
            if (fire_obj != null)
            {
                fire_obj.SetActive(false);
            }
            if (m_objItemBattlePanel != null)
            {
                m_objItemBattlePanel.SetActive(true);
            }
        }
        else
        {
            if (splite_obj != null)
            {
                splite_obj.SetActive(true);
            }
            if (fire_obj != null)
            {
                fire_obj.SetActive(true);
            }
            if (m_objItemBattlePanel != null)
            {
                m_objItemBattlePanel.SetActive(false);
            }
        }

        // Items already listed in BattleManager are put back into free slots without the pickup
        // effect. Each one records the slot index it received, or -1 when no slot was free.
        if( (BattleManager.share.m_BattleItemIDList != null) ) {
            foreach (BattleItemInfo item in BattleManager.share.m_BattleItemIDList)
            {
                if (item != null)
                {
                    int nUIIndex = AddItem(item.m_nItemID, false);
                    item.m_nItemUIPos = nUIIndex;
                }
            }
        }
        // Pending pickups are dropped because the loop above has just placed everything
        // BattleManager holds.
        m_BattleItemList.Clear();
        #endregion

        //观战模式
        if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_SPCTATOR)
        {
            // Spectators cannot talk, split or fire. They get the watch and exit buttons instead,
            // plus a rank list whose rows switch the viewed player.
            GameObject objSpeech = GenericHelper.FindChildByName(mUIRoot, "Speech");
            objSpeech.SetActive(false);
            if (splite_obj != null)
            {
                splite_obj.SetActive(false);
            }
            if (fire_obj != null)
            {
                fire_obj.SetActive(false);
            }

            GameObject goBtnGz = GenericHelper.FindChildByName(mUIRoot, "Btn_guanzhan");
            goBtnGz.SetActive(true);
            GenericHelper.NGUIOnClick(goBtnGz, new UIEventListener.VoidDelegate(this.OnGuanzhan));

            GameObject goBtnGzTc = GenericHelper.FindChildByName(mUIRoot, "Btn_tuichu");
            goBtnGzTc.SetActive(true);
            GenericHelper.NGUIOnClick(goBtnGzTc, new UIEventListener.VoidDelegate(this.OnGuanzhanTuichu));

            GameObject panelGz = GenericHelper.FindChildByName(mUIRoot, "Panel_gz");
            gzgrid = GenericHelper.FindChildByName(panelGz, "UIGrid", true);
            gztemplate = GenericHelper.FindChildByName(gzgrid, "Template_Item", true);

            UpdateGzAllPlayerRank();
           
        }
	}

    /// <summary>
    /// Opens the spectator rank panel and binds its background so that a tap on it closes the panel
    /// again through OnGzviewBg.
    /// </summary>
    private void OnGuanzhan(GameObject go)
    {
        GameObject panel = GenericHelper.FindChildByName(mUIRoot, "Panel_gz");
        panel.SetActive(true);
        GameObject bg = GenericHelper.FindChildByName(panel, "bg");
        GenericHelper.NGUIOnClick(bg, new UIEventListener.VoidDelegate(this.OnGzviewBg)); 
    }

    /// <summary>
    /// Asks for confirmation; the yes button calls BattleManager.QuitViewBattle.
    /// </summary>
    private void OnGuanzhanTuichu(GameObject go)
    {
        MessageBox.Create("您是否要退出当前观看？", "是", "否", BattleManager.share.QuitViewBattle);
    }

    private void OnGzviewBg(GameObject go)
    {
        GameObject panel = GenericHelper.FindChildByName(mUIRoot, "Panel_gz");
        panel.SetActive(false);
    }

    /// <summary>
    /// 0 is the normal follow view and 1 is the top-down view. JoypadFixedDegreeBackup keeps the
    /// joypad angle from before the switch to top-down so it can be restored.
    /// </summary>
    private int CameraType = 0;
    float JoypadFixedDegreeBackup;
    /// <summary>
    /// Toggles between the two camera modes and swaps the button sprite to match. Top-down pitches
    /// the camera to 90 degrees, fixes the distances at 10 and zeroes the joypad angle; the normal
    /// view puts them back. In both cases reCheckCarmerDistance is raised so BattleManager
    /// re-evaluates the camera distance.
    /// </summary>
    private void OnChangeCamera( GameObject go ){
        // Any temporary angle override is cleared first, so the mode switch does not fight a
        // pending override.
        if(BattleCamera.share.tempChangeDefree2Target)
        {
            BattleCamera.share.tempChangeDefree2Target = false;
            BattleCamera.share.tempChangeDefree2TargetDeg = Vector3.zero;
        }

        // The joypad angle must be saved before it is zeroed, or leaving top-down would restore 0
        // instead of the player's angle.
        if(CameraType == 0){
            JoypadFixedDegreeBackup = BattleJoyPad.FixedDegree;
            BattleJoyPad.FixedDegree = 0;
            BattleCamera.share.distance_close_fix = 10;
            BattleCamera.share.distance_far_fix = 10;
            BattleCamera.share.ChangeDegree2Target(new Vector3(90, 0, 0));
            BattleManager.share.reCheckCarmerDistance = true;
            CameraType = 1;

            UISprite camera_sprite = go.GetComponent<UISprite>();
            camera_sprite.spriteName = "camera2";

            // 俯视图下，小地图自动旋转方向与主摄像机方向一致，否则反之
            if (MinMap.IsOpenMinMap())
            {
                MinMap.Instance.rotOftop();
            }
        }else if(CameraType == 1){
            // The restored values mirror the top-down branch: the saved joypad angle comes back,
            // fixed distances go to 0, and the camera returns to its previous angle.
            BattleJoyPad.FixedDegree = JoypadFixedDegreeBackup;
            BattleCamera.share.distance_close_fix = 0;
            BattleCamera.share.distance_far_fix = 0;
            BattleCamera.share.RestoreDegree2Target();
            BattleManager.share.reCheckCarmerDistance = true;
            CameraType = 0;

            UISprite camera_sprite = go.GetComponent<UISprite>();
            camera_sprite.spriteName = "camera";

            if (MinMap.IsOpenMinMap())
            {
                MinMap.Instance.rotRestore();
            }
        }
    }

    #region 道具相关

    /// <summary>
    /// Prepares every slot in the item panel. Slots at or beyond SlotCount are locked: they get the
    /// lock sprite, are renamed "Lock" and keep their collider enabled so a tap can show the tips.
    /// For example, with four slots and a SlotCount of 2, slots 0 and 1 start empty and slots 2 and
    /// 3 are locked.
    /// </summary>
    private void initItemBattlePanel()
    {
        if (m_objItemBattlePanel == null)
        {
            return;
        }

        // Without enter-game data the slot count is unknown, so every slot keeps its prefab state.
        if(BattleManager.mEnterGameData == null)
            return;
        int nSlotCount = BattleManager.mEnterGameData.SlotCount;

        for (int i = 0; i < m_objItemBattlePanel.transform.childCount; i++)
        {
            bool bValid = (i < nSlotCount) ? true : false;

            GameObject objParent = m_objItemBattlePanel.transform.GetChild(i).gameObject;
            if (objParent != null)
            {
                GameObject objImage = GenericHelper.FindChildByName(objParent, "Image", true);
                if (objImage != null)
                {
                    if (!bValid)
                    {
                        // Renaming to "Lock" is what onBtnItemClick tests. Leaving the image
                        // active with the lock sprite also makes AddItem and IsBattleItemFull
                        // treat the slot as occupied.
                        objImage.GetComponent<UISprite>().spriteName = "suo";
                        objImage.SetActive(true);
                        objParent.name = "Lock";
                    }
                    else
                    {
                        objImage.SetActive(false);
                    }
                }

                GameObject objCD = GenericHelper.FindChildByName(objParent, "Time", true);
                if (objCD != null)
                {
                    objCD.SetActive(false);
                }

                GameObject objTip = GenericHelper.FindChildByName(objParent, "tips", true);
                if (objTip != null)
                {
                    objTip.SetActive(false);
                }

                // Open slots get no clicks until AddItem puts an item in them and enables the
                // collider.
                BoxCollider boxCollider = objParent.GetComponentInChildren<BoxCollider>();
                if (boxCollider != null)
                {
                    if (!bValid)
                    {
                        boxCollider.enabled = true;
                    }
                    else
                    {
                        boxCollider.enabled = false;
                    }
                }

                GenericHelper.NGUIOnClick(objParent, new UIEventListener.VoidDelegate(this.onBtnItemClick));

                GameObject objEffectAppear = GenericHelper.FindChildByName(objParent, "DJ_icon_appear", true);
                if (objEffectAppear != null)
                {
                    objEffectAppear.SetActive(false);
                }
                GameObject objEffectDisAppear = GenericHelper.FindChildByName(objParent, "DJ_icon_disappear", true);
                if (objEffectDisAppear != null)
                {
                    objEffectDisAppear.SetActive(false);
                }

                // The panel-wide pickup and use effects are found from the UI root, so they are
                // hidden once per slot; the result is the same as hiding them once.
                GameObject objEffectGet = GenericHelper.FindChildByName(mUIRoot, "ui_effect_daojuhuode", true);
                if (objEffectGet != null)
                {
                    objEffectGet.SetActive(false);
                }

                GameObject objEffectUse = GenericHelper.FindChildByName(mUIRoot, "ui_effect_daojushiyong", true);
                if (objEffectUse != null)
                {
                    objEffectUse.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Handles a tap on an item slot. A slot holding an item is named "itemID_slot", and its use
    /// request is sent at most once per second per slot. For example, "1203_2" sends item 1203 for
    /// slot 2 and then locks slot 2 for one second.
    /// </summary>
    private void onBtnItemClick(GameObject obj)
    {
        // Taps are ignored while the death panel is up, because ShowSelfDead clears m_bPlayerLive.
        if (!m_bPlayerLive) {
            return;
        }

        // A locked slot only reveals its tips and never sends a request.
        if (obj.name == "Lock")
        {
            GameObject objTips = GenericHelper.FindChildByName(obj, "tips", true);
            if (objTips != null)
            {
                objTips.SetActive(true);
            }
            return;
        }

        // An emptied slot is named "Btn_Item", which splits into two non-numeric tokens; the
        // TryParse calls then fail and the tap does nothing.
        string[] tokens = obj.name.Split('_');
        if (tokens.Length < 2)
            return;
        int nItemID = 0;
        int nIndex = 0;
        if ( (obj != null) && (int.TryParse(tokens[0], out nItemID)) && (int.TryParse(tokens[1], out nIndex)) )
        {
            // A nonzero entry means a request for this slot was sent less than a second ago.
            // OnUpdate counts it back down to zero.
            if (m_fTimeCount[nIndex] != 0)
            {
                return;
            }

            C2SPlayerUseItem proto = new C2SPlayerUseItem();
            proto.ItemID = nItemID;
            proto.Index = nIndex;

            var serialized = proto.Serialize();
            GameSocketIO.share.EmitBinary(serialized);

            // The slot stays locked until OnUpdate has drained this one second, or until AddItem
            // refills the slot and resets it to 0.
            m_fTimeCount[nIndex] = 1;
        }
    }

    /// <summary>
    /// Index 0 is the template ring from the prefab. Later entries are its clones, one per cell of
    /// the controlled player.
    /// </summary>
    private List<GameObject> m_objLocking = new List<GameObject>();
    /// <summary>
    /// Pickups waiting for a slot, keyed by unique ID with the item ID as value. updateBattleItem
    /// drains it each frame.
    /// </summary>
    private Dictionary<int, int> m_BattleItemList = new Dictionary<int, int>();
    /// <summary>
    /// Per-slot lockout in seconds, indexed by the slot number parsed from the slot name; zero
    /// means the slot may send a use request.
    /// </summary>
    float[] m_fTimeCount = new float[4];

    /// <summary>
    /// Puts the item into the first slot, in child order, whose image is hidden. It returns that
    /// slot index, or -1 when every slot is filled or locked, or when there is no panel. The slot
    /// is renamed "itemID_slot", which is the key DeleteItem and onBtnItemClick use to find it
    /// later.
    /// </summary>
    public int AddItem(int nItemID, bool bPlayParticle = true)
    {
        if ((m_objItemBattlePanel != null))
        {
            for (int i = 0; i < m_objItemBattlePanel.transform.childCount; i++)
            {
                GameObject objParent = m_objItemBattlePanel.transform.GetChild(i).gameObject;
                if (objParent != null)
                {
                    GameObject objImage = GenericHelper.FindChildByName(objParent, "Image", true);
                    // A hidden image marks an empty slot. Locked slots keep an active lock image,
                    // so they are never chosen.
                    if ((objImage != null) && (!objImage.activeSelf))
                    {
                        objImage.SetActive(true);
                        //取道具图标
                        objImage.GetComponent<UISprite>().spriteName = ConfigInfoManager.CfgInfoMgr.m_PropInfo[nItemID].icon;
                        // For example, item 1203 landing in slot 1 renames the slot to "1203_1".
                        objParent.name = nItemID.ToString() + "_" + i.ToString();
                        GameObject objCD = GenericHelper.FindChildByName(objParent, "Time", true);
                        if (objCD != null)
                        {
                            objCD.SetActive(false);
                        }

                        BoxCollider boxCollider = objParent.GetComponentInChildren<BoxCollider>();
                        if (boxCollider != null)
                        {
                            boxCollider.enabled = true;
                        }

                        GameObject objEffectAppear = GenericHelper.FindChildByName(objParent, "DJ_icon_appear", true);
                        if (objEffectAppear != null)
                        {
                            if (bPlayParticle)
                            {
                                // Turning the effect off and back on restarts it, even if it was
                                // still playing from an earlier pickup.
                                objEffectAppear.SetActive(false);
                                objEffectAppear.SetActive(true);
                            }
                            else
                            {
                                objEffectAppear.SetActive(false);
                            }
                            
                        }
                        GameObject objEffectDisAppear = GenericHelper.FindChildByName(objParent, "DJ_icon_disappear", true);
                        if (objEffectDisAppear != null)
                        {
                            objEffectDisAppear.SetActive(false);
                        }

                        
                        GameObject objEffectGet = GenericHelper.FindChildByName(mUIRoot, "ui_effect_daojuhuode", true);
                        if (objEffectGet != null)
                        {
                            if (bPlayParticle)
                            {
                                objEffectGet.SetActive(false);
                                objEffectGet.SetActive(true);

                                GameObject objEffectActivity = GenericHelper.FindChildByName(mUIRoot, "ui_effect_xinchun", true);
                                if (objEffectActivity != null)
                                {
                                    objEffectActivity.SetActive(false);
                                }

                                Animator animator = objEffectGet.GetComponentInChildren<Animator>();
                                if (animator != null)
                                {
                                    // The text animation is chosen by slot, counting from 1: an
                                    // item landing in slot 0 plays "wenzi2_ani_1".
                                    animator.Play("wenzi2_ani_" + (i + 1).ToString());
                                }

                                UISprite pSprite = objEffectGet.GetComponentInChildren<UISprite>();
                                if (pSprite != null)
                                {
                                    //显示道具图片
                                    pSprite.spriteName = ConfigInfoManager.CfgInfoMgr.m_PropInfo[nItemID].icon;
                                }
                            }
                            else
                            {
                                objEffectGet.SetActive(false);
                            }
                        }

                        GameObject objEffectUse = GenericHelper.FindChildByName(mUIRoot, "ui_effect_daojushiyong", true);
                        if (objEffectUse != null)
                        {
                            objEffectUse.SetActive(false);
                        }

                        // A refilled slot starts without the one-second lockout left over from its
                        // previous item.
                        m_fTimeCount[i] = 0;
                        return i;
                    }
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Plays the separate activity pickup effect and leaves the slots alone. The ordinary pickup
    /// effect is hidden so the two do not overlap. The icon takes two lookups: the prop's item2Id
    /// selects an expend-item config entry, and that entry's Icon is shown.
    /// </summary>
    public void AddActivityItem(int nItemID, bool bPlayParticle = true)
    {
         GameObject objEffectGet = GenericHelper.FindChildByName(mUIRoot, "ui_effect_xinchun", true);
         if (objEffectGet != null)
         {
             if (bPlayParticle)
             {
                 objEffectGet.SetActive(false);
                 objEffectGet.SetActive(true);

                 GameObject objEffectGetItem = GenericHelper.FindChildByName(mUIRoot, "ui_effect_daojuhuode", true);
                 if (objEffectGetItem != null)
                 {
                     objEffectGetItem.SetActive(false);
                 }

                 Animator animator = objEffectGet.GetComponentInChildren<Animator>();
                 if (animator != null)
                 {
                     animator.Play("wenzi2_ani_fu");
                 }

                 UISprite pSprite = objEffectGet.GetComponentInChildren<UISprite>();
                 if (pSprite != null)
                 {
                     int nConfigID = ConfigInfoManager.CfgInfoMgr.m_PropInfo[nItemID].item2Id;
                     pSprite.spriteName = ConfigInfoManager.CfgInfoMgr.m_ExpendItemConfig[nConfigID].Icon;
                 }
             }
             else
             {
                 objEffectGet.SetActive(false);
             }
         }
    }

    /// <summary>
    /// Empties the slot that holds this item and plays the disappear and use effects. The slot is
    /// found by the name "itemID_uipos" that AddItem gave it, so an item whose m_nItemUIPos is -1
    /// or stale matches no slot and nothing changes.
    /// </summary>
    public void DeleteItem(BattleItemInfo info)
    {
        if (info == null)
        {
            return;
        }

        if ((m_objItemBattlePanel != null))
        {
            string strItemName = info.m_nItemID.ToString() + "_" + info.m_nItemUIPos.ToString();
            Transform objParentTrans = m_objItemBattlePanel.transform.Find(strItemName);
            if (objParentTrans != null)
            {
                GameObject objParent = objParentTrans.gameObject;
                if (objParent != null)
                {
                    GameObject objImage = GenericHelper.FindChildByName(objParent, "Image", true);
                    if ((objImage != null) && (objImage.activeSelf))
                    {
                        objImage.SetActive(false);
                        // Going back to "Btn_Item" makes later taps fail the ID parse, and the
                        // hidden image lets AddItem reuse the slot.
                        objParent.name = "Btn_Item";
                        GameObject objCD = GenericHelper.FindChildByName(objParent, "Time", true);
                        if (objCD != null)
                        {
                            objCD.SetActive(false);
                        }

                        BoxCollider boxCollider = objParent.GetComponentInChildren<BoxCollider>();
                        if (boxCollider != null)
                        {
                            boxCollider.enabled = false;
                        }

                        GameObject objEffectAppear = GenericHelper.FindChildByName(objParent, "DJ_icon_appear", true);
                        if (objEffectAppear != null)
                        {
                            objEffectAppear.SetActive(false);
                        }

                        GameObject objEffectDisAppear = GenericHelper.FindChildByName(objParent, "DJ_icon_disappear", true);
                        if (objEffectDisAppear != null)
                        {
                            objEffectDisAppear.SetActive(false);
                            objEffectDisAppear.SetActive(true);
                        }

                        GameObject objEffectGet = GenericHelper.FindChildByName(mUIRoot, "ui_effect_daojuhuode", true);
                        if (objEffectGet != null)
                        {
                            objEffectGet.SetActive(false);
                        }

                        GameObject objEffectUse = GenericHelper.FindChildByName(mUIRoot, "ui_effect_daojushiyong", true);
                        if (objEffectUse != null)
                        {
                            objEffectUse.SetActive(false);
                            objEffectUse.SetActive(true);

                            UISprite pSprite = objEffectUse.GetComponentInChildren<UISprite>();
                            if (pSprite != null)
                            {
                                pSprite.spriteName = ConfigInfoManager.CfgInfoMgr.m_PropInfo[info.m_nItemID].icon;
                            }
                        }
                        // Items with active time left stay in BattleManager's list after their
                        // slot is cleared; only items whose m_fItemActiveTime is zero or less are
                        // removed.
                        if (info != null && info.m_fItemActiveTime <= 0)
                        {
                            BattleManager.share.m_BattleItemIDList.Remove(info);
                        }
                    }
                }
            }
        }
    }

    private void updateItemTime()
    {
        
    }

    /// <summary>
    /// Queues a pickup for the next frame. Two int arguments choose this overload, while one int,
    /// or an int with a bool, chooses the slot-filling AddItem. A unique ID already waiting is
    /// ignored.
    /// </summary>
    public void AddItem(int nUniqueID, int nItemID)
    {
        if ((m_BattleItemList != null) && (!m_BattleItemList.ContainsKey(nUniqueID)))
        {
            m_BattleItemList.Add(nUniqueID, nItemID);
        }
    }

    /// <summary>
    /// Each frame, moves queued pickups into slots in the dictionary's enumeration order. It stops
    /// at the first pickup that finds no free slot, so the rest stay queued for later frames.
    /// </summary>
    private void updateBattleItem()
    {
        List<int> uniqueidlist = new List<int>();
        foreach (var battleitem in m_BattleItemList)
        {
            // With one argument this calls the slot-filling overload, with the pickup effect on.
            int nItemUIPos = AddItem(battleitem.Value);
            if (nItemUIPos == -1)
            {
                break;
            }
            // The slot index is written back to the matching BattleItemInfo so DeleteItem can
            // rebuild the slot name later.
            BattleItemInfo nSaveNode = BattleManager.share.m_BattleItemIDList.Find(x => x.m_nUniqueID == battleitem.Key);
            if (nSaveNode != null)
            {
                nSaveNode.m_nItemUIPos = nItemUIPos;
            }
            uniqueidlist.Add(battleitem.Key);
        }

        // Placed keys are removed only after the loop, because removing them while enumerating the
        // dictionary throws.
        for (int i = 0; i < uniqueidlist.Count; i++)
        {
            m_BattleItemList.Remove(uniqueidlist[i]);
        }
    }

    /// <summary>
    /// Freezes or unfreezes only slots that hold an item, meaning an active image that is not the
    /// lock sprite; empty and locked slots are left alone. Freezing disables the collider and
    /// restarts the freeze effect. Unfreezing re-enables the collider and hides the effect.
    /// </summary>
    public void SetItemBtnFreeze(bool bFreeze)
    {
        if ((m_objItemBattlePanel != null))
        {
            for (int i = 0; i < m_objItemBattlePanel.transform.childCount; i++)
            {
                GameObject objParent = m_objItemBattlePanel.transform.GetChild(i).gameObject;
                if (objParent != null)
                {
                    GameObject objImage = GenericHelper.FindChildByName(objParent, "Image", true);
                    if ((objImage != null) && (objImage.activeSelf) && (objImage.GetComponent<UISprite>().spriteName != "suo"))
                    {
                        BoxCollider boxCollider = objParent.GetComponentInChildren<BoxCollider>();
                        if (boxCollider != null)
                        {
                            boxCollider.enabled = !bFreeze;
                        }

                        GameObject objEffectFreeze = GenericHelper.FindChildByName(objParent, "time_freeze", true);
                        if (objEffectFreeze != null)
                        {
                            if (bFreeze)
                            {
                                objEffectFreeze.SetActive(false);
                                objEffectFreeze.SetActive(true);
                            }
                            else
                            {
                                objEffectFreeze.SetActive(false);
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Items whose ID is absent from the prop config are ignored. For known items the slot is
    /// emptied through DeleteItem.
    /// </summary>
    public void StartUseItem(BattleItemInfo info)
    {
        if (info == null)
        {
            return;
        }

        if (ConfigInfoManager.CfgInfoMgr.m_PropInfo.ContainsKey(info.m_nItemID))
        {
            PropConfig pConfig = ConfigInfoManager.CfgInfoMgr.m_PropInfo[info.m_nItemID];

            if (pConfig != null)
            {
                DeleteItem(info);
            }
        }
    }

    #endregion

    /// <summary>
    /// The delay is 2.05 seconds. The null test is there because ClearUI may already have destroyed
    /// the effect.
    /// </summary>
    IEnumerator HideStartGame() {
        yield return new WaitForSeconds(2.05f);
        if( startGame != null) {
            startGame.SetActive(false);
        }
    }

    /// <summary>
    /// Guarded against calls made before InitUI has found the sprite.
    /// </summary>
    public void ActiveSplit(int count){
        if( spliteSprite == null ) {
            return;
        }
        if( count >= kLimitSplit) {
            splitactive = false;
            spliteSprite.spriteName = "skill_01_black";
        } else {
            splitactive = true;
            spliteSprite.spriteName = "skill_01";
        }
    }
    /// <summary>
    /// Returns early when the button is already inactive, so repeated calls do nothing.
    /// </summary>
    public void DeactiveSplit() {
        if( splitactive == false) {
            return;
        }
        splitactive = false;
        spliteSprite.spriteName = "skill_01_black";
    }
    /// <summary>
    /// The early return keeps repeated activations from doing the lookup again. The fire button is
    /// looked up by name on each change instead of being cached.
    /// </summary>
    public void ActiveFire(){
        if( fireactive ) {
            return;
        }
        fireactive = true;
        GameObject fire_obj = GenericHelper.FindChildByName(mUIRoot, "Btn_Fire", false);
        if( fire_obj != null ) {
            UISprite firesprite = fire_obj.GetComponent<UISprite>();
            firesprite.spriteName = "skill_02";
        }
    }
    public void DeactiveFire(){
        if( fireactive == false) {
            return;
        }
        fireactive = false;
        GameObject fire_obj = GenericHelper.FindChildByName(mUIRoot, "Btn_Fire", false);
        if( fire_obj != null ) {
            UISprite firesprite = fire_obj.GetComponent<UISprite>();
            firesprite.spriteName = "skill_02_black";
        }
    }

    
    /// <summary>
    /// Puts BattleCamera into its main battle state when the scene is entered.
    /// </summary>
    public void Init(){

        BattleCamera.share.ToStateMain();
	}

    /// <summary>
    /// False while the death panel is shown; onBtnItemClick reads it to ignore item taps.
    /// </summary>
    bool m_bPlayerLive = true;
    /// <summary>
    /// A one-shot start delay. Once the server's ready flag is set, OnUpdate subtracts frame time
    /// from it, and when it reaches zero StartGame runs. The &gt; 0 test then keeps that branch
    /// from running again.
    /// </summary>
    float delay2StartGame = 0.01f;
    /// <summary>
    /// Ends loading, then starts the battle: it forces the progress bar to full, waits until the
    /// loading screen reports it is done, picks the background music by battle type and flips the
    /// flags that let OnUpdate run the game.
    /// </summary>
    IEnumerator StartGame(){

        LoadingUI.SetProgress(1f);
        StartCoroutine(LoadingUI.Clear());
        while(!LoadingUI.IsOver()) yield return null;

        if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_TEAM)
        {
            AudioManager.AudioMgr.PlayAudio("bgm_004", true, string.Empty);
            
        }
        else if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_ITEM)
        {
            AudioManager.AudioMgr.PlayAudio("bgm_005", true, string.Empty);   
        }
        else
        {
            AudioManager.AudioMgr.PlayAudio("bgm_002", true, string.Empty);
        }
        // Setting status to GamePlay is what lets OnUpdate go past its status check.
        BattleManager.share.battleStart = true;
        status = Status.GamePlay;
        BattleManager.share.pauseGame = false;

        // Both counters start from zero for the new battle, so no burst left over from an earlier
        // battle carries in.
        m_nBulletCount = 0;
        m_fStartCDTime = 0;
    }
	
	// Update is called once per frame
	public override void OnUpdate() {

        // Until the ready flag arrives the frame still proceeds, and the status check below stops
        // it. During the single short delay after the flag, the frame returns early.
        if (BattleManager.share.RecvGameReadyRtn && (delay2StartGame > 0)) {
            delay2StartGame -= Time.deltaTime;
            if( delay2StartGame <= 0 ) {
                StartCoroutine(StartGame());
            } else {
                return;
            }
        }

        // Everything below runs only during play.
        if(status != Status.GamePlay) return;

        UpdateBillBoard0();
        UpdateBillBoard();
        UpdateBillBoard2();

        // The label shows whole seconds rounded up, so 4.3 seconds left shows "5". When the time
        // runs out the player respawns for free.
        if(relivetime_countdown > 0) {
            relivetime_countdown -= Time.deltaTime;
            int timeleft = Mathf.CeilToInt(relivetime_countdown);
            labelrelivetime.text = timeleft.ToString();
            if( relivetime_countdown <= 0 ) {
                isRelieve = true;
                OnBtnRelive(false);
            }
        }

        // The label reads the event name plus the remaining seconds rounded up. Below half a
        // second the end effect plays once; ShowEventTime clears the flag again for the next
        // event.
        if (_eventTime > 0)
        {
            _eventTime -= Time.deltaTime;
            int timeleft = Mathf.CeilToInt(_eventTime);
            string str = _eventName + " " + timeleft.ToString() + "秒";
            _eventTimeLabel.text = str;
            if (_eventTime < 0.5f && !isShowFxOfHideEventTime)
            {
                isShowFxOfHideEventTime = true;
                ShowFxOfHideEventTime();
            }
        }

        // The cooldown overlay and the bullet reset are updated before the HUD and the game logic
        // read them this frame.
        updateCDTime();

        UpdateUI();
        updateBattleItem();
        UpdateBattleStatus();

        // Order each frame: input first, then BattleManager's update, then the camera, then the
        // locking rings and speech.
        BattleManager.share.UpdateInput();

        BattleManager.share.OnUpdate();
        
        BattleCamera.share.OnUpdate();

        UpdateLockingUI();

        UpdateSpeech();

		// The time since the last update grows every frame. Above 1 second the slow-network
		// indicator shows; above 5 seconds a reconnect prompt opens, but only while no other
		// message box is open. At 1 second or less the indicator hides.
		BattleManager.share.TimeFromLastUpdate += Time.deltaTime;
		if (BattleManager.share.TimeFromLastUpdate > 1f) {
            netwok_slow.gameObject.SetActive( true );

            if (BattleManager.share.TimeFromLastUpdate > 5 )
            {
                if (!MessageBox.MessageBoxOpen)
                {
                    MessageBox.Create(StaticString.gamesocketdisconnect + "1", StaticString.yes, null, GameSocketIO.share.ReStartGame, null);
                }
            }
		}else if(BattleManager.share.TimeFromLastUpdate <= 1f){
            netwok_slow.gameObject.SetActive( false );
        }

        // Item lockouts count down and are clamped at exactly 0, because onBtnItemClick reopens a
        // slot only on an exact zero.
        for (int i = 0; i < m_fTimeCount.Length; i++)
        {
            if (m_fTimeCount[i] != 0)
            {
                m_fTimeCount[i] -= Time.deltaTime;
                if (m_fTimeCount[i] < 0)
                {
                    m_fTimeCount[i] = 0;
                }
            }
        }
	}

    /// <summary>
    /// Taps do nothing while the split button is grey; otherwise the split request goes through
    /// BattleManager and a sound plays.
    /// </summary>
    private void OnBtnSplite( GameObject go ){
        if( splitactive == false) {
            return;
        }
        BattleManager.share.QuestSplite();
        AudioManager.AudioMgr.PlaySoundEffect("sound_008", 1.0f);
    }

    /// <summary>
    /// Firing is refused while the button is inactive or the cooldown overlay is visible.
    /// SkipFireCD lifts the overlay check.
    /// </summary>
    private void OnBtnFire(GameObject go)
    {
        if (!fireactive)
        {
            return;
        }

        if (!m_skipFireCD && m_uiFilledSprite != null && m_uiFilledSprite.gameObject.activeSelf)
        {
            return;
        }
        
        BattleManager.share.QuestFire();
        AudioManager.AudioMgr.PlaySoundEffect("sound_007", 1.0f);
    }
    private void OnBtnChange(GameObject go){
        BattleManager.share.ChangeSelfModel();
    }

    private void UpdateBattleRank(){
        UpdateRankBoard();
    }
    
    private void UpdateUI() {
        UpdateBattleRank();
    }

    private void UpdateBattleStatus(){
    }

    /// <summary>
    /// Opens the death panel. Spectators get a button that switches to another player and a line
    /// naming the player being watched. Everyone else gets a paid respawn button and a countdown to
    /// the automatic respawn. Item taps are blocked until HideSelfDead.
    /// </summary>
    public void ShowSelfDead() {
        if (BattleManager.share.viewPlayer == null || mUIRoot == null) return;
        GameObject go = GenericHelper.FindChildByName(mUIRoot, "ui_gameover(Clone)", true);
        go.SetActive( true );

        GameObject goRelive = GenericHelper.FindChildByName(go, "btn_relive", false);
        UILabel goDeathDiamond = GenericHelper.FindChildWidgetByName<UILabel>(goRelive, "DeathDiamond", false);
        UILabel _labelRelive = GenericHelper.FindChildWidgetByName<UILabel>(goRelive, "Label", true);
        UILabel _labelzhuanjiao = GenericHelper.FindChildWidgetByName<UILabel>(goRelive, "guankan");

        // In spectator mode the price and respawn labels are hidden, and the same button switches
        // the viewed player instead.
        if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_SPCTATOR)
        {
            if (goDeathDiamond != null)
            {
                goDeathDiamond.gameObject.SetActive(false);
            }
            if (_labelRelive != null)
            {
                _labelRelive.gameObject.SetActive(false);
            }
            _labelzhuanjiao.gameObject.SetActive(true);
            GenericHelper.NGUIOnClickSound(goRelive, this.OnBtnRandChangeGzPlayer, "sound_001");

            UILabel eatername = GenericHelper.FindChildWidgetByName<UILabel>(go, "player_name", false);
            GameObject l1 = GenericHelper.FindChildByName(eatername.gameObject, "Label", true);
            GameObject l2 = GenericHelper.FindChildByName(eatername.gameObject, "Label (2)", true);
            l1.SetActive(false);
            l2.SetActive(false);
            string gzstr = string.Format(StaticString.gzeaterdesc, BattleManager.share.viewPlayer.name);
            eatername.text = gzstr;
        }else
        {
            if (_labelzhuanjiao != null)
            {
                _labelzhuanjiao.gameObject.SetActive(false);
            }
            _labelRelive.gameObject.SetActive(true);

            // Price example: with 3 deaths it is (3 * 2 + 3) * 2 = 18; the death count is capped
            // at 6, so the price never goes above 30.
            int wastSilverDiamond = (BattleManager.share.viewPlayer.deadcount > kMaxDeathTimes ? kMaxDeathTimes : BattleManager.share.viewPlayer.deadcount) * 2 + 3;
            wastSilverDiamond *= 2;

            if (goDeathDiamond != null)
            {
                goDeathDiamond.gameObject.SetActive(true);
                goDeathDiamond.text = wastSilverDiamond.ToString();
            }

            //判断钻石是否足够
            if (BattleStatus.mSelfCharacterBaseInfo.m_nDiamond < wastSilverDiamond)
            {
                // When the player cannot afford it, the button is only greyed and still takes
                // taps; OnBtnRelive checks the balance again.
                UISprite goDiamondIcon = goRelive.GetComponent<UISprite>();
                if (goDiamondIcon != null)
                {
                    goDiamondIcon.SetGrey();
                }
            }
            else
            {
                UISprite goDiamondIcon = goRelive.GetComponent<UISprite>();
                if (goDiamondIcon != null)
                {
                    goDiamondIcon.SetNormal();
                }
            }

            // The coroutine is started by name so OnLeave can stop it by name. It fills in the
            // name of the player who ate this one.
            GenericHelper.NGUIOnClickSound(goRelive, delegate(GameObject tem) { OnBtnRelive(true); }, "sound_001");
            StartCoroutine("SetEaterName",go);
           }
        labelrelivetime = GenericHelper.FindChildWidgetByName<UILabel>(goRelive, "label_time",true);
        // The countdown uses the uncapped death count: 2 deaths give 2 * 2 + 3 = 7 seconds. The
        // label starts at the truncated value, and OnUpdate shows rounded-up seconds after that.
        relivetime_countdown = BattleManager.share.viewPlayer.deadcount * 2 + 3;
        int timeleft = (int)relivetime_countdown;
        labelrelivetime.text = timeleft.ToString();
        
        m_bPlayerLive = false;

    }

    /// <summary>
    /// Waits 0.1 seconds, then shows the eater's name and turns back on the two side labels that
    /// the spectator branch hides.
    /// </summary>
    private IEnumerator SetEaterName(GameObject go) {
        yield return new WaitForSeconds(0.1f);
        UILabel eatername = GenericHelper.FindChildWidgetByName<UILabel>(go, "player_name", false);
        GameObject l1 = GenericHelper.FindChildByName(eatername.gameObject, "Label", true);
        GameObject l2 = GenericHelper.FindChildByName(eatername.gameObject, "Label (2)", true);
        l1.SetActive(true);
        l2.SetActive(true);
        eatername.text = BattleStatus.lasteatselfname;
    }

    /// <summary>
    /// Closes the death panel and lets item taps through again.
    /// </summary>
    public void HideSelfDead() {
        GameObject go = GenericHelper.FindChildByName(mUIRoot, "ui_gameover(Clone)", true);
        go.SetActive( false );
        m_bPlayerLive = true;
    }

    /// <summary>
    /// Sends the respawn request. useDiamond is true for the button tap and false for the automatic
    /// respawn after the countdown. Without enter-game data it only closes the panel.
    /// </summary>
    private  void OnBtnRelive(bool useDiamond=false) {
        if(BattleManager.mEnterGameData == null ) {
            HideSelfDead();
            return;
        }

        int wastSilverDiamond = (BattleManager.mEnterGameData.DeadCount * 2 + 3) * 2;
        wastSilverDiamond = (BattleManager.share.viewPlayer.deadcount > kMaxDeathTimes ? kMaxDeathTimes : BattleManager.share.viewPlayer.deadcount) * 2 + 3;
        wastSilverDiamond *=2; 

        // A paid respawn the player cannot afford shows a tip and leaves the panel open. The
        // countdown-driven call, with isRelieve set, skips this check.
        if (!isRelieve && BattleStatus.mSelfCharacterBaseInfo.m_nDiamond < wastSilverDiamond)
        {
            TipsBox.Create(StaticString.buyfail_nomoney, 1f);
            return;
        }
        // The price is deducted from the local balance before the request is sent.
        if(useDiamond ){
            if (BattleStatus.mSelfCharacterBaseInfo.m_nDiamond >= wastSilverDiamond)
            {
                BattleStatus.mSelfCharacterBaseInfo.m_nDiamond -= wastSilverDiamond;
            }
            else
            {
                TipsBox.Create(StaticString.buyfail_nomoney, 1f);
                return;
            }
        }
        // Zeroing the countdown stops OnUpdate from triggering a second, automatic respawn.
        relivetime_countdown = 0;
        HideSelfDead();

        C2SPlayerRespawn relive = new C2SPlayerRespawn();
        var serialized = relive.Serialize();
        GameSocketIO.share.EmitBinary(serialized);

        TDGAItem.OnPurchase("水晶复活", 1, wastSilverDiamond);

        isRelieve = false;
        AudioManager.AudioMgr.PlaySoundEffect("sound_006", 1.0f);
    }

    /// <summary>
    /// Formats milliseconds as "minutes : seconds" with the seconds padded to two digits. For
    /// example, 125000 ms gives 125 seconds, which is 2 minutes and 5 seconds, shown as "2 : 05".
    /// </summary>
    public void ShowBattleTime(int ms) {
        if (label_battletime == null) return;

        int sec = ms / 1000;
        int min = sec / 60;
        sec = sec % 60;

        label_battletime.text = string.Format("{0} : {1:00}", min, sec);
    }


    /// <summary>
    /// Shows the watched player's score, or the team score in team battles, with a unit. Up to 999
    /// it is shown in grams; from 1000 it is divided by 1000 and rounded, and from one million by
    /// 1,000,000. Math.Round rounds halves to even, so 2500 shows as 2 kilograms and 3500 as 4.
    /// </summary>
    public void UpdateBattleScore() {
        if (BattleManager.share.viewPlayer != null) {
            double mass = 0;
            // Solo-type modes read the watched player's entry in the leader list; team mode reads
            // the player's team entry. Any other mode leaves the score at 0.
            if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_EXP || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_ITEM || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_RANK || 
                BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_MATCH || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_SPCTATOR)
            {
                mass = SetMyLeaderInfo();
            }
            else if  (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_TEAM)
            {
                mass = SetMyTeamInfo();
            }

            if( labelScore ) {
                string numStr = "";
                if (mass < 1000)
                {
                    numStr = mass.ToString() + "克";
                }
                else if (mass < 1000000)
                {
                    double tempmass = mass / 1000;
                    numStr = (Math.Round(tempmass)).ToString() + "千克";
                }
                else
                {
                    double tempmass = mass / 1000000;
                    numStr = (Math.Round(tempmass)).ToString() + "吨";
                }

                labelScore.text = numStr;
            }

        }
    }

    /// <summary>
    /// Finds the watched player in the leader list and turns TotalMass into a score of (TotalMass -
    /// 1)² + 10, rounded. For example, a TotalMass of 50 gives 49 * 49 + 10 = 2411. It returns 0
    /// when no player is watched or the player is not in the list.
    /// </summary>
    public double SetMyLeaderInfo()
    {
        if (BattleManager.share.viewPlayer == null) {
            return 0;
        }

        int count = BattleManager.share.leaderInfo.Count;
        for (int i = 0; i < count; i++)
        {
            if (BattleManager.share.viewPlayer.id == BattleManager.share.leaderInfo[i].ID)
            {
                int mass = BattleManager.share.leaderInfo[i].TotalMass;
                double massCache = mass;

                if (massCache <= 0)
                {
                    return 0;  // If zero, no need to calc radius!
                }

                // The arithmetic is done in double, so squaring a large int mass does not overflow
                // the int range.
                massCache -= 1;
                massCache *= massCache;
                massCache += 10;

                if (massCache >= double.MaxValue || massCache <= double.MinValue)
                {
                    massCache = double.MaxValue;
                }

                return Math.Round(massCache);
            }
        }
        return 0;
    }

    /// <summary>
    /// Uses the same (score - 1)² + 10 rule as SetMyLeaderInfo, applied to the Score of the team
    /// whose ID equals the player's TeamID. A team score of 11 gives 110.
    /// </summary>
    public double SetMyTeamInfo()
    {
        int count = BattleManager.share.teamInfo.Count;
        for (int i = 0; i < count; i++)
        {
            if (BattleManager.mEnterGameData.TeamID == BattleManager.share.teamInfo[i].ID)
            {
                int mass = BattleManager.share.teamInfo[i].Score;
                double massCache = mass;

                if (massCache <= 0)
                {
                    return 0;  // If zero, no need to calc radius!
                }

                massCache -= 1;
                massCache *= massCache;
                massCache += 10;

                if (massCache >= double.MaxValue || massCache <= double.MinValue )
                {
                    massCache = double.MaxValue;
                }

                return Math.Round(massCache);

            }
        }
        return 0;
    }
    /// <summary>
    /// One queued banner: type picks the queue and layout, name replaces "X" in type-0 text, and
    /// combo is the count being announced.
    /// </summary>
    private class BoardInfo{
        public int type;
        public string name;
        public int combo;
    }

    /// <summary>
    /// Three queues, each with its own display slot, so one big type-0 banner, one type 1–4 banner
    /// and one type-5 counter can show at the same time. Within a queue, banners play one after
    /// another in arrival order.
    /// </summary>
    List<BoardInfo> boardwaits0 = new List<BoardInfo>();
    List<BoardInfo> boardwaits = new List<BoardInfo>();
    List<BoardInfo> boardwaits2 = new List<BoardInfo>();

    /// <summary>
    /// The last type-1 combo that was queued; a repeat of the same value is dropped.
    /// </summary>
    int eatcount = 0;

    /// <summary>
    /// Queues a banner for its channel: type 0, type 5, or everything else. For type 1, a combo
    /// equal to the last one is ignored, so reports of 7 then 7 queue only one banner.
    /// </summary>
    public void AddBillBoard(int type, string name, int combo) {
        if(type == 1) {
            if( combo == eatcount) return;
            eatcount = combo;
        }
        BoardInfo info = new BoardInfo();
        info.type = type;
        info.name = name;
        info.combo = combo;
        if( type == 0){
            boardwaits0.Add(info);
        }else if( type == 5){
            boardwaits2.Add(info);
        }else{
            boardwaits.Add(info);
        }
        
    }

    /// <summary>
    /// Each channel holds the banner on screen and its remaining seconds. ShowBillBoard sets these,
    /// and the matching UpdateBillBoard counts them down and destroys the banner.
    /// </summary>
    GameObject CurBoard0 = null;
    float CurTime0 = 0;

    GameObject CurBoard = null;
    float CurTime = 0;

    GameObject CurBoard2 = null;
    float CurTime2 = 0;

    /// <summary>
    /// Counts down the current type-0 banner. When time runs out it destroys the banner and shows
    /// the next one in the same frame. If ShowBillBoard drops an entry without setting a timer, the
    /// next entry is taken on the following frame.
    /// </summary>
    public void UpdateBillBoard0() {
        if( CurTime0 > 0 ) {
            CurTime0 -= Time.deltaTime;
            if( CurTime0 > 0 ) return;
            GameObject.Destroy( CurBoard0 );
            CurBoard0 = null;
        }
        if(boardwaits0.Count == 0 ) return;
        BoardInfo info = boardwaits0[0];
        boardwaits0.RemoveAt(0);
        ShowBillBoard(info.type,info.name,info.combo);
    }

    /// <summary>
    /// The same countdown-and-dequeue cycle as UpdateBillBoard0, for the channel shared by types 1
    /// to 4.
    /// </summary>
    public void UpdateBillBoard() {


        if( CurTime > 0 ) {
            CurTime -= Time.deltaTime;
            if( CurTime > 0 ) return;
            GameObject.Destroy( CurBoard );
            CurBoard = null;
        }
        if(boardwaits.Count == 0 ) return;
        BoardInfo info = boardwaits[0];
        boardwaits.RemoveAt(0);
        ShowBillBoard(info.type,info.name,info.combo);
    }


    /// <summary>
    /// The same cycle for the type-5 counter channel.
    /// </summary>
    public void UpdateBillBoard2() {
        if( CurTime2 > 0 ) {
            CurTime2 -= Time.deltaTime;
            if( CurTime2 > 0 ) return;
            GameObject.Destroy( CurBoard2 );
            CurBoard2 = null;
        }
        if(boardwaits2.Count == 0 ) return;
        BoardInfo info = boardwaits2[0];
        boardwaits2.RemoveAt(0);
        ShowBillBoard(info.type,info.name,info.combo);
    }

    /// <summary>
    /// Creates one banner under txt and starts its channel timer: 3 seconds for type 0, 2.17 for
    /// types 1–4 and 0.85 for type 5. Entries with a combo of 0 or less are dropped without
    /// touching any timer.
    /// </summary>
    public void ShowBillBoard(int type, string name, int combo) {
        if( combo <= 0 ) return;
        // A new ConfigInfoManager is constructed when the notice table is empty, before any effect
        // config is read.
        if( ConfigInfoManager.CfgInfoMgr.m_Notices.Count <= 0 ) {
            new ConfigInfoManager();
        }

        if( type == 0 ) {
            /*
             * 播放效果等级较高的大字部分
             */
            BattleEffectConfig config = ConfigInfoManager.CfgInfoMgr.GetBattleEffectConfig(combo);
            // The big banner takes its text from the config entry for this combo level, with every
            // "X" replaced by the player's name.
            GameObject board = NGUITools.AddChildEx(txt, "ui_billboard");
            CurBoard0 = board;
            CurTime0 = 3f;

            if(board != null) {
                UIAnchor[] uiAnchors = board.transform.GetComponentsInChildren<UIAnchor>(true);
                
                foreach( UIAnchor a in uiAnchors) {
                    a.uiCamera = StateManager.share.gui_2d_camera;
                }
            }

            UILabel[] labels = board.GetComponentsInChildren<UILabel>();
            if( labels.Length > 0) {
                string str = config.public_desc.Replace("X", name);
                foreach( UILabel l in labels) {
                    l.text = str;
                }
            }
            
        }else if(type == 1) {

             /*
             * 播放连续吃超过5个球以上的部分
             */
            GameObject board = NGUITools.AddChildEx(txt, "ui_billboard1");
            CurBoard = board;
            CurTime = 2.17f;

            if(board != null) {
                UIAnchor[] uiAnchors = board.transform.GetComponentsInChildren<UIAnchor>(true);
                
                foreach( UIAnchor a in uiAnchors) {
                    a.uiCamera = StateManager.share.gui_2d_camera;
                }
            }

            UILabel[] labels = board.GetComponentsInChildren<UILabel>();
            if( labels.Length > 0) {
                string str = "";
                // Combos up to 5 use their own entries. Larger combos share entry 6 with "X"
                // replaced by the count, so a combo of 12 shows entry 6's text with "12" in it.
                if (combo <= 5)
                {
                    BattleEffectConfig config = ConfigInfoManager.CfgInfoMgr.GetBattleEffectConfig(type, combo);
                    str = config.desc;
                }
                else
                {
                    BattleEffectConfig config = ConfigInfoManager.CfgInfoMgr.GetBattleEffectConfig(type, 6);
                    str = config.desc.Replace("X", combo.ToString());
                }
                foreach( UILabel l in labels) {
                    l.text = str;
                }
            }
        }
        else if(type == 2)
        {
            /*
             * 播放连续杀2人的部分
             */
            GameObject board = NGUITools.AddChildEx(txt, "ui_billboard1");
            CurBoard = board;
            CurTime = 2.17f;

            if(board != null) {
                UIAnchor[] uiAnchors = board.transform.GetComponentsInChildren<UIAnchor>(true);
                
                foreach( UIAnchor a in uiAnchors) {
                    a.uiCamera = StateManager.share.gui_2d_camera;
                }
            }

            UILabel[] labels = board.GetComponentsInChildren<UILabel>();
            if( labels.Length > 0) {

                string str = "";
                // The type-2 banner always uses entry 3, whatever combo was passed.
                BattleEffectConfig config = ConfigInfoManager.CfgInfoMgr.GetBattleEffectConfig(type, 3);
                str = config.desc;

                foreach( UILabel l in labels) {
                    l.text = str;
                }
            }
        }
        else if (type == 3)
        {
            GameObject board = NGUITools.AddChildEx(txt, "ui_billboard1");
            CurBoard = board;
            CurTime = 2.17f;

            if (board != null)
            {
                UIAnchor[] uiAnchors = board.transform.GetComponentsInChildren<UIAnchor>(true);

                foreach (UIAnchor a in uiAnchors)
                {
                    a.uiCamera = StateManager.share.gui_2d_camera;
                }
            }

            UILabel[] labels = board.GetComponentsInChildren<UILabel>();
            if (labels.Length > 0)
            {
                string str = "";
                // Type 3 is queued by UpdateMyRank when the watched player reaches first place;
                // its text comes from entry -1.
                BattleEffectConfig config = ConfigInfoManager.CfgInfoMgr.GetBattleEffectConfig(type, -1);
                str = config.desc;

                foreach (UILabel l in labels)
                {
                    l.text = str;
                }
            }
        }
        else if (type == 4)
        {
            /*
             * 播放10人排行特效
             */
            GameObject board = NGUITools.AddChildEx(txt, "ui_billboard1");
            CurBoard = board;
            CurTime = 2.17f;

            if (board != null)
            {
                UIAnchor[] uiAnchors = board.transform.GetComponentsInChildren<UIAnchor>(true);

                foreach (UIAnchor a in uiAnchors)
                {
                    a.uiCamera = StateManager.share.gui_2d_camera;
                }
            }

            UILabel[] labels = board.GetComponentsInChildren<UILabel>();
            if (labels.Length > 0)
            {
                string str = "";
                // The type-4 banner reads the entry keyed by the list size, 10.
                BattleEffectConfig config = ConfigInfoManager.CfgInfoMgr.GetBattleEffectConfig(type, kShowListNumber);
                str = config.desc;

                foreach (UILabel l in labels)
                {
                    l.text = str;
                }
            }
        }
        else if(type == 5) {
            /*
             * 播放多少多少连斩的部分
             */
            GameObject board = NGUITools.AddChildEx(txt, "ui_billboard2");
            // The combo is drawn as digit sprites named "num01_" plus the digit; all three start
            // hidden and only the needed ones are shown.
            CurBoard2 = board;
            CurTime2 = 0.85f;

            if(board != null) {
                UIAnchor[] uiAnchors = board.transform.GetComponentsInChildren<UIAnchor>(true);
                
                foreach( UIAnchor a in uiAnchors) {
                    a.uiCamera = StateManager.share.gui_2d_camera;
                }
            }

            UISprite spr0 = GenericHelper.FindChildWidgetByName<UISprite>( board, "1", true);
            UISprite spr1 = GenericHelper.FindChildWidgetByName<UISprite>( board, "2", true);
            UISprite spr2 = GenericHelper.FindChildWidgetByName<UISprite>( board, "3", true);

            spr0.gameObject.SetActive(false);
            spr1.gameObject.SetActive(false);
            spr2.gameObject.SetActive(false);

            int num = 0;
            if (combo < kShowListNumber)
            {
                num = combo;
                spr0.gameObject.SetActive(true);
                spr0.spriteName = "num01_" + num;
            }
            else if (combo < 100)
            {
                // Two-digit combos show tens then units: 47 gives "num01_4" and "num01_7".
                num = combo / kShowListNumber;
                int remainder = combo % kShowListNumber;
                spr0.gameObject.SetActive(true);
                spr0.spriteName = "num01_" + num;
                spr1.gameObject.SetActive(true);
                spr1.spriteName = "num01_" + remainder;
            }
            else
            {
                //100->999
                num = 1;
                int num1 = 0;
                int num2 = 0;
                spr0.gameObject.SetActive(true);
                spr0.spriteName = "num01_" + num;
                spr1.gameObject.SetActive(true);
                spr1.spriteName = "num01_" + num1;
                spr2.gameObject.SetActive(true);
                spr2.spriteName = "num01_" + num2;
            }
        }
        
    }
    /// <summary>
    /// Rank rows on screen, one per entry shown. rankCount starts at -1 so the first call always
    /// builds the rows.
    /// </summary>
    List<GameObject> templateList = new List<GameObject>();
    List<string> nameList = new List<string>();
    int rankCount = -1;
    /// <summary>
    /// These point at BattleManager's lists themselves, because assigning a List copies only the
    /// reference.
    /// </summary>
    List<LeaderInfo> leaderRanks = new List<LeaderInfo>();
    List<TeamInfo> teamRanks = new List<TeamInfo>();

    /// <summary>
    /// Refreshes the top-ten list from BattleManager's leader or team data. Rows are destroyed and
    /// rebuilt only when the number shown changes; otherwise only names, colours and the marker on
    /// the watched player are updated. For example, 7 leaders give 7 rows; growing to 12 caps at 10
    /// and rebuilds once, and later changes above 10 reuse those rows.
    /// </summary>
    private void UpdateAllPlayerRank(bool isTeam = false)
    {
        int count = 0;
        if (!isTeam) {
            leaderRanks = BattleManager.share.leaderInfo;
            count = leaderRanks.Count;
        } else {
            teamRanks = BattleManager.share.teamInfo;
            count = teamRanks.Count;
        }
        if (count > kShowListNumber)
        {
            count = kShowListNumber;
        }

        bool isInit = false;
        // Rebuilding also clears nameList and marks it unfilled, so the names are added again
        // below.
        if (count != rankCount) {
            foreach (GameObject go in templateList) {
                GameObject.Destroy(go);
            }
            templateList.Clear();
            nameList.Clear();
            rankCount = count;
            isInit = true;
            initNameList = false;
        }

		if(rankCount > kShowListNumber)
			rankCount = kShowListNumber;
        // nameList is appended to only while unfilled, which keeps its size equal to rankCount for
        // the index writes further down.
        if( initNameList == false ) {
            if( !isTeam ) {
                for (int i = 0; i < rankCount; ++i) {
                    nameList.Add(leaderRanks[i].Name);
                }
            } else {
                for (int i = 0; i < rankCount; ++i) {
                    nameList.Add(teamRanks[i].Name);
                }
            }
        }

        for(int i=0; i<rankCount; i++) {
            int num = i + 1;

            // New rows are cloned from the hidden template into the grid and kept in templateList.
            if(isInit) {
                GameObject go = NGUITools.AddChild( grid, template ) as GameObject;
                go.SetActive( true );
                templateList.Add(go);
            }

            UILabel label_num = GenericHelper.FindChildWidgetByName<UILabel>(templateList[i], "Ranking",false);
            UILabel label_name = GenericHelper.FindChildWidgetByName<UILabel>(templateList[i], "Name",false);

            // The marker is hidden on every refresh and shown again only on the watched player's
            // row.
            GameObject gosj = GenericHelper.FindChildByName( label_num.gameObject, "Sprite", true );
            gosj.SetActive( false );

            // The rank number and badge depend only on the row position, so they are set only when
            // rows are created.
            if (isInit && label_num != null)
            {
                label_num.text = num.ToString();

                UISprite rank_di = GenericHelper.FindChildWidgetByName<UISprite>(label_num.gameObject, "rank_di", false);

                // The first three rows get yellow numbers and badges "rank01" to "rank03"; the
                // other rows get no badge.
                if ( i < 3 ) {
                    label_num.color = Color.yellow;
                    if ( rank_di ) {
                        rank_di.spriteName = "rank0"+num;
                    }
                } else {
                    if ( rank_di ) {
                        rank_di.spriteName = null;
                    }
                }
            }
            if (label_name != null) {
                if (isTeam)
                {
                    nameList[i] = teamRanks[i].Name;

                    if (BattleManager.mEnterGameData.TeamID == teamRanks[i].ID )
                    {
                        // The [00ff00] prefix is an NGUI colour tag that shows the player's own
                        // team in green; each team row reads "name(count)".
                        label_name.text = string.Format("[00ff00]{0}({1})", teamRanks[i].Name, teamRanks[i].Count);
                    }
                    else
                    {
                        label_name.text = string.Format("{0}({1})", teamRanks[i].Name, teamRanks[i].Count);
                    }
                        

                    // Reaching the last row marks nameList filled, so later refreshes do not
                    // append names again.
                    if (i == rankCount - 1 && !initNameList)
                    {
                        initNameList = true;
                    }
                }
                else
                {
                    nameList[i] = leaderRanks[i].Name;
                    label_name.text = leaderRanks[i].Name;
                    if (BattleManager.share.viewPlayer != null)
                    {
                        if ( leaderRanks[i].ID == BattleManager.share.viewPlayer.id)
                        {
                            gosj.SetActive(true);
                        }
                    }
                    if (i == rankCount - 1 && !initNameList)
                    {
                        initNameList = true;
                    }
                }

            }
        }
        
        // In solo modes the player's own rank row is shown and updated on every refresh; both
        // branches do the same thing.
        if (!isTeam) {
            if (!isInit) {
                myTemplate.SetActive(true);
                UpdateMyRank();
            } else {
                myTemplate.SetActive(true);
                UpdateMyRank();
            }
        }
        // Setting repositionNow makes the UIGrid lay out the new rows on its next update.
        if (isInit) {
            grid.GetComponent<UIGrid>().repositionNow = true;
        }
    }

    /// <summary>
    /// The spectator row whose marker is lit; OnChangeGzPlayer moves the marker from here to the
    /// row that was tapped.
    /// </summary>
    private GameObject curItem;
    List<GameObject> gztemplateList = new List<GameObject>();
    List<LeaderInfo> gzleaderRanks = new List<LeaderInfo>();
    List<TeamInfo> gzteamRanks = new List<TeamInfo>();
    int gzrankCount = -1;

    /// <summary>
    /// Builds the spectator list with one row for every leader entry and no top-ten cap. Rows are
    /// rebuilt when the count changes. Each row carries an AttachShopItem holding a player ID, and
    /// a tap on the row switches the view to that player.
    /// </summary>
    private void UpdateGzAllPlayerRank()
    {
        int count = 0;
        gzleaderRanks = BattleManager.share.leaderInfo;
        count = gzleaderRanks.Count;

        bool isInit = false;
        if (count != gzrankCount)
        {
            foreach (GameObject go in gztemplateList)
            {
                GameObject.Destroy(go);
            }
            gztemplateList.Clear();
            gzrankCount = count;
            isInit = true;
        }

        for (int i = 0; i < gzrankCount; i++)
        {
            int num = i + 1;

            AttachShopItem asi;

            if (isInit)
            {
                GameObject go = NGUITools.AddChild(gzgrid, gztemplate) as GameObject;
                go.SetActive(true);
                gztemplateList.Add(go);

                asi = go.AddComponent<AttachShopItem>();

                GenericHelper.NGUIOnClick(go, this.OnChangeGzPlayer);
            }
            // The ID is written again on every refresh, so after a reorder each row still switches
            // to the player it currently shows.
            asi = (AttachShopItem)gztemplateList[i].GetComponent<AttachShopItem>();
                asi.id = gzleaderRanks[i].ID;
        

             UILabel label_num = GenericHelper.FindChildWidgetByName<UILabel>(gztemplateList[i], "Ranking",false);
             UILabel label_name = GenericHelper.FindChildWidgetByName<UILabel>(gztemplateList[i], "Name",false);

             GameObject gosj = GenericHelper.FindChildByName( label_num.gameObject, "Sprite", true );
             gosj.SetActive( false );

             // The row of the player being watched gets the marker and becomes curItem.
             if (gzleaderRanks[i].ID == BattleManager.share.viewPlayer.id)
             {
                 curItem = gztemplateList[i];
                 gosj.SetActive(true);
             }



             if (isInit && label_num != null)
             {
                 label_num.text = num.ToString();

                 UISprite rank_di = GenericHelper.FindChildWidgetByName<UISprite>(label_num.gameObject, "rank_di", false);

                 if ( i < 3 ) {
                     label_num.color = Color.yellow;
                     if ( rank_di ) {
                         rank_di.spriteName = "rank0"+num;
                     }
                 } else {
                     if ( rank_di ) {
                         rank_di.spriteName = null;
                     }
                 }
             }
             if (label_name != null) {
                 label_name.text = gzleaderRanks[i].Name;
             }

         }

        if (isInit)
        {
            gzgrid.GetComponent<UIGrid>().repositionNow = true;
        }
    }

    /// <summary>
    /// Switches the view to the tapped row's player. Rows without the ID component, or for the
    /// player already watched, are ignored.
    /// </summary>
    private void OnChangeGzPlayer(GameObject go)
    {
        AttachShopItem asi = (AttachShopItem)go.GetComponent<AttachShopItem>();
        
        if (asi == null)
        {
            return;
        }

        int id = asi.id;
        if (id == BattleManager.share.viewPlayer.id)
        {
            return;
        }

        // The server is told about the switch only when BattleManager accepts it; the marker below
        // moves to the tapped row either way.
        if (BattleManager.share.ChangeViewPlayer(id))
        {
            C2SSwitchWatcher proto = new C2SSwitchWatcher();
            proto.TargetID = id;

            var serialized = proto.Serialize();
            GameSocketIO.share.EmitBinary(serialized);
        }

        GameObject gosj = GenericHelper.FindChildByName(curItem, "Sprite", true);
        gosj.SetActive(false);

        curItem = go;

        gosj = GenericHelper.FindChildByName(curItem, "Sprite", true);
        gosj.SetActive(true);
    }

    /// <summary>
    /// Switches from the death panel to the first player in leader order who is not the one being
    /// watched. An ID of 0 is taken to mean no other player was found, and the panel then stays
    /// open.
    /// </summary>
    private void OnBtnRandChangeGzPlayer(GameObject go)
    {
        int id = 0;
        for (int i = 0; i < BattleManager.share.leaderInfo.Count; i++)
        {
            if (BattleManager.share.leaderInfo[i].ID != BattleManager.share.viewPlayer.id )
            {
                id = BattleManager.share.leaderInfo[i].ID;
                break;
            }
        }

        if ( id == 0 )
        {
            return;
        }

        HideSelfDead();

        // On a successful switch the camera returns to its main state and the server receives the
        // new target.
        if (BattleManager.share.ChangeViewPlayer(id))
        {
            BattleCamera.share.ToStateMain();
            C2SSwitchWatcher proto = new C2SSwitchWatcher();
            proto.TargetID = id;

            var serialized = proto.Serialize();
            GameSocketIO.share.EmitBinary(serialized);
        }
    }

    /// <summary>
    /// Shows the watched player's 1-based position in the leader list. Moving into first place from
    /// any other rank queues the type-3 banner. Because myrank starts at -1, being first on the
    /// very first update also triggers it.
    /// </summary>
    private void UpdateMyRank() {
        if (BattleManager.share.viewPlayer == null)
        {
            return;
        }

        UILabel label_num = GenericHelper.FindChildWidgetByName<UILabel>(myTemplate, "Rank",false);
        if (label_num != null)
        {
            int count = BattleManager.share.leaderInfo.Count;
            for (int i = 0; i < count; ++i)
            {
                if (BattleManager.share.viewPlayer.id == BattleManager.share.leaderInfo[i].ID)
                {
                    if( i == 0 && myrank != 0) {
                        AddBillBoard(3, string .Empty, 0);
                    }
                    myrank = i;
                    // IndexOf finds this same entry, so num equals i and the label shows i + 1.
                    int num = BattleManager.share.leaderInfo.IndexOf(BattleManager.share.leaderInfo[i]);
                    label_num.text = (num + 1).ToString();
                    break;
                }
            }

        }
    }

    /// <summary>
    /// Accumulates frame time so the rank lists refresh once per second, while the score refreshes
    /// every frame.
    /// </summary>
    float recordTime = 0;
    bool initNameList = false;
    int myrank = -1;
    /// <summary>
    /// Runs every frame from UpdateUI. The score label updates every frame; the rank lists,
    /// including the spectator list in spectator mode, rebuild at most once a second.
    /// </summary>
    public void UpdateRankBoard() {
        UpdateBattleScore();

        recordTime += Time.deltaTime;
        if( recordTime >= 1f) {
            recordTime = 0f;
            if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_EXP || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_ITEM || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_RANK ||
                BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_MATCH || BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_SPCTATOR)
            {
                UpdateAllPlayerRank();
            }
            else if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_TEAM)
            {
                UpdateAllPlayerRank(true);
            }

            if (BattleManager.m_nBattleType == BattleManager.BATTLE_TYPE.BT_SPCTATOR)
            {
                UpdateGzAllPlayerRank();
            }
        }
    }

   /// <summary>
   /// Resets the voice chat state for a reconnect: recording and playback flags are cleared, the
   /// queues are emptied, the mic and incoming panels are hidden and the music goes back to 0.6
   /// volume.
   /// </summary>
   public  void InitDataForReconnect()
   {
       countMyTime = false;
       isPlayingSpeech = false;
       otherSpeeches.Clear();
       speechPath.Clear();
       if (micro)
       {
           micro.SetActive(false);
       }
       if (receiveSpeech)
       {
           receiveSpeech.SetActive(false);
       }
       // 0.6 is the music volume used whenever no voice is being recorded or played; the speech
       // code sets it to 0 while a clip is active.
       AudioManager.AudioMgr.m_fMusicVolume = 0.6f;
   }
   /// <summary>
   /// One incoming voice clip: the sender's ID and the clip path that goes to the playback request.
   /// </summary>
   class OtherSpeech
   {
       public int ID;
       public string speechPath;
   }
   /// <summary>
   /// Incoming clips wait here in arrival order. The head is the clip being played, or being
   /// skipped if its sender is muted, and it is removed only when playback ends or the mute skip
   /// runs.
   /// </summary>
   List<OtherSpeech> otherSpeeches = new List<OtherSpeech>();
   List<string> speechPath = new List<string>();
   /// <summary>
   /// True during the five-second recording window; while it is set, incoming clips wait.
   /// </summary>
   bool countMyTime = false;
   float myFundTime = 0f;
   /// <summary>
   /// True while the head clip is on screen; it keeps PlaySpeech from starting a second clip.
   /// </summary>
   bool isPlayingSpeech = false;
   /// <summary>
   /// IDs of players muted by the local player for this battle; their clips are shown greyed and
   /// skipped after 3 seconds.
   /// </summary>
   List<int> banSpeechID = new List<int>();
   /// <summary>
   /// Counts down the recording window. When it ends, recording stops, the music volume comes back
   /// and the next waiting clip starts.
   /// </summary>
   private void UpdateSpeech()
   {
       if (countMyTime)
       {
           myFundTime -= Time.deltaTime;
           if (myFundTime <= 0)
           {
               countMyTime = false;
               micro.SetActive(false);
               StopRecordMySpeech();
               AudioManager.AudioMgr.m_fMusicVolume = 0.6f;
               if (otherSpeeches.Count > 0)
               {
                   PlaySpeech(otherSpeeches[0].speechPath, otherSpeeches[0].ID);
               }
           }
           // The label shows whole seconds rounded up.
           timeLabel.text = Mathf.CeilToInt(myFundTime).ToString();
       }
      
   }

    UISprite mySpeech;
    GameObject micro;
    GameObject receiveSpeech;
    UILabel timeLabel;
    UILabel nameLabel;
    UISprite backGround;
    UISprite playMark;
   /// <summary>
   /// Starts a five-second recording. It is refused while an incoming clip is playing or a
   /// recording is already running. Music is muted for the recording, and the use is reported as an
   /// analytics event.
   /// </summary>
   private void RecordMySpeech(GameObject go )
   {
       if (isPlayingSpeech)
       {
           return;
       }
       if (countMyTime)
       {
           return;
       }

       micro.SetActive(true);
       countMyTime = true;
       myFundTime = 5;
       timeLabel.text = 5.ToString();
       AudioManager.AudioMgr.m_fMusicVolume = 0;
       YVSpeech.StartRecordSpeech();

       Dictionary<string, object> paramMap = new Dictionary<string, object>();
       paramMap.Add("语音使用", 1);
       TalkingDataGA.OnEvent("语音使用", paramMap);
   }
   private void StopRecordMySpeech()
   {
        YVSpeech.StopRecordSpeech();
   }

   #region 收到聊天消息
   /// <summary>
   /// Receives a chat message from the server and queues its voice clip. Nothing happens when
   /// speech is disabled, and the player's own messages are ignored.
   /// </summary>
   public void OnGameChat(byte[] bytes)
   {
       if (!StateSettings.isGameSpeechOn)
       {
           return;
       }

       S2CMsgGameChat recv = new S2CMsgGameChat();
       recv.Deserialize(bytes);

       if (BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID== recv.PlayerID)
       {
           return;
       }
       PlaySpeech(recv.content, recv.PlayerID,true);
   }
   #endregion

   /// <summary>
   /// Queues a clip when addPlayer is true, then shows the head clip, but only if nothing is being
   /// recorded or played. Muted senders get a grey panel and a 3-second skip timer. Other clips
   /// mute the music and start playback, and the playback callback moves on to the next clip.
   /// </summary>
   private void PlaySpeech(string urlPath, int playerID,bool addPlayer  = false)
   {
       if (addPlayer)
       {
           OtherSpeech other = new OtherSpeech();
           other.ID = playerID;
           other.speechPath = urlPath;
           otherSpeeches.Add(other);
       }
       // With nothing queued there is nothing to show, for example when playback finishes and the
       // queue is empty.
       if (otherSpeeches.Count == 0)
       {
           return;
       }

       // A new arrival during a recording or a playback just waits in the queue; UpdateSpeech or
       // the finish callback picks it up later.
       if (!countMyTime && !isPlayingSpeech)
       {
         
           bool isBan = banSpeechID.Contains(otherSpeeches[0].ID);
           string playerName = BattleManager.share.FindPlayerNameByID(otherSpeeches[0].ID);
           nameLabel.text = playerName;
           mySpeech.SetGrey();
           receiveSpeech.SetActive(true);
           isPlayingSpeech = true;
           if (isBan)
           {
               backGround.SetGrey();
           }
           else
           {
               backGround.SetNormal();
           }
           if (isBan)
           {
               playMark.SetGrey();
           }
           else
           {
               playMark.SetNormal();
           }
           lightFlash.SetPlayerLight(!isBan);
           lightFlash.PlayLightFlash();
           banSpeechLabel.text = isBan ? StaticString.undo : StaticString.ban;
           // The coroutine is stopped before it starts, so only one skip timer runs at a time.
           if (isBan)
           {
               StopCoroutine("WaitForBanTimes");
               StartCoroutine("WaitForBanTimes");
           }
           else
           {
               AudioManager.AudioMgr.m_fMusicVolume = 0;
               // DateTime.Now.ToFileTime gives a new numeric name for each playback request.
               string timeName = System.DateTime.Now.ToFileTime().ToString();
               MonoSingleton<YunVaImSDK>.instance.RecordStartPlayRequest(string.Empty, urlPath, timeName, (ImRecordFinishPlayResp data2) =>
               {
                   AudioManager.AudioMgr.m_fMusicVolume = 0.6f;
                   isPlayingSpeech = false;
                   nameLabel.text = string.Empty;
                   // The callback pops the finished head, then either plays the next clip or hides
                   // the panel and lights the talk button again.
                   otherSpeeches.RemoveAt(0);
                   if (otherSpeeches.Count == 0)
                   {
                       receiveSpeech.SetActive(false);
                       mySpeech.SetNormal();
                   }
                   else
                   {
                       PlaySpeech(otherSpeeches[0].speechPath, otherSpeeches[0].ID);
                       mySpeech.SetGrey();
                   }

                   if (data2.result == 0)
                   {
                       Debug.LogError("播放成功");
                   }
                   else
                   {
                       Debug.LogError("播放失败");
                   }


               });
           }

       }
   }
   /// <summary>
   /// The mute button toggles mute for the sender of the head clip. Unmuting cancels the skip timer
   /// and plays the head clip right away. Muting greys the panel and stops the playback.
   /// </summary>
   private void RefuseOrReceiceSpeech(GameObject go )
   {
       if (otherSpeeches.Count == 0)
       {
           return;
       }
       int playerID = otherSpeeches[0].ID;
       UILabel label = banSpeechLabel;
       // isPlayingSpeech is cleared first because PlaySpeech starts nothing while it is set.
       if (banSpeechID.Contains(playerID))
       {
           banSpeechID.Remove(playerID);
           backGround.SetNormal();
           playMark.SetNormal();
           StopCoroutine("WaitForBanTimes");
           isPlayingSpeech = false;
           PlaySpeech(otherSpeeches[0].speechPath, otherSpeeches[0].ID);
           label.text = StaticString.ban;
       }
       else
       {
           banSpeechID.Add(playerID);
           backGround.SetGrey();
           playMark.SetGrey();
           lightFlash.SetPlayerLight(false);
           lightFlash.PlayLightFlash();
           label.text = StaticString.undo;
           YVSpeech.StopSpeech();
       }
   }

   /// <summary>
   /// After 3 seconds, drops the muted head clip and shows the next one, or closes the panel when
   /// the queue is empty. It is started and stopped by name so PlaySpeech and the mute toggle can
   /// cancel it.
   /// </summary>
   IEnumerator WaitForBanTimes()
   {
       yield return new WaitForSeconds(3f);
       if (otherSpeeches.Count > 0)
       {
           otherSpeeches.RemoveAt(0);
       }
       if (otherSpeeches.Count == 0)
       {
           receiveSpeech.SetActive(false);
           mySpeech.SetNormal();
           isPlayingSpeech = false;
       }
       else
       {
           PlaySpeech(otherSpeeches[0].speechPath, otherSpeeches[0].ID);
       }
   }

    /// <summary>
    /// Restarts every ParticleSystem among the children of obj. It descends only into children that
    /// have one, so systems under a child without a ParticleSystem are not reached.
    /// </summary>
    private static void  PlayParticle(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        for (int i = 0; i < obj.transform.childCount; ++i )
        {
            Transform childObj = obj.transform.GetChild(i);
            if (childObj != null && childObj.GetComponent<ParticleSystem>() != null)
            {
                ParticleSystem particle = childObj.GetComponent<ParticleSystem>();
                particle.Stop();
                particle.Play();
                PlayParticle(particle.gameObject);
            }
        }

    }

    /// <summary>
    /// The same recursive restart as PlayParticle, for Animation components.
    /// </summary>
    private static void  PlayAnimation(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        for (int i = 0; i < obj.transform.childCount; ++i)
        {
            Transform childObj = obj.transform.GetChild(i);
            if (childObj != null && childObj.GetComponent<Animation>() != null)
            {
                Animation animation = childObj.GetComponent<Animation>();
                animation.Stop();
                animation.Play();
                PlayAnimation(animation.gameObject);
            }
        }
    }
 
    #region 道具战览
    /// <summary>
    /// Reports the item panel full when no slot has a hidden image. Locked slots keep an active
    /// image, so they count as filled. With no panel the result is true.
    /// </summary>
    public bool IsBattleItemFull()
    {
        int nSlotCount = BattleManager.mEnterGameData.SlotCount;
        if ((m_objItemBattlePanel != null))
        {
            for (int i = 0; i < m_objItemBattlePanel.transform.childCount; i++)
            {
                GameObject objParent = m_objItemBattlePanel.transform.GetChild(i).gameObject;
                if (objParent != null)
                {
                    GameObject objImage = GenericHelper.FindChildByName(objParent, "Image", true);
                    if ((objImage != null) && (!objImage.activeSelf))
                    {
                        return false;
                    }

                }
            }
        }

        return true;
    }

    /// <summary>
    /// Turns every locking ring on or off. UpdateLockingUI then copies the first ring's state to
    /// the others on each frame.
    /// </summary>
    public void DisplayLockingUI(bool bDisplay)
    {
        for (int i = 0; i < m_objLocking.Count; i++)
        {
            if (m_objLocking[i] != null)
            {
                m_objLocking[i].SetActive(bDisplay);
            }
        }
    }

    /// <summary>
    /// Keeps one locking ring over each cell of the controlled player, cloning the template when
    /// there are more cells and destroying rings beyond the cell count. The update is skipped when
    /// the template, the player or either camera is missing.
    /// </summary>
    public void UpdateLockingUI()
    {
        if ((m_objLocking != null) && (m_objLocking.Count > 0) && (m_objLocking[0] != null) && 
            (BattleManager.share.controllerPlayer != null) && (Camera.main != null) && (UICamera.currentCamera != null))
        { 
            for (int i = 0; i < BattleManager.share.controllerPlayer.mCelllist.Count; i++)
            {
                // A clone is placed under the template's parent with zero local position and
                // rotation; it is moved onto its cell below.
                if (i >= m_objLocking.Count)
                {
                    GameObject objTemp = (GameObject)GameObject.Instantiate(m_objLocking[0]);
                    objTemp.transform.parent = m_objLocking[0].transform.parent;
                    objTemp.transform.localPosition = Vector3.zero;
                    objTemp.transform.localEulerAngles = Vector3.zero;
                    m_objLocking.Add(objTemp);
                }
                if (m_objLocking[i] != null)
                {

                    // Each ring copies the template's visibility, which DisplayLockingUI controls.
                    m_objLocking[i].SetActive(m_objLocking[0].activeSelf);

                    if (m_objLocking[i].activeSelf)
                    {
                        // The cell's world position is projected to screen space with depth set to
                        // 0, then back into world space through the UI camera, so the ring sits
                        // over the cell on screen.
                        Vector3 nScreenPos = Camera.main.WorldToScreenPoint(BattleManager.share.controllerPlayer.mCelllist[i].body.modelMain.position);
                        nScreenPos.z = 0;

                        m_objLocking[i].transform.position = UICamera.currentCamera.ScreenToWorldPoint(nScreenPos);
                    }

                }
            }

            List<GameObject> objDeleteList = new List<GameObject>();
            // 如果圈圈的数量比细胞的数量大，把多余的圈圈移除
            if (m_objLocking.Count > BattleManager.share.controllerPlayer.mCelllist.Count)
            {
                // Starting at 1 keeps the template. With 3 cells and 5 rings, rings 3 and 4 are
                // destroyed.
                for (int i = 1; i < m_objLocking.Count; i++)
                {
                    if (i >= BattleManager.share.controllerPlayer.mCelllist.Count)
                    {
                        objDeleteList.Add(m_objLocking[i]);
                    }
                }
            }

            for (int i = 0; i < objDeleteList.Count; i++)
            {
                m_objLocking.Remove(objDeleteList[i]);
                if (objDeleteList[i] != null)
                {
                    GameObject.Destroy(objDeleteList[i]);
                }
            }
        }
    }
    #endregion

    #region 发射按钮子弹数
    /// <summary>
    /// The bullet count label, the cooldown overlay on the fire button, and a flag that turns the
    /// cooldown off entirely.
    /// </summary>
    UILabel             m_uiButtleNum;
    UISprite            m_uiFilledSprite;
    bool                m_skipFireCD = false;
    
    /// <summary>
    /// Public counters reset here: zero bullets, and no start time. updateCDTime reads
    /// m_fStartCDTime as a Time.time stamp in which zero means none.
    /// </summary>
    public int          m_nBulletCount = 0;     //发射子弹次数
    public float        m_fStartCDTime = 0;     //重CD时间

    /// <summary>
    /// The count is hidden while firing is unavailable or the cooldown overlay shows; otherwise
    /// positive counts show with their icon and zero or less shows blank.
    /// </summary>
    public void  SetBulletNum( int nNum )
    {
        if ( m_uiButtleNum != null ) 
        {
            GameObject goSprite = GenericHelper.FindChildByName(m_uiButtleNum.gameObject, "Sprite",true);

            if (!fireactive || (m_uiFilledSprite != null && m_uiFilledSprite.gameObject.activeSelf))
            {
                m_uiButtleNum.text = string.Empty;
                if (goSprite != null)
                {
                    goSprite.SetActive(false);
                }
                return;
            }
            if ( nNum <= 0 )
            {
                m_uiButtleNum.text = string.Empty;
                if (goSprite != null)
                {
                    goSprite.SetActive(false);
                }
            }
            else
            {
                m_uiButtleNum.text =  nNum.ToString();
                if (goSprite != null)
                {
                    goSprite.SetActive(true);
                }
            }
        }
    }
   
    /// <summary>
    /// Turns the fire cooldown off: the overlay is hidden, so OnBtnFire stops blocking, and
    /// StartCountCDTime and updateCDTime do nothing until RestoreFireCD.
    /// </summary>
    public void SkipFireCD()
    {
        m_skipFireCD = true;
        if (m_uiFilledSprite != null)
        {
            m_uiFilledSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only re-enables the cooldown; it takes the next StartCountCDTime to show the overlay again.
    /// </summary>
    public void RestoreFireCD()
    {
        m_skipFireCD = false;
    }

    /// <summary>
    /// Shows a full cooldown overlay and resets the bullet counters. It does nothing while the
    /// cooldown is skipped.
    /// </summary>
    public void StartCountCDTime()
    {
        if (m_skipFireCD)
        {
            return;
        }
            
        if (m_uiFilledSprite != null)
        {
            m_uiFilledSprite.gameObject.SetActive(true);
            m_uiFilledSprite.fillAmount = 1;
        }
        m_nBulletCount = 0;
        m_fStartCDTime = 0;
    }

    /// <summary>
    /// Drains the overlay over fireFood_cd seconds, or 5 when that setting is zero or less, and
    /// hides it when it empties. It also resets the bullet counters once Foodnumber_resettime
    /// seconds, default 3, have passed since the stamp.
    /// </summary>
    private void updateCDTime()
    {
        if (m_skipFireCD)
        {
            return;
        }

        if (m_uiFilledSprite != null && m_uiFilledSprite.gameObject.activeSelf)
        {
            // With a 5-second cooldown the fill drops by 0.2 per second, so a full overlay clears
            // in about 5 seconds.
            float nTime = ConfigInfoManager.CfgInfoMgr.GetGameSettingConfig("fireFood_cd") > 0 ? ConfigInfoManager.CfgInfoMgr.GetGameSettingConfig("fireFood_cd") : 5;
            m_uiFilledSprite.fillAmount -= (1 / nTime) * Time.deltaTime;

            if (m_uiFilledSprite.fillAmount <= 0)
            {                
                m_uiFilledSprite.fillAmount = 1;
                m_uiFilledSprite.gameObject.SetActive(false);
            }
        }

        float fResetTime = ConfigInfoManager.CfgInfoMgr.GetGameSettingConfig("Foodnumber_resettime") > 0 ?
            ConfigInfoManager.CfgInfoMgr.GetGameSettingConfig("Foodnumber_resettime") : 3;

        // For example, with a stamp taken at 12.0 and a 3-second reset time, the counters reset on
        // the first frame after 15.0.
        if (m_fStartCDTime != 0 && (Time.time - m_fStartCDTime) > fResetTime)
        {
            m_nBulletCount = 0;
            m_fStartCDTime = 0;
        }
    }   
    #endregion

    #region 时间事件倒计时
    /// <summary>
    /// State for the event countdown: seconds left, the label it writes, the event name, and
    /// whether the end effect has already played.
    /// </summary>
    float _eventTime;
    UILabel _eventTimeLabel;
    string _eventName = string.Empty;
    bool isShowFxOfHideEventTime;

    /// <summary>
    /// Shows the event panel and starts the countdown that OnUpdate draws. TimeLeft is in
    /// milliseconds, so 30000 gives 30 seconds. The panel's effect appears 2 seconds later.
    /// </summary>
    public void ShowEventTime(string eventname, int TimeLeft)
    {
        GameObject goEvent = GenericHelper.FindChildByName(mUIRoot, "sj_show", true);
        goEvent.SetActive(true);
        _eventTimeLabel = GenericHelper.FindChildWidgetByName<UILabel>(goEvent, "Label",true);
        _eventTime = TimeLeft * 1f / 1000;
        _eventName = eventname;

        GameObject fx = GenericHelper.FindChildByName(goEvent, "fx", true);
        fx.SetActive(false);

        isShowFxOfHideEventTime = false;
        StartCoroutine(Delay2ShowEventFx(fx, 2f));
    }

    private IEnumerator Delay2ShowEventFx(GameObject go,float delay)
    {
        yield return new WaitForSeconds(delay);
        go.SetActive(true);
    }

    public void HideEventTime()
    {
        GameObject goEvent = GenericHelper.FindChildByName(mUIRoot, "sj_show", true);
        goEvent.SetActive(false);
    }

    /// <summary>
    /// The end effect is switched off and on so it plays from the start each time.
    /// </summary>
    public void ShowFxOfHideEventTime()
    {
        GameObject fx_end = GenericHelper.FindChildByName(mUIRoot, "fx_end", true);
        fx_end.SetActive(false);
        fx_end.SetActive(true);
    }

    /// <summary>
    /// The bullet count and the bullet effect swap places: hiding one shows the other, and
    /// ShowBulletNum does the reverse.
    /// </summary>
    public void HideBulletNum()
    {
        GameObject go = GenericHelper.FindChildByName(mUIRoot, "BulletNum", true);
        go.SetActive(false);

        ShowZidanFx();
    }

    public void ShowBulletNum()
    {
        GameObject go = GenericHelper.FindChildByName(mUIRoot, "BulletNum", true);
        go.SetActive(true);

        HideZidanFx();
    }

    public void ShowZidanFx()
    {
        GameObject go = GenericHelper.FindChildByName(mUIRoot, "fx_zidan", true);
        go.SetActive(true);
    }
    public void HideZidanFx()
    {
        GameObject go = GenericHelper.FindChildByName(mUIRoot, "fx_zidan", true);
        go.SetActive(false);
    }
    #endregion


    //事件淡入淡出特效
    public void ShowEventBlack()
    {    
        // These show or hide named HUD objects found under the UI root on each call.
        GameObject go = GenericHelper.FindChildByName(mUIRoot, "EventBlackSprite", true);
        go.SetActive(true);
    }

    public void HideEventBlack()
    {
        GameObject go = GenericHelper.FindChildByName(mUIRoot, "EventBlackSprite", true);
        go.SetActive(false);
    }

    //女巫驾临时时间特效
    
    public void ShowNvwushike()
    {
        GameObject go = GenericHelper.FindChildByName(mUIRoot, "nvwushike", true);
        go.SetActive(true);
    }
    public void HideNvwushike()
    {
        GameObject go = GenericHelper.FindChildByName(mUIRoot, "nvwushike", true);
        go.SetActive(false);
    }

    //事件开始时人物+对话
    public void ShowEventStart(int id)
    {
        // Plays the event intro: it restarts the intro panel, then fills in the speech text,
        // portrait texture and head sprite for the scene event whose type equals id. If no event
        // matches, the panel stays up with its previous content.
        GameObject goEventStart = GenericHelper.FindChildByName(mUIRoot, "chuchang", true);
        goEventStart.SetActive(false);
        goEventStart.SetActive(true);

        UITexture pic = GenericHelper.FindChildWidgetByName<UITexture>(goEventStart, "pic", true);

        GameObject goDH = GenericHelper.FindChildByName(goEventStart, "duihua", true);
        UILabel labelDH = GenericHelper.FindChildWidgetByName<UILabel>(goDH, "Label", true);

        List<SceneConfig> sceneConfigList = ConfigInfoManager.CfgInfoMgr.GetSceneConfigList();

        SceneEvent evt = null;
        // The break leaves only the inner loop, so a match found in a later scene config replaces
        // an earlier one.
        for(int i=0;i<sceneConfigList.Count;i++){
            for(int j=0;j<sceneConfigList[i].events.Count;j++){
                if(sceneConfigList[i].events[j].type == id){
                    evt = sceneConfigList[i].events[j];
                    break;
                }
            }
        }
        if (evt == null) {
            return;
        }
        
        labelDH.text = evt.speak;

        string str = string.Empty;

        // Only ids 1 to 4 have a portrait texture name; any other id leaves the name empty.
        switch (id)
        {
            case 1:
                str = "zidan" ;
                break;
            case 2:
                str = "shenshou";
                break;
            case 3:
                str = "shishen";
                break;
            case 4:
                str = "nvwu";
                break;

        }
        pic.mainTexture = ResManager.LoadTexture(str);
        UISprite _showhead = GenericHelper.FindChildWidgetByName<UISprite>(mUIRoot, "show_head",true);

        _showhead.spriteName = evt.picture;
    }

}
