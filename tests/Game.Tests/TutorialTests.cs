using System;
using GameServerStandIn;
using Xunit;

// Shared steps of the tutorial: the guide's lines and the battle joypad as a finger uses it.
public static class Tutorial
{
	// steps already done, as TutorialManager saves them: bit (step + 7) of ConfigFlag
	public static Character NewPlayerAtStep(GameSession session, string user, int stepsDone)
	{
		Character c = session.World.CreatePlayer(user);
		// Steps done fill the bits from 7 up: stepsDone 2 sets bits 7 and 8, a ConfigFlag of 384.
		for (int i = 0; i < stepsDone; ++i)
			c.ConfigFlag |= 1 << (i + 7);
		return c;
	}

	// waits for the guide's first line, then taps it through until the guide stops talking
	public static void Talk(PlayerProcess player, string firstLine)
	{
		string ui = player.WaitFor(firstLine, 20);
		Assert.Contains(firstLine, ui);
		// At most eight taps; a longer dialogue leaves BgBoxCollider up for the next step to find.
		for (int i = 0; i < 8 && ui.Contains("BgBoxCollider"); i++)
		{
			player.Run("click BgBoxCollider");
			ui = player.Run("ui");
		}
	}

	// a city step: the guide's line is up, the overlay's collider runs the step; the next line or screen follows
	public static string CityStep(PlayerProcess player, string line, string next)
	{
		Assert.Contains(line, player.WaitFor(line, 20));
		player.Run("click ClickCollider");
		string ui = player.WaitFor(next, 20);
		Assert.Contains(next, ui);
		return ui;
	}

	// the settle screen of a short battle, its list of players, and back to the city's HUD
	public static void LeaveTheSettle(PlayerProcess player)
	{
		player.WaitFor("FinalRank", 30);
		player.Run("press 640 360");
		player.Run("release");
		player.Run("wait 0.3");
		player.Run("click bg_texture");
		player.WaitFor("ui_scene_rank");
		player.Run("click btn_close");
		player.WaitFor("ui_scene_home(Clone)", 20);
	}

	public static int SavedStep(GameSession session, string user)
	{
		lock (session.World.Lock)
			return session.World.CharacterOf(session.World.FindChannelAccount("quickSdk", user)).TutorialStep;
	}

	public static void WaitForSavedStep(GameSession session, PlayerProcess player, string user, int step)
	{
		// Polled every quarter second, five seconds at most.
		for (int i = 0; i < 20 && SavedStep(session, user) != step; i++)
			player.Run("wait 0.25");
		Assert.Equal(step, SavedStep(session, user));
	}
}

// The offline joypad (BattleJoyPadOffLine): a press puts the pad where the knob was left, so the knob keeps
// pointing the old way until the finger moves; the angle on screen less the camera's 50 degrees is the ball's heading.
public sealed class Joypad
{
	const float PressX = 300f;
	const float PressY = 200f;
	const float CameraYaw = 50f;
	const float KnobRadius = 60f;

	readonly PlayerProcess m_player;
	float m_knobX;
	float m_knobY;

	public Joypad(PlayerProcess player)
	{
		m_player = player;
	}

	// the heading of the last move (world degrees, 0 = +z, 90 = +x)
	public float Heading { get; private set; }

	// turns the ball in place toward the heading, then drags the knob out by the radius (60 = full speed)
	public void Move(float heading, float radius)
	{
		// The pad's centre goes where the knob would sit under the finger: a knob left at (60, 0)
		// puts it at (240, 200).
		float originX = PressX - m_knobX;
		float originY = PressY - m_knobY;
		// Ends any drag still held from the last move.
		m_player.Run("release");
		m_player.Run(Point("press", PressX, PressY));
		// A 2-pixel drag turns the ball with almost no speed; the 0.3 s wait lets it face the
		// heading before the real drag.
		Drag(originX, originY, heading, 2f);
		m_player.Run("wait 0.3");
		Drag(originX, originY, heading, radius);
		Heading = heading;
	}

