/*
 * Simulates one country in a trading game: its population, item stocks, social stats, ship slots
 * and a rolling history of demand and production ratios. A country is filled from a tab-separated
 * data line by Load and becomes active once OpenRoute runs. After that, each Update call counts
 * down a timer that dispatches a home ship through DepartureShip, and FirstNewWeek consumes stock,
 * expires delayed stock and adds graph samples. Shared game state comes from the static AppData
 * singleton cached in apdat_. Serialize and Deserialize use one fixed field order, and ship slots
 * are saved as indices into apdat_.ships_, so that list must already be rebuilt before Deserialize
 * runs.
 */
using main;
using kairo.unity.util;
using java.lang;
using game;
using java.io;
using java.util;
namespace game {
	public class Country {
		/// <summary>
		/// Static, yet assigned again by every Init; the static GetBuyPrice(int, int) reads it, so
		/// at least one Country must have been constructed first.
		/// </summary>
		private static AppData apdat_;
		
		public const int MAX_SHIP_SLOT_PORT = 5; // 港にある船のスロットの数
		public const int MAX_SHIP_SLOT_COUNTRY = 3; // 船主の船のスロットの数
		/// <summary>
		/// Passed to GetDemandFromPopulation in GetItemDemandRatio to set the scale that a stock
		/// shortage is measured against.
		/// </summary>
		public const int BASE_POPULATION = 10000; // 人口1万人から影響をうける
		
		public int id_;
		public string name_;
		public int population_;
		public int mile_;
		public string explain_;
		/// <summary>
		/// Snapshot of stocks_ taken in FirstNewWeek; the next week compares against it to find
		/// increases in items that have a holding term.
		/// </summary>
		public int[] oldStocks_; // 変更前
		public int[] stocks_; // 在庫
		/// <summary>
		/// Set from Load along with stocks_ and lowered by 1 each week; in the Get* stat methods,
		/// positive non-food entries add to the base stats.
		/// </summary>
		public int[] stocksSlow_; // 汚染とかの在庫（リアル在庫） 夢で使う
		public bool isOpenedRoute_;
		/// <summary>
		/// Last seen value of apdat_.save_.ints[3]; Update compares against it to detect a day
		/// change.
		/// </summary>
		private int oldDay_;
		/// <summary>
		/// Five entries indexed by item id; DepartureShip subtracts whatever it loads onto a ship,
		/// so any remainder waits for a later departure.
		/// </summary>
		public int[] purchaseNums_; // 輸入品目
		public int[] purchaseMax_; // 上限
		/// <summary>
		/// Holds at most 47 int[] samples, one per FirstNewWeek; once full, the oldest array is
		/// reused for the newest sample.
		/// </summary>
		public Vector demandGraph_; // 品目の需要グラフ
		public Vector productGraph_; // 品目の生産グラフ
		/// <summary>
		/// Each entry is a short[3] {item index, amount, weeks remaining}; when the count reaches
		/// 0, that amount is removed from stocks_.
		/// </summary>
		public Vector consumeTermWeek_; // 品目のある一定の週が経ったら在庫として計上される
		public int manpower_; // 活力
		public int drunk_;
		public int sweets_;
		public int outdoor_;
		public int fat_;
		public int[] product_; // もともとの生産効率
		public int sick_; // 病院用　病人
		public int wounded_; // 病院用 ケガ人
		public int exportId_;
		public int exportNum_;
		
		/// <summary>
		/// Five slots for country 0 and three for every other country, as chosen in Init.
		/// </summary>
		public Ship[] shipSlot_; // 所属している船のID
		/// <summary>
		/// Runs parallel to shipSlot_; SetEnterpriseShip raises a slot's level each time it
		/// replaces the ship there.
		/// </summary>
		public int[] enterpriseLevel_; // 企業レベル　0:地方　1:中堅 2:大企業
		
		public int electricStock_;
		public int removalNum_;
		
		public int friendship_; // 親密度　
		public int friendshipPeriod_; // 親密度 イベント用

		// 出航ショートカット
		private const int DEPARTURE_SHIP_INTERVAL = 60;
		/// <summary>
		/// Starts at 0, so the first Update after the route opens already calls DepartureShip;
		/// after that, it waits DEPARTURE_SHIP_INTERVAL more calls.
		/// </summary>
		private int departureShipWait_;
		
		public Country(int id) {
			id_ = id;
			
			Init();
		}

