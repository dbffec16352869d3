/*
 * Holds the port's tile grid and everything built on it: map loading from text, index lists of
 * chips by category and by model id, terminal and single-chip construction and demolition, worker
 * pathfinding, and binary save and load. LoadMap (or Deserialize) fills chips_ and must run before
 * anything else, because Setup and ClearNodeCache size their arrays from it. Every model change
 * goes through SetMapChipModelId so the buildings_ and modelBuildings lists stay in step with the
 * grid. Building or demolishing calls ClearNodeCache, which drops the per-start Dijkstra grids and
 * linked-store lists that GetWay and GetLinkedStores build lazily.
 */
using kairo;
using java.io;
using java.util;
using main;

namespace game {
	public class Port {
		/// <summary>
		/// Frame-merge table used where a quay cell of a terminal template overlaps an existing
		/// quay cell: the first index is the frame already on the map and the second is the
		/// template frame. A result of -1 means the cell is left untouched.
		/// </summary>
		public static readonly int[][] QUAY_MARG = new int[][] {
			new int[] {-1, 9, 4, 8, 4, -1, -1, 4, 8, 9, -1}, new int[] {9, -1, 3, 3, 8, -1, -1, 3, 8, 9, -1},
			new int[] {4, 3, -1, 3, 4, -1, -1, 7, 8, 8, -1}, new int[] {8, -1, -1, -1, 8, -1, -1, -1, 8, 8, -1},
			new int[] {-1, 8, -1, 8, -1, -1, -1, -1, 8, 8, -1}, new int[] {-1, 1, 2, 3, 4, -1, 10, 7, 8, 9, 10},
			new int[] {0, -1, 2, 3, 4, 10, -1, 7, 8, 9, 10}, new int[] {0, -1, -1, 3, 4, -1, -1, 7, 8, 8, -1},
			new int[] {-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}, new int[] {-1, -1, 8, 8, 8, -1, -1, 8, 8, -1, -1},
			new int[] {0, 1, 2, 3, 4, -1, -1, 7, 8, 9, -1}
		};
		private AppData apdat_;
		/// <summary>
		/// Map grid indexed [y][x]; it starts empty so GetWidthNum and GetHeightNum return 0 before
		/// loading.
		/// </summary>
		public MapChip[][] chips_ = new MapChip[0][];
		/// <summary>
		/// Non-zero cells from ext.txt: all model 19 cells first, then the rest, each group read
		/// from the bottom row upward.
		/// </summary>
		public MapChip[] extChips_ = new MapChip[0];
		/// <summary>
		/// Entry cell read from the first two fields of the map.txt header and saved and loaded
		/// with the map.
		/// </summary>
		public int entryPointX_;
		public int entryPointY_;
		private kairo.unity.ui.Canvas canvas_;
		public const int STEP_X = 30;
		public const int STEP_Y = 15;
		public const int SIZE_W = 60;
		public const int SIZE_H = 29;
		/// <summary>
		/// Pixel rectangle derived in LoadMap from the header's cell-space view box; it is not
		/// serialized.
		/// </summary>
		public int viewX_;
		public int viewY_;
		public int viewW_;
		public int viewH_;
		/// <summary>
		/// The node grid of the most recent UpdateDijkstra run that was not served from the cache.
		/// </summary>
		private Port.Node[][] nodeList_;
		public Vector terminals_ = new Vector();
		/// <summary>
		/// Every cell with model id 16, in row-major order; waitShips_ is a parallel array of the
		/// same length whose entries may be null.
		/// </summary>
		public MapChip[] waitChips_;
		public Ship[] waitShips_;
		public Vector workers_ = new Vector();
		private Vector cacheNodeWay_ = new Vector();
		private const int BTYPE_STORE = 0;
		private const int BTYPE_PLANT = 1;
		private const int BTYPE_LAB = 2;
		private const int BTYPE_SHOP = 3;
		private const int BTYPE_MATERIAL_STORE = 4;
		private const int BTYPE_COMMODITY_STORE = 5;
		private const int BTYPE_END = 6;
		/// <summary>
		/// One list per BTYPE_ value; a chip can be in several, since any material or commodity
		/// store is also listed under BTYPE_STORE.
		/// </summary>
		private Vector[] buildings_;
		/// <summary>
		/// Chips grouped by model id (0 to 58), built in Setup and kept current by
		/// SetMapChipModelId.
		/// </summary>
		private Vector[] modelBuildings;
		/// <summary>
		/// Per start cell [y][x], the finished node grid from UpdateDijkstra, or null until that
		/// cell is first used as a start.
		/// </summary>
		public Port.Node[][][][] nodeCache_;
		private MapChip[][][] linkedCommodityStoresCache_;
		private MapChip[][][] linkedMaterialStoresCache_;
		private const int NODE_X = 4;
		private const int NODE_Y = 7;
		private const int NODE_W = 13;
		private const int NODE_H = 14;

		public Port() {
			this.apdat_ = AppData.GetInstance();
			this.canvas_ = kairo.unity.ui.Canvas.GetInstance();
		}

		public void Init(kairo.unity.util.JarInflater jar) {
			this.LoadMap(jar);
		}

