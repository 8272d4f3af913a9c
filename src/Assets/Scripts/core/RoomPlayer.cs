/*
 * Represents one seat in a match room's player list. SetPrefab must run first: it finds the seat's
 * NGUI widgets under the prefab and wires every click handler, which DisChoose, ready and unready
 * rely on later. Clicking an occupied seat makes it mr's selected player and opens a pop-up menu
 * chosen by the viewer's role. The look buttons pass this seat's identity to the role info screen
 * through StateRoleInfo's static fields. The kick button posts the id to the town server and reads
 * the reply through the request handle kept on mr.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Collections;

public class RoomPlayer
{
    public enum RoomPlayerState
    {
        unReady,
        Ready
    };

    //数据###########
    public bool isEmpty;
    /// <summary>
    /// Sent as the kick request body and handed to the role info screen as the friend id.
    /// </summary>
    public int id;
    public string name;
    public RoomPlayerState state;
    public int headid;
    public int borderid;
    public UISprite sphead;//主UI上头像状态。

    public GameObject prefab;
    public UITexture texture;
    public int index;//当前偷房间的顺序

    /// <summary>
    /// Owning room state; it supplies the viewer's role, the selected-seat slot, the kick path, the
    /// shared kick request handle and the role-info flags.
    /// </summary>
    public StateMatchRoom mr;

    //游戏对象####################
    //主UI界面#######
    /// <summary>
    /// 被选中时亮起来。
    /// </summary>
    public GameObject spchoose;
    /// <summary>
    /// 玩家昵称时间。
    /// </summary>
    public UILabel labelname;
    /// <summary>
    /// 表示准备好了的。
    /// </summary>
    public GameObject spready;

    ////昵称按钮点击按钮弹出菜单################
    /// <summary>
    /// 裁判点击菜单。
    /// </summary>
    public GameObject _objcaipan_clickMenu;  
    private GameObject _btncaipan_clickMenu_look; // 裁判点击 查看.
    private GameObject _btncaipan_clickMenu_kick;  //裁判点击 踢人.

    /// <summary>
    /// 玩家点击菜单
    /// </summary>
    public GameObject _objwanjia_clickMenu;
    private GameObject _btnwanjia_clickMenu_look;// 玩家点击 查看


    /// <summary>
    /// 设置预设
    /// </summary>
    public void SetPrefab(GameObject p)
    {
        prefab = p;

        // The whole seat is clickable and routes to BtnClick.
        GenericHelper.NGUIOnClickSound(prefab, BtnClick, "sound_001");

        labelname = GenericHelper.FindChildWidgetByName<UILabel>(prefab, "rolename");
        spready = GenericHelper.FindChildByName(prefab, "spready");
        spchoose = GenericHelper.FindChildByName(prefab, "ChooseSprite", true);

        sphead = GenericHelper.FindChildWidgetByName<UISprite>(prefab, "HeadSprite");

        _objwanjia_clickMenu = GenericHelper.FindChildByName(prefab, "sptanchu1", true);
        _btnwanjia_clickMenu_look = GenericHelper.FindChildByName(prefab, "spchakan1", true);
        GenericHelper.NGUIOnClickSound(_btnwanjia_clickMenu_look, BtnWanjiaLook, "sound_001");


        _objcaipan_clickMenu = GenericHelper.FindChildByName(prefab, "sptanchu", true);
        _btncaipan_clickMenu_look = GenericHelper.FindChildByName(prefab, "spchakan", true);
        GenericHelper.NGUIOnClickSound(_btncaipan_clickMenu_look, BtnCaipanLook, "sound_001");

        _btncaipan_clickMenu_kick = GenericHelper.FindChildByName(prefab, "sptichu", true);
        GenericHelper.NGUIOnClickSound(_btncaipan_clickMenu_kick, BtnCaipanKick, "sound_001");

        // Both menus start hidden; BtnClick opens at most one of them.
        _objcaipan_clickMenu.SetActive(false);
        _objwanjia_clickMenu.SetActive(false);
    }

    /// <summary>
    /// 玩家点击查看。
    /// </summary>
    private void BtnWanjiaLook(GameObject o)
    {
        Debug.Log("玩家点击查看");
        this._objwanjia_clickMenu.SetActive(false);
        // The role info screen reads these static fields; the shown state is always set to online
        // here, whatever the player's real status.
        StateRoleInfo.ToShowFriendId = this.id;

        StateRoleInfo.ToShowFriendName = this.name;
        StateRoleInfo.ToShowFriendIcon = this.headid;
        StateRoleInfo.ToShowFriendFrame = this.borderid;
        StateRoleInfo.ToShowFriendState = (int)CharacterInfoState.State_OnLine;

        // Marks the room as leaving for role info; the referee path in BtnCaipanLook also sets
        // isCPToRoleInfo.
        this.mr.isToRoleInfo = true;
        StateRoleInfo.isFromMatch = true;
        StateMainCity.share.ToRoleInfo();
    }

    private void BtnCaipanKick(GameObject o)
    {
        this._objcaipan_clickMenu.SetActive(false);
        // The request is only sent with a non-empty session cookie; otherwise only a warning is
        // logged.
        if (GameEntry.m_sSession != string.Empty)
        {
            Debug.Log("[http]请求踢掉玩家");

            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("Cookie", GameEntry.m_sSession);
            // Post-increment, so if NetSeqID is 5 the header carries "5" and the counter moves on
            // to 6.
            header.Add("seq", (GameEntry.NetSeqID++).ToString());

            // For id 42 the UTF-8 body is "id=42".
            string strParam = "id=" + id;
            byte[] post_data = System.Text.Encoding.UTF8.GetBytes(strParam);

            string url = "http://" + GameEntry.m_sTownServerIp + ":" + GameEntry.m_nTownServerPort.ToString() + mr.strwwwRoomKick;

            HttpHandler.instance.Send(mr.wwwRoomKick, url, post_data, header, ReceiveCaiPanKick());
        }
        else
        {
            Debug.LogWarning("StateMatchRoom no session!");
        }

    }
    private IEnumerator ReceiveCaiPanKick()
    {
        //等待锁定。
        mr.wwwRoomKick = HttpHandler.instance.currentWWW;
        yield return mr.wwwRoomKick;
        if (mr.wwwRoomKick.error != null)
        {
            Debug.LogWarning("fail to request: " + mr.wwwRoomKick.error);
        }
        else if (mr.wwwRoomKick.text != null && mr.wwwRoomKick.text != string.Empty)
        {
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(mr.wwwRoomKick.text);
            // When this check returns true, the coroutine ends without reading "rt".
            if (GameEntry.CheckLoginAnotherPlace(jd))
            {
                yield break;
            }
            // RT_SUCCESS only logs; RT_FAILD shows the match-already-started tip; any other code
            // shows an error tip that includes the code.
            int nResult = (int)jd["rt"];
            if (nResult == (int)ServerReturnValue.RT_SUCCESS)
            {
               Debug.Log("[http]踢掉玩家");
            }
            else if (nResult == (int)ServerReturnValue.RT_FAILD)
            {
               TipsBox.Create("比赛已开始，不能踢人" + nResult, 2);
            }
            else
            {
                TipsBox.Create("[http]踢掉玩家错误" + nResult, 2);
            }

        }
    }

    /// <summary>
    /// 裁判点击查看。
    /// </summary>
    private void BtnCaipanLook(GameObject o)
    {
        Debug.Log("裁判点击查看");
        this._objcaipan_clickMenu.SetActive(false);
        
        StateRoleInfo.ToShowFriendId = this.id;

        StateRoleInfo.ToShowFriendName = this.name;
        StateRoleInfo.ToShowFriendIcon = this.headid;
        StateRoleInfo.ToShowFriendFrame = this.borderid;
        StateRoleInfo.ToShowFriendState = (int)CharacterInfoState.State_OnLine;

        this.mr.isCPToRoleInfo = true;
        this.mr.isToRoleInfo = true;
        StateRoleInfo.isFromMatch = true;
        StateMainCity.share.ToRoleInfo();
    }

    private void BtnClick(GameObject o)
    {
        if(!isEmpty)
        {
            // ClearAllChoose runs before this seat's spchoose is turned on, so this seat's mark is
            // switched on after the clear.
            mr._currentSelectedPlayer = this;

            mr.ClearAllChoose();
            spchoose.SetActive(true);

            // Player1 and Player2 get the look-only menu, Referee and GM get look plus kick, and
            // any other type gets no menu.
            switch (mr._playerType)
            {
                case CharacterBaseInfoType.Player1:
                case CharacterBaseInfoType.Player2:
                    this._objwanjia_clickMenu.SetActive(true);
                    break;
                case CharacterBaseInfoType.Referee:
                case CharacterBaseInfoType.GM:
                    this._objcaipan_clickMenu.SetActive(true);
                    break;
            }


            // The panel is only switched on when it exists and is currently hidden.
            if (mr._panelChakandi != null)
            {
                if (mr._panelChakandi.activeSelf == false)
                {
                    mr._panelChakandi.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// 隐藏选中和菜单。
    /// </summary>
    public void DisChoose()
    {
        spchoose.SetActive(false);
        _objcaipan_clickMenu.SetActive(false);
        _objwanjia_clickMenu.SetActive(false);
    }

    /// <summary>
    /// ready and unready only toggle the ready mark; they do not change state.
    /// </summary>
    public void ready()
    {
        spready.SetActive(true);
    }
    public void unready()
    {
        spready.SetActive(false);
    }
}
