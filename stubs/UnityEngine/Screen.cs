// Stand-in for the Unity engine's Screen: the host screen of the player, a 480x854 portrait phone.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width
		{
			get { return 480; }
		}

		public static int height
		{
			get { return 854; }
		}
	}
}
