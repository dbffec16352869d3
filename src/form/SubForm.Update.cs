/*
 * Runs one frame of input for a SubForm, branching on type_ to the menu, list, dialog, shop and
 * settings screens the class serves. Each branch reads key repeats and pulses from canvas_ and
 * soft-label presses from apdat_. It moves select_, page_ or scrollValue_, and most actions end by
 * returning the form manager's push or pop result. A parent that needs an answer from a child
 * keeps that child in dialog_. Once the child has popped, the parent's next Update reads its
 * result_, ship_ or value1_ and clears dialog_ before handling new input. Purchases, sales,
 * research and settings write straight into the shared save data in apdat_, and StartTour is the
 * common step that sends a passenger ship on a tour.
 */
using System;

using game;
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using kfw.panel;
using main;
using surface;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		/// <summary>
		/// Returns true when no branch decides otherwise. Branches that push or pop return the form
		/// manager's answer instead, and the battle entry of the map menu returns false.
		/// </summary>
		public override bool Update()
		{
			base.Update();
			FormManager formMan = FormManager.GetInstance();
			// Cleared on every frame. Only the build entry of the main menu sets this flag, on the
			// child it creates before pushing it, so the child keeps the flag until its own first
			// Update runs.
			untilActiveHide_ = false;
			// se_ holds a sound queued elsewhere. It plays once here and is reset to -1 just
			// after, so it sounds for one frame only.
			if (se_ != -1)
			{
				apdat_.PlaySe(se_);
			}
			se_ = -1;
			// A static progress marker. It is reset to 0 each frame and set at checkpoints in the
			// branches below, so after a frame its value shows the last checkpoint that frame
			// reached.
			AppData.ERR_FORM_LINE = 0;
			// Plain dialogs. Keys step through selectButtons_, and confirming stores the chosen
			// index in result_ before popping so the opener can read it through dialog_.result_.
			if (type_ == TYPE_DIALOG || type_ == TYPE_NO_MYMENU)
			{
				textLay_.Frame();
				if (canvas_.CheckKeyRepeat(262144))
				{
					// Wraps forward: with 3 buttons and select_ 2, (2 + 1) % 3 gives 0.
					select_ = (select_ + 1) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyRepeat(65536))
				{
					// Adding the length before the modulo keeps the value non-negative: with 3
					// buttons and select_ 0, (0 - 1 + 3) % 3 gives 2.
					select_ = (select_ - 1 + selectButtons_.Length) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyPulse(1048576))
				{
					// Callers test result_ == 0 for the first button. In the yes/no dialogs built
					// in this method, the first button is the one that goes ahead.
					result_ = select_;
					formMan.Pop();
					if (type_ == TYPE_NO_MYMENU && result_ == 0)
					{
						// Runs after the pop, and only for the first button of a TYPE_NO_MYMENU
						// dialog.
						Canvas.OpenBrowser(AppData.SITE_URL);
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					// -1 marks a cancel, which openers tell apart from any button index.
					result_ = -1;
					formMan.Pop();
				}
				AppData.ERR_FORM_LINE = 1;
			}
			else if (type_ == TYPE_MAIN_MENU)
			{
				// While menuIn_ is set, input goes to the inner list of the plant or material
				// entry instead of to the menu rows.
				if (menuIn_)
				{
					AppData.ERR_FORM_LINE = 2;
					if (menus_[select_][0] == MENU_PLANT)
					{
						// Both arguments are the same save value, save_.ints[13], so the slot
						// count is that value. The two cycling steps below take it modulo this
						// count.
						int numCommodity = AppData.ClampMax(apdat_.save_.ints[13], apdat_.save_.ints[13]);
						if (canvas_.CheckKeyRepeat(131072))
						{
							// Wraps the slot cursor backward. With 4 slots and menuInSelect_ 0, (0
							// - 1 + 4) % 4 gives 3.
							menuInSelect_ = (menuInSelect_ - 1 + numCommodity) % numCommodity;
						}
						if (canvas_.CheckKeyRepeat(524288))
						{
							menuInSelect_ = (menuInSelect_ + 1 + numCommodity) % numCommodity;
						}
						// Event 4 runs the first time this list is shown, and this frame returns
						// with the event's result.
						if (!apdat_.CheckAlreadyEvent(4))
						{
							return apdat_.ExecEvent(4, null);
						}
						if (canvas_.CheckKeyPulse(1048576))
						{
							// The commodity picker gets the demand figures and the slot index. On
							// confirm it writes apdat_.commoditySlot_ itself through
							// ChangeCommoditySlot.
							SubForm subForm = new SubForm(TYPE_COMMODITY_SELECT, 0, -7);
							subForm.planPlantNowDemand_ = planPlantNowDemand_;
							subForm.planPlantAvgDemand_ = planPlantAvgDemand_;
							subForm.commoditySlot_ = menuInSelect_;
							return formMan_.Push(subForm);
						}
						else if (apdat_.IsPushSoftLabel(23) || menuPlantFlg_)
						{
							// A slot is a two-int array: [0] holds the commodity id, or -1 when
							// empty, and [1] toggles between 0 and 1. An empty slot is left
							// untouched.
							int[] commoditySlot = apdat_.commoditySlot_[menuInSelect_];
							if (commoditySlot[0] != -1)
							{
								commoditySlot[1] = (commoditySlot[1] + 1) % 2;
							}
							// menuPlantFlg_ acts as a one-shot trigger. Clearing it stops the
							// toggle from repeating on the next frame.
							menuPlantFlg_ = false;
						}
					}
					else if (menus_[select_][0] == MENU_MATERIAL)
					{
						int numMaterial = materialList_.Length;
						if (canvas_.CheckKeyRepeat(131072))
						{
							menuInSelect_ = (menuInSelect_ - 1 + numMaterial) % numMaterial;
						}
						if (canvas_.CheckKeyRepeat(524288))
						{
							menuInSelect_ = (menuInSelect_ + 1 + numMaterial) % numMaterial;
						}
						if (canvas_.CheckKeyPulse(1048576))
						{
							// materialList_ holds item ids, so the inner cursor indexes into it to
							// get the item.
							int itemId = materialList_[menuInSelect_];
							Country country = apdat_.countries_[apdat_.materialCountry_[itemId]];
							SubForm subForm = new SubForm(TYPE_MATERIAL, 0, 10);
							Vector materialList = new Vector();
							// Builds the material screen's list from the found items among ids 0
							// to 4 and preselects the chosen one. With findItems_ {T,F,T,T,F} and
							// itemId 3, the list is {0,2,3} and selectMaterial_ becomes 2.
							for (int i = 0; i < 5; i++)
							{
								if (apdat_.findItems_[i])
								{
									if (i == itemId)
									{
										subForm.selectMaterial_ = materialList.Size();
									}
									materialList.AddElement(new JInteger(i));
								}
							}
							subForm.materialList_ = apdat_.IntegerVectorToIntAry(materialList);
							return formMan_.Push(subForm);
						}
					}
					AppData.ERR_FORM_LINE = 3;
					// Leaving the inner list resets its cursor so the next entry starts at the
					// top. It also restores this type's default soft labels from
					// softLabels_[type_].
					if (apdat_.IsPushSoftLabel(3) || canvas_.CheckKeyPulse(65536))
					{
						menuIn_ = false;
						menuInSelect_ = 0;
						int[] softLabels = softLabels_[type_];
						SetSoftLabel(AppData.softLabels_[softLabels[0]], AppData.softLabels_[softLabels[1]], null, null);
						// With a non-zero gamepad mode, backing out of the inner list closes the
						// whole main menu through this form's own Pop.
						if (GamePad.GetInstance().mode_ != 0)
						{
							return Pop();
						}
					}
					AppData.ERR_FORM_LINE = 4;
				}
				else
				{
					// FrameMenu returns {menuId, state} for the entry activated this frame, or
					// null when none was.
					int[] pushedMenu = FrameMenu();
					if (pushedMenu != null)
					{
						int menuId = pushedMenu[0];
						int menuState = pushedMenu[1];
						if (menuId == MENU_BUILD)
						{
							// The build picker is pushed before event 6 runs, so on the first
							// visit the event's form lies above the picker.
							SubForm subForm = new SubForm(TYPE_BUILD_SELECT, 0, 0);
							subForm.untilActiveHide_ = true;
							formMan_.Push(subForm);
							if (!apdat_.CheckAlreadyEvent(6))
							{
								return apdat_.ExecEvent(6, null);
							}
						}
						else if (menuId == 21)
						{
							// The port submenu is placed beside the menu, its y offset taken from
							// the selected row at 29 pixels per row.
							formMan_.Push(new SubForm(TYPE_PORT_MENU, x_ + 54, y_ + 29 * select_));
						}
						else if (menuId == MENU_PLANT)
						{
							// Plant and material do not open a new form. They switch this form
							// into menuIn_ mode and put up that list's soft labels, label 23 for
							// plant, which the inner list uses to toggle a slot.
							menuIn_ = true;
							menuInSelect_ = 0;
							int[] softLabels = softLabels_[type_];
							SetSoftLabel(AppData.softLabels_[23], AppData.softLabels_[softLabels[1]], null, null);
						}
						else if (menuId == MENU_MATERIAL)
						{
							menuIn_ = true;
							menuInSelect_ = 0;
							int[] softLabels = softLabels_[type_];
							SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[softLabels[1]], null, null);
						}
						else if (menuId == MENU_SYSTEM)
						{
							// The system submenu uses a 19-pixel row pitch plus 1 for its y
							// position.
							formMan_.Push(new SubForm(TYPE_SYSTEM_MENU, x_ + 54, y_ + 19 * select_ + 1));
						}
					}
					else if (apdat_.IsPushSoftLabel(7))
					{
						return formMan_.Push(new SubForm(TYPE_SAVE));
					}
					AppData.ERR_FORM_LINE = 5;
				}
			}
			else if (type_ == TYPE_SYSTEM_MENU)
			{
				AppData.ERR_FORM_LINE = 6;
				// Only an exit confirmation is ever kept in dialog_ here. Answer 0 closes every
				// form, and any other answer drops the dialog so the menu works again.
				if (dialog_ != null)
				{
					if (dialog_.result_ == 0)
					{
						return formMan_.RemoveAllForms();
					}
					else
					{
						dialog_ = null;
					}
				}
				int[] pushedMenu = FrameMenu();
				if (pushedMenu != null)
				{
					int menuId = pushedMenu[0];
					int menuState = pushedMenu[1];
					if (menuId == MENU_SAVE)
					{
						// Each system entry first removes the menu forms, so the opened screen
						// replaces the menus instead of stacking on them.
						RemoveAllMenuForms();
						return formMan_.Push(new SubForm(TYPE_SAVE));
					}
					else if (menuId == MENU_CONFIG)
					{
						RemoveAllMenuForms();
						return formMan_.Push(new SubForm(TYPE_CONFIG));
					}
					else if (menuId == MENU_TUTORIAL)
					{
						RemoveAllMenuForms();
						return formMan_.Push(new SubForm(TYPE_MANUAL));
					}
					else if (menuId == MENU_RANKING)
					{
						RemoveAllMenuForms();
						return formMan_.Push(new RankForm());
					}
					else if (menuId == MENU_EXIT)
					{
						// The yes/no dialog is kept in dialog_ so the check at the top of this
						// branch handles the answer on a later frame.
						dialog_ = MakeDialog(LT("结束游戏"), LT("是\t否"), 1);
						return formMan_.Push(dialog_);
					}
				}
			}
			else if (type_ == TYPE_MAP_MENU)
			{
				AppData.ERR_FORM_LINE = 7;
				// dialog_ here is the ship picker from the battle or tour entry. Its ship_ is null
				// when the picker was cancelled, and then this map menu closes.
				if (dialog_ != null)
				{
					Ship ship = dialog_.ship_;
					dialog_ = null;
					if (ship != null)
					{
						if (ship.IsWarShip())
						{
							// GetSelectMapObject()[1] indexes enemies_, so the target is whatever
							// enemy is selected on the map.
							int[] selectedMapObject = apdat_.GetSelectMapObject();
							ship.DepartureConquest(apdat_.enemies_[selectedMapObject[1]]);
							// The map menu pops before the notice is pushed, so once the notice
							// closes the player is back below the menu.
							formMan_.Pop();
							return formMan_.Push(MakeDialog(LT("<0>\n做好了离港准备", ship.name_)));
						}
						else if (ship.IsPassengerShip())
						{
							ship.DepartureTour(country_);
							formMan_.Pop();
							return formMan_.Push(MakeDialog(LT("<0>\n做好了离港准备", ship.name_)));
						}
					}
					else
					{
						return formMan_.Pop();
					}
				}
				int[] pushedMenu = FrameMenu();
				AppData.ERR_FORM_LINE = 8;
				if (pushedMenu != null)
				{
					int menuId = pushedMenu[0];
					int menuState = pushedMenu[1];
					if (menuId == MENU_IMPORT)
					{
						// Looks for a product value of exactly 100 and keeps the last index that
						// matches. itemId stays -1 when no entry matches.
						int itemId = -1;
						for (int i = 0; i < country_.product_.Length; i++)
						{
							if (country_.product_[i] == 100)
							{
								itemId = i;
							}
						}
						SubForm subForm = new SubForm(TYPE_MATERIAL, 0, 10);
						subForm.materialList_ = new int[]
						{
							itemId
						};
						return formMan_.Push(subForm);
					}
					else if (menuId == MENU_BATTLE)
					{
						Vector shipList = new Vector();
						int numEmptySlot = 0;
						// Scans home-country slots, counting empty ones and collecting the slot
						// indexes of idle warships for the picker.
						for (int i = 0; i < apdat_.countries_[0].shipSlot_.Length; i++)
						{
							Ship s = apdat_.countries_[0].shipSlot_[i];
							if (s == null)
							{
								numEmptySlot++;
							}
							if (s != null && s.IsIdle() && s.IsWarShip())
							{
								shipList.AddElement(new JInteger(i));
							}
						}
						if (shipList.Size() == 0)
						{
							string message = LT("没有待机中的战斗舰");
							// The buy-a-ship hint is added only when a free slot exists to put a
							// ship in.
							if (numEmptySlot > 0)
							{
								message += LT("\n船要在菜单的船舶中购买");
							}
							formMan_.Push(MakeDialog(message));
						}
						else if (!apdat_.port_.IsExistChip(14))
						{
							formMan_.Push(MakeDialog(LT("要想让战斗舰离港\n请先建造军港")));
						}
						else
						{
							dialog_ = new SubForm(TYPE_SHIP_SELECT, 0, 0);
							dialog_.shipList_ = apdat_.IntegerVectorToIntAry(shipList);
							formMan_.Push(dialog_);
						}
						// Event 12 runs the first time battle is chosen, whichever of the three
						// outcomes above came first. The branch then returns false, not the push
						// result.
						if (!apdat_.CheckAlreadyEvent(12))
						{
							apdat_.ExecEvent(12, null);
						}
						return false;
					}
					else if (menuId == MENU_TOUR)
					{
						// Works like the battle scan, but collects idle passenger ships and needs
						// map chip 26.
						Vector shipList = new Vector();
						int numEmptySlot = 0;
						for (int i = 0; i < apdat_.countries_[0].shipSlot_.Length; i++)
						{
							Ship s = apdat_.countries_[0].shipSlot_[i];
							if (s == null)
							{
								numEmptySlot++;
							}
							if (s != null && s.IsIdle() && s.IsPassengerShip())
							{
								shipList.AddElement(new JInteger(i));
							}
						}
						if (shipList.Size() == 0)
						{
							string message = LT("没有待机中的旅客船");
							if (numEmptySlot > 0)
							{
								message += LT("\n船要在菜单的船舶中购买");
							}
							return formMan_.Push(MakeDialog(message));
						}
						else if (!apdat_.port_.IsExistChip(26))
						{
							return formMan_.Push(MakeDialog(LT("要想进行观光的话\n请先建造旅客中心")));
						}
						else
						{
							dialog_ = new SubForm(TYPE_SHIP_SELECT, 0, 0);
							dialog_.shipList_ = apdat_.IntegerVectorToIntAry(shipList);
							return formMan_.Push(dialog_);
						}
					}
					else if (menuId == MENU_TRADE)
					{
						SubForm subForm = new SubForm(TYPE_TRADE, 0, 0);
						subForm.country_ = country_;
						return formMan_.Push(subForm);
					}
				}
				AppData.ERR_FORM_LINE = 9;
			}
			else if (type_ == TYPE_SHIP_MENU)
			{
				AppData.ERR_FORM_LINE = 10;
				int[] pushedMenu = FrameMenu();
				if (pushedMenu != null)
				{
					int menuId = pushedMenu[0];
					int menuState = pushedMenu[1];
					if (menuId == MENU_DESTROY)
					{
						// A ship already marked for removal only gets a notice.
						if (ship_.reservedDestory_)
						{
							return formMan_.Push(MakeDialog(LT("已经有预约了")));
						}
						else if (ship_.IsIdle())
						{
							// An idle ship is removed at once. Either way the menu pops and a
							// notice follows.
							ship_.RemoveShip();
							formMan_.Pop();
							return formMan_.Push(MakeDialog(LT("放弃了<0>", ship_.name_)));
						}
						else
						{
							// A ship that is not idle is taken out of its home country's slots
							// now. Its hp drops to 1 if still positive, and it is marked
							// reservedDestory_ so it is dealt with later.
							Ship[] targetShipSlot = apdat_.countries_[ship_.homeCountry_].shipSlot_;
							for (int i = 0; i < targetShipSlot.Length; i++)
							{
								if (targetShipSlot[i] == ship_)
								{
									targetShipSlot[i] = null;
								}
							}
							if (ship_.hp_ > 0)
							{
								ship_.hp_ = 1;
							}
							ship_.reservedDestory_ = true;
							formMan_.Pop();
							return formMan_.Push(MakeDialog(LT("放弃了<0>", ship_.name_)));
						}
					}
					else if (menuId == MENU_TOUR)
					{
						if (!apdat_.port_.IsExistChip(26))
						{
							return formMan_.Push(MakeDialog(LT("要进行观光旅行\n需要有旅客中心")));
						}
						else if (!ship_.IsIdle())
						{
							return formMan_.Push(MakeDialog(LT("能进行观光旅行的\n只有待机状态的船")));
						}
						else
						{
							// The ship menu pops first. The tour list keeps ship_, and with ship_
							// set it starts the tour itself on confirm.
							SubForm subForm = new SubForm(TYPE_TOUR_SELECT, 0, 20);
							subForm.ship_ = ship_;
							formMan_.Pop();
							return formMan_.Push(subForm);
						}
					}
				}
			}
			else if (type_ == TYPE_SAVE_MENU)
			{
				AppData.ERR_FORM_LINE = 11;
				// dialog_ holds the new-game or delete confirmation. Yes pops this menu with
				// result_ still 1 or 2 for the opener, and no drops the dialog.
				if (dialog_ != null)
				{
					if (dialog_.result_ == 0)
					{
						return formMan_.Pop();
					}
					else
					{
						dialog_ = null;
					}
				}
				AppData.ERR_FORM_LINE = 12;
				int[] pushedMenu = FrameMenu();
				if (pushedMenu != null)
				{
					int menuId = pushedMenu[0];
					int menuState = pushedMenu[1];
					if (menuId == MENU_CONTINUE)
					{
						// result_ codes: 0 is continue, 1 is new game, 2 is delete. Continue pops
						// at once, while the other two wait for the confirmation handled above.
						result_ = 0;
						return formMan_.Pop();
					}
					else if (menuId == MENU_NEWGAME)
					{
						result_ = 1;
						dialog_ = MakeDialog(LT("覆盖当前存档"), LT("是\t否"), 1);
						return formMan_.Push(dialog_);
					}
					else if (menuId == MENU_DELETE)
					{
						result_ = 2;
						dialog_ = MakeDialog(LT("删除当前存档"), LT("是\t否"), 1);
						return formMan_.Push(dialog_);
					}
				}
			}
			else if (type_ == TYPE_BUILD_SELECT)
			{
				// With no rows to show, the picker does nothing this frame. Otherwise it redraws
				// every form before handling input.
				if (showNum_ <= 0)
				{
					return true;
				}
				formMan_.DrawAllForms();
				AppData.ERR_FORM_LINE = 13;
				int magnify = 3;
				// Input is ignored until frame_ reaches 3.
				if (frame_ >= magnify)
				{
					// The build grid has two columns: even select_ is the left cell of row
					// select_/2, and odd is the right cell. maxSelect covers at least showNum_
					// full rows, or the whole list, and is rounded up to an odd index. With
					// showNum_ 4 and 11 entries: 7, then 10, then 11.
					int maxSelect = showNum_ * 2 - 1;
					if (buildList_[buildCategory_].Length - 1 > maxSelect)
					{
						maxSelect = buildList_[buildCategory_].Length - 1;
					}
					if (maxSelect % 2 == 0)
					{
						maxSelect++;
					}
					int changeCategory = 0;
					// Vertical moves step by 2, so they stay in the same column and within
					// 0..maxSelect. They do not wrap.
					if (select_ - 2 >= 0 && canvas_.CheckKeyRepeat(131072))
					{
						select_ -= 2;
					}
					if (select_ + 2 <= maxSelect && canvas_.CheckKeyRepeat(524288))
					{
						select_ += 2;
					}
					// Moving left from the left column, or right from the right column, switches
					// category instead of moving the cursor.
					if (canvas_.CheckKeyRepeat(65536))
					{
						if (select_ % 2 == 1)
						{
							select_--;
						}
						else
						{
							changeCategory = -1;
						}
					}
					if (canvas_.CheckKeyRepeat(262144))
					{
						if (select_ % 2 == 0)
						{
							select_++;
						}
						else
						{
							changeCategory = 1;
						}
					}
					if (changeCategory != 0)
					{
						// Categories wrap. scrollMaximum_ is the last row index: with 11 entries,
						// (11 + 1) / 2 - 1 gives 5.
						buildCategory_ = (buildCategory_ + changeCategory + BCATEGORY_END) % BCATEGORY_END;
						scrollMaximum_ = (buildList_[buildCategory_].Length + 1) / 2 - 1;
						scrollValue_ = 0;
						select_ = 0;
						// Arriving from the right side puts the cursor on the right cell of the
						// first row, index 1. Arriving from the left side puts it at index 0.
						if (changeCategory == -1)
						{
							select_++;
						}
					}
					int scrollPage = showNum_;
					int selectLine = select_ / 2;
					// Keeps the selected row inside the visible window. With showNum_ 4,
					// scrollValue_ 0 and select_ 9, row 4 is past the window, so scrollValue_
					// becomes 4 - 3 = 1.
					if (selectLine >= scrollValue_ + scrollPage)
					{
						scrollValue_ = selectLine - (scrollPage - 1);
					}
					if (selectLine < scrollValue_)
					{
						scrollValue_ = selectLine;
					}
					// A padding cell beyond the list's length cannot be confirmed.
					if (canvas_.CheckKeyPulse(1048576) && select_ < buildList_[buildCategory_].Length)
					{
						int[] build = buildList_[buildCategory_][select_];
						// build[0] of -1 marks the demolish entry. Otherwise build[0] picks the
						// price table, 0 for chipModels_ and any other value for terminals_, and
						// build[1] is the index into it.
						if (build[0] == -1)
						{
							if (apdat_.frmGame_.DestructMode())
							{
								return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
							}
						}
						else
						{
							int price = -1;
							if (build[0] == 0)
							{
								price = apdat_.chipModels_[build[1]].price_;
							}
							else
							{
								price = apdat_.terminals_[build[1]].price_;
							}
							// save_.lngs[0] is the money that every purchase in this method is
							// checked against and taken from.
							if (price > apdat_.save_.lngs[0])
							{
								return formMan_.Push(MakeDialog(LT("资金不够")));
							}
							// BuildMode receives true for terminal entries, where build[0] is 1.
							// When it returns true, control goes back to the game form so the
							// building can be placed.
							if (apdat_.frmGame_.BuildMode(build[1], build[0] == 1))
							{
								apdat_.frmGame_.buildEffectWait_ = 0;
								return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
							}
						}
					}
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					// With a non-zero gamepad mode, cancelling also closes the menus beneath the
					// picker.
					if (GamePad.GetInstance().mode_ != 0)
					{
						RemoveAllMenuForms();
					}
					return formMan_.Pop();
				}
				else if (canvas_.CheckKeyPulse(33554432))
				{
					return Pop();
				}
			}
			else if (type_ == TYPE_TALK)
			{
				// Talk pages: confirm first finishes a text that is still being revealed, and only
				// a second confirm moves to the next entry of textAry_. After the last entry the
				// form pops.
				textLay_.Frame();
				apdat_.resCom_.seb[8].Frame();
				if (humanResId_ == -1)
				{
					// seb[6] is advanced only when there is no portrait, where humanResId_ is -1.
					apdat_.resCom_.seb[6].Frame();
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (textLay_.IsEnd())
					{
						textIdx_++;
						if (textIdx_ < textAry_.Length)
						{
							textLay_.SetText(textAry_[textIdx_]);
						}
						else
						{
							formMan_.Pop();
						}
					}
					else
					{
						textLay_.Flush();
					}
				}
			}
			else if (type_ == TYPE_BUY_SHIP)
			{
				// Ship shop. One key each way cycles page_ through sellShips_, and the explanation
				// text is reset only when the page actually changes.
				frame_ = (frame_ + 1) % 20;
				AppData.ERR_FORM_LINE = 14;
				int lastPage = page_;
				if (canvas_.CheckKeyRepeat(65536))
				{
					page_ = (page_ + pagesNum_ - 1) % pagesNum_;
				}
				else if (canvas_.CheckKeyRepeat(262144))
				{
					page_ = (page_ + 1) % pagesNum_;
				}
				else
				{
					if (apdat_.IsPushSoftLabel(3))
					{
						return formMan_.Pop();
					}
					else if (canvas_.CheckKeyPulse(1048576))
					{
						int sellShip = sellShips_[page_];
						if (apdat_.shipModels_[sellShip].price_ > apdat_.save_.lngs[0])
						{
							return formMan_.Push(MakeDialog(LT("资金不够")));
						}
						// The name box is prefilled with the model name plus the next purchase
						// count, so a third purchase of a model suggests its name followed by 3.
						MainPanel panel = new MainPanel(LT("船的名字"), apdat_.shipModels_[sellShip].name_ + (apdat_.buyShipCount_[sellShip] + 1));
						// The purchase happens in this callback, after the name box closes, not in
						// this frame. A null name means the box was cancelled, and nothing is
						// bought.
						panel.Show(canvas_, delegate(string name)
						{
							if (name == null)
							{
								return;
							}
							// Each purchase clones the model. The clone is left in ship_, where
							// the opening ship-slot screen reads it through dialog_.ship_.
							ship_ = apdat_.shipModels_[sellShip].Clone();
							ship_.name_ = name;
							dialog_ = null;
							apdat_.buyShipCount_[sellShip]++;
							apdat_.save_.lngs[0] -= apdat_.shipModels_[sellShip].price_;
							formMan_.Pop();
							formMan_.Push(MakeDialog(LT("购买了\n<0>。", ship_.name_)));
						});
						// Returns true at once. The form stays until the callback pops it.
						return true;
					}
				}
				if (lastPage != page_)
				{
					textLay_.SetText(apdat_.shipModels_[sellShips_[page_]].explain_);
					textLay_.Flush();
				}
			}
			else if (type_ == TYPE_BUY_MATERIAL)
			{
				frame_ = (frame_ + 1) % 20;
				AppData.ERR_FORM_LINE = 15;
				int changeValue = 0;
				int selectCount = 0;
				int selectBuy = 1;
				int selectMax = 2;
				if (canvas_.CheckKeyRepeat(131072))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % selectMax;
				}
				if (select_ == selectCount)
				{
					if (canvas_.CheckKeyRepeat(262144))
					{
						changeValue = 1;
					}
					else if (canvas_.CheckKeyRepeat(65536))
					{
						changeValue = -1;
					}
				}
				if (changeValue != 0)
				{
					// The order size stays between 1 and this material's import cap.
					value1_ = AppData.Clamp(value1_ + changeValue, 1, importMaterialMax_[item_.id_]);
				}
				AppData.ERR_FORM_LINE = 16;
				if (canvas_.CheckKeyPulse(1048576))
				{
					// The total is the country's unit price times the quantity. If funds fall
					// short, the form closes and only a notice shows.
					int price = country_.GetBuyPrice(item_.id_) * value1_;
					if (price > apdat_.save_.lngs[0])
					{
						formMan_.Pop();
						return formMan_.Push(MakeDialog(LT("资金不够")));
					}
					// Stores the chosen quantity at save_.ints[15 + id] before the order goes
					// through BuyItem.
					apdat_.save_.ints[15 + item_.id_] = value1_;
					BuyItem(country_, item_.id_, value1_);
					formMan_.Pop();
					return formMan_.Push(MakeDialog(LT("下单订了<0>。\n需要一段时间才会到港。", item_.name_)));
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					return formMan_.Pop();
				}
				AppData.ERR_FORM_LINE = 17;
			}
			else if (type_ == TYPE_SALE_MATERIAL)
			{
				frame_ = (frame_ + 1) % 20;
				AppData.ERR_FORM_LINE = 18;
				// Selling works like buying: two rows, and only row 0 changes the amount.
				int changeValue = 0;
				int selectCount = 0;
				int selectSale = 1;
				int selectMax = 2;
				if (canvas_.CheckKeyRepeat(131072))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % selectMax;
				}
				if (select_ == selectCount)
				{
					if (canvas_.CheckKeyRepeat(262144))
					{
						changeValue = 1;
					}
					else if (canvas_.CheckKeyRepeat(65536))
					{
						changeValue = -1;
					}
				}
				AppData.ERR_FORM_LINE = 19;
				if (changeValue != 0)
				{
					// The amount to sell is capped by the current stock.
					value1_ = AppData.Clamp(value1_ + changeValue, 1, apdat_.GetStock(item_.id_));
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Saves the chosen amount at save_.ints[20 + id]. Stock is then lowered, not
					// below 0, and funds rise by the sale price times the amount.
					apdat_.save_.ints[20 + item_.id_] = value1_;
					apdat_.materialStocks_[item_.id_] = AppData.ClampMin(apdat_.materialStocks_[item_.id_] - value1_, 0);
					apdat_.save_.lngs[0] = AppData.Clamp(apdat_.save_.lngs[0] + item_.GetSalePrice() * value1_, long.MinValue, long.MaxValue);
					formMan_.Pop();
					return formMan_.Push(MakeDialog(LT("<0>出售了<1>个，\n得到了<2>Ｇ。", item_.name_ + "\t" + value1_ + "\t" + AppData.CommaSeparate(item_.GetSalePrice() * value1_))));
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					return formMan_.Pop();
				}
				AppData.ERR_FORM_LINE = 20;
			}
			else if (type_ == TYPE_EVENT)
			{
				apdat_.resCom_.seb[8].Frame();
				AppData.ERR_FORM_LINE = 21;
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Each confirm moves to the next event page. If SetEvent throws, the error is
					// logged only when Config.PRINT is set, and the form closes.
					page_++;
					if (page_ < eventIds_.Length)
					{
						try
						{
							SetEvent(page_);
						}
						catch (Exception e)
						{
							if (kairo.common.cfg.Config.PRINT)
							{
								Log.Info(e);
							}
							return formMan_.Pop();
						}
					}
					else
					{
						return formMan_.Pop();
					}
				}
				AppData.ERR_FORM_LINE = 22;
			}
			else if (type_ == TYPE_SHIP_SELECT)
			{
				apdat_.resCom_.seb[1].Frame();
				AppData.ERR_FORM_LINE = 23;
				// An empty shipList_ leaves only cancel available.
				if (shipList_.Length > 0)
				{
					if (canvas_.CheckKeyRepeat(524288))
					{
						select_ = (select_ + 1) % shipList_.Length;
					}
					if (canvas_.CheckKeyRepeat(131072))
					{
						select_ = (select_ - 1 + shipList_.Length) % shipList_.Length;
					}
					// Keeps select_ within a window of SHOW_SHIP_H rows starting at scrollValue_.
					if (select_ >= scrollValue_ + SHOW_SHIP_H)
					{
						scrollValue_ = select_ - (SHOW_SHIP_H - 1);
					}
					if (select_ < scrollValue_)
					{
						scrollValue_ = select_;
					}
					if (canvas_.CheckKeyPulse(1048576))
					{
						// shipList_ holds slot indexes, so the picked ship is read back from the
						// home country's slots. It is left in ship_ for the opener.
						ship_ = apdat_.countries_[0].shipSlot_[shipList_[select_]];
						return formMan_.Pop();
					}
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					// A cancel leaves ship_ null, which the map menu treats as closing.
					ship_ = null;
					return formMan_.Pop();
				}
				AppData.ERR_FORM_LINE = 24;
			}
			else if (type_ == TYPE_STOCK_LIST)
			{
				apdat_.resCom_.seb[1].Frame();
				int[] values = stockList_;
				if (values.Length > 0)
				{
					if (canvas_.CheckKeyRepeat(524288))
					{
						select_ = (select_ + 1) % values.Length;
					}
					if (canvas_.CheckKeyRepeat(131072))
					{
						select_ = (select_ - 1 + values.Length) % values.Length;
					}
					int showLines = SHOW_STOCK_H;
					// Keeps select_ within a window of SHOW_STOCK_H rows.
					if (select_ >= scrollValue_ + showLines)
					{
						scrollValue_ = select_ - (showLines - 1);
					}
					if (select_ < scrollValue_)
					{
						scrollValue_ = select_;
					}
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					return formMan_.Pop();
				}
			}
			else if (type_ == TYPE_UPKEEP_LIST)
			{
				apdat_.resCom_.seb[1].Frame();
				// The upkeep list has no cursor. Up and down move the window itself, clamped so
				// SHOW_UPKEEP_H rows stay within the list. With 10 entries and a window of 6,
				// scrollValue_ ranges from 0 to 4.
				int[] upkeepExpenses = upkeepList_[upkeepCategory_];
				if (upkeepExpenses.Length > 0)
				{
					if (canvas_.CheckKeyRepeat(131072))
					{
						scrollValue_ = AppData.Clamp(scrollValue_ - 1, 0, upkeepExpenses.Length - SHOW_UPKEEP_H);
					}
					else if (canvas_.CheckKeyRepeat(524288))
					{
						scrollValue_ = AppData.Clamp(scrollValue_ + 1, 0, upkeepExpenses.Length - SHOW_UPKEEP_H);
					}
				}
				int lastCategory = upkeepCategory_;
				if (canvas_.CheckKeyRepeat(262144))
				{
					upkeepCategory_ = (upkeepCategory_ + 1) % UPKEEP_END;
				}
				if (canvas_.CheckKeyRepeat(65536))
				{
					upkeepCategory_ = (upkeepCategory_ - 1 + UPKEEP_END) % UPKEEP_END;
				}
				// Changing category resets both the scroll position and the selection.
				if (upkeepCategory_ != lastCategory)
				{
					scrollValue_ = 0;
					select_ = 0;
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					return formMan_.Pop();
				}
			}
			else if (type_ == TYPE_CONFIG)
			{
				frame_ = (frame_ + 1) % 20;
				int selectMax = 4;
				if (canvas_.CheckKeyRepeat(131072))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % selectMax;
				}
				// Four settings are copied out of sysSave_, changed locally, and written back only
				// when the value differs. Each wraps within its count in optionPattern: 2, 2, 6
				// and 6.
				int[] optionData = new int[]
				{
					apdat_.sysSave_.ints[15],
					apdat_.sysSave_.ints[3],
					apdat_.sysSave_.ints[4],
					apdat_.sysSave_.ints[5]
				};
				int[] optionPattern = new int[]
				{
					2,
					2,
					6,
					6
				};
				int lastValue = optionData[select_];
				if (canvas_.CheckKeyRepeat(65536))
				{
					optionData[select_] = (optionData[select_] - 1 + optionPattern[select_]) % optionPattern[select_];
				}
				if (canvas_.CheckKeyRepeat(262144))
				{
					optionData[select_] = (optionData[select_] + 1) % optionPattern[select_];
				}
				if (lastValue != optionData[select_])
				{
					SoundPlayer sp = SoundPlayer.GetInstance();
					if (select_ == 0)
					{
						apdat_.sysSave_.ints[15] = optionData[select_];
					}
					else if (select_ == 1)
					{
						apdat_.sysSave_.ints[3] = optionData[select_];
						// A change to this setting stops all sound and restarts the game BGM, so
						// the new value is heard at once.
						SoundPlayer.GetInstance().StopAll();
						apdat_.PlayBgm(apdat_.GetGameBGM());
					}
					else if (select_ == 2)
					{
						apdat_.sysSave_.ints[4] = optionData[select_];
						// Volume is the level times 51, so levels 0 to 5 give 0 to 255. Level 0
						// also mutes the channel.
						sp.SetVolume(0, apdat_.sysSave_.ints[4] * 51);
						sp.SetMute(0, apdat_.sysSave_.ints[4] == 0);
					}
					else if (select_ == 3)
					{
						apdat_.sysSave_.ints[5] = optionData[select_];
						sp.SetVolume(1, apdat_.sysSave_.ints[5] * 51);
						sp.SetMute(1, apdat_.sysSave_.ints[5] == 0);
						// Plays a sample sound so the new sound-effect volume can be heard.
						sp.Play(apdat_.resSound_.sound[9]);
					}
				}
				if (apdat_.IsPushSoftLabel(3, 1048576))
				{
					try
					{
						// offscreenCamX_ is set to int.MaxValue before the system save. If the
						// save fails, the error is logged only when Config.PRINT is set, and the
						// form still closes.
						apdat_.offscreenCamX_ = int.MaxValue;
						apdat_.SaveSystem();
					}
					catch (Exception e)
					{
						if (kairo.common.cfg.Config.PRINT)
						{
							Log.Info(e);
						}
					}
					// Map chip info is refreshed on leaving, after the save.
					apdat_.frmGame_.UpdateMapChipInfo();
					return formMan_.Pop();
				}
			}
			else if (type_ == TYPE_MANUAL)
			{
				frame_ = (frame_ + 1) % 20;
				// frame2_ wraps at int.MaxValue, unlike the 20-frame frame_.
				frame2_ = (frame2_ + 1) % int.MaxValue;
				int lastPage = page_;
				// Confirm and one arrow key both turn the page forward, and the pages wrap. The
				// text is reset only when the page changes.
				if (canvas_.CheckKeyPulse(1048576) || canvas_.CheckKeyRepeat(262144))
				{
					page_ = (page_ + 1) % apdat_.manualTexts_.Length;
				}
				if (canvas_.CheckKeyRepeat(65536))
				{
					page_ = (page_ - 1 + apdat_.manualTexts_.Length) % apdat_.manualTexts_.Length;
				}
				if (lastPage != page_)
				{
					textLay_.SetText(apdat_.manualTexts_[page_]);
					textLay_.Flush();
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					return formMan_.Pop();
				}
			}
			else if (type_ == TYPE_BUILD_INFO)
			{
				frame_ = (frame_ + 1) % 20;
				ChipModel buildModel = build_.GetModel();
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Commodity stores and garbage boxes list the stocks of this building. A
					// material store lists the five global material stocks, copied into a new
					// array.
					if (buildModel.IsCommodityStore() || buildModel.IsGarbageBox())
					{
						SubForm subForm = new SubForm(TYPE_STOCK_LIST);
						subForm.stocks_ = build_.GetStocks();
						return formMan_.Push(subForm);
					}
					else if (buildModel.IsMaterialStore())
					{
						SubForm subForm = new SubForm(TYPE_STOCK_LIST);
						subForm.stocks_ = new int[5];
						for (int i = 0; i < 5; i++)
						{
							subForm.stocks_[i] = apdat_.materialStocks_[i];
						}
						return formMan_.Push(subForm);
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					return formMan_.Pop();
				}
			}
			else if (type_ == TYPE_SAVE)
			{
				// Saving takes three frames. The first frame only advances the state, the second
				// runs SaveGame and shows success or failure, and the third waits for the player
				// to close.
				if (saveState_ == 0)
				{
					saveState_ = 1;
				}
				else if (saveState_ == 1)
				{
					try
					{
						apdat_.SaveGame();
						textLay_.SetText(LT("<po=c>游戏保存完毕"));
						textLay_.Flush();
					}
					catch (Exception)
					{
						textLay_.SetText(LT("<po=c>保存失败"));
						textLay_.Flush();
					}
					saveState_ = 2;
				}
				else if (saveState_ == 2)
				{
					if (apdat_.IsPushSoftLabel(3, 1048576))
					{
						return formMan_.Pop();
					}
				}
			}
			else if (type_ == TYPE_NEWS)
			{
				frame_ = (frame_ + 1) % 20;
				int lastPage = page_;
				// Arrow keys wrap in both directions. Confirm moves forward without wrapping and
				// closes the form after the last page.
				if (canvas_.CheckKeyRepeat(65536))
				{
					page_ = (page_ - 1 + pagesNum_) % pagesNum_;
				}
				if (canvas_.CheckKeyRepeat(262144))
				{
					page_ = (page_ + 1 + pagesNum_) % pagesNum_;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					page_++;
					if (page_ >= pagesNum_)
					{
						return formMan_.Pop();
					}
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					return formMan_.Pop();
				}
			}
			else if (type_ == TYPE_MATERIAL)
			{
				frame_ = (frame_ + 1) % 20;
				AppData.ERR_FORM_LINE = 25;
				// materialList_ holds item ids, and the selling country comes from
				// materialCountry_ for that item.
				Item item = apdat_.items_[materialList_[selectMaterial_]];
				Country country = apdat_.countries_[apdat_.materialCountry_[item.id_]];
				// materialConfig_ stores three values per item, starting at id * 3: whether
				// auto-import is on, the minimum, and the amount.
				int materialConfigIdx = item.id_ * 3;
				int selectImportMax = 0;
				int selectStock = 1;
				int selectSale = 2;
				int selectMax = 3;
				if (canvas_.CheckKeyRepeat(131072))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % selectMax;
				}
				// Left and right switch between materials while the row cursor stays where it is.
				if (canvas_.CheckKeyRepeat(65536))
				{
					selectMaterial_ = (selectMaterial_ - 1 + materialList_.Length) % materialList_.Length;
				}
				if (canvas_.CheckKeyRepeat(262144))
				{
					selectMaterial_ = (selectMaterial_ + 1) % materialList_.Length;
				}
				if (select_ == selectStock)
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						// Importing by hand needs, in order, an opened route, map chip 6 or 12 in
						// the port, funds for at least one unit, and fewer than 9999 units already
						// in transit.
						if (!country.isOpenedRoute_)
						{
							return formMan_.Push(MakeDialog(LT("和进口国『<0>』之间\n还没有展开贸易。", country.name_)));
						}
						if (!apdat_.port_.IsExistChip(6) && !apdat_.port_.IsExistChip(12))
						{
							// The message depends on whether terminal 2 has been found.
							if (apdat_.findTerminals_[2])
							{
								return formMan_.Push(MakeDialog(LT("要收取进口的材料\n需要货物和集装箱中心。")));
							}
							else
							{
								return formMan_.Push(MakeDialog(LT("要收取进口的材料\n需要货物中心。")));
							}
						}
						if (country.GetBuyPrice(item.id_) > apdat_.save_.lngs[0])
						{
							return formMan_.Push(MakeDialog(LT("资金不够")));
						}
						if (GetTransportMaterialNum(item.id_) >= 9999)
						{
							return formMan_.Push(MakeDialog(LT("只能进口9999个")));
						}
						SubForm subForm = new SubForm(TYPE_BUY_MATERIAL, 0, 54);
						subForm.item_ = item;
						subForm.country_ = country;
						return formMan_.Push(subForm);
					}
				}
				else if (select_ == selectSale)
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						// Selling needs stock of the shown material above 0.
						if (apdat_.GetStock(materialList_[selectMaterial_]) <= 0)
						{
							return formMan_.Push(MakeDialog(LT("没有可出售的库存")));
						}
						SubForm subForm = new SubForm(TYPE_SALE_MATERIAL, 0, 54);
						subForm.item_ = apdat_.items_[materialList_[selectMaterial_]];
						subForm.country_ = apdat_.countries_[apdat_.materialCountry_[subForm.item_.id_]];
						return formMan_.Push(subForm);
					}
				}
				else if (select_ == selectImportMax)
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						if (!apdat_.port_.IsExistChip(6) && !apdat_.port_.IsExistChip(12))
						{
							if (!country.isOpenedRoute_)
							{
								return formMan_.Push(MakeDialog(LT("和进口国『<0>』之间\n还没有展开贸易。", country.name_)));
							}
							else if (apdat_.findTerminals_[2])
							{
								return formMan_.Push(MakeDialog(LT("要收取进口的材料\n需要货物和集装箱中心。")));
							}
							else
							{
								return formMan_.Push(MakeDialog(LT("要收取进口的材料\n需要货物中心。")));
							}
						}
						// The auto-import form starts from the three values saved for this item.
						// It writes them back only when its decision row is confirmed.
						SubForm subForm = new SubForm(TYPE_AUTO_IMPORT, 0, 46);
						subForm.item_ = item;
						subForm.country_ = country;
						subForm.autoImport_ = apdat_.materialConfig_[materialConfigIdx];
						subForm.autoImportMin_ = apdat_.materialConfig_[materialConfigIdx + 1];
						subForm.autoImportNum_ = apdat_.materialConfig_[materialConfigIdx + 2];
						return formMan_.Push(subForm);
					}
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					return formMan_.Pop();
				}
				AppData.ERR_FORM_LINE = 26;
			}
			else if (type_ == TYPE_WAIT)
			{
				// value1_ counts frames. The form closes on the frame it reaches 0, or at once if
				// it starts at 1 or below.
				value1_--;
				if (value1_ <= 0)
				{
					return formMan_.Pop();
				}
			}
			else if (type_ == TYPE_CLEARPOINT)
			{
				// POINT_PAGE[page_] is the index up to which entries are shown by this page. Each
				// frame adds POINT_ADD to the shown figure, capped at the real one. Once it
				// arrives, or on confirm, the figure jumps to its final value and the next entry
				// starts.
				if (select_ < POINT_PAGE[page_])
				{
					edEffectPoints_[select_] = AppData.ClampMax(edEffectPoints_[select_] + POINT_ADD[select_], edPoints_[select_]);
					if (edEffectPoints_[select_] >= edPoints_[select_] || canvas_.CheckKeyPulse(1048576))
					{
						edEffectPoints_[select_] = edPoints_[select_];
						select_++;
					}
				}
				else if (canvas_.CheckKeyPulse(1048576))
				{
					page_++;
					if (page_ >= 2)
					{
						int eventId = 2;
						// Event 2 is the default. Beating the stored high score records the new
						// score and the player's name, and switches to event 1.
						if (apdat_.GetHighScore() < edPoints_[POINT_TOTAL2])
						{
							apdat_.SetHighScore(edPoints_[POINT_TOTAL2]);
							apdat_.sysSave_.strs[0] = apdat_.save_.strs[0];
							eventId = 1;
						}
						// The array is created at findItems_ length when missing or empty. Found
						// items of type 0 or 2 are then marked with 1, and marks set earlier are
						// never cleared.
						if (apdat_.sysSave_.pros[0].ints == null || apdat_.sysSave_.pros[0].ints.Length == 0)
						{
							apdat_.sysSave_.pros[0].ints = new int[apdat_.findItems_.Length];
						}
						for (int i = 0; i < apdat_.findItems_.Length; i++)
						{
							if (apdat_.findItems_[i])
							{
								if (apdat_.items_[i].type_ == 2 || apdat_.items_[i].type_ == 0)
								{
									apdat_.sysSave_.pros[0].ints[i] = 1;
								}
							}
						}
						apdat_.SaveSystem();
						formMan_.Pop();
						// The form pops before the closing event runs. The event gets the name and
						// the comma-formatted total, separated by a tab.
						apdat_.ExecEvent(eventId, apdat_.save_.strs[0] + "\t" + AppData.CommaSeparate(edPoints_[POINT_TOTAL2]));
					}
				}
			}
			else if (type_ == TYPE_COMMODITY_SELECT)
			{
				AppData.ERR_FORM_LINE = 27;
				if (dialog_ != null)
				{
					// A yes to the discard-stock question replaces the slot's commodity and closes
					// the picker.
					if (dialog_.result_ == 0)
					{
						ChangeCommoditySlot(commoditySlot_, commodityList_[select_]);
						return formMan_.Pop();
					}
					else
					{
						dialog_ = null;
					}
				}
				AppData.ERR_FORM_LINE = 28;
				apdat_.resCom_.seb[1].Frame();
				if (canvas_.CheckKeyRepeat(131072))
				{
					select_ = (select_ - 1 + commodityList_.Length) % commodityList_.Length;
				}
				else if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % commodityList_.Length;
				}
				else if (canvas_.CheckKeyPulse(65536))
				{
					// Page jumps of 5 clamp at the ends instead of wrapping.
					select_ = AppData.ClampMin(select_ - 5, 0);
				}
				else if (canvas_.CheckKeyPulse(262144))
				{
					select_ = AppData.ClampMax(select_ + 5, commodityList_.Length - 1);
				}
				else
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						int[] commoditySlot = apdat_.commoditySlot_[commoditySlot_];
						int commodity = commoditySlot[0];
						// Choosing the slot's current commodity just closes the picker.
						if (commodity == commodityList_[select_])
						{
							return formMan_.Pop();
						}
						else if (commodity != -1)
						{
							int stock = apdat_.GetStock(commodity);
							// Replacing a commodity that still has stock asks first, showing how
							// much will be thrown away. An empty or unused slot is changed at
							// once.
							if (stock > 0)
							{
								dialog_ = MakeDialog(LT("<0>废弃<1>个，\n更换商品。", apdat_.items_[commodity].name_ + "\t" + stock), LT("执行\t返回"), 0);
								return formMan_.Push(dialog_);
							}
						}
						ChangeCommoditySlot(commoditySlot_, commodityList_[select_]);
						return formMan_.Pop();
					}
					else if (apdat_.IsPushSoftLabel(3))
					{
						return formMan_.Pop();
					}
					else if (canvas_.CheckKeyPulse(2097152))
					{
						// Sort modes cycle. The soft label names the mode after this one, the one
						// the next press will choose.
						commoditySort_ = (commoditySort_ + 1) % CSORT_END;
						UpdateCommodityList();
						int[] softLabels = softLabels_[type_];
						SetSoftLabel(AppData.softLabels_[CSORTSOFT[(commoditySort_ + 1) % CSORT_END]], AppData.softLabels_[softLabels[1]], null, null);
					}
				}
				AppData.ERR_FORM_LINE = 29;
				if (select_ >= scrollValue_ + SHOW_COMMODITY_H)
				{
					// When the cursor goes below the window, scrollValue_ becomes select_ - 4.
					scrollValue_ = select_ - 4;
				}
				if (select_ < scrollValue_)
				{
					scrollValue_ = select_;
				}
			}
			else if (type_ == TYPE_TOUR_SELECT)
			{
				if (canvas_.CheckKeyRepeat(131072))
				{
					select_ = (select_ - 1 + tourList_.Length) % tourList_.Length;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % tourList_.Length;
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					// result_ is -1 for a cancel or the chosen entry of tourList_ on confirm.
					// Openers read it through dialog_.result_.
					result_ = -1;
					return formMan_.Pop();
				}
				else if (canvas_.CheckKeyPulse(1048576))
				{
					result_ = tourList_[select_];
					formMan_.Pop();
					// Opened from the ship menu (which has closed), the list starts the ship's tour itself.
					return ship_ == null || StartTour(ship_, result_);
				}
				AppData.ERR_FORM_LINE = 30;
			}
			else if (type_ == TYPE_RESEARCH_SELECT)
			{
				AppData.ERR_FORM_LINE = 31;
				if (dialog_ != null)
				{
					// On yes, the chosen item becomes the research target in save_.ints[5],
					// progress in save_.ints[6] is reset, and every laboratory's bubble and work
					// time restart.
					if (dialog_.result_ == 0)
					{
						int itemId = researchList_[select_];
						Item item = apdat_.items_[itemId];
						Vector laboratories = apdat_.port_.GetLaboratories();
						apdat_.save_.ints[5] = itemId;
						apdat_.save_.ints[6] = 0;
						for (int i = 0; i < laboratories.Size(); i++)
						{
							MapChip chip = (MapChip)laboratories.ElementAt(i);
							chip.fukidashiNo_ = 0;
							chip.fukidashiTime_ = 20;
							chip.SetWorkTime(0);
						}
						if (!apdat_.CheckAlreadyEvent(14))
						{
							apdat_.ExecEvent(14, null);
						}
						// Research funds are taken after event 14 is started. Nothing here keeps
						// funds from going below zero, since the check happens before the
						// confirmation.
						apdat_.save_.lngs[0] -= item.researchFunds_;
						HideNewIcon(type_);
						// This form goes; the talk of event 14 stays on top.
						return Pop();
					}
					else
					{
						dialog_ = null;
					}
				}
				apdat_.resCom_.seb[1].Frame();
				int lastSelect = select_;
				if (canvas_.CheckKeyRepeat(131072))
				{
					// Up and down wrap, while left and right jump 4 and clamp.
					select_ = (select_ - 1 + researchList_.Length) % researchList_.Length;
				}
				else if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % researchList_.Length;
				}
				else if (canvas_.CheckKeyPulse(65536))
				{
					select_ = AppData.ClampMin(select_ - 4, 0);
				}
				else if (canvas_.CheckKeyPulse(262144))
				{
					select_ = AppData.ClampMax(select_ + 4, researchList_.Length - 1);
				}
				else
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						int itemId = researchList_[select_];
						Item item = apdat_.items_[itemId];
						// Only research with a positive cost is checked against funds.
						if (item.researchFunds_ > 0)
						{
							if (item.researchFunds_ > apdat_.save_.lngs[0])
							{
								return formMan_.Push(MakeDialog(LT("资金不够")));
							}
						}
						dialog_ = MakeDialog(LT("<0>以\n<1>Ｇ的研究费开始研究", item.name_ + "\t" + AppData.CommaSeparate(item.researchFunds_)), LT("是\t否"));
						return formMan_.Push(dialog_);
					}
					else if (apdat_.IsPushSoftLabel(3))
					{
						HideNewIcon(type_);
						return formMan_.Pop();
					}
				}
				// On a selection change the explanation's text layout is disposed and built again
				// at a fixed position and size.
				if (select_ != lastSelect)
				{
					if (textLay_ != null)
					{
						textLay_.Dispose();
					}
					textLay_ = new TextLayout();
					SetTextPos(39, 150);
					textLay_.SetSize(159, 38);
					textLay_.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					textLay_.SetText(apdat_.items_[researchList_[select_]].explain_);
					textLay_.Flush();
				}
				if (select_ >= scrollValue_ + SHOW_RESEARCH_H)
				{
					// When the cursor goes below the window, scrollValue_ becomes select_ - 3.
					scrollValue_ = select_ - 3;
				}
				if (select_ < scrollValue_)
				{
					scrollValue_ = select_;
				}
			}
			else if (type_ == TYPE_SHIP_SLOT)
			{
				apdat_.resCom_.seb[1].Frame();
				AppData.ERR_FORM_LINE = 32;
				// The cursor moves over all home-country slots, empty ones included.
				Ship[] shipSlot = apdat_.countries_[0].shipSlot_;
				if (canvas_.CheckKeyRepeat(131072))
				{
					select_ = (select_ - 1 + shipSlot.Length) % shipSlot.Length;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % shipSlot.Length;
				}
				if (select_ >= scrollValue_ + SHOW_SHIP_H)
				{
					scrollValue_ = select_ - (SHOW_SHIP_H - 1);
				}
				if (select_ < scrollValue_)
				{
					scrollValue_ = select_;
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					HideNewIcon(type_);
					return formMan_.Pop();
				}
				else if (shipSlot[select_] != null)
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						SubForm subForm = new SubForm(TYPE_SHIP);
						subForm.ship_ = shipSlot[select_];
						return formMan_.Push(subForm);
					}
				}
				else
				{
					// dialog_ is the ship shop opened from this empty slot. A bought ship fills
					// the slot, gets home country 0, moves to terminal -1 and joins apdat_.ships_.
					// This runs only while the cursor is still on an empty slot.
					if (dialog_ != null)
					{
						if (dialog_.ship_ != null)
						{
							Ship ship = dialog_.ship_;
							shipSlot[select_] = ship;
							ship.homeCountry_ = 0;
							ship.MoveToTerminal(-1);
							apdat_.ships_.AddElement(ship);
						}
						dialog_ = null;
					}
					if (canvas_.CheckKeyPulse(1048576))
					{
						// The shop lists only found models that are passenger ships or warships.
						// When none qualify, a notice shows instead.
						Vector residents = new Vector();
						for (int i = 0; i < apdat_.shipModels_.Length; i++)
						{
							if (!apdat_.findShips_[i])
							{
								continue;
							}
							Ship model = apdat_.shipModels_[i];
							if (model.IsPassengerShip() || model.IsWarShip())
							{
								residents.AddElement(new JInteger(i));
							}
						}
						if (residents.Size() == 0)
						{
							return formMan_.Push(MakeDialog(LT("可购买的旅客船\n还没有战斗舰")));
						}
						else
						{
							dialog_ = new SubForm(TYPE_BUY_SHIP);
							dialog_.sellShips_ = apdat_.IntegerVectorToIntAry(residents);
							return formMan_.Push(dialog_);
						}
					}
				}
			}
			else if (type_ == TYPE_PORT_INFO)
			{
				AppData.ERR_FORM_LINE = 33;
				// With selectMax 1, select_ always comes back to 0, so confirm always opens the
				// upkeep list.
				int selectMax = 1;
				if (canvas_.CheckKeyRepeat(131072))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % selectMax;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ == 0)
					{
						return formMan_.Push(new SubForm(TYPE_UPKEEP_LIST));
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					return formMan_.Pop();
				}
			}
			else if (type_ == TYPE_TRADE)
			{
				if (dialog_ != null)
				{
					// A result other than -1 from the enterprise picker is the chosen enterprise
					// id. It is assigned to the selected slot and its explanation is shown.
					if (dialog_.result_ != -1)
					{
						country_.SetEnterpriseShip(select_, dialog_.result_);
						int enterpriseId = GetEnterprise(select_);
						textLay_.SetText(apdat_.enterprise_[enterpriseId].explain_);
						textLay_.Flush();
					}
					dialog_ = null;
				}
				int lastSelect = select_;
				if (canvas_.CheckKeyRepeat(65536))
				{
					// The cursor covers one entry per slot in enterpriseLevel_.
					select_ = (select_ - 1 + country_.enterpriseLevel_.Length) % country_.enterpriseLevel_.Length;
				}
				if (canvas_.CheckKeyRepeat(262144))
				{
					select_ = (select_ + 1) % country_.enterpriseLevel_.Length;
				}
				if (lastSelect != select_)
				{
					int enterpriseId = GetEnterprise(select_);
					textLay_.SetText(apdat_.enterprise_[enterpriseId].explain_);
					textLay_.Flush();
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					int nowEnterprise = GetEnterprise(select_);
					Ship ship = country_.shipSlot_[select_];
					if (ship == null)
					{
						// An empty slot offers enterprises 1 and 4. A filled slot offers only the
						// next id after the current one, and at level 2 or above it shows a notice
						// instead.
						enterpriseList_ = new int[]
						{
							1,
							4
						};
					}
					else
					{
						if (country_.enterpriseLevel_[select_] >= 2)
						{
							return formMan_.Push(MakeDialog(LT("等级已经满了")));
						}
						int nextFriendship = apdat_.enterprise_[nowEnterprise + 1].friendship_;
						enterpriseList_ = new int[]
						{
							nowEnterprise + 1
						};
					}
					dialog_ = new SubForm(TYPE_ENTERPRISE, 0, y_ + 45);
					dialog_.country_ = country_;
					dialog_.enterpriseList_ = enterpriseList_;
					return formMan_.Push(dialog_);
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					return formMan_.Pop();
				}
			}
			else if (type_ == TYPE_ENTERPRISE)
			{
				int lastSelect = select_;
				if (canvas_.CheckKeyRepeat(65536))
				{
					select_ = (select_ - 1 + enterpriseList_.Length) % enterpriseList_.Length;
				}
				if (canvas_.CheckKeyRepeat(262144))
				{
					select_ = (select_ + 1) % enterpriseList_.Length;
				}
				if (select_ != lastSelect)
				{
					textLay_.SetText(apdat_.enterprise_[enterpriseList_[select_]].explain_);
					textLay_.Flush();
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					int enterpriseId = enterpriseList_[select_];
					Enterprise enterprise = apdat_.enterprise_[enterpriseId];
					// Friendship must cover the cost. It is then lowered, not below 0, and result_
					// carries the chosen id back to the trade screen.
					if (country_.friendship_ < enterprise.friendship_)
					{
						return formMan_.Push(MakeDialog(LT("友好点数不够")));
					}
					country_.friendship_ = AppData.ClampMin(country_.friendship_ - enterprise.friendship_, 0);
					result_ = enterpriseId;
					formMan_.Pop();
					// A single option means this was an upgrade, so the notice differs from the
					// one for a new partnership.
					if (enterpriseList_.Length == 1)
					{
						return formMan_.Push(MakeDialog(LT("升级为了\n<0>", enterprise.name_)));
					}
					else
					{
						return formMan_.Push(MakeDialog(LT("合作了<0>", enterprise.name_)));
					}
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					result_ = -1;
					return formMan_.Pop();
				}
			}
			else if (type_ == TYPE_SHIP)
			{
				frame_ = (frame_ + 1) % 20;
				// Row meaning depends on the ship. For a passenger ship, row 0 is auto-tour
				// settings and row 1 the tour list. For a warship, row 0 toggles auto_ and row 1
				// the enemy picker. Row 2 removes the ship. The unused row index is set to -1 so
				// no row matches it.
				int selectEnemy = 0;
				int selectTour = 1;
				int selectTourCount = 1;
				int selectScrap = 2;
				int selectMax = 3;
				// shipList_ holds slot indexes, and page_ selects which ship is shown.
				Ship ship = apdat_.countries_[0].shipSlot_[shipList_[page_]];
				if (ship.IsPassengerShip())
				{
					selectTourCount = -1;
				}
				else
				{
					selectTour = -1;
				}
				AppData.ERR_FORM_LINE = 34;
				if (dialog_ != null)
				{
					// The child's fields are copied and dialog_ cleared first, so this branch can
					// set a new dialog_ while handling the answer.
					int dialogType = dialog_.type_;
					int dialogResult = dialog_.result_;
					int dialogValue = dialog_.value1_;
					bool autoTour = dialog_.autoTour_;
					dialog_ = null;
					if (dialogType == TYPE_DIALOG)
					{
						// Removal takes two steps. A yes (value1_ 0, result 0) pushes a notice
						// tagged 100, and the removal is done when that notice closes.
						if (dialogValue == 0 && dialogResult == 0)
						{
							dialog_ = MakeDialog(LT("放弃了<0>", ship.name_));
							dialog_.value1_ = 100;
							return formMan_.Push(dialog_);
						}
						else if (dialogValue == 100)
						{
							// Same handling as in the ship menu: an idle ship is removed, and a
							// busy one is cleared from its home slots, set to 1 hp if alive, and
							// marked for removal.
							if (ship.IsIdle())
							{
								ship.RemoveShip();
							}
							else
							{
								Ship[] targetShipSlot = apdat_.countries_[ship.homeCountry_].shipSlot_;
								for (int i = 0; i < targetShipSlot.Length; i++)
								{
									if (targetShipSlot[i] == ship)
									{
										targetShipSlot[i] = null;
									}
								}
								if (ship.hp_ > 0)
								{
									ship.hp_ = 1;
								}
								ship.reservedDestory_ = true;
							}
							// shipList_ is rebuilt from the occupied home slots, with page_
							// pointing at this ship if it is still in one. The form then closes.
							page_ = 0;
							Vector residents = new Vector();
							for (int i = 0; i < apdat_.countries_[0].shipSlot_.Length; i++)
							{
								Ship model = apdat_.countries_[0].shipSlot_[i];
								if (model == null)
								{
									continue;
								}
								if (ship == model)
								{
									page_ = residents.Size();
								}
								residents.AddElement(new JInteger(i));
							}
							shipList_ = apdat_.IntegerVectorToIntAry(residents);
							return formMan_.Pop();
						}
					}
					else if (dialogType == TYPE_TOUR_SELECT)
					{
						if (dialogResult != -1)
						{
							// A tour is started only when the cursor is still on the tour row.
							if (select_ == selectTour)
							{
								return StartTour(ship, dialogResult);
							}
						}
					}
					else if (dialogType == TYPE_AUTO_TOUR)
					{
						if (dialogResult != -1)
						{
							// The auto-tour form's flag and chosen country are copied onto the
							// ship only when it was confirmed, not cancelled.
							ship.auto_ = autoTour;
							ship.autoCountry_ = dialogResult;
						}
					}
				}
				AppData.ERR_FORM_LINE = 35;
				if (canvas_.CheckKeyRepeat(131072))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					// Up and down pick a row, and left and right switch ships.
					select_ = (select_ + 1) % selectMax;
				}
				if (canvas_.CheckKeyRepeat(65536))
				{
					page_ = (page_ - 1 + shipList_.Length) % shipList_.Length;
				}
				if (canvas_.CheckKeyRepeat(262144))
				{
					page_ = (page_ + 1) % shipList_.Length;
				}
				if (select_ == selectScrap)
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						dialog_ = MakeDialog(LT("放弃<0>", ship.name_), LT("是\t否"));
						dialog_.value1_ = 0;
						return formMan_.Push(dialog_);
					}
				}
				if (select_ == selectEnemy)
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						if (ship.IsPassengerShip())
						{
							dialog_ = new SubForm(TYPE_AUTO_TOUR, 0, 30);
							dialog_.autoTour_ = ship.auto_;
							dialog_.autoCountry_ = ship.autoCountry_;
							return formMan_.Push(dialog_);
						}
						else
						{
							ship.auto_ = !ship.auto_;
						}
					}
				}
				if (select_ == selectTour)
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						if (!apdat_.port_.IsExistChip(26))
						{
							return formMan_.Push(MakeDialog(LT("要进行观光旅行\n需要有旅客中心")));
						}
						else if (!ship.IsIdle())
						{
							return formMan_.Push(MakeDialog(LT("能进行观光旅行的\n只有待机状态的船")));
						}
						else
						{
							dialog_ = new SubForm(TYPE_TOUR_SELECT, 0, 20);
							return formMan_.Push(dialog_);
						}
					}
				}
				if (select_ == selectTourCount)
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						dialog_ = new SubForm(TYPE_ENEMY_SELECT);
						dialog_.ship_ = ship;
						return formMan_.Push(dialog_);
					}
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					return formMan_.Pop();
				}
			}
			else if (type_ == TYPE_ENEMY_SELECT)
			{
				AppData.ERR_FORM_LINE = 36;
				// Conquest needs two dialogs: the question tagged value1_ 0, then a notice tagged
				// 1. A yes to the question sends the ship and shows the notice, closing the notice
				// closes the picker, and a no drops the dialog.
				if (dialog_ != null)
				{
					if (dialog_.value1_ == 0 && dialog_.result_ == 0)
					{
						int[] selectedMapObject = apdat_.GetSelectMapObject();
						ship_.DepartureConquest(apdat_.enemies_[selectedMapObject[1]]);
						dialog_ = MakeDialog(LT("<0>\n做好了离港准备", ship_.name_));
						dialog_.value1_ = 1;
						return formMan_.Push(dialog_);
					}
					else if (dialog_.value1_ == 1)
					{
						return formMan_.Pop();
					}
					else
					{
						dialog_ = null;
					}
				}
				AppData.ERR_FORM_LINE = 37;
				// The map handles its own scrolling and selection here. The selection is read back
				// with GetSelectMapObject.
				apdat_.FrameMapMode(true, true, false);
				if (canvas_.CheckKeyPulse(1048576))
				{
					int[] selectedObject = apdat_.GetSelectMapObject();
					// Only map objects whose first field is 1 can be chosen. Their second field
					// indexes enemies_.
					if (selectedObject != null && selectedObject[0] == 1)
					{
						dialog_ = MakeDialog(LT("为消灭<0>\n前往<1>", apdat_.enemies_[selectedObject[1]].name_ + "\t" + ship_.name_), LT("是\t否"));
						dialog_.value1_ = 0;
						return formMan_.Push(dialog_);
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					return formMan_.Pop();
				}
			}
			else if (type_ == TYPE_PORT_MENU)
			{
				if (dialog_ != null)
				{
					if (dialog_.result_ == 0)
					{
						return formMan_.RemoveAllForms();
					}
					else
					{
						dialog_ = null;
					}
				}
				int[] pushedMenu = FrameMenu();
				if (pushedMenu != null)
				{
					int menuId = pushedMenu[0];
					int menuState = pushedMenu[1];
					if (menuId == 15)
					{
						RemoveAllMenuForms();
						return formMan_.Push(new SubForm(TYPE_PORT_INFO));
					}
					else if (menuId == MENU_SHIP)
					{
						RemoveAllMenuForms();
						return formMan_.Push(new SubForm(TYPE_SHIP_SLOT, 0, -7));
					}
					else if (menuId == MENU_RESEARCH)
					{
						// save_.ints[5] holds the item under research, or -1. While research runs,
						// event 36 reports the item's name and progress instead of opening the
						// list.
						if (apdat_.save_.ints[5] != -1)
						{
							apdat_.ExecEvent(36, apdat_.items_[apdat_.save_.ints[5]].name_ + "\t" + apdat_.GetResearchRatio());
						}
						else
						{
							if (apdat_.port_.IsExistChip(29))
							{
								// The list opens only if some item is researchable and not yet
								// found. Map chip 29 must also be in the port.
								int numResearch = 0;
								for (int i = 0; i < apdat_.items_.Length; i++)
								{
									if (!apdat_.findItems_[i])
									{
										if (apdat_.researchItems_[i])
										{
											numResearch++;
										}
									}
								}
								if (numResearch == 0)
								{
									return formMan_.Push(MakeDialog(LT("没有可进行的研究")));
								}
								RemoveAllMenuForms();
								return formMan_.Push(new SubForm(TYPE_RESEARCH_SELECT, 0, -7));
							}
							else
							{
								return formMan_.Push(MakeDialog(LT("要研究的话\n请先建造研究所")));
							}
						}
					}
				}
			}
			else if (type_ == TYPE_AUTO_IMPORT)
			{
				frame_ = (frame_ + 1) % 20;
				int changeValue = 0;
				int selectAutoImport = 0;
				int selectImportMin = 1;
				int selectImportNum = 2;
				int selectDecision = 3;
				int selectMax = 4;
				// With auto-import on (autoImport_ 1) all four rows can be reached. Otherwise the
				// cursor jumps between row 0 and the decision row, 3.
				if (autoImport_ == 1)
				{
					if (canvas_.CheckKeyRepeat(131072))
					{
						select_ = (select_ - 1 + selectMax) % selectMax;
					}
					if (canvas_.CheckKeyRepeat(524288))
					{
						select_ = (select_ + 1) % selectMax;
					}
				}
				else
				{
					if (canvas_.CheckKeyRepeat(131072))
					{
						// Clamping first makes up from row 0 land on 3, since (0 - 1 + 4) % 4 is
						// 3. Down from row 0 clamps to 2 and lands on 3, and down from 3 wraps to
						// 0.
						select_ = (AppData.Clamp(select_, 0, 1) - 1 + selectMax) % selectMax;
					}
					if (canvas_.CheckKeyRepeat(524288))
					{
						select_ = (AppData.Clamp(select_, 2, 3) + 1) % selectMax;
					}
				}
				// inputMode_ is turned on later in this frame, once the cursor is on a number row.
				// Left and right therefore change values from the next frame on, each value
				// clamped to 1..999.
				if (inputMode_)
				{
					if (canvas_.CheckKeyRepeat(262144))
					{
						changeValue = 1;
					}
					else if (canvas_.CheckKeyRepeat(65536))
					{
						changeValue = -1;
					}
				}
				if (changeValue != 0)
				{
					if (select_ == selectImportMin)
					{
						autoImportMin_ = AppData.Clamp(autoImportMin_ + changeValue, 1, 999);
					}
					else if (select_ == selectImportNum)
					{
						autoImportNum_ = AppData.Clamp(autoImportNum_ + changeValue, 1, 999);
					}
				}
				if (select_ != selectImportMin && select_ != selectImportNum)
				{
					inputMode_ = false;
				}
				if (select_ == selectAutoImport)
				{
					if (canvas_.CheckKeyRepeat(65536))
					{
						// On row 0, key 65536 turns auto-import on and key 262144 turns it off.
						autoImport_ = 1;
					}
					if (canvas_.CheckKeyRepeat(262144))
					{
						autoImport_ = 0;
					}
				}
				else if (select_ == selectImportMin || select_ == selectImportNum)
				{
					inputMode_ = true;
					inputFig_ = 1;
				}
				else if (select_ == selectDecision)
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						// Writes the three values back at item id * 3. Cancelling pops without
						// saving them.
						int materialConfigIdx = item_.id_ * 3;
						apdat_.materialConfig_[materialConfigIdx] = autoImport_;
						apdat_.materialConfig_[materialConfigIdx + 1] = autoImportMin_;
						apdat_.materialConfig_[materialConfigIdx + 2] = autoImportNum_;
						return formMan_.Pop();
					}
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					return formMan_.Pop();
				}
			}
			else if (type_ == TYPE_AUTO_TOUR)
			{
				frame_ = (frame_ + 1) % 20;
				int selectTourMode = 0;
				int selectEnemy = 1;
				int selectDecision = 2;
				int selectMax = 3;
				// With auto-tour off, the destination row is removed and the decision row moves up
				// to index 1.
				if (!autoTour_)
				{
					selectEnemy = -1;
					selectDecision = 1;
					selectMax = 2;
				}
				if (dialog_ != null)
				{
					int dialogType = dialog_.type_;
					int dialogResult = dialog_.result_;
					int dialogValue = dialog_.value1_;
					dialog_ = null;
					// The tour list sends back -1 on cancel. Any other value becomes the
					// destination.
					if (dialogResult != -1)
					{
						autoCountry_ = dialogResult;
					}
				}
				if (canvas_.CheckKeyRepeat(131072))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % selectMax;
				}
				if (select_ == selectTourMode)
				{
					if (canvas_.CheckKeyRepeat(65536))
					{
						autoTour_ = true;
					}
					if (canvas_.CheckKeyRepeat(262144))
					{
						autoTour_ = false;
					}
				}
				else if (select_ == selectEnemy)
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						dialog_ = new SubForm(TYPE_TOUR_SELECT, 0, 20);
						return formMan_.Push(dialog_);
					}
				}
				else if (select_ == selectDecision)
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						// result_ carries the destination. The ship screen reads autoTour_ itself.
						result_ = autoCountry_;
						return formMan_.Pop();
					}
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					// Cancel sets -1, so the ship screen keeps its old auto settings.
					result_ = -1;
					return formMan_.Pop();
				}
			}
			return true;
		}

		/// <summary>The ship gathers tourists for the country and leaves on the tour; the notice shows.</summary>
		private bool StartTour(Ship ship, int country)
		{
			// Puts the ship into tour mode for the given country by setting these four fields. The
			// country index is stored in tour_.
			ship.moveReadyTerminalType_ = 1;
			ship.tour_ = country;
			ship.tourMode_ = 1;
			ship.visitLength_ = 1036800000;
			// Returns the push result, so callers that return StartTour end their frame with the
			// notice on top.
			return formMan_.Push(MakeDialog(LT("开始\n<0>观光的募集", apdat_.countries_[ship.tour_].name_)));
		}
	}
}
