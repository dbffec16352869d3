/*
 * Models one ship: its catalog stats loaded from a tab-separated row, its position in the port
 * view and on the world map, and a per-frame state machine driven by Update. Each Update first
 * plays a queue of small int[] script commands (moves, turns, state changes, leaving a terminal).
 * It then runs the logic of the current state: waiting for a terminal or wait slot, loading or
 * unloading people while moored, sailing a country route, or visiting a tour country. TerminalIn
 * and TerminalOut only queue the port routes as script commands, so the actual movement happens
 * over later Update calls. All ships share the static AppData and Canvas set in Init. Serialize
 * and Deserialize use one field order, and the terminal and enemy references are saved as indices
 * that DeserializeFinal resolves.
 */
using System;

using java.lang;
using java.io;
using java.util;

using kairo.unity.m3d4.util3d;
using kairo.unity.ui;
using kairo.unity.util;
using main;

namespace game {

	public class Ship {

		/// <summary>
		/// One entry per ship type, indexed by type_ from TYPE_CARGO1 (0) to TYPE_KRAKEN (10), so
		/// the array has TYPE_END entries.
		/// </summary>
		public static readonly int[] DEPTH = {-100, -100, -100, 0, 0, 0, -100, -10, -100, 0, 0};
		/// <summary>
		/// Indexed by a category value, so CATEGORY_CARGO, CATEGORY_TOUR and CATEGORY_WARSHIP pick
		/// the first, second and third entry.
		/// </summary>
		public static readonly string[] CATEGORY_NAME = {"货船", "旅客船", "战斗舰"};
		
		/// <summary>
		/// Values held in stateFind_ and compared in ChangeStateFind.
		/// </summary>
		public static int STATE_UNFINDED = 0;
		public static int STATE_FINDED = 1;
		
		/// <summary>
		/// Maps each type_ to its category: three cargo, three tour and five warship types.
		/// GetCategory and GetCategoryName index it without a bounds check, so type_ must stay
		/// below TYPE_END.
		/// </summary>
		private static readonly int[] CATEGORY = {CATEGORY_CARGO, CATEGORY_CARGO, CATEGORY_CARGO,
			CATEGORY_TOUR, CATEGORY_TOUR, CATEGORY_TOUR,
			CATEGORY_WARSHIP, CATEGORY_WARSHIP, CATEGORY_WARSHIP,
			CATEGORY_WARSHIP, CATEGORY_WARSHIP};
		/// <summary>
		/// Static and reassigned by every Init call, so all ships use the same AppData and Canvas
		/// instances.
		/// </summary>
		private static AppData apdat_;
		private static Canvas canvas_;
		
		public int type_ = 0;
		public string name_;
		public int capacity_;
		public int hpMax_;
		public int offense_;
		public int price_;
		public int transferPrice_;
		public int upkeep_;
		public int strength_;
		public int funnelNum_;
		public string explain_;
		public int length_;
		public int leaveWait_;
		public bool auto_;
		public int autoCountry_;
		
		/// <summary>
		/// Position in the port view, moved by SCR_MOVE commands and cast to int for cell lookups
		/// and forward-ship checks.
		/// </summary>
		public float x_;
		public float y_;
		public int toX_;
		public int toY_;
		/// <summary>
		/// One of eight directions, 0 to 7. SCR_ROTATE steps it by one with wrap-around, and the
		/// smoke code passes it to GetSprite.
		/// </summary>
		public int angle_;
		public int toAngle_;
		public int state_;
		public int moveAfterState_;
		public int hp_;
		public int healHp_;
		public int dockFrameExpendFunds_;
		public int dockDecimalFunds_;

		public int dockDecimalHp_;

		public int floodgateX_;

		public int floodgateY_;

		/// <summary>
		/// Frames left to skip. While it is positive, Update only counts it down and does nothing
		/// else, not even smoke. SCR_ROTATE sets it after each turn step.
		/// </summary>
		private int wait_;

		private int rapid_= 4;

		private const int SEABERTH_AMOUNT = 1;

		private const int SEABERTH_INTERVAL = 2;

		private int seaberthWait_;


		/// <summary>
		/// Index into apdat_.countries_. The value 0 takes separate branches in Update (bus use,
		/// messages, passenger creation), and a goCountry_ of 0 falls back to homeCountry_ wherever
		/// a destination is needed.
		/// </summary>
		public int homeCountry_ = 0;
		public int goCountry_ = 0;
		public int mapOffsetX_;
		public int mapOffsetY_;
		/// <summary>
		/// Marks the ship for removal. Update removes it at several checkpoints: at home, before
		/// taking a wait slot, while in a wait slot, or after unloading. The flag also ends a visit
		/// early, and RemoveShip clears it.
		/// </summary>
		public bool reservedDestory_;
		public int customersNum_;

		public const int TYPE_CARGO1 = 0;
		public const int TYPE_CARGO2 = 1;
		public const int TYPE_CARGO3 = 2;
		public const int TYPE_TOUR1 = 3;
		public const int TYPE_TOUR2 = 4;
		public const int TYPE_TOUR3 = 5;
		public const int TYPE_RAFT = 6;
		public const int TYPE_GALLEON = 7;
		public const int TYPE_MISSILE = 8;
		public const int TYPE_TUNA = 9;
		public const int TYPE_KRAKEN = 10;
		public const int TYPE_END = 11;

		public const int CATEGORY_CARGO = 0;
		public const int CATEGORY_TOUR = 1;
		public const int CATEGORY_WARSHIP = 2;

		public const int STATE_SAILING = 0;
		public const int STATE_TERMINAL_IN_READY = 1;
		public const int STATE_TERMINAL_IN = 2;
		public const int STATE_TERMINAL_MOOR_READY = 3;
		public const int STATE_TERMINAL_MOOR = 4;
		public const int STATE_TERMINAL_OUT = 5;
		public const int STATE_VISIT = 6;
		public const int STATE_HOME = 7;

		/// <summary>
		/// Terminal type the ship heads for in STATE_TERMINAL_IN_READY. The value -1 means a port
		/// wait slot instead of a terminal; in this code, cargo ships use 0, passenger ships 1 and
		/// warships 2.
		/// </summary>
		public int moveReadyTerminalType_;
		/// <summary>
		/// Terminal whose ships_ list holds this ship. It is null while sailing and while parked in
		/// a wait slot.
		/// </summary>
		public Terminal stayTerminal_;

		/// <summary>
		/// Distance along the route, from 0 at the port to destCountry.mile_ at the country.
		/// isGoUserPort_ decides whether it counts up (outbound) or down (returning).
		/// </summary>
		public int progressMile_;
		public bool isGoUserPort_;


		/// <summary>
		/// Destination country index that the terminal logic passes to SCR_SAILING when the ship
		/// departs on a tour or conquest.
		/// </summary>
		public int tour_;
		/// <summary>
		/// People carried by the ship: tour humans waiting to get off, soldiers who have boarded,
		/// or soldiers recreated on return. It is set to null when unloading finishes and recreated
		/// before the next use.
		/// </summary>
		public Vector passengers_;
		/// <summary>
		/// Remaining visit length. DepartureTour sets it to 1,036,800,000 and STATE_VISIT subtracts
		/// 240,000 per update, so a full visit lasts 4,320 updates.
		/// </summary>
		public int visitLength_;
		public Enemy enemy_;

		/// <summary>
		/// Countdown for the value in fukidashiNo_. When it reaches 0, Update sets fukidashiNo_
		/// back to -1, which is its no-value marker.
		/// </summary>
		public int fukidashiTime_;
		public int fukidashiNo_;


		/// <summary>
		/// Per-item amounts, resized in Init to the length of apdat_.items_. A cargo ship leaves
		/// the cargo terminal once GetItemsNum reports zero.
		/// </summary>
		public int[] stocks_ = new int[0];
		
		/// <summary>
		/// Queue of int[] commands whose first element is an SCR_ code. Update runs them from the
		/// front, and only SCR_MOVE, SCR_ROTATE and SCR_TERMINAL_WAIT can take more than one frame.
		/// </summary>
		public Vector script_ = new Vector();
		public const int SCR_MOVE = 0;
		public const int SCR_ROTATE = 1;

		public const int SCR_STATE = 2;

		public const int SCR_TERMINAL_OUT = 3;

		public const int SCR_MOVE_TERMINAL = 4;

		public const int SCR_TERMINAL_WAIT = 5;

		public const int SCR_SAILING = 6;

		public const int SCR_SPLASH = 7;


		/// <summary>
		/// Raw indices read by Deserialize and turned into references by DeserializeFinal once
		/// terminals and enemies exist.
		/// </summary>
		private int tmpStayTerminalIndex_;



		private int tmpEnemyIndex_;

		public const int TOURMODE_NONE = 0;
		public const int TOURMODE_EMBARK_START = 1;
		public const int TOURMODE_EMBARK = 2;
		public const int TOURMODE_LEAVE_START = 3;
		public const int TOURMODE_LEAVE = 4;
		
		/// <summary>
		/// Passenger-terminal phase. EMBARK_START waits for the shared bus, EMBARK waits for riders
		/// to finish, LEAVE_START prepares the people getting off, and LEAVE releases them one by
		/// one.
		/// </summary>
		public int tourMode_;
		
		/// <summary>
		/// World-map position used by warships. Other ships derive theirs in GetMapPos from
		/// progressMile_.
		/// </summary>
		public float mapX_;
		public float mapY_;

