using System;
using System.Reflection;
using Xunit;

namespace Trade.Tests
{
	/// <summary>
	/// The online part, played through the player: the start-up service, friends, the ranking,
	/// the lineup, the banners and the billing deliveries. Players that meet share one server.
	/// </summary>
	public class OnlineTests
	{
		/// <summary>Frames enough for the boot (the friend name entry then waits at the title).</summary>
		private const string BOOT = "wait 300\n";

		/// <summary>The end of a run: frames enough for the work under way to end while this run's settings hold.</summary>
		private const string QUIT = "wait 200\nquit\n";

		/// <summary>From the start to the title: the friend name entry is closed unanswered.</summary>
		private const string SKIP_NAME = BOOT + "key soft2\nwait 20\n";

		/// <summary>From the title, a new game in slot 0.</summary>
		private const string NEW_GAME = "key select\nwait 5\nkey select\nwait 5\ntext 海港\nwait 20\n";

		/// <summary>The friend name entry at the start answered with the name: the title follows.</summary>
		private static string Name(string name)
		{
			return BOOT + "key select\ntext " + name + "\nkey down\nkey select\nwait 100\n";
		}

		/// <summary>The friend banner (the first the title shows) tapped: the friend list opens, with the about page on it.</summary>
		private const string LIST = "tap 120 400\nwait 20\n";

		/// <summary>From the friend list (about page closed), the search for the id and the application.</summary>
		private static string Apply(string id)
		{
			return "key select\nwait 5\nkey select\ntext " + id + "\nkey down\nkey select\nwait 100\nkey select\nwait 100\n";
		}

		/// <summary>A first start that names the player "name" and applies to the player "id".</summary>
		private static string NameAndApply(string name, string id)
		{
			return Name(name) + LIST + "key soft2\nwait 5\n" + Apply(id) + "screen\n" + QUIT;
		}

		/// <summary>A public field of a singleton of the program.</summary>
		private static object Field(Assembly program, string type, string field)
		{
			Type t = program.GetType(type);
			return t.GetField(field).GetValue(t.GetMethod("GetInstance", Type.EmptyTypes).Invoke(null, null));
		}

		/// <summary>The tickets of the game being played.</summary>
		private static int Tickets(Assembly program)
		{
			object save = Field(program, "main.AppData", "save_");
			return ((int[])save.GetType().GetField("ints").GetValue(save))[32];
		}

		/// <summary>Grants the products at the program's own store before it starts.</summary>
		private static Action<Assembly> Grant(params string[] products)
		{
			return p =>
			{
				foreach (string product in products)
				{
					p.GetType("store.AppStore").GetMethod("GrantForTest").Invoke(null, new object[] { product });
				}
			};
		}

		[Fact]
		public void StartupAsksForTheFriendNameUntilOneIsGiven()
		{
			string folder = ProgramRun.NewDataFolder();

			string first = ProgramRun.Play(BOOT + "screen\nkey soft2\nwait 20\nscreen\n" + QUIT, folder);
			string second = ProgramRun.Play(BOOT + "screen\nkey soft2\nwait 100\nkey select\nwait 20\n" + QUIT, folder);

			Assert.Contains("请输入你的昵称", first);
			Assert.Contains("(4,347) 网站", first);
			Assert.Contains("请输入你的昵称", second);
		}

		[Fact]
		public void NamedPlayerOpensTheFriendListFromTheFriendBanner()
		{
			string server = ProgramRun.StartServer(106);
			string folder = ProgramRun.NewDataFolder();
			ProgramRun.Play(Name("船长甲") + QUIT, folder, server);

			string later = ProgramRun.Play(BOOT + "key select\nwait 5\n" + LIST + "screen\n" + QUIT, folder, server);

			Assert.DoesNotContain("请输入你的昵称", later);
			Assert.Contains("(14,61) 船长甲", later);
		}

		[Fact]
		public void EmptyNameIsRefusedAndTheNameAndRenameShowInTheList()
		{
			string output = ProgramRun.Play(BOOT + "key down\nkey select\nwait 5\nscreen\nkey select\nwait 5\nkey up\n"
				+ "key select\ntext 船长甲\nkey down\nkey select\nwait 100\n" + LIST + "key soft2\nwait 5\nscreen\n"
				+ "key soft1\nwait 5\nkey select\ntext 新船长\nkey down\nkey select\nwait 100\nscreen\n" + QUIT);

			Assert.Contains("请输入昵称", output);
			Assert.Contains("(14,61) 船长甲", output);
			Assert.Contains("(14,61) 新船长", output);
		}

