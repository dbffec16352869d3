using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity;
using kairo.unity.io;
using kairo.unity.type;
using kairo.unity.ui;
using kairo.unity.util;
using main;

namespace form
{
    /// <summary>
    /// サブフォームクラス。
    /// ビルドメニューやトークフォームなど、メイン画面の上に表示されるフォームです。
    /// </summary>
    public partial class SubForm : MyFormBase
    {
        private AppData apdat_;
        private Canvas canvas_;
        private FormManager formMan_;
        private string[] tmp_texts;

        //talk type
        /// <summary>
        /// タイプ：トークフォーム。
        /// </summary>
        public const int TYPE_TALK = 0;
        /// <summary>
        /// タイプ：ダイアログフォーム。
        /// </summary>
        public const int TYPE_DIALOG = 1;
        /// <summary>
        /// タイプ：メインメニューフォーム。
        /// </summary>
        public const int TYPE_MAIN_MENU = 2;
        /// <summary>
        /// タイプ：システムメニューフォーム。
        /// </summary>
        public const int TYPE_SYSTEM_MENU = 3;
        /// <summary>
        /// タイプ：マップメニューフォーム。
        /// </summary>
        public const int TYPE_MAP_MENU = 4;
        /// <summary>
        /// タイプ：船情報フォーム。
        /// </summary>
        public const int TYPE_SHIP_MENU = 5;
        /// <summary>
        /// タイプ：建設フォーム。
        /// </summary>
        public const int TYPE_BUILD_SELECT = 6;
        /// <summary>
        /// タイプ：購入フォーム。
        /// </summary>
        public const int TYPE_BUY_MATERIAL = 7;
        /// <summary>
        /// タイプ：売却フォーム。
        /// </summary>
        public const int TYPE_SALE_MATERIAL = 8;
        /// <summary>
        /// タイプ：イベントフォーム。
        /// </summary>
        public const int TYPE_EVENT = 9;
        /// <summary>
        /// タイプ：所有船選択フォーム。
        /// </summary>
        public const int TYPE_SHIP_SELECT = 10;
        /// <summary>
        /// タイプ：船購入フォーム。
        /// </summary>
        public const int TYPE_BUY_SHIP = 11;
        /// <summary>
        /// タイプ：維持費フォーム。
        /// </summary>
        public const int TYPE_UPKEEP_LIST = 12;
        /// <summary>
        /// タイプ：在庫フォーム。
        /// </summary>
        public const int TYPE_STOCK_LIST = 13;
        /// <summary>
        /// タイプ：コンフィグフォーム。
        /// </summary>
        public const int TYPE_CONFIG = 14;
        /// <summary>
        /// タイプ：マニュアルフォーム。
        /// </summary>
        public const int TYPE_MANUAL = 15;
        /// <summary>
        /// タイプ：ビルド情報フォーム。
        /// </summary>
        public const int TYPE_BUILD_INFO = 16;
        /// <summary>
        /// タイプ：セーブフォーム。
        /// </summary>
        public const int TYPE_SAVE = 17;
        /// <summary>
        /// タイプ：ニュースフォーム。
        /// </summary>
        public const int TYPE_NEWS = 18;
        /// <summary>
        /// タイプ：マテリアルフォーム。
        /// </summary>
        public const int TYPE_MATERIAL = 19;
        /// <summary>
        /// タイプ：ウエイトフォーム。
        /// </summary>
        public const int TYPE_WAIT = 20;
        /// <summary>
        /// タイプ：クリアポイントフォーム。
        /// </summary>
        public const int TYPE_CLEARPOINT = 21;
        /// <summary>
        /// タイプ：エンディングフォーム。
        /// </summary>
        public const int TYPE_ENDING = 22;
        /// <summary>
        /// タイプ：マーク無しMyメニューダイアログフォーム。
        /// </summary>
        public const int TYPE_NO_MYMENU = 23;
        /// <summary>
        /// タイプ：輸入品目選択フォーム。
        /// </summary>
        public const int TYPE_COMMODITY_SELECT = 24;
        /// <summary>
        /// タイプ：周遊選択フォーム。
        /// </summary>
        public const int TYPE_TOUR_SELECT = 25;
        /// <summary>
        /// タイプ：研究選択フォーム。
        /// </summary>
        public const int TYPE_RESEARCH_SELECT = 26;
        /// <summary>
        /// タイプ：輸入枠選択フォーム。
        /// </summary>
        public const int TYPE_SHIP_SLOT = 27;
        /// <summary>
        /// タイプ：港情報フォーム。
        /// </summary>
        public const int TYPE_PORT_INFO = 28;
        /// <summary>
        /// タイプ：貿易選択フォーム。
        /// </summary>
        public const int TYPE_TRADE = 29;
        /// <summary>
        /// タイプ：事業フォーム。
        /// </summary>
        public const int TYPE_ENTERPRISE = 30;
        /// <summary>
        /// タイプ：船フォーム。
        /// </summary>
        public const int TYPE_SHIP = 31;
        /// <summary>
        /// タイプ：敵選択フォーム。
        /// </summary>
        public const int TYPE_ENEMY_SELECT = 32;
        /// <summary>
        /// タイプ：セーブメニューフォーム。
        /// </summary>
        public const int TYPE_SAVE_MENU = 33;
        /// <summary>
        /// タイプ：港メニューフォーム。
        /// </summary>
        public const int TYPE_PORT_MENU = 34;
        /// <summary>
        /// タイプ：自動輸入フォーム。
        /// </summary>
        public const int TYPE_AUTO_IMPORT = 35;
        /// <summary>
        /// タイプ：自動周遊フォーム。
        /// </summary>
        public const int TYPE_AUTO_TOUR = 36;

