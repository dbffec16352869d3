using System;
using java.io;
using java.lang;

using kairo.unity.util;

namespace game
{

	/// <summary>
	/// Describes one kind of map chip. Its static attributes are parsed from a tab-separated line,
	/// and a bit field answers the many Is... queries. Its discovery state and "new" mark change at
	/// run time, and Serialize and Deserialize persist only those two values. The rest must be
	/// loaded again from source data.
	/// </summary>
	public class ChipModel : BaseData
	{
		public string name_;
		public int sort_;
		public int sebId_;
		public int frame_;
		public int width_;
		public int height_;
		public int buildWait_;
		public int price_;
		public int upkeep_;
		public int destructCost_;
		public string explain_;
		public int maxStocks;
		public int productionMaterial_;
		public int productionNum_;
		public int backLayer_;
		public int frontLayer_;
		public int depth_;
		public bool new_;
		/// <summary>
		/// Discovery state: STATE_UNFINDED or STATE_FINDED.
		/// </summary>
		public int state_;
		public static int STATE_FINDED = 1;
		public static int STATE_UNFINDED = 0;

		/// <summary>
		/// Single-bit masks tested against the inherited flag_ by the Is... methods. One chip can
		/// combine several of them.
		/// </summary>
		public const int FLAG_SELECT = 1;
		public const int FLAG_SEA_ANIM = 2;
		public const int FLAG_SEA = 4;
		public const int FLAG_ON_BUILD = 8;
		public const int FLAG_SHIP_MOVE = 16;
		public const int FLAG_WORKER_MOVE = 32;
		public const int FLAG_DOCK = 64;
		public const int FLAG_STORE = 128;
		public const int FLAG_TERMINAL_SPACE = 512;
		public const int FLAG_QUAY = 1024;
		public const int FLAG_WORKSHOP = 2048;
		public const int FLAG_OUTDOOR = 4096;
		public const int FLAG_DESTRUCT = 8192;
		public const int FLAG_BUILD = 16384;
		public const int FLAG_LOWEST = 32768;
		public const int FLAG_SHOP = 65536;
		public const int FLAG_PRODUCTION = 131072;
		public const int FLAG_LABORATORY = 262144;
		public const int FLAG_MATERIAL_STORE = 524288;
		public const int FLAG_COMMODITY_STORE = 1048576;
		public const int FLAG_GARBAGE_BOX = 2097152;
		public const int FLAG_PLANT = 4194304;
		
		public ChipModel()
		{
		}

		public ChipModel(int id, string src)
		{
			// Every chip starts undiscovered and unmarked before its data is parsed.
			new_ = false;
			state_ = STATE_UNFINDED;
			Load(id, src);
		}
		
		/// <summary>
		/// Reads fifteen tab-separated columns in a fixed order, ending with the flag bits. A
		/// missing column throws at the array index, and non-numeric text fails in ParseInt.
		/// backLayer_, frontLayer_ and depth_ are not set here.
		/// </summary>
		public void Load(int id, string src)
		{
			id_ = id;
			int c = 0;
			string[] sbuf = StringUtil.Split(src, "\t");
			name_ = sbuf[c++];
			sort_ = JInteger.ParseInt(sbuf[c++]);
			sebId_ = JInteger.ParseInt(sbuf[c++]);
			frame_ = JInteger.ParseInt(sbuf[c++]);
			width_ = JInteger.ParseInt(sbuf[c++]);
			height_ = JInteger.ParseInt(sbuf[c++]);
			buildWait_ = JInteger.ParseInt(sbuf[c++]);
			price_ = JInteger.ParseInt(sbuf[c++]);
			upkeep_ = JInteger.ParseInt(sbuf[c++]);
			destructCost_ = JInteger.ParseInt(sbuf[c++]);
			explain_ = sbuf[c++];
			maxStocks = JInteger.ParseInt(sbuf[c++]);
			productionMaterial_ = JInteger.ParseInt(sbuf[c++]);
			productionNum_ = JInteger.ParseInt(sbuf[c++]);
			flag_ = JInteger.ParseInt(sbuf[c++]);
		}

