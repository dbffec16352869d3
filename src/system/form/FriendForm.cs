/*
 * Runs every screen of the friend feature as one form class whose mode is fixed by `type_`. The
 * modes cover nickname entry, rename, the paged friend list, ID search, apply, approve, refuse,
 * error report, the explanation page and the bonus animations. `Init` prepares per-mode state and
 * may start a worker `JThread` for server work. While `th_` is non-null, `_update` ignores input
 * and `_draw` shows only the connecting indicator. The workers call `FriendData`'s `Cgi*` methods,
 * then push follow-up `FriendForm` instances or dialogs built by `MakeErrorDialog`, and always
 * clear `th_` in `finally`. Drawing is laid out for a 240x240 area placed by the origin that
 * `Draw` sets, and the static helpers and sprite indices all draw from the one `resFriend_`
 * resource that `LoadResource` loads once.
 */
#nullable disable
using form;

using java.lang;

using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.system;
using kairo.unity.ui;
using kairo.unity.util;

using surface;

using system.friend;
using system.friend.ui;
using system.panel;

namespace system.form
{
	/// <summary>
	/// Child screens are new `FriendForm` instances handed to `Push`; the parent sets `friend_` on
	/// the child before pushing whenever the child's mode draws a friend's name or play time.
	/// </summary>
	public class FriendForm : MyFormBase
	{
		/// <summary>
		/// Leaves `type_` at 0 (`TYPE_INPUT_NAME`); `MakeErrorMsgForm` uses this constructor and
		/// then overwrites `type_`.
		/// </summary>
		public FriendForm() : base(FORMID_FRIEND)
		{
		}

		/// <summary>
		/// Sets `select_` to 0 so every mode opens with its first option or row highlighted.
		/// </summary>
		public FriendForm(int type) : base(FORMID_FRIEND)
		{
			this.type_ = type;
			this.select_ = 0;
		}

		public override string ToString()
		{
			// Gives text such as "FriendForm:2" for a friend-list form, the mode being the numeric
			// `TYPE_*` value.
			return "FriendForm:" + this.type_;
		}

		/// <summary>
		/// Builds the two-line error report used by `MakeErrorDialog` when a message has a second
		/// part. The main message is laid out once here into a 140x44 `TextLayout` that the
		/// `TYPE_ERROR_MSG` branch of `_draw` draws 34 px right of the box edge. The sub-line is
		/// kept raw in `text_` and drawn centred below it.
		/// </summary>
		public static FriendForm MakeErrorMsgForm(string msg, string msg_sub)
		{
			FriendForm ret = new FriendForm();
			ret.type_ = TYPE_ERROR_MSG;
			ret.textLay_ = new TextLayout();
			ret.textLay_.SetSize(140f, 44f);
			ret.textLay_.SetColor(COLOR_BLACK);
			ret.textLay_.SetAnchor(34);
			ret.textLay_.SetLineSpace(4);
			ret.textLay_.SetText(msg);
			ret.textLay_.Flush();

			ret.text_ = msg_sub;

			return ret;
		}

		/// <summary>
		/// Loads the shared friend resource at most once per process: a non-null `resFriend_` means
		/// it is already loaded. Any exception during the load resets the field to null, so the
		/// next call tries again. `DrawRandomFriend` checks for null after calling this.
		/// </summary>
		internal static void LoadResource()
		{
			if (resFriend_ != null)
			{
				return;
			}

			try
			{
				// Record-name bits are set to 0 before `Load` reads "friend.dat" from the
				// `STORAGE_RESOURCE` storage area.
				resFriend_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
				resFriend_.Load(Storage.Read(STORAGE_RESOURCE, false, "friend.dat"), STORAGE_RESOURCE);
			}
			catch (System.Exception)
			{
				resFriend_ = null;
			}
		}

		/// <summary>
		/// Runs the base init, takes the `FriendData` instance, blanks both soft labels, loads the
		/// resource, and then does the per-mode setup. The final soft labels depend on whether that
		/// setup started a worker thread.
		/// </summary>
		public override bool Init()
		{
			base.Init();

			friendData_ = FriendData.GetInstance();
			this.SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[0], null, null);

			LoadResource();

			// Soft-label indices come from the `softLabels_` row for this mode. For example,
			// `TYPE_FRIEND_LIST` (2) gives {`SOFTLABEL_RENAME`, `SOFTLABEL_CANCEL`}; they are read
			// before the branches but applied only at the end.
			int left = softLabels_[type_][0];
			int right = softLabels_[type_][1];
			if (this.type_ == TYPE_INPUT_NAME)
			{
				// An empty `text_` makes `_draw` show the placeholder prompt in the nickname
				// field.
				this.text_ = string.Empty;
			}
			else if (this.type_ == TYPE_RENAME)
			{
				// Rename starts from the nickname currently stored in `MyFriend`'s save strings,
				// so pressing OK without editing hits the unchanged-name check in `_update`.
				this.text_ = SecureString.ToString(MyFriend.GetInstance().friSave_.strs[FriendData.FRISAVES_FRIEND_NAME]);
			}
			else if (this.type_ == TYPE_FRIEND_LIST)
			{
				// Opening the list starts a worker that saves the game, uploads play minutes only
				// if they changed, and then refreshes the friend and application lists. Input is
				// blocked until it finishes because `th_` stays set.
				th_ = new java.lang.JThread(delegate() 
				{
					try
					{
						KairoBase baseObj = KairoBase.GetInstance();
						baseObj.Save();

						// Uploads only when the minutes differ from the value recorded at the last
						// upload. For example, if both are 125, the server call is skipped and
						// only the list refresh runs.
						if (friendData_.previousUpdateMinute_.Get() != friendData_.friSave_.ints[FRI_SAVE_PLAY_MINUTE].Get())
						{
							// Passes null as the name and the current minutes. The name-entry path
							// passes `text_` instead, and the rename path passes -1 as the
							// minutes.
							friendData_.CgiRegistFriend(null, friendData_.friSave_.ints[FRI_SAVE_PLAY_MINUTE].Get());
							// Stores a new `SecureInt` built from the current save value, so the
							// next opening compares against what was just sent.
							friendData_.previousUpdateMinute_ = new SecureInt(friendData_.friSave_.ints[FRI_SAVE_PLAY_MINUTE]);
						}

						friendData_.RefreshFriendList();
					}
					catch (System.Exception exp)
					{
						if (kairo.common.cfg.Config.PRINT)
						{
							Log.Info(exp);
						}
						// On any failure the generic communication error dialog is pushed and then
						// `Pop` is called on this list form.
						this.Push(this.MakeErrorDialog());
						this.Pop();
					}
					finally
					{
						// Clearing `th_` here ends the connecting state seen by `_update`, `_draw`
						// and `Update`; every worker in this class clears it the same way in
						// `finally`.
						th_ = null;
					}
				});
				th_.Start();

				// Pushes the explanation form only when `FLAG_SHOW_ABOUT_FRIEND` is not yet set in
				// the save flags. The bit is set in the same step, so it appears once per save
				// data.
				if (!BitUtil.Check(friendData_.friSave_.ints[FRI_SAVE_FLAG].Get(), FLAG_SHOW_ABOUT_FRIEND))
				{
					friendData_.friSave_.ints[FRI_SAVE_FLAG] = new SecureInt(BitUtil.On(friendData_.friSave_.ints[FRI_SAVE_FLAG].Get(), FLAG_SHOW_ABOUT_FRIEND));
					this.Push(new FriendForm(TYPE_ABOUT_FRIEND));
				}
			}
			else if (this.type_ == TYPE_SEARCH)
			{
				// The search field starts empty, so the placeholder shows and an immediate search
				// is rejected by the empty-ID check.
				this.text_ = string.Empty;
			}
			else if (this.type_ == TYPE_APPLY)
			{
			}
			else if (this.type_ == TYPE_APPLY_CONFIRM)
			{
			}
			else if (this.type_ == TYPE_APPROVE)
			{
			}
			else if (this.type_ == TYPE_APPROVE2)
			{
			}
			else if (this.type_ == TYPE_REFUSE)
			{
			}
			else if (this.type_ == TYPE_REFUSE2)
			{
			}
			else if (this.type_ == TYPE_ERROR_MSG)
			{
			}
			else if (this.type_ == TYPE_ABOUT_FRIEND)
			{
				// The `<0>` placeholder in this text is replaced with `FRIEND_MAX`. The result is
				// laid out once into a 204x128 `TextLayout` that `_draw` reuses every frame.
				string str = KairoText.LT("最多可以在全国范围内<br>申请添加<0>位好友。<br>根据好友合计游戏时间，<br>启动时会发放相应奖励。<br>向对方询问ID号<br>并申请添加好友吧。");
				textLay_ = new TextLayout();
				textLay_.SetSize(204f, 128f);
				textLay_.SetColor(COLOR_BLACK);
				textLay_.SetAnchor(34);
				textLay_.SetLineSpace(4);
				textLay_.SetText(StringUtil.Replace(str, JString.ValueOf(friendData_.FRIEND_MAX)));
				textLay_.Flush();
			}
			else if (this.type_ == TYPE_PLAY_BONUS1)
			{
			}
			else if (this.type_ == TYPE_PLAY_BONUS2)
			{
			}
			else if (this.type_ == TYPE_NEW_FRIEND_BONUS2)
			{
			}

