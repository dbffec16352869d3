// Stand-in for the maker's framework, written from its callers: bririlin.unity.system.tapjoy.ui.ITapjoy.
// Its callers: system.tapjoy.ui.Tapjoy, which implements it. Nothing is called through the
// interface, so it names no member.
namespace bririlin.unity.system.tapjoy.ui
{
	public interface ITapjoy
	{
	}
}
