/*
 * Represents one cell of an isometric port grid, holding its ChipModel, animation frame, build
 * countdown, optional stock, assigned worker and per-funnel smoke frames. Update runs once per
 * tick to advance construction, the speech-bubble timer and the smoke animation, and it calls
 * BuildEnd when construction finishes. The stock array is created only when needed and dropped
 * again when it is empty, unless the model is a store or garbage box. Serialization writes fixed
 * fields followed by model-dependent ones. The worker is saved as an index into the port's worker
 * list and is resolved only in DeserializeFinal, once that list has been rebuilt.
 */
using kairo.unity;
using main;

using System;
using java.lang;
using java.util;
using java.io;


namespace game {
	public class MapChip {
	    /// <summary>
	    /// Cached from AppData when the first chip is constructed and shared by every chip
	    /// afterwards.
	    /// </summary>
	    private static AppData apdat_;
	    private static ChipModel[] chipModels_;
	    private ChipModel model_;
	    private int frame_;
	    public int buildWait_;
	    public int buildMaxWait_;
	    public int xi_;
	    public int yi_;
	    public int drawX_;
	    public int drawY_;
	    public bool freeUpkeep_;
	    public bool redraw_;
	    public Worker worker_;
	    /// <summary>
	    /// Worker index read during Deserialize and held until DeserializeFinal can look it up; -1
	    /// means no worker.
	    /// </summary>
	    private int deseWorkerIndex_;
	    public bool kairo_;
	    public int plantItem_;
	    public int plantNorma_;
	
	    // 煙など生存している突起物のアニメーションフレームを格納する
	    private int[] smokeFrame_;
	
	    private int worktime_;
	
	    public int[] stocks_;
	    public int fukidashiTime_;
	    public int fukidashiNo_;
	
	    public MapChip(int xi, int yi) {
	        if(apdat_ == null) {
	            apdat_ = AppData.GetInstance();
	            chipModels_ = apdat_.chipModels_;
	        }
	
	        xi_ = xi;
	        yi_ = yi;
	        // Isometric projection: xi=2, yi=1 gives drawX = -30 + 60 = 30 and drawY = 15 + 30 =
	        // 45.
	        drawX_ = -(yi * 30) + xi * 30;
	        drawY_ = yi * 15 + xi * 15;
	    }
	
	    public int GetBuildFrame() {
	        // Converts build progress to a percentage and divides by 34, so the stage is 0, 1 or
	        // 2. For example, max 90 and wait 30 give 60*100/90 = 66, then 66/34 = 1.
	        // buildMaxWait_ must be nonzero.
	        int f = (buildMaxWait_ - buildWait_) * 100 / buildMaxWait_ / 34;
	        if(f > 2) {
	            f = 2;
	        }
	        return f;
	    }
	
	    public void Update() {
	        // 建設中
	        if(buildWait_ > 0) {
	            // The stage is taken before the decrement so a redraw is requested only when the
	            // stage actually changes. Reaching zero calls BuildEnd instead of flagging a
	            // redraw.
	            int bf = GetBuildFrame();
	            buildWait_--;
	            if(buildWait_ == 0) {
	                BuildEnd();
	            } else if(bf != GetBuildFrame()) {
	                redraw_ = true;
	            }
	        }
	
	        // ふきだし 秒数管理
	        if(fukidashiNo_!=-1) {
	            // fukidashiNo_ of -1 means no bubble is shown; the bubble is cleared once its
	            // timer reaches zero.
	            if(--fukidashiTime_ <= 0) {
	                fukidashiNo_ = -1;
	            }
	        }
	
	        // 煙あったら
	        int funnelNum = GetModel().GetFunnelNum();
	        for(int fi=0; fi<funnelNum; fi++) {
	            int smokeFrame = GetSmokeFrame(fi);
	            // A smoke frame of -1 means that funnel is idle. Active frames advance each tick
	            // until they reach the animation's frame count, then return to -1.
	            if(smokeFrame!=-1) {
	                smokeFrame++;
	                if(smokeFrame>=apdat_.frmGame_.resPort_.seb[8].GetMaxFrame()) {
	                    smokeFrame = -1;
	                }
	                SetSmokeFrame(fi, smokeFrame);
	            }
	        }
	    }
	
	    public ChipModel GetModel() {
	        return model_;
	    }
	
	    public int GetModelId() {
	        return model_.id_;
	    }
	
	    public void SetModelId(int id) {
	        // Keeps the current frame while switching the model.
	        SetModelId(id, frame_);
	    }
	
	    /// <summary>
	    /// Resets all per-model state: upkeep exemption, bubble, work time and plant assignment. It
	    /// also rebuilds the smoke array to match the new model's funnel count, so smoke indices
	    /// from the old model are invalid afterwards.
	    /// </summary>
	    public void SetModelId(int id, int frame) {
	        model_ = apdat_.chipModels_[id];
	        frame_ = frame;
	        freeUpkeep_ = false;
	        fukidashiNo_ = -1;
	
	        worktime_ = 0;
	
	        plantItem_ = -1;
	        plantNorma_ = 0;
	
	        // チップに備わった煙数の配列を作成
	        int funnelNum = model_.GetFunnelNum();
	        smokeFrame_ = new int[funnelNum];
	        for(int fi=0; fi<smokeFrame_.Length; fi++) {
	            smokeFrame_[fi] = -1;
	        }
	
	        OptimizeStock();
	    }
	
