/*
 * Simulates one figure walking in the port by running a queue of int-array commands from its front
 * on every Update. The commands move the figure, board a ship or bus, pick a shop and queue at it,
 * wait, collect trash, and finally take the figure out of apdat_.humans_. The AddScriptCommand
 * methods and MoveStart append commands; MoveStart turns a cell route from the port into move
 * commands. Queue slots in shopOrderIndex_ are compared, shifted and swapped across every human in
 * apdat_.humans_. Serialize and Deserialize use one fixed field order.
 */
using kairo.unity.util;
using main;
using kairo.unity.ui;
using kairo.unity.m3d4.util3d;
using java.io;
using java.util;

namespace game
{
	public class Human
	{
		/// <summary>
		/// Static, and reassigned by every constructor call.
		/// </summary>
		static AppData apdat_;
		static Canvas canvas_;
		public int resourceId_;
		public float x_;
		public float y_;
		public int dir_;
		public int frame_;
		public Ship ship_;
		public MapChip shop_;
		public int exitX_;
		public int exitY_;
		public int offsetX_;
		public int offsetY_;
		public const int GETOFF_WAIT = 5;
		public const int RAPID = 2;
		public const int CARRY_WEIGHT = 2;
		public const int SHOP_ORDER_MAX = 5;
		public const int SHOP_ORDER_TIME = 6;
		public int shopWait_;
		public int shopOrderIndex_;
		public int shopOrderDir_;
		public bool exist_;
		public int buyItemId_;
		public int buyItemNum_;

		// 状態
		public const int STATE_RIDE = 0;
		public const int STATE_MOVE = 1;
		public const int STATE_SHOP = 2;
		public int state_;

		// script操作
		public const int SCR_MOVE = 0;
		public const int SCR_STATE = 1;
		public const int SCR_RIDE_SHIP = 2;
		public const int SCR_RIDE_BUS = 3;
		public const int SCR_REMOVE = 4;
		public const int SCR_DECIDE_SHOP = 5;
		public const int SCR_SHOP_ORDER = 6;
		public const int SCR_WAIT = 7;
		public const int SCR_UNIQUE_WAIT = 8;
		public const int SCR_GARBAGE = 9;

		/// <summary>
		/// Each element is an int[] whose first entry is an SCR_ code and whose other entries are
		/// its arguments, e.g. {SCR_MOVE, x, y, speed}.
		/// </summary>
		public Vector script_ = new Vector();
		/// <summary>
		/// A fukidashiNo_ of -1 means no balloon; Update counts fukidashiTime_ down and clears the
		/// balloon at zero.
		/// </summary>
		public int fukidashiTime_;
		public int fukidashiNo_;
		/// <summary>
		/// A haveItemId_ of -1 means holding nothing; ReturnFromShop counts such humans in
		/// gohomeCnt_.
		/// </summary>
		public int haveItemId_;
		public int haveItemNum_;



		/// <summary>
		/// Starts in STATE_RIDE, which Draw and Visible treat as hidden, until a SCR_STATE command
		/// changes it.
		/// </summary>
		public Human()
		{
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();

			haveItemId_ = -1;
			fukidashiNo_ = -1;
			exist_ = true;
			buyItemId_ = 0;
			buyItemNum_ = 0;

			script_.RemoveAllElements();
			ChangeState(STATE_RIDE);
		}

