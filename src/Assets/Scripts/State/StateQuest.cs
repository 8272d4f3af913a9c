/*
 * Drives the quest screen. On entry it builds the UI, fetches the player's missions from the town
 * server and keeps only the daily quests. It sorts them and, once the root animation ends, fills a
 * grid with one row per task cloned from a template. Each row's GameObject name is its task ID,
 * which click handlers parse back either to post a reward claim or to point an arrow at a 3D
 * building. A reward reply updates coin and diamond totals, marks the task rewarded, re-sorts,
 * rebuilds the grid and shows a popup. The arrow, the new-reward tip and the 3D camera are static,
 * so static methods can drive them without an instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;

using LitJson;

/// <summary>
/// Derives from SceneState; OnEnter, OnUpdate and OnLeave are its lifecycle overrides.
/// </summary>
public class StateQuest: SceneState
{
    private const string m_sGetDailyTaskInfo = "/game/town/getmissions";
    /// <summary>
    /// Path for claiming a task reward; the body is "id=" plus the task ID in UTF-8, so claiming
    /// task 42 sends "id=42".
    /// </summary>
    private const string m_sGetRewardInfo = "/game/town/missionreward";

    /// <summary>
    /// Selects which main panel and which tab marks are shown; SPS_MAX matches no case in
    /// changeMainPanel or changeSwitchPanel, so it falls to their default branches, which show the
    /// daily panel.
    /// </summary>
    public enum SWITCH_PANEL_STATE
    {
        SPS_DAILY = 0,
        SPS_ACHI,
        SPS_REWARD,

        SPS_MAX
    };

    /// <summary>
    /// Set in Awake, so StQuest refers to whichever StateQuest instance woke last.
    /// </summary>
    protected static StateQuest m_StQuest;
    public static StateQuest StQuest
    {
        get { return m_StQuest; }
    }
    /// <summary>
    /// Static so UpdateArrowPos can project the followed building without an instance; CreateUI
    /// assigns it from the scene object named "Camera3d".
    /// </summary>
    private static Camera m_Camera3D = null;

    private UIPanel m_uiDailyQuestPanel;
    private UIPanel m_uiAchiQuestPanel;
    private UIPanel m_uiRewardQuestPanel;
    private UIPanel m_uiGetRewardTips;
    private UISprite m_uibtnDailyMarkOn;
    private UISprite m_uibtnDailyMarkOff;
    private UISprite m_uibtnAchiMarkOn;
    private UISprite m_uibtnAchiMarkOff;
    private UISprite m_uibtnRewardMarkOn;
    private UISprite m_uibtnRewardMarkOff;

    private UILabel m_uiGetRewardMoneylbl;
    private UILabel m_uiGetRewardJewellbl;

    private GameObject m_objDailyQuestItem;
    private GameObject m_objUIGridInDailyQuest;

    private GameObject m_objBuildingPVE;
    private GameObject m_objBuildingPVP;
    private GameObject m_objBuildingItemBattle;
    /// <summary>
    /// Arrow shared by every instance; CreateUI creates it once, OnDestroy destroys it, and
    /// gotoTaskByType and UpdateArrowPos move it.
    /// </summary>
    private static GameObject m_objArrow;
    /// <summary>
    /// Building the arrow tracks; while null, UpdateArrowPos does nothing. gotoTaskByType sets it
    /// and CloseArrow clears it.
    /// </summary>
    private static GameObject m_objFollow;

    /// <summary>
    /// Indicator for an unclaimed daily reward; AddGetNewTips creates it on demand, it is shown
    /// when a completed daily quest is found, and CloseGetNewTips hides it.
    /// </summary>
    private static GameObject m_objGetNewTips;

    /// <summary>
    /// Records which side of the building the arrow sits on: true puts it above the top edge, false
    /// below the bottom edge. UpdateArrowPos reads it to reproduce the offset gotoTaskByType chose.
    /// </summary>
    private static bool m_bArrowNeedRotate = false;
    /// <summary>
    /// Height of the arrow's sprite, read once when the arrow is created; half of it is added or
    /// subtracted so the arrow's tip, not its centre, lands on the anchor point.
    /// </summary>
    private static float m_fArrowSpriteHight = 0f;

    private SWITCH_PANEL_STATE m_nState;
    /// <summary>
    /// Every assignment re-applies panel and tab visibility, even when the value is unchanged; both
    /// helpers null-check the UI references, so setting it before CreateUI only stores the value.
    /// </summary>
    public SWITCH_PANEL_STATE State
    {
        get
        {
            return m_nState;
        }
        set
        {
            m_nState = value;
            changeMainPanel();
            changeSwitchPanel();
        }
    }

    /// <summary>
    /// Daily tasks for the current visit, filled by the list response and re-sorted after each
    /// reward claim; initDailyQuest renders them in list order.
    /// </summary>
    private List<DailyTaskInfo> m_lDailyTaskInfo;
    /// <summary>
    /// Task ID whose reward claim is in flight; 0 means none, and getDailyTaskReward ignores clicks
    /// until it returns to 0.
    /// </summary>
    private int m_nCurrentTaskID;

    /// <summary>
    /// Kept in fields because each waiting coroutine reads the response from the field after it
    /// yields.
    /// </summary>
    private WWW m_wwwGetDailyTaskInfo;
    private WWW m_wwwGetRewardInfo;

    protected virtual void Awake()
    {
        m_StQuest = this;

        m_lDailyTaskInfo = new List<DailyTaskInfo>();
        m_lDailyTaskInfo.Clear();
    }

    /// <summary>
    /// Loads the tips prefab, then replaces the reference with an instance parented under the 2D
    /// GUI root so later calls reuse it; the instance starts hidden. A destroyed instance compares
    /// equal to null in Unity, so it is recreated after OnDestroy.
    /// </summary>
    private static void AddGetNewTips()
    {
        if (m_objGetNewTips == null)
        {
            m_objGetNewTips = ResManager.LoadRes<GameObject>("prefabs/GetNewTips");
            m_objGetNewTips = NGUITools.AddChild(StateManager.share.gui_2d_root, m_objGetNewTips);
            m_objGetNewTips.name = "GetNewTips";
            m_objGetNewTips.SetActive(false);
        }
    }

    /// <summary>
    /// Destroys the static arrow and tips; Unity's overloaded null check then reports them as null,
    /// so the next CreateUI or AddGetNewTips builds new ones.
    /// </summary>
    protected void OnDestroy()
    {
        if (m_objArrow != null)
        {
            GameObject.DestroyImmediate(m_objArrow);
        }
        if (m_objGetNewTips != null)
        {
            GameObject.DestroyImmediate(m_objGetNewTips);
        }
    }

    /// <summary>
    /// The UI must exist before initInfo runs, since setting State and clearing the grid act on
    /// references that CreateUI fills.
    /// </summary>
    public override void OnEnter() 
    {
		Debug.LogWarning("StateQuest start!");
        // 创建相关UI
        CreateUI();
        initInfo();
    }

    /// <summary>
    /// Forwards the per-frame tick to current when it is set.
    /// </summary>
    public override void OnUpdate()
    {
        if (current != null)
        {
            current.OnUpdate();
        }
    }

    /// <summary>
    /// Destroys the detached row prototype, unloads resources and asset bundles, then removes
    /// children. The arrow is parented under mUIRoot's parent rather than mUIRoot, and none of the
    /// calls shown here destroy it.
    /// </summary>
    public override void OnLeave() 
    {
        Debug.LogWarning("StateQuest over!");
        base.OnLeave();

        // 销毁
        if (m_objDailyQuestItem != null)
        {
            GameObject.DestroyImmediate(m_objDailyQuestItem);
        }
        ResManager.UnloadAllAssets();
        AssetBundleManager.Get().UnloadAll();
        RemoveChildren();
    }

    /// <summary>
    /// Looks up the three panels, the reward popup, the tab marks, the close button and the grid,
    /// and wires click sounds and handlers to them. It also locates the 3D building titles and the
    /// camera that gotoTaskByType uses, and creates the shared arrow if none exists.
    /// </summary>
    private void CreateUI()
    {
        CreateUIRoot("ui_scene_quest");

        GameObject objUIDaily = GenericHelper.FindChildByName(mUIRoot, "DailyQuest");
        m_uiDailyQuestPanel = objUIDaily.GetComponent<UIPanel>();
        GameObject objUIAchi = GenericHelper.FindChildByName(mUIRoot, "AchievementQuest");
        m_uiAchiQuestPanel = objUIAchi.GetComponent<UIPanel>();
        GameObject objUIReward = GenericHelper.FindChildByName(mUIRoot, "RewardQuest");
        m_uiRewardQuestPanel = objUIReward.GetComponent<UIPanel>();

        GameObject objUIGetRewardTips = GenericHelper.FindChildByName(mUIRoot, "GetRewardTips", true);
        GameObject objConfirmRewardButton = GenericHelper.FindChildByName(objUIGetRewardTips, "BlackSprite", true);
        m_uiGetRewardTips = objUIGetRewardTips.GetComponent<UIPanel>();
        // These popup labels receive the configured coin and jewel amounts after a successful
        // claim; ConfirmGetReward clears them.
        m_uiGetRewardMoneylbl = objUIGetRewardTips.transform.Find("Reward/Money/Label").GetComponent<UILabel>();
        m_uiGetRewardJewellbl = objUIGetRewardTips.transform.Find("Reward/Jewel/Label").GetComponent<UILabel>();
        // The popup stays hidden until a claim succeeds; clicking its BlackSprite child calls
        // ConfirmGetReward.
        m_uiGetRewardTips.gameObject.SetActive(false);
        GenericHelper.NGUIOnClickSound(objConfirmRewardButton, new UIEventListener.VoidDelegate(ConfirmGetReward), "sound_001");

        GameObject btnClose = GenericHelper.FindChildByName(mUIRoot, "CloseButton");
        UISprite sprite = GenericHelper.FindChildWidgetByName<UISprite>(btnClose, "sprite");

        GameObject objMarkDaily = GenericHelper.FindChildByName(mUIRoot, "DailyMark");
        m_uibtnDailyMarkOn = GenericHelper.FindChildWidgetByName<UISprite>(objMarkDaily, "btn_on");
        m_uibtnDailyMarkOff = GenericHelper.FindChildWidgetByName<UISprite>(objMarkDaily, "btn_off");
        GenericHelper.NGUIOnClickSound(objMarkDaily, new UIEventListener.VoidDelegate(ShowDailyQuest), "sound_001");

        GameObject objMarkAchi = GenericHelper.FindChildByName(mUIRoot, "AchiMark");
        m_uibtnAchiMarkOn = GenericHelper.FindChildWidgetByName<UISprite>(objMarkAchi, "btn_on");
        m_uibtnAchiMarkOff = GenericHelper.FindChildWidgetByName<UISprite>(objMarkAchi, "btn_off");
        GenericHelper.NGUIOnClickSound(objMarkAchi, new UIEventListener.VoidDelegate(ShowAchievementQuest), "sound_001");

        GameObject objMarkReward = GenericHelper.FindChildByName(mUIRoot, "RewardMark");
        m_uibtnRewardMarkOn = GenericHelper.FindChildWidgetByName<UISprite>(objMarkReward, "btn_on");
        m_uibtnRewardMarkOff = GenericHelper.FindChildWidgetByName<UISprite>(objMarkReward, "btn_off");
        GenericHelper.NGUIOnClickSound(objMarkReward, new UIEventListener.VoidDelegate(ShowRewardQuest), "sound_001");

        // The template is copied into a detached, inactive clone that serves as the row prototype.
        // initDailyQuest instantiates rows from this clone, and OnLeave destroys it.
        m_objDailyQuestItem = GenericHelper.FindChildByName(objUIDaily, "Template_Item", true);
        m_objDailyQuestItem = UnityEngine.Object.Instantiate(m_objDailyQuestItem) as GameObject;
        m_objDailyQuestItem.SetActive(false);
        m_objUIGridInDailyQuest = GenericHelper.FindChildByName(objUIDaily, "UIGrid");


        // The close handler is bound to the button's "sprite" child, not to the button object
        // itself.
        GenericHelper.NGUIOnClickSound(sprite.gameObject, new UIEventListener.VoidDelegate(close), "sound_001");

        // Arrow targets, matched by scene object name; any that is not found stays null, and
        // gotoTaskByType then skips arrow placement for that case.
        m_objBuildingPVE = GameObject.Find("jinjichang_title");
        m_objBuildingPVP = GameObject.Find("tuanzhan_title");
        m_objBuildingItemBattle = GameObject.Find("tuanzhan_title");

        GameObject gobg = GenericHelper.FindChildByName(mUIRoot, "di2").transform.Find("muban").gameObject;
        GameObject objspeakbg = GenericHelper.FindChildByName(gobg, "Sprite", true);
        // Requires a scene object named "Camera3d"; GameObject.Find returns null otherwise, and
        // the chained GetComponent call then throws.
        m_Camera3D = GameObject.Find("Camera3d").GetComponent<Camera>();

        // Created once and kept across visits in a static field; it is parented under mUIRoot's
        // parent at the origin, hidden, and its sprite height is cached for tip alignment.
        if (m_objArrow == null)
        {
            m_objArrow = ResManager.LoadRes<GameObject>("prefabs/PlayerArrow");
            m_objArrow = NGUITools.AddChild(gameObject, m_objArrow);
            m_objArrow.name = "PlayerArrow";
            m_objArrow.transform.parent = mUIRoot.transform.parent;
            m_objArrow.transform.localPosition = Vector3.zero;
            m_objArrow.transform.localScale = new Vector3(1, 1, 1);
            m_objArrow.SetActive(false);
            m_fArrowSpriteHight = m_objArrow.GetComponentInChildren<UISprite>(true).localSize.y;
        }
    }

    /// <summary>
    /// Resets the task list, selects the daily tab, clears old rows, then starts the asynchronous
    /// list request, so rows appear only when the response arrives. m_nCurrentTaskID is zeroed so
    /// that a claim left pending from an earlier visit does not block new ones.
    /// </summary>
    private void initInfo()
    {
        if (m_lDailyTaskInfo == null)
        {
            m_lDailyTaskInfo = new List<DailyTaskInfo>();
        }
        m_lDailyTaskInfo.Clear();
        State = SWITCH_PANEL_STATE.SPS_DAILY;
        clearGridObjs(m_objUIGridInDailyQuest);
        getDailyTaskInfo();
        m_nCurrentTaskID = 0;
    }

    private void close(GameObject go)
    {
        StateMainCity.share.ToNull();
    }

    private void OpenSpeakTips(GameObject go, bool bPressed)
    {
    }

    /// <summary>
    /// Called by the daily tab, and with null after a list or reward response; rebuilds every row
    /// from m_lDailyTaskInfo in its current order.
    /// </summary>
    private void ShowDailyQuest(GameObject go)
    {
        State = SWITCH_PANEL_STATE.SPS_DAILY;
        initDailyQuest();
    }

    /// <summary>
    /// Shows a tips box with StaticString.nofunction and leaves State unchanged; ShowRewardQuest
    /// below does the same.
    /// </summary>
    private void ShowAchievementQuest(GameObject go)
    {
        TipsBox.Create(StaticString.nofunction);
    }

    private void ShowRewardQuest(GameObject go)
    {
        TipsBox.Create(StaticString.nofunction);
    }

    /// <summary>
    /// Builds one row per task that has a config, in list order, and names each row after its task
    /// ID. Rewarded tasks are drawn grey. The button depends on state: completed shows a claim
    /// button and binds getReward; rewarded shows a grey tick; doing and goable binds gotoTask;
    /// anything else shows a disabled label.
    /// </summary>
    private void initDailyQuest()
    {
        // Old rows are destroyed first so that repeated calls do not stack duplicates.
        clearGridObjs(m_objUIGridInDailyQuest);
        for (int i = 0; i < m_lDailyTaskInfo.Count; ++i)
        {
            bool bComplete = (m_lDailyTaskInfo[i].DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_COMPLETED);
            bool bGetReward = (m_lDailyTaskInfo[i].DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD);
            DailyTaskConfig dtConfig = m_lDailyTaskInfo[i].DailyConfig;
            // Tasks without a config are skipped and get no row.
            if (dtConfig != null)
            {
                GameObject objItem = NGUITools.AddChild(m_objUIGridInDailyQuest, m_objDailyQuestItem);
                // This name is the only link from a clicked row back to its task; gotoTask and
                // getReward parse it with int.TryParse.
                objItem.name = dtConfig.DailyTaskID.ToString();
                objItem.SetActive(true);
                UISprite uiItem = objItem.GetComponent<UISprite>();
                if (bGetReward)
                {
                    uiItem.SetGrey();
                }
                UISprite uiImage = GenericHelper.FindChildWidgetByName<UISprite>(objItem, "Image");
                if (bGetReward)
                {
                    uiImage.SetGrey();
                }
                UISprite uiImageContent = GenericHelper.FindChildWidgetByName<UISprite>(uiImage.gameObject, "Sprite");
                // The sprite name is "renwu-" followed by the configured image value, so image 3
                // uses "renwu-3".
                uiImageContent.spriteName = "renwu-" + dtConfig.DailyTaskImg;
                if (bGetReward)
                {
                    uiImageContent.SetGrey();
                }
                UISprite uifengexian = GenericHelper.FindChildWidgetByName<UISprite>(objItem, "fengexian");
                if (bGetReward)
                {
                    uifengexian.SetGrey();
                }
                UILabel uiDes = GenericHelper.FindChildWidgetByName<UILabel>(objItem, "Des");
                uiDes.text = dtConfig.DailyTaskDes;
                if (bGetReward)
                {
                    uiDes.color = Color.gray;
                }
                GameObject objReward = GenericHelper.FindChildByName(objItem, "Reward");
                UILabel uiReward = GenericHelper.FindChildWidgetByName<UILabel>(objReward, "Label");
                UISprite uiRewardMoneySprite = objReward.transform.Find("Money/Sprite").GetComponent<UISprite>();
                UILabel uiRewardMoneyLabel = objReward.transform.Find("Money/Label").GetComponent<UILabel>();
                UISprite uiRewardMoneyBG = objReward.transform.Find("Money/BG").GetComponent<UISprite>();
                // Amounts are shown with a leading X, so 200 coins reads "X200".
                uiRewardMoneyLabel.text = "X" + dtConfig.DailyTaskMoney.ToString();
                UISprite uiRewardJewelSprite = objReward.transform.Find("Jewel/Sprite").GetComponent<UISprite>();
                UILabel uiRewardJewelLabel = objReward.transform.Find("Jewel/Label").GetComponent<UILabel>();
                UISprite uiRewardJewelBG = objReward.transform.Find("Jewel/BG").GetComponent<UISprite>();
                uiRewardJewelLabel.text = "X" + dtConfig.DailyTaskJewel.ToString();
                if (bGetReward)
                {
                    uiReward.color = Color.gray;
                    uiRewardMoneySprite.SetGrey();
                    uiRewardMoneyBG.SetGrey();
                    uiRewardJewelSprite.SetGrey();
                    uiRewardJewelBG.SetGrey();
                }
                float fRate = 0;
                GameObject objCompleteRate = GenericHelper.FindChildByName(objItem, "CompleteRate");
                UILabel uiProgress = GenericHelper.FindChildWidgetByName<UILabel>(objCompleteRate, "Info");
                // Type 9 ignores DailyTaskParam1 and measures against 1, so schedule 1 gives 1.0
                // and "1/1". Other types divide the schedule by Param1, so schedule 3 of 5 gives
                // 0.6 and "3/5".
                if (dtConfig.DailyTaskType != 9)
                {
                    // The float cast forces real division; integer division would turn 3/5 into 0.
                    fRate = (float)m_lDailyTaskInfo[i].DailyTaskSchedule / dtConfig.DailyTaskParam1;
                    uiProgress.text = m_lDailyTaskInfo[i].DailyTaskSchedule.ToString() + "/" + dtConfig.DailyTaskParam1.ToString();
                }
                else
                {
                    fRate = m_lDailyTaskInfo[i].DailyTaskSchedule / 1.0f;
                    uiProgress.text = m_lDailyTaskInfo[i].DailyTaskSchedule.ToString() + "/1";
                }
                if (bGetReward)
                {
                    uiProgress.color = Color.gray;
                }
                GameObject objJindutiao = GenericHelper.FindChildByName(objItem, "jindutiao");
                UISlider uiJindutiao = objJindutiao.GetComponent<UISlider>();
                UISprite uiForeground = GenericHelper.FindChildWidgetByName<UISprite>(objJindutiao, "Foreground");
                UISprite uiBackground = GenericHelper.FindChildWidgetByName<UISprite>(objJindutiao, "Background");
                uiJindutiao.value = fRate;
                // At exactly zero progress the foreground sprite is disabled, so an empty bar
                // shows no fill.
                if (fRate == 0)
                {
                    uiForeground.enabled = false;
                }
                if (bGetReward)
                {
                    uiForeground.SetGrey();
                    uiBackground.SetGrey();
                }
                // Three button variants share each row: CompleteButton for going to the task,
                // CompleteButton 1 for claim or not-done, and CompleteButton 2 for already
                // rewarded. Each branch below activates only one of them.
                GameObject objCompleteButton = GenericHelper.FindChildByName(objItem, "CompleteButton", true);
                GameObject objCompleteButton1 = GenericHelper.FindChildByName(objItem, "CompleteButton 1", true);
                GameObject objCompleteButton2 = GenericHelper.FindChildByName(objItem, "CompleteButton 2", true);
                UISprite[] uiCompleteBtnBackSprite2 = objCompleteButton2.transform.GetComponentsInChildren<UISprite>();
                UILabel uiLabelCompleteButton2 = GenericHelper.FindChildWidgetByName<UILabel>(objCompleteButton2, "Label");
                UISprite[] uiCompleteBtnBackSprite1 = objCompleteButton1.transform.GetComponentsInChildren<UISprite>();
                UILabel uiLabelCompleteButton1 = GenericHelper.FindChildWidgetByName<UILabel>(objCompleteButton1, "Label");
                // All three button colliders are turned off; the handlers in the branches below
                // are bound to the row object, whose name carries the task ID.
                objCompleteButton.GetComponent<BoxCollider>().enabled = false;
                objCompleteButton1.GetComponent<BoxCollider>().enabled = false;
                objCompleteButton2.GetComponent<BoxCollider>().enabled = false;
                // Branch order matters: completed is tested before rewarded, and only tasks in
                // neither state reach the DailyTaskCanGo test.
                if (bComplete)
                {
                    objCompleteButton.SetActive(false);
                    objCompleteButton2.SetActive(false);
                    objCompleteButton1.SetActive(true);
                    uiCompleteBtnBackSprite1[0].spriteName = "renwu-lanmutiao-hong";
                    uiLabelCompleteButton1.text = "点击领取";
                    GenericHelper.NGUIOnClickSound(objItem, new UIEventListener.VoidDelegate(getReward), "sound_001");
                }
                else if (bGetReward)
                {
                    objCompleteButton.SetActive(false);
                    objCompleteButton2.SetActive(true);
                    objCompleteButton1.SetActive(false);
                    objCompleteButton2.GetComponent<BoxCollider>().enabled = false;
                    for (int j = 0; j < uiCompleteBtnBackSprite2.Length; ++j)
                    {
                        uiCompleteBtnBackSprite2[j].SetGrey();
                    }
                    // Index 2 requires CompleteButton 2 to have at least three child sprites, in
                    // the order GetComponentsInChildren returns them; that sprite becomes a 42 by
                    // 38 tick moved to x = 2.
                    uiCompleteBtnBackSprite2[2].spriteName = "gouxuan";
                    uiCompleteBtnBackSprite2[2].transform.localPosition = new Vector3(2, uiCompleteBtnBackSprite2[2].transform.localPosition.y, uiCompleteBtnBackSprite2[2].transform.localPosition.z);
                    uiCompleteBtnBackSprite2[2].aspectRatio = 1.1f;
                    uiCompleteBtnBackSprite2[2].SetDimensions(42, 38);
                    uiLabelCompleteButton2.text = "已完成";
                }
                else if (dtConfig.DailyTaskCanGo)
                {
                    objCompleteButton.SetActive(true);
                    objCompleteButton2.SetActive(false);
                    objCompleteButton1.SetActive(false);
                    GenericHelper.NGUIOnClickSound (objItem, new UIEventListener.VoidDelegate(gotoTask), "sound_001");
                }
                else
                {
                    objCompleteButton.SetActive(false);
                    objCompleteButton2.SetActive(false);
                    objCompleteButton1.SetActive(true);
                    uiCompleteBtnBackSprite1[0].spriteName = "renwu-lanmutiao-lv1";
                    objCompleteButton1.GetComponent<BoxCollider>().enabled = false;
                    uiLabelCompleteButton1.text = "未完成";
                }
            }
        }
        // Asks UIGrid to lay out the new children.
        m_objUIGridInDailyQuest.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Handles a click on a goable row. It recovers the ID from the row name, finds the first
    /// goable task with that ID and passes its type to gotoTaskByType. A non-numeric name or no
    /// match does nothing.
    /// </summary>
    private void gotoTask(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        int nID = 0;
        if (int.TryParse(obj.name, out nID))
        {
            for (int i = 0; i < m_lDailyTaskInfo.Count; ++i)
            {
                if (m_lDailyTaskInfo[i].DailyConfig.DailyTaskID == nID && m_lDailyTaskInfo[i].DailyConfig.DailyTaskCanGo)
                {
                    gotoTaskByType(m_lDailyTaskInfo[i].DailyConfig.DailyTaskType);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Types 1, 2 and 10 each move the 3D camera along x, project an edge of a building to screen
    /// space and place the arrow there through the UI camera; any other type places nothing. Every
    /// type, unknown ones included, ends with StateMainCity.share.ToNull.
    /// </summary>
    private void gotoTaskByType(int nType)
    {
        switch (nType)
        {
            case 1:
                if (m_objBuildingPVE != null && m_Camera3D != null && m_objArrow != null)
                {
                    m_bArrowNeedRotate = true;
                    // Camera x is set to 5 before projecting, so the arrow is placed against the
                    // scene as seen from the moved camera.
                    m_Camera3D.transform.localPosition = new Vector3(5, m_Camera3D.transform.localPosition.y, m_Camera3D.transform.localPosition.z);
                    Vector3 vUp = m_objBuildingPVE.transform.position;
                    // The anchor is the top edge, treating localScale.y as the height: a building
                    // at y = 10 with scale 4 gives y = 12.
                    vUp.y += m_objBuildingPVE.transform.localScale.y / 2;
                    Vector3 vScreenUp = m_Camera3D.WorldToScreenPoint(vUp);
                    // Depth is zeroed because only the screen x and y are carried over into the UI
                    // camera's space.
                    vScreenUp.z = 0;
                    m_objArrow.transform.position = UICamera.currentCamera.ScreenToWorldPoint(vScreenUp);
                    // Raising the arrow by half its sprite height, with the arrow turned 180
                    // degrees, puts its tip on the anchor instead of its centre.
                    m_objArrow.transform.localPosition = m_objArrow.transform.localPosition + new Vector3(0, m_fArrowSpriteHight / 2, 0);
                    m_objArrow.SetActive(true);
                    m_objArrow.transform.eulerAngles = new Vector3(0, 0, 180);
                    m_objFollow = m_objBuildingPVE;
                }
                break;
            case 2:
                if (m_objBuildingPVP != null && m_Camera3D != null && m_objArrow != null)
                {
                    m_bArrowNeedRotate = false;
                    // Cases 2 and 10 move the camera to x = -7, anchor at the bottom edge, shift
                    // the arrow down by half its sprite height and leave it unrotated.
                    m_Camera3D.transform.localPosition = new Vector3(-7, m_Camera3D.transform.localPosition.y, m_Camera3D.transform.localPosition.z);
                    Vector3 vDown = m_objBuildingPVP.transform.position;
                    vDown.y -= m_objBuildingPVP.transform.localScale.y / 2;
                    Vector3 vScreenDown = m_Camera3D.WorldToScreenPoint(vDown);
                    vScreenDown.z = 0;
                    m_objArrow.transform.position = UICamera.currentCamera.ScreenToWorldPoint(vScreenDown);
                    m_objArrow.transform.localPosition = m_objArrow.transform.localPosition - new Vector3(0, m_fArrowSpriteHight / 2, 0);
                    m_objArrow.SetActive(true);
                    m_objArrow.transform.eulerAngles = new Vector3(0, 0, 0);
                    m_objFollow = m_objBuildingPVP;
                }
                break;
            case 10:
                if (m_objBuildingItemBattle != null && m_Camera3D != null && m_objArrow != null)
                {
                    m_bArrowNeedRotate = false;
                    m_Camera3D.transform.localPosition = new Vector3(-7, m_Camera3D.transform.localPosition.y, m_Camera3D.transform.localPosition.z);
                    Vector3 vDown = m_objBuildingItemBattle.transform.position;
                    vDown.y -= m_objBuildingItemBattle.transform.localScale.y / 2;
                    Vector3 vScreenDown = m_Camera3D.WorldToScreenPoint(vDown);
                    vScreenDown.z = 0;
                    m_objArrow.transform.position = UICamera.currentCamera.ScreenToWorldPoint(vScreenDown);
                    m_objArrow.transform.localPosition = m_objArrow.transform.localPosition - new Vector3(0, m_fArrowSpriteHight / 2, 0);
                    m_objArrow.SetActive(true);
                    m_objArrow.transform.eulerAngles = new Vector3(0, 0, 0);
                    m_objFollow = m_objBuildingItemBattle;
                }
                break;
            default:
                break;
        }
        StateMainCity.share.ToNull();
    }

    /// <summary>
    /// Handles a click on a completed row. The ID is parsed from the row name and passed to
    /// getDailyTaskReward, which ignores it while another claim is pending.
    /// </summary>
    private void getReward(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        int nID = 0;
        if (int.TryParse(obj.name, out nID))
        {
            getDailyTaskReward(nID);
        }
    }

    /// <summary>
    /// Shows exactly one of the three panels for m_nState; SPS_DAILY and SPS_MAX both use the
    /// default branch.
    /// </summary>
    private void changeMainPanel()
    {
        switch (m_nState)
        {
           default:
            if (m_uiDailyQuestPanel != null)
            {
                m_uiDailyQuestPanel.gameObject.SetActive(true);
            }
            if (m_uiAchiQuestPanel != null)
            {
                m_uiAchiQuestPanel.gameObject.SetActive(false);
            }
            if (m_uiRewardQuestPanel != null)
            {
                m_uiRewardQuestPanel.gameObject.SetActive(false);
            }
            break;
            case SWITCH_PANEL_STATE.SPS_ACHI:
            if (m_uiDailyQuestPanel != null)
            {
                m_uiDailyQuestPanel.gameObject.SetActive(false);
            }
            if (m_uiAchiQuestPanel != null)
            {
                m_uiAchiQuestPanel.gameObject.SetActive(true);
            }
            if (m_uiRewardQuestPanel != null)
            {
                m_uiRewardQuestPanel.gameObject.SetActive(false);
            }
            break;
            case SWITCH_PANEL_STATE.SPS_REWARD:
            if (m_uiDailyQuestPanel != null)
            {
                m_uiDailyQuestPanel.gameObject.SetActive(false);
            }
            if (m_uiAchiQuestPanel != null)
            {
                m_uiAchiQuestPanel.gameObject.SetActive(false);
            }
            if (m_uiRewardQuestPanel != null)
            {
                m_uiRewardQuestPanel.gameObject.SetActive(true);
            }
            break;
        }
    }

    /// <summary>
    /// Mirrors changeMainPanel for the tab marks: the selected tab shows its on sprite and the
    /// other two show their off sprites.
    /// </summary>
    private void changeSwitchPanel()
    {
        switch(m_nState)
        {
            default:
            if (m_uibtnDailyMarkOn != null)
            {
                m_uibtnDailyMarkOn.gameObject.SetActive(true);
            }
            if (m_uibtnDailyMarkOff != null)
            {
                m_uibtnDailyMarkOff.gameObject.SetActive(false);
            }
            if (m_uibtnAchiMarkOn != null)
            {
                m_uibtnAchiMarkOn.gameObject.SetActive(false);
            }
            if (m_uibtnAchiMarkOff != null)
            {
                m_uibtnAchiMarkOff.gameObject.SetActive(true);
            }
            if (m_uibtnRewardMarkOn != null)
            {
                m_uibtnRewardMarkOn.gameObject.SetActive(false);
            }
            if (m_uibtnRewardMarkOff != null)
            {
                m_uibtnRewardMarkOff.gameObject.SetActive(true);
            }
            break;
            case SWITCH_PANEL_STATE.SPS_ACHI:
            if (m_uibtnDailyMarkOn != null)
            {
                m_uibtnDailyMarkOn.gameObject.SetActive(false);
            }
            if (m_uibtnDailyMarkOff != null)
            {
                m_uibtnDailyMarkOff.gameObject.SetActive(true);
            }
            if (m_uibtnAchiMarkOn != null)
            {
                m_uibtnAchiMarkOn.gameObject.SetActive(true);
            }
            if (m_uibtnAchiMarkOff != null)
            {
                m_uibtnAchiMarkOff.gameObject.SetActive(false);
            }
            if (m_uibtnRewardMarkOn != null)
            {
                m_uibtnRewardMarkOn.gameObject.SetActive(false);
            }
            if (m_uibtnRewardMarkOff != null)
            {
                m_uibtnRewardMarkOff.gameObject.SetActive(true);
            }
            break;
            case SWITCH_PANEL_STATE.SPS_REWARD:
            if (m_uibtnDailyMarkOn != null)
            {
                m_uibtnDailyMarkOn.gameObject.SetActive(false);
            }
            if (m_uibtnDailyMarkOff != null)
            {
                m_uibtnDailyMarkOff.gameObject.SetActive(true);
            }
            if (m_uibtnAchiMarkOn != null)
            {
                m_uibtnAchiMarkOn.gameObject.SetActive(false);
            }
            if (m_uibtnAchiMarkOff != null)
            {
                m_uibtnAchiMarkOff.gameObject.SetActive(true);
            }
            if (m_uibtnRewardMarkOn != null)
            {
                m_uibtnRewardMarkOn.gameObject.SetActive(true);
            }
            if (m_uibtnRewardMarkOff != null)
            {
                m_uibtnRewardMarkOff.gameObject.SetActive(false);
            }
            break;
        }
    }

    // 清除之前生成的ui component
    private void clearGridObjs(GameObject objUIGrid)
    {
        // Children are collected first and destroyed in a second pass because DestroyImmediate
        // removes a child at once. With three children, destroying index 0 inside the first loop
        // would shift the next child to index 0, and the loop would skip it. A null grid does
        // nothing.
        List<GameObject> lItem = new List<GameObject>();
        if (objUIGrid != null)
        {
            for(int i = 0; i < objUIGrid.transform.childCount; ++i)
            {
                Transform objItem = objUIGrid.transform.GetChild(i);
                if (objItem != null && objItem.gameObject != null)
                {
                    lItem.Add(objItem.gameObject);
                }
            }

            for(int i = 0; i < lItem.Count; ++i)
            {
                DestroyImmediate(lItem[i]);
            }
        }
    }

    /// <summary>
    /// Public entry for checking for unclaimed daily rewards; it ensures the tips object exists,
    /// then requests the list in tips mode, which leaves m_lDailyTaskInfo untouched.
    /// </summary>
    public void GetDailyTaskNewTips()
    {
        AddGetNewTips();
        getDailyTaskInfo(true);
    }

    /// <summary>
    /// Builds a request to the town server with the session cookie and a sequence number. NetSeqID
    /// is post-incremented, so this request uses the current value and the next request gets one
    /// more. With an empty session nothing is sent and only a warning is logged.
    /// </summary>
    private void getDailyTaskInfo(bool bGetNewTips = false)
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> postHeader = new Dictionary<string, string>();
            postHeader.Add("Cookie", GameEntry.m_sSession);
            postHeader.Add("seq", GameEntry.NetSeqID++ + "");
            
            // No body is sent; only the headers identify the player.
            byte[] postData = null;

            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + StateQuest.m_sGetDailyTaskInfo;
            m_wwwGetDailyTaskInfo = new WWW(url, postData, postHeader);

            StartCoroutine(GetDailyTaskInfoToServer(bGetNewTips));
        }
        else
        {
            Debug.LogWarning("StateQuest no session!");
        }
    }

    /// <summary>
    /// Waits for the list response. Errors are logged, and a login-elsewhere reply or a non-zero rt
    /// ends the coroutine with no UI change.
    /// </summary>
    private IEnumerator GetDailyTaskInfoToServer(bool bGetNewTips = false)
    {
        yield return m_wwwGetDailyTaskInfo;

        if (m_wwwGetDailyTaskInfo.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetDailyTaskInfo.error);
        }
        else if (m_wwwGetDailyTaskInfo.isDone && m_wwwGetDailyTaskInfo.text != null)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwGetDailyTaskInfo.text);
            if (GameEntry.CheckLoginAnotherPlace(jd))
            {
                yield break;
            }

            int nResult = (int)jd["rt"];
            if (nResult != 0)
            {
                yield break;
            }

            // Tips mode stops at the first daily quest whose State is completed. It moves the tips
            // object under the scene object named "Quest" at its origin and shows it; if no quest
            // qualifies, the tips are left as they were.
            if (bGetNewTips)
            {
                JsonData[] jTasks = new JsonData[jd["Missions"].Count];
                for (int i = 0; i < jd["Missions"].Count; ++i)
                {
                    jTasks[i] = jd["Missions"][i];
                    if (ConfigInfoManager.CfgInfoMgr.IsDailyQuest((int)jTasks[i]["MissionID"]) && (int)jTasks[i]["State"] == (int)DailyTaskInfo.DAILY_TASK_STATE.DTS_COMPLETED)
                    {
                        if (m_objGetNewTips != null)
                        {
                            m_objGetNewTips.transform.parent = GameObject.Find("Quest").transform;
                            m_objGetNewTips.transform.localPosition = Vector3.zero;
                            m_objGetNewTips.transform.localScale = new Vector3(1, 1, 1);
                            m_objGetNewTips.SetActive(true);
                        }
                        break;
                    }
                }
            }
            else
            {
                // List mode appends each daily quest to m_lDailyTaskInfo without clearing it
                // first, relying on initInfo to have cleared it; the tips are hidden if no quest
                // is completed.
                bool bHaveNewReward = false;
                JsonData[] jTasks = new JsonData[jd["Missions"].Count];
                for(int i=0; i < jd["Missions"].Count; ++i)
                {
                    jTasks[i] = jd["Missions"][i];
                    if (ConfigInfoManager.CfgInfoMgr.IsDailyQuest((int)jTasks[i]["MissionID"]))
                    {
                        DailyTaskInfo info = new DailyTaskInfo();
                        info.DailyConfig = ConfigInfoManager.CfgInfoMgr.GetDailyTaskByID((int)jTasks[i]["MissionID"]);
                        info.DailyTaskState = (DailyTaskInfo.DAILY_TASK_STATE)(int)jTasks[i]["State"];
                        info.DailyTaskSchedule = (int)jTasks[i]["Schedule"];
                        m_lDailyTaskInfo.Add(info);
                        if (info.DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_COMPLETED)
                        {
                            bHaveNewReward = true;
                        }
                    }
                }
                if (!bHaveNewReward)
                {
                    CloseGetNewTips();
                }

                // Order: completed first, rewarded last, and doing tasks that can be gone to
                // before those that cannot. For example, [doing not goable, rewarded, completed,
                // doing goable] becomes [completed, doing goable, doing not goable, rewarded].
                // List.Sort is unstable, so tasks that compare equal may change places.
                m_lDailyTaskInfo.Sort((x, y) =>
                    {
                        if (x.DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_COMPLETED && y.DailyTaskState != DailyTaskInfo.DAILY_TASK_STATE.DTS_COMPLETED)
                        {
                            return -1;
                        }
                        if (x.DailyTaskState != DailyTaskInfo.DAILY_TASK_STATE.DTS_COMPLETED && y.DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_COMPLETED)
                        {
                            return 1;
                        }
                        if (x.DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD && y.DailyTaskState != DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
                        {
                            return 1;
                        }
                        if (x.DailyTaskState != DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD && y.DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
                        {
                            return -1;
                        }
                        if (x.DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_DOING && y.DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_DOING)
                        {
                            if (x.DailyConfig.DailyTaskCanGo && !y.DailyConfig.DailyTaskCanGo)
                            {
                                return -1;
                            }
                            else if (!x.DailyConfig.DailyTaskCanGo && y.DailyConfig.DailyTaskCanGo)
                            {
                                return 1;
                            }
                            return 0;
                        }
                        return 0;
                    });
                // Rows are built only after the root animation finishes.
                StartCoroutine(ShowDailyQuestListAfterAnimOver());
            }
        }
    }

    /// <summary>
    /// Claims the reward for task nID. m_nCurrentTaskID is set before sending and acts as a lock:
    /// while it is non-zero, further clicks return at once.
    /// </summary>
    private void getDailyTaskReward(int nID)
    {
        if (m_nCurrentTaskID != 0)
        {
            return;
        }
        if(GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> postHeader = new Dictionary<string, string>();
            postHeader.Add("Cookie", GameEntry.m_sSession);
            postHeader.Add("seq", GameEntry.NetSeqID++ + "");
            
            // The body is form-style text, for example "id=42" for task 42.
            string content = "id=" + nID.ToString();
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(content);

            m_nCurrentTaskID = nID;
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + StateQuest.m_sGetRewardInfo;
            m_wwwGetRewardInfo = new WWW(url, postData, postHeader);

            StartCoroutine(GetDailyTaskRewardToServer(nID));
        }
        else
        {
            Debug.LogWarning("StateQuest no session!");
        }
    }

    /// <summary>
    /// Waits for the claim reply. An error resets the lock; a completed reply resets it after
    /// processing any rt, except when the reply is a login-elsewhere notice.
    /// </summary>
    private IEnumerator GetDailyTaskRewardToServer(int nID)
    {
        yield return m_wwwGetRewardInfo;

        if (m_wwwGetRewardInfo.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetRewardInfo.error);
            m_nCurrentTaskID = 0;
        }
        else if (m_wwwGetRewardInfo.isDone)
        {
            if (m_wwwGetRewardInfo.text != null)
            {
                JsonData jd = JsonMapper.ToObject(m_wwwGetRewardInfo.text);
                if (GameEntry.CheckLoginAnotherPlace(jd))
                {
                    yield break;
                }

                int nResult = (int)jd["rt"];
                if (nResult == 0)
                {
                    // Coin and Diamond are the player's new totals and replace the stored values;
                    // the amounts reported and shown in the popup come from the task config
                    // instead.
                    int nCoin = (int)jd["Coin"];
                    int nDiamond = (int)jd["Diamond"];
					// Looked up by m_nCurrentTaskID, which equals nID because getDailyTaskReward
					// sets both from the same claim.
					DailyTaskConfig config = ConfigInfoManager.CfgInfoMgr.GetDailyTaskByID(m_nCurrentTaskID);
					int nGetCoin = config.DailyTaskMoney;
					int nGetDiamond = config.DailyTaskJewel;
					
					TDGAVirtualCurrency.OnReward(nGetCoin, StaticString.QuestGetCoin);
					TDGAVirtualCurrency.OnReward(nGetDiamond, StaticString.QuestGetDiamond);
					
                    BattleStatus.mSelfCharacterBaseInfo.m_nCoin = nCoin;
                    BattleStatus.mSelfCharacterBaseInfo.m_nDiamond = nDiamond;
                    StateCommon.share.UpdateCoinAndDimond();
                    bool bHaveNewReward = false;
                    // Marks the claimed task rewarded and, in the same pass, checks whether any
                    // completed task remains; if none does, the new-reward tip is hidden.
                    for (int i = 0; i < m_lDailyTaskInfo.Count; ++i)
                    {
                        if (m_lDailyTaskInfo[i].DailyConfig.DailyTaskID == nID)
                        {
                            m_lDailyTaskInfo[i].DailyTaskState = DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD;
                        }
                        if (m_lDailyTaskInfo[i].DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_COMPLETED)
                        {
                            bHaveNewReward = true;
                        }
                    }
                    if (!bHaveNewReward)
                    {
                        CloseGetNewTips();
                    }
                    // Uses the same ordering as after the list response, so the claimed task moves
                    // among the rewarded tasks at the end before the grid is rebuilt.
                    m_lDailyTaskInfo.Sort((x, y) =>
                        {
                            if (x.DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_COMPLETED && y.DailyTaskState != DailyTaskInfo.DAILY_TASK_STATE.DTS_COMPLETED)
                            {
                                return -1;
                            }
                            if (x.DailyTaskState != DailyTaskInfo.DAILY_TASK_STATE.DTS_COMPLETED && y.DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_COMPLETED)
                            {
                                return 1;
                            }
                            if (x.DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD && y.DailyTaskState != DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
                            {
                                return 1;
                            }
                            if (x.DailyTaskState != DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD && y.DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_GETREWARD)
                            {
                                return -1;
                            }
                            if (x.DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_DOING && y.DailyTaskState == DailyTaskInfo.DAILY_TASK_STATE.DTS_DOING)
                            {
                                if (x.DailyConfig.DailyTaskCanGo && !y.DailyConfig.DailyTaskCanGo)
                                {
                                    return -1;
                                }
                                else if (!x.DailyConfig.DailyTaskCanGo && y.DailyConfig.DailyTaskCanGo)
                                {
                                    return 1;
                                }
                                return 0;
                            }
                            return 0;
                        });
                    // Rebuilds the grid, so the claimed row turns grey and shows a tick.
                    ShowDailyQuest(null);

                    // The popup shows the configured amounts, for example "X200" for 200 coins.
                    if (m_uiGetRewardTips != null)
                    {
                        if (m_uiGetRewardMoneylbl != null)
                        {
                            m_uiGetRewardMoneylbl.text = "X" + nGetCoin;
                        }
                        if (m_uiGetRewardJewellbl != null)
                        {
                            m_uiGetRewardJewellbl.text = "X" + nGetDiamond;
                        }
                        m_uiGetRewardTips.gameObject.SetActive(true);
                    }

                    AudioManager.AudioMgr.PlaySoundEffect("sound_002");
                }
            }
            m_nCurrentTaskID = 0;
        }
    }

    /// <summary>
    /// Hides the arrow and clears its target, which stops UpdateArrowPos from moving it.
    /// </summary>
    public static void CloseArrow()
    {
        if (m_objArrow != null)
        {
            m_objArrow.SetActive(false);
        }
        m_objFollow = null;
    }

    public static void CloseGetNewTips()
    {
        if (m_objGetNewTips != null)
        {
            m_objGetNewTips.SetActive(false);
        }
    }

    /// <summary>
    /// Re-anchors the arrow to the followed building on each call, using the side stored in
    /// m_bArrowNeedRotate. The steps match gotoTaskByType, so if the camera or building moves, the
    /// arrow's tip stays on the same edge. Does nothing unless the arrow, the target and the camera
    /// are all non-null.
    /// </summary>
    public static void UpdateArrowPos()
    {
        if (m_objArrow != null && m_objFollow != null && m_Camera3D != null)
        {
            Vector3 v = m_objFollow.transform.position;
            if (m_bArrowNeedRotate)
            {
                v.y += m_objFollow.transform.localScale.y / 2;
            }
            else
            {
                v.y -= m_objFollow.transform.localScale.y / 2;
            }
            Vector3 vScreen = m_Camera3D.WorldToScreenPoint(v);
            vScreen.z = 0;
            m_objArrow.transform.position = UICamera.currentCamera.ScreenToWorldPoint(vScreen);
            if (m_bArrowNeedRotate)
            {
                m_objArrow.transform.localPosition = m_objArrow.transform.localPosition + new Vector3(0, m_fArrowSpriteHight / 2, 0);
            }
            else
            {
                m_objArrow.transform.localPosition = m_objArrow.transform.localPosition - new Vector3(0, m_fArrowSpriteHight / 2, 0);
            }
        }
    }

    /// <summary>
    /// Clears the popup labels and hides the popup; CreateUI binds this to the popup's BlackSprite.
    /// </summary>
    private void ConfirmGetReward(GameObject go)
    {
        if (m_uiGetRewardTips != null)
        {
            if (m_uiGetRewardMoneylbl != null)
            {
                m_uiGetRewardMoneylbl.text = string.Empty;
            }
            if (m_uiGetRewardJewellbl != null)
            {
                m_uiGetRewardJewellbl.text = string.Empty;
            }
            m_uiGetRewardTips.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Polls once per frame while the UI root's Animation is playing, so rows are not built
    /// mid-animation; without an Animation component it builds them at once.
    /// </summary>
    IEnumerator ShowDailyQuestListAfterAnimOver()
    {
        Animation anim = mUIRoot.GetComponent<Animation>();
        if (anim == null)
        {
            ShowDailyQuest(null);
            yield break;
        }

        while(anim != null && anim.isPlaying)
        {
            yield return null;
        }
        ShowDailyQuest(null);
    }
}
