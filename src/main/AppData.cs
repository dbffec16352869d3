using System;
using System.Globalization;
using form;
using game;
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;

namespace main
{
	/// <summary>
	/// The game's central data: the tables loaded at boot, the state of the game being played, the
	/// system and game saves, and the helpers every screen and game object shares. One instance,
	/// created on first use.
	/// This file: the singleton, the fields, the constant tables, utilities, map geometry, the
	/// stock and economy rules and sound. Save data and network are in AppData.Save.cs, events,
	/// scripts and tutorials in AppData.Events.cs, drawing helpers in AppData.Draw.cs.
	/// </summary>
	public partial class AppData
	{
		private static readonly object instanceLock_ = new object();

		private static AppData instance_;

		// ===============
		//   画面
		// ===============
		public MyFormBase frmBoot_;
		public MyFormBase frmTitle_;
		public GameForm frmGame_;

		// ===============
		//   リソース
		// ===============
		/** 共通UI (記録1-0) */
		public ResourceManager resCom_;
		/** サウンド (記録1-14) */
		public ResourceManager resSound_;
		/** 客 (記録1-9) */
		public ResourceManager resHuman_;
		/** 戦闘スプライト (記録1-12 seb.inf) */
		public ResourceManager resBattleSeb_;
		/** 戦闘画像 (記録1-12 img.inf) */
		public ResourceManager resBattleImg_;
		/** 世界地図 (記録1-8) */
		public ResourceManager resMap_;
		/** 国 (記録1-13) */
		public ResourceManager resCountry_;

		// ===============
		//   起動時に読むデータ (記録1-29)
		// ===============
		public Item[] items_;
		public Ship[] shipModels_;
		public Character[] characters_;
		public string[] manualTexts_;
		public static string[] TALK_MESSAGE;
		public int[] newsTypes_;
		public string[] newsTitles_;
		public string[] newsTexts_;
		public EventData[] eventData_;
		public string[] eventMsgs_;
		public Country[] countries_;
		public ChipModel[] chipModels_;
		/** chipModels_ の添字を sort_ 順に */
		public int[] sortChipModels_;
		public TerminalData[] terminals_;
		/** [ターミナル][行][列] の雛形 */
		public MapChip[][][] terminalChips_;
		/** [ターミナル] = {x, y} 着岸位置 */
		public int[][] terminalArrivePoints_;
		public Enterprise[] enterprise_;
		public Enemy[] enemies_;
		/** 需要のある商品 (種類 2, 3) の ID */
		public int[] demandList_;
		public Tutorial[] tutorials_;

		// ===============
		//   ゲームの状態
		// ===============
		public SaveProperty save_;
		public SaveProperty sysSave_;
		public static int currentSaveSlot_;
		public Port port_;
		public Vector ships_;
		public Vector humans_;
		public Bus bus_;
		/** 煙 {x, y, frame} */
		public Vector destructSmokes_;
		public bool[] findItems_;
		public bool[] researchItems_;
		public bool[] findChipModels_;
		public bool[] findTerminals_;
		public bool[] findShips_;
		public int[] buyShipCount_;
		/** イベントの実行回数 */
		public int[] eventNum_;
		/** [枠] = {商品 ID (-1 なし), 生産 0/1, 客の待ち時間} */
		public int[][] commoditySlot_;
		/** 原料の在庫 (原料倉庫すべてで共有) */
		public int[] materialStocks_;
		/** 原料ごとに {自動輸入 0/1, 最低量, 輸入量} */
		public int[] materialConfig_;
		/** 原料 → 輸出国 */
		public int[] materialCountry_;
		public int[] itemPlantNum_;
		public int[] saleEffectFrame_;
		/** object[]{string 文, int[]{0, チュートリアル ID, 0}, bool} */
		public Vector popupTutorials_;
		public int mapModeCursorX_;
		public int mapModeCursorY_;
		/** オフスクリーン描画のカメラ位置; int.MaxValue で描き直し */
		public int offscreenCamX_ = int.MaxValue;
		/** 世界地図の表示位置 */
		public int MAPVIEW_Y = 20;
		public static int saleCnt_;
		public static int gohomeCnt_;

