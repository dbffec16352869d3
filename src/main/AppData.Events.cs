// Events, scripts, formulas, discovery, popup messages and tutorials of AppData.
//
// ===================================================================================================
// 1. SCRIPTS (events.txt column 5, commodities.txt column 18 "findScript", enemies.txt column 11)
// ===================================================================================================
// Text form (AppData.ReadScript): commands separated by ':', the numbers of one command by ','.
// Blanks around numbers are ignored, empty commands are skipped, "" gives an empty script.
//     "1,12:0,7:6,9"  =  talk 12, then find item 7, then make item 9 researchable
// Every command is {cmd, arg1, arg2, ...}. A missing argument counts as -1.
// "-1 = event country" means: the country captured by ExecEvent when it starts (eventData_[id].country_
// at that moment; Ship temporarily sets it to the visited country for tour events). Scripts run by
// ExecuteScript (enemy defeated) and item find scripts have no event country: such a command is skipped.
//
//  cmd  arguments                          effect
//  ---  ---------------------------------  ---------------------------------------------------------------
//   0   itemId                             find the item (SetFindItem(itemId, true, popup)); popup
//                                          "『name』可以生产了" for commodities (type 2). Ship's tour-event
//                                          choice skips an event whose cmd 0 names an already found item.
//   1   talkId                             talk: SubForm.MakeTalkForm(talkId, args), TALK_MESSAGE[talkId]
//   2   newsId                             news: SubForm.MakeNews(newsId, args), newsTexts_[newsId],
//                                          under the notice "集装箱时代的最新刊\n发售了" (a dialog)
//   3   evtMsgId                           picture event: SubForm.MakeEvent(eventMsgs_[evtMsgId], args);
//                                          an evtmsgs.txt entry is "pic,text" pages joined by TAB, pic 0 =
//                                          happy picture (record 24, SE 5), 1 = unhappy (record 25, SE 6),
//                                          "\n" breaks lines inside a page; <n> are filled from args.
//   4   chipModelId                        the building can be built (findChipModels_, "NEW" mark);
//                                          popup "『name』可以建造了"
//   5   terminalId                         the terminal can be built (findTerminals_); same popup
//   6   itemId                             the item can be researched (researchItems_), unless already
//                                          found; popup "『name』可以研究了" (Ship's tour-event choice skips
//                                          an event whose cmd 6 names a found or researchable item)
//   7   shipModelId                        the ship can be bought (findShips_); popup "『name』可以购买了"
//   8   amount                             money += amount (never below 0); popup "得到了<amount>Ｇ" if > 0
//   9   countryId (-1 = event country)     open the sea route to the country (Country.OpenRoute(popup))
//  10   n                                  n more commodity slots (save_.ints[13], at most commoditySlot_.Length)
//  11   enemyId                            the enemy appears (Enemy.Appear) unless it is already there
//  12   tutorialId                         queue that tutorial now (unless ended or already queued)
//  13   countryId (-1), amount             friendship of the country += amount
//  14   itemId (-1 = all items),           demand effect for GetItemEventEffect: demand of the item in the
//       countryId (-1 = event country,     country is multiplied by percent/100 for `weeks` weeks, starting
//       all countries when the event has   `delay` weeks from now. percent/weeks/delay -1 take the running
//       none; -2 = all countries),         event's value (EventData.demand_, week_, delay_). Outside an
//       percent, weeks, delay              event a -1 there skips the command.
//  15   formType                           push new SubForm(formType) (the ending uses 21 = clear points)
//  16   seId                               PlaySe(seId)
//  17   eventId                            count the event as run (eventNum_[eventId]++) without running it
// Unknown command numbers are ignored.
// Forms (cmd 1, 2, 3, 15) are pushed after all other commands ran, in reverse order, so the first
// form command of a script is shown first and the others follow when it closes.
// `args` (the <0>, <1>, ... substitutions) are TAB-separated in ExecEvent and COMMA-separated in
// ExecuteScript (enemy scripts get "port,enemy,ship"); both reach the forms TAB-separated.
// `popup` (ExecuteScript's bool; ExecEvent always uses true): commands 0, 4-8 add the popup messages
// listed above. Item find scripts (SetFindItem) run with the SetFindItem flag as popup.
//
// ===================================================================================================
// 2. EVENTS (events.txt, one line per event id = line index)
// ===================================================================================================
// name \t country \t monthStart \t monthEnd \t script \t week \t delay \t demand
// ExecEvent(id, args): eventNum_[id]++, captures country_, starts the demand effect and runs script_.
//  - demand: percent applied to the demand of every item in the event's country (country -1: all
//    countries) for `week` weeks, starting `delay` weeks later; 0 or 100 = no effect. A script that
//    has a cmd 14 controls the effect itself instead (the event's values are the defaults of cmd 14).
//  - Fixed ids the code fires: 0 game clear (arg name), 1 new high score / 2 score (name\tscore),
//    4 first production list, 6 first build, 7 lab menu, 12 first attack menu, 14 first research,
//    16/17 tour ship at terminal, 18 goods sold out, 20/22 terminals built, 21 research of the key-4
//    item done, 23 first battle, 27 customer gave up, 28 first trade screen, 30..34 route to country
//    1..5 opened (name\tcountry), 36 research progress (item\tpercent), 40 enemy on route
//    (name\tenemy\tcountry), 41 missile ship sunk (name\tship\tenemy\tcountry), 79/80/81/82/84
//    missing stores (name\t(x,y)\tbuilding). Tour events: country = tour country, month window,
//    args name\tcountry\tship.
//  - GameForm fires: 5 port opened (a new game's start), at each month's start every event of
//    country -1 whose window starts that month (a 1..1 window reads 0..0 like "no window", so in
//    January only 3 new year and windows 1..n), and 0 game clear when year 21 begins (arg name).
//
// ===================================================================================================
// 3. FORMULAS (commodities.txt "consume" and "demandFormula")
// ===================================================================================================
// Reverse Polish notation, tokens separated by ',' (the column is split on ','). Blanks are ignored.
//   number      decimal integer, optionally signed: 12, -5
//   pop         Country.population_
//   base        GetDemandFromPopulation(population_) (the same scale Country.GetItemDemandRatio uses)
//   manpower drunk sweets outdoor fat    Country.GetManpower() ... GetFat() (0..100)
//   sick wounded friend                  Country.sick_, wounded_, friendship_
//   stock       Country.stocks_[item]       stockN  Country.stocks_[N]      (e.g. stock12)
//   slow        Country.stocksSlow_[item]   slowN   Country.stocksSlow_[N]
//   demand      Item.countryDemands_[country id] (percent; 100 when missing)
//   curve       Item.demands_[week of the year] (weekly demand curve percent; 100 when missing)
//   price       Item.price_
//   country     Country.id_
//   month       save_.ints[2] + 1 (1..12)
//   +  -  *  /  %  min  max   binary operators (pop two, push one)
//   neg                       unary minus
// Calculation(null, c, item) = 0 (weekly consumption then falls back to 1 unit). A null country gives
// 0 for every country variable.
//   consume  "pop,20000,/,manpower,25,/,+"         = population/20000 + manpower/25 units a week
//   demand   "base,sweets,100,+,*,100,/"           = base demand raised by the sweets value
//
// ===================================================================================================
// 4. DISCOVERY (commodities.txt "findTerms": terms joined by ':', numbers of a term by ',')
// ===================================================================================================
//   {0, itemId...}         FINDTERM_ITEM        every listed item is found
//   {1, countryId...}      FINDTERM_COUNTRY     the route to every listed country is open
//   {2, itemId, num}       FINDTERM_PLANT_ITEM  itemPlantNum_[itemId] >= num (num missing = 1)
//   {3, modelId, num}      FINDTERM_BUILD       at least num chips of the model are on the map; an id
//                                               >= 1000 means terminal id-1000 (num missing = 1)
//   {4, money}             FINDTERM_MONEY       save_.lngs[0] >= money
//   {5, n}                 FINDTERM_NUM_COUNTRY at least n foreign routes are open
// All terms of an item must hold. An item with no terms is never found by UpdateFindItem (only by
// scripts, research, or Country.OpenRoute for the materials a country produces).
// UpdateFindItem(popup, mask): mask bit (1 << kind) set = that kind may be evaluated now; an item
// having a term of a masked-out kind is left for a later call (Country.OpenRoute passes 0xfffffffd:
// items with a country term wait for the next full check). An item whose terms hold becomes
// researchable (researchItems_, popup "可以研究了") when its researchTime is > 0, otherwise found
// (SetFindItem, popup "可以生产了" for commodities). The check repeats until nothing changes.
// The game loop is expected to call UpdateFindItem(true, 0xffffffff) once a week.
// SetFindItem(id) = SetFindItem(id, true, false). SetFindItem(id, find, flag): find = new state;
// on the first find the item's findScript_ runs (popup = flag); flag = true also re-checks all
// items (UpdateFindItem(true, all)) so that items depending on this one follow at once.
// Item keys (commodities.txt column 2): 17 = research menu (IsOpenedLabMenu), 18 = sea chart (tour
// menu, IsOpenedTourMenu), 4 = research completion fires event 21.
//
// ===================================================================================================
// 5. TUTORIALS (tutorial.txt: tag \t explain \t discover \t finish \t delay)
// ===================================================================================================
// discover/finish are condition ids:
//   -1           never
//    0           always
//   1000 + n     event n has run (CheckAlreadyEvent(n))
//   2000 + n     item n is found
//   3000 + n     a chip of model n is on the map
//   4000 + n     a terminal with id n is on the map
//   5000 + n     at least n foreign routes are open
//   6000 + n     the player owns at least n ships (countries_[0].shipSlot_)
//   7000 + n     at least n commodity slots have an item
//   8000 + n     money >= n * 1000 Ｇ
//   9000 + n     at least n researches done (save_.ints[12])
//  10000 + n     at least n weeks of play passed (year*48 + month*4 + week)
//  11000 + n     item n is in research (save_.ints[5] == n)
//  12000 + n     item n can be researched
// UpdateTutorial(pause): every frame. The queue always animates; with pause == false (the game runs)
// a tutorial whose discover condition holds starts counting frames (Tutorial.Update), is queued
// (AddTutorial) once frame_ > delay, and ends (end = true, leaves the queue) when its finish
// condition holds after it was shown for at least 3 seconds (so finish 0 = "show for 3 seconds").
// A tutorial with an empty explain is never shown; it only ends. A running game passes false; menus
// or previews (DebugForm) pass true, which only animates the queue.
// popupTutorials_ entry: object[] { string text, int[] { frame, tutorialId, phase }, bool relayout }
// (phase 0 showing, 1 closing; relayout true = the text layout must be rebuilt).
// Several queued tutorials are shown in turn, 5 seconds each.
using System;
using java.io;
using java.lang;
using java.util;
using kairo.unity.ui;
using kairo.unity.util;
using form;
using game;