		public void ClearNodeCache() {
			// Each array is height-by-width with null entries, so every start cell is recomputed
			// on demand after a build or demolition.
			this.nodeCache_ = JTool.MakeArray<Port.Node[][][][]>(new int[] {
				this.GetHeightNum(),
				this.GetWidthNum()
			});
			this.linkedCommodityStoresCache_ = JTool.MakeArray<MapChip[][][]>(new int[] {
				this.GetHeightNum(),
				this.GetWidthNum()
			});
			this.linkedMaterialStoresCache_ = JTool.MakeArray<MapChip[][][]>(new int[] {
				this.GetHeightNum(),
				this.GetWidthNum()
			});
		}

		public void LoadMap(kairo.unity.util.JarInflater jar) {
			string[] str = kairo.unity.util.StringUtil.LoadStringArray(jar, "map.txt");
			Vector waitList = new Vector();
			string[] header = kairo.unity.util.StringUtil.Split(str[0], ",");
			int entryX = java.lang.JInteger.ParseInt(header[0]);
			int entryY = java.lang.JInteger.ParseInt(header[1]);
			int viewXi = java.lang.JInteger.ParseInt(header[2]);
			int viewYi = java.lang.JInteger.ParseInt(header[3]);
			int viewWi = java.lang.JInteger.ParseInt(header[4]);
			int viewHi = java.lang.JInteger.ParseInt(header[5]);
			// Width comes from the first map row only, so every row is expected to have at least
			// that many cells.
			int width = kairo.unity.util.StringUtil.Split(str[1], ",").Length;
			int height = str.Length - 1;
			MapChip[][] chips = JTool.MakeArray<MapChip[][]>(new int[] {
				height,
				width
			});
			for(int y = 0; y < chips.Length; y++) {
				string[] cells = kairo.unity.util.StringUtil.Split(str[y + 1], ",");
				for(int x = 0; x < cells.Length; x++) {
					MapChip chip = new MapChip(x, y);
					string[] cell = kairo.unity.util.StringUtil.Split(cells[x], "-");
					chip.SetModelId(java.lang.JInteger.ParseInt(cell[0]));
					chip.SetFrame(java.lang.JInteger.ParseInt(cell[1]));
					chips[y][x] = chip;
					if(chip.GetModelId() == 16) {
						waitList.AddElement(chip);
					}
				}
			}
			// chips_ must be assigned before Setup below, which indexes it and sizes the caches
			// from it.
			chips_ = chips;
			entryPointX_ = entryX;
			entryPointY_ = entryY;
			// Isometric projection of the view box using the STEP_X/STEP_Y/SIZE_W/SIZE_H values.
			// With viewXi=2, viewYi=3, viewWi=4, viewHi=5: left=-180, right=150, top=75,
			// bottom=239, so viewX_=-180, viewY_=46, viewW_=330, viewH_=193.
			int left = -(viewYi + viewHi) * 30 + viewXi * 30;
			int right = left + viewWi * 30 + viewHi * 30 + 60;
			int top = viewYi * 15 + viewXi * 15;
			int bottom = top + viewWi * 15 + viewHi * 15 + 29;
			viewX_ = left;
			viewY_ = top - 29;
			viewW_ = right - left;
			viewH_ = bottom - viewY_;
			waitChips_ = new MapChip[waitList.Size()];
			for(int i = 0; i < waitChips_.Length; i++) {
				waitChips_[i] = (MapChip)waitList.ElementAt(i);
			}
			waitShips_ = new Ship[waitChips_.Length];
			this.Setup();
			// ext.txt uses the same cell format; its first line is skipped and its grid never
			// enters chips_ or the building lists.
			str = kairo.unity.util.StringUtil.LoadStringArray(jar, "ext.txt");
			chips = JTool.MakeArray<MapChip[][]>(new int[] {
				str.Length - 1,
				kairo.unity.util.StringUtil.Split(str[1], ",").Length
			});
			for(int y = 0; y < chips.Length; y++) {
				string[] cells = kairo.unity.util.StringUtil.Split(str[y + 1], ",");
				for(int x = 0; x < cells.Length; x++) {
					MapChip chip = new MapChip(x, y);
					string[] cell = kairo.unity.util.StringUtil.Split(cells[x], "-");
					chip.SetModelId(java.lang.JInteger.ParseInt(cell[0]));
					chip.SetFrame(java.lang.JInteger.ParseInt(cell[1]));
					chips[y][x] = chip;
				}
			}
			Vector extList = new Vector();
			// Two passes fix the draw order: model 19 cells come first, then every other non-zero
			// model, each pass from the bottom row up.
			for(int y = chips.Length - 1; y >= 0; y--) {
				for(int x = 0; x < chips[y].Length; x++) {
					int modelId = chips[y][x].GetModelId();
					if(modelId == 19) {
						extList.AddElement(chips[y][x]);
					}
				}
			}
			for(int y = chips.Length - 1; y >= 0; y--) {
				for(int x = 0; x < chips[y].Length; x++) {
					int modelId = chips[y][x].GetModelId();
					if(modelId != 0 && modelId != 19) {
						extList.AddElement(chips[y][x]);
					}
				}
			}
			extChips_ = new MapChip[extList.Size()];
			for(int i = 0; i < extChips_.Length; i++) {
				extChips_[i] = (MapChip)extList.ElementAt(i);
			}
		}