		public void Update()
		{
			// frame_ picks the animation frame, modulo each sprite set's frame count.
			frame_++;
			if(frame_ >= int.MaxValue)
			{
				frame_ = 0;
			}

			// 吹き出し表示タイマーの減らす処理
			if(fukidashiNo_ != -1)
			{
				if((--fukidashiTime_) <= 0)
				{
					fukidashiNo_ = -1;
				}
			}

			int[] num = new int[2];
			// ERR_OBJ_FUNC and ERR_OBJ_LINE record which part of Update is running: 0 for the
			// command loop, 1 for the shop wait. Both are reset at the end.
			AppData.ERR_OBJ_FUNC = "human:update:" + state_;
			AppData.ERR_OBJ_LINE = 0;
			// Commands that finish at once are removed and continue, so several can run in one
			// tick; a command still in progress reaches the break and resumes on the next tick.
			while(script_.Size() > 0)
			{
				int[] script = (int[])(script_.FirstElement());
				// 移動
				if(script[0] == SCR_MOVE)
				{
					// A speed of -1 places the figure on the target at once.
					if(script[3] == -1)
					{
						x_ = script[1];
						y_ = script[2];
						script_.RemoveElementAt(0);
						continue;
					}
					
					int dx = script[1] - (int)x_;
					int dy = script[2] - (int)y_;
					
					Vector3D v = new Vector3D(dx, 0, dy);
					
					if(dx != 0 || dy != 0)
					{
						v.Normalize();
					}

					x_ += v.x_ * script[3];
					y_ += v.z_ * script[3];

					// Measured before the step: FINISH holds when the distance is below speed+1.
					// With speed 2, dx=2 and dy=1 give 5 < 9, so the figure snaps to the target
					// instead of overshooting.
					bool FINISH = (dx*dx + dy*dy) < (script[3]+1) * (script[3]+1);

					// With integer math, cx = dx + 2*dy and cy = dy - dx/2 (truncated). The larger
					// magnitude picks 1/3 or 0/2. For dx=10, dy=0: cx=10, cy=-5, so dir_ becomes
					// 1. Equal magnitudes keep the previous dir_.
					if(v.x_ != 0 || v.z_ != 0)
					{
						// 向き.
						float cx = dx+dy*30/15;
						float cy = dy-dx*15/30;
						float ax = cx>=0 ? cx : -cx;
						float ay = cy>=0 ? cy : -cy;
						if(ax > ay)
						{
							if(cx < 0) dir_ = 3;
							else dir_ = 1;
						}
						else if(ax < ay)
						{
							if(cy < 0) dir_ = 0;
							else dir_ = 2;
						}
					}

					// 移動完了？
					if(FINISH)
					{
						// Snaps to the exact target so the next command starts from it.
						x_ = script[1];
						y_ = script[2];
						if(script_.Size() > 0) script_.RemoveElementAt(0);
						continue;
					}
				}

				// ステート変更
				else if(script[0] == SCR_STATE)
				{
					ChangeState(script[1]);
					if(script_.Size() > 0) script_.RemoveElementAt(0);
					continue;
				}

				// 船に乗る
				else if(script[0] == SCR_RIDE_SHIP)
				{
					// Moves this human from humans_ into the ship's passenger list, so ship_ must
					// be set; in STATE_RIDE it is not drawn.
					ship_.passengers_.AddElement(this);
					apdat_.humans_.RemoveElement(this);
					ChangeState(STATE_RIDE);
					if(script_.Size() > 0) script_.RemoveElementAt(0);
					continue;
				}

				// バスに乗る
				else if(script[0] == SCR_RIDE_BUS)
				{
					// Same as boarding a ship, but into the bus's passenger list.
					apdat_.bus_.passengers_.AddElement(this);
					apdat_.humans_.RemoveElement(this);
					ChangeState(STATE_RIDE);
					if(script_.Size() > 0) script_.RemoveElementAt(0);
					continue;
				}

				// 削除する
				else if(script[0] == SCR_REMOVE)
				{
					// Returns at once, so the rest of the script and the shop-state handling are
					// skipped.
					apdat_.humans_.RemoveElement(this);
					return;
				}

				// お店を決定する
				else if(script[0] == SCR_DECIDE_SHOP)
				{
					// Each shop's queue length is the highest shopOrderIndex_ among humans
					// targeting it, plus one; the shortest wins, the earlier shop on ties. Shop A
					// with humans in slots 0 and 1 gives 2, empty shop B gives 0, so B is chosen
					// with slot 0.
					MapChip[] shops = apdat_.MapChipVectorToArray(apdat_.port_.GetShops());
					// ヴァイヴの空を探す
					shop_ = null;
					shopOrderIndex_ = int.MaxValue;
					int NUM = shops.Length;
					Port.Node[][] nodePath = null;
					if(NUM > 0)
					{
						Country country = apdat_.countries_[0];
						if(ship_ != null) country = apdat_.countries_[ship_.homeCountry_];

						// num receives the current cell; it is compared with the shop's cell
						// below.
						apdat_.GetCellLocation((int)x_, (int)y_, num);
						nodePath = apdat_.port_.UpdateDijkstra(num[0], num[1]);

						shops = apdat_.AdjustLinkedMapChip(shops, num[0], num[1], nodePath);

						for(int i=0; i<shops.Length; i++)
						{
							int max = -1;
							for(int j=0; j<apdat_.humans_.Size(); j++)
							{
								Human h = (Human)(apdat_.humans_.ElementAt(j));
								if(h.shop_ == shops[i] && h.shopOrderIndex_ > max)
								{
									max = h.shopOrderIndex_;
								}
							}

							if(max+1 < shopOrderIndex_)
							{
								shop_ = shops[i];
								shopOrderIndex_ = max+1;
							}
						}
					}

					// With no shop, the human walks to the exit and is removed.
					if(shop_ == null)
					{
						AddScriptCommandMove(exitX_, exitY_, RAPID);
						AddScriptCommandRemove();
					}
					// もし他の人が既に並んでいる場合は、スルーする
					else if(shop_.xi_ != num[0] || shop_.yi_ != num[1])
					{
						// If the human already stands on the shop's cell, no commands are added
						// here.
						Port.Node nextNode = null;

						// The shop's neighbour on the path sets shopOrderDir_, the side the queue
						// forms on. The node after that neighbour becomes the walk target.
						nextNode = apdat_.port_.GetNearNeighborNode(nodePath, shop_.xi_, shop_.yi_);
						if(nextNode != null)
						{
							if(nextNode.y_ == shop_.yi_-1) shopOrderDir_ = 0;
							if(nextNode.y_ == shop_.yi_+1) shopOrderDir_ = 2;
							if(nextNode.x_ == shop_.xi_-1) shopOrderDir_ = 3;
							if(nextNode.x_ == shop_.xi_+1) shopOrderDir_ = 1;

							nextNode = apdat_.port_.GetNearNeighborNode(nodePath, nextNode.x_, nextNode.y_);
						}

						// If either lookup fails, the human gives up and leaves.
						if(nextNode == null)
						{
							shop_ = null;
							AddScriptCommandMove(exitX_, exitY_, RAPID);
							AddScriptCommandRemove();
						}
						else
						{
							// Walks to the queue, then queues with a patience of 120 ticks. The
							// SCR_STATE to STATE_SHOP runs only after the order command ends at
							// the head of the queue. save_.ints[11] counts successful choices and
							// is clamped.
							MoveStart(nextNode.x_, nextNode.y_, RAPID);
							AddScriptCommandShopOrder(120);
							AddScriptCommandState(STATE_SHOP);
							apdat_.save_.ints[11] = AppData.ClampMax(apdat_.save_.ints[11]+1, int.MaxValue);
						}
					}

					// Only humans from a ship show balloon 3.
					if(shop_ == null && ship_ != null)
					{
						// 買い物できないと表示
						fukidashiNo_ = 3;
						fukidashiTime_ = 20;
					}

					if(script_.Size() > 0) script_.RemoveElementAt(0);
					continue;
				}

				// お店に並ぶ
				else if(script[0] == SCR_SHOP_ORDER)
				{
					if(shop_ != null)
					{
						// Indexed by shopOrderDir_: 0 is -y, 1 is +x, 2 is +y, 3 is -x in cell
						// steps.
						int[][] shopOrderDirVectors = new int[][]
						{
							new int[]{0, -1},
							new int[]{1, 0},
							new int[]{0, 1},
							new int[]{-1, 0}
						};
						int[] shopOrderDirVector = shopOrderDirVectors[shopOrderDir_];

						// num receives the pixel centre of the queue-head cell beside the shop.
						apdat_.GetCellCenterPosition(shop_.xi_+shopOrderDirVector[0], shop_.yi_+shopOrderDirVector[1], num);
						// Cell offsets for queue slots 0 to 11, snaking back from the head; higher
						// slots share the last entry.
						int[][] path = new int[][]
						{
							new int[]{0, 2},
							new int[]{0, 1},
							new int[]{-1, 1},
							new int[]{-1, 0},
							new int[]{0, 0},
							new int[]{1, 0},
							new int[]{1, -1},
							new int[]{0, -1},
							new int[]{-1, -1},
							new int[]{-1, -2},
							new int[]{0, -2},
							new int[]{1, -2}
						};
						int[] s = path[AppData.ClampMax(shopOrderIndex_, path.Length-1)];
						int ox, oy;
						// Rotates the slot offset by shopOrderDir_ quarter turns so the queue
						// extends on the chosen side.
						if(shopOrderDir_ == 0)
						{
							ox = s[0];
							oy = s[1];
						}
						else if(shopOrderDir_ == 1)
						{
							ox = -s[1];
							oy = s[0];
						}
						else if(shopOrderDir_ == 2)
						{
							ox = -s[0];
							oy = -s[1];
						}
						else
						{
							ox = s[1];
							oy = -s[0];
						}
						
						// Converts cell offsets to pixels: one x step is (+8,+4), one y step is
						// (-8,+4). Slot 1 with direction 0 gives s={0,1}, ox=0, oy=1, so the goal
						// is 8 left of and 4 below the head centre.
						int gx = num[0] + ox * 8 - oy * 8;
						int gy = num[1] + ox * 4 + oy * 4;
						int dx = gx - (int)x_;
						int dy = gy - (int)y_;

						// The standing branch runs on arrival at the slot.
						if(dx == 0 && dy == 0)
						{
							frame_ = 0;

							// The head of the queue drops its order command, which lets the queued
							// SCR_STATE switch to STATE_SHOP.
							if(shopOrderIndex_ == 0)
							{
								if(script_.Size() > 0) script_.RemoveElementAt(0);
								continue;
							}

							// 前に人がいなければ、前に進む
							bool frontNone = true;
							// Looks for the human in slot shopOrderIndex_-1 at the same shop; if
							// that human's first pending command is SCR_MOVE, the two swap slots.
							for(int i=0; i<apdat_.humans_.Size(); i++)
							{
								Human h = (Human)(apdat_.humans_.ElementAt(i));
								bool frontCheck = false;
								if(h.shop_ == shop_ && h.shopOrderIndex_ == (shopOrderIndex_ - 1))
								{
									frontNone = false;
									if(h.shopOrderIndex_ != shopOrderIndex_) frontCheck = true;
								}
								if(frontCheck && h.script_.Size() > 0)
								{
									// 前の人が止まっていたら、swap
									int[] hScript = (int[])(h.script_.FirstElement());
									if(hScript[0] == SCR_MOVE)
									{
										int tmp = shopOrderIndex_;
										shopOrderIndex_ = h.shopOrderIndex_;
										h.shopOrderIndex_ = tmp;
									}
								}
							}

							// If no one is in front, this human and everyone behind move up one
							// slot; the next tick walks to the new slot.
							if(frontNone)
							{
								// 一つ足りない
								for(int i=0; i<apdat_.humans_.Size(); i++)
								{
									Human h = (Human)(apdat_.humans_.ElementAt(i));
									if(h.shop_ == shop_ && h.shopOrderIndex_ > shopOrderIndex_)
									{
										h.shopOrderIndex_--;
									}
								}
								shopOrderIndex_--;
							}
							else
							{
								// With someone in front, patience in script[1] counts down. At
								// zero, event 27 fires once and the human leaves with balloon 5;
								// ReturnFromShop clears script_, so this command goes too.
								script[1]--;
								if(script[1] <= 0)
								{
									if(!apdat_.CheckAlreadyEvent(27)) apdat_.ExecEvent(27, null);

									// お店を出て、帰還する
									ReturnFromShop();

									fukidashiNo_ = 5;
									fukidashiTime_ = 20;
								}
							}
						}
						else
						{
							// Steps like SCR_MOVE at fixed RAPID, but each step is truncated to
							// whole pixels.
							Vector3D v = new Vector3D(dx, 0, dy);

							if(dx != 0 || dy != 0)
							{
								v.Normalize();
							}

							int rapid = RAPID;
							x_ += (int)(v.x_ * rapid);
							y_ += (int)(v.z_ * rapid);

							bool FINISH = (dx*dx + dy*dy) < (rapid+1) * (rapid+1);

							if(v.x_ != 0 || v.z_ != 0)
							{
								// 向き.
								float cx = dx+dy*30/15;
								float cy = dy-dx*15/30;
								float ax = cx>=0 ? cx : -cx;
								float ay = cy>=0 ? cy : -cy;
								if(ax > ay)
								{
									if(cx < 0) dir_ = 3;
									else dir_ = 1;
								}
								else if(ax < ay)
								{
									if(cy < 0) dir_ = 0;
									else dir_ = 2;
								}
							}

							// 移動完了？
							if(FINISH)
							{
								x_ = gx;
								y_ = gy;
								// Faces the reverse of shopOrderDir_, e.g. 1 gives 3; the command
								// stays and the arrival branch runs on the next tick.
								dir_ = (shopOrderDir_+2) % 4;
							}
						}
					}
				}

				else if(script[0] == SCR_WAIT)
				{
					// Removed only when the count hits exactly 0, so a starting count of 0 or
					// below never ends here.
					script[1]--;
					if(script[1] == 0)
					{
						script_.RemoveElementAt(0);
						continue;
					}
				}

				else if(script[0] == SCR_UNIQUE_WAIT)
				{
					// unique stays true when no other present human shares
					// this resourceId_. Only then does this one become present.
					bool unique = true;
					// This human's own exist_ also counts, so it passes only while its own exist_
					// is false.
					for(int i=0; i<apdat_.humans_.Size(); i++)
					{
						Human h = (Human)(apdat_.humans_.ElementAt(i));
						if(h.exist_ && h.resourceId_ == resourceId_)
						{
							unique = false;
						}
					}
					if(unique)
					{
						exist_ = true;
						script_.RemoveElementAt(0);
						continue;
					}
				}

				else if(script[0] == SCR_GARBAGE)
				{
					// Sums the stock array returned for chip 56 and zeroes each entry; the popup
					// shows only when the sum was positive.
					MapChip trash = apdat_.port_.GetChip(56);
					int num2 = 0;

					int[] stk2 = trash.GetStocks();
					for(int i=0; i<stk2.Length; i++)
					{
						num2 += stk2[i];
						stk2[i] = 0;
					}

					if(num2 > 0)
					{
							apdat_.AddPopupMessage(2, Language.LT("垃圾被回收了", string.Empty));
					}

					script_.RemoveElementAt(0);
					continue;
				}
				// The front command is still in progress.
				break;
			}

			AppData.ERR_OBJ_LINE = 1;
			// shopWait_ starts at 20 on entering STATE_SHOP and ticks down only while the shop's
			// worker is not picking or putting chips. At 5 the shop shows balloon 2 if it shows
			// none; at 0 the human shows balloon 7 and returns. A chip whose model is not a shop
			// zeroes the wait, so the human leaves at once.
			if(state_ == STATE_SHOP)
			{
				if(shop_ != null)
				{
					frame_ = 0;
					if(!shop_.GetModel().IsShop()) shopWait_ = 0;
					
					bool waitTicks = true;
					if(shop_.worker_ != null && (shop_.worker_.state_ == Worker.STATE_PICK_CHIP || shop_.worker_.state_ == Worker.STATE_PUT_CHIP))
					{
						waitTicks = false;
					}

					if(waitTicks) shopWait_--;
					if(waitTicks && shopWait_ == 5 && shop_.fukidashiTime_ == 0)
					{
						shop_.fukidashiNo_ = 2;
						shop_.fukidashiTime_ = 10;
					}


					// 買えない場合
					if(waitTicks && shopWait_ == 0)
					{
						fukidashiNo_ = 7;
						fukidashiTime_ = 20;
					}
				}
				// お店が消滅していた場合
				if(shopWait_ <= 0 || shop_ == null)
				{
					ReturnFromShop();
				}
			}
			AppData.ERR_OBJ_FUNC = string.Empty;
			AppData.ERR_OBJ_LINE = 0;
		}