namespace main
{
	public partial class AppData
	{
		// ==========================================================================
		// script commands
		// ==========================================================================
		private const int SCR_FIND_ITEM = 0;
		private const int SCR_TALK = 1;
		private const int SCR_NEWS = 2;
		private const int SCR_EVENT = 3;
		private const int SCR_FIND_CHIP = 4;
		private const int SCR_FIND_TERMINAL = 5;
		private const int SCR_RESEARCH = 6;
		private const int SCR_FIND_SHIP = 7;
		private const int SCR_MONEY = 8;
		private const int SCR_OPEN_ROUTE = 9;
		private const int SCR_ADD_SLOT = 10;
		private const int SCR_ENEMY = 11;
		private const int SCR_TUTORIAL = 12;
		private const int SCR_FRIENDSHIP = 13;
		private const int SCR_DEMAND = 14;
		private const int SCR_FORM = 15;
		private const int SCR_SE = 16;
		private const int SCR_MARK_EVENT = 17;

		// formula token kinds and ids
		private const int FORMULA_NUM = 0;
		private const int FORMULA_VAR = 1;
		private const int FORMULA_OP = 2;

		private const int FVAR_POP = 0;
		private const int FVAR_BASE = 1;
		private const int FVAR_MANPOWER = 2;
		private const int FVAR_DRUNK = 3;
		private const int FVAR_SWEETS = 4;
		private const int FVAR_OUTDOOR = 5;
		private const int FVAR_FAT = 6;
		private const int FVAR_SICK = 7;
		private const int FVAR_WOUNDED = 8;
		private const int FVAR_FRIEND = 9;
		private const int FVAR_STOCK = 10;
		private const int FVAR_SLOW = 11;
		private const int FVAR_DEMAND = 12;
		private const int FVAR_CURVE = 13;
		private const int FVAR_PRICE = 14;
		private const int FVAR_COUNTRY = 15;
		private const int FVAR_MONTH = 16;

		private static readonly string[] FORMULA_VARS = {
			"pop", "base", "manpower", "drunk", "sweets", "outdoor", "fat", "sick", "wounded", "friend",
			"stock", "slow", "demand", "curve", "price", "country", "month",
		};

		private const int FOP_ADD = 0;
		private const int FOP_SUB = 1;
		private const int FOP_MUL = 2;
		private const int FOP_DIV = 3;
		private const int FOP_MOD = 4;
		private const int FOP_MIN = 5;
		private const int FOP_MAX = 6;
		private const int FOP_NEG = 7;

