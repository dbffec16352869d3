/*
 * Simulates one port worker that carries item stocks between map chips: its workshop, stores,
 * moored ships and shop counters. Update runs once per tick. An indoor worker runs Plant for
 * production or research. Any other worker advances Script, a queue of int[] commands filled by
 * PickItems, PutItems, ReturnWorkshop and UnloadingContainer through MoveStart. In item arrays,
 * keys below 5 are treated as materials and keys from 5 up as commodities. apdat_ and canvas_ are
 * static and reset by every constructor, and pickItemsChipNum_ and putItemsChipNum_ hold the store
 * count from the latest pick or put call of any worker. Serialize and Deserialize must keep the
 * same field order.
 */
using kairo.unity.ui;
using kairo.unity.util;
using main;
using System;
using java.util;
using kairo.unity.m3d4.util3d;

namespace game {
public class Worker {
	/// <summary>
	/// Static, so every Worker shares the instance that the most recent constructor fetched.
	/// </summary>
	private static AppData apdat_;
	private static Canvas canvas_;
	/// <summary>
	/// Indexed by angle_ (0 to 3) to choose the walking animation. Script and Update add 4 to the
	/// walking index while the worker carries anything, and ChangeState uses REST_DIR_TABLE for the
	/// idle pose.
	/// </summary>
	private static readonly int[] WALK_DIR_TABLE = {1, 2, 3, 4};
	private static readonly int[] REST_DIR_TABLE = {12, 12, 11, 11};
	/// <summary>
	/// Command queue consumed front-first by Script. Element 0 of each int[] is an SCR_ code,
	/// followed by that command's operands.
	/// </summary>
	private Vector script_ = new Vector();
	/// <summary>
	/// Scratch buffers reused across calls to avoid allocation. carryOffset_ is the array
	/// GetContainerOffset returns, so its contents change on every call.
	/// </summary>
	private int[] scriptTmpPos_ = new int[2];
	private int[] carryOffset_ = new int[2];
	/// <summary>
	/// 86,400,000 units. A productive area adds 240,000 work time per idle tick (480,000 when
	/// kairo_ is set), so one harvest takes 360 or 180 ticks.
	/// </summary>
	private const int FIELD_TIME = 24*60*60*1000;
	private int[] returnWorkshopTmp_ = new int[2];
	private int[] moveStartTmp_ = new int[2];
	/// <summary>
	/// GetCarryWeight and GetMoveRapid choose among these limits by workshop kind; model 44 uses
	/// KAIRO_CARRY_WEIGHT with STRADDLE_RAPID.
	/// </summary>
	public const int WORKER_CARRY_WEIGHT = 10;
	public const int STRADDLE_CARRY_WEIGHT = 20;
	public const int WORKER_RAPID = 2;
	public const int STRADDLE_RAPID = 3;
	public const int KAIRO_CARRY_WEIGHT = 20;
	public const int KAIRO_RAPID = 4;

	/// <summary>
	/// Pixel position; apdat_.GetCellLocation converts it to map cell coordinates for pathing and
	/// chip lookup.
	/// </summary>
	public int x_;
	public int y_;
	public int angle_;
	public int frame_;
	private int anim_;
	private Ship workingShip_;
	public MapChip workshop_;
	public Terminal workTerminal_;
	public int dockPosition_;
	/// <summary>
	/// Balloon countdown: Update decrements it each tick and sets fukidashiNo_ back to -1 (no
	/// balloon) when it reaches zero.
	/// </summary>
	public int fukidashiTime_;
	public int fukidashiNo_;
	public const int STATE_IDLE = 0;
	public const int STATE_INDOOR = 1;
	public const int STATE_RETURN_WORKSHOP = 3;
	public const int STATE_PICK_CHIP = 4;
	public const int STATE_PUT_CHIP = 5;
	public const int STATE_PICK_SHIP = 6;
	/// <summary>
	/// A worker in STATE_INDOOR is not drawn; Draw returns false and GetBoundingRect returns null.
	/// </summary>
	public int state_;
	public MapChip pickChip_;
	/// <summary>
	/// Rows of {itemKey, count}; pickItems_ is replaced by PickItems and UnloadingContainer and
	/// cleared by FinishWork.
	/// </summary>
	public int[][] pickItems_;
	/// <summary>
	/// The worker's carried load indexed by item key, sized to apdat_.items_.Length in the
	/// constructor and filled in place by Deserialize.
	/// </summary>
	public int[] stocks_;
	public MapChip putChip_;
	public int[][] putItems_;
	/// <summary>
	/// Operand layouts: SCR_MOVE {0, x, y, rapid} where rapid -1 jumps straight to x,y; SCR_STATE
	/// {1, state}; SCR_CASH_REGISTER {6, tick counter}; the rest carry no operands.
	/// </summary>
	public const int SCR_MOVE = 0;
	public const int SCR_STATE = 1;
	public const int SCR_MOOR_WAIT = 2;
	public const int SCR_PICK_CHIP = 3;
	public const int SCR_PUT_CHIP = 4;
	public const int SCR_PICK_SHIP = 5;
	public const int SCR_CASH_REGISTER = 6;

	/// <summary>
	/// plantWait_ is a countdown during which Plant skips material fetching; lackMaterialCount_
	/// counts plant-item switches made because nothing could be fetched.
	/// </summary>
	private int plantWait_;
	private int lackMaterialCount_;
	/// <summary>
	/// Static, so these report the store count from whichever worker called PickItems or PutItems
	/// last; callers read them right after their own call.
	/// </summary>
	public static int pickItemsChipNum_;
	public static int putItemsChipNum_;

	/// <summary>
	/// The empty pick and put arrays let Serialize write their lengths before any job has been
	/// assigned.
	/// </summary>
	public Worker() {
		apdat_ = AppData.GetInstance();
		canvas_ = Canvas.GetInstance();
		fukidashiNo_ = - 1;
		stocks_ = new int[apdat_.items_.Length];
		pickItems_ = new int[0][];
		putItems_ = new int[0][];
	}

	/// <summary>
	/// Clears the material back-off so a plant retries right away after the commodity slot layout
	/// changes.
	/// </summary>
	public void OnUpdateCommoditySlot() {
		plantWait_ = 0;
		lackMaterialCount_ = 0;
	}

	/// <summary>
	/// Advances the workshop to the next usable commodity slot, scanning cyclically from the slot
	/// after the current item. For example, with save_.ints[13] = 4 and the current item in slot 1,
	/// it checks slots 2, 3, 0 and 1. If the current item is in no slot, startPos -1 is clamped to
	/// 0, so the scan runs 1, 2, 3, 0. Norma, work time and frame are always reset, and the method
	/// returns false, leaving plantItem_ at -1, when no slot qualifies.
	/// </summary>
	public bool PlantChange() {
		int startPos = apdat_.SearchCommodityId(workshop_.plantItem_);
		int plantItem = - 1;
		for(int i = 0; i < apdat_.save_.ints[13]; i ++) {
			int pos = (AppData.ClampMin(startPos, 0) + i + 1) % apdat_.save_.ints[13];
			// A slot qualifies when its id is set and its second field is 1; GetPlantNorma reads
			// the same flag to decide whether to produce at all.
			if(apdat_.commoditySlot_[pos][0] != - 1 && apdat_.commoditySlot_[pos][1]==1) {
				plantItem = apdat_.commoditySlot_[pos][0];
				break;
			}
		}
		workshop_.plantItem_ = plantItem;
		workshop_.plantNorma_ = 0;
		workshop_.SetWorkTime(0);
		workshop_.SetFrame(0);
		return plantItem != - 1;
	}