		/// <summary>
		/// Replaces all pending commands with a route home, a walk to the exit and removal, then
		/// clears the shop fields.
		/// </summary>
		private void ReturnFromShop()
		{
			if(haveItemId_ == -1)
			{
				AppData.gohomeCnt_++;
			}

			ClearScript();
			// 買い物を終えて帰ります
			int[] lc = new int[2];

			// The queue head starts from the cell beside the shop; others start from their current
			// cell.
			if(shopOrderIndex_ == 0 && shop_ != null)
			{
				int[][] shopOrderDirVectors = new int[][]
				{
					new int[]{0, -1},
					new int[]{1, 0},
					new int[]{0, 1},
					new int[]{-1, 0}
				};
				int[] shopOrderDirVector = shopOrderDirVectors[shopOrderDir_];
				lc[0] = shop_.xi_ + shopOrderDirVector[0];
				lc[1] = shop_.yi_ + shopOrderDirVector[1];
			}
			else
			{
				apdat_.GetCellLocation((int)x_, (int)y_, lc);
			}

			int[] gl;
			// Without a ship, the goal is two cells left in x of chip 23; with a ship, it is the
			// cell holding the exit pixel.
			if(ship_ == null)
			{
				MapChip ct = apdat_.port_.GetChip(23);
				gl = new int[]{ct.xi_-2, ct.yi_};
			}
			else
			{
				gl = apdat_.GetCellLocation(exitX_, exitY_, null);
			}
			

			// Route
			MoveStart(lc[0], lc[1], gl[0], gl[1], RAPID, false, true);
			
			// MoveStart was called with justStop, which leaves out the goal cell, so the final
			// move goes straight to the exit pixel.
			AddScriptCommandMove(exitX_, exitY_, RAPID);
			AddScriptCommandRemove();

			buyItemId_ = 0;
			buyItemNum_ = 0;
			shopWait_ = 0;
			shop_ = null;
			// STATE_MOVE stops the shop-wait handling in Update.
			ChangeState(STATE_MOVE);
		}


