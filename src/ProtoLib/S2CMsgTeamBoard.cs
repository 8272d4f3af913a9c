/*
 * Decodes a count-prefixed list of TeamInfo entries, each made of ID, Name, Count and Score, then
 * sorts the list.
 */
using System.Collections.Generic;

namespace ProtoLib
{

    public class S2CMsgTeamBoard : ProtoBase
    {
        public List<TeamInfo> LeaderBoard = new List<TeamInfo>();
        public S2CMsgTeamBoard()
            : base((int)MessageID.S2C_TEAM_BOARD)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();

            int num = byteBuf.ReadInt();

            for (int i = 0; i < num; ++i)
            {
                TeamInfo info = new TeamInfo();
                info.ID = byteBuf.ReadInt();
                info.Name = byteBuf.ReadString();
                info.Count = byteBuf.ReadInt();
                info.Score = byteBuf.ReadInt();
                LeaderBoard.Add(info);
            }
            // List.Sort uses TeamInfo's default comparison, so the final order comes from TeamInfo
            // rather than the wire. Without an IComparable implementation on TeamInfo, this call
            // throws InvalidOperationException.
            LeaderBoard.Sort();
        }
    }
}