	/// <summary>
	/// True when any material with a positive BOM quantity has less than one batch's worth in the
	/// workshop; false when no item is set.
	/// </summary>
	public bool IsPlantLackMaterial() {
		if(workshop_.plantItem_ == - 1) {
			return false;
		} else {
			Item item = apdat_.items_[workshop_.plantItem_];
			int[] bom = item.plantMaterials_;
			for(int i = 0; i < bom.Length; i ++) {
				if(bom[i] > 0) {
					if(workshop_.GetStock(i) < bom[i]) {
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Runs each tick for an indoor worker (isGather true) and from Script after a put (isGather
	/// false). The branches are: ship finished goods, dump carried stock when there is nothing to
	/// work on, advance research, or produce. When production cannot proceed, it queues a material
	/// fetch instead. Shipping at the end happens only while indoors.
	/// </summary>
	public void Plant() {
		int[] store = workshop_.GetStocks();
		bool assignGather = false;
		bool isGather = (state_ == STATE_INDOOR);
		ChipModel workshopModel = workshop_.GetModel();
		int workerNum = 0;
		// Finished units required before shipping out. Models 28 and 51 need 2 and 3. Any other
		// model gets 0, so the stock test below always passes once an item is set.
		if(workshopModel.id_ == 28) {
			workerNum = 2;
		} else if(workshopModel.id_ == 51) {
			workerNum = 3;
		}
		// Gives an idle plant a chance to adopt an item before the branch choice.
		if(workshopModel.IsPlant() && workshop_.plantItem_ == - 1) {
			PlantChange();
		}
		if(workshopModel.IsPlant() && workshop_.plantItem_ != - 1 && store[workshop_.plantItem_] >= workerNum) {
			assignGather = true;
		} else if(workshopModel.IsLaboratory() && apdat_.save_.ints[5] == - 1 || workshopModel.IsPlant() && workshop_.plantItem_ == - 1) {
			if(isGather) {
				// Empties the workshop store into the worker up to carry weight, lowest key first.
				// For example, weight 10 and store {3, 0, 9} take 3, then 7, leaving 2. The load
				// then goes to the nearest linked store, or is thrown on the ground when no store
				// can be chosen.
				int rest = GetCarryWeight();
				for(int i = 0; i < store.Length && rest > 0; i ++) {
					if(store[i] <= 0) {
						continue;
					}
					int pickNum = AppData.ClampMax(store[i], rest);
					stocks_[i] += pickNum;
					store[i] -= pickNum;
					rest -= pickNum;
				}
				if(rest != GetCarryWeight()) {
					bool result = PutItems(null, null, null);
					if(!result) {
						apdat_.ThrowItems(x_, y_, stocks_, this);
					}
				}
			}
			lackMaterialCount_ = plantWait_ = 0;
		} else if(workshopModel.IsLaboratory()) {
			// save_.ints[5] holds the item key under research and save_.ints[6] its progress;
			// progress grows by 2 per tick when kairo_ is set.
			int key = apdat_.save_.ints[5];
			Item item = apdat_.items_[key];
			if(isGather) {
				if(workshop_.kairo_) {
					apdat_.save_.ints[6] += 2;
				} else {
					apdat_.save_.ints[6] ++;
				}
				// Cycles the animation frame through 1..max-1, so frame 0 stays reserved for the
				// idle look. With max 4 the sequence is 1, 2, 3, then 4%4 = 0 clamped back to 1.
				workshop_.SetFrame(AppData.ClampMin((workshop_.GetFrame() + 1) % apdat_.frmGame_.resChip_.seb[workshop_.GetModel().sebId_].GetMaxFrame(),1));
				// On completion, marks the item found, clears the research slot, bumps the
				// completed-research counter and puts balloon 4 over every laboratory. Event 21
				// runs once for item key 4.
				if(item.researchTime_ <= apdat_.save_.ints[6]) {
					apdat_.SetFindItem(key, true, true);
					apdat_.AddPopupMessage(1, Language.LT("『<0>』的研究完成了", item.name_));
					apdat_.save_.ints[5] = - 1;
					apdat_.save_.ints[12] = AppData.ClampMax(apdat_.save_.ints[12] + 1, int.MaxValue);
					if(item.key_ == 4) {
						if(!apdat_.CheckAlreadyEvent(21)) {
							apdat_.ExecEvent(21, null);
						}
					}
					Vector tmp = apdat_.port_.GetLaboratories();
					for(int i = 0; i < tmp.Size(); i ++) {
						MapChip chip = (MapChip)tmp.ElementAt(i);
						chip.fukidashiNo_ = 4;
						chip.fukidashiTime_ = 20;
					}
				}
			}
		} else if(workshopModel.IsPlant()) {
			int itemKey = workshop_.plantItem_;
			int norma = 0;
			Item item = apdat_.items_[itemKey];
			int[] bom = item.plantMaterials_;
			int plantTime = item.plantTime_;
			// Norma is the number of batches left in the current run, refilled from GetPlantNorma
			// whenever it has dropped to zero.
			if(workshop_.plantNorma_ == 0) {
				workshop_.plantNorma_ = GetPlantNorma();
			}
			norma = workshop_.plantNorma_;
			bool isComp = true;
			int[] extra = null;
			if(norma == 0) {
				isComp = false;
			} else {
				// extra[i] = materials still needed for the whole run beyond what is stocked. With
				// norma 2, bom 3 and store 4, extra is 2. A single material short of one batch
				// blocks production this tick.
				extra = new int[bom.Length];
				for(int i = 0; i < bom.Length; i ++) {
					if(bom[i] <= 0) continue;
					int matKey = i;
					extra[i] = norma * bom[i] - store[matKey];
					if(workshop_.GetStock(matKey) < bom[i]) {
						isComp = false;
					}
				}
			}
			if(isComp) {
				// Work time only advances while a worker is inside; kairo_ workshops count double.
				if(isGather) {
					if(workshop_.kairo_) {
						workshop_.SetWorkTime(workshop_.GetWorkTime() + 2);
					} else {
						workshop_.SetWorkTime(workshop_.GetWorkTime() + 1);
					}
					workshop_.SetFrame(AppData.ClampMin((workshop_.GetFrame() + 1) % apdat_.frmGame_.resChip_.seb[workshop_.GetModel().sebId_].GetMaxFrame(),1));
					for(int i = 0; i < workshopModel.GetFunnelNum(); i ++) {
						if(workshop_.GetSmokeFrame(i) == - 1) {
							workshop_.SetSmokeFrame(i, 0);	//もくもく開始
						}
					}
					// One batch completes: each BOM material is deducted (floored at 0), one
					// product unit is added, the global production count rises and norma drops by
					// one.
					if(workshop_.GetWorkTime() >= plantTime) {
						for(int i = 0; i < bom.Length; i ++) {
							workshop_.GetStocks()[i] = AppData.ClampMin(workshop_.GetStocks()[i] - bom[i], 0);
						}
						workshop_.SetWorkTime(0);
						apdat_.itemPlantNum_[itemKey] = AppData.ClampMax(apdat_.itemPlantNum_[itemKey] + 1, int.MaxValue);
						workshop_.GetStocks()[itemKey] ++;
						workshop_.plantNorma_ = AppData.ClampMin(workshop_.plantNorma_ - 1, 0);
					}
				}
				lackMaterialCount_ = plantWait_ = 0;
			} else {
				// After save_.ints[13] failed item switches, Plant pauses fetching for 20 ticks
				// before trying again.
				if(lackMaterialCount_ >= apdat_.save_.ints[13]) {
					plantWait_ = 20;
					lackMaterialCount_ = 0;
				}
				if(plantWait_ > 0) {
					plantWait_ --;
					return;
				}
				workshop_.SetFrame(0);	//原則、回収モード
				// Remaining capacity after what the worker already carries.
				int rest = GetCarryWeight() - apdat_.GetItemsNum(stocks_);
				Vector v = new Vector();
				// With no active run, the plant tries the next item. If no slot qualifies, it
				// falls through to shipping.
				if(norma == 0) {
					if(!PlantChange()) {
						assignGather = true;
					}
				} else {
					//回収しようにも入荷庫なかったら入荷庫不足イベント
					MapChip[] matStores = GetLinkedStores(null, true, workshop_.xi_, workshop_.yi_);
					int matStoreNum = 0;
					for(int m = 0; m < matStores.Length; m ++) {
						if(matStores[m].GetModel().IsMaterialStore()) {
							matStoreNum ++;
							break;
						}
					}
					if(matStoreNum == 0) {
						if(isGather) {
							workshop_.fukidashiNo_ = 3;
							workshop_.fukidashiTime_ = 40;
						} else {
							fukidashiNo_ = 3;
							fukidashiTime_ = 20;
						}
						if(!apdat_.CheckAlreadyEvent(81)) {
							apdat_.ExecEvent(81, apdat_.save_.strs[0] + "\t(" + workshop_.xi_ + "," + workshop_.yi_ + ")\t" + workshop_.GetModel().name_);
						}
					} else {
						if(isGather) {
							workshop_.fukidashiTime_ = 0;
						} else {
							fukidashiTime_ = 20;
						}
					}
					//原料
					int[] exReserves = new int[5];	//in-out防止用
					for(int i = 0; i < exReserves.Length; i ++) {
						if(bom[i] > 0) {
							exReserves[i] = apdat_.GetStockReserved(i, this);
						}
					}

					// Builds the pick list with up to norma passes. Each pass first takes the
					// remainder extra % unit, or otherwise a full unit capped by extra and the
					// reservable amount. Example: bom 3, extra 7, reserves 10 gives pass 1 = 1
					// (extra 6) and pass 2 = 3 (extra 3). Running out of capacity ends only the
					// current pass, and repeated keys are merged into one row.
					for(int n = 0; n < norma; n ++) {
						for(int i = 0; i < extra.Length; i ++) {
							int matKey = i;
							int unitNum = bom[i];
							if(unitNum <= 0) continue;
							int pickNum = extra[i] % unitNum;
							if(pickNum == 0) {
								pickNum = AppData.ClampMax(AppData.ClampMax(unitNum, extra[i]), exReserves[i]);
							}
							if(pickNum == 0) continue;
							if(rest - pickNum < 0) break;
							int index = - 1;
							for(int j = 0; j < v.Size(); j ++) {
								if(((int[])v.ElementAt(j))[0] == matKey) index = j;
							}
							if(index == - 1) {
								v.AddElement(new int[]{matKey, pickNum});
							} else {
								((int[])v.ElementAt(index))[1] += pickNum;
							}
							rest -= pickNum;
							extra[i] -= pickNum;
						}
					}
				}
				//原料出荷待ちなら待機モード
				if(v.Size() == 0) {
					if(store[workshop_.plantItem_] == 0) {
						PlantChange();
						lackMaterialCount_ ++;
					} else {
						assignGather = true;
					}
				} else {
					int[][] pi = new int[v.Size()][];
					for(int i = 0; i < pi.Length; i ++) {
						pi[i] = (int[])v.ElementAt(i);
					}
					// On success PickItems has already queued the trip and set STATE_PICK_CHIP,
					// which the caller in Script checks.
					bool result = PickItems(pi, null, null);
					if(!result) {
						//出荷済みならモード移行なし
						if(store[workshop_.plantItem_] > 0) {
							assignGather = true;
						} else {
							PlantChange();
							lackMaterialCount_ ++;
						}
					}
				}
			}
		}
		//出荷モード
		if(assignGather && isGather) {
			workshop_.SetFrame(0);
			int plantNo = workshop_.plantItem_;
			if(plantNo != - 1 && store[plantNo] > 0) {
				int rest = GetCarryWeight() - apdat_.GetItemsNum(stocks_);
				int pickNum = AppData.ClampMax(rest, store[plantNo]);
				stocks_[plantNo] += pickNum;
				store[plantNo] -= pickNum;
				rest -= pickNum;
				if(pickNum > 0) {
					bool result = PutItems(null, null, null);
					if(!result) {
						apdat_.ThrowItems(x_, y_, stocks_, this);
					}
					if(putItemsChipNum_ == 0) {
						workshop_.fukidashiNo_ = 3;
						workshop_.fukidashiTime_ = 20;
						if(!apdat_.CheckAlreadyEvent(82)) {
							apdat_.ExecEvent(82, apdat_.save_.strs[0] + "\t(" + workshop_.xi_ + "," + workshop_.yi_ + ")\t" + workshop_.GetModel().name_);
						}
					} else {
						workshop_.fukidashiTime_ = 0;
					}
				}
			}
		}
	}

	/**
	 * 建築士のスクリプトの状態について
	 * SCR_MOVE	移動
	 * 	[x][y][rapid]
	 * SCR_STATE	配置
	 * 	[state]
	 * SCR_MOOR_WAIT	停泊済船待ち
	 * 
	 */
	public void Script() {
		ChipModel workshopModel = workshop_.GetModel();
		int[] tmpPos = scriptTmpPos_;
		while(script_.Size() > 0) {
			int[] tmp = (int[])script_.FirstElement();
			switch(tmp[0]) {
			case SCR_MOVE:
				if(tmp[3] == - 1) {
					x_ = tmp[1];
					y_ = tmp[2];
					script_.RemoveElementAt(0);
					continue;
				} else {
					// Steps rapid pixels along the normalised direction, truncated to int. The
					// target is snapped to and the command dropped once the pre-step squared
					// distance is below (rapid+1)^2; with rapid 2, anything under 3 pixels away
					// arrives.
					int dx = tmp[1] - x_;
					int dy = tmp[2] - y_;
					Vector3D v = new Vector3D(dx, 0, dy);
					if(dx != 0 || dy != 0) {
						v.Normalize();
					}
					x_ = x_ + (int)(v.x_ * tmp[3]);
					y_ = y_ + (int)(v.z_ * tmp[3]);
					if(dx * dx + dy * dy < (tmp[3] + 1) * (tmp[3] + 1)) {
						x_ = tmp[1];
						y_ = tmp[2];
						script_.RemoveElementAt(0);
					}
					if(v.x_ != 0 || v.z_ != 0) {
						// Picks the facing by comparing skewed axes fdt = dx + 2*dy and fdy = dy -
						// dx/2 (integer division). Example: dx 10, dy 0 gives fdt 10 and fdy -5,
						// so angle_ 1. Equal magnitudes keep the previous angle.
						float fdt = dx + dy * 30 / 15;
						float fdy = dy - dx * 15 / 30;
						float fstx = fdt >= 0 ? fdt : - fdt;
						float fsty = fdy >= 0 ? fdy : - fdy;
						if(fstx > fsty) {
							if(fdt < 0) {
								angle_ = 3;
							} else {
								angle_ = 1;
							}
						} else if(fstx < fsty) {
							if(fdy < 0) {
								angle_ = 0;
							} else {
								angle_ = 2;
							}
						}
					}
					// While carrying, the index shifts by 4 to the matching loaded-walk animation.
					anim_ = WALK_DIR_TABLE[angle_];
					if(apdat_.GetItemsNum(stocks_) > 0) {
						anim_ = 5 + anim_ - 1;
					}
					break;
				}
			case SCR_STATE:
				ChangeState(tmp[1]);
				if(script_.Size() > 0) {
					script_.RemoveElementAt(0);
				}
				continue;
			case SCR_PICK_SHIP:
				// Takes the planned counts from the ship, capped by what it still holds, then
				// clears the job and goes idle.
				for(int i = 0; i < pickItems_.Length; i ++) {
					int key = pickItems_[i][0];
					int num = pickItems_[i][1];
					num = AppData.ClampMax(num, workingShip_.stocks_[key]);
					stocks_[key] += num;
					workingShip_.stocks_[key] -= num;
				}
				FinishWork();
				ChangeState(STATE_IDLE);
				if(script_.Size() > 0) {
					script_.RemoveElementAt(0);
				}
				continue;
			case SCR_MOOR_WAIT:
				// Stays in this command (rest pose) until the ship is gone or has reached the
				// moored state.
				anim_ = REST_DIR_TABLE[angle_];
				if(workingShip_ == null || workingShip_.state_ == Ship.STATE_TERMINAL_MOOR) {
					script_.RemoveElementAt(0);
					continue;
				}
				break;
			case SCR_PICK_CHIP:
				{
					// Picks at whatever chip lies under the worker's current cell rather than at
					// pickChip_. Material stores draw from the shared apdat_.materialStocks_ and
					// skip keys 5 and up. Commodity stores skip material keys.
					apdat_.GetCellLocation(x_, y_, tmpPos);
					MapChip chip = apdat_.port_.chips_[tmpPos[1]][tmpPos[0]];
					ChipModel chipModel = chip.GetModel();
					if(chipModel.IsMaterialStore()) {
						for(int i = 0; i < pickItems_.Length; i ++) {
							int key = pickItems_[i][0];
							if(key >= 5) continue;
							int num = AppData.ClampMax(pickItems_[i][1], apdat_.materialStocks_[key]);
							stocks_[key] += num;
							apdat_.materialStocks_[key] -= num;
						}
					} else {
						int[] chipstocks = chip.GetStocks();
						for(int i = 0; i < pickItems_.Length; i ++) {
							int key = pickItems_[i][0];
							if(chipModel.IsCommodityStore() && key < 5) continue;
							int num = AppData.ClampMax(pickItems_[i][1], chipstocks[key]);
							stocks_[key] += num;
							chipstocks[key] -= num;
						}
					}
					if(script_.Size() > 0) {
						script_.RemoveElementAt(0);
					}
					chip.OptimizeStock();
					ChangeState(STATE_IDLE);
					continue;
				}
			case SCR_PUT_CHIP:
				apdat_.GetCellLocation(x_, y_, tmpPos);
				MapChip chipPut = apdat_.port_.chips_[tmpPos[1]][tmpPos[0]];
				ChipModel chipPutModel = chipPut.GetModel();
				if(chipPutModel.IsCommodityStore()) {
					// Carried items that CheckRegistCommodityList rejects are zeroed before a
					// commodity store receives the load.
					for(int i = 0; i < stocks_.Length; i ++) {
						if(stocks_[i] <= 0) continue;
						if(!apdat_.CheckRegistCommodityList(i)) stocks_[i]=0;
					}
				}
				// If the cell is neither the worker's workshop nor a store, the whole queue is
				// cleared and nothing is put.
				if(chipPut != workshop_ && ! chipPutModel.IsStore()) {	//貨物ベイじゃなくなったら終了
					ClearScript();
				} else {
					int reserved = 0;
					// A model with stock max 0 accepts up to 9999 per put. Otherwise the capacity
					// is the commodity store's own remaining reserve, or the shared material
					// reserve.
					if(chipPutModel.GetStockMax() == 0) {
						reserved = 9999;
					} else if(chipPutModel.IsCommodityStore()) {
						reserved = chipPut.GetRestStockReserved(this);
					} else {
						reserved = apdat_.GetRestMaterialStockReserved(this);
					}
					for(int i = 0; i < stocks_.Length && reserved > 0; i ++) {
						if(stocks_[i] <= 0) continue;
						bool isStrage = apdat_.CheckStorePutPossible(chipPut, apdat_.items_[i]);
						if(!isStrage) continue;
						int num = AppData.ClampMax(stocks_[i], reserved);
						reserved -= num;
						if(chipPutModel.IsMaterialStore()) {
							apdat_.materialStocks_[i] += num;
						} else {
							chipPut.GetStocks()[i] += num;
						}
						stocks_[i] -= num;
					}
				}
				if(script_.Size() > 0) {
					script_.RemoveElementAt(0);
				}
				// Leftovers send the worker to idle so that Update retries a put. A put into its
				// own workshop restores the home state. Plant and laboratory workers replan
				// through Plant, which may queue a new pick. Everyone else walks home.
				int rest = apdat_.GetItemsNum(stocks_);
				if(rest > 0) {
					ChangeState(STATE_IDLE);
				} else if(chipPut == workshop_) {
					if(chipPutModel.IsOutdoor()) {
						ChangeState(STATE_IDLE);
					} else {
						ChangeState(STATE_INDOOR);
					}
				} else if(workshopModel.IsPlant() || workshopModel.IsLaboratory()) {
					if(workshopModel.IsPlant() && IsPlantLackMaterial()) {
						PlantChange();
					}
					Plant();
					if(state_ != STATE_PICK_CHIP) {
						ReturnWorkshop();
					}
				} else {
					ReturnWorkshop();
				}
				continue;
			case SCR_CASH_REGISTER:
				apdat_.GetCellLocation(x_, y_, tmpPos);
				MapChip chip1 = apdat_.port_.chips_[tmpPos[1]][tmpPos[0]];
				// Starts from country 0 and switches to the customer ship's home country when a
				// ship is attached.
				Country c = apdat_.countries_[0];	//ワーカーの持ち主違うぞ
				Human human = null;
				for(int i = 0; i < apdat_.humans_.Size(); i ++) {
					Human hmn = (Human)apdat_.humans_.ElementAt(i);
					// Serves only the customer at the front of this shop's queue, turning to face
					// them (opposite direction).
					if(hmn.shop_ == chip1 && hmn.shopOrderIndex_ == 0) {
						human = hmn;
						break;
					}
				}
				if(human != null) {
					angle_ = (human.dir_ + 2) % 4;
				}
				anim_ = WALK_DIR_TABLE[angle_];
				frame_ = 0;
				int wait = 5;
				if(workshop_.kairo_) {
					wait = 2;
				}
				// tmp[1] counts waiting ticks; the sale happens once it reaches 5, or 2 for a
				// kairo_ workshop.
				if(tmp[1] == wait) {
					if(human != null) {
						if(human.ship_ != null) {
							c = apdat_.countries_[human.ship_.homeCountry_];
						}
						int sale = 0;
						// For every carried key: adds price times count to the sale, reduces the
						// country's export request (clearing it at zero), adds to country stocks,
						// raises stocksSlow_ up to the demand cap, and hands the item to the
						// customer. The last key sold is the one the customer shows.
						for(int i = 0; i < stocks_.Length; i ++) {
							if(stocks_[i] <= 0) continue;
							sale += apdat_.GetItemBonusPrice(i) * stocks_[i];
							if(c.exportId_ != - 1 && c.exportId_ == i) {
								c.exportNum_ = AppData.ClampMin(c.exportNum_ - stocks_[i], 0);
								if(c.exportNum_ <= 0) {
									c.exportId_ = - 1;
								}
							}
							c.stocks_[i] += stocks_[i];
							int key = c.GetItemDemandMax(i);
							if(c.stocksSlow_[i] < key) {
								c.stocksSlow_[i] = AppData.ClampMax(c.stocksSlow_[i] + stocks_[i], key);
							}
							human.haveItemId_ = i;
							human.haveItemNum_ = stocks_[i];
							AppData.saleCnt_ += human.haveItemNum_;
							stocks_[i] = 0;
							int commodityNo = apdat_.SearchCommodityId(i);
							if(commodityNo!=-1){
								apdat_.saleEffectFrame_[commodityNo]=0;
							}
						}
						apdat_.save_.lngs[0] = AppData.Clamp(apdat_.save_.lngs[0] + sale, long.MinValue, long.MaxValue);
						apdat_.AddEffectSurplus(x_, y_ - 20, sale);
						human.shopWait_ = 0;
						// Keys 5 and up are summed; with none left, event 18 runs once, otherwise
						// the customer gets balloon 8.
						if(apdat_.GetStockTotal(5, apdat_.items_.Length - 1) == 0) {
							if(!apdat_.CheckAlreadyEvent(18)) {
								apdat_.ExecEvent(18, null);
							}
						} else {
							human.fukidashiNo_ = 8;
							human.fukidashiTime_ = 10;
						}
						if(human.ship_ != null) {
							// Ship customers raise country 0's population by min(20, population/4
							// - removalNum_). Every 189 above 10,000 is one threshold, and
							// crossing into a new one builds extChips_ at that index. Example:
							// 10,370 gives 0; adding 20 gives 10,390, which is 390/189 - 1 = 1, so
							// extChips_[1] is built.
							int mx = 189;
							int popT = (apdat_.countries_[0].population_ - 10000) / mx - 1;
							int popN = AppData.ClampMax(20,
								c.population_ / 2 / 2 - c.removalNum_);
							apdat_.countries_[0].population_ += popN;
							c.removalNum_ += popN;
							int popR = (apdat_.countries_[0].population_ - 10000) / mx - 1;
							if(popR >= 0 && popR != popT) {
								if(popR < apdat_.port_.extChips_.Length) {
									MapChip s = apdat_.port_.extChips_[popR];
									MapChip stu = apdat_.port_.Build(s.GetModelId(), s.xi_, s.yi_, false, false);
									stu.SetFrame(s.GetFrame());
								}
							}
						}
					}
					if(script_.Size() > 0) {
						script_.RemoveElementAt(0);
					}
					ChangeState(STATE_IDLE);
					continue;
				} else {
					tmp[1] ++;
					break;	//こっちは待つ
				}
			default: break;
			}	//end of switch
			break;
		}
	}

	/// <summary>
	/// Per-tick driver. ERR_OBJ_FUNC and ERR_OBJ_LINE are global breadcrumbs updated before each
	/// stage and cleared at the end.
	/// </summary>
	public void Update() {
		ResourceManager resource = apdat_.frmGame_.resWorker_;
		int[] tmpPos = new int[2];
		if(fukidashiNo_ != - 1) {
			if(( -- fukidashiTime_) <= 0) {
				fukidashiNo_ = - 1;
			}
		}
		ChipModel workshopModel = workshop_.GetModel();
		AppData.ERR_OBJ_FUNC = "worker:update:" + (workshop_ != null ? workshop_.GetModel().name_ : "null") + ":" + state_;
		AppData.ERR_OBJ_LINE = 0;
		if(state_ == STATE_INDOOR) {
			if(workshop_ == null) {
				return;
			}
			if(workshopModel.IsLaboratory() || workshopModel.IsPlant()) {
				AppData.ERR_OBJ_LINE = 1;
				Plant();
			AppData.ERR_OBJ_LINE = 2;
			}
		} else {
			// Wraps the animation counter before it can approach int.MaxValue.
			frame_ ++;
			if(frame_ >= 1879048192) {
				frame_ = 0;
			}
			AppData.ERR_OBJ_LINE = 3;
			Script();
			AppData.ERR_OBJ_LINE = 4;
			// Decision logic below runs only once the queue is empty; a worker with queued
			// commands keeps executing them.
			if(script_.Size() > 0) {
				return;
			}
			AppData.ERR_OBJ_LINE = 5;
			if(state_ == STATE_IDLE) {
				workingShip_ = null;
				AppData.ERR_OBJ_LINE = 6;
				int sum = apdat_.GetItemsNum(stocks_);
				if(sum > 0) {
					bool result = true;
					ChipModel model = workshop_.GetModel();
					// Store, shop, plant and laboratory workers unload into their own workshop. If
					// no path exists, they are moved to the workshop's cell centre and try again.
					if(model.IsStore() || model.IsShop() || model.IsPlant() || model.IsLaboratory()) {
						result = PutItems(null, workshop_, null);
						if(!result) {
							apdat_.GetCellCenterPosition(workshop_.xi_, workshop_.yi_, tmpPos);
							x_ = tmpPos[0];
							y_ = tmpPos[1];
							result = PutItems(null, workshop_, null);
						}
					} else {
						result = PutItems(null, null, null);
						// Other workers look for any linked store. Having none produces balloon 3
						// plus event 79 for productive areas or event 84 for terminal workshops,
						// each run once.
						if(putItemsChipNum_ == 0) {
							//備蓄できる倉庫がありません
							if(model.IsProductiveArea()) {
								fukidashiNo_ = 3;
								fukidashiTime_ = 20;
								if(!apdat_.CheckAlreadyEvent(79)) {
									apdat_.ExecEvent(79, apdat_.save_.strs[0] + "\t(" + workshop_.xi_ + "," + workshop_.yi_ + ")\t" + workshop_.GetModel().name_);
								}
							} else if(apdat_.port_.GetTerminalFromMapChip(workshop_) != null) {
								fukidashiNo_ = 3;
								fukidashiTime_ = 20;
								if(!apdat_.CheckAlreadyEvent(84)) {
									apdat_.ExecEvent(84, apdat_.save_.strs[0] + "\t(" + workshop_.xi_ + "," + workshop_.yi_ + ")\t" +
										apdat_.terminals_[apdat_.port_.GetTerminalFromMapChip(workshop_).id_].name_);
								}
							}
						} else {
							fukidashiTime_ = 0;
						}
					}
					if(!result) {
						apdat_.ThrowItems(x_, y_, stocks_, this);
					}
				} else {
					apdat_.GetCellLocation(x_, y_, tmpPos);
					ReturnWorkshop();
				}
				AppData.ERR_OBJ_LINE = 7;
				// Cargo terminal workers unload a moored ship, or failing that a ship that is
				// ready to moor; Script runs immediately so the first step starts this tick.
				if(state_ == STATE_IDLE && workTerminal_ != null) {
					TerminalData td = apdat_.terminals_[workTerminal_.id_];
					if(td.IsCargo()) {
						Ship ship = workTerminal_.GetMoorShip();
						if(ship == null) {
							ship = workTerminal_.GetMoorReadyShip();
						}
						if(ship != null) {
							if(UnloadingContainer(ship)) {
								Script();
								return;
							}
						}
					}
				}
				AppData.ERR_OBJ_LINE = 8;
				ChipModel model1 = workshop_.GetModel();
				//生産区画かつ積み込みがない
				if(state_ == STATE_IDLE && model1.IsProductiveArea() && workshop_.buildWait_ == 0) {
					int sum1 = workshop_.GetStockTotalNum();
					if(sum1 == 0) {
						int time = 2;
						int material = model1.productionMaterial_;
						int wt = workshop_.GetWorkTime();
						if(workshop_.kairo_) {
							wt += 480000;
						} else {
							wt += 240000;
						}
						// Frame = clamp((wt + 1,200,000) * 2 / FIELD_TIME, 0, 2). Example: wt
						// 42,000,000 gives 86,400,000 / 86,400,000 = frame 1. Reaching FIELD_TIME
						// adds productionNum_ of productionMaterial_ and resets the timer.
						workshop_.SetFrame(AppData.Clamp((wt + 1200000) * time / FIELD_TIME, 0, time));
						if(wt >= FIELD_TIME) {
							workshop_.GetStocks()[material] += model1.productionNum_;
							wt = 0;
						}
						workshop_.SetWorkTime(wt);
					} else {
						// While harvested stock waits, the timer is frozen and the worker collects
						// it instead.
						PickItems(new int[][]{new int[]{model1.productionMaterial_, workshop_.GetStock(model1.productionMaterial_)}}, workshop_, null);
						workshop_.SetFrame(0);
					}
				}
				AppData.ERR_OBJ_LINE = 9;
				if(state_ == STATE_IDLE && script_.Size() == 0) {
					apdat_.GetCellLocation(x_, y_, tmpPos);
					if(workshop_.xi_ == tmpPos[0] && workshop_.yi_ == tmpPos[1]) {	//工房に居る
						if(model1.IsProductiveArea()) {
							if(workshop_.GetStockTotalNum() > 0) {
								anim_ = REST_DIR_TABLE[angle_];
							} else {
								anim_ = GetProductSeb(model1.id_);
							}
						}
					} else {
						// A plant worker with an item set stays where it is; other idle workers
						// standing off their workshop head home.
						if(workshopModel.IsPlant() && workshop_.plantItem_ != - 1) {
							//生産中は場所はそのまま
						} else {
							ReturnWorkshop();
						}
					}
				}
			}
		}
		// Recovers transient states whose queue has run dry by sending the worker home.
		if(script_.Size() == 0) {
			if(state_ == STATE_RETURN_WORKSHOP || state_ == STATE_PICK_CHIP || state_ == STATE_PUT_CHIP || state_ == STATE_PICK_SHIP) {
				ReturnWorkshop();
			}
		}
		//いろいろやった結果script文を移動中に変更していたら、移動用のアニメーションにする
		AppData.ERR_OBJ_LINE = 10;
		// Re-aims the worker at the first queued move, because this tick's decisions may have
		// replaced the queue after Script ran.
		for(int i = 0; i < script_.Size(); i ++) {
			int[] tmp = (int[])script_.ElementAt(i);
			if(tmp[0] == SCR_MOVE) {
				int dx = tmp[1] - x_;
				int dy = tmp[2] - y_;
				Vector3D v = new Vector3D(dx, 0, dy);
				if(dx != 0 || dy != 0) {
					v.Normalize();
				}
				if(v.x_ != 0 || v.z_ != 0) {
					float fdt = dx + dy * 30 / 15;
					float fdy = dy - dx * 15 / 30;
					float fstx = fdt >= 0 ? fdt : - fdt;
					float fsty = fdy >= 0 ? fdy : - fdy;
					if(fstx > fsty) {
						if(fdt < 0) {
							angle_ = 3;
						} else {
							angle_ = 1;
						}
					} else if(fstx < fsty) {
						if(fdy < 0) {
							angle_ = 0;
						} else {
							angle_ = 2;
						}
					}
				}
				anim_ = WALK_DIR_TABLE[angle_];
				if(apdat_.GetItemsNum(stocks_) > 0) {
					anim_ = 5 + anim_ - 1;
				}
				break;
			}
		}
		AppData.ERR_OBJ_LINE = 11;
		AppData.ERR_OBJ_FUNC = string.Empty;
	}
	
	/// <summary>
	/// Model 44 uses port sprite 12 with angle_ as its frame; other workers use the current
	/// animation, with frame_ wrapped to its length.
	/// </summary>
	public int[] GetBoundingRect(int camX, int camY) {
		if(state_ == STATE_INDOOR) {
			return null;	//表示されません
		}
		ResourceManager port_manager = apdat_.frmGame_.resPort_;
		if(workshop_ != null && workshop_.GetModelId() == 44) {
			ResourceManager spreader = port_manager;
			return apdat_.GetBRectSeb(spreader.seb[12], x_ - camX, y_ - camY, angle_);
		} else {
			ResourceManager worker = apdat_.frmGame_.resWorker_;
			int drawFrame = frame_ % worker.seb[anim_].GetMaxFrame();
			return apdat_.GetBRectSeb(worker.seb[anim_], x_ - camX, y_ - camY, drawFrame);
		}
	}


	public bool Draw(Graphics g, int camX, int camY) {
		if(state_ == STATE_INDOOR) {
			return false;	//表示されません
		}
		DrawImm(g, x_ - camX, y_ - camY);
		return true;
	}
	
	/// <summary>
	/// Model 44 draws every sprite layer except the last, then the cargo, then the last layer, so
	/// that layer covers the load.
	/// </summary>
	public void DrawImm(Graphics g, int x, int y) {
		ResourceManager port_manager = apdat_.frmGame_.resPort_;
		AppData.ERR_OBJ_FUNC = "worker:drawImm:" + (workshop_ != null ? workshop_.GetModel().name_ : "null") + ":" + state_;
		AppData.ERR_OBJ_LINE = 0;
		int[] xy = GetContainerOffset();
		int sum = apdat_.GetItemsNum(stocks_);
		if(workshop_ != null && workshop_.GetModelId() == 44) {
			ResourceManager spreader = port_manager;
			AppData.ERR_OBJ_LINE = 1;
			for(int i = 0; i < spreader.seb[12].GetLayersNum() - 1; i ++) {
				spreader.seb[12].DrawFrame(g, x, y, spreader.img, angle_, i);
			}
			int oni = angle_ % 2;
			int c = 0;
			while(sum > 0) {
				// One crate sprite per 5 items, stacked 6 pixels apart. For 12 items the frame
				// indices are min(11,4), min(6,4) and min(1,4), each times 2 plus angle parity.
				port_manager.seb[7].DrawFrame(g, x + xy[0], y + xy[1] - c * 6, port_manager.img, AppData.ClampMax(sum - 1, 4) * 2 + oni, - 1);
				c ++;
				sum -= 5;
			}
			spreader.seb[12].DrawFrame(g, x, y, spreader.img, angle_, spreader.seb[12].GetLayersNum() - 1);
			AppData.ERR_OBJ_LINE = 2;
		} else {
			AppData.ERR_OBJ_LINE = 3;
			ResourceManager worker = apdat_.frmGame_.resWorker_;
			if(workshop_.kairo_) {
				worker = apdat_.frmGame_.resKairokun_;
			}
			int drawFrame = frame_ % worker.seb[anim_].GetMaxFrame();
			worker.seb[anim_].DrawFrame(g, x, y, worker.img, drawFrame, - 1);
			AppData.ERR_OBJ_LINE = 4;
			if(sum > 0) {
				// On frames 3–5 and 9–11 the carried stack is drawn at y offset 1, replacing the
				// base offset.
				if(3 <= drawFrame && drawFrame <= 5 || 9 <= drawFrame && drawFrame <= 11) {
					xy[1] = 1;
				}
				// Sprite 14 is used if any material is carried. Otherwise it is sprite 15, tinted
				// with image 21 + slot of the first carried commodity (the last matching slot
				// wins). Frames are min(sum-1,4)*4 + angle_.
				int seb = 15;
				int img = - 1;
				for(int i = 0; i < 5; i ++) {
					if(stocks_[i] > 0) {
						seb = 14;
						break;
					}
				}
				if(seb == 15) {
					for(int i = 5; i < apdat_.items_.Length; i ++) {
						if(stocks_[i] <= 0) continue;
						for(int j = 0; j < apdat_.save_.ints[13]; j ++) {
							if(apdat_.commoditySlot_[j][0] == i) {
								img = 21 + j;
							}
						}
						break;
					}
				}
				int c = 0;
				while(sum > 0) {
					if(img == - 1) {
						port_manager.seb[seb].DrawFrame(g, x + xy[0], y + xy[1] - c * 6, port_manager.img, AppData.ClampMax(sum - 1, 4) * 4 + angle_, - 1);
					} else {
						apdat_.DrawSeb(g, x + xy[0], y + xy[1] - c * 6, port_manager.seb[seb], port_manager.img[img], AppData.ClampMax(sum - 1, 4) * 4 + angle_);
					}
					c ++;
					sum -= 5;
				}
			}
			AppData.ERR_OBJ_LINE = 5;
		}
		AppData.ERR_OBJ_FUNC = string.Empty;
		AppData.ERR_OBJ_LINE = 0;
	}
	
	/// <summary>
	/// Per-angle cargo offset for model 44, zero otherwise; it returns the shared carryOffset_
	/// array.
	/// </summary>
	private int[] GetContainerOffset() {
		if(workshop_ != null && workshop_.GetModelId() == 44) {
			int[][] xyt = {
				new int[]{-7,-15},
				new int[]{-5,-13},
				new int[]{-10,-13},
				new int[]{-9,-14},
			};
			carryOffset_[0] = xyt[angle_][0];
			carryOffset_[1] = xyt[angle_][1];
			return carryOffset_;
		} else {
			carryOffset_[0] = 0;
			carryOffset_[1] = 0;
			return carryOffset_;
		}
	}

	/// <summary>
	/// Resets frame_ on every change. Indoor and idle set their own animation, and other states
	/// keep the current one.
	/// </summary>
	public void ChangeState(int state) {
		frame_ = 0;
		if(state == STATE_INDOOR) {
			anim_ = 0;
		}
		if(state == STATE_IDLE) {
			anim_ = REST_DIR_TABLE[angle_];
		}
		state_ = state;
	}

	/// <summary>
	/// Plans a pickup from chip into store. Material stores scan keys 4..0; otherwise keys from
	/// Length-1 down to 5 (Length 12 gives i 6..0, meaning keys 11..5). Each take is capped by
	/// remaining carry weight and the store's remaining reserve. Returns false when nothing
	/// qualifies.
	/// </summary>
	public bool CollectItems(MapChip chip, MapChip store) {
		int[] stocks = chip.GetStocks();
		bool isMaterial = store.GetModel().IsMaterialStore();
		int key = 0;
		int limitKey = 5;
		if(!isMaterial) {
			key = 5;
			limitKey = stocks.Length - key;
		}
		int rest = GetCarryWeight();
		int storeReserved = 0;
		if(isMaterial) {
			storeReserved = apdat_.GetRestMaterialStockReserved(this);
		} else {
			storeReserved = store.GetRestStockReserved(this);
		}
		Vector v = new Vector();
		for(int i = limitKey - 1; i >= 0 && rest > 0 && storeReserved > 0; i --) {
			int storeKey = key + i;
			if(stocks[storeKey] <= 0) continue;
			bool isStrage = apdat_.CheckStorePutPossible(chip, apdat_.items_[storeKey]);
			if(!isStrage) continue;
			if(!isMaterial && !apdat_.CheckRegistCommodityList(storeKey)) continue;
			int num = AppData.ClampMax(stocks[storeKey], rest);
			num = AppData.ClampMax(num, storeReserved);
			v.AddElement(new int[]{storeKey, num});
			rest -= num;
			storeReserved -= num;
		}
		if(v.Size() == 0) {
			return false;
		}
		int[][] li = new int[v.Size()][];
		for(int j = 0; j < v.Size(); j ++) {
			li[j] = (int[])v.ElementAt(j);
		}
		return PickItems(li, chip, null);
	}

	/// <summary>
	/// Loads pickItems_ from the ship up to carry weight, then queues: walk to the workshop cell if
	/// needed, wait for mooring, step to 30,15 pixels off its centre, take the cargo. Returns false
	/// for an empty ship.
	/// </summary>
	private bool UnloadingContainer(Ship ship) {
		int rest = GetCarryWeight();
		Vector v = new Vector();
		for(int i = 0; i < ship.stocks_.Length; i ++) {
			if(ship.stocks_[i] <= 0) continue;
			int num = AppData.ClampMax(ship.stocks_[i], rest);
			if(num <= 0) continue;
			rest -= num;
			v.AddElement(new int[]{i, num});
		}
		if(v.Size() == 0) {
			return false;
		}
		pickItems_ = JTool.MakeArray<int[][]>(new int[]{v.Size(), 2});
		for(int i = 0; i < pickItems_.Length; i ++) {
			pickItems_[i] = (int[])v.ElementAt(i);
		}
		workingShip_ = ship;
		ClearScript();
		int[] tmp = apdat_.GetCellLocation(x_, y_, null);
		if(tmp[0] != workshop_.xi_ || tmp[1] != workshop_.yi_) {
			MoveStart(workshop_.xi_, workshop_.yi_, GetMoveRapid());
		}
		AddScriptCommandMoorWait();
		tmp = apdat_.GetCellCenterPosition(workshop_.xi_, workshop_.yi_, tmp);
		AddScriptCommandMove(tmp[0] + 30, tmp[1] + 15, GetMoveRapid());
		AddScriptCommandPickShip();
		ChangeState(STATE_PICK_SHIP);
		return true;
	}

	/// <summary>
	/// Chooses a source store when chip is null, trims items to what is reservable, queues the
	/// route and a SCR_PICK_CHIP, and sets STATE_PICK_CHIP. Returns false if no source or nothing
	/// reservable remains.
	/// </summary>
	public bool PickItems(int[][] items, MapChip chip, Port.Node[][] nodeMap) {
		int[] tmp = new int[2];
		pickChip_ = null;
		pickItems_ = new int[0][];
		Port.Node[][] workshopNodeMap = null;
		pickItemsChipNum_ = 0;
		if(chip != null) pickItemsChipNum_ = 1;
		apdat_.GetCellLocation(x_, y_, tmp);
		bool isMaterial = true;
		// The material/commodity choice follows the last row with a positive count.
		for(int i = 0; i < items.Length; i ++) {
			if(items[i][1] > 0) {
				isMaterial = items[i][0] < 5;
			}
		}
		bool sameChip = chip != null && chip.xi_ == tmp[0] && chip.yi_ == tmp[1];
		//近い倉庫を探る
		if(! sameChip) {
			if(nodeMap == null) {
				nodeMap = apdat_.port_.UpdateDijkstra(tmp[0], tmp[1]);
			}
			if(chip == null) {
				Vector vec = new Vector();
				Vector dijkstra = new Vector();
				MapChip[] cs = GetLinkedStores(nodeMap, isMaterial);
				for(int i = 0; i < cs.Length; i ++) {
					Port.Node node = apdat_.port_.GetNearNeighborNode(nodeMap, cs[i].xi_, cs[i].yi_);
					if(node == null) {
						continue;
					}
					vec.AddElement(cs[i]);
					dijkstra.AddElement(new int[]{node.cost_});
				}
				// For plant workshops, a store must also be reachable from the plant. Stores known
				// to both sides add the plant-side cost, and stores known only to the plant get
				// double the worker-to-plant and plant-to-store costs. Stores reachable only from
				// the worker are then dropped.
				if(workshop_ != null && workshop_.GetModel().IsPlant()) {
					workshopNodeMap = apdat_.port_.UpdateDijkstra(workshop_.xi_, workshop_.yi_);
					MapChip[] csPlant = GetLinkedStores(workshopNodeMap, isMaterial, workshop_.xi_, workshop_.yi_);
					for(int i = 0; i < csPlant.Length; i ++) {
						int index = vec.IndexOf(csPlant[i]);
						if(index != - 1) {
							//両方知ってる場合
							Port.Node node = apdat_.port_.GetNearNeighborNode(workshopNodeMap, csPlant[i].xi_, csPlant[i].yi_, workshopNodeMap[workshop_.yi_][workshop_.xi_]);
							if(node == null) {
								dijkstra.RemoveElementAt(index);
								vec.RemoveElementAt(index);
							} else if(node != workshopNodeMap[workshop_.yi_][workshop_.xi_]) {
								((int[])dijkstra.ElementAt(index))[0] += node.cost_;
							}
						} else {
							//工場も知らない倉庫の場合、工場アリの道と同じ距離プラスする
							int cost = 0;
							Port.Node node = apdat_.port_.GetNearNeighborNode(nodeMap, workshop_.xi_, workshop_.yi_, nodeMap[workshop_.yi_][workshop_.xi_]);
							if(node == null) {
								continue;
							}
							if(node != nodeMap[workshop_.yi_][workshop_.xi_]) {
								cost = node.cost_ * 2;
							}
							node = apdat_.port_.GetNearNeighborNode(workshopNodeMap, csPlant[i].xi_, csPlant[i].yi_, workshopNodeMap[workshop_.yi_][workshop_.xi_]);
							if(node == null) {
								continue;
							}
							if(node != workshopNodeMap[workshop_.yi_][workshop_.xi_]) {
								cost += node.cost_ * 2;
							}
							vec.AddElement(csPlant[i]);
							dijkstra.AddElement(new int[]{cost});
						}
					}
					//工場だけ知ってる倉庫もあるから削るしかない
					for(int i = vec.Size() - 1; i >= 0; i -- ) {
						object elm = vec.ElementAt(i);
						int index = - 1;
						for(int j = 0; j < csPlant.Length; j ++) {
							if(csPlant[j] == elm) index = j;
						}
						if(index == - 1) {
							vec.RemoveElementAt(i);
							dijkstra.RemoveElementAt(i);
						}
					}
				}
				pickItemsChipNum_ = vec.Size();
				int maxCost = 0;
				for(int i = 0; i < dijkstra.Size(); i ++) {
					int cost = ((int[])dijkstra.ElementAt(i))[0];
					if(maxCost < cost) maxCost = cost;
				}
				//maxCost - xにして、任意の数字にして、右寄せする
				for(int i = 0; i < dijkstra.Size(); i ++) {
					int cost = ((int[])dijkstra.ElementAt(i))[0];
					if(maxCost == 0) {
						cost = maxCost = 1;
					}
					((int[])dijkstra.ElementAt(i))[0] = (maxCost - cost) * 999 / maxCost;
				}
				// Adds 1000 per unit the store can supply (capped at the requested count), so
				// availability outweighs distance.
				for(int i = 0; i < vec.Size(); i ++) {
					MapChip c = (MapChip) vec.ElementAt(i);
					for(int n = 0; n < items.Length; n ++) {
						int[] r = items[n];
						if(r[1] <= 0) continue;
						int reserved = 0;
						if(isMaterial) {
							reserved = apdat_.GetStockReserved(r[0], this);
						} else {
							reserved = c.GetStockReserved(r[0], this);
						}
						int percent = AppData.Clamp((reserved * 100) / r[1], 0, 100);
						if(percent > 0) {
							((int[])dijkstra.ElementAt(i))[0] += AppData.Clamp(reserved, 0, r[1]) * 1000;
						}
					}
				}
				// The highest score of at least 999 wins, with later stores winning ties.
				int max = 999;
				for(int i = 0; i < dijkstra.Size(); i ++) {
					int cost = ((int[])dijkstra.ElementAt(i))[0];
					if(cost < max) continue;
					max = cost;
					chip = (MapChip) vec.ElementAt(i);
				}
				if(chip == null) {
					return false;
				}
			}
		}
		//引数itemsがnullなら、行けるとこまで同じ倉庫で行くのが楽
		bool isMaterialStore = isMaterial && chip.GetModel().IsMaterialStore();
		if(items == null) {
			Vector v = new Vector();
			for(int rest = GetCarryWeight(), i = 0; i < apdat_.items_.Length && rest > 0; i ++) {
				int num = 0;
				if(isMaterialStore) {
					num = apdat_.GetStockReserved(i, this);
				} else {
					num = chip.GetStockReserved(i, this);
				}
				num = AppData.ClampMax(num, rest);
				if(num > 0) {
					v.AddElement(new int[]{i, num});
				}
				rest -= num;
			}
			if(v.Size() == 0) {
				return false;
			}
			items = new int[v.Size()][];
			for(int j = 0; j < items.Length; j ++) {
				items[j] = (int[])v.ElementAt(j);
			}
		}
		//実際の在庫を元に搬送尽くせる数を調べる
		Vector vv = new Vector();
		// Clamps each request to what is reservable from the source and drops zero rows.
		for(int i = 0; i < items.Length; i ++) {
			if(isMaterialStore) {
				items[i][1] = AppData.ClampMax(items[i][1], apdat_.GetStockReserved(items[i][0], this));
			} else {
				items[i][1] = AppData.ClampMax(items[i][1], chip.GetStockReserved(items[i][0], this));
			}
			if(items[i][1] > 0) {
				vv.AddElement(items[i]);
			}
		}
		if(vv.Size() == 0) {
			return false;
		}
		items = new int[vv.Size()][];
		for(int i = 0; i < vv.Size(); i ++) {
			items[i] = (int[])vv.ElementAt(i);
		}
		ClearScript();
		if(! sameChip) {
			if(workshopNodeMap == null) {
				workshopNodeMap = apdat_.port_.UpdateDijkstra(workshop_.xi_, workshop_.yi_) ;
			}
			// Unreachable legs count as int.MaxValue, held in long so the comparison cannot
			// overflow. If the store is farther from the worker than from the workshop, the route
			// runs home first and then from the workshop to the store.
			Port.Node node = null;
			long workerCost = 0;
			long workshopCost = 0;
			node = apdat_.port_.GetNearNeighborNode(nodeMap, chip.xi_, chip.yi_, null);
			if(node == null) {
				workerCost += int.MaxValue;
			} else {
				workerCost += node.cost_;
			}
			node = apdat_.port_.GetNearNeighborNode(nodeMap, workshop_.xi_, workshop_.yi_, null);
			if(node == null) {
				workshopCost = int.MaxValue;
			} else {
				workshopCost = node.cost_;
			}
			node = apdat_.port_.GetNearNeighborNode(workshopNodeMap, chip.xi_, chip.yi_, workshopNodeMap[workshop_.yi_][workshop_.xi_]);
			if(node == null) {
				workshopCost = int.MaxValue;
			} else if(node != workshopNodeMap[workshop_.yi_][workshop_.xi_]) {
				workshopCost = node.cost_;
			}
			if(workerCost > workshopCost) {
				if(workshop_.xi_ != tmp[0] || workshop_.yi_ != tmp[1]) {
					if(! MoveStart(workshop_.xi_, workshop_.yi_, GetMoveRapid())) {
						return false;
					}	//建築士が移動できなかったらなんかおかしい
				}
				if(! MoveStart(workshop_.xi_, workshop_.yi_, chip.xi_, chip.yi_, GetMoveRapid(), false)) {
					ClearScript();
					return false;	//倉庫に行けないなんていうなんかおかしい
				}
			} else {
				if(chip.xi_ != tmp[0] || chip.yi_ != tmp[1]) {
					if(! MoveStart(chip.xi_, chip.yi_, GetMoveRapid())) {
						return false;
					}	//移動できなかったらなんかおかしい
				}
			}
		}
		// The target and counts are recorded only after the route is queued, so a failed route
		// leaves them cleared.
		pickChip_ = chip;
		pickItems_ = items;
		ChangeState(STATE_PICK_CHIP);
		AddScriptCommandPickChip();
		return true;
	}
	
	/// <summary>
	/// Delivers items, defaulting to OptimizeStock(stocks_), to chip or to the best linked store.
	/// It queues the route plus SCR_CASH_REGISTER when the workshop is a shop, SCR_PUT_CHIP
	/// otherwise. putItemsChipNum_ becomes 1 for a given chip or the candidate count, and callers
	/// treat 0 as having no store.
	/// </summary>
	public bool PutItems(int[][] items, MapChip chip, Port.Node[][] nodeMap) {
		int[] tmp = new int[2];
		putChip_ = null;
		putItems_ = new int[0][];
		putItemsChipNum_ = 0;
		if(chip != null) putItemsChipNum_ = 1;
		apdat_.GetCellLocation(x_, y_, tmp);
		if(nodeMap == null) {
			nodeMap = apdat_.port_.UpdateDijkstra(tmp[0], tmp[1]);
		}
		if(items == null) {
			items = apdat_.OptimizeStock(stocks_);
		}
		if(chip == null) {
			bool isMaterial = true;
			for(int i = 0; i < items.Length; i ++) {
				if(items[i][1] > 0) {
					isMaterial = items[i][0] < 5;
				}
			}
			MapChip[] css = GetLinkedStores(nodeMap, isMaterial);
			putItemsChipNum_ = css.Length;
			chip = GetBestStore(css, items);
			if(chip == null) {
				return false;
			}
		}
		ClearScript();
		if(chip.xi_ != tmp[0] || chip.yi_ != tmp[1]) {
			if(! MoveStart(chip.xi_, chip.yi_, GetMoveRapid())) {
				return false;	//移動できなかったらなんかおかしい
			}
		}
		if(workshop_.GetModel().IsShop()) {
			AddScriptCommandPutCashRegister();
		} else {
			AddScriptCommandPutChip();
		}
		putChip_ = chip;
		putItems_ = items;
		ChangeState(STATE_PUT_CHIP);
		return true;
	}
	
	private MapChip[] GetLinkedStores(Port.Node[][] nodeMap, bool isMaterial) {
		// Uses the worker's current cell as the origin.
		int[] xy = apdat_.GetCellLocation(x_, y_, null);
		return GetLinkedStores(nodeMap, isMaterial, xy[0], xy[1]);
	}
	
	private MapChip[] GetLinkedStores(Port.Node[][] nodeMap, bool isMaterial, int x, int y) {
		return apdat_.port_.GetLinkedStores(nodeMap, isMaterial, x, y);
	}

	public void ClearScript() {
		script_.RemoveAllElements();
	}
	
	public void AddScriptCommandMove(int x, int y, int rapid) {
		script_.AddElement(new int[]{SCR_MOVE, x, y, rapid});
	}

	public void AddScriptCommandState(int state) {
		script_.AddElement(new int[]{SCR_STATE, state});
	}

	public void AddScriptCommandMoorWait() {
		script_.AddElement(new int[]{SCR_MOOR_WAIT});
	}
	
	public void AddScriptCommandPickChip() {
		script_.AddElement(new int[]{SCR_PICK_CHIP});
	}

	public void AddScriptCommandPickShip() {
		script_.AddElement(new int[]{SCR_PICK_SHIP});
	}

	public void AddScriptCommandPutChip() {
		script_.AddElement(new int[]{SCR_PUT_CHIP});
	}

	public void AddScriptCommandPutCashRegister() {
		script_.AddElement(new int[]{SCR_CASH_REGISTER, 0});
	}

	/// <summary>
	/// Drops the ship reference and both item plans; carried stocks_ are untouched.
	/// </summary>
	public void FinishWork() {
		workingShip_ = null;
		pickItems_ = new int[0][];
		putItems_ = new int[0][];
	}

	/// <summary>
	/// Places the worker at the chip's cell centre, binds its terminal, and starts idle outdoors or
	/// indoors otherwise.
	/// </summary>
	public void SetWorkshop(MapChip chip) {
		ChipModel chipModel = chip.GetModel();
		int[] tmp = apdat_.GetCellCenterPosition(chip.xi_, chip.yi_, null);
		x_ = tmp[0];
		y_ = tmp[1];
		workshop_ = chip;
		workTerminal_ = apdat_.port_.GetTerminalFromMapChip(chip);
		if(chipModel.IsOutdoor()) {
			ChangeState(STATE_IDLE);
		} else {
			ChangeState(STATE_INDOOR);
		}
	}
	
	public MapChip GetBestStore(MapChip[] stores, int[] stocks) {
		return GetBestStore(stores, apdat_.OptimizeStock(stocks));
	}
	
	/// <summary>
	/// Treats the load as material if any key is below 5, skipping stores of the other kind. Every
	/// material store shares one global remaining reserve. Picks the store with the largest
	/// remaining reserve, stopping early once one can take the whole load. Returns null for an
	/// empty load or when no reserve is positive.
	/// </summary>
	public MapChip GetBestStore(MapChip[] stores, int[][] stocks) {
		if(stocks.Length == 0) {
			return null;
		}
		int sum = apdat_.GetItemsNum(stocks);
		MapChip tmp = null;
		int max = 0;
		bool isMaterial = false;
		for(int i = 0; i < stocks.Length; i ++) {
			if(stocks[i][0] < 5) {
				isMaterial = true;
			}
		}
		int reserved = 0;
		if(isMaterial) {
			reserved = apdat_.GetRestMaterialStockReserved(this);
		}
		if(tmp == null) {
			for(int i = 0; i < stores.Length; i ++) {
				MapChip c = stores[i];
				ChipModel model = c.GetModel();
				if((isMaterial && model.IsCommodityStore()) || (! isMaterial && model.IsMaterialStore()))
					continue;
				int resv;
				if(isMaterial) {
					resv = reserved;
				} else {
					resv = c.GetRestStockReserved(this);
				}
				if(resv > max) {
					tmp = c;
					max = resv;
					if(sum <= max) break;
				}
			}
		}
		return tmp;
	}

	public int GetCarryWeight() {
		// kairo_ is checked first, so it takes precedence over model 44.
		if(workshop_ != null && workshop_.kairo_) {
			return KAIRO_CARRY_WEIGHT;
		} else if(workshop_ != null && workshop_.GetModelId() == 44) {
			return KAIRO_CARRY_WEIGHT;
		} else {
			return WORKER_CARRY_WEIGHT;
		}
	}

	public int GetMoveRapid() {
		if(workshop_ != null && workshop_.kairo_) {
			return KAIRO_RAPID;
		} else if(workshop_ != null && workshop_.GetModelId() == 44) {
			return STRADDLE_RAPID;
		} else {
			return WORKER_RAPID;
		}
	}

	/// <summary>
	/// Batches per run: 0 with no item or when the item's slot flag is 0, then 2 for model 28, 3
	/// for model 51 and 0 for anything else.
	/// </summary>
	public int GetPlantNorma() {
		int plant = workshop_.plantItem_;
		if(plant == - 1) {
			return 0;
		}
		int[] com = apdat_.SearchCommodity(plant);
		if(com == null || com[1] == 0) {
			return 0;
		}
		int num = 0;
		int key = workshop_.GetModelId();
		if(key == 28) {
			num = 2;
		} else if(key == 51) {
			num = 3;
		}
		return num;
	}

	/// <summary>
	/// Already on the workshop cell: only the state is corrected. Otherwise it queues a path plus
	/// SCR_STATE to the home state; when no path exists, the worker is placed on the workshop and
	/// switched directly.
	/// </summary>
	public void ReturnWorkshop() {
		ChipModel model = workshop_.GetModel();
		int homeState = STATE_INDOOR;
		if(model.IsOutdoor()) {
			homeState = STATE_IDLE;
		}
		apdat_.GetCellLocation(x_, y_, returnWorkshopTmp_);
		if(workshop_.xi_ == returnWorkshopTmp_[0] && workshop_.yi_ == returnWorkshopTmp_[1]) {
			if(homeState != state_) {
				ChangeState(homeState);
			}
		} else {
			if(MoveStart(workshop_.xi_, workshop_.yi_, GetMoveRapid())) {
				AddScriptCommandState(homeState);
				ChangeState(STATE_RETURN_WORKSHOP);
			} else {
				apdat_.GetCellCenterPosition(workshop_.xi_, workshop_.yi_, returnWorkshopTmp_);
				x_ = returnWorkshopTmp_[0];
				y_ = returnWorkshopTmp_[1];
				ChangeState(homeState);
			}
		}
	}

	/// <summary>
	/// Queues one SCR_MOVE per path node centre. With initFirstPosition, the first node sets the
	/// position directly instead. The same cell yields a single move, or placement, at the centre.
	/// An empty path returns false with nothing queued.
	/// </summary>
	public bool MoveStart(int fromXi, int fromYi, int toXi, int toYi, int rapid, bool initFirstPosition) {
		if(fromXi == toXi && fromYi == toYi) {
			apdat_.GetCellCenterPosition(toXi, toYi, moveStartTmp_);
			if(initFirstPosition) {
				x_ = moveStartTmp_[0];
				y_ = moveStartTmp_[1];
			} else {
				AddScriptCommandMove(moveStartTmp_[0], moveStartTmp_[1], rapid);	//すでに到達の場合の特別扱い
			}
			return true;
		}
		Vector ns = new Vector();
		apdat_.port_.GetWay(fromXi, fromYi, toXi, toYi, ns);
		if(ns.Size() == 0) {
			return false;
		}
		for(int i = 0; i < ns.Size(); i ++) {
			Port.Node node = (Port.Node)ns.ElementAt(i);
			apdat_.GetCellCenterPosition(node.x_, node.y_, moveStartTmp_);
			if(i == 0 && initFirstPosition) {
				x_ = moveStartTmp_[0];
				y_ = moveStartTmp_[1];
			} else {
				AddScriptCommandMove(moveStartTmp_[0], moveStartTmp_[1], rapid);
			}
		}
		return true;
	}

	public bool MoveStart(int toXi, int toYi, int rapid) {
		apdat_.GetCellLocation(x_, y_, moveStartTmp_);
		return MoveStart(moveStartTmp_[0], moveStartTmp_[1], toXi, toYi, rapid, false);
	}

	/** @param chip 建物のプログラムid */
	public static int GetProductSeb(int chip) {
		if(chip == 39) {
			return 10;
		}
		return 10;
	}

	/// <summary>
	/// Field order must match Deserialize. Null references are written as -1, ships and terminals
	/// as list indices, and chips as xi then yi. A null pick or put chip writes a single -1.
	/// </summary>
	public void Serialize(java.io.OutputStream os) {
		StreamUtil.WriteInt(os, x_);
		StreamUtil.WriteInt(os, y_);
		StreamUtil.WriteInt(os, angle_);
		StreamUtil.WriteInt(os, frame_);
		StreamUtil.WriteInt(os, anim_);
		StreamUtil.WriteInt(os, state_);
		StreamUtil.WriteInt(os, dockPosition_);
		if(workingShip_ == null) {
			StreamUtil.WriteInt(os, - 1);
		} else {
			StreamUtil.WriteInt(os, apdat_.ships_.IndexOf(workingShip_));
		}
		if(workTerminal_ == null) {
			StreamUtil.WriteInt(os, - 1);
		} else {
			StreamUtil.WriteInt(os, apdat_.port_.terminals_.IndexOf(workTerminal_));
		}
		if(workshop_ == null) {
			StreamUtil.WriteInt(os, - 1);
			StreamUtil.WriteInt(os, - 1);
		} else {
			StreamUtil.WriteInt(os, workshop_.xi_);
			StreamUtil.WriteInt(os, workshop_.yi_);
		}
		//pickItems
		StreamUtil.WriteInt(os, pickItems_.Length);
		for(int i = 0; i < pickItems_.Length; i ++) {
			StreamUtil.WriteInt(os, pickItems_[i][0]);
			StreamUtil.WriteInt(os, pickItems_[i][1]);
		}
		if(pickChip_ == null) {
			StreamUtil.WriteInt(os, - 1);
		} else {
			StreamUtil.WriteInt(os, pickChip_.xi_);
			StreamUtil.WriteInt(os, pickChip_.yi_);
		}
		//putItems
		StreamUtil.WriteInt(os, putItems_.Length);
		for(int i = 0; i < putItems_.Length; i ++) {
			StreamUtil.WriteInt(os, putItems_[i][0]);
			StreamUtil.WriteInt(os, putItems_[i][1]);
		}
		if(putChip_ == null) {
			StreamUtil.WriteInt(os, - 1);
		} else {
			StreamUtil.WriteInt(os, putChip_.xi_);
			StreamUtil.WriteInt(os, putChip_.yi_);
		}
		//stocks, script

		apdat_.SerializeStock(os, stocks_);
		apdat_.SerializeScripts(os, script_);
	}

	public void Deserialize(java.io.InputStream stream) {
		x_ = StreamUtil.ReadInt(stream);
		y_ = StreamUtil.ReadInt(stream);
		angle_ = StreamUtil.ReadInt(stream);
		frame_ = StreamUtil.ReadInt(stream);
		anim_ = StreamUtil.ReadInt(stream);
		state_ = StreamUtil.ReadInt(stream);
		dockPosition_ = StreamUtil.ReadInt(stream);
		int key = StreamUtil.ReadInt(stream);
		workingShip_ = null;
		if(key != - 1) {
			workingShip_ = (Ship)apdat_.ships_.ElementAt(key);
		}
		// The stored terminal index is read to keep the stream aligned, but workTerminal_ is
		// rebuilt from the workshop below.
		key = StreamUtil.ReadInt(stream);	//状態が未定義状態!なので、setworkshopでもうちょい見てくる
		workTerminal_ = null;
		if(key != - 1) {
			workTerminal_ = (Terminal)apdat_.port_.terminals_.ElementAt(key);
		}
		int wx = StreamUtil.ReadInt(stream);
		int wy = StreamUtil.ReadInt(stream);
		if(wx == - 1) {
			workshop_ = null;
		} else {
			workshop_ = apdat_.port_.chips_[wy][wx];
		}
		workTerminal_ = apdat_.port_.GetTerminalFromMapChip(workshop_);
		pickItems_ = new int[StreamUtil.ReadInt(stream)][];
		for(int i = 0; i < pickItems_.Length; i ++) {
			pickItems_[i] = new int[2];
			pickItems_[i][0] = StreamUtil.ReadInt(stream);
			pickItems_[i][1] = StreamUtil.ReadInt(stream);
		}
		pickChip_ = null;
		key = StreamUtil.ReadInt(stream);	//chipはwx,wyより後で
		if(key != - 1) {
			// key is the chip's x; the next int is its y, and chips_ is indexed [y][x].
			pickChip_ = apdat_.port_.chips_[StreamUtil.ReadInt(stream)][key];
		}
		putItems_ = new int[StreamUtil.ReadInt(stream)][];
		for(int i = 0; i < putItems_.Length; i ++) {
			putItems_[i] = new int[2];
			putItems_[i][0] = StreamUtil.ReadInt(stream);
			putItems_[i][1] = StreamUtil.ReadInt(stream);
		}
		putChip_ = null;
		key = StreamUtil.ReadInt(stream);
		if(key != - 1) {
			putChip_ = apdat_.port_.chips_[StreamUtil.ReadInt(stream)][key];
		}
		// Fills the existing stocks_ array in place, so it relies on the constructor having sized
		// it.
		apdat_.DeserializeStock(stream, stocks_);
		script_ = apdat_.DeserializeScripts(stream);
	}
}
}
