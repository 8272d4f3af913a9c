/// <summary>
/// 界面上用到的固定文字
/// </summary>
public class StaticString
{
    #region 通用
    /// <summary>
    /// Like every entry here, this is a mutable static field rather than a const, so text assigned
    /// at runtime is what every later reader shows. GameStore passes it as the only button label of
    /// its recharge boxes. MessageBox hides a button with empty text, so blanking this would leave
    /// those boxes with no button to close them.
    /// </summary>
    public static string yes = "OK";
    /// <summary>
    /// Passing this as the second label makes MessageBox show its second button. Leaving that
    /// argument null gives a one-button box.
    /// </summary>
    public static string no = "Cancel";
    public static string yes1 = "Yes";
    public static string no1 = "No";
    public static string accept = "Accept";
    public static string unaccept = "Decline";
    public static string buy = "Buy";
    public static string getmoney = "Top up";
    public static string nofunction = "Coming soon.";
    public static string nofind = "Player not found.";
    public static string networkerror = "No network connection. Please check your network and try again.";
    /// <summary>
    /// The trailing colon and space let an error text be appended directly, as in "Server error:
    /// 500".
    /// </summary>
    public static string Servererror = "Server error: ";
    /// <summary>
    /// The time units carry their own trailing space, so joining 1, day, 5, hour, 30 and min gives
    /// "1d 5h 30min " with no extra separators.
    /// </summary>
    public static string year = "y ";
    public static string month = "mo ";
    public static string day = "d ";
    public static string hour = "h ";
    public static string min = "min ";
    /// <summary>
    /// Seconds have no trailing space, so a duration that ends in seconds, such as "2min 5s", has
    /// no blank at the end.
    /// </summary>
    public static string sec = "s";
    #endregion

    #region 登录
    public static string loginfail = "Login failed.";
    public static string logining = "Logging in...";
    public static string logininanotherplace = "Your account has logged in somewhere else.";
    public static string hadloginsdk = "Already signing in, please wait.";
    public static string havenewversion = "A new version is available. Please update the game.";
    public static string registerfail = "Registration failed. The account name may already be taken.";
    public static string createcharfaile = "Failed to create the character.";
    #endregion

    #region 商店
    /// <summary>
    /// GameStore shows this after the server confirms a diamond top-up.
    /// </summary>
    public static string buyok = "Purchase successful!";
    public static string buyfail_nogold = "Not enough gold.";
    public static string buyfail_nomoney = "Not enough diamonds.";
    public static string buyfail_noitem = "This item is no longer on sale.";
    /// <summary>
    /// {0} is a string.Format slot: formatting with 60 gives "Buy this item for 60 diamonds?".
    /// </summary>
    public static string querybuyitem = "Buy this item for {0} diamonds?";
    public static string querybuyitemusegold = "Buy this item for {0} gold?";
    public static string click2equip = "Tap to equip";
    public static string useok = "Equipped.";
    public static string usefail_overdate = "This item has expired.";
    /// <summary>
    /// GameStore shows this for every recharge failure it handles: an unknown product, a missing
    /// payment callback, a request error and an rt other than 1.
    /// </summary>
    public static string buyappleproductfail = "Purchase failed.";
    /// <summary>
    /// The diamond count goes in first and the gold second: formatting with 10 and 1000 gives
    /// "Spend 10 diamonds to buy 1000 gold?".
    /// </summary>
    public static string buycoinusediamond = "Spend {0} diamonds to buy {1} gold?";
    public static string buycoinnotenoughdiamond = "Not enough diamonds. Top up now?";
    /// <summary>
    /// Formatting with 20 gives "+20% extra".
    /// </summary>
    public static string saleProductName = "+{0}% extra";
    public static string PurchaseGetCoin = "Gold bought with diamonds";
    public static string PurchaseUseDiamond = "Buy gold";
    #endregion

    #region 召唤兽和皮肤
    public static string alreadyGet = "Owned";
    public static string notGet = "Not owned";
    public static string usingNow = "In use";
    public static string alreadyHasAllPet = "You already own all of these pets.";
    public static string buyPetSkinNoEnoughMoney = "Not enough gold to buy this skin.";
    public static string buyPetSkinNoPet = "This pet does not exist.";
    public static string buyPetSkinNoSkin = "This skin does not exist.";
    public static string buyPetSkinNotGetPet = "You need to own the pet before buying its skin.";
    public static string buyPetSkinSuccess = "Skin bought!";
    public static string confirmBuyPetSkin = "Buy this skin?";
    public static string changeskinSuccess = "Skin changed.";
    public static string HasMaskingWord = "The name contains words that are not allowed.";
    #endregion

