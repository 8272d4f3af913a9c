using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStandIn;
using Xunit;

// Friends, private chat, rank and role info: two accounts on one server stand-in.
public class SocialTests
{
	// a player whose tutorial is done, logged in and free in the main city
	static PlayerProcess InCity(GameSession s, string user)
	{
		// Returns the process only after it is both entered and freed, so every test begins its
		// script from the same city screen.
		PlayerProcess p = City.Enter(s, user);
		City.Free(p);
		return p;
	}

	static Character Player(GameSession s, string user)
	{
		// Every test builds its characters here before starting a client for the same name; the
		// Pid of the returned Character is what the searches and follows use.
		return s.World.CreatePlayer(user, true);
	}

	static void Follow(GameSession s, Character who, Character whom)
	{
		// Writes to the follow list under World.Lock, the same lock the other direct world edits
		// in this file take.
		lock (s.World.Lock)
			who.Attentions.Add(whom.Pid);
	}

	// the names of the rows in the order the ui shows them
	static List<string> RowNames(string ui, string section)
	{
		// Stays empty when the section header never appears, so a missing list compares as an
		// empty sequence.
		List<string> names = new List<string>();
		bool inSection = false;
		foreach (string line in ui.Split('\n'))
		{
			// Any later line that also starts with the section name only re-sets the flag, so rows
			// keep being collected.
			if (line.Trim().StartsWith(section))
				inSection = true;
			else if (inSection && line.Trim().StartsWith("Name [UILabel \""))
				names.Add(line.Trim().Split('"')[1]);
			else if (inSection && (line.Trim().StartsWith("MyTemplate") || line.Trim().StartsWith("page")))
				break;
		}
		// A row line such as Name [UILabel "bob"] splits on the quote into Name [UILabel , bob and
		// ], and index 1 gives bob. The collection stops at the first MyTemplate or page line, so
		// the player's own row and the pager are never counted.
		return names;
	}

	// lets the game run until the server's world shows the change (10 s at most)
	static void Eventually(PlayerProcess p, Func<bool> done)
	{
		// The condition is checked before each wait, so a change that is already done costs
		// nothing. At most 40 waits of 0.25 s add up to the 10 s limit.
		for (int i = 0; i < 40 && !done(); i++)
			p.Run("wait 0.25");
		// Runs done once more, so a timeout fails here rather than passing silently.
		Assert.True(done());
	}

	// no exception thrown from that screen's code
	static void AssertNoException(PlayerProcess p, string state)
	{
		// A .NET stack trace writes frames as at Type.Method, so any frame inside the named
		// state's class fails the test.
		Assert.DoesNotContain("at " + state + ".", p.Log);
	}

	// ---------- friends ----------