		/// <summary>
		/// Only this constructor calls Load, and Load is what allocates stocks_, oldStocks_ and
		/// stocksSlow_; with the other constructor they stay null until Load is called.
		/// </summary>
		public Country(int id, string src) {
			id_ = id;

			Init();
			Load(src);
		}
		
		/// <summary>
		/// Shared setup for both constructors; the slot count depends on id_, so id_ must be
		/// assigned before this runs.
		/// </summary>
		private void Init() {
			apdat_ = AppData.GetInstance();
			isOpenedRoute_ = false;
			purchaseNums_ = new int[5];
			purchaseMax_ = new int[5];
			demandGraph_ = new Vector();
			productGraph_ = new Vector();
			if(id_ == 0) {
				shipSlot_ = new Ship[MAX_SHIP_SLOT_PORT];
			}
			else {
				shipSlot_ = new Ship[MAX_SHIP_SLOT_COUNTRY];
			}
			enterpriseLevel_ = new int[shipSlot_.Length];
			
			consumeTermWeek_ = new Vector();
			
			exportId_ = -1;
			exportNum_ = 0;
		}
		
		// ファイルから初期値の取得
		public void Load(string src) {
			AppData apdat = AppData.GetInstance();
			// Each stock array has one entry per item in apdat_.items_, so the item index from the
			// data line must be below that count.
			stocks_ = new int[apdat.items_.Length];
			oldStocks_ = new int[apdat.items_.Length];
			stocksSlow_ = new int[apdat.items_.Length];
			
			string[] v;
			int i = 0;
			// Field order is: name, population, mile, manpower, drunk, sweets, outdoor, fat, five
			// product values, explain text, then an optional list.
			string[] strs = StringUtil.Split(src, "\t");
			name_ = strs[i++];
			population_ = JInteger.ParseInt(strs[i++]);
			mile_ = JInteger.ParseInt(strs[i++]);
			manpower_ = JInteger.ParseInt(strs[i++]);
			drunk_ = JInteger.ParseInt(strs[i++]);
			sweets_ = JInteger.ParseInt(strs[i++]);
			outdoor_ = JInteger.ParseInt(strs[i++]);
			fat_ = JInteger.ParseInt(strs[i++]);
			product_ = new int[5];
			for (int j = 0; j < product_.Length; j++)
				product_[j] = JInteger.ParseInt(strs[i++]);
			explain_ = strs[i++];
			// The optional last field holds comma-separated index,value pairs; for example
			// "3,20,7,5" sets item 3 to 20 and item 7 to 5 in both stocks_ and stocksSlow_, while
			// oldStocks_ stays 0.
			if(i < strs.Length) {
				v = StringUtil.Split(strs[i++], ",");
				for (int j = 0; j < v.Length; j += 2) {
					int index = JInteger.ParseInt(v[j]);
					stocksSlow_[index] = stocks_[index] = JInteger.ParseInt(v[j + 1]);
				}
			}
		}
		
		/// <summary>
		/// An empty slot gets a fresh clone of the model, registered in apdat_.ships_. An occupied
		/// slot keeps the same Ship object, so its place in ships_ and its state are kept; it only
		/// copies type, name, funnel count and length from the model and resets one smoke array per
		/// funnel. Either way, capacity comes from the enterprise's carry_ value.
		/// </summary>
		public void SetEnterpriseShip(int slot, int enterpriseId) {
			int shipModelId = AppData.ENTERPRISESHIP[enterpriseId];
			Ship ship = shipSlot_[slot];
			if(ship == null) {//最初
				ship = apdat_.shipModels_[shipModelId].Clone();
				ship.homeCountry_ = id_;
				ship.ChangeState(Ship.STATE_HOME);
				apdat_.ships_.AddElement(ship);
			}
			else {//乗り換え
				enterpriseLevel_[slot]++;
				Ship shipModel = apdat_.shipModels_[shipModelId].Clone();
				ship.type_ = shipModel.type_;
				ship.name_ = shipModel.name_;
				ship.funnelNum_ = shipModel.funnelNum_;
				ship.length_ = shipModel.length_;
				ship.smokes_ = new int[ship.funnelNum_][];
				for (int i = 0; i < ship.smokes_.Length; i++) {
					ship.smokes_[i] = new int[4];
				}
			}
			ship.capacity_ = apdat_.enterprise_[enterpriseId].carry_;
			shipSlot_[slot] = ship;
		}
		
