// Stand-in for the game's servers: the battle server — /game/town/startbattle hands out a room's BattleUrl, the battle socket (one room per URL) answers enter and ready, a timer runs each room, and the settle at the end pays the players.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using ProtoLib;

namespace GameServerStandIn
{
	public partial class Character
	{
		public int TopStar;            // the most stars he ever had
		public int MatchTotal;         // the points of his knock-out battles added up
	}

	public partial class World
	{
		// the length of a battle in seconds; 0 = the scene's own time
		public double BattleSeconds;
		// bots in each new room
		public int BattleBots = 4;
		// the running rooms by id
		public readonly Dictionary<int, BattleRoom> BattleRooms = new Dictionary<int, BattleRoom>();
		public BattleService Battle;
	}

	// a socket on the battle port: frames go out in order through its own queue
	public class BattleClient
	{
		public WebSocket Socket;
		public BattleRoom Room;
		public Fighter Fighter;
		public bool Ready;
		private readonly Channel<byte[]> m_Out = Channel.CreateUnbounded<byte[]>();

		public void Send(byte[] frame)
		{
			m_Out.Writer.TryWrite(frame);
		}

		public void Finish()
		{
			m_Out.Writer.TryComplete();
		}

		public async Task SendLoop()
		{
			try
			{
				await foreach (byte[] frame in m_Out.Reader.ReadAllAsync())
				{
					if (Socket.State != WebSocketState.Open)
						break;
					await Socket.SendAsync(new ArraySegment<byte>(frame), WebSocketMessageType.Binary, true, CancellationToken.None);
				}
			}
			catch (Exception)
			{
			}
		}
	}

	public class BattleService
	{
		private readonly GameServer m_Server;
		private readonly World m_World;
		private readonly BattleData m_Data;
		private readonly Timer m_Timer;
		private readonly Random m_Random = new Random();
		private int m_NextRoom = 1;
		private int m_Ticking;

		public List<int> PetIds { get; private set; }
		public BattleData Data { get { return m_Data; } }

		public BattleService(GameServer server)
		{
			m_Server = server;
			m_World = server.World;
			m_Data = BattleData.Load(m_World.Data.Folder);
			PetIds = m_World.Data.Pets.Select(p => p.Id).ToList();
			m_World.Battle = this;
			server.BattleHandler = Handle;
			server.Town.Route("/game/town/startbattle", StartBattle);
			server.Town.Route("/game/town/buybattleitem", BuyBattleItem);
			server.Town.Route("/game/town/openslot", OpenSlot);
			server.Town.Route("/game/friend/getsocialid", GetSocialId);
			server.Town.Route("/game/town/chestreward", ChestReward);
			m_Timer = new Timer(OnTimer, null, (int)(BattleRoom.Tick * 1000), (int)(BattleRoom.Tick * 1000));
		}

		// ---------- town ----------

		// POST type=<battle type>: a new room for the character (or his running one) and its BattleUrl
		private JsonNode StartBattle(WebRequest req, Account a, Character c)
		{
			int type = req.GetInt("type", 0);
			if (type < 0 || type > 4)
				return Answer.Rt(1, "bad type");
			if (type == 1 || type == (int)BattleTask.TaskLinkType.BLT_MATCH_ROOM)
				return m_Server.Matches.StartBattle(type, a, c);
			if (RoomOf(c) == null)
				CreateRoom(type, new[] { c });
			JsonObject j = Answer.Rt(0);
			j["BattleUrl"] = c.BattleUrl;
			return j;
		}

		// the settle screen: whom he follows and whom he blocked, to hide their follow buttons
		private JsonNode GetSocialId(WebRequest req, Account a, Character c)
		{
			JsonObject j = Answer.Rt(0);
			j["Attention"] = Answer.Ints(c.Attentions.OrderBy(i => i));
			j["Ban"] = Answer.Ints(c.Bans.Keys.OrderBy(i => i));
			return j;
		}