		// ===============
		//   エラー報告用
		// ===============
		public static int ERR_FORM_LINE;
		public static string ERR_OBJ_FUNC = "";
		public static int ERR_OBJ_LINE;

		// ===============
		//   定数
		// ===============
		/** 原料の数 (アイテム ID 0..4) */
		private const int MATERIAL_NUM = 5;
		/** 商品枠の最大数 (アイコン 7+枠, 画像 21+枠) */
		private const int COMMODITY_SLOT_MAX = 3;

		/** ソフトキーの表記 */
		public static readonly string[] softLabels_ = new string[]
		{
			"",			// 0 なし
			"确定",		// 1
			"结束",		// 2 タイトル: 終了
			"返回",		// 3 戻る
			"菜单",		// 4
			"是",		// 5
			"否",		// 6
			"保存",		// 7 メニュー: セーブ
			"下一页",	// 8
			"上一页",	// 9
			"选择",		// 10
			"购买",		// 11
			"出售",		// 12
			"建造",		// 13
			"拆除",		// 14
			"详细",		// 15
			"设定",		// 16
			"跳过",		// 17
			"关闭",		// 18
			"网站",		// 19 タイトル: サイト
			"按价格",	// 20 商品の並び: 価格
			"按人气",	// 21 商品の並び: 人気
			"按材料",	// 22 商品の並び: 原料
			"生产开关",	// 23 商品枠の生産 ON/OFF
			"决定",		// 24
			"改名",		// 25 フレンド: 名前変更
		};

		/**
		 * 国ごとの客の見た目 (客の resourceId_)
		 * [国 ID][0] = 普通の客 (2個買う), [国 ID][1] = お金持ち (4個買う).
		 * 行 0 は自国の観光客, 行 countries_.Length (6) は save_.ints[31] の国の客.
		 */
		public static readonly int[][][] COUNTRY_CHARACTER = new int[][][]
		{
			new int[][] { new int[] { 0, 1, 2, 3 }, new int[] { 4 } },
			new int[][] { new int[] { 5, 6, 7 }, new int[] { 8 } },
			new int[][] { new int[] { 9, 10, 11 }, new int[] { 12 } },
			new int[][] { new int[] { 13, 14, 15 }, new int[] { 16 } },
			new int[][] { new int[] { 17, 18, 19 }, new int[] { 20 } },
			new int[][] { new int[] { 21, 22, 23 }, new int[] { 24 } },
			new int[][] { new int[] { 25, 26 }, new int[] { 27 } },
		};

		/** 企業 ID → 船のモデル (1..3 貨物船, 4..6 旅客船) */
		public static readonly int[] ENTERPRISESHIP = new int[] { -1, 0, 1, 2, 3, 4, 5 };

		/** 吹き出しの文 (fukidashiNo_) */
		public static readonly string[] FUKIDASHITEXT = new string[]
		{
			"开始研究！",	// 0 研究開始
			"生产中",		// 1
			"请稍等",		// 2 店が混んでいる
			"没有仓库！",	// 3 倉庫・店がない
			"研究完成！",	// 4 研究完了
			"不等了！",		// 5 並ぶのをやめた
			"出发！",		// 6 出航
			"没买到…",		// 7 買えなかった
			"谢谢惠顾！",	// 8 買えた
		};

		/** 国の吹き出し: <0> = 数, <1> = 単位 (個/人). 0 は使わない */
		public static readonly string[] FUKIDASHICOUNTRYTEXT = new string[]
		{
			"",
			"想要<0><1>！",
			"进口了<0><1>",
			"来了<0><1>",
		};

		/** ターミナル ID → 船の入港先の種類 (0 貨物, 1 旅客, 2 軍港) */
		public static readonly int[] terminalType_ = new int[] { 1, 0, 0, 2 };
		/** ターミナル ID → 入港の航路が右端から何マス下か */
		public static readonly int[] terminalInOffset_ = new int[] { 2, 2, 2, 2 };
		/** ターミナル ID → 入港する船が航路の手前で現れるマス数 */
		public static readonly int[] terminalOneLaneOffset_ = new int[] { 1, 1, 1, 1 };

		/** 船の種類ごとの乗組員の最大数 (軍艦 6..8, 敵 9, 10) */
		private static readonly int[] SHIP_SOLDIERS = new int[] { 0, 0, 0, 0, 0, 0, 3, 5, 4, 3, 5 };

