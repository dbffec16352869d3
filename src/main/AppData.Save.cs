// Save data, network and resource names of AppData.
//
// ---- Server CGIs ----------------------------------------------------------------------------
// Every URL starts with kairo.common.cfg.Config.SERVER (TRADE_SERVER, default
// http://127.0.0.1:18080/), reached through kairo.unity.io.Http; a reply outside 2xx throws.
//   regist.php?id=<user id>&score=<score>&pid=<Config.PID>&ver=<106>        GET
//       Registration, every 30 starts. Reply: UTF-8 text, lines separated by "\n":
//       line 0 "OK", line 1 the app's latest version as a decimal number (above 106 asks the
//       player to update).
//   score.php?id=<user id>&pid=<Config.PID>                                  GET
//       Reply: UTF-8 text, line 0 "OK", line 1 the scores kept for the player, comma-separated
//       decimal longs; an empty entry means no score.
//   dl.php?file=<name>                                                      GET
//       One of the data files of strDatFileName_. Reply: binary, big-endian (StreamUtil):
//       int n, then n records, each int byte count + bytes; the records go to record store 1 in
//       this order, file i starting at record dataFileHead_[i].
//   sendsave.php?slot=<slot>&err=<0|1>&pid=<Config.PID>                     POST
//       Sends the saves to support. Body: binary (StreamUtil): string message, int
//       ERR_FORM_LINE, string ERR_OBJ_FUNC, int ERR_OBJ_LINE, block system save (record 0 of store
//       0), block game save (record 1+slot of store 0); a block is an int byte count + bytes, -1
//       when the record cannot be read. Reply: anything (not read).
//   save.bin                                                                GET (TitleForm, debug)
//       A game save, written to the current slot as it is.
//
// ---- Saves (record store 0, StreamUtil, big-endian) -------------------------------------------
// Record 0, system save: int 0x54525359 ("TRSY"), SaveProperty sysSave_:
//   ints[0] version (106), [1] flags (1 = data downloaded), [2] download file index, [3] speed
//   0/1, [4] music volume 0..5, [5] effect volume 0..5, [6] starts left before registering,
//   [7]/[8] high score high/low 32 bits, [9]/[10] score read from the server, [11..14] date of
//   slots 0..3 (year*10000 + month*100 + week, 0-based; -1 empty), [15] display 0 speed / 1
//   quality, [18] pad mode, [19] tickets waiting for a game;
//   strs[0] high score holder, [2..5] country names of slots 0..3;
//   pros[0].ints[item] = 1 collected in a finished game, pros[1].ints[look] = 1 customer seen;
//   then the online service's system data (length-prefixed, KairoBase.WriteSystemData).
// Record 1+slot, game save: int 0x54524741 ("TRGA"), then
//   SaveProperty save_ (ints 33, lngs[0] money, strs[0] country name);
//   model states: int n + n Item, int n + n ChipModel, int n + n TerminalData, int n + n
//   Tutorial (their own Serialize), int n + n ship models {int stateFind, bool new};
//   bool arrays findItems_, researchItems_, findChipModels_, findTerminals_, findShips_ and int
//   arrays buyShipCount_, eventNum_, materialStocks_, materialConfig_, itemPlantNum_ (each int n
//   + n values); int n + n commodity slots (int array each); int n + n popup tutorials {string
//   text, int array}; the running event effects (AppData.SerializeEventEffects);
//   int n + n Ship; int n + n Country; Port; int n + n Enemy; HUMANS humans_; bool + Bus;
//   the online service's game data (length-prefixed, KairoBase.WriteGameData).
// STOCK = int n + n ints; SCRIPTS = int n + n {int n + n ints}; HUMANS = int n (-1 for none) +
// n Human; GRAPH = int n + n {int n + n ints}.
using System;
using cfg;
using game;
using java.io;
using java.net;
using java.util;
using kairo.common.cfg;
using kairo.unity.io;
using kairo.unity.util;

namespace main
{
	public partial class AppData
	{
		/** このアプリのバージョン */
		private const int APPLI_VERSION = 106;
		private const int SYS_SAVE_MAGIC = 0x54525359;
		private const int GAME_SAVE_MAGIC = 0x54524741;
		private const int SYS_INT_NUM = 20;
		private const int SYS_STR_NUM = 6;
		private const int SYS_PRO_NUM = 2;
		/** sysSave_.ints: 枠 0..3 の日付 */
		public const int SYS_SLOT_DATE = 11;
		/** sysSave_.ints: ゲーム外で受け取ったチケット */
		private const int SYS_TICKET = 19;
		private const int SAVE_SLOT_NUM = 4;
		private const int SAVE_INT_NUM = 33;
		/** 最初の資金 */
		private const long START_MONEY = 30000L;
		/** MyConfig.MUCH_MONEY の資金 */
		private const long MUCH_MONEY = 99999999L;
		/** ターミナル 1 (貨物): 最初から建てられる */
		private const int FIRST_TERMINAL = 1;