	// a slow walk over a distance: the ball goes 0.1 x the knob's share of its radius a frame, 60 frames a second
	public void Walk(float heading, float distance)
	{
		Move(heading, 15f);
		// k is the knob's share of its radius: 15 of 60 gives 0.25, so 1.5 units a second, and 3.5
		// units take 2.333 s.
		float k = (float)Math.Sqrt(m_knobX * m_knobX + m_knobY * m_knobY) / KnobRadius;
		m_player.Run(FormattableString.Invariant($"wait {distance / (6f * k):0.###}"));
		// Back to a 2-pixel knob: the ball almost stops but keeps its heading.
		Move(heading, 2f);
	}

	// moves leg after leg (heading, seconds) until the ui shows the text; false when the legs are over
	public bool MoveUntil(string text, int rounds, params float[] legs)
	{
		return Legs(text, rounds, 120f, legs);
	}

	// the same at a walk
	public bool WalkUntil(string text, params float[] legs)
	{
		return Legs(text, 1, 15f, legs);
	}

	bool Legs(string text, int rounds, float radius, float[] legs)
	{
		for (int round = 0; round < rounds; round++)
		{
			// Legs come as (heading, seconds) pairs; an odd last value is ignored.
			for (int i = 0; i + 1 < legs.Length; i += 2)
			{
				Move(legs[i], radius);
				// The ui is read every quarter second, so a 6 s leg makes 24 checks and the text
				// counts as soon as it shows.
				for (float t = 0f; t < legs[i + 1]; t += 0.25f)
				{
					if (m_player.Run("ui").Contains(text))
						return true;
					m_player.Run("wait 0.25");
				}
			}
		}
		// One last look after the final leg's last wait.
		return m_player.Run("ui").Contains(text);
	}

	// the knob as far from the pad's centre as the radius, at the heading seen through the camera's yaw
	void Drag(float originX, float originY, float heading, float radius)
	{
		// Screen angle is heading plus 50 degrees, sine to x and cosine to y: heading 0 at radius
		// 60 drags to about (46, 39) from the origin.
		double a = (heading + CameraYaw) * Math.PI / 180.0;
		float dx = (float)(radius * Math.Sin(a));
		float dy = (float)(radius * Math.Cos(a));
		float len = (float)Math.Sqrt(dx * dx + dy * dy);
		// The finger goes the whole radius but the knob stays within 60: at radius 120 the knob is
		// stored at 60, where the next press puts it.
		float k = len < KnobRadius ? 1f : KnobRadius / len;
		m_knobX = dx * k;
		m_knobY = dy * k;
		m_player.Run(Point("drag", originX + dx, originY + dy));
	}

	static string Point(string verb, float x, float y)
	{
		// Invariant, so a culture with a decimal comma can't write "0,5" into the command.
		return FormattableString.Invariant($"{verb} {x:0.###} {y:0.###}");
	}
}