		/** 一度の観光客の最大数 */
		private const int PASSENGER_MAX = 30;

		/** チケットの上限 */
		private const int TICKET_MAX = 999;

		/** 乱数 (時刻から) */
		private static readonly System.Random random_ = new System.Random((int) JSystem.CurrentTimeMillis());

		private AppData()
		{
			humans_ = new Vector();
			ships_ = new Vector();
			destructSmokes_ = new Vector();
			popupTutorials_ = new Vector();
		}

		public static AppData GetInstance()
		{
			lock (instanceLock_)
			{
				if (instance_ == null)
				{
					instance_ = new AppData();
				}
				return instance_;
			}
		}

		public bool IsTopForm(FormBase form)
		{
			return IApplication.GetCurrentApp().GetFormManager().GetTopForm() == form;
		}

		// ===============
		//   ユーティリティ
		// ===============
		/// <summary>
		/// Min(Max(a, b), c): with (value, min, max) the value is clamped, and the callers that pass
		/// (min, value, max) get the same result because the first two are interchangeable.
		/// </summary>
		public static int Clamp(int a, int b, int c)
		{
			return System.Math.Min(System.Math.Max(a, b), c);
		}

		public static long Clamp(long a, long b, long c)
		{
			return System.Math.Min(System.Math.Max(a, b), c);
		}

		public static int ClampMin(int v, int min)
		{
			return System.Math.Max(v, min);
		}

		public static long ClampMin(long v, long min)
		{
			return System.Math.Max(v, min);
		}

		public static int ClampMax(int v, int max)
		{
			return System.Math.Min(v, max);
		}

		public static long ClampMax(long v, long max)
		{
			return System.Math.Min(v, max);
		}

		/// <summary>A random number from 0 to n-1; 0 when n is 0 or less.</summary>
		public static int Random(int n)
		{
			if (n <= 0)
			{
				return 0;
			}
			lock (random_)
			{
				return random_.Next(n);
			}
		}

		/// <summary>The number with a comma every three digits: 1234567 → "1,234,567".</summary>
		public static string CommaSeparate(long value)
		{
			return value.ToString("#,0", CultureInfo.InvariantCulture);
		}

		public int[] IntegerVectorToIntAry(Vector v)
		{
			int[] ary = new int[v.Size()];
			for (int i = 0; i < ary.Length; i++)
			{
				ary[i] = ((JInteger)v.ElementAt(i)).IntValue();
			}
			return ary;
		}

		public MapChip[] MapChipVectorToArray(Vector v)
		{
			MapChip[] ary = new MapChip[v.Size()];
			for (int i = 0; i < ary.Length; i++)
			{
				ary[i] = (MapChip)v.ElementAt(i);
			}
			return ary;
		}

		// ===============
		//   マップ
		// ===============
		/// <summary>
		/// The cell under the pixel (x, y). A cell (xi, yi) spans the 60x29 diamond whose top-left
		/// is (30*(xi-yi), 15*(xi+yi)). Cells off the map are returned as they are.
		/// </summary>
		public int[] GetCellLocation(int x, int y, int[] pos)
		{
			if (pos == null)
			{
				pos = new int[2];
			}
			pos[0] = FloorDiv(x + 2 * y - 30, 60);
			pos[1] = FloorDiv(2 * y - x + 30, 60);
			return pos;
		}

		/// <summary>The top-left pixel of cell (xi, yi).</summary>
		public int[] GetCellPosition(int xi, int yi, int[] pos)
		{
			if (pos == null)
			{
				pos = new int[2];
			}
			pos[0] = (xi - yi) * Port.STEP_X;
			pos[1] = (xi + yi) * Port.STEP_Y;
			return pos;
		}

		/// <summary>The centre pixel of cell (xi, yi).</summary>
		public int[] GetCellCenterPosition(int xi, int yi, int[] pos)
		{
			pos = GetCellPosition(xi, yi, pos);
			pos[0] += Port.STEP_X;
			pos[1] += Port.STEP_Y;
			return pos;
		}

