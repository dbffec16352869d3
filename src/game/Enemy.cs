/*
 * Models one enemy that sails across the world map toward a target point and, when a Ship engages
 * it, runs a side-view battle against that ship. Load parses a tab-separated definition, Appear
 * places the enemy and picks its goal, and Update advances either map movement and healing or,
 * while battleState_ is not BSTATE_NONE, a battle scripted frame by frame through battleFrame_.
 * StartBattle puts the camera, this enemy and the opposing ship at objects_ indexes 0, 1 and 2,
 * and later removals only touch other records. The Attack* methods return -1 while running, 1 on a
 * hit and 0 when done, and Update turns those results into damage and state changes. Serialize and
 * Deserialize must keep the same field order, and they write object and ship references as list
 * indexes.
 */
using System;
using java.lang;
using java.util;
using java.io;

using main;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.m3d4.util3d;


namespace game
{
public class Enemy
{
	/// <summary>
	/// Static, so every Enemy shares the instance that each constructor assigns again.
	/// </summary>
	private static AppData apdat_;
	private static Canvas canvas_;

	public int id_;
	public string name_;
	public int type_;
	/// <summary>
	/// Map position in fixed point: Update and Draw divide by 4096 to get map pixels, while goalX_
	/// and goalY_ hold whole pixels.
	/// </summary>
	public int x_;
	public int y_;
	public int goalX_;
	public int goalY_;
	public int dir_;
	public int frame_;
	public int point_;
	public int hp_;
	public int hpMax_;
	public int offense_;
	public int strength_;
	/// <summary>
	/// Slot index among existing enemies with the same point_; Appear pulls the goal back 10 px per
	/// slot so those enemies do not overlap.
	/// </summary>
	public int offset_;
	public bool exist_;
	public bool isInfest_;
	public int infestMonth_;
	public int[][] infestTerms_;
	public int[][] script_;
	public string explain_;
	/// <summary>
	/// Fractional healing carried between frames, in units of 1/10000 hp.
	/// </summary>
	public int healHp_;
	public int[] infestInterval_;

	public const int ACT_OCCUPY = 0;
	public const int ACT_DISTURB = 1;
	public int action_;

	public const int STATE_MOVE = 0;
	public const int STATE_ATTACK = 1;
	public int state_;

	public Ship battleShip_;
	public int battleFrame_;
	public int battleDir_;
	/// <summary>
	/// Object record that the battle camera eases toward each frame; null leaves the camera to its
	/// own velocity, which the missile attack uses.
	/// </summary>
	public int[] cameraLinkObject_;

	/// <summary>
	/// FIFO queue of Ships that engaged while a battle was already running. Its head replaces
	/// battleShip_ during a ship change or after the current ship sinks.
	/// </summary>
	public Vector battleChangeShip_;

	/// <summary>
	/// Measured in battle pixels: the incoming ship starts this far behind the current one, and the
	/// outgoing ship is pushed out by the same distance.
	/// </summary>
	private const int SHIP_CHANGE_DIST = 180;
	public bool shipChanging_;
	public int shipChangeBaseX_;
	public int shipChangeFrame_;

	/// <summary>
	/// Target position saved when a cannonball is fired or a kraken arm spawns; the kraken attack
	/// anchors the held ship to it.
	/// </summary>
	private int shipBkPosX_;
	private int shipBkPosY_;

	/// <summary>
	/// The three silo records of the current missile attack. They are also held in objects_, which
	/// is why Serialize stores them as objects_ indexes.
	/// </summary>
	private int[][] missileSilo_ = new int[3][];

	public const int INFO_SEB = 0;
	public const int INFO_DIR = 1;
	public const int INFO_WIDTH = 2;
	public const int INFO_HEIGHT = 3;
	public const int INFO_END = 4;
	/// <summary>
	/// View descriptors indexed by INFO_*: sprite-bank index, facing, and width and height taken
	/// from the body sprite. myInfo_ is this enemy, shipInfo_ the opposing ship, and
	/// changeShipInfo_ the queued ship sliding in.
	/// </summary>
	public int[] myInfo_ = new int[INFO_END];
	public int[] shipInfo_ = new int[INFO_END];
	public int[] changeShipInfo_ = new int[INFO_END];

	public const int BSTATE_NONE = 0;
	public const int BSTATE_BACKATTACK = 1;
	public const int BSTATE_ATTACK = 2;
	public const int BSTATE_DEFENSE = 3;
	public const int BSTATE_FINISH = 4;
	public int battleState_;

	private const int OBJTYPE_CAMERA = 0;
	private const int OBJTYPE_MY = 1;

	private const int OBJTYPE_SHIP = 2;

	private const int OBJTYPE_SMOKE = 3;

	private const int OBJTYPE_EXPL_S = 4;

	private const int OBJTYPE_EXPL_L = 5;

	private const int OBJTYPE_CANNON = 6;

	private const int OBJTYPE_WORKER_FLY_L = 7;

	private const int OBJTYPE_WORKER_FLY_R = 8;

	private const int OBJTYPE_WORKER_DIVE_L = 9;

	private const int OBJTYPE_WORKER_DIVE_R = 10;

	private const int OBJTYPE_WATER = 11;

	private const int OBJTYPE_KRAKEN_ARM = 12;

	private const int OBJTYPE_CHANGE_SHIP = 13;

	private const int OBJTYPE_MISSILE_UP = 14;

	private const int OBJTYPE_MISSILE_DOWN_L = 15;

	private const int OBJTYPE_MISSILE_DOWN_R = 16;

	private const int OBJTYPE_MISSILE_SILO = 17;

	private const int OBJTYPE_MISSILE_ATK = 18;
	/// <summary>
	/// Battle actors and effects, each an int[PARAM_END] laid out by the PARAM_* indexes, with
	/// positions and velocities in 1/4096 battle pixels.
	/// </summary>
	private Vector objects_ = new Vector();
	private const int PARAM_TYPE = 0;

	private const int PARAM_X = 1;

	private const int PARAM_Y = 2;

	private const int PARAM_VX = 3;

	private const int PARAM_VY = 4;

	private const int PARAM_FRAME = 5;

	private const int PARAM_END = 6;

	private const int FIXED_OBJ_CAMERA = 0;
	private const int FIXED_OBJ_MY = 1;
	private const int FIXED_OBJ_SHIP = 2;
	private const int FIXED_OBJ_END = 3;
	private const int SSTATE_WAIT = 0;
	private const int SSTATE_EXCITE = 1;
	private const int SSTATE_SHOT = 2;
	/// <summary>
	/// WAIT, EXCITE (looping animation on every soldier) or SHOT (one-shot animation on the last
	/// soldier); ChangeBattleState resets all three fields.
	/// </summary>
	private int soldierState_;
	private int soldierShotFrame_;
	private int soldierLoopFrame_;

	/// <summary>
	/// Scroll offsets of the back and front sea layers in 1/4096 px, wrapped modulo 480*1024 by
	/// MoveViewSea.
	/// </summary>
	public int seaBackX_;
	public int seaFrontX_;
	/// <summary>
	/// Bobbing phase in [0, 4096), advanced in Update and read by DrawView.
	/// </summary>
	public int waveAngle_;
	public int offsetY_;

	public const int DIR_LEFT = 0;
	public const int DIR_RIGHT = 1;
	private const int LAYER_SHOT = 0;
	private const int LAYER_HIT = 1;

	private const int LAYER_JOLLY_ROGER = 2;

	private const int LAYER_SOLDIER = 3;

	private const int LAYER_CLIP = 4;

	private const int LAYER_BODY = 5;

	/// <summary>
	/// The instance stays inactive (exist_ false) until Appear; Load must succeed on src first.
	/// </summary>
	public Enemy(int id, String src)
	{
		apdat_ = AppData.GetInstance();
		canvas_ = Canvas.GetInstance();
		id_ = id;
		exist_ = false;
		Load(src);
	}

	/// <summary>
	/// Reads fields in a fixed order: name, point, type, action, hp (also hpMax_), offense,
	/// strength, infest flag, infest month, infest terms, script, and two interval ints. Too few
	/// fields make the spt indexing throw.
	/// </summary>
	public void Load(String src)
	{
		int idx = 0;
		String[] spt = StringUtil.Split(src, "\t");
		name_ = spt[idx++];
		point_ = JInteger.ParseInt(spt[idx++]);
		type_ = JInteger.ParseInt(spt[idx++]);
		action_ = JInteger.ParseInt(spt[idx++]);
		hp_ = JInteger.ParseInt(spt[idx++]);
		hpMax_ = hp_;
		offense_ = JInteger.ParseInt(spt[idx++]);
		strength_ = JInteger.ParseInt(spt[idx++]);
		// Only the value 1 sets the flag.
		isInfest_ = JInteger.ParseInt(spt[idx++]) == 1;
		infestMonth_ = JInteger.ParseInt(spt[idx++]);
		// Each ':'-separated group becomes one row of comma-separated ints, so "1,2:3" gives
		// {{1,2},{3}}.
		String[] spt_infestterm = StringUtil.Split(spt[idx++], ":", true);
		infestTerms_ = new int[spt_infestterm.Length][];
		for (int i = 0; i < infestTerms_.Length; i++)
		{
			String[] itnspt = StringUtil.Split(spt_infestterm[i], ",");
			infestTerms_[i] = new int[itnspt.Length];
			for (int j = 0; j < infestTerms_[i].Length; j++)
			{
				infestTerms_[i][j] = JInteger.ParseInt(itnspt[j]);
			}
		}
		// Kept for ExecuteScript, which Update runs when this enemy is destroyed.
		script_ = AppData.ReadScript(spt[idx++]);
		infestInterval_ = new int[2];
		infestInterval_[0] = JInteger.ParseInt(spt[idx++]);
		infestInterval_[1] = JInteger.ParseInt(spt[idx++]);
	}

	/// <summary>
	/// Restores runtime state for a fresh appearance. hp_ returns to hpMax_, and the change-ship
	/// queue is replaced with a new empty Vector.
	/// </summary>
	public void Init()
	{
		x_ = 0;
		y_ = 0;
		goalX_ = 0;
		goalY_ = 0;
		dir_ = 0;
		frame_ = 0;
		hp_ = hpMax_;
		offset_ = 0;
		exist_ = false;
		state_ = STATE_MOVE;
		battleShip_ = null;
		battleFrame_ = 0;
		battleState_ = BSTATE_NONE;
		shipChanging_ = false;
		seaBackX_ = 0;
		seaFrontX_ = 0;
		waveAngle_ = 0;
		battleChangeShip_ = new Vector();
	}

