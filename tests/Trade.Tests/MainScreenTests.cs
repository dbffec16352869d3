using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Trade.Tests
{
	/// <summary>
	/// The main screen (GameForm) and the menus it opens, played through the player from a new game,
	/// each game with a server stand-in of its own (what other runs sent it changes the start).
	/// Talks and notices that events put up are closed with <see cref="Settle"/>, which does nothing
	/// harmful when none is showing. Long plays use the debug flags of MyConfig (set before the start)
	/// only where the game would take years to get there by itself.
	/// </summary>
	public class MainScreenTests
	{
		/// <summary>From the start to the port of a new game (the default country name).</summary>
		private const string NEW_GAME = "wait 120\nkey soft2\nwait 5\nkey select\nwait 5\nkey select\nwait 5\ntext\nwait 20\n";

		private const string SCREEN = "screen\n";

		private static string Keys(params string[] keys)
		{
			return string.Concat(keys.Select(k => "key " + k + "\nwait 3\n"));
		}

		private static string Wait(int frames)
		{
			return "wait " + frames + "\n";
		}

		/// <summary>
		/// Closes up to n pages of talks or notices: select turns a page; at the port it opens the main
		/// menu (or the building under the cursor) and soft2 closes that again.
		/// </summary>
		private static string Settle(int n)
		{
			return string.Concat(Enumerable.Repeat("key select\nwait 3\nkey soft2\nwait 3\n", n));
		}

		/// <summary>Lets the game run frames frames, closing what events show on the way.</summary>
		private static string Run(int frames)
		{
			StringBuilder s = new StringBuilder();
			for (int i = 0; i < frames; i += 300)
			{
				s.Append(Wait(Math.Min(300, frames - i))).Append(Settle(3));
			}
			return s.ToString();
		}

		/// <summary>
		/// Like <see cref="Run"/>, with a screen every 60 frames of play, so that no popup message (80
		/// frames) goes unseen.
		/// </summary>
		private static string Watch(int frames)
		{
			return string.Concat(Enumerable.Repeat(Wait(60) + SCREEN + Settle(2), frames / 60));
		}

		/// <summary>From the main menu: 生产, its first slot, 罐头.</summary>
		private static readonly string PRODUCE_CANS = Wait(400) + Settle(3)
			+ Keys("soft1", "select", "select", "select", "select", "select", "soft2", "soft2");

		/// <summary>
		/// The first build of a game (its two-page talk) of the cargo terminal, the terminal entry
		/// terminalIndex of the 码头 tab; then the route to 绿森国 opens with its talks.
		/// </summary>
		private static string CargoTerminal(int terminalIndex)
		{
			return Keys("soft1", "down", "down", "select", "select", "select", "right", "right")
				+ string.Concat(Enumerable.Repeat(Keys("right"), terminalIndex))
				+ Keys("select", "select", "soft2") + Wait(400) + Settle(6);
		}

		/// <summary>Cans made, the cargo terminal, the laboratory (found after three cans) built.</summary>
		private static readonly string LABORATORY = PRODUCE_CANS + CargoTerminal(0) + Run(1800)
			+ Keys("soft1", "down", "down", "select", "down", "down", "down", "down", "right", "select", "select", "soft2") + Run(300);

		/// <summary>港湾 - 研究 - 海图 (the fourth entry) - 是.</summary>
		private static readonly string RESEARCH_CHART = Keys("soft1", "down", "down", "down", "select", "select", "down", "down", "down", "select", "select");

		/// <summary>港湾 - 船舶 - the first slot - buy the page-th ship on sale, named name.</summary>
		private static string BuyShip(int page, string name)
		{
			return Keys("soft1", "down", "down", "down", "select", "select", "select")
				+ string.Concat(Enumerable.Repeat(Keys("right"), page))
				+ Keys("select") + "text " + name + "\nwait 5\n" + Keys("select");
		}

		/// <summary>
		/// MUCH_MONEY, ALL_TOURS: the cargo terminal (the route to 绿森国), the passenger centre, the
		/// passenger terminal and a small passenger ship, its details open.
		/// </summary>
		private static readonly string PASSENGER_SHIP = CargoTerminal(1)
			+ Keys("soft1", "down", "down", "select", "down", "down", "down", "down", "down", "select", "select", "soft2")
			+ Keys("soft1", "down", "down", "select", "right", "right", "select", "select", "soft2") + Run(100)
			+ BuyShip(0, "海鸥号") + Keys("select");

		/// <summary>The ship's auto tour set to 绿森国, then four months of play.</summary>
		private static readonly string AUTO_TOUR = PASSENGER_SHIP
			+ Keys("select", "left", "down", "select", "select", "down", "select") + SCREEN
			+ Keys("soft2", "soft2", "soft2", "soft2") + Run(6000);

		private static string Play(string script, params string[] flags)
		{
			return ProgramRun.Play(NEW_GAME + Settle(3) + script + "quit\n", null, ProgramRun.StartServer(106), program =>
			{
				foreach (string flag in flags)
				{
					program.GetType("cfg.MyConfig").GetField(flag).SetValue(null, true);
				}
			});
		}

		/// <summary>The screens the output holds, each as its texts (x, y, text) top to bottom.</summary>
		private static List<List<(int x, int y, string text)>> Screens(string output)
		{
			List<List<(int, int, string)>> screens = new List<List<(int, int, string)>>();
			List<(int, int, string)> current = null;
			bool touches = true;
			foreach (string line in output.Split('\n'))
			{
				Match m = Regex.Match(line.TrimEnd('\r'), @"^  \((-?\d+),(-?\d+)\) (.*)$");
				if (m.Success)
				{
					if (touches)
					{
						current = new List<(int, int, string)>();
						screens.Add(current);
						touches = false;
					}
					current.Add((int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), m.Groups[3].Value));
				}
				else if (line.StartsWith("  touch "))
				{
					touches = true;
				}
			}
			return screens;
		}

		private static List<(int x, int y, string text)> Last(string output)
		{
			return Screens(output).Last();
		}

		/// <summary>The texts of a screen on the line of the first text equal to text, left to right.</summary>
		private static string Row(List<(int x, int y, string text)> screen, string text)
		{
			int y = screen.First(t => t.text == text).y;
			return string.Join(" ", screen.Where(t => t.y == y).OrderBy(t => t.x).Select(t => t.text));
		}

		private static bool Shows(List<(int x, int y, string text)> screen, string text)
		{
			return screen.Any(t => t.text.Contains(text));
		}

		// ------------------------------------------------------------------------------ the port

		[Fact]
		public void WeeksPassAndOrderedWoodIsShippedInAndCarriedToTheStore()
		{
			string output = Play(SCREEN + Keys("down") + SCREEN + CargoTerminal(0)
				+ Keys("soft1", "down", "select", "down", "select", "down", "select", "right", "right", "right", "select", "select", "soft2", "soft2", "soft2")
				+ Watch(1500) + Keys("soft1", "down") + SCREEN);

			List<List<(int x, int y, string text)>> screens = Screens(output);
			Assert.True(Shows(screens[0], "1年 1月 1周") && Shows(screens[0], "30,000Ｇ"));
			Assert.True(Shows(screens[1], "道路(4,11)"), "the down key moves the cursor");
			Assert.Contains("绿森国的小型货船到达", output);
			List<(int x, int y, string text)> menu = screens.Last();
			Assert.False(Shows(menu, "1年 1月 1周"), "weeks have passed");
			Assert.StartsWith("木材 4个", Row(menu, "木材"));
		}

		[Fact]
		public void MainMenuOpensItsListsAndMenusAndCloses()
		{
			string output = Play(Keys("soft1") + SCREEN + Keys("down", "select") + SCREEN + Keys("soft2") + SCREEN
				+ Keys("soft1", "down", "down", "down", "select") + SCREEN + Keys("soft2", "soft1", "down", "down", "down", "down", "select")
				+ SCREEN + Keys("soft2", "soft1", "soft1") + SCREEN);

			List<List<(int x, int y, string text)>> s = Screens(output);
			foreach (string entry in new[] { "生产", "材料", "建筑", "港湾", "系统" })
			{
				Assert.True(Shows(s[0], entry), entry);
			}
			Assert.True(Shows(s[1], "所持") && Row(s[1], "食材").StartsWith("食材 0个"), "the material list");
			Assert.True(!Shows(s[2], "生产") && Shows(s[2], "菜单"), "closed: back to the port");
			Assert.True(Shows(s[3], "情报") && !Shows(s[3], "研究"), "the port menu");
			Assert.True(Shows(s[4], "变更设置") && Shows(s[4], "结束游戏"), "the system menu");
			Assert.True(Shows(s[5], "游戏保存完毕"), "soft1 saves");
		}

		// ------------------------------------------------------------------------------ building

		[Fact]
		public void FacilitiesAndTerminalsAreBuiltAndPaidForUntilTheMoneyRunsOut()
		{
			string factory = Keys("soft1", "down", "down", "select", "down", "down", "down", "right", "select");
			string output = Play(Keys("soft1", "down", "down", "select", "select", "select", "right", "right", "select", "select") + SCREEN
				+ Keys("soft2") + factory + Keys("select") + SCREEN + Keys("left", "select", "up", "select", "up", "select")
				+ SCREEN + factory + SCREEN);

			List<List<(int x, int y, string text)>> s = Screens(output);
			Assert.True(Shows(s[0], "25,000Ｇ") && Shows(s[0], "-5,000Ｇ"), "the cargo terminal is paid");
			Assert.True(Shows(s[1], "19,000Ｇ") && Shows(s[1], "建造『工厂』 6,000Ｇ"), "a factory is paid");
			Assert.True(Shows(s[2], "1,000Ｇ") && Shows(s[2], "菜单"), "after the fourth factory the build mode ends");
			Assert.True(Shows(s[3], "资金不够"), "a fifth factory is refused");
			Assert.True(Shows(s[3], "1,000Ｇ"));
		}

		[Fact]
		public void DemolishingRemovesTheBuildingUnderTheCursorForItsCost()
		{
			string output = Play(Keys("soft1", "down", "down", "select", "select", "select", "right", "select") + SCREEN
				+ Keys("select") + SCREEN + Keys("soft2") + SCREEN);

			List<List<(int x, int y, string text)>> s = Screens(output);
			Assert.True(Shows(s[0], "拆除『道路』 10Ｇ (3,10)"));
			Assert.True(Shows(s[1], "29,990Ｇ") && Shows(s[1], "空地(3,10) 不能拆除"));
			Assert.True(Shows(s[2], "空地(3,10)") && Shows(s[2], "菜单"), "back to the port");
		}

		[Fact]
		public void SelectingAStoreShowsItsInfoAndItsContents()
		{
			// Cans made on the way are goods: the material store counts only its materials.
			string output = Play(PRODUCE_CANS + Run(1500) + Keys("up", "up", "up", "up", "select") + SCREEN + Keys("select") + SCREEN);

			List<List<(int x, int y, string text)>> s = Screens(output);
			Assert.True(Shows(s[0], "建筑情报") && Shows(s[0], "原料仓库"));
			Assert.Equal("维持费 20Ｇ", Row(s[0], "维持费"));
			Assert.Equal("总数 37/200", Row(s[0], "总数"));
			Assert.Equal("食材 37个", Row(s[1], "食材"));
		}

		// ------------------------------------------------------------------------------ production and materials

		[Fact]
		public void AProductionSlotTakesACommodityAndIsSwitchedOff()
		{
			// In the first week: a new game has already checked which commodities are found.
			string output = Play(Keys("soft1", "select", "select", "select", "select") + SCREEN
				+ Keys("select") + SCREEN + Keys("soft1") + SCREEN);

			List<List<(int x, int y, string text)>> s = Screens(output);
			Assert.True(Shows(s[0], "商品的选择") && Shows(s[0], "[解除商品的交易]"));
			Assert.StartsWith("罐头 250Ｇ", Row(s[0], "罐头"));
			Assert.True(Shows(s[1], "罐头") && Shows(s[1], "ON"), "the slot produces cans");
			Assert.True(Shows(s[2], "罐头") && Shows(s[2], "OFF"), "soft1 switches it off");
		}

		[Fact]
		public void MaterialsAreSoldRefusedWithoutARouteImportedAndAutoImported()
		{
			string material = Keys("soft1", "down", "select", "select");
			string output = Play(Run(1500) + material + Keys("down", "down", "select", "right", "right", "right") + SCREEN + Keys("select") + SCREEN
				+ Keys("select", "up", "select") + SCREEN + Keys("select", "soft2", "soft2", "soft2") + CargoTerminal(0)
				+ material + Keys("right", "down", "select", "right", "right", "right", "select") + SCREEN
				+ Keys("select", "up", "select", "left", "down", "down", "down", "select") + SCREEN + Keys("soft2", "soft2", "soft2")
				+ Watch(600));

			List<List<(int x, int y, string text)>> s = Screens(output);
			Assert.EndsWith("/30 个", Row(s[0], "出售数"));
			Assert.Contains("26/200", Row(s[0], "材料仓库"));
			Assert.True(Shows(s[1], "食材出售了4个，") && Shows(s[1], "得到了32Ｇ。"), "four of the farms' 食材 sold");
			Assert.True(Shows(s[2], "和进口国『椰子岛』之间"), "no route to 椰子岛: import refused");
			Assert.True(Shows(s[3], "下单订了木材。"), "wood ordered from 绿森国");
			Assert.StartsWith("搬运 4个", Row(s[3], "搬运"));
			Assert.Contains("自动进口 ON", Row(s[4], "自动进口"));
			Assert.Contains("向绿森国订了木材", output);
		}

		// ------------------------------------------------------------------------------ the fleet

		[Fact]
		public void AShipIsBoughtNamedShownAndScrapped()
		{
			string output = Play(BuyShip(0, "海鸥号") + SCREEN + Keys("select") + SCREEN + Keys("down", "down", "select") + SCREEN
				+ Keys("select", "select") + SCREEN, "MUCH_MONEY", "ALL_SALE_SHIPS");

			List<List<(int x, int y, string text)>> s = Screens(output);
			Assert.Equal("No1 海鸥号 旅客船", Row(s[0], "海鸥号"));
			Assert.True(Shows(s[0], "99,991,999Ｇ"), "8,000 paid");
			Assert.True(Shows(s[1], "船舶情报 1/1") && Row(s[1], "维持费").StartsWith("维持费 150"));
			Assert.True(Shows(s[2], "放弃海鸥号"));
			Assert.False(Shows(s[3], "海鸥号"), "the slot is empty again");
			Assert.Equal("1 ------", Row(s[3], "1"));
		}

		[Fact]
		public void APassengerShipToursAndAnAutoTourRaisesFriendship()
		{
			string output = Play(PASSENGER_SHIP + Keys("down", "select", "select") + SCREEN + Keys("select", "soft2", "soft2", "soft2")
				+ Watch(600), "MUCH_MONEY", "ALL_TOURS");
			string auto = Play(AUTO_TOUR + Keys("0") + "tap 55 95\nwait 5\n" + SCREEN, "MUCH_MONEY", "ALL_TOURS");

			Assert.True(Shows(Screens(output)[0], "准备离港前往绿森国"));
			Assert.Contains("客船出发了！", output);
			Assert.True(Shows(Screens(auto)[0], "定期观光"), "auto tour set");
			Assert.Matches("绿森国 友好度[1-9]", string.Join("\n", Last(auto).Select(t => t.text)));
		}

		[Fact]
		public void AShipsMenuStartsATour()
		{
			// The cursor on the ship waiting in the anchorage (12,1): its menu, 观光, the first country.
			string output = Play(PASSENGER_SHIP + Keys("soft2", "soft2", "soft2") + Run(300) + Keys("right", "right", "right", "right")
				+ Keys("up", "up", "up", "up", "up", "up", "select", "select") + SCREEN + Keys("select") + SCREEN + Keys("select") + Watch(600),
				"MUCH_MONEY", "ALL_TOURS");

			List<List<(int x, int y, string text)>> s = Screens(output);
			Assert.True(Shows(s[0], "选择观光地"));
			Assert.True(Shows(s[1], "绿森国观光的募集"), "the tour's notice");
			Assert.Contains("海鸥号出发去绿森国", output);
		}

		[Fact]
		public void AWarshipBeatsThePiratesAndTheRouteOpens()
		{
			string navy = CargoTerminal(1)
				+ Keys("soft1", "down", "down", "select", "right", "right", "right", "down", "select", "select", "soft2")
				+ Keys("soft1", "down", "down", "select", "down", "down", "down", "down", "down", "down", "down", "down", "select", "select", "soft2")
				+ Run(400) + BuyShip(5, "雷霆号") + Keys("soft2", "soft2", "soft2") + Run(3600);
			string attack = Keys("soft1", "down", "down", "down", "select", "select", "select", "down", "select")
				+ "tap 104 78\nwait 3\n" + SCREEN + Keys("select", "select", "soft2", "soft2", "soft2", "soft2");
			string output = Play(navy + attack + Watch(3000),
				"MUCH_MONEY", "ALL_BUILD_CHIPS", "ALL_BUILD_TERMINALS", "ALL_SALE_SHIPS");

			Assert.True(Shows(Screens(output)[0], "为消灭海盗木筏"), "the pirate raft is picked on the map");
			Assert.Contains("开战了！", output);
			Assert.Contains("消灭了『海盗木筏』", output);
			Assert.Contains("和铁岩国的航线开通了！", output);
		}

		[Fact]
		public void FriendshipFromToursUpgradesATradePartner()
		{
			string output = Play(AUTO_TOUR + Keys("0") + "tap 55 95\nwait 5\n" + Keys("down", "down", "select", "select", "select")
				+ SCREEN + Keys("select") + SCREEN + Keys("select", "soft2") + SCREEN, "MUCH_MONEY", "ALL_TOURS");

			List<List<(int x, int y, string text)>> s = Screens(output);
			Assert.True(Shows(s[1], "绿森国的交易情报"));
			Assert.Equal("事业内容 地方船运", Row(s[1], "事业内容"));
			Assert.True(Shows(s[2], "事业升级") && Shows(s[2], "中坚海运"));
			Assert.Equal("事业内容 中坚海运", Row(s[3], "事业内容"));
		}

		// ------------------------------------------------------------------------------ research and the sea chart

		[Fact]
		public void ResearchRunsInTheLaboratoryAndFindsTheSeaChart()
		{
			string output = Play(LABORATORY + RESEARCH_CHART + Settle(3) + Keys("soft1", "down", "down", "down", "select") + SCREEN
				+ Keys("soft2", "soft2") + Run(3000) + SCREEN);

			List<List<(int x, int y, string text)>> s = Screens(output);
			Assert.Contains("开始研究！", output);
			Assert.Matches("海图的研究 [0-9]+%", string.Join("\n", s[0].Select(t => t.text)));
			Assert.Contains(s[1], t => t.text == "海图");
			Assert.True(Shows(s[1], "菜单"), "the sea chart button beside the menu once the research is done");
		}

		[Fact]
		public void TheSeaChartOpensOnceFoundAndAChosenCountryShowsItsMenu()
		{
			string closed = Play(Keys("0") + SCREEN);
			string output = Play(Keys("0") + SCREEN + "tap 55 95\nwait 5\n" + SCREEN + Keys("soft2", "soft2") + SCREEN, "ALL_TOURS");

			Assert.True(Shows(Last(closed), "研究了『海图』之后"), "not yet found: refused");
			List<List<(int x, int y, string text)>> s = Screens(output);
			Assert.True(Shows(s[0], "海图：选择国家或敌人") && Shows(s[0], "铁岩国") && Shows(s[0], "椰子岛"));
			Assert.True(Shows(s[1], "进口") && Shows(s[1], "观光") && Shows(s[1], "交易"), "the country's menu");
			Assert.True(Shows(s[1], "绿森国 航线未开通"));
			Assert.False(Shows(s[2], "海图：选择国家或敌人"), "back to the port");
		}

		// ------------------------------------------------------------------------------ port info, settings, system

		[Fact]
		public void PortInfoListsTheUpkeepThatIsPaidEachMonth()
		{
			string output = Play(Keys("soft1", "down", "down", "down", "select", "select") + SCREEN + Keys("select") + SCREEN
				+ Keys("soft2", "soft2", "soft2", "soft2") + Wait(1450) + SCREEN);

			List<List<(int x, int y, string text)>> s = Screens(output);
			Assert.Equal("维持费 330Ｇ/月", Row(s[0], "维持费"));
			Assert.True(Shows(s[1], "维持费的详情"));
			Assert.Equal("货物中心 60Ｇ", Row(s[1], "货物中心"));
			Assert.Equal("合计 330Ｇ", Row(s[1], "合计"));
			Assert.True(Shows(s[2], "扣掉了维持费 330Ｇ") && Shows(s[2], "29,670Ｇ"));
		}

		[Fact]
		public void SettingsChangeGraphicsSpeedAndVolumes()
		{
			Assembly program = null;
			string script = NEW_GAME + Settle(3) + Keys("soft1", "up", "select", "down", "select") + SCREEN
				+ Keys("right", "down", "right", "down", "left", "left", "left", "down", "right", "soft2") + Wait(180) + SCREEN + "quit\n";
			string output = ProgramRun.Play(script, null, ProgramRun.StartServer(106), p => program = p);

			Assert.True(Shows(Screens(output)[0], "画质优先") && Shows(Screens(output)[0], "音效"));
			Assert.True(Shows(Last(output), "1年 1月 2周"), "high speed: a week in 180 frames");
			object apdat = program.GetType("main.AppData").GetMethod("GetInstance").Invoke(null, null);
			object sys = apdat.GetType().GetField("sysSave_").GetValue(apdat);
			int[] ints = (int[])sys.GetType().GetField("ints").GetValue(sys);
			Assert.Equal(new[] { 1, 1, 0, 4 }, new[] { ints[15], ints[3], ints[4], ints[5] });
		}

		[Fact]
		public void TheManualTurnsItsPagesToTheCredits()
		{
			string output = Play(Keys("soft1", "up", "select", "down", "down", "select") + SCREEN + Keys("right") + SCREEN
				+ Keys("left", "left") + SCREEN + Keys("select") + SCREEN);

			List<List<(int x, int y, string text)>> s = Screens(output);
			Assert.True(Shows(s[0], "游戏玩法 1/10"));
			Assert.True(Shows(s[1], "游戏玩法 2/10"));
			Assert.True(Shows(s[2], "游戏玩法 10/10") && Shows(s[2], "(C)开罗游戏"));
			Assert.True(Shows(s[3], "游戏玩法 1/10"), "select turns the page too");
		}

		[Fact]
		public void QuitFromTheSystemMenuAsksAndEnds()
		{
			string output = Play(Keys("soft1", "up", "select", "up", "select") + SCREEN + Keys("left", "select") + Wait(5));

			Assert.True(Shows(Last(output), "结束游戏") && Shows(Last(output), "是"));
			Assert.Contains("(the program has ended)", output);
		}
	}
}