		/// <summary>The map chip at cell (xi, yi); null off the map.</summary>
		public MapChip GetOnCell(int xi, int yi)
		{
			if (yi < 0 || yi >= port_.chips_.Length || xi < 0 || xi >= port_.chips_[yi].Length)
			{
				return null;
			}
			return port_.chips_[yi][xi];
		}

		/// <summary>
		/// The chips that can be walked to from (xi, yi): the one standing there, and those with a
		/// reached neighbour in nodeMap (searched from (xi, yi) when null). Nearest first; chips
		/// at the same distance keep their order. Never null.
		/// </summary>
		public MapChip[] AdjustLinkedMapChip(MapChip[] chips, int xi, int yi, Port.Node[][] nodeMap)
		{
			if (nodeMap == null)
			{
				nodeMap = port_.UpdateDijkstra(xi, yi);
			}
			MapChip[] linked = new MapChip[chips.Length];
			int[] costs = new int[chips.Length];
			int num = 0;
			for (int i = 0; i < chips.Length; i++)
			{
				MapChip chip = chips[i];
				int cost = 0;
				if (chip.xi_ != xi || chip.yi_ != yi)
				{
					Port.Node node = port_.GetNearNeighborNode(nodeMap, chip.xi_, chip.yi_);
					if (node == null)
					{
						continue;
					}
					cost = node.cost_;
				}
				int pos = num;
				while (pos > 0 && costs[pos - 1] > cost)
				{
					linked[pos] = linked[pos - 1];
					costs[pos] = costs[pos - 1];
					pos--;
				}
				linked[pos] = chip;
				costs[pos] = cost;
				num++;
			}
			MapChip[] result = new MapChip[num];
			Array.Copy(linked, result, num);
			return result;
		}

		/// <summary>The rectangle {x, y, w, h} that frame <paramref name="frame"/> of seb covers when drawn at (x, y).</summary>
		public int[] GetBRectSeb(Seb seb, int x, int y, int frame)
		{
			int left = int.MaxValue;
			int top = int.MaxValue;
			int right = int.MinValue;
			int bottom = int.MinValue;
			int[][] sprites = seb.GetSprites(frame);
			for (int i = 0; sprites != null && i < sprites.Length; i++)
			{
				int[] sp = sprites[i];
				if (sp == null || sp[1] < 0)
				{
					continue;
				}
				left = System.Math.Min(left, x + sp[6]);
				top = System.Math.Min(top, y + sp[7]);
				right = System.Math.Max(right, x + sp[6] + sp[4]);
				bottom = System.Math.Max(bottom, y + sp[7] + sp[5]);
			}
			if (left > right)
			{
				return new int[] { x, y, 0, 0 };
			}
			return new int[] { left, top, right - left, bottom - top };
		}

		/// <summary>
		/// The world-map point <paramref name="progress"/> miles along the route from the player's
		/// port to country (or map point) <paramref name="countryId"/>; both ends are kept 10 pixels
		/// off the points, as Ship.GetMapPos does. Progress 0 is the player's end.
		/// </summary>
		public int[] GetCountryRoutePosition(int countryId, int progress, int[] pos)
		{
			if (pos == null)
			{
				pos = new int[2];
			}
			int[] home = resCom_.seb[13].GetSprite(0, 1);
			int[] dest = resCom_.seb[13].GetSprite(countryId, 1);
			int x1 = home[6];
			int y1 = home[7];
			int x2 = dest[6];
			int y2 = dest[7];
			int dx = x2 - x1;
			int dy = y2 - y1;
			if (dx != 0 || dy != 0)
			{
				double len = System.Math.Sqrt((double)dx * dx + (double)dy * dy);
				int ix = (int)(dx / len * 10);
				int iy = (int)(dy / len * 10);
				x1 += ix;
				y1 += iy;
				x2 -= ix;
				y2 -= iy;
			}
			int mile = countryId < countries_.Length ? countries_[countryId].mile_ : 0;
			if (mile > 0)
			{
				pos[0] = x1 + (x2 - x1) * progress / mile;
				pos[1] = y1 + (y2 - y1) * progress / mile;
			}
			else
			{
				pos[0] = progress > 0 ? x2 : x1;
				pos[1] = progress > 0 ? y2 : y1;
			}
			return pos;
		}