		/// <summary>
		/// Returns null while riding. dir_ must be 0 to 3. resourceId_ -1 uses the worker sheet's
		/// sprite sets 1 to 4, -2 the track sheet, any other value the human sheet.
		/// </summary>
		public int[] GetBoundingRect(int camX, int camY)
		{
			if(state_ == STATE_RIDE) return null;

			ResourceManager res;
			int dirValue;
			
			// 2人目のワーカーだった場合
			if(resourceId_ == -1)
			{
				res = apdat_.frmGame_.resWorker_;
				int[] dirValues = new int[]{1, 2, 3, 4};
				dirValue = dirValues[dir_];
			}
			// 電車だった場合
			else if(resourceId_ == -2)
			{
				res = apdat_.frmGame_.resTrack_;
				int[] dirValues = new int[]{0, 1, 2, 3};
				dirValue = dirValues[dir_];
			}
			// 通常表示
			else
			{
				res = apdat_.resHuman_;
				int[] dirValues = new int[]{0, 1, 2, 3};
				dirValue = dirValues[dir_];
			}

			return apdat_.GetBRectSeb(res.seb[dirValue], (int)x_-camX, (int)y_-camY, frame_%res.seb[dirValue].GetMaxFrame());
		}

		public void Draw(Graphics g, int camX, int camY)
		{
			// Picks the sheet as GetBoundingRect does; ordinary humans are drawn through DrawHuman
			// with their resourceId_.
			if(state_ == STATE_RIDE) return;

			int px = (int)x_ - camX;
		  	int py = (int)y_ - camY;
			int index;
			ResourceManager res;
			int dirValue;

			// 2人目のワーカーだった場合
			if(resourceId_ == -1)
			{
				res = apdat_.frmGame_.resWorker_;
				int[] dirValues = new int[]{1, 2, 3, 4};
				dirValue = dirValues[dir_];
				index = frame_%res.seb[dirValue].GetMaxFrame();
				res.seb[dirValue].DrawFrame(g, px, py, res.img, index, -1);
			}
			// 電車だった場合
			else if(resourceId_ == -2)
			{
				res = apdat_.frmGame_.resTrack_;
				int[] dirValues = new int[]{0, 1, 2, 3};
				dirValue = dirValues[dir_];
				index = frame_%res.seb[dirValue].GetMaxFrame();
				res.seb[dirValue].DrawFrame(g, px, py, res.img, index, -1);
			}
			// 通常表示
			else
			{
				res = apdat_.resHuman_;
				int[] dirValues = new int[]{0, 1, 2, 3};
				dirValue = dirValues[dir_];
				index = frame_%res.seb[dirValue].GetMaxFrame();
				
				apdat_.DrawHuman(g, px, py, resourceId_, dirValue, index);
			}
		}

