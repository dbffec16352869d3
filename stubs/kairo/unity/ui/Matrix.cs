// Stand-in for the maker's framework (kairo.unity.ui.Matrix), written from its callers.
// It lives in kairo.unity.ui because RankingForm, its only caller, imports no other framework
// namespace that could hold it.
namespace kairo.unity.ui
{
	/// <summary>A 2D scale about the current origin, for Graphics.PushMatrix.</summary>
	public class Matrix
	{
		internal readonly float scaleX_;

		internal readonly float scaleY_;

		private Matrix(float scaleX, float scaleY)
		{
			scaleX_ = scaleX;
			scaleY_ = scaleY;
		}

		/// <summary>A scale by sx horizontally and sy vertically.</summary>
		public static Matrix ScaleTemporary(float sx, float sy)
		{
			return new Matrix(sx, sy);
		}
	}
}
