/*
 * Static process-wide state shared across screens, with nothing reset automatically. It holds
 * battle flags and settlement results, the player's character info, server time, and chat,
 * sign-in, match, team and reward data. There are also helpers for colour parsing and for text
 * files saved under a path from AppInfo. InitAllStaticData restores most fields to their defaults
 * and recreates the shared Random.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using LitJson;

public static class BattleStatus
{
	public static bool IsInBattle = false;
	public static ProtoLib.S2CMsgGameSettle gamesettle = null;
	public static ProtoLib.S2CMsgTeamSettle teamsettle = null;
	public static int deathtimes = 0;
    public static string lasteatselfname = string.Empty;
    public static CharacterBaseInfo mSelfCharacterBaseInfo = new CharacterBaseInfo();

    public static System.Random rand = new System.Random();

    public static bool isPlayCameraAnim = false;

    public static readonly DeltaTimer current_time_colling_delta_timer = new DeltaTimer();
    /// <summary>
    /// Reads and writes go through the shared DeltaTimer's seconds, so the value is whatever that
    /// timer reports at read time.
    /// </summary>
    public static int now_server_time { get { return current_time_colling_delta_timer.seconds; } set { current_time_colling_delta_timer.seconds = value; } }
	public static bool SkipTouchInMainCity = false;
	public static bool SDKSkipTouchInMainCity = false;
    public static bool SkipEffectInMainCity = false;

    public static TDGAAccount m_account = null;

    /// <summary>
    /// Expects at least six hex digits in RRGGBB order; each pair is divided by 255 and alpha is
    /// fixed at 1. E.g. "FF8000" gives r 1, g about 0.502, b 0. Shorter strings make Substring
    /// throw, and non-hex pairs make Convert throw.
    /// </summary>
    public static Color ColorStr2Color(string colorStr)
    {
        Color _color = new Color();
        _color.r = (float)(Convert.ToInt32(colorStr.Substring(0, 2), 16)) / 255.0f;
        _color.g = (float)(Convert.ToInt32(colorStr.Substring(2, 2), 16)) / 255.0f;
        _color.b = (float)(Convert.ToInt32(colorStr.Substring(4, 2), 16)) / 255.0f;
        _color.a = 1.0f;

        return _color;
    }

    /// <summary>
    /// Prefixes fileName with the "s/" folder and lets AppInfo turn it into a full path; both file
    /// helpers below go through it.
    /// </summary>
    public static string getSavePath(string fileName)
    {
        string path = null;
        path = AppInfo.Get().GetPath("s/" + fileName);
        return path;
    }

    /// <summary>
    /// Creates the folder first so WriteAllText does not fail when it does not exist yet; an
    /// existing file is overwritten.
    /// </summary>
    public static void saveStringToFile(string text, string fileName)
    {
        fileName = getSavePath(fileName);

        string dirs = System.IO.Path.GetDirectoryName(fileName);
        System.IO.Directory.CreateDirectory(dirs);

        System.IO.File.WriteAllText(fileName, text);
    }

    /// <summary>
    /// Returns null, not an empty string, when the file does not exist.
    /// </summary>
    public static string loadStringFromFile(string fileName)
    {
        fileName = getSavePath(fileName);
        if (System.IO.File.Exists(fileName))
        {
            return System.IO.File.ReadAllText(fileName);
        }
        return null;
    }

    public static System.Collections.Generic.List<int> chatFlags = new System.Collections.Generic.List<int>();
    public static System.Collections.Generic.List<int> chatTop = new System.Collections.Generic.List<int>();
    public static System.Collections.Generic.List<int> chatIgnore = new System.Collections.Generic.List<int>();

    public static JsonData baoxiangJdInPve = null;

    public static bool haveNewFansInFriend = false;

    public static int StartOptionInFriend = 1;

    /// <summary>
    /// Handles a red-dot push from the server. Type 0 turns the friend red dot on or off by whether
    /// beAttentionNum is above zero and mirrors that in haveNewFansInFriend. Type 1 stores 1 under
    /// a key built from the character ID plus "GiftID". Other types are ignored. The StateCommon
    /// null checks let the flag still update when that screen is absent.
    /// </summary>
    public static void OnS2cRedPointNotiy(byte[] bytes)
    {
        ProtoLib.S2CMsgRedPointNotiy msg = new ProtoLib.S2CMsgRedPointNotiy();
        msg.Deserialize(bytes);

        if (msg.Type == 0)
        {//好友

            if (msg.beAttentionNum > 0)
            {
                if (StateCommon.share != null)
                {
                    StateCommon.share.SetFriendRedpot(true);
                }

                haveNewFansInFriend = true;
            }
            else
            {
                if (StateCommon.share != null)
                {
                    StateCommon.share.SetFriendRedpot(false);
                }
                haveNewFansInFriend = false;
            }
        }else if(msg.Type == 1){
            string giftFlag = string.Format("{0}GiftID", mSelfCharacterBaseInfo.m_nCharacterID);
            PlayerPrefs.SetInt(giftFlag, 1);
            int giftID = PlayerPrefs.GetInt(giftFlag);
        }
    }

    public static int settingsFlag = 0;

    //每日签到相关
    public static System.Collections.Generic.List<int> signDays = new System.Collections.Generic.List<int>();
    public static System.Collections.Generic.List<int> signBox = new System.Collections.Generic.List<int>();
    public static System.Collections.Generic.List<int> allItemRewardID = new System.Collections.Generic.List<int>();
    //精灵系
    public static System.Collections.Generic.List<int> GradeRewardID = new System.Collections.Generic.List<int>();
    public static string m_sConfigPath = string.Empty;

    public static bool isMatchReward1 = false;//是否领取了活动奖励
    public static bool isMatchReward2 = false;//是否领取了活动奖励

    public static bool IsMatch = false;//是否为比赛模式
    public static bool IsShowTimer = false;//比赛模式是否在倒计时，是否需要弹窗
    public static bool IsMatchTime = false;//时间范围内 决定是否播放比赛模式背景音乐
    public static bool IsMatchTimeEnd = false;

    public static long enrollbegin = 0;//报名时间戳
    public static long enrollend = 0;
    public static long matchbegin = 0;//比赛时间戳
    public static long matchend = 0;
    public static long finalmatchbegin = 0;//决赛时间戳
    public static long finalmatchend = 0;
    public static long totalmatchbegin = 0;//比赛总时间
    public static long totalmatchend = 0;

    public static long ServerTime = 0;
    public static string MatchTimeRange;//比赛倒计时时间格式

    //组队模式
    public static Dictionary<int, TeamBattlePlayerInfo> m_TeamPlayerList = new Dictionary<int, TeamBattlePlayerInfo>();
    public static int m_nCaptainID = 0;
    //是否走马灯广播开启中，避免多次开启
    public static bool canPlayHorseLamp = false;
    //通天塔通关之后广播
    public static System.Collections.Generic.List<int> IDsToPetRward = new System.Collections.Generic.List<int>();

    public static bool ToQuitGame = false;
    public static bool ToRankFromProp = false;

    public static bool isObbelorUser = false;
    /// <summary>
    /// Three slots; InitAllStaticData replaces it with a new zeroed array of the same length.
    /// </summary>
    public static int[] ObbelorRewardget = new int[3];
    public static int ObbelorRewardCrystal = 0;//豪华用户每日赠送水晶数量
    public static int ObbelorRewardDimensity = 0;//豪华用户每日赠送次元结晶数量
    public static int ObbelorUserType = 0;


    //赠送Buff用的变量
    public static bool isFirstBuyDiamond = false;//是否弹出过首充奖励

    public static bool hasDrawnFirstBuyReward = false;//是否领取过首充奖励

    /// <summary>
    /// Resets session state to its declared defaults and makes a new Random. Not every field is
    /// touched: deathtimes, isPlayCameraAnim, now_server_time, ServerTime, GradeRewardID, the
    /// isMatchReward flags, the match flags, timestamps and MatchTimeRange keep their values.
    /// </summary>
    public static void InitAllStaticData()
    {
        IsInBattle = false;
        rand = new System.Random();
        gamesettle = null;
        teamsettle = null;
        lasteatselfname = string.Empty;
        // A new CharacterBaseInfo instead of clearing the old one, so code still holding the
        // previous reference keeps the old data.
        mSelfCharacterBaseInfo = new CharacterBaseInfo();
        SkipTouchInMainCity = false;
        SDKSkipTouchInMainCity = false;
        SkipEffectInMainCity = false;
        m_account = null;
        ToQuitGame = false;
        chatFlags.Clear();
        chatTop.Clear();
        chatIgnore.Clear();
        baoxiangJdInPve = null;
        haveNewFansInFriend = false;
        StartOptionInFriend = 1;
        settingsFlag = 0;
        signDays.Clear();
        signBox.Clear();
        allItemRewardID.Clear();
        m_TeamPlayerList.Clear();
        m_nCaptainID = 0;
        canPlayHorseLamp = false;
        m_sConfigPath = string.Empty;
        IDsToPetRward.Clear();
        ToRankFromProp = false;
        isObbelorUser = false;
        ObbelorUserType = 0;
        ObbelorRewardget = new int[3];
        ObbelorRewardCrystal = 0;
        ObbelorRewardDimensity = 0;
        isFirstBuyDiamond = false;
        hasDrawnFirstBuyReward = false;
    }
}
