/*
 * Tests the trade game's rules on a tiny data set built in memory. Text lines in the data file
 * formats become items, chips, countries, a ship model and terminals on the AppData singleton, and
 * a small zipped map becomes the port. Each test starts from Setup, which rebuilds that state on
 * the one shared AppData object. The tests then check a country's first week, workers' stock
 * reservations, a plant's slot change, formula and script evaluation, and a save and load of ship,
 * country and port compared byte for byte.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using game;
using java.io;
using kairo.unity.util;
using main;
using Xunit;

namespace Trade.Tests
{
	/// <summary>
	/// The game rules of issue [core] through the game classes, built from text lines in the
	/// formats BootForm.Load reads, set on AppData.
	/// </summary>
	public class GameRulesTests
	{
		/// <summary>
		/// Tab-separated lines for Country(id, line); the round-trip test builds the loaded country
		/// from HomeLine again, so it must stay the line Setup uses.
		/// </summary>
		private const string HomeLine = "Home\t5000\t0\t40\t0\t0\t0\t0\t60\t0\t0\t0\t0\tx\t0,3,5,300";
		private const string FarLine = "Far\t20000\t300\t0\t0\t0\t0\t0\t0\t0\t0\t0\t100\tx\t5,40";

		// commodities.txt: name key type category icon price explain flag researchFunds researchTime
		// mat0..4 plantTime findTerms findScript manpower drunk sweets outdoor fat consume demand
		// countryDemands affinity
		private static string ItemLine(string name, int type, int price, int flag, int researchTime, string findScript,
			int manpower, string consume, string demand)
		{
			// Columns not taken as parameters get fixed values, e.g. mat0 is 1 and plantTime 10;
			// the argument order must follow the column list above, or Item reads the wrong
			// fields.
			return string.Join("\t", name, 0, type, 0, 0, price, "x", flag, 0, researchTime, 1, 0, 0, 0, 0, 10, "",
				findScript, manpower, 0, 0, 0, 0, consume, demand, "100,80", "1");
		}

		// chips.txt: name sort sebId frame width height buildWait price upkeep destructCost explain
		// maxStocks productionMaterial productionNum flag
		private static string ChipLine(string name, int maxStocks, int flag)
		{
			// Every chip is 1x1 with zero costs; only maxStocks and flag differ between the models
			// Setup makes.
			return name + "\t0\t0\t0\t1\t1\t0\t0\t0\t0\tx\t" + maxStocks + "\t0\t0\t" + flag;
		}

		/// <summary>
		/// A 17x22 port of walkable ground: workshops at (2,2) (4,2) (6,2), material stores (30) at
		/// (2,6) (4,6), commodity stores (40) at (6,6) (8,6), a plant at (10,6), a berth at (0,21).
		/// </summary>
		private static byte[] MapArchive()
		{
			StringBuilder map = new StringBuilder("1,1,0,0,16,21\n");
			for (int y = 0; y < 22; y++)
			{
				string[] cells = new string[17];
				for (int x = 0; x < 17; x++)
				{
					// Each cell holds a chipModels_ index from Setup followed by "-0"; the port is
					// indexed [y][x], so the cell at (8,6) is read as chips_[6][8].
					int m = (x, y) switch
					{
						(2 or 4 or 6, 2) => 3,
						(2 or 4, 6) => 1,
						(6 or 8, 6) => 2,
						(10, 6) => 4,
						(0, 21) => 16,
						_ => 0,
					};
					cells[x] = m + "-0";
				}
				map.Append(string.Join(",", cells)).Append('\n');
			}
			// leaveOpen is true so the stream outlives the archive, whose disposal writes the zip
			// directory; ToArray must therefore come after the using block.
			MemoryStream ms = new MemoryStream();
			using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			{
				foreach ((string name, string text) in new[] { ("map.txt", map.ToString()), ("ext.txt", "x\n0-0\n") })
				{
					using (Stream s = zip.CreateEntry(name).Open())
					{
						byte[] b = Encoding.UTF8.GetBytes(text);
						s.Write(b, 0, b.Length);
					}
				}
			}
			return ms.ToArray();
		}

		/// <summary>A fresh tiny data set and game state, as BootForm.Load and NewGame leave them.</summary>
		private static AppData Setup()
		{
			// GetInstance returns one shared object, so each field below is overwritten rather
			// than trusted from an earlier test.
			AppData a = AppData.GetInstance();
			string[] items =
			{
				ItemLine("Food", 0, 10, 1, 0, "", 2, "", ""),
				ItemLine("Fur", 0, 10, 0, 0, "", 0, "@3", ""),
				ItemLine("Wood", 0, 10, 0, 0, "", 0, "", ""),
				ItemLine("Ore", 0, 10, 0, 0, "", 0, "", ""),
				ItemLine("Oil", 0, 10, 0, 0, "", 0, "", ""),
				ItemLine("Cake", 2, 50, 0, 0, "6,6", 0, "pop,1000,/", "pop,10,/"),
				ItemLine("Tea", 2, 30, 0, 0, "", 0, "", ""),
				ItemLine("Wine", 2, 80, 0, 100, "", 0, "", ""),
			};
			a.items_ = new Item[items.Length];
			// A flat curve of 48 values of 100, loaded as a demand curve for type 2 goods and as a
			// production curve for every other type.
			string curve = string.Join(",", Enumerable.Repeat("100", 48));
			for (int i = 0; i < items.Length; i++)
			{
				a.items_[i] = new Item(i, items[i]);
				if (a.items_[i].type_ == 2)
				{
					a.items_[i].LoadDemand(curve);
				}
				else
				{
					a.items_[i].LoadProduct(curve);
				}
			}
			// Indices of the three type 2 items (Cake, Tea, Wine), in the order of the three
			// entries of each demandGraph_ row.
			a.demandList_ = new[] { 5, 6, 7 };
			a.shipModels_ = new[] { new Ship("0\tCargo\t30\t100\t0\t500\t0\t10\t1\t0\tx\t2") };
			a.countries_ = new[] { new Country(0, HomeLine), new Country(1, FarLine) };
			// Seventeen models, so index 16 (the berth) exists; findChipModels_ takes its length
			// from this array.
			a.chipModels_ = new ChipModel[17];
			for (int i = 0; i < a.chipModels_.Length; i++)
			{
				string line = i switch
				{
					0 => ChipLine("ground", 0, ChipModel.FLAG_WORKER_MOVE),
					1 => ChipLine("material store", 30, ChipModel.FLAG_MATERIAL_STORE),
					2 => ChipLine("commodity store", 40, ChipModel.FLAG_COMMODITY_STORE),
					3 => ChipLine("workshop", 0, ChipModel.FLAG_WORKSHOP | ChipModel.FLAG_OUTDOOR),
					4 => ChipLine("plant", 0, ChipModel.FLAG_PLANT),
					16 => ChipLine("berth", 0, ChipModel.FLAG_SEA | ChipModel.FLAG_SHIP_MOVE),
					_ => ChipLine("other", 0, 0),
				};
				a.chipModels_[i] = new ChipModel(i, line);
			}
			a.terminals_ = new[] { new TerminalData(0, "Pass\t10\t100\t5\t10\tx"), new TerminalData(1, "Cargo\t10\t100\t5\t10\tx") };
			// One 3-row by 2-column layout of plain ground chips for each of the two TerminalData
			// entries; MapChip takes the column first.
			a.terminalChips_ = new MapChip[2][][];
			for (int k = 0; k < 2; k++)
			{
				a.terminalChips_[k] = new MapChip[3][];
				for (int r = 0; r < 3; r++)
				{
					a.terminalChips_[k][r] = new MapChip[2];
					for (int c = 0; c < 2; c++)
					{
						MapChip chip = new MapChip(c, r);
						chip.SetModelId(0);
						chip.SetFrame(0);
						a.terminalChips_[k][r][c] = chip;
					}
				}
			}
			a.enemies_ = new Enemy[0];
			a.save_ = new SaveProperty(33, 1, 1, 0);
			a.save_.ints[5] = -1;
			a.save_.ints[13] = 1;
			a.findItems_ = new bool[items.Length];
			a.researchItems_ = new bool[items.Length];
			a.itemPlantNum_ = new int[items.Length];
			a.findChipModels_ = new bool[a.chipModels_.Length];
			// Three empty slots with item -1; the PlantChange test reads index 0 as the item and
			// index 1 as on or off.
			a.commoditySlot_ = new[] { new[] { -1, 0, 0 }, new[] { -1, 0, 0 }, new[] { -1, 0, 0 } };
			a.materialStocks_ = new int[5];
			// These lists stay on the singleton and are emptied, not replaced.
			a.ships_.RemoveAllElements();
			a.humans_.RemoveAllElements();
			a.ClearEventEffects();
			a.port_ = new Port();
			a.port_.Init(new JarInflater(MapArchive()));
			for (int y = 0; y < a.port_.chips_.Length; y++)
			{
				for (int x = 0; x < a.port_.chips_[y].Length; x++)
				{
					// Finishing every chip's build lets the stores and plant take part from the
					// start of each test.
					a.port_.chips_[y][x].BuildEnd();
				}
			}
			return a;
		}

		[Fact]
		public void CountryWeekAddsGraphRowsAndConsumesByFormula()
		{
			AppData a = Setup();
			Country home = a.countries_[0];
			Country far = a.countries_[1];
			// Only home's route opens; far stays closed for the last four asserts.
			home.OpenRoute(false);

			home.FirstNewWeek();
			far.FirstNewWeek();

			// demand: Cake's formula pop/10 = 500 less stock 300 → 50 + 200/2; the others 100
			Assert.Equal(1, home.demandGraph_.Size());
			Assert.Equal(new[] { 150, 100, 100 }, (int[])home.demandGraph_.ElementAt(0));
			// production: 200 - 60 * 100% * (50 + 40/2)% for material 0, nothing made elsewhere
			Assert.Equal(new[] { 158, 200, 200, 200, 200 }, (int[])home.productGraph_.ElementAt(0));
			Assert.Equal(295, home.stocks_[5]);
			Assert.Equal(2, home.stocks_[0]);
			Assert.Equal(42, home.manpower_);
			Assert.Equal(299, home.stocksSlow_[5]);
			// a closed route: the graphs move on, nothing is consumed
			Assert.Equal(1, far.demandGraph_.Size());
			Assert.Equal(1, far.productGraph_.Size());
			Assert.Equal(40, far.stocks_[5]);
			Assert.Equal(40, far.stocksSlow_[5]);
		}

		[Fact]
		public void StockReservationsCountOtherWorkersAndStopAtTheStock()
		{
			AppData a = Setup();
			MapChip[][] chips = a.port_.chips_;
			a.materialStocks_[0] = 10;
			a.materialStocks_[1] = 4;
			chips[6][6].GetStocks()[5] = 3;
			chips[6][8].GetStocks()[5] = 6;
			Worker w0 = (Worker)a.port_.workers_.ElementAt(0);
			Worker w1 = (Worker)a.port_.workers_.ElementAt(1);
			Worker w2 = (Worker)a.port_.workers_.ElementAt(2);

			// 3 + 6 from the two commodity stores; 14 is materials 0 to 4 (10 + 4), and 23 adds
			// Cake's 9; the maximum is two material stores of 30.
			Assert.Equal(9, a.GetStock(5));
			Assert.Equal(14, a.GetStockTotal(0, 4));
			Assert.Equal(23, a.GetStockTotal(0, 7));
			Assert.Equal(60, a.GetMaterialStockMax());

			// w0 reserves 8 of the 10, so 2 remain for others; passing w0 leaves its own
			// reservation out and gives back all 10.
			Assert.True(w0.PickItems(new[] { new[] { 0, 8 } }, chips[6][2], null));
			Assert.Equal(2, a.GetStockReserved(0, null));
			Assert.Equal(10, a.GetStockReserved(0, w0));
			Assert.Equal(4, a.GetStockReserved(1, null));
			Assert.Equal(0, a.GetStockReserved(2, null));
			// the next worker gets only what is left, the one after nothing
			Assert.True(w1.PickItems(new[] { new[] { 0, 5 } }, chips[6][4], null));
			Assert.Equal(new[] { 0, 2 }, w1.pickItems_[0]);
			Assert.Equal(0, a.GetStockReserved(0, null));
			Assert.False(w2.PickItems(new[] { new[] { 0, 1 } }, chips[6][2], null));
			Assert.Empty(w2.pickItems_);

			// room: capacity less the pool less what others carry in
			Assert.True(w2.PutItems(new[] { new[] { 1, 7 } }, chips[6][2], null));
			// 60 - 14 - 7 = 39; passing w2 leaves its own 7 out.
			Assert.Equal(60 - 14 - 7, a.GetRestMaterialStockReserved(null));
			Assert.Equal(60 - 14, a.GetRestMaterialStockReserved(w2));
			// the same for a goods store: what a worker carries there is no longer room
			MapChip store = chips[6][6];
			Assert.True(w1.PutItems(new[] { new[] { 5, 4 } }, store, null));
			// 40 - 3 - 4 = 33 for the store at (6,6).
			Assert.Equal(store.GetModel().GetStockMax() - 3 - 4, store.GetRestStockReserved(null));
		}

		[Fact]
		public void PlantChangeTakesTheNextEnabledSlotOrStops()
		{
			AppData a = Setup();
			a.save_.ints[13] = 2;
			MapChip plant = a.port_.chips_[6][10];
			Worker worker = a.port_.AddWorker(plant);
			plant.plantItem_ = 5;
			a.commoditySlot_[0] = new[] { 5, 1, 0 };
			a.commoditySlot_[1] = new[] { 6, 1, 0 };

			// The plant makes item 5 from slot 0, so the next switched-on slot, slot 1 with item
			// 6, is taken.
			Assert.True(worker.PlantChange());
			Assert.Equal(6, plant.plantItem_);
			// every slot switched off: the plant stops
			a.commoditySlot_[0][1] = 0;
			a.commoditySlot_[1][1] = 0;
			Assert.False(worker.PlantChange());
			Assert.Equal(-1, plant.plantItem_);
		}

		[Fact]
		public void FormulaEvaluatesReversePolishWithCountryVariables()
		{
			AppData a = Setup();
			a.save_.ints[2] = 2;
			Country home = a.countries_[0];
			// Tokens are split on commas, parsed, and evaluated for item 5 (Cake) in country c.
			int Calc(string f, Country c) => a.Calculation(a.ParseFormula(StringUtil.Split(f, ",")), c, 5);

			Assert.Equal(10, Calc("7,3,+", home));
			Assert.Equal(4, Calc("7,3,-", home));
			Assert.Equal(21, Calc("7,3,*", home));
			// Division and remainder truncate toward zero: 7/3 is 2 and -7 % 2 is -1.
			Assert.Equal(2, Calc("7,3,/", home));
			Assert.Equal(-1, Calc("-7,2,%", home));
			Assert.Equal(3, Calc("7,3,min", home));
			Assert.Equal(7, Calc("7,3,max", home));
			Assert.Equal(-7, Calc("7,neg", home));
			// the order of the tokens groups
			Assert.Equal(14, Calc("2,3,4,*,+", home));
			Assert.Equal(20, Calc("2,3,+,4,*", home));
			// Left to right: (10 - 4) - 2 = 4.
			Assert.Equal(4, Calc("10,4,-,2,-", home));
			// variables: population, stock of the item and of item 0, manpower, price, month, demand
			Assert.Equal(4700, Calc(" pop , stock , - ", home));
			Assert.Equal(43, Calc("stock0,manpower,+", home));
			// Cake's price is 50, so month evaluates to 3 here.
			Assert.Equal(150, Calc("price,month,*", home));
			// The far country is index 1 of Cake's countryDemands "100,80".
			Assert.Equal(80, Calc("demand", a.countries_[1]));
			// fat falls with outdoor activity, by half at its most
			home.fat_ = 60;
			Assert.Equal(60, Calc("fat", home));
			home.outdoor_ = 100;
			Assert.Equal(30, Calc("fat", home));
			// A null country or a null formula evaluates to 0.
			Assert.Equal(0, Calc("pop", null));
			Assert.Equal(0, a.Calculation(null, home, 5));
		}

		[Fact]
		public void ScriptFindsAnItemAndMakesAnotherResearchable()
		{
			AppData a = Setup();

			// Pairs are split on ':' and ',' with spaces trimmed, the empty pair between "::" is
			// dropped, and an empty string gives no pairs.
			int[][] script = AppData.ReadScript(" 0, 5 :6,7::6,5");
			Assert.Equal(new[] { new[] { 0, 5 }, new[] { 6, 7 }, new[] { 6, 5 } }, script);
			Assert.Empty(AppData.ReadScript(""));

			// In each pair the first number is the command: 0 finds the item named by the second,
			// 6 makes it researchable.
			a.ExecuteScript(script, false, null);

			Assert.True(a.findItems_[5]);
			Assert.Equal(Item.STATE_FINDED, a.items_[5].state_);
			Assert.True(a.researchItems_[7]);
			Assert.False(a.findItems_[7]);
			// a found item is not researched; Cake's own find script (6,6) ran
			Assert.False(a.researchItems_[5]);
			Assert.True(a.researchItems_[6]);
		}

		/// <summary>
		/// Writes the ship count, each ship, country 0 and the port, the order the load below reads
		/// back.
		/// </summary>
		private static byte[] Save(AppData a)
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, a.ships_.Size());
			for (int i = 0; i < a.ships_.Size(); i++)
			{
				((Ship)a.ships_.ElementAt(i)).Serialize(os);
			}
			a.countries_[0].Serialize(os);
			a.port_.Serialize(os);
			return os.ToByteArray();
		}

		[Fact]
		public void ShipCountryAndPortSurviveASaveRoundTrip()
		{
			AppData a = Setup();
			Port port = a.port_;
			Country home = a.countries_[0];
			Ship ship = a.shipModels_[0].Clone();
			a.ships_.AddElement(ship);
			ship.name_ = "玛丽号";
			ship.x_ = 12.5f;
			ship.hp_ = 70;
			ship.state_ = Ship.STATE_TERMINAL_MOOR;
			ship.stocks_[5] = 9;
			ship.progressMile_ = 120;
			ship.isGoUserPort_ = true;
			ship.AddScriptCommandMove(1, 2, 3);
			ship.AddScriptCommandSailing(1);
			// Building creates the port's first terminal, which the ship is then moored at.
			port.Build(1, 12, 12, true, true);
			Terminal terminal = (Terminal)port.terminals_.ElementAt(0);
			terminal.ships_.AddElement(ship);
			ship.stayTerminal_ = terminal;
			port.waitShips_[0] = ship;
			home.shipSlot_[2] = ship;
			home.enterpriseLevel_[2] = 1;
			home.OpenRoute(false);
			home.stocks_[1] = 6;
			home.FirstNewWeek();
			port.chips_[6][8].GetStocks()[5] = 3;
			MapChip plant = port.chips_[6][10];
			plant.plantItem_ = 5;
			plant.plantNorma_ = 2;
			plant.SetWorkTime(7);
			Worker worker = (Worker)port.workers_.ElementAt(0);
			// Worker 0 reserves 2 of the 3 Cakes in the store at (8,6); the loaded worker must
			// keep both the reservation and its pick chip.
			Assert.True(worker.PickItems(new[] { new[] { 5, 2 } }, port.chips_[6][8], null));
			worker.stocks_[5] = 1;
			byte[] saved = Save(a);

			// loaded as LoadGame does: ships first, then the country, the port, the ships' links
			a.ships_.RemoveAllElements();
			// A blank ship is put into ships_ before anything is read, and the country and port
			// are rebuilt fresh, so every value checked below comes from the saved bytes.
			Ship ship2 = new Ship();
			a.ships_.AddElement(ship2);
			Country home2 = a.countries_[0] = new Country(0, HomeLine);
			a.port_ = new Port();
			a.port_.Init(new JarInflater(MapArchive()));
			ByteArrayInputStream stream = new ByteArrayInputStream(saved);
			Assert.Equal(1, StreamUtil.ReadInt(stream));
			ship2.Deserialize(stream);
			home2.Deserialize(stream);
			a.port_.Deserialize(stream);
			// Runs after the port is read; the ship's stayTerminal_ is then checked against the
			// new port's terminal.
			ship2.DeserializeFinal();

			// Saving the loaded state must give the same bytes, so any field read back differently
			// fails here before the checks below.
			Assert.Equal(saved, Save(a));
			Assert.Equal("玛丽号", ship2.name_);
			Assert.Equal(12.5f, ship2.x_);
			Assert.Equal(70, ship2.hp_);
			Assert.Equal(Ship.STATE_TERMINAL_MOOR, ship2.state_);
			Assert.Equal(9, ship2.stocks_[5]);
			Assert.Equal(new[] { Ship.SCR_SAILING, 1 }, (int[])ship2.script_.ElementAt(1));
			Terminal terminal2 = (Terminal)a.port_.terminals_.ElementAt(0);
			// Assert.Same checks that links point at the newly loaded objects, not at equal
			// copies.
			Assert.Same(terminal2, ship2.stayTerminal_);
			Assert.Same(ship2, terminal2.ships_.ElementAt(0));
			Assert.Same(ship2, a.port_.waitShips_[0]);
			Assert.Same(ship2, home2.shipSlot_[2]);
			Assert.True(home2.isOpenedRoute_);
			Assert.Equal(home.demandGraph_.ElementAt(0), home2.demandGraph_.ElementAt(0));
			Assert.Equal(home.stocks_, home2.stocks_);
			Assert.Equal(1, home2.consumeTermWeek_.Size());
			Worker worker2 = (Worker)a.port_.workers_.ElementAt(0);
			Assert.Same(worker2, a.port_.chips_[2][2].worker_);
			Assert.Same(a.port_.chips_[6][8], worker2.pickChip_);
			Assert.Equal(new[] { 5, 2 }, worker2.pickItems_[0]);
			Assert.Equal(3, a.port_.chips_[6][8].GetStock(5));
			Assert.Equal(5, a.port_.chips_[6][10].plantItem_);
			Assert.Equal(7, a.port_.chips_[6][10].GetWorkTime());
			// The map holds two commodity stores, at (6,6) and (8,6).
			Assert.Equal(2, a.port_.GetCommodityStores().Size());
		}
	}
}
