// Stand-in for the maker's framework, written from its callers: bririlin.unity.system.lineup.ui.LineupData.
// Its callers: system.form.LineupForm. One recommended game of the lineup: its page, its
// explanation and its picture, a blank placeholder of icon size.
using kairo.unity.ui;

namespace bririlin.unity.system.lineup.ui
{
	public class LineupData
	{
		/// <summary>The picture's width and height in pixels (the lineup form lays out a 64-pixel icon).</summary>
		private const int IMAGE_SIZE = 64;

		private readonly string id_;

		private readonly string url_;

		private readonly string explain_;

		private Image image_;

		internal LineupData(string id, string url, string explain)
		{
			id_ = id;
			url_ = url;
			explain_ = explain;
		}

		internal string GetId()
		{
			return id_;
		}

		/// <summary>The game's picture, made again after UnloadImage.</summary>
		public Image GetImage()
		{
			lock (this)
			{
				if (image_ == null)
				{
					image_ = new Image(IMAGE_SIZE, IMAGE_SIZE);
				}
				return image_;
			}
		}

		/// <summary>The explanation shown next to the picture (text layout markup).</summary>
		public string GetExplain()
		{
			return explain_;
		}

		/// <summary>The game's page, opened in the browser.</summary>
		public string GetURL()
		{
			return url_;
		}

		internal void UnloadImage()
		{
			lock (this)
			{
				image_ = null;
			}
		}
	}
}
