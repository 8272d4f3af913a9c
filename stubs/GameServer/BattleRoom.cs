// Stand-in for the game's servers: one battle room — its players and bots, cells, food, bullets, items and scene items, and the tick that moves them, lets them eat, and ends in the settle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ProtoLib;

namespace GameServerStandIn
{
	public class FighterCell
	{
		public int ID;
		public float X;
		public float Y;
		public float Mass;
		public float Direction;      // radians: a cell moves by (sin, cos) * speed
		public float Speed;
		public int BaseCellID;       // the cell it split from (0 = none)
		public float PushDirection;  // a split pushes the new cell out for a moment
		public float PushSpeed;
		public double PushEnd;
		public double MergeAt;       // may join its player's other cells from then on
	}

	public class Fighter
	{
		public int ID;
		public string Name;
		public string Area = string.Empty;
		public int Class;
		public int Skin;
		public int Halo;
		public int Trail;
		public int Bullet;
		public int TeamID;
		public Character Character;  // null for a bot
		public BattleClient Client;  // the socket of a player, null while he has none
		public readonly List<FighterCell> Cells = new List<FighterCell>();

		public float TargetX;
		public float TargetY;
		public float Rate;           // 0..1 of the cells' speed; 0 = stopped
		public bool Joined;          // has been a live fighter once (dead = joined with no cell)
		public double SafeUntil;     // a new-born cell cannot be eaten at once
		public double DeadAt;
		public int DeadCount;
		public double NextThink;     // bots

		public int[] Slots = new int[4];
		public int SlotCount;
		public double SpeedUntil;
		public double InvisibleUntil;
		public double ForbidEatUntil;   // players near him cannot eat
		public float ForbidRange;
		public double FrozenUntil;

		public int EatStreak;
		public double LastFoodAt;
		public int TotalEat;            // cells eaten
		public int FoodEaten;
		public readonly Dictionary<int, int> Loot = new Dictionary<int, int>();

		public bool IsBot { get { return Character == null; } }
		public bool Dead { get { return Joined && Cells.Count == 0; } }

		public float TotalMass
		{
			get
			{
				float m = 0;
				foreach (FighterCell c in Cells)
					m += c.Mass;
				return m;
			}
		}
	}

	public class MapFood
	{
		public int ID;
		public float X;
		public float Y;
		public int Weight;
		public int Class;            // 1001..1003 food, 1004 food from a bullet
		public int CellID;           // a bullet's food: the cell it came from
		public bool Told;            // the clients know of it: it may be eaten from now on
	}

	public class MapItem
	{
		public int ID;
		public int Type;             // Item_battle Property_id
		public float X;
		public float Y;
		public double ExpireAt;
		public bool Told;
	}

	public class MapBullet
	{
		public int ID;
		public int Class;            // the shooter's bullet skin, or 40102 for a rocket
		public int OwnerID;
		public int CellID;
		public float X;
		public float Y;
		public float OldX;
		public float OldY;
		public float Speed;
		public float Direction;
		public float Radius;
		public float Mass;
		public double EndAt;
		public int TargetID;         // a rocket's target player
	}

	public class MapVirus
	{
		public int ID;
		public int Class;            // 3001.. traps, 3003 mushroom, 3004 water explosion
		public float X;
		public float Y;
		public float Radius;
		public int OwnerID;
		public double ExpireAt;      // 0: for ever
	}

	public partial class BattleRoom
	{
		public const float StartMass = 10f;
		public const float BaseRadius = 2f;
		public const float BaseSpeed = 10f;
		public const float SplitMass = 20f;
		public const float BulletMass = 20f;
		public const int MaxCells = 16;
		public const double Tick = 0.2;

		public readonly object Lock = new object();
		public int ID;
		public string Path;            // the part of the BattleUrl after the port
		public int Type;               // 0 person, 1 team, 2 item, 3 rank, 4 match
		public SceneRow Scene;
		public float Width;
		public float Height;
		public double Seconds;
		public bool Over;
		public readonly List<Fighter> Fighters = new List<Fighter>();
		public readonly Dictionary<int, MapFood> Foods = new Dictionary<int, MapFood>();
		public readonly Dictionary<int, MapItem> Items = new Dictionary<int, MapItem>();
		public readonly Dictionary<int, MapBullet> Bullets = new Dictionary<int, MapBullet>();
		public readonly Dictionary<int, MapVirus> Viruses = new Dictionary<int, MapVirus>();

		// the random event running (ENUM_RANDOM_EVENT), its param and end
		public int EventID;
		public int EventParam;
		public double EventEnd;
		private double m_EventStart;
		private bool m_EventDone;

		private readonly BattleService m_Service;
		private readonly BattleData m_Data;
		private readonly Random m_Random = new Random();
		private readonly Stopwatch m_Clock = Stopwatch.StartNew();
		private int m_NextId = 1;
		private double m_NextItemAt;
		private int m_LeaderID;

		// what changed in this tick, sent with the next update
		private readonly List<EatInfo> m_DeleteCells = new List<EatInfo>();
		private readonly List<DeleteFoodInfo> m_DeleteFoods = new List<DeleteFoodInfo>();
		private readonly List<Food> m_NewFoods = new List<Food>();
		private readonly List<Food> m_NewItems = new List<Food>();
		private readonly List<BulletFood> m_BulletFoods = new List<BulletFood>();
		private readonly List<int> m_DeleteBullets = new List<int>();
		private readonly List<Virus> m_NewVirus = new List<Virus>();
		private readonly List<int> m_DeleteVirus = new List<int>();
		private readonly List<TriggerInfo> m_Triggers = new List<TriggerInfo>();
		private readonly List<byte[]> m_Before = new List<byte[]>();      // frames for everyone ahead of the update (deaths)
		private readonly List<byte[]> m_After = new List<byte[]>();       // and after it (notices, events)
		private readonly Dictionary<Fighter, List<FighterCell>> m_SplitStops = new Dictionary<Fighter, List<FighterCell>>();

