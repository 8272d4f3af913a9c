// Stand-in for the game's servers: the part of the game's config data (scene, grade, item battle, game setting, random names) the battle server reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServerStandIn
{
	public class SceneRow
	{
		public int Id;
		public int Type;             // Scene_type: 1 person, 2 team, 3 item
		public float Width = 100;
		public float Height = 100;
		public int Seconds = 300;    // time
		public int MaxFood = 300;
		public int MaxFood2 = 30;
		public int MaxFood3 = 10;
		public int FoodMass = 1;
		public int FoodMass2 = 5;
		public int FoodMass3 = 10;
		public int MaxPlayers = 10;  // MaximumNumber
		public int MinStar;
		public int MaxStar = -1;     // -1: not picked by stars
		public List<int> Traps = new List<int>();
		public List<int> Events = new List<int>();
	}

	public class GradeRow
	{
		public string Name;
		public int Group;
		public int Order;
		public int NeedStar;
		public List<int> Ranking = new List<int>();
	}

	// a chest of the arena: opened after so many personal battles in its grade (Group * 10 + Order)
	public class ChestRow
	{
		public int Id;
		public int Grade;
		public int Battles;          // geren_time
		public int DiamondMin;       // Crystal
		public int DiamondMax;
		public int CoinMin;          // Dimensity
		public int CoinMax;
	}

	public class PropRow
	{
		public int Id;
		public int Type;             // 0: a festival item, only picked up
		public int Price;            // diamonds, as a starting item
		public float ActiveTime;
		public float Range;
		public float LiveTime;
		public int Item2Id;          // the bag item a festival item becomes
	}

	public class BattleData
	{
		public List<SceneRow> Scenes = new List<SceneRow>();
		public List<GradeRow> Grades = new List<GradeRow>();
		public List<PropRow> Props = new List<PropRow>();
		public List<ChestRow> Chests = new List<ChestRow>();
		public Dictionary<string, float> Settings = new Dictionary<string, float>();
		public List<string> Names = new List<string>();

		private static readonly JsonDocumentOptions s_Options = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip,
		};

		public static BattleData Load(string folder)
		{
			BattleData d = new BattleData();
			foreach (JsonElement row in Rows(folder, "scene.json"))
			{
				SceneRow s = new SceneRow
				{
					Id = Int(row, "Id", 0),
					Type = Int(row, "Scene_type", 1),
					Width = Int(row, "Width", 100),
					Height = Int(row, "Height", 100),
					Seconds = Int(row, "time", 300),
					MaxFood = Int(row, "MaxFood", 300),
					MaxFood2 = Int(row, "MaxFood_2", 30),
					MaxFood3 = Int(row, "MaxFood_3", 10),
					FoodMass = Int(row, "foodMass", 1),
					FoodMass2 = Int(row, "foodMass_2", 5),
					FoodMass3 = Int(row, "foodMass_3", 10),
					MaxPlayers = Int(row, "MaximumNumber", 10),
				};
				List<int> stars = Ints(row, "Grade_stars");
				if (stars.Count >= 2)
				{
					s.MinStar = stars[0];
					s.MaxStar = stars[1];
				}
				string traps = Str(row, "RandomTrap", string.Empty);
				foreach (string t in traps.Split(','))
				{
					int n;
					if (int.TryParse(t.Trim(), out n))
						s.Traps.Add(n);
				}
				s.Events = Ints(row, "Happen_Event");
				d.Scenes.Add(s);
			}
			foreach (JsonElement row in Rows(folder, "Grade.json"))
				d.Grades.Add(new GradeRow { Name = Str(row, "GradeName", string.Empty), Group = Int(row, "Group", 0), Order = Int(row, "Order", 0), NeedStar = Int(row, "NeedStar", 0), Ranking = Ints(row, "Ranking") });
			foreach (JsonElement row in Rows(folder, "chest_reward.json"))
			{
				d.Chests.Add(new ChestRow
				{
					Id = Int(row, "Id", 0),
					Grade = Int(row, "Grade", 0),
					Battles = Int(row, "geren_time", 1),
					DiamondMin = Int(row, "Crystal_min", 0),
					DiamondMax = Int(row, "Crystal_max", 0),
					CoinMin = Int(row, "Dimensity_min", 0),
					CoinMax = Int(row, "Dimensity_max", 0),
				});
			}
			foreach (JsonElement row in Rows(folder, "Item_battle.json"))
			{
				d.Props.Add(new PropRow
				{
					Id = Int(row, "Property_id", 0),
					Type = Int(row, "type", 0),
					Price = Int(row, "Price", 0),
					ActiveTime = Float(row, "Active_time", 0),
					Range = Float(row, "Range", 0),
					LiveTime = Float(row, "Live_time", 30),
					Item2Id = Int(row, "Item2_id", 0),
				});
			}
			foreach (JsonElement row in Rows(folder, "GameSetting.json"))
				d.Settings[Str(row, "Name", string.Empty)] = Float(row, "Parameter", 0);
			foreach (JsonElement row in Rows(folder, "RandomName.json"))
				d.Names.Add(Str(row, "FirstName", string.Empty) + " " + Str(row, "LastName", string.Empty));
			return d;
		}

		public float Setting(string name, float def)
		{
			float v;
			return Settings.TryGetValue(name, out v) && v > 0 ? v : def;
		}

		public PropRow Prop(int id)
		{
			return Props.FirstOrDefault(p => p.Id == id);
		}

		// the map of a battle type: by the player's stars for the personal battle, else the first of its scene type
		public SceneRow SceneFor(int battleType, int star)
		{
			int sceneType = battleType == 2 ? 3 : battleType == 1 ? 2 : 1;
			SceneRow s = null;
			if (sceneType == 1)
				s = Scenes.FirstOrDefault(r => r.Type == 1 && r.MaxStar >= 0 && star >= r.MinStar && star <= r.MaxStar);
			return s ?? Scenes.FirstOrDefault(r => r.Type == sceneType) ?? Scenes.FirstOrDefault() ?? new SceneRow { Id = 0 };
		}

		// the grade a star count is in: the first whose NeedStar is above it (the game's GetGradeName)
		public GradeRow GradeOf(int star)
		{
			foreach (GradeRow g in Grades)
			{
				if (star < g.NeedStar)
					return g;
			}
			return Grades.Count > 0 ? Grades[Grades.Count - 1] : null;
		}

		// Group * 10 + Order of the grade a star count has reached (the grade's stars count from the one below it)
		public int GradeIdOf(int star)
		{
			for (int i = Grades.Count - 1; i >= 0; --i)
			{
				int need = i == 0 ? 0 : Grades[i - 1].NeedStar;
				if (star >= need)
					return Grades[i].Group * 10 + Grades[i].Order;
			}
			return 0;
		}

		// stars a rank (1 = first) is worth in the grade of the star count
		public int StarsFor(int star, int rank)
		{
			GradeRow g = GradeOf(star);
			if (g == null || rank < 1 || rank > g.Ranking.Count)
				return 0;
			return g.Ranking[rank - 1];
		}

		private static List<JsonElement> Rows(string folder, string file)
		{
			List<JsonElement> rows = new List<JsonElement>();
			string path = Path.Combine(folder ?? string.Empty, file);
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
			return (int)Float(row, key, def);
		}

		private static float Float(JsonElement row, string key, float def)
		{
			JsonElement v;
			if (!row.TryGetProperty(key, out v))
				return def;
			if (v.ValueKind == JsonValueKind.Number)
				return (float)v.GetDouble();
			float f;
			if (v.ValueKind == JsonValueKind.String && float.TryParse(v.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f))
				return f;
			return def;
		}

		private static string Str(JsonElement row, string key, string def)
		{
			JsonElement v;
			if (!row.TryGetProperty(key, out v))
				return def;
			if (v.ValueKind == JsonValueKind.String)
				return v.GetString();
			if (v.ValueKind == JsonValueKind.Number)
				return v.GetRawText();
			return def;
		}

		private static List<int> Ints(JsonElement row, string key)
		{
			List<int> list = new List<int>();
			JsonElement v;
			if (row.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement e in v.EnumerateArray())
					if (e.ValueKind == JsonValueKind.Number)
						list.Add((int)e.GetDouble());
			}
			return list;
		}
	}
}
