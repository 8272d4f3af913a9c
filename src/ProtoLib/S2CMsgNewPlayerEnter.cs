/*
 * Decodes the id and a Type int, then a count-prefixed list of TeamPlayer records. Each record is
 * PlayerID, Name, Head and Frame, and each is appended to teamplayer.
 */
using System.Collections.Generic;

namespace ProtoLib
{
    public class S2CMsgNewPlayerEnter : ProtoBase
    {
        public int Type;
        public List<TeamPlayer> teamplayer = new List<TeamPlayer>();
        public S2CMsgNewPlayerEnter()
            : base((int)MessageID.S2C_NEW_PLAYER_ENTER)
        {
        }
        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            Type = byteBuf.ReadInt();
            // teamcount sets how many four-value records follow; zero leaves the list empty and
            // ends the read.
            int teamcount = byteBuf.ReadInt();
            for (int j = 0; j < teamcount; j++)
            {
                TeamPlayer teamplay = new TeamPlayer();
                teamplay.PlayerID = byteBuf.ReadInt();
                teamplay.Name = byteBuf.ReadString();
                teamplay.Head = byteBuf.ReadInt();
                teamplay.Frame = byteBuf.ReadInt();
                teamplayer.Add(teamplay);
            }
        }
    }

}