		/// <summary>
		/// Cycles 0 to 19 in Update to time the smoke puffs of the funnels.
		/// </summary>
		public int smokeWait_;
		/// <summary>
		/// One {x, y, frame, active} entry per funnel, rebuilt as inactive by Load and Copy.
		/// </summary>
		public int[][] smokes_;
		/// <summary>
		/// Cycles 0 to 9 each update. It is set to -1 while the ship is held back, so it restarts
		/// at 0.
		/// </summary>
		public int splashFrame_;
		public bool splashEnable_;
		/// <summary>
		/// Set by ChangeStateFind the first time stateFind_ becomes STATE_FINDED, and never cleared
		/// in this class.
		/// </summary>
		public bool new_;
		public int stateFind_;
		
		public Ship() {
			stateFind_ = STATE_UNFINDED;
			new_ = false;

			Init();
		}
		
		/// <summary>
		/// Init must run before Load: it sizes stocks_ from apdat_ and sets defaults, such as
		/// length_, that Load then overwrites.
		/// </summary>
		public Ship(string src) {
			stateFind_ = STATE_UNFINDED;
			new_ = false;
			Init();
			
			Load(src);
		}

		private void Init() {
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();

			floodgateX_ = floodgateY_ = -1;
			fukidashiNo_ = -1;
			fukidashiTime_ = 0;
			length_ = 1;
	
			homeCountry_ = 0;
			goCountry_ = 0;
			// -1, so the first increment in Update yields frame 0.
			splashFrame_ = -1;
			autoCountry_ = 1;
			auto_ = false;

			// Sizes stocks_ to the item table, so apdat_.items_ must be loaded before any Ship is
			// created.
			stocks_ = new int[apdat_.items_.Length];
		}
		
		/// <summary>
		/// Parses one catalog row of tab-separated fields in this order: type, name, capacity, max
		/// hp, offense, price, transfer price, upkeep, funnel count, strength, explanation, length.
		/// A row with fewer than 12 fields throws on the array index, and a non-numeric field
		/// throws in ParseInt.
		/// </summary>
		public void Load(string src) {
			int g = 0;
			string[] strs = StringUtil.Split(src, "\t");

			type_ = JInteger.ParseInt(strs[(g)++]);
			name_ = strs[(g)++];
			capacity_ = JInteger.ParseInt(strs[(g)++]);
			hpMax_ = JInteger.ParseInt(strs[(g)++]);
			// A freshly loaded ship starts at full hp.
			hp_ = hpMax_;
			offense_ = JInteger.ParseInt(strs[(g)++]);
			price_ = JInteger.ParseInt(strs[(g)++]);
			transferPrice_ = JInteger.ParseInt(strs[(g)++]);
			upkeep_ = JInteger.ParseInt(strs[(g)++]);
			funnelNum_ = JInteger.ParseInt(strs[(g)++]);
			strength_ = JInteger.ParseInt(strs[(g)++]);
			explain_ = strs[(g)++];
			length_ = JInteger.ParseInt(strs[(g)++]);
			smokes_ = new int[funnelNum_][];
			for(int i = 0; i < smokes_.Length; i++) {
				smokes_[i] = new int[] {0, 0, 0, 0};
			}
		}
		
		/// <summary>
		/// Copies stats and movement state from another ship, such as a model from
		/// apdat_.shipModels_. The stock array keeps this ship's own length and copies that many
		/// entries from the source, and the smoke slots are reset instead of copied. Script,
		/// terminal, passenger and tour fields are left unchanged.
		/// </summary>
		public void Copy(Ship from) {
			type_ = from.type_;
			name_ = from.name_;
			capacity_ = from.capacity_;
			hpMax_ = from.hpMax_;
			hp_ = from.hp_;
			offense_ = from.offense_;
			price_ = from.price_;
			transferPrice_ = from.transferPrice_;
			upkeep_ = from.upkeep_;
			funnelNum_ = from.funnelNum_;
			strength_ = from.strength_;
			x_ = from.x_;
			y_ = from.y_;
			toX_ = from.toX_;
			toY_ = from.toY_;
			angle_ = from.angle_;
			toAngle_ = from.toAngle_;
			state_ = from.state_;
			moveAfterState_ = from.moveAfterState_;
			floodgateX_ = from.floodgateX_;
			floodgateY_ = from.floodgateY_;
			wait_ = from.wait_;
			rapid_ = from.rapid_;
			homeCountry_ = from.homeCountry_;
			goCountry_ = from.goCountry_;
			splashFrame_ = from.splashFrame_;
			stocks_ = new int[stocks_.Length];
			for(int i = 0; i < stocks_.Length; i++) {
				stocks_[i] = from.stocks_[i];
			}

			length_ = from.length_;
			smokes_ = new int[funnelNum_][];
			for(int i = 0; i < smokes_.Length; i++) {
				smokes_[i] = new int[] {0, 0, 0, 0};
			}
		}
		
		/// <summary>
		/// The new ship runs Init first, so it has its own stocks_ array before Copy fills it.
		/// </summary>
		public Ship Clone() {
			Ship clone = new Ship();
			clone.Copy(this);
			return clone;
		} 
		
