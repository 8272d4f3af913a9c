/*
 * Frames a team invitation as MsgID, a count, then one int per invited id; Deserialize rebuilds
 * the list from the count it reads.
 */
using System.Collections.Generic;

namespace ProtoLib
{
    // Invites friends into the sender's team.
    public class C2SInviteGame : ProtoBase
    {
        public List<int> PlayerIDs = new List<int>();

        public C2SInviteGame()
            : base((int)MessageID.C2S_INVITE_GAME)
        {
        }

        public override void Deserialize(byte[] buf)
        {
            ByteBuffer byteBuf = ByteBuffer.Allocate(buf);

            MsgID = byteBuf.ReadInt();
            // A fresh list replaces any ids already held, so repeated calls do not append.
            PlayerIDs = new List<int>();
            int num = byteBuf.ReadInt();
            for (int i = 0; i < num; ++i)
            {
                PlayerIDs.Add(byteBuf.ReadInt());
            }
        }

        public override byte[] Serialize()
        {
            // A null list is sent as a count of 0 with no ids after it. Example: 3 ids give 8 + 12
            // = 20 bytes.
            int num = PlayerIDs != null ? PlayerIDs.Count : 0;
            ByteBuffer byteBuf = ByteBuffer.Allocate(8 + num * 4);

            byteBuf.WriteInt(MsgID);
            byteBuf.WriteInt(num);
            for (int i = 0; i < num; ++i)
            {
                byteBuf.WriteInt(PlayerIDs[i]);
            }
            return byteBuf.ToArray();
        }
    }
}