		// id=<chest>: the chest of the arena, once its battles are fought (or any battle was, for a grade left behind)
		private JsonNode ChestReward(WebRequest req, Account a, Character c)
		{
			ChestRow chest = m_Data.Chests.FirstOrDefault(r => r.Id == req.GetInt("id", 0));
			if (chest == null)
				return Answer.Rt(1, "no such chest");
			int count;
			c.ChestCount.TryGetValue(chest.Id, out count);
			bool below = chest.Grade < m_Data.GradeIdOf(c.Star);
			if (c.ChestReward.Contains(chest.Id) || (count < chest.Battles && !(below && count > 0)))
				return Answer.Rt(2, "chest not ready");
			int addDiamond = m_Random.Next(chest.DiamondMin, chest.DiamondMax + 1);
			int addCoin = m_Random.Next(chest.CoinMin, chest.CoinMax + 1);
			c.Diamond += addDiamond;
			c.Coin += addCoin;
			c.ChestReward.Add(chest.Id);
			JsonObject j = Answer.Rt(0);
			j["Diamond"] = c.Diamond;
			j["Coin"] = c.Coin;
			j["AddDiamond"] = addDiamond;
			j["AddCoin"] = addCoin;
			return j;
		}

		// id=<prop>: a starting item for the next item battle, paid in diamonds
		private JsonNode BuyBattleItem(WebRequest req, Account a, Character c)
		{
			PropRow prop = m_Data.Prop(req.GetInt("id", 0));
			if (prop == null || prop.Type == 0)
				return Answer.Rt(1, "no such item");
			if (c.BattleItems.Contains(prop.Id))
				return Answer.Rt(2, "already have it");
			if (c.BattleItems.Count >= c.SlotCount)
				return Answer.Rt(3, "no free slot");
			if (c.Diamond < prop.Price)
				return Answer.Rt(4, "not enough diamonds");
			c.Diamond -= prop.Price;
			c.BattleItems.Add(prop.Id);
			return Answer.Rt(0);
		}

		// the next item slot: the third for 300, the fourth for 500 diamonds
		private JsonNode OpenSlot(WebRequest req, Account a, Character c)
		{
			if (c.SlotCount >= 4)
				return Answer.Rt(1, "all slots open");
			int price = c.SlotCount == 2 ? 300 : 500;
			if (c.Diamond < price)
				return Answer.Rt(2, "not enough diamonds");
			c.Diamond -= price;
			c.SlotCount++;
			return Answer.Rt(0);
		}

		// ---------- rooms ----------

		public BattleRoom RoomOf(Character c)
		{
			if (string.IsNullOrEmpty(c.BattleUrl))
				return null;
			lock (m_World.BattleRooms)
			{
				foreach (BattleRoom r in m_World.BattleRooms.Values)
				{
					if (!r.Over && m_Server.BattleUrl(r.Path) == c.BattleUrl)
						return r;
				}
			}
			return null;
		}