		[Fact]
		public void SearchAppliesToAPlayerAndAnUnknownIdShowsTheErrorMessage()
		{
			string server = ProgramRun.StartServer(106);
			ProgramRun.Play(SKIP_NAME + QUIT, null, server);

			string output = ProgramRun.Play(Name("船长乙") + LIST + "key soft2\nwait 5\n" + Apply("10000001") + "screen\n"
				+ "key right\nkey select\nwait 5\nkey up\nkey select\ntext 99999999\nkey down\nkey select\nwait 100\nscreen\n" + QUIT, null, server);

			Assert.Contains("已申请。", output);
			Assert.Contains("没有找到ID为99999999的", output);
			Assert.Contains("请确认好友ID", output);
		}

		[Fact]
		public void ApplicationsAreApprovedAndRefusedAndAFriendIsDeleted()
		{
			string server = ProgramRun.StartServer(106);
			string a = ProgramRun.NewDataFolder();
			ProgramRun.Play(SKIP_NAME + QUIT, a, server);
			ProgramRun.Play(NameAndApply("船长乙", "10000001"), null, server);
			ProgramRun.Play(NameAndApply("船长丙", "10000001"), null, server);

			// The second start: the name, then the lineup over the title; the friend banner opens the
			// list (each application once), the about page over it. The first application (乙) is
			// refused, the next (丙) approved, and then deleted.
			string output = ProgramRun.Play(Name("船长甲") + "wait 100\nkey select\nwait 5\n" + LIST + "key select\nwait 5\nscreen\n"
				+ "key up\nkey up\nkey select\nwait 5\nkey right\nkey select\nwait 5\nkey select\nwait 100\nscreen\n"
				+ "key left\nkey select\nwait 100\nscreen\nkey select\nwait 100\nscreen\n"
				+ "key up\nkey up\nkey up\nkey up\nkey select\nwait 5\nkey select\nwait 5\nkey select\nwait 100\nscreen\n" + QUIT, a, server);

			string[] screens = output.Split("(14,61) 船长甲");
			Assert.Contains("(29,227) 船长乙", screens[1]);
			Assert.Contains("发来的申请。", screens[1]);
			Assert.Contains("其他1件", screens[1]);
			Assert.Contains("(99,145) 船长丙", screens[2]);
			Assert.Contains("已经通过了。", screens[3]);
			Assert.Contains("(29,107) 船长丙", screens[4]);
			Assert.DoesNotContain("船长乙", screens[4]);
			Assert.DoesNotContain("船长丙", screens[5]);
		}

		[Fact]
		public void AboutPageShowsFirstAndTheInviteMailCarriesTheId()
		{
			string output = ProgramRun.Play(Name("船长甲") + LIST + "screen\nkey soft2\nwait 5\nkey up\nkey right\nkey select\nwait 5\n" + QUIT,
				null, ProgramRun.StartServer(106));

			Assert.Contains("最多可以在全国范围内", output);
			Assert.Contains("10000001", output.Substring(output.IndexOf("[plugin] body")));
		}

		[Fact]
		public void NewFriendAndItsPlayTimeArePaidInTicketsInTheGame()
		{
			string server = ProgramRun.StartServer(106);
			string a = ProgramRun.NewDataFolder();
			ProgramRun.Play(SKIP_NAME + QUIT, a, server);
			ProgramRun.Play(NameAndApply("船长乙", "10000001"), null, server);
			// 船长乙 has played 85 minutes: two bonuses of 40 minutes.
			new System.Net.Http.HttpClient().GetStringAsync(server + "friend/regist_friend.php?uid=10000002&m=85").Wait();
			Assembly program = null;

			// Approved, then in a new game the talks, the two bonus prompts (accepted) and their results are closed alike.
			string output = ProgramRun.Play(Name("船长甲") + "wait 100\nkey select\nwait 5\n" + LIST + "key select\nwait 5\n"
				+ "key up\nkey up\nkey select\nwait 5\nkey select\nwait 100\nkey select\nwait 100\nkey soft2\nwait 5\n" + NEW_GAME
				+ string.Concat(System.Linq.Enumerable.Repeat("wait 60\nscreen\nkey select\n", 12)) + "wait 10\n" + QUIT, a, server, p => program = p);

			Assert.Contains("增加了1位好友!", output);
			Assert.Contains("已经成为好友了!", output);
			Assert.Contains("从好友处获得 1小时25分", output);
			Assert.Equal(7 + 2, Tickets(program));
		}