		public bool IsSelectEnable()
		{
			return BitUtil.Check(flag_, FLAG_SELECT);
		}
		public bool IsSeaAnimation()
		{
			return BitUtil.Check(flag_, FLAG_SEA_ANIM);
		}
		public bool IsSea()
		{
			return BitUtil.Check(flag_, FLAG_SEA);
		}
		public bool IsBuildOnPossible()
		{
			return BitUtil.Check(flag_, FLAG_ON_BUILD);
		}
		public bool IsMoveShipPossible()
		{
			return BitUtil.Check(flag_, FLAG_SHIP_MOVE);
		}
		public bool IsMoveWorkerPossible()
		{
			return BitUtil.Check(flag_, FLAG_WORKER_MOVE);
		}
		public bool IsDock()
		{
			return BitUtil.Check(flag_, FLAG_DOCK);
		}
		/// <summary>
		/// True when either the material-store bit or the commodity-store bit is set.
		/// </summary>
		public bool IsStore()
		{
			return IsMaterialStore() || IsCommodityStore();
		}
		public int GetStockMax()
		{
			return maxStocks;
		}
		public bool IsTerminalSpace()
		{
			return BitUtil.Check(flag_, FLAG_TERMINAL_SPACE);
		}
		public bool IsQuay()
		{
			return BitUtil.Check(flag_, FLAG_QUAY);
		}
		public bool IsWorkshop()
		{
			return BitUtil.Check(flag_, FLAG_WORKSHOP);
		}
		public bool IsOutdoor()
		{
			return BitUtil.Check(flag_, FLAG_OUTDOOR);
		}
		public bool IsDestructPossible()
		{
			return BitUtil.Check(flag_, FLAG_DESTRUCT);
		}
		public bool IsLowest()
		{
			return BitUtil.Check(flag_, FLAG_LOWEST);
		}
		public bool IsShop()
		{
			return BitUtil.Check(flag_, FLAG_SHOP);
		}
		public bool IsProductiveArea()
		{
			return BitUtil.Check(flag_, FLAG_PRODUCTION);
		}
		public bool IsLaboratory()
		{
			return BitUtil.Check(flag_, FLAG_LABORATORY);
		}
		public bool IsMaterialStore()
		{
			return BitUtil.Check(flag_, FLAG_MATERIAL_STORE);
		}
		public bool IsCommodityStore()
		{
			return BitUtil.Check(flag_, FLAG_COMMODITY_STORE);
		}
		public bool IsGarbageBox()
		{
			return BitUtil.Check(flag_, FLAG_GARBAGE_BOX);
		}
		public bool IsPlant()
		{
			return BitUtil.Check(flag_, FLAG_PLANT);
		}
		/// <summary>
		/// Funnel count depends only on the chip id: 1 for id 28, 2 for id 51, and 0 for any other
		/// id.
		/// </summary>
		public int GetFunnelNum()
		{
			if (id_ == 28)
			{
				return 1;
			}
			else if (id_ == 51)
			{
				return 2;
			}
			else
			{
				return 0;
			}
		}
		
		/// <summary>
		/// Reads state_ then new_, matching the order Serialize writes them.
		/// </summary>
		public void Deserialize(InputStream stream)
		{
			state_ = StreamUtil.ReadInt(stream);
			new_ = StreamUtil.ReadBoolean(stream);
		}
		
		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, state_);
			StreamUtil.WriteBoolean(os, new_);
		}
		
		public void ChangeState(int state)
		{
			// new_ is raised only on the transition into STATE_FINDED. Setting FINDED again, or
			// any other state, leaves it unchanged, so a chip is marked new only once per
			// discovery.
			if (state_ != STATE_FINDED && state == STATE_FINDED)
			{
				new_ = true;
			}
			state_ = state;
		}
	}
}
