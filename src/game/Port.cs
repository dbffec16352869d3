using kairo;
using java.io;
using java.util;
using main;

namespace game {
	public class Port {
		public static readonly int[][] QUAY_MARG = new int[][] {
			new int[] {-1, 9, 4, 8, 4, -1, -1, 4, 8, 9, -1}, new int[] {9, -1, 3, 3, 8, -1, -1, 3, 8, 9, -1},
			new int[] {4, 3, -1, 3, 4, -1, -1, 7, 8, 8, -1}, new int[] {8, -1, -1, -1, 8, -1, -1, -1, 8, 8, -1},
			new int[] {-1, 8, -1, 8, -1, -1, -1, -1, 8, 8, -1}, new int[] {-1, 1, 2, 3, 4, -1, 10, 7, 8, 9, 10},
			new int[] {0, -1, 2, 3, 4, 10, -1, 7, 8, 9, 10}, new int[] {0, -1, -1, 3, 4, -1, -1, 7, 8, 8, -1},
			new int[] {-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}, new int[] {-1, -1, 8, 8, 8, -1, -1, 8, 8, -1, -1},
			new int[] {0, 1, 2, 3, 4, -1, -1, 7, 8, 9, -1}
		};
		private AppData apdat_;
		public MapChip[][] chips_ = new MapChip[0][];
		public MapChip[] extChips_ = new MapChip[0];
		public int entryPointX_;
		public int entryPointY_;
		private kairo.unity.ui.Canvas canvas_;
		public const int STEP_X = 30;
		public const int STEP_Y = 15;
		public const int SIZE_W = 60;
		public const int SIZE_H = 29;
		public int viewX_;
		public int viewY_;
		public int viewW_;
		public int viewH_;
		private Port.Node[][] nodeList_;
		public Vector terminals_ = new Vector();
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
		private Vector[] buildings_;
		private Vector[] modelBuildings;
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

		/// <summary>
		/// map.txt line 0 holds the entry point followed by four view-extent values. Every later
		/// line is one row of "model-frame" cells. Model 16 cells become ship wait positions, one
		/// Ship slot each.
		/// </summary>
		public void LoadMap(kairo.unity.util.JarInflater jar) {
			string[] str = kairo.unity.util.StringUtil.LoadStringArray(jar, "map.txt");
			Vector vector = new Vector();
			string[] strArr = kairo.unity.util.StringUtil.Split(str[0], ",");
			int int3 = java.lang.JInteger.ParseInt(strArr[0]);
			int int4 = java.lang.JInteger.ParseInt(strArr[1]);
			int int5 = java.lang.JInteger.ParseInt(strArr[2]);
			int int6 = java.lang.JInteger.ParseInt(strArr[3]);
			int int7 = java.lang.JInteger.ParseInt(strArr[4]);
			int int8 = java.lang.JInteger.ParseInt(strArr[5]);
			int length = kairo.unity.util.StringUtil.Split(str[1], ",").Length;
			int length2 = str.Length - 1;
			MapChip[][] v9 = JTool.MakeArray<MapChip[][]>(new int[] {
				length2,
				length
			});
			for(int x9 = 0; x9 < v9.Length; x9++) {
				string[] strArr2 = kairo.unity.util.StringUtil.Split(str[x9 + 1], ",");
				for(int i10 = 0; i10 < strArr2.Length; i10++) {
					MapChip mp11 = new MapChip(i10, x9);
					string[] strArr3 = kairo.unity.util.StringUtil.Split(strArr2[i10], "-");
					mp11.SetModelId(java.lang.JInteger.ParseInt(strArr3[0]));
					mp11.SetFrame(java.lang.JInteger.ParseInt(strArr3[1]));
					v9[x9][i10] = mp11;
					if(mp11.GetModelId() == 16) {
						vector.AddElement(mp11);
					}
				}
			}
			chips_ = v9;
			entryPointX_ = int3;
			entryPointY_ = int4;
			// View bounds come from the isometric steps of 30 px across and 15 px down per cell,
			// with a 60x29 tile size.
			int v27 = -(int6 + int8) * 30 + int5 * 30;
			int v26 = v27 + int7 * 30 + int8 * 30 + 60;
			int v24 = int6 * 15 + int5 * 15;
			int v23 = v24 + int7 * 15 + int8 * 15 + 29;
			viewX_ = v27;
			viewY_ = v24 - 29;
			viewW_ = v26 - v27;
			viewH_ = v23 - viewY_;
			waitChips_ = new MapChip[vector.Size()];
			for(int v34 = 0; v34 < waitChips_.Length; v34++) {
				waitChips_[v34] = (MapChip)vector.ElementAt(v34);
			}
			waitShips_ = new Ship[waitChips_.Length];
			this.Setup();
			str = kairo.unity.util.StringUtil.LoadStringArray(jar, "ext.txt");
			v9 = JTool.MakeArray<MapChip[][]>(new int[] {
				str.Length - 1,
				kairo.unity.util.StringUtil.Split(str[1], ",").Length
			});
			for(int x39 = 0; x39 < v9.Length; x39++) {
				string[] v40 = kairo.unity.util.StringUtil.Split(str[x39 + 1], ",");
				for(int v17 = 0; v17 < v40.Length; v17++) {
					MapChip v18 = new MapChip(v17, x39);
					string[] v19 = kairo.unity.util.StringUtil.Split(v40[v17], "-");
					v18.SetModelId(java.lang.JInteger.ParseInt(v19[0]));
					v18.SetFrame(java.lang.JInteger.ParseInt(v19[1]));
					v9[x39][v17] = v18;
				}
			}
			// In ext.txt, model 19 decorations are listed first, then all the others except 0.
			// Both go bottom row first, which sets the drawing order.
			Vector vector1 = new Vector();
			for(int dy = v9.Length - 1; dy >= 0; dy--) {
				for(int i3 = 0; i3 < v9[dy].Length; i3++) {
					int int48 = v9[dy][i3].GetModelId();
					if(int48 == 19) {
						vector1.AddElement(v9[dy][i3]);
					}
				}
			}
			for(int i49 = v9.Length - 1; i49 >= 0; i49--) {
				for(int i5 = 0; i5 < v9[i49].Length; i5++) {
					int v51 = v9[i49][i5].GetModelId();
					if(v51 != 0 && v51 != 19) {
						vector1.AddElement(v9[i49][i5]);
					}
				}
			}
			extChips_ = new MapChip[vector1.Size()];
			for(int v56 = 0; v56 < extChips_.Length; v56++) {
				extChips_[v56] = (MapChip)vector1.ElementAt(v56);
			}
		}

