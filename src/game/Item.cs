/*
 * Builds one item definition from a tab-separated record whose columns are read strictly in order,
 * covering basic data, research and plant costs, find terms, consumption and demand formulas and
 * an affinity table. Per-item demand and product lists are filled separately from comma-separated
 * strings. The discovery state and the new flag are the only values written to and read from a
 * save stream, so everything else must be reloaded from the source records.
 */
using kairo.unity;
using kairo.unity.util;
using main;
using java.io;






using System;
using java.lang;



namespace game {
	public class Item {
	    public const int TYPE_MATERIAL = 0;
	    public const int TYPE_RESEARCH = 1;
	    public const int TYPE_INDUSTRY = 2;
	    public const int TYPE_FUEL = 3;
	    public const int TYPE_END = 4;
	
	    public const int FINDTERM_ITEM = 0;
	    public const int FINDTERM_COUNTRY = 1;
	    public const int FINDTERM_PLANT_ITEM = 2;
	    public const int FINDTERM_BUILD = 3;
	    public const int FINDTERM_MONEY = 4;
	    public const int FINDTERM_NUM_COUNTRY = 5;
	
	    public const int FLAG_FOOD = 1;
	
	    public int id_;
	    public string name_;
	    public int key_;
	    public int type_;
	    public int category_;
	    public int price_;
	    public int icon_;
	    public string explain_;
	    public int flag_;
	
	    public int researchFunds_;
	    public int researchTime_;
	
	    public int[] plantMaterials_;
	    public int plantTime_;
	
	    public int[][] findTerms_;
	    public int[][] findScript_;
	
	    public int manpower_;
	    public int drunk_;
	    public int sweets_;
	    public int outdoor_;
	    public int fat_;
	
	    public int[][] consumeFormula_;
	    public int haveTermWeek_;
	    public int[][] demandFormula_;
	    public int[] countryDemands_;
	    public bool[] affinityTable_;
	
	    public int[] products_;
	    public int[] demands_;
	
	    public int mainMaterial_;
	
	    /// <summary>
	    /// A new item starts undiscovered and not marked new; all parsed fields stay at their
	    /// defaults until Load runs.
	    /// </summary>
	    public Item(int id) {
	        id_ = id;
	
	        state_ = Item.STATE_UNFINDED;
	        new_ = false;
	    }
	
	    public Item(int id, string src) :
	        this(id) {
	        Load(src);
	    }
	
