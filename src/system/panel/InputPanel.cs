/*
 * Thin MainPanel wrapper whose constructors and both Show overloads pass straight to the base; the
 * labeled constructor defaults to a 14-character limit, input mode 2 and no item name.
 */
using kairo.unity.util;
using kfw.panel;
using kairo.unity.ui;

namespace system.panel
{
using form;

public class InputPanel : MainPanel
{
	public InputPanel()
	:
	base()
	{
	}

	public InputPanel(string label, string defaultText, int maxLength = 14, int inputMode = 2, string itemName = null)
	:
	base(label, defaultText, maxLength, inputMode, itemName)
	{
	}

	public override string Show(Canvas canvas) {
		// 表示開始
		return base.Show(canvas);
	}

	public override void Show(Canvas canvas, MainPanel.OnFinishMethod onFinishMethod) {
		// 表示開始
		base.Show(canvas, onFinishMethod);
	}
}
}
