using System;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

namespace Trade.Tests
{
	/// <summary>
	/// The debug form of the main screen, the title's hidden commands and the pad modes, played
	/// through the player. The debug settings are turned on in the program's own copy only.
	/// </summary>
	public class DebugTests
	{
		private const string TO_TITLE = "wait 60\nkey soft2\nwait 5\n";

		/// <summary>From the start, a new game, its opening talk closed: the port.</summary>
		private const string TO_PORT = TO_TITLE + "key select\nwait 5\nkey select\nwait 5\ntext\nwait 20\nkey select\nwait 5\nkey select\nwait 5\n";

		/// <summary>From the port, the main menu's save, back to the port.</summary>
		private const string SAVE = "key soft1\nwait 10\nkey soft1\nwait 3\nkey select\nwait 5\nkey soft2\nwait 5\n";

		/// <summary>The second start's lineup of the maker's games closed (it shows once).</summary>
		private const string LINEUP = "wait 50\nkey select\nwait 5\n";

		/// <summary>From the title, slot 0's save menu and continue.</summary>
		private const string CONTINUE = "key select\nwait 5\nkey select\nwait 5\nkey select\nwait 10\n";

		/// <summary>The main screen's debug setting (MyConfig.DEBUG_CMD) on.</summary>
		private static void DebugCmd(Assembly program)
		{
			program.GetType("cfg.MyConfig").GetField("DEBUG_CMD").SetValue(null, true);
		}

		/// <summary>The title's developer setting (Config.DEBUG_CMD_DEV) on.</summary>
		private static void DebugCmdDev(Assembly program)
		{
			program.GetType("kairo.common.cfg.Config").GetField("DEBUG_CMD_DEV").SetValue(null, true);
		}

		/// <summary>A new game, the debug form opened on '#', row <paramref name="row"/> chosen, then the keys.</summary>
		private static string Debug(int row, string keys)
		{
			string rows = "";
			for (int i = 0; i < row; i++)
			{
				rows += "key down\n";
			}
			return ProgramRun.Play(TO_PORT + "key pound\nwait 3\n" + rows + keys + "quit\n", null, null, DebugCmd);
		}

		/// <summary>'#' held more than 40 frames: the title's send setting armed.</summary>
		private static string HoldPound()
		{
			StringBuilder keys = new StringBuilder();
			for (int i = 0; i < 45; i++)
			{
				keys.Append("key pound\n");
			}
			return keys.ToString();
		}

		/// <summary>A server stand-in of this test on a free port, and its address.</summary>
		private static server.GameServer StartServer(out string address)
		{
			server.GameServer started;
			address = ProgramRun.StartServer(106, out started);
			return started;
		}

		[Fact]
		public void PoundOpensTheDebugFormOnlyWithTheSettingAndFundsMoveByThousands()
		{
			string off = ProgramRun.Play(TO_PORT + "key pound\nwait 3\nscreen\nquit\n");
			// The keys, then a tap on the row's right arrow (over the row's own area).
			string on = Debug(0, "key right\nkey right\nwait 2\nkey left\nwait 2\ntap 218 37\nwait 2\nscreen\n");

			Assert.DoesNotContain("资金", off);
			Assert.Contains("LTﾁｪｯｸ ﾎﾟｯﾌﾟｱｯﾌﾟ", on);
			Assert.Contains("32,000 Ｇ", on);
		}

		[Fact]
		public void UnlockRowsOpenBuildingsCommoditiesAndShips()
		{
			const string MENU = "key soft2\nwait 3\nkey soft1\nwait 5\n";
			string buildings = Debug(1, "key select\nwait 2\n" + MENU + "key down\nkey down\nkey select\nwait 5\nkey select\nwait 5\nkey select\nwait 5\nkey right\nwait 3\nkey right\nwait 3\nscreen\n");
			string commodities = Debug(2, "key select\nwait 2\n" + MENU + "key select\nwait 5\nkey select\nwait 5\nkey select\nwait 5\nkey select\nwait 5\nscreen\n");
			string ships = Debug(3, "key select\nwait 2\n" + MENU + "key down\nkey down\nkey down\nkey select\nwait 5\nkey select\nwait 5\nkey select\nwait 5\nscreen\n");

			Assert.Contains("客运码头", buildings);
			Assert.Contains("汽车", commodities);
			Assert.Contains("船的购买 1/3", ships);
		}

		[Fact]
		public void MaterialRowsChangeTheStocks()
		{
			string output = Debug(4, "key right\nkey right\nwait 2\nkey down\nkey right\nwait 2\nkey left\nkey left\nwait 2\nscreen\nkey soft2\nwait 3\nkey soft1\nwait 5\nscreen\n");

			Assert.Contains("(130,80) 2", output);
			Assert.Contains("(130,94) 0", output);
			Assert.Contains("(18,288) 0002", output);
		}

		[Fact]
		public void ResearchRowOpensTheLaboratory()
		{
			Assert.Contains("研究所可以建造了！", Debug(9, "key select\nwait 5\nscreen\n"));
		}

		[Fact]
		public void SeaChartRowDevelopsTheChart()
		{
			string output = Debug(10, "key select\nwait 5\nscreen\n");

			Assert.Contains("(176,4) 海图", output);
			Assert.Contains("『小型客船』可以购买了", output);
		}

		[Fact]
		public void GameClearRowEndsTheGame()
		{
			Assert.Contains("微笑王国的经营到此结束了。", Debug(11, "key select\nwait 5\nscreen\n"));
		}