		/// <summary>
		/// Marks the route as open, may show a popup when new items can be produced, gives non-zero
		/// countries their first two enterprise ships, and starts this country's event.
		/// </summary>
		public void OpenRoute(bool popup) {
			isOpenedRoute_ = true;
			// Syncs the day marker so the next Update does not read the current day as a change.
			oldDay_ = apdat_.save_.ints[3];
			
			// num counts the found items before UpdateFindItem and then subtracts the count after
			// it; a negative result means more items were found, which triggers the popup when
			// requested.
			int num = 0;
			for (int i = 0; i < apdat_.items_.Length; i++) {
				if(apdat_.findItems_[i])
					num++;
			}
			apdat_.UpdateFindItem(false, 0xfffffffd);
			for (int i = 0; i < apdat_.items_.Length; i++) {
				if(apdat_.findItems_[i])
					num--;
			}
			if(popup & num < 0)
				apdat_.AddPopupMessage(2, Language.LT("可生产的商品增加了", ""));
			
			//最初だけ
			if (id_ != 0) {
				// Fixed enterprise ids for slots 0 and 1; country 0 keeps empty slots here.
				SetEnterpriseShip(0, 1);
				SetEnterpriseShip(1, 4);
			}
			// product_ has five entries, so only item ids 0 to 4 can be marked found here, and
			// only those with a positive production value.
			for (int i = 0; i < product_.Length; i++) {
				if(!apdat_.findItems_[i] && product_[i] > 0)//その国で最初に生産できる商品を見つける
					apdat_.SetFindItem(i, true, false);
			}
			if (id_ > 0)
				apdat_.ExecEvent(30 + (id_ - 1), apdat_.save_.strs[0] + "\t" + name_);
		}
		
		/// <summary>
		/// Does nothing until the route is open. Country 0 never dispatches ships from here. The
		/// day check only updates oldDay_, and the ERR_OBJ fields record how far the call got.
		/// </summary>
		public void Update() {
			if(!isOpenedRoute_) {
				return;
			}
			AppData.ERR_OBJ_FUNC = name_ + ":update";
			AppData.ERR_OBJ_LINE = 0;
			if (id_ != 0) {
				departureShipWait_--;
				if (departureShipWait_ < 0) {
					DepartureShip();
					departureShipWait_ = DEPARTURE_SHIP_INTERVAL;
				}
			}
			AppData.ERR_OBJ_LINE = 1;
			if(oldDay_ == apdat_.save_.ints[3]) {//日付が変わっていないので
				return;
			}
			oldDay_ = apdat_.save_.ints[3];
			AppData.ERR_OBJ_LINE = 2;
		}
		