	public void Appear()
	{
		// The ERR_OBJ_FUNC and ERR_OBJ_LINE statics record which enemy and which stage is running;
		// Update clears them when it finishes.
		AppData.ERR_OBJ_FUNC = id_ + ":" + name_ + ":appear:" + state_;
		AppData.ERR_OBJ_LINE = 0;
		Init();
		AppData.ERR_OBJ_LINE = 1;

		offset_ = 0;
		// Picks the smallest offset_ not used by another existing enemy with the same point_. If
		// others hold 0 and 1, the loop stops at 2.
		for ( ; ; )
		{
		var hit = true;
		for (int eni = 0; eni < apdat_.enemies_.Length; eni++)
		{
			Enemy e = apdat_.enemies_[eni];
			if (e != this && e.exist_ && e.point_ == point_ && e.offset_ == offset_)
				hit = false;
		}
		if (hit)
			break;
		offset_++;
		}

		AppData.ERR_OBJ_LINE = 2;
		// Layer-1 sprites of bank 13 serve as anchor points: sprite 0 is the path start and sprite
		// point_ is the destination (fields 6 and 7).
		int[] sprFromCrystal = apdat_.resCom_.seb[13].GetSprite(0, 1);
		int ax = sprFromCrystal[6];
		int ay = sprFromCrystal[7];
		int[] sprToCountry = apdat_.resCom_.seb[13].GetSprite(point_, 1);
		int dx = sprToCountry[6] - ax;
		int dy = sprToCountry[7] - ay;
		// For a country point the goal stops at 80% of the path, so dx = 100 gives an offset of
		// 80. Other points use the full path.
		if (point_ < apdat_.countries_.Length)
		{
			goalX_ = ax + dx * 80 / 100;
			goalY_ = ay + dy * 80 / 100;
		}
		else
		{
			goalX_ = ax + dx;
			goalY_ = ay + dy;
		}
		// Scaling the unit vector by 4096 and dividing back moves the goal offset_*10 px back
		// toward the start. With offset_ 2 and a path along x, goalX_ drops by 20.
		Vector3D va = new Vector3D(dx, 0, dy);
		va.Normalize();
		va.x_ *= 4096;
		va.z_ *= 4096;
		goalX_ -= (int)(va.x_ * offset_ * 10 / 4096);
		goalY_ -= (int)(va.z_ * offset_ * 10 / 4096);
		// Occupiers start on their goal already attacking; disturbers start at a fixed spot and
		// move toward it.
		if (action_ == ACT_OCCUPY)
		{
			x_ = goalX_ * 4096;
			y_ = goalY_ * 4096;
			ChangeState(STATE_ATTACK);
		}
		else if (action_ == ACT_DISTURB)
		{
			x_ = 480 * 1024;
			y_ = 660 * 1024;
			ChangeState(STATE_MOVE);
		}

		exist_ = true;
		AppData.ERR_OBJ_LINE = 3;
		UpdateEnemyInfo(this, dir_);
		AppData.ERR_OBJ_LINE = 4;
		// Occupiers appear silently; every other action posts a localized popup naming the enemy.
		if (action_ != ACT_OCCUPY)
		{
			apdat_.AddPopupMessage(2, Language.LT("『<0>』出现了", name_));
		}

		AppData.ERR_OBJ_LINE = 5;
	}

