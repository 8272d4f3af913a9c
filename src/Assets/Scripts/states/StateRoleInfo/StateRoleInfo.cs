/*
 * Drives the player profile screen, which has three tabs: personal info, pets (called summons
 * here) with their skins, and rank. It can show the local player or, when ToShowFriendId is above
 * zero, another player in read-only form. OnEnter builds the UI, binds a CharacterBaseInfo and
 * sends the town-server character request, then Init wires the tabs and opens the personal tab.
 * Each edit is sent as a POST carrying a Cookie and seq header, and a coroutine checks the JSON
 * "rt" field before it updates local data and calls the matching update method. The static
 * ToShowFriend* fields are set by callers before entry and cleared on leave or return.
 * BattleStatus.allItemRewardID drives the "new" red dots, and IDs are removed from it as the
 * player views each item.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// A SceneState subclass. OnEnter stores the instance in a static field so other states and
/// tutorial code can reach the active profile screen through share.
/// </summary>
public class StateRoleInfo : SceneState
{
    private const string m_sGetChrUrl = "/game/town/getgeneralinfo";
    private const string m_sChangeBattlePetUrl = "/game/town/setbattlepet";
    private const string m_sSetNickNameUrl = "/game/town/setnickname";
    private const string m_sChangePetSkinUrl = "/game/town/setpetskin";
    private const string m_sSetHeadFrameUrl = "/game/town/setheadframe";
    private const string m_sSetSelfDesUrl = "/game/town/setdesc";
    private const string m_sSetLocation = "/game/town/setlocation";
    private const string m_sBuyPetSkin = "/game/town/buypetskin";
    private const string addAttentionUrl = "/game/friend/addattention";
    private const string searchPlayerUrl = "/game/friend/searchplayer";
    private const string m_sGetHeadAndFrame = "/game/town/getitems";
    /// <summary>
    /// Number of head or frame cells shown on one page of the change-head panel. InitMaxPage and
    /// both ShowXxxIconChoice methods slice the name lists in blocks of this size.
    /// </summary>
    private const int kGridNumber = 12;

    /// <summary>
    /// Friend-service paths used by QuestBlack and OnBtnDelBlack. They are built the same way as
    /// the const town paths above.
    /// </summary>
    private string addBanUrl = "/game/friend/addban";
    private string delBanUrl = "/game/friend/removeban";

    /// <summary>
    /// Ten pets per page in ShowPetNextPage. The same value also appears in score conversion and
    /// skin-ID arithmetic in GetCharacterInfoToServer, BuyPetSkinToServer and SetPetSkinToServer,
    /// so changing it affects more than paging.
    /// </summary>
    private const int m_nPetMaxOnePage = 10;
    /// <summary>
    /// Skins shown per page in the skin panel. initSkinInfo, ShowSkinNextPage and setSkinInfo
    /// divide skin positions by this value to get 0-based page numbers.
    /// </summary>
    private const int m_nSkinMaxOnePage = 3;

    /// <summary>
    /// 召唤兽状态
    /// </summary>
    private enum GET_PET_STATUS
    {
        /// <summary>
        /// The integer values of these members are used as indices into m_sStatusSpriteName, so
        /// this order must match the order of that array.
        /// </summary>
        GPS_BATTLE,//召唤兽
        GPS_GET,//获取召唤兽
        GPS_UNGET,//未获取召唤兽

        GPS_MAX,//状态最大数
    }

    /// <summary>
    /// 场景状态：玩家个人信息，召唤兽信息，段位信息
    /// </summary>
    public enum PAGE_STATUS
    {
        /// <summary>
        /// The Status setter dispatches on these values; PS_MAX is never assigned to Status in this
        /// class.
        /// </summary>
        PS_ROLEINFO,//玩家个人信息
        PS_PETINFO,//召唤兽信息
        PS_LEVELINFO,//段位信息

        PS_MAX,//状态最大数
    }

    /// <summary>
    /// 角色 状态切换 静态单体
    /// </summary>
    protected static StateRoleInfo mShare = null;
    /// <summary>
    /// 当前登陆成功的玩家信息
    /// </summary>
    protected CharacterBaseInfo m_CharacterBaseInfo = null;
    /// <summary>
    /// 服务器角色配置信息
    /// </summary>
    protected static ConfigInfoManager m_ConfigInfo = null;

    /// <summary>
    /// 获取服务器角色个人信息的www服务
    /// </summary>
    private WWW m_wwwGetCharacter = null;
    /// <summary>
    /// Request handles are kept in fields because each coroutine reads the same WWW after yielding
    /// on it; starting a second request of the same kind replaces the field.
    /// </summary>
    private WWW mWwwAddAttention = null;
    private WWW m_wwwGetOtherCharacter = null;
    /// <summary>
    /// 更新默认召唤兽的www服务
    /// </summary>
    private WWW m_wwwSetBattlePet = null;
    /// <summary>
    /// 更新昵称的www服务
    /// </summary>
    private WWW m_wwwSetNickName = null;
    /// <summary>
    /// 更新召唤兽皮肤的www服务
    /// </summary>
    private WWW m_wwwSetPetSkin = null;
    /// <summary>
    /// 购买召唤兽皮肤的www服务
    /// </summary>
    private WWW m_wwwBuyPetSkin = null;
    /// <summary>
    /// 更新头像和头像框状态的www服务
    /// </summary>
    private WWW m_wwwSetHeadFrame = null;
    /// <summary>
    /// 提交服务器个性签名的www服务
    /// </summary>
    private WWW m_wwwSetSelfDes = null;
    /// <summary>
    /// 设置服务器地点数据的www服务
    /// </summary>
    private WWW m_wwwSetLocation = null;
    private WWW m_wwwGetHeadAndFrame = null;

    //玩家数据
    /// <summary>
    /// 玩家个人信息界面中头像图标的UISprite
    /// </summary>
    private UISprite m_uiHeadIconSprite = null;
    /// <summary>
    /// 玩家个人信息界面中头像头像框图标的UISprite
    /// </summary>
    private UISprite m_uiHeadFrameIconSprite = null;
    /// <summary>
    /// 玩家个人信息界面中玩家昵称的UILabel
    /// </summary>
    private UILabel m_uilblCharName = null;
    /// <summary>
    /// 玩家个人信息界面中玩家个人简介的UILabel
    /// </summary>
    private UILabel m_uilblDesc = null;
    /// <summary>
    /// 玩家个人信息界面中玩家ID的UILabel
    /// </summary>
    private UILabel m_uiPlayerID = null;
    /// <summary>
    /// 召唤兽获取途径提示
    /// </summary>
    private GameObject m_objGetwayTips = null;
    /// <summary>
    /// 玩家个人信息界面中玩家当前段位的UILabel
    /// </summary>
    private UILabel m_uilblCurrentGrade = null;
    /// <summary>
    /// 玩家个人信息界面中玩家下个段位的UILabel
    /// </summary>
    private UILabel m_uilblNextGrade = null;
    /// <summary>
    /// 玩家个人信息界面中玩家当前段位图标名称的UISprite
    /// </summary>
    private UISprite m_uiCurrentTrophyIcon = null;
    /// <summary>
    /// 玩家个人信息界面中玩家下个段位图标名称的UISprite
    /// </summary>
    private UISprite m_uiNextTrophyIcon = null;
    /// <summary>
    /// 玩家个人信息界面中玩家升级所需颗数的UILabel
    /// </summary>
    private UILabel m_uilblNeedStarToLV = null;
    /// <summary>
    /// 玩家个人信息界面中玩家所在地的UILabel
    /// </summary>
    private UILabel m_uiAreaName = null;

    /// <summary>
    /// Each tab button has an "on" and an "off" sprite. changeStatusButtonSprite shows the "on"
    /// sprite for the current tab and the "off" sprites for the other two.
    /// </summary>
    private UISprite m_uibtnOnRoleStatus = null;
    private UISprite m_uibtnOnPetStatus = null;
    private UISprite m_uibtnOnLevelStatus = null;
    private UISprite m_uibtnOffRoleStatus = null;
    private UISprite m_uibtnOffPetStatus = null;
    private UISprite m_uibtnOffLevelStatus = null;
    /// <summary>
    /// 召唤兽信息界面中召唤兽3D模型的GameObject
    /// </summary>
    private GameObject m_obj3DPetModel = null;
    /// <summary>
    /// 召唤兽信息界面中召唤兽模型的GameObject
    /// </summary>
    private GameObject m_objPetModel = null;
    /// <summary>
    /// 召唤兽信息界面中召唤兽模型阴影的GameObject
    /// </summary>
    private GameObject m_objPetModelShadow = null;
    /// <summary>
    /// Camera under the 3D pet node. ChangePetSkin hides it while the skin panel is open, and
    /// HidePanelChooseSkin shows it again.
    /// </summary>
    private GameObject m_obj3DPetCamera = null;
    /// <summary>
    /// The 2D UI camera found in OnEnter; it becomes the source camera of the pet viewport.
    /// </summary>
    private GameObject m_obj2DCamera = null;
    /// <summary>
    /// 场景状态对象
    /// </summary>
    private PAGE_STATUS m_nStatus;
    /// <summary>
    /// 获取召唤兽的提示窗口对应的UIPanel
    /// </summary>
    private UIPanel m_uiTips = null;
    /// <summary>
    /// 当前玩家对某召唤兽的皮肤预览摄像机
    /// </summary>
    private GameObject m_objPetSkin02Cam;
    /// <summary>
    /// 召唤兽选择界面中召唤兽底座
    /// </summary>
    private GameObject m_objChoosePetModel;
    /// <summary>
    /// 当前玩家正在展示的召唤兽ID
    /// </summary>
    private int m_nCurrentPetID = -1;

    //从好友排行榜，分享栏，组局等处查看好友
    public static int ToShowFriendId = 0;
    /// <summary>
    /// Name, icon and frame of the viewed player. initCharaterInfo copies them into the fresh
    /// CharacterBaseInfo before the server reply arrives, so the header shows them at once.
    /// </summary>
    public static string ToShowFriendName = string.Empty;
    public static int ToShowFriendIcon = 0;
    public static int ToShowFriendFrame = 0;
    /// <summary>
    /// OnBtnReturn passes this value to BattleStatus.StartOptionInFriend before it resets it to 0.
    /// </summary>
    public static int ToShowFriendFrom = 0;//0 不隐藏按钮 1friendrank 2 from niceplay area 3 from RecBattle 4 from team room 5 room team
    /// <summary>
    /// OnMore greys the first option when this is 0, and OnMoreBtn1 then shows an offline tip
    /// instead of inviting.
    /// </summary>
    public static int ToShowFriendState = 0;//0 friend offline 1 frined online
    /// <summary>
    /// When set, OnBtnReturn goes back to the match room, and GetCharacterInfoToServer skips the
    /// LookUpOther panel for the viewed player.
    /// </summary>
    public static bool isFromMatch = false;
    /// <summary>
    /// Makes OnBtnReturn go to the PvE state; the flag is cleared when it is used.
    /// </summary>
    public static bool IsFromStatePve = false;
    /// <summary>
    /// When set, the pets tab opens once the character data has arrived; the flag is cleared when
    /// used.
    /// </summary>
    public static bool ToShowPetInfo = false;
    /// <summary>
    /// When set, GetHeadAndFrameFromServer opens the change-head panel once the owned list is
    /// loaded; the flag is cleared when used.
    /// </summary>
    public static bool IsFromStateHome = false;
    /// <summary>
    /// 打开提示窗口时提示窗口自动关闭计时
    /// </summary>
    private float m_fStartGetwayType = 0f;
    private bool skipnextblack = false;
    //玩家上传文字
    private GameObject m_objwenzi;

    #region BtnAddBlack

    /// <summary>
    /// Handle for the block request started by QuestBlack and read by WwwAddBan.
    /// </summary>
    private WWW mWwwAddBan = null;

    /// <summary>
    /// Handle for the unblock request started by OnBtnDelBlack and read by WWWDelBan.
    /// </summary>
    private WWW mWwwDelBan = null;

    #endregion
    //----------------------------------Area----------------------------------//
    //玩家数据

    //UI相关---------------------------------------------------------------------
    /// <summary>
    /// 玩家信息按钮
    /// </summary>
    private GameObject buttonRole;
    /// <summary>
    /// 切换界面时的半透明遮罩 颜色框
    /// </summary>
    private GameObject frameShadow;
    /// <summary>
    /// 切换界面时的半透明遮罩 头像
    /// </summary>
    private GameObject headShadow;
    /// <summary>
    /// 按钮按下后变灰的红点
    /// </summary>
    private GameObject redPotButtonRoleOn;
    /// <summary>
    /// 按钮未按下时的红点
    /// </summary>
    private GameObject redPotButtonRoleOff;
    /// <summary>
    /// 更换头像中的头像按钮红点
    /// </summary>
    private GameObject redPotButtonChooseHead;
    /// <summary>
    /// 更换头像中头像框按钮红点
    /// </summary>
    private GameObject redPotButtonChooseFrame;
    /// <summary>
    /// 更换完头像后显示头像右下角的红点
    /// </summary>
    private GameObject redPotHeadSculpture;
    /// <summary>
    /// 本人信息界面
    /// </summary>
    private GameObject roleInfo;
    /// <summary>
    /// 选择头像框界面
    /// </summary>
    private GameObject panelChangeHead;
    /// <summary>
    /// 玩家信息面板是否初始化标记
    /// </summary>
    private bool initRoleInfo = false;
    /// <summary>
    /// 更换头像和头像框面板是否初始化标记
    /// </summary>
    private bool initHeadSculpture = false;
    /// <summary>
    /// 头像UI模板
    /// </summary>
    private GameObject templateHead;
    /// <summary>
    /// 头像框UI模板
    /// </summary>
    private GameObject templateFrame;
    /// <summary>
    /// 放置头像和头像框的UIGrid
    /// </summary>
    private GameObject uiGridInRoleInfo;

    /// <summary>
    /// IDs of heads and frames the viewed player owns. They are filled only by
    /// GetHeadAndFrameFromServer and cleared in OnLeave. A cell whose ID is missing here is drawn
    /// grey and labelled not-owned, and selecting it sends nothing.
    /// </summary>
    private List<int> headList = new List<int>();
    private List<int> frameList = new List<int>();
    /// <summary>
    /// Pending values sent to the server. The response coroutines copy them into CharacterBaseInfo
    /// only when rt is 0, so a failed request leaves the stored name and description unchanged.
    /// </summary>
    private string m_sNickName = string.Empty;
    private string m_sSelfDes = string.Empty;
    /// <summary>
    /// The three tab root panels. Init adds each once, and HideAllInfos deactivates them before a
    /// tab is shown.
    /// </summary>
    private List<GameObject> infos = new List<GameObject>();
    /// <summary>
    /// Head or frame cells created for the current page. Each page draw destroys and rebuilds them,
    /// and SelectXxxSprite scans them to move the highlight.
    /// </summary>
    private List<GameObject> templates = new List<GameObject>();
    /// <summary>
    /// 判断是更换头像还是更换头像框的标记
    /// </summary>
    private bool isFrameChoice = false;
    /// <summary>
    /// 1-based page number, shared by the head list and the frame list. InitHeadIconChoice,
    /// InitFrameIconChoice and HidePanelHead reset it to 1.
    /// </summary>
    private int currentPage = 1;
    private int headMaxPage = 1;
    /// <summary>
    /// Stay 1 unless InitMaxPage finds more than kGridNumber entries.
    /// </summary>
    private int frameMaxPage = 1;
    /// <summary>
    /// 显示更换头像和头像框时界面当前页数的Label
    /// </summary>
    private UILabel showPage;
    /// <summary>
    /// 昵称输入框UIInput
    /// </summary>
    private UIInput nameInput;
    /// <summary>
    /// 个人简介输入框UIInput
    /// </summary>
    private UIInput selfDes;
    /// <summary>
    /// Province, city and district dropdowns, read from Area/PopList in ShowRoleInfo. They are made
    /// non-clickable in friend view.
    /// </summary>
    private UIPopupList m_popList1;
    private UIPopupList m_popList2;
    private UIPopupList m_popList3;
    /// <summary>
    /// Indices into the location tree. -1 means nothing is chosen; the DoUpdate handlers reset the
    /// lower levels to 0 when an upper choice changes.
    /// </summary>
    private int m_nProvinceIndex = -1;
    private int m_nCityIndex = -1;
    private int m_nDistrictIndex = -1;

    private UIPopupList m_moreOption;
    private GameObject buttonPet;
    private GameObject redPotButtonPetOn;
    private GameObject redPotButtonPetOff;
    private GameObject petInfo;
    /// <summary>
    /// 召唤兽界面是否初始化标记
    /// </summary>
    private bool initPetInfo = false;
    /// <summary>
    /// 召唤兽界面下更换模型的界面是否初始化标记
    /// </summary>
    private bool initPetModel = false;
    /// <summary>
    /// Skin selection panel under the pets tab. ChangePetSkin opens it and HidePanelChooseSkin
    /// closes it.
    /// </summary>
    private GameObject panelChoosePetModel;
    /// <summary>
    /// 召唤兽列表中召唤兽UI模板
    /// </summary>
    private GameObject m_objPetTemplateItem = null;
    /// <summary>
    /// 放置召唤兽列表的UIGrid
    /// </summary>
    private GameObject m_objUIGridInPetInfo = null;
    /// <summary>
    /// 选择召唤兽后变灰的按钮
    /// </summary>
    private GameObject m_objButtonToBattle = null;
    /// <summary>
    /// 召唤兽是否上阵标记的GameObject
    /// </summary>
    private GameObject m_objBattleStatus = null;
    /// <summary>
    /// 召唤兽皮肤列表中UI模板
    /// </summary>
    private GameObject m_objPetSkinTemplateItem = null;
    /// <summary>
    /// 放置召唤兽皮肤列表的UIGrid
    /// </summary>
    private GameObject m_objUIGridInPetSkin = null;
    /// <summary>
    /// 维持召唤兽皮肤模型GameObject的列表
    /// </summary>
    private List<GameObject> skinObjList = new List<GameObject>();
    /// <summary>
    /// 维护召唤兽列表的数据，和UI数据排序规则是一致的
    /// </summary>
    private List<PetBaseInfo> petInfos = new List<PetBaseInfo>();
    /// <summary>
    /// 召唤兽列表当前页
    /// </summary>
    private int m_nPetCurrentPage = 0;
    /// <summary>
    /// 玩家选中的召唤兽在列表中的位置
    /// </summary>
    private int m_nChoosePetIndex = 0;
    /// <summary>
    /// 0-based page of the skin list; setSkinInfo starts drawing at this page times
    /// m_nSkinMaxOnePage.
    /// </summary>
    private int m_nSkinCurrentPage = 0;
    /// <summary>
    /// 维持玩家选中的召唤兽皮肤在列表中的位置
    /// </summary>
    private int m_nChooseSkinIndex = 0;
    /// <summary>
    /// 维持玩家购买的召唤兽皮肤索引
    /// </summary>
    private int m_nBuySkinIndex;
    /// <summary>
    /// 皮肤列表当前页数
    /// </summary>
    private UILabel m_uiSkinListShowPage = null;

    /// <summary>
    /// Tab button and root panel of the rank page.
    /// </summary>
    private GameObject buttonLevel;
    private GameObject levelInfo;
    /// <summary>
    /// 段位界面是否初始化标记
    /// </summary>
    private bool initLevelInfo = false;
    /// <summary>
    /// 段位界面下的详细介绍界面
    /// </summary>
    private GameObject panelLevelDes;

    /// <summary>
    /// Status tag sprite names, indexed by the GET_PET_STATUS values: battle, owned and not owned.
    /// </summary>
    private string[] m_sStatusSpriteName = new string[] { "chuzhanbiaoqian", "weichuzhan", "weihuodebiaoqian" };

    /// <summary>
    /// Runs before OnEnter. Because m_ConfigInfo is static, the first instance creates it and later
    /// instances reuse it.
    /// </summary>
    protected virtual void Awake()
    {
        if (m_ConfigInfo == null)
        {
            m_ConfigInfo = new ConfigInfoManager();
        }
    }

    /// <summary>
    /// 角色 状态切换 静态单体
    /// </summary>
    public static StateRoleInfo share
    {
        // Returns the instance stored by OnEnter; it is null until the state has been entered
        // once.
        get
        {
            return mShare;
        }
    }

    /// <summary>
    /// 获取当前登陆成功的角色个人信息
    /// </summary>
    public CharacterBaseInfo CharacterBaseInfo
    {
        // In own view this is the same object as BattleStatus.mSelfCharacterBaseInfo, so edits
        // made here also update the global copy; in friend view it is a separate instance.
        get
        {
            return m_CharacterBaseInfo;
        }
        set
        {
            m_CharacterBaseInfo = value;
        }
    }

    /// <summary>
    /// 服务器角色配置信息 静态对象
    /// </summary>
    public static ConfigInfoManager ConfigInfo
    {
        // Created on first use, so callers never get null even if Awake has not run yet.
        get
        {
            if (m_ConfigInfo == null)
            {
                m_ConfigInfo = new ConfigInfoManager();
            }
            return m_ConfigInfo;
        }
        set
        {
            m_ConfigInfo = value;
        }
    }

    /// <summary>
    /// 获取或设置角色当前场景状态
    /// </summary>
    public PAGE_STATUS Status
    {
        get
        {
            return m_nStatus;
        }
        // Every assignment refreshes the tab sprites and then redraws the page for the new value,
        // even when the value is unchanged. This is how ShowXxxInfo and the character response
        // repaint the visible tab.
        set
        {
            m_nStatus = value;
            changeStatusButtonSprite();
            if (m_nStatus == PAGE_STATUS.PS_ROLEINFO)
            {
                updateRoleInfo();
            }
            else if (m_nStatus == PAGE_STATUS.PS_PETINFO)
            {
                updatePetInfo();
            }
            else if (m_nStatus == PAGE_STATUS.PS_LEVELINFO)
            {
                updateLevelInfo();
            }
        }
    }

    /// <summary>
    /// 场景进入
    /// </summary>
    public override void OnEnter()
    {
        // Must be set first so code reached from CreateUI and Init can use share.
        mShare = this;
        // Builds the UI root and finds the header widgets that the update methods null-check
        // later.
        CreateUI();
        // Friend view starts from an empty CharacterBaseInfo that initCharaterInfo seeds and the
        // server reply fills; own view binds the global self info.
        if(ToShowFriendId > 0)
        {
            m_CharacterBaseInfo = new CharacterBaseInfo();
        }
        else
        {
            this.CharacterBaseInfo = BattleStatus.mSelfCharacterBaseInfo;
        }
        // Starts the character request without waiting. Init below draws the screen with current
        // values, and GetCharacterInfoToServer redraws it when data arrives.
        initCharaterInfo();
        // Init sets m_nChoosePetIndex to the battle pet's index, so the lookup below finds that
        // pet's config when one exists.
        Init();
        PetBaseInfo petInfo = ConfigInfoManager.CfgInfoMgr.GetPetBaseInfoByIndex(m_nChoosePetIndex);
        if (petInfo != null)
        {
            changePetModel(petInfo.m_nPetID);
        }
        else
        {
            // Fallback when no config entry is found by index: show the model for the stored
            // battle pet ID.
            changePetModel(this.CharacterBaseInfo.m_nBattlePet);
        }

        m_obj2DCamera = GenericHelper.FindChildByName(StateManager.share.gui_2d_root, "Camera_2d");

        if (m_obj3DPetModel != null)
        {//避免 没有初始化 UI  导致 摄像机得不到正常的引用
            Camera cameramodel = m_obj3DPetModel.GetComponentInChildren<Camera>();
            if (cameramodel != null)
            {
                // Pointing the 3D camera's UIViewport at the 2D camera keeps the pet render inside
                // its UI frame.
                UIViewport viewport = cameramodel.GetComponent<UIViewport>();
                if (viewport != null && m_obj2DCamera != null && m_obj2DCamera.GetComponent<Camera>())
                {
                    viewport.sourceCamera = m_obj2DCamera.GetComponent<Camera>();
                }
            }
        }
    }

    /// <summary>
    /// 场景休眠
    /// </summary>
    public override void OnLeave()
    {
        // Order of teardown: destroy the page cells, clear the owned lists, refresh the coin
        // display, reset the viewed-player statics, destroy the cloned templates, then unload
        // assets.
        base.OnLeave();
        foreach (GameObject item in templates)
        {
            Destroy(item);
        }
        templates.Clear();
        headList.Clear();
        frameList.Clear();
        if (StateCommon.share != null)
        {
            StateCommon.share.UpdateCoinAndDimond();
        }
        // Clearing these makes the next entry default to the player's own profile unless a caller
        // sets them again.
        ToShowFriendId = 0;
        ToShowFriendName = string.Empty;
        ToShowFriendIcon = 0;
        ToShowFriendFrame = 0;
        // These two templates are clones made with Instantiate in ShowPetInfo and ChangePetSkin.
        // The scene copies stay untouched, and the clones are destroyed here.
        if (m_objPetTemplateItem != null)
        {
            UnityEngine.Object.DestroyImmediate(m_objPetTemplateItem);
        }
        if (m_objPetSkinTemplateItem != null)
        {
            UnityEngine.Object.DestroyImmediate(m_objPetSkinTemplateItem);
        }
        // Releases loaded resources and asset bundles, including pet and skin models loaded by
        // changePetModel and setSkinInfo.
        ResManager.UnloadAllAssets();
        AssetBundleManager.Get().UnloadAll();

        RemoveChildren();
    }

    /// <summary>
    /// 提交昵称输入
    /// </summary>
    public void CheckInputName()
    {
        //查看他人时不需要上传
        if (ToShowFriendId > 0)
            return;

        // A request is sent only if the input is non-empty, differs from the current name and a
        // session exists. Submitting an unchanged name does nothing.
        if (nameInput.value != string.Empty && nameInput.value != this.CharacterBaseInfo.m_sCharacterName
           && GameEntry.m_sSession != string.Empty)
        {
            // A name that contains a blocked word is reverted to the stored name and nothing is
            // sent.
            if (ConfigInfoManager.CfgInfoMgr.ContainMaskingWord(nameInput.value))
            {
                nameInput.value = this.CharacterBaseInfo.m_sCharacterName;
                MessageBox.Create(StaticString.HasMaskingWord, StaticString.yes);

                return;
            }

            // Every request in this class sends the session as Cookie plus a seq value; the
            // post-increment gives each request a distinct sequence number.
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            // Kept in a field because SetNickNameToServer applies it only after a success reply.
            m_sNickName = nameInput.value;
            // Form body "name=<value>", encoded as UTF-8; the value is added as typed, without
            // escaping.
            string str = "name=" + m_sNickName;
            var encoding = new System.Text.UTF8Encoding();
            byte[] bsContent = encoding.GetBytes(str);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sSetNickNameUrl;
            m_wwwSetNickName = new WWW(url, bsContent, headers);
            StartCoroutine(SetNickNameToServer());
        }
    }

    /// <summary>
    /// Same flow as CheckInputName for the self-description. The body is "desc=&lt;value&gt;", and
    /// SetSelfDesToServer stores the text on success.
    /// </summary>
    private void CheckInputSelfDes()
    {
        //查看他人时不需要上传
        if (ToShowFriendId > 0)
            return;

        if (selfDes.value != string.Empty && selfDes.value != this.CharacterBaseInfo.m_sDesc
           && GameEntry.m_sSession != string.Empty)
        {
            if (ConfigInfoManager.CfgInfoMgr.ContainMaskingWord(selfDes.value))
            {
                selfDes.value = this.CharacterBaseInfo.m_sDesc;
                MessageBox.Create(StaticString.HasMaskingWord, StaticString.yes);

                return;
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            m_sSelfDes = selfDes.value;
            string sBody = "desc=" + m_sSelfDes;
            var encoding = new System.Text.UTF8Encoding();
            byte[] bsContent = encoding.GetBytes(sBody);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sSetSelfDesUrl;
            m_wwwSetSelfDes = new WWW(url, bsContent, headers);
            StartCoroutine(SetSelfDesToServer());
        }
    }

    /// <summary>
    /// 创建角色场景
    /// </summary>
    private void CreateUI()
    {
        // Loads the prefab root and caches header widgets. These lookups run before Init, so the
        // update methods find them ready.
        CreateUIRoot("ui_scene_roleInfo");
        //玩家数据
        GameObject HeadSculpture = GenericHelper.FindChildByName(mUIRoot, "HeadSculpture", true);
        m_uiHeadIconSprite = GenericHelper.FindChildWidgetByName<UISprite>(HeadSculpture, "HeadIcon", true);
        m_uiHeadFrameIconSprite = GenericHelper.FindChildWidgetByName<UISprite>(HeadSculpture, "HeadFrameIcon", true);
        redPotHeadSculpture = GenericHelper.FindChildByName(HeadSculpture, "RedPot", true);
        GameObject allInfo = GenericHelper.FindChildByName(mUIRoot, "AllInfo", true);
        m_uilblCharName = GenericHelper.FindChildWidgetByName<UILabel>(allInfo, "Name", true);
        // In friend view the name label's collider is turned off so its input field cannot take
        // focus.
        if (ToShowFriendId > 0)
        {
            //Disable the collider for UIInput 
            BoxCollider collider = m_uilblCharName.gameObject.GetComponent<BoxCollider>();
            collider.enabled = false;
        }
        m_uilblDesc = GenericHelper.FindChildWidgetByName<UILabel>(allInfo, "SelfDescription", true);
        m_uiPlayerID = GenericHelper.FindChildWidgetByName<UILabel>(allInfo, "PlayerID", true);

        GameObject currentLevel = GenericHelper.FindChildByName(mUIRoot, "CurrentLevel", true);
        m_uilblCurrentGrade = GenericHelper.FindChildWidgetByName<UILabel>(currentLevel, "Level", true);
        m_uiCurrentTrophyIcon = GenericHelper.FindChildWidgetByName<UISprite>(currentLevel, "SpriteTrophy", true);

        GameObject nextLevel = GenericHelper.FindChildByName(mUIRoot, "NextLevel", true);
        m_uilblNextGrade = GenericHelper.FindChildWidgetByName<UILabel>(nextLevel, "Level", true);
        m_uiNextTrophyIcon = GenericHelper.FindChildWidgetByName<UISprite>(nextLevel, "SpriteTrophy", true);

        GameObject levelInfo = GenericHelper.FindChildByName(mUIRoot, "LevelInfo", true);
        m_uilblNeedStarToLV = GenericHelper.FindChildWidgetByName<UILabel>(levelInfo, "Arrow", true);

        GameObject petInfo = GenericHelper.FindChildByName(mUIRoot, "PetInfo", true);
        m_obj3DPetModel = GenericHelper.FindChildByName(petInfo, "3DPetModel", false);
        m_obj3DPetCamera = GenericHelper.FindChildByName(m_obj3DPetModel, "PetCamera", false);
        GameObject uiUnlock = GenericHelper.FindChildByName(petInfo, "Tips", true);
        // The unlock tips panel starts hidden; ConfirmTips closes it again.
        m_uiTips = uiUnlock.GetComponent<UIPanel>();
        m_uiTips.gameObject.SetActive(false);
        GameObject oConfirmButton = GenericHelper.FindChildByName(uiUnlock, "Confirm", true);
        GenericHelper.NGUIOnClickSound(oConfirmButton, ConfirmTips, "sound_001");

        // The how-to-get label starts hidden. ChoosePetIcon shows it for unowned pets, and
        // FixedUpdate hides it after the countdown.
        m_objGetwayTips = GenericHelper.FindChildByName(petInfo, "Label_2", true);
        if (m_objGetwayTips != null)
        {
            m_objGetwayTips.SetActive(false);
        }
        //玩家上传文字
        m_objwenzi = GenericHelper.FindChildByName(mUIRoot, "wenzi", true);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        // Clears the tab list and the lazy-init flags, so each entry binds the tab panels again.
        Reset();
        //向按钮绑定处理函数
        GameObject buttonReturn = GenericHelper.FindChildByName(mUIRoot, "ButtonReturn");
        GenericHelper.NGUIOnClickSound(buttonReturn, OnBtnReturn, "sound_001");

        buttonRole = GenericHelper.FindChildByName(mUIRoot, "ButtonRole");
        m_uibtnOnRoleStatus = GenericHelper.FindChildWidgetByName<UISprite>(buttonRole, "btn_on");
        m_uibtnOffRoleStatus = GenericHelper.FindChildWidgetByName<UISprite>(buttonRole, "btn_off");
        redPotButtonRoleOn = GenericHelper.FindChildByName(m_uibtnOnRoleStatus.gameObject, "RedPot", true);
        redPotButtonRoleOff = GenericHelper.FindChildByName(m_uibtnOffRoleStatus.gameObject, "RedPot", true);
        GenericHelper.NGUIOnClickSound(buttonRole, ShowRoleInfo, "sound_001");
        roleInfo = GenericHelper.FindChildByName(mUIRoot, "RoleInfo", true);
        // The Contains guard keeps each panel in infos once, even if Init runs again without Reset
        // having cleared it.
        if (!infos.Contains(roleInfo))
        {
            infos.Add(roleInfo);
        }

        buttonPet = GenericHelper.FindChildByName(mUIRoot, "ButtonPet");
        m_uibtnOnPetStatus = GenericHelper.FindChildWidgetByName<UISprite>(buttonPet, "btn_on");
        m_uibtnOffPetStatus = GenericHelper.FindChildWidgetByName<UISprite>(buttonPet, "btn_off");
        redPotButtonPetOn = GenericHelper.FindChildByName(m_uibtnOnPetStatus.gameObject, "RedPot", true);
        redPotButtonPetOff = GenericHelper.FindChildByName(m_uibtnOffPetStatus.gameObject, "RedPot", true);
        GenericHelper.NGUIOnClickSound(buttonPet, ShowPetInfo, "sound_001");
        petInfo = GenericHelper.FindChildByName(mUIRoot, "PetInfo", true);
        if (!infos.Contains(petInfo))
        {
            infos.Add(petInfo);
        }

        buttonLevel = GenericHelper.FindChildByName(mUIRoot, "ButtonLevel");
        m_uibtnOnLevelStatus = GenericHelper.FindChildWidgetByName<UISprite>(buttonLevel, "btn_on");
        m_uibtnOffLevelStatus = GenericHelper.FindChildWidgetByName<UISprite>(buttonLevel, "btn_off");
        GenericHelper.NGUIOnClickSound(buttonLevel, ShowLevelInfo, "sound_001");
        levelInfo = GenericHelper.FindChildByName(mUIRoot, "LevelInfo", true);
        if (!infos.Contains(levelInfo))
        {
            infos.Add(levelInfo);
        }

        // Assigning Status draws the personal tab through the setter before the remaining fields
        // are set.
        Status = PAGE_STATUS.PS_ROLEINFO;
        m_nCurrentPetID = -1;
        m_nPetCurrentPage = 0;
        // Index of the current battle pet in the config order; OnEnter, updatePetInfo and
        // ShowPetItemList read or reset it.
        m_nChoosePetIndex = ConfigInfoManager.CfgInfoMgr.GetIndexByPetID(this.CharacterBaseInfo.m_nBattlePet);
        //求数值
        InitMaxPage();
        InitFirstPage();
        if (ToShowFriendId > 0)
        {
            m_objwenzi.SetActive(false);
        }
    }
    /// <summary>
    /// 初始化玩家强制打开第一个界面时，红点的处理
    /// </summary>
    private void InitFirstPage()
    {
        // Turns on the pets-tab red dots if any unviewed reward ID lies in the pet range
        // [StaticInt.PetID, StaticInt.HeadID). Dots are never shown when viewing another player.
        foreach (int item in BattleStatus.allItemRewardID)
        {
            if (item >= StaticInt.PetID && item < StaticInt.HeadID)//如果有新弹出的召唤兽
            {
                if (ToShowFriendId == 0)
                {
                    redPotButtonPetOn.SetActive(true);
                    redPotButtonPetOff.SetActive(true);
                }
                break;
            }
        }
        // Same check for heads and frames together, range [StaticInt.HeadID, StaticInt.propID). It
        // also lights the dot on the avatar.
        foreach (int item in BattleStatus.allItemRewardID)
        {
            if (item >= StaticInt.HeadID && item < StaticInt.propID)//如果有新获取的头像头像框
            {
                if (ToShowFriendId == 0)
                {
                    redPotButtonRoleOn.SetActive(true);
                    redPotButtonRoleOff.SetActive(true);
                    redPotHeadSculpture.SetActive(true);
                }
                break;
            }
        }
        // Opens the personal tab; the clicked-object argument is not used, so null is passed.
        ShowRoleInfo(null);
    }
    /// <summary>
    /// Handles the block request. On rt 0 it shows a toast and switches the "more" menu's second
    /// button to the unblock text, which OnMoreBtn2 compares to pick its next action.
    /// </summary>
    private IEnumerator WwwAddBan()
    {
        yield return mWwwAddBan;
        if (mWwwAddBan.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwAddBan.error);
        }
        else
        {
            // An empty or null body produces no feedback and leaves the button text as it was.
            if ((mWwwAddBan.text != null) && (mWwwAddBan.text != string.Empty))
            {
                JsonData jd = JsonMapper.ToObject(mWwwAddBan.text);
                if (GameEntry.CheckLoginAnotherPlace(jd))
                    yield break;
                int rt = (int)jd["rt"];

                if (rt == 0)
                {
                    TipsBox.Create(StaticString.addblackok, 1.0f);
                    //更改按钮名
                    GameObject uimore = GenericHelper.FindChildByName(mUIRoot, "ui_tips_3", true);
                    GameObject more_btn2 = GenericHelper.FindChildByName(uimore, "btn_2", true);
                    UILabel labelmorebtn2 = GenericHelper.FindChildWidgetByName<UILabel>(more_btn2, "Label", true);
                    labelmorebtn2.text = StaticString.delfromblack;
                }
            }
        }
    }

    /// <summary>
    /// Handles the unblock request. Any reply that parses and passes the login check gets the
    /// success toast and has the label switched back to "add to block list".
    /// </summary>
    private IEnumerator WWWDelBan()
    {
        yield return mWwwDelBan;
        if (mWwwDelBan.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwDelBan.error);
        }
        else
        {
            JsonData jd = JsonMapper.ToObject(mWwwDelBan.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;

            TipsBox.Create(StaticString.delblackok, 1.0f);
            GameObject uimore = GenericHelper.FindChildByName(mUIRoot, "ui_tips_3", true);
            GameObject more_btn2 = GenericHelper.FindChildByName(uimore, "btn_2", true);
            UILabel labelmorebtn2 = GenericHelper.FindChildWidgetByName<UILabel>(more_btn2, "Label", true);
            labelmorebtn2.text = StaticString.add2black;
        }
    }

    /// <summary>
    /// 重置状态参数值
    /// </summary>
    private void Reset()
    {
        // Empties the cached lists and clears every lazy-init flag, so ShowXxxInfo binds its
        // widgets again on first use.
        infos.Clear();
        skinObjList.Clear();
        petInfos.Clear();
        initRoleInfo = false;
        initHeadSculpture = false;
        initPetInfo = false;
        initPetModel = false;
        initLevelInfo = false;
    }
    /// <summary>
    /// 隐藏上方切换的所有界面
    /// </summary>
    private void HideAllInfos()
    {
        // Only active panels are deactivated.
        foreach (GameObject item in infos)
        {
            if (item.activeInHierarchy)
            {
                item.SetActive(false);
            }
        }
        // petInfos is emptied on every tab switch. setSkinInfo and ChoosePetIcon index this list,
        // so they rely on ShowPetItemList having refilled it.
        petInfos.Clear();
    }

    /// <summary>
    /// 返回状态
    /// </summary>
    /// <param name="go"></param>
    private void OnBtnReturn(GameObject go)
    {
        // Coming from a match takes priority; it returns to the match room and skips the friend
        // and PvE routes.
        if (isFromMatch)
        {
            isFromMatch = false;
            StateMainCity.share.ToMatchRoom();
            m_CharacterBaseInfo = null;
            return;
        }
        // Friend view clears the viewed-player statics and tells the friend screen where the visit
        // started from before going back to it.
        if (ToShowFriendId > 0)
        {
            ToShowFriendId = 0;
            ToShowFriendName = string.Empty;
            ToShowFriendIcon = 0;
            ToShowFriendFrame = 0;
            BattleStatus.StartOptionInFriend = ToShowFriendFrom;
            ToShowFriendFrom = 0;
            ToFriend(go);
        }
        else if (IsFromStatePve)
        {
            IsFromStatePve = false;
            ToPve();
        }
        else
        {
            ToMainCity(go);
        }
        // Drops the reference so the next OnEnter binds fresh data.
        m_CharacterBaseInfo = null;
    }

    /// <summary>
    /// Going back to the main city also calls setLocationInfo with the location chosen in the
    /// dropdowns.
    /// </summary>
    private void ToMainCity(GameObject go)
    {
        StateMainCity.share.ToNull(true);
        setLocationInfo(go);
    }

    private void ToFriend(GameObject go)
    {
        StateMainCity.share.ToFriend();
    }

    private void ToPve()
    {
        StateMainCity.share.ToPve();
    }

    //求数据
    private void InitMaxPage()
    {
        // Page count is the ceiling of count divided by kGridNumber, for example 25 heads give
        // 25/12 = 2 with remainder 1, so 3 pages. With 12 or fewer entries the field keeps its
        // default of 1.
        List<string> headNameList = ConfigInfoManager.CfgInfoMgr.GetAllHeadIconName();
        if (headNameList.Count > kGridNumber)
        {
            headMaxPage = (headNameList.Count % kGridNumber == 0) ? (headNameList.Count / kGridNumber) : (headNameList.Count / kGridNumber + 1);
        }
        List<string> frameNameList = ConfigInfoManager.CfgInfoMgr.GetAllFrameIconName();
        if (frameNameList.Count > kGridNumber)
        {
            frameMaxPage = (frameNameList.Count % kGridNumber == 0) ? (frameNameList.Count / kGridNumber) : (frameNameList.Count / kGridNumber + 1);
        }
    }

    /// <summary>
    /// 显示玩家个人信息界面
    /// </summary>
    /// <param name="go"></param>
    private void ShowRoleInfo(GameObject go)
    {
        // Hides the other tabs, then binds the personal widgets once per entry; later calls only
        // show the panel and reassign Status.
        HideAllInfos();
        roleInfo.SetActive(true);
        if (!initRoleInfo)
        {
            initRoleInfo = true;
            GameObject HeadSculpture = GenericHelper.FindChildByName(roleInfo, "HeadSculpture", false);
            panelChangeHead = GenericHelper.FindChildByName(roleInfo, "PanelChangeHead", true);
            uiGridInRoleInfo = GenericHelper.FindChildByName(roleInfo, "UIGrid", true);
            templateHead = GenericHelper.FindChildByName(uiGridInRoleInfo, "Template_Item", true);
            templateFrame = GenericHelper.FindChildByName(uiGridInRoleInfo, "Template_ItemFrame", true);
            showPage = GenericHelper.FindChildWidgetByName<UILabel>(panelChangeHead, "PageShow", true);
            frameShadow = GenericHelper.FindChildByName(panelChangeHead, "FrameShadow", true);
            headShadow = GenericHelper.FindChildByName(panelChangeHead, "HeadShadow", true);
            GameObject buttonChooseHead = GenericHelper.FindChildByName(panelChangeHead, "ButtonChooseHead", true);
            GameObject buttonChooseFrame = GenericHelper.FindChildByName(panelChangeHead, "ButtonChooseFrame", true);
            redPotButtonChooseHead = GenericHelper.FindChildByName(buttonChooseHead, "RedPot", true);
            redPotButtonChooseFrame = GenericHelper.FindChildByName(buttonChooseFrame, "RedPot", true);

            GameObject Name = GenericHelper.FindChildByName(roleInfo, "Name", true);
            nameInput = Name.GetComponent<UIInput>();
            GameObject buttonDice = GenericHelper.FindChildByName(Name, "ButtonDice", true);
            UILabel Team = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "Team", true);
            var Area = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "Area", true);
            UILabel SelfDescription = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "SelfDescription", true);
            UILabel Level = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "Level", true);
            UILabel Star = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "Star", true);
            UILabel GameAmount = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "GameAmount", true);
            UILabel EatPeople = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "EatPeople", true);
            UILabel BeEaten = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "BeEaten", true);
            UILabel SoloScore = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "SoloScore", true);
            UILabel UnlimitScore = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "UnlimitScore", true);
            UILabel ItemScore = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "ItemScore", true);
            UILabel PetName = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "PetName", true);

            // The three dropdowns sit under the Area label at PopList/PopList1..3.
            m_popList1 = Area.transform.Find("PopList/PopList1").GetComponent<UIPopupList>();
            m_popList2 = Area.transform.Find("PopList/PopList2").GetComponent<UIPopupList>();
            m_popList3 = Area.transform.Find("PopList/PopList3").GetComponent<UIPopupList>();

            // Own view wires the avatar click, submit handlers for name and description, and the
            // random-name dice. Friend view hides the edit hints and turns off the colliders of
            // every editable control.
            if (ToShowFriendId == 0)
            {
                GenericHelper.NGUIOnClickSound(HeadSculpture, ChangeHeadSculpture, "sound_001");
                selfDes = SelfDescription.gameObject.GetComponent<UIInput>();
                EventDelegate.Add(selfDes.onSubmit, CheckInputSelfDes);
                EventDelegate.Add(nameInput.onSubmit, CheckInputName);
                GenericHelper.NGUIOnClickSound(buttonDice, RandomName, "sound_001");
            }
            //查看他人时 禁用编辑功能
            else if (ToShowFriendId > 0)
            {
                var title = GenericHelper.FindChildByName(mUIRoot, "TipInRole", true);
                title.SetActive(false);
                var levelTitle = GenericHelper.FindChildByName(mUIRoot, "TipInLevel", true);
                levelTitle.SetActive(false);
                //Disable the collider for UIInput 
                BoxCollider collider = SelfDescription.gameObject.GetComponent<BoxCollider>();
                collider.enabled = false;

                collider = buttonDice.GetComponent<BoxCollider>();
                collider.enabled = false;

                collider = m_popList1.gameObject.GetComponent<BoxCollider>();
                collider.enabled = false;

                collider = m_popList2.gameObject.GetComponent<BoxCollider>();
                collider.enabled = false;

                collider = m_popList3.gameObject.GetComponent<BoxCollider>();
                collider.enabled = false;
            }
            Team.text = "功能未开放";
            if (!string.IsNullOrEmpty(this.CharacterBaseInfo.m_sDesc))
            {
                SelfDescription.text = this.CharacterBaseInfo.m_sDesc;
            }
            else
            {
                SelfDescription.text = StaticString.noSelfDescription;
            }
            // These labels are drawn here once, but the Status assignment at the end of this
            // method runs updateRoleInfo, which writes them again.
            string sGradeName = ConfigInfo.GetGradeName(this.CharacterBaseInfo.m_nStar);
            int nNeedStarNum = ConfigInfo.GetNeedStarNum(sGradeName);
            Level.text = sGradeName;
            Star.text = string.Format("{0}/{1}", this.CharacterBaseInfo.m_nStar, nNeedStarNum);
            GameAmount.text = this.CharacterBaseInfo.m_nTotalGame.ToString();
            EatPeople.text = this.CharacterBaseInfo.m_nTotalEat.ToString();
            BeEaten.text = this.CharacterBaseInfo.m_nTotalBeEaten.ToString();
            SoloScore.text = this.CharacterBaseInfo.m_nTopSingleMass;
            UnlimitScore.text = this.CharacterBaseInfo.m_nTopEndlessPoint.ToString();
            ItemScore.text = this.CharacterBaseInfo.m_nTopTeamMass;
            // While the tutorial is open, a fixed pet ID's name is shown instead of the player's
            // most-used pet.
            PetName.text = TutorialManager.TutorialOpen ? ConfigInfoManager.CfgInfoMgr.GetPetName(10000) : ConfigInfoManager.CfgInfoMgr.GetPetName(this.CharacterBaseInfo.m_nPopularPet);
            // Cached here so GetCharacterInfoToServer can write the location once the reply
            // arrives.
            m_uiAreaName = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "AreaName", true);
        }
        // Repaints the personal tab through the Status setter on every call, including repeat
        // visits.
        Status = PAGE_STATUS.PS_ROLEINFO;
    }

    /// <summary>
    /// 自己查看自己信息时头像点击整体显示更换窗口
    /// </summary>
    /// <param name="go"></param>
    private void ChangeHeadSculpture(GameObject go)
    {
        // Opens the change-head panel and binds its buttons the first time. It then picks which
        // list to show, based on unviewed rewards.
        panelChangeHead.SetActive(true);
        if (!initHeadSculpture)
        {
            initHeadSculpture = true;
            GameObject buttonAllInRoleInfo = GenericHelper.FindChildByName(panelChangeHead, "ButtonAllInRoleInfo");
            GenericHelper.NGUIOnClickSound(buttonAllInRoleInfo, HidePanelHead, "sound_001");
            GameObject buttonChooseHead = GenericHelper.FindChildByName(panelChangeHead, "ButtonChooseHead");
            GenericHelper.NGUIOnClickSound(buttonChooseHead, InitHeadIconChoice, "sound_001");
            GameObject buttonChooseFrame = GenericHelper.FindChildByName(panelChangeHead, "ButtonChooseFrame");
            GenericHelper.NGUIOnClickSound(buttonChooseFrame, InitFrameIconChoice, "sound_001");
            GameObject left = GenericHelper.FindChildByName(showPage.gameObject, "ButtonLeft");
            GenericHelper.NGUIOnClickSound(left, ShowExChoice, "sound_001");
            GameObject right = GenericHelper.FindChildByName(showPage.gameObject, "ButtonRight");
            GenericHelper.NGUIOnClickSound(right, ShowNextChoice, "sound_001");
        }

        // Head list wins if any unviewed head exists; otherwise the frame list opens if any
        // unviewed frame exists; otherwise the head list opens. The shadow objects mark which of
        // the two buttons is current.
        bool isPlayersHead = false;
        bool isPlayersFrame = false;
        foreach (int item in BattleStatus.allItemRewardID)
        {
            // Frame rewards are IDs in [StaticInt.FrameID, StaticInt.propID); the choose-frame dot
            // is lit only in own view.
            if (item >= StaticInt.FrameID && item < StaticInt.propID)//将界面打开时有新头像框时设置红点
            {
                isPlayersFrame = true;
                if (ToShowFriendId == 0)
                {
                    redPotButtonChooseFrame.SetActive(true);
                }
                break;
            }
        }
        foreach (int item in BattleStatus.allItemRewardID)
        {
            // Head rewards are IDs in [StaticInt.HeadID, StaticInt.FrameID).
            if (item >= StaticInt.HeadID && item < StaticInt.FrameID)//将界面打开时有新头像时设置红点
            {
                isPlayersHead = true;
                if (ToShowFriendId == 0)
                {
                    redPotButtonChooseHead.SetActive(true);
                }
                break;
            }
        }
        if (isPlayersHead)
        {
            headShadow.SetActive(true);
            frameShadow.SetActive(false);
            ShowHeadIconChoice();
        }
        else if (isPlayersFrame)
        {
            headShadow.SetActive(false);
            frameShadow.SetActive(true);
            ShowFrameIconChoice();
        }
        else
        {
            headShadow.SetActive(true);
            frameShadow.SetActive(false);
            ShowHeadIconChoice();
        }
    }
    /// <summary>
    /// 初始化头像选择
    /// </summary>
    /// <param name="go"></param>
    private void InitHeadIconChoice(GameObject go)
    {
        // Starts the head list on page 1 and clears isFrameChoice, so paging and
        // updateHeadAndFrame work on heads.
        currentPage = 1;
        isFrameChoice = false;
        headShadow.SetActive(true);
        frameShadow.SetActive(false);
        ShowHeadIconChoice();
    }

    /// <summary>
    /// 显示头像框选择
    /// </summary>
    /// <param name="go"></param>
    private void InitFrameIconChoice(GameObject go)
    {
        // Starts the frame list on page 1 and sets isFrameChoice, so paging and updateHeadAndFrame
        // work on frames.
        currentPage = 1;
        isFrameChoice = true;
        frameShadow.SetActive(true);
        headShadow.SetActive(false);
        ShowFrameIconChoice();
    }
    /// <summary>
    /// 翻动头像或头像框的下一页
    /// </summary>
    /// <param name="go"></param>
    private void ShowNextChoice(GameObject go)
    {
        // Moves forward one page unless the last page for the current list is showing; at the last
        // page the click does nothing.
        if (!isFrameChoice)
        {

            if (currentPage == headMaxPage)
            {
                return;
            }
            currentPage++;
            ShowHeadIconChoice();
        }
        else
        {
            if (currentPage == frameMaxPage)
            {
                return;
            }
            currentPage++;
            ShowFrameIconChoice();
        }
    }
    /// <summary>
    /// 翻动头像或头像框的上一页
    /// </summary>
    /// <param name="go"></param>
    private void ShowExChoice(GameObject go)
    {
        // Page 1 is the lower bound for both lists; otherwise it steps back and redraws the list
        // that isFrameChoice selects.
        if (currentPage == 1)
        {
            return;
        }
        currentPage--;
        if (!isFrameChoice)
        {
            ShowHeadIconChoice();
        }
        else
        {
            ShowFrameIconChoice();
        }
    }
    /// <summary>
    /// 显示头像的界面
    /// </summary>
    private void ShowHeadIconChoice()
    {
        #region 清除上一页模板
        // Cells from the previous page, or from the other list, are destroyed before new ones are
        // added, so the grid only holds the current page.
        foreach (GameObject item in templates)
        {
            Destroy(item);
        }
        templates.Clear();
        #endregion
        showPage.text = string.Format("{0}/{1}", this.currentPage, this.headMaxPage);
        List<string> headNameList = ConfigInfoManager.CfgInfoMgr.GetAllHeadIconName();
        int nMaxHeadCount = headNameList.Count;
        // Slice of the name list for this page. For example, 25 heads on page 2 give indices 12 to
        // 23, and page 3 gives 24 only, because end is capped at the count.
        int begin = (currentPage - 1) * kGridNumber;
        int end = begin + kGridNumber;
        if (end > nMaxHeadCount)
        {
            end = nMaxHeadCount;
        }
        for (int i = begin; i < end; i++)
        {
            // Each cell is a copy of the head template added under the grid and activated.
            GameObject head = NGUITools.AddChild(uiGridInRoleInfo, templateHead);
            head.SetActive(true);
            UISprite headSprite = GenericHelper.FindChildWidgetByName<UISprite>(head, "HeadSprite", false);
            headSprite.spriteName = headNameList[i];
            templates.Add(head);

            int headID = ConfigInfoManager.CfgInfoMgr.GetHeadIconID(headNameList[i]);
            UILabel notGet = GenericHelper.FindChildWidgetByName<UILabel>(head, "NotGet", true);
            // The "new" marker appears only for unviewed reward IDs in own view.
            if (BattleStatus.allItemRewardID.Contains(headID) && ToShowFriendId == 0)
            {
                GameObject RedPot = GenericHelper.FindChildByName(head, "new", true);
                if (RedPot)
                {
                    RedPot.SetActive(true);
                }
            }
            // Owned heads show "using" for the equipped one and "owned" otherwise. Heads not in
            // headList get a grey background, a grey icon and the not-owned text.
            bool contains = headList.Contains(headID);
            if (contains)
            {
                if (this.CharacterBaseInfo.m_nIconID == headID)
                {
                    notGet.text = StaticString.usingNow;
                }
                else
                {
                    notGet.text = StaticString.alreadyGet;
                }

            }
            else
            {
                GameObject sprite = GenericHelper.FindChildByName(head, "Sprite", true);
                if (sprite != null)
                {
                    UISprite Background = sprite.GetComponentInChildren<UISprite>();
                    if (Background != null)
                    {
                        Background.SetGrey();
                    }
                }
                notGet.text = StaticString.notGet;
            }
            UISprite icon = GenericHelper.FindChildWidgetByName<UISprite>(head, "HeadSprite", true);
            if (icon)
            {
                if (contains)
                {
                    icon.SetNormal();
                }
                else
                {
                    icon.SetGrey();
                }
            }
            // head and headID are declared inside the loop body, so each click handler keeps its
            // own cell and ID.
            GenericHelper.NGUIOnClickSound(head, (GameObject tem) =>
            {
                SelectHeadSprite(head, headID);
            }, "sound_001");
            // The equipped head starts highlighted.
            if (this.CharacterBaseInfo.m_nIconID == headID)
            {
                UISprite chooseSprite = GenericHelper.FindChildWidgetByName<UISprite>(head, "ChooseSprite", false);
                chooseSprite.enabled = true;
            }
        }
        // Asks the UIGrid to lay out the new cells.
        uiGridInRoleInfo.GetComponent<UIGrid>().repositionNow = true;
    }
    /// <summary>
    /// 显示头像框的界面
    /// </summary>
    private void ShowFrameIconChoice()
    {
        #region 清除上一页模板
        foreach (GameObject item in templates)
        {
            Destroy(item);
        }
        templates.Clear();
        #endregion
        showPage.text = string.Format("{0}/{1}", this.currentPage, this.frameMaxPage);
        List<string> frameNameList = ConfigInfoManager.CfgInfoMgr.GetAllFrameIconName();
        int nframeCount = frameNameList.Count;
        // Cells on this page. Every page except the last has kGridNumber; the last has the
        // remainder. For example, 25 frames with frameMaxPage 3 put 25 - 2*12 = 1 cell on page 3.
        // A total of 12 or fewer is drawn on one page as is.
        if (nframeCount > kGridNumber)
        {
            nframeCount = currentPage < frameMaxPage ? kGridNumber : nframeCount - (frameMaxPage - 1) * kGridNumber;
        }
        int begin = (currentPage - 1) * kGridNumber;
        for (int i = begin; i < nframeCount + begin; i++)
        {
            GameObject head = NGUITools.AddChild(uiGridInRoleInfo, templateFrame);
            head.SetActive(true);
            UISprite headSprite = GenericHelper.FindChildWidgetByName<UISprite>(head, "HeadSprite", false);
            headSprite.spriteName = frameNameList[i];
            templates.Add(head);

            // Same per-cell rules as the head list, using frameList and m_nBorderID.
            int frameID = ConfigInfoManager.CfgInfoMgr.GetFrameIconID(frameNameList[i]);
            UILabel notGet = GenericHelper.FindChildWidgetByName<UILabel>(head, "NotGet", true);
            if (BattleStatus.allItemRewardID.Contains(frameID) && ToShowFriendId == 0)
            {
                GameObject RedPot = GenericHelper.FindChildByName(head, "new", true);
                if (RedPot)
                {
                    RedPot.SetActive(true);
                }
            }
            bool contains = frameList.Contains(frameID);
            if (contains)
            {
                if (this.CharacterBaseInfo.m_nBorderID == frameID)
                {
                    notGet.text = StaticString.usingNow;
                }
                else
                {
                    notGet.text = StaticString.alreadyGet;
                }
            }
            else
            {
                GameObject sprite = GenericHelper.FindChildByName(head, "Sprite", true);
                if (sprite != null)
                {
                    UISprite Background = sprite.GetComponentInChildren<UISprite>();
                    if (Background != null)
                    {
                        Background.SetGrey();
                    }
                }
                notGet.text = StaticString.notGet;
            }
            UISprite icon = GenericHelper.FindChildWidgetByName<UISprite>(head, "HeadSprite", true);
            if (icon)
            {
                if (contains)
                {
                    icon.SetNormal();
                }
                else
                {
                    icon.SetGrey();
                }
            }

            // Each handler keeps its own cell and frame ID, declared inside the loop.
            GenericHelper.NGUIOnClickSound(head, (GameObject tem) =>
            {
                SelectFrameSprite(head, frameID);
            }, "sound_001");
            if (this.CharacterBaseInfo.m_nBorderID == frameID)
            {
                UISprite chooseSprite = GenericHelper.FindChildWidgetByName<UISprite>(head, "ChooseSprite", false);
                chooseSprite.enabled = true;
            }
        }
        uiGridInRoleInfo.GetComponent<UIGrid>().repositionNow = true;
    }
    /// <summary>
    /// 选择新头像
    /// </summary>
    /// <param name="go"></param>
    /// <param name="headID"></param>
    private void SelectHeadSprite(GameObject go, int headID)
    {
        // Moves the highlight to the clicked cell. If the head is owned and not already equipped,
        // it also equips it on the server. Last, it clears this head's "new" state and updates the
        // red dots up the chain.
        UISprite headSprite = GenericHelper.FindChildWidgetByName<UISprite>(go, "HeadSprite", false);
        // Only one cell is expected to be highlighted, so the scan stops at the first lit one.
        foreach (GameObject item in templates)
        {
            UISprite itemChooseSprite = GenericHelper.FindChildWidgetByName<UISprite>(item, "ChooseSprite", false);
            if (itemChooseSprite.enabled)
            {
                itemChooseSprite.enabled = false;
                break;
            }
        }
        UISprite chooseSprite = GenericHelper.FindChildWidgetByName<UISprite>(go, "ChooseSprite", false);
        chooseSprite.enabled = true;
        // Clicking an unowned head, or the equipped one, only moves the highlight.
        if (headList.Contains(headID) && this.CharacterBaseInfo.m_nIconID != headID)
        {
            // The ID is read back from the sprite name; it matches headID for cells built by
            // ShowHeadIconChoice.
            this.CharacterBaseInfo.m_nIconID = ConfigInfoManager.CfgInfoMgr.GetHeadIconID(headSprite.spriteName);
            // Sends both icon and border, and SetHeadFrameToServer refreshes the UI when the
            // server confirms.
            setHeadFrameInfo(go);
            isFrameChoice = false;
        }
        //删除红点列表中已经查看过的红点
        if (ToShowFriendId == 0)
        {
            // Viewing a new head removes it from the global reward list, so it no longer counts
            // toward any red dot.
            if (BattleStatus.allItemRewardID.Contains(headID))
            {
                BattleStatus.allItemRewardID.Remove(headID);
                GameObject RedPot = GenericHelper.FindChildByName(go, "new", true);
                if (RedPot && RedPot.activeInHierarchy)
                {
                    RedPot.SetActive(false);
                }
            }

            bool bHeadhasListNew = false;
            bool bFrameListNew = false;

            foreach (int item in BattleStatus.allItemRewardID)
            {
                if (item >= StaticInt.FrameID && item < StaticInt.propID)//如果有新弹出的头像框
                {
                    bFrameListNew = true;
                    break;
                }
            }
            foreach (int item in BattleStatus.allItemRewardID)
            {
                if (item >= StaticInt.HeadID && item < StaticInt.FrameID)//如果有新弹出的头像
                {
                    bHeadhasListNew = true;
                    break;
                }
            }
            // The choose-head dot hides once no unviewed head remains. The tab dots and avatar dot
            // hide only when no unviewed frame remains either.
            if (!bHeadhasListNew)
            {
                redPotButtonChooseHead.SetActive(false);
                if (!bFrameListNew)
                {
                    redPotButtonRoleOff.SetActive(false);
                    redPotButtonRoleOn.SetActive(false);
                    redPotHeadSculpture.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// 选择新的头像框
    /// </summary>
    /// <param name="go"></param>
    /// <param name="frameId"></param>
    private void SelectFrameSprite(GameObject go, int frameId)
    {
        // Mirror of SelectHeadSprite for frames, using frameList, m_nBorderID and the frame ID
        // range.
        UISprite headSprite = GenericHelper.FindChildWidgetByName<UISprite>(go, "HeadSprite", false);
        foreach (GameObject item in templates)
        {
            UISprite itemChooseSprite = GenericHelper.FindChildWidgetByName<UISprite>(item, "ChooseSprite", false);
            if (itemChooseSprite.enabled)
            {
                itemChooseSprite.enabled = false;
                break;
            }
        }
        UISprite chooseSprite = GenericHelper.FindChildWidgetByName<UISprite>(go, "ChooseSprite", false);
        chooseSprite.enabled = true;
        if (frameList.Contains(frameId) && this.CharacterBaseInfo.m_nBorderID != frameId)
        {
            this.CharacterBaseInfo.m_nBorderID = ConfigInfoManager.CfgInfoMgr.GetFrameIconID(headSprite.spriteName);

            setHeadFrameInfo(go);
            isFrameChoice = true;
        }

        //删除红点列表中已经查看过的红点
        if (ToShowFriendId == 0)
        {
            if (BattleStatus.allItemRewardID.Contains(frameId))
            {
                BattleStatus.allItemRewardID.Remove(frameId);
                GameObject RedPot = GenericHelper.FindChildByName(go, "new", true);
                if (RedPot && RedPot.activeInHierarchy)
                {
                    RedPot.SetActive(false);
                }
            }

            bool bHeadhasListNew = false;
            bool bFrameListNew = false;

            foreach (int item in BattleStatus.allItemRewardID)
            {
                if (item >= StaticInt.FrameID && item < StaticInt.propID)//如果有新弹出的头像框
                {
                    bFrameListNew = true;
                    break;
                }
            }
            foreach (int item in BattleStatus.allItemRewardID)
            {
                if (item >= StaticInt.HeadID && item < StaticInt.FrameID)//如果有新弹出的头像
                {
                    bHeadhasListNew = true;
                    break;
                }
            }
            // The choose-frame dot hides once no unviewed frame remains; the shared dots also need
            // no unviewed head.
            if (!bFrameListNew)
            {
                redPotButtonChooseFrame.SetActive(false);
                if (!bHeadhasListNew)
                {
                    redPotButtonRoleOff.SetActive(false);
                    redPotButtonRoleOn.SetActive(false);
                    redPotHeadSculpture.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// 隐藏头像设置界面
    /// </summary>
    /// <param name="go"></param>
    private void HidePanelHead(GameObject go)
    {
        // Closing resets to page 1 of the head list for the next opening.
        panelChangeHead.SetActive(false);
        currentPage = 1;
        isFrameChoice = false;
    }

    /// <summary>
    /// 随机生成昵称
    /// </summary>
    /// <param name="go"></param>
    private void RandomName(GameObject go)
    {
        //查看他人时不需要上传
        if (ToShowFriendId > 0)
            return;

        // Sends a random name from the config. The typed text is not used, and the result only
        // takes effect through SetNickNameToServer.
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            m_sNickName = ConfigInfoManager.CfgInfoMgr.GetRandomName();
            string str = "name=" + m_sNickName;
            var encoding = new System.Text.UTF8Encoding();
            byte[] bsContent = encoding.GetBytes(str);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sSetNickNameUrl;
            m_wwwSetNickName = new WWW(url, bsContent, headers);
            StartCoroutine(SetNickNameToServer());
        }
        else
        {
            Debug.LogWarning("StateRoleInfo in function RandomName no session!");
        }
    }

    /// <summary>
    /// 设置服务器端设置的昵称
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetNickNameToServer()
    {
        // On rt 0 the pending name becomes the stored name, the visible tab is redrawn and the
        // shared header is updated. Other results are only logged.
        yield return m_wwwSetNickName;
        if (m_wwwSetNickName.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwSetNickName.error);
        }
        else if (m_wwwSetNickName.isDone && m_wwwSetNickName.text != null)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwSetNickName.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;
            int nResult = (int)jd["rt"];
            if (nResult != 0)
            {
                Debug.LogWarning("StateRoleInfo error: SetNickName fail!");
            }
            else
            {
                this.CharacterBaseInfo.m_sCharacterName = m_sNickName;
                updateCharacterInfoToUI();
                StateCommon.share.UpdateNickName();
            }
        }
    }

    /// <summary>
    /// 显示召唤兽界面
    /// </summary>
    /// <param name="go"></param>
    public void ShowPetInfo(GameObject go)
    {
        // Shows the pets tab. On the first call per entry it caches the pet and skin widgets and
        // clones the list template; the Status assignment then builds the list and model.
        HideAllInfos();
        petInfo.SetActive(true);

        // Sets looping on whatever model is present before the tab refreshes.
        ShowPetModel();

        if (!initPetInfo)
        {
            initPetInfo = true;
            UILabel PetName = GenericHelper.FindChildWidgetByName<UILabel>(petInfo, "PetName", false);
            m_objChoosePetModel = GenericHelper.FindChildByName(petInfo, "ChoosePetModel", false);

            panelChoosePetModel = GenericHelper.FindChildByName(petInfo, "PanelChoosePetModel", true);

            m_objButtonToBattle = GenericHelper.FindChildByName(petInfo, "ButtonToBattle", false);
            m_objBattleStatus = GenericHelper.FindChildByName(petInfo, "BattleStatus", false);
            GameObject ChoosePet = GenericHelper.FindChildByName(petInfo, "ChoosePet", false);
            m_objPetTemplateItem = GenericHelper.FindChildByName(ChoosePet, "Template_Item", false);
            // The clone is used as the template for every pet cell and is destroyed in OnLeave.
            m_objPetTemplateItem = UnityEngine.Object.Instantiate(m_objPetTemplateItem) as GameObject;
            m_objPetTemplateItem.SetActive(false);
            m_objUIGridInPetInfo = GenericHelper.FindChildByName(ChoosePet, "UIGrid", false);

            m_uiSkinListShowPage = GenericHelper.FindChildWidgetByName<UILabel>(panelChoosePetModel, "PageShow", true);

            GameObject oButtonLeft = GenericHelper.FindChildByName(m_uiSkinListShowPage.gameObject, "ButtonLeft");
            GameObject oButtonRight = GenericHelper.FindChildByName(m_uiSkinListShowPage.gameObject, "ButtonRight");
            GenericHelper.NGUIOnClickSound(m_objChoosePetModel, ChangePetSkin, "sound_001");
            GenericHelper.NGUIOnClickSound(oButtonLeft, ShowSkinPrevPage, "sound_001");
            GenericHelper.NGUIOnClickSound(oButtonRight, ShowSkinNextPage, "sound_001");

            // Only the player's own view binds the battle button; friend view hides the hint and
            // turns off the button's collider.
            if (ToShowFriendId == 0)//非自身查看不能出战
            {
                GenericHelper.NGUIOnClickSound(m_objButtonToBattle, SendToBattle, "sound_001");
            }
            else if (ToShowFriendId > 0)
            {
                var title = GenericHelper.FindChildByName(mUIRoot, "TipInPet", true);
                title.SetActive(false);

                BoxCollider collider = m_objButtonToBattle.gameObject.GetComponent<BoxCollider>();
                collider.enabled = false;
            }
        }
        Status = PAGE_STATUS.PS_PETINFO;
    }

    /// <summary>
    /// 设置自述信息到服务器
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetSelfDesToServer()
    {
        // On rt 0 the pending description becomes the stored one; the label already shows the
        // typed text.
        yield return m_wwwSetSelfDes;
        if (m_wwwSetSelfDes.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwSetSelfDes.error);
        }
        else if (m_wwwSetSelfDes.isDone && m_wwwSetSelfDes.text != null)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwSetSelfDes.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;
            int nResult = (int)jd["rt"];
            if (nResult != 0)
            {
                Debug.LogWarning("StateRoleInfo error: SetSelfDes fail!");
            }
            else
            {
                this.CharacterBaseInfo.m_sDesc = m_sSelfDes;
            }
        }
    }

    /// <summary>
    /// 隐藏召唤兽皮肤界面
    /// </summary>
    /// <param name="go"></param>
    private void HidePanelChooseSkin(GameObject go)
    {
        //召唤兽界面下的皮肤选择界面
        panelChoosePetModel.SetActive(false);
        if (m_obj3DPetCamera != null)
        {
            m_obj3DPetCamera.SetActive(true);
        }
        if (m_objPetModel != null)
        {
            m_objPetModel.SetActive(true);
        }
        if (m_objPetModelShadow != null)
        {
            m_objPetModelShadow.SetActive(true);
        }
    }

    /// <summary>
    /// 召唤兽界面召唤兽动画设置
    /// </summary>
    private void ShowPetModel()
    {
        // Looks up the 3D model node and loops the first Animation under it, which is the current
        // pet model if one is loaded.
        GameObject m_objPetModel = GenericHelper.FindChildByName(petInfo, "3DPetModel");
        Animation ani = m_objPetModel.gameObject.GetComponentInChildren<Animation>();
        if (ani != null)
        {
            ani.wrapMode = WrapMode.Loop;
        }
    }

    /// <summary>
    /// 召唤兽皮肤显示界面
    /// </summary>
    /// <param name="go"></param>
    private void ChangePetSkin(GameObject go)
    {
        // Opens the skin panel. The first call per entry binds the close button and clones the
        // skin template. It hides the main 3D view so it does not draw over the skin previews,
        // then builds the current skin page.
        panelChoosePetModel.SetActive(true);
        if (!initPetModel)
        {
            initPetModel = true;

            GameObject ButtonAllInChooseModel = GenericHelper.FindChildByName(panelChoosePetModel, "ButtonAllInChooseModel");
            GenericHelper.NGUIOnClickSound(ButtonAllInChooseModel, HidePanelChooseSkin, "sound_001");
            m_objPetSkinTemplateItem = GenericHelper.FindChildByName(panelChoosePetModel, "Template_Item", false);
            m_objPetSkinTemplateItem = UnityEngine.Object.Instantiate(m_objPetSkinTemplateItem) as GameObject;
            m_objPetSkinTemplateItem.SetActive(false);
            m_objUIGridInPetSkin = GenericHelper.FindChildByName(panelChoosePetModel, "UIGrid", false);
        }

        if (m_obj3DPetCamera != null)
        {
            m_obj3DPetCamera.SetActive(false);
        }
        if (m_objPetModel != null)
        {
            m_objPetModel.SetActive(false);
        }
        if (m_objPetModelShadow != null)
        {
            m_objPetModelShadow.SetActive(false);
        }
        setSkinInfo();
    }

    /// <summary>
    /// 召唤兽出战
    /// </summary>
    /// <param name="go"></param>
    private void SendToBattle(GameObject go)
    {
        // Sends the shown pet, m_nCurrentPetID, as the new battle pet; the change is applied
        // locally only after the server confirms.
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            string str = "id=" + m_nCurrentPetID.ToString();
            var encoding = new System.Text.UTF8Encoding();
            byte[] bsContent = encoding.GetBytes(str);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sChangeBattlePetUrl;
            m_wwwSetBattlePet = new WWW(url, bsContent, headers);
            StartCoroutine(SetBattlePetToServer());
        }
        else
        {
            Debug.LogWarning("StateRoleInfo in function SendToBattle no session!");
        }
    }

    /// <summary>
    /// 更新召唤兽数据信息到服务器
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetBattlePetToServer()
    {
        // On rt 0 it restarts the change effect by deactivating and reactivating it, stores the
        // new battle pet, updates the battle icon to that pet's current skin when the skin index
        // is in range, and redraws the visible tab.
        yield return m_wwwSetBattlePet;
        if (m_wwwSetBattlePet.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwSetBattlePet.error);
        }
        else if (m_wwwSetBattlePet.isDone && m_wwwSetBattlePet.text != null)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwSetBattlePet.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;
            int nResult = (int)jd["rt"];
            if (nResult != 0)
            {
                Debug.LogWarning("StateRoleInfo error: SetBattlePet fail!");
                yield break;
            }
            else
            {
                //播放更换出战召唤兽的特效
                GameObject ui_effect_role = GenericHelper.FindChildByName(mUIRoot, "ui_effect_role", true);
                if (ui_effect_role != null)
                {
                    ui_effect_role.SetActive(false);
                    ui_effect_role.SetActive(true);
                }
                this.CharacterBaseInfo.m_nBattlePet = m_nCurrentPetID;
                PetInfo petinfo = null;
                // The skin index must be a valid position in the pet's skin list before it is used
                // as an index.
                if (this.CharacterBaseInfo.m_PetList.TryGetValue(this.CharacterBaseInfo.m_nBattlePet, out petinfo)
                  && petinfo.m_nPetCurrentSkin >= 0 && petinfo.m_nPetCurrentSkin < petinfo.m_PetBaseInfo.m_lSkins.Count)
                {
                    int nSkinID = petinfo.m_PetBaseInfo.m_lSkins[petinfo.m_nPetCurrentSkin];
                    this.CharacterBaseInfo.m_nBattlePetIcon = nSkinID;
                }
                updateCharacterInfoToUI();
            }
        }
    }

    /// <summary>
    /// 显示天梯段位界面
    /// </summary>
    /// <param name="go"></param>
    private void ShowLevelInfo(GameObject go)
    {
        // Shows the rank tab and binds it once per entry. Friend view hides the hint, turns off
        // the battle button's collider and hides the stars-needed line.
        HideAllInfos();
        levelInfo.SetActive(true);
        if (!initLevelInfo)
        {
            initLevelInfo = true;
            panelLevelDes = GenericHelper.FindChildByName(levelInfo, "PanelLevelDes", true);
            GameObject levelExplain = GenericHelper.FindChildByName(levelInfo, "LevelExplain", true);
            GameObject buttonAllInLevelDes = GenericHelper.FindChildByName(panelLevelDes, "ButtonAllInLevelDes", true);
            if (ToShowFriendId == 0)
            {
                GenericHelper.NGUIOnClickSound(levelExplain, ShowLevelExplain, "sound_001");
                GenericHelper.NGUIOnClickSound(buttonAllInLevelDes, HideLevelExplain, "sound_001");
            }
            else if (ToShowFriendId > 0)
            {
                var title = GenericHelper.FindChildByName(mUIRoot, "TipInLevel", true);
                title.SetActive(false);
                if (m_objButtonToBattle != null)
                {
                    BoxCollider collider = m_objButtonToBattle.gameObject.GetComponent<BoxCollider>();
                    if (collider != null)
                    {
                        collider.enabled = false;
                    }
                }
                m_uilblNeedStarToLV.gameObject.SetActive(false);
            }
        }
        Status = PAGE_STATUS.PS_LEVELINFO;
    }
    /// <summary>
    /// 显示段位详情界面
    /// </summary>
    /// <param name="go"></param>
    private void ShowLevelExplain(GameObject go)
    {
        // Opened by clicking the rank explanation; closed by the full-screen button in the panel.
        panelLevelDes.SetActive(true);
    }
    /// <summary>
    /// 隐藏段位详情界面
    /// </summary>
    /// <param name="go"></param>
    private void HideLevelExplain(GameObject go)
    {
        panelLevelDes.SetActive(false);
    }

    /// <summary>
    /// 更新
    /// </summary>
    public override void OnUpdate()
    {

    }

    /// <summary>
    /// 初始化角色数据信息
    /// </summary>
    private void initCharaterInfo()
    {
        // Requests character data. Friend view posts "id=<friend id>" and seeds name, icon and
        // frame from the statics; own view sends no body. The reply is handled by
        // GetCharacterInfoToServer.
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            byte[] bsContent = null;
            if (ToShowFriendId > 0)
            {//如果是查看好友的话 有一些基本数据传入
                string str = "id=" + ToShowFriendId.ToString();
                bsContent = System.Text.Encoding.UTF8.GetBytes(str);
                this.CharacterBaseInfo.m_nCharacterID = ToShowFriendId;
                this.CharacterBaseInfo.m_sCharacterName = ToShowFriendName;
                this.CharacterBaseInfo.m_nIconID = ToShowFriendIcon;
                this.CharacterBaseInfo.m_nBorderID = ToShowFriendFrame;
            }
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sGetChrUrl;
            m_wwwGetCharacter = new WWW(url, bsContent, headers);
            StartCoroutine(GetCharacterInfoToServer());
        }
        else
        {
            Debug.LogWarning("StateRoleInfo no session!");
        }
    }

    /// <summary>
    /// 获取服务器端存储的角色数据信息
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetCharacterInfoToServer()
    {
        // Waits on the request, then keeps yielding one frame at a time until isDone is true.
        yield return m_wwwGetCharacter;

        while (!m_wwwGetCharacter.isDone)
        {
            yield return null;
        }

        if (m_wwwGetCharacter.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetCharacter.error);
        }
        else if (m_wwwGetCharacter.isDone && m_wwwGetCharacter.text != null)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwGetCharacter.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;
            // An empty body or a missing BaseInfo ends the coroutine after a warning, and the
            // screen keeps the values it already shows.
            if (m_wwwGetCharacter.text == string.Empty)
            {// 找不到数据
                Debug.LogWarning("StateRoleInfo error: server error!");
                yield break;
            }
            JsonData jBaseInfo = jd["BaseInfo"];
            if (jBaseInfo == null)
            {
                Debug.LogWarning("StateRoleInfo error: no characterinfo!");
                yield break;
            }

            // These casts require the fields to be present as numbers; Location and Desc below are
            // optional and default to empty.
            this.CharacterBaseInfo.m_nStar = (int)jBaseInfo["Star"];
            this.CharacterBaseInfo.m_nTotalGame = (int)jBaseInfo["TotalGame"];
            this.CharacterBaseInfo.m_nTotalEat = (int)jBaseInfo["TotalEat"];
            this.CharacterBaseInfo.m_nTotalBeEaten = (int)jBaseInfo["TotalBeEaten"];
            this.CharacterBaseInfo.m_nTopSinglePoint = (int)jBaseInfo["TopSinglePoint"];
            this.CharacterBaseInfo.m_nTopTeamPoint = (int)jBaseInfo["TopTeamPoint"];
            this.CharacterBaseInfo.m_nTopEndlessPoint = (int)jBaseInfo["TopEndlessPoint"];
            this.CharacterBaseInfo.m_nPopularPet = (int)jBaseInfo["PopularPet"];
            this.CharacterBaseInfo.m_nBattlePet = (int)jBaseInfo["BattlePet"];
            this.CharacterBaseInfo.m_nCoin = (int)jBaseInfo["Coin"];
            this.CharacterBaseInfo.m_nDiamond = (int)jBaseInfo["Diamond"];
            this.CharacterBaseInfo.m_nLocation = (jBaseInfo["Location"] != null) ? ((string)jBaseInfo["Location"]) : string.Empty;
            this.CharacterBaseInfo.m_sDesc = (jBaseInfo["Desc"] != null) ? ((string)jBaseInfo["Desc"]) : string.Empty;
            PetInfo petinfo = null;
            // Sets the battle pet icon from the pet list as it stands before this reply rebuilds
            // it.
            if (this.CharacterBaseInfo.m_PetList.TryGetValue(this.CharacterBaseInfo.m_nBattlePet, out petinfo)
              && petinfo.m_nPetCurrentSkin >= 0 && petinfo.m_nPetCurrentSkin < petinfo.m_PetBaseInfo.m_lSkins.Count)
            {
                int nSkinID = petinfo.m_PetBaseInfo.m_lSkins[petinfo.m_nPetCurrentSkin];
                this.CharacterBaseInfo.m_nBattlePetIcon = nSkinID;
            }
            // Best single-game mass: a nonzero point p becomes (p-1)^2 + 10 grams, and 0 stays 0.
            // For example p = 11 gives 10^2 + 10 = 110.
            double mass = this.CharacterBaseInfo.m_nTopSinglePoint;
            if (mass != 0)
            {
                mass -= 1;
                mass *= mass;
                mass += 10;
            }
            string ss = string.Empty;
            // Unit choice: below 1000 the value is shown in grams (克); below 1,000,000 it is
            // divided by 1000 and rounded to kilograms (千克); otherwise divided by 1,000,000 and
            // rounded to tonnes (吨). For example 110 shows as "110克", and p = 101 gives 10010, so
            // "10千克".
            if (mass < 1000)
            {
                ss = mass.ToString() + "克";
            }
            else if (mass < 1000000)
            {
                double n = mass / 1000;
                ss = Math.Round(n).ToString() + "千克";
            }
            else
            {
                double n = mass / 1000000;
                ss = Math.Round(n).ToString() + "吨";
            }
            this.CharacterBaseInfo.m_nTopSingleMass = ss;
            // The stored point is replaced by (p-1)^2 + m_nPetMaxOnePage, which with the constant
            // at 10 is the same number as the mass above.
            if (this.CharacterBaseInfo.m_nTopSinglePoint != 0)
            {
                this.CharacterBaseInfo.m_nTopSinglePoint = this.CharacterBaseInfo.m_nTopSinglePoint - 1;
                this.CharacterBaseInfo.m_nTopSinglePoint = this.CharacterBaseInfo.m_nTopSinglePoint * this.CharacterBaseInfo.m_nTopSinglePoint + m_nPetMaxOnePage;
            }
            // Team mass uses the same formula and unit rules as the single-game mass.
            mass = this.CharacterBaseInfo.m_nTopTeamPoint;
            if (mass != 0)
            {
                mass -= 1;
                mass *= mass;
                mass += 10;
            }
            ss = string.Empty;
            if (mass < 1000)
            {
                ss = mass.ToString() + "克";
            }
            else if (mass < 1000000)
            {
                double n = mass / 1000;
                ss = Math.Round(n).ToString() + "千克";
            }
            else
            {
                double n = mass / 1000000;
                ss = Math.Round(n).ToString() + "吨";
            }
            this.CharacterBaseInfo.m_nTopTeamMass = ss;
            if (this.CharacterBaseInfo.m_nTopTeamPoint != 0)
            {
                this.CharacterBaseInfo.m_nTopTeamPoint = this.CharacterBaseInfo.m_nTopTeamPoint - 1;
                this.CharacterBaseInfo.m_nTopTeamPoint = this.CharacterBaseInfo.m_nTopTeamPoint * this.CharacterBaseInfo.m_nTopTeamPoint + m_nPetMaxOnePage;
            }
            // Endless score is converted with the same (p-1)^2 + m_nPetMaxOnePage rule but kept as
            // a number, not a mass string.
            if (this.CharacterBaseInfo.m_nTopEndlessPoint != 0)
            {
                this.CharacterBaseInfo.m_nTopEndlessPoint = this.CharacterBaseInfo.m_nTopEndlessPoint - 1;
                this.CharacterBaseInfo.m_nTopEndlessPoint = this.CharacterBaseInfo.m_nTopEndlessPoint * this.CharacterBaseInfo.m_nTopEndlessPoint + m_nPetMaxOnePage;
            }
            //玩家是否被拉黑
            if (jd.ContainsKey("IsBan"))
            {
                // IsBan of 1 means the viewed player is on the block list; WWWFindPlayerById reads
                // this to label the block button.
                this.CharacterBaseInfo.m_isBan = ((int)jd["IsBan"] == 1) ? true : false;
            }
            // The pet list is rebuilt from the reply; each entry is keyed by pet ID and built from
            // ID, SkinChoice and AllSkins.
            this.CharacterBaseInfo.m_PetList.Clear();
            JsonData[] jDataArray = new JsonData[jBaseInfo["Pets"].Count];
            for (int i = 0; i < jBaseInfo["Pets"].Count; ++i)
            {
                jDataArray[i] = jBaseInfo["Pets"][i];
                PetInfo petInfo = new PetInfo();
                petInfo.Init((int)jDataArray[i]["ID"], (int)jDataArray[i]["SkinChoice"], (int)jDataArray[i]["AllSkins"]);
                this.CharacterBaseInfo.m_PetList.Add((int)jDataArray[i]["ID"], petInfo);
            }
            if (m_uiAreaName != null)
            {
                m_uiAreaName.text = this.CharacterBaseInfo.m_nLocation;
            }
            // In own view the filled object is published as the global self info.
            if (ToShowFriendId <= 0)
            {
                BattleStatus.mSelfCharacterBaseInfo = this.CharacterBaseInfo;
            }
            updateCharacterInfoToUI();
            // Friend view opens the LookUpOther panel unless coming from a match; own view loads
            // owned heads and frames instead.
            if (ToShowFriendId > 0)
            {
                if (!isFromMatch)
                {
                    var lookUpOther = GenericHelper.FindChildByName(mUIRoot, "LookUpOther", true);
                    lookUpOther.SetActive(true);
                    InitLookUpOtherSituation(lookUpOther);
                }
            }
            else
            {
                GetHeadAndFrameSituation();
            }
            // Opens the pets tab only after the pet list exists, so the list and model use fresh
            // data.
            if (ToShowPetInfo)
            {
                ToShowPetInfo = false;
                ShowPetInfo(null);
            }
        }
    }

    /// <summary>
    /// Requests owned items with no body; GetHeadAndFrameFromServer sorts the returned IDs into
    /// headList and frameList.
    /// </summary>
    private void GetHeadAndFrameSituation()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sGetHeadAndFrame;
            m_wwwGetHeadAndFrame = new WWW(url, null, headers);

            StartCoroutine(GetHeadAndFrameFromServer());
        }
        else
        {
            Debug.LogWarning("GetHeadAndFrame no session!");
        }
    }
    private IEnumerator GetHeadAndFrameFromServer()
    {
        yield return m_wwwGetHeadAndFrame;

        if (m_wwwGetHeadAndFrame.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetHeadAndFrame.error);
        }
        else if (m_wwwGetHeadAndFrame.isDone && m_wwwGetHeadAndFrame.text != null)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwGetHeadAndFrame.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;
            JsonData jBaseInfo = jd["Items"];
            if (jBaseInfo.Keys.Count > 0)
            {
                // Item keys are ID strings; int.Parse throws on a key that is not a number.
                foreach (string skey in jBaseInfo.Keys)//skey为头像或头像框的ID
                {
                    int id = int.Parse(skey);
                    // IDs in [20000, 30000) go to headList and IDs in [30000, 40000) go to
                    // frameList; other IDs are ignored.
                    if (id >= 20000 && id < 30000)
                    {
                        headList.Add(id);
                    }
                    else if (id >= 30000 && id < 40000)
                    {
                        frameList.Add(id);
                    }
                }
            }
            if (IsFromStateHome)
            {
                IsFromStateHome = false;
                ChangeHeadSculpture(null);
            }
        }

    }

    #region LookUpOther

    //查看其他玩家信息
    private void InitLookUpOtherSituation(GameObject go)
    {
        // Entry point of the LookUpOther panel; it only starts the player search.
        OnFindPlayerById(go);
    }
    /// <summary>
    /// Posts "id=&lt;viewed id&gt;" to the search endpoint; nothing is sent without a session.
    /// </summary>
    private void OnFindPlayerById(GameObject go)
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            string strs = "id=" + ToShowFriendId.ToString();
            byte[] bsContent = System.Text.Encoding.UTF8.GetBytes(strs);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + searchPlayerUrl;

            m_wwwGetOtherCharacter = new WWW(url, bsContent, headers);

            StartCoroutine(WWWFindPlayerById(go));
        }
    }
    /// <summary>
    /// On rt 0 it binds the follow, watch, join, private-chat and "more" buttons using IsFriend,
    /// IsFans and PlayerInfo, sets the block label from m_isBan, then loads owned heads and frames.
    /// </summary>
    private IEnumerator WWWFindPlayerById(GameObject go)
    {
        yield return m_wwwGetOtherCharacter;
        while (!m_wwwGetOtherCharacter.isDone)
        {
            yield return null;
        }
        if (m_wwwGetOtherCharacter.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetOtherCharacter.error);
        }
        else if (m_wwwGetOtherCharacter.text != null && m_wwwGetOtherCharacter.text != string.Empty)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwGetOtherCharacter.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;
            int rt = (int)jd["rt"];

            if (rt == 0)
            {
                int isfriend = (int)jd["IsFriend"];
                var isFans = (int)jd["IsFans"];
                ShowPlayerInfo(go, isfriend);

                GameObject observeBattle = GenericHelper.FindChildByName(go, "ObserveBattle", false);
                GenericHelper.NGUIOnClickSound(observeBattle, OnObserveBattle, "sound_001");
                GameObject joinBattle = GenericHelper.FindChildByName(go, "JoinBattle", false);
                GenericHelper.NGUIOnClickSound(joinBattle, OnJoinBattle, "sound_001");
                GameObject privateChat = GenericHelper.FindChildByName(go, "PrivateChat", false);
                JsonData PlayerInfo = jd["PlayerInfo"];
                // Chat target built from PlayerInfo and captured by the private-chat click
                // handler.
                var selectPlayerInfor = new ProtoLib.ChatTargetInfo();
                selectPlayerInfor.ID = (int)PlayerInfo["ID"];
                selectPlayerInfor.Name = (string)PlayerInfo["Name"];
                selectPlayerInfor.Border = (int)PlayerInfo["Border"];
                selectPlayerInfor.HeadIcon = (int)PlayerInfo["Icon"];
                selectPlayerInfor.time = 0;
                GenericHelper.NGUIOnClickSound(privateChat, (GameObject tem) => { OnPrivateChat(isFans, selectPlayerInfor); }, "sound_001");

                GameObject moreOption = GenericHelper.FindChildByName(go, "MoreOption", false);
                //更多选项下的操作
                GenericHelper.NGUIOnClickSound(moreOption, OnMore, "sound_001");
                GameObject uimore = GenericHelper.FindChildByName(mUIRoot, "ui_tips_3", true);
                GameObject more_btn2 = GenericHelper.FindChildByName(uimore, "btn_2", true);
                UILabel labelmorebtn2 = GenericHelper.FindChildWidgetByName<UILabel>(more_btn2, "Label", true);

                // The label text also decides what OnMoreBtn2 does next.
                if (CharacterBaseInfo.m_isBan)
                {
                    labelmorebtn2.text = StaticString.delfromblack;
                }
                else
                {
                    labelmorebtn2.text = StaticString.add2black;
                }

                GetHeadAndFrameSituation();
            }
        }
    }
    /// <summary>
    /// Opens the "more" popup. Option 1 invites to a team battle, greyed when the player is
    /// offline; option 2 blocks or unblocks; options 3 to 5 are greyed and show the not-available
    /// tip; the background closes the popup.
    /// </summary>
    private void OnMore(GameObject go)
    {
        GameObject uimore = GenericHelper.FindChildByName(mUIRoot, "ui_tips_3", true);
        uimore.SetActive(true);

        GameObject more_btn1 = GenericHelper.FindChildByName(uimore, "btn_1", true);
        GenericHelper.NGUIOnClickSound(more_btn1, OnMoreBtn1, "sound_001");
        if (ToShowFriendState == 0)
        {
            UISprite spr = more_btn1.GetComponent<UISprite>();
            spr.SetGrey();
            UILabel label = GenericHelper.FindChildWidgetByName<UILabel>(more_btn1, "Label", true);
            label.color = Color.grey;
        }

        GameObject more_btn2 = GenericHelper.FindChildByName(uimore, "btn_2", true);
        GenericHelper.NGUIOnClickSound(more_btn2, OnMoreBtn2, "sound_001");

        UISprite more_btn3 = GenericHelper.FindChildWidgetByName<UISprite>(uimore, "btn_3", true);
        more_btn3.SetGrey();
        UILabel labelmorebtn3 = GenericHelper.FindChildWidgetByName<UILabel>(more_btn3.gameObject, "Label", true);
        labelmorebtn3.color = Color.grey;
        GenericHelper.NGUIOnClickSound(more_btn3.gameObject, NoFunction, "sound_001");

        UISprite more_btn4 = GenericHelper.FindChildWidgetByName<UISprite>(uimore, "btn_4", true);
        more_btn4.SetGrey();
        UILabel labelmorebtn4 = GenericHelper.FindChildWidgetByName<UILabel>(more_btn4.gameObject, "Label", true);
        labelmorebtn4.color = Color.grey;
        GenericHelper.NGUIOnClickSound(more_btn4.gameObject, NoFunction, "sound_001");

        UISprite more_btn5 = GenericHelper.FindChildWidgetByName<UISprite>(uimore, "btn_5", true);
        more_btn5.SetGrey();
        UILabel labelmorebtn5 = GenericHelper.FindChildWidgetByName<UILabel>(more_btn5.gameObject, "Label", true);
        labelmorebtn5.color = Color.grey;
        GenericHelper.NGUIOnClickSound(more_btn5.gameObject, NoFunction, "sound_001");

        GameObject more_btn_bg = GenericHelper.FindChildByName(uimore, "btn_bg", true);
        GenericHelper.NGUIOnClickSound(more_btn_bg, OnBtnBg, "sound_001");
    }

    /// <summary>
    /// Shared handler for options that only show the not-available toast.
    /// </summary>
    private void NoFunction(GameObject go)
    {
        TipsBox.Create(StaticString.nofunction, 1.0f);
    }

    private void OnBtnBg(GameObject go)
    {
        GameObject uimore = GenericHelper.FindChildByName(mUIRoot, "ui_tips_3", true);
        uimore.SetActive(false);
    }


    /// <summary>
    /// An offline player gets a toast; otherwise the invite coroutine runs.
    /// </summary>
    private void OnMoreBtn1(GameObject go)
    {
        if (ToShowFriendState == 0)
        {
            TipsBox.Create(StaticString.playeroffline, 2.0f);
            return;
        }
        StartCoroutine(InviteFriendToTeamBattle());
    }
    /// <summary>
    /// Closes the popup, then dispatches on the current label text: the add text asks to block and
    /// the remove text unblocks. Any other text does nothing.
    /// </summary>
    private void OnMoreBtn2(GameObject go)
    {
        GameObject uimore = GenericHelper.FindChildByName(mUIRoot, "ui_tips_3", true);
        uimore.SetActive(false);

        UILabel label = GenericHelper.FindChildWidgetByName<UILabel>(go, "Label", true);
        if (label.text == StaticString.add2black)
            OnBtnBlack(null);
        else if (label.text == StaticString.delfromblack)
            OnBtnDelBlack(null);
    }

    /// <summary>
    /// Blocking asks for confirmation first; QuestBlack sends the request when the player confirms.
    /// </summary>
    private void OnBtnBlack(GameObject go)
    {
        if (ToShowFriendId == 0)
            return;

        MessageBox.Create(StaticString.confireBlack, StaticString.yes, StaticString.no, QuestBlack);
    }

    /// <summary>
    /// Posts "id=&lt;viewed id&gt;" to the add-ban path; WwwAddBan handles the reply.
    /// </summary>
    private void QuestBlack()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());

            string strs = "id=" + ToShowFriendId.ToString();
            byte[] bsContent = System.Text.Encoding.UTF8.GetBytes(strs);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + addBanUrl;

            mWwwAddBan = new WWW(url, bsContent, headers);
            StartCoroutine(WwwAddBan());
        }
    }
    /// <summary>
    /// Unblocking sends at once without a confirmation box.
    /// </summary>
    private void OnBtnDelBlack(GameObject go)
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());

            string strs = "id=" + ToShowFriendId.ToString();
            byte[] bsContent = System.Text.Encoding.UTF8.GetBytes(strs);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + delBanUrl;

            mWwwDelBan = new WWW(url, bsContent, headers);

            StartCoroutine(WWWDelBan());
        }
    }
    /// <summary>
    /// isfriend 0 binds a follow action. Values 1 and 2 grey the button and set the followed text;
    /// clicking then only shows a toast. Other values bind nothing.
    /// </summary>
    private void ShowPlayerInfo(GameObject go, int isfriend)
    {
        GameObject attention = GenericHelper.FindChildByName(go, "Attention", false);
        if (isfriend == 0)
        {
            GenericHelper.NGUIOnClickSound(attention, (GameObject tem) => { OnAttention(attention, isfriend); }, "sound_001");
        }
        else if (isfriend == 1 || isfriend == 2)
        {
            UISprite sprite = attention.GetComponent<UISprite>();
            if (sprite)
            {
                sprite.SetGrey();
            }
            UILabel label = GenericHelper.FindChildWidgetByName<UILabel>(attention, "Label", false);
            if (label)
            {
                label.text = StaticString.attentioned;
            }
            GenericHelper.NGUIOnClickSound(attention, (GameObject tem) => { OnAttention(attention, isfriend); }, "sound_001");

        }
    }
    /// <summary>
    /// A nonzero isAttention means already followed, so only a toast is shown and no request is
    /// sent.
    /// </summary>
    private void OnAttention(GameObject go, int isAttention)
    {
        if (isAttention != 0)
        {
            TipsBox.Create(StaticString.attentioned, 1.0f);
            return;
        }
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            string strs = "id=" + ToShowFriendId.ToString();
            byte[] bsContent = System.Text.Encoding.UTF8.GetBytes(strs);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + addAttentionUrl;

            mWwwAddAttention = new WWW(url, bsContent, headers);
            StartCoroutine(WwwAddAttention(go));
        }
    }

    /// <summary>
    /// Any non-empty reply that passes the login check greys the button and rebinds it with
    /// isfriend 1, so a second click only shows the toast.
    /// </summary>
    private IEnumerator WwwAddAttention(GameObject go)
    {
        yield return mWwwAddAttention;
        if (mWwwAddAttention.error != null)
        {
            Debug.LogWarning("fail to request: " + mWwwAddAttention.error);
        }
        else if ((mWwwAddAttention.text != null) && (mWwwAddAttention.text != string.Empty))
        {
            JsonData jd = JsonMapper.ToObject(mWwwAddAttention.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;
            UISprite attentionSprite = go.GetComponent<UISprite>();
            if (attentionSprite)
            {
                attentionSprite.SetGrey();
            }
            UILabel label = GenericHelper.FindChildWidgetByName<UILabel>(go, "Label", false);
            if (label)
            {
                label.text = StaticString.attentioned;
            }
            ShowPlayerInfo(go, 1);
        }

    }
    /// <summary>
    /// Waits 0.1 s, then switches to the team-battle state. The invite is sent only when the
    /// player's own star count is at least 2000; below that it stops after the switch.
    /// </summary>
    private IEnumerator InviteFriendToTeamBattle()
    {
        yield return new WaitForSeconds(0.1f);
        if (ToShowFriendId != 0)
        {
            StateMainCity.share.ToTeamBattle();
            if (BattleStatus.mSelfCharacterBaseInfo.m_nStar < 2000)
            {
                yield break;
            }
            List<int> lFriendID = new List<int>();
            lFriendID.Add(ToShowFriendId);
            StateTeamBattle.StTeamBattle.SendInviteFriend(lFriendID);
        }
    }
    private void OnObserveBattle(GameObject go)
    {
        TipsBox.Create(StaticString.nofunction, 1.5f);
    }
    private void OnJoinBattle(GameObject go)
    {

    }
    /// <summary>
    /// isFan 1 means mutual follow, which opens private chat; any other value shows the
    /// must-follow-each-other toast.
    /// </summary>
    private void OnPrivateChat(int isFan, ProtoLib.ChatTargetInfo info)
    {
        if (isFan == 1)
        {//互相关注
            StateCommon.share.ToNull();
            StateMainCity.share.ToPrivateChat(true, info);//其他的玩家
        }
        else
        {
            TipsBox.Create(StaticString.attentionEachOther, 1.0f);
        }
    }
    #endregion


    /// <summary>
    /// 更新角色界面
    /// </summary>
    private void updateCharacterInfoToUI()
    {
        // Redraws only the tab that Status names; an unknown value falls back to the personal tab.
        switch (m_nStatus)
        {
            case PAGE_STATUS.PS_ROLEINFO:
            default:
                {
                    updateRoleInfo();
                }
                break;
            case PAGE_STATUS.PS_PETINFO:
                {
                    updatePetInfo();
                }
                break;
            case PAGE_STATUS.PS_LEVELINFO:
                {
                    updateLevelInfo();
                }
                break;
        }
    }

    /// <summary>
    /// Refreshes the owned and using labels of the cells on the current page after a head or frame
    /// change. It works on heads or frames depending on isFrameChoice and leaves cells and
    /// highlight in place.
    /// </summary>
    private void updateHeadAndFrame()
    {
        if (templates == null || uiGridInRoleInfo == null)
        {
            return;
        }
        int currentHeadOrFrameId = 0;
        List<int> list = null;
        if (!isFrameChoice)
        {
            currentHeadOrFrameId = this.CharacterBaseInfo.m_nIconID;
            list = headList;
        }
        else
        {
            currentHeadOrFrameId = this.CharacterBaseInfo.m_nBorderID;
            list = frameList;
        }
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < templates.Count; i++)
        {
            GameObject item = templates[i];
            if (item != null)
            {
                UISprite iconNameSprite = GenericHelper.FindChildWidgetByName<UISprite>(item, "HeadSprite", false);
                // The ID is read back from each cell's sprite name, so the labels follow the newly
                // equipped ID without rebuilding the page.
                int headOrFrameId = isFrameChoice ?
                       ConfigInfoManager.CfgInfoMgr.GetFrameIconID(iconNameSprite.spriteName) :
                       ConfigInfoManager.CfgInfoMgr.GetHeadIconID(iconNameSprite.spriteName);
                UILabel notGet = GenericHelper.FindChildWidgetByName<UILabel>(item, "NotGet", true);
                bool contains = list.Contains(headOrFrameId);
                if (contains)
                {
                    if (currentHeadOrFrameId == headOrFrameId)
                    {
                        notGet.text = StaticString.usingNow;
                    }
                    else
                    {
                        notGet.text = StaticString.alreadyGet;
                    }
                }
                else
                {
                    GameObject sprite = GenericHelper.FindChildByName(item, "Sprite", true);
                    if (sprite != null)
                    {
                        UISprite Background = sprite.GetComponentInChildren<UISprite>();
                        if (Background != null)
                        {
                            Background.SetGrey();
                        }
                    }
                    notGet.text = StaticString.notGet;
                }

            }
        }
        uiGridInRoleInfo.GetComponent<UIGrid>().repositionNow = true;

    }

    /// <summary>
    /// 更新RoleInfo界面
    /// </summary>
    private void updateRoleInfo()
    {
        // Writes header widgets only when CreateUI found them, then redraws the personal stats.
        // Here the stars label shows the plain count, not the count over the threshold.
        if (m_uiHeadIconSprite != null)
        {
            m_uiHeadIconSprite.spriteName = ConfigInfo.GetHeadIconName(this.CharacterBaseInfo.m_nIconID);
        }
        if (m_uiHeadFrameIconSprite != null)
        {
            m_uiHeadFrameIconSprite.spriteName = ConfigInfo.GetFrameIconName(this.CharacterBaseInfo.m_nBorderID);
        }
        if (m_uilblCharName != null)
        {
            m_uilblCharName.text = this.CharacterBaseInfo.m_sCharacterName;
        }
        if (m_uilblDesc != null)
        {
            m_uilblDesc.text = this.CharacterBaseInfo.m_sDesc;
        }
        if (m_uiPlayerID != null)
        {
            m_uiPlayerID.text = this.CharacterBaseInfo.m_nCharacterID.ToString();
        }

        UILabel Level = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "Level", true);
        UILabel Star = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "Star", true);
        UILabel GameAmount = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "GameAmount", true);
        UILabel EatPeople = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "EatPeople", true);
        UILabel BeEaten = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "BeEaten", true);
        UILabel SoloScore = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "SoloScore", true);
        UILabel UnlimitScore = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "UnlimitScore", true);
        UILabel ItemScore = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "ItemScore", true);
        UILabel PetName = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "PetName", true);

        UILabel SelfDescription = GenericHelper.FindChildWidgetByName<UILabel>(roleInfo, "SelfDescription", true);
        if (!string.IsNullOrEmpty(this.CharacterBaseInfo.m_sDesc))
        {
            SelfDescription.text = this.CharacterBaseInfo.m_sDesc;
        }
        else
        {
            SelfDescription.text = StaticString.noSelfDescription;
        }

        string sGradeName = ConfigInfo.GetGradeName(this.CharacterBaseInfo.m_nStar);
        // The small icon next to the name shows the trophy of the current grade.
        UISprite icon = GenericHelper.FindChildWidgetByName<UISprite>(m_uilblCharName.gameObject, "Sprite", false);
        if (icon != null)
        {
            icon.spriteName = ConfigInfoManager.CfgInfoMgr.GetTrophyIcon(sGradeName);
        }

        Level.text = sGradeName;
        Star.text = this.CharacterBaseInfo.m_nStar.ToString();
        GameAmount.text = this.CharacterBaseInfo.m_nTotalGame.ToString();
        EatPeople.text = this.CharacterBaseInfo.m_nTotalEat.ToString();
        BeEaten.text = this.CharacterBaseInfo.m_nTotalBeEaten.ToString();
        SoloScore.text = this.CharacterBaseInfo.m_nTopSingleMass;
        UnlimitScore.text = this.CharacterBaseInfo.m_nTopEndlessPoint.ToString();
        ItemScore.text = this.CharacterBaseInfo.m_nTopTeamMass;
        PetName.text = TutorialManager.TutorialOpen ? ConfigInfoManager.CfgInfoMgr.GetPetName(10000) : ConfigInfoManager.CfgInfoMgr.GetPetName(this.CharacterBaseInfo.m_nPopularPet);
    }

    /// <summary>
    /// 更新LevelInfo界面
    /// </summary>
    private void updateLevelInfo()
    {
        // Grade, threshold and next grade all come from the star count through ConfigInfo.
        string sGradeName = ConfigInfo.GetGradeName(this.CharacterBaseInfo.m_nStar);
        int nNeedStarNum = ConfigInfo.GetNeedStarNum(sGradeName);
        string sNextGradeName = ConfigInfo.GetNextGradeName(sGradeName);
        int nNextNeedStarNum = ConfigInfo.GetNeedStarNum(sNextGradeName);
        if (m_uilblCurrentGrade != null)
        {
            m_uilblCurrentGrade.text = sGradeName;
        }
        if (m_uiCurrentTrophyIcon != null)
        {
            m_uiCurrentTrophyIcon.spriteName = ConfigInfoManager.CfgInfoMgr.GetTrophyIcon(sGradeName);
        }
        if (m_uiNextTrophyIcon != null)
        {
            m_uiNextTrophyIcon.spriteName = ConfigInfoManager.CfgInfoMgr.GetNextTrophyIcon(sGradeName);
        }
        if (m_uilblNeedStarToLV != null)
        {
            // At the last grade the next-grade text and the stars-needed line are cleared.
            if (ConfigInfoManager.CfgInfoMgr.IsLastGrade(sGradeName))
            {
                if (m_uilblNextGrade != null)
                {
                    m_uilblNextGrade.text = string.Empty;
                }
                m_uilblNeedStarToLV.enabled = false;
                m_uilblNeedStarToLV.text = string.Empty;
            }
            else
            {
                if (m_uilblNextGrade != null)
                {
                    m_uilblNextGrade.text = sNextGradeName;
                }
                m_uilblNeedStarToLV.enabled = true;
                // Stars still needed are the grade threshold minus the current stars; for example
                // a threshold of 30 with 22 stars shows 8 in red.
                m_uilblNeedStarToLV.text = "还差[FF0000]" + (nNeedStarNum - this.CharacterBaseInfo.m_nStar).ToString() + "[-]颗星就能升级到" + sNextGradeName + "段位";
            }
        }
    }

    /// <summary>
    /// 更新PetInfo界面
    /// </summary>
    private void updatePetInfo()
    {
        // Redraws the pets tab around the battle pet. It resets m_nChoosePetIndex to that pet,
        // sets name, description and status tag, swaps the model, plays the pet's sound, then
        // rebuilds the list.
        UILabel PetName = GenericHelper.FindChildWidgetByName<UILabel>(this.petInfo, "PetName", false);
        UILabel PetDescription = GenericHelper.FindChildWidgetByName<UILabel>(this.petInfo, "PetDescription", false);
        //显示召唤兽是否上阵的标志
        UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(PetName.gameObject, "SpriteStatus", false);

        //根据默认选择的序号 设置 召唤兽 显示的信息
        m_nChoosePetIndex = ConfigInfoManager.CfgInfoMgr.GetIndexByPetID(this.CharacterBaseInfo.m_nBattlePet);
        PetBaseInfo petInfo = ConfigInfoManager.CfgInfoMgr.GetPetBaseInfoByIndex(m_nChoosePetIndex);
        if (petInfo != null)
        {
            if (PetDescription != null)
            {
                PetDescription.text = petInfo.m_sDesc;
            }
            if (sprite != null)
            {
                sprite.spriteName = m_sStatusSpriteName[(int)GET_PET_STATUS.GPS_BATTLE];
            }
            changePetModel(petInfo.m_nPetID);
            AudioSource audio = null;
            // Reuses the AudioSource on the 3D node or adds one, and stops any sound still playing
            // before loading the new clip.
            if (m_obj3DPetModel.GetComponent<AudioSource>() == null)
            {
                audio = m_obj3DPetModel.AddComponent<AudioSource>();
            }
            else
            {
                audio = m_obj3DPetModel.GetComponent<AudioSource>();
            }
            if (audio.isPlaying)
            {
                audio.Stop();
            }
            audio.clip = AudioManager.AudioMgr.LoadSound(petInfo.m_sSound, string.Empty);
            // Volume is 0 with sound effects off, 20% of music volume during the tutorial, and
            // full music volume otherwise.
            if (!StateSettings.isSoundEffectOn)//如果无声音模式开启则静音
            {
                audio.volume = 0f;
            }
            else if (TutorialManager.TutorialOpen)
            {
                audio.volume = AudioManager.AudioMgr.m_fMusicVolume * 0.2f;
            }
            else
            {
                audio.volume = AudioManager.AudioMgr.m_fMusicVolume;
            }
            audio.Play();
        }
        else
        {
            // Without a config entry for the index, the name and description are looked up by the
            // battle pet ID instead.
            if (PetName != null)
            {
                PetName.text = ConfigInfoManager.CfgInfoMgr.GetPetName(this.m_CharacterBaseInfo.m_nBattlePet);
            }
            if (PetDescription != null)
            {
                PetDescription.text = ConfigInfoManager.CfgInfoMgr.GetPetDes(this.m_CharacterBaseInfo.m_nBattlePet);
            }
            if (sprite != null)
            {
                sprite.spriteName = m_sStatusSpriteName[(int)GET_PET_STATUS.GPS_BATTLE];
            }
            changePetModel(this.CharacterBaseInfo.m_nBattlePet);
        }

        // The list is rebuilt on every refresh, since HideAllInfos emptied petInfos.
        ShowPetItemList();
    }

    /// <summary>
    /// Fills all three dropdowns from the current indices and then adds the change handlers, so
    /// filling them does not fire the handlers.
    /// </summary>
    private void updatePopListInfo()
    {
        updatePopList1();
        updatePopList2();
        updatePopList3();
        EventDelegate.Add(m_popList1.onChange, DoUpdateProvinceInfo);
        EventDelegate.Add(m_popList2.onChange, DoUpdateCityInfo);
        EventDelegate.Add(m_popList3.onChange, DoUpdateDistrictInfo);

    }

    /// <summary>
    /// A new province resets city and district to 0 and refills the two lower lists. Re-selecting
    /// the same province changes nothing.
    /// </summary>
    private void DoUpdateProvinceInfo()
    {
        int oldIndex = m_nProvinceIndex;
        ChinaLocation loaction = ConfigInfoManager.CfgInfoMgr.m_ChinaLoaction;
        if (m_popList1 != null)
        {
            m_nProvinceIndex = loaction.GetChildIndexByName(m_popList1.value);
        }
        if (m_nProvinceIndex != oldIndex)
        {
            m_nCityIndex = 0;
            m_nDistrictIndex = 0;
            updatePopList2();
            updatePopList3();
        }
    }

    /// <summary>
    /// A province marked IsCity has no city level, so the city index stays 0; otherwise the index
    /// is looked up by name among the province's children.
    /// </summary>
    private void DoUpdateCityInfo()
    {
        int oldIndex = m_nCityIndex;
        ChinaLocation loaction = ConfigInfoManager.CfgInfoMgr.m_ChinaLoaction;
        if (m_nProvinceIndex < 0 || m_nProvinceIndex >= loaction.LChildLocationName.Count)
        {
            return;
        }
        if (m_popList2 != null)
        {
            if (loaction.LChildLocationName[m_nProvinceIndex].IsCity)
            {
                m_nCityIndex = 0;
            }
            else
            {
                m_nCityIndex = loaction.LChildLocationName[m_nProvinceIndex].GetChildIndexByName(m_popList2.value);
            }
        }
        if (m_nCityIndex != oldIndex)
        {
            m_nDistrictIndex = 0;
            updatePopList3();
        }
    }

    /// <summary>
    /// In an IsCity province the district is a direct child of the province; otherwise it is a
    /// child of the chosen city, and an invalid city index leaves the district unchanged.
    /// </summary>
    private void DoUpdateDistrictInfo()
    {
        ChinaLocation loaction = ConfigInfoManager.CfgInfoMgr.m_ChinaLoaction;
        if (m_nProvinceIndex < 0 || m_nProvinceIndex >= loaction.LChildLocationName.Count)
        {
            return;
        }
        if (m_popList3 != null)
        {
            if (loaction.LChildLocationName[m_nProvinceIndex].IsCity)
            {
                m_nDistrictIndex = loaction.LChildLocationName[m_nProvinceIndex].GetChildIndexByName(m_popList3.value);
            }
            else
            {
                if (m_nCityIndex < 0 || m_nCityIndex >= loaction.LChildLocationName[m_nProvinceIndex].LChildLocationName.Count)
                {
                    return;
                }
                m_nDistrictIndex = loaction.LChildLocationName[m_nProvinceIndex].LChildLocationName[m_nCityIndex].GetChildIndexByName(m_popList3.value);
            }
        }
    }

    /// <summary>
    /// 根据序号和下拉框的选择直接更新所在地点的省
    /// </summary>
    private void updatePopList1()
    {
        // Lists every province. An out-of-range index resets all three indices to -1 and shows the
        // choose-province prompt; an empty tree shows the prompt without resetting.
        if (m_popList1 != null)
        {
            ChinaLocation loaction = ConfigInfoManager.CfgInfoMgr.m_ChinaLoaction;
            m_popList1.items.Clear();
            for (int i = 0; i < loaction.LChildLocationName.Count; i++)
            {
                m_popList1.items.Add(loaction.LChildLocationName[i].LocationName);
            }
            if (loaction.LChildLocationName.Count > 0)
            {
                if (m_nProvinceIndex < 0 || m_nProvinceIndex >= loaction.LChildLocationName.Count)
                {
                    m_nProvinceIndex = -1;
                    m_nCityIndex = -1;
                    m_nDistrictIndex = -1;
                    m_popList1.value = "点击选择所在省市";
                }
                else
                {
                    m_popList1.value = loaction.LChildLocationName[m_nProvinceIndex].LocationName;
                }

            }
            else
            {
                m_popList1.value = "点击选择所在省市";
            }
        }
    }

    /// <summary>
    /// 根据序号和下拉框的选择直接更新所在地点的市
    /// </summary>
    private void updatePopList2()
    {
        // With no valid province it shows the choose-province prompt. An IsCity province lists
        // itself as the only city. Otherwise it lists the cities, and an invalid city index is
        // reset to 0 along with the district.
        if (m_popList2 != null)
        {
            ChinaLocation loaction = ConfigInfoManager.CfgInfoMgr.m_ChinaLoaction;
            m_popList2.items.Clear();
            if (m_nProvinceIndex < 0 || m_nProvinceIndex >= loaction.LChildLocationName.Count)
            {
                m_popList2.value = "请先选择省市";
                return;
            }
            ChinaLocation location = loaction.LChildLocationName[m_nProvinceIndex];
            if (location.IsCity)
            {
                m_popList2.items.Add(location.LocationName);
                m_popList2.value = location.LocationName;

            }
            else
            {
                for (int i = 0; i < location.LChildLocationName.Count; i++)
                {
                    m_popList2.items.Add(location.LChildLocationName[i].LocationName);
                }

                if (location.LChildLocationName.Count > 0)
                {
                    if (m_nCityIndex < 0 || m_nCityIndex >= location.LChildLocationName.Count)
                    {
                        m_nCityIndex = 0;
                        m_nDistrictIndex = 0;
                    }
                    m_popList2.value = location.LChildLocationName[m_nCityIndex].LocationName;
                }
                else
                {
                    m_popList2.value = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// 根据序号和下拉框的选择直接更新所在地点的区
    /// </summary>
    private void updatePopList3()
    {
        // For an IsCity province the districts are the province's children; otherwise they are the
        // chosen city's children. An invalid district index falls back to 0, and an empty level
        // shows an empty value.
        if (m_popList3 != null)
        {
            ChinaLocation loaction = ConfigInfoManager.CfgInfoMgr.m_ChinaLoaction;
            m_popList3.items.Clear();

            if (m_nProvinceIndex < 0 || m_nProvinceIndex >= loaction.LChildLocationName.Count)
            {
                m_popList3.value = "请先选择市";
                return;
            }
            ChinaLocation location = loaction.LChildLocationName[m_nProvinceIndex];
            if (location.IsCity)
            {
                for (int i = 0; i < location.LChildLocationName.Count; i++)
                {
                    m_popList3.items.Add(location.LChildLocationName[i].LocationName);
                }

                if (location.LChildLocationName.Count > 0)
                {
                    if (m_nDistrictIndex < 0 || m_nDistrictIndex >= location.LChildLocationName.Count)
                    {
                        m_nDistrictIndex = 0;
                    }
                    m_popList3.value = location.LChildLocationName[m_nDistrictIndex].LocationName;
                }
                else
                {
                    m_popList3.value = string.Empty;
                }
            }
            else
            {
                if (m_nCityIndex < 0 || m_nCityIndex >= location.LChildLocationName.Count)
                {
                    m_popList3.value = string.Empty;
                    return;
                }
                location = location.LChildLocationName[m_nCityIndex];
                for (int i = 0; i < location.LChildLocationName.Count; i++)
                {
                    m_popList3.items.Add(location.LChildLocationName[i].LocationName);
                }
                if (location.LChildLocationName.Count > 0)
                {
                    if (m_nDistrictIndex < 0 || m_nDistrictIndex >= location.LChildLocationName.Count)
                    {
                        m_nDistrictIndex = 0;
                    }
                    m_popList3.value = location.LChildLocationName[m_nDistrictIndex].LocationName;
                }
                else
                {
                    m_popList3.value = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// 动态修改状态按钮图标
    /// </summary>
    private void changeStatusButtonSprite()
    {
        // Exactly one "on" sprite is shown, the current tab's, and the other two tabs show their
        // "off" sprite; unknown values are treated as the personal tab.
        switch (m_nStatus)
        {
            case PAGE_STATUS.PS_ROLEINFO:
            default:
                {
                    if (m_uibtnOnRoleStatus != null)
                    {
                        m_uibtnOnRoleStatus.gameObject.SetActive(true);
                    }
                    if (m_uibtnOnPetStatus != null)
                    {
                        m_uibtnOnPetStatus.gameObject.SetActive(false);
                    }
                    if (m_uibtnOnLevelStatus != null)
                    {
                        m_uibtnOnLevelStatus.gameObject.SetActive(false);
                    }
                    if (m_uibtnOffRoleStatus != null)
                    {
                        m_uibtnOffRoleStatus.gameObject.SetActive(false);
                    }
                    if (m_uibtnOffPetStatus != null)
                    {
                        m_uibtnOffPetStatus.gameObject.SetActive(true);
                    }
                    if (m_uibtnOffLevelStatus != null)
                    {
                        m_uibtnOffLevelStatus.gameObject.SetActive(true);
                    }
                }
                break;
            case PAGE_STATUS.PS_PETINFO:
                {
                    if (m_uibtnOnRoleStatus != null)
                    {
                        m_uibtnOnRoleStatus.gameObject.SetActive(false);
                    }
                    if (m_uibtnOnPetStatus != null)
                    {
                        m_uibtnOnPetStatus.gameObject.SetActive(true);
                    }
                    if (m_uibtnOnLevelStatus != null)
                    {
                        m_uibtnOnLevelStatus.gameObject.SetActive(false);
                    }
                    if (m_uibtnOffRoleStatus != null)
                    {
                        m_uibtnOffRoleStatus.gameObject.SetActive(true);
                    }
                    if (m_uibtnOffPetStatus != null)
                    {
                        m_uibtnOffPetStatus.gameObject.SetActive(false);
                    }
                    if (m_uibtnOffLevelStatus != null)
                    {
                        m_uibtnOffLevelStatus.gameObject.SetActive(true);
                    }
                }
                break;
            case PAGE_STATUS.PS_LEVELINFO:
                {
                    if (m_uibtnOnRoleStatus != null)
                    {
                        m_uibtnOnRoleStatus.gameObject.SetActive(false);
                    }
                    if (m_uibtnOnPetStatus != null)
                    {
                        m_uibtnOnPetStatus.gameObject.SetActive(false);
                    }
                    if (m_uibtnOnLevelStatus != null)
                    {
                        m_uibtnOnLevelStatus.gameObject.SetActive(true);
                    }
                    if (m_uibtnOffRoleStatus != null)
                    {
                        m_uibtnOffRoleStatus.gameObject.SetActive(true);
                    }
                    if (m_uibtnOffPetStatus != null)
                    {
                        m_uibtnOffPetStatus.gameObject.SetActive(true);
                    }
                    if (m_uibtnOffLevelStatus != null)
                    {
                        m_uibtnOffLevelStatus.gameObject.SetActive(false);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 修改召唤兽
    /// </summary>
    private void changePetModel(int nPetID, bool bChangSkin = false)
    {
        // With bChangSkin false this switches the shown pet and reloads its skin page state; with
        // true it only reloads the model for the current pet after a skin change.
        if (!bChangSkin)
        {
            m_nCurrentPetID = nPetID;
        }
        if (m_obj3DPetModel != null)
        {
            // The first Animation under the 3D node is taken as the old model and destroyed at
            // once. During the tutorial an existing model is kept and the method returns before
            // loading anything.
            Animation preAni = m_obj3DPetModel.gameObject.GetComponentInChildren<Animation>();
            if (preAni != null)
            {
                if (TutorialManager.TutorialOpen)
                {
                    return;
                }
                UnityEngine.Object.DestroyImmediate(preAni.gameObject);
            }

            string modelname = ConfigInfoManager.CfgInfoMgr.GetPetModelName(m_nCurrentPetID);
            string bundleName = null;
            PetInfo petinfo = null;
            // If the player owns the pet with a valid skin index, the label shows the base name
            // for skin 0 and the skin's name otherwise. A configured skin replaces the model name,
            // and the base model name becomes the bundle name.
            if (this.CharacterBaseInfo.m_PetList.TryGetValue(m_nCurrentPetID, out petinfo)
              && petinfo.m_nPetCurrentSkin >= 0 && petinfo.m_nPetCurrentSkin < petinfo.m_PetBaseInfo.m_lSkins.Count)
            {
                int nSkinID = petinfo.m_PetBaseInfo.m_lSkins[petinfo.m_nPetCurrentSkin];
                UILabel PetName = GenericHelper.FindChildWidgetByName<UILabel>(petInfo, "PetName", false);
                if (PetName != null)
                {
                    if (petinfo.m_nPetCurrentSkin == 0)
                    {
                        PetName.text = petinfo.m_PetBaseInfo.m_sPetName;
                    }
                    else
                    {
                        PetName.text = ConfigInfoManager.CfgInfoMgr.GetSkinName(nSkinID);
                    }
                }
                SkinConfig skinInfo = ConfigInfoManager.CfgInfoMgr.GetSkinInfo(nSkinID);
                if (skinInfo != null)
                {
                    bundleName = modelname;
                    modelname = skinInfo.ModelName;
                }
            }
            GameObject objPetModel = UnityEngine.Object.Instantiate(ResManager.LoadModel(modelname, string.Empty, bundleName)) as GameObject;
            if (objPetModel != null)
            {
                objPetModel.transform.parent = m_obj3DPetModel.transform;
                objPetModel.transform.localEulerAngles = Vector3.zero;
                // Fixed local placement, 165-degree turn and 200x scale inside the 3D node; the
                // model loops its animation.
                objPetModel.transform.localPosition = new Vector3(0, -100f, 500f);
                objPetModel.transform.Rotate(new Vector3(0, 165, 0));
                objPetModel.transform.localScale = new Vector3(200, 200, 200);
                preAni = objPetModel.GetComponent<Animation>();
                if (preAni != null)
                {
                    preAni.wrapMode = WrapMode.Loop;
                }
                // A child named "shadow" is moved to local y 0 so it sits at the model's base.
                Transform shadowTran = objPetModel.transform.Find("shadow");
                if (shadowTran != null)
                {
                    shadowTran.localPosition = new Vector3(shadowTran.localPosition.x, 0, shadowTran.localPosition.z);
                }
                m_objPetModel = objPetModel;
            }

        }
        // Skin page state is reset only when the pet itself changes.
        if (!bChangSkin)
        {
            initSkinInfo(nPetID);
        }
    }

    /// <summary>
    /// 根据召唤兽的序号修改召唤兽的对应图标
    /// </summary>
    private void updatePetIcon(int nPetID, string sIconName)
    {
        // Finds the grid position by counting non-null petInfos entries before the matching pet
        // ID, then sets that grid child's icon. This relies on the grid children being in petInfos
        // order.
        if (m_objUIGridInPetInfo != null)
        {
            int nCount = 0;
            for (int i = 0; i < petInfos.Count; ++i)
            {
                if (petInfos[i] != null)
                {
                    if (petInfos[i].m_nPetID == nPetID)
                    {
                        break;
                    }
                    ++nCount;
                }
            }

            int nEvtCount = m_objUIGridInPetInfo.transform.childCount;
            Transform obj_node = m_objUIGridInPetInfo.transform.GetChild(nCount);
            UISprite headSprite = GenericHelper.FindChildWidgetByName<UISprite>(obj_node.gameObject, "HeadSprite", true);
            headSprite.spriteName = sIconName;
        }
    }

    /// <summary>
    /// 召唤兽信息界面召唤兽显示
    /// </summary>
    private void ShowPetItemList()
    {
        // Rebuilds the pet grid in a fixed order. The battle pet comes first, then owned pets with
        // an unviewed reward, then the other owned pets, then config pets the player does not own.
        clearPetGridObjs(m_objUIGridInPetInfo);
        petInfos.Clear();
        // Only the battle pet's config entry is added here; the owned loop below skips it.
        foreach (KeyValuePair<int, PetBaseInfo> item in ConfigInfoManager.CfgInfoMgr.m_CharPetBaseInfo)
        {
            if (m_CharacterBaseInfo.m_nBattlePet == item.Key)
            {
                petInfos.Add(item.Value);
                break;
            }
        }

        List<PetBaseInfo> otherPetInfo = new List<PetBaseInfo>();
        foreach (KeyValuePair<int, PetInfo> pair in this.CharacterBaseInfo.m_PetList)
        {
            if (m_CharacterBaseInfo.m_nBattlePet != pair.Key)
            {
                if (BattleStatus.allItemRewardID.Contains(pair.Key))
                {
                    petInfos.Add(pair.Value.m_PetBaseInfo);
                }
                else
                {
                    otherPetInfo.Add(pair.Value.m_PetBaseInfo);
                }
            }
        }
        foreach (PetBaseInfo item in otherPetInfo)
        {
            petInfos.Add(item);
        }

        //第3步：未拥有的召唤兽（置灰）
        foreach (KeyValuePair<int, PetBaseInfo> pair in ConfigInfoManager.CfgInfoMgr.m_CharPetBaseInfo)
        {
            // Unowned pets are taken from config; the ContainsKey check keeps owned pets from
            // appearing twice.
            int nPetID = pair.Key;
            //注意不要重了
            if (!this.CharacterBaseInfo.m_PetList.ContainsKey(nPetID))
            {
                petInfos.Add(pair.Value);
            }
        }

        for (int i = 0; i < petInfos.Count; i++)
        {
            PetBaseInfo petInfo = petInfos[i];
            if (petInfo != null)
            {
                GameObject obj = NGUITools.AddChild(m_objUIGridInPetInfo, m_objPetTemplateItem);
                // The cell name ends with its index in petInfos; ChoosePetIcon parses that suffix
                // to find the entry.
                obj.name = "PetItem" + i.ToString();
                obj.SetActive(true);
                GenericHelper.NGUIOnClickSound(obj, ChoosePetIcon, "sound_001");

                UISprite headSprite = GenericHelper.FindChildWidgetByName<UISprite>(obj, "HeadSprite", false);
                headSprite.spriteName = petInfo.m_sIconName;
                UISprite choosenSprite = GenericHelper.FindChildWidgetByName<UISprite>(obj, "ChooseSprite", false);
                // Marks the battle pet's cell as chosen at full alpha; the others get an
                // almost-zero alpha, so they stay active but cannot be seen.
                if (m_CharacterBaseInfo.m_nBattlePet == petInfo.m_nPetID)
                {
                    m_nChoosePetIndex = i;
                    choosenSprite.color = new Color(choosenSprite.color.r, choosenSprite.color.g, choosenSprite.color.b, 1f);
                }
                else
                {
                    choosenSprite.color = new Color(choosenSprite.color.r, choosenSprite.color.g, choosenSprite.color.b, 0.001f);
                }
                UILabel belongTo = GenericHelper.FindChildWidgetByName<UILabel>(obj, "Belong", false);
                belongTo.color = new Color(belongTo.color.r, belongTo.color.g, belongTo.color.b, 0.001f);
                UILabel notGet = GenericHelper.FindChildWidgetByName<UILabel>(obj, "NotGet", false);
                notGet.gameObject.SetActive(true);
                UISprite battleStatus = GenericHelper.FindChildWidgetByName<UISprite>(obj, "BattleStatus", false);
                battleStatus.gameObject.SetActive(false);
                // Owned pets hide the grey background and not-owned text and show the battle tag,
                // which stays visible only on the battle pet. The chosen cell also sets the battle
                // button and status.
                if (m_CharacterBaseInfo.IsContainsPet(petInfo.m_nPetID))
                {
                    UISprite background = GenericHelper.FindChildWidgetByName<UISprite>(obj, "Sprite", false);
                    background.gameObject.SetActive(false);
                    notGet.gameObject.SetActive(false);
                    battleStatus.gameObject.SetActive(true);
                    if (m_CharacterBaseInfo.m_nBattlePet == petInfo.m_nPetID)
                    {//如果是选定的召唤兽
                        battleStatus.spriteName = "chuzhanbiaoqian";
                        if (m_nChoosePetIndex == i)
                        {
                            setButtonToBattle(false);
                            setBattleStatus(true);
                        }
                    }
                    else
                    {//不是选定的召唤兽
                        battleStatus.gameObject.SetActive(false);
                        if (BattleStatus.allItemRewardID.Contains(petInfos[i].m_nPetID))
                        {
                            GameObject RedPot = GenericHelper.FindChildByName(obj, "new", true);
                            if (RedPot)
                            {
                                RedPot.SetActive(true);
                            }
                        }
                        if (m_nChoosePetIndex == i)
                        {
                            setButtonToBattle(true);
                            setBattleStatus(false);
                        }
                    }
                    headSprite.SetNormal();
                    PetInfo outpetinfo = null;
                    // An owned pet shows its current skin's icon when the skin index is valid and
                    // the skin defines one.
                    if (this.CharacterBaseInfo.m_PetList.TryGetValue(petInfo.m_nPetID, out outpetinfo)
                      && outpetinfo.m_nPetCurrentSkin >= 0 && outpetinfo.m_nPetCurrentSkin < outpetinfo.m_PetBaseInfo.m_lSkins.Count)
                    {
                        int nSkinID = outpetinfo.m_PetBaseInfo.m_lSkins[outpetinfo.m_nPetCurrentSkin];
                        if (ConfigInfoManager.CfgInfoMgr.GetSkinIcon(nSkinID) != string.Empty)
                        {
                            headSprite.spriteName = ConfigInfoManager.CfgInfoMgr.GetSkinIcon(nSkinID);
                        }
                    }
                }
                else
                {//未拥有
                    // Unowned pets stay grey with the not-owned text, and if chosen they turn the
                    // battle button and status off.
                    notGet.gameObject.SetActive(true);
                    battleStatus.gameObject.SetActive(false);
                    if (m_nChoosePetIndex == i)
                    {
                        setButtonToBattle(false);
                        setBattleStatus(false);
                    }
                    headSprite.SetGrey();
                }
            }
        }
        // The skin entry is clickable and drawn normally only if the player owns the currently
        // shown pet; otherwise its collider is turned off and its sprites are greyed.
        if (!m_CharacterBaseInfo.IsContainsPet(m_nCurrentPetID))
        {
            if (m_objChoosePetModel != null)
            {
                BoxCollider isClickOn = m_objChoosePetModel.GetComponent<BoxCollider>();
                isClickOn.enabled = false;
                UISprite[] spxs = m_objChoosePetModel.GetComponentsInChildren<UISprite>();
                if (spxs != null)
                {
                    for (int j = 0; j < spxs.Length; j++)
                    {
                        if (spxs[j] != null)
                        {
                            spxs[j].SetGrey();
                        }
                    }
                }
            }
        }
        else
        {
            if (m_objChoosePetModel != null)
            {
                BoxCollider isClickOn = m_objChoosePetModel.GetComponent<BoxCollider>();
                isClickOn.enabled = true;
                UISprite[] spxs = m_objChoosePetModel.GetComponentsInChildren<UISprite>();
                if (spxs != null)
                {
                    for (int j = 0; j < spxs.Length; j++)
                    {
                        if (spxs[j] != null)
                        {
                            spxs[j].SetNormal();
                        }
                    }
                }
            }
        }
        // Asks the UIGrid to lay out the new cells.
        m_objUIGridInPetInfo.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// 召唤兽信息界面召唤兽选择
    /// </summary>
    /// <param name="obj"></param>
    public void ChoosePetIcon(GameObject obj)
    {
        // Click handler for a pet cell. It selects the pet and clears its "new" state in own view,
        // toggles the how-to-get tip and skin access by ownership, and updates the highlight,
        // buttons, name, model, description, sound and status tag.
        if (obj != null)
        {
            int nOffSet = obj.name.IndexOf("PetItem");
            // "PetItem" is 7 characters, so Substring(7) turns "PetItem4" into 4; the parsed value
            // is written straight into m_nChoosePetIndex.
            if ((nOffSet != -1) && int.TryParse(obj.name.Substring(7), out m_nChoosePetIndex))
            {
                UILabel PetName = GenericHelper.FindChildWidgetByName<UILabel>(this.petInfo, "PetName", false);
                UILabel PetDescription = GenericHelper.FindChildWidgetByName<UILabel>(this.petInfo, "PetDescription", true);
                //显示召唤兽是否上阵的标志
                UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(PetName.gameObject, "SpriteStatus", false);

                PetBaseInfo petInfo = petInfos[m_nChoosePetIndex];
                if (petInfo != null)
                {
                    // In own view the reward ID is removed, and the pets-tab dots hide once no ID
                    // in the pet range [StaticInt.PetID, StaticInt.HeadID) remains.
                    if (BattleStatus.allItemRewardID.Contains(petInfo.m_nPetID) && ToShowFriendId == 0)
                    {
                        GameObject RedPot = GenericHelper.FindChildByName(obj, "new", true);
                        if (RedPot && RedPot.activeInHierarchy)
                        {
                            RedPot.SetActive(false);
                        }
                        BattleStatus.allItemRewardID.Remove(petInfo.m_nPetID);
                        bool bPetHasListNew = false;
                        foreach (int item in BattleStatus.allItemRewardID)
                        {
                            if (item >= StaticInt.PetID && item < StaticInt.HeadID)//如果有新弹出的召唤兽
                            {
                                bPetHasListNew = true;
                                break;
                            }
                        }
                        if (!bPetHasListNew)
                        {
                            if (redPotButtonPetOff)
                            {
                                redPotButtonPetOff.SetActive(false);
                            }
                            if (redPotButtonPetOn)
                            {
                                redPotButtonPetOn.SetActive(false);
                            }
                        }
                    }
                    //根据是否拥有该召唤兽显示提示界面和隐藏提示界面
                    if (!m_CharacterBaseInfo.IsContainsPet(petInfo.m_nPetID))
                    {//如果没有拥有召唤兽
                        // An unowned pet shows its get-way text in place of the description for
                        // about one second, and its skin entry is greyed and not clickable.
                        if (m_objGetwayTips != null)
                        {
                            UILabel lab = m_objGetwayTips.GetComponentInChildren<UILabel>();
                            if (lab != null)
                            {
                                lab.text = petInfo.m_sGetWay;
                            }
                            m_objGetwayTips.SetActive(true);
                            if (PetDescription != null)
                            {
                                GameObject obja = PetDescription.transform.parent.gameObject;
                                if (obja != null)
                                {
                                    obja.SetActive(false);
                                }
                                m_fStartGetwayType = 1.0f;
                            }
                        }
                        if (m_objChoosePetModel != null)
                        {
                            BoxCollider isClickOn = m_objChoosePetModel.GetComponent<BoxCollider>();
                            isClickOn.enabled = false;
                            UISprite[] spxs = m_objChoosePetModel.GetComponentsInChildren<UISprite>();
                            if (spxs != null)
                            {
                                for (int k = 0; k < spxs.Length; k++)
                                {
                                    if (spxs[k] != null)
                                    {
                                        spxs[k].SetGrey();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // An owned pet shows its description, stops the countdown, hides the tip
                        // and makes the skin entry clickable again.
                        if (PetDescription != null)
                        {
                            GameObject obja = PetDescription.transform.parent.gameObject;
                            if (obja != null)
                            {
                                obja.SetActive(true);
                            }
                            m_fStartGetwayType = 0;
                            m_objGetwayTips.SetActive(false);
                        }
                        if (m_objChoosePetModel != null)
                        {
                            BoxCollider isClickOn = m_objChoosePetModel.GetComponent<BoxCollider>();
                            isClickOn.enabled = true;
                            UISprite[] spxs = m_objChoosePetModel.GetComponentsInChildren<UISprite>();
                            if (spxs != null)
                            {
                                for (int k = 0; k < spxs.Length; k++)
                                {
                                    if (spxs[k] != null)
                                    {
                                        spxs[k].SetNormal();
                                    }
                                }
                            }
                        }
                    }
                    // All cells fade to almost-zero alpha before the clicked cell is set to full
                    // alpha.
                    clearPetChooseState();
                    UISprite choosenSprite = GenericHelper.FindChildWidgetByName<UISprite>(obj, "ChooseSprite", false);
                    choosenSprite.color = new Color(choosenSprite.color.r, choosenSprite.color.g, choosenSprite.color.b, 1f);
                    // Three cases: an owned non-battle pet enables the battle button; the battle
                    // pet shows battle status with the button off; an unowned pet has both off.
                    if (this.m_CharacterBaseInfo.m_nBattlePet != petInfo.m_nPetID && m_CharacterBaseInfo.IsContainsPet(petInfo.m_nPetID))
                    {
                        setButtonToBattle(true);
                        setBattleStatus(false);
                    }
                    else if (this.m_CharacterBaseInfo.m_nBattlePet == petInfo.m_nPetID)
                    {
                        setBattleStatus(true);
                        setButtonToBattle(false);
                    }
                    else
                    {
                        setBattleStatus(false);
                        setButtonToBattle(false);
                    }
                    PetName.text = petInfo.m_sPetName;

                    // Also resets skin page state for the newly chosen pet through initSkinInfo.
                    changePetModel(petInfo.m_nPetID);
                    if (PetDescription != null)
                    {
                        PetDescription.text = petInfo.m_sDesc;
                    }

                    if (m_obj3DPetModel != null)
                    {
                        AudioSource audio = null;
                        if (m_obj3DPetModel.GetComponent<AudioSource>() == null)
                        {
                            audio = m_obj3DPetModel.AddComponent<AudioSource>();
                        }
                        else
                        {
                            audio = m_obj3DPetModel.GetComponent<AudioSource>();
                        }
                        if (audio.isPlaying)
                        {
                            audio.Stop();
                        }
                        audio.clip = AudioManager.AudioMgr.LoadSound(petInfo.m_sSound, string.Empty);
                        if (!StateSettings.isSoundEffectOn)//如果无声音模式开启则静音
                        {
                            audio.volume = 0f;
                        }
                        else if (TutorialManager.TutorialOpen)
                        {
                            audio.volume = AudioManager.AudioMgr.m_fMusicVolume * 0.2f;
                        }
                        else
                        {
                            audio.volume = AudioManager.AudioMgr.m_fMusicVolume;
                        }
                        audio.Play();
                    }

                    // The status tag uses the GET_PET_STATUS index for battle, owned or not owned.
                    if (sprite != null)
                    {
                        if (this.CharacterBaseInfo.m_PetList.ContainsKey(petInfo.m_nPetID))
                        {
                            if (petInfo.m_nPetID == this.CharacterBaseInfo.m_nBattlePet)
                            {
                                sprite.spriteName = m_sStatusSpriteName[(int)GET_PET_STATUS.GPS_BATTLE];
                            }
                            else
                            {
                                sprite.spriteName = m_sStatusSpriteName[(int)GET_PET_STATUS.GPS_GET];
                            }
                        }
                        else
                        {
                            sprite.spriteName = m_sStatusSpriteName[(int)GET_PET_STATUS.GPS_UNGET];
                        }
                    }
                }
                else
                {
                    // A null entry falls back to the battle pet's name and description.
                    PetName.text = ConfigInfoManager.CfgInfoMgr.GetPetName(this.m_CharacterBaseInfo.m_nBattlePet);
                    PetDescription.text = ConfigInfoManager.CfgInfoMgr.GetPetDes(this.m_CharacterBaseInfo.m_nBattlePet);
                    if (sprite != null)
                    {
                        sprite.spriteName = m_sStatusSpriteName[(int)GET_PET_STATUS.GPS_BATTLE];
                    }
                }
            }
        }
    }
    /// <summary>
    /// 召唤兽列表全清除
    /// </summary>
    /// <param name="objUIGrid"></param>
    private void clearPetGridObjs(GameObject objUIGrid)
    {
        // Children are collected first and destroyed afterwards, because DestroyImmediate removes
        // a child from the transform at once and would shift the indices during the loop.
        List<GameObject> objs = new List<GameObject>();
        if (objUIGrid != null)
        {
            int nEvtCount = objUIGrid.transform.childCount;
            for (int i = 0; i < nEvtCount; ++i)
            {
                Transform obj_node = objUIGrid.transform.GetChild(i);
                if (obj_node != null && obj_node.gameObject != null)
                {
                    objs.Add(obj_node.gameObject);
                }
            }
            for (int i = 0; i < objs.Count; ++i)
            {
                UnityEngine.Object.DestroyImmediate(objs[i]);
            }
        }
    }

    /// <summary>
    /// 召唤兽皮肤信息清除
    /// </summary>
    private void clearSkinObj()
    {
        // Only forgets the skin model references; the models themselves go with their cells in
        // clearPetGridObjs.
        if (skinObjList != null)
        {
            skinObjList.Clear();
        }
    }

    /// <summary>
    /// Sets every pet cell's choose sprite to almost-zero alpha.
    /// </summary>
    private void clearPetChooseState()
    {
        if (m_objUIGridInPetInfo != null)
        {
            int nEvtCount = m_objUIGridInPetInfo.transform.childCount;
            for (int i = 0; i < nEvtCount; ++i)
            {
                Transform obj_node = m_objUIGridInPetInfo.transform.GetChild(i);
                if (obj_node != null && obj_node.gameObject != null)
                {
                    UISprite choosenSprite = GenericHelper.FindChildWidgetByName<UISprite>(obj_node.gameObject, "ChooseSprite", false);
                    if (choosenSprite != null)
                    {
                        choosenSprite.color = new Color(choosenSprite.color.r, choosenSprite.color.g, choosenSprite.color.b, 0.001f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// true enables the collider, sets the label's enabled colour and the normal sprite; false
    /// disables the collider, greys the label and greys the sprite.
    /// </summary>
    private void setButtonToBattle(bool bCanToBattle)
    {
        if (m_objButtonToBattle != null)
        {
            if (bCanToBattle)
            {
                if (m_objButtonToBattle.GetComponent<BoxCollider>() != null)
                {
                    m_objButtonToBattle.GetComponent<BoxCollider>().enabled = true;
                }
                if (m_objButtonToBattle.GetComponent<UILabel>() != null)
                {
                    m_objButtonToBattle.GetComponent<UILabel>().color = new Color(99 / 255f, 65 / 255f, 32 / 255f);
                }
                if (m_objButtonToBattle.GetComponentInChildren<UISprite>() != null)
                {
                    Color setc = m_objButtonToBattle.GetComponentInChildren<UISprite>().color;
                    m_objButtonToBattle.GetComponentInChildren<UISprite>().SetNormal();
                }
            }
            else
            {
                if (m_objButtonToBattle.GetComponent<BoxCollider>() != null)
                {
                    m_objButtonToBattle.GetComponent<BoxCollider>().enabled = false;
                }
                if (m_objButtonToBattle.GetComponent<UILabel>() != null)
                {
                    m_objButtonToBattle.GetComponent<UILabel>().color = Color.gray;
                }
                if (m_objButtonToBattle.GetComponentInChildren<UISprite>() != null)
                {
                    Color setc = m_objButtonToBattle.GetComponentInChildren<UISprite>().color;
                    m_objButtonToBattle.GetComponentInChildren<UISprite>().SetGrey();
                }
            }
        }
    }

    /// <summary>
    /// true shows the red label on one sprite; false shows a black label on another. Tutorial code
    /// and the pet list call this together with setButtonToBattle.
    /// </summary>
    private void setBattleStatus(bool bToBattle)
    {
        if (m_objBattleStatus != null)
        {
            if (bToBattle)
            {
                if (m_objBattleStatus.GetComponent<UILabel>() != null)
                {
                    m_objBattleStatus.GetComponent<UILabel>().color = Color.red;
                }
                if (m_objBattleStatus.GetComponentInChildren<UISprite>() != null)
                {
                    m_objBattleStatus.GetComponentInChildren<UISprite>().spriteName = "di_05";
                }
            }
            else
            {
                if (m_objBattleStatus.GetComponent<UILabel>() != null)
                {
                    m_objBattleStatus.GetComponent<UILabel>().color = Color.black;
                }
                if (m_objBattleStatus.GetComponentInChildren<UISprite>() != null)
                {
                    m_objBattleStatus.GetComponentInChildren<UISprite>().spriteName = "rank02";
                }
            }
        }
    }

    /// <summary>
    /// 初始化当前召唤兽的皮肤选择和皮肤页
    /// </summary>
    private void initSkinInfo(int nPetID)
    {
        // Own view starts on the page of the current skin; for example skin index 4 with 3 per
        // page gives page 1.
        PetInfo _petinfo = null;
        if (this.CharacterBaseInfo.m_PetList.TryGetValue(nPetID, out _petinfo))
        {
            if (ToShowFriendId == 0)
            {
                m_nChooseSkinIndex = _petinfo.m_nPetCurrentSkin;
                m_nSkinCurrentPage = m_nChooseSkinIndex / m_nSkinMaxOnePage;
            }
            else
            {
                int nPage = 0;
                int cur = 0;
                // Friend view pages only owned skins, so the current skin's position among the
                // owned ones decides the page. For example, if skins 0, 2 and 5 are owned and 5 is
                // current, its position is 2, which gives page 0.
                for (int i = 0; i < _petinfo.m_nPetMaxSkin; i++)
                {
                    if (_petinfo.GetFlag(i))
                    {
                        if (i == _petinfo.m_nPetCurrentSkin)
                        {
                            nPage = cur;
                        }
                        cur++;
                    }
                }

                m_nChooseSkinIndex = _petinfo.m_nPetCurrentSkin;
                m_nSkinCurrentPage = nPage / m_nSkinMaxOnePage;
            }
        }
    }

    /// <summary>
    /// 召唤兽界面切下一页召唤兽
    /// </summary>
    private void ShowPetNextPage(GameObject go)
    {
        // Page count is the ceiling of config pets divided by m_nPetMaxOnePage; for example 23
        // pets give 3 pages, and the last page index is 2.
        int nMaxPage = ConfigInfoManager.CfgInfoMgr.m_CharPetBaseInfo.Count / m_nPetMaxOnePage;
        if (ConfigInfoManager.CfgInfoMgr.m_CharPetBaseInfo.Count % m_nPetMaxOnePage > 0)
        {
            ++nMaxPage;
        }
        if (m_nPetCurrentPage >= nMaxPage - 1)
        {
            return;
        }
        ++m_nPetCurrentPage;
        ShowPetItemList();
    }

    /// <summary>
    /// 召唤兽界面切上一页召唤兽
    /// </summary>
    private void ShowPetPrevPage(GameObject go)
    {
        // Page 0 is the lower bound.
        if (m_nPetCurrentPage <= 0)
        {
            return;
        }
        --m_nPetCurrentPage;
        ShowPetItemList();
    }

    /// <summary>
    /// 召唤兽皮肤列表中显示下一页召唤兽皮肤
    /// </summary>
    private void ShowSkinNextPage(GameObject go)
    {
        // Own view pages all of the pet's skins; friend view pages only the owned ones. The page
        // does not advance past the last page; for example 7 skins give 3 pages, so page index 2
        // is the last.
        PetBaseInfo petInfo = ConfigInfoManager.CfgInfoMgr.GetPetBaseInfoByID(m_nCurrentPetID);
        if (petInfo != null)
        {
            int nMaxPage = petInfo.m_lSkins.Count / m_nSkinMaxOnePage;
            if (ToShowFriendId != 0)
            {
                PetInfo _petInfo = null;
                if (this.CharacterBaseInfo.m_PetList.TryGetValue(m_nCurrentPetID, out _petInfo))
                {
                    int current = 0;
                    for (int i = 0; i < _petInfo.m_nPetMaxSkin; i++)
                    {
                        if (_petInfo.GetFlag(i))
                        {
                            current++;
                        }
                    }

                    nMaxPage = current / m_nSkinMaxOnePage;
                    if (current % m_nSkinMaxOnePage > 0)
                    {
                        ++nMaxPage;
                    }

                    if (m_nSkinCurrentPage >= nMaxPage - 1)
                    {
                        return;
                    }
                }
            }
            else
            {
                if (petInfo.m_lSkins.Count % m_nSkinMaxOnePage > 0)
                {
                    ++nMaxPage;
                }
                if (m_nSkinCurrentPage >= nMaxPage - 1)
                {
                    return;
                }
            }
            ++m_nSkinCurrentPage;
            setSkinInfo();
        }
    }

    /// <summary>
    /// 召唤兽皮肤列表中显示上一页召唤兽皮肤
    /// </summary>
    private void ShowSkinPrevPage(GameObject go)
    {
        // Page 0 is the lower bound; otherwise it steps back and redraws.
        if (m_nSkinCurrentPage <= 0)
        {
            return;
        }
        --m_nSkinCurrentPage;
        setSkinInfo();
    }

    /// <summary>
    /// 购买召唤兽皮肤
    /// </summary>
    public void BuyPetSkin(GameObject obj, bool enoughMoney)
    {
        // With too few coins it offers the store through OnGetMoney; otherwise it asks for
        // confirmation and buys in OnBuySkinSuccess.
        if (!enoughMoney)
        {
            MessageBox.Create(StaticString.buyPetSkinNoEnoughMoney, StaticString.getmoney, StaticString.no, OnGetMoney);
        }
        else
        {
            MessageBox.Create(StaticString.confirmBuyPetSkin, StaticString.buy, StaticString.no, () => { OnBuySkinSuccess(obj); });
        }
    }

    /// <summary>
    /// The clicked price label's name holds the skin index, set in setSkinInfo. It is posted with
    /// the current pet ID and kept in m_nBuySkinIndex for the reply.
    /// </summary>
    private void OnBuySkinSuccess(GameObject obj)
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            string str = "id=" + m_nCurrentPetID.ToString() + "&skin=" + obj.name.ToString();
            var encoding = new System.Text.UTF8Encoding();
            byte[] bsContent = encoding.GetBytes(str);
            m_nBuySkinIndex = int.Parse(obj.name);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sBuyPetSkin;
            m_wwwBuyPetSkin = new WWW(url, bsContent, headers);
            StartCoroutine(BuyPetSkinToServer());
        }
        else
        {
            Debug.LogWarning("StateRoleInfo in function BuyPetSkin no session!");
        }
    }

    /// <summary>
    /// 购买召唤兽皮肤
    /// </summary>
    /// <returns></returns>
    private IEnumerator BuyPetSkinToServer()
    {
        // Any nonzero rt hides the preview camera and shows a message for codes 1 to 4: no pet, no
        // skin, not enough coins with a store offer, or pet not owned. Other codes are only
        // logged.
        yield return m_wwwBuyPetSkin;
        if (m_wwwBuyPetSkin.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwBuyPetSkin.error);
        }
        else if (m_wwwBuyPetSkin.isDone && m_wwwBuyPetSkin.text != null)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwBuyPetSkin.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;
            int nResult = (int)jd["rt"];
            if (nResult != 0)
            {
                Debug.LogWarning("StateRoleInfo error: BuyPetSkin fail!");
                if (m_objPetSkin02Cam != null)
                {
                    m_objPetSkin02Cam.SetActive(false);
                }
                switch (nResult)
                {
                    case 1:
                        MessageBox.Create(StaticString.buyPetSkinNoPet, StaticString.yes);
                        break;
                    case 2:
                        MessageBox.Create(StaticString.buyPetSkinNoSkin, StaticString.yes);
                        break;
                    case 3:
                        MessageBox.Create(StaticString.buyPetSkinNoEnoughMoney, StaticString.getmoney, StaticString.no, OnGetMoney);
                        break;
                    case 4:
                        MessageBox.Create(StaticString.buyPetSkinNotGetPet, StaticString.yes);
                        break;
                }
            }
            else
            {
                MessageBox.Create(StaticString.buyPetSkinSuccess, StaticString.yes);
                // Skin ID is (pet ID mod StaticInt.PetID) * m_nPetMaxOnePage + StaticInt.PetID +
                // skin index. For example, a pet whose ID mod StaticInt.PetID is 3, buying skin 2,
                // gives StaticInt.PetID + 32.
                int index = m_nCurrentPetID % StaticInt.PetID;
                index = index * m_nPetMaxOnePage + StaticInt.PetID + m_nBuySkinIndex;
                SkinConfig config = ConfigInfoManager.CfgInfoMgr.GetSkinInfo(index);
                string skinName = string.Empty;
                if (config != null)
                {
                    skinName = config.SkinName;
                }
                // The purchase is announced in the scrolling marquee, using the player's name and
                // the skin's name.
                string str = string.Format(HorseRaceLamp.Share.strSkin, BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName, skinName);
                HorseRaceLamp.Share.AddInfoToContents(str);
                int nCoin = ConfigInfoManager.CfgInfoMgr.GetSkinInfoByIndex(m_nBuySkinIndex).Money;
                // Coins come from the reply's Coin field when present; otherwise the price is
                // subtracted locally. The price is looked up by skin index, not by the full skin
                // ID.
                if (jd.ContainsKey("Coin"))
                {
                    int nCurrentCoin = (int)jd["Coin"];
                    BattleStatus.mSelfCharacterBaseInfo.m_nCoin = nCurrentCoin;
                }
                else
                {
                    BattleStatus.mSelfCharacterBaseInfo.m_nCoin -= nCoin;
                }
                StateCommon.share.UpdateCoinAndDimond();
                // Records the purchase, with the skin's name and coin price, through
                // TDGAItem.OnPurchase.
                TDGAItem.OnPurchase("皮肤-" + ConfigInfoManager.CfgInfoMgr.GetSkinInfoByIndex(m_nBuySkinIndex).SkinName, 1, nCoin);
                PetInfo petinfo = null;
                if (this.CharacterBaseInfo.m_PetList.TryGetValue(m_nCurrentPetID, out petinfo))
                {
                    // Marks the skin as owned and redraws the page, so its price hides and its
                    // choose button appears.
                    petinfo.SetFlag(m_nBuySkinIndex, true);
                    setSkinInfo();
                }
                if (m_objPetSkin02Cam != null)
                {
                    m_objPetSkin02Cam.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Opens the store on the gold panel, with fromShop cleared.
    /// </summary>
    public void OnGetMoney()
    {
        StateGameStore.fromShop = false;
        StateGameStore.m_nGoToState = StateGameStore.SWITCH_PANEL_STATE.SPS_GOLD;
        StateMainCity.share.ToGameStore();
    }

    /// <summary>
    /// 选择召唤兽皮肤
    /// </summary>
    /// <param name="obj"></param>
    public void ChoosePetSkin(GameObject obj)
    {
        // The clicked choose label's name holds the skin index. Picking the current choice does
        // nothing; otherwise the index is stored before the request, and SetPetSkinToServer
        // applies it.
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            string str = "id=" + m_nCurrentPetID.ToString() + "&skin=" + obj.name.ToString();
            var encoding = new System.Text.UTF8Encoding();
            byte[] bsContent = encoding.GetBytes(str);
            int nSkinIndex = int.Parse(obj.name);
            if (m_nChooseSkinIndex == nSkinIndex)
            {
                return;
            }
            m_nChooseSkinIndex = nSkinIndex;
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sChangePetSkinUrl;
            m_wwwSetPetSkin = new WWW(url, bsContent, headers);
            StartCoroutine(SetPetSkinToServer());
        }
        else
        {
            Debug.LogWarning("StateRoleInfo in function ChoosePetSkin no session!");
        }
    }

    /// <summary>
    /// 设置召唤兽皮肤
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetPetSkinToServer()
    {
        yield return m_wwwSetPetSkin;
        if (m_wwwSetPetSkin.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwSetPetSkin.error);
        }
        else if (m_wwwSetPetSkin.isDone && m_wwwSetPetSkin.text != null)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwSetPetSkin.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;
            int nResult = (int)jd["rt"];
            if (nResult != 0)
            {
                Debug.LogWarning("StateRoleInfo error: SetPetSkin fail!");
            }
            else
            {
                PetInfo petinfo = null;
                if (this.CharacterBaseInfo.m_PetList.TryGetValue(m_nCurrentPetID, out petinfo))
                {
                    // On rt 0 it applies the choice, redraws the skin page and reloads the model
                    // without resetting the skin page.
                    petinfo.m_nPetCurrentSkin = m_nChooseSkinIndex;
                    setSkinInfo();
                    changePetModel(m_nCurrentPetID, true);
                    if (m_nChooseSkinIndex >= 0 && m_nChooseSkinIndex < petinfo.m_PetBaseInfo.m_lSkins.Count)
                    {
                        string sPetIconName = petinfo.m_PetBaseInfo.m_sIconName;
                        int nSkinID = petinfo.m_PetBaseInfo.m_lSkins[m_nChooseSkinIndex];
                        if (ConfigInfoManager.CfgInfoMgr.GetSkinIcon(nSkinID) != string.Empty)
                        {
                            sPetIconName = ConfigInfoManager.CfgInfoMgr.GetSkinIcon(nSkinID);
                        }
                        // The grid cell's icon becomes the skin's icon, or the pet's base icon
                        // when the skin has none.
                        updatePetIcon(m_nCurrentPetID, sPetIconName);
                        // The battle icon is updated only if the skin ID falls in the battle pet's
                        // block. That block starts at StaticInt.PetID + (battle pet ID mod 10000)
                        // * m_nPetMaxOnePage and spans m_nPetMaxOnePage IDs, so a skin of another
                        // pet leaves it unchanged.
                        int petIcon = StaticInt.PetID;
                        int pet = (this.CharacterBaseInfo.m_nBattlePet % 10000);
                        pet *= m_nPetMaxOnePage;
                        petIcon += pet;
                        if (nSkinID >= petIcon && nSkinID < petIcon + m_nPetMaxOnePage)
                        {
                            this.CharacterBaseInfo.m_nBattlePetIcon = nSkinID;
                        }
                    }
                    MessageBox.Create(StaticString.changeskinSuccess, StaticString.yes);
                }
            }
        }
    }

    /// <summary>
    /// 更新角色头像和头像框信息，发送到服务器端
    /// </summary>
    public void setHeadFrameInfo(GameObject obj)
    {
        // Sends the current icon and border together, as "icon=<id>&border=<id>", so changing one
        // also resends the other.
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", GameEntry.NetSeqID++.ToString());
            string str = "icon=" + this.CharacterBaseInfo.m_nIconID.ToString() + "&border=" + this.CharacterBaseInfo.m_nBorderID.ToString();
            var encoding = new System.Text.UTF8Encoding();
            byte[] bsContent = encoding.GetBytes(str);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sSetHeadFrameUrl;
            m_wwwSetHeadFrame = new WWW(url, bsContent, headers);
            StartCoroutine(SetHeadFrameToServer());
        }
        else
        {
            Debug.LogWarning("StateRoleInfo in function setHeadFrameInfo no session!");
        }
    }

    /// <summary>
    /// 设置服务器头像和头像框
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetHeadFrameToServer()
    {
        // On rt 0 it redraws the visible tab, refreshes the cell labels, updates the shared header
        // and shows a toast.
        yield return m_wwwSetHeadFrame;
        if (m_wwwSetHeadFrame.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwSetHeadFrame.error);
        }
        else if (m_wwwSetHeadFrame.isDone && m_wwwSetHeadFrame.text != null)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwSetHeadFrame.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;
            int nResult = (int)jd["rt"];
            if (nResult != 0)
            {
                Debug.LogWarning("StateRoleInfo error: SetHeadFrameToServer fail!");
            }
            else
            {
                updateCharacterInfoToUI();
                updateHeadAndFrame();
                StateCommon.share.UpdateHeadFrame();
                TipsBox.Create(StaticString.useok, 1.0f);
            }
        }
    }

    //sets the player's location.
    public void setLocationInfo(GameObject obj)
    {
        // Encodes the location as province*10000 + city*100 + district; for example 3, 2, 5 gives
        // 30205. An unchosen province (-1) returns at once.
        if (GameEntry.m_sSession != string.Empty)
        {
            int nLocation = m_nProvinceIndex * 10000 + m_nCityIndex * 100 + m_nDistrictIndex;
            if (m_nProvinceIndex == -1)
            {
                nLocation = -1;
                return;
            }
        }
        else
        {
            Debug.LogWarning("StateRoleInfo in function setLocationInfo no session!");
        }
    }

    /// <summary>
    /// Reads the location reply and logs a warning when rt is not 0.
    /// </summary>
    private IEnumerator SetLocationToServer()
    {
        yield return m_wwwSetLocation;
        if (m_wwwSetLocation.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwSetLocation.error);
        }
        else if (m_wwwSetLocation.isDone && m_wwwSetLocation.text != null)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwSetLocation.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;
            int nResult = (int)jd["rt"];
            if (nResult != 0)
            {
                Debug.LogWarning("StateRoleInfo error: SetLocationToServer fail!");
            }
        }
    }

    /// <summary>
    /// 设置召唤兽的皮肤列表
    /// </summary>
    private void setSkinInfo()
    {
        // Rebuilds the skin page for the pet at m_nChoosePetIndex in petInfos, so that list must
        // be filled. Each skin gets a cell with a preview model, its name, and a price or
        // choose/using label depending on ownership.
        clearPetGridObjs(m_objUIGridInPetSkin);
        clearSkinObj();
        PetBaseInfo petInfo = petInfos[m_nChoosePetIndex];
        if (petInfo != null)
        {
            PetInfo _petinfo = null;
            this.CharacterBaseInfo.m_PetList.TryGetValue(petInfo.m_nPetID, out _petinfo);
            UICamera _cam = FindObjectOfType(typeof(UICamera)) as UICamera;

            // By default every configured skin is listed, and with 3 or fewer they all fit on one
            // page.
            int nMaxSkin = petInfo.m_lSkins.Count;//召唤兽拥有的皮肤数量
            int nCurrentSkin = nMaxSkin;//只有一页时的数量
            int begin = m_nSkinCurrentPage * m_nSkinMaxOnePage;

            // Friend view hides the panel title. For a pet the viewed player does not own it shows
            // "1/1" and draws nothing; otherwise it counts only owned skins.
            if (ToShowFriendId != 0)
            {
                UILabel title = panelChoosePetModel.transform.Find("Label").GetComponent<UILabel>();
                if (title != null)
                {
                    title.enabled = false;
                }

                if (_petinfo == null)//如果玩家没有这个召唤兽
                {
                    if (m_uiSkinListShowPage != null)
                    {
                        m_uiSkinListShowPage.text = "1/1";
                    }

                    return;
                }

                nMaxSkin = 0;
                for (int i = 0; i < _petinfo.m_nPetMaxSkin; ++i)
                {
                    if (_petinfo.GetFlag(i))
                    {
                        ++nMaxSkin;
                    }
                }
                nCurrentSkin = nMaxSkin;
            }

            // Cells on this page. For example, 7 skins on page 2 start at 6 and draw 7 - 6 = 1;
            // earlier pages draw 3.
            if (nMaxSkin > m_nSkinMaxOnePage)
            {
                if (nMaxSkin - begin > m_nSkinMaxOnePage)
                {
                    nCurrentSkin = m_nSkinMaxOnePage;
                }
                else
                {
                    nCurrentSkin = nMaxSkin - begin;
                }
            }
            // Page count is the ceiling of nMaxSkin divided by m_nSkinMaxOnePage, shown 1-based as
            // "page/total".
            int nMaxPage = nMaxSkin / m_nSkinMaxOnePage;
            if (nMaxSkin % m_nSkinMaxOnePage > 0)
            {
                ++nMaxPage;
            }
            if (m_uiSkinListShowPage != null)
            {
                m_uiSkinListShowPage.text = string.Format("{0}/{1}", m_nSkinCurrentPage + 1, nMaxPage);
            }
            for (int i = begin; i < begin + nCurrentSkin; ++i)
            {
                int petSkinIndex = i;
                if (ToShowFriendId != 0)
                {
                    if (_petinfo != null)
                    {
                        // In friend view the loop position i is an index among owned skins, and
                        // GetRealIndex turns it into the index used in m_lSkins.
                        petSkinIndex = _petinfo.GetRealIndex(i);
                    }
                }

                // Out-of-range indices and skins without config are skipped, so a page can show
                // fewer cells.
                if (petSkinIndex < 0 || petSkinIndex >= petInfo.m_lSkins.Count)
                {
                    continue;
                }

                SkinConfig skinInfo = ConfigInfoManager.CfgInfoMgr.GetSkinInfo(petInfo.m_lSkins[petSkinIndex]);
                if (skinInfo == null)
                {
                    continue;
                }

                GameObject obj = NGUITools.AddChild(m_objUIGridInPetSkin, m_objPetSkinTemplateItem);
                obj.name = "PetSkin" + petSkinIndex.ToString();
                obj.SetActive(true);
                string sModelName = skinInfo.ModelName;
                // The bundle name is the part of the model name before the first underscore.
                string[] spString = sModelName.Split(new char[] { '_' });
                GameObject modelObj = UnityEngine.Object.Instantiate(ResManager.LoadModel(sModelName, string.Empty, spString[0])) as GameObject;
                if (modelObj != null)
                {
                    modelObj.transform.parent = obj.transform;
                    modelObj.transform.localEulerAngles = Vector3.zero;
                    // Preview placement: turned 180 degrees and scaled 120x, smaller than the main
                    // model.
                    modelObj.transform.localPosition = new Vector3(0f, -80f, 500f);
                    modelObj.transform.Rotate(new Vector3(0, 180, 0));
                    modelObj.transform.localScale = new Vector3(120f, 120f, 120f);
                    int t = i - begin;
                    // Moving the whole model tree to the "ngui" layer makes the UI camera draw it
                    // inside the cell.
                    setObjectChildLayer(modelObj, LayerMask.NameToLayer("ngui"));
                    Animation ani = modelObj.GetComponent<Animation>();
                    if (ani != null)
                    {
                        ani.wrapMode = WrapMode.Loop;
                    }
                    Transform shadow = modelObj.transform.Find("shadow");
                    if (shadow != null)
                    {
                        shadow.localPosition = new Vector3(shadow.localPosition.x, 0, shadow.localPosition.z);
                        shadow.eulerAngles = new Vector3(80, 180, 0);
                    }
                    // Turning off the model's collider lets clicks reach the UI labels in the
                    // cell.
                    if (modelObj.GetComponent<BoxCollider>() != null)
                    {
                        modelObj.GetComponent<BoxCollider>().enabled = false;
                    }

                    // The template's own camera is deactivated; the UI camera draws the preview
                    // instead.
                    UnityEngine.Camera cam = obj.GetComponentInChildren<Camera>();
                    if (cam != null)
                    {
                        cam.gameObject.SetActive(false);
                    }
                    // Kept so FixedUpdate can set this model's render queue against the UI draw
                    // calls.
                    skinObjList.Add(modelObj);
                }
                UILabel ModelName = GenericHelper.FindChildWidgetByName<UILabel>(obj, "ModelName", false);
                if (ModelName != null)
                {
                    ModelName.text = skinInfo.SkinName;
                    if (_petinfo != null)
                    {
                        // The equipped skin gets the highlighted frame sprite.
                        if (_petinfo.m_nPetCurrentSkin == petSkinIndex)
                        {
                            UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(ModelName.gameObject, "Sprite (1)", false);
                            if (sprite != null)
                            {
                                sprite.spriteName = "kuang-juesebeijing02";
                            }
                        }
                    }
                }

                UILabel uiSkinMoney = GenericHelper.FindChildWidgetByName<UILabel>(obj, "Price", false);
                if (uiSkinMoney != null)
                {
                    uiSkinMoney.text = skinInfo.Money.ToString();
                    // The price hides for the equipped skin or an owned one. For unowned skins the
                    // label is renamed to the skin index for BuyPetSkin, and friend view hides it
                    // in every case.
                    if (_petinfo != null && (_petinfo.m_nPetCurrentSkin == petSkinIndex || _petinfo.GetFlag(petSkinIndex)))
                    {
                        uiSkinMoney.gameObject.SetActive(false);
                    }
                    else
                    {
                        uiSkinMoney.gameObject.SetActive(true);
                        uiSkinMoney.name = petSkinIndex.ToString();
                        // The coin check runs when the page is built, so a page drawn before a
                        // coin change keeps the old answer until it is redrawn.
                        bool hasEnoughMoney = BattleStatus.mSelfCharacterBaseInfo.m_nCoin >= skinInfo.Money;
                        GenericHelper.NGUIOnClickSound(uiSkinMoney.gameObject, (GameObject tem) => { BuyPetSkin(uiSkinMoney.gameObject, hasEnoughMoney); }, "sound_001");
                    }

                    if (ToShowFriendId != 0)
                    {
                        uiSkinMoney.gameObject.SetActive(false);
                    }
                }

                UILabel label1 = GenericHelper.FindChildWidgetByName<UILabel>(obj, "ChooseThisModel", false);
                if (label1 != null)
                {
                    // The label is renamed to the skin index so ChoosePetSkin can parse it. It
                    // shows only for owned skins that are not current, and never in friend view.
                    label1.name = petSkinIndex.ToString();
                    GenericHelper.NGUIOnClickSound(label1.gameObject, ChoosePetSkin, "sound_001");
                    if (_petinfo != null)
                    {
                        if (_petinfo.m_nPetCurrentSkin != i && _petinfo.GetFlag(petSkinIndex))
                        {
                            label1.gameObject.SetActive(true);
                        }
                        else
                        {
                            label1.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        label1.gameObject.SetActive(false);
                    }

                    if (ToShowFriendId != 0)
                    {
                        label1.gameObject.SetActive(false);
                    }
                }

                UILabel label2 = GenericHelper.FindChildWidgetByName<UILabel>(obj, "UsingThisModel", false);
                if (label2 != null)
                {
                    // "Using" shows only on the equipped skin, and never in friend view.
                    if (_petinfo != null && _petinfo.m_nPetCurrentSkin == petSkinIndex)
                    {
                        label2.gameObject.SetActive(true);
                    }
                    else
                    {
                        label2.gameObject.SetActive(false);
                    }

                    if (ToShowFriendId != 0)
                    {
                        label2.gameObject.SetActive(false);
                    }
                }

            }
            // Asks the UIGrid to lay out the skin cells.
            m_objUIGridInPetSkin.GetComponent<UIGrid>().repositionNow = true;
        }
        else
        {
            Debug.Log("no PetInfo by PetID=" + m_nCurrentPetID);
        }
    }

    /// <summary>
    /// Sets the layer on obj and, recursively, on every descendant.
    /// </summary>
    public static void setObjectChildLayer(GameObject obj, int nLayer)
    {
        if (obj != null)
        {
            obj.layer = nLayer;
            for (int i = 0; i < obj.transform.childCount; ++i)
            {
                setObjectChildLayer(obj.transform.GetChild(i).gameObject, nLayer);
            }
        }
    }


    /// <summary>
    /// Closes the tips panel and shows the skin preview camera again if one is set.
    /// </summary>
    private void ConfirmTips(GameObject go)
    {
        if (m_uiTips != null)
        {
            m_uiTips.gameObject.SetActive(false);
            if (m_objPetSkin02Cam != null)
            {
                m_objPetSkin02Cam.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Runs each physics step. It counts down the get-way tip, then sets the render queue of each
    /// skin preview model.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_objGetwayTips != null && m_fStartGetwayType > 0f)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so 1.0 lasts about one
            // second of fixed steps. The tip hides once the value goes below zero.
            m_fStartGetwayType -= Time.deltaTime;
            if (m_fStartGetwayType < 0f)
            {
                m_fStartGetwayType = 0f;
                m_objGetwayTips.SetActive(false);
                UILabel PetDescription = GenericHelper.FindChildWidgetByName<UILabel>(petInfo, "PetDescription", true);
                GameObject obja = PetDescription.transform.parent.gameObject;
                if (obja != null)
                {
                    obja.SetActive(true);
                }
            }
        }
        if (m_uiTips == null)
        {
            return;
        }
        // The tips background "BG" must exist under the tips panel, since its UIWidget is read
        // every step.
        UIWidget uiWBG = m_uiTips.transform.Find("BG").GetComponent<UIWidget>();
        for (int i = 0; i < skinObjList.Count; ++i)
        {
            int renderQueue = 0;
            // Without a draw call on the tips background, each model goes one queue above its
            // cell's ModelName draw call. With one, it goes one below the background, so the tips
            // panel covers the previews.
            if (uiWBG == null || uiWBG.drawCall == null)
            {
                if (skinObjList[i] == null || skinObjList[i].transform.parent == null)
                {
                    continue;
                }
                Transform modelName = skinObjList[i].transform.parent.Find("ModelName");
                if (modelName == null)
                {
                    continue;
                }
                UIWidget uiWModelName = modelName.GetComponent<UIWidget>();
                if (uiWModelName != null && uiWModelName.drawCall != null)
                {
                    renderQueue = uiWModelName.drawCall.renderQueue + 1;
                }
            }
            else
            {
                renderQueue = uiWBG.drawCall.renderQueue - 1;
            }
            // A queue of 0 means no draw call was found, and that model is left as it is.
            if (renderQueue == 0)
            {
                continue;
            }
            Renderer[] rs = skinObjList[i].GetComponentsInChildren<Renderer>();
            for (int j = 0; j < rs.Length; j++)
            {
                // Setting renderer.material creates per-renderer material instances, and each is
                // given the computed queue.
                rs[j].material.renderQueue = renderQueue;
            }
        }
    }
    /// <summary>
    /// for tutorial
    /// </summary>
    public void SetTutorialToBattle()
    {
        //提升特效的render优先级
        GameObject ui_effect_role = GenericHelper.FindChildByName(mUIRoot, "ui_effect_role", true);
        // The effect gets a RenderQueueSetting with queue 5000 and is deactivated and reactivated
        // to replay it.
        if (ui_effect_role != null)
        {
            RenderQueueSetting setting = ui_effect_role.AddComponent<RenderQueueSetting>();
            setting.renderQueue = 5000;
            ui_effect_role.SetActive(false);
            ui_effect_role.SetActive(true);
        }
    }

    /// <summary>
    /// for tutorial.
    /// </summary>
    /// <param name="bDisplay"></param>
    public void SetToBattleButton(bool bDisplay)
    {
        // true shows the battle button enabled with status off; false shows the button off with
        // battle status on.
        if (bDisplay)
        {
            setButtonToBattle(true);
            setBattleStatus(false);
        }
        else
        {
            setButtonToBattle(false);
            setBattleStatus(true);
        }
    }

    /// <summary>
    /// Scrolls the pet list back to the top and resets its clip offset. It then hides the battle
    /// tag on the first cell, if the config has a pet at index 0, and sets the header tag to
    /// "owned".
    /// </summary>
    public void AdjustPetListPos()
    {
        if (m_objUIGridInPetInfo != null)
        {
            Transform scrollView = m_objUIGridInPetInfo.transform.parent;
            scrollView.localPosition = new Vector3(scrollView.localPosition.x, 0, scrollView.localPosition.z);
            UIPanel panelScroll = scrollView.GetComponent<UIPanel>();
            if (panelScroll != null)
            {
                panelScroll.clipOffset = new Vector2(0, 0);
            }

            int nEvtCount = m_objUIGridInPetInfo.transform.childCount;
            if (nEvtCount > 0)
            {
                Transform obj_node = m_objUIGridInPetInfo.transform.GetChild(0);
                if (obj_node != null && obj_node.gameObject != null)
                {
                    PetBaseInfo petInfo = ConfigInfoManager.CfgInfoMgr.GetPetBaseInfoByIndex(0);
                    if (petInfo != null)
                    {
                        UISprite battleStatus = GenericHelper.FindChildWidgetByName<UISprite>(obj_node.gameObject, "BattleStatus", true);
                        battleStatus.gameObject.SetActive(false);
                    }
                }
            }
            // Reads the header status sprite under the pets tab's PetName label.
            UILabel label = GenericHelper.FindChildWidgetByName<UILabel>(petInfo, "PetName", false);
            UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(label.gameObject, "SpriteStatus", false);
            if (sprite != null)
            {
                sprite.spriteName = m_sStatusSpriteName[(int)GET_PET_STATUS.GPS_GET];
            }
        }
    }

    /// <summary>
    /// Shows the battle tag on the first cell, if the config has a pet at index 0, and sets the
    /// header tag to "in battle".
    /// </summary>
    public void SetBattleStatusToBattle()
    {
        if (m_objUIGridInPetInfo != null)
        {
            int nEvtCount = m_objUIGridInPetInfo.transform.childCount;
            if (nEvtCount > 0)
            {
                Transform obj_node = m_objUIGridInPetInfo.transform.GetChild(0);
                if (obj_node != null && obj_node.gameObject != null)
                {
                    PetBaseInfo petInfo = ConfigInfoManager.CfgInfoMgr.GetPetBaseInfoByIndex(0);
                    if (petInfo != null)
                    {
                        UISprite battleStatus = GenericHelper.FindChildWidgetByName<UISprite>(obj_node.gameObject, "BattleStatus", true);
                        battleStatus.gameObject.SetActive(true);
                        battleStatus.spriteName = "chuzhanbiaoqian";
                    }
                }
            }
            UILabel label = GenericHelper.FindChildWidgetByName<UILabel>(petInfo, "PetName", false);
            UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(label.gameObject, "SpriteStatus", false);
            if (sprite != null)
            {
                sprite.spriteName = m_sStatusSpriteName[(int)GET_PET_STATUS.GPS_BATTLE];
            }
        }
    }
}