	    public int GetWorkTime() {
	        return worktime_;
	    }
	
	    public void SetWorkTime(int time) {
	        worktime_ = time;
	    }
	
	    public int GetSmokeFrame(int no) {
	        return smokeFrame_[no];
	    }
	
	    public void SetSmokeFrame(int no, int frame) {
	        smokeFrame_[no] = frame;
	    }
	
	    public int GetFrame() {
	        return frame_;
	    }
	
	    public void SetFrame(int frame) {
	        if(frame_ != frame) {
	            redraw_ = true;
	        }
	        frame_ = frame;
	    }
	
	    /// <summary>
	    /// Allocates the array on first use, with one counter per item id.
	    /// </summary>
	    public int[] GetStocks() {
	        if(stocks_ == null) {
	            stocks_ = new int[apdat_.items_.Length];
	        }
	        return stocks_;
	    }
	
	    /// <summary>
	    /// A chip without a stock array reports 0 for every item, without allocating one.
	    /// </summary>
	    public int GetStock(int itemId) {
	        if(stocks_ != null) {
	            return stocks_[itemId];
	        }
	        return 0;
	    }
	
	    public int GetStockTotalNum() {
	        int total = 0;
	        if(stocks_ == null) {
	            return total;
	        }
	        int[] stocks = GetStocks();
	        for(int i = 0; i < stocks.Length; i++) {
	            total += stocks[i];
	        }
	        return total;
	    }
	
	    public int GetRestStock() {
	        return GetModel().GetStockMax() - GetStockTotalNum();
	    }
	
	    /// <summary>
	    /// Returns the stock of one item minus the amounts that other workers in the picking state
	    /// have claimed from this chip. For example, a stock of 10 with one worker picking 4 gives
	    /// 6. Passing the asking worker as exclude keeps its own claim out of the count.
	    /// </summary>
	    public int GetStockReserved(int itemId, Worker exclude) {
	        int n = 0;
	        if(stocks_ != null) {
	            n = stocks_[itemId];
	        }
	        if(n == 0) {
	            return 0;
	        }
	        Vector workers = apdat_.port_.workers_;
	        for(int i = 0; i < workers.Size(); i++) {
	            Worker w = (Worker) workers.ElementAt(i);
	            if(exclude == w) {
	                continue;
	            }
	            if(w.state_ == Worker.STATE_PICK_CHIP && w.pickChip_ == this) {
	                for(int k = 0; k < w.pickItems_.Length; k++) {
	                    if(w.pickItems_[k][0] == itemId) {
	                        n -= w.pickItems_[k][1];
	                    }
	                }
	            }
	        }
	        return n;
	    }
	
	    /// <summary>
	    /// Free capacity minus every item amount headed here, from workers putting into this chip
	    /// or picking with this chip as their workshop. All item ids are summed together.
	    /// </summary>
	    public int GetRestStockReserved(Worker exclude) {
	        int n = GetModel().GetStockMax() - GetStockTotalNum();
	        Vector workers = apdat_.port_.workers_;
	        for(int i = 0; i < workers.Size(); i++) {
	            Worker w = (Worker) workers.ElementAt(i);
	            if(exclude == w) {
	                continue;
	            }
	            if((w.state_ == Worker.STATE_PUT_CHIP && w.putChip_ == this)
	                || (w.state_ == Worker.STATE_PICK_CHIP && w.workshop_ == this)) {
	                int[][] items = (w.state_ == Worker.STATE_PUT_CHIP) ? w.putItems_ : w.pickItems_;
	                for(int k = 0; k < items.Length; k++) {
	                    n -= items[k][1];
	                }
	            }
	        }
	        return n;
	    }
	
	    public int GetDestructCost() {
	        int c = GetModel().destructCost_;
	        // Model 17 scales its cost by one plus a saved counter, so a base of 100 with a
	        // counter of 2 gives 300.
	        if(GetModelId() == 17) {
	            c += c * apdat_.save_.ints[7];
	        }
	        return c;
	    }
	
	    /// <summary>
	    /// Returns true only when an empty stock array was released. Store and garbage-box models
	    /// always keep their array, even when it is empty.
	    /// </summary>
	    public bool OptimizeStock() {
	        if(stocks_ == null) {
	            return false;
	        }
	        if(GetModel().IsMaterialStore() || GetModel().IsCommodityStore() || GetModel().IsGarbageBox()) {
	            return false;
	        }
	        if(GetStockTotalNum() != 0) {
	            return false;
	        }
	        stocks_ = null;
	        return true;
	    }
	