	public void Update()
	{
		frame_++;
		// Resets the counter once it reaches int.MaxValue.
		if (frame_ >= int.MaxValue)
			frame_ = 0;

		AppData.ERR_OBJ_FUNC = id_ + ":" + name_ + ":update:" + state_;
		AppData.ERR_OBJ_LINE = 0;
		if (battleState_ == BSTATE_NONE)
		{
			AppData.ERR_OBJ_LINE = 1;
			// The same speed drives the sea scroll and the wave phase: 4096 when moving, 2048 when
			// attacking, and 0 in any other state.
			int move = 0;
			if (state_ == STATE_MOVE)
			{
				move = 1024 * 4;
			}
			else if (state_ == STATE_ATTACK)
			{
				move = 1024 * 2;
			}
			MoveViewSea(dir_, -move);
			AppData.ERR_OBJ_LINE = 2;
			// The phase advances by rapid*move/4096. A moving galleon gains 256 per frame near the
			// ends of the cycle (above 3072 or below 1024) and 128 elsewhere; attacking halves
			// both rates.
			if (type_ == Ship.TYPE_RAFT)
			{
				int rapid = 128;
				waveAngle_ = (waveAngle_ + rapid * move / (1024 * 4)) % 4096;
			}
			else if (type_ == Ship.TYPE_GALLEON || type_ == Ship.TYPE_MISSILE)
			{
				int rapid = 128;
				if (waveAngle_ > 3072 || waveAngle_ < 1024)
				{
					rapid = 256;
				}
				waveAngle_ = (waveAngle_ + rapid * move / (1024 * 4)) % 4096;
			}
			else if (type_ == Ship.TYPE_KRAKEN)
			{
				int rapid = 128;
				waveAngle_ = (waveAngle_ + rapid * move / (1024 * 4)) % 4096;
			}
			else if (type_ == Ship.TYPE_TUNA)
			{
				int rapid = 256;
				waveAngle_ = (waveAngle_ + rapid * move / (1024 * 4)) % 4096;
			}
			if (state_ == STATE_MOVE)
			{
				// rapid/4096 is 0 in integer math, so the threshold is 1 and the switch happens
				// only when both pixel differences are zero. Otherwise the enemy steps 128 units
				// (1/32 px) along the unit direction.
				int lx = goalX_ - x_ / 4096;
				int ly = goalY_ - y_ / 4096;
				int rapid = 128;
				if (lx * lx + ly * ly < (rapid / 4096 + 1) * (rapid / 4096 + 1))
				{
					ChangeState(STATE_ATTACK);
				}
				else
				{
					Vector3D va = new Vector3D(lx, 0, ly);
					va.Normalize();
					va.x_ *= 4096;
					va.z_ *= 4096;
					x_ += (int)(va.x_ * rapid / 4096);
					y_ += (int)(va.z_ * rapid / 4096);
					if (lx <= 0)
					{
						dir_ = DIR_LEFT;
					}
					else
					{
						dir_ = DIR_RIGHT;
					}
				}
			}
			else if (state_ == STATE_ATTACK)
			{
				// While attacking, the enemy faces the anchor of its point.
				int[] sprToCrystal = apdat_.resCom_.seb[13].GetSprite(point_, 1);
				if (x_ / 4096 <= sprToCrystal[6])
				{
					dir_ = DIR_LEFT;
				}
				else
				{
					dir_ = DIR_RIGHT;
				}
			}
			AppData.ERR_OBJ_LINE = 3;

			// The per-frame gain is hpMax_*10000/2880, bounded through ClampMax by the missing hp.
			// With hpMax_ 288 that is 1000, so one hp is added every ten frames and the remainder
			// stays in healHp_.
			healHp_ = healHp_ + AppData.ClampMax((hpMax_ * 10000 / 2880), (hpMax_ - hp_) * 10000);
			hp_ = AppData.ClampMax(hp_ + healHp_ / 10000, hpMax_);
			healHp_ = healHp_ % 10000;
			AppData.ERR_OBJ_LINE = 4;
		}
		else
		{
			// mdist is -1 for DIR_LEFT and +1 for DIR_RIGHT; sdist is the opposite side.
			int mdist = (battleDir_ * 2 - 1);
			int sdist = -mdist;
			int[] cam = (int[])(objects_.ElementAt(FIXED_OBJ_CAMERA));
			int[] ply = (int[])(objects_.ElementAt(FIXED_OBJ_MY));
			int[] eni = (int[])(objects_.ElementAt(FIXED_OBJ_SHIP));
			AppData.ERR_OBJ_LINE = 5;
			// While ships are being swapped, nothing else in the battle advances until ShipChange
			// reports completion.
			if (shipChanging_)
			{
				AppData.ERR_OBJ_LINE = 6;
				bool result = ShipChange();
				AppData.ERR_OBJ_LINE = 7;
				if (!result)
					return;

				AppData.ERR_OBJ_LINE = 8;
				shipChanging_ = false;
			}

			AppData.ERR_OBJ_LINE = 9;
			if (soldierState_ == SSTATE_SHOT && soldierShotFrame_ < apdat_.resBattleSeb_.seb[14].GetMaxFrame() - 1)
			{
				soldierShotFrame_++;
			}
			if (soldierState_ == SSTATE_EXCITE || soldierState_ == SSTATE_SHOT)
			{
				soldierLoopFrame_ = (soldierLoopFrame_ + 1) % apdat_.resBattleSeb_.seb[13].GetMaxFrame();
			}
			// Camera X before this frame's moves, kept so the sea can scroll by the camera's
			// delta.
			int py = cam[PARAM_X];
			AppData.ERR_OBJ_LINE = 10;
			// Iterating backward lets RemoveElementAt drop the current record without skipping the
			// next one.
			for (int i = (objects_.Size() - 1); i >= 0; i--)
			{
				int[] o = (int[])(objects_.ElementAt(i));
				o[PARAM_X] += o[PARAM_VX];
				o[PARAM_Y] += o[PARAM_VY];

				switch (o[PARAM_TYPE])
				{
					case OBJTYPE_SMOKE:
						// Animated effects are removed once their frame passes the bank's frame
						// count.
						if ((++o[PARAM_FRAME]) > apdat_.resBattleSeb_.seb[8].GetMaxFrame()) { objects_.RemoveElementAt(i); continue; }
						break;
					case OBJTYPE_EXPL_S:
						if ((++o[PARAM_FRAME]) > apdat_.resBattleSeb_.seb[4].GetMaxFrame()) { objects_.RemoveElementAt(i); continue; }
						break;
					case OBJTYPE_EXPL_L:
						if ((++o[PARAM_FRAME]) > apdat_.resBattleSeb_.seb[5].GetMaxFrame()) { objects_.RemoveElementAt(i); continue; }
						break;
					case OBJTYPE_KRAKEN_ARM:
						if ((++o[PARAM_FRAME]) > apdat_.resBattleSeb_.seb[19].GetMaxFrame()) { objects_.RemoveElementAt(i); continue; }
						break;
					case OBJTYPE_SHIP:
						break;
					case OBJTYPE_MISSILE_UP:
						if (o[PARAM_Y] < (-327680)) { objects_.RemoveElementAt(i); }
						break;
					case OBJTYPE_MISSILE_ATK:
						// A finished silo animation turns back into a silo falling 1 px per frame,
						// which is removed 10 px below the waterline.
						if ((++o[PARAM_FRAME]) >= apdat_.resBattleSeb_.seb[28].GetMaxFrame()) { o[PARAM_TYPE] = OBJTYPE_MISSILE_SILO; o[PARAM_FRAME] = 0; o[PARAM_VY] = 4096; continue; }
						break;
					case OBJTYPE_MISSILE_SILO:
						if (o[PARAM_Y] > 0x800 * 20) { objects_.RemoveElementAt(i); }
						break;
					case OBJTYPE_MISSILE_DOWN_L:
						o[PARAM_FRAME] = (o[PARAM_FRAME] + 1) % apdat_.resBattleSeb_.seb[25].GetMaxFrame();
						break;
					case OBJTYPE_MISSILE_DOWN_R:
						o[PARAM_FRAME] = (o[PARAM_FRAME] + 1) % apdat_.resBattleSeb_.seb[26].GetMaxFrame();
						break;
					case OBJTYPE_WORKER_FLY_L:
					case OBJTYPE_WORKER_FLY_R:
						// Thrown soldiers lose 10% of horizontal speed and gain 1 px/frame of
						// downward speed each frame, spinning in the direction matching their
						// side. Reaching Y > 0 turns them into divers at rest on the waterline.
						o[PARAM_VX] = o[PARAM_VX] * 90 / 100;
						o[PARAM_VY] += 4096;
						{
							int dd = 1;
							if (o[PARAM_TYPE] == OBJTYPE_WORKER_FLY_L) dd = -1;
							o[PARAM_FRAME] = (o[PARAM_FRAME] + dd + apdat_.resBattleSeb_.seb[11].GetMaxFrame()) % apdat_.resBattleSeb_.seb[11].GetMaxFrame();
						}
						if (o[PARAM_Y] > 0)
						{
							if (o[PARAM_TYPE] == OBJTYPE_WORKER_FLY_L)
								o[PARAM_TYPE] = OBJTYPE_WORKER_DIVE_L;
							else
								o[PARAM_TYPE] = OBJTYPE_WORKER_DIVE_R;
							o[PARAM_FRAME] = 0;
							o[PARAM_VX] = 0;
							o[PARAM_VY] = 0;
							o[PARAM_Y] = 0;
						}
						break;
					case OBJTYPE_WORKER_DIVE_L:
					case OBJTYPE_WORKER_DIVE_R:
						{
							// A diver plays its animation once, then swims 2 px/frame to its side
							// and is removed more than 130 px from the camera.
							int aspeed = apdat_.resBattleSeb_.seb[12].GetMaxFrame();
							if (o[PARAM_FRAME] < aspeed - 1)
							{
								o[PARAM_FRAME]++;
							}
							else
							{
								if (o[PARAM_TYPE] == OBJTYPE_WORKER_DIVE_L)
								{
									o[PARAM_VX] = -8192;
								}
								else
								{
									o[PARAM_VX] = 8192;
								}

								int dist = (cam[PARAM_X] - o[PARAM_X]) / 4096;
								if (dist < -130 || 130 < dist)
								{
									objects_.RemoveElementAt(i);
								}
							}
							break;
						}
					case OBJTYPE_WATER:
						// Splashes fall with 2 px/frame² of gravity and are removed 30 px below
						// the line.
						o[PARAM_VY] += 8192;
						if (o[PARAM_Y] > 0x800 * 60)
						{
							objects_.RemoveElementAt(i);
						}
						break;
				}
			}
			AppData.ERR_OBJ_LINE = 11;
			// The camera covers 1/2 of the distance per frame, or 1/10 during a back attack, but
			// at least 10 px and never past the target. At 100 px away with divisor 2, it moves 50
			// px.
			if (cameraLinkObject_ != null)
			{
				int movedist = 2;
				if (battleState_ == BSTATE_BACKATTACK)
				{
					movedist = 10;
				}
				int dist = (cameraLinkObject_[PARAM_X] - cam[PARAM_X]);
				int move = dist / movedist;
				if (dist > 0 && move < 0x800 * 20)
				{
					move = 0x800 * 20;
				}
				else if (dist < 0 && move > (-0x800 * 20))
				{
					move = -0x800 * 20;
				}
				if (JMath.Abs(dist) < JMath.Abs(move))
				{
					move = dist;
				}
				cam[PARAM_X] += move;
			}
			AppData.ERR_OBJ_LINE = 12;
			// The scroll is half the camera delta in 1/4096 px: a 10 px camera move shifts the
			// back layer 5 px and the front layer 10 px.
			MoveViewSea(0, 1024 * 2 * (cam[PARAM_X] - py) / 4096);

			AppData.ERR_OBJ_LINE = 13;
			battleFrame_++;
			if (battleState_ == BSTATE_BACKATTACK)
			{
				// The back attack ends once the camera has reached the ship; defense then begins.
				if (cam[PARAM_X] == cameraLinkObject_[PARAM_X])
				{
					ChangeBattleState(BSTATE_DEFENSE);
				}
			}
			else if (battleState_ == BSTATE_ATTACK)
			{
				int result = -1;
				AppData.ERR_OBJ_LINE = 14;
				// When attacking, this enemy's own type picks the attack script.
				if (type_ == Ship.TYPE_KRAKEN)
				{
					result = AttackKrakenArm(ply, myInfo_, eni, shipInfo_);
				}
				else if (type_ == Ship.TYPE_TUNA)
				{
					result = AttackTuna(ply, myInfo_, eni, shipInfo_);
				}
				else if (type_ == Ship.TYPE_MISSILE)
				{
					result = AttackMissileShip(ply, myInfo_, eni, shipInfo_);
				}
				else
				{
					result = AttackCannonShip(ply, myInfo_, eni, shipInfo_);
				}
				AppData.ERR_OBJ_LINE = 15;
				// A result of 0 hands the turn to the ship, or finishes the battle if the ship has
				// no hp left.
				if (result == 0)
				{
					if (battleShip_.hp_ <= 0)
					{
						ChangeBattleState(BSTATE_FINISH);
					}
					else
					{
						ChangeBattleState(BSTATE_DEFENSE);
					}
				}
				else if (result == 1)
				{
					// Kraken damage is halved and missile damage split into thirds, matching the
					// two hit frames in AttackKrakenArm and the three missiles in
					// AttackMissileShip.
					int attack = offense_;
					if (type_ == Ship.TYPE_KRAKEN)
					{
						attack /= 2;
					}
					if (type_ == Ship.TYPE_MISSILE)
					{
						attack /= 3;
					}
					// Soldier counts before and after the damage decide how many soldiers are
					// thrown overboard, one record per lost index.
					int num1 = apdat_.GetShipNumSoldiers(battleShip_.type_, battleShip_.hp_, battleShip_.hpMax_);
					battleShip_.hp_ = AppData.ClampMin(battleShip_.hp_ - attack, 0);
					int num2 = apdat_.GetShipNumSoldiers(battleShip_.type_, battleShip_.hp_, battleShip_.hpMax_);

					AppData.ERR_OBJ_LINE = 16;
					int[] spr = apdat_.resBattleSeb_.seb[shipInfo_[INFO_SEB]].GetSprite(shipInfo_[INFO_DIR], LAYER_SOLDIER);
					if (spr != null)
					{
						for (int i = num2; i < num1; i++)
						{
							// Each thrown soldier starts 5 px further along the deck, matching its
							// place in the row.
							int x = eni[PARAM_X] + ((spr[6] + (sdist) * (i) * 5) * 4096);
							int y = eni[PARAM_Y] + (spr[7] * 4096);
							int type = OBJTYPE_WORKER_FLY_L;
							if (battleDir_ == DIR_RIGHT) type = OBJTYPE_WORKER_FLY_R;
							AddObject(type, x, y, eni[PARAM_VX], -0x800 * 16);
						}
					}
					AppData.ERR_OBJ_LINE = 17;
				}
			}
			else if (battleState_ == BSTATE_DEFENSE)
			{
				int result = -1;
				AppData.ERR_OBJ_LINE = 18;
				// On defense the mirrored script is chosen by the ship's type, with attacker and
				// target swapped.
				if (battleShip_.type_ == Ship.TYPE_KRAKEN)
				{
					result = AttackKrakenArm(eni, shipInfo_, ply, myInfo_);
				}
				else if (battleShip_.type_ == Ship.TYPE_TUNA)
				{
					result = AttackTuna(eni, shipInfo_, ply, myInfo_);
				}
				else if (battleShip_.type_ == Ship.TYPE_MISSILE)
				{
					result = AttackMissileShip(eni, shipInfo_, ply, myInfo_);
				}
				else
				{
					result = AttackCannonShip(eni, shipInfo_, ply, myInfo_);
				}
				AppData.ERR_OBJ_LINE = 19;
				if (result == 0)
				{
					// Rebuilds myInfo_, because AttackTuna changes its sprite bank and facing.
					UpdateEnemyInfo(this, battleDir_);
					if (hp_ <= 0)
					{
						ChangeBattleState(BSTATE_FINISH);
					}
					else
					{
						ChangeBattleState(BSTATE_ATTACK);
					}
				}
				else if (result == 1)
				{
					AppData.ERR_OBJ_LINE = 20;
					int attack = battleShip_.offense_;
					if (battleShip_.type_ == Ship.TYPE_KRAKEN)
					{
						attack /= 2;
					}
					if (battleShip_.type_ == Ship.TYPE_MISSILE)
					{
						attack /= 3;
					}
					int num1 = apdat_.GetShipNumSoldiers(type_, hp_, hpMax_);
					hp_ = AppData.ClampMin(hp_ - attack, 0);
					int num2 = apdat_.GetShipNumSoldiers(type_, hp_, hpMax_);

					int[] spr = apdat_.resBattleSeb_.seb[myInfo_[INFO_SEB]].GetSprite(myInfo_[INFO_DIR], LAYER_SOLDIER);
					if (spr != null)
					{
						for (int i = num2; i < num1; i++)
						{
							int x = ply[PARAM_X] + ((spr[6] + (mdist) * (i) * 5) * 4096);
							int y = ply[PARAM_Y] + (spr[7] * 4096);
							int type = OBJTYPE_WORKER_FLY_L;
							if (battleDir_ == DIR_LEFT) type = OBJTYPE_WORKER_FLY_R;
							AddObject(type, x, y, ply[PARAM_VX], -0x800 * 16);
						}
					}
					AppData.ERR_OBJ_LINE = 21;
				}
			}
			else if (battleState_ == BSTATE_FINISH)
			{
				AppData.ERR_OBJ_LINE = 22;
				// The effects target the loser, which is this enemy if its hp is gone and
				// otherwise the ship.
				int[] target = eni;
				int[] info = shipInfo_;
				int dir = sdist;
				if (hp_ <= 0)
				{
					target = ply;
					info = myInfo_;
					dir = mdist;
				}
				AppData.ERR_OBJ_LINE = 23;
				// Every 5 frames an explosion spawns at a random spot on the loser's hull while it
				// is still above its own height in depth.
				if (battleFrame_ % 5 == 0 && target[PARAM_Y] / 4096 < info[INFO_HEIGHT])
				{
					int x = target[PARAM_X] / 4096 + (AppData.Random(info[INFO_WIDTH]) - info[INFO_WIDTH] / 2);
					int y = AppData.ClampMax(target[PARAM_Y] / 4096 - AppData.Random(info[INFO_HEIGHT] / 2), 0);
					AddObject(OBJTYPE_EXPL_L, x * 4096, y * 4096, 0, 0);
				}
				AppData.ERR_OBJ_LINE = 24;
				// At frame 60 the battle resolves: either this enemy is removed or the ship sinks
				// and the next queued ship engages.
				if (battleFrame_ >= 60)
				{
					if (hp_ <= 0)
					{
						AppData.ERR_OBJ_LINE = 25;
						apdat_.AddPopupMessage(0, Language.LT("消灭了『<0>』", name_));
						// Increments the stored counter, bounded at int.MaxValue through ClampMax.
						apdat_.save_.ints[10] = AppData.ClampMax(apdat_.save_.ints[10] + 1, int.MaxValue);
						apdat_.ExecuteScript(script_, true, apdat_.save_.strs[0] + "," + name_ + "," + battleShip_.name_);
						exist_ = false;
						battleShip_.enemy_ = null;
						battleShip_ = null;
						battleState_ = BSTATE_NONE;
						// Queued ships are released along with the active one.
						for (int j = 0; j < battleChangeShip_.Size(); j++)
						{
							Ship e = (Ship)(battleChangeShip_.ElementAt(j));
							e.enemy_ = null;
						}
						battleChangeShip_.RemoveAllElements();
						// The route opens only when no other existing occupier shares this point_.
						if (action_ == ACT_OCCUPY && !apdat_.countries_[point_].isOpenedRoute_)
						{
							bool leastFlag = true;
							for (int i = 0; i < apdat_.enemies_.Length; i++)
							{
								if (apdat_.enemies_[i].exist_ && apdat_.enemies_[i].point_ == point_ && apdat_.enemies_[i].action_ == ACT_OCCUPY) leastFlag = false;
							}
							if (leastFlag)
							{
								apdat_.countries_[point_].OpenRoute(true);
							}
						}

						AppData.ERR_OBJ_LINE = 26;
						if (action_ == ACT_OCCUPY)
						{
							isInfest_ = false;
						}
					}
					else
					{
						AppData.ERR_OBJ_LINE = 27;
						if (battleShip_.type_ == Ship.TYPE_MISSILE && !apdat_.CheckAlreadyEvent(41))
						{
							Seb resSeb = apdat_.resCom_.seb[13];

							AppData.ERR_OBJ_LINE = 28;
							int minDist = int.MaxValue;
							int minPoint = -1;
							// Finds the country (from index 1) whose anchor is nearest the ship's
							// map position, by squared distance.
							for (int j = 1; j < apdat_.countries_.Length; j++)
							{
								int[] spr = resSeb.GetSprite(j, 1);
								int cx = spr[6] - (int)battleShip_.mapX_ / 4096;
								int cy = spr[7] - (int)battleShip_.mapY_ / 4096;
								int dist = cx * cx + cy * cy;
								if (minDist > dist)
								{
									minDist = dist;
									minPoint = j;
								}
							}
							if (minPoint != -1)
							{
								apdat_.ExecEvent(41, apdat_.save_.strs[0] + "\t" + battleShip_.name_ + "\t" + name_ + "\t" + apdat_.countries_[minPoint].name_);
								apdat_.save_.ints[31] = minPoint;
							}
						}
						AppData.ERR_OBJ_LINE = 29;
						apdat_.AddPopupMessage(0, Language.LT("『<0>』沉没了", battleShip_.name_));
						battleShip_.RemoveShip();
						battleShip_ = null;
						AppData.ERR_OBJ_LINE = 30;
						// The sunk ship's place is taken by the head of the queue through a new
						// StartBattle.
						if (battleChangeShip_.Size() > 0)
						{
							Ship changeShip = (Ship)(battleChangeShip_.FirstElement());
							battleChangeShip_.RemoveElementAt(0);
							StartBattle(changeShip);
						}
						else
						{
							battleState_ = BSTATE_NONE;
						}
						AppData.ERR_OBJ_LINE = 31;
					}
				}
				else if (battleFrame_ > 10)
				{
					// From frame 11, the returning enemy snaps onto the camera once it is within
					// one velocity step.
					if (target == eni)
					{
						int dx = ply[PARAM_X] - cam[PARAM_X];
						if (JMath.Abs(dx) < JMath.Abs(ply[PARAM_VX]))
						{
							ply[PARAM_X] = cam[PARAM_X];
							ply[PARAM_VX] = 0;
						}
					}
				}
				else if (battleFrame_ == 10)
				{
					// At frame 10, after a ship is sunk, this enemy re-enters 200 px away, moving
					// back at 4 px/frame.
					if (target == eni)
					{
						ply[PARAM_X] = cam[PARAM_X] + dir * 4096 * 200;
						ply[PARAM_VX] = -dir * 4096 * 4;
					}
				}
				else if (battleFrame_ == 1)
				{
					// At frame 1, the loser drifts 1 px/frame away from its opponent and sinks 1
					// px/frame, and the camera stops following.
					target[PARAM_VX] = -dir * 4096;
					target[PARAM_VY] = 4096;
					cameraLinkObject_ = null;
				}
			}
		}
		AppData.ERR_OBJ_FUNC = "";
		AppData.ERR_OBJ_LINE = 0;
	}

