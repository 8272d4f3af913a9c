// Stand-in for the game's servers: what the battle server does for teams and match rooms — team ids, the team board and the team settle, and the spectators of a room's battle.
using System.Collections.Generic;
using System.Linq;
using ProtoLib;

namespace GameServerStandIn
{
	public partial class BattleRoom
	{
		public readonly List<BattleClient> Watchers = new List<BattleClient>();
		public int MatchRoomID;            // the match room playing here, 0 = none

		// after the players' tick: the team board to the players of a team battle, the whole tick to the spectators
		private void SendTeamsAndWatchers(S2CMsgUpdateNotify u, byte[] board)
		{
			if (Type == 1)
			{
				byte[] teams = TeamBoardFrame();
				foreach (Fighter f in Fighters)
				{
					if (f.Client != null && f.Client.Ready)
						f.Client.Send(teams);
				}
			}
			if (Watchers.Count == 0)
				return;
			u.EatCount = 0;
			// a spectator controls no player: a trap's trigger (its sound is the controlled player's) is not his,
			// only the mushroom's and the water explosion's
			u.Triggers.RemoveAll(t =>
			{
				MapVirus v;
				return !Viruses.TryGetValue(t.TriggerID, out v) || (v.Class != 3003 && v.Class != 3004);
			});
			byte[] update = u.Serialize();
			foreach (BattleClient w in Watchers)
			{
				if (!w.Ready)
					continue;
				foreach (byte[] frame in m_Before)
					w.Send(frame);
				w.Send(update);
				foreach (byte[] frame in m_After)
					w.Send(frame);
				w.Send(board);
			}
		}

		public void SendToWatchers(byte[] frame)
		{
			foreach (BattleClient w in Watchers)
			{
				if (w.Ready)
					w.Send(frame);
			}
		}

		// the teams by their members' mass; Score is a board mass (the client shows (m - 1)^2 + 10)
		public List<TeamInfo> Teams()
		{
			List<TeamInfo> teams = new List<TeamInfo>();
			foreach (IGrouping<int, Fighter> g in Fighters.GroupBy(f => f.TeamID))
			{
				Fighter first = g.FirstOrDefault(f => !f.IsBot) ?? g.First();
				teams.Add(new TeamInfo { ID = g.Key, Name = first.Name, Count = g.Count(), Score = BoardMass(g.Sum(f => f.TotalMass)) });
			}
			teams.Sort();
			return teams;
		}

		public byte[] TeamBoardFrame()
		{
			List<TeamInfo> teams = Teams();
			ByteBuffer b = ByteBuffer.Allocate(16 + teams.Count * 32);
			b.WriteInt((int)EMsgID.R2C_TEAM_BOARD);
			b.WriteInt(teams.Count);
			foreach (TeamInfo t in teams)
				t.Write(b);
			return b.ToArray();
		}

		// R2C_TEAM_BATTLE_OVER_ACK: every fighter with his team, the best team first
		public byte[] TeamSettleFrame()
		{
			List<int> order = Teams().Select(t => t.ID).ToList();
			List<Fighter> all = Fighters.OrderBy(f => order.IndexOf(f.TeamID)).ThenByDescending(f => f.TotalMass).ToList();
			ByteBuffer b = ByteBuffer.Allocate(32 + all.Count * 48);
			b.WriteInt((int)EMsgID.R2C_TEAM_BATTLE_OVER_ACK);
			b.WriteInt(all.Count);
			foreach (Fighter f in all)
			{
				new TeamSettleInfo
				{
					ID = f.ID,
					Name = f.Name,
					Area = f.Area,
					TotalMass = BoardMass(f.TotalMass),
					TotalEat = f.TotalEat,
					TeamID = f.TeamID,
					Head = f.Character != null ? f.Character.Icon : 0,
					Frame = f.Character != null ? f.Character.Border : 0,
				}.Write(b);
			}
			return b.ToArray();
		}

		// whom a spectator watches: the player he asked for, else the biggest player, else anyone
		public Fighter Watched(int targetId)
		{
			Fighter f = Find(targetId);
			if (f != null)
				return f;
			return Ranking().FirstOrDefault(x => !x.IsBot) ?? Fighters.FirstOrDefault();
		}

		public byte[] SpectatorEnterFrame(Fighter watched)
		{
			S2CMsgSpectatorEnterRtn e = new S2CMsgSpectatorEnterRtn
			{
				PlayerID = watched != null ? watched.ID : 0,
				MapID = Scene.Id,
				gameWidth = Width,
				gameHeight = Height,
				BaseRadius = BaseRadius,
			};
			return e.Serialize();
		}

		// what a spectator gets at the end: a settle of nobody (his client leaves the battle on it)
		public static byte[] WatcherSettleFrame()
		{
			ByteBuffer b = ByteBuffer.Allocate(64);
			b.WriteInt((int)EMsgID.BATTLE_SETTLE_NOTIFY);
			b.WriteString(string.Empty);
			for (int i = 0; i < 7; ++i)
				b.WriteInt(0);
			b.WriteInt(0);      // players
			b.WriteInt(0);      // loot
			b.WriteInt(0);
			b.WriteInt(0);
			return b.ToArray();
		}
	}
}