		public void Setup() {
			this.ClearNodeCache();
			this.buildings_ = new Vector[6];
			for(int v1 = 0; v1 < this.buildings_.Length; v1++) {
				this.buildings_[v1] = new Vector();
			}

			// There are 59 model slots, so every model id has to fall below 59.
			this.modelBuildings = new Vector[59];
			for(int v2 = 0; v2 < this.modelBuildings.Length; v2++) {
				this.modelBuildings[v2] = new Vector();
			}

			for(int v4 = 0; v4 < this.chips_.Length; v4++) {
				for(int v3_1 = 0; v3_1 < this.chips_[v4].Length; v3_1++) {
					MapChip v6 = this.chips_[v4][v3_1];
					ChipModel v7 = v6.GetModel();
					for(int v8 = 0; v8 < this.buildings_.Length; v8++) {
						if(this.CheckBuildType(v7, v8)) {
							this.buildings_[v8].AddElement(v6);
						}
					}

					this.modelBuildings[v7.id_].AddElement(v6);
				}
			}
		}

		public int GetWidthNum() {
			return this.chips_.Length <= 0 ? 0 : this.chips_[0].Length;
		}

		public int GetHeightNum() {
			return this.chips_.Length;
		}

		public Worker AddWorker(MapChip workshop) {
			Worker v0 = new Worker();
			v0.SetWorkshop(workshop);
			this.workers_.AddElement(v0);
			workshop.worker_ = v0;
			return v0;
		}

		public MapChip GetTerminalWorkshop(Terminal terminal) {
			if(terminal == null) {
				return null;
			}
			TerminalData terminalData = this.apdat_.terminals_[terminal.id_];
			MapChip[][] v1 = this.apdat_.terminalChips_[terminalData.id_];
			// Only the middle rows and all columns but the last of the terminal template are
			// scanned, the same area GetTerminalFromLocate treats as the terminal.
			for(int v2 = 0; v2 < v1.Length - 2; v2 = v2 + 1) {
				for(int v3 = 0; v3 < v1[0].Length - 1; v3 = v3 + 1) {
					MapChip v4 = this.apdat_.port_.chips_[terminal.y_ + v2 + 1][terminal.x_ + v3];
					if(!v4.GetModel().IsWorkshop()) {
						continue;
					}

					return v4;
				}
			}
			return null;
		}