		private static readonly string[] FORMULA_OPS = { "+", "-", "*", "/", "%", "min", "max", "neg" };

		/// <summary>Game time of one week in game milliseconds (save_.ints[4] runs 0..this).</summary>
		private const long WEEK_TIME = 24L * 60 * 60 * 1000;

		/// <summary>
		/// Running demand effects of events: long[] {itemId (-1 all), countryId (-1 all), percent,
		/// start, end} with start/end in game milliseconds (GetEventClock).
		/// </summary>
		private Vector eventEffects_ = new Vector();

		// popup messages
		private const int POPUP_MAX = 4;
		private const int POPUP_LIFE = 80;
		private const int POPUP_SLIDE = 5;
		private const int POPUP_H = 16;
		private Vector popupMessageList_ = new Vector();

		// tutorials
		private const int TUTORIAL_MIN_FRAMES = 60;
		private const int TUTORIAL_TURN_FRAMES = 100;
		private const int TUTORIAL_SLIDE = 6;
		private int tutorialTurnFrame_;
		private TextLayout tutorialLayout_;
		private string tutorialLayoutText_;

		/// <summary>One popup message: type 0 ship/battle, 1 research, 2 system.</summary>
		private sealed class PopupMessage
		{
			public int type_;
			public string text_;
			public int frame_;
		}

		// ==========================================================================
		// scripts
		// ==========================================================================

		/// <summary>
		/// Reads the text form of a script (see the top of this file): commands split by ':', numbers
		/// by ','. Null or blank text gives an empty script.
		/// </summary>
		public static int[][] ReadScript(string src)
		{
			if (src == null)
			{
				return new int[0][];
			}
			string[] cmds = src.Split(':');
			Vector v = new Vector();
			for (int i = 0; i < cmds.Length; i++)
			{
				string c = cmds[i].Trim();
				if (c.Length == 0)
				{
					continue;
				}
				string[] nums = c.Split(',');
				int[] cmd = new int[nums.Length];
				for (int j = 0; j < nums.Length; j++)
				{
					cmd[j] = JInteger.ParseInt(nums[j].Trim());
				}
				v.AddElement(cmd);
			}
			int[][] script = new int[v.Size()][];
			for (int i = 0; i < script.Length; i++)
			{
				script[i] = (int[])v.ElementAt(i);
			}
			return script;
		}

		/// <summary>
		/// Runs a script outside an event (enemy defeated). args are comma-separated substitutions
		/// &lt;0&gt;, &lt;1&gt;, ...; popup adds the unlock popups.
		/// </summary>
		public void ExecuteScript(int[][] script, bool popup, string args)
		{
			string tabArgs = (args == null) ? string.Empty : args.Replace(',', '\t');
			RunScript(script, popup, tabArgs, -1, null);
		}

		/// <summary>
		/// Runs event id: counts it, captures its country, starts its demand effect and executes its
		/// script. args are tab-separated substitutions or null. Returns false for an unknown id,
		/// otherwise the result of pushing the event's forms (true when it has none).
		/// </summary>
		public bool ExecEvent(int id, string args)
		{
			if (eventData_ == null || id < 0 || id >= eventData_.Length)
			{
				return false;
			}
			EventData ed = eventData_[id];
			if (eventNum_[id] < int.MaxValue)
			{
				eventNum_[id]++;
			}
			// Ship sets country_ only around this call, so it is read here, before anything runs.
			int country = ed.country_;
			int[][] script = ed.script_;
			if (script == null)
			{
				script = new int[0][];
			}

			bool hasDemand = false;
			for (int i = 0; i < script.Length; i++)
			{
				if (script[i].Length > 0 && script[i][0] == SCR_DEMAND)
				{
					hasDemand = true;
				}
			}
			if (!hasDemand && ed.demand_ != 0 && ed.demand_ != 100)
			{
				AddEventEffect(-1, country, ed.demand_, ed.week_, ed.delay_);
			}

			return RunScript(script, true, (args == null) ? string.Empty : args, country, ed);
		}

		/// <summary>True once event id has run at least once.</summary>
		public bool CheckAlreadyEvent(int id)
		{
			if (eventNum_ == null || id < 0 || id >= eventNum_.Length)
			{
				return false;
			}
			return eventNum_[id] > 0;
		}

		private static int ScriptArg(int[] cmd, int index)
		{
			if (index < cmd.Length)
			{
				return cmd[index];
			}
			return -1;
		}

