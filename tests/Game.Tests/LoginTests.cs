using System;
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
				player.WaitFor("btn_enter");
				player.Run("click btn_enter");
				string ui = player.WaitFor("ui_scene_home");
				Assert.Contains("ui_scene_home", ui);
				Assert.DoesNotContain("[Exception]", player.Log);
			}
		}
	}
}