        /// <summary>
        /// サブフォームのタイプ指定フィールドです。
        /// </summary>
        public int type_;
        
        // menu type
        /// <summary>
        /// メニュー：設備アイコンの番号。
        /// </summary>
        private const int MENU_BUILD = 0;
        /// <summary>
        /// メニュー：船アイコンの番号。
        /// </summary>
        private const int MENU_SHIP = 1;
        /// <summary>
        /// メニュー：国情報アイコンの番号。
        /// </summary>
        private const int MENU_COUNTRY = 2;
        /// <summary>
        /// メニュー：スパナアイコンの番号。
        /// </summary>
        private const int MENU_SYSTEM = 3;
        /// <summary>
        /// メニュー：セーブアイコンの番号。
        /// </summary>
        private const int MENU_SAVE = 4;
        /// <summary>
        /// メニュー：コンフィグアイコンの番号。
        /// </summary>
        private const int MENU_CONFIG = 5;
        /// <summary>
        /// メニュー：チュートリアルアイコンの番号。
        /// </summary>
        private const int MENU_TUTORIAL = 6;
        /// <summary>
        /// メニュー：ランキングアイコンの番号。
        /// </summary>
        private const int MENU_RANKING = 7;
        /// <summary>
        /// メニュー：タイトルへアイコンの番号。
        /// </summary>
        private const int MENU_EXIT = 8;
        /// <summary>
        /// メニュー：プラントアイコンの番号。
        /// </summary>
        private const int MENU_PLANT = 9;
        /// <summary>
        /// メニュー：研究アイコンの番号。
        /// </summary>
        private const int MENU_RESEARCH = 10;
        /// <summary>
        /// メニュー：周遊アイコンの番号。
        /// </summary>
        private const int MENU_TOUR = 11;
        /// <summary>
        /// メニュー：軍事アイコンの番号。
        /// </summary>
        private const int MENU_BATTLE = 12;
        /// <summary>
        /// メニュー：解体アイコンの番号。
        /// </summary>
        private const int MENU_DESTROY = 13;
        /// <summary>
        /// メニュー：資材アイコンの番号。
        /// </summary>
        private const int MENU_MATERIAL = 14;
        /// <summary>
        /// メニュー：港アイコンの番号。
        /// </summary>
        private const int MENU_PORT = 15;
        /// <summary>
        /// メニュー：貿易アイコンの番号。
        /// </summary>
        private const int MENU_TRADE = 16;
        /// <summary>
        /// メニュー：輸入アイコンの番号。
        /// </summary>
        private const int MENU_IMPORT = 17;
        /// <summary>
        /// メニュー：続きからアイコン。
        /// </summary>
        private const int MENU_CONTINUE = 18;
        /// <summary>
        /// メニュー：最初からアイコン。
        /// </summary>
        private const int MENU_NEWGAME = 19;
        /// <summary>
        /// メニュー：消アイコン。
        /// </summary>
        private const int MENU_DELETE = 20;
        /// <summary>
        /// メニュー：情報アイコン。
        /// </summary>
        private const int MENU_INFO = 21;
        /// <summary>
        /// メニューの状態：アイコンが選択不能な状態。
        /// </summary>
        private const int MENUSTATE_DISABLE = 0;
        /// <summary>
        /// メニューの状態：アイコンが選択可能な状態。
        /// </summary>
        private const int MENUSTATE_ENABLE = 1;
        
