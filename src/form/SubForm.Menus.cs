/*
 * Menu and list logic for the sub-form: building and drawing the popup command menus, turning key
 * and touch input into a chosen entry, and changing shop commodity slots with their effects on
 * stock, plants, shoppers and workers. Entries go into menus_ through AddMenu. DrawMenu paints
 * them and registers touch areas whose values pack a category in the high 16 bits and an index in
 * the low 16 bits. FrameMenu then reads keys and returns the chosen entry. GetTouchValue and
 * SetTouchValue decode those packed values back into select_, scrollValue_, buildCategory_ and
 * menuInSelect_. DrawMenu and FrameMenu index menus_[select_], so menus_ must hold at least one
 * entry first, and frame_ is shared as the open-animation step.
 */
using game;
using java.lang;
using java.util;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.type;
using kairo.unity.ui;
using main;

namespace form
{
    public partial class SubForm : MyFormBase
    {
        /// <summary>
        /// One two-element row per form type, indexed by type_. SetTouchValue takes the second
        /// element as an index into AppData.softLabels_. Rows 0 and 20 through 23 are all zeros,
        /// row 2 is {7, 3} and every other row is {0, 3}.
        /// </summary>
        private static readonly int[][] softLabels_ = new[] {
            new int[2],   // 0:NONE
            new[] { 0, 3 },
            new[] { 7, 3 }, // 2:メニュー
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new int[2], // 20
            new int[2], // 21
            new int[2], // 22
            new int[2], // 23
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 }, // 26
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 },
            new[] { 0, 3 }
        };

        // 本メニュー
        private readonly static string[] MENU_STR = new[] {
            "建筑", "船舶", "国内",
            "系统",
            "保存",
            "变更设置",
            "游戏玩法",
            "最高分",
            "结束游戏",
            "生产",
            "研究",
            "观光",
            "消灭",
            "放弃",
            "材料",
            "情报",
            "交易",
            "进口",
            "继续游戏",
            "从头开始",
            "删除",
            "港湾"
        };

        // 得点加算
        private readonly static int[] POINT_ADD = new[] { 100, 500, 20, 200, 10000, 400, 100, 10000 };
        // 得点乗算
        private readonly static int[] POINT_MUL = new[] { 1, 10000, 100, 10, 1, 500, 1000, 1 };
        // 得点文字列
        private readonly static string[] POINT_STR = new[] { "最终资金  <0>Ｇ", "贸易国    <0>国", "消灭次数  <0>回", "来客      <0>人", "小计 <0>P", "商品      <0>种", "研究      <0>次", "合计 <0>P ！！" };

        private readonly static int[] POINT_PAGE = { 5, 8 };
        private readonly static int[] POINT_LINES = { 2, 1, 1, 2, 1, 1, 1, 1 };

        private readonly static int[] CSORTSOFT = { 21, 22, 20 };

        /// <summary>
        /// Puts item into a commodity slot; item -1 empties the slot. Each slot is an int[3]: [0]
        /// item id, [1] a flag set to 1 on assignment, [2] the customer wait.
        /// </summary>
        public void ChangeCommoditySlot(int slot, int item)
        {
            // slotData aliases the stored array, so the writes below change apdat_.commoditySlot_
            // in place.
            int[] slotData = apdat_.commoditySlot_[slot];

            // Returning early keeps an unchanged slot from wiping its own stock through
            // RemoveItem.
            if (slotData[0] == item) // 変化なし
                return;

            // The outgoing item is read before overwrite because its id is needed both for
            // RemoveItem and for clearing the saved entries below.
            int itemNow = apdat_.commoditySlot_[slot][0];
            // Clears every trace of the old item in stores, plants and queued shoppers before the
            // new item goes in. An old value of -1 makes this a no-op.
            this.RemoveItem(itemNow);

            slotData[0] = item;

            if (item != -1)
            {
                slotData[1] = 1;

                // A non-positive wait falls back to 60. For example, GetCustomerWait returning 0
                // stores 60 in slotData[2].
                var wait = apdat_.GetCustomerWait(slotData[0]);
                if (wait <= 0)
                    wait = 60;

                slotData[2] = wait;
            }

            // save_.ints[25..30] holds three pairs. The loop visits pairs (25,26), (27,28) and
            // (29,30). If either member equals the old item, only the first member of that pair is
            // reset to -1.
            for (int i = 0; i < 3; i++)
            {
                int index = 25 + i * 2;
                if (apdat_.save_.ints[index] == itemNow || apdat_.save_.ints[index + 1] == itemNow)
                    apdat_.save_.ints[index] = -1;
            }

            // 店員にも変更を伝える
            for (int i = 0; i < apdat_.port_.workers_.Size(); i++)
            {
                // Each worker is told to re-read the slots after the slot array has been updated,
                // so it sees the new item.
                var w = (Worker)apdat_.port_.workers_.ElementAt(i);

                w.OnUpdateCommoditySlot();
            }
        }

        /// <summary>
        /// Purges itemId from the port. Store and plant stock for it is zeroed, plants producing it
        /// stop and lose their quota, and shoppers buying it in state 1 are dropped. Passing -1
        /// does nothing.
        /// </summary>
        public void RemoveItem(int itemId)
        {
            if (itemId == -1)
                return;

            Vector stores = this.apdat_.port_.GetCommodityStores();
            for (var i = 0; i < stores.Size(); i++)
            {
                var b = (MapChip)stores.ElementAt(i);

                // GetStocks() is indexed by item id, so itemId must be a valid item index.
                b.GetStocks()[itemId] = 0;
            }

            Vector plants = this.apdat_.port_.GetPlants();
            for (var i = 0; i < plants.Size(); i++)
            {
                var b = (MapChip)plants.ElementAt(i);

                b.GetStocks()[itemId] = 0;

                // Clearing plantItem_ together with plantNorma_ leaves the plant idle instead of
                // holding a quota for a product that no longer sells.
                if (b.plantItem_ == itemId)
                {
                    b.plantItem_ = -1;
                    b.plantNorma_ = 0;
                }
            }

            // Walking backward keeps indices valid while RemoveElementAt shifts later elements
            // down; a forward walk would skip the shopper after each removal.
            for (var i = this.apdat_.humans_.Size() - 1; i >= 0; --i)
            {
                var h = (Human)this.apdat_.humans_.ElementAt(i);

                if (h.buyItemId_ == itemId && h.state_ == 1)
                {
                    this.apdat_.humans_.RemoveElementAt(i);
                }
            }
        }

        /// <summary>
        /// Records a purchase of num units from country and deducts the cost from funds in
        /// save_.lngs[0]. purchaseMax_ is reset to the new running total, and the method always
        /// returns 0. For example, 3 units at a buy price of 50 add 3 to the count and subtract
        /// 150.
        /// </summary>
        public int BuyItem(Country country, int itemId, int num)
        {
            country.purchaseNums_[itemId] += num;
            country.purchaseMax_[itemId] = country.purchaseNums_[itemId];
            apdat_.save_.lngs[0] -= country.GetBuyPrice(itemId) * num;

            return 0;
        }

        /// <summary>
        /// Appends a {menuId, state} pair by copying menus_ into an array one longer. Each call
        /// costs a full copy, and the first call creates an empty array when menus_ is null.
        /// </summary>
        private void AddMenu(int menuId, int state)
        {
            if (menus_ == null)
                menus_ = new int[0][];

            int[][] newMenus = new int[menus_.Length + 1][];
            if (menus_.Length > 0)
                JSystem.Arraycopy(menus_, 0, newMenus, 0, menus_.Length);

            newMenus[newMenus.Length - 1] = new[] { menuId, state };
            menus_ = newMenus;
        }

        /// <summary>
        /// Draws the menu panel. type 0 is the wide layout with icons and badges, and type 1 is the
        /// plain layout. Width comes from wMax[type] and height is 29 per entry plus 3; four
        /// entries, for example, give 119. x_ and y_ are clamped so the panel stays on screen.
        /// </summary>
        private void DrawMenu(Graphics g, int type)
        {
            int MAXFRAME = 3;
            int itemH = 29;
            int start = 10;
            int h = itemH * menus_.Length + 3;
            int[] wMax = { 56, 75 };
            int w = wMax[type];
            if (x_ + w > GameForm.VIEW_W)
                x_ = GameForm.VIEW_W - w;
            // The save menu clamps against the game view height rather than the full view height.
            if (this.type_ == TYPE_SAVE_MENU)
            {
                var h2 = this.view_.GetGameHeight();
                if (y_ + h > h2)
                    y_ = h2 - h;
            }
            else
            {
                if (y_ + h > GameForm.VIEW_H)
                    y_ = GameForm.VIEW_H - h;
            }

            // マップモードをみせる
            bool show_map_mode = false;
            // Only the type 0 panel computes show_map_mode, which veils every unselected row. The
            // veil appears while the plant or material entry is open. For other entries it appears
            // whenever another form type is on top.
            if (type == 0)
            {
                if (this.menus_[this.select_][0] == MENU_PLANT || this.menus_[this.select_][0] == MENU_MATERIAL)
                {
                    if (this.menuIn_)
                    {
                        show_map_mode = true;
                    }
                }
                else
                {
                    if (this.formMan_.GetTopForm() is SubForm)
                    {
                        if (this.type_ != ((SubForm)this.formMan_.GetTopForm()).type_)
                        {
                            show_map_mode = true;
                        }
                    }
                    else
                    {
                        show_map_mode = true;
                    }
                }
            }

            // 背景
            g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
            // Each rectangle is scaled by frame_/MAXFRAME, so the panel grows over three frames.
            // With w = 56, frame_ 1 gives 18 px, frame_ 2 gives 37 px and frame_ 3 gives the full
            // 56 px.
            g.DrawRect(x_, y_, w * frame_ / MAXFRAME, h * frame_ / MAXFRAME);
            g.SetColor(Graphics.GetColorOfRGB(0x34, 0x26, 0x35));
            g.DrawRect(x_, y_, (w - 1) * frame_ / MAXFRAME, (h - 1) * frame_ / MAXFRAME);
            g.SetColor(Graphics.GetColorOfRGB(28, 21, 29));
            g.DrawRect(x_ + 1, y_ + 1, (w - 2) * frame_ / MAXFRAME, (h - 2) * frame_ / MAXFRAME);

            if (type == 0)
            {
                // Stores the main panel bounds in MainMenuRect on each draw so other code can test
                // hits against the panel.
                MainMenuRect = new Rect(this.x_, this.y_, w, h);
            }

            for (int i = 0; i < menus_.Length; i++)
            {
                int[] menu = menus_[i];
                // The row alpha also follows the open animation: c is 0, 333, 666 and then 1000 as
                // frame_ rises.
                int c = 1000 * frame_ / MAXFRAME;
                apdat_.DrawSeb(g, x_ + 1, y_ + 1 + itemH * i, apdat_.resCom_.seb[49], apdat_.resCom_.img, type, c, c);

                if (i == select_)
                {
                    apdat_.DrawSeb(g, x_ + 1 + 2, y_ + 1 + itemH * i + 2, apdat_.resCom_.seb[2], apdat_.resCom_.img, 0, c, c, w - 6, itemH - 2);
                }

                int strCol = Graphics.GetColorOfRGB(255, 255, 255);
                // The caption x works out to x_ + 12. Type 0 shifts it 10 px further to make room
                // for the icon drawn at x2 - 18.
                int x2 = x_ + 1 + 23 - 18 + 6;
                if (type == 0)
                    x2 += 10;
                int y2 = y_ + start + itemH * i;
                int w2 = 0;

                if (type == 0)
                {
                    w2 = (w - 25);
                }
                else
                {
                    w2 = w;
                }

                // Disabled entries are drawn in grey but stay selectable here; FrameMenu returns
                // the whole pair, so the caller must check state.
                if (menu[1] == MENUSTATE_DISABLE)
                {
                    strCol = Graphics.GetColorOfRGB(200, 200, 200);
                }
                else
                {
                    strCol = Graphics.GetColorOfRGB(255, 255, 255);
                }

                AppData.DrawTextLayout(g, MENU_STR[menu[0]], x2, y2, w2, 12, strCol, 12, 32);

                if (type == 0)
                {
                    // Maps a menu id to an icon frame in resPort_ sprite 3; ids with no mapping
                    // keep -1 and get no icon.
                    int nAddFrame = -1;
                    if (menu[0] == MENU_BUILD) // 建設
                    {
                        nAddFrame = 0;
                    }

                    if (menu[0] == MENU_PLANT) // 生産
                    {
                        nAddFrame = 1;
                    }

                    if (menu[0] == MENU_RESEARCH) // 研究
                    {
                        nAddFrame = 2;
                    }

                    if (menu[0] == MENU_SHIP) // 船舶
                    {
                        nAddFrame = 4;
                    }

                    if (menu[0] == MENU_COUNTRY) // 国内
                    {
                        nAddFrame = 5;
                    }

                    if (menu[0] == MENU_TOUR) // 観光
                    {
                        nAddFrame = 3;
                    }

                    if (menu[0] == MENU_MATERIAL) // 材料
                    {
                        nAddFrame = 8;
                    }

                    if (menu[0] == 21) // 港湾
                    {
                        nAddFrame = 6;
                    }

                    if (menu[0] == MENU_SYSTEM) // システム
                    {
                        nAddFrame = 7;
                    }

                    if (nAddFrame != -1)
                    {
                        this.apdat_.frmGame_.resPort_.seb[3].DrawFrame(g, x2 - 18, y2 - 1, this.apdat_.frmGame_.resPort_.img, nAddFrame, -1);
                    }

                    // タッチ機能の追加
                    int index = (2 << 16) | i;
                    surface.GameView.AddTouch(g, 8, x_, y_ + itemH * i, w, itemH, index);
                }
                else
                {
                    // タッチ機能の追加
                    int index = (2 << 16) | i;
                    surface.GameView.AddTouch(g, 9, x_, y_ + itemH * i, w, itemH, index);
                }

                // 新着アイコン
                bool new_ = false;
                int j = 0;
                int menuId = menu[0];

                // The new badge shows when any relevant model carries new_. Each loop stops at the
                // first hit because !new_ is part of its condition, and null slots are skipped.
                if (menuId == MENU_BUILD)
                {
                    // 新規のモデル or 端子
                    for (j = 0; j < this.apdat_.chipModels_.Length && !new_; j++)
                    {
                        if (this.apdat_.chipModels_[j] != null)
                            new_ = this.apdat_.chipModels_[j].new_;
                    }
                    for (j = 0; j < this.apdat_.terminals_.Length && !new_; j++)
                    {
                        if (this.apdat_.terminals_[j] != null)
                            new_ = this.apdat_.terminals_[j].new_;
                    }
                }

                if (menuId == 21 || menuId == MENU_RESEARCH)
                {
                    // 新規のアイテム
                    for (j = 0; j < this.apdat_.items_.Length && !new_; j++)
                    {
                        if (this.apdat_.items_[j] != null)
                            new_ = this.apdat_.items_[j].new_;
                    }
                }

                if (menuId == 21 || menuId == MENU_SHIP)
                {
                    // 新規の船
                    for (j = 0; j < this.apdat_.shipModels_.Length && !new_; new_ = this.apdat_.shipModels_[j].new_, j++) { }
                }

                if (new_)
                {
                    this.apdat_.resCom_.DrawSeb(g, x2 - 18, y2 - 5, 50);
                }

                // The translucent white veil (render mode 1, alpha 164) is drawn over unselected
                // rows only. The render mode is restored right after so later drawing is opaque.
                if (show_map_mode && i != select_)
                {
                    g.SetRenderMode(1, 0, 164);
                    g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                    g.FillRect(x_ + 1 + 2, y_ + 1 + itemH * i + 2, w - 2, itemH);
                    g.SetRenderMode(0, 0xff, 0);
                }

                // メニュー選択時
                if (i == select_ && apdat_.IsTopForm(this) && !menuIn_)
                {
                    // カーソル
                    apdat_.resCom_.seb[0].Draw(g, x_ + 1 + w + 1, y_ + start + itemH * i + 8, apdat_.resCom_.img, -1);
                }
            }
        }

        /// <summary>
        /// True for the seven menu-like form types. RemoveAllMenuForms uses it to decide which
        /// forms to pop.
        /// </summary>
        public bool IsMenu()
        {
            return type_ == TYPE_MAIN_MENU || type_ == TYPE_SYSTEM_MENU || type_ == TYPE_PORT_MENU || type_ == TYPE_SAVE_MENU || type_ == TYPE_MAP_MENU || type_ == TYPE_SHIP_MENU || type_ == TYPE_NO_MYMENU;
        }

        /// <summary>
        /// Runs one frame of a menu: advances the open animation, redraws all forms and handles
        /// input. It returns the selected {menuId, state} pair on confirm and null otherwise,
        /// including on cancel. Selection wraps, so moving back from row 0 of a five-row menu gives
        /// (0 + 5 - 1) % 5 = 4.
        /// </summary>
        private int[] FrameMenu()
        {
            int MAXFRAME = 3;

            // frame_ rises by one per call and stops at 3, which drives the growing panel in
            // DrawMenu.
            frame_++;
            if (frame_ > MAXFRAME)
                frame_ = MAXFRAME;

            formMan_.DrawAllForms();
            if (canvas_.CheckKeyRepeat(131072))
            {
                select_ = (select_ + menus_.Length - 1) % menus_.Length;
            }
            if (canvas_.CheckKeyRepeat(524288))
            {
                select_ = (select_ + 1) % menus_.Length;
            }
            // Key code 1048576 confirms in every menu type. The main, system and port menus also
            // accept key code 262144.
            if (canvas_.CheckKeyPulse(1048576) || ((type_ == TYPE_MAIN_MENU || type_ == TYPE_SYSTEM_MENU || type_ == TYPE_PORT_MENU) && canvas_.CheckKeyPulse(262144)))
            {
                return menus_[select_];
            }
            else if (apdat_.IsPushSoftLabel(3) || ((type_ == TYPE_MAIN_MENU || type_ == TYPE_SYSTEM_MENU || type_ == TYPE_PORT_MENU) && canvas_.CheckKeyPulse(65536)))
            {
                // Abortキー

                if (surface.GamePad.GetInstance().mode_ != 0)
                {
                    // With a non-zero gamepad mode, cancelling the port or system menu closes
                    // every menu form at once instead of popping one level.
                    if (type_ == TYPE_PORT_MENU || type_ == TYPE_SYSTEM_MENU)
                    {
                        this.RemoveAllMenuForms();
                        return null;
                    }
                }

                // On a normal cancel, result_ is set to -1 and this form is popped. Then plants
                // whose product's commodity entry exists but has flag [1] other than 1 are reset
                // to idle.
                this.result_ = -1;
                formMan_.Pop();
                Vector plants = this.apdat_.port_.GetPlants();
                for (var i = 0; i < plants.Size(); i++)
                {
                    var b = (MapChip)plants.ElementAt(i);
                    if (b.plantItem_ == -1)
                        continue;
                    var c = apdat_.SearchCommodity(b.plantItem_);
                    if (c == null)
                        continue;
                    if (c[1] == 1)
                        continue;

                    b.plantItem_ = -1;
                    b.plantNorma_ = 0;
                }
            }

            return null;
        }

        /// <summary>
        /// Makes the event resource for eventIds_[index] current. Loading happens only when that
        /// resource is absent, and every other slot is disposed first, so at most one event
        /// resource stays loaded. A reload also restarts frame_ and the eventAnim_ counters.
        /// </summary>
        private void SetEvent(int index)
        {
            int id = eventIds_[index];
            if (resEvents_[id] == null)
            {
                for (int i = 0; i < resEvents_.Length; i++)
                {
                    if (resEvents_[i] != null)
                    {
                        resEvents_[i].Dispose();
                    }

                    resEvents_[i] = null;
                }
                resEvents_[id] = new ResourceManager(null, null, null, null, null, null, null);
                // The event's data is read from record 24 + id of store 1.
                resEvents_[id].Load(RecordStore.ReadRecord(1, 24 + id), 3);
                frame_ = 0;

                for (int i = 0; i < eventAnim_.Length; i++)
                {
                    eventAnim_[i] = 0;
                }

                // Event ids 0 and 1 choose sound effects 5 and 6; other ids leave se_ unchanged.
                if (id == 0)
                    se_ = 5;
                if (id == 1)
                    se_ = 6;
            }
        }

        /// <summary>
        /// Clears new badges for the given list type and always returns true. The research list
        /// clears the flag only on items in the found state. The ship slot list moves every ship
        /// model to the found state and clears its flag.
        /// </summary>
        private bool HideNewIcon(int type)
        {
            switch (type)
            {
                case TYPE_RESEARCH_SELECT:
                    for (int i = 0; i < apdat_.items_.Length; i++)
                    {
                        Item it = apdat_.items_[i];

                        if (it.state_ == Item.STATE_FINDED)
                            it.new_ = false;
                    }
                    break;
                case TYPE_SHIP_SLOT:
                    for (int i = 0; i < apdat_.shipModels_.Length; i++)
                    {
                        Ship sh = apdat_.shipModels_[i];
                        sh.ChangeStateFind(Ship.STATE_FINDED);
                        sh.new_ = false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Draws one ship row at (x, y) and returns the y where the next row starts. An empty slot
        /// (null) shows placeholders and uses 16 * 4 + 1 + 2 = 67 px. Each row ends with a divider
        /// line and a 2 px gap.
        /// </summary>
        private int DrawShipInfo(Graphics g, int x, int y, int w, Ship ship, int index)
        {
            if (ship == null)
            {
                AppData.DrawTextLayout(g, LT("<0>", index), x + 10, y, 144, 12, Graphics.GetColorOfRGB(128, 128, 128), 12, 32);
                DrawStringR(g, "------", x + w - 10, y);
                y += 16;
                y += 16;
                DrawStringR(g, "------", x + w - 10, y);
                y += 16;
                y += 16;

                ++y;
            }
            else
            {
                // The row's ship sprite is looked up through GetPortShipResId, so sprite resources
                // are keyed by that mapping rather than by the ship type directly.
                ResourceManager res = apdat_.frmGame_.resShips_[apdat_.GetPortShipResId(ship.type_)];

                // Per-type sprite offsets indexed by ship.type_; nine entries, so type_ must be 0
                // to 8.
                int[][] addPos = {
                    new[] { 40, 56 },
                    new[] { 40, 56 },
                    new[] { 40, 56 },
                    new[] { 40, 56 },
                    new[] { 40, 63 },
                    new[] { 40, 56 },
                    new[] { 40, 61 },
                    new[] { 40, 55 },
                    new[] { 40, 57 }
                };

                // The ship sprite is blended with render mode 1 and then the mode is reset to
                // opaque before text is drawn over it.
                g.SetRenderMode(1, 0x40, 0xbf);
                res.seb[0].DrawFrame(g, x + addPos[ship.type_][0], y + addPos[ship.type_][1], res.img, 6, -1);
                g.SetRenderMode(0, 0xff, 0x00);

                g.SetColor(Graphics.GetColorOfRGB(0x3C, 0x64, 0xc8));
                g.DrawString("No" + index, x + 10, y);

                AppData.DrawTextLayout(g, ship.name_, x + 34, y, 80, 11, Graphics.GetColorOfRGB(0, 0, 0), 11, 32);
                apdat_.resCom_.seb[43].DrawFrame(g, x + w - 10 - 36 - 18, y - 2, apdat_.resCom_.img, ship.GetCategory(), -1);
                AppData.DrawTextLayout(g, ship.GetCategoryName(), x + w - 36 - 10, y, 41, 12, Graphics.GetColorOfRGB(255, 128, 0), 12, 32);

                y += 16;
                // GetCategory decides the middle lines. Category 0 adds nothing, category 1 shows
                // tour info, and category 2 shows HP and strength. The category icon and name
                // above use the same value.
                switch (ship.GetCategory())
                {
                    case 0:
                        break;
                    case 1:
                        AppData.DrawTextLayout(g, LT("观光地"), x + 10 + 12, y, 60, 12, Graphics.GetColorOfRGB(0x3C, 0x64, 0xc8), 12, 32);

                        // tourMode_ 0 means no current destination. An auto ship shows its
                        // scheduled country plus a label line; otherwise a dash placeholder is
                        // shown.
                        if (ship.tourMode_ == 0)
                        {
                            if (ship.auto_)
                            {
                                AppData.DrawTextLayout(g, apdat_.countries_[ship.autoCountry_].name_, x + w - 72 - 10, y, 72, 12, Graphics.GetColorOfRGB(0, 128, 0), 12, 36);
                                y += 16;
                                AppData.DrawTextLayout(g, LT("定期观光"), x + w - 96 - 10, y, 96, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 36);

                            }
                            else
                            {
                                g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                                DrawStringR(g, "--------", x + w - 10, y);
                                y += 16;
                            }
                        }
                        else
                        {
                            AppData.DrawTextLayout(g, apdat_.countries_[ship.tour_].name_, x + w - 72 - 10, y, 72, 12, Graphics.GetColorOfRGB(0, 128, 0), 12, 36);
                            y += 16;

                            if (ship.state_ == 6)
                            {
                                // Remaining stay uses ceiling division of visitLength_ by
                                // 86,400,000. A value of 1 shows 1, and 86,400,001 shows 2.
                                AppData.DrawTextLayout(g, LT("剩余停留时间 <0>周", (ship.visitLength_ + 1000 * 60 * 60 * 24 - 1) / (1000 * 60 * 60 * 24)), x + w - 180 - 10, y, 180, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 36);
                            }
                        }
                        break;
                    case 2:
                        // ＨＰ
                        g.SetColor(Graphics.GetColorOfRGB(0x3C, 0x64, 0xc8));
                        g.DrawString(LT("ＨＰ"), x + 10 + 12, y);
                        g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                        g.DrawString(ship.hp_ + "/" + ship.hpMax_, x + 10 + 40 + 12, y);
                        apdat_.resCom_.seb[44].Draw(g, x + w - 10 - 54, y + 1, apdat_.resCom_.img, -1);
                        // The HP bar width is on a 0 to 1000 scale; 30 of 60 HP gives 500, a half
                        // bar.
                        apdat_.DrawSeb(g, x + w - 10 - 54 + 2, y + 1 + 2, apdat_.resCom_.seb[45], apdat_.resCom_.img, 0, 1000 * ship.hp_ / ship.hpMax_, 1000);
                        y += 16;
                        // 強さ
                        AppData.DrawTextLayout(g, LT("强度"), x + 10 + 12, y, 48, 12, Graphics.GetColorOfRGB(0x3C, 0x64, 0xc8), 12, 32);

                        // One star icon is drawn per strength point, spaced 14 px apart.
                        for (int i = 0; i < ship.strength_; i++)
                        {
                            apdat_.resCom_.seb[41].Draw(g, x + 10 + 40 + 12 + i * 14, y - 2, apdat_.resCom_.img, -1);
                        }
                        break;
                }

                // 状態種類
                y += 16;
                AppData.DrawTextLayout(g, this.GetShipState(ship), x + w - 170 - 10, y, 170, 12, Graphics.GetColorOfRGB(0, 0, 255), 12, 36);
                y += 16;
                ++y;
            }

            g.SetColor(Graphics.GetColorOfRGB(0xC8, 0xC8, 0xFF));
            g.DrawLine(x, y, x + w - 5, y, 1f);

            y += 2;

            return y;
        }

        /// <summary>
        /// Builds the status caption by checking conditions in a fixed order, and the first match
        /// wins. The order is idle, at sea (state 0, shown as a battle when the enemy's battleShip_
        /// is this ship), staying abroad (state 6), the two terminal-move cases, then scheduled
        /// disposal. Anything left reads as working.
        /// </summary>
        public string GetShipState(Ship ship)
        {
            string str = LT("工作中");
            if (ship.IsIdle())
            {
                str = LT("待机中");
            }
            else if (ship.state_ == 0)
            {
                str = LT("航海中");

                if (ship.enemy_ != null && ship.enemy_.battleShip_ == ship)
                    str = LT("与<0>战斗中", ship.enemy_.name_);
            }
            else if (ship.state_ == 6)
            {
                str = LT("停留在<0>中", this.apdat_.countries_[ship.tour_].name_);
            }
            else if (ship.moveReadyTerminalType_ == 2)
            {
                if (ship.enemy_ == null)
                {
                    str = LT("回港中");
                }
                else
                {
                    str = LT("准备离港前往<0>", ship.enemy_.name_);
                }
            }
            else if (ship.moveReadyTerminalType_ == 1)
            {
                // tourMode_ 3 or 4 means coming back from the tour country; other modes mean
                // departing for it.
                if (ship.tourMode_ == 3 || ship.tourMode_ == 4)
                {
                    str = LT("从<0>回港中", this.apdat_.countries_[ship.tour_].name_);
                }
                else
                {
                    str = LT("准备离港前往<0>", this.apdat_.countries_[ship.tour_].name_);
                }
            }
            else if (ship.reservedDestory_)
            {
                str = LT("预计放弃");
            }

            return str;
        }

        /// <summary>
        /// Rebuilds commodityList_ from items that have been found, are type 2 and are not already
        /// in another commodity slot. Slots are counted by save_.ints[13]. Entry 0 is always -1 for
        /// an empty choice. Afterwards the scroll is reset and the first real entry is selected.
        /// </summary>
        private void UpdateCommodityList()
        {
            Vector v = new Vector();
            v.AddElement(new JInteger(-1));

            for (int i = 0; i < apdat_.items_.Length; ++i)
            {
                Item it = apdat_.items_[i];
                if (apdat_.findItems_[i] == false)
                    continue;
                if (it.type_ != 2)
                    continue;

                bool comm = true;
                for (int j = 0; j < apdat_.save_.ints[13] && comm; j++)
                {
                    // The slot being edited (commoditySlot_) is excluded from the check, so its
                    // current item can still be chosen again.
                    if (j != commoditySlot_ && apdat_.commoditySlot_[j][0] == i)
                        comm = false;
                }
                if (comm)
                    v.AddElement(new JInteger(i));
            }

            commodityList_ = apdat_.IntegerVectorToIntAry(v);

            // Bubble sort starting at index 1, so the -1 entry stays first. A pair swaps only when
            // its order breaks the active sort: demand and price sort high to low, and material id
            // sorts low to high.
            for (int i = 1; i < commodityList_.Length - 1; i++)
            {
                for (int j = commodityList_.Length - 1; j > i; j--)
                {
                    int before = commodityList_[j - 1];
                    int after = commodityList_[j];

                    if (commoditySort_ == CSORT_DEMAND && planPlantNowDemand_[apdat_.ConvItemIdToDemandId(after)] <= planPlantNowDemand_[apdat_.ConvItemIdToDemandId(before)])
                        continue;

                    if (commoditySort_ == CSORT_MATERIAL && apdat_.items_[after].mainMaterial_ >= apdat_.items_[before].mainMaterial_)
                        continue;

                    if (commoditySort_ == CSORT_PRICE && apdat_.items_[after].price_ <= apdat_.items_[before].price_)
                        continue;

                    int aftertemp = commodityList_[j];
                    commodityList_[j] = commodityList_[j - 1];
                    commodityList_[j - 1] = aftertemp;
                }
            }

            this.scrollValue_ = 0;
            this.select_ = 1;
        }

        /// <summary>
        /// Returns the enterprise index for a ship slot of country_. An empty slot gives 0, a cargo
        /// ship 1 plus its level and any other ship 4 plus its level. SetTouchValue uses the result
        /// to index apdat_.enterprise_.
        /// </summary>
        public int GetEnterprise(int slot)
        {
            Ship ship = country_.shipSlot_[slot];
            if (ship == null)
                return 0;

            if (ship.IsCargoShip())
                return 1 + country_.enterpriseLevel_[slot];
            else
                return 4 + country_.enterpriseLevel_[slot];
        }

        /// <summary>
        /// Draws a terminal's chip grid at (x, y) using an isometric layout. Column l2 moves 30 px
        /// right and 15 px down, and row h2 moves 30 px left and 15 px down. Chip (0, 0) lands at
        /// (x + 30, y - 15). Chips whose model id is 0 are skipped.
        /// </summary>
        public void DrawTerminal(Graphics g, TerminalData terminal, int x, int y)
        {
            MapChip[][] chips = apdat_.terminalChips_[terminal.id_];

            // 端子の描画
            for (int h2 = 0; h2 < chips.Length; h2++)
            {
                for (int l2 = 0; l2 < chips[h2].Length; l2++)
                {
                    MapChip chip = chips[h2][l2];
                    ChipModel mod = chip.GetModel();
                    if (mod.id_ == 0)
                        continue;
                    else
                        apdat_.frmGame_.resChip_.seb[mod.sebId_].DrawFrame(g, x + l2 * 15 * 2 - (h2 - 1) * 15 * 2, y + (h2 - 1) * 15 + l2 * 15, apdat_.frmGame_.resChip_.img, chip.GetFrame(), mod.backLayer_);
                }
            }
        }

        /// <summary>
        /// Draws value right-aligned at right. When active, the idle style gets a fixed 22x14
        /// highlight. Input mode gets a narrower box with two arrow touch areas (id 18, values 16
        /// and 18). The margins widen each arrow's hit area outward by 25 px.
        /// </summary>
        public void DrawInputValue(Graphics g, int right, int top, int value, bool inputMode, bool active, int color)
        {
            g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
            if (active)
            {
                if (!inputMode)
                {
                    g.FillRect(right - 20 - 1, top - 1, 22, 14);
                }
                else
                {
                    g.SetColor(Graphics.GetColorOfRGB(175, 175, 255));
                    g.FillRect(right - 18 - 1, top, 20, 12);
                    surface.GameView.AddTouch(g, 18, right - 30, top + 4, apdat_.resCom_.seb[9], 3, 16, TouchOption.Create().Margin(25, -5, -5, -5));

                    surface.GameView.AddTouch(g, 18, right + 3, top + 4, apdat_.resCom_.seb[9], 1, 18, TouchOption.Create().Margin(-5, 25, -5, -5));
                }
            }

            g.SetColor(color);
            DrawStringR(g, JString.ValueOf(value), right, top);
        }

        /// <summary>
        /// Same as the overload above, but the input box width follows fig: fig * 6 + 2 px, so 4
        /// digits give 26 px. The arrows sit farther out to match.
        /// </summary>
        public void DrawInputValue(Graphics g, int right, int top, int value, bool inputMode, bool active, int color, int fig)
        {
            g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
            if (active)
            {
                if (!inputMode)
                {
                    g.FillRect(right - 20 - 1, top - 1, 22, 14);
                }
                else
                {
                    g.SetColor(Graphics.GetColorOfRGB(175, 175, 255));
                    g.FillRect(right - fig * 6 - 1, top, fig * 6 + 2, 12);
                    surface.GameView.AddTouch(g, 18, right - 36, top + 4, apdat_.resCom_.seb[9], 3, 16, TouchOption.Create().Margin(25, -5, -5, -5));
                    surface.GameView.AddTouch(g, 18, right + 6, top + 4, apdat_.resCom_.seb[9], 1, 18, TouchOption.Create().Margin(-5, 25, -5, -5));
                }
            }

            g.SetColor(color);
            DrawStringR(g, JString.ValueOf(value), right, top);
        }

        /// <summary>
        /// 売り場の影響も考慮した輸送数。
        /// </summary>
        public int GetTransportMaterialNum(int materialId)
        {
            // The total is the supplier country's purchase count, plus stock on cargo ships homed
            // in that country, plus stock carried by every port worker.
            Country material_country = apdat_.countries_[apdat_.materialCountry_[materialId]];
            int total = material_country.purchaseNums_[materialId];

            for (int i = 0; i < this.apdat_.ships_.Size(); i++)
            {
                var s = (Ship)this.apdat_.ships_.ElementAt(i);

                if (s.IsCargoShip() && s.homeCountry_ == material_country.id_)
                    total += s.stocks_[materialId];
            }

            for (int i = 0; i < this.apdat_.port_.workers_.Size(); i++)
            {
                var w = (Worker)this.apdat_.port_.workers_.ElementAt(i);

                total += w.stocks_[materialId];
            }

            return total;
        }

        /// <summary>
        /// Stores the text anchor used later for text drawing.
        /// </summary>
        private void SetTextPos(int x, int y)
        {
            text_x_ = x;
            text_y_ = y;
        }

        /// <summary>
        /// Only TYPE_MATERIAL has an effect: it starts the form already inside the menu with the
        /// first row selected. Other types are ignored.
        /// </summary>
        public void SetType(int type)
        {
            switch (type)
            {
                case TYPE_MATERIAL:
                    inMaterial_ = true;
                    this.select_ = 0;
                    this.menuIn_ = true;
                    break;
            }
        }

        /// <summary>
        /// Keeps only the high 16 bits, the category, so (2 &lt;&lt; 16) | 3 reads as 2 &lt;&lt;
        /// 16. Categories 12 and 13 both report menuInSelect_, and unknown categories go to the
        /// base class.
        /// </summary>
        public override int GetTouchValue(int type, int index)
        {
            type &= 0xFFFF << 16;

            switch (type)
            {
                case (2 << 16):
                    return select_;
                case (4 << 16):
                    return scrollValue_;
                case (5 << 16):
                    return buildCategory_;
                case (12 << 16):
                    return this.menuInSelect_;
                case (13 << 16):
                    return this.menuInSelect_;
            }

            return base.GetTouchValue(type, index);
        }

        public override void SetTouchValue(int type, int value)
        {
            type &= 0xFFFF << 16;

            switch (type)
            {
                // Category 2 always leaves an open main-menu entry. Its value then means a
                // category for the upkeep list (scroll and selection reset), a ship slot for the
                // trade form (whose enterprise text is loaded), or a row index otherwise.
                case (2 << 16):
                    {
                        if (this.type_ == TYPE_MAIN_MENU)
                            this.menuIn_ = false;

                        if (this.type_ == TYPE_UPKEEP_LIST)
                        {
                            upkeepCategory_ = value;
                            scrollValue_ = 0;
                            this.select_ = 0;
                        }
                        else if (this.type_ == TYPE_TRADE)
                        {
                            select_ = value;
                            int ena = this.GetEnterprise(select_);

                            textLay_.SetText(this.apdat_.enterprise_[ena].explain_);
                            textLay_.Flush();
                        }
                        else
                        {
                            select_ = value;
                        }

                        break;
                    }
                case (4 << 16):
                    scrollValue_ = value;
                    break;
                case (5 << 16):
                    buildCategory_ = value;
                    break;
                // Category 12 opens the menu entry and swaps the soft labels. The left label is
                // AppData.softLabels_[23] and the right one comes from the form type's row in
                // softLabels_.
                case (12 << 16):
                    this.menuInSelect_ = value;
                    this.menuIn_ = true;
                    int[] softLine = softLabels_[type_];
                    base.SetSoftLabel(AppData.softLabels_[23], AppData.softLabels_[softLine[1]], null, null);
                    break;
                // Category 13 records the choice and sets menuPlantFlg_ without setting menuIn_.
                case (13 << 16):
                    this.menuInSelect_ = value;
                    this.menuPlantFlg_ = true;
                    break;
                default:
                    base.SetTouchValue(type, value);
                    break;
            }
        }

        /// <summary>
        /// Component 17 goes to camera handling for every form type. The build list also handles
        /// category tabs (component 3) and arrow taps (component 18). It returns false when it
        /// handled the touch and true to let other handling continue.
        /// </summary>
        public override bool OnTouchEvent(TouchEvent e)
        {
            TouchComponent com = e.component;

            if (e.component.id == 17)
            {
                OnTouchCamera(e.type, e.component.value, e);
            }

            if (type_ == TYPE_BUILD_SELECT)
            {
                bool ret = true;
                int add = 0;
                switch (com.id)
                {
                    case 3:
                        if ((com.value & 0xFFFF << 16) == (5 << 16))
                        {
                            if (e.type == 1 || e.type == 2)
                            {
                                // Touch type 1 or 2 on a tab gives the offset from the current
                                // category, so tapping tab 4 while on tab 1 moves by 3.
                                add = (com.value & 0xFFFF) - buildCategory_;
                            }
                            ret = false;
                        }
                        break;
                    case 18:
                        if (e.type == 5)
                        {
                            // On release (type 5), value 16 is the left arrow: its effect slides
                            // left and the category steps back one. Any other value steps forward.
                            surface.TouchEffect eff = view_.AddEffect(0, com.paintX, com.paintY, (com.value == 16) ? 2 : 3, com);
                            if (com.value == 16)
                            {
                                eff.vx_ = -10f;
                                add = -1;
                            }
                            else
                            {
                                eff.vx_ = 10f;
                                add = 1;
                            }
                            ret = false;
                        }
                        break;
                }
                if (add != 0)
                {
                    // Adding BCATEGORY_END before the modulo keeps the result non-negative, so
                    // stepping back from 0 wraps to BCATEGORY_END - 1.
                    buildCategory_ = (buildCategory_ + add + BCATEGORY_END) % BCATEGORY_END;
                    // The list shows two entries per scroll row. Five entries give (5 + 1) / 2 - 1
                    // = 2 as the last row index.
                    scrollMaximum_ = (buildList_[buildCategory_].Length + 1) / 2 - 1;
                    scrollValue_ = 0;
                    this.select_ = 0;
                    TouchComponent com2 = view_.GetComponent(3, 5 << 16 | buildCategory_);
                    if (com2 != null)
                    {
                        view_.AddEffect(1, com2.paintX, com2.paintY, -1, com2);
                    }
                }

                return ret;
            }

            return true;
        }

        // カメラ操作系
        public void OnTouchCamera(int type, int v, TouchEvent e)
        {
            switch (type)
            {
                case 0:
                    // Only enemy selection reacts. It moves the map cursor to the touch point,
                    // runs one map-mode frame and then simulates key 1048576, the same code
                    // FrameMenu treats as confirm.
                    if (this.type_ == TYPE_ENEMY_SELECT)
                    {
                        this.apdat_.mapModeCursorX_ = e.x;
                        this.apdat_.mapModeCursorY_ = e.y;
                        this.apdat_.FrameMapMode(false);
                        canvas_.KeyClick(1048576);
                    }
                    break;
            }
        }

        /// <summary>
        /// Pops every sub-form that IsMenu accepts and leaves other forms in place; it always
        /// returns true.
        /// </summary>
        public bool RemoveAllMenuForms()
        {
            FormManager fm = FormManager.GetInstance();
            int end = fm.GetFormsNum();
            // Iterating from the top down keeps lower indices valid as Pop removes forms from the
            // stack.
            for (int i = end - 1; i >= 0; --i)
            {
                FormBase fb = fm.GetForm(i);
                if ((fb is SubForm) == false)
                    continue;

                SubForm sf = (SubForm)fb;
                if (sf.IsMenu())
                {
                    fm.Pop(sf);
                }
            }
            return true;
        }
    }
}
