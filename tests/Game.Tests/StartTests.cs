/*
 * Launches a player in its own new temporary directory with one config line, waits for the enter
 * button, then checks the version label and that the log has no exception.
 */
using System;
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartShowsTheLoginScreenWithTheConfigVersion()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		using (PlayerProcess player = new PlayerProcess(dir, "sdk_user=alice\n"))
		{
			string ui = player.WaitFor("btn_enter");
			Assert.Contains("btn_enter", ui);
			Assert.Contains("Version [UILabel \"1.0.0\"]", ui);
			Assert.DoesNotContain("[Exception]", player.Log);
		}
	}
}