		public BattleRoom(BattleService service, BattleData data, int id, int type, SceneRow scene, double seconds)
		{
			m_Service = service;
			m_Data = data;
			ID = id;
			Path = "battle/" + id;
			Type = type;
			Scene = scene;
			// a square map: the client turns y with the half width
			Width = Math.Max(scene.Width, scene.Height);
			Height = Width;
			Seconds = seconds;
			m_EventStart = seconds / 3;
			m_NextItemAt = 1;

			int trapIndex = 0;
			foreach (int trap in scene.Traps.Take(2))
			{
				MapVirus v = new MapVirus { ID = NextId(), Class = trap, Radius = 3f };
				v.X = Width * (trapIndex == 0 ? 0.25f : 0.75f);
				v.Y = Height * (trapIndex == 0 ? 0.75f : 0.25f);
				Viruses[v.ID] = v;
				++trapIndex;
			}
			SpawnFoods(int.MaxValue, false);
		}

		public double Now
		{
			get { return m_Clock.Elapsed.TotalSeconds; }
		}

		public int TimeLeftMs
		{
			get { return Math.Max(0, (int)((Seconds - Now) * 1000)); }
		}

		public int NextId()
		{
			return m_NextId++;
		}

		public static float RadiusOf(float mass)
		{
			return BaseRadius * (float)Math.Sqrt(Math.Max(mass, 1f) / StartMass);
		}

		public static float MaxSpeedOf(float mass)
		{
			return BaseSpeed * (float)Math.Pow(StartMass / Math.Max(mass, StartMass), 0.25);
		}

		// the leaderboard's mass: the client shows (m - 1)^2 + 10 as the score
		public static int BoardMass(float mass)
		{
			if (mass <= 0)
				return 0;
			return 1 + (int)Math.Round(Math.Sqrt(Math.Max(mass - StartMass, 0f)));
		}

		public static int ScoreOf(int boardMass)
		{
			return boardMass <= 0 ? 0 : (boardMass - 1) * (boardMass - 1) + 10;
		}

		public Fighter Find(int id)
		{
			return Fighters.FirstOrDefault(f => f.ID == id);
		}

		public float FireCost
		{
			get { return m_Data.Setting("fireFood", 10f); }
		}

		// ---------- fighters ----------

		public Fighter AddFighter(Fighter f)
		{
			Fighters.Add(f);
			Spawn(f);
			return f;
		}

		// a new cell of start mass at a free place
		public FighterCell Spawn(Fighter f)
		{
			float r = RadiusOf(StartMass);
			float x = 0, y = 0;
			for (int tries = 0; tries < 30; ++tries)
			{
				x = r + (float)m_Random.NextDouble() * (Width - 2 * r);
				y = r + (float)m_Random.NextDouble() * (Height - 2 * r);
				bool free = true;
				foreach (Fighter o in Fighters)
				{
					foreach (FighterCell c in o.Cells)
					{
						if (Dist(x, y, c.X, c.Y) < RadiusOf(c.Mass) + r + 8)
							free = false;
					}
				}
				if (free)
					break;
			}
			FighterCell cell = new FighterCell { ID = NextId(), X = x, Y = y, Mass = StartMass };
			f.Cells.Clear();
			f.Cells.Add(cell);
			f.Joined = true;
			f.SafeUntil = Now + 5;
			f.Rate = 0;
			f.TargetX = x;
			f.TargetY = y;
			return cell;
		}

		// ---------- requests of a player ----------

		// the client's own positions are taken while they stay near the server's
		public void Move(Fighter f, C2SPlayerMove m)
		{
			if (f.Dead)
				return;
			foreach (GameUnit u in m.cells)
			{
				FighterCell c = f.Cells.FirstOrDefault(x => x.ID == u.ID);
				if (c == null || float.IsNaN(u.x) || float.IsNaN(u.y))
					continue;
				if (Dist(c.X, c.Y, u.x, u.y) <= MaxSpeedOf(c.Mass) * 2 * SpeedFactor(f) + 1)
				{
					float r = RadiusOf(c.Mass);
					c.X = Clamp(u.x, r, Width - r);
					c.Y = Clamp(u.y, r, Height - r);
				}
			}
			f.TargetX = m.TargetX;
			f.TargetY = m.TargetY;
			f.Rate = Clamp(m.SpeedRate, 0, 100) / 100f;
			foreach (FighterCell c in f.Cells)
				Aim(f, c);

			SendMoves(f);
		}

		// BATTLE_MOVE_ACK: the mover's cells to everyone
		private void SendMoves(Fighter f)
		{
			ByteBuffer b = ByteBuffer.Allocate(16 + f.Cells.Count * 24);
			b.WriteInt((int)EMsgID.BATTLE_MOVE_ACK);
			b.WriteInt(f.Cells.Count);
			foreach (FighterCell c in f.Cells)
				new MoveCell { ID = c.ID, x = c.X, y = c.Y, Speed = c.Speed, Direction = c.Direction, PlayerID = f.ID }.Write(b);
			Broadcast(b.ToArray());
		}

		// every cell that can splits in two; the halves fly toward the target for a moment
		public void Split(Fighter f, C2SPlayerSplit m)
		{
			if (f.Dead)
				return;
			foreach (GameUnit u in m.cells)
			{
				FighterCell c = f.Cells.FirstOrDefault(x => x.ID == u.ID);
				if (c != null && !float.IsNaN(u.x) && Dist(c.X, c.Y, u.x, u.y) <= MaxSpeedOf(c.Mass) * 2 + 1)
				{
					c.X = u.x;
					c.Y = u.y;
				}
			}
			f.TargetX = m.TargetX;
			f.TargetY = m.TargetY;
			List<FighterCell> made = new List<FighterCell>();
			foreach (FighterCell c in f.Cells.ToList())
			{
				if (f.Cells.Count >= MaxCells || c.Mass < SplitMass)
					continue;
				float dir = (float)Math.Atan2(f.TargetX - c.X, f.TargetY - c.Y);
				made.Add(SplitCell(f, c, dir));
			}
			if (made.Count > 0)
				SendSplit(f, made, 0, 0);
		}

		private FighterCell SplitCell(Fighter f, FighterCell c, float dir)
		{
			c.Mass /= 2;
			FighterCell n = new FighterCell { ID = NextId(), X = c.X, Y = c.Y, Mass = c.Mass, BaseCellID = c.ID, Direction = dir };
			n.PushDirection = dir;
			n.PushSpeed = 30f;
			n.PushEnd = Now + 0.5;
			n.Speed = n.PushSpeed;
			c.MergeAt = Now + 10;
			n.MergeAt = c.MergeAt;
			f.Cells.Add(n);
			return n;
		}