        /// <summary>
        /// ビルドフォームのカテゴリ：施設カテゴリ。
        /// </summary>
        private const int BCATEGORY_FACILITY = 0;
        /// <summary>
        /// ビルドフォームのカテゴリ：ターミナルカテゴリ。
        /// </summary>
        private const int BCATEGORY_TERMINAL = 1;
        /// <summary>
        /// ビルドフォームのカテゴリ：最終要素番号。
        /// </summary>
        private const int BCATEGORY_END = 2;

        /// <summary>
        /// 建設フォーム：ビルドカテゴリ。
        /// </summary>
        private int buildCategory_;
        /// <summary>
        /// 建設フォーム：建設可能リスト。
        /// </summary>
        private int[][][] buildList_;
        /// <summary>
        /// 建設フォーム：売厄可能な船のリストです。
        /// </summary>
        private int[] sellShips_;
        /// <summary>
        /// スクロールの最大値です。
        /// </summary>
        private int scrollMaximum_;
        /// <summary>
        /// スクロールの現在値です。
        /// </summary>
        private int scrollValue_;
        /// <summary>
        /// 時間経過でフォームが非表示になるか決めるフィールドです。
        /// </summary>
        public bool untilActiveHide_;
        
        /// <summary>
        /// ユーザーが選択した行数。
        /// ボタンを押した時点での選択行数で、この値がメインに渡されます。
        /// </summary>
        private int select_;
        /// <summary>
        /// フォームの表示座標（X座標）値。
        /// </summary>
        private int x_;
        /// <summary>
        /// フォームの表示座標（Y座標）値。
        /// </summary>
        private int y_;
        /// <summary>
        /// フォームのアニメーションに使用するカウンタ１。
        /// </summary>
        private int frame_;
        /// <summary>
        /// フォームのアニメーションに使用するカウンタ２。
        /// </summary>
        private int frame2_;
        
        /// <summary>
        /// 表示するデータなどの名前。
        /// </summary>
        private string name_;
        /// <summary>
        /// フォームのテキスト表示クラス。
        /// </summary>
        private TextLayout textLay_;
        /// <summary>
        /// フォームのテキスト表示位置のX座標値。
        /// </summary>
        private int text_x_;
        /// <summary>
        /// フォームのテキスト表示位置のY座標値。
        /// </summary>
        private int text_y_;
        
        /// <summary>
        /// メニューアイコンアニメーション用データ。
        /// </summary>
        private int[][] menus_;
        /// <summary>
        /// 国情報フォーム：表示する国の情報。
        /// </summary>
        public game.Country country_;
        /// <summary>
        /// ステータス/戦闘設定フォーム：表示する船の情報。
        /// </summary>
        public game.Ship ship_;

