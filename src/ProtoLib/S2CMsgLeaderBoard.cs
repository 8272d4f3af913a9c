/*
 * Decodes a count-prefixed list of LeaderInfo entries, each made of an ID, a Name string and a
 * TotalMass int. Entries are appended in wire order with no sorting.
 */
using System.Collections.Generic;

namespace ProtoLib
{

    public class S2CMsgLeaderBoard : ProtoBase
    {
        public List<LeaderInfo> LeaderBoard = new List<LeaderInfo>();
        public S2CMsgLeaderBoard()
            : base((int)MessageID.S2C_LEADER_BOARD)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();

            // A count of zero leaves LeaderBoard empty.
            int num = byteBuf.ReadInt();

            for (int i = 0; i < num; ++i)
            {
                LeaderInfo info = new LeaderInfo();
                info.ID = byteBuf.ReadInt();
                info.Name = byteBuf.ReadString();
                info.TotalMass = byteBuf.ReadInt();
                LeaderBoard.Add(info);
            }

        }
    }
}
