// Stand-in for the maker's framework, written from its callers: bririlin.unity.system.notification.ui.NotifyManager.
// Its callers: system.notification.MyNotify. The base of the device's local notifications. The
// device sends no notification in this build, so the hooks are never called.
namespace bririlin.unity.system.notification.ui
{
	public abstract class NotifyManager
	{
		/// <summary>The manager; the derived class fills it in its GetInstance.</summary>
		protected static NotifyManager instance_;

		protected NotifyManager()
		{
		}

		/// <summary>The manager, or null before it is created.</summary>
		public static NotifyManager GetInstance()
		{
			return instance_;
		}

		/// <summary>A notification arrived.</summary>
		public abstract void OnNotify();

		/// <summary>A notification handed the app a value.</summary>
		public abstract void OnReceiveValue();
	}
}
