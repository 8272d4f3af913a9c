// Stand-in for the game's servers: teams for the team battle (chat socket), match rooms (town URLs, roster and chat pushed on the chat socket) and the match notice (pages, sign-up, rewards).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ProtoLib;

namespace GameServerStandIn
{
	// a team being formed for the team battle: the captain first
	public class Team
	{
		public int CaptainID;
		public List<int> Members = new List<int>();
		public bool InBattle;
	}

	// a match room a referee made: players sit in seats, the referee (CreateID) is not seated
	public class MatchRoom
	{
		public int RoomID;
		public string Name;
		public string Password;
		public int CreateID;
		public string CreaterName;
		public bool Watch;                 // spectators allowed, and anyone may come in; else by invitation only
		public int LimitWatcher;
		public int State;                  // 0 ready, 1 playing, 2 over
		public int[] Seats;                // player id per seat, 0 = empty
		public HashSet<int> Ready = new HashSet<int>();
		public HashSet<int> Invited = new HashSet<int>();
		public List<int> Watchers = new List<int>();
		public List<int> Ranking = new List<int>();   // player ids, best first, once over
		public string BattleUrl = string.Empty;
		public int BattleRoomID;

		public int LimitPlayer { get { return Seats.Length; } }

		public int PlayerCount { get { return Seats.Count(id => id != 0); } }

		public int SeatOf(int pid)
		{
			return Array.IndexOf(Seats, pid);
		}
	}

	// a row of Competition_bonus.json: the reward for a rank range of one table (type 1 knock-out, 2 and 3 final)
	public class MatchRewardRow
	{
		public int Type;
		public int RankFrom;
		public int RankTo;
		public int Money;
		public int Jewel;
	}

	public partial class Character
	{
		public int TeamCaptain;                              // the captain of my team, 0 = none
		public HashSet<int> TeamInvites = new HashSet<int>(); // captains who invited me
		public int MatchRoomID;                              // the room I sit in or made, 0 = none
		public string MatchPhone;
		public int MatchScore;                               // best score of the knock-out battles
	}

	public partial class World
	{
		public readonly Dictionary<int, Team> Teams = new Dictionary<int, Team>();
		public readonly Dictionary<int, MatchRoom> Rooms = new Dictionary<int, MatchRoom>();
		public int NextRoomId = 1;
		public int NoticePages = 6;        // pages of the match notice: /1.jpg .. /6.jpg
		public int NoticePageViews;        // pages of the notice sent out
	}

	public class MatchService
	{
		public const int TeamSize = 5;
		public const int TeamStar = 2000;  // stars a player needs for team battles
		public const int RoomWatchers = 10;

		// S2CMsgRoomNotify types
		public const int RoomEnter = 0;
		public const int RoomLeave = 1;
		public const int RoomState = 2;
		public const int RoomClose = 3;

		private readonly GameServer m_Server;
		private readonly World m_World;
		private readonly List<MatchRewardRow> m_Rewards;
		private readonly Dictionary<int, Task> m_PushTails = new Dictionary<int, Task>();

		public MatchService(GameServer server)
		{
			m_Server = server;
			m_World = server.World;
			m_Rewards = LoadRewards(m_World.Data.Folder);

			server.Chat.OnOther += OnChat;

			TownService town = server.Town;
			town.Route("/game/town/creatematchroom", CreateMatchRoom);
			town.Route("/game/town/getmatchroomlist", GetMatchRoomList);
			town.Route("/game/town/entermatchroom", EnterMatchRoom);
			town.Route("/game/town/updateroomstate", UpdateRoomState);
			town.Route("/game/town/roominvite", RoomInvite);
			town.Route("/game/town/roomkick", RoomKick);
			town.Route("/game/town/leavematchroom", LeaveMatchRoom);
			town.Route("/game/town/startwatch", StartWatch);
			town.Route("/game/town/getroomrank", GetRoomRank);
			town.Route("/game/town/enrollmatch", EnrollMatch);
			town.Route("/game/town/getmatchaward", GetMatchAward);
			for (int page = 1; page <= m_World.NoticePages; ++page)
				town.RouteFile("/" + page + ".jpg", NoticePage);
		}

		// ---------- pushing (in order, per player) ----------

		private void Push(int pid, byte[] frame)
		{
			lock (m_PushTails)
			{
				Task tail;
				if (!m_PushTails.TryGetValue(pid, out tail))
					tail = Task.CompletedTask;
				m_PushTails[pid] = tail.ContinueWith(t => m_Server.Chat.Push(pid, frame)).Unwrap();
			}
		}