public class TutorialTests
{
	[Fact]
	public void TutorialBattleStepsAdvanceOnThePlayersInputToTheReward()
	{
		using (GameSession session = new GameSession())
		using (PlayerProcess player = session.StartPlayer("newbie"))
		{
			Joypad pad = new Joypad(player);

			// TS_1: the arrow straight ahead
			Tutorial.Talk(player, "Hi! I am Bubu, your guide.");
			Assert.True(pad.MoveUntil("Well done!", 1, 0f, 6f));

			// TS_2: the food heaped to the left of the arrow
			Tutorial.Talk(player, "Well done!");
			Assert.True(pad.MoveUntil("A smaller ball is wandering around.", 1, 270f, 6f));

			// TS_3: the rival wanders around the guide point up and to the right; to and fro through it
			Tutorial.Talk(player, "A smaller ball is wandering around.");
			// The to-and-fro search runs only when the straight 1.2 s leg missed, starting from
			// where that leg left the ball.
			Assert.True(pad.MoveUntil("You can split your ball in two.", 1, 63.1f, 1.2f)
				|| pad.MoveUntil("You can split your ball in two.", 10, 63.1f, 0.75f, 243.1f, 1.5f, 63.1f, 0.75f));

			// TS_4: split once
			Tutorial.Talk(player, "You can split your ball in two.");
			Assert.Contains("Btn_Split [UISprite skill_01]", player.Run("ui"));
			player.Run("click Btn_Split");
			Assert.Contains("Btn_Split [UISprite skill_01_black]", player.Run("ui"));
			// After one split a second click finds the button disabled.
			Assert.Equal("disabled Btn_Split", player.Run("click Btn_Split").Trim());

			// TS_5: both halves to the top-left corner, then along the diagonal through the food and the rival's
			// ground to the far corner and back (the walls stop them, so a slow player gets there too, and the
			// turns are far from the rival, so the heading at the end is known)
			Tutorial.Talk(player, "Two balls eat faster than one.");
			Assert.True(pad.MoveUntil("You can also shoot.", 1, 270f, 12f, 0f, 8f)
				|| pad.MoveUntil("You can also shoot.", 8, 135f, 17f, 315f, 17f));

			// TS_6: one shot; the rival drops two foods
			Tutorial.Talk(player, "You can also shoot.");
			player.Run("click Btn_Fire");
			Assert.Equal("disabled Btn_Fire", player.Run("click Btn_Fire").Trim());

			// TS_7: the foods lie five ahead, two to each side: rows across the heading, each a little further ahead
			// (a walk is timed at 60 frames a second; a slower player falls short, and takes more rows to get there)
			Tutorial.Talk(player, "Your shot knocked food out of the rival.");
			// The rows are laid out across the heading of the last TS_5 leg.
			float h = pad.Heading;
			// Slowed first, then 3.5 units straight on toward the first row.
			pad.Move(h, 2f);
			pad.Walk(h, 3.5f);
			bool eaten = false;
			for (int row = 0; row < 8 && !eaten; row++)
			{
				// Each row goes 2.5 s to one side, 5 s to the other and 2.5 s back onto the line,
				// then 2 units further ahead; eight rows at most.
				eaten = pad.WalkUntil("Great job! Here is your reward.", h + 90f, 2.5f, h - 90f, 5f, h + 90f, 2.5f);
				if (!eaten)
					pad.Walk(h, 2f);
			}
			Assert.True(eaten);

			// TS_8: the reward
			Tutorial.Talk(player, "Great job! Here is your reward.");
			string ui = player.WaitFor("RewardSprite");
			Assert.Contains("RewardSprite", ui);
			Tutorial.WaitForSavedStep(session, player, "newbie", 7);
			City.NoExceptions(player);
		}
	}

	[Fact]
	public void GuideHintShowsWhileTheBallIdlesAndHidesWhenItMoves()
	{
		using (GameSession session = new GameSession())
		using (PlayerProcess player = session.StartPlayer("newbie"))
		{
			Tutorial.Talk(player, "Hi! I am Bubu, your guide.");
			Assert.DoesNotContain("TutorialNPC", player.Run("ui"));

			// idle: the guide arrow at once, the hint line after three seconds, without the tap target
			string ui = player.WaitFor("Drag on the screen to move to the arrow.");
			Assert.Contains("Label [UILabel \"Drag on the screen to move to the arrow.\"]", ui);
			Assert.Contains("ui_tutorialAnimation(Clone)", ui);
			Assert.DoesNotContain("BgBoxCollider", ui);

			new Joypad(player).Move(90f, 120f);
			ui = player.WaitGone("ui_tutorialAnimation(Clone)");
			Assert.DoesNotContain("TutorialNPC", ui);
			Assert.DoesNotContain("ui_tutorialAnimation(Clone)", ui);
		}
	}

	[Fact]
	public void SavedStepSurvivesANewLogin()
	{
		using (GameSession session = new GameSession())
		{
			using (PlayerProcess player = session.StartPlayer("newbie"))
			{
				Tutorial.Talk(player, "Hi! I am Bubu, your guide.");
				Assert.True(new Joypad(player).MoveUntil("Well done!", 1, 0f, 6f));
				// The first step's save is waited for before the process ends, so the next login
				// finds step 1.
				Tutorial.WaitForSavedStep(session, player, "newbie", 1);
			}
			using (PlayerProcess player = session.StartPlayer("newbie"))
			{
				string ui = player.WaitFor("Well done!", 20);
				Assert.Contains("Label [UILabel \"Well done!\"]", ui);
				Assert.Contains("ToTutorial", player.Log);
				// The new login resumes at step 1, so the guide's first line never appears.
				Assert.DoesNotContain("Hi! I am Bubu", player.Log + ui);
				Assert.Equal(1, Tutorial.SavedStep(session, "newbie"));
			}
		}
	}