		private static readonly object saveLock_ = new object();

		/** ダウンロードするデータファイル (記録ストア 1 に順に追加) */
		public static readonly string[] strDatFileName_ = new string[]
		{
			"common",	// 0, 1 共通 UI, タイトル
			"port",		// 2..7 港, チップ, 季節のチップ
			"world",	// 8..13 世界地図, 客, ワーカー, バス, 戦闘, 国
			"sound",	// 14
			"ships",	// 15..23
			"events",	// 24, 25
			"extra",	// 26..28 電車, カイロ君, 追加チップ
			"data",		// 29 データ
		};

		/** ファイル i の最初の記録番号; 最後は記録の総数 */
		public static readonly int[] dataFileHead_ = new int[] { 0, 2, 8, 14, 15, 24, 26, 29, 30 };

		/**
		 * [記録ストア][記録] のファイル名. [1][14] のサウンドはアプリに同梱のファイル
		 * (Storage 3) から読む.
		 */
		public static readonly string[][] RS_FILE_NAMES = new string[][]
		{
			new string[] { "system.sav", "save0.sav", "save1.sav", "save2.sav", "save3.sav" },
			new string[]
			{
				"com.dat", "title.dat", "port.dat", "chip.dat", "chip_spring.dat", "chip_summer.dat", "chip_autumn.dat",
				"chip_winter.dat", "map.dat", "human.dat", "worker.dat", "bus.dat", "battle.dat", "country.dat", "sound.dat",
				"ship0.dat", "ship1.dat", "ship2.dat", "ship3.dat", "ship4.dat", "ship5.dat", "ship6.dat", "ship7.dat",
				"ship8.dat", "event0.dat", "event1.dat", "track.dat", "kairo.dat", "optchip.dat", "data.dat",
			},
		};

		/** サーバー */
		public static string URL
		{
			get { return Config.SERVER; }
		}

		/** 公式サイト */
		public static string SITE_URL
		{
			get { return Config.SERVER + "site/"; }
		}

		// ===============
		//   システムデータ
		// ===============
		/// <summary>The system save of a first start.</summary>
		public void InitSystemSaveData()
		{
			SaveProperty sys = new SaveProperty(SYS_INT_NUM, 0, SYS_STR_NUM, SYS_PRO_NUM);
			sys.ints[0] = APPLI_VERSION;
			sys.ints[4] = 3;
			sys.ints[5] = 3;
			for (int i = 0; i < SAVE_SLOT_NUM; i++)
			{
				sys.ints[SYS_SLOT_DATE + i] = -1;
			}
			sys.ints[18] = 1;
			sys.pros[0].ints = new int[0];
			sys.pros[1].ints = new int[HumanLookNum()];
			sysSave_ = sys;
		}

		/// <summary>Reads the system save; false when there is none or it cannot be read.</summary>
		public bool LoadSystem()
		{
			try
			{
				ByteArrayInputStream stream = new ByteArrayInputStream(RecordStore.ReadRecord(0, 0));
				if (StreamUtil.ReadInt(stream) != SYS_SAVE_MAGIC)
				{
					return false;
				}
				SaveProperty sys = new SaveProperty();
				sys.Deserialize(stream);
				if (sys.ints == null || sys.ints.Length < SYS_INT_NUM || sys.strs == null || sys.strs.Length < SYS_STR_NUM
					|| sys.pros == null || sys.pros.Length < SYS_PRO_NUM || sys.pros[0] == null || sys.pros[1] == null)
				{
					return false;
				}
				int[] seen = sys.pros[1].ints;
				if (seen == null || seen.Length < HumanLookNum())
				{
					sys.pros[1].ints = new int[HumanLookNum()];
					if (seen != null)
					{
						Array.Copy(seen, sys.pros[1].ints, seen.Length);
					}
				}
				sysSave_ = sys;
				system.KairoService.GetInstance().LoadSystemData(stream.Available() > 0 ? StreamUtil.Read(stream, true) : null);
				return true;
			}
			catch (Exception e)
			{
				Log.Info("the system save could not be read", e);
				return false;
			}
		}