		/// <summary>
		/// Executes the commands of a script; forms are collected and pushed last, in reverse order.
		/// country is the event country (-1 none), ed the running event (null outside events).
		/// </summary>
		private bool RunScript(int[][] script, bool popup, string args, int country, EventData ed)
		{
			if (script == null)
			{
				return true;
			}
			Vector forms = new Vector();
			for (int i = 0; i < script.Length; i++)
			{
				int[] cmd = script[i];
				if (cmd == null || cmd.Length == 0)
				{
					continue;
				}
				int a1 = ScriptArg(cmd, 1);
				int a2 = ScriptArg(cmd, 2);
				switch (cmd[0])
				{
					case SCR_FIND_ITEM:
						if (a1 >= 0 && a1 < items_.Length && !findItems_[a1])
						{
							if (popup && items_[a1].type_ == Item.TYPE_INDUSTRY)
							{
								AddPopupMessage(2, Language.LT("『<co=800000><0></co>』可以生产了", items_[a1].name_));
							}
							SetFindItem(a1, true, popup);
						}
						break;
					case SCR_TALK:
					case SCR_NEWS:
					case SCR_EVENT:
					case SCR_FORM:
						forms.AddElement(new int[] { cmd[0], a1 });
						break;
					case SCR_FIND_CHIP:
						if (a1 >= 0 && a1 < chipModels_.Length && !findChipModels_[a1])
						{
							findChipModels_[a1] = true;
							chipModels_[a1].ChangeState(ChipModel.STATE_FINDED);
							if (popup)
							{
								AddPopupMessage(2, Language.LT("『<co=008000><0></co>』可以建造了", chipModels_[a1].name_));
							}
						}
						break;
					case SCR_FIND_TERMINAL:
						if (a1 >= 0 && a1 < terminals_.Length && !findTerminals_[a1])
						{
							findTerminals_[a1] = true;
							terminals_[a1].ChangeState(TerminalData.STATE_FINDED);
							if (popup)
							{
								AddPopupMessage(2, Language.LT("『<co=008000><0></co>』可以建造了", terminals_[a1].name_));
							}
						}
						break;
					case SCR_RESEARCH:
						if (a1 >= 0 && a1 < items_.Length && !findItems_[a1] && !researchItems_[a1])
						{
							researchItems_[a1] = true;
							if (popup)
							{
								AddPopupMessage(1, Language.LT("『<co=000080><0></co>』可以研究了", items_[a1].name_));
							}
						}
						break;
					case SCR_FIND_SHIP:
						if (a1 >= 0 && a1 < shipModels_.Length && !findShips_[a1])
						{
							findShips_[a1] = true;
							shipModels_[a1].ChangeStateFind(Ship.STATE_FINDED);
							if (popup)
							{
								AddPopupMessage(2, Language.LT("『<co=800080><0></co>』可以购买了", shipModels_[a1].name_));
							}
						}
						break;
					case SCR_MONEY:
						if (a1 != 0 && cmd.Length > 1)
						{
							save_.lngs[0] = ClampMin(save_.lngs[0] + a1, 0L);
							if (popup && a1 > 0)
							{
								AddPopupMessage(2, Language.LT("得到了<0>Ｇ", CommaSeparate(a1)));
							}
						}
						break;
					case SCR_OPEN_ROUTE:
						{
							int c = (a1 == -1) ? country : a1;
							if (c >= 0 && c < countries_.Length && !countries_[c].isOpenedRoute_)
							{
								countries_[c].OpenRoute(popup);
							}
						}
						break;
					case SCR_ADD_SLOT:
						if (a1 > 0)
						{
							save_.ints[13] = Clamp(save_.ints[13] + a1, 1, commoditySlot_.Length);
						}
						break;
					case SCR_ENEMY:
						if (a1 >= 0 && a1 < enemies_.Length && !enemies_[a1].exist_)
						{
							enemies_[a1].Appear();
						}
						break;
					case SCR_TUTORIAL:
						if (a1 >= 0 && a1 < tutorials_.Length && !tutorials_[a1].end && !IsQueuedTutorial(a1))
						{
							AddTutorial(a1, tutorials_[a1].explain_);
						}
						break;
					case SCR_FRIENDSHIP:
						{
							int c = (a1 == -1) ? country : a1;
							if (c >= 0 && c < countries_.Length && cmd.Length > 2)
							{
								countries_[c].friendship_ = ClampMin(countries_[c].friendship_ + a2, 0);
							}
						}
						break;
					case SCR_DEMAND:
						{
							int c = a2;
							if (c == -1)
							{
								c = country;
								if (c == -1)
								{
									// Outside an event country -1 has no country to name.
									if (ed == null)
									{
										break;
									}
								}
							}
							else if (c == -2)
							{
								c = -1;
							}
							int percent = ScriptArg(cmd, 3);
							int weeks = ScriptArg(cmd, 4);
							int delay = ScriptArg(cmd, 5);
							if (ed != null)
							{
								if (percent == -1) percent = ed.demand_;
								if (weeks == -1) weeks = ed.week_;
								if (delay == -1) delay = ed.delay_;
							}
							if (percent > 0 && percent != 100 && weeks > 0)
							{
								AddEventEffect(a1, c, percent, weeks, ClampMin(delay, 0));
							}
						}
						break;
					case SCR_SE:
						if (a1 >= 0)
						{
							PlaySe(a1);
						}
						break;
					case SCR_MARK_EVENT:
						if (a1 >= 0 && a1 < eventNum_.Length && eventNum_[a1] < int.MaxValue)
						{
							eventNum_[a1]++;
						}
						break;
					default:
						break;
				}
			}

			bool ret = true;
			for (int i = forms.Size() - 1; i >= 0; i--)
			{
				int[] f = (int[])forms.ElementAt(i);
				if (!PushScriptForm(f[0], f[1], args))
				{
					ret = false;
				}
			}
			return ret;
		}

		/// <summary>
		/// Pushes the form of one presentation command (talk, news, picture event, plain SubForm).
		/// Returns false when the id names no entry.
		/// </summary>
		private bool PushScriptForm(int cmd, int id, string args)
		{
			if (cmd == SCR_TALK)
			{
				if (id < 0 || TALK_MESSAGE == null || id >= TALK_MESSAGE.Length)
				{
					return false;
				}
				return PushForm(SubForm.MakeTalkForm(id, args));
			}
			else if (cmd == SCR_NEWS)
			{
				if (id < 0 || newsTexts_ == null || id >= newsTexts_.Length)
				{
					return false;
				}
				// A new issue: the notice sits on top and the issue shows once it is closed.
				return PushForm(SubForm.MakeNews(id, args))
					&& PushForm(SubForm.MakeDialog(Language.LT("集装箱时代的最新刊" + '\n' + "发售了")));
			}
			else if (cmd == SCR_EVENT)
			{
				if (id < 0 || eventMsgs_ == null || id >= eventMsgs_.Length)
				{
					return false;
				}
				string text = eventMsgs_[id];
				if (text == null || text.Length == 0)
				{
					return false;
				}
				return PushForm(SubForm.MakeEvent(text, args));
			}
			else if (cmd == SCR_FORM)
			{
				if (id < 0)
				{
					return false;
				}
				return PushForm(new SubForm(id));
			}
			return false;
		}

		private static bool PushForm(kairo.unity.form.FormBase form)
		{
			return kairo.unity.ui.IApplication.GetCurrentApp().GetFormManager().Push(form);
		}

		// ==========================================================================
		// event effects
		// ==========================================================================

		/// <summary>Game time in game milliseconds since the start (weeks of 86,400,000).</summary>
		private long GetEventClock()
		{
			if (save_ == null)
			{
				return 0;
			}
			long weeks = (long)save_.ints[1] * 48 + save_.ints[2] * 4 + save_.ints[3];
			return weeks * WEEK_TIME + save_.ints[4];
		}

		private void AddEventEffect(int itemId, int countryId, int percent, int weeks, int delay)
		{
			if (weeks <= 0)
			{
				return;
			}
			long start = GetEventClock() + delay * WEEK_TIME;
			long end = start + weeks * WEEK_TIME;
			lock (eventEffects_)
			{
				eventEffects_.AddElement(new long[] { itemId, countryId, percent, start, end });
			}
		}

		/// <summary>
		/// Percent applied to the demand of itemId in countryId by the running event effects
		/// (100 = none); effects multiply. Expired effects are dropped.
		/// </summary>
		public int GetItemEventEffect(int itemId, int countryId)
		{
			long now = GetEventClock();
			long effect = 100;
			lock (eventEffects_)
			{
				for (int i = eventEffects_.Size() - 1; i >= 0; i--)
				{
					long[] e = (long[])eventEffects_.ElementAt(i);
					if (e[4] <= now)
					{
						eventEffects_.RemoveElementAt(i);
						continue;
					}
					if (now < e[3])
					{
						continue;
					}
					if (e[0] != -1 && e[0] != itemId)
					{
						continue;
					}
					if (e[1] != -1 && e[1] != countryId)
					{
						continue;
					}
					effect = ClampMax(effect * e[2] / 100, 100000L);
				}
			}
			return (int)effect;
		}