		private void Push(IEnumerable<int> pids, byte[] frame)
		{
			foreach (int pid in pids.ToList())
				Push(pid, frame);
		}

		// ---------- teams (chat socket) ----------

		private void OnChat(ChatClient client, int id, byte[] frame)
		{
			if (client.PlayerID == 0)
				return;
			lock (m_World.Lock)
			{
				Character me = m_World.FindCharacter(client.PlayerID);
				if (me == null)
					return;
				switch ((EMsgID)id)
				{
					case EMsgID.S2R_InviteGame:
						{
							C2SInviteGame m = new C2SInviteGame();
							m.Deserialize(frame);
							InviteGame(me, m.PlayerIDs);
						}
						break;
					case EMsgID.S2R_AcceptGame:
						{
							C2SAcceptGame m = new C2SAcceptGame();
							m.Deserialize(frame);
							AcceptGame(me, m.PlayerID);
						}
						break;
					case EMsgID.S2R_KickPlayer:
						{
							C2SKickPlayer m = new C2SKickPlayer();
							m.Deserialize(frame);
							KickPlayer(me, m.PlayerID);
						}
						break;
					case EMsgID.S2R_LeaveGame:
						{
							C2SLeaveGame m = new C2SLeaveGame();
							m.Deserialize(frame);
							LeaveGame(me, m.LeaderID);
						}
						break;
					case EMsgID.WD_ROOMCHAT:
						{
							C2SRoomChat m = new C2SRoomChat();
							m.Deserialize(frame);
							RoomChat(me, m.content);
						}
						break;
				}
			}
		}

		public Team TeamOf(Character c)
		{
			Team t;
			return c.TeamCaptain != 0 && m_World.Teams.TryGetValue(c.TeamCaptain, out t) ? t : null;
		}

		// the captain invites: his team starts with the first invitation (a member of another team leaves it for his own);
		// each invited player gets S2CMsgInviteGame
		private void InviteGame(Character me, List<int> ids)
		{
			Team team = TeamOf(me);
			if (team != null && team.CaptainID != me.Pid)
			{
				LeaveGame(me, team.CaptainID);
				team = null;
			}
			if (team == null)
			{
				team = new Team { CaptainID = me.Pid };
				team.Members.Add(me.Pid);
				m_World.Teams[me.Pid] = team;
				me.TeamCaptain = me.Pid;
			}
			if (ids == null)
				return;

			ByteBuffer b = ByteBuffer.Allocate(64);
			b.WriteInt((int)MessageID.S2C_INVITE_GAME);
			b.WriteInt(me.Pid);
			b.WriteString(me.Name);
			b.WriteInt(me.Icon);
			b.WriteInt(me.Border);
			byte[] frame = b.ToArray();
			foreach (int id in ids.Distinct())
			{
				Character target = m_World.FindCharacter(id);
				if (target == null || target.Pid == me.Pid || team.Members.Contains(id))
					continue;
				target.TeamInvites.Add(me.Pid);
				Push(id, frame);
			}
		}

		// joins the captain's team: S2CMsgAcceptFail (1 full, 2 in battle, 3 no such invitation) or the whole team to everyone in it
		private void AcceptGame(Character me, int captainId)
		{
			Team team;
			m_World.Teams.TryGetValue(captainId, out team);
			int reason = 0;
			if (team == null || !me.TeamInvites.Contains(captainId))
				reason = 3;
			else if (team.InBattle)
				reason = 2;
			else if (team.Members.Count >= TeamSize)
				reason = 1;
			else if (me.Star < TeamStar)
				reason = 3;
			me.TeamInvites.Remove(captainId);
			if (reason != 0)
			{
				ByteBuffer f = ByteBuffer.Allocate(8);
				f.WriteInt((int)MessageID.S2C_ACCEPTFAIL);
				f.WriteInt(reason);
				Push(me.Pid, f.ToArray());
				return;
			}

			Team old = TeamOf(me);
			if (old != null && old != team)
				LeaveGame(me, old.CaptainID);
			if (!team.Members.Contains(me.Pid))
				team.Members.Add(me.Pid);
			me.TeamCaptain = captainId;
			Push(team.Members, TeamFrame(0, team.Members));
		}

