// Stand-in for the maker's framework, written from its callers: kairo.unity.analytics.AnalyticsTracker.
// Its callers: analytics.AnalyticsTracker. Page views for the analytics service. Nothing is sent in
// this build; with kairo.common.cfg.Config.PRINT set the page view is logged.
using kairo.common.cfg;
using kairo.unity.util;

namespace kairo.unity.analytics
{
	public static class AnalyticsTracker
	{
		/// <summary>
		/// Records a view of page <paramref name="path"/> for property <paramref name="propertyId"/>;
		/// <paramref name="packageName"/> puts the app's package name before the path.
		/// </summary>
		public static void TrackPageView(bool packageName, string propertyId, string path)
		{
			if (!Config.PRINT)
			{
				return;
			}
			string page = path;
			kairo.unity.ui.IApplication app = kairo.unity.ui.IApplication.GetCurrentApp();
			if (packageName && app != null)
			{
				page = "/" + app.GetPackageName() + "/" + path;
			}
			Log.Info("analytics page view " + propertyId + " " + page);
		}
	}
}