		public bool Visible()
		{
			if(state_ == STATE_RIDE) return false;
			return true;
		}

		/// <summary>
		/// Entering STATE_SHOP restarts shopWait_ at 20. If a purchase is set and the shop has a
		/// worker, the worker is asked to pick buyItemNum_ of buyItemId_, so shop_ must be
		/// non-null. If the static Worker.pickItemsChipNum_ is then 0, the shop shows balloon 3 and
		/// event 80 runs once with tab-separated text.
		/// </summary>
		public void ChangeState(int state)
		{
			state_ = state;
			if(state == STATE_SHOP)
			{
				shopWait_ = 0;
				shopWait_ = 20;

				if(buyItemId_ != -1 && buyItemNum_ > 0 && shop_.worker_ != null)
				{
					shop_.worker_.PickItems(new int[][]{new int[]{buyItemId_, buyItemNum_}}, null, null);

					if(Worker.pickItemsChipNum_ == 0)
					{
						shop_.fukidashiNo_ = 3;
						shop_.fukidashiTime_ = 20;
						
						if(!apdat_.CheckAlreadyEvent(80))
						{
							apdat_.ExecEvent(80, apdat_.save_.strs[0]+"\t("+shop_.xi_+","+shop_.yi_+")\t"+shop_.GetModel().name_);
						}
					}
				}
			}
		}

