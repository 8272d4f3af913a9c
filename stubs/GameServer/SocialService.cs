// Stand-in for the game's servers: friends (follow, fans, blacklist, search), private-chat settings and the profile (name, bio, head and frame, location, battle pet, pet skins).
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
		// private-chat lines this player deleted from his own history
		public HashSet<ChatMessage> HiddenChats = new HashSet<ChatMessage>();
	}

	public class SocialService
	{
		private readonly GameServer m_Server;
		private readonly World m_World;
		private readonly Dictionary<int, int> m_SkinMoney = new Dictionary<int, int>();   // skin id -> price in coins
		private readonly List<Place> m_Places = new List<Place>();                       // ChinaLocation.json

		private class Place
		{
			public string Name;
			public bool IsCity;        // a city under the country: its children are districts
			public List<Place> Children = new List<Place>();
		}

		public static void Register(GameServer server)
		{
			new SocialService(server);
		}

		private SocialService(GameServer server)
		{
			m_Server = server;
			m_World = server.World;
			LoadConfig(m_World.Data.Folder);

			TownService town = server.Town;
			town.Route("/game/friend/addattention", AddAttention);
			town.Route("/game/friend/removeattention", RemoveAttention);
			town.Route("/game/friend/addban", AddBan);
			town.Route("/game/friend/removeban", RemoveBan);
			town.Route("/game/friend/searchplayer", SearchPlayer);
			town.Route("/game/friend/searchinfriend", SearchInFriend);
			town.Route("/game/friend/resetchatflag", ResetChatFlag);
			town.Route("/game/friend/setchattop", SetChatTop);
			town.Route("/game/friend/setchatignore", SetChatIgnore);
			town.Route("/game/friend/delchatlog", DelChatLog);
			town.Route("/game/town/setnickname", SetNickName);
			town.Route("/game/town/setdesc", SetDesc);
			town.Route("/game/town/setheadframe", SetHeadFrame);
			town.Route("/game/town/setlocation", SetLocation);
			town.Route("/game/town/setbattlepet", SetBattlePet);
			town.Route("/game/town/setpetskin", SetPetSkin);
			town.Route("/game/town/buypetskin", BuyPetSkin);
		}

		// ---------- friends ----------

		private Character Other(WebRequest req)
		{
			return m_World.FindCharacter(req.GetInt("id", -1));
		}

		private static bool Blocked(Character a, Character b)
		{
			return a.Bans.ContainsKey(b.Pid) || b.Bans.ContainsKey(a.Pid);
		}

		// id=<pid>: rt 0 followed (or already), 1 no such player or myself, 2 one of us blocked the other.
		// The followed player gets the new-fans red dot on his chat socket.
		private JsonNode AddAttention(WebRequest req, Account a, Character c)
		{
			Character o = Other(req);
			if (o == null || o.Pid == c.Pid)
				return Answer.Rt(1, "no such player");
			if (Blocked(c, o))
				return Answer.Rt(2, "blocked");
			if (c.Attentions.Add(o.Pid))
			{
				int fans = m_World.Characters.Values.Count(f => f.Attentions.Contains(o.Pid));
				ProtoLib.ByteBuffer b = ProtoLib.ByteBuffer.Allocate(12);
				b.WriteInt((int)ProtoLib.MessageID.S2C_RED_POINT_NOTIFY);
				b.WriteInt(0);
				b.WriteInt(fans);
				m_Server.Chat.Push(o.Pid, b.ToArray());
			}
			return Answer.Rt(0);
		}

		// id=<pid>: rt 0, 1 when I did not follow him
		private JsonNode RemoveAttention(WebRequest req, Account a, Character c)
		{
			Character o = Other(req);
			if (o == null || !c.Attentions.Remove(o.Pid))
				return Answer.Rt(1, "not followed");
			return Answer.Rt(0);
		}

		// id=<pid>: blocks him; neither follows the other any more
		private JsonNode AddBan(WebRequest req, Account a, Character c)
		{
			Character o = Other(req);
			if (o == null || o.Pid == c.Pid)
				return Answer.Rt(1, "no such player");
			if (!c.Bans.ContainsKey(o.Pid))
				c.Bans[o.Pid] = m_World.NowMs;
			c.Attentions.Remove(o.Pid);
			o.Attentions.Remove(c.Pid);
			return Answer.Rt(0);
		}

		private JsonNode RemoveBan(WebRequest req, Account a, Character c)
		{
			Character o = Other(req);
			if (o == null || !c.Bans.Remove(o.Pid))
				return Answer.Rt(1, "not blocked");
			return Answer.Rt(0);
		}

		// id=<pid>: {rt, IsFriend (0 none, 1 I follow him, 2 I blocked him), IsFans (1 we follow each other), PlayerInfo}
		private JsonNode SearchPlayer(WebRequest req, Account a, Character c)
		{
			Character o = Other(req);
			if (o == null)
				return Answer.Rt(1, "no such player");
			bool follow = c.Attentions.Contains(o.Pid);
			JsonObject j = Answer.Rt(0);
			j["IsFriend"] = c.Bans.ContainsKey(o.Pid) ? 2 : (follow ? 1 : 0);
			j["IsFans"] = follow && o.Attentions.Contains(c.Pid) ? 1 : 0;
			j["PlayerInfo"] = new JsonObject { ["ID"] = o.Pid, ["Name"] = o.Name, ["Icon"] = o.Icon, ["Border"] = o.Border };
			return j;
		}

		// id=<pid>&type=0 followed|1 fans|2 blocked: {rt, PlayerInfo} when he is in that list of mine, else rt 1
		private JsonNode SearchInFriend(WebRequest req, Account a, Character c)
		{
			Character o = Other(req);
			int type = req.GetInt("type");
			if (o != null && type == 2 && c.Bans.ContainsKey(o.Pid))
			{
				JsonObject ban = Answer.Rt(0);
				ban["PlayerInfo"] = new JsonObject { ["ID"] = o.Pid, ["Name"] = o.Name, ["Bantime"] = c.Bans[o.Pid], ["Icon"] = o.Icon, ["Border"] = o.Border };
				return ban;
			}
			bool inList = o != null && (type == 0 ? c.Attentions.Contains(o.Pid) : type == 1 && o.Attentions.Contains(c.Pid));
			if (!inList)
				return Answer.Rt(1, "not in the list");
			JsonObject j = Answer.Rt(0);
			j["PlayerInfo"] = m_Server.Town.FriendInfo(c, o);
			return j;
		}

		// ---------- private chat ----------

		// id=<partner>: his lines are read
		private JsonNode ResetChatFlag(WebRequest req, Account a, Character c)
		{
			c.ChatFlags.Remove(req.GetInt("id", -1));
			return Answer.Rt(0);
		}

		// id=["1","2"]: the pinned partners
		private JsonNode SetChatTop(WebRequest req, Account a, Character c)
		{
			c.ChatTop.Clear();
			c.ChatTop.AddRange(IdList(req.Get("id")));
			return Answer.Rt(0);
		}

		// id=["1","2"]: the partners whose lines raise no red dot
		private JsonNode SetChatIgnore(WebRequest req, Account a, Character c)
		{
			c.ChatIgnore.Clear();
			c.ChatIgnore.AddRange(IdList(req.Get("id")));
			foreach (int id in c.ChatIgnore)
				c.ChatFlags.Remove(id);
			return Answer.Rt(0);
		}

		// id=<partner>: my history with him goes (his stays)
		private JsonNode DelChatLog(WebRequest req, Account a, Character c)
		{
			int id = req.GetInt("id", -1);
			foreach (ChatMessage m in m_World.Chats)
			{
				if ((m.From == c.Pid && m.To == id) || (m.From == id && m.To == c.Pid))
					c.HiddenChats.Add(m);
			}
			c.ChatFlags.Remove(id);
			return Answer.Rt(0);
		}

		private static List<int> IdList(string json)
		{
			List<int> ids = new List<int>();
			foreach (string part in (json ?? string.Empty).Trim('[', ']').Split(','))
			{
				int id;
				if (int.TryParse(part.Trim().Trim('"'), out id) && !ids.Contains(id))
					ids.Add(id);
			}
			return ids;
		}

		// ---------- profile ----------

		// name=<nick>: rt 0, 1 empty, 2 another player has it
		private JsonNode SetNickName(WebRequest req, Account a, Character c)
		{
			string name = req.Get("name").Trim();
			if (name.Length == 0)
				return Answer.Rt(1, "empty name");
			Character same = m_World.FindCharacter(name);
			if (same != null && same.Pid != c.Pid)
				return Answer.Rt(2, "name taken");
			c.Name = name;
			return Answer.Rt(0);
		}

		// desc=<text>
		private JsonNode SetDesc(WebRequest req, Account a, Character c)
		{
			c.Desc = req.Get("desc");
			return Answer.Rt(0);
		}

		// icon=<head>&border=<frame>: both must be mine
		private JsonNode SetHeadFrame(WebRequest req, Account a, Character c)
		{
			int icon = req.GetInt("icon");
			int border = req.GetInt("border");
			if (!c.Items.ContainsKey(icon) || !c.Items.ContainsKey(border))
				return Answer.Rt(1, "not owned");
			c.Icon = icon;
			c.Border = border;
			return Answer.Rt(0);
		}

		// location=<province*10000 + city*100 + district> (-1 none): kept as the place's names
		private JsonNode SetLocation(WebRequest req, Account a, Character c)
		{
			int code = req.GetInt("location", -1);
			if (code < 0)
			{
				c.Location = null;
				return Answer.Rt(0);
			}
			string place = PlaceName(code);
			if (place == null)
				return Answer.Rt(1, "no such place");
			c.Location = place;
			return Answer.Rt(0);
		}

		private string PlaceName(int code)
		{
			int p = code / 10000, ci = code / 100 % 100, d = code % 100;
			if (p >= m_Places.Count)
				return null;
			Place province = m_Places[p];
			List<string> names = new List<string> { province.Name };
			List<Place> districts = province.Children;
			if (!province.IsCity)
			{
				if (ci >= province.Children.Count)
					return null;
				names.Add(province.Children[ci].Name);
				districts = province.Children[ci].Children;
			}
			if (d < districts.Count)
				names.Add(districts[d].Name);
			return string.Join(" ", names);
		}

		// id=<pet>: the pet must be mine
		private JsonNode SetBattlePet(WebRequest req, Account a, Character c)
		{
			int id = req.GetInt("id");
			if (!c.Pets.ContainsKey(id))
				return Answer.Rt(1, "pet not owned");
			c.BattlePet = id;
			return Answer.Rt(0);
		}

		// id=<pet>&skin=<index>: the skin must be mine
		private JsonNode SetPetSkin(WebRequest req, Account a, Character c)
		{
			PetState pet;
			int skin = req.GetInt("skin", -1);
			if (!c.Pets.TryGetValue(req.GetInt("id"), out pet) || skin < 0 || skin >= 32 || ((pet.AllSkins >> skin) & 1) == 0)
				return Answer.Rt(1, "skin not owned");
			pet.SkinChoice = skin;
			return Answer.Rt(0);
		}

		// id=<pet>&skin=<index>: rt 1 no such pet, 2 no such skin, 3 not enough coins, 4 pet not owned; Coin left
		private JsonNode BuyPetSkin(WebRequest req, Account a, Character c)
		{
			int id = req.GetInt("id");
			int skin = req.GetInt("skin", -1);
			PetRow row = m_World.Data.Pets.FirstOrDefault(r => r.Id == id);
			if (row == null)
				return Answer.Rt(1, "no such pet");
			if (skin < 0 || skin >= row.Skins.Count || skin >= 32)
				return Answer.Rt(2, "no such skin");
			PetState pet;
			if (!c.Pets.TryGetValue(id, out pet))
				return Answer.Rt(4, "pet not owned");
			if (((pet.AllSkins >> skin) & 1) == 0)
			{
				int money;
				m_SkinMoney.TryGetValue(row.Skins[skin], out money);
				if (c.Coin < money)
					return Answer.Rt(3, "not enough coins");
				c.Coin -= money;
				pet.AllSkins |= 1 << skin;
			}
			JsonObject j = Answer.Rt(0);
			j["Coin"] = c.Coin;
			return j;
		}

		// ---------- config ----------

		private void LoadConfig(string folder)
		{
			foreach (JsonElement row in Rows(folder, "Skin.json"))
			{
				JsonElement id, money;
				if (row.TryGetProperty("Id", out id) && row.TryGetProperty("Money", out money) && id.ValueKind == JsonValueKind.Number && money.ValueKind == JsonValueKind.Number)
					m_SkinMoney[id.GetInt32()] = money.GetInt32();
			}
			foreach (JsonElement row in Rows(folder, "ChinaLocation.json"))
				m_Places.Add(ReadPlace(row));
		}

		private static Place ReadPlace(JsonElement row)
		{
			Place p = new Place();
			JsonElement v;
			if (row.TryGetProperty("name", out v) && v.ValueKind == JsonValueKind.String)
				p.Name = v.GetString();
			p.IsCity = row.TryGetProperty("type", out v) && v.ValueKind == JsonValueKind.Number && v.GetInt32() == 0;
			if (row.TryGetProperty("sub", out v) && v.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement s in v.EnumerateArray())
					if (s.ValueKind == JsonValueKind.Object)
						p.Children.Add(ReadPlace(s));
			}
			return p;
		}

		private static List<JsonElement> Rows(string folder, string file)
		{
			List<JsonElement> rows = new List<JsonElement>();
			string path = Path.Combine(folder, file);
			if (!File.Exists(path))
				return rows;
			try
			{
				JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
				if (doc.RootElement.ValueKind == JsonValueKind.Array)
					foreach (JsonElement row in doc.RootElement.EnumerateArray())
						if (row.ValueKind == JsonValueKind.Object)
							rows.Add(row);
			}
			catch (JsonException e)
			{
				Console.Error.WriteLine("GameServer: cannot read " + path + ": " + e.Message);
			}
			return rows;
		}
	}
}