		/// <summary>
		/// Exits without action unless a ship is at home, no attacking enemy is on the route and no
		/// earlier ship is still close to departure. It then sends at most one ship: a cargo ship
		/// when imports are waiting, otherwise a ship of type 3, 4 or 5.
		/// </summary>
		public void DepartureShip() {//各国ごとの行き先を設定
			int num = 0;
			for (int i = 0; i < shipSlot_.Length; i++) {
				if(shipSlot_[i] != null && shipSlot_[i].state_ == Ship.STATE_HOME) {
					num++;
				}
			}
			if(num == 0) {//持ってない
				return;
			}
			
			//移動中　船が襲われる危険があるか
			if(!CheckSafetyRoute()) {
				return;
			}
			
			//出航前に自分の国にまだ船がいて出航してはいけないか
			if(!CheckShipDeparture()) {
				return;
			}

			// 船の種類の数とそれぞれの船の数を数える
			Ship[] ships = new Ship[Ship.TYPE_END];
			int[] shipNum = new int[Ship.TYPE_END];//船の種類の最大
			for (int i = 0; i < shipSlot_.Length; i++) {
				Ship ship = shipSlot_[i];
				if(ship == null) {
					continue;
				}
				shipNum[ship.type_]++;
				if(ship.state_ == Ship.STATE_HOME) {
					ships[ship.type_] = ship;
				}
			}
			
			//取引できる港を数える
			bool purchaseOpen = apdat_.port_.SearchTerminal(2) != null;
			bool userShipOpen = apdat_.port_.SearchTerminal(0) != null;
			bool moneyOpen = apdat_.port_.SearchTerminal(1) != null;

			//輸入を計算
			bool isYushutu = false;
			for (int i = 0; i < purchaseNums_.Length; i++) {
				if(purchaseNums_[i] > 0) {
					isYushutu = true;
				}
			}
			if(isYushutu) {
				Vector imports = new Vector();//優先順番で輸入品目を詰める
				int purchaseNumTotal = 0;//品目の合計の仕入れ数を数える
				for (int i = 0; i < purchaseNums_.Length; i++) {
					if(purchaseNums_[i] <= 0)
						continue;
					imports.AddElement(new int[]{i});// 輸入品目の候補
					purchaseNumTotal += purchaseNums_[i];
				}
				Vector purchases = null;
				Ship departOn = null;
				if(imports.Size() > 0) {
					purchases = imports;
					// Ship choice: if the total exceeds model 1's capacity and a type-2 ship is
					// home, use it; if it exceeds model 0's capacity and a type-1 ship is home,
					// use that. Otherwise use type 0 when a money or purchase terminal exists,
					// falling back to type 1 and then type 2. For example, a total of 150 against
					// a model-1 capacity of 100 picks type 2 if one is home.
					if(ships[2] != null && purchaseNumTotal > apdat_.shipModels_[1].capacity_)
						departOn = ships[2];
					else if(ships[1] != null && purchaseNumTotal > apdat_.shipModels_[0].capacity_)
						departOn = ships[1];
					else {
						if(moneyOpen || purchaseOpen)
							departOn = ships[0];
						if(departOn == null)
							departOn = ships[1];
						if(departOn == null)
							departOn = ships[2];
					}
				}
				if(purchases != null && departOn != null) {
					// Bubble sort, descending by fill percentage purchaseNums_*100/purchaseMax_,
					// with the max clamped to 1 to avoid division by zero; 30 of 60 (50) ranks
					// ahead of 10 of 40 (25).
					for (int i = 0; i < purchases.Size() - 1; i++) {
						for (int j = purchases.Size() - 1; j > i; j--) {
							int ii = ((int[])purchases.ElementAt(j))[0];
							int jj = ((int[])purchases.ElementAt(j - 1))[0];
							if(purchaseNums_[ii] * 100 / AppData.ClampMin(purchaseMax_[ii], 1) > purchaseNums_[jj] * 100 / AppData.ClampMin(purchaseMax_[jj], 1)) {
								object tmp = purchases.ElementAt(j);
								purchases.SetElementAt(purchases.ElementAt(j - 1), j);
								purchases.SetElementAt(tmp, j - 1);
							}
						}
					}
					int loadedNum = 0;
					// Loads in that order until capacity runs out; with capacity 50 and items of
					// 30 and 40, it loads 30 and then 20, leaving 20 in purchaseNums_.
					for (int i = 0; i < purchases.Size(); i++) {
						int[] data = (int[])purchases.ElementAt(i);
						int num2 = AppData.ClampMax(purchaseNums_[data[0]], departOn.capacity_ - loadedNum);
						departOn.stocks_[data[0]] += num2;
						purchaseNums_[data[0]] -= num2;
						loadedNum += num2;
					}
					departOn.progressMile_ = apdat_.countries_[id_].mile_;
					departOn.isGoUserPort_ = true;
					departOn.InitMapOffsetPosition();
					departOn.ChangeState(Ship.STATE_SAILING);
					// Returning here means the type 3 to 5 branch below never runs in the same
					// call.
					return;
				}
			}
			Ship departOnOther = ships[3];
			if(departOnOther == null) {
				departOnOther = ships[4];
			}
			if(departOnOther == null) {
				departOnOther = ships[5];
			}
			// This departure requires a user-ship terminal; the ship's tour is reset to its
			// starting mode with no customers.
			if(departOnOther != null && userShipOpen) {
				departOnOther.tourMode_ = Ship.TOURMODE_LEAVE_START;
				departOnOther.progressMile_ = apdat_.countries_[id_].mile_;
				departOnOther.isGoUserPort_ = true;
				departOnOther.customersNum_ = 0;
				departOnOther.InitMapOffsetPosition();
				departOnOther.ChangeState(Ship.STATE_SAILING);
			}
		}
		
