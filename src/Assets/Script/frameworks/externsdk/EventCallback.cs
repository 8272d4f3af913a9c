/*
 * Connects the QuickSDK channel SDK to the game's login, role reporting and payment flow. Start
 * registers this instance as the SDK listener; the onXxx overrides then receive the SDK's results
 * and pass them to StateLogin, GameStore or a MessageBox. A purchase takes two steps: pay asks the
 * game's login server for an order, and the payProduct coroutine passes that order to the SDK's
 * pay screen. onPaySuccess then reports the SDK's order id and pass-through extras back to
 * GameStore. Role reports read the current character from BattleStatus and fill the other role
 * fields with fixed values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;

public class EventCallback : quicksdk.QuickSDKListener
{
    /// <summary>
    /// Paths appended to the login server's host and port; the order request in pay uses
    /// m_sGetCPorderUrl.
    /// </summary>
    private const string m_sReChargeQuickSDK = "/game/recharge/rechargezhai8";
    private const string m_sGetCPorderUrl = "/game/recharge/makeOrder";
    private WWW m_wwwReCharge;
    private WWW m_wwwGetCpOrder;
    private WWW m_wwwCointrade;
    private string m_nCurrentBuyProductID = string.Empty;
    private string m_nCurrentBuyOrderID = string.Empty;

    public EventCallback()
    {
    }

    public void Start()
    {
        // Until this registration runs, none of the SDK callbacks below reach this object.
        quicksdk.QuickSDK.getInstance().setListener(this);
    }

    public override void onInitSuccess()
    {
        Debug.LogWarning("quickSDKSuccess  ");
    }
    public override void onInitFailed(quicksdk.ErrorMsg errMsg)
    {
        Debug.LogWarning("quickSDKFail = " + errMsg);
    }

    public void login()
    {
        // IsLogin is set before the SDK answers. onLoginFailed and logout set it back to false.
        StateLogin.share.IsLogin = true;
        quicksdk.QuickSDK.getInstance().login();
        Debug.LogWarning("quickSDKlogin!!! ");
    }
    public override void onLoginSuccess(quicksdk.UserInfo userInfo)
    {
        Debug.LogWarning("quickSDKLogin uid  = " + userInfo.uid + "name = " + userInfo.userName);
        // Builds the query string StateLogin expects from the channel type and the SDK user's uid,
        // name and token. onSwitchAccountSuccess builds the same string.
        string stateLoginParam = "channel=quickSdk&subChannel=" + quicksdk.QuickSDK.getInstance().channelType() + "&uid=" + userInfo.uid + "&username="+userInfo.userName + "&token=" + userInfo.token;
        StateLogin.share.LoginFromQuickSdk(stateLoginParam);
    }
    public override void onLoginFailed(quicksdk.ErrorMsg errMsg)
    {
        Debug.LogWarning("quickSDKLoginMsgRecv = " + errMsg.errMsg);
        // A failed login shows a message box and clears the login flag, so the player can try
        // again.
        MessageBox.Create("登陆失败", StaticString.yes, null, null, null, 0.0f);
        StateLogin.share.IsLogin = false;
    }

    public void logout()
    {
        quicksdk.QuickSDK.getInstance().logout();
        StateLogin.share.IsLogin = false;
    }

    public void createRole()
    {       
        //创建角色
        quicksdk.GameRoleInfo roleInfo = new quicksdk.GameRoleInfo();
    
        roleInfo.gameRoleBalance = "0";            // 用户游戏币余额 ，必填
        // The role fields here are read from BattleStatus.mSelfCharacterBaseInfo, so the character
        // must be loaded first. enterGame, updateGame and payProduct fill the same fields with the
        // same fixed values, so a change to one copy needs the same change in the others.
        roleInfo.gameRoleID = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID.ToString();          //角色ID，必填     
        roleInfo.gameRoleLevel = StateRoleInfo.ConfigInfo.GetGradeName(BattleStatus.mSelfCharacterBaseInfo.m_nStar);       // 角色等级，必填
        roleInfo.gameRoleName = BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName;       // 角色昵称，必填

        roleInfo.partyName = "同济会";          // "部落/帮派/家族"，选填
        roleInfo.serverID = "1";                  // 区服ID，必填
        roleInfo.serverName = "火星服务器";            // 区服名称，必填
        roleInfo.vipLevel = "1";                 // vip等级，选填
        roleInfo.roleCreateTime = "0000000000";       // 角色创建时间(单位：秒)，必填
        roleInfo.gameRoleGender = "男";         // 角色性别，选填
        roleInfo.gameRolePower = "1";          // 战力，选填
        roleInfo.partyId = "1100";              // 部落ID，选填
        roleInfo.professionId = "11";           // 职业ID，选填
        roleInfo.profession = "法师";            // 职业名称，选填
        roleInfo.partyRoleId = "1";            // 部落角色ID，选填
        roleInfo.partyRoleName = "帮主";         // 部落角色名称，选填
        roleInfo.friendlist = "无";           // 好友ID（多个用“|”隔开），选填
        quicksdk.QuickSDK.getInstance().createRole(roleInfo);
        
    }

    public void enterGame()
    {
        //进入游戏
        quicksdk.GameRoleInfo roleInfo = new quicksdk.GameRoleInfo();

        // Same role data as createRole, reported through enterGame.
        roleInfo.gameRoleBalance = "0";            // 用户游戏币余额 ，必填
        roleInfo.gameRoleID = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID.ToString();          //角色ID，必填     
        roleInfo.gameRoleLevel = StateRoleInfo.ConfigInfo.GetGradeName(BattleStatus.mSelfCharacterBaseInfo.m_nStar);       // 角色等级，必填
        roleInfo.gameRoleName = BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName;       // 角色昵称，必填

        roleInfo.partyName = "同济会";          // "部落/帮派/家族"，选填
        roleInfo.serverID = "1";                  // 区服ID，必填
        roleInfo.serverName = "火星服务器";            // 区服名称，必填
        roleInfo.vipLevel = "1";                 // vip等级，选填
        roleInfo.roleCreateTime = "0000000000";       // 角色创建时间(单位：秒)，必填
        roleInfo.gameRoleGender = "男";         // 角色性别，选填
        roleInfo.gameRolePower = "1";          // 战力，选填
        roleInfo.partyId = "1100";              // 部落ID，选填
        roleInfo.professionId = "11";           // 职业ID，选填
        roleInfo.profession = "法师";            // 职业名称，选填
        roleInfo.partyRoleId = "1";            // 部落角色ID，选填
        roleInfo.partyRoleName = "帮主";         // 部落角色名称，选填
        roleInfo.friendlist = "无";           // 好友ID（多个用“|”隔开），选填
        quicksdk.QuickSDK.getInstance().enterGame(roleInfo);
    }

    public void updateGame()
    {
        //更新角色
        quicksdk.GameRoleInfo roleInfo = new quicksdk.GameRoleInfo();

        // Same role data again, reported through updateRole.
        roleInfo.gameRoleBalance = "0";            // 用户游戏币余额 ，必填
        roleInfo.gameRoleID = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID.ToString();          //角色ID，必填     
        roleInfo.gameRoleLevel = StateRoleInfo.ConfigInfo.GetGradeName(BattleStatus.mSelfCharacterBaseInfo.m_nStar);       // 角色等级，必填
        roleInfo.gameRoleName = BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName;       // 角色昵称，必填

        roleInfo.partyName = "同济会";          // "部落/帮派/家族"，选填
        roleInfo.serverID = "1";                  // 区服ID，必填
        roleInfo.serverName = "火星服务器";            // 区服名称，必填
        roleInfo.vipLevel = "1";                 // vip等级，选填
        roleInfo.roleCreateTime = "0000000000";       // 角色创建时间(单位：秒)，必填
        roleInfo.gameRoleGender = "男";         // 角色性别，选填
        roleInfo.gameRolePower = "1";          // 战力，选填
        roleInfo.partyId = "1100";              // 部落ID，选填
        roleInfo.professionId = "11";           // 职业ID，选填
        roleInfo.profession = "法师";            // 职业名称，选填
        roleInfo.partyRoleId = "1";            // 部落角色ID，选填
        roleInfo.partyRoleName = "帮主";         // 部落角色名称，选填
        roleInfo.friendlist = "无";           // 好友ID（多个用“|”隔开），选填
        quicksdk.QuickSDK.getInstance().updateRole(roleInfo);
    }

    public void pay(string sProductID, string des, int price)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Cookie", GameEntry.m_sSession);
        // The post-increment sends the current NetSeqID and then advances the shared counter for
        // the next request.
        headers.Add("seq", (GameEntry.NetSeqID++).ToString());

        // The order endpoint is the login server's address plus m_sGetCPorderUrl, reached over
        // plain http.
        string sServerIP = "http://" + ConfigInfoManager.CfgInfoMgr.m_GameSetting.LoginServerIP + ":"
            + ConfigInfoManager.CfgInfoMgr.m_GameSetting.LoginServerPort.ToString() + m_sGetCPorderUrl;
        string sPostData = "channel=quickSdk&subChannel=" + quicksdk.QuickSDK.getInstance().channelType() + "&uid=" + quicksdk.QuickSDK.getInstance().userId() + "&itemId=" + sProductID;
        byte[] postData = Encoding.UTF8.GetBytes(sPostData);

        Debug.LogWarning("sServerIP: " + sServerIP + "postdata =" + sPostData);
        // Passing post data makes WWW send a POST. The request starts here, and payProduct waits
        // for it.
        m_wwwGetCpOrder = new WWW(sServerIP, postData, headers);
        StartCoroutine(payProduct( sProductID,  des,price));
    }

	
	
    IEnumerator payProduct(string sProductID,string des,int price)
    {
        // Copies the field to a local first, so a later pay call that replaces m_wwwGetCpOrder
        // doesn't change which request this coroutine reads.
        WWW wwwGetCpOrder = m_wwwGetCpOrder;
        yield return wwwGetCpOrder;

        // A network error is only logged; the player sees no message box in this case.
        if (wwwGetCpOrder.error != null)
        {
            Debug.LogWarning("fail to request: " + wwwGetCpOrder.error);
        }
        else
        {
            if (wwwGetCpOrder.isDone == true && wwwGetCpOrder.text != null)
            {
                Debug.LogWarning("server respon: " + wwwGetCpOrder.text);
                JsonData jd = JsonMapper.ToObject(wwwGetCpOrder.text);
                string orderid = jd["orderId"].ToString();
                string extrasParams = jd["extrasParams"].ToString();
                // Expects a JSON object with orderId, extrasParams and rt. rt equal to 1 means the
                // server created the order.
                int rt = (int)jd["rt"];
                if (rt == 1)
                { 
                    // With rt equal to 1 but an empty orderId, nothing happens: no payment screen
                    // and no message.
                    if(orderid != string.Empty)
                    {
                        quicksdk.GameRoleInfo roleInfo = new quicksdk.GameRoleInfo();
	
                        roleInfo.gameRoleBalance = "0";            // 用户游戏币余额 ，必填
                        roleInfo.gameRoleID = BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID.ToString();          //角色ID，必填     
                        roleInfo.gameRoleLevel = StateRoleInfo.ConfigInfo.GetGradeName(BattleStatus.mSelfCharacterBaseInfo.m_nStar);       // 角色等级，必填
                        roleInfo.gameRoleName = BattleStatus.mSelfCharacterBaseInfo.m_sCharacterName;       // 角色昵称，必填

                        roleInfo.partyName = "同济会";          // "部落/帮派/家族"，选填
                        roleInfo.serverID = "1";                  // 区服ID，必填
                        roleInfo.serverName = "火星服务器";            // 区服名称，必填
                        roleInfo.vipLevel = "1";                 // vip等级，选填
                        roleInfo.roleCreateTime = "0000000000";       // 角色创建时间(单位：秒)，必填
                        roleInfo.gameRoleGender = "男";         // 角色性别，选填
                        roleInfo.gameRolePower = "1";          // 战力，选填
                        roleInfo.partyId = "1100";              // 部落ID，选填
                        roleInfo.professionId = "11";           // 职业ID，选填
                        roleInfo.profession = "法师";            // 职业名称，选填
                        roleInfo.partyRoleId = "1";            // 部落角色ID，选填
                        roleInfo.partyRoleName = "帮主";         // 部落角色名称，选填
                        roleInfo.friendlist = "无";           // 好友ID（多个用“|”隔开），选填

                        quicksdk.OrderInfo orderInfo = new quicksdk.OrderInfo();

                        orderInfo.goodsID = sProductID;         // 游戏中的道具ID，必填
                        orderInfo.goodsName = des;       // 商品 （item）名称 ，必填
                        // amount and price both receive price, with count 1, so the unit price
                        // amount/count equals price. A price of 600 gives amount 600 and unit
                        // price 600.
                        orderInfo.amount = price;             // 充值金额，CP要跟后台的金额对照。分（int）为单位,必填
                        orderInfo.count = 1;               // 商品数量, 比率（amount/count） = 商品单价, 必填
                        orderInfo.cpOrderID = orderid;       // 订单号，必填
                        // extrasParams comes from the server and is handed to the SDK unchanged.
                        // onPaySuccess sends it back together with the cpOrderId.
                        orderInfo.extrasParams = extrasParams;    // 支付的透传参数，会在支付回调中原样返回，必填
                        orderInfo.price = price;             // 单价，必填
                        orderInfo.quantifier = string.Empty;      // 货币单位，选填
                        orderInfo.goodsDesc = des;    // 商品(item)介绍, 选填

                        quicksdk.QuickSDK.getInstance().pay(orderInfo, roleInfo);
                    }
                }
                else
                {
                    // A reply with rt other than 1 shows the purchase-failed message.
                    MessageBox.Create(StaticString.buyappleproductfail, StaticString.yes, null, null, null, 0.0f);
                }
            }
        }
    }

    public override void onSwitchAccountSuccess(quicksdk.UserInfo userInfo)
    {
		Debug.LogWarning("quickSDKLogin uid  = " + userInfo.uid + "name = " + userInfo.userName);

        // Stops any running tutorial before the new account logs in.
        if (TutorialManager.TutorialMgr != null)
            TutorialManager.TutorialMgr.stoptutorial();

        string stateLoginParam = "channel=quickSdk&subChannel=" + quicksdk.QuickSDK.getInstance().channelType() + "&uid=" + userInfo.uid + "&username="+userInfo.userName + "&token=" + userInfo.token;
        StateLogin.share.LoginFromQuickSdk(stateLoginParam);
    }

    public override void onLogoutSuccess()
    {
        StateLogin.share.IsLogin = false;
    }

    public override void onPaySuccess(quicksdk.PayResult payResult)
    {
        string param = "myOrderid=" + payResult.cpOrderId + "&extrasParams=" + payResult.extraParam;
        // The result is forwarded to GameStore only while a session exists. Without one it is only
        // logged.
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", (GameEntry.NetSeqID++).ToString());

            GameStore.GameStoreInfo.onPaySuccessQuickSDK(param);
        }
        else
        {
            Debug.LogWarning("GameStore no session!");
        }
    }

    /// <summary>
    /// Cancelling a payment gives no feedback to the player.
    /// </summary>
    public override void onPayCancel(quicksdk.PayResult payResult)
    {

    }

    public override void onPayFailed(quicksdk.PayResult payResult)
    {
        // A failed payment shows the same message as a failed order request.
        MessageBox.Create(StaticString.buyappleproductfail, StaticString.yes);
    }

    public override void onExitSuccess()
    {
        // Once the SDK reports a successful exit, it is asked to close the game.
        quicksdk.QuickSDK.getInstance().exitGame();
    }

    public override void onShareSuccess()
    {

    }

    public override void onShareCancel()
    {

    }

    public override void onShareFiled(quicksdk.ErrorMsg errMsg)
    {

    }

    public void hideBall()
    {
        // Each float ball call first asks whether the channel supports the function, so on
        // channels without it hideBall and showball do nothing.
        if (quicksdk.QuickSDK.getInstance().isFunctionSupported(quicksdk.FuncType.HIDE_FLOAT_BALL))
        {
            quicksdk.QuickSDK.getInstance().callFunction(quicksdk.FuncType.HIDE_FLOAT_BALL);
        }
    }

    public void showball()
    {
        if (quicksdk.QuickSDK.getInstance().isFunctionSupported(quicksdk.FuncType.SHOW_FLOAT_BALL))
        {
            quicksdk.QuickSDK.getInstance().callFunction(quicksdk.FuncType.SHOW_FLOAT_BALL);
        }
    }
}
