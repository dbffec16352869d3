/*
 * Shows a recommended-games screen. Init loads a layout resource and the showable lineups; Draw
 * renders a background, the first lineup's image and its explanation text revealed in steps;
 * Update advances a frame counter and handles keys. The cursor select_ covers every lineup plus
 * one extra slot, linups_.Length, for the return-to-title button. Input and that button only
 * become live once the reveal sets push_. Touch regions use type 131072, which GetTouchValue and
 * SetTouchValue map onto select_.
 */
using kairo.unity.ui;
using kairo.unity.io;
using form;
using main;
using surface;
using system.lineup;
using bririlin.unity.system.lineup.ui;
using kairo.unity.surface;

namespace system.form {


public class LineupForm: MyFormBase {

	public const int FORMID_LINEUP      = 903; 

	public const int TYPE_MAIN         = 0;

	public int type_ ;

	private int select_;
	private int loopCounter_;
	private int frame_;
	
	private LineupData[] linups_;
	
	private TextLayout lay_;
	private int[] clip_;
	
	private bool push_;

	public LineupForm() :
		base(FORMID_LINEUP) {
	}

	public LineupForm(int type) :
		base(FORMID_LINEUP) {
		type_ = type;
		select_ = 0;
	}

	public override string ToString() {
		return "LineupForm:" + type_;
	}
	
	/// <summary>
	/// Each row is indexed by type_ and holds two indexes into AppData.softLabels_, for the core
	/// and cancel labels. Only row 0 exists, so any other type_ makes SetSoftlabel throw.
	/// </summary>
	private static readonly int[][] configData_ = new int[][]{
		//           core  cancel
		new int[]{   0,    0 }, // TYPE_MAIN
	};

	public override bool Init() {
		base.Init();
		MyLineup lin = MyLineup.GetInstance();
		resLineupLayout_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
		resLineupLayout_.Load(Storage.Read(3, false, "lineup_layout.dat"), 3);
		linups_ = lin.GetShowableLineups();
		// Starting at linups_.Length puts the cursor on the return-to-title slot rather than on a
		// lineup.
		select_ = linups_.Length;
		
		apdat_.SaveSystem();

		SetSoftlabel();
		return true;
	}

	public override void Draw(Graphics g) {
		base.Draw(g);
		Font.PushLocalizeSetting(false);
		int[] info = resLineupLayout_.seb[RESLINEUPLAY_SEB_BG].GetSprite(0, 0);
		int baseX = (view_.GetGameWidth()  - 240) / 2;
		// Centres 240-wide content horizontally, and centres the background sprite height
		// (info[5]) plus 30 vertically.
		int baseY = (view_.GetGameHeight() - (info[5] + 30)) / 2;
		
		g.SetColor(255, 255, 255);
		g.DrawString(KairoText.LT("推荐游戏情报"), 120, baseY - 31, 2);
		g.DrawScaledImage(resLineupLayout_.img[info[1]], 0, baseY, view_.GetGameWidth(), info[5], info[2], info[3], info[4], info[5]);
		LineupData lid = linups_[0];

		g.DrawImage(lid.GetImage(), baseX + 5, baseY + 9);
		
		int x = baseX + 40 + 33;
		int y = baseY + 12;
		
		if (select_ < linups_.Length && push_) {
			g.SetColor(Graphics.GetColorOfRGB(0xff, 0xbb, 0x4c));
			g.FillRect(x, y + 22 - 26, 160, 61);
		}
		
		// The layout is built once and reused, and clip_ lists the visible height for each reveal
		// step. With boxSize 58, a text height up to 36 gives three steps (19, 38, 58), and up to
		// 46 gives two (29, 58). Anything taller gives three again.
		if (lay_ == null) {
			string decstr = lid.GetExplain();
			int boxSize = 58;
			lay_ = new TextLayout();
			lay_.SetSize(160, boxSize);
			lay_.SetAnchor(34);
			lay_.SetColor(Graphics.GetColorOfRGB(0xff, 0xff, 0xfe));
			lay_.SetLineSpace(8);
			lay_.SetText(decstr);
			lay_.Flush();
			int layHight = lay_.GetHeight();
			if (layHight <= boxSize / 2 + 6 + 1) {
				clip_ = new int[]{ 19, 38, 58 };
			} else if (layHight <= boxSize / 2 + 16 + 1) {
				clip_ = new int[]{ 29, 58 };
			} else {
				clip_ = new int[]{ 19, 38, 58 };
			}
		}
		// Nothing shows for the first 10 frames, then one clip step opens every 10 frames. With
		// clip_ {29, 58}, frames 10-19 show 29 px and frames 20-29 show 58 px. At frame 30, i
		// reaches 2, which sets push_ and clamps i to the last step.
		int f = frame_ - 10;
		if (f >= 0 && lay_ != null) {
			int i = f / 10;
			if (!push_ && i >= clip_.Length) {
				push_ = true;
			}
			if (i >= clip_.Length) {
				i = clip_.Length - 1;
			}
			g.ClipRect(0, y - 2, view_.GetGameWidth(), clip_[i], true);
			lay_.Draw(g, x, y - 2);
			g.PopClip();
		}
		
		if (push_) {
			GameView.AddTouch(g, 2, 0, baseY, view_.GetGameWidth(), 77, 131072);
		}
		int cposy = baseY + 109;
		if (push_) {
			// ボタンを描画
			g.SetColor(79, 79, 79);
			g.FillRect(baseX + 49, cposy, 148, 37);
			
			g.SetColor(217, 237, 255);
			g.FillRect(baseX + 49 + 1, cposy + 1, 146, 1);
			
			g.SetColor(108, 167, 255);
			g.FillRect(baseX + 49 + 1, cposy + 2, 146, 34);
			
			g.SetColor(255, 255, 254);
			int[] rc = DrawCommand(g,
				KairoText.LT("返回标题画面"),
				120,
				cposy + 14,
				2,
				select_ == linups_.Length,
				5, false);
			TouchOption op = TouchOption.Create(256).Margin(50, 50, 10, 20);
			GameView.AddTouch(g, 2, rc[0], rc[1], rc[2], rc[3], 131072 | linups_.Length, op);
		}
		Font.PopLocalizeSetting();
	}