		// a room of the type on the map the first player's stars pick, with the players and the world's bots
		public BattleRoom CreateRoom(int type, IEnumerable<Character> players)
		{
			List<Character> list = players.ToList();
			int star = list.Count > 0 ? list[0].Star : 0;
			SceneRow scene = m_Data.SceneFor(type, star);
			double seconds = m_World.BattleSeconds > 0 ? m_World.BattleSeconds : scene.Seconds;
			BattleRoom room;
			lock (m_World.BattleRooms)
				room = new BattleRoom(this, m_Data, m_NextRoom++, type, scene, seconds);
			lock (room.Lock)
			{
				foreach (Character c in list)
				{
					Fighter f = new Fighter
					{
						ID = c.Pid,
						Name = c.Name,
						Area = c.Location ?? string.Empty,
						Character = c,
						Class = c.BattlePet != 0 ? c.BattlePet : (PetIds.Count > 0 ? PetIds[0] : 10000),
						Halo = c.UsedItems.FirstOrDefault(i => i / 1000 == 1),
						Trail = c.UsedItems.FirstOrDefault(i => i / 1000 == 2),
						Bullet = c.UsedItems.FirstOrDefault(i => i / 1000 == 3),
						SlotCount = Math.Min(c.SlotCount, 4),
					};
					PetState pet;
					if (c.Pets.TryGetValue(f.Class, out pet))
						f.Skin = pet.SkinChoice;
					if (type == 2)
					{
						// the starting items go into the slots; they are spent on this battle
						for (int i = 0; i < c.BattleItems.Count && i < f.SlotCount; ++i)
							f.Slots[i] = c.BattleItems[i];
						c.BattleItems.Clear();
					}
					room.AddFighter(f);
					c.BattleUrl = m_Server.BattleUrl(room.Path);
					c.InBattle = true;
				}
				for (int i = 0; i < m_World.BattleBots && room.Fighters.Count < Math.Max(room.Scene.MaxPlayers, 2); ++i)
				{
					Fighter bot = new Fighter
					{
						ID = i + 1,
						Name = m_Data.Names.Count > 0 ? m_Data.Names[(room.ID * 3 + i) % m_Data.Names.Count] : "Bot " + (i + 1),
						Class = PetIds.Count > 0 ? PetIds[(room.ID + i) % PetIds.Count] : 10000,
					};
					room.AddFighter(bot);
				}
			}
			// the timer runs it from now on
			lock (m_World.BattleRooms)
				m_World.BattleRooms[room.ID] = room;
			return room;
		}

		private BattleRoom FindRoom(string path)
		{
			lock (m_World.BattleRooms)
			{
				foreach (BattleRoom r in m_World.BattleRooms.Values)
				{
					if ("/" + r.Path == path)
						return r;
				}
			}
			return null;
		}

		// the rooms stop with the server
		public void Stop()
		{
			m_Timer.Dispose();
		}

		private void OnTimer(object state)
		{
			if (Interlocked.Exchange(ref m_Ticking, 1) == 1)
				return;
			try
			{
				List<BattleRoom> rooms;
				lock (m_World.BattleRooms)
					rooms = m_World.BattleRooms.Values.ToList();
				foreach (BattleRoom r in rooms)
				{
					try
					{
						lock (r.Lock)
							r.Step();
					}
					catch (Exception e)
					{
						Console.Error.WriteLine("GameServer battle " + r.ID + ": " + e);
					}
				}
			}
			finally
			{
				Interlocked.Exchange(ref m_Ticking, 0);
			}
		}

		// ---------- the socket ----------

		public async Task Handle(HttpListenerContext ctx)
		{
			if (!ctx.Request.IsWebSocketRequest)
			{
				Answer.NotFound(ctx);
				return;
			}
			BattleRoom room = FindRoom(ctx.Request.Url.AbsolutePath.TrimEnd('/'));
			HttpListenerWebSocketContext ws = await ctx.AcceptWebSocketAsync(null);
			BattleClient client = new BattleClient { Socket = ws.WebSocket, Room = room };
			Task sending = client.SendLoop();
			try
			{
				await ReceiveLoop(client);
			}
			finally
			{
				if (room != null)
				{
					lock (room.Lock)
					{
						if (client.Fighter != null && client.Fighter.Client == client)
							client.Fighter.Client = null;
						room.Watchers.Remove(client);
					}
				}
				client.Finish();
				await sending;
				client.Socket.Dispose();
			}
		}

		private Task ReceiveLoop(BattleClient client)
		{
			return ChatService.ReceiveFrames(client.Socket, "battle", frame =>
			{
				Dispatch(client, frame);
				return Task.CompletedTask;
			});
		}

