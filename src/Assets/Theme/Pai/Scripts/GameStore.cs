/*
 * A persistent singleton handles diamond top-ups. BuyProduct checks the product against the JEWEL
 * shop list and hands it to the EventCallback on StateManager to pay. When the payment succeeds,
 * onPaySuccessQuickSDK posts the payment parameters to the login server with the session cookie
 * and the next sequence number. ReChargeToServer reads the reply, sets the diamond total and shows
 * the result. CloseAllSocket tears down the battle and chat connections, logs out and flags the
 * game to return to login.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LitJson;

/// <summary>
/// 充值商店: 钻石充值走 QuickSDK 支付, 支付成功后到服务器确认到账;
/// 另外负责断开全部连接回到登录
/// </summary>
public class GameStore : MonoBehaviour
{
    private const string m_sReChargeQuickSDK = "/game/recharge/rechargezhai8";
    /// <summary>
    /// This endpoint counts rt 1 as success; any other value shows the failure box.
    /// </summary>
    private const int m_nRechargeSucc = 1;

    private List<ShopConfig> m_lProducts = new List<ShopConfig>();
    private WWW m_wwwReCharge = null;

    private static GameStore m_GameStoreInfo = null;
    public static GameStore GameStoreInfo
    {
        get
        {
            if (m_GameStoreInfo == null)
            {
                GameObject go = new GameObject("GameStore");
                DontDestroyOnLoad(go);
                m_GameStoreInfo = go.AddComponent<GameStore>();
            }
            return m_GameStoreInfo;
        }
    }

    /// <summary>
    /// 读取可充值的钻石商品
    /// </summary>
    public void LoadStoreInfo()
    {
        m_lProducts.Clear();
        List<ShopConfig> list = null;
        if (ConfigInfoManager.CfgInfoMgr.m_ShopConfigInfo.TryGetValue((int)ShopDisplayType.JEWEL, out list) && list != null)
        {
            m_lProducts.AddRange(list);
        }
    }

    /// <summary>
    /// 购买钻石: 先到服务器下单, 再调起 QuickSDK 支付
    /// </summary>
    public void BuyProduct(string productId, string desc, int value)
    {
        // The list is loaded on first use. If the JEWEL list is empty, it is reloaded on every
        // call.
        if (m_lProducts.Count == 0)
        {
            LoadStoreInfo();
        }

        // An unknown product id shows the failure box and never reaches the payment SDK.
        if (m_lProducts.Find(x => x.ProductID == productId) == null)
        {
            Debug.LogWarning("GameStore unknown product: " + productId);
            MessageBox.Create(StaticString.buyappleproductfail, StaticString.yes);
            return;
        }

        // The payment callback must sit on the same GameObject as StateManager.
        EventCallback callback = StateManager.share.GetComponent<EventCallback>();
        if (callback == null)
        {
            Debug.LogWarning("GameStore no sdk callback!");
            MessageBox.Create(StaticString.buyappleproductfail, StaticString.yes);
            return;
        }

        callback.pay(productId, desc, value);
    }

    /// <summary>
    /// QuickSDK 支付成功, 通知服务器到账
    /// </summary>
    public void onPaySuccessQuickSDK(string param)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Cookie", GameEntry.m_sSession);
        // The post-increment sends the current value and advances the counter: a NetSeqID of 7
        // sends "7" and leaves 8.
        headers.Add("seq", (GameEntry.NetSeqID++).ToString());

        // The URL is plain http with the login server IP and port from the game settings, followed
        // by the recharge path.
        string url = "http://" + ConfigInfoManager.CfgInfoMgr.m_GameSetting.LoginServerIP + ":"
            + ConfigInfoManager.CfgInfoMgr.m_GameSetting.LoginServerPort.ToString() + m_sReChargeQuickSDK;
        byte[] postData = Encoding.UTF8.GetBytes(param);

        m_wwwReCharge = new WWW(url, postData, headers);
        StartCoroutine(ReChargeToServer());
    }

    IEnumerator ReChargeToServer()
    {
        yield return m_wwwReCharge;

        // A transport error only shows the failure box; nothing is retried.
        if (m_wwwReCharge.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwReCharge.error);
            MessageBox.Create(StaticString.buyappleproductfail, StaticString.yes);
            yield break;
        }

        JsonData jd = JsonMapper.ToObject(m_wwwReCharge.text);
        // When the account is reported as logged in elsewhere, this handler stops and shows
        // nothing of its own.
        if (GameEntry.CheckLoginAnotherPlace(jd))
        {
            yield break;
        }

        int rt = (int)jd["rt"];
        if (rt != m_nRechargeSucc)
        {
            MessageBox.Create(StaticString.buyappleproductfail, StaticString.yes);
            yield break;
        }

        // The server's Diamond total replaces the local value rather than being added to it.
        BattleStatus.mSelfCharacterBaseInfo.m_nDiamond = (int)jd["Diamond"];
        if (StateCommon.share != null)
        {
            StateCommon.share.UpdateCoinAndDimond();
        }

        if (StateGameStore.StGameStore != null)
        {
            // When the store screen is open, the diamond effect plays once the player presses OK.
            MessageBox.Create(StaticString.buyok, StaticString.yes, null, StateGameStore.StGameStore.PlayGetDiamondEffect);
        }
        else
        {
            MessageBox.Create(StaticString.buyok, StaticString.yes);
        }
    }

    /// <summary>
    /// 断开战斗和聊天连接, 注销后回到登录界面
    /// </summary>
    public void CloseAllSocket()
    {
        // Each socket is closed, its GameObject destroyed at once, and both static references
        // cleared, so later code sees no connection.
        if (GameEntry.mSocketIO != null)
        {
            GameSocketIO game = GameEntry.mSocketIO;
            if (game.socket != null)
            {
                game.socket.Close();
            }
            DestroyImmediate(game.gameObject);
            GameSocketIO.share = null;
            GameEntry.mSocketIO = null;
        }

        if (GameEntry.mChatSocketIO != null)
        {
            ChatSocketIO chat = GameEntry.mChatSocketIO;
            if (chat.socket != null)
            {
                chat.socket.Close();
            }
            DestroyImmediate(chat.gameObject);
            ChatSocketIO.share = null;
            GameEntry.mChatSocketIO = null;
        }

        if (StateLogin.share != null && StateLogin.share.callback != null)
        {
            StateLogin.share.callback.logout();
        }

        // StateManager 下一帧清空数据并回到登录
        BattleStatus.ToQuitGame = true;
    }
}