		/// <summary>Drops every event effect (new game).</summary>
		public void ClearEventEffects()
		{
			lock (eventEffects_)
			{
				eventEffects_.RemoveAllElements();
			}
		}

		/// <summary>Writes the running event effects (part of a game save).</summary>
		public void SerializeEventEffects(OutputStream os)
		{
			lock (eventEffects_)
			{
				StreamUtil.WriteInt(os, eventEffects_.Size());
				for (int i = 0; i < eventEffects_.Size(); i++)
				{
					long[] e = (long[])eventEffects_.ElementAt(i);
					for (int j = 0; j < e.Length; j++)
					{
						StreamUtil.WriteLong(os, e[j]);
					}
				}
			}
		}

		/// <summary>Reads what SerializeEventEffects wrote, replacing the running effects.</summary>
		public void DeserializeEventEffects(InputStream stream)
		{
			lock (eventEffects_)
			{
				eventEffects_.RemoveAllElements();
				int n = StreamUtil.ReadInt(stream);
				for (int i = 0; i < n; i++)
				{
					long[] e = new long[5];
					for (int j = 0; j < e.Length; j++)
					{
						e[j] = StreamUtil.ReadLong(stream);
					}
					eventEffects_.AddElement(e);
				}
			}
		}

		// ==========================================================================
		// formulas
		// ==========================================================================

		/// <summary>
		/// Compiles a formula (RPN tokens, see the top of this file) into rows {kind, value[, item]}.
		/// </summary>
		public int[][] ParseFormula(string[] tokens)
		{
			Vector v = new Vector();
			for (int i = 0; i < tokens.Length; i++)
			{
				string t = tokens[i].Trim();
				if (t.Length == 0)
				{
					continue;
				}
				int op = Array.IndexOf(FORMULA_OPS, t.ToLowerInvariant());
				if (op != -1)
				{
					v.AddElement(new int[] { FORMULA_OP, op });
					continue;
				}
				int num;
				if (int.TryParse(t, System.Globalization.NumberStyles.AllowLeadingSign,
					System.Globalization.CultureInfo.InvariantCulture, out num))
				{
					v.AddElement(new int[] { FORMULA_NUM, num });
					continue;
				}
				v.AddElement(ParseFormulaVar(t.ToLowerInvariant(), tokens));
			}
			int[][] formula = new int[v.Size()][];
			for (int i = 0; i < formula.Length; i++)
			{
				formula[i] = (int[])v.ElementAt(i);
			}
			return formula;
		}

		private static int[] ParseFormulaVar(string t, string[] tokens)
		{
			int var = Array.IndexOf(FORMULA_VARS, t);
			if (var != -1)
			{
				return new int[] { FORMULA_VAR, var, -1 };
			}
			// stockN / slowN name another item's stock.
			string[] indexed = { "stock", "slow" };
			int[] ids = { FVAR_STOCK, FVAR_SLOW };
			for (int k = 0; k < indexed.Length; k++)
			{
				if (t.StartsWith(indexed[k], StringComparison.Ordinal) && t.Length > indexed[k].Length)
				{
					int item;
					if (int.TryParse(t.Substring(indexed[k].Length), System.Globalization.NumberStyles.None,
						System.Globalization.CultureInfo.InvariantCulture, out item))
					{
						return new int[] { FORMULA_VAR, ids[k], item };
					}
				}
			}
			throw new FormatException("算式中有不明的记号『" + t + "』: " + string.Join(",", tokens));
		}

		/// <summary>
		/// Evaluates a compiled formula for country c and item itemId. A null formula gives 0.
		/// </summary>
		public int Calculation(int[][] formula, Country c, int itemId)
		{
			if (formula == null || formula.Length == 0)
			{
				return 0;
			}
			long[] stack = new long[formula.Length + 1];
			int sp = 0;
			for (int i = 0; i < formula.Length; i++)
			{
				int[] f = formula[i];
				if (f[0] == FORMULA_NUM)
				{
					stack[sp++] = f[1];
				}
				else if (f[0] == FORMULA_VAR)
				{
					stack[sp++] = GetFormulaVar(f[1], (f.Length > 2 && f[2] >= 0) ? f[2] : itemId, c, itemId);
				}
				else if (f[0] == FORMULA_OP)
				{
					if (f[1] == FOP_NEG)
					{
						stack[sp - 1] = -stack[sp - 1];
						continue;
					}
					long b = stack[--sp];
					long a = stack[--sp];
					long r = 0;
					switch (f[1])
					{
						case FOP_ADD: r = a + b; break;
						case FOP_SUB: r = a - b; break;
						case FOP_MUL: r = a * b; break;
						case FOP_DIV: r = a / b; break;
						case FOP_MOD: r = a % b; break;
						case FOP_MIN: r = System.Math.Min(a, b); break;
						case FOP_MAX: r = System.Math.Max(a, b); break;
					}
					stack[sp++] = r;
				}
			}
			return (int)stack[sp - 1];
		}

		private long GetFormulaVar(int var, int stockItem, Country c, int itemId)
		{
			Item item = (items_ != null && itemId >= 0 && itemId < items_.Length) ? items_[itemId] : null;
			switch (var)
			{
				case FVAR_PRICE:
					return (item == null) ? 0 : item.price_;
				case FVAR_MONTH:
					return (save_ == null) ? 0 : save_.ints[2] + 1;
				case FVAR_CURVE:
					if (item == null || item.demands_ == null || save_ == null)
					{
						return 100;
					}
					int days = save_.ints[2] * 4 + save_.ints[3];
					return (days >= 0 && days < item.demands_.Length) ? item.demands_[days] : 100;
			}
			if (c == null)
			{
				return 0;
			}
			switch (var)
			{
				case FVAR_POP: return c.population_;
				case FVAR_BASE: return GetDemandFromPopulation(c.population_);
				case FVAR_MANPOWER: return c.GetManpower();
				case FVAR_DRUNK: return c.GetDrunk();
				case FVAR_SWEETS: return c.GetSweets();
				case FVAR_OUTDOOR: return c.GetOutdoor();
				case FVAR_FAT: return c.GetFat();
				case FVAR_SICK: return c.sick_;
				case FVAR_WOUNDED: return c.wounded_;
				case FVAR_FRIEND: return c.friendship_;
				case FVAR_COUNTRY: return c.id_;
				case FVAR_STOCK:
					return (c.stocks_ != null && stockItem >= 0 && stockItem < c.stocks_.Length) ? c.stocks_[stockItem] : 0;
				case FVAR_SLOW:
					return (c.stocksSlow_ != null && stockItem >= 0 && stockItem < c.stocksSlow_.Length) ? c.stocksSlow_[stockItem] : 0;
				case FVAR_DEMAND:
					if (item == null || item.countryDemands_ == null || c.id_ < 0 || c.id_ >= item.countryDemands_.Length)
					{
						return 100;
					}
					return item.countryDemands_[c.id_];
			}
			return 0;
		}