		private void Dispatch(BattleClient client, byte[] frame)
		{
			BattleRoom room = client.Room;
			int id = ChatService.MsgIdOf(frame);
			if ((EMsgID)id == EMsgID.BATTLE_ENTER_REQ)
			{
				C2SPlayerEnter enter = new C2SPlayerEnter();
				enter.Deserialize(frame);
				Enter(client, enter.PlayerID);
				return;
			}
			if (m_Server.Matches.OnBattleFrame(client, id, frame))
				return;
			Fighter f = client.Fighter;
			if (room == null || f == null)
				return;
			lock (room.Lock)
			{
				if (room.Over || f.Client != client)
					return;
				switch ((EMsgID)id)
				{
					case EMsgID.BATTLE_READY_REQ:
						Ready(client);
						break;
					case EMsgID.BATTLE_MOVE_REQ:
						{
							C2SPlayerMove m = new C2SPlayerMove();
							m.Deserialize(frame);
							room.Move(f, m);
						}
						break;
					case EMsgID.WD_PLAYER_SPLIT_REQ:
						{
							C2SPlayerSplit m = new C2SPlayerSplit();
							m.Deserialize(frame);
							room.Split(f, m);
						}
						break;
					case EMsgID.BATTLE_FIRE_REQ:
						{
							C2SPlayerFire m = new C2SPlayerFire();
							m.Deserialize(frame);
							room.Fire(f, m);
						}
						break;
					case EMsgID.WD_USE_ITEM_REQ:
						{
							C2SPlayerUseItem m = new C2SPlayerUseItem();
							m.Deserialize(frame);
							room.UseItem(f, m);
						}
						break;
					case EMsgID.BATTLE_RESPAWN_REQ:
						room.Respawn(f);
						break;
					default:
						Console.Error.WriteLine("GameServer battle: message " + id + " not handled");
						break;
				}
			}
		}

		// the player of this room's URL; anyone else (or a room that is over) is sent back to the city
		private void Enter(BattleClient client, int playerId)
		{
			BattleRoom room = client.Room;
			Fighter f = null;
			if (room != null)
			{
				lock (room.Lock)
				{
					f = room.Over ? null : room.Find(playerId);
					if (f != null && !f.IsBot)
					{
						BattleClient old = f.Client;
						f.Client = client;
						client.Fighter = f;
						if (old != null && old != client)
							old.Finish();
						client.Send(room.EnterFrame(f));
						return;
					}
				}
			}
			ByteBuffer closed = ByteBuffer.Allocate(4);
			closed.WriteInt((int)EMsgID.WD_SOCKET_CLOSED);
			client.Send(closed.ToArray());
			client.Finish();
		}

		private void Ready(BattleClient client)
		{
			BattleRoom room = client.Room;
			client.Send(room.ReadyFrame());
			client.Ready = true;
			// no one eats him while his screen is still loading
			client.Fighter.SafeUntil = Math.Max(client.Fighter.SafeUntil, room.Now + 5);
			byte[] enter = room.PlayerEnterFrame(client.Fighter);
			foreach (Fighter o in room.Fighters)
			{
				if (o != client.Fighter && o.Client != null && o.Client.Ready)
					o.Client.Send(enter);
			}
			room.SendToWatchers(enter);
		}

		// ---------- the end ----------

		// diamonds for coming back before the free count-down is over
		public void PayRelive(Character c, int diamonds)
		{
			lock (m_World.Lock)
				c.Diamond = Math.Max(0, c.Diamond - diamonds);
		}

