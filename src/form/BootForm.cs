/*
 * Runs the start-up screen. Init prepares the system save data and the loading animation, then
 * starts a JThread whose Run steps through the boot states, while Update and Draw, called each
 * frame, read the same fields. Run goes from boot to an optional registration, then to a download
 * of the data files into record store 1 when bit 1 of sysSave_.ints[1] is clear, and then to Load,
 * which parses a jar archive and resource records into AppData and the GameForm. The thread
 * reports progress through loadCnt_ and loadMax_, the registration reply through regist_, and
 * failures through error_ and e_. state_ tells Update whether to show an error, start a version
 * upgrade or switch to the title form.
 */
namespace form
{
    using game;
    using kairo.common.cfg;
    using kairo.unity.form;
    using kairo.unity.io;
    using kairo.unity.ui;
    using kairo.unity.util;
    using java.io;
    using java.lang;
    using java.util;
    using main;
    using System;
    using kairo.unity;

    /// <summary>
    /// Implements JRunnable so the JThread created in Init calls Run once in the background.
    /// Meanwhile the per-frame Update and Draw keep watching state_ and the progress fields.
    /// </summary>
    public class BootForm : MyFormBase, java.lang.JRunnable
    {
        private const int WAIT = 4;

        /// <summary>
        /// Animation counter kept in 0..15. Update advances it and ChangeState resets it to 0. Draw
        /// turns it into trailing dots, and LoadBox uses it to pick the sprite frame.
        /// </summary>
        private int frame_;

        /// <summary>
        /// Progress total. Download sets it to files * 2 + 29 and Load sets it to 30. Run zeroes it
        /// at the start, and a zero total hides the bar.
        /// </summary>
        private int loadMax_;

        /// <summary>
        /// Progress count raised by the loading thread as it works. LoadBox draws cnt * 72 / max
        /// pixels of bar from it.
        /// </summary>
        private int loadCnt_;

        /// <summary>
        /// Raw reply of the registration request. It stays null when no registration ran on this
        /// boot, which makes Update skip the version comparison.
        /// </summary>
        private byte[] regist_;

        /// <summary>
        /// Error SubForm after it has been pushed. A non-null value on a later Update means the
        /// error was already shown, so the forms can be removed.
        /// </summary>
        private SubForm dialog_;

        /// <summary>
        /// Message shown to the user in the error state. It is also part of the report sent when
        /// keypad bit 2048 is held.
        /// </summary>
        private string error_;

        /// <summary>
        /// Exception behind a failure, appended to the error report. Registration failures leave it
        /// unset.
        /// </summary>
        private System.Exception e_;

        /// <summary>
        /// Loading thread. Run clears this reference in its finally block on every exit.
        /// </summary>
        private JThread th_;

        /// <summary>
        /// Soft label pair for each state, indexed by the state constants 0 to 6. Every row is a
        /// zero-filled int[2], so each state selects AppData.softLabels_[0] for both labels.
        /// </summary>
        private static readonly int[][] softLabels_ = new int[][]
        {
            new int[2],
            new int[2],
            new int[2],
            new int[2],
            new int[2],
            new int[2],
            new int[2],
        };

        /// <summary>
        /// Index of the animation in resLoad_.seb that Update advances and LoadBox draws.
        /// </summary>
        private const int RESLOAD_SEB_LOAD = 0;

        /// <summary>
        /// Resources of the loading screen. Init reads them from load.dat and Finish disposes them.
        /// </summary>
        private ResourceManager resLoad_;

        /// <summary>
        /// Boot states. Run moves forward through them on the thread, and Update acts on the error,
        /// version-up and finish states.
        /// </summary>
        private const int STATE_BOOT = 0;

        private const int STATE_DOWNLOAD = 1;

        private const int STATE_LOAD = 2;

        private const int STATE_REGIST = 3;

        private const int STATE_ERROR = 4;

        private const int STATE_FINISH = 5;

        private const int STATE_VERSIONUP = 6;

        /// <summary>
        /// Current state. ChangeState writes it, both from the loading thread and from Update; Draw
        /// and Update read it every frame.
        /// </summary>
        private int state_;

        /// <summary>
        /// Time in milliseconds up to which animation ticks have been counted in the load state. It
        /// stays 0 until the first Update in that state.
        /// </summary>
        private long lastTime_;

        public BootForm() : base(0)
        {
        }

        public override string ToString()
        {
            return "BootForm:" + this.state_;
        }

        public override bool Init()
        {
            base.Init();
            this.apdat_ = AppData.GetInstance();
            this.canvas_ = Canvas.GetInstance();
            this.formMan_ = FormManager.GetInstance();
            // When LoadSystem returns false, InitApp builds the record stores and default system
            // data, so sysSave_ holds values before Run reads it.
            if (!this.apdat_.LoadSystem())
            {
                this.InitApp();
            }

            this.canvas_.SetKeyRepeatInterval(10);
            this.canvas_.SetKeyDoubleInterval(4);
            // The loading screen's resources come from the storage file load.dat, not from record
            // store 1. This lets LoadBox draw in the download state before that store holds any
            // data.
            this.resLoad_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
            byte[] bytes = Storage.Read(3, false, "load.dat");
            this.resLoad_.Load(bytes, 3);
            Graphics.SetAutoTextLayout(true);
            // Setting state 0 before starting the thread makes Run begin at its boot step. It also
            // sets the soft labels for that state.
            this.ChangeState(STATE_BOOT);
            this.error_ = null;
            this.regist_ = null;
            // Run executes on this thread, and Init returns true at once while the thread works.
            this.th_ = new JThread(this);
            this.th_.Start();
            return true;
        }