		//新しい週の最初の日の処理
		public void FirstNewWeek() {
			// The graphs are updated even while the route is closed; everything after the early
			// return only runs for open routes.
			AppData.ERR_OBJ_FUNC = name_ + ":firstNewWeek";
			AppData.ERR_OBJ_LINE = 0;
			UpdateDemandGraph();
			AppData.ERR_OBJ_LINE = 1;
			UpdateProductGraph();
			AppData.ERR_OBJ_LINE = 2;
			if(!isOpenedRoute_) {
				return;
			}
			
			//品目を消費する
			for (int i = 0; i < stocks_.Length; i++) {
				// Items with a holding term are skipped here; they leave stocks_ only through
				// consumeTermWeek_.
				if(stocks_[i] <= 0 || apdat_.items_[i].haveTermWeek_ != 0) {
					continue;
				}
				int num = apdat_.Calculation(apdat_.items_[i].consumeFormula_, this, i);
				// Any item in stock loses at least 1 unit per week, even when the formula gives 0
				// or less.
				if(num <= 0)
					num = 1;
				Item item = apdat_.items_[i];
				// Food stats are applied once here and scaled by the amount consumed; the Get*
				// methods skip food in stocksSlow_, so food is not counted twice.
				if(BitUtil.Check(item.flag_, Item.FLAG_FOOD)) {//食べ物の場合
					manpower_ += item.manpower_ * num;
					drunk_ += item.drunk_ * num;
					sweets_ += item.sweets_ * num;
					outdoor_ += item.outdoor_ * num;
					fat_ += item.fat_ * num;
				}
				stocks_[i] = AppData.ClampMin(stocks_[i] - num, 0);
			}
			//汚染とかの在庫が減少
			for (int i = 0; i < stocksSlow_.Length; i++) {// 1週間に1減る
				if(stocksSlow_[i] > 0)
					stocksSlow_[i] = AppData.ClampMin(stocksSlow_[i] - 1, 0);
			}
			
			//一定の週が経ったら在庫として計上される
			AppData.ERR_OBJ_LINE = 3;
			// Records only this week's increase; for example, a stock rising from 10 to 25 adds an
			// entry with amount 15.
			for (int i = 0; i < stocks_.Length; i++) {
				if(stocks_[i] <= oldStocks_[i] || apdat_.items_[i].haveTermWeek_ == 0)
					continue;
				consumeTermWeek_.AddElement(new short[] 
				                            {(short)(i), (short)(stocks_[i] - oldStocks_[i]), (short)apdat_.items_[i].haveTermWeek_});
			}
			// The snapshot is taken before the expiries below are subtracted.
			JSystem.Arraycopy(stocks_, 0, oldStocks_, 0, stocks_.Length);//次週用
			
			AppData.ERR_OBJ_LINE = 4;
			// Iterates backwards so that RemoveElementAt does not shift entries that have not been
			// visited yet. An entry added with a term of 2 is already lowered to 1 in the same
			// call, then reaches 0 the next week and is subtracted.
			for (int i = consumeTermWeek_.Size() - 1; i >= 0; i--) {
				short[] data = (short[])consumeTermWeek_.ElementAt(i);
				data[2]--;
				if(data[2] > 0) {
					continue;
				}
				stocks_[data[0]] = AppData.ClampMin(stocks_[data[0]] - data[1], 0);
				consumeTermWeek_.RemoveElementAt(i);
			}
			
			// Halves the drunk value every week; for example, 9 becomes 4.
			drunk_ = AppData.ClampMin(drunk_ / 2, 0);
			AppData.ERR_OBJ_FUNC = "";
			AppData.ERR_OBJ_LINE = 0;
		}
		
		public void UpdateDemandGraph() {
			int[] data = null;
			if(demandGraph_.Size() == 47) {//最初の週が置換される
				data = (int[])demandGraph_.FirstElement();
				demandGraph_.RemoveElementAt(0);
			} else {
				data = new int[apdat_.demandList_.Length];
			}
			for (int i = 0; i < apdat_.demandList_.Length; i++) {
				int itemId = apdat_.demandList_[i];//id
				data[i] = AppData.Clamp(GetItemDemandRatio(itemId), 0, 200);
			}
			demandGraph_.AddElement(data);
		}
		
		public void UpdateProductGraph() {
			int[] data = null;
			// Same rolling 47-sample window as the demand graph, with one value for each of the
			// first five item ids.
			if(productGraph_.Size() == 47) {//最初の週が置換される
				data = (int[])productGraph_.FirstElement();
				productGraph_.RemoveElementAt(0);
			} else {
				data = new int[5];
			}
			for (int i = 0; i < data.Length; i++) {
				data[i] = AppData.Clamp(GetItemProductPriceRatio(i), 0, 200);
			}
			productGraph_.AddElement(data);
		}
		
