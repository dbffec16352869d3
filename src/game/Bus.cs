/*
 * Runs a bus that carries humans between its stop and a ship. Update works through a queue of
 * int-array script commands: moves shift the bus between map cells, and state commands call
 * ChangeState. CallBus fills that queue. ChangeState gives each human a walking script for getting
 * off or boarding. Once unloading or boarding ends, Update sends the bus to another cell and
 * queues STATE_ERASE, which clears apdat_.bus_.
 */
using java.io;
using java.lang;
using java.util;

using kairo.unity;
using kairo.unity.m3d4.util3d;
using kairo.unity.ui;
using kairo.unity.util;

using main;

namespace game
{

	public class Bus
	{
		public const int STATE_MOVE = 0;
		public const int STATE_GET_OFF = 1;
		public const int STATE_RIDE = 2;
		public const int STATE_ERASE = 3;

		public const int SCR_MOVE = 0;
		public const int SCR_STATE = 1;

		/// <summary>
		/// Static, so every Bus shares the singletons that each constructor stores here.
		/// </summary>
		private static AppData apdat_;
		private static Canvas canvas_;
		public float x_;
		public float y_;
		public int dir_;
		public int frame_;
		public int leaveWait_;
		public Ship ship_;
		/// <summary>
		/// Humans carried by the bus; during STATE_GET_OFF they are handed one at a time to
		/// apdat_.humans_.
		/// </summary>
		public Vector passengers_ = new Vector();
		public int state_;
		/// <summary>
		/// FIFO of commands: {SCR_MOVE, x, y, speed} or {SCR_STATE, state}.
		/// </summary>
		private Vector script_ = new Vector();
		/// <summary>
		/// Scratch buffer reused by both MoveStart overloads for cell and pixel conversions.
		/// </summary>
		private int[] moveStartTmp_ = new int[2];

		public Bus()
		{
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			passengers_.RemoveAllElements();
			script_.RemoveAllElements();
		}

		public void Update()
		{
			frame_++;
			// Wraps the animation counter back to zero before it can overflow; Draw only uses it
			// modulo the frame count.
			if (frame_ >= int.MaxValue)
			{
				frame_ = 0;
			}
			// State commands run back to back in one update, but the loop stops after one move
			// step, so a move takes at least one frame.
			while (script_.Size() > 0)
			{
				int[] scr = (int[])script_.FirstElement();
				if (scr[0] == SCR_MOVE)
				{
					// A speed of -1 means teleport: the bus jumps straight to the target and the
					// next command runs in the same update.
					if (scr[3] == -1)
					{
						x_ = scr[1];
						y_ = scr[2];
						script_.RemoveElementAt(0);
						continue;
					}
					// The offset is taken before this step, so the arrival test below measures
					// distance from the old position.
					int dx = scr[1] - (int)x_;
					int dy = scr[2] - (int)y_;
					Vector3D v = new Vector3D(dx, 0, dy);
					if (dx != 0 || dy != 0)
					{
						v.Normalize();
					}
					x_ += v.x_ * scr[3];
					y_ += v.z_ * scr[3];
					// Snaps to the target once the pre-step distance is under speed+1 pixels. With
					// speed 6, a remaining offset of (5, 4) gives 41 < 49, so the bus lands
					// exactly and the command is dropped.
					if ((dx * dx + dy * dy) < (scr[3] + 1) * (scr[3] + 1))
					{
						x_ = scr[1];
						y_ = scr[2];
						script_.RemoveElementAt(0);
					}
					if (v.x_ != 0 || v.z_ != 0)
					{
						// With integer division, dy*30/15 is 2*dy and dx*15/30 is dx/2 truncated.
						// For dx=10, dy=-2: c=6, r=-7, so |r| is larger and r<0 gives dir_=0. When
						// |c| equals |r|, dir_ keeps its old value.
						float c = dx + dy * 30 / 15;
						float r = dy - dx * 15 / 30;
						float c2 = c >= 0 ? c : -c;
						float r2 = r >= 0 ? r : -r;
						if (c2 > r2)
						{
							if (c < 0)
							{
								dir_ = 3;
							}
							else
							{
								dir_ = 1;
							}
						}
						else if (c2 < r2)
						{
							if (r < 0)
							{
								dir_ = 0;
							}
							else
							{
								dir_ = 2;
							}
						}
					}
					break;
				}
				else if (scr[0] == SCR_STATE)
				{
					ChangeState(scr[1]);
					if (script_.Size() > 0)
					{
						script_.RemoveElementAt(0);
					}
				}
			}
			// Releases one passenger whenever leaveWait_ drops below zero, then resets it to 5, so
			// passengers leave six updates apart. An empty bus drives off and queues its own
			// erasure.
			if (state_ == STATE_GET_OFF)
			{
				if (passengers_.Size() == 0)
				{
					ClearScript();
					MapChip to = apdat_.port_.GetChip(31);
					MapChip b = apdat_.port_.GetChip(23);
					MoveStart(b.xi_-2, b.yi_, to.xi_, to.yi_, 6, false);
					AddScriptCommandState(STATE_ERASE);
					ChangeState(STATE_MOVE);
				}
				else
				{
					leaveWait_--;
					if (leaveWait_ < 0)
					{
						apdat_.humans_.AddElement(passengers_.FirstElement());
						passengers_.RemoveElementAt(0);
						leaveWait_ = 5;
					}
				}
			}
			else if (state_ == STATE_RIDE)
			{
				bool canLeave = true;
				// With no ship, the bus waits while any human without a ship still has code 3 as
				// its last queued script command.
				if (ship_ == null)
				{
					for (int i = 0; i < apdat_.humans_.Size(); i++)
					{
						Human wh = (Human)apdat_.humans_.ElementAt(i);
						if (wh.script_.Size() == 0)
						{
							continue;
						}
						int[] sc = (int[])wh.script_.LastElement();
						if (sc[0] == 3 && wh.ship_ == null)
						{
							canLeave = false;
						}
					}
				}
				else
				{
					// With a ship, the bus waits while the ship's passengers_ is non-null or any
					// human still refers to this ship.
					if (ship_.passengers_ != null)
					{
						canLeave = false;
					}
					for (int i = 0; i < apdat_.humans_.Size(); i++)
					{
						Human wh = (Human)apdat_.humans_.ElementAt(i);
						if (wh.ship_ == ship_)
						{
							canLeave = false;
						}
					}
				}
				if (canLeave)
				{
					ClearScript();
					MapChip to = apdat_.port_.GetChip(31);
					MapChip b = apdat_.port_.GetChip(23);
					MoveStart(b.xi_-2, b.yi_, to.xi_, to.yi_, 6, false);
					AddScriptCommandState(STATE_ERASE);
					ChangeState(STATE_MOVE);
				}
			}
		}
		
