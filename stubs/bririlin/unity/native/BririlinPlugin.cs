// Stand-in for the maker's framework, written from its callers: bririlin.unity.native.BririlinPlugin.
// Its callers: system.install.ui.IbHelper. The device's native flows. There is no device here: it
// prints what it would launch and reports that nothing was done.
namespace bririlin.unity.native
{
	public static class BririlinPlugin
	{
		/// <summary>The result code of a flow whose app could not be found (IbHelper.IBHELPER_ACTIVITY_NOT_FOUND_EXCEPTION).</summary>
		private const string NOT_LAUNCHED = "-2";

		/// <summary>
		/// Would start the install-bonus flow with <paramref name="data"/>; returns
		/// {result code, message, bonus data or null}: here always "-2" (nothing to launch), a
		/// message and no data.
		/// </summary>
		public static string[] LaunchBonusFlow(string data, int requestCode)
		{
			UnityEngine.Player.Out.WriteLine("[plugin] would launch the install-bonus flow (request " + requestCode + ", " + (data == null ? 0 : data.Length) + " characters of data): not available here");
			return new string[] { NOT_LAUNCHED, "the install-bonus app is not available", null };
		}
	}
}