    #region 好友和聊天
    public static string addattention = "Follow";
    public static string attentioned = "Following";
    public static string attentionSuccess = "Followed.";
    public static string attentionFailure = "Failed to follow.";
    public static string attentionEachOther = "You can only chat privately when you follow each other.";
    /// <summary>
    /// There are two slots, following first and fans second, separated by a double space: 3 and 12
    /// give "Following 3  Fans 12".
    /// </summary>
    public static string attsFans = "Following {0}  Fans {1}";
    public static string add2black = "Block";
    public static string delfromblack = "Unblock";
    public static string blacked = "Blocked";
    public static string alreadyblack = "Cannot follow a blocked player.";
    public static string addblackok = "Player blocked.";
    public static string delblackok = "Player unblocked.";
    public static string confireBlack = "Block this player? You will no longer receive their messages.";
    public static string online = "Online";
    public static string offline = "Offline";
    public static string fighting = "In battle";
    public static string gaming = "In game";
    public static string playeroffline = "The player is offline.";
    public static string sortbystate = "Sort by status";
    public static string sortbystar = "Sort by stars";
    public static string sortbylove = "Sort by following";
    public static string sortbyfans = "Sort by fans";
    /// <summary>
    /// {0} is the elapsed time in hours and {1} is the rank; the next entry is the same message
    /// counted in days.
    /// </summary>
    public static string zuijindongtai = "Last battle {0} h ago, rank {1}";
    public static string zuijindongtai1 = "Last battle {0} days ago, rank {1}";
    public static string noBattleTeam = "No team";
    public static string noSelfDescription = "This player has not written anything yet.";
    public static string hasNoChatTarget = "You have no one to chat with yet.";
    public static string chatTargetBlack = "The other player has blocked you.";
    public static string chatTargetdel = "The other player has removed you.";
    public static string deleteChatRecord = "Delete the chat history?";
    public static string deleteAndQuit = "Delete the chat history and leave?";
    public static string inviteFailForOffline = "The player is offline and cannot be invited.";
    public static string inviteFailForInGame = "The player is in a battle and cannot be invited.";
    #endregion

    #region 团战
    /// <summary>
    /// The 2000 is fixed text, not a slot, so it has to be edited here if the requirement changes.
    /// </summary>
    public static string unarrivedlevel = "You need 2000 stars to join team battles.";
    /// <summary>
    /// Formatting with a name puts it first, as in "Ann invites you to a team battle.".
    /// </summary>
    public static string beinvitedtips = "{0} invites you to a team battle.";
    public static string captainleaveroom = "The captain has left the team.";
    public static string kickedByCaptain = "You have been removed from the team by the captain.";
    public static string getoutplayertips = "Remove this player from the team?";
    public static string dontstartbattle = "Only the captain can start the battle.";
    public static string gotofailinTeamBt = "You cannot chat while in a team.";
    public static string followedplayer = "You cannot follow players while in a team.";
    public static string sendinviteSuccess = "Invitation sent.";
    public static string sendinviteFail = "Choose at least one friend to invite.";
    public static string jointeambattlefail = "Could not join the team.";
    public static string jointeambattlefail1 = "Could not join: the team is full.";
    public static string jointeambattlefail2 = "Could not join: the team is already in a battle.";
    #endregion

    #region 战斗
    /// <summary>
    /// It ends in "Error " so that an error code can be appended directly.
    /// </summary>
    public static string gamesocketdisconnect = "Lost connection to the battle server. Error ";
    public static string finalRank = "Final rank: {0}";
    public static string gzeaterdesc = "{0} has been eaten";
    public static string ban = "Mute";
    public static string undo = "Unmute";
    public static string Fight1GetCoin = "Battle gold";
    public static string Fight2GetCoin = "Team battle gold";
    #endregion

    #region 道具战
    public static string noItemBattle = "No items are available for the item battle.";
    public static string isStartItem = "This item is already in a starting slot.";
    public static string notEnoughColumn = "No free item slot. Unlock more slots first.";
    public static string hasFullColumn = "All item slots are full.";
    /// <summary>
    /// There are two slots: the diamond count first, then the item name.
    /// </summary>
    public static string confirmBuyProp = "Spend {0} diamonds on {1}?";
    public static string confirmBuyColumn = "Unlock this item slot?";
    public static string unlockFormerColumn = "Unlock the previous slot first.";
    public static string unlockColumnFail = "Failed to unlock the slot.";
    public static string buyItemBattleFail = "Failed to buy the item.";
    /// <summary>
    /// The 50 is fixed text, like the star count in the team battle entry.
    /// </summary>
    public static string PropConditon = "Item battles open at 50 stars.";
    #endregion