	/// <summary>
	/// Returns false while the swap animation runs and true once the incoming ship has arrived.
	/// </summary>
	public bool ShipChange()
	{
		int[] eni = (int[])(objects_.ElementAt(FIXED_OBJ_SHIP));
		int[] chg = SearchObject(OBJTYPE_CHANGE_SHIP);
		int dir = shipInfo_[INFO_DIR] * 2 - 1;

		int sbase = shipChangeBaseX_;
		int ebase = shipChangeBaseX_ - SHIP_CHANGE_DIST * dir * 4096;
		// Both ships close 1/5 of their remaining distance each frame, so the first step covers 36
		// of 180 px.
		eni[PARAM_X] += (ebase - eni[PARAM_X]) / 5;
		chg[PARAM_X] += (sbase - chg[PARAM_X]) / 5;
		if (JMath.Abs(sbase - chg[PARAM_X]) < 4096)
		{
			chg[PARAM_X] = sbase;
			// Takes over the incoming ship's view data and its first INFO_END parameters, then
			// restores the type so record 2 stays the ship. The queue head becomes battleShip_.
			JSystem.Arraycopy(changeShipInfo_, 0, shipInfo_, 0, changeShipInfo_.Length);
			JSystem.Arraycopy(chg, 0, eni, 0, changeShipInfo_.Length);
			eni[PARAM_TYPE] = OBJTYPE_SHIP;
			battleShip_.enemy_ = null;
			battleShip_ = (Ship)(battleChangeShip_.FirstElement());
			battleChangeShip_.RemoveElementAt(0);
			objects_.RemoveElement(chg);

			return true;
		}
		shipChangeFrame_++;

		return false;
	}

	/// <summary>
	/// Script keyed on battleFrame_: back off 1 px/frame until 39, then lunge. Soldiers excite
	/// before 60 and shoot at 60, the ship brakes from 70, fires at 75, and after that the hit is
	/// tracked.
	/// </summary>
	private int AttackCannonShip(int[] fromParam, int[] fromInfo, int[] toParam, int[] toInfo)
	{
		int dir = fromInfo[INFO_DIR] * 2 - 1;
		int sdist = -dir;
		if (battleFrame_ > 75)
		{
			int[] cap = SearchObject(OBJTYPE_CANNON);
			if (cap == null)
			{
				// After a hit removes the cannonball, the target's knockback decays to 75% per
				// frame; under 1 px the attack ends with 0.
				toParam[PARAM_VX] = toParam[PARAM_VX] * 75 / 100;
				if (JMath.Abs(toParam[PARAM_VX]) < 4096) return 0;
			}
			else
			{
				int[] rect = GetHitRect(toInfo, toParam);
				// The tested edge is the target's near side: its right edge when it sits left of
				// the shooter.
				if (toParam[PARAM_X] < fromParam[PARAM_X]) rect[0] += rect[2];
				// The hit test checks whether the cannonball has crossed the edge in its direction
				// of travel.
				if ((0 < cap[PARAM_VX] && rect[0] <= cap[PARAM_X]) || (cap[PARAM_VX] < 0 && cap[PARAM_X] <= rect[0]))
				{
					objects_.RemoveElement(cap);
					AddObject(OBJTYPE_EXPL_S, rect[0], rect[1], 0, 0);

					toParam[PARAM_VX] = (-sdist) * 4096 * 20;
					cameraLinkObject_ = toParam;
					return 1;
				}
				else if ((0 < cap[PARAM_VX] && rect[0] <= cap[PARAM_X] + cap[PARAM_VX]) || (cap[PARAM_VX] < 0 && cap[PARAM_X] + cap[PARAM_VX] <= rect[0]))
				{
					if (toInfo == shipInfo_ && battleChangeShip_.Size() > 0)
					{
						StartShipChange();
					}
				}
			}
		}
		else if (battleFrame_ == 75)
		{
			int[] ppos = GetShotPos(fromInfo, fromParam);
			int[] rect = GetHitRect(toInfo, toParam);
			if (toParam[PARAM_X] < fromParam[PARAM_X]) rect[0] += rect[2];
			// Targets at or above the muzzle are shot level.
			if (rect[1] <= ppos[1]) { rect[1] = ppos[1]; }
			Vector3D va = new Vector3D(rect[0] - ppos[0], rect[1] - ppos[1], 0);
			va.Normalize();
			va.x_ *= 4096;
			va.y_ *= 4096;
			AddObject(OBJTYPE_SMOKE, ppos[0], ppos[1], 0, 0);
			// The unit vector times 4096*20 gives a speed of 20 px per frame.
			int[] cap = AddObject(OBJTYPE_CANNON, ppos[0], ppos[1], (int)(va.x_ * 20), (int)(va.y_ * 20));
			cameraLinkObject_ = cap;
			fromParam[PARAM_VX] = 0;
			if (toInfo == shipInfo_)
			{
				shipBkPosX_ = toParam[PARAM_X];
				shipBkPosY_ = toParam[PARAM_Y];
			}
		}
		else if (battleFrame_ >= 70)
		{
			fromParam[PARAM_VX] = AppData.Clamp(fromParam[PARAM_VX] - dir * 4096 * 5, -0x400 * 80, 0x400 * 80);
		}
		else if (battleFrame_ >= 40)
		{
			if (battleFrame_ == 60)
			{
				soldierState_ = SSTATE_SHOT;
				soldierShotFrame_ = 0;
			}
			else if (battleFrame_ < 60)
			{
				soldierState_ = SSTATE_EXCITE;
			}
			fromParam[PARAM_VX] = AppData.Clamp(fromParam[PARAM_VX] + dir * 4096, -0x400 * 80, 0x400 * 80);
		}
		else if (battleFrame_ >= 0)
		{
			fromParam[PARAM_VX] = 4096 * -dir;
		}
		return -1;
	}