		// the captain removes a member: everyone in the team and the member hear it
		private void KickPlayer(Character me, int pid)
		{
			Team team = TeamOf(me);
			if (team == null || team.CaptainID != me.Pid || pid == me.Pid || !team.Members.Contains(pid))
				return;
			byte[] frame = TeamFrame(1, new List<int> { pid });
			Push(team.Members, frame);
			team.Members.Remove(pid);
			Character kicked = m_World.FindCharacter(pid);
			if (kicked != null)
				kicked.TeamCaptain = 0;
		}

		// a member leaves (the rest hear it); the captain leaving ends the team (the members hear the captain left)
		private void LeaveGame(Character me, int leaderId)
		{
			Team team;
			if (!m_World.Teams.TryGetValue(leaderId, out team) || !team.Members.Contains(me.Pid))
				return;
			team.Members.Remove(me.Pid);
			me.TeamCaptain = 0;
			Push(team.Members, TeamFrame(1, new List<int> { me.Pid }));
			if (team.CaptainID == me.Pid)
			{
				foreach (int pid in team.Members)
				{
					Character c = m_World.FindCharacter(pid);
					if (c != null)
						c.TeamCaptain = 0;
				}
				m_World.Teams.Remove(leaderId);
			}
		}

		// S2CMsgNewPlayerEnter: type 0 = these players are in the team, else they left it
		private byte[] TeamFrame(int type, List<int> pids)
		{
			ByteBuffer b = ByteBuffer.Allocate(128);
			b.WriteInt((int)MessageID.S2C_NEW_PLAYER_ENTER);
			b.WriteInt(type);
			List<Character> players = pids.Select(id => m_World.FindCharacter(id)).Where(c => c != null).ToList();
			b.WriteInt(players.Count);
			foreach (Character c in players)
				new TeamPlayer { PlayerID = c.Pid, Name = c.Name, Head = c.Icon, Frame = c.Border }.Write(b);
			return b.ToArray();
		}

		// ---------- match rooms ----------

		private static bool IsReferee(Account a)
		{
			return a.Type == CharacterBaseInfoType.Referee || a.Type == CharacterBaseInfoType.GM;
		}

		public MatchRoom RoomOf(Character c)
		{
			MatchRoom r;
			return c.MatchRoomID != 0 && m_World.Rooms.TryGetValue(c.MatchRoomID, out r) ? r : null;
		}

		// the players seated and the referee: who hears what happens in the room
		private List<int> RoomMembers(MatchRoom room)
		{
			List<int> all = room.Seats.Where(id => id != 0).ToList();
			all.Add(room.CreateID);
			return all;
		}

		private void WriteMatchPlayer(ByteBuffer b, Character c, int state, int pos)
		{
			b.WriteInt(c.Pid);
			b.WriteString(c.Name);
			b.WriteInt(c.Icon);
			b.WriteInt(c.Border);
			b.WriteInt(state);
			b.WriteInt(pos);
		}

		// S2CMsgRoomNotify of the given seats (-1 = the referee)
		private byte[] RoomFrame(int type, MatchRoom room, IEnumerable<int> seats)
		{
			List<int> list = seats.ToList();
			ByteBuffer b = ByteBuffer.Allocate(128);
			b.WriteInt((int)MessageID.S2C_ROOM_NOTIFY);
			b.WriteInt(type);
			List<KeyValuePair<int, Character>> players = new List<KeyValuePair<int, Character>>();
			foreach (int seat in list)
			{
				Character c = m_World.FindCharacter(seat < 0 ? room.CreateID : room.Seats[seat]);
				if (c != null)
					players.Add(new KeyValuePair<int, Character>(seat, c));
			}
			b.WriteInt(players.Count);
			foreach (KeyValuePair<int, Character> p in players)
				WriteMatchPlayer(b, p.Value, room.Ready.Contains(p.Value.Pid) ? 1 : 0, p.Key);
			return b.ToArray();
		}

		// everyone in the room, the referee first: what a player coming in gets
		private byte[] RosterFrame(MatchRoom room)
		{
			List<int> seats = new List<int> { -1 };
			for (int i = 0; i < room.Seats.Length; ++i)
			{
				if (room.Seats[i] != 0)
					seats.Add(i);
			}
			return RoomFrame(RoomEnter, room, seats);
		}

