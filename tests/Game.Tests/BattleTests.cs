/*
 * Drives the game client through battles against a local game server, and checks the server's
 * battle rules directly. The first group starts a player process, reaches the city and starts a
 * battle. It then reaches into the server's single BattleRoom under room.Lock to place bots, food
 * or deadlines, and asserts on both the client's UI dump and the server's fighters. The rules
 * group builds a BattleRoom by hand with NewRoom and AddAt and calls Step, Move, Split, Fire and
 * the item methods one at a time, so each tick is explicit. The socket and town tests send raw
 * WebSocket frames and HTTP requests and read the JSON answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using GameServerStandIn;
using ProtoLib;
using Xunit;

public class BattleTests
{
	// ---------- the jobs, played from the player's start ----------

	[Fact]
	public void EatenInTheBattlesLastSecondsTheSettleAndTheCityComeWithNoException()
	{
		using (GameSession session = new GameSession())
		{
			// A 15 s battle, so the settle comes well inside the 20 s wait for FinalRank below.
			session.World.BattleSeconds = 15;
			using (PlayerProcess player = session.StartPlayer(NewUser(session)))
			{
				StartSoloBattle(player);
				BattleRoom room = Room(session);
				// a big bot beside the player, no trap to split it, and the battle's end 0.8 s away: the eaten cell
				// still moves onto it when the settle comes
				lock (room.Lock)
				{
					room.Viruses.Clear();
					room.Seconds = room.Now + 0.8;
					// Mass 400 with an offset of 11 toward the map's middle puts the bot beside
					// the player rather than on him.
					EatMe(room, session, 400, 11);
				}
				// FinalRank shows on the settle screen, so the death count is read only once the
				// battle is over.
				player.WaitFor("FinalRank", 20);
				// his death counts, though a slow client may have asked to relive before the settle reached it
				lock (room.Lock)
					Assert.True(room.Fighters.First(f => !f.IsBot).DeadCount > 0, "eaten before the settle");
				player.Run("wait 1");   // the eaten cell reaches its killer under the settle screen
				// A touch anywhere, then the background, leaves the settle screen for the rank
				// list.
				player.Run("press 640 360");
				player.Run("release");
				player.Run("click bg_texture");
				player.WaitFor("ui_scene_rank");
				player.Run("click btn_close");
				player.WaitFor("ui_scene_home", 15);
				City.NoExceptions(player);
			}
		}
	}

	[Fact]
	public void SoloBattleStartsFromTheArenaAndTheMoveReachesTheServer()
	{
		using (GameSession session = new GameSession())
		{
			// No bots, so nothing eats or blocks the cell while it moves.
			session.World.BattleBots = 0;
			using (PlayerProcess player = session.StartPlayer(NewUser(session)))
			{
				string ui = StartSoloBattle(player);
				Assert.Contains("label_battletime", ui);
				Assert.Contains("Btn_Split", ui);

				FighterCell cell = OwnCell(session);
				// The position before the drag; the check below needs the server's cell to end
				// more than 3 units from it.
				float x = cell.X, y = cell.Y;
				// Press and drag 100 pixels to the right act as the joystick. Holding for 1.5 s
				// gives the server many ticks to move the cell.
				player.Run("press 640 360");
				player.Run("drag 740 360");
				player.Run("wait 1.5");
				player.Run("release");

				Fighter me = Me(session);
				lock (Room(session).Lock)
				{
					// Rate above zero shows that a move message reached the fighter.
					Assert.True(me.Rate > 0, "the joystick's move reached the server");
					Assert.True(BattleRoom.Dist(x, y, me.Cells[0].X, me.Cells[0].Y) > 3, "the cell moved on the server");
				}
				City.NoExceptions(player);
			}
		}
	}

	[Fact]
	public void EatingFoodRaisesTheScore()
	{
		using (GameSession session = new GameSession())
		{
			// With no bots, only the dropped food can change the score.
			session.World.BattleBots = 0;
			using (PlayerProcess player = session.StartPlayer(NewUser(session)))
			{
				StartSoloBattle(player);
				// Waits until the score label is shown, then reads it. Score gives -1 if the label
				// is absent.
				int before = Score(player.WaitFor("克\""));

				// a big food right under the player's cell: the next tick eats it
				BattleRoom room = Room(session);
				float mass;
				lock (room.Lock)
				{
					FighterCell cell = Me(session).Cells[0];
					mass = cell.Mass;
					// Food of weight 10 at the cell's own spot. Doing this under the lock keeps a
					// tick from running between reading the cell and dropping the food.
					room.DropFood(10, cell.X, cell.Y);
				}
				string ui = player.Run("ui");
				// Polls up to 20 times, 0.25 s apart (about 5 s), until the shown score passes the
				// old one.
				for (int i = 0; i < 20 && Score(ui) <= before; i++)
				{
					player.Run("wait 0.25");
					ui = player.Run("ui");
				}
				Assert.True(Score(ui) > before, ui);
				// The server side: the mass is at least the old mass plus the food's 10.
				lock (room.Lock)
					Assert.True(Me(session).TotalMass >= mass + 10);
			}
		}
	}

	[Fact]
	public void TheSettleScreenShowsTheServersResultAndLeadsBackToTheCity()
	{
		using (GameSession session = new GameSession())
		{
			// An 8 s battle keeps the wait for the settle short.
			session.World.BattleSeconds = 8;
			string user = NewUser(session);
			Character c = session.World.FindCharacter(user);
			using (PlayerProcess player = session.StartPlayer(user))
			{
				StartSoloBattle(player);
				// safe from the bots: a death in the battle's last tenth of a second has the death panel look for
				// the eater's name in a battle screen that is gone
				lock (Room(session).Lock)
					Me(session).SafeUntil = Room(session).Now + 60;
				// Coins are read after the battle starts and before the settle pays.
				int coin = c.Coin;
				string ui = player.WaitFor("FinalRank", 20);
				Match rank = Regex.Match(ui, "FinalRank \\[UILabel \"Final rank: (\\d+)\"\\]");
				Assert.True(rank.Success, ui);
				int r = int.Parse(rank.Groups[1].Value);
				// The settle pays 10 coins per place above 11: rank 1 adds 100, rank 10 adds 10.
				// It also clears BattleUrl and counts one game.
				Assert.Equal(coin + (11 - r) * 10, c.Coin);
				Assert.Equal(string.Empty, c.BattleUrl);
				Assert.Equal(1, c.TotalGame);

				// a touch, the background, then the list of the battle's players and close
				player.Run("press 640 360");
				player.Run("release");
				player.Run("wait 0.3");
				player.Run("click bg_texture");
				ui = player.WaitFor("ui_scene_rank");
				// The rank list names this player.
				Assert.Contains("Name [UILabel \"" + user + "\"]", ui);
				player.Run("click btn_close");
				ui = player.WaitFor("ui_scene_home", 15);
				Assert.Contains("ui_scene_home", ui);
				City.NoExceptions(player);
			}
		}
	}

	[Fact]
	public void AnItemBattleUsesTheStartItemBoughtInTheItemArena()
	{
		using (GameSession session = new GameSession())
		{
			session.World.BattleBots = 0;
			string user = NewUser(session);
			Character c = session.World.FindCharacter(user);
			// 60 stars to open the item arena and 500 diamonds to buy from it.
			c.Star = 60;
			c.Diamond = 500;
			using (PlayerProcess player = session.StartPlayer(user))
			{
				ToCity(player);
				Assert.Contains("grade [UILabel \"段位   白银 II   60/150\"]", player.Run("ui"));
				player.Run("tap pvp");
				Assert.Contains("Title [UILabel \"白银-道具场\"]", player.WaitFor("ui_prop_template(Clone)"));
				// the first card is the mushroom: buy it as a start item
				player.Run("click ui_prop_template(Clone)");
				player.Run("click Unlock");
				player.Run("click msgbox_yes");
				player.WaitFor("tips_text");
				// The purchase goes into BattleItems and costs 100 diamonds, from 500 to 400.
				Assert.Equal(new List<int> { 40100 }, c.BattleItems);
				Assert.Equal(400, c.Diamond);

				player.Run("click MatchBattle");
				string ui = Playing(player);
				// The bought item shows in the first battle slot under the name 40100_0.
				Assert.Contains("40100_0", ui);
				Assert.Contains("Image [UISprite djicon_mushroom]", ui);
				// Using it empties slot 0 on the server and leaves a virus of class 3003 owned by
				// this player.
				player.Run("click 40100_0");
				ui = player.WaitFor("DJ_icon_disappear");
				Assert.DoesNotContain("40100_0", ui);
				lock (Room(session).Lock)
				{
					Assert.Equal(0, Me(session).Slots[0]);
					Assert.Contains(Room(session).Viruses.Values, v => v.Class == 3003 && v.OwnerID == c.Pid);
				}
				City.NoExceptions(player);
			}
		}
	}

	[Fact]
	public void LoggingInDuringABattleGoesBackIntoIt()
	{
		using (GameSession session = new GameSession())
		{
			session.World.BattleBots = 0;
			string user = NewUser(session);
			Character c = session.World.FindCharacter(user);
			// CreateRoom sets the character's BattleUrl (the settle test checks this), so the
			// login finds him already in a battle.
			BattleRoom room = session.World.Battle.CreateRoom(0, new[] { c });
			using (PlayerProcess player = session.StartPlayer(user))
			{
				player.WaitFor("btn_enter");
				player.Run("click btn_enter");
				string ui = player.WaitFor("label_battletime", 20);
				Assert.Contains("ui_battle(Clone)", ui);
				// A non-null Client shows that the client's socket joined the server's fighter.
				lock (room.Lock)
					Assert.NotNull(Me(session).Client);
			}
		}
	}

	[Fact]
	public void ABattleThatIsGoneSendsThePlayerToTheCity()
	{
		using (GameSession session = new GameSession())
		{
			string user = NewUser(session);
			Character c = session.World.FindCharacter(user);
			// A battle URL whose room does not exist on the server.
			c.BattleUrl = session.Server.BattleUrl("battle/999");
			using (PlayerProcess player = session.StartPlayer(user))
			{
				player.WaitFor("btn_enter");
				player.Run("click btn_enter");
				string ui = player.WaitFor("ui_scene_home", 20);
				Assert.Contains("ui_scene_home", ui);
				Assert.DoesNotContain("ui_battle", ui);
			}
		}
	}

	[Fact]
	public void EatenAgainAfterAReliveByACellWiderThanTheMapTheDeathPanelStillComes()
	{
		using (GameSession session = new GameSession())
		{
			// One bot: the one grown below.
			session.World.BattleBots = 1;
			session.World.BattleSeconds = 25;
			string user = NewUser(session);
			Character c = session.World.FindCharacter(user);
			int diamond = c.Diamond;
			using (PlayerProcess player = session.StartPlayer(user))
			{
				StartSoloBattle(player);
				BattleRoom room = Room(session);
				// a bot grown wider than the map (no traps to split it)
				lock (room.Lock)
				{
					room.Viruses.Clear();
					room.Fighters.First(f => f.IsBot).Cells[0].Mass = 20000;
				}
				// Two rounds: the second death is the one that comes after a relive.
				for (int death = 0; death < 2; death++)
				{
					// in the middle of the map, where the big cell is; eaten a second later
					lock (room.Lock)
					{
						Me(session).Cells[0].X = room.Width / 2;
						Me(session).Cells[0].Y = room.Height / 2;
						Me(session).SafeUntil = room.Now + 1;
					}
					Assert.Contains("ui_gameover", player.WaitFor("ui_gameover", 4));
					// the free relive once the count-down is over
					Assert.DoesNotContain("ui_gameover", player.WaitGone("ui_gameover", 20));
					// Five seconds to be alive again on the server, then the name over the new
					// cell on the client.
					WaitAlive(room, session, player, 5);
				}
				lock (room.Lock)
					Me(session).SafeUntil = room.Now + 60;
				Assert.Contains("FinalRank", player.WaitFor("FinalRank", 20));
				// Both relives were the free ones, so no diamonds were spent.
				Assert.Equal(diamond, c.Diamond);
				City.NoExceptions(player);
			}
		}
	}

	[Fact]
	public void AReliveTappedCostsWhatThePanelShowsAndTheEighthCountDownWaitedOutIsFree()
	{
		using (GameSession session = new GameSession())
		{
			session.World.BattleBots = 1;
			string user = NewUser(session);
			Character c = session.World.FindCharacter(user);
			// 200 diamonds pay for the seven tapped relives below.
			c.Diamond = 200;
			using (PlayerProcess player = session.StartPlayer(user))
			{
				StartSoloBattle(player);
				BattleRoom room = Room(session);
				// seven deaths, each relive tapped during the count-down for the diamonds the panel shows
				for (int death = 1; death <= 7; death++)
				{
					EatMe(room, session);
					Match price = Regex.Match(player.WaitFor("ui_gameover", 5), "DeathDiamond \\[UILabel \"(\\d+)\"\\]");
					Assert.True(price.Success);
					// The price per death is (min(death, 6) * 2 + 3) * 2: 10, 14, 18, 22, 26, then
					// 30 for the sixth and the seventh.
					Assert.Equal((Math.Min(death, 6) * 2 + 3) * 2, int.Parse(price.Groups[1].Value));
					int before = c.Diamond;
					// the panel fills in the eater's name a tenth of a second after it shows
					player.Run("wait 0.3");
					player.Run("click btn_relive");
					WaitAlive(room, session, player, 5);
					Assert.Equal(before - int.Parse(price.Groups[1].Value), c.Diamond);
				}
				// 10 + 14 + 18 + 22 + 26 + 30 + 30 = 150 spent out of 200.
				Assert.Equal(50, c.Diamond);

				// the eighth: the count-down waited out
				EatMe(room, session);
				player.WaitFor("ui_gameover", 5);
				// 20 s, because the count-down has to run out before the free relive.
				WaitAlive(room, session, player, 20);
				lock (room.Lock)
					Assert.Equal(8, Me(session).DeadCount);
				Assert.Equal(50, c.Diamond);
				City.NoExceptions(player);
			}
		}
	}

	// ---------- the battle's rules ----------

	[Fact]
	public void ABiggerCellEatsASmallerOneAndTheLastCellEatenIsADeath()
	{
		// Only the server's World and battle data are used; the room is driven by hand, with no
		// client.
		GameServer server = new GameServer(0, 0, 0, 0);
		BattleRoom room = NewRoom(server, 0);
		Fighter big = AddAt(room, 1, 50, 50, 30);
		// Mass 10 one unit from mass 30: eaten.
		Fighter small = AddAt(room, 2, 51, 50, 10);
		Fighter same = AddAt(room, 3, 80, 80, 10);
		// Two equal masses half a unit apart.
		Fighter twin = AddAt(room, 4, 80.5f, 80, 10);
		Fighter born = AddAt(room, 5, 20, 20, 10);
		// A mass 30 cell beside a mass 10 cell that is safe for the next 60 s.
		Fighter near = AddAt(room, 6, 20.5f, 20, 30);
		born.SafeUntil = room.Now + 60;
		// One tick settles all three pairs.
		room.Step();

		Assert.True(small.Dead);
		Assert.Equal(1, small.DeadCount);
		// 30 plus the eaten 10.
		Assert.True(big.TotalMass >= 40f);
		Assert.Equal(1, big.TotalEat);
		Assert.False(same.Dead || twin.Dead, "equal cells do not eat each other");
		Assert.False(born.Dead, "a new-born cell is not eaten");

		// back at once: before the free count-down, so for diamonds
		small.Character.Diamond = 50;
		room.Respawn(small);
		Assert.False(small.Dead);
		Assert.Equal(BattleRoom.StartMass, small.TotalMass);
		Assert.True(small.SafeUntil > room.Now);
		// The first relive costs 10 (death 1 in the price rule above), so 50 becomes 40.
		Assert.Equal(40, small.Character.Diamond);
	}

	[Fact]
	public void AMoveTakesTheClientsPositionWhenNearAndHeadsForTheTarget()
	{
		GameServer server = new GameServer(0, 0, 0, 0);
		BattleRoom room = NewRoom(server, 0);
		Fighter f = AddAt(room, 1, 50, 50, 10);
		FighterCell cell = f.Cells[0];

		// The client says the cell is at (51, 50), one unit from the server's (50, 50), and the
		// server takes it. SpeedRate 100 becomes Rate 1.
		room.Move(f, MoveTo(cell.ID, 51, 50, 51, 90, 100));
		Assert.Equal(51f, cell.X);
		Assert.Equal(1f, f.Rate);
		// A claimed position about 40 units off is not taken; X stays at 51.
		room.Move(f, MoveTo(cell.ID, 90, 90, 51, 90, 100));
		Assert.Equal(51f, cell.X);

		room.Step();
		Assert.Equal(51f, cell.X, 2);
		// The target (51, 90) lies straight along Y, so one tick at full rate moves MaxSpeedOf(10)
		// times Tick in Y only.
		Assert.Equal(50f + BattleRoom.MaxSpeedOf(10) * (float)BattleRoom.Tick, cell.Y, 2);

		// SpeedRate 0 makes the next tick leave the cell where it is.
		room.Move(f, MoveTo(cell.ID, cell.X, cell.Y, 51, 90, 0));
		float y = cell.Y;
		room.Step();
		Assert.Equal(y, cell.Y);
	}

	[Fact]
	public void SplitHalvesTheBigCellsOnlyAndATrapSplitsToo()
	{
		GameServer server = new GameServer(0, 0, 0, 0);
		BattleRoom room = NewRoom(server, 0);
		Fighter f = AddAt(room, 1, 50, 50, 40);
		Fighter small = AddAt(room, 2, 10, 10, 15);

		// Mass 40 splits into two cells of 20. The cell of mass 15 stays whole.
		room.Split(f, new C2SPlayerSplit { TargetX = 50, TargetY = 90 });
		room.Split(small, new C2SPlayerSplit { TargetX = 10, TargetY = 90 });
		Assert.Equal(2, f.Cells.Count);
		Assert.Equal(new[] { 20f, 20f }, f.Cells.Select(c => c.Mass));
		// The new half's BaseCellID points at the cell it came from.
		Assert.Equal(f.Cells[0].ID, f.Cells[1].BaseCellID);
		Assert.Single(small.Cells);

		room.Step();
		// The 600 ms sleep between the two ticks lets the push run out by the second Step.
		Thread.Sleep(600);
		room.Step();
		Assert.True(f.Cells[1].Y > 53, "the new half flew toward the target");
		Assert.Equal(0, f.Cells[1].PushEnd);

		// a big cell on a trap is split in pieces
		MapVirus trap = room.Viruses.Values.First(v => v.Class < 3003);
		Fighter big = AddAt(room, 3, trap.X, trap.Y, 60);
		room.Step();
		Assert.True(big.Cells.Count > 1);
		// Splitting keeps the mass: the pieces add up to at least 60.
		Assert.True(big.TotalMass >= 60f);
	}

	[Fact]
	public void FireCostsMassAndTheBulletEndsAsFood()
	{
		GameServer server = new GameServer(0, 0, 0, 0);
		BattleRoom room = NewRoom(server, 0);
		Fighter f = AddAt(room, 1, 50, 50, 30);
		Fighter small = AddAt(room, 2, 10, 10, 15);

		// Firing takes 10 from the mass 30 cell; the mass 15 cell fires nothing.
		room.Fire(f, new C2SPlayerFire { TargetX = 50, TargetY = 90 });
		room.Fire(small, new C2SPlayerFire { TargetX = 10, TargetY = 90 });
		Assert.Equal(20f, f.TotalMass);
		Assert.Equal(15f, small.TotalMass);
		MapBullet bullet = Assert.Single(room.Bullets.Values);
		Assert.Equal(f.Cells[0].ID, bullet.CellID);

		// After 700 ms the bullet's flight is over, and the next Step turns it into bullet food of
		// weight 10 further along Y.
		Thread.Sleep(700);
		room.Step();
		Assert.Empty(room.Bullets);
		MapFood food = Assert.Single(room.Foods.Values, x => x.Class == (int)ENUM_MODEL_CLASS.MODEL_CLASS_BULLET_FOOD);
		Assert.Equal(10, food.Weight);
		Assert.True(food.Y > 55);
	}

	[Fact]
	public void ItemsGoIntoFreeSlotsAndAUsedSlotEmpties()
	{
		GameServer server = new GameServer(0, 0, 0, 0);
		BattleRoom room = NewRoom(server, 2);
		Fighter f = AddAt(room, 1, 50, 50, 10);
		// Two slots, the first already holding an item.
		f.SlotCount = 2;
		f.Slots[0] = 40101;
		room.DropItem(40104, 50, 50);
		// The pickup does not show after the first tick after the drop; it shows after the second.
		room.Step();
		Assert.Equal(0, f.Slots[1]);
		room.Step();
		Assert.Equal(40104, f.Slots[1]);
		Assert.Empty(room.Items);

		// both slots full: a second item stays on the map
		room.DropItem(40105, 50, 50);
		room.Step();
		room.Step();
		Assert.Single(room.Items);

		// Using 40105, which no slot holds, changes nothing.
		room.UseItem(f, new C2SPlayerUseItem { ItemID = 40105, Index = 0 });
		Assert.Equal(new[] { 40101, 40104 }, f.Slots.Take(2));
		// Using 40101 empties the slot that held it and sets a speed boost.
		room.UseItem(f, new C2SPlayerUseItem { ItemID = 40101, Index = 1 });
		Assert.Equal(new[] { 0, 40104 }, f.Slots.Take(2));
		Assert.True(f.SpeedUntil > room.Now);
	}

	[Fact]
	public void TheSettlePaysTheCharacterAndCountsTheArenaChest()
	{
		GameServer server = new GameServer(0, 0, 0, 0);
		Character c = server.World.CreatePlayer("settle", tutorialDone: true);
		int coin = c.Coin;
		// CreateRoom gives the character a battle URL, which the settle clears again.
		BattleRoom room = server.World.Battle.CreateRoom(0, new[] { c });
		Assert.NotEqual(string.Empty, c.BattleUrl);
		lock (room.Lock)
		{
			// Mass 1000 to take first place. Done under the lock, as the room's own ticks would
			// be.
			room.Find(c.Pid).Cells[0].Mass = 1000;
			server.World.Battle.Settle(room);
		}

		// The stars that rank 1 in battle type 0 earns. They go to both Star and TopStar from
		// zero.
		int stars = server.World.Battle.Data.StarsFor(0, 1);
		Assert.True(stars > 0);
		// Rank 1 gives 100 coins, by the settle's rule of 10 per place above 11.
		Assert.Equal(coin + 100, c.Coin);
		Assert.Equal(stars, c.Star);
		Assert.Equal(stars, c.TopStar);
		Assert.Equal(1, c.TotalGame);
		Assert.Equal(string.Empty, c.BattleUrl);
		Assert.Equal(1, c.ChestCount[11]);
		// The settled room leaves the world's room table.
		Assert.DoesNotContain(room.ID, server.World.BattleRooms.Keys);
	}

	[Fact]
	public void TheBattleSocketAnswersEnterAndReadyAndTurnsStrangersAway()
	{
		using (GameSession session = new GameSession())
		{
			// Two bots, so the ready answer lists three players.
			session.World.BattleBots = 2;
			Character c = session.World.CreatePlayer("sock", tutorialDone: true);
			BattleRoom room = session.World.Battle.CreateRoom(0, new[] { c });
			using (ClientWebSocket ws = Connect(c.BattleUrl))
			{
				// A PlayerID that is not in the room is answered with WD_SOCKET_CLOSED.
				Send(ws, new C2SPlayerEnter { PlayerID = 12345 }.Serialize());
				Assert.Equal((int)EMsgID.WD_SOCKET_CLOSED, MsgId(Receive(ws)));
			}
			using (ClientWebSocket ws = Connect(c.BattleUrl))
			{
				Send(ws, new C2SPlayerEnter { PlayerID = c.Pid }.Serialize());
				S2CMsgEnterGameRtn enter = new S2CMsgEnterGameRtn();
				enter.Deserialize(Receive(ws));
				Assert.Equal(c.Pid, enter.PlayerID);
				// The map is square.
				Assert.Equal(enter.gameWidth, enter.gameHeight);
				lock (room.Lock)
					Assert.Equal(room.Find(c.Pid).Cells[0].ID, enter.CellID);

				Send(ws, new C2SPlayerReady().Serialize());
				S2CMsgGameReadyRtn ready = new S2CMsgGameReadyRtn();
				ready.Deserialize(Receive(ws));
				Assert.Equal(3, ready.Players.Count);
				Assert.NotEmpty(ready.Foods);

				// then the ticks: the own cell is in every update
				byte[] frame;
				// Skips any other frames until the first update notification.
				do
					frame = Receive(ws);
				while (MsgId(frame) != (int)EMsgID.BATTLE_UPDATE_NOTIFY);
				S2CMsgUpdateNotify update = new S2CMsgUpdateNotify();
				update.Deserialize(frame);
				Assert.Contains(update.UpdateCells, x => x.ID == enter.CellID && x.PlayerID == c.Pid);
			}
		}
	}

	[Fact]
	public void TheTownAnswersStartBattleAndTheItemArenasPurchases()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("town", tutorialDone: true);
			c.Diamond = 700;
			// Type 0 returns a ws URL on the battle port. Asking again returns the same URL, and
			// type 9 answers rt 1.
			string first = Town(session, c, "/game/town/startbattle", "type=0")["BattleUrl"].ToString();
			Assert.StartsWith("ws://127.0.0.1:" + session.Server.BattlePort + "/", first);
			Assert.Equal(first, Town(session, c, "/game/town/startbattle", "type=0")["BattleUrl"].ToString());
			Assert.Equal(1, (int)Town(session, c, "/game/town/startbattle", "type=9")["rt"]);

			// A second purchase of 40102 answers 2. 40103 answers 3 here, and 4 once a slot has
			// been opened.
			Assert.Equal(0, (int)Town(session, c, "/game/town/buybattleitem", "id=40102")["rt"]);
			Assert.Equal(2, (int)Town(session, c, "/game/town/buybattleitem", "id=40102")["rt"]);
			Assert.Equal(0, (int)Town(session, c, "/game/town/buybattleitem", "id=40101")["rt"]);
			Assert.Equal(3, (int)Town(session, c, "/game/town/buybattleitem", "id=40103")["rt"]);
			// The two successful purchases took 300 of the 700 diamonds.
			Assert.Equal(400, c.Diamond);

			// The first openslot succeeds and raises SlotCount to 3; the second answers 2. The
			// slot took 300 more diamonds, leaving 100.
			Assert.Equal(0, (int)Town(session, c, "/game/town/openslot", null)["rt"]);
			Assert.Equal(2, (int)Town(session, c, "/game/town/openslot", null)["rt"]);
			Assert.Equal(3, c.SlotCount);
			Assert.Equal(100, c.Diamond);
			Assert.Equal(4, (int)Town(session, c, "/game/town/buybattleitem", "id=40103")["rt"]);
		}
	}

	[Fact]
	public void AnArenaChestOpensOnceItsBattlesAreFought()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("chest", tutorialDone: true);
			int diamond = c.Diamond, coin = c.Coin;
			c.ChestCount[11] = 2;
			// Two battles fought answers 2 and three pays. A claim after paying answers 2 again.
			Assert.Equal(2, (int)Town(session, c, "/game/town/chestreward", "id=11")["rt"]);
			c.ChestCount[11] = 3;
			JsonNode j = Town(session, c, "/game/town/chestreward", "id=11");
			Assert.Equal(0, (int)j["rt"]);
			// The answer's Add fields match what the character gained.
			Assert.Equal(diamond + (int)j["AddDiamond"], c.Diamond);
			Assert.Equal(coin + (int)j["AddCoin"], c.Coin);
			Assert.True((int)j["AddCoin"] > 0);
			Assert.Equal(2, (int)Town(session, c, "/game/town/chestreward", "id=11")["rt"]);
		}
	}

	// ---------- helpers ----------

	static int s_users;

	static string NewUser(GameSession session)
	{
		// The counter is static, and Interlocked keeps names unique when tests run in parallel.
		string user = "fighter" + Interlocked.Increment(ref s_users);
		session.World.CreatePlayer(user, tutorialDone: true);
		return user;
	}

	// logs in and frees the city's buildings from the activity screen
	static void ToCity(PlayerProcess player)
	{
		player.WaitFor("ui_scene_home", 20);
		City.Free(player);
	}

	/// <summary>
	/// Taps the arena and presses its match button. Returns the UI dump once the battle can be
	/// played.
	/// </summary>
	static string StartSoloBattle(PlayerProcess player)
	{
		ToCity(player);
		player.Run("tap pve");
		player.WaitFor("btn_mathfight");
		player.Run("click btn_mathfight");
		return Playing(player);
	}

	// the rank list shows under the loading, which goes once the server has the player ready (a player not yet
	// ready is told nothing, his death neither); the cell's birth takes a second more
	static string Playing(PlayerProcess player)
	{
		player.WaitFor("Template_MyItem", 20);
		player.WaitGone("loading ui", 20);
		player.Run("wait 1");
		return player.Run("ui");
	}

	// the score label of the battle screen, in grams
	static int Score(string ui)
	{
		Match m = Regex.Match(ui, "Score \\[UILabel \"(\\d+)克\"\\]");
		// -1 when the label is absent, which lies below any real score, so the polling loops keep
		// waiting.
		return m.Success ? int.Parse(m.Groups[1].Value) : -1;
	}

	static BattleRoom Room(GameSession session)
	{
		// Locks the room table while taking its first room; each test here has at most one room.
		lock (session.World.BattleRooms)
			return session.World.BattleRooms.Values.First();
	}

	static Fighter Me(GameSession session)
	{
		// The first non-bot fighter is the test's player.
		return Room(session).Fighters.First(f => !f.IsBot);
	}

	static FighterCell OwnCell(GameSession session)
	{
		lock (Room(session).Lock)
			return Me(session).Cells[0];
	}

	// the bot, bigger, on the player's cell (or that far from it, towards the map's middle): it eats him in the next tick
	static void EatMe(BattleRoom room, GameSession session, float mass = 60, float away = 0)
	{
		lock (room.Lock)
		{
			Fighter me = Me(session);
			Fighter bot = room.Fighters.First(f => f.IsBot);
			bot.Cells[0].Mass = mass;
			// For example, a player at x = 30 on a map 200 wide with away 11 puts the bot at 41;
			// past the middle, the bot goes to the lower side.
			bot.Cells[0].X = me.Cells[0].X + (me.Cells[0].X < room.Width / 2 ? away : -away);
			bot.Cells[0].Y = me.Cells[0].Y;
			// The bot thinks again only after 100 s and has no speed, so it stays where it was
			// put.
			bot.NextThink = room.Now + 100;
			bot.Rate = 0;
			// Clears the player's safety so the bot can eat him in the next tick.
			me.SafeUntil = 0;
		}
	}

	// back to life on the server, then on the client: the name over his new cell (a death the client is told
	// before it has the cell shows no panel)
	static void WaitAlive(BattleRoom room, GameSession session, PlayerProcess player, int seconds)
	{
		bool dead = true;
		// Four polls a second: seconds = 5 gives 20 polls of 0.25 s.
		for (int i = 0; i < seconds * 4 && dead; i++)
		{
			player.Run("wait 0.25");
			lock (room.Lock)
				dead = Me(session).Dead;
		}
		Assert.False(dead, "back to life");
		// The name label under a new player-name object, with the dump's indentation, shows the
		// client has his cell again.
		string name = "ui_playerName(Clone)\n      Name [UILabel \"" + Me(session).Character.Name + "\"]";
		Assert.Contains(name, player.WaitFor(name));
	}

	static BattleRoom NewRoom(GameServer server, int type)
	{
		BattleService service = server.World.Battle;
		BattleRoom room = new BattleRoom(service, service.Data, 1, type, service.Data.SceneFor(type, 0), 60);
		// Foods are cleared so that no food changes the masses the tests check.
		room.Foods.Clear();
		return room;
	}

	// a player with one cell of that mass at (x, y), no longer safe from being eaten
	static Fighter AddAt(BattleRoom room, int id, float x, float y, float mass)
	{
		// AddFighter gives the fighter its first cell, which is placed and sized below.
		Fighter f = room.AddFighter(new Fighter { ID = id, Name = "f" + id, Class = 10000, Character = new Character { Pid = id, Name = "f" + id } });
		f.Cells[0].X = x;
		f.Cells[0].Y = y;
		f.Cells[0].Mass = mass;
		f.SafeUntil = 0;
		return f;
	}

	static C2SPlayerMove MoveTo(int cellId, float x, float y, float tx, float ty, int rate)
	{
		C2SPlayerMove m = new C2SPlayerMove { TargetX = tx, TargetY = ty, SpeedRate = rate };
		// The client's claimed position for the cell, which Move compares with the server's.
		m.cells.Add(new GameUnit { ID = cellId, x = x, y = y });
		return m;
	}

	static JsonNode Town(GameSession session, Character c, string path, string body)
	{
		// A new session for each request, sent as the JSESSIONID cookie.
		string sid = session.World.NewSession(session.World.AccountOf(c));
		using (HttpClient http = new HttpClient())
		{
			// GET when there is no body, POST otherwise.
			HttpRequestMessage req = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, "http://127.0.0.1:" + session.Server.TownPort + path);
			req.Headers.Add("Cookie", "JSESSIONID=" + sid);
			if (body != null)
				req.Content = new StringContent(body, Encoding.UTF8);
			// Blocks until the answer arrives and parses its body as JSON.
			return JsonNode.Parse(http.Send(req).Content.ReadAsStringAsync().Result);
		}
	}

	static ClientWebSocket Connect(string url)
	{
		ClientWebSocket ws = new ClientWebSocket();
		// Waits up to 5 s for the connection.
		ws.ConnectAsync(new Uri(url), CancellationToken.None).Wait(5000);
		return ws;
	}

	static void Send(ClientWebSocket ws, byte[] frame)
	{
		ws.SendAsync(new ArraySegment<byte>(frame), WebSocketMessageType.Binary, true, CancellationToken.None).Wait(5000);
	}

	static byte[] Receive(ClientWebSocket ws)
	{
		// Reads up to 64 KiB per chunk and joins the chunks until EndOfMessage. The 5 s token
		// cancels a receive that never comes.
		byte[] buffer = new byte[1 << 16];
		List<byte> frame = new List<byte>();
		using (CancellationTokenSource cts = new CancellationTokenSource(5000))
		{
			WebSocketReceiveResult r;
			do
			{
				r = ws.ReceiveAsync(new ArraySegment<byte>(buffer), cts.Token).Result;
				frame.AddRange(buffer.Take(r.Count));
			}
			while (!r.EndOfMessage);
		}
		return frame.ToArray();
	}

	static int MsgId(byte[] frame)
	{
		// The message id is the frame's first int.
		return ByteBuffer.Allocate(frame).ReadInt();
	}
}