	/// <summary>
	/// Script: silos rise at 10 and hold at 20, then launch one by one at 25, 35 and 45. The camera
	/// pans ahead from 60, then locks on the target at 90. Missiles drop at 100, 110 and 120, each
	/// hit returning 1.
	/// </summary>
	private int AttackMissileShip(int[] fromParam, int[] fromInfo, int[] toParam, int[] toInfo)
	{
		int dir = fromInfo[INFO_DIR] * 2 - 1;
		int sdist = -dir;
		int[] cam = (int[])(objects_.ElementAt(FIXED_OBJ_CAMERA));
		if (battleFrame_ > 90)
		{
			if (battleFrame_ == 90 + 10 || battleFrame_ == 90 + 20 || battleFrame_ == 90 + 30)
			{
				int type = OBJTYPE_MISSILE_DOWN_L;
				if (fromInfo[INFO_DIR] == 1) type = OBJTYPE_MISSILE_DOWN_R;
				// Each missile starts 60 px to the target's side and 60 px above it, diving 20
				// px/frame sideways and downward.
				AddObject(type, toParam[PARAM_X] + 60 * sdist * 4096, toParam[PARAM_Y] - 0x400 * 240, 20 * -sdist * 4096, 0x400 * 80);
			}
			// Once hit, the target bounces: crossing the waterline spawns a splash and reverses
			// vertical speed at half strength. After the third drop it ends when horizontal speed
			// falls under 2 px.
			if (toParam[PARAM_VX] != 0 && toParam[PARAM_VY] != 0)
			{
				if (toParam[PARAM_Y] > 0)
				{
					AddObject(OBJTYPE_WATER, toParam[PARAM_X] + -sdist * 4096 * 15, 0x800 * 100 - toParam[PARAM_VY] * 5, 0, -0x800 * 20);
					toParam[PARAM_VY] = -toParam[PARAM_VY] * 50 / 100;
					toParam[PARAM_Y] = toParam[PARAM_VY];
					toParam[PARAM_VX] = toParam[PARAM_VX] * 75 / 100;
					if (battleFrame_ > 90 + 30 && JMath.Abs(toParam[PARAM_VX]) < 4096 * 2 - 1)
					{
						return 0;
					}
				}
				else
				{
					toParam[PARAM_VY] += 4096;
				}
			}
			int[] msl = SearchObject(OBJTYPE_MISSILE_DOWN_L);
			if (msl == null) msl = SearchObject(OBJTYPE_MISSILE_DOWN_R);
			if (msl != null)
			{
				int[] rect = GetHitRect(toInfo, toParam);
				// A missile hits when it reaches the top of the target's hit rectangle.
				if (msl[PARAM_Y] >= rect[1])
				{
					AddObject(OBJTYPE_EXPL_L, rect[0] + rect[2] / 2, rect[1] + 0x400 * 20, 0, 0);
					objects_.RemoveElement(msl);
					toParam[PARAM_VX] += -10 * sdist * 4096;
					if (toParam[PARAM_VY] < 0) toParam[PARAM_VY] *= -1;
					toParam[PARAM_VY] += 10240 - toParam[PARAM_Y];
					return 1;
				}
			}
		}
		else if (battleFrame_ == 90)
		{
			cameraLinkObject_ = toParam;
			cam[PARAM_VX] = 0;
		}
		else if (battleFrame_ > 60)
		{
			cam[PARAM_VX] = AppData.Clamp(cam[PARAM_VX] + dir * 4096 * 4, -0x400 * 160, 0x400 * 160);
		}
		else if (battleFrame_ == 60)
		{
			cameraLinkObject_ = null;
		}
		else if (battleFrame_ == 45)
		{
			missileSilo_[2][PARAM_TYPE] = OBJTYPE_MISSILE_ATK;
		}
		else if (battleFrame_ == 35)
		{
			missileSilo_[1][PARAM_TYPE] = OBJTYPE_MISSILE_ATK;
		}
		else if (battleFrame_ == 25)
		{
			missileSilo_[0][PARAM_TYPE] = OBJTYPE_MISSILE_ATK;
		}
		else if (battleFrame_ == 20)
		{
			soldierState_ = SSTATE_SHOT;
			soldierShotFrame_ = 0;
			missileSilo_[0][PARAM_VY] = missileSilo_[1][PARAM_VY] = missileSilo_[2][PARAM_VY] = 0;
		}
		else if (battleFrame_ <= 10)
		{
			if (battleFrame_ == 10)
			{
				soldierState_ = SSTATE_EXCITE;
				int[] spr = apdat_.resBattleSeb_.seb[23].GetSprite(fromInfo[INFO_DIR], 0);
				// Three silos are placed 0, 5 and 10 px along the facing from the body anchor,
				// rising 1/8 px per frame.
				missileSilo_[2] = AddObject(OBJTYPE_MISSILE_SILO, fromParam[PARAM_X] + (spr[6] + (dir) * 10) * 4096, fromParam[PARAM_Y] + spr[7] * 4096 + 0x400 * 20, 0, -0x400 * 2);
				missileSilo_[1] = AddObject(OBJTYPE_MISSILE_SILO, fromParam[PARAM_X] + (spr[6] + (dir) * 5) * 4096, fromParam[PARAM_Y] + spr[7] * 4096 + 0x400 * 20, 0, -0x400 * 2);
				missileSilo_[0] = AddObject(OBJTYPE_MISSILE_SILO, fromParam[PARAM_X] + (spr[6] + (dir) * 0) * 4096, fromParam[PARAM_Y] + spr[7] * 4096 + 0x400 * 20, 0, -0x400 * 2);
			}
		}
		return -1;
	}

	/// <summary>
	/// Script: close in until 24, sink from 25, breach with splashes every other frame, then leap
	/// at 45 rising 35 px/frame with 60% damping per frame. It dives at 57, hits at 61, reappears
	/// 160 px beyond at 80, and flips back and ends at 120.
	/// </summary>
	private int AttackTuna(int[] fromParam, int[] fromInfo, int[] toParam, int[] toInfo)
	{
		int dir = fromInfo[INFO_DIR] * 2 - 1;
		int sdist = -dir;
		if (battleFrame_ == 90 + 30)
		{
			fromInfo[INFO_DIR] = (fromInfo[INFO_DIR] + 1) % 2;
			return 0;
		}
		else if (battleFrame_ == 90 - 10)
		{
			fromInfo[INFO_SEB] = 21;
			fromInfo[INFO_DIR] = (fromInfo[INFO_DIR] + 1) % 2;
			fromParam[PARAM_X] = toParam[PARAM_X] + (dir) * 160 * 4096;
			fromParam[PARAM_Y] = 0x400 * 20;
			fromParam[PARAM_VY] = 0;
			fromParam[PARAM_VX] = (-dir) * 10 * 4096;
		}
		else if (battleFrame_ > 62)
		{
			toParam[PARAM_VX] = toParam[PARAM_VX] * 75 / 100;
			// Between 63 and 79 the target's knockback decays and stops under 1 px.
			if (JMath.Abs(toParam[PARAM_VX]) < 4096) toParam[PARAM_VX] = 0;
		}
		else if (battleFrame_ == 61)
		{
			AddObject(OBJTYPE_EXPL_S, fromParam[PARAM_X], fromParam[PARAM_Y], 0, 0);
			toParam[PARAM_VX] = -sdist * 4096 * 20;
			cameraLinkObject_ = toParam;
			AddObject(OBJTYPE_WATER, fromParam[PARAM_X] + (dir) * 4096 * 10, 0x400 * 100, 0, -0x400 * 40);
			AddObject(OBJTYPE_WATER, fromParam[PARAM_X], 0x400 * 100, 0, -0x400 * 40);
			return 1;
		}
		else if (battleFrame_ >= 57)
		{
			fromParam[PARAM_VY] = 0x400 * 80;
			fromInfo[INFO_SEB] = 22;
		}
		else if (battleFrame_ > 45)
		{
			fromParam[PARAM_VY] = fromParam[PARAM_VY] * 60 / 100;
		}
		else if (battleFrame_ == 45)
		{
			fromParam[PARAM_Y] = 0x400 * 40;
			fromParam[PARAM_VY] = -0x400 * 140;
			AddObject(OBJTYPE_WATER, fromParam[PARAM_X], 0x400 * 100, 0, -0x400 * 40);
		}
		else if (battleFrame_ > 25)
		{
			if (fromParam[PARAM_Y] < 0x400 * 40 && battleFrame_ % 2 == 0)
			{
				AddObject(OBJTYPE_WATER, fromParam[PARAM_X], 0x400 * 140, 0, -0x400 * 40);
			}
		}
		else if (battleFrame_ == 25)
		{
			fromParam[PARAM_VY] = 4096;
		}
		else if (battleFrame_ >= 0)
		{
			fromParam[PARAM_VX] = AppData.Clamp(fromParam[PARAM_VX] + dir * 4096, -0x400 * 80, 0x400 * 80);
		}
		return -1;
	}

