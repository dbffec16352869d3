// Stand-in for the maker's framework, written from its callers: kairo.unity.io.Storage.
// The files bundled with the app. Area 3 is the folder data/ next to the program
// (AppContext.BaseDirectory + "data/"), where the build copies the project's data/ folder.
using System;
using System.IO;

namespace kairo.unity.io
{
	public static class Storage
	{
		/// <summary>The area of the files bundled with the app.</summary>
		private const int AREA_BUNDLED = 3;

		/// <summary>
		/// The bytes of the bundled file <paramref name="name"/> of area <paramref name="area"/>
		/// (3, the only area the app has). A missing file or another area throws.
		/// <paramref name="external"/> (false at every call) would name the device's external copy,
		/// which this build does not have; the bundled file is read either way.
		/// </summary>
		public static byte[] Read(int area, bool external, string name)
		{
			if (area != AREA_BUNDLED)
			{
				throw new IOException("storage area " + area + " is not available");
			}
			string file = Path.Combine(AppContext.BaseDirectory, "data", name);
			if (!File.Exists(file))
			{
				throw new FileNotFoundException("the bundled file " + name + " is missing from " + Path.GetDirectoryName(file), file);
			}
			return File.ReadAllBytes(file);
		}
	}
}
