// Stand-in for the device's native plugin (native.AppPlugin), written from its callers: here the
// mail composer that system.friend.ui.FriendData.ActionSendMail opens with the friend-invite text.
// There is no device: it prints what it would launch to UnityEngine.Player.Out and reports that
// nothing was done.
namespace native
{
	public static class AppPlugin
	{
		/// <summary>
		/// Would open the device's mail composer with <paramref name="subject"/> and
		/// <paramref name="body"/> filled in; prints them and returns false (no composer was opened).
		/// </summary>
		public static bool LaunchMailer(string subject, string body)
		{
			UnityEngine.Player.Out.WriteLine("[plugin] would open the mail composer: not available here");
			UnityEngine.Player.Out.WriteLine("[plugin] subject: " + subject);
			UnityEngine.Player.Out.WriteLine("[plugin] body: " + (body == null ? "" : body.Replace("\n", "\n[plugin]       ")));
			return false;
		}
	}
}