		public void Setup() {
			// Rebuilds the caches and the category and model-id indexes from scratch from the
			// current chips_.
			this.ClearNodeCache();
			this.buildings_ = new Vector[BTYPE_END];
			for(int i = 0; i < this.buildings_.Length; i++) {
				this.buildings_[i] = new Vector();
			}

			// Fixed at 59 lists, so every model id in the map must be below 59 or the indexing
			// below throws.
			this.modelBuildings = new Vector[59];
			for(int i = 0; i < this.modelBuildings.Length; i++) {
				this.modelBuildings[i] = new Vector();
			}

			for(int y = 0; y < this.chips_.Length; y++) {
				for(int x = 0; x < this.chips_[y].Length; x++) {
					MapChip chip = this.chips_[y][x];
					ChipModel model = chip.GetModel();
					for(int btype = 0; btype < this.buildings_.Length; btype++) {
						if(this.CheckBuildType(model, btype)) {
							this.buildings_[btype].AddElement(chip);
						}
					}

					this.modelBuildings[model.id_].AddElement(chip);
				}
			}
		}

		public int GetWidthNum() {
			return this.chips_.Length <= 0 ? 0 : this.chips_[0].Length;
		}

		public int GetHeightNum() {
			return this.chips_.Length;
		}

		/// <summary>
		/// Links worker and workshop both ways; since workshop.worker_ is overwritten,
		/// GetWorkshopWorkers can only report 0 or 1.
		/// </summary>
		public Worker AddWorker(MapChip workshop) {
			Worker worker = new Worker();
			worker.SetWorkshop(workshop);
			this.workers_.AddElement(worker);
			workshop.worker_ = worker;
			return worker;
		}

		public MapChip GetTerminalWorkshop(Terminal terminal) {
			if(terminal == null) {
				return null;
			}
			// Scans the terminal's footprint: the template minus its last two rows and last
			// column, shifted one row down from terminal.y_ (Build stores y_ one row above the
			// build cell). Returns the first workshop chip in row-major order, or null.
			TerminalData terminalData = this.apdat_.terminals_[terminal.id_];
			MapChip[][] chips = this.apdat_.terminalChips_[terminalData.id_];
			for(int y = 0; y < chips.Length - 2; y = y + 1) {
				for(int x = 0; x < chips[0].Length - 1; x = x + 1) {
					MapChip chip = this.apdat_.port_.chips_[terminal.y_ + y + 1][terminal.x_ + x];
					if(!chip.GetModel().IsWorkshop()) {
						continue;
					}

					return chip;
				}
			}
			return null;
		}

		public int GetWorkshopWorkers(MapChip workshop) {
			return workshop.worker_ == null ? 0 : 1;
		}

		/// <summary>
		/// Clears and fills wayNodes with the route from the start cell to the target and returns
		/// the summed cost, 0 for a start on or orthogonally next to the target, or int.MaxValue
		/// when no neighbor node is found.
		/// </summary>
		public int GetWay(int fromXi, int fromYi, int toXi, int toYi, Vector wayNodes) {
			wayNodes.RemoveAllElements();
			Port.Node[][] nodeList = this.UpdateDijkstra(fromXi, fromYi);
			if(fromXi == toXi && (fromYi == toYi || fromYi == toYi - 1 || fromYi == toYi + 1) || fromYi == toYi &&
				(fromXi == toXi || fromXi == toXi - 1 || fromXi == toXi + 1)) {
				wayNodes.AddElement(nodeList[toYi][toXi]);
				return 0;
			}

			// The path ends on the cheapest neighbor of the target rather than the target itself,
			// then the target node is appended.
			Port.Node near = this.apdat_.port_.GetNearNeighborNode(nodeList, toXi, toYi);
			if(near == null) {
				return int.MaxValue;
			}

			// Follows from_ links back toward the start, inserting at the front so the list runs
			// start-to-target; the start node itself is not included.
			while(near != null && (near.x_ != fromXi || near.y_ != fromYi)) {
				wayNodes.InsertElementAt(near, 0);
				near = near.from_;
			}

			wayNodes.AddElement(nodeList[toYi][toXi]);
			int cost = 0;
			// The result adds up each listed node's stored cost_, which is already cumulative from
			// the start.
			for(int i = 0; i < wayNodes.Size(); i++) {
				cost += ((Port.Node)wayNodes.ElementAt(i)).cost_;
			}

			return cost;
		}