		// the time is up: each player gets his rank and rewards, his character is paid, the room closes
		public void Settle(BattleRoom room)
		{
			room.Over = true;
			List<Fighter> ranking = room.Ranking();
			List<SettleInfo> top = new List<SettleInfo>();
			for (int i = 0; i < ranking.Count && i < 10; ++i)
				top.Add(SettleOf(room, ranking[i], i + 1));

			for (int i = 0; i < ranking.Count; ++i)
			{
				Fighter f = ranking[i];
				Character c = f.Character;
				if (c == null)
					continue;
				int rank = i + 1;
				SettleInfo mine = SettleOf(room, f, rank);
				int score = ScoreOf(f);
				S2CMsgGameSettle s = new S2CMsgGameSettle
				{
					Area = f.Area,
					TopStar = c.TopStar,
					TotalMass = mine.TotalMass,
					Rank = rank,
					TotalEat = f.TotalEat,
					Coins = mine.Coin,
					Tickets = mine.Ticket,
					NewRecord = room.Type == 0 && score > c.TopSinglePoint ? 1 : 0,
					Score = room.Type >= 3 ? score : 0,
					TotalScore = room.Type == 3 ? c.MatchTotal + score : room.Type == 4 ? score : 0,
				};
				s.settleplayer.AddRange(top);
				foreach (KeyValuePair<int, int> kv in f.Loot)
					s.LootItems.Add(new[] { kv.Key, kv.Value });

				lock (m_World.Lock)
				{
					c.Coin += mine.Coin;
					c.Ticket += mine.Ticket;
					if (room.Type == 0)
					{
						// the battle counts for the chest of his grade
						ChestRow chest = m_Data.Chests.FirstOrDefault(r => r.Grade == m_Data.GradeIdOf(c.Star));
						if (chest != null && !c.ChestReward.Contains(chest.Id))
						{
							int done;
							c.ChestCount.TryGetValue(chest.Id, out done);
							c.ChestCount[chest.Id] = Math.Min(done + 1, chest.Battles);
						}
						c.Star += m_Data.StarsFor(c.Star, rank);
						c.TopStar = Math.Max(c.TopStar, c.Star);
						c.TopSinglePoint = Math.Max(c.TopSinglePoint, score);
					}
					if (room.Type == 3)
						c.MatchTotal += score;
					foreach (KeyValuePair<int, int> kv in f.Loot)
					{
						int n;
						c.Items.TryGetValue(kv.Key, out n);
						c.Items[kv.Key] = n + kv.Value;
					}
					c.TotalGame++;
					c.TotalEat += f.TotalEat;
					c.TotalBeEaten += f.DeadCount;
					m_World.CountBattle(c, room, f, rank);
					c.BattleUrl = string.Empty;
					c.InBattle = false;
				}
				if (f.Client != null)
					f.Client.Send(room.Type == 1 ? room.TeamSettleFrame() : SettleFrame(s));
			}
			m_Server.Matches.OnSettle(room, ranking);
			lock (m_World.BattleRooms)
				m_World.BattleRooms.Remove(room.ID);
		}

		private static int ScoreOf(Fighter f)
		{
			return BattleRoom.ScoreOf(BattleRoom.BoardMass(f.TotalMass));
		}

		// coins for the first ten (none in knock-out and match battles, which give points), tickets for the first three of an item battle
		private static SettleInfo SettleOf(BattleRoom room, Fighter f, int rank)
		{
			int boardMass = BattleRoom.BoardMass(f.TotalMass);
			return new SettleInfo
			{
				ID = f.ID,
				Name = f.Name,
				Area = f.Area,
				TotalMass = boardMass,
				TotalEat = f.TotalEat,
				Coin = rank <= 10 && room.Type < 3 ? (11 - rank) * 10 : 0,
				Ticket = room.Type == 2 && rank <= 3 ? 4 - rank : 0,
				Pet = f.Class,
				Skin = f.Skin,
				Halo = f.Halo,
				Tail = f.Trail,
				Score = BattleRoom.ScoreOf(boardMass),
			};
		}

		private static byte[] SettleFrame(S2CMsgGameSettle s)
		{
			ByteBuffer b = ByteBuffer.Allocate(256);
			b.WriteInt((int)EMsgID.BATTLE_SETTLE_NOTIFY);
			b.WriteString(s.Area ?? string.Empty);
			b.WriteInt(s.TopStar);
			b.WriteInt(s.TotalMass);
			b.WriteInt(s.Rank);
			b.WriteInt(s.TotalEat);
			b.WriteInt(s.Coins);
			b.WriteInt(s.Tickets);
			b.WriteInt(s.NewRecord);
			b.WriteInt(s.settleplayer.Count);
			foreach (SettleInfo i in s.settleplayer)
				i.Write(b);
			b.WriteInt(s.LootItems.Count);
			foreach (int[] loot in s.LootItems)
			{
				b.WriteInt(loot[0]);
				b.WriteInt(loot[1]);
			}
			b.WriteInt(s.Score);
			b.WriteInt(s.TotalScore);
			return b.ToArray();
		}
	}
}