		/// <summary>Writes the system save to record 0 of store 0; throws when it cannot.</summary>
		public void SaveSystem()
		{
			lock (saveLock_)
			{
				ByteArrayOutputStream os = new ByteArrayOutputStream();
				StreamUtil.WriteInt(os, SYS_SAVE_MAGIC);
				sysSave_.Serialize(os);
				StreamUtil.Write(os, system.KairoService.GetInstance().WriteSystemData(), true);
				WriteSaveRecord(0, os.ToByteArray());
			}
		}

		// ===============
		//   ゲームデータ
		// ===============
		/// <summary>
		/// A new game in slot <paramref name="slot"/>: fresh tables and map, the starting money, the
		/// buildings already standing on the map at work, the player's own route open, then the
		/// debug settings of MyConfig. The caller names the country.
		/// </summary>
		public void NewGame(int slot)
		{
			ReloadGameData();
			ResetGameState();
			save_ = new SaveProperty(SAVE_INT_NUM, 1, 1, 0);
			save_.ints[5] = -1;
			save_.ints[13] = 1;
			for (int i = 25; i <= 30; i++)
			{
				save_.ints[i] = -1;
			}
			save_.ints[31] = -1;
			for (int i = 15; i <= 24; i++)
			{
				save_.ints[i] = 1;
			}
			save_.lngs[0] = MyConfig.MUCH_MONEY ? MUCH_MONEY : START_MONEY;
			currentSaveSlot_ = slot;
			TakeWaitingTickets();

			// The buildable facilities already on the map are known from the start, as is the cargo
			// terminal; everything on the map counts as built.
			for (int i = 0; i < chipModels_.Length; i++)
			{
				if (BitUtil.Check(chipModels_[i].flag_, ChipModel.FLAG_BUILD) && port_.GetChipNum(i) > 0)
				{
					FindChipModel(i);
				}
			}
			findTerminals_[FIRST_TERMINAL] = true;
			terminals_[FIRST_TERMINAL].state_ = TerminalData.STATE_FINDED;
			for (int y = 0; y < port_.chips_.Length; y++)
			{
				for (int x = 0; x < port_.chips_[y].Length; x++)
				{
					port_.chips_[y][x].BuildEnd();
				}
			}
			countries_[0].OpenRoute(false);
			UpdateFindItem(false, 0xffffffff);
			ApplyDebugConfig();
			system.KairoService.GetInstance().NewGameData(false);
		}

