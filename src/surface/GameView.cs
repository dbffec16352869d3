using System.Runtime.CompilerServices;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;

namespace surface
{
/// <summary>
/// The game's view: the surface the forms draw in, 240 game pixels wide. Forms register their touch
/// areas while drawing (AddTouch, in game coordinates relative to the graphics origin); a touch goes
/// first to the top form's OnTouchEvent, and when the form lets it through (true) the view applies
/// the area's meaning: a value with a kind in its upper 16 bits selects (SetTouchValue) on press,
/// and a release on a row that was already selected, or on a button (id 2), confirms with SELECT;
/// a scroll bar (TouchOption with a scroll range) sets the scroll kind and keeps the selection in
/// sight; an area with Keys sends those keys; a small value sends the key of that number; a plain
/// area without a value sends SELECT.
/// </summary>
public class GameView : SurfaceBase
{
	private const int KEY_SELECT = 1 << 20;
	
	private static GameView instance_;
	
	/// <summary>Sebs of the areas registered from a seb's sprite, for their button effects.</summary>
	private static readonly ConditionalWeakTable<TouchComponent, Seb> sebs_ = new ConditionalWeakTable<TouchComponent, Seb>();
	
	/// <summary>Whether the row pressed last was already selected when pressed.</summary>
	private bool selectedBefore_;
	
	private GameView()
	{
	}
	
	public static GameView GetInstance()
	{
		if (instance_ == null) {
			instance_ = new GameView();
		}
		return instance_;
	}
	
	/// <summary>
	/// Reads the view's cached size (entry view.txt of system.dat: "width height").
	/// </summary>
	public static void Load(JarInflater i)
	{
		string[] size = StringUtil.Split(StringUtil.LoadStringArray(i, "view.txt")[0], " ");
		GetInstance().SetSize(java.lang.JInteger.ParseInt(size[0]), java.lang.JInteger.ParseInt(size[1]));
	}
	
	public override bool IsGameSurface()
	{
		return true;
	}
	
	public int GetGameWidth()
	{
		return (int) (GetWidth() * 100 / GetScaleRatio() + 0.01f);
	}
	
	public int GetGameHeight()
	{
		return (int) (GetHeight() * 100 / GetScaleRatio() + 0.01f);
	}
	
	// ------------------------------------------------------------------ touch areas
	
	public static void AddTouch(int id)
	{
		AddTouch(id, 0, null);
	}
	
	public static void AddTouch(int id, TouchOption option)
	{
		AddTouch(id, 0, option);
	}
	
	/// <summary>An area over the whole view.</summary>
	public static void AddTouch(int id, int value, TouchOption option)
	{
		GameView v = GetInstance();
		v.AddTouchComponent(id, 0, 0, v.GetGameWidth(), v.GetGameHeight(), value, option);
	}
	
	public static void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value)
	{
		AddTouch(g, id, x, y, w, h, value, null);
	}
	
	public static void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption option)
	{
		GetInstance().AddTouchComponent(id, g.GetOriginX() + x, g.GetOriginY() + y, w, h, value, option);
	}
	
	public static void AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value)
	{
		AddTouch(g, id, x, y, seb, frame, value, null);
	}
	
	/// <summary>An area over the sprites of a seb's frame drawn at (x, y).</summary>
	public static void AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value, TouchOption option)
	{
		int[] rc = main.AppData.GetInstance().GetBRectSeb(seb, x, y, frame);
		AddTouch(g, id, rc[0], rc[1], rc[2], rc[3], value, option);
		TouchComponent com = GetInstance().GetComponent(id, value);
		if (com != null) {
			sebs_.AddOrUpdate(com, seb);
		}
	}
	
	/// <summary>Whether the area id/value is being pressed.</summary>
	public bool CheckTouch(int id, int value)
	{
		TouchComponent com = firstTouch_;
		return IsTouch() && com != null && com.id == id && com.value == value;
	}
	
	/// <summary>
	/// A touch effect on this view. A button effect (TouchEffect.ID_BUTTON) shows the frame given of the
	/// area's seb; frame -1 gives none.
	/// </summary>
	public TouchEffect AddEffect(int id, float x, float y, int frame, TouchComponent com)
	{
		object arg = null;
		Seb seb;
		if (frame >= 0 && sebs_.TryGetValue(com, out seb)) {
			int[] sp = seb.GetSprite(frame, 0);
			if (sp != null) {
				Image img = main.AppData.GetInstance().resCom_.img[sp[1]];
				arg = new object[] { img, new float[] { sp[4], sp[5], sp[2], sp[3], sp[4], sp[5] } };
			}
		}
		return TouchEffectManager.GetInstance().AddEffect(this, id, x, y, com, arg);
	}
	
	protected override void OnTouchEvent(TouchEvent e)
	{
		FormBase form = IApplication.GetCurrentApp().GetFormManager().GetTopForm();
		if (form == null || !form.OnTouchEvent(e)) {
			return;
		}
		TouchComponent com = e.component;
		TouchOption op = com.option;
		if (op != null && op.scroll_ != null) {
			if (e.type != TouchEvent.RELEASE) {
				Scroll(form, com, e.y);
			}
			return;
		}
		int kind = com.value & (0xFFFF << 16);
		int index = com.value & 0xFFFF;
		if (e.type == TouchEvent.START) {
			if (kind != 0) {
				selectedBefore_ = form.GetTouchValue(com.value, index) == index;
				form.SetTouchValue(com.value, index);
			}
			return;
		}
		if (e.type != TouchEvent.RELEASE || (op != null && op.drag_)) {
			return;
		}
		Canvas canvas = Canvas.GetInstance();
		if (op != null && op.keys_ != 0) {
			canvas.KeyClick(op.keys_);
		} else if (kind != 0) {
			if (com.id == 2 || selectedBefore_) {
				canvas.KeyClick(KEY_SELECT);
			}
		} else if (com.value > 0 && com.value < 32) {
			canvas.KeyClick(1 << com.value);
		} else {
			canvas.KeyClick(KEY_SELECT);
		}
	}
	
	/// <summary>
	/// Scroll bar: the scroll range {total, visible[, selection kind]} is laid along the bar, and the
	/// selection of that kind is kept among the visible rows.
	/// </summary>
	private void Scroll(FormBase form, TouchComponent com, int y)
	{
		int[] range = com.option.scroll_;
		int total = range[0];
		int visible = range[1];
		int max = System.Math.Max(0, total - visible);
		int top = (y - com.rect.Y) * total / System.Math.Max(1, com.rect.Height) - visible / 2;
		top = main.AppData.Clamp(top, 0, max);
		form.SetTouchValue(com.value, top);
		if (range.Length > 2) {
			int select = form.GetTouchValue(range[2], 0);
			int kept = main.AppData.Clamp(select, top, top + visible - 1);
			if (kept != select) {
				form.SetTouchValue(range[2], kept);
			}
		}
	}
}
}
