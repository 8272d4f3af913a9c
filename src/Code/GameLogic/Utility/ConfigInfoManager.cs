/*
 * Loads the game's JSON tables from the Config folder under streaming assets into public fields
 * when constructed, then answers lookups from them. The constructor registers the first instance
 * as the static CfgInfoMgr and calls each loader in turn. Each loader reads one file's text
 * synchronously (through a jar URL and WWW on Android, through a StreamReader elsewhere), parses
 * it with LitJson's JsonMapper, and adds typed config objects to a list or dictionary. Scene
 * loading also reads a per-scene block file through loadMapBlock. The grade table is kept twice,
 * raw and with star thresholds shifted down one slot, and each family of Get methods reads one of
 * the two.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Common;
using LitJson;

/// <summary>
/// Holds every parsed table as a field plus the lookups over them. All parsing happens in the
/// constructor, so any field read afterwards already holds whatever the files contained; the Get
/// methods never trigger a load themselves.
/// </summary>
public class ConfigInfoManager
{
    /// <summary>
    /// Set only by the first constructor call. A second instance still parses every file into its
    /// own fields but does not replace this reference.
    /// </summary>
    private static ConfigInfoManager m_CfgInfoMgr = null;

    /// <summary>
    /// Returns null until some code has constructed a ConfigInfoManager, because nothing here
    /// creates an instance on demand.
    /// </summary>
    public static ConfigInfoManager CfgInfoMgr
    {
        get
        {
            return m_CfgInfoMgr;
        }
    }

    /// <summary>
    /// Filled by loadConfig. The loader overwrites these three values once per row, so with several
    /// rows the last row's values are the ones kept.
    /// </summary>
    public GameSettingConfig m_GameSetting = new GameSettingConfig();                        // 游戏基本参数设置
    public List<GradeConfig> m_GradeInfo = new List<GradeConfig>();                         // 游戏等级配置信息
    /// <summary>
    /// Built from m_GradeInfo one-to-one, so both lists have the same length and order; only
    /// NeedStarNum differs, each entry taking the previous raw entry's threshold and the first
    /// taking 0.
    /// </summary>
    public List<GradeConfig> m_GradeInfo_Correct = new List<GradeConfig>();                 // 游戏等级配置信息(已校正)
    /// <summary>
    /// Keyed by head ID. Only rows with a nonzero ID and a nonempty file name are stored, and the
    /// same holds for the frame dictionary below.
    /// </summary>
    private Dictionary<int, HeadConfig> m_HeadInfo = new Dictionary<int, HeadConfig>();    // 头像ID和相应的头像文件的对应信息
    private Dictionary<int, FrameConfig> m_HeadFrameInfo = new Dictionary<int, FrameConfig>();  // 头像框ID和相应的头像框文件的对应信息
    public List<NoticeConfig> m_Notices = new List<NoticeConfig>();                         // 游戏公告配置信息
    public Dictionary<int, PetBaseInfo> m_PetBaseInfo = new Dictionary<int, PetBaseInfo>(); // 宠物基本信息配置
    /// <summary>
    /// A subset of m_PetBaseInfo holding the very same PetBaseInfo objects, limited to pet IDs
    /// below 60000; a change to an entry in one dictionary shows in the other.
    /// </summary>
    public Dictionary<int, PetBaseInfo> m_CharPetBaseInfo = new Dictionary<int, PetBaseInfo>(); // 角色宠物（非试用）
    public Dictionary<int, SkinConfig> m_SkinInfo = new Dictionary<int, SkinConfig>();      // 皮肤配置配置信息
    public RandomNameConfig m_RandNameInfo = new RandomNameConfig();                        // 随机名字配置信息
    public ChinaLocation m_ChinaLoaction = new ChinaLocation();                             // 中国地区信息
    public Dictionary<int, ItemConfig> m_ItemInfo = new Dictionary<int, ItemConfig>();      // 道具信息配置
    public Dictionary<int, SceneConfig> m_SceneInfo = new Dictionary<int, SceneConfig>();   // 地图大小配置
    public List<DailyRewardConfig> m_DailyRewardInfo = new List<DailyRewardConfig>();       // 每日奖励配置
    public List<DailyTaskConfig> m_DailyTaskInfo = new List<DailyTaskConfig>();             // 每日任务配置
    /// <summary>
    /// Parameter name to numeric value from GameSetting.json, with int, long and double JSON values
    /// all stored as float. Read through GetGameSettingConfig, which yields 0 for names not
    /// present.
    /// </summary>
    public Dictionary<string, float> m_GameSettingConfig = new Dictionary<string, float>(); // 游戏中参数
    public List<string> m_lMaskingInfo = new List<string>();                                // 屏蔽字
    /// <summary>
    /// Keyed by the int value of a ShopDisplayType member; loadShopConfig always adds exactly two
    /// entries, one list per display type.
    /// </summary>
    public Dictionary<int, List<ShopConfig>> m_ShopConfigInfo = new Dictionary<int, List<ShopConfig>>();    // 商城配置信息
    public List<ChestRewardConfig> m_ChestRewardConfigInfo = new List<ChestRewardConfig>();                 // 宝箱配置信息
    public List<TutorialConfig> m_TutorialConfigInfo = new List<TutorialConfig>();                          // 新手引导配置信息
    public Dictionary<int, PropConfig> m_PropInfo = new Dictionary<int, PropConfig>();                      // 道具配置（对战）
    public Dictionary<int, SuperGiftConfig> m_SuperGiftInfo = new Dictionary<int, SuperGiftConfig>();       // 超级奖励商品
    public Dictionary<int, VipObbelorConfig> m_VipObbelorInfo = new Dictionary<int, VipObbelorConfig>();          // vip 特权
    public Dictionary<int, ExpendItemConfig> m_ExpendItemConfig = new Dictionary<int, ExpendItemConfig>();  // 消耗品
    public Dictionary<int, FirstChangeConfig> m_FirstChargeConfig = new Dictionary<int, FirstChangeConfig>();
    public List<NewYearRewardConfig> m_lNewYearRewardConfig = new List<NewYearRewardConfig>();
    public List<BattleEffectConfig> m_BattleEffectConfig = new List<BattleEffectConfig>();
    /// <summary>
    /// After a successful load this holds one list for each of the three MatchRewardType members
    /// handled in loadMatchRewardsConfig, even when a list is empty.
    /// </summary>
    public Dictionary<MatchRewardType, List<MatchRewards>> m_MatchRewards = new Dictionary<MatchRewardType, List<MatchRewards>>(); 

    //路径
    private const string m_sGradePath = "Config/Grade.json";
    /// <summary>
    /// Several loaders build their Android path from a string literal and their desktop path from
    /// the matching constant here (grade, head frame, notice, pet, skin, random name, location,
    /// item, scene, config, daily reward, daily task, game setting, masking). Renaming a file means
    /// changing both places.
    /// </summary>
    private const string m_sHeadFramePath = "Config/HeadFrame.json";
    private const string m_sNoticePath = "Config/Notice.json";
    private const string m_sPetPath = "Config/Pet.json";
    private const string m_sSkinPath = "Config/Skin.json";
    private const string m_sRandNamePath = "Config/RandomName.json";
    private const string m_sLoactionPath = "Config/ChinaLocation.json";
    private const string m_sItemPath = "Config/Item.json";
    private const string m_sScenePath = "Config/scene.json";
    private const string m_sConfigPath = "Config/Config.json";
    private const string m_sDailyRewardPath = "Config/RewardDaily.json";
    private const string m_sDailyTaskPath = "Config/DailyTask.json";
    private const string m_sGameSettingPath = "Config/GameSetting.json";
    private const string m_sMaskingPath = "Config/Masking.json";
    private const string m_ShopPath = "Config/Shop.json";
    private const string m_chest_rewardPath = "Config/chest_reward.json";
    private const string m_sTutorialPath = "Config/Guide_xinshou.json";
    private const string m_sPropPath = "Config/Item_battle.json";
    private const string m_sSuperGiftPath = "Config/Props_spree.json";
    private const string m_sVipObbelorPath = "Config/VIP_Obbelor.json";
    private const string m_sExpendItemConfig = "Config/Item2.json";
    private const string m_sFirstChargeConfig = "Config/Firstcharge.json";
    private const string m_sNewYearRewardPath = "Config/Newyear_reward.json";
    private const string m_sBattleEffectPath = "Config/Battle_effect.json";
    private const string m_sMatchRankRewardPath = "Config/Competition_bonus.json";
    /// <summary>
    /// 构造函数，加载Config
    /// </summary>
    public ConfigInfoManager()
    {
        // Only the first instance becomes the shared one; every instance still runs all loaders
        // below.
        if (m_CfgInfoMgr == null)
        {
            m_CfgInfoMgr = this;
        }
        // Each loader runs to completion before the next starts, since each one blocks until its
        // file text is in hand, so construction returns only after every table is parsed. No
        // loader here reads another loader's output; loadSceneConfig calls loadMapBlock itself.
        loadConfig();
        loadGradeConfig();
        loadHeadFrameConfig();
        loadNoticeConfig();
        loadPetConfig();
        loadSkinConfig();
        loadRandNameConfig();
        loadChinaLoactionConfig();
        loadItemConfig();
        loadSceneConfig();
        loadDailyRewardConfig();
        loadDailyTaskConfig();
        loadGameSettingConfig();
        loadMaskConfig();
        loadShopConfig();
        loadChestRewardConfig();
        loadTutorialConfig();
        loadPropConfig();
        loadSuperGiftConfig();
        loadExpendItemConfig();
        loadVipObbelorConfig();
        loadFirstChargeConfig();
        loadNewYearRewardConfig();
        loadBattleEffectConfig();
        loadMatchRewardsConfig();
    }


    /// <summary>
    /// Splits the competition bonus rows into three lists by their type and stores each list under
    /// its MatchRewardType key.
    /// </summary>
    void loadMatchRewardsConfig()
    {
        string MatchRewardConfig = string.Empty;
        // On Android the streaming assets sit inside the APK, so the file is fetched through a
        // jar:file URL with WWW rather than opened as a path.
        if (Application.platform == RuntimePlatform.Android)
        {
            // Application.dataPath is the APK path on Android; the "!/assets/" part addresses an
            // entry inside that archive.
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + m_sMatchRankRewardPath;
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }
            MatchRewardConfig = www.text;
        }
        else
        {
            // On other platforms streamingAssetsPath is a real directory, so the file is read
            // directly.
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sMatchRankRewardPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            MatchRewardConfig = sr.ReadToEnd();
        }

        // An empty file text ends the load here, leaving m_MatchRewards with no keys at all, so
        // callers indexing it by a MatchRewardType key would find nothing.
        if (MatchRewardConfig == string.Empty)
        {
            Debug.LogError("not found Shop.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(MatchRewardConfig);

        List<MatchRewards> match;
        List<MatchRewards> finalmatch1;
        List<MatchRewards> finalmatch2;

        match = new List<MatchRewards>();
        finalmatch1 = new List<MatchRewards>();
        finalmatch2 = new List<MatchRewards>();

        // These two buffers are reused for every row and cleared first; ToArray gives each reward
        // its own array, so clearing the buffers for the next row does not touch arrays already
        // stored.
        List<int> rankrange1 = new List<int>();
        List<int> items = new List<int>();
        for (int i = 0; i < date_info.Count; i++)
        {
            MatchRewards reward = new MatchRewards();

            reward.id = (int)date_info[i]["id"];
            reward.jewel = (int)date_info[i]["jewel"];
            reward.money = (int)date_info[i]["money"];

            items.Clear();
            rankrange1.Clear();
            // Copies the row's rank array element by element; its meaning as a range is left to
            // the code that reads rankrange.
            for (int a = 0; a < date_info[i]["rank"].Count; ++a)
            {
                int itemid = (int)date_info[i]["rank"][a];
                rankrange1.Add(itemid);
            }
            reward.rankrange = rankrange1.ToArray();

            for (int a = 0; a < date_info[i]["item"].Count; ++a)
            {
                int itemid = (int)date_info[i]["item"][a];
                items.Add(itemid);
            }
            reward.items = items.ToArray();
            // The JSON type is lowered by one before the cast, so a file value of n selects the
            // enum member whose value is n - 1. Rows whose shifted value matches none of the three
            // cases below are parsed and then dropped.
            int type = (int)date_info[i]["type"];
            type--;

            switch ((MatchRewardType)type)
            {
                case MatchRewardType.MATCH:
                    match.Add(reward);
                    break;
                case MatchRewardType.FIANLMATCH1:
                    finalmatch1.Add(reward);
                    break;
                case MatchRewardType.FIANLMATCH2:
                    finalmatch2.Add(reward);
                    break;
            }
        }
        // Dictionary.Add throws when a key already exists, so this method can fill m_MatchRewards
        // only once per instance; the constructor is its only caller.
        m_MatchRewards.Add(MatchRewardType.MATCH, match);
        m_MatchRewards.Add(MatchRewardType.FIANLMATCH1, finalmatch1);
        m_MatchRewards.Add(MatchRewardType.FIANLMATCH2, finalmatch2);
    }
    /// <summary>
    /// Keeps battle effect rows as a list in file order; the two GetBattleEffectConfig overloads
    /// search it linearly.
    /// </summary>
    void loadBattleEffectConfig()
    {
        string battleEffectConfig = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + m_sBattleEffectPath;
            WWW www = new WWW(filepath);
            while (!www.isDone);
            
            // The Android path polls until done in a one-line loop, with the same blocking effect
            // as the other loaders.
            battleEffectConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sBattleEffectPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            battleEffectConfig = sr.ReadToEnd();
        }
        
        // There is no empty-text check in this loader; parsing goes straight on with whatever text
        // was read.
        JsonData date_info = JsonMapper.ToObject(battleEffectConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            BattleEffectConfig newBattleEffect = new BattleEffectConfig();
            newBattleEffect.id = (int)date_info[i]["id"];
            newBattleEffect.count = (int)date_info[i]["count"];
            newBattleEffect.desc = (string)date_info[i]["describe"];
            newBattleEffect.public_desc = (string)date_info[i]["pubic_describe"];
            newBattleEffect.sound = (string)date_info[i]["describe_sound"];
            newBattleEffect.type = (int)date_info[i]["type"];
            m_BattleEffectConfig.Add(newBattleEffect);
        }
    }

    /// <summary>
    /// Linear scan returning the first row with a matching id, or null when none matches.
    /// </summary>
    public BattleEffectConfig GetBattleEffectConfig(int id)
    {
        for (int i = 0; i < m_BattleEffectConfig.Count; i++)
        {
            if (m_BattleEffectConfig[i].id == id)
                return m_BattleEffectConfig[i];
        }
        return null;
    }

    /// <summary>
    /// Returns the first row in file order whose type and count both match; e.g. type 2 with count
    /// 3 picks the earliest row holding exactly those two values, or null.
    /// </summary>
    public BattleEffectConfig GetBattleEffectConfig(int type, int count)
    {
        for (int i = 0; i < m_BattleEffectConfig.Count; i++)
        {
            if (m_BattleEffectConfig[i].type == type && m_BattleEffectConfig[i].count == count)
                return m_BattleEffectConfig[i];
        }
        return null;
    }

    /// <summary>
    /// 加载游戏基本参数配置信息
    /// </summary>
    void loadGameSettingConfig()
    {
        // Reads name/value pairs into m_GameSettingConfig, converting each Parameter to float
        // whatever its JSON number type.
        string gameSettingConfig = string.Empty;
        
        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            // Android path is a literal here and the desktop path uses m_sGameSettingPath; keep
            // them naming the same file.
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + "Config/GameSetting.json";
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            gameSettingConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sGameSettingPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            gameSettingConfig = sr.ReadToEnd();
        }

        JsonData date_info = JsonMapper.ToObject(gameSettingConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            string sname = date_info[i]["Name"].ToString();
            float lvalue = 0.0f;
            // Checks the JSON number type before casting because the value may be written as an
            // int, a double or a long. For example 5 becomes 5f and 0.25 becomes 0.25f; a
            // Parameter of any other kind, such as a string, leaves lvalue at 0.
            if (date_info[i]["Parameter"].IsInt)
            {
                lvalue = (int)date_info[i]["Parameter"];
            }
            else if (date_info[i]["Parameter"].IsDouble)
            {
                lvalue = (float)(double)date_info[i]["Parameter"];
            }
            else if (date_info[i]["Parameter"].IsLong)
            {
                lvalue = (long)date_info[i]["Parameter"];
            }
            // Dictionary.Add throws on a repeated Name, so each setting name may appear only once
            // in the file.
            m_GameSettingConfig.Add(sname, lvalue);
        }
    }

    //获得游戏参数
    public float GetGameSettingConfig(string name)
    {
        // A missing name returns 0, which callers cannot tell apart from a setting stored as 0.
        if (!m_GameSettingConfig.ContainsKey(name))
            return 0.0f;

        return m_GameSettingConfig[name];
    }

    /// <summary>
    /// 加载场景大小相关信息
    /// </summary>
    void loadSceneConfig()
    {
        // Builds one SceneConfig per row, loading its collision blocks from a second file and
        // pairing several parallel arrays by position.
        string sceneConfig = string.Empty;
        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            // Literal Android path; the desktop branch uses m_sScenePath.
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + "Config/scene.json";
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            sceneConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sScenePath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            sceneConfig = sr.ReadToEnd();
        }

        JsonData date_info = JsonMapper.ToObject(sceneConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            SceneConfig newScene = new SceneConfig();
            newScene.Id = (int)date_info[i]["Id"];
            newScene.Map = (string)date_info[i]["Map"];
            newScene.GameMass = (int)date_info[i]["GameMass"];
            newScene.Height = (int)date_info[i]["Height"];
            newScene.MaxFood = (int)date_info[i]["MaxFood"];
            newScene.MaxFood2 = (int)date_info[i]["MaxFood_2"];
            newScene.MaxFood3 = (int)date_info[i]["MaxFood_3"];
            newScene.MaximumNumber = (int)date_info[i]["MaximumNumber"];
            newScene.RandomTrap = (string)date_info[i]["RandomTrap"];
            newScene.SceneCollision = (string)date_info[i]["SceneCollision"];
            newScene.Width = (int)date_info[i]["Width"];
            newScene.defaultVirusMass = (int)date_info[i]["defaultVirusMass"];
            newScene.foodMass = (int)date_info[i]["foodMass"];
            newScene.foodMass2 = (int)date_info[i]["foodMass_2"];
            newScene.foodMass3 = (int)date_info[i]["foodMass_3"];
            newScene.maxVirus = (int)date_info[i]["maxVirus"];
            newScene.time = (int)date_info[i]["time"];
            newScene.sFoodModel2 = (string)date_info[i]["Foodmodel_2"];
            newScene.sFoodModel3 = (string)date_info[i]["Foodmodel_3"];

            // 加载地图阻挡配置
            if (newScene.SceneCollision != string.Empty)
            {
                // The block file name is relative to the Config folder; loadMapBlock appends into
                // this scene's BlockInfos before the scene is stored below. A row with an empty
                // SceneCollision skips the block load.
                loadMapBlock(newScene, "Config/" + newScene.SceneCollision);
            }

            var json_grade = date_info[i]["Grade_stars"];
            // Grade_stars must hold exactly two numbers, the inclusive minimum and maximum star
            // counts. Any other length marks the scene with -1 for both, which GetSceneConfigList
            // uses to leave it out.
            if (json_grade.Count == 2)
            {
                newScene.minstar = (int)json_grade[0];
                newScene.maxstar = (int)json_grade[1];
            }
            else
            {
                newScene.minstar = -1;
                newScene.maxstar = -1;
            }
            // 加载随机事件配置
            var json_happenevent = date_info[i]["Happen_Event"];
            // Happen_Event is copied as a plain list of ints.
            for (int j = 0; j < json_happenevent.Count; ++j)
            {
                newScene.happenevents.Add((int)json_happenevent[j]);
            }

            newScene.scenetype = (int)date_info[i]["Scene_type"];
            newScene.scenename = (string)date_info[i]["Map_name"];
            newScene.scenepicture = (string)date_info[i]["Scene_pictures"];
            newScene.scenedetails = (string)date_info[i]["Scene_details"];

            var foodpictures = date_info[i]["Food_pictures"];
            for (int j = 0; j < foodpictures.Count; ++j)
            {
                newScene.foodpictures.Add((string)foodpictures[j]);
            }

            var trappictures = date_info[i]["Trap_pictures"];
            // Trap_pictures decides how many SceneTrap objects exist; Trap_details below only
            // fills the detail of traps already created.
            for (int j = 0; j < trappictures.Count; ++j)
            {
                SceneTrap trap = new SceneTrap();
                trap.picture = (string)trappictures[j];
                newScene.traps.Add(trap);
            }

            var trapdetails = date_info[i]["Trap_details"];
            // Details pair with pictures by position, so the file's Trap_details array may have no
            // more entries than Trap_pictures; detail j goes to the trap made from picture j.
            for (int j = 0; j < trapdetails.Count; ++j)
            {
                newScene.traps[j].detail = (string)trapdetails[j];
            }

            var event_type = date_info[i]["Event_type"];
            // Event_type decides how many SceneEvent objects exist; the three arrays after this
            // loop attach picture, detail and speak text by the same index, so none of them may be
            // longer than Event_type.
            for (int j = 0; j < event_type.Count; ++j)
            {
                SceneEvent sceneEvent = new SceneEvent();
                sceneEvent.type = (int)event_type[j];
                newScene.events.Add(sceneEvent);
            }

            var event_pictures = date_info[i]["Event_pictures"];
            for (int j = 0; j < event_pictures.Count; ++j)
            {
                newScene.events[j].picture = (string)event_pictures[j];
            }

            var event_details = date_info[i]["Event_details"];
            for (int j = 0; j < event_details.Count; ++j)
            {
                newScene.events[j].detail = (string)event_details[j];
            }

            var event_speak = date_info[i]["Event_speak"];
            for (int j = 0; j < event_speak.Count; ++j)
            {
                newScene.events[j].speak = (string)event_speak[j];
            }

            // Dictionary.Add throws on a duplicate Id, so each scene Id may appear once in
            // scene.json.
            m_SceneInfo.Add(newScene.Id, newScene);
        }
    }

    /// <summary>
    /// Returns null for an Id that was not loaded rather than throwing.
    /// </summary>
    public SceneConfig GetSceneConfig(int id)
    {
        if (!m_SceneInfo.ContainsKey(id))
            return null;

        return m_SceneInfo[id];
    }

    /// <summary>
    /// Returns the first scene whose inclusive star range holds the given count, in dictionary
    /// enumeration order. With ranges 0-9 and 10-19, star 12 picks the second. Scenes stored with
    /// -1/-1 only match a star value of exactly -1.
    /// </summary>
    public SceneConfig GetSceneConfigByStar(int star)
    {
        foreach( var scene in m_SceneInfo )
        {
            if( star >= scene.Value.minstar && star <= scene.Value.maxstar )
            {
                return scene.Value;
            }
        }

        return null;
    }

    public List<SceneConfig> GetSceneConfigList()
    {
        List<SceneConfig> list = new List<SceneConfig>();
        foreach (var scene in m_SceneInfo)
        {
            // maxstar below 0 marks a scene whose Grade_stars did not have two entries; those
            // scenes are excluded from the list.
            if (scene.Value.maxstar < 0)
                continue;

            list.Add(scene.Value);
        }

        // 根据最低星星数排序
        list.Sort(delegate (SceneConfig x, SceneConfig y)
        {
            // Ascending by minimum stars, so scenes with ranges 10-19, 0-9 come back as 0-9,
            // 10-19.
            return x.minstar.CompareTo(y.minstar);
        });

        return list;
    }

    /// <summary>
    /// 加载道具配置文件
    /// </summary>
    void loadItemConfig()
    {
        // Loads general item rows into m_ItemInfo keyed by Id.
        string itemConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + "Config/Item.json";
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            itemConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sItemPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            itemConfig = sr.ReadToEnd();
        }

        JsonData date_info = JsonMapper.ToObject(itemConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            ItemConfig newItem = new ItemConfig();
            newItem.Id = (int)date_info[i]["Id"];
            newItem.Effect = (string)date_info[i]["Effect"];
            newItem.Icon = (string)date_info[i]["Icon"];
            newItem.Name = (string)date_info[i]["Name"];
            newItem.Price = (int)date_info[i]["Price"];
            // Time may be stored as a long or an int in JSON; the conditional picks the matching
            // cast and the result is widened to long either way.
            newItem.Time = date_info[i]["Time"].IsLong ? (long)date_info[i]["Time"] : (int)date_info[i]["Time"];
            newItem.Type = (int)date_info[i]["Type"];
            m_ItemInfo.Add(newItem.Id, newItem);
        }
    }

    /// <summary>
    /// 获得道具信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public ItemConfig GetItemConfig(int id)
    {
        // Returns null for an unknown id.
        if (!m_ItemInfo.ContainsKey(id))
            return null;
        return m_ItemInfo[id];
    }

    /// <summary>
    /// 加载游戏基本参数配置信息（不会改变的参数）
    /// </summary>
    void loadConfig()
    {


        // Reads the login server address, port and version string into m_GameSetting; it is the
        // first loader the constructor runs.
        string config = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + "Config/Config.json";
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            config = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sConfigPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            config = sr.ReadToEnd();
        }
        if (config == string.Empty)
        {
            Debug.LogError("not found Config.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(config);
        // Each row overwrites the same three fields, so only the last row's values survive.
        for (int i = 0; i < date_info.Count; i++)
        {
            m_GameSetting.LoginServerIP = (string)date_info[i]["LoginServerIP"];
            m_GameSetting.LoginServerPort = (int)date_info[i]["LoginServerPort"];
            m_GameSetting.VersionNumber = (string)date_info[i]["VersionNumber"];
        }
    }

    void loadMapBlock(SceneConfig newScene, string blockpath)
    {
        // Appends every block in the given file to newScene.BlockInfos. Called from
        // loadSceneConfig once per scene that names a collision file; blockpath already includes
        // the Config folder prefix.
        string blockconfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + blockpath;
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            blockconfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, blockpath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            blockconfig = sr.ReadToEnd();
        }

        // An empty file adds no blocks; the scene still gets stored by the caller.
        if (blockconfig == string.Empty)
        {
            Debug.LogError("not found Grade.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(blockconfig);
        // Each block carries a position, a size, a type and R, with the coordinates read from
        // nested objects under Postion and Size.
        for (int i = 0; i < date_info.Count; i++)
        {
            BlockInfo newBlockInfo = new BlockInfo();
            newBlockInfo.Postion.x = (float)date_info[i]["Postion"]["x"];
            newBlockInfo.Postion.y = (float)date_info[i]["Postion"]["y"];
            newBlockInfo.Size.x = (float)date_info[i]["Size"]["x"];
            newBlockInfo.Size.y = (float)date_info[i]["Size"]["y"];
            newBlockInfo.Type = (int)date_info[i]["Type"];
            newBlockInfo.R = (float)date_info[i]["R"];
            newScene.BlockInfos.Add(newBlockInfo);
        }
    }

    //加载游戏等级配置信息
    void loadGradeConfig()
    {

        // Skips loading when grades are already present, so a repeated call cannot duplicate the
        // list or the corrected copy built from it.
        if (m_GradeInfo.Count > 0)
        {
            return;
        }

        string gradeConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + "Config/Grade.json";
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            gradeConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sGradePath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            gradeConfig = sr.ReadToEnd();
        }

        if (gradeConfig == string.Empty)
        {
            Debug.LogError("not found Grade.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(gradeConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            GradeConfig newGradeConfig = new GradeConfig();
            newGradeConfig.Group = (int)date_info[i]["Group"];
            newGradeConfig.GroupName = (string)date_info[i]["GroupName"];
            newGradeConfig.GroupOrder = (int)date_info[i]["Order"];
            newGradeConfig.Reward1 = (int)date_info[i]["reward1"];
            newGradeConfig.Reward2 = (int)date_info[i]["reward2"];
            newGradeConfig.Reward3 = (int)date_info[i]["reward3"];
            newGradeConfig.Reward1Type = (int)date_info[i]["reward1type1"];
            newGradeConfig.Reward2Type = (int)date_info[i]["reward2type2"];
            newGradeConfig.Reward3Type = (int)date_info[i]["reward3type3"];
            newGradeConfig.GradeName = (string)date_info[i]["GradeName"];
            newGradeConfig.NeedStarNum = (int)date_info[i]["NeedStar"];
            newGradeConfig.TrophyIcon = (string)date_info[i]["icon"];
            newGradeConfig.des = (string)date_info[i]["Des"];

            // Ranking values are handed to GradeConfig one at a time in file order.
            for (int j = 0; j < date_info[i]["Ranking"].Count; j++)
            {
                int nRank = (int)date_info[i]["Ranking"][j];
                newGradeConfig.AddRankingInfo(nRank);
            }

            m_GradeInfo.Add(newGradeConfig);
        }

        /*******校正配置**********/
		for (int i = 0; i < m_GradeInfo.Count; i++)
		{
            // Builds the corrected table: every field is copied unchanged except NeedStarNum,
            // which moves down one slot.
            GradeConfig newGradeConfig = new GradeConfig();
            GradeConfig oldGradeConfig = m_GradeInfo[i];

			newGradeConfig.Group = oldGradeConfig.Group;
			newGradeConfig.GroupName = oldGradeConfig.GroupName;
			newGradeConfig.GroupOrder = oldGradeConfig.GroupOrder;
            newGradeConfig.Reward1 = oldGradeConfig.Reward1;
            newGradeConfig.Reward2 = oldGradeConfig.Reward2;
            newGradeConfig.Reward3 = oldGradeConfig.Reward3;
            newGradeConfig.Reward1Type = oldGradeConfig.Reward1Type;
            newGradeConfig.Reward2Type = oldGradeConfig.Reward2Type;
            newGradeConfig.Reward3Type = oldGradeConfig.Reward3Type;
			newGradeConfig.GradeName = oldGradeConfig.GradeName;
			// Worked example: raw NeedStar values 10, 25, 45 give corrected values 0, 10, 25. A
			// raw threshold is the count at which a grade is left behind, while a corrected
			// threshold is the count at which it is reached.
			if( i == 0)
				newGradeConfig.NeedStarNum = 0;
			else
				newGradeConfig.NeedStarNum = m_GradeInfo[i - 1].NeedStarNum;
			newGradeConfig.TrophyIcon = oldGradeConfig.TrophyIcon;
            newGradeConfig.des = oldGradeConfig.des;

			// The ranking values are copied into the new object's own list, so a change to one
			// grade table's ranking list does not show in the other.
			for(int j = 0; j < oldGradeConfig.m_lRanking.Count; ++j)
			{
				newGradeConfig.m_lRanking.Add (oldGradeConfig.m_lRanking [j]);
			}

            

			m_GradeInfo_Correct.Add(newGradeConfig);
		}
    }

    

    //加载头像及头像框配置信息
    void loadHeadFrameConfig()
    {
        // Returns early only when both the head and the frame dictionaries already hold entries;
        // otherwise both are cleared and rebuilt from the file.
        if( m_HeadInfo.Count > 0 && m_HeadFrameInfo.Count > 0)
        {
            return;
        }

        m_HeadInfo.Clear();
        m_HeadFrameInfo.Clear();

        string headFrameConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + "Config/HeadFrame.json";
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            headFrameConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sHeadFramePath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            headFrameConfig = sr.ReadToEnd();
        }

        if (headFrameConfig == string.Empty)
        {
            Debug.LogError("not found Grade.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(headFrameConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            //HeadConfig
            HeadConfig newHeadConfig = new HeadConfig();
            
            newHeadConfig.HeadID = (int)date_info[i]["HeadId"];
            newHeadConfig.HeadFileName = (string)date_info[i]["Headicon"];

            // Each row carries both a head and a frame; an ID of 0 or an empty file name means
            // that half of the row is not stored. A repeated nonzero HeadId makes Dictionary.Add
            // throw.
            if (newHeadConfig.HeadID != 0 && newHeadConfig.HeadFileName != string.Empty)
            {
                m_HeadInfo.Add(newHeadConfig.HeadID, newHeadConfig);
            }

            //HeadFrameConfig
            FrameConfig newFrameConfig = new FrameConfig();

            newFrameConfig.FrameID = (int)date_info[i]["FrameId"];
            newFrameConfig.FrameFileName = (string)date_info[i]["Frameicon"];

            // Same filtering for the frame half of the row, keyed by FrameId.
            if (newFrameConfig.FrameID != 0 && newFrameConfig.FrameFileName != string.Empty)
            {
                m_HeadFrameInfo.Add(newFrameConfig.FrameID, newFrameConfig);
            }
        }
    }

    //加载公告配置信息
    void loadNoticeConfig()
    {
        // Skips loading once notices are present, keeping a repeated call from doubling the list.
        if(m_Notices.Count > 0)
        {
            return;
        }

        string noticeConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + "Config/Notice.json";
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            noticeConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sNoticePath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            noticeConfig = sr.ReadToEnd();
        }

        if (noticeConfig == string.Empty)
        {
            Debug.LogError("not found Notice.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(noticeConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            NoticeConfig newNoticeConfig = new NoticeConfig();
            newNoticeConfig.number = (int)date_info[i]["Number"];
            newNoticeConfig.description = (string)date_info[i]["Words"];
            m_Notices.Add(newNoticeConfig);
        }
    }

    //加载宠物基本信息
    void loadPetConfig()
    {
        // Returns early when pets are already loaded, which also keeps m_CharPetBaseInfo from
        // being cleared and refilled.
        if (m_PetBaseInfo.Count > 0)
        {
            return;
        }

        string petConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + "Config/Pet.json";
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            petConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sPetPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            petConfig = sr.ReadToEnd();
        }

        if (petConfig == string.Empty)
        {
            Debug.LogError("not found Pet.json!");
            return;
        }

        // Cleared here, just before the rows are read, so it ends up holding exactly the pets
        // below the ID cutoff from this file.
        m_CharPetBaseInfo.Clear();

        JsonData date_info = JsonMapper.ToObject(petConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            PetBaseInfo petBaseInfo = new PetBaseInfo();
            petBaseInfo.m_nPetID = (int)date_info[i]["Id"];
            petBaseInfo.m_sPetName = (string)date_info[i]["Name"];
            petBaseInfo.m_sModelName = (string)date_info[i]["Model"];
            petBaseInfo.m_sIconName = (string)date_info[i]["Icon"];
            petBaseInfo.m_sDesc = (string)date_info[i]["Des"];
            petBaseInfo.m_fMoveSpeed = (float)date_info[i]["MovingSpeed"];
            petBaseInfo.m_sRing = (string)date_info[i]["halo"];
            petBaseInfo.m_sBullet = (string)date_info[i]["bullet"];
            petBaseInfo.m_sSound = (string)date_info[i]["sound"];
            petBaseInfo.m_sGetWay = (string)date_info[i]["Getway"];
            petBaseInfo.m_sTrajectory = (string)date_info[i]["trajectory"];

            for (int j = 0; j < date_info[i]["skin"].Count; j++)
            {
                int nSkin = (int)date_info[i]["skin"][j];
                petBaseInfo.m_lSkins.Add(nSkin);
            }

            m_PetBaseInfo.Add(petBaseInfo.m_nPetID, petBaseInfo);

            // A pet with ID 59999 goes into both dictionaries; ID 60000 or higher goes only into
            // m_PetBaseInfo.
            if (petBaseInfo.m_nPetID < 60000)
                m_CharPetBaseInfo.Add(petBaseInfo.m_nPetID, petBaseInfo);
        }
    }

    //加载皮肤端信息
    void loadSkinConfig()
    {
        // Skips loading once skins are present; otherwise each skin Id must be unique or
        // Dictionary.Add throws.
        if (m_SkinInfo.Count > 0)
        {
            return;
        }

        string skinConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + "Config/Skin.json";
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            skinConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sSkinPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            skinConfig = sr.ReadToEnd();
        }

        if (skinConfig == string.Empty)
        {
            Debug.LogError("not found Skin.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(skinConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            SkinConfig skinConfigTemp = new SkinConfig();

            skinConfigTemp.SkinID = (int)date_info[i]["Id"];
            skinConfigTemp.ModelName = (string)date_info[i]["Model"];
            skinConfigTemp.Money = (int)date_info[i]["Money"];
            skinConfigTemp.SkinName = (string)date_info[i]["Name"];
            skinConfigTemp.SkinIcon = (string)date_info[i]["Icon"];

            m_SkinInfo.Add(skinConfigTemp.SkinID, skinConfigTemp);
        }
    }

    //加载随机名字信息
    void loadRandNameConfig()
    {
        // Each row contributes one first name and one last name, so the two lists grow together
        // and stay the same length.
        string randnameConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + "Config/RandomName.json";
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            randnameConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sRandNamePath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            randnameConfig = sr.ReadToEnd();
        }

        if (randnameConfig == string.Empty)
        {
            Debug.LogError("not found RandomName.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(randnameConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            m_RandNameInfo.m_listFirstName.Add((string)date_info[i]["FirstName"]);
            m_RandNameInfo.m_listLastName.Add((string)date_info[i]["LastName"]);
        }
    }

    void loadDailyRewardConfig()
    {
        // Keeps only the rows for the current calendar month of the device clock.
        string dailyreward = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + "Config/RewardDaily.json";
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            dailyreward = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sDailyRewardPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            dailyreward = sr.ReadToEnd();
        }

        if (dailyreward == string.Empty)
        {
            Debug.LogError("not found RandomName.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(dailyreward);
        // DateTime.Now.Month runs 1 to 12; in March only rows whose Month is 3 are stored, so the
        // list holds that month's days only.
        int month = System.DateTime.Now.Month;
        for (int i = 0; i < date_info.Count; i++)
        {
            if (month == (int)date_info[i]["Month"])
            {
                DailyRewardConfig drc = new DailyRewardConfig();
                drc.month = (int)date_info[i]["Month"];
                drc.day = (int)date_info[i]["Day"];
                drc.rewardItemAmount1 = (int)date_info[i]["Coin_Count"];
                drc.rewardItemAmount2 = (int)date_info[i]["Jewel_Count"];
                drc.special_reward = (int)date_info[i]["Special_Reward"];
                drc.special_count = (int)date_info[i]["Special_Count"];
                drc.special_useTime = (int)date_info[i]["Time"];
                // The chest reward array is sized from the JSON array so each config owns an array
                // of exactly that length.
                int amount = date_info[i]["Reward_Cheast"].Count;
                drc.cheast_reward = new int[amount];
                for (int j = 0; j < amount; j++)
                {
                    drc.cheast_reward[j] = (int)date_info[i]["Reward_Cheast"][j];
                }
                drc.cheast_count = (int)date_info[i]["Cheast_Count"];
                drc.cheast_time = (int)date_info[i]["Cheast_Time"];
                drc.resigninDiamond = (int)date_info[i]["Retroactive"];
                drc.dayOfWeek = (string)date_info[i]["Week"];

                m_DailyRewardInfo.Add(drc);
            }
        }
    }

    /// <summary>
    /// 加载中国地区信息
    /// </summary>
    void loadChinaLoactionConfig()
    {
        // Builds the location tree under m_ChinaLoaction; each top-level row becomes a direct
        // child of the root.
        string locationConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + "Config/ChinaLocation.json";
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            locationConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sLoactionPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            locationConfig = sr.ReadToEnd();
        }

        if (locationConfig == string.Empty)
        {
            Debug.LogError("not found RandomName.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(locationConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            // Recursion in AddChinaLocationInfo descends into each row's sub entries to build
            // lower levels.
            AddChinaLocationInfo(date_info[i], m_ChinaLoaction);
        }
    }

    void loadDailyTaskConfig()
    {
        // Loads daily tasks as a list in file order; lookups by ID scan it linearly.
        string dailyTaskConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + "Config/DailyTask.json";
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }
            dailyTaskConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sDailyTaskPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            dailyTaskConfig = sr.ReadToEnd();
        }

        if (dailyTaskConfig == string.Empty)
        {
            Debug.LogError("not found DailyTask.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(dailyTaskConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            DailyTaskConfig newDailyTask = new DailyTaskConfig();

            newDailyTask.DailyTaskID = (int)date_info[i]["id"];                         // 每日任务ID
            newDailyTask.DailyTaskName = (string)date_info[i]["name"];                  //每日任务名称
            newDailyTask.DailyTaskDes = (string)date_info[i]["describe"];               // 每日任务描述
            newDailyTask.DailyTaskImg = (string)date_info[i]["image"];                  // 每日任务图片
            // cango 1 means true; any other value, including 0, means false.
            newDailyTask.DailyTaskCanGo = (int)date_info[i]["cango"] == 1 ? true : false;   // 是否可以直接前往
            newDailyTask.DailyTaskOpenStar = (int)date_info[i]["opening_stars"];        // 开放星级
            newDailyTask.DailyTaskParam1 = (int)date_info[i]["param1"];                 // 任务参数1
            newDailyTask.DailyTaskParam2 = (int)date_info[i]["param2"];                 // 任务参数2
            newDailyTask.DailyTaskType = (int)date_info[i]["type"];                     // 任务类型
            newDailyTask.DailyTaskMoney = (int)date_info[i]["money"];                   // 奖励胡椒
            newDailyTask.DailyTaskJewel = (int)date_info[i]["jewel"];                   // 奖励水晶
            newDailyTask.typeid = (int)date_info[i]["type_id"];
            newDailyTask.day = (int)date_info[i]["day"];
            // item is the only optional key here; the other keys are read without a ContainsKey
            // check. Without item the task keeps an empty items list.
            if (date_info[i].ContainsKey("item"))
            {
                for (int j = 0; j < date_info[i]["item"].Count; j++)
                {

                    int itemid = (int)date_info[i]["item"][j];
                    newDailyTask.items.Add(itemid);
                }
            }
            m_DailyTaskInfo.Add(newDailyTask);
        }
    }
    /// <summary>
    /// 加载屏蔽词
    /// </summary>
    void loadMaskConfig()
    {
        // Each row adds one word to m_lMaskingInfo, in file order; ReplaceMaskingWord applies them
        // in this order.
        string maskConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + "Config/Masking.json";
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            maskConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sMaskingPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            maskConfig = sr.ReadToEnd();
        }

        if (maskConfig == string.Empty)
        {
            Debug.LogError("not found Masking.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(maskConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            m_lMaskingInfo.Add((string)date_info[i]["MaskingWord"]);
        }
    }
    /// <summary>
    /// 加载商城配置信息
    /// </summary>
    void loadShopConfig()
    {
        // Splits shop rows into two lists by Type and stores them under the two ShopDisplayType
        // keys.
        string shopConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + m_ShopPath;
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            shopConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_ShopPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            shopConfig = sr.ReadToEnd();
        }

        if (shopConfig == string.Empty)
        {
            Debug.LogError("not found Shop.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(shopConfig);

        List<ShopConfig> listCoin;
        List<ShopConfig> listDiamond;

        listCoin = new List<ShopConfig>();
        listDiamond = new List<ShopConfig>();

        for (int i = 0; i < date_info.Count; i++)
        {
            // Type 1 rows go to the DIMENSITY list; a row of any other Type goes to the JEWEL
            // list, and both lists keep file order.
            ShopConfig newShopConfig = new ShopConfig();

            newShopConfig.ShopStoreID = (int)date_info[i]["Id"];
            newShopConfig.ProductID = (string)date_info[i]["Product_id"];
            newShopConfig.Sale = (float)date_info[i]["Sale"];
            newShopConfig.Type = (int)date_info[i]["Type"];
            newShopConfig.Image = (string)date_info[i]["image"];
            newShopConfig.Value1 = (int)date_info[i]["value_1"];
            newShopConfig.Value2 = (int)date_info[i]["value_2"];
            newShopConfig.Des = (string)date_info[i]["Describe"];

            //按类型区分配置
            if ((int)date_info[i]["Type"] == 1)
            {
                listCoin.Add(newShopConfig);
            }
            else
            {
                listDiamond.Add(newShopConfig);
            }
        }

        // Both keys are added even when a list is empty, which GetShopConfigByIndex relies on when
        // it indexes by display type.
        m_ShopConfigInfo.Add((int)ShopDisplayType.DIMENSITY, listCoin);
        m_ShopConfigInfo.Add((int)ShopDisplayType.JEWEL, listDiamond);
    }

    /// <summary>
    /// 加载宝箱信息
    /// </summary>
    void loadChestRewardConfig()
    {
        // Loads chest definitions as a list in file order; GetChestRewardConfig finds them by id.
        string chest_rewardConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + m_chest_rewardPath;
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            chest_rewardConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_chest_rewardPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            chest_rewardConfig = sr.ReadToEnd();
        }

        if (chest_rewardConfig == string.Empty)
        {
            Debug.LogError("not found Shop.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(chest_rewardConfig);

        for (int i = 0; i < date_info.Count; i++)
        {
            ChestRewardConfig newShopConfig = new ChestRewardConfig();

            newShopConfig.id = (int)date_info[i]["Id"];
            newShopConfig.Chest_quality_icon = (string)date_info[i]["Chest_quality_icon"];
            newShopConfig.Crystal_max = (int)date_info[i]["Crystal_max"];
            newShopConfig.Crystal_min = (int)date_info[i]["Crystal_min"];
            newShopConfig.Dimensity_max = (int)date_info[i]["Dimensity_max"];
            newShopConfig.Dimensity_min = (int)date_info[i]["Dimensity_min"];
            newShopConfig.NeedStar = (int)date_info[i]["NeedStar"];
            newShopConfig.Property = (int)date_info[i]["Property"];
            newShopConfig.geren_time = (int)date_info[i]["geren_time"];
            newShopConfig.Chest_name = (string)date_info[i]["Chest_name"];
            // The JSON Grade field is stored as gradegroup.
            newShopConfig.gradegroup = (int)date_info[i]["Grade"];

            m_ChestRewardConfigInfo.Add(newShopConfig);
        }
    }

    /// <summary>
    /// 加载新手引导
    /// </summary>
    void loadTutorialConfig()
    {
        // Each row becomes one tutorial step in file order, so a step's position in
        // m_TutorialConfigInfo is its place in the sequence.
        string tutorialConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + m_sTutorialPath;
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            tutorialConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sTutorialPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            tutorialConfig = sr.ReadToEnd();
        }

        if (tutorialConfig == string.Empty)
        {
            Debug.LogError("not found Guide_xinshou.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(tutorialConfig);

        for (int i = 0; i < date_info.Count; i++)
        {
            TutorialConfig newConfig = new TutorialConfig();
            for (int j = 0; j < date_info[i]["Describe"].Count; j++)
            {
                string describe = (string)date_info[i]["Describe"][j];
                newConfig.DescribeList.Add(describe);
            }
            newConfig.DescribeTips = (string)date_info[i]["Describe2"];
            // NPC and tip positions come from integer pairs in the file, with z fixed at 0.
            newConfig.NpcLocalPosition = new Vector3((int)date_info[i]["Npc_x1"], (int)date_info[i]["Npc_y1"], 0);
            newConfig.NpcTipsLocalPosition = new Vector3((int)date_info[i]["Npc_x2"], (int)date_info[i]["Npc_y2"], 0);
            // Npc_turn 0 sets TurnRight; any other value clears it.
            newConfig.TurnRight = (int)date_info[i]["Npc_turn"] == 0 ? true : false;
            newConfig.Position = (int)date_info[i]["Position"];
            newConfig.TipsPosition = (int)date_info[i]["Position2"];

            for (int j = 0; j < date_info[i]["sound1"].Count; j++)
            {
                string sound = (string)date_info[i]["sound1"][j];
                newConfig.TutorialSoundList.Add(sound);
            }
            newConfig.TutorialTipsSound = (string)date_info[i]["sound2"];
            m_TutorialConfigInfo.Add(newConfig);
        }
    }

    /// <summary>
    /// 加载道具信息（对战）
    /// </summary>
    void loadPropConfig()
    {
        // Loads in-battle props keyed by Property_id; GetPropIcon reads this dictionary.
        string propConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + m_sPropPath;
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            propConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sPropPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            propConfig = sr.ReadToEnd();
        }

        if (propConfig == string.Empty)
        {
            Debug.LogError("not found Guide_xinshou.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(propConfig);

        for (int i = 0; i < date_info.Count; i++)
        {
            PropConfig newConfig = new PropConfig();
            newConfig.propID = (int)date_info[i]["Property_id"];
            newConfig.propName = (string)date_info[i]["name"];
            newConfig.type = (int)date_info[i]["type"];
            newConfig.rarity = (int)date_info[i]["Rarity"];
            newConfig.price = (int)date_info[i]["Price"];
            newConfig.activeTime = (int)date_info[i]["Active_time"];
            newConfig.range = (int)date_info[i]["Range"];
            newConfig.target = (int)date_info[i]["Target"];
            newConfig.probability = (int)date_info[i]["Change"];
            newConfig.liveTime = (int)date_info[i]["Live_time"];
            newConfig.maxNumber = (int)date_info[i]["Max_number"];
            newConfig.effectMine = (string)date_info[i]["Effect_mine"];
            newConfig.effectEnemy = (string)date_info[i]["Effect_enemy"];
            newConfig.effectScene = (string)date_info[i]["Effect_scene"];
            newConfig.effectTeam = (string)date_info[i]["Effect_team"];
            newConfig.icon = (string)date_info[i]["icon"];
            newConfig.des = (string)date_info[i]["Describe"];
            newConfig.model = (string)date_info[i]["Model"];
            newConfig.item2Id = (int)date_info[i]["Item2_id"];
            // Property_id must be unique in the file, because Dictionary.Add throws on a repeated
            // key.
            m_PropInfo.Add(newConfig.propID, newConfig);
        }
    }
    /// <summary>
    /// 加载超级奖励信息
    /// </summary>
    void loadSuperGiftConfig()
    {
        // Loads super gift rows keyed by id; the Dimensity fields become the gold range and the
        // Crystal fields the diamond range.
        string superGiftConfig = string.Empty;

        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + m_sSuperGiftPath;
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            superGiftConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sSuperGiftPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            superGiftConfig = sr.ReadToEnd();
        }

        if (superGiftConfig == string.Empty)
        {
            Debug.LogError("not found Guide_xinshou.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(superGiftConfig);

        for (int i = 0; i < date_info.Count; i++)
        {
            SuperGiftConfig newConfig = new SuperGiftConfig();
            newConfig.giftID = (int)date_info[i]["id"];
            newConfig.petID = (int)date_info[i]["Pet_id"];
            newConfig.goldMinReward = (int)date_info[i]["Dimensity_min"];
            newConfig.goldMaxReward = (int)date_info[i]["Dimensity_max"];
            newConfig.diamondMinReward = (int)date_info[i]["Crystal_min"];
            newConfig.diamondMaxReward = (int)date_info[i]["Crystal_max"];
            newConfig.ticketNeeded = (int)date_info[i]["Spree_ticket"];
            newConfig.diamondNeeded = (int)date_info[i]["Crystal_consume"];
            newConfig.petWeight = (int)date_info[i]["Pet_weight"];
            newConfig.countDown = (int)date_info[i]["Count_down"];
            m_SuperGiftInfo.Add(newConfig.giftID, newConfig);
        }
    }

    void loadExpendItemConfig()
    {
        // Loads consumables from Item2.json keyed by item_id, with no empty-text check before
        // parsing.
        string expendItemConfig = string.Empty;
        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + m_sExpendItemConfig;
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            expendItemConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sExpendItemConfig);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            expendItemConfig = sr.ReadToEnd();
        }

        JsonData date_info = JsonMapper.ToObject(expendItemConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            ExpendItemConfig newConfig = new ExpendItemConfig();
            newConfig.Id = (int)date_info[i]["item_id"];
            newConfig.Name = (string)date_info[i]["item_name"];
            newConfig.ItemType = (int)date_info[i]["item_type"];
            newConfig.quality = (int)date_info[i]["item_quality"];
            newConfig.BuyType = (int)date_info[i]["buy_type"];
            newConfig.BuyPrice = (int)date_info[i]["buy_price"];
            newConfig.SellType = (int)date_info[i]["sell_type"];
            newConfig.SellPrice = (int)date_info[i]["sell_price"];
            newConfig.Exp = (int)date_info[i]["exp"];
            newConfig.Des = (string)date_info[i]["describe"];
            newConfig.Icon = (string)date_info[i]["icon"];
            // A repeated item_id makes Dictionary.Add throw, so the consumable IDs in the file
            // must be distinct.
            m_ExpendItemConfig.Add(newConfig.Id, newConfig);
        }
    }

    public void loadVipObbelorConfig()
    {
        // Public and with no already-loaded check, so calling it again on the same instance
        // re-adds IDs the dictionary already holds and Dictionary.Add throws.
        string vip_obbelorConfig = string.Empty;
        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + m_sVipObbelorPath;
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            vip_obbelorConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sVipObbelorPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            vip_obbelorConfig = sr.ReadToEnd();
        }

        if (vip_obbelorConfig == string.Empty)
        {
            Debug.LogError("not found Guide_xinshou.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(vip_obbelorConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            VipObbelorConfig newConfig = new VipObbelorConfig();
            newConfig.Content = (string)date_info[i]["Content"];
            newConfig.Crystal = (int)date_info[i]["Crystal"];
            newConfig.Dimensity = (int)date_info[i]["Dimensity"];
            newConfig.IB_Dimensity_add = (int)date_info[i]["IB_Dimensity_add"];
            newConfig.IB_ticket_add = (int)date_info[i]["IB_ticket_add"];
            newConfig.Id = (int)date_info[i]["Id"];
            newConfig.Pet = (int)date_info[i]["Pet"];
            newConfig.RD_Crystal_add = (int)date_info[i]["RD_Crystal_add"];
            newConfig.RD_Dimensity_add = (int)date_info[i]["RD_Dimensity_add"];
            newConfig.Skin_1 = (int)date_info[i]["Skin_1"];
            newConfig.Skin_2 = (int)date_info[i]["Skin_2"];
            newConfig.Star_add = (int)date_info[i]["Star_add"];
            m_VipObbelorInfo.Add(newConfig.Id, newConfig);
        }
    }

    public void loadFirstChargeConfig()
    {
        // Public and unguarded like loadVipObbelorConfig; each row maps Dimensity to gold and
        // Crystal to diamond, keyed by id.
        string first_ChargetConfig = string.Empty;
        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + m_sFirstChargeConfig;
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            first_ChargetConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sFirstChargeConfig);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            first_ChargetConfig = sr.ReadToEnd();
        }

        if (first_ChargetConfig == string.Empty)
        {
            Debug.LogError("not found Guide_xinshou.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(first_ChargetConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            FirstChangeConfig newConfig = new FirstChangeConfig();
            newConfig.id = (int)date_info[i]["id"];
            newConfig.gold = (int)date_info[i]["Dimensity"];
            newConfig.diamond = (int)date_info[i]["Crystal"];
            // The item array is sized from the JSON array length; an empty array gives a
            // zero-length array, not null.
            int amount = date_info[i]["item"].Count;
            newConfig.item = new int[amount];
            for (int j = 0; j < amount; j++)
            {
                newConfig.item[j] = (int)date_info[i]["item"][j];
            }
            m_FirstChargeConfig.Add(newConfig.id, newConfig);
        }
    }
    void loadNewYearRewardConfig()
    {
        // Rows go into a list in file order; each may list several item2 ids.
        string newyeardConfig = string.Empty;
        if (Application.platform == RuntimePlatform.Android)                //如果是安卓
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/" + m_sNewYearRewardPath;
            WWW www = new WWW(filepath);
            while (true)
            {
                if (www.isDone)
                    break;
            }

            newyeardConfig = www.text;
        }
        else
        {
            string filepath = Path.Combine(Application.streamingAssetsPath, m_sNewYearRewardPath);
            StreamReader sr = new StreamReader(filepath);
            if (sr == null)
                return;
            newyeardConfig = sr.ReadToEnd();
        }

        if (newyeardConfig == string.Empty)
        {
            Debug.LogError("not found Newyear_reward.json!");
            return;
        }

        JsonData date_info = JsonMapper.ToObject(newyeardConfig);
        for (int i = 0; i < date_info.Count; i++)
        {
            NewYearRewardConfig config = new NewYearRewardConfig();
            config.m_nID = (int)date_info[i]["id"];
            for (int j = 0; j < date_info[i]["item2"].Count; j++)
            {
                int id = (int)date_info[i]["item2"][j];
                config.m_lItemID.Add(id);
            }

            config.m_nItemRewardID = (int)date_info[i]["item_reward"];
            config.m_nNumber = (int)date_info[i]["number"];
            // reset 0 means false; any other value means true.
            config.m_bReset = (int)date_info[i]["reset"] == 0 ? false : true;
            config.m_nType = (NewYearRewardConfig.REWARD_TYPE)(int)date_info[i]["show_type"];

            m_lNewYearRewardConfig.Add(config);
        }
    }

    /// <summary>
    /// 根据道具ID获得道具图标
    /// </summary>
    /// <param name="id">道具ID</param>
    /// <returns></returns>
    public string GetPropIcon(int id)
    {
        // Returns an empty string when the id is not loaded, since TryGetValue leaves config null
        // and icon keeps its initial value.
        string icon = string.Empty;
        PropConfig config = null;
        m_PropInfo.TryGetValue(id, out config);
        if (config != null)
        {
            icon = config.icon;
        }
        return icon;
    }

    /// <summary>
    /// 根据宝箱ID获得宝箱配置
    /// </summary>
    /// <param name="id">宝箱ID</param>
    /// <returns></returns>
    public ChestRewardConfig GetChestRewardConfig(int id)
    {
        // Linear scan in file order; null when no chest has the id.
        for (int i = 0; i < m_ChestRewardConfigInfo.Count; i++)
        {
            if (m_ChestRewardConfigInfo[i].id == id)
                return m_ChestRewardConfigInfo[i];
        }
        return null;
    }

    /// <summary>
    /// 添加中国地区信息
    /// </summary>
    /// <param name="jd"></param>
    /// <param name="rootLocation"></param>
    void AddChinaLocationInfo(JsonData jd, ChinaLocation rootLocation)
    {
        // Adds one location from jd under rootLocation and recurses into its sub entries.
        if (rootLocation == null)
            return;

        ChinaLocation newLocation = new ChinaLocation();
        newLocation.LocationName = (string)jd["name"];
        // A node with this exact name is left out entirely, together with all of its sub entries.
        if (newLocation.LocationName == "请选择")
            return;

        // Children are attached to newLocation before newLocation is attached to its parent, so
        // each subtree is complete by the time it is linked in.
        if (jd.ContainsKey("sub"))
        {
            for (int i = 0; i < jd["sub"].Count; i++)
            {
                AddChinaLocationInfo(jd["sub"][i], newLocation);
            }
        }
        // IsCity is set only when the row has a type key, and type 0 is the only value that sets
        // it to true.
        if (jd.ContainsKey("type"))
        {
            newLocation.IsCity = ((int)jd["type"]) == 0 ? true : false;
        }
        // Attaches the finished node to its parent; top-level calls attach directly to
        // m_ChinaLoaction.
        rootLocation.AddChildLocation(newLocation);
    }

    /// <summary>
    /// 根据星级获得相应等级配置信息
    /// </summary>
    /// <param name="nStarNum"></param>
    /// <returns></returns>
    public GradeConfig GetGradeConfig(int nStarNum)
    {
        // Returns the first raw grade whose NeedStarNum is above the star count. With raw
        // thresholds 10, 25, 45, a count of 12 gives the grade at index 1.
        for (int i = 0; i < m_GradeInfo.Count; i++)
        {
            if (nStarNum < m_GradeInfo[i].NeedStarNum)
            {
                return m_GradeInfo[i];
            }
        }
        // Star counts at or beyond every threshold get the last grade. Needs at least one grade
        // loaded, because an empty list makes this index -1.
        return m_GradeInfo[m_GradeInfo.Count - 1];
    }
    public GradeConfig GetGradeConfig(int group, int order)
    {
        // Matches on both Group and GroupOrder; null when no grade has that pair.
        for (int i = 0; i < m_GradeInfo.Count; i++)
        {
            if (m_GradeInfo[i].Group == group && m_GradeInfo[i].GroupOrder == order)
            {
                return m_GradeInfo[i];
            }

        }
        return null;
    }
    /// <summary>
    /// 根据等级名获得相应等级配置信息
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public GradeConfig GetGradeConfig(string sGardeName)
    {
        // Exact, case-sensitive match on GradeName; the first match wins.
        for (int i = 0; i < m_GradeInfo.Count; i++)
        {
            if (sGardeName == m_GradeInfo[i].GradeName)
            {
                return m_GradeInfo[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 根据星级获得等级名
    /// </summary>
    /// <param name="nStarNum"></param>
    /// <returns></returns>
    public string GetGradeName(int nStarNum)
    {
        // Same threshold rule as GetGradeConfig(int), returning just the name; with thresholds 10,
        // 25, 45, a count of 0 gives the first grade's name.
        for (int i = 0; i < m_GradeInfo.Count; i++)
        {
            if (nStarNum < m_GradeInfo[i].NeedStarNum)
            {
                return m_GradeInfo[i].GradeName;
            }
        }
        return m_GradeInfo[m_GradeInfo.Count - 1].GradeName;
    }

    /// <summary>
    /// 根据当前等级获得下一个等级的等级名
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public string GetNextGradeName(string sGardeName)
    {
        // Returns the following grade's name when the match is not last.
        for (int i = 0; i < m_GradeInfo.Count; i++)
        {
            if (sGardeName == m_GradeInfo[i].GradeName)
            {
                if (i < m_GradeInfo.Count - 1)
                {
                    return m_GradeInfo[i + 1].GradeName;
                }
            }
        }
        // Reached for the last grade and for names not in the table; both give the last grade's
        // name.
        return m_GradeInfo[m_GradeInfo.Count - 1].GradeName;
    }

    /// <summary>
    /// 根据等级名获得所需星级
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public int GetNeedStarNum(string sGardeName)
    {
        // Returns the raw threshold, i.e. the count at which this grade is left behind; 0 for an
        // unknown name.
        for (int i = 0; i < m_GradeInfo.Count; i++)
        {
            if (sGardeName == m_GradeInfo[i].GradeName)
            {
                return m_GradeInfo[i].NeedStarNum;
            }
        }
        return 0;
    }

    /// <summary>
    /// 根据当前等级获得下一个等级所需星级
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public int GetNextNeedStarNum(string sGardeName)
    {
        // Returns the next grade's raw threshold when the match is not last.
        for (int i = 0; i < m_GradeInfo.Count; i++)
        {
            if (sGardeName == m_GradeInfo[i].GradeName)
            {
                if (i < m_GradeInfo.Count - 1)
                {
                    return m_GradeInfo[i + 1].NeedStarNum;
                }
            }
        }
        // 0 is returned both for the last grade and for unknown names.
        return 0;
    }


    /// <summary>
    /// 根据等级名获得奖杯图标名
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public string GetTrophyIcon(string sGardeName)
    {
        // Empty string for an unknown name.
        for (int i = 0; i < m_GradeInfo.Count; i++)
        {
            if (sGardeName == m_GradeInfo[i].GradeName)
            {
                return m_GradeInfo[i].TrophyIcon;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// 根据当前等级名获得下一个等级的等级奖杯图标名
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public string GetNextTrophyIcon(string sGardeName)
    {
        // Returns the next grade's trophy when the match is not last.
        for (int i = 0; i < m_GradeInfo.Count; i++)
        {
            if (sGardeName == m_GradeInfo[i].GradeName)
            {
                if (i < m_GradeInfo.Count - 1)
                {
                    return m_GradeInfo[i + 1].TrophyIcon;
                }
            }
        }
        // For the last grade a fixed icon name is returned instead of the next trophy; an unknown
        // name yields an empty string.
        if (sGardeName == m_GradeInfo[m_GradeInfo.Count - 1].GradeName)
            return "jb_lv0";

        return string.Empty;
    }

    /// <summary>
    /// 是否是最后一个等级
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public bool IsLastGrade(string sGardeName)
    {
        // Needs at least one grade loaded, because the last entry is read directly.
        if (sGardeName == m_GradeInfo[m_GradeInfo.Count - 1].GradeName)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 根据等级名和排名获得相应等级名次的奖励
    /// </summary>
    /// <param name="sGradeName"></param>
    /// <param name="nRank"></param>
    /// <returns></returns>
    public int GetGradeRanking(string sGradeName, int nRank)
    {
        // The rank lookup is delegated to the matching grade's GetRankingInfo; 0 when no grade has
        // that name.
        for (int i = 0; i < m_GradeInfo.Count; i++)
        {
            if (sGradeName == m_GradeInfo[i].GradeName)
            {
                return m_GradeInfo[i].GetRankingInfo(nRank);
            }
        }

        return 0;
    }

    /// <summary>
    /// 根据星级获得等级标号
    /// </summary>
    /// <param name="nStarNum"></param>
    /// <returns></returns>
    public int GetGradeIndexID(int nStarNum)
    {
        // One-based position: with thresholds 10, 25, 45, a count of 12 gives 2 and a count of 50
        // gives 3 (the list length).
        for (int i = 0; i < m_GradeInfo.Count; i++)
        {
            if (nStarNum < m_GradeInfo[i].NeedStarNum)
            {
                return i + 1;
            }
        }
        return m_GradeInfo.Count;
    }

    /// <summary>
    /// 根据星级获得相应等级配置信息(已校正)
    /// </summary>
    /// <param name="nStarNum"></param>
    /// <returns></returns>
    public GradeConfig GetGradeConfigCorrect(int nStarNum)
    {
        // Scans from the highest corrected threshold down and takes the first one the count
        // reaches. With corrected thresholds 0, 10, 25, a count of 12 gives index 1, the same
        // grade the raw lookup finds for 12.
        for (int i = m_GradeInfo_Correct.Count - 1; i >= 0; i--)
        {
            if (nStarNum >= m_GradeInfo_Correct[i].NeedStarNum)
            {
                return m_GradeInfo_Correct[i];
            }
        }
        // Only a count below the first corrected threshold, which is 0, ends up here, so negative
        // counts get null.
        return null;
    }

	public GradeConfig GetGradeConfigCorrect(int group, int order)
	{
		// Same Group and GroupOrder match as the raw overload, against the corrected copies.
		for (int i = 0; i < m_GradeInfo_Correct.Count; i++)
		{
			if (m_GradeInfo_Correct [i].Group == group && m_GradeInfo_Correct[i].GroupOrder == order)
			{
				return m_GradeInfo_Correct[i];
			}

		}
		return null;
	}
    /// <summary>
    /// 根据等级名获得相应等级配置信息(已校正)
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public GradeConfig GetGradeConfigCorrect(string sGardeName)
    {
        // Exact name match against the corrected copies; null when absent.
        for (int i = 0; i < m_GradeInfo_Correct.Count; i++)
        {
            if (sGardeName == m_GradeInfo_Correct[i].GradeName)
            {
                return m_GradeInfo_Correct[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 根据星级获得等级名(已校正)
    /// </summary>
    /// <param name="nStarNum"></param>
    /// <returns></returns>
    public string GetGradeNameCorrect(int nStarNum)
    {
        // Same downward scan as GetGradeConfigCorrect, returning only the name; empty string for a
        // negative count.
        for (int i = m_GradeInfo_Correct.Count - 1; i >= 0; i--)
        {
            if (nStarNum >= m_GradeInfo_Correct[i].NeedStarNum)
            {
                return m_GradeInfo_Correct[i].GradeName;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// 根据当前等级获得下一个等级的等级名(已校正)
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public string GetNextGradeNameCorrect(string sGardeName)
    {
        // Returns the following grade's name when the match is not last.
        for (int i = 0; i < m_GradeInfo_Correct.Count; i++)
        {
            if (sGardeName == m_GradeInfo_Correct[i].GradeName)
            {
                if (i < m_GradeInfo_Correct.Count - 1)
                {
                    return m_GradeInfo_Correct[i + 1].GradeName;
                }
            }
        }
        // The last grade and unknown names both give the last grade's name; needs a nonempty
        // corrected table.
        return m_GradeInfo_Correct[m_GradeInfo_Correct.Count - 1].GradeName;
    }

    /// <summary>
    /// 根据当前等级获得上一个等级的等级名(已校正)
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public string GetPreGradeNameCorrect(string sGardeName)
    {
        // Returns the previous grade's name when the match is not first.
        for (int i = 0; i < m_GradeInfo_Correct.Count; i++)
        {
            if (sGardeName == m_GradeInfo_Correct[i].GradeName)
            {
                if (i > 0)
                {
                    return m_GradeInfo_Correct[i - 1].GradeName;
                }
            }
        }
        // The first grade and unknown names both give the first grade's name.
        return m_GradeInfo_Correct[0].GradeName;
    }

    /// <summary>
    /// 根据等级名获得所需星级(已校正) 
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public int GetNeedStarNumCorrect(string sGardeName)
    {
        // Returns the corrected threshold, i.e. the count at which this grade is reached; 0 for
        // unknown names, the same value the first grade has.
        for (int i = 0; i < m_GradeInfo_Correct.Count; i++)
        {
            if (sGardeName == m_GradeInfo_Correct[i].GradeName)
            {
                return m_GradeInfo_Correct[i].NeedStarNum;
            }
        }
        return 0;
    }

    /// <summary>
    /// 根据当前等级获得下一个等级所需星级(已校正)
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public int GetNextNeedStarNumCorrect(string sGardeName)
    {
        // Returns the next grade's corrected threshold when the match is not last.
        for (int i = 0; i < m_GradeInfo_Correct.Count; i++)
        {
            if (sGardeName == m_GradeInfo_Correct[i].GradeName)
            {
                if (i < m_GradeInfo_Correct.Count - 1)
                {
                    return m_GradeInfo_Correct[i + 1].NeedStarNum;
                }
            }
        }
        // int.MaxValue for the last grade or an unknown name, so a comparison of a star count
        // against the next threshold never succeeds at the top.
        return int.MaxValue;
    }


    /// <summary>
    /// 根据等级名获得奖杯图标名(已校正)
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public string GetTrophyIconCorrect(string sGardeName)
    {
        // Empty string when no corrected grade has the name.
        for (int i = 0; i < m_GradeInfo_Correct.Count; i++)
        {
            if (sGardeName == m_GradeInfo_Correct[i].GradeName)
            {
                return m_GradeInfo_Correct[i].TrophyIcon;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// 根据当前等级名获得下一个等级的等级奖杯图标名(已校正)
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public string GetNextTrophyIconCorrect(string sGardeName)
    {
        // Returns the following grade's trophy when the match is not last.
        for( int i = 0; i < m_GradeInfo_Correct.Count; ++i)
        {
            if (sGardeName == m_GradeInfo_Correct[i].GradeName)
            {
                if (i < m_GradeInfo_Correct.Count - 1)
                {
                    return m_GradeInfo_Correct[i+1].TrophyIcon;
                }
            }
        }

        // m_GradeInfo.Count - 1 is also the last index of m_GradeInfo_Correct, because the
        // corrected list is built one-to-one from the raw list; for the last grade the fixed icon
        // name is returned.
        if (sGardeName == m_GradeInfo_Correct[m_GradeInfo.Count - 1].GradeName)
            return "jb_lv0";

        return string.Empty;
    }

    /// <summary>
    /// 是否是最后一个等级(已校正)
    /// </summary>
    /// <param name="sGardeName"></param>
    /// <returns></returns>
    public bool IsLastGradeCorrect(string sGardeName)
    {
        // Relies on the same equal-length invariant between the raw and corrected lists to find
        // the last corrected grade.
        if (sGardeName == m_GradeInfo_Correct[m_GradeInfo.Count - 1].GradeName)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 根据等级名和排名获得相应等级名次的奖励(已校正)
    /// </summary>
    /// <param name="sGradeName"></param>
    /// <param name="nRank"></param>
    /// <returns></returns>
    public int GetGradeRankingCorrect(string sGradeName, int nRank)
    {
        // Delegates to the matching corrected grade's GetRankingInfo; its ranking list holds the
        // same values as the raw grade's.
        for( int i = 0; i < m_GradeInfo_Correct.Count; ++i )
        {
            if( sGradeName == m_GradeInfo_Correct[i].GradeName )
            {
                return m_GradeInfo_Correct[i].GetRankingInfo (nRank);
            }
        }

        return 0;
    }

    /// <summary>
    /// 根据星级获得等级标号
    /// </summary>
    /// <param name="nStarNum"></param>
    /// <returns></returns>
    public int GetGradeIndexIDCorrect(int nStarNum)
    {
		// Stays 0 when no threshold is reached, which with a first corrected threshold of 0
		// happens only for negative counts.
		int nIndex = 0;
        // One-based: with corrected thresholds 0, 10, 25, a count of 12 gives 2 and a count of 30
        // gives 3.
        for (int i = m_GradeInfo_Correct.Count - 1; i >= 0; i--)
        {
            if (nStarNum >= m_GradeInfo_Correct[i].NeedStarNum)
            {
                nIndex = i + 1;
				break;
            }
        }
        return nIndex;
    }


    /// <summary>
    /// 根据头像ID获得头像名
    /// </summary>
    /// <param name="nHeadID"></param>
    /// <returns></returns>
    public string GetHeadIconName(int nHeadID)
    {
        // TryGetValue overwrites config whether or not the ID is found.
        HeadConfig config = new HeadConfig();
        if (m_HeadInfo.TryGetValue(nHeadID, out config))
        {
            return config.HeadFileName;
        }
        // Unknown head IDs fall back to this fixed file name.
        return "dragon";
    }

    /// <summary>
    /// 根据头像名获得头像图标ID
    /// </summary>
    /// <param name="nHeadName"></param>
    /// <returns></returns>
    public int GetHeadIconID(string nHeadName)
    {
        // Reverse lookup by file name; if two IDs share a name, whichever the dictionary
        // enumerates first is returned.
        foreach (var iterHead in m_HeadInfo)
        {
            if (nHeadName == iterHead.Value.HeadFileName)
            {
                return iterHead.Key;
            }
        }
        // Unknown names fall back to this fixed ID.
        return 1000;
    }

    /// <summary>
    /// 获得所有头像图标名
    /// </summary>
    /// <returns></returns>
    public List<string> GetAllHeadIconName()
    {
        // Returns null, not an empty list, when no heads are loaded; callers must check for null.
        if(m_HeadInfo.Count <= 0)
        {
            return null;
        }

        List<string> sName = new List<string>();
        foreach(var iter in m_HeadInfo)
        {
            // Skips names already added, so a file name shared by several head IDs appears once.
            if(!sName.Contains(iter.Value.HeadFileName))
            {
                sName.Add(iter.Value.HeadFileName);
            }
        }

        return sName;
    }


    /// <summary>
    /// 根据头像框ID获得头像框名
    /// </summary>
    /// <param name="nHeadFrameID"></param>
    /// <returns></returns>
    public string GetFrameIconName(int nHeadFrameID)
    {
        // TryGetValue overwrites fconfig; unknown frame IDs return the fixed fallback name below.
        FrameConfig fconfig = new FrameConfig();
        if(m_HeadFrameInfo.TryGetValue(nHeadFrameID, out fconfig))
        {
            return fconfig.FrameFileName;
        }
        return "headframe01";
    }
    /// <summary>
    /// 获得消耗品名字
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetExpendItemName(int id)
    {
        // Empty string for an id not in Item2.json.
        if (m_ExpendItemConfig.ContainsKey(id))
        {
            return m_ExpendItemConfig[id].Name;
        }
        return string.Empty;
    }
    /// <summary>
    /// Icon counterpart of GetExpendItemName, also empty on a miss.
    /// </summary>
    public string GetExpendItemIconName(int id)
    {
        if (m_ExpendItemConfig.ContainsKey(id))
        {
            return m_ExpendItemConfig[id].Icon;
        }
        return string.Empty;
    }
    /// <summary>
    /// 根据头像框名获得头像框ID
    /// </summary>
    /// <param name="nHeadFrameName"></param>
    /// <returns></returns>
    public int GetFrameIconID(string nHeadFrameName)
    {
        // Reverse lookup by frame file name; a miss returns the fixed ID below.
        foreach(var iterHeadFrame in m_HeadFrameInfo)
        {
            if(nHeadFrameName == iterHeadFrame.Value.FrameFileName)
            {
                return iterHeadFrame.Key;
            }
        }
        return 2000;
    }

    /// <summary>
    /// 获得所有头像框名
    /// </summary>
    /// <returns></returns>
    public List<string> GetAllFrameIconName()
    {
        // Null instead of an empty list when no frames are loaded; names are deduplicated as in
        // GetAllHeadIconName.
        if (m_HeadFrameInfo.Count <= 0)
        {
            return null;
        }

        List<string> sName = new List<string>();
        foreach (var iter in m_HeadFrameInfo)
        {
            if (!sName.Contains(iter.Value.FrameFileName))
            {
                sName.Add(iter.Value.FrameFileName);
            }
        }

        return sName;
    }

    /// <summary>
    /// 根据宠物ID获得宠物名
    /// </summary>
    /// <param name="nPetID">宠物ID</param>
    /// <returns></returns>
    public string GetPetName(int nPetID)
    {
        // Empty string for an unknown pet ID.
        if (m_PetBaseInfo == null)
            return string.Empty;

        PetBaseInfo petBaseInfo;
        if (m_PetBaseInfo.TryGetValue(nPetID, out petBaseInfo))
        {
            return petBaseInfo.m_sPetName;
        }
        return string.Empty;
    }

    /// <summary>
    /// 根据宠物ID获得模型名
    /// </summary>
    /// <param name="nPetID"></param>
    /// <returns></returns>
    public string GetPetModelName(int nPetID)
    {
        if (m_PetBaseInfo == null)
            return string.Empty;

        PetBaseInfo petBaseInfo;
        if (m_PetBaseInfo.TryGetValue(nPetID, out petBaseInfo))
        {
            return petBaseInfo.m_sModelName;
        }

        return string.Empty;
    }

    /// <summary>
    /// 根据宠物ID获得宠物描述
    /// </summary>
    /// <param name="nPetID">宠物ID</param>
    /// <returns></returns>
    public string GetPetDes(int nPetID)
    {
        if (m_PetBaseInfo == null)
            return string.Empty;

        PetBaseInfo petBaseInfo;
        if (m_PetBaseInfo.TryGetValue(nPetID, out petBaseInfo))
        {
            return petBaseInfo.m_sDesc;
        }

        return string.Empty;
    }

    /// <summary>
    /// 根据宠物ID宠物配置信息
    /// </summary>
    /// <param name="nPetID"></param>
    /// <returns></returns>
    public PetBaseInfo GetPetBaseInfoByID(int nPetID)
    {
        // Returns the shared PetBaseInfo object itself, the same one m_CharPetBaseInfo may hold.
        if (m_PetBaseInfo == null)
            return null;

        PetBaseInfo petBaseInfo;
        if (m_PetBaseInfo.TryGetValue(nPetID, out petBaseInfo))
        {
            return petBaseInfo;
        }

        return null;
    }

    /// <summary>
    /// 根据宠物ID获得宠物头像名
    /// </summary>
    /// <param name="nPetID"></param>
    /// <returns></returns>
    public string GetPetIcon(int nPetID)
    {
        if (m_PetBaseInfo == null)
            return string.Empty;

        PetBaseInfo petBaseInfo;
        if (m_PetBaseInfo.TryGetValue(nPetID, out petBaseInfo))
        {
            return petBaseInfo.m_sIconName;
        }

        return string.Empty;
    }

    public PetBaseInfo GetPetBaseInfoByIndex(int nIndex)
    {
        if (m_PetBaseInfo == null)
            return null;

        // Bounds check first, so indexes outside 0 to Count - 1 return null without walking the
        // values.
        if (nIndex < 0 || nIndex >= m_PetBaseInfo.Count)
            return null;

        int i = 0;
        // Positions follow the order in which the dictionary enumerates its values;
        // GetIndexByPetID counts in the same order, so the two convert back and forth.
        foreach (var iterPetBaseInfo in m_PetBaseInfo.Values)
        {
            if (i == nIndex)
            {
                return iterPetBaseInfo;
            }
            ++i;
        }

        return null;
    }

    /// <summary>
    /// First pet, in dictionary enumeration order, whose model name matches exactly; null
    /// otherwise.
    /// </summary>
    public PetBaseInfo GetPetBaseInfoByModelName(string sModelName)
    {
        if (m_PetBaseInfo == null)
            return null;

        foreach (var iter in m_PetBaseInfo)
        {
            if (iter.Value != null && iter.Value.m_sModelName == sModelName)
            {
                return iter.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Counts positions the same way as GetPetBaseInfoByIndex.
    /// </summary>
    public int GetIndexByPetID(int nPetID)
    {
        int i = 0;

        foreach (var iterPetBaseInfo in m_PetBaseInfo.Values)
        {
            if (nPetID == iterPetBaseInfo.m_nPetID)
            {
                return i;
            }
            ++i;
        }

        // An unknown pet ID returns 0, the same as the first pet's position.
        return 0;
    }

    /// <summary>
    /// Null for an unknown skin ID.
    /// </summary>
    public SkinConfig GetSkinInfo(int nSkinID)
    {
        if (m_SkinInfo == null)
            return null;

        SkinConfig skinConfigTemp;
        if (m_SkinInfo.TryGetValue(nSkinID, out skinConfigTemp))
        {
            return skinConfigTemp;
        }
        return null;
    }

    /// <summary>
    /// Index walk over the skin values in dictionary enumeration order, with out-of-range indexes
    /// returning null.
    /// </summary>
    public SkinConfig GetSkinInfoByIndex(int nIndex)
    {
        if (m_SkinInfo == null)
            return null;

        if (nIndex < 0 || nIndex >= m_SkinInfo.Count)
            return null;

        int i = 0;

        foreach (var iter in m_SkinInfo.Values)
        {
            if (i == nIndex)
            {
                return iter;
            }
            ++i;
        }

        return null;
    }

    /// <summary>
    /// Inverse of GetSkinInfoByIndex; an unknown ID returns 0, the same as the first skin's
    /// position.
    /// </summary>
    public int GetIndexBySkinID(int nSkinID)
    {
        int i = 0;

        foreach (var iter in m_SkinInfo.Values)
        {
            if (nSkinID == iter.SkinID)
            {
                return i;
            }
            ++i;
        }

        return 0;
    }

    /// <summary>
    /// Empty string for an unknown skin ID.
    /// </summary>
    public string GetSkinModelName(int nSkinID)
    {
        if (m_SkinInfo == null)
            return string.Empty;

        SkinConfig skinConfigTemp;
        if (m_SkinInfo.TryGetValue(nSkinID, out skinConfigTemp))
        {
            return skinConfigTemp.ModelName;
        }
        return string.Empty;
    }
    /// <summary>
    /// Returns SkinIcon, the same field GetSkinIcon returns.
    /// </summary>
    public string GetSkinIconName(int nSkinID)
    {
        if (m_SkinInfo == null)
            return string.Empty;

        SkinConfig skinConfigTemp;
        if (m_SkinInfo.TryGetValue(nSkinID, out skinConfigTemp))
        {
            return skinConfigTemp.SkinIcon;
        }
        return string.Empty;
    }

    public string GetSkinName(int nSkinID)
    {
        if (m_SkinInfo == null)
            return string.Empty;

        SkinConfig skinConfigTemp;
        if (m_SkinInfo.TryGetValue(nSkinID, out skinConfigTemp))
        {
            return skinConfigTemp.SkinName;
        }
        return string.Empty;
    }

    /// <summary>
    /// 0 for an unknown skin ID, the same as a skin whose Money is 0.
    /// </summary>
    public int GetSkinMoney(int nSkinID)
    {
        if (m_SkinInfo == null)
            return 0;

        SkinConfig skinConfigTemp;
        if (m_SkinInfo.TryGetValue(nSkinID, out skinConfigTemp))
        {
            return skinConfigTemp.Money;
        }
        return 0;
    }

    /// <summary>
    /// Same result as GetSkinIconName for every ID.
    /// </summary>
    public string GetSkinIcon(int nSkinID)
    {
        if (m_SkinInfo == null)
            return string.Empty;

        SkinConfig skinConfigTemp;
        if (m_SkinInfo.TryGetValue(nSkinID, out skinConfigTemp))
        {
            return skinConfigTemp.SkinIcon;
        }
        return string.Empty;
    }
    /// <summary>
    /// 获取随机名字
    /// </summary>
    /// <returns></returns>
    public string GetRandomName()
    {
        // Joins a random first name and a random last name with no separator; both pick from the
        // lists filled by loadRandNameConfig.
        if (m_RandNameInfo == null)
            return string.Empty;

        return m_RandNameInfo.GetRandFirstName() + m_RandNameInfo.GetRandLastName();
    }

    /// <summary>
    /// 根据地区ID获得省份名
    /// </summary>
    /// <param name="nAreaLocation"></param>
    /// <returns></returns>
    public string GetProvinceName(int nAreaLocation)
    {
        // The area code packs three two-digit indexes: code / 10000 is the province index. For
        // 123456 that is 12.
        if (m_ChinaLoaction == null)
            return string.Empty;

        int nIndex = nAreaLocation / 10000;
        // Negative codes and province indexes beyond the root's children return an empty string.
        if (nAreaLocation < 0 || nIndex < 0 || nIndex >= m_ChinaLoaction.LChildLocationName.Count)
        {
            return string.Empty;
        }
        return m_ChinaLoaction.LChildLocationName[nIndex].LocationName;
    }
    /// <summary>
    /// 根据地区ID获得城市名
    /// </summary>
    public string GetCityName(int nAreaLocation)
    {
        if (m_ChinaLoaction == null)
            return string.Empty;

        // For 123456, nIndex_01 is 12 and nIndex_02 is 34.
        int nIndex_01 = nAreaLocation / 10000;
        int nIndex_02 = nAreaLocation / 100 % 100;
        if (nAreaLocation < 0 || nIndex_01 < 0 || nIndex_01 >= m_ChinaLoaction.LChildLocationName.Count)
        {
            return string.Empty;
        }

        // When the province entry is flagged IsCity, the province's own name is returned as the
        // city and the middle digits are ignored.
        if (m_ChinaLoaction.LChildLocationName[nIndex_01].IsCity)
        {
            return m_ChinaLoaction.LChildLocationName[nIndex_01].LocationName;
        }

        // Otherwise the middle digits select the province's child, and an out-of-range index gives
        // an empty string.
        if (nIndex_02 < 0 || nIndex_02 >= m_ChinaLoaction.LChildLocationName[nIndex_01].LChildLocationName.Count)
        {
            return string.Empty;
        }
        return m_ChinaLoaction.LChildLocationName[nIndex_01].LChildLocationName[nIndex_02].LocationName;
    }
    /// <summary>
    /// 根据地区ID获得区域名
    /// </summary>
    public string GetDistrictName(int nAreaLocation)
    {
        if (m_ChinaLoaction == null)
            return string.Empty;

        // For 123456 the three indexes are 12, 34 and 56.
        int nIndex_01 = nAreaLocation / 10000;
        int nIndex_02 = nAreaLocation / 100 % 100;
        int nIndex_03 = nAreaLocation % 100;
        if (nAreaLocation < 0 || nIndex_01 < 0 || nIndex_01 >= m_ChinaLoaction.LChildLocationName.Count)
        {
            return string.Empty;
        }

        // For a province flagged IsCity, the last two digits index its direct children, skipping
        // the middle level; for 123456 that is child 56 of entry 12.
        if (m_ChinaLoaction.LChildLocationName[nIndex_01].IsCity)
        {
            if (nIndex_03 < 0 || nIndex_03 >= m_ChinaLoaction.LChildLocationName[nIndex_01].LChildLocationName.Count)
                return string.Empty;
            return m_ChinaLoaction.LChildLocationName[nIndex_01].LChildLocationName[nIndex_03].LocationName;
        }

        // For other provinces the middle digits choose the city first; each level's index is
        // range-checked and a failure returns an empty string.
        if (nIndex_02 < 0 || nIndex_02 >= m_ChinaLoaction.LChildLocationName[nIndex_01].LChildLocationName.Count)
        {
            return string.Empty;
        }

        if (nIndex_03 < 0 || nIndex_03 >= m_ChinaLoaction.LChildLocationName[nIndex_01].LChildLocationName[nIndex_02].LChildLocationName.Count)
        {
            return string.Empty;
        }

        // For 123456 this is child 56 of child 34 of entry 12.
        return m_ChinaLoaction.LChildLocationName[nIndex_01].LChildLocationName[nIndex_02].LChildLocationName[nIndex_03].LocationName;
    }

    /// <summary>
    /// 根据位置获得每日任务概要
    /// </summary>
    public DailyTaskConfig GetDailyTaskByIndex(int nIndex)
    {
        // Position is the task's place in DailyTask.json order; out-of-range indexes return null.
        if (m_DailyTaskInfo == null)
            return null;

        if (nIndex < 0 || nIndex >= m_DailyTaskInfo.Count)
            return null;

        return m_DailyTaskInfo[nIndex];
    }

    /// <summary>
    /// 根据ID获得每日任务概要
    /// </summary>
    public DailyTaskConfig GetDailyTaskByID(int nID)
    {
        // Linear scan; the first task with the ID wins.
        if (m_DailyTaskInfo == null)
            return null;

        for (int i = 0; i < m_DailyTaskInfo.Count; i++)
        {
            if (m_DailyTaskInfo[i].DailyTaskID == nID)
            {
                return m_DailyTaskInfo[i];
            }
        }
        return null;
    }

    /// <summary>
    /// True only when the task with this ID has typeid 1; unknown IDs give false.
    /// </summary>
    public bool IsDailyQuest(int nID)
    {
        if(m_DailyTaskInfo == null)
            return false;
        for(int i = 0; i < m_DailyTaskInfo.Count; i++)
        {
            if(m_DailyTaskInfo[i].DailyTaskID == nID)
            {
                return m_DailyTaskInfo[i].typeid == 1;
            }
        }
        return false;
    }
    /// <summary>
    /// 是否包含屏蔽词
    /// </summary>
    /// <param name="sString"></param>
    /// <returns></returns>
    public bool ContainMaskingWord(string sString)
    {
        // Returns true on the first configured word found as a substring, compared ordinally and
        // case-sensitively by string.Contains.
        if (m_lMaskingInfo == null)
            return false;

        for (int i = 0; i < m_lMaskingInfo.Count; i++)
        {
            if (sString.Contains(m_lMaskingInfo[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 替换屏蔽词
    /// </summary>
    public string ReplaceMaskingWord(string sString)
    {
        // Gathers every word present before replacing any, so the check uses the text as given.
        if (m_lMaskingInfo == null)
            return sString;
        List<string> lStrings = new List<string>();
        for (int i = 0; i < m_lMaskingInfo.Count; i++)
        {
            if (sString.Contains(m_lMaskingInfo[i]))
            {
                lStrings.Add(m_lMaskingInfo[i]);
            }
        }

        // Replaces each found word, in Masking.json order, with a run of asterisks of the same
        // length; for a three-character word sReplace grows from "*" to "***". A word that an
        // earlier replacement already starred no longer occurs and is left as is.
        for (int i = 0; i < lStrings.Count; i++)
        {
            string sReplace = "*";
            for (int j = 1; j < lStrings[i].Length; j++)
            {
                sReplace = sReplace.Insert(j, "*");
            }
            sString = sString.Replace(lStrings[i], sReplace);
        }

        return sString;
    }

    /// <summary>
    /// Returns the shop entry at a position in one display type's list, in file order.
    /// </summary>
    public ShopConfig GetShopConfigByIndex(int nType, int nIndex)
    {
        if (m_ShopConfigInfo == null)
            return null;

        // Only type values from DIMENSITY through JEWEL pass; others return null before the
        // dictionary is read.
        if (nType < (int)ShopDisplayType.DIMENSITY || nType > (int)ShopDisplayType.JEWEL)
            return null;

        // Index is range-checked against the chosen list, so out-of-range positions return null.
        if (nIndex < 0 || nIndex >= m_ShopConfigInfo[nType].Count)
            return null;

        int i = 0;

        foreach (var iterStoreConfig in m_ShopConfigInfo[nType])
        {
            if (i == nIndex)
            {
                return iterStoreConfig;
            }
            ++i;
        }

        return null;
    }


    /// <summary>
    /// 根据商品ID获取商品配置
    /// </summary>
    public ShopConfig GetShopConfigByProductID(string sProductID)
    {
        // Searches both display lists for an exact ProductID match; the first hit wins, otherwise
        // null.
        if (m_ShopConfigInfo == null)
            return null;

        foreach (List<ShopConfig> lShopConfig in m_ShopConfigInfo.Values)
        {
            if (lShopConfig != null)
            {
                for (int i = 0; i < lShopConfig.Count; i++)
                {
                    if (lShopConfig[i].ProductID == sProductID)
                    {
                        return lShopConfig[i];
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Picks a food model by mass: a weight equal to foodMass2 gives Foodmodel_2 and one equal to
    /// foodMass3 gives Foodmodel_3, each under the Effects folder.
    /// </summary>
    public string GetSceneFoodModel(int nId, int nWeight)
    {
        if (m_SceneInfo == null || !m_SceneInfo.ContainsKey(nId))
            return null;

        // When foodMass2 and foodMass3 are equal, the second model wins because it is checked
        // first; any other weight, or an unknown scene Id, returns null.
        if (m_SceneInfo[nId].foodMass2 == nWeight)
        {
            return "Effects/" + m_SceneInfo[nId].sFoodModel2;
        }
        else if (m_SceneInfo[nId].foodMass3 == nWeight)
        {
            return "Effects/" + m_SceneInfo[nId].sFoodModel3;
        }

        return null;
    }
}