		/// <summary>The ship resource set (GameForm.resShips_) of a ship type: types 0..8 have their own.</summary>
		public int GetPortShipResId(int shipType)
		{
			return Clamp(shipType, 0, 8);
		}

		/// <summary>Soldiers aboard: the type's crew, shrinking with the hull; none at 0 hp.</summary>
		public int GetShipNumSoldiers(int shipType, int hp, int hpMax)
		{
			if (shipType < 0 || shipType >= SHIP_SOLDIERS.Length || hp <= 0)
			{
				return 0;
			}
			int max = SHIP_SOLDIERS[shipType];
			if (hpMax <= 0 || hp >= hpMax)
			{
				return max;
			}
			return (max * hp + hpMax - 1) / hpMax;
		}

		/// <summary>
		/// The player's tourists the bus brings to a passenger ship bound for
		/// <paramref name="tourCountry"/>: half the ship's capacity, up to all of it as friendship
		/// with that country grows. Every fourth one is a wealthy guest.
		/// </summary>
		public Vector MakePassenger(int tourCountry, Ship ship)
		{
			Vector passengers = new Vector();
			int friendship = Clamp(countries_[tourCountry].friendship_, 0, 50);
			int num = Clamp(ship.capacity_ * (50 + friendship) / 100, 1, PASSENGER_MAX);
			int[][] looks = COUNTRY_CHARACTER[0];
			for (int i = 0; i < num; i++)
			{
				int[] list = looks[i % 4 == 3 ? 1 : 0];
				Human human = new Human();
				human.ship_ = ship;
				human.dir_ = 1;
				human.resourceId_ = list[i % list.Length];
				MarkHumanSeen(human.resourceId_);
				passengers.AddElement(human);
			}
			return passengers;
		}

		/// <summary>Season 0..3 (spring, summer, autumn, winter) of month 0..11; spring starts in March.</summary>
		public int GetSeason(int month)
		{
			return (month + 10) % 12 / 3;
		}

		// ===============
		//   在庫
		// ===============
		/// <summary>Materials (0..4): the shared pool. Goods: what the commodity stores hold.</summary>
		public int GetStock(int itemId)
		{
			if (itemId < MATERIAL_NUM)
			{
				return materialStocks_[itemId];
			}
			int num = 0;
			Vector stores = port_.GetCommodityStores();
			for (int i = 0; i < stores.Size(); i++)
			{
				num += ((MapChip)stores.ElementAt(i)).GetStock(itemId);
			}
			return num;
		}

		/// <summary>GetStock summed over the items from..to (both included).</summary>
		public int GetStockTotal(int from, int to)
		{
			int num = 0;
			for (int i = ClampMin(from, 0); i <= to && i < items_.Length; i++)
			{
				num += GetStock(i);
			}
			return num;
		}

		public int GetCommodityStockMax()
		{
			return GetStockMax(port_.GetCommodityStores());
		}

		public int GetMaterialStockMax()
		{
			return GetStockMax(port_.GetMaterialStores());
		}

		private int GetStockMax(Vector stores)
		{
			int num = 0;
			for (int i = 0; i < stores.Size(); i++)
			{
				num += ((MapChip)stores.ElementAt(i)).GetModel().GetStockMax();
			}
			return num;
		}

