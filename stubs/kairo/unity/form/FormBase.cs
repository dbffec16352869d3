// Stand-in for the maker's framework (kairo.unity.form.FormBase), written from its callers.
// One screen on the form manager's stack. The manager calls Init when the form becomes current (pushed,
// or made current by ChangeCurrentForm, or uncovered before it was ever current), Update while it is
// on top, Draw each frame while it is on the stack, Resume when it is uncovered and Finish when it
// is removed.
using System.Collections.Generic;
using kairo.unity.surface;
using kairo.unity.ui;

namespace kairo.unity.form
{
	public class FormBase
	{
		private readonly int id_;

		/// <summary>Touch values set through the default SetTouchValue, by kind (the upper 16 bits).</summary>
		private readonly Dictionary<int, int> touchValues_ = new Dictionary<int, int>();

		/// <summary>The manager whose stack holds (or is about to hold) this form.</summary>
		internal FormManagerBase manager_;

		/// <summary>Pushed and not removed yet, counting a push that waits for the next frame.</summary>
		internal volatile bool usable_;

		/// <summary>Initialized and not finished.</summary>
		internal volatile bool alive_;

		/// <summary>Init has run since the form was last put on the stack.</summary>
		internal bool inited_;

		public FormBase(int id)
		{
			id_ = id;
		}

		public int GetId()
		{
			return id_;
		}

		/// <summary>Called when the form becomes current; true when it is ready.</summary>
		public virtual bool Init()
		{
			return true;
		}

		/// <summary>One frame of the form's work while it is on top.</summary>
		public virtual bool Update()
		{
			return true;
		}

		/// <summary>Paints the form; the base form has nothing to paint.</summary>
		public virtual void Draw(Graphics g)
		{
		}

		/// <summary>Called when the form is on top again after the form above it was removed.</summary>
		public virtual bool Resume()
		{
			return true;
		}

		/// <summary>Called when the form is removed from the stack.</summary>
		public virtual bool Finish()
		{
			return true;
		}

		/// <summary>The value stored for the touch kind of type (its upper 16 bits) by SetTouchValue, or -1.</summary>
		public virtual int GetTouchValue(int type, int index)
		{
			lock (touchValues_)
			{
				int value;
				return touchValues_.TryGetValue(type & unchecked((int) 0xFFFF0000), out value) ? value : -1;
			}
		}

		/// <summary>Stores value for the touch kind of type (its upper 16 bits).</summary>
		public virtual void SetTouchValue(int type, int value)
		{
			lock (touchValues_)
			{
				touchValues_[type & unchecked((int) 0xFFFF0000)] = value;
			}
		}

		/// <summary>A touch on the game view while this form is on top; true lets the default handling go on.</summary>
		public virtual bool OnTouchEvent(TouchEvent e)
		{
			return true;
		}

		/// <summary>
		/// Sets the frame rate the host runs at (the form manager's target). The second value (-1 in
		/// every caller) and the flag (false in every caller) ask for nothing else of this host.
		/// </summary>
		public void SetFrameRate(int fps, int updateRate, bool keep)
		{
			FormManagerBase fm = manager_;
			if (fm == null)
			{
				IApplication app = IApplication.GetCurrentApp();
				fm = app != null ? app.GetFormManager() : null;
			}
			if (fm != null)
			{
				fm.SetTargetFps(fps);
			}
		}

		/// <summary>Whether the form is on the stack (or pushed and about to be); false once it is removed.</summary>
		public bool CheckUsable()
		{
			return usable_;
		}

		/// <summary>Whether the form has been initialized and not finished.</summary>
		public bool IsAlive()
		{
			return alive_;
		}
	}
}
