// Stand-in for the maker's framework, written from its callers: kairo.unity.system.lobi.LobiManager.
// Its callers: system.lobi.MyLobi. The base of the community service's score uploads. The service
// is not signed in to in this build, so nothing is uploaded and the score list is never asked for.
namespace kairo.unity.system.lobi
{
	public abstract class LobiManager
	{
		/// <summary>The manager; the derived class fills it in its GetInstance.</summary>
		protected static LobiManager instance_;

		protected LobiManager()
		{
		}

		/// <summary>The manager, or null before it is created.</summary>
		public static LobiManager GetInstance()
		{
			return instance_;
		}

		/// <summary>The scores to upload, one row {ranking number, score} per ranking.</summary>
		protected abstract long[][] GetScoreList();

		/// <summary>Whether the rankings are the global ones.</summary>
		protected abstract bool IsGlobal();
	}
}