		// ==========================================================================
		// discovery
		// ==========================================================================

		/// <summary>Finds item id quietly (SetFindItem(id, true, false)).</summary>
		public void SetFindItem(int id)
		{
			SetFindItem(id, true, false);
		}

		/// <summary>
		/// Sets the found state of item id. On the first find the item's findScript_ runs (popups when
		/// flag); flag also re-checks every item's find terms (UpdateFindItem(true, all)).
		/// </summary>
		public void SetFindItem(int id, bool find, bool flag)
		{
			if (items_ == null || id < 0 || id >= items_.Length)
			{
				return;
			}
			bool old = findItems_[id];
			findItems_[id] = find;
			if (!find)
			{
				items_[id].ChangeState(Item.STATE_UNFINDED);
				return;
			}
			if (old)
			{
				items_[id].ChangeState(Item.STATE_FINDED);
				return;
			}
			FindItem(id, flag);
			if (flag)
			{
				UpdateFindItem(true, 0xffffffff);
			}
		}

		/// <summary>
		/// Marks item id found (state and "NEW" mark) and runs its findScript_ (its &lt;0&gt; is the
		/// item's name) with the popups of popup.
		/// </summary>
		private void FindItem(int id, bool popup)
		{
			findItems_[id] = true;
			items_[id].ChangeState(Item.STATE_FINDED);
			if (items_[id].findScript_ != null && items_[id].findScript_.Length > 0)
			{
				RunScript(items_[id].findScript_, popup, items_[id].name_, -1, null);
			}
		}

		/// <summary>
		/// Finds (or makes researchable) every item whose find terms hold; kinds whose bit is clear in
		/// mask are not evaluated now. popup announces each change. Repeats until stable.
		/// </summary>
		public void UpdateFindItem(bool popup, uint mask)
		{
			if (items_ == null || save_ == null)
			{
				return;
			}
			bool changed = true;
			for (int loop = 0; changed && loop <= items_.Length; loop++)
			{
				changed = false;
				for (int i = 0; i < items_.Length; i++)
				{
					Item item = items_[i];
					if (findItems_[i] || item.findTerms_ == null || item.findTerms_.Length == 0)
					{
						continue;
					}
					bool inMask = true;
					for (int t = 0; t < item.findTerms_.Length; t++)
					{
						int[] term = item.findTerms_[t];
						if (term.Length == 0 || term[0] < 0 || term[0] >= 32 || (mask & (1u << term[0])) == 0)
						{
							inMask = false;
						}
					}
					if (!inMask || !CheckTerms(item.findTerms_))
					{
						continue;
					}
					if (item.researchTime_ > 0)
					{
						if (researchItems_[i])
						{
							continue;
						}
						researchItems_[i] = true;
						if (popup)
						{
							AddPopupMessage(1, Language.LT("『<co=000080><0></co>』可以研究了", item.name_));
						}
					}
					else
					{
						if (popup && item.type_ == Item.TYPE_INDUSTRY)
						{
							AddPopupMessage(2, Language.LT("『<co=800000><0></co>』可以生产了", item.name_));
						}
						FindItem(i, popup);
					}
					changed = true;
				}
			}
		}

		/// <summary>
		/// True when every term holds (the findTerms_ format, also usable for Enemy.infestTerms_).
		/// An empty list holds.
		/// </summary>
		public bool CheckTerms(int[][] terms)
		{
			if (terms == null)
			{
				return true;
			}
			for (int i = 0; i < terms.Length; i++)
			{
				if (!CheckTerm(terms[i]))
				{
					return false;
				}
			}
			return true;
		}

		private bool CheckTerm(int[] term)
		{
			if (term == null || term.Length == 0)
			{
				return true;
			}
			switch (term[0])
			{
				case Item.FINDTERM_ITEM:
					for (int i = 1; i < term.Length; i++)
					{
						if (term[i] < 0 || term[i] >= findItems_.Length || !findItems_[term[i]])
						{
							return false;
						}
					}
					return true;
				case Item.FINDTERM_COUNTRY:
					for (int i = 1; i < term.Length; i++)
					{
						if (term[i] < 0 || term[i] >= countries_.Length || !countries_[term[i]].isOpenedRoute_)
						{
							return false;
						}
					}
					return true;
				case Item.FINDTERM_PLANT_ITEM:
					{
						int id = ScriptArg(term, 1);
						int num = (term.Length > 2) ? term[2] : 1;
						return id >= 0 && id < itemPlantNum_.Length && itemPlantNum_[id] >= num;
					}
				case Item.FINDTERM_BUILD:
					{
						int id = ScriptArg(term, 1);
						int num = (term.Length > 2) ? term[2] : 1;
						if (port_ == null || id < 0)
						{
							return false;
						}
						if (id >= 1000)
						{
							int n = 0;
							for (int i = 0; i < port_.terminals_.Size(); i++)
							{
								if (((Terminal)port_.terminals_.ElementAt(i)).id_ == id - 1000)
								{
									n++;
								}
							}
							return n >= num;
						}
						return id < chipModels_.Length && port_.GetChipNum(id) >= num;
					}
				case Item.FINDTERM_MONEY:
					return term.Length > 1 && save_.lngs[0] >= term[1];
				case Item.FINDTERM_NUM_COUNTRY:
					return term.Length > 1 && GetOpenedRouteNum() >= term[1];
			}
			return false;
		}

		/// <summary>Number of foreign countries whose route is open.</summary>
		private int GetOpenedRouteNum()
		{
			int n = 0;
			for (int i = 1; i < countries_.Length; i++)
			{
				if (countries_[i].isOpenedRoute_)
				{
					n++;
				}
			}
			return n;
		}

		/// <summary>Index of the item whose key_ is key, or -1.</summary>
		public int GetItemId(int key)
		{
			if (items_ == null)
			{
				return -1;
			}
			for (int i = 0; i < items_.Length; i++)
			{
				if (items_[i].key_ == key)
				{
					return i;
				}
			}
			return -1;
		}

		private bool IsFoundKeyItem(int key)
		{
			int id = GetItemId(key);
			return id >= 0 && findItems_[id];
		}