	/// <summary>
	/// Script with jumps in battleFrame_: surface, splash and charge until speed fades, then jump
	/// to 1000. A ship swap may start at 1004 and the arm spawns at 1005. The target follows the
	/// arm until frame 36 of its animation, then the script jumps to 2000 for bouncing. It ends at
	/// 20300 at the latest.
	/// </summary>
	private int AttackKrakenArm(int[] fromParam, int[] fromInfo, int[] toParam, int[] toInfo)
	{
		int dir = fromInfo[INFO_DIR] * 2 - 1;
		int sdist = -dir;
		if (battleFrame_ >= 20300)
		{
			return 0;
		}
		else if (battleFrame_ >= 2000)
		{
			if (toParam[PARAM_Y] > 0)
			{
				AddObject(OBJTYPE_WATER, toParam[PARAM_X] + -sdist * 4096 * 15, 0x800 * 100 - toParam[PARAM_VY] * 5, 0, -0x800 * 20);
				toParam[PARAM_VY] = -toParam[PARAM_VY] * 50 / 100;
				toParam[PARAM_Y] = toParam[PARAM_VY];
				toParam[PARAM_VX] = toParam[PARAM_VX] * 75 / 100;
				if (JMath.Abs(toParam[PARAM_VX]) < 4096 * 2 - 1)
				{
					return 0;
				}
			}
			else
			{
				toParam[PARAM_VY] += 4096;
			}
		}
		else if (battleFrame_ > 1005)
		{
			int[] arm = SearchObject(OBJTYPE_KRAKEN_ARM);
			int[] spr = apdat_.resBattleSeb_.seb[19].GetSprite(arm[PARAM_FRAME], 0);
			if (spr == null)
			{
				toParam[PARAM_X] = shipBkPosX_;
				toParam[PARAM_Y] = shipBkPosY_;
			}
			else
			{
				// While held, the target tracks the arm sprite's anchor plus half its width and
				// its full height, relative to the saved position.
				toParam[PARAM_X] = shipBkPosX_ + (spr[6] + spr[4] / 2) * 4096;
				toParam[PARAM_Y] = shipBkPosY_ + ((spr[7]) + spr[5]) * 4096;
			}
			// Arm frames 8 and 18 are the two hits.
			if (arm[PARAM_FRAME] == 8 || arm[PARAM_FRAME] == 18)
			{
				int[] rect = GetHitRect(toInfo, toParam);
				AddObject(OBJTYPE_EXPL_L, rect[0] + rect[2] / 2, rect[1] + 0x400 * 20, 0, 0);
				return 1;
			}
			else if (arm[PARAM_FRAME] == 36)
			{
				toParam[PARAM_VX] = -sdist * 4096 * 30;
				battleFrame_ = 2000;
			}
		}
		else if (battleFrame_ == 1005)
		{
			AddObject(OBJTYPE_KRAKEN_ARM, toParam[PARAM_X], 0, 0, 0);
			cameraLinkObject_ = toParam;
			if (toInfo == shipInfo_)
			{
				shipBkPosX_ = toParam[PARAM_X];
				shipBkPosY_ = toParam[PARAM_Y];
			}
		}
		else if (battleFrame_ == 1004)
		{
			if (toInfo == shipInfo_ && battleChangeShip_.Size() > 0)
			{
				StartShipChange();
			}
		}
		else if (battleFrame_ < 1000)
		{
			if (battleFrame_ >= 70)
			{
				fromParam[PARAM_VX] = AppData.Clamp(fromParam[PARAM_VX] - dir * 4096, -0x400 * 80, 0x400 * 80);
				if (JMath.Abs(fromParam[PARAM_VX]) < 4096)
				{
					fromParam[PARAM_VX] = 0;
					battleFrame_ = 1000;
				}
			}
			else if (battleFrame_ > 20)
			{
				fromParam[PARAM_VX] = AppData.Clamp(fromParam[PARAM_VX] + dir * 4096, -0x400 * 80, 0x400 * 80);
			}
			else if (battleFrame_ == 20)
			{
				fromParam[PARAM_VY] = 0;
			}
			else if (battleFrame_ == 8)
			{
				AddObject(OBJTYPE_WATER, fromParam[PARAM_X] - 0x400 * 80, 0x400 * 100, 0, -0x800 * 20);
				AddObject(OBJTYPE_WATER, fromParam[PARAM_X], 0x400 * 100, 0, -0x800 * 20);
				AddObject(OBJTYPE_WATER, fromParam[PARAM_X] + 0x400 * 80, 0x400 * 100, 0, -0x800 * 20);
			}
			else if (battleFrame_ >= 2)
			{
				fromParam[PARAM_VY] += 4096;
			}
			else if (battleFrame_ >= 0)
			{
				fromParam[PARAM_VY] -= 8192;
			}
		}

		return -1;
	}

	/// <summary>
	/// Puts the incoming ship SHIP_CHANGE_DIST px behind the current one, facing the same way, and
	/// records the current X as the spot it will take.
	/// </summary>
	private void StartShipChange()
	{
		int dir = shipInfo_[INFO_DIR] * 2 - 1;
		shipChanging_ = true;
		UpdateChangeShipInfo((Ship)(battleChangeShip_.FirstElement()), shipInfo_[INFO_DIR]);
		int[] chg = (int[])(objects_.ElementAt(FIXED_OBJ_SHIP));
		AddObject(OBJTYPE_CHANGE_SHIP, chg[PARAM_X] - SHIP_CHANGE_DIST * dir * 4096, 0, 0, 0);
		shipChangeBaseX_ = chg[PARAM_X];
		shipChangeFrame_ = 0;
	}

	/// <summary>
	/// The muzzle point is the layer-0 anchor of the ship sprite, in 1/4096 px.
	/// </summary>
	private int[] GetShotPos(int[] info, int[] param)
	{
		int[] sprPly = apdat_.resBattleSeb_.seb[info[INFO_SEB]].GetSprite(info[INFO_DIR], 0);
		int[] ret = { param[PARAM_X] + sprPly[6] * 4096, param[PARAM_Y] + sprPly[7] * 4096 };
		return ret;
	}

	/// <summary>
	/// Returns {x, y, width, height} in 1/4096 px, built from the layer-1 sprite's anchor and size
	/// fields.
	/// </summary>
	private int[] GetHitRect(int[] info, int[] param)
	{
		int[] sprEni = apdat_.resBattleSeb_.seb[info[INFO_SEB]].GetSprite(info[INFO_DIR], 1);
		int cx = param[PARAM_X] + sprEni[6] * 4096;
		int cy = param[PARAM_Y] + sprEni[7] * 4096;
		return new[] { cx, cy, sprEni[4] * 4096, sprEni[5] * 4096 };
	}

	/// <summary>
	/// The front layer moves twice as far as the back one. The modulo keeps both offsets inside one
	/// 480 px tile.
	/// </summary>
	private void MoveViewSea(int direction, int rapid)
	{
		int max = 480 * 1024;
		if (direction == DIR_LEFT)
		{
			seaBackX_ = (seaBackX_ - rapid + max) % max;
			seaFrontX_ = (seaFrontX_ - 2 * rapid + max) % max;
		}
		else
		{
			seaBackX_ = (seaBackX_ + rapid + max) % max;
			seaFrontX_ = (seaFrontX_ + 2 * rapid + max) % max;
		}

	}

	/// <summary>
	/// Map icon: the sprite from bank 10 + type_ with dir_ as its frame, plus bank 21 drawn 10 px
	/// above.
	/// </summary>
	public void Draw(Graphics g, int x, int y)
	{
		x += x_ / 4096;
		y += y_ / 4096;
		apdat_.resMap_.seb[10 + type_].DrawFrame(g, x, y, apdat_.resMap_.img, dir_);
		apdat_.resMap_.seb[21].Draw(g, x, y - 10, apdat_.resMap_.img);
	}

	public void DrawView(Graphics g, int x, int y, int width, int height)
	{
		int dir = battleDir_ * 2 - 1;

		g.SetClip(x, y, width, height);
		if (battleState_ == BSTATE_NONE)
		{
			int rate = 0;
			// The sine of the phase sets a vertical bob of a few pixels, halved on one half of the
			// cycle, with a different sign and amplitude per type.
			float idx = (float)waveAngle_ / 4096;
			if (type_ == Ship.TYPE_RAFT)
			{
				rate = -(int)((JMath.Sin(idx) - 1) * 2);
				if (waveAngle_ > 0x800) { rate /= 2; }
			}
			else if (type_ == Ship.TYPE_GALLEON || type_ == Ship.TYPE_MISSILE)
			{
				rate = -(int)((JMath.Sin(idx) - 1) * 3);
				if (waveAngle_ > 0x800) { rate /= 2; }
			}
			else if (type_ == Ship.TYPE_KRAKEN)
			{
				rate = -(int)((JMath.Sin(idx) + 1) * 3);
				if (waveAngle_ < 0x800) { rate /= 2; }
			}
			else if (type_ == Ship.TYPE_TUNA)
			{
				rate = -(int)((JMath.Sin(idx) + 1) * 3);
				if (waveAngle_ < 0x800) { rate /= 2; }
			}
			int btx = x + width / 2;
			int bty = y + height + rate - 6;
			apdat_.resBattleSeb_.seb[6].Draw(g, x + seaBackX_ / 4096, y, apdat_.resBattleImg_.img);

			DrawViewShip(g, btx, bty, myInfo_, dir_, x, y, width, height);

			apdat_.resBattleSeb_.seb[7].Draw(g, x + seaFrontX_ / 4096, y + height, apdat_.resBattleImg_.img);
		}
		else
		{
			int btx = x + width / 2;
			int bty = y + height - 6;
			int[] cam = (int[])(objects_.ElementAt(FIXED_OBJ_CAMERA));
			int[] ply = (int[])(objects_.ElementAt(FIXED_OBJ_MY));
			int[] eni = (int[])(objects_.ElementAt(FIXED_OBJ_SHIP));
			apdat_.resBattleSeb_.seb[6].Draw(g, x + seaBackX_ / 4096, y, apdat_.resBattleImg_.img);
			// Starts at 1 to skip the camera record; everything is placed relative to the camera,
			// centred horizontally and 6 px above the bottom.
			for (int i = 1; i < objects_.Size(); i++)
			{
				int[] o = (int[])(objects_.ElementAt(i));
				int type = o[PARAM_TYPE];
				int px = btx + (o[PARAM_X] - cam[PARAM_X]) / 4096;
				int py = bty + (o[PARAM_Y] - cam[PARAM_Y]) / 4096;

				if (type == OBJTYPE_MY)
				{
					DrawViewShip(g, px, py, myInfo_, myInfo_[INFO_DIR], x, y, width, height);
				}
				if (type == OBJTYPE_SHIP)
				{
					DrawViewShip(g, px, py, shipInfo_, shipInfo_[INFO_DIR], x, y, width, height);
				}
				if (type == OBJTYPE_CHANGE_SHIP)
				{
					DrawViewShip(g, px, py, changeShipInfo_, changeShipInfo_[INFO_DIR], x, y, width, height);
				}

				int img = -1;
				if (type == OBJTYPE_SMOKE) img = 8;
				if (type == OBJTYPE_EXPL_S) img = 4;
				if (type == OBJTYPE_EXPL_L) img = 5;
				if (type == OBJTYPE_CANNON) img = 2;
				if (type == OBJTYPE_WORKER_FLY_L || type == OBJTYPE_WORKER_FLY_R) img = 11;
				if (type == OBJTYPE_WORKER_DIVE_R || type == OBJTYPE_WORKER_DIVE_L) img = 12;
				if (type == OBJTYPE_WATER) img = 17;
				if (type == OBJTYPE_KRAKEN_ARM) img = 19;
				// Silos are clipped at a line derived from the deck of the ship in the current
				// role, so missiles seem to come out of the hull.
				if (type == OBJTYPE_MISSILE_SILO || type == OBJTYPE_MISSILE_UP || type == OBJTYPE_MISSILE_ATK)
				{
					int[] rins = myInfo_;
					int[] tins = ply;
					if (battleState_ == BSTATE_DEFENSE)
					{
						rins = shipInfo_;
						tins = eni;
					}
					int[] spf = apdat_.resBattleSeb_.seb[23].GetSprite(0, 4);
					int ey = bty + (tins[PARAM_Y] - cam[PARAM_Y]) / 4096 + spf[7] + 1;
					g.SetClip(x, y, width, ey - y);
					if (type == OBJTYPE_MISSILE_SILO) apdat_.resBattleSeb_.seb[27].DrawFrame(g, px, py, apdat_.resBattleImg_.img, o[PARAM_FRAME]);
					if (type == OBJTYPE_MISSILE_UP) apdat_.resBattleSeb_.seb[24].DrawFrame(g, px, py, apdat_.resBattleImg_.img, o[PARAM_FRAME]);
					if (type == OBJTYPE_MISSILE_ATK) apdat_.resBattleSeb_.seb[28].DrawFrame(g, px, py, apdat_.resBattleImg_.img, o[PARAM_FRAME]);
					g.SetClip(x, y, width, height);
				}

				if (type == OBJTYPE_MISSILE_DOWN_L) img = 25;
				if (type == OBJTYPE_MISSILE_DOWN_R) img = 26;

				if (img != -1)
				{
					apdat_.resBattleSeb_.seb[img].DrawFrame(g, px, py, apdat_.resBattleImg_.img, o[PARAM_FRAME]);
				}
			}
			apdat_.resBattleSeb_.seb[7].Draw(g, x + seaFrontX_ / 4096, y + height, apdat_.resBattleImg_.img);
		}
		// The swap banner's two halves slide in 30 px per frame from -40 and 280 toward 120.
		if (shipChanging_)
		{
			apdat_.resBattleSeb_.seb[29].DrawFrame(g, AppData.ClampMax(-40 + shipChangeFrame_ * 30, 120), y + height / 3, apdat_.resBattleImg_.img, 0);
			apdat_.resBattleSeb_.seb[29].DrawFrame(g, AppData.ClampMin(280 - shipChangeFrame_ * 30, 120), y + height / 3, apdat_.resBattleImg_.img, 1);
		}

		g.ClearClip();
	}

