/*
 * Reply type with three counts and three lists; the lists have no initializer, so each stays null
 * until assigned.
 */
using System.Collections.Generic;

namespace ProtoLib
{
    public class S2CGetFriendsRtn : HttpRtnBase
    {
        public int AttentionCount;
        public int FansCount;
        public int BansCount;
        public List<FriendBaseInfo> Attentions;
        public List<FriendBaseInfo> Fans;
        public List<BanInfo> Bans;
    }
}
