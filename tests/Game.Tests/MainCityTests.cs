/*
 * Holds the shared City steps and the tests of the main city screen. City.Enter logs a player in
 * and waits for the HUD. City.Free closes the activity screen that opens by itself, so later taps
 * reach the buildings. WaitForLog polls the client's log, and NoExceptions scans the logs for
 * exception lines. MainCityTests set the character's values on the server before login, or push
 * data through the chat socket or replaced town routes, then check the UI dump for the matching
 * labels, sprites and red dots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GameServerStandIn;
using ProtoLib;
using Xunit;

// Shared steps: reaching the city, waiting on the log, and the log's exceptions.
public static class City
{
	// logs the account in and waits for the HUD
	public static PlayerProcess Enter(GameSession session, string user)
	{
		PlayerProcess player = session.StartPlayer(user);
		player.WaitFor("ui_scene_home");
		return player;
	}

	// the city opens the activity screen by itself after login; a round trip through the settings closes it,
	// and then the buildings answer taps
	public static void Free(PlayerProcess player)
	{
		// The activity screen must have started before the settings round trip can close it.
		WaitForLog(player, "StateHuodong start!");
		player.Run("click Settings");
		player.Run("click ButtonReturn");
		player.Run("wait 0.3");
	}

	public static void WaitForLog(PlayerProcess player, string text, int seconds = 15)
	{
		// Gives up silently after seconds * 4 polls (15 s by default); callers check for
		// themselves afterward.
		for (int i = 0; i < seconds * 4 && !player.Log.Contains(text); i++)
			player.Run("wait 0.25");
	}

	// no exception in the players' logs; a failure prints each with its whole stack, leaving out one that
	// follows a screen whose view could not be loaded
	public static void NoExceptions(params PlayerProcess[] players)
	{
		List<string> found = new List<string>();
		foreach (PlayerProcess player in players)
		{
			bool missingView = false, stack = false;
			foreach (string line in player.Log.Split('\n'))
			{
				// A line starting with "   at " right after a kept exception is part of its stack.
				if (stack && line.StartsWith("   at "))
					found[found.Count - 1] += "\n" + line;
				else if (stack = line.StartsWith("[Exception]") && !missingView)
					found.Add(line);
				if (line.StartsWith("["))
					missingView = line.StartsWith("[Warning] can not load res : ui_");
			}
		}
		// The message lists every kept exception with its stack.
		Assert.True(found.Count == 0, string.Join("\n", found));
	}
}

public class MainCityTests
{
	[Fact]
	public void HudShowsTheCharactersValuesFromTheServer()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("vet", tutorialDone: true);
			c.Name = "Captain";
			c.Coin = 4321;
			c.Diamond = 87;
			c.Star = 25;
			using (PlayerProcess player = City.Enter(session, "vet"))
			{
				string ui = player.Run("ui");
				Assert.Contains("name [UILabel \"Captain\"]", ui);
				Assert.Contains("grade [UILabel \"段位   青铜 III   25/60\"]", ui);
				// The star, coin and diamond counts each show in a plain Label.
				Assert.Contains("Label [UILabel \"25\"]", ui);
				Assert.Contains("Label [UILabel \"4321\"]", ui);
				Assert.Contains("Label [UILabel \"87\"]", ui);
				City.NoExceptions(player);
			}
		}
	}

	[Fact]
	public void TheArenaOpensOnItsMainPageItsPopupsOpenAndCloseAndADoneChestPays()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("vet", tutorialDone: true);
			using (PlayerProcess player = City.Enter(session, "vet"))
			{
				City.Free(player);
				player.Run("tap pve");
				string ui = player.WaitFor("btn_mathfight");
				// Each popup as the button that opens it, the node that shows, and the button that
				// closes it.
				string[][] popups = { new[] { "btn_youxijieshuo", "ui_help", "btn_helpclose" }, new[] { "btn_duanwei", "ui_gradeintro", "btn_gradeintroclose" },
					new[] { "bg_texture", "Map_show", "Map_show/BlackSprite" }, new[] { "btn_baoxiang", "Chest_tankuang", "Chest_tankuang/BlackSprite" },
					new[] { "btn_levelinfo", "PanelLevelDes", "ButtonAllInLevelDes" } };
				Assert.DoesNotContain("GetRewardTips", ui);
				foreach (string[] popup in popups)
				{
					// Opened and closed twice, so reopening is checked too.
					for (int i = 0; i < 2; i++)
					{
						// The leading space and the trailing newline match the node's whole name
						// at the end of a dump line.
						Assert.DoesNotContain(" " + popup[1] + "\n", ui);
						player.Run("click " + popup[0]);
						ui = player.WaitFor(" " + popup[1] + "\n");
						Assert.Contains(" " + popup[1] + "\n", ui);
						if (popup[1] == "Map_show")
						{
							// Map_show also pages through scenes: right changes the scene name and
							// left brings it back.
							string scene = Regex.Match(ui, "bg_name \\[UILabel \"[^\"]*\"\\]").Value;
							player.Run("click right");
							Assert.DoesNotContain(scene, player.Run("ui"));
							player.Run("click left");
							Assert.Contains(scene, player.Run("ui"));
						}
						player.Run("click " + popup[2]);
						ui = player.Run("ui");
					}
					Assert.DoesNotContain(" " + popup[1] + "\n", ui);
				}
				City.NoExceptions(player);
			}

			// the chest's battles fought, it pays at once
			BattleData data = session.World.Battle.Data;
			// The chest for the character's grade, with its count raised to its Battles, is ready
			// to pay.
			ChestRow chest = data.Chests.First(r => r.Grade == data.GradeIdOf(c.Star));
			c.ChestCount[chest.Id] = chest.Battles;
			using (PlayerProcess player = City.Enter(session, "vet"))
			{
				City.Free(player);
				player.Run("tap pve");
				player.WaitFor("btn_baoxiang");
				int coin = c.Coin, diamond = c.Diamond;
				player.Run("click btn_baoxiang");
				string ui = player.WaitFor("GetRewardTips");
				Assert.True(c.Coin > coin && c.Diamond > diamond);
				// The reward tip shows each gain after an X; the HUD labels show the new totals.
				Assert.Contains("Money\n            Label [UILabel \"X" + (c.Coin - coin) + "\"]", ui);
				Assert.Contains("Jewel\n            Label [UILabel \"X" + (c.Diamond - diamond) + "\"]", ui);
				Assert.Contains("Label [UILabel \"" + c.Coin + "\"]", ui);
				Assert.Contains("Label [UILabel \"" + c.Diamond + "\"]", ui);
				City.NoExceptions(player);
			}
		}
	}

	[Fact]
	public void ScreenOpenedFromTheHudAndClosedTwiceReturnsToTheCity()
	{
		using (GameSession session = new GameSession())
		{
			session.World.CreatePlayer("vet", tutorialDone: true);
			using (PlayerProcess player = City.Enter(session, "vet"))
			{
				City.Free(player);
				for (int i = 0; i < 2; i++)
				{
					player.Run("click Settings");
					Assert.Contains("ui_setting", player.Run("ui"));
					player.Run("click ButtonReturn");
					string ui = player.Run("ui");
					Assert.DoesNotContain("ui_setting", ui);
					Assert.Contains("ui_scene_home", ui);
				}
				player.Run("wait 0.3");
				player.Run("tap pvp");
				// After the round trips the buildings still answer taps: the item arena shows its
				// condition text.
				Assert.Contains(StaticString.PropConditon, player.Run("ui"));
				City.NoExceptions(player);
			}
		}
	}

	[Fact]
	public void ItemBattleAndGiftTempleRefuseBelowFiftyStars()
	{
		using (GameSession session = new GameSession())
		{
			// 49 stars, one below fifty.
			session.World.CreatePlayer("vet", tutorialDone: true).Star = 49;
			using (PlayerProcess player = City.Enter(session, "vet"))
			{
				City.Free(player);
				player.Run("tap pvp");
				Assert.Contains("tips_text [UILabel \"" + StaticString.PropConditon + "\"]", player.Run("ui"));
				player.Run("tap Map_Zhucheng_liwuhe");
				Assert.Contains("tips_text [UILabel \"" + StaticString.superGiftConditon + "\"]", player.Run("ui"));
				// The item arena's state never started.
				Assert.DoesNotContain("StateProp", player.Log);
				City.NoExceptions(player);
			}
		}
	}

	[Fact]
	public void ItemArenaAndGiftTempleWhoseInfoTheServerRefusesStillClose()
	{
		using (GameSession session = new GameSession())
		{
			session.World.CreatePlayer("vet", tutorialDone: true).Star = 100;
			using (PlayerProcess player = City.Enter(session, "vet"))
			{
				City.Free(player);
				// The routes are replaced after login, so only the arena and the temple get the rt
				// 1 answers.
				session.Server.Town.Route("/game/town/itembattleinfo", (req, a, c) => Answer.Rt(1, "no info"));
				session.Server.Town.Route("/game/town/ticketrewardinfo", (req, a, c) => Answer.Rt(1, "no offer"));
				player.Run("tap pvp");
				player.Run("click Btn_close");
				Assert.DoesNotContain("ui_scene_prop", player.WaitGone("ui_scene_prop"));

				player.Run("tap Map_Zhucheng_liwuhe");
				// The temple shows its no-data text and must still close.
				player.WaitFor(StaticString.noSuperGiftData);
				player.Run("click di_black");
				Assert.DoesNotContain("ui_scene_superGift", player.WaitGone("ui_scene_superGift"));
				City.NoExceptions(player);
			}
		}
	}

	[Fact]
	public void HudButtonsCollapseAndExpand()
	{
		using (GameSession session = new GameSession())
		{
			session.World.CreatePlayer("vet", tutorialDone: true);
			using (PlayerProcess player = City.Enter(session, "vet"))
			{
				Assert.Contains("btn_shousuo [UISprite homebtn_jian]", player.Run("ui"));
				player.Run("click btn_shousuo");
				Assert.Contains("btn_shousuo [UISprite homebtn_jia]", player.Run("ui"));
				player.Run("wait 0.5");
				player.Run("click btn_shousuo");
				Assert.Contains("btn_shousuo [UISprite homebtn_jian]", player.Run("ui"));
			}
		}
	}

	[Fact]
	public void RedDotsFollowTheServersData()
	{
		using (GameSession session = new GameSession())
		{
			Character friend = session.World.CreatePlayer("friend", tutorialDone: true);
			Character c = session.World.CreatePlayer("vet", tutorialDone: true);
			session.World.AddChat(friend.Pid, c.Pid, "hello");
			c.SignMonth = session.World.MonthKey(session.World.Now);
			// The bit for today's local day, in this month's key, marks today as signed in.
			c.SignFlag = 1 << session.World.Now.ToLocalTime().Day;
			c.ChestCount[11] = 3;
			c.ServerFlag = 1 << 5;
			using (PlayerProcess player = City.Enter(session, "vet"))
			{
				// Waits for the arena's red ball, then checks each dot in the same dump.
				string ui = player.WaitFor("jinjichang_title_root\n  redball");
				Assert.Contains("PrivateChat [UISprite ]\n        RedPot", ui);
				// Signin is followed straight by btn_friend, with no red dot under it, because
				// today is signed.
				Assert.Contains("Signin [UISprite ]\n      btn_friend", ui);
				Assert.Contains("jinjichang_title_root\n  redball", ui);
				Assert.Contains("liwuhe_title_root\n  redball", ui);

				// an unclaimed first-purchase reward: the activity dot, set again on coming back to the city
				City.Free(player);
				Assert.Contains("btn_huodong2 [UISprite ]\n        RedPot", player.Run("ui"));

				// a new fan, pushed on the chat socket
				ByteBuffer b = ByteBuffer.Allocate(16);
				b.WriteInt((int)MessageID.S2C_RED_POINT_NOTIFY);
				b.WriteInt(0);
				b.WriteInt(1);
				// Push answers true once the frame has gone to this player's chat socket.
				Assert.True(session.Server.Chat.Push(c.Pid, b.ToArray()).Result);
				Assert.Contains("btn_friend [UISprite ]\n        RedPot", player.WaitFor("btn_friend [UISprite ]\n        RedPot"));
				City.NoExceptions(player);
			}
		}
	}

	[Fact]
	public void RoomInviteShowsTheAcceptOrRefuseBox()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("vet", tutorialDone: true);
			using (PlayerProcess player = City.Enter(session, "vet"))
			{
				City.WaitForLog(player, "StateHuodong start!");
				// Sent after the activity screen has started.
				Assert.True(session.Server.Chat.SendRoomInvite(c.Pid, 7, 8, "Judge", "Final").Result);
				string ui = player.WaitFor("msgbox_text");
				// The box's text names the inviter and the room.
				Assert.Contains("msgbox_text [UILabel \"Judge邀请你进入 Final 房间\"]", ui);
				Assert.Contains("Label [UILabel \"" + StaticString.accept + "\"]", ui);
				Assert.Contains("Label [UILabel \"" + StaticString.unaccept + "\"]", ui);
				player.Run("click msgbox_no");
				ui = player.Run("ui");
				Assert.DoesNotContain("msgbox_text", ui);
				Assert.Contains("ui_scene_home", ui);
				City.NoExceptions(player);
			}
		}
	}

	[Fact]
	public void MatchWeekShowsTheMatchButtonWithItsCountdownAndTheRefereeCreatesRooms()
	{
		using (GameSession session = new GameSession())
		{
			// the knock-out rounds start in twenty minutes
			session.World.Match = MatchSchedule.From(DateTime.UtcNow.AddDays(-2).AddMinutes(-40));
			session.World.CreatePlayer("judge", tutorialDone: true);
			// The referee type shows the create-room button.
			session.World.FindChannelAccount("quickSdk", "judge").Type = CharacterBaseInfoType.Referee;
			using (PlayerProcess player = City.Enter(session, "judge"))
			{
				string ui = player.WaitFor("timekaiqilabel [UILabel \"00:");
				Assert.Contains("btn_CreateRoom", ui);
				Assert.Contains("btn_MatchNotic [UISprite ]\n        saishikaiqi", ui);
				// Twenty minutes away reads 00:19: once the first seconds have passed.
				Assert.Contains("timekaiqilabel [UILabel \"00:19:", ui);
				City.NoExceptions(player);
			}
		}
	}
}