	/// <summary>
	/// Draws the hull, an extra layer for this enemy only, and then one soldier per remaining crew
	/// member, clipped at the hull's layer-4 line so they sit inside it.
	/// </summary>
	private void DrawViewShip(Graphics g, int x, int y, int[] info, int dir, int clipX, int clipY, int clipW, int clipH)
	{
		Seb shipSeb = apdat_.resBattleSeb_.seb[info[INFO_SEB]];
		int[] spr = null;

		shipSeb.DrawFrame(g, x, y, apdat_.resBattleImg_.img, dir);
		if (info == myInfo_)
		{
			spr = shipSeb.GetSprite(dir, 2);
			if (spr != null)
			{
				apdat_.resBattleSeb_.seb[9].DrawFrame(g, x + spr[6], y + spr[7], apdat_.resBattleImg_.img, dir);
			}
		}
		int num = 0;
		if (info == myInfo_)
		{
			num = apdat_.GetShipNumSoldiers(type_, hp_, hpMax_);
		}
		else
		{
			num = apdat_.GetShipNumSoldiers(battleShip_.type_, battleShip_.hp_, battleShip_.hpMax_);
		}
		if (num > 0)
		{
			spr = shipSeb.GetSprite(dir, LAYER_CLIP);
			if (spr != null)
			{
				int by = y + spr[7];
				if (by < clipY + clipH)
				{
					g.SetClip(clipX, clipY, clipW, by - clipY);
				}
			}
			spr = shipSeb.GetSprite(dir, LAYER_SOLDIER);
			if (spr != null)
			{
				int sdist = dir * 2 - 1;
				for (int i = 0; i < num; i++)
				{
					int st = 10;
					int sf = 0;
					// Only the attacking side animates; its last soldier plays the shot and the
					// others loop the excited animation.
					if ((info == myInfo_ && battleState_ == BSTATE_ATTACK) || (info == shipInfo_ && battleState_ == BSTATE_DEFENSE))
					{
						if (soldierState_ == SSTATE_SHOT && i == (num - 1))
						{
							if (info[INFO_DIR] == DIR_LEFT)
							{
								st = 14;
							}
							else
							{
								st = 16;
							}
							sf = soldierShotFrame_;
						}
						else if (soldierState_ == SSTATE_EXCITE || soldierState_ == SSTATE_SHOT)
						{
							if (info[INFO_DIR] == DIR_LEFT)
							{
								st = 13;
							}
							else
							{
								st = 15;
							}
							sf = soldierLoopFrame_ % apdat_.resBattleSeb_.seb[st].GetMaxFrame();
						}
					}
					apdat_.resBattleSeb_.seb[st].DrawFrame(g, x + spr[6] + (sdist) * (i) * 8, y + spr[7], apdat_.resBattleImg_.img, sf);
					// After frame 5 of the shot, a localized callout is drawn over the shooter.
					// For missile ships it stops after frame 19 (for the opposing ship, only with
					// bank 14).
					if (sf > 5 && (st == 14 || st == 16))
					{
						if (info == shipInfo_ && battleShip_.type_ == Ship.TYPE_MISSILE && sf > (19) && st == 14) continue;
						if (info == myInfo_ && type_ == Ship.TYPE_MISSILE && sf > (19)) continue;
						int tx = 0;
						if (st == 14)
							tx = x + spr[6] + (sdist) * (i) * 8 - 20;
						else if (st == 16)
							tx = x + spr[6] + (sdist) * (i) * 8 - 2;
						AppData.DrawTextLayout(g, Language.LT("开炮！", ""),
							tx - 2, y + spr[7] - 25, 24, 7, Graphics.GetColorOfRGB(0, 0, 0), 7, 0x22);
					}
				}
			}
			g.SetClip(clipX, clipY, clipW, clipH);
		}
	}

	/// <summary>
	/// Entering attack sets the facing from the sign of the path's x extent, and the state changes
	/// whatever is passed.
	/// </summary>
	public void ChangeState(int state)
	{
		if (state == STATE_ATTACK)
		{
			int[] sprFromCrystal = apdat_.resCom_.seb[13].GetSprite(0, 1);
			int ax = sprFromCrystal[6];
			int[] sprToCountry = apdat_.resCom_.seb[13].GetSprite(point_, 1);
			int dx = sprToCountry[6] - ax;
			if (dx >= 0)
			{
				dir_ = DIR_LEFT;
			}
			else
			{
				dir_ = DIR_RIGHT;
			}
		}
		state_ = state;
	}

	/// <summary>
	/// A ship that arrives during a battle is only queued; otherwise the battle scene is rebuilt
	/// with the camera and this enemy at 5000 px.
	/// </summary>
	public void StartBattle(Ship ship)
	{
		if (battleShip_ != null)
		{
			battleChangeShip_.AddElement(ship);
			return;
		}
		int[] ap = ship.GetMapPos();
		objects_.RemoveAllElements();
		AddObject(OBJTYPE_CAMERA, 5000 * 4096, 0, 0, 0);
		AddObject(OBJTYPE_MY, 5000 * 4096, 0, 0, 0);
		// The ship is placed 1000 px to the side where it sits on the map and faces back toward
		// this enemy.
		if (x_ / 4096 < ap[0])
		{
			battleDir_ = DIR_RIGHT;
			AddObject(OBJTYPE_SHIP, 6000 * 4096, 0, 0, 0);
		}
		else
		{
			battleDir_ = DIR_LEFT;
			AddObject(OBJTYPE_SHIP, 4000 * 4096, 0, 0, 0);
		}
		cameraLinkObject_ = (int[])(objects_.ElementAt(FIXED_OBJ_MY));
		battleShip_ = ship;
		UpdateEnemyInfo(this, dir_);
		UpdateShipInfo(battleShip_, (battleDir_ + 1) % 2);
		// If this enemy faces away from the ship, the camera first pans to the ship (back attack)
		// and the ship strikes first.
		if (battleDir_ != dir_)
		{
			cameraLinkObject_ = (int[])(objects_.ElementAt(FIXED_OBJ_SHIP));
			ChangeBattleState(BSTATE_BACKATTACK);
		}
		else
		{
			ChangeBattleState(BSTATE_ATTACK);
		}

		// Event 23 runs at once outside the map state; in the map state only its count in
		// eventNum_ is raised.
		if (!apdat_.CheckAlreadyEvent(23))
		{
			if (apdat_.frmGame_.state_ != form.GameForm.STATE_MAP)
			{
				apdat_.ExecEvent(23, null);
			}
			else
			{
				apdat_.eventNum_[23]++;
			}
		}
	}

	/// <summary>
	/// Width and height come from direction-0 body sprite fields 4 and 5.
	/// </summary>
	private void UpdateInfo(int[] info)
	{
		int[] spr = apdat_.resBattleSeb_.seb[info[INFO_SEB]].GetSprite(0, LAYER_BODY);
		info[INFO_WIDTH] = spr[4];
		info[INFO_HEIGHT] = spr[5];
	}

	private void UpdateEnemyInfo(Enemy enemy, int dir)
	{
		myInfo_[INFO_SEB] = GetViewShipSebId(enemy.type_);
		myInfo_[INFO_DIR] = dir;
		UpdateInfo(myInfo_);
	}

	private void UpdateShipInfo(Ship ship, int dir)
	{
		shipInfo_[INFO_SEB] = GetViewShipSebId(ship.type_);
		shipInfo_[INFO_DIR] = dir;
		UpdateInfo(shipInfo_);
	}