		public void ClearScript()
		{
			script_.RemoveAllElements();
		}

		public void AddScriptCommandMove(int x, int y, int rapid)
		{
			script_.AddElement(new int[]{SCR_MOVE, x, y, rapid});
		}

		public void AddScriptCommandShopOrder(int time)
		{
			script_.AddElement(new int[]{SCR_SHOP_ORDER, time});
		}

		public void AddScriptCommandState(int state)
		{
			script_.AddElement(new int[]{SCR_STATE, state});
		}

		public void AddScriptCommandRideShip()
		{
			script_.AddElement(new int[]{SCR_RIDE_SHIP});
		}

		public void AddScriptCommandRideBus()
		{
			script_.AddElement(new int[]{SCR_RIDE_BUS});
		}

		public void AddScriptCommandRemove()
		{
			script_.AddElement(new int[]{SCR_REMOVE});
		}

		public void AddScriptCommandDecideShop()
		{
			script_.AddElement(new int[]{SCR_DECIDE_SHOP});
		}

		public void AddScriptCommandWait(int wait)
		{
			script_.AddElement(new int[]{SCR_WAIT, wait});
		}

		public void AddScriptCommandUniqueWait()
		{
			script_.AddElement(new int[]{SCR_UNIQUE_WAIT});
		}

