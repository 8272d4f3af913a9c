/*
 * Drives client processes against the game server that a GameSession provides, checking the match
 * features end to end: rooms run by a referee, the match notice with sign-up and rewards, and team
 * battles. Each test seeds characters and the match schedule directly in session.World, then
 * enters the city with one PlayerProcess per account. It then alternates UI commands such as
 * click, type and wait with WaitFor or WaitGone on the returned UI dump. Assertions check both the
 * dump text each client shows and server-side objects such as MatchRoom, BattleRoom, Team and
 * Character. Short BattleSeconds settings keep the battles that must run to their end inside the
 * tests' waits.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using GameServerStandIn;
using Xunit;

// Match rooms (create, lobby, enter, ready, kick, chat, leave), the match notice (sign-up, rewards).
// The three classes run one after the other: each test drives two or three players.
[Collection("Match")]
public class MatchTests
{
	// the match week with today in its final (the lobby is open)
	static GameSession FinalWeek()
	{
		GameSession session = new GameSession();
		// From takes the schedule's start. Placing it 5.5 days back puts today in the final, the
		// same offset the reward test later uses to end the knock-out rounds.
		session.World.Match = MatchSchedule.From(DateTime.UtcNow.AddDays(-5.5));
		return session;
	}

	static Character Referee(GameSession session, string name)
	{
		Character c = session.World.CreatePlayer(name, tutorialDone: true);
		// The referee type is set on the account, not on the character, which is what FindAccount
		// reads back in the server-arguments test.
		session.World.AccountOf(c).Type = CharacterBaseInfoType.Referee;
		return c;
	}

	static PlayerProcess EnterCity(GameSession session, string user)
	{
		PlayerProcess p = City.Enter(session, user);
		City.Free(p);
		return p;
	}

	// the referee makes a room from the city and lands in it
	static void CreateRoom(PlayerProcess referee, string name, bool password = false)
	{
		// Each step waits for the next screen's node before typing or clicking, so the commands do
		// not race the dialog's opening.
		referee.Run("click btn_CreateRoom");
		referee.WaitFor("labelroomName");
		referee.Run("type labelroomName " + name);
		// With btnpwd clicked the server gives the room a six-character password, as the
		// locked-room test checks.
		if (password)
			referee.Run("click btnpwd");
		referee.Run("click btncreate");
		// Returning only once ui_matchroom shows means the room already exists on the server, so
		// Room can look it up right after.
		referee.WaitFor("ui_matchroom");
	}

	static string OpenLobby(PlayerProcess player)
	{
		// Goes through the notice's btnsaishi entry into the lobby and returns the dump taken when
		// labelrenshu appears, which callers search for room names, counts and states.
		player.Run("click btn_MatchNotic");
		player.WaitFor("btnsaishi");
		player.Run("click btnsaishi");
		return player.WaitFor("labelrenshu");
	}

	static MatchRoom Room(GameSession session, string name)
	{
		// Rooms is read under World.Lock. First throws InvalidOperationException when no room has
		// the name, so callers must create the room first; if two rooms share a name, the first
		// match wins.
		lock (session.World.Lock)
			return session.World.Rooms.Values.First(r => r.Name == name);
	}

	/// <summary>
	/// The lobby counts only players: before anyone joins the room reads 0/2, and once pl joins
	/// both screens read 1/2, so the referee takes no slot. The room's RoomID serves as the click
	/// target for its lobby entry.
	/// </summary>
	[Fact]
	public void ARoomMadeByARefereeShowsInTheLobbyAndJoiningItPutsBothInTheRoster()
	{
		using (GameSession session = FinalWeek())
		{
			Referee(session, "ref");
			session.World.CreatePlayer("pl", tutorialDone: true);
			using (PlayerProcess referee = EnterCity(session, "ref"))
			using (PlayerProcess player = EnterCity(session, "pl"))
			{
				CreateRoom(referee, "Final1");
				string lobby = OpenLobby(player);
				Assert.Contains("roomname [UILabel \"Final1\"]", lobby);
				Assert.Contains("人数：0/2", lobby);

				player.Run("click " + Room(session, "Final1").RoomID);
				string mine = player.WaitFor("rolename [UILabel \"pl\"]");
				Assert.Contains("来自“ref”的房间", mine);
				Assert.Contains("labelroomrenshu [UILabel \"1/2\"]", mine);
				string theirs = referee.WaitFor("rolename [UILabel \"pl\"]");
				Assert.Contains("labelroomrenshu [UILabel \"1/2\"]", theirs);
				City.NoExceptions(referee, player);
			}
		}
	}

	/// <summary>
	/// The wrong guess is chosen to differ from the real password: 000000, unless that is the
	/// password, in which case 111111. After the refusal the player stays outside and PlayerCount
	/// stays 0. The right password brings the count to 1.
	/// </summary>
	[Fact]
	public void ALockedRoomRefusesAWrongPasswordAndTakesTheRightOne()
	{
		using (GameSession session = FinalWeek())
		{
			Referee(session, "ref");
			session.World.CreatePlayer("pl", tutorialDone: true);
			using (PlayerProcess referee = EnterCity(session, "ref"))
			using (PlayerProcess player = EnterCity(session, "pl"))
			{
				CreateRoom(referee, "Locked", password: true);
				MatchRoom room = Room(session, "Locked");
				Assert.Equal(6, room.Password.Length);
				Assert.Contains("labelroommima [UILabel \"" + room.Password + "\"]", referee.Run("ui"));

				OpenLobby(player);
				player.Run("click " + room.RoomID);
				// mimashuru in the dump shows that the click opened the password prompt instead of
				// the room.
				Assert.Contains("mimashuru", player.WaitFor("btnok"));
				player.Run("type labelmima " + (room.Password == "000000" ? "111111" : "000000"));
				player.Run("click btnok");
				string ui = player.Run("ui");
				Assert.Contains("您输入的密码错误！", ui);
				Assert.DoesNotContain("ui_matchroom", ui);
				Assert.Equal(0, room.PlayerCount);

				player.Run("type labelmima " + room.Password);
				player.Run("click btnok");
				Assert.Contains("rolename [UILabel \"pl\"]", player.WaitFor("rolename [UILabel \"pl\"]"));
				Assert.Equal(1, room.PlayerCount);
			}
		}
	}

	/// <summary>
	/// With both btnpwd and btnwatch clicked, the room ends with Watch false and turns lobby joins
	/// away with the invitation-only notice.
	/// </summary>
	[Fact]
	public void AnInviteOnlyRoomIsEnteredByTheRefereesInvitation()
	{
		using (GameSession session = FinalWeek())
		{
			Referee(session, "ref");
			Character pl = session.World.CreatePlayer("pl", tutorialDone: true);
			using (PlayerProcess referee = EnterCity(session, "ref"))
			using (PlayerProcess player = EnterCity(session, "pl"))
			{
				referee.Run("click btn_CreateRoom");
				referee.WaitFor("labelroomName");
				referee.Run("type labelroomName Closed");
				referee.Run("click btnpwd");
				referee.Run("click btnwatch");
				referee.Run("click btncreate");
				// the room opens on its main page: the invite box waits for yaoqin
				Assert.DoesNotContain("wanjiashuru", referee.WaitFor("ui_matchroom"));
				MatchRoom room = Room(session, "Closed");
				Assert.False(room.Watch);

				OpenLobby(player);
				player.Run("click " + room.RoomID);
				Assert.Contains("该房间必须被邀请才可进入", player.Run("ui"));

				referee.Run("click yaoqin");
				// A five-digit id is refused with the length message. Closing the box through its
				// background removes it from the referee's screen before the invitation is sent
				// again with pl's Pid.
				referee.Run("type Labelwanjiashuru 12345");
				referee.Run("click btn_ok");
				Assert.Contains("玩家ID为7位！", referee.Run("ui"));
				referee.Run("click wanjiashuru/SceneBackground2");
				Assert.DoesNotContain("wanjiashuru", referee.Run("ui"));
				referee.Run("click yaoqin");
				referee.Run("type Labelwanjiashuru " + pl.Pid);
				referee.Run("click btn_ok");
				// The invitation reaches the player as a message box, and the invite box closes on
				// the referee's side once it is sent. Accepting puts pl on both rosters.
				Assert.Contains("ref邀请你进入 Closed 房间", player.WaitFor("msgbox_text"));
				Assert.DoesNotContain("wanjiashuru", referee.Run("ui"));
				player.Run("click msgbox_yes");
				Assert.Contains("rolename [UILabel \"pl\"]", player.WaitFor("rolename [UILabel \"pl\"]"));
				Assert.Contains("rolename [UILabel \"pl\"]", referee.WaitFor("rolename [UILabel \"pl\"]"));
				City.NoExceptions(referee, player);
			}
		}
	}

	/// <summary>
	/// The referee's start click before any player is ready only shows the waiting notice. The
	/// player's ready click changes its button label, shows spready on the referee's roster and
	/// adds the player's Pid to room.Ready.
	/// </summary>
	[Fact]
	public void ReadyShowsOnTheRefereesRosterAndTheMatchWaitsForEveryone()
	{
		using (GameSession session = FinalWeek())
		{
			Referee(session, "ref");
			session.World.CreatePlayer("pl", tutorialDone: true);
			using (PlayerProcess referee = EnterCity(session, "ref"))
			using (PlayerProcess player = EnterCity(session, "pl"))
			{
				CreateRoom(referee, "Final1");
				OpenLobby(player);
				MatchRoom room = Room(session, "Final1");
				player.Run("click " + room.RoomID);
				referee.WaitFor("rolename [UILabel \"pl\"]");

				referee.Run("click btncaipan/zhunbei");
				Assert.Contains("所有玩家都准备后才可开始比赛哦！", referee.WaitFor("所有玩家"));

				player.Run("click btnwanjia/zhunbei");
				Assert.Contains("labelzhunbei [UILabel \"取消准备\"]", player.WaitFor("取消准备"));
				Assert.Contains("spready", referee.WaitFor("spready"));
				Assert.Contains(session.World.FindCharacter("pl").Pid, room.Ready);
			}
		}
	}

	/// <summary>
	/// BattleSeconds of 12 keeps the match short, so FinalRank and the return home fall within the
	/// 25 and 15 limits passed to WaitFor. State reads 1 while playing and 2 once finished. The
	/// referee watches without Btn_Split while the player has it. fan joins the playing room from
	/// the lobby and is the only Pid in Watchers, so the referee is not listed there. Ranking then
	/// holds only pl.
	/// </summary>
	[Fact]
	public void TheRefereeStartsTheMatchAndWatchesItAndTheLobbyShowsItPlayingThenItsRanking()
	{
		using (GameSession session = FinalWeek())
		{
			session.World.BattleSeconds = 12;
			Referee(session, "ref");
			Character pl = session.World.CreatePlayer("pl", tutorialDone: true);
			session.World.CreatePlayer("fan", tutorialDone: true);
			using (PlayerProcess referee = EnterCity(session, "ref"))
			using (PlayerProcess player = EnterCity(session, "pl"))
			using (PlayerProcess fan = EnterCity(session, "fan"))
			{
				MatchRoom room = StartMatch(session, referee, player, pl);
				Assert.Contains("Btn_tuichu", Watching(referee));
				Assert.Contains("Name [UILabel \"pl\"]", referee.WaitFor("Name [UILabel \"pl\"]"));
				Assert.Contains("Btn_Split", player.WaitFor("Btn_Split", 20));
				Assert.Equal(1, room.State);

				Assert.Contains("labelstate1 [UILabel \"比赛中\"]", OpenLobby(fan));
				fan.Run("click " + room.RoomID);
				Assert.Contains("Btn_tuichu", Watching(fan));
				Assert.Equal(new[] { session.World.FindCharacter("fan").Pid }, room.Watchers);

				Assert.Contains("FinalRank", player.WaitFor("FinalRank", 25));
				Assert.Contains("ui_scene_home", referee.WaitFor("ui_scene_home", 15));
				Assert.Contains("ui_scene_home", fan.WaitFor("ui_scene_home", 15));
				Assert.Equal(2, room.State);
				Assert.Equal(new[] { pl.Pid }, room.Ranking);

				fan.Run("wait 1");
				// the lobby opens on its rooms; a finished room's click opens its ranking, again after it closes
				string lobby = OpenLobby(fan);
				Assert.Contains("labelstate2 [UILabel \"已结束\"]", lobby);
				Assert.DoesNotContain("paihan", lobby);
				fan.Run("click " + room.RoomID);
				string rank = fan.WaitFor("wanjianame [UILabel \"pl\"]");
				Assert.Contains("roomname [UILabel \"Final1\"]", rank);
				fan.Run("click paihan/SceneBackground2");
				Assert.DoesNotContain("paihan", fan.Run("ui"));
				fan.Run("click " + room.RoomID);
				Assert.Contains("wanjianame [UILabel \"pl\"]", fan.WaitFor("wanjianame [UILabel \"pl\"]"));
				City.NoExceptions(referee, player, fan);
			}
		}
	}

	/// <summary>
	/// BattleBots of 1 adds one bot fighter. The test grows the bot's first cell to mass 80 and
	/// places it on the first virus whose Class is below 3003, so the split happens while the
	/// referee watches.
	/// </summary>
	[Fact]
	public void TheRefereeWatchesATrapSplitAndSwitchesTheWatchedPlayerWithoutErrors()
	{
		using (GameSession session = FinalWeek())
		{
			session.World.BattleSeconds = 12;
			session.World.BattleBots = 1;
			Referee(session, "ref");
			Character pl = session.World.CreatePlayer("pl", tutorialDone: true);
			using (PlayerProcess referee = EnterCity(session, "ref"))
			using (PlayerProcess player = EnterCity(session, "pl"))
			{
				MatchRoom room = StartMatch(session, referee, player, pl);
				Watching(referee);

				// the bot, grown big, on a trap: it splits there; the biggest heads the spectator's list
				BattleRoom battle;
				lock (session.World.BattleRooms)
					battle = session.World.BattleRooms[room.BattleRoomID];
				// The BattleRooms dictionary and the battle's own Lock are taken one after the
				// other, not nested. The cell's mass and position change together under
				// battle.Lock, so the battle does not see a half-moved cell.
				lock (battle.Lock)
				{
					FighterCell cell = battle.Fighters.First(f => f.IsBot).Cells[0];
					MapVirus trap = battle.Viruses.Values.First(v => v.Class < 3003);
					cell.Mass = 80;
					cell.X = trap.X;
					cell.Y = trap.Y;
				}
				// Btn_guanzhan opens the spectator list, and clicking its first Template_Item
				// switches the watched fighter to the list's head, shown as Rank 1.
				referee.Run("click Btn_guanzhan");
				referee.WaitFor("Template_Item(Clone)");
				referee.Run("click Panel_gz/UIGrid/Template_Item(Clone)");
				Assert.Contains("Rank [UILabel \"1\"]", referee.WaitFor("Rank [UILabel \"1\"]"));

				Assert.Contains("ui_scene_home", referee.WaitFor("ui_scene_home", 25));
				// After the battle ends, the referee's log must not contain the binary handler
				// failure text, which is how the split and the switch are checked for errors.
				Assert.DoesNotContain("binary handler failed", referee.Log);
				City.NoExceptions(referee);
			}
		}
	}

	/// <summary>
	/// The sender sees its own line in a Template_MyChat item, while the referee sees it in a
	/// Template_OtherChat item with pl's name, so each side renders the same message by who sent
	/// it.
	/// </summary>
	[Fact]
	public void RoomChatReachesEveryoneInTheRoom()
	{
		using (GameSession session = FinalWeek())
		{
			Referee(session, "ref");
			session.World.CreatePlayer("pl", tutorialDone: true);
			using (PlayerProcess referee = EnterCity(session, "ref"))
			using (PlayerProcess player = EnterCity(session, "pl"))
			{
				CreateRoom(referee, "Final1");
				OpenLobby(player);
				player.Run("click " + Room(session, "Final1").RoomID);
				referee.WaitFor("rolename [UILabel \"pl\"]");

				player.Run("type input_rs good luck");
				player.Run("click ButtonSend");
				string theirs = referee.WaitFor("txt [UILabel \"good luck\"]");
				Assert.Contains("Template_OtherChat(Clone)", theirs);
				Assert.Contains("playername [UILabel \"pl\"]", theirs);
				Assert.Contains("Template_MyChat(Clone)", player.WaitFor("txt [UILabel \"good luck\"]"));
			}
		}
	}

	/// <summary>
	/// Clicking pl's Pid selects that roster entry and sptichu removes it. pl must confirm the
	/// notice before landing home, and the referee's count drops to 1/2. Closing the room asks for
	/// confirmation, and yes dissolves it: the other player and the referee both leave
	/// ui_matchroom, and World.Rooms ends empty.
	/// </summary>
	[Fact]
	public void TheRefereeKicksAPlayerAndDissolvingTheRoomSendsTheRestHome()
	{
		using (GameSession session = FinalWeek())
		{
			Referee(session, "ref");
			Character pl = session.World.CreatePlayer("pl", tutorialDone: true);
			session.World.CreatePlayer("pl2", tutorialDone: true);
			using (PlayerProcess referee = EnterCity(session, "ref"))
			using (PlayerProcess player = EnterCity(session, "pl"))
			using (PlayerProcess other = EnterCity(session, "pl2"))
			{
				CreateRoom(referee, "Final1");
				MatchRoom room = Room(session, "Final1");
				foreach (PlayerProcess p in new[] { player, other })
				{
					OpenLobby(p);
					p.Run("click " + room.RoomID);
				}
				referee.WaitFor("rolename [UILabel \"pl2\"]");

				referee.Run("click " + pl.Pid);
				referee.Run("click sptichu");
				Assert.Contains("您被房主请出", player.WaitFor("您被房主请出"));
				player.Run("click msgbox_yes");
				Assert.DoesNotContain("ui_matchroom", player.WaitFor("ui_scene_home"));
				Assert.Contains("labelroomrenshu [UILabel \"1/2\"]", referee.WaitFor("\"1/2\""));

				referee.Run("click CloseButton");
				Assert.Contains("是否解散比赛", referee.Run("ui"));
				referee.Run("click msgbox_yes");
				Assert.DoesNotContain("ui_matchroom", other.WaitGone("ui_matchroom"));
				Assert.DoesNotContain("ui_matchroom", referee.WaitGone("ui_matchroom"));
				lock (session.World.Lock)
					Assert.Empty(session.World.Rooms);
			}
		}
	}

	// the referee's room Final1: the player finds it in the lobby and readies (again until the server has it), the referee starts it
	static MatchRoom StartMatch(GameSession session, PlayerProcess referee, PlayerProcess player, Character pl)
	{
		CreateRoom(referee, "Final1");
		MatchRoom room = Room(session, "Final1");
		OpenLobby(player);
		player.Run("click " + room.RoomID);
		player.WaitFor("btnwanjia");
		// Ready is clicked again every half second, up to ten times, until room.Ready holds pl's
		// Pid. The referee then waits for spready on its roster before clicking start.
		for (int i = 0; i < 10 && !room.Ready.Contains(pl.Pid); i++)
		{
			player.Run("click btnwanjia/zhunbei");
			player.Run("wait 0.5");
		}
		referee.WaitFor("spready");
		referee.Run("click btncaipan/zhunbei");
		return room;
	}

	// a spectator's battle screen: loaded, without the player's buttons
	static string Watching(PlayerProcess p)
	{
		// The battle screen can take a while to load, hence the longer limit. WaitGone then
		// returns the dump once Btn_Split is absent, which tells a spectator's screen from a
		// player's.
		p.WaitFor("ui_battle", 20);
		return p.WaitGone("Btn_Split");
	}

	/// <summary>
	/// Command-line flags replace the direct setup: --match -5 places today in the final and
	/// --referees makes judge's account a referee. As a result the create button shows, and the
	/// room's CreateID is judge's Pid.
	/// </summary>
	[Fact]
	public void TheServersArgumentsPutTodayInTheFinalAndLetTheirRefereeCreateARoom()
	{
		using (GameSession session = new GameSession("--match", "-5", "--referees", "judge"))
		using (PlayerProcess referee = EnterCity(session, "judge"))
		{
			Assert.Contains("btn_CreateRoom", referee.WaitFor("btn_CreateRoom"));
			CreateRoom(referee, "Final1");
			Assert.Equal(CharacterBaseInfoType.Referee, session.World.FindAccount("judge").Type);
			Assert.Equal(session.World.FindCharacter("judge").Pid, Room(session, "Final1").CreateID);
		}
	}
}

// The match notice: its pages, signing up with a phone number, the rewards of a finished round.
[Collection("Match")]
public class MatchNoticeTests
{
	/// <summary>
	/// Opens the match notice from the city and waits for btnjiangpin, so every notice test starts
	/// on the notice's main page.
	/// </summary>
	static PlayerProcess OpenNotice(GameSession session, string user)
	{
		PlayerProcess p = City.Enter(session, user);
		City.Free(p);
		p.Run("click btn_MatchNotic");
		p.WaitFor("btnjiangpin");
		return p;
	}

	/// <summary>
	/// The notice pages are fetched from the server. The loop polls up to 20 times, a quarter
	/// second apart, until NoticePageViews reaches 6. The first page has no left arrow, and five
	/// right clicks reach the sixth page, which has left but no right.
	/// </summary>
	[Fact]
	public void TheNoticePagesComeFromTheServerAndPageThroughToTheLast()
	{
		using (GameSession session = new GameSession())
		{
			session.World.Match = MatchSchedule.From(DateTime.UtcNow.AddDays(-1));
			session.World.CreatePlayer("pl", tutorialDone: true);
			using (PlayerProcess player = OpenNotice(session, "pl"))
			{
				for (int i = 0; i < 20 && session.World.NoticePageViews < 6; i++)
					player.Run("wait 0.25");
				Assert.Equal(6, session.World.NoticePageViews);
				Assert.DoesNotContain("        left ", player.Run("ui"));
				for (int i = 0; i < 5; i++)
					player.Run("click right");
				string ui = player.Run("ui");
				Assert.Contains("        left ", ui);
				Assert.DoesNotContain("        right ", ui);
			}
		}
	}

	/// <summary>
	/// Each row names the button that opens a popup, the popup's node and the node clicked to close
	/// it. The checks wrap the node name in a space and a newline so they match that node's own
	/// line rather than a longer name containing it. Each popup must be absent before its button is
	/// clicked and again after it is closed.
	/// </summary>
	[Fact]
	public void TheNoticeOpensOnItsMainPageAndEachPopupOpensOnItsButtonAndCloses()
	{
		using (GameSession session = new GameSession())
		{
			session.World.Match = MatchSchedule.From(DateTime.UtcNow.AddDays(-1));
			session.World.CreatePlayer("pl", tutorialDone: true);
			using (PlayerProcess player = OpenNotice(session, "pl"))
			{
				string[][] popups = { new[] { "btnbaoming", "baoming", "baomingbg" }, new[] { "btnjiangpin", "jiangpin", "SceneBackground2" },
					new[] { "btnhelp", "uihelp", "btn_helpclose" } };
				// the sign-up button shows once the server has told the match's phase
				string ui = player.WaitFor("btnbaoming");
				// No reward dialog may show before any claim is made.
				Assert.DoesNotContain("GetRewardTips", ui);
				foreach (string[] popup in popups)
				{
					Assert.DoesNotContain(" " + popup[1] + "\n", ui);
					player.Run("click " + popup[0]);
					Assert.Contains(" " + popup[1] + "\n", player.WaitFor(" " + popup[1] + "\n"));
					player.Run("click " + popup[2]);
					ui = player.Run("ui");
					Assert.DoesNotContain(" " + popup[1] + "\n", ui);
				}
				City.NoExceptions(player);
			}
		}
	}

	/// <summary>
	/// The schedule started a day ago, within the sign-up days. A ten-digit number is refused with
	/// the phone-number error. The eleven-digit number enrols the character, stores the number in
	/// MatchPhone and replaces btnbaoming with btnkaishibisai.
	/// </summary>
	[Fact]
	public void SigningUpTakesAnElevenDigitNumberDuringTheSignUpDays()
	{
		using (GameSession session = new GameSession())
		{
			session.World.Match = MatchSchedule.From(DateTime.UtcNow.AddDays(-1));
			Character c = session.World.CreatePlayer("pl", tutorialDone: true);
			using (PlayerProcess player = OpenNotice(session, "pl"))
			{
				player.WaitFor("btnbaoming");
				player.Run("click btnbaoming");
				player.Run("type labelbaoming 1380013800");
				player.Run("click btn_ok");
				Assert.Contains("号码错误，请输入正确的11位手机号码！", player.Run("ui"));

				player.Run("type labelbaoming 13800138000");
				player.Run("click btn_ok");
				Assert.Contains("报名成功", player.WaitFor("报名成功"));
				string ui = player.WaitFor("btnkaishibisai");
				Assert.DoesNotContain("btnbaoming", ui);
				Assert.True(c.MatchEnrolled);
				Assert.Equal("13800138000", c.MatchPhone);
				City.NoExceptions(player);
			}
		}
	}

	/// <summary>
	/// The schedule moves to 2.01 days back only after the notice has opened, so btnbaoming is
	/// still offered and the refusal comes from the server's check. The client shows the request
	/// error with code 3, and MatchEnrolled stays false.
	/// </summary>
	[Fact]
	public void SigningUpAfterTheSignUpDaysIsRefused()
	{
		using (GameSession session = new GameSession())
		{
			session.World.Match = MatchSchedule.From(DateTime.UtcNow.AddDays(-1));
			Character c = session.World.CreatePlayer("pl", tutorialDone: true);
			using (PlayerProcess player = OpenNotice(session, "pl"))
			{
				session.World.Match = MatchSchedule.From(DateTime.UtcNow.AddDays(-2.01));
				player.WaitFor("btnbaoming");
				player.Run("click btnbaoming");
				player.Run("type labelbaoming 13800138000");
				player.Run("click btn_ok");
				Assert.Contains("[http]请求报名错误3", player.WaitFor("请求报名错误"));
				Assert.False(c.MatchEnrolled);
			}
		}
	}

	[Fact]
	public void AKnockOutBattleSettlesItsPointsWithTheRunningTotalAndNoCoinsAndTheMatchBoardRanksByThem()
	{
		// the server's arguments: the knock-out rounds, a player signed up
		using (GameSession session = new GameSession("--match", "-3", "--signed-up", "pl"))
		{
			// with points from an earlier knock-out battle
			session.World.BattleSeconds = 8;
			session.World.BattleBots = 0;
			Character c = session.World.FindCharacter("pl");
			// MatchTotal starts at 500, so this battle's points are the difference. Coin is set to
			// 4321, a value the settle must leave unchanged and the city HUD must show.
			c.MatchTotal = 500;
			c.Coin = 4321;
			using (PlayerProcess player = OpenNotice(session, "pl"))
			{
				player.WaitFor("btnkaishibisai");
				player.Run("click btnkaishibisai");
				string ui = player.WaitFor("FinalRank", 30);
				// For example, if the settle adds 120, MatchTotal becomes 620, got is 120, and the
				// rank screen must show 120 as got and 620 as current.
				int got = c.MatchTotal - 500;
				Assert.True(got > 0);
				Assert.Contains("label_jifenNumber_get [UILabel \"" + got + "\"]", ui);
				Assert.Contains("label_jifenNumber_cur [UILabel \"" + c.MatchTotal + "\"]", ui);
				Assert.Equal(4321, c.Coin);

				// back in the city the HUD's coins are the server's
				player.Run("press 640 360");
				player.Run("release");
				player.Run("wait 0.3");
				// The press and release above, then bg_texture and btn_close, leave the rank
				// screen and return to the city.
				player.Run("click bg_texture");
				player.WaitFor("btn_close");
				player.Run("click btn_close");
				ui = player.WaitFor("ui_scene_home", 15);
				Assert.Contains("Label [UILabel \"4321\"]", ui);

				// the notice's match board ranks the players by their best knock-out points, highest first
				session.World.CreatePlayer("k1", tutorialDone: true).MatchScore = got + 100;
				// k1 gets MatchScore got + 100, so it must come first. pl's board score is
				// expected to equal got, the points of this one battle.
				player.Run("click btn_MatchNotic");
				player.WaitFor("btnjifen");
				player.Run("click btnjifen");
				ui = player.WaitFor("Name [UILabel \"pl\"]");
				// The regex pairs each Name label with the following Label ending in 分 and yields
				// "name score" strings in screen order. Only the first two entries are compared.
				string[] board = Regex.Matches(ui, "Name \\[UILabel \"(\\w+)\"\\]\\s+Label \\[UILabel \"(\\d+)分\"\\]").Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
				Assert.Equal(new[] { "k1 " + (got + 100), "pl " + got }, board.Take(2));
			}
		}
	}

	/// <summary>
	/// Ranks 2 and 1 are stored for the knock-out and the final. During the knock-out rounds the
	/// claim is refused. With the schedule moved 5.5 days back, it pays 3000 coins and 50 diamonds.
	/// Reaching 4000 and 150 means a new character starts with 1000 coins and 100 diamonds.
	/// MatchAward[0] becomes 1 and closing the tip removes GetRewardTips.
	/// </summary>
	[Fact]
	public void TheRewardOfMyKnockOutRankIsClaimedOnceTheRoundIsOver()
	{
		using (GameSession session = new GameSession())
		{
			// in the knock-out rounds
			session.World.Match = MatchSchedule.From(DateTime.UtcNow.AddDays(-3));
			Character c = session.World.CreatePlayer("pl", tutorialDone: true);
			c.MatchEnrolled = true;
			c.MatchRank[0] = 2;
			c.MatchRank[1] = 1;
			using (PlayerProcess player = OpenNotice(session, "pl"))
			{
				player.Run("click btnjiangpin");
				// the button claims once the server's ranks have come
				City.WaitForLog(player, "[http]2请求比赛名次成功");
				player.Run("click btn_linqu");
				Assert.Contains("海选赛结束后领取！", player.WaitFor("海选赛结束后领取！"));

				session.World.Match = MatchSchedule.From(DateTime.UtcNow.AddDays(-5.5));
				player.Run("click btn_linqu");
				string ui = player.WaitFor("Amount1 [UILabel \"3000\"]");
				Assert.Contains("Amount2 [UILabel \"50\"]", ui);
				Assert.Contains("Label [UILabel \"4000\"]", ui);
				Assert.Equal(4000, c.Coin);
				Assert.Equal(150, c.Diamond);
				Assert.Equal(1, c.MatchAward[0]);
				player.Run("click BlackSprite");
				Assert.DoesNotContain("GetRewardTips", player.Run("ui"));

				// the final's tab claims the final's reward once the final is over
				session.World.Match = MatchSchedule.From(DateTime.UtcNow.AddDays(-6.5));
				// At 6.5 days back the final is over too. The jinji tab shows Scroll View2, and
				// its claim shows 10000 coins and 200 diamonds, taking coins from 4000 to 14000
				// and setting MatchAward[1] to 1.
				player.Run("click jinji");
				Assert.Contains("Scroll View2", player.Run("ui"));
				player.Run("click btn_linqu");
				ui = player.WaitFor("Amount1 [UILabel \"10000\"]");
				Assert.Contains("Amount2 [UILabel \"200\"]", ui);
				Assert.Equal(14000, c.Coin);
				Assert.Equal(1, c.MatchAward[1]);
			}
		}
	}
}

// Teams for the team battle: invitations on the chat socket, the team on both screens, kick and leave, the battle to its settle.
[Collection("Match")]
public class TeamBattleTests
{
	static Character Teammate(GameSession session, string name)
	{
		Character c = session.World.CreatePlayer(name, tutorialDone: true);
		c.Star = 2000;
		return c;
	}

	static PlayerProcess EnterCity(GameSession session, string user)
	{
		PlayerProcess p = City.Enter(session, user);
		City.Free(p);
		return p;
	}

	// the captain invites a player he follows from the friend list, which opens his team screen
	static void InviteFromFriends(PlayerProcess captain, string name)
	{
		// The member's name appears in the friend list only if the member is in the captain's
		// Attentions. btn_more and btn_1 then invite the member and open the captain's team
		// screen.
		captain.Run("click btn_friend");
		captain.WaitFor("Name [UILabel \"" + name + "\"]");
		captain.Run("click btn_more");
		captain.Run("click btn_1");
		captain.WaitFor("ui_scene_teambattle");
	}

	// the captain invites the member, who accepts: both on their team screens
	static void FormTeam(GameSession session, Character captain, Character member, PlayerProcess c, PlayerProcess m)
	{
		// Attentions is changed under World.Lock before the friend list opens. The helper returns
		// only once both sides show the member's name on their team screens.
		lock (session.World.Lock)
			captain.Attentions.Add(member.Pid);
		InviteFromFriends(c, member.Name);
		m.WaitFor("msgbox_yes");
		m.Run("click msgbox_yes");
		m.WaitFor("labelNickName [UILabel \"" + member.Name + "\"]");
		c.WaitFor("labelNickName [UILabel \"" + member.Name + "\"]");
	}

	/// <summary>
	/// The team screen counts members out of five: alice alone reads (1/5), and both screens read
	/// (2/5) after bob accepts. Only the captain's screen carries GetOutButton. Members lists the
	/// captain first, and bob's TeamCaptain holds alice's Pid.
	/// </summary>
	[Fact]
	public void AnInvitationReachesTheOtherAccountAndAcceptingPutsBothInOneTeam()
	{
		using (GameSession session = new GameSession())
		{
			Character alice = Teammate(session, "alice");
			Character bob = Teammate(session, "bob");
			lock (session.World.Lock)
				alice.Attentions.Add(bob.Pid);
			using (PlayerProcess a = EnterCity(session, "alice"))
			using (PlayerProcess b = EnterCity(session, "bob"))
			{
				InviteFromFriends(a, "bob");
				Assert.Contains("labelCaptainName [UILabel \"alice的队伍(1/5)\"]", a.Run("ui"));
				Assert.Contains("msgbox_text [UILabel \"alice invites you to a team battle.\"]", b.WaitFor("msgbox_text"));

				b.Run("click msgbox_yes");
				string mine = b.WaitFor("labelNickName [UILabel \"bob\"]");
				Assert.Contains("labelCaptainName [UILabel \"alice的队伍(2/5)\"]", mine);
				Assert.Contains("labelNickName [UILabel \"alice\"]", mine);
				Assert.DoesNotContain("GetOutButton", mine);
				string theirs = a.WaitFor("labelNickName [UILabel \"bob\"]");
				Assert.Contains("labelCaptainName [UILabel \"alice的队伍(2/5)\"]", theirs);
				Assert.Contains("GetOutButton", theirs);

				Team team = session.Server.Matches.TeamOf(alice);
				Assert.Equal(new[] { alice.Pid, bob.Pid }, team.Members);
				Assert.Equal(alice.Pid, bob.TeamCaptain);
				City.NoExceptions(a, b);
			}
		}
	}

	/// <summary>
	/// After bob declines, the half-second wait gives the server time to act. The test then checks
	/// that bob has no team screen, the team holds only alice, and bob's TeamCaptain is 0.
	/// </summary>
	[Fact]
	public void RefusingAnInvitationLeavesTheCaptainAlone()
	{
		using (GameSession session = new GameSession())
		{
			Character alice = Teammate(session, "alice");
			Character bob = Teammate(session, "bob");
			lock (session.World.Lock)
				alice.Attentions.Add(bob.Pid);
			using (PlayerProcess a = EnterCity(session, "alice"))
			using (PlayerProcess b = EnterCity(session, "bob"))
			{
				InviteFromFriends(a, "bob");
				b.WaitFor("msgbox_no");
				b.Run("click msgbox_no");
				b.Run("wait 0.5");
				Assert.DoesNotContain("ui_scene_teambattle", b.Run("ui"));
				Assert.Equal(new[] { alice.Pid }, session.Server.Matches.TeamOf(alice).Members);
				Assert.Equal(0, bob.TeamCaptain);
			}
		}
	}

	/// <summary>
	/// Unlike in FormTeam, carol must also follow alice back to appear in the team screen's invite
	/// list, and her row's checkbox is addressed by her Pid. Kicking bob through his row and
	/// confirming tells bob, drops the count to (2/5) and leaves alice and carol. Closing the
	/// captain's screen ends the team: carol is told and TeamOf(carol) is null.
	/// </summary>
	[Fact]
	public void TheCaptainInvitesFromHisFriendListKicksAMemberAndLeavingEndsTheTeam()
	{
		using (GameSession session = new GameSession())
		{
			Character alice = Teammate(session, "alice");
			Character bob = Teammate(session, "bob");
			Character carol = Teammate(session, "carol");
			using (PlayerProcess a = EnterCity(session, "alice"))
			using (PlayerProcess b = EnterCity(session, "bob"))
			using (PlayerProcess c = EnterCity(session, "carol"))
			{
				FormTeam(session, alice, bob, a, b);
				// the team screen lists the friends who follow back
				lock (session.World.Lock)
				{
					alice.Attentions.Add(carol.Pid);
					carol.Attentions.Add(alice.Pid);
				}
				a.Run("click InviteButton/sprite");
				a.WaitFor("Name [UILabel \"carol\"]");
				a.Run("click " + carol.Pid + "/Checkbox");
				a.Run("click SendInviteButton/sprite");
				c.WaitFor("msgbox_yes");
				c.Run("click msgbox_yes");
				Assert.Contains("alice的队伍(3/5)", a.WaitFor("alice的队伍(3/5)"));

				a.Run("click " + bob.Pid + "/GetOutButton");
				a.Run("click msgbox_yes");
				Assert.Contains("You have been removed from the team by the captain.", b.WaitFor("removed from the team"));
				Assert.Contains("alice的队伍(2/5)", a.WaitFor("alice的队伍(2/5)"));
				Assert.DoesNotContain("labelNickName [UILabel \"bob\"]", a.Run("ui"));
				Assert.Equal(new[] { alice.Pid, carol.Pid }, session.Server.Matches.TeamOf(alice).Members);

				a.Run("click InviteFriend/CloseButton/sprite");
				Assert.Contains("The captain has left the team.", c.WaitFor("The captain has left the team."));
				Assert.Null(session.Server.Matches.TeamOf(carol));
				City.NoExceptions(a, b, c);
			}
		}
	}

	/// <summary>
	/// With BattleSeconds 10 and one bot, the start button puts both members into one battle room
	/// of Type 1, each human fighter carrying alice's Pid as TeamID. When the battle ends, both
	/// members are listed on the team rank screen, alice has a positive TopTeamPoint and the team
	/// no longer exists.
	/// </summary>
	[Fact]
	public void TheTeamPlaysOneBattleToTheTeamSettle()
	{
		using (GameSession session = new GameSession())
		{
			session.World.BattleSeconds = 10;
			session.World.BattleBots = 1;
			Character alice = Teammate(session, "alice");
			Character bob = Teammate(session, "bob");
			using (PlayerProcess a = EnterCity(session, "alice"))
			using (PlayerProcess b = EnterCity(session, "bob"))
			{
				FormTeam(session, alice, bob, a, b);
				a.Run("click StartBattleButton/sprite");
				Assert.Contains("[00ff00]alice(2)", a.WaitFor("[00ff00]alice(2)", 20));
				Assert.Contains("[00ff00]alice(2)", b.WaitFor("[00ff00]alice(2)", 20));
				BattleRoom room;
				// Single throws unless the world holds exactly one battle room, so this also
				// checks that starting opened only one battle.
				lock (session.World.BattleRooms)
					room = session.World.BattleRooms.Values.Single();
				Assert.Equal(1, room.Type);
				Assert.Equal(new[] { alice.Pid, alice.Pid }, room.Fighters.Where(f => !f.IsBot).Select(f => f.TeamID));
				// the rival's name plate names its own team, not ours
				string plate = "Name [UILabel \"[32FD00ff]" + room.Fighters.Single(f => f.IsBot).Name + "\"]\n";
				string plates = b.WaitFor(plate);
				Assert.Contains(plate, plates);
				// Appending the TeamName line to the bot's plate checks that alice's team name
				// does not directly follow the bot's name in the dump.
				Assert.DoesNotContain(plate + "      TeamName [UILabel \"[32FD00ff]alice\"]", plates);

				string ui = b.WaitFor("ui_scene_rank", 20);
				Assert.Contains("Template_MyItem", ui);
				Assert.Contains("Name [UILabel \"alice\"]", ui);
				Assert.Contains("Name [UILabel \"bob\"]", ui);
				Assert.True(alice.TopTeamPoint > 0);
				Assert.Null(session.Server.Matches.TeamOf(alice));
				b.Run("click di_black");
				Assert.Contains("ui_scene_home", b.WaitFor("ui_scene_home", 15));
				City.NoExceptions(a, b);
			}
		}
	}
}
