/*
 * Reply type holding a single FriendBaseInfo, which stays null until assigned.
 */
namespace ProtoLib
{
    public class S2CSearchFriendsRtn : HttpRtnBase
    {
        public FriendBaseInfo PlayerInfo;
    }
}