    #region 签到
    public static string today = "Today";
    /// <summary>
    /// A lone {0} passes its argument through unchanged: formatting with "Mon" gives "Mon".
    /// </summary>
    public static string dayOfWeek = "{0}";
    public static string SigninStatus1 = "Sign in";
    public static string reSigninStatus = "Missed";
    public static string reSigninStatus1 = "Re-sign";
    public static string reSignin = "Re-signing costs {0} diamonds";
    public static string reSigninFail = "Re-sign failed.";
    public static string SigninFail = "Sign-in failed.";
    public static string getSigninListFail = "Could not load the sign-in calendar.";
    public static string fundDayAmount = "Signed in: {0} days";
    public static string missDayAmount = "Missed: {0} days";
    /// <summary>
    /// The month goes first and the day count second: 3 and 28 give "Month 3: 28 days".
    /// </summary>
    public static string totalFundDays = "Month {0}: {1} days";
    public static string drawn = "Claimed";
    public static string drawReward = "Claim";
    public static string notDraw = "Locked";
    public static string SignGetCoin = "Sign-in gold";
    public static string SignGetDiamond = "Sign-in diamonds";
    #endregion

    #region 任务和活动
    public static string QuestGetCoin = "Quest gold";
    public static string QuestGetDiamond = "Quest diamonds";
    public static string s7daycompleted = "Completed";
    public static string s7dayget = "Claim";
    public static string s7daygeted = "Claimed";
    public static string s7daynocomplete = "Finish the task first.";
    public static string s7daytimeless = "This day has not come yet.";
    public static string firstChargeDrawn = "First top-up reward already claimed.";
    public static string sActivityNotStart = "Not started";
    public static string sActivityOver = "Ended";
    public static string sActivityNotInRightTime = "The event is not running now.";
    public static string sActivityUnCompleted = "Event goal not reached yet.";
    public static string sActivityGetCompleted = "Reward already claimed.";
    public static string sActivityGetSuccess = "Reward claimed!";
    public static string sActivityGetFailed = "Failed to claim the reward.";
    public static string sActivityNoPet = "All prize pets have been given out.";
    public static string sActivityNotRightTel = "Please enter a valid 11-digit phone number.";
    /// <summary>
    /// {0} is the phone number that the player entered.
    /// </summary>
    public static string sActivityTelConfirm = "Send the prize to phone number {0}?";
    #endregion

    #region 礼包和兑换
    /// <summary>
    /// The 50 is fixed text, not a slot.
    /// </summary>
    public static string superGiftConditon = "The gift temple opens at 50 stars.";
    public static string noSuperGiftData = "No gift is available right now.";
    public static string getRewardFail = "Failed to claim the reward.";
    public static string exchangegifterror1 = "Exchange failed.";
    public static string exchangegifterror2 = "This gift code has already been used.";
    public static string exchangegifterror3 = "Invalid gift code.";
    public static string ExchangeGetCoin = "Gift code gold";
    public static string ExchangeDiamond = "Gift code diamonds";
    public static string getgiftrewardsuccess = "Gift claimed!";
    public static string getgiftrewarderror1 = "Failed to claim the gift.";
    public static string getgiftrewarderror2 = "You have already claimed this gift.";
    public static string getgiftrewarderror3 = "The gift event has ended.";
    public static string buickuser1 = "Silver VIP";
    public static string buickuser2 = "Gold VIP";
    public static string buickuser3 = "Diamond VIP";
    public static string buickusersp = "{0} privileges";
    /// <summary>
    /// Formatting with buickuser2 gives "Only Gold VIP members can claim this reward.".
    /// </summary>
    public static string buickrewarddesc = "Only {0} members can claim this reward.";
    public static string buickrewarddesc1 = "Claim the {0} reward first.";
    public static string buickrewardget = "Claim";
    public static string buickrewardgeted = "Claimed";
    #endregion

    #region 排行和竞技场
    public static string getRankFail = "Could not load the ranking.";
    public static string noRank = "No ranking yet.";
    /// <summary>
    /// The leading space lets this be appended straight after a name.
    /// </summary>
    public static string jingjichang = " Arena";
    /// <summary>
    /// There are three slots: the number of wins needed, then progress over the total. Formatting
    /// with 5, 3 and 5 gives "Win 5 battles to open the chest (3/5)".
    /// </summary>
    public static string schestbattles = "Win {0} battles to open the chest ({1}/{2})";
    public static string BaoxiangLowTips = "Win more battles to open this chest.";
    public static string baoxianggeterror = "Failed to open the chest.";
    public static string PVEGetCoin = "Arena gold";
    public static string PVEGetDiamond = "Arena diamonds";
    public static string smatchnullresearchroom = "No room matches your search.";
    #endregion
}