	[Fact]
	public void FollowingAPlayerShowsHimInMyListAndMeInHisFans()
	{
		// Both clients sit in nested usings inside the session, so they are disposed before the
		// server they talk to.
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			Character bob = Player(s, "bob");
			using (PlayerProcess a = InCity(s, "alice"))
			using (PlayerProcess b = InCity(s, "bob"))
			{
				a.Run("click btn_friend");
				a.Run("click find_off");
				// The search box takes the numeric Pid, not the name.
				a.Run("type input_name " + bob.Pid);
				a.Run("click FindPlayer");
				Assert.Contains("PlayerName [UILabel \"bob\"]", a.WaitFor("PlayerName [UILabel \"bob\"]"));
				a.Run("click Attention");
				// A follow count of 1 shows that the Attention click has reached the list.
				string love = a.WaitFor("amount_num [UILabel \"1\"]");
				Assert.Contains("Name [UILabel \"bob\"]", love);
				Assert.Contains("status [UILabel \"Online\"]", love);
				// Checks the server side as well as the UI, so a follow that only changed the
				// screen would fail here.
				Assert.Contains(bob.Pid, alice.Attentions);

				b.Run("click btn_friend");
				b.Run("click fans_off");
				string fans = b.WaitFor("Name [UILabel \"alice\"]");
				// The fan row describes alice, who follows one player (bob) and has no fans yet.
				Assert.Contains("Info [UILabel \"Following 1  Fans 0\"]", fans);
				AssertNoException(a, "StateFriend");
				AssertNoException(b, "StateFriend");
			}
		}
	}

	[Fact]
	public void TheFollowListSortsByStarsShowsMutualFollowsOnlyAndTurnsPages()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			// Nine followed players with stars 10 to 90 fill more than one page, since the first
			// page shows eight rows.
			for (int i = 1; i <= 9; i++)
			{
				Character o = Player(s, "p" + i);
				lock (s.World.Lock)
					o.Star = i * 10;
				Follow(s, alice, o);
			}
			// Only p2 follows alice back, which makes it the single mutual follow that the
			// Sprite_btn filter must leave.
			Follow(s, s.World.FindCharacter("p2"), alice);
			using (PlayerProcess a = InCity(s, "alice"))
			{
				a.Run("click btn_friend");
				string first = a.WaitFor("amount_num [UILabel \"9\"]");
				// The default order lists p1 to p8 on page one of two.
				Assert.Equal(new[] { "p1", "p2", "p3", "p4", "p5", "p6", "p7", "p8" }, RowNames(first, "UIGrid"));
				Assert.Contains("Label [UILabel \"1/2\"]", first);

				a.Run("click popup_list");
				string byStars = a.WaitFor("Name [UILabel \"p9\"]");
				// Sorted by stars in descending order, p9 (90) down to p2 (20) fill page one,
				// leaving p1 (10) alone on page two.
				Assert.Equal(new[] { "p9", "p8", "p7", "p6", "p5", "p4", "p3", "p2" }, RowNames(byStars, "UIGrid"));
				a.Run("click btn_right");
				string next = a.WaitFor("Label [UILabel \"2/2\"]");
				Assert.Equal(new[] { "p1" }, RowNames(next, "UIGrid"));

				// another sort starts again from the first page
				a.Run("click popup_list");
				// The next sort option must reset the pager to 1/2 even though page 2 was showing.
				string byState = a.WaitFor("Label [UILabel \"1/2\"]");
				Assert.Contains("Label [UILabel \"1/2\"]", byState);
				Assert.Equal(new[] { "p1", "p2", "p3", "p4", "p5", "p6", "p7", "p8" }, RowNames(byState, "UIGrid"));

				a.Run("click Sprite_btn");
				string mutual = a.WaitFor("amount_num [UILabel \"1\"]");
				Assert.Equal(new[] { "p2" }, RowNames(mutual, "UIGrid"));
				// The mutual row carries the siliao chat button, which the chat tests click to
				// open a conversation.
				Assert.Contains("siliao", mutual);
			}
		}
	}

	[Fact]
	public void FindingTakesDigitsOnlyAnUnknownIdSaysNotFoundAndABlockedPlayerCannotBeFollowed()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			Character bob = Player(s, "bob");
			lock (s.World.Lock)
				alice.Bans[bob.Pid] = s.World.NowMs;
			using (PlayerProcess a = InCity(s, "alice"))
			{
				a.Run("click btn_friend");
				a.Run("click find_off");
				a.Run("type input_name bob");
				// The letters are dropped as they are typed, so the field stays empty and shows
				// its placeholder.
				Assert.Contains("input_name [UILabel \"Enter a player ID\"] [UIInput \"\"]", a.Run("ui"));
				a.Run("click FindPlayer");
				a.Run("type input_name bob999999");
				// From bob999999 only the digits 999999 survive, and no player has that id.
				Assert.Contains("input_name [UILabel \"999999\"] [UIInput \"999999\"]", a.Run("ui"));
				a.Run("click FindPlayer");
				Assert.Contains("Player not found.", a.WaitFor("Player not found."));
				City.NoExceptions(a);

				a.Run("type input_name " + bob.Pid);
				a.Run("click FindPlayer");
				// Because alice has blocked bob, his search result offers Blocked instead of a
				// follow button.
				Assert.Contains("Attention [UILabel \"Blocked\"]", a.WaitFor("Attention [UILabel \"Blocked\"]"));
				a.Run("click Attention");
				a.Run("wait 0.5");
				// The fixed wait gives a wrongly sent follow time to land before the list is
				// checked.
				Assert.DoesNotContain(bob.Pid, alice.Attentions);
			}
		}
	}

	[Fact]
	public void TheFollowsFansAndBlockedTabsFindAPlayerByHisIdAndDropLetters()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			Character[] o = new Character[6];
			for (int i = 0; i < o.Length; i++)
				o[i] = Player(s, "p" + i);
			Follow(s, alice, o[0]);
			Follow(s, alice, o[1]);
			Follow(s, o[2], alice);
			Follow(s, o[3], alice);
			lock (s.World.Lock)
			{
				alice.Bans[o[4].Pid] = s.World.NowMs;
				alice.Bans[o[5].Pid] = s.World.NowMs;
			}
			using (PlayerProcess a = InCity(s, "alice"))
			{
				a.Run("click btn_friend");
				string[] tabs = { "love_off", "fans_off", "black_off" };
				for (int t = 0; t < tabs.Length; t++)
				{
					a.Run("click " + tabs[t]);
					// Waits for the first player of the pair, so the tab is known to be filled
					// before the search.
					a.WaitFor("Name [UILabel \"p" + (2 * t) + "\"]");
					a.Run("type input_rs bob");
					// Letters typed alone leave the box empty, with its placeholder showing.
					Assert.Contains("input_rs [UILabel \"Player ID\"] [UIInput \"\"]", a.Run("ui"));
					a.Run("click research");
					Character found = o[2 * t + 1];
					// With a Pid of 123456 the text becomes x123ab456, and dropping the letters
					// gives back 123456. Insert(3, ...) needs a Pid of at least three digits.
					a.Run("type input_rs x" + found.Pid.ToString().Insert(3, "ab"));
					// The first player of the pair leaving the list shows that the filter has
					// applied.
					string ui = a.WaitGone("Name [UILabel \"p" + (2 * t) + "\"]");
					Assert.Equal(new[] { found.Name }, RowNames(ui, "UIGrid"));
				}
				City.NoExceptions(a);
			}
		}
	}

	[Fact]
	public void BlockingAFollowedPlayerMovesHimToTheBlacklistAndUnblockingClearsIt()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			Character bob = Player(s, "bob");
			Follow(s, alice, bob);
			using (PlayerProcess a = InCity(s, "alice"))
			{
				a.Run("click btn_friend");
				a.WaitFor("Name [UILabel \"bob\"]");
				a.Run("click btn_more");
				a.Run("click btn_4");
				// The block is confirmed in a message box; afterwards the follow count falls to 0
				// and the server holds bob in Bans instead of Attentions.
				a.Run("click msgbox_yes");
				Assert.Contains("amount_num [UILabel \"0\"]", a.WaitFor("amount_num [UILabel \"0\"]"));
				Assert.True(alice.Bans.ContainsKey(bob.Pid));
				Assert.DoesNotContain(bob.Pid, alice.Attentions);

				a.Run("click black_off");
				a.WaitFor("Name [UILabel \"bob\"]");
				a.Run("click btn_del");
				// The unblock reaches the world later than the click, so it is polled rather than
				// asserted at once.
				Eventually(a, () => !alice.Bans.ContainsKey(bob.Pid));
				Assert.DoesNotContain("Name [UILabel \"bob\"]", a.WaitGone("Name [UILabel \"bob\"]"));
			}
		}
	}

	// ---------- private chat ----------

	[Fact]
	public void AChatMessageSentByOneAccountReachesTheOther()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			Character bob = Player(s, "bob");
			Follow(s, alice, bob);
			// The follows go both ways so that each side gets the siliao button.
			Follow(s, bob, alice);
			// an unread message of another player does not take the chat opened with bob
			s.World.AddChat(Player(s, "carol").Pid, alice.Pid, "hi");
			using (PlayerProcess a = InCity(s, "alice"))
			using (PlayerProcess b = InCity(s, "bob"))
			{
				// Runs the same opening steps for both clients, each waiting for the header naming
				// its partner.
				foreach ((PlayerProcess p, string other) in new[] { (a, "bob"), (b, "alice") })
				{
					p.Run("click btn_friend");
					p.WaitFor("siliao");
					p.Run("click siliao");
					p.WaitFor("ChatName [UILabel \"" + other + "\"]");
				}
				a.Run("type talk_bar/input_rs Hello bob");
				a.Run("click ButtonSend");
				Assert.Contains("Content [UILabel \"Hello bob\"]", b.WaitFor("Content [UILabel \"Hello bob\"]"));

				b.Run("type talk_bar/input_rs Hi alice");
				b.Run("click ButtonSend");
				string ui = a.WaitFor("Content [UILabel \"Hi alice\"]");
				Assert.Contains("Template_OtherChat(Clone)", ui);
				// Delivered messages carry no refused mark; compare the red ！ prefix in the
				// blocked-sender test.
				Assert.DoesNotContain("！", ui);
				// Three records: carol's seeded message plus the two sent here.
				Assert.Equal(3, s.World.Chats.Count);
				AssertNoException(a, "StatePrivateChat");
				AssertNoException(b, "StatePrivateChat");
			}
		}
	}

	[Fact]
	public void AMessageReceivedInTheCityLightsTheChatRedDotAndWaitsInTheChat()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			Character bob = Player(s, "bob");
			Follow(s, alice, bob);
			using (PlayerProcess a = InCity(s, "alice"))
			using (PlayerProcess b = InCity(s, "bob"))
			{
				b.Run("click btn_friend");
				b.Run("click fans_off");
				// In the fans tab the chat button's name ends with a space, so the click gives
				// that name in quotes.
				b.WaitFor("siliao ");
				b.Run("click \"siliao \"");
				b.WaitFor("ChatName [UILabel \"alice\"]");
				b.Run("type talk_bar/input_rs Are you there");
				b.Run("click ButtonSend");

				// The newline and indent make the match require RedPot as the direct child of the
				// PrivateChat sprite, so a dot elsewhere does not count.
				string city = a.WaitFor("PrivateChat [UISprite ]\n        RedPot");
				Assert.Contains("PrivateChat [UISprite ]\n        RedPot", city);
				a.Run("click PrivateChat");
				Assert.Contains("Content [UILabel \"Are you there\"]", a.WaitFor("Content [UILabel \"Are you there\"]"));
				AssertNoException(a, "StatePrivateChat");
			}
		}
	}

	[Fact]
	public void AMessageToAPlayerWhoBlockedMeIsMarkedRefused()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			Character bob = Player(s, "bob");
			// The seeded message from bob puts him in alice's chat list, so PrivateChat opens
			// straight onto that conversation.
			s.World.AddChat(bob.Pid, alice.Pid, "hello");
			lock (s.World.Lock)
				bob.Bans[alice.Pid] = s.World.NowMs;
			using (PlayerProcess a = InCity(s, "alice"))
			{
				a.Run("click PrivateChat");
				a.WaitFor("Content [UILabel \"hello\"]");
				a.Run("type talk_bar/input_rs are you there");
				a.Run("click ButtonSend");
				string ui = a.WaitFor("The other player has blocked you.");
				// The refused message stays visible to the sender, prefixed with a red ！.
				Assert.Contains("Content [UILabel \"[ff0000]！[-]are you there\"]", ui);
				// Only bob's seeded message is stored; the refused one never reaches the world.
				Assert.Single(s.World.Chats);
			}
		}
	}

	[Fact]
	public void PinAndDoNotDisturbAreKeptOnTheServerAndClearingHidesTheHistory()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			Character bob = Player(s, "bob");
			s.World.AddChat(bob.Pid, alice.Pid, "hello");
			using (PlayerProcess a = InCity(s, "alice"))
			{
				a.Run("click PrivateChat");
				a.WaitFor("Content [UILabel \"hello\"]");
				// two keys typed in the search box at once list the partner once; the search leaves no partner
				// selected, so the settings open before it close with it
				a.Run("click ButtonDetails");
				a.Run("type search_rs " + bob.Pid.ToString().Substring(0, 1));
				// The second type call comes before the 0.3 s wait, so both searches can be
				// pending together.
				a.Run("type search_rs " + bob.Pid);
				a.Run("wait 0.3");
				Assert.Equal(new[] { "bob" }, RowNames(a.Run("ui"), "FriendUIGrid"));
				a.Run("click ButtonTopChat");
				// Selecting the partner again from the list is what makes the details panel apply
				// to bob.
				a.Run("click Template_Friend(Clone)");
				a.WaitFor("Content [UILabel \"hello\"]");
				a.Run("click ButtonDetails");
				Assert.Contains("PlayerID [UILabel \"" + bob.Pid + "\"]", a.Run("ui"));
				a.Run("click ChatSettings/PlayerHead");
				Assert.Contains("NickName [UILabel \"bob\"]", a.WaitFor("NickName [UILabel \"bob\"]"));
				// BlackBG closes the player card and returns to the chat settings.
				a.Run("click BlackBG");
				a.Run("click ButtonTopChat");
				a.Run("click ButtonDisturb");
				a.Run("click ClearChat");
				a.Run("click msgbox_yes");
				Assert.DoesNotContain("Content [UILabel \"hello\"]", a.WaitFor("ChatScrollView"));
				// Clearing records one hidden entry for alice on the server instead of deleting
				// the chat records.
				Assert.Single(alice.HiddenChats);
				a.Run("click btn_close");
				// Pin and do-not-disturb are polled only after the chat is closed.
				Eventually(a, () => alice.ChatTop.Contains(bob.Pid) && alice.ChatIgnore.Contains(bob.Pid));
				AssertNoException(a, "StatePrivateChat");
			}
		}
	}

	[Fact]
	public void SettingsTheServerDoesNotSaveStillLeaveTheChat()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			Character bob = Player(s, "bob");
			s.World.AddChat(bob.Pid, alice.Pid, "hello");
			using (PlayerProcess a = InCity(s, "alice"))
			{
				// Replaces both settings routes with handlers that throw, so the client sees those
				// saves fail.
				s.Server.Town.Route("/game/friend/setchattop", (req, acc, c) => throw new InvalidOperationException("not saved"));
				s.Server.Town.Route("/game/friend/setchatignore", (req, acc, c) => throw new InvalidOperationException("not saved"));
				a.Run("click PrivateChat");
				a.WaitFor("Content [UILabel \"hello\"]");
				a.Run("click ButtonDetails");
				a.Run("click ButtonTopChat");
				a.Run("click ButtonDisturb");
				a.Run("click btn_close");
				// Closing must still remove the chat scene even though neither setting was saved.
				Assert.DoesNotContain("ui_scene_talk", a.WaitGone("ui_scene_talk"));
			}
		}
	}

	[Fact]
	public void InvitingThePartnerToATeamBattleNeedsHimOnline()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			Character bob = Player(s, "bob");
			s.World.AddChat(bob.Pid, alice.Pid, "hello");
			using (PlayerProcess a = InCity(s, "alice"))
			{
				a.Run("click PrivateChat");
				a.WaitFor("Content [UILabel \"hello\"]");
				a.Run("click StartGame");
				// bob has no client yet, so the invitation is refused.
				Assert.Contains("The player is offline and cannot be invited.", a.WaitFor("cannot be invited"));

				using (PlayerProcess b = InCity(s, "bob"))
				{
					a.Run("click StartGame");
					// With bob's client started, the same button sends the invitation.
					Assert.Contains("Invitation sent.", a.WaitFor("Invitation sent."));
				}
				AssertNoException(a, "StatePrivateChat");
			}
		}
	}

	// ---------- rank ----------

	[Fact]
	public void TheRankListOrdersPlayersByTheServersValues()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			Character bob = Player(s, "bob");
			Character carol = Player(s, "carol");
			lock (s.World.Lock)
			{
				alice.Star = 30; bob.Star = 100; carol.Star = 60;
				alice.TotalGame = 5; bob.TotalGame = 1; carol.TotalGame = 9;
			}
			using (PlayerProcess a = InCity(s, "alice"))
			{
				a.Run("click btn_rank");
				string level = a.WaitFor("Name [UILabel \"carol\"]");
				// The level list sorts by Star in descending order: bob 100, carol 60, alice 30.
				Assert.Equal(new[] { "bob", "carol", "alice" }, RowNames(level, "UIGrid"));
				Assert.Contains("Title [UILabel \"段位\"]", level);

				a.Run("click GameTimes");
				string games = a.WaitFor("Label [UILabel \"9场\"]");
				// The games list sorts by TotalGame in descending order: carol 9, alice 5, bob 1.
				Assert.Equal(new[] { "carol", "alice", "bob" }, RowNames(games, "UIGrid"));
				// Only the part from MyTemplate on is searched, so this checks alice's own rank
				// row, where she is second.
				Assert.Contains("Rank [UILabel \"2\"]\n", games.Substring(games.IndexOf("MyTemplate")));

				// a list the server does not give still closes
				a.Run("click btn_close");
				a.WaitGone("ui_scene_rankList");
				// From here on the getshopitem path answers Answer.Rt(1, "no list") instead of a
				// list.
				s.Server.Town.Route("/game/town/getshopitem", (req, acc, ch) => Answer.Rt(1, "no list"));
				a.Run("click btn_rank");
				// The loading overlay must go away even though no list came.
				a.WaitGone("ui_fx_loading");
				a.Run("click btn_close");
				Assert.DoesNotContain("ui_scene_rankList", a.WaitGone("ui_scene_rankList"));
				AssertNoException(a, "StateRank");
			}
		}
	}

	[Fact]
	public void FollowingFromAPlayersCardInTheRankList()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			Character bob = Player(s, "bob");
			Character carol = Player(s, "carol");
			lock (s.World.Lock)
			{
				bob.Star = 100;
				carol.Star = 60;
			}
			Follow(s, alice, carol);
			using (PlayerProcess a = InCity(s, "alice"))
			{
				a.Run("click btn_rank");
				a.WaitFor("Name [UILabel \"bob\"]");
				// the card of a player followed already does not follow the player of the card before it
				a.Run("click UIGrid/Template_Item(Clone)/HeadIcon");
				a.WaitFor("NickName [UILabel \"bob\"]");
				a.Run("click BlackBG");
				a.Run("click UIGrid/Template_Item(Clone)/HeadIcon#2");
				Assert.Contains("NickName [UILabel \"carol\"]", a.WaitFor("NickName [UILabel \"carol\"]"));
				a.Run("click FollowButton");
				a.Run("wait 0.5");
				// Following from carol's card, where alice already follows carol, must not follow
				// bob from the card opened before it.
				Assert.DoesNotContain(bob.Pid, alice.Attentions);
				a.Run("click BlackBG");

				a.Run("click UIGrid/Template_Item(Clone)/HeadIcon");
				Assert.Contains("NickName [UILabel \"bob\"]", a.WaitFor("NickName"));
				a.Run("click FollowButton");
				Assert.Contains("Followed.", a.WaitFor("Followed."));
				Assert.Contains(bob.Pid, alice.Attentions);
				a.Run("click BlackBG");
				Assert.DoesNotContain("NickName", a.Run("ui"));
			}
		}
	}

	// ---------- role info ----------

	[Fact]
	public void RenamingChangesTheNameTheServerReturnsAnEmptyNameIsRefusedAndTheBioIsKept()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			// With TopTeamPoint 11 the shown mass is (11 - 1)² + 10 = 110 grams.
			alice.TopTeamPoint = 11;
			alice.TopEndlessPoint = 3;
			Player(s, "bob");
			using (PlayerProcess a = InCity(s, "alice"))
			{
				OpenProfile(a);
				// the team battle's best mass: (points - 1)² + 10 grams
				Assert.Contains("ItemScore [UILabel \"110克\"]", a.WaitFor("ItemScore"));
				// Typing with no text empties the name field; submitting it with Return must leave
				// the stored name alice.
				a.Run("type AllInfo/Name");
				a.Run("click AllInfo/Name");
				a.Run("key Return");
				a.Run("wait 0.5");
				Assert.Equal("alice", alice.Name);

				a.Run("type AllInfo/Name Alicia");
				a.Run("click AllInfo/Name");
				a.Run("key Return");
				Eventually(a, () => alice.Name == "Alicia");
				Assert.Contains("Name [UILabel \"Alicia\"]", a.Run("ui"));

				a.Run("type AllInfo/SelfDescription Eats everything");
				a.Run("click AllInfo/SelfDescription");
				a.Run("key Return");
				Eventually(a, () => alice.Desc == "Eats everything");
			}
			using (PlayerProcess b = InCity(s, "bob"))
			{
				b.Run("click btn_friend");
				b.Run("click find_off");
				b.Run("type input_name " + alice.Pid);
				b.Run("click FindPlayer");
				// Checks the rename through a search run by another client, which reads the name
				// back from the server.
				Assert.Contains("PlayerName [UILabel \"Alicia\"]", b.WaitFor("PlayerName"));
			}
		}
	}

	[Fact]
	public void ChoosingAnOwnedHeadChangesIt()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			lock (s.World.Lock)
			{
				alice.Items[20002] = 1;
				// alice owns 20002 and wears it; the first head in the grid is expected to equip
				// 20001, drawn as head_bird.
				alice.Icon = 20002;
			}
			using (PlayerProcess a = InCity(s, "alice"))
			{
				a.Run("click player_kuan");
				a.WaitFor("NotGet [UILabel \"Owned\"]");
				a.Run("click UIGrid/Template_Item(Clone)");
				Assert.Contains("Equipped.", a.WaitFor("Equipped."));
				Assert.Equal(20001, alice.Icon);
				string ui = a.Run("ui");
				// Only the part from HeadSculpture on is searched, so the check is on the head in
				// that panel.
				Assert.Contains("HeadIcon [UISprite head_bird]", ui.Substring(ui.IndexOf("HeadSculpture")));
			}
		}
	}

	[Fact]
	public void ChoosingAnotherPetSendsItToBattle()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			lock (s.World.Lock)
				alice.Pets[10001] = new PetState();
			using (PlayerProcess a = InCity(s, "alice"))
			{
				OpenProfile(a);
				a.Run("click ButtonPet");
				a.WaitFor("PetItem1");
				a.Run("click PetItem1");
				Assert.Contains("PetName [UILabel \"Panda\"]", a.Run("ui"));
				a.Run("click ButtonToBattle");
				Assert.Contains("SpriteStatus [UISprite chuzhanbiaoqian]", a.WaitFor("SpriteStatus [UISprite chuzhanbiaoqian]"));
				// The status sprite and the server's BattlePet must both move to the chosen pet.
				Assert.Equal(10001, alice.BattlePet);
			}
		}
	}

	[Fact]
	public void BuyingAPetSkinNeedsEnoughCoinsThenItCanBeChosen()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			using (PlayerProcess a = InCity(s, "alice"))
			{
				OpenProfile(a);
				a.Run("click ButtonPet");
				a.WaitFor("PetItem0");
				a.Run("click ChoosePetModel");
				a.WaitFor("PetSkin1");
				a.Run("click PetSkin1/1");
				// With the starting coins the purchase is refused.
				Assert.Contains("Not enough gold to buy this skin.", a.WaitFor("msgbox_text"));
				a.Run("click msgbox_no");
				a.Run("click ButtonAllInChooseModel");
				a.Run("click ButtonReturn");
				// Coins are raised on the server while the client is away from the profile, so
				// reopening it sees the new amount.
				lock (s.World.Lock)
					alice.Coin = 5000;

				OpenProfile(a);
				a.Run("click ButtonPet");
				a.WaitFor("PetItem0");
				a.Run("click ChoosePetModel");
				a.WaitFor("PetSkin1");
				a.Run("click PetSkin1/1");
				a.Run("click msgbox_yes");
				Assert.Contains("Skin bought!", a.WaitFor("Skin bought!"));
				// 5000 coins minus the skin's price leaves 3000.
				Assert.Equal(3000, alice.Coin);
				a.Run("click msgbox_yes");
				a.Run("click PetSkin1/1");
				Assert.Contains("Skin changed.", a.WaitFor("Skin changed."));
				// Choosing the bought skin stores index 1 on pet 10000.
				Assert.Equal(1, alice.Pets[10000].SkinChoice);
			}
		}
	}

	[Fact]
	public void AnotherPlayersProfileFollowsAndChatsOnlyWhenWeFollowEachOther()
	{
		using (GameSession s = new GameSession())
		{
			Character alice = Player(s, "alice");
			Character bob = Player(s, "bob");
			Follow(s, alice, bob);
			using (PlayerProcess a = InCity(s, "alice"))
			{
				a.Run("click btn_friend");
				a.WaitFor("Name [UILabel \"bob\"]");
				a.Run("click UIGrid/Template_Item(Clone)");
				string ui = a.WaitFor("Label [UILabel \"Following\"]");
				Assert.Contains("PlayerID [UILabel \"" + bob.Pid + "\"]", ui);
				a.Run("click LookUpOther/PrivateChat");
				// A one-way follow shows the profile but refuses private chat.
				Assert.Contains("You can only chat privately", a.WaitFor("You can only chat privately"));

				Follow(s, bob, alice);
				// After bob follows back, the profile is opened again from the list so the client
				// reads the new state.
				a.Run("click ButtonReturn");
				a.WaitFor("Name [UILabel \"bob\"]");
				a.Run("click UIGrid/Template_Item(Clone)");
				a.WaitFor("Label [UILabel \"Following\"]");
				a.Run("click LookUpOther/PrivateChat");
				Assert.Contains("ChatName [UILabel \"bob\"]", a.WaitFor("ChatName [UILabel \"bob\"]"));
			}
		}
	}

	// my own profile, from the head in the city's corner (it opens on the head picker)
	static void OpenProfile(PlayerProcess p)
	{
		p.Run("click player_kuan");
		p.WaitFor("ButtonAllInRoleInfo");
		// Switches from the head picker to the role info page.
		p.Run("click ButtonAllInRoleInfo");
	}
}
