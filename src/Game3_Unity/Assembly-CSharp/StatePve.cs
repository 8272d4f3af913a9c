/*
 * Runs the ranked PvE lobby screen. OnEnter builds the UI root, and Init then wires every button
 * under mUIRoot, shows star progress toward the next grade, picks the scene background from the
 * star count and turns chest data in BattleStatus.baoxiangJdInPve into a single chest button. The
 * map browser (InitMapShow with the left and right buttons) shares curShowSceneConfigIndex and the
 * EventReadme tooltip with OnBtnEvent and OnBtnTrap. OnUpdate ticks that tooltip every frame
 * through UpdateEventReadme. Claiming a chest runs getchestreward, then the Wwwchestreward
 * coroutine, then ShowRewardTips, and finally CheckBaoxiang again, all working from the index held
 * in showbaoxiangindex.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using LitJson;

public class StatePve : SceneState
{
    /// <summary>
    /// Static handle to the active screen. Awake and OnEnter set it and OnLeave clears it, so share
    /// is null after the state has been left.
    /// </summary>
    protected static StatePve mShare = null;
    public static StatePve share { get { return mShare; } }

    #region sceneconfig
    /// <summary>
    /// Scene configs loaded in Init. Both scene indices below index into this list, so it must be
    /// loaded before the map panel or the tooltips are used.
    /// </summary>
    private List<SceneConfig> SceneConfigList;
    #endregion

    // 当前显示的地图信息
    private int curSceneConfigindex;
    /// <summary>
    /// Scene currently shown in the map panel. It moves with the left and right buttons, and
    /// OnBtnEvent and OnBtnTrap use it to turn a clicked item's position back into config data.
    /// </summary>
    private int curShowSceneConfigIndex;

    #region eventreadme
    /// <summary>
    /// Seconds left before the event tooltip hides itself. Each click sets it to 3,
    /// UpdateEventReadme counts it down, and it does nothing while it is at or below zero.
    /// </summary>
    float eventreadmetime = 0;
    #endregion

    #region baoxiang
    /// <summary>
    /// Ids of chests already claimed. ParseBaoxiangJd rebuilds it from the server's ChestReward
    /// array plus baoxiangcurgetlist, and CheckBaoxiang uses it to skip claimed chests.
    /// </summary>
    public List<int> baoxianggetlist;
    /// <summary>
    /// Ids claimed through this instance. Nothing in this class clears it, so it is merged back
    /// into baoxianggetlist on later entries even when baoxiangJdInPve does not list those chests
    /// yet.
    /// </summary>
    public List<int> baoxiangcurgetlist = new List<int>();
    /// <summary>
    /// One chest built from a ChestRewardConfig entry. need is the required count and finish the
    /// progress read from ChestCount. gradegroup is compared with Group*10+GroupOrder of the
    /// player's grade. The c and d ranges are only shown in the chest popup.
    /// </summary>
    public class baoxiangitem
    {
        public int id;
        public int need;
        public int finish;
        public string icon;
        public string name;
        public int gradegroup;
        public int cmin;
        public int cmax;
        public int dmin;
        public int dmax;
    }
    /// <summary>
    /// Chests in config order. CheckBaoxiang takes the first match in this order, so the order
    /// decides which chest the button shows.
    /// </summary>
    public List<baoxiangitem> baoxiangitemlist;
    /// <summary>
    /// Index into baoxiangitemlist of the chest on the button, or -1 when none is shown. The popup,
    /// the claim request, the response handler and the reward tips all read it.
    /// </summary>
    private int showbaoxiangindex = -1;
    #endregion

    #region 升段
    /// <summary>
    /// Set by ParseBaoxiangJd when the server reports NewGrade &gt; 0. The end of Init uses it to
    /// enable the background animator and effect.
    /// </summary>
    private bool isNewGrade;
    #endregion
    #region showinfo
    /// <summary>
    /// Item clones created in the map panel's event grid. InitMapShow destroys and rebuilds them
    /// for each page so the pages do not stack up.
    /// </summary>
    private List<GameObject> mGideItems = new List<GameObject>();
    #endregion
    #region baoxiangtips
    /// <summary>
    /// Tooltip under the map panel, looked up again by each InitMapShow. EventReadmeObj is the
    /// clicked grid item that the tooltip follows.
    /// </summary>
    private GameObject EventReadme;
    private GameObject EventReadmeObj;
    private WWW mWwwchestreward;
    /// <summary>
    /// Path appended to the town server host and port in getchestreward.
    /// </summary>
    private string chestrewardUrl = "/game/town/chestreward";
    private Animation baoxiangAnim1;
    private Animation rewardAnim1;
    /// <summary>
    /// Seconds during which the reward popup ignores taps on its backdrop. ShowRewardTips sets it
    /// to 3.5 and OnUpdate counts it down.
    /// </summary>
    private float AnimDelayTime;
    #endregion

    /// <summary>
    /// Publishes the instance as soon as the component wakes, before OnEnter runs.
    /// </summary>
    protected virtual void Awake()
    {
        mShare = this;
    }

    /// <summary>
    /// Entry sequence: publish share, turn the common effect off, build the UI, then wire and fill
    /// it in Init, and finally drop any tutorial arrow left over from an earlier screen.
    /// </summary>
    public override void OnEnter()
    {
        mShare = this;

        if (StateCommon.share != null)
        {
            StateCommon.share.SetEffect(false);
        }

        // Must come before Init, because Init looks up every widget it touches under mUIRoot.
        CreateUI();

        Init();

        // The arrow is destroyed immediately and the static reference cleared, so later tutorial
        // code sees it as gone.
        if (TutorialManager.m_objLastStepArrow != null)
        {
            DestroyImmediate(TutorialManager.m_objLastStepArrow);
            TutorialManager.m_objLastStepArrow = null;
        }
    }

    public override void OnUpdate()
    {
        // Forwards the frame to current when it is set, then ticks this screen's own timers.
        if (current != null) { current.OnUpdate(); }

        // The countdown may end slightly below zero. OnBtnBlackSprite only checks for a value
        // above zero.
        if (AnimDelayTime > 0)
        {
            AnimDelayTime -= Time.deltaTime;
        }

        UpdateEventReadme();
    }

    public override void OnLeave()
    {
        // Cleared before the base leave logic, so share is null from that point on.
        mShare = null;

        base.OnLeave();
    }

    private void CreateUI()
    {
        // Builds the UI from the named root. Everything Init, the handlers and the popups find is
        // searched for under the resulting mUIRoot.
        CreateUIRoot("ui_scene_pve2");
    }
    /// <summary>
    /// Guards InitGradeItems so the grade intro list is cloned only once per entry.
    /// </summary>
    private bool GradeItemsInited;

    private void Init()
    {
        // Reset on each entry, so the grade list is built again under the UI created by this
        // entry.
        GradeItemsInited = false;

        #region close
        // Return button. It is handled by OnBtnClose, which leaves through StateMainCity.
        GameObject buttonClose = GenericHelper.FindChildByName(mUIRoot, "ButtonReturn");
        GenericHelper.NGUIOnClickSound(buttonClose, OnBtnClose,"sound_001");
        #endregion

        #region levelinfo
        GameObject btnLevelinfo = GenericHelper.FindChildByName(mUIRoot, "btn_levelinfo");
        UIEventListener levelinfoListener = UIEventListener.Get(btnLevelinfo);
        // Opens the level info panel. The button on the next lines closes it again.
        levelinfoListener.onClick += OnBtnLevelinfo;

        GameObject btnAllLevelinfo = GenericHelper.FindChildByName(mUIRoot, "ButtonAllInLevelDes", true);
        UIEventListener allLevelinfoListener = UIEventListener.Get(btnAllLevelinfo);
        allLevelinfoListener.onClick += OnBtnAllLevelinfo;
        #endregion

        #region 升段
        {
            // 显示当前段位进度
            GradeConfig cur = ConfigInfoManager.CfgInfoMgr.GetGradeConfigCorrect(BattleStatus.mSelfCharacterBaseInfo.m_nStar);
            // Target grade. Below order 3 it is the next order in the same group, and it falls
            // back to order 1 of the next group when that order does not exist. At order 3 or
            // higher it goes straight to the next group, so group 2 order 3 leads to group 3 order
            // 1. It stays null at the top grade.
            GradeConfig next = null;
            if (cur.GroupOrder < 3)
            {
                next = ConfigInfoManager.CfgInfoMgr.GetGradeConfigCorrect(cur.Group, cur.GroupOrder + 1);
                if (next == null)
                {
                    next = ConfigInfoManager.CfgInfoMgr.GetGradeConfigCorrect(cur.Group + 1, 1);
                }
            }
            else
            {
                next = ConfigInfoManager.CfgInfoMgr.GetGradeConfigCorrect(cur.Group + 1, 1);
            }
            UILabel labelName = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "Label_name_cur");
            UILabel labelStars = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "Label_stars_cur");
            UISprite trophy = GenericHelper.FindChildWidgetByName<UISprite>(mUIRoot, "jiangbei_cur");
            UISprite slider = GenericHelper.FindChildWidgetByName<UISprite>(mUIRoot, "Sprite_slider");
            UISprite progress = GenericHelper.FindChildWidgetByName<UISprite>(mUIRoot, "Sprite_cur");

            labelName.text = cur.GradeName;
            if (next != null)
            {
                // Shows progress against the next grade's threshold, for example 45/60.
                labelStars.text = BattleStatus.mSelfCharacterBaseInfo.m_nStar.ToString() + "/" + next.NeedStarNum.ToString();
                int sliderWidth = slider.width;
                // The 1f makes the ratio floating point, so integer division does not round it to
                // 0. For example, a slider 300 wide with 45 of 60 stars gives 300*0.75 = 225.
                progress.width = (int)(sliderWidth * (BattleStatus.mSelfCharacterBaseInfo.m_nStar * 1f / next.NeedStarNum));
            }
            else
            {
                // At the top grade there is no target, so the raw star count shows and the bar is
                // full.
                labelStars.text = BattleStatus.mSelfCharacterBaseInfo.m_nStar.ToString();
                progress.width = slider.width;
            }
            trophy.spriteName = cur.TrophyIcon;

            UILabel title = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "Label_title");
            // Title combines the current group name with the shared arena text.
            title.text = cur.GroupName + StaticString.jingjichang;
        }
        #endregion

        #region battlepet
        // Puts the pet's skin icon on the pet button. Tapping that button leaves for the role info
        // screen.
        UpdateBattlePet();
        UISprite chongwu = GenericHelper.FindChildWidgetByName<UISprite>(mUIRoot, "chongwu");
        GenericHelper.NGUIOnClickSound(chongwu.gameObject, OnBtnChangePet, "sound_001");

        GameObject btn_mathfight = GenericHelper.FindChildByName(mUIRoot, "btn_mathfight");
        GenericHelper.NGUIOnClickSound(btn_mathfight, OnBtnMatchFight, "sound_001");
        #endregion

        #region btn 升段 奖励
        GameObject btn_jiangli = GenericHelper.FindChildByName(mUIRoot, "btn_jiangli");
        GenericHelper.NGUIOnClickSound(btn_jiangli, OnBtnJiangli, "sound_001");
        // Red dot check on the reward button. Reward ids at or above StaticInt.PetID are skipped.
        // The first remaining id that has no PlayerPrefs key turns on RedPot, and the loop stops
        // there. If every key exists, the dot is left as the prefab has it.
        foreach (int rid in BattleStatus.GradeRewardID)
        {
            if (rid >= StaticInt.PetID) continue;
            // The key is built per character and reward, so character 1001 with reward 5 gives
            // PVE_RewardID_1001_5.
            string KeyName = string.Format("PVE_RewardID_{0}_{1}", BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID, rid);
            if (!PlayerPrefs.HasKey(KeyName))
            {
                // 有可领取宠物，显示小红点提示。
                GameObject goRedot = GenericHelper.FindChildByName(btn_jiangli, "RedPot");
                if (goRedot)
                {
                    goRedot.SetActive(true);
                }
                break;
            }
        }

        GameObject btn_duanwei = GenericHelper.FindChildByName(mUIRoot, "btn_duanwei");
        GenericHelper.NGUIOnClickSound(btn_duanwei, OnBtnDuanwei, "sound_001");

        GameObject btn_gradeintroclose = GenericHelper.FindChildByName(mUIRoot, "btn_gradeintroclose", true);
        GenericHelper.NGUIOnClickSound(btn_gradeintroclose, OnBtnDuanweiClose, "sound_001");
        #endregion
        #region help
        GameObject btn_youxijieshuo = GenericHelper.FindChildByName(mUIRoot, "btn_youxijieshuo");
        GenericHelper.NGUIOnClickSound(btn_youxijieshuo, OnBtnHelp, "sound_001");

        GameObject btn_helpclose = GenericHelper.FindChildByName(mUIRoot, "btn_helpclose", true);
        GenericHelper.NGUIOnClickSound(btn_helpclose, OnBtnHelpClose, "sound_001");
        
        #endregion
        #region rank
        GameObject rank = GenericHelper.FindChildByName(mUIRoot, "btn_rank");
        GenericHelper.NGUIOnClickSound(rank, OnBtnRank, "sound_001");
        #endregion

        #region eventinfo

        UITexture bg_texture = GenericHelper.FindChildWidgetByName<UITexture>(mUIRoot, "bg_texture");

        // Picks the first scene whose minstar..maxstar range holds the star count. With ranges
        // 0-99 and 100-299, 150 stars selects index 1. If no range matches, curSceneConfigindex
        // keeps its previous value, which is 0 on a fresh instance.
        SceneConfigList = ConfigInfoManager.CfgInfoMgr.GetSceneConfigList();
        // 当前场景信息
        for (int i = 0; i < SceneConfigList.Count; i++)
        {
            if (SceneConfigList[i].minstar <= BattleStatus.mSelfCharacterBaseInfo.m_nStar
                && BattleStatus.mSelfCharacterBaseInfo.m_nStar <= SceneConfigList[i].maxstar)
            {
                curSceneConfigindex = i;
                break;
            }
        }
        // The background shows the current scene, and tapping it opens the map browser at that
        // scene.
        bg_texture.mainTexture = ResManager.LoadTexture(SceneConfigList[curSceneConfigindex].scenepicture);
        GenericHelper.NGUIOnClickSound(bg_texture.gameObject, OnMapShow, "sound_001");
        #endregion

        #region baoxiang
        // Must run before the statein block, because it sets isNewGrade.
        ParseBaoxiangJd();
        #endregion
        #region statein
        // The animator and fx start disabled and are enabled only when the server reported a new
        // grade.
        Animator statein = bg_texture.gameObject.GetComponentInChildren<Animator>();
        GameObject fx = GenericHelper.FindChildByName(bg_texture.gameObject, "fx");
        statein.enabled = false;
        fx.SetActive(false);
        if (isNewGrade)
        {
            statein.enabled = true;
            fx.SetActive(true);
        }
        #endregion
    }

    #region  mapshow
    /// <summary>
    /// Opens the map panel and rewires its left, right and backdrop buttons each time it is opened,
    /// then shows the player's own scene.
    /// </summary>
    private void OnMapShow(GameObject go)
    {
        GameObject root = GenericHelper.FindChildByName(mUIRoot, "Map_show", true);
        root.SetActive(true);

        GameObject left = GenericHelper.FindChildByName(root, "left");
        GenericHelper.NGUIOnClickSound(left, OnBtnLeft, "sound_001");
        GameObject right = GenericHelper.FindChildByName(root, "right");
        GenericHelper.NGUIOnClickSound(right, OnBtnRight, "sound_001");

        GameObject black = GenericHelper.FindChildByName(root, "BlackSprite");
        GenericHelper.NGUIOnClickSound(black, OnBlackSprite, "sound_001");

        InitMapShow(root, curSceneConfigindex);
    }

    /// <summary>
    /// Fills the map panel for one scene. The index is stored first so that the paging buttons and
    /// the tooltip handlers resolve against the page on screen.
    /// </summary>
    private void InitMapShow(GameObject mapshow,int index)
    {
        curShowSceneConfigIndex = index;
        UITexture bg01 = GenericHelper.FindChildWidgetByName<UITexture>(mapshow, "bg_01");
        bg01.mainTexture = ResManager.LoadTexture(SceneConfigList[index].scenepicture);

        UILabel bgname = GenericHelper.FindChildWidgetByName<UILabel>(mapshow, "bg_name");
        bgname.text = SceneConfigList[index].scenename;

        UILabel bgreadme = GenericHelper.FindChildWidgetByName<UILabel>(mapshow, "bg_readme");
        bgreadme.text = SceneConfigList[index].scenedetails;

        // 晋级
        GameObject jiangbei = GenericHelper.FindChildByName(mapshow, "jiangbei", true);
        UILabel label_num = GenericHelper.FindChildWidgetByName<UILabel>(jiangbei, "Label_num", true);
        // The promotion trophy and its star requirement are hidden for a scene that needs 0 stars,
        // and also on the last scene.
        if (SceneConfigList[index].minstar == 0)
        {
            jiangbei.SetActive(false);
        }
        else
        {
            jiangbei.SetActive(true);
            label_num.text = SceneConfigList[index].minstar.ToString();
        }
        if (index == SceneConfigList.Count - 1)
        {
            jiangbei.SetActive(false);
        }
      
        // 物品
        GameObject bg_daoju = GenericHelper.FindChildByName(mapshow, "bg_daoju", true);
        GameObject sj = GenericHelper.FindChildByName(mapshow, "sj", true);
        // The items section and the events section are both hidden on the last scene and shown on
        // every other scene.
        if (index == SceneConfigList.Count - 1)
        {
            bg_daoju.SetActive(false);
            sj.SetActive(false);
        }
        else
        {
            bg_daoju.SetActive(true);
            sj.SetActive(true);
        }
        UISprite daoju01 = GenericHelper.FindChildWidgetByName<UISprite>(mapshow, "daoju01", true);
        UISprite daoju02 = GenericHelper.FindChildWidgetByName<UISprite>(mapshow, "daoju02", true);
        UISprite daoju03 = GenericHelper.FindChildWidgetByName<UISprite>(mapshow, "daoju03", true);

        // All three item slots are hidden first, then shown for each entry in foodpictures. Two
        // pictures show daoju01 and daoju02 only, and entries beyond the third are not displayed.
        daoju01.gameObject.SetActive(false);
        daoju02.gameObject.SetActive(false);
        daoju03.gameObject.SetActive(false);

        if (SceneConfigList[index].foodpictures.Count > 0)
        {
            daoju01.gameObject.SetActive(true);
            daoju01.spriteName = SceneConfigList[index].foodpictures[0];
        }
        if (SceneConfigList[index].foodpictures.Count > 1)
        {
            daoju02.gameObject.SetActive(true);
            daoju02.spriteName = SceneConfigList[index].foodpictures[1];
        }
        if (SceneConfigList[index].foodpictures.Count > 2)
        {
            daoju03.gameObject.SetActive(true);
            daoju03.spriteName = SceneConfigList[index].foodpictures[2];
        }

        // 事件
        GameObject sj01 = GenericHelper.FindChildByName(mapshow, "sj01");
        // Any open tooltip is hidden when the page changes, because its anchor item is about to be
        // destroyed.
        EventReadme = GenericHelper.FindChildByName(sj01, "readme", true);
        EventReadme.SetActive(false);
        GameObject itemgo = GenericHelper.FindChildByName(sj01, "sj_Item_1");
        GameObject grid = GenericHelper.FindChildByName(sj01, "UIGrid");
        // Removes the previous page's clones before cloning new ones from the hidden template.
        for (int i = 0; i < mGideItems.Count; i++)
        {
            Destroy(mGideItems[i]);
        }
        mGideItems.Clear();
        // One clone per happenevents entry. Each entry is an event type, resolved by scanning the
        // events of every scene. The break only leaves the inner loop, so a match in a later scene
        // replaces an earlier one.
        for (int i = 0; i < SceneConfigList[index].happenevents.Count; i++)
        {
            GameObject item = NGUITools.AddChild(grid, itemgo);
            item.SetActive(true);
            mGideItems.Add(item);
            UISprite icon = GenericHelper.FindChildWidgetByName<UISprite>(item, "tupian", false);
            
            SceneEvent curevent = null;
            for (int n = 0; n < SceneConfigList.Count; n++)
            {
                for (int s = 0; s < SceneConfigList[n].events.Count; s++)
                {
                    if (SceneConfigList[n].events[s].type == SceneConfigList[index].happenevents[i])
                    {
                        curevent = SceneConfigList[n].events[s];
                        break;
                    }
                }
            }
            icon.spriteName = curevent.picture;
            UITexture icdi = GenericHelper.FindChildWidgetByName<UITexture>(icon.gameObject, "Texture", false);
            icdi.mainTexture = ResManager.LoadTexture("puke_di");

            AttachShopItem asi = item.AddComponent<AttachShopItem>();
            // id holds the position in happenevents, not an event id. OnBtnEvent indexes
            // happenevents of curShowSceneConfigIndex with it.
            asi.id = i;
            GenericHelper.NGUIOnClickSound(item, OnBtnEvent, "sound_001");
        }
        // Traps are appended to the same grid after the events, using a different background
        // texture. Their id is the position in traps, which OnBtnTrap reads.
        for (int i = 0; i < SceneConfigList[index].traps.Count; i++)
        {
            GameObject item = NGUITools.AddChild(grid, itemgo);
            item.SetActive(true);
            mGideItems.Add(item);
            UISprite icon = GenericHelper.FindChildWidgetByName<UISprite>(item, "tupian", false);
            icon.spriteName = SceneConfigList[index].traps[i].picture;
            UITexture icdi = GenericHelper.FindChildWidgetByName<UITexture>(icon.gameObject, "Texture", false);
            icdi.mainTexture = ResManager.LoadTexture("puke_di2");

            AttachShopItem asi = item.AddComponent<AttachShopItem>();
            asi.id = i;
            GenericHelper.NGUIOnClickSound(item, OnBtnTrap, "sound_001");
        }
        // Asks the grid to lay out the new clones and scrolls the view back to its start.
        UIGrid com = grid.GetComponent<UIGrid>();
        com.repositionNow = true;
        GameObject Scrollview1 = GenericHelper.FindChildByName( sj01 , "Scroll View" );
        UIScrollView scroll1 = Scrollview1.GetComponent<UIScrollView>();
        scroll1.ResetPosition();
    }

    /// <summary>
    /// Shows the clicked event's detail text. It resolves the event type with the same every-scene
    /// scan that InitMapShow uses, starts the 3-second timer and positions the tooltip at once
    /// instead of waiting for the next frame.
    /// </summary>
    private void OnBtnEvent(GameObject go)
    {
        AttachShopItem asi = go.GetComponent<AttachShopItem>();
        if (asi == null)
        {
            return;
        }
        EventReadmeObj = go;
        EventReadme.SetActive(true);
        UILabel readme = GenericHelper.FindChildWidgetByName<UILabel>(EventReadme, "Label");

        SceneEvent curevent = null;
        for (int n = 0; n < SceneConfigList.Count; n++)
        {
            for (int s = 0; s < SceneConfigList[n].events.Count; s++)
            {
                if (SceneConfigList[n].events[s].type == SceneConfigList[curShowSceneConfigIndex].happenevents[asi.id])
                {
                    curevent = SceneConfigList[n].events[s];
                    break;
                }
            }
        }
        readme.text = curevent.detail;
        eventreadmetime = 3.0f;
        UpdateEventReadme();
    }
    /// <summary>
    /// Trap detail is indexed directly by the clicked item's stored position within the shown
    /// scene's traps.
    /// </summary>
    private void OnBtnTrap(GameObject go)
    {
        AttachShopItem asi = go.GetComponent<AttachShopItem>();
        if (asi == null)
        {
            return;
        }
        EventReadmeObj = go;
        EventReadme.SetActive(true);
        UILabel readme = GenericHelper.FindChildWidgetByName<UILabel>(EventReadme, "Label");
        readme.text = SceneConfigList[curShowSceneConfigIndex].traps[asi.id].detail;
        eventreadmetime = 3.0f;
        UpdateEventReadme();
    }

    /// <summary>
    /// Counts the tooltip timer down and hides the tooltip when it reaches zero. While the tooltip
    /// is visible, it is placed 0.2 right and 0.3 up from the clicked item in world units on every
    /// frame.
    /// </summary>
    private void UpdateEventReadme()
    {
        if (eventreadmetime > 0)
        {
            eventreadmetime -= Time.deltaTime;
            if (eventreadmetime <= 0)  //event readme time up ....................
            {
                EventReadme.SetActive(false);
            }
        }
        // The Unity object test also skips the tooltip before the map panel has ever been opened,
        // while it is still unassigned.
        if (EventReadme && EventReadme.activeSelf)
        {
            Vector3 pos = EventReadmeObj.transform.position;
            EventReadme.transform.position = new Vector3(pos.x + 0.2f, pos.y + 0.3f, pos.z);
        }
    }
    /// <summary>
    /// A backdrop tap first closes an open tooltip only. The next tap closes the whole map panel.
    /// </summary>
    private void OnBlackSprite(GameObject go)
    {
        if (EventReadme.activeSelf)
        {
            EventReadme.SetActive(false);
            return;
        }
        GameObject root = GenericHelper.FindChildByName(mUIRoot, "Map_show");
        root.SetActive(false);
    }
    private void OnBtnLeft(GameObject go)
    {
        // Paging stops at the first scene. OnBtnRight stops at the last scene.
        if (curShowSceneConfigIndex == 0)
        {
            return;
        }
        GameObject root = GenericHelper.FindChildByName(mUIRoot, "Map_show");
        InitMapShow(root, curShowSceneConfigIndex - 1);
    }
    private void OnBtnRight(GameObject go)
    {
        if (curShowSceneConfigIndex >= SceneConfigList.Count - 1)
        {
            return;
        }
        GameObject root = GenericHelper.FindChildByName(mUIRoot, "Map_show");
        InitMapShow(root, curShowSceneConfigIndex+1);
    }
    #endregion

    #region rank
    /// <summary>
    /// Marks the rank screen as entered from PvE, then switches to it through StateMainCity.
    /// </summary>
    private void OnBtnRank(GameObject go)
    {
        StateRank.isFromPve = true;
        StateMainCity.share.ToRank();
    }
    #endregion
    #region baoxiang
    // get reward in statepve
    private void ParseBaoxiangJd()
    {
        // Without chest data it returns before building any lists or calling CheckBaoxiang, so the
        // chest button is left as the prefab has it.
        if (BattleStatus.baoxiangJdInPve == null)
        {
            return;
        }
        baoxianggetlist = new List<int>();
        baoxiangitemlist = new List<baoxiangitem>();
         
        JsonData jd = BattleStatus.baoxiangJdInPve;

        int NewGrade = 0;

        // Both NewGrade and the other keys are optional. A missing key leaves the matching default
        // in place.
        if (jd.ContainsKey("NewGrade"))
        {
            NewGrade = (int)jd["NewGrade"];
        }
        if (NewGrade > 0)
        {
            isNewGrade = true;
        }


        // ChestReward is the server's array of chest ids that are already claimed.
        if (jd.ContainsKey("ChestReward"))
        {
            JsonData tmp = jd["ChestReward"];
            for (int i = 0; i < tmp.Count; i++)
            {
                int cheatid = (int)tmp[i];
                baoxianggetlist.Add(cheatid);
            }
        }

        // Adds locally claimed ids that the server list lacks, without duplicates. Server [3]
        // merged with local [3,5] gives [3,5].
        for (int i = 0; i < baoxiangcurgetlist.Count; i++)
        {
            bool got = false;
            for (int j = 0; j < baoxianggetlist.Count; j++)
            {
                if (baoxianggetlist[j] == baoxiangcurgetlist[i])
                {
                    got = true;
                    break;
                }
            }
            if (!got)
            {
                baoxianggetlist.Add(baoxiangcurgetlist[i]);
            }
        }


        // One item per chest config, each starting with finish 0 until ChestCount fills it in.
        List<ChestRewardConfig> list = ConfigInfoManager.CfgInfoMgr.m_ChestRewardConfigInfo;
        for (int i = 0; i < list.Count; i++)
        {
            baoxiangitem sbi = new baoxiangitem();
            sbi.id = list[i].id;
            sbi.need = list[i].geren_time;
            sbi.icon = list[i].Chest_quality_icon;
            sbi.finish = 0;
            sbi.name = list[i].Chest_name;
            sbi.gradegroup = list[i].gradegroup;
            sbi.cmin = list[i].Crystal_min;
            sbi.cmax = list[i].Crystal_max;
            sbi.dmin = list[i].Dimensity_min;
            sbi.dmax = list[i].Dimensity_max;
            baoxiangitemlist.Add(sbi);
        }
        // ChestCount maps chest id strings to progress counts, so {"4":7} sets finish 7 on chest
        // id 4. Ids with no matching config are ignored.
        if (jd.ContainsKey("ChestCount"))
        {
            JsonData tmp = jd["ChestCount"];
            foreach (string sid in tmp.Keys)
            {
                JsonData counttmp = tmp[sid];
                int intsid = int.Parse(sid);
                int intcount = (int)counttmp;
                for (int i = 0; i < baoxiangitemlist.Count; i++)
                {
                    if (baoxiangitemlist[i].id == intsid)
                    {
                        baoxiangitemlist[i].finish = intcount;
                        break;
                    }
                }
            }
        }


        // Picks and shows the chest now that both lists are complete.
        CheckBaoxiang();
    }

    // 显示宝箱
    private void CheckBaoxiang()
    {
        // Starts from no chest and then searches in two passes over baoxiangitemlist.
        showbaoxiangindex = -1;
        GradeConfig grade = ConfigInfoManager.CfgInfoMgr.GetGradeConfigCorrect(BattleStatus.mSelfCharacterBaseInfo.m_nStar);
        // Grade code compared with gradegroup. Group 2 order 3 gives 23.
        int curgid = grade.Group * 10 + grade.GroupOrder;
        // First pass: the first chest of the current grade that is complete and not yet claimed.
        for (int i = 0; i < baoxiangitemlist.Count; i++)
        {
            if (curgid != baoxiangitemlist[i].gradegroup)
            {
                continue;
            }
            if (baoxiangitemlist[i].finish >= baoxiangitemlist[i].need)
            {
                bool got = false;
                for (int j = 0; j < baoxianggetlist.Count; j++)
                {
                    if (baoxianggetlist[j] == baoxiangitemlist[i].id)
                    {
                        got = true;
                        break;
                    }
                }
                if (!got)
                {
                    showbaoxiangindex = i;
                    break;
                }
            }
        }
        // Second pass, used only when the first found nothing. Walking in list order, a
        // lower-grade chest qualifies if it has any progress and is unclaimed. A chest of the
        // current or a higher grade qualifies if it is still unfinished. The first qualifying
        // chest wins.
        if (showbaoxiangindex == -1)
        {
            for (int i = 0; i < baoxiangitemlist.Count; i++)
            {
                if (baoxiangitemlist[i].gradegroup < curgid)
                {
                    if (baoxiangitemlist[i].finish > 0)
                    {
                        bool got = false;
                        for (int j = 0; j < baoxianggetlist.Count; j++)
                        {
                            if (baoxianggetlist[j] == baoxiangitemlist[i].id)
                            {
                                got = true;
                                break;
                            }
                        }
                        if (!got)
                        {
                            showbaoxiangindex = i;
                            break;
                        }
                    }
                }
                else
                {
                    if (baoxiangitemlist[i].finish < baoxiangitemlist[i].need)
                    {
                        showbaoxiangindex = i;
                        break;
                    }
                }
            }
        }

        UISprite btnbaoxiang = GenericHelper.FindChildWidgetByName<UISprite>(mUIRoot, "btn_baoxiang");
        UILabel labelbaoxiang = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "Label_chest");
        // With no chest chosen, both the button and its count label are hidden.
        if (showbaoxiangindex == -1)
        {
            btnbaoxiang.gameObject.SetActive(false);
            labelbaoxiang.gameObject.SetActive(false);
        }
        else
        {
            btnbaoxiang.spriteName = baoxiangitemlist[showbaoxiangindex].icon;
            // The format receives need, finish and need, in that order.
            labelbaoxiang.text = string.Format(StaticString.schestbattles, baoxiangitemlist[showbaoxiangindex].need.ToString(), baoxiangitemlist[showbaoxiangindex].finish.ToString(), baoxiangitemlist[showbaoxiangindex].need.ToString());
            // Unfinished chest: the idle animation and particles are stopped first. A lower-grade
            // chest then loops them again and claims on tap. A higher-grade chest only shows a
            // tip, and a chest of the current grade opens the details popup.
            if (baoxiangitemlist[showbaoxiangindex].finish < baoxiangitemlist[showbaoxiangindex].need)
            {
                Animation ani = btnbaoxiang.gameObject.GetComponentInChildren<Animation>();
                if (ani != null)
                {
                    ani.Stop();
                }
                ParticleSystem particle = GenericHelper.FindChildByName(btnbaoxiang.gameObject, "point").GetComponent<ParticleSystem>();
                if (particle != null)
                {
                    particle.Stop();
                    particle.gameObject.SetActive(false);
                }

                if (baoxiangitemlist[showbaoxiangindex].gradegroup < curgid)
                {
                    ani = btnbaoxiang.gameObject.GetComponentInChildren<Animation>();
                    if (ani != null)
                    {
                        ani.wrapMode = WrapMode.Loop;
                        ani.Play();
                        if (particle != null)
                        {
                            particle.Stop();
                            particle.Play();
                            particle.gameObject.SetActive(true);
                        }
                    }
                    GenericHelper.NGUIOnClickSound(btnbaoxiang.gameObject, OnBtnBaoxiangGetReward, "sound_001");
                }
                else if (baoxiangitemlist[showbaoxiangindex].gradegroup > curgid)
                {
                    GenericHelper.NGUIOnClickSound(btnbaoxiang.gameObject, OnBtnBaoxiangLowTips, "sound_001");
                }
                else
                {
                    GenericHelper.NGUIOnClickSound(btnbaoxiang.gameObject, OnBtnBaoxiang, "sound_001");
                }
            }
            else
            {
                // Finished chest: loops the animation and particles, and a tap claims it straight
                // away.
                Animation ani = btnbaoxiang.gameObject.GetComponentInChildren<Animation>();
                if (ani != null)
                {
                    ani.wrapMode = WrapMode.Loop;
                    ani.Play();
                    ParticleSystem particle = GenericHelper.FindChildByName(btnbaoxiang.gameObject, "point").GetComponent<ParticleSystem>();
                    if (particle != null)
                    {
                        particle.Stop();
                        particle.Play();
                        particle.gameObject.SetActive(true);
                    }
                }
                GenericHelper.NGUIOnClickSound(btnbaoxiang.gameObject, OnBtnBaoxiangGetReward, "sound_001");
            }
        }
    }
    /// <summary>
    /// Sends the claim for the chest at showbaoxiangindex without opening the popup.
    /// </summary>
    private void OnBtnBaoxiangGetReward(GameObject go)
    {
        // 直接上网取宝箱奖励。。
        getchestreward();
    }
    private void OnBtnBaoxiangLowTips(GameObject go)
    {
        TipsBox.Create(StaticString.BaoxiangLowTips, 1.0f);
    }
    /// <summary>
    /// Details popup for the shown chest. It displays the current grade's group name and the
    /// chest's crystal and other min–max ranges. Confirm is greyed, with its collider disabled,
    /// until finish reaches need, and it is enabled and wired to claim once the chest is complete.
    /// </summary>
    private void OnBtnBaoxiang(GameObject go)
    {
        if (showbaoxiangindex < 0)
        {
            return;
        }
        GameObject root = GenericHelper.FindChildByName(mUIRoot, "Chest_tankuang", true);
        root.SetActive(true);
        UISprite icon = GenericHelper.FindChildWidgetByName<UISprite>(root, "Chest_quality_icon");
        UILabel grade = GenericHelper.FindChildWidgetByName<UILabel>(root, "Grade_name");
        UILabel name = GenericHelper.FindChildWidgetByName<UILabel>(root, "Chest_name");
        UILabel dmin = GenericHelper.FindChildWidgetByName<UILabel>(root, "Dimensity_min");
        UILabel dmax = GenericHelper.FindChildWidgetByName<UILabel>(root, "Dimensity_max");
        UILabel cmin = GenericHelper.FindChildWidgetByName<UILabel>(root, "Crystal_min");
        UILabel cmax = GenericHelper.FindChildWidgetByName<UILabel>(root, "Crystal_max");

        GradeConfig gc = ConfigInfoManager.CfgInfoMgr.GetGradeConfigCorrect(BattleStatus.mSelfCharacterBaseInfo.m_nStar);
        icon.spriteName = baoxiangitemlist[showbaoxiangindex].icon;
        grade.text = gc.GroupName + StaticString.jingjichang;
        name.text = baoxiangitemlist[showbaoxiangindex].name;
        dmin.text = baoxiangitemlist[showbaoxiangindex].dmin.ToString();
        dmax.text = baoxiangitemlist[showbaoxiangindex].dmax.ToString();
        cmin.text = baoxiangitemlist[showbaoxiangindex].cmin.ToString();
        cmax.text = baoxiangitemlist[showbaoxiangindex].cmax.ToString();

        UISprite button = GenericHelper.FindChildWidgetByName<UISprite>(root, "btn_Confirm");
        if (baoxiangitemlist[showbaoxiangindex].finish < baoxiangitemlist[showbaoxiangindex].need)
        {
            button.SetGrey();
            UILabel label = GenericHelper.FindChildWidgetByName<UILabel>(button.gameObject, "Label");
            label.color = Color.grey;

            BoxCollider bc = button.gameObject.GetComponent<BoxCollider>();
            bc.enabled = false;
        }
        else
        {
            button.SetNormal();

            BoxCollider bc = button.gameObject.GetComponent<BoxCollider>();
            bc.enabled = true;
            GenericHelper.NGUIOnClickSound(button.gameObject, OnBtnBaoxiangConfirm, "sound_001");
        }

        GameObject blackSprite = GenericHelper.FindChildByName(root, "BlackSprite");
        GenericHelper.NGUIOnClickSound(blackSprite, OnBtnBaoxiangClose, "sound_001");
    }
    /// <summary>
    /// Backdrop tap closes the chest popup without claiming.
    /// </summary>
    private void OnBtnBaoxiangClose(GameObject go)
    {
        GameObject root = GenericHelper.FindChildByName(mUIRoot, "Chest_tankuang");
        root.SetActive(false);
    }
    /// <summary>
    /// Closes the popup, then sends the claim.
    /// </summary>
    private void OnBtnBaoxiangConfirm(GameObject go)
    {
        GameObject root = GenericHelper.FindChildByName(mUIRoot, "Chest_tankuang");
        root.SetActive(false);
        // 直接上网取宝箱奖励。。
        getchestreward();
    }
    /// <summary>
    /// Sends nothing when the session string is empty. Otherwise it posts the form body
    /// id=&lt;chest id&gt; (for example id=12) with the session as a Cookie header and a seq header
    /// taken from NetSeqID, which is incremented on every call. The address is built from the town
    /// server host, port and chestrewardUrl.
    /// </summary>
    private void getchestreward()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession); //这里是用的之前 登录游戏得到的Session
            headers.Add("seq", (GameEntry.NetSeqID++).ToString());

            string formstr = "id=" + baoxiangitemlist[showbaoxiangindex].id.ToString();  

            byte[] formbyte = System.Text.Encoding.UTF8.GetBytes(formstr);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + chestrewardUrl;
            mWwwchestreward = new WWW(url, formbyte, headers);
            // The coroutine waits on the request stored in mWwwchestreward.
            StartCoroutine(Wwwchestreward());
        }

    }
    /// <summary>
    /// Handles the claim response. A network error is only logged, and an empty body is ignored. A
    /// login-elsewhere reply or a nonzero rt stops processing, and a nonzero rt also shows an error
    /// box. On success it records the chest, updates the currency, shows the reward and picks the
    /// next chest.
    /// </summary>
    IEnumerator Wwwchestreward()
    {
        yield return mWwwchestreward; //等待请求结束.

        if (mWwwchestreward.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwchestreward.error);
        }
        else if (mWwwchestreward.text != null && mWwwchestreward.text != string.Empty)
        {
            JsonData jd = JsonMapper.ToObject(mWwwchestreward.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
            {
                yield break;
            }
            int rt = (int)jd["rt"];
            if (rt != 0)
            {
                MessageBox.Create(StaticString.baoxianggeterror, StaticString.yes, null, null, null, 0.0f);
                yield break;
            }
            // Adds the chest to StateMainCity's completed list only when that list exists and does
            // not already hold the chest.
            if (StateMainCity.m_PVECheatBoxCompletedList != null && !StateMainCity.m_PVECheatBoxCompletedList.Contains(baoxiangitemlist[showbaoxiangindex].id))
            {
                StateMainCity.m_PVECheatBoxCompletedList.Add(baoxiangitemlist[showbaoxiangindex].id);
            }

            // Diamond and Coin are new totals and are assigned as they are. AddDiamond and AddCoin
            // are only the amounts gained, used for reporting and display.
            int diamond = (int)jd["Diamond"];
            int coin = (int)jd["Coin"];
            int adddiamond = (int)jd["AddDiamond"];
            int addcoin = (int)jd["AddCoin"];
            // Reports each gained amount through TDGAVirtualCurrency.OnReward.
            TDGAVirtualCurrency.OnReward(adddiamond, StaticString.PVEGetDiamond);
            TDGAVirtualCurrency.OnReward(addcoin, StaticString.PVEGetCoin);
            BattleStatus.mSelfCharacterBaseInfo.m_nCoin = coin;
            BattleStatus.mSelfCharacterBaseInfo.m_nDiamond = diamond;
            StateCommon.share.UpdateCoinAndDimond();
            ShowRewardTips(adddiamond, addcoin);
            // 更新宝箱信息
            baoxianggetlist.Add(baoxiangitemlist[showbaoxiangindex].id);
            // Recorded in both lists: baoxianggetlist for the CheckBaoxiang call just below, and
            // baoxiangcurgetlist so the claim survives the next ParseBaoxiangJd.
            baoxiangcurgetlist.Add(baoxiangitemlist[showbaoxiangindex].id);
            CheckBaoxiang();
        }
    }

    /// <summary>
    /// Opens the reward popup with X-prefixed amounts and plays the reward and chest animations
    /// once. The closed chest uses the chest icon and the open one the same name plus _open.
    /// Dismissal is locked for 3.5 seconds.
    /// </summary>
    private void ShowRewardTips(int diamond, int money)
    {
        GameObject root = GenericHelper.FindChildByName(mUIRoot, "GetRewardTips", true);
        root.SetActive(true);
        UIPanel panel = root.GetComponent<UIPanel>();
        UILabel labelcoin = root.transform.Find("Reward/Money/Label").GetComponent<UILabel>();
        UILabel labeldiamond = root.transform.Find("Reward/Jewel/Label").GetComponent<UILabel>();
        labeldiamond.text = "X" + diamond.ToString();
        labelcoin.text = "X" + money.ToString();

        GameObject blackSprite = GenericHelper.FindChildByName(root, "BlackSprite");
        GenericHelper.NGUIOnClickSound(blackSprite, OnBtnBlackSprite, "sound_001");

        GameObject reward = GenericHelper.FindChildByName(root, "Reward");
        rewardAnim1 = reward.gameObject.GetComponentInChildren<Animation>();
        if (rewardAnim1 != null)
        {
            rewardAnim1.wrapMode = WrapMode.Once;
            rewardAnim1.Play();
        }

        GameObject goAnim = GenericHelper.FindChildByName(root, "baoxiang_ani");
        baoxiangAnim1 = goAnim.gameObject.GetComponentInChildren<Animation>();
        if (baoxiangAnim1 != null)
        {
            baoxiangAnim1.wrapMode = WrapMode.Once;
            baoxiangAnim1.Play();
        }

        UISprite noOpen = GenericHelper.FindChildWidgetByName<UISprite>(goAnim, "baoxiang");
        UISprite open = GenericHelper.FindChildWidgetByName<UISprite>(goAnim, "baoxiang_open");
        noOpen.spriteName = baoxiangitemlist[showbaoxiangindex].icon;
        open.spriteName = baoxiangitemlist[showbaoxiangindex].icon + "_open";

        AnimDelayTime = 3.5f;
    }

    /// <summary>
    /// Taps during the 3.5-second animation lock are ignored, and taps after it close the popup.
    /// </summary>
    private void OnBtnBlackSprite(GameObject go)
    {
        if (AnimDelayTime > 0)
        {
            return;
        }
        GameObject root = GenericHelper.FindChildByName(mUIRoot, "GetRewardTips");
        root.SetActive(false);
    }
    #endregion


    /// <summary>
    /// Sets the StateRoleInfo flags for entry from PvE with the pet view, then switches to the role
    /// info screen.
    /// </summary>
    private void OnBtnChangePet(GameObject go)
    {

        StateCommon.share.ToNull(); //去除shader loadtips 资源
        StateRoleInfo.IsFromStatePve = true;
        StateRoleInfo.isFromMatch = false;
        StateRoleInfo.ToShowPetInfo = true;
        StateMainCity.share.ToRoleInfo();

    }

    #region battleresult
    /// <summary>
    /// Looks up the skin for the battle pet icon id. When there is no entry, the button keeps its
    /// current sprite.
    /// </summary>
    private void UpdateBattlePet()
    {
        SkinConfig curSC;
        ConfigInfoManager.CfgInfoMgr.m_SkinInfo.TryGetValue(BattleStatus.mSelfCharacterBaseInfo.m_nBattlePetIcon, out curSC);

        if (curSC != null)
        {
            UISprite btnchw = GenericHelper.FindChildWidgetByName<UISprite>(mUIRoot, "chongwu");
            btnchw.spriteName = curSC.SkinIcon;
        }

    }
    /// <summary>
    /// Clears the common layer, then starts the match through StateMainCity.
    /// </summary>
    private void OnBtnMatchFight(GameObject go)
    {
        StateCommon.share.ToNull();
        StateMainCity.share.PveToFight();
    }
    #endregion

    #region jiangli

    /// <summary>
    /// Tells the shop it was opened from this screen before switching to it.
    /// </summary>
    private void OnBtnJiangli(GameObject go)
    {
        StateShop.comefrom = "statepve";
        StateCommon.share.ToNull();
        StateMainCity.share.ToShop();
        
    }
    #endregion
    #region 升段
    /// <summary>
    /// Opens the grade intro and builds its list the first time it is opened during this entry.
    /// </summary>
    private void OnBtnDuanwei(GameObject go)
    {
        GameObject gogradeintro = GenericHelper.FindChildByName(mUIRoot, "ui_gradeintro", true);
        gogradeintro.SetActive(true);
        InitGradeItems();
    }
    private void OnBtnDuanweiClose(GameObject go)
    {
        GameObject gogradeintro = GenericHelper.FindChildByName(mUIRoot, "ui_gradeintro");
        gogradeintro.SetActive(false);
    }
    #endregion

    #region 游戏帮助
    private void OnBtnHelp(GameObject go)
    {
        GameObject gohelp = GenericHelper.FindChildByName(mUIRoot, "ui_help", true);
        gohelp.SetActive(true);
    }
    private void OnBtnHelpClose(GameObject go)
    {
        GameObject gohelpclose = GenericHelper.FindChildByName(mUIRoot, "ui_help");
        gohelpclose.SetActive(false);
    }
    #endregion

    #region 团队赛等级 show
    /// <summary>
    /// Clones one row per entry of m_GradeInfo_Correct, showing name, required stars and trophy,
    /// and hides the arrow on the last row. In each of the three reward slots, a negative reward
    /// hides the slot. A type below 4 shows an item icon from ItemConfig, and any other type shows
    /// a pet icon.
    /// </summary>
    private void InitGradeItems()
    {
        if (GradeItemsInited)
        {
            return;
        }
        GameObject goroot = GenericHelper.FindChildByName(mUIRoot, "ui_gradeintro");
        GameObject itemgo = GenericHelper.FindChildByName(goroot, "Template_Item");
        GameObject grid = GenericHelper.FindChildByName(goroot, "ui_Grid");
        List<GradeConfig> grades = ConfigInfoManager.CfgInfoMgr.m_GradeInfo_Correct;
        for (int i = 0; i < grades.Count; i++)
        {
            GameObject item = NGUITools.AddChild(grid, itemgo);
            item.SetActive(true);
            GameObject rightar =  GenericHelper.FindChildByName(item, "right_arrow");
            if (i == grades.Count - 1)
            {
                rightar.SetActive(false);
            }
            // 级别名称段位
            UILabel lname = GenericHelper.FindChildWidgetByName<UILabel>(item, "Label_name");
            UILabel lnum = GenericHelper.FindChildWidgetByName<UILabel>(item, "Label_stars");
            UISprite icon = GenericHelper.FindChildWidgetByName<UISprite>(item, "jiangbei");
            lname.text = grades[i].GradeName;
            lnum.text = grades[i].NeedStarNum.ToString();
            icon.spriteName = grades[i].TrophyIcon;

            // 晋级宠物和物品
            GameObject reward = GenericHelper.FindChildByName(item, "jiangli");
            GameObject goitem1 = GenericHelper.FindChildByName(reward, "item1");
            GameObject goitem2 = GenericHelper.FindChildByName(reward, "item2");
            GameObject goitem3 = GenericHelper.FindChildByName(reward, "item3");
            UISprite itemicon1 = GenericHelper.FindChildWidgetByName<UISprite>(goitem1, "item");
            UISprite itemicon2 = GenericHelper.FindChildWidgetByName<UISprite>(goitem2, "item");
            UISprite itemicon3 = GenericHelper.FindChildWidgetByName<UISprite>(goitem3, "item");
            UISprite petIcon1 = GenericHelper.FindChildWidgetByName<UISprite>(goitem1, "pet");
            UISprite petIcon2 = GenericHelper.FindChildWidgetByName<UISprite>(goitem2, "pet");
            UISprite petIcon3 = GenericHelper.FindChildWidgetByName<UISprite>(goitem3, "pet");

            bool hasreward = false;

            if (grades[i].Reward1 < 0)
            {
                goitem1.SetActive(false);
            }
            else
            {
                hasreward = true;
                if (grades[i].Reward1Type < 4)
                {
                    ItemConfig ic = ConfigInfoManager.CfgInfoMgr.GetItemConfig((int)grades[i].Reward1);
                    itemicon1.spriteName = ic.Icon;
                    petIcon1.gameObject.SetActive(false);
                }
                else
                {
                    petIcon1.spriteName = ConfigInfoManager.CfgInfoMgr.GetPetIcon(grades[i].Reward1);
                    itemicon1.gameObject.SetActive(false);
                }
            }
            if (grades[i].Reward2 < 0)
            {
                goitem2.SetActive(false);
            }
            else
            {
                hasreward = true;
                if (grades[i].Reward2Type < 4)
                {
                    ItemConfig ic = ConfigInfoManager.CfgInfoMgr.GetItemConfig((int)grades[i].Reward2);
                    itemicon2.spriteName = ic.Icon;
                    petIcon2.gameObject.SetActive(false);
                }
                else
                {
                    petIcon2.spriteName = ConfigInfoManager.CfgInfoMgr.GetPetIcon(grades[i].Reward2);
                    itemicon2.gameObject.SetActive(false);
                }
            }
            if (grades[i].Reward3 < 0)
            {
                goitem3.SetActive(false);
            }
            else
            {
                hasreward = true;
                if (grades[i].Reward3Type < 4)
                {
                    ItemConfig ic = ConfigInfoManager.CfgInfoMgr.GetItemConfig((int)grades[i].Reward3);
                    itemicon3.spriteName = ic.Icon;
                    petIcon3.gameObject.SetActive(false);
                }
                else
                {
                    petIcon3.spriteName = ConfigInfoManager.CfgInfoMgr.GetPetIcon(grades[i].Reward3);
                    itemicon3.gameObject.SetActive(false);
                }
            }
        }

        // Lays out the grid once all rows exist, then marks the list as built so later openings
        // skip the cloning.
        UIGrid com = grid.GetComponent<UIGrid>();
        com.repositionNow = true;
        GradeItemsInited = true;
    }
    #endregion

    #region 级别特权
    /// <summary>
    /// Opens the level description panel.
    /// </summary>
    private void OnBtnLevelinfo(GameObject go)
    {
        GameObject root = GenericHelper.FindChildByName(mUIRoot, "PanelLevelDes", true);
        root.SetActive(true);
    }
    /// <summary>
    /// Despite its name, this handler closes the level description panel.
    /// </summary>
    private void OnBtnAllLevelinfo(GameObject go)
    {
        GameObject root = GenericHelper.FindChildByName(mUIRoot, "PanelLevelDes");
        root.SetActive(false);
    }
    /// <summary>
    /// Fills the panel named level_&lt;order&gt; from gcs[order-1], so order 2 reads gcs[1]. A null
    /// entry hides the panel. The current level gets the dangqian marker at full scale, and the
    /// others drop to 0.8 scale with no marker.
    /// </summary>
    private void ShowLevel(int order, GradeConfig[] gcs, bool iscur)
    {
        GameObject root = GenericHelper.FindChildByName(mUIRoot, "level_" + order);
        if (gcs[order - 1] == null)
        {
            root.SetActive(false);
            return;
        }
        root.SetActive(true);
        GameObject labg = GenericHelper.FindChildByName(root, "dangqian");
        UILabel name = GenericHelper.FindChildWidgetByName<UILabel>(root, "Label_name");
        UILabel num = GenericHelper.FindChildWidgetByName<UILabel>(root, "Label_stars");
        UISprite icon = GenericHelper.FindChildWidgetByName<UISprite>(root, "jiangbei");
        if (iscur)
        {
            labg.SetActive(true);
            icon.gameObject.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            labg.SetActive(false);
            icon.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }
        name.text = gcs[order - 1].GradeName;
        num.text = gcs[order - 1].NeedStarNum.ToString();
        icon.spriteName = gcs[order - 1].TrophyIcon;
    }
    /// <summary>
    /// Fills the panel named jiangli_&lt;order&gt; from gcs[order-1] using the same three-slot
    /// reward layout as InitGradeItems. A null entry hides the panel.
    /// </summary>
    private void ShowJiangli(int order, GradeConfig[] gcs, bool isgeted)
    {
        GameObject root = GenericHelper.FindChildByName(mUIRoot, "jiangli_" + order);
        if (gcs[order - 1] == null)
        {
            root.SetActive(false);
            return;
        }
        root.SetActive(true);
        UILabel name = GenericHelper.FindChildWidgetByName<UILabel>(root, "Label_grade");
        UILabel get = GenericHelper.FindChildWidgetByName<UILabel>(root, "Label_get");
        GameObject item1 = GenericHelper.FindChildByName(root, "item1");
        GameObject item2 = GenericHelper.FindChildByName(root, "item2");
        GameObject item3 = GenericHelper.FindChildByName(root, "item3");
        UISprite icon1 = GenericHelper.FindChildWidgetByName<UISprite>(item1, "item");
        UISprite icon2 = GenericHelper.FindChildWidgetByName<UISprite>(item2, "item");
        UISprite icon3 = GenericHelper.FindChildWidgetByName<UISprite>(item3, "item");
        UISprite petIcon1 = GenericHelper.FindChildWidgetByName<UISprite>(item1, "pet");
        UISprite petIcon2 = GenericHelper.FindChildWidgetByName<UISprite>(item2, "pet");
        UISprite petIcon3 = GenericHelper.FindChildWidgetByName<UISprite>(item3, "pet");
        name.text = gcs[order - 1].GradeName;

        bool hasreward = false;

        if (gcs[order - 1].Reward1 < 0)
        {
            item1.SetActive(false);
        }
        else
        {
            hasreward = true;
            if (gcs[order - 1].Reward1Type  < 4)
            {
                ItemConfig ic = ConfigInfoManager.CfgInfoMgr.GetItemConfig((int)gcs[order - 1].Reward1);
                icon1.spriteName = ic.Icon;
                petIcon1.gameObject.SetActive(false);

            }
            else
            {
                petIcon1.spriteName = ConfigInfoManager.CfgInfoMgr.GetPetIcon(gcs[order - 1].Reward1);
                icon1.gameObject.SetActive(false);
            }
        }
        if (gcs[order - 1].Reward2 < 0)
        {
            item2.SetActive(false);
        }
        else
        {
            hasreward = true;
            if (gcs[order - 1].Reward2Type < 4)
            {
                ItemConfig ic = ConfigInfoManager.CfgInfoMgr.GetItemConfig((int)gcs[order - 1].Reward2);
                icon2.spriteName = ic.Icon;
                petIcon2.gameObject.SetActive(false);
            }
            else
            {
                petIcon2.spriteName = ConfigInfoManager.CfgInfoMgr.GetPetIcon(gcs[order - 1].Reward2);
                icon2.gameObject.SetActive(false);
            }
        }
        if (gcs[order - 1].Reward3 < 0)
        {
            item3.SetActive(false);
        }
        else
        {
            hasreward = true;
            if (gcs[order - 1].Reward3Type < 4)
            {
                ItemConfig ic = ConfigInfoManager.CfgInfoMgr.GetItemConfig((int)gcs[order - 1].Reward3);
                icon3.spriteName = ic.Icon;
                petIcon3.gameObject.SetActive(false);
            }
            else
            {
                petIcon3.spriteName = ConfigInfoManager.CfgInfoMgr.GetPetIcon(gcs[order - 1].Reward3);
                icon3.gameObject.SetActive(false);
            }
        }

        // The collected label shows only when at least one slot holds a reward and isgeted is
        // true.
        if (hasreward && isgeted)
        {
            get.gameObject.SetActive(true);
        }
        else
        {
            get.gameObject.SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// Leaving first lets StateMainCity check the chest state, then returns through its ToNull.
    /// </summary>
    private void OnBtnClose(GameObject go)
    {
        StateMainCity.share.CheckPVECheatBoxInfo();    //判断宝箱信息
        StateMainCity.share.ToNull(true);
    }
}
