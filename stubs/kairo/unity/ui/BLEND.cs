// Stand-in for the maker's framework (kairo.unity.ui.BLEND), written from its callers.
// It lives in kairo.unity.ui because RankingForm, its only caller, imports no other framework
// namespace that could hold it.
namespace kairo.unity.ui
{
	/// <summary>Blend modes for Graphics.PushBlendMode.</summary>
	public enum BLEND
	{
		ADD = 1,
	}
}
