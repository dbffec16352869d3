using System;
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
			long before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

			ProgramRun.Play("wait 5\nquit\nwait 100\n");

			Assert.NotNull(main.Main.GetInstance());
			long ran = Player.CurrentTimeMillis() - before;
			Assert.InRange(ran, 5 * 50, 5 * 50 + 1000);
		}
	}
}