		private void CloseRoom(MatchRoom room)
		{
			byte[] frame = RoomFrame(RoomClose, room, new int[0]);
			foreach (int pid in room.Seats)
			{
				Character c = m_World.FindCharacter(pid);
				if (c == null || c.MatchRoomID != room.RoomID)
					continue;
				Push(pid, frame);
				c.MatchRoomID = 0;
			}
			Character referee = m_World.FindCharacter(room.CreateID);
			if (referee != null && referee.MatchRoomID == room.RoomID)
				referee.MatchRoomID = 0;
			m_World.Rooms.Remove(room.RoomID);
		}

		// a player gets up from his seat: the others and the referee hear it
		private void LeaveSeat(MatchRoom room, Character c)
		{
			int seat = room.SeatOf(c.Pid);
			if (seat < 0)
				return;
			Push(RoomMembers(room).Where(id => id != c.Pid), RoomFrame(RoomLeave, room, new[] { seat }));
			room.Seats[seat] = 0;
			room.Ready.Remove(c.Pid);
			c.MatchRoomID = 0;
		}

		// referees only: name, pwd ("" or 6 digits), size (players), watch (1 = spectators, anyone may come in).
		// rt 0 {RoomID}, 1 name taken, 2 not a referee, 3 already has a room, 4 no name, 5 bad size or password
		private JsonNode CreateMatchRoom(WebRequest req, Account a, Character c)
		{
			string name = req.Get("name").Trim();
			string pwd = req.Get("pwd");
			int size = req.GetInt("size");
			if (!IsReferee(a))
				return Answer.Rt(2, "not a referee");
			if (RoomOf(c) != null)
				return Answer.Rt(3, "already has a room");
			if (name.Length == 0)
				return Answer.Rt(4, "no name");
			if (size < 1 || size > 50 || (pwd.Length != 0 && (pwd.Length != 6 || !pwd.All(char.IsDigit))))
				return Answer.Rt(5, "bad size or password");
			if (m_World.Rooms.Values.Any(r => r.Name == name))
				return Answer.Rt(1, "name taken");

			bool watch = req.GetInt("watch", 1) == 1;
			MatchRoom room = new MatchRoom
			{
				RoomID = m_World.NextRoomId++,
				Name = name,
				Password = pwd,
				CreateID = c.Pid,
				CreaterName = c.Name,
				Watch = watch,
				LimitWatcher = watch ? RoomWatchers : 0,
				Seats = new int[size],
			};
			m_World.Rooms.Add(room.RoomID, room);
			c.MatchRoomID = room.RoomID;
			JsonObject j = Answer.Rt(0);
			j["RoomID"] = room.RoomID;
			return j;
		}

		// {rt, RoomList: [every room]}
		private JsonNode GetMatchRoomList(WebRequest req, Account a, Character c)
		{
			JsonArray list = new JsonArray();
			foreach (MatchRoom r in m_World.Rooms.Values.OrderBy(r => r.RoomID))
			{
				list.Add(new JsonObject
				{
					["RoomID"] = r.RoomID,
					["Name"] = r.Name,
					["LimitPlayer"] = r.LimitPlayer,
					["PlayerCount"] = r.PlayerCount,
					["WatcherCount"] = r.Watchers.Count,
					["LimitWatcher"] = r.LimitWatcher,
					["State"] = r.State,
					["Password"] = r.Password,
					["CreateID"] = r.CreateID,
					["CreaterName"] = r.CreaterName,
					["watch"] = r.Watch ? 1 : 0,
				});
			}
			JsonObject j = Answer.Rt(0);
			j["RoomList"] = list;
			return j;
		}

		// roomid, password: a seat for a player (the whole room is pushed to him, he is pushed to the rest);
		// the referee coming back to his own room gets the room again.
		// rt 0, 2 wrong password, 3 no room, 4 started or over, 5 full, 6 another referee's room, 7 by invitation only
		private JsonNode EnterMatchRoom(WebRequest req, Account a, Character c)
		{
			MatchRoom room;
			if (!m_World.Rooms.TryGetValue(req.GetInt("roomid"), out room))
				return Answer.Rt(3, "no room");
			if (IsReferee(a))
			{
				if (room.CreateID != c.Pid)
					return Answer.Rt(6, "another referee's room");
				Push(c.Pid, RosterFrame(room));
				return Answer.Rt(0);
			}
			if (room.SeatOf(c.Pid) >= 0)
			{
				Push(c.Pid, RosterFrame(room));
				return Answer.Rt(0);
			}
			if (room.State != 0)
				return Answer.Rt(4, "started or over");
			bool invited = room.Invited.Contains(c.Pid);
			if (!invited && !room.Watch)
				return Answer.Rt(7, "by invitation only");
			if (!invited && req.Get("password") != room.Password)
				return Answer.Rt(2, "wrong password");
			int seat = room.SeatOf(0);
			if (seat < 0)
				return Answer.Rt(5, "full");

			MatchRoom old = RoomOf(c);
			if (old != null)
				LeaveSeat(old, c);
			room.Seats[seat] = c.Pid;
			room.Invited.Remove(c.Pid);
			c.MatchRoomID = room.RoomID;
			Push(RoomMembers(room).Where(id => id != c.Pid), RoomFrame(RoomEnter, room, new[] { seat }));
			Push(c.Pid, RosterFrame(room));
			return Answer.Rt(0);
		}

