/*
 * Lazily creates one MyNotify in the base instance_ field; both notification callbacks are
 * overridden to do nothing.
 */
using bririlin.unity.system.notification.ui;
using main;

namespace system.notification
{
public class MyNotify : NotifyManager
{
	private MyNotify() { }

	public static new MyNotify GetInstance() {
		if( MyNotify.instance_ == null ) {
			MyNotify.instance_ = new MyNotify();
		}
		return (MyNotify)MyNotify.instance_;
	}

	override public void OnNotify() {
	}

	override public void OnReceiveValue() {
	}
}
}