		/// <summary>
		/// Returns the node grid for this start cell, from nodeCache_ when present, otherwise
		/// running a turn-penalized Dijkstra search and caching the grid.
		/// </summary>
		public Port.Node[][] UpdateDijkstra(int fromXi, int fromYi) {
			int widthNum = this.GetWidthNum();
			int heightNum = this.GetHeightNum();
			// The search grid is fixed at 17 columns by 22 rows regardless of the map size.
			widthNum = 17;
			heightNum = 22;
			if(this.nodeCache_[fromYi][fromXi] != null) {
				return this.nodeCache_[fromYi][fromXi];
			}

			this.nodeList_ = JTool.MakeArray<Port.Node[][]>(new int[] {
				heightNum,
				widthNum
			});
			for(int y = 0; y < this.nodeList_.Length; y++) {
				for(int x = 0; x < this.nodeList_[y].Length; x++) {
					this.nodeList_[y][x] = new Port.Node(((sbyte)x), (sbyte)y);
				}
			}

			// The grid is cached before the search fills it; later calls get the same array
			// object.
			this.nodeCache_[fromYi][fromXi] = this.nodeList_;
			Vector queue = new Vector();
			this.nodeList_[fromYi][fromXi].cost_ = 0;
			this.PriorityQueuePush(queue, this.nodeList_[fromYi][fromXi]);
			while(queue.Size() > 0) {
				Port.Node node = this.PriorityQueuePop(queue);
				MapChip chip = this.apdat_.GetOnCell(node.x_, node.y_);
				node.fix_ = true;
				// Popping an unreached node means nothing cheaper remains, so the search can stop.
				if(node.cost_ == int.MaxValue) {
					break;
				}

				int[][] dirs = new int[][] {
					new int[] {
						0,
						-1
					},
					new int[] {
						1,
						0
					},
					new int[] {
						0,
						1
					},
					new int[] {
						-1,
						0
					}
				};
				for(int d = 0; d < dirs.Length; d++) {
					// Neighbors are checked up, right, down, left from the chip returned for the
					// node's cell.
					int nx = chip.xi_ + dirs[d][0];
					int ny = chip.yi_ + dirs[d][1];
					if(nx < 0 || widthNum <= nx || ny < 0 || heightNum <= ny) {
						continue;
					}
					MapChip nextChip = this.apdat_.GetOnCell(nx, ny);
					ChipModel nextModel = nextChip.GetModel();
					if(!nextModel.IsMoveWorkerPossible()) {
						continue;
					}

					// Step cost: 1 for the first move out of the start, 1 for continuing straight,
					// 2 for turning; stepping straight back to from_ is skipped. Example: start
					// (5,5) to (5,4) costs 1, then (5,3) costs 2, but turning to (6,4) costs 3.
					int costAdd = node.cost_;
					if(node.from_ == null) {
						++costAdd;
					}
					else {
						if(node.from_.x_ == nx && node.from_.y_ == ny) {
							continue;
						}
						if(node.x_ + node.x_ - node.from_.x_ == nx && node.y_ + node.y_ - node.from_.y_ == ny) {
							++costAdd;
						}
						else {
							costAdd = costAdd + 2;
						}
					}

					// With <=, an equal-cost route found later replaces the earlier parent; the
					// Contains check keeps each node in the queue once.
					if(costAdd <= this.nodeList_[ny][nx].cost_) {
						this.nodeList_[ny][nx].from_ = node;
						this.nodeList_[ny][nx].cost_ = costAdd;
						if(!queue.Contains(this.nodeList_[ny][nx])) {
							this.PriorityQueuePush(queue, this.nodeList_[ny][nx]);
						}
					}
				}
			}
			return this.nodeList_;
		}

		/// <summary>
		/// The queue is a Vector kept sorted by cost_; inserting before the first strictly larger
		/// cost keeps equal costs in arrival order.
		/// </summary>
		private void PriorityQueuePush(Vector queue, Port.Node node) {
			int i;
			for(i = 0; i < queue.Size(); i++) {
				if(node.cost_ < ((Port.Node)queue.ElementAt(i)).cost_) {
					break;
				}
			}

			queue.InsertElementAt(node, i);
		}

		private Port.Node PriorityQueuePop(Vector queue) {
			Port.Node node = (Port.Node)queue.FirstElement();
			queue.RemoveElementAt(0);
			return node;
		}

		public bool IsExistChip(int chipId) {
			return this.GetChip(chipId) != null;
		}

		public MapChip GetChip(int chipId) {
			// Returns the first chip of that model in index order, or null if none; chipId must be
			// below 59.
			if(this.modelBuildings[chipId].Size() == 0) {
				return null;
			}

			return (MapChip)this.modelBuildings[chipId].FirstElement();
		}

		public Vector GetChips(int chipId) {
			return this.modelBuildings[chipId];
		}

		public int GetChipNum(int chipId) {
			return this.modelBuildings[chipId].Size();
		}

		public void ClearCache() {
			this.cacheNodeWay_.RemoveAllElements();
		}

		public Vector GetStores() {
			return this.buildings_[BTYPE_STORE];
		}

		public Vector GetPlants() {
			return this.buildings_[BTYPE_PLANT];
		}

		public Vector GetLaboratories() {
			return this.buildings_[BTYPE_LAB];
		}

		public Vector GetShops() {
			return this.buildings_[BTYPE_SHOP];
		}

		public Vector GetMaterialStores() {
			return this.buildings_[BTYPE_MATERIAL_STORE];
		}

		public Vector GetCommodityStores() {
			return this.buildings_[BTYPE_COMMODITY_STORE];
		}

		private bool CheckBuildType(ChipModel model, int btype) {
			// Maps a BTYPE_ value to the ChipModel test for that category; an unknown btype gives
			// false.
			return btype == BTYPE_STORE
					? model.IsMaterialStore() || model.IsCommodityStore()
					: (btype == BTYPE_PLANT
							? model.IsPlant()
							: (btype == BTYPE_LAB
									? model.IsLaboratory()
									: (btype == BTYPE_SHOP ? model.IsShop() : (btype == BTYPE_MATERIAL_STORE ? model.IsMaterialStore() : (btype != BTYPE_COMMODITY_STORE ? false : model.IsCommodityStore())))));
		}