		// state=1 ready, 0 not: pushed to the room. rt 0, 1 not seated in a room, 4 started or over
		private JsonNode UpdateRoomState(WebRequest req, Account a, Character c)
		{
			MatchRoom room = RoomOf(c);
			int seat = room == null ? -1 : room.SeatOf(c.Pid);
			if (seat < 0)
				return Answer.Rt(1, "not in a room");
			if (room.State != 0)
				return Answer.Rt(4, "started or over");
			if (req.GetInt("state") == 1)
				room.Ready.Add(c.Pid);
			else
				room.Ready.Remove(c.Pid);
			Push(RoomMembers(room), RoomFrame(RoomState, room, new[] { seat }));
			return Answer.Rt(0);
		}

		// the referee invites a player by id: S2CMsgRoomInvite on his chat socket; he may come in without the password.
		// rt 0, 1 no such player, 2 no room of mine, 3 not online
		private JsonNode RoomInvite(WebRequest req, Account a, Character c)
		{
			MatchRoom room = RoomOf(c);
			if (room == null || room.CreateID != c.Pid)
				return Answer.Rt(2, "no room of mine");
			Character target = m_World.FindCharacter(req.GetInt("id"));
			if (target == null || target.Pid == c.Pid)
				return Answer.Rt(1, "no such player");
			if (!m_Server.Chat.IsBound(target.Pid))
				return Answer.Rt(3, "not online");
			room.Invited.Add(target.Pid);
			ByteBuffer b = ByteBuffer.Allocate(64);
			b.WriteInt((int)MessageID.S2C_ROOM_INVITE);
			b.WriteInt(room.RoomID);
			b.WriteInt(room.LimitPlayer);
			b.WriteString(c.Name);
			b.WriteString(room.Name);
			Push(target.Pid, b.ToArray());
			return Answer.Rt(0);
		}

		// the referee removes a player before the match: rt 0 (the room and the player hear it), 1 started, 2 not in my room
		private JsonNode RoomKick(WebRequest req, Account a, Character c)
		{
			MatchRoom room = RoomOf(c);
			Character target = m_World.FindCharacter(req.GetInt("id"));
			if (room == null || room.CreateID != c.Pid || target == null || room.SeatOf(target.Pid) < 0)
				return Answer.Rt(2, "not in my room");
			if (room.State != 0)
				return Answer.Rt(1, "started");
			Push(target.Pid, RoomFrame(RoomLeave, room, new[] { room.SeatOf(target.Pid) }));
			LeaveSeat(room, target);
			return Answer.Rt(0);
		}

		// GET: a player gets up (the room hears it); the referee dissolves his room (the players hear it closed)
		private JsonNode LeaveMatchRoom(WebRequest req, Account a, Character c)
		{
			MatchRoom room = RoomOf(c);
			if (room != null)
			{
				if (room.CreateID == c.Pid)
					CloseRoom(room);
				else
					LeaveSeat(room, c);
			}
			return Answer.Rt(0);
		}

		// roomid: a spectator's seat in a playing room. rt 0 {BattleUrl}, 1 over, 2 full (or no spectators), 3 no room, 4 not started
		private JsonNode StartWatch(WebRequest req, Account a, Character c)
		{
			MatchRoom room;
			if (!m_World.Rooms.TryGetValue(req.GetInt("roomid"), out room))
				return Answer.Rt(3, "no room");
			if (room.State == 2)
				return Answer.Rt(1, "over");
			if (room.State == 0 || string.IsNullOrEmpty(room.BattleUrl))
				return Answer.Rt(4, "not started");
			if (!room.Watchers.Contains(c.Pid))
			{
				if (room.Watchers.Count >= room.LimitWatcher)
					return Answer.Rt(2, "full");
				room.Watchers.Add(c.Pid);
			}
			JsonObject j = Answer.Rt(0);
			j["BattleUrl"] = room.BattleUrl;
			return j;
		}

