/*
 * Runs the player process through the shop, the top-up store, the super gift, gift codes, partner
 * tiers and the spring festival gift, then checks both the console's ui dump and the character
 * record held by the server. ShopSteps holds the shared path. EnterCity brings a logged-in player
 * to a free HUD. Do pairs a command with a wait on the text expected next. Post calls the town
 * server directly with a fresh session, so server rules can be tested without the ui. Each test
 * owns its GameSession and PlayerProcess in using blocks, so the process is told to quit even when
 * an assert throws.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using GameServerStandIn;
using Xunit;

// Shared steps of the shop and gift tests: reaching the city, waiting, the server's answer to a request.
public static class ShopSteps
{
	// an Obbelor user of the top tier, as the partner launcher hands him over
	public const string ObbelorLauncher = "ldsdk_msg=type=obbelor&level=金卡\n";

	// logs in past the tutorial and waits for the HUD; the activity screen the city opens by itself after login
	// is left through a round trip to the gift code screen, and then the buildings answer taps
	public static PlayerProcess EnterCity(GameSession session, string user, string settings = "")
	{
		// StartPlayer gets the user and any launcher text. The 30-second wait covers login and
		// loading, which is twice the limit that Do uses afterwards.
		PlayerProcess player = session.StartPlayer(user, settings);
		player.WaitFor("ui_scene_home", 30);
		// Polls for at most 60 steps of 0.25 s (about 15 s of game time) until the log reports the
		// activity screen has started. The clicks below are meant for that screen. If it never
		// appears, the loop simply ends and the clicks run anyway.
		for (int i = 0; i < 60 && !player.Log.Contains("StateHuodong start!"); i++)
			player.Run("wait 0.25");
		// Opening the gift code screen and closing it with ButtonAll is the round trip named
		// above. The short wait lets the close finish before the test's first tap reaches a
		// building.
		player.Run("click btn_duihuan");
		player.Run("click ButtonAll");
		player.Run("wait 0.3");
		return player;
	}

	// runs the command, then waits until the ui shows the text
	public static string Do(PlayerProcess player, string command, string text)
	{
		// The command's own answer is dropped and the ui is polled for up to 15 s. The last dump
		// is returned even when the text never shows, so the caller's assert is what fails.
		player.Run(command);
		return player.WaitFor(text, 15);
	}

	// the HUD's gold and diamonds as the labels show them
	public static void AssertHud(string ui, Character c)
	{
		// Carriage returns are stripped so that the two-line pattern matches: the gold or diamond
		// node, then its label indented under it. The expected values come from the server record,
		// so after a 300-gold buy from 1000 the label must read 700.
		Assert.Contains("gold\n        Label [UILabel \"" + c.Coin + "\"]", ui.Replace("\r", ""));
		Assert.Contains("diamond\n        Label [UILabel \"" + c.Diamond + "\"]", ui.Replace("\r", ""));
	}

	// the town server's answer to a request of the character's session
	public static JsonNode Post(GameSession session, Character c, string path, string body)
	{
		// A new session id is issued for the character's account on every call, so the request
		// does not depend on whether a player process is logged in.
		string sid = session.World.NewSession(session.World.AccountOf(c));
		using (HttpClient http = new HttpClient())
		{
			HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1:" + session.Server.TownPort + path);
			req.Headers.Add("Cookie", "JSESSIONID=" + sid);
			req.Content = new StringContent(body, Encoding.UTF8);
			// Send is synchronous and .Result blocks until the body is read. A body that is not
			// JSON makes Parse throw, which fails the test.
			return JsonNode.Parse(http.Send(req).Content.ReadAsStringAsync().Result);
		}
	}

	/// <summary>
	/// The tests expect rt to be 0 when the server accepts a request. Refusals come back as
	/// distinct numbers such as 1, 2 or 3.
	/// </summary>
	public static int Rt(JsonNode answer)
	{
		return (int)answer["rt"];
	}
}

/// <summary>
/// Shop purchases and equipping, checked through the ui and by direct calls to the town server.
/// </summary>
public class ShopTests
{
	/// <summary>
	/// A new character is expected to have 1000 gold, so one 300-gold item leaves 700. After the
	/// buy the item's ShopItems entry is -1, and equipping it makes UsedItems hold just that item's
	/// id.
	/// </summary>
	[Fact]
	public void BuyingAnItemWithEnoughGoldTakesTheGoldAndOwnsItThenEquipsIt()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("buyer", tutorialDone: true);
			using (PlayerProcess player = ShopSteps.EnterCity(session, "buyer"))
			{
				// Marks the log length after login, so the final exception check reads only what
				// this flow logged.
				int mark = player.Log.Length;
				ShopSteps.Do(player, "tap shop", "Blue Halo");
				// A bare Sprite_confirm clicks the first matching item. Its confirm box must name
				// the 300-gold price before yes is pressed.
				Assert.Contains("Buy this item for 300 gold?", ShopSteps.Do(player, "click Sprite_confirm", "msgbox_yes"));
				// Waiting for the equip hint makes sure the buy answer has arrived before Coin and
				// ShopItems are read.
				string ui = ShopSteps.Do(player, "click msgbox_yes", "Tap to equip");

				Assert.Equal(700, c.Coin);
				Assert.Equal(-1, c.ShopItems[1001]);
				ShopSteps.AssertHud(ui, c);

				// Tapping the bought item's button again equips it. The pet must then show the
				// blue ring effect.
				ui = ShopSteps.Do(player, "click Sprite_confirm", "zhuangbeizhong");
				Assert.Contains("Effects/ring_blue", ui);
				Assert.Equal(new[] { 1001 }, c.UsedItems);

				// Returning must close the shop scene completely and land on the home HUD.
				ui = ShopSteps.Do(player, "click ButtonReturn", "ui_scene_home");
				Assert.DoesNotContain("ui_scene_shop", ui);
				Assert.DoesNotContain("[Exception]", player.Log.Substring(mark));
			}
		}
	}

	[Fact]
	public void TheThirdCardIsBoughtWithDiamondsAndTooFewDiamondsChangeNothing()
	{
		using (GameSession session = new GameSession())
		{
			// 59 diamonds is one short of the third card's price of 60. The first attempt must
			// fail and leave ShopItems empty. Raising the balance to 150 lets the second attempt
			// pay 60, leaving 90.
			Character c = session.World.CreatePlayer("buyer", tutorialDone: true);
			c.Diamond = 59;
			using (PlayerProcess player = ShopSteps.EnterCity(session, "buyer"))
			{
				ShopSteps.Do(player, "tap shop", "Star Halo");
				// The #3 suffix picks the third match of the path. The confirm text must be the
				// querybuyitem format filled with the price 60.
				Assert.Contains(string.Format(StaticString.querybuyitem, 60), ShopSteps.Do(player, "click Template_Item(Clone)/Sprite_confirm#3", "msgbox_yes"));
				ShopSteps.Do(player, "click msgbox_yes", StaticString.buyfail_nomoney);
				Assert.Equal(59, c.Diamond);
				Assert.Empty(c.ShopItems);
				// The failure box is closed with no, so the shop stays open for the second
				// attempt.
				player.Run("click msgbox_no");

				// The balance is changed on the server record while the shop stays open and
				// nothing is reloaded. The later 90 shows that the server charged against 150.
				c.Diamond = 150;
				ShopSteps.Do(player, "click Sprite_confirm#3", "msgbox_yes");
				string ui = ShopSteps.Do(player, "click msgbox_yes", StaticString.click2equip);
				Assert.Equal(90, c.Diamond);
				Assert.Equal(-1, c.ShopItems[1003]);
				ShopSteps.AssertHud(ui, c);
			}
		}
	}

	[Fact]
	public void TabsListTheirItemsAndAPreviewOnThePetRollsBack()
	{
		// Browsing buys nothing. The first tab lists its items, a tapped item is previewed on the
		// pet and then rolled back, and the trail and shot tabs each replace the list.
		using (GameSession session = new GameSession())
		{
			session.World.CreatePlayer("browser", tutorialDone: true);
			using (PlayerProcess player = ShopSteps.EnterCity(session, "browser"))
			{
				string ui = ShopSteps.Do(player, "tap shop", "Blue Halo");
				Assert.Contains("petName [UILabel \"Classic Bird\"]", ui);
				Assert.Contains("Effects/ring_green", ui);
				// The price label is padded with leading spaces and followed by a diamond icon
				// sprite. Carriage returns are stripped so the two-line pattern can match.
				Assert.Contains("jiage [UILabel \"   60\"]\n              Sprite_icon [UISprite diamond]", ui.Replace("\r", ""));

				// Tapping an item swaps the pet's ring from green to blue without buying it.
				// RollBackBtn must bring green back and remove blue.
				ui = ShopSteps.Do(player, "click Template_Item(Clone)", "Effects/ring_blue");
				Assert.DoesNotContain("Effects/ring_green", ui);
				ui = ShopSteps.Do(player, "click RollBackBtn", "Effects/ring_green");
				Assert.DoesNotContain("Effects/ring_blue", ui);

				// Each tab shows only its own items: the trail tab drops Blue Halo, and the shot
				// tab drops the trails.
				ui = ShopSteps.Do(player, "click Button_guiji", "Smoke Trail");
				Assert.Contains("Rainbow Trail", ui);
				Assert.DoesNotContain("Blue Halo", ui);
				Assert.Contains("btn_on [UISprite tab_guiji_on]", ui);
				ui = ShopSteps.Do(player, "click Button_zidang", "Bubble Shot");
				Assert.Contains("Ice Shot", ui);
				Assert.DoesNotContain("Smoke Trail", ui);
			}
		}
	}

	[Fact]
	public void BuyingWithoutEnoughGoldOffersTheTopUpStoreAndComesBackToTheShop()
	{
		using (GameSession session = new GameSession())
		{
			// With 100 gold, the 300-gold item is refused. The failure box offers getmoney, and
			// its yes opens the top-up store on the gold tab. The store's return must then lead
			// back to the shop, not to home.
			Character c = session.World.CreatePlayer("poor", tutorialDone: true);
			c.Coin = 100;
			using (PlayerProcess player = ShopSteps.EnterCity(session, "poor"))
			{
				ShopSteps.Do(player, "tap shop", "Blue Halo");
				ShopSteps.Do(player, "click Sprite_confirm", "msgbox_yes");
				string ui = ShopSteps.Do(player, "click msgbox_yes", StaticString.buyfail_nogold);
				Assert.Contains("Label [UILabel \"" + StaticString.getmoney + "\"]", ui);
				// The refused buy charges nothing and grants nothing.
				Assert.Equal(100, c.Coin);
				Assert.Empty(c.ShopItems);

				ui = ShopSteps.Do(player, "click msgbox_yes", "ui_scene_jifeishop");
				Assert.Contains("btn_on [UISprite tab_gold_on]", ui);
				Assert.Contains("name [UILabel \"1000 gold\"]", ui);

				ui = ShopSteps.Do(player, "click ButtonReturn", "ui_scene_shop");
				Assert.DoesNotContain("ui_scene_jifeishop", ui);
			}
		}
	}

	[Fact]
	public void TopUpStoreBuysGoldWithDiamondsAndRefusesWhenDiamondsAreShort()
	{
		using (GameSession session = new GameSession())
		{
			// From the starting 1000 gold and 100 diamonds, the first gold pack trades 10 diamonds
			// for 1000 gold, leaving 2000 and 90.
			Character c = session.World.CreatePlayer("trader", tutorialDone: true);
			using (PlayerProcess player = ShopSteps.EnterCity(session, "trader"))
			{
				int mark = player.Log.Length;
				ShopSteps.Do(player, "click button_add", "GoldPanel");
				Assert.Contains("Spend 10 diamonds to buy 1000 gold?", ShopSteps.Do(player, "click GoldPanel/UIGrid/0", "msgbox_yes"));
				string ui = ShopSteps.Do(player, "click msgbox_yes", StaticString.buyok);
				Assert.Equal(2000, c.Coin);
				Assert.Equal(90, c.Diamond);
				ShopSteps.AssertHud(ui, c);
				// Closes the success box before the next purchase.
				player.Run("click msgbox_yes");

				// 100 gold for 50 diamonds more than he has
				ShopSteps.Do(player, "click GoldPanel/UIGrid/2", "msgbox_yes");
				// After the refusal both balances stay at 2000 and 90. The refusal box's yes then
				// switches the store to its diamond tab, whose first pack reads 60 diamonds.
				ui = ShopSteps.Do(player, "click msgbox_yes", StaticString.buycoinnotenoughdiamond);
				Assert.Equal(2000, c.Coin);
				Assert.Equal(90, c.Diamond);
				ui = ShopSteps.Do(player, "click msgbox_yes", "tab_diamond_on");
				Assert.Contains("name [UILabel \"60 diamonds\"]", ui);

				// Here the store was opened from the HUD's add button, so its return goes home,
				// unlike the store reached from the shop.
				ui = ShopSteps.Do(player, "click ButtonReturn", "ui_scene_home");
				Assert.DoesNotContain("ui_scene_jifeishop", ui);
				Assert.DoesNotContain("[Exception]", player.Log.Substring(mark));
			}
		}
	}

	[Fact]
	public void BuyingDiamondsMakesAnOrderButThePaymentStandInLeavesDiamondsUnchanged()
	{
		using (GameSession session = new GameSession())
		{
			// Buying a diamond pack must create exactly one order with item id diamond_60 that
			// stays unpaid. The client shows buyappleproductfail and the balance stays at 100.
			Character c = session.World.CreatePlayer("payer", tutorialDone: true);
			using (PlayerProcess player = ShopSteps.EnterCity(session, "payer"))
			{
				int mark = player.Log.Length;
				ShopSteps.Do(player, "click GameStore", "DiamondPanel");
				string ui = ShopSteps.Do(player, "click DiamondPanel/UIGrid/0", StaticString.buyappleproductfail);

				Order order = Assert.Single(session.World.Orders);
				Assert.Equal("diamond_60", order.ItemId);
				Assert.False(order.Paid);
				Assert.Equal(100, c.Diamond);
				ShopSteps.AssertHud(ui, c);
				Assert.DoesNotContain("[Exception]", player.Log.Substring(mark));
			}
		}
	}

	[Fact]
	public void ServerTakesDiamondsForDiamondItemsAndRefusesItemsNotOnSaleOrOwned()
	{
		using (GameSession session = new GameSession())
		{
			// No ui is used here. Buying 1003 costs 60 of the starting 100 diamonds and no gold.
			Character c = session.World.CreatePlayer("rules", tutorialDone: true);
			Assert.Equal(0, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/buyshopitem", "id=1003")));
			Assert.Equal(40, c.Diamond);
			Assert.Equal(1000, c.Coin);
			// 2003 is expected to get code 2, unlike the code 1 refusals below: 1003 a second
			// time, 1004, and the unknown id 9999. None of these refused calls may change the 40
			// diamonds or add to ShopItems.
			Assert.Equal(2, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/buyshopitem", "id=2003")));
			Assert.Equal(1, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/buyshopitem", "id=1003")));
			Assert.Equal(1, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/buyshopitem", "id=1004")));
			Assert.Equal(1, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/buyshopitem", "id=9999")));
			Assert.Equal(40, c.Diamond);
			Assert.Equal(new[] { 1003 }, c.ShopItems.Keys);
		}
	}

	[Fact]
	public void EquippingReplacesOnlyTheItemOfTheSameKindAndNeedsAnOwnedItem()
	{
		using (GameSession session = new GameSession())
		{
			// 1001 and 1002 are of the same kind and 2001 is of another. 3001 holds a time one
			// second before now, so equipping it is expected to be refused just like the unowned
			// 1003.
			Character c = session.World.CreatePlayer("rules", tutorialDone: true);
			c.ShopItems[1001] = -1;
			c.ShopItems[1002] = -1;
			c.ShopItems[2001] = -1;
			c.ShopItems[3001] = session.World.NowMs - 1000;
			c.UsedItems.AddRange(new[] { 1001, 2001 });

			// Equipping 1002 removes 1001 and appends 1002 after 2001, giving exactly {2001, 1002}
			// in that order. The two refused calls must leave that list unchanged.
			Assert.Equal(0, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/useshopitem", "id=1002")));
			Assert.Equal(new[] { 2001, 1002 }, c.UsedItems);
			Assert.Equal(1, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/useshopitem", "id=1003")));
			Assert.Equal(1, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/useshopitem", "id=3001")));
			Assert.Equal(new[] { 2001, 1002 }, c.UsedItems);
		}
	}
}

/// <summary>
/// The super gift, gift codes, partner tiers and the spring festival gift, checked through the ui
/// and by direct server calls.
/// </summary>
public class GiftTests
{
	[Fact]
	public void SuperGiftWonWithTicketsGivesItsPetShownOnThePetRewardScreen()
	{
		using (GameSession session = new GameSession())
		{
			// 10 of 10 tickets make the gift free, shown as 100% with a price of 0. Trying luck
			// must grant pet 10005, spend every ticket and clear TicketReward.
			Character c = session.World.CreatePlayer("lucky", tutorialDone: true);
			c.Star = 100;
			c.Ticket = 10;
			using (PlayerProcess player = ShopSteps.EnterCity(session, "lucky"))
			{
				int mark = player.Log.Length;
				string ui = ShopSteps.Do(player, "tap Map_Zhucheng_liwuhe", "10/10");
				Assert.Contains("MyHappyReward [UILabel \"10/10\"]", ui);
				Assert.Contains("Percentage [UILabel \"100%\"]", ui);
				Assert.Contains("Price [UILabel \"0\"]", ui);

				ui = ShopSteps.Do(player, "click TryLuck", "GetRewardTips");
				Assert.Contains(10005, c.Pets.Keys);
				Assert.Equal(0, c.Ticket);
				Assert.Equal(0, c.TicketReward);
				// The gold gain is random. The range 1100 to 2000 means 100 to 1000 above the
				// starting 1000. The reward label shows the exact gain, so Coin 1450 must appear
				// as X450. Diamonds are shown the same way against the starting 100.
				Assert.InRange(c.Coin, 1100, 2000);
				Assert.Contains("Label [UILabel \"X" + (c.Coin - 1000) + "\"]", ui);
				Assert.Contains("Label [UILabel \"X" + (c.Diamond - 100) + "\"]", ui);
				ShopSteps.AssertHud(ui, c);

				// The 2.2-second pause lets the reward tips play out before BlackSprite moves on
				// to the pet reward screen with the Devil model.
				player.Run("wait 2.2");
				ui = ShopSteps.Do(player, "click BlackSprite", "PetName");
				Assert.Contains("PetName [UILabel \"Devil\"]", ui);
				Assert.Contains("devil(Clone)", ui);

				ui = ShopSteps.Do(player, "click AddPet", "ui_scene_home");
				Assert.DoesNotContain("ui_scene_petReward", ui);
				Assert.DoesNotContain("[Exception]", player.Log.Substring(mark));
			}
		}
	}

	[Fact]
	public void SuperGiftBoughtWithDiamondsCostsThePriceLessTheTicketsShare()
	{
		using (GameSession session = new GameSession())
		{
			// 5 of 10 tickets cover 50%, so the price of 100 diamonds drops to 50. From 100
			// diamonds that leaves 50, plus a random bonus of 5 to 50. The label shows only the
			// bonus, as the balance minus 50.
			Character c = session.World.CreatePlayer("buyer", tutorialDone: true);
			c.Star = 100;
			c.Ticket = 5;
			using (PlayerProcess player = ShopSteps.EnterCity(session, "buyer"))
			{
				string ui = ShopSteps.Do(player, "tap Map_Zhucheng_liwuhe", "5/10");
				Assert.Contains("Percentage [UILabel \"50%\"]", ui);
				Assert.Contains("Price [UILabel \"50\"]", ui);

				ui = ShopSteps.Do(player, "click GetReward", "GetRewardTips");
				Assert.Contains(10005, c.Pets.Keys);
				Assert.InRange(c.Diamond, 50 + 5, 50 + 50);
				Assert.Contains("Label [UILabel \"X" + (c.Diamond - 50) + "\"]", ui);
				ShopSteps.AssertHud(ui, c);
			}
		}
	}

	[Fact]
	public void SuperGiftWithoutDiamondsOrTicketsOrAnOfferIsRefused()
	{
		using (GameSession session = new GameSession())
		{
			// With 10 diamonds against the full price of 100 and no tickets, the ui refuses and
			// offers getmoney. Its yes opens the store on the diamond tab, not the gold tab.
			Character c = session.World.CreatePlayer("short", tutorialDone: true);
			c.Star = 100;
			c.Diamond = 10;
			using (PlayerProcess player = ShopSteps.EnterCity(session, "short"))
			{
				ShopSteps.Do(player, "tap Map_Zhucheng_liwuhe", "Price [UILabel \"100\"]");
				string ui = ShopSteps.Do(player, "click GetReward", StaticString.buyfail_nomoney);
				Assert.Contains("Label [UILabel \"" + StaticString.getmoney + "\"]", ui);
				ui = ShopSteps.Do(player, "click msgbox_yes", "ui_scene_jifeishop");
				Assert.Contains("btn_on [UISprite tab_diamond_on]", ui);
			}
			// Straight to the server after the process has quit: type 0 is expected to give 1 and
			// type 1 to give 2.
			Assert.Equal(1, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/getticketreward", "type=0")));
			Assert.Equal(2, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/getticketreward", "type=1")));
			// Ends the ticket period one millisecond ago while giving a full 10 tickets, so only
			// the ended period is left to cause the refusal. Diamonds, tickets and pets must stay
			// as they were.
			c.TicketRewardEnd = session.World.NowMs - 1;
			c.Ticket = 10;
			Assert.Equal(1, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/getticketreward", "type=0")));
			Assert.Equal(10, c.Diamond);
			Assert.Equal(10, c.Ticket);
			Assert.DoesNotContain(10005, c.Pets.Keys);
		}
	}

	[Fact]
	public void GiftCodeRedeemsOnceAndIsRefusedTheSecondTime()
	{
		using (GameSession session = new GameSession())
		{
			Character c = session.World.CreatePlayer("coder", tutorialDone: true);
			// The issued code is expected to give 500 gold and 50 diamonds (1000 to 1500, 100 to
			// 150), one item 50001, and AllSkins 3 on pet 10000.
			string key = session.World.IssueCdKey(500, 50, 10001, 50001);
			using (PlayerProcess player = ShopSteps.EnterCity(session, "coder"))
			{
				int mark = player.Log.Length;
				ShopSteps.Do(player, "click btn_duihuan", "DrawReward");
				player.Run("click txt");
				player.Run("type txt " + key);
				// pressed twice before the answer
				player.Run("click DrawReward");
				// Both clicks are sent before any wait, yet gold ends at 1500, not 2000, so the
				// double press must grant the code once.
				string ui = ShopSteps.Do(player, "click DrawReward", "X500");
				Assert.Contains("Icon [UISprite pet_bird_gold]", ui);
				Assert.Contains("Icon [UISprite bean_small]", ui);
				Assert.Equal(1500, c.Coin);
				Assert.Equal(150, c.Diamond);
				Assert.Equal(3, c.Pets[10000].AllSkins);
				Assert.Equal(1, c.Items[50001]);
				ShopSteps.AssertHud(ui, c);

				// Pressing again after a successful redemption must show exchangegifterror2 and
				// leave the gold at 1500.
				ShopSteps.Do(player, "click DrawReward", StaticString.exchangegifterror2);
				Assert.Equal(1500, c.Coin);

				ui = ShopSteps.Do(player, "click ButtonAll", "ui_scene_home");
				Assert.DoesNotContain("ui_duihuan", ui);
				Assert.DoesNotContain("[Exception]", player.Log.Substring(mark));
			}
		}
	}

	[Fact]
	public void UnknownOrEmptyGiftCodeIsInvalid()
	{
		using (GameSession session = new GameSession())
		{
			// An empty field and an unknown code must both show exchangegifterror3 and grant
			// nothing.
			Character c = session.World.CreatePlayer("coder", tutorialDone: true);
			using (PlayerProcess player = ShopSteps.EnterCity(session, "coder"))
			{
				ShopSteps.Do(player, "click btn_duihuan", "DrawReward");
				Assert.Contains(StaticString.exchangegifterror3, ShopSteps.Do(player, "click DrawReward", "tips_text"));
				// Waits until the first tip is gone, so that the second wait sees a fresh tip and
				// not the old one.
				player.WaitGone("tips_text");
				player.Run("click txt");
				player.Run("type txt NOSUCHCODE");
				Assert.Contains(StaticString.exchangegifterror3, ShopSteps.Do(player, "click DrawReward", "tips_text"));
				Assert.Equal(1000, c.Coin);
			}
		}
	}

	[Fact]
	public void ObbelorUserClaimsHisFirstTierAndSeesItOnThePetRewardScreen()
	{
		using (GameSession session = new GameSession())
		{
			// A tier-3 character starts with the top-tier launcher text. The chest opens on the
			// Silver page with a claim button. The next page, Gold, only describes its reward.
			// Claiming Silver must add 1000 gold and 50 diamonds.
			Character c = session.World.CreatePlayer("vip", tutorialDone: true);
			c.ObbelorType = 3;
			using (PlayerProcess player = ShopSteps.EnterCity(session, "vip", ShopSteps.ObbelorLauncher))
			{
				int mark = player.Log.Length;
				string ui = ShopSteps.Do(player, "tap Map_Zhucheng_baoxiang", "vip_tequan");
				Assert.Contains("vip_tequan [UILabel \"Silver VIP privileges\"]", ui);
				Assert.Contains("DrawReward [UILabel \"" + StaticString.buickrewardget + "\"]", ui);

				ui = ShopSteps.Do(player, "click btn_right", "Gold VIP privileges");
				Assert.Contains(string.Format(StaticString.buickrewarddesc1, StaticString.buickuser1), ui);
				Assert.DoesNotContain("DrawReward", ui);
				Assert.Contains("RewardItem [UISprite pet_dustpan]", ui);
				ShopSteps.Do(player, "click btn_left", "Silver VIP privileges");

				ui = ShopSteps.Do(player, "click DrawReward", "ui_scene_petReward");
				// The tests read the low three bits of ServerFlag as claimed tiers: 1 after the
				// first claim here, and 3 after two claims in the tier-order test.
				Assert.Equal(1, c.ServerFlag & 7);
				Assert.Equal(2000, c.Coin);
				Assert.Equal(150, c.Diamond);
				Assert.Contains("RewardAmount [UILabel \"X1000\"]", ui);
				Assert.Contains("RewardAmount [UILabel \"X50\"]", ui);
				ShopSteps.AssertHud(ui, c);

				ui = ShopSteps.Do(player, "click ButtonAll", "ui_scene_home");
				Assert.DoesNotContain("ui_scene_petReward", ui);
				Assert.DoesNotContain("[Exception]", player.Log.Substring(mark));
			}
		}
	}

	[Fact]
	public void ObbelorTiersAreClaimedOnceInOrderAndOnlyUpToTheUsersTier()
	{
		using (GameSession session = new GameSession())
		{
			// Direct calls with ObbelorType 2. Type 1 before type 0 gets 1. Type 0 then succeeds
			// once and is refused the second time. Type 1 then succeeds, and type 2, above the
			// tier, is refused. The sums trace both grants: 1000+1000+2000 gold, 100+50+100
			// diamonds, and pet 10008 with AllSkins 3.
			Character c = session.World.CreatePlayer("vip", tutorialDone: true);
			c.ObbelorType = 2;
			Assert.Equal(1, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/getbiekereward", "type=1")));
			Assert.Equal(0, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/getbiekereward", "type=0")));
			Assert.Equal(1, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/getbiekereward", "type=0")));
			Assert.Equal(0, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/getbiekereward", "type=1")));
			Assert.Equal(1, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/getbiekereward", "type=2")));
			Assert.Equal(3, c.ServerFlag & 7);
			Assert.Equal(1000 + 1000 + 2000, c.Coin);
			Assert.Equal(100 + 50 + 100, c.Diamond);
			Assert.Contains(10008, c.Pets.Keys);
			Assert.Equal(3, c.Pets[10008].AllSkins);
		}
	}

	[Fact]
	public void SpringFestivalGiftIsClaimedOnceByAnObbelorUser()
	{
		using (GameSession session = new GameSession())
		{
			// A single claim must add SpringGiftPet to the pets. A second press must show
			// getgiftrewarderror2 instead.
			Character c = session.World.CreatePlayer("vip", tutorialDone: true);
			c.ObbelorType = 3;
			using (PlayerProcess player = ShopSteps.EnterCity(session, "vip", ShopSteps.ObbelorLauncher))
			{
				int mark = player.Log.Length;
				ShopSteps.Do(player, "click btn_huodong", "ui_newspringfestivalreward");
				Assert.Contains(StaticString.getgiftrewardsuccess, ShopSteps.Do(player, "click DrawReward", "tips_text"));
				Assert.Contains(session.World.SpringGiftPet, c.Pets.Keys);
				player.WaitGone("tips_text");
				Assert.Contains(StaticString.getgiftrewarderror2, ShopSteps.Do(player, "click DrawReward", "tips_text"));

				string ui = ShopSteps.Do(player, "click ButtonAll", "ui_scene_home");
				Assert.DoesNotContain("ui_newspringfestivalreward", ui);
				Assert.DoesNotContain("[Exception]", player.Log.Substring(mark));
			}
		}
	}

	[Fact]
	public void SpringFestivalGiftIsRefusedToOthersAndAfterItsEnd()
	{
		using (GameSession session = new GameSession())
		{
			// ObbelorType 0 gets code 1. With tier 1 but an end date one day in the past, the code
			// is 3, and SpringGiftTaken must stay false.
			Character c = session.World.CreatePlayer("plain", tutorialDone: true);
			Assert.Equal(1, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/buickspring", "")));
			c.ObbelorType = 1;
			session.World.SpringGiftEnd = session.World.Now.AddDays(-1);
			Assert.Equal(3, ShopSteps.Rt(ShopSteps.Post(session, c, "/game/town/buickspring", "")));
			Assert.False(c.SpringGiftTaken);
		}
	}

	[Fact]
	public void ThePartnersTierComesWithTheLoginLogAndItsRewardIsClaimed()
	{
		using (GameSession session = new GameSession())
		{
			// The tier is not set beforehand. The loop gives the server up to 20 quarter-second
			// steps to set ObbelorType 3 from launcher text that carries a user id. The first tier
			// is then claimed through the ui.
			Character c = session.World.CreatePlayer("vip", tutorialDone: true);
			using (PlayerProcess player = ShopSteps.EnterCity(session, "vip", "ldsdk_msg=type=obbelor&userid=gold1&level=金卡\n"))
			{
				for (int i = 0; i < 20 && c.ObbelorType == 0; i++)
					player.Run("wait 0.25");
				Assert.Equal(3, c.ObbelorType);
				ShopSteps.Do(player, "tap Map_Zhucheng_baoxiang", "vip_tequan");
				ShopSteps.AssertHud(ShopSteps.Do(player, "click DrawReward", "ui_scene_petReward"), c);
				Assert.Equal(1, c.ServerFlag & 7);
				Assert.Equal(2000, c.Coin);
			}
		}
	}
}