		/// <summary>Loads the game of slot <paramref name="slot"/>; throws when it cannot.</summary>
		public void LoadGame(int slot)
		{
			ByteArrayInputStream stream = new ByteArrayInputStream(RecordStore.ReadRecord(0, slot + 1));
			if (StreamUtil.ReadInt(stream) != GAME_SAVE_MAGIC)
			{
				throw new System.IO.IOException("slot " + slot + " holds no game");
			}
			ReloadGameData();
			ResetGameState();
			SaveProperty save = new SaveProperty();
			save.Deserialize(stream);
			if (save.ints == null || save.ints.Length < SAVE_INT_NUM || save.lngs == null || save.lngs.Length < 1
				|| save.strs == null || save.strs.Length < 1)
			{
				throw new System.IO.IOException("slot " + slot + " holds a game save of another layout");
			}
			save_ = save;

			CheckCount(stream, items_.Length, "items");
			for (int i = 0; i < items_.Length; i++)
			{
				items_[i].Deserialize(stream);
			}
			CheckCount(stream, chipModels_.Length, "chip models");
			for (int i = 0; i < chipModels_.Length; i++)
			{
				chipModels_[i].Deserialize(stream);
			}
			CheckCount(stream, terminals_.Length, "terminals");
			for (int i = 0; i < terminals_.Length; i++)
			{
				terminals_[i].Deserialize(stream);
			}
			CheckCount(stream, tutorials_.Length, "tutorials");
			for (int i = 0; i < tutorials_.Length; i++)
			{
				tutorials_[i].Deserialize(stream);
			}
			CheckCount(stream, shipModels_.Length, "ship models");
			for (int i = 0; i < shipModels_.Length; i++)
			{
				shipModels_[i].stateFind_ = StreamUtil.ReadInt(stream);
				shipModels_[i].new_ = StreamUtil.ReadBoolean(stream);
			}

			ReadBools(stream, findItems_);
			ReadBools(stream, researchItems_);
			ReadBools(stream, findChipModels_);
			ReadBools(stream, findTerminals_);
			ReadBools(stream, findShips_);
			ReadInts(stream, buyShipCount_);
			ReadInts(stream, eventNum_);
			ReadInts(stream, materialStocks_);
			ReadInts(stream, materialConfig_);
			ReadInts(stream, itemPlantNum_);
			int num = StreamUtil.ReadInt(stream);
			for (int i = 0; i < num; i++)
			{
				ReadInts(stream, i < commoditySlot_.Length ? commoditySlot_[i] : new int[3]);
			}
			num = StreamUtil.ReadInt(stream);
			for (int i = 0; i < num; i++)
			{
				string text = StreamUtil.ReadString(stream);
				int[] info = new int[StreamUtil.ReadInt(stream)];
				for (int k = 0; k < info.Length; k++)
				{
					info[k] = StreamUtil.ReadInt(stream);
				}
				// The text is laid out anew after loading.
				popupTutorials_.AddElement(new object[] { text, info, true });
			}
			DeserializeEventEffects(stream);

			// Ships first, all of them: passengers, the bus, terminals, workers, enemies and
			// countries refer to ships by their index in ships_.
			num = StreamUtil.ReadInt(stream);
			for (int i = 0; i < num; i++)
			{
				ships_.AddElement(new Ship());
			}
			for (int i = 0; i < num; i++)
			{
				((Ship)ships_.ElementAt(i)).Deserialize(stream);
			}
			CheckCount(stream, countries_.Length, "countries");
			for (int i = 0; i < countries_.Length; i++)
			{
				countries_[i].Deserialize(stream);
			}
			port_.Deserialize(stream);
			CheckCount(stream, enemies_.Length, "enemies");
			for (int i = 0; i < enemies_.Length; i++)
			{
				enemies_[i].Deserialize(stream);
			}
			for (int i = 0; i < ships_.Size(); i++)
			{
				((Ship)ships_.ElementAt(i)).DeserializeFinal();
			}
			Vector humans = DeserializeHumans(stream);
			for (int i = 0; humans != null && i < humans.Size(); i++)
			{
				humans_.AddElement(humans.ElementAt(i));
			}
			if (StreamUtil.ReadBoolean(stream))
			{
				bus_ = new Bus();
				bus_.Deserialize(stream);
			}
			system.KairoService.GetInstance().LoadGameData(stream.Available() > 0 ? StreamUtil.Read(stream, true) : null);
			currentSaveSlot_ = slot;
			TakeWaitingTickets();
		}

		/// <summary>
		/// Writes the game to the current slot, then the slot's date and name into the system
		/// save; throws when it cannot.
		/// </summary>
		public void SaveGame()
		{
			lock (saveLock_)
			{
				ByteArrayOutputStream os = new ByteArrayOutputStream();
				StreamUtil.WriteInt(os, GAME_SAVE_MAGIC);
				save_.Serialize(os);
				StreamUtil.WriteInt(os, items_.Length);
				for (int i = 0; i < items_.Length; i++)
				{
					items_[i].Serialize(os);
				}
				StreamUtil.WriteInt(os, chipModels_.Length);
				for (int i = 0; i < chipModels_.Length; i++)
				{
					chipModels_[i].Serialize(os);
				}
				StreamUtil.WriteInt(os, terminals_.Length);
				for (int i = 0; i < terminals_.Length; i++)
				{
					terminals_[i].Serialize(os);
				}
				StreamUtil.WriteInt(os, tutorials_.Length);
				for (int i = 0; i < tutorials_.Length; i++)
				{
					tutorials_[i].Serialize(os);
				}
				StreamUtil.WriteInt(os, shipModels_.Length);
				for (int i = 0; i < shipModels_.Length; i++)
				{
					StreamUtil.WriteInt(os, shipModels_[i].stateFind_);
					StreamUtil.WriteBoolean(os, shipModels_[i].new_);
				}

				WriteBools(os, findItems_);
				WriteBools(os, researchItems_);
				WriteBools(os, findChipModels_);
				WriteBools(os, findTerminals_);
				WriteBools(os, findShips_);
				WriteInts(os, buyShipCount_);
				WriteInts(os, eventNum_);
				WriteInts(os, materialStocks_);
				WriteInts(os, materialConfig_);
				WriteInts(os, itemPlantNum_);
				StreamUtil.WriteInt(os, commoditySlot_.Length);
				for (int i = 0; i < commoditySlot_.Length; i++)
				{
					WriteInts(os, commoditySlot_[i]);
				}
				StreamUtil.WriteInt(os, popupTutorials_.Size());
				for (int i = 0; i < popupTutorials_.Size(); i++)
				{
					object[] tutorial = (object[])popupTutorials_.ElementAt(i);
					StreamUtil.WriteString(os, (string)tutorial[0]);
					WriteInts(os, (int[])tutorial[1]);
				}
				SerializeEventEffects(os);

				StreamUtil.WriteInt(os, ships_.Size());
				for (int i = 0; i < ships_.Size(); i++)
				{
					((Ship)ships_.ElementAt(i)).Serialize(os);
				}
				StreamUtil.WriteInt(os, countries_.Length);
				for (int i = 0; i < countries_.Length; i++)
				{
					countries_[i].Serialize(os);
				}
				port_.Serialize(os);
				StreamUtil.WriteInt(os, enemies_.Length);
				for (int i = 0; i < enemies_.Length; i++)
				{
					enemies_[i].Serialize(os);
				}
				SerializeHumans(os, humans_);
				StreamUtil.WriteBoolean(os, bus_ != null);
				if (bus_ != null)
				{
					bus_.Serialize(os);
				}
				StreamUtil.Write(os, system.KairoService.GetInstance().WriteGameData(), true);
				WriteSaveRecord(currentSaveSlot_ + 1, os.ToByteArray());

				sysSave_.ints[SYS_SLOT_DATE + currentSaveSlot_] = save_.ints[1] * 10000 + save_.ints[2] * 100 + save_.ints[3];
				sysSave_.strs[2 + currentSaveSlot_] = save_.strs[0];
				SaveSystem();
			}
		}