		public void AddScriptCommandGarbage()
		{
			script_.AddElement(new int[]{SCR_GARBAGE});
		}

		/// <summary>
		/// Appends one move per cell centre of the port's route and returns false, adding nothing,
		/// when the route is empty. initFirstPosition places the human on the first cell instead of
		/// walking there; justStop skips the goal cell.
		/// </summary>
		public bool MoveStart(int fromXi, int fromYi, int toXi, int toYi, int rapid, bool initFirstPosition, bool justStop)
		{
			Vector v = new Vector();
			apdat_.port_.GetWay(fromXi, fromYi, toXi, toYi, v);
			if(v.Size() == 0) return false;

			for(int i=0; i<v.Size(); i++)
			{
				Port.Node node = (Port.Node)(v.ElementAt(i));

				// justStopフラグがある時、目的地は無視する。
				if(justStop && node.x_ == toXi && node.y_ == toYi) continue;

				apdat_.GetCellCenterPosition(node.x_, node.y_, moveStartTmp_);

				if(i == 0 && initFirstPosition)
				{
					x_ = moveStartTmp_[0];
					y_ = moveStartTmp_[1];
				}
				else
				{
					AddScriptCommandMove(moveStartTmp_[0], moveStartTmp_[1], rapid);
				}
			}

			return true;
		}