        public override bool Update()
        {
            base.Update();
            if (this.resLoad_ != null)
            {
                // Advances the loading animation once per call, in every state, for as long as
                // resLoad_ exists.
                this.resLoad_.seb[RESLOAD_SEB_LOAD].Frame();
            }

            // While loading, frame_ advances by wall time at 50 ms per step instead of once per
            // call. The dots therefore keep pace even when frames arrive late.
            if (this.state_ == STATE_LOAD)
            {
                base.SetFrameRate(60, -1, false);
                if (this.lastTime_ == 0)
                {
                    this.lastTime_ = JSystem.CurrentTimeMillis();
                }

                // Example: 130 ms since lastTime_ gives 2 ticks. frame_ moves on by 2 and
                // lastTime_ by 100 ms, keeping the 30 ms remainder for the next call.
                int ticks = (int) ((JSystem.CurrentTimeMillis() - this.lastTime_) / 50);
                // A gap of 11 ticks or more (at least 550 ms) restarts the clock without moving
                // frame_, so a long stall does not make the animation jump.
                if (ticks > 10)
                {
                    this.lastTime_ = JSystem.CurrentTimeMillis();
                }
                else if (ticks > 0)
                {
                    this.frame_ = (this.frame_ + ticks) % 16;
                    this.lastTime_ += ticks * 50;
                }
            }
            else
            {
                // Other states run at 20 frames a second and step frame_ by one per call, wrapping
                // 15 back to 0.
                base.SetFrameRate(20, -1, false);
                this.frame_ = (this.frame_ + 1) % 16;
            }

            // With a SubForm, error handling takes two passes. The first pass pushes the dialog,
            // and a later call, with dialog_ set, removes every form.
            if (this.state_ == STATE_ERROR)
            {
                if (this.dialog_ != null)
                {
                    // If keypad bit 2048 is held at this point, the error text and exception are
                    // sent through SendSaveData before the forms are removed.
                    if ((this.canvas_.GetKeypadState() & 2048) != 0)
                    {
                        this.apdat_.SendSaveData("ERR[" + this.error_ + ":" + this.e_ + "]", true);
                    }

                    return this.formMan_.RemoveAllForms();
                }
                else if (this.apdat_.resCom_ != null)
                {
                    // An HTTP error code of -1 selects MakeNoMymenu instead of MakeDialog for the
                    // error text.
                    if (Http.GetErrorCode() == -1)
                    {
                        this.dialog_ = SubForm.MakeNoMymenu(this.error_);
                    }
                    else
                    {
                        this.dialog_ = SubForm.MakeDialog(this.error_);
                    }

                    this.formMan_.Push(this.dialog_);
                    return true;
                }
                else
                {
                    if (Http.GetErrorCode() == -1)
                    {
                        // Dialog type 3 is used for HTTP error code -1. A Show result of 4 opens
                        // AppData.SITE_URL in the browser before the forms are removed.
                        Dialog dialog = new Dialog(3, MyFormBase.LT("错误"));
                        dialog.SetText(this.error_);
                        if (dialog.Show() == 4)
                        {
                            Canvas.OpenBrowser(AppData.SITE_URL);
                        }
                    }
                    else
                    {
                        // For other codes a type 0 Dialog is shown, and the keypad is checked for
                        // the report only after it has been dismissed.
                        Dialog dialog = new Dialog(0, MyFormBase.LT("错误"));
                        dialog.SetText(this.error_);
                        dialog.Show();
                        if ((this.canvas_.GetKeypadState() & 2048) != 0)
                        {
                            this.apdat_.SendSaveData("ERR[" + this.error_ + ":" + this.e_ + "]", true);
                        }
                    }

                    return this.formMan_.RemoveAllForms();
                }
            }
            else if (this.state_ == STATE_VERSIONUP)
            {
                // State 6 is reached from the finish branch after the upgrade dialog has been
                // pushed. The next call hands over to Canvas.VersionUp and clears all forms.
                Canvas.VersionUp(null);
                return this.formMan_.RemoveAllForms();
            }
            else if (this.state_ == STATE_FINISH)
            {
                // Without a registration reply there is no version number to compare, so the title
                // form follows directly.
                if (this.regist_ == null)
                {
                    this.formMan_.ChangeCurrentForm(this.apdat_.frmTitle_, false);
                }
                else
                {
                    // The reply's second line is parsed as an int and compared with 106, the value
                    // Run writes as the minimum of sysSave_.ints[0]. Example: a second line of 107
                    // pushes the upgrade dialog and moves to state 6, while 106 or less goes to
                    // the title form.
                    string[] lines = StringUtil.Split(JString.New(this.regist_), "\n");
                    if (JInteger.ParseInt(lines[1]) > 106)
                    {
                        this.formMan_.Push(SubForm.MakeDialog(MyFormBase.LT("进行版本升级")));
                        this.ChangeState(STATE_VERSIONUP);
                    }
                    else
                    {
                        this.formMan_.ChangeCurrentForm(this.apdat_.frmTitle_, false);
                    }
                }
            }

            return true;
        }