		[Fact]
		public void HighScoreScreenOpensTheOnlineRanking()
		{
			string server = ProgramRun.StartServer(106);

			string output = ProgramRun.Play(SKIP_NAME + "key down\nkey select\nwait 5\nscreen\ntap 120 219\nwait 5\n" + QUIT, null, server);

			Assert.Contains("[browser] " + server + "account/ranking.php?keyword1=OQ%3D%3D&keyword2=&keyword3=0", output);
		}

		[Fact]
		public void LineupShowsTheOtherGameOnTheSecondStartOnly()
		{
			string server = ProgramRun.StartServer(106);
			string folder = ProgramRun.NewDataFolder();
			ProgramRun.Play(SKIP_NAME + QUIT, folder, server);

			string second = ProgramRun.Play(SKIP_NAME + "wait 100\nscreen\nkey up\nkey select\nwait 5\nkey down\nkey select\nwait 5\n" + QUIT, folder, server);
			string third = ProgramRun.Play(SKIP_NAME + "wait 100\nscreen\n" + QUIT, folder, server);

			Assert.Contains("推荐游戏情报", second);
			Assert.Contains("住宅梦物语", second);
			Assert.Contains("[browser] " + server + "site/dream_house", second);
			Assert.DoesNotContain("推荐游戏情报", third);
		}

		[Fact]
		public void HouseBannerRotatesAndHidesTheAdOffBannerAtTheTitleAndTheSiteBannerOpensTheSite()
		{
			string server = ProgramRun.StartServer(106);
			string output = ProgramRun.Play(SKIP_NAME + "screen\nwait 450\nscreen\ntap 120 400\nwait 5\nwait 450\nscreen\n" + QUIT, null, server);

			Assert.Contains("touch id=0 value=0 rect=13,391,213,36", output);
			Assert.Contains("touch id=0 value=2 rect=13,391,213,36", output);
			Assert.DoesNotContain("touch id=0 value=1 rect=13,391,213,36", output);
			Assert.Contains("[browser] " + server + "site/", output);
		}

		[Fact]
		public void AdRemovalIsDeliveredWithItsNoticeAndEvent()
		{
			string output = ProgramRun.Play(SKIP_NAME + "wait 5\nscreen\nkey select\nwait 20\nscreen\nkey select\nwait 5\nscreen\n" + QUIT,
				null, null, Grant("ad_off_case0"));

			Assert.Contains("「关闭广告+横屏旋转」已送达。", output);
			Assert.Contains("事件", output);
			Assert.Contains("已经消除广告显示了！", output);
		}

		[Fact]
		public void TicketsAreDeliveredIntoTheGame()
		{
			Assembly program = null;
			Action<Assembly> grant = Grant("ticket_10_case0_00");

			string output = ProgramRun.Play(SKIP_NAME + "screen\n" + NEW_GAME + "screen\nkey select\nwait 5\n" + QUIT, null, null,
				p => { program = p; grant(p); });

			Assert.DoesNotContain("已送达", output.Substring(0, output.IndexOf("国家名字")));
			Assert.Contains("「券 10张套装」已送达。", output);
			Assert.Equal(10, Tickets(program));
		}

		[Fact]
		public void AdOffBannerTappedRestoresNothingAndTheBuyEndsUnpaid()
		{
			string output = ProgramRun.Play(SKIP_NAME + NEW_GAME + "wait 850\nkey select\nwait 3\nkey soft2\nwait 3\nscreen\ntap 120 400\nwait 20\nscreen\n"
				+ "key select\nwait 5\nkey select\nwait 20\nscreen\n" + QUIT);

			Assert.Contains("没有找到可以恢复的购买记录。", output);
			Assert.Contains("关闭广告+横屏旋转", output);
			Assert.Contains("购买没有完成。", output);
		}
	}
}
