using game;
using kairo.unity.ui;

namespace form
{
	/// <summary>
	/// The port screen (form id 2). BootForm fills its resource packs while loading.
	/// </summary>
	public class GameForm : MyFormBase
	{
		/** 港の表示範囲 (ゲーム座標); 画面の大きさが変わると更新 */
		public static int VIEW_X = 0;
		public static int VIEW_Y = 20;
		public static int VIEW_W = 240;
		public static int VIEW_H = 240;

		/** 港 (記録1-2) */
		public ResourceManager resPort_;
		/** ワーカー (記録1-10) */
		public ResourceManager resWorker_;
		/** カイロ君 (記録1-27) */
		public ResourceManager resKairokun_;
		/** バス (記録1-11) */
		public ResourceManager resBus_;
		/** 電車 (記録1-26) */
		public ResourceManager resTrack_;
		/** チップ (記録1-3) */
		public ResourceManager resChip_;
		/** 季節のチップ (sebId_ 100 以上) */
		public ResourceManager resChipSeason_;
		/** 追加チップ (記録1-28) */
		public ResourceManager resOptChip_;
		/** 船 (記録1-15..23) */
		public ResourceManager[] resShips_ = new ResourceManager[9];

		/** 状態: 2 = 海図 */
		public int state_;
		public int buildEffectWait_;

		public GameForm() : base(2)
		{
		}

		/**
		 * 建設モードに入る
		 */
		public bool BuildMode(int buildId, bool isTerminal)
		{
			throw new System.NotImplementedException("[main-screen]");
		}

		/**
		 * 撤去モードに入る
		 */
		public bool DestructMode()
		{
			throw new System.NotImplementedException("[main-screen]");
		}

		/**
		 * 設定変更の後: 港の絵を描き直す
		 */
		public void UpdateMapChipInfo()
		{
			apdat_.offscreenCamX_ = int.MaxValue;
		}

		/**
		 * 倉庫の在庫: 在庫のある品目のアイコンと数, 3 列
		 */
		public void DrawStockPanel(Graphics g, int x, int y, MapChip chip)
		{
			int[] stocks = chip.GetStocks();
			int n = 0;
			for (int i = 0; stocks != null && i < stocks.Length; i++) {
				if (stocks[i] <= 0) {
					continue;
				}
				int px = x + (n % 3) * 60;
				int py = y + (n / 3) * 16;
				apdat_.DrawIcon(g, px, py, apdat_.items_[i].icon_);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(java.lang.JString.ValueOf(stocks[i]), px + 16, py);
				n++;
			}
		}
	}
}