		// the split answer goes to the splitting player (the client gives the new cells to its own player)
		private void SendSplit(Fighter f, List<FighterCell> made, int type, int triggerId)
		{
			if (f.Client == null)
				return;
			ByteBuffer b = ByteBuffer.Allocate(16 + made.Count * 28);
			b.WriteInt((int)EMsgID.WD_PLAYER_SPLIT_ACK);
			b.WriteInt(type);
			b.WriteInt(triggerId);
			b.WriteInt(made.Count);
			foreach (FighterCell n in made)
			{
				b.WriteInt(n.ID);
				b.WriteFloat(n.X);
				b.WriteFloat(n.Y);
				b.WriteFloat(RadiusOf(n.Mass));
				b.WriteFloat(n.PushSpeed);
				b.WriteFloat(n.PushDirection);
				b.WriteInt(n.BaseCellID);
			}
			f.Client.Send(b.ToArray());
		}

		// a single cell (or anyone in a bullet rush) shoots a bullet toward the target; it costs fireFood mass
		public void Fire(Fighter f, C2SPlayerFire m)
		{
			if (f.Dead)
				return;
			bool rush = EventID == (int)ENUM_RANDOM_EVENT.EVENT_BULLETRUSH;
			if (!rush && (f.Cells.Count != 1 || f.Cells[0].Mass < BulletMass))
				return;
			FighterCell c = f.Cells.OrderByDescending(x => x.Mass).First();
			float cost = rush ? 0 : FireCost;
			c.Mass -= cost;
			float dir = (float)Math.Atan2(m.TargetX - c.X, m.TargetY - c.Y);
			float r = RadiusOf(c.Mass);
			MapBullet bullet = new MapBullet
			{
				ID = NextId(),
				Class = f.Bullet,
				OwnerID = f.ID,
				CellID = c.ID,
				X = c.X + (float)Math.Sin(dir) * r,
				Y = c.Y + (float)Math.Cos(dir) * r,
				Speed = 40f,
				Direction = dir,
				Radius = 0.6f,
				Mass = Math.Max(cost, 1f),
				EndAt = Now + 0.6,
			};
			bullet.OldX = bullet.X;
			bullet.OldY = bullet.Y;
			Bullets[bullet.ID] = bullet;
		}

		// an item of a slot (Index is the client's slot; items picked in one tick may sit in other slots here):
		// the slot empties and everyone hears of it
		public void UseItem(Fighter f, C2SPlayerUseItem m)
		{
			int slot = m.Index >= 0 && m.Index < f.Slots.Length && f.Slots[m.Index] == m.ItemID ? m.Index : Array.IndexOf(f.Slots, m.ItemID);
			if (f.Dead || m.ItemID == 0 || slot < 0)
				return;
			PropRow prop = m_Data.Prop(m.ItemID);
			if (prop == null)
				return;
			f.Slots[slot] = 0;
			FighterCell first = f.Cells[0];
			float range = prop.Range > 0 ? prop.Range : 5f;

			ByteBuffer b = ByteBuffer.Allocate(64);
			b.WriteInt((int)EMsgID.WD_USE_ITEM_ACK);
			b.WriteInt(f.ID);
			b.WriteInt(m.ItemID);
			b.WriteInt(m.Index);
			int rocketTarget = 0;
			int rocketId = 0;
			float tx = 0, ty = 0;
			switch ((ENUM_MODEL_CLASS)m.ItemID)
			{
				case ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_SPEED:
					f.SpeedUntil = Now + prop.ActiveTime;
					break;
				case ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_INVISIBLE:
					f.InvisibleUntil = Now + prop.ActiveTime;
					break;
				case ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_FORBIDEAT:
					f.ForbidEatUntil = Now + prop.ActiveTime;
					f.ForbidRange = range;
					break;
				case ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_MUSHROOM:
					AddVirus(3003, first.X, first.Y, range, f.ID, Now + Math.Max(prop.ActiveTime, 1));
					break;
				case ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_WATERPLOSTION:
					{
						MapVirus v = AddVirus(3004, first.X, first.Y, range, f.ID, Now + 1);
						foreach (Fighter o in Fighters)
						{
							if (o == f || o.Dead)
								continue;
							FighterCell hit = o.Cells.FirstOrDefault(c => Dist(c.X, c.Y, v.X, v.Y) < range + RadiusOf(c.Mass));
							if (hit == null)
								continue;
							o.FrozenUntil = Now + 3;
							m_Triggers.Add(new TriggerInfo { TriggerID = v.ID, TargetCellID = hit.ID, TimeLeft = 3000 });
						}
					}
					break;
				case ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_ROCKET:
					{
						Fighter target = Fighters.Where(o => o != f && !o.Dead)
							.OrderBy(o => Dist(o.Cells[0].X, o.Cells[0].Y, first.X, first.Y)).FirstOrDefault();
						if (target != null)
						{
							MapBullet rocket = new MapBullet
							{
								ID = NextId(),
								Class = m.ItemID,
								OwnerID = f.ID,
								CellID = first.ID,
								X = first.X,
								Y = first.Y,
								Speed = 20f,
								Radius = 1f,
								EndAt = Now + 10,
								TargetID = target.ID,
							};
							rocket.OldX = rocket.X;
							rocket.OldY = rocket.Y;
							Bullets[rocket.ID] = rocket;
							rocketTarget = target.ID;
							rocketId = rocket.ID;
							tx = target.Cells[0].X;
							ty = target.Cells[0].Y;
						}
					}
					break;
			}
			for (int i = 0; i < 3; ++i)
			{
				b.WriteFloat(first.X);
				b.WriteFloat(first.Y);
			}
			b.WriteInt(rocketTarget);
			b.WriteInt(rocketId);
			b.WriteFloat(tx);
			b.WriteFloat(ty);
			Broadcast(b.ToArray());
		}