	public override bool Finish() {
		base.Finish();
		// resLineupLayout_ is static, so clearing it here clears it for every instance.
		if (resLineupLayout_ != null) {
			resLineupLayout_.Dispose();
		}
		resLineupLayout_ = null;
		MyLineup lin = MyLineup.GetInstance();
		lin.UnloadImage();
		return true;
	}

	public override bool Resume() {
		base.Resume();
		
		return true;
	}

	public override bool Update() {
		base.Update();
		// At int.MaxValue - 1 the sum is int.MaxValue, which wraps to 0 without overflowing.
		frame_ = (frame_ + 1) % int.MaxValue;
		// メニューのカーソル処理
		if (push_) {
			// Key 131072 moves back and 524288 moves forward, wrapping around. For example, with 2
			// lineups, moving back from 0 gives 2.
			int selectMax = linups_.Length + 1;
			if (canvas_.CheckKeyPulse(131072)) {
				select_ = (select_ - 1 + selectMax) % selectMax;
			}
			if (canvas_.CheckKeyPulse(524288)) {
				select_ = (select_ + 1 + selectMax) % selectMax;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				if (select_ < linups_.Length) {
					Canvas.OpenBrowser(linups_[select_].GetURL());
				} else {
					return Pop();
				}
			}
		}
		formMan_.DrawAllForms();
		SetSoftlabel();
		return true;
	}

	public int[] DrawCommand(
		Graphics g,
		string str,
		int x,
		int y,
		int anchor,
		bool active,
		int margin,
		bool cursor) {
		return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
	}
	
	public override int GetTouchValue(int type, int index) {
		// Clearing the low 16 bits drops the index that Draw ORs into the touch type, so both
		// touch regions match case 131072.
		type &= ~0xffff;
		switch (type) {
		case 131072:
			return select_;
		}
		return base.GetTouchValue(type, index);
	}
	
	public override void SetTouchValue(int type, int value) {
		type &= ~0xffff;
		switch (type) {
		case 131072:
			select_ = value;
			break;
		default:
			base.SetTouchValue(type, value);
			break;
		}
	}

	public override bool CheckMainWindow() {
		return false;
	}
	
	public void SetSoftlabel() {
		int index = configData_[type_][0];
		int index1 = configData_[type_][1];
		
		SetSoftLabel(AppData.softLabels_[index], AppData.softLabels_[index1], null, null);
	}

	public override int GetHashCode() {
	    return base.GetHashCode();
	}

	// resource
	internal static ResourceManager resLineupLayout_;

	internal const int RESLINEUPLAY_SEB_BG = 0;
}

}
