using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Trade.Tests
{
	/// <summary>Events, talks, news, tutorials and the game clear, played through the player.</summary>
	public class EventTests
	{
		/// <summary>From the start, a new game in slot 0 with the default name 微笑王国; the port's opening talk shows.</summary>
		private const string NEW_GAME = "wait 60\nkey soft2\nwait 5\nkey select\nwait 5\nkey select\nwait 5\ntext\nwait 20\n";

		/// <summary>Closes a talk of two pages.</summary>
		private const string CLOSE_TALK = "key select\nwait 5\nkey select\nwait 5\n";

		/// <summary>From the port, the main menu's row (0 生产, 1 材料, 2 建筑, 3 港湾, 4 系统) opened.</summary>
		private static string Menu(int row)
		{
			return "key soft1\nwait 10\n" + Repeat("key down\nwait 3\n", row) + "key select\nwait 5\n";
		}

		/// <summary>
		/// In the open build list (two columns of land buildings, then the terminals past the right
		/// column): <paramref name="down"/> rows down, <paramref name="right"/> steps right, built
		/// where the cursor lands; then back to the port.
		/// </summary>
		private static string Build(int down, int right)
		{
			return Repeat("key down\nwait 3\n", down) + Repeat("key right\nwait 3\n", right)
				+ "key select\nwait 5\nkey select\nwait 5\nkey soft2\nwait 5\n";
		}

		/// <summary>The first cargo terminal (the only terminal known at the start), with the first build's talk.</summary>
		private const string BUILD_CARGO_TERMINAL = "key soft1\nwait 10\nkey down\nwait 3\nkey down\nwait 3\nkey select\nwait 5\n"
			+ CLOSE_TALK + "key right\nwait 3\nkey right\nwait 3\nkey select\nwait 5\nkey select\nwait 5\nkey soft2\nwait 5\n";

		/// <summary>Waits, tapping a blank spot (grass) of the port now and then: a talk, news or event on top closes page by page.</summary>
		private static string WaitTapping(int times, int frames, bool screen)
		{
			return Repeat("wait " + frames + "\n" + (screen ? "screen\n" : "") + "tap 30 300\n", times);
		}

		private static string Repeat(string s, int n)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < n; i++)
			{
				sb.Append(s);
			}
			return sb.ToString();
		}

		private static int Count(string text, string part)
		{
			return Regex.Matches(text, Regex.Escape(part)).Count;
		}

		/// <summary>Sets the named MyConfig debug settings of the program before it starts.</summary>
		private static System.Action<Assembly> Config(params string[] names)
		{
			return p =>
			{
				foreach (string name in names)
				{
					p.GetType("cfg.MyConfig").GetField(name).SetValue(null, true);
				}
			};
		}

		[Fact]
		public void FirstTimeEventsTalkOnceEach()
		{
			// Opening talk (5), first build list (6), first production list (4), first research (14),
			// then both lists again. The lab opens through the game's own debug row 研究菜单 ('#'
			// with MyConfig.DEBUG_CMD): in play its plan comes from canning food three times, too
			// long a way for a test. The cargo terminal opens a route, which makes items researchable.
			string output = ProgramRun.Play(NEW_GAME + "screen\n" + CLOSE_TALK
				+ Menu(2) + "screen\n" + CLOSE_TALK + "key soft2\nwait 5\nkey soft2\nwait 5\n"
				+ Menu(0) + "screen\n" + CLOSE_TALK + "key soft2\nwait 5\nkey soft2\nwait 5\n"
				+ Menu(2) + Build(0, 2) + WaitTapping(6, 100, false)
				+ "key pound\nwait 5\n" + Repeat("key down\nwait 3\n", 9) + "key select\nwait 5\n"
				+ CLOSE_TALK + CLOSE_TALK + "key soft2\nwait 5\n"
				+ Menu(2) + Build(4, 1) + "wait 400\n"
				+ Menu(3) + "key select\nwait 5\nkey select\nwait 5\nkey select\nwait 5\nscreen\n" + CLOSE_TALK
				+ Repeat("key soft2\nwait 5\n", 3)
				+ Menu(2) + "screen\nkey soft2\nwait 5\nkey soft2\nwait 5\n"
				+ Menu(0) + "screen\nquit\n", null, null, Config("DEBUG_CMD"));

			Assert.Contains("欢迎来到新港口！", output);
			Assert.Contains("秘书", output);
			Assert.Equal(1, Count(output, "设施建好需要一点时间。"));
			Assert.Equal(1, Count(output, "这里是商品列表。"));
			Assert.Equal(1, Count(output, "研究开始了！"));
		}

		[Fact]
		public void CargoTerminalOpensTheRouteToTheFirstCountry()
		{
			string output = ProgramRun.Play(NEW_GAME + CLOSE_TALK + BUILD_CARGO_TERMINAL
				+ "wait 300\nscreen\n" + CLOSE_TALK + "screen\nkey select\nwait 5\nscreen\nquit\n");

			Assert.Contains("货运码头建好了！", output);
			Assert.Contains("老船长", output);
			Assert.Contains("我是绿森国的商人。", output);
			Assert.Contains("和微笑王国的航线开通了！", output);
		}

		[Fact]
		public void NewsComesOutWithItsMonth()
		{
			// March begins after two months (2,880 frames): the spring sale's issue.
			string output = ProgramRun.Play(NEW_GAME + CLOSE_TALK + "wait 2900\nscreen\nkey select\nwait 5\nscreen\n"
				+ "key select\nwait 5\nscreen\nquit\n");

			Assert.Contains("集装箱时代的最新刊", output);
			Assert.Contains("发售了", output);
			Assert.Contains("集装箱时代 1/1", output);
			Assert.Contains("1年 3月 1周", output);
			Assert.Contains("各地都在搞促销。", output);
		}

		private const string TUTORIAL_0 = "先在海边的空地上建造货运码头吧。";

		[Fact]
		public void TutorialShowsUntilItsTerminalIsBuilt()
		{
			// Tutorial 0 ends once the cargo terminal stands; the production tutorial, found with the
			// first commodity, shows under the talks that follow.
			string output = ProgramRun.Play(NEW_GAME + CLOSE_TALK + "wait 60\nscreen\n"
				+ BUILD_CARGO_TERMINAL + "wait 300\nscreen\n" + CLOSE_TALK + CLOSE_TALK + WaitTapping(4, 100, true) + "quit\n");

			int shown = output.IndexOf(TUTORIAL_0);
			int next = output.IndexOf("在菜单的「生产」里选择商品");
			Assert.True(shown >= 0 && shown < next, "tutorial 0 not shown first");
			Assert.Contains("提示", output);
			Assert.DoesNotContain(TUTORIAL_0, output.Substring(next));
			Assert.Equal(4, Count(output.Substring(next), "(3,4) "));
		}

		[Fact]
		public void TourShipMeetsTheVisitedCountrysEvent()
		{
			// The sea chart, passenger ships and the passenger terminal come from MyConfig.ALL_TOURS.
			// Cargo terminal (route to 绿森国), passenger terminal, passenger centre, a ship bought and
			// sent on a tour; the visit's event comes five days before it ends.
			string output = ProgramRun.Play(NEW_GAME + CLOSE_TALK
				+ "key soft1\nwait 10\nkey down\nwait 3\nkey down\nwait 3\nkey select\nwait 5\n" + CLOSE_TALK + Build(0, 3)
				+ WaitTapping(6, 100, false)
				+ Menu(2) + Build(0, 2) + WaitTapping(4, 100, false)
				+ Menu(2) + Build(5, 0) + WaitTapping(4, 100, false)
				+ Menu(3) + "key select\nwait 5\nkey select\nwait 5\nkey select\nwait 5\ntext 海鸥号\nwait 5\nkey select\nwait 5\n"
				+ "key select\nwait 5\nkey down\nwait 3\nkey select\nwait 5\nkey select\nwait 5\nscreen\nkey select\nwait 5\n"
				+ Repeat("key soft2\nwait 5\n", 4) + WaitTapping(60, 100, true) + "quit\n", null, null, Config("ALL_TOURS"));

			Assert.Contains("绿森国观光的募集", output);
			Assert.Contains("海鸥号的游客在绿森国的森林里散", output);
			Assert.Contains("绿森国商人", output);
		}

		[Fact]
		public void TwentyYearsEndTheGameAndTheHighScoreShows()
		{
			// A normal game, no debug path: MyConfig.MUCH_MONEY only starts it rich so that the score
			// is positive; the setting 高速 halves the 345,600 frames of twenty years. The clear's
			// talk closes under the taps, its score pages take the keys.
			string folder = ProgramRun.NewDataFolder();
			string output = ProgramRun.Play(NEW_GAME + CLOSE_TALK
				+ Menu(4) + "key down\nwait 3\nkey select\nwait 5\nkey down\nwait 3\nkey right\nwait 3\n"
				+ Repeat("key soft2\nwait 5\n", 3) + WaitTapping(7600, 25, false) + "screen\n"
				+ Repeat("key select\nwait 5\nscreen\n", 12) + "quit\n", folder, null, Config("MUCH_MONEY"));
			// The second start shows the lineup of the maker's other game once before the title.
			string rank = ProgramRun.Play("wait 60\nkey soft2\nwait 80\nkey select\nwait 5\nkey down\nkey select\nwait 5\nscreen\nquit\n", folder);

			Assert.Contains("21年 1月 1周", output);
			Assert.Contains("通关分数计算 A", output);
			Assert.Contains("通关分数计算 B", output);
			Match score = Regex.Match(output, "恭喜！微笑王国创下了([0-9,]+)");
			Assert.True(score.Success, "no new high score talk");
			Assert.Contains(score.Groups[1].Value, rank);
			Assert.Contains("经营者：微笑王国", rank);
		}
	}
}