	    /// <summary>
	    /// Each column is consumed through the running index i, so inserting or removing a read
	    /// shifts every later field. A record with fewer columns than the reads expect fails with
	    /// an out-of-range index.
	    /// </summary>
	    public void Load(string src) {
	        AppData apdat = AppData.GetInstance();
	
	        int i = 0;
	        int j = 0;
	
	        string[] ss;
	        string s;
	
	        string[] ss2 = StringUtil.Split(src, "\t");
	        name_ = ss2[i++];
	        key_ = JInteger.ParseInt(ss2[i++]);
	        type_ = JInteger.ParseInt(ss2[i++]);
	        category_ = JInteger.ParseInt(ss2[i++]);
	        icon_ = JInteger.ParseInt(ss2[i++]);
	        price_ = JInteger.ParseInt(ss2[i++]);
	        explain_ = ss2[i++];
	        flag_ = JInteger.ParseInt(ss2[i++]);
	
	        researchFunds_ = JInteger.ParseInt(ss2[i++]);
	        researchTime_ = JInteger.ParseInt(ss2[i++]);
	
	        // Plant materials always take exactly five consecutive columns, however many materials
	        // are actually used.
	        plantMaterials_ = new int[5];
	        for(j = 0; j < plantMaterials_.Length; j++) {
	            plantMaterials_[j] = JInteger.ParseInt(ss2[i++]);
	        }
	        plantTime_ = JInteger.ParseInt(ss2[i++]);
	
	        // Each colon-separated group becomes one row of comma-separated integers, so the rows
	        // can differ in length.
	        ss = StringUtil.Split(ss2[i++], ":", true);
	        findTerms_ = new int[ss.Length][];
	        for(j = 0; j < findTerms_.Length; j++) {
	            string[] ss3 = StringUtil.Split(ss[j], ",");
	            findTerms_[j] = new int[ss3.Length];
	            for(int k = 0; k < findTerms_[j].Length; k++) {
	                findTerms_[j][k] = JInteger.ParseInt(ss3[k]);
	            }
	        }
	
	        findScript_ = AppData.ReadScript(ss2[i++]);
	
	        manpower_ = JInteger.ParseInt(ss2[i++]);
	        drunk_ = JInteger.ParseInt(ss2[i++]);
	        sweets_ = JInteger.ParseInt(ss2[i++]);
	        outdoor_ = JInteger.ParseInt(ss2[i++]);
	        fat_ = JInteger.ParseInt(ss2[i++]);
	
	        s = ss2[i++];
	        // An empty column leaves both consumeFormula_ and haveTermWeek_ at their defaults. A
	        // leading "@" stores the number after it in haveTermWeek_ and skips the formula, so
	        // "@4" gives 4 and a null consumeFormula_.
	        if(StringEx.Length(s) > 0) {
	            if(s.StartsWith("@")) {
	                haveTermWeek_= JInteger.ParseInt(StringEx.SubstringJ(s, 1));
	            } else {
	                consumeFormula_ = apdat.ParseFormula(StringUtil.Split(s, ","));
	            }
	        }
	        s = ss2[i++];
	        if(StringEx.Length(s) > 0) {
	            demandFormula_ = apdat.ParseFormula(StringUtil.Split(s, ","));
	        }
	        ss = StringUtil.Split(ss2[i++], ",");
	        countryDemands_ = new int[ss.Length];
	        for(j = 0; j < countryDemands_.Length; j++) {
	            countryDemands_[j] = JInteger.ParseInt(ss[j]);
	        }
	
	        s = ss2[i++];
	        // Each character maps to one entry, and only '1' counts as true, so "1012" gives true,
	        // false, true, false.
	        affinityTable_ = new bool[StringEx.Length(s)];
	        for(j = 0; j < affinityTable_.Length; j++) {
	            affinityTable_[j] = StringEx.CharAt(s, j) == '1';
	        }
	
	        // Picks the index of the largest plant material amount. Because equal values are
	        // skipped, ties keep the earliest index: {0,3,3,1,0} gives 1, and all zeros gives 0.
	        mainMaterial_ = 0;
	        int mv = -1;
	        for(int k = 0; k < plantMaterials_.Length; k++) {
	            if(mv >= plantMaterials_[k]) {
	                continue;
	            }
	            mainMaterial_ = k;
	            mv = plantMaterials_[k];
	        }
	    }
	
	    public void LoadDemand(string src) {
	        string[] ss = StringUtil.Split(src, ",");
	        demands_ = new int[ss.Length];
	        for(int i = 0; i < demands_.Length; i++) {
	            demands_[i] = JInteger.ParseInt(ss[i]);
	        }
	    }
	
	    public void LoadProduct(string src) {
	        string[] ss = StringUtil.Split(src, ",");
	        products_ = new int[ss.Length];
	        for(int i = 0; i < products_.Length; i++) {
	            products_[i] = JInteger.ParseInt(ss[i]);
	        }
	    }
	
	    /// <summary>
	    /// Material items are exactly those with ids 0 to 4.
	    /// </summary>
	    public bool IsMaterial() {
	        return id_ < 5;
	    }
	
	    /// <summary>
	    /// Integer division rounds down, so a price of 12 sells for 2.
	    /// </summary>
	    public int GetSalePrice() {
	        return price_ / 5;
	    }
	
	    /// <summary>
	    /// new_ is set only on the step from undiscovered to discovered and is never cleared here,
	    /// so setting the discovered state again keeps the flag as it is.
	    /// </summary>
	    public void ChangeState(int state) {
	        if(state_ == Item.STATE_UNFINDED && state == Item.STATE_FINDED) {
	            new_ = true;
	        }
	        state_ = state;
	    }
	
	    /// <summary>
	    /// Must read the same order Serialize writes: the state int, then the new flag.
	    /// </summary>
	    public void Deserialize(InputStream stream) {
	        state_ = StreamUtil.ReadInt(stream);
	        new_ = StreamUtil.ReadBoolean(stream);
	    }
	
	    public void Serialize(OutputStream os) {
	        StreamUtil.WriteInt(os, state_);
	        StreamUtil.WriteBoolean(os, new_);
	    }
	
	    public static int STATE_UNFINDED = 0;
	    public static int STATE_FINDED = 1;
	    public int state_;
	    public bool new_;
	}
}