		public int GetWorkshopWorkers(MapChip workshop) {
			int v1 = workshop.worker_ == null ? 0 : 1;
			return v1;
		}

		public int GetWay(int fromXi, int fromYi, int toXi, int toYi, Vector wayNodes) {
			wayNodes.RemoveAllElements();
			Port.Node[][] nodeList = this.UpdateDijkstra(fromXi, fromYi);
			// When the start is the target or an orthogonal neighbour of it, the way is just the
			// target node, with a cost of 0.
			if(fromXi == toXi && (fromYi == toYi || fromYi == toYi - 1 || fromYi == toYi + 1) || fromYi == toYi &&
				(fromXi == toXi || fromXi == toXi - 1 || fromXi == toXi + 1)) {
				wayNodes.AddElement(nodeList[toYi][toXi]);
				return 0;
			}

			// The target itself may not be walkable, such as a building, so the route ends at
			// whichever orthogonal neighbour of the target is cheapest to arrive at.
			Port.Node near = this.apdat_.port_.GetNearNeighborNode(nodeList, toXi, toYi);
			if(near == null) {
				return int.MaxValue;
			}

			// Walks the from_ links back toward the start and prepends each node, so wayNodes runs
			// from start to target. The start node itself is left out.
			while(near != null && (near.x_ != fromXi || near.y_ != fromYi)) {
				wayNodes.InsertElementAt(near, 0);
				near = near.from_;
			}

			wayNodes.AddElement(nodeList[toYi][toXi]);
			// The returned value adds up each node's accumulated cost_ rather than the per-step
			// costs, so it is a comparison weight and not a path length.
			int v11 = 0;
			for(int v4_1 = 0; v4_1 < wayNodes.Size(); v4_1++) {
				v11 += ((Port.Node)wayNodes.ElementAt(v4_1)).cost_;
			}

			return v11;
		}