		/// <summary>
		/// The day index is ints[2]*4+ints[3]. Higher production gives a lower price ratio: product
		/// 100 with products_ 100 and manpower 100 gives pro 100, so the ratio is 100; manpower 0
		/// halves pro to 50, so the ratio is 150. The result is clamped to 50 to 200.
		/// </summary>
		public int GetItemProductPriceRatio(int itemId) {
			Item item = apdat_.items_[itemId];
			int days = apdat_.save_.ints[2] * 4 + apdat_.save_.ints[3];
			int itemEff = 50 + item.products_[days] / 2;
			int marpowerEff = 50 + GetManpower() / 2;
			int pro = product_[itemId];
			pro = pro * itemEff * marpowerEff / 100 / 100;
			pro = 100 + (100 - pro);
			return AppData.Clamp(pro, 50, 200);
		}
		
		/// <summary>
		/// Returns 0 for items without a demands_ table. Without a formula the base is 100;
		/// otherwise the base comes from the shortage (formula minus stock) relative to the demand
		/// at BASE_POPULATION. It is then scaled by the per-country percentage, by half of the
		/// day-table deviation (demands_ 140 gives a factor of 120) and by the event effect.
		/// </summary>
		public int GetItemDemandRatio(int itemId) {
			Item item = apdat_.items_[itemId];
			if(item.demands_ == null) {
				return 0;
			}
			int demandNum = 0;
			if(item.demandFormula_ == null) {
				demandNum = 100;
			} else {
				int demandMax = AppData.ClampMin(apdat_.Calculation(item.demandFormula_, this, itemId), 1);
				int stock = stocks_[itemId];
				demandNum = (demandMax - stock) * 100 / apdat_.GetDemandFromPopulation(BASE_POPULATION);
				demandNum = AppData.Clamp(50, 50 + demandNum / 2, 200);
			}
			int days = apdat_.save_.ints[2] * 4 + apdat_.save_.ints[3];
			demandNum = demandNum * item.countryDemands_[id_] / 100;//国ごとの需要比
			demandNum = demandNum * ((item.demands_[days] - 100) / 2 + 100) / 100;
			demandNum = AppData.Clamp(50, demandNum, 200);
			demandNum = demandNum * apdat_.GetItemEventEffect(itemId, id_) / 100;//イベント効果
			return AppData.Clamp(50, demandNum, 300);
		}
		
		/// <summary>
		/// The shortage is never negative; items without a demand formula report 0.
		/// </summary>
		public int GetItemDemandNum(int itemId) {
			Item item = apdat_.items_[itemId];
			if(item.demandFormula_ == null) {
				return 0;
			}
			return AppData.ClampMin(apdat_.Calculation(item.demandFormula_, this, itemId) - stocks_[itemId], 0);
		}
		
		public int GetItemDemandMax(int itemId) {
			Item item = apdat_.items_[itemId];
			if(item.demandFormula_ == null) {
				return 0;
			}
			return AppData.ClampMin(apdat_.Calculation(item.demandFormula_, this, itemId), 0);
		}
		
		public int GetBuyPrice(int itemId) {
			return GetBuyPrice(itemId, GetItemProductPriceRatio(itemId));
		}
		
		/// <summary>
		/// Scales the base price by a percentage ratio; price 200 at ratio 150 gives 300.
		/// </summary>
		static public int GetBuyPrice(int itemId, int product) {
			Item item = apdat_.items_[itemId];
			int price = item.price_;
			return price * product / 100;
		}
		
		//出港するとき(ユーザーじゃない方)
		private bool CheckShipDeparture() {
			for (int i = 0; i < shipSlot_.Length; i++) {
				if(shipSlot_[i] == null) {//その国船がない
					continue;
				}
				//その国に船がまだいて輸入品を連続輸出できないとき、
				if(shipSlot_[i].state_ == Ship.STATE_SAILING && shipSlot_[i].isGoUserPort_ && mile_ - shipSlot_[i].progressMile_ < 200) {
					return false;
				}
			}
			return true;
		}
		
		public bool CheckSafetyRoute() {//敵の船(襲ってくる奴ら)がルートにいる
			return GetRouteOnEnemy(true) == 0;
		}
		
		/// <summary>
		/// Counts existing enemies whose point_ equals this country's id; with attackOnly, only
		/// those in the attack state count.
		/// </summary>
		public int GetRouteOnEnemy(bool attackOnly) {
			int num = 0;
			for (int i = 0; i < apdat_.enemies_.Length; i++) {
				Enemy enemy = apdat_.enemies_[i];
				if(!enemy.exist_ || enemy.point_ != id_) {
					continue;
				}
				if(!attackOnly || enemy.state_ == Enemy.STATE_ATTACK) {
					num++;
				}
			}
			return num;
		}
		
