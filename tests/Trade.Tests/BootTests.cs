using System;
using System.IO;
using Xunit;

namespace Trade.Tests
{
	/// <summary>Boot, registration and the title screen, played through the player.</summary>
	public class BootTests
	{
		/// <summary>From the start to the title: the friend name entry the service shows is closed.</summary>
		private const string TO_TITLE = "wait 60\nkey soft2\nwait 5\n";

		/// <summary>The same at the second start, where the lineup of the maker's other game shows once after it.</summary>
		private const string LATER_TO_TITLE = "wait 60\nkey soft2\nwait 80\nkey select\nwait 5\n";

		/// <summary>From the title, a new game in the slot (0 or 1) with the name typed ("" keeps the default).</summary>
		private static string NewGame(int slot, string name)
		{
			// Slot 1 needs one "key down" before choosing it. With name "" the line becomes "text
			// " followed by a newline, so the default name stays; the slot list later shows 微笑王国.
			return "key select\nwait 5\n" + (slot == 1 ? "key down\n" : "") + "key select\nwait 5\ntext " + name + "\nwait 20\nkey select\nwait 5\nkey select\nwait 5\n";
		}

		/// <summary>From the port, the main menu's save, back to the port.</summary>
		private const string SAVE = "key soft1\nwait 10\nkey soft1\nwait 3\nscreen\nkey select\nwait 5\nkey soft2\nwait 5\n";

		/// <summary>From the title, the save menu of slot 0 and its entry (0 continue, 1 start anew, 2 delete).</summary>
		private static string SaveMenu(int entry)
		{
			string keys = "key select\nwait 5\nkey select\nwait 5\n";
			// Each step down moves one entry, so entry 2 gives two downs and lands on delete.
			for (int i = 0; i < entry; i++)
			{
				keys += "key down\n";
			}
			return keys + "key select\nwait 10\n";
		}

		[Fact]
		public void FirstBootDownloadsAndLaterBootsLoadWithoutTheServer()
		{
			// One fresh folder is shared by both runs, so the second run finds the first run's
			// downloaded data.
			string folder = ProgramRun.NewDataFolder();

			string first = ProgramRun.Play(TO_TITLE + "screen\nquit\n", folder);
			// Run without a server: reaching the title with no dialog shows that the stored data
			// is enough.
			string later = ProgramRun.Play(TO_TITLE + "screen\nquit\n", folder, ProgramRun.NoServer());

			Assert.Contains("开始", first);
			// After the first boot, rms1 holds 30 record files.
			Assert.Equal(30, Directory.GetFiles(Path.Combine(folder, "rms1")).Length);
			Assert.Contains("开始", later);
			Assert.DoesNotContain("[dialog]", later);
		}

		[Fact]
		public void FirstBootWithoutServerShowsTheBootErrorAndEnds()
		{
			// No data folder and no server, so the first boot cannot download; the answered dialog
			// must end the program.
			string output = ProgramRun.Play("wait 100\nanswer 2\nwait 5\n", null, ProgramRun.NoServer());

			Assert.Contains("[dialog] 错误", output);
			Assert.Contains("(the program has ended)", output);
		}

		[Fact]
		public void BootErrorReportCarriesTheErrorAndTheException()
		{
			string folder = ProgramRun.NewDataFolder();
			ProgramRun.Play(TO_TITLE + "quit\n", folder);
			// Record 29 is overwritten with 100 zero bytes so that the next boot fails to read it.
			File.WriteAllBytes(Path.Combine(folder, "rms1", "29.rec"), new byte[100]);
			server.GameServer server;
			string address = ProgramRun.StartServer(106, out server);

			// '#' on the error dialog sends the report; exactly one message must reach the server.
			string output = ProgramRun.Play("wait 60\nscreen\nkey select\nkey pound\nwait 5\n", folder, address);
			server.Stop();

			Assert.Contains("读取失败了。", output);
			Assert.Single(server.Received);
			// The report starts with "ERR[", the error text, a colon, then the exception's type
			// name.
			Assert.Matches("ERR\\[读取失败了。:System\\.[\\w.]+Exception", System.Text.Encoding.UTF8.GetString(server.Received[0]));
		}

		[Fact]
		public void NewerServerVersionAsksForTheUpdateAndEnds()
		{
			// The variable is cleared in finally, so a failed run cannot leave it set for other
			// tests.
			Environment.SetEnvironmentVariable("TRADE_SERVER_VERSION", "107");
			string output;
			try
			{
				output = ProgramRun.Play("wait 100\nscreen\nkey select\nwait 5\n", null, "");
			}
			finally
			{
				Environment.SetEnvironmentVariable("TRADE_SERVER_VERSION", null);
			}

			Assert.Contains("进行版本升级", output);
			Assert.Contains("[browser] market://details?id=app.trade", output);
			Assert.Contains("(the program has ended)", output);
		}

