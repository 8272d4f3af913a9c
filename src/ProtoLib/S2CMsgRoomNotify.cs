/*
 * Decodes the id and a Type int, then a count-prefixed list of MatchPlayer records. Each record
 * has six values: PlayerID, Name, Icon, Border, State and Pos.
 */
using System.Collections.Generic;

namespace ProtoLib
{
    public class S2CMsgRoomNotify : ProtoBase
    {
        public int Type;
        public List<MatchPlayer> Players = new List<MatchPlayer>();


        public S2CMsgRoomNotify()
            : base((int)MessageID.S2C_ROOM_NOTIFY)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            Type = byteBuf.ReadInt();

            // A count of 4 reads four records. The list is filled in wire order, and Pos is stored
            // as sent rather than used to reorder.
            int num = byteBuf.ReadInt();

            for (int i = 0; i < num; ++i)
            {
                MatchPlayer info = new MatchPlayer();
                info.PlayerID = byteBuf.ReadInt();
                info.Name = byteBuf.ReadString();
                info.Icon = byteBuf.ReadInt();
                info.Border = byteBuf.ReadInt();
                info.State = byteBuf.ReadInt();
                info.Pos = byteBuf.ReadInt();
                Players.Add(info);
            }
        }
    }
}