		public int GetPollution() {
			return 0;
		}
		
		/// <summary>
		/// Adds non-food slow stock effects, then removes up to half of the result by drunk level;
		/// with p 80 and drunk 50, it gives 80 - 20 = 60. The result is clamped to 0 to 100.
		/// </summary>
		public int GetManpower() {//その国の活気の数値
			int p = manpower_;
			for (int i = 0; i < stocksSlow_.Length; i++) {
				if(stocksSlow_[i] > 0 && !BitUtil.Check(apdat_.items_[i].flag_, Item.FLAG_FOOD))
					p += stocksSlow_[i] * apdat_.items_[i].manpower_;
			}
			p -= p * GetDrunk() / 100 / 2;
			return AppData.Clamp(p, 0, 100);
		}
		
		public int GetDrunk() {//その国の深酒の数値
			int p = drunk_;
			for (int i = 0; i < stocksSlow_.Length; i++) {
				if(stocksSlow_[i] > 0 && !BitUtil.Check(apdat_.items_[i].flag_, Item.FLAG_FOOD))
					p += stocksSlow_[i] * apdat_.items_[i].drunk_;
			}
			return AppData.Clamp(p, 0, 100);
		}
		
		public int GetSweets() {//その国の甘味の数値
			int p = sweets_;
			for (int i = 0; i < stocksSlow_.Length; i++) {
				if(stocksSlow_[i] > 0 && !BitUtil.Check(apdat_.items_[i].flag_, Item.FLAG_FOOD))
					p += stocksSlow_[i] * apdat_.items_[i].sweets_;
			}
			return AppData.Clamp(p, 0, 100);
		}
		
		public int GetOutdoor() {//その国の野外活動の数値
			int p = outdoor_;
			for (int i = 0; i < stocksSlow_.Length; i++) {
				if(stocksSlow_[i] > 0 && !BitUtil.Check(apdat_.items_[i].flag_, Item.FLAG_FOOD))
					p += stocksSlow_[i] * apdat_.items_[i].outdoor_;
			}
			return AppData.Clamp(p, 0, 100);
		}
		
		public int GetFat() {//その国の肥満の数値
			int p = fat_;
			for (int i = 0; i < stocksSlow_.Length; i++) {
				if(stocksSlow_[i] > 0 && !BitUtil.Check(apdat_.items_[i].flag_, Item.FLAG_FOOD))
					p += stocksSlow_[i] * apdat_.items_[i].fat_;
			}
			// High outdoor activity reduces fat by up to half. At outdoor 100, a value of 60 becomes
			// 30.
			p -= p * GetOutdoor() / 100 / 2;
			return AppData.Clamp(p, 0, 100);
		}
		
		public int GetStockTotal() {
			int n = 0;
			for (int i = 0; i < stocks_.Length; i++) {
				n += stocks_[i];
			}
			return n;
		}
		
		/// <summary>
		/// Compares by reference and returns -1 when the ship is in no slot.
		/// </summary>
		public int GetShipSlot(Ship ship) {//ポートのスロット番号
			for (int i = 0; i < shipSlot_.Length; i++) {
				if(shipSlot_[i] == ship)
					return i;
			}
			return -1;
		}