        public override void Draw(Graphics g)
        {
            base.Draw(g);
            g.SetColor(Graphics.GetColorOfRGB(113, 157, 255));
            // Fills a column 240 pixels wide, the full game height, with the background blue
            // before any state-specific drawing.
            g.FillRect(0, 0, 240, this.view_.GetGameHeight());
            // The boot state draws only the background. The download, load and registering states
            // add a label with dots and the LoadBox graphic.
            if (this.state_ == STATE_BOOT)
            {
            }
            else if (this.state_ == STATE_DOWNLOAD)
            {
                string text = MyFormBase.LT("初次启动中");
                // The dots grow with frame_: 0 to 4 gives none, 5 to 8 one, 9 to 12 two and 13 to
                // 15 three. They clear again when frame_ wraps to 0 or ChangeState resets it.
                for (int i = 4; i < this.frame_; i += 4)
                {
                    text += ".";
                }

                this.LoadBox(g, text, this.loadCnt_, this.loadMax_);
            }
            else if (this.state_ == STATE_LOAD)
            {
                string text = MyFormBase.LT("游戏启动中");
                for (int i = 4; i < this.frame_; i += 4)
                {
                    text += ".";
                }

                this.LoadBox(g, text, this.loadCnt_, this.loadMax_);
            }
            else if (this.state_ == STATE_REGIST)
            {
                string text = MyFormBase.LT("验证中");
                for (int i = 4; i < this.frame_; i += 4)
                {
                    text += ".";
                }

                this.LoadBox(g, text, 0, 0);
            }
        }

        public override bool Resume()
        {
            base.Resume();
            return true;
        }

        public override bool Finish()
        {
            base.Finish();
            // Disposing and nulling resLoad_ also stops Update from stepping its animation after
            // the form finishes.
            if (this.resLoad_ != null)
            {
                this.resLoad_.Dispose();
            }

            this.resLoad_ = null;
            return true;
        }

        /// <summary>
        /// Draws the animated loading sprites, the progress bar and the label. Positions assume a
        /// layout 240 pixels high, shifted by the real game height.
        /// </summary>
        public void LoadBox(Graphics g, string str, int cnt, int max)
        {
            Canvas instance = Canvas.GetInstance();
            // A quarter of the extra height moves the content down. Example: a game height of 320
            // gives (320 - 240) / 4 = 20.
            int offsetY = (this.view_.GetGameHeight() - 240) / 4;
            Image[] images = this.resLoad_.img;
            // frame_ wraps at the animation's frame count, so values past it repeat earlier
            // frames.
            int frame = this.frame_ % this.resLoad_.seb[RESLOAD_SEB_LOAD].GetMaxFrame();
            int[][] spriteList = this.resLoad_.seb[RESLOAD_SEB_LOAD].GetSprites(frame);
            for (int i = 0; i < spriteList.Length; i++)
            {
                int[] sprite = spriteList[i];
                // A negative image index in sprite[1] marks an empty slot and is skipped. Elements
                // 6 and 7 give the position, and elements 2 to 5 are passed on to DrawImage.
                if (sprite[1] >= 0)
                {
                    int y = offsetY;
                    // Sprite 1 is anchored to the bottom edge. With a height of 320 it is drawn at
                    // an offset of 80 instead of 20.
                    if (i == 1)
                    {
                        y = this.view_.GetGameHeight() - 240;
                    }

                    g.DrawImage(images[sprite[1]], sprite[6], sprite[7] + y, sprite[2], sprite[3], sprite[4], sprite[5]);
                }
            }

            // max of zero skips the bar, which also avoids dividing by zero. The registering state
            // passes 0, 0 for this reason.
            if (max > 0)
            {
                // The bar is a dark band 4 pixels high, overdrawn by four 1-pixel lines of
                // increasingly light red. The first of these lines starts one pixel above the
                // band.
                g.SetColor(Graphics.GetColorOfRGB(64, 40, 50));
                // The bar width is scaled to 72 pixels using integer division. For example, cnt 15
                // of max 30 gives 36 pixels.
                g.FillRect(58, 130 + offsetY, cnt * 72 / max, 4);
                g.SetColor(Graphics.GetColorOfRGB(234, 63, 60));
                g.FillRect(58, 129 + offsetY, cnt * 72 / max, 1);
                g.SetColor(Graphics.GetColorOfRGB(235, 82, 80));
                g.FillRect(58, 130 + offsetY, cnt * 72 / max, 1);
                g.SetColor(Graphics.GetColorOfRGB(235, 110, 107));
                g.FillRect(58, 131 + offsetY, cnt * 72 / max, 1);
                g.SetColor(Graphics.GetColorOfRGB(237, 139, 138));
                g.FillRect(58, 132 + offsetY, cnt * 72 / max, 1);
            }

            // The label is drawn twice: first a dark copy one pixel lower, then the light text on
            // top, giving a shadow.
            g.SetColor(Graphics.GetColorOfRGB(20, 60, 120));
            g.DrawString(str, 58, 110 + offsetY);
            g.SetColor(Graphics.GetColorOfRGB(240, 240, 240));
            g.DrawString(str, 58, 109 + offsetY);
        }