		public void Draw(Graphics g, int camX, int camY)
		{
			int x = (int)x_ - camX;
			int y = (int)y_ - camY;
			ResourceManager rm = apdat_.frmGame_.resBus_;
			int[] d = new int[]{0, 1, 2, 3};
			int m = d[dir_];
			// dir_ picks the sprite set, which must lie between 0 and 3, and frame_ cycles through
			// that set's frames.
			rm.seb[m].DrawFrame(g, x, y, rm.img, frame_ % rm.seb[m].GetMaxFrame(), -1);
		}

		public void ChangeState(int state)
		{
			// Needs ship_ set. It paths from the bus cell to two columns left of the ship's cell,
			// then queues for each passenger: move state, the path at speed 2, a final step to its
			// own ship at speed 1, and boarding.
			if (state == STATE_GET_OFF)
			{
				int[] from = apdat_.GetCellLocation((int)x_, (int)y_, null);
				int[] to = apdat_.GetCellLocation((int)ship_.x_, (int)ship_.y_, null);
				Vector way = new Vector();
				apdat_.port_.GetWay(from[0], from[1], to[0]-2, to[1], way);
				int[][] wa = new int[way.Size()][];
				for (int i = 0; i < wa.Length; i++)
				{
					Port.Node n = (Port.Node)way.ElementAt(i);
					wa[i] = apdat_.GetCellCenterPosition(n.x_, n.y_, null);
					wa[i][0] = wa[i][0] - 0;
					wa[i][1] = wa[i][1] - 0;
				}
				for (int i = 0; i < passengers_.Size(); i++)
				{
					Human h = (Human)passengers_.ElementAt(i);
					h.x_ = x_;
					h.y_ = y_;
					h.dir_ = 1;
					h.AddScriptCommandState(Human.STATE_MOVE);
					for (int j = 0; j < wa.Length; j++)
					{
						h.AddScriptCommandMove(wa[j][0], wa[j][1], 2);
					}
					h.AddScriptCommandMove((int)h.ship_.x_ - 10, (int)h.ship_.y_ - 5, 1);
					h.AddScriptCommandRideShip();
				}
			}
			else if (state == STATE_RIDE)
			{
				int[] from = apdat_.GetCellLocation((int)x_, (int)y_, null);
				int[] to = apdat_.GetCellLocation((int)ship_.x_, (int)ship_.y_, null);
				Vector way = new Vector();
				apdat_.port_.GetWay(to[0]-2, to[1], from[0], from[1], way);
				int[][] wa = new int[way.Size()][];
				for (int i = 0; i < wa.Length; i++)
				{
					Port.Node n = (Port.Node)way.ElementAt(i);
					wa[i] = apdat_.GetCellCenterPosition(n.x_, n.y_, null);
					wa[i][0] = wa[i][0] - 0;
					wa[i][1] = wa[i][1] - 0;
				}
				for (int i = 0; i < ship_.passengers_.Size(); i++)
				{
					Human h = (Human)ship_.passengers_.ElementAt(i);
					h.x_ = ship_.x_ - 10;
					h.y_ = ship_.y_ - 5;
					h.dir_ = 3;
					h.AddScriptCommandState(Human.STATE_MOVE);
					for (int j = 0; j < wa.Length; j++)
					{
						h.AddScriptCommandMove(wa[j][0], wa[j][1], 2);
					}
					h.AddScriptCommandMove((int)x_, (int)y_, 1);
					h.AddScriptCommandRideBus();
				}
			}
			else if (state == STATE_ERASE)
			{
				apdat_.bus_ = null;
			}
			// The state is stored after the side effects, so STATE_ERASE has already detached the
			// bus from apdat_ when state_ changes.
			state_ = state;
		}

