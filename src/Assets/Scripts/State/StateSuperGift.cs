/*
 * Runs the super gift screen: it shows a timed gift, the player's ticket progress toward it and a
 * diamond price that drops as tickets add up, and it lets the player claim the gift with tickets
 * or diamonds. OnEnter builds the UI and requests the gift state from the town server. The Init
 * coroutine then fills the labels, wires both claim buttons and asks for character info to see
 * whether every reward pet is already owned. A claim posts a type to the server, shows the
 * rewards, and routes the player to the main city or the pet reward screen. The label fields that
 * Init fills are reused by InitAllData and CountDownTime, so those two must not run before Init
 * has found the labels.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using LitJson;

public class StateSuperGift : SceneState
{
    /// <summary>
    /// Server paths, appended to the town server address: one reads the current gift state, the
    /// other claims it.
    /// </summary>
    private const string m_sTicketRewardInfo = "/game/town/ticketrewardinfo";
    private const string m_sGetTicketReward = "/game/town/getticketreward";

    private WWW m_wwwTicketRewardInfo = null;

    private WWW m_wwwGetTicketReward = null;


    /// <summary>
    /// Set by the first instance that enters and exposed through share.
    /// </summary>
    protected static StateSuperGift mShare = null;
    public static StateSuperGift share { get { return mShare; } }

    /// <summary>
    /// Gift state from the last server reply; the price, percentage and countdown are worked out
    /// from these fields in Init.
    /// </summary>
    private SuperGiftConfig currentGiftConfig;
    private int remainderTime;
    private int exchangePercentage;
    private int currentHappyTicket;
    private int superGiftID;
    private int diamondPrice;

    public override void OnEnter()
    {
        // Only the first entered instance becomes the shared one; later instances leave mShare as
        // it is.
        if (mShare == null)
            mShare = this;

        CreateUI();
        GetTicketRewardInfo();

        // Removes a leftover tutorial arrow if one is still alive when this screen opens.
        if (TutorialManager.m_objLastItemBattleStepArrow != null)
        {
            GameObject.DestroyImmediate(TutorialManager.m_objLastItemBattleStepArrow);
            TutorialManager.m_objLastItemBattleStepArrow = null;
        }
    }
    void CreateUI()
    {
        CreateUIRoot("ui_scene_superGift");
        // The black background object works as the close button and returns to the main city.
        GameObject btnClose = GenericHelper.FindChildByName(mUIRoot, "di_black", true);
        GenericHelper.NGUIOnClickSound(btnClose, ToMainCity, "sound_001");
    }
    private const string m_sGetChrUrl = "/game/town/getgeneralinfo";
    private WWW m_wwwGetCharacter;

    /// <summary>
    /// Set to true just before switching to the pet reward screen, so the reward comes from this
    /// gift.
    /// </summary>
    public static bool getPet = false;

    /// <summary>
    /// Posts the character ID to the town server and checks the reply in WaitForGetMyInfo. It does
    /// nothing when there is no session. Init calls it last, after the labels exist, because
    /// InitAllData may run from the reply.
    /// </summary>
    private void GetMyTicketInfo()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            // Each request takes the current sequence number and then increments the shared
            // counter.
            headers.Add("seq", (GameEntry.NetSeqID++).ToString());

            byte[] bytes = null;
            string theString = "id=" + BattleStatus.mSelfCharacterBaseInfo.m_nCharacterID.ToString();
            bytes = System.Text.Encoding.UTF8.GetBytes(theString);
            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sGetChrUrl;

            m_wwwGetCharacter = new WWW(url, bytes, headers);

            StartCoroutine(WaitForGetMyInfo());
        }
    }

    private IEnumerator WaitForGetMyInfo()
    {
        yield return m_wwwGetCharacter;

        if (m_wwwGetCharacter.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetCharacter.error);
        }
        else if (m_wwwGetCharacter.text != null && m_wwwGetCharacter.text != string.Empty)
        {
            JsonData jd = JsonMapper.ToObject(m_wwwGetCharacter.text);
            if (GameEntry.CheckLoginAnotherPlace(jd) == true)
                yield break;

            JsonData jBaseInfo = jd["BaseInfo"];
            JsonData[] jDataArray = new JsonData[jBaseInfo["Pets"].Count];
            List<int> petIDs =new List<int>();
            // Collects each distinct owned ID that falls in the pet range, from StaticInt.PetID up
            // to but not including StaticInt.HeadID.
            for (int i = 0; i < jBaseInfo["Pets"].Count; i++)
            {
                jDataArray[i] = jBaseInfo["Pets"][i];
                int ID = (int)jDataArray[i]["ID"];

                if (ID >= StaticInt.PetID && ID < StaticInt.HeadID)
                {
                    if (!petIDs.Contains(ID))
                        petIDs.Add(ID);
                }
            }
            // Counts the gift configs whose pet is owned. For example, with 3 configs and 3
            // matching pets, the flag becomes true. An empty config table also gives 0 == 0, which
            // sets the flag.
            int count = 0;
            foreach (KeyValuePair<int, SuperGiftConfig> kp in ConfigInfoManager.CfgInfoMgr.m_SuperGiftInfo)
            {
                if (petIDs.Contains(kp.Value.petID))
                    count++;
            }
            hasAllRewardPet = count == ConfigInfoManager.CfgInfoMgr.m_SuperGiftInfo.Count ? true:false;
            if (hasAllRewardPet == true)
            {
                MessageBox.Create(StaticString.alreadyHasAllPet, StaticString.yes, null);
                InitAllData();
            }
        }
        else
        {
            MessageBox.Create(StaticString.noSuperGiftData, StaticString.yes, null);
        }
    }

    /// <summary>
    /// Requests the gift state (no body) and starts Init to handle the reply. Without a session, no
    /// request is sent and the screen keeps its default labels.
    /// </summary>
    private void GetTicketRewardInfo()
    {
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Cookie", GameEntry.m_sSession);
            headers.Add("seq", (GameEntry.NetSeqID++).ToString());

            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sTicketRewardInfo;

            m_wwwTicketRewardInfo = new WWW(url, null, headers);
            StartCoroutine(Init());
        }
    }

    UILabel countDown;
    UILabel myHappyReward;
    UILabel percentage;
    UILabel price;
    GameObject getRewardTips;

    /// <summary>
    /// Parses the gift state reply, fills the labels, binds both buttons and then chains to
    /// GetMyTicketInfo. A non-zero rt shows a tip and leaves the screen unbound.
    /// </summary>
    IEnumerator Init()
    {
        yield return m_wwwTicketRewardInfo;
        
        if (m_wwwTicketRewardInfo.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwTicketRewardInfo.error);
        }
        else if (m_wwwTicketRewardInfo.isDone)
        {
            if (m_wwwTicketRewardInfo.text != null && m_wwwTicketRewardInfo.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(m_wwwTicketRewardInfo.text);
                if (GameEntry.CheckLoginAnotherPlace(jd) == true)
                    yield break;

                int nResult = (int)jd["rt"];

                if (nResult == 0)
                {
                    superGiftID = (int)jd["TicketReward"];

                    // A gift ID of 0 means there is no active gift, so the countdown stays at
                    // zero.
                    if (superGiftID == 0)
                    {
                        remainderTime = 0;
                    }
                    else
                    {
                        int duration = (int)jd["PeriodTime"];
                        // Integer division by 1000 truncates, so 90061500 becomes 90061, the
                        // number of one-second ticks the countdown runs.
                        duration = duration / 1000;

                        SuperGiftConfig config;
                        ConfigInfoManager.CfgInfoMgr.m_SuperGiftInfo.TryGetValue(superGiftID, out config);

                        if (config != null)
                        {
                            remainderTime = duration;
                            // Started by name so that OnLeave can stop it by the same name;
                            // Unity's string StopCoroutine only stops coroutines started with a
                            // string.
                            StartCoroutine("CountDownTime");
                        }

                    }

                    // Looks the config up again into the field; it stays null when the ID is 0 or
                    // unknown, and the label branches below test for that.
                    ConfigInfoManager.CfgInfoMgr.m_SuperGiftInfo.TryGetValue(superGiftID, out currentGiftConfig);

                    currentHappyTicket = (int)jd["Ticket"];

                    countDown = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "CountDown", true);
                    if (countDown)
                    {
                        string str = ChangeTimeForm(remainderTime);
                        countDown.text = str;
                    }

                    myHappyReward = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "MyHappyReward", true);
                    if (myHappyReward)
                    {
                        if (superGiftID != 0 && currentGiftConfig != null)
                        {
                            // Progress is capped at 100 percent and then floored, for example 20
                            // of 50 tickets gives 40, and 60 of 50 gives 100.
                            float per = (float)currentHappyTicket / (float)currentGiftConfig.ticketNeeded;

                            if (currentHappyTicket >= currentGiftConfig.ticketNeeded)
                            {
                                per = 1;
                            }

                            exchangePercentage = Mathf.FloorToInt(per * 100f);
                            myHappyReward.text = string.Format("{0}/{1}", currentHappyTicket, currentGiftConfig.ticketNeeded);
                        }
                        else
                        {
                            myHappyReward.text = string.Format("{0}/{1}", 0, 0);
                        }
                    }

                    percentage = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "Percentage", true);
                    if (percentage)
                    {
                        percentage.text = string.Format("{0}%", exchangePercentage);
                    }

                    price = GenericHelper.FindChildWidgetByName<UILabel>(mUIRoot, "Price", true);
                    if (price)
                    {
                        if (superGiftID == 0 || currentGiftConfig == null)
                        {
                            price.text = "0";
                        }
                        else
                        {
                            // The diamond cost falls with the percentage and is rounded up. For
                            // example, 300 diamonds at 40 percent gives 180, 99 at 33 percent
                            // gives 66.33 and then 67, and 100 percent gives 0.
                            float tem = currentGiftConfig.diamondNeeded * (100f - exchangePercentage) / 100f;
                            if (tem <= 0)
                                tem = 0;

                            diamondPrice = Mathf.CeilToInt(tem);
                            price.text = diamondPrice.ToString();
                        }
                    }

                    GameObject tryLuck = GenericHelper.FindChildByName(mUIRoot, "TryLuck", true);
                    UISprite luckSprite = GenericHelper.FindChildWidgetByName<UISprite>(tryLuck, "Sprite", true);
                    // Type 0 claims by tickets and type 1 claims by paying diamondPrice; both go
                    // through GetRewardTicketFromServer.
                    GenericHelper.NGUIOnClickSound(tryLuck, delegate(GameObject tem)
                    {
                        GetRewardTicketFromServer(0);
                    }, "sound_001");

                    // The ticket button looks grey with no tickets, matching the early return for
                    // type 0.
                    if (currentHappyTicket == 0)
                    {
                        luckSprite.GetComponent<UISprite>().SetGrey();
                    }
                    else
                    {
                        luckSprite.GetComponent<UISprite>().SetNormal();
                    }

                    GameObject getReward = GenericHelper.FindChildByName(mUIRoot, "GetReward", true);
                    GenericHelper.NGUIOnClickSound(getReward, delegate(GameObject tem)
                    {
                        GetRewardTicketFromServer(1);
                    }, "sound_001");

                    getRewardTips = GenericHelper.FindChildByName(mUIRoot, "GetRewardTips", true);
                    // The reward panel starts hidden and is shown only after a successful claim.
                    getRewardTips.SetActive(false);

                    GetMyTicketInfo();

                }
                else
                {
                    TipsBox.Create(StaticString.noSuperGiftData, 2f);
                }
            }
        }
    }

    /// <summary>
    /// Set from the character info reply; while it is true, every claim is refused with a message.
    /// </summary>
    bool hasAllRewardPet;

    /// <summary>
    /// The type picks the claim path. Type 0 needs at least one ticket. Type 1 compares the
    /// player's diamonds with diamondPrice on the client before any request is sent. When there is
    /// no session, neither path sends anything.
    /// </summary>
    private void GetRewardTicketFromServer(int type)
    {
        if (hasAllRewardPet == true)
        {
            MessageBox.Create(StaticString.alreadyHasAllPet, StaticString.yes, null);
        }
        else
        {
            if (type == 0)
            {

                if (currentHappyTicket == 0)
                {
                    return;
                }

                if (GameEntry.m_sSession != string.Empty)
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    headers.Add("Cookie", GameEntry.m_sSession);
                    headers.Add("seq", (GameEntry.NetSeqID++).ToString());

                    string sInfo = "type=" + type.ToString();
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sInfo);

                    string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sGetTicketReward;

                    m_wwwGetTicketReward = new WWW(url, bytes, headers);
                    StartCoroutine(WaitForGetTicketReward());
                }

            }
            else
            {
                if (BattleStatus.mSelfCharacterBaseInfo.m_nDiamond < diamondPrice)
                {
                    // When diamonds are short, the dialog's get-money option calls OnGetDiamond,
                    // which opens the store's diamond panel.
                    MessageBox.Create(StaticString.buyfail_nomoney, StaticString.getmoney, StaticString.no, OnGetDiamond);
                }
                else if (GameEntry.m_sSession != string.Empty)
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    headers.Add("Cookie", GameEntry.m_sSession);
                    headers.Add("seq", (GameEntry.NetSeqID++).ToString());

                    string sInfo = "type=" + type.ToString();
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sInfo);

                    string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + m_sGetTicketReward;

                    m_wwwGetTicketReward = new WWW(url, bytes, headers);
                    StartCoroutine(WaitForGetTicketReward());
                }
            }
        }
    }

    /// <summary>
    /// Opens the game store straight on the diamond panel through the main city state.
    /// </summary>
    public void OnGetDiamond()
    {
        StateGameStore.fromShop = false;
        StateGameStore.m_nGoToState = StateGameStore.SWITCH_PANEL_STATE.SPS_DIAMOND;
        StateMainCity.share.ToGameStore();
    }

    /// <summary>
    /// Handles a claim reply. On rt 0 it stores the server's diamond and coin totals, refreshes the
    /// shared currency display and the ticket button, fills the reward panel and clears the gift
    /// display. Any other rt shows a failure message.
    /// </summary>
    IEnumerator WaitForGetTicketReward()
    {

        yield return m_wwwGetTicketReward;

        if (m_wwwGetTicketReward.error != null)
        {
            Debug.LogWarning("fail to request: " + m_wwwGetTicketReward.error);
        }
        else
        {
            if (m_wwwGetTicketReward.text != null && m_wwwGetTicketReward.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(m_wwwGetTicketReward.text);
                if (GameEntry.CheckLoginAnotherPlace(jd) == true)
                    yield break;

                int rt = (int)jd["rt"];

                if (rt == 0)
                {
                    BattleStatus.mSelfCharacterBaseInfo.m_nDiamond = (int)jd["Diamond"];
                    BattleStatus.mSelfCharacterBaseInfo.m_nCoin = (int)jd["Coin"];
                    StateCommon.share.UpdateCoinAndDimond();

                    // The ticket count from the reply is kept here, because InitAllData resets the
                    // gift fields but not this one.
                    currentHappyTicket = (int)jd["Ticket"];

                    GameObject tryLuck = GenericHelper.FindChildByName(mUIRoot, "TryLuck", true);
                    UISprite luckSprite = GenericHelper.FindChildWidgetByName<UISprite>(tryLuck, "Sprite", true);

                    if (currentHappyTicket == 0)
                    {
                        luckSprite.GetComponent<UISprite>().SetGrey();
                    }
                    else
                    {
                        luckSprite.GetComponent<UISprite>().SetNormal();
                    }

                    GameObject money = GenericHelper.FindChildByName(getRewardTips, "Money", true);
                    UILabel moneyLabel = GenericHelper.FindChildWidgetByName<UILabel>(money, "Label", true);

                    if (moneyLabel)
                    {
                        int moneyAmount = (int)jd["AddCoin"];
                        moneyLabel.text = string.Format("X{0}", moneyAmount);
                    }

                    GameObject diamond = GenericHelper.FindChildByName(getRewardTips, "Jewel", true);
                    UILabel diamondLabel = GenericHelper.FindChildWidgetByName<UILabel>(diamond, "Label", true);

                    if (diamondLabel)
                    {
                        int diamondAmount = (int)jd["AddDiamond"];
                        diamondLabel.text = string.Format("X{0}", diamondAmount);
                    }

                    // A pet ID of 0 in the reply means no pet came with the reward;
                    // CanGetPetReward branches on that.
                    int petID = (int)jd["Pet"];
                    
                    GameObject blackSprite = GenericHelper.FindChildByName(getRewardTips, "BlackSprite", true);

                    // The click on the panel's dark backdrop is only bound after the wait, so it
                    // cannot be dismissed before then.
                    StartCoroutine(WaitForCollder(blackSprite, petID));
                    InitAllData();
                    getRewardTips.SetActive(true);
                }
                else
                {
                    MessageBox.Create(StaticString.getRewardFail,StaticString.yes,null);
                }
            }
        }

    }

    /// <summary>
    /// Waits two seconds and then makes a click on the given object resolve the pet reward for
    /// petID.
    /// </summary>
    private IEnumerator WaitForCollder(GameObject go, int petID)
    {
        yield return new WaitForSeconds(2);
        GenericHelper.NGUIOnClickSound(go, delegate(GameObject tem)
        {
            CanGetPetReward(petID!=0,petID);
        }, "sound_001");
    }

    /// <summary>
    /// Clears the gift fields and shows zeros on every label, including the countdown. It needs the
    /// labels found in Init, or it will dereference null.
    /// </summary>
    private void InitAllData()
    {
        superGiftID = 0;
        remainderTime = 0;
        exchangePercentage = 0;
        diamondPrice = 0;

        myHappyReward.text = string.Format("{0}/{1}", 0, 0);
        price.text = "0";
        percentage.text = "0%";
        string ct = ChangeTimeForm(0);

        countDown.text = ct;
    }

    /// <summary>
    /// With no pet, this hides the reward panel and leaves for the main city. Otherwise it adds the
    /// pet ID to both reward lists without duplicates, flags getPet and opens the pet reward
    /// screen.
    /// </summary>
    private void CanGetPetReward(bool flag,int petID)
    {
        if (flag == false)
        {
            getRewardTips.SetActive(false);
            ToMainCity(null);
        }
        else
        {
            if(!BattleStatus.IDsToPetRward.Contains(petID))
                BattleStatus.IDsToPetRward.Add(petID);
			if (!BattleStatus.allItemRewardID.Contains(petID))
			{
                BattleStatus.allItemRewardID.Add(petID);
			}

			getPet = true;
			StateMainCity.share.ToPetReward();
        }
    }

    /// <summary>
    /// Ticks once a second. When it reaches zero it clears the whole gift display instead of
    /// showing a time, which ends the loop.
    /// </summary>
    private IEnumerator CountDownTime()
    {

        while (remainderTime > 0)
        {
            yield return new WaitForSeconds(1f);

            remainderTime--;

            if (remainderTime <= 0)
            {
                InitAllData();
            }
            else
            {
                string str = ChangeTimeForm(remainderTime);
                countDown.text = str.ToString();
            }
        }
    }

    /// <summary>
    /// Any value of zero or below returns the unpadded zero string. Otherwise each unit is padded
    /// to two digits, so 90061 splits into 1 day, 3661 left, then 1 hour, 61 left, then 1 minute
    /// and 1 second, giving 01, 01, 01, 01.
    /// </summary>
    private string ChangeTimeForm(int timeTip) //格式化时间该函数就可以获得 XX天 XX时 XX分 XX秒 的显示模式
    {
        if (timeTip <= 0)
        {
            return "0天0时0分0秒";
        }

        int day = timeTip / 86400;
        int hour = timeTip % 86400;
        int hourposint = hour / 3600;
        int lastint = hour % 3600;
        int minute = lastint / 60; //分
        int second = lastint % 60; //秒

        string theStr = string.Format("{0:D2}天{1:D2}时{2:D2}分{3:D2}秒", day, hourposint, minute, second);

        return theStr;
    }


    /// <summary>
    /// The GameObject parameter lets this method serve as a click handler; the value itself is not
    /// used.
    /// </summary>
    void ToMainCity(GameObject go)
    {
        StateMainCity.share.ToNull(true);
    }

    public override void OnUpdate()
    {
    }

    public override void OnLeave()
    {
        // Stops the countdown so it does not keep writing to labels after the state is left.
        StopCoroutine("CountDownTime");
        base.OnLeave();
    }
}