		// roomid: the ranking of a finished room. rt 0 {RankList: [{ID, Name, Icon}]}, 3 no room, 4 not over
		private JsonNode GetRoomRank(WebRequest req, Account a, Character c)
		{
			MatchRoom room;
			if (!m_World.Rooms.TryGetValue(req.GetInt("roomid"), out room))
				return Answer.Rt(3, "no room");
			if (room.State != 2)
				return Answer.Rt(4, "not over");
			JsonArray list = new JsonArray();
			foreach (int pid in room.Ranking)
			{
				Character p = m_World.FindCharacter(pid);
				if (p != null)
					list.Add(new JsonObject { ["ID"] = p.Pid, ["Name"] = p.Name, ["Icon"] = p.Icon });
			}
			JsonObject j = Answer.Rt(0);
			j["RankList"] = list;
			return j;
		}

		// room chat: every one in my room (and I) get S2CMsgRoomChatNotify
		private void RoomChat(Character me, string content)
		{
			MatchRoom room = RoomOf(me);
			if (room == null || string.IsNullOrEmpty(content))
				return;
			ByteBuffer b = ByteBuffer.Allocate(64);
			b.WriteInt((int)MessageID.S2C_ROOM_CHAT_NOTIFY);
			b.WriteInt(me.Pid);
			b.WriteString(content);
			Push(RoomMembers(room), b.ToArray());
		}

		// ---------- battles of teams and rooms ----------

		// startbattle type=1 (the captain's team) or BLT_MATCH_ROOM (the referee's room): {rt, BattleUrl}
		public JsonNode StartBattle(int type, Account a, Character c)
		{
			return type == 1 ? StartTeamBattle(c) : StartRoomMatch(a, c);
		}

		// the team (or the captain alone) against teams of bots; the members hear S2CMsgBattleStart.
		// rt 0, 2 not the captain, 3 the team is in a battle
		private JsonNode StartTeamBattle(Character c)
		{
			Team team = TeamOf(c);
			if (team != null && team.CaptainID != c.Pid)
				return Answer.Rt(2, "not the captain");
			if (team != null && team.InBattle)
				return Answer.Rt(3, "in a battle");
			List<Character> members = team == null ? new List<Character> { c } : team.Members.Select(id => m_World.FindCharacter(id)).Where(m => m != null).ToList();
			BattleRoom room = m_World.Battle.CreateRoom(1, members);
			lock (room.Lock)
			{
				int bot = 0;
				foreach (Fighter f in room.Fighters)
					f.TeamID = f.IsBot ? 1 + (bot++ % 2) : c.Pid;
			}
			if (team != null)
			{
				team.InBattle = true;
				ByteBuffer b = ByteBuffer.Allocate(64);
				b.WriteInt((int)MessageID.S2C_BATTLE_START);
				b.WriteString(c.BattleUrl);
				Push(team.Members.Where(id => id != c.Pid), b.ToArray());
			}
			JsonObject j = Answer.Rt(0);
			j["BattleUrl"] = c.BattleUrl;
			return j;
		}

		// the referee starts his room once every player is ready: the players hear S2CMsgBattleStart, the referee watches.
		// rt 0, 2 no room of mine, 3 not everyone ready (or nobody there), 4 started or over
		private JsonNode StartRoomMatch(Account a, Character c)
		{
			MatchRoom room = RoomOf(c);
			if (!IsReferee(a) || room == null || room.CreateID != c.Pid)
				return Answer.Rt(2, "no room of mine");
			if (room.State != 0)
				return Answer.Rt(4, "started or over");
			List<Character> players = room.Seats.Where(id => id != 0).Select(id => m_World.FindCharacter(id)).Where(p => p != null).ToList();
			if (players.Count == 0 || players.Any(p => !room.Ready.Contains(p.Pid)))
				return Answer.Rt(3, "not everyone ready");
			BattleRoom battle = m_World.Battle.CreateRoom(4, players);
			battle.MatchRoomID = room.RoomID;
			room.State = 1;
			room.BattleRoomID = battle.ID;
			room.BattleUrl = m_Server.BattleUrl(battle.Path);
			ByteBuffer b = ByteBuffer.Allocate(64);
			b.WriteInt((int)MessageID.S2C_BATTLE_START);
			b.WriteString(room.BattleUrl);
			Push(players.Select(p => p.Pid), b.ToArray());
			JsonObject j = Answer.Rt(0);
			j["BattleUrl"] = room.BattleUrl;
			return j;
		}