		// back to life after death: with diamonds before the free count-down is over
		// (the client's count-down: deaths up to six, times two, plus three seconds; the price is twice that)
		public void Respawn(Fighter f)
		{
			if (!f.Dead)
				return;
			int countDown = Math.Min(f.DeadCount, 6) * 2 + 3;
			if (f.Character != null && Now - f.DeadAt < countDown - 0.5)
				m_Service.PayRelive(f.Character, countDown * 2);
			Spawn(f);
			Notice(f.ID, 8);
		}

		private MapVirus AddVirus(int cls, float x, float y, float radius, int owner, double expireAt)
		{
			MapVirus v = new MapVirus { ID = NextId(), Class = cls, X = x, Y = y, Radius = radius, OwnerID = owner, ExpireAt = expireAt };
			Viruses[v.ID] = v;
			m_NewVirus.Add(new Virus { ID = v.ID, x = v.X, y = v.Y, Radius = v.Radius, Class = v.Class });
			return v;
		}

		// ---------- the tick ----------

		public void Step()
		{
			if (Over)
				return;
			double now = Now;
			float dt = (float)Tick;

			ThinkBots(now);
			Expire(now);
			StepEvent(now);
			MoveCells(now, dt);
			MoveBullets(now, dt);
			EatFood(now);
			TouchViruses(now);
			EatCells(now);
			SpawnFoods(4, true);
			SpawnItems(now);
			NoticeLeader();

			SendTick();

			if (now >= Seconds)
				m_Service.Settle(this);
		}

		private void ThinkBots(double now)
		{
			foreach (Fighter f in Fighters)
			{
				if (!f.IsBot)
					continue;
				if (f.Dead)
				{
					if (now - f.DeadAt >= 3)
					{
						Spawn(f);
						Notice(f.ID, 8);
					}
					continue;
				}
				if (now < f.NextThink)
					continue;
				f.NextThink = now + 0.6 + m_Random.NextDouble() * 0.6;
				FighterCell me = f.Cells.OrderByDescending(c => c.Mass).First();
				f.Rate = 0.8f;

				// run from a bigger cell, go for a smaller one, else for food
				FighterCell danger = null, prey = null;
				float dangerDist = 15, preyDist = 20;
				foreach (Fighter o in Fighters)
				{
					if (o == f || o.Dead || now < o.InvisibleUntil)
						continue;
					foreach (FighterCell c in o.Cells)
					{
						float d = Dist(c.X, c.Y, me.X, me.Y);
						if (c.Mass >= me.Mass * 1.25f && d < dangerDist)
						{
							danger = c;
							dangerDist = d;
						}
						else if (me.Mass >= c.Mass * 1.25f && d < preyDist)
						{
							prey = c;
							preyDist = d;
						}
					}
				}
				if (danger != null)
				{
					f.TargetX = Clamp(me.X + (me.X - danger.X) * 3, 0, Width);
					f.TargetY = Clamp(me.Y + (me.Y - danger.Y) * 3, 0, Height);
				}
				else if (prey != null)
				{
					f.TargetX = prey.X;
					f.TargetY = prey.Y;
				}
				else
				{
					MapFood food = null;
					float best = 25;
					foreach (MapFood fd in Foods.Values)
					{
						float d = Dist(fd.X, fd.Y, me.X, me.Y);
						if (d < best)
						{
							best = d;
							food = fd;
						}
					}
					if (food != null)
					{
						f.TargetX = food.X;
						f.TargetY = food.Y;
					}
					else
					{
						f.TargetX = (float)m_Random.NextDouble() * Width;
						f.TargetY = (float)m_Random.NextDouble() * Height;
					}
				}
				foreach (FighterCell c in f.Cells)
					Aim(f, c);
			}
		}

		private void Expire(double now)
		{
			foreach (MapVirus v in Viruses.Values.Where(v => v.ExpireAt > 0 && now >= v.ExpireAt).ToList())
			{
				Viruses.Remove(v.ID);
				m_DeleteVirus.Add(v.ID);
			}
			foreach (MapItem i in Items.Values.Where(i => now >= i.ExpireAt).ToList())
			{
				Items.Remove(i.ID);
				m_DeleteFoods.Add(new DeleteFoodInfo { FoodID = i.ID, CellID = 0 });
			}
			foreach (Fighter f in Fighters)
			{
				if (f.EatStreak > 0 && now - f.LastFoodAt > 3)
					f.EatStreak = 0;
			}
		}

		// one event a battle, from the scene's list, in its middle third
		private void StepEvent(double now)
		{
			if (EventID == 0 && !m_EventDone && now >= m_EventStart && Scene.Events.Count > 0)
			{
				EventID = Scene.Events[m_Random.Next(Scene.Events.Count)];
				EventParam = EventID == (int)ENUM_RANDOM_EVENT.EVENT_OLDWOMEN && m_Service.PetIds.Count > 0 ? m_Service.PetIds[0] : 0;
				EventEnd = now + Math.Min(20, Seconds / 3);
				m_EventDone = true;
				m_After.Add(EventFrame(0));
			}
			else if (EventID != 0 && now >= EventEnd)
			{
				m_After.Add(EventFrame(1));
				EventID = 0;
			}
		}

		private byte[] EventFrame(int type)
		{
			ByteBuffer b = ByteBuffer.Allocate(24);
			b.WriteInt((int)EMsgID.R2C_RANDOM_EVENT_ACK);
			b.WriteInt(EventID);
			b.WriteInt(EventParam);
			b.WriteInt(type == 0 ? (int)((EventEnd - Now) * 1000) : 0);
			b.WriteInt(type);
			return b.ToArray();
		}

		private float SpeedFactor(Fighter f)
		{
			return Now < f.SpeedUntil ? 2f : 1f;
		}

		// direction and speed of a cell toward its player's target
		private void Aim(Fighter f, FighterCell c)
		{
			float dx = f.TargetX - c.X;
			float dy = f.TargetY - c.Y;
			if (dx * dx + dy * dy > 0.0001f)
				c.Direction = (float)Math.Atan2(dx, dy);
			if (Now < c.PushEnd)
				return;
			c.Speed = f.Rate <= 0 || Now < f.FrozenUntil ? 0 : MaxSpeedOf(c.Mass) * f.Rate * SpeedFactor(f);
		}