		public Terminal GetTerminalFromMapChip(MapChip chip) {
			return chip == null ? null : this.GetTerminalFromLocate(chip.xi_, chip.yi_);
		}

		/// <summary>
		/// A cell belongs to a terminal when it lies within the template width minus one column and
		/// the template height minus two rows, starting one row below term.y_. Example: a 5-row,
		/// 4-column template at x_=10, y_=3 covers x 10–12 and y 4–6. The first match in terminals_
		/// wins.
		/// </summary>
		public Terminal GetTerminalFromLocate(int xi, int yi) {
			for(int i = 0; i < this.terminals_.Size(); ++i) {
				Terminal term = (Terminal)this.terminals_.ElementAt(i);
				TerminalData terminalData = this.apdat_.terminals_[term.id_];
				MapChip[][] terminalChip = this.apdat_.terminalChips_[terminalData.id_];
				if(term.x_ <= xi && xi < term.x_ + terminalChip[0].Length - 1 && term.y_ + 1 <= yi &&
					yi < term.y_ + 1 + terminalChip.Length - 2) {
					return term;
				}
			}
			return null;
		}

		public Port.Node GetNearNeighborNode(Port.Node[][] nodeMap, int x, int y) {
			return this.GetNearNeighborNode(nodeMap, x, y, null);
		}

		/// <summary>
		/// Picks the cheapest of the four neighbors of (x, y), adding the same straight (+1) or
		/// turn (+2) penalty UpdateDijkstra would for stepping onto (x, y); the start node gets no
		/// penalty. Ties keep the earlier direction (up, right, down, left), and a neighbor equal
		/// to priority is returned at once.
		/// </summary>
		public Port.Node GetNearNeighborNode(Port.Node[][] nodeMap, int x, int y, Port.Node priority) {
			int minCost = int.MaxValue;
			Port.Node nearest = null;
			int[][] dirs = new int[][] {
				new int[] {
					0,
					-1
				},
				new int[] {
					1,
					0
				},
				new int[] {
					0,
					1
				},
				new int[] {
					-1,
					0
				}
			};
			for(int d = 0; d < dirs.Length; d++) {
				int nx = x + dirs[d][0];
				int ny = y + dirs[d][1];
				if(ny < 0 || nodeMap.Length <= ny || nx < 0 || nodeMap[0].Length <= nx) {
					continue;
				}

				Port.Node node = nodeMap[ny][nx];
				if(priority != null && node == priority) {
					return priority;
				}

				int cost = node.cost_;
				if(node.from_ != null) {
					if(node.x_ + node.x_ - node.from_.x_ == x && node.y_ + node.y_ - node.from_.y_ == y) {
						++cost;
					}
					else {
						cost = cost + 2;
					}
				}

				if(cost >= minCost) {
					continue;
				}

				minCost = cost;
				nearest = node;
			}
			return nearest;
		}

		/// <summary>
		/// Places a terminal template (isTerminal) or a single chip model, sets construction waits,
		/// and returns the workshop chip created (for terminals, the last one in row-major order)
		/// or the single chip.
		/// </summary>
		public MapChip Build(int buildId, int xi, int yi, bool isTerminal, bool skipConstruction) {
			MapChip result = null;
			if(isTerminal) {
				MapChip[][] template = this.apdat_.terminalChips_[buildId];
				for(int y = 0; y < template.Length; y++) {
					for(int x = 0; x < template[y].Length; x++) {
						MapChip buildChip = template[y][x];
						// Template row 0 lands one row above yi, which matches the terminal's
						// stored y_ of yi - 1.
						MapChip currentChip = this.apdat_.port_.chips_[yi + y - 1][xi + x];
						int frame = buildChip.GetFrame();
						// Template quay over existing quay merges frames via QUAY_MARG, keeping
						// the existing chip's model unless it is terminal space; template quay
						// over anything but quay or sea, and any template sea cell, leave the map
						// cell as is.
						if(buildChip.GetModel().IsQuay()) {
							if(currentChip.GetModel().IsQuay()) {
								frame = QUAY_MARG[currentChip.GetFrame()][buildChip.GetFrame()];
								if(frame == -1) {
									continue;
								}
								if (!currentChip.GetModel().IsTerminalSpace()) {
									buildChip = currentChip;
								}
							}
							else if (!currentChip.GetModel().IsSea()) {
								continue;
							}
						}
						else if(buildChip.GetModel().IsSea()) {
							continue;
						}

						this.SetMapChipModelId(currentChip, buildChip.GetModelId(), frame);

						// Sea-animation cells get no construction wait; all others take the
						// terminal's buildWait_ (SetMapChipModelId has just reset the wait to 0).
						if (!currentChip.GetModel().IsSeaAnimation())
						{
							var buildWait = apdat_.terminals_[buildId].buildWait_;
							currentChip.buildMaxWait_ = buildWait;
							currentChip.buildWait_ = buildWait;
						}

						if(skipConstruction) {
							currentChip.buildWait_ = 0;
						}

						// A zero wait, from the data or skipConstruction, finishes the chip
						// immediately.
						if(currentChip.buildWait_ == 0) {
							currentChip.BuildEnd();
						}

						if(currentChip.GetModel().IsWorkshop()) {
							result = currentChip;
						}
					}
				}

				Terminal terminal = new Terminal(buildId, xi, yi - 1, this.apdat_.terminals_[buildId].buildWait_);
				if(skipConstruction) {
					terminal.buildWait_ = 0;
					terminal.state_ = Terminal.STATE_EXECUTION;
				}

				this.apdat_.port_.terminals_.AddElement(terminal);
				// A terminal changes walkable cells, so every cached route and store list is
				// dropped.
				this.ClearNodeCache();
			}
			else {
				ChipModel model = this.apdat_.chipModels_[buildId];
				MapChip currentChip = this.apdat_.port_.chips_[yi][xi];
				this.SetMapChipModelId(currentChip, model.id_, model.frame_);
				// The chip's frame ends at 0 whatever model.frame_ was passed above.
				currentChip.SetFrame(0);
				var buildWait = model.buildWait_;
				currentChip.buildMaxWait_ = buildWait;
				currentChip.buildWait_ = buildWait;
				if(skipConstruction) {
					currentChip.buildWait_ = 0;
				}

				if(currentChip.buildWait_ == 0) {
					currentChip.BuildEnd();
				}

				result = currentChip;
				// The node cache is cleared only for models that pass IsDestructPossible; other
				// single-chip builds keep cached routes.
				if(model.IsDestructPossible()) {
					this.ClearNodeCache();
				}
			}
			return result;
		}