		public void ClearScript()
		{
			script_.RemoveAllElements();
		}
		public void AddScriptCommandMove(int x, int y, int rapid)
		{
			script_.AddElement(new int[]{SCR_MOVE, x, y, rapid});
		}
		public void AddScriptCommandState(int state)
		{
			script_.AddElement(new int[]{SCR_STATE, state});
		}
		public void CallBus(bool exit)
		{
			// Places the bus at chip 30's cell and queues a speed-6 move to two columns left of
			// chip 23. The queued state starts unloading or boarding on arrival.
			ClearScript();
			MapChip fr = apdat_.port_.GetChip(30);
			MapChip b = apdat_.port_.GetChip(23);
			MoveStart(fr.xi_, fr.yi_, b.xi_ - 2, b.yi_, 6, true);
			if (exit)
				AddScriptCommandState(Bus.STATE_GET_OFF);
			else
				AddScriptCommandState(Bus.STATE_RIDE);
			ChangeState(Bus.STATE_MOVE);
		}

		/// <summary>
		/// Converts cell indices to cell-center pixels. If initFirstPosition is set, it also
		/// teleports the bus to the start cell. It only queues the move to the target and always
		/// returns true.
		/// </summary>
		public bool MoveStart(int fromXi, int fromYi, int toXi, int toYi, int rapid, bool initFirstPosition)
		{
		    if (initFirstPosition)
            {
				apdat_.GetCellCenterPosition(fromXi, fromYi, moveStartTmp_);
				x_ = moveStartTmp_[0];
				y_ = moveStartTmp_[1];
			}
			apdat_.GetCellCenterPosition(toXi, toYi, moveStartTmp_);
			AddScriptCommandMove(moveStartTmp_[0], moveStartTmp_[1], rapid);
			return true;
		}
		
		/// <summary>
		/// Starts from the cell under the current position. The buffer values are passed as ints,
		/// so they survive being overwritten inside the other overload.
		/// </summary>
		public bool MoveStart(int toXi, int toYi, int rapid)
		{
			apdat_.GetCellLocation((int)x_, (int)y_, moveStartTmp_);
			return MoveStart(moveStartTmp_[0], moveStartTmp_[1], toXi, toYi, rapid, false);
		}

		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteFloat(os, x_);
			StreamUtil.WriteFloat(os, y_);
			StreamUtil.WriteInt(os, dir_);
			StreamUtil.WriteInt(os, frame_);
			StreamUtil.WriteInt(os, leaveWait_);
			// The ship is stored as its index in apdat_.ships_, and -1 stands for none. Fields
			// must stay in the same order as Deserialize.
			StreamUtil.WriteInt(os, apdat_.ships_.IndexOf(ship_));
			StreamUtil.WriteInt(os, state_);
			apdat_.SerializeHumans(os, passengers_);
			apdat_.SerializeScripts(os, script_);
		}

		public void Deserialize(InputStream stream)
		{
			x_ = StreamUtil.ReadFloat(stream);
			y_ = StreamUtil.ReadFloat(stream);
			dir_ = StreamUtil.ReadInt(stream);
			frame_ = StreamUtil.ReadInt(stream);
			leaveWait_ = StreamUtil.ReadInt(stream);
			// Resolves the ship by index, so apdat_.ships_ must already be restored before this
			// call.
			int shipIndex = StreamUtil.ReadInt(stream);
			if (shipIndex == -1)
			{
				ship_ = null;
			}
			else
			{
				ship_ = (Ship)apdat_.ships_.ElementAt(shipIndex);
			}
			state_ = StreamUtil.ReadInt(stream);
			passengers_ = apdat_.DeserializeHumans(stream);
			script_ = apdat_.DeserializeScripts(stream);
		}
	}
}
