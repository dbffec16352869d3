using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;

namespace surface
{
/// <summary>
/// The pad under the game view, with the soft keys' labels. Modes: 0 the full pad, 1 the plain pad
/// (the labels only, status bar shown), 2 no pad (fullscreen).
/// </summary>
public class GamePad : SurfaceBase
{
	/// <summary>Pad heights at pad scale 100.</summary>
	public static int SIZE_FULL = 160;
	
	public static int SIZE_PLAIN = 65;
	
	public static int SIZE_PLAIN_MIN = 30;
	
	private static GamePad instance_;
	
	public int mode_ = 1;
	
	/// <summary>The pad is not shown (mode 2).</summary>
	public bool hide_;
	
	/// <summary>Draws the touch areas while touching (a debug aid).</summary>
	public bool visibleTouchRange_;
	
	private GamePad()
	{
	}
	
	public static GamePad GetInstance()
	{
		if (instance_ == null) {
			instance_ = new GamePad();
		}
		return instance_;
	}
	
	/// <summary>
	/// Reads the pad's cached mode (entry pad.txt of system.dat).
	/// </summary>
	public static void Load(JarInflater i)
	{
		GetInstance().SetMode(java.lang.JInteger.ParseInt(StringUtil.LoadStringArray(i, "pad.txt")[0].Trim()));
	}
	
	public int GetMode()
	{
		return mode_;
	}
	
	public void SetMode(int mode)
	{
		mode_ = mode;
		hide_ = (mode == 2);
	}
	
	/// <summary>
	/// Shows the soft keys' labels under the game view: soft1 on the left, soft2 on the right.
	/// </summary>
	public override void Draw(Graphics g)
	{
		if (hide_) {
			return;
		}
		Canvas canvas = Canvas.GetInstance();
		int y = GameView.GetInstance().GetGameHeight() + 4;
		g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
		string left = canvas.GetSoftLabel(0);
		string right = canvas.GetSoftLabel(1);
		if (!string.IsNullOrEmpty(left)) {
			g.DrawString(left, 4, y);
		}
		if (!string.IsNullOrEmpty(right)) {
			g.DrawString(right, 236 - g.GetFont(null).StringWidth(right), y);
		}
	}
}
}
