using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Trade.Tests
{
	public class PlayerTests
	{
		[Fact]
		public void PlayerStartsMainAndShowsTheBootForm()
		{
			string output = ProgramRun.Play("wait 3\nscreen\nquit\nwait 100\n");

			Assert.Contains("启动中", output);
		}
	}
}
