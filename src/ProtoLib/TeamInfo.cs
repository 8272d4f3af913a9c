/*
 * Holds one team's leaderboard line, copied as ID, Name, Count and Score, and orders lines for
 * sorting through CompareTo.
 */
using System;

namespace ProtoLib
{
    // One line of the team leaderboard; sorts by Score, highest first.
    public class TeamInfo : IComparable<TeamInfo>
    {
        public int ID;
        public string Name;
        public int Count;
        public int Score;

        public int CompareTo(TeamInfo other)
        {
            // A null other returns -1, so a present entry sorts ahead of null.
            if (other == null)
            {
                return -1;
            }
            if (Score != other.Score)
            {
                // The arguments are swapped to get descending order: Score 50 against 30 gives -1,
                // so 50 comes first.
                return other.Score.CompareTo(Score);
            }
            // Equal scores fall back to ascending ID, so ties get a fixed order.
            return ID.CompareTo(other.ID);
        }

        public void Read(ByteBuffer byteBuf)
        {
            ID = byteBuf.ReadInt();
            Name = byteBuf.ReadString();
            Count = byteBuf.ReadInt();
            Score = byteBuf.ReadInt();
        }

        public void Write(ByteBuffer byteBuf)
        {
            byteBuf.WriteInt(ID);
            byteBuf.WriteString(Name);
            byteBuf.WriteInt(Count);
            byteBuf.WriteInt(Score);
        }
    }
}