		/// <summary>The materials entry of the main menu: shown once any material (ids 0..4) is found.</summary>
		public bool IsOpenedImportMenu()
		{
			for (int i = 0; i < MATERIAL_NUM && i < findItems_.Length; i++)
			{
				if (findItems_[i])
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The research entry of the port menu: the key-17 item is found (without such an item in the
		/// data: once event 7 has run).
		/// </summary>
		public bool IsOpenedLabMenu()
		{
			if (GetItemId(17) < 0)
			{
				return CheckAlreadyEvent(7);
			}
			return IsFoundKeyItem(17);
		}

		/// <summary>The fleet entry of the port menu: a ship can be bought or the port owns one.</summary>
		public bool IsOpenedShipMenu()
		{
			for (int i = 0; i < findShips_.Length; i++)
			{
				if (findShips_[i])
				{
					return true;
				}
			}
			Ship[] slot = countries_[0].shipSlot_;
			for (int i = 0; i < slot.Length; i++)
			{
				if (slot[i] != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The tour entry of a passenger ship: a foreign route is open and the sea chart (key-18 item)
		/// is found, when the data has one.
		/// </summary>
		public bool IsOpenedTourMenu()
		{
			if (GetItemId(18) >= 0 && !IsFoundKeyItem(18))
			{
				return false;
			}
			return GetOpenedRouteNum() > 0;
		}

		/// <summary>Progress of the running research in percent (0..100).</summary>
		public int GetResearchRatio()
		{
			int id = save_.ints[5];
			if (id < 0 || id >= items_.Length)
			{
				return 0;
			}
			int time = items_[id].researchTime_;
			if (time <= 0)
			{
				return 100;
			}
			return Clamp((int)((long)save_.ints[6] * 100 / time), 0, 100);
		}

		/// <summary>
		/// Monthly upkeep: the port's passenger/war ships, the terminals without free upkeep and every
		/// chip with upkeep (the same rows as the upkeep list, SubForm type 12).
		/// </summary>
		public int GetTotalUpkeep()
		{
			long total = 0;
			Ship[] ships = countries_[0].shipSlot_;
			int[] list = new int[] { 3, 4, 5, 6, 7, 8 };
			for (int j = 0; j < list.Length; j++)
			{
				for (int i = 0; i < ships.Length; i++)
				{
					if (ships[i] != null && ships[i].type_ == list[j])
					{
						total += ships[i].upkeep_;
					}
				}
			}
			for (int j = 0; j < port_.terminals_.Size(); j++)
			{
				Terminal terminal = (Terminal)port_.terminals_.ElementAt(j);
				if (terminal.freeUpkeep_ || terminal.id_ < 0 || terminal.id_ >= terminals_.Length)
				{
					continue;
				}
				total += terminals_[terminal.id_].upkeep_;
			}
			for (int i = 0; i < sortChipModels_.Length; i++)
			{
				int id = sortChipModels_[i];
				if (chipModels_[id].upkeep_ <= 0)
				{
					continue;
				}
				Vector chips = port_.GetChips(id);
				for (int j = 0; j < chips.Size(); j++)
				{
					int upkeep = ((MapChip)chips.ElementAt(j)).GetUpkeep();
					if (upkeep > 0)
					{
						total += upkeep;
					}
				}
			}
			return (int)ClampMax(total, int.MaxValue);
		}

		// ==========================================================================
		// popup messages
		// ==========================================================================

		/// <summary>
		/// Shows a short message above the bottom of the view: type 0 ship/battle, 1 research,
		/// 2 system. Empty texts are skipped; the oldest message goes when more than 4 are shown.
		/// </summary>
		public void AddPopupMessage(int type, string text)
		{
			if (text == null || text.Length == 0)
			{
				return;
			}
			PopupMessage m = new PopupMessage();
			m.type_ = type;
			m.text_ = text;
			m.frame_ = 0;
			lock (popupMessageList_)
			{
				popupMessageList_.AddElement(m);
				while (popupMessageList_.Size() > POPUP_MAX)
				{
					popupMessageList_.RemoveElementAt(0);
				}
			}
		}

		/// <summary>Ages the popup messages (once per frame) and drops the expired ones.</summary>
		public void UpdatePopupMessage()
		{
			lock (popupMessageList_)
			{
				for (int i = popupMessageList_.Size() - 1; i >= 0; i--)
				{
					PopupMessage m = (PopupMessage)popupMessageList_.ElementAt(i);
					m.frame_++;
					if (m.frame_ >= POPUP_LIFE)
					{
						popupMessageList_.RemoveElementAt(i);
					}
				}
			}
		}

		/// <summary>Removes every popup message.</summary>
		public void ClearPopupMessages()
		{
			lock (popupMessageList_)
			{
				popupMessageList_.RemoveAllElements();
			}
		}

		/// <summary>
		/// Draws the popup messages stacked upward from bottomY, the newest at the bottom; they slide
		/// in from the right edge of the view.
		/// </summary>
		public void DrawPopupMessage(Graphics g, int bottomY, int viewX, int viewY, int viewW, int viewH)
		{
			lock (popupMessageList_)
			{
				int n = popupMessageList_.Size();
				for (int i = n - 1; i >= 0; i--)
				{
					PopupMessage m = (PopupMessage)popupMessageList_.ElementAt(i);
					int row = n - 1 - i;
					int w = viewW - 16;
					int x = viewX + 8;
					int y = bottomY - 4 - (row + 1) * (POPUP_H + 2);
					if (y < viewY)
					{
						break;
					}
					if (m.frame_ < POPUP_SLIDE)
					{
						x += (POPUP_SLIDE - m.frame_) * (viewW - 8) / POPUP_SLIDE;
					}
					else if (m.frame_ > POPUP_LIFE - POPUP_SLIDE)
					{
						x -= (m.frame_ - (POPUP_LIFE - POPUP_SLIDE)) * (w + 8) / POPUP_SLIDE;
					}
					int back;
					if (m.type_ == 0)
					{
						back = Graphics.GetColorOfRGB(40, 70, 150);
					}
					else if (m.type_ == 1)
					{
						back = Graphics.GetColorOfRGB(30, 120, 80);
					}
					else
					{
						back = Graphics.GetColorOfRGB(150, 90, 20);
					}
					g.SetColor(back);
					g.FillRect(x, y, w, POPUP_H);
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					g.DrawRect(x, y, w - 1, POPUP_H - 1);
					DrawTextLayout(g, m.text_, x + 4, y + 1, w - 8, POPUP_H - 2, Graphics.GetColorOfRGB(255, 255, 255), 12, 32);
				}
			}
		}

		// ==========================================================================
		// tutorials
		// ==========================================================================

		/// <summary>Queues a tutorial hint (popupTutorials_ entry, see the top of this file).</summary>
		public void AddTutorial(int tutorialId, string text)
		{
			popupTutorials_.AddElement(new object[] { text, new int[] { 0, tutorialId, 0 }, true });
		}

		private bool IsQueuedTutorial(int tutorialId)
		{
			for (int i = 0; i < popupTutorials_.Size(); i++)
			{
				object[] obj = (object[])popupTutorials_.ElementAt(i);
				if (((int[])obj[1])[1] == tutorialId)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Advances the tutorials once a frame. pause == false (game running): discover, count, queue
		/// and finish tutorials by their condition ids; pause == true: only animate the queue.
		/// </summary>
		public void UpdateTutorial(bool pause)
		{
			if (tutorials_ == null || popupTutorials_ == null)
			{
				return;
			}
			tutorialTurnFrame_++;

			// queue animation, closing and removal
			for (int i = popupTutorials_.Size() - 1; i >= 0; i--)
			{
				object[] obj = (object[])popupTutorials_.ElementAt(i);
				int[] info = (int[])obj[1];
				int id = info[1];
				info[0]++;
				if (info[2] == 0 && id >= 0 && id < tutorials_.Length && tutorials_[id].end)
				{
					info[2] = 1;
					info[0] = 0;
				}
				if (info[2] == 1 && info[0] >= TUTORIAL_SLIDE)
				{
					popupTutorials_.RemoveElementAt(i);
				}
			}

			if (pause || save_ == null)
			{
				return;
			}

			for (int i = 0; i < tutorials_.Length; i++)
			{
				Tutorial t = tutorials_[i];
				if (t.end)
				{
					continue;
				}
				bool queued = IsQueuedTutorial(t.id_);
				if (!queued)
				{
					if (t.frame_ == 0 && !CheckTutorialTerm(t.termsScript_discover_))
					{
						continue;
					}
					if (!t.IsDisp())
					{
						t.Update();
					}
					if (t.IsDisp())
					{
						if (t.explain_ == null || t.explain_.Length == 0)
						{
							if (CheckTutorialTerm(t.termsScript_finish_))
							{
								t.end = true;
							}
							continue;
						}
						AddTutorial(t.id_, t.explain_);
					}
					continue;
				}
				// shown: ends when the finish condition holds after the minimum display time
				for (int j = 0; j < popupTutorials_.Size(); j++)
				{
					object[] obj = (object[])popupTutorials_.ElementAt(j);
					int[] info = (int[])obj[1];
					if (info[1] != t.id_ || info[2] != 0)
					{
						continue;
					}
					if (info[0] >= TUTORIAL_MIN_FRAMES && CheckTutorialTerm(t.termsScript_finish_))
					{
						t.end = true;
						info[2] = 1;
						info[0] = 0;
					}
					break;
				}
			}
		}

		/// <summary>Evaluates a tutorial condition id (table at the top of this file).</summary>
		private bool CheckTutorialTerm(int term)
		{
			if (term < 0)
			{
				return false;
			}
			if (term == 0)
			{
				return true;
			}
			int kind = term / 1000;
			int n = term % 1000;
			switch (kind)
			{
				case 1:
					return CheckAlreadyEvent(n);
				case 2:
					return n < findItems_.Length && findItems_[n];
				case 3:
					return port_ != null && n < chipModels_.Length && port_.IsExistChip(n);
				case 4:
					return port_ != null && port_.SearchTerminal(n) != null;
				case 5:
					return GetOpenedRouteNum() >= n;
				case 6:
					{
						int num = 0;
						Ship[] slot = countries_[0].shipSlot_;
						for (int i = 0; i < slot.Length; i++)
						{
							if (slot[i] != null)
							{
								num++;
							}
						}
						return num >= n;
					}
				case 7:
					{
						int num = 0;
						int slots = Clamp(save_.ints[13], 0, commoditySlot_.Length);
						for (int i = 0; i < slots; i++)
						{
							if (commoditySlot_[i][0] != -1)
							{
								num++;
							}
						}
						return num >= n;
					}
				case 8:
					return save_.lngs[0] >= (long)n * 1000;
				case 9:
					return save_.ints[12] >= n;
				case 10:
					return (long)save_.ints[1] * 48 + save_.ints[2] * 4 + save_.ints[3] >= n;
				case 11:
					return save_.ints[5] == n;
				case 12:
					return n < researchItems_.Length && researchItems_[n];
			}
			return false;
		}

		/// <summary>
		/// Draws the queued tutorial hints as a panel hanging from y over the view; with several
		/// queued they take turns. viewX/viewW give the panel width.
		/// </summary>
		public void DrawTutorial(Graphics g, int y, int viewX, int viewY, int viewW, int viewH)
		{
			int n = popupTutorials_.Size();
			if (n == 0)
			{
				return;
			}
			int index = (tutorialTurnFrame_ / TUTORIAL_TURN_FRAMES) % n;
			object[] obj = (object[])popupTutorials_.ElementAt(index);
			string text = (string)obj[0];
			int[] info = (int[])obj[1];

			int x = viewX + 6;
			int w = viewW - 12;
			if (tutorialLayout_ == null || (bool)obj[2] || !object.Equals(tutorialLayoutText_, text))
			{
				tutorialLayout_ = new TextLayout();
				tutorialLayout_.SetSize(w - 10, viewH / 2);
				tutorialLayout_.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				tutorialLayout_.SetLineSpace(2);
				tutorialLayout_.SetText(text == null ? string.Empty : text);
				tutorialLayout_.Flush();
				tutorialLayoutText_ = text;
				obj[2] = false;
			}
			int h = Clamp(tutorialLayout_.GetHeight(), 12, viewH / 2) + 22;

			// slides down when it arrives, up when it closes
			int frame = info[0];
			int offset = 0;
			if (info[2] == 0 && frame < TUTORIAL_SLIDE)
			{
				offset = (TUTORIAL_SLIDE - frame) * h / TUTORIAL_SLIDE;
			}
			else if (info[2] == 1)
			{
				offset = ClampMax(frame, TUTORIAL_SLIDE) * h / TUTORIAL_SLIDE;
			}
			int top = y - offset;

			g.SetColor(Graphics.GetColorOfRGB(20, 40, 90));
			g.FillRect(x, top, w, h);
			g.SetColor(Graphics.GetColorOfRGB(160, 200, 255));
			g.DrawRect(x, top, w - 1, h - 1);
			g.SetColor(Graphics.GetColorOfRGB(255, 230, 120));
			g.DrawString(Language.LT("提示"), x + 5, top + 3);
			if (n > 1)
			{
				DrawTextLayout(g, (index + 1) + "/" + n, x + w - 45, top + 3, 40, 12, Graphics.GetColorOfRGB(255, 230, 120), 10, 36);
			}
			tutorialLayout_.Draw(g, x + 5, top + 18);
		}
	}
}