	[Fact]
	public void RewardAndPetLeadToTheMainCityWithTheGuideAndANewLoginStaysThere()
	{
		using (GameSession session = new GameSession())
		{
			// Steps 0 to 6 done, as bits 7 to 13.
			Tutorial.NewPlayerAtStep(session, "newbie", 7);
			using (PlayerProcess player = session.StartPlayer("newbie"))
			{
				Tutorial.Talk(player, "Great job! Here is your reward.");
				player.WaitFor("RewardSprite");
				player.Run("click RewardSprite");
				string ui = player.WaitFor("You got a pet!");
				Assert.Contains("PetName [UILabel \"Bird\"]", ui);
				Assert.DoesNotContain("AddPet", ui);
				Tutorial.WaitForSavedStep(session, player, "newbie", 8);

				Tutorial.Talk(player, "You got a pet!");
				Assert.Contains("AddPet", player.Run("ui"));
				player.Run("click AddPet");
				player.WaitFor("Welcome to the city!", 20);
				ui = player.WaitFor("ui_scene_home(Clone)");
				Assert.Contains("ui_tutorial_inCity(Clone)", ui);
				Assert.Contains("Welcome to the city!", ui);
				Tutorial.WaitForSavedStep(session, player, "newbie", 9);
				City.NoExceptions(player);
			}
			using (PlayerProcess player = session.StartPlayer("newbie"))
			{
				player.WaitFor("Welcome to the city!", 20);
				string ui = player.WaitFor("ui_scene_home(Clone)");
				Assert.Contains("Welcome to the city!", ui);
				City.WaitForLog(player, "ToMainCity");
				Assert.Contains("ToMainCity", player.Log);
				Assert.DoesNotContain("StateTutorial start!", player.Log);
			}
		}
	}

	[Fact]
	public void RewardOpensByItselfAfterTwoSeconds()
	{
		using (GameSession session = new GameSession())
		{
			Tutorial.NewPlayerAtStep(session, "newbie", 7);
			using (PlayerProcess player = session.StartPlayer("newbie"))
			{
				Tutorial.Talk(player, "Great job! Here is your reward.");
				Assert.Contains("RewardSprite", player.Run("ui"));
				// Talk has already tapped the lines away and nothing clicks RewardSprite, so the
				// pet screen must come by itself within the 5 s.
				Assert.Contains("You got a pet!", player.WaitFor("You got a pet!", 5));
			}
		}
	}

	[Fact]
	public void CityGuideOpensTheScreensOfItsStepsToTheEndOfTheTutorial()
	{
		using (GameSession session = new GameSession())
		{
			// a short battle with no bots: the idle newbie is not eaten (a death in the battle's last tenth of a
			// second has the death panel look for the eater's name in a battle screen that is gone)
			session.World.BattleSeconds = 6;
			session.World.BattleBots = 0;
			// The 3 games show on the role info as GameAmount.
			Tutorial.NewPlayerAtStep(session, "newbie", 9).TotalGame = 3;
			using (PlayerProcess player = session.StartPlayer("newbie"))
			{
				// TS_10 role info, TS_11 its pet tab, TS_12 the pet to battle, TS_13 back to the city; the role info
				// shows the server's count of games once its answer has come (the pet tab would look for its labels
				// on a screen that is gone when the answer came after the last step)
				string ui = Tutorial.CityStep(player, "Welcome to the city!", "This is your profile.");
				Assert.Contains("ui_scene_roleInfo(Clone)", ui);
				Assert.Contains("GameAmount [UILabel \"3\"]", player.WaitFor("GameAmount [UILabel \"3\"]"));
				Tutorial.WaitForSavedStep(session, player, "newbie", 10);
				Tutorial.CityStep(player, "This is your profile.", "Choose your pet for battle.");
				Tutorial.CityStep(player, "Choose your pet for battle.", "Your pet is ready. Go back to the city.");
				ui = Tutorial.CityStep(player, "Your pet is ready. Go back to the city.", "The Arena is where ranked battles happen.");
				Assert.DoesNotContain("ui_scene_roleInfo(Clone)", ui);

				// TS_14 the arena, TS_15 its first battle; the guide is back in the city after the settle
				ui = Tutorial.CityStep(player, "The Arena is where ranked battles happen.", "Tap Fight to find a match.");
				Assert.Contains("ui_scene_pve2(Clone)", ui);
				ui = Tutorial.CityStep(player, "Tap Fight to find a match.", "ui_battle(Clone)");
				Assert.DoesNotContain("ui_tutorial_inCity(Clone)", ui);
				// Step 15 is saved while the battle runs, before the settle is left.
				Tutorial.WaitForSavedStep(session, player, "newbie", 15);
				Tutorial.LeaveTheSettle(player);

				// TS_16 the sign-in screen (the guide waits behind it), TS_17 a last line, and the tutorial is over
				ui = Tutorial.CityStep(player, "Sign in every day for rewards.", "ui_scene_signin(Clone)");
				Assert.DoesNotContain("ui_tutorial_inCity(Clone)", ui);
				player.Run("click ButtonReturn");
				Assert.Contains("You know the basics now.", player.WaitFor("You know the basics now."));
				player.Run("click BgBoxCollider");
				Assert.DoesNotContain("ui_tutorial_inCity(Clone)", player.WaitGone("ui_tutorial_inCity(Clone)"));
				Tutorial.WaitForSavedStep(session, player, "newbie", 17);
				City.NoExceptions(player);
			}
		}
	}

