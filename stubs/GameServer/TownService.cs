// Stand-in for the game's servers: the town server (character, main city, HUD and the screens it opens), answering from the world.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServerStandIn
{
	public class TownService
	{
		private const int FriendPageSize = 8;

		private readonly GameServer m_Server;
		private readonly World m_World;
		private readonly Dictionary<string, Func<WebRequest, Account, Character, JsonNode>> m_Routes;
		private readonly Dictionary<string, Func<WebRequest, Task>> m_Files = new Dictionary<string, Func<WebRequest, Task>>();

		public TownService(GameServer server)
		{
			m_Server = server;
			m_World = server.World;
			m_Routes = new Dictionary<string, Func<WebRequest, Account, Character, JsonNode>>
			{
				["/game/friend/getchatlist"] = GetChatList,
				["/game/friend/getsociallist"] = GetSocialList,
				["/game/town/getmatchtime"] = GetMatchTime,
				["/game/town/ticketrewardinfo"] = TicketRewardInfo,
				["/game/town/getgeneralinfo"] = GetGeneralInfo,
				["/game/town/getitems"] = GetItems,
				["/game/town/getmissions"] = GetMissions,
				["/game/town/setconfigflag"] = SetConfigFlag,
				["/game/town/preparebattle"] = PrepareBattle,
				["/game/town/getshopitem"] = GetShopItem,
				["/game/town/getranklist"] = GetRankList,
				["/game/town/getstateinfo"] = GetStateInfo,
				["/game/town/itembattleinfo"] = ItemBattleInfo,
				["/game/town/openmatchdlg"] = OpenMatchDlg,
				["/game/town/getmatchrank"] = GetMatchRank,
				["/game/town/lionremain"] = LionRemain,
			};
		}

		// a route another service (or a later job) adds: answer(request, account, character)
		public void Route(string path, Func<WebRequest, Account, Character, JsonNode> answer)
		{
			lock (m_Routes)
				m_Routes[path.ToLowerInvariant()] = answer;
		}

		// a path answered without a session (pictures the game downloads)
		public void RouteFile(string path, Func<WebRequest, Task> answer)
		{
			lock (m_Files)
				m_Files[path.ToLowerInvariant()] = answer;
		}

		public Task Handle(HttpListenerContext ctx)
		{
			WebRequest req = WebRequest.Read(ctx);
			string path = req.Path.ToLowerInvariant();

			// StateManager.GetSwitch: "1" would mean a switch, which nothing uses
			if (path == "/switch.txt")
				return Answer.Text(ctx, "0");
			if (path == "/game/startgame/getmyplayers")
				return GetMyPlayers(req);
			if (path == "/game/startgame/newplayer")
				return NewPlayer(req);
			Func<WebRequest, Task> file;
			lock (m_Files)
				m_Files.TryGetValue(path, out file);
			if (file != null)
				return file(req);

			Func<WebRequest, Account, Character, JsonNode> answer;
			lock (m_Routes)
				m_Routes.TryGetValue(path, out answer);
			if (answer == null)
			{
				Answer.NotFound(ctx);
				return Task.CompletedTask;
			}

			JsonObject fail;
			Account a = Auth(req, out fail);
			if (a == null)
				return Answer.Json(ctx, fail);
			Character c = m_World.CharacterOf(a);
			if (c == null)
				return Answer.Json(ctx, Answer.Rt(1, "no character"));

			JsonNode json;
			lock (m_World.Lock)
				json = answer(req, a, c);
			// no answer at all: an empty body
			if (json == null)
				return Answer.Text(ctx, string.Empty);
			return Answer.Json(ctx, json);
		}

		// the session cookie (JSESSIONID, or the login's token): rt -2 when a newer login replaced it, -1 when unknown
		public Account Auth(WebRequest req, out JsonObject fail)
		{
			fail = null;
			string sid = req.Cookie("JSESSIONID");
			string token = req.Cookie("token");
			Account a = m_World.AccountBySession(sid) ?? m_World.AccountByToken(token);
			if (a != null)
				return a;
			lock (m_World.Lock)
			{
				bool replaced = (sid != null && m_World.Replaced.ContainsKey(sid)) || (token != null && m_World.Replaced.ContainsKey(token));
				fail = replaced ? Answer.Rt(-2, "logged in elsewhere") : Answer.Rt(-1, "not logged in");
			}
			return null;
		}

		// ---------- character ----------

		// Cookie token=...: {rt, err, data: null (no character yet) or [character]} and the JSESSIONID cookie
		private Task GetMyPlayers(WebRequest req)
		{
			JsonObject fail;
			Account a = Auth(req, out fail);
			if (a == null)
				return Answer.Json(req.Context, fail);
			string sid = m_World.NewSession(a);
			JsonObject j = Answer.Rt(0);
			lock (m_World.Lock)
			{
				Character c = m_World.CharacterOf(a);
				j["data"] = c == null ? null : new JsonArray(CharacterData(c));
			}
			return Answer.Json(req.Context, j, "JSESSIONID=" + sid + "; Path=/");
		}

		// Cookie JSESSIONID=...: makes the account's character
		private Task NewPlayer(WebRequest req)
		{
			JsonObject fail;
			Account a = Auth(req, out fail);
			if (a == null)
				return Answer.Json(req.Context, fail);
			JsonObject j;
			lock (m_World.Lock)
			{
				if (m_World.CharacterOf(a) != null)
				{
					j = Answer.Rt(1, "character exists");
				}
				else
				{
					Character c = m_World.NewCharacter(a);
					j = Answer.Rt(0);
					j["data"] = new JsonArray(CharacterData(c));
				}
			}
			return Answer.Json(req.Context, j);
		}

		// data[0] of getmyplayers/newplayer: every field StateLogin reads
		private JsonObject CharacterData(Character c)
		{
			JsonObject shop = new JsonObject();
			foreach (KeyValuePair<int, long> kv in c.ShopItems)
				shop[kv.Key.ToString()] = kv.Value;
			// the bag: expendable items only (heads and frames come with getitems)
			JsonObject items = new JsonObject();
			foreach (KeyValuePair<int, int> kv in c.Items.Where(kv => kv.Key >= StaticInt.item2ID).OrderBy(kv => kv.Key))
				items[kv.Key.ToString()] = kv.Value;
			JsonObject data = new JsonObject
			{
				["CreateTime"] = c.CreateTime,
				["pid"] = c.Pid,
				["name"] = c.Name,
				["Icon"] = c.Icon,
				["Border"] = c.Border,
				["Coin"] = c.Coin,
				["Diamond"] = c.Diamond,
				["Star"] = c.Star,
				["ShopItems"] = shop,
				["Items"] = items,
				["ChatIgnore"] = Answer.Ints(c.ChatIgnore),
				["SignFlag"] = m_World.SignFlagNow(c),
				["ServerFlag"] = c.ServerFlag,
				["SignBox"] = m_World.SignBoxNow(c),
				["ConfigFlag"] = c.ConfigFlag,
				["BattleUrl"] = c.BattleUrl ?? string.Empty,
			};
			int skin = m_World.BattleSkinId(c);
			if (skin != 0)
				data["SkinID"] = skin;
			return data;
		}

		// TutorialManager / settings: flag=<bits>
		private JsonNode SetConfigFlag(WebRequest req, Account a, Character c)
		{
			int flag;
			if (!int.TryParse(req.Get("flag"), out flag))
				return Answer.Rt(1, "bad flag");
			c.ConfigFlag = flag;
			return Answer.Rt(0);
		}

		// ---------- profile ----------

		// GET: myself; POST id=<pid>: anyone. {rt, BaseInfo, IsBan}; an empty body for no such player
		private JsonNode GetGeneralInfo(WebRequest req, Account a, Character me)
		{
			Character c = me;
			if (req.Has("id"))
				c = m_World.FindCharacter(req.GetInt("id", -1));
			if (c == null)
				return null;
			JsonArray pets = new JsonArray();
			foreach (KeyValuePair<int, PetState> kv in c.Pets.OrderBy(kv => kv.Key))
				pets.Add(new JsonObject { ["ID"] = kv.Key, ["SkinChoice"] = kv.Value.SkinChoice, ["AllSkins"] = kv.Value.AllSkins });
			JsonObject info = new JsonObject
			{
				["ID"] = c.Pid,
				["Name"] = c.Name,
				["Icon"] = c.Icon,
				["Border"] = c.Border,
				["Head"] = c.Icon,
				["Frame"] = c.Border,
				["Star"] = c.Star,
				["TotalGame"] = c.TotalGame,
				["TotalEat"] = c.TotalEat,
				["TotalBeEaten"] = c.TotalBeEaten,
				["TopSinglePoint"] = c.TopSinglePoint,
				["TopTeamPoint"] = c.TopTeamPoint,
				["TopEndlessPoint"] = c.TopEndlessPoint,
				["PopularPet"] = c.PopularPet,
				["BattlePet"] = c.BattlePet,
				["Coin"] = c.Coin,
				["Diamond"] = c.Diamond,
				["Location"] = c.Location,
				["Desc"] = c.Desc,
				["Pets"] = pets,
			};
			JsonObject j = Answer.Rt(0);
			j["BaseInfo"] = info;
			j["IsBan"] = me.Bans.ContainsKey(c.Pid) ? 1 : 0;
			return j;
		}

		// {rt, Items: {"<id>": count}}: heads, frames and bag items
		private JsonNode GetItems(WebRequest req, Account a, Character c)
		{
			JsonObject items = new JsonObject();
			foreach (KeyValuePair<int, int> kv in c.Items.OrderBy(kv => kv.Key))
				items[kv.Key.ToString()] = kv.Value;
			JsonObject j = Answer.Rt(0);
			j["Items"] = items;
			return j;
		}

		// ---------- main city ----------

		// the match week of the world, and the server's time (all ms)
		private JsonNode GetMatchTime(WebRequest req, Account a, Character c)
		{
			MatchSchedule m = m_World.Match;
			JsonObject j = Answer.Rt(0);
			j["EnrollBegin"] = World.ToMs(m.EnrollBegin);
			j["EnrollEnd"] = World.ToMs(m.EnrollEnd);
			j["YXSBegin"] = World.ToMs(m.YXSBegin);
			j["YXSEnd"] = World.ToMs(m.YXSEnd);
			j["ZBSBegin"] = World.ToMs(m.ZBSBegin);
			j["ZBSMatchEnd"] = World.ToMs(m.ZBSMatchEnd);
			j["TotalBegin"] = World.ToMs(m.TotalBegin);
			j["TotalMatchEnd"] = World.ToMs(m.TotalMatchEnd);
			j["ServerTime"] = m_World.NowMs;
			return j;
		}

		// the super gift on offer: {rt, TicketReward (0 = none), PeriodTime (ms left), Ticket}
		private JsonNode TicketRewardInfo(WebRequest req, Account a, Character c)
		{
			long left = c.TicketReward == 0 ? 0 : c.TicketRewardEnd - m_World.NowMs;
			if (left <= 0)
				left = 0;
			JsonObject j = Answer.Rt(0);
			j["TicketReward"] = left > 0 ? c.TicketReward : 0;
			j["PeriodTime"] = (int)Math.Min(left, int.MaxValue);
			j["Ticket"] = c.Ticket;
			return j;
		}

		// daily tasks and seven-day goals: {rt, Missions: [{MissionID, State, Schedule}]}
		private JsonNode GetMissions(WebRequest req, Account a, Character c)
		{
			m_World.NewMissionDay(c);
			JsonArray missions = new JsonArray();
			foreach (MissionRow row in m_World.Data.Missions)
			{
				MissionState s;
				if (!c.Missions.TryGetValue(row.Id, out s))
				{
					s = new MissionState();
					c.Missions[row.Id] = s;
				}
				missions.Add(new JsonObject { ["MissionID"] = row.Id, ["State"] = s.State, ["Schedule"] = s.Schedule });
			}
			JsonObject j = Answer.Rt(0);
			j["Missions"] = missions;
			return j;
		}

		// PVE chests: {rt, NewGrade, ChestReward: [taken ids], ChestCount: {"<chest>": battles}}
		private JsonNode PrepareBattle(WebRequest req, Account a, Character c)
		{
			JsonObject counts = new JsonObject();
			foreach (KeyValuePair<int, int> kv in c.ChestCount)
				counts[kv.Key.ToString()] = kv.Value;
			JsonObject j = Answer.Rt(0);
			j["NewGrade"] = 0;
			j["ChestReward"] = Answer.Ints(c.ChestReward);
			j["ChestCount"] = counts;
			return j;
		}

		// ---------- screens opened from the city ----------

		// {rt, BuyItems: {"<id>": expiry ms | -1}, UsedItems: [id], ShopItems: [config rows on sale]}
		private JsonNode GetShopItem(WebRequest req, Account a, Character c)
		{
			JsonObject bought = new JsonObject();
			foreach (KeyValuePair<int, long> kv in c.ShopItems)
				bought[kv.Key.ToString()] = kv.Value;
			JsonArray onSale = new JsonArray();
			foreach (ItemRow row in m_World.Data.Items)
				onSale.Add(new JsonObject { ["Id"] = row.Id, ["Price"] = row.Price, ["Type"] = row.Type, ["Time"] = -1, ["Cost_type"] = row.CostType, ["Effect"] = row.Effect, ["Icon"] = row.Icon, ["Name"] = row.Name });
			JsonObject j = Answer.Rt(0);
			j["BuyItems"] = bought;
			j["UsedItems"] = Answer.Ints(c.UsedItems);
			j["ShopItems"] = onSale;
			return j;
		}

		private int StateOf(Character c)
		{
			return c.InBattle ? 2 : (c.Online ? 1 : 0);
		}

		private bool Follows(Character who, Character whom)
		{
			return who.Attentions.Contains(whom.Pid);
		}

		private IEnumerable<Character> FansOf(Character c)
		{
			return m_World.Characters.Values.Where(o => o.Pid != c.Pid && o.Attentions.Contains(c.Pid));
		}

		public JsonObject FriendInfo(Character me, Character o)
		{
			return new JsonObject
			{
				["ID"] = o.Pid,
				["Name"] = o.Name,
				["Star"] = o.Star,
				["BattleTime"] = 0,
				["BattleRank"] = 0,
				["Icon"] = o.Icon,
				["Border"] = o.Border,
				["State"] = StateOf(o),
				["Area"] = o.Location,
				["Attentions"] = o.Attentions.Count,
				["Fans"] = FansOf(o).Count(),
				["EachOther"] = Follows(me, o) && Follows(o, me) ? 1 : 0,
			};
		}

		// type 0 followed (bfans=1: mutual only), 1 fans, 2 blocked; offset pages of 8;
		// order 1 online first, 2 by stars, 3 by how many they follow, 4 by their fans
		private JsonNode GetSocialList(WebRequest req, Account a, Character c)
		{
			int type = req.GetInt("type");
			int offset = Math.Max(0, req.GetInt("offset"));
			int order = req.GetInt("order");

			List<Character> attentions = c.Attentions.Select(id => m_World.FindCharacter(id)).Where(o => o != null).ToList();
			List<Character> fans = FansOf(c).ToList();
			List<Character> eachOther = attentions.Where(o => Follows(o, c)).ToList();

			List<Character> list = type == 1 ? fans : (req.GetInt("bfans") == 1 ? eachOther : attentions);
			if (order == 1)
				list = list.OrderBy(o => StateOf(o) == 1 ? 0 : (StateOf(o) == 0 ? 2 : 1)).ToList();
			else if (order == 2)
				list = list.OrderByDescending(o => o.Star).ToList();
			else if (order == 3)
				list = list.OrderByDescending(o => o.Attentions.Count).ToList();
			else if (order == 4)
				list = list.OrderByDescending(o => FansOf(o).Count()).ToList();

			JsonArray page = new JsonArray();
			JsonArray bans = new JsonArray();
			if (type == 2)
			{
				foreach (KeyValuePair<int, long> kv in c.Bans.Skip(offset).Take(FriendPageSize))
				{
					Character o = m_World.FindCharacter(kv.Key);
					if (o != null)
						bans.Add(new JsonObject { ["ID"] = o.Pid, ["Name"] = o.Name, ["Bantime"] = kv.Value, ["Icon"] = o.Icon, ["Border"] = o.Border });
				}
			}
			else
			{
				foreach (Character o in list.Skip(offset).Take(FriendPageSize))
					page.Add(FriendInfo(c, o));
			}

			JsonObject j = Answer.Rt(0);
			j["AttentionCount"] = attentions.Count;
			j["FansCount"] = fans.Count;
			j["BansCount"] = c.Bans.Count;
			j["EachOtherCount"] = eachOther.Count;
			j["Attentions"] = type == 0 ? page : new JsonArray();
			j["Fans"] = type == 1 ? page : new JsonArray();
			j["Bans"] = bans;
			return j;
		}

		// my private chats: {rt, ChatFlag: [partners with unread], ChatTop: [ids], ChatList: [one row per message]}
		// Type SELF = I sent it, OTHER = the partner did; ID and Name are the partner's, Head and Frame the writer's
		private JsonNode GetChatList(WebRequest req, Account a, Character c)
		{
			JsonArray list = new JsonArray();
			foreach (ChatMessage m in m_World.Chats)
			{
				if ((m.From != c.Pid && m.To != c.Pid) || c.HiddenChats.Contains(m))
					continue;
				bool mine = m.From == c.Pid;
				Character partner = m_World.FindCharacter(mine ? m.To : m.From);
				if (partner == null)
					continue;
				Character author = mine ? c : partner;
				list.Add(new JsonObject
				{
					["ID"] = partner.Pid,
					["Name"] = partner.Name,
					["Head"] = author.Icon,
					["Frame"] = author.Border,
					["time"] = m.Time,
					["Type"] = (int)(mine ? ChatInfo.ChatType.SELF : ChatInfo.ChatType.OTHER),
					["Content"] = m.Content,
				});
			}
			JsonObject j = Answer.Rt(0);
			j["ChatFlag"] = Answer.Ints(c.ChatFlags.OrderBy(id => id));
			j["ChatTop"] = Answer.Ints(c.ChatTop);
			j["ChatList"] = list;
			return j;
		}

		// id=["1","2",...]: {rt, State: [0 offline, 1 online, 2 in battle]} in the same order
		private JsonNode GetStateInfo(WebRequest req, Account a, Character c)
		{
			JsonArray states = new JsonArray();
			string ids = req.Get("id");
			foreach (string part in ids.Trim('[', ']').Split(','))
			{
				string s = part.Trim().Trim('"');
				if (s.Length == 0)
					continue;
				int pid;
				Character o = int.TryParse(s, out pid) ? m_World.FindCharacter(pid) : null;
				states.Add(o == null ? 0 : StateOf(o));
			}
			JsonObject j = Answer.Rt(0);
			j["State"] = states;
			return j;
		}

		// type=<board>: 0 stars, 1 games, 2 solo best, 3 team best, 4 item best, 5 fans, 6 match (best knock-out points)
		private JsonNode GetRankList(WebRequest req, Account a, Character c)
		{
			int type = req.GetInt("type");
			Func<Character, int> score = o =>
			{
				switch (type)
				{
					case 1: return o.TotalGame;
					case 2: return o.TopSinglePoint;
					case 3: return o.TopTeamPoint;
					case 4: return o.TopEndlessPoint;
					case 5: return FansOf(o).Count();
					case 6: return o.MatchScore;
					default: return o.Star;
				}
			};
			List<Character> ranked = m_World.Characters.Values.OrderByDescending(score).ThenBy(o => o.Pid).ToList();
			JsonArray list = new JsonArray();
			foreach (Character o in ranked.Take(50))
			{
				PetState pet;
				o.Pets.TryGetValue(o.BattlePet, out pet);
				list.Add(new JsonObject
				{
					["ID"] = o.Pid,
					["Name"] = o.Name,
					["Icon"] = o.Icon,
					["Border"] = o.Border,
					["Score"] = score(o),
					["bFriend"] = c.Bans.ContainsKey(o.Pid) ? 2 : (Follows(c, o) ? 1 : 0),
					["Star"] = o.Star,
					["Halo"] = o.UsedItems.FirstOrDefault(id => id >= 1000 && id < 2000),
					["Trail"] = o.UsedItems.FirstOrDefault(id => id >= 2000 && id < 3000),
					["Bullet"] = o.UsedItems.FirstOrDefault(id => id >= 3000 && id < 4000),
					["Pet"] = o.BattlePet,
					["Skin"] = pet == null ? 0 : pet.SkinChoice,
					["Desc"] = o.Desc,
					["Area"] = o.Location ?? string.Empty,
				});
			}
			JsonObject j = Answer.Rt(0);
			j["SelfRank"] = ranked.IndexOf(c) + 1;
			j["SelfScore"] = score(c);
			j["RankList"] = list;
			return j;
		}

		// item battle: {rt, SlotCount (2..4), BattleItem: [prop ids]}
		private JsonNode ItemBattleInfo(WebRequest req, Account a, Character c)
		{
			JsonObject j = Answer.Rt(0);
			j["SlotCount"] = c.SlotCount;
			j["BattleItem"] = Answer.Ints(c.BattleItems);
			return j;
		}

		// match notice: rt 0 signed up, 1 not; Type, Begin, End, ServerTime
		private JsonNode OpenMatchDlg(WebRequest req, Account a, Character c)
		{
			MatchSchedule m = m_World.Match;
			JsonObject j = Answer.Rt(c.MatchEnrolled ? 0 : 1);
			j["Type"] = MatchPhase(m_World.Now);
			j["Begin"] = World.ToMs(m.TotalBegin);
			j["End"] = World.ToMs(m.TotalMatchEnd);
			j["ServerTime"] = m_World.NowMs;
			return j;
		}

		// 0 before, 1 enrolling, 2 knock-out, 3 final, 4 over
		private int MatchPhase(DateTime now)
		{
			MatchSchedule m = m_World.Match;
			if (now < m.EnrollBegin)
				return 0;
			if (now < m.YXSBegin)
				return 1;
			if (now < m.ZBSBegin)
				return 2;
			if (now <= m.ZBSMatchEnd)
				return 3;
			return 4;
		}

		// {rt, Rank: [knock-out, final, total], Award: [1 = taken]}
		private JsonNode GetMatchRank(WebRequest req, Account a, Character c)
		{
			JsonObject j = Answer.Rt(0);
			j["Rank"] = Answer.Ints(c.MatchRank);
			j["Award"] = Answer.Ints(c.MatchAward);
			return j;
		}

		// the Leon-doll activity: {rt, Count (dolls left), GetCount (mine)}
		private JsonNode LionRemain(WebRequest req, Account a, Character c)
		{
			JsonObject j = Answer.Rt(0);
			j["Count"] = m_World.LionDolls;
			j["GetCount"] = c.LionDolls;
			return j;
		}
	}
}
