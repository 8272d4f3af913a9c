// Stand-in for the game's servers: the in-memory world they keep (accounts, characters, sessions, items, friends, chats, missions, matches).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	public partial class Account
	{
		public int Uid;
		public string Name;            // register name, or the channel's user name
		public string Password;
		public string Channel;         // "" for a registered account, "quickSdk" for the sign-in SDK
		public string ChannelUid;
		public CharacterBaseInfoType Type = CharacterBaseInfoType.Player1;   // the login answer's "level"
		public int CharacterId;        // 0 until newplayer
		public string Token;           // from the last login
		public string SessionId;       // JSESSIONID given by getmyplayers after that login
	}

	// a payment order made for the sign-in SDK; paid only when the payment says so
	public class Order
	{
		public string OrderId;
		public int Uid;
		public string ItemId;
		public string Extras;
		public bool Paid;
	}

	public class PetState
	{
		public int SkinChoice;
		public int AllSkins = 1;       // bit i = skin i owned; skin 0 comes with the pet
	}

	public class MissionState
	{
		public int State = 1;          // 1 doing, 2 done, 3 reward taken
		public int Schedule;
	}

	public class ChatMessage
	{
		public int From;
		public int To;
		public long Time;              // ms
		public int Type;
		public string Content;
	}

	public partial class Character
	{
		public int Pid;
		public int Uid;
		public string Name;
		public long CreateTime;        // ms
		public int Icon;
		public int Border;
		public int Coin;
		public int Diamond;
		public int Star;
		public string Location;        // null until set
		public string Desc;

		// bits 0..6 settings, bits 7..29 tutorial steps done
		public int ConfigFlag;
		// bits 0..2 Obbelor rewards taken, bit 5 first diamond purchase made, bit 7 first-purchase reward taken
		public int ServerFlag;
		// sign-in of the month SignMonth (yyyymm): bit d = day d signed; SignBox bits 0..2 = boxes taken
		public int SignMonth;
		public int SignFlag;
		public int SignBox;

		public string BattleUrl = string.Empty;   // a running battle to go back to

		public Dictionary<int, long> ShopItems = new Dictionary<int, long>();   // id -> expiry ms, -1 for ever
		public List<int> UsedItems = new List<int>();
		public Dictionary<int, int> Items = new Dictionary<int, int>();         // heads, frames, bag items -> count
		public Dictionary<int, PetState> Pets = new Dictionary<int, PetState>();
		public int BattlePet;

		public int TotalGame;
		public int TotalEat;
		public int TotalBeEaten;
		public int TopSinglePoint;
		public int TopTeamPoint;
		public int TopEndlessPoint;
		public int PopularPet;

		public Dictionary<int, MissionState> Missions = new Dictionary<int, MissionState>();

		// friends: whom I follow, whom I blocked (id -> when, ms)
		public HashSet<int> Attentions = new HashSet<int>();
		public Dictionary<int, long> Bans = new Dictionary<int, long>();
		public List<int> ChatIgnore = new List<int>();
		public List<int> ChatTop = new List<int>();
		public HashSet<int> ChatFlags = new HashSet<int>();   // partners with unread messages

		// super gift on offer: gift id and when the offer ends (ms)
		public int Ticket;
		public int TicketReward;
		public long TicketRewardEnd;

		// PVE chests: taken chest ids, and battles counted per chest
		public List<int> ChestReward = new List<int>();
		public Dictionary<int, int> ChestCount = new Dictionary<int, int>();

		// item battle: open slots and the props put in them
		public int SlotCount = 2;
		public List<int> BattleItems = new List<int>();

		// the match: signed up, ranks (knock-out, final, total; 0 = none) and rewards taken (1)
		public bool MatchEnrolled;
		public List<int> MatchRank = new List<int> { 0, 0, 0 };
		public List<int> MatchAward = new List<int> { 0, 0, 0 };

		public int LionDolls;          // Leon dolls this player got

		public bool Online;            // bound on the chat socket
		public bool InBattle;

		public int TutorialStep
		{
			get
			{
				int step = 0;
				for (int i = 7; i < 30; ++i)
				{
					step = i - 7;
					if (((ConfigFlag >> i) & 1) == 0)
						break;
				}
				return step;
			}
		}
	}

	// the match week: each phase as a time
	public class MatchSchedule
	{
		public DateTime EnrollBegin;
		public DateTime EnrollEnd;
		public DateTime YXSBegin;      // knock-out rounds
		public DateTime YXSEnd;
		public DateTime ZBSBegin;      // final
		public DateTime ZBSMatchEnd;
		public DateTime TotalBegin;
		public DateTime TotalMatchEnd;

		// lays the phases out from the first day of the match
		public static MatchSchedule From(DateTime totalBegin)
		{
			MatchSchedule m = new MatchSchedule();
			m.TotalBegin = totalBegin;
			m.EnrollBegin = totalBegin;
			m.EnrollEnd = totalBegin.AddDays(2);
			m.YXSBegin = totalBegin.AddDays(2).AddHours(1);
			m.YXSEnd = totalBegin.AddDays(4);
			m.ZBSBegin = totalBegin.AddDays(5);
			m.ZBSMatchEnd = totalBegin.AddDays(6);
			m.TotalMatchEnd = totalBegin.AddDays(7);
			return m;
		}

		public bool IsOn(DateTime now)
		{
			return now >= TotalBegin && now <= TotalMatchEnd;
		}
	}

	public partial class World
	{
		public readonly object Lock = new object();
		public GameData Data;

		// what getversion answers: the game's own version, and no forced update
		public string Version;
		public bool ForceUpdate;

		// what a new character starts with
		public int StartCoin = 1000;
		public int StartDiamond = 100;
		public int StartStar = 0;

		public MatchSchedule Match;
		// sign-in users (the SDK's uid) whose accounts log in as referees
		public readonly HashSet<string> Referees = new HashSet<string>();
		public int LionDolls = 100;    // Leon dolls left to give away

		public readonly List<Order> Orders = new List<Order>();

		public Func<DateTime> Clock = () => DateTime.UtcNow;

		public readonly Dictionary<int, Account> Accounts = new Dictionary<int, Account>();
		public readonly Dictionary<int, Character> Characters = new Dictionary<int, Character>();
		public readonly List<ChatMessage> Chats = new List<ChatMessage>();
		// tokens and session ids an account had before a newer login replaced them
		public readonly Dictionary<string, int> Replaced = new Dictionary<string, int>();

		private int m_nNextUid = 1000;
		private int m_nNextPid = 1000000;   // player ids have 7 digits (the match room invites by a 7-digit id)

		public World(GameData data)
		{
			Data = data;
			Version = data.VersionNumber;
			Match = MatchSchedule.From(DateTime.UtcNow.Date.AddDays(7));
		}

		public DateTime Now
		{
			get { return Clock(); }
		}

		public long NowMs
		{
			get { return ToMs(Clock()); }
		}

		public static long ToMs(DateTime t)
		{
			return new DateTimeOffset(DateTime.SpecifyKind(t, DateTimeKind.Utc)).ToUnixTimeMilliseconds();
		}

		// ---------- accounts ----------

		public Account FindAccount(string name)
		{
			lock (Lock)
			{
				return Accounts.Values.FirstOrDefault(a => a.Name == name);
			}
		}

		public Account FindChannelAccount(string channel, string channelUid)
		{
			lock (Lock)
			{
				return Accounts.Values.FirstOrDefault(a => a.Channel == channel && a.ChannelUid == channelUid);
			}
		}

		// a registered account (name and password); null when the name is empty or taken
		public Account Register(string name, string password)
		{
			lock (Lock)
			{
				if (string.IsNullOrWhiteSpace(name) || FindAccount(name) != null)
					return null;
				Account a = new Account { Uid = m_nNextUid++, Name = name, Password = password ?? string.Empty, Channel = string.Empty, ChannelUid = string.Empty };
				Accounts.Add(a.Uid, a);
				return a;
			}
		}

		// the account a channel user signs in with, made on first sign-in
		public Account ChannelAccount(string channel, string channelUid, string userName)
		{
			lock (Lock)
			{
				Account a = FindChannelAccount(channel, channelUid);
				if (a == null)
				{
					a = new Account
					{
						Uid = m_nNextUid++,
						Name = string.IsNullOrEmpty(userName) ? channelUid : userName,
						Password = string.Empty,
						Channel = channel,
						ChannelUid = channelUid,
						Type = Referees.Contains(channelUid) ? CharacterBaseInfoType.Referee : CharacterBaseInfoType.Player1,
					};
					Accounts.Add(a.Uid, a);
				}
				return a;
			}
		}

		// ---------- sessions ----------

		// a new login: a new token; what the account had before now counts as logged in elsewhere
		public string NewToken(Account a)
		{
			lock (Lock)
			{
				if (!string.IsNullOrEmpty(a.Token))
					Replaced[a.Token] = a.Uid;
				if (!string.IsNullOrEmpty(a.SessionId))
					Replaced[a.SessionId] = a.Uid;
				a.Token = Guid.NewGuid().ToString("N");
				a.SessionId = null;
				return a.Token;
			}
		}

		public string NewSession(Account a)
		{
			lock (Lock)
			{
				if (string.IsNullOrEmpty(a.SessionId))
					a.SessionId = Guid.NewGuid().ToString("N").ToUpperInvariant();
				return a.SessionId;
			}
		}

		public Account AccountByToken(string token)
		{
			lock (Lock)
			{
				return string.IsNullOrEmpty(token) ? null : Accounts.Values.FirstOrDefault(a => a.Token == token);
			}
		}

		public Account AccountBySession(string sid)
		{
			lock (Lock)
			{
				return string.IsNullOrEmpty(sid) ? null : Accounts.Values.FirstOrDefault(a => a.SessionId == sid);
			}
		}

		// ---------- characters ----------

		public Character CharacterOf(Account a)
		{
			lock (Lock)
			{
				Character c;
				return a != null && Characters.TryGetValue(a.CharacterId, out c) ? c : null;
			}
		}

		public Character FindCharacter(int pid)
		{
			lock (Lock)
			{
				Character c;
				return Characters.TryGetValue(pid, out c) ? c : null;
			}
		}

		public Character FindCharacter(string name)
		{
			lock (Lock)
			{
				return Characters.Values.FirstOrDefault(c => c.Name == name);
			}
		}

		public Account AccountOf(Character c)
		{
			lock (Lock)
			{
				Account a;
				return c != null && Accounts.TryGetValue(c.Uid, out a) ? a : null;
			}
		}

		// the character of a new account: start money, first head/frame/pet of the config, tutorial at step 0
		public Character NewCharacter(Account a, string name = null)
		{
			lock (Lock)
			{
				Character c = CharacterOf(a);
				if (c != null)
					return c;

				c = new Character();
				c.Pid = m_nNextPid++;
				c.Uid = a.Uid;
				c.Name = string.IsNullOrEmpty(name) ? (string.IsNullOrEmpty(a.Name) ? "player" + c.Pid : a.Name) : name;
				c.CreateTime = NowMs;
				c.Coin = StartCoin;
				c.Diamond = StartDiamond;
				c.Star = StartStar;
				c.Icon = Data.HeadIds.Count > 0 ? Data.HeadIds[0] : 20001;
				c.Border = Data.FrameIds.Count > 0 ? Data.FrameIds[0] : 30001;
				c.Items[c.Icon] = 1;
				c.Items[c.Border] = 1;
				if (Data.Pets.Count > 0)
				{
					c.BattlePet = Data.Pets[0].Id;
					c.Pets[c.BattlePet] = new PetState();
				}
				foreach (MissionRow m in Data.Missions)
					c.Missions[m.Id] = new MissionState();
				// the first super gift is on offer for its Count_down seconds (a day without one)
				if (Data.Gifts.Count > 0)
				{
					int seconds = Data.Gifts[0].CountDown > 0 ? Data.Gifts[0].CountDown : 86400;
					c.TicketReward = Data.Gifts[0].Id;
					c.TicketRewardEnd = c.CreateTime + seconds * 1000L;
				}
				Characters.Add(c.Pid, c);
				a.CharacterId = c.Pid;
				return c;
			}
		}

		// an account signed in through the SDK as sdkUser, with its character (for tests and start-up data)
		public Character CreatePlayer(string sdkUser, bool tutorialDone = false)
		{
			lock (Lock)
			{
				Account a = ChannelAccount("quickSdk", sdkUser, sdkUser);
				Character c = NewCharacter(a);
				if (tutorialDone)
					SetTutorialDone(c);
				return c;
			}
		}

		public void SetTutorialDone(Character c)
		{
			lock (Lock)
			{
				for (int i = 7; i < 30; ++i)
					c.ConfigFlag |= 1 << i;
			}
		}

		// the skin id of the battle pet: the pet's skin list of the config at the chosen index
		// (else the game's scheme PetID + (pet % PetID) * 10 + skin)
		public int BattleSkinId(Character c)
		{
			PetState p;
			if (c.BattlePet == 0 || !c.Pets.TryGetValue(c.BattlePet, out p))
				return 0;
			PetRow row = Data.Pets.FirstOrDefault(r => r.Id == c.BattlePet);
			if (row != null && p.SkinChoice >= 0 && p.SkinChoice < row.Skins.Count)
				return row.Skins[p.SkinChoice];
			return 10000 + (c.BattlePet % 10000) * 10 + p.SkinChoice;
		}

		public int MonthKey(DateTime t)
		{
			DateTime local = t.ToLocalTime();
			return local.Year * 100 + local.Month;
		}

		// the sign-in bits of this month (a new month starts empty)
		public int SignFlagNow(Character c)
		{
			return c.SignMonth == MonthKey(Now) ? c.SignFlag : 0;
		}

		public int SignBoxNow(Character c)
		{
			return c.SignMonth == MonthKey(Now) ? c.SignBox : 0;
		}

		// ---------- chats ----------

		public ChatMessage AddChat(int from, int to, string content, int type = 0)
		{
			lock (Lock)
			{
				ChatMessage m = new ChatMessage { From = from, To = to, Time = NowMs, Type = type, Content = content ?? string.Empty };
				Chats.Add(m);
				Character target = FindCharacter(to);
				if (target != null && !target.ChatIgnore.Contains(from))
					target.ChatFlags.Add(from);
				return m;
			}
		}
	}
}