		public void SetMapChipModelId(MapChip chip, int id, int frame) {
			// Removal has to happen while the chip still carries its old model id, before
			// SetModelId, or the modelBuildings entry for the old id would remain.
			for(int i = 0; i < this.buildings_.Length; i++) {
				this.buildings_[i].RemoveElement(chip);
			}

			this.modelBuildings[chip.GetModelId()].RemoveElement(chip);
			chip.SetModelId(id, frame);
			chip.buildWait_ = 0;
			ChipModel model = chip.GetModel();
			this.modelBuildings[id].AddElement(chip);
			for(int btype = 0; btype < this.buildings_.Length; btype++) {
				if(this.CheckBuildType(model, btype)) {
					this.buildings_[btype].AddElement(chip);
				}
			}

			this.apdat_.offscreenCamX_ = int.MaxValue;
		}

		public void DestructReady(Terminal terminal) {
			terminal.state_ = Terminal.STATE_DESTRUCTION;
		}

		public void Destruct(Terminal terminal) {
			// Iterates backward so RemoveElementAt does not skip the next worker; each removed
			// worker first drops its stock 20 pixels above its position.
			for(int i = this.apdat_.port_.workers_.Size() - 1; i >= 0; --i) {
				Worker worker = (Worker)this.apdat_.port_.workers_.ElementAt(i);
				if(worker.workTerminal_ == terminal) {
					this.apdat_.ThrowItems(worker.x_, worker.y_ - 20, worker.stocks_, worker);
					this.apdat_.port_.workers_.RemoveElementAt(i);
				}
			}

			MapChip[][] template = this.apdat_.terminalChips_[terminal.id_];
			for(int i = 0; i < template.Length; ++i) {
				for(int x = 0; x < template[i].Length; x++) {
					MapChip currentChip = this.apdat_.port_.chips_[i + terminal.y_][x + terminal.x_];
					ChipModel model = currentChip.GetModel();
					// Default replacement per column: column 0 becomes model 24 frame 2, other
					// columns model 5 frame 0, and a column-0 quay that is not terminal space
					// becomes model 7 frame 2.
					ChipModel newModel = this.apdat_.chipModels_[24];
					int newFrame = 2;
					if(x > 0) {
						newModel = this.apdat_.chipModels_[5];
						newFrame = 0;
					}

					if(x == 0 && model.IsQuay() && !model.IsTerminalSpace()) {
						newModel = this.apdat_.chipModels_[7];
						newFrame = 2;
					}
					else {
						// Other terminals overlapping this row override the default: quay-on-quay
						// merges the frame through QUAY_MARG (keeping it on -1), otherwise the
						// other template's model and frame are copied unless that cell is quay and
						// the default is neither quay nor sea.
						for(int j = 0; j < this.apdat_.port_.terminals_.Size(); ++j) {
							Terminal other = (Terminal)this.apdat_.port_.terminals_.ElementAt(j);
							if(other == terminal) {
								continue;
							}

							if(other.y_ <= currentChip.yi_ && currentChip.yi_ < other.y_ + this.apdat_.terminalChips_[other.id_].Length && x <
								this.apdat_.terminalChips_[other.id_][currentChip.yi_ - other.y_].Length) {
								MapChip otherChip = this.apdat_.terminalChips_[other.id_][currentChip.yi_ - other.y_][x];
								if(otherChip.GetModel().IsQuay() && newModel.IsQuay()) {
									int quayMargine = Port.QUAY_MARG[newFrame][otherChip.GetFrame()];
									if(quayMargine != -1) {
										newFrame = quayMargine;
									}
								}
								else if(!otherChip.GetModel().IsQuay() || (newModel.IsQuay()) || newModel.IsSea()) {
									newModel = otherChip.GetModel();
									newFrame = otherChip.GetFrame();
								}
							}
						}
					}

					// Smoke is spawned only when a non-sea, non-quay model is replaced; a
					// same-model cell just gets its frame updated.
					if(newModel.id_ != currentChip.GetModelId()) {
						ChipModel oldModel = currentChip.GetModel();
						if(!oldModel.IsSea() && !oldModel.IsQuay()) {
							int[] pos = this.apdat_.GetCellPosition(terminal.x_ + x, terminal.y_ + i, null);
							this.apdat_.destructSmokes_.AddElement(new int[] {
								pos[0],
								pos[1],
								0
							});
						}

						this.SetMapChipModelId(currentChip, newModel.id_, newFrame);
					}
					else {
						currentChip.SetFrame(newFrame);
					}

					currentChip.buildWait_ = 0;
				}
			}

			this.apdat_.PlaySe(7);
			this.ClearNodeCache();
		}