		[Fact]
		public void TitleMenuOpensTheSlotsTheHighScoreAndTheSiteAndQuits()
		{
			// Slots, then back; down to the high score, then back; soft1 opens the site; soft2 and
			// select quit.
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
		public void TitleShowsWithFewerThanSixCustomersSeen()
		{
			string folder = ProgramRun.NewDataFolder();
			System.Reflection.Assembly program = null;
			// The callback keeps the program's assembly, so its static data can be reached once
			// the run has ended.
			ProgramRun.Play(TO_TITLE + "quit\n", folder, null, p => program = p);
			// three customers seen so far, stored as a ship's passengers would leave them
			object apdat = program.GetType("main.AppData").GetMethod("GetInstance").Invoke(null, null);
			object sys = apdat.GetType().GetField("sysSave_").GetValue(apdat);
			object seen = ((Array)sys.GetType().GetField("pros").GetValue(sys)).GetValue(1);
			int[] looks = (int[])seen.GetType().GetField("ints").GetValue(seen);
			looks[1] = looks[2] = looks[3] = 1;
			apdat.GetType().GetMethod("SaveSystem").Invoke(apdat, null);

			// Console.Error is captured and restored in finally; the title must show without
			// writing any error.
			StringWriter errors = new StringWriter();
			TextWriter console = Console.Error;
			Console.SetError(errors);
			string later;
			try
			{
				later = ProgramRun.Play(LATER_TO_TITLE + "screen\nquit\n", folder);
			}
			finally
			{
				Console.SetError(console);
			}

			Assert.Contains("开始", later);
			Assert.Equal("", errors.ToString());
		}

		[Fact]
		public void BackKeyAsksAndQuits()
		{
			string output = ProgramRun.Play(TO_TITLE + "key back\nanswer 1\nwait 5\n");

			Assert.Contains("[dialog] 确认", output);
			Assert.Contains("(the program has ended)", output);
		}
	

		[Fact]
		public void NewGamesInBothSlotsKeepTheTypedAndTheDefaultName()
		{
			string folder = ProgramRun.NewDataFolder();

			// Three runs share the folder: slot 0 with a typed name, slot 1 with the default name,
			// then the slot list.
			string first = ProgramRun.Play(TO_TITLE + NewGame(0, "海风港") + "screen\n" + SAVE + "quit\n", folder);
			ProgramRun.Play(LATER_TO_TITLE + NewGame(1, "") + SAVE + "quit\n", folder);
			string slots = ProgramRun.Play(TO_TITLE + "key select\nwait 5\nscreen\nquit\n", folder);

			Assert.Contains("1年 1月 1周", first);
			Assert.Contains("游戏保存完毕", first);
			Assert.Contains("海风港", slots);
			Assert.Contains("微笑王国", slots);
		}

		[Fact]
		public void ContinueBringsTheSavedGameBack()
		{
			string folder = ProgramRun.NewDataFolder();
			// The long waits let game weeks pass before saving, so the continued game must show
			// week 3, not week 1.
			ProgramRun.Play(TO_TITLE + NewGame(0, "海风港") + "wait 800\nkey soft1\nwait 5\nscreen\nkey soft2\nwait 5\n" + SAVE + "wait 800\nquit\n", folder);

			string later = ProgramRun.Play(LATER_TO_TITLE + SaveMenu(0) + "key soft1\nwait 5\nscreen\nquit\n", folder);

			Assert.Contains("1年 1月 3周", later);
			Assert.Contains("(18,288) 0015", later);
		}

		[Fact]
		public void StartAnewOverwritesTheSlotAndDeleteEmptiesIt()
		{
			string folder = ProgramRun.NewDataFolder();
			ProgramRun.Play(TO_TITLE + NewGame(0, "海风港") + "wait 800\n" + SAVE + "quit\n", folder);

			// Start anew asks before overwriting; left then select confirms, then a new name is
			// typed.
			string anew = ProgramRun.Play(LATER_TO_TITLE + SaveMenu(1) + "screen\nkey left\nkey select\nwait 5\ntext 新港\nwait 20\nscreen\nkey select\nwait 5\nkey select\nwait 5\n" + SAVE + "quit\n", folder);
			// soft2 from the save menu must go back to the slot list and not end the program.
			string back = ProgramRun.Play(TO_TITLE + "key select\nwait 5\nkey select\nwait 5\nkey soft2\nwait 5\nscreen\nquit\n", folder);
			// Delete is confirmed the same way, and the new name must no longer be listed.
			string deleted = ProgramRun.Play(TO_TITLE + SaveMenu(2) + "key left\nkey select\nwait 5\nscreen\nquit\n", folder);

			Assert.Contains("覆盖当前存档", anew);
			Assert.Contains("1年 1月 1周", anew);
			Assert.Contains("请选择存档", back);
			Assert.Contains("新港", back);
			Assert.DoesNotContain("(the program has ended)", back);
			Assert.Contains("请选择存档", deleted);
			Assert.DoesNotContain("新港", deleted);
		}
	}
}