		private void MoveCells(double now, float dt)
		{
			foreach (Fighter f in Fighters)
			{
				List<FighterCell> stopped = null;
				foreach (FighterCell c in f.Cells)
				{
					if (c.PushEnd > 0 && now >= c.PushEnd)
					{
						c.PushEnd = 0;
						if (stopped == null)
							stopped = new List<FighterCell>();
						stopped.Add(c);
					}
					if (c.PushEnd > 0)
					{
						c.X += (float)Math.Sin(c.PushDirection) * c.PushSpeed * dt;
						c.Y += (float)Math.Cos(c.PushDirection) * c.PushSpeed * dt;
					}
					else
					{
						Aim(f, c);
						float dist = Dist(c.X, c.Y, f.TargetX, f.TargetY);
						float step = c.Speed * dt;
						if (step >= dist)
						{
							step = dist;
							c.Speed = 0;
						}
						c.X += (float)Math.Sin(c.Direction) * step;
						c.Y += (float)Math.Cos(c.Direction) * step;
					}
				}
				if (stopped != null)
					m_SplitStops[f] = stopped;

				// a player's own cells keep apart until they may join
				for (int i = 0; i < f.Cells.Count; ++i)
				{
					for (int j = i + 1; j < f.Cells.Count; ++j)
					{
						FighterCell a = f.Cells[i], b = f.Cells[j];
						if (now >= a.MergeAt && now >= b.MergeAt)
							continue;
						if (a.PushEnd > 0 || b.PushEnd > 0)
							continue;
						float ra = RadiusOf(a.Mass), rb = RadiusOf(b.Mass);
						float d = Dist(a.X, a.Y, b.X, b.Y);
						if (d >= ra + rb)
							continue;
						float push = (ra + rb - d) / 2;
						float ang = d > 0.001f ? (float)Math.Atan2(b.X - a.X, b.Y - a.Y) : (float)(m_Random.NextDouble() * Math.PI * 2);
						a.X -= (float)Math.Sin(ang) * push;
						a.Y -= (float)Math.Cos(ang) * push;
						b.X += (float)Math.Sin(ang) * push;
						b.Y += (float)Math.Cos(ang) * push;
					}
				}

				// and every cell stays on the map
				foreach (FighterCell c in f.Cells)
				{
					float r = RadiusOf(c.Mass);
					c.X = Clamp(c.X, r, Width - r);
					c.Y = Clamp(c.Y, r, Height - r);
				}
			}
		}

		private void MoveBullets(double now, float dt)
		{
			foreach (MapBullet b in Bullets.Values.ToList())
			{
				b.OldX = b.X;
				b.OldY = b.Y;
				Fighter target = b.TargetID != 0 ? Find(b.TargetID) : null;
				if (b.TargetID != 0)
				{
					if (target == null || target.Dead)
					{
						EndBullet(b, false);
						continue;
					}
					FighterCell tc = target.Cells[0];
					b.Direction = (float)Math.Atan2(tc.X - b.X, tc.Y - b.Y);
				}
				b.X += (float)Math.Sin(b.Direction) * b.Speed * dt;
				b.Y += (float)Math.Cos(b.Direction) * b.Speed * dt;

				// the first cell of another player it touches is hit
				FighterCell hit = null;
				Fighter hitOwner = null;
				foreach (Fighter o in Fighters)
				{
					if (o.ID == b.OwnerID || (target != null && o != target))
						continue;
					foreach (FighterCell c in o.Cells)
					{
						if (Dist(c.X, c.Y, b.X, b.Y) < RadiusOf(c.Mass) + b.Radius)
						{
							hit = c;
							hitOwner = o;
							break;
						}
					}
					if (hit != null)
						break;
				}
				if (hit != null)
				{
					HitCell(b, hitOwner, hit);
					continue;
				}
				if (now >= b.EndAt || b.X <= 0 || b.Y <= 0 || b.X >= Width || b.Y >= Height)
					EndBullet(b, true);
			}
		}

		// a rocket splits the cell it hits; a bullet knocks mass off it, which falls as food
		private void HitCell(MapBullet b, Fighter owner, FighterCell cell)
		{
			Bullets.Remove(b.ID);
			m_DeleteBullets.Add(b.ID);
			if (b.Class == (int)ENUM_MODEL_CLASS.MODEL_CLASS_ITEM_ROCKET)
			{
				if (owner.Cells.Count < MaxCells && cell.Mass >= SplitMass)
				{
					FighterCell n = SplitCell(owner, cell, b.Direction);
					SendSplit(owner, new List<FighterCell> { n }, 2, 0);
				}
				return;
			}
			float knocked = Math.Min(FireCost, Math.Max(cell.Mass - StartMass, 0));
			cell.Mass -= knocked;
			float back = RadiusOf(cell.Mass) + 2;
			AddBulletFood(cell.X + (float)Math.Sin(b.Direction) * back, cell.Y + (float)Math.Cos(b.Direction) * back, (int)Math.Round(knocked + b.Mass), cell.ID);
		}

		// a bullet at the end of its way lies there as food
		private void EndBullet(MapBullet b, bool asFood)
		{
			Bullets.Remove(b.ID);
			m_DeleteBullets.Add(b.ID);
			if (asFood && b.Mass > 0)
				AddBulletFood(b.X, b.Y, (int)Math.Round(b.Mass), b.CellID);
		}

		private void AddBulletFood(float x, float y, int weight, int cellId)
		{
			if (weight <= 0)
				return;
			MapFood fd = new MapFood { ID = NextId(), X = Clamp(x, 1, Width - 1), Y = Clamp(y, 1, Height - 1), Weight = weight, Class = (int)ENUM_MODEL_CLASS.MODEL_CLASS_BULLET_FOOD, CellID = cellId };
			Foods[fd.ID] = fd;
			m_BulletFoods.Add(new BulletFood { ID = fd.ID, x = fd.X, y = fd.Y, Radius = FoodRadius(fd.Weight), Class = fd.Class, CellID = cellId });
		}

		private static float FoodRadius(int weight)
		{
			return 0.5f * (float)Math.Sqrt(Math.Max(weight, 1));
		}