	[Fact]
	public void ItemBattleGuideAtFiftyStarsEndsTheTutorial()
	{
		using (GameSession session = new GameSession())
		{
			session.World.BattleSeconds = 6;
			session.World.BattleBots = 0;
			// 60 stars is above the fifty the item-battle guide needs; the next test uses 49.
			Tutorial.NewPlayerAtStep(session, "newbie", 17).Star = 60;
			using (PlayerProcess player = session.StartPlayer("newbie"))
			{
				// TS_18 the item arena, TS_19 its tips (four pages), TS_20 an item battle, TS_21 a last line
				// the city's tutorial set-up ends by clearing the loading screen; it opens the arena again for a step
				// tapped before that
				player.WaitFor("You have enough stars for item battles!", 20);
				Assert.DoesNotContain("loading ui", player.WaitGone("loading ui"));
				string ui = Tutorial.CityStep(player, "You have enough stars for item battles!", "Items help you in battle.");
				Assert.Contains("ui_scene_prop(Clone)", ui);
				ui = Tutorial.CityStep(player, "Items help you in battle.", "ItemBattleTutorialTips");
				Assert.DoesNotContain("Items help you in battle.", ui);
				for (int i = 0; i < 4; i++)
					player.Run("click NextButton");
				Tutorial.CityStep(player, "Tap Match to start an item battle.", "ui_battle(Clone)");
				Tutorial.LeaveTheSettle(player);
				player.WaitFor("Collect your reward and enjoy!", 20);
				player.Run("click BgBoxCollider");
				Assert.DoesNotContain("ui_tutorial_inCity(Clone)", player.WaitGone("ui_tutorial_inCity(Clone)"));
				Tutorial.WaitForSavedStep(session, player, "newbie", 22);
				City.NoExceptions(player);
			}
			// After step 22 a fresh city login shows no guide.
			using (PlayerProcess player = City.Enter(session, "newbie"))
			{
				player.Run("wait 1");
				Assert.DoesNotContain("ui_tutorial_inCity(Clone)", player.Run("ui"));
			}
		}
	}

	[Fact]
	public void PastTheCityStepsBelowFiftyStarsThereIsNoGuide()
	{
		using (GameSession session = new GameSession())
		{
			Tutorial.NewPlayerAtStep(session, "newbie", 17).Star = 49;
			using (PlayerProcess player = City.Enter(session, "newbie"))
			{
				player.Run("wait 1");
				Assert.DoesNotContain("ui_tutorial_inCity(Clone)", player.Run("ui"));
				// Below fifty the guide saves nothing, so the step stays at 17.
				Assert.Equal(17, Tutorial.SavedStep(session, "newbie"));
			}
		}
	}
}