		public void Destruct(MapChip chip) {
			// For model 57 the kairo_ flag is cleared on all four orthogonal neighbors.
			if(chip.GetModelId() == 57) {
				this.apdat_.port_.chips_[chip.yi_ + 1][chip.xi_].kairo_ = false;
				this.apdat_.port_.chips_[chip.yi_ - 1][chip.xi_].kairo_ = false;
				this.apdat_.port_.chips_[chip.yi_][chip.xi_ - 1].kairo_ = false;
				this.apdat_.port_.chips_[chip.yi_][chip.xi_ + 1].kairo_ = false;
			}

			for(int i = this.apdat_.port_.workers_.Size() - 1; i >= 0; --i) {
				Worker worker = (Worker)this.apdat_.port_.workers_.ElementAt(i);
				if(worker.workshop_ == chip) {
					this.apdat_.ThrowItems(worker.x_, worker.y_ - 20, worker.stocks_, worker);
					this.apdat_.port_.workers_.RemoveElementAt(i);
				}
			}

			int[] pos = this.apdat_.GetCellPosition(chip.xi_, chip.yi_, null);
			this.apdat_.destructSmokes_.AddElement(new int[] {
				pos[0],
				pos[1],
				0
			});
			if(chip.GetModelId() == 17) {
				AppData.GetInstance().save_.ints[7]++;
			}

			// Removing a material store lowers capacity by its own stock max; any stock of
			// material items 0–4 above the new capacity is thrown out item by item, reducing the
			// excess by each amount dropped.
			if(chip.GetModel().IsMaterialStore()) {
				int storeMax = this.apdat_.GetMaterialStockMax() - chip.GetModel().GetStockMax();
				int over = this.apdat_.GetStockTotal(0, 4);
				over -= storeMax;
				if(over > 0) {
					for(int i = 0; i < 5; i++) {
						int num = AppData.ClampMax(over, this.apdat_.GetStock(i));
						if(num <= 0) {
							continue;
						}

						this.apdat_.materialStocks_[i] -= num;
						this.apdat_.ThrowItems(pos[0], pos[1], new int[][] {
							new int[] {
								i,
								num
							}
						}, null);
						over -= num;
					}
				}
			}

			// The chip's own stock is dropped before it is turned into model 2 frame 1.
			if(chip.GetStockTotalNum() > 0) {
				this.apdat_.ThrowItems(pos[0], pos[1], chip.GetStocks(), null);
			}

			this.SetMapChipModelId(chip, 2, 1);
			this.apdat_.PlaySe(7);
			this.ClearNodeCache();
		}

		public Terminal SearchTerminal(int terminalId) {
			for(int i = 0; i < this.terminals_.Size(); ++i) {
				Terminal terminal = (Terminal)this.terminals_.ElementAt(i);
				if(terminal.id_ == terminalId) {
					return terminal;
				}
			}

			return null;
		}

		public Worker GetWorker(MapChip workshop) {
			return workshop.worker_;
		}

		/// <summary>
		/// Returns the store list linked to (xi, yi), computed once through AdjustLinkedMapChip and
		/// then served from the per-cell cache until ClearNodeCache.
		/// </summary>
		public MapChip[] GetLinkedStores(Port.Node[][] nodeMap, bool isMaterial, int xi, int yi) {
			MapChip[][][] cache = null;
			if(isMaterial) {
				cache = this.linkedCommodityStoresCache_;
			}
			else {
				cache = this.linkedMaterialStoresCache_;
			}

			if(cache[yi][xi] != null) {
				return cache[yi][xi];
			}

			Vector stores = null;
			if(isMaterial) {
				stores = this.apdat_.port_.GetMaterialStores();
			}
			else {
				stores = this.apdat_.port_.GetCommodityStores();
			}

			cache[yi][xi] = this.apdat_.AdjustLinkedMapChip(this.apdat_.MapChipVectorToArray(stores), xi, yi, nodeMap);
			return cache[yi][xi];
		}