        /// <summary>
        /// Changes the soft labels, then state_, then resets frame_, so the dots and the LoadBox
        /// sprite frame restart at 0 in every new state. It is called both from the loading thread
        /// and from Update.
        /// </summary>
        private void ChangeState(int state)
        {
            int[] soft = BootForm.softLabels_[state];
            base.SetSoftLabel(AppData.softLabels_[soft[0]], AppData.softLabels_[soft[1]], null, null);
            this.state_ = state;
            this.frame_ = 0;
        }

        private void InitApp()
        {
            // Creates the record stores, then adds five records to store 0: one with 2048 and four
            // with 69632. The finally block closes store 0 even if an add throws.
            RecordStore.CreateRecordStore();
            RecordStore recordStore = null;
            try
            {
                recordStore = RecordStore.OpenRecordStore(0);
                recordStore.AddRecord(2048);
                recordStore.AddRecord(69632);
                recordStore.AddRecord(69632);
                recordStore.AddRecord(69632);
                recordStore.AddRecord(69632);
            }
            finally
            {
                if (recordStore != null)
                {
                    recordStore.CloseRecordStore();
                }

                recordStore = null;
            }

            // Default system save data is built and written only after the stores exist. Init
            // reaches this only when LoadSystem has returned false.
            this.apdat_.InitSystemSaveData();
            this.apdat_.SaveSystem();
        }

