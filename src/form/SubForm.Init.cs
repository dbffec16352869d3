/*
 * Prepares a SubForm each time it opens: it resets the per-open input state, sets the two soft-key
 * labels from a table indexed by type_, then runs one branch per form type to build that screen's
 * lists, menus, totals or text layouts from the shared AppData singleton. Fields such as type_,
 * select_, page_, ship_, country_, item_, build_, sellShips_ and stocks_ are read, not set, by
 * most branches, so the caller must fill them before Init runs. AppData.ERR_FORM_LINE is raised at
 * checkpoints along each branch, so its value after a failure shows how far Init got.
 */
using game;
using kairo.unity.ui;
using kairo.unity.util;
using java.util;
using kairo.unity.io;
using main;
using StringUtil = kairo.unity.util.StringUtil;
using java.lang;


namespace form
{
	public partial class SubForm : MyFormBase {

		/// <summary>
		/// Every branch falls through to the single return, so Init returns true whenever it
		/// completes; a failure shows up as an exception, with ERR_FORM_LINE holding the last
		/// checkpoint passed.
		/// </summary>
		public override bool Init()
		{
			// Runs before anything else here; the soft labels below are set through
			// base.SetSoftLabel.
			base.Init();

			// The three singletons are cached in fields and shared by every branch below.
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();
			// Static progress marker: it is reset here and then set to a higher value before and
			// after each risky step.
			AppData.ERR_FORM_LINE = 0;

			// Per-open input state; inputFig_ stays 0 unless the buy or sale branch raises it from
			// the starting quantity.
			se_ = -1;
			frame_ = 0;
			inputMode_ = false;
			inputFig_ = 0;

			// Each row holds two indices into AppData.softLabels_: element 0 is the left label and
			// element 1 the right label. The main menu and commodity-select branches later replace
			// the left label.
			int[] softLine = SubForm.softLabels_[type_];
			base.SetSoftLabel( AppData.softLabels_[softLine[0]], AppData.softLabels_[softLine[1]], null, null );
			AppData.ERR_FORM_LINE = 1;
			
			if ( type_ == TYPE_BUILD_SELECT )
			{
				AppData.ERR_FORM_LINE = 2;
				// Two categories: slot 0 holds found chip models and slot 1 found terminals, each
				// entry being {category, id}.
				buildList_ = new int[ 2 ][][];
				Vector v = new Vector();
				{
					// Walking sortChipModels_ rather than the id range keeps the listed models in
					// that sorted order.
					for ( int i = 0; i < apdat_.sortChipModels_.Length; ++i )
					{
						int id = apdat_.sortChipModels_[i];
						if ( apdat_.findChipModels_[id] )
						{
							v.AddElement( new JInteger( id ) );
						}
					}
					{
						// One extra slot is made; after filling slots 1..n, the first model moves
						// to slot 0 and slot 1 becomes a {-1} marker. For found models 4 and 9
						// this gives [{0,4}, {-1}, {0,9}].
						int[][] entries = buildList_[ 0 ] = new int[ v.Size() + 1 ][];
						for ( int i = 0; i < v.Size(); ++i )
						{
							entries[ i + 1 ] = new int[] { 0, ( (JInteger)v.ElementAt( i ) ).IntValue() };
						}
						// If no chip model has been found, entries has length 1 and entries[1] is out of
						// range, so at least one found model is required.
						entries[ 0 ] = entries[ 1 ];
						entries[ 1 ] = new int[] { -1 };
						
					}
					// The vector is reused; for terminals the array index itself is the terminal
					// id.
					v.RemoveAllElements();
					for ( int i = 0; i < apdat_.findTerminals_.Length; ++i )
					{
						if ( apdat_.findTerminals_[i] )
						{
							v.AddElement( new JInteger( i ) );
						}
					}
					{
						int[][] entries = buildList_[ 1 ] = new int[ v.Size() ][];
						for ( int i = 0; i < v.Size(); ++i )
						{
							entries[ i ] = new int[] { 1, ( (JInteger)v.ElementAt( i ) ).IntValue() };
						}
					}
				}
				buildCategory_ = BCATEGORY_FACILITY;
				// Two entries share a scroll row, so the last row index is ceil(n/2) - 1; with 5
				// entries, (5+1)/2 - 1 = 2, giving rows 0 to 2.
				scrollMaximum_ = ( buildList_[ buildCategory_ ].Length + 1 ) / 2 - 1;
				scrollValue_ = 0;
				
				AppData.ERR_FORM_LINE = 3;
			}
			else if ( type_ == TYPE_MAIN_MENU )
			{
				// Reset before the AddMenu calls; select_ is then checked against the resulting
				// menus_.Length.
				menus_ = null;
				menuIn_ = false;
				menuInSelect_ = 0;
				
				AppData.ERR_FORM_LINE = 4;
				AddMenu( MENU_PLANT, MENUSTATE_ENABLE );
				if ( apdat_.IsOpenedImportMenu() )
				{
					AddMenu( MENU_MATERIAL, MENUSTATE_ENABLE );
				}
				// The Build entry is offered only while the game form is not in its map state.
				if ( apdat_.frmGame_.state_ != GameForm.STATE_MAP )
				{
					AddMenu( MENU_BUILD, MENUSTATE_ENABLE );
				}
				AddMenu( 21, MENUSTATE_ENABLE );
				AddMenu( MENU_SYSTEM, MENUSTATE_ENABLE );

				// A selection carried over from an earlier open is kept only if it still points at
				// a menu entry.
				if ( select_ < 0 || select_ >= menus_.Length )
				{
					select_ = 0;
				}
                
				{
					Vector v = new Vector();
					{
						AppData.ERR_FORM_LINE = 5;
						
						v.RemoveAllElements();
						// Stores the position i within demandList_, not the item id, for found
						// items of type 2; the demand arrays below are indexed the same way.
						for ( int i = 0; i < apdat_.demandList_.Length; ++i )
						{
							int id = apdat_.demandList_[i];
							if ( apdat_.findItems_[id] && apdat_.items_[id].type_ == 2 )
							{
								v.AddElement( new JInteger( i ) );
							}
						}
					}
					planPlantList_ = apdat_.IntegerVectorToIntAry( v );
				}
				
				{
					AppData.ERR_FORM_LINE = 6;
					planPlantAvgDemand_ = new Vector();
					int openRoutes = 0;
					for ( int i = 0;i < apdat_.countries_.Length;++i )
					{
						if (apdat_.countries_[i].isOpenedRoute_)
						{
							openRoutes = openRoutes + 1;
						}
					}
					// Country 0's demandGraph_ sets the number of time steps; each step is an
					// int[] indexed like demandList_. Per step and item, demands of open-route
					// countries are summed and then integer-divided, e.g. 7 and 4 over two routes
					// give 11 / 2 = 5.
					for ( int i = 0;i < apdat_.countries_[0].demandGraph_.Size();++i )
					{
						int[] demands = new int[apdat_.demandList_.Length];
						for ( int j = 0;j < apdat_.demandList_.Length;++j )
						{
							for ( int k = 0;k < apdat_.countries_.Length;++k )
							{
								if (apdat_.countries_[k].isOpenedRoute_)
								{
									demands[j] += ((int[])apdat_.countries_[k].demandGraph_.ElementAt(i))[j];
								}
							}
							// Averages only over countries with an open route. If none are open,
							// openRoutes is 0 and the division throws.
							demands[j] = demands[j] / openRoutes;
						}
						planPlantAvgDemand_.AddElement(demands);
					}
				}
				
				AppData.ERR_FORM_LINE = 7;
				planPlantNowDemand_ = new int[apdat_.demandList_.Length];
				// Counts open routes again, this time for the current-demand average.
				int openRouteNum = 0;
				for ( int i = 0;i < apdat_.countries_.Length;++i )
				{
					if (apdat_.countries_[i].isOpenedRoute_)
					{
						openRouteNum = openRouteNum + 1;
					}
				}
				for ( int j = 0; j < planPlantNowDemand_.Length; ++j )
				{
					for ( int m = 0; m < apdat_.countries_.Length; ++m )
					{
						if ( ( apdat_.countries_[m] ).isOpenedRoute_ )
						{
							// Sums GetItemDemandRatio over open-route countries for the item at
							// this demandList_ position; the division below truncates.
							planPlantNowDemand_[j] += ( apdat_.countries_[m] ).GetItemDemandRatio( apdat_.demandList_[j] );
						}
					}
					planPlantNowDemand_[j] /= openRouteNum;
				}
				{
					AppData.ERR_FORM_LINE = 8;
					int num = 0;
					// Bubble sort into descending current demand: each pass carries the highest
					// remaining value back to position i. The strict > leaves equal demands in
					// their original order. Demands 3, 8, 5 end as 8, 5, 3.
					for ( int i = 0;i < planPlantList_.Length - 1;++i )
					{
						for (int j = planPlantList_.Length - 1; j > i; j--)
						{
							if ( planPlantNowDemand_[planPlantList_[j]] > planPlantNowDemand_[planPlantList_[j - 1]] )
							{
								num = planPlantList_[j];
								planPlantList_[j] = planPlantList_[j - 1];
								planPlantList_[j - 1] = num;
							}
						}
					}
				}
				
				AppData.ERR_FORM_LINE = 9;
				{
					Vector plants = apdat_.port_.GetPlants();
					// Five material slots, each totalled from port stock, the stock held by each
					// plant, purchaseNums_ of open-route countries, and stocks_ of ships whose
					// homeCountry_ matches a country. The ship loop sits outside the open-route
					// check, so it runs for every country.
					planPortMaterials_ = new int[5];
					for ( int j = 0; j < 5; ++j )
					{
						planPortMaterials_[j] = apdat_.materialStocks_[j];
						for (int k = 0; k < plants.Size(); k++)
						{
							MapChip plant = (MapChip)plants.ElementAt(k);
							planPortMaterials_[j] += plant.GetStock(j);
						}
						for ( int k = 0; k < apdat_.countries_.Length; ++k )
						{
							Country country = apdat_.countries_[k];
							if ( country.isOpenedRoute_ )
							{
								planPortMaterials_[j] += country.purchaseNums_[j];
							}
							for ( int m = 0; m < apdat_.ships_.Size(); ++m )
							{
								Ship ship = (Ship)apdat_.ships_.ElementAt(m);
								if ( ship.homeCountry_ == country.id_ )
								{
									planPortMaterials_[j] += ship.stocks_[j];
								}
							}
						}
					}
				}
				
				AppData.ERR_FORM_LINE = 10;
				// Only stocks_ of countries with an open route are counted here.
				planCountryMaterials_ = new int[5];
				for ( int j = 0; j < 5; ++j )
				{
					for ( int m = 0;m < apdat_.countries_.Length;++m )
					{
						Country country = apdat_.countries_[m];
						if ( country.isOpenedRoute_ )
						{
							planCountryMaterials_[j] += country.stocks_[j];
						}
					}
				}
				
				{
					AppData.ERR_FORM_LINE = 11;
					menuInSelect_ = 0;
					Vector v = new Vector();
					// Items 0 to 4 are the materials; only those already found are listed.
					for ( int i = 0; i < 5; ++i )
					{
						if ( apdat_.findItems_[i] )
						{
							v.AddElement( new JInteger( i ) );
						}
					}
					materialList_ = apdat_.IntegerVectorToIntAry( v );
				}

				AppData.ERR_FORM_LINE = 12;
				// inMaterial_ is a one-shot flag: it opens the main menu already inside the
				// material submenu with label 23 on the left, then is cleared so the next Init
				// starts normally.
				if ( inMaterial_ )
				{
					menuIn_ = true;
					menuInSelect_ = 0;
					int[] softLine2 = SubForm.softLabels_[type_];
					base.SetSoftLabel(AppData.softLabels_[23], AppData.softLabels_[softLine2[1]], null, null);
					inMaterial_ = false;
				}
			}
			else if ( type_ == TYPE_SYSTEM_MENU )
			{
				AddMenu( MENU_SAVE, MENUSTATE_ENABLE );
				AddMenu( MENU_CONFIG, MENUSTATE_ENABLE );
				AddMenu( MENU_TUTORIAL, MENUSTATE_ENABLE );
				AddMenu( MENU_RANKING, MENUSTATE_ENABLE );
				AddMenu( MENU_EXIT, MENUSTATE_ENABLE );
			}
			else if ( type_ == TYPE_MAP_MENU )
			{
				AppData.ERR_FORM_LINE = 13;
				// info[0] picks the kind of selection: 0 is a country whose index is info[1]; 1
				// gets the battle entry. A country whose id_ is 0 gets no entries here.
				int[] info = apdat_.GetSelectMapObject();
				if ( info[ 0 ] == 0 )
				{
					country_ = apdat_.countries_[ info[ 1 ] ];
					if ( country_.id_ != 0 )
					{
						// Tour is enabled only when country 0's slots hold an idle passenger ship
						// and the port has chip 26; Import and Trade are always enabled.
						bool hascarrier = false;
						for ( int i = 0; i < apdat_.countries_[ 0 ].shipSlot_.Length; i = i + 1 )
						{
							if ( apdat_.countries_[ 0 ].shipSlot_[ i ] != null && apdat_.countries_[ 0 ].shipSlot_[ i ].IsIdle() && apdat_.countries_[ 0 ].shipSlot_[ i ].IsPassengerShip() )
							{
								hascarrier = true;
							}
						}
						if ( ! apdat_.port_.IsExistChip( 26 ) )
						{
							hascarrier = false;
						}
						AddMenu( MENU_IMPORT, MENUSTATE_ENABLE );
						if ( hascarrier )
						{
							AddMenu( MENU_TOUR, MENUSTATE_ENABLE );
						}
						else
						{
							AddMenu( MENU_TOUR, MENUSTATE_DISABLE );
						}
						AddMenu( MENU_TRADE, MENUSTATE_ENABLE );
					}
				}
				else if ( info[ 0 ] == 1 )
				{
					// Battle is enabled only with an idle warship in country 0's slots and chip 14
					// on the port map.
					bool hassea = false;
					for ( int i = 0; i < apdat_.countries_[ 0 ].shipSlot_.Length; i = i + 1 )
					{
						if ( apdat_.countries_[ 0 ].shipSlot_[ i ] != null && apdat_.countries_[ 0 ].shipSlot_[ i ].IsIdle() && apdat_.countries_[ 0 ].shipSlot_[ i ].IsWarShip() )
						{
							hassea = true;
						}
					}
					if ( ! apdat_.port_.IsExistChip( 14 ) )
					{
						hassea = false;
					}
					if ( hassea )
					{
						AddMenu( MENU_BATTLE, MENUSTATE_ENABLE );
					}
					else
					{
						AddMenu( MENU_BATTLE, MENUSTATE_DISABLE );
					}
				}
				AppData.ERR_FORM_LINE = 14;
			}
			else if ( type_ == TYPE_SHIP_MENU )
			{
				AppData.ERR_FORM_LINE = 15;
				// The Tour entry exists only for passenger ships once the tour menu is opened; it
				// is shown disabled while the ship is busy.
				if ( ship_.IsPassengerShip() )
				{
					if ( apdat_.IsOpenedTourMenu() )
					{
						// Touring needs chip 26, the passenger centre, on the port map.
						if ( ship_.IsIdle() && apdat_.port_.IsExistChip( 26 ) )
						{
							AddMenu( MENU_TOUR, MENUSTATE_ENABLE );
						}
						else
						{
							AddMenu( MENU_TOUR, MENUSTATE_DISABLE );
						}
					}
				}
				// Once reservedDestory_ is set, the Destroy entry stays visible but disabled, so
				// it cannot be chosen again.
				if ( ! ship_.reservedDestory_ )
				{
					AddMenu( MENU_DESTROY, MENUSTATE_ENABLE );
				}
				else
				{
					AddMenu( MENU_DESTROY, MENUSTATE_DISABLE );
				}
				AppData.ERR_FORM_LINE = 16;
			}
			else if ( type_ == TYPE_BUY_SHIP )
			{
				AppData.ERR_FORM_LINE = 17;
				// One page per ship on sale, starting at the first; with no ships on sale the
				// layout is flushed with no text.
				pagesNum_ = sellShips_.Length;
				page_ = 0;
				textLay_ = new TextLayout();
				SetTextPos( 34, 90 );
				textLay_.SetSize( 171, 48 );
				textLay_.SetLineSpace( 4 );
				if ( sellShips_.Length > 0 )
				{
					textLay_.SetText( apdat_.shipModels_[ sellShips_[ page_ ] ].explain_ );
				}
				textLay_.Flush();
				AppData.ERR_FORM_LINE = 18;
			}
			else if ( type_ == TYPE_EVENT )
			{
				AppData.ERR_FORM_LINE = 19;
				// Two resource slots are made, and SetEvent(0) starts with the first event.
				resEvents_ = new ResourceManager[ 2 ];
				SetEvent( 0 );
				AppData.ERR_FORM_LINE = 20;
			}
			else if ( type_ == TYPE_STOCK_LIST )
			{
				AppData.ERR_FORM_LINE = 21;
				Vector stores = apdat_.port_.GetStores();
				Vector v = new Vector();
				Vector v2 = new Vector();
				// Source of the counts, in order: a stocks_ array passed in, else the selected
				// country's stocks_, else the sum over all port stores. The fallback is written
				// into stocks_, so it persists on this form.
				if (stocks_ == null && country_ != null)
				{
					stocks_ = country_.stocks_;
				}
				if ( stocks_ == null )
				{
					for ( int i = 0; i < apdat_.items_.Length; i = i + 1 )
					{
						if ( !apdat_.findItems_[ i ] )
						{
							continue;
						}
						int total = 0;
						for ( int j = 0; j < stores.Size(); j = j + 1 )
						{
							MapChip mapChip = (MapChip)( stores.ElementAt( j ) );
							total += mapChip.GetStocks()[ i ];
						}
						if ( total > 0 )
						{
							v.AddElement( new JInteger( i ) );
							v2.AddElement( new JInteger( total ) );
						}
					}
				}
				else
				{
					for ( int i = 0; i < stocks_.Length; i = i + 1 )
					{
						if ( !apdat_.findItems_[ i ] )
						{
							continue;
						}
						if ( stocks_[ i ] > 0 )
						{
							v.AddElement( new JInteger( i ) );
							v2.AddElement( new JInteger( stocks_[ i ] ) );
						}
					}
				}
				AppData.ERR_FORM_LINE = 22;
				// stockList_ and stockNum_ are parallel: item id and its count, for found items
				// with a count above zero only.
				stockList_ = apdat_.IntegerVectorToIntAry( v );
				stockNum_ = apdat_.IntegerVectorToIntAry( v2 );
				AppData.ERR_FORM_LINE = 23;
			}
			else if ( type_ == TYPE_UPKEEP_LIST )
			{
				AppData.ERR_FORM_LINE = 24;
				upkeepList_ = new int[ 2 ][];
				upkeepCost_ = new int[ 2 ];
				Ship[] ships = apdat_.countries_[ 0 ].shipSlot_;

				Vector v = new Vector();
				// Ship types 3 to 8 are grouped in this order; each entry is the ship's index in
				// apdat_.ships_, and upkeepCost_[1] sums their upkeep_.
				int[] list = new int[] { 3, 4, 5, 6, 7, 8 };
				for ( int j=0; j < list.Length; j = j + 1 )
				{
					for ( int i=0; i < ships.Length; i = i + 1 )
					{
						if ( ships[ i ] != null && ships[ i ].type_ == list[ j ] )
						{
							v.AddElement( new JInteger( apdat_.ships_.IndexOf( ships[ i ] ) ) );
							upkeepCost_[ 1 ] += ships[ i ].upkeep_;
						}
					}
				}
				upkeepList_[ 1 ] = apdat_.IntegerVectorToIntAry( v );

				// upkeepList_[0] mixes terminals, encoded as id + 1000 so terminal 3 becomes 1003,
				// with chip model ids. Terminals with freeUpkeep_ are skipped, and the outer loop
				// orders them by terminal id.
				v = new Vector();
				for ( int i = 0; i < apdat_.terminals_.Length; i = i + 1 )
				{
					for ( int j = 0; j < apdat_.port_.terminals_.Size(); j = j + 1 )
					{
						Terminal terminal = (Terminal)( apdat_.port_.terminals_.ElementAt( j ) );
						if ( terminal.id_ != i || terminal.freeUpkeep_ )
						{
							continue;
						}
						v.AddElement( new JInteger( terminal.id_ + 1000 ) );
						upkeepCost_[ 0 ] += apdat_.terminals_[ terminal.id_ ].upkeep_;
					}
				}
				// A model id is added once per placed chip with positive upkeep, so it may repeat;
				// models with no upkeep are skipped before their chips are fetched.
				for ( int i = 0; i < apdat_.sortChipModels_.Length; i = i + 1 )
				{
					int id = apdat_.sortChipModels_[ i ];
					if ( apdat_.chipModels_[ id ].upkeep_ <= 0 )
					{
						continue;
					}
					Vector chips = apdat_.port_.GetChips( id );
					for ( int j = 0; j < chips.Size(); j = j + 1 )
					{
						MapChip mapChip = (MapChip)( chips.ElementAt( j ) );
						if ( mapChip.GetUpkeep() <= 0 )
						{
							continue;
						}
						v.AddElement( new JInteger( id ) );
						upkeepCost_[ 0 ] += mapChip.GetUpkeep();
					}
				}
				upkeepList_[ 0 ] = apdat_.IntegerVectorToIntAry( v );
				AppData.ERR_FORM_LINE = 25;
			}
			else if ( type_ == TYPE_MANUAL )
			{
				// page_ is not reset here, so the manual opens at whatever page_ holds.
				// Non-Japanese text gets a wider box, more line spacing and font size 10.
				textLay_ = new TextLayout();
				if ( MyFormBase.Jp() )
				{
					textLay_.SetSize( 146, 124 );
					textLay_.SetLineSpace( 6 );
				}
				else
				{
					textLay_.SetSize( 166, 124 );
					textLay_.SetLineSpace( 8 );
					textLay_.SetFontSize( 10 );
				}
				SetTextPos( 48, 70 );
				textLay_.SetText( apdat_.manualTexts_[ page_ ] );
				textLay_.Flush();
			}
			else if ( type_ == TYPE_BUILD_INFO )
			{
				textLay_ = new TextLayout();
				SetTextPos( 40, 148 );
				textLay_.SetSize( 160, 28 );
				textLay_.SetColor( Graphics.GetColorOfRGB( 30, 30, 30 ) );
				textLay_.SetLineSpace( 4 );
				textLay_.SetText( build_.GetModel().explain_ );
				textLay_.Flush();
				// The model's frame_ is scaled by 100, and the worker animation restarts at 0.
				buildFrame_ = build_.GetModel().frame_ * 100;
				workerFrame_ = 0;
				int materialStoreNum = 0;
				int goodsStoreNum = 0;

				// The two GetLinkedStores calls differ only in the bool and give the
				// material-store and goods-store counts. A warning is added when a productive
				// area, plant or cargo terminal has no material store, or a shop or plant has no
				// goods store.
				MapChip[] chips = apdat_.port_.GetLinkedStores( null, true, build_.xi_, build_.yi_ );
				materialStoreNum = chips.Length;
				chips = apdat_.port_.GetLinkedStores( null, false, build_.xi_, build_.yi_ );
				goodsStoreNum = chips.Length;
				Vector v = new Vector();
				ChipModel model = build_.GetModel();
				Terminal terminal = apdat_.port_.GetTerminalFromMapChip( build_ );
				if ( materialStoreNum == 0 )
				{
					if ( model.IsProductiveArea() || model.IsPlant() || ( terminal != null && apdat_.terminals_[ terminal.id_ ].IsCargo() ) )
					{
						v.AddElement( MyFormBase.LT( "不能去材料仓库" ) );
					}
				}
				if ( goodsStoreNum == 0 )
				{
					if ( model.IsShop() || model.IsPlant() )
					{
						v.AddElement( MyFormBase.LT( "不能去商品仓库" ) );
					}
				}
				nolinkedStore_ = new string[ v.Size() ];
				for ( int i = 0; i < nolinkedStore_.Length; i = i + 1 )
				{
					nolinkedStore_[ i ] = (string)( v.ElementAt( i ) );
				}
			}
			else if ( type_ == TYPE_SAVE )
			{
				InitDialog(MyFormBase.LT( "保存中" ), string.Empty );
			}
			else if ( type_ == TYPE_NEWS || type_ == TYPE_MATERIAL )
			{ }
			else if ( type_ == TYPE_CLEARPOINT )
			{
				AppData.ERR_FORM_LINE = 26;
				
				// points holds raw counts: money from save lngs[0], open routes excluding country
				// 0, save ints 10, 11 and 12, and found items of type 2. Each is then multiplied
				// by its POINT_MUL factor into edPoints_.
				long[] points = new long[ POINT_END ];
				edItems_ = new string[ POINT_END ];
				edPoints_ = new long[ POINT_END ];
				edEffectPoints_ = new long[ POINT_END ];
				points[ POINT_MONEY ] = apdat_.save_.lngs[ 0 ];
				for ( int i = 1; i < apdat_.countries_.Length; i = i + 1 )
				{
					if ( apdat_.countries_[ i ].isOpenedRoute_ )
					{
						points[ POINT_OPEN_COUNTRY ] += 1;
					}
				}
				points[ POINT_DEFEAT_ENEMY ] = apdat_.save_.ints[ 10 ];
				points[ POINT_CUSTOMERS ] = apdat_.save_.ints[ 11 ];
				for ( int i = 0; i < apdat_.items_.Length; i = i + 1 )
				{
					if ( apdat_.findItems_[ i ] && apdat_.items_[ i ].type_ == 2 )
					{
						points[ POINT_COMMODITYS ] += 1;
					}
				}
				points[ POINT_RESEARCH ] = apdat_.save_.ints[ 12 ];
				for ( int i = 0; i < points.Length; i = i + 1 )
				{
					edPoints_[ i ] = points[ i ] * SubForm.POINT_MUL[ i ];
				}
				// The total slots are still 0 when multiplied above, so they are set here. TOTAL2
				// builds on TOTAL1: weighted values 500, 300, 0, 200 give 1000, plus 50 and 0 give
				// 1050.
				points[ POINT_TOTAL1 ] = edPoints_[ POINT_TOTAL1 ] = edPoints_[ POINT_MONEY ] + edPoints_[ POINT_OPEN_COUNTRY ] + edPoints_[ POINT_DEFEAT_ENEMY ] + edPoints_[ POINT_CUSTOMERS ];
				points[ POINT_TOTAL2 ] = edPoints_[ POINT_TOTAL2 ] = edPoints_[ POINT_TOTAL1 ] + edPoints_[ POINT_COMMODITYS ] + edPoints_[ POINT_RESEARCH ];
				for ( int i = 0; i < edPoints_.Length; i = i + 1 )
				{
					// The <0> placeholder is filled with the raw count, or with the weighted sum
					// for the two totals.
					edItems_[ i ] = StringUtil.Replace( MyFormBase.LT( POINT_STR[ i ] ), "<0>", AppData.CommaSeparate( points[ i ] ) );
				}
				AppData.ERR_FORM_LINE = 27;
			}
			else if ( type_ == TYPE_COMMODITY_SELECT )
			{
				AppData.ERR_FORM_LINE = 28;
				commoditySort_ = CSORT_DEMAND;
				UpdateCommodityList();
				softLine = SubForm.softLabels_[type_];
				// The left label names the next sort mode, cycling with modulo: on the last mode
				// it wraps round to mode 0.
				base.SetSoftLabel( AppData.softLabels_[CSORTSOFT[(commoditySort_+1)%CSORT_END]], AppData.softLabels_[softLine[1]], null, null );
				AppData.ERR_FORM_LINE = 29;
			}
			else if ( type_ == TYPE_TOUR_SELECT )
			{
				{
					Vector v = new Vector();
					// Starts at 1, so country 0 is never a tour destination.
					for ( int i = 1; i < apdat_.countries_.Length; ++i )
					{
						if ( apdat_.countries_[i].isOpenedRoute_ )
						{
							v.AddElement( new JInteger( i ) );
						}
					}
					tourList_ = apdat_.IntegerVectorToIntAry( v );
				}
			}
			else if ( type_ == TYPE_RESEARCH_SELECT )
			{
				AppData.ERR_FORM_LINE = 30;
				Vector v = new Vector();
				// Lists items that are flagged in researchItems_ but not yet found.
				for ( int i = 0; i < apdat_.items_.Length; i = i + 1 )
				{
					if ( apdat_.findItems_[ i ] || ! apdat_.researchItems_[ i ] )
					{
						continue;
					}
					v.AddElement( new JInteger( i ) );
				}
				researchList_ = apdat_.IntegerVectorToIntAry( v );
				// Any earlier layout is disposed before it is replaced; the text shown is that of
				// researchList_[select_], so select_ must index that list.
				if ( textLay_ != null )
				{
					textLay_.Dispose();
				}
				textLay_ = new TextLayout();
				SetTextPos( 39, 150 );
				textLay_.SetSize( 159, 38 );
				textLay_.SetLineSpace( 4 );
				textLay_.SetColor( Graphics.GetColorOfRGB( 0, 0, 0 ) );
				textLay_.SetText( apdat_.items_[ researchList_[ select_ ] ].explain_ );
				textLay_.Flush();
				AppData.ERR_FORM_LINE = 31;
			}
			else if ( type_ == TYPE_PORT_INFO )
			{
				planTotalUpkeep_ = apdat_.GetTotalUpkeep();
			}
			else if ( type_ == TYPE_TRADE )
			{
				AppData.ERR_FORM_LINE = 32;
				textLay_ = new TextLayout();
				// The text box follows the form's y_ offset, and the enterprise shown comes from
				// GetEnterprise(select_).
				SetTextPos( 42, 145 + y_ );
				textLay_.SetSize( 156, 48 );
				textLay_.SetLineSpace( 4 );
				textLay_.SetColor( Graphics.GetColorOfRGB( 0, 0, 0 ) );
				int enterprise = GetEnterprise(select_);
				textLay_.SetText( apdat_.enterprise_[ enterprise ].explain_ );
				textLay_.Flush();
				// Event 28 fires only the first time this screen opens.
				if ( ! apdat_.CheckAlreadyEvent( 28 ) )
				{
					apdat_.ExecEvent( 28, null );
				}
				AppData.ERR_FORM_LINE = 33;
			}
			else if ( type_ == TYPE_ENTERPRISE )
			{
				AppData.ERR_FORM_LINE = 34;
				
				textLay_ = new TextLayout();
				SetTextPos( 42, 100 + y_ );
				textLay_.SetSize( 156, 48 );
				textLay_.SetLineSpace( 4 );
				textLay_.SetColor( Graphics.GetColorOfRGB( 0, 0, 0 ) );
				textLay_.SetText( apdat_.enterprise_[ enterpriseList_[ 0 ] ].explain_ );
				textLay_.Flush();
				AppData.ERR_FORM_LINE = 35;
			}
			else if ( type_ == TYPE_BUY_MATERIAL )
			{
				AppData.ERR_FORM_LINE = 36;
				importMaterialMax_ = new int[ 5 ];
				for ( int i = 0; i < importMaterialMax_.Length; i = i + 1 )
				{
					// Affordable count is money divided by the buy price, capped at 9999 minus the
					// amount in transport and floored at 1. Money 5000 at price 40 gives 125; with
					// 9950 in transport the cap makes it 49.
					importMaterialMax_[ i ] = (int)AppData.ClampMin( AppData.ClampMax( apdat_.save_.lngs[ 0 ] / country_.GetBuyPrice( item_.id_ ), 9999 - GetTransportMaterialNum( item_.id_ ) ), 1L );
				}
				// Starts from the last quantity kept in save ints[15 + id], capped by the maximum.
				// inputFig_ tracks its digit count minus one: 250 gives 2.
				value1_ = AppData.ClampMax( apdat_.save_.ints[ 15 + item_.id_ ], importMaterialMax_[ item_.id_ ] );
				if ( value1_ >= 10 )
				{
					inputFig_ = 1;
				}
				if ( value1_ >= 100 )
				{
					inputFig_ = 2;
				}
				if ( value1_ >= 1000 )
				{
					inputFig_ = 3;
				}
				AppData.ERR_FORM_LINE = 37;
			}
			else if ( type_ == TYPE_SALE_MATERIAL )
			{
				// Same pattern for selling: the saved quantity at ints[20 + id], capped by port
				// stock but never by less than 1.
				value1_ = AppData.ClampMax( apdat_.save_.ints[ 20 + item_.id_ ], AppData.ClampMin( apdat_.materialStocks_[ item_.id_ ], 1 ) );
				if ( value1_ >= 10 )
				{
					inputFig_ = 1;
				}
				if ( value1_ >= 100 )
				{
					inputFig_ = 2;
				}
				if ( value1_ >= 1000 )
				{
					inputFig_ = 3;
				}
			}
			else if ( type_ == TYPE_SHIP )
			{
				AppData.ERR_FORM_LINE = 38;
				Vector v = new Vector();
				// shipList_ holds slot indices of occupied slots, and page_ becomes ship_'s
				// position in it so the view opens on that ship; if ship_ is not in a slot, page_
				// keeps its value.
				for ( int i = 0; i < apdat_.countries_[0].shipSlot_.Length; ++i )
				{
					Ship ship = apdat_.countries_[ 0 ].shipSlot_[ i ];
					if ( ship == null )
					{
						continue;
					}
					if ( ship == this.ship_ )
					{
						page_ = v.Size();
					}
					v.AddElement( new JInteger( i ) );
				}
				shipList_ = apdat_.IntegerVectorToIntAry( v );
				AppData.ERR_FORM_LINE = 39;
			}
			else if ( type_ == TYPE_ENEMY_SELECT )
			{
				AppData.ERR_FORM_LINE = 40;
				// Outside the map state, the map, battle image and country resource sets are
				// loaded from record store 1 into apdat_.
				if ( apdat_.frmGame_.state_ != GameForm.STATE_MAP )
				{
					apdat_.resMap_ = new ResourceManager( null, null, null, null, null, null, null );
					apdat_.resMap_.Load( RecordStore.ReadRecord( 1, 8 ), 3 );
					apdat_.resBattleImg_ = new ResourceManager( "img.inf", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty );
					apdat_.resBattleImg_.Load( RecordStore.ReadRecord( 1, 12 ), 3 );
					apdat_.resCountry_ = new ResourceManager( null, null, null, null, null, null, null );
					apdat_.resCountry_.Load( RecordStore.ReadRecord( 1, 13 ), 3 );
				}
				AppData.ERR_FORM_LINE = 41;
			}
			else if ( type_ == TYPE_SAVE_MENU )
			{
				AddMenu( MENU_CONTINUE, MENUSTATE_ENABLE );
				AddMenu( MENU_NEWGAME, MENUSTATE_ENABLE );
				AddMenu( MENU_DELETE, MENUSTATE_ENABLE );
			}
			else if ( type_ == TYPE_PORT_MENU )
			{
				// The research entry appears once the lab menu is opened and is enabled only when
				// chip 29 is on the port map.
				if ( apdat_.IsOpenedLabMenu() )
				{
					if ( apdat_.port_.IsExistChip( 29 ) )
					{
						AddMenu( MENU_RESEARCH, MENUSTATE_ENABLE );
					}
					else
					{
						AddMenu( MENU_RESEARCH, MENUSTATE_DISABLE );
					}
				}
				if ( apdat_.IsOpenedShipMenu() )
				{
					AddMenu( MENU_SHIP, MENUSTATE_ENABLE );
				}
				AddMenu( 15, MENUSTATE_ENABLE );
			}
			else if ( type_ == TYPE_AUTO_IMPORT )
			{ }
			else if ( type_ == TYPE_AUTO_TOUR )
			{
				Vector v = new Vector();
				// Builds the same open-route list as the tour-select branch, again skipping
				// country 0.
				for ( int i = 1; i < apdat_.countries_.Length; ++i )
				{
					if ( apdat_.countries_[i].isOpenedRoute_ )
					{
						v.AddElement( new JInteger( i ) );
					}
				}
				tourList_ = apdat_.IntegerVectorToIntAry( v );
			}
			// Final checkpoint, reached by every branch.
			AppData.ERR_FORM_LINE = 42;
			return true;
		}
	}
}
