/*
 * Drives a game client process against the game server run by GameSession, and checks sign-in,
 * daily tasks, activities, the bag and settings both in the client's UI dump and in the
 * server-side Character. Each test builds its own session and creates a player with the tutorial
 * done. Most tests enter the city through EnterCity, which clears the two panels shown after
 * login; tests that need the first of those panels still open call StartPlayer directly. Server
 * state is seeded and read straight from Character fields, and Town replays a client request over
 * HTTP to check the rt code the server gives for a repeated or refused action. The assertions
 * assume a new player starts with 1000 coin and 100 diamonds.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using GameServerStandIn;
using Xunit;

// Sign-in, daily tasks, activities, bag and settings, from the city's HUD.
public class ActivityTests
{
	// logs in (the sign-in SDK does it by itself) and closes the activities the city opens after login
	static PlayerProcess EnterCity(GameSession session, string user, string settings = "")
	{
		// settings is passed on to StartPlayer; only the VIP test fills it, with an SDK message.
		PlayerProcess player = session.StartPlayer(user, settings);
		// Each WaitFor comes before its click, so btn_close is sent only once that panel is in the
		// UI; the second panel is waited for separately after the first is closed.
		Assert.Contains("shouchong", player.WaitFor("shouchong", 30));
		player.Run("click btn_close");
		Assert.Contains("Huodong_Item_0", player.WaitFor("Huodong_Item_0", 30));
		player.Run("click btn_close");
		return player;
	}

	// a town request as the character's client would send it; the answer's JSON
	static JsonNode Town(GameSession session, Character c, string path, string body)
	{
		// Each call opens a new server session for the character's account and sends its id as the
		// JSESSIONID cookie, so the request carries a session of its own rather than the player
		// process's.
		Account a = session.World.AccountOf(c);
		string sid = session.World.NewSession(a);
		using (HttpClient http = new HttpClient())
		{
			HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1:" + session.Server.TownPort + path);
			msg.Headers.Add("Cookie", "JSESSIONID=" + sid);
			// The body goes as raw UTF-8 bytes with no content type set, in the key=value form the
			// callers pass, such as "id=101" or "id=50001&count=1".
			msg.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(body));
			// Send blocks and .Result waits for the body, so each Town call finishes before the
			// next assert reads Character fields.
			return JsonNode.Parse(http.Send(msg).Content.ReadAsStringAsync().Result);
		}
	}

	static int Rt(JsonNode answer)
	{
		// The tests expect 0 where an action goes through and other codes for repeats and
		// refusals, e.g. 1 for a second sign-in on the same day.
		return (int)answer["rt"];
	}

	// today's row of the sign-in config: coin and diamonds
	static int[] TodaysSignReward(GameSession session)
	{
		// Uses the machine's local date, as the sign-in tests do for the day bit; First throws if
		// RewardDaily.json has no row for today.
		DateTime now = DateTime.Now;
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(session.World.Data.Folder, "RewardDaily.json"))))
		{
			JsonElement row = doc.RootElement.EnumerateArray().First(r => r.GetProperty("Month").GetInt32() == now.Month && r.GetProperty("Day").GetInt32() == now.Day);
			return new[] { row.GetProperty("Coin_Count").GetInt32(), row.GetProperty("Jewel_Count").GetInt32() };
		}
	}

	static void Done(Character c, GameSession session, int missionId)
	{
		// Leaves the mission in state 2 with its schedule set to the row's Param1, which the tests
		// treat as done but unclaimed; claiming moves it to 3, as the quest test checks.
		MissionRow row = session.World.Data.Missions.First(m => m.Id == missionId);
		c.Missions[missionId].State = 2;
		c.Missions[missionId].Schedule = row.Param1;
	}

	// ---------- sign-in ----------

	[Fact]
	public void SigningInTodayCreditsTheDaysRewardAndIsRefusedTheSecondTime()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("signer", tutorialDone: true);
			int[] reward = TodaysSignReward(session);
			using (PlayerProcess player = EnterCity(session, "signer"))
			{
				player.Run("click Signin");
				player.WaitFor("ui_scene_signin", 30);
				// The two taps are sent before any answer comes back, so the assertions below
				// check that the day's reward was credited only once.
				player.Run("click ui_scene_signin(Clone)/Signin");
				// a second tap before the answer
				player.Run("click ui_scene_signin(Clone)/Signin");
				string ui = player.WaitFor("Signed in: 1 days", 30);

				Assert.Contains("Signed in: 1 days", ui);
				// Coin and diamonds are the starting 1000 and 100 plus today's config row.
				Assert.Equal(1000 + reward[0], c.Coin);
				Assert.Equal(100 + reward[1], c.Diamond);
				Assert.Contains("Label [UILabel \"" + c.Coin + "\"]", ui);
				// Shift binds tighter than &, so this reads bit Day of SignFlag; on the 5th, bit 5
				// (value 32) must be set.
				Assert.Equal(1, c.SignFlag >> DateTime.Now.Day & 1);

				player.Run("click ButtonAll");
				// After ButtonAll the sign button reports itself disabled, and a direct server
				// request is refused with rt 1 while coin stays at the once-credited amount.
				Assert.StartsWith("disabled", player.Run("click ui_scene_signin(Clone)/Signin"));
				Assert.Equal(1, Rt(Town(session, c, "/game/town/signin", "id=" + DateTime.Now.Day)));
				Assert.Equal(1000 + reward[0], c.Coin);

				player.Run("click ButtonReturn");
				Assert.DoesNotContain("ui_scene_signin", player.WaitFor("ScalePanel", 30));
				Assert.DoesNotContain("[Exception]", player.Log);
			}
		}
	}

	[Fact]
	public void AGoldVipGetsTwoAndAHalfTimesTheDaysGoldOnBothSides()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("vip", tutorialDone: true);
			// The VIP level is set on the server through ObbelorType and on the client through the
			// SDK message in the settings.
			c.ObbelorType = 3;
			int[] reward = TodaysSignReward(session);
			using (PlayerProcess player = EnterCity(session, "vip", "ldsdk_msg=type=obbelor&level=金卡\n"))
			{
				player.Run("click Signin");
				player.WaitFor("ui_scene_signin", 30);
				player.Run("click ui_scene_signin(Clone)/Signin");
				string ui = player.WaitFor("Signed in: 1 days", 30);

				// The cast truncates, so a row of 33 coin gives 82.5 → 82 and a total of 1082; the
				// label check covers the client side of the same number.
				Assert.Equal(1000 + (int)(reward[0] * 2.5f), c.Coin);
				Assert.Contains("Label [UILabel \"" + c.Coin + "\"]", ui);
			}
		}
	}

	[Fact]
	public void ADaySignedStaysSignedAfterLoggingInAgain()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("again", tutorialDone: true);
			// Today is signed through the server before the client starts, so the client must
			// learn of it from its login data.
			Assert.Equal(0, Rt(Town(session, c, "/game/town/signin", "id=" + DateTime.Now.Day)));
			using (PlayerProcess player = EnterCity(session, "again"))
			{
				player.Run("click Signin");
				player.WaitFor("ui_scene_signin", 30);
				string ui = player.WaitFor("Signed in: 1 days", 30);

				Assert.Contains("Signed in: 1 days", ui);
				Assert.StartsWith("disabled", player.Run("click ui_scene_signin(Clone)/Signin"));
			}
		}
	}

	[Fact]
	public void ReSigningAMissedDayCostsItsDiamonds()
	{
		// On the 1st, day 1 is today and cannot be a missed day to re-sign.
		if (DateTime.Now.Day == 1)
			return;   // no day of this month is missed yet
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("late", tutorialDone: true);
			using (PlayerProcess player = EnterCity(session, "late"))
			{
				player.Run("click Signin");
				player.WaitFor("ui_scene_signin", 30);
				// The clicked template is day 1, so the re-sign sets bit 1 rather than today's
				// bit.
				player.Run("click ui_signin_template(Clone)");   // day 1
				player.Run("click ui_scene_signin(Clone)/Signin");
				Assert.Contains("Re-signing costs 10 diamonds", player.WaitFor("ReSignin", 30));
				player.Run("click ResigninAtOnce");
				string ui = player.WaitFor("Signed in: 1 days", 30);

				// 100 − 10 = 90; the check runs on both the client label and the server.
				Assert.Contains("Label [UILabel \"90\"]", ui);
				Assert.Equal(90, c.Diamond);
				Assert.Equal(1, c.SignFlag >> 1 & 1);
			}
		}
	}

	[Fact]
	public void ReSigningIsRefusedWhenDiamondsAreShort()
	{
		if (DateTime.Now.Day == 1)
			return;
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("poor", tutorialDone: true);
			// 5 is below the 10-diamond price asked in the previous test.
			c.Diamond = 5;
			using (PlayerProcess player = EnterCity(session, "poor"))
			{
				player.Run("click Signin");
				player.WaitFor("ui_scene_signin", 30);
				player.Run("click ui_signin_template(Clone)");
				player.Run("click ui_scene_signin(Clone)/Signin");
				player.WaitFor("ResigninAtOnce", 30);
				player.Run("click ResigninAtOnce");

				Assert.Contains("Not enough diamonds.", player.WaitFor("Not enough diamonds.", 30));
				// The server also refuses date=1 with rt 3; no diamond is taken and no bit is set,
				// not even today's, since today is never signed here.
				Assert.Equal(3, Rt(Town(session, c, "/game/town/resignin", "date=1")));
				Assert.Equal(5, c.Diamond);
				Assert.Equal(0, c.SignFlag);
			}
		}
	}

	[Fact]
	public void AChestOfSignedDaysOpensOnceWhenEnoughDaysAreSigned()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("chest", tutorialDone: true);
			// Sets the month key from the world clock together with the preset flags, so the flags
			// belong to the month the server is checking.
			c.SignMonth = session.World.MonthKey(session.World.Now);
			// Days 1 to 6 set bits 1 to 6, giving SignFlag 126.
			for (int d = 1; d <= 6; d++)
				c.SignFlag |= 1 << d;

			// With six days signed, the day-7 chest is refused with rt 3; once bit 7 is set it
			// opens with rt 0 and gives 5 of item 50001.
			Assert.Equal(3, Rt(Town(session, c, "/game/town/getsignbox", "day=7")));
			c.SignFlag |= 1 << 7;
			Assert.Equal(0, Rt(Town(session, c, "/game/town/getsignbox", "day=7")));
			Assert.Equal(5, c.Items[50001]);
			// A second claim is refused with rt 1 and the count stays at 5; day=8 is refused with
			// rt 2.
			Assert.Equal(1, Rt(Town(session, c, "/game/town/getsignbox", "day=7")));
			Assert.Equal(5, c.Items[50001]);
			Assert.Equal(2, Rt(Town(session, c, "/game/town/getsignbox", "day=8")));
		}
	}

	[Fact]
	public void TheChestIsClaimedFromTheSignInScreen()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("box", tutorialDone: true);
			c.SignMonth = session.World.MonthKey(session.World.Now);
			// Seven days signed, so the first chest button offers Claim as soon as the screen
			// opens.
			for (int d = 1; d <= 7; d++)
				c.SignFlag |= 1 << d;
			using (PlayerProcess player = EnterCity(session, "box"))
			{
				player.Run("click Signin");
				player.WaitFor("ui_scene_signin", 30);
				player.Run("click Reward1");
				Assert.Contains("Label [UILabel \"Claim\"]", player.WaitFor("DrawReward", 30));
				player.Run("click DrawReward");
				string ui = player.WaitFor("qiandao-dandan_open", 30);

				Assert.Contains("Title [UISprite gongxini]", ui);
				// SignBox records the claimed chest, and the items match the direct server claim
				// in the test above.
				Assert.Equal(1, c.SignBox);
				Assert.Equal(5, c.Items[50001]);
			}
		}
	}

	// ---------- daily tasks ----------

	[Fact]
	public void AClaimedQuestRewardRaisesTheServersGoldOnce()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("quester", tutorialDone: true);
			// Mission 101 is marked done before login, so the city shows GetNewTips for it on
			// entry.
			Done(c, session, 101);
			using (PlayerProcess player = EnterCity(session, "quester"))
			{
				Assert.Contains("GetNewTips", player.WaitFor("GetNewTips", 30));
				player.Run("click Quest");
				player.WaitFor("renwu-lanmutiao-hong", 30);
				player.Run("click 101");
				string ui = player.WaitFor("GetRewardTips", 30);

				// 1000 + 100, which the reward popup shows as X100; state 3 marks the mission as
				// claimed.
				Assert.Equal(1100, c.Coin);
				Assert.Equal(3, c.Missions[101].State);
				Assert.Contains("Label [UILabel \"1100\"]", ui);
				Assert.Contains("Label [UILabel \"X100\"]", ui);

				player.Run("click BlackSprite");
				// Tapping 101 again after the popup closes must not pay out twice, and the server
				// refuses a direct claim with rt 1.
				player.Run("click 101");
				Assert.Equal(1, Rt(Town(session, c, "/game/town/missionreward", "id=101")));
				Assert.Equal(1100, c.Coin);

				player.Run("click CloseButton/sprite");
				Assert.DoesNotContain("ui_scene_quest", player.WaitFor("ScalePanel", 30));
				Assert.DoesNotContain("[Exception]", player.Log);
			}
		}
	}

	[Fact]
	public void SigningInFinishesTheSignInTaskAndOnlyDoneTasksPay()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("task", tutorialDone: true);
			// Before sign-in, task 104 is refused with rt 1; signing today completes it, and the
			// claim then pays 50 coin, reported in the answer's Coin field and stored on the
			// Character.
			Assert.Equal(1, Rt(Town(session, c, "/game/town/missionreward", "id=104")));
			Assert.Equal(0, Rt(Town(session, c, "/game/town/signin", "id=" + DateTime.Now.Day)));
			int coin = c.Coin;
			JsonNode answer = Town(session, c, "/game/town/missionreward", "id=104");

			Assert.Equal(0, Rt(answer));
			Assert.Equal(coin + 50, (int)answer["Coin"]);
			Assert.Equal(coin + 50, c.Coin);
		}
	}

	[Fact]
	public void ARankedBattleMovesTheQuestsAndFinishesTheFirstDaysGoal()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("ranked", tutorialDone: true);
			using (PlayerProcess player = EnterCity(session, "ranked"))
			{
				// a ranked battle from the arena: a food under the player's cell once it is born (and no bot eats him), then
				// the settle
				player.Run("tap pve");
				player.WaitFor("btn_mathfight", 30);
				player.Run("click btn_mathfight");
				player.WaitFor("Template_MyItem", 30);
				BattleRoom room;
				// BattleRooms is locked while it is read, since the server also uses it.
				lock (session.World.BattleRooms)
					room = session.World.BattleRooms.Values.First();
				// Polls for up to 20 × 0.25 s = 5 s until the player's first cell exists; Cells[0]
				// below needs it.
				for (int i = 0; i < 20 && room.Find(c.Pid).Cells.Count == 0; i++)
					player.Run("wait 0.25");
				// Food and SafeUntil are changed under the room's lock, so the server's room
				// update never sees half of the change.
				lock (room.Lock)
				{
					FighterCell cell = room.Find(c.Pid).Cells[0];
					room.DropFood(10, cell.X, cell.Y);
					room.Find(c.Pid).SafeUntil = room.Now + 60;
				}
				// Up to 5 s more until the cell has eaten, so the food goal below counts at least
				// one food.
				for (int i = 0; i < 20 && room.Find(c.Pid).FoodEaten == 0; i++)
					player.Run("wait 0.25");
				lock (room.Lock)
					session.World.Battle.Settle(room);
				player.WaitFor("FinalRank", 30);
				player.Run("press 640 360");
				player.Run("release");
				player.Run("wait 0.3");
				player.Run("click bg_texture");
				player.WaitFor("ui_scene_rank", 30);
				player.Run("click btn_close");
				player.WaitFor("ui_scene_home", 30);

				player.Run("click Quest");
				// One battle gives "1/3" on the battle task and a non-zero food count out of 50,
				// but 101 still cannot be claimed (rt 1).
				string ui = player.WaitFor("Info [UILabel \"1/3\"]", 30);
				Assert.Contains("Info [UILabel \"1/3\"]", ui);
				Match food = Regex.Match(ui, "Info \\[UILabel \"(\\d+)/50\"\\]");
				Assert.True(food.Success && int.Parse(food.Groups[1].Value) > 0, ui);
				Assert.Equal(1, Rt(Town(session, c, "/game/town/missionreward", "id=101")));
				player.Run("click CloseButton/sprite");
				player.WaitFor("ScalePanel", 30);

				int coin = c.Coin;
				player.Run("click btn_huodong2");
				player.WaitFor("Huodong_Item_1", 30);
				player.Run("click Huodong_Item_1");
				// The same battle completes the first day's goal in the 7-day activity, which pays
				// 200 coin and one 50001 and shows the gouxuan tick on btn_1.
				Assert.Contains("shuzi [UILabel \"Completed\"]", player.WaitFor("task_title", 30));
				player.Run("click 7day/btnget");
				player.WaitFor("GetRewardTips", 30);
				Assert.Equal(coin + 200, c.Coin);
				Assert.Equal(1, c.Items[50001]);
				player.Run("click BlackSprite");
				Assert.Contains("btn_1 [UISprite gouxuan]", player.WaitFor("gouxuan", 30));
			}
		}
	}

	[Fact]
	public void GoingToDoATaskPointsTheArrowAtItsBuilding()
	{
		using (GameSession session = new GameSession())
		{
			session.World.CreatePlayer("goer", tutorialDone: true);
			using (PlayerProcess player = EnterCity(session, "goer"))
			{
				player.Run("click Quest");
				player.WaitFor("CompleteButton", 30);
				// 101 is not done here, so tapping it closes the quest screen and points the arrow
				// at the task's building instead of claiming.
				player.Run("click 101");
				string ui = player.WaitFor("PlayerArrow", 30);

				Assert.Contains("Sprite [UISprite jiantou]", ui);
				Assert.DoesNotContain("ui_scene_quest", ui);
				player.Run("click Settings");
				// Opening another screen removes the arrow.
				Assert.DoesNotContain("PlayerArrow", player.WaitFor("ui_setting", 30));
			}
		}
	}

	[Fact]
	public void TheOtherQuestTabsAreNotThere()
	{
		using (GameSession session = new GameSession())
		{
			session.World.CreatePlayer("tabs", tutorialDone: true);
			using (PlayerProcess player = EnterCity(session, "tabs"))
			{
				player.Run("click Quest");
				player.WaitFor("ui_scene_quest", 30);
				player.Run("click AchiMark");

				Assert.Contains("Coming soon.", player.WaitFor("Coming soon.", 30));
			}
		}
	}

	// ---------- activities ----------

	[Fact]
	public void ADoneSevenDayGoalPaysOnce()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("week", tutorialDone: true);
			// Mission 201 is the first day's goal in the 7-day activity.
			Done(c, session, 201);
			using (PlayerProcess player = EnterCity(session, "week"))
			{
				player.Run("click btn_huodong2");
				player.WaitFor("Huodong_Item_1", 30);
				player.Run("click Huodong_Item_1");
				Assert.Contains("shuzi [UILabel \"Completed\"]", player.WaitFor("task_title", 30));
				player.Run("click 7day/btnget");
				string ui = player.WaitFor("GetRewardTips", 30);

				// 1000 + 200 coin and one 50001; a second claim through the server gets rt 1 and
				// coin stays at 1200.
				Assert.Equal(1200, c.Coin);
				Assert.Equal(1, c.Items[50001]);
				Assert.Contains("Label [UILabel \"1200\"]", ui);
				Assert.Equal(1, Rt(Town(session, c, "/game/town/sevendayaward", "day=1")));
				Assert.Equal(1200, c.Coin);

				player.Run("click BlackSprite");
				Assert.Contains("btn_1 [UISprite gouxuan]", player.WaitFor("gouxuan", 30));
			}
		}
	}

	[Fact]
	public void SevenDayGoalsWaitForTheirDay()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("early", tutorialDone: true);
			// 202 is done, but day 2 has not come for a new player, so it is refused with rt 4;
			// day 1 is refused with rt 3 because 201 is not done, and coin stays at 1000.
			Done(c, session, 202);

			Assert.Equal(4, Rt(Town(session, c, "/game/town/sevendayaward", "day=2")));
			Assert.Equal(3, Rt(Town(session, c, "/game/town/sevendayaward", "day=1")));
			Assert.Equal(1000, c.Coin);
		}
	}

	[Fact]
	public void TheFirstTopUpGiftIsClaimedAfterATopUpOnly()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("payer", tutorialDone: true);
			// Before a top-up the gift is refused with rt 3.
			Assert.Equal(3, Rt(Town(session, c, "/game/town/firstrechargeaward", "")));
			// Bit 5 (value 32) of ServerFlag is the top-up mark this test sets; StartPlayer is
			// used instead of EnterCity so that the first panel stays open for the claim.
			c.ServerFlag |= 1 << 5;
			using (PlayerProcess player = session.StartPlayer("payer"))
			{
				Assert.Contains("btnget [UILabel \"领取\"]", player.WaitFor("领取", 30));
				player.Run("click shouchong/btnget");
				Assert.Contains("RewardItem [UISprite pet_knight]", player.WaitFor("ui_scene_petReward", 30));

				// The gift doubles the starting 1000 coin and 100 diamonds and adds pet 10003; a
				// second claim gets rt 1 with coin unchanged.
				Assert.Equal(2000, c.Coin);
				Assert.Equal(200, c.Diamond);
				Assert.True(c.Pets.ContainsKey(10003));
				Assert.Equal(1, Rt(Town(session, c, "/game/town/firstrechargeaward", "")));
				Assert.Equal(2000, c.Coin);

				player.Run("click ButtonAll");
				Assert.Contains("PetName [UILabel \"Knight\"]", player.WaitFor("AddPet", 30));
				player.Run("click AddPet");
				// After the pet is added, the button label changes, which shows the gift as
				// claimed in the client.
				Assert.Contains("btnget [UILabel \"已领取\"]", player.WaitFor("已领取", 30));
				Assert.DoesNotContain("[Exception]", player.Log);
			}
		}
	}

	[Fact]
	public void BeforeATopUpTheFirstTopUpGiftLeadsToTheStoreAndBack()
	{
		using (GameSession session = new GameSession())
		{
			session.World.CreatePlayer("shopper", tutorialDone: true);
			using (PlayerProcess player = session.StartPlayer("shopper"))
			{
				// Without the top-up bit, the same button leads to the store, and ButtonReturn
				// brings the panel back unchanged.
				Assert.Contains("btnget [UILabel \"充值\"]", player.WaitFor("充值", 30));
				player.Run("click shouchong/btnget");
				player.WaitFor("ui_scene_jifeishop", 30);
				player.Run("click ButtonReturn");
				string ui = player.WaitFor("shouchong", 30);

				Assert.DoesNotContain("ui_scene_jifeishop", ui);
				Assert.Contains("btnget [UILabel \"充值\"]", ui);
			}
		}
	}

	[Fact]
	public void TheSpringFestivalExchangeTakesTheTokensForTheReward()
	{
		using (GameSession session = new GameSession())
		{
			DateTime start = DateTime.UtcNow;
			// The world clock is pinned to a moment the exchange accepts and moves on at real
			// speed from there; the client sees the server's clock.
			session.World.Clock = () => new DateTime(2017, 2, 20, 10, 0, 0) + (DateTime.UtcNow - start);
			Character c = session.World.CreatePlayer("spring", tutorialDone: true);
			c.Items[50004] = 1;
			c.Items[50005] = 1;
			using (PlayerProcess player = EnterCity(session, "spring"))
			{
				player.Run("click btn_huodong2");
				player.WaitFor("Huodong_Item_2", 30);
				player.Run("click Huodong_Item_2");
				player.WaitFor("btnget2Sprite", 30);
				player.Run("click btnget2Sprite");
				string ui = player.WaitFor("GetRewardTips", 30);

				// 1000 + 500 coin; both tokens, one of each, are used up and their keys are
				// removed rather than left at 0.
				Assert.Equal(1500, c.Coin);
				Assert.False(c.Items.ContainsKey(50004));
				Assert.False(c.Items.ContainsKey(50005));
				Assert.Contains("Label [UILabel \"1500\"]", ui);

				player.Run("click BlackSprite");
				player.Run("click btnget2Sprite");
				// Without tokens, the client shows a message and the server refuses with rt 3.
				Assert.Contains("Event goal not reached yet.", player.WaitFor("Event goal not reached yet.", 30));
				Assert.Equal(3, Rt(Town(session, c, "/game/town/springaward", "id=102")));
				Assert.DoesNotContain("[Exception]", player.Log);
			}
		}
	}

	[Fact]
	public void TheSpringFestivalExchangeIsClosedOutsideItsDays()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("late", tutorialDone: true);
			c.Items[50004] = 1;
			c.Items[50005] = 1;

			// Under the real clock the exchange is refused with rt 2, and the tokens stay.
			Assert.Equal(2, Rt(Town(session, c, "/game/town/springaward", "id=102")));
			Assert.Equal(1, c.Items[50004]);
		}
	}

	[Fact]
	public void ALeonDollGoesToAPhoneNumberForAllTheWords()
	{
		using (GameSession session = new GameSession())
		{
			DateTime start = DateTime.UtcNow;
			// Pinned as in the spring test, so the activity is open.
			session.World.Clock = () => new DateTime(2017, 2, 20, 10, 0, 0) + (DateTime.UtcNow - start);
			Character c = session.World.CreatePlayer("leon", tutorialDone: true);
			// One each of items 50020 to 50023, four in all.
			for (int id = 50020; id <= 50023; id++)
				c.Items[id] = 1;
			using (PlayerProcess player = EnterCity(session, "leon"))
			{
				player.Run("click btn_huodong2");
				player.WaitFor("Huodong_Item_3", 30);
				player.Run("click Huodong_Item_3");
				Assert.Contains("shu [UILabel \"100\"]", player.WaitFor("obbelor", 30));
				// Ten digits are rejected in the client before any request is sent.
				player.Run("type tel 2381234567");
				player.Run("click obbelor/btnget");
				Assert.Contains("Please enter a valid 11-digit phone number.", player.WaitFor("valid 11-digit", 30));
				player.Run("type tel 13812345678");
				player.Run("click obbelor/btnget");
				player.WaitFor("msgbox_yes", 30);
				player.Run("click msgbox_yes");
				player.WaitFor("buickinfo", 30);

				// The world's stock label shows 100, which drops to 99; the character gets one
				// doll and the phone number is stored; a second claim gets rt 4.
				Assert.Equal(99, session.World.LionDolls);
				Assert.Equal(1, c.LionDolls);
				Assert.Equal("13812345678", c.LionPhone);
				Assert.False(c.Items.ContainsKey(50020));
				Assert.Equal(4, Rt(Town(session, c, "/game/town/getbuicklion", "phoneno=13812345678")));
			}
		}
	}

	// ---------- bag ----------

	[Fact]
	public void SellingAnItemLowersItsCount()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("seller", tutorialDone: true);
			// Three of 50001; two ButtonAdd clicks set up the sale that leaves one.
			c.Items[50001] = 3;
			using (PlayerProcess player = EnterCity(session, "seller"))
			{
				player.Run("click btn_bag");
				Assert.Contains("ItemName [UILabel \"Small Bean\"]", player.WaitFor("ItemName", 30));
				player.Run("click ButtonAdd");
				player.Run("click ButtonAdd");
				player.Run("click ButtonSell");
				Assert.Contains("100", player.WaitFor("msgbox_yes", 30));
				player.Run("click msgbox_yes");
				string ui = player.WaitFor("成功卖出。", 30);

				// Two sold for 100, 50 each, which matches the next test, where two also give 100.
				Assert.Equal(1, c.Items[50001]);
				Assert.Equal(1100, c.Coin);
				Assert.Contains("ItemAmount [UILabel \"1\"]", ui);

				player.Run("click ButtonReturn");
				Assert.DoesNotContain("ui_scene_bag", player.WaitFor("ScalePanel", 30));
				Assert.DoesNotContain("[Exception]", player.Log);
			}
		}
	}

	[Fact]
	public void ATypedAmountIsHeldToWhatTheBagHasAndTheLastOneEmptiesIt()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("typer", tutorialDone: true);
			c.Items[50001] = 2;
			using (PlayerProcess player = EnterCity(session, "typer"))
			{
				player.Run("click btn_bag");
				player.WaitFor("ItemName", 30);
				player.Run("click SellAmount");
				// 9 is typed against a stack of 2; after Return the label shows 2.
				player.Run("type SellAmount 9");
				player.Run("key Return");
				Assert.Contains("SellAmount [UILabel \"2\"]", player.Run("ui"));
				player.Run("click ButtonSell");
				player.WaitFor("msgbox_yes", 30);
				player.Run("click msgbox_yes");
				player.WaitFor("lionImage", 30);

				// Selling the last one removes the key, and a further sale is refused with rt 1.
				Assert.False(c.Items.ContainsKey(50001));
				Assert.Equal(1100, c.Coin);
				Assert.Equal(1, Rt(Town(session, c, "/game/town/sellitem", "id=50001&count=1")));
			}
		}
	}

	[Fact]
	public void UsingABeanOpensTheRoleInfo()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("eater", tutorialDone: true);
			c.Items[50002] = 1;
			using (PlayerProcess player = EnterCity(session, "eater"))
			{
				player.Run("click btn_bag");
				player.WaitFor("ButtonUse", 30);
				player.Run("click ButtonUse");
				string ui = player.WaitFor("ui_scene_roleInfo", 30);

				Assert.DoesNotContain("ui_scene_bag", ui);
				// Using 50002 switches to the role info screen and does not use up the item.
				Assert.Equal(1, c.Items[50002]);
			}
		}
	}

	// ---------- settings ----------

	[Fact]
	public void ASettingsSwitchSurvivesARestartOfThePlayer()
	{
		using (GameSession session = new GameSession())
		{
			session.World.CreatePlayer("tuner", tutorialDone: true);
			using (PlayerProcess player = EnterCity(session, "tuner"))
			{
				player.Run("click Settings");
				player.WaitFor("ui_setting", 30);
				player.Run("wait 1");
				player.Run("click SoundBGMOff");
				// Clicking the Off switch turns the On toggle off.
				Assert.Contains("SoundBGMOn [UISprite ] [UIToggle off]", player.Run("ui"));
				player.Run("click ButtonReturn");
				Assert.DoesNotContain("ui_setting", player.WaitFor("ScalePanel", 30));
			}
			// The first process is disposed before this one starts in the same session, so the
			// settings it reads come from the earlier run.
			using (PlayerProcess player = EnterCity(session, "tuner"))
			{
				player.Run("click Settings");
				string ui = player.WaitFor("ui_setting", 30);

				Assert.Contains("SoundBGMOff [UISprite ] [UIToggle on]", ui);
				Assert.Contains("SoundEffectOn [UISprite ] [UIToggle on]", ui);
			}
		}
	}

	[Fact]
	public void TheHelpSlidesEndBackInTheCity()
	{
		using (GameSession session = new GameSession())
		{
			session.World.CreatePlayer("reader", tutorialDone: true);
			using (PlayerProcess player = EnterCity(session, "reader"))
			{
				player.Run("click Settings");
				player.WaitFor("btn_help", 30);
				player.Run("click btn_help");
				Assert.Contains("loading02", player.WaitFor("NextBtn", 30));
				// Five NextBtn clicks page through the slides; the last one starts a load back to
				// the city.
				for (int i = 0; i < 5; i++)
					player.Run("click NextBtn");
				string ui = player.Run("ui");
				// Polls for up to 40 × 0.25 s = 10 s until the loading UI is gone, then expects
				// the city's ScalePanel.
				for (int i = 0; i < 40 && ui.Contains("loading ui"); i++)
				{
					player.Run("wait 0.25");
					ui = player.Run("ui");
				}

				Assert.DoesNotContain("loading ui", ui);
				Assert.Contains("ScalePanel", ui);
				Assert.DoesNotContain("[Exception]", player.Log);
			}
		}
	}
}
