// Stand-in for the game's servers: the shop, the top-up store and the gift screens (buy and equip shop items, gold for diamonds, super gift, gift codes, VIP and spring festival gifts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	// a row of Shop.json: Type 1 gold bought with value_1 diamonds (value_2 gold), Type 2 diamonds bought with money
	public class StoreRow
	{
		public int Id;
		public string ProductId;
		public int Type;
		public int Value1;
		public int Value2;
	}

	// what a super gift holds besides its pet (Props_spree.json)
	public class GiftRewardRow
	{
		public int Id;
		public int CoinMin;
		public int CoinMax;
		public int DiamondMin;
		public int DiamondMax;
	}

	// a VIP (Obbelor) tier of VIP_Obbelor.json
	public class VipRow
	{
		public int Id;
		public int Crystal;     // diamonds
		public int Dimensity;   // gold
		public int Pet;
		public int Skin1;
		public int Skin2;
	}

	// a gift code the world issued: what it gives, and who used it (0 = nobody yet)
	public class CdKey
	{
		public string Key;
		public int Coin;
		public int Diamond;
		public int Skin;
		public List<int> Items = new List<int>();
		public int UsedBy;
	}

	public partial class Character
	{
		public int ObbelorType;        // VIP tier of an Obbelor user: 0 none, 1..3
		public bool SpringGiftTaken;
	}

	public partial class World
	{
		public readonly Dictionary<string, CdKey> CdKeys = new Dictionary<string, CdKey>();
		public Random Rand = new Random();

		// the spring festival gift for Obbelor users: its pet, and when it ends
		public int SpringGiftPet = 10008;
		public DateTime SpringGiftEnd = DateTime.UtcNow.Date.AddDays(30);

		// a new gift code giving these; each code is redeemed once
		public string IssueCdKey(int coin, int diamond, int skin = 0, params int[] items)
		{
			lock (Lock)
			{
				string key;
				do
				{
					key = Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();
				}
				while (CdKeys.ContainsKey(key));
				CdKey k = new CdKey { Key = key, Coin = coin, Diamond = diamond, Skin = skin };
				k.Items.AddRange(items);
				CdKeys.Add(key, k);
				return key;
			}
		}

		// a pet the character gets (skin 0 comes with it)
		public void GivePet(Character c, int pet)
		{
			if (pet != 0 && !c.Pets.ContainsKey(pet))
				c.Pets[pet] = new PetState();
		}

		// a skin of the config's pet list: its pet gets the skin's bit (and comes with it when not owned)
		public void GiveSkin(Character c, int skin)
		{
			PetRow row = Data.Pets.FirstOrDefault(p => p.Skins.Contains(skin));
			if (row == null)
				return;
			GivePet(c, row.Id);
			c.Pets[row.Id].AllSkins |= 1 << row.Skins.IndexOf(skin);
		}
	}

	public class ShopService
	{
		// the id ranges of the shop's halo / trail / bullet items (StaticInt.ringID, traceID, bulletID, none)
		private static readonly int[] s_ItemRanges = { StaticInt.ringID, StaticInt.traceID, StaticInt.bulletID, StaticInt.none };

		private readonly World m_World;
		private readonly List<StoreRow> m_Store = new List<StoreRow>();
		private readonly List<GiftRewardRow> m_GiftRewards = new List<GiftRewardRow>();
		private readonly List<VipRow> m_Vip = new List<VipRow>();

		public static void Register(GameServer server)
		{
			ShopService shop = new ShopService(server.World);
			TownService town = server.Town;
			town.Route("/game/town/buyshopitem", shop.BuyShopItem);
			town.Route("/game/town/useshopitem", shop.UseShopItem);
			town.Route("/game/town/cointrade", shop.CoinTrade);
			town.Route("/game/town/getticketreward", shop.GetTicketReward);
			town.Route("/game/town/cdkeyaward", shop.CdKeyAward);
			town.Route("/game/town/getbiekereward", shop.GetBiekeReward);
			town.Route("/game/town/buickspring", shop.BuickSpring);
			// a first gift code a user can try
			server.World.IssueCdKey(500, 50, 0, 50001);
		}

		public ShopService(World world)
		{
			m_World = world;
			string folder = world.Data.Folder;
			foreach (JsonElement row in Rows(folder, "Shop.json"))
				m_Store.Add(new StoreRow { Id = Int(row, "Id"), ProductId = Str(row, "Product_id"), Type = Int(row, "Type"), Value1 = Int(row, "value_1"), Value2 = Int(row, "value_2") });
			foreach (JsonElement row in Rows(folder, "Props_spree.json"))
				m_GiftRewards.Add(new GiftRewardRow { Id = Int(row, "id"), CoinMin = Int(row, "Dimensity_min"), CoinMax = Int(row, "Dimensity_max"), DiamondMin = Int(row, "Crystal_min"), DiamondMax = Int(row, "Crystal_max") });
			foreach (JsonElement row in Rows(folder, "VIP_Obbelor.json"))
				m_Vip.Add(new VipRow { Id = Int(row, "Id"), Crystal = Int(row, "Crystal"), Dimensity = Int(row, "Dimensity"), Pet = Int(row, "Pet"), Skin1 = Int(row, "Skin_1"), Skin2 = Int(row, "Skin_2") });
		}

		// ---------- shop ----------

		private bool Owns(Character c, int id)
		{
			long until;
			return c.ShopItems.TryGetValue(id, out until) && (until == -1 || until > m_World.NowMs);
		}

		// id=<item>: rt 0 bought {Coin, Diamond, ID, Time}, 1 not on sale (or owned), 2 not enough gold / diamonds
		private JsonNode BuyShopItem(WebRequest req, Account a, Character c)
		{
			int id = req.GetInt("id");
			ItemRow row = m_World.Data.Items.FirstOrDefault(r => r.Id == id);
			if (row == null || row.Type < (int)ShopItemType.guanhuan || row.Type > (int)ShopItemType.zidan || Owns(c, id))
				return Answer.Rt(1, "not on sale");
			if (row.CostType == (int)EResourceType.DIAMOND)
			{
				if (c.Diamond < row.Price)
					return Answer.Rt(2, "not enough diamonds");
				c.Diamond -= row.Price;
			}
			else
			{
				if (c.Coin < row.Price)
					return Answer.Rt(2, "not enough gold");
				c.Coin -= row.Price;
			}
			c.ShopItems[id] = -1;
			JsonObject j = Answer.Rt(0);
			j["Coin"] = c.Coin;
			j["Diamond"] = c.Diamond;
			j["ID"] = id;
			j["Time"] = -1;
			return j;
		}

		// id=<owned item>: it replaces the equipped item of its kind; rt 0 {ID}, 1 not owned or expired
		private JsonNode UseShopItem(WebRequest req, Account a, Character c)
		{
			int id = req.GetInt("id");
			int kind = ItemKind(id);
			if (kind < 0 || !Owns(c, id))
				return Answer.Rt(1, "not owned");
			c.UsedItems.RemoveAll(used => ItemKind(used) == kind);
			c.UsedItems.Add(id);
			JsonObject j = Answer.Rt(0);
			j["ID"] = id;
			return j;
		}

		private static int ItemKind(int id)
		{
			for (int i = 0; i + 1 < s_ItemRanges.Length; ++i)
			{
				if (id >= s_ItemRanges[i] && id < s_ItemRanges[i + 1])
					return i;
			}
			return -1;
		}

		// ---------- top-up store ----------

		// id=<Shop.json Id of a gold row>: value_1 diamonds for value_2 gold; rt 0 {Coin, Diamond}, 1 not enough diamonds, 2 no such row
		private JsonNode CoinTrade(WebRequest req, Account a, Character c)
		{
			int id = req.GetInt("id");
			StoreRow row = m_Store.FirstOrDefault(r => r.Id == id && r.Type == (int)ShopDisplayType.DIMENSITY);
			JsonObject j;
			if (row == null)
				j = Answer.Rt(2, "no such product");
			else if (c.Diamond < row.Value1)
				j = Answer.Rt((int)Consts.CoinTradeReturnValue.CORR_NOTENOUGH_DIAMOND, "not enough diamonds");
			else
			{
				c.Diamond -= row.Value1;
				c.Coin += row.Value2;
				j = Answer.Rt((int)Consts.CoinTradeReturnValue.CORR_SUCC);
			}
			j["Coin"] = c.Coin;
			j["Diamond"] = c.Diamond;
			return j;
		}

		// ---------- super gift ----------

		// type=0 try luck with the tickets (the pet comes with the share of tickets the gift needs), type=1 buy it with
		// diamonds (the price less that share). Either way the gift's gold and diamonds come, the tickets are spent
		// and the offer ends. rt 0 {Diamond, Coin, Ticket, AddCoin, AddDiamond, Pet (0 = none)}, 1 no gift / no ticket, 2 not enough diamonds
		private JsonNode GetTicketReward(WebRequest req, Account a, Character c)
		{
			int type = req.GetInt("type", -1);
			GiftRow gift = c.TicketReward == 0 || c.TicketRewardEnd <= m_World.NowMs ? null : m_World.Data.Gifts.FirstOrDefault(g => g.Id == c.TicketReward);
			if (gift == null || (type != 0 && type != 1))
				return Answer.Rt(1, "no gift");

			int needed = Math.Max(1, gift.TicketNeeded);
			int percent = Math.Min(100, c.Ticket * 100 / needed);
			bool win;
			if (type == 0)
			{
				if (c.Ticket == 0)
					return Answer.Rt(1, "no ticket");
				win = percent >= 100 || m_World.Rand.Next(100) < percent;
			}
			else
			{
				int price = (gift.DiamondNeeded * (100 - percent) + 99) / 100;
				if (c.Diamond < price)
					return Answer.Rt(2, "not enough diamonds");
				c.Diamond -= price;
				win = true;
			}

			GiftRewardRow reward = m_GiftRewards.FirstOrDefault(r => r.Id == gift.Id) ?? new GiftRewardRow();
			int addCoin = Between(reward.CoinMin, reward.CoinMax);
			int addDiamond = Between(reward.DiamondMin, reward.DiamondMax);
			int pet = win && !c.Pets.ContainsKey(gift.PetId) ? gift.PetId : 0;
			c.Coin += addCoin;
			c.Diamond += addDiamond;
			c.Ticket -= Math.Min(c.Ticket, needed);
			m_World.GivePet(c, pet);
			c.TicketReward = 0;

			JsonObject j = Answer.Rt(0);
			j["Diamond"] = c.Diamond;
			j["Coin"] = c.Coin;
			j["Ticket"] = c.Ticket;
			j["AddCoin"] = addCoin;
			j["AddDiamond"] = addDiamond;
			j["Pet"] = pet;
			return j;
		}

		private int Between(int min, int max)
		{
			return max > min ? m_World.Rand.Next(min, max + 1) : min;
		}

		// ---------- gift code ----------

		// cdkey=<code>: rt ProtoErrorCode SUCCESS {Skin, Coin, Diamond, Items}, CDKEY_HAVE_USED, CDKEY_INVALID (empty or unknown)
		private JsonNode CdKeyAward(WebRequest req, Account a, Character c)
		{
			string code = req.Get("cdkey").Trim().ToUpperInvariant();
			CdKey key;
			if (code.Length == 0 || !m_World.CdKeys.TryGetValue(code, out key))
				return Answer.Rt((int)ProtoErrorCode.CDKEY_INVALID, "invalid code");
			if (key.UsedBy != 0)
				return Answer.Rt((int)ProtoErrorCode.CDKEY_HAVE_USED, "code used");

			key.UsedBy = c.Pid;
			c.Coin += key.Coin;
			c.Diamond += key.Diamond;
			if (key.Skin != 0)
				m_World.GiveSkin(c, key.Skin);
			foreach (int item in key.Items)
			{
				int count;
				c.Items.TryGetValue(item, out count);
				c.Items[item] = count + 1;
			}

			JsonObject j = Answer.Rt((int)ProtoErrorCode.SUCCESS);
			j["Skin"] = key.Skin;
			j["Coin"] = c.Coin;
			j["Diamond"] = c.Diamond;
			j["Items"] = Answer.Ints(key.Items);
			return j;
		}

		// ---------- Obbelor (VIP) gifts ----------

		// type=<tier-1>: a tier's reward, once, for a user of that tier or above, after the lower tiers; rt 0 {Diamond, Coin}, 1 refused
		private JsonNode GetBiekeReward(WebRequest req, Account a, Character c)
		{
			int t = req.GetInt("type", -1);
			VipRow row = m_Vip.FirstOrDefault(r => r.Id == t + 1);
			if (row == null || t < 0 || t > 2 || c.ObbelorType < row.Id)
				return Answer.Rt(1, "not a user of this tier");
			for (int i = 0; i <= t; ++i)
			{
				bool taken = (c.ServerFlag & (1 << i)) != 0;
				if (i < t ? !taken : taken)
					return Answer.Rt(1, i < t ? "lower tier not taken" : "taken");
			}
			c.ServerFlag |= 1 << t;
			c.Diamond += row.Crystal;
			c.Coin += row.Dimensity;
			m_World.GivePet(c, row.Pet);
			m_World.GiveSkin(c, row.Skin1);
			m_World.GiveSkin(c, row.Skin2);
			JsonObject j = Answer.Rt(0);
			j["Diamond"] = c.Diamond;
			j["Coin"] = c.Coin;
			return j;
		}

		// the spring festival gift of Obbelor users: rt 0 given, 1 not an Obbelor user, 2 taken, 3 over
		private JsonNode BuickSpring(WebRequest req, Account a, Character c)
		{
			if (c.ObbelorType == 0)
				return Answer.Rt(1, "not an Obbelor user");
			if (c.SpringGiftTaken)
				return Answer.Rt(2, "taken");
			if (m_World.Now > m_World.SpringGiftEnd)
				return Answer.Rt(3, "over");
			c.SpringGiftTaken = true;
			m_World.GivePet(c, m_World.SpringGiftPet);
			return Answer.Rt(0);
		}

		// ---------- config ----------

		private static List<JsonElement> Rows(string folder, string file)
		{
			List<JsonElement> rows = new List<JsonElement>();
			string path = Path.Combine(folder ?? string.Empty, file);
			if (!File.Exists(path))
				return rows;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				if (doc.RootElement.ValueKind == JsonValueKind.Array)
				{
					foreach (JsonElement row in doc.RootElement.EnumerateArray())
						rows.Add(row.Clone());
				}
			}
			return rows;
		}

		private static int Int(JsonElement row, string key)
		{
			JsonElement v;
			if (!row.TryGetProperty(key, out v) || v.ValueKind != JsonValueKind.Number)
				return 0;
			int n;
			return v.TryGetInt32(out n) ? n : (int)v.GetDouble();
		}

		private static string Str(JsonElement row, string key)
		{
			JsonElement v;
			return row.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : string.Empty;
		}
	}
}
