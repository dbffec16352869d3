/*
 * Joins the given path segments with slashes and passes the resulting page path, a property ID and
 * the packageName flag to the kairo.unity.analytics tracker; TrackPageView supplies the fixed
 * PROPERTY_ID.
 */
using kairo.unity.analytics;
using UnityEngine;

namespace analytics
{
    /// <summary>
    /// Google Analyticsの解析トラッカー.
    /// </summary>
    public class AnalyticsTracker
    {
        /** プロパティ ID*/
        const string PROPERTY_ID = "UA-00000000-0";

        public static void TrackPageView(bool packageName, params string[] p)
        {
            TrackPageViewId(packageName, PROPERTY_ID, p);
        }

        public static void TrackPageViewId(bool packageName, string id, params string[] p)
        {
            string str = string.Empty;
            // Segments {"menu","shop"} give "menu/shop", and an empty array gives an empty path.
            for (int i = 0; i < p.Length; ++i)
            {
                if (i != 0)
                {
                    str += "/";
                }
                str += p[i];
            }

            kairo.unity.analytics.AnalyticsTracker.TrackPageView(packageName, id, str);
        }

        public static void DispatchPageView()
        {
            // NOP:
        }
    }
}