        /// <summary>
        /// ユーザーが選択できるボタンのリスト。
        /// </summary>
        private string[] selectButtons_;
        /// <summary>
        /// 船選択フォーム：船のリスト。
        /// </summary>
        private int[] shipList_;
        /// <summary>
        /// 情報フォーム：表示する設備の情報。
        /// </summary>
        private game.Item item_;
        /// <summary>
        /// 数値指定型ボタン選択用のフィールド。
        /// </summary>
        public int value1_;
        /// <summary>
        /// 設備情報表示用のフィールド。
        /// </summary>
        public int showNum_;
        /// <summary>
        /// 購入売却フォーム：選択しているのが所持資材リストか否か。
        /// </summary>
        private bool inMaterial_;
        
        /// <summary>
        /// 表示するテキスト１。
        /// </summary>   
        public string text_;
        /// <summary>
        /// 表示用テキスト（配列形式）。
        /// </summary>
        private string[] textAry_;
        /// <summary>
        /// フォーム内で表示する人物画像用フィールド。
        /// </summary>
        public int humanCharaIndex_;
        /// <summary>
        /// 次に表示すべきテキスト行を表すインデックス値。
        /// </summary>
        private int textIdx_;
        /// <summary>
        /// トーク内で使用している引数。
        /// </summary>
        private string talkArg_;
        /// <summary>
        /// トークで出力されている次のトーク番号。
        /// </summary>
        private int nextIndex_;
        /// <summary>
        /// ページ数。
        /// </summary>
        private int pagesNum_;
        /// <summary>
        /// ページめくりで表示しているページ番号。
        /// </summary>
        private int page_;
        /// <summary>
        /// トークフォーム、表示しているキャラのリソースIDを格納する。
        /// </summary>
        private int humanResId_;
        /// <summary>
        /// ダイアログフォーム。
        /// </summary>
        private SubForm dialog_;

        //stock type
        /// <summary>
        /// 在庫フォームの表示行数。
        /// </summary>
        private const int SHOW_STOCK_H = 3;

        //upkeep type
        /// <summary>
        /// 維持費フォームの表示行数。
        /// </summary>
        private const int SHOW_UPKEEP_H = 6;

        //commodity type
        /// <summary>
        /// 輸入品フォームの表示行数の最大値。
        /// </summary>
        private const int SHOW_COMMODITY_H = 5;

        //research type
        /// <summary>
        /// 研究フォームの表示行数の最大値。
        /// </summary>
        private const int SHOW_RESEARCH_H = 4;
        /// <summary>
        /// プラント一覧フォーム：プラントリスト。
        /// </summary>
        private int[] planPlantList_;
        /// <summary>
        /// プラント一覧フォーム：プラントの平均需要量リスト。
        /// </summary>
        private Vector planPlantAvgDemand_;
        /// <summary>
        /// プラント一覧フォーム：プラントの現在の需要量リスト。
        /// </summary>
        private int[] planPlantNowDemand_;
        /// <summary>
        /// プラント一覧フォーム：プラントの維持費合計。
        /// </summary>
        private int planTotalUpkeep_;
        /// <summary>
        /// プラント一覧：素材の港にある在庫量。
        /// </summary>
        private int[] planPortMaterials_;
        /// <summary>
        /// プラント一覧フォーム：素材の国内の在庫量。
        /// </summary>
        private int[] planCountryMaterials_;
     
        //event type
        /// <summary>
        /// イベントID HAPPY。
        /// ※<b>不明</b>
        /// </summary>
        public const int EVENT_HAPPY = 0;
        /// <summary>
        /// イベントID。
        /// ※<b>不明</b>
        /// </summary>
        public const int EVENT_UNHAPPY = 1;
        /// <summary>
        /// イベントID。
        /// ※<b>不明</b>
        /// </summary>
        public const int EVENT_END = 2;

