using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Trade.Tests
{
	/// <summary>Boot, registration and the title screen, played through the player.</summary>
	public class BootTests
	{
		/// <summary>From the start to the title: the friend name entry the service shows is closed.</summary>
		private const string TO_TITLE = "wait 60\nkey soft2\nwait 5\n";

		/// <summary>An address on this machine where no server listens.</summary>
		private static string NoServer()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return "http://127.0.0.1:" + port + "/";
		}

		[Fact]
		public void FirstBootDownloadsAndLaterBootsLoadWithoutTheServer()
		{
			string folder = ProgramRun.NewDataFolder();

			string first = ProgramRun.Play(TO_TITLE + "screen\nquit\n", folder);
			string later = ProgramRun.Play("wait 60\nscreen\nquit\n", folder, NoServer());

			Assert.Contains("开始", first);
			Assert.Equal(30, Directory.GetFiles(Path.Combine(folder, "rms1")).Length);
			Assert.Contains("开始", later);
			Assert.DoesNotContain("[dialog]", later);
		}

		[Fact]
		public void FirstBootWithoutServerShowsTheBootErrorAndEnds()
		{
			string output = ProgramRun.Play("wait 100\nanswer 2\nwait 5\n", null, NoServer());

			Assert.Contains("[dialog] 错误", output);
			Assert.Contains("(the program has ended)", output);
		}

		[Fact]
		public void NewerServerVersionAsksForTheUpdateAndEnds()
		{
			string output = ProgramRun.Play("wait 100\nscreen\nkey select\nwait 5\n", null, ProgramRun.StartServer(107));

			Assert.Contains("进行版本升级", output);
			Assert.Contains("[version up]", output);
			Assert.Contains("(the program has ended)", output);
		}

		[Fact]
		public void TitleMenuOpensTheSlotsTheHighScoreAndTheSiteAndQuits()
		{
			string output = ProgramRun.Play(TO_TITLE
				+ "key select\nwait 5\nscreen\nkey soft2\nwait 5\n"
				+ "key down\nkey select\nwait 5\nscreen\nkey soft2\nwait 5\n"
				+ "key soft1\nwait 2\n"
				+ "key soft2\nwait 5\nscreen\nkey select\nwait 5\n");

			Assert.Contains("请选择存档", output);
			Assert.Contains("还没有最高分的记录。", output);
			Assert.Contains("[browser]", output);
			Assert.Contains("结束游戏", output);
			Assert.Contains("(the program has ended)", output);
		}

		[Fact]
		public void BackKeyAsksAndQuits()
		{
			string output = ProgramRun.Play(TO_TITLE + "key back\nanswer 1\nwait 5\n");

			Assert.Contains("[dialog] 确认", output);
			Assert.Contains("(the program has ended)", output);
		}
	}
}
