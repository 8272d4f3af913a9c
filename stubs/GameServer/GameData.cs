// Stand-in for the game's servers: the part of the game's config data (src/Assets/StreamingAssets/Config) the servers need.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServerStandIn
{
	/// <summary>
	/// Load reads the game's JSON config files into lists of rows, from the folder given or else
	/// the one FindFolder picks: the Config folder under the base directory, else the first folder
	/// from there upward holding src/Assets/StreamingAssets/Config, else the first path anyway.
	/// Rows yields only the objects of a top-level array, and nothing for a missing file, another
	/// root or a JSON error, which it logs. Int and Str take numbers or strings and give the
	/// default for an absent key or other kind.
	/// </summary>
	public class PetRow
	{
		public int Id;
		public List<int> Skins = new List<int>();
	}

	public class MissionRow
	{
		public int Id;
		public int Type;        // what counts (param1/param2 say how much)
		public int Param1;
		public int TypeId;      // 2 = seven-day goal
		public int Day;         // 1..7 for the seven-day goals
		public int Money;
		public int Jewel;
	}

	public class GiftRow
	{
		public int Id;
		public int PetId;
		public int CountDown;   // seconds the gift stays on offer
		public int TicketNeeded;
		public int DiamondNeeded;
	}

	public class ItemRow
	{
		public int Id;
		public int Price;
		public int Type;
		public int CostType;    // EResourceType: 1 gold, 2 diamonds
		public string Effect;
		public string Icon;
		public string Name;
	}

	// What the servers read from the game's config files; a missing file leaves its part empty.
	public class GameData
	{
		public string Folder;
		public string LoginServerIP = "127.0.0.1";
		public int LoginServerPort = 8080;
		public string VersionNumber = "1.0.0";
		public List<int> HeadIds = new List<int>();
		public List<int> FrameIds = new List<int>();
		public List<PetRow> Pets = new List<PetRow>();
		public List<MissionRow> Missions = new List<MissionRow>();
		public List<GiftRow> Gifts = new List<GiftRow>();
		public List<ItemRow> Items = new List<ItemRow>();

		private static readonly JsonDocumentOptions s_Options = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip,
		};

		// the Config folder shipped next to the game's assembly, else the one in the sources
		public static string FindFolder()
		{
			string dir = AppContext.BaseDirectory;
			string shipped = Path.Combine(dir, "Assets", "StreamingAssets", "Config");
			if (Directory.Exists(shipped))
				return shipped;
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				string src = Path.Combine(d.FullName, "src", "Assets", "StreamingAssets", "Config");
				if (Directory.Exists(src))
					return src;
			}
			return shipped;
		}

		public static GameData Load(string folder)
		{
			GameData data = new GameData();
			data.Folder = folder ?? FindFolder();

			foreach (JsonElement row in Rows(data.Folder, "Config.json"))
			{
				data.LoginServerIP = Str(row, "LoginServerIP", data.LoginServerIP);
				data.LoginServerPort = Int(row, "LoginServerPort", data.LoginServerPort);
				data.VersionNumber = Str(row, "VersionNumber", data.VersionNumber);
			}
			foreach (JsonElement row in Rows(data.Folder, "HeadFrame.json"))
			{
				int head = Int(row, "HeadId", 0);
				int frame = Int(row, "FrameId", 0);
				if (head != 0 && Str(row, "Headicon", string.Empty) != string.Empty)
					data.HeadIds.Add(head);
				if (frame != 0 && Str(row, "Frameicon", string.Empty) != string.Empty)
					data.FrameIds.Add(frame);
			}
			foreach (JsonElement row in Rows(data.Folder, "Pet.json"))
			{
				PetRow pet = new PetRow { Id = Int(row, "Id", 0) };
				if (row.TryGetProperty("skin", out JsonElement skins) && skins.ValueKind == JsonValueKind.Array)
				{
					foreach (JsonElement s in skins.EnumerateArray())
						if (s.ValueKind == JsonValueKind.Number)
							pet.Skins.Add(s.GetInt32());
				}
				data.Pets.Add(pet);
			}
			foreach (JsonElement row in Rows(data.Folder, "DailyTask.json"))
			{
				data.Missions.Add(new MissionRow
				{
					Id = Int(row, "id", 0),
					Type = Int(row, "type", 0),
					Param1 = Int(row, "param1", 0),
					TypeId = Int(row, "type_id", 0),
					Day = Int(row, "day", 0),
					Money = Int(row, "money", 0),
					Jewel = Int(row, "jewel", 0),
				});
			}
			foreach (JsonElement row in Rows(data.Folder, "Props_spree.json"))
			{
				data.Gifts.Add(new GiftRow
				{
					Id = Int(row, "id", 0),
					PetId = Int(row, "Pet_id", 0),
					CountDown = Int(row, "Count_down", 0),
					TicketNeeded = Int(row, "Spree_ticket", 0),
					DiamondNeeded = Int(row, "Crystal_consume", 0),
				});
			}
			foreach (JsonElement row in Rows(data.Folder, "Item.json"))
			{
				data.Items.Add(new ItemRow
				{
					Id = Int(row, "Id", 0),
					Price = Int(row, "Price", 0),
					Type = Int(row, "Type", 0),
					CostType = Int(row, "Cost_type", 1),
					Effect = Str(row, "Effect", string.Empty),
					Icon = Str(row, "Icon", string.Empty),
					Name = Str(row, "Name", string.Empty),
				});
			}
			return data;
		}

		private static List<JsonElement> Rows(string folder, string file)
		{
			List<JsonElement> rows = new List<JsonElement>();
			string path = Path.Combine(folder, file);
			if (!File.Exists(path))
				return rows;
			try
			{
				JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path), s_Options);
				if (doc.RootElement.ValueKind == JsonValueKind.Array)
				{
					foreach (JsonElement row in doc.RootElement.EnumerateArray())
						if (row.ValueKind == JsonValueKind.Object)
							rows.Add(row);
				}
			}
			catch (JsonException e)
			{
				Console.Error.WriteLine("GameServer: cannot read " + path + ": " + e.Message);
			}
			return rows;
		}

		private static int Int(JsonElement row, string key, int def)
		{
			if (!row.TryGetProperty(key, out JsonElement v))
				return def;
			if (v.ValueKind == JsonValueKind.Number)
				return v.TryGetInt32(out int n) ? n : (int)v.GetDouble();
			if (v.ValueKind == JsonValueKind.String && int.TryParse(v.GetString(), out int m))
				return m;
			return def;
		}

		private static string Str(JsonElement row, string key, string def)
		{
			if (!row.TryGetProperty(key, out JsonElement v))
				return def;
			if (v.ValueKind == JsonValueKind.String)
				return v.GetString();
			if (v.ValueKind == JsonValueKind.Number)
				return v.GetRawText();
			return def;
		}
	}
}
