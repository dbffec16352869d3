// Stand-in for the maker's framework (kairo.unity.ui.Dialog), written from its callers.
// The native modal dialog: Show prints the title, the text and the numbered buttons to the player's output and
// blocks until the player answers ("answer N" picks the N-th button, "cancel" closes it unanswered).
// Results are the DoJa button codes: a yes/no dialog (type 3) gives 4 for yes and 8 for no (also for
// cancel); every other type has one button, OK, which gives 1.
using System.IO;

namespace kairo.unity.ui
{
	public class Dialog
	{
		private const int TYPE_YESNO = 3;

		private const int BUTTON_OK = 1;

		private const int BUTTON_YES = 4;

		private const int BUTTON_NO = 8;

		private readonly int type_;

		private readonly string title_;

		private string text_ = "";

		public Dialog(int type, string title)
		{
			type_ = type;
			title_ = title != null ? title : "";
		}

		public void SetText(string text)
		{
			text_ = text != null ? text : "";
		}

		/// <summary>Shows the dialog and waits for the player's answer; returns the button code.</summary>
		public int Show()
		{
			string[] labels;
			int[] codes;
			int cancel;
			if (type_ == TYPE_YESNO)
			{
				labels = new string[] { "Yes", "No" };
				codes = new int[] { BUTTON_YES, BUTTON_NO };
				cancel = BUTTON_NO;
			}
			else
			{
				labels = new string[] { "OK" };
				codes = new int[] { BUTTON_OK };
				cancel = BUTTON_OK;
			}
			TextWriter o = UnityEngine.Player.Out;
			lock (o)
			{
				o.WriteLine("[dialog] " + title_);
				foreach (string line in text_.Replace("\r", "").Split('\n'))
				{
					o.WriteLine("  " + line);
				}
				for (int i = 0; i < labels.Length; i++)
				{
					o.WriteLine("  " + (i + 1) + ") " + labels[i]);
				}
			}
			while (true)
			{
				string reply = UnityEngine.Player.TakeReply();
				if (reply == "cancel")
				{
					return cancel;
				}
				if (reply.StartsWith("answer "))
				{
					int n;
					if (int.TryParse(reply.Substring(7).Trim(), out n) && n >= 1 && n <= labels.Length)
					{
						return codes[n - 1];
					}
				}
				o.WriteLine("(the dialog takes `answer 1`" + (labels.Length > 1 ? " to `answer " + labels.Length + "`" : "") + " or `cancel`)");
			}
		}
	}
}