		// a spectator on the battle socket: enter (the room of the URL, which must be the match room asked for), ready, switch.
		// false for frames of players
		public bool OnBattleFrame(BattleClient client, int id, byte[] frame)
		{
			BattleRoom room = client.Room;
			switch ((EMsgID)id)
			{
				case EMsgID.Spectator_Enter_REQ:
					{
						C2SSpectatorEnter m = new C2SSpectatorEnter();
						m.Deserialize(frame);
						if (room != null)
						{
							lock (room.Lock)
							{
								if (!room.Over && room.MatchRoomID != 0 && room.MatchRoomID == m.RoomID)
								{
									if (!room.Watchers.Contains(client))
										room.Watchers.Add(client);
									client.Send(room.SpectatorEnterFrame(room.Watched(m.TargetID)));
									return true;
								}
							}
						}
						ByteBuffer closed = ByteBuffer.Allocate(4);
						closed.WriteInt((int)EMsgID.WD_SOCKET_CLOSED);
						client.Send(closed.ToArray());
						client.Finish();
					}
					return true;
				case EMsgID.BATTLE_READY_REQ:
				case EMsgID.Spectator_Switch_REQ:
					if (room == null)
						return false;
					lock (room.Lock)
					{
						if (!room.Watchers.Contains(client))
							return false;
						if ((EMsgID)id == EMsgID.BATTLE_READY_REQ && !room.Over)
						{
							client.Send(room.ReadyFrame());
							client.Ready = true;
						}
					}
					return true;
			}
			return false;
		}

		// the end of a battle: a team ends (and keeps its best score), a room's match is over with its ranking,
		// knock-out scores rank the players, spectators leave
		public void OnSettle(BattleRoom battle, List<Fighter> ranking)
		{
			foreach (BattleClient w in battle.Watchers)
			{
				w.Send(BattleRoom.WatcherSettleFrame());
			}
			battle.Watchers.Clear();
			lock (m_World.Lock)
			{
				if (battle.Type == 1)
				{
					List<TeamInfo> teams = battle.Teams();
					foreach (Fighter f in battle.Fighters.Where(f => !f.IsBot))
					{
						TeamInfo mine = teams.FirstOrDefault(t => t.ID == f.TeamID);
						if (mine != null)
							f.Character.TopTeamPoint = Math.Max(f.Character.TopTeamPoint, BattleRoom.ScoreOf(mine.Score));
						Team team;
						if (m_World.Teams.TryGetValue(f.TeamID, out team))
						{
							foreach (int pid in team.Members)
							{
								Character m = m_World.FindCharacter(pid);
								if (m != null && m.TeamCaptain == team.CaptainID)
									m.TeamCaptain = 0;
							}
							m_World.Teams.Remove(f.TeamID);
						}
					}
				}
				MatchRoom room;
				if (battle.MatchRoomID != 0 && m_World.Rooms.TryGetValue(battle.MatchRoomID, out room))
				{
					room.State = 2;
					room.Ranking = ranking.Where(f => !f.IsBot).Select(f => f.ID).ToList();
					for (int i = 0; i < room.Ranking.Count; ++i)
					{
						Character p = m_World.FindCharacter(room.Ranking[i]);
						if (p == null)
							continue;
						p.MatchRank[1] = i + 1;
						if (p.MatchRoomID == room.RoomID)
							p.MatchRoomID = 0;
					}
				}
				if (battle.Type == 3)
				{
					foreach (Fighter f in ranking.Where(f => !f.IsBot))
						f.Character.MatchScore = Math.Max(f.Character.MatchScore, BattleRoom.ScoreOf(BattleRoom.BoardMass(f.TotalMass)));
					List<Character> ranked = m_World.Characters.Values.Where(x => x.MatchScore > 0).OrderByDescending(x => x.MatchScore).ThenBy(x => x.Pid).ToList();
					for (int i = 0; i < ranked.Count; ++i)
						ranked[i].MatchRank[0] = i + 1;
				}
			}
		}

		// ---------- match notice ----------