	private void UpdateChangeShipInfo(Ship ship, int dir)
	{
		changeShipInfo_[INFO_SEB] = GetViewShipSebId(ship.type_);
		changeShipInfo_[INFO_DIR] = dir;
		UpdateInfo(changeShipInfo_);
	}

	/// <summary>
	/// Appends, so fixed records keep their low indexes.
	/// </summary>
	private int[] AddObject(int type, int x, int y, int vx, int vy)
	{
		return InsertObject(type, x, y, vx, vy, objects_.Size());
	}

	private int[] InsertObject(int type, int x, int y, int vx, int vy, int index)
	{
		int[] o = new int[PARAM_END];
		o[PARAM_TYPE] = type;
		o[PARAM_X] = x;
		o[PARAM_Y] = y;
		o[PARAM_VX] = vx;
		o[PARAM_VY] = vy;
		o[PARAM_FRAME] = 0;
		objects_.InsertElementAt(o, index);

		return o;
	}

	/// <summary>
	/// Returns the first record of the type, or null.
	/// </summary>
	private int[] SearchObject(int type)
	{
		for (int i = 0; i < objects_.Size(); i++)
		{
			int[] o = (int[])(objects_.ElementAt(i));
			if (o[PARAM_TYPE] == type)
			{
				return o;
			}
		}
		return null;
	}

	/// <summary>
	/// Resets the frame counter and both ships' vertical position and velocity. For attack or
	/// defense it also re-centres the scene.
	/// </summary>
	private void ChangeBattleState(int state)
	{
		battleFrame_ = 0;
		int[] cam = (int[])(objects_.ElementAt(FIXED_OBJ_CAMERA));
		int[] ply = (int[])(objects_.ElementAt(FIXED_OBJ_MY));
		int[] eni = (int[])(objects_.ElementAt(FIXED_OBJ_SHIP));
		ply[PARAM_Y] = 0;
		ply[PARAM_VX] = 0;
		ply[PARAM_VY] = 0;
		eni[PARAM_Y] = 0;
		eni[PARAM_VX] = 0;
		eni[PARAM_VY] = 0;
		if (state == BSTATE_ATTACK || state == BSTATE_DEFENSE)
		{
			if (state == BSTATE_ATTACK)
			{
				cameraLinkObject_ = ply;
			}
			else if (state == BSTATE_DEFENSE)
			{
				cameraLinkObject_ = eni;
			}
			int baseX = cameraLinkObject_[PARAM_X];
			ply[PARAM_X] = 5000 * 4096;
			// This enemy returns to 5000 px and the ship to 5000 ± 1000 px by battleDir_. Other
			// effects shift by the linked object's move, so they stay put relative to the camera.
			eni[PARAM_X] = (5000 + 1000 * (battleDir_ * 2 - 1)) * 4096;
			cam[PARAM_X] = cameraLinkObject_[PARAM_X];
			int move = cameraLinkObject_[PARAM_X] - baseX;
			for (int i = FIXED_OBJ_END; i < objects_.Size(); i++)
			{
				int[] o = (int[])(objects_.ElementAt(i));
				o[PARAM_X] += move;
			}
		}
		soldierState_ = SSTATE_WAIT;
		soldierShotFrame_ = 0;
		soldierLoopFrame_ = 0;
		battleState_ = state;
	}

	/// <summary>
	/// Maps a ship type to its battle sprite bank; any type outside 0..10 throws.
	/// </summary>
	public int GetViewShipSebId(int type)
	{
		int[] ids = { 3, 3, 3, 3, 3, 3, 20, 3, 23, 21, 18 };
		return ids[type];
	}

	/// <summary>
	/// Must mirror Deserialize. Ship references are written as indexes into apdat_.ships_ and
	/// object references as indexes into objects_, with -1 for null. Definition fields from Load
	/// are not written.
	/// </summary>
	public void Serialize(OutputStream os)
	{
		StreamUtil.WriteInt(os, x_);
		StreamUtil.WriteInt(os, y_);
		StreamUtil.WriteInt(os, goalX_);
		StreamUtil.WriteInt(os, goalY_);
		StreamUtil.WriteInt(os, dir_);
		StreamUtil.WriteInt(os, frame_);
		StreamUtil.WriteInt(os, state_);
		StreamUtil.WriteInt(os, hp_);
		StreamUtil.WriteInt(os, offense_);
		StreamUtil.WriteInt(os, offset_);
		StreamUtil.WriteInt(os, exist_ ? 1 : 0);
		StreamUtil.WriteInt(os, isInfest_ ? 1 : 0);

		int index = -1;
		if (battleShip_ != null)
		{
			index = apdat_.ships_.IndexOf(battleShip_);
		}
		StreamUtil.WriteInt(os, index);
		StreamUtil.WriteInt(os, battleFrame_);
		StreamUtil.WriteInt(os, battleState_);
		StreamUtil.WriteInt(os, battleDir_);
		StreamUtil.WriteInt(os, shipChanging_ ? 1 : 0);
		StreamUtil.WriteInt(os, shipChangeBaseX_);
		StreamUtil.WriteInt(os, shipChangeFrame_);
		StreamUtil.WriteInt(os, shipBkPosX_);
		StreamUtil.WriteInt(os, shipBkPosY_);
		StreamUtil.WriteInt(os, soldierState_);
		StreamUtil.WriteInt(os, soldierShotFrame_);
		StreamUtil.WriteInt(os, objects_.Size());
		for (int i = 0; i < objects_.Size(); i++)
		{
			int[] o = (int[])(objects_.ElementAt(i));
			for (int j = 0; j < o.Length; j++)
			{
				StreamUtil.WriteInt(os, o[j]);
			}
		}
		if (cameraLinkObject_ == null)
		{
			StreamUtil.WriteInt(os, -1);
		}
		else
		{
			StreamUtil.WriteInt(os, objects_.IndexOf(cameraLinkObject_));
		}
		for (int i = 0; i < myInfo_.Length; i++)
		{
			StreamUtil.WriteInt(os, myInfo_[i]);
		}
		for (int i = 0; i < shipInfo_.Length; i++)
		{
			StreamUtil.WriteInt(os, shipInfo_[i]);
		}
		StreamUtil.WriteInt(os, seaBackX_);
		StreamUtil.WriteInt(os, seaFrontX_);
		StreamUtil.WriteInt(os, waveAngle_);
		StreamUtil.WriteInt(os, healHp_);
		for (int i = 0; i < missileSilo_.Length; i++)
		{
			if (missileSilo_[i] == null)
			{
				StreamUtil.WriteInt(os, -1);
			}
			else
			{
				StreamUtil.WriteInt(os, objects_.IndexOf(missileSilo_[i]));
			}
		}
		StreamUtil.WriteInt(os, battleChangeShip_.Size());
		for (int i = 0; i < battleChangeShip_.Size(); i++)
		{
			Ship s = (Ship)(battleChangeShip_.ElementAt(i));
			StreamUtil.WriteInt(os, apdat_.ships_.IndexOf(s));
		}
	}

	public void Deserialize(InputStream stream)
	{
		x_ = StreamUtil.ReadInt(stream);
		y_ = StreamUtil.ReadInt(stream);
		goalX_ = StreamUtil.ReadInt(stream);
		goalY_ = StreamUtil.ReadInt(stream);
		dir_ = StreamUtil.ReadInt(stream);
		frame_ = StreamUtil.ReadInt(stream);
		state_ = StreamUtil.ReadInt(stream);
		hp_ = StreamUtil.ReadInt(stream);
		offense_ = StreamUtil.ReadInt(stream);
		offset_ = StreamUtil.ReadInt(stream);
		exist_ = StreamUtil.ReadInt(stream) == 1;
		isInfest_ = StreamUtil.ReadInt(stream) == 1;

		int index = StreamUtil.ReadInt(stream);
		if (index == -1)
			battleShip_ = null;
		else
			battleShip_ = (Ship)(apdat_.ships_.ElementAt(index));
		battleFrame_ = StreamUtil.ReadInt(stream);
		battleState_ = StreamUtil.ReadInt(stream);
		battleDir_ = StreamUtil.ReadInt(stream);
		shipChanging_ = StreamUtil.ReadInt(stream) == 1;
		shipChangeBaseX_ = StreamUtil.ReadInt(stream);
		shipChangeFrame_ = StreamUtil.ReadInt(stream);
		shipBkPosX_ = StreamUtil.ReadInt(stream);
		shipBkPosY_ = StreamUtil.ReadInt(stream);
		soldierState_ = StreamUtil.ReadInt(stream);
		soldierShotFrame_ = StreamUtil.ReadInt(stream);
		// Object records are read back in order, so the saved indexes resolve to the same records.
		objects_.RemoveAllElements();
		int size = StreamUtil.ReadInt(stream);
		for (int i = 0; i < size; i++)
		{
			int[] o = new int[PARAM_END];
			for (int j = 0; j < o.Length; j++)
			{
				o[j] = StreamUtil.ReadInt(stream);
			}
			objects_.AddElement(o);
		}
		index = StreamUtil.ReadInt(stream);
		if (index == -1)
		{
			cameraLinkObject_ = null;
		}
		else
		{
			cameraLinkObject_ = (int[])(objects_.ElementAt(index));
		}
		for (int i = 0; i < myInfo_.Length; i++)
		{
			myInfo_[i] = StreamUtil.ReadInt(stream);
		}
		for (int i = 0; i < shipInfo_.Length; i++)
		{
			shipInfo_[i] = StreamUtil.ReadInt(stream);
		}
		seaBackX_ = StreamUtil.ReadInt(stream);
		seaFrontX_ = StreamUtil.ReadInt(stream);
		waveAngle_ = StreamUtil.ReadInt(stream);
		healHp_ = StreamUtil.ReadInt(stream);
		for (int i = 0; i < missileSilo_.Length; i++)
		{
			index = StreamUtil.ReadInt(stream);
			if (index == -1)
			{
				missileSilo_[i] = null;
			}
			else
			{
				missileSilo_[i] = (int[])(objects_.ElementAt(index));
			}
		}
		battleChangeShip_ = new Vector();
		size = StreamUtil.ReadInt(stream);
		for (int i = 0; i < size; i++)
		{
			index = StreamUtil.ReadInt(stream);
			// Queued ships saved with index -1 are dropped.
			if (index != -1)
			{
				battleChangeShip_.AddElement(apdat_.ships_.ElementAt(index));
			}
		}
		// changeShipInfo_ is not in the stream, so it is rebuilt from the queue head with the
		// ship's saved facing.
		if (battleChangeShip_.Size() > 0)
		{
			UpdateChangeShipInfo((Ship)(battleChangeShip_.FirstElement()), shipInfo_[INFO_DIR]);
		}
	}
}
}