        /// <summary>
        /// イベントフォーム：コメントを取得するリソースのID。
        /// </summary>
        private int[] eventIds_;
        /// <summary>
        /// イベントフォーム：イベント中の画像効果をあらわすフィールド。
        /// </summary>
        private int[] eventAnim_;
        /// <summary>
        /// イベントフォーム：表示するコメント。行ごとに格納されています。
        /// 0行目：始まるとき。1行目：亡くなったとき。2行目：終了したとき。
        /// </summary>
        private string[][] eventTexts_;
        /// <summary>
        /// イベントフォーム：鳴らすSE。
        /// </summary>
        private int se_;
        /// <summary>
        /// 背景のアニメーション定数：背景１が暗くなる。
        /// </summary>
        private const int RESHAPPY_SEB_BG = 0;
        /// <summary>
        /// 背景のアニメーション定数：背景２が表示される。
        /// </summary>
        private const int RESHAPPY_SEB_CHARA = 1;
        /// <summary>
        /// 背景のアニメーション定数：チンパン君が大きくなる。
        /// </summary>
        private const int RESHAPPY_SEB_CHIMPAN = 2;
        /// <summary>
        /// 背景のアニメーション定数：労働者が跳ねる。
        /// </summary>
        private const int RESHAPPY_SEB_WORKER = 3;
        /// <summary>
        /// 背景リソース管理クラス‘ResourceManager’の配列。
        /// </summary>
        private ResourceManager[] resEvents_;
        /// <summary>
        /// 在庫を格納する配列。メインと使っている配列は同一物。
        /// </summary>
        public int[] stocks_;
        /// <summary>
        /// コストが大丈夫かの判定用配列の参照。
        /// </summary>
        private int[] stockList_;
        /// <summary>
        /// 在庫一覧に表示する物の個数の配列。
        /// </summary>
        private int[] stockNum_;

        //upkeep type
        private const int UPKEEP_FACILITY = 0;
        private const int UPKEEP_SHIP = 1;
        private const int UPKEEP_END = 2;
        private int[][] upkeepList_;
        private int[] upkeepCost_;
        private int upkeepCategory_;

        //build detail type
        public game.MapChip build_;
        public int buildFrame_;
		public int workerFrame_;
        public string[] nolinkedStore_;

        //save type
        private int saveState_;
        private const int NEWS_LINES = 6;

        //news type
        private int[] importMaterialMax_;
        private int selectMaterial_;

        //material type		
        private int[] materialList_;
        //ending type
        private const int POINT_MONEY = 0;
        private const int POINT_OPEN_COUNTRY = 1;
        private const int POINT_DEFEAT_ENEMY = 2;
        private const int POINT_CUSTOMERS = 3;
        private const int POINT_TOTAL1 = 4;
        private const int POINT_COMMODITYS = 5;
        private const int POINT_RESEARCH = 6;
        private const int POINT_TOTAL2 = 7;
        private const int POINT_END = 8;
        private string[] edItems_;
        private long[] edPoints_;
        private long[] edEffectPoints_;

        /// <summary>
        /// メインフォームに返す値１。
        /// </summary>
        public int result_;

        //port type
        private bool menuIn_;
        private int menuInSelect_;
        private bool menuPlantFlg_;

        //commodity select type
        private const int CSORT_DEMAND = 0;
        private const int CSORT_MATERIAL = 1;
        private const int CSORT_PRICE = 2;
        private const int CSORT_END = 3;
        private int commoditySlot_;
        private int commoditySort_;
        private int[] commodityList_;

        //tour select type
        private int[] tourList_;

        //research select type
        private int[] researchList_;

        //enterprise type
        private int[] enterpriseList_;

        //ship type
        private bool inputMode_;
        private int inputFig_;
        public long touchInvalidTime_;
        public int wait_;

        //auto import
        public int autoImport_;
        public int autoImportMin_;
        public int autoImportNum_;

        // auto tour
        public bool autoTour_;
        public int autoCountry_;


        /// <summary>
        /// Shared by all SubForm instances, not set per form.
        /// </summary>
        public static Rect MainMenuRect;

        /// <summary>
        /// Not const, unlike the other row-count limits, so it can differ per instance.
        /// </summary>
        private int SHOW_SHIP_H = 2;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public SubForm() : base(4)
		{
			// Forms start out hiding when they become inactive. Set untilActiveHide_ to false to
			// keep one shown.
			untilActiveHide_ = true;
		}

		/// <summary>
		/// コンストラクタ。
		/// サブフォームを作成します。
		/// </summary>
		/// <param name='type'>表示するメインフォームの番号。</param>
		public SubForm(int type) : base(4)
		{
			type_ = type;
			select_ = 0;
			untilActiveHide_ = true;
		}