		// phoneno: rt 0 signed up, 1 already, 2 not an 11-digit number, 3 not the sign-up days
		private JsonNode EnrollMatch(WebRequest req, Account a, Character c)
		{
			string phone = req.Get("phoneno").Trim();
			MatchSchedule m = m_World.Match;
			DateTime now = m_World.Now;
			if (c.MatchEnrolled)
				return Answer.Rt(1, "already signed up");
			if (phone.Length != 11 || !phone.All(char.IsDigit))
				return Answer.Rt(2, "bad phone number");
			if (now < m.EnrollBegin || now > m.EnrollEnd)
				return Answer.Rt(3, "not the sign-up days");
			c.MatchEnrolled = true;
			c.MatchPhone = phone;
			return Answer.Rt(0);
		}

		// type 1 knock-out, 2 final, 3 total: the reward of my rank in that table.
		// rt 0 {Diamond, Coin, AddDiamond, AddCoin}, 1 taken, 2 no reward for my rank, 3 bad type, 4 that round is not over
		private JsonNode GetMatchAward(WebRequest req, Account a, Character c)
		{
			int type = req.GetInt("type");
			if (type < 1 || type > 3)
				return Answer.Rt(3, "bad type");
			MatchSchedule m = m_World.Match;
			DateTime over = type == 1 ? m.YXSEnd : m.ZBSMatchEnd;
			if (m_World.Now < over)
				return Answer.Rt(4, "not over");
			if (c.MatchAward[type - 1] == 1)
				return Answer.Rt(1, "taken");
			int rank = c.MatchRank[type - 1];
			MatchRewardRow row = m_Rewards.FirstOrDefault(r => r.Type == type && rank >= r.RankFrom && rank <= r.RankTo);
			if (rank <= 0 || row == null)
				return Answer.Rt(2, "no reward");
			c.MatchAward[type - 1] = 1;
			c.Coin += row.Money;
			c.Diamond += row.Jewel;
			JsonObject j = Answer.Rt(0);
			j["Diamond"] = c.Diamond;
			j["Coin"] = c.Coin;
			j["AddDiamond"] = row.Jewel;
			j["AddCoin"] = row.Money;
			return j;
		}

		// /N.jpg: page N of the match notice, a plain grey picture (24-bit BMP), one shade per page
		private Task NoticePage(WebRequest req)
		{
			int page;
			if (!int.TryParse(Path.GetFileNameWithoutExtension(req.Path), out page) || page < 1 || page > m_World.NoticePages)
			{
				Answer.NotFound(req.Context);
				return Task.CompletedTask;
			}
			const int w = 4, h = 4;
			int size = 54 + w * h * 3;
			byte[] bmp = new byte[size];
			bmp[0] = (byte)'B';
			bmp[1] = (byte)'M';
			BitConverter.GetBytes(size).CopyTo(bmp, 2);
			BitConverter.GetBytes(54).CopyTo(bmp, 10);
			BitConverter.GetBytes(40).CopyTo(bmp, 14);
			BitConverter.GetBytes(w).CopyTo(bmp, 18);
			BitConverter.GetBytes(h).CopyTo(bmp, 22);
			BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
			BitConverter.GetBytes((short)24).CopyTo(bmp, 28);
			lock (m_World.Lock)
				m_World.NoticePageViews++;
			byte shade = (byte)(255 * page / (m_World.NoticePages + 1));
			for (int i = 54; i < size; ++i)
				bmp[i] = shade;
			return WriteBytes(req.Context, bmp, "image/bmp");
		}

		private static async Task WriteBytes(HttpListenerContext ctx, byte[] bytes, string type)
		{
			ctx.Response.StatusCode = 200;
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = bytes.Length;
			await ctx.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		private static List<MatchRewardRow> LoadRewards(string folder)
		{
			List<MatchRewardRow> rows = new List<MatchRewardRow>();
			string path = Path.Combine(folder ?? string.Empty, "Competition_bonus.json");
			if (!File.Exists(path))
				return rows;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				{
					foreach (JsonElement r in doc.RootElement.EnumerateArray())
					{
						JsonElement rank = r.GetProperty("rank");
						rows.Add(new MatchRewardRow
						{
							Type = r.GetProperty("type").GetInt32(),
							RankFrom = rank[0].GetInt32(),
							RankTo = rank[1].GetInt32(),
							Money = r.GetProperty("money").GetInt32(),
							Jewel = r.GetProperty("jewel").GetInt32(),
						});
					}
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: cannot read " + path + ": " + e.Message);
			}
			return rows;
		}
	}
}
