// Stand-in for the maker's framework (kairo.unity.form.FormManagerBase), written from its callers.
// The stack of forms and the order of a frame. Canvas.Tick runs a frame: PreUpdate, the top form's
// Update, Updated, then PreDraw, Draw of every form on the stack from the bottom up, Drawn.
// A form that is covered is drawn (its texts stay on the screen) but the touch areas it registers
// count only in a frame in which DrawAllForms was asked for, as a covered form is painted only then
// on the device; otherwise only the top form's areas can be touched.
// Push, Pop, ChangeCurrentForm and RemoveAllForms act at once on the frame thread (the thread that
// runs Canvas.Tick). From any other thread they are queued and take effect at the next frame
// boundary, so Init, Resume and Finish always run on the frame thread; CheckUsable is true from the
// moment of the push.
using System;
using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.form
{
	public class FormManagerBase
	{
		private const int DEFAULT_FPS = 20;

		/// <summary>True while a covered form draws in a frame without DrawAllForms: its touch areas are dropped.</summary>
		internal static volatile bool coveredDraw_;

		private readonly object lock_ = new object();

		/// <summary>The stack, bottom first.</summary>
		private readonly List<FormBase> forms_ = new List<FormBase>();

		/// <summary>Stack changes asked for by other threads, applied at the next frame boundary.</summary>
		private readonly List<Action> pending_ = new List<Action>();

		private volatile int targetFps_ = DEFAULT_FPS;

		private bool drawAll_;

		private bool everPushed_;

		public FormManagerBase()
		{
		}

		/// <summary>The frame rate the host should run at.</summary>
		public void SetTargetFps(int fps)
		{
			if (fps > 0)
			{
				targetFps_ = fps;
			}
		}

		public int GetTargetFps()
		{
			return targetFps_;
		}

		/// <summary>The application comes back to the front: the top form resumes.</summary>
		public virtual void Resume()
		{
			FormBase top = GetTopForm();
			if (top != null && top.inited_)
			{
				top.Resume();
			}
		}

		/// <summary>Hook before the top form's Update (there is a top form).</summary>
		protected virtual void PreUpdate()
		{
		}

		/// <summary>Hook after the top form's Update.</summary>
		protected virtual void Updated()
		{
		}

		/// <summary>Hook before the forms draw.</summary>
		protected virtual void PreDraw()
		{
		}

		/// <summary>Hook after the forms have drawn.</summary>
		protected virtual void Drawn()
		{
		}

		/// <summary>Asked when the back key is pressed; true ends the application. Without a dialog it ends at once.</summary>
		protected virtual bool DoTerminationDialog()
		{
			return true;
		}

		// ----------------------------------------------------------------- the stack

		public FormBase GetTopForm()
		{
			lock (lock_)
			{
				return forms_.Count > 0 ? forms_[forms_.Count - 1] : null;
			}
		}

		/// <summary>The form at index (0 = bottom), or null.</summary>
		public FormBase GetForm(int index)
		{
			lock (lock_)
			{
				return index >= 0 && index < forms_.Count ? forms_[index] : null;
			}
		}

		/// <summary>The index of form (0 = bottom), or -1 when it is not on the stack.</summary>
		public int GetFormIndex(FormBase form)
		{
			lock (lock_)
			{
				return forms_.IndexOf(form);
			}
		}

		public int GetFormsNum()
		{
			lock (lock_)
			{
				return forms_.Count;
			}
		}

		/// <summary>Puts form on top; it becomes current and its Init runs.</summary>
		public bool Push(FormBase form)
		{
			Claim(form);
			Run(delegate { DoPush(form); });
			return true;
		}

		/// <summary>
		/// Puts form directly above anchor. If anchor is the top form (or is not on the stack) form
		/// becomes current; otherwise it waits under the forms above anchor and is initialized when it
		/// comes to the top.
		/// </summary>
		public bool Push(FormBase anchor, FormBase form)
		{
			Claim(form);
			Run(delegate { DoPushAbove(anchor, form); });
			return true;
		}

		/// <summary>Removes the top form (Finish); the form under it resumes.</summary>
		public bool Pop()
		{
			Run(delegate
			{
				FormBase top = GetTopForm();
				if (top != null)
				{
					Remove(top, true);
				}
			});
			return true;
		}

		/// <summary>Removes form wherever it is on the stack (Finish); if it was on top, the form under it resumes.</summary>
		public bool Pop(FormBase form)
		{
			Run(delegate { Remove(form, true); });
			return true;
		}

		/// <summary>
		/// Makes form the current form. With keepBelow false the other forms are removed (Finish, top
		/// first) and form, kept or put on the stack, is initialized; with keepBelow true only the top
		/// form is replaced.
		/// </summary>
		public bool ChangeCurrentForm(FormBase form, bool keepBelow)
		{
			Claim(form);
			Run(delegate { DoChange(form, keepBelow); });
			return true;
		}

		/// <summary>Removes every form, top first (Finish). An empty stack ends the application at the frame's end.</summary>
		public bool RemoveAllForms()
		{
			Run(delegate
			{
				FormBase top;
				while ((top = GetTopForm()) != null)
				{
					Remove(top, false);
				}
			});
			return true;
		}

		/// <summary>In this frame the covered forms are painted too, so their touch areas count as well.</summary>
		public void DrawAllForms()
		{
			lock (lock_)
			{
				drawAll_ = true;
			}
		}

		// ----------------------------------------------------------------- for Canvas

		/// <summary>Applies the stack changes queued by other threads (frame boundary).</summary>
		internal void ApplyPending()
		{
			List<Action> ops;
			lock (lock_)
			{
				if (pending_.Count == 0)
				{
					return;
				}
				ops = new List<Action>(pending_);
				pending_.Clear();
			}
			foreach (Action op in ops)
			{
				op();
			}
		}

		/// <summary>PreUpdate, the top form's Update, Updated; nothing when the stack is empty.</summary>
		internal void RunUpdate()
		{
			if (GetTopForm() == null)
			{
				return;
			}
			PreUpdate();
			FormBase top = GetTopForm();
			if (top != null)
			{
				top.Update();
			}
			Updated();
		}

		/// <summary>PreDraw, each initialized form's Draw from the bottom up, Drawn.</summary>
		internal void RunDraw(Graphics g)
		{
			FormBase[] forms;
			bool drawAll;
			lock (lock_)
			{
				forms = forms_.ToArray();
				drawAll = drawAll_;
				drawAll_ = false;
			}
			if (forms.Length == 0)
			{
				return;
			}
			PreDraw();
			try
			{
				for (int i = 0; i < forms.Length; i++)
				{
					if (!forms[i].inited_ || !forms[i].alive_)
					{
						continue;
					}
					coveredDraw_ = i < forms.Length - 1 && !drawAll;
					g.ResetState();
					forms[i].Draw(g);
				}
			}
			finally
			{
				coveredDraw_ = false;
			}
			Drawn();
		}

		/// <summary>The back key: asks DoTerminationDialog.</summary>
		internal bool AskTermination()
		{
			return DoTerminationDialog();
		}

		/// <summary>Whether a form was ever pushed and the stack is now empty with nothing queued.</summary>
		internal bool IsEmptied()
		{
			lock (lock_)
			{
				return everPushed_ && forms_.Count == 0 && pending_.Count == 0;
			}
		}

		// ----------------------------------------------------------------- internals

		/// <summary>Marks form as this manager's and usable from the moment it is pushed.</summary>
		private void Claim(FormBase form)
		{
			form.manager_ = this;
			form.usable_ = true;
		}

		/// <summary>Runs a stack change now on the frame thread, or queues it for the next frame boundary.</summary>
		private void Run(Action op)
		{
			if (IApplication.IsFrameThread())
			{
				op();
				return;
			}
			lock (lock_)
			{
				pending_.Add(op);
			}
		}

		private void DoPush(FormBase form)
		{
			lock (lock_)
			{
				forms_.Remove(form);
				forms_.Add(form);
				everPushed_ = true;
			}
			form.usable_ = true;
			MakeCurrent(form);
		}

		private void DoPushAbove(FormBase anchor, FormBase form)
		{
			bool current;
			lock (lock_)
			{
				forms_.Remove(form);
				int index = forms_.IndexOf(anchor);
				current = index < 0 || index == forms_.Count - 1;
				if (current)
				{
					forms_.Add(form);
				}
				else
				{
					forms_.Insert(index + 1, form);
				}
				everPushed_ = true;
			}
			form.usable_ = true;
			if (current)
			{
				MakeCurrent(form);
			}
			else
			{
				form.inited_ = false;
				form.alive_ = false;
			}
		}

		private void DoChange(FormBase form, bool keepBelow)
		{
			if (keepBelow)
			{
				FormBase top = GetTopForm();
				if (top != null && top != form)
				{
					Remove(top, false);
				}
			}
			else
			{
				FormBase[] forms;
				lock (lock_)
				{
					forms = forms_.ToArray();
				}
				for (int i = forms.Length - 1; i >= 0; i--)
				{
					if (forms[i] != form)
					{
						Remove(forms[i], false);
					}
				}
			}
			lock (lock_)
			{
				forms_.Remove(form);
				forms_.Add(form);
				everPushed_ = true;
			}
			form.usable_ = true;
			MakeCurrent(form);
		}

		/// <summary>Initializes form, which has just become the top form.</summary>
		private void MakeCurrent(FormBase form)
		{
			form.inited_ = true;
			form.alive_ = true;
			form.Init();
		}

		/// <summary>Takes form off the stack and finishes it; when resumeTop, the new top form resumes (or initializes).</summary>
		private void Remove(FormBase form, bool resumeTop)
		{
			bool wasTop;
			FormBase top;
			lock (lock_)
			{
				int index = forms_.IndexOf(form);
				if (index < 0)
				{
					return;
				}
				wasTop = index == forms_.Count - 1;
				forms_.RemoveAt(index);
				top = forms_.Count > 0 ? forms_[forms_.Count - 1] : null;
			}
			form.usable_ = false;
			bool alive = form.alive_;
			form.alive_ = false;
			form.inited_ = false;
			if (alive)
			{
				form.Finish();
			}
			if (resumeTop && wasTop && top != null && GetTopForm() == top)
			{
				if (top.inited_)
				{
					top.Resume();
				}
				else
				{
					MakeCurrent(top);
				}
			}
		}
	}
}