		/// <summary>
		/// コンストラクタ。
		/// サブフォームを作成します。
		/// </summary>
		/// <param name='type'>表示するメインフォームの番号。</param>
		/// <param name='x'>フォームの座標値X。</param>
		/// <param name='y'>フォームの座標値Y。</param>
		public SubForm(int type, int x, int y) : base(4)
		{
			type_ = type;
			x_ = x;
			y_ = y;
			select_ = 0;
			untilActiveHide_ = true;
		}

        public override string ToString()
        {
            // The type code is included so that log output can tell forms apart.
            return "SubForm:" + type_;
        }

		/// <summary>
		/// ダイアログフォーム作成メソッド。
		/// </summary>
		/// <param name='text'>コメント。</param>
		/// <param name='buttons'>選択肢。</param>
		public void InitDialog(string text, string buttons)
		{
			x_ = 0;
			y_ = 0;
			select_ = 0;

			textLay_ = new TextLayout();
			SetTextPos(33, 105);

			// 行をまたがないのでサイズを絞る
			textLay_.SetSize(173f, 38f);
			textLay_.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			textLay_.SetLineSpace(6);

			// １行の場合は行数分表示座標をずらす
			if ((text.IndexOf("<br>") == -1) && (text.IndexOf("\n") == -1))
			{
				text_y_ += 9;
			}

			// ボタン表示にあわせてセンタリングする
			textLay_.SetText("<po=c>" + text);
			// Flush is called before the button list is built, so the text is laid out when the
			// dialog first shows.
			textLay_.Flush();

			// An empty button string is replaced by one localized acknowledge button, so a dialog
			// always has at least one choice.
			if (StringEx.Length(buttons) == 0)
			{
				buttons = LT("了解");
			}

			// Buttons are separated by tabs. Their order is the order of the select_ values that
			// are handed back.
			selectButtons_ = StringUtil.Split(buttons, "\t");
		}

        /// <summary>
        /// ダイアログフォーム作成メソッド。
        /// </summary>
        /// <param name='text'>コメント。</param>
        /// <param name='buttons'>ボタンの選択肢。</param>
        /// <returns>InitDialogメソッドで出力した結果。</returns>
        public static SubForm MakeDialog(string text, string buttons)
        {
            // The parameterless constructor leaves select_ at its default, 0. InitDialog then sets
            // it to 0 explicitly.
            SubForm form = new SubForm();
            form.type_ = TYPE_DIALOG;
            form.InitDialog(text, buttons);
            return form;
        }

        /// <summary>
        /// ダイアログフォーム作成メソッド。
        /// </summary>
        /// <param name='text'>コメント。</param>
        public static SubForm MakeDialog(string text)
        {
            SubForm form = MakeDialog(text, string.Empty);
            return form;
        }

        /// <summary>
        /// ダイアログフォーム作成メソッド。
        /// </summary>
        /// <param name='text'>コメント。</param>
        /// <param name='buttons'>選択肢。</param>
        /// <param name='defaultSelect'>選択初期位置。</param>
        public static SubForm MakeDialog(string text, string buttons, int defaultSelect)
        {
            SubForm form = MakeDialog(text, buttons);
            // defaultSelect is not checked against the number of buttons, so callers must pass a
            // valid index.
            form.select_ = defaultSelect;
            return form;
        }


        public static SubForm MakeNoMymenu(string text)
        {
            // Two localized buttons, yes and no, so select_ 0 means the first and 1 the second.
            // The type is then switched after InitDialog has run.
            SubForm form = MakeDialog(text, LT("是\t否"));
            form.type_ = TYPE_NO_MYMENU;
            return form;
        } 

