// Stand-in for the maker's framework, written from its callers: bririlin.unity.ad.AdMobView.
// Its callers: system.surface.GameBanner. The ad view. There is no ad service in this build: the
// view never starts and never loads an ad, so the house banners show instead.
namespace bririlin.unity.ad
{
	public class AdMobView
	{
		/// <summary>Whether an ad request has started: never.</summary>
		public bool IsStart()
		{
			return false;
		}

		/// <summary>Whether an ad is loaded and showing: never.</summary>
		public bool IsLoad()
		{
			return false;
		}

		/// <summary>Asks for an ad; with no ad service the view stays as it is.</summary>
		public void Start()
		{
			// No ad service to ask: IsStart and IsLoad stay false.
		}
	}
}