		#region Serialize
		/// <summary>
		/// The write order must match Deserialize exactly. Item index and weeks in consumeTermWeek_
		/// are written as single signed bytes and the amount as a short, so larger values do not
		/// survive a save.
		/// </summary>
		public void Serialize(OutputStream os) {
            StreamUtil.WriteInt(os, population_);
			apdat_.SerializeStock(os, stocks_);
			apdat_.SerializeStock(os, oldStocks_);
			apdat_.SerializeStock(os, stocksSlow_);
			StreamUtil.WriteInt(os, isOpenedRoute_ ? 1 : 0);
			StreamUtil.WriteInt(os, oldDay_);
			StreamUtil.WriteInt(os, purchaseNums_.Length);
			for (int i = 0; i < purchaseNums_.Length; i++) {
				StreamUtil.WriteInt(os, purchaseNums_[i]);
			}
			StreamUtil.WriteInt(os, purchaseMax_.Length);
			for (int i = 0; i < purchaseMax_.Length; i++) {
				StreamUtil.WriteInt(os, purchaseMax_[i]);
			}
			apdat_.SerializeGraph(os, demandGraph_);
			apdat_.SerializeGraph(os, productGraph_);
			// Ships are saved by their index in apdat_.ships_, with -1 for an empty slot.
			for (int i = 0; i < shipSlot_.Length; i++) {
				if(shipSlot_[i] == null)
					StreamUtil.WriteInt(os, -1);
				else
					StreamUtil.WriteInt(os, apdat_.ships_.IndexOf(shipSlot_[i]));
			}
			for (int i = 0; i < enterpriseLevel_.Length; i++) {
				StreamUtil.WriteInt(os, enterpriseLevel_[i]);
			}
			StreamUtil.WriteInt(os, consumeTermWeek_.Size());
			for (int i = 0; i < consumeTermWeek_.Size(); i++) {
				short[] data = (short[])consumeTermWeek_.ElementAt(i);
				StreamUtil.WriteByte(os, (sbyte)(data[0]));
				StreamUtil.WriteShort(os, data[1]);
				StreamUtil.WriteByte(os, (sbyte)(data[2]));
			}
			StreamUtil.WriteInt(os, manpower_);
			StreamUtil.WriteInt(os, drunk_);
			StreamUtil.WriteInt(os, sweets_);
			StreamUtil.WriteInt(os, outdoor_);
			StreamUtil.WriteInt(os, fat_);
			StreamUtil.WriteInt(os, sick_);
			StreamUtil.WriteInt(os, wounded_);
			StreamUtil.WriteInt(os, exportId_);
			StreamUtil.WriteInt(os, exportNum_);
			StreamUtil.WriteInt(os, departureShipWait_);
			StreamUtil.WriteInt(os, removalNum_);
			StreamUtil.WriteInt(os, friendship_);
			StreamUtil.WriteInt(os, friendshipPeriod_);
		}

		/// <summary>
		/// The number of ship slots and enterprise levels is not read from the stream; it comes
		/// from Init, so the country id must match the one used when saving.
		/// </summary>
		public void Deserialize(InputStream stream) {
		    population_ = StreamUtil.ReadInt(stream);
            apdat_.DeserializeStock(stream, stocks_);
			apdat_.DeserializeStock(stream, oldStocks_);
			apdat_.DeserializeStock(stream, stocksSlow_);
			isOpenedRoute_ = StreamUtil.ReadInt(stream) == 1;
			oldDay_ = StreamUtil.ReadInt(stream);
			purchaseNums_ = new int[StreamUtil.ReadInt(stream)];
			for (int i = 0; i < purchaseNums_.Length; i++) {
				purchaseNums_[i] = StreamUtil.ReadInt(stream);
			}
			purchaseMax_ = new int[StreamUtil.ReadInt(stream)];
			for (int i = 0; i < purchaseMax_.Length; i++) {
				purchaseMax_[i] = StreamUtil.ReadInt(stream);
			}
			demandGraph_ = apdat_.DeserializeGraph(stream);
			productGraph_ = apdat_.DeserializeGraph(stream);
			for (int i = 0; i < shipSlot_.Length; i++) {
				int index = StreamUtil.ReadInt(stream);
				if(index == -1)
					shipSlot_[i] = null;
				else
					shipSlot_[i] = (Ship)apdat_.ships_.ElementAt(index);
			}
			for (int i = 0; i < enterpriseLevel_.Length; i++) {
				enterpriseLevel_[i] = StreamUtil.ReadInt(stream);
			}
			// Existing entries are cleared so that loading does not append to entries left from
			// before.
			consumeTermWeek_.RemoveAllElements();
			int num = StreamUtil.ReadInt(stream);
			for (int i = 0; i < num; i++) {
				short[] data = new short[]{StreamUtil.ReadByte(stream), StreamUtil.ReadShort(stream), StreamUtil.ReadByte(stream)};
				consumeTermWeek_.AddElement(data);
			}
			manpower_ = StreamUtil.ReadInt(stream);
			drunk_ = StreamUtil.ReadInt(stream);
			sweets_ = StreamUtil.ReadInt(stream);
			outdoor_ = StreamUtil.ReadInt(stream);
			fat_ = StreamUtil.ReadInt(stream);
			sick_ = StreamUtil.ReadInt(stream);
			wounded_ = StreamUtil.ReadInt(stream);
			exportId_ = StreamUtil.ReadInt(stream);
			exportNum_ = StreamUtil.ReadInt(stream);
			departureShipWait_ = StreamUtil.ReadInt(stream);
            removalNum_ = StreamUtil.ReadInt(stream);
			friendship_ = StreamUtil.ReadInt(stream);
			friendshipPeriod_ = StreamUtil.ReadInt(stream);
		}
		#endregion
	}
}