		/// <summary>
		/// Reads again, from the data archive (record 29 of store 1) and the port archive (record
		/// 2), every table whose objects carry game state, as BootForm.Load reads them.
		/// </summary>
		private void ReloadGameData()
		{
			JarInflater jar = new JarInflater(RecordStore.ReadRecord(1, 29));
			try
			{
				string[] lines = StringUtil.LoadStringArray(jar, "commodities.txt");
				items_ = new Item[lines.Length];
				for (int k = 0; k < items_.Length; k++)
				{
					items_[k] = new Item(k, lines[k]);
				}
				lines = StringUtil.LoadStringArray(jar, "ships.txt");
				shipModels_ = new Ship[lines.Length];
				for (int k = 0; k < lines.Length; k++)
				{
					shipModels_[k] = new Ship(lines[k]);
				}
				lines = StringUtil.LoadStringArray(jar, "events.txt");
				eventData_ = new EventData[lines.Length];
				for (int k = 0; k < lines.Length; k++)
				{
					eventData_[k] = new EventData(k, lines[k]);
				}
				lines = StringUtil.LoadStringArray(jar, "countries.txt");
				countries_ = new Country[lines.Length];
				for (int k = 0; k < lines.Length; k++)
				{
					countries_[k] = new Country(k, lines[k]);
				}
				lines = StringUtil.LoadStringArray(jar, "chips.txt");
				chipModels_ = new ChipModel[lines.Length];
				for (int k = 0; k < lines.Length; k++)
				{
					chipModels_[k] = new ChipModel(k, lines[k]);
				}
				lines = StringUtil.LoadStringArray(jar, "terminals.txt");
				terminals_ = new TerminalData[lines.Length];
				for (int k = 0; k < lines.Length; k++)
				{
					terminals_[k] = new TerminalData(k, lines[k]);
				}
				lines = StringUtil.LoadStringArray(jar, "enemies.txt");
				enemies_ = new Enemy[lines.Length];
				for (int k = 0; k < lines.Length; k++)
				{
					enemies_[k] = new Enemy(k, lines[k]);
				}
				lines = StringUtil.LoadStringArray(jar, "item.txt");
				int num = 0;
				for (int k = 0; k < items_.Length; k++)
				{
					if (items_[k].type_ == Item.TYPE_INDUSTRY || items_[k].type_ == Item.TYPE_FUEL)
					{
						items_[k].LoadDemand(lines[num++]);
					}
				}
				lines = StringUtil.LoadStringArray(jar, "product.txt");
				num = 0;
				for (int k = 0; k < items_.Length; k++)
				{
					if (items_[k].type_ == Item.TYPE_MATERIAL || items_[k].type_ == Item.TYPE_FUEL)
					{
						items_[k].LoadProduct(lines[num++]);
					}
				}
				lines = StringUtil.LoadStringArray(jar, "tutorial.txt");
				tutorials_ = new Tutorial[lines.Length];
				for (int k = 0; k < lines.Length; k++)
				{
					tutorials_[k] = new Tutorial(k, lines[k]);
				}
			}
			finally
			{
				jar.Close();
			}
			jar = new JarInflater(RecordStore.ReadRecord(1, 2));
			try
			{
				port_ = new Port();
				port_.Init(jar);
			}
			finally
			{
				jar.Close();
			}
		}