		/// <summary>
		/// Runs one frame in this order: error markers, removal check, wait countdown, smoke,
		/// script queue, the branch for state_, then the balloon countdown. It returns early while
		/// wait_ is positive or when the ship is removed.
		/// </summary>
		public void Update() {
			Port port = apdat_.port_;

			int[] tmp = new int[2];
			
			AppData.ERR_OBJ_FUNC = name_ + ":update:" + homeCountry_ + ":" + state_;
			AppData.ERR_OBJ_LINE = 0;

			// Checked before wait_, so a ship reserved for removal disappears as soon as it is
			// home, even in the middle of a wait.
			if(state_ == STATE_HOME && reservedDestory_) {
				RemoveShip();
				return;
			}

			if(wait_ > 0) {
				wait_--;
				return;
			}
			
			AppData.ERR_OBJ_LINE = 1;
			if(funnelNum_ > 0) {
				// With span 10 and a 20-frame cycle, funnel i starts a puff when smokeWait_ equals
				// i*10+5: funnel 0 at frame 5 and funnel 1 at frame 15. Higher indices never match
				// within 0 to 19.
				int span = 10;
				smokeWait_ = (smokeWait_ + 1) % 20;
				for(int i = 0; i < smokes_.Length; i++) {
					if(smokeWait_ == i * span + span / 2) {
						int resId = apdat_.GetPortShipResId(type_);
						int[] sp = apdat_.frmGame_.resShips_[resId].seb[0].GetSprite(angle_, i);
						
						smokes_[i][0] = (int)x_ + sp[6] + sp[4] / 2;
						smokes_[i][1] = (int)y_ + sp[7] + sp[5];
						smokes_[i][2] = 0;
						smokes_[i][3] = 1;
					}
					else {
						// Active puffs advance one frame per update and turn inactive once they
						// reach the frame count of resPort_.seb[8].
						if(smokes_[i][3] == 1) {
							smokes_[i][2]++;
						}
						if(smokes_[i][2] >= apdat_.frmGame_.resPort_.seb[8].GetMaxFrame()) {
							smokes_[i][3] = 0;
						}
					}
				}
			}
			splashFrame_ = (splashFrame_ + 1) % 10;
			AppData.ERR_OBJ_LINE = 2;
			// Commands that finish at once use continue, so several can run in one frame. A move
			// or turn step, or a blocked wait, reaches the break at the end and resumes next
			// frame.
			while(script_.Size() > 0) {
				int[] cmd = (int[])script_.FirstElement();
				if(cmd[0] == SCR_MOVE) {
					// A speed of -1 places the ship on the target at once.
					if(cmd[3] == -1) {
						x_ = cmd[1];
						y_ = cmd[2];
						script_.RemoveElementAt(0);
						continue;
					}
					
					int rapid = cmd[3];
					
					// Inside a terminal the ship must not run into the ship ahead. Both positions
					// are projected onto one axis (x + 2y - 30) and divided into steps of 60, and
					// the move goes on only if the spans of length_ steps do not overlap. Example:
					// the ship ahead at step 3 with length 2 and this ship at step 6 give 3+2 < 6,
					// so it moves. Whenever a ship is ahead, the speed drops to 2.
					if(stayTerminal_ != null) {
						Ship s = GetTerminalForwardShip(stayTerminal_);
						bool move = true;
						if(s != null) {
							int x1 = (int)s.x_ + (int)s.y_ * 30 / 15 - 30;
							int x2 = (int)x_ + (int)y_ * 30 / 15 - 30;
							x1 /= 60; x2 /= 60;
							move = x1 + s.length_ < x2 || x1 > x2 + length_;
							rapid = 2;
						}
						if(!move) {
							// Blocked: the splash frame is reset and the queue waits for the next
							// frame.
							splashFrame_ = -1;
							break;
						}
					}
					
					
					
					// The step is the normalized direction scaled by rapid. The arrival test uses
					// the distance measured before the step, so the ship snaps to the target once
					// it was within rapid+1 pixels. Example: rapid 4 and a target 3 px away give 9
					// < 25, so it snaps and drops the command.
					int dx = cmd[1] - (int)x_;
					int dy = cmd[2] - (int)y_;
					
					Vector3D v = new Vector3D(dx, 0, dy);
					v.Normalize();
					x_ += v.x_ * rapid;
					y_ += v.z_ * rapid;
					if(dx * dx + dy * dy < (rapid + 1) * (rapid + 1)) {
						x_ = cmd[1];
						y_ = cmd[2];
					
						script_.RemoveElementAt(0);
					}
				}
				else if(cmd[0] == SCR_ROTATE) {
					// A wait of -1 snaps to the target angle at once, and the equality check below
					// then drops the command.
					if(cmd[2] == -1) {
						angle_ = cmd[1];
					}
					if(angle_ == cmd[1]) {
						script_.RemoveElementAt(0);
						continue;
					}
					// Turns one step the shorter way around the eight directions: under 4 steps it
					// turns toward the target, otherwise away from it with wrap. Example: from 7
					// to 1 the difference is -6, so the step is +1; 7 becomes 8, wraps to 0, then
					// becomes 1.
					int rot = cmd[1] - angle_;
					int absRot = rot;
					int step = 1;
					if(absRot < 0) {
						absRot = -absRot;
						step = -1;
					}
					
					if(absRot < 4) {
						angle_ += step;
					}
					else {
						angle_ += -step;
					}
					
					if(angle_ < 0) {
						angle_ += 8;
					}
					if(angle_ > 7) {
						angle_ -= 8;
					}
					
					// wait_ makes Update skip that many frames before the next turn step.
					wait_ = cmd[2];
				}
				else if(cmd[0] == SCR_STATE) {
					ChangeState(cmd[1]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(cmd[0] == SCR_TERMINAL_OUT) {
					// Removes every reference to this ship from the wait slots and from the ships_
					// list of every terminal. stayTerminal_ itself is left as it is.
					for(int i2 = 0; i2 < port.waitShips_.Length; i2++) {
						if(port.waitShips_[i2] == this) {
							port.waitShips_[i2] = null;
						}
					}
					
					for(int i2 = 0; i2 < port.terminals_.Size(); i2++) {
						Terminal terminal = (Terminal)port.terminals_.ElementAt(i2);
						terminal.ships_.RemoveElement(this);
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if(cmd[0] == SCR_MOVE_TERMINAL) {
					// MoveToTerminal sets state IN_READY and clears stayTerminal_, so the state
					// branch below can already pick a terminal in this frame.
					MoveToTerminal(cmd[1]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(cmd[0] == SCR_TERMINAL_WAIT) {
					// Holds the ship until the ship queued ahead of it in stayTerminal_.ships_ is
					// clear of the berth. It waits while that ship is moored, or while that ship's
					// cell column is within the arrive column plus 1 plus both lengths less one.
					// The first ship in the list never waits.
					bool check = true;
					int i2 = stayTerminal_.ships_.IndexOf(this) - 1;
					if(i2 >= 0) {
						Ship forwardShip = (Ship)stayTerminal_.ships_.ElementAt(i2);
						if(forwardShip.state_ == Ship.STATE_TERMINAL_MOOR) {
							check = false;
						}
						apdat_.GetCellLocation(
							(int)forwardShip.x_, (int)forwardShip.y_, tmp);
						if(tmp[0] <= stayTerminal_.x_ + apdat_.terminalArrivePoints_[stayTerminal_.id_][0] + 1 + 
							(forwardShip.length_ + length_ - 1)) {
							check = false;
						}
					}
					if(check) {
						script_.RemoveElementAt(0);
						continue;
					}
					
					splashFrame_ = -1;
				}
				else if(cmd[0] == SCR_SAILING) {
					// Starts an outbound trip to cmd[1] from mile 0 with a fresh map offset.
					progressMile_ = 0;
					isGoUserPort_ = false;
					goCountry_ = cmd[1];
					InitMapOffsetPosition();
					
					ChangeState(STATE_SAILING);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(cmd[0] == SCR_SPLASH) {
					splashEnable_ = cmd[1] == 1;
					script_.RemoveElementAt(0);
					continue;
				}
				break;
			}
			
			if(state_ == STATE_TERMINAL_IN_READY) {
	
				// A value of -1 means a wait slot. A ship that still has stock goes to a cargo
				// terminal instead, an empty ship marked for removal is removed, and otherwise the
				// ship takes the first free slot in port.waitShips_. With no free slot nothing
				// happens, and the check repeats next frame.
				if(moveReadyTerminalType_ == -1) {
					if(apdat_.GetItemsNum(stocks_) > 0) {
						MoveToTerminal(0);
					}
					else {
						if(reservedDestory_) {
							RemoveShip();
						}
						else {
							for(int i = 0; i < apdat_.port_.waitShips_.Length; i++) {
								if(port.waitShips_[i] != null) {
									continue;
								}
								port.waitShips_[i] = this;
								
								// Route into the slot: jump two cells above it, face direction 5,
								// then sail down to the slot at speed 8. stayTerminal_ is cleared,
								// so the moor branch treats the ship as parked in a slot.
								splashEnable_ = true;
								AddScriptCommandState(SCR_TERMINAL_OUT);
								apdat_.GetCellCenterPosition(port.waitChips_[i].xi_, port.waitChips_[i].yi_ - 2, tmp);
								AddScriptCommandMove(tmp[0], tmp[1], -1);
								AddScriptCommandRotate(5, -1);
								apdat_.GetCellCenterPosition(port.waitChips_[i].xi_, port.waitChips_[i].yi_, tmp);
								AddScriptCommandMove(tmp[0], tmp[1], 8);
								AddScriptCommandState(SCR_MOVE_TERMINAL);
								stayTerminal_ = null;
								
								ChangeState(STATE_TERMINAL_IN);
								break;
							}
						}
					}
				}
				else {
					// Picks the terminal with the lowest mooring cost. While none qualifies, the
					// ship stays in this state and retries each frame.
					Terminal t = GetMoorTerminal(moveReadyTerminalType_, true);
					if(t != null) {
						TerminalIn(t);
					}
				}
			}
			
			else if(state_ == STATE_TERMINAL_IN) {
				
			}
			
			else if(state_ == STATE_TERMINAL_MOOR_READY) {

			}
			
			else if(state_ == STATE_TERMINAL_MOOR) {
	
				// No terminal while moored means the ship sits in a wait slot. A pending terminal
				// type, as set by DepartureConquest or DepartureTour, makes it leave the slot and
				// queue the move; otherwise an idle warship heals.
				if(stayTerminal_ == null) {
					if(reservedDestory_) {
						RemoveShip();
					}
					else if(moveReadyTerminalType_ != -1) {
						TerminalOut();
						AddScriptCommandMoveTerminal(moveReadyTerminalType_);
					}
					else if(IsWarShip()) {
						// healHp_ holds hp in units of 1/10000. Each frame adds hpMax*10000/2880,
						// capped at the missing hp, so a full repair takes about 2880 frames for
						// any hpMax. Example: hpMax 1440 adds 5000 per frame, one hp every two
						// frames, and the remainder stays in healHp_.
						healHp_ += AppData.ClampMax(hpMax_ * 10000 / 2880, (hpMax_ - hp_) * 10000);
						hp_ = AppData.ClampMax(hp_ + healHp_ / 10000, hpMax_);
						healHp_ %= 10000;
					}
				}
				else {
					TerminalData td = apdat_.terminals_[stayTerminal_.id_];
					if(td.IsCargo()) {
						int dispType = 0;
						
						// An empty cargo ship leaves and sails home. Otherwise dispType 1 selects
						// the stocked frame on terminal 2 below.
						if(apdat_.GetItemsNum(stocks_) == 0) {
							TerminalOut();
							AddScriptCommandSailing(homeCountry_);
						}
						else {
							dispType = 1;
						}

						// Terminal id 2 only: each chip of model 12 in its area is switched to
						// frame 0 or 1 to match the stock, and is redrawn only when its frame
						// actually changes.
						if(td.id_ == 2) {
							MapChip[][] chips = apdat_.terminalChips_[td.id_];
							for(int y = 0;y < chips.Length - 2;y++) {
								for(int x = 0;x < chips[0].Length - 1;x++) {
									
									MapChip chip = port.chips_[stayTerminal_.y_ + y + 1][stayTerminal_.x_ + x];
									if(chip.GetModelId() == 12 &&
											chip.GetFrame() != dispType) {
										chip.SetFrame(dispType);
										chip.redraw_ = true;
										apdat_.offscreenCamX_ = int.MaxValue;
									}
								}
							}
						}
					}
					else if(td.IsPassenger()) {
						// Events 16 and 17 run at most once each, guarded by CheckAlreadyEvent.
						if(homeCountry_ != 0) {
							if(!apdat_.CheckAlreadyEvent(16)) {
								apdat_.ExecEvent(16, null);
							}
						}
						
						if(tourMode_ == TOURMODE_EMBARK_START) {
							// apdat_.bus_ is a single object for the whole game, so a second ship
							// stays in this mode until the bus is free.
							if(apdat_.bus_ == null) {
								apdat_.bus_ = new Bus();
								apdat_.bus_.ship_ = this;
								apdat_.bus_.CallBus(true);
								apdat_.bus_.passengers_ = apdat_.MakePassenger(tour_, this);
								passengers_ = new Vector();
								tourMode_ = TOURMODE_EMBARK;
							}
						}
						else if(tourMode_ == TOURMODE_EMBARK) {
							// Departure waits until no human in apdat_.humans_ still belongs to
							// this ship and the bus holds none of its passengers.
							bool check = true;
							for(int i = 0; i < apdat_.humans_.Size(); i++) {
								Human human = (Human)apdat_.humans_.ElementAt(i);
								if(human.ship_ == this) {
									check = false;
								}
							}
							if(apdat_.bus_ != null && apdat_.bus_.ship_ == this) {
								if(apdat_.bus_.passengers_.Size() > 0) {
									check = false;
								}
							}
							if(check) {
								if(!apdat_.CheckAlreadyEvent(17)) {
									apdat_.ExecEvent(17, null);
								}
								
								TerminalOut();
								AddScriptCommandSailing(tour_);
								
								fukidashiNo_ = 6;
								fukidashiTime_ = 20;
								apdat_.AddPopupMessage(0, Language.LT("<0>出发去<1>", name_ + "\t" + apdat_.countries_[tour_].name_));
							}
						}
						else if(tourMode_ == TOURMODE_LEAVE_START) {
							// Country-0 ships unload through the bus and move on to LEAVE when the
							// bus reaches STATE_RIDE. Ships of other countries create their own
							// humans below.
							if(homeCountry_ == 0) {
								if(apdat_.bus_ == null) {
									apdat_.bus_ = new Bus();
									apdat_.bus_.ship_ = this;
									apdat_.bus_.CallBus(false);
								}
								else if(apdat_.bus_.ship_ == this && apdat_.bus_.state_ == Bus.STATE_RIDE) {
									tourMode_ = TOURMODE_LEAVE;
								}
							}
							else {
								passengers_ = new Vector();
								customersNum_ = 0;
								
								int npos = 0;
								// The enterprise level for this ship's slot sets how often a human
								// uses the second character list and buys 4 instead of 2. Level 1
								// gives every second human (npos 2), level 2 gives every human
								// (npos 1), and other levels give none.
								int enterprise = apdat_.countries_[homeCountry_].enterpriseLevel_[apdat_.countries_[homeCountry_].GetShipSlot(this)];
								if(enterprise == 1) {
									npos = 2;
								}
								if(enterprise == 2) {
									npos = 1;
								}
								int pos1 = 0;
								int pos2 = 0;
								int ni = 0;
								
								// One group per commodity slot, up to save_.ints[13]. Empty slots
								// (item -1) are skipped, and a slot whose customer count is 0
								// still gets one human, so customersNum_ counts at least one per
								// filled slot.
								for(int ngi = 0;ngi < apdat_.save_.ints[13];ngi++) {
									int itemId = -1;
									
									int cnum = 0;
									if(ngi < apdat_.save_.ints[13]){
										int[] slot = apdat_.commoditySlot_[ngi];
										itemId = slot[0];
										if(itemId == -1) { continue; }
										cnum = apdat_.GetCustomerNum(slot[0], apdat_.countries_[homeCountry_]);
									}
									else {
										itemId = apdat_.demandList_[0];
									}
									if(cnum == 0) {
										cnum = 1;
									}
									customersNum_ += cnum;
									// tmp becomes the pixel centre of the cell left of the ship's
									// cell. GetCellLocation writes the cell first, and the centre
									// call then overwrites tmp.
									apdat_.GetCellLocation((int)x_, (int)y_, tmp);
									apdat_.GetCellCenterPosition(tmp[0] - 1, tmp[1], tmp);
									int cid = homeCountry_;
									// When save_.ints[31] equals the home country, the index one
									// past the last country selects a separate row of
									// COUNTRY_CHARACTER.
									if(apdat_.save_.ints[31] == cid) {
										cid = apdat_.countries_.Length;
									}
									for(int i = 0; i < cnum; i++) {
										
										// Each human gets a random ex with an offset of 2*ex
										// across and ex down, so the group spreads along one
										// diagonal. It starts near the ship and walks to the shore
										// cell plus the same offset.
										int ex = AppData.Random(3) + 2;
										Human human = new Human();
										human.ChangeState(Human.STATE_MOVE);
										human.offsetX_ = 2 * ex;
										human.offsetY_ = ex;
										human.x_ = x_ + human.offsetX_ - 10;
										human.y_ = y_ + human.offsetY_ - 5;
										human.exitX_ = (int)human.x_;
										human.exitY_ = (int)human.y_;
										human.dir_ = 3;
										human.ship_ = this;
										human.buyItemId_ = itemId;
										human.AddScriptCommandMove(tmp[0] + human.offsetX_, tmp[1] + human.offsetY_, 2);
										human.AddScriptCommandDecideShop();
										if(npos > 0 && pos1 % npos == 0) {
											int[] list = AppData.COUNTRY_CHARACTER[cid][1];
											human.resourceId_ = list[pos2 % list.Length];
											human.buyItemNum_ = 4;
											pos2++;
										}
										else {
											int[] list = AppData.COUNTRY_CHARACTER[cid][0];
											human.resourceId_ = list[ni % list.Length];
											human.buyItemNum_ = 2;
											ni++;
										}
										// A resource id of 0 or more is flagged with 1 in
										// sysSave_.pros[1].
										if(human.resourceId_ >= 0) {
											apdat_.sysSave_.pros[1].ints[human.resourceId_] = 1;
										}
										passengers_.AddElement(human);
										pos1++;
									}
								}
								// leaveWait_ of 0 lets the first human off on the next frame.
								leaveWait_ = 0;
								tourMode_ = TOURMODE_LEAVE;
							}
						}
						else if(tourMode_ == TOURMODE_LEAVE) {
						
							// When everyone is off, a country-0 ship goes back to a wait slot or
							// is removed. A ship of another country also waits until no human in
							// apdat_.humans_ belongs to it, then sails home.
							if(passengers_.Size() == 0) {
								if(homeCountry_ == 0) {
									tourMode_ = TOURMODE_NONE;
									passengers_ = null;
									if(reservedDestory_) {
										RemoveShip();
										// RemoveShip does not touch terminal lists, so the ship is
										// taken out of stayTerminal_.ships_ here.
										stayTerminal_.ships_.RemoveElement(this);
									}
									else {
										TerminalOut();
										AddScriptCommandMoveTerminal(-1);
									}
								}
								else {
									bool check = true;
									for(int i = 0; i < apdat_.humans_.Size() && check; i++) {
										Human human = (Human)apdat_.humans_.ElementAt(i);
										if(human.ship_ == this) {
											//まだ降りていないお客が
											check = false;
										}
									}
									if(check) {
										tourMode_ = TOURMODE_NONE;
										passengers_ = null;
										TerminalOut();
										AddScriptCommandSailing(homeCountry_);
									}
								}
							}
							else {
								// Releases one human every 6 frames, because the counter runs from
								// 5 down to -1 before the next release.
								leaveWait_--;
								if(leaveWait_ < 0) {
									apdat_.humans_.AddElement(passengers_.FirstElement());
									passengers_.RemoveElementAt(0);
									
									if(homeCountry_ == 0) {
										leaveWait_ = 5;
									}
									else {
										leaveWait_ = 5;
									}
								}
							}
						}
					}
					else if(td.IsNavy()) {
						// Warship at the navy terminal. Without an enemy it is returning: it lets
						// its soldiers off one every 5 frames (waitTime 4), and each walks to the
						// cell left of the ship and is removed.
						int waitTime = 4;
						int speed = 2;
						if(enemy_ == null) {
							if(passengers_.Size() == 0) {
								passengers_ = null;
								if(reservedDestory_) {
									RemoveShip();
									stayTerminal_.ships_.RemoveElement(this);
								}
								else {
									TerminalOut();
									AddScriptCommandMoveTerminal(-1);
								}
							}
							else {
								leaveWait_--;

								if(leaveWait_ < 0) {
									apdat_.GetCellLocation((int)this.x_, (int)this.y_, tmp);
									apdat_.GetCellCenterPosition(tmp[0] - 1, tmp[1], tmp);
									
									Human h = (Human)passengers_.FirstElement();
									h.ship_ = this;
									h.x_ = this.x_;
									h.y_ = this.y_;
									h.dir_ = 3;
									h.ChangeState(Human.STATE_MOVE);
									h.AddScriptCommandMove(tmp[0], tmp[1], speed);
									h.AddScriptCommandRemove();
									
									apdat_.humans_.AddElement(h);
									
									passengers_.RemoveElementAt(0);
									leaveWait_ = waitTime;
								}
							}
						}
						else {
							// With an enemy it is boarding. New soldiers spawn on the shore, one
							// every 5 frames, until those walking plus those aboard reach
							// soldierNum. Once all are aboard and none are walking, it clears them
							// and sails to tour_.
							if(passengers_ == null) {
								passengers_ = new Vector();
							}
							int samount = 0;
							for(int i = 0; i < apdat_.humans_.Size(); i++) {
								Human human = (Human)apdat_.humans_.ElementAt(i);
								if(human.ship_ == this) {
									samount++;
								}
							}
							// The required count comes from GetShipNumSoldiers with the type and
							// current hp.
							int soldierNum = apdat_.GetShipNumSoldiers(type_, hp_, hpMax_);
							if(samount == 0 && passengers_.Size() == soldierNum) {
								passengers_.RemoveAllElements();
								
								TerminalOut();
								AddScriptCommandSailing(tour_);
								
								if(enemy_ != null) {
									apdat_.AddPopupMessage(0, Language.LT("<0>出击至<1>", name_ + "\t" + enemy_.name_));
								}
							}
							else if(samount + passengers_.Size() < soldierNum) {
								leaveWait_--;
								if(leaveWait_ < 0) {
									
									apdat_.GetCellLocation((int)this.x_, (int)this.y_, tmp);
									apdat_.GetCellCenterPosition(tmp[0] - 1, tmp[1], tmp);
									
									Human h = new Human();
									h.ship_ = this;
									h.x_ = tmp[0];
									h.y_ = tmp[1];
									h.dir_ = 1;
									h.resourceId_ = -1;
									h.ChangeState(Human.STATE_MOVE);
									h.AddScriptCommandMove((int)this.x_, (int)this.y_, speed);
									h.AddScriptCommandRideShip();
									
									apdat_.humans_.AddElement(h);
									
									leaveWait_ = waitTime;
								}
							}
						}
					}
				}
			}
			
			else if(state_ == STATE_TERMINAL_OUT) {
				
			}
			
			else if(state_ == STATE_SAILING) {
				if(IsWarShip()) {
					
					// An enemy that no longer exists is dropped, which turns the target back to
					// home.
					if(enemy_ != null && !enemy_.exist_) {
						enemy_ = null;
					}

					float destEx = 0;
					float destEy = 0;
					// Home target: the route anchor of country 0 from resCom_.seb[13], moved 10
					// units toward the ship so the ship stops short of it. Enemy coordinates are
					// divided by 4096 to compare them with mapX_ and mapY_.
					if(enemy_ == null) {
						int[] resC = apdat_.resCom_.seb[13].GetSprite(0, 1);
						float destx1 = resC[6];
						float desty1 = resC[7];
						float dx = mapX_ - destx1;
						float dy = mapY_ - desty1;

						Vector3D v = new Vector3D(dx, 0, dy);
						if(v.x_ != 0 || v.z_ != 0) {
							v.Normalize();
							destx1 += v.x_ * 10;
							desty1 += v.z_ * 10;
						}
						destEx = destx1;
						destEy = desty1;
					}
					else {
						destEx = enemy_.x_ / 4096;
						destEy = enemy_.y_ / 4096;
					}
					
					// While in a battle the ship holds its position. Otherwise an enemy in range
					// ahead starts a battle instead of a move.
					bool inBattle = CheckBattle();

					if(!inBattle) {
						Enemy target = null;
						if(hp_ > 0) {
							target = GetHitFrontEnemy();
						}

						if(target != null) {
							target.StartBattle(this);
						}
						else {
							float speed = 0.25f;
							float dx = destEx - mapX_;
							float dy = destEy - mapY_;

							// The casts to long truncate, and speed squared (0.0625) becomes 0. So
							// arrival needs both truncated differences to be 0, meaning each is
							// under 1 unit. Arriving while an enemy is set does nothing, and the
							// ship waits at the target.
							if((long)dx * dx + (long)dy * dy <= (long)(speed * speed)) {

								// Back home: passengers_ is refilled with soldiers per
								// GetShipNumSoldiers, and the ship heads for the navy terminal, or
								// for a wait slot if that count is 0.
								if(enemy_ == null) {
									int num = apdat_.GetShipNumSoldiers(type_, hp_, hpMax_);
									for(int i = 0; i < num; i++) {
										Human human = new Human();
										human.ship_ = this;
										human.resourceId_ = -1;
										passengers_.AddElement(human);
									}
									if(passengers_.Size() == 0) {
										MoveToTerminal(-1);
									}
									else {
										MoveToTerminal(2);
									}
									apdat_.AddPopupMessage(0, Language.LT("『<0>』回港了", name_));
								}
							}
							else {
								Vector3D v = new Vector3D(dx, 0, dy);
								v.Normalize();
								mapX_ += v.x_ * speed;
								mapY_ += v.z_ * speed;
							}
						}
					}
				}
				else {
					// A goCountry_ of 0 means the trip targets the home country.
					int goCountry = goCountry_;
					if(goCountry == 0) {
						goCountry = homeCountry_;
					}
					
					Country destCountry = apdat_.countries_[goCountry];

					Enemy enemy = GetHitFrontEnemy();
					// Event 40 runs once, the first time any non-warship meets an enemy ahead.
					// That enemy also stops progress below.
					if(enemy != null && !apdat_.CheckAlreadyEvent(40)) {
						string shipName = null;
						if(homeCountry_ == 0) {
							shipName = name_;
						}
						else {
							shipName = Language.LT("<0>的<1>",
								apdat_.countries_[homeCountry_].name_ + "\t" + name_);
						}
						apdat_.ExecEvent(40, apdat_.save_.strs[0] + "\t" + enemy.name_ + "\t" + shipName);
						
					}
					// Progress moves 5 per frame and stops while an enemy is ahead. Example: a
					// route of 300 miles takes 60 frames.
					int rapid = 5;
					if(!isGoUserPort_) {
						if(enemy == null) {
							progressMile_ += rapid;
							if(destCountry.mile_ <= progressMile_) {
								progressMile_ = destCountry.mile_;
								// Reaching the home country gives STATE_HOME, and a passenger ship
								// switches to STATE_VISIT. When both apply, the second change
								// wins.
								if(homeCountry_ == destCountry.id_) {
									ChangeState(STATE_HOME);
									if(reservedDestory_) {
										RemoveShip();
										return;
									}
								}
								if(IsPassengerShip()) {
									ChangeState(STATE_VISIT);
								}
							}
						}
					}
					else {
						if(enemy == null) {
							progressMile_ -= rapid;
							if(progressMile_ <= 0) {
								progressMile_ = 0;
								// On return, each kind heads for its terminal type: cargo 0,
								// passenger 1, and others a wait slot.
								if(IsCargoShip()) {
									MoveToTerminal(0);
								}
								else if(IsPassengerShip()) {
									MoveToTerminal(1);
								}
								else {
									MoveToTerminal(-1);
								}
								if(homeCountry_ == 0) {
									apdat_.AddPopupMessage(0, Language.LT("『<0>』回港了", name_));
								}
								else {
									apdat_.AddPopupMessage(0, Language.LT("<0>的<1>到达",
										apdat_.countries_[homeCountry_].name_ + "\t" + name_));
								}
							}
						}
					}
				}
			}
			else if(state_ == STATE_VISIT) {
				// Runs while at the tour country. It takes 240,000 per frame off visitLength_ and
				// adds one friendship point per 108 frames, counted in friendshipPeriod_.
				int lastVisitLength = visitLength_;
				visitLength_ -= 240000;
				
				apdat_.countries_[tour_].friendshipPeriod_++;
				apdat_.countries_[tour_].friendship_ += apdat_.countries_[tour_].friendshipPeriod_ / 108;
				apdat_.countries_[tour_].friendshipPeriod_ %= 108;
				
				// An event is tried once, in the frame where visitLength_ crosses 518,400,000,
				// half the length DepartureTour sets. That is 2,160 frames into a full visit.
				if(visitLength_ < 1200 * 3600 * 24 * 5 &&
						1200 * 3600 * 24 * 5 <= lastVisitLength) {
					int ei = -1;
					for(int i = 0;i < apdat_.eventData_.Length;i++) {
						// A candidate event has not run yet (eventNum_ 0), belongs to this
						// country, falls in its month window, and its script points at no item
						// already found or researched. The first match in array order runs.
						if(apdat_.eventNum_[i] > 0) { continue; }
						EventData ed = apdat_.eventData_[i];
						if(ed.country_ != tour_) { continue; }
						
						// The month window is inclusive. If it wraps past year end, a month before
						// the start is shifted by 12. Example: start 11 and end 2 with month 1
						// give j 13, inside 11..14; month 5 gives j 17, past 14, so the event is
						// skipped.
						if(ed.month_[0] <= ed.month_[1]) {
							if(apdat_.save_.ints[2] < ed.month_[0]
							|| ed.month_[1] < apdat_.save_.ints[2]) {
								continue;
							}
						}
						else {
							int j = apdat_.save_.ints[2];
							if(apdat_.save_.ints[2] < ed.month_[0]) {
								j += 12;
							}
							if(j < ed.month_[0]
							|| ed.month_[1] + 12 < j) {
								continue;
							}
						}
						
						bool esCheck = true;
						// Local values for the command codes 0 and 6 that are tested in the event
						// scripts.
						int STATE_FIND = 0;
						int STATE_RESEARCH = 6;
						for(int ej = 0;ej < ed.script_.Length;ej++) {
							int[] scr = ed.script_[ej];
							int command = scr[0];
							int id = scr[1];
							if(command == STATE_FIND) {
								if(apdat_.findItems_[id]) {
									esCheck = false;
								}
							}
							if(command == STATE_RESEARCH) {
								if(apdat_.findItems_[id] || apdat_.researchItems_[id]) {
									esCheck = false;
								}
							}
						}
						if(esCheck) {
							ei = i;
							break;
						}
					}
					if(ei != -1) {
						// The event's country is set to tour_ for the call and restored
						// afterwards.
						int oldCountry = apdat_.eventData_[ei].country_;
						apdat_.eventData_[ei].country_ = tour_;
						apdat_.ExecEvent(ei, apdat_.save_.strs[0] + "\t" + apdat_.countries_[tour_].name_ + "\t" + name_);
						apdat_.eventData_[ei].country_ = oldCountry;
					}
				}
				// End of the visit, or removal requested: the return trip starts with LEAVE_START,
				// so people get off at the terminal.
				if(visitLength_ <= 0 || reservedDestory_) {
					visitLength_ = 0;
					isGoUserPort_ = true;
					tourMode_ = TOURMODE_LEAVE_START;
					InitMapOffsetPosition();

					ChangeState(STATE_SAILING);
				}
			}

			AppData.ERR_OBJ_LINE = 3;
			if(fukidashiNo_ != -1) {
				fukidashiTime_--;
				if(fukidashiTime_ <= 0) {
					fukidashiNo_ = -1;
				}
			}

			AppData.ERR_OBJ_FUNC = "";
			AppData.ERR_OBJ_LINE = 0;
		}

		/// <summary>
		/// True for the four terminal states. STATE_TERMINAL_IN_READY, sailing, visit and home
		/// count as outside.
		/// </summary>
		public bool CheckPortInside() {
			return state_ == STATE_TERMINAL_MOOR ||
				state_ == STATE_TERMINAL_IN ||
				state_ == STATE_TERMINAL_MOOR_READY ||
				state_ == STATE_TERMINAL_OUT;
		}
		
		public void ChangeState(int state) {
			state_ = state;
		}
		
		/// <summary>
		/// A trip to or from country 0 stays on the route line. Any other trip gets
		/// AppData.Random(10) - 5 on each axis.
		/// </summary>
		public void InitMapOffsetPosition() {
			int goCountry = goCountry_;
			if(goCountry == 0) {
				goCountry = homeCountry_;
			}
			
			if(goCountry == 0) {
				mapOffsetX_ = 0;
				mapOffsetY_ = 0;
			}
			else {
				mapOffsetX_ = AppData.Random(10) - 5;
				mapOffsetY_ = AppData.Random(10) - 5;
			}
		}
		
		/// <summary>
		/// Only arms the request. The IN_READY branch of Update picks the terminal or wait slot and
		/// retries every frame.
		/// </summary>
		public void MoveToTerminal(int terminalType) {
			moveReadyTerminalType_ = terminalType;
			ChangeState(STATE_TERMINAL_IN_READY);
			stayTerminal_ = null;
		}
		
		public void ClearScript() {
			script_.RemoveAllElements();
		}
		
		/// <summary>
		/// rapid is the pixel step per frame, or -1 to place the ship at once.
		/// </summary>
		public void AddScriptCommandMove(int x, int y, int rapid) {
			script_.AddElement(new int[]{SCR_MOVE, x, y, rapid});
		}
		
		/// <summary>
		/// wait is the frame pause after each one-step turn, or -1 to snap.
		/// </summary>
		public void AddScriptCommandRotate(int rot, int wait) {
			script_.AddElement(new int[]{SCR_ROTATE, rot, wait});
		}
		
		public void AddScriptCommandState(int state) {
			script_.AddElement(new int[]{SCR_STATE, state});
		}

		public void AddScriptCommandTerminalOut() {
			script_.AddElement(new int[]{SCR_TERMINAL_OUT});
		}

		public void AddScriptCommandMoveTerminal(int terminalType) {
			script_.AddElement(new int[]{SCR_MOVE_TERMINAL, terminalType});
		}

		public void AddScriptCommandTerminalWait() {
			script_.AddElement(new int[]{SCR_TERMINAL_WAIT});
		}
		
		public void AddScriptCommandSailing(int goCountry) {
			script_.AddElement(new int[]{SCR_SAILING, goCountry});
		}

		public void AddScriptCommandSplash(int enable) {
			script_.AddElement(new int[]{SCR_SPLASH, enable});
		}
		
		/// <summary>
		/// Finds the nearest ship ahead of this one in the terminal's queue, or null. Positions are
		/// projected onto the axis x + 2y - 30, and a ship not yet in the port uses the point on
		/// the right edge of the terminal's row. While entering (IN or IN_READY), ahead means a
		/// smaller projection; otherwise it means a larger one. Ships leaving are ignored, moored
		/// or ready ships ignore ships still entering, and on ties the later ship in the list wins.
		/// </summary>
		public Ship GetTerminalForwardShip(Terminal terminal) {
			if(state_ == Ship.STATE_TERMINAL_OUT) {
				return null;
			}
			
			int sx = (int)x_;
			int sy = (int)y_;
			if(!CheckPortInside()) {
				int pw = apdat_.port_.GetWidthNum() + 1;
				sx = pw * 30 - terminal.y_ * 30;
				sy = pw * 15 + terminal.y_ * 15;
			}
			int x = sx + sy * 30 / 15 - 30;
			int y = sy - sx * 15 / 30 + 15;
			
			long min = long.MaxValue;
			Ship targetShip = null;
			for(int i = terminal.ships_.Size() - 1;i >= 0;i--) {
				Ship ship = (Ship)terminal.ships_.ElementAt(i);
				if(ship == this || ship.state_ == Ship.STATE_TERMINAL_OUT) {
					continue;
				}
				
				if(state_ == Ship.STATE_TERMINAL_MOOR && ship.state_ == Ship.STATE_TERMINAL_IN) {
					continue;
				}
				if(state_ == Ship.STATE_TERMINAL_MOOR_READY && ship.state_ == Ship.STATE_TERMINAL_IN) {
					continue;
				}
				
				long sx2 = (int)ship.x_;
				long sy2 = (int)ship.y_;
				long x2 = sx2 + sy2 * 30 / 15 - 30;
				long y2 = sy2 - sx2 * 15 / 30 + 15;
				
				long dist = x2 - x;
				if(state_ == Ship.STATE_TERMINAL_IN || state_ == Ship.STATE_TERMINAL_IN_READY) {
					dist = -dist;
				}
				if(dist >= 0 && dist < min) {
					min = dist;
					targetShip = ship;
				}
			}
			return targetShip;
		}
		
		/// <summary>
		/// Returns the executing terminal of the given type with the lowest GetMoorCost. It skips a
		/// terminal whose queue already reaches the port width, that is, when the cell column of
		/// the ship ahead plus its length is at or past GetWidthNum. Ties keep the first terminal,
		/// and the result is null if none fits.
		/// </summary>
		private Terminal GetMoorTerminal(int terminalType, bool excludeFullTerminal) {
			int min = int.MaxValue;
			Terminal minTerminal = null;
			
			int[] src = new int[2];
			for(int i = 0; i < apdat_.port_.terminals_.Size(); i++) {
				Terminal terminal = (Terminal)apdat_.port_.terminals_.ElementAt(i);
				if(terminal.state_ != Terminal.STATE_EXECUTION
					|| AppData.terminalType_[terminal.id_] != terminalType) {
					continue;
				}
				
				Ship forwardShip = GetTerminalForwardShip(terminal);
				if(forwardShip != null && apdat_.GetCellLocation(
					(int)forwardShip.x_, (int)forwardShip.y_, src)[0] + forwardShip.length_ >= apdat_.port_.GetWidthNum()) {
					continue;
				}
				int mcost = terminal.GetMoorCost();
				if(mcost < min) {
					min = mcost;
					minTerminal = terminal;
				}
			}
			return minTerminal;
		}

		/// <summary>
		/// Places the ship on the right edge of the terminal's row, shifted by the entry offset and
		/// the lane offset along the (-30, +15) step. It then queues the route: splash on, approach
		/// at speed 4 to cell (sx+3, sy+1), wait for the queue, move to the berth at speed 2 with
		/// one turn, splash off, and finally STATE_TERMINAL_MOOR. The ship joins terminal.ships_
		/// and becomes STATE_TERMINAL_IN now, and the movement happens over later updates.
		/// </summary>
		public void TerminalIn(Terminal terminal) {
			int[] to = apdat_.GetCellCenterPosition(apdat_.port_.GetWidthNum() - 1, terminal.y_, null);
			int offset = AppData.terminalInOffset_[terminal.id_];
			int laneOffset = AppData.terminalOneLaneOffset_[terminal.id_];
			int spawnX = -laneOffset * 30;
			int spawnY = laneOffset * 15;
			to[0] -= offset * 30;
			to[1] += offset * 15;
			
			x_ = to[0] + spawnX;
			y_ = to[1] + spawnY;
			angle_ = 7; //入港時には必ず右下を向いてスポーン
			
			int[] mp, bp;
			int sx = terminal.x_ + apdat_.terminalArrivePoints_[terminal.id_][0];
			int sy = terminal.y_ + apdat_.terminalArrivePoints_[terminal.id_][1];
			mp = apdat_.GetCellCenterPosition(sx, sy, null);
			bp = apdat_.GetCellCenterPosition(sx + 1, sy, null);
			int changeVecPoint = 4;
			int moveSpeed = 2;
			// Terminal ids 1 and 2 turn to direction 1 before the last move. Id 0 turns to
			// direction 5 and ends one row lower, at (sx, sy+1). Id 3 follows the route of ids 1
			// and 2 and also clears seaberthWait_.
			if(terminal.id_ == 1 || terminal.id_ == 2) {
				
				int[] onep = apdat_.GetCellCenterPosition(sx + 1, sy + 1, null);
				int[] p3 = apdat_.GetCellCenterPosition(sx + 3, sy + 1, null);
				AddScriptCommandSplash(1);
				AddScriptCommandMove(p3[0], p3[1], changeVecPoint);
				AddScriptCommandTerminalWait();
				AddScriptCommandState(Ship.STATE_TERMINAL_MOOR_READY);
				AddScriptCommandMove(onep[0], onep[1], moveSpeed);
				AddScriptCommandMove(bp[0], bp[1], moveSpeed);
				AddScriptCommandRotate(1, 2);
				AddScriptCommandMove(mp[0], mp[1], moveSpeed);
				AddScriptCommandSplash(0);
			}
			else if(terminal.id_ == 0) {
				
				int[] p1 = apdat_.GetCellCenterPosition(sx, sy + 1, null);
				int[] p2 = apdat_.GetCellCenterPosition(sx + 1, sy + 1, null);
				int[] p3 = apdat_.GetCellCenterPosition(sx + 3, sy + 1, null);
				AddScriptCommandSplash(1);
				AddScriptCommandMove(p3[0], p3[1], changeVecPoint);
				AddScriptCommandTerminalWait();
				AddScriptCommandState(Ship.STATE_TERMINAL_MOOR_READY);
				AddScriptCommandMove(p2[0], p2[1], moveSpeed);
				AddScriptCommandRotate(5, 2);
				AddScriptCommandMove(p1[0], p1[1], moveSpeed);
				AddScriptCommandSplash(0);
			}
			else if(terminal.id_ == 3) {
				seaberthWait_ = 0;
				int[] p2 = apdat_.GetCellCenterPosition(sx + 1, sy + 1, null);
				int[] p3 = apdat_.GetCellCenterPosition(sx + 3, sy + 1, null);
				AddScriptCommandSplash(1);
				AddScriptCommandMove(p3[0], p3[1], changeVecPoint);
				AddScriptCommandTerminalWait();
				AddScriptCommandState(Ship.STATE_TERMINAL_MOOR_READY);
				AddScriptCommandMove(p2[0], p2[1], moveSpeed);
				AddScriptCommandMove(bp[0], bp[1], moveSpeed);
				AddScriptCommandRotate(1, 2);
				AddScriptCommandMove(mp[0], mp[1], moveSpeed);
				AddScriptCommandSplash(0);
			}
			AddScriptCommandState(Ship.STATE_TERMINAL_MOOR);

			stayTerminal_ = terminal;
			terminal.ships_.AddElement(this);
			
			ChangeState(Ship.STATE_TERMINAL_IN);
		}
		
		/// <summary>
		/// Queues the way out and marks the ship STATE_TERMINAL_OUT at once. From a wait slot it
		/// moves two cells up at speed 4. From a terminal it plays sound 8, backs out at speed 1,
		/// turns to direction 3 and runs to the right edge of its row at speed 4. SCR_TERMINAL_OUT
		/// comes last, so the ship stays in the terminal list until it has left, and commands the
		/// caller appends, such as SCR_SAILING, run after that.
		/// </summary>
		public void TerminalOut() {
			if(stayTerminal_ == null) {
				for(int i = 0; i < apdat_.port_.waitShips_.Length; i++) {
					if(apdat_.port_.waitShips_[i] != this) {
						continue;
					}
					int[] dest = apdat_.GetCellCenterPosition(apdat_.port_.waitChips_[i].xi_,
						apdat_.port_.waitChips_[i].yi_ - 2, null);
					AddScriptCommandMove(dest[0], dest[1], 4);
				}
			}
			else {
				apdat_.PlaySe(8);
		
				int[] dest = apdat_.GetCellCenterPosition(apdat_.port_.GetWidthNum() - 1, stayTerminal_.y_, null);
				int offset = AppData.terminalInOffset_[stayTerminal_.id_];
				dest[0] -= offset * 30;
				dest[1] += offset * 15;
		
				int[] mp, bp;
				int sx = stayTerminal_.x_ + apdat_.terminalArrivePoints_[stayTerminal_.id_][0];
				int sy = stayTerminal_.y_ + apdat_.terminalArrivePoints_[stayTerminal_.id_][1];
				mp = apdat_.GetCellCenterPosition(sx + 1, sy, null);
				bp = apdat_.GetCellCenterPosition(apdat_.port_.GetWidthNum() - 1, sy, null);
				int moveSpeed = 4;
				int vecSpeed = 1;
				if(stayTerminal_.id_ == 1 || stayTerminal_.id_ == 2) {
					AddScriptCommandSplash(1);
					AddScriptCommandMove(mp[0], mp[1], vecSpeed);
					AddScriptCommandRotate(3, 2);
					AddScriptCommandMove(bp[0], bp[1], moveSpeed);
				}
				else if(stayTerminal_.id_ == 0) {
					int[] dest2 = apdat_.GetCellCenterPosition(sx + 1, sy + 1, null);
					AddScriptCommandSplash(1);
					AddScriptCommandMove(dest2[0], dest2[1], vecSpeed);
					AddScriptCommandRotate(3, 2);
					AddScriptCommandMove(mp[0], mp[1], vecSpeed);
					AddScriptCommandMove(bp[0], bp[1], moveSpeed);
				}
				else if(stayTerminal_.id_ == 3) {
					AddScriptCommandSplash(1);
					AddScriptCommandMove(mp[0], mp[1], vecSpeed);
					AddScriptCommandRotate(3, 2);
					AddScriptCommandMove(bp[0], bp[1], moveSpeed);
				}
			}
			AddScriptCommandTerminalOut();
			ChangeState(STATE_TERMINAL_OUT);
		}
		
		/// <summary>
		/// Writes fields in a fixed order that Deserialize reads back exactly, so a field added
		/// here must be added at the same place there. Catalog stats such as offense_ and upkeep_
		/// are not written; they come back from the model copy. The terminal is saved as its index
		/// in port.terminals_ and the enemy as its id_, with -1 for none.
		/// </summary>
		public void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, type_);
			StreamUtil.Write(os, StringEx.GetBytes(name_), true);
			StreamUtil.WriteInt(os, capacity_);
			StreamUtil.WriteInt(os, hpMax_);

			StreamUtil.WriteInt(os, price_);
			StreamUtil.WriteFloat(os, x_);
			StreamUtil.WriteFloat(os, y_);
			StreamUtil.WriteInt(os, toX_);
			StreamUtil.WriteInt(os, toY_);
			StreamUtil.WriteInt(os, angle_);
			StreamUtil.WriteInt(os, toAngle_);
			StreamUtil.WriteInt(os, state_);
			StreamUtil.WriteInt(os, moveAfterState_);
			StreamUtil.WriteInt(os, hp_);
			StreamUtil.WriteInt(os, dockFrameExpendFunds_);
			StreamUtil.WriteInt(os, dockDecimalFunds_);
			StreamUtil.WriteInt(os, dockDecimalHp_);
			StreamUtil.WriteInt(os, floodgateX_);
			StreamUtil.WriteInt(os, floodgateY_);
			StreamUtil.WriteInt(os, seaberthWait_);
			StreamUtil.WriteInt(os, wait_);
			StreamUtil.WriteInt(os, rapid_);
			
			apdat_.SerializeStock(os, stocks_);
			StreamUtil.WriteInt(os, progressMile_);
			StreamUtil.WriteInt(os, isGoUserPort_ ? 1 : 0);
			StreamUtil.WriteInt(os, fukidashiTime_);
			StreamUtil.WriteInt(os, fukidashiNo_);

			StreamUtil.WriteInt(os, homeCountry_);
			StreamUtil.WriteInt(os, goCountry_);
			StreamUtil.WriteInt(os, mapOffsetX_);
			StreamUtil.WriteInt(os, mapOffsetY_);
			
			StreamUtil.WriteInt(os, tour_);
			StreamUtil.WriteInt(os, visitLength_);
			StreamUtil.WriteInt(os, tourMode_);
			StreamUtil.WriteInt(os, moveReadyTerminalType_);

			if(stayTerminal_ == null) {
				StreamUtil.WriteInt(os, -1);
			}
			else {
				StreamUtil.WriteInt(os, apdat_.port_.terminals_.IndexOf(stayTerminal_));
			}

			StreamUtil.WriteFloat(os, mapX_);
			StreamUtil.WriteFloat(os, mapY_);
			
			StreamUtil.WriteInt(os, healHp_);
			
			StreamUtil.WriteInt(os, reservedDestory_ ? 1 : 0);
			StreamUtil.WriteInt(os, splashFrame_);
			StreamUtil.WriteInt(os, splashEnable_ ? 1 : 0);
			
			if(enemy_ == null) {
				StreamUtil.WriteInt(os, -1);
			}
			else {
				StreamUtil.WriteInt(os, enemy_.id_);
			}
			
			StreamUtil.WriteInt(os, customersNum_);
			StreamUtil.WriteInt(os, auto_ ? 1 : 0);
			StreamUtil.WriteInt(os, autoCountry_);
			
			apdat_.SerializeHumans(os, passengers_);
			apdat_.SerializeScripts(os, script_);
			
			StreamUtil.WriteInt(os, stateFind_);
			StreamUtil.WriteBoolean(os, new_);
		}

		/// <summary>
		/// Reads fields in the Serialize order. The Copy from apdat_.shipModels_[type_] runs first
		/// to restore the unsaved stats and the smoke slots, and the saved values then overwrite
		/// the rest. stocks_ must already have the right length, which Init provides. Terminal and
		/// enemy stay as indices until DeserializeFinal.
		/// </summary>
		public void Deserialize(InputStream stream) {
			type_ = StreamUtil.ReadInt(stream);
			Copy(apdat_.shipModels_[type_]);
			name_ = JString.New(StreamUtil.Read(stream, true));
			capacity_ = StreamUtil.ReadInt(stream);
			hpMax_ = StreamUtil.ReadInt(stream);

			price_ = StreamUtil.ReadInt(stream);
			x_ = StreamUtil.ReadFloat(stream);
			y_ = StreamUtil.ReadFloat(stream);
			toX_ = StreamUtil.ReadInt(stream);
			toY_ = StreamUtil.ReadInt(stream);
			angle_ = StreamUtil.ReadInt(stream);
			toAngle_ = StreamUtil.ReadInt(stream);
			state_ = StreamUtil.ReadInt(stream);
			moveAfterState_ = StreamUtil.ReadInt(stream);
			hp_ = StreamUtil.ReadInt(stream);
			dockFrameExpendFunds_ = StreamUtil.ReadInt(stream);
			dockDecimalFunds_ = StreamUtil.ReadInt(stream);
			dockDecimalHp_ = StreamUtil.ReadInt(stream);
			floodgateX_ = StreamUtil.ReadInt(stream);
			floodgateY_ = StreamUtil.ReadInt(stream);
			seaberthWait_ = StreamUtil.ReadInt(stream);
			wait_ = StreamUtil.ReadInt(stream);
			rapid_ = StreamUtil.ReadInt(stream);
			apdat_.DeserializeStock(stream, stocks_);
			progressMile_ = StreamUtil.ReadInt(stream);
			isGoUserPort_ = StreamUtil.ReadInt(stream) == 1;
			fukidashiTime_ = StreamUtil.ReadInt(stream);
			fukidashiNo_ = StreamUtil.ReadInt(stream);

			homeCountry_ = StreamUtil.ReadInt(stream);
			goCountry_ = StreamUtil.ReadInt(stream);
			mapOffsetX_ = StreamUtil.ReadInt(stream);
			mapOffsetY_ = StreamUtil.ReadInt(stream);

			tour_ = StreamUtil.ReadInt(stream);
			visitLength_ = StreamUtil.ReadInt(stream);
			tourMode_ = StreamUtil.ReadInt(stream);
			moveReadyTerminalType_ = StreamUtil.ReadInt(stream);
			tmpStayTerminalIndex_ = StreamUtil.ReadInt(stream);

			mapX_ = StreamUtil.ReadFloat(stream);
			mapY_ = StreamUtil.ReadFloat(stream);

			healHp_ = StreamUtil.ReadInt(stream);
			
			reservedDestory_ = StreamUtil.ReadInt(stream) == 1;
			splashFrame_ = StreamUtil.ReadInt(stream);
			splashEnable_ = StreamUtil.ReadInt(stream) == 1;
			
			tmpEnemyIndex_ = StreamUtil.ReadInt(stream);

			customersNum_ = StreamUtil.ReadInt(stream);
			auto_ = StreamUtil.ReadInt(stream) == 1;
			autoCountry_ = StreamUtil.ReadInt(stream);

			passengers_ = apdat_.DeserializeHumans(stream);
			script_ = apdat_.DeserializeScripts(stream);

			stateFind_ = StreamUtil.ReadInt(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			ChangeState(state_);
		}

		/// <summary>
		/// Must run after the port terminals and apdat_.enemies_ are loaded. The saved enemy id_ is
		/// used as a position in enemies_, so an enemy's id_ must match its index there.
		/// </summary>
		public void DeserializeFinal() {
			if(tmpStayTerminalIndex_ == -1) {
				stayTerminal_ = null;
			}
			else {
				stayTerminal_ = (Terminal)apdat_.port_.terminals_.ElementAt(tmpStayTerminalIndex_);
			}

			if(tmpEnemyIndex_ == -1) {
				enemy_ = null;
			}
			else {
				enemy_ = apdat_.enemies_[tmpEnemyIndex_];
			}
		}

		/// <summary>
		/// A ship at home is always idle, and a ship with a non-zero homeCountry_ elsewhere never
		/// is. A country-0 ship is idle only with an empty script, no terminal, no tour in
		/// progress, no target enemy for a warship, and no removal pending.
		/// </summary>
		public bool IsIdle() {
			if(state_ == STATE_HOME) {
				return true;
			}
			if(homeCountry_ != 0 && state_ != STATE_HOME) {
				return false;
			}
			if(script_.Size() > 0 || stayTerminal_ != null) {
				return false;
			}

			if(IsPassengerShip() && tourMode_ != TOURMODE_NONE) {
				return false;
			}
			if(IsWarShip() && enemy_ != null) {
				return false;
			}
			if(this.reservedDestory_) {
				return false;
			}
			return true;
		}

		public bool IsCargoShip() {
			return type_ == TYPE_CARGO1 || type_ == TYPE_CARGO2 || type_ == TYPE_CARGO3;
		}

		public bool IsPassengerShip() {
			return type_ == TYPE_TOUR1 || type_ == TYPE_TOUR2 || type_ == TYPE_TOUR3;
		}

		/// <summary>
		/// Only RAFT, GALLEON and MISSILE count. TUNA and KRAKEN are in CATEGORY_WARSHIP in
		/// CATEGORY but return false here.
		/// </summary>
		public bool IsWarShip() {
			return type_ == TYPE_RAFT || type_ == TYPE_MISSILE || type_ == TYPE_GALLEON;
		}

		/// <summary>
		/// Returns the first existing enemy, in array order, within 10 map units of GetMapPos and
		/// on the side the ship is heading. With dir 0 it skips enemies to the right of the ship,
		/// and with dir 1 it counts only enemies strictly to the right.
		/// </summary>
		public Enemy GetHitFrontEnemy() {
			int range = 10;
			
			int[] pos = GetMapPos();
			for(int i = 0; i < apdat_.enemies_.Length; i++) {
				Enemy enemy = apdat_.enemies_[i];
				if(!enemy.exist_) { continue; }
				
				int dx = pos[0] - enemy.x_ / 4096;
				int dy = pos[1] - enemy.y_ / 4096;
				if(pos[2] == 0 && dx < 0
				|| pos[2] == 1 && dx >= 0) {
					continue;
				}
				
				int len = dx * dx + dy * dy;
				if(len <= range * range) {
					return enemy;
				}
			}
			return null;
		}

		/// <summary>
		/// Shared result buffer. Each GetMapPos call overwrites it, so a caller must copy the
		/// values before calling again.
		/// </summary>
		private int[] getMapPosTmp_ = new int[3];

		/// <summary>
		/// Returns {x, y, dir}, with dir 1 when the destination lies to the right. Warships use
		/// mapX_ and mapY_ plus the offset. Other ships lie on the line between the resCom_ anchors
		/// of country 0 and the destination, trimmed by 10 units at each end, at progressMile_ out
		/// of country.mile_. Example: anchors at x 0 and 100 give 10 to 90, and half the miles
		/// gives 50.
		/// </summary>
		public int[] GetMapPos() {
			if(IsWarShip()) {
				float destx = 0;
				if(enemy_ != null) {
					destx = enemy_.x_ / 4096;
				}
				else {
					// GetCountryRoutePosition fills the same buffer, and its first entry is read
					// before the lines below overwrite it.
					apdat_.GetCountryRoutePosition(goCountry_, 0, getMapPosTmp_);
					destx = getMapPosTmp_[0];
				}
				
				float dx = destx - mapX_;

				int dir = 0;
				if(dx > 0) {
					dir = 1;
				}
				getMapPosTmp_[0] = (int)mapX_ + mapOffsetX_;
				getMapPosTmp_[1] = (int)mapY_ + mapOffsetY_;
				getMapPosTmp_[2] = dir;
			}
			else {
				int[] resCP = apdat_.resCom_.seb[13].GetSprite(0, 1);
				int x1 = resCP[6];
				int y1 = resCP[7];
				
				int goCountry = goCountry_;
				if(goCountry == 0) {
					goCountry = homeCountry_;
				}
				Country country = apdat_.countries_[goCountry];
				int[] resCP2 = apdat_.resCom_.seb[13].GetSprite(goCountry, 1);
				int x2 = resCP2[6];
				int y2 = resCP2[7];
				int x = x2 - x1;
				int y = y2 - y1;
		
				int dir = 0;
				if(x > 0 && !isGoUserPort_ || x < 0 && isGoUserPort_) {
					dir = 1;
				}
				
				Vector3D v = new Vector3D(x, 0, y);
				if(v.x_ != 0 || v.z_ != 0) {
					v.Normalize();
					x1 += (int)(v.x_ * 10);
					y1 += (int)(v.z_ * 10);
					x2 -= (int)(v.x_ * 10);
					y2 -= (int)(v.z_ * 10);
				}
				x = x2 - x1;
				y = y2 - y1;
				
				getMapPosTmp_[0] = x1 + x * progressMile_ / country.mile_ + mapOffsetX_;
				getMapPosTmp_[1] = y1 + y * progressMile_ / country.mile_ + mapOffsetY_;
				getMapPosTmp_[2] = dir;
			}
			return getMapPosTmp_;
		}
		
		public int GetRepairCost() {
			// 5 per missing hp. Example: 40 missing hp costs 200.
			int cost = (hpMax_ - hp_) * 5;
			return cost;
		}
		
		public int GetRepairTerm() {
			int term = (hpMax_ - hp_ + 4096 - 1) / GetFrameRepairHp();
			return term;
		}
		
		public int GetFrameRepairHp() {
			switch(type_) {
			default :               return 0;
			}
		}
		
		public int GetTourSatisfaction() {
			switch(type_) {
			default :         return 0;
			}
		}
		
		public int GetCategory() {
			return CATEGORY[type_];
		}

		public string GetCategoryName() {
			return CATEGORY_NAME[CATEGORY[type_]];
		}

		/// <summary>
		/// True while any existing enemy is fighting this ship or lists it in battleChangeShip_.
		/// </summary>
		public bool CheckBattle() {
			for(int i = 0; i < apdat_.enemies_.Length; i++) {
				Enemy enemy = apdat_.enemies_[i];
				if(!enemy.exist_) { continue; }
				
				if( (enemy.battleShip_ == this) ||
						(enemy.battleChangeShip_ != null && enemy.battleChangeShip_.IndexOf(this) != -1) ) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Inside the port it adds destruction smoke and plays sound 7. It then clears the ship
		/// from its home country's shipSlot_ and from apdat_.ships_, and resets reservedDestory_.
		/// Terminal lists and wait slots are not touched, so callers at a terminal remove the ship
		/// there themselves.
		/// </summary>
		public void RemoveShip() {
			if(CheckPortInside()) {
				apdat_.destructSmokes_.AddElement(new int[] {
					(int)x_ - 30, (int)y_ - 15, 0
				});
				apdat_.PlaySe(7);
			}

			Ship[] slot = apdat_.countries_[homeCountry_].shipSlot_;
			for(int i = 0; i < slot.Length; i++) {
				if(slot[i] == this) {
					slot[i] = null;
				}
			}
			apdat_.ships_.RemoveElement(this);
			reservedDestory_ = false;
		}

		/// <summary>
		/// Arms a navy-terminal departure against the enemy and puts mapX_ and mapY_ at that
		/// enemy's route point. The state is not changed, so a ship parked in a wait slot acts on
		/// it in its next Update.
		/// </summary>
		public void DepartureConquest(Enemy enemy) {
			moveReadyTerminalType_ = 2;
			enemy_ = enemy;
			
			int[] destp = apdat_.GetCountryRoutePosition(enemy_.point_, 0, null);
			mapX_ = destp[0];
			mapY_ = destp[1];
		}

		/// <summary>
		/// Arms a passenger-terminal departure to the given country, with embarking as the first
		/// tour phase and a full visit length of 1,036,800,000.
		/// </summary>
		public void DepartureTour(Country country) {
			moveReadyTerminalType_ = 1;
			tour_ = country.id_;
			tourMode_ = TOURMODE_EMBARK_START;
			visitLength_ = 1200 * 3600 * 24 * 10;
		}

		public void ChangeStateFind(int state) {
			if(stateFind_ != STATE_FINDED && state == STATE_FINDED) {
				new_ = true;
			}
			stateFind_ = state;
		}
	}
}
