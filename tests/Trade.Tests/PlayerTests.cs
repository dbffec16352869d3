using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Trade.Tests
{
	public class PlayerTests
	{
		[Fact]
		public void StartsMainAndRunsFramesUntilQuit()
		{
			Environment.SetEnvironmentVariable("TRADE_FAST", "1");
			StringWriter output = new StringWriter();
			Player player = new Player(new StringReader("wait 5\nscreen\nquit\nwait 100\n"), output);
			long before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

			player.Run();

			Assert.NotNull(main.Main.GetInstance());
			long ran = Player.CurrentTimeMillis() - before;
			Assert.InRange(ran, 5 * 50, 5 * 50 + 1000);
		}
	}
}