        public void Run()
        {
            // Resets the progress counters so that no bar from an earlier pass is shown. Download
            // and Load set their own totals later.
            this.loadMax_ = 0;
            this.loadCnt_ = 0;
            try
            {
                if (this.state_ == STATE_BOOT)
                {
                    try
                    {
                        // ints[0] is raised to 106 and saved only when it is lower. Values above
                        // 106 are kept as they are.
                        if (this.apdat_.sysSave_.ints[0] < 106)
                        {
                            this.apdat_.sysSave_.ints[0] = 106;
                            this.apdat_.SaveSystem();
                        }

                        // ints[6] counts down once per boot and is saved at once. Registration
                        // runs when it reaches 0 or below and Config.REGIST_ENABLE is set.
                        // Example: 1 becomes 0, so this boot registers and then sets it back to
                        // 30.
                        this.apdat_.sysSave_.ints[6]--;
                        this.apdat_.SaveSystem();
                        if (this.apdat_.sysSave_.ints[6] <= 0 && Config.REGIST_ENABLE)
                        {
                            this.ChangeState(STATE_REGIST);
                        }
                        else
                        {
                            this.ChangeState(STATE_LOAD);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        if (Config.PRINT)
                        {
                            Log.Info(ex);
                        }

                        this.e_ = ex;
                        this.error_ = MyFormBase.LT("读取失败了。");
                        this.ChangeState(STATE_ERROR);
                        return;
                    }
                }

                if (this.state_ == STATE_REGIST)
                {
                    try
                    {
                        // The reply is kept in regist_ for the version check in Update. The
                        // countdown restarts at 30 only after a successful request, so after a
                        // failure the next boot registers again.
                        this.regist_ = this.apdat_.CgiRegist("-1", "0");
                        this.apdat_.sysSave_.ints[6] = 30;
                        this.apdat_.SaveSystem();
                        this.ChangeState(STATE_LOAD);
                    }
                    catch (System.Exception)
                    {
                        // A failed registration reports the HTTP error text, and e_ is not set
                        // here.
                        this.error_ = this.apdat_.GetHttpErrorText();
                        this.ChangeState(STATE_ERROR);
                        return;
                    }
                }

                // Until every data file has been stored (bit 1 of ints[1]: the first start, or after
                // the title's reset), the files are downloaded before they are loaded.
                if (this.state_ == STATE_LOAD && !BitUtil.Check(this.apdat_.sysSave_.ints[1], 1))
                {
                    this.ChangeState(STATE_DOWNLOAD);
                    try
                    {
                        Download();
                    }
                    catch (System.Exception ex)
                    {
                        this.e_ = ex;
                        // Download failures also show the HTTP error text. The bit in ints[1]
                        // stays clear, so the next boot downloads again, resuming from ints[2].
                        this.error_ = this.apdat_.GetHttpErrorText();
                        this.ChangeState(STATE_ERROR);
                        return;
                    }

                    this.ChangeState(STATE_LOAD);
                }

                if (this.state_ == STATE_LOAD)
                {
                    try
                    {
                        Load();
                    }
                    catch (System.Exception ex)
                    {
                        if (Config.PRINT)
                        {
                            Log.Info(ex);
                        }

                        this.e_ = ex;
                        // Logs the exception text through Log.Info, in addition to the
                        // Config.PRINT log above.
                        Log.Info(string.Empty + this.e_, null);
                        this.error_ = MyFormBase.LT("读取失败了。");
                        this.ChangeState(STATE_ERROR);
                        return;
                    }
                }

                // The states run in order within one thread pass: 0, then 3 or 2 (with 1 first when
                // the data is not downloaded yet), then 5. Any
                // failure returns early and leaves the form in state 4 for Update to report.
                this.ChangeState(STATE_FINISH);
            }
            finally
            {
                // Clears th_ on every way out of Run, including the early returns after an error.
                this.th_ = null;
            }
        }

        public void Download()
        {
            // Downloads every data file from index ints[2] onward into record store 1, one record
            // per downloaded part. It saves progress after each file so that an interrupted
            // download resumes where it stopped.
            string[] fileNames = AppData.strDatFileName_;
            RecordStore recordStore = RecordStore.OpenRecordStore(1);
            // ints[2] is the index of the next file, and head is the record count to keep before
            // that file. Extra records are removed, so a file cut off part way is stored again
            // from its start.
            int head = AppData.dataFileHead_[this.apdat_.sysSave_.ints[2]];
            int excess = recordStore.GetNumRecords() - head;
            for (int i = 0; i < excess; i++)
            {
                recordStore.RemoveLastRecord();
            }

            // Progress counts two steps per file plus one per record, and the starting value
            // credits files and records already stored. Example: with ints[2] at 1 and 10 records
            // kept, three files give max 35 and a starting count of 12.
            this.loadMax_ = fileNames.Length * 2 + 29;
            this.loadCnt_ = this.apdat_.sysSave_.ints[2] * 2 + recordStore.GetNumRecords();
            for (int j = this.apdat_.sysSave_.ints[2]; j < fileNames.Length; j++)
            {
                byte[][] records = this.apdat_.PhpDlFile(null, fileNames[j]);
                this.loadCnt_++;
                for (int k = 0; k < records.Length; k++)
                {
                    recordStore.AddRecord(records[k]);
                    this.loadCnt_++;
                }

                this.loadCnt_++;
                // ints[2] is advanced and saved only after a whole file is stored, so a restart
                // begins with the next file.
                this.apdat_.sysSave_.ints[2]++;
                this.apdat_.SaveSystem();
            }

            recordStore.CloseRecordStore();
            // Setting bit 1 of ints[1] marks the download as complete, which makes Run skip
            // Download on later boots.
            this.apdat_.sysSave_.ints[1] = BitUtil.On(this.apdat_.sysSave_.ints[1], 1);
            this.apdat_.SaveSystem();
            JThread.Sleep(100);
        }

        public void Load()
        {
            // Rebuilds every table and resource set that the game needs, all from record store 1.
            // Each step raises loadCnt_ against the total of 30 for the progress bar.
            this.loadMax_ = 30;
            this.loadCnt_ = 0;
            //載入背景資源
            if (this.apdat_.resCom_ != null)
            {
                this.apdat_.resCom_.Dispose();
            }

            this.apdat_.resCom_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
            // Record 0 of store 1 becomes the common resource set. Once it exists, Update can use
            // the SubForm dialogs for any later error.
            this.apdat_.resCom_.Load(RecordStore.ReadRecord(1, 0), 3);
            this.loadCnt_++;
            //開始讀檔
            RecordStore recordStore = RecordStore.OpenRecordStore(1);
            // Record 29 holds a jar archive of text tables. It is opened once here and closed in
            // the finally block below, even if parsing throws.
            byte[] bytes = recordStore.ReadRecord(29);
            recordStore.CloseRecordStore();
            JarInflater jarInflater = null;
            try
            {
                jarInflater = new JarInflater(bytes);
                this.loadCnt_++;
                //商品讀取
                string[] commodities = StringUtil.LoadStringArray(jarInflater, "commodities.txt");
                // Items are built first because item.txt, product.txt and demandList_ below all
                // walk items_ by their type_.
                this.apdat_.items_ = new Item[commodities.Length];
                for (int k = 0; k < this.apdat_.items_.Length; k++)
                {
                    this.apdat_.items_[k] = new Item(k, commodities[k]);
                }

                this.loadCnt_++;
                //船艦讀取
                string[] ships = StringUtil.LoadStringArray(jarInflater, "ships.txt");
                this.apdat_.shipModels_ = new game.Ship[ships.Length];
                for (int k = 0; k < ships.Length; k++)
                {
                    this.apdat_.shipModels_[k] = new Ship(ships[k]);
                }

                this.loadCnt_++;
                //角色讀取
                string[] characters = StringUtil.LoadStringArray(jarInflater, "characters.txt");
                this.apdat_.characters_ = new Character[characters.Length];
                for (int k = 0; k < characters.Length; k++)
                {
                    this.apdat_.characters_[k] = new game.Character(characters[k]);
                }

                this.loadCnt_++;
                //手冊讀取
                InputStream inputStream = null;
                try
                {
                    inputStream = jarInflater.GetInputStream("manual.txt");
                    byte[] src = StreamUtil.Read(inputStream);                    
                    // The manual is one text split on the bar character into separate pages or
                    // entries, stored in order.
                    this.apdat_.manualTexts_ = StringUtil.Split(JString.New(src), "|");
                }
                finally
                {
                    if (inputStream != null)
                    {
                        inputStream.Close();
                    }

                    inputStream = null;
                }

                this.loadCnt_++;
                try
                {
                    inputStream = jarInflater.GetInputStream("talk.txt");
                    byte[] src2 = StreamUtil.Read(inputStream);
                    AppData.TALK_MESSAGE = StringUtil.Split(JString.New(src2), "|");
                }
                finally
                {
                    if (inputStream != null)
                    {
                        inputStream.Close();
                    }

                    inputStream = null;
                }

                this.loadCnt_++;
                //新聞讀取
                try
                {
                    inputStream = jarInflater.GetInputStream("news.txt");
                    byte[] src3 = StreamUtil.Read(inputStream);
                    // Entries are separated by bars, and each holds tab-separated fields: a
                    // numeric type, a title and a text. Each field goes into its own parallel
                    // array at the same index.
                    string[] news = StringUtil.Split(JString.New(src3), "|");
                    this.apdat_.newsTypes_ = new int[news.Length];
                    this.apdat_.newsTitles_ = new string[news.Length];
                    this.apdat_.newsTexts_ = new string[news.Length];
                    for (int k = 0; k < news.Length; k++)
                    {
                        string[] fields = StringUtil.Split(news[k], "\t");
                        this.apdat_.newsTypes_[k] = JInteger.ParseInt(fields[0]);
                        this.apdat_.newsTitles_[k] = fields[1];
                        this.apdat_.newsTexts_[k] = fields[2];
                    }
                }
                finally
                {
                    if (inputStream != null)
                    {
                        inputStream.Close();
                    }

                    inputStream = null;
                }

                this.loadCnt_++;
                string[] events = StringUtil.LoadStringArray(jarInflater, "events.txt");
                this.apdat_.eventData_ = new EventData[events.Length];
                for (int k = 0; k < events.Length; k++)
                {
                    this.apdat_.eventData_[k] = new EventData(k, events[k]);
                }

                this.loadCnt_++;
                //事件訊息
                try
                {
                    inputStream = jarInflater.GetInputStream("evtmsgs.txt");
                    byte[] src4 = StreamUtil.Read(inputStream);
                    this.apdat_.eventMsgs_ = StringUtil.Split(JString.New(src4), "|");
                }
                finally
                {
                    if (inputStream != null)
                    {
                        inputStream.Close();
                    }

                    inputStream = null;
                }

                this.loadCnt_++;
                string[] countries = StringUtil.LoadStringArray(jarInflater, "countries.txt");
                this.apdat_.countries_ = new Country[countries.Length];
                for (int k = 0; k < countries.Length; k++)
                {
                    this.apdat_.countries_[k] = new Country(k, countries[k]);
                }

                this.loadCnt_++;
                string[] chips = StringUtil.LoadStringArray(jarInflater, "chips.txt");
                this.apdat_.chipModels_ = new ChipModel[chips.Length];
                for (int k = 0; k < chips.Length; k++)
                {
                    this.apdat_.chipModels_[k] = new ChipModel(k, chips[k]);
                }

                // sortChipModels_ lists chip indexes in order of sort_. The bubble pass from the
                // end swaps only on a strictly smaller sort_, so equal values keep their order.
                // Example: sort_ values 5, 3, 5 give 1, 0, 2.
                this.apdat_.sortChipModels_ = new int[this.apdat_.chipModels_.Length];
                for (int k = 0; k < this.apdat_.sortChipModels_.Length; k++)
                {
                    this.apdat_.sortChipModels_[k] = k;
                }

                for (int k = 0; k < this.apdat_.sortChipModels_.Length - 1; k++)
                {
                    for (int l = this.apdat_.sortChipModels_.Length - 1; l > k; l--)
                    {
                        if (this.apdat_.chipModels_[this.apdat_.sortChipModels_[l]].sort_ < this.apdat_.chipModels_[this.apdat_.sortChipModels_[l - 1]].sort_)
                        {
                            int tmp = this.apdat_.sortChipModels_[l];
                            this.apdat_.sortChipModels_[l] = this.apdat_.sortChipModels_[l - 1];
                            this.apdat_.sortChipModels_[l - 1] = tmp;
                        }
                    }
                }

                //結束
                this.loadCnt_++;
                string[] terminals = StringUtil.LoadStringArray(jarInflater, "terminals.txt");
                this.apdat_.terminals_ = new TerminalData[terminals.Length];
                for (int k = 0; k < terminals.Length; k++)
                {
                    this.apdat_.terminals_[k] = new TerminalData(k, terminals[k]);
                }

                this.apdat_.terminalChips_ = new MapChip[terminals.Length][][];
                this.apdat_.terminalArrivePoints_ = JTool.MakeArray<int[][]>(new int[]
                {
                    terminals.Length,
                    2
                });
                for (int k = 0; k < this.apdat_.terminalChips_.Length; k++)
                {
                    string[] terminalLines = StringUtil.LoadStringArray(jarInflater, "terminal" + k + ".txt");
                    string[] arrivePoint = StringUtil.Split(terminalLines[0], ",");
                    this.apdat_.terminalArrivePoints_[k][0] = JInteger.ParseInt(arrivePoint[0]);
                    this.apdat_.terminalArrivePoints_[k][1] = JInteger.ParseInt(arrivePoint[1]);
                    int width = StringUtil.Split(terminalLines[1], ",").Length;
                    int height = terminalLines.Length - 1;
                    MapChip[][] terminalChips = JTool.MakeArray<MapChip[][]>(new int[]
                    {
                        height,
                        width
                    });
                    int row;
                    for (row = 0; row < terminalChips.Length; row++)
                    {
                        string[] cells = StringUtil.Split(terminalLines[row + 1], ",");
                        for (int l = 0; l < cells.Length; l++)
                        {
                            // MapChip takes the column, then the row. A cell such as "3-1" sets
                            // model 3 and frame 1.
                            MapChip mapChip = new MapChip(l, row);
                            string[] modelFrame = StringUtil.Split(cells[l], "-");
                            mapChip.SetModelId(JInteger.ParseInt(modelFrame[0]));
                            mapChip.SetFrame(JInteger.ParseInt(modelFrame[1]));
                            terminalChips[row][l] = mapChip;
                        }
                    }

                    this.apdat_.terminalChips_[k] = terminalChips;
                }

                this.loadCnt_++;
                string[] enterprises = StringUtil.LoadStringArray(jarInflater, "enterprise.txt");
                this.apdat_.enterprise_ = new Enterprise[enterprises.Length];
                for (int k = 0; k < enterprises.Length; k++)
                {
                    this.apdat_.enterprise_[k] = new Enterprise(enterprises[k]);
                }

                string[] enemies = StringUtil.LoadStringArray(jarInflater, "enemies.txt");
                this.apdat_.enemies_ = new Enemy[enemies.Length];
                for (int k = 0; k < enemies.Length; k++)
                {
                    this.apdat_.enemies_[k] = new Enemy(k, enemies[k]);
                }

                this.loadCnt_++;
                string[] lines = StringUtil.LoadStringArray(jarInflater, "item.txt");
                int line = 0;
                for (int k = 0; k < this.apdat_.items_.Length; k++)
                {
                    if (this.apdat_.items_[k].type_ == 2 || this.apdat_.items_[k].type_ == 3)
                    {
                        string str = lines[line++];
                        this.apdat_.items_[k].LoadDemand(str);
                    }
                }

                lines = StringUtil.LoadStringArray(jarInflater, "product.txt");
                line = 0;
                for (int k = 0; k < this.apdat_.items_.Length; k++)
                {
                    if (this.apdat_.items_[k].type_ == 0 || this.apdat_.items_[k].type_ == 3)
                    {
                        string str2 = lines[line++];
                        this.apdat_.items_[k].LoadProduct(str2);
                    }
                }

                this.loadCnt_++;
                // demandList_ holds the indexes of the same type 2 and type 3 items, which are 0
                // and 2 in that example.
                Vector vector = new Vector();
                for (int k = 0; k < this.apdat_.items_.Length; k++)
                {
                    if (this.apdat_.items_[k].type_ == 2 || this.apdat_.items_[k].type_ == 3)
                    {
                        vector.AddElement(new JInteger(k));
                    }
                }

                this.apdat_.demandList_ = this.apdat_.IntegerVectorToIntAry(vector);
                this.loadCnt_++;
                string[] tutorials = StringUtil.LoadStringArray(jarInflater, "tutorial.txt");
                this.apdat_.tutorials_ = new Tutorial[tutorials.Length];
                for (int k = 0; k < tutorials.Length; k++)
                {
                    this.apdat_.tutorials_[k] = new Tutorial(k, tutorials[k]);
                }

                this.loadCnt_++;
            }
            finally
            {
                if (jarInflater != null)
                {
                    jarInflater.Close();
                }

                jarInflater = null;
            }

            // Each resource set is disposed before it is replaced, so a repeated Load frees the
            // previous set first.
            if (this.apdat_.resBattleSeb_ != null)
            {
                this.apdat_.resBattleSeb_.Dispose();
            }

            this.apdat_.resBattleSeb_ = null;
            // The battle set is built with "seb.inf" among its names and loads record 12.
            this.apdat_.resBattleSeb_ = new ResourceManager(string.Empty, "seb.inf", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            this.apdat_.resBattleSeb_.Load(RecordStore.ReadRecord(1, 12), 3);
            this.loadCnt_++;
            GameForm frmGame = this.apdat_.frmGame_;
            try
            {
                // Record 2 is read twice: once as a jar for Port.Init and once as the resource set
                // resPort_.
                byte[] bytes2 = RecordStore.ReadRecord(1, 2);
                jarInflater = new JarInflater(bytes2);
                if (frmGame.resPort_ != null)
                {
                    frmGame.resPort_.Dispose();
                }

                frmGame.resPort_ = null;
                frmGame.resPort_ = new ResourceManager(null, null, null, null, null, null, null);
                frmGame.resPort_.Load(RecordStore.ReadRecord(1, 2), 3);
                this.loadCnt_++;
                this.apdat_.port_ = new Port();
                this.apdat_.port_.Init(jarInflater);
            }
            finally
            {
                if (jarInflater != null)
                {
                    jarInflater.Close();
                }

                jarInflater = null;
            }

            this.loadCnt_++;
            // The GameForm's sets come from records 10, 27, 11, 26, 3 and 28, and resHuman_ from
            // record 9, each replacing the previous set in the same way.
            if (frmGame.resWorker_ != null)
            {
                frmGame.resWorker_.Dispose();//讀檔清理
            }

            frmGame.resWorker_ = null;
            frmGame.resWorker_ = new ResourceManager(null, null, null, null, null, null, null);//船員
            frmGame.resWorker_.Load(RecordStore.ReadRecord(1, 10), 3);
            this.loadCnt_++;
            if (frmGame.resKairokun_ != null)
            {
                frmGame.resKairokun_.Dispose();
            }

            frmGame.resKairokun_ = null;
            frmGame.resKairokun_ = new ResourceManager(null, null, null, null, null, null, null);
            frmGame.resKairokun_.Load(RecordStore.ReadRecord(1, 27), 3);
            this.loadCnt_++;
            if (this.apdat_.resHuman_ != null)
            {
                this.apdat_.resHuman_.Dispose();
            }

            this.apdat_.resHuman_ = null;
            this.apdat_.resHuman_ = new ResourceManager(null, null, null, null, null, null, null);
            this.apdat_.resHuman_.Load(RecordStore.ReadRecord(1, 9), 3);
            this.loadCnt_++;
            if (frmGame.resBus_ != null)
            {
                frmGame.resBus_.Dispose();
            }

            frmGame.resBus_ = null;
            frmGame.resBus_ = new ResourceManager(null, null, null, null, null, null, null);
            frmGame.resBus_.Load(RecordStore.ReadRecord(1, 11), 3);
            this.loadCnt_++;
            if (frmGame.resTrack_ != null)
            {
                frmGame.resTrack_.Dispose();
            }

            frmGame.resTrack_ = null;
            frmGame.resTrack_ = new ResourceManager(null, null, null, null, null, null, null);
            frmGame.resTrack_.Load(RecordStore.ReadRecord(1, 26), 3);
            this.loadCnt_++;
            if (frmGame.resChip_ != null)
            {
                frmGame.resChip_.Dispose();
            }

            frmGame.resChip_ = null;
            frmGame.resChip_ = new ResourceManager(null, null, null, null, null, null, null);
            frmGame.resChip_.Load(RecordStore.ReadRecord(1, 3), 3);
            this.loadCnt_++;
            if (frmGame.resOptChip_ != null)
            {
                frmGame.resOptChip_.Dispose();
            }

            frmGame.resOptChip_ = null;
            frmGame.resOptChip_ = new ResourceManager(null, null, null, null, null, null, null);
            frmGame.resOptChip_.Load(RecordStore.ReadRecord(1, 28), 3);
            this.loadCnt_++;

            if (frmGame.resShips_ != null)
            {
                for (int k = frmGame.resShips_.Length - 1; k >= 0; k--)
                {
                    if (frmGame.resShips_[k] != null)
                    {
                        frmGame.resShips_[k].Dispose();
                    }
                }
            }

            // Nine ship sets load records 15 through 23, one per index.
            frmGame.resShips_ = new ResourceManager[9];
            for (int k = 0; k < frmGame.resShips_.Length; k++)
            {
                frmGame.resShips_[k] = new ResourceManager(null, null, null, null, null, null, null);
                frmGame.resShips_[k].Load(RecordStore.ReadRecord(1, 15 + k), 3);
            }

            this.loadCnt_++;
            if (this.apdat_.resSound_ != null)
            {
                this.apdat_.resSound_.Dispose();
            }

            this.apdat_.resSound_ = null;
            this.apdat_.resSound_ = new ResourceManager(null, null, null, null, null, null, null);
            // The sound set is loaded from AppData.RS_FILE_NAMES[1][14] instead of a record
            // number.
            this.apdat_.resSound_.Load(AppData.RS_FILE_NAMES[1][14], 3);
            // Sound settings are applied on the UI thread. Sounds 0 to 4 get loop -1 and type 0,
            // then sound 0's loop value is overwritten with 0. Sounds 5 to 9 get type 1.
            IApplication.GetCurrentApp().RunOnUiThread(() =>
            {
                int[] loopSounds = new int[]
                {
                    0,
                    1,
                    2,
                    3,
                    4
                };
                int[] effectSounds = new int[]
                {
                    5,
                    6,
                    7,
                    8,
                    9
                };
                for (int l = 0; l < loopSounds.Length; l++)
                {
                    this.apdat_.resSound_.sound[loopSounds[l]].SetLoop(-1);
                    this.apdat_.resSound_.sound[loopSounds[l]].SetSoundType(0);
                }

                this.apdat_.resSound_.sound[0].SetLoop(0);
                for (int l = 0; l < effectSounds.Length; l++)
                {
                    this.apdat_.resSound_.sound[effectSounds[l]].SetSoundType(1);
                }
            }, true);
            this.loadCnt_++;
            JThread.Sleep(100);
        }

        public void UpdateScoreFromNetwork()
        {
            // Reads the second line of the score reply as comma-separated values and stores each
            // one in sysSave_, then saves once. Every entry writes the same slots, so the last
            // entry decides the result.
            byte[] src = this.apdat_.CgiGetScore("0");
            string[] scores = StringUtil.Split(StringUtil.Split(JString.New(src), "\n")[1], ",");
            for (int i = 0; i < scores.Length; i++)
            {
                // An empty value zeroes ints 7 to 10 and leaves strs[0] unchanged.
                if (StringEx.Length(scores[i]) == 0)
                {
                    this.apdat_.sysSave_.ints[7] = (this.apdat_.sysSave_.ints[8] = 0);
                    this.apdat_.sysSave_.ints[9] = (this.apdat_.sysSave_.ints[10] = 0);
                }
                else
                {
                    // A value is split into its high 32 bits, stored in ints 7 and 9, and its low
                    // 32 bits, stored in ints 8 and 10. Example: 4294967298 gives 1 and 2. Low
                    // halves of 2^31 or more become negative ints.
                    long score = JLong.ParseLong(scores[i]);
                    this.apdat_.sysSave_.ints[7] = (this.apdat_.sysSave_.ints[9] = (int) (((score & -4294967296L) >> 32)));
                    this.apdat_.sysSave_.ints[8] = (this.apdat_.sysSave_.ints[10] = (int) ((score & 4294967295L)));
                    this.apdat_.sysSave_.strs[0] = MyFormBase.LT("[以前的分数]");
                }
            }

            this.apdat_.SaveSystem();
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