		/// <summary>
		/// The material in the pool less what other workers on their way to pick it from a
		/// material store have claimed (it can go below 0). 0 for goods.
		/// </summary>
		public int GetStockReserved(int itemId, Worker exclude)
		{
			if (itemId < 0 || itemId >= MATERIAL_NUM)
			{
				return 0;
			}
			int num = materialStocks_[itemId];
			if (num == 0)
			{
				return 0;
			}
			Vector workers = port_.workers_;
			for (int i = 0; i < workers.Size(); i++)
			{
				Worker w = (Worker)workers.ElementAt(i);
				if (w == exclude || w.state_ != Worker.STATE_PICK_CHIP || w.pickChip_ == null || !w.pickChip_.GetModel().IsMaterialStore())
				{
					continue;
				}
				for (int k = 0; k < w.pickItems_.Length; k++)
				{
					if (w.pickItems_[k][0] == itemId)
					{
						num -= w.pickItems_[k][1];
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Room left in the material stores less the materials other workers are carrying to a
		/// material store.
		/// </summary>
		public int GetRestMaterialStockReserved(Worker exclude)
		{
			int num = GetMaterialStockMax() - GetStockTotal(0, MATERIAL_NUM - 1);
			Vector workers = port_.workers_;
			for (int i = 0; i < workers.Size(); i++)
			{
				Worker w = (Worker)workers.ElementAt(i);
				if (w == exclude || w.state_ != Worker.STATE_PUT_CHIP || w.putChip_ == null || !w.putChip_.GetModel().IsMaterialStore())
				{
					continue;
				}
				for (int k = 0; k < w.putItems_.Length; k++)
				{
					if (w.putItems_[k][0] < MATERIAL_NUM)
					{
						num -= w.putItems_[k][1];
					}
				}
			}
			return num;
		}

		public int GetItemsNum(int[] stocks)
		{
			int num = 0;
			for (int i = 0; i < stocks.Length; i++)
			{
				num += stocks[i];
			}
			return num;
		}

		/// <summary>The amounts of {item, amount} pairs.</summary>
		public int GetItemsNum(int[][] items)
		{
			int num = 0;
			for (int i = 0; i < items.Length; i++)
			{
				num += items[i][1];
			}
			return num;
		}

		/// <summary>A stock array as {item, amount} pairs of the items held.</summary>
		public int[][] OptimizeStock(int[] stocks)
		{
			int num = 0;
			for (int i = 0; i < stocks.Length; i++)
			{
				if (stocks[i] > 0)
				{
					num++;
				}
			}
			int[][] items = new int[num][];
			num = 0;
			for (int i = 0; i < stocks.Length; i++)
			{
				if (stocks[i] > 0)
				{
					items[num++] = new int[] { i, stocks[i] };
				}
			}
			return items;
		}

		/// <summary>
		/// Items nobody can store, dropped at (x, y): they go to the garbage box (chip 56) as far as
		/// it has room, the rest is lost, and a puff shows where they were dropped. The stock array
		/// is emptied.
		/// </summary>
		public void ThrowItems(int x, int y, int[] stocks, Worker worker)
		{
			ThrowItems(x, y, OptimizeStock(stocks), worker);
			for (int i = 0; i < stocks.Length; i++)
			{
				stocks[i] = 0;
			}
		}

		/// <summary>{item, amount} pairs dropped at (x, y), as ThrowItems with a stock array.</summary>
		public void ThrowItems(int x, int y, int[][] items, Worker worker)
		{
			if (GetItemsNum(items) <= 0)
			{
				return;
			}
			MapChip garbage = port_.GetChip(56);
			if (garbage != null)
			{
				int room = garbage.GetModel().GetStockMax() == 0 ? int.MaxValue : garbage.GetRestStock();
				int[] box = garbage.GetStocks();
				for (int i = 0; i < items.Length && room > 0; i++)
				{
					int num = ClampMax(items[i][1], room);
					box[items[i][0]] += num;
					room -= num;
				}
			}
			destructSmokes_.AddElement(new int[] { x - Port.STEP_X, y - Port.STEP_Y, 0 });
		}

		/// <summary>
		/// Whether a chip takes the item: material stores materials, commodity stores and shops
		/// goods, the garbage box and laboratories anything, a plant every material and the good it
		/// makes (anything while it makes none).
		/// </summary>
		public bool CheckStorePutPossible(MapChip chip, Item item)
		{
			ChipModel model = chip.GetModel();
			if (model.IsGarbageBox() || model.IsLaboratory())
			{
				return true;
			}
			if (model.IsMaterialStore())
			{
				return item.IsMaterial();
			}
			if (model.IsCommodityStore() || model.IsShop())
			{
				return !item.IsMaterial();
			}
			if (model.IsPlant())
			{
				return chip.plantItem_ == -1 || item.IsMaterial() || item.id_ == chip.plantItem_;
			}
			return false;
		}

		/// <summary>Whether the item is in one of the commodity slots in use.</summary>
		public bool CheckRegistCommodityList(int itemId)
		{
			return SearchCommodityId(itemId) != -1;
		}

		/// <summary>The commodity slot {item, producing, wait} holding the item; null when none does.</summary>
		public int[] SearchCommodity(int itemId)
		{
			int slot = SearchCommodityId(itemId);
			return slot == -1 ? null : commoditySlot_[slot];
		}

		/// <summary>The commodity slot in use that holds the item; -1 when none does.</summary>
		public int SearchCommodityId(int itemId)
		{
			if (itemId < 0)
			{
				return -1;
			}
			for (int i = 0; i < save_.ints[13] && i < commoditySlot_.Length; i++)
			{
				if (commoditySlot_[i][0] == itemId)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>The index of the item in demandList_; -1 when it has no demand.</summary>
		public int ConvItemIdToDemandId(int itemId)
		{
			for (int i = 0; i < demandList_.Length; i++)
			{
				if (demandList_[i] == itemId)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// What a customer pays for one: the price times the item's popularity (its demand ratio,
		/// averaged over the countries trading with the port) in percent.
		/// </summary>
		public int GetItemBonusPrice(int itemId)
		{
			Item item = items_[itemId];
			if (item.demands_ == null)
			{
				return item.price_;
			}
			int ratio = 0;
			int num = 0;
			for (int i = 0; i < countries_.Length; i++)
			{
				if (countries_[i].isOpenedRoute_)
				{
					ratio += countries_[i].GetItemDemandRatio(itemId);
					num++;
				}
			}
			if (num == 0)
			{
				return item.price_;
			}
			return item.price_ * (ratio / num) / 100;
		}

		/// <summary>Customers a ship from country brings for an item: one per 50 % of its demand ratio there.</summary>
		public int GetCustomerNum(int itemId, Country country)
		{
			return country.GetItemDemandRatio(itemId) / 50;
		}

		/// <summary>How long a customer waits for an item: dearer goods are waited for longer.</summary>
		public int GetCustomerWait(int itemId)
		{
			return Clamp(30 + items_[itemId].price_ / 10, 30, 180);
		}

		/// <summary>The demand a population makes: one per hundred people, at least 1.</summary>
		public int GetDemandFromPopulation(int population)
		{
			return ClampMin(population / 100, 1);
		}

		// ===============
		//   その他
		// ===============
		/// <summary>
		/// Tickets bought or won: into the game being played (at most 999), or kept in the system
		/// save (ints[19]) until a game is started or loaded when none is.
		/// </summary>
		public void AddTicket(int value)
		{
			if (save_ == null)
			{
				sysSave_.ints[SYS_TICKET] = Clamp(sysSave_.ints[SYS_TICKET] + value, 0, TICKET_MAX);
				return;
			}
			save_.ints[32] = Clamp(save_.ints[32] + value, 0, TICKET_MAX);
		}

		public long GetHighScore()
		{
			return ((long)sysSave_.ints[7] << 32) | (uint)sysSave_.ints[8];
		}

		public void SetHighScore(long score)
		{
			sysSave_.ints[7] = (int)(score >> 32);
			sysSave_.ints[8] = (int)score;
		}

		/// <summary>Plays sound effect 5..9 of resSound_.</summary>
		public void PlaySe(int id)
		{
			if (resSound_ == null)
			{
				return;
			}
			SoundPlayer.GetInstance().Play(resSound_.sound[id]);
		}

		/// <summary>Plays music 0..4 of resSound_; the music playing stops.</summary>
		public void PlayBgm(int id)
		{
			if (resSound_ == null)
			{
				return;
			}
			SoundPlayer.GetInstance().Play(resSound_.sound[id]);
		}

		/// <summary>The music of the port: 2 at normal speed, 3 at high speed, 4 on the sea chart.</summary>
		public int GetGameBGM()
		{
			if (frmGame_.state_ == GameForm.STATE_MAP)
			{
				return 4;
			}
			return 2 + Clamp(sysSave_.ints[3], 0, 1);
		}

		/// <summary>Marks a customer's look as seen: the title screen shows those.</summary>
		private void MarkHumanSeen(int resourceId)
		{
			int[] seen = sysSave_.pros[1].ints;
			if (resourceId >= 0 && seen != null && resourceId < seen.Length)
			{
				seen[resourceId] = 1;
			}
		}

		private static int FloorDiv(int a, int b)
		{
			int q = a / b;
			if ((a % b != 0) && ((a < 0) != (b < 0)))
			{
				q--;
			}
			return q;
		}
	}
}
