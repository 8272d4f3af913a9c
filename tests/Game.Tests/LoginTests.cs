/*
 * Checks the client's login paths against a local game server. A returning player reaches the
 * city, a new one gets a character and the tutorial, and a forced update stops the login. A second
 * login elsewhere sends the first client back to the login screen, the settings log out, and
 * registration refuses an empty name. Most tests run the client as a separate PlayerProcess. The
 * registration test runs it in-process through the static Player API, with its own settings file
 * and a local WaitFor that polls Player.Execute.
 */
using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoginTests
{
	[Fact]
	public void ExistingUserPastTheTutorialLandsInTheMainCity()
	{
		using (GameSession session = new GameSession())
		{
			session.World.CreatePlayer("vet", tutorialDone: true);
			using (PlayerProcess player = session.StartPlayer("vet"))
			{
				// the sign-in SDK signs in by itself once the version check passes
				string ui = player.WaitFor("ui_scene_home");
				Assert.Contains("ui_scene_home", ui);
				Assert.DoesNotContain("[Exception]", player.Log);
			}
		}
	}

	[Fact]
	public void NewUserGetsACharacterAndLandsInTheTutorial()
	{
		using (GameSession session = new GameSession())
		using (PlayerProcess player = session.StartPlayer("newbie"))
		{
			City.WaitForLog(player, "StateTutorial start!");
			Assert.Contains("ToTutorial", player.Log);
			Assert.DoesNotContain("ToMainCity", player.Log);
			// The server made the character, with TutorialStep 0.
			Character c = session.World.CharacterOf(session.World.FindChannelAccount("quickSdk", "newbie"));
			Assert.NotNull(c);
			Assert.Equal(0, c.TutorialStep);
			// the chat socket binds once it has connected, which may come after the tutorial has started
			for (int i = 0; i < 40 && !session.Server.Chat.IsBound(c.Pid); i++)
				player.Run("wait 0.25");
			Assert.True(session.Server.Chat.IsBound(c.Pid));
		}
	}

	[Fact]
	public void NewerVersionThatMustUpdateStopsTheLogin()
	{
		using (GameSession session = new GameSession())
		{
			// A server version above the client's, together with ForceUpdate, brings up the
			// new-version box.
			session.World.Version = "9.9.9";
			session.World.ForceUpdate = true;
			using (PlayerProcess player = session.StartPlayer("vet"))
			{
				string ui = player.WaitFor("msgbox_text");
				Assert.Contains("msgbox_text [UILabel \"" + StaticString.havenewversion + "\"]", ui);
				player.Run("wait 1");
				// No channel account was made, so the login stopped before signing in.
				Assert.Null(session.World.FindChannelAccount("quickSdk", "vet"));
			}

			// an older version: its parts are compared one by one (0.10.1 is below 1.0.0)
			session.World.Version = "0.10.1";
			session.World.CreatePlayer("vet", tutorialDone: true);
			using (PlayerProcess player = session.StartPlayer("vet"))
			{
				Assert.Contains("ui_scene_home", player.WaitFor("ui_scene_home"));
			}
		}
	}

	[Fact]
	public void LoggedInElsewhereGoesBackToLoginAndLogsInAgain()
	{
		using (GameSession session = new GameSession())
		{
			session.World.CreatePlayer("vet", tutorialDone: true);
			using (PlayerProcess player = City.Enter(session, "vet"))
			{
				City.Free(player);
				// A second login of the same account; the tap below makes the first client show
				// the box.
				using (PlayerProcess second = City.Enter(session, "vet"))
				{
					player.Run("tap pve");
					Assert.Contains("msgbox_text [UILabel \"" + StaticString.logininanotherplace + "\"]", player.WaitFor("msgbox_text"));
				}
				// the box left open past the chat socket's ping
				player.Run("wait 40");
				player.Run("click msgbox_yes");
				string ui = player.WaitFor("ui_login");
				Assert.Contains("btn_enter", ui);
				Assert.DoesNotContain("ui_scene_home", ui);
				player.Run("click btn_enter");
				Assert.Contains("ui_scene_home", player.WaitFor("ui_scene_home"));
				City.NoExceptions(player);
			}
		}
	}

	[Fact]
	public void LogOutFromTheSettingsGoesBackToLogin()
	{
		using (GameSession session = new GameSession())
		{
			session.World.CreatePlayer("vet", tutorialDone: true);
			using (PlayerProcess player = City.Enter(session, "vet"))
			{
				City.Free(player);
				player.Run("click Settings");
				player.Run("click btn_no");
				string ui = player.WaitFor("ui_login");
				Assert.Contains("btn_enter", ui);
				Assert.DoesNotContain("ui_scene_home", ui);
				City.NoExceptions(player);
			}
		}
	}

	// StateRegister has no button on the login screen; it is reached by its public call, so this player runs in-process
	[Fact]
	public void RegisterRefusesAnEmptyNameAndMakesTheAccountOtherwise()
	{
		using (GameSession session = new GameSession())
		{
			string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, "settings.txt");
			// Maps the addresses the client would call onto this server's local login and town
			// ports.
			File.WriteAllText(file, "hosts=203.0.113.10=127.0.0.1,192.168.0.27=127.0.0.1"
				+ ",127.0.0.1:8080=127.0.0.1:" + session.Server.LoginPort
				+ ",203.0.113.10:8888=127.0.0.1:" + session.Server.TownPort + "\n");
			Player.LoadSettings(file);
			Player.DataPath = Path.Combine(dir, "data");
			Player.Start(() => SceneManager.LoadScene("Start"));
			try
			{
				// no channel account here: the sign-in fails first
				WaitFor("msgbox_yes");
				Player.Execute("click msgbox_yes");
				// Post runs ToRegister on the player's own thread.
				Player.Post(() => StateManager.share.ToRegister());
				WaitFor("btn_register");

				Player.Execute("click btn_register");
				Assert.Contains("msgbox_text [UILabel \"" + StaticString.registerfail + "\"]", WaitFor("msgbox_text"));
				Player.Execute("click msgbox_yes");

				Player.Execute("type name_input rookie");
				Player.Execute("type password_input secret");
				Player.Execute("click btn_register");
				string ui = WaitFor("btn_enter");
				Assert.DoesNotContain("btn_register", ui);
				Assert.Equal("secret", session.World.FindAccount("rookie").Password);
			}
			finally
			{
				// Quit runs even when an assert fails, so the in-process player always stops.
				Player.Quit();
			}
		}
	}

	/// <summary>
	/// Polls up to 40 times, 0.25 s apart, and returns the last dump whether or not the text came;
	/// callers assert on it.
	/// </summary>
	static string WaitFor(string text)
	{
		string ui = Player.Execute("ui");
		for (int i = 0; i < 40 && !ui.Contains(text); i++)
		{
			Player.Execute("wait 0.25");
			ui = Player.Execute("ui");
		}
		return ui;
	}
}
