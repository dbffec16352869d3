namespace main
{
	/// <summary>
	/// An object picked on the world map (AppData.SelectMapObject / FrameMapMode): a country point or
	/// an enemy. AppData.GetSelectMapObject hands it out as int[] { kind_, index_ }; null = nothing.
	/// </summary>
	public class MapObject
	{
		/// <summary>kind_: a country, index_ into AppData.countries_ (0 = the player's port).</summary>
		public const int KIND_COUNTRY = 0;
		/// <summary>kind_: an enemy, index_ into AppData.enemies_.</summary>
		public const int KIND_ENEMY = 1;

		public int kind_;
		public int index_;

		public MapObject(int kind, int index)
		{
			kind_ = kind;
			index_ = index;
		}

		/// <summary>The array form callers read: { kind, index }.</summary>
		public int[] ToArray()
		{
			return new int[] { kind_, index_ };
		}
	}
}
