using System;
using System.IO;
using Xunit;

public class ScratchTests
{
	[Fact]
	public void Explore()
	{
		using (GameSession session = new GameSession())
		{
			session.World.CreatePlayer("vet", tutorialDone: true);
			using (PlayerProcess player = session.StartPlayer("vet"))
			{
				player.WaitFor("btn_enter");
				player.Run("click btn_enter");
				player.Run("wait 3");
				File.WriteAllText("/tmp/i11/ui.txt", player.Run("ui") + "\n----\n" + player.Log);
			}
		}
	}
}