		/// <summary>
		/// Scratch buffer shared by both MoveStart overloads; the short overload passes its values
		/// out before the long one reuses it.
		/// </summary>
		int[] moveStartTmp_ = new int[2];
		/// <summary>
		/// Routes from the cell under the current pixel position.
		/// </summary>
		public bool MoveStart(int toXi, int toYi, int rapid)
		{
			apdat_.GetCellLocation((int)x_, (int)y_, moveStartTmp_);
			return MoveStart(moveStartTmp_[0], moveStartTmp_[1], toXi, toYi, rapid, false, false);
		}


		/// <summary>
		/// The ship is written as its index in ships_, -1 when absent. The shop is written as -1,
		/// or as its xi then yi. Deserialize reads the same order, so both must change together.
		/// </summary>
		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, resourceId_);
			StreamUtil.WriteFloat(os, x_);
			StreamUtil.WriteFloat(os, y_);
			StreamUtil.WriteInt(os, dir_);
			StreamUtil.WriteInt(os, frame_);
			StreamUtil.WriteInt(os, apdat_.ships_.IndexOf(ship_));

			if(shop_ == null)
			{
				StreamUtil.WriteInt(os, -1);
			}
			else
			{
				StreamUtil.WriteInt(os, shop_.xi_);
				StreamUtil.WriteInt(os, shop_.yi_);
			}
			StreamUtil.WriteInt(os, state_);
			StreamUtil.WriteInt(os, exitX_);
			StreamUtil.WriteInt(os, exitY_);
			StreamUtil.WriteInt(os, offsetX_);
			StreamUtil.WriteInt(os, offsetY_);
			StreamUtil.WriteInt(os, shopWait_);
			StreamUtil.WriteInt(os, shopOrderIndex_);
			StreamUtil.WriteInt(os, shopOrderDir_);
			StreamUtil.WriteInt(os, exist_ ? 1 : 0);
			StreamUtil.WriteInt(os, buyItemId_);
			StreamUtil.WriteInt(os, buyItemNum_);
			StreamUtil.WriteInt(os, haveItemId_);
			StreamUtil.WriteInt(os, haveItemNum_);

			apdat_.SerializeScripts(os, script_);
		}

		public void Deserialize(InputStream stream)
		{
			resourceId_ = StreamUtil.ReadInt(stream);
			x_ = StreamUtil.ReadFloat(stream);
			y_ = StreamUtil.ReadFloat(stream);
			dir_ = StreamUtil.ReadInt(stream);
			frame_ = StreamUtil.ReadInt(stream);
			int shipIndex = StreamUtil.ReadInt(stream);
			if(shipIndex == -1)
			{
				ship_ = null;
			}
			else
			{
				ship_ = (Ship)(apdat_.ships_.ElementAt(shipIndex));
			}
			int shopi = StreamUtil.ReadInt(stream);
			if(shopi == -1)
			{
				shop_ = null;
			}
			else
			{
				// xi is read first, then yi is used as the first index, so chips_ is indexed
				// [y][x].
				shop_ = apdat_.port_.chips_[StreamUtil.ReadInt(stream)][shopi];
			}
			state_ = StreamUtil.ReadInt(stream);
			exitX_ = StreamUtil.ReadInt(stream);
			exitY_ = StreamUtil.ReadInt(stream);
			offsetX_ = StreamUtil.ReadInt(stream);
			offsetY_ = StreamUtil.ReadInt(stream);
			shopWait_ = StreamUtil.ReadInt(stream);
			shopOrderIndex_ = StreamUtil.ReadInt(stream);
			shopOrderDir_ = StreamUtil.ReadInt(stream);
			exist_ = StreamUtil.ReadInt(stream) == 1;
			buyItemId_ = StreamUtil.ReadInt(stream);
			buyItemNum_ = StreamUtil.ReadInt(stream);
			haveItemId_ = StreamUtil.ReadInt(stream);
			haveItemNum_ = StreamUtil.ReadInt(stream);

			// Replaces script_ instead of appending to it.
			script_ = apdat_.DeserializeScripts(stream);
		}
	}
}
