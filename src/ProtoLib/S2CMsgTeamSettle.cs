/*
 * Decodes the id, then an int count of TeamSettleInfo records. Each record is ID, Name, Area, then
 * the TotalMass, TotalEat, TeamID, Head and Frame ints.
 */
using System.Collections.Generic;

namespace ProtoLib
{

    public class S2CMsgTeamSettle : ProtoBase
    {
        public List<TeamSettleInfo> settleplayer = new List<TeamSettleInfo>();
        public S2CMsgTeamSettle()
            : base((int)MessageID.S2C_TEAM_SETTLE)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);
            MsgID = byteBuf.ReadInt();
            // Each record has eight values, so a count of 5 reads 40. Nothing follows the list.
            int count = byteBuf.ReadInt();
            for (int i = 0; i < count; ++i)
            {
                TeamSettleInfo info = new TeamSettleInfo();
                info.ID = byteBuf.ReadInt();
                info.Name = byteBuf.ReadString();
                info.Area = byteBuf.ReadString();
                info.TotalMass = byteBuf.ReadInt();
                info.TotalEat = byteBuf.ReadInt();
                info.TeamID = byteBuf.ReadInt();
                info.Head = byteBuf.ReadInt();
                info.Frame = byteBuf.ReadInt();
                settleplayer.Add(info);
            }

        }
    }
}