		/// <summary>Empty lists and arrays for the tables just read; no enemy out.</summary>
		private void ResetGameState()
		{
			ships_.RemoveAllElements();
			humans_.RemoveAllElements();
			destructSmokes_.RemoveAllElements();
			popupTutorials_.RemoveAllElements();
			ClearPopupMessages();
			ClearEventEffects();
			bus_ = null;
			findItems_ = new bool[items_.Length];
			researchItems_ = new bool[items_.Length];
			findChipModels_ = new bool[chipModels_.Length];
			findTerminals_ = new bool[terminals_.Length];
			findShips_ = new bool[shipModels_.Length];
			buyShipCount_ = new int[shipModels_.Length];
			eventNum_ = new int[eventData_.Length];
			commoditySlot_ = new int[COMMODITY_SLOT_MAX][];
			for (int i = 0; i < commoditySlot_.Length; i++)
			{
				commoditySlot_[i] = new int[] { -1, 0, 0 };
			}
			saleEffectFrame_ = new int[COMMODITY_SLOT_MAX];
			materialStocks_ = new int[MATERIAL_NUM];
			materialConfig_ = new int[MATERIAL_NUM * 3];
			for (int i = 0; i < MATERIAL_NUM; i++)
			{
				materialConfig_[i * 3 + 1] = 20;
				materialConfig_[i * 3 + 2] = 20;
			}
			// Each material comes from the country that makes the most of it.
			materialCountry_ = new int[MATERIAL_NUM];
			for (int m = 0; m < MATERIAL_NUM; m++)
			{
				int most = 0;
				for (int c = 1; c < countries_.Length; c++)
				{
					if (countries_[c].product_[m] > most)
					{
						most = countries_[c].product_[m];
						materialCountry_[m] = c;
					}
				}
			}
			itemPlantNum_ = new int[items_.Length];
			for (int i = 0; i < enemies_.Length; i++)
			{
				enemies_[i].Init();
			}
			offscreenCamX_ = int.MaxValue;
		}

		/// <summary>The debug settings of MyConfig, for a new game.</summary>
		private void ApplyDebugConfig()
		{
			if (MyConfig.ALL_FIND_ITEMS)
			{
				for (int i = 0; i < items_.Length; i++)
				{
					findItems_[i] = true;
					items_[i].ChangeState(Item.STATE_FINDED);
				}
			}
			if (MyConfig.ALL_BUILD_CHIPS)
			{
				for (int i = 0; i < chipModels_.Length; i++)
				{
					if (BitUtil.Check(chipModels_[i].flag_, ChipModel.FLAG_BUILD))
					{
						FindChipModel(i);
					}
				}
			}
			if (MyConfig.ALL_BUILD_TERMINALS)
			{
				for (int i = 0; i < terminals_.Length; i++)
				{
					findTerminals_[i] = true;
					terminals_[i].ChangeState(TerminalData.STATE_FINDED);
				}
			}
			if (MyConfig.ALL_SALE_SHIPS)
			{
				for (int i = 0; i < findShips_.Length; i++)
				{
					FindShip(i);
				}
			}
			if (MyConfig.ALL_TOURS)
			{
				// Tours need a passenger ship, the passenger terminal and the sea chart (item key 18).
				for (int i = Ship.TYPE_TOUR1; i <= Ship.TYPE_TOUR3 && i < findShips_.Length; i++)
				{
					FindShip(i);
				}
				findTerminals_[0] = true;
				terminals_[0].ChangeState(TerminalData.STATE_FINDED);
				if (GetItemId(18) >= 0)
				{
					SetFindItem(GetItemId(18));
				}
			}
			if (MyConfig.ALL_OPEN_COUNTRY)
			{
				for (int i = 1; i < countries_.Length; i++)
				{
					if (!countries_[i].isOpenedRoute_)
					{
						countries_[i].OpenRoute(false);
					}
				}
			}
			if (MyConfig.NONE_ENEMY)
			{
				for (int i = 0; i < enemies_.Length; i++)
				{
					enemies_[i].isInfest_ = false;
				}
			}
		}