		// no eating near a player who used the forbid-eat item
		private bool MayEat(Fighter f, FighterCell c, double now)
		{
			foreach (Fighter o in Fighters)
			{
				if (o == f || now >= o.ForbidEatUntil || o.Dead)
					continue;
				foreach (FighterCell oc in o.Cells)
				{
					if (Dist(oc.X, oc.Y, c.X, c.Y) < o.ForbidRange + RadiusOf(oc.Mass))
						return false;
				}
			}
			return true;
		}

		private void EatFood(double now)
		{
			foreach (Fighter f in Fighters)
			{
				foreach (FighterCell c in f.Cells)
				{
					float r = RadiusOf(c.Mass);
					if (!MayEat(f, c, now))
						continue;
					foreach (MapFood fd in Foods.Values.ToList())
					{
						if (!fd.Told || Dist(fd.X, fd.Y, c.X, c.Y) >= r)
							continue;
						Foods.Remove(fd.ID);
						c.Mass += fd.Weight;
						f.FoodEaten++;
						f.EatStreak++;
						f.LastFoodAt = now;
						m_DeleteFoods.Add(new DeleteFoodInfo { FoodID = fd.ID, CellID = c.ID });
					}
					if (f.IsBot)
						continue;
					foreach (MapItem item in Items.Values.ToList())
					{
						if (!item.Told || Dist(item.X, item.Y, c.X, c.Y) >= r + 1)
							continue;
						PropRow prop = m_Data.Prop(item.Type);
						if (prop != null && prop.Type == 0)
						{
							// a festival item: it goes to the bag at the settle
							int count;
							f.Loot.TryGetValue(prop.Item2Id, out count);
							f.Loot[prop.Item2Id] = count + 1;
						}
						else
						{
							int slot = Array.FindIndex(f.Slots, s => s == 0);
							if (slot < 0 || slot >= f.SlotCount)
								continue;
							f.Slots[slot] = item.Type;
						}
						Items.Remove(item.ID);
						m_DeleteFoods.Add(new DeleteFoodInfo { FoodID = item.ID, CellID = c.ID });
					}
				}
			}
		}

		// scene items hurt or hold whoever is in them; traps split big cells
		private void TouchViruses(double now)
		{
			foreach (MapVirus v in Viruses.Values.ToList())
			{
				foreach (Fighter f in Fighters)
				{
					if (f.ID == v.OwnerID)
						continue;
					foreach (FighterCell c in f.Cells.ToList())
					{
						float r = RadiusOf(c.Mass);
						if (Dist(c.X, c.Y, v.X, v.Y) >= v.Radius + r)
							continue;
						if (v.Class == 3003)
						{
							c.Mass = Math.Max(StartMass, c.Mass * 0.97f);
							m_Triggers.Add(new TriggerInfo { TriggerID = v.ID, TargetCellID = c.ID, TimeLeft = (int)((v.ExpireAt - now) * 1000) });
						}
						else if (v.Class != 3004 && c.Mass >= 40 && f.Cells.Count < MaxCells && Dist(c.X, c.Y, v.X, v.Y) < r)
						{
							List<FighterCell> made = new List<FighterCell>();
							for (int k = 0; k < 3 && f.Cells.Count < MaxCells && c.Mass >= SplitMass; ++k)
								made.Add(SplitCell(f, c, (float)(m_Random.NextDouble() * Math.PI * 2)));
							m_Triggers.Add(new TriggerInfo { TriggerID = v.ID, TargetCellID = c.ID, TimeLeft = 0 });
							SendSplit(f, made, 1, v.ID);
						}
					}
				}
			}
		}

		// a cell a quarter bigger eats one it covers; a player's own cells join once they may
		private void EatCells(double now)
		{
			List<FighterCell> all = new List<FighterCell>();
			Dictionary<FighterCell, Fighter> owner = new Dictionary<FighterCell, Fighter>();
			foreach (Fighter f in Fighters)
			{
				foreach (FighterCell c in f.Cells)
				{
					all.Add(c);
					owner[c] = f;
				}
			}
			HashSet<FighterCell> eaten = new HashSet<FighterCell>();
			foreach (FighterCell a in all.OrderByDescending(c => c.Mass))
			{
				if (eaten.Contains(a))
					continue;
				Fighter fa = owner[a];
				float ra = RadiusOf(a.Mass);
				foreach (FighterCell b in all)
				{
					if (b == a || eaten.Contains(b) || b.Mass > a.Mass)
						continue;
					Fighter fb = owner[b];
					bool same = fa == fb;
					if (same && (now < a.MergeAt || now < b.MergeAt || a.PushEnd > 0 || b.PushEnd > 0))
						continue;
					if (!same && (a.Mass < b.Mass * 1.25f || now < fb.SafeUntil || !MayEat(fa, a, now)))
						continue;
					if (!same && fa.TeamID != 0 && fa.TeamID == fb.TeamID)
						continue;
					if (Dist(a.X, a.Y, b.X, b.Y) >= ra - RadiusOf(b.Mass) * 0.4f)
						continue;
					eaten.Add(b);
					a.Mass += b.Mass;
					ra = RadiusOf(a.Mass);
					fb.Cells.Remove(b);
					if (!same)
						fa.TotalEat++;
					if (!same && fb.Cells.Count == 0)
						Die(fb, a, fa);
					m_DeleteCells.Add(new EatInfo { AttackerCellID = a.ID, TargetCellID = b.ID });
				}
			}
		}

		// the last cell is gone: the death goes out ahead of the update that deletes the cell
		private void Die(Fighter f, FighterCell killer, Fighter by)
		{
			f.DeadAt = Now;
			f.DeadCount++;
			f.Rate = 0;
			f.EatStreak = 0;
			S2CMsgPlayerDead dead = new S2CMsgPlayerDead { PlayerID = f.ID, KillerID = killer.ID };
			m_Before.Add(dead.Serialize());
			if (f.ID == m_LeaderID)
				Notice(by.ID, 5);
		}

		private void Notice(int playerId, int noticeId)
		{
			ByteBuffer b = ByteBuffer.Allocate(12);
			b.WriteInt((int)EMsgID.BATTLE_GAME_NOTICE);
			b.WriteInt(playerId);
			b.WriteInt(noticeId);
			m_After.Add(b.ToArray());
		}

