// Stand-in for the maker's framework (kfw.panel.MainPanel), written from its callers.
// The native text-entry panel. Show prints its label and default text to the player's output and blocks until
// the player answers: "text WORDS" enters WORDS, "text" keeps the default, "cancel" closes the panel
// and gives null (the callers read null as cancelled).
using System.IO;
using kairo.unity.ui;

namespace kfw.panel
{
	public class MainPanel
	{
		/// <summary>Receives the entered text, or null when the panel was cancelled.</summary>
		public delegate void OnFinishMethod(string text);

		/// <summary>inputMode: only digits may be entered.</summary>
		private const int INPUT_MODE_NUM = 0;

		private readonly string label_;

		private readonly string defaultText_;

		private readonly int maxLength_;

		private readonly int inputMode_;

		private string itemName_;

		/// <summary>A panel without label or default text.</summary>
		public MainPanel() : this("", "")
		{
		}

		/// <summary>
		/// label heads the panel; defaultText is offered; at most maxLength characters are taken
		/// (0 or less: no limit); inputMode 0 takes digits only, 2 any text; itemName names the value.
		/// </summary>
		public MainPanel(string label, string defaultText, int maxLength = 14, int inputMode = 2, string itemName = null)
		{
			label_ = label != null ? label : "";
			defaultText_ = defaultText != null ? defaultText : "";
			maxLength_ = maxLength;
			inputMode_ = inputMode;
			itemName_ = itemName;
		}

		public void SetItemName(string itemName)
		{
			itemName_ = itemName;
		}

		/// <summary>Shows the panel and waits: the entered text, or null when cancelled.</summary>
		public virtual string Show(Canvas canvas)
		{
			TextWriter o = UnityEngine.Player.Out;
			lock (o)
			{
				o.WriteLine("[text entry] " + label_ + (string.IsNullOrEmpty(itemName_) ? "" : " (" + itemName_ + ")"));
				o.WriteLine("  default: " + defaultText_);
				o.WriteLine("  " + (inputMode_ == INPUT_MODE_NUM ? "digits" : "text") + (maxLength_ > 0 ? ", at most " + maxLength_ + " characters" : ""));
			}
			while (true)
			{
				string reply = UnityEngine.Player.TakeReply();
				if (reply == "cancel")
				{
					return null;
				}
				if (reply == "text")
				{
					return defaultText_;
				}
				if (reply.StartsWith("text "))
				{
					string text = reply.Substring(5);
					if (inputMode_ == INPUT_MODE_NUM && !IsDigits(text))
					{
						o.WriteLine("(this panel takes digits only)");
						continue;
					}
					if (maxLength_ > 0 && text.Length > maxLength_)
					{
						text = text.Substring(0, maxLength_);
					}
					return text;
				}
				o.WriteLine("(the text entry takes `text WORDS`, `text` or `cancel`)");
			}
		}

		/// <summary>Shows the panel and hands the result (null when cancelled) to onFinish, on the calling thread.</summary>
		public virtual void Show(Canvas canvas, OnFinishMethod onFinish)
		{
			string text = Show(canvas);
			if (onFinish != null)
			{
				onFinish(text);
			}
		}

		private static bool IsDigits(string s)
		{
			if (s.Length == 0)
			{
				return false;
			}
			foreach (char c in s)
			{
				if (c < '0' || c > '9')
				{
					return false;
				}
			}
			return true;
		}
	}
}
