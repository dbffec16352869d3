/*
 * Holds build-wide switches as public static fields: build target, debug and display toggles, test
 * cheats, ad, analytics and carrier settings, and app names. Several flags copy DEBUG, some only
 * when PTW is false, and the ad size is taken from the screen height.
 */
namespace cfg
{
    /// <summary>
    /// Every field is set by a static initializer, and these run once in textual order when the
    /// type is first used. So derived flags capture DEBUG and PTW as they were at that moment: with
    /// DEBUG true and PTW false, SHOW_FPS becomes true, but assigning DEBUG later leaves it
    /// unchanged. Keep DEBUG and PTW above the fields that read them, since a field placed earlier
    /// would read their default false. AD_SIZE uses integer division: a height of 960 gives 80, and
    /// 1334 gives 111.
    /// </summary>
    public class MyConfig : kairo.common.cfg.Config
    {
        // ===============
        //   複数バイナリビルド用
        // ===============
        /** 1:AndroidGalaxy 2:IPhone 3:商用版 */
        public static int APPLI_TYPE = 2;
        // 画面表示用
        /** 必ず release の際は false */
        public static bool DEBUG = false;
        /** PTW用か*/
        public static bool PTW = false;
        /** オブジェクトカウンタを有効にするかどうか */
        public static bool COUNT_ENABLE = DEBUG;
        // システムテスト用設定
        /** 必ず release の際は false */
        public static bool PRINT = DEBUG;
        /** UnuseObject の検出を行うかどうかの設定 */
        public static bool USE_UNUSE_CHECK = DEBUG && !PTW;

        /** 言語←日本語は 0 */
        public static int LANGUAGE = 0;
        /** Android 低深度テスト用 */
        public static bool LOWDEPTH_TEST = false;
        /** フルスクリーン */
        public static bool FULLSCREEN = false;

        /** 広告サイズ */
        public static int AD_SIZE = UnityEngine.Screen.height / 12;
        /** フォント縮小 */
        public static bool LOCALIZE_FONT_SCALE = false;
        /** iCloud対応 */
        public static bool ICLOUD = false;
        /** 公開鍵 */
        public static string BASE64_PUBLIC_KEY = "YOUR_BASE64_PUBLIC_KEY";
        /** 広告ユニットID */
        public static string AD_UNIT_ID = "~";
        /** Google Analytics を使用するか */
        public static bool TRACE_URL = true;
        /** UIDデバッグ用 */
        public static bool DEBUG_UID = true;
        /** UID キャリアごと */
        public static string UID = "NULLGWDOCOMO";
        /** 会員登録可能か */
        public static bool REGIST_ENABLE = true;
        /** お試し用か */
        public static bool TRIAL_VERSION = false;
        /** 広告用 */
        public static bool ADMOB_ENABLE = true;
        /** デバッグ使用コマンド */
        public static bool DEBUG_CMD = DEBUG;
        /** デバッグ表示 */
        public static bool SHOW_DEBUG = DEBUG && !PTW;
        /** FPS表示 */
        public static bool SHOW_FPS = DEBUG && !PTW;
        /** Mem表示 */
        public static bool SHOW_MEM = DEBUG && !PTW;
        /** 全船舶売却 */
        public static bool ALL_SALE_SHIPS = false;
        /** すべてのチップが製造可能 */
        public static bool ALL_BUILD_CHIPS = false;
        /** すべてのターミナル建造可能 */
        public static bool ALL_BUILD_TERMINALS = false;
        /** すべてのツアーが受注可能状態 */
        public static bool ALL_TOURS = false;
        /** すべての国が取引開始済み */
        public static bool ALL_OPEN_COUNTRY = false;
        /** すべてのアイテム発見済み */
        public static bool ALL_FIND_ITEMS = false;
        /** スキップ可能 */
        public static bool SKIP_ENABLE = false;
        /** 資金が充分 */
        public static bool MUCH_MONEY = false;
        /** 敵が出ない */
        public static bool NONE_ENEMY = false;
        /// <summary>
        /// This is a runtime field, not the UNITY_EDITOR compile symbol, so its value does not
        /// follow the editor automatically and stays false unless it is changed here.
        /// </summary>
        public static bool UNITY_EDITOR = false;   // UNITYプロダクトでビルド

        // ---------------------------------------------------------------------------------------------
        // 契約キャリアによるビルド変更
        // ---------------------------------------------------------------------------------------------
        /** キャリアID */
        public static int PID = 9;

        // ---------------------------------------------------------------------------------------------
        // アプリ情報
        // ---------------------------------------------------------------------------------------------
        /** プロジェクト名 */
        public static string APPLI_NAME = "Trade";             // ビルドAPPLI 名

        /** CSV 出力ファイル名 */
        public static string OUTPUT_CSV_NAME = "出港！集装箱号";
    }
}
