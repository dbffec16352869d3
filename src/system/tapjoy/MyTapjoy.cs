/*
 * Gives the Tapjoy base its offerwall name with logging on, and lazily keeps one MyTapjoy in the
 * base's instance_ slot; TJPlacement is an empty type used for the base's placement fields.
 */
using kairo.unity.util;

namespace system.tapjoy
{
using form;
using kairo.unity.ui;
using system.form;

public class MyTapjoy : system.tapjoy.ui.Tapjoy
{
	const string SDK_KEY = "";
	const string OFFERWALL_NAME = "GetFreeTicket";

	public MyTapjoy()
	:
	base(SDK_KEY, OFFERWALL_NAME, true)
	{
	}

	public new static system.tapjoy.MyTapjoy GetInstance() {
		if( system.tapjoy.ui.Tapjoy.instance_ == null ) {
			system.tapjoy.ui.Tapjoy.instance_ = new system.tapjoy.MyTapjoy();
		}
		return (system.tapjoy.MyTapjoy)system.tapjoy.ui.Tapjoy.instance_;
	}
}
}

public class TJPlacement
{
	public TJPlacement()
	{
	}
}