		private void FindChipModel(int id)
		{
			findChipModels_[id] = true;
			chipModels_[id].state_ = ChipModel.STATE_FINDED;
		}

		private void FindShip(int type)
		{
			findShips_[type] = true;
			shipModels_[type].ChangeStateFind(Ship.STATE_FINDED);
		}

		/// <summary>Tickets received while no game was played go into this one.</summary>
		private void TakeWaitingTickets()
		{
			if (sysSave_ != null && sysSave_.ints[SYS_TICKET] > 0)
			{
				save_.ints[32] = Clamp(save_.ints[32] + sysSave_.ints[SYS_TICKET], 0, TICKET_MAX);
				sysSave_.ints[SYS_TICKET] = 0;
			}
		}

		/// <summary>The number of customer looks: one more than the highest in COUNTRY_CHARACTER.</summary>
		private static int HumanLookNum()
		{
			int max = -1;
			for (int c = 0; c < COUNTRY_CHARACTER.Length; c++)
			{
				for (int k = 0; k < COUNTRY_CHARACTER[c].Length; k++)
				{
					for (int i = 0; i < COUNTRY_CHARACTER[c][k].Length; i++)
					{
						max = System.Math.Max(max, COUNTRY_CHARACTER[c][k][i]);
					}
				}
			}
			return max + 1;
		}

		private static void WriteSaveRecord(int n, byte[] data)
		{
			RecordStore rs = RecordStore.OpenRecordStore(0);
			try
			{
				rs.WriteRecord(n, data);
			}
			finally
			{
				rs.CloseRecordStore();
			}
		}

		private static void CheckCount(InputStream stream, int num, string what)
		{
			int saved = StreamUtil.ReadInt(stream);
			if (saved != num)
			{
				throw new System.IO.IOException("the save holds " + saved + " " + what + ", the data " + num);
			}
		}

		private static void WriteBools(OutputStream os, bool[] values)
		{
			StreamUtil.WriteInt(os, values.Length);
			for (int i = 0; i < values.Length; i++)
			{
				StreamUtil.WriteBoolean(os, values[i]);
			}
		}

		/// <summary>Fills <paramref name="target"/> in place with what fits of the saved values.</summary>
		private static void ReadBools(InputStream stream, bool[] target)
		{
			int num = StreamUtil.ReadInt(stream);
			for (int i = 0; i < num; i++)
			{
				bool value = StreamUtil.ReadBoolean(stream);
				if (i < target.Length)
				{
					target[i] = value;
				}
			}
		}

		private static void WriteInts(OutputStream os, int[] values)
		{
			StreamUtil.WriteInt(os, values.Length);
			for (int i = 0; i < values.Length; i++)
			{
				StreamUtil.WriteInt(os, values[i]);
			}
		}

		/// <summary>Fills <paramref name="target"/> in place with what fits of the saved values.</summary>
		private static void ReadInts(InputStream stream, int[] target)
		{
			int num = StreamUtil.ReadInt(stream);
			for (int i = 0; i < num; i++)
			{
				int value = StreamUtil.ReadInt(stream);
				if (i < target.Length)
				{
					target[i] = value;
				}
			}
		}

		// ===============
		//   保存の部品
		// ===============
		public void SerializeStock(OutputStream os, int[] stocks)
		{
			WriteInts(os, stocks);
		}

		/// <summary>Reads a stock array into <paramref name="stocks"/> (sized to the items).</summary>
		public void DeserializeStock(InputStream stream, int[] stocks)
		{
			ReadInts(stream, stocks);
		}

		/// <summary>Script commands: int arrays of any length.</summary>
		public void SerializeScripts(OutputStream os, Vector scripts)
		{
			StreamUtil.WriteInt(os, scripts.Size());
			for (int i = 0; i < scripts.Size(); i++)
			{
				WriteInts(os, (int[])scripts.ElementAt(i));
			}
		}

		public Vector DeserializeScripts(InputStream stream)
		{
			Vector scripts = new Vector();
			int num = StreamUtil.ReadInt(stream);
			for (int i = 0; i < num; i++)
			{
				int[] command = new int[StreamUtil.ReadInt(stream)];
				for (int k = 0; k < command.Length; k++)
				{
					command[k] = StreamUtil.ReadInt(stream);
				}
				scripts.AddElement(command);
			}
			return scripts;
		}