		/// <summary>
		/// Runs a uniform-cost search over worker cells starting at (fromXi, fromYi) and caches the
		/// node grid per start cell. Cost is 1 per straight step and 2 per step that turns, so
		/// routes with fewer corners win. The grid is fixed at 17x22 here, not the map size, so
		/// cells outside that area are never searched.
		/// </summary>
		public Port.Node[][] UpdateDijkstra(int fromXi, int fromYi) {
			int widthNum = this.GetWidthNum();
			int heightNum = this.GetHeightNum();
			// These fixed bounds override the map size read above, and the neighbour bounds check
			// below uses them rather than the map's width and height.
			widthNum = 17;
			heightNum = 22;
			// A cached result is returned as is. Any change to walkability has to go through
			// ClearNodeCache, or routes will pass through cells that are no longer walkable.
			if(this.nodeCache_[fromYi][fromXi] != null) {
				return this.nodeCache_[fromYi][fromXi];
			}

			this.nodeList_ = JTool.MakeArray<Port.Node[][]>(new int[] {
				heightNum,
				widthNum
			});
			for(int v2 = 0; v2 < this.nodeList_.Length; v2++) {
				for(int v3 = 0; v3 < this.nodeList_[v2].Length; v3++) {
					this.nodeList_[v2][v3] = new Port.Node(((sbyte)v3), (sbyte)v2);
				}
			}

			// The grid is cached before the search fills it. The cached object is the same array
			// that the loop below goes on to fill.
			this.nodeCache_[fromYi][fromXi] = this.nodeList_;
			Vector v3_1 = new Vector();
			this.nodeList_[fromYi][fromXi].cost_ = 0;
			this.PriorityQueuePush(v3_1, this.nodeList_[fromYi][fromXi]);
			while(v3_1.Size() > 0) {
				Port.Node v2_1 = this.PriorityQueuePop(v3_1);
				MapChip v4 = this.apdat_.GetOnCell(v2_1.x_, v2_1.y_);
				ChipModel v5 = v4.GetModel();
				v2_1.fix_ = true;
				// An unreachable node popped from the queue carries the initial int.MaxValue cost.
				// Every node left after it is unreachable too, so the search stops here.
				if(v2_1.cost_ == 0x7FFFFFFF) {
					break;
				}

				int[][] v6 = new int[][] {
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
				Port.Node[] v7 = new Port.Node[v6.Length];
				for(int v8 = 0; v8 < v6.Length; v8++) {
					int v10 = v4.xi_ + v6[v8][0];
					int v11 = v4.yi_ + v6[v8][1];
					if(v10 < 0 || widthNum <= v10 || v11 < 0 || heightNum <= v11) {
						continue;
					}
					MapChip v12 = this.apdat_.GetOnCell(v10, v11);
					ChipModel v13 = v12.GetModel();
					if(!v13.IsMoveWorkerPossible()) {
						continue;
					}

					// Step cost: the start node's first move adds 1. After that, a move that keeps
					// the direction of from_→node (next = 2*node − from) adds 1, and a turn adds
					// 2. For example, from (3,5) to (4,5), stepping on to (5,5) adds 1 and
					// stepping to (4,6) adds 2.
					int costAdd = v2_1.cost_;
					if(v2_1.from_ == null) {
						++costAdd;
					}
					else {
						// Stepping back onto the predecessor is skipped.
						if(v2_1.from_.x_ == v10 && v2_1.from_.y_ == v11) {
							continue;
						}
						if(v2_1.x_ + v2_1.x_ - v2_1.from_.x_ == v10 && v2_1.y_ + v2_1.y_ - v2_1.from_.y_ == v11) {
							++costAdd;
						}
						else {
							costAdd = costAdd + 2;
						}
					}

					// The <= comparison also lets an equal-cost path replace from_, so the
					// later-found predecessor wins ties. The Contains check keeps a node from
					// being queued twice, but a node whose cost has dropped is not moved to its
					// new place in the queue.
					if(costAdd <= this.nodeList_[v11][v10].cost_) {
						this.nodeList_[v11][v10].from_ = v2_1;
						this.nodeList_[v11][v10].cost_ = costAdd;
						if(!v3_1.Contains(this.nodeList_[v11][v10])) {
							this.PriorityQueuePush(v3_1, this.nodeList_[v11][v10]);
						}
					}
				}
			}
			return this.nodeList_;
		}

		/// <summary>
		/// Keeps the queue sorted by ascending cost through a linear insert. An equal cost goes
		/// after the existing entries, so ties come out in FIFO order.
		/// </summary>
		private void PriorityQueuePush(java.util.Vector queue, Port.Node node) {
			int v0;
			for(v0 = 0; v0 < queue.Size(); v0++) {
				if(node.cost_ < ((Port.Node)queue.ElementAt(v0)).cost_) {
					break;
				}
			}

			queue.InsertElementAt(node, v0);
		}

		private Port.Node PriorityQueuePop(java.util.Vector queue) {
			Port.Node v0 = (Port.Node)queue.FirstElement();
			queue.RemoveElementAt(0);
			return v0;
		}

		public bool IsExistChip(int chipId) {
			return !(this.GetChip(chipId) == null);
		}

		public MapChip GetChip(int chipId) {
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
			return this.buildings_[0];
		}

		public Vector GetPlants() {
			return this.buildings_[1];
		}

		public Vector GetLaboratories() {
			return this.buildings_[2];
		}

		public Vector GetShops() {
			return this.buildings_[3];
		}

		public Vector GetMaterialStores() {
			return this.buildings_[4];
		}

		public Vector GetCommodityStores() {
			return this.buildings_[5];
		}

		private bool CheckBuildType(ChipModel model, int btype) {
			return btype == 0
					? model.IsMaterialStore() || model.IsCommodityStore()
					: (btype == 1
							? model.IsPlant()
							: (btype == 2
									? model.IsLaboratory()
									: (btype == 3 ? model.IsShop() : (btype == 4 ? model.IsMaterialStore() : (btype != 5 ? false : model.IsCommodityStore())))));
		}

		public Terminal GetTerminalFromMapChip(MapChip chip) {
			return chip == null ? null : this.GetTerminalFromLocate(chip.xi_, chip.yi_);
		}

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
		/// Picks the neighbour of (x,y) with the lowest cost once the final step onto (x,y) is
		/// added: +1 if that step keeps the direction, +2 if it turns. If priority is one of the
		/// neighbours, it is returned at once whatever its cost. When every neighbour is
		/// unreachable the result is null, because its int.MaxValue cost is never below the start
		/// value.
		/// </summary>
		public Port.Node GetNearNeighborNode(Port.Node[][] nodeMap, int x, int y, Port.Node priority) {
			int v0 = 0x7FFFFFFF;
			Port.Node v1 = null;
			int[][] v2 = new int[][] {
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
			for(int v3 = 0; v3 < v2.Length; v3++) {
				int v5 = x + v2[v3][0];
				int v6 = y + v2[v3][1];
				if(v6 < 0 || nodeMap.Length <= v6 || v5 < 0 || nodeMap[0].Length <= v5) {
					continue;
				}

				Port.Node v7 = nodeMap[v6][v5];
				if(priority != null && v7 == priority) {
					return priority;
				}

				// Adding to an unreachable node's int.MaxValue wraps around to negative. This only
				// happens when that node has a from_, which an unreachable node never has.
				int v8 = v7.cost_;
				if(v7.from_ != null) {
					if(v7.x_ + v7.x_ - v7.from_.x_ == x && v7.y_ + v7.y_ - v7.from_.y_ == y) {
						++v8;
					}
					else {
						v8 = v8 + 2;
					}
				}

				if(v8 >= v0) {
					continue;
				}

				v0 = v8;
				v1 = v7;
			}
			return v1;
		}

		/// <summary>
		/// Places a building or a terminal. A terminal footprint is laid from row yi−1, and
		/// Terminal.y_ stores yi−1 as well. Returns the workshop chip for a terminal, or the placed
		/// chip otherwise, which can be null if a terminal has no workshop.
		/// </summary>
		public MapChip Build(int buildId, int xi, int yi, bool isTerminal, bool skipConstruction) {
			MapChip v0_1 = null;
			if(isTerminal) {
				MapChip[][] v1_1 = this.apdat_.terminalChips_[buildId];
				for(int v2 = 0; v2 < v1_1.Length; v2++) {
					for(int v3 = 0; v3 < v1_1[v2].Length; v3++) {
						MapChip buildChip = v1_1[v2][v3];
						MapChip currentChip = this.apdat_.port_.chips_[yi + v2 - 1][xi + v3];
						int frame = buildChip.GetFrame();
						// A quay piece over an existing quay merges using QUAY_MARG[current
						// frame][new frame]. A value of -1 means the existing tile is kept. A quay
						// piece over land that is not sea is skipped, and so is every sea piece of
						// the template.
						if(buildChip.GetModel().IsQuay()) {
							if(currentChip.GetModel().IsQuay()) {
								frame = QUAY_MARG[currentChip.GetFrame()][buildChip.GetFrame()];
								if(frame == -1) {
									continue;
								}
								// On plain quay that is not terminal space, the model stays the
								// current chip's own model and only the merged frame is applied.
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

						if (!currentChip.GetModel().IsSeaAnimation())
						{
							var v7_1 = apdat_.terminals_[buildId].buildWait_;
							currentChip.buildMaxWait_ = v7_1;
							currentChip.buildWait_ = v7_1;
						}

						if(skipConstruction) {
							currentChip.buildWait_ = 0;
						}

						if(currentChip.buildWait_ == 0) {
							currentChip.BuildEnd();
						}

						if(currentChip.GetModel().IsWorkshop()) {
							v0_1 = currentChip;
						}
					}
				}

				Terminal v1 = new Terminal(buildId, xi, yi - 1, this.apdat_.terminals_[buildId].buildWait_);
				if(skipConstruction) {
					v1.buildWait_ = 0;
					v1.state_ = 1;
				}

				this.apdat_.port_.terminals_.AddElement(v1);
				// Terminals change walkable cells, so cached routes and linked-store lookups get
				// rebuilt.
				this.ClearNodeCache();
			}
			else {
				ChipModel v2_1 = this.apdat_.chipModels_[buildId];
				MapChip v3_1 = this.apdat_.port_.chips_[yi][xi];
				this.SetMapChipModelId(v3_1, v2_1.id_, v2_1.frame_);
				v3_1.SetFrame(0);
				MapChip currentChip = v3_1;
				var v4_1 = v2_1.buildWait_;
				v3_1.buildMaxWait_ = v4_1;
				currentChip.buildWait_ = v4_1;
				if(skipConstruction) {
					v3_1.buildWait_ = 0;
				}

				if(v3_1.buildWait_ == 0) {
					v3_1.BuildEnd();
				}

				v0_1 = v3_1;
				// Only buildings that can be destroyed flush the route cache. Other placements
				// leave cached routes in place.
				if(v2_1.IsDestructPossible()) {
					this.ClearNodeCache();
				}
			}
			return v0_1;
		}

		/// <summary>
		/// Moves the chip between the per-type and per-model indexes. It has to be called for every
		/// model change, or GetStores, GetChips and similar lists go stale. It also resets
		/// buildWait_, so callers set construction time after calling it.
		/// </summary>
		public void SetMapChipModelId(MapChip chip, int id, int frame) {
			for(int v1 = 0; v1 < this.buildings_.Length; v1++) {
				this.buildings_[v1].RemoveElement(chip);
			}

			this.modelBuildings[chip.GetModelId()].RemoveElement(chip);
			chip.SetModelId(id, frame);
			chip.buildWait_ = 0;
			ChipModel model = chip.GetModel();
			this.modelBuildings[id].AddElement(chip);
			for(int v2 = 0; v2 < this.buildings_.Length; v2++) {
				if(this.CheckBuildType(model, v2)) {
					this.buildings_[v2].AddElement(chip);
				}
			}

			// int.MaxValue serves as a sentinel for the offscreen camera position.
			this.apdat_.offscreenCamX_ = 0x7fffffff;
		}

		public void DestructReady(Terminal terminal) {
			terminal.state_ = 2;
		}

		/// <summary>
		/// Removes a terminal's workers, dropping what they carry, then restores each footprint
		/// cell. Column 0 becomes model 24, frame 2, or model 7 where a quay remains. Other columns
		/// become model 5, frame 0. Overlapping terminals then re-apply their own tiles, and quays
		/// are merged through QUAY_MARG.
		/// </summary>
		public void Destruct(Terminal terminal) {
			for(int i = this.apdat_.port_.workers_.Size() - 1; i >= 0; --i) {
				Worker v2 = (Worker)this.apdat_.port_.workers_.ElementAt(i);
				if(v2.workTerminal_ == terminal) {
					this.apdat_.ThrowItems(v2.x_, v2.y_ - 20, v2.stocks_, v2);
					this.apdat_.port_.workers_.RemoveElementAt(i);
				}
			}

			MapChip[][] v0 = this.apdat_.terminalChips_[terminal.id_];
			for(int i = 0; i < v0.Length; ++i) {
				for(int v2_1 = 0; v2_1 < v0[i].Length; v2_1++) {
					MapChip currentChip = this.apdat_.port_.chips_[i + terminal.y_][v2_1 + terminal.x_];
					ChipModel v4 = currentChip.GetModel();
					ChipModel v5 = this.apdat_.chipModels_[24];
					int v6 = 2;
					if(v2_1 > 0) {
						v5 = this.apdat_.chipModels_[5];
						v6 = 0;
					}

					if(v2_1 == 0 && v4.IsQuay() && !v4.IsTerminalSpace()) {
						v5 = this.apdat_.chipModels_[7];
						v6 = 2;
					}
					else {
						for(int v7 = 0; v7 < this.apdat_.port_.terminals_.Size(); ++v7) {
							Terminal v8 = (Terminal)this.apdat_.port_.terminals_.ElementAt(v7);
							if(v8 == terminal) {
								continue;
							}

							if(v8.y_ <= currentChip.yi_ && currentChip.yi_ < v8.y_ + this.apdat_.terminalChips_[v8.id_].Length && v2_1 <
								this.apdat_.terminalChips_[v8.id_][currentChip.yi_ - v8.y_].Length) {
								MapChip v8_1 = this.apdat_.terminalChips_[v8.id_][currentChip.yi_ - v8.y_][v2_1];
								if(v8_1.GetModel().IsQuay() && v5.IsQuay()) {
									int quayMargine = Port.QUAY_MARG[v6][v8_1.GetFrame()];
									if(quayMargine != -1) {
										v6 = quayMargine;
									}
								}
								else if(!v8_1.GetModel().IsQuay() || (v5.IsQuay()) || v5.IsSea()) {
									v5 = v8_1.GetModel();
									v6 = v8_1.GetFrame();
								}
							}
						}
					}

					if(v5.id_ != currentChip.GetModelId()) {
						ChipModel v8_1 = currentChip.GetModel();
						// Smoke is shown only where a real structure is removed, never for sea or
						// quay.
						if(!v8_1.IsSea() && !v8_1.IsQuay()) {
							int[] v9 = this.apdat_.GetCellPosition(terminal.x_ + v2_1, terminal.y_ + i, null);
							this.apdat_.destructSmokes_.AddElement(new int[] {
								v9[0],
								v9[1],
								0
							});
						}

						this.SetMapChipModelId(currentChip, v5.id_, v6);
					}
					else {
						currentChip.SetFrame(v6);
					}

					currentChip.buildWait_ = 0;
				}
			}

			this.apdat_.PlaySe(7);
			this.ClearNodeCache();
		}

		public void Destruct(MapChip chip) {
			// Model 57 clears the kairo_ flag on its four orthogonal neighbours. This assumes the
			// chip is not on the map edge.
			if(chip.GetModelId() == 57) {
				this.apdat_.port_.chips_[chip.yi_ + 1][chip.xi_].kairo_ = false;
				this.apdat_.port_.chips_[chip.yi_ - 1][chip.xi_].kairo_ = false;
				this.apdat_.port_.chips_[chip.yi_][chip.xi_ - 1].kairo_ = false;
				this.apdat_.port_.chips_[chip.yi_][chip.xi_ + 1].kairo_ = false;
			}

			for(int i = this.apdat_.port_.workers_.Size() - 1; i >= 0; --i) {
				Worker v2 = (Worker)this.apdat_.port_.workers_.ElementAt(i);
				if(v2.workshop_ == chip) {
					this.apdat_.ThrowItems(v2.x_, v2.y_ - 20, v2.stocks_, v2);
					this.apdat_.port_.workers_.RemoveElementAt(i);
				}
			}

			int[] v0 = this.apdat_.GetCellPosition(chip.xi_, chip.yi_, null);
			this.apdat_.destructSmokes_.AddElement(new int[] {
				v0[0],
				v0[1],
				0
			});
			if(chip.GetModelId() == 17) {
				AppData.GetInstance().save_.ints[7]++;
			}

			// When a material store goes, stock above the reduced capacity (current max minus this
			// store's max) is dropped as items, taking from material 0 upward until the overflow
			// is used up.
			if(chip.GetModel().IsMaterialStore()) {
				int v1 = this.apdat_.GetMaterialStockMax() - chip.GetModel().GetStockMax();
				int v2 = this.apdat_.GetStockTotal(0, 4);
				v2 -= v1;
				if(v2 > 0) {
					for(int i = 0; i < 5; i++) {
						int v4 = main.AppData.ClampMax(v2, this.apdat_.GetStock(i));
						if(v4 <= 0) {
							continue;
						}

						this.apdat_.materialStocks_[i] -= v4;
						this.apdat_.ThrowItems(v0[0], v0[1], new int[][] {
							new int[] {
								i,
								v4
							}
						}, null);
						v2 -= v4;
					}
				}
			}

			if(chip.GetStockTotalNum() > 0) {
				this.apdat_.ThrowItems(v0[0], v0[1], chip.GetStocks(), null);
			}

			this.SetMapChipModelId(chip, 2, 1);
			this.apdat_.PlaySe(7);
			this.ClearNodeCache();
		}

		public Terminal SearchTerminal(int terminalId) {
			for(int i = 0; i < this.terminals_.Size(); ++i) {
				Terminal v1 = (Terminal)this.terminals_.ElementAt(i);
				if(v1.id_ == terminalId) {
					return v1;
				}
			}

			return null;
		}

		public Worker GetWorker(MapChip workshop) {
			return workshop.worker_;
		}

		/// <summary>
		/// The material flag selects the cache field named for commodities, and the reverse. Each
		/// cache is always used with one kind of store list, so the results stay consistent.
		/// </summary>
		public MapChip[] GetLinkedStores(Port.Node[][] nodeMap, bool isMaterial, int xi, int yi) {
			MapChip[][][] v0 = null;
			if(isMaterial) {
				v0 = this.linkedCommodityStoresCache_;
			}
			else {
				v0 = this.linkedMaterialStoresCache_;
			}

			if(v0[yi][xi] != null) {
				return v0[yi][xi];
			}

			Vector v1 = null;
			if(isMaterial) {
				v1 = this.apdat_.port_.GetMaterialStores();
			}
			else {
				v1 = this.apdat_.port_.GetCommodityStores();
			}

			v0[yi][xi] = this.apdat_.AdjustLinkedMapChip(this.apdat_.MapChipVectorToArray(v1), xi, yi, nodeMap);
			return v0[yi][xi];
		}

		public void Serialize(OutputStream os) {
			kairo.unity.util.StreamUtil.WriteInt(os, this.entryPointX_);
			kairo.unity.util.StreamUtil.WriteInt(os, this.entryPointY_);
			kairo.unity.util.StreamUtil.WriteInt(os, this.GetHeightNum());
			kairo.unity.util.StreamUtil.WriteInt(os, this.GetWidthNum());
			for(int v1 = 0; v1 < this.chips_.Length; v1 = v1 + 1) {
				for(int v2 = 0; v2 < this.chips_[v1].Length; v2 = v2 + 1) {
					this.chips_[v1][v2].Serialize(os);
				}
			}

			kairo.unity.util.StreamUtil.WriteInt(os, this.waitShips_.Length);
			for(int v1_1 = 0; v1_1 < this.waitShips_.Length; v1_1++) {
				// A value of -1 marks an empty wait slot.
				if(this.waitShips_[v1_1] == null) {
					kairo.unity.util.StreamUtil.WriteInt(os, -1);
				}
				else {
					kairo.unity.util.StreamUtil.WriteInt(os, this.apdat_.ships_.IndexOf(this.waitShips_[v1_1]));
				}
			}

			kairo.unity.util.StreamUtil.WriteInt(os, this.terminals_.Size());
			for(int v1_2 = 0; v1_2 < this.terminals_.Size(); v1_2 = v1_2 + 1) {
				Terminal v2_1 = (Terminal)this.terminals_.ElementAt(v1_2);
				v2_1.Serialize(os);
			}

			kairo.unity.util.StreamUtil.WriteInt(os, this.workers_.Size());
			for(int v1_3 = 0; v1_3 < this.workers_.Size(); v1_3 = v1_3 + 1) {
				((Worker)this.workers_.ElementAt(v1_3)).Serialize(os);
			}
		}

		/// <summary>
		/// Reads fields in exactly the order Serialize writes them. Ships are stored as indexes
		/// into apdat_.ships_, so ships have to be loaded first. DeserializeFinal runs after every
		/// chip exists, and Setup then rebuilds the indexes and caches from the loaded chips.
		/// </summary>
		public void Deserialize(java.io.InputStream stream) {
			this.entryPointX_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			this.entryPointY_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			int v1 = kairo.unity.util.StreamUtil.ReadInt(stream);
			int v2 = kairo.unity.util.StreamUtil.ReadInt(stream);
			this.chips_ = JTool.MakeArray<MapChip[][]>(new int[] {
				v1,
				v2
			});
			for(int v3 = 0; v3 < this.chips_.Length; v3 = v3 + 1) {
				for(int v4 = 0; v4 < this.chips_[v3].Length; v4 = v4 + 1) {
					this.chips_[v3][v4] = new MapChip(v4, v3);
					this.chips_[v3][v4].Deserialize(stream);
				}
			}

			this.waitShips_ = new Ship[kairo.unity.util.StreamUtil.ReadInt(stream)];
			for(int v3_1 = 0; v3_1 < this.waitShips_.Length; v3_1++) {
				int v4_1 = kairo.unity.util.StreamUtil.ReadInt(stream);
				if(v4_1 == -1) {
					continue;
				}

				this.waitShips_[v3_1] = (Ship)this.apdat_.ships_.ElementAt(v4_1);
			}

			this.terminals_.RemoveAllElements();
			int v3_2 = kairo.unity.util.StreamUtil.ReadInt(stream);
			for(int v4_2 = 0; v4_2 < v3_2; v4_2 = v4_2 + 1) {
				Terminal v5 = new Terminal();
				v5.Deserialize(stream);
				this.terminals_.AddElement(v5);
			}

			this.workers_.RemoveAllElements();
			v3_2 = kairo.unity.util.StreamUtil.ReadInt(stream);
			for(int v4_3 = 0; v4_3 < v3_2; v4_3 = v4_3 + 1) {
				Worker v5_1 = new Worker();
				v5_1.Deserialize(stream);
				this.workers_.AddElement(v5_1);
			}

			for(int i = 0; i < this.chips_.Length; ++i) {
				for(int v2_1 = 0; v2_1 < this.chips_[i].Length; v2_1++) {
					this.chips_[i][v2_1].DeserializeFinal();
				}
			}

			this.Setup();
		}

		public bool CheckBuildFoodChip() {
			for(int i = 0; i < this.chips_.Length; ++i) {
				for(int v1 = 0; v1 < this.chips_[i].Length; v1++) {
					MapChip v2 = this.chips_[i][v1];
					ChipModel v3 = v2.GetModel();
					if(v3.id_ == 39 && !v2.freeUpkeep_) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// A search cell. Coordinates are sbyte, so grids are limited to 127 cells on each side. A
		/// cost_ of int.MaxValue means not reached.
		/// </summary>
		public class Node {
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
				this.cost_ = 0x7FFFFFFF;
				this.from_ = null;
				this.fix_ = false;
			}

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