		// a new biggest player is told to everyone
		private void NoticeLeader()
		{
			Fighter top = Fighters.Where(f => !f.Dead).OrderByDescending(f => f.TotalMass).FirstOrDefault();
			if (top == null || top.ID == m_LeaderID)
				return;
			bool first = m_LeaderID == 0;
			m_LeaderID = top.ID;
			if (!first)
				Notice(top.ID, 4);
		}

		// food up to the scene's numbers of each weight
		private void SpawnFoods(int perKind, bool announce)
		{
			SpawnFood(1001, Scene.FoodMass, Scene.MaxFood, perKind, announce);
			SpawnFood(1002, Scene.FoodMass2, Scene.MaxFood2, perKind, announce);
			SpawnFood(1003, Scene.FoodMass3, Scene.MaxFood3, perKind, announce);
		}

		private void SpawnFood(int cls, int weight, int max, int perKind, bool announce)
		{
			int have = Foods.Values.Count(f => f.Class == cls);
			for (int n = 0; have < max && n < perKind; ++n, ++have)
			{
				MapFood fd = new MapFood
				{
					ID = NextId(),
					X = 1 + (float)m_Random.NextDouble() * (Width - 2),
					Y = 1 + (float)m_Random.NextDouble() * (Height - 2),
					Weight = weight,
					Class = cls,
					Told = !announce,
				};
				Foods[fd.ID] = fd;
				if (announce)
					m_NewFoods.Add(new Food { ID = fd.ID, x = fd.X, y = fd.Y, Radius = FoodRadius(weight), Class = cls, Weight = weight });
			}
		}

		// an item battle drops an item every few seconds, up to six on the map
		private void SpawnItems(double now)
		{
			if (Type != 2 || now < m_NextItemAt || Items.Count >= 6)
				return;
			m_NextItemAt = now + 3;
			List<PropRow> props = m_Data.Props.Where(p => p.Type != 0 || m_Random.Next(4) == 0).ToList();
			if (props.Count == 0)
				return;
			PropRow prop = props[m_Random.Next(props.Count)];
			DropItem(prop.Id, 3 + (float)m_Random.NextDouble() * (Width - 6), 3 + (float)m_Random.NextDouble() * (Height - 6));
		}

		// an item of Item_battle on the map, for its live time
		public MapItem DropItem(int type, float x, float y)
		{
			PropRow prop = m_Data.Prop(type);
			float live = prop != null ? prop.LiveTime : 30;
			MapItem item = new MapItem { ID = NextId(), Type = type, X = x, Y = y, ExpireAt = Now + live };
			Items[item.ID] = item;
			m_NewItems.Add(new Food { ID = item.ID, x = item.X, y = item.Y, Type = item.Type, Class = item.Type, TimeLeft = (int)(live * 1000) });
			return item;
		}

		// a food of that weight on the map (1, 5 and 10 are the scene's three kinds)
		public MapFood DropFood(int weight, float x, float y)
		{
			int cls = weight >= Scene.FoodMass3 ? 1003 : weight >= Scene.FoodMass2 ? 1002 : 1001;
			MapFood fd = new MapFood { ID = NextId(), X = x, Y = y, Weight = weight, Class = cls };
			Foods[fd.ID] = fd;
			m_NewFoods.Add(new Food { ID = fd.ID, x = fd.X, y = fd.Y, Radius = FoodRadius(weight), Class = cls, Weight = weight });
			return fd;
		}

		// ---------- what goes out ----------

		public Cell CellOf(Fighter f, FighterCell c)
		{
			return new Cell
			{
				ID = c.ID,
				x = c.X,
				y = c.Y,
				Radius = RadiusOf(c.Mass),
				Speed = c.Speed,
				Direction = c.Direction,
				BaseCellID = c.BaseCellID,
				PlayerID = f.ID,
				MaxSpeed = MaxSpeedOf(c.Mass) * SpeedFactor(f),
				Mass = c.Mass,
			};
		}

		private void SendTick()
		{
			S2CMsgUpdateNotify u = new S2CMsgUpdateNotify();
			u.timeremain = TimeLeftMs;
			foreach (Fighter f in Fighters)
			{
				foreach (FighterCell c in f.Cells)
					u.UpdateCells.Add(CellOf(f, c));
			}
			u.DeleteCells.AddRange(m_DeleteCells);
			u.DeleteFoods.AddRange(m_DeleteFoods);
			u.NewFoods.AddRange(m_NewFoods);
			u.NewBattleItems.AddRange(m_NewItems);
			u.BulletFoods.AddRange(m_BulletFoods);
			foreach (MapBullet b in Bullets.Values)
			{
				u.UpdateBullets.Add(new ProtoLib.Bullet
				{
					ID = b.ID,
					x = b.X,
					y = b.Y,
					Radius = b.Radius,
					Class = b.Class,
					CellID = b.CellID,
					oldx = b.OldX,
					oldy = b.OldY,
					Speed = b.Speed,
					Direction = b.Direction,
				});
			}
			u.DeleteBullets.AddRange(m_DeleteBullets);
			u.NewVirus.AddRange(m_NewVirus);
			u.DeleteVirus.AddRange(m_DeleteVirus);
			u.Triggers.AddRange(m_Triggers);

			byte[] board = BoardFrame();
			foreach (Fighter f in Fighters)
			{
				BattleClient client = f.Client;
				if (client == null || !client.Ready)
					continue;
				foreach (byte[] frame in m_Before)
					client.Send(frame);
				u.EatCount = f.EatStreak;
				client.Send(u.Serialize());
				List<FighterCell> stops;
				if (m_SplitStops.TryGetValue(f, out stops))
				{
					S2CMsgSplitStop s = new S2CMsgSplitStop();
					foreach (FighterCell c in stops)
						s.Cells.Add(CellOf(f, c));
					client.Send(s.Serialize());
				}
				foreach (byte[] frame in m_After)
					client.Send(frame);
				client.Send(board);
			}
			SendTeamsAndWatchers(u, board);

			MapFood told;
			foreach (Food fd in m_NewFoods)
				if (Foods.TryGetValue(fd.ID, out told))
					told.Told = true;
			foreach (BulletFood fd in m_BulletFoods)
				if (Foods.TryGetValue(fd.ID, out told))
					told.Told = true;
			MapItem toldItem;
			foreach (Food i in m_NewItems)
				if (Items.TryGetValue(i.ID, out toldItem))
					toldItem.Told = true;
			m_DeleteCells.Clear();
			m_DeleteFoods.Clear();
			m_NewFoods.Clear();
			m_NewItems.Clear();
			m_BulletFoods.Clear();
			m_DeleteBullets.Clear();
			m_NewVirus.Clear();
			m_DeleteVirus.Clear();
			m_Triggers.Clear();
			m_Before.Clear();
			m_After.Clear();
			m_SplitStops.Clear();
		}