		[Fact]
		public void TutorialRowQueuesAndDropsTutorialsAndLeavesTheGamesQueue()
		{
			string output = Debug(12, "wait 2\nscreen\nkey select\nwait 10\nkey right\nkey select\nwait 10\nscreen\nkey select\nwait 10\nscreen\nkey soft2\nwait 5\nscreen\n");
			string[] screens = output.Split("(212,347) 返回");

			Assert.DoesNotContain("先在海边", screens[0]);
			Assert.Contains("(214,4) 1/2", screens[1]);
			Assert.DoesNotContain("(214,4) 1/2", screens[2]);
			Assert.Contains("先在海边", screens[2]);
			Assert.Contains("先在海边", screens[3]);
		}

		[Fact]
		public void SpeechBubblePageShowsTheBubbles()
		{
			string output = Debug(13, "key select\nwait 2\nkey right\nkey down\nkey right\nkey select\nwait 2\nscreen\nkey down\nkey select\nwait 2\nscreen\n");

			Assert.Contains("(70,24) 2/9", output);
			Assert.Contains("进口了0个", output);
			Assert.Contains("开炮！", output);
			Assert.Contains("预计拆毁地", output);
			Assert.Contains("(130,206) 移动至确认页面", output);
		}

		[Fact]
		public void TalkNewsAndPopupRowsShowTheirPreviews()
		{
			string talk = Debug(14, "key right\nkey select\nwait 5\nscreen\n");
			string news = Debug(15, "key right\nkey select\nwait 5\nscreen\nkey select\nwait 5\nscreen\n");
			string popup = Debug(16, "key right\nkey right\nkey select\nwait 3\nscreen\n");

			Assert.Contains("恭喜！创下了", talk);
			Assert.Contains("集装箱时代的最新刊", news);
			Assert.Contains("各国都在过夏日祭。", news);
			Assert.Contains("可生产的商品增加了", popup);
		}

		[Fact]
		public void TitleResetWipesTheDataAndBootDownloadsAgain()
		{
			string folder = ProgramRun.NewDataFolder();
			string confirmed = ProgramRun.Play(TO_TITLE + HoldPound() + "wait 2\nscreen\nkey star\nanswer 1\nwait 60\nscreen\nquit\n", folder);
			string debug = ProgramRun.Play(TO_TITLE + "key pound\nwait 100\nscreen\nquit\n", folder, ProgramRun.NoServer(), DebugCmdDev);

			Assert.Contains("(2,2) ☆", confirmed);
			Assert.Contains("[dialog] 数据重新下载", confirmed);
			Assert.Contains("最高分", confirmed.Substring(confirmed.IndexOf("数据重新下载")));
			Assert.Contains("无法连接到服务器。", debug);
			Assert.Empty(Directory.GetFiles(Path.Combine(folder, "rms1")));
		}

		[Fact]
		public void ArmedTitleSendsTheSaveToSupportOnKeyZero()
		{
			string address;
			server.GameServer server = StartServer(out address);
			ProgramRun.Play(TO_TITLE + "key select\nwait 2\nkey 0\nwait 2\nkey soft2\nwait 2\n" + HoldPound() + "key select\nwait 2\nkey 0\nwait 2\nquit\n", null, address);
			server.Stop();

			Assert.Single(server.Received);
			Assert.Contains("发送给玩家", Encoding.UTF8.GetString(server.Received[0]));
		}

		[Fact]
		public void StarFetchesSaveBinIntoTheSlot()
		{
			string address;
			server.GameServer server = StartServer(out address);
			string other = ProgramRun.NewDataFolder();
			ProgramRun.Play(TO_PORT + "wait 800\n" + SAVE + "quit\n", other, address);
			server.SaveBin = File.ReadAllBytes(Path.Combine(other, "rms0", "1.rec"));
			string folder = ProgramRun.NewDataFolder();
			ProgramRun.Play(TO_PORT + SAVE + "quit\n", folder, address);
			string output = ProgramRun.Play(TO_TITLE + LINEUP + "key star\nanswer 1\nwait 2\n" + CONTINUE + "screen\nquit\n", folder, address, DebugCmdDev);
			server.Stop();

			Assert.Contains("存档覆盖完成", output);
			Assert.Contains("1年 1月 3周", output);
		}

		/// <summary>
		/// The title with the pad mode of the system save set first: sysSave_.ints[18], at byte 80
		/// of record 0 (no command of the game sets it).
		/// </summary>
		private static string TitleInPadMode(string folder, int mode, string keys)
		{
			string file = Path.Combine(folder, "rms0", "0.rec");
			byte[] sys = File.ReadAllBytes(file);
			sys[83] = (byte)mode;
			File.WriteAllBytes(file, sys);
			return ProgramRun.Play(TO_TITLE + keys + "screen\nquit\n", folder);
		}

		[Fact]
		public void PadModeSetsTheViewHeightAndTheSoftLabels()
		{
			string folder = ProgramRun.NewDataFolder();
			string plain = ProgramRun.Play(TO_TITLE + "screen\nquit\n", folder);
			string full = TitleInPadMode(folder, 0, LINEUP);
			string none = TitleInPadMode(folder, 2, "");

			Assert.Contains("(212,347) 结束", plain);
			Assert.Contains("(212,275) 结束", full);
			Assert.Contains("最高分", none);
			Assert.DoesNotContain("结束", none);
		}
	}
}
