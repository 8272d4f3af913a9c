/*
 * Represents one room entry in the match lobby list. SetPrefab binds a UI prefab and wires its
 * click to BtnClick, which acts on the room's state: a playing room starts a spectate request, a
 * ready room either enters directly or opens the lobby's password panel, and a finished room
 * requests its ranking. Both HTTP requests are built the same way: a session cookie, a sequence
 * header and a roomid form body, with a coroutine that parses the JSON reply using rt as the
 * result code. The unit relies on its lobby reference ml for request objects, URL suffixes and UI
 * targets, so ml must be set before any click.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LitJson;
using StateData;

public class MatchUnit
{
    /// <summary>
    /// Room lifecycle that BtnClick acts on; Ready is 0, so a new unit starts in Ready.
    /// </summary>
    public enum MatchRoomState
    {
        Ready = 0,
        Playing,
        Over
    }
    public int id;
    public string name;
    public MatchRoomState state;
    public bool islock;
    public int currentnum;
    public int numsMax;
    public int currentOb;
    public int maxOb;
    /// <summary>
    /// Room password; BtnClick treats any value shorter than six characters as having no password,
    /// and the value must be non-null when a Ready room is clicked.
    /// </summary>
    public string pwd;
    public GameObject prefab;
    public UITexture texture;
    public int index;
    public string createName;
    /// <summary>
    /// Owning lobby; every branch of BtnClick and both reply handlers read it, so it must be
    /// assigned before the prefab is clickable.
    /// </summary>
    public StateMatchLobby ml;
    public UILabel labelroomname;
    public UITexture textureroom;
    public UILabel labelrenshu;
    public UILabel labelguanzhan;
    public GameObject state0;
    public GameObject state1;
    public GameObject state2;

    public GameObject splight;
    public UISprite mima;
    /// <summary>
    /// Checked first in BtnClick; when false, no other rule is applied and only the invite-only tip
    /// is shown.
    /// </summary>
    public bool blnCanWatch;
    /// <summary>
    /// Caches child widgets by name from the given prefab and registers BtnClick with click sound,
    /// so call it once per prefab before the entry is shown.
    /// </summary>
    public void SetPrefab(GameObject p)
    {
        prefab = p;
        GenericHelper.NGUIOnClickSound(prefab, BtnClick);
        labelroomname = GenericHelper.FindChildWidgetByName<UILabel>(prefab, "roomname");
        textureroom = GenericHelper.FindChildWidgetByName<UITexture>(prefab, "roomtexture");

        labelrenshu = GenericHelper.FindChildWidgetByName<UILabel>(prefab, "labelrenshu");

        labelguanzhan = GenericHelper.FindChildWidgetByName<UILabel>(prefab, "labelgz");

        state0 = GenericHelper.FindChildByName(prefab, "labelstate0");
        state1 = GenericHelper.FindChildByName(prefab, "labelstate1");
        state2 = GenericHelper.FindChildByName(prefab, "labelstate2");

        mima = GenericHelper.FindChildWidgetByName<UISprite>(prefab, "spmima");

        splight = GenericHelper.FindChildByName(prefab, "splight", true);
    }
    void BtnClick(GameObject o)
    {
        if(!blnCanWatch)
        {
            TipsBox.Create("该房间必须被邀请才可进入");
            return;
        }
        // GM and Referee accounts are stopped here, after the invite gate and before any lobby
        // state is changed.
        if(BattleStatus.mSelfCharacterBaseInfo.m_type == CharacterBaseInfoType.GM || BattleStatus.mSelfCharacterBaseInfo.m_type == CharacterBaseInfoType.Referee)
        {
            TipsBox.Create("裁判不能进入其他裁判开的房间！");
            return;
        }
        // The highlight is cleared and the selection recorded before the state check, so the lobby
        // points at this room in every branch, including Over.
        ml.ClearSearchLight();
        ml._selectedroom = this;
        if (this.state == MatchRoomState.Playing)
        {
            // Selection details are copied to the lobby before the spectate request; the creator
            // name is not copied on this path.
            ml._selectedRoomid = this.id;
            ml._selectedRoomname = this.name;
            ml._selectedRoomPlayerNumMax = this.numsMax;
            ml._selectedRoompwd = this.pwd;
            StateMatch.Instance._currentEnterRoomType = StateMatch.EnterRoomType.WJFROMLOBBY;
            this.EnterLookTheMatch();
        }
        else if(this.state == MatchRoomState.Ready)
        {
            // Example: a pwd of "" or "12345" enters at once, while "123456" opens the password
            // panel instead.
            if(this.pwd.Length < 6)
            {
                ml._selectedRoomid = this.id;
                ml._selectedRoomname = this.name;
                ml._selectedRoomPlayerNumMax = this.numsMax;
                ml._selectedRoompwd = this.pwd;
                ml._selectedRoomCreateName = this.createName;
                ml.ClosePWD(null);
                StateMatch.Instance._currentEnterRoomType = StateMatch.EnterRoomType.WJFROMLOBBY;
                StateMainCity.share.ToMatchRoom();
            }
            else
            {
                ml.OpenPWD();
            }
            
        }
        else if (this.state == MatchRoomState.Over)
        {
            // Finished rooms show their ranking instead of being entered.
            GetRoomRank(this.id);
        }
    }
    /// <summary>
    /// 获取比赛房间排名
    /// </summary>
    void GetRoomRank(int roomid)
    {
        Debug.Log("[http]获取房间排名，房间id" + roomid);
        // A request is sent only when a session exists; otherwise only a warning is logged.
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("Cookie", GameEntry.m_sSession);
            // Post-increment: a counter of 7 sends seq 7 and leaves 8 for the next request.
            header.Add("seq", GameEntry.NetSeqID++ + "");
            string datastring = "roomid=" + roomid.ToString();
            byte[] datasLeft = System.Text.Encoding.UTF8.GetBytes(datastring);
            string URL = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + ml.strwwwGetRoomRank;

            // ReceiveGetRoomRank() only builds the iterator here; its body runs once Send
            // enumerates it.
            HttpHandler.instance.Send(ml.wwwGetRoomRank, URL, datasLeft, header, ReceiveGetRoomRank());
        }
        else
            Debug.LogWarning("StateMatchRoom no session!");
    }
    IEnumerator ReceiveGetRoomRank()
    {
        // Takes the request object from HttpHandler.instance.currentWWW, stores it in the lobby
        // field, and then waits for it to finish.
        ml.wwwGetRoomRank = HttpHandler.instance.currentWWW;
        yield return ml.wwwGetRoomRank;
        if (ml.wwwGetRoomRank.error != null)
        {
            Debug.LogWarning("fail to request: " + ml.wwwGetRoomRank.error);
        }
        else
        {
            // A null or empty body is ignored without any message.
            if (ml.wwwGetRoomRank.text != null && ml.wwwGetRoomRank.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(ml.wwwGetRoomRank.text);
                // Stops when the reply signals a login elsewhere, leaving that case to
                // CheckLoginAnotherPlace.
                if (GameEntry.CheckLoginAnotherPlace(jd))
                    yield break;
                int nResult = (int)jd["rt"];
                if (nResult == (int)e_RST.RST_SUCCEED)//成功
                {
                    ml._root_paihan.SetActive(true);
                    ml._labelpaihangroomname.text = name;
                    // Old rows are cleared before new ones are added, so repeated clicks do not
                    // stack rankings.
                    ml.clearGridObjs(ml._paihangUIGrid);
                    JsonData jBaseInfo = (JsonData)jd["RankList"];
                    int count = jBaseInfo.Count;

                    for (int i = 0; i < count; i++)
                    {
                        GameObject o = NGUITools.AddChild(ml._paihangUIGrid, ml._paihangObj);
                        o.SetActive(true);
                        // Each row is named by player ID; the displayed rank is the list position
                        // plus one, so the first entry shows 1.
                        o.name = ((int)jBaseInfo[i]["ID"]).ToString();
                        UILabel tname = GenericHelper.FindChildWidgetByName<UILabel>(o, "wanjianame");
                        UILabel trank = GenericHelper.FindChildWidgetByName<UILabel>(o, "Rank");
                        tname.text = (string)jBaseInfo[i]["Name"];
                        trank.text = (i + 1).ToString();
                        UISprite thead = GenericHelper.FindChildWidgetByName<UISprite>(o, "HeadIcon");
                        thead.spriteName = StateRoleInfo.ConfigInfo.GetHeadIconName((int)jBaseInfo[i]["Icon"]);
                      
                    }
                    // The grid is repositioned once, after all rows exist.
                    ml._paihangUIGrid.GetComponent<UIGrid>().repositionNow = true;
                }
                else if(nResult == (int)e_RST.RST_END)
                {
                    // The server reports the match as already ended; no ranking is shown.
                    TipsBox.Create("该房间比赛已结束");
                }
                else         //失败
                {
                    TipsBox.Create("[http]进入观战错误" + nResult);
                }
            }
        }
    }

    /// <summary>
    /// 进入观战
    /// </summary>
    void EnterLookTheMatch()
    {
        Debug.Log("[http]进入观战");
        // Built the same way as GetRoomRank, but aimed at the lobby's spectate URL suffix and
        // handled by ReceiveLookTheMatch.
        if (GameEntry.m_sSession != string.Empty)
        {
            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("Cookie", GameEntry.m_sSession);
            header.Add("seq", GameEntry.NetSeqID++ + "");
            string datastring = "roomid=" + this.id.ToString();
            byte[] datasLeft = System.Text.Encoding.UTF8.GetBytes(datastring);
            string URL = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort + ml.strwwwEnterWatchMatchRoom;

            HttpHandler.instance.Send(ml.wwwEnterWatchMatchRoom, URL, datasLeft, header, ReceiveLookTheMatch());
        }
        else
            Debug.LogWarning("StateMatchRoom no session!");
    }
    IEnumerator ReceiveLookTheMatch()
    {
        // Same hand-off as the ranking reply: the current request is stored in the lobby's
        // spectate field before waiting.
        ml.wwwEnterWatchMatchRoom = HttpHandler.instance.currentWWW;
        yield return ml.wwwEnterWatchMatchRoom;
        if (ml.wwwEnterWatchMatchRoom.error != null)
        {
            Debug.LogWarning("fail to request: " + ml.wwwEnterWatchMatchRoom.error);
        }
        else
        {
            if (ml.wwwEnterWatchMatchRoom.text != null && ml.wwwEnterWatchMatchRoom.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(ml.wwwEnterWatchMatchRoom.text);
                if (GameEntry.CheckLoginAnotherPlace(jd))
                    yield break;
                int nResult = (int)jd["rt"];
                if (nResult == (int)e_RST.RST_SUCCEED)//成功
                {
                    Debug.Log("[http]进入观战成功");
					// The battle URL from the reply is stored before the socket is created and the
					// view game is entered, so both run after it is set.
					GameEntry.m_sServerURL = (string)jd["BattleUrl"];
					Debug.LogWarning("m_sServerURL=" + GameEntry.m_sServerURL);
					GameEntry.mSocketIO = GameSocketIO.Create();
                    ml.ToEnterViewGame();
                }
                else if (nResult == (int)e_RST.RST_FULL)
                {
                    // The server refused because the spectator slots are full.
                    TipsBox.Create("该房间观战人数已满！");
                }
                else if(nResult == (int)e_RST.RST_NOROOM)
                {
                    // The room no longer exists on the server.
                    TipsBox.Create("该房间不存在！");
                }
                else         //失败
                {
                    TipsBox.Create("[http]进入观战错误" + nResult);
                }
            }
        }
    }


}