        /// <summary>
        /// トークフォーム作成メソッド。
        /// </summary>
        /// <param name='msgId'>トーク番号。</param>
        /// <param name='arg'>引数。</param>
        public static SubForm MakeTalkForm(int msgId, string arg)
        {
            AppData apdat = AppData.GetInstance();

            string[] args = StringUtil.Split(arg, "\t");
            // msgId must be a valid index into TALK_MESSAGE. The message keeps any "<n>"
            // placeholder that has no matching argument.
            string message = AppData.TALK_MESSAGE[msgId];
            for (int i = 0; i < args.Length; i++)
            {
                message = StringUtil.Replace(
                    message, "<" + i + ">", args[i]
                );
            }
            // After substitution, field 0 is the character number and each later tab-separated
            // field is one page of text. A message with no tab gives an empty textAry_, and the
            // SetText call below then throws.
            string[] data = StringUtil.Split(message, "\t");

            // ParseInt fails on a non-numeric first field, and the lookup throws if the number is
            // outside characters_.
            game.Character chara = apdat.characters_[JInteger.ParseInt(data[0])];

            SubForm form = new SubForm();

            form.type_ = TYPE_TALK;
            form.x_ = 0;
            form.y_ = 0;
            form.select_ = 0;

            form.name_ = chara.name_;
            form.humanResId_ = chara.resourceId_;
            // The character field is dropped, so page i of the talk is data[i + 1].
            form.textAry_ = new string[data.Length - 1];
            JSystem.Arraycopy(data, 1, form.textAry_, 0, data.Length - 1);
            form.textIdx_ = 0;

            form.textLay_ = new TextLayout();
            form.SetTextPos(31, 90);

            // 夜語り用に行をまたがないでサイズを絞る
            form.textLay_.SetSize(182f, 60f);
            // A speed of 3000 makes the text show almost at once instead of scrolling.
            form.textLay_.SetSpeed(3000); // 高速スクロール
            form.textLay_.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
            form.textLay_.SetLineSpace(4);

            form.textLay_.SetText(form.textAry_[form.textIdx_]);

            return form;
        }

        /// <summary>
        /// トークフォーム作成メソッド。
        /// </summary>
        /// <param name='characterIndex'>キャラクター番号。</param>
        /// <param name='text'>コメント。</param>
        /// <param name='arg'>引数。</param>
        public static SubForm MakeTalkForm(
            int characterIndex, string text, string arg
        )
        {
            AppData apdat = AppData.GetInstance();
            // A null arg leaves the text as it is. talkArg_ is stored either way, including null.
            if (arg != null)
            {
                text = StringUtil.Replace(text, arg);
            }

            SubForm form = new SubForm();

            form.talkArg_ = arg;
            form.type_ = TYPE_TALK;
            form.x_ = 0;
            form.y_ = 0;
            form.select_ = 0;

            form.humanCharaIndex_ = characterIndex;
            // The speaker is shown as in the message-id version: its name and its face.
            game.Character chara = apdat.characters_[characterIndex];
            form.name_ = chara.name_;
            form.humanResId_ = chara.resourceId_;
            // -1 means no follow-up talk number for this form.
            form.nextIndex_ = -1;
            // The tab-separated pages are kept in textAry_ for stepping through with textIdx_; the
            // layout shows the first page.
            form.textAry_ = StringUtil.Split(text, "\t");
            form.textIdx_ = 0;

            form.textLay_ = new TextLayout();

            // The text sits in the talk box as in the message-id version.
            form.SetTextPos(31, 90);
            form.textLay_.SetSize(182f, 60f);
            form.textLay_.SetSpeed(3000); // 高速スクロール
            form.textLay_.SetColor(Graphics.GetColorOfRGB(37, 35, 54));
            form.textLay_.SetLineSpace(4);

            form.textLay_.SetText(form.textAry_[form.textIdx_]);

            // Only in debug builds does the layout run its text size check.
            if (Config.DEBUG)
            {
                form.textLay_.SetTextCheckSize(-1);
            }

            return form;
        }