		/// <summary>
		/// Write order: entry point, height, width, every chip row-major, wait ships, terminals,
		/// workers. Deserialize must read in exactly this order; the view rectangle and extChips_
		/// come from LoadMap instead.
		/// </summary>
		public void Serialize(OutputStream os) {
			kairo.unity.util.StreamUtil.WriteInt(os, this.entryPointX_);
			kairo.unity.util.StreamUtil.WriteInt(os, this.entryPointY_);
			kairo.unity.util.StreamUtil.WriteInt(os, this.GetHeightNum());
			kairo.unity.util.StreamUtil.WriteInt(os, this.GetWidthNum());
			for(int y = 0; y < this.chips_.Length; y = y + 1) {
				for(int x = 0; x < this.chips_[y].Length; x = x + 1) {
					this.chips_[y][x].Serialize(os);
				}
			}

			kairo.unity.util.StreamUtil.WriteInt(os, this.waitShips_.Length);
			for(int i = 0; i < this.waitShips_.Length; i++) {
				if(this.waitShips_[i] == null) {
					kairo.unity.util.StreamUtil.WriteInt(os, -1);
				}
				else {
					// Each waiting ship is stored as its index in apdat_.ships_, or -1 for an
					// empty slot.
					kairo.unity.util.StreamUtil.WriteInt(os, this.apdat_.ships_.IndexOf(this.waitShips_[i]));
				}
			}

			kairo.unity.util.StreamUtil.WriteInt(os, this.terminals_.Size());
			for(int i = 0; i < this.terminals_.Size(); i = i + 1) {
				Terminal terminal = (Terminal)this.terminals_.ElementAt(i);
				terminal.Serialize(os);
			}

			kairo.unity.util.StreamUtil.WriteInt(os, this.workers_.Size());
			for(int i = 0; i < this.workers_.Size(); i = i + 1) {
				((Worker)this.workers_.ElementAt(i)).Serialize(os);
			}
		}

		public void Deserialize(InputStream stream) {
			this.entryPointX_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			this.entryPointY_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			int height = kairo.unity.util.StreamUtil.ReadInt(stream);
			int width = kairo.unity.util.StreamUtil.ReadInt(stream);
			this.chips_ = JTool.MakeArray<MapChip[][]>(new int[] {
				height,
				width
			});
			for(int y = 0; y < this.chips_.Length; y = y + 1) {
				for(int x = 0; x < this.chips_[y].Length; x = x + 1) {
					this.chips_[y][x] = new MapChip(x, y);
					this.chips_[y][x].Deserialize(stream);
				}
			}

			this.waitShips_ = new Ship[kairo.unity.util.StreamUtil.ReadInt(stream)];
			for(int i = 0; i < this.waitShips_.Length; i++) {
				int shipIndex = kairo.unity.util.StreamUtil.ReadInt(stream);
				if(shipIndex == -1) {
					continue;
				}

				// Ship indexes resolve against apdat_.ships_, so that list must already be loaded
				// before this runs.
				this.waitShips_[i] = (Ship)this.apdat_.ships_.ElementAt(shipIndex);
			}

			this.terminals_.RemoveAllElements();
			int count = kairo.unity.util.StreamUtil.ReadInt(stream);
			for(int i = 0; i < count; i = i + 1) {
				Terminal terminal = new Terminal();
				terminal.Deserialize(stream);
				this.terminals_.AddElement(terminal);
			}

			this.workers_.RemoveAllElements();
			count = kairo.unity.util.StreamUtil.ReadInt(stream);
			for(int i = 0; i < count; i = i + 1) {
				Worker worker = new Worker();
				worker.Deserialize(stream);
				this.workers_.AddElement(worker);
			}

			// DeserializeFinal runs only after every chip exists, then Setup rebuilds the indexes
			// and caches from the restored grid.
			for(int i = 0; i < this.chips_.Length; ++i) {
				for(int x = 0; x < this.chips_[i].Length; x++) {
					this.chips_[i][x].DeserializeFinal();
				}
			}

			this.Setup();
		}

		/// <summary>
		/// True as soon as any model-39 chip without freeUpkeep_ is found.
		/// </summary>
		public bool CheckBuildFoodChip() {
			for(int i = 0; i < this.chips_.Length; ++i) {
				for(int x = 0; x < this.chips_[i].Length; x++) {
					MapChip chip = this.chips_[i][x];
					ChipModel model = chip.GetModel();
					if(model.id_ == 39 && !chip.freeUpkeep_) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// One cell of the pathfinding grid: cost_ is int.MaxValue until reached, from_ points to
		/// the previous node on the best route, and fix_ is set once the node is popped.
		/// </summary>
		public class Node {
			/// <summary>
			/// sbyte coordinates limit the grid to 127 cells per axis; the fixed 17×22 search grid
			/// fits.
			/// </summary>
			public sbyte x_;
			public sbyte y_;
			public int cost_;
			public Port.Node from_;
			public bool fix_;

			public Node(sbyte x, sbyte y) {
				this.x_ = x;
				this.y_ = y;
				this.Init();
			}

			public void Init() {
				this.cost_ = int.MaxValue;
				this.from_ = null;
				this.fix_ = false;
			}

			/// <summary>
			/// Writes only position and cost; from_ and fix_ are not saved.
			/// </summary>
			public void Serialize(OutputStream os) {
				kairo.unity.util.StreamUtil.WriteInt(os, this.x_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.y_);
				kairo.unity.util.StreamUtil.WriteInt(os, this.cost_);
			}

			public void Deserialize(InputStream stream) {
				this.x_ = (sbyte)kairo.unity.util.StreamUtil.ReadInt(stream);
				this.y_ = (sbyte)kairo.unity.util.StreamUtil.ReadInt(stream);
				this.cost_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			}
		}
	}
}