			// If a worker was started above, both labels use slot 0 until it ends; `Update`
			// switches to the mode's own labels once `th_` is null.
			if (th_ != null)
			{
				this.SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[0], null, null);
			}
			else
			{
				this.SetSoftLabel(main.AppData.softLabels_[left], main.AppData.softLabels_[right], null, null);
			}
			return true;
		}

		/// <summary>
		/// Wraps `_update` in `try`/`finally` so the soft labels are recomputed after every frame.
		/// This covers early returns, exceptions, and a worker thread that set or cleared `th_`
		/// during the frame.
		/// </summary>
		public override bool Update()
		{
			try
			{
				return this._update();
			}
			finally
			{
				if (th_ != null)
				{
					this.SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[0], null, null);
				}
				else
				{
					this.SetSoftLabel(main.AppData.softLabels_[softLabels_[type_][0]], main.AppData.softLabels_[softLabels_[type_][1]], null, null);
				}
			}
		}

		/// <summary>
		/// Processes one frame of input for the current mode. It returns the result of a `Push` or
		/// `Pop` when it changes forms, and true otherwise. Input is skipped entirely while a
		/// worker thread runs.
		/// </summary>
		private bool _update()
		{
			base.Update();

			FormManager fmanager = FormManager.GetInstance();

			// Taking the result modulo `int.MaxValue` wraps the counter back to 0 instead of
			// overflowing to a negative number. That keeps the `loopCounter_ % GetMaxFrame()`
			// frame indices non-negative.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			// The shared cursor and button sprites are advanced before the busy check, so they
			// keep animating while a request is in flight.
			apdat_.resCom_.seb[RESCOM_SEB_MARK_LEFT].Frame();
			apdat_.resCom_.seb[RESCOM_SEB_BUTTON_B].Frame();

			// While a worker runs, no keys or soft labels are read and no state changes; the
			// worker itself pushes or pops forms when it finishes.
			if (th_ != null)
			{
				return true;
			}

			// Name entry has two rows: 0 is the text field and 1 is the OK button. Up and down
			// wrap, so up from 0 gives (0-1+2)%2 = 1.
			if (this.type_ == TYPE_INPUT_NAME)
			{
				int selectMax = 2;
				if (canvas_.CheckKeyRepeat(KEY_UP))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}

				if (canvas_.CheckKeyRepeat(KEY_DOWN))
				{
					select_ = (select_ + 1) % selectMax;
				}

				if (canvas_.CheckKeyPulse(KEY_CENTER))
				{
					if (select_ == 0)
					{
						// Both soft labels are blanked and pushed to the canvas while the input
						// panel is open. `finally` restores the mode's labels and redraws all
						// forms after `Show` returns.
						this.SetSoftLabel(string.Empty, string.Empty, null, null);
						canvas_.UpdateSoftLabel();

						try
						{
							InputPanel panel = new InputPanel(KairoText.LT("昵称"), this.text_, 12, INPUT_MODE_ALPHA, null);
							panel.SetItemName(KairoText.LT(	"昵称 ").Trim());
							panel.Show(canvas_, delegate(string ret)
							{
								// Only a non-empty result replaces `text_`, so leaving the panel
								// with nothing entered keeps the previous nickname.
								if (ret != null && StringEx.Length(ret) > 0)
								{
									this.text_ = ret;
								}
							});

							return true;
						}
						finally
						{
							this.SetSoftLabel(softLabels_[type_][0], softLabels_[type_][1]);
							formMan_.DrawAllForms();
						}
					}
					else if (select_ == 1)
					{
						// Validation runs in order: empty, then only whitespace, then characters
						// rejected by `FriendData.IsEffectiveRegistName`. Each failure pushes a
						// dialog and makes no server call.
						if (StringEx.Length(text_) == 0)
						{
							return this.Push(SubForm.MakeDialog(KairoText.LT("请输入昵称")));
						}

						if (StringEx.Length(text_.Trim()) == 0)
						{
							return this.Push(SubForm.MakeDialog(KairoText.LT("请不要输入空格")));
						}

						if (!FriendData.IsEffectiveRegistName(text_))
						{
							return this.Push(SubForm.MakeDialog(KairoText.LT("含有无法使用的字符")));
						}

						// The registration worker sends the name with the current play minutes,
						// stores the name, and saves. It pushes a friend-list form only when
						// `FormManager` holds no form whose id is 0, and then pops this form. On
						// failure only the error dialog is pushed and this form stays.
						th_ = new JThread(delegate() 
						{
							try
							{
								friendData_.CgiRegistFriend(text_, friendData_.friSave_.ints[FRI_SAVE_PLAY_MINUTE].Get());
								friendData_.SetFriendName(text_);

								KairoBase baseObj = KairoBase.GetInstance();
								baseObj.Save();

								bool exist = false;
								FormManager formman = FormManager.GetInstance();
								for (int i = 0; i < formman.GetFormsNum(); i++)
								{
									if (formman.GetForm(i).GetId() == 0)
									{
										exist = true;
										break;
									}
								}

								if (!exist)
								{
									this.Push(new FriendForm(TYPE_FRIEND_LIST));
								}

								this.Pop();
							}
							catch (System.Exception exp)
							{
								if (kairo.common.cfg.Config.PRINT)
								{
									Log.Info(exp);
								}
								this.Push(this.MakeErrorDialog());
							}
							finally
							{
								th_ = null;
							}
						});
						th_.Start();

						return true;
					}
				}

				// Cancel is checked only if the center key did not already return this frame.
				if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
				{
					return this.Pop();
				}
			}
			else if (this.type_ == TYPE_RENAME)
			{
				// Rename uses the same two-row layout and validation as name entry, with one extra
				// check that skips the server when the name is unchanged.
				int selectMax = 2;
				if (canvas_.CheckKeyRepeat(KEY_UP))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}

				if (canvas_.CheckKeyRepeat(KEY_DOWN))
				{
					select_ = (select_ + 1) % selectMax;
				}

				if (canvas_.CheckKeyPulse(KEY_CENTER))
				{
					if (select_ == 0)
					{
						this.SetSoftLabel(string.Empty, string.Empty, null, null);
						canvas_.UpdateSoftLabel();

						try
						{
							InputPanel panel = new InputPanel(KairoText.LT("昵称"), this.text_, 12, INPUT_MODE_ALPHA, null);
							panel.SetItemName(KairoText.LT(	"昵称 ").Trim());
							panel.Show(canvas_, delegate(string ret)
							{
								if (ret != null && StringEx.Length(ret) > 0)
								{
									this.text_ = ret;
								}
							});

							return true;
						}
						finally
						{
							this.SetSoftLabel(softLabels_[type_][0], softLabels_[type_][1]);
							formMan_.DrawAllForms();
						}
					}
					else if (select_ == 1)
					{
						if (StringEx.Length(text_) == 0)
						{
							return this.Push(SubForm.MakeDialog(KairoText.LT("请输入昵称")));
						}

						if (StringEx.Length(text_.Trim()) == 0)
						{
							return this.Push(SubForm.MakeDialog(KairoText.LT("请不要输入空格")));
						}

						if (!FriendData.IsEffectiveRegistName(text_))
						{
							return this.Push(SubForm.MakeDialog(KairoText.LT("含有无法使用的字符")));
						}

						// An unchanged nickname pops immediately with no request; the comparison
						// is against the name held in `friendData_`'s save strings.
						if (this.text_.Equals(SecureString.ToString(friendData_.friSave_.strs[FriendData.FRISAVES_FRIEND_NAME])))
						{
							return this.Pop();
						}

						th_ = new JThread(delegate() 
						{
							try
							{
								// Sends -1 for the minutes so only the name is updated. After
								// success the new name is written to the save strings before
								// saving and popping.
								friendData_.CgiRegistFriend(text_, -1);
								friendData_.friSave_.strs[FriendData.FRISAVES_FRIEND_NAME] = SecureString.ValueOf(text_);

								KairoBase baseObj = KairoBase.GetInstance();
								baseObj.Save();

								this.Pop();
							}
							catch (System.Exception exp)
							{
								if (kairo.common.cfg.Config.PRINT)
								{
									Log.Info(exp);
								}
								this.Push(this.MakeErrorDialog());
							}
							finally
							{
								th_ = null;
							}
						});
						th_.Start();

						return true;
					}
				}

				if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
				{
					return this.Pop();
				}
			}
			else if (this.type_ == TYPE_FRIEND_LIST)
			{
				// Rows 0 to 4 are the five friend slots of the current page and row 5 is the
				// footer. Inside the footer, `select2_` picks one of its two buttons.
				int selectMax = 2 + 4;
				// Moving up wraps through the six rows. A slot past `FRIEND_MAX` snaps to the
				// page's last valid slot. For example, with `FRIEND_MAX` 7 on page 1, moving up
				// from the footer reaches slot 4 (index 9 ≥ 7), which becomes (7-1)%5 = 1.
				if (canvas_.CheckKeyPulse(KEY_UP))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
					if (select_ < 5)
					{
						if (page_ * 5 + select_ >= friendData_.FRIEND_MAX)
						{
							select_ = (friendData_.FRIEND_MAX - 1) % 5;
						}
					}
				}

				// Moving down onto a slot beyond `FRIEND_MAX` jumps to the footer. For example,
				// with `FRIEND_MAX` 7 on page 1, down from slot 1 gives slot 2 (index 7 ≥ 7), so
				// `select_` becomes 5.
				if (canvas_.CheckKeyPulse(KEY_DOWN))
				{
					select_ = (select_ + 1 + selectMax) % selectMax;
					if (select_ < 5)
					{
						if (page_ * 5 + select_ >= friendData_.FRIEND_MAX)
						{
							select_ = 5;
						}
					}
				}

				if (select_ < 5)
				{
					// The page count rounds up, so `FRIEND_MAX` 7 gives (7+4)/5 = 2 pages. Left
					// and right wrap between them.
					int pageMax = (friendData_.FRIEND_MAX + 5 - 1) / 5;
					if (canvas_.CheckKeyPulse(KEY_LEFT))
					{
						page_ = (page_ - 1 + pageMax) % pageMax;
					}

					if (canvas_.CheckKeyPulse(KEY_RIGHT))
					{
						page_ = (page_ + 1) % pageMax;
					}

					// Re-clamps after a page change. For example, slot 4 on page 0 becomes slot 1
					// on page 1 when `FRIEND_MAX` is 7, because index 9 does not exist there.
					if (select_ < 5)
					{
						if (page_ * 5 + select_ >= friendData_.FRIEND_MAX)
						{
							select_ = (friendData_.FRIEND_MAX - 1) % 5;
						}
					}
				}
				else
				{
					// In the footer, left and right only toggle `select2_` between 0 and 1;
					// `page_` is left unchanged.
					int selectMax2 = 2;
					if (canvas_.CheckKeyPulse(KEY_LEFT))
					{
						select2_ = (select2_ - 1 + selectMax2) % selectMax2;
					}

					if (canvas_.CheckKeyPulse(KEY_RIGHT))
					{
						select2_ = (select2_ + 1) % selectMax2;
					}
				}

				if (canvas_.CheckKeyPulse(KEY_CENTER))
				{
					if (select_ < 5)
					{
						// This slot mapping must stay identical to the one in `_draw`. When
						// applications are pending and the list is not full, one slot shows the
						// applications. That is the last slot if `FRIEND_MAX` ≤ 5; otherwise it is
						// index 0, and friends shift by one. For example, with `FRIEND_MAX` 10, 2
						// applications and 3 friends: index 0 is applications, 1 to 3 are friends
						// 0 to 2, and 4 to 9 are search.
						int f_index = page_ * 5 + select_;
						system.friend.ui.Friend friend = null;
						bool isApplyList = false;
						if (friendData_.applyList_.Size() > 0 && friendData_.friendList_.Size() < friendData_.FRIEND_MAX)
						{
							if (friendData_.FRIEND_MAX <= 5)
							{
								if (f_index == friendData_.FRIEND_MAX - 1)
								{
									isApplyList = true;
								}
								else if (f_index < friendData_.friendList_.Size())
								{
									friend = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(f_index);
								}
							}
							else
							{
								if (f_index == 0)
								{
									isApplyList = true;
								}
								else if (f_index - 1 < friendData_.friendList_.Size())
								{
									friend = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(f_index - 1);
								}
							}
						}
						else if (f_index < friendData_.friendList_.Size())
						{
							friend = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(f_index);
						}

						// A friend slot opens the refuse/delete confirmation for that friend. The
						// applications slot opens approval for the first pending application. Any
						// other slot within `FRIEND_MAX` opens search.
						if (friend != null)
						{
							FriendForm f = new FriendForm(TYPE_REFUSE);
							f.friend_ = friend;
							return this.Push(f);
						}
						else if (isApplyList)
						{
							FriendForm f = new FriendForm(TYPE_APPROVE);
							f.friend_ = (system.friend.ui.Friend)friendData_.applyList_.FirstElement();
							return this.Push(f);
						}
						else if (f_index < friendData_.FRIEND_MAX)
						{
							return this.Push(new FriendForm(TYPE_SEARCH));
						}
					}
					else
					{
						// Footer button 0 opens the explanation. Button 1 sends the introduction
						// mail with this player's ID filled into its text, and pushes the error
						// dialog if sending throws.
						if (select2_ == 0)
						{
							return this.Push(new FriendForm(TYPE_ABOUT_FRIEND));
						}
						else if (select2_ == 1)
						{
							try
							{
								FriendData.ActionSendMail(friendData_.INTRODUCTION_SUBJECT, StringUtil.Replace(friendData_.INTRODUCTION_TEXT, friendData_.GetFriendID()));
							}
							catch (System.Exception)
							{
								return this.Push(this.MakeErrorDialog());
							}
						}
					}
				}
				else
				{
					// Cancel and rename soft labels are only read on frames where the center key
					// was not pressed.
					if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
					{
						return this.Pop();
					}
					if (apdat_.IsPushSoftLabel(SOFTLABEL_RENAME))
					{
						return this.Push(new FriendForm(TYPE_RENAME));
					}
				}
			}
			else if (this.type_ == TYPE_SEARCH)
			{
				// Search has two rows: 0 is the ID input field and 1 is the search button.
				int selectMax = 2;
				if (canvas_.CheckKeyPulse(KEY_UP))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}

				if (canvas_.CheckKeyPulse(KEY_DOWN))
				{
					select_ = (select_ + 1) % selectMax;
				}

				if (canvas_.CheckKeyPulse(KEY_CENTER))
				{
					// A non-zero `select2_` comes only from the ID box's `TOUCH_SELECT2` touch
					// entry through `SetTouchValue`. In that case center sends the introduction
					// mail instead of acting on `select_`, and `select2_` is reset first so the
					// next press behaves normally.
					if (select2_ != 0)
					{
						select2_ = 0;
						try
						{
							string fromFriendId = friendData_.GetFriendID();
							FriendData.ActionSendMail(friendData_.INTRODUCTION_SUBJECT, StringUtil.Replace(friendData_.INTRODUCTION_TEXT, fromFriendId));
						}
						catch (System.Exception)
						{
							return this.Push(this.MakeErrorDialog());
						}
					}
					else
					{
						if (select_ == 0)
						{
							this.SetSoftLabel(string.Empty, string.Empty, null, null);
							canvas_.UpdateSoftLabel();

							try
							{
								InputPanel panel = new InputPanel(KairoText.LT("好友ID"), this.text_, 9, INPUT_MODE_NUM, KairoText.LT(	"好友ID ").Trim());
								panel.Show(canvas_, delegate(string ret)
								{
									if (ret != null && StringEx.Length(ret) > 0)
									{
										this.text_ = ret;
									}
								});

								return true;
							}
							finally
							{
								this.SetSoftLabel(softLabels_[type_][0], softLabels_[type_][1]);
								formMan_.DrawAllForms();
							}
						}
						else if (select_ == 1)
						{
							// Commas are stripped so an ID typed in the grouped form shown on
							// screen still matches. For example, "123,456,789" becomes
							// "123456789". Nothing is left after stripping only if no digits were
							// entered.
							text2_ = this.text_;
							text2_ = StringUtil.Replace(text2_, ",", string.Empty);
							if (StringEx.Length(text2_) == 0)
							{
								return this.Push(SubForm.MakeDialog(KairoText.LT("请输入好友ID")));
							}

							// The search worker asks the server for the friend with that ID and
							// pushes an apply form for the result. Failures show the server's
							// error text from `Http.PopErrorText`.
							th_ = new JThread(delegate() 
							{
								try
								{
									system.friend.ui.Friend friend = friendData_.CgiSearchFriend(text2_);

									FriendForm fform = new FriendForm(TYPE_APPLY);
									fform.friend_ = friend;
									this.Push(fform);
								}
								catch (System.Exception exp)
								{
									if (kairo.common.cfg.Config.PRINT)
									{
										Log.Info(exp);
									}
									this.Push(this.MakeErrorDialog(Http.PopErrorText(), null));
								}
								finally
								{
									th_ = null;
								}
							});
							th_.Start();

							return true;
						}
					}
				}

				if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
				{
					return this.Pop();
				}
			}
			else if (this.type_ == TYPE_APPLY)
			{
				// Left and right choose between option 0 (apply) and option 1 (cancel).
				int selectMax = 2;
				if (canvas_.CheckKeyPulse(KEY_LEFT))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}

				if (canvas_.CheckKeyPulse(KEY_RIGHT))
				{
					select_ = (select_ + 1) % selectMax;
				}

				if (canvas_.CheckKeyPulse(KEY_CENTER))
				{
					if (select_ == 0)
					{
						// The apply worker sends the request with the friend's ID, pushes a
						// confirmation form for the same friend, and pops this one. Failures show
						// the server error text with the friend's name substituted in.
						th_ = new JThread(delegate() 
						{
							try
							{
								friendData_.CgiApplyFriend(SecureString.ToString(friend_.friendId_));

								FriendForm fform = new FriendForm(TYPE_APPLY_CONFIRM);
								fform.friend_ = friend_;
								this.Push(fform);

								this.Pop();
							}
							catch (System.Exception exp)
							{
								if (kairo.common.cfg.Config.PRINT)
								{
									Log.Info(exp);
								}
								this.Push(this.MakeErrorDialog(Http.PopErrorText(), SecureString.ToString(friend_.name_)));
							}
							finally
							{
								th_ = null;
							}
						});
						th_.Start();

						return true;
					}
					else
					{
						return this.Pop();
					}
				}

				if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
				{
					return this.Pop();
				}
			}
			else if (this.type_ == TYPE_APPLY_CONFIRM)
			{
				int selectMax = 2;
				if (canvas_.CheckKeyPulse(KEY_LEFT))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}

				if (canvas_.CheckKeyPulse(KEY_RIGHT))
				{
					select_ = (select_ + 1) % selectMax;
				}

				if (canvas_.CheckKeyPulse(KEY_CENTER))
				{
					// Option 0 sends the apply-notification mail and keeps this form open; option
					// 1 and Cancel pop it.
					if (select_ == 0)
					{
						FriendData.ActionSendMail(friendData_.INTRODUCTION_APPLY_SUBJECT, friendData_.INTRODUCTION_APPLY_TEXT);
					}
					else
					{
						return this.Pop();
					}
				}

				if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
				{
					return this.Pop();
				}
			}
			else if (this.type_ == TYPE_APPROVE)
			{
				// `next_` records the approval result or refusal form this form pushed. The first
				// update that finds it set reacts to that child and then clears it, so this block
				// runs once per child.
				if (next_ != null)
				{
					// After a refusal child, the next pending application becomes `friend_`, or
					// this form pops when none are left.
					if (next_.type_ == TYPE_REFUSE)
					{
						if (friendData_.applyList_.Size() > 0)
						{
							friend_ = (system.friend.ui.Friend)friendData_.applyList_.FirstElement();
						}
						else
						{
							return this.Pop();
						}
					}
					else
					{
						// After an approval child, a worker refreshes the lists from the server
						// and then either shows the next pending application or pops.
						th_ = new JThread(delegate() 
						{
							try
							{
								friendData_.RefreshFriendList();
								if (friendData_.applyList_.Size() > 0)
								{
									friend_ = (system.friend.ui.Friend)friendData_.applyList_.FirstElement();
								}
								else
								{
									this.Pop();
								}
							}
							catch (System.Exception exp)
							{
								if (kairo.common.cfg.Config.PRINT)
								{
									Log.Info(exp);
								}
								this.Push(this.MakeErrorDialog(Http.PopErrorText(), null));
							}
							finally
							{
								th_ = null;
							}
						});
						th_.Start();
						if (friendData_.applyList_.Size() == 0)
						{
							return this.Pop();
						}
					}
					next_ = null;
					return true;
				}

				// Left and right choose between option 0 (approve) and option 1 (refuse).
				int selectMax = 2;
				if (canvas_.CheckKeyPulse(KEY_LEFT))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}

				if (canvas_.CheckKeyPulse(KEY_RIGHT))
				{
					select_ = (select_ + 1) % selectMax;
				}

				if (canvas_.CheckKeyPulse(KEY_CENTER))
				{
					if (select_ == 0)
					{
						// The approve worker sends the approval and then records and pushes the
						// result form. `next_` is assigned only on success, so a failed request
						// leaves this form waiting for input again.
						th_ = new JThread(delegate() 
						{
							try
							{
								friendData_.CgiApproveFriend(SecureString.ToString(friend_.friendId_));

								this.next_ = new FriendForm(TYPE_APPROVE2);
								this.next_.friend_ = this.friend_;
								this.Push(this.next_);
							}
							catch (System.Exception exp)
							{
								if (kairo.common.cfg.Config.PRINT)
								{
									Log.Info(exp);
								}
								this.Push(this.MakeErrorDialog(Http.PopErrorText(), SecureString.ToString(friend_.name_)));
							}
							finally
							{
								th_ = null;
							}
						});
						th_.Start();

						return true;
					}
					else
					{
						// Refusal does not call the server here. It pushes a `TYPE_REFUSE` form
						// for the same friend and records it in `next_` so the block above moves
						// on afterwards.
						next_ = new FriendForm(TYPE_REFUSE);
						next_.friend_ = this.friend_;
						return this.Push(next_);
					}
				}

				if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
				{
					return this.Pop();
				}
			}
			else if (this.type_ == TYPE_APPROVE2)
			{
				// `frame_` counts frames since the form opened. Input is accepted only from
				// `PLAY_BONUS_END_FRAME` (24) on, the same frame at which `_draw` shows the
				// continue mark.
				frame_ = (frame_ + 1) % int.MaxValue;
				if (frame_ >= PLAY_BONUS_END_FRAME)
				{
					apdat_.resCom_.seb[RESCOM_SEB_MARK_RIGHT].Frame();

					bool end = false;
					if (canvas_.CheckKeyPulse(KEY_CENTER))
					{
						end = true;
					}
					if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
					{
						end = true;
					}
					if (end)
					{
						return this.Pop();
					}
				}
			}
			else if (this.type_ == TYPE_REFUSE)
			{
				int selectMax = 2;
				if (canvas_.CheckKeyPulse(KEY_LEFT))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}

				if (canvas_.CheckKeyPulse(KEY_RIGHT))
				{
					select_ = (select_ + 1) % selectMax;
				}

				if (canvas_.CheckKeyPulse(KEY_CENTER))
				{
					if (select_ == 0)
					{
						// For a friend in state `FRIEND_STATE_FULL_FRIEND`, option 0 pushes the
						// `TYPE_REFUSE2` second confirmation. Execution then falls through to the
						// `Pop` below, the same call that option 1 reaches.
						if (friend_.state_.Get() == FRIEND_STATE_FULL_FRIEND)
						{
							FriendForm f = new FriendForm(TYPE_REFUSE2);
							f.friend_ = friend_;
							this.Push(f);
						}
						else
						{
							// For any other state, the worker refuses directly, refreshes the
							// lists, and pops. Failures show the server error text with the
							// friend's name.
							th_ = new JThread(delegate() 
							{
								try
								{
									friendData_.CgiRefuseFriend(SecureString.ToString(friend_.friendId_));

									friendData_.RefreshFriendList();

									this.Pop();
								}
								catch (System.Exception exp)
								{
									if (kairo.common.cfg.Config.PRINT)
									{
										Log.Info(exp);
									}
									this.Push(this.MakeErrorDialog(Http.PopErrorText(), SecureString.ToString(friend_.name_)));
								}
								finally
								{
									th_ = null;
								}
							});
							th_.Start();

							return true;
						}
					}
					return this.Pop();
				}

				if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
				{
					return this.Pop();
				}
			}
			else if (this.type_ == TYPE_REFUSE2)
			{
				int selectMax = 2;
				if (canvas_.CheckKeyPulse(KEY_LEFT))
				{
					select_ = (select_ - 1 + selectMax) % selectMax;
				}

				if (canvas_.CheckKeyPulse(KEY_RIGHT))
				{
					select_ = (select_ + 1) % selectMax;
				}

				if (canvas_.CheckKeyPulse(KEY_CENTER))
				{
					if (select_ == 0)
					{
						// The second confirmation's worker performs the same refuse call and list
						// refresh as the single-step path.
						th_ = new JThread(delegate() 
						{
							try
							{
								friendData_.CgiRefuseFriend(SecureString.ToString(friend_.friendId_));

								friendData_.RefreshFriendList();

								this.Pop();
							}
							catch (System.Exception exp)
							{
								if (kairo.common.cfg.Config.PRINT)
								{
									Log.Info(exp);
								}
								this.Push(this.MakeErrorDialog(Http.PopErrorText(), SecureString.ToString(friend_.name_)));
							}
							finally
							{
								th_ = null;
							}
						});
						th_.Start();

						return true;
					}
					else
					{
						return this.Pop();
					}
				}

				if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
				{
					return this.Pop();
				}
			}
			else if (this.type_ == TYPE_ERROR_MSG)
			{
				// The error report accepts the center key or Cancel to close; there is no
				// selection.
				apdat_.resCom_.seb[RESCOM_SEB_MARK_RIGHT].Frame();

				if (canvas_.CheckKeyPulse(KEY_CENTER))
				{
					return this.Pop();
				}
				else if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
				{
					return this.Pop();
				}
			}
			else if (this.type_ == TYPE_ABOUT_FRIEND)
			{
				// Cancel and the center key both close the explanation through a single
				// `IsPushSoftLabel` check.
				if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL, KEY_CENTER))
				{
					return this.Pop();
				}
			}
			else if (this.type_ == TYPE_PLAY_BONUS1)
			{
				// The first 24 frames only animate; `DrawAllForms` runs each frame so the forms
				// underneath are repainted. After that, only one of left, right or center is
				// handled per frame because they are chained with `else if`.
				frame_ = (frame_ + 1) % int.MaxValue;
				formMan_.DrawAllForms();
				if (frame_ >= PLAY_BONUS_END_FRAME)
				{
					bool end = false;
					bool isPlayBonus2 = false;
					if (canvas_.CheckKeyRepeat(KEY_LEFT))
					{
						select_ = (select_ - 1 + 2) % 2;
					}
					else if (canvas_.CheckKeyRepeat(KEY_RIGHT))
					{
						select_ = (select_ + 1 + 2) % 2;
					}
					else if (canvas_.CheckKeyPulse(KEY_CENTER))
					{
						if (select_ == 0)
						{
							isPlayBonus2 = true;
						}
						end = true;
					}
					if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
					{
						end = true;
					}

					if (end)
					{
						if (isPlayBonus2)
						{
							FriendForm f = new FriendForm(TYPE_PLAY_BONUS2);
							// The bonus amount is captured in `value1_` before `FRI_SAVE_PLAY_CP`
							// is reset to 0, so the result form shows and grants the amount
							// computed before the reset.
							f.value1_ = friendData_.GetPlayBonus();
							friendData_.friSave_.ints[FRI_SAVE_PLAY_CP] = new SecureInt(0);

							try
							{
								KairoBase baseObj = KairoBase.GetInstance();
								// A failed save is ignored here, and the result form is still
								// pushed.
								baseObj.SaveAll();
							}
							catch (System.Exception)
							{
							}
							this.Push(f);
						}
						else
						{
							// Choosing "later" or Cancel sets `alreadyCheckPlayTimeBonus_` and
							// grants nothing; both paths pop this form.
							friendData_.alreadyCheckPlayTimeBonus_ = true;
						}
						return this.Pop();
					}
				}
			}
			else if (this.type_ == TYPE_PLAY_BONUS2)
			{
				frame_ = (frame_ + 1) % int.MaxValue;
				formMan_.DrawAllForms();
				if (frame_ >= PLAY_BONUS2_END_FRAME)
				{
					apdat_.resCom_.seb[RESCOM_SEB_MARK_RIGHT].Frame();

					bool end = false;
					if (canvas_.CheckKeyPulse(KEY_CENTER))
					{
						end = true;
					}
					if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
					{
						end = true;
					}

					if (end)
					{
						// The bonus is granted and saved only when the player dismisses this form,
						// using the `value1_` set by the form that pushed it.
						MyFriend playerObj = MyFriend.GetInstance();
						playerObj.PlayBonus(this.value1_);
						KairoBase baseObj = KairoBase.GetInstance();
						baseObj.SaveAll();
						return this.Pop();
					}
				}
				else
				{
					// Before frame 50 (`PLAY_BONUS2_END_FRAME`), the center key jumps `frame_` to
					// the end so the animation can be skipped. The following press then grants the
					// bonus.
					if (canvas_.CheckKeyPulse(KEY_CENTER))
					{
						frame_ = PLAY_BONUS2_END_FRAME;
					}
				}
			}
			else if (this.type_ == TYPE_NEW_FRIEND_BONUS1)
			{
				frame_ = (frame_ + 1) % int.MaxValue;
				formMan_.DrawAllForms();
				if (frame_ >= PLAY_BONUS_END_FRAME)
				{
					bool end = false;
					bool isPlayBonus2 = false;
					if (canvas_.CheckKeyRepeat(KEY_LEFT))
					{
						select_ = (select_ - 1 + 2) % 2;
					}
					else if (canvas_.CheckKeyRepeat(KEY_RIGHT))
					{
						select_ = (select_ + 1 + 2) % 2;
					}
					else if (canvas_.CheckKeyPulse(KEY_CENTER))
					{
						if (select_ == 0)
						{
							isPlayBonus2 = true;
						}
						end = true;
					}
					if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
					{
						end = true;
					}

					if (end)
					{
						if (isPlayBonus2)
						{
							// Accepting pushes three talk forms and then one
							// `TYPE_NEW_FRIEND_BONUS2` form per entry in `newFriendList_`, each
							// bound to that friend, before this form pops.
							this.Push(SubForm.MakeTalkForm(0, KairoText.LT("恭喜你!<br>获得添加新<co=60,100,200>好友</co>的奖励!"), string.Empty));
							this.Push(SubForm.MakeTalkForm(0, KairoText.LT("一起玩的话，今后还会得到奖励的!"), string.Empty));
							this.Push(SubForm.MakeTalkForm(0, KairoText.LT("顺便说一句，请<co=255,0,0>不要删除游戏</co>。一旦删除游戏，好友就会全部消失。"), string.Empty));
							for (int i = 0; i < friendData_.newFriendList_.Size(); i++)
							{
								FriendForm f = new FriendForm(TYPE_NEW_FRIEND_BONUS2);
								f.friend_ = (system.friend.ui.Friend)friendData_.newFriendList_.ElementAt(i);
								this.Push(f);
							}
						}
						else
						{
							friendData_.alreadyCheckNewFriendBonus_ = true;
						}
						return this.Pop();
					}
				}
			}
			else if (this.type_ == TYPE_NEW_FRIEND_BONUS2)
			{
				frame_ = (frame_ + 1) % int.MaxValue;
				formMan_.DrawAllForms();
				if (frame_ >= PLAY_BONUS2_END_FRAME)
				{
					apdat_.resCom_.seb[RESCOM_SEB_MARK_RIGHT].Frame();

					bool end = false;
					if (canvas_.CheckKeyPulse(KEY_CENTER))
					{
						end = true;
					}
					if (apdat_.IsPushSoftLabel(SOFTLABEL_CANCEL))
					{
						end = true;
					}

					if (end)
					{
						MyFriend playerObj = MyFriend.GetInstance();
						// Each result form grants `PLAY_NEW_FRIEND_BONUS` once and removes its own
						// friend from `newFriendList_`, so the list shrinks as the forms are
						// dismissed. Save failures are only logged.
						playerObj.PlayBonus(friendData_.PLAY_NEW_FRIEND_BONUS);
						friendData_.newFriendList_.RemoveElement(friend_);
						try
						{
							KairoBase baseObj = KairoBase.GetInstance();
							baseObj.SaveAll();
						}
						catch (System.Exception exp)
						{
							if (kairo.common.cfg.Config.PRINT)
							{
								Log.Info(exp);
							}
						}
						return this.Pop();
					}
				}
				else
				{
					if (canvas_.CheckKeyPulse(KEY_CENTER))
					{
						frame_ = PLAY_BONUS2_END_FRAME;
					}
				}
			}

			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);

			// Centres the 240x240 layout in the game view. For example, a game width of 320 gives
			// an origin x of (320-240)/2 = 40.
			g.SetOrigin(
				((view_.GetGameWidth() - 240) / 2),
				((view_.GetGameHeight() - 240) / 2)
			);
			try
			{
				this._draw(g);
			}
			catch (System.Exception exp)
			{
				if (kairo.common.cfg.Config.PRINT)
				{
					Log.Info(exp);
				}
				if (kairo.common.cfg.Config.PRINT)
				{
					Log.Info("type_" + type_, null);
				}
			}
			finally
			{
				g.SetOrigin(0, 0);
			}
		}

		public void _draw(Graphics g)
		{
			bool doHonomura = false;
			ResourceManager fres = resFriend_;

			// While a worker runs, only the connecting indicator is drawn for every mode.
			if (this.th_ != null)
			{
				ConnectForm.DrawConnect(g);
				return;
			}

			if (type_ == TYPE_INPUT_NAME)
			{
				// The panel sits at x 12 with width 216, leaving 12 px on each side of 240. Text
				// is centred on x 120, the middle of the layout.
				int x = 12, y = 60, w = 216, h = 128;
				FillRect2(g, x, y, w, h, Graphics.GetColorOfRGB(149, 149, 171), Graphics.GetColorOfRGB(204, 206, 241));
				DrawGradation(g, x + 2, y + 2, 0, 0, w - 4, h - 4, 1, 125, 255, 107, 220, 255);

				g.SetColor(Graphics.GetColorOfRGB(164, 168, 178));
				g.DrawString(KairoText.LT("在玩游戏之前"), 120, y + 10, ANCHOR_HCENTER);

				g.SetColor(Graphics.GetColorOfRGB(207, 245, 255));
				g.DrawString(KairoText.LT("请输入你的昵称"), 120, y + 28, ANCHOR_HCENTER);

				FillRect2(g, x + 24, y + 47, 171, 24, Graphics.GetColorOfRGB(184, 184, 184), Graphics.GetColorOfRGB(255, 255, 255));
				g.SetColor(166, 167, 179);
				string nickname_dummy = KairoText.LT("点击这里");
				if (text_ != null && StringEx.Length(text_) > 0)
				{
					nickname_dummy = text_;
				}
				g.DrawString(nickname_dummy, 120, y + 53, ANCHOR_HCENTER);
				// The touch id puts the `TOUCH_SELECT` kind in the upper 16 bits and the row in
				// the lower bits. This field is row 0 and the OK button is `TOUCH_SELECT|1`, which
				// `SetTouchValue` turns back into a selection.
				GameView.AddTouch(g, 3, x + 24, y + 47, 171, 24, TOUCH_SELECT, TouchOption.Create().Margin(5, 5, 10, 10));

				if (select_ == 0)
				{
					apdat_.resCom_.seb[RESCOM_SEB_MARK_LEFT].Draw(g, x + 24 + 171, y + 47 + 12, apdat_.resCom_.img);
				}

				g.SetColor(Graphics.GetColorOfRGB(207, 245, 255));
				g.DrawString(KairoText.LT("※之后也可以改换※"), 120, y + 77, ANCHOR_HCENTER);

				g.SetColor(Graphics.GetColorOfRGB(70, 70, 70));
				// `DrawCommand` returns the button's rectangle as four values, which are reused as
				// the touch area.
				int[] rectCommand = this.DrawCommand(g, KairoText.LT("OK"), 120, y + h - 25, ANCHOR_HCENTER, true, 20, select_ == 1);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT | 1, TouchOption.Create().Margin(40, 40, 10, 20));

				fres.seb[RESFRIEND_SEB_OBJ01].DrawFrame(g, x + 142, y + 109, fres.img, 0);
			}
			else if (this.type_ == TYPE_RENAME)
			{
				int x = 12, y = 60, w = 216, h = 128;
				FillRect2(g, x, y, w, h, Graphics.GetColorOfRGB(149, 149, 171), Graphics.GetColorOfRGB(204, 206, 241));
				DrawGradation(g, x + 2, y + 2, 0, 0, w - 4, h - 4, 1, 125, 255, 107, 220, 255);

				g.SetColor(Graphics.GetColorOfRGB(207, 245, 255));
				g.DrawString(KairoText.LT("请输入新昵称"), 120, y + 28, ANCHOR_HCENTER);

				FillRect2(g, x + 24, y + 47, 171, 24, Graphics.GetColorOfRGB(184, 184, 184), Graphics.GetColorOfRGB(255, 255, 255));
				g.SetColor(166, 167, 179);
				string nickname_dummy = KairoText.LT("点击这里");
				if (text_ != null && StringEx.Length(text_) > 0)
				{
					nickname_dummy = text_;
				}
				g.DrawString(nickname_dummy, 120, y + 53, ANCHOR_HCENTER);
				GameView.AddTouch(g, 3, x + 24, y + 47, 171, 24, TOUCH_SELECT, TouchOption.Create().Margin(5, 5, 10, 10));
				if (select_ == 0)
				{
					apdat_.resCom_.seb[RESCOM_SEB_MARK_LEFT].Draw(g, x + 24 + 171, y + 47 + 12, apdat_.resCom_.img);
				}

				g.SetColor(Graphics.GetColorOfRGB(207, 245, 255));
				g.DrawString(KairoText.LT("※之后也可以改换※"), 120, y + 77, ANCHOR_HCENTER);

				g.SetColor(Graphics.GetColorOfRGB(70, 70, 70));
				int[] rectCommand = this.DrawCommand(g, KairoText.LT("OK"), 120, y + h - 25, ANCHOR_HCENTER, true, 20, select_ == 1);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT | 1, TouchOption.Create().Margin(40, 40, 10, 20));

				fres.seb[RESFRIEND_SEB_OBJ01].DrawFrame(g, x + 142, y + 109, fres.img, 0);
			}
			else if (this.type_ == TYPE_FRIEND_LIST)
			{
				int oX = 224;
				int oY = 224;

				// The page count is the same rounded-up value as in `_update`; the page indicator
				// arguments are passed only when there is more than one page.
				int size = (friendData_.FRIEND_MAX + 5 - 1) / 5;
				// The tab-separated arguments fill `<0>`, `<1>` and `<2>`: the saved name, hours
				// and minutes. For example, 125 minutes shows as 2 hours 5 minutes.
				string name = KairoText.LT(	"<0>  <1>小时 <2>分", friendData_.friSave_.strs[FriendData.FRISAVES_FRIEND_NAME] + "\t" + (friendData_.friSave_.ints[FRI_SAVE_PLAY_MINUTE].Get() / 60) + "\t" + (friendData_.friSave_.ints[FRI_SAVE_PLAY_MINUTE].Get() % 60));
				int[] wndinfo = (size > 1) ? this.DrawWindow(g, oX, oY, name, 11, 2, 32 - 5 - 6, WNDFLAG_BOX, page_, size) : this.DrawWindow(g, oX, oY, name, 11, 2, 32 - 5 - 6, WNDFLAG_BOX);

				int yy = wndinfo[WNDRET_BOX_TOP] + 5;
				int xx = wndinfo[WNDRET_BOX_LEFT] + 6 + 0;
				g.SetColor(COLOR_BLACK);
				g.DrawString(this.LF("10,,+1"), KairoText.LT("上次启动时"), xx, yy);
				g.SetColor(COLOR_BLUE);
				g.DrawString(this.LF("10,,+1"), KairoText.LT("累计"), wndinfo[WNDRET_BOX_LEFT] + 6 + 85, yy);
				int t = friendData_.friSave_.ints[FRI_SAVE_PLAY_ALLMINUTE].Get();
				g.DrawString(this.LF("10,,+1"), KairoText.LT("<0>小时<1>分", (t / 60) + "\t" + (t % 60)), wndinfo[WNDRET_BOX_RIGHT] - 5, yy, ANCHOR_RIGHT);

				int listX = wndinfo[WNDRET_BOX_LEFT] + 6 + 4;
				int listX2 = 120;
				int listX3 = wndinfo[WNDRET_BOX_RIGHT] - 6 - 4;
				yy = wndinfo[WNDRET_BOX_TOP] + 5 + 15;
				// Five rows of 32 px each are drawn. The slot mapping below repeats the one in
				// `_update`, so both must change together.
				for (int i = 0; i < 5; i++)
				{
					int f_index = page_ * 5 + i;

					if (f_index < friendData_.FRIEND_MAX)
					{
						system.friend.ui.Friend friend = null;
						bool isApplyList = false;
						if (friendData_.applyList_.Size() > 0 && friendData_.friendList_.Size() < friendData_.FRIEND_MAX)
						{
							if (friendData_.FRIEND_MAX <= 5)
							{
								if (f_index == friendData_.FRIEND_MAX - 1)
								{
									isApplyList = true;
								}
								else if (f_index < friendData_.friendList_.Size())
								{
									friend = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(f_index);
								}
							}
							else
							{
								if (f_index == 0)
								{
									isApplyList = true;
								}
								else if (f_index - 1 < friendData_.friendList_.Size())
								{
									friend = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(f_index - 1);
								}
							}
						}
						else if (f_index < friendData_.friendList_.Size())
						{
							friend = (system.friend.ui.Friend)friendData_.friendList_.ElementAt(f_index);
						}

						int yy2 = yy + 2;
						int yy3 = yy + 18;
						int yy4 = yy + 2 + 8;
						if (friend != null)
						{
							FillRect2(g, wndinfo[WNDRET_BOX_LEFT] + 3, yy, 196, 32, Graphics.GetColorOfRGB(31, 80, 75), Graphics.GetColorOfRGB(255, 255, 255));
							g.SetColor(COLOR_BLACK);
							g.DrawString(this.LF("10,,+1"), KairoText.LT(	"<0>", SecureString.ToString(friend.name_)), listX, yy4, ANCHOR_LEFT);

							g.SetColor(COLOR_RED);
							t = friend.minute_.Get();
							g.DrawString(this.LF("10,,+1"), KairoText.LT("<0>小时<1>分", (t / 60) + "\t" + (t % 60)), listX3, yy4, ANCHOR_RIGHT);
						}
						else if (isApplyList)
						{
							FillRect2(g, wndinfo[WNDRET_BOX_LEFT] + 3, yy, 196, 32, Graphics.GetColorOfRGB(31, 80, 75), Graphics.GetColorOfRGB(255, 255, 255));
							friend = (system.friend.ui.Friend)friendData_.applyList_.FirstElement();
							g.SetColor(COLOR_BLACK);
							g.DrawString(this.LF("10,,+1"), KairoText.LT(	"<0>", SecureString.ToString(friend.name_)), listX, yy2, ANCHOR_LEFT);

							t = friend.minute_.Get();
							g.DrawString(this.LF("10,,+1"), KairoText.LT("<0>小时<1>分", (t / 60) + "\t" + (t % 60)), listX3, yy2, ANCHOR_RIGHT);

							// The applications row shows the first applicant and, when more are
							// pending, the remaining count. For example, 3 applications show
							// "other 2".
							g.DrawString(this.LF("10,,+1"), KairoText.LT("发来的申请。"), listX, yy3, ANCHOR_LEFT);
							if (friendData_.applyList_.Size() - 1 > 0)
							{
								g.DrawString(this.LF("10,,+1"), KairoText.LT("其他<0>件", friendData_.applyList_.Size() - 1), listX3, yy3, ANCHOR_RIGHT);
							}
						}
						else
						{
							FillRect2(g, wndinfo[WNDRET_BOX_LEFT] + 3, yy, 196, 32, Graphics.GetColorOfRGB(31, 80, 75), Graphics.GetColorOfRGB(89, 167, 153));
							g.SetColor(COLOR_WHITE);
							g.DrawString(this.LF("10,,+1"), KairoText.LT("搜索好友"), listX2, yy4, ANCHOR_HCENTER);
						}

						// The cursor is drawn only while this form is active and the row is
						// selected; the footer row 5 never matches here because `i` only goes up
						// to 4.
						if (this.Active() && i == select_)
						{
							apdat_.resCom_.seb[RESCOM_SEB_MARK_LEFT].Draw(g, wndinfo[WNDRET_BOX_LEFT] + 3 + 196, yy + 14, apdat_.resCom_.img);
						}

						GameView.AddTouch(g, 3, wndinfo[WNDRET_BOX_LEFT] + 3, yy, 196, 32, TOUCH_SELECT | i, TouchOption.Create().Margin(5, 5, 0, 0));
					}

					yy += 32;
				}

				// The two footer buttons sit at one third and two thirds of the box width, moved
				// 16 px outwards. Their touch ids `TOUCH_SELECT|5` and `|6` are split by
				// `SetTouchValue` into row 5 plus `select2_` 0 or 1.
				int xx1 = wndinfo[WNDRET_BOX_LEFT] + wndinfo[WNDRET_BOX_WIDTH] / 3 - 16;
				int xx2 = wndinfo[WNDRET_BOX_LEFT] + wndinfo[WNDRET_BOX_WIDTH] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);

				yy = GetBoxFooterY(wndinfo[WNDRET_BOX_BOTTOM]);
				int[] rectCommand = this.DrawCommand(g, KairoText.LT("好友说明"), xx1, yy, ANCHOR_HCENTER, select_ == 5 && select2_ == 0, 10, select_ == 5 && select2_ == 0);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT | 5, TouchOption.Create().Margin(20, 20, 10, 10));
				rectCommand = this.DrawCommand(g, KairoText.LT("告知ID"), xx2, yy, ANCHOR_HCENTER, select_ == 5 && select2_ == 1, 10, select_ == 5 && select2_ == 1);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT | 6, TouchOption.Create().Margin(20, 20, 10, 10));
			}
			else if (this.type_ == TYPE_SEARCH)
			{
				int x = 12, y = 60, w = 216, h = 128;
				FillRect2(g, x, y, w, h, Graphics.GetColorOfRGB(149, 149, 171), Graphics.GetColorOfRGB(204, 206, 241));
				DrawGradation(g, x + 2, y + 2, 0, 0, w - 4, h - 4, 1, 125, 255, 107, 220, 255);

				g.SetColor(Graphics.GetColorOfRGB(207, 245, 255));
				g.DrawString(KairoText.LT("你的ID在这里(请点击)"), 120, y + 10, ANCHOR_HCENTER);

				FillRect2(g, x + 24, y + 25, 171, 24, Graphics.GetColorOfRGB(106, 106, 106), Graphics.GetColorOfRGB(152, 152, 152));
				g.SetColor(COLOR_WHITE);
				string friendId = friendData_.GetFriendID();
				string formattedId = string.Empty;
				try
				{
					// Builds the ID right to left and inserts a comma before every third digit
					// except at the front. For example, "1234" becomes "1,234" and "123456789"
					// becomes "123,456,789". Any exception leaves an empty string.
					for (int i = StringEx.Length(friendId) - 1; i >= 0; i--)
					{
						formattedId = StringEx.SubstringJ(friendId, i, i + 1) + formattedId;
						int c = StringEx.Length(friendId) - 1 - i;
						if (i != 0 && c % 3 == 2)
						{
							formattedId = "," + formattedId;
						}
					}
				}
				catch (System.Exception)
				{
					formattedId = string.Empty;
				}

				g.DrawString(formattedId, 120, y + 32, ANCHOR_HCENTER);
				GameView.AddTouch(g, 3, x + 24, y + 25, 171, 24, TOUCH_SELECT2 | 1, TouchOption.Create().Margin(40, 40, 10, 10));

				g.SetColor(Graphics.GetColorOfRGB(207, 245, 255));
				g.DrawString(KairoText.LT("在这里搜索"), 120, y + 56, ANCHOR_HCENTER);

				FillRect2(g, x + 24, y + 71, 171, 24, Graphics.GetColorOfRGB(184, 184, 184), Graphics.GetColorOfRGB(255, 255, 255));
				g.SetColor(166, 167, 179);
				string s = KairoText.LT("在这里输入");
				if (text_ != null && StringEx.Length(text_) > 0)
				{
					s = text_;
				}
				g.DrawString(s, 120, y + 77, ANCHOR_HCENTER);
				GameView.AddTouch(g, 3, x + 24, y + 71, 171, 24, TOUCH_SELECT, TouchOption.Create().Margin(5, 5, 20, 5));
				// The cursor shows only while this form is the top form, so it disappears while a
				// dialog or apply form covers it.
				if (formMan_.GetTopForm() == this && select_ == 0)
				{
					apdat_.resCom_.seb[RESCOM_SEB_MARK_LEFT].Draw(g, x + 24 + 171, y + 71 + 12, apdat_.resCom_.img);
				}

				g.SetColor(Graphics.GetColorOfRGB(70, 70, 70));
				int[] rectCommand = this.DrawCommand(g, KairoText.LT("搜索"), 120, y + h - 25, ANCHOR_HCENTER, true, 10, select_ == 1);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT | 1, TouchOption.Create().Margin(40, 40, 10, 20));
			}
			else if (type_ == TYPE_APPLY)
			{
				// The apply, approve and refuse confirmations share this layout: a window with two
				// warning sprites, the friend's name and play time, a grey note line, and two
				// buttons for `select_` 0 and 1.
				int x = 212, y = 118;
				int[] rect = DrawWindow(g, x, y, KairoText.LT("确认"), 5, 6, 7, WNDFLAG_BOX);
				int yy = rect[WNDRET_BOX_TOP] + 13;
				int xx = rect[WNDRET_BOX_LEFT] + 13;
				fres.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, xx, yy, fres.img, 0);
				xx = rect[WNDRET_BOX_RIGHT] - 34;
				fres.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, xx, yy, fres.img, 0);

				g.SetColor(COLOR_BLACK);
				yy = rect[WNDRET_BOX_TOP] + 11;
				string user_dummy = StringUtil.Replace(KairoText.LT("<0>"), SecureString.ToString(friend_.name_));
				g.DrawString(user_dummy, 120, yy, ANCHOR_HCENTER);
				yy = rect[WNDRET_BOX_TOP] + 27;
				string playtime_dummy = StringUtil.Replace(KairoText.LT("游戏 <0>小时<1>分"), (friend_.minute_.Get() / 60) + "\t" + (friend_.minute_.Get() % 60));
				g.DrawString(playtime_dummy, 120, yy, ANCHOR_HCENTER);

				g.SetColor(Graphics.GetColorOfRGB(181, 181, 186));
				yy = rect[WNDRET_BOX_TOP] + 46;
				g.DrawString(KairoText.LT("通过需要等待一段时间"), 120, yy, ANCHOR_HCENTER);

				int xx1 = rect[WNDRET_BOX_LEFT] + rect[WNDRET_BOX_WIDTH] / 3 - 16;
				int xx2 = rect[WNDRET_BOX_LEFT] + rect[WNDRET_BOX_WIDTH] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);
				yy = rect[WNDRET_BOX_BOTTOM] - 19;
				int[] rectCommand = this.DrawCommand(g, KairoText.LT("申请"), xx1, yy, ANCHOR_HCENTER, select_ == 0, 10, select_ == 0);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT, TouchOption.Create().Margin(20, 20, 10, 10));
				rectCommand = this.DrawCommand(g, KairoText.LT("取消"), xx2, yy, ANCHOR_HCENTER, select_ == 1, 10, select_ == 1);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT | 1, TouchOption.Create().Margin(20, 20, 10, 10));
			}
			else if (type_ == TYPE_APPLY_CONFIRM)
			{
				int x = 232, y = 118;
				int[] rect = DrawWindow(g, x, y, KairoText.LT("报告"), 4, 6, 7, WNDFLAG_BOX);
				g.SetColor(COLOR_BLACK);
				int yy = rect[WNDRET_BOX_TOP] + 11;
				string user_dummy = KairoText.LT("<0>", SecureString.ToString(friend_.name_));
				g.DrawString(LF(",,+16"), user_dummy, 120, yy, ANCHOR_HCENTER);
				yy = rect[WNDRET_BOX_TOP] + 27;
				g.DrawString(LF(",,-16"), KairoText.LT("已申请。"), 120, yy, ANCHOR_HCENTER);

				g.SetColor(Graphics.GetColorOfRGB(181, 181, 186));
				yy = rect[WNDRET_BOX_TOP] + 46;
				g.DrawString(KairoText.LT("在通过之前请稍等"), 120, yy, ANCHOR_HCENTER);

				int xx1 = rect[WNDRET_BOX_LEFT] + rect[WNDRET_BOX_WIDTH] / 3 - 8;
				int xx2 = rect[WNDRET_BOX_LEFT] + rect[WNDRET_BOX_WIDTH] * 2 / 3 + 24;
				g.SetColor(COLOR_BLACK);
				yy = rect[WNDRET_BOX_BOTTOM] - 19;
				int[] rectCommand = this.DrawCommand(g, KairoText.LT("通知朋友"), xx1, yy, ANCHOR_HCENTER, select_ == 0, 10, select_ == 0);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT, TouchOption.Create().Margin(20, 20, 10, 10));
				rectCommand = this.DrawCommand(g, KairoText.LT("关闭"), xx2, yy, ANCHOR_HCENTER, select_ == 1, 10, select_ == 1);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT | 1, TouchOption.Create().Margin(20, 20, 10, 10));
			}
			else if (type_ == TYPE_APPROVE)
			{
				int x = 212, y = 118;
				int[] rect = DrawWindow(g, x, y, KairoText.LT("确认"), 5, 6, 7, WNDFLAG_BOX);
				int yy = rect[WNDRET_BOX_TOP] + 13;
				int xx = rect[WNDRET_BOX_LEFT] + 13;
				fres.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, xx, yy, fres.img, 0);
				xx = rect[WNDRET_BOX_RIGHT] - 34;
				fres.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, xx, yy, fres.img, 0);

				g.SetColor(COLOR_BLACK);
				yy = rect[WNDRET_BOX_TOP] + 11;
				string user_dummy = StringUtil.Replace(KairoText.LT("<0>"), SecureString.ToString(friend_.name_));
				g.DrawString(user_dummy, 120, yy, ANCHOR_HCENTER);
				yy = rect[WNDRET_BOX_TOP] + 27;
				string playtime_dummy = StringUtil.Replace(KairoText.LT("游戏 <0>小时<1>分"), (friend_.minute_.Get() / 60) + "\t" + (friend_.minute_.Get() % 60));
				g.DrawString(playtime_dummy, 120, yy, ANCHOR_HCENTER);

				g.SetColor(Graphics.GetColorOfRGB(181, 181, 186));
				yy = rect[WNDRET_BOX_TOP] + 46;
				g.DrawString(KairoText.LT("反馈需要等待一段时间"), 120, yy, ANCHOR_HCENTER);

				int xx1 = rect[WNDRET_BOX_LEFT] + rect[WNDRET_BOX_WIDTH] / 3 - 16;
				int xx2 = rect[WNDRET_BOX_LEFT] + rect[WNDRET_BOX_WIDTH] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);
				yy = rect[WNDRET_BOX_BOTTOM] - 19;
				int[] rectCommand = this.DrawCommand(g, KairoText.LT("通过"), xx1, yy, ANCHOR_HCENTER, select_ == 0, 10, select_ == 0);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT, TouchOption.Create().Margin(20, 20, 10, 10));
				rectCommand = this.DrawCommand(g, KairoText.LT("拒绝"), xx2, yy, ANCHOR_HCENTER, select_ == 1, 10, select_ == 1);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT | 1, TouchOption.Create().Margin(20, 20, 10, 10));
			}
			else if (type_ == TYPE_APPROVE2)
			{
				int w = 212, h = 132;
				string title = KairoText.LT("通过好友");
				int[] rect = DrawWindow(g, w, h, title, 5, 6, 21, WNDFLAG_BOX);

				fres.seb[RESFRIEND_SEB_FOUNDATION].DrawFrame(g, rect[WNDRET_BOX_LEFT] + 4, rect[WNDRET_BOX_TOP] + 6, fres.img, 0);

				// From frame 30 the jump sprite cycles with `frame_`; before that it stays on
				// frame 0. The effect sprite then shows frames 0 to 3 for 4 draws each (frames 30
				// to 45), and the sound plays only on frame 30.
				int sebEffectFrame = 30;
				int dummyX = rect[WNDRET_BOX_LEFT] + 46;
				int dummyY = rect[WNDRET_BOX_TOP] + 70;
				int dummyF = 0;
				if (frame_ >= sebEffectFrame)
				{
					dummyF = frame_;
				}
				int dummyMaxFrame = fres.seb[RESFRIEND_SEB_JUMP_ASSIST01].GetMaxFrame();
				fres.seb[RESFRIEND_SEB_JUMP_ASSIST01].DrawFrame(g, dummyX, dummyY, fres.img, dummyF % dummyMaxFrame);

				dummyX = rect[WNDRET_BOX_LEFT] + 46;
				dummyY = rect[WNDRET_BOX_TOP] + 8 + 7;
				if (frame_ >= sebEffectFrame && frame_ < sebEffectFrame + 16)
				{
					dummyF = (frame_ - sebEffectFrame) / 4;
					fres.seb[RESFRIEND_SEB_EFFECT00].DrawFrame(g, dummyX, dummyY + 8, fres.img, dummyF);
					if (frame_ == sebEffectFrame)
					{
						apdat_.PlaySe(SE_FINALHIT);
					}
				}

				fres.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, rect[WNDRET_BOX_LEFT] + 94, rect[WNDRET_BOX_TOP] + 13, fres.img, 0);

				g.SetColor(Graphics.GetColorOfRGB(0, 128, 255));
				g.DrawString(KairoText.LT("好友增加"), rect[WNDRET_BOX_LEFT] + 124, rect[WNDRET_BOX_TOP] + 19, ANCHOR_LEFT);

				// The message is revealed downwards by a clip whose height equals `frame_`, capped
				// so it never extends past y 240. For example, at frame 10 only the top 10 px are
				// visible.
				int yy = rect[WNDRET_BOX_TOP] + 32 + 9;
				dummyF = frame_;
				if (dummyF > 240 - yy)
				{
					dummyF = 240 - yy;
				}
				g.SetClip(0, yy, 240, dummyF);
				string msg = KairoText.LT("<co=0070FF><0></co><br>已经通过了。");
				msg = StringUtil.Replace(msg, SecureString.ToString(friend_.name_));
				TextLayout.Draw(g, msg, rect[WNDRET_BOX_LEFT] + 102, yy, 100f, 30f, COLOR_BLACK, 4, Jp() ? 1 : 2);
				g.ClearClip();

				// The continue mark appears from frame 24, matching the frame at which `_update`
				// starts accepting input for this mode.
				if (frame_ >= PLAY_BONUS_END_FRAME)
				{
					apdat_.resCom_.seb[RESCOM_SEB_MARK_RIGHT].Draw(g, rect[WNDRET_RIGHT] - 8, rect[WNDRET_BOTTOM] - 8, apdat_.resCom_.img);
				}

				g.SetColor(COLOR_BLACK);
				yy = GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);
				g.DrawString(KairoText.LT("随着游戏的进行，也许会获得奖励"), 120, yy, ANCHOR_HCENTER);

				GameView.AddTouch(2);
			}
			else if (type_ == TYPE_REFUSE)
			{
				int x = 212, y = 118;
				int[] rect = DrawWindow(g, x, y, KairoText.LT("确认"), 5, 6, 7, WNDFLAG_BOX);
				int yy = rect[WNDRET_BOX_TOP] + 13;
				int xx = rect[WNDRET_BOX_LEFT] + 13;
				fres.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, xx, yy, fres.img, 0);
				xx = rect[WNDRET_BOX_RIGHT] - 34;
				fres.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, xx, yy, fres.img, 0);

				g.SetColor(COLOR_BLACK);
				yy = rect[WNDRET_BOX_TOP] + 11;
				string user_dummy = StringUtil.Replace(KairoText.LT("<0>"), SecureString.ToString(friend_.name_));
				g.DrawString(user_dummy, 120, yy, ANCHOR_HCENTER);
				yy = rect[WNDRET_BOX_TOP] + 27;
				string playtime_dummy = StringUtil.Replace(KairoText.LT("游戏 <0>小时<1>分"), (friend_.minute_.Get() / 60) + "\t" + (friend_.minute_.Get() % 60));
				g.DrawString(playtime_dummy, 120, yy, ANCHOR_HCENTER);

				g.SetColor(Graphics.GetColorOfRGB(181, 181, 186));
				yy = rect[WNDRET_BOX_TOP] + 46;
				g.DrawString(KairoText.LT("※不会通知对方※"), 120, yy, ANCHOR_HCENTER);

				int xx1 = rect[WNDRET_BOX_LEFT] + rect[WNDRET_BOX_WIDTH] / 3 - 16;
				int xx2 = rect[WNDRET_BOX_LEFT] + rect[WNDRET_BOX_WIDTH] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);
				yy = rect[WNDRET_BOX_BOTTOM] - 19;
				string buttonLabel = KairoText.LT("拒绝");
				if (friend_.state_.Get() == FRIEND_STATE_FULL_FRIEND)
				{
					buttonLabel = KairoText.LT("删除");
				}
				int[] rectCommand = this.DrawCommand(g, buttonLabel, xx1, yy, ANCHOR_HCENTER, select_ == 0, 10, select_ == 0);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT, TouchOption.Create().Margin(20, 20, 10, 10));
				rectCommand = this.DrawCommand(g, KairoText.LT("返回"), xx2, yy, ANCHOR_HCENTER, select_ == 1, 10, select_ == 1);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT | 1, TouchOption.Create().Margin(20, 20, 10, 10));
			}
			else if (type_ == TYPE_REFUSE2)
			{
				int x = 212, y = 118;
				int[] rect = DrawWindow(g, x, y, KairoText.LT("确认"), 5, 6, 7, WNDFLAG_BOX);
				int yy = rect[WNDRET_BOX_TOP] + 13;
				int xx = rect[WNDRET_BOX_LEFT] + 13;
				fres.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, xx, yy, fres.img, 0);
				xx = rect[WNDRET_BOX_RIGHT] - 34;
				fres.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, xx, yy, fres.img, 0);

				g.SetColor(COLOR_BLACK);
				yy = rect[WNDRET_BOX_TOP] + 11;
				// The deletion prompt is laid out each frame with the friend's name substituted
				// into `<0>`.
				string dummy = StringUtil.Replace(LT("要删除\n<0>吗？"), SecureString.ToString(friend_.name_));
				TextLayout.Draw(g, dummy, 30, yy, 180f, 28f, Graphics.GetColorOfRGB(55, 55, 55), 4, 34);

				g.SetColor(Graphics.GetColorOfRGB(181, 181, 186));
				yy = rect[WNDRET_BOX_TOP] + 46;
				g.DrawString(KairoText.LT("※不会通知对方※"), 120, yy, ANCHOR_HCENTER);

				int xx1 = rect[WNDRET_BOX_LEFT] + rect[WNDRET_BOX_WIDTH] / 3 - 16;
				int xx2 = rect[WNDRET_BOX_LEFT] + rect[WNDRET_BOX_WIDTH] * 2 / 3 + 16;
				g.SetColor(COLOR_BLACK);
				yy = rect[WNDRET_BOX_BOTTOM] - 19;
				int[] rectCommand = this.DrawCommand(g, KairoText.LT("删除"), xx1, yy, ANCHOR_HCENTER, select_ == 0, 10, select_ == 0);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT, TouchOption.Create().Margin(20, 20, 10, 10));
				rectCommand = this.DrawCommand(g, KairoText.LT("返回"), xx2, yy, ANCHOR_HCENTER, select_ == 1, 10, select_ == 1);
				GameView.AddTouch(g, 3, rectCommand[0], rectCommand[1], rectCommand[2], rectCommand[3], TOUCH_SELECT | 1, TouchOption.Create().Margin(20, 20, 10, 10));
			}
			else if (type_ == TYPE_ERROR_MSG)
			{
				int x = 212, y = 118;
				int[] rect = DrawWindow(g, x, y, KairoText.LT("报告"), 5, 6, 7, WNDFLAG_BOX);
				int yy = rect[WNDRET_BOX_TOP] + 13;
				int xx = rect[WNDRET_BOX_LEFT] + 13;
				fres.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, xx, yy, fres.img, 0);
				xx = rect[WNDRET_BOX_RIGHT] - 34;
				fres.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, xx, yy, fres.img, 0);

				g.SetColor(COLOR_BLACK);

				yy = rect[WNDRET_BOX_TOP] + 8;
				xx = rect[WNDRET_BOX_LEFT] + 34;
				// `textLay_` and `text_` here are the two parts prepared by `MakeErrorMsgForm`.
				textLay_.Draw(g, xx, yy);

				g.SetColor(Graphics.GetColorOfRGB(181, 181, 186));
				yy = rect[WNDRET_BOX_TOP] + 61;
				g.DrawString(this.LF("10,,+1"), text_, 120, yy, ANCHOR_HCENTER);

				apdat_.resCom_.seb[RESCOM_SEB_MARK_RIGHT].Draw(g, rect[WNDRET_RIGHT] - 11, rect[WNDRET_BOTTOM] - 11, apdat_.resCom_.img);

				GameView.AddTouch(2);
			}
			else if (type_ == TYPE_ABOUT_FRIEND)
			{
				int x = 224, y = 173;
				int[] rect = DrawWindow(g, x, y, KairoText.LT("关于好友"), 10, 5, 25, WNDFLAG_BOX);

				textLay_.Draw(g, rect[WNDRET_BOX_LEFT], rect[WNDRET_BOX_TOP]);

				// The two talk sprites loop using `loopCounter_` modulo each sprite's frame count.
				fres.seb[RESFRIEND_SEB_TALK_ASSIST01R].DrawFrame(g, rect[WNDRET_BOX_LEFT] + 17, rect[WNDRET_BOX_BOTTOM] - 5, fres.img, loopCounter_ % fres.seb[RESFRIEND_SEB_TALK_ASSIST01R].GetMaxFrame());
				fres.seb[RESFRIEND_SEB_TALK_ASSIST00D].DrawFrame(g, rect[WNDRET_BOX_RIGHT] - 17, rect[WNDRET_BOX_BOTTOM] - 5, fres.img, loopCounter_ % fres.seb[RESFRIEND_SEB_TALK_ASSIST00D].GetMaxFrame());

				int yy = GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);
				DrawCommand(g, KairoText.LT("关闭"), 120, yy, ANCHOR_HCENTER, true, 10, true);

				GameView.AddTouch(2, TouchOption.Create(2));
			}
			else if (type_ == TYPE_PLAY_BONUS1)
			{
				if (doHonomura)
				{
					g.SetRenderMode(RENDER_ALPHA, 48, 207);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					int tmp_origin_x = g.GetOriginX();
					int tmp_origin_y = g.GetOriginY();
					g.SetOrigin(0, 0);
					g.FillRect(GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H);
					g.SetOrigin(tmp_origin_x, tmp_origin_y);
					g.SetRenderMode(RENDER_NORMAL, 0xff, 0x00);
				}

				// The x origin is moved to 0 so the band can span the full view width while
				// keeping the vertical centring; `Draw` restores the origin afterwards.
				int origin_x = g.GetOriginX();
				int origin_y = g.GetOriginY();
				g.SetOrigin(0, origin_y);

				int c_x = GameForm.VIEW_W / 2;
				int c_y = (240 - g.GetOriginY()) / 2;
				int ORI_DEST_INTERVAL = 4;
				int ORI_INIT_END = 8;
				int RBAR_INIT_END = 8;
				int RBAR_TEXT_END = 16;
				int RBAR_END = 8;
				int RBAR_ORI_W = GameForm.VIEW_W;
				int RBAR_ORI_H = 66;
				int x = 0;
				int y = 0;
				int w = 60;
				int h = 12;
				// The band grows each frame and is capped at full size. Height increases by
				// (66-12)/4 = 13 px per frame, so it is 13 at frame 1, 65 at frame 5, and capped
				// to 66 from frame 6. Width grows by (VIEW_W-60)/4 per frame, capped at VIEW_W.
				w = frame_ * ((RBAR_ORI_W - 60) / ORI_DEST_INTERVAL);
				if (w > RBAR_ORI_W)
				{
					w = RBAR_ORI_W;
				}
				h = frame_ * ((RBAR_ORI_H - 12) / ORI_DEST_INTERVAL);
				if (h > RBAR_ORI_H)
				{
					h = RBAR_ORI_H;
				}
				x = 0;
				y = c_y - h / 2;

				g.SetRenderMode(RENDER_ALPHA, 192, 63);
				DrawBonusObi(g, x, y, w, h, Graphics.GetColorOfRGB(241, 178, 50), Graphics.GetColorOfRGB(234, 215, 12), Graphics.GetColorOfRGB(246, 222, 12));
				g.SetRenderMode(RENDER_NORMAL, 0xff, 0x00);

				// From frame 8 the title bar slides in from off-screen left over 8 frames. From
				// frame 16 the content box does the same.
				if (frame_ >= ORI_INIT_END)
				{
					w = 153;
					h = 19;
					x = Graph.Easing(-w, (GameForm.VIEW_W - w) / 2, RBAR_INIT_END, frame_ - ORI_INIT_END, EASING_HALF);
					y = c_y - 39;
					FillRect3(g, x, y, w, h, Graphics.GetColorOfRGB(255, 210, 25), Graphics.GetColorOfRGB(255, 224, 72), Graphics.GetColorOfRGB(255, 250, 226));
					g.SetColor(COLOR_BLACK);
					string dummy = KairoText.LT(	"好友奖励(<0>分毎)", JString.ValueOf(friendData_.PLAY_BONUS_INTERVAL_MINUTE));
					g.DrawString(this.LF("10,,+1"), dummy, x + w / 2, y + 3, ANCHOR_HCENTER);
				}

				if (frame_ >= RBAR_TEXT_END)
				{
					w = 204;
					h = 54;
					x = Graph.Easing(-w, (GameForm.VIEW_W - w) / 2, RBAR_END, frame_ - RBAR_TEXT_END, EASING_HALF);
					y = c_y - 16;
					FillRect2(g, x, y, w, h, Graphics.GetColorOfRGB(7, 56, 158), Graphics.GetColorOfRGB(206, 217, 152));
					DrawGradation(g, x + 2, y + 2, 0, 0, w - 4, h - 4, 114, 142, 176, 80, 86, 155);
					int endFrame = RBAR_TEXT_END + RBAR_END;
					g.SetClip(x + 2, y + 2, w - 4, h - 4);
					// The talk sprites play until frame 24 (16+8), after which the clap sprites
					// start from their own frame 0.
					if (frame_ < endFrame)
					{
						int mFrame = fres.seb[RESFRIEND_SEB_TALK_ASSIST00R].GetMaxFrame();
						fres.seb[RESFRIEND_SEB_TALK_ASSIST01R].DrawFrame(g, x + 16, y + 57, fres.img, frame_ % mFrame);
						fres.seb[RESFRIEND_SEB_TALK_ASSIST00D].DrawFrame(g, x + 190, y + 57, fres.img, frame_ % mFrame);
					}
					else
					{
						int mFrame = fres.seb[RESFRIEND_SEB_CLAP_ASSIST00R].GetMaxFrame();
						fres.seb[RESFRIEND_SEB_CLAP_ASSIST01R].DrawFrame(g, x + 16, y + 57, fres.img, (frame_ - endFrame) % mFrame);
						fres.seb[RESFRIEND_SEB_CLAP_ASSIST00D].DrawFrame(g, x + 190, y + 57, fres.img, (frame_ - endFrame) % mFrame);
					}
					g.ClearClip();

					g.SetColor(COLOR_WHITE);
					string dummy = KairoText.LT(	"从好友处获得 <co=254,233,1><0></co>小时<co=254,233,1><1></co>分", (friendData_.friSave_.ints[FRI_SAVE_PLAY_CP].Get() / 60) + "\t" + (friendData_.friSave_.ints[FRI_SAVE_PLAY_CP].Get() % 60));
					TextLayout.Draw(this.LF("10,,+1"), g, dummy, x + w / 2, y + 5, COLOR_WHITE, 2);

					fres.DrawSeb(g, x + 59, y + 9 + 9, RESFRIEND_SEB_TICKET);
					// The ticket count is recomputed from `GetPlayBonus` every frame. The limit
					// note appears when the count reaches `PLAY_BONUS_MAX`.
					int nums = friendData_.GetPlayBonus();
					apdat_.DrawNumImage(g, RESFRIEND_SEB_NUM_TICKET, string.Empty, nums, string.Empty, x + 80 + 7, y + 12 + 9, 0, ANCHOR_HCENTER);
					fres.seb[RESFRIEND_SEB_GET].DrawFrame(g, x + 98, y + 11 + 9, fres.img, 0);
					g.SetColor(COLOR_WHITE);
					if (friendData_.GetPlayBonus() >= friendData_.PLAY_BONUS_MAX)
					{
						g.DrawString(this.LF("10,,+1"), KairoText.LT("(上限)"), x + 133, y + 12 + 9, ANCHOR_LEFT);
					}
				}

				if (frame_ >= PLAY_BONUS_END_FRAME)
				{
					g.SetColor(COLOR_WHITE);
					// The buttons are placed relative to the content box's final `x` and `y`,
					// because from frame 24 the box branch above has always run.
					int[] rect = this.DrawCommand(g, KairoText.LT("接受"), x + 67, y + 37, ANCHOR_HCENTER, select_ == 0, 10, select_ == 0);
					GameView.AddTouch(g, 3, rect[0], rect[1], rect[2], rect[3], TOUCH_SELECT, TouchOption.Create().Margin(20, 10, 15, 15));
					rect = this.DrawCommand(g, KairoText.LT("下次再说"), x + 139, y + 37, ANCHOR_HCENTER, select_ == 1, 10, select_ == 1);
					GameView.AddTouch(g, 3, rect[0], rect[1], rect[2], rect[3], TOUCH_SELECT | 1, TouchOption.Create().Margin(10, 20, 15, 15));
				}
			}
			else if (type_ == TYPE_PLAY_BONUS2)
			{
				if (doHonomura)
				{
					g.SetRenderMode(RENDER_ALPHA, 48, 207);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					int tmp_origin_x = g.GetOriginX();
					int tmp_origin_y = g.GetOriginY();
					g.SetOrigin(0, 0);
					g.FillRect(GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H);
					g.SetOrigin(tmp_origin_x, tmp_origin_y);
					g.SetRenderMode(RENDER_NORMAL, 0xff, 0x00);
				}

				int w = 214, h = 118;
				string title = KairoText.LT("报告");
				int windowFlag = WNDFLAG_BOX;
				int[] rect = DrawWindow(g, w, h, title, 6, 4, 7, windowFlag);

				fres.seb[RESFRIEND_SEB_FOUNDATION].DrawFrame(g, rect[WNDRET_BOX_LEFT] + 4, rect[WNDRET_BOX_TOP] + 6, fres.img, 0);

				int sebEffectFrame = 30;
				int dummyX = rect[WNDRET_BOX_LEFT] + 46;
				int dummyY = rect[WNDRET_BOX_TOP] + 70;
				int dummyF = 0;
				if (frame_ >= sebEffectFrame)
				{
					dummyF = frame_;
				}
				int dummyMaxFrame = fres.seb[RESFRIEND_SEB_JUMP_ASSIST01].GetMaxFrame();
				fres.seb[RESFRIEND_SEB_JUMP_ASSIST01].DrawFrame(g, dummyX, dummyY, fres.img, dummyF % dummyMaxFrame);

				dummyX = rect[WNDRET_BOX_LEFT] + 14;
				dummyY = rect[WNDRET_BOX_TOP] + 8 + 7;
				fres.DrawSeb(g, dummyX, dummyY, RESFRIEND_SEB_TICKET);
				// The drawn count is `value1_`, the amount that will be granted when this form is
				// dismissed.
				DrawNumImage(g, RESFRIEND_SEB_NUM_TICKET, value1_, dummyX + 21 + 7, dummyY + 3, 0, ANCHOR_HCENTER);
				fres.seb[RESFRIEND_SEB_GET].DrawFrame(g, dummyX + 39, dummyY + 3, fres.img, 0);

				if (frame_ >= sebEffectFrame && frame_ < sebEffectFrame + 16)
				{
					dummyF = (frame_ - sebEffectFrame) / 4;
					fres.seb[RESFRIEND_SEB_EFFECT00].DrawFrame(g, dummyX + 8, dummyY + 8, fres.img, dummyF);
					if (frame_ == sebEffectFrame)
					{
						apdat_.PlaySe(SE_FINALHIT);
					}
				}

				fres.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, rect[WNDRET_BOX_LEFT] + 94, rect[WNDRET_BOX_TOP] + 13, fres.img, 0);

				g.SetColor(COLOR_AQUA);
				g.DrawString(this.LF("10,,+1"), KairoText.LT("获得好友奖励"), rect[WNDRET_BOX_LEFT] + 120, rect[WNDRET_BOX_TOP] + 19, ANCHOR_LEFT);

				int yy = rect[WNDRET_BOX_TOP] + 32 + 9;
				dummyF = frame_;
				if (dummyF > 240 - yy)
				{
					dummyF = 240 - yy;
				}
				g.SetClip(0, yy, 240, dummyF);
				string dummy = KairoText.LT("获得<co=0070FF><0>枚点券</co><br>。");
				dummy = StringUtil.Replace(dummy, JString.ValueOf(value1_));
				TextLayout.Draw(g, dummy, rect[WNDRET_BOX_LEFT] + 88, yy, 120f, 30f, COLOR_BLACK, 4, 2);
				g.ClearClip();

				if (frame_ >= PLAY_BONUS2_END_FRAME)
				{
					apdat_.resCom_.seb[RESCOM_SEB_MARK_RIGHT].Draw(g, rect[WNDRET_RIGHT] - 17, rect[WNDRET_BOTTOM] - 14, apdat_.resCom_.img);
				}

				GameView.AddTouch(2);
			}
			else if (type_ == TYPE_NEW_FRIEND_BONUS1)
			{
				if (doHonomura)
				{
					g.SetRenderMode(RENDER_ALPHA, 48, 207);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					int tmp_origin_x = g.GetOriginX();
					int tmp_origin_y = g.GetOriginY();
					g.SetOrigin(0, 0);
					g.FillRect(GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H);
					g.SetOrigin(tmp_origin_x, tmp_origin_y);
					g.SetRenderMode(RENDER_NORMAL, 0xff, 0x00);
				}

				int origin_x = g.GetOriginX();
				int origin_y = g.GetOriginY();
				g.SetOrigin(0, origin_y);

				int c_x = GameForm.VIEW_W / 2;
				int c_y = (240 - g.GetOriginY()) / 2;
				int ORI_DEST_INTERVAL = 4;
				int ORI_INIT_END = 8;
				int RBAR_INIT_END = 8;
				int RBAR_TEXT_END = 16;
				int RBAR_END = 8;
				int RBAR_ORI_W = GameForm.VIEW_W;
				int RBAR_ORI_H = 66;
				int x = 0;
				int y = 0;
				int w = 60;
				int h = 12;
				w = frame_ * ((RBAR_ORI_W - 60) / ORI_DEST_INTERVAL);
				if (w > RBAR_ORI_W)
				{
					w = RBAR_ORI_W;
				}
				h = frame_ * ((RBAR_ORI_H - 12) / ORI_DEST_INTERVAL);
				if (h > RBAR_ORI_H)
				{
					h = RBAR_ORI_H;
				}
				x = 0;
				y = c_y - h / 2;

				g.SetRenderMode(RENDER_ALPHA, 192, 63);
				DrawBonusObi(g, x, y, w, h, Graphics.GetColorOfRGB(241, 178, 50), Graphics.GetColorOfRGB(234, 215, 12), Graphics.GetColorOfRGB(246, 222, 12));
				g.SetRenderMode(RENDER_NORMAL, 0xff, 0x00);

				if (frame_ >= ORI_INIT_END)
				{
					w = 153;
					h = 19;
					x = Graph.Easing(-w, (GameForm.VIEW_W - w) / 2, RBAR_INIT_END, frame_ - ORI_INIT_END, EASING_HALF);
					y = c_y - 39;
					FillRect3(g, x, y, w, h, Graphics.GetColorOfRGB(255, 210, 25), Graphics.GetColorOfRGB(255, 224, 72), Graphics.GetColorOfRGB(255, 250, 226));
					g.SetColor(COLOR_BLACK);
					g.DrawString(KairoText.LT("好友奖励"), x + w / 2, y + 3, ANCHOR_HCENTER);
				}

				if (frame_ >= RBAR_TEXT_END)
				{
					w = 204;
					h = 54;
					x = Graph.Easing(-w, (GameForm.VIEW_W - w) / 2, RBAR_END, frame_ - RBAR_TEXT_END, EASING_HALF);
					y = c_y - 16;
					FillRect2(g, x, y, w, h, Graphics.GetColorOfRGB(7, 56, 158), Graphics.GetColorOfRGB(206, 217, 152));
					DrawGradation(g, x + 2, y + 2, 0, 0, w - 4, h - 4, 114, 142, 176, 80, 86, 155);
					int endFrame = RBAR_TEXT_END + RBAR_END;
					g.SetClip(x + 2, y + 2, w - 4, h - 4);
					if (frame_ < endFrame)
					{
						int mFrame = fres.seb[RESFRIEND_SEB_TALK_ASSIST00R].GetMaxFrame();
						fres.seb[RESFRIEND_SEB_TALK_ASSIST01R].DrawFrame(g, x + 16, y + 57, fres.img, frame_ % mFrame);
						fres.seb[RESFRIEND_SEB_TALK_ASSIST00D].DrawFrame(g, x + 190, y + 57, fres.img, frame_ % mFrame);
					}
					else
					{
						int mFrame = fres.seb[RESFRIEND_SEB_CLAP_ASSIST00R].GetMaxFrame();
						fres.seb[RESFRIEND_SEB_CLAP_ASSIST01R].DrawFrame(g, x + 16, y + 57, fres.img, (frame_ - endFrame) % mFrame);
						fres.seb[RESFRIEND_SEB_CLAP_ASSIST00D].DrawFrame(g, x + 190, y + 57, fres.img, (frame_ - endFrame) % mFrame);
					}
					g.ClearClip();

					g.SetColor(COLOR_WHITE);
					string msg = KairoText.LT("增加了<co=254,233,1><0>位</co>好友!", JString.ValueOf(friendData_.newFriendList_.Size()));
					TextLayout.Draw(g, msg, x + w / 2, y + 5, COLOR_WHITE, 2);

					fres.DrawSeb(g, x + 59, y + 9 + 9, RESFRIEND_SEB_TICKET);
					// The total shown is the per-friend bonus times the number of new friends. For
					// example, 3 friends with a bonus of 10 show 30.
					int nums = friendData_.PLAY_NEW_FRIEND_BONUS * friendData_.newFriendList_.Size();
					DrawNumImage(g, RESFRIEND_SEB_NUM_TICKET, nums, x + 80 + 7, y + 12 + 9, 0, ANCHOR_HCENTER);
					fres.seb[RESFRIEND_SEB_GET].DrawFrame(g, x + 98, y + 11 + 9, fres.img, 0);
				}

				if (frame_ >= PLAY_BONUS_END_FRAME)
				{
					g.SetColor(COLOR_WHITE);
					int[] rect = this.DrawCommand(g, KairoText.LT("接受"), x + 67, y + 37, ANCHOR_HCENTER, select_ == 0, 10, select_ == 0);
					GameView.AddTouch(g, 3, rect[0], rect[1], rect[2], rect[3], TOUCH_SELECT, TouchOption.Create().Margin(20, 10, 15, 15));
					rect = this.DrawCommand(g, KairoText.LT("下次再说"), x + 139, y + 37, ANCHOR_HCENTER, select_ == 1, 10, select_ == 1);
					GameView.AddTouch(g, 3, rect[0], rect[1], rect[2], rect[3], TOUCH_SELECT | 1, TouchOption.Create().Margin(10, 20, 15, 15));
				}
			}
			else if (type_ == TYPE_NEW_FRIEND_BONUS2)
			{
				if (doHonomura)
				{
					g.SetRenderMode(RENDER_ALPHA, 48, 207);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					int tmp_origin_x = g.GetOriginX();
					int tmp_origin_y = g.GetOriginY();
					g.SetOrigin(0, 0);
					g.FillRect(GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H);
					g.SetOrigin(tmp_origin_x, tmp_origin_y);
					g.SetRenderMode(RENDER_NORMAL, 0xff, 0x00);
				}

				int w = 214, h = 118;
				string title = KairoText.LT("报告");
				int windowFlag = WNDFLAG_BOX;
				int[] rect = DrawWindow(g, w, h, title, 6, 4, 7, windowFlag);

				fres.seb[RESFRIEND_SEB_FOUNDATION].DrawFrame(g, rect[WNDRET_BOX_LEFT] + 4, rect[WNDRET_BOX_TOP] + 6, fres.img, 0);

				int sebEffectFrame = 30;
				int dummyX = rect[WNDRET_BOX_LEFT] + 46;
				int dummyY = rect[WNDRET_BOX_TOP] + 70;
				int dummyF = 0;
				if (frame_ >= sebEffectFrame)
				{
					dummyF = frame_;
				}
				int dummyMaxFrame = fres.seb[RESFRIEND_SEB_JUMP_ASSIST01].GetMaxFrame();
				fres.seb[RESFRIEND_SEB_JUMP_ASSIST01].DrawFrame(g, dummyX, dummyY, fres.img, dummyF % dummyMaxFrame);

				dummyX = rect[WNDRET_BOX_LEFT] + 14;
				dummyY = rect[WNDRET_BOX_TOP] + 8 + 7;
				fres.DrawSeb(g, dummyX, dummyY, RESFRIEND_SEB_TICKET);
				DrawNumImage(g, RESFRIEND_SEB_NUM_TICKET, friendData_.PLAY_NEW_FRIEND_BONUS, dummyX + 21 + 7, dummyY + 3, 0, ANCHOR_HCENTER);
				fres.seb[RESFRIEND_SEB_GET].DrawFrame(g, dummyX + 39, dummyY + 3, fres.img, 0);

				if (frame_ >= sebEffectFrame && frame_ < sebEffectFrame + 16)
				{
					dummyF = (frame_ - sebEffectFrame) / 4;
					fres.seb[RESFRIEND_SEB_EFFECT00].DrawFrame(g, dummyX + 8, dummyY + 8, fres.img, dummyF);
					if (frame_ == sebEffectFrame)
					{
						apdat_.PlaySe(SE_FINALHIT);
					}
				}

				fres.seb[RESFRIEND_SEB_EXCLAMATION_MARK00].DrawFrame(g, rect[WNDRET_BOX_LEFT] + 94, rect[WNDRET_BOX_TOP] + 13, fres.img, 0);

				g.SetColor(COLOR_AQUA);
				g.DrawString(this.LF("10,,+1"), KairoText.LT("获得好友奖励"), rect[WNDRET_BOX_LEFT] + 120, rect[WNDRET_BOX_TOP] + 19, ANCHOR_LEFT);

				int yy = rect[WNDRET_BOX_TOP] + 32 + 9;
				dummyF = frame_;
				if (dummyF > 240 - yy)
				{
					dummyF = 240 - yy;
				}
				g.SetClip(0, yy, 240, dummyF);
				string dummy = KairoText.LT("<co=0,128,255><0></co><br>已经成为好友了!");
				dummy = StringUtil.Replace(dummy, SecureString.ToString(friend_.name_));
				TextLayout.Draw(g, dummy, rect[WNDRET_BOX_LEFT] + 88, yy, 120f, 30f, COLOR_BLACK, 4, Jp() ? 1 : 2);
				g.ClearClip();

				if (frame_ >= PLAY_BONUS2_END_FRAME)
				{
					apdat_.resCom_.seb[RESCOM_SEB_MARK_RIGHT].Draw(g, rect[WNDRET_RIGHT] - 17, rect[WNDRET_BOTTOM] - 14, apdat_.resCom_.img);
				}

				GameView.AddTouch(2);
			}
		}

		public override bool Resume()
		{
			bool ret = base.Resume();
			return ret;
		}

		public override bool Finish()
		{
			base.Finish();

			return true;
		}

		public override int GetTouchValue(int type, int index)
		{
			// Keeps only the upper 16 bits, the touch kind, so `TOUCH_SELECT|5` (0x20005) matches
			// `TOUCH_SELECT` (0x20000). `TOUCH_SELECT2` (65536000, 0x3E80000) has zero lower bits
			// and survives the mask unchanged.
			type = (int)(type & 0xffff0000L);
			switch (type)
			{
				// Reports the current row, so the touch layer can compare it with the row encoded
				// in the touch id.
				case TOUCH_SELECT:
				{
					return select_;
				}

				case TOUCH_SELECT2:
				{
					return select2_;
				}

				default:
					return base.GetTouchValue(type, index);
			}
		}

		public override void SetTouchValue(int type, int value)
		{
			type = (int)(type & 0xffff0000L);
			switch (type)
			{
				case TOUCH_SELECT:
				{
					// On the friend list, values 5 and above select the footer: 6 gives `select_`
					// 5 and `select2_` 1. In every other mode the value is stored as is.
					select_ = value;
					if (this.type_ == TYPE_FRIEND_LIST && value >= 5)
					{
						select2_ = value - 5;
						select_ = 5;
					}
					break;
				}

				case TOUCH_SELECT2:
				{
					select2_ = value;
					break;
				}

				default:
					base.SetTouchValue(type, value);
					break;
			}
		}

		/// <summary>
		/// Returns true for every touch event without changing any state.
		/// </summary>
		public override bool OnTouchEvent(TouchEvent e)
		{
			TouchComponent component = e.component;

			return true;
		}

		/// <summary>
		/// The overloads default the anchor to 0 and the margin to 1. All of them forward to
		/// `apdat_.DrawCommand` with this form and `loopCounter_`, the counter that drives button
		/// animation.
		/// </summary>
		public int[] DrawCommand(Graphics g, string str, int x, int y, bool active, bool cursor)
		{
			return DrawCommand(g, str, x, y, 0, active, 1, cursor);
		}

		public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, bool cursor)
		{
			return DrawCommand(g, str, x, y, anchor, active, 1, cursor);
		}

		public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor)
		{
			return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
		}

		public int[] DrawCommand(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor)
		{
			return apdat_.DrawCommand(g, str, x, y, w, anchor, active, cursor, this, loopCounter_);
		}

		/// <summary>
		/// Maps this class's soft-label indices through `AppData.softLabels_`, the table that the
		/// `softLabels_` rows index into.
		/// </summary>
		public void SetSoftLabel(int left, int right)
		{
			base.SetSoftLabel(main.AppData.softLabels_[left], main.AppData.softLabels_[right], null, null);
		}

		// ---- 描画用ルーチン -----

		public static void DrawLine(Graphics g, int x1, int y1, int x2, int y2, int color)
		{
			g.SetColor(color);
			g.DrawLine(x1, y1, x2, y2);
		}

		/// <summary>
		/// Draws 2 px segments starting every 3 px from `x1` up to, but not including, `x2`. When
		/// `x1` ≥ `x2` nothing is drawn.
		/// </summary>
		public static void DrawDotLine(Graphics g, int x1, int y1, int x2, int y2, int color)
		{
			g.SetColor(color);
			for (int x = x1; x < x2; x += 3)
			{
				g.DrawLine(x, y1, x + 1, y2);
			}
		}

		public static void DrawRect(Graphics g, int x, int y, int width, int height, int color)
		{
			g.SetColor(color);
			g.DrawRect(x, y, width, height);
		}

		/// <summary>
		/// The second outline is inset by 1 px on every side, so it is 2 px smaller in each
		/// dimension.
		/// </summary>
		public static void DrawRect2(Graphics g, int x, int y, int width, int height, int color1, int color2)
		{
			g.SetColor(color1);
			g.DrawRect(x, y, width, height);
			g.SetColor(color2);
			g.DrawRect(x + 1, y + 1, width - 2, height - 2);
		}

		public static void DrawRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			g.SetColor(color1);
			g.DrawRect(x, y, width, height);
			g.SetColor(color2);
			g.DrawRect(x + 1, y + 1, width - 2, height - 2);
			g.SetColor(color3);
			g.DrawRect(x + 2, y + 2, width - 4, height - 4);
		}

		public static void FillRect(Graphics g, int x, int y, int width, int height, int color)
		{
			g.SetColor(color);
			g.FillRect(x, y, width, height);
		}

		/// <summary>
		/// Draws the outline at `width-1` by `height-1` and fills inside it, inset 1 px on every
		/// side, so the fill covers `width-2` by `height-2`.
		/// </summary>
		public static void FillRect2(Graphics g, int x, int y, int width, int height, int color1, int color2)
		{
			DrawRect(g, x, y, width - 1, height - 1, color1);
			FillRect(g, x + 1, y + 1, width - 2, height - 2, color2);
		}

		public static void FillRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
			FillRect(g, x + 2, y + 2, width - 4, height - 4, color3);
		}

		/// <summary>
		/// Three nested outlines, each moved 1 px inwards, surround a fill inset 3 px.
		/// </summary>
		public static void FillRect4(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3, int color4)
		{
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
			DrawRect(g, x + 2, y + 2, width - 5, height - 5, color3);
			FillRect(g, x + 3, y + 3, width - 6, height - 6, color4);
		}

		/// <summary>
		/// After the outline, the `color2` lines along the inner bottom and right edges give a
		/// shadow, and the fill is drawn last.
		/// </summary>
		public static void FillRectShadow(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawLine(g, x + 1, y + (height - 2), x + (width - 2), y + (height - 2), color2);
			DrawLine(g, x + (width - 2), y + 1, x + (width - 2), y + (height - 2), color2);
			FillRect(g, x + 1, y + 1, width - 3, height - 3, color3);
		}

		/// <summary>
		/// 1 px `color1` lines at the top and bottom, with `color2` in between.
		/// </summary>
		public static void DrawObi(Graphics g, int x, int y, int width, int height, int color1, int color2)
		{
			FillRect(g, x, y, width, 1, color1);
			FillRect(g, x, y + 1, width, height - 2, color2);
			FillRect(g, x, y + height - 1, width, 1, color1);
		}

		/// <summary>
		/// Paints a vertical gradient in 4 px bands. Each band moves every channel by (dest -
		/// start)/(h/4 + 1), and channels are clamped to 0..255. For the name panel (h 124, red 1
		/// to 107), the step is 106/32 = 3.3125, so the last of the 31 bands has red 1 + 30 ×
		/// 3.3125 ≈ 100. `sy` starts the colour partway along, and a zero or negative size draws
		/// nothing.
		/// </summary>
		public static void DrawGradation(Graphics g, int dx, int dy, int sx, int sy, int w, int h, int sr, int sg, int sb, int dr, int dg, int db)
		{
			if (w <= 0 || h <= 0)
			{
				return;
			}

			int x = dx;
			int y = dy;
			int x2 = dx + w;
			int y2 = dy + h;

			double draddr = (dr - sr) / (double)(h / 4 + 1);
			double draddg = (dg - sg) / (double)(h / 4 + 1);
			double draddb = (db - sb) / (double)(h / 4 + 1);
			double dr2 = sr + ((sy / 4) * draddr);
			double dg2 = sg + ((sy / 4) * draddg);
			double db2 = sb + ((sy / 4) * draddb);
			while (y < y2)
			{
				dr2 = (dr2 > 255) ? 255 : dr2;
				dr2 = (dr2 < 0) ? 0 : dr2;
				dg2 = (dg2 > 255) ? 255 : dg2;
				dg2 = (dg2 < 0) ? 0 : dg2;
				db2 = (db2 > 255) ? 255 : db2;
				db2 = (db2 < 0) ? 0 : db2;
				g.SetColor(Graphics.GetColorOfRGB((int)(dr2), (int)(dg2), (int)(db2)));

				int ww = 0;
				// A first band with `sy` not divisible by 4 is `sy%4` px tall; the last band is
				// cut to the remaining height so nothing is drawn below `dy+h`.
				if (y == dy && sy % 4 != 0)
				{
					ww = sy % 4;
				}
				else if (y + 4 > y2)
				{
					ww = y2 - y;
				}
				else
				{
					ww = 4;
				}

				g.FillRect(x, y, w, ww);
				y += ww;
				dr2 += draddr;
				dg2 += draddg;
				db2 += draddb;
			}
		}

		/// <summary>
		/// Draws a band that is symmetric top to bottom, drawing only the parts that fit the
		/// height. For example, with height 66 the 5 px `color1` edges cover rows 0–4 and 61–65,
		/// the `color2` lines sit at rows 5 and 60, and the `color3` middle covers rows 6–59.
		/// </summary>
		public static void DrawBonusObi(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			if (height > 5)
			{
				FillRect(g, x, y, width, 5, color1);
			}
			if (height > 6)
			{
				FillRect(g, x, y + 5, width, 1, color2);
			}
			if (height > 12)
			{
				FillRect(g, x, y + 6, width, height - 12, color3);
			}
			if (height > 6)
			{
				FillRect(g, x, y + height - 6, width, 1, color2);
			}
			if (height > 5)
			{
				FillRect(g, x, y + height - 5, width, 5, color1);
			}
		}

		public void DrawNumImage(Graphics g, int seb, long value, int x, int y)
		{
			DrawNumImage(g, seb, value, x, y, 0, ANCHOR_LEFT);
		}

		public void DrawNumImage(Graphics g, int seb, long value, int x, int y, int padding)
		{
			DrawNumImage(g, seb, value, x, y, padding, ANCHOR_LEFT);
		}

		/// <summary>
		/// Draws a number from digit sprites whose frame index is the digit value. The digit width
		/// and height are read from entries 4 and 5 of sprite 0's data, and all sprites are taken
		/// from `resFriend_`.
		/// </summary>
		public void DrawNumImage(Graphics g, int seb, long value, int x, int y, int padding, int anchor)
		{
			ResourceManager fres = resFriend_;

			int[] spr = fres.seb[seb].GetSprite(0, 0);
			int numW = spr[4];
			int numH = spr[5];

			bool minusFlag = (value < 0);
			if (value < 0)
			{
				value *= -1;
			}

			long figure = 1;
			long mod = 1;
			long d = value;
			// Counts digits and the top place value. For example, 305 gives 3 digits and a place
			// value of 100; 0 gives 1 digit and a place value of 1.
			while (d / 10 > 0)
			{
				d /= 10;
				mod *= 10;
				figure++;
			}

			long len = figure;
			if (minusFlag)
			{
				len++;
			}
			// The total width is the digits (plus a minus sign if negative) times `numW+padding`,
			// minus the trailing padding; it is used for centre or right anchoring.
			len = len * (numW + padding) - padding;

			if ((anchor & ANCHOR_HCENTER) != 0)
			{
				x -= (int)(len / 2);
			}
			else if ((anchor & ANCHOR_RIGHT) != 0)
			{
				x -= (int)(len);
			}

			if ((anchor & ANCHOR_VCENTER) != 0)
			{
				y -= numH / 2;
			}
			else if ((anchor & ANCHOR_BOTTOM) != 0)
			{
				y -= numH;
			}

			if (minusFlag)
			{
				// The minus sign uses frame 45 when the sprite set has more than 45 frames.
				// Otherwise it is drawn as text, with a white copy offset 1 px behind it.
				if (45 < fres.seb[seb].GetMaxFrame())
				{
					fres.seb[seb].DrawFrame(g, x, y, fres.img, 45);
				}
				else
				{
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					g.DrawString("-", (x + 1), (y + 1));
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString("-", x, y);
				}
				x += numW + padding;
			}

			d = value;
			for (int i = 0; i < figure; i++)
			{
				// Emits the digits from the most significant one. For example, 305 draws frames 3,
				// 0 and 5 as `mod` goes 100, 10, 1.
				fres.seb[seb].DrawFrame(g, x, y, fres.img, (int)(d / mod));
				d %= mod;
				mod /= 10;
				x += numW + padding;
			}
		}

		public kairo.unity.form.FormBase MakeErrorDialog()
		{
			return this.MakeErrorDialog(null, null);
		}

		/// <summary>
		/// Builds the dialog used on failures. A null or empty message becomes the default text,
		/// `&lt;friend_max&gt;` is replaced with `FRIEND_MAX`, `args` fills the remaining
		/// placeholder, and every "|" is removed. The text is then split on "&amp;": one part gives
		/// a plain dialog, two or more give a `TYPE_ERROR_MSG` form built from the first two parts.
		/// The default text contains "&amp;", so it takes the two-part form.
		/// </summary>
		public kairo.unity.form.FormBase MakeErrorDialog(string msg, string args)
		{
			if (msg == null || StringEx.Length(msg) == 0)
			{
				msg = KairoText.LT("无法进行通信连接。|确认设定时间|并再次挑战吧。&最多可以添加<friend_max>位好友");
			}

			msg = StringUtil.Replace(msg, "<friend_max>", JString.ValueOf(friendData_.FRIEND_MAX));

			if (args != null)
			{
				msg = StringUtil.Replace(msg, args);
			}
			msg = StringUtil.Replace(msg, "|", "");

			string[] rets = StringUtil.Split(msg, "&");
			if (rets.Length == 1)
			{
				return SubForm.MakeDialog(rets[0]);
			}

			return MakeErrorMsgForm(rets[0], rets[1]);
		}

		/// <summary>
		/// Draws a 150x53 card for a random friend, centred on `center` with its top at `top`. For
		/// example, `center` 120 gives x 45. It returns null when the resource cannot load or no
		/// random friend exists.
		/// </summary>
		public static int[] DrawRandomFriend(Graphics g, int center, int top)
		{
			LoadResource();

			FriendData friendData = MyFriend.GetInstance();

			if (resFriend_ == null || !friendData.ExistRandomFriend())
			{
				return null;
			}

			system.friend.ui.Friend friend = friendData.GetRandomFriend();

			int w = 150;
			int h = 53;
			int x = center - w / 2;
			int y = top;

			g.SetRenderMode(RENDER_ALPHA, 200, 55);
			DrawGradation(g, x + 1, y + 1, 0, 0, w - 2, h - 2, 99, 84, 149, 159, 128, 186);
			g.SetRenderMode(RENDER_NORMAL, 0xff, 0x00);

			g.SetColor(92, 50, 104);
			g.DrawRect(x, y, w - 2, h - 2);

			g.SetColor(Graphics.GetColorOfRGB(0xff, 0xff, 0xff));
			string text_user = KairoText.LT("<0>", SecureString.ToString(friend.name_));
			g.DrawString(text_user, center, y + 4, ANCHOR_HCENTER);

			string text_playtime = KairoText.LT("游戏 <0>小时<1>分", (friend.minute_.Get() / 60) + "\t" + (friend.minute_.Get() % 60));
			g.DrawString(text_playtime, center, y + 20, ANCHOR_HCENTER);

			g.SetColor(Graphics.GetColorOfRGB(85, 50, 16));
			g.DrawStringBold(KairoText.LT("试着申请"), center, y + 37, Graphics.GetColorOfRGB(255, 246, 222), ANCHOR_HCENTER);

			resFriend_.seb[RESFRIEND_SEB_STUDENT].DrawFrame(g, x + 4, y + 50, resFriend_.img, 2);
			resFriend_.seb[RESFRIEND_SEB_STUDENT].DrawFrame(g, x + 129, y + 50, resFriend_.img, 1);
			resFriend_.seb[RESFRIEND_SEB_TRIAL].DrawFrame(g, x + 42, y - 11, resFriend_.img, 0);

			// The returned rectangle is one static array shared by all calls, so each call
			// overwrites the values the previous caller received.
			drawRandomFriend_result[0] = x;
			drawRandomFriend_result[1] = y;
			drawRandomFriend_result[2] = w;
			drawRandomFriend_result[3] = h;
			return drawRandomFriend_result;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public const int FORMID_FRIEND = 901;
		
		/// <summary>
		/// Each mode value is also the row index into `softLabels_`, so the 16 values 0 to 15 and
		/// that table's 16 rows must stay in this order.
		/// </summary>
		public const int TYPE_INPUT_NAME = 0;
		public const int TYPE_RENAME = 1;
		public const int TYPE_FRIEND_LIST = 2;
		public const int TYPE_SEARCH = 3;
		public const int TYPE_APPLY = 4;
		public const int TYPE_APPLY_CONFIRM = 5;
		public const int TYPE_APPROVE = 6;
		public const int TYPE_APPROVE2 = 7;
		public const int TYPE_REFUSE = 8;
		public const int TYPE_REFUSE2 = 9;
		public const int TYPE_ERROR_MSG = 10;
		public const int TYPE_ABOUT_FRIEND = 11;
		public const int TYPE_PLAY_BONUS1 = 12;
		public const int TYPE_PLAY_BONUS2 = 13;
		public const int TYPE_NEW_FRIEND_BONUS1 = 14;
		public const int TYPE_NEW_FRIEND_BONUS2 = 15;

		/// <summary>
		/// Frame thresholds: from 24 the first-stage screens accept input, and from 50 the result
		/// screens do.
		/// </summary>
		private const int PLAY_BONUS_END_FRAME = 24;
		private const int PLAY_BONUS2_END_FRAME = 50;

		/// <summary>
		/// Bit masks passed to the canvas key checks.
		/// </summary>
		private const int KEY_LEFT = 0x10000;
		private const int KEY_UP = 0x20000;
		private const int KEY_RIGHT = 0x40000;
		private const int KEY_DOWN = 0x80000;
		private const int KEY_CENTER = 0x100000;

		/// <summary>
		/// Touch kinds occupy the upper 16 bits of a touch id; the lower bits carry the row or
		/// button number.
		/// </summary>
		private const int TOUCH_SELECT = 0x20000;
		private const int TOUCH_SELECT2 = 65536000;

		private const int SOFTLABEL_CANCEL = 3;
		private const int SOFTLABEL_RENAME = 25;

		private const int RESCOM_SEB_MARK_LEFT = 0;
		private const int RESCOM_SEB_BUTTON_B = 1;
		private const int RESCOM_SEB_MARK_RIGHT = 8;

		private const int SE_FINALHIT = 9;
		private const int STORAGE_RESOURCE = 3;

		/// <summary>
		/// `FRI_SAVE_*` values index the save's integer array. `FLAG_SHOW_ABOUT_FRIEND` is a bit
		/// inside the flag entry, tested and set through `BitUtil`.
		/// </summary>
		private const int FRI_SAVE_FLAG = 0;
		private const int FRI_SAVE_PLAY_MINUTE = 1;
		private const int FRI_SAVE_PLAY_ALLMINUTE = 2;
		private const int FRI_SAVE_PLAY_CP = 3;
		private const int FLAG_SHOW_ABOUT_FRIEND = 1;
		private const int FRIEND_STATE_FULL_FRIEND = 3;

		private const int INPUT_MODE_NUM = 0;
		private const int INPUT_MODE_ALPHA = 2;

		private const int RENDER_NORMAL = 0;
		private const int RENDER_ALPHA = 1;
		private const int EASING_HALF = 80;

		/// <summary>
		/// Anchor bits combined and tested with `&amp;`, as in `DrawNumImage`.
		/// </summary>
		private const int ANCHOR_LEFT = 1;
		private const int ANCHOR_HCENTER = 2;
		private const int ANCHOR_RIGHT = 4;
		private const int ANCHOR_VCENTER = 32;
		private const int ANCHOR_BOTTOM = 64;
		
		/// <summary>
		/// Set by the constructor or `MakeErrorMsgForm` and never changed afterwards; every update
		/// and draw branch chooses by it.
		/// </summary>
		public int type_;
		/// <summary>
		/// Frames since the form opened, used by the animated modes to time input gating, reveals
		/// and sounds.
		/// </summary>
		private int frame_ = 0;
		private int select_ = 0;
		private int select2_ = 0;
		private int page_ = 0;
		/// <summary>
		/// The ticket amount carried from the play-bonus offer to the result form; it is set before
		/// that form is pushed.
		/// </summary>
		private int value1_ = 0;
		private int loopCounter_ = 0;
		/// <summary>
		/// The child form pushed from an approval; cleared after `_update` has reacted to it once.
		/// </summary>
		private FriendForm next_ = null;
		private string text_ = null;
		/// <summary>
		/// The comma-stripped ID passed to the search worker; it is a field so the worker delegate
		/// reads the value fixed at start.
		/// </summary>
		private string text2_ = null;
		private TextLayout textLay_ = null;
		/// <summary>
		/// One {left, right} pair per mode, indexing `AppData.softLabels_`. The `new int[2]` rows
		/// are {0, 0}, so those modes show slot 0 on both sides.
		/// </summary>
		private static readonly int[][] softLabels_ = new int[][]{new int[]{0, SOFTLABEL_CANCEL}, new int[]{0, SOFTLABEL_CANCEL}, new int[]{SOFTLABEL_RENAME, SOFTLABEL_CANCEL}, new int[]{0, SOFTLABEL_CANCEL}, new int[]{0, SOFTLABEL_CANCEL}, new int[]{0, SOFTLABEL_CANCEL}, new int[]{0, SOFTLABEL_CANCEL}, new int[2], new int[]{0, SOFTLABEL_CANCEL}, new int[]{0, SOFTLABEL_CANCEL}, new int[]{0, SOFTLABEL_CANCEL}, new int[]{0, SOFTLABEL_CANCEL}, new int[2], new int[2], new int[2], new int[2]};
		private FriendData friendData_ = null;
		/// <summary>
		/// The friend this form acts on; public so the creating form can set it before pushing.
		/// </summary>
		public system.friend.ui.Friend friend_ = null;
		private const int FRIEND_LIST_MAX = 5;
		public static int COLOR_WHITE = Graphics.GetColorOfRGB(255, 255, 255);
		public static int COLOR_BLACK = Graphics.GetColorOfRGB(0, 0, 0);
		public static int COLOR_RED = Graphics.GetColorOfRGB(255, 0, 0);
		public static int COLOR_GREEN = Graphics.GetColorOfRGB(0, 255, 0);
		public static int COLOR_BLUE = Graphics.GetColorOfRGB(0, 0, 255);
		public static int COLOR_AQUA = Graphics.GetColorOfRGB(0, 128, 255);
		/// <summary>
		/// Non-null exactly while a worker is running. It is assigned on the UI thread and cleared
		/// from the worker's `finally`.
		/// </summary>
		private JThread th_ = null;
		/// <summary>
		/// Consecutive indices 0 to 18 into `resFriend_.seb`, so their order must match the sprite
		/// sets in the loaded resource.
		/// </summary>
		public const int RESFRIEND_SEB_TRIAL = 0;
		public const int RESFRIEND_SEB_STUDENT = RESFRIEND_SEB_TRIAL + 1;
		public const int RESFRIEND_SEB_OBJ01 = RESFRIEND_SEB_STUDENT + 1;
		public const int RESFRIEND_SEB_EXCLAMATION_MARK00 = RESFRIEND_SEB_OBJ01 + 1;
		public const int RESFRIEND_SEB_EFFECT00 = RESFRIEND_SEB_EXCLAMATION_MARK00 + 1;
		public const int RESFRIEND_SEB_FOUNDATION = RESFRIEND_SEB_EFFECT00 + 1;
		public const int RESFRIEND_SEB_JUMP_ASSIST00 = RESFRIEND_SEB_FOUNDATION + 1;
		public const int RESFRIEND_SEB_JUMP_ASSIST01 = RESFRIEND_SEB_JUMP_ASSIST00 + 1;
		public const int RESFRIEND_SEB_TALK_ASSIST00D = RESFRIEND_SEB_JUMP_ASSIST01 + 1;
		public const int RESFRIEND_SEB_TALK_ASSIST00R = RESFRIEND_SEB_TALK_ASSIST00D + 1;
		public const int RESFRIEND_SEB_TALK_ASSIST01D = RESFRIEND_SEB_TALK_ASSIST00R + 1;
		public const int RESFRIEND_SEB_TALK_ASSIST01R = RESFRIEND_SEB_TALK_ASSIST01D + 1;
		public const int RESFRIEND_SEB_CLAP_ASSIST00D = RESFRIEND_SEB_TALK_ASSIST01R + 1;
		public const int RESFRIEND_SEB_CLAP_ASSIST00R = RESFRIEND_SEB_CLAP_ASSIST00D + 1;
		public const int RESFRIEND_SEB_CLAP_ASSIST01D = RESFRIEND_SEB_CLAP_ASSIST00R + 1;
		public const int RESFRIEND_SEB_CLAP_ASSIST01R = RESFRIEND_SEB_CLAP_ASSIST01D + 1;
		public const int RESFRIEND_SEB_TICKET = RESFRIEND_SEB_CLAP_ASSIST01R + 1;
		public const int RESFRIEND_SEB_NUM_TICKET = RESFRIEND_SEB_TICKET + 1;
		public const int RESFRIEND_SEB_GET = RESFRIEND_SEB_NUM_TICKET + 1;
		/// <summary>
		/// Shared by every instance and by the static drawing helpers; loaded lazily by
		/// `LoadResource`.
		/// </summary>
		public static kairo.unity.ui.ResourceManager resFriend_ = null;
		private static int[] drawRandomFriend_result = new int[4];
	}
}
