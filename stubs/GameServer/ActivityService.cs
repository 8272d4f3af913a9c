// Stand-in for the game's servers: the town server's sign-in, daily tasks, activities and bag answers, from the world.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public partial class Character
	{
		public int MissionDay;                                  // yyyymmdd the daily tasks count for (0 = not yet)
		public HashSet<int> SpringAwards = new HashSet<int>();  // spring exchanges taken
		public string LionPhone;                                // where the Leon doll goes
	}

	public partial class World
	{
		public static int DayKey(DateTime t)
		{
			DateTime local = t.ToLocalTime();
			return local.Year * 10000 + local.Month * 100 + local.Day;
		}

		// a new day starts the daily tasks over; the seven-day goals stay
		public void NewMissionDay(Character c)
		{
			int today = DayKey(Now);
			if (c.MissionDay != 0 && c.MissionDay != today)
			{
				foreach (MissionRow row in Data.Missions)
				{
					if (row.TypeId != 2)
						c.Missions[row.Id] = new MissionState();
				}
			}
			c.MissionDay = today;
		}

		// the day of the seven-day goals: 1 on the day the character was made
		public int DaysSinceCreate(Character c)
		{
			DateTime made = DateTimeOffset.FromUnixTimeMilliseconds(c.CreateTime).UtcDateTime.ToLocalTime().Date;
			return 1 + (Now.ToLocalTime().Date - made).Days;
		}

		// moves the character's unfinished tasks of that type on by n, up to their param1, then done;
		// a seven-day goal counts from its day on
		public void AdvanceMissions(Character c, int type, int n)
		{
			if (n <= 0)
				return;
			NewMissionDay(c);
			int day = DaysSinceCreate(c);
			foreach (MissionRow m in Data.Missions)
			{
				if (m.Type != type || m.TypeId == 2 && m.Day > day)
					continue;
				MissionState s;
				if (!c.Missions.TryGetValue(m.Id, out s))
				{
					s = new MissionState();
					c.Missions[m.Id] = s;
				}
				if (s.State != 1)
					continue;
				int goal = Math.Max(1, m.Param1);
				s.Schedule += Math.Min(n, goal - s.Schedule);
				if (s.Schedule >= goal)
					s.State = 2;
			}
		}

		// a settled battle moves the tasks by type: 1 ranked battles, 2 team battles, 10 item battles,
		// 3 food eaten, 11 battles won (first place, or the first team of a team battle)
		public void CountBattle(Character c, BattleRoom room, Fighter f, int rank)
		{
			if (room.Type == 0 || room.Type == 3)
				AdvanceMissions(c, 1, 1);
			else if (room.Type == 1)
				AdvanceMissions(c, 2, 1);
			else if (room.Type == 2)
				AdvanceMissions(c, 10, 1);
			AdvanceMissions(c, 3, f.FoodEaten);
			bool won = room.Type == 1 ? room.Teams()[0].ID == f.TeamID : rank == 1;
			if (won)
				AdvanceMissions(c, 11, 1);
		}

		// gives a reward by its id range: gold/diamond packs, items, pets, heads, frames, bag items
		public void GiveReward(Character c, int id, int count)
		{
			if (id == 0 || count <= 0)
				return;
			if (id == 50012)
				c.Coin += count;
			else if (id == 50013)
				c.Diamond += count;
			else if (id < StaticInt.PetID)
				c.ShopItems[id] = -1;
			else if (id < StaticInt.HeadID)
				GivePet(c, id);
			else if (id < StaticInt.propID)
				c.Items[id] = 1;
			else
			{
				int have;
				c.Items.TryGetValue(id, out have);
				c.Items[id] = have + count;
			}
		}

		public int BagCount(Character c, int id)
		{
			int n;
			return c.Items.TryGetValue(id, out n) ? n : 0;
		}

		public void TakeBagItem(Character c, int id, int count)
		{
			int left = BagCount(c, id) - count;
			if (left > 0)
				c.Items[id] = left;
			else
				c.Items.Remove(id);
		}
	}

	public class SignDayRow
	{
		public int Month;
		public int Day;
		public int Coin;
		public int Jewel;
		public int Special;
		public int SpecialCount;
		public List<int> Chest = new List<int>();
		public int ChestCount;
		public int Retroactive;    // diamonds a missed day costs
	}

	public class BagItemRow
	{
		public int Id;
		public int SellType;       // 1 gold, 2 diamonds
		public int SellPrice;
	}

	public class ExchangeRow
	{
		public int Id;             // 1xx spring exchange, 2xx Leon doll
		public List<int> Items = new List<int>();
		public int Reward;
		public int Number;
		public bool Reset;         // may be taken again
	}

	public class ActivityService
	{
		// the spring festival exchange runs these days (server time)
		public static readonly DateTime SpringBegin = new DateTime(2017, 1, 23);
		public static readonly DateTime SpringEnd = new DateTime(2017, 3, 1);

		private readonly World m_World;
		private readonly List<SignDayRow> m_SignDays = new List<SignDayRow>();
		private readonly Dictionary<int, BagItemRow> m_BagItems = new Dictionary<int, BagItemRow>();
		private readonly List<ExchangeRow> m_Exchanges = new List<ExchangeRow>();
		private int m_nFirstGold;
		private int m_nFirstDiamond;
		private List<int> m_FirstItems = new List<int>();
		private readonly Dictionary<int, List<int>> m_TaskItems = new Dictionary<int, List<int>>();   // task id -> reward items

		public static void Register(GameServer server)
		{
			ActivityService s = new ActivityService(server.World);
			TownService town = server.Town;
			town.Route("/game/town/signin", s.Signin);
			town.Route("/game/town/resignin", s.Resignin);
			town.Route("/game/town/getsignbox", s.GetSignBox);
			town.Route("/game/town/missionreward", s.MissionReward);
			town.Route("/game/town/sevendayaward", s.SevenDayAward);
			town.Route("/game/town/firstrechargeaward", s.FirstRechargeAward);
			town.Route("/game/town/springaward", s.SpringAward);
			town.Route("/game/town/getbuicklion", s.GetBuickLion);
			town.Route("/game/town/sellitem", s.SellItem);
		}

		public ActivityService(World world)
		{
			m_World = world;
			string folder = world.Data.Folder;
			foreach (JsonElement row in Rows(folder, "RewardDaily.json"))
			{
				m_SignDays.Add(new SignDayRow
				{
					Month = Int(row, "Month"),
					Day = Int(row, "Day"),
					Coin = Int(row, "Coin_Count"),
					Jewel = Int(row, "Jewel_Count"),
					Special = Int(row, "Special_Reward"),
					SpecialCount = Int(row, "Special_Count"),
					Chest = Ints(row, "Reward_Cheast"),
					ChestCount = Int(row, "Cheast_Count"),
					Retroactive = Int(row, "Retroactive"),
				});
			}
			foreach (JsonElement row in Rows(folder, "Item2.json"))
			{
				BagItemRow item = new BagItemRow { Id = Int(row, "item_id"), SellType = Int(row, "sell_type"), SellPrice = Int(row, "sell_price") };
				m_BagItems[item.Id] = item;
			}
			foreach (JsonElement row in Rows(folder, "DailyTask.json"))
				m_TaskItems[Int(row, "id")] = Ints(row, "item");
			foreach (JsonElement row in Rows(folder, "Firstcharge.json"))
			{
				m_nFirstGold = Int(row, "Dimensity");
				m_nFirstDiamond = Int(row, "Crystal");
				m_FirstItems = Ints(row, "item");
				break;
			}
			foreach (JsonElement row in Rows(folder, "Newyear_reward.json"))
			{
				m_Exchanges.Add(new ExchangeRow
				{
					Id = Int(row, "id"),
					Items = Ints(row, "item2"),
					Reward = Int(row, "item_reward"),
					Number = Int(row, "number"),
					Reset = Int(row, "reset") != 0,
				});
			}
		}

		// ---------- sign-in ----------

		private List<SignDayRow> MonthRows()
		{
			int month = m_World.Now.ToLocalTime().Month;
			return m_SignDays.Where(r => r.Month == month).OrderBy(r => r.Day).ToList();
		}

		// a new month starts the calendar empty
		private void StartSignMonth(Character c)
		{
			int key = m_World.MonthKey(m_World.Now);
			if (c.SignMonth != key)
			{
				c.SignMonth = key;
				c.SignFlag = 0;
				c.SignBox = 0;
			}
		}

		// a day's reward; gold and diamonds are worth more to Obbelor VIPs (x1.5, x2, x2.5 by tier)
		private void GiveDay(Character c, SignDayRow row)
		{
			float times = c.ObbelorType >= 1 && c.ObbelorType <= 3 ? 1f + c.ObbelorType * 0.5f : 1f;
			c.Coin += (int)(row.Coin * times);
			c.Diamond += (int)(row.Jewel * times);
			m_World.GiveReward(c, row.Special, row.SpecialCount);
		}

		// id=<day>: today only, once; the day's reward, and a sign-in for the sign-in tasks
		private JsonNode Signin(WebRequest req, Account a, Character c)
		{
			StartSignMonth(c);
			int day = req.GetInt("id");
			SignDayRow row = MonthRows().FirstOrDefault(r => r.Day == day);
			if (row == null || day != m_World.Now.ToLocalTime().Day)
				return Answer.Rt(2, "not today");
			if ((c.SignFlag >> day & 1) != 0)
				return Answer.Rt(1, "signed already");
			c.SignFlag |= 1 << day;
			GiveDay(c, row);

			m_World.AdvanceMissions(c, 9, 1);
			return Answer.Rt(0);
		}

		// date=<day>: a missed day of this month, for its diamonds
		private JsonNode Resignin(WebRequest req, Account a, Character c)
		{
			StartSignMonth(c);
			int day = req.GetInt("date");
			SignDayRow row = MonthRows().FirstOrDefault(r => r.Day == day);
			if (row == null || day >= m_World.Now.ToLocalTime().Day)
				return Answer.Rt(2, "not a missed day");
			if ((c.SignFlag >> day & 1) != 0)
				return Answer.Rt(1, "signed already");
			if (c.Diamond < row.Retroactive)
				return Answer.Rt(3, "not enough diamonds");
			c.Diamond -= row.Retroactive;
			c.SignFlag |= 1 << day;
			GiveDay(c, row);
			return Answer.Rt(0);
		}

		// day=<box day>: the chest of that many signed days, once
		private JsonNode GetSignBox(WebRequest req, Account a, Character c)
		{
			StartSignMonth(c);
			int day = req.GetInt("day");
			List<SignDayRow> boxes = MonthRows().Where(r => r.Chest.Count > 0 && r.Chest[0] != 0).Take(3).ToList();
			int index = boxes.FindIndex(r => r.Day == day);
			if (index < 0)
				return Answer.Rt(2, "no such chest");
			if ((c.SignBox >> index & 1) != 0)
				return Answer.Rt(1, "taken already");
			int signed = 0;
			for (int d = 1; d <= 31; ++d)
				signed += c.SignFlag >> d & 1;
			if (signed < day)
				return Answer.Rt(3, "not enough days signed");
			c.SignBox |= 1 << index;
			foreach (int id in boxes[index].Chest)
				m_World.GiveReward(c, id, boxes[index].ChestCount);
			return Answer.Rt(0);
		}

		// ---------- tasks ----------

		// id=<task>: a done daily task's money and jewels, once; {rt, Coin, Diamond}
		private JsonNode MissionReward(WebRequest req, Account a, Character c)
		{
			m_World.NewMissionDay(c);
			int id = req.GetInt("id");
			MissionRow row = m_World.Data.Missions.FirstOrDefault(m => m.Id == id && m.TypeId != 2);
			MissionState s;
			if (row == null || !c.Missions.TryGetValue(id, out s))
				return Answer.Rt(2, "no such task");
			if (s.State != 2)
				return Answer.Rt(1, s.State == 3 ? "taken already" : "not done");
			s.State = 3;
			c.Coin += row.Money;
			c.Diamond += row.Jewel;
			JsonObject j = Answer.Rt(0);
			j["Coin"] = c.Coin;
			j["Diamond"] = c.Diamond;
			return j;
		}

		// day=<1..7>: that day's goals, all done, on or after that day, once
		private JsonNode SevenDayAward(WebRequest req, Account a, Character c)
		{
			int day = req.GetInt("day");
			List<MissionRow> rows = m_World.Data.Missions.Where(m => m.TypeId == 2 && m.Day == day).OrderBy(m => m.Id).ToList();
			if (rows.Count == 0)
				return Answer.Rt(2, "no such day");
			if (day > m_World.DaysSinceCreate(c))
				return Answer.Rt(4, "too early");
			List<MissionState> states = rows.Select(m => c.Missions.TryGetValue(m.Id, out MissionState s) ? s : null).ToList();
			if (states.Any(s => s != null && s.State == 3))
				return Answer.Rt(1, "taken already");
			if (states.Any(s => s == null || s.State != 2))
				return Answer.Rt(3, "not done");
			foreach (MissionState s in states)
				s.State = 3;
			c.Coin += rows[0].Money;
			c.Diamond += rows[0].Jewel;
			List<int> items;
			if (m_TaskItems.TryGetValue(rows[0].Id, out items))
			{
				foreach (int id in items)
					m_World.GiveReward(c, id, 1);
			}
			return Answer.Rt(0);
		}

		// ---------- activities ----------

		// the first top-up gift: after the first diamond purchase, once; {rt, Coin, Diamond}
		private JsonNode FirstRechargeAward(WebRequest req, Account a, Character c)
		{
			if ((c.ServerFlag >> 5 & 1) == 0)
				return Answer.Rt(3, "no top-up yet");
			if ((c.ServerFlag >> 7 & 1) != 0)
				return Answer.Rt(1, "taken already");
			c.ServerFlag |= 1 << 7;
			c.Coin += m_nFirstGold;
			c.Diamond += m_nFirstDiamond;
			foreach (int id in m_FirstItems)
				m_World.GiveReward(c, id, 1);
			JsonObject j = Answer.Rt(0);
			j["Coin"] = c.Coin;
			j["Diamond"] = c.Diamond;
			return j;
		}

		// id=<1xx>: one of each token for the reward, in the festival days; rt 1 taken, 3 tokens missing, 2 not now
		private JsonNode SpringAward(WebRequest req, Account a, Character c)
		{
			int id = req.GetInt("id");
			ExchangeRow row = m_Exchanges.FirstOrDefault(r => r.Id == id && r.Id / 100 == 1);
			if (row == null)
				return Answer.Rt(4, "no such exchange");
			DateTime now = m_World.Now.ToLocalTime();
			if (now < SpringBegin || now >= SpringEnd)
				return Answer.Rt(2, "not in the festival");
			if (!row.Reset && (c.SpringAwards.Contains(id) || c.Pets.ContainsKey(row.Reward)))
				return Answer.Rt(1, "taken already");
			if (row.Items.Any(item => m_World.BagCount(c, item) <= 0))
				return Answer.Rt(3, "tokens missing");
			foreach (int item in row.Items)
				m_World.TakeBagItem(c, item, 1);
			m_World.GiveReward(c, row.Reward, row.Number);
			c.SpringAwards.Add(id);
			return Answer.Rt(0);
		}

		// phoneno=<11 digits>: all the words for a Leon doll sent to that phone; rt 3 none left; {rt, Count}
		private JsonNode GetBuickLion(WebRequest req, Account a, Character c)
		{
			string phone = req.Get("phoneno");
			JsonObject j;
			List<int> words = m_Exchanges.Where(r => r.Id / 100 == 2).SelectMany(r => r.Items).ToList();
			if (phone.Length != 11 || phone[0] != '1' || !phone.All(char.IsDigit))
				j = Answer.Rt(2, "bad phone number");
			else if (m_World.LionDolls <= 0)
				j = Answer.Rt(3, "no dolls left");
			else if (words.Count == 0 || words.GroupBy(w => w).Any(g => m_World.BagCount(c, g.Key) < g.Count()))
				j = Answer.Rt(4, "words missing");
			else
			{
				foreach (int w in words)
					m_World.TakeBagItem(c, w, 1);
				m_World.LionDolls--;
				c.LionDolls++;
				c.LionPhone = phone;
				j = Answer.Rt(0);
			}
			j["Count"] = m_World.LionDolls;
			return j;
		}

		// ---------- bag ----------

		// id=<item>&count=<n>: sells n of a bag item for its price; {rt, Count (left), Coin, Diamond}
		private JsonNode SellItem(WebRequest req, Account a, Character c)
		{
			int id = req.GetInt("id");
			int count = req.GetInt("count");
			BagItemRow row;
			JsonObject j;
			if (!m_BagItems.TryGetValue(id, out row) || count <= 0 || m_World.BagCount(c, id) < count)
				j = Answer.Rt(1, "cannot sell");
			else
			{
				m_World.TakeBagItem(c, id, count);
				if (row.SellType == 2)
					c.Diamond += row.SellPrice * count;
				else
					c.Coin += row.SellPrice * count;
				j = Answer.Rt(0);
			}
			j["Count"] = m_World.BagCount(c, id);
			j["Coin"] = c.Coin;
			j["Diamond"] = c.Diamond;
			return j;
		}

		// ---------- config ----------

		private static readonly JsonDocumentOptions s_Options = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip,
		};

		private static List<JsonElement> Rows(string folder, string file)
		{
			List<JsonElement> rows = new List<JsonElement>();
			string path = Path.Combine(folder, file);
			if (!File.Exists(path))
				return rows;
			JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path), s_Options);
			if (doc.RootElement.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement row in doc.RootElement.EnumerateArray())
					if (row.ValueKind == JsonValueKind.Object)
						rows.Add(row);
			}
			return rows;
		}

		private static int Int(JsonElement row, string key)
		{
			JsonElement v;
			if (!row.TryGetProperty(key, out v))
				return 0;
			if (v.ValueKind == JsonValueKind.Number)
				return v.TryGetInt32(out int n) ? n : (int)v.GetDouble();
			if (v.ValueKind == JsonValueKind.String && int.TryParse(v.GetString(), out int m))
				return m;
			return 0;
		}

		private static List<int> Ints(JsonElement row, string key)
		{
			List<int> list = new List<int>();
			JsonElement v;
			if (row.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement e in v.EnumerateArray())
					if (e.ValueKind == JsonValueKind.Number)
						list.Add(e.GetInt32());
			}
			return list;
		}
	}
}
