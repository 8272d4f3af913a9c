/*
 * Shows a gift-reward window, lets the player claim the reward from the town server over HTTP and
 * reports the outcome in a tip box. OnEnter builds the window and then adjusts how the pet preview
 * draws. The claim button builds a request carrying the session cookie and a sequence number, and
 * a coroutine waits for it, reads the JSON "rt" code and picks a message. The close button asks
 * StateMainCity to leave this state and closes any tip box still open.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StateGetGiftReward : SceneState
{
    private const string m_sGetGiftReward = "/game/town/christmasaward";
    /// <summary>
    /// Set on each claim and read by GetGiftRewardToServer after the yield.
    /// </summary>
    private WWW m_wwwGetGiftReward;
    private GameObject m_objUIEffectBorder;//底框动态图片
    private TipsBox m_uiTipsBox;
    //构造函数
    public StateGetGiftReward()
    {
    }

    /// <summary>
    /// Instance whose Awake ran last; stays null until one has run.
    /// </summary>
    protected static StateGetGiftReward m_StGetGiftReward = null;
    public static StateGetGiftReward StGetGiftReward
    {
        get
        {
            return m_StGetGiftReward;
        }
    }

    //初始化
    protected virtual void Awake()
    {
        m_StGetGiftReward = this;
    }

    public override void OnEnter()
    {
        Debug.LogWarning("StateGetGiftReward start!");
        CreateUI();
        initInfo();
    }

    public override void OnUpdate()
    {
        if (current != null)
        {
            current.OnUpdate();
        }
    }

    //创建ui窗口
    private void CreateUI()
    {
        CreateUIRoot("ui_shengdanlibao");
        GameObject btnClose = GenericHelper.FindChildByName(mUIRoot, "ButtonAll", false);
        GenericHelper.NGUIOnClickSound(btnClose, onBtnClose, "sound_001");

        GameObject btnGetReward = GenericHelper.FindChildByName(mUIRoot, "DrawReward", false);
        GenericHelper.NGUIOnClickSound(btnGetReward, onBtnGetReward, "sound_001");

        // This child may be absent, so it is null-checked, unlike the two buttons.
        m_objUIEffectBorder = GenericHelper.FindChildByName(mUIRoot, "ui_effect_border", true);
        if (m_objUIEffectBorder != null)
        {
            m_objUIEffectBorder.SetActive(true);
        }
    }

    private void initInfo()
    {
        GameObject objUIPetInfo = GenericHelper.FindChildByName(mUIRoot, "PetInfo", true);
        Renderer[] renderers = objUIPetInfo.GetComponentsInChildren<Renderer>(true);
        for (int nCount = 0; nCount < renderers.Length; nCount++)
        {
            // Reading material gives each renderer its own material instance, so queue 3200
            // affects only these renderers and not shared materials.
            renderers[nCount].material.renderQueue = 3200;
        }
    }
    private void backToMainCity()
    {
        onBtnClose(null);
    }

    private void onBtnClose(GameObject obj)
    {
        StateMainCity.share.ToNull(true);
        if (m_uiTipsBox != null)
        {
            m_uiTipsBox.CloseTips();
        }
    }

    private void onBtnGetReward(GameObject obj)
    {
        getGiftReward();
    }

    private void getGiftReward()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("Cookie", GameEntry.m_sSession);
            // Post-increment sends the current counter and advances the shared value, e.g. 5 is
            // sent and the next request uses 6.
            dict.Add("seq", GameEntry.NetSeqID++.ToString());
            byte[] postData = null;
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sGetGiftReward;
            m_wwwGetGiftReward = new WWW(url, postData, dict);
            StartCoroutine(GetGiftRewardToServer());
        }
        else
        {
            Debug.LogWarning("StateGetGiftReward no session!");
        }
    }

    private IEnumerator GetGiftRewardToServer()
    {

        yield return m_wwwGetGiftReward;

        // On a transport error the body is not parsed and no tip appears.
        if (m_wwwGetGiftReward.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetGiftReward.error);
        }
        else if (m_wwwGetGiftReward.isDone && m_wwwGetGiftReward.text != null)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwGetGiftReward.text);

            // When this check returns true, the coroutine ends before any reward message is shown.
            if (GameEntry.CheckLoginAnotherPlace(jd))
                yield break;

            // Codes 0 to 3 each pick a message, and any other code shows nothing.
            int nResult = (int)jd["rt"];
            if (nResult == 0)
            {
                //领取礼包成功
                m_uiTipsBox = TipsBox.Create(StaticString.getgiftrewardsuccess, 3f);
            }
            else if (nResult == 1)
            {
                m_uiTipsBox = TipsBox.Create(StaticString.getgiftrewarderror1, 3f);
            }
            else if (nResult == 2)
            {
                m_uiTipsBox = TipsBox.Create(StaticString.getgiftrewarderror2, 3f);
            }
            else if (nResult == 3)
            {
                m_uiTipsBox = TipsBox.Create(StaticString.getgiftrewarderror3, 3f);
            }
        }
    }
}