        /// <summary>
        /// 恐らくイベントのポップアップ。
        /// </summary>
        /// <param name='eventText'>イベント名</param>
        /// <param name='arg'>引数</param>
        public static SubForm MakeEvent(string eventText, string arg)
        {
            // Placeholders "<0>", "<1>" and so on are replaced before splitting on tabs, so an
            // argument that contains a tab adds an extra event segment.
            string[] args = StringUtil.Split(arg, "\t");
            for (int i = 0; i < args.Length; i++) {
                eventText = StringUtil.Replace(
                    eventText, "<" + i + ">", args[i]
                );
            }

            // After substitution, each tab-separated segment becomes one event. The event count
            // sets the length of eventIds_ and eventTexts_.
            string[] events = StringUtil.Split(eventText, "\t");
            
            // Only the type, position, event ids, texts and a four-slot animation array are set
            // here. There is no text layout or button list for this form type.
            SubForm form = new SubForm();
            form.eventIds_ = new int[events.Length];
            form.eventTexts_ = new string[events.Length][];
            
            for (int i = 0; i < events.Length; i++) {
                // Each event entry is "id,text", and data[1] must exist or the lookup throws. The
                // text after the comma is split into lines on "\n", one array per event.
                string[] data = StringUtil.Split(
                    events[i], ",", false, false, false
                );
                form.eventIds_[i] = JInteger.ParseInt(data[0]);
                form.eventTexts_[i] = StringUtil.Split(data[1], "\n", false);
            }
            
            form.type_ = TYPE_EVENT;
            form.x_ = 0;
            form.y_ = 0;
            form.select_ = 0;
            // One slot per background effect, RESHAPPY_SEB_BG through RESHAPPY_SEB_WORKER, indices
            // 0 to 3.
            form.eventAnim_ = new int[4];
            
            return form;
        }

        /// <summary>
        /// ニュースフォームを生成するメソッド。
        /// </summary>
        /// <param name='id'>ニュースID。CSVファイルの行数に相当。</param>
        /// <param name='arg'>置き換える文字列（そのまま<参照>）。</param>
        public static SubForm MakeNews(int id, string arg)
        {
            AppData apdat = AppData.GetInstance();

            // Each tab-separated argument n replaces every "<n>" placeholder in the news text.
            // Arguments are applied in order 0, 1, 2 and so on.
            string[] args = StringUtil.Split(arg, "\t");
            // Throws if id is outside newsTexts_. The text keeps any "<n>" placeholder that has no
            // matching argument.
            string message = apdat.newsTexts_[id];
            for (int i = 0; i < args.Length; i++)
            {
                message = StringUtil.Replace(
                    message, "<" + i + ">", args[i]
                );
            }

            SubForm form = new SubForm();

            form.type_ = TYPE_NEWS;
            form.x_ = 0;
            form.y_ = 0;
            form.select_ = 0;

            // The news layout is built with constructor flags of its own, unlike the dialog and
            // talk layouts.
            form.textLay_ = new TextLayout(false, true);

            // Box width and height, in pixels, for the paged news text. lin is the number of lines
            // per page that is used to split the text into pages.
            int wid = 146;
            int hei = 106;
            int lin = NEWS_LINES;
            // Thai text gets two more pixels of height and seven lines per page instead of six, so
            // the page count also changes with the language code.
            if (Language.GetLanguageCode().Equals("th")) // タイ語対応
            {
                hei += 2; // 行が少ないので増やす
                lin = 7; // １行増やす
            }

            form.SetTextPos(47, 85);
            form.textLay_.SetSize(wid, hei);
            form.textLay_.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
            form.textLay_.SetLineSpace(6);
            form.textLay_.SetText(message);
            // Flush is called before GetHeight and GetLineStep are read below, so the page count
            // is based on the laid-out text.
            form.textLay_.Flush();
            form.page_ = 0;
            // Page count is the total line count divided by lin, rounded up: lines = (GetHeight()
            // + 6) / GetLineStep(). The + 6 is the one line space that the last line has no gap
            // for. For example, with a height of 160 and a line step of 18, lines = 166 / 18 = 9,
            // and pages = (9 + 5) / 6 = 2.
            form.pagesNum_ = ((form.textLay_.GetHeight() + 6) / form.textLay_.GetLineStep() + (lin - 1)) / lin;

            return form;
        }

    }
}