		/// <summary>A list of humans; a ship without passengers has none (null).</summary>
		public void SerializeHumans(OutputStream os, Vector humans)
		{
			if (humans == null)
			{
				StreamUtil.WriteInt(os, -1);
				return;
			}
			StreamUtil.WriteInt(os, humans.Size());
			for (int i = 0; i < humans.Size(); i++)
			{
				((Human)humans.ElementAt(i)).Serialize(os);
			}
		}

		public Vector DeserializeHumans(InputStream stream)
		{
			int num = StreamUtil.ReadInt(stream);
			if (num < 0)
			{
				return null;
			}
			Vector humans = new Vector();
			for (int i = 0; i < num; i++)
			{
				Human human = new Human();
				human.Deserialize(stream);
				humans.AddElement(human);
			}
			return humans;
		}

		/// <summary>A graph: one int array per week.</summary>
		public void SerializeGraph(OutputStream os, Vector graph)
		{
			SerializeScripts(os, graph);
		}

		public Vector DeserializeGraph(InputStream stream)
		{
			return DeserializeScripts(stream);
		}

		// ===============
		//   通信
		// ===============
		/// <summary>Registers the player with the server; the reply's line 1 is the latest version.</summary>
		public byte[] CgiRegist(string id, string score)
		{
			return Http.Connect(URL + "regist.php?id=" + URLEncoder.Encode(id) + "&score=" + URLEncoder.Encode(score)
				+ "&pid=" + Config.PID + "&ver=" + APPLI_VERSION, null, false);
		}

		/// <summary>The scores the server keeps for the player: line 1, comma-separated.</summary>
		public byte[] CgiGetScore(string id)
		{
			return Http.Connect(URL + "score.php?id=" + URLEncoder.Encode(id) + "&pid=" + Config.PID, null, false);
		}

		/// <summary>The records of data file <paramref name="fileName"/> from <paramref name="server"/> (URL when null).</summary>
		public byte[][] PhpDlFile(string server, string fileName)
		{
			byte[] reply = Http.Connect((server ?? URL) + "dl.php?file=" + URLEncoder.Encode(fileName), null, false);
			ByteArrayInputStream stream = new ByteArrayInputStream(reply);
			byte[][] records = new byte[StreamUtil.ReadInt(stream)][];
			for (int i = 0; i < records.Length; i++)
			{
				records[i] = StreamUtil.Read(stream, true);
				if (records[i] == null)
				{
					throw new System.IO.IOException("record " + i + " of " + fileName + " is missing");
				}
			}
			return records;
		}

		public void SendSaveData(string message)
		{
			SendSaveData(message, false);
		}

		/// <summary>
		/// Sends the system save and the current slot's game save to support with a message and
		/// the last error breadcrumbs. A failure is only logged.
		/// </summary>
		public void SendSaveData(string message, bool isError)
		{
			try
			{
				ByteArrayOutputStream os = new ByteArrayOutputStream();
				StreamUtil.WriteString(os, message);
				StreamUtil.WriteInt(os, ERR_FORM_LINE);
				StreamUtil.WriteString(os, ERR_OBJ_FUNC);
				StreamUtil.WriteInt(os, ERR_OBJ_LINE);
				StreamUtil.Write(os, ReadSaveRecord(0), true);
				StreamUtil.Write(os, ReadSaveRecord(currentSaveSlot_ + 1), true);
				Http.Connect(URL + "sendsave.php?slot=" + currentSaveSlot_ + "&err=" + (isError ? 1 : 0) + "&pid=" + Config.PID,
					os.ToByteArray(), true);
			}
			catch (Exception e)
			{
				Log.Info("the saves could not be sent", e);
			}
		}

		/// <summary>The player's message for the last failed connection.</summary>
		public string GetHttpErrorText()
		{
			int code = Http.GetErrorCode();
			string text = Http.PopErrorText();
			if (code == -1)
			{
				return Language.LT("无法连接到服务器。\n要打开官方网站确认吗？");
			}
			if (text != null && text.Length > 0)
			{
				return text;
			}
			return Language.LT("通信错误（<0>）", java.lang.JString.ValueOf(code));
		}

		/// <summary>A record of store 0; null when it cannot be read.</summary>
		private static byte[] ReadSaveRecord(int n)
		{
			try
			{
				return RecordStore.ReadRecord(0, n);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