	    public void BuildEnd() {
	        if(GetModel().IsWorkshop()) {
	            apdat_.port_.AddWorker(this);
	        }
	        apdat_.offscreenCamX_ = int.MaxValue;
	        if(GetModelId() == 57) {
	            // Marks the four orthogonal neighbours, so a chip with model 57 must not sit on
	            // the grid's outer edge.
	            apdat_.port_.chips_[yi_ + 1][xi_].kairo_ = true;
	            apdat_.port_.chips_[yi_ - 1][xi_].kairo_ = true;
	            apdat_.port_.chips_[yi_][xi_ - 1].kairo_ = true;
	            apdat_.port_.chips_[yi_][xi_ + 1].kairo_ = true;
	        }
	    }
	
	    public int GetUpkeep() {
	        if(freeUpkeep_) {
	            return 0;
	        }
	        return GetModel().upkeep_;
	    }
	
	    public void Serialize(OutputStream os) {
	        ChipModel m = GetModel();
	
	        // Runs first so an empty, releasable stock is saved as the absent flag 0 rather than
	        // as a zero-filled array.
	        OptimizeStock();
	
	        // The model id and frame are stored as single signed bytes, so both must fit in that
	        // range to round-trip.
	        kairo.unity.util.StreamUtil.WriteByte(os, (sbyte) model_.id_);
	        kairo.unity.util.StreamUtil.WriteByte(os, (sbyte) frame_);
	        kairo.unity.util.StreamUtil.WriteInt(os, buildWait_);
	        kairo.unity.util.StreamUtil.WriteInt(os, buildMaxWait_);
	        kairo.unity.util.StreamUtil.WriteByte(os, (sbyte) (freeUpkeep_ ? 1 : 0));
	        // An unassigned worker is not in the list, so IndexOf stores -1, which
	        // DeserializeFinal treats as no worker.
	        kairo.unity.util.StreamUtil.WriteInt(os, apdat_.port_.workers_.IndexOf(worker_));
	        kairo.unity.util.StreamUtil.WriteByte(os, (sbyte) (kairo_ ? 1 : 0));
	        if(stocks_ == null) {
	            kairo.unity.util.StreamUtil.WriteByte(os, 0);
	        } else {
	            kairo.unity.util.StreamUtil.WriteByte(os, 1);
	            apdat_.SerializeStock(os, stocks_);
	        }
	        // These model-dependent fields must appear in the same order in Deserialize. A plant
	        // adds its work time, plant item and norma after the stock.
	        if(m.IsLaboratory()) {
	            kairo.unity.util.StreamUtil.WriteInt(os, GetWorkTime());
	        }
	        if(m.IsPlant()) {
	            kairo.unity.util.StreamUtil.WriteInt(os, GetWorkTime());
	            kairo.unity.util.StreamUtil.WriteInt(os, plantItem_);
	            kairo.unity.util.StreamUtil.WriteInt(os, plantNorma_);
	        }
	        if(m.IsProductiveArea()) {
	            kairo.unity.util.StreamUtil.WriteInt(os, GetWorkTime());
	        }
	    }
	
	    public void Deserialize(InputStream stream) {
	        int model = kairo.unity.util.StreamUtil.ReadByte(stream);
	        frame_ = kairo.unity.util.StreamUtil.ReadByte(stream);
	        buildWait_ = kairo.unity.util.StreamUtil.ReadInt(stream);
	        buildMaxWait_ = kairo.unity.util.StreamUtil.ReadInt(stream);
	        // SetModelId is applied before the remaining fields are read because it resets work
	        // time, plant data and smoke frames; the later reads then restore the saved values.
	        SetModelId(model, frame_);
	        freeUpkeep_ = kairo.unity.util.StreamUtil.ReadByte(stream) == 1;
	        deseWorkerIndex_ = kairo.unity.util.StreamUtil.ReadInt(stream);
	        kairo_ = kairo.unity.util.StreamUtil.ReadByte(stream) == 1;
	        sbyte valid = kairo.unity.util.StreamUtil.ReadByte(stream);
	        if(valid == 0) {
	            stocks_ = null;
	        } else {
	            stocks_ = new int[apdat_.items_.Length];
	            apdat_.DeserializeStock(stream, stocks_);
	        }
	        ChipModel m = GetModel();
	        if(m.IsLaboratory()) {
	            SetWorkTime(kairo.unity.util.StreamUtil.ReadInt(stream));
	        }
	        if(m.IsPlant()) {
	            SetWorkTime(kairo.unity.util.StreamUtil.ReadInt(stream));
	            plantItem_ = kairo.unity.util.StreamUtil.ReadInt(stream);
	            plantNorma_ = kairo.unity.util.StreamUtil.ReadInt(stream);
	        }
	        if(m.IsProductiveArea()) {
	            SetWorkTime(kairo.unity.util.StreamUtil.ReadInt(stream));
	        }
	    }
	
	    /// <summary>
	    /// Must be called after every worker has been loaded into the port's worker list, since the
	    /// saved index is resolved against that list.
	    /// </summary>
	    public void DeserializeFinal() {
	        worker_ = null;
	        if(deseWorkerIndex_ != -1) {
	            worker_ = (Worker) apdat_.port_.workers_.ElementAt(deseWorkerIndex_);
	        }
	    }
	}
}