		// everyone by mass, biggest first
		public List<Fighter> Ranking()
		{
			return Fighters.OrderByDescending(f => f.TotalMass).ThenBy(f => f.DeadCount).ThenBy(f => f.ID).ToList();
		}

		private byte[] BoardFrame()
		{
			List<Fighter> ranking = Ranking();
			ByteBuffer b = ByteBuffer.Allocate(16 + ranking.Count * 32);
			b.WriteInt((int)EMsgID.BATTLE_BILL_BOARD);
			b.WriteInt(ranking.Count);
			foreach (Fighter f in ranking)
				new LeaderInfo { ID = f.ID, Name = f.Name, TotalMass = BoardMass(f.TotalMass) }.Write(b);
			return b.ToArray();
		}

		// the answer to C2SPlayerEnter: the battle, the map and the player's own cell
		public byte[] EnterFrame(Fighter f)
		{
			// the items left keep to the front slots, in the order the client puts them
			List<int> items = f.Slots.Where(s => s != 0).ToList();
			for (int i = 0; i < f.Slots.Length; ++i)
				f.Slots[i] = i < items.Count ? items[i] : 0;
			FighterCell first = f.Cells.FirstOrDefault();
			S2CMsgEnterGameRtn e = new S2CMsgEnterGameRtn
			{
				Type = Type,
				PlayerID = f.ID,
				Name = f.Name,
				Class = f.Class,
				Skin = f.Skin,
				Halo = f.Halo,
				Trail = f.Trail,
				Bullet = f.Bullet,
				TeamID = f.TeamID,
				MapID = Scene.Id,
				gameWidth = Width,
				gameHeight = Height,
				BaseRadius = BaseRadius,
				CellID = first != null ? first.ID : 0,
				x = first != null ? first.X : 0,
				y = first != null ? first.Y : 0,
				MaxSpeed = first != null ? MaxSpeedOf(first.Mass) : BaseSpeed,
				DeadCount = Math.Min(f.DeadCount, 6),     // the client counts its deaths up to six
				SplitMass = SplitMass,
				BulletMass = BulletMass,
				SlotCount = f.SlotCount,
				BattleItems = items,
			};
			return e.Serialize();
		}

		// the answer to C2SPlayerReady: everything on the map
		public byte[] ReadyFrame()
		{
			ByteBuffer b = ByteBuffer.Allocate(4096);
			b.WriteInt((int)EMsgID.BATTLE_READY_ACK);
			b.WriteInt(Viruses.Count);
			foreach (MapVirus v in Viruses.Values)
				new Virus { ID = v.ID, x = v.X, y = v.Y, Radius = v.Radius, Class = v.Class }.Write(b);
			b.WriteInt(Fighters.Count);
			foreach (Fighter f in Fighters)
				PlayerOf(f).Write(b);
			List<MapFood> foods = Foods.Values.Where(f => f.Class != (int)ENUM_MODEL_CLASS.MODEL_CLASS_BULLET_FOOD).ToList();
			b.WriteInt(foods.Count);
			foreach (MapFood fd in foods)
			{
				b.WriteInt(fd.ID);
				b.WriteFloat(fd.X);
				b.WriteFloat(fd.Y);
				b.WriteInt(fd.Weight);
			}
			b.WriteInt(Items.Count);
			foreach (MapItem i in Items.Values)
			{
				b.WriteInt(i.ID);
				b.WriteInt(i.Type);
				b.WriteFloat(i.X);
				b.WriteFloat(i.Y);
				b.WriteInt((int)Math.Max(0, (i.ExpireAt - Now) * 1000));
			}
			List<MapFood> bulletFoods = Foods.Values.Where(f => f.Class == (int)ENUM_MODEL_CLASS.MODEL_CLASS_BULLET_FOOD).ToList();
			b.WriteInt(bulletFoods.Count);
			foreach (MapFood fd in bulletFoods)
			{
				b.WriteInt(fd.ID);
				b.WriteFloat(fd.X);
				b.WriteFloat(fd.Y);
			}
			b.WriteInt(EventID);
			b.WriteInt(EventParam);
			b.WriteInt(EventID != 0 ? (int)Math.Max(0, (EventEnd - Now) * 1000) : 0);
			return b.ToArray();
		}

		public static ProtoLib.Player PlayerOf(Fighter f)
		{
			return new ProtoLib.Player { ID = f.ID, Name = f.Name, Class = f.Class, Halo = f.Halo, Trail = f.Trail, Bullet = f.Bullet, Skin = f.Skin, TeamID = f.TeamID };
		}

		public byte[] PlayerEnterFrame(Fighter f)
		{
			S2CMsgPlayerEnter e = new S2CMsgPlayerEnter { PlayerID = f.ID, Name = f.Name, Class = f.Class, Skin = f.Skin, Halo = f.Halo, Trail = f.Trail, Bullet = f.Bullet, TeamID = f.TeamID };
			return e.Serialize();
		}

		public void Broadcast(byte[] frame)
		{
			foreach (Fighter f in Fighters)
			{
				if (f.Client != null && f.Client.Ready)
					f.Client.Send(frame);
			}
			SendToWatchers(frame);
		}

		public static float Dist(float x1, float y1, float x2, float y2)
		{
			float dx = x1 - x2, dy = y1 - y2;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}

		// v within lo..hi; a range turned over (a cell wider than the map between its walls) gives its middle
		public static float Clamp(float v, float lo, float hi)
		{
			if (lo > hi)
				return (lo + hi) / 2;
			return v < lo ? lo : v > hi ? hi : v;
		}
	}
}
